/*
 * Forwards calls to one ChuyenKhoaAdapter built from the seven constructor values, which stay
 * fixed for the instance. Every method returns or passes on the adapter's result with no checks of
 * its own.
 */
using System;
using DataAccess.Adapter;
using System.Data;

namespace BusinessLogic.Classes
{
    public class ChuyenKhoa
    {
        private ChuyenKhoaAdapter objChuyenKhoaAdapter;
        /// <summary>
        /// The values go to the adapter in the same order and none is stored here.
        /// </summary>
        public ChuyenKhoa(string pThang, string pMaBN, string pMaBA, string pMaKB, string pTaiKhoan, string pTenMay, string pMaDV)
		{
			objChuyenKhoaAdapter = new ChuyenKhoaAdapter(pThang, pMaBN,pMaBA, pMaKB, pTaiKhoan, pTenMay, pMaDV);		
		}
        /// <summary>
        /// Lay DS Khoa de chuyen
        /// </summary>
        public DataTable GetDSKhoa()
        {
            return objChuyenKhoaAdapter.GetDSKhoa();
        }
        /// <summary>
        /// Lay DS Chuyen Khoa
        /// </summary>
        public DataTable GetDSChuyenKhoa()
        {
            return objChuyenKhoaAdapter.GetDSChuyenKhoa();
        }
		/// <summary>
		/// Insert takes pMaBN, pMaBA, pMaKB, pTaiKhoan, pTenMay and pThang again even though the
		/// constructor received them, and forwards the per-call values, so the two sets can differ.
		/// </summary>
		public void Insert(string pMaBN, string pMaBA, string pMaKB, DateTime pNgay,
			string pMaDVC, string pMaPC, string pMaDVN, string pMaPN, string pTaiKhoan,
			string pTenMay, string pThang, string pNam, DateTime pNgayVao)
		{
			objChuyenKhoaAdapter.Insert(pMaBN, pMaBA, pMaKB, pNgay, pMaDVC, pMaPC, pMaDVN, pMaPN, pTaiKhoan, pTenMay, pThang, pNam,pNgayVao);
		}     
        /// <summary>
        /// GetNgayHienTaiServer and GetDateTimeSystem both return an untyped object from the
        /// adapter, so callers must cast the result.
        /// </summary>
        public object GetNgayHienTaiServer()
        {
            return objChuyenKhoaAdapter.GetNgayHienTaiServer();
        }
        public object GetTen(string pSQL)
        {
            return objChuyenKhoaAdapter.GetTen(pSQL);
        }
        public object GetDateTimeSystem()
        {
            return objChuyenKhoaAdapter.GetDateTimeSystem();
        }
        
    }
}
