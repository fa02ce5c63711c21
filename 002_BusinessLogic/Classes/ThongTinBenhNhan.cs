/*
 * Wraps one ThongTinBenhNhanAdapter in a business-layer class. The adapter is built from the four
 * strings given to the constructor, and every public method calls it. Nearly every method passes
 * its arguments through in the same order and returns what the adapter returns: lookups come back
 * as ArrayList, Hashtable, DataTable, Object or a scalar, and writes return Boolean or nothing.
 * Only the dmxa list and the two dmchucai lists do work here, building SQL text and handing it to
 * GetMultValues with a key column name. No method catches exceptions, so an adapter error reaches
 * the caller unchanged. The class holds no state apart from the adapter.
 */
using DataAccess.Adapter;
using System;
using System.Collections;
using System.Data;
namespace BusinessLogic.Classes
{
    public class ThongTinBenhNhan
    {
        /// <summary>
        /// Assigned only in the constructor and never replaced, so all calls on one instance share
        /// the same adapter object. If the adapter constructor throws, no instance exists, so
        /// methods never see this field as null.
        /// </summary>
        private ThongTinBenhNhanAdapter objThongTinBenhNhanAdapter;

        /// <summary>
        /// The four strings are handed to the adapter unchanged and are not kept in this class.
        /// Many later methods take pMaBN, pMaBA or pMaKB again as arguments and pass both sets
        /// down; which one the adapter uses is decided in the adapter.
        /// </summary>
        public ThongTinBenhNhan(String pThang, String pMaBN, String pMaBA, String pMaKB)
        {
            objThongTinBenhNhanAdapter = new ThongTinBenhNhanAdapter(pThang, pMaBN, pMaBA, pMaKB);
        }
        /// <summary>
        /// Builds a fixed query here instead of calling a dedicated adapter method. It selects
        /// viettat and tenxa from current.dmxa and names "viettat" as the key column for
        /// GetMultValues. The query has no WHERE or ORDER BY clause, so it reads every dmxa row, in
        /// whatever order the database returns.
        /// </summary>
        public ArrayList GetDanhMucPhuongXa()
        {
            String lsql = @"SELECT viettat, tenxa  FROM current.dmxa";
            return objThongTinBenhNhanAdapter.GetMultValues(lsql, "viettat");
        }
        /// <summary>
        /// pTheMoi is an int, while most codes in this class are strings. The result is typed
        /// Object, so callers must cast or convert it.
        /// </summary>
        public Object GetPTThu(string pMaCC, string pMaQL, int pTheMoi)
        {
            return objThongTinBenhNhanAdapter.GetPTThu(pMaCC, pMaQL, pTheMoi);
        }
        /// <summary>
        /// Takes the same two codes as GetPTThu but not the int flag. The result also comes back as
        /// Object.
        /// </summary>
        public Object GetPTNganSach(string pMaCC, string pMaQL)
        {
            return objThongTinBenhNhanAdapter.GetPTNganSach(pMaCC, pMaQL);
        }
        public Object GetPTThuTuyen(string pLoai)
        {
            return objThongTinBenhNhanAdapter.GetPTThuTuyen(pLoai);
        }
        /// <summary>
        /// The Boolean p4750 is passed on as given. GetDiaPhuong4750 and getPhuongXa4750 below are
        /// separate methods, so choosing one of them does not set this flag.
        /// </summary>
        public ArrayList GetVietTat(String pMaTinh, Boolean p4750)
        {
            return objThongTinBenhNhanAdapter.GetVietTat(pMaTinh, p4750);
        }

        /// <summary>
        /// First of two overloads: this one takes only the ward code. The two-argument form below
        /// also passes a viettat value. Both return the adapter's Hashtable as is.
        /// </summary>
        public Hashtable GetDiaPhuong(String pMaxa)
        {
            return objThongTinBenhNhanAdapter.GetDiaPhuong(pMaxa);
        }
        /// <summary>
        /// pViettat comes first and pMaxa second. Swapping them still compiles because both are
        /// strings, so check the order when calling this overload.
        /// </summary>
        public Hashtable GetDiaPhuong(String pViettat, String pMaxa)
        {
            return objThongTinBenhNhanAdapter.GetDiaPhuong(pViettat, pMaxa);
        }
        public Hashtable GetDiaPhuong4750(String pMaxa)
        {
            return objThongTinBenhNhanAdapter.GetDiaPhuong4750(pMaxa);
        }
        /// <summary>
        /// Takes patient keys per call even though the constructor already passed a set to the
        /// adapter. Callers can therefore read records other than the one the instance was built
        /// with.
        /// </summary>
        public Hashtable GetThongTinBenhNhan(string pMaBN, string pMaBA, string pMaKB)
        {
            return objThongTinBenhNhanAdapter.GetThongTinBenhNhan(pMaBN, pMaBA, pMaKB);
        }
        public Hashtable GetNgayDangKy(string pMaBN, string pMaBA)
        {
            return objThongTinBenhNhanAdapter.GetNgayDangKy(pMaBN, pMaBA);
        }
        public DataTable GetQuocGia()
        {
            return objThongTinBenhNhanAdapter.GetQuocGia();
        }
        public DataTable GetDMGioiTinh()
        {
            return objThongTinBenhNhanAdapter.GetDMGioiTinh();
        }

        public DataTable GetDMGoiDV()
        {
            return objThongTinBenhNhanAdapter.GetDMGoiDV();
        }
        public DataTable GetDMTuoi()
        {
            return objThongTinBenhNhanAdapter.GetDMTuoi();
        }
        /// <summary>
        /// The whole SQL statement comes from the caller and is passed on unchanged; the adapter
        /// runs it and returns a single Object.
        /// </summary>
        public Object GetTen(String pSQL)
        {
            return objThongTinBenhNhanAdapter.GetTen(pSQL);
        }
        /// <summary>
        /// Argument order is mathe, mabn, makb, maba. This puts makb before maba, unlike most
        /// methods here, which use MaBN, MaBA, MaKB.
        /// </summary>
        public Boolean ktTrungMaThe(String mathe, String mabn, String makb, String maba)
        {
            return objThongTinBenhNhanAdapter.ktTrungMaThe(mathe, mabn, makb, maba);
        }

