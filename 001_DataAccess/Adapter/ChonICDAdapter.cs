/*
 * Reads ICD disease codes, disease groups and classifications, and rewrites the code lists linked
 * to a department. Each instance works on the connection taken from ClsConnection.conn in its
 * constructor. Read methods build SQL text with quoted values passed through EscapeSql, load it
 * with GetTable and set a table name on the result. Write methods open a transaction on that
 * connection and keep it in trans. They replace rows with one delete followed by one insert per
 * row, then commit, or roll back and show the error.
 */
using System;
using Npgsql;
using System.Data;

namespace DataAccess.Adapter
{
	public class ChonICDAdapter : PgFunctions
	{
		/// <summary>
		/// Holds the transaction of the write call in progress; Update, UpdateICDPLBenh and Delete
		/// each start a new one on bsConn before using it.
		/// </summary>
		NpgsqlTransaction trans;

		private clsTableName oTableName = new clsTableName();

		public ChonICDAdapter()
		{
			bsConn = LibraryApp.ClsConnection.conn;
		}

		/// <summary>
		/// Doubles each single quote so a value can sit inside a quoted SQL literal: O'Brien
		/// becomes O''Brien. Null stays null.
		/// </summary>
		private static string EscapeSql(string pValue)
		{
			return pValue == null ? null : pValue.Replace("'", "''");
		}

		/// <summary>
		/// Lấy nhóm ICD
		/// </summary>
		/// <returns></returns>
		public DataTable GetNhomICD()
		{
			DataTable dtResult = null;

			string strSQL = "select * from " + oTableName.tbl_dmnhomicd;

			dtResult = GetTable(strSQL);
			dtResult.TableName = "dmnhomicd";

			return dtResult;
		}

		/// <summary>
		/// Lấy mã bệnh
		/// </summary>
		/// <returns></returns>
		public DataTable GetDMICD(string pMaKhoa)
		{
			DataTable dtResult = new DataTable();
			try
			{
				string strSQL = "";

				// The constant columns ' ' as manhom-free manv and '1' as tt give this list the
				// same columns, in the same order, as GetICDBacSi, where tt is '0', so tt tells
				// which source a row came from.
				strSQL += "   SELECT maicd, tenviet, tenanh, tenrieng, manhom, icd.mapl, tenpl, ' ' as manv, '1' as tt ";
				strSQL += "   FROM " + oTableName.tbl_dmicd + " AS icd ";
				strSQL += "   LEFT JOIN " + oTableName.tbl_dmplbenh + " AS pl ON icd.mapl = pl.mapl ";
				// COALESCE counts a null xoa as 0, so rows with no xoa value are kept and only
				// non-zero ones drop out.
				strSQL += "   WHERE COALESCE(icd.xoa,0) = 0 ";
				// Leaves out codes already linked to department pMaKhoa, so the list holds only
				// codes not yet in that department's list.
				strSQL += "   AND maicd not in (SELECT maicd FROM current.icdchuyenkhoa WHERE madv = '" + EscapeSql(pMaKhoa) + "')";
				strSQL += "   ORDER BY maicd ASC";

				dtResult = GetTable(oTableName.tbl_dmicd, strSQL);
			}
			catch (NpgsqlException ex)
			{
				// Only NpgsqlException is caught, and it is thrown again, so every error still
				// reaches the caller.
				throw ex;
			}

			return dtResult;
		}

		public DataTable GetDMICD_PLBenh(string pMaPL)
		{
			DataTable dtResult = new DataTable();
			try
			{
				string strSQL = " SELECT maicd, tenviet as tenicd " +
								" FROM " + oTableName.tbl_dmicd + " AS icd " +
								" WHERE icd.mapl = '" + EscapeSql(pMaPL) + "'" +
								" ORDER BY maicd ASC";

				dtResult = GetTable(strSQL);
				dtResult.TableName = "dmicd";
			}
			catch (NpgsqlException ex)
			{
				throw ex;
			}

			return dtResult;
		}

		public DataTable GetDMPLBenh()
		{
			DataTable dtResult = new DataTable();
			try
			{
				string strSQL = " SELECT mapl, tenpl " +
								" FROM " + oTableName.tbl_dmplbenh + " AS pl " +
								" ORDER BY mapl ASC";

				dtResult = GetTable(strSQL);
				dtResult.TableName = "dmplbenh";
			}
			catch (NpgsqlException ex)
			{
				throw ex;
			}

			return dtResult;
		}

		public DataTable GetICDBacSi(string pMaNV)
		{
			DataTable dtResult = new DataTable();
			try
			{
				string strSQL = " SELECT maicd, tenviet, tenanh, tenrieng, ' ' as manhom, icd.mapl, tenpl, manv, '0' as tt " +
								" FROM " + oTableName.tbl_icdbacsi + " AS icd " +
								" INNER JOIN " + oTableName.tbl_dmplbenh + " AS pl ON icd.mapl = pl.mapl " +
								" WHERE manv ='" + EscapeSql(pMaNV) + "'" + " ORDER BY maicd";

				dtResult = GetTable(oTableName.tbl_icdbacsi, strSQL);
				dtResult.TableName = "icdbacsi";
			}
			catch
			{
				// Any error ends in null rather than an exception, so callers must check the
				// result for null.
				return null;
			}

			return dtResult;
		}


