/*
 * Reads two billing and pharmacy reports from PostgreSQL and returns each as a DataTable built by
 * GetTable. GetDsMienGiamTaiVienPhi lists inpatient debt rows that carry an exemption amount for
 * the working month. It picks the current (c) or settled (s) table set from the result of
 * CheckKetChuyen. GetNXT_TuTruc builds a stock report for one cabinet or unit. It joins that
 * period's opening and closing balances with the period's receipts and issues, grouped by item,
 * price and the handung value. getTenHH maps a configured naming mode to SQL fragments that
 * display an item's name.
 */
using Npgsql;
using System;
using System.Data;
using System.Linq;
using LibraryApp;
using System.Windows.Forms;
using NpgsqlTypes;
using System.Data.SqlClient;

namespace DataAccess.Adapter
{
    public partial class QLSuDungThuocAdapter : PgFunctions
    {
        /// <summary>
        /// Filters on strThang and strNam from the shared instance state, so the month they hold
        /// decides the period. An empty pMaDV returns every unit; otherwise only that unit is
        /// returned. Only rows with miengiam above zero and xoa = 0 are kept, and miengiam is
        /// returned as thanhtien.
        /// </summary>
        public DataTable GetDsMienGiamTaiVienPhi(string pMaDV)
        {
            var zSQlComm = "";
            var zSQLWhere = "";
            var tbl_congno = "";
            var tbl_dangky = "";
            var tbl_bn = "";

            // When CheckKetChuyen(strThangLV) returns false, the debt, registration and inpatient
            // tables come from the c-prefixed names, otherwise from the s-prefixed ones. The
            // patient and unit catalogs are the same in both cases.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                tbl_congno = oTableName.tbl_c_congno;
                tbl_dangky = oTableName.tbl_c_psdangky;
                tbl_bn = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                tbl_congno = oTableName.tbl_s_congno;
                tbl_dangky = oTableName.tbl_s_psdangky;
                tbl_bn = oTableName.tbl_s_bnnoitru;
            }
            var tbl_bnm = oTableName.tbl_dmbenhnhan;
            var tbl_dv = oTableName.tbl_dmdonvi;
            // The empty string adds no condition, so every unit is included. Any other value
            // appends an equality test on the inpatient record's unit code.
            if (pMaDV == "")
                zSQLWhere = "";
            else
                zSQLWhere = " and nt.madv = '" + EscapeSqlText(pMaDV) + "' ";

            // The WHERE test nt.namvien = 1 drops any debt row with no matching inpatient record,
            // even though nt is left-joined. Age is cast to text, and dvttuoi 1 shows as 'T', 2 as
            // 'Tháng', and any other value, null included, as 'Ngày'.
            zSQlComm = @" select nt.madv, dv.tendv, cn.mabn, cn.maba, bn.holot ||' '||bn.ten as hoten, dk.tuoi ||'' as tuoi,
        CASE WHEN dk.dvttuoi = 1 THEN 'T' WHEN dk.dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END as dvtuoi ,
        bn.diachi, dk.mathe, cn.miengiam as thanhtien 
        from " + tbl_congno + @" cn 
        left outer join " + tbl_dangky + @" dk on cn.mabn = dk.mabn and cn.maba = dk.maba 
        left outer join " + tbl_bnm + @" bn on cn.mabn = bn.mabn 
        left outer join " + tbl_bn + @" nt on nt.mabn = cn.mabn and nt.maba = cn.maba 
        left outer join " + tbl_dv + @" dv on nt.madv = dv.madv 
        where cn.thangkt = '" + EscapeSqlText(strThang) + @"'
        and cn.namkt = '" + EscapeSqlText(strNam) + @"'
        and nt.namvien = 1 " + zSQLWhere + @"
       and cn.xoa = 0
        and cn.miengiam > 0 ";

            return GetTable(zSQlComm);
        }

