/*
 * Builds and runs PostgreSQL queries that read a patient's inpatient paraclinical service orders
 * for one admission record and return them as DataTables. GetChiPhiCLS_BH1_2 picks the
 * original-price catalog columns from the "thongtu02" setting, pTT37 and the admission date.
 * GetCanLamSang instead groups services into report sections and filters them by insurance
 * coverage. Both methods pick the order table by calling oCheckLogIn.CheckKetChuyen(strThang),
 * quote text arguments with QuoteLiteral, splice every value into the SQL text and hand the
 * finished string to GetTable.
 */
using System;
using System.Data;
using Npgsql;

namespace DataAccess.Adapter
{
    public partial class TKChiPhiDieuTriAdapter : PgFunctions
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal, for example
        /// O'Neil becomes O''Neil. A null input yields an empty string, so the literal becomes ''.
        /// </summary>
        private static string QuoteLiteral(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Returns inpatient service rows with positive unit price, not deleted, not fully waived
        /// and not tied to a child record, dated on or after iNgay. pTT37 and the admission date
        /// pNgayNV choose which catalog price columns appear as giabh_goc, giadan_goc and
        /// giadv_goc. Any pTT37 other than 0, 1 or 2 matches no case below, so sql is still empty
        /// when it reaches GetTable.
        /// </summary>
        public DataTable GetChiPhiCLS_BH1_2(string pMaBN, string pMaBA, int iNgay, int pTT37, DateTime pNgayNV)
        {
            string sql = "";
            string strCLS_CLS_BAOHIEM;
            // The CheckKetChuyen result for the month in strThang decides which order table is
            // read: tbl_c_chidinhcls when it is false, tbl_s_chidinhcls when it is true.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                strCLS_CLS_BAOHIEM = oTableName.tbl_c_chidinhcls;
            else
                strCLS_CLS_BAOHIEM = oTableName.tbl_s_chidinhcls;
            string strDM_CLS = oTableName.tbl_dmcls;
            string strDMDT = oTableName.tbl_dmdoituong;
            // Patient and record codes are quoted here once and reused in every query branch
            // below.
            string strMaBN = QuoteLiteral(pMaBN);
            string strMaBA = QuoteLiteral(pMaBA);


            // Case 1 of both switches compares against this fixed date built in code. Case 2
            // compares against NgayTT37, which is read from the "ngaytt37" setting, so the two
            // cases can split on different dates.
            DateTime ngaytt37 = new DateTime(2016, 3, 1, 0, 0, 0);
            object ngayTT37 = LibraryApp.ClsThamSo.GetThamSo("ngaytt37");
            DateTime NgayTT37 = Convert.ToDateTime(ngayTT37);
            string chuoi0 = "";
            // Prefixing "0" makes an empty or missing setting parse as 0. A stored 2 becomes "02"
            // and parses as 2. Text that is not a number makes Convert.ToInt16 throw.
            int Thongtu02 = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("thongtu02"));

            // The "ngaytt02" setting holds the cutoff date for Thongtu02 modes 1 and 2. It is
            // converted even when Thongtu02 is 0 and the value goes unused.
            object ngayChot = LibraryApp.ClsThamSo.GetThamSo("ngaytt02");
            DateTime NgayChot = Convert.ToDateTime(ngayChot);
            // chuoi0 is a fragment of the select list that supplies giadan_goc and giadv_goc. Its
            // columns depend on the Thongtu02 mode and the admission date, and are chosen
            // separately from the giabh_goc column picked in the second switch.
            if (Thongtu02 == 0)
            {
                // In mode 0, pTT37 picks the columns. Case 0 always uses the unsuffixed
                // giadan/giadv. Cases 1 and 2 each switch to the next suffix once the admission
                // date reaches their cutoff.
                switch (pTT37)
                {
                    case 0:
                        chuoi0 = " COALESCE(ha.giadan,0) as giadan_goc, COALESCE(ha.giadv,0) as giadv_goc ";
                        break;
                    case 1:
                        // Admitted strictly before the fixed date: keep the unsuffixed prices. On
                        // or after it: use the 03 columns.
                        if (DateTime.Compare(pNgayNV, ngaytt37) < 0)
                        {
                            chuoi0 = " COALESCE(ha.giadan,0) as giadan_goc, COALESCE(ha.giadv,0) as giadv_goc ";
                        }
                        else
                        {
                            chuoi0 = " COALESCE(ha.giadan03,0) as giadan_goc, COALESCE(ha.giadv03,0) as giadv_goc ";
                        }
                        break;
                    case 2:
                        // Uses the date from settings, not the fixed one. Before it the 03 columns
                        // apply, from it onward the 07 columns.
                        if (DateTime.Compare(pNgayNV, NgayTT37) < 0)
                        {
                            chuoi0 = " COALESCE(ha.giadan03,0) as giadan_goc, COALESCE(ha.giadv03,0) as giadv_goc ";
                        }
                        else
                        {
                            chuoi0 = " COALESCE(ha.giadan07,0) as giadan_goc, COALESCE(ha.giadv07,0) as giadv_goc ";
                        }
                        break;
                }
            }
            else if (Thongtu02 == 1)
            {
                // Mode 1 ignores pTT37 and splits only on the ngaytt02 cutoff: before it the
                // unsuffixed prices, on or after it the 03 columns.
                if (DateTime.Compare(pNgayNV, NgayChot) < 0)
                {
                    chuoi0 = " COALESCE(ha.giadan,0) as giadan_goc, COALESCE(ha.giadv,0) as giadv_goc ";
                }
                else
                {
                    chuoi0 = " COALESCE(ha.giadan03,0) as giadan_goc, COALESCE(ha.giadv03,0) as giadv_goc ";
                }
            }
            else if (Thongtu02 == 2)
            {
                 // Mode 2 also splits on the ngaytt02 cutoff, one step later in the suffix order:
                 // before it the 03 columns, on or after it the 07 columns.
                 if (DateTime.Compare(pNgayNV, NgayChot) < 0)
                {
                    chuoi0 = " COALESCE(ha.giadan03,0) as giadan_goc, COALESCE(ha.giadv03,0) as giadv_goc ";
                }
                else
                {
                    chuoi0 = " COALESCE(ha.giadan07,0) as giadan_goc, COALESCE(ha.giadv07,0) as giadv_goc ";
                }
            }
            

            // The select lists differ only in which catalog column becomes giabh_goc. The
            // unsuffixed giabh goes with case 0 and with case 1 before the fixed date, giabh03
            // with case 1 after it and case 2 before NgayTT37, and giabh07 with case 2 after
            // NgayTT37. The only other difference is an extra object filter in one branch.
            switch (pTT37)
            {
                // The inner SELECT DISTINCT * drops order rows that are identical in every column
                // before the joins. The LEFT JOINs keep an order row even when its object or
                // catalog entry is missing, with null names and prices. ngaykcb is turned into a
                // yyyyMMdd number so it can be compared with iNgay, and iNgay must be in that same
                // eight-digit form.
                case 0:
                    sql = " SELECT ls.macls as mahh, ha.tencls as tenhh, ha.tencls as tenhc, ha.dvt, coalesce(ls.tile,0) as tile, " +
    "      ha.kho, ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung, " +
    "      ls.madt, dt.tendt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap, " +
    "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1, " +
    "      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien, " +
    "      ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, ls.dathu, ha.macha, ha.laybo, " +
    "      ha.giabh as giabh_goc, " + chuoi0 +
    ", ls.dichvu " +
    " FROM (SELECT DISTINCT * FROM " + strCLS_CLS_BAOHIEM + " as cls) as ls " +
    " LEFT JOIN " + strDMDT + " dt ON ls.madt = dt.madt " +
    " LEFT JOIN " + strDM_CLS + " ha ON ls.macls = ha.macls " +
    " WHERE ls.mabn = '" + strMaBN + "'" +
    "     AND ls.maba = '" + strMaBA + "'" +
    "     AND ls.dongia > 0 " +
    "      AND ls.xoa != 1 " +
    "      AND ls.noitru = 1 " +
    "      AND coalesce(ls.ptmiengiam,0) != 100 " +
    "      AND COALESCE(ls.macon,'') = '' " +

    "      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + iNgay;
                    break;
                case 1:
                    // Only this branch adds the condition ls.madt IN ('06'), so before the fixed
                    // date case 1 returns rows for that single object code.
                    if (DateTime.Compare(pNgayNV, ngaytt37) < 0)
                    {
                        sql = " SELECT ls.macls as mahh, ha.tencls as tenhh, ha.tencls as tenhc, ha.dvt, coalesce(ls.tile,0) as tile, " +
    "      ha.kho, ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung, " +
    "      ls.madt, dt.tendt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap, " +
    "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1, " +
    "      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien, " +
    "      ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, ls.dathu, ha.macha, ha.laybo, " +
    "      ha.giabh as giabh_goc, " + chuoi0 +
    ", ls.dichvu " +
    " FROM (SELECT DISTINCT * FROM " + strCLS_CLS_BAOHIEM + " as cls) as ls " +
    " LEFT JOIN " + strDMDT + " dt ON ls.madt = dt.madt " +
    " LEFT JOIN " + strDM_CLS + " ha ON ls.macls = ha.macls " +
    " WHERE ls.mabn = '" + strMaBN + "'" +
    "     AND ls.maba = '" + strMaBA + "'" +
    "     AND ls.madt IN ('06') " +
    "     AND ls.dongia > 0 " +
    "      AND ls.xoa != 1 " +
    "      AND ls.noitru = 1 " +
    "      AND coalesce(ls.ptmiengiam,0) != 100 " +
    "      AND COALESCE(ls.macon,'') = '' " +

    "      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + iNgay;
                    }
                    else
                    {
                        sql = " SELECT ls.macls as mahh, ha.tencls as tenhh, ha.tencls as tenhc, ha.dvt, coalesce(ls.tile,0) as tile, " +
    "      ha.kho, ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung, " +
    "      ls.madt, dt.tendt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap, " +
    "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1, " +
    "      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien, " +
    "      ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, ls.dathu, ha.macha, ha.laybo, " +
    "      ha.giabh03 as giabh_goc, " + chuoi0 +
    ", ls.dichvu " +
    " FROM (SELECT DISTINCT * FROM " + strCLS_CLS_BAOHIEM + " as cls) as ls " +
    " LEFT JOIN " + strDMDT + " dt ON ls.madt = dt.madt " +
    " LEFT JOIN " + strDM_CLS + " ha ON ls.macls = ha.macls " +
    " WHERE ls.mabn = '" + strMaBN + "'" +
    "     AND ls.maba = '" + strMaBA + "'" +
    "     AND ls.dongia > 0 " +
    "      AND ls.xoa != 1 " +
    "      AND ls.noitru = 1 " +
    "      AND coalesce(ls.ptmiengiam,0) != 100 " +
    "      AND COALESCE(ls.macon,'') = '' " +

    "      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + iNgay;
                    }
                    break;
                case 2:
                    // Same select list as the later branch of case 1, with giabh03 as giabh_goc.
                    // The branch is chosen by the configured NgayTT37 date.
                    if (DateTime.Compare(pNgayNV, NgayTT37) < 0)
                    {
                        sql = " SELECT ls.macls as mahh, ha.tencls as tenhh, ha.tencls as tenhc, ha.dvt, coalesce(ls.tile,0) as tile, " +
    "      ha.kho, ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung, " +
    "      ls.madt, dt.tendt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap, " +
    "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1, " +
    "      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien, " +
    "      ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, ls.dathu, ha.macha, ha.laybo, " +
    "      ha.giabh03 as giabh_goc, " + chuoi0 +
    ", ls.dichvu " +
    " FROM (SELECT DISTINCT * FROM " + strCLS_CLS_BAOHIEM + " as cls) as ls " +
    " LEFT JOIN " + strDMDT + " dt ON ls.madt = dt.madt " +
    " LEFT JOIN " + strDM_CLS + " ha ON ls.macls = ha.macls " +
    " WHERE ls.mabn = '" + strMaBN + "'" +
    "     AND ls.maba = '" + strMaBA + "'" +
    "     AND ls.dongia > 0 " +
    "      AND ls.xoa != 1 " +
    "      AND ls.noitru = 1 " +
    "      AND coalesce(ls.ptmiengiam,0) != 100 " +
    "      AND COALESCE(ls.macon,'') = '' " +

    "      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + iNgay;
                    }
                    else
                    {
                        sql = " SELECT ls.macls as mahh, ha.tencls as tenhh, ha.tencls as tenhc, ha.dvt, coalesce(ls.tile,0) as tile, " +
    "      ha.kho, ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung, " +
    "      ls.madt, dt.tendt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap, " +
    "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1, " +
    "      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien, " +
    "      ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, ls.dathu, ha.macha, ha.laybo, " +
    "      ha.giabh07 as giabh_goc, " + chuoi0 +
    ", ls.dichvu " +
    " FROM (SELECT DISTINCT * FROM " + strCLS_CLS_BAOHIEM + " as cls) as ls " +
    " LEFT JOIN " + strDMDT + " dt ON ls.madt = dt.madt " +
    " LEFT JOIN " + strDM_CLS + " ha ON ls.macls = ha.macls " +
    " WHERE ls.mabn = '" + strMaBN + "'" +
    "     AND ls.maba = '" + strMaBA + "'" +
    "     AND ls.dongia > 0 " +
    "      AND ls.xoa != 1 " +
    "      AND ls.noitru = 1 " +
    "      AND coalesce(ls.ptmiengiam,0) != 100 " +
    "      AND COALESCE(ls.macon,'') = '' " +

    "      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + iNgay;
                    }
                    break;
            }
            // All branches produce the same column names, so callers read one shape whichever
            // price columns were chosen.
            DataTable dt = GetTable(sql);
            return dt;
        }

