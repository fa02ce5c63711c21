/*
 * Builds PostgreSQL SELECT text by string concatenation and runs it through the inherited
 * GetTable, returning the DataTable for the caller to shape or print. Every public query first
 * picks a c- or s-prefixed table name from oTableName, based on
 * oCheckLogIn.CheckKetChuyen(strThang), which reads member state rather than any parameter. Text
 * values pass through EscapeSqlLiteral before being spliced between single quotes, while integer
 * parameters are appended directly. GetThuocCongKhai_02 also reads two settings through ClsThamSo,
 * writes the member strDKToaMoHD, and adds day columns to the result after the query returns.
 */
using System;
using Npgsql;
using System.Data;
using LibraryApp;

namespace DataAccess.Adapter
{   
    public partial class TKChiPhiDieuTriAdapter : PgFunctions
    {
        /// <summary>
        /// Turns a value into text that can sit between the single quotes of a SQL literal. Quotes
        /// are doubled first, because the backslash step adds quotes of its own that must not be
        /// doubled. For example, a'b becomes a''b, and a\b becomes a' || chr(92) || 'b, which reads
        /// as a concatenation once it is wrapped in the caller's quotes. The splice only works when
        /// callers place the result inside '...'.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            // A null value becomes an empty string, so a null filter matches the literal '' rather
            // than SQL NULL.
            if (value == null)
                return "";
            // Backslashes are emitted through chr(92) so that the literal keeps the same
            // value whatever standard_conforming_strings is set to on the server.
            return value.Replace("'", "''").Replace("\\", "' || chr(92) || '");
        }

