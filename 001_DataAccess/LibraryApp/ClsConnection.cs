using System.Configuration;
using System.Data;
using Npgsql;

namespace LibraryApp
{
    /// <summary>
    /// Kết nối dùng chung: mở từ chuỗi kết nối "dbhospital" trong file .config của chương trình gọi
    /// </summary>
    public class ClsConnection
    {
        private static NpgsqlConnection _conn;

        /// <summary>
        /// One connection shared by the whole process. It is created on first use, and any state
        /// other than Open triggers Open before it is returned.
        /// </summary>
        public static NpgsqlConnection conn
        {
            get
            {
                if (_conn == null)
                    _conn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["dbhospital"].ConnectionString);
                if (_conn.State != ConnectionState.Open)
                    _conn.Open();
                return _conn;
            }
        }

        /// <summary>
        /// Tên cơ sở dữ liệu đang kết nối
        /// </summary>
        public static string DataBase
        {
            get { return conn.Database; }
        }
    }
}
