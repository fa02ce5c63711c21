/*
 * Reads system settings and server time on the shared static connection. GetSystem sends a
 * two-column query to the inherited GetColToH, which returns a Hashtable, and GetTimeSystem
 * returns the database server's CURRENT_TIMESTAMP as an object.
 */
using System.Collections;

using Npgsql;
using NpgsqlTypes;

namespace DataAccess.Adapter
{
    public class HeThongAdapter : PgFunctions,IEntity
    {
        private NpgsqlCommand cmd;
        clsTableName ClsTableName = new clsTableName();
        public HeThongAdapter()
        {
            bsConn = LibraryApp.ClsConnection.conn;
        }
        public Hashtable GetSystem()
        {
            string pSql = " select tents, giatri from " + ClsTableName.tbl_system;
            return GetColToH(pSql);
        }
        /// <summary>
        /// Hàm lấy ngày giờ từ máy chủ
        /// </summary>
        public object GetTimeSystem()
        {
            string pSql = "select CURRENT_TIMESTAMP";
            cmd = new NpgsqlCommand(pSql, bsConn);
            // ExecuteScalar needs bsConn to be open already, and it returns the first column of
            // the first row.
            return cmd.ExecuteScalar();
        }
    }
}
