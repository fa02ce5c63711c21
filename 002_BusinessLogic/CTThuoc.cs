/*
 * Forwards a lookup keyed by pMaToa to a CTThuocAdapter made per instance and returns its
 * DataTable as is.
 */
using System.Data;
using DataAccess.Adapter;
using DataAccess.Adapters;
using DataAccess.Entity;
using DataAccess;

namespace BusinessLogic
{
	public class CTThuoc
	{
		protected CTThuocAdapter objCTThuocAdapter = new CTThuocAdapter();

		public DataTable GetThuoc(string pMaToa)
		{
			return objCTThuocAdapter.GetThuoc(pMaToa);
		}
	}
}
