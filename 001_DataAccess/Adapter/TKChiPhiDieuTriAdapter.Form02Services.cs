/*
 * Builds and runs one SQL query that returns the service lines of one patient record (mabn, maba)
 * from a chidinhcls table. Each line is joined to its catalogue row and tagged with a section code
 * and heading used to group it on form 02. GetCanLamSang_Mau02 reads two settings through
 * LibraryApp.ClsThamSo and picks the c_ or s_ table set from oCheckLogIn.CheckKetChuyen(strThang).
 * It then splices caller values into the text: string keys with their quotes doubled, and the
 * chiphint list only after ChiPhiNTInList_Mau02 has rebuilt it from parsed numbers. The two query
 * variants chosen by the matd37 setting differ only in how tenhh is built, and the finished text
 * goes to the inherited GetTable.
 */
using System;
using System.Data;
using System.Globalization;

namespace DataAccess.Adapter
{
    public partial class TKChiPhiDieuTriAdapter : PgFunctions
    {
        /// <summary>
        /// Returns one row per matching chidinhcls line with noitru = 1, xoa not 1, a catalogue
        /// entry with no macha and a kho other than CV, sorted by section code then ngaykcb.
        /// pToaCon must equal coalesce(toacon,0) of the rows, and pChiPhiNT must be a parenthesised
        /// list of numbers, or an ArgumentException is thrown before any query is built.
        /// </summary>
        public DataTable GetCanLamSang_Mau02(string pMaBN, string pMaBA, int pToaCon, string pMaCon, string pChiPhiNT)
        { 
            // Stays empty unless pToaCon is 1, so the extra macon filter is added to the WHERE
            // clause only in that case.
            string v_strwhere = "";
            string sSql = "";

            // These hold table names from oTableName rather than values; _giagoc names the
            // catalogue table the dm subquery reads, and _giaTT holds a SQL CASE fragment.
            string _bienLaiTable, _doiTuongTable, _noiTruBNTable, _ttConTable, _giagoc, _giaTT;
            _giaTT = "";

            // A null key becomes an empty string, and each single quote is doubled so the value
            // stays inside the quoted SQL literal it is placed in.
            string _maBN = (pMaBN ?? "").Replace("'", "''");
            string _maBA = (pMaBA ?? "").Replace("'", "''");
            // Called before any SQL is assembled, so a malformed list throws here and no database
            // call is made.
            string _chiPhiNT = ChiPhiNTInList_Mau02(pChiPhiNT);

            // A null pMaCon is compared as an empty string, which matches rows whose macon is null
            // or empty because of the coalesce.
            if (pToaCon == 1) v_strwhere = " AND coalesce(macon,'') = '" + (pMaCon ?? "").Replace("'", "''") + "'";

            // The leading "0" turns an empty setting into "0", so giagoc defaults to 0; a setting
            // of "1" becomes "01" and parses to 1. Non-numeric text or a value above 32767 makes
            // Convert.ToInt16 throw.
            short giagoc = System.Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("phieu02.giagoc"));
            // Same "0" prefix trick as giagoc: an empty setting yields 0 and selects the plain
            // tenhh query below.
            int matd37 = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("maubhyt.matd37"));

            // With giagoc 1 the giabh column prefers giabhdm over giabh. For example, thanhtien
            // 100, giabhdm 0 and giabh 50 gives 50, while giabhdm 60 gives 60. A zero or null
            // thanhtien forces 0 in both branches. thanhtienbh is computed from ls.giabh directly,
            // so under giagoc 1 it can differ from soluong times the giabh column.
            if (giagoc == 1)
                _giaTT = " CASE WHEN coalesce(ls.thanhtien,0) = 0 THEN 0 WHEN coalesce(ls.giabhdm,0) = 0 THEN ls.giabh ELSE ls.giabhdm END ";
            else
                _giaTT = " CASE WHEN coalesce(ls.thanhtien,0) = 0 THEN 0 ELSE ls.giabh END ";

