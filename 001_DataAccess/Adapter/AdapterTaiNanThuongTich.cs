/*
 * Reports injury cases: GetBaoCaoTK_TNTT counts cases per cause over a month range, and GetData
 * lists single cases in a date range. Both build SQL from table names in clsTableName. They run it
 * through the inherited GetTable with typed parameters on the shared connection. GetData first
 * asks CheckLoginAdapter whether the working month is closed, which picks the tbl_s_ or tbl_c_ set
 * of tables.
 */
using System;
using System.Data;
using LibraryApp;
using NpgsqlTypes;

namespace DataAccess.Adapter
{
    /// <summary>
    /// Thống kê tai nạn thương tích (bảng tainan của TaiNanTTAdapter)
    /// </summary>
    public class AdapterTaiNanThuongTich : PgFunctions
    {
        private clsTableName oTableName = new clsTableName();
        /// <summary>
        /// Needed only by GetData to decide which table set to read.
        /// </summary>
        private CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();

        public AdapterTaiNanThuongTich()
        {
            bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Số ca tai nạn thương tích theo nguyên nhân, từ tháng/năm đến tháng/năm (tháng đã kết chuyển lấy ở store)
        /// </summary>
        public DataTable GetBaoCaoTK_TNTT(string pTuThang, string pTuNam, string pDenThang, string pDenNam)
        {
            // Both sides of the UNION ALL use the same column list so they line up. Duplicates are
            // kept, so a case present in both tables counts twice.
            string strCot = "madv, mabn, maba, makb, mann, thangkt, namkt";
            // gioitinh 1 counts in nam and 0 in nu. Other values, or a patient with no catalog
            // row, count only in soca. A cause missing from the cause catalog shows a null ten.
            string strSQL = " SELECT tn.mann as ma, nn.diengiai as ten, count(*) as soca, " +
                            "        sum(CASE WHEN bn.gioitinh = 1 THEN 1 ELSE 0 END) as nam, " +
                            "        sum(CASE WHEN bn.gioitinh = 0 THEN 1 ELSE 0 END) as nu " +
                            " FROM (SELECT " + strCot + " FROM " + oTableName.tbl_c_tainan +
                            "       UNION ALL SELECT " + strCot + " FROM " + oTableName.tbl_s_tainan + ") as tn " +
                            " LEFT JOIN " + oTableName.tbl_dmbenhnhan + " bn ON tn.mabn = bn.mabn " +
                            " LEFT JOIN " + oTableName.tbl_dmnntn + " nn ON tn.mann = nn.mann " +
                            " WHERE tn.namkt || tn.thangkt >= :tu AND tn.namkt || tn.thangkt <= :den " +
                            " GROUP BY tn.mann, nn.diengiai " +
                            " ORDER BY tn.mann";
            // Range keys are the year followed by a two-digit month, so month "3" becomes year +
            // "03". The comparison on namkt || thangkt is textual and includes both ends. It
            // follows calendar order only when stored months also have two digits.
            return GetTable(strSQL, new string[] { "tu", "den" }, new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar },
                            new object[] { pTuNam.Trim() + pTuThang.Trim().PadLeft(2, '0'), pDenNam.Trim() + pDenThang.Trim().PadLeft(2, '0') });
        }

        /// <summary>
        /// Danh sách ca tai nạn thương tích của tháng làm việc, từ ngày đến ngày,
        /// theo các đối tượng arrDoiTuong ('01','02'..., rỗng: tất cả), tngt: chỉ tai nạn giao thông
        /// </summary>
        public DataTable GetData(string thangkt, string namkt, DateTime tungay, DateTime denngay, string arrDoiTuong, bool tngt)
        {
            string strTN, strNT, strDK;
            // A closed month (CheckKetChuyen true) reads the tbl_s_ tables, an open one the tbl_c_
            // tables. The month string passed is thangkt/namkt.
            if (!oCheckLogIn.CheckKetChuyen(thangkt + "/" + namkt))
            {
                strTN = oTableName.tbl_c_tainan;
                strNT = oTableName.tbl_c_bnnoitru;
                strDK = oTableName.tbl_c_psdangky;
            }
            else
            {
                strTN = oTableName.tbl_s_tainan;
                strNT = oTableName.tbl_s_bnnoitru;
                strDK = oTableName.tbl_s_psdangky;
            }

            // Age goes in nam or nu according to gioitinh, with the other column left empty; a
            // null tngt reads as 0.
            string strSQL = " SELECT tn.mabn, tn.makb, tn.maba, bn.holot ||' '|| bn.ten as hoten, bn.diachi, " +
                            "        CASE WHEN bn.gioitinh = 1 THEN CAST(dk.tuoi as varchar) ELSE '' END as nam, " +
                            "        CASE WHEN bn.gioitinh = 0 THEN CAST(dk.tuoi as varchar) ELSE '' END as nu, " +
                            "        nt.madt, tn.ngaytn, tn.madv, tn.mabp, bp.tenbp, tn.mann, nn.diengiai as tennn, tn.madb, db.tendb, " +
                            "        tn.maxt, xt.tenxt, tn.madd, dd.tendd, tn.maicd, tn.kqcdoan, coalesce(nt.tngt,0) as tngt " +
                            " FROM " + strTN + " tn " +
                            " LEFT JOIN " + strNT + " nt ON tn.maba = nt.maba AND tn.mabn = nt.mabn " +
                            " LEFT JOIN " + oTableName.tbl_dmbenhnhan + " bn ON tn.mabn = bn.mabn " +
                            " LEFT JOIN " + strDK + " dk ON tn.makb = dk.makb AND tn.mabn = dk.mabn " +
                            " LEFT JOIN " + oTableName.tbl_dmbophan + " bp ON tn.mabp = bp.mabp " +
                            " LEFT JOIN " + oTableName.tbl_dmnntn + " nn ON tn.mann = nn.mann " +
                            " LEFT JOIN " + oTableName.tbl_dmdbtn + " db ON tn.madb = db.madb " +
                            " LEFT JOIN " + oTableName.tbl_dmxutri + " xt ON tn.maxt = xt.maxt " +
                            " LEFT JOIN " + oTableName.tbl_dmdiadiem + " dd ON tn.madd = dd.madd " +
                            " WHERE tn.ngaytn::date >= :tungay AND tn.ngaytn::date <= :denngay ";
            // Null or blank arrDoiTuong adds no filter. Otherwise the text goes inside IN () as
            // given, so it must already be a quoted, comma-separated list. Cases with no matching
            // inpatient row have a null madt and drop out under this filter.
            if ((arrDoiTuong ?? "").Trim() != "")
                strSQL += " AND nt.madt IN (" + arrDoiTuong + ") ";
            // Cases with no matching inpatient row also drop out here, because their null tngt
            // becomes 0.
            if (tngt)
                strSQL += " AND coalesce(nt.tngt,0) = 1 ";
            strSQL += " ORDER BY tn.ngaytn, tn.maba";

            // .Date strips the time of day, and both bounds are inclusive on ngaytn::date.
            return GetTable(strSQL, new string[] { "tungay", "denngay" }, new NpgsqlDbType[] { NpgsqlDbType.Date, NpgsqlDbType.Date },
                            new object[] { tungay.Date, denngay.Date });
        }
    }
}
