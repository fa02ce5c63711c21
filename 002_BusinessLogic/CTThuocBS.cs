/*
 * Wraps one CTThuocBSAdapter per instance and passes two lookups straight to it, both sending
 * pManv; the first adds the string pMatoa and the second an integer pIdToaBs.
 */
using System.Data;
using DataAccess.Adapter;
using DataAccess.Adapters;
using DataAccess.Entity;
using DataAccess;

namespace BusinessLogic
{
	public class CTThuocBS
	{
		protected CTThuocBSAdapter objCTThuocBSAdapter = new CTThuocBSAdapter();

		public DataTable GetThuocToaBs(string pManv, string pMatoa)
		{
			return objCTThuocBSAdapter.GetThuocToaBs(pManv, pMatoa);
		}

		public DataTable GetThuocToaMauBs(string pManv, int pIdToaBs)
		{
			return objCTThuocBSAdapter.GetThuocToaMauBs(pManv, pIdToaBs);
		}
	}
}
