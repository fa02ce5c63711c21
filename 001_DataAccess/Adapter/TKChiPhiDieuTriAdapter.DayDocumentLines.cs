/*
 * Builds one PostgreSQL query over the detail rows (alias ct) that have noitru = 1 and xoa = 0,
 * for one mabn/makh pair and an inclusive range of yyyyMMdd day numbers, then runs it. The rows
 * are grouped per item, price, expiry, object, card and ngayhd, and each group gets quantity,
 * amount, insured amount and price-difference columns. pTheoKhoa picks one of two query families,
 * and pBH picks one of five row filters inside each family. The text is put together from the
 * escaped parameters, the table names in oTableName and the class member strDKToaMoHD, then passed
 * to GetTable from PgFunctions. No state is kept between calls: each call rebuilds the SQL and
 * returns the DataTable that GetTable yields.
 */
using System;
using System.Data;
using System.Linq;
using DataAccess;
using Npgsql;
using System.Windows.Forms;

namespace DataAccess.Adapter
{
    public partial class TKChiPhiDieuTriAdapter : PgFunctions
    {
        /// <summary>
        /// Cases 0 to 3 of both branches return the same column list, mahh through thanhtienmg,
        /// with maloai as an empty string and miengiam, ptmiengiam, dichvu and thanhtienmg fixed at
        /// zero, so callers can bind the result the same way. Case 4 also returns tenhc. pNgay and
        /// pNgayKT are day numbers in yyyyMMdd form, and both ends of the range are inclusive. A
        /// negative pPhieuIn turns the tamin filter off. pToaCon is compared with toacon after a
        /// NULL toacon is read as 0.
        /// </summary>
        public DataTable GetChungTuChiTietTrongNgay(string pMaBN, string pMaBA, string pMaDV, int pNgay, int pNgayKT, int pBH, int pPhieuIn, int pTheoKhoa, int pToaCon)
        {
            // sSQL keeps this initial value unless one of the pBH cases below assigns it. A pBH
            // outside 0 to 4 leaves it as it is, and that text is what reaches GetTable.
            string sSQL = "";
            // sSQLPhieuIn is the optional tamin condition. It is spliced into every query variant
            // right after the loaixn test, so it must either be empty or start with its own AND.
            string sSQLPhieuIn = "";
            // tbl_c_pshdxn holds the name of the detail table. Every variant reads that table
            // under the alias ct.
            string tbl_c_pshdxn;
            // Each of the three code parameters is spliced between single quotes in the SQL text,
            // so it is passed through EscapeSqlLiteral first. The integer parameters are spliced
            // with ToString and are not quoted.
            pMaBN = EscapeSqlLiteral(pMaBN);
            pMaBA = EscapeSqlLiteral(pMaBA);
            // pMaDV is used only by the pTheoKhoa == 1 queries. The other branch never filters on
            // madv.
            pMaDV = EscapeSqlLiteral(pMaDV);
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            { 
                tbl_c_pshdxn = oTableName.tbl_c_pshdxn;
            }
            else
            {
                tbl_c_pshdxn = oTableName.tbl_c_pshdxn;
            }

            // The catalog table is joined as dm and gives item names, units and kho. The object
            // table is joined as dt, and its bhyt column drives the insurance filters in the outer
            // WHERE clauses.
            string tbl_dmthuoc = oTableName.tbl_dmthuoc;
            string tbl_dmdoituong = oTableName.tbl_dmdoituong;

            // For pPhieuIn = 2 the fragment is " AND tamin = 2". For -1 it is left empty. Zero is
            // a real filter that keeps only tamin = 0; it is not a wildcard.
            if (pPhieuIn < 0)
            {
                sSQLPhieuIn = "";
            }
            else
            {
                sSQLPhieuIn = " AND tamin = " + pPhieuIn.ToString();
            }

            // With pTheoKhoa == 1, rows with loaixn 'xbb' and 'nkt' are both read and summed
            // separately. The 'nkt' sums are then subtracted from the 'xbb' sums, and madv must
            // equal pMaDV. Any other value takes the second branch, which reads only 'xbb' rows
            // and accepts every madv.
            if (pTheoKhoa == 1)
            {
                // pBH sets the outer row filter. Cases 0 and 3 keep rows outside the insured set,
                // case 1 keeps only the insured set, and case 2 keeps everything. Case 4 uses a
                // separate query with its own catalog subquery. A row is in the insured set when
                // bhthanhtoan (taken from ct.bhyt) is 1 and the object's bhyt is 1, 2 or 3.
                switch (pBH)
                {
                    // The outer filter keeps a row when bhthanhtoan = 0 or the object's bhyt is
                    // not 1, 2 or 3. If madt has no match in dt, bhyt is NULL, and NOT IN on NULL
                    // is not true. Such a row therefore survives only when bhthanhtoan is 0. Rows
                    // are sorted by kho.
                    case 0:
                        {
                            // The inner query sums 'xbb' and 'nkt' separately, and the outer
                            // select nets them. For example, 10 units and 100000 under 'xbb' with
                            // 3 units and 30000 under 'nkt' give soluong 7 and thanhtien 70000.
                            // With giaban 12000 and giabhyt 10000, chenhlech is 2000 and
                            // thanhtiencl is 2000 * 7 = 14000. When giabhyt is NULL or 0,
                            // chenhlech is giaban - giaban = 0.
                            sSQL = "SELECT hd.mahh, hd.tenhh, hd.dvt, hd.phan , hd.tenphan ,   hd.kho, hd.bhthanhtoan, hd.bhyt, '' as maloai,  hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngaylap, hd.ngayhien,  hd.soluongx - hd.soluongt as soluong,  hd.thanhtienx - hd.thanhtient as thanhtien,  CASE WHEN COALESCE(hd.thanhtienbhyt, 0) > 0 THEN hd.thanhtienbhyt ELSE hd.thanhtienx - hd.thanhtient END AS thanhtienbh,  hd.chenhlech, hd.chenhlech * (hd.soluongx - hd.soluongt) AS thanhtiencl,   cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam, cast(0 as numeric) as dichvu, cast(0 as numeric) as thanhtienmg " +
                                   " FROM " +
                                   "      (SELECT ct.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.kho, dm.thuock, ct.giavat, ct.giaban as dongia, " +
                                     "          coalesce(ct.giabhyt,0) as giabh, (ct.giaban - case when coalesce(ct.giabhyt,0) > 0 then coalesce(ct.giabhyt,0) else coalesce(ct.giaban,0) end) as chenhlech, " +
                                     "          ct.handung, ct.madt, ct.mathe, dt.bhyt, ct.bhyt as bhthanhtoan, " +
                                     "          cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) as ngaylap, " +
                                     "          cast(to_char(ct.ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, " +
                                     "          Sum(case when loaixn = 'xbb' then ct.soluong else 0 end ) AS soluongx, " +
                                     "          Sum(case when loaixn = 'nkt' then ct.soluong else 0 end ) AS soluongt, " +
                                     "         Sum(case when loaixn = 'xbb' then thanhtien else 0 end) AS thanhtienx, " +
                                     "         Sum(case when loaixn = 'nkt' then thanhtien else 0 end) AS thanhtient, " +
                                     "         Sum(case when loaixn = 'xbb' then thanhtienbhyt else 0 end) - Sum(case when loaixn = 'nkt' then thanhtienbhyt else 0 end) as thanhtienbhyt, " +
                                     "          CASE WHEN dm.kho = '03' THEN  '3' ELSE '1'  END  as phan , " +
                                     "          CASE WHEN dm.kho = '03' THEN  '3. Vật tư tiêu hao'  ELSE '1. Thuốc, hóa chất, máu, dịch truyền'   END  as tenphan     " +
                                     "      FROM " + tbl_c_pshdxn + " ct " +
                                     "      LEFT JOIN " + tbl_dmdoituong + " dt ON ct.madt = dt.madt " +
                                     "      LEFT JOIN " + tbl_dmthuoc + " dm ON ct.mahh = dm.mahh " +
                                     "      WHERE ct.noitru = 1 " +
                                     " AND ct.xoa = 0 and ct.loaixn IN ('xbb','nkt') " + sSQLPhieuIn +
                                     "         AND ct.mabn = '" + pMaBN + "' " +
                                     "          AND ct.makh = '" + pMaBA + "' " +
                                     "          AND ct.madv = '" + pMaDV + "' " + strDKToaMoHD +
                                     "         AND COALESCE(ct.toacon,0) = " + pToaCon.ToString() +
                                     "         AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pNgay.ToString() +
                                     "         AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString() +
                                     "      GROUP BY ct.mahh, ct.giavat, ct.giaban, ct.giabhyt, ct.handung, ct.madt, ct.mathe, ct.ngayhd, dt.bhyt, ct.bhyt, dm.tenhh, dm.tenhc, dm.dvt, dm.kho, dm.thuock) as hd " +
                                   " WHERE hd.bhthanhtoan = 0 " +
                                   "       OR hd.bhyt NOT IN (1, 2, 3) " +
                                   " ORDER BY hd.kho";
                            break;
                        }
                    // Both conditions must hold here: bhthanhtoan = 1 and bhyt in 1, 2 or 3. A row
                    // with bhthanhtoan other than 0 or 1 and bhyt in 1, 2 or 3 fails this case and
                    // also fails cases 0 and 3, so only case 2 returns it.
                    case 1: // Bao hiem
                        {
                            // The inner aggregation and netting are the same as in case 0; only
                            // the outer WHERE differs. A change to the column list or to the
                            // netting arithmetic must be repeated in every string of this branch,
                            // or the result shapes will stop matching.
                            sSQL = "SELECT hd.mahh, hd.tenhh, hd.dvt, hd.phan , hd.tenphan ,   hd.kho, hd.bhthanhtoan, hd.bhyt, '' as maloai,  hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngaylap, hd.ngayhien,  hd.soluongx - hd.soluongt as soluong,  hd.thanhtienx - hd.thanhtient as thanhtien,  CASE WHEN COALESCE(hd.thanhtienbhyt, 0) > 0 THEN hd.thanhtienbhyt ELSE hd.thanhtienx - hd.thanhtient END AS thanhtienbh,  hd.chenhlech, hd.chenhlech * (hd.soluongx - hd.soluongt) AS thanhtiencl,   cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam, cast(0 as numeric) as dichvu, cast(0 as numeric) as thanhtienmg " +
                                     " FROM " +
                                     "      (SELECT ct.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.kho, dm.thuock, ct.giavat, ct.giaban as dongia, " +
                                     "          coalesce(ct.giabhyt,0) as giabh, (ct.giaban - case when coalesce(ct.giabhyt,0) > 0 then coalesce(ct.giabhyt,0) else coalesce(ct.giaban,0) end) as chenhlech, " +
                                     "          ct.handung, ct.madt, ct.mathe, dt.bhyt, ct.bhyt as bhthanhtoan, " +
                                     "          cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) as ngaylap, " +
                                     "          cast(to_char(ct.ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, " +
                                     "          Sum(case when loaixn = 'xbb' then ct.soluong else 0 end ) AS soluongx, " +
                                     "          Sum(case when loaixn = 'nkt' then ct.soluong else 0 end ) AS soluongt, " +
                                     "         Sum(case when loaixn = 'xbb' then thanhtien else 0 end) AS thanhtienx, " +
                                     "         Sum(case when loaixn = 'nkt' then thanhtien else 0 end) AS thanhtient, " +
                                     "         Sum(case when loaixn = 'xbb' then thanhtienbhyt else 0 end) - Sum(case when loaixn = 'nkt' then thanhtienbhyt else 0 end) as thanhtienbhyt, " +
                                     "          CASE WHEN dm.kho = '03' THEN  '3' ELSE '1'  END  as phan , " +
                                     "          CASE WHEN dm.kho = '03' THEN  '3. Vật tư tiêu hao'  ELSE '1. Thuốc, hóa chất, máu, dịch truyền'   END  as tenphan     " +
                                     "      FROM " + tbl_c_pshdxn + " ct " +
                                     "      LEFT JOIN " + tbl_dmdoituong + " dt ON ct.madt = dt.madt " +
                                     "      LEFT JOIN " + tbl_dmthuoc + " dm ON ct.mahh = dm.mahh " +
                                     "      WHERE ct.noitru = 1 " +
                                     " AND ct.xoa = 0 and ct.loaixn IN ('xbb','nkt') " + sSQLPhieuIn +
                                     "         AND ct.mabn = '" + pMaBN + "' " +
                                     "          AND ct.makh = '" + pMaBA + "' " +
                                     "          AND ct.madv = '" + pMaDV + "' " + strDKToaMoHD +
                                     "         AND COALESCE(ct.toacon,0) = " + pToaCon.ToString() +
                                     "         AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pNgay.ToString() +
                                     "         AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString() +
                                     "      GROUP BY ct.mahh, ct.giavat, ct.giaban, ct.giabhyt, ct.handung, ct.madt, ct.mathe, ct.ngayhd, dt.bhyt, ct.bhyt, dm.tenhh, dm.tenhc, dm.dvt, dm.kho, dm.thuock) as hd " +
                                     " WHERE hd.bhthanhtoan = 1 " +
                                     "       AND hd.bhyt IN (1, 2, 3) " +
                                     " ORDER BY hd.kho";
                            break;
                        }
                    // There is no outer filter here, so every grouped row is returned. That covers
                    // the case 0 and case 1 rows plus any row that fits neither.
                    case 2:
                        {
                            // The GROUP BY uses the raw ct.ngayhd, while the output shows it as
                            // dd/MM/yyyy. If ngayhd values on the same day differ, they stay as
                            // separate rows with equal ngayhien and ngaylap.
                            sSQL = "SELECT hd.mahh, hd.tenhh, hd.dvt, hd.phan , hd.tenphan ,   hd.kho, hd.bhthanhtoan, hd.bhyt, '' as maloai,  hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngaylap, hd.ngayhien,  hd.soluongx - hd.soluongt as soluong,  hd.thanhtienx - hd.thanhtient as thanhtien,  CASE WHEN COALESCE(hd.thanhtienbhyt, 0) > 0 THEN hd.thanhtienbhyt ELSE hd.thanhtienx - hd.thanhtient END AS thanhtienbh,  hd.chenhlech, hd.chenhlech * (hd.soluongx - hd.soluongt) AS thanhtiencl,   cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam, cast(0 as numeric) as dichvu, cast(0 as numeric) as thanhtienmg " +
                                     " FROM " +
                                     "      (SELECT ct.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.kho, dm.thuock, ct.giavat, ct.giaban as dongia, " +
                                     "          coalesce(ct.giabhyt,0) as giabh, (ct.giaban - case when coalesce(ct.giabhyt,0) > 0 then coalesce(ct.giabhyt,0) else coalesce(ct.giaban,0) end) as chenhlech, " +
                                     "          ct.handung, ct.madt, ct.mathe, dt.bhyt, ct.bhyt as bhthanhtoan, " +
                                     "          cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) as ngaylap, " +
                                     "          cast(to_char(ct.ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, " +
                                     "          Sum(case when loaixn = 'xbb' then ct.soluong else 0 end ) AS soluongx, " +
                                     "          Sum(case when loaixn = 'nkt' then ct.soluong else 0 end ) AS soluongt, " +
                                     "         Sum(case when loaixn = 'xbb' then thanhtien else 0 end) AS thanhtienx, " +
                                     "         Sum(case when loaixn = 'nkt' then thanhtien else 0 end) AS thanhtient, " +
                                     "         Sum(case when loaixn = 'xbb' then thanhtienbhyt else 0 end) - Sum(case when loaixn = 'nkt' then thanhtienbhyt else 0 end) as thanhtienbhyt, " +
                                     "          CASE WHEN dm.kho = '03' THEN  '3' ELSE '1'  END  as phan , " +
                                     "          CASE WHEN dm.kho = '03' THEN  '3. Vật tư tiêu hao'  ELSE '1. Thuốc, hóa chất, máu, dịch truyền'   END  as tenphan     " +
                                     "      FROM " + tbl_c_pshdxn + " ct " +
                                     "      LEFT JOIN " + tbl_dmdoituong + " dt ON ct.madt = dt.madt " +
                                     "      LEFT JOIN " + tbl_dmthuoc + " dm ON ct.mahh = dm.mahh " +
                                     "      WHERE ct.noitru = 1 " +
                                     " AND ct.xoa = 0 and ct.loaixn IN ('xbb','nkt') " + sSQLPhieuIn +
                                     "         AND ct.mabn = '" + pMaBN + "' " +
                                     "          AND ct.makh = '" + pMaBA + "' " +
                                     "          AND ct.madv = '" + pMaDV + "' " + strDKToaMoHD +
                                     "         AND COALESCE(ct.toacon,0) = " + pToaCon.ToString() +
                                     "         AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pNgay.ToString() +
                                     "         AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString() +
                                     "      GROUP BY ct.mahh, ct.giavat, ct.giaban, ct.giabhyt, ct.handung, ct.madt, ct.mathe, ct.ngayhd, dt.bhyt, ct.bhyt, dm.tenhh, dm.tenhc, dm.dvt, dm.kho, dm.thuock) as hd " +
                                     " ORDER BY hd.kho";
                            break;
                        }
                    // This case produces the same query text as case 0 of this branch, so pBH 0
                    // and 3 return identical rows here.
                    case 3:// NB TU Tra
                        {
                            // Each per-loaixn sum uses a CASE. A row whose thanhtienbhyt is NULL
                            // adds nothing. If all such entries are NULL, the subtraction yields
                            // NULL. COALESCE in the outer select then reads that as 0, so
                            // thanhtienbh falls back to thanhtienx - thanhtient.
                            sSQL = "SELECT hd.mahh, hd.tenhh, hd.dvt, hd.phan , hd.tenphan ,   hd.kho, hd.bhthanhtoan, hd.bhyt, '' as maloai,  hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngaylap, hd.ngayhien,  hd.soluongx - hd.soluongt as soluong,  hd.thanhtienx - hd.thanhtient as thanhtien,  CASE WHEN COALESCE(hd.thanhtienbhyt, 0) > 0 THEN hd.thanhtienbhyt ELSE hd.thanhtienx - hd.thanhtient END AS thanhtienbh,  hd.chenhlech, hd.chenhlech * (hd.soluongx - hd.soluongt) AS thanhtiencl,   cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam, cast(0 as numeric) as dichvu, cast(0 as numeric) as thanhtienmg " +
                                     " FROM " +
                                     "      (SELECT ct.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.kho, dm.thuock, ct.giavat, ct.giaban as dongia, coalesce(ct.giabhyt,0) as giabh, (ct.giaban - case when coalesce(ct.giabhyt,0) > 0 then coalesce(ct.giabhyt,0) else coalesce(ct.giaban,0) end) as chenhlech, " +
                                     "          ct.handung, ct.madt, ct.mathe, dt.bhyt, ct.bhyt as bhthanhtoan, " +
                                     "          cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) as ngaylap, " +
                                     "          cast(to_char(ct.ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, " +
                                     "          Sum(case when loaixn = 'xbb' then ct.soluong else 0 end ) AS soluongx, " +
                                     "          Sum(case when loaixn = 'nkt' then ct.soluong else 0 end ) AS soluongt, " +
                                     "         Sum(case when loaixn = 'xbb' then thanhtien else 0 end) AS thanhtienx, " +
                                     "         Sum(case when loaixn = 'nkt' then thanhtien else 0 end) AS thanhtient, " +
                                     "         Sum(case when loaixn = 'xbb' then thanhtienbhyt else 0 end) - Sum(case when loaixn = 'nkt' then thanhtienbhyt else 0 end) as thanhtienbhyt, " +
                                     "          CASE WHEN dm.kho = '03' THEN  '3' ELSE '1'  END  as phan , " +
                                     "          CASE WHEN dm.kho = '03' THEN  '3. Vật tư tiêu hao'  ELSE '1. Thuốc, hóa chất, máu, dịch truyền'   END  as tenphan     " +
                                     "      FROM " + tbl_c_pshdxn + " ct " +
                                     "      LEFT JOIN " + tbl_dmdoituong + " dt ON ct.madt = dt.madt " +
                                     "      LEFT JOIN " + tbl_dmthuoc + " dm ON ct.mahh = dm.mahh " +
                                     "      WHERE ct.noitru = 1 " +
                                     " AND ct.xoa = 0 and ct.loaixn IN ('xbb','nkt') " + sSQLPhieuIn +
                                     "         AND ct.mabn = '" + pMaBN + "' " +
                                     "          AND ct.makh = '" + pMaBA + "' " +
                                     "          AND ct.madv = '" + pMaDV + "' " + strDKToaMoHD +
                                     "         AND COALESCE(ct.toacon,0) = " + pToaCon.ToString() +
                                     "         AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pNgay.ToString() +
                                     "         AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString() +
                                     "      GROUP BY ct.mahh, ct.giavat, ct.giaban, ct.giabhyt, ct.handung, ct.madt, ct.mathe, ct.ngayhd, dt.bhyt, ct.bhyt, dm.tenhh, dm.tenhc, dm.dvt, dm.kho, dm.thuock) as hd " +
                                     " WHERE hd.bhthanhtoan = 0 " +
                                     "       OR hd.bhyt NOT IN (1, 2, 3) " +
                                     " ORDER BY hd.kho";
                            break;
                        }
                    // This query differs from the other cases in several ways. The detail subquery
                    // has no catalog join, and giabh is set to giaban. ngaylap comes from the
                    // ct.ngaylap column rather than from ngayhd. chenhlech and thanhtiencl are
                    // zero, and thanhtienbh equals the netted thanhtien. Only rows whose soctvp
                    // equals '' are kept, so a NULL soctvp is excluded as well.
                    case 4: // NB TU Tra, ke huy duoc
                        {
                            // dm holds distinct catalog items that have a dmkho row whose dmkhocp
                            // entry has khoaduoc = 1 and loai = 1. Those WHERE tests drop
                            // unmatched catalog rows even though the joins are written as LEFT. A
                            // hd row with no dm match still appears, with NULL name, unit and kho.
                            // kh.bhyt is one of the distinct columns, so an item listed under two
                            // bhyt values gives two dm rows and its hd rows appear twice.
                            sSQL = "SELECT hd.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.phan , dm.tenphan ,  dm.kho, hd.bhthanhtoan, hd.bhyt, '' as maloai,  hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngaylap, hd.ngayhien,  hd.soluongx - hd.soluongt as soluong,  hd.thanhtienx - hd.thanhtient as thanhtien,  hd.thanhtienx - hd.thanhtient as thanhtienbh,  cast(0 as numeric) as chenhlech , cast(0 as numeric) as thanhtiencl,  cast(0 as numeric) as miengiam,  cast(0 as numeric) as ptmiengiam ,cast(0 as numeric) as dichvu ,   cast(0 as numeric) as thanhtienmg " +
                                     " FROM " +
                                     "      (SELECT mahh, giavat, giaban as dongia, giaban as giabh, " +
                                     "          handung, ct.madt, mathe, dt.bhyt, ct.bhyt as bhthanhtoan, " +
                                     "          cast(to_char(ngaylap, 'yyyyMMdd') as numeric) as ngaylap, " +
                                     "          cast(to_char(ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, " +
                                     "          Sum(case when loaixn = 'xbb' then ct.soluong else 0 end ) AS soluongx, " +
                                     "          Sum(case when loaixn = 'nkt' then ct.soluong else 0 end ) AS soluongt, " +
                                     "         Sum(case when loaixn = 'xbb' then thanhtien else 0 end) AS thanhtienx, " +
                                     "         Sum(case when loaixn = 'nkt' then thanhtien else 0 end) AS thanhtient " +
                                     "      FROM " + tbl_c_pshdxn + " ct " +
                                     "      LEFT JOIN " + tbl_dmdoituong + " dt ON ct.madt = dt.madt" +
                                     "      WHERE noitru = 1 " +
                                     " AND xoa = 0 " +
                                     " and loaixn IN ('xbb','nkt') " + sSQLPhieuIn +
                                     "         AND mabn = '" + pMaBN + "' " +
                                     "          AND makh = '" + pMaBA + "' " +
                                     "          AND madv = '" + pMaDV + "' " + strDKToaMoHD +
                                     "         AND COALESCE(ct.toacon,0) = " + pToaCon.ToString() +
                                     "         AND cast(to_char(ngayhd, 'yyyyMMdd') as numeric) >= " + pNgay.ToString() +
                                     "         AND cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString() +
                                     "         AND ct.soctvp = ''" +
                                     "      GROUP BY mahh, giavat, giaban, handung, ct.madt, mathe,ngayhd, ngaylap, dt.bhyt, ct.bhyt) as hd " +
                                     "  LEFT JOIN" +
                                     "      (select distinct hh.mahh, hh.tenhh, hh.tenhc, hh.dvt, kh.bhyt as bhthanhtoan, hh.kho, hh.khoql, hh.manhom, " +
                                     "          CASE WHEN hh.kho = '03' THEN  '3' ELSE '1'  END  as phan , " +
                                     "          CASE WHEN hh.kho = '03' THEN  '3. Vật tư tiêu hao'  ELSE '1. Thuốc, hóa chất, máu, dịch truyền'   END  as tenphan    " +
                                     "        from " + tbl_dmthuoc + " hh" +
                                     "        left join current.dmkho kh on hh.mahh = kh.mahh" +
                                     "        left join current.dmkhocp dv on dv.khocp = kh.makho" +
                                     "        where dv.khoaduoc = 1 and dv.loai = 1" +
                                     "        order by hh.kho, hh.khoql, hh.manhom" +
                                     "      ) as dm ON hd.mahh = dm.mahh" +
                                     " WHERE hd.bhthanhtoan = 0 " +
                                     "       OR hd.bhyt NOT IN (1, 2, 3) " +
                                     " ORDER BY dm.kho, dm.khoql, dm.manhom";
                            // The ORDER BY inside the dm subquery does not fix the output order.
                            // The final ORDER BY on dm.kho, dm.khoql and dm.manhom decides it, so
                            // unmatched rows with NULL kho are placed together by that sort.
                            break;
                        }
                }
            }
            else
            {
                // Any pTheoKhoa other than 1 comes here. The pBH meanings are the same, but only
                // 'xbb' rows are summed, with no 'nkt' netting, and rows from every madv of the
                // record are included.
                switch (pBH)
                {
                    // For example, two 'xbb' entries of 4 and 6 units with the same price, object,
                    // card and ngayhd form one row with soluong 10. With chenhlech 2000,
                    // thanhtiencl is 20000. thanhtienbh is the summed thanhtienbhyt when that is
                    // above zero, otherwise thanhtien.
                    case 0:
                        {
                            // COALESCE(ct.toacon,0) lets rows with a NULL toacon match pToaCon =
                            // 0. Any other pToaCon needs an exact stored value. The outer WHERE
                            // keeps the non-insured rows, as in case 0 of the first branch.
                            sSQL = "SELECT hd.mahh, hd.tenhh, hd.dvt, hd.phan , hd.tenphan ,   hd.kho, hd.bhthanhtoan, hd.bhyt, '' as maloai,  hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngaylap, hd.ngayhien,  hd.soluong,hd.thanhtien,  CASE WHEN coalesce(hd.thanhtienbhyt,0) > 0 then hd.thanhtienbhyt ELSE hd.thanhtien END as thanhtienbh,  hd.chenhlech, hd.chenhlech * hd.soluong as thanhtiencl,   cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam, cast(0 as numeric) as dichvu, cast(0 as numeric) as thanhtienmg " +
                                   " FROM " +
                                   "      (SELECT ct.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.kho, dm.thuock, ct.giavat, ct.giaban as dongia, " +
                                     "          coalesce(ct.giabhyt,0) as giabh, (ct.giaban - case when coalesce(ct.giabhyt,0) > 0 then coalesce(ct.giabhyt,0) else coalesce(ct.giaban,0) end) as chenhlech, " +
                                     "          ct.handung, ct.madt, ct.mathe, dt.bhyt, ct.bhyt as bhthanhtoan, " +
                                     "          cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) as ngaylap, " +
                                     "          cast(to_char(ct.ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, " +
                                     "          sum(ct.soluong) as soluong , " +
                                     "         sum(thanhtien) as thanhtien, " +
                                     "         sum(thanhtienbhyt) as thanhtienbhyt, " +
                                     "          CASE WHEN dm.kho = '03' THEN  '3' ELSE '1'  END  as phan , " +
                                     "          CASE WHEN dm.kho = '03' THEN  '3. Vật tư tiêu hao'  ELSE '1. Thuốc, hóa chất, máu, dịch truyền'   END  as tenphan     " +
                                     "      FROM " + tbl_c_pshdxn + " ct " +
                                     "      LEFT JOIN " + tbl_dmdoituong + " dt ON ct.madt = dt.madt " +
                                     "      LEFT JOIN " + tbl_dmthuoc + " dm ON ct.mahh = dm.mahh " +
                                     "      WHERE ct.noitru = 1 " +
                                     " AND ct.xoa = 0 and ct.loaixn = 'xbb' " + sSQLPhieuIn +
                                     "         AND ct.mabn = '" + pMaBN + "' " +
                                     "          AND ct.makh = '" + pMaBA + "' " + strDKToaMoHD +
                                     "         AND COALESCE(ct.toacon,0) = " + pToaCon.ToString() +
                                     "         AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pNgay.ToString() +
                                     "         AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString() +
                                     "      GROUP BY ct.mahh, ct.giavat, ct.giaban, ct.giabhyt, ct.handung, ct.madt, ct.mathe, ct.ngayhd, dt.bhyt, ct.bhyt, dm.tenhh, dm.tenhc, dm.dvt, dm.kho, dm.thuock) as hd " +
                                   " WHERE hd.bhthanhtoan = 0 " +
                                   "       OR hd.bhyt NOT IN (1, 2, 3) " +
                                   " ORDER BY hd.kho";
                            break;
                        }
                    // Only insured rows are kept here, using the same two-part test as case 1 of
                    // the first branch.
                    case 1:// Bao hiem
                        {
                            // The day-range test formats ngayhd as yyyyMMdd and casts it to
                            // numeric, so pNgay and pNgayKT compare as plain numbers. If pNgay is
                            // greater than pNgayKT, no rows are returned. strDKToaMoHD is appended
                            // verbatim after the makh test, so when it is not empty it must begin
                            // with its own AND.
                            sSQL = "SELECT hd.mahh, hd.tenhh, hd.dvt, hd.phan , hd.tenphan ,   hd.kho, hd.bhthanhtoan, hd.bhyt, '' as maloai,  hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngaylap, hd.ngayhien,  hd.soluong,hd.thanhtien,  CASE WHEN coalesce(hd.thanhtienbhyt,0) > 0 then hd.thanhtienbhyt ELSE hd.thanhtien END as thanhtienbh,  hd.chenhlech, hd.chenhlech * hd.soluong as thanhtiencl,   cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam, cast(0 as numeric) as dichvu, cast(0 as numeric) as thanhtienmg " +
                                     " FROM " +
                                     "      (SELECT ct.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.kho, dm.thuock, ct.giavat, ct.giaban as dongia, " +
                                     "          coalesce(ct.giabhyt,0) as giabh, (ct.giaban - case when coalesce(ct.giabhyt,0) > 0 then coalesce(ct.giabhyt,0) else coalesce(ct.giaban,0) end) as chenhlech, " +
                                     "          ct.handung, ct.madt, ct.mathe, dt.bhyt, ct.bhyt as bhthanhtoan, " +
                                     "          cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) as ngaylap, " +
                                     "          cast(to_char(ct.ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, " +
                                     "          sum(ct.soluong) as soluong , " +
                                     "         sum(thanhtien) as thanhtien, " +
                                     "         sum(thanhtienbhyt) as thanhtienbhyt, " +
                                     "          CASE WHEN dm.kho = '03' THEN  '3' ELSE '1'  END  as phan , " +
                                     "          CASE WHEN dm.kho = '03' THEN  '3. Vật tư tiêu hao'  ELSE '1. Thuốc, hóa chất, máu, dịch truyền'   END  as tenphan     " +
                                     "      FROM " + tbl_c_pshdxn + " ct " +
                                     "      LEFT JOIN " + tbl_dmdoituong + " dt ON ct.madt = dt.madt " +
                                     "      LEFT JOIN " + tbl_dmthuoc + " dm ON ct.mahh = dm.mahh " +
                                     "      WHERE ct.noitru = 1 " +
                                     " AND ct.xoa = 0 and ct.loaixn = 'xbb' " + sSQLPhieuIn +
                                     "         AND ct.mabn = '" + pMaBN + "' " +
                                     "          AND ct.makh = '" + pMaBA + "' " + strDKToaMoHD +
                                     "         AND COALESCE(ct.toacon,0) = " + pToaCon.ToString() +
                                     "         AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pNgay.ToString() +
                                     "         AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString() +
                                     "      GROUP BY ct.mahh, ct.giavat, ct.giaban, ct.giabhyt, ct.handung, ct.madt, ct.mathe, ct.ngayhd, dt.bhyt, ct.bhyt, dm.tenhh, dm.tenhc, dm.dvt, dm.kho, dm.thuock) as hd " +
                                     " WHERE hd.bhthanhtoan = 1 " +
                                     "       AND hd.bhyt IN (1, 2, 3) " +
                                     " ORDER BY hd.kho";
                            break;
                        }
                    // This case returns every summed 'xbb' row, with no insurance filter.
                    case 2:
                        {
                            // sum(ct.soluong) and sum(thanhtien) skip NULL entries. If every entry
                            // in a group is NULL, soluong comes out NULL, and so does thanhtiencl,
                            // which is chenhlech times soluong.
                            sSQL = "SELECT hd.mahh, hd.tenhh, hd.dvt, hd.phan , hd.tenphan ,   hd.kho, hd.bhthanhtoan, hd.bhyt, '' as maloai,  hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngaylap, hd.ngayhien,  hd.soluong,hd.thanhtien,  CASE WHEN coalesce(hd.thanhtienbhyt,0) > 0 then hd.thanhtienbhyt ELSE hd.thanhtien END as thanhtienbh,  hd.chenhlech, hd.chenhlech * hd.soluong as thanhtiencl,   cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam, cast(0 as numeric) as dichvu, cast(0 as numeric) as thanhtienmg " +
                                     " FROM " +
                                     "      (SELECT ct.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.kho, dm.thuock, ct.giavat, ct.giaban as dongia, " +
                                     "          coalesce(ct.giabhyt,0) as giabh, (ct.giaban - case when coalesce(ct.giabhyt,0) > 0 then coalesce(ct.giabhyt,0) else coalesce(ct.giaban,0) end) as chenhlech, " +
                                     "          ct.handung, ct.madt, ct.mathe, dt.bhyt, ct.bhyt as bhthanhtoan, " +
                                     "          cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) as ngaylap, " +
                                     "          cast(to_char(ct.ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, " +
                                     "          sum(ct.soluong) as soluong , " +
                                     "         sum(thanhtien) as thanhtien, " +
                                     "         sum(thanhtienbhyt) as thanhtienbhyt, " +
                                     "          CASE WHEN dm.kho = '03' THEN  '3' ELSE '1'  END  as phan , " +
                                     "          CASE WHEN dm.kho = '03' THEN  '3. Vật tư tiêu hao'  ELSE '1. Thuốc, hóa chất, máu, dịch truyền'   END  as tenphan     " +
                                     "      FROM " + tbl_c_pshdxn + " ct " +
                                     "      LEFT JOIN " + tbl_dmdoituong + " dt ON ct.madt = dt.madt " +
                                     "      LEFT JOIN " + tbl_dmthuoc + " dm ON ct.mahh = dm.mahh " +
                                     "      WHERE ct.noitru = 1 " +
                                     " AND ct.xoa = 0 and ct.loaixn = 'xbb' " + sSQLPhieuIn +
                                     "         AND ct.mabn = '" + pMaBN + "' " +
                                     "          AND ct.makh = '" + pMaBA + "' " + strDKToaMoHD +
                                     "         AND COALESCE(ct.toacon,0) = " + pToaCon.ToString() +
                                     "         AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pNgay.ToString() +
                                     "         AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString() +
                                     "      GROUP BY ct.mahh, ct.giavat, ct.giaban, ct.giabhyt, ct.handung, ct.madt, ct.mathe, ct.ngayhd, dt.bhyt, ct.bhyt, dm.tenhh, dm.tenhc, dm.dvt, dm.kho, dm.thuock) as hd " +
                                     " ORDER BY hd.kho";
                            break;
                        }
                    // This case has the same text as case 0 of this branch, so pBH 0 and 3 return
                    // the same rows.
                    case 3: // NB TU Tra
                        {
                            // phan and tenphan depend only on dm.kho. The value '03' gives phan
                            // '3' with its label. Any other kho, including a NULL from a missing
                            // catalog row, gives phan '1'. Sorting by hd.kho keeps each phan's
                            // items together.
                            sSQL = "SELECT hd.mahh, hd.tenhh, hd.dvt, hd.phan , hd.tenphan ,   hd.kho, hd.bhthanhtoan, hd.bhyt, '' as maloai,  hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngaylap, hd.ngayhien,  hd.soluong,hd.thanhtien,  CASE WHEN coalesce(hd.thanhtienbhyt,0) > 0 then hd.thanhtienbhyt ELSE hd.thanhtien END as thanhtienbh,  hd.chenhlech, hd.chenhlech * hd.soluong as thanhtiencl,   cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam, cast(0 as numeric) as dichvu, cast(0 as numeric) as thanhtienmg " +
                                     " FROM " +
                                     "      (SELECT ct.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.kho, dm.thuock, ct.giavat, ct.giaban as dongia, coalesce(ct.giabhyt,0) as giabh, (ct.giaban - case when coalesce(ct.giabhyt,0) > 0 then coalesce(ct.giabhyt,0) else coalesce(ct.giaban,0) end) as chenhlech, " +
                                     "          ct.handung, ct.madt, ct.mathe, dt.bhyt, ct.bhyt as bhthanhtoan, " +
                                     "          cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) as ngaylap, " +
                                     "          cast(to_char(ct.ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, " +
                                     "          sum(ct.soluong) as soluong , " +
                                     "         sum(thanhtien) as thanhtien, " +
                                     "         sum(thanhtienbhyt) as thanhtienbhyt, " +
                                     "          CASE WHEN dm.kho = '03' THEN  '3' ELSE '1'  END  as phan , " +
                                     "          CASE WHEN dm.kho = '03' THEN  '3. Vật tư tiêu hao'  ELSE '1. Thuốc, hóa chất, máu, dịch truyền'   END  as tenphan     " +
                                     "      FROM " + tbl_c_pshdxn + " ct " +
                                     "      LEFT JOIN " + tbl_dmdoituong + " dt ON ct.madt = dt.madt " +
                                     "      LEFT JOIN " + tbl_dmthuoc + " dm ON ct.mahh = dm.mahh " +
                                     "      WHERE ct.noitru = 1 " +
                                     " AND ct.xoa = 0 and ct.loaixn = 'xbb' " + sSQLPhieuIn +
                                     "         AND ct.mabn = '" + pMaBN + "' " +
                                     "          AND ct.makh = '" + pMaBA + "' " + strDKToaMoHD +
                                     "         AND COALESCE(ct.toacon,0) = " + pToaCon.ToString() +
                                     "         AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pNgay.ToString() +
                                     "         AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString() +
                                     "      GROUP BY ct.mahh, ct.giavat, ct.giaban, ct.giabhyt, ct.handung, ct.madt, ct.mathe, ct.ngayhd, dt.bhyt, ct.bhyt, dm.tenhh, dm.tenhc, dm.dvt, dm.kho, dm.thuock) as hd " +
                                     " WHERE hd.bhthanhtoan = 0 " +
                                     "       OR hd.bhyt NOT IN (1, 2, 3) " +
                                     " ORDER BY hd.kho";
                            break;
                        }
                    // This case works like case 4 of the first branch but reads 'xbb' rows only.
                    // soluong and thanhtien are plain sums, thanhtienbh equals thanhtien, and
                    // chenhlech and thanhtiencl are zero. The soctvp = '' rule and the
                    // khoaduoc/loai catalog rules are the same.
                    case 4: //  NB TU Tra, ke huy duoc
                        {
                            // The outer WHERE reads hd.bhthanhtoan, which is ct.bhyt from the
                            // detail rows. The dm subquery's bhthanhtoan, taken from dmkho, is
                            // selected there but is used neither by this filter nor in the output
                            // columns.
                            sSQL = "SELECT hd.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.phan , dm.tenphan ,  dm.kho, hd.bhthanhtoan, hd.bhyt, '' as maloai,  hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngaylap, hd.ngayhien,  hd.soluong, hd.thanhtien, hd.thanhtien as thanhtienbh,  cast(0 as numeric) as chenhlech , cast(0 as numeric) as thanhtiencl,  cast(0 as numeric) as miengiam,  cast(0 as numeric) as ptmiengiam ,cast(0 as numeric) as dichvu ,   cast(0 as numeric) as thanhtienmg " +
                                     " FROM " +
                                     "      (SELECT mahh, giavat, giaban as dongia, giaban as giabh, " +
                                     "          handung, ct.madt, mathe, dt.bhyt, ct.bhyt as bhthanhtoan, " +
                                     "          cast(to_char(ngaylap, 'yyyyMMdd') as numeric) as ngaylap, " +
                                     "          cast(to_char(ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, " +
                                     "          sum(soluong) as soluong, sum(thanhtien) as thanhtien " +
                                     "      FROM " + tbl_c_pshdxn + " ct " +
                                     "      LEFT JOIN " + tbl_dmdoituong + " dt ON ct.madt = dt.madt" +
                                     "      WHERE noitru = 1 " +
                                     " AND xoa = 0 " +
                                     " and loaixn='xbb' " + sSQLPhieuIn +
                                     "         AND mabn = '" + pMaBN + "' " +
                                     "          AND makh = '" + pMaBA + "' " + strDKToaMoHD +
                                     "         AND COALESCE(ct.toacon,0) = " + pToaCon.ToString() +
                                     "         AND cast(to_char(ngayhd, 'yyyyMMdd') as numeric) >= " + pNgay.ToString() +
                                     "         AND cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString() +
                                     "         AND ct.soctvp = ''" +
                                     "      GROUP BY mahh, giavat, giaban, handung, ct.madt, mathe,ngayhd, ngaylap, dt.bhyt, ct.bhyt) as hd " +
                                     "  LEFT JOIN" +
                                     "      (select distinct hh.mahh, hh.tenhh, hh.tenhc, hh.dvt, kh.bhyt as bhthanhtoan, hh.kho, hh.khoql, hh.manhom, " +
                                     "          CASE WHEN hh.kho = '03' THEN  '3' ELSE '1'  END  as phan , " +
                                     "          CASE WHEN hh.kho = '03' THEN  '3. Vật tư tiêu hao'  ELSE '1. Thuốc, hóa chất, máu, dịch truyền'   END  as tenphan    " +
                                     "        from " + tbl_dmthuoc + " hh" +
                                     "        left join current.dmkho kh on hh.mahh = kh.mahh" +
                                     "        left join current.dmkhocp dv on dv.khocp = kh.makho" +
                                     "        where dv.khoaduoc = 1 and dv.loai = 1" +
                                     "        order by hh.kho, hh.khoql, hh.manhom" +
                                     "      ) as dm ON hd.mahh = dm.mahh" +
                                     " WHERE hd.bhthanhtoan = 0 " +
                                     "       OR hd.bhyt NOT IN (1, 2, 3) " +
                                     " ORDER BY dm.kho, dm.khoql, dm.manhom";
                            break;
                        }  
                }
            }
            
            // GetTable, inherited from PgFunctions, runs whatever text sSQL holds at this point.
            // Its DataTable is returned unchanged, without any post-processing or column renaming
            // here.
            DataTable tbl = GetTable(sSQL);

            return tbl;
        }

    }
}
