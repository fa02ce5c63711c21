/*
 * Splits into two kinds of calls. ktLogin, ktNhanVien and UpdatePass send the entity held in
 * dmnhanvien to the adapter, so its fields must be set first. The other methods pass their own
 * arguments, with one private adapter and one entity per instance.
 */
using DataAccess.Adapters;
using DataAccess.Entity;
using System.Collections;
using System.Data;
using DataAccess;

namespace BusinessLogic
{
	public class DmNhanVien
	{
		private DmNhanVienAdapter objDmNhanVienAdapter = new DmNhanVienAdapter();
		private DataAccess.Entity.DmNhanVien objDmNhanVien = new DataAccess.Entity.DmNhanVien();

		public DataAccess.Entity.DmNhanVien dmnhanvien
		{
			set { objDmNhanVien = value; }
			get { return objDmNhanVien; }
		}

		public Hashtable ktLogin()
		{
			return objDmNhanVienAdapter.ktLogin(objDmNhanVien);
		}

		public Hashtable ktNhanVien()
		{
			return objDmNhanVienAdapter.ktNhanVien(objDmNhanVien);
		}

		public DataTable GetDsBacSi(string pTenMay, string pModule)
		{
			return objDmNhanVienAdapter.GetDsBacSi(pTenMay, pModule);
		}

		public DataTable GetDsBacSiTaiKhoa(string pModule, string pMadv)
		{
			return objDmNhanVienAdapter.GetDsBacSiTaiKhoa(pModule, pMadv);
		}

		public ArrayList GetTenBacSi(string pMaBacSi)
		{
			return objDmNhanVienAdapter.GetTenBacSi(pMaBacSi);
		}

		public bool UpdatePass()
		{
			return objDmNhanVienAdapter.UpdatePass(objDmNhanVien);
		}

		public object getChuKy(string pMaNv)
		{
			return objDmNhanVienAdapter.getChuKy(pMaNv);
		}

		/// <summary>
		/// Takes manv and password directly instead of reading the held entity, so it works without
		/// dmnhanvien being set.
		/// </summary>
		public bool CheckPassWord(string manv, string password)
		{
			return objDmNhanVienAdapter.CheckPassWord(manv, password);
		}
	}
}
