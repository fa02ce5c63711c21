/*
 * Builds PostgreSQL report queries for one month and one department, runs each through the
 * inherited GetTable and returns the resulting DataTable. The constructor turns the month and year
 * into yyyyMM integers, iThanght for the report month and iThang03 for a configurable look-back,
 * and escapes the department code once. The query methods then read these fields instead of taking
 * a period of their own. Most methods first pass the "M/yyyy" string to CheckKetChuyen and take
 * either the tbl_c_* or the tbl_s_* table names from clsTableName, while a few name current.*
 * tables directly. Some results are reworked in C# afterwards: return amounts are netted out, a
 * default classification is filled in, or staff names are merged in from a second query.
 */
using System;
using System.Data;
using LibraryApp;

namespace DataAccess.Adapter
{
    /// <summary>
    /// Inherits bsConn and the GetTable overloads from PgFunctions. The period and department live
    /// in private fields that only the constructor sets, so an instance reports on one month and
    /// one department; another period needs a new instance.
    /// </summary>
    public class BaoCaoNoiTruAdapter : PgFunctions
    {
        /// <summary>
        /// Supplies every table name spliced into the SQL, including the tbl_c_/tbl_s_ pairs that
        /// the methods choose between at run time.
        /// </summary>
        private clsTableName oTableName = new clsTableName();
        /// <summary>
        /// Only its CheckKetChuyen answer for strThangLV is used: false selects the tbl_c_* names,
        /// true selects the tbl_s_* names. Each method asks again when it runs rather than caching
        /// the answer.
        /// </summary>
        private CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();

        /// <summary>
        /// The trimmed month and year joined with a slash, e.g. " 03" and "2024" give "03/2024";
        /// its only use is as the argument of CheckKetChuyen.
        /// </summary>
        private string strThangLV = "";
        /// <summary>
        /// The month text exactly as passed, untrimmed. It is quoted into comparisons with thangkt
        /// columns and, in the ChiDinhCLS overloads, concatenated after strNam to form a yyyyMM
        /// literal, which has the intended value only when the month has two digits.
        /// </summary>
        private string strThang = "";
        /// <summary>
        /// The year text as passed; it is quoted into namkt comparisons and placed before strThang
        /// wherever a yyyyMM literal is built inside the SQL.
        /// </summary>
        private string strNam = "";
        /// <summary>
        /// The department code with single quotes doubled by SqlText, so it can sit between quotes
        /// in SQL. The TaiNan, TongHopChiPhi, ChiDinhCLS, SoPTTT and EkipPT queries filter madv or
        /// madvc by it.
        /// </summary>
        private string strMaKhoa = "";
        private string strTenMay = "";
        private string strTaiKhoan = "";
        //bien noi tru
        private int iThang03 = 0;
        /// <summary>
        /// The report month as the integer yyyyMM with a zero-padded month, e.g. March 2024 is
        /// 202403. SQL compares it with (nam||thang)::numeric expressions built from stored
        /// columns.
        /// </summary>
        private int iThanght = 0;
        private int iThanglui = 0;
        /// <summary>
        /// Scratch date: first set to the first day of the report month, then moved back by the
        /// look-back days so that iThang03 can be read from it.
        /// </summary>
        private DateTime dtam;

        private int iTinhToaMo = 0;
        private string strDKToaMoHD = "";
        private string strDKToaMoCT = "";

        /// <summary>
        /// Derives all period fields once. pThang and pNam must parse as Int16 and form a valid
        /// date, otherwise Convert or the DateTime constructor throws before any query can run.
        /// Only pMaKhoa is escaped here.
        /// </summary>
        public BaoCaoNoiTruAdapter(string pThang, string pNam, string pMaKhoa,
                                  string pTaiKhoan, string pTenMay)
        {
            // Points the inherited bsConn at the connection held by LibraryApp.ClsConnection.
            bsConn = LibraryApp.ClsConnection.conn;
            strThang = pThang;
            strNam = pNam;
            strThangLV = pThang.Trim() + "/" + pNam.Trim();
            strTenMay = pTenMay;
            // Escaped once here, so the queries that quote strMaKhoa need no further escaping; a
            // code ab'c is stored as ab''c.
            strMaKhoa = SqlText(pMaKhoa);
            strTaiKhoan = pTaiKhoan;
            // Built from the parsed numbers, so month text " 3" and "03" both give the first of
            // March.
            dtam = new DateTime(Convert.ToInt16(strNam), Convert.ToInt16(strThang), 1);
            // Year text followed by the month padded to two digits, then parsed: 2024 and 3 give
            // "202403", so the result is 202403 and never 20243.
            iThanght = Convert.ToInt32(dtam.Year.ToString().Trim() + dtam.Month.ToString().PadLeft(2, '0').Trim());

            // Look-back day count from the nt.songaylui setting. The "0" prefix leaves the value
            // of a number unchanged, e.g. "90" becomes "090" and parses as 90. Int16 limits the
            // count to 32767 days.
            int ilui = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("nt.songaylui"));
            // Counts back from the first of the report month: with 90 days, 2024-03-01 becomes
            // 2023-12-02, so iThang03 becomes 202312. With 0 days iThang03 equals iThanght.
            dtam = dtam.AddDays(-ilui);
            iThang03 = Convert.ToInt32(dtam.Year.ToString().Trim() + dtam.Month.ToString().PadLeft(2, '0').Trim());

            
            if (iTinhToaMo == 1)
            {
                strDKToaMoHD = "";
                strDKToaMoCT = "";
            }
            else
            {
                strDKToaMoHD = " AND COALESCE(kyhieu,'') != 'TMO' ";
                strDKToaMoCT = " AND COALESCE(kyhieu,'') != 'TMO' ";
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays one SQL string literal once it is wrapped
        /// in quotes, e.g. ab'c becomes ab''c. A null input returns null, and a null concatenated
        /// into a C# string adds nothing to it.
        /// </summary>
        private static string SqlText(string pValue)
        {
            return pValue == null ? null : pValue.Replace("'", "''");
        }

        /// <summary>
        /// Returns the yyyyMM text pSoThang months before the report month: from March 2024 with 7
        /// it is "202308". AddMonths carries the year back, and padding the month keeps the text
        /// comparable as a number with other yyyyMM values.
        /// </summary>
        private string GetNamThangTruoc(int pSoThang)
        {
            DateTime d = new DateTime(Convert.ToInt32(strNam), Convert.ToInt32(strThang), 1).AddMonths(-pSoThang);
            return d.Year.ToString() + d.Month.ToString().PadLeft(2, '0');
        }

        #region GetBenhNhanDangDieuTri
        /// <summary>
        /// Lists one row per bnnoitru record whose stay covers the report month. Each row has the
        /// name, age text, 0/1 flags per dtuong.bhyt value and per age band, the birth year split
        /// by sex, and province data. A non-empty pMaDV limits the rows to that department and to
        /// record months after iThang03.
        /// </summary>
        public DataTable GetBenhNhanDangDieuTri(string pMaDV)
        {
            string strSQL = "";

            string strNT;
            string strDK;
            string strBN;
            string strDT;
            string strDV;

            // A null pMaDV stays null after escaping. Since null != "" is true, it takes the
            // department branch, where the concatenation renders the filter as madv = ''.
            pMaDV = SqlText(pMaDV);

            // tinh theo loại dmxa
            string strtinhuyen = "";
            // The dmdiaphuong setting picks the commune lookup spliced in as alias ti. A value of
            // 1 reads one table and exposes its id as maxa; any other value joins dmxa to dmhuyen
            // and dmtinh. Both shapes provide maxa, matinh and tentinh, which are the columns the
            // outer query reads.
            int iDMDiaPhuong = Convert.ToInt16("0"+LibraryApp.ClsThamSo.GetThamSo("dmdiaphuong"));
            if (iDMDiaPhuong == 1)
            {
                strtinhuyen = " SELECT id as maxa, maxa as maxa_cu, tenxa, mahuyen, tenhuyen, matinh, tentinh FROM current.dmxa4750 ";
            }

            else
            {
                strtinhuyen = "";
                strtinhuyen += " SELECT x.maxa, x.tenxa, h.mahuyen, h.tenhuyen, h.matinh, t.tentinh ";
                strtinhuyen += " FROM current.dmxa x";
                strtinhuyen += "    LEFT JOIN current.dmhuyen h ON x.mahuyen = h.mahuyen ";
                strtinhuyen += "    LEFT JOIN current.dmtinh t ON h.matinh = t.matinh";
            }

            // Table set for this month: tbl_c_* when CheckKetChuyen returns false, tbl_s_* when it
            // returns true. The same choice opens most methods below.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                strNT = oTableName.tbl_c_bnnoitru;
                strDK = oTableName.tbl_c_psdangky;
            }
            else
            {
                strNT = oTableName.tbl_s_bnnoitru;
                strDK = oTableName.tbl_s_psdangky;
            }

            strBN = oTableName.tbl_dmbenhnhan;
            strDT = oTableName.tbl_dmdoituong;
            strDV = oTableName.tbl_dmdonvi;

            if (pMaDV != "")
            {
                // The age text goes into nam when gioitinh is 1 and into nu when it is 0, so a row
                // fills at most one of them. nullif(CASE…,0) turns each 0/1 flag into NULL or 1.
                // The age bands apply to dvttuoi 1: under 6, 6–14, 15–59, 60–89, and 90 and over;
                // any other dvttuoi counts in tuoi0. The record month must lie in (iThang03,
                // iThanght], and the record needs ravien 0 or a ravien month after iThanght. With
                // 202403, a record closed in 202404 stays in the list.
                strSQL = " SELECT nt.mabn, nt.makb, nt.maba, bn.holot, bn.ten, bn.holot ||' '|| bn.ten as hoten, bn.diachi, bn.ngaysinh, bn.gioitinh, nt.ngayvv, nt.ngayrv, " +
                         " nt.maicd, nt.kqcdoan, " +
                         " CASE WHEN bn.gioitinh = 1 THEN " +
                         "           CAST (dk.tuoi as varchar) ||' ' || CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                         "                                                  WHEN dk.dvttuoi = 2 THEN 'Th' " +
                         "                                                  WHEN dk.dvttuoi = 3 THEN 'Ng' " +
                         "         ELSE '' END " +
                         " END as nam, " +
                         " CASE WHEN bn.gioitinh = 0 THEN " +
                         "           CAST (dk.tuoi as varchar) ||' ' || CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                         "                                                  WHEN dk.dvttuoi = 2 THEN 'Th' " +
                         "                                                  WHEN dk.dvttuoi = 3 THEN 'Ng' " +
                         "         ELSE '' END " +
                         " END as nu, " +
                         " nullif(CASE WHEN dtuong.bhyt = 0 THEN 1 ELSE 0 END, 0) as thuphi, " +
                         " nullif(CASE WHEN dtuong.bhyt = 1 THEN 1 ELSE 0 END, 0) as bhyt, " +
                         " nullif(CASE WHEN dtuong.bhyt = 2 THEN 1 ELSE 0 END, 0) as treem, " +
                         " nullif(CASE WHEN dtuong.bhyt = 3 THEN 1 ELSE 0 END, 0) as mienphi, " +
                         " nullif(CASE WHEN (dk.tuoi < 6 and dk.dvttuoi = 1) or dk.dvttuoi != 1  THEN 1 ELSE 0 END, 0) as tuoi0, " +
                         " nullif(CASE WHEN (dk.tuoi >= 6 and dk.tuoi < 15 and dk.dvttuoi = 1) THEN 1 ELSE 0 END, 0) as tuoi6, " +
                         " nullif(CASE WHEN (dk.tuoi >= 15 and dk.tuoi < 60 and dk.dvttuoi = 1) THEN 1 ELSE 0 END, 0) as tuoi16, " +
                         " nullif(CASE WHEN (dk.tuoi >= 60 and dk.tuoi < 90 and dk.dvttuoi = 1) THEN 1 ELSE 0 END, 0) as tuoi60, " +
                         " nullif(CASE WHEN (dk.tuoi >= 90 and dk.dvttuoi = 1) THEN 1 ELSE 0 END, 0) as tuoi90, " +
                         " CASE WHEN bn.gioitinh = 1 THEN date_part('year',bn.ngaysinh)::text ELSE '' END as nsnam, " +
                         " CASE WHEN bn.gioitinh = 0 THEN date_part('year',bn.ngaysinh)::text ELSE '' END as nsnu, " +
                         " bn.maxa, ti.matinh, ti.tentinh, ti.matinh as matinh2 " +
                         " FROM " + strNT + " nt " +
                         " LEFT JOIN " + strBN + " bn on nt.mabn = bn.mabn " +
                         " LEFT JOIN " + strDK + " dk on nt.makb = dk.makb and nt.mabn = dk.mabn " +
                         " LEFT JOIN " + strDT + " dtuong on nt.madt = dtuong.madt " +
                         " LEFT JOIN (" + strtinhuyen + ") ti ON bn.maxa = ti.maxa " +
                         " WHERE ((nt.namkt||nt.thangkt)::numeric) > " + iThang03.ToString() +
                         "       AND ((nt.namkt||nt.thangkt)::numeric) <= " + iThanght.ToString() +
                         " AND  (nt.ravien = 0 OR (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) > " + iThanght.ToString() + "))" +
                         "       AND nt.namvien = 1 " +
                         "       AND nt.madv = '" + pMaDV + "' " +
                         "       AND COALESCE(dk.tiepnhan,'') = '' ";
            }
            else
            {
                // Without a department the lower month bound is dropped, so any record dated up to
                // iThanght that is open, or closed after that month, is listed. matinh2 here is
                // cut from bn.maxa itself instead of being copied from the lookup.
                strSQL = " SELECT nt.mabn, nt.makb, nt.maba, bn.holot, bn.ten, bn.holot ||' '|| bn.ten as hoten, bn.diachi, bn.ngaysinh, bn.gioitinh, nt.ngayvv, nt.ngayrv, " +
                         " nt.maicd, nt.kqcdoan, " +
                         " CASE WHEN bn.gioitinh = 1 THEN " +
                         "           CAST (dk.tuoi as varchar) ||' ' || CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                         "                                                  WHEN dk.dvttuoi = 2 THEN 'Th' " +
                         "                                                  WHEN dk.dvttuoi = 3 THEN 'Ng' " +
                         "         ELSE '' END " +
                         " END as nam, " +
                         " CASE WHEN bn.gioitinh = 0 THEN " +
                         "           CAST (dk.tuoi as varchar) ||' ' || CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                         "                                                  WHEN dk.dvttuoi = 2 THEN 'Th' " +
                         "                                                  WHEN dk.dvttuoi = 3 THEN 'Ng' " +
                         "         ELSE '' END " +
                         " END as nu, " +
                         " nullif(CASE WHEN dtuong.bhyt = 0 THEN 1 ELSE 0 END, 0) as thuphi, " +
                         " nullif(CASE WHEN dtuong.bhyt = 1 THEN 1 ELSE 0 END, 0) as bhyt, " +
                         " nullif(CASE WHEN dtuong.bhyt = 2 THEN 1 ELSE 0 END, 0) as treem, " +
                         " nullif(CASE WHEN dtuong.bhyt = 3 THEN 1 ELSE 0 END, 0) as mienphi, " +
                         " nullif(CASE WHEN (dk.tuoi < 6 and dk.dvttuoi = 1) or dk.dvttuoi != 1  THEN 1 ELSE 0 END, 0) as tuoi0, " +
                         " nullif(CASE WHEN (dk.tuoi >= 6 and dk.tuoi < 15 and dk.dvttuoi = 1) THEN 1 ELSE 0 END, 0) as tuoi6, " +
                         " nullif(CASE WHEN (dk.tuoi >= 15 and dk.tuoi < 60 and dk.dvttuoi = 1) THEN 1 ELSE 0 END, 0) as tuoi16, " +
                         " nullif(CASE WHEN (dk.tuoi >= 60 and dk.tuoi < 90 and dk.dvttuoi = 1) THEN 1 ELSE 0 END, 0) as tuoi60, " +
                         " nullif(CASE WHEN (dk.tuoi >= 90 and dk.dvttuoi = 1) THEN 1 ELSE 0 END, 0) as tuoi90, " +
                         " CASE WHEN bn.gioitinh = 1 THEN date_part('year',bn.ngaysinh)::text ELSE '' END as nsnam, " +
                         " CASE WHEN bn.gioitinh = 0 THEN date_part('year',bn.ngaysinh)::text ELSE '' END as nsnu, " +
                         " bn.maxa, ti.matinh, ti.tentinh, substr(trim(bn.maxa),0,3) as matinh2 " +
                         " FROM " + strNT + " nt " +
                         " LEFT JOIN " + strBN + " bn on nt.mabn = bn.mabn " +
                         " LEFT JOIN " + strDK + " dk on nt.makb = dk.makb and nt.mabn = dk.mabn " +
                         " LEFT JOIN " + strDT + " dtuong on nt.madt = dtuong.madt " +
                         " LEFT JOIN " + strDV + " dv on nt.madv = dv.madv " +
                         " LEFT JOIN (" + strtinhuyen + ") ti ON bn.maxa = ti.maxa " +
                         " WHERE ((nt.namkt||nt.thangkt)::numeric) <= " + iThanght.ToString() +
                         " AND  (nt.ravien = 0 OR (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) > " + iThanght.ToString() + "))" +
                         "       AND nt.namvien = 1 " +
                         "       AND COALESCE(dk.tiepnhan,'') = '' ";
            }

            DataTable oTable = base.GetTable("", strSQL);
            return oTable;
        }
        #endregion

        /// <summary>
        /// Returns every madt row ordered by code, with madt, tendt and an extra boolean column
        /// chon that is false in each row.
        /// </summary>
        public DataTable GetDMDoiTuong()
        {
            string strSQL;
            string strDT;

            strDT = oTableName.tbl_dmdoituong;
            strSQL = "SELECT madt, tendt, cast(0 as boolean) as chon " +
                     "   FROM " + strDT + "   ORDER BY madt ";

            DataTable oTable = base.GetTable(strSQL);
            return oTable;
        }

    #region BaoCao CLS BH
    /// <summary>
    /// Sums soluong and thanhtien from chidinhcls for the report month, grouped by item, madt and
    /// unit price. Only lines with noitru 1, xoa 0 and dongia above 0 are kept. When pDieuKien is
    /// not empty it follows "ls.madt IN" verbatim, so it must be a parenthesised list such as
    /// ('01','02'). An empty pMaDV also groups by department; otherwise only that department is
    /// summed.
    /// </summary>
    public DataTable GetBaoCaoTKCLS(string pDieuKien, string pMaDV)
    {
      string strSQL = "";
      string strLS;

      pMaDV = SqlText(pMaDV);

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
        strLS = oTableName.tbl_c_chidinhcls;
      else
        strLS = oTableName.tbl_s_chidinhcls;

      string strDM = oTableName.tbl_dmcls;
      string strKho = oTableName.tbl_dmkhocls;
      string strDT = oTableName.tbl_dmdoituong;
      string strDV = oTableName.tbl_dmdonvi;

      if (pMaDV == "")
      {
        if (pDieuKien == "")
        {
          // dongia is grouped rather than summed, so an item billed at two prices yields two rows,
          // each with its own soluong and thanhtien totals. Rows are ordered by department, madt,
          // kho and item code.
          strSQL = " SELECT ls.madv, dv.tendv, ls.macls, dm.tencls, dm.dvt, dm.kho, kls.diengiai as tenkho, ls.madt, dt.tendt, " +
                   "        sum(ls.soluong) as soluong, ls.dongia, sum(ls.thanhtien) as thanhtien " +
                   " FROM " + strLS + " as ls " +
                   " LEFT OUTER JOIN " + strDM + " as dm ON ls.macls = dm.macls " +
                   " LEFT OUTER JOIN " + strKho + " as kls ON dm.kho = kls.kho " +
                   " LEFT OUTER JOIN " + strDT + " as dt ON ls.madt = dt.madt " +
                   " LEFT OUTER JOIN " + strDV + " as dv ON ls.madv = dv.madv " +
                   " WHERE COALESCE(ls.noitru,0) = 1 " +
                   "       AND COALESCE(ls.xoa,0) = 0 " +
                   "       AND ls.thangkt = '" + strThang + "' " +
                   "       AND ls.namkt = '" + strNam + "' " +
                   "       AND ls.dongia > 0.0 " +
                   " GROUP BY ls.madv, dv.tendv,ls.macls, dm.tencls, dm.dvt, dm.kho, kls.diengiai, " +
                   "       ls.madt, dt.tendt, ls.dongia " +
                   " ORDER BY ls.madv, ls.madt, dm.kho, ls.macls ";
        }
        else
        {
          // Adds the madt IN list to the all-department query. The empty case needs a branch of
          // its own because pDieuKien is pasted directly after IN.
          strSQL = " SELECT ls.madv, dv.tendv, ls.macls, dm.tencls, dm.dvt, dm.kho, kls.diengiai as tenkho, ls.madt, dt.tendt, " +
                   "        sum(ls.soluong) as soluong, ls.dongia, sum(ls.thanhtien) as thanhtien " +
                   " FROM " + strLS + " as ls " +
                   " LEFT OUTER JOIN " + strDM + " as dm ON ls.macls = dm.macls " +
                   " LEFT OUTER JOIN " + strKho + " as kls ON dm.kho = kls.kho " +
                   " LEFT OUTER JOIN " + strDT + " as dt ON ls.madt = dt.madt " +
                   " LEFT OUTER JOIN " + strDV + " as dv ON ls.madv = dv.madv " +
                   " WHERE COALESCE(ls.noitru,0) = 1 " +
                   "       AND ls.xoa = 0 " +
                   "       AND ls.thangkt = '" + strThang + "' " +
                   "       AND ls.namkt = '" + strNam + "' " +
                   "       AND ls.dongia > 0.0 " +
                   "       AND ls.madt IN " + pDieuKien +
                   " GROUP BY ls.madv, dv.tendv, ls.macls, dm.tencls, dm.dvt, dm.kho, kls.diengiai, " +
                   "       ls.madt, dt.tendt, ls.dongia " +
                   " ORDER BY ls.madv, ls.madt, dm.kho, ls.macls ";
        }
      }
      else
      {
        if (pDieuKien == "")
        {
          // Single-department form: madv moves from the grouping into the WHERE, so the madv and
          // tendv columns are dropped and ordering starts at madt.
          strSQL = " SELECT ls.macls, dm.tencls, dm.dvt, dm.kho, kls.diengiai as tenkho, ls.madt, dt.tendt, " +
                   "        sum(ls.soluong) as soluong, ls.dongia, sum(ls.thanhtien) as thanhtien " +
                   " FROM " + strLS + " as ls " +
                   " LEFT OUTER JOIN " + strDM + " as dm ON ls.macls = dm.macls " +
                   " LEFT OUTER JOIN " + strKho + " as kls ON dm.kho = kls.kho " +
                   " LEFT OUTER JOIN " + strDT + " as dt ON ls.madt = dt.madt " +
                   " WHERE ls.noitru  = 1 " +
                   "       AND ls.xoa = 0 " +
                   "       AND ls.thangkt = '" + strThang + "' " +
                   "       AND ls.namkt = '" + strNam + "' " +
                   "       AND ls.madv = '" + pMaDV + "' " +
                   "       AND ls.dongia > 0.0 " +
                   " GROUP BY ls.macls, dm.tencls, dm.dvt, dm.kho, kls.diengiai, " +
                   "       ls.madt, dt.tendt, ls.dongia " +
                   " ORDER BY ls.madt, dm.kho, ls.macls ";
        }
        else
        {
          strSQL = " SELECT ls.macls, dm.tencls, dm.dvt, dm.kho, kls.diengiai as tenkho, ls.madt, dt.tendt, " +
                   "        sum(ls.soluong) as soluong, ls.dongia, sum(ls.thanhtien) as thanhtien " +
                   " FROM " + strLS + " as ls " +
                   " LEFT OUTER JOIN " + strDM + " as dm ON ls.macls = dm.macls " +
                   " LEFT OUTER JOIN " + strKho + " as kls ON dm.kho = kls.kho " +
                   " LEFT OUTER JOIN " + strDT + " as dt ON ls.madt = dt.madt " +
                   " WHERE ls.noitru = 1 " +
                   "       AND  ls.xoa = 0 " +
                   "       AND ls.thangkt = '" + strThang + "' " +
                   "       AND ls.namkt = '" + strNam + "' " +
                   "       AND ls.madv = '" + pMaDV + "' " +
                   "       AND ls.dongia > 0.0 " +
                   "       AND ls.madt IN " + pDieuKien +
                   " GROUP BY ls.macls, dm.tencls, dm.dvt, dm.kho, kls.diengiai, " +
                   "       ls.madt, dt.tendt, ls.dongia " +
                   " ORDER BY ls.madt, dm.kho, ls.macls ";
        }
      }

      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    }

    //truong hop dieu kien dac biet
    public DataTable GetBaoCaoTKCLS(string pDieuKien, int pTuNgay, int pDenNgay, string pMaDV)
    {
      // This overload adds an inclusive day window on ngaykcb. Each date is rendered as yyyyMMdd
      // and compared as a number, so 20240301 to 20240331 covers March 2024, while thangkt and
      // namkt must still match the report month.
      string strSQL;
      string strLS;
      string strBN;

      pMaDV = SqlText(pMaDV);

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strLS = oTableName.tbl_c_chidinhcls;
        strBN = oTableName.tbl_c_bnnoitru;
      }
      else
      {
        strLS = oTableName.tbl_s_chidinhcls;
        strBN = oTableName.tbl_s_bnnoitru;
      }

      string strDM = oTableName.tbl_dmcls;
      string strKho = oTableName.tbl_dmkhocls;
      string strDT = oTableName.tbl_dmdoituong;
      string strDV = oTableName.tbl_dmdonvi;
      
