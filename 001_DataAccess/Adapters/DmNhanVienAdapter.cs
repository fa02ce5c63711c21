/*
 * Reads and updates staff records in the staff table over the connection object taken from
 * ClsConnection at construction. Lookup methods build SQL with table names from clsTableName and
 * either pass it to the inherited GetOneRowH helper or run it directly through Npgsql. UpdatePass
 * writes through the inherited PgUpdate inside its own transaction. The command, adapter, table
 * and entity fields are overwritten by every call and hold only the objects of the latest one.
 */
using System;
using System.Collections;
using System.Data;
using LibraryApp;
using Npgsql;
using NpgsqlTypes;
using DataAccess.Entity;

namespace DataAccess.Adapters
{
    public class DmNhanVienAdapter : PgFunctions, IAdapter
    {
        /// <summary>
        /// Transaction of the latest UpdatePass call, kept in a field so the catch block can roll
        /// it back.
        /// </summary>
        private NpgsqlTransaction trans;
        private NpgsqlDataAdapter ad;
        private DataTable dt;
        private NpgsqlCommand cmd;
        private DmNhanVien dmnhanvien;
        private clsTableName oTableName = new clsTableName();

        /// <summary>
        /// Reuses the process-wide connection object rather than opening a new one, so every
        /// command here runs on that shared connection.
        /// </summary>
        public DmNhanVienAdapter()
        {
            bsConn = LibraryApp.ClsConnection.conn;
        }

        /// <summary>
        /// Looks up an active account (trangthai = '1') by the entity's Taikhoan. The password
        /// column is only selected here and is not compared in SQL.
        /// </summary>
        public Hashtable ktLogin(IEntity entity)
        {
            dmnhanvien = (DmNhanVien)entity;
            return GetOneRowH("SELECT manv, holot, ten, taikhoan, matkhau "
                                + " FROM " + oTableName.tbl_dmnhanvien,
                                "taikhoan", dmnhanvien.Taikhoan, "trangthai = '1'");
        }

        /// <summary>
        /// Same lookup as ktLogin, but keyed by the entity's Manv instead of the account name.
        /// </summary>
        public Hashtable ktNhanVien(IEntity entity)
        {
            dmnhanvien = (DmNhanVien)entity;
            string bsSql = " SELECT manv, holot, ten, taikhoan, matkhau "
                                + " FROM " + oTableName.tbl_dmnhanvien;
            return GetOneRowH(bsSql, "manv", dmnhanvien.Manv, "trangthai = '1'");
        }

        /// <summary>
        /// Returns chuky as a raw object: null when no row matches and DBNull when the column is
        /// empty. A null pMaNv is sent as DBNull, and manv = NULL matches no row, so the result is
        /// then null.
        /// </summary>
        public object getChuKy(string pMaNv)
        {
            string bsSql = " SELECT chuky "
                                + " FROM " + oTableName.tbl_dmnhanvien + " WHERE manv = :manv";
            cmd = new NpgsqlCommand(bsSql, bsConn);
            cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = (object)pMaNv ?? DBNull.Value;
            return cmd.ExecuteScalar();
        }

        /// <summary>
        /// Lists active staff with duockham = '1' who have no active lichtruc entry for the given
        /// machine name and module. Any error is swallowed and reported as null, so callers must
        /// tell null (failure) apart from an empty table (no matching staff).
        /// </summary>
        public DataTable GetDsBacSi(string pTenMay, string pModule)
        {
            dt = new DataTable();
            try
            {
                string bsSql = " SELECT * FROM " + oTableName.tbl_dmnhanvien + " WHERE trangthai = '1' "
                                + "  AND duockham = '1' "
                                + " AND manv NOT IN (SELECT manv "
                                + "                  FROM " + oTableName.tbl_lichtruc
                                + "                  WHERE trangthai = '1' "
                                + "                       AND tenmay = :tenmay"
                                + "                       AND module = :module)";
                cmd = new NpgsqlCommand(bsSql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("tenmay", NpgsqlDbType.Varchar)).Value = pTenMay;
                cmd.Parameters.Add(new NpgsqlParameter("module", NpgsqlDbType.Varchar)).Value = pModule;
                ad = new NpgsqlDataAdapter(cmd);
                ad.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Works like GetDsBacSi but is limited to one unit. The single madv parameter fills both
        /// the outer filter and the subquery, so the exclusion only considers lichtruc rows of that
        /// same unit and module.
        /// </summary>
        public DataTable GetDsBacSiTaiKhoa(string pModule, string pMaDV)
        {
            dt = new DataTable();
            try
            {
                string bsSql = " SELECT * FROM " + oTableName.tbl_dmnhanvien + " WHERE trangthai = '1' "
                                + "  AND duockham = '1'"
                                + " AND madv =:madv "
                                + " AND manv NOT IN (SELECT manv "
                                + "                  FROM " + oTableName.tbl_lichtruc
                                + "                  WHERE trangthai = '1' "
                                + "                        AND madv = :madv"
                                + "                       AND module = :module)";
                cmd = new NpgsqlCommand(bsSql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlDbType.Varchar)).Value = pMaDV;
                cmd.Parameters.Add(new NpgsqlParameter("module", NpgsqlDbType.Varchar)).Value = pModule;
                ad = new NpgsqlDataAdapter();
                ad.SelectCommand = cmd;
                ad.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Sets the password of the staff row whose manv matches, inside a dedicated transaction.
        /// manv is both the key and one of the written fields, so it is written back with its own
        /// value. On failure the transaction is rolled back and the exception is rethrown, so the
        /// method either returns true or throws.
        /// </summary>
        public bool UpdatePass(IEntity entity)
        {
            bool result = false;
            try
            {
                // The transaction starts before the cast, so a wrong entity type also goes through
                // the rollback path.
                trans = bsConn.BeginTransaction();
                dmnhanvien = (DmNhanVien)entity;
                TableName = oTableName.tbl_dmnhanvien;
                arrField = new String[] { "manv", "matkhau" };
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, 
                                                       NpgsqlDbType.Varchar };
                PgUpdate(TableName, new String[] { "manv" }, arrField, arrType,
                          new object[] {
                                         dmnhanvien.Manv,
                                         dmnhanvien.Matkhau }, trans);

                trans.Commit();
                result = true;
            }
            catch (Exception e)
            {
                trans.Rollback();
                throw e;
            }
            return result;
        }

        

        #region IAdapter Members

        public bool Insert(IEntity entity)
        {
            bool result = false;
            
            return result;
        }

        public bool Update(IEntity entity)
        {
            bool result = false;
            
            return result;
        }

        public bool Delete(IEntity entity)
        {
            bool result = false;
            
            return result;
        }

        #endregion
    }
}
