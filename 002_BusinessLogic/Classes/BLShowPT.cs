/*
 * Groups queries and writes for the PT, SS, CC, SP, fix and TuongTrinhPT sections, and each one
 * hands off in a single call to one AdapterShowPT. The class adds no checks, conversion or
 * caching: arguments reach the adapter in the order received, and results come back unchanged. The
 * adapter is created with the object and shared by every call, so any state it keeps lasts across
 * calls on the same BLShowPT. Void methods give the caller no success signal. Nothing here
 * catches, so adapter exceptions reach the caller.
 */
using System;
using System.Collections;
using DataAccess.Adapter;
using System.Data;

namespace BusinessLogic.Classes
{
	/// <summary>
	/// Summary description for BLShowPT.
	/// </summary>
	public class BLShowPT
	{
		#region Khia bao objects:

        /// <summary>
        /// Initialised with the field, before the empty constructor body runs, so every method can
        /// use it without setup.
        /// </summary>
        private AdapterShowPT objAdapterShowPT = new AdapterShowPT();

		#endregion

		#region Ham khoi tao

		public BLShowPT()
		{
		}

		#endregion

        /// <summary>
        /// Lay form hien thi (PT)
        /// </summary>
        public DataTable GetDataFormPT(string pMaKhoa)
        {
            // pMaKhoa is forwarded as given; an empty or null value reaches the adapter unchecked.
            return objAdapterShowPT.GetDataFormPT(pMaKhoa);
        }

		#region Khoi tao cac ham public

		#region Phẩu thuật

        /// <summary>
        /// Lấy danh sách
        /// </summary>
        public DataTable GetShowPT_DS(string pNgayPT, string pMaKhoa)
        {
            // Both filters are strings, so nothing here parses or checks the format of pNgayPT;
            // whatever the caller passes is what the adapter receives.
            return objAdapterShowPT.GetShowPT_DS(pNgayPT, pMaKhoa);
        }

        /// <summary>
        /// Kiểm tra phẩu thuật
        /// </summary>
        public bool KiemTra_PhauThuat(string pMaBN, string pMaBA, int pLoai)
        {
            // The boolean comes straight from the adapter, and pLoai is passed without any range
            // check.
            return objAdapterShowPT.KiemTra_PhauThuat(pMaBN, pMaBA, pLoai);
        }

        /// <summary>
        /// Lấy giá trị trong MONITOR
        /// </summary>
        public DataTable LoadHienThi()
        {
            return objAdapterShowPT.LoadHienThi();
        }

        /// <summary>
        /// Lay ds gioi tinh
        /// </summary>
        public DataTable LoadGioiTinh()
        {
            return objAdapterShowPT.LoadGioiTinh();
        }

        /// <summary>
        /// Lay ten Bac si
        /// </summary>
        public ArrayList GetTenBS(string pMaBS)
        {
            // Forwards to the adapter method GetTenBacSi; the ArrayList contents are whatever that
            // method returns.
            return objAdapterShowPT.GetTenBacSi(pMaBS);
        }

        public Hashtable getDonvi(string pmadv)
        {
            return objAdapterShowPT.getDonvi(pmadv);
        }

        /// <summary>
        /// Them thong tin phau thuat
        /// </summary>
        public void InsertPhauThuat(string pMaBN, string pMaBA, string pMaBs, string pChanDoan, object pNgayPT, object pNgayKT, string pTinhTrang, string pChuyenKhoa, int pHienThi, int pLoai, string pMaDV)
        {
            // pNgayPT and pNgayKT are typed object, so any value, including DBNull.Value, is
            // accepted and forwarded without conversion.
            objAdapterShowPT.InsertPhauThuat(pMaBN, pMaBA, pMaBs, pChanDoan, pNgayPT, pNgayKT, pTinhTrang, pChuyenKhoa, pHienThi, pLoai, pMaDV);
        }

        /// <summary>
        /// Cap nhat phau thuat
        /// </summary>
        public void UpdatePhauThuat(string pMaBN, string pMaBA, string pMaBs, string pChanDoan, object pNgayPT, int pHienThi, int pLoai)
        {
            // Unlike the insert, this call sends no end time, status, specialty or unit code, only
            // the fields in its own signature.
            objAdapterShowPT.UpdatePhauThuat(pMaBN, pMaBA, pMaBs,pChanDoan, pNgayPT, pHienThi, pLoai);
        }