        /// <summary>
        /// Sends thirty-two values in one call. They include separate DateTime fields for birth,
        /// card start and card end, and for the relative's birth date. Order matters because many
        /// adjacent parameters share a type, such as the string run from pQuocGia to pDoiTuong. A
        /// swap compiles but stores data in the wrong field.
        /// </summary>
        public void UpdateThongTinBenhNhan(string pMaBN, string pMaBA, string pMaKB, string pHoLot, string pTen, int pGioiTinh, DateTime pNgaySinh, int pTuoi, int pDVTuoi, string pQuocGia, string pDiaChi, string pDienThoai, string pCMND, string pGiayKS, string pDanToc,
            string pTonGiao, string pNgheNghiep, string pChucVu, string pNoiCT, string pDoiTuong, string pMaThe, DateTime pNgayBD, DateTime pNgayKT, string pNoiDK, string pLoaiQH, string pHoTenQH, string pDiaChiQH, string pDienThoaiQH, string pPhuongXa, int pLoaiGoi, DateTime pNgaySinhQH, int pTuoiQH)
        {
            objThongTinBenhNhanAdapter.UpdateThongTinBenhNhan(pMaBN, pMaBA, pMaKB, pHoLot, pTen, pGioiTinh, pNgaySinh, pTuoi, pDVTuoi, pQuocGia, pDiaChi, pDienThoai, pCMND, pGiayKS, pDanToc, pTonGiao, pNgheNghiep, pChucVu, pNoiCT, pDoiTuong, pMaThe, pNgayBD, pNgayKT, pNoiDK, pLoaiQH, pHoTenQH, pDiaChiQH, pDienThoaiQH, pPhuongXa, pLoaiGoi, pNgaySinhQH, pTuoiQH);
        }
        /// <summary>
        /// Takes each card field twice: the plain names and matching names ending in _BD
        /// (pDoiTuong/pDoiTuong_BD, pMaThe/pMaThe_BD and so on), passed side by side. The last
        /// three dates are typed Object rather than DateTime, so a caller can hand over a non-date
        /// value such as null. How each is stored is decided by the adapter.
        /// </summary>
        public void UpdateChinhDoiTuong(string pMaBN, string pMaBA, string pMaKB, string pDoiTuong, string pMaThe, DateTime pNgayBD, DateTime pNgayKT, string pNoiDK, string pMaBVKB, string pMaNoiCapThe,
            string pLoaiQH, string pHoTenQH, string pDiaChiQH, string pMaCC, int pTheMoi, string pDoiTuong_BD, string pMaThe_BD, DateTime pNgayBD_BD, DateTime pNgayKT_BD, string pNoiDK_BD, DateTime pNgayChinh,
            string pTaiKhoan, string pTenMay, string pLyDo, String pMaDV, string pMaNoiCap, string pGiayKS, int pBHSangTP, int pTuyen, int pHangBV, Decimal pPTThu,
            String pMaNoiGT, String pNoiGT, String pCDTD, String pUserName, String pModule, Object pNgayMienCT, Object pNgay5Nam, Object pNgayMienCT_KT)
        {
            objThongTinBenhNhanAdapter.UpdateChinhDoiTuong(pMaBN, pMaBA, pMaKB, pDoiTuong, pMaThe, pNgayBD, pNgayKT, pNoiDK, pMaBVKB, pMaNoiCapThe,
                pLoaiQH, pHoTenQH, pDiaChiQH, pMaCC, pTheMoi, pDoiTuong_BD, pMaThe_BD, pNgayBD_BD, pNgayKT_BD, pNoiDK_BD, pNgayChinh,
                pTaiKhoan, pTenMay, pLyDo, pMaDV, pMaNoiCap, pGiayKS, pBHSangTP, pTuyen, pHangBV, pPTThu, pMaNoiGT, pNoiGT, pCDTD, pUserName, pModule, pNgayMienCT, pNgay5Nam, pNgayMienCT_KT);
        }
        /// <summary>
        /// The money and rate values here are double, while similar values elsewhere in the class
        /// (pPTThu in UpdateChinhDoiTuong and InsertTTCon) are Decimal. Convert explicitly when
        /// moving values between these calls.
        /// </summary>
        public void UpdateVanChuyen2BnNoiTru(string pMaBN, string pMaBA, int pVanChuyen, int pNKho, double pTienHT, double pDVKTC, double pTienThuKTC, string pMaHoNgheo, double pPTNganSach, double pMienChiTra, string pDTSS, int pThetam, int pTuyenXML, int pSDNguonKhac, int pTuyen)
        {
            objThongTinBenhNhanAdapter.UpdateVanChuyen2BnNoiTru(pMaBN, pMaBA, pVanChuyen, pNKho, pTienHT, pDVKTC, pTienThuKTC, pMaHoNgheo, pPTNganSach, pMienChiTra, pDTSS, pThetam, pTuyenXML, pSDNguonKhac, pTuyen);
        }

        /// <summary>
        /// Passes two document strings and an int status for one patient and record. The return
        /// type is void, so a caller learns of failure only through an exception.
        /// </summary>
        public void UpdateGiayChungNhan2PSDangKy(string pMaBN, string pMaBA, string pGiayXacNhan, string pGiayChungSinh, int pTrangThaiChuyenTuyen) {
            objThongTinBenhNhanAdapter.UpdateGiayChungNhan2PSDangKy(pMaBN, pMaBA, pGiayXacNhan, pGiayChungSinh, pTrangThaiChuyenTuyen);
        }

        /// <summary>
        /// GetBN and GetBNTheBHYT both take only a card number and return a string. They are
        /// separate adapter methods, so their results need not match.
        /// </summary>
        public string GetBN(string mathe)
        {
            return objThongTinBenhNhanAdapter.GetBN(mathe);
        }
        /// <summary>
        /// Argument order is mabn then mathe, the reverse of ktTrungMaThe above, which starts with
        /// mathe.
        /// </summary>
        public Boolean ktTrungDMTheBHYT(string mabn, string mathe)
        {
            return objThongTinBenhNhanAdapter.ktTrungDMTheBHYT(mabn, mathe);
        }
        public string GetBNTheBHYT(string mathe)
        {
            return objThongTinBenhNhanAdapter.GetBNTheBHYT(mathe);
        }
        /// <summary>
        /// The admission date is passed as a long, not a DateTime, unlike UpdateNgayVV just below.
        /// The caller must supply it in whatever numeric form the adapter compares against.
        /// </summary>
        public bool KiemTraCPPhatSinhTruocNgayVV(string pMaBN, string pMaBA, long pNgayVV)
        {
            return objThongTinBenhNhanAdapter.KiemTraCPPhatSinhTruocNgayVV(pMaBN, pMaBA, pNgayVV);
        }
        /// <summary>
        /// pNgayGoc is a string, while the new date pNgayVV is a DateTime. The two are passed
        /// together along with the user name and machine name.
        /// </summary>
        public void UpdateNgayVV(String pMaBN, String pMaBA, DateTime pNgayVV, String pHoTen, String pNgayGoc, String pUsername, String pTenMay)
        {
            objThongTinBenhNhanAdapter.UpdateNgayVV(pMaBN, pMaBA, pNgayVV, pHoTen, pNgayGoc, pUsername, pTenMay);
        }
        public DataTable GetChinhDoiTuong()
        {
            return objThongTinBenhNhanAdapter.GetChinhDoiTuong();
        }
        public DataTable GetK()
        {
            return objThongTinBenhNhanAdapter.GetK();
        }
        /// <summary>
        /// Returns the server's value as Object, not DateTime. Callers convert it themselves, and
        /// it may differ from the local clock.
        /// </summary>
        public Object GetNgayHienTaiServer()
        {
            return objThongTinBenhNhanAdapter.GetNgayHienTaiServer();
        }
        /// <summary>
        /// Parameterless overload: selects every macc from current.dmchucai with no filter and keys
        /// the list on "macc".
        /// </summary>
        public ArrayList GetDSChuCai()
        {
            String lsql = @"SELECT macc FROM current.dmchucai";
            return objThongTinBenhNhanAdapter.GetMultValues(lsql, "macc");
        }

