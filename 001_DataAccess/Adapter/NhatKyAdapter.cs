/*
 * Reads log entries and deleted-document listings for an inclusive range of days. Each day is
 * given as an eight-digit yyyyMMdd number and compared with the timestamp formatted the same way.
 * Queries run on the shared ClsConnection.conn that the constructor stores in bsConn.
 */
using System;
using Npgsql;
using System.Data;
using LibraryApp;

namespace DataAccess.Adapter
{
    /// <summary>
    /// Lớp raise tất thả hình các chức năng trong nhật ký
    /// </summary>
    public class NhatKyAdapter : PgFunctions
    {
        #region Khai bao bien
        string strThang;
        DateTime dtam;
        CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();
        clsTableName oTableName = new clsTableName();
        string strThangKT = "";
        string strNamKT = "";
        string strTaiKhoan = "";
        string strTenMay = "";
        #endregion

        /// <summary>
        /// Stores the caller's period and identity values and takes the shared connection as
        /// bsConn.
        /// </summary>
        public NhatKyAdapter(string pThang, string pThangKT, string pNamKT, string pTaiKhoan, string pTenMay)
        {
            strThang = pThang;
            strThangKT = pThangKT;
            strNamKT = pNamKT;
            strTaiKhoan = pTaiKhoan;
            strTenMay = pTenMay;
            this.bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Runs a select through a data adapter and returns the rows as a new DataTable.
        /// </summary>
        private DataTable FillCommand(NpgsqlCommand pCommand)
        {
            NpgsqlDataAdapter dap = new NpgsqlDataAdapter();
            dap.SelectCommand = pCommand;
            DataTable dt = new DataTable();
            dap.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Lấy nhật ký
        /// </summary>
        public DataTable GetNhatKy(int pTuNgay, int pDenNgay)
        {
            string strSQL = "";
            // The module filter includes '10', the literal that NhapBuTuTrucAdapter passes to
            // GhiNhatKy. Because to_char gives yyyyMMdd, numeric BETWEEN on the two ints is an
            // inclusive day range. The ints are appended as text; only their digits enter the SQL.
            strSQL = " select * from " + oTableName.tbl_c_nhatky +
                     " where (module ='10' OR module ='MIRORIA.Hospital Treatment') " +
                    " and cast(to_char(ngaygio,'yyyyMMdd') as numeric) BETWEEN " + pTuNgay.ToString() + " AND " + pDenNgay.ToString();
            return GetTable(strSQL);
        }

        /// <summary>
        /// Lấy chi tiết nhật ký
        /// </summary>
        public DataTable GetCTNhatKy(string pMaDV, int pTuNgay, int pDenNgay)
        {
            string strSQL = "";
            // An empty pMaDV drops the unit filter and lists deleted documents from every unit.
            if (pMaDV != "")
            {
                // Lists only deleted headers (xoa = 1) of type 'xbb' or 'nkt'. 'xbb' gets the
                // first label and every other type gets the second. distinct removes duplicate
                // headers, and sohdmakh is null when makh is null.
                strSQL = " select distinct case when ct.loaixn ='xbb' then 'Xuất khám bệnh' else 'Nhập trả lại' end as tenloai, ct.mabn, ct.makh, ct.sohd, ct.ngayhd, nv.holot ||' ' || nv.ten as hotenbn, ct.sohd || ct.makh as sohdmakh " +
                         " from " + oTableName.tbl_c_chungtu + " as ct " +
                         " left outer join " + oTableName.tbl_dmbenhnhan + " as nv on ct.mabn = nv.mabn " +
                         " where ct.madv = :madv " +
                         "    and ct.xoa = 1 " +
                         "    and ct.loaixn in ('xbb', 'nkt') " +
                         "    and cast(to_char(ct.ngayhd,'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                         "   and cast(to_char(ct.ngayhd,'yyyyMMdd') as numeric) <= " + pDenNgay.ToString();
            }
            else
            {
                strSQL = " select distinct case when ct.loaixn ='xbb' then 'Xuất khám bệnh' else 'Nhập trả lại' end as tenloai, ct.mabn, ct.makh, ct.sohd, ct.ngayhd, nv.holot ||' ' || nv.ten as hotenbn, ct.sohd || ct.makh as sohdmakh " +
                         " from " + oTableName.tbl_c_chungtu + " as ct " +
                         " left outer join " + oTableName.tbl_dmbenhnhan + " as nv on ct.mabn = nv.mabn " +
                         " where ct.xoa = 1 " +
                         "    and ct.loaixn in ('xbb', 'nkt') " +
                         "    and cast(to_char(ct.ngayhd,'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                         "   and cast(to_char(ct.ngayhd,'yyyyMMdd') as numeric) <= " + pDenNgay.ToString();
            }
            NpgsqlCommand npgSelectCommand = new NpgsqlCommand(strSQL, bsConn);
            // This test must stay in step with the one above: the madv parameter is added only
            // when the SQL contains :madv.
            if (pMaDV != "")
                npgSelectCommand.Parameters.AddWithValue("madv", pMaDV);
            return FillCommand(npgSelectCommand);
        }

        /// <summary>
        /// Lấy chứng từ detail nhật ký
        /// </summary>
        public DataTable GetChungTuDetailNhatKy(string pSoHD, string pMaBN, string pMaBA, int pTrangThai)
        {
            string strSQL = "";
            // pTrangThai 0 selects live lines (xoa = 0); any other value selects deleted lines
            // (xoa = 1).
            if (pTrangThai == 0)
            {
                // The ngayxoa text is null whenever ngayxoa or taikhoan is null, because || with a
                // null gives null.
                strSQL = "select (cast(to_char(a.ngayxoa, 'yyyy.MM.dd HH24:MI:SS') as varchar) || ' tài khoản xóa: ' || a.taikhoan) as ngayxoa " +
                         "     , a.loaixn, a.stt, a.sohd, a.mahh, a.giavat, a.giaban, a.handung, a.cachuong, a.soluong, a.thanhtien, b.tenhh, b.dvt, a.cachuong " +
                    "     from " + oTableName.tbl_c_pshdxn + " a " +
                    "     left outer join current.dmthuoc b on a.mahh = b.mahh " +
                            "     where a.sohd = :sohd " +
                           "      and a.mabn = :mabn " +
                           "      and a.makh = :makh " +
                            "      and a.xoa = 0 ";
            }
            else
            {
                strSQL = "select (cast(to_char(a.ngayxoa, 'yyyy.MM.dd HH24:MI:SS') as varchar) || ' tài khoản xóa: ' || a.taikhoan) as ngayxoa" +
                         "     , a.loaixn, a.stt, a.sohd, a.mahh, a.giavat, a.giaban, a.handung, a.cachuong, a.soluong, a.thanhtien, b.tenhh, b.dvt, a.cachuong " +
                    "     from " + oTableName.tbl_c_pshdxn + " a " +
                    "     left outer join current.dmthuoc b on a.mahh = b.mahh " +
                            "     where a.sohd = :sohd " +
                           "      and a.mabn = :mabn " +
                           "      and a.makh = :makh " +
                            "      and a.xoa = 1 ";
            }
            NpgsqlCommand npgSelectCommand = new NpgsqlCommand(strSQL, bsConn);
            npgSelectCommand.Parameters.AddWithValue("sohd", pSoHD);
            npgSelectCommand.Parameters.AddWithValue("mabn", pMaBN);
            // pMaBA is matched against the makh column.
            npgSelectCommand.Parameters.AddWithValue("makh", pMaBA);
            return FillCommand(npgSelectCommand);
        }
    }
}
