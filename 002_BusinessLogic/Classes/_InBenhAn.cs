/*
 * Builds one _InBenhAnAdapter from five constructor strings and forwards each of its three methods
 * to the adapter method of the same name. The Hashtable or object result is returned unchanged,
 * with no checks or exception handling.
 */
using System;
using System.Collections;
using DataAccess;
using DataAccess.Adapter;

namespace BusinessLogic.Classes
{
	public class _InBenhAn
	{
		private _InBenhAnAdapter objInBenhAn;

		public _InBenhAn(string pThang, string pNam, string pMaKhoa, string pTaiKhoan, string pTenMay)
		{			
            objInBenhAn = new _InBenhAnAdapter(pThang, pNam, pMaKhoa, pTaiKhoan, pTenMay);
		}
        public Hashtable GetThongTinRaVien(string pMaBN, string pMaBA)
        {
            return objInBenhAn.GetThongTinRaVien(pMaBN, pMaBA);
        }
        public Object GetTen(string pSQL)
        {
            return objInBenhAn.GetTen(pSQL);
        }
        public Hashtable GetBenhAnNoi(string pMaBN, string pMaBA)
        {
            return objInBenhAn.GetBenhAnNoi(pMaBN, pMaBA);
        }       
    }
}
