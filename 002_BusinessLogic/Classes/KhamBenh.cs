/*
 * Wraps one KhamBenhAdapter and forwards each call to it, so every query, check and update here
 * passes its arguments straight to the adapter member of the same or similar name and returns that
 * member's result unchanged. The class keeps three pieces of state: the adapter built in the
 * constructor, the month and year values sThang and sNam taken from the constructor, and a
 * DataAccess.Entity.KhamBenh object exposed through the khambenh property. CheckKhoaThang and
 * CheckKhoaNgay read the stored month and year instead of taking them as arguments. InsChuyenVien
 * and UpdChuyenVien read the stored entity, so a caller assigns khambenh before calling either
 * one.
 */
using System;
using System.Data;
using System.Collections;
using DataAccess.Adapter;
using DataAccess;
using DataAccess.Entity;
namespace BusinessLogic.Classes
{
    /// <summary>
    /// No member catches exceptions, so anything the adapter throws reaches the caller unchanged.
    /// CheckKhoaNgay is the only virtual member and objKhamBenh is protected, so a subclass can
    /// replace the day-lock check and read or swap the entity used by InsChuyenVien and
    /// UpdChuyenVien.
    /// </summary>
    public class KhamBenh
    {
        #region Variable
        /// <summary>
        /// Assigned only in the two constructors and never replaced afterwards. Every method on one
        /// instance therefore goes through the same adapter, and the context given to the
        /// constructor (months, department, room, account, machine name, day offset) applies to all
        /// of its calls.
        /// </summary>
        private KhamBenhAdapter objKhamBenhAdapter;
        /// <summary>
        /// Created when the object is built, so InsChuyenVien or UpdChuyenVien called before
        /// khambenh is set passes a freshly constructed default entity rather than null.
        /// </summary>
        protected DataAccess.Entity.KhamBenh objKhamBenh = new DataAccess.Entity.KhamBenh();
        /// <summary>
        /// Holds pThang from the constructor. The second pair, pThang02 and pNam02, goes only to
        /// the adapter and is not kept here, so CheckKhoaThang and CheckKhoaNgay use only the first
        /// pair.
        /// </summary>
        private string sThang = "";
        /// <summary>
        /// Holds pNam from the constructor; both constructors overwrite the empty initial value
        /// before any method can run.
        /// </summary>
        private string sNam = "";
        #endregion
        #region Constructor
        /// <summary>
        /// Passes all nine arguments to the adapter in the order received and keeps pThang and pNam
        /// for the lock checks. For example, with pThang = m and pNam = y, a later CheckKhoaThang()
        /// calls objKhamBenhAdapter.CheckKhoaThang(m, y) and CheckKhoaNgay(d) calls
        /// CheckKhoaNgay(d, m, y).
        /// </summary>
        public KhamBenh(string pThang, string pNam, string pThang02, string pNam02, string pMaKhoa, string pMaPhong, string pTaiKhoan, string pTenMay, int pSoNgayLui)
        {
            objKhamBenhAdapter = new KhamBenhAdapter(pThang, pNam, pThang02, pNam02, pMaKhoa, pMaPhong, pTaiKhoan, pTenMay,pSoNgayLui);
            sThang = pThang;
            sNam = pNam;
        }

        /// <summary>
        /// Same as the first overload except that pNgayLV is passed to the adapter as its first
        /// argument. sThang and sNam are stored the same way, so the lock checks behave the same
        /// whichever constructor is used.
        /// </summary>
        public KhamBenh(DateTime pNgayLV, string pThang, string pNam, string pThang02, string pNam02, string pMaKhoa, string pMaPhong, string pTaiKhoan, string pTenMay, int pSoNgayLui)
        {
            objKhamBenhAdapter = new KhamBenhAdapter(pNgayLV, pThang, pNam, pThang02, pNam02, pMaKhoa, pMaPhong, pTaiKhoan, pTenMay, pSoNgayLui);
            sThang = pThang;
            sNam = pNam;
        }
        #endregion

