using System.Data;
using Npgsql;

namespace DataAccess
{
    public class NpgsqlHelper
    {
        /// <summary>
        /// Các dòng của một câu truy vấn dưới dạng DataTable
        /// </summary>
        public static DataTable ExecuteDataTable(NpgsqlConnection pConn, CommandType pType, string pSQL)
        {
            DataTable dt = new DataTable();
            using (NpgsqlCommand cmd = new NpgsqlCommand(pSQL, pConn))
            {
                cmd.CommandType = pType;
                // Fill opens a closed connection and closes it again, and leaves an open one open.
                // A query with no rows still returns a table with its columns.
                new NpgsqlDataAdapter(cmd).Fill(dt);
            }
            return dt;
        }
    }
}
