/*
 * Builds PostgreSQL query text that nets issued ('xbb') lines against returned ('nkt', and in one
 * method some 'ttt') lines per item, for rows with noitru = 1 and no xoa flag. It joins those
 * totals to catalog and dmdoituong data and returns the rows as DataTables through GetTable. Every
 * query method first passes the class-level strThang to oCheckLogIn.CheckKetChuyen to choose
 * between two invoice tables named in oTableName, so results depend on that state at call time.
 * Text arguments go through EscapeSqlText and are pasted between quotes, and integers go in
 * through ToString. GetChungTuChiTiet_Mau02 also hands its rows to PhanMuc to fill its blank
 * category columns.
 */
using System;
using System.Data;
using Npgsql;
using LibraryApp;

namespace DataAccess.Adapter
{
    public partial class TKChiPhiDieuTriAdapter : PgFunctions
    {
        /// <summary>
        /// Returns summed lines for the given pMaBN, pMaBA and pMaDV, matched against mabn, makh
        /// and madv and further narrowed by the class-level strDKToaMoHD text. Rows are grouped per
        /// item, price, expiry, madt, card, bhyt group and invoice day, then filtered by pBH.
        /// pToaCon is compared with coalesce(toacon,0), so rows with a null toacon only match when
        /// pToaCon is 0.
        /// </summary>
        public DataTable GetChungTuChiTiet(string pMaBN, string pMaBA, string pMaDV, int pBH, int pToaCon, string pMaCon)
        {
            string strDKToaCon = ""; string strSQL = "";
            // Only pToaCon = 1 adds the macon condition, and any other value ignores pMaCon. A
            // null macon compares as '', so an empty pMaCon matches rows that have no macon.
            if (pToaCon == 1) strDKToaCon = " AND coalesce(macon,'') = '" + EscapeSqlText(pMaCon) + "'";            

            string strDMHoaDonNoiTru, strThuoc, strDMDoiTuong; 

            // When CheckKetChuyen returns false the query reads tbl_c_pshdxn, and when it returns
            // true it reads tbl_s_pshdxn. Every query method here makes the same choice, so both
            // tables must expose the columns the SQL names.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            { strDMHoaDonNoiTru = oTableName.tbl_c_pshdxn; }
            else
            { strDMHoaDonNoiTru = oTableName.tbl_s_pshdxn; }
            // strThuoc feeds the dm subquery, which sorts each item by its kho code. '01', '02',
            // '04', '05' and '06' get phan '1' and other codes get '3'. Within that, '01', '04'
            // and '06' give muc '6', '02' and '05' give muc '4', and anything else gives '7', each
            // with its heading text. Only items with a dmkho row whose dmkhocp entry has khoaduoc
            // = 1 and loai = 1 reach dm, so hd rows without such an item keep null dm columns.
            strThuoc = oTableName.tbl_dmthuoc;strDMDoiTuong = oTableName.tbl_dmdoituong;

            // The hd subquery splits each group by loaixn: 'xbb' rows add to the issued columns,
            // 'nkt' rows add to the returned columns, and the net is issued minus returned. For
            // example, 10 issued and 3 returned give slxuat 10, sltra 3 and soluong 7, and the
            // money columns follow the same rule. Days become yyyyMMdd numbers in ngayhd and
            // ngaylap and a dd/MM/yyyy string in ngayhien. chenhlech is dongia minus giabh with
            // nulls read as 0. The columns from miengiam to nguoibenh are fixed zeros so the table
            // always carries them.
            string strSQLTong = "SELECT hd.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.phan , dm.tenphan ,  dm.muc, dm.tenmuc , dm.kho, dm.bhthanhtoan, hd.bhyt,  '' as maloai, " +
                    " hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngayhd, hd.ngaylap, hd.ngayhd as ngayhd1, hd.ngayhien, " +
                    " hd.slxuat, hd.sltra, hd.soluong, hd.tienxuat, hd.tientra, hd.thanhtien, coalesce(hd.tienxuatbh,0) as tienxuatbh, coalesce(hd.tientrabh, 0) as tientrabh, coalesce(hd.thanhtienbhyt,0) as thanhtienbh, " +
                    " (coalesce(hd.dongia,0)- coalesce(hd.giabh,0)) as chenhlech , (coalesce(hd.dongia,0)- coalesce(hd.giabh,0)) * hd.soluong as thanhtiencl, " +
                    " 0 as pttraituyen , " +
                    " cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam ,cast(0 as numeric) as dichvu , " +
                    "  cast(0 as numeric) as thanhtienmg, " +
                    " cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh " +
                    " FROM " +
                    "       (SELECT mahh,giavat, giaban as dongia, coalesce(giabhyt,0) as giabh, " +
                    "           handung, ct.madt, mathe, dt.bhyt, " +
                    "           cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                    "           cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngaylap, " +
                    "           cast(to_char(ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, " +
                    "           sum(case when loaixn='nkt' then soluong else 0.0 end) as sltra," +
                    "          sum(case when loaixn='xbb' then soluong else 0.0 end) as slxuat," +
                    "          (sum(case when loaixn='xbb' then soluong else 0.0 end) - sum(case when loaixn='nkt' then soluong else 0.0 end)) as soluong," +
                    "          sum(case when loaixn='nkt' then thanhtien else 0 end) as tientra," +
                    "          sum(case when loaixn='xbb' then thanhtien else 0 end) as tienxuat," +
                    "          (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' then thanhtien else 0 end)) as thanhtien, " +
                    "           sum(case when loaixn='nkt' then thanhtienbhyt else 0 end) as tientrabh," +
                    "          sum(case when loaixn='xbb' then thanhtienbhyt else 0 end) as tienxuatbh," +
                    "          (sum(case when loaixn='xbb' then thanhtienbhyt else 0 end) - sum(case when loaixn='nkt' then thanhtienbhyt else 0 end)) as thanhtienbhyt " +
                    "       FROM " + strDMHoaDonNoiTru + " ct " +
                    "       LEFT JOIN " + strDMDoiTuong + " dt ON ct.madt = dt.madt " +
                    "       WHERE noitru = 1  AND current.isnull(ct.xoa,0) = 0 " +
                    "           AND mabn = '" + EscapeSqlText(pMaBN) + "'" +
                    "           AND makh = '" + EscapeSqlText(pMaBA) + "'" +
                    "           AND madv = '" + EscapeSqlText(pMaDV) + "' " + strDKToaMoHD +
                    "          AND coalesce(toacon,0) = " + pToaCon.ToString() + strDKToaCon +
                    "      GROUP BY mahh, giavat, giaban, giabhyt, handung, ct.madt, mathe,ngayhd, dt.bhyt) as hd " +
                    "  LEFT JOIN " +
                    "       (select distinct hh.mahh, hh.tenhh, hh.tenhc, hh.dvt, kh.bhyt as bhthanhtoan, hh.kho, hh.khoql, hh.manhom, " +
                    "           CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN  '1' ELSE '3'  END  as phan , " +
                    "           CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN  'I. THUỐC, HÓA CHẤT, MÁU, DỊCH TRUYỀN :'  ELSE 'III. VẬT TƯ TIÊU HAO :'  END  as tenphan , " +
                    "           CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN  '6' WHEN hh.kho = '02' or hh.kho = '05' THEN '4'       ELSE '7'  END  as muc , " +
                    "           CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN  '6. Thuốc:' WHEN hh.kho = '02' or hh.kho = '05' THEN '4. Dịch truyền, máu, đạm:'       ELSE '7. Vật tư tiêu hao:'  END  as tenmuc " +
                    "        from " + strThuoc + " hh " +
                    "        left join current.dmkho kh on hh.mahh = kh.mahh " +
                    "        left join current.dmkhocp dv on dv.khocp = kh.makho " +
                    "        where dv.khoaduoc = 1 and dv.loai = 1 " +
                    "       order by hh.kho, hh.khoql, hh.manhom " +
                    "       ) as dm ON hd.mahh = dm.mahh ";

            // pBH picks the insurance filter. 0 keeps rows whose catalog bhthanhtoan is 0 or whose
            // dmdoituong bhyt is outside 1–3. 1 keeps rows with bhthanhtoan 1 and bhyt 1, 2 or 3.
            // 2 keeps every row. Each case orders the result by kho, khoql and manhom from the
            // catalog.
            switch (pBH)
            {
                case 0:
                    strSQL = strSQLTong + ""
                            + " WHERE dm.bhthanhtoan = 0 " + "        OR hd.bhyt NOT IN (1, 2, 3)  " + " ORDER BY dm.kho, dm.khoql, dm.manhom ";
                    break;
                case 1:
                    strSQL = strSQLTong + ""
                            + " WHERE dm.bhthanhtoan = 1 " + "       AND hd.bhyt IN (1, 2, 3) " + " ORDER BY dm.kho, dm.khoql, dm.manhom ";
                    break;
                case 2:
                    strSQL = strSQLTong + ""
                            + " ORDER BY dm.kho, dm.khoql, dm.manhom";
                    break;
            }
            
            // GetTable runs the finished text, and the rows come back in the order set by the
            // chosen case.
            DataTable dt = GetTable(strSQL); return dt;
        }

