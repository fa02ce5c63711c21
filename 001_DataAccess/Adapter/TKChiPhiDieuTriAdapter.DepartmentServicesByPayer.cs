/*
 * Builds and runs PostgreSQL queries that list a patient's paraclinical cost lines for one
 * treatment episode and one ordering department (rows with noitru = 1), and returns the result as
 * a DataTable. Both GetCanLamSang overloads follow the same path. They pass the text keys through
 * SqlText and optionally add a macon condition. They then pick the order table from the
 * CheckKetChuyen result for strThang, choose one of three query texts by pBH, and hand that text
 * to GetTable from the PgFunctions base. The second overload adds an inclusive date window on
 * ngaykcb and keeps only catalogue entries with empty macha. Every query joins order rows to the
 * tbl_dmdoituong table on madt and to the tbl_dmcls table on macls, deriving report group codes
 * and headings from kho and maloai.
 */
using System;
using System.Data;

namespace DataAccess.Adapter
{
    public partial class TKChiPhiDieuTriAdapter : DataAccess.PgFunctions
    {
        /// <summary>
        /// Hàm dùng để lấy bãng kê chi phí Cận lâm sàng sử dụng chung cho cả phương án điều trị và rút trích bảng kê
        /// Lấy theo khoa được gọi ( mã khoa),  Phương án điều trị hay rút trích bảng kê đều truyền mã khoa vào tham số này
        /// </summary>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaBA">Mã đợt điều trị</param>
        /// <param name="pMaDV">Mã của Khoa được gọi</param>
        /// <param name="pBH">0 : Lấy theo theo bảo hiểm chi trả một phần và ko được bảo hiểm chi trả
		///					1 : Lấy theo theo bảo hiểm chi trả toàn phần
		///					2 : Lấy tất cả theo bảo hiểm</param>
        /// <param name="pToaCon">0 : Lấy toa duy nhất của bệnh nhân
		///						 1 : Lấy theo mã con tương ứng</param>
        /// <param name="pMaCon">Mã con được truyền vào khi pToaCon = 1</param>
        public DataTable GetCanLamSang(string pMaBN, string pMaBA, string pMaDV, int pBH, int pToaCon, string pMaCon)
        {
            // Each text key goes through SqlText before it is pasted between single quotes in the
            // WHERE clause. The integer arguments are concatenated as plain digits and are not
            // quoted.
            pMaBN = SqlText(pMaBN);
            pMaBA = SqlText(pMaBA);
            pMaDV = SqlText(pMaDV);
            string sSQL = "";
            string sTable = "";
            string sCon = "";
            // Only pToaCon == 1 adds the macon test. Here pMaCon passes through SqlText as the
            // condition is built, and coalesce makes a null macon compare as empty text. With
            // pToaCon 0, the later toacon test keeps rows whose toacon is 0 or null, whatever
            // their macon.
            if (pToaCon == 1)
                sCon = " AND coalesce(macon,'') = '" + SqlText(pMaCon) + "' ";
            string sTableCls = "", sTablecongsubhyt = "";
            // The CheckKetChuyen result for strThang chooses between tbl_c_chidinhcls and
            // tbl_s_chidinhcls. The query text is the same for both, so whichever table is chosen
            // must carry every ls column the SELECT and WHERE refer to.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                sTableCls = oTableName.tbl_c_chidinhcls;
            else
                sTableCls = oTableName.tbl_s_chidinhcls;
            // Both joins are LEFT JOINs, but the WHERE test dm.kho != 'CV' drops order rows that
            // found no tbl_dmcls match, because a comparison with null is never true. Likewise,
            // dt.bhyt IN (1, 2, 3) drops rows with no tbl_dmdoituong match.
            sTable = oTableName.tbl_dmcls;
            sTablecongsubhyt = oTableName.tbl_dmdoituong;
            // pBH selects the insurance split. For a row whose bhthanhtoan is 0 or 1 and whose
            // bhyt is not null, exactly one of case 0 and case 1 returns it. For example,
            // bhthanhtoan 1 with bhyt 2 goes to case 1, while bhthanhtoan 1 with bhyt 4, or
            // bhthanhtoan 0 with any bhyt, goes to case 0. Any pBH other than 0, 1 or 2 matches no
            // case, so sSQL is still empty when it reaches GetTable.
            switch (pBH)
            {
                case 0: //Các cận lâm sàng không được bảo hiểm chi trả
                    // SELECT DISTINCT * collapses order rows that are identical in every column
                    // before the joins, so an exact duplicate is listed once. thanhtienbh is
                    // soluong times giabh and thanhtiencl is chenhlech times soluong; for example,
                    // soluong 2, giabh 50000 and chenhlech 10000 give 100000 and 20000. soluong is
                    // not coalesced in this overload, so a null soluong leaves both products null.
                    // The constant zero columns and empty handung give all three branches the same
                    // column list.
                    sSQL = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt,
       dm.phan, dm.tenphan , dm.muc , dm.tenmuc , dm.kho, dm.bhthanhtoan , dt.bhyt ,
       dm.maloai,
       ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,
       ls.madt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap,
       cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1,
       cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,
       cast(0 as numeric) as slxuat, cast(0 as numeric) as sltra, ls.soluong,
       cast(0 as numeric) as tienxuat, cast(0 as numeric) as tientra, coalesce(ls.thanhtien,0) as thanhtien, ls.soluong* ls.giabh as thanhtienbh,
       coalesce(ls.chenhlech,0) as chenhlech , coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl, coalesce(ls.pttraituyen,0) as pttraituyen, coalesce(ls.miengiam,0) as miengiam,
       coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , 
        coalesce(ls.thanhtienmg,0) as thanhtienmg,
        cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh
  FROM (SELECT DISTINCT * FROM " + sTableCls + @" as cls) as ls
  LEFT JOIN " + sTablecongsubhyt + @" dt ON ls.madt = dt.madt
  LEFT JOIN 
       (select ha.maloai, ha.macls as mahh, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho,
              '2' as phan, 'II. DỊCH VỤ KỸ THUẬT Y TẾ :' as tenphan ,
              CASE WHEN ha.kho = 'XN' THEN  1 
 WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2'
WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3'
 WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5' ELSE '8' END  as muc ,
              CASE WHEN ha.kho = 'XN' THEN  '1. Xét nghiệm:'
WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2. Chẩn đoán hình ảnh:' 
WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3. Nội soi, thăm dò:'
WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5. Thủ thuật, phẫu thuật, dịch vụ:'
ELSE '8. Giường bệnh, chuyển viện và dịch vụ khác:' 
 END  as tenmuc
        from " + sTable + @" ha
       ) as dm ON ls.macls = dm.mahh
  WHERE ls.mabn = '" + pMaBN + @"'
      AND ls.maba ='" + pMaBA + @"'
      AND ls.madv = '" + pMaDV + @"' 
      AND ls.dongia > 0 
      AND ls.xoa != 1 
      AND ls.noitru = 1 
      AND dm.kho != 'CV' 
      AND coalesce(toacon,0) = " + pToaCon + sCon + @"
      AND (dm.bhthanhtoan = 0 OR dt.bhyt NOT IN (1, 2, 3)) ";
                    break;
                case 1: //Các cận lâm sàng được bảo hiểm chi trả toàn phần
                    // The muc CASE groups rows by kho and maloai: XN gives 1, HA with maloai XQ or
                    // SA gives 2, other HA gives 3, PT, TT or DV gives 5, and anything else gives
                    // 8. An HA row with null maloai fails both HA tests and lands in 8, and tenmuc
                    // uses the same tests to pick its heading. phan and tenphan are constants, so
                    // all rows share one section heading. This branch also requires bhthanhtoan 1
                    // and bhyt in 1, 2 or 3. Every branch of this overload excludes dongia 0 or
                    // below, xoa equal to 1 or null, and kho CV.
                    sSQL = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt,
       dm.phan, dm.tenphan , dm.muc , dm.tenmuc , dm.kho, dm.bhthanhtoan , dt.bhyt ,
       dm.maloai,
       ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,
       ls.madt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap,
       cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1,
       cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,
       cast(0 as numeric) as slxuat, cast(0 as numeric) as sltra, ls.soluong,
       cast(0 as numeric) as tienxuat, cast(0 as numeric) as tientra, coalesce(ls.thanhtien,0) as thanhtien, ls.soluong* ls.giabh as thanhtienbh,
       coalesce(ls.chenhlech,0) as chenhlech , coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl, coalesce(ls.pttraituyen,0) as pttraituyen, coalesce(ls.miengiam,0) as miengiam,
       coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , 
        coalesce(ls.thanhtienmg,0) as thanhtienmg,
        cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh
  FROM (SELECT DISTINCT * FROM " + sTableCls + @" as cls) as ls
  LEFT JOIN " + sTablecongsubhyt + @" dt ON ls.madt = dt.madt
  LEFT JOIN 
       (select ha.maloai, ha.macls as mahh, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho,
              '2' as phan, 'II. DỊCH VỤ KỸ THUẬT Y TẾ :' as tenphan ,
              CASE WHEN ha.kho = 'XN' THEN  '1' 
 WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2'
WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3'
 WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5' ELSE '8' END  as muc ,
              CASE WHEN ha.kho = 'XN' THEN  '1. Xét nghiệm:'
WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2. Chẩn đoán hình ảnh:' 
WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3. Nội soi, thăm dò:'
WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5. Thủ thuật, phẫu thuật, dịch vụ:'
ELSE '8. Giường bệnh, chuyển viện và dịch vụ khác:' 
 END  as tenmuc
        from " + sTable + @" ha
       ) as dm ON ls.macls = dm.mahh
  WHERE ls.mabn = '" + pMaBN + @"'
      AND ls.maba ='" + pMaBA + @"'
      AND ls.madv = '" + pMaDV + @"' 
      AND ls.dongia > 0 
      AND ls.xoa != 1 
      AND ls.noitru = 1 
      AND dm.bhthanhtoan = 1 
      AND dm.kho != 'CV' 
      AND coalesce(toacon,0) = " + pToaCon + sCon + @"
      AND dt.bhyt IN (1, 2, 3) ";
                    break;
                case 2://tất cả các dịch vụ cận lâm sàng
                    // Same text as the two branches above, minus any bhthanhtoan or bhyt test. It
                    // returns the rows of both case 0 and case 1, plus rows that fit neither, such
                    // as bhthanhtoan 1 with a null bhyt, which fails both NOT IN and IN.
                    sSQL = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt,
       dm.phan, dm.tenphan , dm.muc , dm.tenmuc , dm.kho, dm.bhthanhtoan , dt.bhyt ,
       dm.maloai,
       ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,
       ls.madt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap,
       cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1,
       cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,
       cast(0 as numeric) as slxuat, cast(0 as numeric) as sltra, ls.soluong,
       cast(0 as numeric) as tienxuat, cast(0 as numeric) as tientra, coalesce(ls.thanhtien,0) as thanhtien, ls.soluong* ls.giabh as thanhtienbh,
       coalesce(ls.chenhlech,0) as chenhlech , coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl, coalesce(ls.pttraituyen,0) as pttraituyen, coalesce(ls.miengiam,0) as miengiam,
       coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , 
        coalesce(ls.thanhtienmg,0) as thanhtienmg,
        cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh
  FROM (SELECT DISTINCT * FROM " + sTableCls + @" as cls) as ls
  LEFT JOIN " + sTablecongsubhyt + @" dt ON ls.madt = dt.madt
  LEFT JOIN 
       (select ha.maloai, ha.macls as mahh, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho,
              '2' as phan, 'II. DỊCH VỤ KỸ THUẬT Y TẾ :' as tenphan ,
              CASE WHEN ha.kho = 'XN' THEN  '1' 
 WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2'
WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3'
 WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5' ELSE '8' END  as muc ,
              CASE WHEN ha.kho = 'XN' THEN  '1. Xét nghiệm:'
WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2. Chẩn đoán hình ảnh:' 
WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3. Nội soi, thăm dò:'
WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5. Thủ thuật, phẫu thuật, dịch vụ:'
ELSE '8. Giường bệnh, chuyển viện và dịch vụ khác:' 
 END  as tenmuc 
        from " + sTable + @" ha
       ) as dm ON ls.macls = dm.mahh
  WHERE ls.mabn = '" + pMaBN + @"'
      AND ls.maba ='" + pMaBA + @"'
      AND ls.madv = '" + pMaDV + @"' 
      AND ls.dongia > 0 
      AND ls.xoa != 1 
      AND ls.noitru = 1 
      AND dm.kho != 'CV' 
      AND coalesce(toacon,0) = " + pToaCon + sCon + @" ";
                    break;
            }
            // The finished string is executed by GetTable from the PgFunctions base, and its
            // DataTable is returned directly.
            DataTable dt = base.GetTable(sSQL);
            return dt;
        }
        /// <summary>
        /// Hàm dùng để lấy bãng kê chi phí Cận lâm sàng sử dụng chung cho cả phương án điều trị và rút trích bảng kê
        /// Lấy theo khoa được gọi ( mã khoa),  Phương án điều trị hay rút trích bảng kê đều truyền mã khoa vào tham số này
        /// </summary>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaBA">Mã đợt điều trị</param>
        /// <param name="pMaDV">Mã của Khoa được gọi</param>
        /// <param name="pBH">0 : Lấy theo theo bảo hiểm chi trả một phần và ko được bảo hiểm chi trả
		///					1 : Lấy theo theo bảo hiểm chi trả toàn phần
		///					2 : Lấy tất cả theo bảo hiểm</param>
        /// <param name="pToaCon">0 : Lấy toa duy nhất của bệnh nhân
		///						 1 : Lấy theo mã con tương ứng</param>
        /// <param name="pMaCon">Mã con được truyền vào khi pToaCon = 1</param>
        /// <param name="pTuNgay">Lấy chi phí cận lâm sàng từ ngày (Số kiểu yyyymmdd)</param>
        /// <param name="pDenNgay">Lấy chi phí cận lâm sàng đến ngày (Số kiểu yyyymmdd)</param>
        public DataTable GetCanLamSang(string pMaBN, string pMaBA, string pMaDV, int pTuNgay, int pDenNgay, int pBH, int pToaCon, string pMaCon)
        {
            // Unlike the first overload, pMaCon passes through SqlText here with the other keys,
            // so the macon condition below uses it as it stands.
            pMaBN = SqlText(pMaBN);
            pMaBA = SqlText(pMaBA);
            pMaDV = SqlText(pMaDV);
            pMaCon = SqlText(pMaCon);
            string sSQL = "";
            string sTable = "";
            string sCon = "";
            if (pToaCon == 1)
                sCon = " AND coalesce(macon,'') = '" + pMaCon + "' ";
            string sTableCls = "", sTablecongsubhyt = "";
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                sTableCls = oTableName.tbl_c_chidinhcls;
            else
                sTableCls = oTableName.tbl_s_chidinhcls;
            sTable = oTableName.tbl_dmcls;
            sTablecongsubhyt = oTableName.tbl_dmdoituong;
            // The pBH split matches the first overload, but no branch here filters on dongia, so
            // orders priced 0 or below are returned. Every branch instead requires
            // COALESCE(dm.macha,'') = '', which lets both null and empty macha through. Rows with
            // no tbl_dmcls match still fall out on the kho test.
            switch (pBH)
            {
                case 0: //Các cận lâm sàng không được bảo hiểm chi trả
                    // soluong and the product soluong * giabh are coalesced to 0 here, so a null
                    // soluong gives thanhtienbh 0 rather than null. thanhtiencl still multiplies
                    // by the raw soluong. The date test renders ngaykcb with to_char 'yyyyMMdd'
                    // and casts it to numeric, the same form as ngayhd1, so year-month-day numbers
                    // sort like the dates. Both bounds are inclusive: equal pTuNgay and pDenNgay
                    // keep one day, and pTuNgay above pDenNgay returns no rows. Callers must pass
                    // eight-digit year-month-day integers.
                    sSQL = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt,
       dm.phan, dm.tenphan , dm.muc , dm.tenmuc , dm.kho, dm.bhthanhtoan , dt.bhyt ,
       dm.maloai,
       ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,
       ls.madt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap,
       cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1,
       cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,
       cast(0 as numeric) as slxuat, cast(0 as numeric) as sltra, coalesce(ls.soluong,0) as soluong,
       cast(0 as numeric) as tienxuat, cast(0 as numeric) as tientra, current.isnull(ls.thanhtien,0) as thanhtien, coalesce(ls.soluong* ls.giabh,0) as thanhtienbh,
       current.isnull(ls.chenhlech,0) as chenhlech , current.isnull(ls.chenhlech,0)* ls.soluong as thanhtiencl, coalesce(ls.pttraituyen,0) as pttraituyen, current.isnull(ls.miengiam,0) as miengiam,
       current.isnull(ls.ptmiengiam,0.00) as ptmiengiam , current.isnull(ls.dichvu,0) as dichvu , 
        current.isnull(ls.thanhtienmg,0) as thanhtienmg,
        cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh
  FROM (SELECT DISTINCT * FROM " + sTableCls + @" as cls) as ls
  LEFT JOIN " + sTablecongsubhyt + @" dt ON ls.madt = dt.madt
  LEFT JOIN 
       (select ha.maloai, ha.macls as mahh, ha.macha, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho,
              '2' as phan, 'II. DỊCH VỤ KỸ THUẬT Y TẾ :' as tenphan ,
              CASE WHEN ha.kho = 'XN' THEN  '1' WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2'
WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3'
 WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5' ELSE '8' END  as muc ,
              CASE WHEN ha.kho = 'XN' THEN  '1. Xét nghiệm:'
WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2. Chẩn đoán hình ảnh:' 
WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3. Nội soi, thăm dò:'
WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5. Thủ thuật, phẫu thuật, dịch vụ:'
ELSE '8. Giường bệnh, chuyển viện và dịch vụ khác:' 
 END  as tenmuc
        from " + sTable + @" ha
       ) as dm ON ls.macls = dm.mahh
  WHERE ls.mabn = '" + pMaBN + @"'
      AND ls.maba ='" + pMaBA + @"'
      AND ls.madv = '" + pMaDV + @"' 
      AND COALESCE(dm.macha,'') = ''
      AND ls.xoa != 1 
      AND ls.noitru = 1 
      AND dm.kho != 'CV' 
      AND coalesce(toacon,0) = " + pToaCon + sCon + @"
      AND (dm.bhthanhtoan = 0 OR dt.bhyt NOT IN (1, 2, 3))
      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + pTuNgay + @"
      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + pDenNgay + @"";
                    break;
                case 1: //Các cận lâm sàng được bảo hiểm chi trả toàn phần
                    // Besides the shared filters and the date window, this branch requires
                    // bhthanhtoan 1 and dt.bhyt in 1, 2 or 3. Its SELECT list matches case 0
                    // column for column, so the two results have the same shape.
                    sSQL = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt,
       dm.phan, dm.tenphan , dm.muc , dm.tenmuc , dm.kho, dm.bhthanhtoan , dt.bhyt ,
       dm.maloai,
       ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,
       ls.madt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap,
       cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1,
       cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,
       cast(0 as numeric) as slxuat, cast(0 as numeric) as sltra, coalesce(ls.soluong,0) as soluong,
       cast(0 as numeric) as tienxuat, cast(0 as numeric) as tientra, current.isnull(ls.thanhtien,0) as thanhtien, coalesce(ls.soluong* ls.giabh,0) as thanhtienbh,
       current.isnull(ls.chenhlech,0) as chenhlech , current.isnull(ls.chenhlech,0)* ls.soluong as thanhtiencl, coalesce(ls.pttraituyen,0) as pttraituyen, current.isnull(ls.miengiam,0) as miengiam,
       current.isnull(ls.ptmiengiam,0.00) as ptmiengiam , current.isnull(ls.dichvu,0) as dichvu , 
        current.isnull(ls.thanhtienmg,0) as thanhtienmg, cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh
  FROM (SELECT DISTINCT * FROM " + sTableCls + @" as cls) as ls
  LEFT JOIN " + sTablecongsubhyt + @" dt ON ls.madt = dt.madt
  LEFT JOIN 
       (select ha.maloai, ha.macls as mahh, ha.macha, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho,
              '2' as phan, 'II. DỊCH VỤ KỸ THUẬT Y TẾ :' as tenphan ,
              CASE WHEN ha.kho = 'XN' THEN  '1' 
 WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2'
WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3'
 WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5' ELSE '8' END  as muc ,
              CASE WHEN ha.kho = 'XN' THEN  '1. Xét nghiệm:'
WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2. Chẩn đoán hình ảnh:' 
WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3. Nội soi, thăm dò:'
WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5. Thủ thuật, phẫu thuật, dịch vụ:'
ELSE '8. Giường bệnh, chuyển viện và dịch vụ khác:' 
 END  as tenmuc
        from " + sTable + @" ha
       ) as dm ON ls.macls = dm.mahh
  WHERE ls.mabn = '" + pMaBN + @"'
      AND ls.maba ='" + pMaBA + @"'
      AND ls.madv = '" + pMaDV + @"' 
      AND COALESCE(dm.macha,'') = ''
      AND ls.xoa != 1 
      AND ls.noitru = 1 
      AND dm.bhthanhtoan = 1 
      AND dm.kho != 'CV' 
      AND coalesce(toacon,0) = " + pToaCon + sCon + @"
      AND dt.bhyt IN (1, 2, 3)
      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + pTuNgay + @"
      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + pDenNgay + @"";
                    break;
                case 2://tất cả các dịch vụ cận lâm sàng
                    // Unlike every other branch in this file, this one reads sTableCls directly
                    // rather than through SELECT DISTINCT *. Order rows that are identical in
                    // every column each appear in the result.
                    sSQL = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt,
       dm.phan, dm.tenphan , dm.muc , dm.tenmuc , dm.kho, dm.bhthanhtoan , dt.bhyt ,
       dm.maloai,
       ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,
       ls.madt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap,
       cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1,
       cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,
       cast(0 as numeric) as slxuat, cast(0 as numeric) as sltra, coalesce(ls.soluong,0) as soluong,
       cast(0 as numeric) as tienxuat, cast(0 as numeric) as tientra, current.isnull(ls.thanhtien,0) as thanhtien, coalesce(ls.soluong* ls.giabh,0) as thanhtienbh,
       current.isnull(ls.chenhlech,0) as chenhlech , current.isnull(ls.chenhlech,0)* ls.soluong as thanhtiencl, coalesce(ls.pttraituyen,0) as pttraituyen, current.isnull(ls.miengiam,0) as miengiam,
       current.isnull(ls.ptmiengiam,0.00) as ptmiengiam , current.isnull(ls.dichvu,0) as dichvu , 
        current.isnull(ls.thanhtienmg,0) as thanhtienmg, cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh
  FROM " + sTableCls + @" ls
  LEFT JOIN " + sTablecongsubhyt + @" dt ON ls.madt = dt.madt
  LEFT JOIN 
       (select ha.maloai, ha.macls as mahh, ha.macha, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho,
              '2' as phan, 'II. DỊCH VỤ KỸ THUẬT Y TẾ :' as tenphan ,
              CASE WHEN ha.kho = 'XN' THEN  '1' 
 WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2'
WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3'
 WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5' ELSE '8' END  as muc ,
              CASE WHEN ha.kho = 'XN' THEN  '1. Xét nghiệm:'
WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2. Chẩn đoán hình ảnh:' 
WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3. Nội soi, thăm dò:'
WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5. Thủ thuật, phẫu thuật, dịch vụ:'
ELSE '8. Giường bệnh, chuyển viện và dịch vụ khác:' 
 END  as tenmuc 
        from " + sTable + @" ha
       ) as dm ON ls.macls = dm.mahh
  WHERE ls.mabn = '" + pMaBN + @"'
      AND ls.maba ='" + pMaBA + @"'
      AND ls.madv = '" + pMaDV + @"' 
      AND COALESCE(dm.macha,'') = ''
      AND ls.xoa != 1 
      AND ls.noitru = 1 
      AND dm.kho != 'CV' 
      AND coalesce(toacon, 0) = " + pToaCon + sCon + @"
      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + pTuNgay + @"
      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + pDenNgay + @"";
                    break;
            }
            DataTable dt = base.GetTable(sSQL);
            return dt;
        }
    }
}
