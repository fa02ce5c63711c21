/*
 * Builds a day-by-day grid of the drugs and supplies recorded for one inpatient record by running
 * SQL text through GetTable and reshaping the DataTables it returns. GetThuocCongKhai_TaiKhoa
 * returns one row per item, unit price and insurance flag. Each row has a pair of Double columns
 * per treatment day, named yyyyMMdd and "t" plus yyyyMMdd, followed by "tong" and "thanhtien".
 * GetYLenh_TaiKhoa returns the net quantity per item, price and day. GetPhieuCongKhai merges rows
 * from GetYLenh into the item rows from GetThuocCongKhai_20230214 by matching mahh, dongia, bhyt
 * and the day column, then drops day columns that stayed empty. Both private queries pick their
 * transaction table through oCheckLogIn.CheckKetChuyen(strThang) and append the class member
 * strDKToaMoHD, so that state must be set before they run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LibraryApp;
using System.Data.Common;
using System.IO.Ports;
using System.Windows.Forms;
using OTH;



namespace DataAccess.Adapter
{
    /// <summary>
    /// Bang PXHDTH Adapter.
    /// </summary> 
    public partial class TKChiPhiDieuTriAdapter : PgFunctions
    {
        /// <summary>
        /// Returns one row per distinct item and price for patient pMaBN and makh pMaBA, limited to
        /// lines dated pTuNgay through pDenNgay. Both bounds are yyyyMMdd integers compared against
        /// to_char(ngayhd). Empty day columns are then appended for pSoNgayDT days starting at
        /// pNgayNV. pBH chooses the price rule: 0 for giaban lines, 1 for insurance lines priced at
        /// giabhyt, and 2 for both with the object's bhyt carried along. A non-empty pMaDV adds a
        /// ct.madv filter.
        /// </summary>
        private DataTable GetThuocCongKhai_TaiKhoa(DateTime pNgayNV, string pMaBN, string pMaBA, string pMaDV, int pBH, int pToaCon, string pMaCon, int pTuNgay, int pDenNgay, int pSoNgayDT)
        {
            string sqlText = "", strDKToaCon = "";
            string strTableCT, strTableDT, strTableKH, strTableCP, strTableHH;

            // Single quotes are doubled before the codes are pasted into SQL literals, so a code
            // written O'A ends up as 'O''A' in the query. A null code stays null and concatenates
            // as empty text.
            pMaBN = pMaBN?.Replace("'", "''");
            pMaBA = pMaBA?.Replace("'", "''");
            pMaDV = pMaDV?.Replace("'", "''");
            pMaCon = pMaCon?.Replace("'", "''");

            // The macon condition is added only when pToaCon is 1; coalesce lets a null macon
            // match an empty pMaCon. Every query separately requires coalesce(toacon, 0) to equal
            // pToaCon.
            if (pToaCon == 1) strDKToaCon = " AND coalesce(macon, '') = '" + pMaCon + "' ";
            // The transaction table is tbl_s_pshdxn when CheckKetChuyen(strThang) returns true and
            // tbl_c_pshdxn otherwise. The catalog tables below are fixed names.
            if (!oCheckLogIn.CheckKetChuyen(strThang)) strTableCT = oTableName.tbl_c_pshdxn; else strTableCT = oTableName.tbl_s_pshdxn;
            strTableHH = oTableName.tbl_dmthuoc;
            strTableDT = oTableName.tbl_dmdoituong;
            strTableKH = oTableName.tbl_dmkho;
            strTableCP = oTableName.tbl_dmkhocp;
            // Prefixing "0" lets an empty or null setting parse as 0, and "3" parses as "03",
            // which is 3. Text that is not a number, or a value outside the Int16 range, throws.
            int iTenHCHL = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("maubhyt.tenhh"));
            string strHH = "";
            // hh.dachat goes into the GROUP BY of the pBH 2 queries because strHH reads it inside
            // the selected name expression.
            string hhSelect = " ,hh.dachat ";
            // iTenHCHL selects how the displayed tenhh is built from hh.tenhh, hh.tenhc and
            // hh.hamluong. In every format an item with dachat = 1 shows only its tenhh. For
            // example, with tenhh A, tenhc B and hamluong 500mg, format 2 gives "B (A)", format 3
            // "A 500mg", format 4 "B 500mg (A)" and format 5 "B (A 500mg)".
            switch (iTenHCHL)
            {
                // Values 0 and 1 share the plain catalog name.
                case 0:
                case 1:
                    strHH = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhh END  ";
                    break;
                case 2:
                    strHH = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ')' END  ";
                    break;
                case 3:
                    strHH = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE COALESCE(hh.tenhh,'') || ' ' || COALESCE(hh.hamluong,'') END  ";
                    break;
                case 4:
                    strHH = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE COALESCE(hh.tenhc,'') || ' ' || COALESCE(hh.hamluong,'') || ' (' || COALESCE(hh.tenhh,'') || ')' END  ";
                    break;
                case 5:
                    strHH = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ' ' || COALESCE(hh.hamluong,'') || ')' END  ";
                    break;
                case 6:
                    // From format 6 on, the parts are joined with || without COALESCE. In
                    // PostgreSQL a null tenhc or hamluong therefore makes the whole name null for
                    // that item.
                    strHH = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhh || ' (' || hh.tenhc || ') ' END  ";
                    break;
                case 7:
                    strHH = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhh || ' ' || hh.hamluong || ' (' || hh.tenhc || ') ' END  ";
                    break;
                case 8:
                    strHH = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhh || ' (' || hh.tenhc || ' ' || hh.hamluong || ') ' END  ";
                    break;
                case 9:
                    strHH = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhc || ' (' || hh.tenhh || ') ' || hh.hamluong END  ";
                    break;
                // Any other number, including negatives and values above 9, gives "tenhc (tenhh)".
                default:
                    strHH = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhc || ' (' || hh.tenhh || ') ' END  ";
                    break;
            }

            // Only an empty string means "all service codes". A null pMaDV is not equal to "", so
            // it takes the else branch and filters on madv = ''.
            if (pMaDV == "")
            {
                // A pBH other than 0, 1 or 2 matches no case, and sqlText reaches GetTable empty.
                switch (pBH)
                {
                    case 0: //chi lay gia yeu cau 
                        // The inner DISTINCT collapses the transaction lines to item and giaban
                        // pairs, and the outer join to the catalog adds name, active ingredient,
                        // strength and unit. The WHERE tests on cp, a LEFT JOINed table, drop
                        // every line whose stock rows find no cp match with khoaduoc = 1 and loai
                        // = 1. bhyt is the constant 0, the same constant GetYLenh_TaiKhoa emits
                        // for pBH 0.
                        sqlText = " SElECT hd.mahh, " + strHH + " as tenhh, hh.tenhc, hh.hamluong, hh.dvt, hd.dongia, 0 as bhyt " +
                                         " FROM " +
                                         "      (SELECT DISTINCT ct.mahh, giaban as dongia " +
                                         "      FROM " + strTableCT + " ct " +
                                         "      LEFT JOIN " + strTableDT + " dt ON ct.madt = dt.madt " +
                                         "      LEFT JOIN " + strTableKH + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                                         "      LEFT JOIN " + strTableCP + " cp ON kh.makho = cp.khocp " +
                                         "      WHERE ct.noitru = 1  AND ct.xoa = 0 " +
                                         "          AND mabn = '" + pMaBN + "'" +
                                         "          AND makh = '" + pMaBA + "'" +
                                         strDKToaMoHD +
                                         "          AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDKToaCon +
                                         "          AND (dt.bhyt NOT IN (1, 2, 3) OR (ct.bhyt = 0 and cp.khoaduoc = 1))" +
                                         "          AND cp.khoaduoc = 1 and cp.loai = 1" +
                                         "          AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                                         "          AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                                         "      ) as hd " +
                                         " LEFT JOIN " + strTableHH + " hh ON hd.mahh = hh.mahh ";
                        break;
                    case 1: //chi lay gia bhyt 
                        // A line is kept only when the object's dt.bhyt is 1, 2 or 3 and the
                        // line's own ct.bhyt is 1. The price is giabhyt, or giaban when giabhyt is
                        // zero or negative: giabhyt 0 with giaban 12000 gives 12000.
                        sqlText = " SElECT hd.mahh, " + strHH + " as tenhh, hh.tenhc, hh.hamluong, hh.dvt, CASE WHEN hd.giabhyt <= 0 THEN hd.dongia ELSE hd.giabhyt END as dongia, 1 as bhyt " +
                                         " FROM " +
                                         "      (SELECT DISTINCT ct.mahh, giaban as dongia, ct.giabhyt " +
                                         "      FROM " + strTableCT + " ct " +
                                         "      LEFT JOIN " + strTableDT + " dt ON ct.madt = dt.madt " +
                                         "      LEFT JOIN " + strTableKH + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                                         "      LEFT JOIN " + strTableCP + " cp ON kh.makho = cp.khocp " +
                                         "      WHERE ct.noitru = 1  AND ct.xoa = 0 " +
                                         "          AND mabn = '" + pMaBN + "'" +
                                         "          AND makh = '" + pMaBA + "'" +
                                         strDKToaMoHD +
                                         "          AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDKToaCon +
                                         "          AND dt.bhyt IN (1, 2, 3) " +
                                         "          AND ct.bhyt = 1 " +
                                         "          AND cp.khoaduoc = 1 " +
                                         "          AND cp.loai = 1 " +
                                         "          AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                                         "          AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                                         "      ) as hd " +
                                         " LEFT JOIN " + strTableHH + " hh ON hd.mahh = hh.mahh ";
                        break;
                    case 2: //lay ca 2 gia
                        // bhyt comes from dt, or 0 when no object row matched. dongia uses giabhyt
                        // only when it is positive and bhyt is 1, 2 or 3. For example, giabhyt
                        // 9000 with bhyt 0 gives giaban. Only cp.khoaduoc = 1 is required here,
                        // not cp.loai. The outer GROUP BY lists every selected column, including
                        // those read by strHH, so it removes only duplicate rows.
                        sqlText = " SElECT hd.mahh, " + strHH + " as tenhh, hh.tenhc, hh.hamluong, hh.dvt, CASE WHEN hd.giabhyt <= 0 OR hd.bhyt NOT IN (1, 2, 3) THEN hd.dongia ELSE hd.giabhyt END as dongia, bhyt " +
                                         " FROM " +
                                         "      (SELECT DISTINCT ct.mahh, giaban as dongia, ct.giabhyt, coalesce(dt.bhyt,0) as bhyt " +
                                         "      FROM " + strTableCT + " ct " +
                                         "      LEFT JOIN " + strTableKH + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                                         "      LEFT JOIN " + strTableCP + " cp ON kh.makho = cp.khocp " +
                                         "      LEFT JOIN " + strTableDT + " dt ON ct.madt = dt.madt " +
                                         "      WHERE ct.noitru = 1  AND ct.xoa = 0 " +
                                         "          AND mabn = '" + pMaBN + "'" +
                                         "          AND makh = '" + pMaBA + "'" +
                                         strDKToaMoHD +
                                         "          AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDKToaCon +
                                         "          AND cp.khoaduoc = 1 " +
                                         "          AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                                         "          AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                                         "      ) as hd " +
                                         " LEFT JOIN " + strTableHH + " hh ON hd.mahh = hh.mahh " +
                                         " GROUP BY hd.mahh, hh.tenhh " + hhSelect + ", hh.tenhc, hh.hamluong, hh.dvt, hd.dongia, hd.giabhyt, hd.bhyt ";
                        break;
                }
            }
            else
            {
                // These are the same three price rules with an added ct.madv filter. In this
                // branch none of the queries checks cp.loai.
                switch (pBH)
                {
                    case 0: //chi lay gia yeu cau 
                        sqlText = " SElECT hd.mahh, " + strHH + " as tenhh, hh.tenhc, hh.hamluong, hh.dvt, hd.dongia, 0 as bhyt " +
                                         " FROM " +
                                         "      (SELECT DISTINCT ct.mahh, giaban as dongia " +
                                         "      FROM " + strTableCT + " ct " +
                                         "      LEFT JOIN " + strTableDT + " dt ON ct.madt = dt.madt " +
                                         "      LEFT JOIN " + strTableKH + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                                         "      LEFT JOIN " + strTableCP + " cp ON kh.makho = cp.khocp " +
                                         "      WHERE ct.noitru = 1  AND current.isnull(ct.xoa,0) = 0 " +
                                         "          AND mabn = '" + pMaBN + "'" +
                                         "          AND makh = '" + pMaBA + "'" +
                                         "          AND ct.madv = '" + pMaDV + "'" +
                                         strDKToaMoHD +
                                         "          AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDKToaCon +
                                         "          AND (dt.bhyt NOT IN (1, 2, 3) OR (ct.bhyt = 0 and cp.khoaduoc = 1)) " +
                                         "          AND cp.khoaduoc = 1 " +
                                         "          AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                                         "          AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                                         "      ) as hd " +
                                         " LEFT JOIN " + strTableHH + " hh ON hd.mahh= hh.mahh " +
                                         "";
                        break;
                    case 1: //chi lay gia bhyt 
                        sqlText = " SElECT hd.mahh, " + strHH + " as tenhh, hh.tenhc, hh.hamluong, hh.dvt, CASE WHEN hd.giabhyt <= 0 THEN hd.dongia ELSE hd.giabhyt END as dongia, 1 as bhyt " +
                                         " FROM " +
                                         "      (SELECT DISTINCT ct.mahh, giaban as dongia , ct.giabhyt " +
                                         "      FROM " + strTableCT + " ct " +
                                         "      LEFT JOIN " + strTableDT + " dt ON ct.madt = dt.madt " +
                                         "      LEFT JOIN " + strTableKH + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                                         "      LEFT JOIN " + strTableCP + " cp ON kh.makho = cp.khocp " +
                                         "      WHERE ct.noitru = 1  AND current.isnull(ct.xoa,0) = 0 " +
                                         "          AND mabn = '" + pMaBN + "'" +
                                         "          AND makh = '" + pMaBA + "'" +
                                         "          AND ct.madv = '" + pMaDV + "'" +
                                         strDKToaMoHD +
                                         "          AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDKToaCon +
                                         "          AND dt.bhyt IN (1, 2, 3)" +
                                         "          AND ct.bhyt = 1 and cp.khoaduoc = 1" +
                                         "          AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                                         "          AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                                         "      ) as hd " +
                                         " LEFT JOIN " + strTableHH + " hh ON hd.mahh = hh.mahh " +
                                         " ";
                        break;
                    case 2: //lay ca 2 gia
                        // As in the unfiltered pBH 2 query, bhyt is coalesced inside the subquery,
                        // so the outer CASE sees 0 rather than null for lines without an object
                        // row.
                        sqlText = " SElECT hd.mahh, " + strHH + " as tenhh, hh.tenhc, hh.hamluong, hh.dvt, CASE WHEN hd.giabhyt <= 0 OR hd.bhyt NOT IN (1, 2, 3) THEN hd.dongia ELSE hd.giabhyt END as dongia, bhyt" +
                                         " FROM " +
                                         "      (SELECT DISTINCT ct.mahh, giaban as dongia, ct.giabhyt, coalesce(dt.bhyt,0) as bhyt " +
                                         "      FROM " + strTableCT + " ct " +
                                         "      LEFT JOIN " + strTableKH + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                                         "      LEFT JOIN " + strTableCP + " cp ON kh.makho = cp.khocp " +
                                         "      LEFT JOIN " + strTableDT + " dt ON ct.madt = dt.madt " +
                                         "      WHERE ct.noitru = 1  AND ct.xoa = 0 " +
                                         "          AND mabn = '" + pMaBN + "'" +
                                         "          AND makh = '" + pMaBA + "'" +
                                         "          AND ct.madv = '" + pMaDV + "'" +
                                         strDKToaMoHD +
                                         "          AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDKToaCon +
                                         "          AND cp.khoaduoc = 1 " +
                                         "          AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                                         "          AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                                         "      ) as hd " +
                                         " LEFT JOIN " + strTableHH + " hh ON hd.mahh = hh.mahh " +
                                         " GROUP BY hd.mahh, hh.tenhh " + hhSelect + ", hh.tenhc, hh.hamluong, hh.dvt, hd.dongia, hd.giabhyt, hd.bhyt " +
                                         "";
                        break;
                }
            }

            // The rows read below come straight from this query; with no matching lines the table
            // is empty and gets only the two total columns.
            DataTable oDatatable = this.GetTable(sqlText);

            // Day columns are added only when at least one item came back.
            if (oDatatable.Rows.Count > 0)
            {
                //Them vao cac cot ngay thanh toan
                string strNgayHD = pNgayNV.Year.ToString() + pNgayNV.Month.ToString().PadLeft(2, '0') + pNgayNV.Day.ToString().PadLeft(2, '0');
                // Each day gets a quantity column named yyyyMMdd and a marker column with a
                // leading "t". The quantity names are what GetPhieuCongKhai compares against the
                // text of each order's ngayhd.
                string strNgayTTin = "t" + pNgayNV.Year.ToString() + pNgayNV.Month.ToString().PadLeft(2, '0') + pNgayNV.Day.ToString().PadLeft(2, '0');
                // These first-day columns are added without a DefaultValue, so their cells start
                // as DBNull.
                oDatatable.Columns.Add(strNgayHD, typeof(Double));
                oDatatable.Columns.Add(strNgayTTin, typeof(Double));

                // The first day is already in place, so the loop adds pSoNgayDT - 1 more. With
                // pSoNgayDT 3 it runs for i = 1 and 2 and adds the second and third day. A value
                // of 1 or less adds nothing more. AddDays carries over month and year ends, so the
                // day after the last day of a month is named as the first of the next.
                for (int i = 1; i < pSoNgayDT; i++)
                {
                    pNgayNV = pNgayNV.AddDays(1);
                    strNgayHD = pNgayNV.Year.ToString() + pNgayNV.Month.ToString().PadLeft(2, '0') + pNgayNV.Day.ToString().PadLeft(2, '0');
                    oDatatable.Columns.Add(strNgayHD, typeof(Double));
                    // A DefaultValue set after Add applies only to rows added later. Rows already
                    // in the table keep DBNull in the new column, which is why the merge treats
                    // DBNull cells as 0.
                    oDatatable.Columns[strNgayHD].DefaultValue = 0;
                    strNgayTTin = "t" + pNgayNV.Year.ToString() + pNgayNV.Month.ToString().PadLeft(2, '0') + pNgayNV.Day.ToString().PadLeft(2, '0');
                    oDatatable.Columns.Add(strNgayTTin, typeof(Double));
                    oDatatable.Columns[strNgayTTin].DefaultValue = 0;
                }
            }

            // tong and thanhtien are appended for every result, empty or not, so later code can
            // always read them. As with the day columns, existing rows hold DBNull here.
            oDatatable.Columns.Add("tong", typeof(Double));
            oDatatable.Columns["tong"].DefaultValue = 0;

            oDatatable.Columns.Add("thanhtien", typeof(Double));
            oDatatable.Columns["thanhtien"].DefaultValue = 0;
            // AcceptChanges leaves the rows Unchanged before return.
            oDatatable.AcceptChanges();
            return oDatatable;
        }
        /// <summary>
        /// Returns order rows per item, price, day and insurance flag. soluong is the quantity of
        /// lines with loaixn 'xbb' minus those with 'nkt', 'tto' or 'ttt'. For example, xbb 10 and
        /// nkt 3 give 7. thanhtien is netted the same way. pBH and pMaDV choose the same rule sets
        /// as GetThuocCongKhai_TaiKhoa, but without the stock and cp joins.
        /// </summary>
        private DataTable GetYLenh_TaiKhoa(string pMaBN, string pMaBA, string pMaDV, int pBH, int pToaCon, string pMaCon, int pTuNgay, int pDenNgay)
        {
            string strDKToaCon = "";
            string sqlText = "";
            pMaBN = pMaBN?.Replace("'", "''");
            pMaBA = pMaBA?.Replace("'", "''");
            pMaDV = pMaDV?.Replace("'", "''");
            pMaCon = pMaCon?.Replace("'", "''");
            // Same sub-prescription rule as in the item query: macon is compared only when pToaCon
            // is 1.
            if (pToaCon == 1) strDKToaCon = " AND coalesce(macon, '') = '" + pMaCon + "' ";
            string strTableCT;
            // Same table choice as the item query, so both read the same transaction table for a
            // given strThang.
            if (!oCheckLogIn.CheckKetChuyen(strThang)) strTableCT = oTableName.tbl_c_pshdxn; else strTableCT = oTableName.tbl_s_pshdxn;
            string strTableHH = oTableName.tbl_dmthuoc;
            string strTableDT = oTableName.tbl_dmdoituong;
            string strTableKH = oTableName.tbl_dmkho;
            string strTableCP = oTableName.tbl_dmkhocp;
            // An empty pMaDV means all services. Otherwise ct.madv must equal it.
            if (pMaDV == "")
            {
                switch (pBH)
                {
                    case 0: //chi lay gia yeu cau 
                        // ngayhd and tngayhd carry the same yyyyMMdd number. Grouping uses the raw
                        // ngayhd, so if it holds a time of day, lines of one day at different
                        // times come back as separate rows with the same day number. No kyhieu
                        // column is selected here. A line passes if the object is not 1 to 3, the
                        // line is not insurance, or giabhyt is positive.
                        sqlText = " SELECT ct.mahh,giaban as dongia, " +
                                         "     cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                                         "     cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as tngayhd, " +
                                         "     (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt' or loaixn='tto' or loaixn='ttt' then soluong else 0 end)) as soluong," +
                                         "    (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' or loaixn='tto' or loaixn='ttt' then thanhtien else 0 end)) as thanhtien , 0 as bhyt" +
                                         " FROM " + strTableCT + " ct " +
                                         " LEFT JOIN " + strTableDT + " dt ON ct.madt = dt.madt " +
                                         " WHERE ct.noitru = 1  AND coalesce(ct.xoa,0) = 0 " +
                                         "     AND mabn = '" + pMaBN + "'" +
                                         "    AND makh = '" + pMaBA + "'" +
                                         strDKToaMoHD +
                                         "    AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDKToaCon +
                                         "    AND (dt.bhyt NOT IN (1, 2, 3) OR ct.bhyt = 0 OR ct.giabhyt > 0 ) " +
                                         "     AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                                         "    AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                                         " GROUP BY ct.mahh, giaban, ngayhd";
                        break;
                    case 1: //chi lay gia bhyt 
                        // thanhtien skips lines whose kyhieu is 'TMO', while soluong still counts
                        // them. Because kyhieu is grouped, TMO and other lines of one item and day
                        // come back as separate rows. Rows are sorted by item and then day.
                        sqlText = " SELECT ct.mahh, CASE WHEN ct.giabhyt <= 0 THEN ct.giaban ELSE ct.giabhyt END as dongia, " +
                                         "     COALESCE(ct.kyhieu,'') as kyhieu, cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                                         "     cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as tngayhd, " +
                                         "     (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt' or loaixn='tto' or loaixn='ttt' then soluong else 0 end)) as soluong," +
                                         "    (sum(case when loaixn='xbb' and COALESCE(ct.kyhieu,'') !='TMO' then thanhtien else 0 end) - sum(case when (loaixn='nkt'  or loaixn='tto' or loaixn='ttt') and COALESCE(ct.kyhieu,'') !='TMO' then thanhtien else 0 end)) as thanhtien, 1 as bhyt " +
                                         " FROM " + strTableCT + " ct " +
                                         " LEFT JOIN " + strTableDT + " dt ON ct.madt = dt.madt " +
                                         " WHERE ct.noitru = 1  AND coalesce(ct.xoa,0) = 0 " +
                                         "     AND mabn = '" + pMaBN + "'" +
                                         "    AND makh = '" + pMaBA + "'" +
                                         strDKToaMoHD +
                                         "    AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDKToaCon +
                                         "    AND dt.bhyt IN (1, 2, 3)" +
                                         "    AND ct.bhyt = 1 " +
                                         "     AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                                         "    AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                                         " GROUP BY ct.mahh, ct.giaban, ngayhd, COALESCE(ct.kyhieu,''), ct.giabhyt " +
                                         " ORDER BY ct.mahh, ngayhd";
                        break;
                    case 2: //lay ca 2 gia
                        // Grouping also by dt.bhyt splits one item on one day into a row per
                        // insurance object. The kh join adds no selected column or filter.
                        sqlText = " SELECT ct.mahh,  CASE WHEN ct.giabhyt <= 0 OR dt.bhyt NOT IN (1, 2, 3) THEN ct.giaban ELSE ct.giabhyt END as dongia, " +
                                         "     COALESCE(ct.kyhieu,'') as kyhieu, cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                                         "     cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as tngayhd, " +
                                         "     (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt'  or loaixn='tto' or loaixn='ttt' then soluong else 0 end)) as soluong," +
                                         "    (sum(case when loaixn='xbb' and COALESCE(ct.kyhieu,'') !='TMO' then thanhtien else 0 end) - sum(case when (loaixn='nkt'  or loaixn='tto' or loaixn='ttt') and COALESCE(ct.kyhieu,'') !='TMO' then thanhtien else 0 end)) as thanhtien, " +
                                         "     COALESCE(dt.bhyt,0) as bhyt " +
                                         " FROM " + strTableCT + " as ct" +
                                         " LEFT JOIN " + strTableKH + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                                         " LEFT JOIN " + strTableDT + " dt ON ct.madt = dt.madt " +
                                         " WHERE ct.noitru = 1  AND coalesce(ct.xoa,0) = 0 " +
                                         "     AND mabn = '" + pMaBN + "'" +
                                         "    AND makh = '" + pMaBA + "'" +
                                         strDKToaMoHD +
                                         "    AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDKToaCon +
                                         "     AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                                         "    AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                                         " GROUP BY ct.mahh, ct.giaban, ngayhd, COALESCE(ct.kyhieu,''), ct.giabhyt, dt.bhyt";
                        break;
                }
            }
            else
            {
                // These are the same queries as above with the ct.madv filter added.
                switch (pBH)
                {
                    case 0: //chi lay gia yeu cau 
                        sqlText = " SELECT ct.mahh,giaban as dongia, " +
                                         "     cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                                         "     cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as tngayhd, " +
                                         "     (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt' or loaixn='tto' or loaixn='ttt' then soluong else 0 end)) as soluong," +
                                         "    (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' or loaixn='tto' or loaixn='ttt' then thanhtien else 0 end)) as thanhtien , 0 as bhyt" +
                                         " FROM " + strTableCT + " ct " +
                                         " LEFT JOIN " + strTableDT + " dt ON ct.madt = dt.madt " +
                                         " WHERE ct.noitru = 1  AND coalesce(ct.xoa,0) = 0 " +
                                         "     AND mabn = '" + pMaBN + "'" +
                                         "    AND makh = '" + pMaBA + "'" +
                                         "    AND ct.madv = '" + pMaDV + "'" +
                                         strDKToaMoHD +
                                         "    AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDKToaCon +
                                         "    AND (dt.bhyt NOT IN (1, 2, 3) OR ct.bhyt = 0 OR ct.giabhyt > 0 ) " +
                                         "     AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                                         "    AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                                         " GROUP BY ct.mahh, giaban, ngayhd";
                        break;
                    case 1: //chi lay gia bhyt 
                        sqlText = " SELECT ct.mahh, CASE WHEN ct.giabhyt <= 0 THEN ct.giaban ELSE ct.giabhyt END as dongia, " +
                                         "     COALESCE(ct.kyhieu,'') as kyhieu, cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                                         "     cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as tngayhd, " +
                                         "     (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt' or loaixn='tto' or loaixn='ttt' then soluong else 0 end)) as soluong," +
                                         "    (sum(case when loaixn='xbb' and COALESCE(ct.kyhieu,'') !='TMO' then thanhtien else 0 end) - sum(case when (loaixn='nkt'  or loaixn='tto' or loaixn='ttt') and COALESCE(ct.kyhieu,'') !='TMO' then thanhtien else 0 end)) as thanhtien, 1 as bhyt " +
                                         " FROM " + strTableCT + " ct " +
                                         " LEFT JOIN " + strTableDT + " dt ON ct.madt = dt.madt " +
                                         " WHERE ct.noitru = 1  AND coalesce(ct.xoa,0) = 0 " +
                                         "     AND mabn = '" + pMaBN + "'" +
                                         "    AND makh = '" + pMaBA + "'" +
                                         "    AND ct.madv = '" + pMaDV + "'" +
                                         strDKToaMoHD +
                                         "    AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDKToaCon +
                                         "    AND dt.bhyt IN (1, 2, 3)" +
                                         "    AND ct.bhyt = 1 " +
                                         "     AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                                         "    AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                                         " GROUP BY ct.mahh, ct.giaban, ngayhd, COALESCE(ct.kyhieu,''), ct.giabhyt " +
                                         " ORDER BY ct.mahh, ngayhd";
                        break;
                    case 2: //lay ca 2 gia
                        sqlText = " SELECT ct.mahh,  CASE WHEN ct.giabhyt <= 0 OR dt.bhyt NOT IN (1, 2, 3) THEN ct.giaban ELSE ct.giabhyt END as dongia, " +
                                         "     COALESCE(ct.kyhieu,'') as kyhieu, cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                                         "     cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as tngayhd, " +
                                         "     (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt'  or loaixn='tto' or loaixn='ttt' then soluong else 0 end)) as soluong," +
                                         "    (sum(case when loaixn='xbb' and COALESCE(ct.kyhieu,'') !='TMO' then thanhtien else 0 end) - sum(case when (loaixn='nkt'  or loaixn='tto' or loaixn='ttt') and COALESCE(ct.kyhieu,'') !='TMO' then thanhtien else 0 end)) as thanhtien, " +
                                         "     COALESCE(dt.bhyt,0) as bhyt " +
                                         " FROM " + strTableCT + " as ct" +
                                         " LEFT JOIN " + strTableKH + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                                         " LEFT JOIN " + strTableDT + " dt ON ct.madt = dt.madt " +
                                         " WHERE ct.noitru = 1  AND coalesce(ct.xoa,0) = 0 " +
                                         "     AND mabn = '" + pMaBN + "'" +
                                         "    AND makh = '" + pMaBA + "'" +
                                         "    AND ct.madv = '" + pMaDV + "'" +
                                         strDKToaMoHD +
                                         "    AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDKToaCon +
                                         "     AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                                         "    AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                                         " GROUP BY ct.mahh, ct.giaban, ngayhd, COALESCE(ct.kyhieu,''), ct.giabhyt, dt.bhyt";
                        break;
                }
            }
            // Net quantities of exactly zero, such as 5 'xbb' against 5 'tto', become DBNull so
            // they read as "no quantity" rather than as a 0 entry. Non-zero values, including
            // negative nets, are left as they are.
            DataTable oDatatable = this.GetTable(sqlText);
            foreach (DataRow row in oDatatable.Rows)
            {
                if (row["soluong"] != DBNull.Value && System.Convert.ToDouble(row["soluong"]) == 0d)
                {
                    row["soluong"] = DBNull.Value;
                }
            }
            return oDatatable;
        }
        /// <summary>
        /// Produces the finished grid. It fills the item table from GetThuocCongKhai_20230214 with
        /// the order quantities from GetYLenh and then removes days with no quantity. pLayCaTMO and
        /// pSoNgayDT are passed only to the item query, and GetYLenh receives no date range.
        /// </summary>
        public DataTable GetPhieuCongKhai(DateTime pNgayNV, string pMaBN, string pMaBA, string pMaDV, int pBH, int pToaCon, string pMaCon, int pLayCaTMO, int pSoNgayDT)
        {
            DataTable oThuoc_Table, oYLenh_Table;
            string strNgayHD = "", strNgayTTin = "", strSum = "", strExpr = "";
            // The item table must be built first: it owns the rows and day columns that the order
            // rows are written into.
            oThuoc_Table = GetThuocCongKhai_20230214(pNgayNV, pMaBN, pMaBA, pMaDV, pBH, pToaCon, pMaCon, pLayCaTMO, pSoNgayDT);
            oYLenh_Table = GetYLenh(pMaBN, pMaBA, pMaDV, pBH, pToaCon, pMaCon);
            // pNgay walks the days during cleanup and pNgayNV keeps the start day.
            DateTime pNgay = pNgayNV;
            object sum; double dSum = 0;

            // Every order row scans every item row and, on a match, every column, so the work
            // grows with orders × items × columns.
            if (oYLenh_Table.Rows.Count > 0)
            {
                foreach (DataRow row in oYLenh_Table.Rows)
                {
                    foreach (DataRow rowT in oThuoc_Table.Rows)
                    {
                        // Equals on boxed values compares type as well as value, so mahh, dongia
                        // and bhyt must come back with the same .NET types from both queries; a
                        // boxed Int32 0 does not equal a boxed Int64 0. An order row matching no
                        // item row is silently dropped.
                        if ((row["mahh"].Equals(rowT["mahh"])) && (row["dongia"].Equals(rowT["dongia"])) && (row["bhyt"].Equals(rowT["bhyt"])))
                        {
                            foreach (DataColumn dcol in oThuoc_Table.Columns)
                            {
                                // The day column is found by name, so the text of the numeric
                                // ngayhd must equal a yyyyMMdd column name. An order day outside
                                // the generated range finds no column and adds nothing. Marker
                                // columns start with "t" and never match.
                                if (row["ngayhd"]?.ToString() == dcol.ColumnName)
                                {
                                    // DBNull cells count as 0, so two order rows for one item and
                                    // day add up: 2 then 3 leave 5. When an order's soluong is
                                    // DBNull (a net of zero), the cell is set to 0 and any earlier
                                    // sum for that day is replaced.
                                    object row1 = row["soluong"] == DBNull.Value ? 0 : row["soluong"];
                                    object rowT1 = rowT[dcol.ColumnName] == DBNull.Value ? 0 : rowT[dcol.ColumnName];
                                    object sum1 = Convert.ToDouble(row1) + Convert.ToDouble(rowT1);
                                    rowT[dcol.ColumnName] = row["soluong"] == DBNull.Value ? 0 : sum1;

                                    // gia tri tam
                                    string strDetail = "";
                                    // The marker column for a day is the quantity column name with
                                    // "t" in front.
                                    strDetail = "t" + dcol.ColumnName;
                                    // The marker becomes 1 when the order row carried a quantity
                                    // and 0 when it did not. A later matching row for the same day
                                    // overwrites it.
                                    rowT[strDetail] = row["soluong"] == DBNull.Value ? 0 : 1;
                                    // tong accumulates across all days of the item row, starting
                                    // from DBNull treated as 0.
                                    rowT["tong"] = Convert.ToDouble(rowT["tong"] == DBNull.Value ? 0 : rowT["tong"]) + Convert.ToDouble(row["soluong"] == DBNull.Value ? 0 : row["soluong"]);
                                    // tinh thanh tien vat tu tieu hao 
                                    if (row["kyhieu"]?.ToString() != "TMO")
                                    {
                                        // thanhtien is recomputed from the running tong each time:
                                        // tong × dongia rounded half away from zero, then rounded
                                        // by Math.Round(…, 0), which rounds halves to even. For
                                        // example, tong 3 with dongia 1500.5 gives 3 × 1501 =
                                        // 4503. The last matching order row therefore decides the
                                        // value.
                                        rowT["thanhtien"] = Math.Round(Convert.ToDouble(rowT["tong"] == DBNull.Value ? 0 : rowT["tong"]) * (Convert.ToDouble(rowT["dongia"] == DBNull.Value ? 0 : Math.Round(Convert.ToDouble(rowT["dongia"]), MidpointRounding.AwayFromZero))), 0);
                                    }
                                    else
                                    {
                                        // An order row whose kyhieu text is "TMO" sets thanhtien
                                        // to 0, even when earlier rows for the item had set an
                                        // amount.
                                        rowT["thanhtien"] = 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // This commits the merged cells as the rows' current values before columns are
            // removed.
            oThuoc_Table.AcceptChanges();

            //xoa bo cac ngay khong lay thuoc hay vat tu
            if (oThuoc_Table.Rows.Count > 0)
            {
                // The loop visits pSoNgayDT days from pNgayNV, which must be the same days the
                // item table's columns were named for.
                for (int i = 1; i <= pSoNgayDT; i++)
                {
                    strNgayHD = pNgay.Year.ToString() + pNgay.Month.ToString().PadLeft(2, '0') + pNgay.Day.ToString().PadLeft(2, '0');
                    strNgayTTin = "t" + pNgay.Year.ToString() + pNgay.Month.ToString().PadLeft(2, '0') + pNgay.Day.ToString().PadLeft(2, '0');
                    // COUNT over the rows whose quantity is non-zero. DBNull cells fail the <> 0
                    // test, so a day holding only nulls and zeros counts 0. Compute throws when
                    // the named column is absent, which is why the walked days must match the
                    // columns created.
                    strSum = "COUNT([" + strNgayHD + "])";
                    strExpr = "[" + strNgayHD + "] <> 0";
                    sum = oThuoc_Table.Compute(strSum, strExpr);

                    dSum = Convert.ToDouble(sum == DBNull.Value ? 0 : sum);

                    // A day with no quantity in any row loses both its quantity column and its "t"
                    // marker column.
                    if (dSum == 0)
                    {
                        oThuoc_Table.Columns.Remove(strNgayHD);
                        oThuoc_Table.Columns.Remove(strNgayTTin);
                    }
                    pNgay = pNgay.AddDays(1);
                }
            }

            // The table is returned with all rows Unchanged.
            oThuoc_Table.AcceptChanges();
            return oThuoc_Table;
        }
    }

}
