/*
 * Builds per-day quantity data for an inpatient medicine sheet from the issue and return
 * transactions of one patient and one record. GetYLenh and GetYLenhTMO each build a single SQL
 * query, chosen by whether a service code is given and by an insurance mode of 0, 1 or 2. Each
 * query nets issued quantity ('xbb') against returns ('nkt', 'tto', 'ttt') per item, price and
 * day, and the method then blanks out zero quantities. GetPhieuCongKhai_TaiKhoa takes a prepared
 * sheet table and an order table, writes each order's daily quantity into the matching item row
 * and keeps a running total and amount, then drops day columns that hold no non-zero value. The
 * queries read the strThang field to pick between two transaction tables, and GetYLenh stores its
 * 'TMO' filter in the strDKToaMoHD field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;
using NpgsqlTypes;
using System.Security.Cryptography;
using System.Xml.Serialization;
using LibraryApp;
using OTH;
using System.Data.SqlTypes;
using System.Data.SqlClient;

namespace DataAccess.Adapter
{
    public partial class TKChiPhiDieuTriAdapter : PgFunctions
    {
        /// <summary>
        /// Returns one row per item, unit price, day and kyhieu, holding the net quantity and net
        /// amount for the patient pMaBN and record pMaBA. Only inpatient (noitru = 1) rows not
        /// flagged by xoa are included. pBH picks the price and insurance split: 0 is the part not
        /// covered by insurance, 1 is the insured part, and 2 is the full price with the insurance
        /// flag taken from the patient-type table.
        /// </summary>
        private DataTable GetYLenh(string pMaBN, string pMaBA, string pMaDV, int pBH, int pToaCon, string pMaCon)
        {
            // All four text arguments are concatenated straight into the SQL below, so each goes
            // through QuoteSqlText first.
            pMaBN = QuoteSqlText(pMaBN);
            pMaBA = QuoteSqlText(pMaBA);
            pMaDV = QuoteSqlText(pMaDV);
            pMaCon = QuoteSqlText(pMaCon);

            string sSql2 = "";
            string sDHDTToaCon = "";
            // The macon filter applies only when pToaCon is 1. For any other value it stays empty
            // and only the toacon match below narrows the rows.
            if (pToaCon == 1) sDHDTToaCon = " AND coalesce(macon, '') = '" + pMaCon + "' ";

            // Both queries in this file read from this table, chosen by the result of
            // oCheckLogIn.CheckKetChuyen for the month held in strThang.
            string ptbl_pshdxn = "";
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                ptbl_pshdxn = oTableName.tbl_c_pshdxn;
            else
                ptbl_pshdxn = oTableName.tbl_s_pshdxn;

            

            string ptbl_dmthuoc = "", ptbl_dmdoituong = "", ptbl_dmkho = "", ptbl_dmkhocp = "";
            // Convert.ToInt16 throws if the parameter value cannot be parsed as a number. A stored
            // value of 1 keeps 'TMO' rows in this query; any other number excludes them.
            int iTheoDoiToaTheoNgay = Convert.ToInt16(ClsThamSo.GetThamSo("nt.phieucktmo"));
            if (iTheoDoiToaTheoNgay == 1)
            {
                // The filter is written to the strDKToaMoHD field rather than to a local variable,
                // so it remains set on the instance after this method returns.
                strDKToaMoHD = "";
            }
            else
            {
                // coalesce turns a null kyhieu into '' so that rows with no symbol still pass the
                // != 'TMO' test instead of evaluating to null and being dropped.
                strDKToaMoHD = " AND coalesce(ct.kyhieu, '') != 'TMO' ";
            }

            ptbl_dmthuoc = oTableName.tbl_dmthuoc;
            ptbl_dmdoituong = oTableName.tbl_dmdoituong;
            ptbl_dmkho = oTableName.tbl_dmkho;
            ptbl_dmkhocp = oTableName.tbl_dmkhocp;
            // The branches below differ only in the extra ct.madv condition. The shown queries
            // sort by item and day only in this unfiltered branch.
            if (pMaDV == "")
            {
                switch (pBH)
                {
                    // Mode 0 reports the price minus the insured price. For example, giaban 50000
                    // with giabhyt 30000 gives dongia 20000, and giabhyt 0 leaves 50000. A row is
                    // kept when its patient type is not insured, the line is not insured, or the
                    // line has an insured price.
                    case 0:
                        // Net quantity is the sum of 'xbb' quantities minus the sum of 'nkt',
                        // 'tto' and 'ttt' quantities. For example, 10 issued and 3 returned gives
                        // 7. The day appears twice as a yyyyMMdd number, as ngayhd and as tngayhd.
                        // The strDKToaMoHD text is also placed inside the amount CASE, so excluded
                        // 'TMO' rows add no amount.
                        sSql2 = " SELECT ct.mahh, " +
                                       " CASE WHEN ct.giabhyt >  0 " +
                                         " THEN ct.giaban - ct.giabhyt ELSE ct.giaban END as  dongia , " +
                                      "                COALESCE(ct.kyhieu,'') as kyhieu, cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                                     "                 cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as tngayhd, " +
                                     "                 (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt' or loaixn='tto' or loaixn='ttt' then soluong else 0 end)) as soluong, " +
                "(sum(case when loaixn='xbb' " + strDKToaMoHD + " then thanhtien else 0 end) - sum(case when (loaixn='nkt'  or loaixn='tto' or loaixn='ttt') " + strDKToaMoHD + " then thanhtien else 0 end)) as thanhtien, 0 as bhyt " +
                  " FROM " + ptbl_pshdxn + " ct " +
                  " LEFT JOIN " + ptbl_dmdoituong + " dt ON ct.madt = dt.madt " +
                  " WHERE ct.noitru = 1 " +
                  " AND coalesce(ct.xoa,0) = 0 " +
                      "     AND mabn = '" + pMaBN + "' " +
                      "     AND makh = '" + pMaBA + "'" + strDKToaMoHD + "" +
                      "     AND coalesce(toacon, 0) = " + pToaCon +
                       sDHDTToaCon +
                     " AND (dt.bhyt NOT IN (1, 2, 3) OR ct.bhyt = 0 OR ct.giabhyt > 0 ) " +
                  " GROUP BY ct.mahh, ct.giaban, ngayhd, COALESCE(ct.kyhieu,''), ct.giabhyt " +
                  " ORDER BY ct.mahh, ngayhd";
                        break;
                    // Mode 1 keeps only insured lines (ct.bhyt = 1) whose patient type has bhyt 1,
                    // 2 or 3. It reports the insured price, falling back to giaban when giabhyt is
                    // zero or negative, and marks every row bhyt = 1.
                    case 1:
                        // The WHERE test on dt.bhyt needs a matching patient-type row, so lines
                        // with no match in the LEFT JOIN are dropped in this mode.
                        sSql2 = " SELECT ct.mahh, " +
                                      " CASE WHEN ct.giabhyt <= 0 THEN ct.giaban ELSE ct.giabhyt END as dongia, " +
                                      "                COALESCE(ct.kyhieu,'') as kyhieu, cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                                     "                 cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as tngayhd, " +
                                     "                 (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt' or loaixn='tto' or loaixn='ttt' then soluong else 0 end)) as soluong, " +
                 "(sum(case when loaixn='xbb' " + strDKToaMoHD + " then thanhtien else 0 end) - sum(case when (loaixn='nkt'  or loaixn='tto' or loaixn='ttt') " + strDKToaMoHD + " then thanhtien else 0 end)) as thanhtien, 1 as bhyt " +
                  " FROM " + ptbl_pshdxn + " ct " +
                  " LEFT JOIN " + ptbl_dmdoituong + " dt ON ct.madt = dt.madt " +
                  " WHERE ct.noitru = 1 " +
                  " AND coalesce(ct.xoa,0) = 0 " +
                      "     AND mabn = '" + pMaBN + "' " +
                      "     AND makh = '" + pMaBA + "'" + strDKToaMoHD + "" +
                      "     AND coalesce(toacon, 0) = " + pToaCon +
                       sDHDTToaCon +
                      "     AND dt.bhyt IN (1, 2, 3) " +
                      "     AND ct.bhyt = 1 " +
                  " GROUP BY ct.mahh, ct.giaban, ngayhd, COALESCE(ct.kyhieu,''), ct.giabhyt " +
                  " ORDER BY ct.mahh, ngayhd";
                        break;
                    // Mode 2 applies no insurance filter and reports the full selling price.
                    // dt.bhyt is added to GROUP BY because it is selected, so one item can appear
                    // once per insurance flag.
                    case 2:
                        sSql2 = " SELECT ct.mahh, " +
                              "  ct.giaban as dongia, " +
                              "                COALESCE(ct.kyhieu,'') as kyhieu, cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                              "                 cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as tngayhd, " +
                              "                 (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt'  or loaixn='tto' or loaixn='ttt' then soluong else 0 end)) as soluong, " +
                "(sum(case when loaixn='xbb' " + strDKToaMoHD + " then thanhtien else 0 end) - sum(case when (loaixn='nkt'  or loaixn='tto' or loaixn='ttt') " + strDKToaMoHD + " then thanhtien else 0 end)) as thanhtien, " +
                            "  COALESCE(dt.bhyt,0) as bhyt " +
                " FROM " + ptbl_pshdxn + " ct " +
                " LEFT JOIN " + ptbl_dmdoituong + " dt ON ct.madt = dt.madt " +
                " WHERE ct.noitru = 1 " +
                " AND coalesce(ct.xoa,0) = 0 " +
                    "     AND mabn = '" + pMaBN + "' " +
                    "     AND makh = '" + pMaBA + "'" + strDKToaMoHD + "" +
                    "     AND coalesce(toacon, 0) = " + pToaCon + sDHDTToaCon +
                    " GROUP BY ct.mahh, ct.giaban, ngayhd, COALESCE(ct.kyhieu,''), ct.giabhyt, dt.bhyt " +
                " ORDER BY ct.mahh, ngayhd";
                        break;
                }
            }
            else
            {
                switch (pBH)
                {
                    // Same as mode 0 above, further limited to the service code pMaDV.
                    case 0:
                        sSql2 = " SELECT ct.mahh, " +
                                       " CASE WHEN ct.giabhyt >  0 " +
                                          " THEN ct.giaban - ct.giabhyt ELSE ct.giaban END as  dongia , " +
                                     "                COALESCE(ct.kyhieu,'') as kyhieu, cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                                    "                 cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as tngayhd, " +
                                    "                 (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt' or loaixn='tto' or loaixn='ttt' then soluong else 0 end)) as soluong, " +
                   "(sum(case when loaixn='xbb' " + strDKToaMoHD + " then thanhtien else 0 end) - sum(case when (loaixn='nkt'  or loaixn='tto' or loaixn='ttt') " + strDKToaMoHD + " then thanhtien else 0 end)) as thanhtien, 0 as bhyt " +
                 " FROM " + ptbl_pshdxn + " ct " +
                 " LEFT JOIN " + ptbl_dmdoituong + " dt ON ct.madt = dt.madt " +
                 " WHERE ct.noitru = 1 " +
                 " AND coalesce(ct.xoa,0) = 0 " +
                     "     AND mabn = '" + pMaBN + "' " +
                     "     AND makh = '" + pMaBA + "'" +
                     "     AND ct.madv = '" + pMaDV + "'" + strDKToaMoHD + "" +
                     "     AND coalesce(toacon, 0) = " + pToaCon +
                      sDHDTToaCon +
                    " AND (dt.bhyt NOT IN (1, 2, 3) OR ct.bhyt = 0 OR ct.giabhyt > 0 ) " +
                 " GROUP BY ct.mahh, ct.giaban, ngayhd, COALESCE(ct.kyhieu,''), ct.giabhyt ";
                        break;
                    // Same split as mode 1 above, limited to pMaDV. Here a non-positive giabhyt
                    // also falls back to giaban.
                    case 1:
                        sSql2 = " SELECT ct.mahh, " +
                                      " CASE WHEN ct.giabhyt >  0 " +
                                         " THEN ct.giabhyt ELSE ct.giaban END as  dongia, " +
                                     "                COALESCE(ct.kyhieu,'') as kyhieu, cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                                    "                 cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as tngayhd, " +
                                    "                 (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt' or loaixn='tto' or loaixn='ttt' then soluong else 0 end)) as soluong, " +
                   "(sum(case when loaixn='xbb' " + strDKToaMoHD + " then thanhtien else 0 end) - sum(case when (loaixn='nkt'  or loaixn='tto' or loaixn='ttt') " + strDKToaMoHD + " then thanhtien else 0 end)) as thanhtien, 1 as bhyt " +
                 " FROM " + ptbl_pshdxn + " ct " +
                 " LEFT JOIN " + ptbl_dmdoituong + " dt ON ct.madt = dt.madt " +
                 " WHERE ct.noitru = 1 " +
                 " AND coalesce(ct.xoa,0) = 0 " +
                     "     AND mabn = '" + pMaBN + "' " +
                     "     AND makh = '" + pMaBA + "'" +
                     "     AND ct.madv = '" + pMaDV + "'" + strDKToaMoHD + "" +
                     "     AND coalesce(toacon, 0) = " + pToaCon +
                       sDHDTToaCon +
                     "     AND dt.bhyt IN (1, 2, 3) " +
                      "     AND ct.bhyt = 1 " +
                 " GROUP BY ct.mahh, ct.giaban, ngayhd, COALESCE(ct.kyhieu,''), ct.giabhyt ";
                        break;
                    // Full-price listing for pMaDV with no insurance filter. The grouping includes
                    // dt.bhyt.
                    case 2:
                        sSql2 = " SELECT ct.mahh, " +
                               "  ct.giaban as dongia, " +
                               "                COALESCE(ct.kyhieu,'') as kyhieu, cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                              "                 cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as tngayhd, " +
                              "                 (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt'  or loaixn='tto' or loaixn='ttt' then soluong else 0 end)) as soluong, " +
                             "(sum(case when loaixn='xbb' " + strDKToaMoHD + " then thanhtien else 0 end) - sum(case when (loaixn='nkt'  or loaixn='tto' or loaixn='ttt') " + strDKToaMoHD + " then thanhtien else 0 end)) as thanhtien " +
                 " FROM " + ptbl_pshdxn + " ct " +
                 " LEFT JOIN " + ptbl_dmdoituong + " dt ON ct.madt = dt.madt " +
                 " WHERE ct.noitru = 1 " +
                 " AND coalesce(ct.xoa,0) = 0 " +
                     "     AND mabn = '" + pMaBN + "' " +
                     "     AND makh = '" + pMaBA + "'" +
                     "     AND ct.madv = '" + pMaDV + "'" + strDKToaMoHD + "" +
                     "     AND coalesce(toacon, 0) = " + pToaCon +
                       sDHDTToaCon +
                 " GROUP BY ct.mahh, ct.giaban, ngayhd, COALESCE(ct.kyhieu,''), dt.bhyt ";
                        break;
                }
            }
            // For a pBH outside 0 to 2, no branch assigns sSql2.
            DataTable dt = GetTable(sSql2);
            foreach (DataRow r in dt.Rows)
            {
                if (r["soluong"] != DBNull.Value && Convert.ToDouble(r["soluong"]) == 0)
                {
                    r["soluong"] = DBNull.Value;
                }
            }
            // The table is returned as filled, without AcceptChanges, so rows whose quantity was
            // cleared keep a Modified state.
            return dt;

        }

        /// <summary>
        /// The counterpart of GetYLenh restricted to rows whose kyhieu is 'TMO'. It reports the
        /// plain giaban as the price, an empty kyhieu and a bhyt column of 0 in every branch. It
        /// does not read or write strDKToaMoHD.
        /// </summary>
        private DataTable GetYLenhTMO(string pMaBN, string pMaBA, string pMaDV, int pBH, int pToaCon, string pMaCon)
        {
            pMaBN = QuoteSqlText(pMaBN);
            pMaBA = QuoteSqlText(pMaBA);
            pMaDV = QuoteSqlText(pMaDV);
            pMaCon = QuoteSqlText(pMaCon);

            string sSql2 = "";
            string sDHDTToaCon = "";
            // As in GetYLenh, the macon filter applies only when pToaCon is 1.
            if (pToaCon == 1) sDHDTToaCon = " AND coalesce(macon, '') = '" + pMaCon + "' ";

            string ptbl_pshdxn = "";
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                ptbl_pshdxn = oTableName.tbl_c_pshdxn;
            else
                ptbl_pshdxn = oTableName.tbl_s_pshdxn;
            // Only the patient-type, warehouse and warehouse-link table names are used in the
            // queries below.
            string ptbl_dmthuoc = oTableName.tbl_dmthuoc, ptbl_dmdoituong = oTableName.tbl_dmdoituong, ptbl_dmkho = oTableName.tbl_dmkho, ptbl_dmkhocp = oTableName.tbl_dmkhocp;
            // Every branch joins the warehouse table on item and ct.khochan, then the warehouse
            // link on makho, and requires cp.khoaduoc = 1. That requirement drops any row without
            // a matching link, so both joins act as inner joins here.
            if (pMaDV == "")
            {
                switch (pBH)
                {
                    // Not-insured part of 'TMO' rows. Because cp.khoaduoc = 1 is also required on
                    // its own, the OR only needs either a non-insured patient type or a
                    // non-insured line.
                    case 0:
                        // The query groups by item, price and day only, so every 'TMO' row for one
                        // item, price and day is summed into a single row.
                        sSql2 = " SELECT ct.mahh,giaban as dongia, '' AS kyhieu, " +
                                "      cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                                "      cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as tngayhd, " +
                                "      (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt'  or loaixn='tto' or loaixn='ttt'  then soluong else 0 end)) as soluong, " +
                                "     (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt'  or loaixn='tto' or loaixn='ttt'  then thanhtien else 0 end)) as thanhtien, 0 AS bhyt " +
                                "  FROM " + ptbl_pshdxn + " ct " +
                                "  LEFT JOIN " + ptbl_dmdoituong + " dt ON ct.madt = dt.madt " +
                                "  LEFT JOIN " + ptbl_dmkho + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                                "  LEFT JOIN " + ptbl_dmkhocp + " cp ON kh.makho = cp.khocp " +
                                "  WHERE ct.noitru = 1 " +
                                "  AND coalesce(ct.xoa,0) = 0 " +
                                    "     AND mabn = '" + pMaBN + "' " +
                                    "     AND makh = '" + pMaBA + "'" +
                                    "     AND coalesce(toacon, 0) = " + pToaCon +
                                      sDHDTToaCon +
                                      "     AND (dt.bhyt NOT IN (1, 2, 3) OR (ct.bhyt = 0 and cp.khoaduoc = 1))  " +
                                     "     AND cp.khoaduoc = 1  " +
                     "      AND coalesce(ct.kyhieu,'')='TMO' " +
                     "  GROUP BY ct.mahh, giaban, ngayhd";
                        break;
                    // Insured 'TMO' lines: the patient type must have bhyt 1, 2 or 3 and ct.bhyt
                    // must be 1. The selected bhyt column is still the literal 0.
                    case 1:
                        sSql2 = " SELECT ct.mahh,giaban as dongia, '' AS kyhieu, " +
                                        "      cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                                        "      cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as tngayhd, " +
                                        "      (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt'  or loaixn='tto' or loaixn='ttt' then soluong else 0 end)) as soluong, " +
                                        "     (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt'  or loaixn='tto' or loaixn='ttt'  then thanhtien else 0 end)) as thanhtien, 0 AS bhyt " +
                                        "  FROM " + ptbl_pshdxn + " ct " +
                                        "  LEFT JOIN " + ptbl_dmdoituong + " dt ON ct.madt = dt.madt " +
                                        "  LEFT JOIN " + ptbl_dmkho + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                                        "  LEFT JOIN " + ptbl_dmkhocp + " cp ON kh.makho = cp.khocp " +
                                        "  WHERE ct.noitru = 1 " +
                                        "  AND coalesce(ct.xoa,0) = 0 " +
                                            "     AND mabn = '" + pMaBN + "' " +
                                            "     AND makh = '" + pMaBA + "'" +
                                            "     AND coalesce(toacon, 0) = " + pToaCon +
                                              sDHDTToaCon +
                                              "     AND dt.bhyt IN (1, 2, 3) " +
                                              "     AND ct.bhyt = 1 and cp.khoaduoc = 1 " +
                              "      AND coalesce(ct.kyhieu,'')='TMO' " +
                                          " GROUP BY ct.mahh, giaban, ngayhd";
                        break;
                    // All 'TMO' rows regardless of insurance. The patient-type table is not
                    // joined, and HAVING keeps only groups whose net amount is above 0. For
                    // example, 100000 issued and 100000 returned gives 0, and that group is
                    // dropped.
                    case 2:
                        sSql2 = " SELECT ct.mahh, ct.giaban as dongia," +
                                "'' AS kyhieu, " +
                                       "      cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                                       "      cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as tngayhd, " +
                                       "      (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt' or loaixn='tto' or loaixn='ttt' then soluong else 0 end)) as soluong, " +
                                       "     (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' or loaixn='tto' or loaixn='ttt' then thanhtien else 0 end)) as thanhtien, 0 AS bhyt " +
                                       "  FROM " + ptbl_pshdxn + " as ct" + " LEFT JOIN " + ptbl_dmkho + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                                        " LEFT JOIN " + ptbl_dmkhocp + " cp ON kh.makho = cp.khocp " +
                                        "  WHERE ct.noitru = 1 " +
                                        "  AND coalesce(ct.xoa,0) = 0 " +
                                       "     AND mabn = '" + pMaBN + "' " +
                                       "     AND makh = '" + pMaBA + "'" +
                                       "     AND coalesce(toacon, 0) = " + pToaCon +
                                         sDHDTToaCon + "     AND cp.khoaduoc = 1 " +
                         "      AND coalesce(ct.kyhieu,'')='TMO' " +
                     " GROUP BY ct.mahh, ct.giaban, ngayhd " +
                     " HAVING (sum(case when loaixn='xbb' then thanhtien else 0 end) " +
                     "      - sum(case when loaixn='nkt' or loaixn='tto' or loaixn='ttt' then thanhtien else 0 end)) > 0";
                        break;
                }
            }
            else
            {
                switch (pBH)
                {
                    // Same as mode 0 above, limited to the service code pMaDV.
                    case 0:
                        sSql2 = " SELECT ct.mahh,giaban as dongia,'' AS kyhieu, " +
                                        "      cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                             "      cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as tngayhd, " +
                             "      (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt' or loaixn='tto' or loaixn='ttt' then soluong else 0 end)) as soluong, " +
                             "     (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' or loaixn='tto' or loaixn='ttt' then thanhtien else 0 end)) as thanhtien, 0 AS bhyt " +
                             "  FROM " + ptbl_pshdxn + " ct " +
                             "  LEFT JOIN " + ptbl_dmdoituong + " dt ON ct.madt = dt.madt " +
                             "  LEFT JOIN " + ptbl_dmkho + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                             "  LEFT JOIN " + ptbl_dmkhocp + " cp ON kh.makho = cp.khocp " +
                             "  WHERE ct.noitru = 1 " +
                             "  AND coalesce(ct.xoa,0) = 0 " +
                                 "     AND mabn = '" + pMaBN + "' " +
                                 "     AND makh = '" + pMaBA + "'" +
                                 "     AND ct.madv = '" + pMaDV + "'" +
                                 "     AND coalesce(toacon, 0) = " + pToaCon +
                                   sDHDTToaCon +
                                   "     AND ( dt.bhyt NOT IN (1, 2, 3) OR ( ct.bhyt = 0 and cp.khoaduoc = 1) )  " +
                                  "     AND cp.khoaduoc = 1  " +
                                  "      AND coalesce(ct.kyhieu,'')='TMO' " +
                  " GROUP BY ct.mahh, giaban, ngayhd";
                        break;
                    // Same as mode 1 above, limited to pMaDV.
                    case 1:
                        sSql2 = " SELECT ct.mahh,giaban as dongia,'' AS kyhieu, " +
                                        "      cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                                        "      cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as tngayhd, " +
                                        "      (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt' or loaixn='tto' or loaixn='ttt' then soluong else 0 end)) as soluong, " +
                                        "     (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' or loaixn='tto' or loaixn='ttt' then thanhtien else 0 end)) as thanhtien, 0 AS bhyt " +
                                        "  FROM " + ptbl_pshdxn + " ct " +
                                        "  LEFT JOIN " + ptbl_dmdoituong + " dt ON ct.madt = dt.madt " +
                                        "  LEFT JOIN " + ptbl_dmkho + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                                        "  LEFT JOIN " + ptbl_dmkhocp + " cp ON kh.makho = cp.khocp " +
                                        "  WHERE ct.noitru = 1 " +
                                        "  AND coalesce(ct.xoa,0) = 0 " +
                                            "     AND mabn = '" + pMaBN + "' " +
                                            "     AND makh = '" + pMaBA + "'" +
                                            "     AND ct.madv = '" + pMaDV + "'" +
                                            "     AND coalesce(toacon, 0) = " + pToaCon +
                                              sDHDTToaCon +
                                              "     AND dt.bhyt IN (1, 2, 3) " +
                                              "     AND ct.bhyt = 1 and cp.khoaduoc = 1 " +
                                              "      AND coalesce(ct.kyhieu,'')='TMO' " +
                                  " GROUP BY ct.mahh, giaban, ngayhd";
                        break;
                    // All 'TMO' rows for pMaDV. Unlike the unfiltered mode 2 there is no HAVING
                    // clause, so groups with a zero or negative net amount remain.
                    case 2:
                        sSql2 = " SELECT ct.mahh, ct.giaban as dongia,'' AS kyhieu, " +
                                             "      cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                                           "      cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as tngayhd, " +
                                           "      (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt' or loaixn='tto' or loaixn='ttt' then soluong else 0 end)) as soluong, " +
                                           "     (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' or loaixn='tto' or loaixn='ttt' then thanhtien else 0 end)) as thanhtien, 0 AS bhyt " +
                                           "  FROM " + ptbl_pshdxn + " ct " +
                                            " LEFT JOIN " + ptbl_dmkho + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                                        " LEFT JOIN " + ptbl_dmkhocp + " cp ON kh.makho = cp.khocp " +
                                           "  WHERE ct.noitru = 1 " +
                                           "  AND coalesce(ct.xoa,0) = 0 " +
                                           "     AND mabn = '" + pMaBN + "' " +
                                           "     AND makh = '" + pMaBA + "'" +
                                           "     AND ct.madv = '" + pMaDV + "'" +
                                           "     AND coalesce(toacon, 0) = " + pToaCon +
                                             sDHDTToaCon +
                                             "     AND cp.khoaduoc = 1 " +
                                             "      AND coalesce(ct.kyhieu,'')='TMO' " +
                     " GROUP BY ct.mahh, giaban, ngayhd";
                        break;
                }
            }
            DataTable dt = GetTable(sSql2);
            foreach (DataRow r in dt.Rows)
            {
                // As in GetYLenh, a net quantity of exactly 0 becomes DBNull.
                if (r["soluong"] != DBNull.Value && Convert.ToDouble(r["soluong"]) == 0)
                {
                    r["soluong"] = DBNull.Value;
                }
            }
            return dt;
        }


        /// <summary>
        /// Fills the sheet returned by GetThuocCongKhai_TaiKhoa with daily quantities from
        /// GetYLenh_TaiKhoa. It then removes day columns that have no non-zero value across
        /// pSoNgayDT days starting at pNgayNV.
        /// </summary>
        public DataTable GetPhieuCongKhai_TaiKhoa(DateTime pNgayNV, string pMaBN, string pMaBA, string pMaDV, int pBH,
                                   int pToaCon, string pMaCon, int pTuNgay, int pDenNgay, int pSoNgayDT)
        {

            // dtThuocCongKhai is the sheet, expected to hold mahh, dongia, tong and thanhtien plus
            // a yyyyMMdd column and a matching 't' column for each day. dtYLenh holds the orders,
            // with mahh, dongia, ngayhd and soluong.
            DataTable dtThuocCongKhai, dtYLenh;

            string sCotNgay = "";
            string sTSoNgay = "";
            string sExpression = "";
            string sTExpression = "";
            string sColumn = "";
            // The same filters go to both lookups. Only the sheet lookup also receives the start
            // day and day count.
            dtThuocCongKhai = GetThuocCongKhai_TaiKhoa(pNgayNV, pMaBN, pMaBA, pMaDV, pBH, pToaCon, pMaCon, pTuNgay, pDenNgay, pSoNgayDT);
            dtYLenh = GetYLenh_TaiKhoa(pMaBN, pMaBA, pMaDV, pBH, pToaCon, pMaCon, pTuNgay, pDenNgay);
            // vTNgay walks forward one day per loop pass in the column cleanup below, starting
            // from pNgayNV.
            DateTime vTNgay = pNgayNV;

            //**** Cap nhat thong tin tieu hao vao phieu cong khai
            object oTSLCol, oTCotNgay;
            double dTSLCot = 0, dTCotNgay = 0;
            if (dtYLenh.Rows.Count > 0)
            {
                foreach (DataRow dr in dtYLenh.Rows)
                {

                    foreach (DataRow dr2 in dtThuocCongKhai.Rows)
                    {
                        // Equals compares the boxed values, so a match needs the same runtime type
                        // as well as the same value. A decimal 12000 does not equal a double
                        // 12000.
                        if (dr["mahh"].Equals(dr2["mahh"]) && dr["dongia"].Equals(dr2["dongia"])
                            )
                        {
                            foreach (DataColumn dc in dtThuocCongKhai.Columns)
                            {
                                // The order's ngayhd value, turned into text, must equal a day
                                // column's name exactly for any update to happen. Non-day columns
                                // never match in practice, since their names are not digit
                                // strings.
                                if ((dr["ngayhd"]?.ToString() ?? "") == dc.ColumnName)
                                {
                                    // When several orders match the same row and day, this cell
                                    // keeps the last quantity written, while tong below adds every
                                    // one of them.
                                    dr2[dc.ColumnName] = dr["soluong"] == System.DBNull.Value ? 0 : dr["soluong"];
                                    string tndc = "";
                                    tndc = "t" + dc.ColumnName;
                                    // The 't' flag column is 1 for a positive quantity. It is 0
                                    // when the quantity is null or negative.
                                    dr2[tndc] = dr["soluong"] == System.DBNull.Value ? 0 : (Convert.ToDouble(dr["soluong"]) < 0 ? 0 : 1);
                                    // tong is a running sum over all matched days. For example, a
                                    // tong of 3 followed by an order of 2 gives 5, and a null tong
                                    // or quantity counts as 0.
                                    dr2["tong"] = Convert.ToDouble(dr2["tong"] == DBNull.Value ? 0 : dr2["tong"]) + Convert.ToDouble(dr["soluong"] == DBNull.Value ? 0 : dr["soluong"]);
                                    // The amount is recomputed from the running total on every
                                    // match, not added to. For example, tong 5 with dongia 12000
                                    // gives 60000. Math.Round with 0 digits rounds halves to the
                                    // even neighbour, so 2.5 becomes 2.
                                    dr2["thanhtien"] = Math.Round(Convert.ToDouble(dr2["tong"] == DBNull.Value ? 0 : dr2["tong"]) * Convert.ToDouble(dr2["dongia"] == DBNull.Value ? 0 : dr2["dongia"]), 0);
                                }

                            }
                        }
                    }

                }
            }

            // Commits the filled values so the Compute calls below run over settled rows.
            dtThuocCongKhai.AcceptChanges();
            //**** Xóa cột dữ liệu có tổng = 0
            if (dtThuocCongKhai.Rows.Count > 0)
            {
                // Exactly pSoNgayDT consecutive days are checked, so a day column beyond that
                // range is never removed even if it is empty.
                for (int i = 1; i <= pSoNgayDT; i++)
                {
                    // The column name is the year followed by a two-digit month and a two-digit
                    // day. For example, month 3 and day 5 end the name in "0305", matching the
                    // yyyyMMdd form the queries produce.
                    sCotNgay = vTNgay.Year.ToString() + vTNgay.Month.ToString().PadLeft(2, '0') + vTNgay.Day.ToString().PadLeft(2, '0');
                    sTSoNgay = "t" + vTNgay.Year.ToString() + vTNgay.Month.ToString().PadLeft(2, '0') + vTNgay.Day.ToString().PadLeft(2, '0');
                    // COUNT over the day column, filtered to cells not equal to 0, gives the
                    // number of rows with a usable quantity on that day.
                    sExpression = "COUNT([" + sCotNgay + "])";
                    sTExpression = "[" + sCotNgay + "] <> 0";
                    oTSLCol = dtThuocCongKhai.Compute(sExpression, sTExpression);
                    // Compute's result may be DBNull, which is treated here as a count of 0.
                    dTSLCot = Convert.ToDouble(oTSLCol == DBNull.Value ? 0 : oTSLCol);
                    if (dTSLCot == 0)
                    {
                        // Columns.Remove throws ArgumentException when the named column does not
                        // exist, so the sheet must hold both columns for every day in the range.
                        dtThuocCongKhai.Columns.Remove(sCotNgay);
                        dtThuocCongKhai.Columns.Remove(sTSoNgay);
                    }
                    // The day advances whether or not the columns were removed, so each pass
                    // checks the next calendar day.
                    vTNgay = vTNgay.AddDays(1);
                }
            }
            // Commits the state after the column removals before the sheet is returned.
            dtThuocCongKhai.AcceptChanges();
            return dtThuocCongKhai;
        }
    }
}