        #region Method
        /// <summary>
        /// Sends the SQL text unchanged and returns the adapter's value as object, so the caller
        /// has to cast or convert it.
        /// </summary>
        public object GetTen(string pSQL)
        {
            return objKhamBenhAdapter.GetTen(pSQL);
        }
        /// <summary>
        /// Same adapter call as GetBangDuLieu, so the two methods return the same result for the
        /// same SQL text.
        /// </summary>
        public DataTable GetTable(string pSQL)
        {
            return objKhamBenhAdapter.GetTable(pSQL);
        }
        /// <summary>
        /// The public name differs from the adapter member it calls: it forwards to GetOneRow and
        /// returns that row as a Hashtable.
        /// </summary>
        public Hashtable GetHast(string pSQL)
        {
            return objKhamBenhAdapter.GetOneRow(pSQL);
        }
        public object GetThamSo(string pThamSo)
        {
            return objKhamBenhAdapter.GetThamSo(pThamSo);
        }
        public object GetNgayRaVien(string pMaBN, string pMaBA)
        {
            return objKhamBenhAdapter.GetNgayRaVien(pMaBN, pMaBA);
        }
        public bool KiemTraRaVien(string pMaBN, string pMaBA, string pMaKB)
        {
            return objKhamBenhAdapter.KiemTraRaVien(pMaBN, pMaBA, pMaKB);
        }
        public bool updateBenhNang(string pMaBN, string pMaBA, string pMaKB, int pBenhNang)
        {
            return objKhamBenhAdapter.updateBenhNang(pMaBN, pMaBA, pMaKB, pBenhNang);
        }
        public bool KiemTraToaXVNgoaiTru(string pMaBN, string pMaBA)
        {
            return objKhamBenhAdapter.KiemTraToaXVNgoaiTru(pMaBN, pMaBA);
        }
        public bool KiemTraHenRaBien(string pMaBN, string pMaBA)
        {
            return objKhamBenhAdapter.KiemTraHenRaBien(pMaBN, pMaBA);
        }
        public bool KiemTraChuyenPhong(string pMaBN, string pMaBA, string pMaDVC)
        {
            return objKhamBenhAdapter.KiemTraChuyenPhong(pMaBN, pMaBA, pMaDVC);
        }
        public Hashtable NgayChuyenPhong(string pMaBN, string pMaBA)
        {
            return objKhamBenhAdapter.NgayChuyenPhong(pMaBN, pMaBA);
        }
        public Hashtable getDBDauTien(string pMaBN, string pMaBA, string pMaKB)
        {
            return objKhamBenhAdapter.getDBDauTien(pMaBN, pMaBA, pMaKB);

        }
        /// <summary>
        /// Both dates are passed as long values, not DateTime, so the caller converts them into
        /// whatever numeric form the adapter compares.
        /// </summary>
        public bool KiemTraNgayPhatSinhChiPhiSauCung(string pMaBN, string pMaBA, long pNgay, long pNgayCLS)
        {
            return objKhamBenhAdapter.KiemTraNgayPhatSinhChiPhiSauCung(pMaBN, pMaBA, pNgay, pNgayCLS);
        }
        /// <summary>
        /// Calls objKhamBenhAdapter.GetTable, exactly as GetTable does, so it can be used in its
        /// place.
        /// </summary>
        public DataTable GetBangDuLieu(string pSQL)
        {
            return objKhamBenhAdapter.GetTable(pSQL);
        }
        public DataTable GetDsBNNoiTru(string pMaDV)
        {
            return objKhamBenhAdapter.GetDsBNNoiTru(pMaDV);
        }
        /// <summary>
        /// Parameterless overload; it calls the adapter's parameterless GetQtDieuTri, while the
        /// overload below calls the one keyed by pMaBN and pMaBA.
        /// </summary>
        public DataTable GetQtDieuTri()
        {
            return objKhamBenhAdapter.GetQtDieuTri();
        }
        public DataTable GetQtDieuTri(string pMaBN, string pMaBA)
        {
            return objKhamBenhAdapter.GetQtDieuTri(pMaBN, pMaBA);
        }
        public DataTable GetDienBienDieuTri(string pMaBN, string pMaBA)
        {
            return objKhamBenhAdapter.GetDienBienDieuTri(pMaBN, pMaBA);
        }
        public DataTable GetDienBienDieuTri_TruTra(string pMaBN, string pMaBA)
        {
            return objKhamBenhAdapter.GetDienBienDieuTri_TruTra(pMaBN, pMaBA);
        }
        public DataTable GetDanhMucBenhAn()
        {
            return objKhamBenhAdapter.GetDanhMucBenhAn();
        }
        /// <summary>
        /// Returns nothing, so the caller learns of a failure only through an exception. The
        /// parameter list and order match UpdateKhamBenh exactly, with pNhipTho before pNhietDo.
        /// </summary>
        public void InsertKhamBenh(string pMaBN, string pMaBA, string pManv, double pMach, string pHuyetAp, double pNhipTho, double pNhietDo, string pMaICD, string pKqcdoan, string pMaICDP, string pKqcdoanp, DateTime pNgayGioKCB, string pMaXT)
        {
            objKhamBenhAdapter.InsertKhamBenh(pMaBN, pMaBA, pManv, pMach, pHuyetAp, pNhipTho, pNhietDo, pMaICD, pKqcdoan, pMaICDP, pKqcdoanp, pNgayGioKCB, pMaXT);
        }
        public bool checkDienBien(string pIDDienBien)
        {
            return objKhamBenhAdapter.checkDienBien(pIDDienBien);
        }
        /// <summary>
        /// Takes the same thirteen arguments in the same order as InsertKhamBenh and, like it,
        /// reports no result.
        /// </summary>
        public void UpdateKhamBenh(string pMaBN, string pMaBA, string pManv, double pMach, string pHuyetAp, double pNhipTho, double pNhietDo, string pMaICD, string pKqcdoan, string pMaICDP, string pKqcdoanp, DateTime pNgayGioKCB, string pMaXT)
        {
            objKhamBenhAdapter.UpdateKhamBenh(pMaBN,pMaBA,pManv,pMach,pHuyetAp,pNhipTho,pNhietDo,pMaICD,pKqcdoan,pMaICDP,pKqcdoanp,pNgayGioKCB,pMaXT);
        }
        /// <summary>
        /// The vital signs arrive as double here, while ChinhDienBien takes them as decimal, so
        /// callers of the two methods supply different numeric types.
        /// </summary>
        public bool UpdateQTDieuTri(string pMaBN, string pMaBA, string pIDDienBien, string pDienBien, double pMach, string pHuyetAp, double pNhipTho, double pNhietDo, double pChieuCao, double pCanNang)
        {
            return objKhamBenhAdapter.UpdateQTDieuTri(pMaBN, pMaBA, pIDDienBien, pDienBien, pMach, pHuyetAp, pNhipTho, pNhietDo, pChieuCao, pCanNang);
        }
        public bool UpdateQTDieuTri_Ylenh(string pMaBN, string pMaBA, string pIDDienBien, string pYlenh)
        {
            return objKhamBenhAdapter.UpdateQTDieuTri_Ylenh(pMaBN, pMaBA, pIDDienBien, pYlenh);
        }
        /// <summary>
        /// Forwards all 33 arguments in the order received, starting with the pThem flag. Unlike
        /// InsertKhamBenh, pNhietDo comes before pNhipTho here, so a caller moving values between
        /// the two methods has to swap those positions. The vital signs are decimal, while pHb and
        /// pFIO2 are strings.
        /// </summary>
        public bool ChinhDienBien(bool pThem, string pMaBN, string pMaBA, string pMaKB, string pMaHSBA, string pMaNV, DateTime pNgay, decimal pMach, string pHuyetAp, decimal pNhietDo, decimal pNhipTho, decimal pChieuCao, decimal pCanNang, string pMaICD, string pKQCDoan, string pMaICDP, string pKQCDoanP, string pDienBien, string pMaDV, string pMaPhong, string pSoGiuong, string pMaXT, string pIDDienBien, string pThangHT, string pThangLV, string pMaYHCT, string pTenYHCT, string pMa_Giuong, string pChamSoc, string pHb, string pFIO2, string giai_doan_benh, string nhom_mau)
        {
            return objKhamBenhAdapter.ChinhDienBien(pThem, pMaBN, pMaBA, pMaKB, pMaHSBA, pMaNV, pNgay, pMach, pHuyetAp, pNhietDo, pNhipTho, pChieuCao, pCanNang, pMaICD, pKQCDoan, pMaICDP, pKQCDoanP, pDienBien, pMaDV, pMaPhong, pSoGiuong, pMaXT, pIDDienBien, pThangHT, pThangLV, pMaYHCT, pTenYHCT, pMa_Giuong, pChamSoc, pHb, pFIO2, giai_doan_benh, nhom_mau);
        }
        /// <summary>
        /// The getter and setter hand over the same reference without copying it. Changes made to
        /// the entity after it is assigned are therefore seen by the next InsChuyenVien or
        /// UpdChuyenVien. Assigning null makes those two methods pass null to the adapter.
        /// </summary>
        public DataAccess.Entity.KhamBenh khambenh
        {
            set
            {
                objKhamBenh = value;
            }
            get
            {
                return objKhamBenh;
            }
        }
        public DataTable GetChuyenVien(string pMadv, string pMaphong)
        {
            return objKhamBenhAdapter.GetChuyenVien(pMadv, pMaphong);
        }
        public DataTable GetKhamBenh(DateTime pNgay, string pMabn, string pMakb, string pMaPhong)
        {
            return objKhamBenhAdapter.GetKhamBenh(pNgay, pMabn, pMakb, pMaPhong);

        }
        /// <summary>
        /// Takes no arguments and sends the current objKhamBenh to the adapter, so khambenh has to
        /// hold the intended values before the call. The adapter's bool is returned as is.
        /// </summary>
        public bool InsChuyenVien()
        {
            return objKhamBenhAdapter.InsChuyenVien(objKhamBenh);
        }
        /// <summary>
        /// Like InsChuyenVien, it reads only the stored entity, so the same ordering rule applies:
        /// assign khambenh first.
        /// </summary>
        public bool UpdChuyenVien()
        {
            return objKhamBenhAdapter.UpdChuyenVien(objKhamBenh);
        }
        public bool KiemTraToaChuaTongHop(string pMaBN, string pMaBA)
        {
            return objKhamBenhAdapter.KiemTraToaChuaTongHop(pMaBN, pMaBA);
        }
        /// <summary>
        /// Forwards all 27 arguments in order. pNgay is a DateTime, while pNgayXV and pNgayLapPhieu
        /// are strings, and pTaiBien, pBienChung, pGiaiPhau and pSoSanh are ints, so each value has
        /// to go in the slot with the matching type and position. Nothing is returned.
        /// </summary>
        public void UpdateXuatVien(string pMaBN, string pMaBA, string pMaKB, string pHoTen, DateTime pNgay, string pSoLuu, string pMaNV, string pMaKQ, string pMaICDC, string pKQCDoanC, string pMaICDP, string pKQCDoanP, string pMaTT, int pTaiBien, int pBienChung, int pGiaiPhau, string pMaTB, string pMaGP, string pMaPPDT, string pGhiChu, string pLoiDan, string pMaXT, string pNgayXV, string pNgayLapPhieu, int pSoSanh, string pMaDV, string pTomTat_KQ)
        {
            objKhamBenhAdapter.UpdateXuatVien(pMaBN, pMaBA, pMaKB, pHoTen, pNgay, pSoLuu, pMaNV, pMaKQ, pMaICDC, pKQCDoanC, pMaICDP, pKQCDoanP, pMaTT, pTaiBien, pBienChung, pGiaiPhau, pMaTB, pMaGP, pMaPPDT, pGhiChu, pLoiDan, pMaXT, pNgayXV, pNgayLapPhieu, pSoSanh, pMaDV, pTomTat_KQ);
        }
        /// <summary>
        /// Four-argument overload. The overload further down adds pDienBienCLS and calls the
        /// adapter's matching five-argument member.
        /// </summary>
        public void UpdateKQCDOANXML(string pMaBN, string pMaBA, string pMaKB, Hashtable xml)
        {
            objKhamBenhAdapter.UpdateKQCDOANXML(pMaBN, pMaBA, pMaKB, xml);
        }
        public Hashtable GetThongTinRaVien(string pMaBN, string pMaBA)
        {
            return objKhamBenhAdapter.GetThongTinRaVien(pMaBN, pMaBA);
        }
        public Hashtable getBenhVien(string pMaBV)
        {
            return objKhamBenhAdapter.getBenhVien(pMaBV);
        }
        public DataTable getTuyenTren()
        {
            return objKhamBenhAdapter.getTuyenTren();
        }
        public DataTable GetLydoCV(int tt)
        {
            return objKhamBenhAdapter.GetLydoCV(tt);
        }
        public DataTable GetDuDKCV(int tt)
        {
            return objKhamBenhAdapter.GetDuDKCV(tt);
        }
        public DataTable GetHinhThucCV()
        {
            return objKhamBenhAdapter.GetHinhThucCV();
        }
        public DataTable GetKetQuaDT()
        {
            return objKhamBenhAdapter.GetKetQuaDT();
        }
        //Lay ma loai CLS
        public Hashtable GetMaLoaiCLS(string pMaCLS)
        {
            // The public name uses GetMaLoaiCLS, but it calls the adapter member spelled
            // GetMaloaiCLS.
            return objKhamBenhAdapter.GetMaloaiCLS(pMaCLS);
        }
        public Hashtable GetDiVat(string pMaBN, string pMaBA, string pMaCLS)
        {
            return objKhamBenhAdapter.GetDiVat(pMaBN, pMaBA, pMaCLS);
        }
        //Lay ngay hien tai server
        public object GetNgayHienTaiServer()
        {
            // Returns the adapter's value as object, so the caller converts it to a date or string
            // itself.
            return objKhamBenhAdapter.GetNgayHienTaiServer();
        }
        //Kiem tra khoa thang
        public bool CheckKhoaThang()
        {
            // Takes no arguments and checks the month and year fixed at construction, not the
            // current date. To check a different month, the caller needs an instance built with
            // that month.
            return objKhamBenhAdapter.CheckKhoaThang(sThang, sNam);
        }
        //Kiem tra Khoa Kho
        public int CheckKhoaKho(string pMaKhoCP)
        {
            // Returns the adapter's int directly rather than a bool, so the caller interprets the
            // value itself.
            return objKhamBenhAdapter.CheckKhoaKho(pMaKhoCP);
        }
        //Kiem tra khoa ngay
        public virtual bool CheckKhoaNgay(int pNgay)
        {
            // Combines the day pNgay with the stored sThang and sNam; for pNgay = 3 the adapter
            // receives (3, sThang, sNam). An override can replace this whole check.
            return objKhamBenhAdapter.CheckKhoaNgay(pNgay, sThang, sNam);
        }
        //Lay tong thu
        public double GetTongThu(string pMaBN, string pMaBA)
        {
            // Returns the adapter's double total; the overall amounts for pMaBN and pMaBA come
            // from three separate adapter calls, this one, GetTongTamUng and GetTongChiPhi.
            return objKhamBenhAdapter.GetTongThu(pMaBN, pMaBA);
        }
        //Lay tong tam ung
        public double GetTongTamUng(string pMaBN, string pMaBA)
        {
            return objKhamBenhAdapter.GetTongTamUng(pMaBN, pMaBA);
        }
        //Lay tong chi phi
        public double GetTongChiPhi(string pMaBN, string pMaBA)
        {
            return objKhamBenhAdapter.GetTongChiPhi(pMaBN, pMaBA);
        }
        public DataTable GetChiDinhGiuongBenh(string pMaDV)
        {
            return objKhamBenhAdapter.GetChiDinhGiuongBenh(pMaDV);
        }
        /// <summary>
        /// Returns object, while UpdateSoLuuTru and CheckSoLuuTruDaCap take the number as a double
        /// pStt, so the caller converts between the two forms. All three are scoped by pNamKT.
        /// </summary>
        public object GetSoLuuTru(string pNamKT)
        {
            return objKhamBenhAdapter.GetSoLuuTru(pNamKT);
        }
        /// <summary>
        /// The two flags pTam and pDaCap are forwarded as given; this method reports no result, so
        /// CheckSoLuuTruDaCap is the only way here to read the state back.
        /// </summary>
        public void UpdateSoLuuTru(bool pTam, bool pDaCap, double pStt, string pNamKT)
        {
            objKhamBenhAdapter.UpdateSoLuuTru(pTam, pDaCap, pStt, pNamKT);
        }
        public bool CheckSoLuuTruDaCap(double pSTT, string pNamKT)
        {
            return objKhamBenhAdapter.CheckSoLuuTruDaCap(pSTT, pNamKT);
        }
        public bool CheckSoLuuBNNoiTru(string pMaBN, string pMaBA)
        {
            return objKhamBenhAdapter.CheckSoLuuBNNoiTru(pMaBN, pMaBA);
        }
        /// <summary>
        /// The argument order is patient code first, then pSoLuu.
        /// </summary>
        public bool CheckSoLuuDaCapChoBNKhac(string pMaBN, string pSoLuu)
        {
            return objKhamBenhAdapter.CheckSoLuuDaCapChoBNKhac(pMaBN, pSoLuu);
        }
        public void UpdateSoCV2BNNoiTru(string pMaBN, string pMaBA, string pSoCV)
        {
            objKhamBenhAdapter.UpdateSoCV2BNNoiTru(pMaBN, pMaBA, pSoCV);
        }
        /// <summary>
        /// Counterpart of GetSoLuuTru for the pSoCV series. It takes no year argument, and the
        /// number is handled as a string rather than a double.
        /// </summary>
        public object GetSoChuyenVien()
        {
            return objKhamBenhAdapter.GetSoChuyenVien();
        }
        /// <summary>
        /// Same flag pattern as UpdateSoLuuTru, with pTam and pDaCap forwarded in that order, but
        /// it is keyed only by the string pSoCV.
        /// </summary>
        public void UpdateSoChuyenVien(bool pTam, bool pDaCap, string pSoCV)
        {
            objKhamBenhAdapter.UpdateSoChuyenVien(pTam, pDaCap, pSoCV);
        }
        public bool CheckSoChuyenVienDaCap(string pSoCV)
        {
            return objKhamBenhAdapter.CheckSoChuyenVienDaCap(pSoCV);
        }
        /// <summary>
        /// The order is reversed from most methods: pSoCV comes first and pMaBN second.
        /// </summary>
        public bool CheckSoCV(string pSoCV, string pMaBN)
        {
            return objKhamBenhAdapter.CheckSoCV(pSoCV, pMaBN);
        }
        public bool CheckSoCVBNNoiTru(string pMaBN, string pMaBA)
        {
            return objKhamBenhAdapter.CheckSoCVBNNoiTru(pMaBN, pMaBA);
        }
        /// <summary>
        /// The only member in this group that takes both a year pNamKT and an int iCV and returns a
        /// string directly.
        /// </summary>
        public string getSOCV_CVLao(string pMaBN, string pMaBA, string pNamKT, int iCV)
        {
            return objKhamBenhAdapter.getSOCV_CVLao(pMaBN, pMaBA, pNamKT, iCV);
        }
        public bool CheckBNDaChuyenVien(string pMaBN, string pMaBA)
        {
            return objKhamBenhAdapter.CheckBNDaChuyenVien(pMaBN, pMaBA);
        }
        public bool CheckBNDaTuVong(string pMaBN, string pMaBA)
        {
            return objKhamBenhAdapter.CheckBNDaTuVong(pMaBN, pMaBA);
        }
        /// <summary>
        /// pNgayKCB is passed as a DateTime together with pDiVat, and nothing is returned. The
        /// matching read is GetDiVat, which takes no date.
        /// </summary>
        public void UpdateDiVat(string pMaBN, string pMaBA, string pMaCLS, string pDiVat, DateTime pNgayKCB)
        {
            objKhamBenhAdapter.UpdateDiVat(pMaBN, pMaBA, pMaCLS, pDiVat, pNgayKCB);
        }
        /// <summary>
        /// Forwards the twelve values in order, with two DateTime values, pNgayKCB and pNgayCoDinh.
        /// GetSinhThiet reads back using pMaBN, pMaBA, pMaCLS and the same pNgayKCB.
        /// </summary>
        public void InsertSinhThiet(string pMaBN, string pMaBA, string pMaCLS, DateTime pNgayKCB, string pLayTu, string pCoDinh, DateTime pNgayCoDinh, string pTomTat, string pQuaTrinhDT, string pNhanXet, string pKQLanTruoc, string pChanDoanLS)
        {
            objKhamBenhAdapter.InsertSinhThiet(pMaBN, pMaBA, pMaCLS, pNgayKCB, pLayTu, pCoDinh, pNgayCoDinh, pTomTat, pQuaTrinhDT, pNhanXet, pKQLanTruoc, pChanDoanLS);
        }
        public Hashtable GetSinhThiet(string pMaBN, string pMaBA, string pMaCLS, DateTime pNgayKCB)
        {
            return objKhamBenhAdapter.GetSinhThiet(pMaBN, pMaBA, pMaCLS, pNgayKCB);
        }
        /// <summary>
        /// pNgay is a string here, not a DateTime, and goes to the adapter together with the month
        /// and year pThangKT and pNamKT.
        /// </summary>
        public Hashtable XuatVienKhacThang(string pThangKT, string pNamKT, string pNgay)
        {
            return objKhamBenhAdapter.XuatVienKhacThang(pThangKT, pNamKT, pNgay);
        }
        public Hashtable LayTNTheoNgayXV(string pNgay)
        {
            return objKhamBenhAdapter.LayTNTheoNgayXV(pNgay);
        }

