/*
 * Forwards gender lookup and patient detail queries to a single Adapter2163 created with the
 * object, and returns the adapter's DataTable or Hashtable unchanged.
 */
using System;
using System.Collections;
using System.Data;
using DataAccess.Adapter;

namespace BusinessLogic.Classes
{
	public class BL2163
	{
		private Adapter2163 objAdapter2163 = new Adapter2163();
		public BL2163()
		{
		}

		public DataTable getGioiTinh()
		{
			return objAdapter2163.getGioiTinh();
		}

		public Hashtable getThongTin(String pMaBN, String pMaBA, String pMaKB)
		{
			return objAdapter2163.getThongTin(pMaBN, pMaBA, pMaKB);
		}

		public Hashtable getNguoiThan(String pMaBN, String pMaBA, String pMaKB)
		{
			return objAdapter2163.getNguoiThan(pMaBN,pMaBA,pMaKB);
		}
	}
}
