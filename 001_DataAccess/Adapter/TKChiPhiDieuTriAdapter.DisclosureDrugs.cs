/*
 * Two private query builders of the partial adapter class each return one patient's inpatient
 * medicine list as a DataTable, widened into a day-by-day grid. Both escape the text arguments and
 * pick the detail table with oCheckLogIn.CheckKetChuyen(strThang). They then build one SQL string
 * from the pMaDV and pBH cases, run it through GetTable and add the date and total columns.
 * GetThuocCongKhai_20230214 reads the setting "nt.phieucktmo" and stores a TMO filter in the
 * class-level strDKToaMoHD, so the value stays on the instance after the call. GetThuocCongKhaiTMO
 * keeps only rows whose kyhieu is 'TMO' and that join to a stock entry marked khoaduoc = 1.
 */
using System;
using System.Data;

using System.Data.SqlClient;
using LibraryApp;
namespace DataAccess.Adapter
{
    public partial class TKChiPhiDieuTriAdapter : PgFunctions
    {
        #region Lấy danh sách thuốc công khai        
        /// <summary>
        /// Builds and runs one of six queries, chosen by whether pMaDV is empty and by pBH, which
        /// takes 0, 1 or 2. The result has one row per distinct medicine code and price
        /// combination, with columns mahh, tenhh, tenhc, hamluong, dvt, dongia and bhyt. If the
        /// query returns rows, a pair of Double columns is added for each day starting at pNgayNV,
        /// for pSoNgayDT days. The columns tong and thanhtien are always added.
        /// </summary>
        private DataTable GetThuocCongKhai_20230214(DateTime pNgayNV, string pMaBN, string pMaBA, string pMaDV, int pBH, int pToaCon, string pMaCon, int pLayCaTMO, int pSoNgayDT)
        {
            string strDK = "";
            string strSql = "";
            string strHd;
            string t_hd;
            DateTime dNgayNV = pNgayNV;
            // Every text argument is spliced straight into the SQL literal, so single quotes are
            // doubled first; for example O'Neil becomes O''Neil. A null argument stays null and
            // concatenates as an empty string, which gives the comparison = ''.
            pMaBN = pMaBN == null ? null : pMaBN.Replace("'", "''");
            pMaBA = pMaBA == null ? null : pMaBA.Replace("'", "''");
            pMaDV = pMaDV == null ? null : pMaDV.Replace("'", "''");
            pMaCon = pMaCon == null ? null : pMaCon.Replace("'", "''");
            // Only pToaCon == 1 adds the macon match. Every query also compares coalesce(toacon,
            // 0) with pToaCon, so a value of 0 selects rows whose toacon is 0 or NULL.
            if (pToaCon == 1)
                strDK = " AND coalesce(macon, '') = '" + pMaCon + "' ";

            // A false result from CheckKetChuyen selects tbl_c_pshdxn and a true result selects
            // tbl_s_pshdxn. All later queries in this method read from the table chosen here,
            // through the alias ct.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                strHd = oTableName.tbl_c_pshdxn;
            else
                strHd = oTableName.tbl_s_pshdxn;

            string strThuoc = oTableName.tbl_dmthuoc;
            string strDT = oTableName.tbl_dmdoituong;
            string strKho = oTableName.tbl_dmkho;
            string strKhoCP = oTableName.tbl_dmkhocp;

            // The setting value is converted without a "0" prefix, unlike the tenhh setting below.
            // With value 1 no TMO condition is added. With any other value, rows whose kyhieu is
            // 'TMO' are excluded. The condition is written to the class field strDKToaMoHD and
            // then appended after the makh filter in all six queries.
            int phieucktmo = Convert.ToInt16(ClsThamSo.GetThamSo("nt.phieucktmo"));
            if (phieucktmo == 1)
            {

                strDKToaMoHD = "";
            }
            else
            {

                strDKToaMoHD = " AND coalesce(ct.kyhieu, '') != 'TMO' ";
            }

            // Prefixing "0" lets an empty setting parse as 0 rather than throw: "" becomes "0",
            // which is 0, and "4" becomes "04", which is 4. A non-numeric setting still throws a
            // FormatException from Convert.ToInt16.
            int lTenHH = Convert.ToInt16("0" + ClsThamSo.GetThamSo("maubhyt.tenhh"));

            string strsqlthuoc = "";           
            string strsqldachat = "";

            // Chooses the SQL expression for the displayed tenhh column from the tenhh, tenhc and
            // hamluong parts. Rows with dachat = 1 always show tenhh alone, whatever the case.
            // Cases 0 and 1 produce the same expression. Every case adds hh.dachat to
            // strsqldachat, and that text is appended to each GROUP BY so the CASE can reference
            // dachat.
            switch (lTenHH)
            {
                case 0:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhh END  ";
                    strsqldachat = " , hh.dachat ";
                    break;
                case 1:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhh END  ";
                    strsqldachat = " , hh.dachat ";
                    break;
                case 2:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ')' END  ";
                    strsqldachat = " , hh.dachat ";
                    break;
                case 3:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE COALESCE(hh.tenhh,'') || ' ' || COALESCE(hh.hamluong,'') END  ";
                    strsqldachat = " , hh.dachat ";
                    break;
                case 4:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE COALESCE(hh.tenhc,'') || ' ' || COALESCE(hh.hamluong,'') || ' (' || COALESCE(hh.tenhh,'') || ')' END  ";
                    strsqldachat = " , hh.dachat ";
                    break;
                case 5:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ' ' || COALESCE(hh.hamluong,'') || ')' END  ";
                    strsqldachat = " , hh.dachat ";
                    break;
                // From case 6 on, including default, the parts are joined with || and no COALESCE.
                // Under standard SQL rules, a NULL tenhc or hamluong therefore makes the whole
                // name NULL, while cases 2 to 5 turn each missing part into an empty string.
                case 6:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhh || ' (' || hh.tenhc || ') ' END  ";
                    strsqldachat = " , hh.dachat ";
                    break;
                case 7:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhh || ' ' || hh.hamluong || ' (' || hh.tenhc || ') ' END  ";
                    strsqldachat = " , hh.dachat ";
                    break;
                case 8:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhh || ' (' || hh.tenhc || ' ' || hh.hamluong || ') ' END  ";
                    strsqldachat = " , hh.dachat ";
                    break;
                case 9:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhc || ' (' || hh.tenhh || ') ' || hh.hamluong END  ";
                    strsqldachat = " , hh.dachat ";
                    break;
                default:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhc || ' (' || hh.tenhh || ') ' END  ";
                    strsqldachat = " , hh.dachat ";
                    break;
            }

            // Only an exact empty string takes this branch. A null pMaDV goes to the else branch,
            // where it becomes the filter ct.madv = ''.
            if (pMaDV == "")
            {
                switch (pBH)
                {
                    // Uses two UNION ALL parts, both labelled bhyt 0. The first takes non-insured
                    // lines and prices them at giabhyt when it is positive, otherwise at giaban.
                    // The second takes insured lines with giabhyt > 0 and prices them at the
                    // amount above giabhyt, floored at 0. For example, giaban 12000 with giabhyt
                    // 10000 gives 2000, while giaban 9000 with giabhyt 10000 gives 0.
                    case 0:
                        {
                            // dt is LEFT JOINed, so a line without a matching dmdoituong row has a
                            // NULL dt.bhyt. Under SQL NOT IN rules that makes the first condition
                            // NULL, and the line enters the first part only when ct.bhyt = 0. The
                            // inner DISTINCT on (mahh, giaban, giabhyt) and the outer GROUP BY
                            // collapse repeated lines, so each price pair appears once per
                            // medicine.
                            strSql = " SElECT DISTINCT " +
                                    " hd.mahh, " +
                                    strsqlthuoc + " as tenhh, hh.tenhc, hh.hamluong, hh.dvt, " +
                                    "  CASE WHEN hd.giabhyt <= 0 THEN hd.dongia ELSE hd.giabhyt END as dongia, 0 as bhyt " +
                                    " FROM " +
                                    "      (SELECT DISTINCT ct.mahh, giaban as dongia, giabhyt " +
                                    "       FROM " + strHd + " ct " +
                                    "       LEFT JOIN " + strDT + " dt ON ct.madt = dt.madt " +
                                    "       WHERE ct.noitru = 1 " +
                                    " AND ct.xoa = 0 " +
                                    "          AND mabn = '" + pMaBN + "' " +
                                    "          AND makh = '" + pMaBA + "'" + strDKToaMoHD +
                                    "          AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDK +
                                    "          AND (dt.bhyt NOT IN (1, 2, 3) OR ct.bhyt = 0 )" +
                                    "      ) as hd " +
                                    " LEFT JOIN " + strThuoc + " hh ON hd.mahh = hh.mahh " +
                                    " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.hamluong, hh.dvt, hd.dongia, hd.giabhyt " + strsqldachat + " UNION ALL " +
                                    " SElECT DISTINCT " +
                                    " hd.mahh, " +
                                    strsqlthuoc + " as tenhh, hh.tenhc, hh.hamluong, hh.dvt, " +
                                    "  CASE WHEN hd.dongia - hd.giabhyt > 0 THEN hd.dongia - hd.giabhyt ELSE 0 END as dongia, 0 as bhyt " +
                                    " FROM " +
                                    "      (SELECT DISTINCT ct.mahh, giaban as dongia, giabhyt " +
                                    "       FROM " + strHd + " ct " +
                                    "       LEFT JOIN " + strDT + " dt ON ct.madt = dt.madt " +
                                    "       WHERE ct.noitru = 1 " +
                                    " AND ct.xoa = 0 " +
                                    "          AND mabn = '" + pMaBN + "' " +
                                    "          AND makh = '" + pMaBA + "'" + strDKToaMoHD +
                                    "          AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDK +
                                    "          AND dt.bhyt IN (1, 2, 3) " +
                                    "          AND ct.bhyt = 1 " +
                                    "          AND ct.giabhyt > 0 " +
                                    "       ) as hd " +
                                    " LEFT JOIN " + strThuoc + " hh ON hd.mahh = hh.mahh " +
                                    " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.hamluong, hh.dvt, hd.dongia, hd.giabhyt " + strsqldachat;
                        }
                        break;
                    // Keeps only insured lines, meaning dt.bhyt is 1, 2 or 3 and ct.bhyt = 1, and
                    // labels them bhyt 1. The price is giabhyt when positive, otherwise giaban.
                    // Here ct.giabhyt is qualified in the inner select, while the other cases
                    // leave it unqualified.
                    case 1:
                        {
                            strSql = " SElECT DISTINCT hd.mahh, " +
                                    strsqlthuoc + " as tenhh, hh.tenhc, hh.hamluong, hh.dvt, " +
                                     "  CASE WHEN hd.giabhyt <= 0 THEN hd.dongia ELSE hd.giabhyt END as dongia, 1 as bhyt " +
                                    " FROM " +
                                    "      (SELECT DISTINCT ct.mahh, giaban as dongia, ct.giabhyt " +
                                    "       FROM " + strHd + " ct " +
                                    "       LEFT JOIN " + strDT + " dt ON ct.madt = dt.madt " +
                                    "       WHERE ct.noitru = 1 " +
                                    " AND ct.xoa = 0 " +
                                    "          AND mabn = '" + pMaBN + "' " +
                                    "          AND makh = '" + pMaBA + "'" + strDKToaMoHD +
                                    "          AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDK +
                                    "          AND dt.bhyt IN (1, 2, 3) " +
                                    "          AND ct.bhyt = 1 " +
                                    "       ) as hd " +
                                    " LEFT JOIN " + strThuoc + " hh ON hd.mahh = hh.mahh " +
                                    " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.hamluong, hh.dvt, hd.dongia, hd.giabhyt " + strsqldachat;
                        }
                        break;
                    // Applies no insurance filter. Each line keeps its plain giaban price, and
                    // bhyt comes from dt.bhyt, with 0 when the line has no matching dmdoituong
                    // row. The column therefore carries the raw value, which can be any dt.bhyt
                    // code, not just 0 or 1. hd.bhyt is added to the GROUP BY because it is
                    // selected.
                    case 2:
                        {
                            strSql = " SElECT DISTINCT " +
                                    " hd.mahh, " +
                                    strsqlthuoc + " as tenhh, hh.tenhc, hh.hamluong, hh.dvt, " +
                                    " hd.dongia , bhyt " +
                                    " FROM " +
                                    "      (SELECT DISTINCT ct.mahh, giaban as dongia, giabhyt, coalesce(dt.bhyt,0) as bhyt " +
                                    "       FROM " + strHd + " ct " +
                                    "       LEFT JOIN " + strDT + " dt ON ct.madt = dt.madt " +
                                    "       WHERE ct.noitru = 1 " +
                                    " AND ct.xoa = 0 " +
                                    "          AND mabn = '" + pMaBN + "' " +
                                    "          AND makh = '" + pMaBA + "'" + strDKToaMoHD +
                                    "          AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDK +
                                    "      ) as hd " +
                                    " LEFT JOIN " + strThuoc + " hh ON hd.mahh = hh.mahh " +
                                    " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.hamluong, hh.dvt, hd.dongia, hd.giabhyt, hd.bhyt " + strsqldachat;
                        }
                        break;
                }
            }
            else
            {
                // Same three pBH cases as above, with the extra filter ct.madv = pMaDV. The price
                // rules differ in places: the first part of case 0 uses giaban directly.
                switch (pBH)
                {
                    case 0:
                        {
                            // In this case and in case 1, the deleted-row test goes through the
                            // database function current.isnull(ct.xoa,0), while case 2 below
                            // compares ct.xoa = 0 directly. The function must exist in the
                            // database for these queries to run.
                            strSql = " SElECT DISTINCT hd.mahh," +
                                    strsqlthuoc + " as tenhh, hh.tenhc, hh.hamluong, hh.dvt, " +
                                    "  hd.dongia, 0 as bhyt " +
                                    " FROM " +
                                    "      (SELECT DISTINCT ct.mahh, giaban as dongia, giabhyt " +
                                    "        FROM " + strHd + " ct " +
                                    "           LEFT JOIN " + strDT + " dt ON ct.madt = dt.madt " +
                                    "        WHERE ct.noitru = 1 " +
                                    " AND current.isnull(ct.xoa,0) = 0 " +
                                    "          AND mabn = '" + pMaBN + "'" +
                                    "          AND makh = '" + pMaBA + "'" +
                                    "          AND ct.madv = '" + pMaDV + "'" + strDKToaMoHD +
                                    "          AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDK +
                                    "          AND (dt.bhyt NOT IN (1, 2, 3) OR ct.bhyt = 0) " +
                                    "      ) as hd " +
                                    " LEFT JOIN " + strThuoc + " hh ON hd.mahh= hh.mahh " +
                                    " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.hamluong, hh.dvt, hd.dongia, hd.giabhyt " + strsqldachat + " UNION ALL " +
                                    " SElECT DISTINCT hd.mahh," +
                                    strsqlthuoc + " as tenhh, hh.tenhc, hh.hamluong, hh.dvt, " +
                                    "  CASE WHEN hd.dongia - hd.giabhyt > 0 THEN hd.dongia - hd.giabhyt ELSE 0 END as dongia, 0 as bhyt " +
                                    " FROM " +
                                    "      (SELECT DISTINCT ct.mahh, giaban as dongia, giabhyt " +
                                    "        FROM " + strHd + " ct " +
                                    "           LEFT JOIN " + strDT + " dt ON ct.madt = dt.madt " +
                                    "        WHERE ct.noitru = 1 " +
                                    " AND current.isnull(ct.xoa,0) = 0 " +
                                    "          AND mabn = '" + pMaBN + "'" +
                                    "          AND makh = '" + pMaBA + "'" +
                                    "          AND ct.madv = '" + pMaDV + "'" + strDKToaMoHD +
                                    "          AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDK +
                                    "          AND dt.bhyt IN (1, 2, 3) AND ct.bhyt = 1 AND  ct.giabhyt > 0 " +
                                    "      ) as hd " +
                                    " LEFT JOIN " + strThuoc + " hh ON hd.mahh= hh.mahh " +
                                    " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.hamluong, hh.dvt, hd.dongia, hd.giabhyt " + strsqldachat;
                        }
                        break;
                    // Insured lines only, labelled bhyt 1 and priced at giabhyt when positive,
                    // otherwise at giaban. This is the same rule as case 1 of the empty-pMaDV
                    // branch, with the madv filter added.
                    case 1:
                        {
                            strSql = " SElECT DISTINCT " +
                                    " hd.mahh, " +
                                    strsqlthuoc + " as tenhh, hh.tenhc, hh.hamluong, hh.dvt, " +
                                    "  CASE WHEN hd.giabhyt <= 0 THEN hd.dongia ELSE hd.giabhyt END as dongia, 1 as bhyt " +
                                    " FROM " +
                                    "      (SELECT DISTINCT ct.mahh, giaban as dongia, giabhyt " +
                                    "       FROM " + strHd + " ct " +
                                    "       LEFT JOIN " + strDT + " dt ON ct.madt = dt.madt " +
                                    "       WHERE ct.noitru = 1 " +
                                    " AND current.isnull(ct.xoa,0) = 0 " +
                                    "          AND mabn = '" + pMaBN + "'" +
                                    "          AND makh = '" + pMaBA + "'" +
                                    "          AND ct.madv = '" + pMaDV + "'" + strDKToaMoHD +
                                    "          AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDK +
                                    "          AND dt.bhyt IN (1, 2, 3)" +
                                    "          AND ct.bhyt = 1" +
                                    "      ) as hd " +
                                    " LEFT JOIN " + strThuoc + " hh ON hd.mahh = hh.mahh " +
                                    " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.hamluong, hh.dvt, hd.dongia, hd.giabhyt " + strsqldachat;
                        }
                        break;

                    // All lines for the service, priced at giaban, with bhyt taken from
                    // coalesce(dt.bhyt,0). This mirrors case 2 of the empty-pMaDV branch.
                    case 2:
                        {
                            strSql = " SElECT DISTINCT " +
                                    " hd.mahh, " +
                                    strsqlthuoc + " as tenhh, hh.tenhc, hh.hamluong, hh.dvt, " +
                                    "  hd.dongia, bhyt  " +
                                    " FROM " +
                                    "      (SELECT DISTINCT ct.mahh, giaban as dongia, giabhyt, coalesce(dt.bhyt,0) as bhyt " +
                                    "       FROM " + strHd + " ct " +
                                    "       LEFT JOIN " + strDT + " dt ON ct.madt = dt.madt " +
                                    "  WHERE ct.noitru = 1 " +
                                    " AND ct.xoa = 0 " +
                                    "          AND mabn = '" + pMaBN + "' " +
                                    "          AND makh = '" + pMaBA + "'" +
                                    "          AND ct.madv = '" + pMaDV + "'" + strDKToaMoHD +
                                    "          AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDK +
                                    "      ) as hd " +
                                    " LEFT JOIN " + strThuoc + " hh ON hd.mahh = hh.mahh " +
                                    " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.hamluong, hh.dvt, hd.dongia, hd.giabhyt, hd.bhyt " + strsqldachat;
                        }
                        break;
                }
            }

            // A pBH value outside 0, 1 and 2 matches no case, so strSql stays as the empty string
            // set at the top and is passed to GetTable unchanged.
            DataTable dtbl = GetTable(strSql);
            // Date columns are added only when the query returned rows. An empty result still gets
            // tong and thanhtien below, but no date columns.
            if (dtbl.Rows.Count > 0)
            {
                // Builds a yyyyMMdd key, with month and day padded to two digits. For 2024-01-31
                // this gives "20240131" and "t20240131". Both become Double columns. This first
                // pair gets no DefaultValue.
                t_hd = pNgayNV.Year.ToString() + pNgayNV.Month.ToString().PadLeft(2, '0') + pNgayNV.Day.ToString().PadLeft(2, '0');
                dtbl.Columns.Add(t_hd, System.Type.GetType("System.Double"));
                strHd = "t" + pNgayNV.Year.ToString() + pNgayNV.Month.ToString().PadLeft(2, '0') + pNgayNV.Day.ToString().PadLeft(2, '0');
                dtbl.Columns.Add(strHd, System.Type.GetType("System.Double"));

                // Adds one more pair for each following day, pSoNgayDT - 1 times. With pNgayNV
                // 2024-01-31 and pSoNgayDT 3, the columns are 20240131, t20240131, 20240201,
                // t20240201, 20240202 and t20240202. A pSoNgayDT of 1 or less still leaves the
                // first pair. pNgayNV is advanced in place, so its start value is lost after the
                // loop.
                for (int i = 1; i < pSoNgayDT; i++)
                {
                    pNgayNV = pNgayNV.AddDays(1);
                    t_hd = pNgayNV.Year.ToString() + pNgayNV.Month.ToString().PadLeft(2, '0') + pNgayNV.Day.ToString().PadLeft(2, '0');
                    dtbl.Columns.Add(t_hd, System.Type.GetType("System.Double"));
                    // DataColumn.DefaultValue applies only to rows created later, so rows already
                    // returned by the query keep DBNull in these columns.
                    dtbl.Columns[t_hd].DefaultValue = 0;
                    strHd = "t" + pNgayNV.Year.ToString() + pNgayNV.Month.ToString().PadLeft(2, '0') + pNgayNV.Day.ToString().PadLeft(2, '0');
                    dtbl.Columns.Add(strHd, System.Type.GetType("System.Double"));
                    dtbl.Columns[strHd].DefaultValue = 0;
                }
            }
            // These two columns are added on every path, so callers can rely on them existing even
            // when no rows were found. Their 0 defaults affect only rows added later.
            dtbl.Columns.Add("tong", System.Type.GetType("System.Double"));
            dtbl.Columns["tong"].DefaultValue = 0;
            dtbl.Columns.Add("thanhtien", System.Type.GetType("System.Double"));
            dtbl.Columns["thanhtien"].DefaultValue = 0;
            // Commits the table so every loaded row reports the Unchanged state before it is
            // returned.
            dtbl.AcceptChanges();

            return dtbl;

        }