        /// <summary>
        /// Filtered overload. current.isnull(moi,0) turns a NULL moi into 0, so with pTheMoi = 0
        /// rows whose moi is NULL or 0 match. With pTheMoi = 1 the text ends "= 1" and only rows
        /// with moi equal to 1 match. The int is added to the query with ToString.
        /// </summary>
        public ArrayList GetDSChuCai(int pTheMoi)
        {
            String lsql = @"SELECT macc FROM current.dmchucai where current.isnull(moi,0) = " + pTheMoi.ToString();
            return objThongTinBenhNhanAdapter.GetMultValues(lsql, "macc");
        }
        public DataTable GetChamSoc(String pMaBN, String pMaBA, String pMaKB)
        {
            return objThongTinBenhNhanAdapter.GetChamSoc(pMaBN, pMaBA, pMaKB);
        }
        /// <summary>
        /// idchamsoc picks the row. taikhoan and tenmay are passed with it after the keys.
        /// </summary>
        public void deleteChamSoc(String pMaBN, String pMaBA, String pMaKB, String idchamsoc,String taikhoan,String tenmay) {
            objThongTinBenhNhanAdapter.deleteChamSoc(pMaBN, pMaBA, pMaKB, idchamsoc,taikhoan,tenmay);
        }
        public DataTable GetThongTin(String pMaBN, String pMaBA, String pMaKB)
        {
            return objThongTinBenhNhanAdapter.GetThongTin(pMaBN, pMaBA, pMaKB);
        }
        /// <summary>
        /// Vital signs are Decimal except pHuyetAp, which is a string. The Boolean result comes
        /// from the adapter. The parameter list matches UpdateDienBien exactly, so a caller can
        /// share one argument set between insert and update.
        /// </summary>
        public Boolean InsertDienBien(String pMaBN, String pMaBA, String pMaKB, String pMaNV,
            DateTime pNgay, Decimal pMach, String pHuyetAp, Decimal pNhietDo, Decimal pNhipTho, Decimal pChieuCao, Decimal pCanNang,
            String pMaICD, String pKQCDoan, String pMaICDP, String pKQCDoanP,
            String pDienBien, String pMaDV, String pBuong, String pSoGiuong, String pIDChamSoc, String pYLenh)
        {
            return objThongTinBenhNhanAdapter.InsertDienBien(pMaBN, pMaBA, pMaKB, pMaNV,
                pNgay, pMach, pHuyetAp, pNhietDo, pNhipTho, pChieuCao, pCanNang,
                 pMaICD, pKQCDoan, pMaICDP, pKQCDoanP,
                pDienBien, pMaDV, pBuong, pSoGiuong, pIDChamSoc, pYLenh);
        }
        /// <summary>
        /// Same signature and order as InsertDienBien. pIDChamSoc is part of the data passed
        /// through, and the adapter decides which row it touches.
        /// </summary>
        public Boolean UpdateDienBien(String pMaBN, String pMaBA, String pMaKB, String pMaNV,
           DateTime pNgay, Decimal pMach, String pHuyetAp, Decimal pNhietDo, Decimal pNhipTho, Decimal pChieuCao, Decimal pCanNang,
           String pMaICD, String pKQCDoan, String pMaICDP, String pKQCDoanP,
           String pDienBien, String pMaDV, String pBuong, String pSoGiuong, String pIDChamSoc, String pYLenh)
        {
            return objThongTinBenhNhanAdapter.UpdateDienBien(pMaBN, pMaBA, pMaKB, pMaNV,
                pNgay, pMach, pHuyetAp, pNhietDo, pNhipTho, pChieuCao, pCanNang,
                 pMaICD, pKQCDoan, pMaICDP, pKQCDoanP,
                pDienBien, pMaDV, pBuong, pSoGiuong, pIDChamSoc, pYLenh);
        }

        public DataTable GetPhieuInChamSoc(String pMaBN, String pMaBA, String pMaKB)
        {
            return objThongTinBenhNhanAdapter.GetPhieuInChamSoc(pMaBN, pMaBA, pMaKB);
        }

        /// <summary>
        /// These five truyendich readers come in pairs. The forms taking pID pass one id along, and
        /// the ALL forms leave it out.
        /// </summary>
        public DataTable GetTruyenDich(String pMaBN, String pMaBA, String pMaKB)
        {
            return objThongTinBenhNhanAdapter.GetTruyenDich(pMaBN, pMaBA, pMaKB);
        }

        public DataTable GetTruyenDichChiTiet(String pMaBN, String pMaBA, String pMaKB, String pID)
        {
            return objThongTinBenhNhanAdapter.GetTruyenDichChiTiet(pMaBN, pMaBA, pMaKB, pID);
        }
        public DataTable GetTruyenDichChiTietALL(String pMaBN, String pMaBA, String pMaKB)
        {
            return objThongTinBenhNhanAdapter.GetTruyenDichChiTietALL(pMaBN, pMaBA, pMaKB);
        }

        public DataTable GetTruyenDichIn(String pMaBN, String pMaBA, String pMaKB, String pID)
        {
            return objThongTinBenhNhanAdapter.GetTruyenDichIn(pMaBN, pMaBA, pMaKB, pID);
        }
        public DataTable GetTruyenDichInALL(String pMaBN, String pMaBA, String pMaKB)
        {
            return objThongTinBenhNhanAdapter.GetTruyenDichInALL(pMaBN, pMaBA, pMaKB);
        }

        /// <summary>
        /// pChiTiet carries the detail rows as a DataTable and is passed by reference. Whether the
        /// adapter changes it is decided there. pID leads the argument list, unlike InsertCNSong,
        /// where pID comes last.
        /// </summary>
        public Boolean InsertTruyenDich(String pID, String pMaBN, String pMaBA, String pMaKB, String pMaBS, String pMaYT, DateTime pNgay, Double pTocDo,
            DateTime pGioBD, DateTime pGioKT, String pMaDV, String pTaiKhoan, String pTenMay, DataTable pChiTiet)
        {
            return objThongTinBenhNhanAdapter.InsertTruyenDich(pID, pMaBN, pMaBA, pMaKB, pMaBS, pMaYT, pNgay, pTocDo, pGioBD, pGioKT, pMaDV, pTaiKhoan, pTenMay, pChiTiet);
        }
        /// <summary>
        /// Same signature as InsertTruyenDich, so the caller sends the full header plus the detail
        /// table again.
        /// </summary>
        public Boolean UpdateTruyenDich(String pID, String pMaBN, String pMaBA, String pMaKB, String pMaBS, String pMaYT, DateTime pNgay, Double pTocDo,
            DateTime pGioBD, DateTime pGioKT, String pMaDV, String pTaiKhoan, String pTenMay, DataTable pChiTiet)
        {
            return objThongTinBenhNhanAdapter.UpdateTruyenDich(pID, pMaBN, pMaBA, pMaKB, pMaBS, pMaYT, pNgay, pTocDo, pGioBD, pGioKT, pMaDV, pTaiKhoan, pTenMay, pChiTiet);
        }
        public Hashtable GetHangHoa(String pHangHoa)
        {
            return objThongTinBenhNhanAdapter.GetHangHoa(pHangHoa);
        }
        /// <summary>
        /// The Xoa methods for truyendich, soket and CNSong share one shape: id, the three patient
        /// keys, a DateTime, then account and machine.
        /// </summary>
        public Boolean XoaTruyenDich(String pID, String pMaBN, String pMaBA, String pMaKB, DateTime pNgay, String pTaiKhoan, String pTenMay)
        {
            return objThongTinBenhNhanAdapter.XoaTruyenDich(pID, pMaBN, pMaBA, pMaKB, pNgay, pTaiKhoan, pTenMay);
        }

        public DataTable GetSoKetDieutri15Ngay(String pMaBN, String pMaBA, String pMaKB)
        {
            return objThongTinBenhNhanAdapter.GetSoKetDieutri15Ngay(pMaBN, pMaBA, pMaKB);
        }
        /// <summary>
        /// Takes three DateTime-free text blocks after the diagnosis pair. pBuong, pGiuong and
        /// pMaDV come last.
        /// </summary>
        public Boolean InsertSoKet15Ngay(String pID, String pMaBN, String pMaBA, String pMaKB, String pMaBS, DateTime pNgay,
            string pMaICD, String pKQCDoan, string pMaICDP, String pKQCDoanP, String pDienBien, String pXetNghiem, String pQTDieuTri, String pDGKetQua, String pHuongDT,
            String pBuong, String pGiuong, String pMaDV)
        {
            return objThongTinBenhNhanAdapter.InsertSoKet15Ngay(pID, pMaBN, pMaBA, pMaKB, pMaBS, pNgay,
                pMaICD, pKQCDoan, pMaICDP, pKQCDoanP, pDienBien, pXetNghiem, pQTDieuTri, pDGKetQua, pHuongDT,
            pBuong, pGiuong, pMaDV);
        }
        /// <summary>
        /// Identical parameter list to InsertSoKet15Ngay, so switching between insert and update
        /// needs only a different method name.
        /// </summary>
        public Boolean UpdateSoKet15Ngay(String pID, String pMaBN, String pMaBA, String pMaKB, String pMaBS, DateTime pNgay,
            string pMaICD, String pKQCDoan, string pMaICDP, String pKQCDoanP, String pDienBien, String pXetNghiem, String pQTDieuTri, String pDGKetQua, String pHuongDT,
            String pBuong, String pGiuong, String pMaDV)
        {
            return objThongTinBenhNhanAdapter.UpdateSoKet15Ngay(pID, pMaBN, pMaBA, pMaKB, pMaBS, pNgay,
                pMaICD, pKQCDoan, pMaICDP, pKQCDoanP, pDienBien, pXetNghiem, pQTDieuTri, pDGKetQua, pHuongDT,
            pBuong, pGiuong, pMaDV);
        }
        public Boolean XoaSoKet15Ngay(String pID, String pMaBN, String pMaBA, String pMaKB, DateTime pNgay, String pTaiKhoan, String pTenMay)
        {
            return objThongTinBenhNhanAdapter.XoaSoKet15Ngay(pID, pMaBN, pMaBA, pMaKB, pNgay, pTaiKhoan, pTenMay);
        }

