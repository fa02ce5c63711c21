/*
 * Wraps one data-access adapter and forwards every public call to it unchanged, returning whatever
 * the adapter returns. The constructor is the only place the adapter is created, so the five
 * values given there are fixed for the life of the instance and shared by all later calls. No
 * method validates, converts or caches anything: arguments, DataTables and nulls reach the adapter
 * exactly as passed. Any exception the adapter throws reaches the caller. Callers must build the
 * object before use and need a new instance to work with different constructor values.
 */
using System;
using DataAccess.Adapter;
using System.Data;
using System.Collections;

namespace BusinessLogic.Classes
{
    public class ChinhThongTin
    {
        /// <summary>
        /// Set once in the constructor and never reassigned, so all members work against the same
        /// adapter; being private, it is reachable only through the methods below.
        /// </summary>
        private ChinhThongTinAdapter objThongTinBenhNhanAdapter;
        /// <summary>
        /// The five strings go straight to the adapter constructor in the same order; nothing here
        /// checks them, so an empty or null value is passed on as is.
        /// </summary>
        public ChinhThongTin(string pThang, string pThangKT, string pNamKT, string pTaiKhoan, string pTenMay)
        {
            objThongTinBenhNhanAdapter = new ChinhThongTinAdapter(pThang, pThangKT, pNamKT, pTaiKhoan, pTenMay);
        }
        /// <summary>
        /// The string is passed as given and the adapter's result is returned typed as object, so
        /// callers must cast it themselves.
        /// </summary>
        public object GetTen(string pSQL)
        {
            return objThongTinBenhNhanAdapter.GetTen(pSQL);
        }
        /// <summary>
        /// UpdateThangRV and UpdateThangVV hand the caller's table to the adapter as is; no rows
        /// are added, removed or filtered here, so the table must already hold what the adapter
        /// expects.
        /// </summary>
        public void UpdateThangRV(DataTable pTable)
        {
            objThongTinBenhNhanAdapter.UpdateThangRV(pTable);
        }
        public void UpdateThangVV(DataTable pTable)
        {
            objThongTinBenhNhanAdapter.UpdateThangVV(pTable);
        }
        public DataTable GetBNNoiTru(string pMaDV)
        {
            return objThongTinBenhNhanAdapter.GetBNNoiTru(pMaDV);
        }
        public DataTable GetBNNoiTruXoa(string pMaDV)
        {
            return objThongTinBenhNhanAdapter.GetBNNoiTruXoa(pMaDV);
        }
        /// <summary>
        /// These two take pThangKT and pNamKT on each call as well as through the constructor, and
        /// forward the per-call values; nothing here checks that the two sets agree.
        /// </summary>
        public DataTable GetBNNoiTruVaoVienSaiThang(string pMaDV, string pThangKT, string pNamKT)
        {
            return objThongTinBenhNhanAdapter.GetBNNoiTruVaoVienSaiThang(pMaDV, pThangKT, pNamKT);
        }
        public DataTable GetBNNoiTruRaVienSaiThang(string pMaDV, string pThangKT, string pNamKT)
        {
            return objThongTinBenhNhanAdapter.GetBNNoiTruRaVienSaiThang(pMaDV, pThangKT, pNamKT);
        }
        /// <summary>
        /// UpdateNgayVV and UpdateNgayRV take the new date as a DateTime but pNgayGoc as a string,
        /// passing both unchanged, so formatting pNgayGoc is left to the caller.
        /// </summary>
        public void UpdateNgayVV(string pMaBN, string pMaBA, DateTime pNgayVV, string pHoTen, string pNgayGoc, string pModule)
        {
            objThongTinBenhNhanAdapter.UpdateNgayVV(pMaBN, pMaBA, pNgayVV, pHoTen, pNgayGoc, pModule);
        }
        public void UpdateNgayRV(string pMaBN, string pMaBA, DateTime pNgayRV, string pHoTen, string pNgayGoc, string pModule)
        {
            objThongTinBenhNhanAdapter.UpdateNgayRV(pMaBN, pMaBA, pNgayRV, pHoTen, pNgayGoc, pModule);
        }
        /// <summary>
        /// pUsername and pTenMay arrive per call even though the constructor also received an
        /// account and machine name; this method forwards only the per-call pair.
        /// </summary>
        public void DoiTrangThaiRaVien(string pMaBN, string pMaBA, string pHoTen, string pUsername, string pTenMay, string pNgayTraVe, string pModule, string pNoidung)
        {
            objThongTinBenhNhanAdapter.DoiTrangThaiRaVien(pMaBN, pMaBA, pHoTen, pUsername, pTenMay, pNgayTraVe, pModule, pNoidung);
        }
        /// <summary>
        /// All fourteen values are forwarded in declaration order; because many neighbouring
        /// parameters are strings, swapping two at a call site still compiles and is not caught
        /// here.
        /// </summary>
        public void UpDateThongTinBenhNhan(string pMaBN, string pMaKB, string pMaBA, string pMaDT, string pMaThe, DateTime pNgayBD, DateTime pNgayKT, string pMaBVDK, string pMaNoiCap, string pGiayKS, string pLoaiQH, string pHoTenQH, string pDiaChiQH, DateTime pNgayChinh)
        {
            objThongTinBenhNhanAdapter.UpDateThongTinBenhNhan(pMaBN, pMaKB, pMaBA, pMaDT, pMaThe, pNgayBD, pNgayKT, pMaBVDK, pMaNoiCap, pGiayKS, pLoaiQH, pHoTenQH, pDiaChiQH, pNgayChinh);
        }
        /// <summary>
        /// UpDateChiPhi and UpDateChiPhiBH2_BH1 have identical parameter lists and forward the same
        /// arguments, differing only in which adapter method they call, so picking one at a call
        /// site picks the adapter path.
        /// </summary>
        public void UpDateChiPhi(string pMaBN, string pMaKB, string pMaBA, string pHoTen, string pMaDT, string pMaThe, DataTable pDtThuoc, DataTable pDtCLS, string pModule)
        {
            objThongTinBenhNhanAdapter.UpDateChiPhi(pMaBN, pMaKB, pMaBA, pHoTen, pMaDT, pMaThe, pDtThuoc, pDtCLS, pModule);
        }
        public void UpDateChiPhiBH2_BH1(string pMaBN, string pMaKB, string pMaBA, string pHoTen, string pMaDT, string pMaThe, DataTable pDtThuoc, DataTable pDtCLS, string pModule)
        {
            objThongTinBenhNhanAdapter.UpDateChiPhiBH2_BH1(pMaBN, pMaKB, pMaBA, pHoTen, pMaDT, pMaThe, pDtThuoc, pDtCLS, pModule);
        }
        /// <summary>
        /// Only the table is passed, with no record keys, so the result depends solely on the table
        /// contents as the adapter reads them.
        /// </summary>
        public bool CheckChuyenChiPhi(DataTable dtThuoc)
        {
            return objThongTinBenhNhanAdapter.CheckChuyenChiPhi(dtThuoc);
        }
        /// <summary>
        /// Unlike the other UpDateChiPhi methods, this takes a second key pMaBA2 right after pMaBA
        /// and pMaThe2 in place of pMaThe.
        /// </summary>
        public void UpDateChiPhiBH1_BH2(string pMaBN, string pMaKB, string pMaBA,string pMaBA2, string pHoTen, string pMaDT, string pMaThe2, DataTable pDtThuoc, DataTable pDtCLS, string pModule)
        {
            objThongTinBenhNhanAdapter.UpDateChiPhiBH1_BH2(pMaBN, pMaKB, pMaBA,pMaBA2, pHoTen, pMaDT, pMaThe2, pDtThuoc, pDtCLS, pModule);
        }
        /// <summary>
        /// The four int arguments are passed through as given; nothing here limits them to
        /// particular values.
        /// </summary>
        public void UpDateGiaCLS(string pMaBN, string pMaKB, string pMaBA, DataTable pTable, int pBHYT, int pLayGiaDan, int pLayGiaDV, int pThongTu37)
        {
            objThongTinBenhNhanAdapter.UpDateGiaCLS(pMaBN, pMaKB, pMaBA, pTable, pBHYT, pLayGiaDan, pLayGiaDV, pThongTu37);
        }
        /// <summary>
        /// Thirty-two arguments are forwarded in declaration order; six are typed object
        /// (pGioiTinh, pVienChuc, pThanhThi, pTuoi, pDVTTuoi, pNgayCap), so they can carry null or
        /// any type and are not converted here.
        /// </summary>
        public void CapNhatThongTinBenhNhan(string pMaBN, string pMaKB, string pHoLot, string pTen, object pGioiTinh, DateTime pNgaySinh, string pDiaChi, string pDienThoai, string pCMND, string pNoiCT, string pMaCV, string pMaQG, string pMaNghe, string pMaDT, string pMaTG, string pMaXa, string pNgoaiKieu, object pVienChuc, object pThanhThi, object pTuoi, object pDVTTuoi, string pNoiDung, string pMaNoiGT, string pNoiGT, string pDienThoaiQH, object pNgayCap, string pNoiCap, string pBHXH, string pIDDinhDanh, DateTime pNgaySinhQH, int pTuoiQH, string pCMNDQH)
        {
            objThongTinBenhNhanAdapter.CapNhatThongTinBenhNhan(pMaBN, pMaKB, pHoLot, pTen, pGioiTinh, pNgaySinh, pDiaChi, pDienThoai, pCMND, pNoiCT, pMaCV, pMaQG, pMaNghe, pMaDT, pMaTG, pMaXa, pNgoaiKieu, pVienChuc, pThanhThi, pTuoi, pDVTTuoi, pNoiDung, pMaNoiGT, pNoiGT, pDienThoaiQH, pNgayCap, pNoiCap, pBHXH,pIDDinhDanh,pNgaySinhQH,pTuoiQH,pCMNDQH);
        }
        /// <summary>
        /// pPTThu1 and pPTThu2 are decimals and the last three are ints; they are forwarded without
        /// rounding or range checks.
        /// </summary>
        public void CapNhatBNNoiTru(string pMaBN, string pMaBA, string pMaNoiGT, string pNoiGT, string pTinhTrangVV, string pCDTD, string pNoiDung, int pTuyen, decimal pPTThu1, decimal pPTThu2, string pModule, int pNamSinh, int pBANgay, int pTuyenXML)
        {
            objThongTinBenhNhanAdapter.CapNhatBNNoiTru(pMaBN, pMaBA, pMaNoiGT, pNoiGT, pTinhTrangVV, pCDTD, pNoiDung, pTuyen, pPTThu1, pPTThu2, pModule,pNamSinh,pBANgay,pTuyenXML);
        }
        public void CapNhatGoiDV(string pMaBN, string pMaBA, string pMaKB, int pLoaiGoi, string pModule, string pNoiDung)
        {
            objThongTinBenhNhanAdapter.CapNhatGoiDV(pMaBN, pMaBA, pMaKB, pLoaiGoi, pModule, pNoiDung);
        }
        /// <summary>
        /// XoaHoSoBenhAn and PhucHoiHoSoBenhAn share one argument list and forward it identically;
        /// only the adapter method differs.
        /// </summary>
        public void XoaHoSoBenhAn(string pMaBN, string pMaBA, string pHoTen, string pUsername, string pTenMay, string pModule)
        {
            objThongTinBenhNhanAdapter.XoaHoSoBenhAn(pMaBN, pMaBA, pHoTen, pUsername, pTenMay, pModule);
        }
        public void PhucHoiHoSoBenhAn(string pMaBN, string pMaBA, string pHoTen, string pUsername, string pTenMay, string pModule)
        {
            objThongTinBenhNhanAdapter.PhucHoiHoSoBenhAn(pMaBN, pMaBA, pHoTen, pUsername, pTenMay, pModule);
        }
        /// <summary>
        /// The bool and int results from here through KiemTraTTTienAn come straight from the
        /// adapter; what a given number means is set there, not in this class.
        /// </summary>
        public bool KiemTraCoChiPhiPhatSinh(string pMaBN, string pMaBA)
        {
            return objThongTinBenhNhanAdapter.KiemTraCoChiPhiPhatSinh(pMaBN, pMaBA);
        }
        public bool KiemTraCoPhieuThu(string pMaBN, string pMaBA, string pLoai)
        {
            return objThongTinBenhNhanAdapter.KiemTraCoPhieuThu(pMaBN, pMaBA,pLoai);
        }
        public void UpdateHoTenCon(string pMaBA, string pMaBN, string pHoTen)
        {
            objThongTinBenhNhanAdapter.UpdateHoTenCon(pMaBA, pMaBN, pHoTen);
        }
        public int GetNhanPhieu(string pMaBN, string pMaBA)
        {
            return objThongTinBenhNhanAdapter.GetNhanPhieu(pMaBN, pMaBA);
        }
        public int BNDaDongTienVP(string pMaBN, string pMaBA)
        {
            return objThongTinBenhNhanAdapter.BNDaDongTienVP( pMaBN, pMaBA);
        }
        public int BNDaGuiXML130(string pMaBN, string pMaBA, string pMaKB)
        {
            return objThongTinBenhNhanAdapter.BNDaGuiXML130(pMaBN, pMaBA, pMaKB);
        }
        public int KiemTraTTTienAn(string pMaBN, string pMaBA)
        {
            return objThongTinBenhNhanAdapter.KiemTraTTTienAn( pMaBN, pMaBA);
        }
        /// <summary>
        /// The Hashtable is returned as the adapter built it, so callers read untyped values by
        /// key, and a missing key yields null from the indexer.
        /// </summary>
        public Hashtable KTTheBH2(string pMaBNMe, string pMaBAMe)
        {
            return objThongTinBenhNhanAdapter.KTTheBH2(pMaBNMe, pMaBAMe);
        }
        public DataTable GetDsBenhNhan(string pMaDV, int pThangHT, int pThang03)
        {
            return objThongTinBenhNhanAdapter.GetDsBenhNhan(pMaDV, pThangHT, pThang03);
        }
        /// <summary>
        /// The catch rethrows whatever the adapter raises, so callers see the failure just as with
        /// the other methods.
        /// </summary>
        public void ChuyenCP_The2toThe1(string pMaBN, string pMaBA)
        {
            try
            {
                objThongTinBenhNhanAdapter.ChuyenCP_The2toThe1(pMaBN, pMaBA);
            }
            catch (Exception ex)
            { throw ex; }
        }
        /// <summary>
        /// KiemTraRaVien, CheckBNCovid and CheckBNCovid2 share the argument order pMaBN, pMaBA,
        /// pMaKB, and each returns the adapter's bool unchanged.
        /// </summary>
        public bool KiemTraRaVien(string pMaBN, string pMaBA, string pMaKB)
        {
            return objThongTinBenhNhanAdapter.KiemTraRaVien(pMaBN, pMaBA, pMaKB);
        }
        public bool CheckBNCovid(string pMaBN, string pMaBA, string pMaKB)
        {
            return objThongTinBenhNhanAdapter.CheckBNCovid(pMaBN, pMaBA, pMaKB);
        }
        public bool CheckBNCovid2(string pMaBN, string pMaBA, string pMaKB)
        {
            return objThongTinBenhNhanAdapter.CheckBNCovid2(pMaBN, pMaBA, pMaKB);
        }
        /// <summary>
        /// Unlike most update methods here, this returns the adapter's bool, and it takes an
        /// account per call in addition to the one given at construction.
        /// </summary>
        public bool UpdateLechGiaCLS(string pmabn, string pmaba, string pmakb,string ptaikhoan, string pmodule)
        {
            return objThongTinBenhNhanAdapter.UpdateLechGiaCLS(pmabn, pmaba, pmakb,ptaikhoan, pmodule);
        }
        /// <summary>
        /// getCLSCovid and getThuocCovid take the same four arguments and return DataTables whose
        /// types match the dtCLS and dtThuoc parameters of updateCovid below.
        /// </summary>
        public DataTable getCLSCovid(string pmabn, string pmaba, string pmakb, int pthe1)
        {
            return objThongTinBenhNhanAdapter.getCLSCovid(pmabn, pmaba, pmakb, pthe1);
        }
        public DataTable getThuocCovid(string pmabn, string pmaba, string pmakb, int pthe1)
        {
            return objThongTinBenhNhanAdapter.getThuocCovid(pmabn, pmaba, pmakb, pthe1);
        }
        /// <summary>
        /// The two tables come first and the record keys follow, the reverse of most methods here,
        /// so argument order at call sites needs care.
        /// </summary>
        public void updateCovid(DataTable dtCLS, DataTable dtThuoc, int nguonkhac, string pmabn, string pmaba, string pmakb, int pthe1)
        {
            objThongTinBenhNhanAdapter.updateCovid(dtCLS, dtThuoc, nguonkhac, pmabn, pmaba, pmakb, pthe1);
        }
        public Hashtable GetDiaPhuong4750(string pID)
        {
            return objThongTinBenhNhanAdapter.GetDiaPhuong4750(pID);
        }
        /// <summary>
        /// Order here is pMaBN, pMaKB, pMaBA, while updateBHYT_CLS below uses pMaBN, pMaBA, pMaKB;
        /// both orders occur in this class, and a swap still compiles.
        /// </summary>
        public void capnhat_TraSaiThe(string pMaBN,string pMaKB,string pMaBA,string pMaBA2)
        {
            objThongTinBenhNhanAdapter.capnhat_TraSaiThe(pMaBN, pMaKB, pMaBA, pMaBA2);
        }
        /// <summary>
        /// pMaThe comes fourth and is forwarded with the record keys unchanged.
        /// </summary>
        public void updateBHYT_CLS(string pMaBN, string pMaBA, string pMaKB, string pMaThe)
        {
            objThongTinBenhNhanAdapter.updateBHYT_CLS(pMaBN, pMaBA, pMaKB, pMaThe);
        }
    }
}