        /// <summary>
        /// A variant limited to 'TMO' lines. Each line must also join through dmkho, on mahh and
        /// khochan, to a dmkhocp row with khoaduoc = 1. Every case prices lines at plain giaban.
        /// There is no GROUP BY, so distinct rows come only from the inner DISTINCT on (mahh,
        /// giaban). The day and total columns are added exactly as in GetThuocCongKhai_20230214.
        /// </summary>
        private DataTable GetThuocCongKhaiTMO(DateTime pNgayNV, string pMaBN, string pMaBA, string pMaDV, int pBH, int pToaCon, string pMaCon, int pSoNgayDT)
        {
            string strDK = "";
            string strSql = "";
            string strHd;
            DateTime dNgayNV = pNgayNV;
            // The text arguments are escaped the same way as in GetThuocCongKhai_20230214, by
            // doubling single quotes. A null argument is spliced in as an empty string.
            pMaBN = pMaBN == null ? null : pMaBN.Replace("'", "''");
            pMaBA = pMaBA == null ? null : pMaBA.Replace("'", "''");
            pMaDV = pMaDV == null ? null : pMaDV.Replace("'", "''");
            pMaCon = pMaCon == null ? null : pMaCon.Replace("'", "''");
            if (pToaCon == 1)
                strDK = " AND coalesce(macon, '') = '" + pMaCon + "' ";

            // The same CheckKetChuyen test picks the detail table. strHd is later reused as the
            // name of the "t" day columns.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                strHd = oTableName.tbl_c_pshdxn;
            else
                strHd = oTableName.tbl_s_pshdxn;

            string strThuoc = oTableName.tbl_dmthuoc;
            string strDT = oTableName.tbl_dmdoituong;
            string strKho = oTableName.tbl_dmkho;
            string strKhoCP = oTableName.tbl_dmkhocp;

            
            // Same tenhh setting and name expressions as in GetThuocCongKhai_20230214, including
            // the missing-part behaviour of cases 6 on. No dachat text is needed here, because
            // these queries have no GROUP BY.
            int lTenHH = Convert.ToInt16("0" + ClsThamSo.GetThamSo("maubhyt.tenhh"));

            string strsqlthuoc = "";

            switch (lTenHH)
            {
                case 0:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhh END  ";
                    break;
                case 1:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhh END  ";
                    break;
                case 2:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ')' END  ";
                    break;
                case 3:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE COALESCE(hh.tenhh,'') || ' ' || COALESCE(hh.hamluong,'') END  ";
                    break;
                case 4:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE COALESCE(hh.tenhc,'') || ' ' || COALESCE(hh.hamluong,'') || ' (' || COALESCE(hh.tenhh,'') || ')' END  ";
                    break;
                case 5:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ' ' || COALESCE(hh.hamluong,'') || ')' END  ";
                    break;
                case 6:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhh || ' (' || hh.tenhc || ') ' END  ";
                    break;
                case 7:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhh || ' ' || hh.hamluong || ' (' || hh.tenhc || ') ' END  ";
                    break;
                case 8:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhh || ' (' || hh.tenhc || ' ' || hh.hamluong || ') ' END  ";
                    break;
                case 9:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhc || ' (' || hh.tenhh || ') ' || hh.hamluong END  ";
                    break;
                default:
                    strsqlthuoc = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhc || ' (' || hh.tenhh || ') ' END  ";
                    break;
            }


            // Only an exact empty string takes this branch. A null pMaDV goes to the else branch
            // and becomes ct.madv = ''.
            if (pMaDV == "")
            {
                switch (pBH)
                {
                    // Non-insured 'TMO' lines, labelled bhyt 0. Unlike case 0 of
                    // GetThuocCongKhai_20230214, there is no ct.bhyt = 0 alternative, and the
                    // stock category must also have loai = 1.
                    case 0:
                        {
                            // kh and cp are LEFT JOINed, but the WHERE clause requires cp.khoaduoc
                            // = 1. A line with no matching stock or category row has NULL there,
                            // so it is dropped, which makes these joins act as inner joins.
                            strSql = " SElECT hd.mahh, " +
                                    strsqlthuoc + " as tenhh, hh.tenhc, hh.hamluong, hh.dvt, " +
                                    " hd.dongia, 0 as bhyt " +
                                    " FROM " +
                                    "      (SELECT DISTINCT ct.mahh, giaban as dongia " +
                                    "       FROM " + strHd + " ct " +
                                    "       LEFT JOIN " + strDT + " dt ON ct.madt = dt.madt " +
                                    "       LEFT JOIN " + strKho + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                                    "       LEFT JOIN " + strKhoCP + " cp ON kh.makho = cp.khocp " +
                                    "       WHERE ct.noitru = 1 " +
                                    " AND ct.xoa = 0 " +
                                    "          AND mabn = '" + pMaBN + "' " +
                                    "          AND makh = '" + pMaBA + "'" +
                                    "          AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDK +
                                    "          AND dt.bhyt NOT IN (1, 2, 3) " +
                                    "          AND cp.khoaduoc = 1 and cp.loai = 1" +
                                    "          AND coalesce(ct.kyhieu,'')='TMO'" +
                                    "       ) as hd " +
                                    " LEFT JOIN " + strThuoc + " hh ON hd.mahh = hh.mahh ";
                        }
                        break;
                    // Insured 'TMO' lines, where dt.bhyt is 1, 2 or 3 and ct.bhyt = 1, labelled
                    // bhyt 1 but priced at giaban rather than giabhyt. This case also requires
                    // cp.loai = 1.
                    case 1:
                        {
                            strSql = " SElECT hd.mahh, " +
                                    strsqlthuoc + " as tenhh, hh.tenhc, hh.hamluong, hh.dvt, " +
                                    "  hd.dongia, 1 as bhyt " +
                                    " FROM " +
                                    "      (SELECT DISTINCT ct.mahh, giaban as dongia " +
                                    "       FROM " + strHd + " ct " +
                                    "       LEFT JOIN " + strDT + " dt ON ct.madt = dt.madt " +
                                    "       LEFT JOIN " + strKho + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                                    "       LEFT JOIN " + strKhoCP + " cp ON kh.makho = cp.khocp " +
                                    "       WHERE ct.noitru = 1 " +
                                    " AND ct.xoa = 0 " +
                                    "          AND mabn = '" + pMaBN + "' " +
                                    "          AND makh = '" + pMaBA + "'" +
                                    "          AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDK +
                                    "          AND dt.bhyt IN (1, 2, 3) " +
                                    "          AND ct.bhyt = 1 " +
                                    "          AND cp.khoaduoc = 1 " +
                                    "          AND cp.loai = 1 " +
                                    "          AND coalesce(ct.kyhieu,'')='TMO'" +
                                    "       ) as hd " +
                                    " LEFT JOIN " + strThuoc + " hh ON hd.mahh = hh.mahh ";
                        }
                        break;
                    // Takes all 'TMO' lines from khoaduoc stock with no insurance filter and no dt
                    // join. Every row is labelled bhyt 0, unlike case 2 of
                    // GetThuocCongKhai_20230214, which carries dt.bhyt.
                    case 2:
                        {
                            strSql = " SElECT hd.mahh, " +
                                    strsqlthuoc + " as tenhh, hh.tenhc, hh.hamluong, hh.dvt, " +
                                    "  hd.dongia, 0 as bhyt " +
                                    " FROM " +
                                    "      (SELECT DISTINCT ct.mahh, giaban as dongia " +
                                    "       FROM " + strHd + " ct " +
                                    "       LEFT JOIN " + strKho + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                                    "       LEFT JOIN " + strKhoCP + " cp ON kh.makho = cp.khocp " +
                                    "       WHERE ct.noitru = 1 " +
                                    " AND ct.xoa = 0 " +
                                    "          AND mabn = '" + pMaBN + "' " +
                                    "          AND makh = '" + pMaBA + "'" +
                                    "          AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDK +
                                    "          AND cp.khoaduoc = 1 " +
                                    "          AND coalesce(ct.kyhieu,'')='TMO'" +
                                    "       ) as hd " +
                                    " LEFT JOIN " + strThuoc + " hh ON hd.mahh = hh.mahh ";
                        }
                        break;
                }
            }
            else
            {
                // Same three cases, with the extra filter ct.madv = pMaDV. None of these three
                // cases filters on cp.loai. Cases 0 and 1 test xoa through
                // current.isnull(ct.xoa,0), and case 2 compares ct.xoa = 0 directly.
                switch (pBH)
                {
                    case 0:
                        {
                            strSql = " SElECT hd.mahh, " +
                                    strsqlthuoc + " as tenhh, hh.tenhc, hh.hamluong, hh.dvt, " +
                                    "  hd.dongia, 0 as bhyt " +
                                    " FROM " +
                                    "      (SELECT DISTINCT ct.mahh, giaban as dongia " +
                                    "       FROM " + strHd + " ct " +
                                    "       LEFT JOIN " + strDT + " dt ON ct.madt = dt.madt " +
                                    "       LEFT JOIN " + strKho + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                                    "       LEFT JOIN " + strKhoCP + " cp ON kh.makho = cp.khocp " +
                                    "       WHERE ct.noitru = 1 " +
                                    " AND current.isnull(ct.xoa,0) = 0 " +
                                    "          AND mabn = '" + pMaBN + "'" +
                                    "          AND makh = '" + pMaBA + "'" +
                                    "          AND ct.madv = '" + pMaDV + "'" +
                                    "          AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDK +
                                    "          AND dt.bhyt NOT IN (1, 2, 3) " +
                                    "          AND cp.khoaduoc = 1 " +
                                    "          AND coalesce(ct.kyhieu,'')='TMO'" +
                                    "       ) as hd " +
                                    " LEFT JOIN " + strThuoc + " hh ON hd.mahh= hh.mahh ";
                        }
                        break;
                    // Insured 'TMO' lines for the service, labelled bhyt 1 and priced at giaban,
                    // requiring khoaduoc = 1 but not loai = 1.
                    case 1:
                        {
                            strSql = " SElECT hd.mahh, " +
                                    strsqlthuoc + " as tenhh, hh.tenhc, hh.hamluong, hh.dvt, " +
                                    "  hd.dongia, 1 as bhyt " +
                                    " FROM " +
                                    "      (SELECT DISTINCT ct.mahh, giaban as dongia " +
                                    "       FROM " + strHd + " ct " +
                                    "       LEFT JOIN " + strDT + " dt ON ct.madt = dt.madt " +
                                    "       LEFT JOIN " + strKho + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                                    "       LEFT JOIN " + strKhoCP + " cp ON kh.makho = cp.khocp " +
                                    "       WHERE ct.noitru = 1 " +
                                    " AND current.isnull(ct.xoa,0) = 0 " +
                                    "          AND mabn = '" + pMaBN + "'" +
                                    "          AND makh = '" + pMaBA + "'" +
                                    "          AND ct.madv = '" + pMaDV + "'" +
                                    "          AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDK +
                                    "          AND dt.bhyt IN (1, 2, 3)" +
                                    "          AND ct.bhyt = 1 and cp.khoaduoc = 1" +
                                    "          AND coalesce(ct.kyhieu,'')='TMO'" +
                                    "       ) as hd " +
                                    " LEFT JOIN " + strThuoc + " hh ON hd.mahh = hh.mahh ";
                        }
                        break;
                    // Every 'TMO' line for the service from khoaduoc stock, labelled bhyt 0 with
                    // no insurance filter and no dt join.
                    case 2:
                        {
                            strSql = " SElECT hd.mahh, " +
                                 strsqlthuoc + " as tenhh, hh.tenhc, hh.hamluong, hh.dvt, " +
                                    "  hd.dongia, 0 as bhyt " +
                                    " FROM " +
                                    "      (SELECT DISTINCT ct.mahh, giaban as dongia " +
                                    "       FROM " + strHd + " ct " +
                                    "       LEFT JOIN " + strKho + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                                    "       LEFT JOIN " + strKhoCP + " cp ON kh.makho = cp.khocp " +
                                    "  WHERE ct.noitru = 1 " +
                                    " AND ct.xoa = 0 " +
                                    "          AND mabn = '" + pMaBN + "'" +
                                    "          AND makh = '" + pMaBA + "'" +
                                    "          AND ct.madv = '" + pMaDV + "'" +
                                    "          AND coalesce(toacon, 0) = " + pToaCon.ToString() + strDK +
                                    "          AND cp.khoaduoc = 1 " +
                                    "          AND coalesce(ct.kyhieu,'')='TMO'" +
                                    "       ) as hd " +
                                    " LEFT JOIN " + strThuoc + " hh ON hd.mahh = hh.mahh ";
                        }
                        break;
                }
            }

            // A pBH value outside 0, 1 and 2 leaves strSql empty, and that empty string is what
            // reaches GetTable.
            DataTable dtbl = GetTable(strSql);
            if (dtbl.Rows.Count > 0)
            {

                        // t_hd is declared inside this block, so the loop below, which is in the
                        // same block, can reuse it. The first yyyyMMdd pair, for example
                        // "20240131" and "t20240131", gets no DefaultValue.
                        string t_hd = pNgayNV.Year.ToString() + pNgayNV.Month.ToString().PadLeft(2, '0') + pNgayNV.Day.ToString().PadLeft(2, '0');
                        dtbl.Columns.Add(t_hd, System.Type.GetType("System.Double"));
                        strHd = "t" + pNgayNV.Year.ToString() + pNgayNV.Month.ToString().PadLeft(2, '0') + pNgayNV.Day.ToString().PadLeft(2, '0');
                        dtbl.Columns.Add(strHd, System.Type.GetType("System.Double"));

                // Adds a pair for each of the next pSoNgayDT - 1 days, moving pNgayNV forward one
                // day at a time. Their 0 default applies only to rows created later, so rows
                // already loaded keep DBNull.
                for (int i = 1; i < pSoNgayDT; i++)
                {
                    pNgayNV = pNgayNV.AddDays(1);
                    t_hd = pNgayNV.Year.ToString() + pNgayNV.Month.ToString().PadLeft(2, '0') + pNgayNV.Day.ToString().PadLeft(2, '0');
                    dtbl.Columns.Add(t_hd, System.Type.GetType("System.Double"));
                    dtbl.Columns[t_hd].DefaultValue = 0;
                    strHd = "t" + pNgayNV.Year.ToString() + pNgayNV.Month.ToString().PadLeft(2, '0') + pNgayNV.Day.ToString().PadLeft(2, '0');
                    dtbl.Columns.Add(strHd, System.Type.GetType("System.Double"));
                    dtbl.Columns[strHd].DefaultValue = 0;
                }
            }
            // Added whether or not any rows were found. AcceptChanges then marks the loaded rows
            // Unchanged before the table is returned.
            dtbl.Columns.Add("tong", System.Type.GetType("System.Double"));
            dtbl.Columns["tong"].DefaultValue = 0;
            dtbl.Columns.Add("thanhtien", System.Type.GetType("System.Double"));
            dtbl.Columns["thanhtien"].DefaultValue = 0;
            dtbl.AcceptChanges();

            return dtbl;

        }
        #endregion

        
    }
}
