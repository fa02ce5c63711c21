/*
 * Builds PostgreSQL report queries as text and runs each one on bsConn through Npgsql. The results
 * come back as a DataTable, or, for the exemption report, as a DataSet whose two tables are linked
 * by a relation. Every public method first calls oCheckLogIn.CheckKetChuyen(strThangLV): the
 * tbl_c_ table names are used when it returns false and the tbl_s_ names otherwise. Those names
 * and the option-driven filter fragments are spliced into the SQL. Month, year, unit and tutruc
 * values are read at call time from the shared members strThang, strNam, strMaKhoa and strTuTruc
 * and bound as parameters. FillTable is the shared step that turns a command into a filled table.
 */
using LibraryApp;
using Npgsql;
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace DataAccess.Adapter
{
    public partial class QLSuDungThuocAdapter : PgFunctions
    {
        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal, so O'Neil
        /// becomes O''Neil. A null value gives an empty string instead of throwing.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Runs the command's SELECT through a data adapter and returns the rows in a new table
        /// whose columns are inferred from the result. Fill opens a closed connection itself and
        /// closes it again afterwards. A query with no matches still yields a table with columns
        /// but zero rows.
        /// </summary>
        private DataTable FillTable(NpgsqlCommand command)
        {
            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter();
            adapter.SelectCommand = command;
            DataTable dt = new DataTable();
            adapter.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Bao cao cong no ra vien
        /// </summary>
        /// <param name="pMaDV"></param>
        /// <param name="pToaMo"></param>
        /// <returns></returns>
        public DataTable GetBaoCaoCongNoRaVien(string pMaDV, int pToaMo, int pTuTruc)
        {
            // strSQLChung receives one of two query texts below, and cond holds the optional
            // kyhieu filter spliced into both halves of the union.
            string strSQLChung = "", cond = "", cond_nt = "";

            string bsctPs, bsctCt, bsNoiTru;
            // The same choice selects all three transaction tables together, so the movement rows,
            // the transfer table and the inpatient table always come from the same set.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                bsctPs = oTableName.tbl_c_pshdxn;
                bsctCt = oTableName.tbl_c_chuyenphong;
                bsNoiTru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                bsctPs = oTableName.tbl_s_pshdxn;
                bsctCt = oTableName.tbl_s_chuyenphong;
                bsNoiTru = oTableName.tbl_s_bnnoitru;
            }

            // The table named by tbl_dmthuoc is joined as hh to supply the item name, active
            // ingredient, unit, group and store columns.
            string tbl_suachua_thongtin = oTableName.tbl_dmthuoc;
            string tbl_dmkhoql = oTableName.tbl_dmkhoql;
            string tbl_dmloaikhoql = oTableName.tbl_dmloaikhoql;
            string tbl_nhomsanpham = oTableName.tbl_dmnhomsp;
            string tbl_donvi = oTableName.tbl_dmdonvi;

            // With pToaMo equal to 1, no kyhieu filter is added. Otherwise, rows whose kyhieu is
            // 'TMO' are dropped. COALESCE keeps rows with a null kyhieu, because a bare NULL !=
            // 'TMO' would be null and would remove them too.
            if (pToaMo == 1)
                cond = "";
            else
                cond = " AND COALESCE(kyhieu,'') != 'TMO' ";

            // A non-empty pMaDV selects the single-unit query bound to @madv. An empty string
            // selects the all-units query, which also returns madv and tendv. A null pMaDV is not
            // equal to "", so it takes the single-unit branch and @madv is bound as an empty
            // string.
            if (pMaDV != "")
            {
                // The inner union has two halves. The first takes movement rows of the report
                // month and year and labels them @thang/@nam. The second takes rows from earlier
                // periods, where year||month < @nam||@thang, and labels them with their own
                // period. Both halves keep only noitru = 1 rows of patients whose nt.ravien != 0
                // and whose thangrv/namrv match the report. Each inner select groups by loaixn, so
                // each row fills either the 'xbb' columns or the 'nkt' columns. For example, 5 xbb
                // units and 2 nkt units of one item, price and period give rows (5,0) and (0,2).
                // The outer sum then yields slxuat 5, sltra 2 and soluong 3.
                strSQLChung = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, \n" +
                                   "        hh.kho, hh.khoql, khoql.diengiai as tenkhoql, hd.dongia, \n" +
                                   "        sum(hd.slxuat) as slxuat , sum(hd.thanhtienx) as txuat, sum(hd.slnhap) as sltra, sum(hd.thanhtienn) as ttra, \n" +
                                   "        sum(hd.slxuat) - sum(hd.slnhap) as soluong, sum(hd.thanhtienx) - sum(hd.thanhtienn) as thanhtien, hd.thangkt, hd.stt " +
                                   " FROM (SELECT ct.mahh, ct.giaban as dongia, \n" +
                                   "          CASE WHEN ct.loaixn = 'xbb' THEN sum(ct.soluong) ELSE 0.0 END as slxuat , \n" +
                                   "          CASE WHEN ct.loaixn = 'xbb' THEN sum(ct.thanhtien) ELSE 0 END as thanhtienx, \n" +
                                   "          CASE WHEN ct.loaixn = 'nkt' THEN sum(ct.soluong) ELSE 0.0 END as slnhap, \n" +
                                   "          CASE WHEN ct.loaixn = 'nkt' THEN sum(ct.thanhtien) ELSE 0 END as thanhtienn, \n" +
                                   "          (@thang || '/' || @nam) as thangkt, ((@nam || @thang)::numeric) as stt" +
                                   "       FROM " + bsctPs + " ct " +
                                   "       LEFT OUTER JOIN " + bsNoiTru + " nt ON ct.mabn = nt.mabn AND ct.makh = nt.maba " +
                                   "       WHERE ct.noitru = 1 \n" +
                                   "           AND (ct.loaixn ='xbb' OR ct.loaixn ='nkt') \n" +
                                   "          AND ct.xoa = 0 \n" +
                                   "          AND ct.thangkt = @thang " +
                                   "         AND ct.namkt = @nam " +
                                   "         AND ct.madv = @madv " + cond +
                                   "         AND nt.ravien != 0 and nt.thangrv = @thang and nt.namrv = @nam" +

                                   "      GROUP BY ct.mahh, ct.loaixn, ct.giaban " +

                                   "       UNION " +

                                   "       SELECT ct1.mahh, ct1.giaban as dongia, \n" +
                                   "          CASE WHEN ct1.loaixn = 'xbb' THEN sum(ct1.soluong) ELSE 0.0 END as slxuat , \n" +
                                   "          CASE WHEN ct1.loaixn = 'xbb' THEN sum(ct1.thanhtien) ELSE 0 END as thanhtienx, \n" +
                                   "          CASE WHEN ct1.loaixn = 'nkt' THEN sum(ct1.soluong) ELSE 0.0 END as slnhap, \n" +
                                   "          CASE WHEN ct1.loaixn = 'nkt' THEN sum(ct1.thanhtien) ELSE 0 END as thanhtienn, \n" +
                                   "          (ct1.thangkt || '/' || ct1.namkt) as thangkt, (ct1.namkt||ct1.thangkt)::numeric as stt" +
                                   "       FROM " + bsctPs +
                                   "  ct1 " +
                                   "       LEFT OUTER JOIN " + bsNoiTru + " nt1 ON ct1.mabn = nt1.mabn AND ct1.makh = nt1.maba " +
                                   "       WHERE ct1.noitru = 1 \n" +
                                   "           AND (ct1.loaixn ='xbb' OR ct1.loaixn ='nkt') \n" +
                                   "          AND ct1.xoa = 0 \n" +
                                   "          AND ((ct1.namkt||ct1.thangkt)::numeric) < ((@nam || @thang)::numeric) \n" +
                                   "          AND ct1.madv = @madv " + cond +
                                   "         AND nt1.ravien != 0 and nt1.thangrv = @thang and nt1.namrv = @nam" +
                                   "      GROUP BY ct1.mahh, ct1.loaixn, ct1.giaban , ct1.thangkt, ct1.namkt " +
                                   "       ) hd " +
                                   "  LEFT JOIN " + tbl_suachua_thongtin + " hh ON hd.mahh = hh.mahh " +
                                   "  LEFT JOIN " + tbl_dmloaikhoql + " khoql ON hh.kho = khoql.kho " +
                                   "  LEFT JOIN " + tbl_nhomsanpham + " nh ON hh.manhom = nh.manhom " +

                                   "  GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, \n" +
                                   "           hh.kho, hh.khoql, khoql.diengiai, hd.dongia, hd.thangkt, hd.stt " +

                                   "  ORDER BY hd.stt ";
            }
            else
            {
                // Same computation as the single-unit query, but without a @madv filter. madv is
                // carried through the inner selects, the outer grouping and a join to the unit
                // table, so each unit's totals stay separate and tendv is shown beside them. UNION
                // drops rows that are identical in every column across the two halves. Rows are
                // ordered by stt, the year text followed by the month text cast to numeric.
                strSQLChung = " SElECT hd.madv, dv.tendv, hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, \n" +
                                   "        hh.kho, hh.khoql, khoql.diengiai as tenkhoql, hd.dongia, \n" +
                                   "        sum(hd.slxuat) as slxuat , sum(hd.thanhtienx) as txuat, sum(hd.slnhap) as sltra, sum(hd.thanhtienn) as ttra, \n" +
                                   "        sum(hd.slxuat) - sum(hd.slnhap) as soluong, sum(hd.thanhtienx) - sum(hd.thanhtienn) as thanhtien, hd.thangkt, hd.stt " +
                                   " FROM (SELECT ct.madv, ct.mahh, ct.giaban as dongia, \n" +
                                   "          CASE WHEN ct.loaixn = 'xbb' THEN sum(ct.soluong) ELSE 0.0 END as slxuat , \n" +
                                   "          CASE WHEN ct.loaixn = 'xbb' THEN sum(ct.thanhtien) ELSE 0 END as thanhtienx, \n" +
                                   "          CASE WHEN ct.loaixn = 'nkt' THEN sum(ct.soluong) ELSE 0.0 END as slnhap, \n" +
                                   "          CASE WHEN ct.loaixn = 'nkt' THEN sum(ct.thanhtien) ELSE 0 END as thanhtienn, \n" +
                                   "          (@thang || '/' || @nam) as thangkt, ((@nam || @thang)::numeric) as stt" +
                                   "       FROM " + bsctPs + " ct " +
                                   "       LEFT OUTER JOIN " + bsNoiTru + " nt ON ct.mabn = nt.mabn AND ct.makh = nt.maba " +
                                   "       WHERE ct.noitru = 1 \n" +
                                   "           AND (ct.loaixn ='xbb' OR ct.loaixn ='nkt') \n" +
                                   "          AND ct.xoa = 0 \n" +
                                   "          AND ct.thangkt = @thang " +
                                   "         AND ct.namkt = @nam " + cond +
                                   "         AND nt.ravien != 0 and nt.thangrv = @thang and nt.namrv = @nam" +

                                   "      GROUP BY ct.madv, ct.mahh, ct.loaixn, ct.giaban " +

                                   "       UNION " +

                                   "       SELECT ct1.madv, ct1.mahh, ct1.giaban as dongia, \n" +
                                   "          CASE WHEN ct1.loaixn = 'xbb' THEN sum(ct1.soluong) ELSE 0.0 END as slxuat , \n" +
                                   "          CASE WHEN ct1.loaixn = 'xbb' THEN sum(ct1.thanhtien) ELSE 0 END as thanhtienx, \n" +
                                   "          CASE WHEN ct1.loaixn = 'nkt' THEN sum(ct1.soluong) ELSE 0.0 END as slnhap, \n" +
                                   "          CASE WHEN ct1.loaixn = 'nkt' THEN sum(ct1.thanhtien) ELSE 0 END as thanhtienn, \n" +
                                   "          (ct1.thangkt || '/' || ct1.namkt) as thangkt, (ct1.namkt||ct1.thangkt)::numeric as stt" +
                                   "       FROM " + bsctPs +
                                   "  ct1 " +
                                   "       LEFT OUTER JOIN " + bsNoiTru + " nt1 ON ct1.mabn = nt1.mabn AND ct1.makh = nt1.maba " +
                                   "       WHERE ct1.noitru = 1 \n" +
                                   "           AND (ct1.loaixn ='xbb' OR ct1.loaixn ='nkt') \n" +
                                   "          AND ct1.xoa = 0 " + cond +
                                   "          AND ((ct1.namkt||ct1.thangkt)::numeric) < ((@nam || @thang)::numeric) \n" +
                                   "         AND nt1.ravien != 0 and nt1.thangrv = @thang and nt1.namrv = @nam" +
                                   "      GROUP BY ct1.madv, ct1.mahh, ct1.loaixn, ct1.giaban , ct1.thangkt, ct1.namkt " +
                                   "       ) hd " +
                                   "  LEFT JOIN " + tbl_suachua_thongtin + " hh ON hd.mahh = hh.mahh " +
                                   "  LEFT JOIN " + tbl_dmloaikhoql + " khoql ON hh.kho = khoql.kho " +
                                   "  LEFT JOIN " + tbl_nhomsanpham + " nh ON hh.manhom = nh.manhom " +
                                   "  LEFT JOIN " + tbl_donvi + " dv ON hd.madv = dv.madv " +

                                   "  GROUP BY hd.madv, dv.tendv, hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, \n" +
                                   "           hh.kho, hh.khoql, khoql.diengiai, hd.dongia, hd.thangkt, hd.stt " +

                                   "  ORDER BY hd.stt ";
            }

            // @thang and @nam appear in both the filters and the computed thangkt/stt columns.
            // @madv is added only when the single-unit text was built, since only that text refers
            // to it.
            NpgsqlCommand cmd = new NpgsqlCommand(strSQLChung, bsConn);
            cmd.Parameters.AddWithValue("@thang", strThang);
            cmd.Parameters.AddWithValue("@nam", strNam);
            if (pMaDV != "")
                cmd.Parameters.AddWithValue("@madv", pMaDV ?? "");
            DataTable dt = FillTable(cmd);

            return dt;

        }

        /// <summary>
        /// Lists 'ntt' movement lines of tutruc strTuTruc in unit strMaKhoa for the month strThang
        /// and year strNam. Quantities and amounts are summed per makh, item, handung, solo, price
        /// and noitru, and the result is ordered by khoql and then item name.
        /// </summary>
        public DataTable GetBaoCaoTuTrucXuatSanPhamDieuVe()
        {

            string strSQLChung = "";

            string bsctPs;
            string tbl_dstoathuoc;

            // Only the movement table name from this choice goes into the query text below.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                bsctPs = oTableName.tbl_c_pshdxn;
                tbl_dstoathuoc = oTableName.tbl_c_chungtu;
            }
            else
            {
                bsctPs = oTableName.tbl_s_pshdxn;
                tbl_dstoathuoc = oTableName.tbl_s_chungtu;
            }

            string tbl_suachua_thongtin = oTableName.tbl_dmthuoc;
            string tbl_dmkhoql = oTableName.tbl_dmkhoql;
            string tbl_dmloaikhoql = oTableName.tbl_dmloaikhoql;
            string tbl_nhomsanpham = oTableName.tbl_dmnhomsp;

            // Because WHERE already keeps only loaixn = 'ntt' and loaixn is in GROUP BY, both CASE
            // expressions always take their sum branch. soluong and thanhtien are therefore plain
            // group totals. hoten comes from the diengiai column of current.dmkhocp matched on
            // makh. It is null when no match exists, since the join is LEFT.
            strSQLChung = " SElECT hd.makh, kcp.diengiai as hoten, hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hd.handung, hd.solo, hh.manhom, nh.tennhom, \n" +
                                " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, hd.noitru, \n" +
                                " CASE WHEN hd.loaixn = 'ntt' THEN sum(hd.soluong) ELSE 0.0 END as soluong, \n" +
                                " hd.giaban as dongia , \n" +
                                " CASE WHEN hd.loaixn = 'ntt' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien                               " +
                                " FROM " + bsctPs + " hd " +
                                " LEFT JOIN " + tbl_suachua_thongtin + " hh ON hd.mahh = hh.mahh " +
                                "  LEFT JOIN " + tbl_dmloaikhoql + " khoql ON hh.kho = khoql.kho " +
                                "  LEFT JOIN " + tbl_nhomsanpham + " nh ON hh.manhom = nh.manhom " +
                                "  LEFT JOIN " + " current.dmkhocp kcp ON hd.makh = kcp.khocp " +
                                " WHERE hd.loaixn = 'ntt' " +
                                "      AND hd.xoa = 0 " +
                                "      AND hd.thangkt = @thang " +
                                "     AND hd.namkt = @nam " +
                                "     AND hd.tutruc = @tutruc " +
                                "      AND hd.madv = @makhoa " +
                                "  GROUP BY hd.makh, kcp.diengiai, hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hd.handung, hd.solo, hh.manhom, nh.tennhom, \n" +
                                "       hh.kho, hh.khoql, khoql.diengiai , \n" +
                                "       hd.giaban, hd.loaixn, hd.noitru " +
                                " ORDER BY hh.khoql, hh.tenhh ";

            // All four values are bound as parameters, so their types follow the member values
            // rather than the SQL text.
            NpgsqlCommand cmd = new NpgsqlCommand(strSQLChung, bsConn);
            cmd.Parameters.AddWithValue("@thang", strThang);
            cmd.Parameters.AddWithValue("@nam", strNam);
            cmd.Parameters.AddWithValue("@tutruc", strTuTruc);
            cmd.Parameters.AddWithValue("@makhoa", strMaKhoa);
            DataTable dt = FillTable(cmd);

            return dt;

        }

        /// <summary>
        /// Same report as the parameterless overload, further limited to invoice days between
        /// pTuNgay and pDenNgay. Both bounds are inclusive and are given as yyyyMMdd numbers. The
        /// month and year filters still apply, so a day range outside strThang/strNam returns no
        /// rows, and a from value above the to value also returns none.
        /// </summary>
        public DataTable GetBaoCaoTuTrucXuatSanPhamDieuVe(int pTuNgay, int pDenNgay)
        {

            string strSQLChung = "";

            string bsctPs;
            string tbl_dstoathuoc;

            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                bsctPs = oTableName.tbl_c_pshdxn;
                tbl_dstoathuoc = oTableName.tbl_c_chungtu;
            }
            else
            {
                bsctPs = oTableName.tbl_s_pshdxn;
                tbl_dstoathuoc = oTableName.tbl_s_chungtu;
            }

            string tbl_suachua_thongtin = oTableName.tbl_dmthuoc;
            string tbl_dmkhoql = oTableName.tbl_dmkhoql;
            string tbl_dmloaikhoql = oTableName.tbl_dmloaikhoql;
            string tbl_nhomsanpham = oTableName.tbl_dmnhomsp;

            // The columns match the parameterless overload except that noitru comes last. Code
            // reading the result by position must allow for that, while reading by name is
            // unaffected. The day bounds are written into the text from the int values, and ngayhd
            // is turned into a yyyyMMdd number for comparison.
            strSQLChung = " SElECT hd.makh, kcp.diengiai as hoten, hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hd.handung, hd.solo, hh.manhom, nh.tennhom, \n" +
                                " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, \n" +
                                " CASE WHEN hd.loaixn = 'ntt' THEN sum(hd.soluong) ELSE 0.0 END as soluong, \n" +
                                " hd.giaban as dongia , \n" +
                                " CASE WHEN hd.loaixn = 'ntt' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, hd.noitru " +
                                " FROM " + bsctPs + " hd " +
                                " LEFT JOIN " + tbl_suachua_thongtin + " hh ON hd.mahh = hh.mahh " +
                                "  LEFT JOIN " + tbl_dmloaikhoql + " khoql ON hh.kho = khoql.kho " +
                                "  LEFT JOIN " + tbl_nhomsanpham + " nh ON hh.manhom = nh.manhom " +
                                "  LEFT JOIN " + " current.dmkhocp kcp ON hd.makh = kcp.khocp " +
                                " WHERE hd.loaixn = 'ntt' " +
                                "       AND hd.xoa = 0 " +
                                "      AND hd.thangkt = @thang " +
                                "     AND hd.namkt = @nam " +
                                "     AND hd.tutruc = @tutruc " +
                                "      AND hd.madv = @makhoa " +
                                "       AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                                "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                                " GROUP BY hd.makh, kcp.diengiai, hd.mahh, hh.tenhh, hh.tenhc, hh.dvt,hd.handung, hd.solo, hh.manhom, nh.tennhom, \n" +
                                "       hh.kho, hh.khoql, khoql.diengiai , \n" +
                                "       hd.giaban, hd.loaixn, hd.noitru " +
                                " ORDER BY hh.khoql, hh.tenhh ";

            NpgsqlCommand cmd = new NpgsqlCommand(strSQLChung, bsConn);
            cmd.Parameters.AddWithValue("@thang", strThang);
            cmd.Parameters.AddWithValue("@nam", strNam);
            cmd.Parameters.AddWithValue("@tutruc", strTuTruc);
            cmd.Parameters.AddWithValue("@makhoa", strMaKhoa);
            DataTable dt = FillTable(cmd);

            return dt;

        }

        /// <summary>
        /// Returns one row per voucher from the voucher table, with no grouping. It keeps 'ntt'
        /// vouchers of unit strMaKhoa and tutruc strTuTruc for the current month and year, ordered
        /// by date and then makh.
        /// </summary>
        public DataTable GetBaoCaoTuTrucXuatChungTuDieuVe()
        {

            string strSQLChung = "";

            string tbl_dschungtu;
            string tbl_dmbenhnhan;
            string tbl_psdangky;
            string tbl_bnnoitru;

            // Only the voucher table name chosen here is used in the query text.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                tbl_dschungtu = oTableName.tbl_c_chungtu;
                tbl_psdangky = oTableName.tbl_c_psdangky;
                tbl_bnnoitru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                tbl_dschungtu = oTableName.tbl_s_chungtu;
                tbl_psdangky = oTableName.tbl_s_psdangky;
                tbl_bnnoitru = oTableName.tbl_s_bnnoitru;
            }
            tbl_dmbenhnhan = oTableName.tbl_dmbenhnhan;

            // thanhtien is the voucher's own stored amount, not a sum over its lines. hoten is
            // null when makh has no current.dmkhocp entry.
            strSQLChung = " SElECT ps.sohd, ps.ngayhd, ps.makh, kcp.diengiai as hoten, ps.thanhtien, ps.noitru  FROM " + tbl_dschungtu + " ps " +
                              "  LEFT JOIN current.dmkhocp kcp ON ps.makh = kcp.khocp " +
                              " WHERE ps.loaixn = 'ntt' " +
                              "       AND ps.xoa = 0 " +
                              "      AND ps.thangkt = @thang " +
                              "     AND ps.namkt = @nam " +
                              "      AND ps.madv = @makhoa " +
                              "       AND ps.tutruc = @tutruc " +
                              " ORDER BY ps.ngayhd, ps.makh ";

            // Parameters are bound by name, so their order here need not follow the order in the
            // text.
            NpgsqlCommand cmd = new NpgsqlCommand(strSQLChung, bsConn);
            cmd.Parameters.AddWithValue("@thang", strThang);
            cmd.Parameters.AddWithValue("@nam", strNam);
            cmd.Parameters.AddWithValue("@makhoa", strMaKhoa);
            cmd.Parameters.AddWithValue("@tutruc", strTuTruc);
            DataTable dt = FillTable(cmd);

            return dt;

        }

        /// <summary>
        /// Voucher list as in the parameterless overload, restricted to ngayhd between pTuNgay and
        /// pDenNgay inclusive, both given as yyyyMMdd numbers. It still requires the voucher to
        /// fall in strThang/strNam.
        /// </summary>
        public DataTable GetBaoCaoTuTrucXuatChungTuDieuVe(int pTuNgay, int pDenNgay)
        {

            string strSQLChung = "";

            string tbl_dschungtu;
            string tbl_dmbenhnhan;
            string tbl_psdangky;
            string tbl_bnnoitru;

            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                tbl_dschungtu = oTableName.tbl_c_chungtu;
                tbl_psdangky = oTableName.tbl_c_psdangky;
                tbl_bnnoitru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                tbl_dschungtu = oTableName.tbl_s_chungtu;
                tbl_psdangky = oTableName.tbl_s_psdangky;
                tbl_bnnoitru = oTableName.tbl_s_bnnoitru;
            }
            tbl_dmbenhnhan = oTableName.tbl_dmbenhnhan;

            strSQLChung = " SElECT ps.sohd, ps.ngayhd, ps.makh, kcp.diengiai as hoten, ps.thanhtien, ps.noitru  FROM " + tbl_dschungtu + " ps " +
                                "  LEFT JOIN current.dmkhocp kcp ON ps.makh = kcp.khocp " +
                                " WHERE ps.loaixn = 'ntt' " +
                                "       AND ps.xoa = 0 " +
                                "      AND ps.thangkt = @thang " +
                                "      AND ps.namkt = @nam " +
                                "      AND ps.madv = @makhoa " +
                                "       AND ps.tutruc = @tutruc " +
                                "       AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                                "      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                                " ORDER BY ps.ngayhd, ps.makh ";

            NpgsqlCommand cmd = new NpgsqlCommand(strSQLChung, bsConn);
            cmd.Parameters.AddWithValue("@thang", strThang);
            cmd.Parameters.AddWithValue("@nam", strNam);
            cmd.Parameters.AddWithValue("@makhoa", strMaKhoa);
            cmd.Parameters.AddWithValue("@tutruc", strTuTruc);
            DataTable dt = FillTable(cmd);

            return dt;

        }

        /// <summary>
        /// Bao cao xuat kho thuoc theo doi tuong
        /// </summary>
        /// <param name="ptonghop"></param>
        /// <param name="pLoaiXuat"></param>
        /// <param name="pTuNgay"></param>
        /// <param name="pDenNgay"></param>
        /// <param name="pTuTruc"></param>
        /// <param name="pNgoaiTru"></param>
        /// <returns></returns>
        public DataTable GetBaoCaoXuatKhoTheoDoiTuong(int ptonghop, int pLoaiXuat, int pTuNgay, int pDenNgay
            , int pTuTruc, int pToaMo, int pNgoaiTru)
        {           
                // Each condN string is a SQL fragment built from one option and appended to the
                // WHERE clause. An empty string means no filter for that option.
                string strSQLChung = "";
                string cond1 = "";
                string cond2 = "";
                string cond3 = "";
                string cond4 = "";
                string cond5 = "";
                string cond6 = "";

                string tbl_dstoathuoc;

                // The movement table is chosen here. The voucher table name is chosen by the same
                // test just below.
                if (!oCheckLogIn.CheckKetChuyen(strThangLV))
                {
                    tbl_dstoathuoc = oTableName.tbl_c_pshdxn;
                }
                else
                {
                    tbl_dstoathuoc = oTableName.tbl_s_pshdxn;
                }

                string tbl_dstoathuoc_ct;
                if (!oCheckLogIn.CheckKetChuyen(strThangLV))
                {                   
                    tbl_dstoathuoc_ct = oTableName.tbl_c_chungtu;
                }
                else
                {                   
                    tbl_dstoathuoc_ct = oTableName.tbl_s_chungtu;
                }

                string tbl_suachua_thongtin = oTableName.tbl_dmthuoc;
                string tbl_dmkhoql = oTableName.tbl_dmkhoql;
                string tbl_dmloaikhoql = oTableName.tbl_dmloaikhoql;
                string tbl_nhomsanpham = oTableName.tbl_dmnhomsp;


                // ptonghop -1 adds no dain filter. 0 keeps rows whose dain is null or 0, and 1
                // keeps rows whose dain is 1. Any other value leaves cond5 empty, which behaves
                // like -1.
                switch (ptonghop)
                {
                    case -1: cond5 = ""; break;
                    case 0: cond5 = " AND coalesce(hd.dain, 0) = 0 "; break;
                    case 1: cond5 = " AND coalesce(hd.dain, 0) = 1 "; break;

                }

                // pLoaiXuat picks the loaixn values fetched and also drives the column rewriting
                // after the fill. 0 fetches 'xbb', 1 fetches 'nkt' and 2 fetches both. Only these
                // three values give cond1 the IN list that the WHERE clause needs.
                switch (pLoaiXuat)
                {
                    case 0:
                        cond1 = " ('xbb') ";
                        break;
                    case 1:
                        cond1 = " ('nkt') ";
                        break;
                    case 2:
                        cond1 = " ('xbb', 'nkt') ";
                        break;

                }

                // The day range applies only when both bounds are positive. If either is 0 or
                // negative, the month and year filters alone decide which rows are included.
                if (pTuNgay > 0 && pDenNgay > 0)
                {
                    cond3 = "    and cast(to_char(hd.ngayhd,'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                               "    and cast(to_char(hd.ngayhd,'yyyyMMdd') as numeric) <= " + pDenNgay.ToString();
                }
                else
                {
                    cond3 = "";
                }

                // pTuTruc 1 keeps rows with a non-zero toatutruc that belong to tutruc @tutruc.
                // Any other value keeps only rows whose toatutruc is null or 0. @tutruc is bound
                // only in the first case, matching the text.
                if (pTuTruc == 1)
                    cond4 = " AND coalesce(hd.toatutruc, 0) != 0 and hd.tutruc = @tutruc";
                else
                    cond4 = " AND coalesce(hd.toatutruc, 0) = 0 ";

                // Any pToaMo other than 1 drops 'TMO' rows. COALESCE keeps rows whose kyhieu is
                // null.
                if (pToaMo == 1)
                    cond2 = "";
                else
                    cond2 = " AND COALESCE(hd.kyhieu,'') != 'TMO' ";

                // pNgoaiTru 1 includes every noitru value. Any other value restricts the report to
                // noitru = 1 rows.
                if (pNgoaiTru == 1)
                    cond6 = "";
                else
                    cond6 = " AND hd.noitru  = 1 ";

                // Prefixing "0" turns an empty or null setting into "0", so mauTenHH becomes 0,
                // and a setting of "2" becomes "02", which is 2. Text that is not numeric makes
                // Convert.ToInt16 throw a FormatException.
                int mauTenHH = Convert.ToInt16("0" + ClsThamSo.GetThamSo("maubhyt.tenhh"));
                // Item1 is the SQL expression used for the tenhh column. Item2 is spliced into
                // GROUP BY between "hh.dvt, " and " hh.kho", so it must be empty or end with a
                // comma for the text to parse.
                string strTenHH = getTenHH(mauTenHH).Item1.ToString();
                string strGroupTenHH = getTenHH(mauTenHH).Item2.ToString();
             
                // One row is produced per item, price, store and group. Issue ('xbb') quantities
                // and amounts are split by the patient category dt.bhyt when hd.bhyt = 1: 1 goes
                // to bhyt, 2 to treem, 3 to mienphi, and 4 or 5 to ksk. Lines with dt.bhyt = 0, or
                // with hd.bhyt = 0 under a non-zero category, go to thuphi, and tongcong takes
                // every issue line. The underscore-prefixed columns repeat the same split for
                // 'nkt' lines. A line with no dt match, or with a category outside 0 to 5, counts
                // only in tongcong.
                strSQLChung = " select  hd.mahh," + strTenHH + " as tenhh,hh.dvt,hh.kho,'[' || hh.kho||'] ' || kql.diengiai as diengiai, " +
                               "        hd.giaban as dongia, nh.tennhom, " +
                               "         sum(case when hd.loaixn = 'xbb' and dt.bhyt=1 and hd.bhyt = 1 then soluong  else 0.0 end) as slbhyt, " +
                               "        sum(case when hd.loaixn = 'xbb' and dt.bhyt=1 and hd.bhyt = 1 then thanhtien else 0 end ) as ttbhyt, " +
                               "         sum(case when hd.loaixn = 'xbb' and dt.bhyt=2 and hd.bhyt = 1 then soluong else 0.0  end) as sltreem, " +
                               "        sum(case when hd.loaixn = 'xbb' and dt.bhyt=2 and hd.bhyt = 1 then thanhtien else 0 end)  as tttreem, " +
                               "        sum(case when hd.loaixn = 'xbb' and dt.bhyt=3 and hd.bhyt = 1 then soluong else 0.0  end) as slmienphi, " +
                               "        sum(case when hd.loaixn = 'xbb' and dt.bhyt=3 and hd.bhyt = 1 then thanhtien else 0  end) as ttmienphi, " +
                               "         sum(case when hd.loaixn = 'xbb' and dt.bhyt IN (4,5) and hd.bhyt = 1 then soluong else 0.0  end) as slksk, " +
                               "        sum(case when hd.loaixn = 'xbb' and dt.bhyt IN (4,5) and hd.bhyt = 1 then thanhtien else 0  end) as ttksk, " +
                               "         sum(case when hd.loaixn = 'xbb' and (dt.bhyt=0 or (dt.bhyt != 0 and hd.bhyt = 0)) then soluong else 0.0  end)   as slthuphi, " +
                               "        sum(case when hd.loaixn = 'xbb' and (dt.bhyt=0 or (dt.bhyt != 0 and hd.bhyt = 0)) then thanhtien  else 0 end) as ttthuphi, " +
                               "         sum(case when hd.loaixn = 'xbb' then soluong else 0.0 end) as sltongcong, " +
                               "         sum(case when hd.loaixn = 'xbb' then thanhtien else 0 end) as tttongcong, " +
                               "         sum(case when hd.loaixn = 'nkt' and dt.bhyt=1 and hd.bhyt = 1 then soluong  else 0.0 end) as _slbhyt, " +
                               "        sum(case when hd.loaixn = 'nkt' and dt.bhyt=1 and hd.bhyt = 1 then thanhtien else 0 end ) as _ttbhyt, " +
                               "         sum(case when hd.loaixn = 'nkt' and dt.bhyt=2 and hd.bhyt = 1 then soluong else 0.0  end) as _sltreem, " +
                               "        sum(case when hd.loaixn = 'nkt' and dt.bhyt=2 and hd.bhyt = 1 then thanhtien else 0 end)  as _tttreem, " +
                               "        sum(case when hd.loaixn = 'nkt' and dt.bhyt=3 and hd.bhyt = 1 then soluong else 0.0  end) as _slmienphi, " +
                                "        sum(case when hd.loaixn = 'nkt' and dt.bhyt=3 and hd.bhyt = 1 then thanhtien else 0  end) as _ttmienphi, " +
                               "         sum(case when hd.loaixn = 'nkt' and dt.bhyt IN (4,5) and hd.bhyt = 1 then soluong else 0.0  end) as _slksk, " +
                               "        sum(case when hd.loaixn = 'nkt' and dt.bhyt IN (4,5) and hd.bhyt = 1 then thanhtien else 0  end) as _ttksk, " +
                               "         sum(case when hd.loaixn = 'nkt' and (dt.bhyt=0 or (dt.bhyt != 0 and hd.bhyt = 0)) then soluong else 0.0  end) as _slthuphi, " +
                               "         sum(case when hd.loaixn = 'nkt' and (dt.bhyt=0 or (dt.bhyt != 0 and hd.bhyt = 0)) then thanhtien  else 0 end) as _ttthuphi, " +
                               "         sum(case when hd.loaixn = 'nkt' then soluong else 0.0 end) as _sltongcong, " +
                               "         sum(case when hd.loaixn = 'nkt' then thanhtien else 0 end) as _tttongcong " +
                               "  from " + tbl_dstoathuoc + " hd " +
                               "  left  join current.dmdoituong  dt on hd.madt = dt.madt " +
                               "  left  join current.dmthuoc     hh on hd.mahh = hh.mahh " +
                               "  left  join (select distinct mahh, bhyt from current.dmkho kh " +
                               "              left join current.dmkhocp kcp on kcp.khocp = kh.makho " +
                               "              where kcp.khoaduoc = 1 and kcp.loai = 1 " +
                               "             ) k on hh.mahh = k.mahh " +
                               "  left  join current.dmloaikhoql kql on hh.kho = kql.kho " +
                               "  left  join current.dmnhomsp    nh on hh.manhom = nh.manhom " +
                               "  where hd.loaixn  in " + cond1 +
                               "    and hd.xoa     = 0 " + cond6 +
                               "    and hd.madv =  @makhoa" +
                               "    and hd.thangkt = @thang" +
                               "    and hd.namkt   = @nam" + cond5 + cond3 + cond4 + cond2 + 
                               "  group by hd.mahh, hh.tenhh, hh.dvt, " + strGroupTenHH + " hh.kho, kql.diengiai, hd.giaban, nh.tennhom  ";




                // @makhoa, @thang and @nam appear in every variant of the text, so they are always
                // bound.
                NpgsqlCommand mySelectCommand = new NpgsqlCommand(strSQLChung, bsConn);
                mySelectCommand.Parameters.AddWithValue("@makhoa", strMaKhoa);
                mySelectCommand.Parameters.AddWithValue("@thang", strThang);
                mySelectCommand.Parameters.AddWithValue("@nam", strNam);
                if (pTuTruc == 1)
                    mySelectCommand.Parameters.AddWithValue("@tutruc", strTuTruc);

                // Filled the same way FillTable does. Npgsql returns numeric columns for the sums,
                // and the rewriting below reads those columns.
                NpgsqlDataAdapter myAdapter = new NpgsqlDataAdapter();
                myAdapter.SelectCommand = mySelectCommand;
                DataTable dt = new DataTable();
                myAdapter.Fill(dt);
                // The rewriting picks the view the caller asked for while keeping one set of
                // column names. With pLoaiXuat 0, the issue columns already hold the answer, and
                // the underscore columns are zero because no 'nkt' rows were fetched.
                if (dt.Rows.Count > 0)
                {
                    switch (pLoaiXuat)
                    {
                        case 0:
                            {

                                break;
                            }

                        // For returns only, each unprefixed column receives its underscore
                        // counterpart, so consumers read the same column names for either view.
                        case 1:
                            {
                                foreach (DataRow dr in dt.Rows)
                                {
                                    dr["slbhyt"] = dr["_slbhyt"];
                                    dr["ttbhyt"] = dr["_ttbhyt"];
                                    dr["sltreem"] = dr["_sltreem"];
                                    dr["tttreem"] = dr["_tttreem"];
                                    dr["slmienphi"] = dr["_slmienphi"];
                                    dr["ttmienphi"] = dr["_ttmienphi"];
                                    dr["slksk"] = dr["_slksk"];
                                    dr["ttksk"] = dr["_ttksk"];
                                    dr["slthuphi"] = dr["_slthuphi"];
                                    dr["ttthuphi"] = dr["_ttthuphi"];
                                    dr["sltongcong"] = dr["_sltongcong"];
                                    dr["tttongcong"] = dr["_tttongcong"];
                                    // AcceptChanges marks all rows Unchanged, so the returned
                                    // table carries no pending edits.
                                    dt.AcceptChanges();
                                }
                                break;
                            }
                        case 2:
                            {
                                foreach (DataRow dr in dt.Rows)
                                {
                                    dr["slbhyt"] = (Convert.ToDouble(dr["slbhyt"]) - Convert.ToDouble(dr["_slbhyt"]));
                                    dr["ttbhyt"] = Convert.ToDouble(dr["ttbhyt"]) - Convert.ToDouble(dr["_ttbhyt"]);
                                    dr["sltreem"] = Convert.ToDouble(dr["sltreem"]) - Convert.ToDouble(dr["_sltreem"]);
                                    dr["tttreem"] = Convert.ToDouble(dr["tttreem"]) - Convert.ToDouble(dr["_tttreem"]);
                                    dr["slmienphi"] = Convert.ToDouble(dr["slmienphi"]) - Convert.ToDouble(dr["_slmienphi"]);
                                    dr["ttmienphi"] = Convert.ToDouble(dr["ttmienphi"]) - Convert.ToDouble(dr["_ttmienphi"]);
                                    dr["slksk"] = Convert.ToDouble(dr["slksk"]) - Convert.ToDouble(dr["_slksk"]);
                                    dr["ttksk"] = Convert.ToDouble(dr["ttksk"]) - Convert.ToDouble(dr["_ttksk"]);
                                    dr["slthuphi"] = Convert.ToDouble(dr["slthuphi"]) - Convert.ToDouble(dr["_slthuphi"]);
                                    dr["ttthuphi"] = Convert.ToDouble(dr["ttthuphi"]) - Convert.ToDouble(dr["_ttthuphi"]);
                                    dr["sltongcong"] = Convert.ToDouble(dr["sltongcong"]) - Convert.ToDouble(dr["_sltongcong"]);
                                    dr["tttongcong"] = Convert.ToDouble(dr["tttongcong"]) - Convert.ToDouble(dr["_tttongcong"]);


                                    dt.AcceptChanges();
                                }
                                break;
                            }
                    }
                }

                return dt;
            
        }

        /// <summary>
        /// Danh sach bao cao mien giam taik hoa
        /// </summary>
        /// <returns></returns>
        public DataSet GetDsMienGiamTaiKhoa(int pTuNgay, int pDenNgay, string pMaDV)
        {
            // Builds two tables of exemption amounts (thanhtienmg, rows with miengiam = 1) for
            // noitru = 1 service orders. The first table holds one total per patient, admission
            // (maba) and unit, with name, age, address and mathe. The second holds per-service
            // lines for the same filters. Both tables are returned in one DataSet linked on maba.
            string strSQLChung = "";
            string strSQLDichVu = "";

            string strSQLCond = "", strSQLCond1 = "";

            string tbl_dskbh;
            string tbl_dmbenhnhan;
            string tbl_dskbnhan;
            string tbl_donvi;
            string tbl_dmuctt;

            DataSet ds = new DataSet();
            DataTable dtBenhNhan = new DataTable();
            DataTable dtDichVu = new DataTable();

            // The service-order table and the registration table are chosen together, so the age
            // and mathe join reads the same period set as the amounts.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                tbl_dskbh = oTableName.tbl_c_chidinhcls;
                tbl_dskbnhan = oTableName.tbl_c_psdangky;
            }
            else
            {
                tbl_dskbh = oTableName.tbl_s_chidinhcls;
                tbl_dskbnhan = oTableName.tbl_s_psdangky;
            }

            tbl_dmbenhnhan = oTableName.tbl_dmbenhnhan;
            tbl_donvi = oTableName.tbl_dmdonvi;
            tbl_dmuctt = oTableName.tbl_dmcls;

            // If either day bound is 0, only the month and year filters apply. Otherwise ngaykcb
            // must also lie between pTuNgay and pDenNgay inclusive, both given as yyyyMMdd
            // numbers.
            if (pTuNgay == 0 || pDenNgay == 0)
            {
                strSQLCond = " and ls.thangkt = @thang " +
                            " and ls.namkt = @nam ";
            }
            else
            {
                strSQLCond = " and ls.thangkt = @thang " +
                                   " and ls.namkt = @nam " +
                                   " and cast(to_char(ls.ngaykcb,'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                                " and cast(to_char(ls.ngaykcb,'yyyyMMdd') as numeric) <= " + pDenNgay.ToString();
            }

            // An empty pMaDV includes all units. A null pMaDV is not equal to "", so it gets the
            // @madv filter with an empty value.
            if (pMaDV == "")
                strSQLCond1 = "";
            else
                strSQLCond1 = " and ls.madv = @madv ";

            // The inner query sums thanhtienmg, with null counted as 0, per mabn, maba and madv.
            // It is then joined to registration on both mabn and maba for age and mathe, to the
            // patient table for name and address, and to the unit table for tendv. dvttuoi 1 gives
            // 'T', 2 gives 'Tháng', and anything else, including null, gives 'Ngày'. In
            // PostgreSQL, || yields null if holot or ten is null, so hoten is then null.
            strSQLChung = " select mg.madv,  dv.tendv, mg.mabn, mg.maba, bn.holot ||' '||bn.ten as hoten, dk.tuoi||'' as tuoi,  " +
                               "       CASE WHEN dk.dvttuoi = 1 THEN 'T' WHEN dk.dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END as dvtuoi ,  " +
                               "       bn.diachi, dk.mathe, mg.thanhtien   " +
                               " from (select mabn, maba, madv, sum(coalesce(thanhtienmg, 0)) as thanhtien " +
                               "       from " + tbl_dskbh + " ls " +
                               "       where ls.noitru = 1 " +
                               "           and xoa = 0 " +
                               "           and miengiam = 1 " + strSQLCond1 + strSQLCond +
                               "      group by mabn, maba, madv " +
                               "       ) as mg  " +
                               " left outer join " + tbl_dskbnhan + " dk on mg.mabn = dk.mabn and mg.maba = dk.maba " +
                               " left outer join " + tbl_dmbenhnhan + " bn on mg.mabn = bn.mabn " +
                               " left outer join " + tbl_donvi + " dv on mg.madv = dv.madv ";

            // Uses the same WHERE filters as the patient query so that the detail lines add up to
            // the patient totals. Lines are grouped per service code and name, ngaykcb and
            // taikhoan.
            strSQLDichVu = " select mabn, maba, ls.macls, tencls, sum(coalesce(thanhtienmg, 0)) as thanhtien, ls.ngaykcb, ls.taikhoan " +
                                    " from " + tbl_dskbh + " ls" +
                                    " left outer join " + tbl_dmuctt + " dm on ls.macls = dm.macls" +
                                    " where ls.noitru = 1 " +
                                    "      and ls.xoa = 0 " +
                                    "      and miengiam = 1 " + strSQLCond1 + strSQLCond +
                                    " group by mabn, maba, ls.macls, tencls, ls.ngaykcb, ls.taikhoan ";

            // Each command gets its own parameter objects, created by AddWithValue inside the
            // loop, because one parameter object cannot sit in two commands' collections.
            NpgsqlCommand cmdBenhNhan = new NpgsqlCommand(strSQLChung, bsConn);
            NpgsqlCommand cmdDichVu = new NpgsqlCommand(strSQLDichVu, bsConn);
            foreach (NpgsqlCommand cmd in new[] { cmdBenhNhan, cmdDichVu })
            {
                cmd.Parameters.AddWithValue("@thang", strThang);
                cmd.Parameters.AddWithValue("@nam", strNam);
                if (pMaDV != "")
                    cmd.Parameters.AddWithValue("@madv", pMaDV ?? "");
            }
            dtBenhNhan = FillTable(cmdBenhNhan);
            dtDichVu = FillTable(cmdDichVu);


            // The order in which the tables are added matters: the relation below treats Tables[0]
            // as parent and Tables[1] as child.
            ds.Tables.Add(dtBenhNhan);
            ds.Tables.Add(dtDichVu);


            ds.AcceptChanges();
            //Tạo quan hệ giữa 2 table
            DataRelation Rel = new DataRelation("ChiTiet", ds.Tables[0].Columns["maba"], ds.Tables[1].Columns["maba"], false);
            // The relation is created with createConstraints false, so no unique key is set on the
            // parent maba and no foreign key on the child. The same maba under two units is
            // therefore accepted in the parent, and a child row without a parent does not throw.
            // GetChildRows then returns the service lines whose maba matches.
            ds.Relations.Add(Rel);

            // The caller receives both tables and the "ChiTiet" relation.
            return ds;
        }

    }
}
