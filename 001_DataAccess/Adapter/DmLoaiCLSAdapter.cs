/*
 * Provides two reads on the shared static connection, each passing a table name and an empty
 * string to the inherited GetTable overload.
 */
using System.Data;
using System.Data.OleDb;

using Npgsql;
using NpgsqlTypes;

namespace DataAccess.Adapter
{
    public class DmLoaiCLSAdapter:PgFunctions
    {
        public DmLoaiCLSAdapter()
        {
            bsConn = LibraryApp.ClsConnection.conn;
        }
        public DataTable GetLoaiCLS()
        {
            return GetTable("dmloaicls", "");
        }
        public DataTable GetKhoCLS()
        {
            return GetTable("dmkhocls", "");
        }
    }
}
