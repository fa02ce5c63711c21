/*
 * Sets trangthai on the tbl_c_phacdo rows matching a maicd code, in a transaction of its own on
 * the shared connection from ClsConnection.conn.
 */
using System;
using Npgsql;
using LibraryApp;

namespace DataAccess.Adapters
{
    public class PhacDoAdapter : PgFunctions
    {
        private NpgsqlTransaction trans;
        private NpgsqlCommand cmd;

        public PhacDoAdapter()
        {
            bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Every row with this maicd gets the new value; zero matching rows still commits and
        /// returns true. Errors are rethrown, and the finally block disposes the transaction in
        /// both cases.
        /// </summary>
        public bool Update(string pMaicd, int pTrangThai)
        {
            bool bRes = false;
            try
            {
                trans = bsConn.BeginTransaction();
                string strSql = " update " + clsTableName.tbl_c_phacdo
                              + " set trangthai=:trangthai where maicd=:maicd ";
                cmd = new NpgsqlCommand(strSql, bsConn, trans);
                cmd.Parameters.Add("maicd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaicd;
                cmd.Parameters.Add("trangthai", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTrangThai;
                cmd.ExecuteNonQuery();
                trans.Commit();
                bRes = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (trans != null) trans.Dispose();
            }
            return bRes;
        }
    }
}
