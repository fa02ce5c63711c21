/*
 * Builds PostgreSQL-style SQL text for the inpatient drug and medical-supply costs of one patient,
 * runs it through GetTable, and returns DataTables. The form-02 detail method picks its source
 * table from the period check on strThang. It nets issue and return movements per item, price and
 * date, then passes the rows to PhanMuc, which fills the empty section columns from kho,
 * bhthanhtoan and thuock. The three GetChiPhiThuocVTTH methods share an iNgay date threshold and
 * the strDKToaMoHD condition: one returns document lines, the other two return document headers.
 * Every string argument passes through SqlText before it is spliced into a quoted literal.
 */
using System;
using System.Data;
using LibraryApp;

namespace DataAccess.Adapter
{
    public partial class TKChiPhiDieuTriAdapter : PgFunctions
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a single-quoted SQL literal, so
        /// "a'b" becomes "a''b". A null argument becomes an empty string, so a null pMaCon filters
        /// for coalesce(macon, '') equal to '' and matches null or empty macon.
        /// </summary>
        private static String SqlText(String pValue)
        {
            return pValue == null ? "" : pValue.Replace("'", "''");
        }

        /// <summary>
        /// Returns the patient's (pMaBN) lines for record pMaBA that are inpatient, not deleted,
        /// have kyhieu 'TMO' and have toacon equal to pToaCon, sorted by kho. bhthanhtoan keeps the
        /// line's bhyt when catalog thuocsd is 0 or null, when thuocsd 1 meets object bhyt 2, or
        /// when thuocsd 2 meets object bhyt 1. Any other pairing gives 0. PhanMuc then fills the
        /// section columns, and its rule for thuock 1 depends on whether pLoaiThuocK is zero.
        /// </summary>
        public DataTable GetChungTuChiTiet_Mau02TMO(String pMaBN, String pMaBA, int pToaCon, String pMaCon, int pLoaiThuocK)
        {
            String strMaCon = "";
            String mySQL;
            // The macon filter is added only when pToaCon is 1; for any other value, rows with
            // every macon pass and the toacon test alone decides.
            if (pToaCon == 1)
                strMaCon = " AND coalesce(macon, '') = '" + SqlText(pMaCon) + "'";
            // CheckKetChuyen on the current period strThang chooses the source table: tbl_c_pshdxn
            // when it returns false, tbl_s_pshdxn when it returns true.
            String tbl_xbb; if (!oCheckLogIn.CheckKetChuyen(strThang)) tbl_xbb = oTableName.tbl_c_pshdxn;
            else tbl_xbb = oTableName.tbl_s_pshdxn;
            String tbl_mathhluan = oTableName.tbl_dmthuoc;
            String tbl_dmdt = oTableName.tbl_dmdoituong;
            // The "0" prefix makes an empty or null setting parse as 0 and leaves a digit's value
            // unchanged ("0" + "4" gives "04", which is 4). Non-numeric text makes Convert.ToInt16
            // throw a FormatException, and any value outside 0 to 9 falls to the default case.
            int bhyt_Tenthuoc = System.Convert.ToInt16("0" + ClsThamSo.GetThamSo("maubhyt.tenhh"));
            string subtenhh = "";
            string subdachat = "";
            string subdachatGroup = "";
            // Each case builds only the display-name expression. Rows whose dachat is 1 show tenhh
            // alone; other rows combine tenhc, hamluong and tenhh in the order named by the case
            // comment. In every case dm.dachat is added to the inner select and its GROUP BY so
            // that the outer CASE can read hd.dachat.
            switch (bhyt_Tenthuoc)
            {
                case 0: //tenhh
                    subtenhh = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN hd.tenhh ELSE hd.tenhh END  ";
                    subdachat = " dm.dachat, ";
                    subdachatGroup = " , dm.dachat ";
                    break;
                case 1: //tenhh
                    subtenhh = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN hd.tenhh ELSE hd.tenhh END  ";
                    subdachat = " dm.dachat, ";
                    subdachatGroup = " , dm.dachat ";
                    break;
                case 2: //tenhc (tenhh)
                    subtenhh = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN hd.tenhh ELSE hd.tenhc || ' (' || hd.tenhh || ')' END  ";
                    subdachat = " dm.dachat, ";
                    subdachatGroup = " , dm.dachat ";
                    break;
                case 3: //tenhh SoLuong
                    subtenhh = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN hd.tenhh ELSE hd.tenhh || ' ' || hd.hamluong END  ";
                    subdachat = " dm.dachat, ";
                    subdachatGroup = " , dm.dachat ";
                    break;
                case 4: //tenhc SoLuong (tenhh)
                    // Example: with tenhc "A", hamluong "500mg", tenhh "B" and dachat not 1, this
                    // case yields "A 500mg (B)".
                    subtenhh = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN hd.tenhh ELSE hd.tenhc || ' ' || hd.hamluong || ' (' || hd.tenhh || ')'  END ";
                    subdachat = " dm.dachat, ";
                    subdachatGroup = " , dm.dachat ";
                    break;
                case 5: //tenhc (tenhh SoLuong)
                    subtenhh = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN hd.tenhh ELSE hd.tenhc || ' (' || hd.tenhh || ' ' || hd.hamluong || ')' END ";
                    subdachat = " dm.dachat, ";
                    subdachatGroup = " , dm.dachat ";
                    break;
                case 6: //tenhh (tenhc)
                    subtenhh = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN hd.tenhh ELSE hd.tenhh || ' (' || hd.tenhc || ') ' END  ";
                    subdachat = " dm.dachat, ";
                    subdachatGroup = " , dm.dachat ";
                    break;
                case 7: //tenhh SoLuong (tenhc)
                    subtenhh = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN hd.tenhh ELSE hd.tenhh || ' ' || hd.hamluong || ' (' || hd.tenhc || ') ' END  ";
                    subdachat = " dm.dachat, ";
                    subdachatGroup = " , dm.dachat ";
                    break;
                case 8: //tenhh (tenhc SoLuong)
                    subtenhh = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN hd.tenhh ELSE hd.tenhh || ' (' || hd.tenhc || ' ' || hd.hamluong || ') ' END  ";
                    subdachat = " dm.dachat, ";
                    subdachatGroup = " , dm.dachat ";
                    break;
                case 9: //tenhc (tenhh) SoLuong
                    subtenhh = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN hd.tenhh ELSE hd.tenhc || ' (' || hd.tenhh || ') ' || hd.hamluong END  ";
                    subdachat = " dm.dachat, ";
                    subdachatGroup = " , dm.dachat ";
                    break;
                default:
                    subtenhh = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN hd.tenhh ELSE hd.tenhc || ' (' || hd.tenhh || ') ' END  ";
                    subdachat = " dm.dachat, ";
                    subdachatGroup = " , dm.dachat ";
                    break;
            }
            // Within each inner group, 'xbb' lines count as issued, while 'nkt', 'tto' and 'ttt'
            // lines with kyhieu 'TMO' count as returned. Returns are subtracted from issues, so 10
            // issued and 3 returned give slxuat 10, sltra 3 and soluong 7. thanhtien and
            // thanhtienbhyt are netted the same way. chenhlech is the sale price minus giabhyt
            // (null counts as 0), and thanhtiencl multiplies it by the net quantity. The
            // empty-string and zero columns are placeholders that later code writes into.
            mySQL = @" SELECT hd.mahh, " + subtenhh + @" as tenhh , hd.tenhc, hd.dvt, hd.stent, hd.tyle_tt, hd.thuock, '' as phan , '' as tenphan , '' as muc, '' as tenmuc ,  hd.kho, hd.bhthanhtoan, hd.bhyt, '' as maloai, 
                hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, 
                hd.ngayhien as ngayhd, hd.ngayhien as ngaylap, hd.ngayhien as ngayhd1, hd.ngayhien, hd.slxuat, hd.sltra, hd.soluong, hd.tienxuat, hd.tientra, hd.thanhtien, 
                coalesce(hd.tienxuatbh,0) as tienxuatbh, coalesce(hd.tientrabh, 0) as tientrabh, coalesce(hd.thanhtienbhyt,0) as thanhtienbh, 
                hd.chenhlech, hd.chenhlech * hd.soluong as thanhtiencl, cast(0 as numeric) as pttraituyen, 
                cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam, cast(0 as numeric) as dichvu, cast(0 as numeric) as thanhtienmg, 
                cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh, cast(0 as numeric) as tutra, 0 as ktcao, substr(hd.mathe,1,2) as mathe1, 0 as tienthu_ktc, 0 as ptthu, t_trantt 
            FROM 
                ( SELECT ct.mahh, dm.tenhh, dm.tenhc, dm.hamluong, dm.dvt, " + subdachat + @" coalesce(dm.stent,0) as stent, coalesce(dm.tyle_tt,0) as tyle_tt, coalesce(dm.t_trantt,0) as t_trantt, dm.kho, ct.thuock, ct.giavat, ct.giaban as dongia, coalesce(ct.giabhyt,0) as giabh, (ct.giaban - coalesce(ct.giabhyt,0)) as chenhlech, 
                       ct.handung, ct.madt, ct.mathe, dt.bhyt, 
                      case when coalesce(thuocsd,0) = 0 then ct.bhyt 
                            when coalesce(thuocsd,0) = 1 and dt.bhyt = 2 then ct.bhyt 
                            when coalesce(thuocsd,0) = 2 and dt.bhyt = 1 then ct.bhyt 
                            else 0 end as bhthanhtoan, 
                      cast(to_char(ct.ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, 
                     
                      sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') ='TMO') or ct.loaixn='tto'
                               then soluong else 0 end) as sltra,
                     sum(case when ct.loaixn='xbb'
                               then soluong else 0 end) as slxuat,
                     (sum(
                               case when ct.loaixn='xbb' then soluong else 0 end)
                                  - sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') ='TMO') or ct.loaixn='tto' then soluong else 0 end)) as soluong,
                     sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') ='TMO') or ct.loaixn='tto' then thanhtien else 0 end) as tientra,
                     sum(case when ct.loaixn='xbb' then thanhtien else 0 end) as tienxuat,
                     (sum(case when ct.loaixn='xbb' then thanhtien else 0 end) - sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') ='TMO') or ct.loaixn='tto' then thanhtien else 0 end)) as thanhtien, 
                      
                      sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') ='TMO') or ct.loaixn='tto' then thanhtienbhyt else 0 end) as tientrabh,
                     sum(case when ct.loaixn='xbb' then thanhtienbhyt else 0 end) as tienxuatbh,
                     (sum(case when ct.loaixn='xbb' then thanhtienbhyt else 0 end) - sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') ='TMO') or ct.loaixn='tto' then thanhtienbhyt else 0 end)) as thanhtienbhyt 
                
                  FROM " + tbl_xbb + @" ct
                  LEFT JOIN " + tbl_dmdt + @" dt ON ct.madt = dt.madt
                  LEFT JOIN " + tbl_mathhluan + @" dm ON ct.mahh = dm.mahh
                  WHERE ct.noitru = 1  AND ct.xoa = 0 
                      AND ct.mabn = '" + SqlText(pMaBN) + @"' 
                      AND ct.makh = '" + SqlText(pMaBA) + @"' AND coalesce(kyhieu,'') = 'TMO' 
                      AND coalesce(toacon,0) = " + pToaCon.ToString() + strMaCon + @"
                 GROUP BY ct.mahh, ct.giavat, ct.giaban, ct.giabhyt, ct.handung, ct.madt, ct.mathe,dt.bhyt, ct.bhyt,dm.thuocsd, ct.ngayhd, dm.tenhh, dm.tenhc, dm.hamluong, dm.dvt, dm.stent, dm.tyle_tt, dm.tyle_tt, dm.t_trantt, dm.kho, ct.thuock " + subdachatGroup + @") as hd 
            ORDER BY hd.kho";
            DataTable table = GetTable(mySQL);
            // PhanMuc runs only when rows exist; an empty result is returned unchanged.
            if (table.Rows.Count > 0)
            {
                PhanMuc(table, pLoaiThuocK);
            }
            return table;
        }

        /// <summary>
        /// Applies the same section rules as the pLoaiThuocK = 0 branch of PhanMuc, preceded by a
        /// test for kho 'XN'; the tests run in order, so a later match overwrites values set by an
        /// earlier one.
        /// </summary>
        private void PhanMucPhieuCK(DataTable pTable)
        {
            foreach (DataRow dr in pTable.Rows)
            {
                // For a null column the DataRow indexer returns DBNull.Value, whose ToString is
                // "", so a null kho matches none of the equality tests but passes every "not 02
                // and not 03" test.
                if ((dr["kho"]?.ToString() ?? "") == "XN")
                {
                    dr["phan"] = "01"; dr["tenphan"] = "1. Xét nghiệm";
                }
                if ((dr["kho"]?.ToString() ?? "") == "XN")
                {
                    dr["phan"] = "01"; dr["tenphan"] = "1. Xét nghiệm";
                }

                if ((dr["kho"]?.ToString() ?? "") == "02")
                {
                    dr["phan"] = "07"; dr["tenphan"] = "7. Máu và chế phẩm máu:";
                }

                if ((dr["kho"]?.ToString() ?? "") != "02" && (dr["kho"]?.ToString() ?? "") != "03")
                {
                    dr["phan"] = "08"; dr["tenphan"] = "8. Thuốc, dịch truyền:";
                }

                if ((dr["kho"]?.ToString() ?? "") == "03")
                {
                    dr["phan"] = "09"; dr["tenphan"] = "9. Vật tư y tế:";
                }

                if ((dr["kho"]?.ToString() ?? "") == "02")
                {
                    dr["muc"] = "07"; dr["tenmuc"] = "7. Máu và chế phẩm máu:";
                }

                if ((dr["kho"]?.ToString() ?? "") != "02" && (dr["kho"]?.ToString() ?? "") != "03" && (dr["bhthanhtoan"]?.ToString() ?? "") == "1")
                {
                    dr["muc"] = "08"; dr["tenmuc"] = "8.1. Thuốc, dịch truyền trong danh mục BHYT:";
                }

                if ((dr["kho"]?.ToString() ?? "") != "02" && (dr["kho"]?.ToString() ?? "") != "03" && (dr["bhthanhtoan"]?.ToString() ?? "") == "0" && (dr["thuock"]?.ToString() ?? "") == "0")
                {
                    dr["muc"] = "09"; dr["tenmuc"] = "8.2. Thuốc, dịch truyền ngoài danh mục BHYT:";
                }

                if ((dr["kho"]?.ToString() ?? "") != "02" && (dr["kho"]?.ToString() ?? "") != "03" && (dr["thuock"]?.ToString() ?? "") == "1")
                {
                    dr["muc"] = "10"; dr["tenmuc"] = "8.3. Thuốc điều trị ung thư, chống thải ghép ngoài danh mục BHYT:";
                }

                if ((dr["kho"]?.ToString() ?? "") == "03" && (dr["bhthanhtoan"]?.ToString() ?? "") == "1")
                {
                    dr["muc"] = "11"; dr["tenmuc"] = "9.1. Vật tư y tế trong danh mục BHYT:";
                }

                if ((dr["kho"]?.ToString() ?? "") == "03" && (dr["bhthanhtoan"]?.ToString() ?? "") == "0")
                {
                    dr["muc"] = "12"; dr["tenmuc"] = "9.2. Vật tư y tế ngoài danh mục BHYT:";
                }
            }
        }

        /// <summary>
        /// Runs its rules in order on each row, and a later match overwrites an earlier one. phan
        /// depends on kho alone: '02' gives 07, '03' gives 09, and anything else, null included,
        /// gives 08. muc also uses bhthanhtoan and thuock, so kho '03' with bhthanhtoan 1 ends with
        /// phan 09 and muc 11. A drug row whose bhthanhtoan is neither 0 nor 1 and whose thuock is
        /// not 1 keeps the empty muc from the query.
        /// </summary>
        private void PhanMuc(DataTable table, int pLoaiThuocK)
        {
            // In this branch a drug row with thuock 1 ends in muc 10 even when bhthanhtoan is 1,
            // because the muc 10 rule runs after the muc 08 rule.
            if (pLoaiThuocK == 0)
            {
                foreach (DataRow dr in table.Rows)
                {
                    if ((dr["kho"]?.ToString() ?? "") == "02")
                    {
                        dr["phan"] = "07"; dr["tenphan"] = "7. Máu và chế phẩm máu:";
                    }

                    if ((dr["kho"]?.ToString() ?? "") != "02" && (dr["kho"]?.ToString() ?? "") != "03")
                    {
                        dr["phan"] = "08"; dr["tenphan"] = "8. Thuốc, dịch truyền:";
                    }

                    if ((dr["kho"]?.ToString() ?? "") == "03")
                    {
                        dr["phan"] = "09"; dr["tenphan"] = "9. Vật tư y tế:";
                    }

                    if ((dr["kho"]?.ToString() ?? "") == "02")
                    {
                        dr["muc"] = "07"; dr["tenmuc"] = "7. Máu và chế phẩm máu:";
                    }

                    if ((dr["kho"]?.ToString() ?? "") != "02" && (dr["kho"]?.ToString() ?? "") != "03" && (dr["bhthanhtoan"]?.ToString() ?? "") == "1")
                    {
                        dr["muc"] = "08"; dr["tenmuc"] = "8.1. Thuốc, dịch truyền trong danh mục BHYT:";
                    }

                    if ((dr["kho"]?.ToString() ?? "") != "02" && (dr["kho"]?.ToString() ?? "") != "03" && (dr["bhthanhtoan"]?.ToString() ?? "") == "0" && (dr["thuock"]?.ToString() ?? "") == "0")
                    {
                        dr["muc"] = "09"; dr["tenmuc"] = "8.2. Thuốc, dịch truyền ngoài danh mục BHYT:";
                    }

                    if ((dr["kho"]?.ToString() ?? "") != "02" && (dr["kho"]?.ToString() ?? "") != "03" && (dr["thuock"]?.ToString() ?? "") == "1")
                    {
                        dr["muc"] = "10"; dr["tenmuc"] = "8.3. Thuốc điều trị ung thư, chống thải ghép ngoài danh mục BHYT:";
                    }

                    if ((dr["kho"]?.ToString() ?? "") == "03" && (dr["bhthanhtoan"]?.ToString() ?? "") == "1")
                    {
                        dr["muc"] = "11"; dr["tenmuc"] = "9.1. Vật tư y tế trong danh mục BHYT:";
                    }

                    if ((dr["kho"]?.ToString() ?? "") == "03" && (dr["bhthanhtoan"]?.ToString() ?? "") == "0")
                    {
                        dr["muc"] = "12"; dr["tenmuc"] = "9.2. Vật tư y tế ngoài danh mục BHYT:";
                    }
                }
            }
            else
            {
                // This branch matches the zero branch except that drug rows with thuock 1 get muc
                // 08 instead of 10, so such a row lands in 08 whatever its bhthanhtoan.
                foreach (DataRow dr in table.Rows)
                {
                    if ((dr["kho"]?.ToString() ?? "") == "02")
                    {
                        dr["phan"] = "07"; dr["tenphan"] = "7. Máu và chế phẩm máu:";
                    }

                    if ((dr["kho"]?.ToString() ?? "") != "02" && (dr["kho"]?.ToString() ?? "") != "03")
                    {
                        dr["phan"] = "08"; dr["tenphan"] = "8. Thuốc, dịch truyền:";
                    }

                    if ((dr["kho"]?.ToString() ?? "") == "03")
                    {
                        dr["phan"] = "09"; dr["tenphan"] = "9. Vật tư y tế:";
                    }

                    if ((dr["kho"]?.ToString() ?? "") == "02")
                    {
                        dr["muc"] = "07"; dr["tenmuc"] = "7. Máu và chế phẩm máu:";
                    }

                    if ((dr["kho"]?.ToString() ?? "") != "02" && (dr["kho"]?.ToString() ?? "") != "03" && (dr["bhthanhtoan"]?.ToString() ?? "") == "1")
                    {
                        dr["muc"] = "08"; dr["tenmuc"] = "8.1. Thuốc, dịch truyền trong danh mục BHYT:";
                    }

                    if ((dr["kho"]?.ToString() ?? "") != "02" && (dr["kho"]?.ToString() ?? "") != "03" && (dr["bhthanhtoan"]?.ToString() ?? "") == "0" && (dr["thuock"]?.ToString() ?? "") == "0")
                    {
                        dr["muc"] = "09"; dr["tenmuc"] = "8.2. Thuốc, dịch truyền ngoài danh mục BHYT:";
                    }

                    if ((dr["kho"]?.ToString() ?? "") != "02" && (dr["kho"]?.ToString() ?? "") != "03" && (dr["thuock"]?.ToString() ?? "") == "1")
                    {
                        dr["muc"] = "08"; dr["tenmuc"] = "8.1. Thuốc, dịch truyền trong danh mục BHYT:";
                    }

                    if ((dr["kho"]?.ToString() ?? "") == "03" && (dr["bhthanhtoan"]?.ToString() ?? "") == "1")
                    {
                        dr["muc"] = "11"; dr["tenmuc"] = "9.1. Vật tư y tế trong danh mục BHYT:";
                    }

                    if ((dr["kho"]?.ToString() ?? "") == "03" && (dr["bhthanhtoan"]?.ToString() ?? "") == "0")
                    {
                        dr["muc"] = "12"; dr["tenmuc"] = "9.2. Vật tư y tế ngoài danh mục BHYT:";
                    }


                }
            }
        }

        /// <summary>
        /// Returns per-document-line drug and supply movements of one patient record dated on or
        /// after iNgay, for loaixn 'xbb', 'nkt', 'ttt' and 'tto', keeping only lines with empty
        /// macon. iNgay is compared with the line date written as a yyyyMMdd number, so callers
        /// must pass it in that form.
        /// </summary>
        public DataTable GetChiPhiThuocVTTH(String pMaBN, String pMaBA, int iNgay)
        {
            String mySQL = "";
            // The same period check as in GetChungTuChiTiet_Mau02TMO chooses the line table.
            String tbl_xbb; if (!oCheckLogIn.CheckKetChuyen(strThang)) tbl_xbb = oTableName.tbl_c_pshdxn;
            else tbl_xbb = oTableName.tbl_s_pshdxn;
            String tbl_mathhluan = oTableName.tbl_dmthuoc;
            String tbl_dmdt = oTableName.tbl_dmdoituong;

            // The inner query sums per document, item, price and loaixn. sltra is the signed
            // quantity, negated for 'nkt', 'ttt' and 'tto', so a return of 2 gives sltra -2 while
            // soluong stays 2. dathu is 1 once soctvp is filled, and toatp is 1 only when the
            // linked chungtu has thanhtoan '1' and api 0 or null. The catalog is joined through
            // SELECT DISTINCT on five columns, and the outer GROUP BY sums again after that join.
            // giabh repeats giaban.
            mySQL = @"SELECT hd.sohd, hd.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.kho, 
                    hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.tendt, hd.mathe, hd.ngayhd, hd.ngaylap, hd.ngayhd as ngayhd1, hd.ngayhien, 
                    sum(hd.sltra) as sltra, sum(hd.soluong) as soluong, sum(hd.thanhtien) as thanhtien, hd.dathu,hd.toatp, hd.loaixn, hd.bhthanhtoan 
                FROM 
                   (SELECT ct.sohd, ct.mahh, ct.giavat, ct.giaban as dongia, ct.giaban as giabh,
                           ct.handung, ct.madt, dt.tendt, ct.mathe, dt.bhyt, coalesce(ct.bhyt,0) as bhthanhtoan, 
                           cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) as ngayhd, 
                           cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) as ngaylap, 
                           cast(to_char(ct.ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, 
                           case when coalesce(ct.loaixn,'') IN ('nkt','ttt','tto') then -sum(ct.soluong) else sum(ct.soluong) end as sltra,
                           sum(ct.soluong) as soluong, sum(ct.thanhtien) as thanhtien,
                           case when coalesce(ct.soctvp,'') = '' then 0 else 1 end as dathu,
                           case when (coalesce(ps.thanhtoan,'') = '1' AND COALESCE(ps.api,0)=0) then 1 else 0 end as toatp,
                           ct.loaixn
                       FROM " + tbl_xbb + @" ct 
                           LEFT JOIN " + tbl_dmdt + @" dt ON ct.madt = dt.madt
                           LEFT JOIN current.chungtu ps ON ct.sohd = ps.sohd
                       WHERE COALESCE(ct.noitru,0) = 1 AND coalesce(ct.xoa,0) = 0
                           AND (ct.loaixn = 'xbb' OR ct.loaixn = 'nkt'  OR ct.loaixn = 'ttt'  OR ct.loaixn = 'tto' )
                           AND ct.mabn = '" + SqlText(pMaBN) + @"' 
                           AND ct.makh = '" + SqlText(pMaBA) + @"' " + strDKToaMoHD + @"
                          AND coalesce(ps.xoa,0) = 0 
                          AND COALESCE(ct.macon,'') = ''
                          AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + iNgay.ToString() + @"
                      GROUP BY ct.sohd, ct.mahh, ct.giavat, ct.giaban, ct.handung, ct.madt,dt.tendt, ct.mathe,ct.ngayhd, dt.bhyt, ct.bhyt, ct.soctvp,ps.thanhtoan, ct.loaixn, COALESCE(ps.api,0)) as hd 
                  LEFT JOIN 
                      (select distinct hh.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.kho
                       from " + tbl_mathhluan + @" hh
                      ) as dm ON hd.mahh = dm.mahh
                 GROUP BY hd.sohd, hd.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.kho, 
                      hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.tendt, hd.mathe, hd.ngayhd, hd.ngaylap, hd.ngayhien, 
                      hd.dathu , hd.toatp, hd.loaixn, hd.bhthanhtoan";
            // Lines without a matching chungtu row still pass the ps.xoa test because the null is
            // coalesced to 0; their toatp is then 0.
            DataTable dtbFilter = GetTable(mySQL);
            return dtbFilter;
        }

        /// <summary>
        /// Returns document header rows read directly from current.chungtu for the patient, child
        /// code pMaCon and dates on or after iNgay, with no filter on record (makh). Here toatp
        /// depends on thanhtoan alone, and thanhtien and dathu are the stored header values.
        /// </summary>
        public DataTable GetChiPhiThuocVTTH_BH2(String pMaBN, String pMaCon, int iNgay)
        {
            String mySQL = "";
            String tbl_xbb; if (!oCheckLogIn.CheckKetChuyen(strThang)) tbl_xbb = oTableName.tbl_c_pshdxn;
            else tbl_xbb = oTableName.tbl_s_pshdxn;
            String tbl_mathhluan = oTableName.tbl_dmthuoc;
            String tbl_dmdt = oTableName.tbl_dmdoituong;

            mySQL = @" SELECT ct.sohd, ct.madt, dt.tendt, ct.mathe, dt.bhyt,
                   cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) as ngayhd, 
                   cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) as ngaylap, 
                   cast(to_char(ct.ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, 
                   ct.thanhtien, ct.dathu, 
                   case when coalesce(ct.thanhtoan,'') = '1' then 1 else 0 end as toatp,ct.loaixn
               FROM current.chungtu ct  
                   LEFT JOIN current.dmdoituong  dt ON ct.madt = dt.madt
               WHERE COALESCE(ct.noitru,0) = 1 AND coalesce(ct.xoa,0) = 0 
                   AND (ct.loaixn = 'xbb' OR ct.loaixn = 'nkt'  OR ct.loaixn = 'ttt'  OR ct.loaixn = 'tto' )
                   AND ct.mabn = '" + SqlText(pMaBN) + @"' 
                   AND coalesce(ct.xoa,0) = 0
                   AND COALESCE(ct.macon,'') = '" + SqlText(pMaCon) + @"' " + strDKToaMoHD + @"
                  AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >=  " + iNgay.ToString();
            DataTable dtbFilter = GetTable(mySQL);
            return dtbFilter;
        }

        /// <summary>
        /// Runs the same header query as GetChiPhiThuocVTTH_BH2 but limits it to record pMaBA and
        /// empty macon. It also drops documents whose thanhtoan is '1', so toatp is 0 in every
        /// returned row.
        /// </summary>
        public DataTable GetChiPhiThuocVTTH_BH1_2(String pMaBN, String pMaBA, int iNgay)
        {
            String mySQL = "";
            String tbl_xbb; if (!oCheckLogIn.CheckKetChuyen(strThang)) tbl_xbb = oTableName.tbl_c_pshdxn;
            else tbl_xbb = oTableName.tbl_s_pshdxn;
            String tbl_mathhluan = oTableName.tbl_dmthuoc;
            String tbl_dmdt = oTableName.tbl_dmdoituong;

            mySQL = @" SELECT ct.sohd, ct.madt, dt.tendt, ct.mathe, dt.bhyt,
                   cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) as ngayhd, 
                   cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) as ngaylap, 
                   cast(to_char(ct.ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, 
                   ct.thanhtien, ct.dathu, 
                   case when coalesce(ct.thanhtoan,'') = '1' then 1 else 0 end as toatp,ct.loaixn
               FROM current.chungtu ct  
                   LEFT JOIN current.dmdoituong  dt ON ct.madt = dt.madt
               WHERE COALESCE(ct.noitru,0) = 1 AND coalesce(ct.xoa,0) = 0 
                   AND (ct.loaixn = 'xbb' OR ct.loaixn = 'nkt'  OR ct.loaixn = 'ttt'  OR ct.loaixn = 'tto' )
                   AND ct.mabn = '" + SqlText(pMaBN) + @"' 
                   AND ct.makh = '" + SqlText(pMaBA) + @"' 
                   AND coalesce(ct.xoa,0) = 0
                   AND coalesce(ct.thanhtoan,'') != '1'
                   AND COALESCE(ct.macon,'') = '' " + strDKToaMoHD + @"
                  AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >=  " + iNgay.ToString();
            DataTable dtbFilter = GetTable(mySQL);
            return dtbFilter;
        }
    }
}
