/*
 * Builds SELECT text for a set of report queries and hands each to GetTable, returning the
 * resulting DataTable unchanged. Every public method first calls
 * oCheckLogIn.CheckKetChuyen(strThangLV) to choose a table set: the tbl_c_ names when it returns
 * false, the tbl_s_ names when it returns true. The queries then filter on strThang, strNam and
 * strTuTruc, which the methods read from the instance at call time; all methods except the first
 * also filter on strMaKhoa. Each of these text values passes through EscapeSqlText before it is
 * spliced into a quoted literal. The methods pair 'xbb' rows against 'nkt'/'ttt'/'tto' rows,
 * either summed per item from pshdxn or listed per document from chungtu, and ptonghop decides how
 * dain is filtered.
 */
using Npgsql;
using System;
using System.Data;

namespace DataAccess.Adapter
{
    public partial class QLSuDungThuocAdapter : PgFunctions
    {
        /// <summary>
        /// Turns null into an empty string and doubles every single quote, so the value can sit
        /// between the quotes of a SQL literal; for example ab'c becomes ab''c. Only quotes are
        /// changed and no quotes are added, so each caller wraps the result in '...' itself, as
        /// every query below does.
        /// </summary>
        private static string EscapeSqlText(string pValue)
        {
            return (pValue ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Lists chungtu headers with loaixn 'xtt', nhanct = 1 and xoa = 0 for strThang/strNam
        /// whose makh equals strTuTruc and whose ngayhd falls from pTuNgay to pDenNgay inclusive.
        /// Both bounds must be eight-digit yyyyMMdd integers, because ngayhd is rendered with
        /// to_char in that form and cast to numeric before the comparison. Unlike the other methods
        /// here, this one applies no strMaKhoa filter.
        /// </summary>
        public DataTable GetBaoCaoTuTrucChungTu(int pTuNgay, int pDenNgay)
        {
            string strSQL, strTableCT;

            // CheckKetChuyen picks the table family: false reads tbl_c_chungtu and true reads
            // tbl_s_chungtu. Every method below repeats this switch, so each table a query uses
            // needs both its c and its s name in the two branches.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
                strTableCT = oTableName.tbl_c_chungtu;
            else
                strTableCT = oTableName.tbl_s_chungtu;

            string strBNView = oTableName.tbl_dmdonvi;
            // The dmdonvi join trims both codes and accepts only loaidv = 3. Because it is a LEFT
            // JOIN, a header with no matching unit is still listed, with tendv null. Rows are
            // ordered by ngayhd and then sohd.
            strSQL = " SElECT ps.sohd, ps.ngayhd, dv.tendv, ps.ghichu as lydo, ps.thanhtien " +
                     " FROM " + strTableCT + " ps " +
                     " LEFT JOIN " + strBNView + " dv ON trim(ps.makh)= trim(dv.madv) and  dv.loaidv = 3 " +
                     " WHERE ps.loaixn = 'xtt' and ps.nhanct = 1       AND ps.xoa = 0 " +
                     "      AND ps.thangkt = '" + EscapeSqlText(strThang) + "'      AND ps.namkt = '" + EscapeSqlText(strNam) + "'      AND ps.makh = '" + EscapeSqlText(strTuTruc) + "' " +
                     "       AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + "      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() + " " +
                     " ORDER BY ps.ngayhd, ps.sohd ";

            DataTable oDT = GetTable(strSQL);

            return oDT;
        }

        /// <summary>
        /// Sums soluong and thanhtien of the 'xbb' lines in pshdxn per item, filtered by strThang,
        /// strNam, strTuTruc, strMaKhoa, xoa = 0 and toatutruc != 0. With ptonghop below zero, the
        /// lines are read on their own. With ptonghop zero or above, each line must also match a
        /// chungtu header whose dain equals ptonghop. Rows are ordered by khoql, tennhom and tenhh.
        /// </summary>
        public DataTable GetBaoCaoTuTrucXuatSanPham(int ptonghop)
        {
            string strSQL, strTableCT, strTableCTSV, strViewThuoc, strViewKHOQL, strViewLKHOQL, strViewNHOMSP;
            // The pshdxn lines and their chungtu headers always come from the same family, c or s,
            // so the header join in the second query matches within one family.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                strTableCT = oTableName.tbl_c_pshdxn;
                strTableCTSV = oTableName.tbl_c_chungtu;
            }
            else
            {
                strTableCT = oTableName.tbl_s_pshdxn;
                strTableCTSV = oTableName.tbl_s_chungtu;
            }

            strViewThuoc = oTableName.tbl_dmthuoc;
            strViewKHOQL = oTableName.tbl_dmkhoql;
            strViewLKHOQL = oTableName.tbl_dmloaikhoql;
            strViewNHOMSP = oTableName.tbl_dmnhomsp;

            // A negative ptonghop means no dain filter at all. Any other value, including 0, is
            // matched exactly against ct.dain.
            if (ptonghop < 0)
            {
                // The WHERE keeps only loaixn = 'xbb' and loaixn is grouped, so the CASE always
                // takes its sum branch. Grouping by handung, solo, giaban, noitru and kyhieu
                // splits one item across several rows; the same mahh sold at two prices from one
                // lot gives two rows. noitru and tmo become 'X' or '' flags, and a null kyhieu
                // counts as empty.
                strSQL = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hd.handung, hd.solo, hh.manhom, nh.tennhom, " +
                         " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                         " CASE WHEN COALESCE(hd.noitru,0) = 0 THEN '' ELSE 'X' END as noitru, " +
                         " CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                         " hd.giaban as dongia , " +
                         " CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, " +
                         " CASE WHEN COALESCE(hd.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                         " FROM " + strTableCT + " hd " +
                         " LEFT JOIN " + strViewThuoc + " hh ON hd.mahh = hh.mahh " +
                         " LEFT JOIN " + strViewLKHOQL + " khoql ON hh.kho = khoql.kho " +
                         " LEFT JOIN " + strViewNHOMSP + " nh ON hh.manhom = nh.manhom " +
                         " WHERE hd.loaixn = 'xbb' " +
                         "       AND hd.xoa = 0 " +
                         "       AND hd.thangkt = '" + EscapeSqlText(strThang) + "'" +
                         "      AND hd.namkt = '" + EscapeSqlText(strNam) + "'" +
                         "      AND hd.tutruc = '" + EscapeSqlText(strTuTruc) + "' " +
                         "       AND hd.toatutruc != 0 " +
                         "       AND hd.madv = '" + EscapeSqlText(strMaKhoa) + "' " +
                         " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hd.handung, hd.solo, hh.manhom, nh.tennhom, " +
                         "       hh.kho, hh.khoql, khoql.diengiai , " +
                         "       hd.giaban, hd.loaixn, hd.noitru, hd.kyhieu " +
                         " ORDER BY hh.khoql, nh.tennhom, hh.tenhh ";
            }
            else
            {
                // The chungtu join is a LEFT JOIN, but the WHERE tests ct.dain and ct.xoa. A line
                // with no header matching on mabn, makh, sohd and ngayhd has null there and is
                // dropped, so only lines whose header has dain = ptonghop and xoa = 0 remain. The
                // added kyhieu test keeps only lines with an empty or null kyhieu, so tmo is
                // always '' in this branch.
                strSQL = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hd.handung, hd.solo, hh.manhom, nh.tennhom, " +
                         " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                         " CASE WHEN COALESCE(hd.noitru,0) = 0 THEN '' ELSE 'X' END as noitru, " +
                         " sum(hd.soluong) as soluong, " +
                         " hd.giaban as dongia , " +
                         " sum(hd.thanhtien) as thanhtien, " +
                         " CASE WHEN COALESCE(hd.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                         " FROM " + strTableCT + " hd " +
                         " LEFT JOIN " + strTableCTSV + " ct ON hd.mabn = ct.mabn and hd.makh = ct.makh and hd.sohd = ct.sohd and hd.ngayhd=ct.ngayhd " +
                         " LEFT JOIN " + strViewThuoc + " hh ON hd.mahh = hh.mahh " +
                         " LEFT JOIN " + strViewLKHOQL + " khoql ON hh.kho = khoql.kho " +
                         " LEFT JOIN " + strViewNHOMSP + " nh ON hh.manhom = nh.manhom " +
                         " WHERE  hd.loaixn = 'xbb' " +
                         "       AND hd.xoa = 0 " +
                         "       AND hd.thangkt = '" + EscapeSqlText(strThang) + "'" +
                         "      AND hd.namkt = '" + EscapeSqlText(strNam) + "'" +
                         "      AND hd.madv = '" + EscapeSqlText(strMaKhoa) + "' " +
                         "       AND ct.dain = " + ptonghop.ToString() + " " +
                         "      AND ct.xoa = 0 " +
                         "       AND hd.tutruc = '" + EscapeSqlText(strTuTruc) + "' " +
                         "       AND hd.toatutruc != 0 " +
                         "       AND coalesce(hd.kyhieu,'') = '' " +
                         "   GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hd.handung, hd.solo, hh.manhom, nh.tennhom, " +
                         "       hh.kho, hh.khoql, khoql.diengiai , hd.noitru, " +
                         "       hd.giaban, hd.loaixn, hd.kyhieu " +
                         " ORDER BY hh.khoql, nh.tennhom, hh.tenhh ";
            }

            DataTable oDT = GetTable(strSQL);

            return oDT;
        }

        /// <summary>
        /// Sums return lines with loaixn 'nkt', 'ttt' or 'tto' per item, keeping only hd.noitru = 1
        /// and lines whose mabn and makh match a row of current.bnnoitru. That table is named
        /// directly in the SQL, so it is read whatever CheckKetChuyen returns, while the other
        /// tables follow the c/s switch. Each loaixn is its own group, so one item returned under
        /// two codes gives two rows.
        /// </summary>
        public DataTable GetBaoCaoBNTraTuTrucSanPham(int ptonghop)
        {
            string strSQL, strTableCT, strTableCTSV, strViewThuoc, strViewKHOQL, strViewLKHOQL, strViewNHOMSP;
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                strTableCT = oTableName.tbl_c_pshdxn;
                strTableCTSV = oTableName.tbl_c_chungtu;
            }
            else
            {
                strTableCT = oTableName.tbl_s_pshdxn;
                strTableCTSV = oTableName.tbl_s_chungtu;
            }

            strViewThuoc = oTableName.tbl_dmthuoc;
            strViewKHOQL = oTableName.tbl_dmkhoql;
            strViewLKHOQL = oTableName.tbl_dmloaikhoql;
            strViewNHOMSP = oTableName.tbl_dmnhomsp;

            // Below zero, the ct join is present but nothing filters on ct. Zero or above requires
            // ct.dain = ptonghop, ct.xoa = 0 and an empty kyhieu, the same as
            // GetBaoCaoTuTrucXuatSanPham.
            if (ptonghop < 0)
            {
                // The INNER JOIN to bnnoitru drops every line without a matching mabn and maba,
                // unlike the LEFT JOINs around it. noitru is returned as a raw value rather than
                // an 'X' flag, and given the noitru = 1 filter it is always 1. Handung and solo
                // are not selected, so lots of one item at one price merge into one row.
                strSQL = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                         " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, hd.noitru, " +
                         " CASE WHEN hd.loaixn = 'nkt' OR (hd.loaixn = 'ttt' OR (hd.loaixn = 'tto' )) THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                         " hd.giaban as dongia , " +
                         " CASE WHEN hd.loaixn = 'nkt' OR (hd.loaixn = 'ttt' OR (hd.loaixn = 'tto' )) THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, " +
                         " CASE WHEN COALESCE(hd.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                         " FROM " + strTableCT + " hd " +
                         " LEFT JOIN " + strTableCTSV + " ct ON hd.mabn = ct.mabn and hd.makh = ct.makh and hd.sohd = ct.sohd and hd.ngayhd=ct.ngayhd " +
                         " LEFT JOIN " + strViewThuoc + " hh ON hd.mahh = hh.mahh " +
                         " INNER JOIN current.bnnoitru as nt ON hd.mabn = nt.mabn AND hd.makh = nt.maba " +
                         " LEFT JOIN " + strViewLKHOQL + " khoql ON hh.kho = khoql.kho " +
                         " LEFT JOIN " + strViewNHOMSP + " nh ON hh.manhom = nh.manhom " +
                         " WHERE (hd.loaixn = 'nkt' OR (hd.loaixn = 'ttt' OR (hd.loaixn = 'tto' ))) " +
                         "       AND hd.xoa = 0 " +
                         "       AND hd.noitru = 1  " +
                         "       AND hd.thangkt = '" + EscapeSqlText(strThang) + "'" +
                         "      AND hd.namkt = '" + EscapeSqlText(strNam) + "'" +
                         "      AND hd.tutruc = '" + EscapeSqlText(strTuTruc) + "' " +
                         "       AND hd.toatutruc != 0 " +
                         "       AND hd.madv = '" + EscapeSqlText(strMaKhoa) + "' " +
                         " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                         "       hh.kho, hh.khoql, khoql.diengiai , " +
                         "       hd.giaban, hd.loaixn, hd.noitru, hd.kyhieu " +
                         " ORDER BY hh.khoql, nh.tennhom, hh.tenhh ";
            }
            else
            {
                // Here bnnoitru is joined before dmthuoc, but the INNER JOIN filters the same way.
                // The ct conditions in the WHERE make the ct LEFT JOIN act as a required match,
                // and hd.kyhieu must be empty or null.
                strSQL = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt,  hh.manhom, nh.tennhom, " +
                         " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, hd.noitru, " +
                         " sum(hd.soluong) as soluong, " +
                         " hd.giaban as dongia , " +
                         " sum(hd.thanhtien) as thanhtien, " +
                         " CASE WHEN COALESCE(hd.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                         " FROM " + strTableCT + " hd " +
                         " LEFT JOIN " + strTableCTSV + " ct ON hd.mabn = ct.mabn and hd.makh = ct.makh and hd.sohd = ct.sohd and hd.ngayhd=ct.ngayhd " +
                         " INNER JOIN current.bnnoitru as nt ON hd.mabn = nt.mabn AND hd.makh = nt.maba " +
                         " LEFT JOIN " + strViewThuoc + " hh ON hd.mahh = hh.mahh " +
                         " LEFT JOIN " + strViewLKHOQL + " khoql ON hh.kho = khoql.kho " +
                         " LEFT JOIN " + strViewNHOMSP + " nh ON hh.manhom = nh.manhom " +
                         " WHERE  (hd.loaixn = 'nkt' OR (hd.loaixn = 'ttt' OR (hd.loaixn = 'tto' ))) " +
                         "       AND hd.xoa = 0 " +
                         "       AND hd.noitru = 1  " +
                         "       AND hd.thangkt = '" + EscapeSqlText(strThang) + "'" +
                         "      AND hd.namkt = '" + EscapeSqlText(strNam) + "'" +
                         "      AND hd.madv = '" + EscapeSqlText(strMaKhoa) + "' " +
                         "       AND ct.dain = " + ptonghop.ToString() + " " +
                         "      AND ct.xoa = 0 " +
                         "       AND hd.tutruc = '" + EscapeSqlText(strTuTruc) + "' " +
                         "       AND hd.toatutruc != 0 " +
                         "       AND coalesce(hd.kyhieu,'') = '' " +
                         "   GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                         "       hh.kho, hh.khoql, khoql.diengiai , hd.noitru, " +
                         "       hd.giaban, hd.loaixn, hd.kyhieu " +
                         " ORDER BY hh.khoql, nh.tennhom, hh.tenhh ";
            }

            DataTable oDT = GetTable(strSQL);

            return oDT;
        }

