/*
 * Serves inpatient report queries by forwarding each request to one BaoCaoNoiTruAdapter, which is
 * built in the constructor from the five strings pThang, pNam, pMaKhoa, pTaiKhoan and pTenMay.
 * Most reports come as overload pairs: one form without bounds and one that adds Int32 start and
 * end bounds. Bounds and flags pass straight through. Every method returns the adapter's DataTable
 * unchanged, with no validation, caching or error handling, so adapter exceptions reach the
 * caller.
 */
using System;
using System.Data;
using DataAccess.Adapter;

namespace BusinessLogic.Classes{

	public class BaoCaoNoiTru{

		/// <summary>
		/// Private and assigned only in the constructor, so the adapter, and the values given to it
		/// there, stay the same for the object's whole lifetime.
		/// </summary>
		private BaoCaoNoiTruAdapter objBaoCaoNoiTruAdapter;

		public BaoCaoNoiTru(String pThang, String pNam, String pMaKhoa, String pTaiKhoan, String pTenMay)
		{
			// The five constructor arguments are handed over once, here; no method of this class
			// passes them again.
			objBaoCaoNoiTruAdapter = new BaoCaoNoiTruAdapter(pThang,pNam,pMaKhoa,pTaiKhoan,pTenMay);
		}

		public DataTable GetBenhNhanDangDieuTri(String	pMaDV)
		{
			return objBaoCaoNoiTruAdapter.GetBenhNhanDangDieuTri(pMaDV);
		}
		public DataTable GetDMDoiTuong()
		{
			return objBaoCaoNoiTruAdapter.GetDMDoiTuong();
		}
		public DataTable GetBaoCaoTKCLS(String pDieuKien, String pMaDV)
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoTKCLS(pDieuKien, pMaDV);
		}
		/// <summary>
		/// Overload resolution picks this form when two integers are supplied between the strings;
		/// the integers go to the adapter in the same order.
		/// </summary>
		public DataTable GetBaoCaoTKCLS(String pDieuKien, Int32 pTuNgay, Int32 pDenNgay, String pMaDV)
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoTKCLS(pDieuKien,pTuNgay,pDenNgay, pMaDV);
		}
		public DataTable GetBaoCaoPhauThuatBK()
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoPhauThuatBK();
		}
		public DataTable GetBaoCaoPhauThuatBK(Int32 pTuNgay, Int32 pDenNgay)
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoPhauThuatBK(pTuNgay, pDenNgay);
		}
		public DataTable GetBaoCaoPhauThuatLPT()
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoPhauThuatLPT();
		}
		public DataTable GetBaoCaoPhauThuatLPT(Int32 pTuNgay, Int32 pDenNgay)
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoPhauThuatLPT(pTuNgay, pDenNgay);
		}
		public DataTable GetBaoCaoPhauThuatBS()
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoPhauThuatBS();
		}
		public DataTable GetBaoCaoPhauThuatBS(Int32 pTuNgay, Int32 pDenNgay)
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoPhauThuatBS(pTuNgay, pDenNgay);
		}
		public DataTable GetBaoCaoTaiNanBK()
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoTaiNanBK();
		}
		/// <summary>
		/// GetBaoCaoTNTT takes its own bounds pNgayBD and pNgayKT plus pLoaiBC, rather than the
		/// pTuNgay/pDenNgay pair used by its neighbours.
		/// </summary>
		public DataTable GetBaoCaoTNTT(String pMaDV, Int32 pNgayBD, Int32 pNgayKT, Int32 pLoaiBC)
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoTNTT(pMaDV, pNgayBD, pNgayKT, pLoaiBC);
		}
		public DataTable GetBaoCaoTaiNanBK(Int32 pTuNgay, Int32 pDenNgay)
		{
			return  objBaoCaoNoiTruAdapter.GetBaoCaoTaiNanBK(pTuNgay,pDenNgay);
		}
		public DataTable GetBaoCaoTaiNanBP()
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoTaiNanBP();
		}
		public DataTable GetBaoCaoTaiNanBP(Int32 pTuNgay, Int32 pDenNgay)
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoTaiNanBP(pTuNgay,pDenNgay);

		}
		public DataTable GetBaoCaoTaiNanNN()
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoTaiNanNN();
		}
		public DataTable GetBaoCaoTaiNanNN(Int32 pTuNgay, Int32 pDenNgay)
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoTaiNanNN(pTuNgay,pDenNgay);

		}
		public DataTable GetBaoCaoTaiNanDB()
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoTaiNanDB();
		}
		public DataTable GetBaoCaoTaiNanDB(Int32 pTuNgay, Int32 pDenNgay)
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoTaiNanDB(pTuNgay,pDenNgay);

		}
		public DataTable GetBaoCaoTaiNanXT()
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoTaiNanXT();
		}
		public DataTable GetBaoCaoTaiNanXT(Int32 pTuNgay, Int32 pDenNgay)
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoTaiNanXT(pTuNgay,pDenNgay);
		}
		public DataTable GetBaoCaoTaiNanDD()
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoTaiNanDD();
		}
		public DataTable GetBaoCaoTaiNanDD(Int32 pTuNgay, Int32 pDenNgay)
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoTaiNanDD(pTuNgay,pDenNgay);
		}
		/// <summary>
		/// pTuThang and pDenThang are forwarded as Int32, and nothing here checks that the start is
		/// not after the end.
		/// </summary>
		public DataTable GetBaoCaoBenhICD(Int32 pRaVien, String pMaDV, Int32 pTuThang, Int32 pDenThang)
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoBenhICD(pRaVien, pMaDV, pTuThang, pDenThang);
		}	
		#region Bao cao tai chinh-->Thu vien phi  --> Tong hop tf phu thu.

		/// <summary>
		/// The three Int32 flags keep their order; the six-argument overload below puts the two
		/// bounds first and pRavien last.
		/// </summary>
		public DataTable GetBaoCaoTongHopChiPhi(Int32 pToaMo, Int32 pTruTra, Int32 pTuTruc)
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoTongHopChiPhi(pToaMo,pTruTra,pTuTruc);
		}
		public DataTable GetBaoCaoTongHopChiPhi(Int32 pTuNgay, Int32 pDenNgay, Int32 pToaMo, Int32 pTruTra, Int32 pTuTruc, Int32 pRavien)
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoTongHopChiPhi(pTuNgay,pDenNgay,pToaMo,pTruTra,pTuTruc,pRavien);
		}
		#endregion
		#region Cap nhat 02/05/2007 -> Tong hop tai chinh
		#region QT2163
		public DataTable GetBaoCaoTongHopChiPhiQTDT(Int32 pToaMo, Int32 pTruTra, Int32 pTuTruc)
		{
			// Only the three-flag form exists for QTDT, with no bounded overload.
			return objBaoCaoNoiTruAdapter.GetBaoCaoTongHopChiPhiQTDT(pToaMo,pTruTra,pTuTruc);
		}
		#endregion


		#endregion
		/// <summary>
		/// pTatCa and pTinhPhi are strings here, not Int32 flags as in GetBaoCaoTongHopChiPhi.
		/// </summary>
		public DataTable GetBaoCaoTongHopChiPhi_ChiTiet(String pMaBN, String pMaBA, String pMaDV, String pThangKT, String pNamKT, Int32 pTuNgay, Int32 pDenNgay,
			String pTatCa, String pTinhPhi)
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoTongHopChiPhi_ChiTiet(pMaBA,pMaBN, pMaDV, pThangKT, pNamKT, pTuNgay,pDenNgay,pTatCa,pTinhPhi);
		}
		public DataTable GetBaoCaoTongHopChiPhiQTDT_ChiTiet(String pMaBN, String pMaBA, String pMaDV, String pThangKT, String pNamKT, Int32 pTuNgay, Int32 pDenNgay,
			String pTatCa, String pTinhPhi)
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoTongHopChiPhiQTDT_ChiTiet(pMaBA,pMaBN, pMaDV, pThangKT, pNamKT, pTuNgay,pDenNgay,pTatCa,pTinhPhi);
		}
		public DataTable GetBaoCaoTamUng(String pMaBN, String pMaBA, String pMaKB, String pMaDV, Int32 pThangHT, Int32 pLui03Thang)
		{
			return objBaoCaoNoiTruAdapter.GetBaoCaoTamUng(pMaBN,pMaBA,pMaKB,pMaDV,pThangHT,pLui03Thang);
		}
		/// <summary>
		/// pLoai is a string and is forwarded as given.
		/// </summary>
		public DataTable GetChungTuVienPhi(String pMaBN, String pMaBA, String pLoai)
		{
			return objBaoCaoNoiTruAdapter.GetChungTuVienPhi(pMaBN,pMaBA,pLoai);
		}

		#region Ngay 11012007
		/// <summary>
		/// Lay chi dinh CLS theo kho tinh phi.
		/// </summary>
		/// <param name="pTongHop">tong hop: 1=yes, 2=no</param>
		public DataTable GetChiDinhCLSTheoKho(Int32 pTongHop)
		{
			// The summary documents 1 and 2 for pTongHop, but other values are not rejected here
			// and reach the adapter.
			return objBaoCaoNoiTruAdapter.GetChiDinhCLSTheoKho(pTongHop);
		}
		/// <summary>
		/// pRaVien is a String here, unlike the Int32 pRavien in GetBaoCaoTongHopChiPhi.
		/// </summary>
		public DataTable GetChiDinhCLSTheoKho(Int32 pTuNgay, Int32 pDenNgay, Int32 pTongHop,String pRaVien)
		{
			return objBaoCaoNoiTruAdapter.GetChiDinhCLSTheoKho(pTuNgay, pDenNgay, pTongHop, pRaVien);
		}

		/// <summary>
		/// Lay bao cao tai chinh theo nhan vien.
		/// </summary>
		/// <param name="pTongHop">theo don hay tong hop: 1=yes/2=no</param>
		/// <returns>bang theo nhan vien</returns>
		public DataTable GetChiDinhCLSTheoNhanVien(Int32 pTongHop)
		{
			return objBaoCaoNoiTruAdapter.GetChiDinhCLSTheoNhanVien(pTongHop);
		}		

		/// <summary>
		/// Lay bao cao tai chinh theo nhan vien theo don.
		/// </summary>
		public DataTable GetChiDinhCLSTheoNhanVien(Int32 pTuNgay, Int32 pDenNgay, Int32 pTongHop,String pRaVien)
		{
			return objBaoCaoNoiTruAdapter.GetChiDinhCLSTheoNhanVien(pTuNgay, pDenNgay, pTongHop, pRaVien);
		}

	
		#endregion

		#region Ngay 17012007
		/// <summary>
		/// Lay so luong phau thuat thu thuat
		/// </summary>
		public DataTable GetSoPhauThuatThuThuat()
		{
			return objBaoCaoNoiTruAdapter.GetSoPhauThuatThuThuat();			 
		}

		/// <summary>
		/// Ham lay so luong phau thuat thu thuat
		/// </summary>
		public DataTable GetSoPhauThuatThuThuat(decimal pTuNgay, decimal pDenNgay)
		{
			// This overload takes its bounds as decimal rather than Int32, so callers holding
			// Int32 values get an implicit conversion.
			return objBaoCaoNoiTruAdapter.GetSoPhauThuatThuThuat(pTuNgay,pDenNgay);			 
		}
		
		#endregion
	}
}