        public void UpdateNgayXV(string pMaBN, string pMaBA, string pThangRV, string pNamRV)
        {
            objKhamBenhAdapter.UpdateNgayXV(pMaBN, pMaBA, pThangRV, pNamRV);
        }
        public Hashtable KTNgayThuocThangKT(string pThangKT, string pNamKT, string pNgay)
        {
            return objKhamBenhAdapter.KTNgayThuocThangKT(pThangKT, pNamKT, pNgay);
        }
        public int KTCLScoVT(string pMaCLS)
        {
            return objKhamBenhAdapter.KTCLScoVT(pMaCLS);
        }
        public int GetSoNgayGH(string pMaCC, string pMaQL)
        {
            return objKhamBenhAdapter.GetSoNgayGH(pMaCC, pMaQL);
        }
        /// <summary>
        /// Passes the seven values in order. ngayuong is an int and toaxuatvien is a bool flag,
        /// placed last.
        /// </summary>
        public bool checkToaRVBH(DateTime hsdkt, DateTime ngayratoa, string mathe, string macc, string madt, int ngayuong, bool toaxuatvien)
        {
            return objKhamBenhAdapter.checkToaRVBH(hsdkt, ngayratoa, mathe, macc, madt, ngayuong, toaxuatvien);
        }
        public Hashtable htGetPhieuNhapVien(string pMaBN, string pMaKB, string pMaBV)
        {
            return objKhamBenhAdapter.htGetPhieuNhapVien(pMaBN, pMaKB, pMaBV);
        }
        public Hashtable GetTTThe2(string pMaBNMe, string pMaBAMe)
        {
            return objKhamBenhAdapter.GetTTThe2(pMaBNMe, pMaBAMe);
        }
        /// <summary>
        /// Takes pMaBA before pMaBN, the reverse of almost every other method, and forwards them in
        /// that same order. Swapping them at the call site would pass the codes in the wrong
        /// positions.
        /// </summary>
        public double GetCountSoCVT(string pMaBA, string pMaBN)
        {
            return objKhamBenhAdapter.GetCountSoCVT(pMaBA, pMaBN);
        }
        public void InsertPhongMo(string pMaBN, string pMaBA, string pMaKB, string pHoTen, DateTime pNamSinh, int pGioiTinh, DateTime pNgayMo, int pTinhTrang, string pMaDV)
        {
            objKhamBenhAdapter.InsertPhongMo(pMaBN, pMaBA, pMaKB, pHoTen, pNamSinh, pGioiTinh, pNgayMo, pTinhTrang, pMaDV);
        }
        /// <summary>
        /// The two rates are decimal and pLuat46 is an int. They are passed unchanged after pMaThe.
        /// </summary>
        public void UpdatePTThuRV(string pMaBN, string pMaBA, string pMaThe, int pLuat46, decimal pPTThuNgoai, decimal pPTThuNoi)
        {
            objKhamBenhAdapter.UpdatePTThuRV(pMaBN, pMaBA, pMaThe, pLuat46, pPTThuNgoai, pPTThuNoi);
        }
        /// <summary>
        /// Like GetTen, it takes SQL text and returns object, but it calls a different adapter
        /// member, GetOneValue.
        /// </summary>
        public object GetOneValue(string pSQL)
        {
            return objKhamBenhAdapter.GetOneValue(pSQL);
        }
        /// <summary>
        /// This string helper, like countString, countElements, countOctetLengthUtf8 and
        /// containsString further down, still goes through the adapter, so it needs a constructed
        /// KhamBenh instance even though it takes only strings.
        /// </summary>
        public bool FindText(string strSource, string strStart)
        {
            return objKhamBenhAdapter.FindText(strSource, strStart);
        }
        public object GetColumnName(string pColumn, string pTable)
        {
            return objKhamBenhAdapter.GetColumnName(pColumn, pTable);
        }

