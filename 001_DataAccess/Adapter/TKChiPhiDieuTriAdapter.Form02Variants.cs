/*
 * Builds and runs PostgreSQL queries that list one patient's inpatient item lines (ct.noitru = 1,
 * ct.xoa = 0) for a mabn/makh pair, grouped per item, price, card, object type, day and kyhieu,
 * with issued, returned and net quantities and amounts, both full and bhyt. Each of the three
 * listing methods reads settings through LibraryApp.ClsThamSo.GetThamSo, picks a display-name SQL
 * expression, joins the tbl_c_pshdxn rows (alias ct) to tbl_dmdoituong and tbl_dmthuoc, and hands
 * a non-empty result to PhanMuc with pLoaiThuocK before returning it. The three differ in how rows
 * with kyhieu 'TMO' are filtered and counted, and in the columns returned. The first two overwrite
 * the class field strDKToaMoHD and then read it back into the same query. SoLuuTru reads a single
 * row from current.bnnoitru for the same patient keys.
 */
#region Using
using System;
using System.Data;
#endregion

namespace DataAccess.Adapter
{
    public partial class TKChiPhiDieuTriAdapter : PgFunctions
    {
        /// <summary>
        /// Returns grouped lines for patient pMaBN and record pMaBA, limited to toacon = pToaCon,
        /// and also to macon = pMaCon when pToaCon is 1. Setting nt.mau02tmo decides whether 'TMO'
        /// rows pass the WHERE clause. Inside the sums, xbb and ttt rows with kyhieu 'TMO' always
        /// add zero, while nkt rows count whatever their kyhieu.
        /// </summary>
        public System.Data.DataTable GetChungTuChiTiet_Mau02_2023_02_10(string pMaBN, string pMaBA, int pToaCon, string pMaCon, int pLoaiThuocK)
        {
            // Stays empty unless pToaCon is 1, when it holds an escaped macon match appended right
            // after the toacon test in the WHERE clause.
            string strDKToaCon_V_Toc = "";
            string strSql = "";

            // The nt.mau02tmo value must convert to a 16-bit integer. Only the value 1 leaves the
            // WHERE clause open to 'TMO' rows; any other number excludes them.
            int pChuaToaMo = Convert.ToInt16(LibraryApp.ClsThamSo.GetThamSo("nt.mau02tmo"));

            // strDKToaMoHD is a class field, not a local. It is set here and read back when strSql
            // is built below, so this assignment has to come first.
            if (pChuaToaMo == 1)
            {
                strDKToaMoHD = "";
            }
            else
            {
                // Không tính toa MO
                strDKToaMoHD = " AND coalesce(ct.kyhieu,'') != 'TMO' ";
            }

            // truong hop in toa con
            if (pToaCon == 1) strDKToaCon_V_Toc = " AND coalesce(macon, '') = '" + EscapeSqlLiteral(pMaCon) + "'";

            // Name of the table queried under alias ct. It is spliced into the SQL text as it
            // stands.
            string strCLPSHDXN = "";
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                strCLPSHDXN = oTableName.tbl_c_pshdxn;
            }
            else
            {
                strCLPSHDXN = oTableName.tbl_c_pshdxn;
            }

            // Both catalogue tables are LEFT JOINed below, so a ct line with no mahh or madt match
            // still appears with null dm and dt columns. A null dm.dachat counts as 0 when the
            // label is chosen.
            string strDmThuoc, strDmDoiTuong;

            strDmThuoc = oTableName.tbl_dmthuoc;
            // Because dt is LEFT JOINed, a line with no object-type match has a null dt.bhyt, so
            // its bhthanhtoan is 0 whenever thuocsd is 1 or 2. A null thuocsd counts as 0 and
            // passes ct.bhyt through unchanged.
            strDmDoiTuong = oTableName.tbl_dmdoituong;

            // Prefixing "0" lets an empty setting parse as 0, and "3" becomes "03", still 3. A
            // non-numeric value throws FormatException before any query runs.
            var hienthitenhh = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("maubhyt.tenhh"));
            var tenhoahoc = "";
            var tenhoahocGroup = "";
            var tenhoahocOrder = "";