        /// <summary>
        /// Returns one row per item, price (giavat) and handung in the chosen cabinet's balance for
        /// month pThangKT and year pNamKT. It adds opening and closing quantities and values,
        /// receipts and issues split by movement type, and total issues. Rows are ordered by item
        /// code.
        /// </summary>
        public DataTable GetNXT_TuTruc(string pMaDV, string pThangKT, string pNamKT)
        {
            // Prefixing "0" lets an empty or missing setting parse as 0. For example, "" becomes
            // "0" and gives 0, and "3" becomes "03" and gives 3.
            int intThamSothuasl = int.Parse("0" + ClsThamSo.GetThamSo("duoc.tenthuoc"));
            // Item1 is the SQL name expression for the chosen mode, taken from getTenHH.
            string tenhh = getTenHH(intThamSothuasl).Item1.ToString();

            var zSQLComm = "";
            zSQLComm += " SELECT tk.mahh, CASE  WHEN COALESCE(hh.dachat,0) = 1 THEN hh.tenhh ELSE hh.tenhh END AS tenhh, ";
            zSQLComm += " hh.dvt, hd.handung, tk.giavat,  ";
            zSQLComm += " hh.manhom, nh.tennhom, hh.kho, khoql.diengiai AS tenkho, hh.khoql, hh.maloai, ";
            zSQLComm += " sum(tk.tondausl) as tondausl,  ";
            zSQLComm += " sum(tk.tondautt) as tondautt,  ";
            zSQLComm += " sum(tk.toncuoisl) as toncuoisl,  ";
            zSQLComm += " sum(tk.toncuoitt) as toncuoitt,   ";
            zSQLComm += " sum(hd.nhapkhosl) as nhapkhosl,  ";
            zSQLComm += " sum(hd.nhapkhott) as nhapkhott,  ";
            zSQLComm += " sum(hd.nhapktsl) as nhapktsl,  ";
            zSQLComm += " sum(hd.nhapkttt) as nhapkttt,  ";
            zSQLComm += " sum(hd.xkho) as xkho,  ";
            zSQLComm += " sum(hd.xkhott) as xkhott,  ";
            zSQLComm += " sum(hd.xkcb) as xkcb,  ";
            zSQLComm += " sum(hd.xkcbtt) as xkcbtt,  ";
            zSQLComm += " CASE WHEN sum(COALESCE(hd.xkho,0) + COALESCE(hd.xkcb,0)) > 0 THEN sum(COALESCE(hd.xkho,0) + COALESCE(hd.xkcb,0)) ElSE null END AS tongxuatsl, ";
            zSQLComm += " CASE WHEN sum(COALESCE(hd.xkhott,0) + COALESCE(hd.xkcbtt,0)) > 0 THEN sum(COALESCE(hd.xkhott,0) + COALESCE(hd.xkcbtt,0)) ELSE null END AS tongxuattt ";
            zSQLComm += " FROM ";
            // Subquery hd adds up movements per item, price and handung. Type 'xtt' with nhanct =
            // 1 goes to nhapkho, 'ttt' to nhapkt, 'ntt' to xkho, and 'xbb' to xkcb. Each has a
            // quantity (soluong) and a value (thanhtien) column. Types that do not match give null
            // rather than 0.
            zSQLComm += " (SELECT ps.mahh, ps.giavat, COALESCE(ps.handung,'') as handung, ";
            zSQLComm += " sum(case WHEN ps.loaixn = 'xtt' AND COALESCE(ps.nhanct, 0) = 1 THEN ps.soluong  ELSE null end) AS nhapkhosl, ";
            zSQLComm += " sum(case WHEN ps.loaixn = 'xtt' AND COALESCE(ps.nhanct, 0) = 1 THEN ps.thanhtien ELSE null end) AS nhapkhott, ";
            zSQLComm += " sum(case WHEN ps.loaixn = 'ttt' THEN ps.soluong ELSE null end) AS nhapktsl, ";
            zSQLComm += " sum(case WHEN ps.loaixn = 'ttt' THEN ps.thanhtien ELSE null end) AS nhapkttt, ";
            zSQLComm += " sum(case WHEN ps.loaixn = 'ntt' THEN ps.soluong ELSE null end) AS xkho, ";
            zSQLComm += " sum(case WHEN ps.loaixn = 'ntt' THEN ps.thanhtien ELSE null end) AS xkhott, ";
            zSQLComm += " sum(case WHEN ps.loaixn = 'xbb' THEN ps.soluong ELSE null end) AS xkcb, ";
            zSQLComm += " sum(case WHEN ps.loaixn = 'xbb' THEN ps.thanhtien ELSE null end) AS xkcbtt ";
            zSQLComm += " FROM current.pshdxn ps ";
            // A movement counts if the code matches either the cabinet column (tutruc) or the unit
            // column (makh). Deleted rows (xoa other than 0) are skipped.
            zSQLComm += " WHERE(ps.tutruc = '" + EscapeSqlText(pMaDV) + "' OR ps.makh = '" + EscapeSqlText(pMaDV) + "') AND COALESCE(ps.xoa, 0) = 0 ";
            zSQLComm += "        AND ps.thangkt = '" + EscapeSqlText(pThangKT) + "' AND ps.namkt = '" + EscapeSqlText(pNamKT) + "' ";
            zSQLComm += " GROUP BY  ps.mahh, ps.giavat, COALESCE(ps.handung,'')) AS hd ";
            zSQLComm += " RIGHT JOIN ";
            // Subquery tk reads the period balance and keeps only groups where tondau + nhap +
            // xuat is above zero. Sums that are zero or less are turned into null. Values are
            // price × quantity rounded to 0 decimals; for example, 3 units at 1250.4 gives 3751.
            zSQLComm += "     (SELECT mahh, giavat, handung,  ";
            zSQLComm += "          CASE WHEN sum(tondau) > 0 THEN sum(tondau) ELSE null END AS tondausl, ";
            zSQLComm += "          CASE WHEN round(sum(tondau * giavat), 0) > 0 THEN round(sum(tondau * giavat), 0) ELSE null END AS tondautt, ";
            zSQLComm += "          CASE WHEN sum(toncuoi) > 0 THEN sum(toncuoi) ELSE null END AS toncuoisl, ";
            zSQLComm += "          CASE WHEN round(sum(toncuoi * giavat), 0) > 0 THEN round(sum(toncuoi * giavat), 0) ELSE null END AS toncuoitt ";
            zSQLComm += "     FROM current.pstonkho ";
            zSQLComm += "     WHERE madv = '" + EscapeSqlText(pMaDV) + "' AND thangkt = '" + EscapeSqlText(pThangKT) + "' ";
            zSQLComm += "             AND namkt = '" + EscapeSqlText(pNamKT) + "' AND COALESCE(xoa, 0) = 0 ";
            zSQLComm += "     GROUP BY  mahh, giavat, handung";
            zSQLComm += "     HAVING sum(tondau) + sum(nhap) + sum(xuat) > 0 ";
            // The RIGHT JOIN keeps every balance row, so movements with no balance row are left
            // out. COALESCE lets a null code, price or handung match '' or 0 on the other side.
            zSQLComm += "     ) tk  ON COALESCE(hd.mahh,'') = COALESCE(tk.mahh,'') AND COALESCE(hd.giavat,0) = COALESCE(tk.giavat,0) AND COALESCE(hd.handung,'') = COALESCE(tk.handung,'') ";
            zSQLComm += " LEFT JOIN current.dmthuoc hh ON tk.mahh = hh.mahh ";
            zSQLComm += " LEFT JOIN current.dmloaikhoql khoql ON hh.kho = khoql.kho ";
            zSQLComm += " LEFT JOIN current.dmnhomsp nh ON hh.manhom = nh.manhom ";
            // The outer GROUP BY adds the joined rows again per item, price, handung and catalog
            // attributes. Catalog data comes from left joins, so an item missing from dmthuoc
            // still appears, with null names.
            zSQLComm += " GROUP BY tk.mahh, hh.dachat, hh.tenhh, hh.dvt, hd.handung, tk.giavat, ";
            zSQLComm += "     hh.manhom, nh.tennhom, hh.kho, khoql.diengiai, hh.khoql, hh.maloai ";
            zSQLComm += " ORDER BY  tk.mahh ";

            DataTable dt = new DataTable();
            dt = GetTable(zSQLComm);

            return dt;
        }

