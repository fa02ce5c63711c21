/*
 * Forwards every call to one DuTruThuocAdapter built from the six constructor values and returns
 * its results unchanged, adding no checks. Insert, Update, Delete and AddHangHoa carry detail rows
 * as the DataTable pDtChiTiet, so the caller fills that table before calling. Several methods
 * order shared parameters differently. Positional calls need care, because most neighbouring
 * parameters are strings and a swap still compiles.
 */
namespace BusinessLogic.Classes
{
    using DataAccess;
    using DataAccess.Adapter;
    using System;
    using System.Collections;
    using System.Data;

    public class DuTru
    {
        /// <summary>
        /// Assigned only in the constructor, so through this class the six context values stay
        /// fixed for the object's life.
        /// </summary>
        private DuTruThuocAdapter objDuTruThuocAdapter;

        public DuTru(string pThang, string pNam, string pMaKhoa, string pMaPhong, string pTaiKhoan, string pTenMay)
        {
            this.objDuTruThuocAdapter = new DuTruThuocAdapter(pThang, pNam, pMaKhoa, pMaPhong, pTaiKhoan, pTenMay);
        }

        public Hashtable GetHangHoa(string pHangHoa, string pDieuKien)
        {
            return this.objDuTruThuocAdapter.GetHangHoa(pHangHoa, pDieuKien);
        }

        /// <summary>
        /// Returns the adapter's double directly, with no rounding or defaulting here.
        /// </summary>
        public double GetHangHoaTonCuoi(string pThangkt, string pNamkt, string pMaHH, string pKhoCP)
        {
            return this.objDuTruThuocAdapter.GetHangHoaTonCuoi(pThangkt, pNamkt, pMaHH, pKhoCP);
        }

        public bool KiemTraDaCoDuTru(string pMaDV, string pLoaidt, int pNoiTru, DateTime pNgayLap)
        {
            // Insert does not call this check, so a caller that wants it must run it first.
            return this.objDuTruThuocAdapter.KiemTraDaCoDuTru(pMaDV, pLoaidt, pNoiTru, pNgayLap);
        }

        public DataTable GetDsDuTru(string pMaDV, string pMaTuTruc, int pNoiTru, string pLoaidt)
        {
            return this.objDuTruThuocAdapter.GetDsDuTru(pMaDV, pMaTuTruc, pNoiTru, pLoaidt);
        }

        public DataTable GetChungTuDetail(string pSoHD, string pMaDV, int pNoiTru, string pLoaidt)
        {
            return this.objDuTruThuocAdapter.GetChungTuDetail(pSoHD, pMaDV, pNoiTru, pLoaidt);
        }

        public void AddHangHoa(bool pSuaHang, string pStatus, string pLoaiDT, DateTime pNgayLV, string pSoHD, string pMaHangUpdate, double pSoLuongUpDate, string pMaHang, string pTenHH, string pDVT, string pKho, string pTenKho, double pSoLuong, string pSoHDC, string pMaKHC, string pTuTrucC, DataTable pDtChiTiet, string pKhoCP)
        {
            // Eighteen arguments forwarded in order. pMaHangUpdate/pSoLuongUpDate and
            // pMaHang/pSoLuong are separate pairs, and pSuaHang is the only bool.
            this.objDuTruThuocAdapter.AddHangHoa(pSuaHang, pStatus, pLoaiDT, pNgayLV, pSoHD, pMaHangUpdate, pSoLuongUpDate, pMaHang, pTenHH, pDVT, pKho, pTenKho, pSoLuong, pSoHDC, pMaKHC, pTuTrucC, pDtChiTiet, pKhoCP);
        }


        public object GenerateSoHD(string pLoaidt)
        {
            // Returned as object, so callers convert it themselves.
            return this.objDuTruThuocAdapter.GenerateSoHD(pLoaidt);
        }

        public void Delete(string pLoaidt, string pMaTuTruc, string pMaDV, string pSoHD, DateTime pNgayLap, string pTenMay, DataTable pDtChiTiet)
        {
            this.objDuTruThuocAdapter.Delete(pLoaidt, pMaTuTruc, pMaDV, pSoHD, pNgayLap, pTenMay, pDtChiTiet);
        }

        //Delete
        public void DeleteDutru(DataTable pTable)
        {
            // Sends only pTable, to the adapter's one-argument UpdateDuTru overload rather than
            // the four-argument one used by UpdateDuTru below.
            this.objDuTruThuocAdapter.UpdateDuTru(pTable);
        }

        public void Insert(string pSTT, string pMaDV, string pSoHD, DateTime pNgayLap, DateTime pTuNgay, DateTime pDenNgay, string pLoaiDT, int pNoiTru, string pGhiChu, string pKhoCP, string pKhoQL, DataTable pDtChiTiet)
        {
            // Order here is pNoiTru, pGhiChu, pKhoCP, pKhoQL, pDtChiTiet, while Update uses
            // pGhiChu, pNoiTru, pDtChiTiet, pKhoCP, pKhoQL. The two calls cannot share an argument
            // list.
            this.objDuTruThuocAdapter.Insert(pSTT, pMaDV, pSoHD, pNgayLap, pTuNgay, pDenNgay, pLoaiDT, pNoiTru, pGhiChu, pKhoCP, pKhoQL, pDtChiTiet);
        }

