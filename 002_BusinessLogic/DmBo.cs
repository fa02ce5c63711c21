/*
 * Holds one DmBoAdapter and one DmBo entity exposed through dmbo. GetDmBo forwards pGioiTinh and
 * pNgayVV to the adapter without using the held entity.
 */
using System;
using System.Data;
using DataAccess.Adapter;
using DataAccess.Adapters;
using DataAccess.Entity;
using DataAccess;

namespace BusinessLogic
{
	public class DmBo
	{
		protected DmBoAdapter objDmBoAdapter = new DmBoAdapter();
		protected DataAccess.Entity.DmBo objDmBo = new DataAccess.Entity.DmBo();

		public DataAccess.Entity.DmBo dmbo
		{
			set { objDmBo = value; }
			get { return objDmBo; }
		}

		public DataSet GetDmBo(int pGioiTinh, DateTime pNgayVV)
		{
			return objDmBoAdapter.GetDmBo(pGioiTinh, pNgayVV);
		}
	}
}
