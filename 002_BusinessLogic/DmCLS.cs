/*
 * Forwards lookups and updates to a DmCLSAdapter created per instance. The DmCLS entity behind
 * dmcls is stored and returned but passed to no method here, so each call works only from its
 * arguments.
 */
using System;
using System.Data;
using DataAccess;
using DataAccess.Adapter;
using DataAccess.Entity;

namespace BusinessLogic
{
	public class DmCLS
	{
		protected DmCLSAdapter objDmCLSAdapter = new DmCLSAdapter();
		protected DataAccess.Entity.DmCLS objDmCLS = new DataAccess.Entity.DmCLS();

		public DataAccess.Entity.DmCLS dmcls
		{
			set { objDmCLS = value; }
			get { return objDmCLS; }
		}

		public DataSet GetCLS()
		{
			return objDmCLSAdapter.GetCLS();
		}

		/// <summary>
		/// GetCLS has a parameterless overload and this filtered one; GetCLS_TheoKhoa adds pMaKhoa
		/// to the same three filters.
		/// </summary>
		public DataSet GetCLS(int pGioiTinh, int pThongTu37, DateTime pNgayVV)
		{
			return objDmCLSAdapter.GetCLS(pGioiTinh, pThongTu37, pNgayVV);
		}

		public DataSet GetCLS_TheoKhoa(int pGioiTinh, int pThongTu37, DateTime pNgayVV, string pMaKhoa)
		{
			return objDmCLSAdapter.GetCLS_TheoKhoa(pGioiTinh, pThongTu37, pNgayVV, pMaKhoa);
		}

		public DataTable GetGBDichVu(string pKho)
		{
			return objDmCLSAdapter.GetGBDichVu(pKho);
		}

		public DataTable GetCLSCon(string pMaCLS, int pGioiTinh)
		{
			return objDmCLSAdapter.GetCLSCon(pMaCLS, pGioiTinh);
		}

		public DataTable getDMCLS(string madv)
		{
			return objDmCLSAdapter.getDMCLS(madv);
		}

		public DataTable getDMCLS_KHOA(string madv)
		{
			return objDmCLSAdapter.getDMCLS_KHOA(madv);
		}

		/// <summary>
		/// The table is handed over whole together with pMaDV and pMaNV, and the bool result comes
		/// from the adapter.
		/// </summary>
		public bool UpdateCLSKHOA(DataTable pTable, string pMaDV, string pMaNV)
		{
			return objDmCLSAdapter.UpdateCLSKHOA(pTable, pMaDV, pMaNV);
		}

		public bool DeleteCLSKHOA(string pMaDV)
		{
			return objDmCLSAdapter.DeleteCLSKHOA(pMaDV);
		}
	}
}