        public DataTable GetCNSong(String pMaBN, String pMaBA, String pMaKB)
        {
            return objThongTinBenhNhanAdapter.GetCNSong(pMaBN, pMaBA, pMaKB);
        }
        /// <summary>
        /// pID is the last argument here, while the truyendich and soket writers take it first.
        /// Keep this in mind when adding a caller.
        /// </summary>
        public Boolean InsertCNSong(String pMaBN, String pMaBA, String pMaKB, String pMaNV,
           DateTime pNgay, Decimal pMach, String pHuyetAp, Decimal pNhietDo, Decimal pNhipTho, Decimal pCanNang,
           String pMaDV, String pID)
        {

            return objThongTinBenhNhanAdapter.InsertCNSong(pMaBN, pMaBA, pMaKB, pMaNV,
                pNgay, pMach, pHuyetAp, pNhietDo, pNhipTho, pCanNang,
                pMaDV, pID);
        }
        /// <summary>
        /// Same signature as InsertCNSong, with pID again at the end.
        /// </summary>
        public Boolean UpdateCNSong(String pMaBN, String pMaBA, String pMaKB, String pMaNV,
          DateTime pNgay, Decimal pMach, String pHuyetAp, Decimal pNhietDo, Decimal pNhipTho, Decimal pCanNang,
          String pMaDV, String pID)
        {

            return objThongTinBenhNhanAdapter.UpdateCNSong(pMaBN, pMaBA, pMaKB, pMaNV,
                pNgay, pMach, pHuyetAp, pNhietDo, pNhipTho, pCanNang,
                pMaDV, pID);
        }
        public Boolean XoaCNSong(String pID, String pMaBN, String pMaBA, String pMaKB, DateTime pNgay, String pTaiKhoan, String pTenMay)
        {
            return objThongTinBenhNhanAdapter.XoaCNSong(pID, pMaBN, pMaBA, pMaKB, pNgay, pTaiKhoan, pTenMay);
        }

        public Hashtable getThongTinPHCN(String pMaBN,String pMaBA,String pMaKB)
        {
            return objThongTinBenhNhanAdapter.getThongTinPHCN(pMaBN, pMaBA, pMaKB);
        }
        public DataTable getPHCN(String pMaBN,String pMaBA,String pMaKB)
        {
            return objThongTinBenhNhanAdapter.getPHCN(pMaBN, pMaBA, pMaKB);
        }
        /// <summary>
        /// pThangKT and pNamKT are passed as strings, not numbers, and come last after the account
        /// and machine.
        /// </summary>
        public Boolean insertPHCN(String pID, String pMaBN, String pMaBA, String pMaKB, String pMaDV,String pMaCLS,String pIDChidinh,String pIDDienbien, DateTime pNgay, String pMaNV, Decimal pPhut, String pMoTa,String pTaiKhoan,String pTenMay,String pThangKT, String pNamKT)
        {
            return objThongTinBenhNhanAdapter.insertPHCN(pID,pMaBN, pMaBA, pMaKB, pMaDV,pMaCLS,pIDChidinh,pIDDienbien, pNgay, pMaNV, pPhut, pMoTa,pTaiKhoan,pTenMay,pThangKT,pNamKT);
        }
        /// <summary>
        /// Takes far fewer fields than insertPHCN: only the keys, pMaCLS, the minutes value and the
        /// description are passed on.
        /// </summary>
        public Boolean updatePHCN(String pID,String pMaBN,String pMaBA,String pMaKB,String pMaCLS,Decimal pPhut,String pMoTa)
        {
            return objThongTinBenhNhanAdapter.updatePHCN(pID,pMaBN,pMaBA,pMaKB,pMaCLS,pPhut,pMoTa);
        }
        /// <summary>
        /// pNgayXoa is passed as given; the caller supplies it rather than having it read from the
        /// server.
        /// </summary>
        public Boolean deletePHCN(String pID, String pMaBN, String pMaBA, String pMaKB,String pMaCLS, DateTime pNgayXoa, String pTaiKhoan, String pTenMay)
        {
            return objThongTinBenhNhanAdapter.deletePHCN  (pID, pMaBN, pMaBA, pMaKB,pMaCLS, pNgayXoa, pTaiKhoan, pTenMay);
        }