        public Hashtable GetInfo(string pMaBN, string pMaBA)
        {
            return objKhamBenhAdapter.GetInfo(pMaBN, pMaBA);
        }
        public Hashtable getMaxNgayKCB(string pMaBN, string pMaBA)
        {
            return objKhamBenhAdapter.getMaxNgayKCB(pMaBN, pMaBA);
        }

        public void InsGiayHen(string pMaBN, string pMaBA, DateTime pNgayHen, string pDienThoai)
        {
            objKhamBenhAdapter.InsGiayHen(pMaBN, pMaBA, pNgayHen, pDienThoai);
        }
        /// <summary>
        /// Returns an int from the adapter, whereas KiemTraRaVien, with the same three arguments,
        /// returns a bool from a different adapter member.
        /// </summary>
        public int KiemTraBNRaVien(string pMaBN, string pMaBA, string pMaKB)
        {
            return objKhamBenhAdapter.KiemTraBNRaVien(pMaBN, pMaBA, pMaKB);
        }
        /// <summary>
        /// The department code comes first here, before pMaBN and pMaBA.
        /// </summary>
        public bool BNDieuTriTaiKhoa(string pMaKhoa, string pMaBN, string pMaBA)
        {
            return objKhamBenhAdapter.BNDieuTriTaiKhoa(pMaKhoa, pMaBN, pMaBA);
        }
        public bool checkChiDinhGiuongBenh(string pMaBN, string pMaBA, string pMaKB, string pMaDV, DateTime pNgayDienBien)
        {
            return objKhamBenhAdapter.checkChiDinhGiuongBenh(pMaBN, pMaBA, pMaKB, pMaDV, pNgayDienBien);
        }
        public Hashtable getIDDienBien(string pMaBN, string pMaBA, string pMaKB, string pIDDienBien)
        {
            return objKhamBenhAdapter.getIDDienBien(pMaBN, pMaBA, pMaKB, pIDDienBien);
        }
        public Hashtable getHb(string pMaBN, string pMaBA, string pMaKB, string pIDDienBien)
        {
            return objKhamBenhAdapter.getHb(pMaBN, pMaBA, pMaKB, pIDDienBien);
        }
        /// <summary>
        /// Forwards the ten strings in order. documentDate is a string, not a DateTime, so its
        /// format is left to the caller.
        /// </summary>
        public DataTable toDieuTriIPC(string patientNo, string emrNo, string msg, string documentName, string documentNo, string documentDate, string tid, string gid, string caseNo, string squery)
        {
            return objKhamBenhAdapter.toDieuTriIPC(patientNo, emrNo, msg, documentName, documentNo, documentDate, tid, gid, caseNo, squery);
        }
        /// <summary>
        /// Passes both dates and the unit string and returns the adapter's Hashtable as the
        /// recomputed result.
        /// </summary>
        public Hashtable tinhLaiTuoi(DateTime ngaysinh, DateTime ngayra, string dvttuoi)
        {
            return objKhamBenhAdapter.tinhLaiTuoi(ngaysinh, ngayra, dvttuoi);
        }
        /// <summary>
        /// Takes the same parameter list as kiemtraChiDinh but returns a Tuple whose two extra
        /// string items carry more than the bool result alone.
        /// </summary>
        public Tuple<bool, string, string> kiemtraChongChiDinh(int ploai, string pmabv, string pmaso, string pmaicd, string pkqcdoan, string pmaicdp, string pkqcdoanp, bool pchidinh_chongchidinh)
        {
            return objKhamBenhAdapter.kiemtraChongChiDinh(ploai, pmabv, pmaso, pmaicd, pkqcdoan, pmaicdp, pkqcdoanp, pchidinh_chongchidinh);
        }
        public bool kiemtraChiDinh(int ploai, string pmabv, string pmaso, string pmaicd, string pkqcdoan, string pmaicdp, string pkqcdoanp, bool pchidinh_chongchidinh)
        {
            return objKhamBenhAdapter.kiemtraChiDinh(ploai, pmabv, pmaso, pmaicd, pkqcdoan, pmaicdp, pkqcdoanp, pchidinh_chongchidinh);
        }
        /// <summary>
        /// The age is given as an int ptuoi plus its unit pdvttuoi, matching the unit-string style
        /// of tinhLaiTuoi.
        /// </summary>
        public bool kiemtraTuoiChiDinh(int ploai, string pmabv, string pmaso, int ptuoi, string pdvttuoi, bool pchidinh_chongchidinh)
        {
            return objKhamBenhAdapter.kiemtraTuoiChiDinh(ploai, pmabv, pmaso, ptuoi, pdvttuoi, pchidinh_chongchidinh);
        }
        public object getNgayKQ(string pmabn, string pmaba, string pmakb)
        {
            return objKhamBenhAdapter.getNgayKQ(pmabn, pmaba, pmakb);
        }
        public bool getNgayGiuongChuaKQ(string pmabn, string pmaba, string pmakb)
        {
            return objKhamBenhAdapter.getNgayGiuongChuaKQ(pmabn, pmaba, pmakb);
        }
        /// <summary>
        /// Item1 is the adapter's bool flag and Item2 the accompanying rows, so the caller can test
        /// the flag before reading the table.
        /// </summary>
        public Tuple<bool, DataTable> getNgayGiuongChuaNhapKQ(string pmabn, string pmaba, string pmakb)
        {
            return objKhamBenhAdapter.getNgayGiuongChuaNhapKQ(pmabn, pmaba, pmakb);
        }
        public Tuple<bool, DataTable> getNgayGiuong4H(string pmabn, string pmaba, string pmakb)
        {
            return objKhamBenhAdapter.getNgayGiuong4H(pmabn, pmaba, pmakb);
        }
        /// <summary>
        /// Item2 is a double rather than a table, unlike the neighbouring tuple methods.
        /// </summary>
        public Tuple<bool, double> getNgayGiuong24(string pmabn, string pmaba, string pmakb)
        {
            return objKhamBenhAdapter.getNgayGiuong24(pmabn, pmaba, pmakb);
        }
        public Tuple<bool, DataTable> getCoSDGuongBenh(string pmabn, string pmaba, string pmakb)
        {
            return objKhamBenhAdapter.getNgayGiuongChuaNhapKQ(pmabn, pmaba, pmakb);
        }
        /// <summary>
        /// The int canhbaottpt is passed last, unchanged, to the adapter.
        /// </summary>
        public bool CheckPTTT_ChuaLP(string pmabn, string pmaba, string pmakb, int canhbaottpt)
        {
            return objKhamBenhAdapter.CheckPTTT_ChuaLP(pmabn, pmaba, pmakb, canhbaottpt);
        }
        public bool CheckCLS_ChuaTH(string pmabn, string pmaba, string pmakb, int canhbaocls)
        {
            return objKhamBenhAdapter.CheckCLS_ChuaTH(pmabn, pmaba, pmakb, canhbaocls);
        }
        /// <summary>
        /// The discharge date is given as a long lngayrv, as in getThuoc_SauRavien, rather than as
        /// a DateTime.
        /// </summary>
        public Tuple<bool, DataTable> getCLS_SauRavien(string pmabn, string pmaba, string pmakb, long lngayrv)
        {
            return objKhamBenhAdapter.getCLS_SauRavien(pmabn, pmaba, pmakb, lngayrv);
        }
        public Tuple<bool, DataTable> getThuoc_SauRavien(string pmabn, string pmaba, string pmakb, long lngayrv)
        {
            return objKhamBenhAdapter.getThuoc_SauRavien(pmabn, pmaba, pmakb, lngayrv);
        }
        /// <summary>
        /// The cut-off ngaykq is passed as a decimal; getPhauThuatOVerNgayRV likewise takes a
        /// decimal ngaykt, plus the extra sMaKB.
        /// </summary>
        public DataTable getCLSOVerNgaykQ(string sMaBN, string sMaBA, decimal ngaykq)
        {
            return objKhamBenhAdapter.getCLSOVerNgaykQ(sMaBN, sMaBA, ngaykq);
        }
        public DataTable getPhauThuatOVerNgayRV(string sMaBN, string sMaBA, string sMaKB, decimal ngaykt)
        {
            return objKhamBenhAdapter.getPhauThuatOVerNgayRV(sMaBN, sMaBA, sMaKB, ngaykt);
        }