        /// <summary>
        /// Item1 is a CASE expression that uses hh.tenhh for rows with dachat = 1 and a
        /// mode-specific combination otherwise. Item2 is the column list, with a trailing comma,
        /// that those combinations read.
        /// </summary>
        private Tuple<string, string> getTenHH(int ptenhh)
        {
            Tuple<string, string> rs;
            var tenHH = "";
            var tenHC = "";
            try
            {
                // Modes 0 and 1 give the same fragments. Modes 2 to 9 join tenhh, tenhc and
                // hamluong in different orders and with different brackets.
                switch (ptenhh)
                {
                    case 0:
                    case 1:
                        tenHH = " CASE WHEN COALESCE(hh.dachat,0) = 1 THEN hh.tenhh ELSE hh.tenhh END ";
                        tenHC = " hh.dachat,";
                        break;
                    case 2:
                        tenHH = " CASE WHEN COALESCE(hh.dachat,0) = 1 THEN hh.tenhh ELSE hh.tenhc || ' (' || hh.tenhh || ') ' END  ";
                        tenHC = " hh.dachat, hh.tenhc, ";
                        break;
                    case 3:
                        tenHH = " CASE WHEN COALESCE(hh.dachat,0) = 1 THEN hh.tenhh ELSE hh.tenhh || ' ' || hh.hamluong END  ";
                        tenHC = " hh.dachat, hh.hamluong,";
                        break;
                    case 4:
                        tenHH = " CASE WHEN COALESCE(hh.dachat,0) = 1 THEN hh.tenhh ELSE hh.tenhc || ' ' || hh.hamluong || ' (' || hh.tenhh || ') ' END  ";
                        tenHC = " hh.dachat, hh.tenhc, hh.hamluong, ";
                        break;
                    case 5:
                        tenHH = " CASE WHEN COALESCE(hh.dachat,0) = 1 THEN hh.tenhh ELSE hh.tenhc || ' (' || hh.tenhh || ' ' || hh.hamluong || ') ' END  ";
                        tenHC = " hh.dachat, hh.tenhc, hh.hamluong, ";
                        break;
                    case 6:
                        tenHH = " CASE WHEN COALESCE(hh.dachat,0) = 1 THEN hh.tenhh ELSE hh.tenhh || ' (' || hh.tenhc || ') ' END  ";
                        tenHC = " hh.dachat, hh.tenhc, hh.hamluong, ";
                        break;
                    case 7:
                        tenHH = " CASE WHEN COALESCE(hh.dachat,0) = 1 THEN hh.tenhh ELSE hh.tenhh || ' ' || hh.hamluong || ' (' || hh.tenhc || ') ' END  ";
                        tenHC = " hh.dachat, hh.tenhc, hh.hamluong, ";
                        break;
                    case 8:
                        tenHH = " CASE WHEN COALESCE(hh.dachat,0) = 1 THEN hh.tenhh ELSE hh.tenhh || ' (' || hh.tenhc || ' ' || hh.hamluong || ') ' END  ";
                        tenHC = " hh.dachat, hh.tenhc, hh.hamluong, ";
                        break;
                    case 9:
                        tenHH = " CASE WHEN COALESCE(hh.dachat,0) = 1 THEN hh.tenhh ELSE hh.tenhc || ' (' || hh.tenhc || ') ' || hh.hamluong END  ";
                        tenHC = " hh.dachat, hh.tenhc, hh.hamluong, ";
                        break;
                    // Any mode outside 0–9, negatives included, uses mode 2's name expression but
                    // also lists hamluong in the columns.
                    default:
                        tenHH = " CASE WHEN COALESCE(hh.dachat,0) = 1 THEN hh.tenhh ELSE hh.tenhc || ' (' || hh.tenhh || ') ' END  ";
                        tenHC = " hh.dachat, hh.tenhc, hh.hamluong, ";
                        break;
                }

                rs = Tuple.Create(tenHH, tenHC);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return rs;
        }

    }
}
