using System;
using LibraryApp;
using Npgsql;
using NpgsqlTypes;

namespace DH2
{
    public class Xml
    {
        /// <summary>
        /// Dịch vụ ngoài định suất theo danh mục: [1] phải, [0] không (ghi vào cột dinhsuat của chỉ định).
        /// pLoai 0: cận lâm sàng, tra trong current.dmcls theo macls.
        /// </summary>
        public static int CheckDinhSuat(string pMaCLS, int pLoai)
        {
            string strSQL = " SELECT COALESCE(dinhsuat, 0) FROM current.dmcls WHERE macls = :macls ";
            using (NpgsqlCommand cmd = new NpgsqlCommand(strSQL, ClsConnection.conn))
            {
                // A null code is sent as an empty string rather than as SQL NULL.
                cmd.Parameters.Add(new NpgsqlParameter("macls", NpgsqlDbType.Varchar)).Value = pMaCLS ?? "";
                // ExecuteScalar returns null when no row has this macls, so an unknown code yields
                // 0. COALESCE turns a NULL dinhsuat into 0, since Convert.ToInt32 throws on
                // DBNull.
                return Convert.ToInt32(cmd.ExecuteScalar() ?? 0);
            }
        }
    }
}
