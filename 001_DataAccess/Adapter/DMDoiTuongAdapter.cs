/*
 * Builds a query over the table named by clsTableName.tbl_dmdoituong and returns all its rows
 * through the inherited GetTable helper on the shared static connection.
 */
using System.Data;
using System.Data.OleDb;

using Npgsql;
using NpgsqlTypes;

namespace DataAccess.Adapter
{
    public class DMDoiTuongAdapter:PgFunctions
    {
        clsTableName oTableName = new clsTableName();
     
        public DMDoiTuongAdapter()
        {
            bsConn = LibraryApp.ClsConnection.conn;
        }
        public DataTable GetDMDoiTuong()
        {
            string pSql = "";
            string tbl_dmdoituong = oTableName.tbl_dmdoituong;
            pSql = "select * from " + tbl_dmdoituong;

            return GetTable(pSql);
        }
    }
}
