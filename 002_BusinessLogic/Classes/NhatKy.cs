/*
 * Builds one NhatKyAdapter from the constructor's values and forwards each query to it, returning
 * its DataTable unchanged.
 */
using DataAccess.Adapter;
using System.Data;

namespace BusinessLogic.Classes
{
    public class NhatKy
    {
        private NhatKyAdapter objNhatKyAdapter;
        public NhatKy(string pThang, string pThangKT, string pNamKT, string pTaiKhoan, string pTenMay)
        {
            objNhatKyAdapter = new NhatKyAdapter(pThang,pThangKT,pNamKT, pTaiKhoan, pTenMay);
        }
        /// <summary>
        /// The day bounds are plain ints passed through unchecked. GetCTNhatKy takes the same pair
        /// after a pMaDV code.
        /// </summary>
        public DataTable GetNhatKy(int pTuNgay, int pDenNgay)
        {
            return objNhatKyAdapter.GetNhatKy(pTuNgay, pDenNgay);
        }
        public DataTable GetCTNhatKy(string pMaDV, int pTuNgay, int pDenNgay)
        {
            return objNhatKyAdapter.GetCTNhatKy(pMaDV, pTuNgay, pDenNgay);
        }
        public DataTable GetChungTuDetailNhatKy(string pSoHD, string pMaBN,string pMaBA,int pTrangThai)
        {
            return objNhatKyAdapter.GetChungTuDetailNhatKy(pSoHD, pMaBN, pMaBA, pTrangThai);
        }
    }
    
}
