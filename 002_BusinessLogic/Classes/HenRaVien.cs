/*
 * Binds one HenRaVienAdapter to a context of eight constructor strings: pThang, pThangKT, pNamKT,
 * pMaBN, pMaBA, pMaKB, pTaiKhoan and pTenMay. Each call is then forwarded to that adapter. GetInfo
 * takes no arguments, so the only input this class gives it is that context. UpdateHenRaVien
 * instead receives its own pMaBN and pMaBA, which are forwarded as given.
 */
using System;
using DataAccess.Adapter;
using System.Data;
using System.Collections;
using DataAccess;

namespace BusinessLogic.Classes
{
    public class HenRaVien
    {
        HenRaVienAdapter objHenRaVienAdapter;

        public HenRaVien(string pThang, string pThangKT, string pNamKT, string pMaBN, string pMaBA, string pMaKB, string pTaiKhoan, string pTenMay)
        {
            objHenRaVienAdapter = new HenRaVienAdapter(pThang,pThangKT,pNamKT,pMaBN,pMaBA,pMaKB,pTaiKhoan,pTenMay);
        }
        public object GetNgayHienTaiServer()
        {
            return objHenRaVienAdapter.GetNgayHienTaiServer();
        }

        public object GetTen(string pSQL)
        {
            return objHenRaVienAdapter.GetTen(pSQL);
        }
        
        public Hashtable GetInfo()
        {
            return objHenRaVienAdapter.GetInfo();
        }

        /// <summary>
        /// pHen is an int and both dates are non-nullable DateTime values. Nothing returns to the
        /// caller.
        /// </summary>
        public void UpdateHenRaVien(string pMaBN, string pMaBA, DateTime pNgayHen, string pMaDVHen, string pMaNVHen, int pHen, DateTime pNgayLap)
        {
            objHenRaVienAdapter.UpdateHenRaVien(pMaBN, pMaBA, pNgayHen, pMaDVHen, pMaNVHen, pHen, pNgayLap);
        }

        /// <summary>
        /// pNgay is an int, not a date, and is forwarded beside pMaDV.
        /// </summary>
        public DataTable GetDSHenRaVien(string pMaDV, int pNgay)
        {
            return objHenRaVienAdapter.GetDSHenRaVien(pMaDV, pNgay);
        }
    }
}
