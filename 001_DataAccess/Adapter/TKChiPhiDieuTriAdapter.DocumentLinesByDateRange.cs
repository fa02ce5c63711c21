/*
 * Builds and runs PostgreSQL queries that list the drug and supply lines issued to one inpatient
 * for one record and service within an inclusive yyyyMMdd date range, and returns them as a
 * DataTable. Each query adds up the issue ('xbb') and return ('nkt') movements per item, price,
 * card and day, so each row carries gross, returned and net quantity and money. GetChungTuChiTiet
 * looks up grouping labels from a catalogue subquery and can narrow rows by insurance coverage
 * through pBH. GetChungTuChiTiet_Mau02 builds the printed item name from a stored setting, leaves
 * the grouping columns blank and passes any rows to PhanMuc. Both methods pass every text argument
 * through EscapeChungTuText before splicing it into SQL.
 */
using System;
using System.Data;
using System.Linq;

namespace DataAccess.Adapter
{
    /// <summary>
    /// adapter cho phần chi phí điều trị
    /// </summary>
    public partial class TKChiPhiDieuTriAdapter : PgFunctions
    {
        /// <summary>
        /// Turns a text argument into a value that fits inside a single-quoted SQL literal. It
        /// doubles each apostrophe, so a'b becomes a''b, and it turns null into an empty string, so
        /// the WHERE clause compares with '' instead of the query failing to build.
        /// </summary>
        private static string EscapeChungTuText(string pValue)
        {
            return pValue == null ? "" : pValue.Replace("'", "''");
        }

        #region Chi tiết Chứng từ lấy khóa duoc

