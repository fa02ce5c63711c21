/*
 * Builds PostgreSQL report queries that list a patient's service lines from the chidinhcls tables
 * named by oTableName, each tagged with section fields (phan, tenphan, muc, tenmuc) derived from
 * the catalogue kho and maloai. GetCanLamSang_Mau02 reads two settings through ClsThamSo, picks
 * the current or transferred table pair with oCheckLogIn.CheckKetChuyen(strThang), and assembles
 * one of two query variants. GetCanLamSangChuyenVien makes the same table choice and picks one of
 * three variants by pBH, keeping only catalogue items whose kho is 'CV'. Text arguments pass
 * through EscapeSqlText before concatenation, integers are concatenated directly, and the chiphint
 * list is rebuilt by BuildNumberList. Both public methods hand the finished text to GetTable and
 * return its DataTable unchanged.
 */
using System;
using System.Data;
using System.Globalization;
using LibraryApp;

namespace DataAccess.Adapter
{
   public partial class TKChiPhiDieuTriAdapter:PgFunctions
   {
       #region mẫu 02
       /// <summary>
       /// Returns one row per service line for pMaBN, pMaBA and pMaDV that has noitru = 1 and xoa
       /// other than 1. The line's ngaykcb must fall within pTuNgay..pDenNgay inclusive, and its
       /// chiphint, with null read as 0, must be in pChiPhiNT. Each row carries the line's amounts
       /// plus section codes and headings, so callers can group lines under numbered sections.
       /// pTuNgay and pDenNgay must be yyyyMMdd integers, because they are compared with ngaykcb
       /// rendered in that form and cast to numeric.
       /// </summary>
       public DataTable GetCanLamSang_Mau02(string pMaBN, string pMaBA, string pMaDV, int pTuNgay, int pDenNgay, int pToaCon, string pMaCon, string pChiPhiNT)
       {
           // Stays empty unless pToaCon is 1; the extra test then compares macon with pMaCon, with
           // a null macon read as ''.
           string sDK_MaCon = "";
           string query = "";

           // Any other pToaCon value only takes part in the toacon equality test further down,
           // with a null toacon read as 0, and pMaCon is then ignored.
           if (pToaCon == 1)
               sDK_MaCon = " AND coalesce(macon,'') = '" + EscapeSqlText(pMaCon) + "'";

           // Prefixing "0" makes an empty or null setting parse as 0, and a setting of "1" parse
           // as 1 (from "01"). Non-numeric text makes Convert.ToInt16 throw FormatException. Only
           // the exact value 1 switches to the alternate giabh rule below.
           int IsShowGiaGoc = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("phieu02.giagoc"));
           // Read the same way as the setting above; only 1 selects the first query variant, which
           // prefixes item names with macls_td37 and filters differently.
           int ishienmabhyt = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("maubhyt.matd37"));
           
           string strGiaBHGoc = "";
           // Both forms give giabh 0 when the line's thanhtien is null or 0. With the setting on,
           // a non-zero giabhdm takes precedence over giabh. For example, thanhtien 50000, giabhdm
           // 0 and giabh 40000 give 40000, while the same line with giabhdm 35000 gives 35000.
           // With the setting off, the stored giabh is used.
           if (IsShowGiaGoc == 1)
               strGiaBHGoc = " CASE WHEN coalesce(ls.thanhtien,0) = 0 THEN 0 WHEN coalesce(ls.giabhdm,0) = 0 THEN ls.giabh ELSE ls.giabhdm END ";
           else
               strGiaBHGoc = " CASE WHEN coalesce(ls.thanhtien,0) = 0 THEN 0 ELSE ls.giabh END ";


           // Set together so the service table and the table joined for tienthu_ktc and ptthu
           // always come from the same pair.
           string tableNameCls = "", tableNameNt = "";
           // CheckKetChuyen(strThang) decides between the tbl_c_ and tbl_s_ tables; a true result
           // selects the tbl_s_ pair.
           if (!oCheckLogIn.CheckKetChuyen(strThang))
           {
               tableNameCls = oTableName.tbl_c_chidinhcls;
               tableNameNt = oTableName.tbl_c_bnnoitru;
           }
           else
           {
               tableNameCls = oTableName.tbl_s_chidinhcls;
               tableNameNt = oTableName.tbl_s_bnnoitru;
           }
           // The catalogue is the same in both table modes; it supplies names, unit, kho, maloai
           // and the values the section CASE expressions test.
           string tableHhTemp = oTableName.tbl_dmcls;

