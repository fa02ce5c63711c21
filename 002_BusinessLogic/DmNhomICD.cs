/*
 * GetNhomICD forwards to the adapter's GetData, so use that name when tracing the query.
 */
using DataAccess.Adapters;
using DataAccess.Entity;
using System.Data;

namespace BusinessLogic
{
	public class DmNhomICD
	{
		private DmNhomICDAdapter objDmNhomICDAdapter = new DmNhomICDAdapter();
		private DataAccess.Entity.DmNhomICD objDmNhomICD = new DataAccess.Entity.DmNhomICD();

		public DataTable GetNhomICD()
		{
			return objDmNhomICDAdapter.GetData();
		}
	}
}
