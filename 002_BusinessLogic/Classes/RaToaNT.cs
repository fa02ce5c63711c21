/*
 * Wraps a single AdapterRatoaNT that the constructor builds from all nine of its arguments. Every
 * public method passes its arguments straight to the matching adapter method and returns the
 * result unchanged, with no checks, caching or changes here. The one exception is getTenDT, which
 * turns the result into a string. The constructor also keeps the month and year in fields, so
 * CheckKhoaNgay can test a day against that period without the caller passing it again.
 */
using DataAccess;
using DataAccess.Adapter;
using System.Data;
using System.Collections;

namespace BusinessLogic.Classes
{
    public class RaToaNT
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so every call on this instance
        /// reaches the same adapter with the same construction-time settings.
        /// </summary>
        private AdapterRatoaNT objAdapterRatoaNT;
        /// <summary>
        /// Read only by CheckKhoaNgay, so a day checked there is always judged within the period
        /// the instance was built for.
        /// </summary>
        string sThang = "";
        string sNam = "";
        string strmakhocpc = ""; string strmadvcp = ""; string strtaikhoan = "";

        public RaToaNT(string pthangkt, string pnamkt, string pmakhoa, string ptenmay,string ploaixn,string pmakhocp ,string pmakhocpc ,string pmadvcp ,string ptaikhoan)
        {
            // The adapter receives these arguments by position, and they are all strings, so
            // swapping two here would still compile but hand values to the wrong parameters.
            objAdapterRatoaNT = new AdapterRatoaNT(pthangkt, pnamkt, pmakhoa, ptenmay, ploaixn, pmakhocp,  pmakhocpc,  pmadvcp,  ptaikhoan);
            sThang = pthangkt;
            sNam = pnamkt;
            strmadvcp = pmakhocp;  strmakhocpc = pmakhocpc; strmadvcp = pmadvcp; strtaikhoan = ptaikhoan;

        }

        /// <summary>
        /// Ten doi tac
        /// </summary>
        public string getTenDT(string sql)
        {
            // Unlike getTen, this calls ToString on the adapter result. A null result therefore
            // throws NullReferenceException instead of returning null, and a non-string result,
            // such as a number 5, comes back as the text "5".
            return this.objAdapterRatoaNT.GetTen(sql).ToString();
        }

        /// <summary>
        /// Tao moi so HD
        /// </summary>
        public object GenerateSoHD(string pthangkt, string pnamkt, string ptenmay, string ploaixn)
        {
            // These four values come from this call, not from the month and year stored at
            // construction, so the period used here may differ from the instance's own.
            return this.objAdapterRatoaNT.GenerateSoHD(pthangkt, pnamkt, ptenmay, ploaixn);
        }

        /// <summary>
        /// Ten kho chan doan ngoai tru
        /// </summary>
        public Hashtable getKhoCP(string pmadt)
        {
            return this.objAdapterRatoaNT.getKhoCP(pmadt);
        }

        /// <summary>
        /// Load danh sach mat hang (neu HangHoa doc lap voi LoHang
        /// </summary>
        public DataTable GetCacLoHangHoa(string pThang, string pNam, string pMaHH, string pKhoCP)
        {
            return this.objAdapterRatoaNT.GetCacLoHangHoa(pThang, pNam, pMaHH, pKhoCP);
        }

        public double GetHangHoaTonCuoi(string pThang, string pNam, string pMaHH, string pKhoCP)
        {
            return this.objAdapterRatoaNT.GetHangHoaTonCuoi(pThang, pNam, pMaHH, pKhoCP);
        }

        public Hashtable GetHangHoa(string pHangHoa)
        {
            return this.objAdapterRatoaNT.GetHangHoa(pHangHoa);
        }

        /// <summary>
        /// Returns the adapter's object as is, without the string conversion that getTenDT applies;
        /// callers must handle null and cast it themselves.
        /// </summary>
        public object getTen(string psql)
        {
            return this.objAdapterRatoaNT.GetTen(psql);
        }