        /// <summary>
        /// CLS_BENHAN. Cap nhat thong tin cho nha phau thau, can dua
        /// </summary>
        public void updateThongTin(string pMaBN, string pMaBA, DateTime pNgaydkchuyen, string pMakhoaden, string pTinhtrangbn, bool pCheck)
        {
            // pCheck and the DateTime are forwarded as they are; no default or validation is
            // applied here.
            objAdapterShowPT.updateThongTin(pMaBN, pMaBA, pNgaydkchuyen, pMakhoaden, pTinhtrangbn, pCheck);
        }

        /// <summary>
        /// Cap nhat tin nhan
        /// </summary>
        public void updateThongBao(string pMaBN, string pMaBA,string pMagiuong, string pTinhtrangbn, string pThongbao)
        {
            objAdapterShowPT.updateThongBao(pMaBN, pMaBA, pMagiuong,pTinhtrangbn, pThongbao);
        }

        /// <summary>
        /// Ket thuc phau thuat
        /// </summary>
        public void KTPhauThuat(string pMaBN, string pMaBA, string pMaBS, string pChanDoan, object pNgayPT, object pNgayKT, string pTinhTrang, string pChuyenKhoa, int pHienThi)
        {
            // Takes the same fields as InsertPhauThuat except pLoai and pMaDV.
            objAdapterShowPT.KTPhauThuat(pMaBN, pMaBA, pMaBS, pChanDoan, pNgayPT, pNgayKT, pTinhTrang, pChuyenKhoa, pHienThi);
        }
		
		#endregion

		#region sanh Sản

		/// <summary>
		/// Lấy dữ liệu
		/// </summary>
		public DataTable GetShowSS(string pMaKhoa)
		{
			return objAdapterShowPT.GetShowSS(pMaKhoa);
		}


		public DataTable GetShowSS_DS(string pMaKhoa, int offset,int fetch)
		{
			// offset and fetch are passed through with no bounds check, so zero or negative values
			// reach the adapter unchanged.
			return objAdapterShowPT.GetShowSS_DS(pMaKhoa, offset, fetch);
		}

		/// <summary>
		/// Them thong tin Sanh san
		/// </summary>
        public void InsertSoSinh(string pMaBN, string pMaBA, object pGioSinh, int pCanNang, string pTinhTrang, int pHienThi, int pLoai, string pMaDV)
		{
            // pCanNang is an int here, whereas InsertSanPhu takes its weight as a string, so
            // callers must supply the matching type.
            objAdapterShowPT.InsertSoSinh(pMaBN, pMaBA, pGioSinh, pCanNang, pTinhTrang, pHienThi, pLoai, pMaDV);
		}

		/// <summary>
		/// Cap nhat Sanh san
		/// </summary>
        public void UpdateSoSinh(string pMaBN, string pMaBA, object pGioSinh, int pCanNang, string pTinhTrang, int pHienThi, int pLoai)
		{
            objAdapterShowPT.UpdateSoSinh(pMaBN, pMaBA, pGioSinh, pCanNang, pTinhTrang, pHienThi, pLoai);
		}
		#endregion

		#region Cac CAP CUU
		/// <summary>
		/// Lay dl hien thi CAP CUU
		/// </summary>
        public DataTable getShowCC(string pbenhvien, string pmakhoa, int offset, int fetch, int ploaiphong)
		{
            // getShowCC and getShowCC_Monitor have identical signatures and differ only in the
            // adapter method they call.
            return objAdapterShowPT.getShowCC(pbenhvien, pmakhoa, offset, fetch, ploaiphong);
		}
        public DataTable getShowCC_Monitor(string pbenhvien, string pmakhoa, int offset, int fetch, int ploaiphong)
        {
            return objAdapterShowPT.getShowCC_Monitor(pbenhvien, pmakhoa, offset, fetch, ploaiphong);
        }
		#endregion

