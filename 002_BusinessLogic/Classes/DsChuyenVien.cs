/*
 * Wraps one DsChuyenVienAdapter created with the object. GetDsChuyenVien forwards pMaDV, the int
 * pTrangThai, pThangKT and pNamKT unchanged and returns the adapter's DataTable.
 */
namespace BusinessLogic.Classes
{
    using DataAccess.Adapter;
    using System.Data;

    public class DsChuyenVien
    {
        private DsChuyenVienAdapter objDsChuyenVienAdapter = new DsChuyenVienAdapter();

       #region Methods

        public DataTable GetDsChuyenVien(string pMaDV, int pTrangThai, string pThangKT, string pNamKT)
        {
            return this.objDsChuyenVienAdapter.GetDsChuyenVien(pMaDV, pTrangThai, pThangKT, pNamKT);
        }
        #endregion
    }
}
