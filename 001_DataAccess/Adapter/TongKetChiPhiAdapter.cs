/*
 * Builds the data for a cost summary of one inpatient's drugs, blood products and supplies ("Mau
 * 02"). getTongKetChiPhi_Mau02 is the entry point. It calls getThuoc, which assembles one
 * PostgreSQL query as text, with caller strings escaped by SqlText, and runs it through the
 * inherited GetTable. PhanMuc then writes section and subsection codes and captions into each
 * returned row. The constructor sets bsConn from ClsConnection.conn before any query, and
 * clsTableName supplies the table names spliced into FROM and JOIN.
 */
#region using
using System;
using System.Data;
using System.Windows.Forms;
using Npgsql;
using NpgsqlTypes;
using LibraryApp;
#endregion
namespace DataAccess.Adapter{
    public class TongKetChiPhiAdapter:PgFunctions{
        /// <summary>
        /// Supplies the names of the detail, object-category and drug catalogue tables used in
        /// getThuoc's FROM and JOIN clauses.
        /// </summary>
        private clsTableName oTableName = new clsTableName();

        public TongKetChiPhiAdapter()
        {
            // Points the inherited bsConn at the connection held by ClsConnection, so this adapter
            // queries through that connection object.
            bsConn = ClsConnection.conn;
        }