        public DataTable GetThongTinTreSoSinh(String pMaBN, String pMaBA, String pMaKB)
        {
            return objThongTinBenhNhanAdapter.GetThongTinTreSoSinh(pMaBN, pMaBA, pMaKB);
        }
        /// <summary>
        /// Mother's keys come first (pMaBNMe, pMaBAMe, pMaKBMe), then the child's record key
        /// pMaBaCon. Many numeric fields such as age, sex and line are Decimal, while pLoaiTT,
        /// pVanChuyen, pHienThi and pThetam are Int32. UpdateTTCon has the exact same list.
        /// </summary>
        public Boolean InsertTTCon(String pMaBNMe, String pMaBAMe, String pMaKBMe, String pMaNV, String pTTCon, String pMaBaCon, String pHoTen, DateTime pNgaySinh, Decimal pTuoi, Decimal pDVTuoi, Decimal pGioiTinh, String pGiayKS, Decimal pChieuCao, Decimal pCanNang,
                                   String pMaICD, String pKQCDoan, String pMaICDP, String pKQCDoanP, String pDienBien, String pIDDienBien, String pMaDT, String pThangKT, String pNamKT, String pTaiKhoan, String pTenMay, DateTime pNgayChinh, String pMaThe, String pMaBV, String pMaCC,
                                   Decimal pTuyen, String pDiaChi, Decimal pPTThu, DateTime pNgayBD, DateTime pNgayKT, String pQuyen, String pSo, Decimal pConThu, Decimal pSoCon, String pTenDuDinh, String pMaNDD, Decimal pSoConSong, String pSucKhoe, Int32 pLoaiTT, Int32 pVanChuyen, Int32 pHienThi, String pHoTenCha,
                                   String pNoiSinh, String pGhiChu, Int32 pThetam, Decimal pLan_sinh, Decimal pSinhcon_phauthuat, Decimal pSinhcon_duoi32tuan)
        {
            return objThongTinBenhNhanAdapter.InsertTTCon(pMaBNMe, pMaBAMe, pMaKBMe, pMaNV, pTTCon, pMaBaCon, pHoTen, pNgaySinh, pTuoi, pDVTuoi, pGioiTinh, pGiayKS, pChieuCao, pCanNang,
                pMaICD, pKQCDoan, pMaICDP, pKQCDoanP, pDienBien, pIDDienBien, pMaDT, pThangKT, pNamKT, pTaiKhoan, pTenMay, pNgayChinh, pMaThe, pMaBV, pMaCC, pTuyen, pDiaChi, pPTThu, pNgayBD, pNgayKT,
                pQuyen, pSo, pConThu, pSoCon, pTenDuDinh, pMaNDD, pSoConSong, pSucKhoe, pLoaiTT, pVanChuyen, pHienThi, pHoTenCha, pNoiSinh, pGhiChu, pThetam, pLan_sinh, pSinhcon_phauthuat, pSinhcon_duoi32tuan);
        }
        /// <summary>
        /// Same parameters in the same order as InsertTTCon, forwarded to the adapter's
        /// UpdateTTCon.
        /// </summary>
        public Boolean UpdateTTCon(String pMaBNMe, String pMaBAMe, String pMaKBMe, String pMaNV, String pTTCon, String pMaBaCon, String pHoTen, DateTime pNgaySinh, Decimal pTuoi, Decimal pDVTuoi, Decimal pGioiTinh, String pGiayKS, Decimal pChieuCao, Decimal pCanNang,
                                   String pMaICD, String pKQCDoan, String pMaICDP, String pKQCDoanP, String pDienBien, String pIDDienBien, String pMaDT, String pThangKT, String pNamKT, String pTaiKhoan, String pTenMay, DateTime pNgayChinh, String pMaThe, String pMaBV, String pMaCC,
                                   Decimal pTuyen, String pDiaChi, Decimal pPTThu, DateTime pNgayBD, DateTime pNgayKT, String pQuyen, String pSo, Decimal pConThu, Decimal pSoCon, String pTenDuDinh, String pMaNDD, Decimal pSoConSong, String pSucKhoe, Int32 pLoaiTT, Int32 pVanChuyen, Int32 pHienThi, String pHoTenCha,
                                   String pNoiSinh, String pGhiChu, Int32 pThetam, Decimal pLan_sinh, Decimal pSinhcon_phauthuat, Decimal pSinhcon_duoi32tuan)
        {
            return objThongTinBenhNhanAdapter.UpdateTTCon(pMaBNMe, pMaBAMe, pMaKBMe, pMaNV, pTTCon, pMaBaCon, pHoTen, pNgaySinh, pTuoi, pDVTuoi, pGioiTinh, pGiayKS, pChieuCao, pCanNang,
                pMaICD, pKQCDoan, pMaICDP, pKQCDoanP, pDienBien, pIDDienBien, pMaDT, pThangKT, pNamKT, pTaiKhoan, pTenMay, pNgayChinh, pMaThe, pMaBV, pMaCC, pTuyen, pDiaChi, pPTThu, pNgayBD, pNgayKT,
                pQuyen, pSo, pConThu, pSoCon, pTenDuDinh, pMaNDD, pSoConSong, pSucKhoe, pLoaiTT, pVanChuyen, pHienThi, pHoTenCha, pNoiSinh, pGhiChu, pThetam, pLan_sinh, pSinhcon_phauthuat, pSinhcon_duoi32tuan);

        }
        /// <summary>
        /// The child is identified by pMaBACon together with the mother's three keys. The DateTime,
        /// account and machine follow.
        /// </summary>
        public Boolean DeleteTTCon(String pMaBNMe, String pMaBAMe, String pMaKBMe, String pMaBACon, DateTime pNgay, String pTaiKhoan, String pTenMay)
        {
            return objThongTinBenhNhanAdapter.DeleteTTCon(pMaBNMe, pMaBAMe, pMaKBMe, pMaBACon, pNgay, pTaiKhoan, pTenMay);
        }
        /// <summary>
        /// Returns Object, so the caller casts it to the shape it expects.
        /// </summary>
        public Object GetTTCon(String pMaBNMe, String pMaBAMe)
        {
            return objThongTinBenhNhanAdapter.GetTTCon(pMaBNMe, pMaBAMe);
        }
        public Boolean KiemTraChiPhiCon(String pMaBN, String pMaBA, String pMaBACon)
        {
            return objThongTinBenhNhanAdapter.KiemTraChiPhiCon(pMaBN, pMaBA, pMaBACon);
        }

        /// <summary>
        /// Passes the mother's keys and the child's record key. The Boolean result is the
        /// adapter's.
        /// </summary>
        public Boolean UpdateThongTinMe(String pMaBNMe, String pMaBAMe, String pMaKBMe, String pMaBaCon)
        {
            return objThongTinBenhNhanAdapter.UpdateThongTinMe(pMaBNMe, pMaBAMe, pMaKBMe, pMaBaCon);
        }

        /// <summary>
        /// pLoaiHC is an Int32 that selects the kind of record, and the DataTable comes back
        /// unfiltered here.
        /// </summary>
        public DataTable GetHoiChan(String pMaBN, String pMaBA, String pMaKB, Int32 pLoaiHC)
        {
            return objThongTinBenhNhanAdapter.GetHoiChan(pMaBN, pMaBA, pMaKB, pLoaiHC);
        }
        /// <summary>
        /// pThuKy_CT is a string passed after the record id.
        /// </summary>
        public DataTable GetDSThanhVienHoiChan(String pMaBN, String pMaBA, String pMaKB, String pID, String pThuKy_CT)
        {
            return objThongTinBenhNhanAdapter.GetDSThanhVienHoiChan(pMaBN, pMaBA, pMaKB, pID, pThuKy_CT);
        }
        /// <summary>
        /// The last parameter, pIDDienBien, has no counterpart in UpdateHoiChan. An update cannot
        /// pass a new value for it through this class.
        /// </summary>
        public Boolean InsertHoiChan(String pMaBN, String pMaBA, String pMaKB, String pID, DateTime pNgay, String pBuong, String pGiuong, String pMaCT, String pMaTK, String pMaBS, String pMaDV, Int32 pNoiTru,
            String pMaICD, string pKQCDoan, string pMaICDP, string pKQCDoanP,
            String pThang, String pNam, String pTenMay, String pTaiKhoan, String pHopTai, String pTDHoiChan, String pYCHoiChan, String pTienSu, String pTinhTrang, String pChanDoanTD,
            String pDienBien, String pNguyenNhan, String pPhuongPhapDT, String pChamSoc, String pKetLuan, String pHuongDT_TT, int pHinhThuc, string pLyDo, string pIDDienBien)
        {
            return objThongTinBenhNhanAdapter.InsertHoiChan(pMaBN, pMaBA, pMaKB, pID, pNgay, pBuong, pGiuong, pMaCT, pMaTK, pMaBS, pMaDV, pNoiTru, pMaICD, pKQCDoan, pMaICDP, pKQCDoanP,
                                                            pThang, pNam, pTenMay, pTaiKhoan, pHopTai, pTDHoiChan, pYCHoiChan, pTienSu, pTinhTrang, pChanDoanTD, pDienBien, pNguyenNhan, pPhuongPhapDT, pChamSoc, pKetLuan,
                                                            pHuongDT_TT, pHinhThuc, pLyDo, pIDDienBien);
        }
        /// <summary>
        /// Same as InsertHoiChan minus the trailing pIDDienBien. pHinhThuc and pLyDo still come
        /// last.
        /// </summary>
        public Boolean UpdateHoiChan(String pMaBN, String pMaBA, String pMaKB, String pID, DateTime pNgay, String pBuong, String pGiuong, String pMaCT, String pMaTK, String pMaBS, String pMaDV, Int32 pNoiTru,
            String pMaICD, string pKQCDoan, string pMaICDP, string pKQCDoanP,
            String pThang, String pNam, String pTenMay, String pTaiKhoan, String pHopTai, String pTDHoiChan, String pYCHoiChan, String pTienSu, String pTinhTrang, String pChanDoanTD,
            String pDienBien, String pNguyenNhan, String pPhuongPhapDT, String pChamSoc, String pKetLuan, String pHuongDT_TT, int pHinhThuc, string pLyDo)
        {
            return objThongTinBenhNhanAdapter.UpdateHoiChan(pMaBN, pMaBA, pMaKB, pID, pNgay, pBuong, pGiuong, pMaCT, pMaTK, pMaBS, pMaDV, pNoiTru, pMaICD, pKQCDoan, pMaICDP, pKQCDoanP,
                                                            pThang, pNam, pTenMay, pTaiKhoan, pHopTai, pTDHoiChan, pYCHoiChan, pTienSu, pTinhTrang, pChanDoanTD, pDienBien, pNguyenNhan, pPhuongPhapDT, pChamSoc, pKetLuan,
                                                            pHuongDT_TT, pHinhThuc, pLyDo);
        }
        /// <summary>
        /// Here pTenMay comes before pTaiKhoan, the reverse of the other delete methods. Both are
        /// strings, so a swapped call still compiles. pNoiTru is Decimal, while InsertHoiChan takes
        /// Int32.
        /// </summary>
        public Boolean XoaHoiChan(String pMaBN, String pMaBA, String pMaKB, String pHoTen, String pID, DateTime pNgayXoa, Decimal pNoiTru, String pTenMay, string pTaiKhoan)
        {
            return objThongTinBenhNhanAdapter.XoaHoiChan(pMaBN, pMaBA, pMaKB, pHoTen, pID, pNgayXoa, pNoiTru, pTenMay, pTaiKhoan);
        }
        /// <summary>
        /// InsertDSHoiChan, KTDanhSachHoiChan and DelDSHoiChan work on members of one record, keyed
        /// by pID and pMaNV.
        /// </summary>
        public Boolean InsertDSHoiChan(String pMaBN, String pMaBA, String pMaKB, String pID, String pMaNV, String pGhiChu)
        {
            return objThongTinBenhNhanAdapter.InsertDSHoiChan(pMaBN, pMaBA, pMaKB, pID, pMaNV, pGhiChu);
        }
        /// <summary>
        /// Takes only the record id and staff code, without patient keys.
        /// </summary>
        public Boolean KTDanhSachHoiChan(String pID, String pMaNV)
        {
            return objThongTinBenhNhanAdapter.KTDanhSachHoiChan(pID, pMaNV);
        }
        public Boolean DelDSHoiChan(String pMaBN, String pMaBA, String pMaKB, String pID, String pMaNV)
        {
            return objThongTinBenhNhanAdapter.DelDSHoiChan(pMaBN, pMaBA, pMaKB, pID, pMaNV);
        }
        public Boolean KTTrungMaTheCon(String pMaThe)
        {
            return objThongTinBenhNhanAdapter.KTTrungMaTheCon(pMaThe);
        }
        /// <summary>
        /// A text helper reached through the adapter rather than coded here. pFlag is passed as
        /// given.
        /// </summary>
        public string ToProper(string pString, Boolean pFlag)
        {
            return objThongTinBenhNhanAdapter.ToProper(pString, pFlag);
        }