            // The result of CheckKetChuyen for strThang decides whether all three transaction
            // tables come from the c_ set or the s_ set. The catalogue and doituong tables below
            // are the same in both cases.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                _bienLaiTable = oTableName.tbl_c_chidinhcls;
                _noiTruBNTable = oTableName.tbl_c_bnnoitru;
                _ttConTable = oTableName.tbl_c_ttcon;
            }
            else
            {
                _bienLaiTable = oTableName.tbl_s_chidinhcls;
                _noiTruBNTable = oTableName.tbl_s_bnnoitru;
                _ttConTable = oTableName.tbl_s_ttcon;
            }

            // These two tables do not depend on the CheckKetChuyen result.
            _giagoc = oTableName.tbl_dmcls;
            _doiTuongTable = oTableName.tbl_dmdoituong;

            // The only difference between the branches is that, with matd37 1, tenhh is prefixed
            // with macls_td37 and a dash whenever that code is non-empty. Any change to the rest
            // of the query has to be made in both strings.
            if(matd37 == 1)
            {
                // Columns cast to constant zero or empty text carry those names with no data from
                // this table. The ngayhd, ngaylap and ngayhd1 columns are eight-digit numbers in
                // year-month-day order, so numeric comparison follows calendar order. ptthu comes
                // from the bnnoitru row when toacon is 0 and from the ttcon row otherwise.
                sSql = " SELECT ls.macls as mahh, case when coalesce(dm.macls_td37,'') !='' then dm.macls_td37 || '-' || dm.tenhh else dm.tenhh end as tenhh, dm.tenhc, dm.dvt, 0::numeric as stent, 0::numeric as tyle_tt, 0 as thuock, "
                + "     dm.phan, dm.tenphan , dm.muc , dm.tenmuc , dm.kho, ls.bhyt as bhthanhtoan , dt.bhyt , "
                + "     dm.maloai, "
                + "     CASE WHEN coalesce(ls.thanhtien,0) = 0 THEN 0 ELSE ls.dongia END as giavat , "
                + "     CASE WHEN coalesce(ls.thanhtien,0) = 0 THEN 0 ELSE ls.dongia END as dongia , "
                + "     " + _giaTT + " as giabh, "
                + "     '' as handung, ls.madt, ls.mathe, "
                + "     cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd, "
                + "     cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngaylap, "
                + "     cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1, "
                + "     cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien, "
                + "     cast(0 as numeric) as slxuat, cast(0 as numeric) as sltra, ls.soluong, "
                + "     cast(0 as numeric) as tienxuat, cast(0 as numeric) as tientra, coalesce(ls.thanhtien,0) as thanhtien, cast(0 as numeric) as tienxuatbh,  cast(0 as numeric) as tientrabh, "
                + "     ls.soluong* CASE WHEN coalesce(ls.thanhtien,0) = 0 THEN 0 ELSE ls.giabh END as thanhtienbh, "
                + "     coalesce(ls.chenhlech,0) as chenhlech , coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl, coalesce(ls.pttraituyen,0) as pttraituyen, "
                + "     coalesce(ls.miengiam,0) as miengiam, coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , "
                + "      coalesce(ls.thanhtienmg,0) as thanhtienmg, "
                + "     cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh, cast(0 as numeric) as tutra, "
                + "     coalesce(ls.ktcao,0) as ktcao, substr(ls.mathe,1,2) as mathe, "
                + "     coalesce(nt.tienthu_ktc,0) as tienthu_ktc, CASE WHEN coalesce(ls.toacon, 0) = 0 THEN coalesce(nt.ptthu,0) ELSE coalesce(tt.ptthu,0) END as ptthu, 0 as t_trantt, '' as kyhieu "
                + "  FROM (SELECT * FROM " + _bienLaiTable + " as cls WHERE COALESCE(chiphint,0) IN " + _chiPhiNT + ") as ls "
                + "      LEFT JOIN " + _doiTuongTable + " dt ON ls.madt = dt.madt "
                + "      LEFT JOIN " + _noiTruBNTable + " nt ON ls.mabn = nt.mabn AND ls.maba = nt.maba "
                + "      LEFT JOIN " + _ttConTable + " tt ON ls.mabn = tt.mabnme AND ls.maba = tt.maba "
                + "  LEFT JOIN "
                + "      (select ha.maloai, ha.macls as mahh, ha.macha, ha.macls_td37, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, "
                + "             CASE WHEN (ha.kho = 'GB' OR ha.kho = 'KB') and coalesce(ha.ktcao,0) = 0 THEN '01' "
                + "                  WHEN ha.kho = 'XN' and coalesce(ha.ktcao,0) = 0 THEN '02' "
                + "                  WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' OR ha.maloai ='CCT' OR ha.maloai ='MRI' OR ha.maloai ='XQKTS') and coalesce(ha.ktcao,0) = 0 THEN '03' "
                + "                  WHEN (ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' AND ha.maloai !='CCT' AND ha.maloai !='MRI' AND ha.maloai !='XQKTS' and coalesce(ha.ktcao,0) = 0) OR ha.kho = 'CN' THEN '04' "
                + "                  WHEN (ha.kho = 'PT' OR ha.kho ='TT') and coalesce(ha.ktcao,0) = 0 THEN '05' "
                + "                  WHEN ha.kho = 'DV' OR ha.kho ='OX' OR coalesce(ha.ktcao,0) = 1 THEN '06' "
                + "                  WHEN ha.kho = 'MU' and coalesce(ha.ktcao,0) = 0 THEN '07' "
                + "                  WHEN ha.kho = 'CV2' and coalesce(ha.ktcao,0) = 0 THEN '10' "
                + "             END  as phan , "
                + "             CASE WHEN (ha.kho = 'GB' OR ha.kho = 'KB') and coalesce(ha.ktcao,0) = 0 THEN '1. Ngày giường chuyên khoa:' "
                + "                  WHEN ha.kho = 'XN' and coalesce(ha.ktcao,0) = 0 THEN '2. Xét nghiệm:' "
                + "                  WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' OR ha.maloai ='CCT'  OR ha.maloai ='MRI'  OR ha.maloai ='XQKTS') and coalesce(ha.ktcao,0) = 0 THEN '3. Chẩn đoán hình ảnh:' "
                + "                  WHEN (ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' AND ha.maloai !='CCT' AND ha.maloai !='MRI' AND ha.maloai !='XQKTS' and coalesce(ha.ktcao,0) = 0) OR ha.kho = 'CN' THEN '4. Thăm dò chức năng:' "
                + "                  WHEN (ha.kho = 'PT' OR ha.kho ='TT') and coalesce(ha.ktcao,0) = 0 THEN '5. Thủ thuật, phẫu thuật:' "
                + "                  WHEN ha.kho = 'DV' OR ha.kho ='OX' OR coalesce(ha.ktcao,0) = 1 THEN '6. Dịch vụ kỹ thuật cao chi phí lớn:' "
                + "                  WHEN ha.kho = 'MU' and coalesce(ha.ktcao,0) = 0 THEN '7. Máu và chế phẩm máu:' "
                + "                  WHEN ha.kho = 'CV2' and coalesce(ha.ktcao,0) = 0 THEN '10. Vận chuyển:' "
                + "             END  as tenphan, "
                + "             CASE WHEN (ha.kho = 'GB' OR ha.kho = 'KB') and coalesce(ha.ktcao,0) = 0 THEN '01' "
                + "                  WHEN ha.kho = 'XN' and coalesce(ha.ktcao,0) = 0 THEN '02' "
                + "                  WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' OR ha.maloai ='CCT'  OR ha.maloai ='MRI'  OR ha.maloai ='XQKTS') and coalesce(ha.ktcao,0) = 0 THEN '03' "
                + "                  WHEN (ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' AND ha.maloai !='CCT' AND ha.maloai !='MRI' AND ha.maloai !='XQKTS' and coalesce(ha.ktcao,0) = 0) OR ha.kho = 'CN' THEN '04' "
                + "                  WHEN (ha.kho = 'PT' OR ha.kho ='TT') and coalesce(ha.ktcao,0) = 0 THEN '05' "
                + "                  WHEN ha.kho = 'DV' OR ha.kho ='OX' OR coalesce(ha.ktcao,0) = 1 THEN '06' "
                + "                  WHEN ha.kho = 'MU' and coalesce(ha.ktcao,0) = 0 THEN '07' "
                + "                  WHEN ha.kho = 'CV2' and coalesce(ha.ktcao,0) = 0 THEN '13' "
                + "             END  as muc , "
                + "             CASE WHEN (ha.kho = 'GB' OR ha.kho = 'KB') and coalesce(ha.ktcao,0) = 0 THEN '' "
                + "                  WHEN ha.kho = 'XN' and coalesce(ha.ktcao,0) = 0 THEN '' "
                + "                  WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' OR ha.maloai ='CCT'  OR ha.maloai ='MRI'  OR ha.maloai ='XQKTS') and coalesce(ha.ktcao,0) = 0 THEN '' "
                + "                  WHEN (ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' AND ha.maloai !='CCT' AND ha.maloai !='MRI' AND ha.maloai !='XQKTS' and coalesce(ha.ktcao,0) = 0) OR ha.kho = 'CN' THEN '' "
                + "                  WHEN (ha.kho = 'PT' OR ha.kho ='TT') and coalesce(ha.ktcao,0) = 0 THEN '' "
                + "                  WHEN ha.kho = 'DV' OR ha.kho ='OX' OR coalesce(ha.ktcao,0) = 1 THEN '' "
                + "                  WHEN ha.kho = 'MU' and coalesce(ha.ktcao,0) = 0 THEN '' "
                + "                  WHEN ha.kho = 'CV2' and coalesce(ha.ktcao,0) = 0 THEN '' "
                + "             END  as tenmuc "
                + "       from " + _giagoc + " ha "
                + "      ) as dm ON ls.macls = dm.mahh "
                + "  WHERE ls.mabn = '" + _maBN + "' "
                + "      AND ls.maba ='" + _maBA + "' "
                + "      AND COALESCE(dm.macha,'') = '' "
                + "      AND ls.xoa != 1 "
                + "      AND ls.noitru = 1 "
                + "      AND dm.kho != 'CV' "
                + "      AND coalesce(toacon, 0) = " + pToaCon.ToString() + v_strwhere
                + " ORDER BY dm.phan, ls.ngaykcb  ";
            }
            else
            {
                // The CASE blocks in the dm subquery are evaluated top to bottom, so the first
                // match wins. Any kho with ktcao 1 reaches section '06', except CN: the '04'
                // branch tests kho = 'CN' without a ktcao check and fires first. A kho not listed
                // with ktcao 0 gets a null phan, muc and tenphan. muc equals phan except for CV2,
                // where phan is '10' and muc is '13'. Because the codes are zero-padded text, the
                // ORDER BY on phan sorts '07' before '10' as numbers would. The dm.kho != 'CV'
                // test also drops lines with no catalogue match, since the comparison against a
                // null kho is not true.
                sSql = " SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, 0::numeric as stent, 0::numeric as tyle_tt, 0 as thuock, "
                + "      dm.phan, dm.tenphan , dm.muc , dm.tenmuc , dm.kho, ls.bhyt as bhthanhtoan , dt.bhyt , "
                + "      dm.maloai, "
                + "      CASE WHEN coalesce(ls.thanhtien,0) = 0 THEN 0 ELSE ls.dongia END as giavat , "
                + "      CASE WHEN coalesce(ls.thanhtien,0) = 0 THEN 0 ELSE ls.dongia END as dongia , "
                + "      " + _giaTT + " as giabh, "
                + "      '' as handung, ls.madt, ls.mathe, "
                + "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd, "
                + "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngaylap, "
                + "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1, "
                + "      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien, "
                + "      cast(0 as numeric) as slxuat, cast(0 as numeric) as sltra, ls.soluong, "
                + "      cast(0 as numeric) as tienxuat, cast(0 as numeric) as tientra, coalesce(ls.thanhtien,0) as thanhtien, cast(0 as numeric) as tienxuatbh,  cast(0 as numeric) as tientrabh, "
                + "      ls.soluong* CASE WHEN coalesce(ls.thanhtien,0) = 0 THEN 0 ELSE ls.giabh END as thanhtienbh, "
                + "      coalesce(ls.chenhlech,0) as chenhlech , coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl, coalesce(ls.pttraituyen,0) as pttraituyen, "
                + "      coalesce(ls.miengiam,0) as miengiam, coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , "
                + "       coalesce(ls.thanhtienmg,0) as thanhtienmg, "
                + "      cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh, cast(0 as numeric) as tutra, "
                + "      coalesce(ls.ktcao,0) as ktcao, substr(ls.mathe,1,2) as mathe, "
                + "      coalesce(nt.tienthu_ktc,0) as tienthu_ktc, CASE WHEN coalesce(ls.toacon, 0) = 0 THEN coalesce(nt.ptthu,0) ELSE coalesce(tt.ptthu,0) END as ptthu, 0 as t_trantt, '' as kyhieu "
                + " FROM (SELECT * FROM " + _bienLaiTable + " as cls WHERE COALESCE(chiphint,0) IN " + _chiPhiNT + ") as ls "
                + "      LEFT JOIN " + _doiTuongTable + " dt ON ls.madt = dt.madt "
                + "      LEFT JOIN " + _noiTruBNTable + " nt ON ls.mabn = nt.mabn AND ls.maba = nt.maba "
                + "      LEFT JOIN " + _ttConTable + " tt ON ls.mabn = tt.mabnme AND ls.maba = tt.maba "
                + " LEFT JOIN "
                + "      (select ha.maloai, ha.macls as mahh, ha.macha, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, "
                + "             CASE WHEN (ha.kho = 'GB' OR ha.kho = 'KB') and coalesce(ha.ktcao,0) = 0 THEN '01' "
                + "                  WHEN ha.kho = 'XN' and coalesce(ha.ktcao,0) = 0 THEN '02' "
                + "                  WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' OR ha.maloai ='CCT'  OR ha.maloai ='MRI'  OR ha.maloai ='XQKTS') and coalesce(ha.ktcao,0) = 0 THEN '03' "
                + "                  WHEN (ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' and ha.maloai !='CCT' and ha.maloai !='MRI' AND ha.maloai !='XQKTS' and coalesce(ha.ktcao,0) = 0) OR ha.kho = 'CN' THEN '04' "
                + "                  WHEN (ha.kho = 'PT' OR ha.kho ='TT') and coalesce(ha.ktcao,0) = 0 THEN '05' "
                + "                  WHEN ha.kho = 'DV' OR ha.kho ='OX' OR coalesce(ha.ktcao,0) = 1 THEN '06' "
                + "                  WHEN ha.kho = 'MU' and coalesce(ha.ktcao,0) = 0 THEN '07' "
                + "                  WHEN ha.kho = 'CV2' and coalesce(ha.ktcao,0) = 0 THEN '10' "
                + "             END  as phan , "
                + "             CASE WHEN (ha.kho = 'GB' OR ha.kho = 'KB') and coalesce(ha.ktcao,0) = 0 THEN '1. Ngày giường chuyên khoa:' "
                + "                  WHEN ha.kho = 'XN' and coalesce(ha.ktcao,0) = 0 THEN '2. Xét nghiệm:' "
                + "                  WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' OR ha.maloai ='CCT'  OR ha.maloai ='MRI'  OR ha.maloai ='XQKTS') and coalesce(ha.ktcao,0) = 0 THEN '3. Chẩn đoán hình ảnh:' "
                + "                  WHEN (ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' and ha.maloai !='CCT' and ha.maloai !='MRI' AND ha.maloai !='XQKTS' and coalesce(ha.ktcao,0) = 0) OR ha.kho = 'CN' THEN '4. Thăm dò chức năng:' "
                + "                  WHEN (ha.kho = 'PT' OR ha.kho ='TT') and coalesce(ha.ktcao,0) = 0 THEN '5. Thủ thuật, phẫu thuật:' "
                + "                  WHEN ha.kho = 'DV' OR ha.kho ='OX' OR coalesce(ha.ktcao,0) = 1 THEN '6. Dịch vụ kỹ thuật cao chi phí lớn:' "
                + "                  WHEN ha.kho = 'MU' and coalesce(ha.ktcao,0) = 0 THEN '7. Máu và chế phẩm máu:' "
                + "                  WHEN ha.kho = 'CV2' and coalesce(ha.ktcao,0) = 0 THEN '10. Vận chuyển:' "
                + "             END  as tenphan, "
                + "             CASE WHEN (ha.kho = 'GB' OR ha.kho = 'KB') and coalesce(ha.ktcao,0) = 0 THEN '01' "
                + "                  WHEN ha.kho = 'XN' and coalesce(ha.ktcao,0) = 0 THEN '02' "
                + "                  WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' OR ha.maloai ='CCT'  OR ha.maloai ='MRI'  OR ha.maloai ='XQKTS') and coalesce(ha.ktcao,0) = 0 THEN '03' "
                + "                  WHEN (ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' and ha.maloai !='MRI' AND ha.maloai !='XQKTS' and ha.maloai !='CCT' and coalesce(ha.ktcao,0) = 0) OR ha.kho = 'CN' THEN '04' "
                + "                  WHEN (ha.kho = 'PT' OR ha.kho ='TT') and coalesce(ha.ktcao,0) = 0 THEN '05' "
                + "                  WHEN ha.kho = 'DV' OR ha.kho ='OX' OR coalesce(ha.ktcao,0) = 1 THEN '06' "
                + "                  WHEN ha.kho = 'MU' and coalesce(ha.ktcao,0) = 0 THEN '07' "
                + "                  WHEN ha.kho = 'CV2' and coalesce(ha.ktcao,0) = 0 THEN '13' "
                + "             END  as muc , "
                + "             CASE WHEN (ha.kho = 'GB' OR ha.kho = 'KB') and coalesce(ha.ktcao,0) = 0 THEN '' "
                + "                  WHEN ha.kho = 'XN' and coalesce(ha.ktcao,0) = 0 THEN '' "
                + "                  WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA'  OR ha.maloai ='MRI'  OR ha.maloai ='XQKTS') and coalesce(ha.ktcao,0) = 0 THEN '' "
                + "                  WHEN (ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' and ha.maloai !='MRI' AND ha.maloai !='XQKTS' and coalesce(ha.ktcao,0) = 0) OR ha.kho = 'CN' THEN '' "
                + "                  WHEN (ha.kho = 'PT' OR ha.kho ='TT') and coalesce(ha.ktcao,0) = 0 THEN '' "
                + "                  WHEN ha.kho = 'DV' OR ha.kho ='OX' OR coalesce(ha.ktcao,0) = 1 THEN '' "
                + "                  WHEN ha.kho = 'MU' and coalesce(ha.ktcao,0) = 0 THEN '' "
                + "                  WHEN ha.kho = 'CV2' and coalesce(ha.ktcao,0) = 0 THEN '' "
                + "             END  as tenmuc "
                + "       from " + _giagoc + " ha "
                + "      ) as dm ON ls.macls = dm.mahh "
                + "  WHERE ls.mabn = '" + _maBN + "' "
                + "      AND ls.maba ='" + _maBA + "' "
                + "      AND COALESCE(dm.macha,'') = '' "
                + "      AND ls.xoa != 1 "
                + "      AND ls.noitru = 1 "
                + "      AND dm.kho != 'CV' "
                + "      AND coalesce(toacon, 0) = " + pToaCon.ToString() + v_strwhere +
                " ORDER BY dm.phan, ls.ngaykcb ";
            }
            
            // The assembled text is passed to the inherited GetTable, and its table is returned
            // without further processing.
            DataTable dt = GetTable(sSql);
            
            return dt;
        }

        /// <summary>
        /// Rebuilds a parenthesised chiphint list so that only invariant-culture decimal numbers
        /// reach the IN clause. For example, "( '0', 1 )" becomes "(0,1)".
        /// </summary>
        private static string ChiPhiNTInList_Mau02(string pChiPhiNT)
        {
            // A null argument is treated as an empty string, which then fails the bracket check
            // and throws.
            string s = (pChiPhiNT ?? "").Trim();
            // The text must start with '(' and end with ')' and hold at least those two
            // characters; anything else is rejected before splitting.
            if (s.Length < 2 || s[0] != '(' || s[s.Length - 1] != ')')
                throw new ArgumentException("Invalid chiphint list.", "pChiPhiNT");
            // "()" splits into one empty item, which fails to parse, so an empty list throws
            // instead of producing an empty IN clause. Items are split on commas only, so a
            // thousands separator such as "1,000" turns into two items.
            string[] items = s.Substring(1, s.Length - 2).Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                decimal v;
                // Spaces are trimmed first and single quotes second, so items written as quoted
                // strings like '2' are accepted as numbers.
                string item = items[i].Trim().Trim('\'');
                // Only an optional leading sign and a decimal point are allowed, parsed with the
                // invariant culture. Exponents, currency symbols and a comma as decimal mark are
                // rejected.
                if (!decimal.TryParse(item, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out v))
                    throw new ArgumentException("Invalid chiphint list.", "pChiPhiNT");
                // Each item is replaced by the parsed value's invariant text, so the SQL receives
                // a plain number. Decimal keeps its written scale, so "1.50" comes back as "1.50".
                items[i] = v.ToString(CultureInfo.InvariantCulture);
            }
            // The items are rejoined with commas and no spaces, and the result is wrapped in
            // parentheses ready to follow IN.
            return "(" + string.Join(",", items) + ")";
        }
    }
}
