/*
 * Reads item history rows for a patient and looks up diagnosis fields by item code. Each history
 * row has the item code, name, unit, quantity, a dd/MM/yyyy date, and a bacsi text that joins the
 * staff name with a diagnosis code and result. One GetLSThuoc overload filters by visit date and
 * the other by a record code. All three methods reuse the instance fields cmd and da, and both
 * overloads reuse dt, so one adapter instance should not run these queries at the same time. Each
 * method returns null, not an empty table, when anything throws.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Transactions;

using Npgsql;
using NpgsqlTypes;

namespace DataAccess.Adapter
{
    public class HDXNAdapter : PgFunctions
    {
        /// <summary>
        /// Both GetLSThuoc overloads replace this on each call, so a table returned earlier is no
        /// longer referenced here.
        /// </summary>
        DataTable dt;
        NpgsqlCommand cmd;
        NpgsqlDataAdapter da;

        clsTableName oTableName = new clsTableName();
        CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();
        public HDXNAdapter()
        {
            bsConn = LibraryApp.ClsConnection.conn;
        }
        /// <summary>
        /// Joins exam rows to detail rows on patient and on makb = makh, then to the item and staff
        /// tables; the bacsi column takes the exam's diagnosis code and result.
        /// </summary>
        public DataTable GetLSThuoc(string pMaBN, DateTime pNgay)
        {
            dt = new DataTable();
            try
            {
                string pSQL = " SELECT ps.mahh, tenhh, dvt, soluong,        cast(to_char(ps.ngayhd, 'dd/MM/yyyy') as varchar) as ngayhd,       (nv.holot || ' ' || nv.ten ||' (Chẩn đoán: ['|| maicd ||'] ' ||kqcdoan ||')') as bacsi " +
                             " FROM " + oTableName.tbl_c_khambenh + " AS kb " +
                             " INNER JOIN " + oTableName.tbl_c_pshdxn + " AS ps ON (kb.mabn = PS.mabn and kb.makb = ps.makh) " +
                             " INNER JOIN " + oTableName.tbl_dmthuoc + " AS th ON ps.mahh = th.mahh " +
                             " INNER JOIN " + oTableName.tbl_dmnhanvien + " AS nv ON kb.manv = nv.manv " +
                             " WHERE ps.mabn = :mabn AND current.isnull(ps.xoa,0) = 0 " +
                             "     AND (kb.ngaykcb::date) =:ngaykcb  " ;

                cmd = new NpgsqlCommand(pSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                cmd.Parameters.Add(new NpgsqlParameter("ngaykcb", NpgsqlDbType.Date)).Value = pNgay;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch
            {
                // Any failure gives null instead of an empty table, so callers must check for null
                // before reading rows.
                return null;
            }
            return dt;
        }
        /// <summary>
        /// Matches detail rows on patient and maba = makh, and takes the doctor from the voucher
        /// row joined on sohd, ngayhd, mabn and makh. The diagnosis comes from the nt row.
        /// </summary>
        public DataTable GetLSThuoc(string pMaBN, string pMaBA, int pNoiTru)
        {
            dt = new DataTable();
            try
            {
                string pSQL = " SELECT ps.mahh, tenhh, dvt, soluong,        cast(to_char(ps.ngayhd, 'dd/MM/yyyy') as varchar) as ngayhd,       (nv.holot || ' ' || nv.ten ||' (Chẩn đoán: ['|| nt.maicd ||'] ' || nt.kqcdoan ||')') as bacsi " +
                                " FROM " + oTableName.tbl_c_bnnoitru + " AS nt " +
                                " INNER JOIN " + oTableName.tbl_c_pshdxn + " AS ps ON (nt.mabn = ps.mabn and nt.maba = ps.makh) " +
                                " INNER JOIN " + oTableName.tbl_c_chungtu + " AS ct ON ps.sohd = ct.sohd and ps.ngayhd = ct.ngayhd and ps.mabn = ct.mabn and ps.makh = ct.makh " +
                                " INNER JOIN " + oTableName.tbl_dmthuoc + " AS th ON ps.mahh = th.mahh " +
                                " INNER JOIN " + oTableName.tbl_dmnhanvien + " AS nv ON ct.manv = nv.manv " +
                                " WHERE ps.mabn=:mabn AND ps.makh=:maba AND current.isnull(ps.xoa,0) = 0 ";
                cmd = new NpgsqlCommand(pSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaBA;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// A null argument is bound as an empty string, and the column is wrapped in COALESCE. A
        /// null mahh therefore matches rows whose mahh is null or empty.
        /// </summary>
        public DataTable getChongCD(string mahh)
        {
            string sql = "";
            // This local dt shadows the field, so this method leaves the field dt untouched.
            DataTable dt = new DataTable();
            try
            {
                sql += " SELECT ktmaicd, ktkqcdoan ";
                sql += " FROM current.dmtoathuoc ";
                sql += " WHERE COALESCE(mahh, '') = :mahh";
                sql += " ";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mahh", NpgsqlDbType.Varchar)).Value = mahh ?? "";
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return null;
            }
            return dt;
        }
    }
}
