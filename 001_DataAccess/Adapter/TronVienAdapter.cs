/*
 * Holds the patient, admission and unit codes, the month strings, the account and machine names
 * for one record, and binds the shared connection for queries run on it. No other members use them
 * yet.
 */
using System;
using Npgsql;
using NpgsqlTypes;
using System.Windows.Forms;
using LibraryApp;

namespace DataAccess.Adapter
{
	public class TronVienAdapter : PgFunctions
	{
		private String strMaBN;
		private String strMaBA;
		private String strMaKB;
		private String strThang;
		private String strTaiKhoan, strTenMay;
		private String strMaHSBA;
		CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();
		clsTableName oTableName = new clsTableName();
		String strThangKT;
		String strNamKT;

		public TronVienAdapter(String pThang, String pThangKT, String pNamKT, String pMaBN, String pMaBA, String pMaKB, String pTaiKhoan, String pTenMay, String pMaHSBA)
		{
			this.strMaBN = pMaBN;
			this.strMaBA = pMaBA;
			this.strMaKB = pMaKB;
			this.strThang = pThang;
            this.strTaiKhoan = pTaiKhoan;
            this.strTenMay = pTenMay;
            this.strMaHSBA = pMaHSBA;
			this.strThangKT = pThangKT;
			this.strNamKT = pNamKT;

			// Takes the shared ClsConnection.conn rather than opening its own, so commands use
			// whatever state that connection is in.
			bsConn = ClsConnection.conn;

		}
	}
}
