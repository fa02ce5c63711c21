/*
 * Reads and updates one value keyed by pMaBN, pMaBA, pMaKB, pMaCLS and pNgayKCB, passing every
 * argument through unchanged.
 */
using System;
using DataAccess.Adapter;

namespace BusinessLogic.Classes
{
    public class PPCham
    {   protected PPChamAdapters objPPChamAdapters = new PPChamAdapters();
        public System.Collections.Hashtable getPPCham(string pMaBN, string pMaBA, string pMaKB, string pMaCLS, DateTime pNgayKCB)
        {
            return objPPChamAdapters.getPPCham(pMaBN, pMaBA, pMaKB, pMaCLS, pNgayKCB);
        }
        public void UpdatePPCham(string pMaBN, string pMaBA, string pMaKB, string pMaCLS, DateTime pNgayKCB, string pPPCham)
        {
            objPPChamAdapters.UpdatePPCham(pMaBN, pMaBA, pMaKB, pMaCLS, pNgayKCB, pPPCham);
        }
        
    }
}