        public Boolean KTThongTinConDaTT(String pMaBACon)
        {
            return objThongTinBenhNhanAdapter.KTThongTinConDaTT(pMaBACon);
        }

        public Boolean KTChuCai(String pMaCC)
        {
            return objThongTinBenhNhanAdapter.KTChuCai(pMaCC);
        }

        public Boolean KTMaQuyenLoi(String pMaQL)
        {
            return objThongTinBenhNhanAdapter.KTMaQuyenLoi(pMaQL);
        }

        /// <summary>
        /// pCMNDQH is passed here but has no slot in UpdateThongTinBenhNhan, which otherwise covers
        /// the same relative fields.
        /// </summary>
        public Boolean UpdateQuanHe(String pMaBN, String pMaBA, String pMaKB, String pLoaiQH, String pHoTenQH, String pDiaChiQH, String pDienThoaiQH, String pCMNDQH)
        {
            return objThongTinBenhNhanAdapter.UpdateQuanHe(pMaBN, pMaBA, pMaKB, pLoaiQH, pHoTenQH, pDiaChiQH, pDienThoaiQH, pCMNDQH);
        }

        /// <summary>
        /// KiemTraVanChuyen and KTQLVanChuyen take the same two codes and both return int. They are
        /// separate adapter calls.
        /// </summary>
        public int KiemTraVanChuyen(String pMaCC, String pMaQL)
        {
            return objThongTinBenhNhanAdapter.KiemTraVanChuyen(pMaCC, pMaQL);
        }