        public string KiemTraTuongTacThuoc(DataTable pTable, string pMaHH)
        {
            return this.objAdapterRatoaNT.KiemTraTuongTacThuoc(pTable,pMaHH);
        }
        /// <summary>
        ///lay chung tu noi tru, ngoai tru(Theo ma benh nhan)
        /// </summary>
        public DataTable getChungTu(string pMaBN, string pMaBA, int pNoiTru)
        {
            return this.objAdapterRatoaNT.getChungTu(pMaBN, pMaBA, pNoiTru);
        }

        /// <summary>
        /// lay chung tu chi tiet noi tru, ngoai tru( theo so HD, ma benh nhan)
        /// </summary>
        public DataTable getChungTuDetails(string pSoHD, string pMaBN, string pMaBA, int pNoiTru)
        {
            // Forwards to the adapter's getChungTuDetail in the same argument order; pNoiTru is
            // the same int that getChungTu takes.
            return this.objAdapterRatoaNT.getChungTuDetail(pSoHD, pMaBN, pMaBA, pNoiTru);
        }

        /// <summary>
        /// Thuoc(theo so HD)
        /// </summary>
        public DataTable getThuoc(string pSoHD)
        {
            return this.objAdapterRatoaNT.getThuoc(pSoHD);
        }
        public void AddHangHoaSoNgayUong(bool pSuaHang, string pStatus, System.DateTime pNgayLV, string pSoHD, string pMakh,
                                        string pMaHangUpdate, double pSoLuongUpDate,
                                        string pMaHang, double pSoLuong, string pCachUong, DataTable pDtLoHH, DataTable pDtChiTiet,
                                        string pKhoCP, int pSTTThuoc)
        {
            // DataTable is a reference type, so any rows the adapter adds to or changes in pDtLoHH
            // or pDtChiTiet are visible to the caller after this returns.
            objAdapterRatoaNT.AddHangHoaSoNgayUong(pSuaHang, pStatus, pNgayLV, pSoHD, pMakh, 
                                                    pMaHangUpdate, pSoLuongUpDate,
                                                    pMaHang, pSoLuong, pCachUong,  pDtLoHH, pDtChiTiet,
                                                    pKhoCP, pSTTThuoc);
        }
        /// <summary>
        /// Kiem tra ngay khóa
        /// </summary>
        public virtual bool CheckKhoaNgay(int pNgay)
        {
            // Virtual, so a subclass can replace the check. The base version supplies the stored
            // sThang and sNam: on an instance built with month "3", a call with pNgay 15 is
            // checked against that month and year.
            return this.objAdapterRatoaNT.CheckKhoaNgay(pNgay, this.sThang, this.sNam);
        }

        /// <summary>
        /// Lay ngay hien tai server
        /// </summary>
        public object GetNgayHienTaiServer()
        {
            return this.objAdapterRatoaNT.GetNgayHienTaiServer();
        }