        /// <summary>
        /// Date-limited overload of the per-item issue report, keeping ngayhd from pTuNgay to
        /// pDenNgay inclusive, both as yyyyMMdd integers. Unlike the parameterless form, it does
        /// not group by handung or solo, so lots of one item at one price merge into one row.
        /// Neither branch filters kyhieu. Both branches require a chungtu header with xoa = 0.
        /// </summary>
        public DataTable GetBaoCaoTuTrucXuatSanPham(int pTuNgay, int pDenNgay, int ptonghop)
        {
            string strSQL, strTableCT, strTableCTSV, strViewThuoc, strViewKHOQL, strViewLKHOQL, strViewNHOMSP;
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                strTableCT = oTableName.tbl_c_pshdxn;
                strTableCTSV = oTableName.tbl_c_chungtu;
            }
            else
            {
                strTableCT = oTableName.tbl_s_pshdxn;
                strTableCTSV = oTableName.tbl_s_chungtu;
            }

            strViewThuoc = oTableName.tbl_dmthuoc;
            strViewKHOQL = oTableName.tbl_dmkhoql;
            strViewLKHOQL = oTableName.tbl_dmloaikhoql;
            strViewNHOMSP = oTableName.tbl_dmnhomsp;

            // Here a negative ptonghop does not drop the dain filter; it narrows it to dain 0 or
            // 1. Zero or above matches dain exactly, so a caller that wants both 0 and 1 passes a
            // negative value.
            if (ptonghop < 0)
            {
                // The column order differs from the parameterless overload: handung and solo are
                // absent, and noitru now follows thanhtien. Any consumer that reads columns by
                // position sees a different layout. The CASE always sums, because the WHERE admits
                // only 'xbb'.
                strSQL = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt,  hh.manhom, nh.tennhom, " +
                         " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                         " CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                         " hd.giaban as dongia , " +
                         " CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, " +
                         " CASE WHEN COALESCE(hd.noitru,0) = 0 THEN '' ELSE 'X' END as noitru," +
                         " CASE WHEN COALESCE(hd.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                         " FROM " + strTableCT + " hd " +
                         " LEFT JOIN " + strTableCTSV + " ct ON hd.mabn = ct.mabn and hd.makh = ct.makh and hd.sohd = ct.sohd and hd.ngayhd=ct.ngayhd " +
                         " LEFT JOIN " + strViewThuoc + " hh ON hd.mahh = hh.mahh " +
                         " LEFT JOIN " + strViewLKHOQL + " khoql ON hh.kho = khoql.kho " +
                         " LEFT JOIN " + strViewNHOMSP + " nh ON hh.manhom = nh.manhom " +
                         " WHERE hd.loaixn = 'xbb' " +
                         "       AND hd.xoa = 0 " +
                         "       AND hd.thangkt = '" + EscapeSqlText(strThang) + "'" +
                         "      AND hd.namkt = '" + EscapeSqlText(strNam) + "'" +
                         "      AND hd.tutruc = '" + EscapeSqlText(strTuTruc) + "' " +
                         "       AND hd.toatutruc != 0 " +
                         "       AND ct.dain IN (0,1) " +
                         "       AND ct.xoa = 0 " +
                         "       AND hd.madv = '" + EscapeSqlText(strMaKhoa) + "' " +
                         "       AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() + " " +
                         " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                         "       hh.kho, hh.khoql, khoql.diengiai , " +
                         "       hd.giaban, hd.loaixn, hd.noitru,hd.kyhieu " +
                         " ORDER BY hh.khoql, nh.tennhom, hh.tenhh ";
            }
            else
            {
                // This branch has the same columns and joins as the negative branch. The only
                // change is ct.dain = ptonghop in place of IN (0,1), so a value such as 2 selects
                // headers the negative branch never returns.
                strSQL = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt,  hh.manhom, nh.tennhom, " +
                         " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                         " CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                         " hd.giaban as dongia , " +
                         " CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, " +
                         " CASE WHEN COALESCE(hd.noitru,0) = 0 THEN '' ELSE 'X' END as noitru," +
                         " CASE WHEN COALESCE(hd.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                         " FROM " + strTableCT + " hd " +
                         " LEFT JOIN " + strTableCTSV + " ct ON hd.mabn = ct.mabn and hd.makh = ct.makh and hd.sohd = ct.sohd and hd.ngayhd=ct.ngayhd " +
                         " LEFT JOIN " + strViewThuoc + " hh ON hd.mahh = hh.mahh " +
                         " LEFT JOIN " + strViewLKHOQL + " khoql ON hh.kho = khoql.kho " +
                         " LEFT JOIN " + strViewNHOMSP + " nh ON hh.manhom = nh.manhom " +
                         " WHERE hd.loaixn = 'xbb' " +
                         "       AND hd.xoa = 0 " +
                         "       AND hd.thangkt = '" + EscapeSqlText(strThang) + "'" +
                         "      AND hd.namkt = '" + EscapeSqlText(strNam) + "'" +
                         "      AND hd.madv = '" + EscapeSqlText(strMaKhoa) + "' " +
                         "       AND ct.dain = " + ptonghop.ToString() + " " +
                         "      AND ct.xoa = 0 " +
                         "       AND hd.tutruc = '" + EscapeSqlText(strTuTruc) + "' " +
                         "       AND hd.toatutruc != 0 " +
                         "       AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() + " " +
                         " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                         "       hh.kho, hh.khoql, khoql.diengiai , " +
                         "       hd.giaban, hd.loaixn, hd.noitru, hd.kyhieu " +
                         " ORDER BY hh.khoql, nh.tennhom, hh.tenhh ";
            }