      // The four branches follow the first overload: an empty pMaDV groups across departments, and
      // an empty pDieuKien skips the madt filter.
      if (pMaDV == "")
      {
        if (pDieuKien == "")
        {
          strSQL = " SELECT ls.madv, dv.tendv, ls.macls, dm.tencls, dm.dvt, dm.kho, kls.diengiai as tenkho, ls.madt, dt.tendt, " +
                   "        sum(ls.soluong) as soluong, ls.dongia, sum(ls.thanhtien) as thanhtien " +
                   " FROM " + strLS + " ls " +
                   " LEFT OUTER JOIN " + strDM + " dm ON ls.macls = dm.macls " +
                   " LEFT OUTER JOIN " + strKho + " kls ON dm.kho = kls.kho " +
                   " LEFT OUTER JOIN " + strDT + " dt ON ls.madt = dt.madt " +
                   " LEFT OUTER JOIN " + strDV + " as dv ON ls.madv = dv.madv " +
                   " WHERE ls.noitru = 1 " +
                   "       AND ls.xoa = 0 " +
                   "       AND ls.thangkt = '" + strThang + "' " +
                   "       AND ls.namkt = '" + strNam + "' " +
                   "       AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
                   "      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
                   "      AND ls.dongia > 0.0 " +
                   " GROUP BY ls.madv, dv.tendv, ls.macls, dm.tencls, dm.dvt, dm.kho, kls.diengiai, " +
                   "       ls.madt, dt.tendt, ls.dongia " +
                   " ORDER BY ls.madv, ls.madt, dm.kho, ls.macls ";
        }
        else
        {
          strSQL = " SELECT ls.madv, dv.tendv, ls.macls, dm.tencls, dm.dvt, dm.kho, kls.diengiai as tenkho, ls.madt, dt.tendt, " +
                   "        sum(ls.soluong) as soluong, ls.dongia, sum(ls.thanhtien) as thanhtien " +
                   " FROM " + strLS + " as ls " +
                   " LEFT OUTER JOIN " + strDM + " as dm ON ls.macls = dm.macls " +
                   " LEFT OUTER JOIN " + strKho + " as kls ON dm.kho = kls.kho " +
                   " LEFT OUTER JOIN " + strDT + " as dt ON ls.madt = dt.madt " +
                   " LEFT OUTER JOIN " + strDV + " as dv ON ls.madv = dv.madv " +
                   " WHERE ls.noitru = 1 " +
                   "       AND ls.xoa = 0 " +
                   "       AND ls.thangkt = '" + strThang + "' " +
                   "       AND ls.namkt = '" + strNam + "' " +
                   "       AND ls.madt IN " + pDieuKien +
                   "      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
                   "      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
                   "       AND ls.dongia > 0.0 " +
                   " GROUP BY ls.madv, dv.tendv, ls.macls, dm.tencls, dm.dvt, dm.kho, kls.diengiai,  " +
                   "       ls.madt, dt.tendt, ls.dongia " +
                   " ORDER BY ls.madv, ls.madt, dm.kho, ls.macls ";
        }
      }
      else
      {
        if (pDieuKien == "")
        {
          strSQL = " SELECT ls.macls, dm.tencls, dm.dvt, dm.kho, kls.diengiai as tenkho, ls.madt, dt.tendt, " +
                   "        sum(ls.soluong) as soluong, ls.dongia, sum(ls.thanhtien) as thanhtien " +
                   " FROM " + strLS + " ls " +
                   " LEFT OUTER JOIN " + strDM + " dm ON ls.macls = dm.macls " +
                   " LEFT OUTER JOIN " + strKho + " kls ON dm.kho = kls.kho " +
                   " LEFT OUTER JOIN " + strDT + " dt ON ls.madt = dt.madt " +
                   " LEFT OUTER JOIN " + strBN + " nt ON nt.maba = ls.maba and nt.mabn=ls.mabn " +
                   " WHERE ls.noitru = 1 " +
                   "       AND ls.xoa = 0 " +
                   "       AND ls.thangkt = '" + strThang + "' " +
                   "       AND ls.namkt = '" + strNam + "' " +
                   "       AND ls.madv = '" + pMaDV + "' " +
                   "       AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
                   "      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
                   "       AND ls.dongia > 0.0 " +
                   " GROUP BY ls.macls, dm.tencls, dm.dvt, dm.kho, kls.diengiai, " +
                   "       ls.madt, dt.tendt, ls.dongia " +
                   " ORDER BY ls.madt, dm.kho, ls.macls ";
        }
        else
        {
          strSQL = " SELECT ls.macls, dm.tencls, dm.dvt, dm.kho, kls.diengiai as tenkho, ls.madt, dt.tendt, " +
                   "        sum(ls.soluong) as soluong, ls.dongia, sum(ls.thanhtien) as thanhtien " +
                   " FROM " + strLS + " as ls " +
                   " LEFT OUTER JOIN " + strDM + " as dm ON ls.macls = dm.macls " +
                   " LEFT OUTER JOIN " + strKho + " as kls ON dm.kho = kls.kho " +
                   " LEFT OUTER JOIN " + strDT + " as dt ON ls.madt = dt.madt " +
                   " WHERE ls.noitru = 1 " +
                   "       AND  ls.xoa = 0 " +
                   "       AND ls.thangkt = '" + strThang + "' " +
                   "       AND ls.namkt = '" + strNam + "' " +
                   "       AND ls.madv = '" + pMaDV + "' " +
                   "       AND ls.madt IN " + pDieuKien +
                   "      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
                   "      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
                   "       AND ls.dongia > 0.0 " +
                   " GROUP BY ls.macls, dm.tencls, dm.dvt, dm.kho, kls.diengiai, " +
                   "       ls.madt, dt.tendt, ls.dongia " +
                   " ORDER BY ls.madt, dm.kho, ls.macls ";
        }
      }
      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    }
    #endregion

    #region BaoCao BaoHiem - PhauThuatBienDoi - BK-PT
    /// <summary>
    /// Lists phauthuat rows with name, age text by sex, item name, kho, type name and the amount of
    /// the matching chidinhcls line. Period and department are not filtered here; only the joined
    /// bnnoitru record's ravien 0 and namvien 1 are tested.
    /// </summary>
    public DataTable GetBaoCaoPhauThuatBK()
    {
      string strSQL;
      string strBN;
      string strNT;
      string strDK;
      string strLS;
      string strPT;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strDK = oTableName.tbl_c_psdangky;
        strLS = oTableName.tbl_c_chidinhcls;
        strPT = oTableName.tbl_c_phauthuat;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strDK = oTableName.tbl_s_psdangky;
        strLS = oTableName.tbl_s_chidinhcls;
        strPT = oTableName.tbl_s_phauthuat;
      }

      strBN = oTableName.tbl_dmbenhnhan;
      string strDMCLS = oTableName.tbl_dmcls;
      string strLoaiPT = oTableName.tbl_dmloaipt;

      // Testing nt columns in the WHERE drops phauthuat rows that have no matching bnnoitru
      // record, so the LEFT JOIN to nt acts as an inner join. The ls join matches on four keys and
      // yields one row per matching line.
      strSQL = " SELECT pt.mabn, pt.makb, pt.maba, bn.holot ||' '|| bn.ten as hoten, bn.diachi, " +
               " CASE WHEN bn.gioitinh = 1 THEN " +
               "           CAST (dk.tuoi as varchar) ||' ' || CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
               "                                                  WHEN dk.dvttuoi = 2 THEN 'Th' " +
               "                                                  WHEN dk.dvttuoi = 3 THEN 'Ng' " +
               "         ELSE '' END " +
               " END as nam, " +
               " CASE WHEN bn.gioitinh = 0 THEN " +
               "           CAST (dk.tuoi as varchar) ||' ' || CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
               "                                                  WHEN dk.dvttuoi = 2 THEN 'Th' " +
               "                                                  WHEN dk.dvttuoi = 3 THEN 'Ng' " +
               "         ELSE '' END " +
               " END as nu, " +
               " pt.macls, cls.tencls, cls.kho, pt.ngaygiobd, pt.maloai, lpt.tenloai, ls.thanhtien " +
               " FROM " + strPT + " pt " +
               " LEFT JOIN " + strNT + " nt on pt.maba = nt.maba and pt.mabn = nt.mabn and pt.makb = nt.makb " +
               " LEFT JOIN " + strBN + " bn on nt.mabn = bn.mabn " +
               " LEFT JOIN " + strDK + " dk on nt.makb = dk.makb and nt.mabn = dk.mabn " +
               " LEFT JOIN " + strLS + " ls on pt.macls = ls.macls and pt.maba = ls.maba and pt.makb = ls.makb and pt.mabn = ls.mabn " +
               " LEFT JOIN " + strDMCLS + " cls on pt.macls = cls.macls " +
               " LEFT JOIN " + strLoaiPT + " lpt on pt.maloai = lpt.maloai " +
               " WHERE nt.ravien = 0 " +
               "       AND nt.namvien = 1 ";

