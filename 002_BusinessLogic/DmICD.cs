/*
 * Passes ICD lookups to a private DmICDAdapter; no method here passes on the DmICD entity held
 * behind dmicd.
 */
using DataAccess.Adapters;
using DataAccess.Entity;
using System.Data;
using System.Collections;

namespace BusinessLogic
{
	public class DmICD
	{
		private DmICDAdapter objDmICDAdapter = new DmICDAdapter();
		private DataAccess.Entity.DmICD objDmICD = new DataAccess.Entity.DmICD();

		public DataAccess.Entity.DmICD dmicd
		{
			set { objDmICD = value; }
			get { return objDmICD; }
		}

		public DataTable GetICD()
		{
			return objDmICDAdapter.GetICD();
		}

		public DataTable GetPhatDo()
		{
			return objDmICDAdapter.GetPhatDo();
		}

		public DataTable GetPhatDo0()
		{
			return objDmICDAdapter.GetPhatDo0();
		}

		/// <summary>
		/// FindICD has two overloads that both return an ArrayList; this one also sends pMaBs,
		/// while the other sends pMaICD alone.
		/// </summary>
		public ArrayList FindICD(string pMaICD, string pMaBs)
		{
			return objDmICDAdapter.FindICD(pMaICD, pMaBs);
		}

		public ArrayList FindICD(string pMaICD)
		{
			return objDmICDAdapter.FindICD(pMaICD);
		}

		public bool KtGiaTri1Nam(string pMaICD)
		{
			return objDmICDAdapter.KtGiaTri1Nam(pMaICD);
		}
	}
}