            DataTable oDT = GetTable(strSQL);

            return oDT;
        }

        /// <summary>
        /// Date-limited overload of the per-item return report. Unlike
        /// GetBaoCaoBNTraTuTrucSanPham(int), neither branch joins current.bnnoitru or requires
        /// noitru = 1, so lines with any noitru value are included. noitru is returned raw and is
        /// part of the grouping.
        /// </summary>
        public DataTable GetBaoCaoBNTraTuTrucSanPham(int pTuNgay, int pDenNgay, int ptonghop)
        {
            string strSQL, strTableCT, strTableCTSV, strViewThuoc, strViewKHOQL, strViewLKHOQL, strViewNHOMSP;
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                strTableCT = oTableName.tbl_c_pshdxn;
                strTableCTSV = oTableName.tbl_c_chungtu;
            }
            else
            {
                strTableCT = oTableName.tbl_s_pshdxn;
                strTableCTSV = oTableName.tbl_s_chungtu;
            }

            strViewThuoc = oTableName.tbl_dmthuoc;
            strViewKHOQL = oTableName.tbl_dmkhoql;
            strViewLKHOQL = oTableName.tbl_dmloaikhoql;
            strViewNHOMSP = oTableName.tbl_dmnhomsp;

            // Below zero there is no ct join and no kyhieu filter, so lines with a kyhieu appear
            // with tmo 'X'. Zero or above joins ct and requires dain = ptonghop, xoa = 0 and an
            // empty kyhieu.
            if (ptonghop < 0)
            {
                // The WHERE admits only the three return codes, so each CASE reduces to the sum.
                // Grouping by loaixn keeps the 'nkt', 'ttt' and 'tto' totals of one item on
                // separate rows.
                strSQL = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                         " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                         " CASE WHEN hd.loaixn = 'nkt' OR hd.loaixn = 'ttt' OR hd.loaixn = 'tto' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                         " hd.giaban as dongia , " +
                         " CASE WHEN hd.loaixn = 'nkt' OR hd.loaixn = 'ttt' OR hd.loaixn = 'tto' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien," +
                         " hd.noitru, " +
                         " CASE WHEN COALESCE(hd.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                         " FROM " + strTableCT + " hd " +
                         " LEFT JOIN " + strViewThuoc + " hh ON hd.mahh = hh.mahh " +
                         " LEFT JOIN " + strViewLKHOQL + " khoql ON hh.kho = khoql.kho " +
                         " LEFT JOIN " + strViewNHOMSP + " nh ON hh.manhom = nh.manhom " +
                         " WHERE ( hd.loaixn = 'nkt' OR hd.loaixn = 'ttt' OR hd.loaixn = 'tto') " +
                         "       AND hd.xoa = 0 " +
                         "       AND hd.thangkt = '" + EscapeSqlText(strThang) + "'" +
                         "      AND hd.namkt = '" + EscapeSqlText(strNam) + "'" +
                         "      AND hd.tutruc = '" + EscapeSqlText(strTuTruc) + "' " +
                         "       AND hd.toatutruc != 0 " +
                         "       AND hd.madv = '" + EscapeSqlText(strMaKhoa) + "' " +
                         "       AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() + " " +
                         " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                         "       hh.kho, hh.khoql, khoql.diengiai , " +
                         "       hd.giaban, hd.loaixn, hd.noitru,hd.kyhieu " +
                         " ORDER BY hh.khoql, nh.tennhom, hh.tenhh ";
            }
            else
            {
                // This branch returns the same columns in the same order as the negative branch,
                // so callers get one shape from either. The month, strMaKhoa, strTuTruc and date
                // filters apply to the hd line; only dain and xoa come from the header.
                strSQL = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                     " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                     " CASE WHEN hd.loaixn = 'nkt' OR hd.loaixn = 'ttt' OR hd.loaixn = 'tto' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                     " hd.giaban as dongia , " +
                     " CASE WHEN hd.loaixn = 'nkt' OR hd.loaixn = 'ttt' OR hd.loaixn = 'tto' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, " +
                     " hd.noitru, " +
                     " CASE WHEN COALESCE(hd.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                     " FROM " + strTableCT + " hd " +
                     " LEFT JOIN " + strTableCTSV + " ct ON hd.mabn = ct.mabn and hd.makh = ct.makh and hd.sohd = ct.sohd and hd.ngayhd=ct.ngayhd " +
                     " LEFT JOIN " + strViewThuoc + " hh ON hd.mahh = hh.mahh " +
                     " LEFT JOIN " + strViewLKHOQL + " khoql ON hh.kho = khoql.kho " +
                     " LEFT JOIN " + strViewNHOMSP + " nh ON hh.manhom = nh.manhom " +
                     " WHERE ( hd.loaixn = 'nkt' OR hd.loaixn = 'ttt' OR hd.loaixn = 'tto') " +
                     "       AND hd.xoa = 0 " +
                     "       AND hd.thangkt = '" + EscapeSqlText(strThang) + "'" +
                     "      AND hd.namkt = '" + EscapeSqlText(strNam) + "'" +
                     "      AND hd.madv = '" + EscapeSqlText(strMaKhoa) + "' " +
                     "       AND ct.dain = " + ptonghop.ToString() + " " +
                     "      AND ct.xoa = 0 " +
                     "       AND hd.tutruc = '" + EscapeSqlText(strTuTruc) + "' " +
                     "       AND hd.toatutruc != 0 " +
                     "       AND coalesce(hd.kyhieu,'') = '' " +
                     "        AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() + " " +
                     " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                     "       hh.kho, hh.khoql, khoql.diengiai , " +
                     "       hd.giaban, hd.loaixn, hd.noitru, hd.kyhieu " +
                     " ORDER BY hh.khoql, nh.tennhom, hh.tenhh ";
            }