      DataTable oTable = base.GetTable("", strSQL);
      return oTable;
    }

    /// <summary>
    /// Same listing, kept to phauthuat rows whose ngaygiobd day, as yyyyMMdd, lies between pTuNgay
    /// and pDenNgay inclusive. DISTINCT folds rows that come out identical after the joins.
    /// </summary>
    public DataTable GetBaoCaoPhauThuatBK(int pTuNgay, int pDenNgay)
    {
      string strSQL;
      string strBN;
      string strNT;
      string strDK;
      string strLS;
      string strPT;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strDK = oTableName.tbl_c_psdangky;
        strLS = oTableName.tbl_c_chidinhcls;
        strPT = oTableName.tbl_c_phauthuat;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strDK = oTableName.tbl_s_psdangky;
        strLS = oTableName.tbl_s_chidinhcls;
        strPT = oTableName.tbl_s_phauthuat;
      }

      strBN = oTableName.tbl_dmbenhnhan;
      string strDMCLS = oTableName.tbl_dmcls;
      string strLoaiPT = oTableName.tbl_dmloaipt;

      strSQL = " SELECT distinct pt.mabn, pt.makb, pt.maba, bn.holot ||' '|| bn.ten as hoten, bn.diachi, " +
               " CASE WHEN bn.gioitinh = 1 THEN " +
               "           CAST (dk.tuoi as varchar) ||' ' || CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
               "                                                  WHEN dk.dvttuoi = 2 THEN 'Th' " +
               "                                                  WHEN dk.dvttuoi = 3 THEN 'Ng' " +
               "         ELSE '' END " +
               " END as nam, " +
               " CASE WHEN bn.gioitinh = 0 THEN " +
               "           CAST (dk.tuoi as varchar) ||' ' || CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
               "                                                  WHEN dk.dvttuoi = 2 THEN 'Th' " +
               "                                                  WHEN dk.dvttuoi = 3 THEN 'Ng' " +
               "         ELSE '' END " +
               " END as nu, " +
               " pt.macls, cls.tencls, cls.kho, pt.ngaygiobd, pt.maloai, lpt.tenloai, ls.thanhtien " +
               " FROM " + strPT + " pt " +
               " LEFT JOIN " + strNT + " nt on pt.maba = nt.maba and pt.mabn = nt.mabn and pt.makb = nt.makb " +
               " LEFT JOIN " + strBN + " bn on nt.mabn = bn.mabn " +
               " LEFT JOIN " + strDK + " dk on nt.makb = dk.makb " +
               " LEFT JOIN " + strLS + " ls on pt.macls = ls.macls and pt.maba = ls.maba and pt.makb = ls.makb and pt.mabn = ls.mabn " +
               " LEFT JOIN " + strDMCLS + " cls on pt.macls = cls.macls " +
               " LEFT JOIN " + strLoaiPT + " lpt on pt.maloai = lpt.maloai " +
               " WHERE  nt.ravien = 0 " +
               "       AND nt.namvien = 1 " +
               "       AND cast(to_char(pt.ngaygiobd, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
               "       AND cast(to_char(pt.ngaygiobd, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay);

      DataTable oTable = base.GetTable("", strSQL);
      return oTable;
    }
    #endregion

    #region BaoCao BaoHiem - PhauThuatBienDoi - BK-PT LPT
    /// <summary>
    /// Counts phauthuat rows and sums joined line amounts per maloai, for bnnoitru records with
    /// ravien 0 and namvien 1. Rows whose maloai is NULL or empty are dropped before grouping.
    /// </summary>
    public DataTable GetBaoCaoPhauThuatLPT()
    {
      string strSQL;
      string strNT;
      string strLS;
      string strPT;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strLS = oTableName.tbl_c_chidinhcls;
        strPT = oTableName.tbl_c_phauthuat;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strLS = oTableName.tbl_s_chidinhcls;
        strPT = oTableName.tbl_s_phauthuat;
      }
      string strLoaiPT = oTableName.tbl_dmloaipt;

      // The nt and lpt joins compare trimmed codes, so values padded with spaces still match.
      // count(pt.maloai) counts joined rows, so a phauthuat row that matches two chidinhcls lines
      // is counted twice and both amounts enter the sum.
      strSQL = " SELECT pt.maloai, lpt.tenloai, count(pt.maloai) as soca, sum(ls.thanhtien) as thanhtien " +
               " FROM " + strPT + " pt " +
               " LEFT JOIN " + strNT + " nt on trim(pt.maba) = trim(nt.maba) and trim(pt.mabn) = trim(nt.mabn) and trim(pt.makb) = trim(nt.makb) " +
               " LEFT JOIN " + strLS + " ls on trim(pt.macls) = trim(ls.macls) and pt.maba = ls.maba and pt.makb = ls.makb and pt.mabn = ls.mabn " +
               " LEFT JOIN " + strLoaiPT + " lpt on trim(pt.maloai) = trim(lpt.maloai) " +
               " WHERE nt.ravien = 0 " +
               "       AND  nt.namvien = 1 " +
               " AND COALESCE(pt.maloai,'') != '' " +
               " GROUP BY pt.maloai, lpt.tenloai";

      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    }

    /// <summary>
    /// Date form: keeps phauthuat rows whose ngaygiobd day lies between pTuNgay and pDenNgay, e.g.
    /// 20240301 to 20240315 inclusive, before grouping by maloai.
    /// </summary>
    public DataTable GetBaoCaoPhauThuatLPT(int pTuNgay, int pDenNgay)
    {

      string strSQL;
      string strNT;
      string strLS;
      string strPT;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strLS = oTableName.tbl_c_chidinhcls;
        strPT = oTableName.tbl_c_phauthuat;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strLS = oTableName.tbl_s_chidinhcls;
        strPT = oTableName.tbl_s_phauthuat;
      }
      string strLoaiPT = oTableName.tbl_dmloaipt;

      strSQL = " SELECT pt.maloai, lpt.tenloai, count(pt.maloai) as soca, sum(ls.thanhtien) as thanhtien " +
               " FROM " + strPT + " pt" +
               " LEFT JOIN " + strNT + " nt on trim(pt.maba) = trim(nt.maba) and trim(pt.mabn) = trim(nt.mabn) and trim(pt.makb) = trim(nt.makb) " +
               " LEFT JOIN " + strLS + " ls on trim(pt.macls) = trim(ls.macls) and pt.maba = ls.maba and pt.makb = ls.makb and pt.mabn = ls.mabn " +
               " LEFT JOIN " + strLoaiPT + " lpt on trim(pt.maloai) = trim(lpt.maloai) " +
               " WHERE  nt.ravien = 0 " +
               "       AND  nt.namvien = 1 " +
               "       AND COALESCE(pt.maloai,'') != '' " +
               "       AND cast(to_char(pt.ngaygiobd, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
               "       AND cast(to_char(pt.ngaygiobd, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
               " GROUP BY pt.maloai, lpt.tenloai";

      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    }
    #endregion

    #region BaoCao BaoHiem - PhauThuatBienDoi - BK-BS
    /// <summary>
    /// Counts phauthuat rows and sums amounts per manv1, with the name taken from dmnhanvien.
    /// Grouping by holot and ten as well keeps one row per code as long as that code has a single
    /// name.
    /// </summary>
    public DataTable GetBaoCaoPhauThuatBS()
    {
      string strSQL;
      string strNT;
      string strLS;
      string strPT;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strLS = oTableName.tbl_c_chidinhcls;
        strPT = oTableName.tbl_c_phauthuat;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strLS = oTableName.tbl_s_chidinhcls;
        strPT = oTableName.tbl_s_phauthuat;
      }
      string strDM = oTableName.tbl_dmnhanvien;

      // The nv join compares trimmed codes. A manv1 with no dmnhanvien entry still forms its own
      // group, and its hoten is NULL because concatenating NULLs in PostgreSQL yields NULL.
      strSQL = " SELECT pt.manv1 as manv, nv.holot ||' '||nv.ten as hoten, count(pt.manv1) as soca, sum(ls.thanhtien) as thanhtien " +
               " FROM " + strPT + " pt" +
               " LEFT JOIN " + strNT + " nt on trim(pt.maba) = trim(nt.maba) and trim(pt.mabn) = trim(nt.mabn) and trim(pt.makb) = trim(nt.makb) " +
               " LEFT JOIN " + strLS + " ls on trim(pt.macls) = trim(ls.macls) and pt.maba = ls.maba and pt.makb = ls.makb and pt.mabn = ls.mabn " +
               " LEFT JOIN " + strDM + " nv on trim(pt.manv1) = trim(nv.manv) " +
               " WHERE nt.ravien = 0 " +
               "       AND  nt.namvien = 1 " +
               " GROUP BY pt.manv1, nv.holot, nv.ten";

      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    }

    /// <summary>
    /// Date form of the per-manv1 count: the record tests call current.isnull, and the day window
    /// is applied to ngaygiobd.
    /// </summary>
    public DataTable GetBaoCaoPhauThuatBS(int pTuNgay, int pDenNgay)
    {
      string strSQL;
      string strNT;
      string strLS;
      string strPT;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strLS = oTableName.tbl_c_chidinhcls;
        strPT = oTableName.tbl_c_phauthuat;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strLS = oTableName.tbl_s_chidinhcls;
        strPT = oTableName.tbl_s_phauthuat;
      }
      string strDM = oTableName.tbl_dmnhanvien;

      strSQL = " SELECT pt.manv1 as manv, nv.holot ||' '||nv.ten as hoten, count(pt.manv1) as soca, sum(ls.thanhtien) as thanhtien " +
               " FROM " + strPT + " pt" +
               " LEFT JOIN " + strNT + " nt on trim(pt.maba) = trim(nt.maba) and trim(pt.mabn) = trim(nt.mabn) and trim(pt.makb) = trim(nt.makb) " +
               " LEFT JOIN " + strLS + " ls on trim(pt.macls) = trim(ls.macls) and pt.maba = ls.maba and pt.makb = ls.makb and pt.mabn = ls.mabn " +
               " LEFT JOIN " + strDM + " nv on trim(pt.manv1) = trim(nv.manv) " +
               " WHERE current.isnull(nt.ravien,0) = 0 " +
               "       AND current.isnull(nt.namvien,0) = 1 " +
               "       AND cast(to_char(pt.ngaygiobd, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
               "       AND cast(to_char(pt.ngaygiobd, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
               " GROUP BY pt.manv1, nv.holot, nv.ten";
      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    } 
    #endregion

    #region BaoCao BaoHiem - TaiNan - BK
    /// <summary>
    /// Lists tainan rows of strMaKhoa with name, age text by sex and the names behind the five
    /// codes mabp, mann, madb, maxt and madd. Only records that pass the ravien and namvien tests
    /// are listed.
    /// </summary>
    public DataTable GetBaoCaoTaiNanBK()
    {
      string strSQL;
      string strNT;
      string strDK;
      string strLS;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strDK = oTableName.tbl_c_psdangky;
        strLS = oTableName.tbl_c_tainan;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strDK = oTableName.tbl_s_psdangky;
        strLS = oTableName.tbl_s_tainan;
      }

      string strBN = oTableName.tbl_dmbenhnhan;
      string strBP = oTableName.tbl_dmbophan;
      string strNN = oTableName.tbl_dmnntn;
      string strDB = oTableName.tbl_dmdbtn;
      string strXT = oTableName.tbl_dmxutri;
      string strDD = oTableName.tbl_dmdiadiem;

      // Each join compares trimmed codes, so values stored with spaces still find their names. The
      // lookups are LEFT joins, so a missing name leaves its column NULL but keeps the row.
      strSQL = " SELECT tn.mabn, tn.makb, tn.maba, bn.holot ||' '|| bn.ten as hoten, bn.diachi, " +
               " CASE WHEN bn.gioitinh = 1 THEN " +
               "           CAST (dk.tuoi as varchar) ||' ' || CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
               "                                                  WHEN dk.dvttuoi = 2 THEN 'Th' " +
               "                                                  WHEN dk.dvttuoi = 3 THEN 'Ng' " +
               "         ELSE '' END " +
               " END as nam, " +
               " CASE WHEN bn.gioitinh = 0 THEN " +
               "           CAST (dk.tuoi as varchar) ||' ' || CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
               "                                                  WHEN dk.dvttuoi = 2 THEN 'Th' " +
               "                                                  WHEN dk.dvttuoi = 3 THEN 'Ng' " +
               "         ELSE '' END " +
               " END as nu, " +
               " tn.ngaytn, tn.mabp, bp.tenbp, tn.mann, nn.diengiai as tennn, tn.madb, " +
               " db.tendb, tn.maxt, xt.tenxt, tn.madd, dd.tendd " +
               " FROM " + strLS + " tn " +
               " LEFT JOIN " + strNT + " nt on trim(tn.maba) = trim(nt.maba) and trim(tn.mabn) = trim(nt.mabn) and trim(tn.makb) = trim(nt.makb) " +
               " LEFT JOIN " + strBN + " bn on trim(nt.mabn) = trim(bn.mabn) " +
               " LEFT JOIN " + strDK + " dk on trim(nt.makb) = trim(dk.makb) and trim(nt.mabn) = trim(dk.mabn) " +
               " LEFT JOIN " + strBP + " bp on trim(tn.mabp) = trim(bp.mabp) " +
               " LEFT JOIN " + strNN + " nn on trim(tn.mann) = trim(nn.mann) " +
               " LEFT JOIN " + strDB + " db on trim(tn.madb) = trim(db.madb) " +
               " LEFT JOIN " + strXT + " xt on trim(tn.maxt) = trim(xt.maxt) " +
               " LEFT JOIN " + strDD + " dd on trim(tn.madd) = trim(dd.madd) " +
               " WHERE current.isnull(nt.ravien,0) = 0 " +
               "       AND current.isnull(nt.namvien,0) = 1 " +
               "       AND tn.madv = '" + strMaKhoa + "' ";

      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    }

    /// <summary>
    /// Same listing, limited to tainan rows whose ngaytn day lies in the inclusive yyyyMMdd range,
    /// e.g. 20240301 to 20240331.
    /// </summary>
    public DataTable GetBaoCaoTaiNanBK(int pTuNgay, int pDenNgay)
    {
      string strSQL;
      string strNT;
      string strDK;
      string strLS;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strDK = oTableName.tbl_c_psdangky;
        strLS = oTableName.tbl_c_tainan;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strDK = oTableName.tbl_s_psdangky;
        strLS = oTableName.tbl_s_tainan;
      }

      string strBN = oTableName.tbl_dmbenhnhan;
      string strBP = oTableName.tbl_dmbophan;
      string strNN = oTableName.tbl_dmnntn;
      string strDB = oTableName.tbl_dmdbtn;
      string strXT = oTableName.tbl_dmxutri;
      string strDD = oTableName.tbl_dmdiadiem;

      strSQL = " SELECT tn.mabn, tn.makb, tn.maba, bn.holot ||' '|| bn.ten as hoten, bn.diachi, " +
               " CASE WHEN bn.gioitinh = 1 THEN " +
               "       CAST (dk.tuoi as varchar) ||' ' || CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
               "                                              WHEN dk.dvttuoi = 2 THEN 'Th' " +
               "                                              WHEN dk.dvttuoi = 3 THEN 'Ng' " +
               "     ELSE '' END " +
               " END as nam, " +
               " CASE WHEN bn.gioitinh = 0 THEN " +
               "       CAST (dk.tuoi as varchar) ||' ' || CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
               "                                              WHEN dk.dvttuoi = 2 THEN 'Th' " +
               "                                              WHEN dk.dvttuoi = 3 THEN 'Ng' " +
               "         ELSE '' END " +
               " END as nu, " +
               " tn.ngaytn, tn.mabp, bp.tenbp, tn.mann, nn.diengiai as tennn, tn.madb, " +
               " db.tendb, tn.maxt, xt.tenxt, tn.madd, dd.tendd " +
               " FROM " + strLS + " tn " +
               " LEFT JOIN " + strNT + " nt on trim(tn.maba) = trim(nt.maba) and trim(tn.mabn) = trim(nt.mabn) and trim(tn.makb) = trim(nt.makb) " +
               " LEFT JOIN " + strBN + " bn on trim(nt.mabn) = trim(bn.mabn) " +
               " LEFT JOIN " + strDK + " dk on trim(nt.makb) = trim(dk.makb) and trim(nt.mabn) = trim(dk.mabn) " +
               " LEFT JOIN " + strBP + " bp on trim(tn.mabp) = trim(bp.mabp) " +
               " LEFT JOIN " + strNN + " nn on trim(tn.mann) = trim(nn.mann) " +
               " LEFT JOIN " + strDB + " db on trim(tn.madb) = trim(db.madb) " +
               " LEFT JOIN " + strXT + " xt on trim(tn.maxt) = trim(xt.maxt) " +
               " LEFT JOIN " + strDD + " dd on trim(tn.madd) = trim(dd.madd) " +
               " WHERE current.isnull(nt.ravien,0) = 0 " +
               "       AND current.isnull(nt.namvien,0) = 1 " +
               "       AND cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
               "       AND cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
               "       AND tn.madv = '" + strMaKhoa + "' ";

      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    }
    #endregion

    #region BaoCao BaoHiem - TaiNan - BP
    /// <summary>
    /// Counts tainan rows of strMaKhoa per mabp. The columns are aliased ma, ten and soca, the same
    /// shape as the NN, DB, XT and DD counts, so one consumer can read any of these results the
    /// same way.
    /// </summary>
    public DataTable GetBaoCaoTaiNanBP()
    {
      string strSQL;
      string strNT;
      string strLS;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strLS = oTableName.tbl_c_tainan;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strLS = oTableName.tbl_s_tainan;
      }

      string strBP = oTableName.tbl_dmbophan;

      // count(tn.mabp) ignores NULLs, so tainan rows without a mabp still form a group, with ma
      // NULL and soca 0.
      strSQL = " SELECT tn.mabp as ma, bp.tenbp as ten, count(tn.mabp) as soca " +
               " FROM " + strLS + " tn " +
               " LEFT JOIN " + strNT + " nt on trim(tn.maba) = trim(nt.maba) and trim(tn.mabn) = trim(nt.mabn) and trim(tn.makb) = trim(nt.makb) " +
               " LEFT JOIN " + strBP + " bp on trim(tn.mabp) = trim(bp.mabp) " +
               " WHERE current.isnull(nt.ravien,0) = 0 " +
               "       AND current.isnull(nt.namvien,0) = 1 " +
               "       AND tn.madv = '" + strMaKhoa + "' " +
               " GROUP BY tn.mabp , bp.tenbp";

      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    }

    /// <summary>
    /// Date form of the per-mabp count: keeps tainan rows whose ngaytn day lies between pTuNgay and
    /// pDenNgay before grouping.
    /// </summary>
    public DataTable GetBaoCaoTaiNanBP(int pTuNgay, int pDenNgay)
    {
      string strSQL;
      string strNT;
      string strLS;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strLS = oTableName.tbl_c_tainan;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strLS = oTableName.tbl_s_tainan;
      }

      string strBP = oTableName.tbl_dmbophan;

      strSQL = " SELECT tn.mabp as ma, bp.tenbp as ten, count(tn.mabp) as soca " +
               " FROM " + strLS + " tn " +
               " LEFT JOIN " + strNT + " nt on trim(tn.maba) = trim(nt.maba) and trim(tn.mabn) = trim(nt.mabn) and trim(tn.makb) = trim(nt.makb) " +
               " LEFT JOIN " + strBP + " bp on trim(tn.mabp) = trim(bp.mabp) " +
               " WHERE current.isnull(nt.ravien,0) = 0 " +
               "       AND current.isnull(nt.namvien,0) = 1 " +
               "       AND cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
               "       AND cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
               "       AND tn.madv = '" + strMaKhoa + "' " +
               " GROUP BY tn.mabp , bp.tenbp";

      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    } 
    #endregion

    #region BaoCao BaoHiem - TaiNan - NN
    /// <summary>
    /// Counts tainan rows of strMaKhoa per mann. The name comes from the diengiai column of the
    /// dmnntn table and is renamed ten so it matches the other counts.
    /// </summary>
    public DataTable GetBaoCaoTaiNanNN()
    {
      string strSQL;
      string strNT;
      string strLS;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strLS = oTableName.tbl_c_tainan;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strLS = oTableName.tbl_s_tainan;
      }

      string strNN = oTableName.tbl_dmnntn;

      // The nt join supplies the record tests and the nn join supplies the name. Grouping by the
      // name as well lets it be selected beside the code.
      strSQL = " SELECT tn.mann as ma, nn.diengiai as ten, count(tn.mann) as soca " +
               " FROM " + strLS + " tn " +
               " LEFT JOIN " + strNT + " nt on trim(tn.maba) = trim(nt.maba) and trim(tn.mabn) = trim(nt.mabn) and trim(tn.makb) = trim(nt.makb) " +
               " LEFT JOIN " + strNN + " nn on trim(tn.mann) = trim(nn.mann) " +
               " WHERE current.isnull(nt.ravien,0) = 0 " +
               "       AND current.isnull(nt.namvien,0) = 1 " +
               "       AND tn.madv = '" + strMaKhoa + "' " +
               " GROUP BY tn.mann , nn.diengiai";

      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    }

    /// <summary>
    /// Date form of the per-mann count, with the inclusive ngaytn window added to the same record
    /// and department tests.
    /// </summary>
    public DataTable GetBaoCaoTaiNanNN(int pTuNgay, int pDenNgay)
    {
      string strSQL;
      string strNT;
      string strLS;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strLS = oTableName.tbl_c_tainan;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strLS = oTableName.tbl_s_tainan;
      }

      string strNN = oTableName.tbl_dmnntn;

      strSQL = " SELECT tn.mann as ma, nn.diengiai as ten, count(tn.mann) as soca " +
               " FROM " + strLS + " tn " +
               " LEFT JOIN " + strNT + " nt on trim(tn.maba) = trim(nt.maba) and trim(tn.mabn) = trim(nt.mabn) and trim(tn.makb) = trim(nt.makb) " +
               " LEFT JOIN " + strNN + " nn on trim(tn.mann) = trim(nn.mann) " +
               " WHERE current.isnull(nt.ravien,0) = 0 " +
               "       AND current.isnull(nt.namvien,0) = 1 " +
               "       AND cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
               "       AND cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
               "       AND tn.madv = '" + strMaKhoa + "' " +
               " GROUP BY tn.mann , nn.diengiai";

      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    }
    #endregion

    #region BaoCao BaoHiem - TaiNan - DB
    /// <summary>
    /// Counts tainan rows of strMaKhoa per madb, with the name from tendb, in the shared ma, ten,
    /// soca shape.
    /// </summary>
    public DataTable GetBaoCaoTaiNanDB()
    {
      string strSQL;
      string strNT;
      string strLS;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strLS = oTableName.tbl_c_tainan;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strLS = oTableName.tbl_s_tainan;
      }

      string strDB = oTableName.tbl_dmdbtn;

      // nt is joined on trimmed maba, mabn and makb, so a tainan row that matches two bnnoitru
      // rows is counted twice in its group.
      strSQL = " SELECT tn.madb as ma, db.tendb as ten, count(tn.madb) as soca " +
               " FROM " + strLS + " tn " +
               " LEFT JOIN " + strNT + " nt on trim(tn.maba) = trim(nt.maba) and trim(tn.mabn) = trim(nt.mabn) and trim(tn.makb) = trim(nt.makb) " +
               " LEFT JOIN " + strDB + " db on trim(tn.madb) = trim(db.madb) " +
               " WHERE current.isnull(nt.ravien,0) = 0 " +
               "       AND current.isnull(nt.namvien,0) = 1 " +
               "       AND tn.madv = '" + strMaKhoa + "' " +
               " GROUP BY tn.madb , db.tendb";

      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    }

    /// <summary>
    /// Date form of the per-madb count, limited to ngaytn days between pTuNgay and pDenNgay
    /// inclusive.
    /// </summary>
    public DataTable GetBaoCaoTaiNanDB(int pTuNgay, int pDenNgay)
    {
      string strSQL;
      string strNT;
      string strLS;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strLS = oTableName.tbl_c_tainan;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strLS = oTableName.tbl_s_tainan;
      }

      string strDB = oTableName.tbl_dmdbtn;

      strSQL = " SELECT tn.madb as ma, db.tendb as ten, count(tn.madb) as soca " +
               " FROM " + strLS + " tn " +
               " LEFT JOIN " + strNT + " nt on trim(tn.maba) = trim(nt.maba) and trim(tn.mabn) = trim(nt.mabn) and trim(tn.makb) = trim(nt.makb) " +
               " LEFT JOIN " + strDB + " db on trim(tn.madb) = trim(db.madb) " +
               " WHERE current.isnull(nt.ravien,0) = 0 " +
               "       AND current.isnull(nt.namvien,0) = 1 " +
               "       AND cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
               "       AND cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
               "       AND tn.madv = '" + strMaKhoa + "' " +
               " GROUP BY tn.madb , db.tendb";

      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    }
    #endregion

    #region BaoCao BaoHiem - TaiNan - XT
    /// <summary>
    /// Counts tainan rows of strMaKhoa per maxt, with the name from tenxt, in the same ma, ten,
    /// soca shape.
    /// </summary>
    public DataTable GetBaoCaoTaiNanXT()
    {
      string strSQL;
      string strNT;
      string strLS;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strLS = oTableName.tbl_c_tainan;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strLS = oTableName.tbl_s_tainan;
      }

      string strXT = oTableName.tbl_dmxutri;
 
      // A tainan row whose maxt has no dmxutri entry is still counted, under a NULL ten.
      strSQL = " SELECT tn.maxt as ma, xt.tenxt as ten, count(tn.maxt) as soca " +
               " FROM " + strLS + " tn " +
               " LEFT JOIN " + strNT + " nt on trim(tn.maba) = trim(nt.maba) and trim(tn.mabn) = trim(nt.mabn) and trim(tn.makb) = trim(nt.makb) " +
               " LEFT JOIN " + strXT + " xt on trim(tn.maxt) = trim(xt.maxt) " +
               " WHERE current.isnull(nt.ravien,0) = 0 " +
               "       AND current.isnull(nt.namvien,0) = 1 " +
               "       AND tn.madv = '" + strMaKhoa + "' " +
               " GROUP BY tn.maxt , xt.tenxt";

      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    }

    /// <summary>
    /// Date form of the per-maxt count, filtered on the ngaytn day as a yyyyMMdd number.
    /// </summary>
    public DataTable GetBaoCaoTaiNanXT(int pTuNgay, int pDenNgay)
    {
      string strSQL;
      string strNT;
      string strLS;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strLS = oTableName.tbl_c_tainan;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strLS = oTableName.tbl_s_tainan;
      }

      string strXT = oTableName.tbl_dmxutri;
 
      strSQL = " SELECT tn.maxt as ma, xt.tenxt as ten, count(tn.maxt) as soca " +
               " FROM " + strLS + " tn " +
               " LEFT JOIN " + strNT + " nt on trim(tn.maba) = trim(nt.maba) and trim(tn.mabn) = trim(nt.mabn) and trim(tn.makb) = trim(nt.makb) " +
               " LEFT JOIN " + strXT + " xt on trim(tn.maxt) = trim(xt.maxt) " +
               " WHERE current.isnull(nt.ravien,0) = 0 " +
               "       AND current.isnull(nt.namvien,0) = 1 " +
               "       AND cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
               "       AND cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
               "       AND tn.madv = '" + strMaKhoa + "' " +
               " GROUP BY tn.maxt , xt.tenxt";

      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    }
    #endregion

    #region BaoCao BaoHiem - TaiNan - DD
    /// <summary>
    /// Counts tainan rows of strMaKhoa per madd, with the name from tendd, completing the set of
    /// five per-code counts.
    /// </summary>
    public DataTable GetBaoCaoTaiNanDD()
    {
      string strSQL;
      string strNT;
      string strLS;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strLS = oTableName.tbl_c_tainan;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strLS = oTableName.tbl_s_tainan;
      }

      string strDD = oTableName.tbl_dmdiadiem;
 
      // Like the other counts, the record tests on nt sit in the WHERE, so tainan rows that have
      // no matching bnnoitru row are left out.
      strSQL = " SELECT tn.madd as ma, dd.tendd as ten, count(tn.madd) as soca " +
               " FROM " + strLS + " tn " +
               " LEFT JOIN " + strNT + " nt on trim(tn.maba) = trim(nt.maba) and trim(tn.mabn) = trim(nt.mabn) and trim(tn.makb) = trim(nt.makb) " +
               " LEFT JOIN " + strDD + " dd on trim(tn.madd) = trim(dd.madd) " +
               " WHERE current.isnull(nt.ravien,0) = 0 " +
               "       AND current.isnull(nt.namvien,0) = 1 " +
               "       AND tn.madv = '" + strMaKhoa + "' " +
               " GROUP BY tn.madd , dd.tendd";

      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    }

    /// <summary>
    /// Date form of the per-madd count, keeping tainan rows whose ngaytn day lies in the inclusive
    /// range.
    /// </summary>
    public DataTable GetBaoCaoTaiNanDD(int pTuNgay, int pDenNgay)
    {
      string strSQL;
      string strNT;
      string strLS;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strLS = oTableName.tbl_c_tainan;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strLS = oTableName.tbl_s_tainan;
      }

      string strDD = oTableName.tbl_dmdiadiem;
 
      strSQL = " SELECT tn.madd as ma, dd.tendd as ten, count(tn.madd) as soca " +
               " FROM " + strLS + " tn " +
               " LEFT JOIN " + strNT + " nt on trim(tn.maba) = trim(nt.maba) and trim(tn.mabn) = trim(nt.mabn) and trim(tn.makb) = trim(nt.makb) " +
               " LEFT JOIN " + strDD + " dd on trim(tn.madd) = trim(dd.madd) " +
               " WHERE current.isnull(nt.ravien,0) = 0 " +
               "       AND current.isnull(nt.namvien,0) = 1 " +
               "       AND cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
               "       AND cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
               "       AND tn.madv = '" + strMaKhoa + "' " +
               " GROUP BY tn.madd , dd.tendd";

      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    }
    #endregion

    #region BaoCao BaoHiem - Tong hop tai nan thuong tich
    /// <summary>
    /// Reports tainan rows with noitru 1 for pMaDV in an inclusive ngaytn day range. It names
    /// current.* tables directly instead of asking CheckKetChuyen. pLoaiBC 1 gives the detail list;
    /// 2, 3 and 4 give ma, ten, soca counts by mann, madb and mabp. Any other value returns the
    /// empty DataTable created first.
    /// </summary>
    public DataTable GetBaoCaoTNTT(string pMaDV, int pNgayBD, int pNgayKT, int pLoaiBC)
    {
      DataTable oTable = new DataTable();
      string strSQL = "";
      pMaDV = SqlText(pMaDV);
      try
      {
        // Every case repeats the same joins and the same noitru, madv and day filters; only the
        // select list, grouping and ordering change.
        switch (pLoaiBC)
        {
            case 1: // Chi tiết
                // ngaytn::date drops the time so the column shows the day only. nu and nam hold an
                // 'X ' marker rather than age text, and rows are ordered by ngaytn and then maba.
                strSQL += " SELECT tn.mabn, tn.maba, bn.holot || ' ' || bn.ten as hoten, ngaytn::date ,";
                strSQL += " CASE WHEN bn.gioitinh = 0 THEN 'X ' ELSE '' end nu,";
                strSQL += " CASE WHEN bn.gioitinh = 1 THEN 'X ' ELSE '' end nam,";
                strSQL += " tn.mann, nn.diengiai as tennn, tn.madb, db.tendb,";
                strSQL += " tn.mabp, bp.tenbp, tn.madd, dd.tendd,";
                strSQL += " tn.mahsba, ba.tenhsba";
                strSQL += " FROM current.tainan as tn";
                strSQL += "\tLEFT JOIN current.dmbenhnhan as bn ON tn.mabn = bn.mabn";
                strSQL += "   LEFT JOIN current.dmnntn as nn ON tn.mann = nn.mann";
                strSQL += "   LEFT JOIN current.dmdbtn as db ON tn.madb = db.madb";
                strSQL += "   LEFT JOIN current.dmbophan as bp ON tn.mabp = bp.mabp";
                strSQL += "   LEFT JOIN current.dmdiadiem as dd ON tn.madd = dd.madd";
                strSQL += "   LEFT JOIN current.dmhsba as ba ON tn.mahsba = ba.mahsba";
                strSQL += " WHERE COALESCE(tn.noitru,0) = 1";
                strSQL += "\tAND tn.madv = '" + pMaDV + "'";
                strSQL += "   AND cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) >= " + pNgayBD.ToString();
                strSQL += "   AND cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString();
                strSQL += " ORDER BY ngaytn, tn.maba";

                oTable = base.GetTable(strSQL);
                break;
            // Counts per mann in the same ma, ten, soca shape as GetBaoCaoTaiNanNN. The other
            // lookups stay joined but are not read.
            case 2: // Nguyen nhan
                strSQL += " SELECT tn.mann as ma, nn.diengiai as ten, count(tn.mann) as soca ";
                strSQL += " FROM current.tainan as tn";
                strSQL += "\tLEFT JOIN current.dmbenhnhan as bn ON tn.mabn = bn.mabn";
                strSQL += "   LEFT JOIN current.dmnntn as nn ON tn.mann = nn.mann";
                strSQL += "   LEFT JOIN current.dmdbtn as db ON tn.madb = db.madb";
                strSQL += "   LEFT JOIN current.dmbophan as bp ON tn.mabp = bp.mabp";
                strSQL += "   LEFT JOIN current.dmdiadiem as dd ON tn.madd = dd.madd";
                strSQL += "   LEFT JOIN current.dmhsba as ba ON tn.mahsba = ba.mahsba";
                strSQL += " WHERE COALESCE(tn.noitru,0) = 1";
                strSQL += "\tAND tn.madv = '" + pMaDV + "'";
                strSQL += "   AND cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) >= " + pNgayBD.ToString();
                strSQL += "   AND cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString();
                strSQL += " GROUP BY tn.mann, nn.diengiai ";

                oTable = base.GetTable(strSQL);
                break;
            // Counts per madb, with the name from tendb.
            case 3:
                strSQL += " SELECT tn.madb as ma, db.tendb as ten, count(tn.madb) as soca ";
                strSQL += " FROM current.tainan as tn";
                strSQL += "\tLEFT JOIN current.dmbenhnhan as bn ON tn.mabn = bn.mabn";
                strSQL += "   LEFT JOIN current.dmnntn as nn ON tn.mann = nn.mann";
                strSQL += "   LEFT JOIN current.dmdbtn as db ON tn.madb = db.madb";
                strSQL += "   LEFT JOIN current.dmbophan as bp ON tn.mabp = bp.mabp";
                strSQL += "   LEFT JOIN current.dmdiadiem as dd ON tn.madd = dd.madd";
                strSQL += "   LEFT JOIN current.dmhsba as ba ON tn.mahsba = ba.mahsba";
                strSQL += " WHERE COALESCE(tn.noitru,0) = 1";
                strSQL += "\tAND tn.madv = '" + pMaDV + "'";
                strSQL += "   AND cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) >= " + pNgayBD.ToString();
                strSQL += "   AND cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString();
                strSQL += " GROUP BY tn.madb, db.tendb ";

                oTable = base.GetTable(strSQL);
                break;
            // Counts per mabp, with the name from tenbp.
            case 4: // Bo Phan
                strSQL += " SELECT tn.mabp as ma, bp.tenbp as ten, count(tn.mabp) as soca ";
                strSQL += " FROM current.tainan as tn";
                strSQL += "\tLEFT JOIN current.dmbenhnhan as bn ON tn.mabn = bn.mabn";
                strSQL += "   LEFT JOIN current.dmnntn as nn ON tn.mann = nn.mann";
                strSQL += "   LEFT JOIN current.dmdbtn as db ON tn.madb = db.madb";
                strSQL += "   LEFT JOIN current.dmbophan as bp ON tn.mabp = bp.mabp";
                strSQL += "   LEFT JOIN current.dmdiadiem as dd ON tn.madd = dd.madd";
                strSQL += "   LEFT JOIN current.dmhsba as ba ON tn.mahsba = ba.mahsba";
                strSQL += " WHERE COALESCE(tn.noitru,0) = 1";
                strSQL += "\tAND tn.madv = '" + pMaDV + "'";
                strSQL += "   AND cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) >= " + pNgayBD.ToString();
                strSQL += "   AND cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString();
                strSQL += " GROUP BY tn.mabp, bp.tenbp ";

                oTable = base.GetTable(strSQL);
                break;
        }
      }
      catch (Exception ex) { throw ex; }
      // For a pLoaiBC outside 1–4 no query runs, and the new empty table is returned.
      return oTable;
    }
    #endregion
    #region Tổng hợp ICD
    /// <summary>
    /// Counts bnnoitru records per department and maicd, split by sex, by dtuong.bhyt value 0–3 and
    /// by age band, then attaches the classification that plbenhkhoa holds for pMaDV. pRaVien picks
    /// the set: -1 takes open records plus those closed in the month range; 0 takes open only; 1
    /// takes closed with ravien other than 4; 4 takes ravien 4 only.
    /// </summary>
    public DataTable GetBaoCaoBenhICD(int pRaVien, string pMaDV, int pTuThang, int pDenThang)
    {
      string strSQL_dv = "";
      string strSQL_tg = "";
      string strSQL = "";

      string strNT;
      string strDK;
      string strBN;
      string strDT;
      string strDV;
      string strPLBenh;
      string strDMPLBenh;

      pMaDV = SqlText(pMaDV);

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strDK = oTableName.tbl_c_psdangky;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strDK = oTableName.tbl_s_psdangky;
      }

      strBN = oTableName.tbl_dmbenhnhan;
      strDT = oTableName.tbl_dmdoituong;
      strDV = oTableName.tbl_dmdonvi;
      strPLBenh = oTableName.tbl_plbenhkhoa;
      strDMPLBenh = oTableName.tbl_dmplbenh;

      // A blank pMaDV leaves out the department filter, so every department is counted, each under
      // its own madv row.
      if (pMaDV == "") strSQL_dv = " "; else strSQL_dv = "       AND nt.madv = '" + pMaDV + "' ";
      // Month bounds are yyyyMM numbers compared with namrv||thangrv. Equal bounds use =, so
      // 202403 to 202403 selects March 2024 only; otherwise both ends are inclusive.
      if (pTuThang != pDenThang)
      {
        strSQL_tg = " AND ((nt.namrv||nt.thangrv)::numeric) >= " + pTuThang.ToString() +
                    " AND ((nt.namrv||nt.thangrv)::numeric) <= " + pDenThang.ToString();
      }
      else
      {
        strSQL_tg = " AND ((nt.namrv||nt.thangrv)::numeric) = " + pTuThang.ToString();
      }

      switch (pRaVien)
      {
        case -1://toan bo
          // The inner select emits one row of 0/1 values per record, and the outer select sums
          // them per group. In this case tong is summed without nullif, so it is at least 1, while
          // the other sums become NULL when they are 0. The literal -1 fills the ravien column.
          strSQL = "select tam.madv, tam.tendv, tam.maicd, tam.kqcdoan, tam.ravien, " +
                   "        sum(tam.tong) as tong, nullif(sum(tam.nam),0) as nam, nullif(sum(tam.nu),0) as nu, nullif(sum(tam.thuphi),0) as thuphi, " +
                   "        nullif(sum(tam.bhyt),0) as bhyt, nullif(sum(tam.treem),0) as treem, nullif(sum(tam.mienphi),0) as mienphi, " +
                   "        nullif(sum(tam.tuoi0),0) as tuoi0, nullif(sum(tam.tuoi6),0) as tuoi6, nullif(sum(tam.tuoi16),0) as tuoi16, " +
                   "        nullif(sum(tam.tuoi60),0) as tuoi60, nullif(sum(tam.tuoi90),0) as tuoi90," +
                   "        plk.mapl, pl.tenpl From " +
                   "  (SELECT nt.madv, dv.tendv, nt.maicd, nt.kqcdoan, -1 as ravien, " +
                   "  cast(1 as numeric) as tong, " +
                   "  CASE WHEN bn.gioitinh = 1 THEN 1 ELSE 0 END as nam, " +
                   "  CASE WHEN bn.gioitinh = 0 THEN 1 ELSE 0 END as nu, " +
                   "  CASE WHEN dtuong.bhyt = 0 THEN 1 ELSE 0 END as thuphi, " +
                   "  CASE WHEN dtuong.bhyt = 1 THEN 1 ELSE 0 END as bhyt, " +
                   "  CASE WHEN dtuong.bhyt = 2 THEN 1 ELSE 0 END as treem, " +
                   "  CASE WHEN dtuong.bhyt = 3 THEN 1 ELSE 0 END as mienphi, " +
                   "  CASE WHEN (dk.tuoi < 6 and dk.dvttuoi = 1) or dk.dvttuoi != 1  THEN 1 ELSE 0 END as tuoi0, " +
                   "  CASE WHEN (dk.tuoi >= 6 and dk.tuoi < 15 and dk.dvttuoi = 1) THEN 1 ELSE 0 END as tuoi6, " +
                   "  CASE WHEN (dk.tuoi >= 15 and dk.tuoi < 60 and dk.dvttuoi = 1) THEN 1 ELSE 0 END as tuoi16, " +
                   "  CASE WHEN (dk.tuoi >= 60 and dk.tuoi < 90 and dk.dvttuoi = 1) THEN 1 ELSE 0 END as tuoi60, " +
                   "  CASE WHEN (dk.tuoi >= 90 and dk.dvttuoi = 1) THEN 1 ELSE 0 END as tuoi90 " +
                   "  FROM " + strNT + " nt " +
                   "  LEFT JOIN " + strBN + " bn on nt.mabn = bn.mabn " +
                   "  LEFT JOIN " + strDK + " dk on nt.mabn = dk.mabn and nt.makb = dk.makb " +
                   "  LEFT JOIN " + strDT + " dtuong on dk.madt = dtuong.madt " +
                   "  LEFT JOIN " + strDV + " dv on nt.madv = dv.madv " +
                   "  WHERE  nt.namvien = 1 " + strSQL_dv +
                   "       AND COALESCE(dk.tiepnhan,'') = '' " +
                   "        AND (nt.ravien = 0 OR (nt.ravien != 0 " + strSQL_tg + " )) " +
                   "  ) as tam " +
                   "  LEFT JOIN " + strPLBenh + " plk on plk.maicd = tam.maicd and plk.madv = '" + pMaDV + "' " +
                   "  LEFT JOIN " + strDMPLBenh + " pl on pl.mapl = plk.mapl " +
                   "  group by tam.madv, tam.tendv, tam.maicd, tam.kqcdoan, tam.ravien, plk.mapl, pl.tenpl";
          break;
        case 0:
          // Open records only, with ravien labelled 0. No month range applies, so every open
          // record with namvien 1 and no tiepnhan mark is counted.
          strSQL = "select tam.madv, tam.tendv, tam.maicd, tam.kqcdoan, tam.ravien, " +
                   "       nullif(sum(tam.tong),0) as tong, nullif(sum(tam.nam),0) as nam, nullif(sum(tam.nu),0) as nu, nullif(sum(tam.thuphi),0) as thuphi, " +
                   "       nullif(sum(tam.bhyt),0) as bhyt, nullif(sum(tam.treem),0) as treem, nullif(sum(tam.mienphi),0) as mienphi, " +
                   "       nullif(sum(tam.tuoi0),0) as tuoi0, nullif(sum(tam.tuoi6),0) as tuoi6, nullif(sum(tam.tuoi16),0) as tuoi16, " +
                   "       nullif(sum(tam.tuoi60),0) as tuoi60, nullif(sum(tam.tuoi90),0) as tuoi90," +
                   "       plk.mapl, pl.tenpl From" +
                   "  (SELECT nt.madv, dv.tendv, nt.maicd, nt.kqcdoan, 0 as ravien, " +
                   "  cast(1 as numeric) as tong, " +
                   "  CASE WHEN bn.gioitinh = 1 THEN 1 ELSE 0 END as nam, " +
                   "  CASE WHEN bn.gioitinh = 0 THEN 1 ELSE 0 END as nu, " +
                   "  CASE WHEN dtuong.bhyt = 0 THEN 1 ELSE 0 END as thuphi, " +
                   "  CASE WHEN dtuong.bhyt = 1 THEN 1 ELSE 0 END as bhyt, " +
                   "  CASE WHEN dtuong.bhyt = 2 THEN 1 ELSE 0 END as treem, " +
                   "  CASE WHEN dtuong.bhyt = 3 THEN 1 ELSE 0 END as mienphi, " +
                   "  CASE WHEN (dk.tuoi < 6 and dk.dvttuoi = 1) or dk.dvttuoi != 1  THEN 1 ELSE 0 END as tuoi0, " +
                   "  CASE WHEN (dk.tuoi >= 6 and dk.tuoi < 15 and dk.dvttuoi = 1) THEN 1 ELSE 0 END as tuoi6, " +
                   "  CASE WHEN (dk.tuoi >= 15 and dk.tuoi < 60 and dk.dvttuoi = 1) THEN 1 ELSE 0 END as tuoi16, " +
                   "  CASE WHEN (dk.tuoi >= 60 and dk.tuoi < 90 and dk.dvttuoi = 1) THEN 1 ELSE 0 END as tuoi60, " +
                   "  CASE WHEN (dk.tuoi >= 90 and dk.dvttuoi = 1) THEN 1 ELSE 0 END as tuoi90 " +
                   "  FROM " + strNT + " nt " +
                   "  LEFT JOIN " + strBN + " bn on nt.mabn = bn.mabn " +
                   "  LEFT JOIN " + strDK + " dk on nt.mabn = dk.mabn and nt.makb = dk.makb " +
                   "  LEFT JOIN " + strDT + " dtuong on dk.madt = dtuong.madt " +
                   "  LEFT JOIN " + strDV + " dv on nt.madv = dv.madv " +
                   "  WHERE nt.namvien = 1 " + strSQL_dv +
                   "       AND COALESCE(dk.tiepnhan,'') = '' " +
                   "        AND nt.ravien = 0 " +
                   "  ) as tam " +
                   "  LEFT JOIN " + strPLBenh + " plk on plk.maicd = tam.maicd and plk.madv = '" + pMaDV + "' " +
                   "  LEFT JOIN " + strDMPLBenh + " pl on pl.mapl = plk.mapl " +
                   "  group by tam.madv, tam.tendv, tam.maicd, tam.kqcdoan, tam.ravien, plk.mapl, pl.tenpl";
          break;
        case 1:
          // Closed records except ravien 4, restricted to the month range and labelled ravien 1.
          strSQL = "select tam.madv, tam.tendv, tam.maicd, tam.kqcdoan, tam.ravien, " +
                   "       nullif(sum(tam.tong),0) as tong, nullif(sum(tam.nam),0) as nam, nullif(sum(tam.nu),0) as nu, nullif(sum(tam.thuphi),0) as thuphi, " +
                   "       nullif(sum(tam.bhyt),0) as bhyt, nullif(sum(tam.treem),0) as treem, nullif(sum(tam.mienphi),0) as mienphi, " +
                   "       nullif(sum(tam.tuoi0),0) as tuoi0, nullif(sum(tam.tuoi6),0) as tuoi6, nullif(sum(tam.tuoi16),0) as tuoi16, " +
                   "       nullif(sum(tam.tuoi60),0) as tuoi60, nullif(sum(tam.tuoi90),0) as tuoi90," +
                   "       plk.mapl, pl.tenpl From" +
                   "  (SELECT nt.madv, dv.tendv, nt.maicd, nt.kqcdoan, 1 as ravien, " +
                   "  cast(1 as numeric) as tong, " +
                   "  CASE WHEN bn.gioitinh = 1 THEN 1 ELSE 0 END as nam, " +
                   "  CASE WHEN bn.gioitinh = 0 THEN 1 ELSE 0 END as nu, " +
                   "  CASE WHEN dtuong.bhyt = 0 THEN 1 ELSE 0 END as thuphi, " +
                   "  CASE WHEN dtuong.bhyt = 1 THEN 1 ELSE 0 END as bhyt, " +
                   "  CASE WHEN dtuong.bhyt = 2 THEN 1 ELSE 0 END as treem, " +
                   "  CASE WHEN dtuong.bhyt = 3 THEN 1 ELSE 0 END as mienphi, " +
                   "  CASE WHEN (dk.tuoi < 6 and dk.dvttuoi = 1) or dk.dvttuoi != 1  THEN 1 ELSE 0 END as tuoi0, " +
                   "  CASE WHEN (dk.tuoi >= 6 and dk.tuoi < 15 and dk.dvttuoi = 1) THEN 1 ELSE 0 END as tuoi6, " +
                   "  CASE WHEN (dk.tuoi >= 15 and dk.tuoi < 60 and dk.dvttuoi = 1) THEN 1 ELSE 0 END as tuoi16, " +
                   "  CASE WHEN (dk.tuoi >= 60 and dk.tuoi < 90 and dk.dvttuoi = 1) THEN 1 ELSE 0 END as tuoi60, " +
                   "  CASE WHEN (dk.tuoi >= 90 and dk.dvttuoi = 1) THEN 1 ELSE 0 END as tuoi90 " +
                   "  FROM " + strNT + " nt " +
                   "  LEFT JOIN " + strBN + " bn on nt.mabn = bn.mabn " +
                   "  LEFT JOIN " + strDK + " dk on nt.mabn = dk.mabn and nt.makb = dk.makb " +
                   "  LEFT JOIN " + strDT + " dtuong on dk.madt = dtuong.madt " +
                   "  LEFT JOIN " + strDV + " dv on nt.madv = dv.madv " +
                   "  WHERE nt.namvien = 1 " + strSQL_dv +
                   "       AND COALESCE(dk.tiepnhan,'') = '' " +
                   "        AND nt.ravien != 0 AND nt.ravien != 4 " + strSQL_tg +
                   "  ) as tam " +
                   "  LEFT JOIN " + strPLBenh + " plk on plk.maicd = tam.maicd and plk.madv = '" + pMaDV + "' " +
                   "  LEFT JOIN " + strDMPLBenh + " pl on pl.mapl = plk.mapl " +
                   "  group by tam.madv, tam.tendv, tam.maicd, tam.kqcdoan, tam.ravien, plk.mapl, pl.tenpl";
          break;
        case 4:
          // Only ravien 4 records in the month range. The output ravien column holds 1 here as
          // well.
          strSQL = "select tam.madv, tam.tendv, tam.maicd, tam.kqcdoan, tam.ravien, " +
                   "       nullif(sum(tam.tong),0) as tong, nullif(sum(tam.nam),0) as nam, nullif(sum(tam.nu),0) as nu, nullif(sum(tam.thuphi),0) as thuphi, " +
                   "       nullif(sum(tam.bhyt),0) as bhyt, nullif(sum(tam.treem),0) as treem, nullif(sum(tam.mienphi),0) as mienphi, " +
                   "       nullif(sum(tam.tuoi0),0) as tuoi0, nullif(sum(tam.tuoi6),0) as tuoi6, nullif(sum(tam.tuoi16),0) as tuoi16, " +
                   "       nullif(sum(tam.tuoi60),0) as tuoi60, nullif(sum(tam.tuoi90),0) as tuoi90," +
                   "       plk.mapl, pl.tenpl From" +
                   "  (SELECT nt.madv, dv.tendv, nt.maicd, nt.kqcdoan, 1 as ravien, " +
                   "  cast(1 as numeric) as tong, " +
                   "  CASE WHEN bn.gioitinh = 1 THEN 1 ELSE 0 END as nam, " +
                   "  CASE WHEN bn.gioitinh = 0 THEN 1 ELSE 0 END as nu, " +
                   "  CASE WHEN dtuong.bhyt = 0 THEN 1 ELSE 0 END as thuphi, " +
                   "  CASE WHEN dtuong.bhyt = 1 THEN 1 ELSE 0 END as bhyt, " +
                   "  CASE WHEN dtuong.bhyt = 2 THEN 1 ELSE 0 END as treem, " +
                   "  CASE WHEN dtuong.bhyt = 3 THEN 1 ELSE 0 END as mienphi, " +
                   "  CASE WHEN (dk.tuoi < 6 and dk.dvttuoi = 1) or dk.dvttuoi != 1  THEN 1 ELSE 0 END as tuoi0, " +
                   "  CASE WHEN (dk.tuoi >= 6 and dk.tuoi < 15 and dk.dvttuoi = 1) THEN 1 ELSE 0 END as tuoi6, " +
                   "  CASE WHEN (dk.tuoi >= 15 and dk.tuoi < 60 and dk.dvttuoi = 1) THEN 1 ELSE 0 END as tuoi16, " +
                   "  CASE WHEN (dk.tuoi >= 60 and dk.tuoi < 90 and dk.dvttuoi = 1) THEN 1 ELSE 0 END as tuoi60, " +
                   "  CASE WHEN (dk.tuoi >= 90 and dk.dvttuoi = 1) THEN 1 ELSE 0 END as tuoi90 " +
                   "  FROM " + strNT + " nt " +
                   "  LEFT JOIN " + strBN + " bn on nt.mabn = bn.mabn " +
                   "  LEFT JOIN " + strDK + " dk on nt.mabn = dk.mabn and nt.makb = dk.makb " +
                   "  LEFT JOIN " + strDT + " dtuong on dk.madt = dtuong.madt " +
                   "  LEFT JOIN " + strDV + " dv on nt.madv = dv.madv " +
                   "  WHERE nt.namvien = 1 " + strSQL_dv +
                   "       AND COALESCE(dk.tiepnhan,'') = '' " +
                   "        AND nt.ravien = 4 " + strSQL_tg +
                   "  ) as tam " +
                   "  LEFT JOIN " + strPLBenh + " plk on plk.maicd = tam.maicd and plk.madv = '" + pMaDV + "' " +
                   "  LEFT JOIN " + strDMPLBenh + " pl on pl.mapl = plk.mapl " +
                   "  group by tam.madv, tam.tendv, tam.maicd, tam.kqcdoan, tam.ravien, plk.mapl, pl.tenpl";
          break;
      }
      // A pRaVien other than -1, 0, 1 or 4 matches no case and leaves strSQL empty.
      DataTable oTable = base.GetTable(strSQL);
      if (oTable.Rows.Count > 0)
      {
        foreach (DataRow dr in oTable.Rows)
        {
          // Rows left unclassified by the plk join get mapl "00" and a fixed label.
          // DBNull.ToString() returns an empty string, so a NULL mapl and an empty one are treated
          // alike.
          if ((dr["mapl"]?.ToString() ?? "") == "")
          {
            dr["mapl"] = "00";
            dr["tenpl"] = "Chưa phân loại";
          }
        }
      }
      return oTable;
    }
    #endregion

    #region Chi phí

    /// <summary>
    /// Produces one row per record and madt with thuoc, vtth, return, ha, xn, pt and khac amounts
    /// for strMaKhoa in the report month. pToaMo 1 keeps kyhieu 'TMO' lines and other values drop
    /// them. pTuTruc 1 keeps toatutruc lines, while other values keep only toatutruc 0. pTruTra 1
    /// nets the return columns out after the query.
    /// </summary>
    public DataTable GetBaoCaoTongHopChiPhi(int pToaMo, int pTruTra, int pTuTruc)
    {
      string strSQL;
      // strToaMo and strToaTuTruc are pasted into the pshdxn WHERE; an empty string adds no
      // condition.
      string strToaMo = "";
      string strToaTuTruc = "";
      string strBN;
      string strNT;
      string strDK;
      string strLS;
      string strHD;
      string strDT;
      string strDMCLS;
      string strDMThuoc;
      string strKCB;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strDK = oTableName.tbl_c_psdangky;
        strLS = oTableName.tbl_c_chidinhcls;
        strHD = oTableName.tbl_c_pshdxn;
        strKCB = oTableName.tbl_c_chuyenphong;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strDK = oTableName.tbl_s_psdangky;
        strLS = oTableName.tbl_s_chidinhcls;
        strHD = oTableName.tbl_s_pshdxn;
        strKCB = oTableName.tbl_s_chuyenphong;
      }
      strBN = oTableName.tbl_dmbenhnhan;
      strDT = oTableName.tbl_dmdoituong;
      strDMCLS = oTableName.tbl_dmcls;
      strDMThuoc = oTableName.tbl_dmthuoc;

      // Both filters act only on pshdxn lines; chidinhcls amounts are never filtered by them.
      if (pToaMo == 1) strToaMo = ""; else strToaMo = " AND COALESCE(hd.kyhieu,'') != 'TMO' ";
      if (pTuTruc == 1) strToaTuTruc = ""; else strToaTuTruc = " AND coalesce(hd.toatutruc, 0) = 0 ";

      // cpth merges two sums per mabn, record and madt. pshdxn lines are split by hh.kho '03' or
      // not and by loaixn: 'xbb' feeds vtth and thuoc, 'nkt' feeds vtthtra and thuoctra.
      // chidinhcls lines are split by dmcls.kho 'HA', 'XN', 'PT'/'TT' or other; each side
      // zero-fills the other's columns, and the outer group adds them. tong omits both return
      // columns. The WHERE keeps records of strMaKhoa, or of madvn departments listed in strKCB
      // with madvc strMaKhoa, that are open or closed in iThanght or later and have a non-zero
      // amount.
      strSQL = " SELECT nt.mabn, nt.makb, nt.maba, bn.holot ||' '|| bn.ten as hoten, bn.diachi, " +
               " CAST (dk.tuoi as varchar) ||' ' || " +
               " CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
               "      WHEN dk.dvttuoi = 2 THEN 'Th' " +
               "      WHEN dk.dvttuoi = 3 THEN 'Ng' " +
               " END  as tuoi, " +
               " CASE WHEN bn.gioitinh = 1 THEN  'X' ELSE '' END as nam, " +
               " nt.mathe, nt.ngaybd, nt.ngaykt, cpth.madt, dt.tendt, nt.ngayvv ::date, nt.ngayrv , " +
               "       CASE WHEN nt.ngayrv is null THEN " +
               "                (CURRENT_DATE - nt.ngayvv ::date) + 1 " +
               "           ELSE " +
               "                (nt.ngayrv :: date - nt.ngayvv ::date) + 1 " +
               "       END as songaydt, " +
               " nt.maicd, nt.kqcdoan, cpth.thuoc, cpth.vtth, cpth.thuoctra, cpth.vtthtra, cpth.ha, cpth.xn, cpth.pt, cpth.khac, " +
               " (COALESCE(cpth.thuoc,0) + COALESCE(cpth.vtth,0) + COALESCE(cpth.ha,0) + COALESCE(cpth.xn,0) + COALESCE(cpth.pt,0) + COALESCE(cpth.khac,0)) as tong, " +
               " case when (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) > " + iThanght.ToString() + ") then 0 else nt.ravien end as ravien, nt.madv " +
               " FROM " + strNT + " nt " +
               " LEFT JOIN " +
               "      (select cp.mabn, cp.makh, cp.madt, sum(cp.thuoc) as thuoc, sum(cp.vtth) as vtth, sum(cp.thuoctra) as thuoctra, sum(cp.vtthtra) as vtthtra, sum(cp.ha) as ha, sum(cp.xn) as xn, sum(cp.pt) as pt, sum(cp.khac) as khac " +
               "       from " +
               "           (select t.mabn, t.makh, t.madt, sum(t.thuoc) as thuoc, sum(t.vtth) as vtth , sum(t.thuoctra) as thuoctra, sum(t.vtthtra) as vtthtra , 0 as ha, 0 as xn, 0 as pt, 0 as khac " +
               "            from (select hd.mabn, hd.makh, hd.madt, " +
               "   			    case when hh.kho ='03'  and hd.loaixn = 'xbb'  then sum(hd.thanhtien)  else 0 end as vtth, " +
               "                       case when hh.kho !='03' and hd.loaixn = 'xbb'  then sum(hd.thanhtien)  else 0 end as thuoc, " +
               "   			    case when hh.kho ='03'  and hd.loaixn = 'nkt'  then sum(hd.thanhtien)  else 0 end as vtthtra, " +
               "                       case when hh.kho !='03' and hd.loaixn = 'nkt'  then sum(hd.thanhtien)  else 0 end as thuoctra " +
               "	                from " + strHD + " as hd " +
               "                    left outer join " + strDMThuoc + " as hh on hd.mahh = hh.mahh" +
               "                   where   (hd.loaixn = 'xbb' or hd.loaixn = 'nkt')      " +
               "		                and hd.noitru = 1 " +
               "                           and hd.xoa = 0 " +
               "                           and hd.madv = '" + strMaKhoa + "'" + strToaMo + strToaTuTruc +
               "                           and ((hd.namkt||hd.thangkt)::numeric) = " + iThanght.ToString() +
               "                   group by hd.mabn,hd.makh, hd.madt, hh.kho, hd.loaixn " +
               "               ) as t " +
               "               group by t.mabn, t.makh, t.madt " +
               "             UNION " +
               "             select a.mabn, a.maba as makh, a.madt, 0 as thuoc, 0 as vtth, 0 as thuoctra, 0 as vtthtra, sum(a.ha) as ha, sum(a.xn) as xn, sum(a.pt) as pt, sum(a.khac) as khac " +
               "             from " +
               "             (select ls.mabn, ls.makb, ls.maba, ls.madt, " +
               "                             case when dmcls.kho ='HA' then sum(ls.thanhtien)  else 0 end as ha, " +
               "                             case when dmcls.kho ='XN' then sum(ls.thanhtien)  else 0 end as xn, " +
               "                             case when dmcls.kho ='PT' or dmcls.kho ='TT' then sum(ls.thanhtien)  else 0 end as pt, " +
               "                             case when dmcls.kho !='HA' and dmcls.kho !='XN' and dmcls.kho !='PT' and dmcls.kho !='TT' then sum(ls.thanhtien)  else 0 end as khac " +
       "			                from " + strLS + " as ls" +
               "                        left outer join " + strDMCLS + " as dmcls  on ls.macls = dmcls.macls " +
               "                       where   ls.noitru = 1 " +
               "                       and ls.xoa = 0 " +
               "                           and ls.madv ='" + strMaKhoa + "'" +
               "                           and ((ls.namkt||ls.thangkt)::numeric) = " + iThanght.ToString() +
               "                       group by ls.mabn, ls.makb, ls.maba, ls.madt, dmcls.kho " +
               "               ) as a " +
               "               group by a.mabn, a.maba, a.madt " +
               "              ) as cp " +
               "       group by cp.mabn, cp.makh, cp.madt) as cpth ON nt.mabn = cpth.mabn and nt.maba = cpth.makh " +
               " LEFT JOIN " + strBN + " bn on nt.mabn = bn.mabn " +
               " LEFT JOIN " + strDK + " dk on nt.makb = dk.makb and nt.mabn = dk.mabn " +
               " LEFT JOIN " + strDT + " dt on cpth.madt = dt.madt " +
               " WHERE nt.namvien = 1 " +
               "       AND (nt.madv = '" + strMaKhoa + "' OR nt.madv IN (select madvn from " + strKCB + " ck where madvc = '" + strMaKhoa + "')) " +
               "       AND (nt.ravien = 0 OR (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) >= " + iThanght.ToString() + ")) " +
               "       AND (cpth.thuoc != 0 OR cpth.vtth != 0 OR cpth.ha != 0 OR cpth.xn != 0 OR cpth.pt != 0 OR cpth.khac != 0) ";//và cai khac

      DataTable oTable = base.GetTable(strSQL);

      // The netting happens in C#: thuoc 500, thuoctra 50, vtth 200, vtthtra 20 and tong 900
      // become 450, 180 and 830. The WHERE requires a matched cpth row, and its sums come from
      // CASE columns that fall back to 0, so these values are present.
      if (pTruTra == 1)
      {
        foreach (DataRow dr in oTable.Rows)
        {
          dr["thuoc"] = Convert.ToDouble(dr["thuoc"]) - Convert.ToDouble(dr["thuoctra"]);
          dr["vtth"] = Convert.ToDouble(dr["vtth"]) - Convert.ToDouble(dr["vtthtra"]);
          dr["tong"] = Convert.ToDouble(dr["tong"]) - Convert.ToDouble(dr["thuoctra"]) - Convert.ToDouble(dr["vtthtra"]);
        }
      }
      return oTable;
    }

    /// <summary>
    /// Like the monthly cost summary, but the record list comes from a subquery chosen by pRavien,
    /// and line amounts are also limited to pTuNgay–pDenNgay. Return loaixn values 'nkt', 'ttt' and
    /// 'tto' all count. pToaMo also ties pshdxn lines to chungtu documents through sohd.
    /// </summary>
    public DataTable GetBaoCaoTongHopChiPhi(int pTuNgay, int pDenNgay, int pToaMo, int pTruTra, int pTuTruc, int pRavien)
    {
      string strSQL;
      string strToaMo = "";
      string strToaTuTruc = "";
      string strCLS = "";
      string strDMTH = "";
      string strcv = "";
      string strBN;
      string strNT;
      string strDK;
      string strLS;
      string strHD;
      string strDT;
      string strDMCLS;
      string strDMThuoc;
      string strKCB;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strDK = oTableName.tbl_c_psdangky;
        strLS = oTableName.tbl_c_chidinhcls;
        strHD = oTableName.tbl_c_pshdxn;
        strKCB = oTableName.tbl_c_chuyenphong;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strDK = oTableName.tbl_s_psdangky;
        strLS = oTableName.tbl_s_chidinhcls;
        strHD = oTableName.tbl_s_pshdxn;
        strKCB = oTableName.tbl_s_chuyenphong;
      }
      strBN = oTableName.tbl_dmbenhnhan;
      strDT = oTableName.tbl_dmdoituong;
      strDMCLS = oTableName.tbl_dmcls;
      strDMThuoc = oTableName.tbl_dmthuoc;

      // strWhere applies to the outer query, where nt.ravien is the subquery's adjusted value. A
      // record closed in a month after iThanght reads as 0 there, so case 0 treats it as open and
      // case 1 leaves it out.
      string strWhere = "";
      string strsql_tmp = "";
      switch (pRavien)
      {
        // Cases 0 and 1 build the same subquery, which excludes records whose maba appears in
        // chuyenphong with madvc strMaKhoa; they differ only in strWhere.
        case 0: //vẫn đang điều trị
          strWhere = " AND COALESCE(nt.ravien,0) = 0 ";
          // The record month range is BETWEEN iThang03 AND iThanght, inclusive at both ends, e.g.
          // 202312 to 202403. DISTINCT folds rows that the bn and dk joins would repeat.
          strsql_tmp += " SELECT DISTINCT nt.mabn, nt.makb, nt.maba, bn.holot ||' '|| bn.ten AS hoten, bn.diachi, CAST (dk.tuoi AS varchar) ||' ' || ";
          strsql_tmp += "    CASE WHEN dk.dvttuoi = 1 THEN 'T' ";
          strsql_tmp += "         WHEN dk.dvttuoi = 2 THEN 'Th' ";
          strsql_tmp += "         WHEN dk.dvttuoi = 3 THEN    'Ng' END AS tuoi, ";
          strsql_tmp += "    CASE WHEN bn.gioitinh = 1 THEN 'X' ELSE '' END AS nam, ";
          strsql_tmp += "    nt.mathe, nt.ngaybd, nt.ngaykt, nt.ngayvv ::date, nt.ngayrv, ";
          strsql_tmp += "    CASE WHEN nt.ngayrv is NULL THEN(CURRENT_DATE - nt.ngayvv ::date) + 1 ELSE(nt.ngayrv :: date - nt.ngayvv ::date) + 1 END AS songaydt,  ";
          strsql_tmp += "    nt.maicd, nt.kqcdoan,  ";
          strsql_tmp += "    CASE WHEN (nt.ravien != 0 AND((nt.namrv || nt.thangrv)::numeric) > " + iThanght.ToString() + ") THEN 0 ELSE nt.ravien END AS ravien, nt.madv ";
          strsql_tmp += " FROM " + strNT + " nt ";
          strsql_tmp += "    LEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
          strsql_tmp += "    LEFT JOIN current.psdangky dk ON nt.makb = dk.makb AND nt.mabn = dk.mabn ";
          strsql_tmp += " WHERE(nt.namkt || nt.thangkt)::NUMERIC BETWEEN " + iThang03.ToString() + " AND " + iThanght.ToString();
          strsql_tmp += "    AND nt.maba NOT IN (SELECT maba FROM current.chuyenphong WHERE madvc = '" + strMaKhoa + "') ";
          strsql_tmp += "    AND COALESCE(nt.namvien,0) = 1 ";
          break;

        case 1:// điều trị xong
          strWhere = " AND COALESCE(nt.ravien,0) != 0 ";
          strsql_tmp += " SELECT DISTINCT nt.mabn, nt.makb, nt.maba, bn.holot ||' '|| bn.ten AS hoten, bn.diachi, CAST (dk.tuoi AS varchar) ||' ' || ";
          strsql_tmp += "    CASE WHEN dk.dvttuoi = 1 THEN 'T' ";
          strsql_tmp += "         WHEN dk.dvttuoi = 2 THEN 'Th' ";
          strsql_tmp += "         WHEN dk.dvttuoi = 3 THEN    'Ng' END AS tuoi, ";
          strsql_tmp += "    CASE WHEN bn.gioitinh = 1 THEN 'X' ELSE '' END AS nam, ";
          strsql_tmp += "    nt.mathe, nt.ngaybd, nt.ngaykt, nt.ngayvv ::date, nt.ngayrv, ";
          strsql_tmp += "    CASE WHEN nt.ngayrv is NULL THEN(CURRENT_DATE - nt.ngayvv ::date) + 1 ELSE(nt.ngayrv :: date - nt.ngayvv ::date) + 1 END AS songaydt,  ";
          strsql_tmp += "    nt.maicd, nt.kqcdoan,  ";
          strsql_tmp += "    CASE WHEN (nt.ravien != 0 AND((nt.namrv || nt.thangrv)::numeric) > " + iThanght.ToString() + ") THEN 0 ELSE nt.ravien END AS ravien, nt.madv ";
          strsql_tmp += " FROM " + strNT + " nt ";
          strsql_tmp += "    LEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
          strsql_tmp += "    LEFT JOIN current.psdangky dk ON nt.makb = dk.makb AND nt.mabn = dk.mabn ";
          strsql_tmp += " WHERE(nt.namkt || nt.thangkt)::NUMERIC BETWEEN " + iThang03.ToString() + " AND " + iThanght.ToString();
          strsql_tmp += "    AND nt.maba NOT IN (SELECT maba FROM current.chuyenphong WHERE madvc = '" + strMaKhoa + "') ";
          strsql_tmp += "    AND COALESCE(nt.namvien,0) = 1 ";
          break;

        // Case 2 inverts the chuyenphong test and lists only the records reached through
        // chuyenphong rows whose madvc is strMaKhoa.
        case 2:// khoa chuyển đến
          strWhere = " ";
          strsql_tmp += " SELECT DISTINCT nt.mabn, nt.makb, nt.maba, bn.holot ||' '|| bn.ten AS hoten, bn.diachi, CAST (dk.tuoi AS varchar) ||' ' || ";
          strsql_tmp += "    CASE WHEN dk.dvttuoi = 1 THEN 'T' ";
          strsql_tmp += "         WHEN dk.dvttuoi = 2 THEN 'Th' ";
          strsql_tmp += "         WHEN dk.dvttuoi = 3 THEN    'Ng' END AS tuoi, ";
          strsql_tmp += "    CASE WHEN bn.gioitinh = 1 THEN 'X' ELSE '' END AS nam, ";
          strsql_tmp += "    nt.mathe, nt.ngaybd, nt.ngaykt, nt.ngayvv ::date, nt.ngayrv, ";
          strsql_tmp += "    CASE WHEN nt.ngayrv is NULL THEN(CURRENT_DATE - nt.ngayvv ::date) + 1 ELSE(nt.ngayrv :: date - nt.ngayvv ::date) + 1 END AS songaydt,  ";
          strsql_tmp += "    nt.maicd, nt.kqcdoan,  ";
          strsql_tmp += "    CASE WHEN (nt.ravien != 0 AND((nt.namrv || nt.thangrv)::numeric) > " + iThanght.ToString() + ") THEN 0 ELSE nt.ravien END AS ravien, nt.madv ";
          strsql_tmp += " FROM " + strNT + " nt ";
          strsql_tmp += "    LEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
          strsql_tmp += "    LEFT JOIN current.psdangky dk ON nt.makb = dk.makb AND nt.mabn = dk.mabn ";
          strsql_tmp += " WHERE(nt.namkt || nt.thangkt)::NUMERIC BETWEEN " + iThang03.ToString() + " AND " + iThanght.ToString();
          strsql_tmp += "    AND nt.maba IN (SELECT maba FROM current.chuyenphong WHERE madvc = '" + strMaKhoa + "') ";
          strsql_tmp += "    AND COALESCE(nt.namvien,0) = 1 ";

          break;
        // Case 3 applies neither the chuyenphong test nor a ravien filter, so it covers every
        // record in the month range.
        case 3:// tất cả
          strWhere = " ";
          strsql_tmp += " SELECT DISTINCT nt.mabn, nt.makb, nt.maba, bn.holot ||' '|| bn.ten AS hoten, bn.diachi, CAST (dk.tuoi AS varchar) ||' ' || ";
          strsql_tmp += "    CASE WHEN dk.dvttuoi = 1 THEN 'T' ";
          strsql_tmp += "         WHEN dk.dvttuoi = 2 THEN 'Th' ";
          strsql_tmp += "         WHEN dk.dvttuoi = 3 THEN    'Ng' END AS tuoi, ";
          strsql_tmp += "    CASE WHEN bn.gioitinh = 1 THEN 'X' ELSE '' END AS nam, ";
          strsql_tmp += "    nt.mathe, nt.ngaybd, nt.ngaykt, nt.ngayvv ::date, nt.ngayrv, ";
          strsql_tmp += "    CASE WHEN nt.ngayrv is NULL THEN(CURRENT_DATE - nt.ngayvv ::date) + 1 ELSE(nt.ngayrv :: date - nt.ngayvv ::date) + 1 END AS songaydt,  ";
          strsql_tmp += "    nt.maicd, nt.kqcdoan,  ";
          strsql_tmp += "    CASE WHEN (nt.ravien != 0 AND((nt.namrv || nt.thangrv)::numeric) > " + iThanght.ToString() + ") THEN 0 ELSE nt.ravien END AS ravien, nt.madv ";
          strsql_tmp += " FROM " + strNT + " nt ";
          strsql_tmp += "    LEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
          strsql_tmp += "    LEFT JOIN current.psdangky dk ON nt.makb = dk.makb AND nt.mabn = dk.mabn ";
          strsql_tmp += " WHERE(nt.namkt || nt.thangkt)::NUMERIC BETWEEN " + iThang03.ToString() + " AND " + iThanght.ToString();
          strsql_tmp += "    AND COALESCE(nt.namvien,0) = 1 ";
          break;
      }


      // pToaMo 1 adds no line filter. pToaMo 2 drops 'TMO' and toatutruc lines and keeps sohd
      // values of chungtu rows with thanhtoan NULL or empty, dated in the day range and posted in
      // iThanght. pToaMo 3 keeps only 'TMO' lines under the same chungtu test, and 4 keeps
      // toatutruc 1 lines under it. Any other value requires chungtu thanhtoan '1' instead.
      if (pToaMo == 1)
      {
        strToaMo = "";
        strcv = "";
      }
      else if (pToaMo == 2)
      {
        strToaMo = " AND COALESCE(hd.kyhieu,'') != 'TMO' AND coalesce(hd.toatutruc, 0) = 0 ";
        strcv = " AND hd.sohd in ( select sohd " +
                    "		from current.chungtu " +
                    "           where coalesce(thanhtoan,'')= '' " +
                    "           	and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
                    "             and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
                    "             and ((namkt||thangkt)::numeric) =" + iThanght.ToString() + " )";

      }
      else if (pToaMo == 3)
      {
        strToaMo = " AND COALESCE(hd.kyhieu,'') = 'TMO' AND coalesce(hd.toatutruc, 0) = 0 ";
        strcv = " AND hd.sohd in ( select sohd from current.chungtu where coalesce(thanhtoan,'')= '' " +
                "   and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
                "             and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
                "             and ((namkt||thangkt)::numeric) =" + iThanght.ToString() + " )";

      }
      else if (pToaMo == 4)
      {
        strToaTuTruc = " AND coalesce(hd.toatutruc, 0) = 1 ";
        strcv = " AND hd.sohd in ( select sohd " +
                    "		from current.chungtu " +
                    "           where coalesce(thanhtoan,'')= '' " +
                    "           	and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
                    "             and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
                    "             and ((namkt||thangkt)::numeric) =" + iThanght.ToString() + " )";

      }
      else
      {
        strToaMo = "";
        strcv = " AND hd.sohd in ( select sohd " +
                    "		from current.chungtu " +
                    "           where coalesce(thanhtoan,'')= '1' " +
                    "           	and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
                    "             and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
                    "             and ((namkt||thangkt)::numeric) =" + iThanght.ToString() + " )";

      }

      // nt.* carries every column of the chosen record subquery. cpth is built as in the monthly
      // version plus the ngayhd and ngaykcb day ranges, with strToaMo, strToaTuTruc and strcv
      // appended to the pshdxn WHERE in that order.
      strSQL = " SELECT nt.*,  cpth.madt, dt.tendt, " +
               " cpth.thuoc, cpth.vtth, cpth.thuoctra, cpth.vtthtra, cpth.ha, cpth.xn, cpth.pt, cpth.khac, " +
               " (COALESCE(cpth.thuoc,0) + COALESCE(cpth.vtth,0) + COALESCE(cpth.ha,0) + COALESCE(cpth.xn,0) + COALESCE(cpth.pt,0) + COALESCE(cpth.khac,0)) as tong " +

               " FROM ( " + strsql_tmp + " ) nt " +

               " LEFT JOIN " +
               "      (select cp.mabn, cp.makh, cp.madt, sum(cp.thuoc) as thuoc, sum(cp.vtth) as vtth, sum(cp.thuoctra) as thuoctra, sum(cp.vtthtra) as vtthtra, sum(cp.ha) as ha, sum(cp.xn) as xn, sum(cp.pt) as pt, sum(cp.khac) as khac " +
               "       from " +
               "           (select t.mabn, t.makh, t.madt, sum(t.thuoc) as thuoc, sum(t.vtth) as vtth , sum(t.thuoctra) as thuoctra, sum(t.vtthtra) as vtthtra , 0 as ha, 0 as xn, 0 as pt, 0 as khac " +
               "            from (select hd.mabn, hd.makh, hd.madt, " +
               "   			    case when hh.kho ='03'  and hd.loaixn = 'xbb' then sum(hd.thanhtien)  else 0 end as vtth, " +
               "                       case when hh.kho !='03' and hd.loaixn = 'xbb' then sum(hd.thanhtien)  else 0 end as thuoc, " +
               "   			    case when hh.kho ='03'  and hd.loaixn in ('nkt','ttt','tto') then sum(hd.thanhtien)  else 0 end as vtthtra, " +
               "                       case when hh.kho !='03' and hd.loaixn in ('nkt','ttt','tto') then sum(hd.thanhtien)  else 0 end as thuoctra " +
               "	                from " + strHD + " as hd " +
               "                    left outer join " + strDMThuoc + " as hh on hd.mahh = hh.mahh" +
               "                   where   (hd.loaixn = 'xbb' or hd.loaixn = 'nkt' or hd.loaixn = 'ttt' or hd.loaixn = 'tto')      " +
               "		                and hd.noitru = 1 " +
               "                           and hd.xoa = 0 " +
               "                           and hd.madv = '" + strMaKhoa + "'" + strToaMo + strToaTuTruc + strcv +
               "                           and cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
               "                           and cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
               "                           and ((hd.namkt||hd.thangkt)::numeric) = " + iThanght.ToString() +
               "                   group by hd.mabn,hd.makh, hd.madt, hh.kho, hd.loaixn " +
               "               ) as t " +
               "               group by t.mabn, t.makh, t.madt " +

               "             UNION " +
               "             select a.mabn, a.maba as makh, a.madt, 0 as thuoc, 0 as vtth, 0 as thuoctra, 0 as vtthtra, sum(a.ha) as ha, sum(a.xn) as xn, sum(a.pt) as pt, sum(a.khac) as khac " +
               "             from " +
               "             (select ls.mabn, ls.makb, ls.maba, ls.madt, " +
               "                             case when dmcls.kho ='HA' then sum(ls.thanhtien)  else 0 end as ha, " +
               "                             case when dmcls.kho ='XN' then sum(ls.thanhtien)  else 0 end as xn, " +
               "                             case when dmcls.kho ='PT' or dmcls.kho ='TT' then sum(ls.thanhtien)  else 0 end as pt, " +
               "                             case when dmcls.kho !='HA' and dmcls.kho !='XN' and dmcls.kho !='PT' and dmcls.kho !='TT' then sum(ls.thanhtien)  else 0 end as khac " +
               "			                from " + strLS + " as ls" +
               "                        left outer join " + strDMCLS + " as dmcls  on ls.macls = dmcls.macls " +
               "                       where   ls.noitru = 1 " +
               "                       and ls.xoa = 0 " +
               "                           and ls.madv ='" + strMaKhoa + "'" +
               "                           and cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
               "                           and cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
               "                           and ((ls.namkt||ls.thangkt)::numeric) = " + iThanght.ToString() +
               "                       group by ls.mabn, ls.makb, ls.maba, ls.madt, dmcls.kho " +
               "               ) as a " +
               "               group by a.mabn, a.maba, a.madt " +
               "              ) as cp " +
               "       group by cp.mabn, cp.makh, cp.madt) as cpth ON nt.mabn = cpth.mabn and nt.maba = cpth.makh " +
               " LEFT JOIN " + strDT + " dt on cpth.madt = dt.madt " +
               " WHERE (cpth.thuoc != 0 OR cpth.vtth != 0 OR cpth.ha != 0 OR cpth.xn != 0 OR cpth.pt != 0 OR cpth.khac != 0) " + //và cai khac
                strWhere;
      DataTable oTable = base.GetTable(strSQL);
      // Same C# netting as the monthly version; here thuoctra and vtthtra already include the
      // 'ttt' and 'tto' lines.
      if (pTruTra == 1)
      {
        foreach (DataRow dr in oTable.Rows)
        {
          dr["thuoc"] = Convert.ToDouble(dr["thuoc"]) - Convert.ToDouble(dr["thuoctra"]);
          dr["vtth"] = Convert.ToDouble(dr["vtth"]) - Convert.ToDouble(dr["vtthtra"]);
          dr["tong"] = Convert.ToDouble(dr["tong"]) - Convert.ToDouble(dr["thuoctra"]) - Convert.ToDouble(dr["vtthtra"]);
        }
      }
      return oTable;
    }

    /// <summary>
    /// Cost summary that sums pshdxn and chidinhcls lines with no month or day limit. Lines are
    /// grouped with their own madv, and only the strMaKhoa part is kept. pToaMo picks the line
    /// filters, and pTruTra 1 nets the return columns as in the other summaries.
    /// </summary>
    public DataTable GetBaoCaoTongHopChiPhiQTDT(int pToaMo, int pTruTra, int pTuTruc)
    {
      string strSQL;
      string strToaMo = "";
      string strToaTuTruc = "";
      string strBN;
      string strNT;
      string strDK;
      string strLS;
      string strHD;
      string strDT;
      string strDMCLS;
      string strDMThuoc;
      string strKCB;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strDK = oTableName.tbl_c_psdangky;
        strLS = oTableName.tbl_c_chidinhcls;
        strHD = oTableName.tbl_c_pshdxn;
        strKCB = oTableName.tbl_c_chuyenphong;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strDK = oTableName.tbl_s_psdangky;
        strLS = oTableName.tbl_s_chidinhcls;
        strHD = oTableName.tbl_s_pshdxn;
        strKCB = oTableName.tbl_s_chuyenphong;
      }
      strBN = oTableName.tbl_dmbenhnhan;
      strDT = oTableName.tbl_dmdoituong;
      strDMCLS = oTableName.tbl_dmcls;
      strDMThuoc = oTableName.tbl_dmthuoc;

      // pToaMo 1 adds no filter. pToaMo 2 drops 'TMO' and toatutruc lines, 3 keeps only 'TMO'
      // lines and 4 keeps only toatutruc 1 lines, each limited to sohd values of chungtu rows with
      // thanhtoan NULL or empty. Any other value requires thanhtoan '1'. Unlike the dated
      // overload, no chungtu date or month test applies.
      if (pToaMo == 1)
      {
        strToaMo = "";
        strToaTuTruc = "";
      }
      else if (pToaMo == 2)
      {
        strToaMo = " AND COALESCE(hd.kyhieu,'') != 'TMO' AND coalesce(hd.toatutruc, 0) = 0 ";
        strToaTuTruc = " AND hd.sohd in ( select sohd from current.chungtu where coalesce(thanhtoan,'')= '')";
      }
      else if (pToaMo == 3)
      {
        strToaMo = " AND COALESCE(hd.kyhieu,'') = 'TMO' AND coalesce(hd.toatutruc, 0) = 0 ";
        strToaTuTruc = " AND hd.sohd in ( select sohd from current.chungtu where coalesce(thanhtoan,'')= '')";
      }
      else if (pToaMo == 4)
      {
        strToaMo = " AND coalesce(hd.toatutruc, 0) = 1 ";
        strToaTuTruc = " AND hd.sohd in ( select sohd from current.chungtu where coalesce(thanhtoan,'')= '')";
      }
      else
      {
        strToaMo = "";
        strToaTuTruc = " AND hd.sohd in ( select sohd from current.chungtu where coalesce(thanhtoan,'')= '1')";
      }

      // (0||nt.namrv||nt.thangrv) puts a leading zero digit in front, which leaves the number
      // unchanged: "0"+"2024"+"03" is 202403. cpth keeps madv in its grouping, so lines from two
      // departments form two cpth rows, and the test cpth.madv = strMaKhoa keeps only this
      // department's.
      strSQL = " SELECT nt.mabn, nt.makb, nt.maba, bn.holot ||' '|| bn.ten as hoten, bn.diachi, " +
               " CAST (dk.tuoi as varchar) ||' ' || " +
               " CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
               "      WHEN dk.dvttuoi = 2 THEN 'Th' " +
               "      WHEN dk.dvttuoi = 3 THEN 'Ng' " +
               " END  as tuoi, " +
               " CASE WHEN bn.gioitinh = 1 THEN  'X' ELSE '' END as nam, " +
               " nt.mathe, nt.ngaybd, nt.ngaykt, cpth.madt, dt.tendt, nt.ngayvv ::date, nt.ngayrv , " +
               "       CASE WHEN nt.ngayrv is null THEN " +
               "                (CURRENT_DATE - nt.ngayvv ::date) + 1 " +
               "           ELSE " +
               "                (nt.ngayrv :: date - nt.ngayvv ::date) + 1 " +
               "       END as songaydt, " +
               " nt.maicd, nt.kqcdoan, cpth.thuoc, cpth.vtth, cpth.thuoctra, cpth.vtthtra, cpth.ha, cpth.xn, cpth.pt, cpth.khac, " +
               " (COALESCE(cpth.thuoc,0) + COALESCE(cpth.vtth,0) + COALESCE(cpth.ha,0) + COALESCE(cpth.xn,0) + COALESCE(cpth.pt,0) + COALESCE(cpth.khac,0)) as tong, " +
               " case when (nt.ravien != 0 AND ((0||nt.namrv||nt.thangrv)::numeric) > " + iThanght.ToString() + ") then 0 else nt.ravien end as ravien, nt.madv " +
               " FROM " + strNT + " nt " +
               " LEFT JOIN " +
               "      (select cp.mabn, cp.makh, cp.madt, cp.madv, sum(cp.thuoc) as thuoc, sum(cp.vtth) as vtth, sum(cp.thuoctra) as thuoctra, sum(cp.vtthtra) as vtthtra, sum(cp.ha) as ha, sum(cp.xn) as xn, sum(cp.pt) as pt, sum(cp.khac) as khac " +
               "       from " +
               "           (select t.mabn, t.makh, t.madt, t.madv, sum(t.thuoc) as thuoc, sum(t.vtth) as vtth , sum(t.thuoctra) as thuoctra, sum(t.vtthtra) as vtthtra , 0 as ha, 0 as xn, 0 as pt, 0 as khac " +
               "            from (select hd.mabn, hd.makh, hd.madt, hd.madv, " +
               "   			    case when hh.kho ='03'  and hd.loaixn = 'xbb' then sum(hd.thanhtien)  else 0 end as vtth, " +
               "                       case when hh.kho !='03' and hd.loaixn = 'xbb' then sum(hd.thanhtien)  else 0 end as thuoc, " +
               "   			    case when hh.kho ='03'  and hd.loaixn in ('nkt','ttt','tto') then sum(hd.thanhtien)  else 0 end as vtthtra, " +
               "                       case when hh.kho !='03' and hd.loaixn in ('nkt','ttt','tto') then sum(hd.thanhtien)  else 0 end as thuoctra " +
               "	                from " + strHD + " as hd " +
               "                    left outer join " + strDMThuoc + " as hh on hd.mahh = hh.mahh" +
               "                   where   (hd.loaixn = 'xbb' or hd.loaixn = 'nkt' or hd.loaixn = 'ttt' or hd.loaixn = 'tto')      " +
               "		                and hd.noitru = 1 " +
               "                           and hd.xoa = 0 " + strToaMo + strToaTuTruc +
               "                   group by hd.mabn,hd.makh, hd.madt, hh.kho, hd.loaixn, hd.madv " +
               "               ) as t " +
               "               group by t.mabn, t.makh, t.madt, t.madv " +
               "             UNION " +
               "             select a.mabn, a.maba as makh, a.madt, a.madv, 0 as thuoc, 0 as vtth, 0 as thuoctra, 0 as vtthtra, sum(a.ha) as ha, sum(a.xn) as xn, sum(a.pt) as pt, sum(a.khac) as khac " +
               "             from " +
               "             (select ls.mabn, ls.makb, ls.maba, ls.madt, ls.madv, " +
               "                             case when dmcls.kho ='HA' then sum(ls.thanhtien)  else 0 end as ha, " +
               "                             case when dmcls.kho ='XN' then sum(ls.thanhtien)  else 0 end as xn, " +
               "                             case when dmcls.kho ='PT' or dmcls.kho ='TT' then sum(ls.thanhtien)  else 0 end as pt, " +
               "                             case when dmcls.kho !='HA' and dmcls.kho !='XN' and dmcls.kho !='PT' and dmcls.kho !='TT' then sum(ls.thanhtien)  else 0 end as khac " +
               "			                from " + strLS + " as ls" +
               "                        left outer join " + strDMCLS + " as dmcls  on ls.macls = dmcls.macls " +
               "                       where   ls.noitru = 1 " +
               "             and ls.xoa = 0 " +
               "                       group by ls.mabn, ls.makb, ls.maba, ls.madt, dmcls.kho, ls.madv " +
               "               ) as a " +
               "               group by a.mabn, a.maba, a.madt, a.madv " +
               "              ) as cp " +
               "       group by cp.mabn, cp.makh, cp.madt, cp.madv) as cpth ON nt.mabn = cpth.mabn and nt.maba = cpth.makh " +
               " LEFT JOIN " + strBN + " bn on nt.mabn = bn.mabn " +
               " LEFT JOIN " + strDK + " dk on nt.makb = dk.makb and nt.mabn = dk.mabn " +
               " LEFT JOIN " + strDT + " dt on cpth.madt = dt.madt " +
               " WHERE nt.namvien = 1 " +
               "       AND (nt.madv = '" + strMaKhoa + "' OR nt.madv IN (select DISTINCT madvn from " + strKCB + " ck where madvc = '" + strMaKhoa + "')) " +
               "       AND cpth.madv = '" + strMaKhoa + "' " +
               "       AND (nt.ravien = 0 OR (nt.ravien != 0 AND ((0||nt.namrv||nt.thangrv)::numeric) >= " + iThanght.ToString() + ")) " +
               "       AND (cpth.thuoc != 0 OR cpth.vtth != 0 OR cpth.ha != 0 OR cpth.xn != 0 OR cpth.pt != 0 OR cpth.khac != 0) ";//và cai khac

      DataTable oTable = base.GetTable(strSQL);

      // Nets thuoctra and vtthtra out of thuoc, vtth and tong row by row, the same way as
      // GetBaoCaoTongHopChiPhi.
      if (pTruTra == 1)
      {
        foreach (DataRow dr in oTable.Rows)
        {
          dr["thuoc"] = Convert.ToDouble(dr["thuoc"]) - Convert.ToDouble(dr["thuoctra"]);
          dr["vtth"] = Convert.ToDouble(dr["vtth"]) - Convert.ToDouble(dr["vtthtra"]);
          dr["tong"] = Convert.ToDouble(dr["tong"]) - Convert.ToDouble(dr["thuoctra"]) - Convert.ToDouble(dr["vtthtra"]);
        }
      }
      return oTable;
    }

    /// <summary>
    /// Lists the billable lines of one record (pMaBN, pMaBA) for pMaDV in one month and day range.
    /// The first part gives pshdxn items with a positive net quantity; the second gives chidinhcls
    /// lines with a positive amount. Every line carries a numbered category text in diengiai.
    /// </summary>
    public DataTable GetBaoCaoTongHopChiPhi_ChiTiet(string pMaBA, string pMaBN, string pMaDV, string pThangKT, string pNamKT, int pTuNgay, int pDenNgay, string pTatCa, string pTinhPhi)
    {
      DataTable oTable;
      pMaBA = SqlText(pMaBA);
      pMaBN = SqlText(pMaBN);
      pMaDV = SqlText(pMaDV);
      // The maubhyt.tenhh setting decides how the item name is composed: 0 or 1 gives the name
      // alone, 2 gives tenhc (tenhh), 3 gives tenhh hamluong, 4 gives tenhc hamluong (tenhh), and
      // 5 gives tenhc (tenhh hamluong). Other values fall back to tenhc (tenhh). The inner query
      // COALESCEs every part to '', so no part can turn the concatenation NULL.
      int iGoiHH = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("maubhyt.tenhh"));
      string strGoiHH = "";
      switch (iGoiHH)
      {
        case 0:
        case 1:
          strGoiHH = " t.tenhh ";
          break;
        case 2:
          strGoiHH = " t.tenhc || ' (' || t.tenhh || ')' ";
          break;
        case 3:
          strGoiHH = " t.tenhh || ' ' || t.hamluong ";
          break;
        case 4:
          strGoiHH = " t.tenhc || ' ' || t.hamluong || ' (' || t.tenhh || ')' ";
          break;
        case 5:
          strGoiHH = " t.tenhc || ' (' || t.tenhh || ' ' || t.hamluong || ')' ";
          break;
        default:
          strGoiHH = " t.tenhc || ' (' || t.tenhh || ') ' ";
          break;
      }

      // pNamKT + pThangKT is pasted as one number, so the month needs two digits: "2024"+"03"
      // gives 202403. pTatCa and pTinhPhi follow the day condition directly, so each must be empty
      // or a complete " AND …" condition. The outer group nets slx−slt and thanhtienx−thanhtient
      // per item and price, and HAVING drops items returned in full: 10 issued and 3 returned
      // leaves 7, while 5 and 5 leaves nothing.
      string strsql = " select t.mabn, t.makh as maba, t.madt, t.mahh, " + strGoiHH + " as tenhh , t.dvt, sum(slx-slt) as soluong, " +
           "      t.giaban as dongia,sum(thanhtienx-thanhtient) as thanhtien, t.diengiai " +
           "     from ( " +
           "     select hd.mabn, hd.makh , hd.madt, hh.mahh, COALESCE(hh.tenhh,'') as tenhh, COALESCE(hh.dvt,'') as dvt, COALESCE(hh.tenhc,'') as tenhc, COALESCE(hh.hamluong,'') as hamluong, hd.giaban, " +
           "         case when hd.loaixn = 'xbb'  then sum(hd.soluong)  else 0 end as slx, " +
           "         case when hd.loaixn in ('nkt','ttt','tto') then sum(hd.soluong)  else 0 end as slt, " +
           "         case when hd.loaixn = 'xbb'  then sum(hd.thanhtien)  else 0 end as thanhtienx, " +
           "         case when hd.loaixn in ('nkt','ttt','tto') then sum(hd.thanhtien)  else 0 end as thanhtient, " +
           "         case when hh.kho = '03' then '02. Vật tư' " +
           "              when hh.kho !='03' then '01. Thuốc' " +
           "              else '' end as diengiai " +
           "     from current.pshdxn as hd " +
           "          left outer join current.dmthuoc as hh on hd.mahh = hh.mahh" +
           "     where (hd.loaixn = 'xbb' or hd.loaixn = 'nkt' or hd.loaixn = 'ttt' or hd.loaixn = 'tto') " +
           "         and hd.noitru = 1 " +
           "         and hd.xoa = 0 " +
           "         and hd.madv = '" + pMaDV + "' AND coalesce(hd.toatutruc, 0) = 0 " +
           "         and ((hd.namkt||hd.thangkt)::numeric) = " + pNamKT + pThangKT +
           "        and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
           "        and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) + pTatCa + pTinhPhi +
           "    group by hd.mabn,hd.makh, hd.madt, hh.kho, hd.loaixn, hh.mahh, hh.tenhh, hh.dvt, hd.giaban, hh.tenhc, hh.hamluong " +
           "         ) as t " +
           "     where mabn ='" + pMaBN + "' " +
           "         and makh ='" + pMaBA + "' " +
           "     group by t.mabn, t.makh, t.madt, t.mahh, t.tenhh, t.dvt, t.giaban, t.diengiai, t.tenhc, t.hamluong " +
           "     having sum(slx-slt) > 0 " +
           "     union  all " +
           "     select ls.mabn, ls.maba, ls.madt, ls.macls as mahh, dmcls.tencls as tenhh, dmcls.dvt, ls.soluong,ls.dongia, " +
         "         ls.thanhtien, " +
           "         case when dmcls.kho ='HA' then '03. Hình ảnh'  " +
           "              when dmcls.kho ='XN' then '04. Xét nghiệm'  " +
           "              when dmcls.kho ='PT' or dmcls.kho ='TT' then '05. Phẫu thuật - thủ thuật'  " +
           "              when dmcls.kho !='HA' and dmcls.kho !='XN' and dmcls.kho !='PT' and dmcls.kho !='TT'  " +
           "              then '06. Khác'  else '' end as diengiai " +
           "     from current.chidinhcls as ls " +
           "         left outer join current.dmcls as dmcls  on ls.macls = dmcls.macls " +
         "     where   ls.noitru = 1 " +
         "         and ls.xoa = 0 " +
         "         and ls.madv ='" + pMaDV + "' " +
         "         and ((ls.namkt||ls.thangkt)::numeric) = " + pNamKT + pThangKT +
         "         and ls.thanhtien > 0 " +
           "         and mabn ='" + pMaBN + "' " +
           "         and maba ='" + pMaBA + "'" +
         "        and cast(to_char(ngaykcb, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
         "        and cast(to_char(ngaykcb, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay);

      oTable = base.GetTable(strsql);
      return oTable;
    }

    /// <summary>
    /// Same two-part line list for one record, but the pshdxn and chidinhcls lines are not limited
    /// by department, month or day. Only the record keys, noitru, xoa, toatutruc 0 and the
    /// pTatCa/pTinhPhi fragments restrict them.
    /// </summary>
    public DataTable GetBaoCaoTongHopChiPhiQTDT_ChiTiet(string pMaBA, string pMaBN, string pMaDV, string pThangKT, string pNamKT, int pTuNgay, int pDenNgay, string pTatCa, string pTinhPhi)
    {
      DataTable oTable;
      pMaBA = SqlText(pMaBA);
      pMaBN = SqlText(pMaBN);
      // Same name-format setting and mapping as in GetBaoCaoTongHopChiPhi_ChiTiet; only the
      // fallback text differs, lacking the trailing space.
      int iGoiHH = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("maubhyt.tenhh"));
      string strGoiHH = "";
      switch (iGoiHH)
      {
        case 0:
        case 1:
          strGoiHH = " t.tenhh ";
          break;
        case 2:
          strGoiHH = " t.tenhc || ' (' || t.tenhh || ')' ";
          break;
        case 3:
          strGoiHH = " t.tenhh || ' ' || t.hamluong ";
          break;
        case 4:
          strGoiHH = " t.tenhc || ' ' || t.hamluong || ' (' || t.tenhh || ')' ";
          break;
        case 5:
          strGoiHH = " t.tenhc || ' (' || t.tenhh || ' ' || t.hamluong || ')' ";
          break;
        default:
          strGoiHH = " t.tenhc || ' (' || t.tenhh || ')' ";
          break;
      }
      // Items are grouped per mahh, name parts and giaban, so one item sold at two prices yields
      // two rows. The HAVING keeps only items whose issued quantity exceeds the returned quantity.
      string strsql = " select t.mabn, t.makh as maba, t.madt, t.mahh, " + strGoiHH + " as tenhh ,  t.dvt, sum(slx-slt) as soluong, " +
           "      t.giaban as dongia,sum(thanhtienx-thanhtient) as thanhtien, t.diengiai " +
           "     from ( " +
           "     select hd.mabn, hd.makh , hd.madt, hh.mahh, COALESCE(hh.tenhh,'') as tenhh, COALESCE(hh.dvt,'') as dvt, COALESCE(hh.tenhc,'') as tenhc, COALESCE(hh.hamluong,'') as hamluong, hd.giaban, " +
           "         case when hd.loaixn = 'xbb'  then sum(hd.soluong)  else 0 end as slx, " +
           "         case when hd.loaixn in ('nkt','ttt','tto') then sum(hd.soluong)  else 0 end as slt, " +
           "         case when hd.loaixn = 'xbb'  then sum(hd.thanhtien)  else 0 end as thanhtienx, " +
           "         case when hd.loaixn in ('nkt','ttt','tto')  then sum(hd.thanhtien)  else 0 end as thanhtient, " +
           "         case when hh.kho = '03' then '02. Vật tư' " +
           "              when hh.kho !='03' then '01. Thuốc' " +
           "              else '' end as diengiai " +
           "     from current.pshdxn as hd " +
           "          left outer join current.dmthuoc as hh on hd.mahh = hh.mahh" +
           "     where (hd.loaixn = 'xbb' or hd.loaixn = 'nkt' or hd.loaixn = 'ttt' or hd.loaixn = 'tto') " +
           "         and hd.noitru = 1 " +
           "         and hd.xoa = 0 " +
           "         AND coalesce(hd.toatutruc, 0) = 0 " + pTatCa + pTinhPhi +
           "    group by hd.mabn,hd.makh, hd.madt, hh.kho, hd.loaixn, hh.mahh, hh.tenhh, hh.dvt, hd.giaban, hh.tenhc, hh.hamluong " +
           "         ) as t " +
           "     where mabn ='" + pMaBN + "' " +
           "         and makh ='" + pMaBA + "' " +
           "     group by t.mabn, t.makh, t.madt, t.mahh, t.tenhh, t.dvt, t.giaban, t.diengiai, t.tenhc, t.hamluong " +
           "     having sum(slx-slt) > 0 " +
           "    union  all " +
           "     select ls.mabn, ls.maba, ls.madt, ls.macls as mahh, dmcls.tencls as tenhh, dmcls.dvt, ls.soluong,ls.dongia, " +
         "         ls.thanhtien, " +
           "         case when dmcls.kho ='HA' then '03. Hình ảnh'  " +
           "              when dmcls.kho ='XN' then '04. Xét nghiệm'  " +
           "              when dmcls.kho ='PT' or dmcls.kho ='TT' then '05. Phẫu thuật - thủ thuật'  " +
           "              when dmcls.kho !='HA' and dmcls.kho !='XN' and dmcls.kho !='PT' and dmcls.kho !='TT'  " +
           "              then '06. Khác'  else '' end as diengiai " +
           "     from current.chidinhcls as ls " +
           "         left outer join current.dmcls as dmcls  on ls.macls = dmcls.macls " +
         "     where   ls.noitru = 1 " +
         "         and ls.xoa = 0 " +
         "         and ls.thanhtien > 0 " +
           "         and mabn ='" + pMaBN + "' " +
           "         and maba ='" + pMaBA + "'";

      oTable = base.GetTable(strsql);
      return oTable;
    }

    /// <summary>
    /// Builds one row per bnnoitru record of pMaDV with namvien 1 and no tiepnhan mark. Each row
    /// combines net pshdxn amounts, chidinhcls amounts and congno sums, split into _bh1 (toacon 0)
    /// and _bh2 (toacon 2) parts and by the bhyt values of the line and of dmdoituong. All joins
    /// name current.* tables.
    /// </summary>
    public DataTable GetBaoCaoTamUng(string pMaBN, string pMaBA, string pMaKB, string pMaDV
    , int pThangHT, int pLui03Thang)
    {
      DataTable oTable;

      string strsql = "";
      string strBN;
      string strNT;
      string strDK;
      string strPSDangKy;
      string strLS;
      string strCT;
      string strCL;
      string strHD;
      string strDMCLS;
      string strKhoThuoc;
      pMaDV = SqlText(pMaDV);
      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strCL = oTableName.tbl_c_congno;
        strCT = oTableName.tbl_c_chungtu;
        strHD = oTableName.tbl_c_pshdxn;
        strLS = oTableName.tbl_c_chidinhcls;
        strDK = oTableName.tbl_c_psdangky;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strCL = oTableName.tbl_s_congno;
        strCT = oTableName.tbl_s_chungtu;
        strHD = oTableName.tbl_s_pshdxn;
        strLS = oTableName.tbl_s_chidinhcls;
        strDK = oTableName.tbl_s_psdangky;
      }

      strBN = oTableName.tbl_dmbenhnhan;
      strPSDangKy = oTableName.tbl_dmdoituong;
      strKhoThuoc = oTableName.tbl_dmkho;
      strDMCLS = oTableName.tbl_dmcls;
      string strSQlNTLV = "";
      // Setting nt.xemtamung 1 lists records that are open or were closed in the report month,
      // e.g. 202403; any other value lists open records only. The fragment is appended to each
      // subquery and to the outer WHERE, so the sums and the list cover the same records.
      if (Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("nt.xemtamung")) == 1)
        strSQlNTLV = " AND (nt.ravien = 0 OR (nt.ravien != 0 AND (nt.namrv||nt.thangrv)::numeric = " + iThanght.ToString() + " )) ";
      else
        strSQlNTLV = " AND nt.ravien = 0 ";

      // Each tienthuoc column nets pshdxn lines whose kyhieu is empty: the first sum takes 'xbb',
      // the only value the WHERE leaves outside 'nkt' and 'ttt', and the second subtracts 'nkt'
      // and 'ttt'. Take an 'xbb' line with thanhtien 100, thanhtienbhyt 80, hd.bhyt 1, dt.bhyt 1,
      // stent other than 2 and toacon 0: it adds 100 to tienthuoc_bh1, 80 to tienthuoc_bh_bh1 and
      // 20 to tienthuoc_tpcl_bh1. tongtp adds the drug tp and tpcl amounts to the service tp and
      // cl amounts.
      strsql += @"  SELECT nt.mabn, nt.makb, nt.maba, bn.holot ||' '|| bn.ten as hoten, bn.diachi,
                            COALESCE(nt.ptthu,0) as ptthu, COALESCE(tcon.ptthu,0) AS ptthu_bh2, CAST (dk.tuoi as varchar) ||' ' ||
                            CASE WHEN dk.dvttuoi = 1 THEN 'T' WHEN dk.dvttuoi = 2 THEN 'Th' WHEN dk.dvttuoi = 3 THEN 'Ng' END as tuoi,
                            CASE WHEN bn.gioitinh = 1 THEN 'X' ELSE '' END as nam, nt.mathe, nt.themoi,  nt.macc, nt.tuyen, dk.tienthu, nt.madt, dt.tendt,
                            dt.bhyt, nt.ngayvv ::date, nt.ngayrv::date , nt.maicd, nt.kqcdoan,
                            nt.ravien, nt.madv, 
                              COALESCE(cn.tamung,0) as tamung, 
                              COALESCE(cn.thu,0) as thu, 
                              COALESCE(cn.hoanung,0) as hoanung,  
                              (COALESCE(t.tienthuoc_bh1,0) + COALESCE(t.tienthuoc_bh2,0)) as tongthuoc,   
                              (COALESCE(t.tienthuoc_tp_bh1,0) + COALESCE(t.tienthuoc_tp_bh2,0)) as tienthuoct_tp, 
                              (COALESCE(t.tienthuoc_bh_bh1,0) + COALESCE(t.tienthuoc_bh_bh2,0)) as tienthuoc_bh,
                              (COALESCE(t.tienthuoc_mp_bh1,0) + COALESCE(t.tienthuoc_mp_bh2,0)) as tienthuoc_mp,
                              COALESCE(cls.tiencls,0) as tongcls,
                              (COALESCE(cls.tiencls_tp_bh1,0) + COALESCE(cls.tiencls_tp_bh2,0)) as tongcls_tp, 
                              (COALESCE(cls.tiencls_cl_bh1,0) + COALESCE(cls.tiencls_cl_bh2,0)) as tongcls_cl, 
                              (COALESCE(cls.tiencls_bh_bh1,0) + COALESCE(cls.tiencls_bh_bh2,0)) as tongcls_bh, 
                              COALESCE(cls.tiencls_mg,0) as tongcls_mg, 
                              COALESCE(cls.tiencls_giam,0) as tongcls_giam,  
                              (COALESCE(t.tienthuoc_stent2_bh1,0)  + COALESCE(t.tienthuoc_stent2_bh2,0) ) as stent2,   
                              (COALESCE(t.tienthuoc_bh1,0) + COALESCE(t.tienthuoc_bh2,0)) +  COALESCE(cls.tiencls,0) as tongcp,   
                              (COALESCE(t.tienthuoc_bh_bh1,0) + COALESCE(t.tienthuoc_bh_bh2,0)) + (COALESCE(cls.tiencls_bh_bh1,0) + COALESCE(cls.tiencls_bh_bh2,0)) as tongbh,
                              (COALESCE(t.tienthuoc_bh_bh1,0) + COALESCE(cls.tiencls_bh_bh1,0)) AS tongbh1,
                              (COALESCE(t.tienthuoc_bh_bh2,0) + COALESCE(cls.tiencls_bh_bh2,0)) AS tongbh2,
                              (COALESCE(t.tienthuoc_mp_bh1,0) + COALESCE(t.tienthuoc_mp_bh2,0)) + COALESCE(cls.tiencls_giam,0) as tongmg ,   
                              (COALESCE(t.tienthuoc_tp_bh1,0) + COALESCE(t.tienthuoc_tp_bh2,0)) + 
                              (COALESCE(cls.tiencls_tp_bh1,0) + COALESCE(cls.tiencls_tp_bh2,0)) + 
                              (COALESCE(cls.tiencls_cl_bh1,0) + COALESCE(cls.tiencls_cl_bh2,0)) +
                              (COALESCE(t.tienthuoc_tpcl_bh1,0) + COALESCE(t.tienthuoc_tpcl_bh2,0)) AS tongtp,  
                              cast(0 as numeric) as bntra, 
                              cast(0 as numeric) as bntrabhyt, 
                              cast(0 as numeric) as thanhbhyt, 
                              cast(0 as numeric) as conlai, 
                              cast(0 as numeric) as conno,
                              cast(0 as numeric) as bnno, 
                              cast(0 as numeric) as bvno
                        FROM current.bnnoitru nt
                            LEFT JOIN 
                            ( 
                                SELECT hd.mabn, hd.makh, 
                                        COALESCE(sum(case when hd.loaixn NOT IN ('nkt','ttt') AND hd.toacon = 0 then hd.thanhtien else 0 end),0) 
	                                    - COALESCE(sum(case when hd.loaixn IN ('nkt','ttt') AND hd.toacon = 0 then hd.thanhtien else 0 end),0) as tienthuoc_bh1,
    
 	                                    COALESCE(sum(case when hd.loaixn NOT IN ('nkt','ttt') and (hd.bhyt = 0 OR dt.bhyt = 0) AND hd.toacon = 0 then hd.thanhtien else 0 end),0)
  	                                    - COALESCE( sum(case when hd.loaixn IN ('nkt','ttt') and (hd.bhyt = 0 OR dt.bhyt = 0) AND hd.toacon = 0 then hd.thanhtien else 0 end),0) as tienthuoc_tp_bh1, 
      
 	                                    COALESCE(sum(case when hd.loaixn NOT IN ('nkt','ttt') and hd.bhyt = 1 AND dt.bhyt IN (1,2) AND hd.toacon = 0 AND COALESCE(hd.thanhtienbhyt,0) > 0 then (COALESCE(hd.thanhtien,0) - COALESCE(hd.thanhtienbhyt,0)) else 0 end),0)
 	                                    - COALESCE(sum(case when hd.loaixn IN ('nkt','ttt') and hd.bhyt = 1 AND dt.bhyt IN (1,2) AND hd.toacon = 0 AND COALESCE(hd.thanhtienbhyt,0) > 0 then (COALESCE(hd.thanhtien,0) - COALESCE(hd.thanhtienbhyt,0)) else 0 end),0) as tienthuoc_tpcl_bh1,    
  
 	                                    COALESCE(sum(case when hd.loaixn NOT IN ('nkt','ttt') and hd.bhyt = 1 AND dt.bhyt IN(1, 2) AND COALESCE(th.stent, 0) != 2 AND hd.toacon = 0 then  (CASE WHEN COALESCE(hd.thanhtienbhyt,0) > 0 THEN hd.thanhtienbhyt ELSE hd.thanhtien END) ELSE 0 END),0)
  	                                    - COALESCE(sum(case when hd.loaixn IN ('nkt','ttt') and hd.bhyt = 1 AND dt.bhyt IN(1, 2) AND COALESCE(th.stent, 0) != 2 AND hd.toacon = 0 then (CASE WHEN COALESCE(hd.thanhtienbhyt,0) > 0 THEN hd.thanhtienbhyt ELSE hd.thanhtien END) ELSE 0 END),0) as tienthuoc_bh_bh1,
   
                                        COALESCE(sum(case when hd.loaixn NOT IN ('nkt','ttt') and hd.bhyt = 1 AND dt.bhyt IN(1, 2) AND COALESCE(hd.thanhtienbhyt, 0) > 0 AND COALESCE(th.stent, 0) = 2 AND hd.toacon = 0 then hd.thanhtienbhyt else 0 end),0)
  	                                    - COALESCE(sum(case when hd.loaixn IN ('nkt','ttt') and hd.bhyt = 1 AND dt.bhyt IN(1, 2) AND COALESCE(hd.thanhtienbhyt, 0) > 0 AND COALESCE(th.stent, 0) = 2 AND hd.toacon = 0 then hd.thanhtienbhyt else 0 end),0) as tienthuoc_stent2_bh1, 

   	                                    COALESCE(sum(case when hd.loaixn NOT IN ('nkt','ttt') and dt.bhyt = 3 AND hd.toacon = 0 then hd.thanhtien else 0 end),0)
  	                                    - COALESCE(sum(case when hd.loaixn IN ('nkt','ttt') and dt.bhyt = 3 AND hd.toacon = 0 then hd.thanhtien else 0 end),0) as tienthuoc_mp_bh1,    
    
                                        COALESCE(sum(case when hd.loaixn NOT IN ('nkt','ttt') AND hd.toacon = 2 then hd.thanhtien else 0 end),0) 
	                                    - COALESCE(sum(case when hd.loaixn IN ('nkt','ttt') AND hd.toacon = 2 then hd.thanhtien else 0 end),0) as tienthuoc_bh2,
    
 	                                    COALESCE(sum(case when hd.loaixn NOT IN ('nkt','ttt') and (hd.bhyt = 0 OR dt.bhyt = 0) AND hd.toacon = 2 then hd.thanhtien else 0 end),0)
  	                                    - COALESCE( sum(case when hd.loaixn IN ('nkt','ttt') and (hd.bhyt = 0 OR dt.bhyt = 0) AND hd.toacon = 2 then hd.thanhtien else 0 end),0) as tienthuoc_tp_bh2, 
      
 	                                    COALESCE(sum(case when hd.loaixn NOT IN ('nkt','ttt') and hd.bhyt = 1 AND dt.bhyt IN (1,2) AND hd.toacon = 2 AND COALESCE(hd.thanhtienbhyt,0) > 0 then (COALESCE(hd.thanhtien,0) - COALESCE(hd.thanhtienbhyt,0)) else 0 end),0)
 	                                    - COALESCE(sum(case when hd.loaixn IN ('nkt','ttt') and hd.bhyt = 1 AND dt.bhyt IN (1,2) AND hd.toacon = 2 AND COALESCE(hd.thanhtienbhyt,0) > 0 then (COALESCE(hd.thanhtien,0) - COALESCE(hd.thanhtienbhyt,0)) else 0 end),0) as tienthuoc_tpcl_bh2,    
  
 	                                    COALESCE(sum(case when hd.loaixn NOT IN ('nkt','ttt') and hd.bhyt = 1 AND dt.bhyt IN(1, 2) AND COALESCE(th.stent, 0) != 2 AND hd.toacon = 2 then (CASE WHEN COALESCE(hd.thanhtienbhyt,0) > 0 THEN hd.thanhtienbhyt ELSE hd.thanhtien END) ELSE 0 END),0)
  	                                    - COALESCE(sum(case when hd.loaixn IN ('nkt','ttt') and hd.bhyt = 1 AND dt.bhyt IN(1, 2) AND COALESCE(th.stent, 0) != 2 AND hd.toacon = 2 then (CASE WHEN COALESCE(hd.thanhtienbhyt,0) > 0 THEN hd.thanhtienbhyt ELSE hd.thanhtien END) ELSE 0 END),0) as tienthuoc_bh_bh2,
   
                                        COALESCE(sum(case when hd.loaixn NOT IN ('nkt','ttt') and hd.bhyt = 1 AND dt.bhyt IN(1, 2) AND COALESCE(hd.thanhtienbhyt, 0) > 0 AND COALESCE(th.stent, 0) = 2 AND hd.toacon = 2 then hd.thanhtienbhyt else 0 end),0)
  	                                    - COALESCE(sum(case when hd.loaixn IN ('nkt','ttt') and hd.bhyt = 1 AND dt.bhyt IN(1, 2) AND COALESCE(hd.thanhtienbhyt, 0) > 0 AND COALESCE(th.stent, 0) = 2 AND hd.toacon = 2 then hd.thanhtienbhyt else 0 end),0) as tienthuoc_stent2_bh2, 

   	                                    COALESCE(sum(case when hd.loaixn NOT IN ('nkt','ttt') and dt.bhyt = 3 AND hd.toacon = 2 then hd.thanhtien else 0 end),0)
  	                                    - COALESCE(sum(case when hd.loaixn IN ('nkt','ttt') and dt.bhyt = 3 AND hd.toacon = 2 then hd.thanhtien else 0 end),0) as tienthuoc_mp_bh2
  
                                      FROM current.pshdxn as hd
                                          LEFT JOIN current.dmthuoc th ON hd.mahh = th.mahh
                                          LEFT JOIN current.bnnoitru nt ON hd.mabn = nt.mabn AND hd.makh = nt.maba
                                          LEFT JOIN current.dmdoituong dt ON hd.madt = dt.madt
                                      WHERE hd.noitru = 1
                                          AND hd.xoa = 0
                                          AND hd.loaixn IN ('xbb','nkt','ttt')
                                          AND coalesce(hd.kyhieu,'')=''
                                          AND nt.namvien = 1";

      // Each subquery repeats the department and strSQlNTLV tests on its own bnnoitru join, so it
      // aggregates only records the outer query can list. For chidinhcls, tiencls sums all lines
      // and _tp takes lines where either bhyt flag is 0. _cl multiplies a positive chenhlech by
      // soluong, and _bh multiplies giabh by soluong, split by toacon 0 or 2. A line with soluong
      // 2, giabh 30 and chenhlech 5 adds 60 to _bh and 10 to _cl.
      strsql += @" AND COALESCE(nt.madv, '') = '" + pMaDV + "' " + strSQlNTLV +

                  @"           group by hd.mabn, hd.makh
                            ) as t ON nt.maba = t.makh and nt.mabn = t.mabn
  
                            LEFT JOIN 
                            (
                                SELECT ls.mabn, ls.maba, sum(ls.thanhtien) as tiencls,      
                                    sum(case when (dt.bhyt = 0 OR ls.bhyt = 0) AND ls.toacon = 0 then ls.thanhtien else 0 END) as tiencls_tp_bh1,           	                        
                                    sum(case when dt.bhyt IN (1,2) and ls.bhyt = 1 AND ls.toacon = 0 AND COALESCE(ls.chenhlech,0) > 0 then (COALESCE(ls.chenhlech,0)*ls.soluong) ELSE 0 END) as tiencls_cl_bh1,                                
                                    sum(case when dt.bhyt IN (1,2) and ls.bhyt = 1 AND ls.toacon = 0 then ls.giabh * ls.soluong ELSE 0 END) as tiencls_bh_bh1, 
                                    sum(case when (dt.bhyt = 0 OR ls.bhyt = 0) AND ls.toacon = 2 then ls.thanhtien else 0 END) as tiencls_tp_bh2,        
                                    sum(case when dt.bhyt IN (1,2) and ls.bhyt = 1 AND ls.toacon = 2  AND COALESCE(ls.chenhlech,0) > 0 THEN (COALESCE(ls.chenhlech,0)*ls.soluong) ELSE 0 END) as tiencls_cl_bh2, 
                                    sum(case when dt.bhyt IN (1,2) and ls.bhyt = 1 AND ls.toacon = 2 THEN ls.giabh*ls.soluong ELSE 0 END) AS tiencls_bh_bh2,        
                                    sum(case when dt.bhyt = 3 then ls.thanhtien else 0 end) as tiencls_mg,
                                    sum(case when dt.bhyt = 3 then ls.thanhtienmg else 0 end) as tiencls_giam
                                FROM current.chidinhcls as ls
                                    LEFT JOIN current.dmdoituong as dt on ls.madt = dt.madt
                                    LEFT JOIN current.bnnoitru nt ON ls.mabn = nt.mabn AND ls.maba = nt.maba
                                WHERE ls.noitru = 1
                                    AND ls.xoa = 0
                                    AND nt.namvien = 1";
      // tiencls_mg and tiencls_giam take thanhtien and thanhtienmg of lines whose dt.bhyt is 3,
      // and tongmg adds the giam part to the drug _mp columns.
      strsql += @" AND COALESCE(nt.madv, '') = '" + pMaDV + "' " + strSQlNTLV +

                  @"           GROUP BY ls.mabn, ls.maba 
                            ) cls ON nt.maba = cls.maba and nt.mabn = cls.mabn  
                            LEFT JOIN 
                            (
                                select c.mabn, c.maba, sum(COALESCE(c.tamung,0)) as tamung, sum(COALESCE(c.thu,0)) as thu , sum(COALESCE(c.chi,0)) as hoanung
	                            FROM 
	 		                            ( 
                                        SELECT distinct cn.*
                                        FROM current.congno as cn
                                            LEFT JOIN current.bnnoitru nt ON cn.mabn = nt.mabn
                                            AND cn.maba = nt.maba
                                            WHERE COALESCE(cn.xoa,0) = 0
                                            AND nt.namvien = 1";
      // DISTINCT cn.* folds the congno rows that the bnnoitru join would repeat when several
      // records share mabn and maba, so each congno row is summed once. tamung, thu and chi are
      // then totalled per mabn and maba, with chi returned as hoanung.
      strsql += @" AND COALESCE(nt.madv, '') = '" + pMaDV + "' " + strSQlNTLV +

                @") as c
                                    WHERE coalesce(c.xoa, 0) = 0 GROUP BY c.mabn, c.maba 
		                    ) cn ON nt.maba = cn.maba and nt.mabn = cn.mabn  
                            LEFT JOIN current.dmbenhnhan bn on nt.mabn = bn.mabn
                            LEFT JOIN current.psdangky dk on nt.makb = dk.makb and nt.mabn = dk.mabn
                            LEFT JOIN current.dmdoituong dt on dk.madt = dt.madt
                            LEFT JOIN CURRENT.ttcon tcon ON tcon.mabnme = nt.mabn AND tcon.makbme = nt.makb AND tcon.mabame = nt.maba
                            WHERE nt.namvien = 1
                                  AND COALESCE(dk.tiepnhan,'') = ''";
      // The outer query takes the dmdoituong class from psdangky and ptthu_bh2 from ttcon through
      // mabnme, makbme and mabame. The columns bntra to bvno come back as numeric zeros in every
      // row.
      strsql += @" AND COALESCE(nt.madv, '') = '" + pMaDV + "' " + strSQlNTLV;

      oTable = base.GetTable(strsql);
      return oTable;

    }

    public DataTable GetChungTuVienPhi(string pMaBN, string pMaBA, string pLoai)
    {
      string strTC = "";
      string strSQL = "";
      pMaBN = SqlText(pMaBN);
      pMaBA = SqlText(pMaBA);
      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
        strTC = oTableName.tbl_c_thuchi;
      else
        strTC = oTableName.tbl_s_thuchi;
      // Lists thuchi rows of one mabn and makb with xoa 0. pLoai is pasted inside "loai in (…)",
      // so it must be a comma list of SQL literals. ngayct is returned as dd/MM/yyyy HH24:MI:SS
      // text, while the ORDER BY still sorts on the stored timestamp.
      strSQL = " select quyen, khct, soct, to_char(ngayct, 'dd/MM/yyyy HH24:MI:SS') as ngay, thucthu as thanhtien, nguoigiao as nguoinop, lydo, taikhoan as nguoilap from " + strTC + " tc " +
               "  where mabn = '" + pMaBN + "' " +
               "        and makb = '" + pMaBA + "' " +
               "        and xoa = 0 " +
               "        and loai in (" + pLoai + ") order by ngayct, quyen, khct, soct";
      return base.GetTable(strSQL);
    }


    //BK_CLS_KHO
    public DataTable GetChiDinhCLSTheoKho(int pTongHop)
    {
      // Lists chidinhcls lines of strMaKhoa for the report month, grouped per mabn, maba, item and
      // unit price, with name, age and mathe from psdangky. pTongHop picks the dath filter: a
      // negative value takes all lines, 0 takes lines with dath NULL or 0, and a positive value
      // takes lines with dath above 0.
      string strSQL = "";
      string strLS;
      string strDM;
      string strKho;
      string strDT;
      string strDV;
      string strPSDangKy;
      string strLoai;
      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strLS = oTableName.tbl_c_chidinhcls;
        strPSDangKy = oTableName.tbl_c_psdangky;
      }
      else
      {
        strLS = oTableName.tbl_s_chidinhcls;
        strPSDangKy = oTableName.tbl_s_psdangky;
      }
      strDM = oTableName.tbl_dmcls;
      strKho = oTableName.tbl_dmkhocls;
      strDT = oTableName.tbl_dmdoituong;
      strDV = oTableName.tbl_dmdonvi;
      string strBN = oTableName.tbl_dmbenhnhan;
      strLoai = oTableName.tbl_dmloaicls;
      // The three branches share everything except the dath test. tenkho shows lk.tenloai for kho
      // 'XN' and kls.diengiai for every other kho, and dk is joined by maba and mabn.
      if (pTongHop < 0)
      {
        // dvtuoi maps dvttuoi 1 and 2 to their own labels and every other value, NULL included, to
        // the third label. idbenhnhan joins maba and the name with " - ".
        strSQL = " SELECT  ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, " +
                 "      CASE WHEN dm.kho = 'XN' THEN lk.tenloai ELSE  kls.diengiai END as tenkho, " +
                 "      bn.holot ||' '||bn.ten as hoten, dk.tuoi, ls.maba||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                 "      CASE WHEN dk.dvttuoi = 1 THEN 'T' WHEN dk.dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END as dvtuoi , " +
                 "      dk.mathe, sum(ls.soluong) as soluong, ls.dongia, sum(ls.thanhtien) as thanhtien " +
                 " FROM " + strLS + " as ls " +
                 " LEFT OUTER JOIN " + strDM + " as dm ON ls.macls = dm.macls " +
                 " LEFT OUTER JOIN " + strKho + " as kls ON dm.kho = kls.kho " +
                 " LEFT OUTER JOIN " + strLoai + " as lk ON dm.maloai = lk.maloai and dm.kho = lk.kho " +
                 " LEFT JOIN " + strBN + " bn ON ls.mabn = bn.mabn " +
                 " LEFT JOIN " + strPSDangKy + " dk ON ls.maba = dk.maba and ls.mabn = dk.mabn " +
                 " WHERE COALESCE(ls.noitru,0) = 1 " +
                 "       AND ls.xoa = 0 " +
                 "       AND ls.thangkt = '" + strThang + "' " +
                 "       AND ls.namkt = '" + strNam + "' " +
                 "       AND ls.dongia > 0.0 " +
                 "       AND ls.madv = '" + strMaKhoa + "'" +
                 " GROUP BY ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, kls.diengiai, lk.tenloai, " +
                 "      ls.dongia, bn.holot,  bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe " +
                 " ORDER BY dm.kho, dm.maloai, ls.maba, ls.macls ";
      }

      // dath NULL counts as 0 through COALESCE, so lines without a dath value land in this branch.
      if (pTongHop == 0)
      {
        strSQL = " SELECT  ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, " +
                 "      CASE WHEN dm.kho = 'XN' THEN lk.tenloai ELSE  kls.diengiai END as tenkho, " +
                 "      bn.holot ||' '||bn.ten as hoten, dk.tuoi, ls.maba||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                 "      CASE WHEN dk.dvttuoi = 1 THEN 'T' WHEN dk.dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END as dvtuoi , " +
                 "      dk.mathe, sum(ls.soluong) as soluong, ls.dongia, sum(ls.thanhtien) as thanhtien " +
                 " FROM " + strLS + " as ls " +
                 " LEFT OUTER JOIN " + strDM + " as dm ON ls.macls = dm.macls " +
                 " LEFT OUTER JOIN " + strKho + " as kls ON dm.kho = kls.kho " +
                 " LEFT OUTER JOIN " + strLoai + " as lk ON dm.maloai = lk.maloai and dm.kho = lk.kho " +
                 " LEFT JOIN " + strBN + " bn ON ls.mabn = bn.mabn " +
                 " LEFT JOIN " + strPSDangKy + " dk ON ls.maba = dk.maba and ls.mabn = dk.mabn " +
                 " WHERE COALESCE(ls.noitru,0) = 1 " +
                 "       AND ls.xoa = 0 " +
                 "       AND ls.thangkt = '" + strThang + "' " +
                 "       AND ls.namkt = '" + strNam + "' " +
                 "       AND ls.dongia > 0.0 " +
                 "       AND ls.madv = '" + strMaKhoa + "'" +
                 "      AND COALESCE(ls.dath,0) = 0 " +
                 " GROUP BY ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, kls.diengiai, lk.tenloai, " +
                 "      ls.dongia, bn.holot,  bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe " +
                 " ORDER BY dm.kho, dm.maloai, ls.maba, ls.macls ";
      }

      // Only lines with a positive dath are listed here; ordering by kho, maloai, maba and macls
      // is the same in all three branches.
      if (pTongHop > 0)
      {
        strSQL = " SELECT  ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, " +
                 "      CASE WHEN dm.kho = 'XN' THEN lk.tenloai ELSE  kls.diengiai END as tenkho, " +
                 "      bn.holot ||' '||bn.ten as hoten, dk.tuoi, ls.maba||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                 "      CASE WHEN dk.dvttuoi = 1 THEN 'T' WHEN dk.dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END as dvtuoi , " +
                 "      dk.mathe, sum(ls.soluong) as soluong, ls.dongia, sum(ls.thanhtien) as thanhtien " +
                 " FROM " + strLS + " as ls " +
                 " LEFT OUTER JOIN " + strDM + " as dm ON ls.macls = dm.macls " +
                 " LEFT OUTER JOIN " + strKho + " as kls ON dm.kho = kls.kho " +
                 " LEFT OUTER JOIN " + strLoai + " as lk ON dm.maloai = lk.maloai and dm.kho = lk.kho " +
                 " LEFT JOIN " + strBN + " bn ON ls.mabn = bn.mabn " +
                 " LEFT JOIN " + strPSDangKy + " dk ON ls.maba = dk.maba and ls.mabn = dk.mabn " +
                 " WHERE COALESCE(ls.noitru,0) = 1 " +
                 "       AND ls.xoa = 0 " +
                 "       AND ls.thangkt = '" + strThang + "' " +
                 "       AND ls.namkt = '" + strNam + "' " +
                 "       AND ls.dongia > 0.0 " +
                 "       AND ls.madv = '" + strMaKhoa + "'" +
                 "      AND COALESCE(ls.dath,0) > 0 " +
                 " GROUP BY ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, kls.diengiai, lk.tenloai, " +
                 "      ls.dongia, bn.holot,  bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe " +
                 " ORDER BY dm.kho, dm.maloai, ls.maba, ls.macls ";
      }

      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    }
    //BK_CLS_KHO
    public DataTable GetChiDinhCLSTheoKho(int pTuNgay, int pDenNgay, int pTongHop, string pRaVien)
    {
      // Adds an inclusive ngaykcb day range and an INNER JOIN to bnnoitru records filtered by
      // pRaVien. pRaVien is pasted after "nt.ravien", so it must be an operator with a value, such
      // as "= 0" or "!= 0".
      string strSQL = "";
      string strLS;
      string strDM;
      string strKho;
      string strDT;
      string strDV;
      string strPSDangKy;
      string strLoai;
      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strLS = oTableName.tbl_c_chidinhcls;
        strPSDangKy = oTableName.tbl_c_psdangky;
      }
      else
      {
        strLS = oTableName.tbl_s_chidinhcls;
        strPSDangKy = oTableName.tbl_s_psdangky;
      }
      strDM = oTableName.tbl_dmcls;
      strKho = oTableName.tbl_dmkhocls;
      strDT = oTableName.tbl_dmdoituong;
      strDV = oTableName.tbl_dmdonvi;
      string strBN = oTableName.tbl_dmbenhnhan;
      string strBS = oTableName.tbl_dmnhanvien;
      strLoai = oTableName.tbl_dmloaicls;

      if (pTongHop < 0)
      {
        // Inside the join, ravien is forced to 0 for records closed after strNam+strThang. That
        // number is built from the raw strings, so pThang must have two digits ("2024"+"03"). With
        // report month 202403, a record closed in 202404 therefore matches "= 0".
        strSQL = " SELECT  ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, " +
                 "      CASE WHEN dm.kho = 'XN' THEN lk.tenloai ELSE  kls.diengiai END as tenkho, " +
                 "      bn.holot ||' '||bn.ten as hoten, dk.tuoi, ls.maba||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                 "      CASE WHEN dk.dvttuoi = 1 THEN 'T' WHEN dk.dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END as dvtuoi , " +
                 "      dk.mathe, sum(ls.soluong) as soluong, ls.dongia, sum(ls.thanhtien) as thanhtien " +
                 " FROM " + strLS + " as ls " +
                 " LEFT OUTER JOIN " + strDM + " as dm ON ls.macls = dm.macls " +
                 " LEFT OUTER JOIN " + strKho + " as kls ON dm.kho = kls.kho " +
                 " LEFT OUTER JOIN " + strLoai + " as lk ON dm.maloai = lk.maloai and dm.kho = lk.kho " +
                 " LEFT JOIN " + strBN + " bn ON ls.mabn = bn.mabn " +
                 " LEFT JOIN " + strPSDangKy + " dk ON ls.maba = dk.maba and ls.mabn = dk.mabn " +
                 " INNER JOIN ( " +
                 "                SELECT nt.mabn, nt.makb, nt.maba,nt.soluu, bn.holot, bn.ten," +
                 "\t                case when (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) > " + strNam + strThang + "::numeric) then 0 else nt.ravien end as ravien" +
                 "                FROM current.bnnoitru nt " +
                 "\t                LEFT JOIN current.dmbenhnhan bn on nt.mabn = bn.mabn" +
                 "            ) as nt ON ls.mabn = nt.mabn AND ls.maba = nt.maba AND nt.ravien " + pRaVien +
                 " WHERE COALESCE(ls.noitru,0) = 1 " +
                 "       AND ls.xoa = 0 " +
                 "       AND ls.thangkt = '" + strThang + "' " +
                 "       AND ls.namkt = '" + strNam + "' " +
                 "       AND ls.dongia > 0.0 " +
                 "       AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
                 "      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
                 "      AND ls.madv = '" + strMaKhoa + "'" +
                 " GROUP BY ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, kls.diengiai, lk.tenloai, " +
                 "      ls.dongia, bn.holot,  bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe " +
                 " ORDER BY dm.kho, dm.maloai, ls.maba, ls.macls ";
      }

      // Same join and day range as the negative branch, with the dath NULL-or-0 test added.
      if (pTongHop == 0)
      {
        strSQL = " SELECT  ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, " +
                 "      CASE WHEN dm.kho = 'XN' THEN lk.tenloai ELSE  kls.diengiai END as tenkho, " +
                 "      bn.holot ||' '||bn.ten as hoten, dk.tuoi, ls.maba||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                 "      CASE WHEN dk.dvttuoi = 1 THEN 'T' WHEN dk.dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END as dvtuoi , " +
                 "      dk.mathe, sum(ls.soluong) as soluong, ls.dongia, sum(ls.thanhtien) as thanhtien " +
                 " FROM " + strLS + " as ls " +
                 " LEFT OUTER JOIN " + strDM + " as dm ON ls.macls = dm.macls " +
                 " LEFT OUTER JOIN " + strKho + " as kls ON dm.kho = kls.kho " +
                 " LEFT OUTER JOIN " + strLoai + " as lk ON dm.maloai = lk.maloai and dm.kho = lk.kho " +
                 " LEFT JOIN " + strBN + " bn ON ls.mabn = bn.mabn " +
                 " LEFT JOIN " + strPSDangKy + " dk ON ls.maba = dk.maba and ls.mabn = dk.mabn " +
                 " INNER JOIN ( " +
                 "                SELECT nt.mabn, nt.makb, nt.maba,nt.soluu, bn.holot, bn.ten," +
                 "\t                case when (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) > " + strNam + strThang + "::numeric) then 0 else nt.ravien end as ravien" +
                 "                FROM current.bnnoitru nt " +
                 "\t                LEFT JOIN current.dmbenhnhan bn on nt.mabn = bn.mabn" +
                 "            ) as nt ON ls.mabn = nt.mabn AND ls.maba = nt.maba AND nt.ravien " + pRaVien +
                 " WHERE COALESCE(ls.noitru,0) = 1 " +
                 "       AND ls.xoa = 0 " +
                 "       AND ls.thangkt = '" + strThang + "' " +
                 "       AND ls.namkt = '" + strNam + "' " +
                 "       AND ls.dongia > 0.0 " +
                 "       AND ls.madv = '" + strMaKhoa + "'" +
                 "      AND COALESCE(ls.dath,0) = 0 " +
                 "       AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
                 "      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
                 " GROUP BY ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, kls.diengiai, lk.tenloai, " +
                 "      ls.dongia, bn.holot,  bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe " +
                 " ORDER BY dm.kho, dm.maloai, ls.maba, ls.macls ";
      }

      if (pTongHop > 0)
      {
        // Verbatim-string form of the same query for positive dath; the line breaks inside the
        // literal are only whitespace to PostgreSQL.
        strSQL = " SELECT  ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, " +
                 "      CASE WHEN dm.kho = 'XN' THEN lk.tenloai ELSE  kls.diengiai END as tenkho, " +
                 "      bn.holot ||' '||bn.ten as hoten, dk.tuoi, ls.maba||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                 "      CASE WHEN dk.dvttuoi = 1 THEN 'T' WHEN dk.dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END as dvtuoi , " +
                 "      dk.mathe, sum(ls.soluong) as soluong, ls.dongia, sum(ls.thanhtien) as thanhtien " +
                 " FROM " + strLS + " as ls " +
                 " LEFT OUTER JOIN " + strDM + " as dm ON ls.macls = dm.macls " +
                 " LEFT OUTER JOIN " + strKho + " as kls ON dm.kho = kls.kho " +
                 " LEFT OUTER JOIN " + strLoai + " as lk ON dm.maloai = lk.maloai and dm.kho = lk.kho " +
                 " LEFT JOIN " + strBN + " bn ON ls.mabn = bn.mabn " +
                 " LEFT JOIN " + strPSDangKy + @" dk ON ls.maba = dk.maba and ls.mabn = dk.mabn 
                 INNER JOIN (
                                SELECT nt.mabn, nt.makb, nt.maba,nt.soluu, bn.holot, bn.ten,
                                        case when (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) > " + strNam + strThang + @"::numeric) then 0 else nt.ravien end as ravien
                                FROM current.bnnoitru nt 
                                        LEFT JOIN current.dmbenhnhan bn on nt.mabn = bn.mabn
                            ) as nt ON ls.mabn = nt.mabn AND ls.maba = nt.maba AND nt.ravien " + pRaVien +
                 @" WHERE COALESCE(ls.noitru,0) = 1                
                       AND ls.xoa = 0 
                       AND ls.thangkt = '" + strThang + @"'
                       AND ls.namkt = '" + strNam + @"'
                       AND ls.dongia > 0.0 
                       AND ls.madv = '" + strMaKhoa + @"'
                      AND COALESCE(ls.dath,0) > 0 
                       AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) + @"
                      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) + @"
                 GROUP BY ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, kls.diengiai, lk.tenloai, 
                      ls.dongia, bn.holot,  bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe 
                 ORDER BY dm.kho, dm.maloai, ls.maba, ls.macls  ";
      }

      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    }

    //BK_CLS_BSCD
    public DataTable GetChiDinhCLSTheoNhanVien(int pTongHop)
    {
      // Same grouping as GetChiDinhCLSTheoKho plus ls.taikhoan and the dmnhanvien name matched on
      // taikhoan. pTongHop selects the dath filter in the same way: negative gives all lines, 0
      // gives NULL or 0, and positive gives above 0.
      string strSQL = "";
      string strLS;
      string strDM;
      string strKho;
      string strDT;
      string strDV;
      string strPSDangKy;
      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strLS = oTableName.tbl_c_chidinhcls;
        strPSDangKy = oTableName.tbl_c_psdangky;
      }
      else
      {
        strLS = oTableName.tbl_s_chidinhcls;
        strPSDangKy = oTableName.tbl_s_psdangky;
      }
      strDM = oTableName.tbl_dmcls;
      strKho = oTableName.tbl_dmkhocls;
      strDT = oTableName.tbl_dmdoituong;
      strDV = oTableName.tbl_dmdonvi;
      string strBN = oTableName.tbl_dmbenhnhan;
      string strBS = oTableName.tbl_dmnhanvien;

      // tenkho here always comes from kls.diengiai. Grouping by taikhoan splits one item into
      // several rows when different accounts entered it.
      if (pTongHop < 0)
      {
        strSQL = " SELECT  ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, kls.diengiai as tenkho, " +
                 "      bn.holot ||' '||bn.ten as hoten, dk.tuoi, ls.maba||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                 "      CASE WHEN dk.dvttuoi = 1 THEN 'T' WHEN dk.dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END as dvtuoi , " +
                 "      dk.mathe, sum(ls.soluong) as soluong, ls.dongia, sum(ls.thanhtien) as thanhtien, " +
                 "      ls.taikhoan, nv.holot ||' '||nv.ten as nhanvien " +
                 " FROM " + strLS + " as ls " +
                 " LEFT OUTER JOIN " + strDM + " as dm ON ls.macls = dm.macls " +
                 " LEFT OUTER JOIN " + strKho + " as kls ON dm.kho = kls.kho " +
                 " LEFT JOIN " + strBN + " bn ON ls.mabn = bn.mabn " +
                 " LEFT JOIN " + strPSDangKy + " dk ON ls.maba = dk.maba and ls.mabn = dk.mabn " +
                 " LEFT JOIN " + strBS + " nv ON ls.taikhoan = nv.taikhoan " +
                 " WHERE COALESCE(ls.noitru,0) = 1 " +
                 "       AND ls.xoa = 0 " +
                 "       AND ls.thangkt = '" + strThang + "' " +
                 "       AND ls.namkt = '" + strNam + "' " +
                 "       AND ls.dongia > 0.0 " +
                 "       AND ls.madv = '" + strMaKhoa + "'" +
                 " GROUP BY ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, kls.diengiai, " +
                 "     ls.dongia, bn.holot,  bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, ls.taikhoan, nv.holot, nv.ten " +
                 " ORDER BY dm.kho, dm.maloai, ls.maba, ls.macls ";
      }

      // A taikhoan with no dmnhanvien entry keeps its rows, with nhanvien NULL.
      if (pTongHop == 0)
      {
        strSQL = " SELECT  ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, kls.diengiai as tenkho, " +
                 "      bn.holot ||' '||bn.ten as hoten, dk.tuoi, ls.maba||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                 "      CASE WHEN dk.dvttuoi = 1 THEN 'T' WHEN dk.dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END as dvtuoi , " +
                 "      dk.mathe, sum(ls.soluong) as soluong, ls.dongia, sum(ls.thanhtien) as thanhtien, " +
                 "      ls.taikhoan, nv.holot ||' '||nv.ten as nhanvien " +
                 " FROM " + strLS + " as ls " +
                 " LEFT OUTER JOIN " + strDM + " as dm ON ls.macls = dm.macls " +
                 " LEFT OUTER JOIN " + strKho + " as kls ON dm.kho = kls.kho " +
                 " LEFT JOIN " + strBN + " bn ON ls.mabn = bn.mabn " +
                 " LEFT JOIN " + strPSDangKy + " dk ON ls.maba = dk.maba and ls.mabn = dk.mabn " +
                 " LEFT JOIN " + strBS + " nv ON ls.taikhoan = nv.taikhoan " +
                 " WHERE COALESCE(ls.noitru,0) = 1 " +
                 "       AND ls.xoa = 0 " +
                 "       AND ls.thangkt = '" + strThang + "' " +
                 "       AND ls.namkt = '" + strNam + "' " +
                 "       AND ls.dongia > 0.0 " +
                 "       AND ls.madv = '" + strMaKhoa + "'" +
                 "      AND COALESCE(ls.dath,0) = 0 " +
                 " GROUP BY ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, kls.diengiai, " +
                 "     ls.dongia, bn.holot,  bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, ls.taikhoan, nv.holot, nv.ten " +
                 " ORDER BY dm.kho, dm.maloai, ls.maba, ls.macls ";
      }

      if (pTongHop > 0)
      {
        strSQL = " SELECT  ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, kls.diengiai as tenkho, " +
                 "      bn.holot ||' '||bn.ten as hoten, dk.tuoi, ls.maba||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                 "      CASE WHEN dk.dvttuoi = 1 THEN 'T' WHEN dk.dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END as dvtuoi , " +
                 "      dk.mathe, sum(ls.soluong) as soluong, ls.dongia, sum(ls.thanhtien) as thanhtien, " +
                 "      ls.taikhoan, nv.holot ||' '||nv.ten as nhanvien " +
                 " FROM " + strLS + " as ls " +
                 " LEFT OUTER JOIN " + strDM + " as dm ON ls.macls = dm.macls " +
                 " LEFT OUTER JOIN " + strKho + " as kls ON dm.kho = kls.kho " +
                 " LEFT JOIN " + strBN + " bn ON ls.mabn = bn.mabn " +
                 " LEFT JOIN " + strPSDangKy + " dk ON ls.maba = dk.maba and ls.mabn = dk.mabn " +
                 " LEFT JOIN " + strBS + " nv ON ls.taikhoan = nv.taikhoan " +
                 " WHERE COALESCE(ls.noitru,0) = 1 " +
                 "       AND ls.xoa = 0 " +
                 "       AND ls.thangkt = '" + strThang + "' " +
                 "       AND ls.namkt = '" + strNam + "' " +
                 "       AND ls.dongia > 0.0 " +
                 "       AND ls.madv = '" + strMaKhoa + "'" +
                 "      AND COALESCE(ls.dath,0) > 0 " +
                 " GROUP BY ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, kls.diengiai, " +
                 "     ls.dongia, bn.holot,  bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, ls.taikhoan, nv.holot, nv.ten " +
                 " ORDER BY dm.kho, dm.maloai, ls.maba, ls.macls ";
      }
      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    }
    //BK_CLS_BSCD
    public DataTable GetChiDinhCLSTheoNhanVien(int pTuNgay, int pDenNgay, int pTongHop, string pRaVien)
    {
      // Adds the inclusive ngaykcb day range and an INNER JOIN to a record set filtered by
      // pRaVien, which is pasted after "nt.ravien" as an operator and value.
      string strSQL = "";
      string strLS;
      string strDM;
      string strKho;
      string strDT;
      string strDV;
      string strPSDangKy;
      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strLS = oTableName.tbl_c_chidinhcls;
        strPSDangKy = oTableName.tbl_c_psdangky;
      }
      else
      {
        strLS = oTableName.tbl_s_chidinhcls;
        strPSDangKy = oTableName.tbl_s_psdangky;
      }
      strDM = oTableName.tbl_dmcls;
      strKho = oTableName.tbl_dmkhocls;
      strDT = oTableName.tbl_dmdoituong;
      strDV = oTableName.tbl_dmdonvi;
      string strBN = oTableName.tbl_dmbenhnhan;
      string strBS = oTableName.tbl_dmnhanvien;

      if (pTongHop < 0)
      {
        // The nt subquery unions two record sets. The first has bnnoitru records of strMaKhoa with
        // a record month in (GetNamThangTruoc(7), report month] that are open or closed in the
        // report month or later. The second has records reached through chuyenphong rows with
        // madvc strMaKhoa in the report month. UNION drops identical rows, so a record found both
        // ways joins once. For March 2024 the first set spans 202309 to 202403.
        strSQL = " SELECT  ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, kls.diengiai as tenkho, " +
                 "      bn.holot ||' '||bn.ten as hoten, dk.tuoi, ls.maba||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                 "      CASE WHEN dk.dvttuoi = 1 THEN 'T' WHEN dk.dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END as dvtuoi , " +
                 "      dk.mathe, sum(ls.soluong) as soluong, ls.dongia, sum(ls.thanhtien) as thanhtien, " +
                 "      ls.taikhoan, nv.holot ||' '||nv.ten as nhanvien " +
                 " FROM " + strLS + " as ls " +
                 " LEFT OUTER JOIN " + strDM + " as dm ON ls.macls = dm.macls " +
                 " LEFT OUTER JOIN " + strKho + " as kls ON dm.kho = kls.kho " +
                 " LEFT JOIN " + strBN + " bn ON ls.mabn = bn.mabn " +
                 " LEFT JOIN " + strPSDangKy + " dk ON ls.maba = dk.maba and ls.mabn = dk.mabn " +
                 " LEFT JOIN " + strBS + " nv ON ls.taikhoan = nv.taikhoan " +
                 " INNER JOIN ( " +
                 "                SELECT nt.mabn, nt.makb, nt.maba,nt.soluu, bn.holot, bn.ten," +
                 "\t                case when (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) > " + strNam + strThang + "::numeric) then 0 else nt.ravien end as ravien" +
                 "                FROM current.bnnoitru nt " +
                 "\t                LEFT JOIN current.dmbenhnhan bn on nt.mabn = bn.mabn " +
                 "\t                LEFT JOIN current.psdangky dk on nt.makb = dk.makb and nt.mabn = dk.mabn " +
                 "\t                LEFT JOIN current.dmnhanvien bs on nt.manv = bs.manv " +
                 "\t                LEFT JOIN current.dmphong ph on nt.maphong = ph.maphong" +
                 "                WHERE nt.namvien = 1 " +
                 "\t                AND nt.madv = '" + strMaKhoa + "' " +
                 "\t                AND ((nt.namkt||nt.thangkt)::numeric) > " + GetNamThangTruoc(7) + " " +
                 "\t                AND ((nt.namkt||nt.thangkt)::numeric) <= " + strNam + strThang +
                 "\t                AND (nt.ravien = 0 OR (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) >= " + strNam + strThang + "::numeric))" +
                 "                UNION" +
                 "                SELECT DISTINCT ck.mabn, ck.makb, ck.maba,nt.soluu, bn.holot, bn.ten , " +
                 "\t                case when (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) > " + strNam + strThang + "::numeric) then 0 else nt.ravien end as ravien" +
                 "                FROM current.chuyenphong ck " +
                 "\t                LEFT JOIN current.bnnoitru nt on ck.mabn = nt.mabn and ck.makb = nt.makb and ck.maba = nt.maba " +
                 "\t                LEFT JOIN current.dmbenhnhan bn on nt.mabn = bn.mabn " +
                 "\t                LEFT JOIN current.psdangky dk on ck.makb = dk.makb and ck.mabn = dk.mabn " +
                 "\t                LEFT JOIN current.dmnhanvien bs on nt.manv = bs.manv " +
                 "\t                LEFT JOIN current.dmphong ph on nt.maphong = ph.maphong" +
                 "                WHERE ck.madvc ='" + strMaKhoa + "' " +
                 "\t                AND ck.thangkt = '" + strThang + "' " +
                 "\t                AND ck.namkt = '" + strNam + "' " +
                 "\t                AND nt.namvien = 1" +
                 "            ) as nt ON ls.mabn = nt.mabn AND ls.maba = nt.maba AND nt.ravien " + pRaVien +
                 " WHERE COALESCE(ls.noitru,0) = 1 " +
                 "       AND ls.xoa = 0 " +
                 "       AND ls.thangkt = '" + strThang + "' " +
                 "       AND ls.namkt = '" + strNam + "' " +
                 "       AND ls.dongia > 0.0 " +
                 "       AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
                 "      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
                 "      AND ls.madv = '" + strMaKhoa + "'" +
                 " GROUP BY ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, kls.diengiai, " +
                 "     ls.dongia, bn.holot,  bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, ls.taikhoan, nv.holot, nv.ten " +
                 " ORDER BY dm.kho, dm.maloai,  ls.maba, ls.macls ";
      }

      // Same record union and day range, with the dath NULL-or-0 test added.
      if (pTongHop == 0)
      {
        strSQL = " SELECT  ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, kls.diengiai as tenkho, " +
                 "      bn.holot ||' '||bn.ten as hoten, dk.tuoi, ls.maba||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                 "      CASE WHEN dk.dvttuoi = 1 THEN 'T' WHEN dk.dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END as dvtuoi , " +
                 "      dk.mathe, sum(ls.soluong) as soluong, ls.dongia, sum(ls.thanhtien) as thanhtien, " +
                 "      ls.taikhoan, nv.holot ||' '||nv.ten as nhanvien " +
                 " FROM " + strLS + " as ls " +
                 " LEFT OUTER JOIN " + strDM + " as dm ON ls.macls = dm.macls " +
                 " LEFT OUTER JOIN " + strKho + " as kls ON dm.kho = kls.kho " +
                 " LEFT JOIN " + strBN + " bn ON ls.mabn = bn.mabn " +
                 " LEFT JOIN " + strPSDangKy + " dk ON ls.maba = dk.maba and ls.mabn = dk.mabn " +
                 " LEFT JOIN " + strBS + " nv ON ls.taikhoan = nv.taikhoan " +
                 " INNER JOIN ( " +
                 "                SELECT nt.mabn, nt.makb, nt.maba,nt.soluu, bn.holot, bn.ten," +
                 "\t                case when (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) > " + strNam + strThang + "::numeric) then 0 else nt.ravien end as ravien" +
                 "                FROM current.bnnoitru nt " +
                 "\t                LEFT JOIN current.dmbenhnhan bn on nt.mabn = bn.mabn " +
                 "\t                LEFT JOIN current.psdangky dk on nt.makb = dk.makb and nt.mabn = dk.mabn " +
                 "\t                LEFT JOIN current.dmnhanvien bs on nt.manv = bs.manv " +
                 "\t                LEFT JOIN current.dmphong ph on nt.maphong = ph.maphong" +
                 "                WHERE nt.namvien = 1 " +
                 "\t                AND nt.madv = '" + strMaKhoa + "' " +
                 "\t                AND ((nt.namkt||nt.thangkt)::numeric) > " + GetNamThangTruoc(7) + " " +
                 "\t                AND ((nt.namkt||nt.thangkt)::numeric) <= " + strNam + strThang +
                 "\t                AND (nt.ravien = 0 OR (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) >= " + strNam + strThang + "::numeric))" +
                 "                UNION" +
                 "                SELECT DISTINCT ck.mabn, ck.makb, ck.maba,nt.soluu, bn.holot, bn.ten , " +
                 "\t                case when (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) > " + strNam + strThang + "::numeric) then 0 else nt.ravien end as ravien" +
                 "                FROM current.chuyenphong ck " +
                 "\t                LEFT JOIN current.bnnoitru nt on ck.mabn = nt.mabn and ck.makb = nt.makb and ck.maba = nt.maba " +
                 "\t                LEFT JOIN current.dmbenhnhan bn on nt.mabn = bn.mabn " +
                 "\t                LEFT JOIN current.psdangky dk on ck.makb = dk.makb and ck.mabn = dk.mabn " +
                 "\t                LEFT JOIN current.dmnhanvien bs on nt.manv = bs.manv " +
                 "\t                LEFT JOIN current.dmphong ph on nt.maphong = ph.maphong" +
                 "                WHERE ck.madvc ='" + strMaKhoa + "' " +
                 "\t                AND ck.thangkt = '" + strThang + "' " +
                 "\t                AND ck.namkt = '" + strNam + "' " +
                 "\t                AND nt.namvien = 1" +
                 "            ) as nt ON ls.mabn = nt.mabn AND ls.maba = nt.maba AND nt.ravien " + pRaVien +
                 " WHERE COALESCE(ls.noitru,0) = 1 " +
                 "       AND ls.xoa = 0 " +
                 "       AND ls.thangkt = '" + strThang + "' " +
                 "       AND ls.namkt = '" + strNam + "' " +
                 "       AND ls.dongia > 0.0 " +
                 "       AND ls.madv = '" + strMaKhoa + "'" +
                 "      AND COALESCE(ls.dath,0) = 0 " +
                 "       AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
                 "      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
                 " GROUP BY ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, kls.diengiai, " +
                 "     ls.dongia, bn.holot,  bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, ls.taikhoan, nv.holot, nv.ten " +
                 " ORDER BY dm.kho, dm.maloai, ls.maba, ls.macls ";
      }

      // Same record union and day range, with the positive-dath test added.
      if (pTongHop > 0)
      {
        strSQL = " SELECT  ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, kls.diengiai as tenkho, " +
                 "      bn.holot ||' '||bn.ten as hoten, dk.tuoi, ls.maba||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                 "      CASE WHEN dk.dvttuoi = 1 THEN 'T' WHEN dk.dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END as dvtuoi , " +
                 "      dk.mathe, sum(ls.soluong) as soluong, ls.dongia, sum(ls.thanhtien) as thanhtien, " +
                 "      ls.taikhoan, nv.holot ||' '||nv.ten as nhanvien " +
                 " FROM " + strLS + " as ls " +
                 " LEFT OUTER JOIN " + strDM + " as dm ON ls.macls = dm.macls " +
                 " LEFT OUTER JOIN " + strKho + " as kls ON dm.kho = kls.kho " +
                 " LEFT JOIN " + strBN + " bn ON ls.mabn = bn.mabn " +
                 " LEFT JOIN " + strPSDangKy + " dk ON ls.maba = dk.maba and ls.mabn = dk.mabn " +
                 " LEFT JOIN " + strBS + " nv ON ls.taikhoan = nv.taikhoan " +
                 " INNER JOIN ( " +
                 "                SELECT nt.mabn, nt.makb, nt.maba,nt.soluu, bn.holot, bn.ten," +
                 "\t                case when (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) > " + strNam + strThang + "::numeric) then 0 else nt.ravien end as ravien" +
                 "                FROM current.bnnoitru nt " +
                 "\t                LEFT JOIN current.dmbenhnhan bn on nt.mabn = bn.mabn " +
                 "\t                LEFT JOIN current.psdangky dk on nt.makb = dk.makb and nt.mabn = dk.mabn " +
                 "\t                LEFT JOIN current.dmnhanvien bs on nt.manv = bs.manv " +
                 "\t                LEFT JOIN current.dmphong ph on nt.maphong = ph.maphong" +
                 "                WHERE nt.namvien = 1 " +
                 "\t                AND nt.madv = '" + strMaKhoa + "' " +
                 "\t                AND ((nt.namkt||nt.thangkt)::numeric) > " + GetNamThangTruoc(7) + " " +
                 "\t                AND ((nt.namkt||nt.thangkt)::numeric) <= " + strNam + strThang +
                 "\t                AND (nt.ravien = 0 OR (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) >= " + strNam + strThang + "::numeric))" +
                 "                UNION" +
                 "                SELECT DISTINCT ck.mabn, ck.makb, ck.maba,nt.soluu, bn.holot, bn.ten , " +
                 "\t                case when (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) > " + strNam + strThang + "::numeric) then 0 else nt.ravien end as ravien" +
                 "                FROM current.chuyenphong ck " +
                 "\t                LEFT JOIN current.bnnoitru nt on ck.mabn = nt.mabn and ck.makb = nt.makb and ck.maba = nt.maba " +
                 "\t                LEFT JOIN current.dmbenhnhan bn on nt.mabn = bn.mabn " +
                 "\t                LEFT JOIN current.psdangky dk on ck.makb = dk.makb and ck.mabn = dk.mabn " +
                 "\t                LEFT JOIN current.dmnhanvien bs on nt.manv = bs.manv " +
                 "\t                LEFT JOIN current.dmphong ph on nt.maphong = ph.maphong" +
                 "                WHERE ck.madvc ='" + strMaKhoa + "' " +
                 "\t                AND ck.thangkt = '" + strThang + "' " +
                 "\t                AND ck.namkt = '" + strNam + "' " +
                 "\t                AND nt.namvien = 1" +
                 "            ) as nt ON ls.mabn = nt.mabn AND ls.maba = nt.maba AND nt.ravien " + pRaVien +
                 " WHERE COALESCE(ls.noitru,0) = 1 " +
                 "       AND ls.xoa = 0 " +
                 "       AND ls.thangkt = '" + strThang + "' " +
                 "       AND ls.namkt = '" + strNam + "' " +
                 "       AND ls.dongia > 0.0 " +
                 "       AND ls.madv = '" + strMaKhoa + "'" +
                 "      AND COALESCE(ls.dath,0) > 0 " +
                 "       AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay) +
                 "      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay) +
                 " GROUP BY ls.mabn, ls.maba, ls.macls, dm.tencls, dm.dvt, dm.kho, dm.maloai, kls.diengiai, " +
                 "     ls.dongia, bn.holot,  bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, ls.taikhoan, nv.holot, nv.ten " +
                 " ORDER BY dm.kho, dm.maloai, ls.maba, ls.macls ";
      }
      DataTable oTable = base.GetTable(strSQL);
      return oTable;
    }

    #endregion

    #region sổ phẫu thuật, thủ thuật
    /// <summary>
    /// Merges staff names into the monthly phauthuat log. Each GetEkipPT row whose id equals a log
    /// row's id is appended, comma-separated, to bsphauthuat when chinh is "1" and to bsgayme when
    /// chinh is "2". The nested loops compare every pair, so the work grows with log rows times
    /// ekip rows.
    /// </summary>
    public DataTable GetSoPhauThuatThuThuat()
    {
      DataTable dt = new DataTable();
      DataTable dt_ekip = new DataTable();

      dt = GetSoPTTT();
      dt_ekip = GetEkipPT();
      // With no ekip rows the log is returned as read, with both name columns empty.
      if (dt_ekip.Rows.Count > 0)
      {
        foreach (DataRow drSoPT in dt.Rows)
        {
          foreach (DataRow drekip in dt_ekip.Rows)
          {
            if (drekip["id"].Equals(drSoPT["id"]))
            {
              if (drekip["chinh"].Equals("1"))
              {
                // The first name is written alone and later ones follow ", ", so two matches A and
                // B give "A, B".
                drSoPT["bsphauthuat"] = (drSoPT["bsphauthuat"].ToString() == "" ? drekip["hoten"].ToString() : drSoPT["bsphauthuat"].ToString() + ", " + drekip["hoten"].ToString());
              }
              if (drekip["chinh"].Equals("2"))
              {
                drSoPT["bsgayme"] = (drSoPT["bsgayme"].ToString() == "" ? drekip["hoten"].ToString() : drSoPT["bsgayme"].ToString() + ", " + drekip["hoten"].ToString());
              }
            }

          }
        }
      }
      // AcceptChanges marks the edited rows as unchanged, so the returned table carries no pending
      // modifications.
      dt.AcceptChanges();
      return dt;
    }

    /// <summary>
    /// Date-range form. GetEkipPT already returns one row per id with both name columns, so
    /// matching log rows take those values directly instead of appending.
    /// </summary>
    public DataTable GetSoPhauThuatThuThuat(decimal pTuNgay, decimal pDenNgay)
    {
      DataTable dt = new DataTable();
      DataTable dt_ekip = new DataTable();

      dt = GetSoPTTT(pTuNgay, pDenNgay);
      dt_ekip = GetEkipPT(pTuNgay, pDenNgay);
      if (dt_ekip.Rows.Count > 0)
      {
        foreach (DataRow drSoPT in dt.Rows)
        {
          foreach (DataRow drekip in dt_ekip.Rows)
          {
            if (drekip["id"].Equals(drSoPT["id"]))
            {
              drSoPT["bsphauthuat"] = (drekip["bsphauthuat"].ToString() == "" ? "" : drekip["bsphauthuat"].ToString());
              drSoPT["bsgayme"] = (drekip["bsgayme"].ToString() == "" ? "" : drekip["bsgayme"].ToString());
            }

          }
        }
      }
      dt.AcceptChanges();
      return dt;
    }

    /// <summary>
    /// One row per ekippt member of strMaKhoa's phauthuat rows in the report month whose dmcls kho
    /// is 'PT' or 'TT'. chinh is '1' when ek.phauthuat is 1 and '2' otherwise, including phauthuat
    /// rows with no ekippt match, whose hoten is then NULL.
    /// </summary>
    private DataTable GetEkipPT()
    {
      try
      {
        string strSQL = "";
        strSQL += " SELECT pt.id, CASE WHEN ek.phauthuat = 1 THEN '1' ELSE '2' END as chinh, ";
        strSQL += " case when COALESCE(phauthuat,0) = 1 THEN nv.holot || ' ' || nv.ten ";
        strSQL += " when COALESCE(phauthuat,0) != 1 THEN nv.holot || ' ' || nv.ten ELSe '' END as hoten ";
        strSQL += " FROM current.phauthuat pt ";
        strSQL += " LEFT JOIN current.ekippt ek ON pt.id = ek.id ";
        strSQL += " LEFT JOIN current.dmnhanvien nv ON ek.manv = nv.manv";
        strSQL += " LEFT JOIN current.dmcls cls ON pt.macls = cls.macls ";
        strSQL += " WHERE pt.madv = '" + strMaKhoa + "' ";
        strSQL += " AND pt.thangkt = '" + strThang + "' ";
        strSQL += " AND pt.namkt = '" + strNam + "' ";
        // The kho test sits in the WHERE, so phauthuat rows whose macls has no dmcls entry are
        // dropped.
        strSQL += " AND(cls.kho = 'PT' or cls.kho = 'TT')";
        DataTable dt = base.GetTable("", strSQL);
        return dt;
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }
    /// <summary>
    /// The inner query groups by id, oid and phauthuat and builds a bsphauthuat value for phauthuat
    /// 1 and a bsgayme value for phauthuat 2 with current.sumtext. The outer query applies
    /// current.sumtext again per id, leaving one row per id. Only ekippt rows of the report month
    /// are joined, and phauthuat rows with id '' are skipped.
    /// </summary>
    private DataTable GetEkipPT(decimal pTuNgay, decimal pDenNgay)
    {
      try
      {
        string strSQL = "";
        strSQL += " SELECT id, current.sumtext(bsphauthuat) as bsphauthuat, current.sumtext(bsgayme) as bsgayme ";
        strSQL += " FROM( ";
        strSQL += " SELECT pt.id, CASE WHEN ek.phauthuat = 1 THEN current.sumtext(nv.holot || ' ' || nv.ten || ', ') ELSE '' END as bsphauthuat, ";
        strSQL += "        CASE WHEN ek.phauthuat = 2 THEN current.sumtext(nv.holot || ' ' || nv.ten || ', ') ELSE '' END as bsgayme ";
        // SELECT DISTINCT * folds phauthuat rows that repeat in every column, so one member is not
        // joined twice through duplicate rows.
        strSQL += "  FROM (SELECT DISTINCT * FROM current.phauthuat) as pt ";
        strSQL += "      LEFT JOIN ( ";
        strSQL += "                   SELECT id, oid, manv, phauthuat ";
        strSQL += "                   FROM current.ekippt ";
        strSQL += "                   WHERE thangkt = '" + strThang + "' AND namkt = '" + strNam + "' ";
        strSQL += "                   ORDER BY id, oid ";
        strSQL += "                ) as ek ON pt.id = ek.id ";
        strSQL += "      LEFT JOIN current.dmnhanvien nv ON ek.manv = nv.manv ";
        strSQL += "  WHERE pt.madv = '" + strMaKhoa + "' ";
        strSQL += "        AND pt.id <> '' ";
        strSQL += "        AND cast(to_char(pt.ngaygiobd, 'yyyyMMdd') as numeric) >= " + Convert.ToString(pTuNgay);
        strSQL += "        AND cast(to_char(pt.ngaygiobd, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay);
        strSQL += "  GROUP BY pt.id, ek.oid, ek.phauthuat ";
        strSQL += "      ) as tam ";
        strSQL += " GROUP BY id ";
        strSQL += " ORDER BY id ";
        DataTable dt = base.GetTable("", strSQL);
        return dt;
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }
    /// <summary>
    /// Lists phauthuat rows of strMaKhoa with ngaygiobd in the inclusive day range and namvien 1.
    /// Each row has name, age text by sex, mathe, item, type name, two diagnosis pairs and the
    /// dmppvc text, plus empty bsphauthuat and bsgayme columns for GetSoPhauThuatThuThuat to fill.
    /// When the matching chidinhcls line has toacon 1, the name and age text come from the ttcon
    /// row instead.
    /// </summary>
    private DataTable GetSoPTTT(decimal pTuNgay, decimal pDenNgay)
    {
      string strSQL;
      string strBN;
      string strNT;
      string strDK;
      string strLS;
      string strPT;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strDK = oTableName.tbl_c_psdangky;
        strLS = oTableName.tbl_c_chidinhcls;
        strPT = oTableName.tbl_c_phauthuat;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strDK = oTableName.tbl_s_psdangky;
        strLS = oTableName.tbl_s_chidinhcls;
        strPT = oTableName.tbl_s_phauthuat;
      }

      strBN = oTableName.tbl_dmbenhnhan;
      string strDMCLS = oTableName.tbl_dmcls;
      string strLoaiPT = oTableName.tbl_dmloaipt;
      string strNV = oTableName.tbl_dmnhanvien;
      string strPPVC = oTableName.tbl_dmppvc;
      // With setting phanloaipt.baocao 1, items with a maloaipt are kept, plus items without one
      // whose kho is 'PT' or 'TT'. Other values keep only items with a maloaipt. The fragment
      // refers to the dmcls alias cls of the inner query.
      int iTinhTheoLPT = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("phanloaipt.baocao"));
      string strWhereCls = "";
      if (iTinhTheoLPT.Equals(1))
        strWhereCls = "AND (COALESCE(cls.maloaipt,'') !='' OR COALESCE(cls.maloaipt,'') ='' AND cls.kho IN ('PT','TT'))";
      else
        strWhereCls = "AND (COALESCE(cls.maloaipt,'') !='')";

      // The outer query wraps the log rows, then joins chidinhcls by id and maba and ttcon by
      // macon and mabame. The ORDER BY clauses inside the subqueries do not fix the result order;
      // the final ORDER BY pt.id does.
      strSQL = "";
      strSQL += " SELECT pt.id, pt.mabn, pt.makb, pt.maba, ";
      // COALESCE(cls.toacon,0) treats an unmatched chidinhcls line as 0, so those rows keep the
      // name and age text of the main query.
      strSQL += " \tCASE WHEN COALESCE(cls.toacon,0) = 1 THEN ttcon.hoten ELSE pt.hoten END AS hoten, ";
      strSQL += "    pt.diachi, ";
      strSQL += "    CASE WHEN COALESCE(cls.toacon,0) = 1 THEN ttcon.nam ELSE pt.nam END AS nam, ";
      strSQL += "    CASE WHEN COALESCE(cls.toacon,0) = 1 THEN ttcon.nu ELSE pt.nu END AS nu, ";
      strSQL += "\tpt.mathe, pt.tencls, pt.kho, pt.ngaygiobd, ";
      strSQL += "\tpt.loaipt,  pt.maicdt, ";
      strSQL += "\tpt.kqcdoant, pt.maicds, pt.kqcdoans, ";
      strSQL += "\tpt.tenppvc, pt.bsphauthuat, pt.bsgayme, pt.ghichu, cls.toacon, cls.macon, ttcon.hoten as tencon ";
      strSQL += " FROM ( ";
      strSQL += " SELECT pt.id, pt.mabn, pt.makb, pt.maba, ";
      strSQL += "\tbn.holot ||' '|| bn.ten as hoten, bn.diachi,  CASE WHEN bn.gioitinh = 1 THEN ";
      strSQL += "\tCAST (dk.tuoi as varchar) ||' ' || CASE WHEN dk.dvttuoi = 1 THEN 'T' ";
      strSQL += "\t\tWHEN dk.dvttuoi = 2 THEN 'Th' ";
      strSQL += "\t\tWHEN dk.dvttuoi = 3 THEN 'Ng' ELSE '' END  END as nam, ";
      strSQL += "\tCASE WHEN bn.gioitinh = 0 THEN ";
      strSQL += "\t\tCAST (dk.tuoi as varchar) ||' ' || CASE WHEN dk.dvttuoi = 1 THEN 'T' ";
      strSQL += "\t\tWHEN dk.dvttuoi = 2 THEN 'Th' ";
      strSQL += "\t\tWHEN dk.dvttuoi = 3 THEN 'Ng' ELSE '' END  END as nu, ";
      strSQL += "\tnt.mathe, cls.tencls, cls.kho, to_char(pt.ngaygiobd, 'dd/MM/yyyy HH24:MI:SS') as ngaygiobd, ";
      strSQL += "\tlpt.tenloai as loaipt,  pt.maicdt, ";
      strSQL += "\tcase when  COALESCE(pt.kqcdoanps,'') != '' then  pt.kqcdoant || '/ ' || pt.kqcdoanpt  else pt.kqcdoant end as kqcdoant, ";
      strSQL += "\tpt.maicds, case when  COALESCE(pt.kqcdoanps,'') != '' then pt.kqcdoans || '/ ' || pt.kqcdoanps  else pt.kqcdoans end as kqcdoans, ";
      strSQL += "\tvc.diengiai as tenppvc, '' as bsphauthuat, ''  as bsgayme, pt.ghichu ";
      // SELECT DISTINCT * folds phauthuat rows that repeat in every column before any join. The nt
      // test in the WHERE then drops rows without a matching bnnoitru record.
      strSQL += "FROM (SELECT DISTINCT * FROM " + strPT + ") as pt ";
      strSQL += "\tLEFT JOIN " + strNT + " nt on pt.maba = nt.maba and pt.mabn = nt.mabn and pt.makb = nt.makb ";
      strSQL += "\tLEFT JOIN " + strBN + " bn on nt.mabn = bn.mabn ";
      strSQL += "\tLEFT JOIN " + strDK + " dk on nt.makb = dk.makb and nt.mabn = dk.mabn ";
      strSQL += "\tLEFT JOIN " + strDMCLS + " cls on pt.macls = cls.macls ";
      strSQL += "\tLEFT JOIN " + strLoaiPT + " lpt on pt.maloai = lpt.maloai ";
      strSQL += "\tLEFT JOIN " + strPPVC + " vc on pt.mappvc = vc.mappvc ";
      strSQL += "WHERE nt.namvien = 1 ";
      strSQL += "\tAND pt.madv = '" + strMaKhoa + "' " + strWhereCls;
      strSQL += "\tAND cast(to_char(pt.ngaygiobd, 'yyyyMMdd') as numeric) >=" + Convert.ToString(pTuNgay);
      strSQL += "\tAND cast(to_char(pt.ngaygiobd, 'yyyyMMdd') as numeric) <= " + Convert.ToString(pDenNgay);
      strSQL += " ORDER BY pt.id ";
      strSQL += ") as pt ";
      // Only chidinhcls lines of strMaKhoa with xoa NULL or 0 are joined. An id with no such line
      // leaves cls NULL, so toacon and macon come back NULL.
      strSQL += " LEFT JOIN ( ";
      strSQL += "         SELECT * ";
      strSQL += "         FROM current.chidinhcls ls ";
      strSQL += "         WHERE ls.madv = '" + strMaKhoa + "' ";
      strSQL += "         AND COALESCE(ls.xoa, 0) = 0 ";
      strSQL += "         ORDER BY id  ";
      strSQL += "         )  AS cls ON pt.id = cls.id AND pt.maba = cls.maba ";
      // ttcon rows with loaitt NULL or 0 are joined through cls.macon and cls.maba. Their age text
      // is built the same way as in the main query, into nam or nu by gioitinh.
      strSQL += " LEFT JOIN ( ";
      strSQL += "\t\t\tSELECT ttc.maba, ttc.mabame, ttc.hoten, ";
      strSQL += "                CASE WHEN ttc.gioitinh = 1 THEN ";
      strSQL += "                CAST (ttc.tuoi as varchar) ||' ' || CASE WHEN ttc.dvtuoi = 1 THEN 'T' ";
      strSQL += "                    WHEN ttc.dvtuoi = 2 THEN 'Th' ";
      strSQL += "                    WHEN ttc.dvtuoi = 3 THEN 'Ng' ELSE '' END  END as nam, ";
      strSQL += "                CASE WHEN ttc.gioitinh = 0 THEN ";
      strSQL += "                    CAST (ttc.tuoi as varchar) ||' ' || CASE WHEN ttc.dvtuoi = 1 THEN 'T' ";
      strSQL += " WHEN ttc.dvtuoi = 2 THEN 'Th' ";
      strSQL += "        WHEN ttc.dvtuoi = 3 THEN 'Ng' ELSE '' END END as nu, ";
      strSQL += "                ttc.mathe ";
      strSQL += "            FROM current.ttcon ttc ";
      strSQL += "            WHERE COALESCE(loaitt,0) = 0 ";
      strSQL += "            ORDER BY ttc.maba ";
      strSQL += "\t\t   ) as ttcon ON cls.macon = ttcon.maba AND cls.maba = ttcon.mabame ";
      strSQL += " ORDER BY pt.id ";

      DataTable dt = base.GetTable("", strSQL);
      return dt;
    }

    /// <summary>
    /// Monthly log: phauthuat rows of strMaKhoa whose thangkt and namkt match the report month and
    /// whose dmcls kho is 'PT' or 'TT'. bsphauthuat and bsgayme are left empty for
    /// GetSoPhauThuatThuThuat to fill.
    /// </summary>
    private DataTable GetSoPTTT()
    {
      string strSQL;
      string strBN;
      string strNT;
      string strDK;
      string strLS;
      string strPT;

      if (!oCheckLogIn.CheckKetChuyen(strThangLV))
      {
        strNT = oTableName.tbl_c_bnnoitru;
        strDK = oTableName.tbl_c_psdangky;
        strLS = oTableName.tbl_c_chidinhcls;
        strPT = oTableName.tbl_c_phauthuat;
      }
      else
      {
        strNT = oTableName.tbl_s_bnnoitru;
        strDK = oTableName.tbl_s_psdangky;
        strLS = oTableName.tbl_s_chidinhcls;
        strPT = oTableName.tbl_s_phauthuat;
      }

      strBN = oTableName.tbl_dmbenhnhan;
      string strDMCLS = oTableName.tbl_dmcls;
      string strLoaiPT = oTableName.tbl_dmloaipt;
      string strNV = oTableName.tbl_dmnhanvien;
      string strPPVC = oTableName.tbl_dmppvc;

      // The nt test in the WHERE makes the nt join act as an inner join, and the kho test does the
      // same for cls, so rows whose item is missing from dmcls are dropped. mathe is read from
      // psdangky here.
      strSQL = " SELECT pt.id, pt.mabn, pt.makb, pt.maba, bn.holot ||' '|| bn.ten as hoten, bn.diachi,  CASE WHEN bn.gioitinh = 1 THEN " +
          "           CAST (dk.tuoi as varchar) ||' ' || CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
          "                                                  WHEN dk.dvttuoi = 2 THEN 'Th' " +
          "                                                  WHEN dk.dvttuoi = 3 THEN 'Ng' " +
          "         ELSE '' END " +
          " END as nam, " +
          " CASE WHEN bn.gioitinh = 0 THEN " +
          "           CAST (dk.tuoi as varchar) ||' ' || CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
          "                                                  WHEN dk.dvttuoi = 2 THEN 'Th' " +
          "                                                  WHEN dk.dvttuoi = 3 THEN 'Ng' " +
          "         ELSE '' END " +
          " END as nu, dk.mathe, cls.tencls, cls.kho, pt.ngaygiobd, lpt.tenloai as loaipt, pt.maicdt, pt.kqcdoant, pt.maicds, pt.kqcdoans, " +
          " vc.diengiai as tenppvc, '' as bsphauthuat, '' as bsgayme, pt.ghichu " +
               " FROM " + strPT + " pt " +
               " LEFT JOIN " + strNT + " nt on pt.maba = nt.maba and pt.mabn = nt.mabn and pt.makb = nt.makb " +
               " LEFT JOIN " + strBN + " bn on nt.mabn = bn.mabn " +
               " LEFT JOIN " + strDK + " dk on nt.makb = dk.makb and nt.mabn = dk.mabn " +
               " LEFT JOIN " + strDMCLS + " cls on pt.macls = cls.macls " +
               " LEFT JOIN " + strLoaiPT + " lpt on pt.maloai = lpt.maloai " +
               " LEFT JOIN " + strPPVC + " vc on pt.mappvc = vc.mappvc " +
               " WHERE nt.namvien = 1 " +
               "       AND pt.madv = '" + strMaKhoa + "'" +
               "       AND pt.thangkt = '" + strThang + "'" +
               "       AND pt.namkt = '" + strNam + "'" +
               "       AND (cls.kho = 'PT' or cls.kho = 'TT')" +
               " ORDER BY pt.id ";
      DataTable dt = base.GetTable("", strSQL);
      return dt;
    }
    #endregion
  }
}