        public Hashtable getPhieutheodoi(string pMaBN, string pMaBA, string pMaKB)
        {
            return objKhamBenhAdapter.getPhieutheodoi(pMaBN, pMaBA, pMaKB);
        }

        // thông tin tử vong
        public Hashtable getTuvong(string pMaBN, string pMaBA, string pMaKB)
        {
            return objKhamBenhAdapter.getTuvong(pMaBN, pMaBA, pMaKB);
        }

        public Hashtable getSoluongGiuongBHYT(string pMaBN, string pMaBA, string pMaKB)
        {
            return objKhamBenhAdapter.getSoluongGiuongBHYT(pMaBN, pMaBA, pMaKB);
        }

        // Nhom mau
        public DataTable getNhomMau()
        {
            return objKhamBenhAdapter.getNhomMau();
        }
        public Hashtable getTomKQ_CLS(string pMaBN, string pMaBA, string pMaKB, string pMaBV)
        {
            return objKhamBenhAdapter.getTomKQ_CLS(pMaBN, pMaBA, pMaKB, pMaBV);
        }
        public int countString(string input)
        {
            return objKhamBenhAdapter.countString(input);
        }
        public int countElements(string input)
        {
            return objKhamBenhAdapter.countElements(input);
        }
        /// <summary>
        /// The result comes from the adapter unchanged, with no local check on input.
        /// </summary>
        public int countOctetLengthUtf8(string input)
        {
            return objKhamBenhAdapter.countOctetLengthUtf8(input);
        }
        public Hashtable getDienBienCLS(string pMaBN, string pMaBA, string pMaKB, string pMaBV)
        {
            return objKhamBenhAdapter.getDienBienCLS(pMaBN, pMaBA, pMaKB, pMaBV);
        }
        /// <summary>
        /// Five-argument overload: the same as the four-argument UpdateKQCDOANXML plus
        /// pDienBienCLS, which getDienBienCLS supplies in a Hashtable with the same four keys.
        /// </summary>
        public void UpdateKQCDOANXML(string pMaBN, string pMaBA, string pMaKB, Hashtable xml, string pDienBienCLS)
        {
            objKhamBenhAdapter.UpdateKQCDOANXML(pMaBN, pMaBA, pMaKB, xml, pDienBienCLS);
        }
        public bool vuot12Benh(string mabn, string maba, string makb, string mabenhchinh, string mabenhphu)
        {
            return objKhamBenhAdapter.vuot12Benh(mabn, maba, makb, mabenhchinh, mabenhphu);
        }
        /// <summary>
        /// The bool ma and the strings pcchandoan and ma_benh_moi are passed after the three record
        /// codes. The string built by the adapter is returned unchanged.
        /// </summary>
        public string gomTenBenh(string mabn, string maba, string makb, bool ma, string pcchandoan, string ma_benh_moi)
        {
            return objKhamBenhAdapter.gomTenBenh(mabn, maba, makb, ma, pcchandoan, ma_benh_moi);
        }
        public Hashtable getMaICD_LoaiTru(string pMaICD, int pLoaiTru)
        {
            return objKhamBenhAdapter.getMaICD_LoaiTru(pMaICD, pLoaiTru);
        }
        public bool containsString(string A, string B)
        {
            return objKhamBenhAdapter.containsString(A, B);
        }
        /// <summary>
        /// Takes the record codes plus a DateTime pNgayKCB; getMax_Ngay_DieuTri adds pMaDV before
        /// that same date argument.
        /// </summary>
        public Hashtable getNgay_CD_DieuTri(string pMaBN, string pMaBA, string pMaKB, DateTime pNgayKCB)
        {
            return objKhamBenhAdapter.getNgay_CD_DieuTri(pMaBN, pMaBA, pMaKB, pNgayKCB);
        }
        public Hashtable getMax_Ngay_DieuTri(string pMaBN, string pMaBA, string pMaKB, string pMaDV, DateTime pNgayKCB)
        {
            return objKhamBenhAdapter.getMax_Ngay_DieuTri(pMaBN, pMaBA, pMaKB, pMaDV, pNgayKCB);
        }
        public Hashtable getNgayKCB_NoiTru(string pMaBN, string pMaBA, string pMaKB)
        {
            return objKhamBenhAdapter.getNgayKCB_NoiTru(pMaBN, pMaBA, pMaKB);
        }
        #endregion
    }
}
