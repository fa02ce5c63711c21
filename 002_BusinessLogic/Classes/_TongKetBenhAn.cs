using System;
using DataAccess;
using DataAccess.Adapter;
using System.Data;
using System.Collections;

namespace BusinessLogic.Classes
{
    /// <summary>
    /// Lớp nghiệp vụ bệnh án
    /// </summary>
    public class _TongKetBenhAn
    {
        /// <summary>
        /// The adapter is built once, in the constructor, and every method on this instance reuses
        /// it. The month, year, department code, account and machine name given at construction
        /// therefore apply to every call. Calls that need other values need a new instance.
        /// </summary>
        private _TongKetBenhAnAdapter objTongKetBenhAnAdapter;
       
        /// <summary>
        /// No argument is checked or converted here. Null or empty values go to the adapter as
        /// given.
        /// </summary>
        public _TongKetBenhAn(string pThang, string pNam, string pMaKhoa, string pTaiKhoan, string pTenMay)
        {
            objTongKetBenhAnAdapter = new _TongKetBenhAnAdapter(pThang, pNam, pMaKhoa, pTaiKhoan, pTenMay);
        }


        /// <summary>
        /// Hàm lấy tên các loại
        /// </summary>
        /// <param name="pSQL">Câu lệnh SQL</param>
        /// <returns>Tên các loại</returns>
        public object GetTen(string pSQL)
        {
            // The SQL text is forwarded unchanged and the result comes back as object, so callers
            // must cast it to the type they expect.
            return objTongKetBenhAnAdapter.GetTen(pSQL);
        }

        /// <summary>
        /// Hàm lấy thông tin Tổng kết bệnh mắt
        /// </summary>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaBA">Mã bệnh án</param>
        /// <param name="pMaHSBA">Mã hồ sơ bệnh án</param>
        /// <returns>Bảng Hashtable TongKetBenhAnMat</returns>
        public Hashtable GetTKBAMat(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objTongKetBenhAnAdapter.GetTKBAMat(pMaBN, pMaBA, pMaHSBA);
        }

        /// <summary>
        /// Hàm lấy thông tin Tổng kết bệnh sản mổ đẻ
        /// </summary>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaBA">Mã bệnh án</param>
        /// <param name="pMaHSBA">Mã hồ sơ bệnh án</param>
        /// <returns>Bảng Hashtable TongKetBenhAnSan</returns>
        public Hashtable GetTKSanBD(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objTongKetBenhAnAdapter.GetTKSanBD(pMaBN, pMaBA, pMaHSBA);
        }

        /// <summary>
        /// Hàm lấy thông tin Tổng kết bệnh án
        /// </summary>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaBA">Mã bệnh án</param>
        /// <returns>Bảng Hashtable TongKetBenhAn</returns>
        public Hashtable GetTongKetBA(string pMaBN, string pMaBA)
        {
            // This overload has no pMaHSBA and maps to the two-argument adapter overload. Use the
            // three-argument version when the record file code is known.
            return objTongKetBenhAnAdapter.GetTongKetBA(pMaBN, pMaBA);
        }
        /// <summary>
        /// Hàm lấy thông tin Tổng kết bệnh án
        /// </summary>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaBA">Mã bệnh án</param>
        /// <param name="pMaHSBA">Mã hồ sơ bệnh án</param>
        /// <returns>Bảng Hashtable TongKetBenhAn</returns>
        public Hashtable GetTongKetBA(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objTongKetBenhAnAdapter.GetTongKetBA(pMaBN, pMaBA, pMaHSBA);
        }

        /// <summary>
        /// Hàm lấy thông tin lịch sử tổng kết bệnh án
        /// </summary>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaBA">Mã bệnh án</param>
        /// <returns>Bảng Datatable Tổng kết bệnh án</returns>
        public DataTable GetLichSuTongKetBA(string pMaBN, string pMaBA)
        {
            return objTongKetBenhAnAdapter.GetLichSuTongKetBA(pMaBN, pMaBA);
        }

