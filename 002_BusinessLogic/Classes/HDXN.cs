/*
 * Forwards history, lookup and status-check calls to one HDXNAdapter created in the constructor.
 * The three KiemTraChungTu methods share the key sohd, ngaylap, mabn, maba, noitru. The last two
 * also take an int flag, pChinh or pThu, which is passed on unchanged.
 */
using System;
using System.Data;
using DataAccess.Adapter;
using DataAccess.Entity;
using DataAccess;

namespace BusinessLogic.Classes
{
    public class HDXN
    {
        HDXNAdapter objHDXNAdapter;

        public HDXN()
        {
            objHDXNAdapter = new HDXNAdapter();
        }
        /// <summary>
        /// Overload selected by a DateTime. The other overload uses pMaBA and the int pNoiTru
        /// instead.
        /// </summary>
        public DataTable GetLSThuoc(string pMaBN, DateTime pNgay)
        {
            return objHDXNAdapter.GetLSThuoc(pMaBN, pNgay);
        }
        public DataTable GetLSThuoc(string pMaBN, string pMaBA, int pNoiTru)
        {
            return objHDXNAdapter.GetLSThuoc(pMaBN, pMaBA, pNoiTru);
        }

        /// <summary>
        /// pSQL goes to the adapter as is, and the untyped result comes back for the caller to
        /// cast.
        /// </summary>
        public Object GetTen(string pSQL)
        {
            return objHDXNAdapter.GetTen(pSQL);
        }

        public bool KiemTraChungTuDaIn(string sohd, DateTime ngaylap, string mabn, string maba, int noitru)
        {
            return objHDXNAdapter.KiemTraChungTuDaIn(sohd,ngaylap,mabn, maba, noitru);
        }

        //Kiem tra chua ban, da in, da huy
        public bool KiemTraChungTuDangChinh(string sohd, DateTime ngaylap, string mabn, string maba, int noitru, int pChinh)
        {
            return objHDXNAdapter.KiemTraChungTuDangChinh(sohd, ngaylap, mabn, maba, noitru, pChinh);
        }
        /// <summary>
        /// The bool comes straight from the adapter. pThu is forwarded alongside the shared key.
        /// </summary>
        public bool KiemTraChungTuDaThu(string sohd, DateTime ngaylap, string mabn, string maba, int noitru, int pThu)
        {
            return objHDXNAdapter.KiemTraChungTuDaThu(sohd,ngaylap,mabn,maba,noitru,pThu);
        }
        public DataTable getChongCD(string mahh)
        {
          return objHDXNAdapter.getChongCD(mahh);

        }
    }
}
