/*
 * Forwards unit and staff lookups, selection lists, and the insert, update, delete and check calls
 * to one Nutrion_NVAdaper, adding no logic of its own.
 */
using System;
using DataAccess.Adapter;
using System.Data;

namespace BusinessLogic.Classes
{
    public class Nutrion_NV
    {
        /// <summary>
        /// Created in the field initializer with no arguments, so unlike the constructor-built
        /// adapters elsewhere, no context is fixed when the object is made.
        /// </summary>
        private Nutrion_NVAdaper objNutrion_NVAdaper = new Nutrion_NVAdaper();

        public DataTable GetDmDonVi()
        {
            return objNutrion_NVAdaper.GetDmDonVi();
        }

        public DataTable GetNhanVienKhoa(string pMaDV)
        {
            return objNutrion_NVAdaper.GetNhanVienKhoa(pMaDV);
        }

        public DataTable GetNutrition_Chon()
        {
            return objNutrion_NVAdaper.GetNutrition_Chon();
        }

        public DataTable GetNutrition_DaCD(string pMaBN)
        {
            return objNutrion_NVAdaper.GetNutrition_DaCD(pMaBN);
        }
        /// <summary>
        /// Insert sends a whole DataTable of detail rows, while Update sends a single pMaCLS with
        /// its prices and quantity as scalars. Both return nothing, so the caller learns of a
        /// failure only if the adapter throws.
        /// </summary>
        public void Insert(string pID, string pMaNV, string pThangKT, string pNamKT, DateTime pNgayCD, string pMaDV, DataTable dtChiTiet)
        {
            objNutrion_NVAdaper.Insert(pID, pMaNV,  pThangKT,  pNamKT,  pNgayCD,  pMaDV,  dtChiTiet);
        }
        public void Update(string pID, string pMaNV, string pThangKT, string pNamKT, DateTime pNgayCD, string pMaCLS, string pMaDV, double pGiaBH, double pGiaDan, double pGiaDV, double pThanhTien, double pSoLuong)
        {
            objNutrion_NVAdaper.Update(pID, pMaNV, pThangKT, pNamKT, pNgayCD, pMaCLS, pMaDV, pGiaBH, pGiaDan, pGiaDV, pThanhTien, pSoLuong);
        }
        public bool Delete(string pMaNV, string pMaCLS, DateTime pNgayXoa, DateTime pNgayCD)
        {
            return objNutrion_NVAdaper.Delete(pMaNV, pMaCLS, pNgayXoa, pNgayCD);
        }
        public Int32 KiemTraTH(string pMaNV, string pMaCLS, DateTime pNgayCD)
        {
            return objNutrion_NVAdaper.KiemTraTH(pMaNV, pMaCLS, pNgayCD);
        }
    }
    
}
