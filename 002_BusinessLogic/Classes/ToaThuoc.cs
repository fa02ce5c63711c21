/*
 * Wraps one ToaThuocAdapter and exposes its operations one-for-one. Each public method passes its
 * arguments, unchanged and in the same order, to the adapter method of the same name, and returns
 * whatever that call returns. Two methods forward under another name: UpdSoNgayUongYHCT calls
 * UpdateSoNgayUongYHCT, and CheckColumnsNameExits calls PgCheckColumn. The only state is the
 * adapter built in the constructor. Every call on the instance shares it, so the nine strings
 * given at construction stand behind all later calls. No method here validates, converts, catches
 * or logs, so nulls, empty tables, results and exceptions pass straight between caller and
 * adapter.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using DataAccess.Adapter;

namespace BusinessLogic.Classes
{
    /// <summary>
    /// The class adds no behaviour of its own, so what any operation actually does is decided
    /// inside the adapter. A change here only alters which adapter member is reached or what a
    /// caller is allowed to pass.
    /// </summary>
    public class ToaThuoc
    {
        /// <summary>
        /// Set once in the constructor and never reassigned. The null initializer is overwritten
        /// before any method can run, which is why no method checks it before use.
        /// </summary>
        private ToaThuocAdapter objToaThuocAdapter = null;

        /// <summary>
        /// The nine strings go only to the adapter constructor, in the same order, and no later
        /// method takes them again. Any use they get happens inside the adapter. A caller that
        /// needs a different context, for example another pMaKhoCP, creates a new instance. If the
        /// adapter constructor throws, no instance exists.
        /// </summary>
        public ToaThuoc(string pThang, string pNam, string pMaKhoa, string pMaPhong, string pTaiKhoan,
            string pTenMay, string pMaKhoCP, string pMaKhoCPCha, string pMaDVCP)
        {
            objToaThuocAdapter = new ToaThuocAdapter(pThang, pNam, pMaKhoa, pMaPhong, pTaiKhoan, pTenMay, pMaKhoCP,
                pMaKhoCPCha, pMaDVCP);
        }

        #region Update
        public void CNToaNgoaiTru(string pMaBN, string pMaBA, DateTime pNgay, int pGiaTri)
        {
            objToaThuocAdapter.CNToaNgoaiTru(pMaBN, pMaBA, pNgay, pGiaTri);
        }

        /// <summary>
        /// pNgayBD and pNgayKT are adjacent DateTime parameters, so passing them in swapped order
        /// still compiles. Named arguments at the call site guard against that.
        /// </summary>
        public void UpdateTheBHYT(string pMaBN, DateTime pNgay, string pMaThe, DateTime pNgayBD, DateTime pNgayKT,
            string pMaBVDK, string pMaBVKB, string pMaCC,
            int pSoNgay, string pNamKT, string pMaNoiCap, int pTheMoi)
        {
            objToaThuocAdapter.UpdateTheBHYT(pMaBN, pNgay, pMaThe, pNgayBD, pNgayKT, pMaBVDK, pMaBVKB, pMaCC, pSoNgay,
                             pNamKT, pMaNoiCap, pTheMoi);
        }

        /// <summary>
        /// The int comes back exactly as the adapter returns it; this layer supplies no default or
        /// fallback.
        /// </summary>
        public int GetNgayUongToaXV(string pMaBN, string pMaBA, string pSoHD)
        {
            return objToaThuocAdapter.GetNgayUongToaXV(pMaBN, pMaBA, pSoHD);
        }
        #endregion

        /// <summary>
        /// The return type is object, so callers must cast or convert the result themselves. This
        /// layer does not fix its runtime type.
        /// </summary>
        public object GenerateSoHD()
        {
            return objToaThuocAdapter.GenerateSoHD();
        }

        #region GetHangHoa
        /// <summary>
        /// The two overloads differ only by the extra pDieuKien string. A call with one string
        /// binds here; a call with two binds to the next method.
        /// </summary>
        public Hashtable GetHangHoa(string pHangHoa)
        {
            return objToaThuocAdapter.GetHangHoa(pHangHoa);
        }

        public Hashtable GetHangHoa(string pHangHoa, string pDieuKien)
        {
            return objToaThuocAdapter.GetHangHoa(pHangHoa, pDieuKien);
        }
        #endregion

        public Hashtable getKhoCPTT(string pMaTT)
        {
            return objToaThuocAdapter.getKhoCPTT(pMaTT);
        }

        /// <summary>
        /// The pKhoCPCha passed per call is separate from the pMaKhoCPCha given to the constructor.
        /// Nothing in this class relates the two values.
        /// </summary>
        public object GetHangHoaBHYT(string pHangHoa, string pKhoCPCha)
        {
            return objToaThuocAdapter.GetHangHoaBHYT(pHangHoa, pKhoCPCha);
        }

        public object GetHangHoaBHYT(string pHangHoa)
        {
            return objToaThuocAdapter.GetHangHoaBHYT(pHangHoa);
        }

        public object GetThuocK(string pHangHoa, string pDieuKien)
        {
            return objToaThuocAdapter.GetThuocK(pHangHoa, pDieuKien);
        }

        public object GetHangHoaDoiTuong(string pHangHoa)
        {
            return objToaThuocAdapter.GetHangHoaDoiTuong(pHangHoa);
        }

        /// <summary>
        /// The DataTable is passed by reference, so any change the adapter makes to its rows or
        /// columns is visible to the caller afterwards.
        /// </summary>
        public string KiemTraTuongTacThuoc(DataTable pTable, string pMaHH)
        {
            return objToaThuocAdapter.KiemTraTuongTacThuoc(pTable, pMaHH);
        }

        #region GetData
        /// <summary>
        /// There are four GetDsChungTu overloads, chosen by argument types at compile time: none,
        /// (string,int), (string,string,int,int,string) and (string,int,int,int,string,string). For
        /// example, GetDsChungTu("X", 0) binds to the (string,int) overload.
        /// </summary>
        public DataTable GetDsChungTu()
        {
            return objToaThuocAdapter.GetDsChungTu();
        }

        public DataTable GetDsChungTu(string pMaBA, int pNoiTru)
        {
            return objToaThuocAdapter.GetDsChungTu(pMaBA, pNoiTru);
        }

        public DataTable GetDsChungTu(string pMaBN, string pMaBA, int pNoiTru, int pToaCon, string pMaCon)
        {
            return objToaThuocAdapter.GetDsChungTu(pMaBN, pMaBA, pNoiTru, pToaCon, pMaCon);
        }

        /// <summary>
        /// pThang and pNam are both strings here while pNgay is an int. Swapping pThang and pNam
        /// compiles, but putting a string where pNgay goes does not.
        /// </summary>
        public DataTable GetDsChungTu(string pMaDV, int pNoiTru, int pDaIn, int pNgay, string pThang, string pNam)
        {
            return objToaThuocAdapter.GetDsChungTu(pMaDV, pNoiTru, pDaIn, pNgay, pThang, pNam);
        }

        /// <summary>
        /// Same list as the five-argument GetDsChungTu plus pIDChiDinh, which is forwarded last.
        /// </summary>
        public DataTable GetDsChungTuToaVatTu(string pMaBN, string pMaBA, int pNoiTru, int pToaCon, string pMaCon, string pIDChiDinh)
        {
            return objToaThuocAdapter.GetDsChungTuToaVatTu(pMaBN, pMaBA, pNoiTru, pToaCon, pMaCon, pIDChiDinh);
        }

        /// <summary>
        /// There are five GetChungTuDetail overloads: (string,string), (string,string,int),
        /// (string,string,string,int), (string,string,string,int,int,string) and
        /// (string,DateTime,int). GetChungTuDetail(soHD, null, 1) binds to (string,string,int),
        /// because null cannot convert to DateTime. GetChungTuDetail(soHD, DateTime.Today, 1) binds
        /// to the DateTime overload.
        /// </summary>
        public DataTable GetChungTuDetail(string pSoHD, string pMaBA)
        {
            return objToaThuocAdapter.GetChungTuDetail(pSoHD, pMaBA);
        }

        public DataTable GetChungTuDetail(string pSoHD, string pMaBA, int pNoiTru)
        {
            return objToaThuocAdapter.GetChungTuDetail(pSoHD, pMaBA, pNoiTru);
        }

        public DataTable GetChungTuDetail(string pSoHD, string pMaBN, string pMaBA, int pNoiTru, int pToaCon, string pMaCon)
        {
            return objToaThuocAdapter.GetChungTuDetail(pSoHD, pMaBN, pMaBA, pNoiTru, pToaCon, pMaCon);
        }

        public DataTable GetChungTuToaVatTuDetail(string pSoHD, string pMaBN, string pMaBA, int pNoiTru, int pToaCon, string pMaCon)
        {
            return objToaThuocAdapter.GetChungTuToaVatTuDetail(pSoHD, pMaBN, pMaBA, pNoiTru, pToaCon, pMaCon);
        }

        /// <summary>
        /// This method and getChungtuTheoTT05 share the parameter list
        /// (string,string,string,int,int). A call written for one compiles unchanged against the
        /// other, yet each reaches a different adapter member.
        /// </summary>
        public DataTable GetChungTuDetailCoHoatChat(string pSoHD, string pMaBN, string pMaBA, int pToaThuocHC, int pToaTT05)
        {
            return objToaThuocAdapter.GetChungTuDetailCoHoatChat(pSoHD, pMaBN, pMaBA, pToaThuocHC, pToaTT05);
        }

        public DataTable GetChungTuDetail(string pSoHD, string pMaBN, string pMaBA, int pNoiTru)
        {
            return objToaThuocAdapter.GetChungTuDetail(pSoHD, pMaBN, pMaBA, pNoiTru);
        }

        public DataTable getChungtuTheoTT05(string pSoHD, string pMaBN, string pMaBA, int pToaThuocHC, int pToaTT05)
        {
            return objToaThuocAdapter.getChungtuTheoTT05(pSoHD, pMaBN, pMaBA, pToaThuocHC, pToaTT05);
        }

        public DataTable GetChungTuDetail(string pSoHD, DateTime pNgayLap, int pNoiTru)
        {
            return objToaThuocAdapter.GetChungTuDetail(pSoHD, pNgayLap, pNoiTru);
        }

        /// <summary>
        /// GetTableTonKho and GetTableTonKhoTuTruc take the same (string,string) arguments and
        /// forward to different adapter members, so the method name alone selects the path.
        /// </summary>
        public DataTable GetTableTonKho(string pKhoCP, string pMaHang)
        {
            return objToaThuocAdapter.GetTableTonKho(pKhoCP, pMaHang);
        }

        public DataTable GetTableTonKhoTuTruc(string pKhoCP, string pMaHang)
        {
            return objToaThuocAdapter.GetTableTonKhoTuTruc(pKhoCP, pMaHang);
        }

        /// <summary>
        /// pThang and pNam are given per call here and are separate from the month and year strings
        /// passed to the constructor. The double is returned unchanged.
        /// </summary>
        public double GetHangHoaTonCuoi(string pThang, string pNam, string pMaHH, string pKhoCP)
        {
            return objToaThuocAdapter.GetHangHoaTonCuoi(pThang, pNam, pMaHH, pKhoCP);
        }

        public DataTable GetCacLoHangHoa(string pThang, string pNam, string pMaHH, string pKhoCP)
        {
            return objToaThuocAdapter.GetCacLoHangHoa(pThang, pNam, pMaHH, pKhoCP);
        }

        /// <summary>
        /// One KiemTraThuocICD overload takes only pMaHH; the other also takes pMaICD. The bool
        /// result comes straight from the adapter in both.
        /// </summary>
        public bool KiemTraThuocICD(string pMaHH)
        {
            return objToaThuocAdapter.KiemTraThuocICD(pMaHH);
        }

        public bool KiemTraThuocICD(string pMaHH, string pMaICD)
        {
            return objToaThuocAdapter.KiemTraThuocICD(pMaHH, pMaICD);
        }

        public Hashtable KiemTraChiDinhThuoc(string pMaHH)
        {
            return objToaThuocAdapter.KiemTraChiDinhThuoc(pMaHH);
        }
        #endregion

        /// <summary>
        /// pSD is a bool, while the month and year arrive as strings. This layer converts neither.
        /// </summary>
        public void CapNhatTuTruc(string pMaTT, string pThangKT, string pNamKT, bool pSD)
        {
            objToaThuocAdapter.CapNhatTuTruc(pMaTT, pThangKT, pNamKT, pSD);
        }

        public double GetHangHoaTonCuoiTuTruc(string pThang, string pNam, string pMaHH, string pKhoCP)
        {
            return objToaThuocAdapter.GetHangHoaTonCuoiTuTruc(pThang, pNam, pMaHH, pKhoCP);
        }

        /// <summary>
        /// Unlike GetCacLoHangHoa, this method takes a fifth string, pOrder, which is passed last
        /// and unchanged.
        /// </summary>
        public DataTable GetCacLoHangHoaTuTruc(string pThang, string pNam, string pMaHH, string pKhoCP, string pOrder)
        {
            return objToaThuocAdapter.GetCacLoHangHoaTuTruc(pThang, pNam, pMaHH, pKhoCP, pOrder);
        }

        public bool KiemTraChungTuThuocThang(string pMaKH, string pSoHD)
        {
            return objToaThuocAdapter.KiemTraChungTuThuocThang(pMaKH, pSoHD);
        }

        /// <summary>
        /// Unlike the other two KiemTraChungTu checks, this one also takes the DateTime pNgayLap.
        /// </summary>
        public bool KiemTraChungTuDaCoThu(string pMaKH, string pSoHD, DateTime pNgayLap)
        {
            return objToaThuocAdapter.KiemTraChungTuDaCoThu(pMaKH, pSoHD, pNgayLap);
        }

        public bool KiemTraChungTuDaTH(string pMaBN, string pMaKH, string pSoHD)
        {
            return objToaThuocAdapter.KiemTraChungTuDaTH(pMaBN, pMaKH, pSoHD);
        }

        #region Delete
        /// <summary>
        /// KiemTraXoa, KiemTraToaMau and reLayLaiToa all take (int,string,DataTable), so an
        /// argument list written for one compiles against the others. The first two return a
        /// string; reLayLaiToa returns a DataTable.
        /// </summary>
        public string KiemTraXoa(int pTuTruc, string pKhoCP, DataTable pData)
        {
            return objToaThuocAdapter.KiemTraXoa(pTuTruc, pKhoCP, pData);
        }

        /// <summary>
        /// pMaKhoTuTruc, pKhoCP and pKhoCPCha are adjacent strings, so any order of them compiles.
        /// Named arguments make a transposition visible.
        /// </summary>
        public void Delete(string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DataTable pDtChiTiet, int pNoiTru, int pToaTuTruc, string pMaKhoTuTruc, string pKhoCP, string pKhoCPCha)
        {
            objToaThuocAdapter.Delete(pSoHD, pNgayHD, pNgayLap, pDtChiTiet, pNoiTru, pToaTuTruc, pMaKhoTuTruc, pKhoCP, pKhoCPCha);
        }

        /// <summary>
        /// A long positional list matching Update's in order, with pSTT added first. It contains
        /// runs of same-typed parameters, such as the six ints from pBoAn through pTreKhat, where a
        /// transposition still compiles. pThanhTien, pThanhTienVat, pThanhTienBHYT and pNgayTK are
        /// object-typed and accept any value; their type is checked only inside the adapter, if at
        /// all.
        /// </summary>
        public void Insert(string pSTT, int pLoaiToa, string pIDDienBien, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, string pMaBN, string pMakh, string pMaDT, string pMaThe, string pMaNV, int pNoiTru,
            string pMaICD, string pKQCDoan, string pMaICDP, string pKQCDoanP, object pThanhTien, object pThanhTienVat, int pNgayUong, string pGhiChu, string pTuTruc, int pToaTuTruc, DataTable pDtChiTiet, string pKhoCP,
            string pKhoCPCha, string pSoCTNB, DateTime pNgayTH, string pKyHieu, DateTime pGioLap, int pTraVeDieuTri, int pToaXuatVien,
            int pToaCon, string pMaCon, object pThanhTienBHYT, string pThanhToan, string pTenkhbl, string pCheDoAn, string pSinhHoat,
            int pBoAn, int pBenhNang, int pTreSot, int pThoBatThuong, int pPhanCoMau, int pTreKhat, string pMaPhong, string pMaCLS,
            string pIDChiDinh, object pNgayTK, string pmadonthuoc, int pLoaiToaTT, bool pTheoSoLo, string pMayhct, string pTenyhct)
        {
            objToaThuocAdapter.Insert(pSTT, pLoaiToa, pIDDienBien, pSoHD, pNgayHD, pNgayLap, pMaBN, pMakh, pMaDT, pMaThe, pMaNV, pNoiTru,
                pMaICD, pKQCDoan, pMaICDP, pKQCDoanP, pThanhTien, pThanhTienVat, pNgayUong, pGhiChu, pTuTruc, pToaTuTruc, pDtChiTiet, pKhoCP, pKhoCPCha, pSoCTNB, pNgayTH, pKyHieu, pGioLap, pTraVeDieuTri, pToaXuatVien,
                pToaCon, pMaCon, pThanhTienBHYT, pThanhToan, pTenkhbl, pCheDoAn, pSinhHoat, pBoAn, pBenhNang, pTreSot, pThoBatThuong, pPhanCoMau, pTreKhat, pMaPhong, pMaCLS, pIDChiDinh, pNgayTK, pmadonthuoc,
                pLoaiToaTT, pTheoSoLo, pMayhct, pTenyhct);
        }

        #endregion Delete

        /// <summary>
        /// There are three AddHangHoa variants. AddHangHoaSoNgayUong adds pLieu_dung and madt at
        /// the end. AddHangHoaTuTruc has the same list as AddHangHoaSoNgayUong, except that
        /// pMaKhoTuTruc sits in the slot where the other two take pKhoCP. Quantities and dose parts
        /// are doubles in all three.
        /// </summary>
        public void AddHangHoa(bool pSuaHang, string pStatus, DateTime pNgayLV, string pSoHD, string pMakh,
            string pMaHangUpdate, double pSoLuongUpDate, string pMaHang, double pSoLuong, double pSang, double pTrua,
            double pChieu, double pToi, string pCachUong, DataTable pDtLoHH, DataTable pDtChiTiet, string pKhoCP,
            int pSTTThuoc, bool pTheoSoLo)
        {
            objToaThuocAdapter.AddHangHoa(pSuaHang, pStatus, pNgayLV, pSoHD, pMakh, pMaHangUpdate, pSoLuongUpDate,
                pMaHang, pSoLuong, pSang, pTrua, pChieu, pToi, pCachUong, pDtLoHH, pDtChiTiet, pKhoCP, pSTTThuoc, pTheoSoLo);
        }

        public void AddHangHoaSoNgayUong(bool pSuaHang, string pStatus, DateTime pNgayLV, string pSoHD, string pMakh, string pMaHangUpdate, double pSoLuongUpDate, string pMaHang, double pSoLuong, double pSang, double pTrua,
            double pChieu, double pToi, string pCachUong, DataTable pDtLoHH, DataTable pDtChiTiet, string pKhoCP,
            int pSTTThuoc, string pLieu_dung, bool pTheoSoLo, string madt)
        {
            objToaThuocAdapter.AddHangHoaSoNgayUong(pSuaHang, pStatus, pNgayLV, pSoHD, pMakh, pMaHangUpdate, pSoLuongUpDate,
                pMaHang, pSoLuong, pSang, pTrua, pChieu, pToi, pCachUong, pDtLoHH, pDtChiTiet, pKhoCP, pSTTThuoc, pLieu_dung, pTheoSoLo, madt);
        }

        public void AddHangHoaTuTruc(bool pSuaHang, string pStatus, DateTime pNgayLV, string pSoHD, string pMakh,
            string pMaHangUpdate, double pSoLuongUpDate, string pMaHang, double pSoLuong, double pSang, double pTrua,
            double pChieu, double pToi, string pCachUong, DataTable pDtLoHH, DataTable pDtChiTiet, string pMaKhoTuTruc,
            int pSTTThuoc, string pLieu_dung, bool pTheoSoLo, string madt)
        {
            objToaThuocAdapter.AddHangHoaTuTruc(pSuaHang, pStatus, pNgayLV, pSoHD, pMakh, pMaHangUpdate, pSoLuongUpDate,
                pMaHang, pSoLuong, pSang, pTrua, pChieu, pToi, pCachUong, pDtLoHH, pDtChiTiet, pMaKhoTuTruc, pSTTThuoc, pLieu_dung, pTheoSoLo, madt);
        }

        /// <summary>
        /// The bool result comes straight from the adapter. pLoaiXN is an int here, while
        /// resetTKdatatemp and reset_TamXuat take a pLoaiXN string.
        /// </summary>
        public bool CapNhatNhapXuat(string pKhoTuTruc, string pThang, string pNam, DataTable pChiTiet, int pLoaiXN)
        {
            return objToaThuocAdapter.CapNhatNhapXuat(pKhoTuTruc, pThang, pNam, pChiTiet, pLoaiXN);
        }

        public DataTable CheckTemp()
        {
            return objToaThuocAdapter.CheckTemp();
        }

        /// <summary>
        /// CheckTemp takes no arguments and returns a DataTable. FillTempChinh takes a date and a
        /// detail table and returns nothing, so whatever it produces stays inside the adapter or in
        /// pDtChiTiet.
        /// </summary>
        public void FillTempChinh(DateTime pNgayLV, DataTable pDtChiTiet)
        {
            objToaThuocAdapter.FillTempChinh(pNgayLV, pDtChiTiet);
        }

        /// <summary>
        /// CancelAddNew and CancelUpdate have identical parameter lists, so only the method name
        /// decides which adapter member runs.
        /// </summary>
        public void CancelAddNew(string pSoHD, DateTime pNgayLV, DataTable pData, int pToaTuTruc, string pMaKhoTuTruc, string pKhoCP, bool pTheoSoLo)
        {
            objToaThuocAdapter.CancelAddNew(pSoHD, pNgayLV, pData, pToaTuTruc, pMaKhoTuTruc, pKhoCP, pTheoSoLo);
        }

        public void CancelUpdate(string pSoHD, DateTime pNgayLV, DataTable pData, int pToaTuTruc, string pMaKhoTuTruc, string pKhoCP, bool pTheoSoLo)
        {
            objToaThuocAdapter.CancelUpdate(pSoHD, pNgayLV, pData, pToaTuTruc, pMaKhoTuTruc, pKhoCP, pTheoSoLo);
        }

        /// <summary>
        /// DeleteDetail and DeleteDetailTuTruc have identical signatures. pGiavat, pGiaxuat and
        /// pTonKho are object-typed and reach the adapter as given.
        /// </summary>
        public void DeleteDetail(DateTime pNgayLV, string pSoHD, string pMahh, object pGiavat, object pGiaxuat,
            string pHandung, string pVisa, string pSolo, double pSoLuong, object pTonKho, string pKhoCP, bool pTheoSoLo)
        {
            objToaThuocAdapter.DeleteDetail(pNgayLV, pSoHD, pMahh, pGiavat, pGiaxuat, pHandung, pVisa, pSolo, pSoLuong,
                pTonKho, pKhoCP, pTheoSoLo);
        }

        public void DeleteDetailTuTruc(DateTime pNgayLV, string pSoHD, string pMahh, object pGiavat, object pGiaxuat,
            string pHandung, string pVisa, string pSolo, double pSoLuong, object pTonKho, string pKhoCP, bool pTheoSoLo)
        {
            objToaThuocAdapter.DeleteDetailTuTruc(pNgayLV, pSoHD, pMahh, pGiavat, pGiaxuat, pHandung, pVisa, pSolo,
                pSoLuong, pTonKho, pKhoCP, pTheoSoLo);
        }

        /// <summary>
        /// Unlike CancelUpdate, this method takes no pToaTuTruc or pMaKhoTuTruc and forwards only
        /// five values.
        /// </summary>
        public void RevertCancelUpd(string pSoHD, DateTime pNgayLV, DataTable pData, string pKhoCP, bool pTheoSoLo)
        {
            objToaThuocAdapter.RevertCancelUpd(pSoHD, pNgayLV, pData, pKhoCP, pTheoSoLo);
        }

        #region Update
        /// <summary>
        /// The pSQL string is forwarded exactly as given; this layer neither builds nor inspects
        /// it.
        /// </summary>
        public object GetTen(string pSQL)
        {
            return objToaThuocAdapter.GetTen(pSQL);
        }

        /// <summary>
        /// Same order as Insert without the leading pSTT. Keep the two lists aligned when either
        /// one changes, because both are purely positional.
        /// </summary>
        public void Update(int pLoaiToa, string pIDDienBien, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, string pMaBN, string pMakh, string pMaDT,
            string pMaThe, string pMaNV, int pNoiTru, string pMaICD, string pKQCDoan,
            string pMaICDP, string pKQCDoanP, object pThanhTien, object pThanhTienVat, int pNgayUong, string pGhiChu, string pTuTruc, int pToaTuTruc, DataTable pDtChiTiet, string pKhoCP,
            string pKhoCPCha, string pSoCTNB, DateTime pNgayTH, string pKyHieu, DateTime pGioLap, int pTraVeDieuTri, int pToaXuatVien,
            int pToaCon, string pMaCon, object pThanhTienBHYT, string pThanhToan, string pTenkhbl, string pCheDoAn, string pSinhHoat, int pBoAn,
            int pBenhNang, int pTreSot, int pThoBatThuong, int pPhanCoMau, int pTreKhat, string pMaPhong, string pMaCLS,
            string pIDChiDinh, object pNgayTK, string pmadonthuoc, int pLoaiToaTT, bool pTheoSoLo, string pMayhct, string pTenyhct)
        {
            objToaThuocAdapter.Update(pLoaiToa, pIDDienBien, pSoHD, pNgayHD, pNgayLap, pMaBN, pMakh, pMaDT,
                pMaThe, pMaNV, pNoiTru, pMaICD, pKQCDoan,
                pMaICDP, pKQCDoanP, pThanhTien, pThanhTienVat, pNgayUong, pGhiChu, pTuTruc, pToaTuTruc, pDtChiTiet, pKhoCP, pKhoCPCha, pSoCTNB, pNgayTH, pKyHieu, pGioLap, pTraVeDieuTri, pToaXuatVien,
                pToaCon, pMaCon, pThanhTienBHYT, pThanhToan, pTenkhbl, pCheDoAn, pSinhHoat, pBoAn,
                pBenhNang, pTreSot, pThoBatThuong, pPhanCoMau, pTreKhat, pMaPhong, pMaCLS,
                pIDChiDinh, pNgayTK, pmadonthuoc, pLoaiToaTT, pTheoSoLo, pMayhct, pTenyhct);
        }


        /// <summary>
        /// The two UpdateDaIn overloads are (string,DateTime) and (string,string,DateTime).
        /// UpdateSoLanIn shares the second list, so which counter-style update happens depends only
        /// on the name called.
        /// </summary>
        public void UpdateDaIn(string pSoHD, DateTime pNgayLap)
        {
            objToaThuocAdapter.UpdateDaIn(pSoHD, pNgayLap);
        }

        public void UpdateDaIn(string pMaKH, string pSoHD, DateTime pNgayLap)
        {
            objToaThuocAdapter.UpdateDaIn(pMaKH, pSoHD, pNgayLap);
        }

        public void UpdateSoLanIn(string pMaKH, string pSoHD, DateTime pNgayLap)
        {
            objToaThuocAdapter.UpdateSoLanIn(pMaKH, pSoHD, pNgayLap);
        }
        #endregion Update

        public object GetChuKy(string pManv)
        {
            return objToaThuocAdapter.GetChuKy(pManv);
        }

        public DataTable GetDSKhoDacBiet(string pMaDT, int pNoiTru)
        {
            return objToaThuocAdapter.GetDSKhoDacBiet(pMaDT, pNoiTru);
        }

        /// <summary>
        /// pImageNone is a System.Drawing.Image, which is the reason this file imports
        /// System.Drawing.
        /// </summary>
        public DataTable GetTableChuKy(string pMaNV, string pInChyKy, Image pImageNone)
        {
            return objToaThuocAdapter.GetTableChuKy(pMaNV, pInChyKy, pImageNone);
        }

        public object GetPTThu(string pMaCC, string pMaQL, int pTheMoi)
        {
            return objToaThuocAdapter.GetPTThu(pMaCC, pMaQL, pTheMoi);
        }

        public object GetPTThuTuyen(string pLoai)
        {
            return objToaThuocAdapter.GetPTThuTuyen(pLoai);
        }

        public DataTable GetHangHoaKemTheo(string pMaHH)
        {
            return objToaThuocAdapter.GetHangHoaKemTheo(pMaHH);
        }

        public string KiemTraToaMau(int pTuTruc, string pKhoCP, DataTable pData)
        {
            return objToaThuocAdapter.KiemTraToaMau(pTuTruc, pKhoCP, pData);
        }

        public DataTable reLayLaiToa(int pTuTruc, string pKhoCP, DataTable pData)
        {
           return objToaThuocAdapter.reLayLaiToa(pTuTruc, pKhoCP, pData);
        }

        /// <summary>
        /// This method and reToaTuTruc both take (int,string,string,DataTable); the first returns a
        /// string and the second a DataTable.
        /// </summary>
        public string KiemTraTonKhoTuTruc(int pTuTruc, string pMaTuTruc, string pKhoCP, DataTable pData)
        {
            return objToaThuocAdapter.KiemTraTonKhoTuTruc(pTuTruc, pMaTuTruc, pKhoCP, pData);
        }

        public DataTable reToaTuTruc(int pTuTruc, string pMaTuTruc, string pKhoCP, DataTable pData)
        {
           return objToaThuocAdapter.reToaTuTruc(pTuTruc, pMaTuTruc, pKhoCP, pData);
        }

        public DataTable VatTuKemTheo(string pDieuKien)
        {
            return objToaThuocAdapter.VatTuKemTheo(pDieuKien);
        }

        /// <summary>
        /// pDieuKien is a double here, while VatTuKemTheo takes a string under the same parameter
        /// name.
        /// </summary>
        public DataTable GetToaMau(double pDieuKien)
        {
            return objToaThuocAdapter.GetToaMau(pDieuKien);
        }

        /// <summary>
        /// The public name differs from the adapter's UpdateSoNgayUongYHCT, so searching for the
        /// adapter name will not find callers of this method.
        /// </summary>
        public void UpdSoNgayUongYHCT(string pMaBN, string pMaThe, DateTime pNgayLap, int pSoNgay)
        {
            objToaThuocAdapter.UpdateSoNgayUongYHCT(pMaBN, pMaThe, pNgayLap, pSoNgay);
        }

        public void UpdateChinhToa(string pMaBN, string pMaBA, string pSoHD, int pGiaTri)
        {
            objToaThuocAdapter.UpdateChinhToa(pMaBN, pMaBA, pSoHD, pGiaTri);
        }

        public bool KiemDoiTuongBaoHiem(string pMaDT)
        {
            return objToaThuocAdapter.KiemDoiTuongBaoHiem(pMaDT);
        }

        /// <summary>
        /// KiemTraToaXuatVien and KiemTraToaXuatVienNT share the list (string,string,int) and reach
        /// different adapter members.
        /// </summary>
        public bool KiemTraToaXuatVien(string pMaBN, string pMaBA, int pNoiTru)
        {
            return objToaThuocAdapter.KiemTraToaXuatVien(pMaBN, pMaBA, pNoiTru);
        }

        public bool KiemTraToaXuatVienNT(string pMaBN, string pMaBA, int pNoiTru)
        {
            return objToaThuocAdapter.KiemTraToaXuatVienNT(pMaBN, pMaBA, pNoiTru);
        }

        public int GetNhanPhieuXV(string pMaBN, string pMaBA)
        {
            return objToaThuocAdapter.GetNhanPhieuXV(pMaBN, pMaBA);
        }

        public int VTKemTheo(string pMaCLS)
        {
            return objToaThuocAdapter.VTKemTheo(pMaCLS);
        }

        /// <summary>
        /// nkho is the only int among four arguments and is forwarded last.
        /// </summary>
        public DataTable GetKhoCP(string pDongY, string pMaDT, string pMATT_NT, int nkho)
        {
            return objToaThuocAdapter.GetKhoCP(pDongY, pMaDT, pMATT_NT, nkho);
        }

        public void SyncCT_HD(string pSoHD)
        {
            objToaThuocAdapter.SyncCT_HD(pSoHD);
        }

        public double GetTienDM(string pMaCLS)
        {
            return objToaThuocAdapter.GetTienDM(pMaCLS);
        }

        public double GetTienChiDinh(string pIDChiDinh)
        {
            return objToaThuocAdapter.GetTienChiDinh(pIDChiDinh);
        }

        /// <summary>
        /// Forwards to PgCheckColumn under a different public name, keeping the order schema,
        /// table, column.
        /// </summary>
        public bool CheckColumnsNameExits(string pSchemas, string pTableName, string pColumnName)
        {
            return objToaThuocAdapter.PgCheckColumn(pSchemas, pTableName, pColumnName);
        }
        
        public DataTable dtDoiTuong(int ploai)
        {
            return objToaThuocAdapter.dtDoiTuong(ploai);
        }

        public Hashtable getDoituong(string madt, int bhyt)
        {
            return objToaThuocAdapter.getDoituong(madt, bhyt);
        }

        public string getMatoathuoc(string pNamKT, string pMaBV, string pLoaiToa)
        {
            return objToaThuocAdapter.getMatoathuoc(pNamKT, pMaBV, pLoaiToa);
        }

        public void updateQTDIEU(string mabn, string maba, string makb, string pIDDienBien, string pMaICDP, object pKQCDOANP)
        {
            objToaThuocAdapter.updateQTDIEU(mabn, maba, makb, pIDDienBien, pMaICDP, pKQCDOANP);
        }

        /// <summary>
        /// The quantities here are decimals, while the AddHangHoa methods use doubles. C# has no
        /// implicit conversion from double to decimal, so a caller holding doubles must cast, for
        /// example (decimal)0.5. ngayuong is object and passes through untyped.
        /// </summary>
        public string string_lieu_dung(object ngayuong, decimal sang, decimal trua, decimal chieu, decimal toi, string dvt, decimal soluong)
        {
            return objToaThuocAdapter.string_lieu_dung(ngayuong, sang, trua, chieu, toi, dvt, soluong);
        }

        /// <summary>
        /// resetTKdatatemp and reset_TamXuat share the types
        /// (string,string,string,string,int,string), but the second argument is pMaKhoTuTruc here
        /// and pTenmaywin in reset_TamXuat.
        /// </summary>
        public void resetTKdatatemp(string pTenmay, string pMaKhoTuTruc, string pThangKT, string pNamKT, int pDaCanKho, string pLoaiXN)
        {
            objToaThuocAdapter.resetTKdatatemp(pTenmay, pMaKhoTuTruc, pThangKT, pNamKT, pDaCanKho, pLoaiXN);
        }

        public void reset_TamXuat(string pTenmay, string pTenmaywin, string pThangKT, string pNamKT, int pDaCanKho, string pLoaiXN)
        {
            objToaThuocAdapter.reset_TamXuat(pTenmay, pTenmaywin, pThangKT, pNamKT, pDaCanKho, pLoaiXN);
        }

        /// <summary>
        /// da_can_kho is an int here, matching the pDaCanKho int taken by the two reset methods
        /// above.
        /// </summary>
        public DataTable get_tkdatatemp(string pSoHD, string pTenMayWin, int da_can_kho)
        {
            return objToaThuocAdapter.get_tkdatatemp(pSoHD, pTenMayWin, da_can_kho);
        }

        public DataTable GetToaThuocEMR(string pSoHD)
        {
            return objToaThuocAdapter.GetToaThuocEMR(pSoHD);
        }
    }
}