        public void Update(string pLoaidt, string pMaDV, string pSoHD, DateTime pNgayLap, DateTime pTuNgay, DateTime pDenNgay, string pGhiChu, int pNoiTru, DataTable pDtChiTiet, string pKhoCP, string pKhoQL)
        {
            // Starts with pLoaidt and has no pSTT, unlike Insert.
            this.objDuTruThuocAdapter.Update(pLoaidt, pMaDV, pSoHD, pNgayLap, pTuNgay, pDenNgay, pGhiChu, pNoiTru, pDtChiTiet, pKhoCP, pKhoQL);
        }

        public object GetTen(string pSQL)
        {
            return this.objDuTruThuocAdapter.GetTen(pSQL);
        }

        public void UpdateDaIn(string pSoHD, string pLoaidt, DateTime pNgayLap)
        {
            this.objDuTruThuocAdapter.UpdateDaIn(pSoHD, pLoaidt, pNgayLap);
        }

        public DataTable GetBaoCaoDuTru(int pTuNgay, int pDenNgay, string pLoaidt, string pMaTuTruc)
        {
            // Day bounds are ints here but doubles in GetTongHopXuat, so callers convert
            // differently for the two reports.
            return this.objDuTruThuocAdapter.GetBaoCaoDuTru(pTuNgay, pDenNgay, pLoaidt, pMaTuTruc);
        }

        public DataTable GetTongHopXuat(double pTuNgay, double pDenNgay, string pTuTruc, string pMaKho, string pNoiTru, string pKhoCP, int pNKho, string pLoaiXN, string pThangKT, string pNamKT)
        {
            // pNoiTru is a string here, though it is an int in Insert, Update and the other
            // methods of this class.
            return this.objDuTruThuocAdapter.GetTongHopXuat(pTuNgay, pDenNgay, pTuTruc, pMaKho, pNoiTru, pKhoCP, pNKho, pLoaiXN, pThangKT, pNamKT);
           
        }

        public DataTable GetPhieuDuTru()
        {
            
                return this.objDuTruThuocAdapter.GetPhieuDuTru();
        }

        public void UpdateDuTru(string pTuTruc, string pSoHD, DataTable pTable, string pTenMay)
        {
            // UpdateDuTru and ResetDangDuTru take the same four arguments in the same order, with
            // pTenMay last.
            this.objDuTruThuocAdapter.UpdateDuTru(pTuTruc, pSoHD, pTable, pTenMay);
        }

        public void ResetDangDuTru(string pTuTruc, string pSoHD, DataTable pTable, string pTenMay)
        {
            this.objDuTruThuocAdapter.ResetDangDuTru(pTuTruc, pSoHD, pTable, pTenMay);
        }


        public void ResetDangDuTruLoi(string pTenMay, string pTuTruc, string pthangkt, string pnamkt)
        {
            // pTenMay comes first here, unlike ResetDangDuTru. All four are strings, so a call
            // copied from ResetDangDuTru still compiles with the values shifted.
            this.objDuTruThuocAdapter.ResetDangDuTruLoi(pTenMay, pTuTruc, pthangkt, pnamkt);
        }


		public void DeleteDuTruOne(string pTuTruc, string pSoHD, string mahh, string pTenMay)
		{
			// Same keys as UpdateDuTru plus mahh in third place, with pTenMay still last.
			this.objDuTruThuocAdapter.DeleteDuTruOne(pTuTruc, pSoHD, mahh, pTenMay);
		}

		public void MoKhoaPhieuDuTru(string pMaDV, string pSoHD, string pLoaiDT, int pDuyet)
        {
            // pDuyet is an int passed as is, and its allowed values are set in the adapter.
            this.objDuTruThuocAdapter.MoKhoaPhieuDuTru(pMaDV, pSoHD, pLoaiDT, pDuyet);
        }

        public bool KTPhieuDuTruDaTH(string pSoHD, string pThangKT, string pNamKT, string pLoaiDT)
        {
            return this.objDuTruThuocAdapter.KTPhieuDuTruDaTH(pSoHD, pThangKT, pNamKT, pLoaiDT);
        }

        //UPDATE trạng thái chỉnh tóa khi thì hành phiếu dự trù
        public void UpDateTTChinhToaDuTru(string pSoHD, int pTrangThai)
        {
			// Only pSoHD accompanies pTrangThai, with no pLoaiDT or period values.
			this.objDuTruThuocAdapter.UpDateTTChinhToaDuTru(pSoHD, pTrangThai);
        }


        /// <summary>
        /// lay kho quan ly
        /// </summary>
		public DataTable GetDMKhoQL()
		{
            return this.objDuTruThuocAdapter.GetDMKhoQL();
		}

		public Hashtable getHashKhoCP(string pkhocp)
		{
            // getHashKhoCP and GetKhoCP both return a Hashtable but are looked up by different
            // values: pkhocp here, pMatutruc below.
            return this.objDuTruThuocAdapter.getHashKhoCP(pkhocp);
		}

		public DataTable GetKhoQL(string mabvbh, string pkhole)
		{
           return this.objDuTruThuocAdapter.GetKhoQL(mabvbh, pkhole);
		}
		public Hashtable GetKhoCP(string pMatutruc)
		{
            return this.objDuTruThuocAdapter.GetKhoCP(pMatutruc);
		}

    }
}
