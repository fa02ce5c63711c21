/*
 * Keeps one PhieuTaiNan entity for the caller to fill and hands it to PhieuTaiNanAdapter for
 * insertion; lookups take their keys as arguments instead.
 */
using DataAccess.Adapter;
using DataAccess.Entity;
using System.Data;
namespace BusinessLogic
{
	/// <summary>
	/// Summary description for PhieuTaiNan.
	/// </summary>
	public class PhieuTaiNan
	{
		#region Khoi Tao Classes.

		#region Khia Bao Bien Class.
		protected PhieuTaiNanAdapter objPhieuTaiNanAdapter = new PhieuTaiNanAdapter();
		protected DataAccess.Entity.PhieuTaiNan objPhieuTaiNan = new DataAccess.Entity.PhieuTaiNan();
		#endregion

		#region Khia Bao Quyen Truy Cap Class.
		public DataAccess.Entity.PhieuTaiNan phieutainan
		{
			get
			{
				return objPhieuTaiNan;
			}
			set
			{
				objPhieuTaiNan = value;
			}
		}
		#endregion

		#region Khia Bao Ham Tao Cua Class.
		public PhieuTaiNan()
		{
		}
		#endregion
		#endregion

		#region Cac Ham SU dung

		public DataRow GetPhieuTaiNan(string pMaBn, string pMaKb, string pMaBa)
		{
			return objPhieuTaiNanAdapter.GetPhieuTaiNan(pMaBn, pMaKb, pMaBa);
		}

		/// <summary>
		/// Sends whatever the phieutainan property holds at this moment, so fields must be set, or
		/// the entity replaced, before this call.
		/// </summary>
		public bool InsPhieuTaiNan()
		{
			return objPhieuTaiNanAdapter.InsPhieuTaiNan(objPhieuTaiNan);
		}
		#endregion

	}
}