           // Left-joined on madt only to supply dt.bhyt; a line with no match gets a null bhyt but
           // is kept.
           string TableDoiTupTemp = oTableName.tbl_dmdoituong;

           
           // The variants differ beyond the name prefix. This one keeps only lines with dongia >
           // 0, does not test macha, and counts MRI and XQKTS under phan '03'. The else variant
           // drops the dongia test, keeps only catalogue rows with an empty macha, and sends MRI
           // and XQKTS to '04'.
           if (ishienmabhyt == 1)
           {
               // tenhh becomes macls_td37 || '-' || tenhh when macls_td37 is non-empty, so 'A1'
               // and 'X' give 'A1-X'; otherwise the plain name is used. giavat and dongia both
               // hold the stored dongia, zeroed when thanhtien is null or 0. Columns such as
               // stent, slxuat, tienxuat and tongbhyt are fixed zeros. thanhtienbh multiplies
               // soluong by the stored giabh, not the computed giabh column. SELECT DISTINCT *
               // collapses fully identical rows before joining. The nt join on mabn and maba
               // repeats a line for each matching row.
               query = " SELECT ls.macls as mahh, case when coalesce(dm.macls_td37,'') !='' then dm.macls_td37 || '-' || dm.tenhh else dm.tenhh end as tenhh, " +
                       "        dm.tenhc, dm.dvt, 0::numeric as stent, 0::numeric as tyle_tt, 0 as thuock, " +
                       "     dm.phan, dm.tenphan , dm.muc , dm.tenmuc , dm.kho, ls.bhyt as bhthanhtoan , dt.bhyt , " +
                       "      dm.maloai, " +
                       "      CASE WHEN coalesce(ls.thanhtien,0) = 0 THEN 0 ELSE ls.dongia END as giavat , " +
                       "      CASE WHEN coalesce(ls.thanhtien,0) = 0 THEN 0 ELSE ls.dongia END as dongia , " +
                       "      " + strGiaBHGoc + " as giabh, " +
                       "      '' as handung, ls.madt, ls.mathe, " +
                       "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd, " +
                       "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngaylap, " +
                       "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1, " +
                       "      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien, " +
                       "      cast(0 as numeric) as slxuat, cast(0 as numeric) as sltra, coalesce(ls.soluong,0) as soluong, " +
                       "      cast(0 as numeric) as tienxuat, cast(0 as numeric) as tientra, current.isnull(ls.thanhtien,0) as thanhtien, cast(0 as numeric) as tienxuatbh,  cast(0 as numeric) as tientrabh, " +
                       "      ls.soluong* ls.giabh as thanhtienbh, " +
                       "      current.isnull(ls.chenhlech,0) as chenhlech , current.isnull(ls.chenhlech,0)* ls.soluong as thanhtiencl, coalesce(ls.pttraituyen,0) as pttraituyen, current.isnull(ls.miengiam,0) as miengiam, " +
                       "      current.isnull(ls.ptmiengiam,0.00) as ptmiengiam , current.isnull(ls.dichvu,0) as dichvu ,  " +
                       "      current.isnull(ls.thanhtienmg,0) as thanhtienmg, " +
                       "      cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh, cast(0 as numeric) as tutra, " +
                       "      coalesce(ls.ktcao,0) as ktcao, substr(ls.mathe,1,2) as mathe, " +
                       "      coalesce(nt.tienthu_ktc,0) as tienthu_ktc, coalesce(nt.ptthu,0) as ptthu, 0 as t_trantt "+
                       "  FROM (SELECT DISTINCT * FROM " + tableNameCls + " as cls WHERE COALESCE(chiphint,0) IN " + BuildNumberList(pChiPhiNT) + ") as ls  "+
                       "      LEFT JOIN " + TableDoiTupTemp + " dt ON ls.madt = dt.madt " +
                       "      LEFT JOIN " + tableNameNt + " nt ON ls.mabn = nt.mabn AND ls.maba = nt.maba " +
                       "  LEFT JOIN " +
                       "       (select ha.maloai, ha.macls as mahh,ha.macls_td37, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho,  "+
                       "              CASE WHEN (ha.kho = 'GB' OR ha.kho = 'KB') and coalesce(ha.ktcao,0) = 0 THEN '01'  " +
                       "                   WHEN ha.kho = 'XN' and coalesce(ha.ktcao,0) = 0 THEN '02'  " +
                       "                   WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' OR ha.maloai ='CCT'  OR ha.maloai ='MRI'  OR ha.maloai ='XQKTS') and coalesce(ha.ktcao,0) = 0 THEN '03'  " +
                       "                   WHEN (ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' AND ha.maloai !='CCT' and ha.maloai !='MRI' AND ha.maloai !='XQKTS' and coalesce(ha.ktcao,0) = 0) OR ha.kho = 'CN' THEN '04'  " +
                       "                   WHEN (ha.kho = 'PT' OR ha.kho ='TT') and coalesce(ha.ktcao,0) = 0 THEN '05'  " +
                       "                   WHEN ha.kho = 'DV' OR ha.kho ='OX' OR coalesce(ha.ktcao,0) = 1 THEN '06'  " +
                       "                   WHEN ha.kho = 'MU' and coalesce(ha.ktcao,0) = 0 THEN '07'  " +
                       "                   WHEN ha.kho = 'CV2' and coalesce(ha.ktcao,0) = 0 THEN '10'  " +
                       "              END  as phan , " +
                       "              CASE WHEN (ha.kho = 'GB' OR ha.kho = 'KB') and coalesce(ha.ktcao,0) = 0 THEN '1. Ngày giường chuyên khoa:'  " +
                       "                   WHEN ha.kho = 'XN' and coalesce(ha.ktcao,0) = 0 THEN '2. Xét nghiệm:'  " +
                       "                   WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' OR ha.maloai ='CCT'  OR ha.maloai ='MRI'  OR ha.maloai ='XQKTS') and coalesce(ha.ktcao,0) = 0 THEN '3. Chẩn đoán hình ảnh:'  " +
                       "                   WHEN (ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' and ha.maloai !='CCT' and ha.maloai !='MRI' AND ha.maloai !='XQKTS' and coalesce(ha.ktcao,0) = 0) OR ha.kho = 'CN' THEN '4. Thăm dò chức năng:'  " +
                       "                   WHEN (ha.kho = 'PT' OR ha.kho ='TT') and coalesce(ha.ktcao,0) = 0 THEN '5. Thủ thuật, phẫu thuật:'  " +
                       "                   WHEN ha.kho = 'DV' OR ha.kho ='OX' OR coalesce(ha.ktcao,0) = 1 THEN '6. Dịch vụ kỹ thuật cao chi phí lớn:' " +
                       "                   WHEN ha.kho = 'MU' and coalesce(ha.ktcao,0) = 0 THEN '7. Máu và chế phẩm máu:'   " +
                       "                   WHEN ha.kho = 'CV2' and coalesce(ha.ktcao,0) = 0 THEN '10. Vận chuyển:'  " +
                       "              END  as tenphan," +
                       "              CASE WHEN (ha.kho = 'GB' OR ha.kho = 'KB') and coalesce(ha.ktcao,0) = 0 THEN '01'  " +
                       "                   WHEN ha.kho = 'XN' and coalesce(ha.ktcao,0) = 0 THEN '02'  " +
                       "                   WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' OR ha.maloai ='CCT'  OR ha.maloai ='MRI'  OR ha.maloai ='XQKTS') and coalesce(ha.ktcao,0) = 0 THEN '03'  " +
                       "                   WHEN (ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' and ha.maloai !='CCT' and ha.maloai !='MRI' AND ha.maloai !='XQKTS' and coalesce(ha.ktcao,0) = 0) OR ha.kho = 'CN' THEN '04'  " +
                       "                   WHEN (ha.kho = 'PT' OR ha.kho ='TT') and coalesce(ha.ktcao,0) = 0 THEN '05'  " +
                       "                   WHEN ha.kho = 'DV' OR ha.kho ='OX' OR coalesce(ha.ktcao,0) = 1 THEN '06'  " +
                       "                   WHEN ha.kho = 'MU' and coalesce(ha.ktcao,0) = 0 THEN '07'  " +
                       "                   WHEN ha.kho = 'CV2' and coalesce(ha.ktcao,0) = 0 THEN '13'  " +
                       "              END  as muc , " +
                       "              CASE WHEN (ha.kho = 'GB' OR ha.kho = 'KB') and coalesce(ha.ktcao,0) = 0 THEN ''  " +
                       "                   WHEN ha.kho = 'XN' and coalesce(ha.ktcao,0) = 0 THEN ''  " +
                       "                   WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' OR ha.maloai ='CCT'  OR ha.maloai ='MRI'  OR ha.maloai ='XQKTS') and coalesce(ha.ktcao,0) = 0 THEN ''  " +
                       "                   WHEN (ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' and ha.maloai !='CCT' and ha.maloai !='MRI' AND ha.maloai !='XQKTS' and coalesce(ha.ktcao,0) = 0) OR ha.kho = 'CN' THEN ''  " +
                       "                   WHEN (ha.kho = 'PT' OR ha.kho ='TT') and coalesce(ha.ktcao,0) = 0 THEN ''  " +
                       "                   WHEN ha.kho = 'DV' OR ha.kho ='OX' OR coalesce(ha.ktcao,0) = 1 THEN ''  " +
                       "                   WHEN ha.kho = 'MU' and coalesce(ha.ktcao,0) = 0 THEN ''  " +
                       "                   WHEN ha.kho = 'CV2' and coalesce(ha.ktcao,0) = 0 THEN ''  " +
                       "              END  as tenmuc  " +
                       "        from " + tableHhTemp + " ha " +
                       "       ) as dm ON ls.macls = dm.mahh " +
                       "  WHERE ls.mabn = '" + EscapeSqlText(pMaBN) + "'  " +
                       "      AND ls.maba ='" + EscapeSqlText(pMaBA) + "'  " +
                       "      AND ls.madv = '" + EscapeSqlText(pMaDV) + "' " + 
                       "      AND ls.dongia > 0 " +
                       "      AND ls.xoa != 1 " +
                       "      AND ls.noitru = 1 " +
                       "      AND dm.kho != 'CV' " +
                       "      AND coalesce(toacon, 0) = " + pToaCon + sDK_MaCon +
                       "      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + pTuNgay +
                       "      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + pDenNgay;
           }
           else
           {
               // In the section CASE the first matching WHEN wins. Every branch except '04' and
               // '06' requires ktcao 0, so ktcao 1 lands in '06' whatever the kho. The exception
               // is kho 'CN', which matches the '04' branch first because its OR sits outside the
               // ktcao test. A kho that fits no branch gives null phan, tenphan and muc, and
               // tenmuc is always ''. CV2 gets phan '10' but muc '13'. Because dm is left-joined,
               // the dm.kho != 'CV' test also drops lines with no catalogue match.
               query = " SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, 0::numeric as stent, 0::numeric as tyle_tt, 0 as thuock, " +
                       "     dm.phan, dm.tenphan , dm.muc , dm.tenmuc , dm.kho, ls.bhyt as bhthanhtoan , dt.bhyt , " +
                       "      dm.maloai, " +
                       "      CASE WHEN coalesce(ls.thanhtien,0) = 0  THEN 0 ELSE ls.dongia END as giavat , " +
                       "      CASE WHEN coalesce(ls.thanhtien,0) = 0  THEN 0 ELSE ls.dongia END as dongia , " +
                       "      " + strGiaBHGoc + " as giabh, " +
                       "      '' as handung, ls.madt, ls.mathe, " +
                       "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd, " +
                       "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngaylap, " +
                       "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1, " +
                       "      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien, " +
                       "      cast(0 as numeric) as slxuat, cast(0 as numeric) as sltra, coalesce(ls.soluong,0) as soluong, " +
                       "      cast(0 as numeric) as tienxuat, cast(0 as numeric) as tientra, current.isnull(ls.thanhtien,0) as thanhtien, cast(0 as numeric) as tienxuatbh,  cast(0 as numeric) as tientrabh, " +
                "      ls.soluong* ls.giabh as thanhtienbh, " +
                "      current.isnull(ls.chenhlech,0) as chenhlech , current.isnull(ls.chenhlech,0)* ls.soluong as thanhtiencl, coalesce(ls.pttraituyen,0) as pttraituyen, current.isnull(ls.miengiam,0) as miengiam, " +
                "      current.isnull(ls.ptmiengiam,0.00) as ptmiengiam , current.isnull(ls.dichvu,0) as dichvu ,  " +
                "      current.isnull(ls.thanhtienmg,0) as thanhtienmg, " +
                "      cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh, cast(0 as numeric) as tutra, " +
                "      coalesce(ls.ktcao,0) as ktcao, substr(ls.mathe,1,2) as mathe, " +
                "      coalesce(nt.tienthu_ktc,0) as tienthu_ktc, coalesce(nt.ptthu,0) as ptthu, 0 as t_trantt " +
                "  FROM (SELECT DISTINCT * FROM " + tableNameCls + " as cls WHERE COALESCE(chiphint,0) IN " + BuildNumberList(pChiPhiNT) + ") as ls  " +
                "      LEFT JOIN " + TableDoiTupTemp + " dt ON ls.madt = dt.madt " +
                "      LEFT JOIN " + tableNameNt + " nt ON ls.mabn = nt.mabn AND ls.maba = nt.maba " +
                "  LEFT JOIN " +
                "       (select ha.maloai, ha.macls as mahh, ha.macha, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho,  " +
                "              CASE WHEN (ha.kho = 'GB' OR ha.kho = 'KB') and coalesce(ha.ktcao,0) = 0 THEN '01'  " +
                "                   WHEN ha.kho = 'XN' and coalesce(ha.ktcao,0) = 0 THEN '02'  " +
                "                   WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' OR ha.maloai ='CCT') and coalesce(ha.ktcao,0) = 0 THEN '03'  " +
                "                   WHEN (ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' AND ha.maloai !='CCT' and coalesce(ha.ktcao,0) = 0) OR ha.kho = 'CN' THEN '04'  " +
                "                   WHEN (ha.kho = 'PT' OR ha.kho ='TT') and coalesce(ha.ktcao,0) = 0 THEN '05'  " +
                "                   WHEN ha.kho = 'DV' OR ha.kho ='OX' OR coalesce(ha.ktcao,0) = 1 THEN '06'  " +
                "                   WHEN ha.kho = 'MU' and coalesce(ha.ktcao,0) = 0 THEN '07'  " +
                "                   WHEN ha.kho = 'CV2' and coalesce(ha.ktcao,0) = 0 THEN '10'  " +
                "              END  as phan , " +
                "              CASE WHEN (ha.kho = 'GB' OR ha.kho = 'KB') and coalesce(ha.ktcao,0) = 0 THEN '1. Ngày giường chuyên khoa:'  " +
                "                   WHEN ha.kho = 'XN' and coalesce(ha.ktcao,0) = 0 THEN '2. Xét nghiệm:'  " +
                "                   WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' OR ha.maloai ='CCT') and coalesce(ha.ktcao,0) = 0 THEN '3. Chẩn đoán hình ảnh:'  " +
                "                   WHEN (ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' and ha.maloai !='CCT' and coalesce(ha.ktcao,0) = 0) OR ha.kho = 'CN' THEN '4. Thăm dò chức năng:'  " +
                "                   WHEN (ha.kho = 'PT' OR ha.kho ='TT') and coalesce(ha.ktcao,0) = 0 THEN '5. Thủ thuật, phẫu thuật:'  " +
                "                   WHEN ha.kho = 'DV' OR ha.kho ='OX' OR coalesce(ha.ktcao,0) = 1 THEN '6. Dịch vụ kỹ thuật cao chi phí lớn:' " +
                "                   WHEN ha.kho = 'MU' and coalesce(ha.ktcao,0) = 0 THEN '7. Máu và chế phẩm máu:'   " +
                "                   WHEN ha.kho = 'CV2' and coalesce(ha.ktcao,0) = 0 THEN '10. Vận chuyển:'  " +
                "              END  as tenphan," +
                "              CASE WHEN (ha.kho = 'GB' OR ha.kho = 'KB') and coalesce(ha.ktcao,0) = 0 THEN '01'  " +
                "                   WHEN ha.kho = 'XN' and coalesce(ha.ktcao,0) = 0 THEN '02'  " +
                "                   WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' OR ha.maloai ='CCT') and coalesce(ha.ktcao,0) = 0 THEN '03'  " +
                "                   WHEN (ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' and ha.maloai !='CCT' and coalesce(ha.ktcao,0) = 0) OR ha.kho = 'CN' THEN '04'  " +
                "                   WHEN (ha.kho = 'PT' OR ha.kho ='TT') and coalesce(ha.ktcao,0) = 0 THEN '05'  " +
                "                   WHEN ha.kho = 'DV' OR ha.kho ='OX' OR coalesce(ha.ktcao,0) = 1 THEN '06'  " +
                "                   WHEN ha.kho = 'MU' and coalesce(ha.ktcao,0) = 0 THEN '07'  " +
                "                   WHEN ha.kho = 'CV2' and coalesce(ha.ktcao,0) = 0 THEN '13'  " +
                "              END  as muc , " +
                "              CASE WHEN (ha.kho = 'GB' OR ha.kho = 'KB') and coalesce(ha.ktcao,0) = 0 THEN ''  " +
                "                   WHEN ha.kho = 'XN' and coalesce(ha.ktcao,0) = 0 THEN ''  " +
                "                   WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' OR ha.maloai ='CCT') and coalesce(ha.ktcao,0) = 0 THEN ''  " +
                "                   WHEN (ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' and ha.maloai !='CCT' and coalesce(ha.ktcao,0) = 0) OR ha.kho = 'CN' THEN ''  " +
                "                   WHEN (ha.kho = 'PT' OR ha.kho ='TT') and coalesce(ha.ktcao,0) = 0 THEN ''  " +
                "                   WHEN ha.kho = 'DV' OR ha.kho ='OX' OR coalesce(ha.ktcao,0) = 1 THEN ''  " +
                "                   WHEN ha.kho = 'MU' and coalesce(ha.ktcao,0) = 0 THEN ''  " +
                "                   WHEN ha.kho = 'CV2' and coalesce(ha.ktcao,0) = 0 THEN ''  " +
                "              END  as tenmuc  " +
                "        from " + tableHhTemp + " ha " +
                "       ) as dm ON ls.macls = dm.mahh " +
                "  WHERE ls.mabn = '" + EscapeSqlText(pMaBN) + "'  " +
                "      AND ls.maba ='" + EscapeSqlText(pMaBA) + "'  " +
                "      AND ls.madv = '" + EscapeSqlText(pMaDV) + "' " + 
                "      AND COALESCE(dm.macha,'') = '' " +
                "      AND ls.xoa != 1 " +
                "      AND ls.noitru = 1 " +
                "      AND dm.kho != 'CV' " +
                "      AND coalesce(toacon, 0) = " + pToaCon + sDK_MaCon +
                "      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + pTuNgay +
                "      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + pDenNgay;
           }
           // GetTable receives the finished text, and its DataTable is returned as-is, so the
           // aliases in the SELECT list are the column names callers read.
           DataTable data = GetTable(query);
           return data;
       }

       /// <summary>
       /// Returns noitru service lines for pMaBN and pMaBA whose catalogue kho is 'CV', with no
       /// date range, pMaDV, dongia or chiphint filter. pBH chooses the insurance split. 0 keeps
       /// lines whose catalogue bhthanhtoan is 0 or whose dt.bhyt is not 1, 2 or 3. 1 keeps
       /// catalogue bhthanhtoan 1 together with dt.bhyt in 1, 2 or 3. 2 applies no insurance test.
       /// Only catalogue rows with an empty macha are used, and pToaCon and pMaCon act as in
       /// GetCanLamSang_Mau02.
       /// </summary>
       public DataTable GetCanLamSangChuyenVien(string pMaBN, string pMaBA, int pBH, int pToaCon, string pMaCon)
       {
           string sDK_MaCon = "";
           string query = "";
           if (pToaCon == 1)
               sDK_MaCon = " AND coalesce(macon,'') = '" + EscapeSqlText(pMaCon) + "' ";
           string tableNameCls = "";
           // Same current-or-transferred choice as in GetCanLamSang_Mau02; only the service table
           // is taken here because these queries make no nt join.
           if (!oCheckLogIn.CheckKetChuyen(strThang))
               tableNameCls = oTableName.tbl_c_chidinhcls;

           else
               tableNameCls = oTableName.tbl_s_chidinhcls;

          // The catalogue and doituong tables come from oTableName without regard to the table
          // mode.
          string tableHhTemp = oTableName.tbl_dmcls;
           string TableDoiTupTemp = oTableName.tbl_dmdoituong;
           // For any pBH other than 0, 1 or 2 the default branch leaves query as "", and that
           // empty text is still passed to GetTable.
           switch (pBH)
           {
               // Every row gets phan '2' and the same tenphan. The WHERE clause keeps only dm.kho
               // = 'CV', so no XN, HA, PT, TT or DV branch of the muc CASE can match, and muc is
               // always '8' with the ELSE label. Unlike the Mau02 queries, ngayhd and ngaylap are
               // raw ngaykcb values, and amounts are not zeroed when thanhtien is 0. A line with
               // no dt match has a null bhyt, which makes NOT IN null, so it survives only when
               // bhthanhtoan is 0.
               case 0: query = " SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, " +
                               "       dm.phan, dm.tenphan , dm.muc , dm.tenmuc , dm.kho, ls.bhyt as bhthanhtoan , dt.bhyt , " +
                               "       dm.maloai, " +
                               "       ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung, " +
                               "       ls.madt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap, " +
                               "       cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1, " +
                               "       cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien, " +
                               "       0.0 as slxuat, 0.0 as sltra, ls.soluong, " +
                               "       0 as tienxuat, 0 as tientra, coalesce(ls.thanhtien,0) as thanhtien, ls.soluong* ls.giabh as thanhtienbh, " +
                               "       coalesce(ls.chenhlech,0) as chenhlech, coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl, coalesce(ls.pttraituyen,0) as pttraituyen, coalesce(ls.miengiam,0) as miengiam, " +
                               "       coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , " +
                               "       coalesce(ls.thanhtienmg,0) as thanhtienmg, " +
                               " cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh " +
                               "   FROM (SELECT DISTINCT * FROM " + tableNameCls + " as cls) as ls " +
                               "   LEFT JOIN " + TableDoiTupTemp + " dt ON ls.madt = dt.madt " +
                               "   LEFT JOIN   " +
                               "        (select ha.maloai, ha.macls as mahh,ha.macha, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, " +
                               "               '2' as phan, 'II. DỊCH VỤ KỸ THUẬT Y TẾ :' as tenphan , " +
                               "               CASE WHEN ha.kho = 'XN' THEN  '1' " +
                               "                    WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2' " +
                               "                    WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3'  " +
                               "                    WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5' ELSE '8' END  as muc , " +
                               "               CASE WHEN ha.kho = 'XN' THEN  '1. Xét nghiệm:' " +
                               "                    WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' OR ha.maloai ='MRI' ) THEN '2. Chẩn đoán hình ảnh:' " +
                               "                    WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' AND ha.maloai !='MRI' AND ha.maloai !='XQKTS' THEN '3. Nội soi, thăm dò:' " +
                               "                    WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5. Thủ thuật, phẫu thuật, dịch vụ:' ELSE '8. Giường bệnh, chuyển viện và dịch vụ khác:'  END  as tenmuc " +
                               "         from " + tableHhTemp + " ha " +
                               "        ) as dm ON ls.macls = dm.mahh " +
                               "   WHERE ls.mabn = '" + EscapeSqlText(pMaBN) + "' " +
                               "       AND ls.maba ='" + EscapeSqlText(pMaBA) + "' " +
                               "       AND COALESCE(dm.macha,'') = '' "+
                               "       AND ls.xoa != 1 " +
                               "       AND ls.noitru = 1 " +
                               "       AND dm.kho = 'CV' " +
                               "       AND coalesce(toacon,0) = " + pToaCon + sDK_MaCon +
                               "       AND (dm.bhthanhtoan = 0 OR dt.bhyt NOT IN (1, 2, 3)) " +
                               "  ORDER BY dm.kho, dm.maloai ";
                   // Case 0 orders by dm.kho then dm.maloai, which with kho fixed at 'CV' is
                   // maloai order. Cases 1 and 2 order by the constant phan and then by ngaykcb.
                   break;
               //BHYT
               case 1: query = " SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, " +
                               "       dm.phan, dm.tenphan , dm.muc , dm.tenmuc , dm.kho, ls.bhyt as bhthanhtoan , dt.bhyt , " +
                               "       dm.maloai, " +
                               "       ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung, " +
                               "       ls.madt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap, " +
                               "       cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1, " +
                               "       cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien, " +
                               "       0.0 as slxuat, 0.0 as sltra, ls.soluong, " +
                               "       0 as tienxuat, 0 as tientra, coalesce(ls.thanhtien,0) as thanhtien, ls.soluong* ls.giabh as thanhtienbh, " +
                               "       coalesce(ls.chenhlech,0) as chenhlech, coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl, coalesce(ls.pttraituyen,0) as pttraituyen, coalesce(ls.miengiam,0) as miengiam, " +
                               "       coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , " +
                               "       coalesce(ls.thanhtienmg,0) as thanhtienmg, " +
                               " cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh " +
                               "   FROM (SELECT DISTINCT * FROM " + tableNameCls + " as cls) as ls " +
                               "   LEFT JOIN " + TableDoiTupTemp + " dt ON ls.madt = dt.madt " +
                               "   LEFT JOIN   " +
                               "        (select ha.maloai, ha.macls as mahh,ha.macha, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, " +
                               "               '2' as phan, 'II. DỊCH VỤ KỸ THUẬT Y TẾ :' as tenphan , " +
                               "               CASE WHEN ha.kho = 'XN' THEN  '1' " +
                                   "                    WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' OR ha.maloai ='MRI' ) THEN '2' " +
                               "                    WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' AND ha.maloai !='MRI' AND ha.maloai !='XQKTS' THEN '3'  " +
                               "                    WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5' ELSE '8' END  as muc , " +
                               "               CASE WHEN ha.kho = 'XN' THEN  '1. Xét nghiệm:' " +
                                   "                    WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA'  OR ha.maloai ='MRI'  OR ha.maloai ='XQKTS') THEN '2. Chẩn đoán hình ảnh:' " +
                               "                    WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' AND ha.maloai !='MRI' AND ha.maloai !='XQKTS' THEN '3. Nội soi, thăm dò:' " +
                               "                    WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5. Thủ thuật, phẫu thuật, dịch vụ:' ELSE '8. Giường bệnh, chuyển viện và dịch vụ khác:'  END  as tenmuc " +
                               "         from " + tableHhTemp + " ha " +
                               "        ) as dm ON ls.macls = dm.mahh " +
                               "   WHERE ls.mabn = '" + EscapeSqlText(pMaBN) + "' " +
                               "       AND ls.maba ='" + EscapeSqlText(pMaBA) + "' " +
                               "       AND COALESCE(dm.macha,'') = '' " +
                               "       AND ls.xoa != 1 " +
                               "       AND ls.noitru = 1 " +
                               "       AND dm.bhthanhtoan = 1  " +
                               "       AND dm.kho = 'CV' " +
                               "       AND coalesce(toacon,0) = " + pToaCon + sDK_MaCon +
                               "       AND dt.bhyt IN (1, 2, 3) " +
                               "  ORDER BY dm.phan, ls.ngaykcb ";
                   break;
               // With no insurance test, this returns everything cases 0 and 1 return plus lines
               // that fit neither. One such line has catalogue bhthanhtoan 1 and no dt match, so
               // its dt.bhyt is null. This case also casts its zero placeholders to numeric, where
               // cases 0 and 1 use the literals 0.0 and 0.
               case 2: query = " SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, "+
                               "       dm.phan, dm.tenphan , dm.muc , dm.tenmuc , dm.kho, ls.bhyt as bhthanhtoan , dt.bhyt , " +
                               "       dm.maloai, " +
                               "       ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung, " +
                               "       ls.madt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap, " +
                               "       cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1, " +
                               "       cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien, " +
                               "       cast(0 as numeric) as slxuat, cast(0 as numeric) as sltra, ls.soluong, " +
                               "       cast(0 as numeric) as tienxuat, cast(0 as numeric) as tientra, coalesce(ls.thanhtien,0) as thanhtien, ls.soluong* ls.giabh as thanhtienbh, " +
                               "       coalesce(ls.chenhlech,0) as chenhlech , coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl, coalesce(ls.pttraituyen,0) as pttraituyen, coalesce(ls.miengiam,0) as miengiam, " +
                               "       coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , " +
                               "       coalesce(ls.thanhtienmg,0) as thanhtienmg, " +
                               " cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh " +
                               "   FROM (SELECT DISTINCT * FROM " + tableNameCls + " as cls) as ls " +
                               "   LEFT JOIN " + TableDoiTupTemp + " dt ON ls.madt = dt.madt " +
                               "   LEFT JOIN   " +
                               "        (select ha.maloai, ha.macls as mahh,ha.macha, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, " +
                               "               '2' as phan, 'II. DỊCH VỤ KỸ THUẬT Y TẾ :' as tenphan , " +
                               "               CASE WHEN ha.kho = 'XN' THEN  '1' " +
                               "                    WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA'  OR ha.maloai ='MRI'  OR ha.maloai ='XQKTS') THEN '2' " +
                               "                    WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' AND ha.maloai !='MRI' AND ha.maloai !='XQKTS' THEN '3'  " +
                               "                    WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5' ELSE '8' END  as muc , " +
                               "               CASE WHEN ha.kho = 'XN' THEN  '1. Xét nghiệm:' " +
                               "                    WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA'  OR ha.maloai ='MRI'  OR ha.maloai ='XQKTS') THEN '2. Chẩn đoán hình ảnh:' " +
                               "                    WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' AND ha.maloai !='MRI' AND ha.maloai !='XQKTS' THEN '3. Nội soi, thăm dò:' " +
                               "                    WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5. Thủ thuật, phẫu thuật, dịch vụ:' ELSE '8. Giường bệnh, chuyển viện và dịch vụ khác:'  END  as tenmuc " +
                               "         from " + tableHhTemp + " ha " +
                               "        ) as dm ON ls.macls = dm.mahh " +
                               "   WHERE ls.mabn = '" + EscapeSqlText(pMaBN) + "' " +
                               "       AND ls.maba ='" + EscapeSqlText(pMaBA) + "' " +
                               "       AND COALESCE(dm.macha,'') = '' " +
                               "       AND ls.xoa != 1 " +
                               "       AND ls.noitru = 1 " +
                               "       AND dm.kho = 'CV' " +
                               "       AND coalesce(toacon,0) = " + pToaCon + sDK_MaCon +
                               "  ORDER  BY dm.phan, ls.ngaykcb" +
                               "        ";
                   break;
               default: break;
           }

           // As in GetCanLamSang_Mau02, the DataTable from GetTable is returned without further
           // shaping.
           DataTable data = GetTable(query);
           return data;
       }

       /// <summary>
       /// Turns a comma list of numbers into an SQL IN list. It trims the text, drops one enclosing
       /// pair of parentheses, then parses each item as an invariant-culture decimal and writes it
       /// back. For example, " (0, 1.50)" becomes "(0,1.50)", since decimal keeps the scale, and
       /// "1e2" becomes "(100)". Any item that is not a number throws FormatException from
       /// decimal.Parse, so only parsed numbers are written into the query.
       /// </summary>
       private static string BuildNumberList(string value)
       {
           // A null argument becomes empty text, which splits into a single empty item and then
           // fails to parse.
           string text = (value ?? "").Trim();
           // Only one outer pair is removed, and only when both ends are present. "((1))" leaves
           // "(1)", which NumberStyles.Float rejects because it does not allow parentheses.
           if (text.StartsWith("(") && text.EndsWith(")"))
               text = text.Substring(1, text.Length - 2);
           string[] parts = text.Split(',');
           for (int i = 0; i < parts.Length; i++)
               parts[i] = decimal.Parse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
           // The parentheses are always added back, so callers place the result directly after IN.
           return "(" + string.Join(",", parts) + ")";
       }
       #endregion
   }
}