        public Hashtable GetKhoaVV(String pMaBN, string pMaBA)
        {
            return objThongTinBenhNhanAdapter.GetKhoaVV(pMaBN, pMaBA);
        }
        /// <summary>
        /// Overload without a count; the three-argument form passes an explicit pSoLan.
        /// </summary>
        public void UpdateSoLanIn(String pMaBNMe, String pMaBACon)
        {
            objThongTinBenhNhanAdapter.UpdateSoLanIn(pMaBNMe, pMaBACon);
        }
        /// <summary>
        /// pSoLan is an int supplied by the caller and passed on unchanged.
        /// </summary>
        public void UpdateSoLanIn(String pMaBNMe, String pMaBACon, int pSoLan)
        {
            objThongTinBenhNhanAdapter.UpdateSoLanIn(pMaBNMe, pMaBACon, pSoLan);
        }
        public Hashtable GetSoLanIn(String pMaBNMe, String pMaBACon)
        {
            return objThongTinBenhNhanAdapter.GetSoLanIn(pMaBNMe, pMaBACon);
        }
        /// <summary>
        /// pNamKT is a string year. The Object result is read and then used with UpdateSoCS and
        /// CheckSoCSDaCap, which take the number as double.
        /// </summary>
        public Object GetSoCS(String pNamKT)
        {
            return objThongTinBenhNhanAdapter.GetSoCS(pNamKT);
        }
        /// <summary>
        /// Two Boolean flags come first, then the number as double and the year string.
        /// </summary>
        public void UpdateSoCS(Boolean pTam, Boolean pDaCap, double pStt, String pNamKT)
        {
            objThongTinBenhNhanAdapter.UpdateSoCS(pTam, pDaCap, pStt, pNamKT);
        }
        /// <summary>
        /// pSTT is Double, matching UpdateSoCS, so values read through GetSoCS need converting to
        /// double first.
        /// </summary>
        public Boolean CheckSoCSDaCap(Double pSTT, String pNamKT)
        {
            return objThongTinBenhNhanAdapter.CheckSoCSDaCap(pSTT, pNamKT);
        }
        public Boolean CheckSoCS_TTCon(String pMaBNMe, String pMaBACon)
        {
            return objThongTinBenhNhanAdapter.CheckSoCS_TTCon(pMaBNMe, pMaBACon);
        }
        public int KTQLVanChuyen(String pMaCC, String pMaQL)
        {
            return objThongTinBenhNhanAdapter.KTQLVanChuyen(pMaCC, pMaQL);
        }
        public String KTMaCCQL(String pMaCC, String pMaQL)
        {
            return objThongTinBenhNhanAdapter.KTMaCCQL(pMaCC, pMaQL);
        }
        /// <summary>
        /// Returns a Double from the adapter.
        /// </summary>
        public Double GetLuongTT(String pMaBN, String pMaBA)
        {
            return objThongTinBenhNhanAdapter.GetLuongTT(pMaBN, pMaBA);
        }
        public Hashtable GetThongTinCC(String pMaCC, String pMaQL)
        {
            return objThongTinBenhNhanAdapter.GetThongTinCC(pMaCC, pMaQL);
        }
        /// <summary>
        /// Forty-four values in one call, with mother's keys first and child key fourth. ngaytach,
        /// ngaymien, ngaymien_ketthuc and ngay5nam are typed Object so a caller can pass a non-date
        /// value. Money and rates here are Double, while pPTThu and pTuyen stay Decimal.
        /// </summary>
        public void InsertBHYT2(String pMaBNMe, String pMaBAMe, String pMaKBMe, String pMaBaCon, String pHoTen, DateTime pNgaySinh, Decimal pTuoi, Decimal pDVTuoi, Decimal pGioiTinh, String pMaDT, String pThangKT, String pNamKT, String pTaiKhoan, String pTenMay, String pMaThe, String pMaBVKB, String pMaBVDK, String pTenBVDK, String pManocap,
            String pTennoicap, String pMaCC, Decimal pTuyen, String pDiaChi, Decimal pPTThu, DateTime pNgayBD, DateTime pNgayKT, Int32 pLoaiTT, Int32 pVanChuyen, Double pTienAn, Double pTienThuKTC, int pTuyenBV,
            String pMaHoNgheo, Double pPTNganSach, Double pMienChiTra, String pDTSS, Int32 pNamSinh, Object ngaytach, Object ngaymien, Double pCannang, int pThongTuyen7312, Int32 pTuyenXML, Int32 pSDNguonKhac, Object ngaymien_ketthuc, Object ngay5nam)
        {
            objThongTinBenhNhanAdapter.InsertBHYT2(pMaBNMe, pMaBAMe, pMaKBMe, pMaBaCon, pHoTen, pNgaySinh, pTuoi, pDVTuoi, pGioiTinh, pMaDT, pThangKT, pNamKT, pTaiKhoan, pTenMay, pMaThe, pMaBVKB, pMaBVDK, pTenBVDK, pManocap,
            pTennoicap, pMaCC, pTuyen, pDiaChi, pPTThu, pNgayBD, pNgayKT, pLoaiTT, pVanChuyen, pTienAn, pTienThuKTC, pTuyenBV,
            pMaHoNgheo, pPTNganSach, pMienChiTra, pDTSS, pNamSinh, ngaytach, ngaymien, pCannang, pThongTuyen7312, pTuyenXML, pSDNguonKhac, ngaymien_ketthuc, ngay5nam);
        }
        /// <summary>
        /// The order differs from InsertBHYT2. pGioiTinh moves near the end, pDVTTuoi is added, and
        /// pTuoi, pMaDT, pThangKT, pNamKT, pLoaiTT and pTuyenBV are not taken. pCannang is
        /// lower-case double here.
        /// </summary>
        public void UpdateBHYT2(String pMaBNMe, String pMaBAMe, String pMaKBMe, String pMaBaCon, String pHoTen, DateTime pNgaySinh, string pTaiKhoan, String pTenMay, String pMaThe, String pMaBVKB, String pMaBVDK, String pTenBVDK, String pManocap,
            String pTennoicap, String pMaCC, Decimal pTuyen, String pDiaChi, Decimal pPTThu, DateTime pNgayBD, DateTime pNgayKT, Int32 pVanChuyen, Double pTienAn, Double pTienThuKTC,
            String pMaHoNgheo, Double pPTNganSach, Double pMienChiTra, String pDTSS,
            Int32 pNamSinh, Decimal pGioiTinh, Object ngaytach, Object ngaymien, double pCannang, int pThongTuyen7312, Decimal pDVTTuoi, Int32 pTuyenXML, Int32 pSDNguonKhac, Object ngaymien_ketthuc, Object ngay5nam)
        {
            objThongTinBenhNhanAdapter.UpdateBHYT2(pMaBNMe, pMaBAMe, pMaKBMe, pMaBaCon, pHoTen, pNgaySinh, pTaiKhoan, pTenMay, pMaThe, pMaBVKB, pMaBVDK, pTenBVDK, pManocap,
            pTennoicap, pMaCC, pTuyen, pDiaChi, pPTThu, pNgayBD, pNgayKT, pVanChuyen, pTienAn, pTienThuKTC,
            pMaHoNgheo, pPTNganSach, pMienChiTra, pDTSS,
            pNamSinh, pGioiTinh, ngaytach, ngaymien, pCannang, pThongTuyen7312, pDVTTuoi, pTuyenXML, pSDNguonKhac, ngaymien_ketthuc, ngay5nam);
        }
        public Hashtable GetThongTinBHYT2(String pMaBNMe, string pMaBAMe, String pMaKBMe)
        {
            return objThongTinBenhNhanAdapter.GetThongTinBHYT2(pMaBNMe, pMaBAMe, pMaKBMe);
        }
        /// <summary>
        /// BHYT2Thuoc and BHYT2CLS take the same three keys and each return a Boolean from its own
        /// adapter call.
        /// </summary>
        public Boolean BHYT2Thuoc(String pMaBNMe, String pMaBAMe, String pMaBACon)
        {
            return objThongTinBenhNhanAdapter.BHYT2Thuoc(pMaBNMe, pMaBAMe, pMaBACon);
        }
        public Boolean BHYT2CLS(String pMaBNMe, String pMaBAMe, String pMaBACon)
        {
            return objThongTinBenhNhanAdapter.BHYT2CLS(pMaBNMe, pMaBAMe, pMaBACon);
        }
        /// <summary>
        /// pMaKB comes last, after the child key, unlike the read method above, which ends with the
        /// mother's MaKB.
        /// </summary>
        public void BHYT2Delete(String pMaBNMe, String pMaBAMe, String pMaBACon, String pMaKB)
        {
            objThongTinBenhNhanAdapter.BHYT2Delete(pMaBNMe, pMaBAMe, pMaBACon, pMaKB);
        }
        /// <summary>
        /// Returns a Hashtable rather than a Boolean, so the caller reads whatever keys the adapter
        /// fills.
        /// </summary>
        public Hashtable kiemTraTrungThe01(string pMaBN, string pMaBA, string pMaKB, string pMaThe)
        {
            return objThongTinBenhNhanAdapter.kiemTraTrungThe01(pMaBN, pMaBA, pMaKB, pMaThe);
        }
        public Hashtable kiemTraTrungTheDangDT(string pMaThe)
        {
            return objThongTinBenhNhanAdapter.kiemTraTrungTheDangDT(pMaThe);
        }
        public Hashtable GetQTBenhLy(String pMaBN, String pMaBA)
        {
            return objThongTinBenhNhanAdapter.GetQTBenhLy(pMaBN, pMaBA);
        }
        public Hashtable GetToanThanBoPhan(String pMaBN, String pMaBA)
        {
            return objThongTinBenhNhanAdapter.GetToanThanBoPhan(pMaBN, pMaBA);
        }
        public Hashtable GetMaxMinHD_TTCon(String pMaBN, String pMaBA, String pMaCon)
        {
            return objThongTinBenhNhanAdapter.GetMaxMinHD_TTCon(pMaBN, pMaBA, pMaCon);
        }
        /// <summary>
        /// pMaDT comes first, before the mother's keys and the child code.
        /// </summary>
        public void UpdDoiTuongCon(String pMaDT, String pMaBN_M, String pMaBA_M, String pMaCon)
        {
            objThongTinBenhNhanAdapter.UpdDoiTuongCon(pMaDT, pMaBN_M, pMaBA_M, pMaCon);
        }

        public DataTable GetHinhThuc()
        {
            return objThongTinBenhNhanAdapter.GetHinhThuc();
        }
        public DataTable getLyDoHoiChan()
        {
            return objThongTinBenhNhanAdapter.getLyDoHoiChan();
        }

        public Hashtable getThongTinNoiTru(String pmabn, String pmaba, String pmakb) {
            return objThongTinBenhNhanAdapter.getThongTinNoiTru(pmabn, pmaba, pmakb);
        }
        /// <summary>
        /// Account, display name and machine are passed after the text, in the order user name,
        /// full name, machine.
        /// </summary>
        public Boolean UpdateLoiDanRV(String pMaBN, String pMaBA, String pMaKB, String pLoiDan,string pUserName,string pHoten, string pTenMay) {
            return objThongTinBenhNhanAdapter.UpdateLoiDanRV(pMaBN,pMaBA,pMaKB,pLoiDan,pUserName,pHoten,pTenMay);
        }
        /// <summary>
        /// pNamVien is an Int32 passed with the patient keys.
        /// </summary>
        public Boolean TuChoiNhapVien(String pMaBN, String pMaBA, String pMaKB, Int32 pNamVien,string pUserName,string pHoten,string pTenMay) {
            return objThongTinBenhNhanAdapter.TuChoiNhapVien(pMaBN,pMaBA,pMaKB,pNamVien,pUserName,pHoten,pTenMay);
        }

