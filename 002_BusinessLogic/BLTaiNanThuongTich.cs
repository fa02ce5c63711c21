/*
 * Exposes two report queries that pass their arguments unchanged to one adapter instance created
 * with the object, returning its DataTable results without any check, catch or change in this
 * layer.
 */
using System;
using DataAccess;
using DataAccess.Adapter;
using DataAccess.Entity;
using System.Data;

namespace BusinessLogic
{
	public class BLTaiNanThuongTich
	{
		AdapterTaiNanThuongTich objAdapterTaiNanThuongTich = new AdapterTaiNanThuongTich();
		public DataTable GetBaoCaoTK_TNTT(string pTuThang, string pTuNam, string pDenThang, string pDenNam)
		{
			return this.objAdapterTaiNanThuongTich.GetBaoCaoTK_TNTT(pTuThang, pTuNam, pDenThang, pDenNam);
		}

		public DataTable GetData(string thangkt, string namkt, DateTime tungay, DateTime denngay, string arrDoiTuong, bool tngt)
		{
			return objAdapterTaiNanThuongTich.GetData(thangkt, namkt, tungay, denngay, arrDoiTuong, tngt);
		}
	}
}