            // Chooses the SQL that builds the output tenhh column. Rows with dachat = 1 keep the
            // plain tenhh in every case. For other rows the case number picks an ordering of
            // tenhh, tenhc and hamluong. Values outside 0–9 fall to the default tenhc (tenhh)
            // form.
            switch (hienthitenhh)
            {
                // tenhoahoc reads hd.dachat, which exists only because tenhoahocGroup adds
                // dm.dachat to the inner select. tenhoahocOrder must add it to the GROUP BY as
                // well, or PostgreSQL rejects the ungrouped column. tenhoahocGroup ends with a
                // comma and tenhoahocOrder starts with one to fit where each is spliced.
                case 0:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE COALESCE(hd.tenhh,'') END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 1:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE COALESCE(hd.tenhh,'') END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 2:
                    // With tenhc A and tenhh B this yields A (B). COALESCE turns a missing part
                    // into empty text, so a null tenhc gives " (B)" instead of a null label.
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE COALESCE(hd.tenhc,'') || ' (' || COALESCE(hd.tenhh,'') || ')' END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 3:
                    // With tenhh B and hamluong H this yields "B H". A null hamluong leaves "B "
                    // with a trailing space.
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE COALESCE(hd.tenhh,'') || ' ' || COALESCE(hd.hamluong,'') END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 4:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE COALESCE(hd.tenhc,'') || ' ' || COALESCE(hd.hamluong,'') || ' (' || COALESCE(hd.tenhh,'') || ')' END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 5:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE COALESCE(hd.tenhc,'') || ' (' || COALESCE(hd.tenhh,'') || ' ' || COALESCE(hd.hamluong,'') || ')' END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 6:
                    // From this case on, the parts are not wrapped in COALESCE. In PostgreSQL a
                    // null tenhh, tenhc or hamluong therefore makes the whole label null for rows
                    // whose dachat is not 1.
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE hd.tenhh || ' (' || hd.tenhc || ') ' END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 7:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE hd.tenhh || ' ' || hd.hamluong || ' (' || hd.tenhc || ') ' END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 8:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE hd.tenhh || ' (' || hd.tenhc || ' ' || hd.hamluong || ') ' END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 9:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE hd.tenhc || ' (' || hd.tenhh || ') ' || hd.hamluong END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                // Covers every other value, including negatives and anything above 9.
                default:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE hd.tenhc || ' (' || hd.tenhh || ') ' END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
            }

            // The outer query reshapes the grouped hd rows. ngayhien becomes three equal yyyyMMdd
            // numbers (ngayhd, ngaylap, ngayhd1) plus a dd/MM/yyyy text copy, and mathe1 keeps the
            // first two characters of mathe. Columns such as phan, muc, maloai and the discount
            // and fund columns come back as empty text or zero, because this query does not
            // compute them. Example: giaban 120 and giabhyt 100 give chenhlech 20; 10 issued minus
            // 3 returned gives soluong 7, so thanhtiencl is 140.
            strSql = " SELECT hd.mahh, " + tenhoahoc + " as tenhh , hd.tenhc, hd.dvt, hd.stent, hd.tyle_tt, hd.thuock, '' as phan , '' as tenphan , '' as muc, '' as tenmuc ,  "
                      + " hd.kho, hd.bhthanhtoan, hd.bhyt, '' as maloai,  "
                      + " hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe,  "
                      + " cast(to_char(hd.ngayhien, 'yyyyMMdd') as numeric) as ngayhd,  "
                      + " cast(to_char(hd.ngayhien, 'yyyyMMdd') as numeric) as ngaylap,  "
                      + " cast(to_char(hd.ngayhien, 'yyyyMMdd') as numeric) as ngayhd1,  "
                      + " cast(to_char(hd.ngayhien, 'dd/MM/yyyy') as varchar) as ngayhien,  "
                      + " hd.slxuat, hd.sltra, hd.soluong, hd.tienxuat, hd.tientra, hd.thanhtien,  "
                      + " coalesce(hd.tienxuatbh,0) as tienxuatbh, coalesce(hd.tientrabh, 0) as tientrabh, coalesce(hd.thanhtienbhyt,0) as thanhtienbh,  "
                      + " hd.chenhlech, hd.chenhlech * hd.soluong as thanhtiencl, cast(0 as numeric) as pttraituyen,  "
                      + " cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam, cast(0 as numeric) as dichvu, cast(0 as numeric) as thanhtienmg,  "
                      + " cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh,  "
                      + " cast(0 as numeric) as tutra, 0 as ktcao, substr(hd.mathe,1,2) as mathe1, 0 as tienthu_ktc, 0 as ptthu, t_trantt, kyhieu"
                      + " FROM "                  
                      + "      (SELECT ct.mahh, dm.tenhh, dm.tenhc, dm.hamluong, dm.dvt, " + tenhoahocGroup + " coalesce(dm.stent,0) as stent, coalesce(dm.tyle_tt,0) as tyle_tt, dm.kho, dm.thuock, ct.giaban as giavat, ct.giaban as dongia, coalesce(ct.giabhyt,0) as giabh, "
                        //Thành tiền chênh lệch
                      + "       case when coalesce(ct.giabhyt,0) > 0 then (ct.giaban - coalesce(ct.giabhyt,0)) else 0 end as chenhlech,  "

