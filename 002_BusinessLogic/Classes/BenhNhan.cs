using System;
using System.Data;
using DataAccess.Adapter;


namespace BusinessLogic.Classes{

	public class BenhNhan{
		private BenhNhanAdapter objBenhNhanAdapter;
		/// <summary>
		/// All eight values are fixed into the adapter once, at construction. To query with other
		/// filters, create a new BenhNhan.
		/// </summary>
		public BenhNhan(String pThang, String pNam, String pThang02, String pNam02, String pMaKhoa , String pMaPhong, String pTaiKhoan, String pTenMay)
		{
			objBenhNhanAdapter= new BenhNhanAdapter(pThang,pNam,pThang02,pNam02,pMaKhoa,pMaPhong,pTaiKhoan,pTenMay);
		}
		/// <summary>
		/// pThang and pNam here are passed separately from the month and year given to the
		/// constructor.
		/// </summary>
		public DataTable GetLichSuBenh(String pMabn, String pThang, String pNam, Boolean pTK, String pMathe)
		{
			return objBenhNhanAdapter.GetLichSuBenh(pMabn,pThang,pNam,pTK,pMathe);
		}

		/// <summary>
		/// Ham lay phieu xuat vien.
		/// pTrangThai : 0 -> Chua chot bao ra vien
		/// pTrangThai : 1 -> Da chot bao ra vien
		/// pTrangThai : 2 -> Da phat phieu xuat vien
		/// pTrangThai : 3 -> Cho sua benh an
		/// pTrangThai : 4 -> Da sua benh an
		/// 
		/// pTatCa     : 0 -> Kho da chon loc
		/// pTatCa     : 1 -> Tat ca bao gom ca trang thai bo chon chon loc
		/// </summary>
		public DataTable GetXuatVien(String pMaDV, Int32 pTrangThai, Int32 pTatCa)
		{
			// Per the summary above, pTrangThai runs from 0 to 4 and pTatCa is 0 or 1. Nothing
			// here enforces either range.
			return objBenhNhanAdapter.GetXuatVien(pMaDV, pTrangThai, pTatCa);
		}


		/// <summary>
		/// Ham lay danh sách phòng mổ cho hiệu | Lưu ý: có bao gồm hiển thị NULL
		/// </summary>
		public DataTable GetDsPhongMo(String pMaDV)
		{
			return objBenhNhanAdapter.GetDsPhongMo(pMaDV);
		}
	}
}