        /// <summary>
        /// Chi tiết Chứng từ lấy khóa duoc
        /// </summary>
        public DataTable GetChungTuChiTiet(string pMaBN, string pMaBA, string pMaDV, int pTuNgay, int pDenNgay, int pBH, int pToaCon, string pMaCon)
        {
            // Stays empty unless pToaCon is 1. In that case it adds a condition on macon, and a
            // null macon counts as '' because of the coalesce.
            string strKTCon = "";
            // Stays "" if pBH matches no case below, and that empty string is what GetTable
            // receives.
            string sql = "";
            if (pToaCon == 1)
                strKTCon = " AND coalesce(macon,'') = '" + EscapeChungTuText(pMaCon) + "' ";
            // The document table is read from oTableName. CheckKetChuyen is called with strThang
            // before the name is picked.
            string strTableCTu;
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                strTableCTu = oTableName.tbl_c_pshdxn;
            else
                strTableCTu = oTableName.tbl_c_pshdxn;

            // The item catalogue supplies names, units and kho codes, and the category table
            // supplies dt.bhyt for each madt.
            string strTableVT = oTableName.tbl_dmthuoc;
            string strTableDT = oTableName.tbl_dmdoituong;
            // pBH picks a coverage filter. The three branches use the same inner queries and
            // differ only in their final WHERE.
            switch (pBH)
            {
                // Case 0 keeps a row when its catalogue entry has bhthanhtoan 0 or its category's
                // bhyt is outside 1, 2 and 3. An item with no catalogue match is kept only through
                // the second test, and a null hd.bhyt makes that test unknown, so such a row is
                // dropped.
                case 0:
                    // A price difference is dongia minus giabh, and thanhtiencl multiplies it by
                    // the net quantity. For example, dongia 12000 and giabh 10000 give chenhlech
                    // 2000, and a net quantity of 7 gives thanhtiencl 14000. The columns from
                    // pttraituyen to nguoibenh are the constant zero in every row.
                    sql = @"SELECT hd.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.phan , dm.tenphan ,  dm.muc, dm.tenmuc , dm.kho,
                                dm.bhthanhtoan, hd.bhyt,  '' as maloai,  hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngayhd, 
                                hd.ngaylap, hd.ngayhd as ngayhd1, hd.ngayhien,  hd.slxuat, hd.sltra, hd.soluong, hd.tienxuat, hd.tientra, hd.thanhtien,
                                coalesce(hd.tienxuatbh,0) as tienxuatbh, coalesce(hd.tientrabh, 0) as tientrabh, 
                                coalesce(hd.thanhtienbhyt,0) as thanhtienbh,  (coalesce(hd.dongia,0) - coalesce(hd.giabh,0)) as chenhlech ,
                                (coalesce(hd.dongia,0) - coalesce(hd.giabh,0)) * hd.soluong as thanhtiencl, 
                                0 as pttraituyen ,   cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam ,cast(0 as numeric) as dichvu ,   cast(0 as numeric) as thanhtienmg,  
                                cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh 
                                FROM
                                    (SELECT mahh,giavat, giaban as dongia, coalesce(giabhyt,0) as giabh,
                                          handung, ct.madt, mathe, dt.bhyt,
                                          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd,
                                          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngaylap,
                                          cast(to_char(ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien,
                                          sum(case when loaixn='nkt' then soluong else 0.0 end) as sltra,
                                          sum(case when loaixn='xbb' then soluong else 0.0 end) as slxuat,
                                          (sum(case when loaixn='xbb' then soluong else 0.0 end) - sum(case when loaixn='nkt' then soluong else 0.0 end)) as soluong,
                                          sum(case when loaixn='nkt' then thanhtien else 0 end) as tientra,
                                          sum(case when loaixn='xbb' then thanhtien else 0 end) as tienxuat,
                                          (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' then thanhtien else 0 end)) as thanhtien, 
                                          sum(case when loaixn='nkt' then thanhtienbhyt else 0 end) as tientrabh,
                                          sum(case when loaixn='xbb' then thanhtienbhyt else 0 end) as tienxuatbh,
                                          (sum(case when loaixn='xbb' then thanhtienbhyt else 0 end) - sum(case when loaixn='nkt' then thanhtienbhyt else 0 end)) as thanhtienbhyt 
                                      FROM " + strTableCTu + @" ct
                                      LEFT JOIN " + strTableDT + @" dt ON ct.madt = dt.madt
                                      WHERE noitru = 1  AND current.isnull(ct.xoa,0) = 0
                                          AND mabn = '" + EscapeChungTuText(pMaBN) + "'" +
                                          @" AND makh = '" + EscapeChungTuText(pMaBA) + "'" +
                                          @" AND madv = '" + EscapeChungTuText(pMaDV) + "' " + strDKToaMoHD +
                                          @" AND coalesce(toacon,0) =" + pToaCon.ToString() + strKTCon +
                                          @" AND cast(to_char(ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                                          @" AND cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                                      @" GROUP BY mahh, giavat, giaban, giabhyt, handung, ct.madt, mathe,ngayhd, dt.bhyt
                                ) as hd
                                LEFT JOIN
                                    (select distinct hh.mahh, hh.tenhh, hh.tenhc, hh.dvt, kh.bhyt as bhthanhtoan, hh.kho, hh.khoql, hh.manhom,
                                          CASE 
                                              WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN  '1' 
                                              ELSE '3' 
                                          END  as phan ,
                                          CASE 
                                              WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN  'I. THUỐC, HÓA CHẤT, MÁU, DỊCH TRUYỀN :' 
                                              ELSE 'III. VẬT TƯ TIÊU HAO :' 
                                          END  as tenphan , 
                                          CASE 
                                              WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN  6
                                              WHEN hh.kho = '02' or hh.kho = '05' THEN '4'
                                              ELSE '7'
                                          END
                                          as muc ,
                                          CASE 
                                              WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN  '6. Thuốc:'
                                              WHEN hh.kho = '02' or hh.kho = '05' THEN '4. Dịch truyền, máu, đạm:'
                                              ELSE '7. Vật tư tiêu hao:'
                                          END
                                          as tenmuc
                                      from " + strTableVT + @" hh
                                      left join current.dmkho kh on hh.mahh = kh.mahh
                                      left join current.dmkhocp dv on dv.khocp = kh.makho
                                      where dv.khoaduoc = 1 and dv.loai = 1
                                      order by hh.kho, hh.khoql, hh.manhom
                                    ) as dm ON hd.mahh = dm.mahh
                                WHERE dm.bhthanhtoan = 0
                                    OR hd.bhyt NOT IN (1, 2, 3)
                                ORDER BY dm.kho, dm.khoql, dm.manhom";
                    // The hd subquery groups by ngayhd, so the same item at the same prices on two
                    // days gives two rows. Within a day, 10 issued ('xbb') and 3 returned ('nkt')
                    // give slxuat 10, sltra 3 and soluong 7, and money is netted the same way. The
                    // date bounds are compared as yyyyMMdd numbers and include both ends.
                    break;
                // Case 1 keeps only rows whose catalogue entry has bhthanhtoan 1 and whose
                // category bhyt is 1, 2 or 3. This is the set that case 0 can exclude. A row with
                // no catalogue match fails the first test and is dropped here.
                case 1:
                    // The dm subquery takes only catalogue rows linked through dmkhocp with
                    // khoaduoc = 1 and loai = 1. The inner WHERE on dv makes those left joins act
                    // as inner joins. kho codes 01, 02, 04, 05 and 06 map to section '1', and
                    // every other code maps to '3'.
                    sql = @"SELECT hd.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.phan , dm.tenphan ,  dm.muc, dm.tenmuc , dm.kho,
                                    dm.bhthanhtoan, hd.bhyt,  '' as maloai,  hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngayhd, 
                                    hd.ngaylap, hd.ngayhd as ngayhd1, hd.ngayhien,  hd.slxuat, hd.sltra, hd.soluong, hd.tienxuat, hd.tientra, hd.thanhtien,
                                    coalesce(hd.tienxuatbh,0) as tienxuatbh, coalesce(hd.tientrabh, 0) as tientrabh, 
                                    coalesce(hd.thanhtienbhyt,0) as thanhtienbh,  (coalesce(hd.dongia,0) - coalesce(hd.giabh,0))  as chenhlech ,
                                    (coalesce(hd.dongia,0) - coalesce(hd.giabh,0)) * hd.soluong as thanhtiencl, 
                                    0 as pttraituyen ,   cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam ,cast(0 as numeric) as dichvu ,   cast(0 as numeric) as thanhtienmg,  
                                cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh 
                                    FROM
                                        (SELECT mahh, giavat, giaban as dongia, coalesce(giabhyt,0) as giabh,
                                          handung, ct.madt, mathe, dt.bhyt,
                                          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd,
                                          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngaylap,
                                          cast(to_char(ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien,
                                          sum(case when loaixn='nkt' then soluong else 0.0 end) as sltra,
                                          sum(case when loaixn='xbb' then soluong else 0.0 end) as slxuat,
                                          (sum(case when loaixn='xbb' then soluong else 0.0 end) - sum(case when loaixn='nkt' then soluong else 0.0 end)) as soluong,
                                          sum(case when loaixn='nkt' then thanhtien else 0 end) as tientra,
                                          sum(case when loaixn='xbb' then thanhtien else 0 end) as tienxuat,
                                          (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' then thanhtien else 0 end)) as thanhtien, 
                                          sum(case when loaixn='nkt' then thanhtienbhyt else 0 end) as tientrabh,
                                          sum(case when loaixn='xbb' then thanhtienbhyt else 0 end) as tienxuatbh,
                                          (sum(case when loaixn='xbb' then thanhtienbhyt else 0 end) - sum(case when loaixn='nkt' then thanhtienbhyt else 0 end)) as thanhtienbhyt 
                                      FROM " + strTableCTu + @" ct
                                      LEFT JOIN " + strTableDT + @" dt ON ct.madt = dt.madt
                                      WHERE noitru = 1  AND current.isnull(ct.xoa,0) = 0
                                          AND mabn = '" + EscapeChungTuText(pMaBN) + "'" +
                                          @" AND makh = '" + EscapeChungTuText(pMaBA) + "'" +
                                          @" AND madv = '" + EscapeChungTuText(pMaDV) + "' " + strDKToaMoHD +
                                          @" AND coalesce(toacon,0) =" + pToaCon.ToString() + strKTCon +
                                          @" AND cast(to_char(ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                                          @" AND cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                                      @" GROUP BY mahh, giavat, giaban, giabhyt, handung, ct.madt, mathe,ngayhd, dt.bhyt
                                       ) as hd
                                    LEFT JOIN
                                        (select distinct hh.mahh, hh.tenhh, hh.tenhc, hh.dvt, kh.bhyt as bhthanhtoan, hh.kho, hh.khoql, hh.manhom,
                                          CASE 
                                              WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN  '1' 
                                              ELSE '3' 
                                          END  as phan ,
                                          CASE 
                                              WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN  'I. THUỐC, HÓA CHẤT, MÁU, DỊCH TRUYỀN :' 
                                              ELSE 'III. VẬT TƯ TIÊU HAO :' 
                                          END  as tenphan , 
                                          CASE 
                                              WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN  6
                                              WHEN hh.kho = '02' or hh.kho = '05' THEN '4'
                                              ELSE '7'
                                          END
                                          as muc ,
                                          CASE 
                                              WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN  '6. Thuốc:'
                                              WHEN hh.kho = '02' or hh.kho = '05' THEN '4. Dịch truyền, máu, đạm:'
                                              ELSE '7. Vật tư tiêu hao:'
                                          END
                                          as tenmuc
                                        from " + strTableVT + @" hh
                                        left join current.dmkho kh on hh.mahh = kh.mahh
                                        left join current.dmkhocp dv on dv.khocp = kh.makho
                                        where dv.khoaduoc = 1 and dv.loai = 1
                                        order by hh.kho, hh.khoql, hh.manhom
                                        ) as dm ON hd.mahh = dm.mahh
                                    WHERE dm.bhthanhtoan = 1
                                        AND hd.bhyt IN (1, 2, 3)
                                    ORDER BY dm.kho, dm.khoql, dm.manhom";
                    // The muc column is 6 for kho 01, 04 and 06, 4 for 02 and 05, and 7 for any
                    // other code. tenmuc carries the matching printed heading.
                    break;
                // Case 2 applies no coverage filter. Every aggregated row is returned, including
                // items that have no dm match, and for those the catalogue columns are null.
                // DISTINCT in dm includes kh.bhyt, so an item whose dmkho rows differ in bhyt
                // gives more than one dm row, and each of its hd rows then appears once for every
                // such dm row.
                case 2:
                    sql = @"SELECT hd.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.phan , dm.tenphan ,  dm.muc, dm.tenmuc , dm.kho,
                                dm.bhthanhtoan,  hd.bhyt, '' as maloai,  hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngayhd, 
                                hd.ngaylap, hd.ngayhd as ngayhd1, hd.ngayhien,  hd.slxuat, hd.sltra, hd.soluong, hd.tienxuat, hd.tientra, hd.thanhtien,
                                coalesce(hd.tienxuatbh,0) as tienxuatbh, coalesce(hd.tientrabh, 0) as tientrabh, 
                                coalesce(hd.thanhtienbhyt,0) as thanhtienbh,  (coalesce(hd.dongia,0) - coalesce(hd.giabh,0)) as chenhlech ,
                                (coalesce(hd.dongia,0) - coalesce(hd.giabh,0)) * hd.soluong as thanhtiencl, 
                                0 as pttraituyen ,   cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam ,cast(0 as numeric) as dichvu ,   cast(0 as numeric) as thanhtienmg,  
                                cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh 
                                FROM
                                    (SELECT mahh,giavat, giaban as dongia, coalesce(giabhyt,0) as giabh,
                                          handung, ct.madt, mathe, dt.bhyt,
                                          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd,
                                          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngaylap,
                                          cast(to_char(ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien,
                                          sum(case when loaixn='nkt' then soluong else 0.0 end) as sltra,
                                          sum(case when loaixn='xbb' then soluong else 0.0 end) as slxuat,
                                          (sum(case when loaixn='xbb' then soluong else 0.0 end) - sum(case when loaixn='nkt' then soluong else 0.0 end)) as soluong,
                                          sum(case when loaixn='nkt' then thanhtien else 0 end) as tientra,
                                          sum(case when loaixn='xbb' then thanhtien else 0 end) as tienxuat,
                                          (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' then thanhtien else 0 end)) as thanhtien, 
                                          sum(case when loaixn='nkt' then thanhtienbhyt else 0 end) as tientrabh,
                                          sum(case when loaixn='xbb' then thanhtienbhyt else 0 end) as tienxuatbh,
                                          (sum(case when loaixn='xbb' then thanhtienbhyt else 0 end) - sum(case when loaixn='nkt' then thanhtienbhyt else 0 end)) as thanhtienbhyt 
                                      FROM " + strTableCTu + @" ct
                                      LEFT JOIN " + strTableDT + @" dt ON ct.madt = dt.madt
                                      WHERE noitru = 1  AND current.isnull(ct.xoa,0) = 0
                                          AND mabn = '" + EscapeChungTuText(pMaBN) + "'" +
                                          @" AND makh = '" + EscapeChungTuText(pMaBA) + "'" +
                                          @" AND madv = '" + EscapeChungTuText(pMaDV) + "' " + strDKToaMoHD +
                                          @" AND coalesce(toacon,0) =" + pToaCon.ToString() + strKTCon +
                                          @" AND cast(to_char(ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                                          @" AND cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                                      @" GROUP BY mahh, giavat, giaban, giabhyt, handung, ct.madt, mathe,ngayhd, dt.bhyt
                                       ) as hd
                                    LEFT JOIN
                                        (select distinct hh.mahh, hh.tenhh, hh.tenhc, hh.dvt, kh.bhyt as bhthanhtoan, hh.kho, hh.khoql, hh.manhom,
                                          CASE 
                                              WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN  '1' 
                                              ELSE '3' 
                                          END  as phan ,
                                          CASE 
                                              WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN  'I. THUỐC, HÓA CHẤT, MÁU, DỊCH TRUYỀN :' 
                                              ELSE 'III. VẬT TƯ TIÊU HAO :' 
                                          END  as tenphan , 
                                          CASE 
                                              WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN  6
                                              WHEN hh.kho = '02' or hh.kho = '05' THEN '4'
                                              ELSE '7'
                                          END
                                          as muc ,
                                          CASE 
                                              WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN  '6. Thuốc:'
                                              WHEN hh.kho = '02' or hh.kho = '05' THEN '4. Dịch truyền, máu, đạm:'
                                              ELSE '7. Vật tư tiêu hao:'
                                          END
                                          as tenmuc
                                        from " + strTableVT + @" hh
                                        left join current.dmkho kh on hh.mahh = kh.mahh
                                        left join current.dmkhocp dv on dv.khocp = kh.makho
                                        where dv.khoaduoc = 1 and dv.loai = 1
                                        order by hh.kho, hh.khoql, hh.manhom
                                        ) as dm ON hd.mahh = dm.mahh
                                    ORDER BY dm.kho, dm.khoql, dm.manhom";
                    // The final ORDER BY sorts by the catalogue's kho, khoql and manhom. The ORDER
                    // BY inside the dm subquery has no effect on the result order.
                    break;
            }
            // GetTable runs the assembled text. Its result is returned as is, with no further
            // processing in this method.
            DataTable dtResult = GetTable(sql);
            return dtResult;
        }
        #endregion Chi tiết Chứng từ lấy khóa duoc
        #region Chi tiết Chứng từ KDM lấy khóa duoc

        /// <summary>
        /// Chi tiết Chứng từ KDM lấy khóa duoc
        /// </summary>
        public DataTable GetChungTuChiTiet_Mau02(string pMaBN, string pMaBA, string pMaDV, int pTuNgay, int pDenNgay, int pToaCon, string pMaCon, int pLoaiThuocK)
        {
            // The macon filter follows the same rule as in GetChungTuChiTiet. It is added only
            // when pToaCon is 1, and null or apostrophes in pMaCon are handled by
            // EscapeChungTuText.
            string strKTCon = "";
            string sql = "";
            if (pToaCon == 1)
                strKTCon = " AND coalesce(macon,'') = '" + EscapeChungTuText(pMaCon) + "' ";
            // The document table is chosen here as in GetChungTuChiTiet, and the catalogue and
            // category tables are read from the same oTableName members.
            string strTableCTu;
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                strTableCTu = oTableName.tbl_c_pshdxn;
            else
                strTableCTu = oTableName.tbl_c_pshdxn;

            string strTableVT = oTableName.tbl_dmthuoc;
            string strTableDT = oTableName.tbl_dmdoituong;

            // biến xác định cách in tên hh th130
            int intTenHH = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("maubhyt.tenhh"));
            // Holds a SQL CASE expression that becomes the tenhh column of the outer SELECT. Every
            // branch returns the plain name, with null read as '', when dachat is 1.
            string strSel_tenhc = "";
            // When dachat is not 1, the setting picks how tenhh, tenhc and hamluong are joined. In
            // PostgreSQL, || with a null part gives null, so a missing tenhc or hamluong empties
            // the whole name in branches that use it.
            switch (intTenHH)
            {
                // Settings 0 and 1 both give tenhh unchanged. The only difference from the raw
                // column is that null becomes '' for dachat rows.
                case 0:
                case 1:         // Tên Hàng hóa
                    strSel_tenhc = @" CASE WHEN COALESCE(hd.dachat, 0) = 1 THEN COALESCE(hd.tenhh, '') ELSE hd.tenhh END  ";
                    break;
                // For example, tenhc X and tenhh Y give the text X (Y).
                case 2:         // Tên Hoạt chất + ' (' + Tên Hàng hóa + ')'
                    strSel_tenhc = @" CASE WHEN COALESCE(hd.dachat, 0) = 1 THEN COALESCE(hd.tenhh, '') ELSE hd.tenhc || ' (' || hd.tenhh || ')' END  ";
                    break;
                // For example, tenhh Y and hamluong Z give Y Z.
                case 3:         // Tên Hàng hóa + ' ' + Hàm lượng
                    strSel_tenhc = @" CASE WHEN COALESCE(hd.dachat, 0) = 1 THEN COALESCE(hd.tenhh, '') ELSE hd.tenhh || ' ' || hd.hamluong END  ";
                    break;
                // For example, X, Z and Y give X Z (Y).
                case 4:         // Tên Hoạt chất + ' ' + Hàm lượng + ' (' + Tên Hàng hóa + ')'
                    strSel_tenhc = @" CASE WHEN COALESCE(hd.dachat, 0) = 1 THEN COALESCE(hd.tenhh, '') ELSE hd.tenhc || ' ' || hd.hamluong || ' (' || hd.tenhh || ')' END  ";
                    break;
                // For example, X, Y and Z give X (Y Z).
                case 5:         // Tên Hoạt chất + ' (' + Tên Hàng hóa + ' ' + Hàm lượng + ')'
                    strSel_tenhc = @" CASE WHEN COALESCE(hd.dachat, 0) = 1 THEN COALESCE(hd.tenhh, '') ELSE hd.tenhc || ' (' || hd.tenhh || ' ' || hd.hamluong || ')' END  ";
                    break;
                // For example, tenhh Y and tenhc X give Y (X) followed by a space. Branches 6 to 9
                // end their parenthesis with a space or a strength.
                case 6:         // Tên Hàng hóa + ' (' + Tên Hoạt chất + ') ' 
                    strSel_tenhc = @" CASE WHEN COALESCE(hd.dachat, 0) = 1 THEN COALESCE(hd.tenhh, '') ELSE hd.tenhh || ' (' || hd.tenhc || ') ' END  ";
                    break;
                // For example, Y, Z and X give Y Z (X) followed by a space.
                case 7:         // Tên Hàng hóa + ' ' + Hàm lượng + ' (' + Tên Hoạt chất + ') '
                    strSel_tenhc = @" CASE WHEN COALESCE(hd.dachat, 0) = 1 THEN COALESCE(hd.tenhh, '') ELSE hd.tenhh || ' ' || hd.hamluong || ' (' || hd.tenhc || ') ' END  ";
                    break;
                // For example, Y, X and Z give Y (X Z) followed by a space.
                case 8:         // Tên Hàng hóa + ' (' + Tên Hoạt chất + ' ' + Hàm lượng + ') '
                    strSel_tenhc = @" CASE WHEN COALESCE(hd.dachat, 0) = 1 THEN COALESCE(hd.tenhh, '') ELSE hd.tenhh || ' (' || hd.tenhc || ' ' || hd.hamluong || ') ' END  ";
                    break;
                // For example, X and Y, then Z, give X (Y) Z. The strength goes after the closing
                // parenthesis.
                case 9:         // Tên Hoạt chất + ' (' + Tên Hàng hóa + ') ' + Hàm lượng
                    strSel_tenhc = @" CASE WHEN COALESCE(hd.dachat, 0) = 1 THEN COALESCE(hd.tenhh, '') ELSE hd.tenhc || ' (' || hd.tenhh || ') ' || hd.hamluong END  ";
                    break;
                // Any setting above 9 or below 0 uses the form of setting 2, with a space added
                // after the parenthesis.
                default:
                    strSel_tenhc = @" CASE WHEN COALESCE(hd.dachat, 0) = 1 THEN COALESCE(hd.tenhh, '') ELSE hd.tenhc || ' (' || hd.tenhh || ') ' END  ";
                    break;
            }
            // phan, tenphan, muc and tenmuc go out as empty strings. Every date column holds the
            // dd/MM/yyyy text. mathe1 is the first two characters of mathe. The columns from tutra
            // to ptthu are constant zeros.
            sql = @" SELECT hd.mahh, " + strSel_tenhc + @" as tenhh , hd.tenhc, hd.dvt, hd.stent, hd.tyle_tt, hd.thuock, 
                                        '' as phan , '' as tenphan , '' as muc, '' as tenmuc , 
                                        hd.kho, hd.bhthanhtoan, hd.bhyt, '' as maloai, 
                                        hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, 
                                        hd.ngayhien as ngayhd, hd.ngayhien as ngaylap, hd.ngayhien as ngayhd1, hd.ngayhien, hd.slxuat, hd.sltra, hd.soluong, hd.tienxuat, hd.tientra, hd.thanhtien, 
                                        coalesce(hd.tienxuatbh,0) as tienxuatbh, coalesce(hd.tientrabh, 0) as tientrabh, coalesce(hd.thanhtienbhyt,0) as thanhtienbh, 
                                        hd.chenhlech, hd.chenhlech * hd.soluong as thanhtiencl, 
                                        cast(0 as numeric) as pttraituyen, 
                                        cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam, cast(0 as numeric) as dichvu, cast(0 as numeric) as thanhtienmg, 
                                        cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh, 
                                        cast(0 as numeric) as tutra, 0 as ktcao, substr(hd.mathe,1,2) as mathe1, 0 as tienthu_ktc, 0 as ptthu, t_trantt
                                        FROM
                                           (SELECT ct.mahh, dm.tenhh, dm.tenhc, dm.hamluong, dm.dvt, dm.dachat, coalesce(dm.stent,0) as stent, coalesce(dm.tyle_tt,0) as tyle_tt, dm.kho, dm.thuock, 
                                          ct.giavat, ct.giaban as dongia, coalesce(ct.giabhyt,0) as giabh,
                                     case when coalesce(ct.giabhyt,0) > 0 then (ct.giaban - coalesce(ct.giabhyt,0)) else 0 end as chenhlech, 
                                          ct.handung, ct.madt, ct.mathe, dt.bhyt, coalesce(dm.t_trantt,0) as t_trantt, ct.bhyt as bhthanhtoan, 
                                          cast(to_char(ct.ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien,
                                                 sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') 
                                                   then soluong else 0 end) as sltra,
                                                sum(case when ct.loaixn='xbb' and coalesce(ct.kyhieu,'') !='TMO' 
                                                   then soluong else 0 end) as slxuat,
                                                (sum(
                                                           case when ct.loaixn='xbb' and coalesce(ct.kyhieu,'') !='TMO' then soluong else 0 end) 
                                                      - sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') then soluong else 0 end)) as soluong,
                                                sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') then thanhtien else 0 end) as tientra,
                                                sum(case when ct.loaixn='xbb' and coalesce(ct.kyhieu,'') !='TMO' then thanhtien else 0 end) as tienxuat,
                                                (sum(case when ct.loaixn='xbb' and coalesce(ct.kyhieu,'') !='TMO' then thanhtien else 0 end) - sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') then thanhtien else 0 end)) as thanhtien, 
                                                sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') then thanhtienbhyt else 0 end) as tientrabh,
                                                sum(case when ct.loaixn='xbb' and coalesce(ct.kyhieu,'') !='TMO' then thanhtienbhyt else 0 end) as tienxuatbh,
                                                (sum(case when ct.loaixn='xbb' and coalesce(ct.kyhieu,'') !='TMO' then thanhtienbhyt else 0 end) - sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') then thanhtienbhyt else 0 end)) as thanhtienbhyt 
                                            FROM " + strTableCTu + @" ct
                                            LEFT JOIN " + strTableDT + @" dt ON ct.madt = dt.madt
                                            LEFT JOIN " + strTableVT + @" dm ON ct.mahh = dm.mahh
                                            WHERE ct.noitru = 1  AND ct.xoa = 0
                                      AND ct.mabn = '" + EscapeChungTuText(pMaBN) + "'" +
                                    @" AND ct.madv = '" + EscapeChungTuText(pMaDV) + "'" +
                                    @" AND ct.makh = '" + EscapeChungTuText(pMaBA) + "' " + strDKToaMoHD +
                                    @" AND coalesce(toacon,0) = " + pToaCon.ToString() + strKTCon +
                                    @" AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                                    @" AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                                      @" GROUP BY ct.mahh, ct.giavat, ct.giaban, ct.giabhyt, ct.handung, ct.madt, ct.mathe,dt.bhyt, ct.bhyt, dm.t_trantt,
                                       ct.ngayhd, dm.tenhh, dm.tenhc, dm.hamluong, dm.dvt, dm.dachat, dm.stent, dm.tyle_tt, dm.kho, dm.thuock) as hd
                                   ORDER BY hd.kho";
            // GetTable runs the query, and its result is checked and changed in place before it is
            // returned.
            DataTable dtResult = GetTable(sql);

            // An empty result skips PhanMuc and goes back with blank grouping columns and no rows.
            if (dtResult.Rows.Count > 0)
            {
                // Gets the same table together with pLoaiThuocK. Whatever it does to the rows is
                // what the caller receives, because the table is returned right after.
                PhanMuc(dtResult, pLoaiThuocK);
            }
            return dtResult;
            
        }
        #endregion Chi tiết Chứng từ KDM lấy khóa duoc
    }
}