                      + "          ct.handung, ct.madt, ct.mathe, dt.bhyt, coalesce(dm.t_trantt,0) as t_trantt,  "
                      + "          case when coalesce(thuocsd,0) = 0 then ct.bhyt " //0 - Đều có thể sử dụng                                
                      + "                when coalesce(thuocsd,0) = 1 and dt.bhyt = 2 then ct.bhyt " //1 - Chỉ BHYT mới sử dụng               
                      + "                when coalesce(thuocsd,0) = 2 and dt.bhyt = 1 then ct.bhyt " //2 - Chỉ DV mới sử dụng
                      + "                else 0 end as bhthanhtoan,  "   //BHYT được thanh toán 
                      + "          ct.ngayhd as ngayhien,  "
                      + "          cast(to_char(ct.ngayhd, 'yyyyMMdd') as varchar) as sapxepngay,  "

                    //Số lượng trả
                      + "          sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') "
                      + "                   then soluong else 0 end) as sltra, "

                    //Số lượng xuất
                      + "          sum(case when ct.loaixn='xbb' and coalesce(ct.kyhieu,'') !='TMO' "
                      + "                   then soluong else 0 end) as slxuat, "

                    //Số lượng thuần
                      + "         (sum( "
                      + "                   case when ct.loaixn='xbb' and coalesce(ct.kyhieu,'') !='TMO' then soluong else 0 end) "
                      + "                      - sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') then soluong else 0 end)) as soluong, "
                    //Tiền nhập trả
                      + "         sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') then thanhtien else 0 end) as tientra, "
                    //Tiền xuất
                      + "         sum(case when ct.loaixn='xbb' and coalesce(ct.kyhieu,'') !='TMO' then thanhtien else 0 end) as tienxuat, "
                    //Thành tiền thuần
                      + "         (sum(case when ct.loaixn='xbb' and coalesce(ct.kyhieu,'') !='TMO' then thanhtien else 0 end) - sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') then thanhtien else 0 end)) as thanhtien, "

                    //Tiền nhập trả bhyt
                      + "         sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') then thanhtienbhyt else 0 end) as tientrabh, "
                    //Tiền xuất bhyt
                      + "         sum(case when ct.loaixn='xbb' and coalesce(ct.kyhieu,'') !='TMO' then thanhtienbhyt else 0 end) as tienxuatbh, "                      
                    //Thành tiền bhyt thuần
                      + "         (sum(case when ct.loaixn='xbb' and coalesce(ct.kyhieu,'') !='TMO' then thanhtienbhyt else 0 end) - sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') then thanhtienbhyt else 0 end)) as thanhtienbhyt, coalesce(ct.kyhieu,'') AS kyhieu "
                      + "       FROM " + strCLPSHDXN + " ct "
                      + "       LEFT JOIN " + strDmDoiTuong + " dt ON ct.madt = dt.madt "
                      + "       LEFT JOIN " + strDmThuoc + " dm ON ct.mahh = dm.mahh "
                      + "       WHERE ct.noitru = 1 "
                      + "           AND ct.xoa = 0  "
                      + "           AND ct.mabn = '" + EscapeSqlLiteral(pMaBN) + "' "
                      + "           AND ct.makh = '" + EscapeSqlLiteral(pMaBA) + "' " + strDKToaMoHD + " "
                      + "          AND coalesce(toacon,0) = " + pToaCon + strDKToaCon_V_Toc + " "
                      + "      GROUP BY ct.mahh, ct.giaban, ct.giabhyt, ct.handung, ct.madt, ct.mathe,dt.bhyt,dm.thuocsd, "
                      + "               ct.bhyt, dm.t_trantt, ct.ngayhd, dm.tenhh, dm.tenhc, dm.hamluong, dm.dvt, dm.stent, dm.tyle_tt, dm.kho, ct.kyhieu, "
                      + "               dm.thuock " + tenhoahocOrder + " "
                      + "      ) as hd "
                      + " ORDER BY hd.sapxepngay";

