using DataAccess;
using DataAccess.Adapter;
using System;
using System.Collections;
using System.Data;

/// <summary>
///     Xử lý Business liên quan đến Hồ sơ bệnh án
/// </summary>
namespace BusinessLogic.Classes
{
    public class TomTatBA
    {
        private TomTatBAAdaper objTomTatBAAdaper = new TomTatBAAdaper();

        public Hashtable GetTomTatBA(string pMaBN, string pMaBA)
        {
            return objTomTatBAAdaper.GetTomTatBA(pMaBN, pMaBA);
        }

        public void InsertTomTatBA(
            string pMaBN,
            string pMaBA,
            string pQtcdoan,
            string PQtdtri,
            string pTinhtrangrv,
            string pHuongdt,
            int pNoitru,
            DateTime pNgayLap,
            string pMaNV
            )
        {
            objTomTatBAAdaper.InsertTomTatBA(
                pMaBN,
                pMaBA,
                pQtcdoan,
                PQtdtri,
                pTinhtrangrv,
                pHuongdt,
                pNoitru,
                pNgayLap,
                pMaNV
                );
        }

        public void UpdateTomTatBA(
            string pMaBN,
            string pMaBA,
            string pQtcdoan,
            string PQtdtri,
            string pTinhtrangrv,
            string pHuongdt,
            int pNoitru,
            DateTime pNgayLap,
            string pMaNV
            )
        {
            objTomTatBAAdaper.UpdateTomTatBA(
                pMaBN,
                pMaBA,
                pQtcdoan,
                PQtdtri,
                pTinhtrangrv,
                pHuongdt,
                pNoitru,
                pNgayLap,
                pMaNV
                );
        }

        public void DeleteTomTatBA(string pMaBN, string pMaBA, int pNoitru)
        {
            objTomTatBAAdaper.DeleteTomTatBA(pMaBN, pMaBA, pNoitru);
        }

        public Hashtable getThongTinDieuTri(string mabn, string maba, string makb)
        {
            return objTomTatBAAdaper.getThongTinDieuTri(mabn, maba, makb);
        }

        public DataTable getDanhsach(string mabn, string maba, string makb)
        {
            return objTomTatBAAdaper.getDanhsach(mabn, maba, makb);
        }

        public void InsertTomTatDieuTri(
            string pMaBN,
            string pMaBA,
            string pDienBienCLS,
            string pXetNghiem,
            string pQtdtri,
            string pDanhGia,
            string pHuongdt,
            int pNoitru,
            DateTime pNgayLap,
            string pMaNV,
            string pBuong,
            string pGiuong,
            string pMakhoa,
            string pMaicd,
            string pKqcdoan,
            string pMaicdp,
            string pKqcdoanp)
        {
            objTomTatBAAdaper.InsertTomTatDieuTri(
                pMaBN,
                pMaBA,
                pDienBienCLS,
                pXetNghiem,
                pQtdtri,
                pDanhGia,
                pHuongdt,
                pNoitru,
                pNgayLap,
                pMaNV,
                pBuong,
                pGiuong,
                pMakhoa,
                pMaicd,
                pKqcdoan,
                pMaicdp,
                pKqcdoanp
                );
        }

        public void UpdateTomTatDieuTri(
            string pMaBN,
            string pMaBA,
            string pDienBienCLS,
            string pXetNghiem,
            string pQtdtri,
            string pDanhGia,
            string pHuongdt,
            int pNoitru,
            DateTime pNgayLap,
            string pMaNV,
            int pID
            )
        {
            objTomTatBAAdaper.UpdateTomTatDieuTri(
                pMaBN,
                pMaBA,
                pDienBienCLS,
                pXetNghiem,
                pQtdtri,
                pDanhGia,
                pHuongdt,
                pNoitru,
                pNgayLap,
                pMaNV,
                pID
                );
        }

        public void DeleteTomTatDieuTri(string pMaBN, string pMaBA, int pNoitru, int pID)
        {
            objTomTatBAAdaper.DeleteTomTatDieuTri(pMaBN, pMaBA, pNoitru, pID);
        }

        public Hashtable getTomTatKQ_CLS(string pMaBN, string pMaBA, string pMaKB)
        {
            return objTomTatBAAdaper.getTomTatKQ_CLS(pMaBN, pMaBA, pMaKB);
        }

        public void updateTomTatKQ(
            string pMaBN,
            string pMaBA,
            string pMaKB,
            string pDienBien,
            string pTomTat_KQ,
            string pTaiKhoan,
            string pTenMay,
            string pModule,
            string pHoTen,
            DateTime pNgayChinh
            )
        {
            objTomTatBAAdaper.updateTomTatKQ(
                pMaBN,
                pMaBA,
                pMaKB,
                pDienBien,
                pTomTat_KQ,
                pTaiKhoan,
                pTenMay,
                pModule,
                pHoTen,
                pNgayChinh
                );
        }