        /// <summary>
        /// Works like the first overload but has no pBH filter and joins the catalog by mahh inside
        /// the grouping, so catalog columns come out per group. Its 'ttt' rows whose kyhieu is not
        /// 'TMO' count as returns alongside 'nkt', and a null kyhieu also counts. The display name
        /// in tenhh follows the maubhyt.tenhh setting. phan, tenphan, muc and tenmuc come back
        /// blank from SQL and are left to PhanMuc with pLoaiThuocK.
        /// </summary>
        public DataTable GetChungTuChiTiet_Mau02(string pMaBN, string pMaBA, string pMaDV, int pToaCon, string pMaCon, int pLoaiThuocK)
        {
            string strDKToaCon = ""; string strSQL = "";
            // As in the first overload, only pToaCon = 1 filters on macon, and a null macon
            // matches an empty pMaCon.
            if (pToaCon == 1) strDKToaCon = " AND coalesce(macon,'') = '" + EscapeSqlText(pMaCon) + "'";

            string strDMHoaDonNoiTru, strThuoc, strDMDoiTuong;

            if (!oCheckLogIn.CheckKetChuyen(strThang))
            { strDMHoaDonNoiTru = oTableName.tbl_c_pshdxn; }
            else
            { strDMHoaDonNoiTru = oTableName.tbl_s_pshdxn; }
            strThuoc = oTableName.tbl_dmthuoc; strDMDoiTuong = oTableName.tbl_dmdoituong;

            // The "0" prefix turns a blank or null setting into "0", which reads as 0, and "3"
            // into "03", which reads as 3. A non-numeric setting makes Convert.ToInt16 throw
            // FormatException, and one outside the short range throws OverflowException.
            int iKieuThuoc = System.Convert.ToInt16("0" + ClsThamSo.GetThamSo("maubhyt.tenhh"));
            // strSelectName is the outer name expression. strSelectName1 and strSelectName2 add
            // dm.dachat to the inner select list and to GROUP BY so the outer CASE can read
            // hd.dachat. Every branch sets all three strings.
            string strSelectName = "", strSelectName1 = "", strSelectName2 = "";
            // In every case a dachat of 1 shows tenhh alone. Otherwise, with tenhc A, tenhh B and
            // hamluong C, case 2 gives "A (B)", 3 gives "B C", 4 gives "A C (B)", 5 gives "A (B
            // C)", 6 gives "B (A) ", 7 gives "B C (A) ", 8 gives "B (A C) " and 9 gives "A (B) C".
            // PostgreSQL's || yields null if any part is null, so a missing tenhc or hamluong
            // empties the name in those layouts.
            switch(iKieuThuoc)
            {
                // Cases 0 and 1 show tenhh whether or not dachat is set, so a blank setting gives
                // plain names.
                case 0:
                case 1:
                    strSelectName = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN hd.tenhh ELSE hd.tenhh END  ";
                    strSelectName1 = " dm.dachat, ";
                    strSelectName2 = " , dm.dachat ";
                    break;
                case 2:
                    strSelectName = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN hd.tenhh ELSE hd.tenhc || ' (' || hd.tenhh || ')' END  ";
                    strSelectName1 = " dm.dachat, ";
                    strSelectName2 = " , dm.dachat ";
                    break;
                case 3:
                    strSelectName = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN hd.tenhh ELSE hd.tenhh || ' ' || hd.hamluong END  ";
                    strSelectName1 = " dm.dachat, ";
                    strSelectName2 = " , dm.dachat ";
                    break;
                case 4:
                    strSelectName = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN hd.tenhh ELSE hd.tenhc || ' ' || hd.hamluong || ' (' || hd.tenhh || ')' END  ";
                    strSelectName1 = " dm.dachat, ";
                    strSelectName2 = " , dm.dachat ";
                    break;
                case 5:
                    strSelectName = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN hd.tenhh ELSE hd.tenhc || ' (' || hd.tenhh || ' ' || hd.hamluong || ')' END  ";
                    strSelectName1 = " dm.dachat, ";
                    strSelectName2 = " , dm.dachat ";
                    break;
                case 6:
                    strSelectName = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN hd.tenhh ELSE hd.tenhh || ' (' || hd.tenhc || ') ' END  ";
                    strSelectName1 = " dm.dachat, ";
                    strSelectName2 = " , dm.dachat ";
                    break;
                case 7:
                    strSelectName = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN hd.tenhh ELSE hd.tenhh || ' ' || hd.hamluong || ' (' || hd.tenhc || ') ' END  ";
                    strSelectName1 = " dm.dachat, ";
                    strSelectName2 = " , dm.dachat ";
                    break;
                case 8:
                    strSelectName = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN hd.tenhh ELSE hd.tenhh || ' (' || hd.tenhc || ' ' || hd.hamluong || ') ' END  ";
                    strSelectName1 = " dm.dachat, ";
                    strSelectName2 = " , dm.dachat ";
                    break;
                case 9:
                    strSelectName = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN hd.tenhh ELSE hd.tenhc || ' (' || hd.tenhh || ') ' || hd.hamluong END  ";
                    strSelectName1 = " dm.dachat, ";
                    strSelectName2 = " , dm.dachat ";
                    break;
                // Any number not listed, including negatives, uses the "A (B) " layout with a
                // trailing space.
                default:
                    strSelectName = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN hd.tenhh ELSE hd.tenhc || ' (' || hd.tenhh || ') ' END  ";
                    strSelectName1 = " dm.dachat, ";
                    strSelectName2 = " , dm.dachat ";
                    break;
            }
            // Every date column in the output is the dd/MM/yyyy string, so sorting by them is
            // textual. mathe1 holds the first two characters of mathe. thanhtiencl is chenhlech
            // times net soluong: giaban 120, giabhyt 100 and soluong 3 give 20 and 60. bhthanhtoan
            // here is ct.bhyt from the invoice line, while bhyt comes from dmdoituong. Because
            // catalog columns are in GROUP BY, the grouping per item matches the first overload's.
            strSQL = " SELECT hd.mahh, " + strSelectName + " as tenhh , hd.tenhc, hd.dvt, hd.stent, hd.tyle_tt, hd.thuock, '' as phan , '' as tenphan , '' as muc, '' as tenmuc ,  hd.kho, hd.bhthanhtoan, hd.bhyt, '' as maloai,  hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe,  hd.ngayhien as ngayhd, hd.ngayhien as ngaylap, hd.ngayhien as ngayhd1, hd.ngayhien, hd.slxuat, hd.sltra, hd.soluong, hd.tienxuat, hd.tientra, hd.thanhtien,  coalesce(hd.tienxuatbh,0) as tienxuatbh, coalesce(hd.tientrabh, 0) as tientrabh, coalesce(hd.thanhtienbhyt,0) as thanhtienbh,  hd.chenhlech, hd.chenhlech * hd.soluong as thanhtiencl, cast(0 as numeric) as pttraituyen,  cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam, cast(0 as numeric) as dichvu, cast(0 as numeric) as thanhtienmg,  cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh, cast(0 as numeric) as tutra, 0 as ktcao, substr(hd.mathe,1,2) as mathe1, 0 as tienthu_ktc, 0 as ptthu, t_trantt  " + " FROM " + "       (SELECT ct.mahh, dm.tenhh, dm.tenhc, dm.hamluong, dm.dvt, " + strSelectName1 + " coalesce(dm.stent,0) as stent, coalesce(dm.tyle_tt,0) as tyle_tt, coalesce(dm.t_trantt,0) as t_trantt, dm.kho, dm.thuock, ct.giavat, ct.giaban as dongia, coalesce(ct.giabhyt,0) as giabh, (ct.giaban - coalesce(ct.giabhyt,0)) as chenhlech, " + "           ct.handung, ct.madt, ct.mathe, dt.bhyt, ct.bhyt as bhthanhtoan, " + "           cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " + "           cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) as ngaylap, " + "           cast(to_char(ct.ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, " + "           sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') then soluong else 0 end) as sltra," + "          sum(case when ct.loaixn='xbb' then soluong else 0 end) as slxuat," + "          (sum(case when ct.loaixn='xbb' then soluong else 0 end) - sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') then soluong else 0 end)) as soluong," + "          sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') then thanhtien else 0 end) as tientra," + "          sum(case when ct.loaixn='xbb' then thanhtien else 0 end) as tienxuat," + "          (sum(case when ct.loaixn='xbb' then thanhtien else 0 end) - sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') then thanhtien else 0 end)) as thanhtien, " + "           sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') then thanhtienbhyt else 0 end) as tientrabh," + "          sum(case when ct.loaixn='xbb' then thanhtienbhyt else 0 end) as tienxuatbh," + "          (sum(case when ct.loaixn='xbb' then thanhtienbhyt else 0 end) - sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') then thanhtienbhyt else 0 end)) as thanhtienbhyt " + "       FROM " + strDMHoaDonNoiTru + " ct " + "       LEFT JOIN " + strDMDoiTuong + " dt ON ct.madt = dt.madt" + "       LEFT JOIN " + strThuoc + " dm ON ct.mahh = dm.mahh" + "       WHERE ct.noitru = 1  AND coalesce(ct.xoa,0) = 0 " + "           AND ct.mabn = '" + EscapeSqlText(pMaBN) + "'" + "           AND ct.makh = '" + EscapeSqlText(pMaBA) + "'" + "           AND ct.madv = '" + EscapeSqlText(pMaDV) + "' " + strDKToaMoHD + "" + "          AND coalesce(toacon,0) = " + pToaCon.ToString() + strDKToaCon + "" + "      GROUP BY ct.mahh, ct.giavat, ct.giaban, ct.giabhyt, ct.handung, ct.madt, ct.mathe, ct.ngayhd, dt.bhyt, ct.bhyt, dm.tenhh, dm.tenhc, dm.hamluong, dm.dvt, dm.stent, dm.tyle_tt, dm.t_trantt, dm.kho, dm.thuock " + strSelectName2 + ") as hd" + "";

            // Rows are ordered by kho only, so the order of lines inside one kho is left to the
            // database.
            strSQL += " ORDER BY hd.kho";
            DataTable dt = GetTable(strSQL);

            // An empty result skips PhanMuc and is returned with its category columns still blank.
            if (dt.Rows.Count > 0)
            {
                PhanMuc(dt, pLoaiThuocK);
            }
            return dt;
        }

