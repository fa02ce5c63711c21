/*
 * Builds a TronVienAdapter from its nine constructor strings, in the same order, and exposes no
 * other members.
 */
using DataAccess;
using DataAccess.Adapter;

namespace BusinessLogic.Classes
{
	public class TronVien
	{
		private TronVienAdapter objTronVienAdapter;

		public TronVien(string pThang, string pThangKT, string pNamKT, string pMaBN, string pMaBA, string pMaKB, string pTaiKhoan, string pTenMay, string pMaHSBA)
		{
			objTronVienAdapter = new TronVienAdapter(pThang, pThangKT, pNamKT, pMaBN, pMaBA, pMaKB, pTaiKhoan, pTenMay, pMaHSBA);
		}
	}
}