        public void Insert(string pSTT, int pLoaiToa, string pIDDienBien, string pSoHD, System.DateTime pNgayHD, System.DateTime pNgayLap, string pMaBN, string pMakh,
                           string pMaDT, string pMaThe, string pMaNV, int pNoiTru, string pMaICD, string pKQCDoan, string pMaICDP, string pKQCDoanP, object pThanhTien,
                           object pThanhTienVat, int pNgayUong, string pGhiChu, string pTuTruc, int pToaTuTruc, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha,
                           string pSoCTNB, System.DateTime pNgayTH, string pKyHieu, System.DateTime pGioLap, int pTraVeDieuTri, int pToaXuatVien, int pToaCon, string pMaCon,
                           object pThanhTienBHYT, string pThanhToan, string pTenkhbl, string pCheDoAn, string pSinhHoat, int pBoAn, int pBenhNang, int pTreSot,
                           int pThoBatThuong, int pPhanCoMau, int pTreKhat, string pMaPhong,string pMaCLS,string pIDChiDinh,object pNgayTK)
         {
             // Arguments go to the adapter strictly by position, and many neighbours share a type
             // (string, int, DateTime, object), so a reordering on either side compiles yet passes
             // values into the wrong parameters.
             this.objAdapterRatoaNT.Insert(pSTT, pLoaiToa, pIDDienBien, pSoHD, pNgayHD, pNgayLap, pMaBN, pMakh, pMaDT, pMaThe, pMaNV, pNoiTru, pMaICD, pKQCDoan, pMaICDP, pKQCDoanP, pThanhTien, pThanhTienVat, pNgayUong, pGhiChu, pTuTruc, pToaTuTruc, pDtChiTiet, pKhoCP, pKhoCPCha, pSoCTNB, pNgayTH, pKyHieu, pGioLap,pTraVeDieuTri,pToaXuatVien,pToaCon,pMaCon, pThanhTienBHYT, pThanhToan, pTenkhbl, pCheDoAn, pSinhHoat, pBoAn, pBenhNang, pTreSot, pThoBatThuong, pPhanCoMau, pTreKhat,  pMaPhong,  pMaCLS,  pIDChiDinh,  pNgayTK);
         }

        public void Update(int pLoaiToa, string pIDDienBien, string pSoHD, System.DateTime pNgayHD, System.DateTime pNgayLap, string pMaBN, string pMakh,
                       string pMaDT, string pMaThe, string pMaNV, int pNoiTru, string pMaICD, string pKQCDoan, string pMaICDP, string pKQCDoanP, object pThanhTien,
                       object pThanhTienVat, int pNgayUong, string pGhiChu, string pTuTruc, int pToaTuTruc, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha,
                       string pSoCTNB, System.DateTime pNgayTH, string pKyHieu, System.DateTime pGioLap, int pTraVeDieuTri, int pToaXuatVien, int pToaCon, string pMaCon,
                       object pThanhTienBHYT, string pThanhToan, string pTenkhbl, string pCheDoAn, string pSinhHoat, int pBoAn, int pBenhNang, int pTreSot,
                       int pThoBatThuong, int pPhanCoMau, int pTreKhat, string pMaPhong, string pMaCLS, string pIDChiDinh, object pNgayTK)
        {
            // Same list as Insert without the leading pSTT and in the same order, so both need the
            // same change whenever a parameter is added or moved.
            this.objAdapterRatoaNT.Update(pLoaiToa, pIDDienBien, pSoHD, pNgayHD, pNgayLap, pMaBN, pMakh, pMaDT, pMaThe, pMaNV, pNoiTru, pMaICD, pKQCDoan, pMaICDP, pKQCDoanP, pThanhTien, pThanhTienVat, pNgayUong, pGhiChu, pTuTruc, pToaTuTruc, pDtChiTiet, pKhoCP, pKhoCPCha, pSoCTNB, pNgayTH, pKyHieu, pGioLap, pTraVeDieuTri, pToaXuatVien, pToaCon, pMaCon, pThanhTienBHYT, pThanhToan, pTenkhbl, pCheDoAn, pSinhHoat, pBoAn, pBenhNang, pTreSot, pThoBatThuong, pPhanCoMau, pTreKhat, pMaPhong, pMaCLS, pIDChiDinh, pNgayTK);
        }

        public DataTable GetTableTonKho(string pKhoCP, string pMaHang)
        {
            return this.objAdapterRatoaNT.GetTableTonKho( pKhoCP,  pMaHang);
        }

        public void UpdateChinhToa(string pMaBN, string pMaBA, string pSoHD, int pGiaTri)
        {
            // pGiaTri is forwarded with no range check here, so whatever the adapter accepts is
            // what this method allows.
            this.objAdapterRatoaNT.UpdateChinhToa(pMaBN,  pMaBA,  pSoHD,  pGiaTri);
        }
    }
}
