using System;
using DataAccess.Adapter;
using System.Data;

namespace BusinessLogic.Classes
{
    /// <summary>
    /// Class BL quản lý sử dụng thuốc VTTH
    /// </summary>
    public class QLSuDungThuoc
    {
        /// <summary>
        /// Every method forwards to this one adapter without checks, so adapter exceptions
        /// propagate.
        /// </summary>
        private QLSuDungThuocAdapter objQLSuDungThuocAdapter;

        /// <summary>
        /// Contructor class
        /// </summary>
        /// <param name="pThang">Tháng đăng nhập</param>
        /// <param name="pNam">Năm đăng nhập</param>
        /// <param name="pThang02">Tháng chọn</param>
        /// <param name="pNam02">Năm chọn</param>
        /// <param name="pMaKhoa">Mã khoa</param>
        /// <param name="pTuTruc">Là nhà thuốc hay không</param>
        /// <param name="pTaiKhoan">Id người đăng nhập</param>
        /// <param name="pTenMay">Tên máy</param>
        public QLSuDungThuoc(string pThang, string pNam, string pThang02, string pNam02, string pMaKhoa, string pTuTruc, string pTaiKhoan, string pTenMay)
        {
            // All eight values are strings. pTuTruc is a string here but an int in several
            // methods, so the two are not interchangeable without conversion.
            this.objQLSuDungThuocAdapter = new QLSuDungThuocAdapter(pThang, pNam, pThang02, pNam02, pMaKhoa, pTuTruc, pTaiKhoan, pTenMay);
        }

        public DataTable GetTongHopThuocVTTH(int pRaVien, int pToaMo, int pTuTruc)
        {
            // The overload is chosen by argument count. Three ints select this version, and six
            // arguments ending in pMaDT select the range version.
            return objQLSuDungThuocAdapter.GetTongHopThuocVTTH(pRaVien, pToaMo, pTuTruc);
        }
        public DataTable GetTongHopThuocVTTH(int pTuNgay, int pDenNgay, int pRaVien, int pToaMo, int pTuTruc, string pMaDT)
        {
            return objQLSuDungThuocAdapter.GetTongHopThuocVTTH(pTuNgay, pDenNgay, pRaVien, pToaMo, pTuTruc, pMaDT);
        }

        ///<summary>Lấy danh sách nhóm thuốc
        ///</summary>
        public DataTable GetDMNhom()
        {
            return objQLSuDungThuocAdapter.GetDMNhom();
        }

        /// <summary>
        /// Lấy báo cáo thuốc theo nhóm trong tháng
        /// </summary>
        public DataTable GetBaoCaoNhom(string pDieuKien, int pRaVien, int pToaMo, int pTuTruc)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoNhom(pDieuKien, pRaVien, pToaMo, pTuTruc);
        }

