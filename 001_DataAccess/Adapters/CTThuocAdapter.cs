/*
 * Reads the drug lines of a treatment-protocol prescription. One query joins the prescription
 * header to its detail lines and to the drug catalogue, then fills a DataTable through an Npgsql
 * adapter on the shared connection taken from ClsConnection. The constructor must run first so
 * that bsConn is set before any query runs. The command, adapter and table fields are overwritten
 * on every call.
 */
using Npgsql;
using NpgsqlTypes;
using System;
using System.Data;
using System.Data.Common;
using DataAccess.Entity;
using LibraryApp;

namespace DataAccess.Adapters
{
    public class CTThuocAdapter : PgFunctions
    {

        private NpgsqlDataAdapter da;
        private DataTable dt;
        private NpgsqlCommand cmd;
        private clsTableName oTableName = new clsTableName();
        public CTThuocAdapter()
        {
            this.bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Both joins are left joins, so a header with no detail lines still gives one row whose
        /// mahh, tenhh, dvt, soluong and chidinh are null. Any exception makes the method return
        /// null instead of a table, so callers must check for null.
        /// </summary>
        public DataTable GetThuoc(String pMaToa)
        {
            dt = new DataTable();
            try
            {
                String sql = "";
                // An empty code does not mean all prescriptions: it selects only the header whose
                // matoa is '1'.
                if (pMaToa == "")
                {
                    sql = " select pd.ngayuong, pd.chedoan, pd.sinhhoat, pd.ghichu, " +
                        " ct.mahh, tenhh, dvt, ct.soluong, ct.chidinh  " +
                        " from " + clsTableName.tbl_c_toaphacdo + " as pd" +
                        " left join " + clsTableName.tbl_c_ctthuoc + " as ct on pd.matoa = ct.matoa" +
                        " left join " + oTableName.tbl_dmthuoc + " as th on ct.mahh = th.mahh" +
                        " where  pd.matoa = '1'";
                    cmd = new NpgsqlCommand(sql, this.bsConn);
                    da = new NpgsqlDataAdapter(cmd);
                    da.Fill(dt);
                }
                else
                {
                    sql = " select pd.ngayuong, pd.chedoan, pd.sinhhoat, pd.ghichu, " +
                        " ct.mahh, tenhh, dvt, ct.soluong, ct.chidinh  " +
                        " from " + clsTableName.tbl_c_toaphacdo + " as pd" +
                        " left join " + clsTableName.tbl_c_ctthuoc + " as ct on pd.matoa = ct.matoa" +
                        " left join " + oTableName.tbl_dmthuoc + " as th on ct.mahh = th.mahh" +
                        " where pd.matoa =:matoa";
                    cmd = new NpgsqlCommand(sql, this.bsConn);
                    // Any other code is bound as a varchar parameter whose name matches :matoa in
                    // the SQL.
                    cmd.Parameters.Add(new NpgsqlParameter("matoa", NpgsqlDbType.Varchar)).Value = pMaToa;
                    da = new NpgsqlDataAdapter(cmd);
                    da.Fill(dt);
                }
            }
            catch
            {
                return null;
            }
            return dt;
        }
    }
}
