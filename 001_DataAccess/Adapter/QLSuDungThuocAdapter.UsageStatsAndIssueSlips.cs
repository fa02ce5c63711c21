/*
 * Builds the DataTables behind inpatient drug-use statistics and issue-slip reports by composing
 * PostgreSQL text and running it through base.GetTable. GetThongKeSuDungThuoc takes a per-day grid
 * from GetThuocSuDung and overwrites its day cells with net quantities from GetYLenhSuDung. It
 * then drops each day column that has no positive quantity. The report methods come in pairs: one
 * filters by accounting month, year and department, and its overload also filters by a yyyyMMdd
 * day range. Each method picks the current (tbl_c_) or carried-over (tbl_s_) table set by calling
 * oCheckLogIn.CheckKetChuyen. The period and department come from the shared fields strThang,
 * strNam and strMaKhoa rather than from parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Npgsql;
using System.Windows.Forms;
using LibraryApp;

namespace DataAccess.Adapter
{
    public partial class QLSuDungThuocAdapter : PgFunctions
    {
        #region GetYLenhSuDung
        /// <summary>
        /// Y LENH S? ??NG THU?C
        /// </summary>
        private DataTable GetYLenhSuDung(int iTuNgay, int iDenNgay, string pMaDV, int pTongHop, int pToaMo)
        {
            // Returns one row per item, unit price and ngayhd for inpatient, non-deleted lines in
            // the day range. Quantity and amount are netted as 'xbb' minus 'nkt', and a net
            // quantity of zero is returned as DBNull. The filter strings start empty, so any case
            // not matched below adds no condition.
            string whereToaMo = "", whereTongHop = "", query = "";
            string tbl_c_pshdxn, tbl_dmthuoc, tbl_dmdoituong, tbl_dmkho, tbl_dmkhocp;
            // This check uses strThang, while the report methods below check strThangLV.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                tbl_c_pshdxn = oTableName.tbl_c_pshdxn;
            else
                tbl_c_pshdxn = oTableName.tbl_s_pshdxn;
            tbl_dmthuoc = oTableName.tbl_dmthuoc;
            tbl_dmdoituong = oTableName.tbl_dmdoituong;
            tbl_dmkho = oTableName.tbl_dmkho;
            tbl_dmkhocp = oTableName.tbl_dmkhocp;

            // Only pToaMo == 1 keeps every line. Any other value keeps only lines whose kyhieu is
            // null or empty.
            if (pToaMo == 1)
                whereToaMo = "";
            else
                whereToaMo = " AND coalesce(ct.kyhieu, '') = '' ";

            // pTongHop = -1 means no dain filter, and 0 or 1 keep that dain value (null counts as
            // 0). Any other value also leaves the filter empty, so it behaves like -1.
            if (pTongHop == -1)
                whereTongHop = "";
            else if (pTongHop == 0)
                whereTongHop = " AND coalesce(ct.dain, 0) = 0 ";
            else if (pTongHop == 1)
                whereTongHop = " AND coalesce(ct.dain, 0) = 1 ";

            // An empty pMaDV skips the madv filter. A null pMaDV is not equal to "", so it takes
            // the else branch and filters on madv = ''.
            if (pMaDV == "")
            {
                // ngayhd is returned as an eight-digit yyyyMMdd number so the caller can match it
                // against day column names. The cp.khoaduoc = 1 test in WHERE drops every line
                // that has no matching kh/cp row, even though the joins are LEFT JOINs.
                query = " SELECT ct.mahh, ct.giaban as dongia, " +
                    "     cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                    "     (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt' then soluong else 0 end)) as soluong, " +
                    "     (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' then thanhtien else 0 end)) as thanhtien " +
                    " FROM " + tbl_c_pshdxn + " as ct " +
                    " LEFT JOIN " + tbl_dmkho + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho" +
                    " LEFT JOIN " + tbl_dmkhocp + " cp ON kh.makho = cp.khocp " +
                    " WHERE ct.noitru = 1 " +
                    " AND coalesce(ct.xoa,0) = 0 " + whereToaMo + whereTongHop +
                    "         AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + iTuNgay.ToString() +
                    "         AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + iDenNgay.ToString() +
                    "    AND cp.khoaduoc = 1 " +
                    " GROUP BY ct.mahh, ct.giaban, ngayhd";
            }
            else
            {
                // Same query as above plus a madv condition. Single quotes in pMaDV are doubled so
                // the value stays inside its SQL string literal.
                query = " SELECT ct.mahh, ct.giaban as dongia, " +
                    "     cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                    "     (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt' then soluong else 0 end)) as soluong, " +
                    "     (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' then thanhtien else 0 end)) as thanhtien " +
                    " FROM " + tbl_c_pshdxn + " ct " +
                    " LEFT JOIN " + tbl_dmkho + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho" +
                    " LEFT JOIN " + tbl_dmkhocp + " cp ON kh.makho = cp.khocp " +
                    " WHERE ct.noitru = 1 " +
                    " AND coalesce(ct.xoa,0) = 0 " +
                    "     AND ct.madv = '" + (pMaDV ?? "").Replace("'", "''") + "'" + whereToaMo + whereTongHop +
                    "     AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + iTuNgay.ToString() +
                    "     AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + iDenNgay.ToString() +
                    "    AND cp.khoaduoc = 1 " +
                    " GROUP BY ct.mahh, giaban, ngayhd";
            }
            DataTable table = base.GetTable(query);
            // Net-zero rows are turned into DBNull, for example 5 issued minus 5 returned.
            // GetThongKeSuDungThuoc reads DBNull as 0, so such a row still writes 0 into its day
            // cell.
            foreach (DataRow r in table.Rows)
            {
                if (r["soluong"] != DBNull.Value && Convert.ToDouble(r["soluong"]) == 0)
                {
                    r["soluong"] = DBNull.Value;
                }
            }
            return table;
        }
        #endregion

        /// <summary>
        /// Returns the per-day usage grid. Rows come from GetThuocSuDung and are matched to
        /// GetYLenhSuDung rows on mahh and dongia. The grid is expected to hold columns mahh,
        /// dongia, tong, thanhtien and one column per day named yyyyMMdd, covering 110 consecutive
        /// days from pNgayBD. Both the Compute and the Columns.Remove call below throw if a day
        /// column in that span is missing.
        /// </summary>
        public DataTable GetThongKeSuDungThuoc(DateTime pNgayBD, int iTuNgay, int iDenNgay, string pMaDV, int pTongHop, int pToaMo)
        {
            DataTable t, y_lenh;
            string strFormula = "";
            string sum_Formula = "";
            string sum_where = "";

            // Both sources receive the same filters, so their rows describe the same set of lines.
            t = GetThuocSuDung(pNgayBD, iTuNgay, iDenNgay, pMaDV, pTongHop, pToaMo);
            y_lenh = GetYLenhSuDung(iTuNgay, iDenNgay, pMaDV, pTongHop, pToaMo);

            DateTime iNgayBD = pNgayBD;
            object sum;
            double tong = 0;
            double thanhTien = 0;

            // Nested scan: each order row is compared with every grid row, then with every column
            // of a matching grid row. The cost grows with rows × rows × columns.
            if (y_lenh.Rows.Count > 0)
            {
                foreach (DataRow r in y_lenh.Rows)
                {
                    foreach (DataRow r1 in t.Rows)
                    {
                        // Equals on boxed values also compares their types. mahh and dongia must
                        // come back from both queries as the same .NET type, or no rows match.
                        if ((r["mahh"].Equals(r1["mahh"])) && (r["dongia"].Equals(r1["dongia"])))
                        {
                            foreach (DataColumn dc in t.Columns)
                            {
                                // The order's numeric ngayhd is turned into text and compared with
                                // column names. A row whose day has no column in the grid is
                                // skipped.
                                if (((r["ngayhd"] ?? "").ToString()) == dc.ColumnName)
                                {
                                    // The day cell is overwritten, not added to, so the value
                                    // GetThuocSuDung put there is replaced by the net order
                                    // quantity.
                                    r1[dc.ColumnName] = Convert.ToDouble((r["soluong"] == DBNull.Value) ? 0 : r["soluong"]);
                                    // tong is added to, not rebuilt. For example, tong 5 plus
                                    // soluong 3 gives 8. If two order rows hit the same cell, the
                                    // cell keeps only the last quantity while tong includes both.
                                    r1["tong"] = Convert.ToDouble((r1["tong"] == DBNull.Value) ? 0 : r1["tong"]) + Convert.ToDouble((r["soluong"] == DBNull.Value) ? 0 : r["soluong"]);
                                    // thanhtien is recomputed from the running tong. Example: tong
                                    // 8 × dongia 1250 = 10000, rounded to whole units. The amount
                                    // summed by the query is not used here.
                                    r1["thanhtien"] = Math.Round((Convert.ToDouble((r1["tong"] == DBNull.Value) ? 0 : r1["tong"]) * Convert.ToDouble((r1["dongia"] == DBNull.Value) ? 0 : r1["dongia"])), 0);
                                }
                            }
                        }
                    }
                }
            }
            // Commits the cell edits so every row reports Unchanged to anything that reads row
            // states later.
            t.AcceptChanges();

            if (t.Rows.Count > 0)
            {
                // Walks 110 days from pNgayBD and removes each day column whose sum of strictly
                // positive cells is 0. For example, cells 2 and -2 sum to 2 and the column stays,
                // while cells 0 and -1 sum to nothing and it is removed.
                for (int i = 1; i <= 110; i++)
                {
                    // Builds the column name: the year is not padded, and month and day are padded
                    // to two digits. This matches the yyyyMMdd text of years with four digits.
                    strFormula = iNgayBD.Year + iNgayBD.Month.ToString().PadLeft(2, '0') + iNgayBD.Day.ToString().PadLeft(2, '0');
                    sum_Formula = "SUM([" + strFormula + "])";
                    sum_where = "[" + strFormula + "] > 0";
                    // The filter counts only cells above 0. With no such cell, Compute returns
                    // DBNull, which is read as 0.
                    sum = t.Compute(sum_Formula, sum_where);
                    tong = Convert.ToDouble((sum == DBNull.Value) ? 0 : sum);
                    if (tong == 0)
                    {
                        t.Columns.Remove(strFormula);
                    }
                    // The date advances even when the column is kept, so the loop always covers
                    // exactly 110 calendar days.
                    iNgayBD = iNgayBD.AddDays(1);
                }

            }
            t.AcceptChanges();

            return t;
        }

        #region Bao cao phieu xuat theo tung phieu xuat
        /// <summary>
        /// Returns 'xbb' issue lines for inpatients, summed per item and unit price, for the month,
        /// year and department in the class fields. Lines must be non-deleted and have null or zero
        /// toatutruc. Rows are sorted by khoql, then item name.
        /// </summary>
        public DataTable GetBaoCaoPhieuXuatSanPham(int ptonghop)
        {
            string query, tbl_c_pshdxn, tbl_dmthuoc, tbl_c_chungtu,
                tbl_dmkhoql, tbl_dmloaikhoql, tbl_dmnhomsp;
            // Chooses the current or carried-over line table from strThangLV. The filter itself
            // still uses strThang and strNam.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                tbl_c_pshdxn = oTableName.tbl_c_pshdxn;
                tbl_c_chungtu = oTableName.tbl_c_chungtu;
            }
            else
            {
                tbl_c_pshdxn = oTableName.tbl_s_pshdxn;
                tbl_c_chungtu = oTableName.tbl_s_chungtu;
            }
            tbl_dmthuoc = oTableName.tbl_dmthuoc;
            tbl_dmkhoql = oTableName.tbl_dmkhoql;
            tbl_dmloaikhoql = oTableName.tbl_dmloaikhoql;
            tbl_dmnhomsp = oTableName.tbl_dmnhomsp;

            // A negative ptonghop returns every dain value. Zero or above keeps only lines whose
            // dain equals it.
            if (ptonghop < 0)
            {
                // Subquery k uses DISTINCT ON (mahh), which keeps at most one row per item, so the
                // join cannot multiply lines. Its columns are not selected, and it always reads
                // the current schema. Grouping on loaixn adds no split because WHERE fixes it to
                // 'xbb'.
                query = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                    " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                    " sum(hd.soluong) as soluong, " +
                    " hd.giaban as dongia , " +
                    " sum(hd.thanhtien) as thanhtien " +
                    " FROM " + tbl_c_pshdxn + " hd " +
                    " LEFT JOIN " + tbl_dmthuoc + " hh ON hd.mahh = hh.mahh " +
                    " LEFT JOIN (select distinct on (mahh) mahh, bhyt from current.dmkho kh " +
                    "              left join current.dmkhocp kcp on kcp.khocp = kh.makho " +
                    "              where kcp.khoaduoc = 1 and kcp.loai = 1 " +
                    "           ) k ON hh.mahh = k.mahh " +
                    " LEFT JOIN " + tbl_dmloaikhoql + " khoql ON hh.kho = khoql.kho " +
                    " LEFT JOIN " + tbl_dmnhomsp + " nh ON hh.manhom = nh.manhom " +
                    " WHERE hd.noitru = 1 " +
                    "       AND hd.loaixn = 'xbb' " +
                    "       AND hd.xoa = 0 " +
                    "       AND hd.thangkt = '" + strThang + "'" +
                    "     AND hd.namkt = '" + strNam + "'" +
                    "     AND hd.madv = '" + strMaKhoa + "' " +
                    "       AND coalesce(hd.toatutruc, 0) = 0 " +
                    " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, "  +
                    "       hh.kho, hh.khoql, khoql.diengiai ,  " +
                    "       hd.giaban, hd.loaixn " +
                    " ORDER BY hh.khoql, hh.tenhh ";
            }
            else
            {
                // Same as the query above except for the exact dain condition.
                query = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                    " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                    " sum(hd.soluong) as soluong, " +
                    " hd.giaban as dongia , " +
                    " sum(hd.thanhtien) as thanhtien " +
                    " FROM " + tbl_c_pshdxn + " hd " +
                    " LEFT JOIN " + tbl_dmthuoc + " hh ON hd.mahh = hh.mahh " +
                    " LEFT JOIN (select distinct on (mahh) mahh, bhyt from current.dmkho kh " +
                    "              left join current.dmkhocp kcp on kcp.khocp = kh.makho " +
                    "              where kcp.khoaduoc = 1 and kcp.loai = 1 " +
                    "             ) k ON hh.mahh = k.mahh " +
                    " LEFT JOIN " + tbl_dmloaikhoql + " khoql ON hh.kho = khoql.kho " +
                    " LEFT JOIN " + tbl_dmnhomsp + " nh ON hh.manhom = nh.manhom " +
                    " WHERE hd.noitru = 1 " +
                    "       AND hd.loaixn = 'xbb' " +
                    "       AND hd.xoa = 0 " +
                    "       AND hd.thangkt = '" + strThang + "'" +
                    "     AND hd.namkt = '" + strNam + "'" +
                    "     AND hd.madv = '" + strMaKhoa + "' " +
                    "       AND hd.dain = " + ptonghop.ToString() +
                    "       AND coalesce(hd.toatutruc, 0) = 0 " +
                    " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, "  +
                    "       hh.kho, hh.khoql, khoql.diengiai ,  " +
                    "       hd.giaban, hd.loaixn " +
                    " ORDER BY hh.khoql, hh.tenhh ";
            }
            // Rows come back in database order from ORDER BY hh.khoql, hh.tenhh; no client-side
            // change is made.
            DataTable table = base.GetTable(query);
            return table;
        }
        /// <summary>
        /// Date-range overload: adds pTuNgay ≤ ngayhd ≤ pDenNgay, compared as eight-digit yyyyMMdd
        /// numbers, on top of the month, year and department filters. The range and the accounting
        /// month must overlap for any row to return. It does not join subquery k.
        /// </summary>
        public DataTable GetBaoCaoPhieuXuatSanPham(int pTuNgay, int pDenNgay, int pTongHop)
        {
            string query, tbl_c_pshdxn, tbl_dmthuoc, tbl_c_chungtu,
                tbl_dmkhoql, tbl_dmloaikhoql, tbl_dmnhomsp;
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                tbl_c_pshdxn = oTableName.tbl_c_pshdxn;
                tbl_c_chungtu = oTableName.tbl_c_chungtu;
            }
            else
            {
                tbl_c_pshdxn = oTableName.tbl_s_pshdxn;
                tbl_c_chungtu = oTableName.tbl_s_chungtu;
            }
            tbl_dmthuoc = oTableName.tbl_dmthuoc;
            tbl_dmkhoql = oTableName.tbl_dmkhoql;
            tbl_dmloaikhoql = oTableName.tbl_dmloaikhoql;
            tbl_dmnhomsp = oTableName.tbl_dmnhomsp;

            // A negative pTongHop skips the dain filter. Any other value must match dain exactly.
            if (pTongHop < 0)
            {
                // The CASE on loaixn always yields the sums, because WHERE already keeps only
                // 'xbb'. Grouping on loaixn is what makes a CASE on it legal in this select.
                query = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                    " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                    " CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                    " hd.giaban as dongia , " +
                    " CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien " +
                    " FROM " + tbl_c_pshdxn + " hd " +
                    " LEFT JOIN " + tbl_dmthuoc + " hh ON hd.mahh = hh.mahh " +
                    " LEFT JOIN " + tbl_dmloaikhoql + " khoql ON hh.kho = khoql.kho " +
                    " LEFT JOIN " + tbl_dmnhomsp + " nh ON hh.manhom = nh.manhom " +
                    " WHERE hd.noitru = 1 " +
                    "       AND hd.loaixn = 'xbb' " +
                    "       AND hd.xoa = 0 " +
                    "       AND hd.thangkt = '" + strThang + "'" +
                    "     AND hd.namkt = '" + strNam + "'" +
                    "     AND hd.madv = '" + strMaKhoa + "' " +
                    "       AND coalesce(hd.toatutruc, 0) = 0 " +
                    "       AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                    "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                    " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                    "       hh.kho, hh.khoql, khoql.diengiai ,  " +
                    "       hd.giaban, hd.loaixn " +
                    " ORDER BY hh.khoql, hh.tenhh ";
            }
            else
            {
                // Same as the query above plus the exact dain condition.
                query = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                    " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                    " CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                    " hd.giaban as dongia , " +
                    " CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien " +
                    " FROM " + tbl_c_pshdxn + " hd " +
                    " LEFT JOIN " + tbl_dmthuoc + " hh ON hd.mahh = hh.mahh " +
                    " LEFT JOIN " + tbl_dmloaikhoql + " khoql ON hh.kho = khoql.kho " +
                    " LEFT JOIN " + tbl_dmnhomsp + " nh ON hh.manhom = nh.manhom " +
                    " WHERE hd.noitru = 1 " +
                    "       AND hd.loaixn = 'xbb' " +
                    "       AND hd.xoa = 0 " +
                    "       AND hd.thangkt = '" + strThang + "'" +
                    "     AND hd.namkt = '" + strNam + "'" +
                    "     AND hd.madv = '" + strMaKhoa + "' " +
                    "       AND hd.dain = " + pTongHop.ToString() +
                    "       AND coalesce(hd.toatutruc, 0) = 0 " +
                    "       AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                    "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                    " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                    "       hh.kho, hh.khoql, khoql.diengiai ,  " +
                    "       hd.giaban, hd.loaixn " +
                    " ORDER BY hh.khoql, hh.tenhh ";
            }
            DataTable table = base.GetTable(query);
            return table;
        }
        #endregion

        #region Bao cao phieu xuat theo chung tu
        /// <summary>
        /// Returns one row per inpatient 'xbb' voucher header for the class month, year and
        /// department, without aggregation. Rows are ordered by voucher date, then by the patient's
        /// given name.
        /// </summary>
        public DataTable GetBaoCaoPhieuXuatChungTu(int pTongHop)
        {
            string query, tbl_c_chungtu, tbl_c_psdangky, tbl_c_bnnoitru;
            // The voucher and registration tables switch together between current and carried-over
            // sets. The patient directory is always the same table.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                tbl_c_chungtu = oTableName.tbl_c_chungtu;
                tbl_c_psdangky = oTableName.tbl_c_psdangky;
                tbl_c_bnnoitru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                tbl_c_chungtu = oTableName.tbl_s_chungtu;
                tbl_c_psdangky = oTableName.tbl_s_psdangky;
                tbl_c_bnnoitru = oTableName.tbl_s_bnnoitru;
            }
            string tbl_dmbenhnhan = oTableName.tbl_dmbenhnhan;

            // A negative pTongHop returns every dain value. Otherwise only headers whose dain
            // equals it are returned.
            if (pTongHop < 0)
            {
                // In PostgreSQL, || with a null operand gives null, so hoten is null when holot or
                // ten is null. dvttuoi 1 maps to 'T' and 2 maps to 'Tháng'. Anything else,
                // including null when no registration row matches, maps to 'Ngày'. Each matching
                // registration row yields its own output row.
                query = " SElECT ps.sohd, " +
                    "    ps.ngayhd, ps.mabn, ps.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                    "    CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                    "          WHEN dk.dvttuoi = 2 THEN 'Tháng' " +
                    "          ELSE 'Ngày' END as dvtuoi , " +
                    "    dk.mathe, ps.thanhtien " +
                    " FROM " + tbl_c_chungtu + " ps " +
                    " LEFT JOIN " + tbl_dmbenhnhan + " bn ON ps.mabn = bn.mabn " +
                    " LEFT JOIN " + tbl_c_psdangky + " dk ON ps.makh = dk.maba and ps.mabn = dk.mabn " +
                    " WHERE ps.noitru  = 1 " +
                    "       AND ps.loaixn = 'xbb' " +
                    "       AND ps.xoa = 0 " +
                    "       AND ps.thangkt = '" + strThang + "'" +
                    "     AND ps.namkt = '" + strNam + "'" +
                    "     AND ps.madv = '" + strMaKhoa + "' " +
                    "       AND coalesce(ps.toatutruc, 0) = 0 " +
                    " ORDER BY ps.ngayhd, bn.ten ";
            }
            else
            {
                // Same as the query above except for the exact dain condition.
                query = " SElECT ps.sohd, " +
                    "    ps.ngayhd, ps.mabn, ps.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                    "    CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                    "          WHEN dk.dvttuoi = 2 THEN 'Tháng' " +
                    "          ELSE 'Ngày' END as dvtuoi , " +
                    "    dk.mathe, ps.thanhtien " +
                    " FROM " + tbl_c_chungtu + " ps " +
                    " LEFT JOIN " + tbl_dmbenhnhan + " bn ON ps.mabn = bn.mabn " +
                    " LEFT JOIN " + tbl_c_psdangky + " dk ON ps.makh = dk.maba and ps.mabn = dk.mabn " +
                    " WHERE ps.noitru  = 1 " +
                    "       AND ps.loaixn = 'xbb' " +
                    "       AND ps.xoa = 0 " +
                    "       AND ps.thangkt = '" + strThang + "'" +
                    "     AND ps.namkt = '" + strNam + "'" +
                    "     AND ps.madv = '" + strMaKhoa + "' " +
                    "       AND ps.dain = " + pTongHop.ToString() +
                    "       AND coalesce(ps.toatutruc, 0) = 0 " +
                    " ORDER BY ps.ngayhd, bn.ten ";
            }
            DataTable table = base.GetTable(query);
            return table;
        }
        /// <summary>
        /// Date-range overload of the voucher list. It adds pTuNgay ≤ ngayhd ≤ pDenNgay as yyyyMMdd
        /// numbers to the month, year and department filters.
        /// </summary>
        public DataTable GetBaoCaoPhieuXuatChungTu(int pTuNgay, int pDenNgay, int pTongHop)
        {
            string query, tbl_c_chungtu, tbl_c_psdangky, tbl_c_bnnoitru;
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                tbl_c_chungtu = oTableName.tbl_c_chungtu;
                tbl_c_psdangky = oTableName.tbl_c_psdangky;
                tbl_c_bnnoitru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                tbl_c_chungtu = oTableName.tbl_s_chungtu;
                tbl_c_psdangky = oTableName.tbl_s_psdangky;
                tbl_c_bnnoitru = oTableName.tbl_s_bnnoitru;
            }
            string tbl_dmbenhnhan = oTableName.tbl_dmbenhnhan;

            // A negative pTongHop skips the dain filter. Any other value must match dain exactly.
            if (pTongHop < 0)
            {
                // Same columns and age-unit mapping as the month-only voucher query, with the day
                // range added in WHERE.
                query = " SElECT ps.sohd, " +
                    "    ps.ngayhd, ps.mabn, ps.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                    "    CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                    "          WHEN dk.dvttuoi = 2 THEN 'Tháng' " +
                    "          ELSE 'Ngày' END as dvtuoi , " +
                    "    dk.mathe, ps.thanhtien " +
                    " FROM " + tbl_c_chungtu + " ps " +
                    " LEFT JOIN " + tbl_dmbenhnhan + " bn ON ps.mabn = bn.mabn " +
                    " LEFT JOIN " + tbl_c_psdangky + " dk ON ps.makh = dk.maba and ps.mabn = dk.mabn " +
                    " WHERE ps.noitru = 1 " +
                    "       AND ps.loaixn = 'xbb' " +
                    "       AND ps.xoa = 0 " +
                    "       AND ps.thangkt = '" + strThang + "'" +
                    "     AND ps.namkt = '" + strNam + "'" +
                    "     AND ps.madv = '" + strMaKhoa + "' " +
                    "       AND coalesce(ps.toatutruc, 0) = 0 " +
                    "       AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                    "      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                    " ORDER BY ps.ngayhd, bn.ten ";
            }
            else
            {
                // Same as the query above plus the exact dain condition.
                query = " SElECT ps.sohd, " +
                    "    ps.ngayhd, ps.mabn, ps.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                    "    CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                    "          WHEN dk.dvttuoi = 2 THEN 'Tháng' " +
                    "          ELSE 'Ngày' END as dvtuoi , " +
                    "    dk.mathe, ps.thanhtien " +
                    " FROM " + tbl_c_chungtu + " ps " +
                    " LEFT JOIN " + tbl_dmbenhnhan + " bn ON ps.mabn = bn.mabn " +
                    " LEFT JOIN " + tbl_c_psdangky + " dk ON ps.makh = dk.maba and ps.mabn = dk.mabn " +
                    " WHERE ps.noitru = 1 " +
                    "       AND ps.loaixn = 'xbb' " +
                    "       AND ps.xoa = 0 " +
                    "       AND ps.thangkt = '" + strThang + "'" +
                    "     AND ps.namkt = '" + strNam + "'" +
                    "     AND ps.madv = '" + strMaKhoa + "' " +
                    "       AND ps.dain = " + pTongHop.ToString() +
                    "       AND coalesce(ps.toatutruc, 0) = 0 " +
                    "       AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                    "      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                    " ORDER BY ps.ngayhd, bn.ten ";
            }
            DataTable table = base.GetTable(query);
            return table;
        }
        #endregion

        #region Bao cao phieu xuat benh nhan
        /// <summary>
        /// Returns issue lines per patient, voucher and item for the class month, year and
        /// department. Quantity and amount are summed per unit price, and rows are sorted by given
        /// name, khoql and item name.
        /// </summary>
        public DataTable GetBaoCaoXuatBenhNhan(int ptonghop)
        {
            string query, tbl_c_pshdxn, tbl_dmthuoc, tbl_c_chungtu, tbl_c_psdangky, tbl_c_bnnoitru;
            // The line, voucher and registration tables switch together between current and
            // carried-over sets, based on strThangLV.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                tbl_c_pshdxn = oTableName.tbl_c_pshdxn;
                tbl_c_chungtu = oTableName.tbl_c_chungtu;
                tbl_c_psdangky = oTableName.tbl_c_psdangky;
                tbl_c_bnnoitru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                tbl_c_pshdxn = oTableName.tbl_s_pshdxn;
                tbl_c_chungtu = oTableName.tbl_s_chungtu;
                tbl_c_psdangky = oTableName.tbl_s_psdangky;
                tbl_c_bnnoitru = oTableName.tbl_s_bnnoitru;
            }
            tbl_dmthuoc = oTableName.tbl_dmthuoc;
            string tbl_dmkhoql = oTableName.tbl_dmkhoql;
            string tbl_dmloaikhoql = oTableName.tbl_dmloaikhoql;
            string tbl_dmnhomsp = oTableName.tbl_dmnhomsp;
            string tbl_dmbenhnhan = oTableName.tbl_dmbenhnhan;
            // A negative ptonghop skips the dain filter. Zero or above must match dain exactly.
            if (ptonghop < 0)
            {
                // idbenhnhan joins voucher number, makh and full name with ' - ' into one text
                // key. It becomes null when any part is null, including holot or ten. The GROUP BY
                // lists every non-aggregated column, so each output row is one item at one price
                // on one voucher for one patient.
                query = " SElECT hd.sohd, hd.mabn, hd.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                    " hd.sohd ||' - '||hd.makh||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                    " CASE WHEN dk.dvttuoi = 1 THEN 'T'" +
                    "       WHEN dk.dvttuoi = 2 THEN 'Tháng' " +
                    "       ELSE 'Ngày' END as dvtuoi , " +
                    " dk.mathe, " +
                    " hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom," +
                    " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                    " CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                    " hd.giaban as dongia , " +
                    " CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien " +
                    " FROM " + tbl_c_pshdxn + " hd " +
                    " LEFT JOIN " + tbl_dmbenhnhan + " bn ON hd.mabn= bn.mabn " +
                    " LEFT JOIN " + tbl_c_psdangky + " dk ON hd.makh= dk.maba and hd.mabn= dk.mabn " +
                    " LEFT JOIN " + tbl_dmthuoc + " hh ON hd.mahh= hh.mahh " +
                    " LEFT JOIN " + tbl_dmloaikhoql + " khoql ON hh.kho= khoql.kho " +
                    " LEFT JOIN " + tbl_dmnhomsp + " nh ON hh.manhom= nh.manhom " +
                    " WHERE hd.noitru = 1 " +
                    "       AND hd.loaixn = 'xbb' " +
                    "       AND hd.xoa = 0 " +
                    "       AND hd.thangkt = '" + strThang + "'" +
                    "     AND hd.namkt = '" + strNam + "'" +
                    "     AND hd.madv = '" + strMaKhoa + "' " +
                    "       AND coalesce(hd.toatutruc, 0) = 0 " +
                    " GROUP BY hd.mabn, hd.sohd, hd.makh, bn.holot, bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, "  +
                    "      hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, "  +
                    "       hh.kho, hh.khoql, khoql.diengiai ,  "  +
                    "       hd.giaban, hd.loaixn " +
                    " ORDER BY bn.ten, hh.khoql, hh.tenhh ";
            }
            else
            {
                // Same as the query above except for the exact dain condition.
                query = " SElECT hd.sohd, hd.mabn, hd.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                    " hd.sohd ||' - '||hd.makh||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                    " CASE WHEN dk.dvttuoi = 1 THEN 'T'" +
                    "       WHEN dk.dvttuoi = 2 THEN 'Tháng' " +
                    "       ELSE 'Ngày' END as dvtuoi , " +
                    " dk.mathe, " +
                    " hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom," +
                    " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                    " CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                    " hd.giaban as dongia , " +
                    " CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien " +
                    " FROM " + tbl_c_pshdxn + " hd " +
                    " LEFT JOIN " + tbl_dmbenhnhan + " bn ON hd.mabn= bn.mabn " +
                    " LEFT JOIN " + tbl_c_psdangky + " dk ON hd.makh= dk.maba and hd.mabn= dk.mabn " +
                    " LEFT JOIN " + tbl_dmthuoc + " hh ON hd.mahh= hh.mahh " +
                    " LEFT JOIN " + tbl_dmloaikhoql + " khoql ON hh.kho= khoql.kho " +
                    " LEFT JOIN " + tbl_dmnhomsp + " nh ON hh.manhom= nh.manhom " +
                    " WHERE hd.noitru = 1 " +
                    "       AND hd.loaixn = 'xbb' " +
                    "       AND hd.xoa = 0 " +
                    "       AND hd.thangkt = '" + strThang + "'" +
                    "     AND hd.namkt = '" + strNam + "'" +
                    "     AND hd.madv = '" + strMaKhoa + "' " +
                    "       AND hd.dain = " + ptonghop.ToString() +
                    "       AND coalesce(hd.toatutruc, 0) = 0 " +
                    " GROUP BY hd.mabn, hd.sohd, hd.makh, bn.holot, bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, "  +
                    "      hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, "  +
                    "       hh.kho, hh.khoql, khoql.diengiai ,  "  +
                    "       hd.giaban, hd.loaixn " +
                    " ORDER BY bn.ten, hh.khoql, hh.tenhh ";
            }
            DataTable table = base.GetTable(query);
            return table;
        }
        /// <summary>
        /// Date-range overload of the per-patient report. It adds pTuNgay ≤ ngayhd ≤ pDenNgay,
        /// compared as yyyyMMdd numbers, to the same month, year and department filters.
        /// </summary>
        public DataTable GetBaoCaoXuatBenhNhan(int pTuNgay, int pDenNgay, int ptonghop)
        {
            string query, tbl_c_pshdxn, tbl_dmthuoc, tbl_c_chungtu, tbl_c_psdangky, tbl_c_bnnoitru;
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                tbl_c_pshdxn = oTableName.tbl_c_pshdxn;
                tbl_c_chungtu = oTableName.tbl_c_chungtu;
                tbl_c_psdangky = oTableName.tbl_c_psdangky;
                tbl_c_bnnoitru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                tbl_c_pshdxn = oTableName.tbl_s_pshdxn;
                tbl_c_chungtu = oTableName.tbl_s_chungtu;
                tbl_c_psdangky = oTableName.tbl_s_psdangky;
                tbl_c_bnnoitru = oTableName.tbl_s_bnnoitru;
            }
            tbl_dmthuoc = oTableName.tbl_dmthuoc;
            string tbl_dmkhoql = oTableName.tbl_dmkhoql;
            string tbl_dmloaikhoql = oTableName.tbl_dmloaikhoql;
            string tbl_dmnhomsp = oTableName.tbl_dmnhomsp;
            string tbl_dmbenhnhan = oTableName.tbl_dmbenhnhan;
            // A negative ptonghop skips the dain filter. Any other value must match dain exactly.
            if (ptonghop < 0)
            {
                // Same grouping and idbenhnhan key as the month-only query, with the day range
                // added in WHERE.
                query = " SElECT hd.sohd, hd.mabn, hd.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                    " hd.sohd||' - '||hd.makh||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                    " CASE WHEN dk.dvttuoi = 1 THEN 'T'" +
                    "       WHEN dk.dvttuoi = 2 THEN 'Tháng' " +
                    "       ELSE 'Ngày' END as dvtuoi , " +
                    " dk.mathe, " +
                    " hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom," +
                    " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                    " CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                    " hd.giaban as dongia , " +
                    " CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien " +
                    " FROM " + tbl_c_pshdxn + " hd " +
                    " LEFT JOIN " + tbl_dmbenhnhan + " bn ON hd.mabn = bn.mabn " +
                    " LEFT JOIN " + tbl_c_psdangky + " dk ON hd.makh = dk.maba and hd.mabn= dk.mabn " +
                    " LEFT JOIN " + tbl_dmthuoc + " hh ON hd.mahh = hh.mahh " +
                    " LEFT JOIN " + tbl_dmloaikhoql + " khoql ON hh.kho = khoql.kho " +
                    " LEFT JOIN " + tbl_dmnhomsp + " nh ON hh.manhom = nh.manhom " +
                    " WHERE hd.noitru = 1 " +
                    "       AND hd.loaixn = 'xbb' " +
                    "       AND hd.xoa = 0 " +
                    "       AND hd.thangkt = '" + strThang + "'" +
                    "     AND hd.namkt = '" + strNam + "'" +
                    "     AND hd.madv = '" + strMaKhoa + "' " +
                    "       AND coalesce(hd.toatutruc, 0) = 0 " +
                    "       AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                    "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                    " GROUP BY hd.mabn, hd.sohd, hd.makh, bn.holot, bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, "  +
                    "      hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, "  +
                    "       hh.kho, hh.khoql, khoql.diengiai ,  "  +
                    "       hd.giaban, hd.loaixn " +
                    " ORDER BY bn.ten, hh.khoql, hh.tenhh ";
            }
            else
            {
                // Same as the query above plus the exact dain condition.
                query = " SElECT hd.sohd, hd.mabn, hd.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                    " hd.sohd||' - '||hd.makh||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                    " CASE WHEN dk.dvttuoi = 1 THEN 'T'" +
                    "       WHEN dk.dvttuoi = 2 THEN 'Tháng' " +
                    "       ELSE 'Ngày' END as dvtuoi , " +
                    " dk.mathe, " +
                    " hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom," +
                    " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                    " CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                    " hd.giaban as dongia , " +
                    " CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien " +
                    " FROM " + tbl_c_pshdxn + " hd " +
                    " LEFT JOIN " + tbl_dmbenhnhan + " bn ON hd.mabn = bn.mabn " +
                    " LEFT JOIN " + tbl_c_psdangky + " dk ON hd.makh = dk.maba and hd.mabn= dk.mabn " +
                    " LEFT JOIN " + tbl_dmthuoc + " hh ON hd.mahh = hh.mahh " +
                    " LEFT JOIN " + tbl_dmloaikhoql + " khoql ON hh.kho = khoql.kho " +
                    " LEFT JOIN " + tbl_dmnhomsp + " nh ON hh.manhom = nh.manhom " +
                    " WHERE hd.noitru = 1 " +
                    "       AND hd.loaixn = 'xbb' " +
                    "       AND hd.xoa = 0 " +
                    "       AND hd.thangkt = '" + strThang + "'" +
                    "     AND hd.namkt = '" + strNam + "'" +
                    "     AND hd.madv = '" + strMaKhoa + "' " +
                    "       AND hd.dain = " + ptonghop.ToString() +
                    "       AND coalesce(hd.toatutruc, 0) = 0 " +
                    "       AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                    "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                    " GROUP BY hd.mabn, hd.sohd, hd.makh, bn.holot, bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, "  +
                    "      hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, "  +
                    "       hh.kho, hh.khoql, khoql.diengiai ,  "  +
                    "       hd.giaban, hd.loaixn " +
                    " ORDER BY bn.ten, hh.khoql, hh.tenhh ";
            }
            DataTable table = base.GetTable(query);
            return table;
        }
        #endregion
    }
}
