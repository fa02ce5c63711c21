/*
 * Forwards drug lookups to a DmThuocAdapter created per instance and returns its bool, DataTable
 * or Hashtable results unchanged; none of these calls sends the entity behind dmthuoc.
 */
using System.Collections;
using System.Data;
using DataAccess.Adapters;
using DataAccess.Entity;

namespace BusinessLogic
{
	public class DmThuoc
	{
		protected DmThuocAdapter objDmThuocAdapter = new DmThuocAdapter();
		protected DataAccess.Entity.DmThuoc objDmThuoc = new DataAccess.Entity.DmThuoc();

		public DataAccess.Entity.DmThuoc dmthuoc
		{
			set { objDmThuoc = value; }
			get { return objDmThuoc; }
		}

		public bool KtThuocDuocLieu(string pMahh)
		{
			return objDmThuocAdapter.KtThuocDuocLieu(pMahh);
		}

		public bool KtVTKem(string pMahhKem)
		{
			return objDmThuocAdapter.KtVTKem(pMahhKem);
		}

		public DataTable GetVTKem(string pMahh)
		{
			return objDmThuocAdapter.GetVTKem(pMahh);
		}

		/// <summary>
		/// The three GetThuoc overloads are chosen by argument count. One takes pMahh alone, one
		/// adds pThangkt, pNamkt and pConTon, and the nine-argument form adds the four warehouse
		/// codes, pThangKT, pNamKT, pThanhBH and pTuTruc.
		/// </summary>
		public DataTable GetThuoc(string pMahh)
		{
			return objDmThuocAdapter.GetThuoc(pMahh);
		}

		public DataTable GetThuoc(string pMahh, string pThangkt, string pNamkt, bool pConTon)
		{
			return objDmThuocAdapter.GetThuoc(pMahh, pThangkt, pNamkt, pConTon);
		}

		public DataTable GetThuoc(string pMahh, string pKhoCP, string pKhoCPCha, string pKhoQL, string pKhoDB, string pThangKT, string pNamKT, bool pThanhBH, string pTuTruc)
		{
			return objDmThuocAdapter.GetThuoc(pMahh, pKhoCP, pKhoCPCha, pKhoQL, pKhoDB, pThangKT, pNamKT, pThanhBH, pTuTruc);
		}

		public DataTable GetDSThuoc()
		{
			return objDmThuocAdapter.GetDSThuoc();
		}

		public Hashtable GetTTThuoc(string pMaHH)
		{
			return objDmThuocAdapter.GetTTThuoc(pMaHH);
		}

		public DataTable GetNhom()
		{
			return objDmThuocAdapter.GetNhom();
		}
	}
}
