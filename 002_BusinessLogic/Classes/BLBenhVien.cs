using DataAccess.Adapter;
using DataAccess.Entity;
using System.Collections;
namespace BusinessLogic.Classes
{
	/// <summary>
	/// Summary description for BLBenhVien.
	/// </summary>
	public class BLBenhVien
	{
		#region Khoi Tao Classes.

		#region Khia Bao Bien Class.
		protected BenhVienAdapter objBenhVienAdapter = new BenhVienAdapter();
		protected BenhVien objBenhVien = new BenhVien();
		#endregion

		#region Khia Bao Quyen Truy Cap Class.
		/// <summary>
		/// Insert sends whatever BenhVien this property holds at the moment of the call, so fill or
		/// assign it first. The setter takes any value, including null, without a check.
		/// </summary>
		public BenhVien benhvien
		{
			get
			{
				return objBenhVien;
			}
			set
			{
				objBenhVien = value;
			}
		}
		#endregion

		#region Khia Bao Ham Tao Cua Class.
		public BLBenhVien()
		{
		}
		#endregion
		#endregion

		#region Cac Ham SU dung
		/// <summary>
		/// Hàm lấy 1 benh vien.
		/// </summary>
		/// <param name="pMabv">Ma benh vien.</param>
		/// <returns>Gia tri tra ve.</returns>
		public ArrayList GetBenhVien(string pMabv)
		{
			return objBenhVienAdapter.GetBenhVien(pMabv);
		}
		/// <summary>
		/// Hàm lấy 1 tinh.
		/// </summary>
		/// <param name="pMatinh">Ma tinh.</param>
		/// <returns>Gia tri tra ve.</returns>
		public ArrayList GetTinh (string pMatinh)
		{
			return objBenhVienAdapter.GetTinh (pMatinh);
		}
		/// <summary>
		/// Hàm Insert.
		/// </summary>
		/// <returns>Gia tri tra ve.</returns>
		public bool Insert()
		{
			// A BenhVien assigned through benhvien goes to the adapter as it stands, with no
			// validation here.
			return objBenhVienAdapter.Insert(objBenhVien);
		}
		#endregion
	}
}
