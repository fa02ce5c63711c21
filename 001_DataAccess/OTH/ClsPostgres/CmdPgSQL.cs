using System;
using Npgsql;
using LibraryApp;

namespace OTH.ClsPostgres
{
    public class CmdPgSQL
    {
        /// <summary>
        /// Giá trị đầu tiên của câu truy vấn, dạng chuỗi (rỗng nếu không có dòng)
        /// </summary>
        public static string GetString(string pSQL)
        {
            // Convert.ToString gives "" for both no row (null) and a NULL value (DBNull).
            using (NpgsqlCommand cmd = new NpgsqlCommand(pSQL, ClsConnection.conn))
                return Convert.ToString(cmd.ExecuteScalar());
        }
    }
}