        /// <summary>
        /// TỔNG KẾT BỆNH ÁN HIỂN THỊ THÔNG TIN THEO TT32
        /// </summary>
        /// <param name="pMaBN"> Mã bệnh nhân</param>
        /// <param name="pMaBA"> Mã bệnh đợt điều trị</param>
        /// <param name="pMaKB"> Mã khoa bệnh</param>
        /// <returns>trả thông tin hiển thị </returns>
        public Hashtable getTomTatBA_TT32(string pMaBN, string pMaBA, string pMaKB)
        {
            return objTomTatBAAdaper.getTomTatBA_TT32(pMaBN, pMaBA, pMaKB);
        }

        /// <summary>
        /// Kiểm tra thông tin tổng kết bệnh án theo TT32
        /// </summary>
        /// <param name="mabn">mã bệnh nhân</param>
        /// <param name="maba">mã bệnh án</param>
        /// <returns>tồn tại hay không tồn tại</returns>
        public bool checkEXIST_BN(string mabn, string maba)
        {
            return objTomTatBAAdaper.checkEXIST_BN(mabn, maba);
        }
        /// <summary>
        /// Tạo tổng kết bệnh án theo TT32
        /// </summary>
        /// <param name="pMaBN">Mã bênh nhân</param>
        /// <param name="pMaBA">Mã bệnh án</param>
        /// <param name="pQTBenhLy">Quá trình bệnh lý</param>
        /// <param name="pTSBenh">Tiền sử bệnh</param>
        /// <param name="pDauHieuLS">Dấu hiệu lâm sàng</param>
        /// <param name="pPPDT">Phương pháp điều trị </param>        
        /// <param name="pPPDT_GhiChu">Phương pháp điều trị _ghi chú</param>
        /// <param name="pPPPT">Phương pháp phẫu thuật</param>
        /// <param name="pPPPT_GhiChu">Phương pháp phẫu thuật_ghi chú</param>
        /// <param name="pNoitru">Nội trú hay không</param>
        /// <param name="pNgayLap">Ngày tạo</param>
        /// <param name="pHuongDT">Hướng điều trị tiếp</param>
        /// <param name="pMaNV">Mã nhân viên</param>
        public void InsertTomTatDieuTri_TT32(string pMaBN, string pMaBA, string pQTBenhLy, string pTSBenh,
                                             string pDauHieuLS, int pPPDT, string pPPDT_GhiChu, int pPPPT,
                                             string pPPPT_GhiChu, int pNoitru, DateTime pNgayLap, string pHuongDT, string pMaNV)
        {
            objTomTatBAAdaper.InsertTomTatDieuTri_TT32(pMaBN, pMaBA, pQTBenhLy, pTSBenh,
                                                       pDauHieuLS, pPPDT, pPPDT_GhiChu, pPPPT,
                                                       pPPPT_GhiChu, pNoitru, pNgayLap, pHuongDT, pMaNV);
        }
        /// <summary>
        /// Cập nhật dữ liệu theo TT32
        /// </summary>
        /// <param name="pMaBN">Mã bênh nhân</param>
        /// <param name="pMaBA">Mã bệnh án</param>
        /// <param name="pQTBenhLy">Quá trình bệnh lý</param>
        /// <param name="pTSBenh">Tiền sử bệnh</param>
        /// <param name="pDauHieuLS">Dấu hiệu lâm sàng</param>
        /// <param name="pPPDT">Phương pháp điều trị </param>        
        /// <param name="pPPDT_GhiChu">Phương pháp điều trị _ghi chú</param>
        /// <param name="pPPPT">Phương pháp phẫu thuật</param>
        /// <param name="pPPPT_GhiChu">Phương pháp phẫu thuật_ghi chú</param>
        /// <param name="pNoitru">Nội trú hay không</param>
        /// <param name="pNgayLap">Ngày tạo</param>
        /// <param name="pHuongDT">Hướng điều trị tiếp</param>
        /// <param name="pMaNV">Mã nhân viên</param>
        public void UpdateTomTatDieuTri_TT32(string pMaBN, string pMaBA, string pQTBenhLy, string pTSBenh,
                                             string pDauHieuLS, int pPPDT, string pPPDT_GhiChu, int pPPPT,
                                             string pPPPT_GhiChu, int pNoitru, DateTime pNgayLap, string pHuongDT, string pMaNV)
        {
            objTomTatBAAdaper.UpdateTomTatDieuTri_TT32(pMaBN, pMaBA, pQTBenhLy, pTSBenh,
                                                       pDauHieuLS, pPPDT, pPPDT_GhiChu, pPPPT,
                                                       pPPPT_GhiChu, pNoitru, pNgayLap, pHuongDT, pMaNV);
        }

        /// <summary>
        /// Xóa dữ liệu theo TT32
        /// </summary>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaBA">Mã bệnh án</param>
        /// <param name="pNoitru">Nội trú hay không</param>
        public void DeleteTomTatBA_TT32(string pMaBN, string pMaBA, int pNoitru)
        {
            objTomTatBAAdaper.DeleteTomTatBA_TT32(pMaBN, pMaBA, pNoitru);
        }
    }
}
