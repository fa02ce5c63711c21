/*
 * Reads and writes code-keyed records made of one header row in tbl_c_toaphacdo and item lines in
 * tbl_c_ctthuoc, plus links to staff in tbl_c_toabacsi. Read methods fill a fresh DataTable per
 * call and return null on any error. Insert, Update and Delete each open a transaction on the
 * shared connection and use the inherited PgInsert, PgUpdate and PgDelete helpers, so header and
 * lines change together or not at all. GetMaToa builds a new code from a database function for use
 * as matoa.
 */
using System;
using System.Data;
using LibraryApp;
using System.Linq;
using Npgsql;
using NpgsqlTypes;
using DataAccess.Entity;

namespace DataAccess.Adapters
{
    public class ToaPhacDoAdapter : PgFunctions
    {
        private NpgsqlTransaction trans;
        private NpgsqlDataAdapter da;
        private DataTable dt;
        private NpgsqlCommand cmd;
        private ToaPhacDo toaphacdo;

        public ToaPhacDoAdapter()
        {
            bsConn = LibraryApp.ClsConnection.conn;
        }

        /// <summary>
        /// Returns every header row ordered by code, or null if the query fails.
        /// </summary>
        public DataTable GetPhacDo()
        {
            dt = new DataTable();
            try
            {
                string bsSql = " select pd.matoa, pd.tentoa, pd.diengiai, pd.ngayuong, pd.chedoan, pd.sinhhoat, pd.ghichu "
                                + " from " + clsTableName.tbl_c_toaphacdo + " as pd "
                                + " order by pd.matoa";
                cmd = new NpgsqlCommand(bsSql, bsConn);
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Returns the item lines of one code with tenhh and dvt from current.dmthuoc, and repeats
        /// the header's ngayuong, chedoan, sinhhoat and ghichu on each line. The comma joins are
        /// inner joins, so a line whose mahh has no match in dmthuoc is left out. The parameter
        /// type is inferred from the string value.
        /// </summary>
        public DataTable GetThuocToaPhatDo(string pMaToa)
        {
            dt = new DataTable();
            try
            {
                string bsSql = " select ctt.mahh,th.tenhh, th.dvt, ctt.soluong,"
                    + "pd.ngayuong,pd.chedoan,pd.sinhhoat,pd.ghichu, ctt.chidinh "
                                + " FROM " + clsTableName.tbl_c_ctthuoc + " as ctt, " + clsTableName.tbl_c_toaphacdo + " as pd, "
                                + " current.dmthuoc th "
                                + " WHERE ctt.matoa = pd.matoa       "
                                + " AND ctt.mahh = th.mahh       "
                                + " AND pd.matoa = :matoa";
                cmd = new NpgsqlCommand(bsSql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("matoa", pMaToa));
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Returns every header, not only those linked to pManv. The manv test sits in the join
        /// condition, so unlinked headers still appear, with manv passed through current.isnull
        /// with an '' fallback and stt null. In PostgreSQL ascending order null stt sorts last, so
        /// linked headers come first in their stt order.
        /// </summary>
        public DataTable GetPhacDoBacSi(string pManv)
        {
            dt = new DataTable();
            try
            {
                string bsSql = " select pd.matoa, pd.tentoa, pd.diengiai, pd.ngayuong, pd.chedoan, pd.sinhhoat, pd.ghichu, current.isnull(bs.manv,'') as manv, bs.stt "
                                + " from " + clsTableName.tbl_c_toaphacdo + " as pd "
                                + " left join " + clsTableName.tbl_c_toabacsi + " as bs "
                                + " on pd.matoa = bs.matoa and  manv=:manv order by bs.stt";
                cmd = new NpgsqlCommand(bsSql, bsConn);
                cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = pManv;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Reads the link rows of one staff member straight from tbl_c_toabacsi, using the copies
        /// of the instruction fields stored there, ordered by stt.
        /// </summary>
        public DataTable GetToaMauBacSi(string pManv)
        {
            dt = new DataTable();
            try
            {
                string bsSql = " select manv, matoa, diengiai, idtoabs, stt, ngayuong, chedoan, sinhhoat, ghichu from " + clsTableName.tbl_c_toabacsi
                                + " where manv =:manv order by stt";
                cmd = new NpgsqlCommand(bsSql, bsConn);
                cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = pManv;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// With no manv filter, a header linked to several staff members appears once per link, and
        /// an unlinked header appears once with manv ''. The clause where 1=1 adds no condition.
        /// </summary>
        public DataTable GetPhacDoView()
        {
            dt = new DataTable();
            try
            {
                string bsSql = " select pd.matoa, pd.tentoa, pd.diengiai, pd.ngayuong, pd.chedoan, pd.sinhhoat, pd.ghichu, current.isnull(bs.manv, '') as manv "
                                + " from " + clsTableName.tbl_c_toaphacdo + " as pd "
                                + " left join " + clsTableName.tbl_c_toabacsi + " as bs "
                                + " on pd.matoa = bs.matoa where 1=1";
                cmd = new NpgsqlCommand(bsSql, bsConn);
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Builds a code from pTienTo followed by the current.getmax result, left-padded with zeros
        /// to pLength. Prefixing "0" turns a null or empty result into 0. For example, a result of
        /// 12 with prefix PD and length 5 gives "PD00012", and a null result gives "PD00000".
        /// PadLeft only adds characters, so a longer number is not cut.
        /// </summary>
        public string GetMaToa(string pTienTo, int pLength)
        {
            decimal ldcMaxTT;
            ldcMaxTT = 0;
            string lstrMatt = "";
            try
            {

                string bsSql = "SELECT current.getmax('matoa','" + clsTableName.tbl_c_toaphacdo + "', :tiento, :length)";
                cmd = new NpgsqlCommand(bsSql, bsConn);
                cmd.Parameters.Add("tiento", NpgsqlDbType.Varchar).Value = pTienTo;
                cmd.Parameters.Add("length", NpgsqlDbType.Numeric).Value = pLength;
                ldcMaxTT = Convert.ToDecimal("0" + cmd.ExecuteScalar()?.ToString());
                lstrMatt = ldcMaxTT.ToString();
                lstrMatt = pTienTo + lstrMatt.PadLeft(pLength, '0');
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return lstrMatt;
        }

        #region IAdapter Members

        /// <summary>
        /// Writes the header row and then one line per row of Toathuoc, each line stamped with the
        /// entity's Matoa. Commit happens only after the last line insert, so a failure on any line
        /// also rolls back the header. The exception is then rethrown, so the method returns true
        /// or throws.
        /// </summary>
        public bool Insert(IEntity entity)
        {
            bool result = false;
            toaphacdo = (ToaPhacDo)entity;
            try
            {
                trans = bsConn.BeginTransaction();
                TableName = clsTableName.tbl_c_toaphacdo;
                arrField = new string[] {  "matoa", "tentoa", "diengiai", "ngayuong",
                    "chedoan", "sinhhoat", "ghichu" };
                // Types line up by position with arrField, and ngayuong is sent as an integer.
                arrType = new NpgsqlDbType[] { 
                        NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                        NpgsqlDbType.Integer, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                        NpgsqlDbType.Varchar };

                PgInsert(arrField, arrType, TableName,
                    new object[] {                                           
						toaphacdo.Matoa,
						toaphacdo.Tentoa,
                        toaphacdo.Diengiai,
                        toaphacdo.Ngayuong,
                        toaphacdo.Chedoan,
                        toaphacdo.Sinhhoat,
                        toaphacdo.Ghichu }, trans);

                TableName = clsTableName.tbl_c_ctthuoc;
                string[] arrField1 = new string[] {  "mahh", "soluong", "chidinh", "matoa" };
                NpgsqlDbType[] arrType1 = new NpgsqlDbType[] { 
                        NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, 
                        NpgsqlDbType.Varchar };

                // Toathuoc must have mahh, soluong and chidinh columns, otherwise the indexer
                // throws and the whole insert is rolled back. An empty table yields a header with
                // no lines.
                foreach (DataRow r in toaphacdo.Toathuoc.Rows)
                {
                    PgInsert(arrField1, arrType1, TableName,
                        new object[] {                                           
						r["mahh"],
						r["soluong"],
                        r["chidinh"],					
                        toaphacdo.Matoa }, trans);
                }

                trans.Commit();
                result = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Updates the header keyed by matoa, then replaces all of its lines: existing lines for
        /// the code are deleted and the current Toathuoc rows are reinserted. Lines removed from
        /// the table therefore disappear from the database. All steps share one transaction.
        /// </summary>
        public bool Update(IEntity entity)
        {
            bool result = false;
            toaphacdo = (ToaPhacDo)entity;
            try
            {
                trans = bsConn.BeginTransaction();
                TableName = clsTableName.tbl_c_toaphacdo;
                arrField = new string[] {  "matoa", "tentoa", "diengiai", "ngayuong",
                    "chedoan", "sinhhoat", "ghichu" };
                arrType = new NpgsqlDbType[] { 
                        NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                        NpgsqlDbType.Integer, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                        NpgsqlDbType.Varchar };

                PgUpdate(TableName, new String[] { "matoa" }, arrField, arrType,
                    new object[] {                                           
						toaphacdo.Matoa,
						toaphacdo.Tentoa,
                        toaphacdo.Diengiai,
                        toaphacdo.Ngayuong,
                        toaphacdo.Chedoan,
                        toaphacdo.Sinhhoat,
                        toaphacdo.Ghichu }, trans);

                TableName = clsTableName.tbl_c_ctthuoc;
                // The delete must come before the reinserts. Otherwise stored lines would be
                // duplicated, or, if it ran afterwards, the new lines would be removed too.
                PgDelete("matoa", TableName, toaphacdo.Matoa, trans);

                string[] arrField1 = new string[] {  "mahh", "soluong", "chidinh", "matoa" };
                NpgsqlDbType[] arrType1 = new NpgsqlDbType[] { 
                        NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, 
                        NpgsqlDbType.Varchar };

                foreach (DataRow r in toaphacdo.Toathuoc.Rows)
                {
                    PgInsert(arrField1, arrType1, TableName,
                        new object[] {                                           
						r["mahh"],
						r["soluong"],
                        r["chidinh"],					
                        toaphacdo.Matoa }, trans);
                }

                trans.Commit();
                result = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Removes the lines first and the header second within one transaction, so either both are
        /// gone or neither is. Link rows in tbl_c_toabacsi are not touched here.
        /// </summary>
        public bool Delete(IEntity entity)
        {
            bool result = false;
            toaphacdo = (ToaPhacDo)entity;
            try
            {
                trans = bsConn.BeginTransaction();
                PgDelete("matoa", clsTableName.tbl_c_ctthuoc, toaphacdo.Matoa, trans);
                PgDelete("matoa", clsTableName.tbl_c_toaphacdo, toaphacdo.Matoa, trans);

                trans.Commit();
                result = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return result;
        }

        #endregion
    }
}