        /// <summary>
        /// Lấy báo cáo thuốc theo nhóm trong khoảng thời gian
        /// </summary>
        public DataTable GetBaoCaoNhom(string pDieuKien, int pTuNgay, int pDenNgay, int pRaVien, int pToaMo, int pTuTruc)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoNhom(pDieuKien, pTuNgay, pDenNgay, pRaVien, pToaMo, pTuTruc);
        }

        /// <summary>
        /// Lấy báo cáo bệnh nhân trả sản phẩm trong tháng
        /// </summary>
        /// <param name="ptonghop">Có tổng hợp hay không</param>
        /// <param name="pLoaiToa">Loại toa: Tất cả, Toa mở, Bệnh nhân</param>
        public DataTable GetBaoCaoBenhNhanTraSanPham(int ptonghop, string pLoaiToa)
        {
            // The in-month overload takes no period. The only month and year values this class
            // gives the adapter are the constructor's.
            return objQLSuDungThuocAdapter.GetBaoCaoBenhNhanTraSanPham(ptonghop, pLoaiToa);
        }

        /// <summary>
        /// Lấy báo cáo bệnh nhân trả sản phẩm trong khoảng thời gian
        /// </summary>
        /// <param name="pTuNgay">Từ ngày</param>
        /// <param name="pDenNgay">Đến ngày</param>
        /// <param name="ptonghop">Tổng hợp</param>
        /// <param name="pLoaiToa">Loại toa</param>
        public DataTable GetBaoCaoBenhNhanTraSanPham(int pTuNgay, int pDenNgay, int ptonghop, string pLoaiToa)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoBenhNhanTraSanPham(pTuNgay, pDenNgay, ptonghop, pLoaiToa);
        }

        /// <summary>
        /// Lấy báo cáo bệnh nhân trả chứng từ trong tháng
        /// </summary>
        /// <param name="ptonghop">Tổng hợp</param>
        /// <param name="pLoaiToa">Loại toa</param>
        public DataTable GetBaoCaoBenhNhanTraChungTu(int ptonghop, string pLoaiToa)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoBenhNhanTraChungTu(ptonghop, pLoaiToa);
        }

        /// <summary>
        /// Lấy báo cáo bệnh nhân trả chứng từ trong khoảng thời gian
        /// </summary>
        /// <param name="pTuNgay">Từ ngày</param>
        /// <param name="pDenNgay">Đến ngày</param>
        /// <param name="ptonghop">Tổng hợp</param>
        /// <param name="pLoaiToa">Loại toa</param>
        public DataTable GetBaoCaoBenhNhanTraChungTu(int pTuNgay, int pDenNgay, int ptonghop, string pLoaiToa)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoBenhNhanTraChungTu(pTuNgay, pDenNgay, ptonghop, pLoaiToa);
        }

        /// <summary>
        /// Lấy báo cáo bệnh nhân trả cho bệnh nhân trong tháng
        /// </summary>
        /// <param name="ptonghop">Tổng hợp</param>
        /// <param name="pLoaiToa">Loại toa</param>
        public DataTable GetBaoCaoBenhNhanTraBenhNhan(int ptonghop, string pLoaiToa)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoBenhNhanTraBenhNhan(ptonghop, pLoaiToa);
        }

        /// <summary>
        /// Lấy báo cáo bệnh nhân trả cho bệnh nhân trong khoảng thời gian
        /// </summary>
        /// <param name="pTuNgay">Từ ngày</param>
        /// <param name="pDenNgay">Đến ngày</param>
        /// <param name="ptonghop">Tổng hợp</param>
        /// <param name="pLoaiToa">Loại toa</param>
        public DataTable GetBaoCaoBenhNhanTraBenhNhan(int pTuNgay, int pDenNgay, int ptonghop, string pLoaiToa)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoBenhNhanTraBenhNhan(pTuNgay, pDenNgay, ptonghop, pLoaiToa);
        }

        /// <summary>
        /// Lấy báo cáo sản phẩm khoa nhận từ tủ trực cho bệnh nhân trong tháng
        /// </summary>
        public DataTable GetBaoCaoTuTrucSanPham()
        {
            return objQLSuDungThuocAdapter.GetBaoCaoTuTrucSanPham();
        }

        /// <summary>
        /// Lấy báo cáo sản phẩm khoa nhận từ tủ trực cho bệnh nhân trong khoảng thời gian
        /// </summary>
        /// <param name="pTuNgay">Từ ngày</param>
        /// <param name="pDenNgay">Đến ngày</param>
        public DataTable GetBaoCaoTuTrucSanPham(int pTuNgay, int pDenNgay)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoTuTrucSanPham(pTuNgay, pDenNgay);
        }

        /// <summary>
        /// Lấy báo cáo chứng từ khoa nhận từ tủ trực cho bệnh nhân trong tháng
        /// </summary>
        public DataTable GetBaoCaoTuTrucChungTu()
        {
            return objQLSuDungThuocAdapter.GetBaoCaoTuTrucChungTu();
        }

        /// <summary>
        /// Lấy báo cáo chứng từ khoa nhận từ tủ trực cho bệnh nhân trong khoảng thời gian
        /// </summary>
        /// <param name="pTuNgay">Từ ngày</param>
        /// <param name="pDenNgay">Đến ngày</param>
        public DataTable GetBaoCaoTuTrucChungTu(int pTuNgay, int pDenNgay)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoTuTrucChungTu(pTuNgay, pDenNgay);
        }

        /// <summary>
        /// Lấy báo cáo tủ trực xuất sản phẩm trong tháng
        /// </summary>
        /// <param name="ptonghop">Tổng hợp</param>
        public DataTable GetBaoCaoTuTrucXuatSanPham(int ptonghop)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoTuTrucXuatSanPham(ptonghop);
        }

        public DataTable GetBaoCaoBNTraTuTrucSanPham(int ptonghop)
        {
            // Both overloads are all-int. One argument selects this in-month report and three
            // select the range report, so a miscounted call silently switches reports.
            return objQLSuDungThuocAdapter.GetBaoCaoBNTraTuTrucSanPham(ptonghop);
        }

        /// <summary>
        /// Lấy báo cáo tủ trực xuất sản phẩm trong khoảng thời gian
        /// </summary>
        /// <param name="pTuNgay">Từ ngày</param>
        /// <param name="pDenNgay">Đến ngày</param>
        /// <param name="ptonghop">Tổng hợp</param>
        public DataTable GetBaoCaoTuTrucXuatSanPham(int pTuNgay, int pDenNgay, int ptonghop)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoTuTrucXuatSanPham(pTuNgay, pDenNgay, ptonghop);
        }

        public DataTable GetBaoCaoBNTraTuTrucSanPham(int pTuNgay, int pDenNgay, int ptonghop)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoBNTraTuTrucSanPham(pTuNgay, pDenNgay, ptonghop);
        }

        /// <summary>
        /// Lấy báo cáo tủ trực xuất chứng từ trong tháng
        /// </summary>
        /// <param name="ptonghop">Tổng hợp</param>
        public DataTable GetBaoCaoTuTrucXuatChungTu(int ptonghop)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoTuTrucXuatChungTu(ptonghop);
        }

        public DataTable GetBaoCaoBNTraTuTrucChungTu(int ptonghop)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoBNTraTuTrucChungTu(ptonghop);
        }

        /// <summary>
        /// Lấy báo cáo tủ trực xuất cho bệnh nhân trong tháng
        /// </summary>
        /// <param name="ptonghop">Tổng hợp</param>
        public DataTable GetBaoCaoTuTrucXuatBenhNhan(int ptonghop)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoTuTrucXuatBenhNhan(ptonghop);
        }

        public DataTable GetBaoCaoBNTraTuTrucBenhNhan(int ptonghop)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoBNTraTuTrucBenhNhan(ptonghop);
        }

        /// <summary>
        /// Lấy báo cáo tủ trực xuất chứng từ trong khoảng thời gian
        /// </summary>
        /// <param name="pTuNgay">Từ ngày</param>
        /// <param name="pDenNgay">Đến ngày</param>
        /// <param name="ptonghop">Tổng hợp</param>
        public DataTable GetBaoCaoTuTrucXuatChungTu(int pTuNgay, int pDenNgay, int ptonghop)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoTuTrucXuatChungTu(pTuNgay, pDenNgay, ptonghop);
        }

        public DataTable GetBaoCaoBNTraTuTrucChungTu(int pTuNgay, int pDenNgay, int ptonghop)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoBNTraTuTrucChungTu(pTuNgay, pDenNgay, ptonghop);
        }

        /// <summary>
        /// Lấy báo cáo tủ trực xuất cho bệnh nhân trong khoảng thời gian
        /// </summary>
        /// <param name="pTuNgay">Từ ngày</param>
        /// <param name="pDenNgay">Đến ngày</param>
        /// <param name="ptonghop">Tổng hợp</param>
        public DataTable GetBaoCaoTuTrucXuatBenhNhan(int pTuNgay, int pDenNgay, int ptonghop)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoTuTrucXuatBenhNhan(pTuNgay, pDenNgay, ptonghop);
        }

        public DataTable GetBaoCaoBNTraTuTrucBenhNhan(int pTuNgay, int pDenNgay, int ptonghop)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoBNTraTuTrucBenhNhan(pTuNgay, pDenNgay, ptonghop);
        }

        ///<summary>Lấy danh mục kho quản lý sử dụng thuốc
        ///</summary>
        public DataTable GetDMKhoQL()
        {
            return this.objQLSuDungThuocAdapter.GetDMKhoQL();
        }
        
        /// <summary>
        ///Lấy loại quản lý sử dụng thuốc
        /// </summary>
        public DataTable GetLoaiQL()
        {
            return this.objQLSuDungThuocAdapter.GetLoaiQL();
        }
        
        ///<summary>Lấy tồn kho tủ trực
        ///</summary>
        public DataTable GetTonKhoTuTruc()
        {
            return objQLSuDungThuocAdapter.GetTonKhoTuTruc();
        }

        ///<summary>Lấy số thuốc tủ trực
        ///</summary>
        public DataTable GetSoTongHopThuoc()
        {
            return objQLSuDungThuocAdapter.GetSoTongHopThuoc();
        }
        public DataTable GetSoTongHopThuoc(int pTuNgay, int pDenNgay)
        {
            return objQLSuDungThuocAdapter.GetSoTongHopThuoc(pTuNgay, pDenNgay);
        }
        public DataTable GetSoThuoc(string pMaDV, int pToaMo, int pTongHop, int pTruTra, int pTuTruc)
        {
            return objQLSuDungThuocAdapter.GetSoThuoc(pMaDV, pToaMo, pTongHop, pTruTra, pTuTruc);
        }
        public DataTable GetSoThuoc(string pMaDV, int iTuNgay, int iDenNgay, int pToaMo, int pTongHop, int pTruTra, int pTuTruc)
        {
            // This version inserts iTuNgay and iDenNgay right after pMaDV, which shifts the
            // remaining flags two places compared with the five-argument overload.
            return objQLSuDungThuocAdapter.GetSoThuoc(pMaDV, iTuNgay, iDenNgay, pToaMo, pTongHop, pTruTra, pTuTruc);
        }
        public DataTable GetThongKeSuDungThuoc(DateTime pNgayBD, int iTuNgay, int iDenNgay, string pMaDV, int pTongHop, int pToaMo)
        {
            // The range is given twice, as DateTime pNgayBD and as int iTuNgay and iDenNgay, so
            // callers must keep the two consistent.
            return objQLSuDungThuocAdapter.GetThongKeSuDungThuoc(pNgayBD, iTuNgay, iDenNgay, pMaDV, pTongHop, pToaMo);
        }


        public DataTable GetBaoCaoPhieuXuatSanPham(int ptonghop)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoPhieuXuatSanPham(ptonghop);
        }
        public DataTable GetBaoCaoPhieuXuatSanPham(int pTuNgay, int pDenNgay, int ptonghop)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoPhieuXuatSanPham(pTuNgay, pDenNgay, ptonghop);
        }
        public DataTable GetBaoCaoPhieuXuatChungTu(int ptonghop)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoPhieuXuatChungTu(ptonghop);
        }
        public DataTable GetBaoCaoPhieuXuatChungTu(int pTuNgay, int pDenNgay, int ptonghop)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoPhieuXuatChungTu(pTuNgay, pDenNgay, ptonghop);
        }
        public DataTable GetBaoCaoXuatBenhNhan(int ptonghop)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoXuatBenhNhan(ptonghop);
        }
        public DataTable GetBaoCaoXuatBenhNhan(int pTuNgay, int pDenNgay, int ptonghop)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoXuatBenhNhan(pTuNgay, pDenNgay, ptonghop);
        }
        public DataTable GetBaoCaoXuatBacSi(int pTuNgay, int pDenNgay, int ptonghop)
        {
            // Only a range version exists here. There is no in-month overload, unlike the other
            // reports.
            return objQLSuDungThuocAdapter.GetBaoCaoXuatBacSi(pTuNgay, pDenNgay, ptonghop);
        }
        /// <summary>
        /// Lấy báo cáo công nợ khoa tổng hợp
        /// </summary>
        /// <param name="pMaDV">Mã khoa</param>
        /// <param name="pToaMo">Toa mở</param>
        /// <param name="pNhapTra">Nhập trả</param>
        /// <param name="pTuTruc">Tủ trực</param>
        public DataTable GetCongNoKhoaTongHop(string pMaDV, int pToaMo, int pNhapTra, int pTuTruc)
        {
            return objQLSuDungThuocAdapter.GetCongNoKhoaTongHop(pMaDV, pToaMo, pNhapTra, pTuTruc);
        }

        /// <summary>
        /// Lấy báo cáo công nợ khoa
        /// </summary>
        /// <param name="pMaDV">Mã khoa</param>
        /// <param name="pToaMo">Toa mở</param>
        /// <param name="pNhapTra">Nhập trả</param>
        /// <param name="pTuTruc">Tủ trực</param>
        public DataTable GetCongNoKhoa(string pMaDV, int pToaMo, int pNhapTra, int pTuTruc)
        {
            // The parameters are the same as GetCongNoKhoaTongHop's, and only the adapter method
            // differs.
            return objQLSuDungThuocAdapter.GetCongNoKhoa(pMaDV, pToaMo, pNhapTra, pTuTruc);
        }

        /// <summary>
        /// Lấy dữ liệu khoa nhận tổng hợp (Dạng b22)
        /// </summary>
        /// <param name="pMaDV">Mã khoa</param>
        public DataTable GetKhoaNhanTongHop(string pMaDV)
        {
            return objQLSuDungThuocAdapter.GetKhoaNhanTongHop(pMaDV);
        }

        /// <summary>
        /// Lấy dữ liệu khoa nhận chi tiết (Dạng b18b)
        /// </summary>
        /// <param name="pMaDV">Mã khoa</param>
        public DataTable GetKhoaNhanChiTiet(string pMaDV)
        {
            return objQLSuDungThuocAdapter.GetKhoaNhanChiTiet(pMaDV);
        }

        /// <summary>
        /// Lấy dữ liệu khoa trả tổng hợp (Dạng b22)
        /// </summary>
        /// <param name="pMaDV">Mã khoa</param>
        public DataTable GetKhoaTraTongHop(string pMaDV)
        {
            return objQLSuDungThuocAdapter.GetKhoaTraTongHop(pMaDV);
        }

        /// <summary>
        /// Lấy dữ liệu khoa trả chi tiết (Dạng b18b)
        /// </summary>
        /// <param name="pMaDV">Mã khoa</param>
        public DataTable GetKhoaTraChiTiet(string pMaDV)
        {
            return objQLSuDungThuocAdapter.GetKhoaTraChiTiet(pMaDV);
        }

        /// <summary>
        /// Lấy báo cáo công nợ khoa tổng hợp
        /// </summary>
        /// <param name="pMaDV">Mã khoa</param>
        /// <param name="pToaMo">Toa mở</param>
        /// <param name="pTuTruc">Tủ trực</param>
        /// <param name="pRaVien">Ra viện</param>
        /// <param name="pMaDT">Mã đối tượng</param>
        public DataTable GetBaoCaoCongNoTongHop(string pMaDV, int pToaMo, int pTuTruc, string pRaVien, string pMaDT)
        {
            // pRaVien is a string here, while GetTongHopThuocVTTH takes it as an int.
            return objQLSuDungThuocAdapter.GetBaoCaoCongNoTongHop(pMaDV, pToaMo, pTuTruc, pRaVien, pMaDT);
        }

        /// <summary>
        /// Lấy báo cáo công nợ điều trị
        /// </summary>
        /// <param name="pMaDV">Mã khoa</param>
        /// <param name="pToaMo">Toa mở</param>
        /// <param name="pTuTruc">Tủ trực</param>
        public DataTable GetBaoCaoCongNoDieuTri(string pMaDV, int pToaMo, int pTuTruc)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoCongNoDieuTri(pMaDV, pToaMo, pTuTruc);
        }

        /// <summary>
        /// Lấy báo cáo công nợ ra viện
        /// </summary>
        /// <param name="pMaDV">Mã khoa</param>
        /// <param name="pToaMo">Toa mở</param>
        /// <param name="pTuTruc">Tủ trực</param>
        public DataTable GetBaoCaoCongNoRaVien(string pMaDV, int pToaMo, int pTuTruc)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoCongNoRaVien(pMaDV, pToaMo, pTuTruc);
        }
        public DataTable GetBaoCaoTuTrucXuatSanPhamDieuVe()
        {
            return objQLSuDungThuocAdapter.GetBaoCaoTuTrucXuatSanPhamDieuVe();
        }
        public DataTable GetBaoCaoTuTrucXuatSanPhamDieuVe(int pTuNgay, int pDenNgay)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoTuTrucXuatSanPhamDieuVe(pTuNgay, pDenNgay);
        }
        public DataTable GetBaoCaoTuTrucXuatChungTuDieuVe()
        {
            return objQLSuDungThuocAdapter.GetBaoCaoTuTrucXuatChungTuDieuVe();
        }
        public DataTable GetBaoCaoTuTrucXuatChungTuDieuVe(int pTuNgay, int pDenNgay)
        {
            return objQLSuDungThuocAdapter.GetBaoCaoTuTrucXuatChungTuDieuVe(pTuNgay, pDenNgay);
        }
        public DataTable GetBaoCaoXuatKhoTheoDoiTuong(int ptonghop, int pLoaiXuat, int pTuNgay, int pDenNgay, int pTuTruc, int pToaMo, int pNgoaiTru)
        {
            // Seven int arguments are passed by position. Swapping any two still compiles, so the
            // order must match the adapter's.
            return objQLSuDungThuocAdapter.GetBaoCaoXuatKhoTheoDoiTuong(ptonghop, pLoaiXuat, pTuNgay, pDenNgay, pTuTruc, pToaMo, pNgoaiTru);
        }
        public DataSet GetDsMienGiamTaiKhoa(int pTuNgay, int pDenNgay, string pMaDV)
        {
            // This returns a DataSet rather than a DataTable, so callers read one or more tables
            // from it.
            return objQLSuDungThuocAdapter.GetDsMienGiamTaiKhoa(pTuNgay, pDenNgay, pMaDV);
        }

        public DataTable GetDsMienGiamTaiVienPhi(string pMaDV)
        {
            // Only pMaDV is taken, with no day range, unlike GetDsMienGiamTaiKhoa.
            return objQLSuDungThuocAdapter.GetDsMienGiamTaiVienPhi(pMaDV);
        }
        public System.Collections.Hashtable GetMaxMinDate(string pThangKT, string pNamKT)
        {
            // A Hashtable is untyped, and the caller must cast each value it reads.
            return objQLSuDungThuocAdapter.GetMaxMinDate(pThangKT, pNamKT);
        }
        public DataTable GetNXT_TuTruc(string pMaDV, string pThangKT, string pNamKT)
        {
            return this.objQLSuDungThuocAdapter.GetNXT_TuTruc(pMaDV, pThangKT, pNamKT);
        }
        public DataTable GetDmDoiTuong(int ploai)
        {
            // The public name differs from the adapter's dtDoiTuong, so a rename or search must
            // cover both.
            return this.objQLSuDungThuocAdapter.dtDoiTuong(ploai);
        }
    }
}