		public DataTable GetICDChuyenKhoa(string pMaDV)
		{
			DataTable dtResult = new DataTable();
			try
			{
				string strSQL = " SELECT maicd, tenviet, tenanh, tenrieng, ' ' as manhom, icd.mapl, tenpl, madv, '0' as tt " +
								" FROM " + oTableName.tbl_icdchuyenkhoa + " AS icd " +
								" INNER JOIN " + oTableName.tbl_dmplbenh + " AS pl ON icd.mapl = pl.mapl " +
								" WHERE madv ='" + EscapeSql(pMaDV) + "'" + " ORDER BY maicd";

				dtResult = GetTable(oTableName.tbl_icdchuyenkhoa, strSQL);
				dtResult.TableName = "icdbacsi";
			}
			catch
			{
				return null;
			}

			return dtResult;
		}


		public DataTable GetICDPLBenh(string pMaDV, string pMaPL)
		{
			DataTable dtResult = new DataTable();
			try
			{
				// Joins dmicd only to take the Vietnamese name; the inner join drops any code with
				// no match in dmicd.
				string strSQL = " SELECT pl.maicd, tenviet as tenicd, pl.madv, pl.taikhoan, pl.tenmay, pl.ngaydc " +
								" FROM " + oTableName.tbl_plbenhkhoa + " AS pl " +
								" INNER JOIN " + oTableName.tbl_dmicd + " AS dm ON pl.maicd = dm.maicd " +
								" WHERE madv ='" + EscapeSql(pMaDV) + "' " +
									"     and pl.mapl ='" + EscapeSql(pMaPL) + "'" + " ORDER BY maicd";

				dtResult = GetTable(strSQL);
				dtResult.TableName = "plbenhkhoa";
			}
			catch
			{
				return null;
			}

			return dtResult;
		}


		/// <summary>
		/// Replaces the whole code list of department pMaDV. The delete and every insert run under
		/// one transaction, so a failing row also undoes the delete. On failure the error is shown
		/// and false is returned.
		/// </summary>
		public bool Update(DataTable pTable, string pMaDV)
		{
			bool bResult = false;

			trans = bsConn.BeginTransaction();

			try
			{
				// arrField and arrType give the column names and types for PgInsert; their order
				// must match the values array below, one entry each.
				arrField = new string[] { "maicd", "tenviet", "tenanh", "tenrieng", "madv", "mapl" };

				arrType = new NpgsqlTypes.NpgsqlDbType[] {NpgsqlTypes.NpgsqlDbType.Varchar,  NpgsqlTypes.NpgsqlDbType.Varchar,
                                                          NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, 
                                                          NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar};

				PgDelete("madv", oTableName.tbl_icdchuyenkhoa, pMaDV, trans);

				foreach (DataRow row in pTable.Rows)
				{
					PgInsert(arrField, arrType, oTableName.tbl_icdchuyenkhoa,
							  new object[] { row["maicd"], row["tenviet"], row["tenanh"],
                                             row["tenrieng"], pMaDV, row["mapl"] }, trans);
				}
				trans.Commit();

				bResult = true;
			}
			catch (Exception ex)
			{
				trans.Rollback();
				MsgBoxAdv.Error(ex.Message);
			}

			return bResult;
		}

		public bool UpdateICDPLBenh(DataTable pTable, string pMaDV, string pMaPL)
		{
			bool bResult = false;

			trans = bsConn.BeginTransaction();

			try
			{
				arrField = new string[] { "maicd", "madv", "mapl", "taikhoan", "ngaydc", "tenmay" };

				arrType = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar,  NpgsqlTypes.NpgsqlDbType.Varchar,
                                                           NpgsqlTypes.NpgsqlDbType.Varchar,
                                                           NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date,  
                                                           NpgsqlTypes.NpgsqlDbType.Varchar};

				// Unlike Update, this delete goes by a condition text, clearing only the rows for
				// this department and classification pMaPL.
				PgDelete(oTableName.tbl_plbenhkhoa, " madv = '" + EscapeSql(pMaDV) + "' and mapl = '" + EscapeSql(pMaPL) + "'", trans);

				foreach (DataRow row in pTable.Rows)
				{
					// Convert.ToDateTime throws on a DBNull or unreadable ngaydc, which lands in
					// the catch and rolls back the whole batch.
					PgInsert(arrField, arrType, oTableName.tbl_plbenhkhoa,
							  new object[] { row["maicd"], pMaDV, pMaPL,
                                             row["taikhoan"], Convert.ToDateTime(row["ngaydc"]), row["tenmay"] }, trans);
				}

				trans.Commit();

				bResult = true;
			}
			catch (Exception ex)
			{
				trans.Rollback();
				MsgBoxAdv.Error(ex.Message);
			}

			return bResult;
		}

		/// <summary>
		/// Clears every code linked to pMaDV in its own transaction; returns true only if the
		/// commit succeeds.
		/// </summary>
		public bool Delete(string pMaDV)
		{
			bool bResult = false;

			trans = bsConn.BeginTransaction();

			try
			{
				PgDelete("madv", oTableName.tbl_icdchuyenkhoa, pMaDV, trans);
				trans.Commit();

				bResult = true;
			}
			catch (Exception ex)
			{
				trans.Rollback();
				MsgBoxAdv.Error(ex.Message);
			}

			return bResult;
		}

	}
}
