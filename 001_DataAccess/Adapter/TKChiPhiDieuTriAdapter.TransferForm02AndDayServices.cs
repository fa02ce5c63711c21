/*
 * Builds PostgreSQL SELECT text, runs it through GetTable and returns the resulting DataTable.
 * Every query reads a chidinhcls table, joins tbl_dmdoituong on madt with a LEFT JOIN, and joins a
 * projection of tbl_dmcls on macls the same way. The chidinhcls table is tbl_c_chidinhcls when
 * oCheckLogIn.CheckKetChuyen(strThang) is false and tbl_s_chidinhcls otherwise. The two
 * GetCanLamSangChuyenVien_Mau02 overloads keep rows whose tbl_dmcls kho is 'CV' and whose chiphint
 * is in a list that BuildChiPhiNTList checks and rewrites first; the longer overload also limits
 * the day. GetCanLamSangTrongNgay picks one of five filter sets by pBH over a day range, and
 * pTheoKhoa decides whether madv is matched.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Data;
using Npgsql;
using System.Data.Common;
using DataAccess;

namespace DataAccess.Adapter
{
    public partial class TKChiPhiDieuTriAdapter : PgFunctions
    {
        /// <summary>
        /// Turns the caller's chiphint list into the "(a,b,...)" text placed after IN in the Mau02
        /// queries, so the returned text holds only parentheses, commas and invariant-culture
        /// decimal numbers. Example: " (1, -2.50 ,3) " is trimmed and loses its outer parentheses.
        /// It then splits into "1", " -2.50 " and "3" and comes back as "(1,-2.50,3)". A decimal
        /// keeps the scale it was parsed with, so "2.50" is not shortened. Duplicates are kept as
        /// given.
        /// </summary>
        private static string BuildChiPhiNTList(string pChiPhiNT)
        {
            // Null is read as the empty string. Surrounding whitespace is removed before the
            // parenthesis check, so " (1) " is still unwrapped.
            string s = (pChiPhiNT ?? "").Trim();
            // Only one outer pair is stripped, and only when both ends are present. "(1,2" keeps
            // its "(" and then fails to parse in the loop below.
            if (s.StartsWith("(") && s.EndsWith(")"))
                s = s.Substring(1, s.Length - 2);

            List<string> values = new List<string>();
            // Split keeps empty entries, so "", "()", "1,,2" and a trailing comma each yield an
            // empty part that fails to parse. The method then throws instead of returning "()", so
            // an empty list never leaves it.
            foreach (string part in s.Split(','))
            {
                decimal v;
                // Each part is trimmed first because these styles allow only a leading sign and a
                // decimal point. Inner whitespace, thousands separators, exponents and currency
                // signs are all rejected. Under the invariant culture "." is the only decimal
                // separator, so "1,5" is read as two values, 1 and 5. A value outside the decimal
                // range also makes TryParse return false, so it throws the same ArgumentException
                // naming pChiPhiNT.
                if (!decimal.TryParse(part.Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out v))
                    throw new ArgumentException("Invalid value list.", "pChiPhiNT");
                // Writing the parsed value back with the invariant culture, instead of reusing the
                // input text, keeps the separator as "." whatever the thread culture is. A leading
                // plus sign is dropped, so "+4" becomes "4".
                values.Add(v.ToString(CultureInfo.InvariantCulture));
            }

            // Re-wraps the values in parentheses so the result can follow IN directly; a lone "3"
            // comes back as "(3)".
            return "(" + string.Join(",", values) + ")";
        }

        /// <summary>
        /// Returns rows for one pMaBN, pMaBA and pMaDV that join to a tbl_dmcls entry with kho
        /// 'CV'. Rows are limited to chiphint values in pChiPhiNT and to the given toacon value, on
        /// any day. When pToaCon is 1, rows must also match pMaCon; pMaCon is ignored for any other
        /// pToaCon. A malformed pChiPhiNT throws ArgumentException from BuildChiPhiNTList before
        /// GetTable is reached.
        /// </summary>
        public DataTable GetCanLamSangChuyenVien_Mau02(string pMaBN, string pMaBA, string pMaDV, int pToaCon, string pMaCon, string pChiPhiNT)
       {
           string condition1 = "";
           string query = "";

           // Null arguments become empty strings, and each single quote is doubled so a value such
           // as a'b stays inside the quoted literal it is spliced into. An empty pMaBN then
           // matches only rows whose mabn is '' and never rows where mabn is null.
           pMaBN = (pMaBN ?? "").Replace("'", "''");
           pMaBA = (pMaBA ?? "").Replace("'", "''");
           pMaDV = (pMaDV ?? "").Replace("'", "''");
           pMaCon = (pMaCon ?? "").Replace("'", "''");
           // Normalized before any SQL is built, so a bad list throws ArgumentException and no
           // query is sent.
           pChiPhiNT = BuildChiPhiNTList(pChiPhiNT);

           // condition1 is appended after the toacon test. With pToaCon 1 and pMaCon "", the
           // filter becomes coalesce(macon,'') = '', which also matches rows whose macon is null.
           if (pToaCon == 1)
               condition1 = " AND coalesce(macon,'') = '" + pMaCon + "' ";

           string s_chidinhcls, s_dmcls, s_dmdoituong;
           // CheckKetChuyen(strThang) false reads tbl_c_chidinhcls and true reads
           // tbl_s_chidinhcls. strThang is not a parameter here, so the choice follows the value
           // it holds when the call is made.
           if (oCheckLogIn.CheckKetChuyen(strThang) == false)
               s_chidinhcls = oTableName.tbl_c_chidinhcls;
           else
               s_chidinhcls = oTableName.tbl_s_chidinhcls;
         
           // tbl_dmcls and tbl_dmdoituong have no alternate and are used whichever chidinhcls
           // table was chosen.
           s_dmcls = oTableName.tbl_dmcls;
           s_dmdoituong = oTableName.tbl_dmdoituong;

           // The inner SELECT DISTINCT * drops exactly duplicated chidinhcls rows before the
           // joins. COALESCE(chiphint,0) keeps a row with null chiphint only when 0 is in the
           // list, so "(0)" keeps null and 0 rows alike. Although dm is LEFT JOINed, the WHERE
           // test dm.kho = 'CV' rejects rows with no tbl_dmcls match, so every returned row has a
           // dm entry. Because kho is then always 'CV', muc is '13' when that entry's ktcao is 0
           // or null and NULL otherwise; tenmuc is '' or NULL to match.
           query = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, 0 as stent, 0 as tyle_tt,  0 as thuock,   
                               dm.phan, dm.tenphan , dm.muc , dm.tenmuc , dm.kho, ls.bhyt as bhthanhtoan , dt.bhyt , 
		       dm.maloai,
                       ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung, ls.madt, ls.mathe,
		       cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd,
		       cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngaylap,
		       cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1,
                       cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,
                       cast(0 as numeric) as slxuat, cast(0 as numeric) as sltra, coalesce(ls.soluong,0) as soluong,
                       cast(0 as numeric) as tienxuat, cast(0 as numeric) as tientra, current.isnull(ls.thanhtien,0) as thanhtien, cast(0 as numeric) as tienxuatbh, 
 cast(0 as numeric) as tientrabh, coalesce(ls.soluong* ls.giabh,0) as thanhtienbh, 
                       current.isnull(ls.chenhlech,0) as chenhlech , current.isnull(ls.chenhlech,0)* ls.soluong as thanhtiencl,
	               coalesce(ls.pttraituyen,0) as pttraituyen, current.isnull(ls.miengiam,0) as miengiam,
                       current.isnull(ls.ptmiengiam,0.00) as ptmiengiam , current.isnull(ls.dichvu,0) as dichvu , 
                       current.isnull(ls.thanhtienmg,0) as thanhtienmg,
                       cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh, cast(0 as numeric) as tutra,
                       coalesce(ls.ktcao,0) as ktcao, substr(ls.mathe,1,2) as mathe1,
                       0 as tienthu_ktc, 0 as ptthu
                 FROM (SELECT DISTINCT * FROM " + s_chidinhcls + @" as cls WHERE COALESCE(chiphint,0) IN "
+ pChiPhiNT + @") as ls
                 LEFT JOIN " + s_dmdoituong + @" dt ON ls.madt = dt.madt
                 LEFT JOIN
                      (select ha.maloai, ha.macls as mahh, ha.macha, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, 
                             '10' as phan, '10. Vận chuyển:' as tenphan ,
                             CASE WHEN ha.kho = 'CV' and coalesce(ha.ktcao,0) = 0 THEN '13'
                             END  as muc ,
                             CASE WHEN ha.kho = 'CV' and coalesce(ha.ktcao,0) = 0 THEN ''
                             END  as tenmuc
                       from " + s_dmcls + @" ha
                      ) as dm ON ls.macls = dm.mahh
                 WHERE ls.mabn = '" + pMaBN + @"' 
                     AND ls.maba ='" + pMaBA + @"'
                     AND ls.madv = '" + pMaDV + @"' 
                     AND COALESCE(dm.macha,'') = ''
                     AND ls.xoa != 1 
                     AND ls.noitru = 1
                     AND dm.kho = 'CV'
                     AND coalesce(toacon,0) = " + pToaCon.ToString() + condition1 + @" ";

           // ngayhd, ngaylap and ngayhd1 all hold ngaykcb as a yyyyMMdd number, and ngayhien holds
           // the same day as dd/MM/yyyy text. slxuat, sltra, tienxuat, tientra and the other cast
           // columns are fixed zeros, and phan is the text '10' on every row. thanhtienbh falls
           // back to 0 when soluong or giabh is null, but thanhtiencl becomes null when soluong is
           // null. dt.bhyt is null for a madt with no tbl_dmdoituong row.
           DataTable table = this.GetTable(query);

           return table;
       }

        /// <summary>
        /// Gives the same rows as the overload above, plus a constant t_trantt column of 0,
        /// restricted to days from pTuNgay to pDenNgay inclusive. Both bounds are compared with
        /// ngaykcb rendered as a yyyyMMdd number, so they must be passed in that eight-digit form.
        /// A pTuNgay later than pDenNgay returns no rows.
        /// </summary>
        public DataTable GetCanLamSangChuyenVien_Mau02(string pMaBN, string pMaBA, string pMaDV, int pTuNgay, int pDenNgay, int pToaCon, string pMaCon, string pChiPhiNT)
       {
           string condition1 = "";
           string query = "";

           pMaBN = (pMaBN ?? "").Replace("'", "''");
           pMaBA = (pMaBA ?? "").Replace("'", "''");
           pMaDV = (pMaDV ?? "").Replace("'", "''");
           pMaCon = (pMaCon ?? "").Replace("'", "''");
           pChiPhiNT = BuildChiPhiNTList(pChiPhiNT);

           // pMaCon is matched only when pToaCon is 1. The day bounds follow condition1, so each
           // clause still begins with AND whether condition1 is empty or not.
           if (pToaCon == 1)
               condition1 = " AND coalesce(macon,'') = '" + pMaCon + "' ";

           string s_chidinhcls, s_dmcls, s_dmdoituong;
           if (oCheckLogIn.CheckKetChuyen(strThang) == false)
               s_chidinhcls = oTableName.tbl_c_chidinhcls;
           else
               s_chidinhcls = oTableName.tbl_s_chidinhcls;
         
           s_dmcls = oTableName.tbl_dmcls;
           s_dmdoituong = oTableName.tbl_dmdoituong;

           // Fixed-width yyyyMMdd numbers sort in calendar order, so comparing
           // to_char(ngaykcb,'yyyyMMdd') cast to numeric with the two bounds acts as a day range.
           // If ngaykcb carries a time, the format drops it, so the whole pDenNgay day is
           // included.
           query = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, 0 as stent, 0 as tyle_tt, 0 as thuock,   
                               dm.phan, dm.tenphan , dm.muc , dm.tenmuc , dm.kho, ls.bhyt as bhthanhtoan , dt.bhyt , 
		       dm.maloai,
                       ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung, ls.madt, ls.mathe,
		       cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd,
		       cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngaylap,
		       cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1,
                       cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,
                       cast(0 as numeric) as slxuat, cast(0 as numeric) as sltra, coalesce(ls.soluong,0) as soluong,
                       cast(0 as numeric) as tienxuat, cast(0 as numeric) as tientra, current.isnull(ls.thanhtien,0) as thanhtien, cast(0 as numeric) as tienxuatbh, 
 cast(0 as numeric) as tientrabh, coalesce(ls.soluong* ls.giabh,0) as thanhtienbh, 
                       current.isnull(ls.chenhlech,0) as chenhlech , current.isnull(ls.chenhlech,0)* ls.soluong as thanhtiencl,
	               coalesce(ls.pttraituyen,0) as pttraituyen, current.isnull(ls.miengiam,0) as miengiam,
                       current.isnull(ls.ptmiengiam,0.00) as ptmiengiam , current.isnull(ls.dichvu,0) as dichvu , 
                       current.isnull(ls.thanhtienmg,0) as thanhtienmg,
                       cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh, cast(0 as numeric) as tutra,
                       coalesce(ls.ktcao,0) as ktcao, substr(ls.mathe,1,2) as mathe1,
                       0 as tienthu_ktc, 0 as ptthu, 0 as t_trantt
                 FROM (SELECT DISTINCT * FROM " + s_chidinhcls + @" as cls WHERE COALESCE(chiphint,0) IN "
+ pChiPhiNT + @") as ls
                 LEFT JOIN " + s_dmdoituong + @" dt ON ls.madt = dt.madt
                 LEFT JOIN
                      (select ha.maloai, ha.macls as mahh, ha.macha, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, 
                             '10' as phan, '10. Vận chuyển:' as tenphan ,
                             CASE WHEN ha.kho = 'CV' and coalesce(ha.ktcao,0) = 0 THEN '13'
                             END  as muc ,
                             CASE WHEN ha.kho = 'CV' and coalesce(ha.ktcao,0) = 0 THEN ''
                             END  as tenmuc
                       from " + s_dmcls + @" ha
                      ) as dm ON ls.macls = dm.mahh
                 WHERE ls.mabn = '" + pMaBN + @"' 
                     AND ls.maba ='" + pMaBA + @"'
                     AND ls.madv = '" + pMaDV + @"' 
                     AND COALESCE(dm.macha,'') = ''
                     AND ls.xoa != 1 
                     AND ls.noitru = 1
                     AND dm.kho = 'CV'
                     AND coalesce(toacon,0) = " + pToaCon.ToString() + condition1 + @"
                     AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + @"
                     AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString();

           DataTable table = this.GetTable(query);

           return table;
       }

        /// <summary>
        /// Returns rows for one pMaBN and pMaBA with noitru 1 and the given toacon value, over
        /// pNgay to pNgayKT inclusive as yyyyMMdd numbers. pBH from 0 to 4 picks the filter
        /// variant, and iTamIn of 0 or more adds a tamin match. pTheoKhoa 1 adds an madv match on
        /// pMaDV. Unlike the Mau02 methods, a row needs no tbl_dmcls match unless the chosen
        /// variant tests a dm column, and ngaylap is the raw ngaykcb value rather than a number.
        /// </summary>
        public DataTable GetCanLamSangTrongNgay(string pMaBN, string pMaBA, string pMaDV, int pNgay, int pNgayKT, int pBH, int iTamIn, int pTheoKhoa, int pToaCon)
        {
            string sLimit = "";
            string query = "";
            string s_chidinhcls, s_dmcls, s_dmdoituong;

            // Only these three text arguments are spliced in as quoted literals; the int arguments
            // go in through ToString without quotes.
            pMaBN = (pMaBN ?? "").Replace("'", "''");
            pMaBA = (pMaBA ?? "").Replace("'", "''");
            pMaDV = (pMaDV ?? "").Replace("'", "''");

           if (oCheckLogIn.CheckKetChuyen(strThang) == false)
               s_chidinhcls = oTableName.tbl_c_chidinhcls;
           else
               s_chidinhcls = oTableName.tbl_s_chidinhcls;
         
           s_dmcls = oTableName.tbl_dmcls;
           s_dmdoituong = oTableName.tbl_dmdoituong;

            // A negative iTamIn switches the tamin filter off, and 0 or a positive value is
            // matched exactly. For example, iTamIn 0 appends " AND tamin = 0", which also leaves
            // out rows whose tamin is null.
            if (iTamIn < 0)
                sLimit = "";
            else
                sLimit = " AND tamin = " + iTamIn.ToString();

            // pTheoKhoa 1 gives the five variants that include ls.madv = pMaDV. Any other value, 0
            // and 2 included, goes to the else branch, where madv is not tested. Apart from that
            // test, the branches differ only in thanhtienbh: here it is the bare soluong * giabh,
            // null when either is null, while the else branch wraps it in coalesce to 0.
            if (pTheoKhoa == 1)
            {
                // The shared test (dm.bhthanhtoan = 0 OR dt.bhyt NOT IN (1, 2, 3) OR chenhlech >
                // 0) reads dm.bhthanhtoan, which the dm subquery takes from the tbl_dmcls bhyt
                // column. The bhthanhtoan output column, by contrast, is ls.bhyt. Under SQL null
                // rules, a term on a missing join side is null, so the row must pass on another
                // term. For example, a null dt.bhyt leaves only dm.bhthanhtoan = 0 or chenhlech >
                // 0.
                switch (pBH)                               
                {
                    // Case 0 tests xoa = 0, while the other cases use xoa != 1, so only case 0
                    // drops rows whose xoa is another value such as 2; both forms drop rows whose
                    // xoa is null. It applies the shared test with no dathu filter. A row with
                    // dm.bhthanhtoan 1, dt.bhyt 2 and chenhlech 5 satisfies both case 0 and case
                    // 1.
                    case 0:
                        query = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, 
                                      dm.phan, dm.tenphan ,
                                      dm.kho, ls.bhyt as bhthanhtoan , dt.bhyt , dm.maloai,
                                      ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,
                                      ls.madt, ls.mathe, ls.ngaykcb as ngaylap,
                                      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,
                                      ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, ls.soluong* ls.giabh as thanhtienbh, 
                                      coalesce(ls.chenhlech,0) as chenhlech , coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl,
                                      coalesce(ls.miengiam,0) as miengiam,
                                      coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , 
                                      coalesce(ls.thanhtienmg,0) as thanhtienmg
                         FROM (SELECT DISTINCT * FROM " + s_chidinhcls + @" as cls) as ls
                         LEFT JOIN " + s_dmdoituong + @" dt ON ls.madt = dt.madt
                         LEFT JOIN
                              (select ha.maloai, ha.macls as mahh, ha.macha, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, 
                                     2 as phan, '2. Dịch vụ kỹ thuật y tế' as tenphan
                                from " + s_dmcls + @" ha
                              ) as dm ON ls.macls = dm.mahh
                         WHERE ls.mabn = '" + pMaBN + @"' 
                             AND ls.maba ='" + pMaBA + @"'
                             AND ls.madv = '" + pMaDV + @"' 
                             AND COALESCE(dm.macha,'') = ''
                             AND ls.xoa = 0 
                             AND ls.noitru = 1 " + sLimit + @"
                             AND COALESCE(ls.toacon,0) = " + pToaCon.ToString() + @"
                             AND (dm.bhthanhtoan = 0 OR dt.bhyt NOT IN (1, 2, 3) OR coalesce(ls.chenhlech,0) > 0) 
                             AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + pNgay.ToString() + @"
                             AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString();

                        break;

                    // Case 1 requires dm.bhthanhtoan = 1 and dt.bhyt in 1, 2 or 3, joined by AND,
                    // so it drops any row lacking either join match. It does not look at
                    // chenhlech, so a row with both flags set appears here whatever its chenhlech.
                    case 1:
                        query = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, 
                                      dm.phan, dm.tenphan ,dm.kho,
                                      ls.bhyt as bhthanhtoan , dt.bhyt , dm.maloai,
                                      ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,
                                      ls.madt, ls.mathe, ls.ngaykcb as ngaylap,
                                      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,
                                      ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, ls.soluong* ls.giabh as thanhtienbh, 
                                      coalesce(ls.chenhlech,0) as chenhlech , coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl,
                                      coalesce(ls.miengiam,0) as miengiam,
                                      coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , 
                                      coalesce(ls.thanhtienmg,0) as thanhtienmg
                         FROM (SELECT DISTINCT * FROM " + s_chidinhcls + @" as cls) as ls
                         LEFT JOIN " + s_dmdoituong + @" dt ON ls.madt = dt.madt
                         LEFT JOIN
                              (select ha.maloai, ha.macls as mahh, ha.macha, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, 
                                     2 as phan, '2. Dịch vụ kỹ thuật y tế' as tenphan
                                from " + s_dmcls + @" ha
                              ) as dm ON ls.macls = dm.mahh
                         WHERE ls.mabn = '" + pMaBN + @"' 
                             AND ls.maba ='" + pMaBA + @"'
                             AND ls.madv = '" + pMaDV + @"' 
                             AND COALESCE(dm.macha,'') = ''
                             AND ls.xoa != 1 
                             AND ls.noitru = 1 " + sLimit + @"
                             AND COALESCE(ls.toacon,0) = " + pToaCon.ToString() + @"
                             AND dm.bhthanhtoan = 1 
                             AND dt.bhyt IN (1, 2, 3)
                             AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + pNgay.ToString() + @"
                             AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString();

                        break;
                                        
                    // Case 2 adds no bhthanhtoan, bhyt or dathu test, so it returns every row that
                    // any other case can return for the same arguments, because xoa = 0 implies
                    // xoa != 1. It also keeps rows with no tbl_dmcls match, since
                    // COALESCE(dm.macha,'') is '' for them.
                    case 2:
                        query = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, 
                                      dm.phan, dm.tenphan , dm.kho, 
                                      ls.bhyt as bhthanhtoan , dt.bhyt , dm.maloai,
                                      ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,
                                      ls.madt, ls.mathe, ls.ngaykcb as ngaylap,
                                      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,
                                      ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, ls.soluong* ls.giabh as thanhtienbh, 
                                      coalesce(ls.chenhlech,0) as chenhlech , coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl,
                                      coalesce(ls.miengiam,0) as miengiam,
                                      coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , 
                                      coalesce(ls.thanhtienmg,0) as thanhtienmg
                         FROM (SELECT DISTINCT * FROM " + s_chidinhcls + @" as cls) as ls
                         LEFT JOIN " + s_dmdoituong + @" dt ON ls.madt = dt.madt
                         LEFT JOIN
                              (select ha.maloai, ha.macls as mahh, ha.macha, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, 
                                     2 as phan, '2. Dịch vụ kỹ thuật y tế' as tenphan
                                from " + s_dmcls + @" ha
                              ) as dm ON ls.macls = dm.mahh
                         WHERE ls.mabn = '" + pMaBN + @"' 
                             AND ls.maba ='" + pMaBA + @"'
                             AND ls.madv = '" + pMaDV + @"' 
                             AND COALESCE(dm.macha,'') = ''
                             AND ls.xoa != 1 
                             AND ls.noitru = 1 " + sLimit + @"
                             AND COALESCE(ls.toacon,0) = " + pToaCon.ToString() + @"
                             AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + pNgay.ToString() + @"
                             AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString();

                        break;

                    // Case 3 is the shared test of case 0 narrowed to dathu = 1, with xoa != 1 in
                    // place of xoa = 0. Cases 3 and 4 split those rows by dathu, so a row whose
                    // dathu is null or any other value appears in neither.
                    case 3:
                        query = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, 
                                      dm.phan, dm.tenphan , dm.kho, 
                                      ls.bhyt as bhthanhtoan , dt.bhyt , dm.maloai,
                                      ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,
                                      ls.madt, ls.mathe, ls.ngaykcb as ngaylap,
                                      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,
                                      ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, ls.soluong* ls.giabh as thanhtienbh, 
                                      coalesce(ls.chenhlech,0) as chenhlech , coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl,
                                      coalesce(ls.miengiam,0) as miengiam,
                                      coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , 
                                      coalesce(ls.thanhtienmg,0) as thanhtienmg
                         FROM (SELECT DISTINCT * FROM " + s_chidinhcls + @" as cls) as ls
                         LEFT JOIN " + s_dmdoituong + @" dt ON ls.madt = dt.madt
                         LEFT JOIN
                              (select ha.maloai, ha.macls as mahh, ha.macha, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, 
                                     2 as phan, '2. Dịch vụ kỹ thuật y tế' as tenphan
                                from " + s_dmcls + @" ha
                              ) as dm ON ls.macls = dm.mahh
                         WHERE ls.mabn = '" + pMaBN + @"' 
                             AND ls.maba ='" + pMaBA + @"'
                             AND ls.madv = '" + pMaDV + @"' 
                             AND COALESCE(dm.macha,'') = ''
                             AND ls.xoa != 1 
                             AND ls.noitru = 1 " + sLimit + @"
                             AND COALESCE(ls.toacon,0) = " + pToaCon.ToString() + @"
                             AND ls.dathu = 1 
                             AND (dm.bhthanhtoan = 0 OR dt.bhyt NOT IN (1, 2, 3) OR coalesce(ls.chenhlech,0) > 0) 
                             AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + pNgay.ToString() + @"
                             AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString();

                        break;

                    // Case 4 is case 3 with dathu = 0 instead of 1.
                    case 4:
                        query = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, 
                                      dm.phan, dm.tenphan , dm.kho, 
                                      ls.bhyt as bhthanhtoan , dt.bhyt , dm.maloai,
                                      ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,
                                      ls.madt, ls.mathe, ls.ngaykcb as ngaylap,
                                      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,
                                      ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, ls.soluong* ls.giabh as thanhtienbh, 
                                      coalesce(ls.chenhlech,0) as chenhlech , coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl,
                                      coalesce(ls.miengiam,0) as miengiam,
                                      coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , 
                                      coalesce(ls.thanhtienmg,0) as thanhtienmg
                         FROM (SELECT DISTINCT * FROM " + s_chidinhcls + @" as cls) as ls
                         LEFT JOIN " + s_dmdoituong + @" dt ON ls.madt = dt.madt
                         LEFT JOIN
                              (select ha.maloai, ha.macls as mahh, ha.macha, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, 
                                     2 as phan, '2. Dịch vụ kỹ thuật y tế' as tenphan
                                from " + s_dmcls + @" ha
                              ) as dm ON ls.macls = dm.mahh
                         WHERE ls.mabn = '" + pMaBN + @"' 
                             AND ls.maba ='" + pMaBA + @"'
                             AND ls.madv = '" + pMaDV + @"' 
                             AND COALESCE(dm.macha,'') = ''
                             AND ls.xoa != 1 
                             AND ls.noitru = 1 " + sLimit + @"
                             AND COALESCE(ls.toacon,0) = " + pToaCon.ToString() + @"
                             AND ls.dathu = 0 
                             AND (dm.bhthanhtoan = 0 OR dt.bhyt NOT IN (1, 2, 3) OR coalesce(ls.chenhlech,0) > 0) 
                             AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + pNgay.ToString() + @"
                             AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString();

                        break;

                }
            }
            else
            {
                // The same five variants as the pTheoKhoa 1 branch, without the madv test, so
                // pMaDV has no effect and rows for every madv under pMaBN and pMaBA come back.
                switch (pBH)                                
                {
                    // thanhtienbh here is coalesce(soluong * giabh, 0). With soluong 2 and giabh
                    // null, this branch gives 0 where the pTheoKhoa 1 branch gives null.
                    case 0:
                        query = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, 
                                      dm.phan, dm.tenphan , dm.kho, 
                                      ls.bhyt as bhthanhtoan , dt.bhyt , dm.maloai,
                                      ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,
                                      ls.madt, ls.mathe, ls.ngaykcb as ngaylap,
                                      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,
                                      ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, coalesce(ls.soluong* ls.giabh,0) as thanhtienbh, 
                                      coalesce(ls.chenhlech,0) as chenhlech , coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl,
                                      coalesce(ls.miengiam,0) as miengiam,
                                      coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , 
                                      coalesce(ls.thanhtienmg,0) as thanhtienmg
                         FROM (SELECT DISTINCT * FROM " + s_chidinhcls + @" as cls) as ls
                         LEFT JOIN " + s_dmdoituong + @" dt ON ls.madt = dt.madt
                         LEFT JOIN
                              (select ha.maloai, ha.macls as mahh, ha.macha, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, 
                                     2 as phan, '2. Dịch vụ kỹ thuật y tế' as tenphan
                                from " + s_dmcls + @" ha
                              ) as dm ON ls.macls = dm.mahh
                         WHERE ls.mabn = '" + pMaBN + @"' 
                             AND ls.maba ='" + pMaBA + @"'
                             AND COALESCE(dm.macha,'') = ''
                             AND ls.xoa = 0 
                             AND ls.noitru = 1 " + sLimit + @"
                             AND COALESCE(ls.toacon,0) = " + pToaCon.ToString() + @"
                             AND (dm.bhthanhtoan = 0 OR dt.bhyt NOT IN (1, 2, 3) OR coalesce(ls.chenhlech,0) > 0) 
                             AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + pNgay.ToString() + @"
                             AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString();

                        break;

                    // This is the only case whose dm and dt tests are joined by AND, so it alone
                    // requires both a tbl_dmcls and a tbl_dmdoituong match.
                    case 1:
                        query = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, 
                                      dm.phan, dm.tenphan ,dm.kho,
                                      ls.bhyt as bhthanhtoan , dt.bhyt , dm.maloai,
                                      ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,
                                      ls.madt, ls.mathe, ls.ngaykcb as ngaylap,
                                      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,
                                      ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, coalesce(ls.soluong* ls.giabh,0) as thanhtienbh, 
                                      coalesce(ls.chenhlech,0) as chenhlech , coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl,
                                      coalesce(ls.miengiam,0) as miengiam,
                                      coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , 
                                      coalesce(ls.thanhtienmg,0) as thanhtienmg
                         FROM (SELECT DISTINCT * FROM " + s_chidinhcls + @" as cls) as ls
                         LEFT JOIN " + s_dmdoituong + @" dt ON ls.madt = dt.madt
                         LEFT JOIN
                              (select ha.maloai, ha.macls as mahh, ha.macha, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, 
                                     2 as phan, '2. Dịch vụ kỹ thuật y tế' as tenphan
                                from " + s_dmcls + @" ha
                              ) as dm ON ls.macls = dm.mahh
                         WHERE ls.mabn = '" + pMaBN + @"' 
                             AND ls.maba ='" + pMaBA + @"'
                             AND COALESCE(dm.macha,'') = ''
                             AND ls.xoa != 1 
                             AND ls.noitru = 1 " + sLimit + @"
                             AND COALESCE(ls.toacon,0) = " + pToaCon.ToString() + @"
                             AND dm.bhthanhtoan = 1 
                             AND dt.bhyt IN (1, 2, 3)
                             AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + pNgay.ToString() + @"
                             AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString();

                        break;
                                        
                    // With neither the madv test nor any bhthanhtoan, bhyt or dathu test, this
                    // case returns the widest row set of any pBH and pTheoKhoa combination.
                    case 2:
                        query = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, 
                                      dm.phan, dm.tenphan , dm.kho, 
                                      ls.bhyt as bhthanhtoan , dt.bhyt , dm.maloai,
                                      ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,
                                      ls.madt, ls.mathe, ls.ngaykcb as ngaylap,
                                      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,
                                      ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, coalesce(ls.soluong* ls.giabh,0) as thanhtienbh, 
                                      coalesce(ls.chenhlech,0) as chenhlech , coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl,
                                      coalesce(ls.miengiam,0) as miengiam,
                                      coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , 
                                      coalesce(ls.thanhtienmg,0) as thanhtienmg
                         FROM (SELECT DISTINCT * FROM " + s_chidinhcls + @" as cls) as ls
                         LEFT JOIN " + s_dmdoituong + @" dt ON ls.madt = dt.madt
                         LEFT JOIN
                              (select ha.maloai, ha.macls as mahh, ha.macha, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, 
                                     2 as phan, '2. Dịch vụ kỹ thuật y tế' as tenphan
                                from " + s_dmcls + @" ha
                              ) as dm ON ls.macls = dm.mahh
                         WHERE ls.mabn = '" + pMaBN + @"' 
                             AND ls.maba ='" + pMaBA + @"'
                             AND COALESCE(dm.macha,'') = ''
                             AND ls.xoa != 1 
                             AND ls.noitru = 1 " + sLimit + @"
                             AND COALESCE(ls.toacon,0) = " + pToaCon.ToString() + @"
                             AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + pNgay.ToString() + @"
                             AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString();

                        break;

                    // Rows already marked dathu = 1 that pass the shared test, across all madv
                    // values.
                    case 3:
                        query = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, 
                                      dm.phan, dm.tenphan , dm.kho, 
                                      ls.bhyt as bhthanhtoan , dt.bhyt , dm.maloai,
                                      ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,
                                      ls.madt, ls.mathe, ls.ngaykcb as ngaylap,
                                      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,
                                      ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, coalesce(ls.soluong* ls.giabh,0) as thanhtienbh, 
                                      coalesce(ls.chenhlech,0) as chenhlech , coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl,
                                      coalesce(ls.miengiam,0) as miengiam,
                                      coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , 
                                      coalesce(ls.thanhtienmg,0) as thanhtienmg
                         FROM (SELECT DISTINCT * FROM " + s_chidinhcls + @" as cls) as ls
                         LEFT JOIN " + s_dmdoituong + @" dt ON ls.madt = dt.madt
                         LEFT JOIN
                              (select ha.maloai, ha.macls as mahh, ha.macha, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, 
                                     2 as phan, '2. Dịch vụ kỹ thuật y tế' as tenphan
                                from " + s_dmcls + @" ha
                              ) as dm ON ls.macls = dm.mahh
                         WHERE ls.mabn = '" + pMaBN + @"' 
                             AND ls.maba ='" + pMaBA + @"'
                             AND COALESCE(dm.macha,'') = ''
                             AND ls.xoa != 1 
                             AND ls.noitru = 1 " + sLimit + @"
                             AND COALESCE(ls.toacon,0) = " + pToaCon.ToString() + @"
                             AND ls.dathu = 1 
                             AND (dm.bhthanhtoan = 0 OR dt.bhyt NOT IN (1, 2, 3) OR coalesce(ls.chenhlech,0) > 0) 
                             AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + pNgay.ToString() + @"
                             AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString();

                        break;

                    // The dathu = 0 counterpart of case 3 above, across all madv values.
                    case 4:
                        query = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, 
                                      dm.phan, dm.tenphan , dm.kho, 
                                      ls.bhyt as bhthanhtoan , dt.bhyt , dm.maloai,
                                      ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,
                                      ls.madt, ls.mathe, ls.ngaykcb as ngaylap,
                                      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,
                                      ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, coalesce(ls.soluong* ls.giabh,0) as thanhtienbh, 
                                      coalesce(ls.chenhlech,0) as chenhlech , coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl,
                                      coalesce(ls.miengiam,0) as miengiam,
                                      coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , 
                                      coalesce(ls.thanhtienmg,0) as thanhtienmg
                         FROM (SELECT DISTINCT * FROM " + s_chidinhcls + @" as cls) as ls
                         LEFT JOIN " + s_dmdoituong + @" dt ON ls.madt = dt.madt
                         LEFT JOIN
                              (select ha.maloai, ha.macls as mahh, ha.macha, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, 
                                     2 as phan, '2. Dịch vụ kỹ thuật y tế' as tenphan
                                from " + s_dmcls + @" ha
                              ) as dm ON ls.macls = dm.mahh
                         WHERE ls.mabn = '" + pMaBN + @"' 
                             AND ls.maba ='" + pMaBA + @"'
                             AND COALESCE(dm.macha,'') = ''
                             AND ls.xoa != 1 
                             AND ls.noitru = 1 " + sLimit + @"
                             AND COALESCE(ls.toacon,0) = " + pToaCon.ToString() + @"
                             AND ls.dathu = 0 
                             AND (dm.bhthanhtoan = 0 OR dt.bhyt NOT IN (1, 2, 3) OR coalesce(ls.chenhlech,0) > 0) 
                             AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + pNgay.ToString() + @"
                             AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString();

                        break;

                }
            }

            // Every pTheoKhoa and pBH variant selects the same columns in the same order, so the
            // DataTable has one shape whichever variant ran.
            DataTable table = this.GetTable(query);

            return table;
        }
    }
}    
