/*
 * Writes audit-log rows and reads the server clock. GhiNhatKy inserts one row into the log table,
 * using the caller's transaction connection when one is passed and the shared ClsConnection
 * otherwise. GetDateTimeSystem runs Convert.ToDateTime over whatever
 * CheckLoginAdapter.GetNgayHienTaiServer returns.
 */
using System;
using Npgsql;
using DataAccess;

namespace LibraryApp
{
    public class ClsOtherMethods
    {
        /// <summary>
        /// Ghi một dòng nhật ký; pTrans là giao dịch của người gọi (NpgsqlTransaction) hoặc "" nếu không có
        /// </summary>
        public static void GhiNhatKy(string pTaiKhoan, string pTenMay, string pTacVu, string pChungTu, string pModule, string pNoiDung, object pTrans)
        {
            // Any argument that is not an NpgsqlTransaction, including the "" of the summary,
            // becomes null here, and the insert then runs outside any transaction.
            NpgsqlTransaction trans = pTrans as NpgsqlTransaction;
            // The time column is filled by the server's localtimestamp, not by the client clock.
            string strSQL = "insert into " + new clsTableName().tbl_c_nhatky + " (taikhoan, tenmay, tacvu, chungtu, module, noidung, ngaygio)"
                          + " values (:taikhoan, :tenmay, :tacvu, :chungtu, :module, :noidung, localtimestamp)";
            // Using the transaction's own connection lets the log row commit or roll back together
            // with the caller's work.
            using (NpgsqlCommand cmd = new NpgsqlCommand(strSQL, trans != null ? trans.Connection : ClsConnection.conn, trans))
            {
                // Null texts are stored as empty strings, so none of these columns is written as
                // null.
                cmd.Parameters.AddWithValue("taikhoan", pTaiKhoan ?? "");
                cmd.Parameters.AddWithValue("tenmay", pTenMay ?? "");
                cmd.Parameters.AddWithValue("tacvu", pTacVu ?? "");
                cmd.Parameters.AddWithValue("chungtu", pChungTu ?? "");
                cmd.Parameters.AddWithValue("module", pModule ?? "");
                cmd.Parameters.AddWithValue("noidung", pNoiDung ?? "");
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Ngày giờ của máy chủ
        /// </summary>
        public static DateTime GetDateTimeSystem()
        {
            return Convert.ToDateTime(new DataAccess.Adapter.CheckLoginAdapter().GetNgayHienTaiServer());
        }
    }
}
