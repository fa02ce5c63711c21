/*
 * Reads rows from current.dmbenhvien and current.dmtinh, and adds rows to current.dmbenhvien,
 * using helpers inherited from PgFunctions over the connection taken from ClsConnection. Lookups
 * pass a select, key column and key value to GetOneRow, while Insert checks for an existing mabv
 * before writing inside its own transaction.
 */
using System;
using System.Collections;
using System.Data;
using LibraryApp;
using Npgsql;
using System.Data.Sql;
using System.Data.SqlClient;
using DataAccess.Entity;

namespace DataAccess.Adapter
{
    public class BenhVienAdapter : PgFunctions, IEntity
    {
        private NpgsqlTransaction trans;
        private NpgsqlDataAdapter da;
        private DataTable dt;
        private NpgsqlCommand cmd;
        private BenhVien benhvien;

        public BenhVienAdapter()
        {
            bsConn = ClsConnection.conn;
        }

        public ArrayList GetBenhVien(string pMabv)
        {
            return GetOneRow("select mabv, tenbv from current.dmbenhvien ", "mabv", pMabv);
        }

        public ArrayList GetTinh(string pMatinh)
        {
            return GetOneRow("select matinh, tentinh from current.dmtinh", "matinh", pMatinh);
        }

        public bool Insert(IEntity entity)
        {
            bool bflag = false;
            try
            {
                trans = bsConn.BeginTransaction();
                benhvien = (BenhVien)entity;
                TableName = "current.dmbenhvien";
                arrField = new String[] { "mabv", "tenbv", "xoa" };
                arrType = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric };

                // When GetBenhVien finds a row, the insert is skipped but the transaction still
                // commits and Insert returns true.
                if (GetBenhVien(benhvien.Mabv) == null)
                {
                    // Values match arrField and arrType by position, so the numeric xoa column
                    // receives 2.
                    this.PgInsert(TableName, arrField, arrType, new Object[] { benhvien.Mabv, benhvien.Tenbv, 2 }, trans);
                }
                trans.Commit();
                bflag = true;
            }
            catch (Exception ex)
            {
                // Any failure undoes the transaction and passes the exception on to the caller.
                trans.Rollback();
                throw ex;
            }
            finally
            {
                trans.Dispose();
            }
            return bflag;
        }

    }
}
