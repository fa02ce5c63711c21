/*
 * Wraps one NhapBuTuTrucAdapter, built from the constructor's six context strings, and forwards
 * every call to it unchanged, so results, false returns and exceptions come straight from the
 * adapter. Callers list documents with GetDsChungTu and read one with GetChungTuDetail. A
 * DataTable of detail rows then goes to NhanChungTu, TraChungTu or CapNhatNhapXuat. No argument is
 * checked or converted here.
 */
using DataAccess.Adapter;
using System.Data;

namespace BusinessLogic.Classes
{
    public class NhapBuTuTruc
    {
         /// <summary>
         /// Assigned only in the constructor and never replaced, so the context given there holds
         /// for the object's whole life; a different month, unit or store needs a new instance.
         /// </summary>
         private NhapBuTuTrucAdapter objNhapBuTuTrucAdapter;

         public NhapBuTuTruc(string pThang, string pNam, string pMaKhoa, string pTaiKhoan, string pTenMay, string pMaKho)
        {
            objNhapBuTuTrucAdapter = new NhapBuTuTrucAdapter(pThang, pNam, pMaKhoa, pTaiKhoan, pTenMay, pMaKho);
        }
         public DataTable GetDsChungTu()
         {
             return objNhapBuTuTrucAdapter.GetDsChungTu();
         }
         public DataTable GetChungTuDetail(string pSoHD)
         {
             return objNhapBuTuTrucAdapter.GetChungTuDetail(pSoHD);
         }
         public bool NhanChungTu(string pSoHD, DataTable pChiTiet, string pUsername, string pTenMay)
         {
             return objNhapBuTuTrucAdapter.NhanChungTu(pSoHD, pChiTiet, pUsername, pTenMay);
         }
         public bool TraChungTu(string pSoHD, DataTable pChiTiet, string pUsername, string pTenMay)
         {
             return objNhapBuTuTrucAdapter.TraChungTu(pSoHD, pChiTiet, pUsername, pTenMay);
         }
         /// <summary>
         /// pLoaiXN and pKhoTuTruc are passed as given; no range or empty-value check is done in
         /// this layer.
         /// </summary>
         public bool CapNhatNhapXuat(string pKhoTuTruc, DataTable pChiTiet, int pLoaiXN)
         {
             return objNhapBuTuTrucAdapter.CapNhatNhapXuat(pKhoTuTruc, pChiTiet, pLoaiXN);
         }
         public DataTable GetSoXuat()
         {
             return objNhapBuTuTrucAdapter.GetSoXuat();
         }
         public DataTable GetSoNhap()
         {
             return objNhapBuTuTrucAdapter.GetSoNhap();
         }
         /// <summary>
         /// Takes its own month and year, which may differ from those given to the constructor.
         /// </summary>
         public bool CheckKhoaThang(string pThang, string pNam)
         {
             return objNhapBuTuTrucAdapter.CheckKhoaThang(pThang, pNam);
         }
         /// <summary>
         /// ktNhapTuTruc, KT_CT_DangChinh and KT_CT_Xoa share the signature (pSoHD, pThangKT,
         /// pNamKT) and each returns the adapter's bool unchanged.
         /// </summary>
         public bool ktNhapTuTruc(string pSoHD, string pThangKT, string pNamKT)
         {
             return objNhapBuTuTrucAdapter.ktNhapTuTruc(pSoHD, pThangKT, pNamKT);
         }
         public bool KT_CT_DangChinh(string pSoHD, string pThangKT, string pNamKT)
         {
             return objNhapBuTuTrucAdapter.KT_CT_DangChinh(pSoHD, pThangKT, pNamKT);
         }
         public bool KT_CT_Xoa(string pSoHD, string pThangKT, string pNamKT)
         {
             return objNhapBuTuTrucAdapter.KT_CT_Xoa(pSoHD, pThangKT, pNamKT);
         }

    }
    
}
