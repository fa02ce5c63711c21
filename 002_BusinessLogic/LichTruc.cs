using System;
using System.Collections;
using DataAccess.Adapters;
using DataAccess.Entity;
using System.Data;
namespace BusinessLogic
{
	/// <summary>
	/// Summary description for LichTruc.
	/// </summary>
	public class LichTruc
	{
		public LichTruc()
		{
		}
		#region PHAN TRUONG KHAI BAO
		private LichTrucAdapter objLichTrucAdapter = new LichTrucAdapter();
		private DataAccess.Entity.LichTruc objLichTruc = new DataAccess.Entity.LichTruc();
		/// <summary>
		/// Fill this entity before calling InsBacSiTruc, UpdBacSiTruc, DelBacSiTruc or DsBsTruc.
		/// Replacing it changes what those calls act on. For update and delete, Id must name an
		/// existing row.
		/// </summary>
		public DataAccess.Entity.LichTruc lichtruc
		{
			get
			{
				return objLichTruc;
			}
			set
			{
				objLichTruc = value;
			}
		}
		#endregion
		#region PHAN KHAI BAO 
		public bool CheckDangLamViec(string taikhoan)
		{
			return objLichTrucAdapter.CheckDangLamViec(taikhoan);
		}
		/// <summary>
		/// Lay danh sach bac si truc
		/// </summary>
		/// <returns>DataTable danh sach bac si truc</returns>
		public DataTable DsBsTruc()
		{
			return objLichTrucAdapter.DsBsTruc(objLichTruc);
		}
		public DataTable DsBsChuaTruc(string pMaDV, string pTenMay, string pModule)
		{
			return objLichTrucAdapter.DsBacSiChuaTruc(pMaDV, pTenMay, pModule);
		}
		public bool InsBacSiTruc()
		{
			return objLichTrucAdapter.Insert(objLichTruc);
		}
		/// <summary>
		/// The table is passed on as it stands. Its rows normally come from DsBsChuaTruc for the
		/// same machine.
		/// </summary>
		public void InsDsBacSiTruc(DataTable dtBsTruc, string pTenMay, DateTime pNgayTruc)
		{
			objLichTrucAdapter.InsertBSTruc(dtBsTruc, pTenMay, pNgayTruc);
		}
		/// <summary>
		/// The status string goes to the adapter separately from the entity's Trangthai. Callers
		/// keep the two in step, as when both are set to 0.
		/// </summary>
		public bool UpdBacSiTruc(string ptrangthai)
		{
			return objLichTrucAdapter.Update(objLichTruc, ptrangthai);
		}
		public bool DelBacSiTruc()
		{
			return objLichTrucAdapter.Delete(objLichTruc);
		}
		public ArrayList FindBsTruc(string pMadv, string pMaphong, string pManv)
		{
			return objLichTrucAdapter.FindBsTruc(pMadv, pMaphong, pManv);
		}

		public Hashtable DefaultBsTruc()
		{
			return objLichTrucAdapter.DefaultBsTruc();
		}
		public object GetNgayHienTaiServer()
		{
			return objLichTrucAdapter.GetNgayHienTaiServer();
		}
		#endregion

		#region KIEM TRA BANG NHAN VIEN CO COT TTVIEC HAY KHONG

		#region  KIEM TRA VA SUA BANG NHAN VIEN NEU THIEU THI LOAI BO
		public DataTable GetCauTrucBang()
		{
			return objLichTrucAdapter.GetCauTrucBang();
		}
		#endregion

		/// <summary>
		/// The SQL text is forwarded exactly as given.
		/// </summary>
		public object GetTen(string pSQL)
		{
			return objLichTrucAdapter.GetTen(pSQL);
		}

		// INSERT VALUE FOR SYSTEM TABLE
		public bool InsertValueForSystemTable()
		{
			return objLichTrucAdapter.InsertValueForSystemTable();
		}
		// INSERT VALUE FOR LOAI XN
		public bool InsertValueLoaiXN()
		{
			return objLichTrucAdapter.InsertValueLoaiXN();
		}

		// INSERT VALUE ID = 1 FOR CAPSOCT TABLE
		public bool InsertCapSoCT(string pNamKT, string pLoaiXN)
		{
			return objLichTrucAdapter.InsertCapSoCT(pNamKT, pLoaiXN);
		}

		#region KIEM TRA BANG, COT TRONG CO SO DU LIEU
		public bool KiemTraBangTrongCSDL(string pTable)
		{
			return objLichTrucAdapter.KiemTraBangTrongCSDL(pTable);
		}

		public bool KiemTraCotTrongBang(string pCol, string pTable)
		{
			return objLichTrucAdapter.KiemTraCotTrongBang(pCol, pTable);
		}
		#endregion

		public bool KiemTraHenRaVien(DateTime ngayhen, string madv)
		{
			return objLichTrucAdapter.KiemTraHenRaVien(ngayhen, madv);
		}

		// Update table luipb theo version moi.
		// param pCurrentVersion: kieu Char version update moi, param pPreviousVersion: kieu Char version cu.
		public void UpdateLuiPB(string pCurrentVersion, string pPreviousVersion)
		{
			objLichTrucAdapter.UpdateLuiPB(pCurrentVersion, pPreviousVersion);
		}

		/// <summary>
		/// The statement runs as given, and its result is discarded.
		/// </summary>
		public void ExeSQL(string sSQL)
		{
			objLichTrucAdapter.ExecuteSQL(sSQL);
		}
		#endregion

		#region Bac si truc
		/// <summary>
		/// Lay ma don vi dang login
		/// </summary>
		/// <returns>HashTable chua ma don vi</returns>
		public Hashtable getMaDV(string pTaiKhoan)
		{
			return objLichTrucAdapter.getMaDV(pTaiKhoan);
		}
		/// <summary>
		/// Lay ma kho thuoc dang login dat tham so o thought
		/// </summary>
		public Hashtable getMaKhoTT(string pMaDV, string pTenMayW,string pModule)
		{
			return objLichTrucAdapter.getMaKhoTT(pMaDV,pTenMayW,pModule);
		}
		/// <summary>
		/// Lay bac sy truc neu tai khoan dang nhap la bac sy
		/// </summary>
		public Hashtable getBSDangNhap(string ptaikhoan)
		{
			return objLichTrucAdapter.getBSDangNhap(ptaikhoan);
		}
		/// <summary>
		/// Lay thong tin cua 1 bac si
		/// </summary>
		public Hashtable getBacsi(string pmanv,string pmadv)
		{
			return objLichTrucAdapter.getBacsi(pmanv,pmadv);
		}
		/// <summary>
		/// DS bac sy
		/// </summary>
		public DataTable getDSBacSi(string pmadv)
		{
			return objLichTrucAdapter.getDSBacSi(pmadv);
		}
		#endregion
	}
}