		#region Cac san phu
		/// <summary>
		/// Lay dl hien thi SAN PHU
		/// </summary>
        public DataTable GetShowSP(string pBenhVien, string pMaKhoa, string pHienThi, int pOffset, int pFetch, int pLoaiPhong)
        {
            // pHienThi is a string in this query but an int in the insert and update methods.
            return objAdapterShowPT.GetShowSP(pBenhVien, pMaKhoa, pHienThi, pOffset, pFetch, pLoaiPhong);
        }

        public DataTable GetShowSP_DS(string pMaKhoa)
        {
            return objAdapterShowPT.GetShowSP_DS(pMaKhoa);
        }

		/// <summary>
		/// Them thong tin san phu
		/// </summary>
		public void InsertSanPhu(string pMaBN, string pMaBA, object pGioSinh, string pTinhTrangSP, string pCanNang, string pGioiTinh, string pTinhTrangSS, string pMaBS, int pHienThi, int pLoai, string pMaDV)
		{
            objAdapterShowPT.InsertSanPhu(pMaBN, pMaBA, pGioSinh, pTinhTrangSP, pCanNang, pGioiTinh, pTinhTrangSS, pMaBS, pHienThi, pLoai, pMaDV);
		}

		public void UpdateSanPhu(string pMaBN, string pMaBA, object pGioSinh, string pTinhTrangSP, string pCanNang, string pGioiTinh, string pTinhTrangSS, string pMaBS, int pHienThi)
		{
            // This overload forwards every record field; the four-argument overload below sends
            // only pHienThi and pSKSP besides the two keys.
            objAdapterShowPT.UpdateSanPhu(pMaBN, pMaBA, pGioSinh, pTinhTrangSP, pCanNang, pGioiTinh, pTinhTrangSS, pMaBS, pHienThi);
		}

        public void UpdateSanPhu(string pMaBN, string pMaBA, int pHienThi, string pSKSP)
        {
            objAdapterShowPT.UpdateSanPhu(pMaBN, pMaBA, pHienThi, pSKSP);
        }
		#endregion
		
		#region Hieu chinh phau thuat
		/// <summary>
		/// Lay danh sach phau thuat de hieu chinh
		/// </summary>
		public DataTable GetFixPhauThuat(string pThangKT, string pNamKT)
		{
			// Month and year arrive as strings and are forwarded without parsing.
			return objAdapterShowPT.GetFixPhauThuat(pThangKT, pNamKT);
		}

		/// <summary>
		/// Cap nhat thong tin phau thuat
		/// </summary>
        public void UpdateFixPhauThuat(string pId, string pMaBN, string pMaBA, string pMaCLS, string pThangKt, string pNamKT, object pNgayBD, object pNgayKT)
		{
            // pId goes along with the patient keys, and the adapter decides which of them selects
            // the row; pNgayBD and pNgayKT are untyped objects passed unchanged.
            objAdapterShowPT.UpdateFixPhauThuat(pId, pMaBN, pMaBA, pMaCLS, pThangKt, pNamKT, pNgayBD, pNgayKT);
		}
		#endregion
		
		#region CAC TUONG TRINH PHAU THUAT-
		public DataTable GetTuongTrinhPT()
		{
			return objAdapterShowPT.GetTuongTrinhPT();
		}

		public string GetMax(string pTable, string pColumm,int pKytu)
		{
			// Returns the adapter's string unchanged; pTable, pColumm and pKytu are forwarded as
			// given, so the caller must supply values the adapter accepts.
			return objAdapterShowPT.GetMax (pTable, pColumm,pKytu);                                
		}

		public void InsTuongTrinhPT(string pMaTTPT, string pTenTTPT, string pNoidung)
		{
			objAdapterShowPT.InsTuongTrinhPT(pMaTTPT, pTenTTPT, pNoidung);
		}
		public void UpdTuongTrinhPT(string pMaTTPT, string pTenTTPT, string pNoidung)
		{
			objAdapterShowPT.UpdTuongTrinhPT(pMaTTPT, pTenTTPT, pNoidung);
		}
		public void DelTuongTrinhPT(string pMaTTPT)
		{
			objAdapterShowPT.DelTuongTrinhPT (pMaTTPT);
		}
		#endregion
		#endregion
	}
}
