/*
 * Queries the ICD disease catalogue on the shared connection. The list methods build SQL from
 * table names held in clsTableName and hand it to the inherited GetTable. GetICD joins each code
 * to its group and its disease class and adds a blank manv column and a zero stt column, while the
 * two protocol methods keep only codes whose protocol row has trangthai 1 or 0. FindICD passes
 * single-row lookups to GetOneRow, and KtGiaTri1Nam runs a scalar query directly. Npgsql errors in
 * the list methods are rethrown to the caller rather than swallowed.
 */
using System;
using System.Collections;
using System.Data;
using Npgsql;
using LibraryApp;
using DataAccess.Entity;

namespace DataAccess.Adapters
{
    public class DmICDAdapter : PgFunctions
    {
        private NpgsqlCommand cmd;
        private DataTable dt;
        private DmICD dmicd;
        private clsTableName oTableName = new clsTableName();
        public DmICDAdapter()
        {
            this.bsConn = ClsConnection.conn;
            dmicd = new DmICD();
        }

        /// <summary>
        /// The inner joins drop any code whose group or class is missing from its lookup table.
        /// Rows come back sorted by maicd ascending.
        /// </summary>
        public DataTable GetICD()
        {
            try
            {
                dt = new DataTable();
                String sql = " SELECT maicd, tenviet, tenanh, icd.manhom, nhom.tennhom, icd.mapl, tenpl, ' ' as manv, (0::DECIMAL) as stt " +
                    " FROM " + oTableName.tbl_dmicd + " AS icd " +
                    " INNER JOIN " + oTableName.tbl_dmnhomicd + " AS nhom ON icd.manhom = nhom.manhom " +
                    " INNER JOIN " + oTableName.tbl_dmplbenh + " AS pl ON icd.mapl = pl.mapl " +
                    " ORDER BY maicd ASC";

                dt = this.GetTable(sql);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        public DataTable GetPhatDo()
        {
            try
            {
                dt = new DataTable();
                // The WHERE test on pd.trangthai discards rows that have no protocol match, so
                // despite the left join only codes with a protocol of status 1 come back.
                String sql = " SELECT icd.maicd, tenviet, tenanh, manhom, icd.mapl, tenpl, pd.trangthai" +
                    " FROM " + oTableName.tbl_dmicd + " AS icd " +
                    " LEFT JOIN " + oTableName.tbl_dmplbenh + " AS pl ON icd.mapl = pl.mapl " +
                    " LEFT JOIN " + clsTableName.tbl_c_phacdo + " AS pd ON icd.maicd = pd.maicd " +
                    " WHERE pd.trangthai = 1 ORDER BY icd.maicd ASC";

                dt = this.GetTable(sql);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Runs the same query as GetPhatDo but keeps protocol rows with trangthai 0.
        /// </summary>
        public DataTable GetPhatDo0()
        {
            try
            {
                dt = new DataTable();
                String sql = " SELECT icd.maicd, tenviet, tenanh, manhom, icd.mapl, tenpl, pd.trangthai" +
                    " FROM " + oTableName.tbl_dmicd + " AS icd " +
                    " LEFT JOIN " + oTableName.tbl_dmplbenh + " AS pl ON icd.mapl = pl.mapl " +
                    " LEFT JOIN " + clsTableName.tbl_c_phacdo + " AS pd ON icd.maicd = pd.maicd " +
                    " WHERE pd.trangthai = 0 ORDER BY icd.maicd ASC";

                dt = this.GetTable(sql);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// Looks the code up in the doctor-specific ICD table, restricted to the given staff code.
        /// A null pMabs becomes an empty string, and each single quote is doubled so that the value
        /// stays inside its SQL literal.
        /// </summary>
        public ArrayList FindICD(string pMaICD, string pMabs)
        {
            return this.GetOneRow(@"SELECT maicd, tenviet, tenrieng FROM " + oTableName.tbl_icdbacsi, "maicd", pMaICD, "manv = '" + (pMabs ?? "").Replace("'", "''") + "'");
        }

        /// <summary>
        /// FindICD - GetOneRow
        /// </summary>
        public ArrayList FindICD(String pMaICD)
        {
            return this.GetOneRow(@"SELECT maicd, tenviet FROM " + oTableName.tbl_dmicd, "maicd", pMaICD);
        }

        /// <summary>
        /// Returns true when the code is marked giatri1nam = 1 in the catalogue and also appears in
        /// the chuyenvien table. ExecuteScalar gives null when no row matches, and Convert.ToString
        /// turns that into an empty string, so no match yields false. Errors are not caught here.
        /// </summary>
        public bool KtGiaTri1Nam(String pMaICD)
        {
            String sSQL = @" SELECT cv.maicd FROM " + oTableName.tbl_c_chuyenvien + " as cv " +
                         @" INNER JOIN " + oTableName.tbl_dmicd + " as cd ON cd.maicd = cv.maicd" +
                         @" WHERE cd.giatri1nam = 1 " +
                         @" AND cd.maicd = :maicd ";
            cmd = new NpgsqlCommand(sSQL, this.bsConn);
            cmd.Parameters.AddWithValue("maicd", pMaICD);
            String i = Convert.ToString(cmd.ExecuteScalar());
            return (i != "");
        }
    } 
}