        /// <summary>
        /// Hàm insert dữ liệu Tổng kết bệnh án mắt
        /// </summary>
        public void Insert_TKBAMat(string pMaBN, string pMaKB, string pMaBA, string pQTBenhLy, string pCanLS, string pPPDieuTri, string pThiLucP, string pThiLucT, string pThiLucPK, string pThiLucTK, string pNhanApP, string pNhanAPT, string pTTRaVien, string pHuongDT, string pNguoiGiao, string pNguoiNhan, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // The adapter takes the same long run of adjacent string parameters. Swapping two of
            // them still compiles and silently stores a value in the wrong field, so the order
            // here must match the adapter's parameter list exactly.
            objTongKetBenhAnAdapter.Insert_TKBAMat(pMaBN, pMaKB, pMaBA, pQTBenhLy, pCanLS, pPPDieuTri, pThiLucP, pThiLucT, pThiLucPK, pThiLucTK, pNhanApP, pNhanAPT, pTTRaVien, pHuongDT, pNguoiGiao, pNguoiNhan, pMaNV, pNgayBA, pMaHSBA);
        }

        /// <summary>
        /// Hàm insert dữ liệu Tổng kết bệnh án sản mổ đẻ, lúc sinh
        /// </summary>
        public void Insert_TKSanBD(string pMaBN, string pMaKB, string pMaBA, DateTime pNgayVB, DateTime pSSNgaySinh, object pSSApGar1, object pSSApGar5, object pSSApGar10, object pSSCanNang, object pSSChieuCao, object pSSVongDau, object pSSDonThai, object pSSDaThai, object pSSTatBS, object pSSCoHM, string pSSTenTatBS, string pSSTTTre, string pSSXuLy, object pRrau, DateTime pRngaySR, string pRcachSR, string pRmatMang, string pRmatMui, string pRbanhRau, object pRcanNang, object pRrauCC, object pRCDCR, object pRChayMauSS, object pRmauMat, object pRKiemSoatTC, string pRxuLy, string pSDDa, string pSDNiemMac, object pSDPPDe, string pSDLyDoCT, object pSDTangSM, string pSDPPKhau, object pSDSMKhau, object pSDCoTC, object pSDMach, object pSDNhietDo, string pSDHuyetAp, object pSDNhipTho, string pMaNV, DateTime pNgayBA, string pMaHSBA, string pNguoiTheoDoi, string pChucDanh, string pMaICDTPT, string pKQCDoanTPT, string pMaICDSPT, string pKQCDoanSPT)
        {
            // The many parameters typed object accept any value, so no type or range check happens
            // at this layer. Whatever the caller passes reaches the adapter unchanged, and the
            // same ordering rule applies to the long argument list.
            objTongKetBenhAnAdapter.Insert_TKSanBD(pMaBN, pMaKB, pMaBA, pNgayVB, pSSNgaySinh, pSSApGar1, pSSApGar5, pSSApGar10, pSSCanNang, pSSChieuCao, pSSVongDau, pSSDonThai, pSSDaThai, pSSTatBS, pSSCoHM, pSSTenTatBS, pSSTTTre, pSSXuLy, pRrau, pRngaySR, pRcachSR, pRmatMang, pRmatMui, pRbanhRau, pRcanNang, pRrauCC, pRCDCR, pRChayMauSS, pRmauMat, pRKiemSoatTC, pRxuLy, pSDDa, pSDNiemMac, pSDPPDe, pSDLyDoCT, pSDTangSM, pSDPPKhau, pSDSMKhau, pSDCoTC, pSDMach, pSDNhietDo, pSDHuyetAp, pSDNhipTho, pMaNV, pNgayBA, pMaHSBA, pNguoiTheoDoi, pChucDanh, pMaICDTPT, pKQCDoanTPT, pMaICDSPT, pKQCDoanSPT);
        }