        /// <summary>
        /// Returns rows for one patient and one record on a single day, given as an 8-digit
        /// yyyyMMdd number compared against ngaykcb, and filtered by the accounting month and year
        /// text. pDaIn selects between two row sets. When it is 0, only rows with an empty soct and
        /// intoadieutri 0 are returned. Any other value returns rows whose soct equals pSoHD and
        /// whose intoadieutri equals pDaIn.
        /// </summary>
        public DataTable GetCanLamSangChuaIn(string pMaBN, string pMaBA, string pMaDV, int pNgay, string pThang, string pNam, int pDaIn, string pSoHD)
        {
            string LenhSQL = "";
            string strDK = "";
            string pTableChiDinhCLS;
            // The table choice depends on the member strThang, not on pThang. A false result from
            // CheckKetChuyen selects the c-prefixed table.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                pTableChiDinhCLS = oTableName.tbl_c_chidinhcls;
            else
                pTableChiDinhCLS = oTableName.tbl_s_chidinhcls;

            string pTableDMCLS = oTableName.tbl_dmcls;
            string pTableDMDoiTuong = oTableName.tbl_dmdoituong;
            // strDK is always empty here, so it adds no condition to either query.
            if (pDaIn == 0)
            {
                // The DISTINCT * subquery collapses rows that are identical in every column before
                // the joins. The madv condition also admits rows from any unit listed in
                // current.dmdonvi with khoaduoc = 3. The LEFT JOINs keep rows that have no catalog
                // or object-type match, leaving dm and dt columns null. Every matched row gets the
                // constant phan 2.
                LenhSQL = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt,
       dm.phan, dm.tenphan , dm.kho, ls.bhyt as bhthanhtoan , dt.bhyt , dm.maloai,
       ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,
       ls.madt, ls.mathe, ls.ngaykcb as ngaylap, cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien, ls.ngaykcb,
       ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, coalesce(ls.soluong* ls.giabh,0) as thanhtienbh,
       coalesce(ls.chenhlech,0) as chenhlech , coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl, coalesce(ls.miengiam,0) as miengiam,
       coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , 
       coalesce(ls.thanhtienmg,0) as thanhtienmg
FROM (SELECT DISTINCT * FROM " + pTableChiDinhCLS + @" as cls) as ls 
LEFT JOIN " + pTableDMDoiTuong + @" dt ON ls.madt = dt.madt 
LEFT JOIN 
      (select ha.maloai, ha.macls as mahh, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho,
             2 as phan, '2. Dịch vụ kỹ thuật y tế' as tenphan
       from " + pTableDMCLS + @" ha
      ) as dm ON ls.macls = dm.mahh 
WHERE ls.mabn = '" + EscapeSqlLiteral(pMaBN) + @"'
     AND ls.maba ='" + EscapeSqlLiteral(pMaBA) + @"'
     AND (ls.madv = '" + EscapeSqlLiteral(pMaDV) + @"' OR ls.madv IN ( select madv from current.dmdonvi where khoaduoc = 3))
      AND ls.xoa != 1 
      AND ls.noitru = 1 " + strDK + @"
     AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) = " + pNgay + @"
     AND ls.thangkt = '" + EscapeSqlLiteral(pThang) + @"' 
      AND ls.namkt = '" + EscapeSqlLiteral(pNam) + @"' 
      AND coalesce(ls.soct,'') = ''
      AND coalesce(ls.intoadieutri,0) = 0 " +
      @"ORDER BY dm.kho, dm.maloai ";
            }
            else
            {
                // This branch matches the invoice number exactly. It also returns soluong through
                // coalesce, so a null quantity comes back as 0, whereas the branch above returns
                // it raw.
                LenhSQL = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt,
       dm.phan, dm.tenphan , dm.kho, ls.bhyt as bhthanhtoan , dt.bhyt , dm.maloai,
       ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,
       ls.madt, ls.mathe, ls.ngaykcb as ngaylap, cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien, ls.ngaykcb,
       coalesce(ls.soluong,0) as soluong, coalesce(ls.thanhtien,0) as thanhtien,coalesce( ls.soluong* ls.giabh,0) as thanhtienbh,
       coalesce(ls.chenhlech,0) as chenhlech , coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl, coalesce(ls.miengiam,0) as miengiam,
       coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , 
       coalesce(ls.thanhtienmg,0) as thanhtienmg
FROM (SELECT DISTINCT * FROM " + pTableChiDinhCLS + @" as cls) as ls 
LEFT JOIN " + pTableDMDoiTuong + @" dt ON ls.madt = dt.madt 
LEFT JOIN 
      (select ha.maloai, ha.macls as mahh, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho,
             2 as phan, '2. Dịch vụ kỹ thuật y tế' as tenphan
       from " + pTableDMCLS + @" ha
      ) as dm ON ls.macls = dm.mahh 
WHERE ls.mabn = '" + EscapeSqlLiteral(pMaBN) + @"'
     AND ls.maba ='" + EscapeSqlLiteral(pMaBA) + @"'
     AND (ls.madv = '" + EscapeSqlLiteral(pMaDV) + @"' OR ls.madv IN ( select madv from current.dmdonvi where khoaduoc = 3))
      AND ls.xoa != 1 
      AND ls.noitru = 1 " + strDK + @"
     AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) = " + pNgay + @"
     AND ls.thangkt = '" + EscapeSqlLiteral(pThang) + @"' 
      AND ls.namkt = '" + EscapeSqlLiteral(pNam) + @"' 
      AND coalesce(ls.soct,'') = '" + EscapeSqlLiteral(pSoHD) + @"'
      AND coalesce(ls.intoadieutri,0) = " + pDaIn + @" " +
      @"ORDER BY dm.kho, dm.maloai ";
            }
            // No parameters are bound. The whole filter is embedded in LenhSQL.
            var dtThuoc = GetTable(LenhSQL);
            return dtThuoc;
        }


        /// <summary>
        /// Returns rows for one record and one unit whose ngaykcb falls within pTuNgay..pDenNgay
        /// inclusive, both given as yyyyMMdd numbers. Rows with dongia of 0 or below are excluded.
        /// The object-type join trims madt on both sides, so padded codes still match.
        /// </summary>
        public DataTable GetCanLamSang(string pMaBA, string pMaDV, int pTuNgay, int pDenNgay)
        {
            string LenhSQL;
            string pBangCLS;
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                pBangCLS = oTableName.tbl_c_chidinhcls;
            else
                pBangCLS = oTableName.tbl_s_chidinhcls;

            string pTableDMCLS = oTableName.tbl_dmcls;
            string pTableDMDoiTuong = oTableName.tbl_dmdoituong;

            // muc and tenmuc are derived from the catalog's kho and maloai. XN gives 1. HA with XQ
            // or SA gives 2, and HA with any other non-null maloai gives 3. PT, TT or DV gives 5,
            // and everything else gives 8. That includes rows without a catalog match, and HA rows
            // with a null maloai, because a != comparison against null is never true. slxuat,
            // sltra, tienxuat and tientra are constant zeros.
            LenhSQL = @" SELECT ls.macls as mahh, ha.tencls as tenhh, '' as tenhc, ha.dvt, 
 2 as phan, 'II. DỊCH VỤ KỸ THUẬT Y TẾ :' as tenphan , 
 CASE WHEN ha.kho = 'XN' THEN 
   1 
  WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN 2 
  WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN 3 
  WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN 5 
  ELSE 8 
  END  as muc , 
 CASE WHEN ha.kho = 'XN' THEN 
   '1. Xét nghiệm:' 
  WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2. Chẩn đoán hình ảnh:'
  WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3. Nội soi, thăm dò:'
  WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5. Thủ thuật, phẫu thuật, dịch vụ:'
  ELSE '8. Giường bệnh, chuyển viện và dịch vụ khác:' 
  END  as tenmuc , 
 ha.kho, current.isnull(ha.bhyt,0) as bhcls, dt.bhyt , ha.maloai, 
 ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung, 
 ls.madt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap, 
 cast(0 as numeric) as slxuat, cast(0 as numeric) as sltra, coalesce(ls.soluong,0) as soluong, 
 cast(0 as numeric) as tienxuat, cast(0 as numeric) as tientra, current.isnull(ls.thanhtien,0) as thanhtien, coalesce(ls.soluong* ls.giabh,0) as thanhtienbh, 
 current.isnull(ls.chenhlech,0) as chenhlech , current.isnull(ls.chenhlech,0)* ls.soluong as thanhtiencl, current.isnull(ls.miengiam,0) as miengiam, 
 current.isnull(ls.ptmiengiam,0.00) as ptmiengiam , current.isnull(ls.dichvu,0) as dichvu , 
 current.isnull(ls.thanhtienmg,0) as thanhtienmg
FROM (SELECT DISTINCT * FROM " + pBangCLS + @" as cls) as ls 
LEFT JOIN " + pTableDMCLS + @" ha ON ls.macls = ha.macls 
LEFT JOIN " + pTableDMDoiTuong + @" dt ON trim(ls.madt)= trim(dt.madt) 
WHERE ls.maba = '" + EscapeSqlLiteral(pMaBA) + @"'
     AND ls.madv = '" + EscapeSqlLiteral(pMaDV) + @"' 
      AND ls.dongia > 0 
      AND ls.xoa != 1 
      AND ls.noitru = 1 
      AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + pTuNgay + @" 
     AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + pDenNgay;
            var dtThuoc = GetTable(LenhSQL);
            return dtThuoc;
        }
        /// <summary>
        /// Hàm lấy thông tin cận lâm sàng theo ngày
        /// </summary>
        public DataTable GetCanLamSang(string pMaBA, DateTime pNgay)
        {
            // Returns one record's rows for a single calendar day. The day, month and year parts
            // of ngaykcb are compared separately, so the time of day in both pNgay and ngaykcb is
            // ignored. Unlike the range overload, there is no unit filter, and rows need xoa = 0
            // rather than xoa != 1.
            string LenhSQL;
            string pBangCLS;
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                pBangCLS = oTableName.tbl_c_chidinhcls;
            else
                pBangCLS = oTableName.tbl_s_chidinhcls;

            string pTableDMCLS = oTableName.tbl_dmcls;
            string pTableDMDoiTuong = oTableName.tbl_dmdoituong;

            // dain is returned twice, once under its own name and once as khoaso. nhaptra and the
            // empty solo, cachuong, khochan and khole columns are constants.
            LenhSQL = @" SELECT ls.macls as mahh, ha.tencls as tenhh, '' as tenhc, ha.dvt, 
 0 as nhaptra,
 2 as phan, 'II. DỊCH VỤ KỸ THUẬT Y TẾ :' as tenphan , 
 CASE WHEN ha.kho = 'XN' THEN 
   1 
  WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN 2 
  WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN 3 
  WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN 5 
  ELSE 8 
  END  as muc , 
 CASE WHEN ha.kho = 'XN' THEN 
   '1. Xét nghiệm:' 
  WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2. Chẩn đoán hình ảnh:'
  WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3. Nội soi, thăm dò:'
  WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5. Thủ thuật, phẫu thuật, dịch vụ:'
  ELSE '8. Giường bệnh, chuyển viện và dịch vụ khác:' 
  END  as tenmuc , 
 ha.kho, current.isnull(ha.bhyt,0) as bhcls, dt.bhyt , ha.maloai, ls.soluong, ls.soluong as theodon, 
 ls.dongia as giavat , ls.dongia , ls.giabh, '' as solo, '' as handung, 
 current.isnull(ls.chenhlech,0) as chenhlech , current.isnull(ls.chenhlech,0)* ls.soluong as thanhtiencl, current.isnull(ls.miengiam,0) as miengiam, 
 current.isnull(ls.ptmiengiam,0.00) as ptmiengiam , current.isnull(ls.dichvu,0) as dichvu , 
 current.isnull(ls.thanhtien,0) as thanhtien, ls.soluong* ls.giabh as thanhtienbh, current.isnull(ls.thanhtienmg,0) as thanhtienmg, 
 ls.dath, ls.dathu, ls.dain, '' as cachuong, ls.madt, ls.mathe, ls.manv, 
 '' as khochan, '' as khole, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap, 
 ls.madv, ls.maphong, ls.dain as khoaso 
FROM (SELECT DISTINCT * FROM " + pBangCLS + @" as cls) as ls 
LEFT JOIN " + pTableDMCLS + @" ha ON ls.macls = ha.macls 
LEFT JOIN " + pTableDMDoiTuong + @" dt ON trim(ls.madt)= trim(dt.madt) 
WHERE ls.maba = '" + EscapeSqlLiteral(pMaBA) + @"'
      AND ls.dongia > 0 
      AND ls.xoa = 0 AND ls.noitru = 1 
      AND date_part('day',ls.ngaykcb) = " + pNgay.Day + @"
     AND date_part('month',ls.ngaykcb) = " + pNgay.Month + @"
     AND date_part('year',ls.ngaykcb) = " + pNgay.Year;
            var dtThuoc = GetTable(LenhSQL);
            return dtThuoc;
        }

        /// <summary>
        /// Selects rows by iddienbien instead of by date, using the same column list as the day
        /// overload. Here madt is joined without trim, so codes must match exactly, including any
        /// padding.
        /// </summary>
        public DataTable GetCanLamSang(string pMaBA, DateTime pNgay, string pIDDienBien)
        {
            string LenhSQL;
            string pBangCLS;
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                pBangCLS = oTableName.tbl_c_chidinhcls;
            else
                pBangCLS = oTableName.tbl_s_chidinhcls;

            string pTableDMCLS = oTableName.tbl_dmcls;
            string pTableDMDoiTuong = oTableName.tbl_dmdoituong;

            // coalesce replaces current.isnull from the day overload. An unmatched catalog bhyt
            // becomes bhcls 0.
            LenhSQL = @" SELECT ls.macls as mahh, ha.tencls as tenhh, '' as tenhc, ha.dvt, 
 0 as nhaptra,
 2 as phan, 'II. DỊCH VỤ KỸ THUẬT Y TẾ :' as tenphan , 
 CASE WHEN ha.kho = 'XN' THEN 
   1 
  WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN 2 
  WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN 3 
  WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN 5 
  ELSE 8 
  END  as muc , 
 CASE WHEN ha.kho = 'XN' THEN 
   '1. Xét nghiệm:' 
  WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2. Chẩn đoán hình ảnh:'
  WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3. Nội soi, thăm dò:'
  WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5. Thủ thuật, phẫu thuật, dịch vụ:'
  ELSE '8. Giường bệnh, chuyển viện và dịch vụ khác:' 
  END  as tenmuc , 
 ha.kho, coalesce(ha.bhyt,0) as bhcls, dt.bhyt , ha.maloai, ls.soluong, ls.soluong as theodon, 
 ls.dongia as giavat , ls.dongia , ls.giabh, '' as solo, '' as handung, 
 coalesce(ls.chenhlech,0) as chenhlech , coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl, coalesce(ls.miengiam,0) as miengiam, 
 coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu , 
 coalesce(ls.thanhtien,0) as thanhtien, ls.soluong* ls.giabh as thanhtienbh, coalesce(ls.thanhtienmg,0) as thanhtienmg, 
 ls.dath, ls.dathu, ls.dain, '' as cachuong, ls.madt, ls.mathe, ls.manv, 
 '' as khochan, '' as khole, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap, 
 ls.madv, ls.maphong, ls.dain as khoaso 
FROM (SELECT DISTINCT * FROM " + pBangCLS + @" as cls) as ls 
LEFT JOIN " + pTableDMCLS + @" ha ON ls.macls = ha.macls 
LEFT JOIN " + pTableDMDoiTuong + @" dt ON ls.madt = dt.madt 
WHERE ls.maba = '" + EscapeSqlLiteral(pMaBA) + @"'
      AND ls.dongia > 0 
      AND ls.xoa = 0 AND ls.noitru = 1 " + 
       @"AND ls.iddienbien ='" + EscapeSqlLiteral(pIDDienBien) + "'";

            var dtThuoc = GetTable(LenhSQL);
            return dtThuoc;
        }

        /// <summary>
        /// Returns the distinct days, as yyyyMMdd numbers, on which the chosen voucher table has
        /// non-deleted rows for makh = pMaBA. An empty pMaDV covers all units.
        /// </summary>
        private DataTable GetNgayCongKhai(string pMaBA, string pMaDV)
        {
            string LenhSQL;
            string pBangChungTu;
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                pBangChungTu = oTableName.tbl_c_chungtu;
            else
                pBangChungTu = oTableName.tbl_s_chungtu;

            // A null pMaDV is not equal to "", so it takes the second branch and, after
            // EscapeSqlLiteral, filters on madv = ''.
            if (pMaDV == "")
            {
                LenhSQL = @" select distinct cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngay " +
                       @" from " + pBangChungTu + @" WHERE noitru = 1 " +
                       @" AND current.isnull(xoa,0) = 0 " +
                       @"AND makh = '" + EscapeSqlLiteral(pMaBA) + "'";
            }
            else
            {
                LenhSQL = @" select distinct cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngay " +
                          @" from " + pBangChungTu + @" WHERE noitru = 1 " +
                          @" AND current.isnull(xoa,0) = 0 " +
                          @"       AND makh = '" + EscapeSqlLiteral(pMaBA) + @"' " +
                          @"       AND madv = '" + EscapeSqlLiteral(pMaDV) + "'";
            }
            var dtThuoc = GetTable(LenhSQL);
            return dtThuoc;
        }

        /// <summary>
        /// Lists the distinct items for a patient and record, with a price and an insurance flag,
        /// shaped by pBH (0, 1 or 2) and by whether pMaDV is empty. When rows come back, it appends
        /// a pair of double columns for each day of the stay starting at pNgayNV. The pair is the
        /// day key yyyyMMdd and the same key prefixed with t. Totals columns tong and thanhtien are
        /// always added.
        /// </summary>
        public DataTable GetThuocCongKhai_02(DateTime pNgayNV, string pMaBN, string pMaBA, string pMaDV, int pBH, int pToaCon, string pMaCon, int pLayCaTMO, int pSoNgayDT, int pTuNgay, int pDenNgay)
        {
            string LenhSQL = "";
            string strDKCM = "";
            string pBangDetailThuoc;
            string pBangDMThuoc;
            string pTableDoiTuong;
            string pTableKho;
            string pTableKhoCP;
            DateTime pDate = pNgayNV;
            string dieu_kien_madv = "";
            string dieu_kien_ngayhd = "";
            // Only pToaCon 1 restricts macon. toacon is compared to pToaCon in every branch either
            // way.
            if (pToaCon == 1)
                strDKCM = @" AND coalesce(macon, '') = '" + EscapeSqlLiteral(pMaCon) + @"' ";


            if (!oCheckLogIn.CheckKetChuyen(strThang))
                pBangDetailThuoc = oTableName.tbl_c_pshdxn;
            else
                pBangDetailThuoc = oTableName.tbl_s_pshdxn;

            pBangDMThuoc = oTableName.tbl_dmthuoc;
            pTableDoiTuong = oTableName.tbl_dmdoituong;
            pTableKho = oTableName.tbl_dmkho;
            pTableKhoCP = oTableName.tbl_dmkhocp;

            // pMaDV must not be null, because Equals is called on it.
            if (!pMaDV.Equals(""))
                dieu_kien_madv = "AND ct.madv = '" + EscapeSqlLiteral(pMaDV) + "' ";
            // A pTuNgay of 0 disables the date range entirely. Otherwise ngayhd must lie within
            // pTuNgay..pDenNgay inclusive.
            if (!pTuNgay.Equals(0))
                dieu_kien_ngayhd = "AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay + " AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay;

            // The setting value 1 keeps rows whose kyhieu is TMO. Any other value excludes them.
            int IntPhieuCKTM = Convert.ToInt16(ClsThamSo.GetThamSo("nt.phieucktmo"));
            if (IntPhieuCKTM == 1)
            {
                // strDKToaMoHD is a member, so the condition chosen here stays on the instance
                // after this call returns.
                strDKToaMoHD = "";
            }
            else
            {
                strDKToaMoHD = " AND coalesce(ct.kyhieu, '') != 'TMO' ";
            }

            // The "0" prefix turns an empty setting into 0, and "3" into "03", which is 3. Text
            // that is not a number throws from Convert.ToInt16.
            int val_maubhyt_tenhh = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("maubhyt.tenhh"));
            string cotenhh = "";
            string group_tenhh = "";
            // Chooses how the displayed name is assembled from tenhh, tenhc and hamluong. Rows
            // with dachat = 1 always show tenhh alone. Every case appends hh.dachat to the GROUP
            // BY, because the CASE expression reads it. Values 0 and 1 produce the same text.
            switch (val_maubhyt_tenhh)
            {
                case 0:
                    cotenhh = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhh END  ";
                    group_tenhh = " , hh.dachat ";
                    break;
                case 1:
                    cotenhh = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhh END  ";
                    group_tenhh = " , hh.dachat ";
                    break;
                case 2:
                    cotenhh = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ')' END  ";
                    group_tenhh = " , hh.dachat ";
                    break;
                case 3:
                    cotenhh = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE COALESCE(hh.tenhh,'') || ' ' || COALESCE(hh.hamluong,'') END  ";
                    group_tenhh = " , hh.dachat ";
                    break;
                case 4:
                    cotenhh = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE COALESCE(hh.tenhc,'') || ' ' || COALESCE(hh.hamluong,'') || ' (' || COALESCE(hh.tenhh,'') || ')' END  ";
                    group_tenhh = " , hh.dachat ";
                    break;
                case 5:
                    cotenhh = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ' ' || COALESCE(hh.hamluong,'') || ')' END  ";
                    group_tenhh = " , hh.dachat ";
                    break;
                case 6:
                    cotenhh = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhh || ' (' || hh.tenhc || ') ' END  ";
                    group_tenhh = " , hh.dachat ";
                    break;
                case 7:
                    cotenhh = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhh || ' ' || hh.hamluong || ' (' || hh.tenhc || ') ' END  ";
                    group_tenhh = " , hh.dachat ";
                    break;
                case 8:
                    cotenhh = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhh || ' (' || hh.tenhc || ' ' || hh.hamluong || ') ' END  ";
                    group_tenhh = " , hh.dachat ";
                    break;
                case 9:
                    cotenhh = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhc || ' (' || hh.tenhh || ') ' || hh.hamluong END  ";
                    group_tenhh = " , hh.dachat ";
                    break;
                // Any value above 9 or below 0 shows tenhc followed by tenhh in parentheses.
                default:
                    cotenhh = " CASE WHEN COALESCE(hh.dachat, 0) = 1 THEN COALESCE(hh.tenhh, '') ELSE hh.tenhc || ' (' || hh.tenhh || ') ' END  ";
                    group_tenhh = " , hh.dachat ";
                    break;
            }

            // With no unit given, dieu_kien_madv is also empty, so rows from every unit are
            // included.
            if (pMaDV == "")
            {
                switch (pBH)
                {
                    // pBH 0 lists the patient-paid side as two parts joined by UNION ALL. The
                    // first part covers rows outside object types 1–3, or with ct.bhyt = 0, priced
                    // at giabhyt unless that is 0 or below, in which case giaban is used. The
                    // second part covers insured rows with giabhyt > 0, priced at the excess
                    // giaban − giabhyt floored at 0. For example, 120 and 100 give 20, and 90 and
                    // 100 give 0. An item can appear in both parts.
                    case 0:
                        LenhSQL = @" SElECT DISTINCT hd.mahh, " + cotenhh + @" as tenhh, hh.tenhc, hh.hamluong, hh.dvt,  
    CASE WHEN hd.giabhyt <= 0 THEN hd.dongia ELSE hd.giabhyt END as dongia, 0 as bhyt
  FROM 
      (SELECT DISTINCT ct.mahh, giaban as dongia, giabhyt
      FROM " + pBangDetailThuoc + @" ct
      LEFT JOIN " + pTableDoiTuong + @" dt ON ct.madt = dt.madt
      WHERE ct.noitru = 1  AND ct.xoa = 0 
          AND mabn = '" + EscapeSqlLiteral(pMaBN) + "'" +
            dieu_kien_madv + dieu_kien_ngayhd +
           @"          AND makh = '" + EscapeSqlLiteral(pMaBA) + "'" +
            strDKToaMoHD +
           @"          AND coalesce(toacon, 0) = " + pToaCon + @" " +
            strDKCM +
           @"          AND (dt.bhyt NOT IN (1, 2, 3) OR ct.bhyt = 0 )
      ) as hd 
  LEFT JOIN " + pBangDMThuoc + @" hh ON hd.mahh = hh.mahh
  GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.hamluong, hh.dvt, hd.dongia, hd.giabhyt " + group_tenhh + @"
UNION ALL 
  SElECT DISTINCT hd.mahh, " + cotenhh + @" as tenhh, hh.tenhc, hh.hamluong, hh.dvt,  
    CASE WHEN hd.dongia - hd.giabhyt > 0 THEN hd.dongia - hd.giabhyt ELSE 0 END as dongia, 0 as bhyt
  FROM 
      (SELECT DISTINCT ct.mahh, giaban as dongia, giabhyt
      FROM " + pBangDetailThuoc + @" ct
      LEFT JOIN " + pTableDoiTuong + @" dt ON ct.madt = dt.madt
      WHERE ct.noitru = 1  AND ct.xoa = 0 
          AND mabn = '" + EscapeSqlLiteral(pMaBN) + "'" +
            dieu_kien_madv + dieu_kien_ngayhd +
           @"          AND makh = '" + EscapeSqlLiteral(pMaBA) + "'" +
            strDKToaMoHD +
           @"          AND coalesce(toacon, 0) = " + pToaCon + @" " +
            strDKCM +
           @"          AND dt.bhyt IN (1, 2, 3) 
          AND ct.bhyt = 1 
          AND ct.giabhyt > 0
      ) as hd 
  LEFT JOIN " + pBangDMThuoc + @" hh ON hd.mahh = hh.mahh
  GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.hamluong, hh.dvt, hd.dongia, hd.giabhyt " + group_tenhh;
                        break;
                    // pBH 1 keeps only insured rows, where the object type is 1–3 and ct.bhyt = 1.
                    // It prices them at giabhyt, falling back to giaban when giabhyt is 0 or
                    // below, and flags bhyt as 1.
                    case 1:
                        LenhSQL = @" SElECT DISTINCT hd.mahh, " + cotenhh + @" as tenhh, hh.tenhc, hh.hamluong, hh.dvt, 
    CASE WHEN hd.giabhyt <= 0 THEN hd.dongia ELSE hd.giabhyt END as dongia, 1 as bhyt
  FROM 
      (SELECT DISTINCT ct.mahh, giaban as dongia, ct.giabhyt
      FROM " + pBangDetailThuoc + @" ct
      LEFT JOIN " + pTableDoiTuong + @" dt ON ct.madt = dt.madt
      WHERE ct.noitru = 1  AND ct.xoa = 0 
          AND mabn = '" + EscapeSqlLiteral(pMaBN) + "'" +
            dieu_kien_madv + dieu_kien_ngayhd +
           @"          AND makh = '" + EscapeSqlLiteral(pMaBA) + "'" +
            strDKToaMoHD +
           @"          AND coalesce(toacon, 0) = " + pToaCon + @" " +
            strDKCM +
           @"          AND dt.bhyt IN (1, 2, 3) 
          AND ct.bhyt = 1
      ) as hd 
  LEFT JOIN " + pBangDMThuoc + @" hh ON hd.mahh = hh.mahh
  GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.hamluong, hh.dvt, hd.dongia, hd.giabhyt " + group_tenhh;
                        break;
                    // pBH 2 keeps every row at giaban and takes bhyt from the object type, with 0
                    // when madt has no match. bhyt is grouped too, so one item can yield one row
                    // per distinct flag.
                    case 2:
                        LenhSQL = @" SElECT DISTINCT hd.mahh, " + cotenhh + @" as tenhh, hh.tenhc, hh.hamluong, hh.dvt, 
    hd.dongia , bhyt
  FROM 
      (SELECT DISTINCT ct.mahh, giaban as dongia, giabhyt, coalesce(dt.bhyt,0) as bhyt
      FROM " + pBangDetailThuoc + @" ct
      LEFT JOIN " + pTableDoiTuong + @" dt ON ct.madt = dt.madt
      WHERE ct.noitru = 1  AND ct.xoa = 0 
          AND mabn = '" + EscapeSqlLiteral(pMaBN) + "'" +
                     dieu_kien_madv + dieu_kien_ngayhd +
                    @"          AND makh = '" + EscapeSqlLiteral(pMaBA) + "'" +
                     strDKToaMoHD +
                    @"          AND coalesce(toacon, 0) = " + pToaCon + @" " +
                     strDKCM + @"
      ) as hd 
  LEFT JOIN " + pBangDMThuoc + @" hh ON hd.mahh = hh.mahh
  GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.hamluong, hh.dvt, hd.dongia, hd.giabhyt, hd.bhyt " + group_tenhh;
                        break;
                }
            }
            else
            {
                switch (pBH)
                {
                    // Same split as the pBH 0 case above, except that the first part returns
                    // giaban directly instead of preferring giabhyt, and the unit is matched by
                    // ct.madv = pMaDV.
                    case 0:
                        LenhSQL = @" SElECT DISTINCT hd.mahh," + cotenhh + @" as tenhh, hh.tenhc, hh.hamluong, hh.dvt, 
    hd.dongia, 0 as bhyt
  FROM 
      (SELECT DISTINCT ct.mahh, giaban as dongia, giabhyt 
       FROM " + pBangDetailThuoc + @" ct
           LEFT JOIN " + pTableDoiTuong + @" dt ON ct.madt = dt.madt 
       WHERE ct.noitru = 1  AND current.isnull(ct.xoa,0) = 0 
          AND mabn = '" + EscapeSqlLiteral(pMaBN) + "'" +
                         dieu_kien_madv + dieu_kien_ngayhd +
                        @"          AND makh = '" + EscapeSqlLiteral(pMaBA) + @"'
          AND ct.madv = '" + EscapeSqlLiteral(pMaDV) + "'" +
                        strDKToaMoHD +
                        @"          AND coalesce(toacon, 0) = " + pToaCon + @" " +
                        strDKCM +
                        @"          AND (dt.bhyt NOT IN (1, 2, 3) OR ct.bhyt = 0)
      ) as hd 
  LEFT JOIN " + pBangDMThuoc + @" hh ON hd.mahh= hh.mahh
  GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.hamluong, hh.dvt, hd.dongia, hd.giabhyt " + group_tenhh + @"
UNION ALL 
  SElECT DISTINCT hd.mahh," + cotenhh + @" as tenhh, hh.tenhc, hh.hamluong, hh.dvt, 
    CASE WHEN hd.dongia - hd.giabhyt > 0 THEN hd.dongia - hd.giabhyt ELSE 0 END as dongia, 0 as bhyt
  FROM 
      (SELECT DISTINCT ct.mahh, giaban as dongia, giabhyt 
       FROM " + pBangDetailThuoc + @" ct
           LEFT JOIN " + pTableDoiTuong + @" dt ON ct.madt = dt.madt 
       WHERE ct.noitru = 1  AND current.isnull(ct.xoa,0) = 0 
          AND mabn = '" + EscapeSqlLiteral(pMaBN) + "'" +
                        dieu_kien_madv + dieu_kien_ngayhd +
                        @"          AND makh = '" + EscapeSqlLiteral(pMaBA) + @"'
          AND ct.madv = '" + EscapeSqlLiteral(pMaDV) + "'" +
                        strDKToaMoHD +
                        @"          AND coalesce(toacon, 0) = " + pToaCon + @" " +
                        strDKCM +
                        @"          AND dt.bhyt IN (1, 2, 3) AND ct.bhyt = 1 AND  ct.giabhyt > 0 
      ) as hd 
  LEFT JOIN " + pBangDMThuoc + @" hh ON hd.mahh= hh.mahh
  GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.hamluong, hh.dvt, hd.dongia, hd.giabhyt " + group_tenhh;
                        break;
                    case 1:
                        LenhSQL = @" SElECT DISTINCT hd.mahh, " + cotenhh + @" as tenhh, hh.tenhc, hh.hamluong, hh.dvt, 
    CASE WHEN hd.giabhyt <= 0 THEN hd.dongia ELSE hd.giabhyt END as dongia, 1 as bhyt
  FROM 
      (SELECT DISTINCT ct.mahh, giaban as dongia, giabhyt
      FROM " + pBangDetailThuoc + @" ct
          LEFT JOIN " + pTableDoiTuong + @" dt ON ct.madt = dt.madt
      WHERE ct.noitru = 1  AND current.isnull(ct.xoa,0) = 0 
          AND mabn = '" + EscapeSqlLiteral(pMaBN) + "'" +
                        dieu_kien_madv + dieu_kien_ngayhd +
                        @"          AND makh = '" + EscapeSqlLiteral(pMaBA) + @"'
          AND ct.madv = '" + EscapeSqlLiteral(pMaDV) + "'" +
                        strDKToaMoHD +
                        @"          AND coalesce(toacon, 0) = " + pToaCon + @" " +
                        strDKCM +
                        @"          AND dt.bhyt IN (1, 2, 3)
          AND ct.bhyt = 1
      ) as hd 
  LEFT JOIN " + pBangDMThuoc + @" hh ON hd.mahh = hh.mahh
  GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.hamluong, hh.dvt, hd.dongia, hd.giabhyt " + group_tenhh;
                        break;
                    case 2:
                        LenhSQL = @" SElECT DISTINCT hd.mahh, " + cotenhh + @" as tenhh, hh.tenhc, hh.hamluong, hh.dvt, 
    hd.dongia, bhyt 
  FROM 
      (SELECT DISTINCT ct.mahh, giaban as dongia, giabhyt, coalesce(dt.bhyt,0) as bhyt
      FROM " + pBangDetailThuoc + @" ct
          LEFT JOIN " + pTableDoiTuong + @" dt ON ct.madt = dt.madt
  WHERE ct.noitru = 1  AND ct.xoa = 0 
          AND mabn = '" + EscapeSqlLiteral(pMaBN) + "'" +
                        dieu_kien_madv + dieu_kien_ngayhd +
                        @"          AND makh = '" + EscapeSqlLiteral(pMaBA) + @"'
          AND ct.madv = '" + EscapeSqlLiteral(pMaDV) + "'" +
                        strDKToaMoHD +
                        @"          AND coalesce(toacon, 0) = " + pToaCon + @" " +
                        strDKCM +
                        @"      ) as hd 
  LEFT JOIN " + pBangDMThuoc + @" hh ON hd.mahh = hh.mahh
  GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.hamluong, hh.dvt, hd.dongia, hd.giabhyt, hd.bhyt " + group_tenhh;
                        break;
                }
            }

            // pBH values other than 0, 1 and 2 select no query, leaving LenhSQL as the empty
            // string it started as.
            var dtThuoc = GetTable(LenhSQL);
       
            // Day columns are added only when rows exist. An empty result gets just tong and
            // thanhtien.
            if (dtThuoc.Rows.Count > 0)
            {
                // Month and day are padded to two digits, so month 3 and day 7 produce the suffix
                // 0307, and keys sort as text in date order.
                string ngay = pDate.Year.ToString() + pDate.Month.ToString().PadLeft(2, '0') + pDate.Day.ToString().PadLeft(2, '0');
                string dtra = "t" + pDate.Year.ToString() + pDate.Month.ToString().PadLeft(2, '0') + pDate.Day.ToString().PadLeft(2, '0');
                dtThuoc.Columns.Add(ngay, System.Type.GetType("System.Double"));
                dtThuoc.Columns.Add(dtra, System.Type.GetType("System.Double"));
                // The loop adds pSoNgayDT − 1 further pairs, one per following day, with AddDays
                // handling month and year rollover. pSoNgayDT 3 gives six day columns in total,
                // and 1 or less gives only the starting pair.
                for (int i = 1; i < pSoNgayDT; i++)
                {
                    pDate = pDate.AddDays(1);
                    ngay = pDate.Year.ToString() + pDate.Month.ToString().PadLeft(2, '0') + pDate.Day.ToString().PadLeft(2, '0');
                    dtThuoc.Columns.Add(ngay, System.Type.GetType("System.Double"));
                    // DefaultValue is set after Add, so it applies to rows added later. Rows
                    // already loaded hold DBNull in these columns, as they do in the first pair,
                    // which gets no default at all.
                    dtThuoc.Columns[ngay].DefaultValue = 0;
                    dtra = "t" + pDate.Year.ToString() + pDate.Month.ToString().PadLeft(2, '0') + pDate.Day.ToString().PadLeft(2, '0');
                    dtThuoc.Columns.Add(dtra, System.Type.GetType("System.Double"));
                    dtThuoc.Columns[dtra].DefaultValue = 0;
                }
            }


            // tong and thanhtien likewise start as DBNull in existing rows. Their 0 default
            // applies only to new rows.
            dtThuoc.Columns.Add("tong", System.Type.GetType("System.Double"));
            dtThuoc.Columns["tong"].DefaultValue = 0;
            dtThuoc.Columns.Add("thanhtien", System.Type.GetType("System.Double"));
            dtThuoc.Columns["thanhtien"].DefaultValue = 0;
            // AcceptChanges marks every row as Unchanged, so the added columns do not show as
            // pending edits.
            dtThuoc.AcceptChanges();
            return dtThuoc;
        }        
    }
}
