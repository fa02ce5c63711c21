/*
 * Builds one TuVongAdapter from nine constructor strings and forwards each public call to the
 * adapter method of the same name, returning its result untouched. It adds no checks, conversion
 * or exception handling, so adapter errors reach the caller directly.
 */
using System;
using System.Collections;
using DataAccess;
using DataAccess.Adapter;

namespace BusinessLogic.Classes
{
	public class TuVong
	{
        private TuVongAdapter objTuVongAdapter;

		public TuVong(string pThang, string pThangKT, string pNamKT, string pMaBN, string pMaBA, string pMaKB, string pTaiKhoan, string pTenMay, string pMaHSBA)
		{
            objTuVongAdapter = new TuVongAdapter(pThang, pThangKT, pNamKT, pMaBN, pMaBA, pMaKB, pTaiKhoan, pTenMay, pMaHSBA);
		}
        /// <summary>
        /// The adapter's object is returned uncast, so the caller converts it.
        /// </summary>
        public Object GetNgayHienTaiServer()
        {
            return objTuVongAdapter.GetNgayHienTaiServer();
        }
        public Object GetTen(string pSQL)
        {
            return objTuVongAdapter.GetTen(pSQL);
        }
        public Hashtable GetInfo()
        {
            return objTuVongAdapter.GetInfo();
        }
        /// <summary>
        /// Fifteen values go through in declared order. pNgayTV is the only DateTime and pKNTT and
        /// tvtdcapcuu the only ints, so adjacent string arguments can be swapped without a compile
        /// error.
        /// </summary>
        public void UpdateTuVong(string pMaBN, string pMaBA, string pMaKB, DateTime pNgayTV, string pTTTV, string pTGTV, string pMaICDTV, string pNguyenNhanTV, int pKNTT, string pMaICDGP, string pKQCDoanGP, string pTVTruoc24h,string quyen, string so,int tvtdcapcuu)
        {
            objTuVongAdapter.UpdateTuVong(pMaBN,pMaBA,pMaKB,pNgayTV,pTTTV,pTGTV,pMaICDTV,pNguyenNhanTV,pKNTT,pMaICDGP,pKQCDoanGP,pTVTruoc24h,quyen, so,tvtdcapcuu);
        }
        public void DeletTuVong(string pMaBN, string pMaBA, string pUser, string pTenMay)
        {
            objTuVongAdapter.DeletTuVong(pMaBN, pMaBA,pUser,pTenMay);
        }
        #region Hien thi nhac gui KB
            public int checkDagui(string mabn, string maba, string makb)
        {
            return objTuVongAdapter.checkDagui(mabn, maba, makb);
        }
        #endregion
	}
}