            DataTable oDT = GetTable(strSQL);

            return oDT;
        }

        /// <summary>
        /// Lists 'xbb' headers from chungtu, one row per document, for strThang, strNam, strMaKhoa
        /// and strTuTruc with toatutruc != 0, and adds patient name and registration details. A
        /// negative ptonghop lists every such header. Zero or above keeps only headers whose own
        /// dain equals it, so no extra header join is needed. Output is ordered by ngayhd and then
        /// bn.ten.
        /// </summary>
        public DataTable GetBaoCaoTuTrucXuatChungTu(int ptonghop)
        {
            string strSQL, strTableCT, strTablePS, strTableBN;
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                strTableCT = oTableName.tbl_c_chungtu;
                strTablePS = oTableName.tbl_c_psdangky;
                strTableBN = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                strTableCT = oTableName.tbl_s_chungtu;
                strTablePS = oTableName.tbl_s_psdangky;
                strTableBN = oTableName.tbl_s_bnnoitru;

            }
            // Patient names come from tbl_dmbenhnhan, which is the same table in both families and
            // so sits outside the c/s switch.
            string strTableCur = oTableName.tbl_dmbenhnhan;
            if (ptonghop < 0)
            {
                // hoten joins holot, a space and ten with ||, which in PostgreSQL gives null when
                // either part is null, including when no patient row matches. The psdangky join
                // uses maba for noitru = 1 and makb for noitru = 0. A header with null noitru
                // matches neither, leaving tuoi and mathe null. dvttuoi 1 maps to 'T', 2 maps to
                // 'Tháng', and anything else, including null, maps to 'Ngày'.
                strSQL = " SElECT ps.sohd, ps.ngayhd, ps.mabn, ps.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                         " CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                         "       WHEN dk.dvttuoi = 2 THEN 'Tháng' " +
                         "       ELSE 'Ngày' END as dvtuoi , " +
                         " dk.mathe, ps.thanhtien, " +
                         " CASE WHEN COALESCE(ps.noitru,0) = 0 THEN '' ELSE 'X' END as noitru, " +
                         " CASE WHEN COALESCE(ps.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                         " FROM " + strTableCT + " ps " +
                         " LEFT JOIN " + strTableCur + " bn ON ps.mabn = bn.mabn " +
                         " LEFT JOIN " + strTablePS + " dk ON (ps.makh = dk.maba and ps.mabn = dk.mabn and ps.noitru = 1) or (ps.makh = dk.makb and ps.mabn = dk.mabn and ps.noitru = 0) " +
                         " WHERE ps.loaixn = 'xbb' " +
                         "       AND ps.xoa = 0 " +
                         "       AND ps.thangkt = '" + EscapeSqlText(strThang) + "'" +
                         "      AND ps.namkt = '" + EscapeSqlText(strNam) + "'" +
                         "      AND ps.madv = '" + EscapeSqlText(strMaKhoa) + "' " +
                         "       AND ps.tutruc = '" + EscapeSqlText(strTuTruc) + "' " +
                         "       AND ps.toatutruc != 0 " +
                         " ORDER BY ps.ngayhd, bn.ten ";
            }
            else
            {
                // This branch is the negative branch plus ps.dain = ptonghop. Because dain is on
                // the header itself, 0 and 1 select different sets of documents.
                strSQL = " SElECT ps.sohd, ps.ngayhd, ps.mabn, ps.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                         " CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                         "       WHEN dk.dvttuoi = 2 THEN 'Tháng' " +
                         "       ELSE 'Ngày' END as dvtuoi , " +
                         " dk.mathe, ps.thanhtien, " +
                         " CASE WHEN COALESCE(ps.noitru,0) = 0 THEN '' ELSE 'X' END as noitru, " +
                         " CASE WHEN COALESCE(ps.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                         " FROM " + strTableCT + " ps " +
                         " LEFT JOIN " + strTableCur + " bn ON ps.mabn = bn.mabn " +
                         " LEFT JOIN " + strTablePS + " dk ON (ps.makh = dk.maba and ps.mabn = dk.mabn and ps.noitru = 1) or (ps.makh = dk.makb and ps.mabn = dk.mabn and ps.noitru = 0) " +
                         " WHERE  ps.loaixn = 'xbb' " +
                         "       AND ps.xoa = 0 " +
                         "       AND ps.dain = " + ptonghop.ToString() + " " +
                         "       AND ps.thangkt = '" + EscapeSqlText(strThang) + "'" +
                         "      AND ps.namkt = '" + EscapeSqlText(strNam) + "'" +
                         "      AND ps.madv = '" + EscapeSqlText(strMaKhoa) + "' " +
                         "       AND ps.tutruc = '" + EscapeSqlText(strTuTruc) + "' " +
                         "       AND ps.toatutruc != 0 " +
                         " ORDER BY ps.ngayhd, bn.ten ";
            }

            DataTable oDT = GetTable(strSQL);

            return oDT;
        }

        /// <summary>
        /// Document-level list of chungtu headers with loaixn 'nkt', 'ttt' or 'tto', using the same
        /// patient and registration joins and the same columns as GetBaoCaoTuTrucXuatChungTu.
        /// Unlike the per-item return report, it neither joins bnnoitru nor requires noitru = 1, so
        /// headers with noitru 0 are listed too, with noitru ''.
        /// </summary>
        public DataTable GetBaoCaoBNTraTuTrucChungTu(int ptonghop)
        {
            string strSQL, strTableCT, strTablePS, strTableBN;
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                strTableCT = oTableName.tbl_c_chungtu;
                strTablePS = oTableName.tbl_c_psdangky;
                strTableBN = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                strTableCT = oTableName.tbl_s_chungtu;
                strTablePS = oTableName.tbl_s_psdangky;
                strTableBN = oTableName.tbl_s_bnnoitru;

            }

            string strTableCur = oTableName.tbl_dmbenhnhan;
            // A negative ptonghop keeps every header regardless of dain; any other value must
            // equal ps.dain.
            if (ptonghop < 0)
            {
                // noitru cannot be both 1 and 0, so each header is joined through only one of maba
                // or makb. A patient with several registrations under that code would still
                // produce one output row per registration.
                strSQL = " SElECT ps.sohd, ps.ngayhd, ps.mabn, ps.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                         " CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                         "       WHEN dk.dvttuoi = 2 THEN 'Tháng' " +
                         "       ELSE 'Ngày' END as dvtuoi , " +
                         " dk.mathe, ps.thanhtien, " +
                         " CASE WHEN COALESCE(ps.noitru,0) = 0 THEN '' ELSE 'X' END as noitru, " +
                         " CASE WHEN COALESCE(ps.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                         " FROM " + strTableCT + " ps " +
                         " LEFT JOIN " + strTableCur + " bn ON ps.mabn = bn.mabn " +
                         " LEFT JOIN " + strTablePS + " dk ON (ps.makh = dk.maba and ps.mabn = dk.mabn and ps.noitru = 1) or (ps.makh = dk.makb and ps.mabn = dk.mabn and ps.noitru = 0) " +
                         " WHERE (ps.loaixn = 'nkt' OR ps.loaixn = 'ttt' OR ps.loaixn = 'tto')" +
                         "      AND ps.xoa = 0 " +
                         "       AND ps.thangkt = '" + EscapeSqlText(strThang) + "'" +
                         "      AND ps.namkt = '" + EscapeSqlText(strNam) + "'" +
                         "      AND ps.madv = '" + EscapeSqlText(strMaKhoa) + "' " +
                         "       AND ps.tutruc = '" + EscapeSqlText(strTuTruc) + "' " +
                         "       AND ps.toatutruc != 0 " +
                         " ORDER BY ps.ngayhd, bn.ten ";
            }
            else
            {
                // This branch differs from the negative branch only by ps.dain = ptonghop; the
                // columns and ordering are unchanged.
                strSQL = " SElECT ps.sohd, ps.ngayhd, ps.mabn, ps.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                         " CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                         "       WHEN dk.dvttuoi = 2 THEN 'Tháng' " +
                         "       ELSE 'Ngày' END as dvtuoi , " +
                         " dk.mathe, ps.thanhtien, " +
                         " CASE WHEN COALESCE(ps.noitru,0) = 0 THEN '' ELSE 'X' END as noitru, " +
                         " CASE WHEN COALESCE(ps.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                         " FROM " + strTableCT + " ps " +
                         " LEFT JOIN " + strTableCur + " bn ON ps.mabn = bn.mabn " +
                         " LEFT JOIN " + strTablePS + " dk ON (ps.makh = dk.maba and ps.mabn = dk.mabn and ps.noitru = 1) or (ps.makh = dk.makb and ps.mabn = dk.mabn and ps.noitru = 0) " +
                         " WHERE  (ps.loaixn = 'nkt' OR ps.loaixn = 'ttt' OR ps.loaixn = 'tto')" +
                         "       AND ps.xoa = 0 " +
                         "       AND ps.dain = " + ptonghop.ToString() + " " +
                         "       AND ps.thangkt = '" + EscapeSqlText(strThang) + "'" +
                         "      AND ps.namkt = '" + EscapeSqlText(strNam) + "'" +
                         "      AND ps.madv = '" + EscapeSqlText(strMaKhoa) + "' " +
                         "       AND ps.tutruc = '" + EscapeSqlText(strTuTruc) + "' " +
                         "       AND ps.toatutruc != 0 " +
                         " ORDER BY ps.ngayhd, bn.ten ";
            }

            DataTable oDT = GetTable(strSQL);

            return oDT;
        }

        /// <summary>
        /// Date-limited overload of GetBaoCaoTuTrucXuatChungTu, with the same columns and joins,
        /// keeping ngayhd from pTuNgay to pDenNgay inclusive as yyyyMMdd integers. A negative
        /// ptonghop leaves dain unfiltered here, unlike the per-item date overload, which narrows
        /// it to 0 or 1.
        /// </summary>
        public DataTable GetBaoCaoTuTrucXuatChungTu(int pTuNgay, int pDenNgay, int ptonghop)
        {
            string strSQL, strTableCT, strTablePS, strTableBN;
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                strTableCT = oTableName.tbl_c_chungtu;
                strTablePS = oTableName.tbl_c_psdangky;
                strTableBN = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                strTableCT = oTableName.tbl_s_chungtu;
                strTablePS = oTableName.tbl_s_psdangky;
                strTableBN = oTableName.tbl_s_bnnoitru;

            }

            string strTableCur = oTableName.tbl_dmbenhnhan;
            if (ptonghop < 0)
            {
                // Both bounds are inclusive: a header dated exactly on pDenNgay is listed, because
                // its rendered yyyyMMdd value equals pDenNgay. Passing the same value for both
                // bounds lists a single day.
                strSQL = " SElECT ps.sohd, ps.ngayhd, ps.mabn, ps.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi,  " +
                         " CASE WHEN dk.dvttuoi = 1 THEN 'T' WHEN dk.dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END as dvtuoi ,  " +
                         " dk.mathe, ps.thanhtien, " +
                         " CASE WHEN COALESCE(ps.noitru,0) = 0 THEN '' ELSE 'X' END as noitru, " +
                         " CASE WHEN COALESCE(ps.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                         " FROM " + strTableCT + " ps " +
                         " LEFT JOIN " + strTableCur + " bn ON ps.mabn = bn.mabn " +
                         " LEFT JOIN " + strTablePS + " dk ON (ps.makh = dk.maba and ps.mabn = dk.mabn and ps.noitru = 1) or (ps.makh = dk.makb and ps.mabn = dk.mabn and ps.noitru = 0) " +
                         " WHERE ps.loaixn = 'xbb' " +
                         "       AND ps.xoa = 0 " +
                         "       AND ps.thangkt = '" + EscapeSqlText(strThang) + "'" +
                         "      AND ps.namkt = '" + EscapeSqlText(strNam) + "'" +
                         "      AND ps.madv = '" + EscapeSqlText(strMaKhoa) + "' " +
                         "       AND ps.tutruc = '" + EscapeSqlText(strTuTruc) + "' " +
                         "       AND ps.toatutruc != 0 " +
                         "       AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + "      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() + " " +
                         " ORDER BY ps.ngayhd, bn.ten ";
            }
            else
            {
                // The dain number is concatenated without a trailing space. The next fragment's
                // leading spaces are what separate it from the following AND, so editing that
                // fragment must keep them.
                strSQL = " SElECT ps.sohd, ps.ngayhd, ps.mabn, ps.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi,  " +
                         " CASE WHEN dk.dvttuoi = 1 THEN 'T' WHEN dk.dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END as dvtuoi , " +
                         " dk.mathe, ps.thanhtien, " +
                         " CASE WHEN COALESCE(ps.noitru,0) = 0 THEN '' ELSE 'X' END as noitru, " +
                         " CASE WHEN COALESCE(ps.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                         " FROM " + strTableCT + " ps " +
                         " LEFT JOIN " + strTableCur + " bn ON ps.mabn = bn.mabn " +
                         " LEFT JOIN " + strTablePS + " dk ON (ps.makh = dk.maba and ps.mabn = dk.mabn and ps.noitru = 1) or (ps.makh = dk.makb and ps.mabn = dk.mabn and ps.noitru = 0) " +
                         " WHERE ps.loaixn = 'xbb' " +
                         "       AND ps.xoa = 0 " +
                         "       AND ps.thangkt = '" + EscapeSqlText(strThang) + "'" +
                         "      AND ps.namkt = '" + EscapeSqlText(strNam) + "'" +
                         "      AND ps.madv = '" + EscapeSqlText(strMaKhoa) + "' " +
                         "       AND ps.tutruc = '" + EscapeSqlText(strTuTruc) + "' " +
                         "       AND ps.toatutruc != 0 " +
                         "       AND ps.dain = " + ptonghop.ToString() +
                         "       AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + "      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() + " " +
                         " ORDER BY ps.ngayhd, bn.ten ";
            }

            // The finished statement is handed to GetTable, and its DataTable is returned without
            // further changes.
            DataTable oDT = GetTable(strSQL);

            return oDT;
        }
    }
}