            // Only a non-empty table goes to PhanMuc with pLoaiThuocK; an empty result is returned
            // untouched. Rows arrive ordered by sapxepngay, a fixed-width yyyyMMdd string, so text
            // order matches day order, while rows of the same day have no set order.
            DataTable dt = GetTable(strSql);
            if (dt.Rows.Count > 0)
            {
                PhanMuc(dt, pLoaiThuocK);
            }
            // The table handed to PhanMuc is the same object returned here, so any changes PhanMuc
            // makes to its rows reach the caller.
            return dt;
        }
        /// <summary>
        /// Uses the same grouping as GetChungTuChiTiet_Mau02_2023_02_10 and adds two optional
        /// filters: a madv match when pMaDV is not empty, and an inclusive yyyyMMdd day range when
        /// pTuNgay is not 0. With pOnlyToaMo 0 the 'TMO' handling matches the first method. Any
        /// other pOnlyToaMo value keeps only 'TMO' rows and counts them in every sum.
        /// </summary>
        public System.Data.DataTable getPhieu02BV(string pMaBN, string pMaBA, int pToaCon, string pMaCon, int pLoaiThuocK, string pMaDV, int pTuNgay, int pDenNgay, int pOnlyToaMo)
        {
            string strDKToaCon_V_Toc = "";
            string strSql = "";
            // Optional SQL fragments that stay empty unless a parameter or setting fills them.
            // Each is spliced as raw text into the WHERE clause or into the CASE conditions.
            string strDKMaDv_K = "";
            string strCondTuNg = "";
            string strDKToaMoHDPhu = "";
            string strDKToaMoHDPhuHD = "";

            // pMaDV must not be null, since Equals is called on it; an empty string skips the
            // filter. A non-empty value passes through EscapeSqlLiteral and is placed between
            // single quotes.
            if (!pMaDV.Equals("")) strDKMaDv_K = "AND ct.madv = '" + EscapeSqlLiteral(pMaDV.ToString()) +"' ";
            // pDenNgay is used only when pTuNgay is not 0. Both bounds are inclusive and are
            // compared with ngayhd formatted as a yyyyMMdd number, and the integers are
            // concatenated without quotes. The fragment has no leading space and relies on the
            // trailing space of the text before it.
            if (!pTuNgay.Equals(0)) strCondTuNg = "AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay + " AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay;

            // This value matters only in the pOnlyToaMo 0 branch. It is still parsed when
            // pOnlyToaMo is non-zero, so an unparsable setting throws in either case.
            int pChuaToaMo = Convert.ToInt16(LibraryApp.ClsThamSo.GetThamSo("nt.mau02tmo"));

            // strDKToaMoHD filters the WHERE clause, while strDKToaMoHDPhu is spliced into each
            // xbb and ttt CASE condition. Traces: pOnlyToaMo 0 with setting 1 lets 'TMO' rows
            // through, but their xbb and ttt amounts add zero. pOnlyToaMo 0 with any other setting
            // drops them. A non-zero pOnlyToaMo keeps only 'TMO' rows and, with the CASE condition
            // empty, sums them fully.
            if (pOnlyToaMo.Equals(0))
            {

                if (pChuaToaMo == 1)
                {
                    strDKToaMoHD = "";
                    strDKToaMoHDPhu = " AND coalesce(ct.kyhieu,'') != 'TMO' ";
                    strDKToaMoHDPhuHD = " AND coalesce(ct.kyhieu,'') != 'TMO' ";
                }
                else
                {
                    // Không tính toa MO
                    strDKToaMoHD = " AND coalesce(ct.kyhieu,'') != 'TMO' ";
                    strDKToaMoHDPhu = " AND coalesce(ct.kyhieu,'') != 'TMO' ";
                    strDKToaMoHDPhuHD = " AND coalesce(ct.kyhieu,'') != 'TMO' ";
                }
            }
            else
            {
                strDKToaMoHD = " AND coalesce(ct.kyhieu,'') = 'TMO' ";
                // An empty condition leaves "(ct.loaixn='ttt' )" inside the CASE, which is still
                // valid SQL.
                strDKToaMoHDPhu = "";
                strDKToaMoHDPhuHD = "";
            }
                // truong hop in toa con
            if (pToaCon == 1) strDKToaCon_V_Toc = " AND coalesce(macon, '') = '" + EscapeSqlLiteral(pMaCon) + "'";

            string strCLPSHDXN = "";
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                strCLPSHDXN = oTableName.tbl_c_pshdxn;
            }
            else
            {
                strCLPSHDXN = oTableName.tbl_c_pshdxn;
            }

            string strDmThuoc, strDmDoiTuong;

            strDmThuoc = oTableName.tbl_dmthuoc;
            strDmDoiTuong = oTableName.tbl_dmdoituong;

            // Uses the same setting and parsing as the first method, and the switch below matches
            // its ten cases and default line for line. A change to one label format needs the same
            // edit in both methods to keep their labels alike.
            var hienthitenhh = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("maubhyt.tenhh"));
            var tenhoahoc = "";
            var tenhoahocGroup = "";
            var tenhoahocOrder = "";

            switch (hienthitenhh)
            {
                case 0:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE COALESCE(hd.tenhh,'') END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 1:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE COALESCE(hd.tenhh,'') END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 2:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE COALESCE(hd.tenhc,'') || ' (' || COALESCE(hd.tenhh,'') || ')' END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 3:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE COALESCE(hd.tenhh,'') || ' ' || COALESCE(hd.hamluong,'') END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 4:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE COALESCE(hd.tenhc,'') || ' ' || COALESCE(hd.hamluong,'') || ' (' || COALESCE(hd.tenhh,'') || ')' END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 5:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE COALESCE(hd.tenhc,'') || ' (' || COALESCE(hd.tenhh,'') || ' ' || COALESCE(hd.hamluong,'') || ')' END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 6:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE hd.tenhh || ' (' || hd.tenhc || ') ' END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 7:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE hd.tenhh || ' ' || hd.hamluong || ' (' || hd.tenhc || ') ' END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 8:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE hd.tenhh || ' (' || hd.tenhc || ' ' || hd.hamluong || ') ' END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 9:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE hd.tenhc || ' (' || hd.tenhh || ') ' || hd.hamluong END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                default:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE hd.tenhc || ' (' || hd.tenhh || ') ' END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
            }

            // The column list matches the first method's output. Each sum differs only in taking
            // strDKToaMoHDPhu where that method writes the 'TMO' exclusion inline. The WHERE
            // clause also adds strDKMaDv_K and strCondTuNg right after the mabn test.
            strSql = " SELECT hd.mahh, " + tenhoahoc + " as tenhh , hd.tenhc, hd.dvt, hd.stent, hd.tyle_tt, hd.thuock, '' as phan , '' as tenphan , '' as muc, '' as tenmuc ,  "
                      + " hd.kho, hd.bhthanhtoan, hd.bhyt, '' as maloai,  "
                      + " hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe,  "
                      + " cast(to_char(hd.ngayhien, 'yyyyMMdd') as numeric) as ngayhd,  "
                      + " cast(to_char(hd.ngayhien, 'yyyyMMdd') as numeric) as ngaylap,  "
                      + " cast(to_char(hd.ngayhien, 'yyyyMMdd') as numeric) as ngayhd1,  "
                      + " cast(to_char(hd.ngayhien, 'dd/MM/yyyy') as varchar) as ngayhien,  "
                      + " hd.slxuat, hd.sltra, hd.soluong, hd.tienxuat, hd.tientra, hd.thanhtien,  "
                      + " coalesce(hd.tienxuatbh,0) as tienxuatbh, coalesce(hd.tientrabh, 0) as tientrabh, coalesce(hd.thanhtienbhyt,0) as thanhtienbh,  "
                      + " hd.chenhlech, hd.chenhlech * hd.soluong as thanhtiencl, cast(0 as numeric) as pttraituyen,  "
                      + " cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam, cast(0 as numeric) as dichvu, cast(0 as numeric) as thanhtienmg,  "
                      + " cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh,  "
                      + " cast(0 as numeric) as tutra, 0 as ktcao, substr(hd.mathe,1,2) as mathe1, 0 as tienthu_ktc, 0 as ptthu, t_trantt, kyhieu"
                      + " FROM "
                      + "      (SELECT ct.mahh, dm.tenhh, dm.tenhc, dm.hamluong, dm.dvt, " + tenhoahocGroup + " coalesce(dm.stent,0) as stent, coalesce(dm.tyle_tt,0) as tyle_tt, dm.kho, dm.thuock, ct.giaban as giavat, ct.giaban as dongia, coalesce(ct.giabhyt,0) as giabh, "
                        //Thành tiền chênh lệch
                      + "       case when coalesce(ct.giabhyt,0) > 0 then (ct.giaban - coalesce(ct.giabhyt,0)) else 0 end as chenhlech,  "

                      + "          ct.handung, ct.madt, ct.mathe, dt.bhyt, coalesce(dm.t_trantt,0) as t_trantt,  "
                      + "          case when coalesce(thuocsd,0) = 0 then ct.bhyt " //0 - Đều có thể sử dụng                                
                      + "                when coalesce(thuocsd,0) = 1 and dt.bhyt = 2 then ct.bhyt " //1 - Chỉ BHYT mới sử dụng               
                      + "                when coalesce(thuocsd,0) = 2 and dt.bhyt = 1 then ct.bhyt " //2 - Chỉ DV mới sử dụng
                      + "                else 0 end as bhthanhtoan,  "   //BHYT được thanh toán 
                      + "          ct.ngayhd as ngayhien,  "
                      + "          cast(to_char(ct.ngayhd, 'yyyyMMdd') as varchar) as sapxepngay,  "

                    //Số lượng trả
                      + "          sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' " + strDKToaMoHDPhu + ") "
                      + "                   then soluong else 0 end) as sltra, "

                    //Số lượng xuất
                      + "          sum(case when ct.loaixn='xbb' " + strDKToaMoHDPhu + " "
                      + "                   then soluong else 0 end) as slxuat, "

                    //Số lượng thuần
                      + "         (sum( "
                      + "                   case when ct.loaixn='xbb' " + strDKToaMoHDPhu + " then soluong else 0 end) "
                      + "                      - sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' " + strDKToaMoHDPhu + ") then soluong else 0 end)) as soluong, "
                    //Tiền nhập trả
                      + "         sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' " + strDKToaMoHDPhu + ") then thanhtien else 0 end) as tientra, "
                    //Tiền xuất
                      + "         sum(case when ct.loaixn='xbb' " + strDKToaMoHDPhu + " then thanhtien else 0 end) as tienxuat, "
                    //Thành tiền thuần
                      + "         (sum(case when ct.loaixn='xbb' " + strDKToaMoHDPhu + " then thanhtien else 0 end) - sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' " + strDKToaMoHDPhu + ") then thanhtien else 0 end)) as thanhtien, "

                    //Tiền nhập trả bhyt
                      + "         sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' " + strDKToaMoHDPhu + ") then thanhtienbhyt else 0 end) as tientrabh, "
                    //Tiền xuất bhyt
                      + "         sum(case when ct.loaixn='xbb' " + strDKToaMoHDPhu + " then thanhtienbhyt else 0 end) as tienxuatbh, "
                    //Thành tiền bhyt thuần
                      + "         (sum(case when ct.loaixn='xbb' " + strDKToaMoHDPhu + " then thanhtienbhyt else 0 end) - sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' " + strDKToaMoHDPhu + ") then thanhtienbhyt else 0 end)) as thanhtienbhyt, coalesce(ct.kyhieu,'') AS kyhieu "
                      + "       FROM " + strCLPSHDXN + " ct "
                      + "       LEFT JOIN " + strDmDoiTuong + " dt ON ct.madt = dt.madt "
                      + "       LEFT JOIN " + strDmThuoc + " dm ON ct.mahh = dm.mahh "
                      + "       WHERE ct.noitru = 1 "
                      + "           AND ct.xoa = 0  "
                      + "           AND ct.mabn = '" + EscapeSqlLiteral(pMaBN) + "' " + strDKMaDv_K 
                      + strCondTuNg + " "
                      + "           AND ct.makh = '" + EscapeSqlLiteral(pMaBA) + "' " + strDKToaMoHD + " "
                      + "          AND coalesce(toacon,0) = " + pToaCon + strDKToaCon_V_Toc + " "
                      + "      GROUP BY ct.mahh, ct.giaban, ct.giabhyt, ct.handung, ct.madt, ct.mathe,dt.bhyt,dm.thuocsd, "
                      + "               ct.bhyt, dm.t_trantt, ct.ngayhd, dm.tenhh, dm.tenhc, dm.hamluong, dm.dvt, dm.stent, dm.tyle_tt, dm.kho, ct.kyhieu, "
                      + "               dm.thuock " + tenhoahocOrder + " "
                      + "      ) as hd "
                      + " ORDER BY hd.sapxepngay";

            // Same final step as the first method: PhanMuc runs only on a non-empty table, and
            // that same table is returned.
            DataTable dt = GetTable(strSql);
            if (dt.Rows.Count > 0)
            {
                PhanMuc(dt, pLoaiThuocK);
            }
            return dt;
        }

        /// <summary>
        /// Lists the same grouped lines with no kyhieu filtering: 'TMO' rows pass the WHERE clause
        /// and count in every sum. loaixn 'tto' is counted as a return alongside nkt and ttt. Reads
        /// no nt.mau02tmo setting and does not touch the class field strDKToaMoHD.
        /// </summary>
        public System.Data.DataTable GetChungTuChiTiet_Mau02GomTMO(string pMaBN, string pMaBA, int pToaCon, string pMaCon, int pLoaiThuocK)
        {
            // Filled only when pToaCon is 1, with the escaped pMaCon compared to macon. Any other
            // pToaCon value relies on the toacon equality alone.
            string strDKToaCon_V_Toc = "";
            string strSql = "";
            // truong hop in toa con
            if (pToaCon == 1) strDKToaCon_V_Toc = " AND coalesce(macon, '') = '" + EscapeSqlLiteral(pMaCon) + "'";

            string strCLPSHDXN = "";
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                strCLPSHDXN = oTableName.tbl_c_pshdxn;
            }
            else
            {
                strCLPSHDXN = oTableName.tbl_c_pshdxn;
            }

            string strDmThuoc, strDmDoiTuong;

            strDmThuoc = oTableName.tbl_dmthuoc;
            strDmDoiTuong = oTableName.tbl_dmdoituong;

            // Unlike the other two methods, the non-dachat branches of this switch use no
            // COALESCE. Any null part gives a null label, and in cases 0 and 1 a null tenhh does
            // too.
            var hienthitenhh = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("maubhyt.tenhh"));
            var tenhoahoc = "";
            var tenhoahocGroup = "";
            var tenhoahocOrder = "";

            switch (hienthitenhh)
            {
                case 0:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE hd.tenhh END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 1:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE hd.tenhh END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 2:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE hd.tenhc || ' (' || hd.tenhh || ')' END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 3:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE hd.tenhh || ' ' || hd.hamluong END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 4:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE hd.tenhc || ' ' || hd.hamluong || ' (' || hd.tenhh || ')' END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 5:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE hd.tenhc || ' (' || hd.tenhh || ' ' || hd.hamluong || ')' END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 6:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE hd.tenhh || ' (' || hd.tenhc || ') ' END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 7:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE hd.tenhh || ' ' || hd.hamluong || ' (' || hd.tenhc || ') ' END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 8:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE hd.tenhh || ' (' || hd.tenhc || ' ' || hd.hamluong || ') ' END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                case 9:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE hd.tenhc || ' (' || hd.tenhh || ') ' || hd.hamluong END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
                default:
                    tenhoahoc = " CASE WHEN COALESCE(hd.dachat,0) = 1 THEN COALESCE(hd.tenhh,'') ELSE hd.tenhc || ' (' || hd.tenhh || ') ' END  ";
                    tenhoahocGroup = " dm.dachat, ";
                    tenhoahocOrder = " , dm.dachat ";
                    break;
            }

            // The result shape differs from the other two methods. stent, tyle_tt and t_trantt
            // come back as 0, giavat is taken from ct.giavat rather than ct.giaban, ngayhien is
            // already dd/MM/yyyy text, sapxepngay is returned, and there are no ngayhd, ngaylap or
            // ngayhd1 columns. Example: xbb 10, tto 2 and nkt 1 give slxuat 10, sltra 3 and
            // soluong 7.
            strSql = "SELECT hd.mahh, " + tenhoahoc + " as tenhh , hd.tenhc, hd.dvt, 0 as stent, 0 as tyle_tt, hd.thuock, '' as phan , '' as tenphan , '' as muc, '' as tenmuc ,  "
                       + " hd.kho, hd.bhthanhtoan, hd.bhyt, '' as maloai,  "
                       + " hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe,  "
                       + " hd.slxuat, hd.sltra, hd.soluong, hd.tienxuat, hd.tientra, hd.thanhtien,hd.ngayhien, hd.sapxepngay,  "
                       + " coalesce(hd.tienxuatbh,0) as tienxuatbh, coalesce(hd.tientrabh, 0) as tientrabh, coalesce(hd.thanhtienbhyt,0) as thanhtienbh,  "
                       + " hd.chenhlech, hd.chenhlech * hd.soluong as thanhtiencl, cast(0 as numeric) as pttraituyen,  "
                       + " cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam, cast(0 as numeric) as dichvu, cast(0 as numeric) as thanhtienmg,  "
                       + " cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh, kyhieu ,"
                       + " cast(0 as numeric) as tutra, 0 as ktcao, substr(hd.mathe,1,2) as mathe1, 0 as tienthu_ktc, 0 as ptthu, 0 as t_trantt FROM "
                       + "      (SELECT ct.mahh, dm.tenhh, dm.tenhc, dm.hamluong, dm.dvt, " + tenhoahocGroup + " dm.kho, dm.thuock, ct.giavat, ct.giaban as dongia, coalesce(ct.giabhyt,0) as giabh, "
                       + "       case when coalesce(ct.giabhyt,0) > 0 then (ct.giaban - coalesce(ct.giabhyt,0)) else 0 end as chenhlech,  "
                       + "          ct.handung, ct.madt, ct.mathe, dt.bhyt,  "
                       + "          case when coalesce(thuocsd,0) = 0 then ct.bhyt " //0 - Đều có thể sử dụng                                
                       + "                when coalesce(thuocsd,0) = 1 and dt.bhyt = 2 then ct.bhyt " //1 - Chỉ BHYT mới sử dụng               
                       + "                when coalesce(thuocsd,0) = 2 and dt.bhyt = 1 then ct.bhyt " //2 - Chỉ DV mới sử dụng
                       + "                else 0 end as bhthanhtoan,  "   //BHYT được thanh toán 
                       + "          cast(to_char(ct.ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien,  "
                       + "          cast(to_char(ct.ngayhd, 'yyyyMMdd') as varchar) as sapxepngay,  "

                       //Số lượng trả
                       + "          sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt') or (ct.loaixn='tto') "
                       + "                   then soluong else 0 end) as sltra, "

                       //Số lượng xuất
                       + "          sum(case when ct.loaixn='xbb' "
                       + "                   then soluong else 0 end) as slxuat, "

                       //Số lượng thuần
                       + "         (sum( "
                       + "                   case when ct.loaixn='xbb' then soluong else 0 end) "
                       + "                      - sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt') or (ct.loaixn='tto') then soluong else 0 end)) as soluong, "
                       //Tiền nhập trả
                       + "         sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt') or (ct.loaixn='tto') then thanhtien else 0 end) as tientra, "
                       //Tiền xuất
                       + "         sum(case when ct.loaixn='xbb' then thanhtien else 0 end) as tienxuat, "
                       //Thành tiền thuần
                       + "         (sum(case when ct.loaixn='xbb' then thanhtien else 0 end) - sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt') or (ct.loaixn='tto') then thanhtien else 0 end)) as thanhtien, "

                       //Tiền nhập trả bhyt
                       + "         sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt') or (ct.loaixn='tto') then thanhtienbhyt else 0 end) as tientrabh, "
                       //Tiền xuất bhyt
                       + "         sum(case when ct.loaixn='xbb' then thanhtienbhyt else 0 end) as tienxuatbh, "
                       //Thành tiền bhyt thuần
                       + "         (sum(case when ct.loaixn='xbb' then thanhtienbhyt else 0 end) - sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt') or (ct.loaixn='tto') then thanhtienbhyt else 0 end)) as thanhtienbhyt, coalesce(ct.kyhieu,'') as kyhieu "
                       + "       FROM " + strCLPSHDXN + " ct "
                       + "       LEFT JOIN " + strDmDoiTuong + " dt ON ct.madt = dt.madt "
                       + "       LEFT JOIN " + strDmThuoc + " dm ON ct.mahh = dm.mahh "
                       + "       WHERE ct.noitru = 1 "
                       + "           AND ct.xoa = 0  "
                       + "           AND ct.mabn = '" + EscapeSqlLiteral(pMaBN) + "' "
                       + "           AND ct.makh = '" + EscapeSqlLiteral(pMaBA) + "' "
                       + "           AND coalesce(toacon,0) = " + pToaCon + strDKToaCon_V_Toc + " "
                       + "      GROUP BY ct.mahh, ct.giavat, ct.giaban, ct.giabhyt, ct.handung, ct.madt, ct.mathe,dt.bhyt, ct.bhyt,dm.thuocsd, ct.ngayhd, dm.tenhh, dm.tenhc, dm.hamluong, dm.dvt, dm.kho, dm.thuock, ct.kyhieu " + tenhoahocOrder + ""
                        + "      ) as hd "
                       + " ORDER BY hd.sapxepngay";

            // Rows are ordered by the yyyyMMdd text sapxepngay, and PhanMuc sees only non-empty
            // results.
            DataTable dt = GetTable(strSql);
            if (dt.Rows.Count > 0)
            {
                PhanMuc(dt, pLoaiThuocK);
            }
            return dt;
        }
        /// <summary>
        /// Returns whatever GetOneRow builds as a Hashtable for the current.bnnoitru record whose
        /// mabn is pMaBN and maba is pMaBA. Both keys go through EscapeSqlLiteral and are quoted.
        /// The schema and table name are written directly into the SQL rather than taken from
        /// oTableName.
        /// </summary>
        public System.Collections.Hashtable SoLuuTru(string pMaBN, string pMaBA)
        {
            try
            {
                string strSql = " SELECT * FROM current.bnnoitru WHERE mabn ='" + EscapeSqlLiteral(pMaBN) + "' AND maba ='" + EscapeSqlLiteral(pMaBA) + "'";
                return GetOneRow(strSql);
            }
            catch (Exception ex)
            {
                // Any exception from building or running the query reaches the caller, but throw
                // ex resets its stack trace to start at this line.
                throw ex;
            }
        }
    }
}