        /// <summary>
        /// Hàm insert dữ liệu tổng kết bệnh án
        /// </summary>
        public void Insert_TongKetBA(string pMaBN, string pMaKB, string pMaBA, string pQTBenhLy, string pKQXetNghiem, string pPPDieuTri, int pCachDT, string pTXTPTaiU, string pTXTPTaiHach, string pTXDTTaiU, string pTXDTTaiHach, string pPhauThuat, string pTXHPTaiU, string pTXHPTaiHach, string pHoaChat, int pSoDot, int pDapUng, string pDieuTriK, string pTTRaVien, string pHuongDT, string pNguoiGiao, string pNguoiNhan, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // pCachDT, pSoDot and pDapUng are passed as plain int values with no range check at
            // this layer.
            objTongKetBenhAnAdapter.Insert_TongKetBA(pMaBN, pMaKB, pMaBA, pQTBenhLy, pKQXetNghiem, pPPDieuTri, pCachDT, pTXTPTaiU, pTXTPTaiHach, pTXDTTaiU, pTXDTTaiHach, pPhauThuat, pTXHPTaiU, pTXHPTaiHach, pHoaChat, pSoDot, pDapUng, pDieuTriK, pTTRaVien, pHuongDT, pNguoiGiao, pNguoiNhan, pMaNV, pNgayBA, pMaHSBA);
        }
        /// <summary>
        /// Hàm lấy thông tin Tổng kết bệnh án phụ khoa
        /// </summary>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaBA">Mã bệnh án</param>
        /// <param name="pMaHSBA">Mã hồ sơ bệnh án</param>
        /// <returns>Bảng DataTable Tổng kết bệnh án phụ khoa</returns>
        public DataTable GetHSPA(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objTongKetBenhAnAdapter.GetHSPA(pMaBN, pMaBA, pMaHSBA);
        }
        /// <summary>
        /// Hàm lấy thông tin Tổng kết bệnh án phụ khoa
        /// </summary>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaBA">Mã bệnh án</param>
        /// <returns>Bảng DataTable Tổng kết bệnh án phụ khoa</returns>
        public DataTable GetHSPA(string pMaBN, string pMaBA)
        {
            // Two-argument form of GetHSPA, forwarding without pMaHSBA to the matching adapter
            // overload.
            return objTongKetBenhAnAdapter.GetHSPA(pMaBN, pMaBA);
        }
        /// <summary>
        /// Hàm insert tổng kết bệnh án phụ khoa
        /// </summary>
        public void Insert_HSPA(string pMaBN, string pMaKB, string pMaBA, DataTable pTable, string pMaHSBA)
        {
            // The caller's DataTable reference itself is passed on, not a copy made here. Changes
            // the caller makes to it before this call returns are what the adapter sees.
            objTongKetBenhAnAdapter.Insert_HSPA(pMaBN, pMaKB, pMaBA, pTable, pMaHSBA);
        }
        /// <summary>
        /// Hàm lấy thông tin Tổng kết bệnh án sản phụ thai
        /// </summary>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaBA">Mã bệnh án</param>
        /// <returns>Bảng DataTable Tổng kết bệnh án sản phụ thai</returns>
        public DataTable GetTKSanPT(string pMaBN, string pMaBA)
        {
            return objTongKetBenhAnAdapter.GetTKSanPT(pMaBN, pMaBA);
        }
        /// <summary>
        /// Hàm insert tổng kết bệnh án sản phụ thai
        /// </summary>
        public void Insert_SANPT(string pMaBN, string pMaKB, string pMaBA, DataTable pTable)
        {
            // Unlike Insert_HSPA, this insert takes no pMaHSBA, so only the patient, KB and record
            // codes identify the rows written from pTable.
            objTongKetBenhAnAdapter.Insert_SANPT(pMaBN, pMaKB, pMaBA, pTable);
        }
    }
}