        /// <summary>
        /// Returns inpatient service orders for one patient and record, tagged with report section
        /// fields (phan, tenphan, muc, tenmuc) and insurance flags. The fields tongbhyt, quybhyt,
        /// khac and nguoibenh come back as numeric zeros. pBH selects the coverage filter, and
        /// pToaCon with pMaCon restricts rows to one sub-prescription group. Any pBH other than 0,
        /// 1 or 2 leaves sql empty when it reaches GetTable.
        /// </summary>
        public DataTable GetCanLamSang(string pMaBN, string pMaBA, int pBH, int pToaCon, string pMaCon)
        {
            string strCon = "";
            string sql = "";
            // The macon match is added only when pToaCon is 1. Whatever the value, the WHERE
            // clause still requires coalesce(toacon,0) to equal pToaCon, so 0 selects orders with
            // no sub-prescription flag.
            if (pToaCon == 1)
                strCon = " AND coalesce(macon,'') = '" + QuoteLiteral(pMaCon) + "'";
            string strCLS_BAOHIEM;
            // The same month check as in GetChiPhiCLS_BH1_2 chooses between the current and the
            // alternate order table.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                strCLS_BAOHIEM = oTableName.tbl_c_chidinhcls;
            else
                strCLS_BAOHIEM = oTableName.tbl_s_chidinhcls;
            string strDM_CLS = oTableName.tbl_dmcls;
            string strDMDT = oTableName.tbl_dmdoituong;
            string strMaBN = QuoteLiteral(pMaBN);
            string strMaBA = QuoteLiteral(pMaBA);
            // pBH 0 keeps rows whose catalog item has bhyt = 0 or whose object's bhyt is not 1, 2
            // or 3. pBH 1 keeps the rows where both insurance conditions hold. pBH 2 applies
            // neither filter.
            switch (pBH)
            {
                // The dm subquery maps each catalog row to a section. kho 'XN' gives muc '1'. kho
                // 'HA' with maloai 'XQ' or 'SA' gives '2', and other 'HA' rows give '3'. 'PT',
                // 'TT' or 'DV' give '5', and anything else gives '8'. An 'HA' row with null maloai
                // fails both HA tests, because the comparisons yield null, and lands in '8'.
                // dm.kho != 'CV' also drops orders with no catalog match, since a null kho fails
                // that test. Rows are ordered by kho, then maloai.
                case 0:
                    sql = " SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, " +
    "      dm.phan, dm.tenphan , dm.muc , dm.tenmuc , dm.kho, dm.bhthanhtoan , dt.bhyt , " +
    "      dm.maloai, " +
    "      ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung, " +
    "      ls.madt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap, " +
    "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1, " +
    "      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien, " +
    "      0.0 as slxuat, 0.0 as sltra, ls.soluong, " +
    "      0 as tienxuat, 0 as tientra, coalesce(ls.thanhtien,0) as thanhtien, ls.soluong* ls.giabh as thanhtienbh, " +
    "      coalesce(ls.chenhlech,0) as chenhlech, coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl, coalesce(ls.pttraituyen,0) as pttraituyen, coalesce(ls.miengiam,0) as miengiam, " +
    "      coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , " +
    "       coalesce(ls.thanhtienmg,0) as thanhtienmg,  cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh " +
    " FROM (SELECT DISTINCT * FROM " + strCLS_BAOHIEM + " as cls) as ls " +
    " LEFT JOIN " + strDMDT + " dt ON ls.madt = dt.madt " +

    " LEFT JOIN " +
    "      (select ha.maloai, ha.macls as mahh, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, " +
    "             '2' as phan, 'II. DỊCH VỤ KỸ THUẬT Y TẾ :' as tenphan , " +
    "             CASE WHEN ha.kho = 'XN' THEN  '1'  WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2' WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3'  WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5' ELSE '8' END  as muc , " +
    "             CASE WHEN ha.kho = 'XN' THEN  '1. Xét nghiệm:' WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2. Chẩn đoán hình ảnh:'  WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3. Nội soi, thăm dò:' WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5. Thủ thuật, phẫu thuật, dịch vụ:' ELSE '8. Giường bệnh, chuyển viện và dịch vụ khác:'  END  as tenmuc " +
    "       from " + strDM_CLS + " ha " +
    "      ) as dm ON ls.macls = dm.mahh " +

    " WHERE ls.mabn = '" + strMaBN + "'" +
    "      AND ls.maba ='" + strMaBA + "'" +
    "      AND ls.dongia > 0 " +
    "      AND ls.xoa != 1 " +
    "      AND ls.noitru = 1 " +
    "      AND dm.kho != 'CV' " +
    "      AND coalesce(toacon,0) = " + pToaCon + strCon +
    "      AND (dm.bhthanhtoan = 0 OR dt.bhyt NOT IN (1, 2, 3)) " +
    " ORDER BY dm.kho, dm.maloai ";
                    break;
                // Both insurance conditions must hold here: the catalog item is marked bhyt = 1
                // and the joined object's bhyt is 1, 2 or 3. An order whose object is missing has
                // a null dt.bhyt and is excluded.
                case 1:
                    sql = " SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, " +
    "      dm.phan, dm.tenphan , dm.muc , dm.tenmuc , dm.kho, dm.bhthanhtoan , dt.bhyt , " +
    "      dm.maloai, " +
    "      ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung, " +
    "      ls.madt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap, " +
    "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1, " +
    "      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien, " +
    "      0.0 as slxuat, 0.0 as sltra, ls.soluong, " +
    "      0 as tienxuat, 0 as tientra, coalesce(ls.thanhtien,0) as thanhtien, ls.soluong* ls.giabh as thanhtienbh, " +
    "      coalesce(ls.chenhlech,0) as chenhlech, coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl, coalesce(ls.pttraituyen,0) as pttraituyen, coalesce(ls.miengiam,0) as miengiam, " +
    "      coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , " +
    "       coalesce(ls.thanhtienmg,0) as thanhtienmg,  cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh " +
    " FROM (SELECT DISTINCT * FROM " + strCLS_BAOHIEM + " as cls) as ls " +
    " LEFT JOIN " + strDMDT + " dt ON ls.madt = dt.madt " +

    " LEFT JOIN " +
    "      (select ha.maloai, ha.macls as mahh, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, " +
    "             '2' as phan, 'II. DỊCH VỤ KỸ THUẬT Y TẾ :' as tenphan , " +
    "             CASE WHEN ha.kho = 'XN' THEN  '1'  WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2' WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3'  WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5' ELSE '8' END  as muc , " +
    "             CASE WHEN ha.kho = 'XN' THEN  '1. Xét nghiệm:' WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2. Chẩn đoán hình ảnh:'  WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3. Nội soi, thăm dò:' WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5. Thủ thuật, phẫu thuật, dịch vụ:' ELSE '8. Giường bệnh, chuyển viện và dịch vụ khác:'  END  as tenmuc " +
    "       from " + strDM_CLS + " ha " +
    "      ) as dm ON ls.macls = dm.mahh " +

    " WHERE ls.mabn = '" + strMaBN + "'" +
    "      AND ls.maba ='" + strMaBA + "'" +
    "      AND ls.dongia > 0 " +
    "      AND ls.xoa != 1 " +
    "      AND ls.noitru = 1 " +
    "      AND dm.bhthanhtoan = 1 " +
    "      AND dm.kho != 'CV' " +
    "      AND coalesce(toacon,0) = " + pToaCon + strCon + "      AND dt.bhyt IN (1, 2, 3) " +
    " ORDER BY dm.kho, dm.maloai ";
                    break;
                // No coverage filter applies. Unlike cases 0 and 1, the placeholder quantity and
                // money columns are cast to numeric, so their column types can differ from those
                // the other cases return.
                case 2:
                    sql = " SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, " +
    "      dm.phan, dm.tenphan , dm.muc , dm.tenmuc , dm.kho, dm.bhthanhtoan , dt.bhyt , " +
    "      dm.maloai, " +
    "      ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung, " +
    "      ls.madt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap, " +
    "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1, " +
    "      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien, " +
    "      cast(0 as numeric) as slxuat, cast(0 as numeric) as sltra, ls.soluong, " +
    "      cast(0 as numeric) as tienxuat, cast(0 as numeric) as tientra, coalesce(ls.thanhtien,0) as thanhtien, ls.soluong* ls.giabh as thanhtienbh, " +
    "      coalesce(ls.chenhlech,0) as chenhlech , coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl, coalesce(ls.pttraituyen,0) as pttraituyen, coalesce(ls.miengiam,0) as miengiam, " +
    "      coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , " +
    "       coalesce(ls.thanhtienmg,0) as thanhtienmg,  cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh " +
    " FROM (SELECT DISTINCT * FROM " + strCLS_BAOHIEM + " as cls) as ls " +
    " LEFT JOIN " + strDMDT + " dt ON ls.madt = dt.madt " +

    " LEFT JOIN " +
    "      (select ha.maloai, ha.macls as mahh, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, " +
    "             '2' as phan, 'II. DỊCH VỤ KỸ THUẬT Y TẾ :' as tenphan , " +
    "             CASE WHEN ha.kho = 'XN' THEN  '1'  WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2' WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3'  WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5' ELSE '8' END  as muc , " +
    "             CASE WHEN ha.kho = 'XN' THEN  '1. Xét nghiệm:' WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2. Chẩn đoán hình ảnh:'  WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3. Nội soi, thăm dò:' WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5. Thủ thuật, phẫu thuật, dịch vụ:' ELSE '8. Giường bệnh, chuyển viện và dịch vụ khác:'  END  as tenmuc " +
    "       from " + strDM_CLS + " ha " +
    "      ) as dm ON ls.macls = dm.mahh " +

    " WHERE ls.mabn = '" + strMaBN + "'" +
    "      AND ls.maba ='" + strMaBA + "'" +
    "      AND ls.dongia > 0 " +
    "      AND ls.xoa != 1 " +
    "      AND ls.noitru = 1 " +
    "      AND dm.kho != 'CV' " +

    "      AND coalesce(toacon, 0) = " + pToaCon + strCon +
    " ORDER BY dm.kho, dm.maloai ";
                    break;
            }
            // Each branch keeps the same column names and order, so the caller can bind the result
            // the same way for any pBH.
            DataTable dt = GetTable(sql);
            return dt;
        }

    }
}
