/*
 * Keeps a DmLoaiCLSAdapter and a DmLoaiCLS entity. Both parameterless queries go to the adapter
 * and return its DataTable, leaving the entity behind dmloaicls untouched.
 */
using DataAccess;
using DataAccess.Adapter;
using DataAccess.Entity;
using System.Data;

namespace BusinessLogic
{
	public class DmLoaiCLS
	{
		protected DmLoaiCLSAdapter objDmLoaiCLSAdapter = new DmLoaiCLSAdapter();
		protected DataAccess.Entity.DmLoaiCLS objDmLoaiCLS = new DataAccess.Entity.DmLoaiCLS();

		public DataAccess.Entity.DmLoaiCLS dmloaicls
		{
			set { objDmLoaiCLS = value; }
			get { return objDmLoaiCLS; }
		}

		public DataTable GetLoaiCLS()
		{
			return objDmLoaiCLSAdapter.GetLoaiCLS();
		}

		public DataTable GetKhoCLS()
		{
			return objDmLoaiCLSAdapter.GetKhoCLS();
		}
	}
}