        #region Medthods - Trinh in tong ket chi phi - Mau 02
        /// <summary>
        /// pMaBN and pMaBA filter by mabn and makh; pToaCon and pMaCon pick the sub-prescription;
        /// pLoaiThuocK changes how PhanMuc files thuock = "1" drugs; pTinhToaMo decides whether
        /// rows with kyhieu 'TMO' pass the outer filter.
        /// </summary>
        public DataSet getTongKetChiPhi_Mau02(string pMaBN, string pMaBA, int pToaCon, string pMaCon, int pLoaiThuocK, int pTinhToaMo)
        {
            DataSet dt = new DataSet();
            DataTable dtTong = new DataTable();
            dtTong.TableName = "dtTong";
            DataTable dtTongTH = new DataTable();
            dtTongTH.TableName = "dtTongTH";
            DataTable dtBH = new DataTable();
            dtBH.TableName = "dtBH";
            DataTable dtTP = new DataTable();
            dtTP.TableName = "dtTP";
            DataTable dtMP = new DataTable();
            dtMP.TableName = "dtMP";
            DataTable dtThuoc = new DataTable();
            dtThuoc.TableName = "dtThuoc";
            DataTable dtCLS = new DataTable();
            dtCLS.TableName = "dtCLS";
            try
            {
                // getThuoc returns a new table object, so the name set on the empty dtThuoc above
                // is lost and has to be assigned again here.
                dtThuoc = getThuoc(pMaBN, pMaBA, pToaCon, pMaCon, pLoaiThuocK, pTinhToaMo);
                dtThuoc.TableName = "dtThuoc";
                // The five tables before dtThuoc are added with names but no columns or rows, so
                // the returned set holds six tables and only dtThuoc carries data.
                dt.Tables.Add(dtTong);
                dt.Tables.Add(dtTongTH);
                dt.Tables.Add(dtBH);
                dt.Tables.Add(dtTP);
                dt.Tables.Add(dtMP);
                dt.Tables.Add(dtThuoc);
                return dt;
            }
            catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Escapes a value for a single-quoted SQL literal: null becomes an empty string and each
        /// quote is doubled, so O'Hara becomes O''Hara.
        /// </summary>
        private static string SqlText(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        //Lay du lieu thuoc - vat tu - mau
        private DataTable getThuoc(string pMaBN, string pMaBA, int pToaCon, string pMaCon, int pLoaiThuocK, int pTinhToaMo)
        {
            // Produces one row per distinct grouping of item, prices, dates, object and card, with
            // issued, returned and net quantities and amounts, before PhanMuc fills the category
            // columns.
            DataTable dt = new DataTable();
            try
            {
                string dkToaCon = "";
                string dkTMO = "";
                // With pTinhToaMo = 1 no kyhieu filter is added. Otherwise every 'TMO' row is
                // dropped, including 'nkt' rows, which the CASE sums below would otherwise count
                // as returns.
                if (pTinhToaMo == 1)
                {
                    dkTMO = "";
                }
                else
                {
                    dkTMO = " AND coalesce(ct.kyhieu,'') != 'TMO' ";
                }
                // The macon condition is added only when pToaCon is 1. The toacon comparison
                // further down is always applied.
                if (pToaCon == 1)
                    dkToaCon = " AND coalesce(macon, '') = '" + SqlText(pMaCon) + "'";
                // Prefixing "0" turns an empty setting into "0", so display mode 0 is used. A
                // value such as "3" becomes "03", which converts to 3.
                int kieuhienthi=System.Convert.ToInt16("0"+LibraryApp.ClsThamSo.GetThamSo("maubhyt.tenhh"));
                string kieu_hienthithuocbhyt = "";
                switch (kieuhienthi)
                {
                    // Modes 0 and 1 give the same expression: just the item's tenhh.
                    case 0:
                        {
                            kieu_hienthithuocbhyt = " coalesce(hd.tenhh,'') ";
                            break;
                        }
                    case 1:
                        {
                            kieu_hienthithuocbhyt = " coalesce(hd.tenhh,'') ";
                            break;
                        }
                    // Mode 2 example: tenhc "A" and tenhh "B" yield "A (B)". Each part is wrapped
                    // in coalesce, because || with a NULL operand yields NULL in PostgreSQL.
                    case 2:
                        {
                            kieu_hienthithuocbhyt = " coalesce(hd.tenhc,'') || ' (' || coalesce(hd.tenhh,'') || ')' ";

                            break;
                        }
                    // Mode 3 example: tenhh "B" and hamluong "500mg" yield "B 500mg".
                    case 3:
                        {
                            kieu_hienthithuocbhyt = " coalesce(hd.tenhh,'') || ' ' || coalesce(hd.hamluong,'') ";

                            break;
                        }
                    // Mode 4 example: "A 500mg (B)", with hamluong placed before the bracket.
                    case 4:
                        {
                            kieu_hienthithuocbhyt = " coalesce(hd.tenhc,'') || ' ' || coalesce(hd.hamluong,'') || ' (' || coalesce(hd.tenhh,'') || ')' ";
                            break;
                        }
                    // Mode 5 example: "A (B 500mg)", with hamluong placed inside the bracket.
                    case 5:
                        {
                            kieu_hienthithuocbhyt = " coalesce(hd.tenhc,'') || ' (' || coalesce(hd.tenhh,'') || ' ' || coalesce(hd.hamluong,'') || ')' ";
                            break;
                        }
                }
                string sql = "";
                // The selected expression is aliased as tenhh, so the result column keeps the same
                // name in every display mode.
                sql = sql + " SELECT hd.mahh, " + kieu_hienthithuocbhyt + " as tenhh , ";
                // phan, tenphan, muc and tenmuc are selected as empty strings so the table has
                // these columns for PhanMuc to write into.
                sql = sql + " hd.tenhc, hd.dvt, hd.thuock, '' as phan , '' as tenphan , '' as muc, '' as tenmuc , ";
                sql = sql + " hd.kho, hd.bhthanhtoan, hd.bhyt, '' as maloai, ";
                sql = sql + " coalesce(hd.giavat,0) as giavat, coalesce(hd.dongia,0) as dongia, coalesce(hd.giabh,0) as giabh, hd.handung, hd.madt, hd.mathe, ";
                sql = sql + " coalesce(hd.slxuat,0) as slxuat, coalesce(hd.sltra,0) as sltra, coalesce(ROUND(hd.soluong,2),0) as soluong, coalesce(hd.tienxuat,0) as tienxuat, coalesce(hd.tientra,0) as tientra, hd.thanhtien, hd.ngayhien, hd.sapxepngay, ";
                sql = sql + " coalesce(hd.tienxuatbh,0) as tienxuatbh, coalesce(hd.tientrabh, 0) as tientrabh, coalesce(hd.thanhtienbhyt,0) as thanhtienbh, ";
                // thanhtiencl is the price difference times the net quantity. With giaban 12000
                // and giabhyt 10000, chenhlech is 2000, and a net soluong of 7 gives 14000.
                sql = sql + " coalesce(hd.chenhlech,0) as chenhlech, coalesce(hd.chenhlech * hd.soluong,0) as thanhtiencl, cast(0 as numeric) as pttraituyen, ";
                // These numeric columns are fixed zeros created with their types, so later code
                // can fill them without adding columns.
                sql = sql + " cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam, cast(0 as numeric) as dichvu, cast(0 as numeric) as thanhtienmg, ";
                sql = sql + " cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh ";
                sql = sql + " FROM ";
                // chenhlech is giaban minus giabhyt only when giabhyt is positive. Items with no
                // insurance price get 0 rather than the full sale price.
                sql = sql + "      (SELECT ct.mahh, dm.tenhh, dm.tenhc, dm.hamluong, dm.dvt, dm.kho, dm.thuock, ct.giaban as giavat, ct.giaban as dongia, coalesce(ct.giabhyt,0) as giabh, case when coalesce(ct.giabhyt,0) > 0 then (ct.giaban - coalesce(ct.giabhyt,0)) else 0 end as chenhlech, ";
                sql = sql + "          ct.handung, ct.madt, ct.mathe, dt.bhyt, ";
                // bhthanhtoan keeps the detail row's bhyt when thuocsd is 0 or missing, when
                // thuocsd 1 meets object bhyt 2, or when thuocsd 2 meets object bhyt 1. Every
                // other combination yields 0.
                sql = sql + "          case when coalesce(thuocsd,0) = 0 then ct.bhyt ";
                sql = sql + "                when coalesce(thuocsd,0) = 1 and dt.bhyt = 2 then ct.bhyt ";
                sql = sql + "                when coalesce(thuocsd,0) = 2 and dt.bhyt = 1 then ct.bhyt ";
                sql = sql + "                else 0 end as bhthanhtoan, ";
                // ngayhien is the dd/MM/yyyy text for display. sapxepngay uses yyyyMMdd, so
                // sorting the text gives date order.
                sql = sql + "          cast(to_char(ct.ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, ";
                sql = sql + "          cast(to_char(ct.ngayhd, 'yyyyMMdd') as varchar) as sapxepngay, ";
                // Returns are 'nkt' rows plus 'ttt' rows not marked 'TMO'. Issues are 'xbb' rows
                // not marked 'TMO'. Rows with any other loaixn add to neither sum.
                sql = sql + "          sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') ";
                sql = sql + "                   then soluong else 0 end) as sltra,";
                sql = sql + "          sum(case when ct.loaixn='xbb' and coalesce(ct.kyhieu,'') !='TMO' ";
                sql = sql + "                   then soluong else 0 end) as slxuat,";
                sql = sql + "          (sum( ";
                sql = sql + "                   case when ct.loaixn='xbb' and coalesce(ct.kyhieu,'') !='TMO' then soluong else 0 end) ";
                // Net quantity is issued minus returned. For example, 10 units issued in 'xbb' and
                // 3 returned in 'nkt' give soluong 7. The outer query rounds it to two decimals.
                sql = sql + "                      - sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') then soluong else 0 end)) as soluong,";
                sql = sql + "          sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') then thanhtien else 0 end) as tientra,";
                sql = sql + "          sum(case when ct.loaixn='xbb' and coalesce(ct.kyhieu,'') !='TMO' then thanhtien else 0 end) as tienxuat,";
                sql = sql + "          (sum(case when ct.loaixn='xbb' and coalesce(ct.kyhieu,'') !='TMO' then thanhtien else 0 end) - sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') then thanhtien else 0 end)) as thanhtien, ";
                sql = sql + "          sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') then thanhtienbhyt else 0 end) as tientrabh,";
                sql = sql + "          sum(case when ct.loaixn='xbb' and coalesce(ct.kyhieu,'') !='TMO' then thanhtienbhyt else 0 end) as tienxuatbh,";
                sql = sql + "          (sum(case when ct.loaixn='xbb' and coalesce(ct.kyhieu,'') !='TMO' then thanhtienbhyt else 0 end) - sum(case when ct.loaixn='nkt' or (ct.loaixn='ttt' and coalesce(ct.kyhieu,'') !='TMO') then thanhtienbhyt else 0 end)) as thanhtienbhyt ";
                // The two LEFT JOINs keep detail rows that lack a matching object or catalogue
                // entry. Those rows get NULL for dt.bhyt and the dm columns.
                sql = sql + "      FROM " + oTableName.tbl_c_pshdxn + " ct ";
                sql = sql + "      LEFT JOIN " + this.oTableName.tbl_dmdoituong + " dt ON ct.madt = dt.madt ";
                sql = sql + "      LEFT JOIN " + this.oTableName.tbl_dmthuoc + " dm ON ct.mahh = dm.mahh ";
                // Only inpatient rows (noitru = 1) that are not flagged deleted (xoa = 0) for this
                // patient and makh are counted.
                sql = sql + "      WHERE ct.noitru = 1  AND ct.xoa = 0 ";
                sql = sql + "          AND ct.mabn = '" + SqlText(pMaBN) + "' ";
                sql = sql + "          AND ct.makh = '" + SqlText(pMaBA) + "' " + dkTMO;
                // toacon must equal pToaCon, with NULL counted as 0, so pToaCon 0 selects only
                // rows without a sub-prescription.
                sql = sql + "          AND coalesce(toacon,0) = " + pToaCon.ToString() + dkToaCon;
                // ct.ngayhd is part of the grouping, so the same item on different days, or at
                // different prices, gives separate rows.
                sql = sql + "      GROUP BY ct.mahh, ct.giaban, ct.giabhyt, ct.handung, ct.madt, ct.mathe,dt.bhyt,dm.thuocsd, ct.bhyt,ct.ngayhd, dm.tenhh, dm.tenhc, dm.hamluong, dm.dvt, dm.kho, dm.thuock) as hd ";
                sql = sql + " ORDER BY hd.sapxepngay";
                if (sql == null) sql = "";
                // PhanMuc runs only when the query returned rows.
                dt = base.GetTable(sql);
                if (dt.Rows.Count > 0)
                {
                    PhanMuc(dt, pLoaiThuocK);
                }
                return dt;
            }
            catch (Exception ex){
                throw ex;
            }
        }
        //Chuc nang phan loai thuoc vac tu theo cac muc theo quyet dinh de
        private void PhanMuc(DataTable table, int pLoaiThuocK)
        {
            // PhanMuc compares the ToString text of kho, bhthanhtoan and thuock. A DataRow indexer
            // returns DBNull rather than null for missing values, and DBNull's text is "", so a
            // missing kho is filed under drugs (phan "08").
            if (pLoaiThuocK == 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    // phan depends only on kho: "02" gives 07, "03" gives 09, and anything else
                    // gives 08.
                    if ((row["kho"] != null ? row["kho"].ToString() : "") == "02")
                    {
                        row["phan"] = "07";
                        row["tenphan"] = "7. Máu và chế phẩm máu:";
                    }
                    if ((row["kho"] != null ? row["kho"].ToString() : "") != "02" && (row["kho"] != null ? row["kho"].ToString() : "") != "03")
                    {
                        row["phan"] = "08";
                        row["tenphan"] = "8. Thuốc, dịch truyền:";
                    }
                    if ((row["kho"] != null ? row["kho"].ToString() : "") == "03")
                    {
                        row["phan"] = "09";
                        row["tenphan"] = "9. Vật tư y tế:";
                    }
                    // The muc checks run in order, so a later match overwrites an earlier one. A
                    // drug with thuock "1" and bhthanhtoan "1" first gets 08, then 10.
                    if ((row["kho"] != null ? row["kho"].ToString() : "") == "02")
                    {
                        row["muc"] = "07";
                        row["tenmuc"] = "7. Máu và chế phẩm máu:";
                    }
                    if ((row["kho"] != null ? row["kho"].ToString() : "") != "02" && (row["kho"] != null ? row["kho"].ToString() : "") != "03" && (row["bhthanhtoan"] != null ? row["bhthanhtoan"].ToString() : "") == "1")
                    {
                        row["muc"] = "08";
                        row["tenmuc"] = "8.1. Thuốc, dịch truyền trong danh mục BHYT:";
                    }
                    // Subsection 8.2 needs bhthanhtoan "0" and thuock "0". A drug that has
                    // bhthanhtoan "0" with thuock neither "0" nor "1", or a bhthanhtoan other than
                    // "0" or "1", matches no muc check and keeps an empty muc.
                    if ((row["kho"] != null ? row["kho"].ToString() : "") != "02" && (row["kho"] != null ? row["kho"].ToString() : "") != "03" && (row["bhthanhtoan"] != null ? row["bhthanhtoan"].ToString() : "") == "0" && (row["thuock"] != null ? row["thuock"].ToString() : "") == "0")
                    {
                        row["muc"] = "09";
                        row["tenmuc"] = "8.2. Thuốc, dịch truyền ngoài danh mục BHYT:";
                    }
                    if ((row["kho"] != null ? row["kho"].ToString() : "") != "02" && (row["kho"] != null ? row["kho"].ToString() : "") != "03" && (row["thuock"] != null ? row["thuock"].ToString() : "") == "1")
                    {
                        row["muc"] = "10";
                        row["tenmuc"] = "8.3. Thuốc điều trị ung thư, chống thải ghép ngoài danh mục BHYT:";
                    }
                    // Supplies (kho "03") whose bhthanhtoan is neither "1" nor "0" also keep an
                    // empty muc.
                    if ((row["kho"] != null ? row["kho"].ToString() : "") == "03" && (row["bhthanhtoan"] != null ? row["bhthanhtoan"].ToString() : "") == "1")
                    {
                        row["muc"] = "11";
                        row["tenmuc"] = "9.1. Vật tư y tế trong danh mục BHYT:";
                    }
                    if ((row["kho"] != null ? row["kho"].ToString() : "") == "03" && (row["bhthanhtoan"] != null ? row["bhthanhtoan"].ToString() : "") == "0")
                    {
                        row["muc"] = "12";
                        row["tenmuc"] = "9.2. Vật tư y tế ngoài danh mục BHYT:";
                    }
                }
            }
            else { 
                // This branch runs for any pLoaiThuocK other than 0. It matches the branch above
                // except for drugs with thuock "1".
                foreach (DataRow row in table.Rows)
                {
                    if ((row["kho"] != null ? row["kho"].ToString() : "") == "02")
                    {
                        row["phan"] = "07";
                        row["tenphan"] = "7. Máu và chế phẩm máu:";
                    }
                    if ((row["kho"] != null ? row["kho"].ToString() : "") != "02" && (row["kho"] != null ? row["kho"].ToString() : "") != "03")
                    {
                        row["phan"] = "08";
                        row["tenphan"] = "8. Thuốc, dịch truyền:";
                    }
                    if ((row["kho"] != null ? row["kho"].ToString() : "") == "03")
                    {
                        row["phan"] = "09";
                        row["tenphan"] = "9. Vật tư y tế:";
                    }
                    if ((row["kho"] != null ? row["kho"].ToString() : "") == "02")
                    {
                        row["muc"] = "07";
                        row["tenmuc"] = "7. Máu và chế phẩm máu:";
                    }
                    if ((row["kho"] != null ? row["kho"].ToString() : "") != "02" && (row["kho"] != null ? row["kho"].ToString() : "") != "03" && (row["bhthanhtoan"] != null ? row["bhthanhtoan"].ToString() : "") == "1")
                    {
                        row["muc"] = "08";
                        row["tenmuc"] = "8.1. Thuốc, dịch truyền trong danh mục BHYT:";
                    }
                    if ((row["kho"] != null ? row["kho"].ToString() : "") != "02" && (row["kho"] != null ? row["kho"].ToString() : "") != "03" && (row["bhthanhtoan"] != null ? row["bhthanhtoan"].ToString() : "") == "0" && (row["thuock"] != null ? row["thuock"].ToString() : "") == "0")
                    {
                        row["muc"] = "09";
                        row["tenmuc"] = "8.2. Thuốc, dịch truyền ngoài danh mục BHYT:";
                    }
                    // With pLoaiThuocK non-zero, a thuock "1" drug is filed under 08 / 8.1
                    // whatever its bhthanhtoan, so no row gets muc 10.
                    if ((row["kho"] != null ? row["kho"].ToString() : "") != "02" && (row["kho"] != null ? row["kho"].ToString() : "") != "03" && (row["thuock"] != null ? row["thuock"].ToString() : "") == "1")
                    {
                        row["muc"] = "08";
                        row["tenmuc"] = "8.1. Thuốc, dịch truyền trong danh mục BHYT:";
                    }
                    if ((row["kho"] != null ? row["kho"].ToString() : "") == "03" && (row["bhthanhtoan"] != null ? row["bhthanhtoan"].ToString() : "") == "1")
                    {
                        row["muc"] = "11";
                        row["tenmuc"] = "9.1. Vật tư y tế trong danh mục BHYT:";
                    }
                    if ((row["kho"] != null ? row["kho"].ToString() : "") == "03" && (row["bhthanhtoan"] != null ? row["bhthanhtoan"].ToString() : "") == "0")
                    {
                        row["muc"] = "12";
                        row["tenmuc"] = "9.2. Vật tư y tế ngoài danh mục BHYT:";
                    }
                }
            }
        }
        #endregion
    }
}