        /// <summary>
        /// Sums lines for pMaBA and pMaDV alone, with no mabn, toacon or strDKToaMoHD conditions.
        /// giabh is giaban itself and thanhtienbh copies thanhtien, so chenhlech and thanhtiencl
        /// are zero. Here phan and muc are numbers rather than text, and bhcls is always 9.
        /// </summary>
        public DataTable GetChungTuChiTiet(string pMaBA, string pMaDV)
        {
            string strSQL, strDMHoaDonNoiTru;

            if (!oCheckLogIn.CheckKetChuyen(strThang))
            { strDMHoaDonNoiTru = oTableName.tbl_c_pshdxn; }
            else
            { strDMHoaDonNoiTru = oTableName.tbl_s_pshdxn; }
            string strDMThuoc = oTableName.tbl_dmthuoc; string strDMDoiTuong = oTableName.tbl_dmdoituong;

            // ngaylap is grouped separately from ngayhd, so one item with the same invoice day but
            // two ngaylap days gives two rows. The joins trim both sides, so codes padded with
            // spaces still match their catalog and dmdoituong rows.
            strSQL = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, " +
                    " CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN  " +
                    " 1 ELSE 3  END  as phan , " +
                    " CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN  " +
                    " 'I. THUỐC, HÓA CHẤT, MÁU, DỊCH TRUYỀN :'  ELSE 'III. VẬT TƯ TIÊU HAO :'  END  as tenphan , " +
                    " CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN  6 " +
                    "       WHEN hh.kho = '02' or hh.kho = '05' THEN 4 " +
                    "       ELSE 7  END  as muc , " +
                    " CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN  '6. Thuốc:' " +
                    "       WHEN hh.kho = '02' or hh.kho = '05' THEN '4. Dịch truyền, máu, đạm:' " +
                    "       ELSE '7. Vật tư tiêu hao:'  END  as tenmuc , " +
                    " hh.kho, cast(9 as numeric) as bhcls, dt.bhyt as bhyt, '' as maloai, " +
                    " hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngayhd, hd.ngaylap, " +
                    " hd.slxuat, hd.sltra, hd.soluong, hd.tienxuat, hd.tientra, hd.thanhtien, hd.thanhtien as thanhtienbh, " +
                    " cast(0 as numeric) as chenhlech , cast(0 as numeric) as thanhtiencl, " +
                    " cast(0 as numeric) as miengiam,  cast(0 as numeric) as ptmiengiam ,cast(0 as numeric) as dichvu , " +
                    "  cast(0 as numeric) as thanhtienmg " +
                    " FROM " +
                    "       (SELECT mahh,giavat, giaban as dongia, giaban as giabh, " +
                    "           handung, madt, mathe, " +
                    "           cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                    "           cast(to_char(ngaylap, 'yyyyMMdd') as numeric) as ngaylap, " +
                    "           sum(case when loaixn='nkt' then soluong else 0.0 end) as sltra," +
                    "          sum(case when loaixn='xbb' then soluong else 0.0 end) as slxuat," +
                    "          (sum(case when loaixn='xbb' then soluong else 0.0 end) - sum(case when loaixn='nkt' then soluong else 0.0 end)) as soluong," +
                    "          sum(case when loaixn='nkt' then thanhtien else 0 end) as tientra," +
                    "          sum(case when loaixn='xbb' then thanhtien else 0 end) as tienxuat," +
                    "          (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' then thanhtien else 0 end)) as thanhtien" +
                    "       FROM " + strDMHoaDonNoiTru + "" +
                    "      WHERE noitru = 1  AND current.isnull(xoa,0) = 0" +
                    "           AND makh = '" + EscapeSqlText(pMaBA) + "'" +
                    "          AND madv = '" + EscapeSqlText(pMaDV) + "'" +
                    "      GROUP BY mahh, giavat, giaban, handung, madt, mathe,ngayhd, ngaylap) as hd" +
                    "  LEFT JOIN " + strDMThuoc + " hh ON trim(hd.mahh)= trim(hh.mahh)" +
                    "  LEFT JOIN " + strDMDoiTuong + " dt ON trim(hd.madt)= trim(dt.madt) ";

            // The query has no ORDER BY, so rows come back in whatever order the database
            // produces.
            DataTable dt = GetTable(strSQL);
            return dt;
        }

