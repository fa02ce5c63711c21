using System;
using DataAccess.Entity;
using Npgsql;
using NpgsqlTypes;

namespace DataAccess.Adapter
{
    /// <summary>
    /// Cấp số chứng từ: số thứ tự cuối cùng đã cấp theo tháng, năm, loại phiếu, máy và mã loại.
    /// </summary>
    public class AdapterCapSoCT : PgFunctions
    {
        string[] aFieldHD = { "thangkt", "namkt", "loaixn", "tenmay", "stt", "maloai" };
        NpgsqlDbType[] aFieldTypeHD = { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                      NpgsqlDbType.Numeric, NpgsqlDbType.Varchar };

        public AdapterCapSoCT()
        {
            bsConn = LibraryApp.ClsConnection.conn;
        }

        private NpgsqlCommand CommandCapSoCT(string pSQL, CapSoCT pCapSoCT)
        {
            NpgsqlCommand cmd = new NpgsqlCommand(pSQL, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = pCapSoCT.Thangkt;
            cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = pCapSoCT.Namkt;
            // loaixn and tenmay are upper-cased here because strWhere compares them with upper()
            // of the column, so the counter lookup ignores case.
            cmd.Parameters.Add(new NpgsqlParameter("loaixn", NpgsqlDbType.Varchar)).Value = pCapSoCT.Loaixn.ToUpper();
            cmd.Parameters.Add(new NpgsqlParameter("tenmay", NpgsqlDbType.Varchar)).Value = pCapSoCT.Tenmay.ToUpper();
            cmd.Parameters.Add(new NpgsqlParameter("maloai", NpgsqlDbType.Varchar)).Value = pCapSoCT.Maloai;
            cmd.Parameters.Add(new NpgsqlParameter("stt", NpgsqlDbType.Numeric)).Value = pCapSoCT.Stt;
            return cmd;
        }

        /// <summary>
        /// These five columns together pick one counter row; stt is the value kept under that key
        /// and is never part of the match.
        /// </summary>
        private const string strWhere = " where thangkt = :thangkt and namkt = :namkt and upper(loaixn) = :loaixn "
                                      + "   and upper(tenmay) = :tenmay and maloai = :maloai";

        /// <summary>
        /// Số thứ tự đã cấp (null nếu chưa cấp lần nào).
        /// </summary>
        public object GetSott(CapSoCT pCapSoCT)
        {
            // ExecuteScalar gives null when no counter row matches, which callers read as "nothing
            // issued yet".
            using (NpgsqlCommand cmd = CommandCapSoCT("select stt from " + clsTableName.T_capsoct + strWhere, pCapSoCT))
                return cmd.ExecuteScalar();
        }

        /// <summary>
        /// Ghi số thứ tự đã cấp: sửa dòng đã có, nếu chưa có thì thêm.
        /// </summary>
        public bool Update(CapSoCT pCapSoCT)
        {
            // The update runs first; only when it touches no row is a new row inserted, so the
            // first number issued for a key creates the row.
            using (NpgsqlCommand cmd = CommandCapSoCT("update " + clsTableName.T_capsoct + " set stt = :stt" + strWhere, pCapSoCT))
                if (cmd.ExecuteNonQuery() > 0) return true;
            // The order must follow aFieldHD and aFieldTypeHD, e.g. Stt is fifth and bound as
            // Numeric. The inserted row keeps Loaixn and Tenmay as given; later lookups still
            // match through upper().
            object[] oValueHD = { pCapSoCT.Thangkt, pCapSoCT.Namkt, pCapSoCT.Loaixn, pCapSoCT.Tenmay, pCapSoCT.Stt, pCapSoCT.Maloai };
            return PgInsert(aFieldHD, aFieldTypeHD, clsTableName.T_capsoct, oValueHD);
        }
    }
}