        public DataTable getSoTongHop(string pThangKT,string pNamKT,string pMaDV) {
            return objThongTinBenhNhanAdapter.getSoTongHop(pThangKT,pNamKT,pMaDV);
        }
        /// <summary>
        /// pDaIn is an int, and the month and year are strings.
        /// </summary>
        public Boolean CapNhatSoTongHop(string pSoCTNB, String pThangKT, String pNamKT,int pDaIn,string pUserName, string pHoten, string pTenMay) {
            return objThongTinBenhNhanAdapter.CapNhatSoTongHop(pSoCTNB,pThangKT,pNamKT,pDaIn,pUserName,pHoten,pTenMay);
        }

        /// <summary>
        /// getBenhNhanTuChoi and getTimBenhNhan take the same four parameters in the same order and
        /// call different adapter methods.
        /// </summary>
        public DataTable getBenhNhanTuChoi(String pThangKT,String pNamKT,int pNamVien, int pSoThangLui) {
            return objThongTinBenhNhanAdapter.getBenhNhanTuChoi(pThangKT,pNamKT,pNamVien,pSoThangLui);
        }

        public DataTable getNhatKy() {
            return objThongTinBenhNhanAdapter.getNhatKy();
        }

        public DataTable getTimBenhNhan(String pThangKT, String pNamKT, int pNamVien, int pSoThangLui)
        {
            return objThongTinBenhNhanAdapter.getTimBenhNhan(pThangKT,pNamKT,pNamVien,pSoThangLui);
        }
        public Hashtable getThongTinNguoiThan(String pMaBN, String pMaBA, String pMaKB)
        {
            return objThongTinBenhNhanAdapter.getThongTinNguoiThan(pMaBN, pMaBA, pMaKB);
        }
        public Hashtable getGiayChungNhan(String pMaBN, String pMaBA, String pMaKB)
        {
            return objThongTinBenhNhanAdapter.getGiayChungNhan(pMaBN, pMaBA, pMaKB);
        }
        public DataTable getChungTuDouble(String pThangKT, String pNamKT,String pMaDV) {
            return objThongTinBenhNhanAdapter.getChungTuDouble(pThangKT,pNamKT,pMaDV);
        }
        /// <summary>
        /// First of two overloads. It works on one row given by its fields, with pGioLap as a
        /// double and pNewSoHD as the replacement value.
        /// </summary>
        public Boolean updateSoCTDouble(String pMaBN,string pMaKH,string pSoHD,double pGioLap,string pNewSoHD) {
            return objThongTinBenhNhanAdapter.updateSoCTDouble(pMaBN,pMaKH,pSoHD,pGioLap,pNewSoHD);
        }
        /// <summary>
        /// Batch overload: passes a whole DataTable together with the user name and machine.
        /// </summary>
        public Boolean updateSoCTDouble(String pUsername, String pTenMay, DataTable pTable)
        {
            return objThongTinBenhNhanAdapter.updateSoCTDouble(pUsername, pTenMay, pTable);
        }
        /// <summary>
        /// Lower-case name, so C# treats it as a separate method from the GetDiaPhuong overloads
        /// above. It takes a patient code rather than a ward code.
        /// </summary>
        public Hashtable getDiaPhuong(String pMabn) {
            return objThongTinBenhNhanAdapter.getDiaPhuong(pMabn);
        }

        public int checkDagui(String mabn_me, String maba_me, String maba_con) {
            return objThongTinBenhNhanAdapter.checkDagui(mabn_me, maba_me, maba_con);
        }


        /// <summary>
        /// EXISTS_TABLE and EXISTS_DATA take the same schema and table strings and return separate
        /// Boolean answers from the adapter.
        /// </summary>
        public Boolean EXISTS_TABLE(String pSchema, String pTable)
        {
            return objThongTinBenhNhanAdapter.EXISTS_TABLE(pSchema, pTable);
        }
        public Boolean EXISTS_DATA(String pSchema, String pTable)
        {
            return objThongTinBenhNhanAdapter.EXISTS_DATA(pSchema, pTable);
        }

        public Hashtable getThongTinNND(string pMaBACon,string pMaBAME) {
            return objThongTinBenhNhanAdapter.getThongTinNND(pMaBACon,pMaBAME);
        }

        /// <summary>
        /// ngaycap_cccd_nnd is Object, while ngaysinh_nnd is DateTime, so only the issue date can
        /// be left without a date value.
        /// </summary>
        public void insertNguoiND(string maba,string mabame,string ma_bhxh_nnd,string ma_the_nnd,string ho_ten_nnd,DateTime ngaysinh_nnd,string ma_dantoc_nnd,string so_cccd_nnd,Object ngaycap_cccd_nnd,string noicap_cccd_nnd,string noi_cu_tru_nnd,string ma_quoctich_nnd, string id_cu_tru_nnd ) {
            objThongTinBenhNhanAdapter.insertNguoiND(maba,mabame,ma_bhxh_nnd,ma_the_nnd,ho_ten_nnd,ngaysinh_nnd,ma_dantoc_nnd,so_cccd_nnd,ngaycap_cccd_nnd,noicap_cccd_nnd,noi_cu_tru_nnd,ma_quoctich_nnd,id_cu_tru_nnd);
        }

        public void deleteNguoiND(string maba,string mabame,string taikhoan,string tenmay) {
            objThongTinBenhNhanAdapter.deleteNguoiND(maba,mabame,taikhoan,tenmay);
        }

        /// <summary>
        /// getAllDoituong, getAllDanToc and getAllQuocGia each take one code and return the
        /// adapter's Hashtable.
        /// </summary>
        public Hashtable getAllDoituong(string madt) {
            return objThongTinBenhNhanAdapter.getAllDoituong(madt);
        }
        public Hashtable getAllDanToc(string madt) {
            return objThongTinBenhNhanAdapter.getAllDanToc(madt);
        }
        public Hashtable getAllQuocGia(string maqg) {
            return objThongTinBenhNhanAdapter.getAllQuocGia(maqg);
        }

        public Boolean checkCCCD(String pCMND) {
            return objThongTinBenhNhanAdapter.checkCCCD(pCMND);
        }
        public Hashtable getPhuongXa4750(string maxa) {
            return objThongTinBenhNhanAdapter.getPhuongXa4750(maxa);
        }

        /// <summary>
        /// getNND and getThongTinNND take the same two keys in the same order, child first, and
        /// call different adapter methods.
        /// </summary>
        public Hashtable getNND(string pMaBACon,string pMaBAMe) {
            return objThongTinBenhNhanAdapter.getNND(pMaBACon,pMaBAMe);
        }
        public int getXacNhanNoiCuTru(string pMaBN, string pMaBA, string pMaKB) {
            return objThongTinBenhNhanAdapter.getXacNhanNoiCuTru(pMaBN, pMaBA, pMaKB);
        }
        public DataTable getTrangThaiChuyenVien() {
            return objThongTinBenhNhanAdapter.getTrangThaiChuyenVien();
        }
        /// <summary>
        /// Returns an int status. getTrangThaiChuyenVien above returns a DataTable of statuses.
        /// </summary>
        public int getTT_ChuyenVien(string pMaBN, string pMaBA, string pMaKB) {
            return objThongTinBenhNhanAdapter.getTT_ChuyenVien(pMaBN,pMaBA,pMaKB);
        }
        public Hashtable getBenhVien(string pMaBV) {
            return objThongTinBenhNhanAdapter.getBenhVien(pMaBV);

        }
        public Hashtable getThongTinCS(string pMaBN, string pMaCon) {
            return objThongTinBenhNhanAdapter.getThongTinCS(pMaBN, pMaCon);
        }
        /// <summary>
        /// Takes one account string and returns the adapter's string result.
        /// </summary>
        public String GetManvByTaikhoanlv(String pTaiKhoan)
        {
            return objThongTinBenhNhanAdapter.GetManvByTaikhoanlv(pTaiKhoan);
        }


    }
}