        /// <summary>
        /// Same as the two-argument overload, plus an inclusive range on the invoice day. pTuNgay
        /// and pDenNgay must be yyyyMMdd integers, because they are compared numerically with the
        /// converted ngayhd. Eight-digit values of that form order like days, so a range with
        /// pTuNgay above pDenNgay returns no rows.
        /// </summary>
        public DataTable GetChungTuChiTiet(string pMaBA, string pMaDV, int pTuNgay, int pDenNgay)
        {
            string strSQL, strDMHoaDonNoiTru;

            if (!oCheckLogIn.CheckKetChuyen(strThang))
            { strDMHoaDonNoiTru = oTableName.tbl_c_pshdxn; }
            else
            { strDMHoaDonNoiTru = oTableName.tbl_s_pshdxn; }
            string strDMThuoc = oTableName.tbl_dmthuoc; string strDMDoiTuong = oTableName.tbl_dmdoituong;

            strSQL = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, " +
                    " CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN  " +
                    " 1 ELSE 3  END  as phan , " +
                    " CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN  " +
                    " 'I. THUỐC, HÓA CHẤT, MÁU, DỊCH TRUYỀN :'  ELSE 'III. VẬT TƯ TIÊU HAO :'  END  as tenphan , " +
                    " CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN  6 " +
                    "       WHEN hh.kho = '02' or hh.kho = '05' THEN 4 " +
                    "       ELSE 7  END  as muc , " +
                    " CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN  '6. Thuốc:' " +
                    "       WHEN hh.kho = '02' or hh.kho = '05' THEN '4. Dịch truyền, máu, đạm:' " +
                    "       ELSE '7. Vật tư tiêu hao:'  END  as tenmuc , " +
                    " hh.kho, cast(9 as numeric) as bhcls, dt.bhyt as bhyt, '' as maloai, " +
                    " hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngayhd, hd.ngaylap, " +
                    " hd.slxuat, hd.sltra, hd.soluong, hd.tienxuat, hd.tientra, hd.thanhtien, hd.thanhtien as thanhtienbh, " +
                    " cast(0 as numeric) as chenhlech , cast(0 as numeric) as thanhtiencl, " +
                    " cast(0 as numeric) as miengiam,  cast(0 as numeric) as ptmiengiam ,cast(0 as numeric) as dichvu , " +
                    "  cast(0 as numeric) as thanhtienmg " +
                    " FROM " +
                    "       (SELECT mahh,giavat, giaban as dongia, giaban as giabh, " +
                    "           handung, madt, mathe, " +
                    "           cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                    "           cast(to_char(ngaylap, 'yyyyMMdd') as numeric) as ngaylap, " +
                    "           sum(case when loaixn='nkt' then soluong else 0.0 end) as sltra," +
                    "          sum(case when loaixn='xbb' then soluong else 0.0 end) as slxuat," +
                    "          (sum(case when loaixn='xbb' then soluong else 0.0 end) - sum(case when loaixn='nkt' then soluong else 0.0 end)) as soluong," +
                    "          sum(case when loaixn='nkt' then thanhtien else 0 end) as tientra," +
                    "          sum(case when loaixn='xbb' then thanhtien else 0 end) as tienxuat," +
                    "          (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' then thanhtien else 0 end)) as thanhtien" +
                    "       FROM " + strDMHoaDonNoiTru + " " +
                    "      WHERE noitru = 1  AND current.isnull(xoa,0) = 0" +
                    "           AND makh = '" + EscapeSqlText(pMaBA) + "'" +
                    "          AND madv = '" + EscapeSqlText(pMaDV) + "'" +
                    "          AND cast(to_char(ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + "" +
                    "          AND cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() + "" +
                    "      GROUP BY mahh, giavat, giaban, handung, madt, mathe,ngayhd, ngaylap) as hd" +
                    "  LEFT JOIN " + strDMThuoc + " hh ON trim(hd.mahh)= trim(hh.mahh)" +
                    "  LEFT JOIN " + strDMDoiTuong + " dt ON trim(hd.madt)= trim(dt.madt) ";

            // As above, GetTable returns the rows unordered.
            DataTable dt = GetTable(strSQL);
            return dt;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside the quoted SQL literal it is pasted
        /// into, for example a'b becomes a''b. A null argument becomes '', so it matches columns
        /// whose value is an empty string.
        /// </summary>
        private static string EscapeSqlText(string pValue)
        {
            return (pValue ?? "").Replace("'", "''");
        }
    }
}
