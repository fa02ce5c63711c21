/*
 * Builds the per-day cost disclosure table for one inpatient record and answers yes/no questions
 * about that record's status. getPhieuCongKhai_TT50 first calls getCongKhaiTT50 for a skeleton
 * with one row per item or service and price, plus a pair of columns per treatment day. It then
 * calls getYLenhTT50 for per-day quantities and adds them into the matching row and day column,
 * keeping a running total and an amount. Day columns left with no non-zero quantity are dropped.
 * The remaining public methods read outcome and emergency fields of the inpatient row through
 * GetOneValue, and every query is built as SQL text with values passed through escapeSql.
 */
using System;
namespace DataAccess.Adapter
{
    public partial class TKChiPhiDieuTriAdapter : PgFunctions
    {
        /// <summary>
        /// Returns the skeleton from getCongKhaiTT50 with quantities filled in. Matching is by item
        /// code and unit price, and the day column is the one whose name equals the order row's
        /// ngayhd text. Both helpers must get the same record, child, date-range and department
        /// arguments, or the order rows will not find their skeleton rows.
        /// </summary>
        public System.Data.DataTable getPhieuCongKhai_TT50(int pSoNgayDT, string pMaDV, string pMaBN, string pMaBA, DateTime pNgayNV, int pToaCon, string pMaCon, 
                                                          int pNgayBD, int pNgayKT, int pTaiKhoa)
        {
            string  mysql = "";
            // The skeleton is built first because its column names (yyyyMMdd and "t"+yyyyMMdd,
            // starting at pNgayNV) are the keys the order rows are matched against.
            System.Data.DataTable table = getCongKhaiTT50(pMaDV, pMaBN, pMaBA, pNgayNV, pToaCon, pMaCon, pNgayBD, pNgayKT, pTaiKhoa, pSoNgayDT);
            System.Data.DataTable tableLenh = getYLenhTT50(pMaDV, pMaBN, pMaBA, pToaCon, pMaCon, pNgayBD, pNgayKT, pTaiKhoa);

            try
            {
                if (tableLenh.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow drLenh in tableLenh.Rows)
                    {
                        foreach (System.Data.DataRow dr in table.Rows)
                        {
                            // Equals compares boxed values, so a row matches only when both the
                            // code and the price agree in value and in type as read from the two
                            // queries.
                            if ((drLenh["mahh"].Equals(dr["mahh"])) && (drLenh["dongia"].Equals(dr["dongia"])))
                            {
                                foreach (System.Data.DataColumn dc in table.Columns)
                                {
                                    // The order's day number as text must equal a date column
                                    // name; a day outside the pNgayNV..pSoNgayDT span matches no
                                    // column, and its quantity is left out of the cells, tong and
                                    // thanhtien.
                                    if ((drLenh["ngayhd"]?.ToString() ?? "") == dc.ColumnName)
                                    {
                                        // Null quantities and empty cells count as 0, so several
                                        // order rows for the same item, price and day add up into
                                        // one cell.
                                        object stl = (drLenh["soluong"] == System.DBNull.Value) ? 0 : drLenh["soluong"]; 
                                        object du = (dr[dc.ColumnName] == System.DBNull.Value) ? 0 : dr[dc.ColumnName];
                                        System.Object tinhsl = Convert.ToDouble(stl) + Convert.ToDouble(du);
                                        // A null order quantity resets the cell to 0 instead of
                                        // keeping the earlier sum.
                                        dr[dc.ColumnName] = (drLenh["soluong"] == System.DBNull.Value) ? 0 : tinhsl;

                                        string stg = "";
                                        stg = ("t") + dc.ColumnName;
                                        // The "t"+date column is a flag: 1 when this day received
                                        // a quantity, 0 when the order quantity was null.
                                        dr[stg] = (drLenh["soluong"] == System.DBNull.Value) ? 0 : 1;

                                        // tong is the running sum of all matched quantities across
                                        // days, so it is always current when thanhtien is
                                        // recomputed below.
                                        dr["tong"] = Convert.ToDouble((dr["tong"] == System.DBNull.Value) ? 0 : dr["tong"]) + Convert.ToDouble((drLenh["soluong"] == System.DBNull.Value) ? 0 : drLenh["soluong"]);

                                        if ((drLenh["kyhieu"]?.ToString() ?? "") != "TMO")
                                        {
                                            // The price is rounded to a whole unit away from zero
                                            // before multiplying, and the product is rounded
                                            // again. Example: tong 3 and dongia 1500.5 give 3 ×
                                            // 1501 = 4503.
                                            dr["thanhtien"] = Math.Round(Convert.ToDouble((dr["tong"] == System.DBNull.Value) ? 0 : dr["tong"]) * (Convert.ToDouble((dr["dongia"] == System.DBNull.Value) ? 0 : Math.Round(Convert.ToDouble(dr["dongia"]), MidpointRounding.AwayFromZero))), 0);
                                        }
                                        else
                                        {
                                            // Rows whose order carries the TMO mark get no amount,
                                            // even though their quantities and tong are still
                                            // counted.
                                            dr["thanhtien"] = 0;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Commits the quantity edits so the rows are in the unchanged state before columns
                // are removed.
                table.AcceptChanges();

                mysql = "";
                string myyear = "";
                string myyearChot = "";
                string myselect = "";
                string mywhere = "";
                double ret = 0;
                DateTime tuNgay = pNgayNV;
                // The skeleton always has 10 fixed columns (8 from the query plus tong and
                // thanhtien) and two per day. Example: 16 columns give (16 − 10) / 2 = 3 days.
                int songay = (table.Columns.Count - 10) / 2;

                if (table.Rows.Count > 0)
                {
                    for (int n = 1; n <= songay; n++)
                    {
                        // The names are rebuilt by the same walk from pNgayNV one day at a time as
                        // in getCongKhaiTT50, so the n-th pass targets the n-th day pair.
                        mysql = tuNgay.Year.ToString() + tuNgay.Month.ToString().PadLeft(2, Convert.ToChar("0")) + tuNgay.Day.ToString().PadLeft(2, Convert.ToChar("0"));
                        myyearChot = "t" + tuNgay.Year.ToString() + tuNgay.Month.ToString().PadLeft(2, Convert.ToChar("0")) + tuNgay.Day.ToString().PadLeft(2, Convert.ToChar("0"));

                        myselect = "COUNT([" + mysql + "])";
                        mywhere = "[" + mysql + "] <> 0";

                        // Counts the rows whose cell in this day column is not zero.
                        System.Object tinh = table.Compute(myselect, mywhere);
                        ret = Convert.ToDouble((tinh == System.DBNull.Value) ? 0 : tinh);

                        // A day with no non-zero quantity loses both its quantity column and its
                        // flag column, so the result only shows days that have charges.
                        if (ret == 0)
                        {
                            table.Columns.Remove(mysql);
                            table.Columns.Remove(myyearChot);
                        }

                        tuNgay = tuNgay.AddDays(1);
                    }
                }
                table.AcceptChanges();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return table;
        }

        /// <summary>
        /// Queries the distinct items (drugs and supplies from pshdxn) and priced services (from
        /// chidinhcls) billed to the record, each with a section code muc and a section label phan.
        /// Then adds empty numeric columns for each treatment day plus tong and thanhtien. The
        /// result is the skeleton that getPhieuCongKhai_TT50 fills.
        /// </summary>
        private System.Data.DataTable getCongKhaiTT50(string pMaDV, string pMaBN, string pMaBA, DateTime pNgayNV, int pToaCon, string pMaCon, 
                                                       int pNgayBD, int pNgayKT, int pTaiKhoa, int pSoNgayDT)
        {
            string mysql = "";
            string myqry = "";
            string myqrytamung = "";
            string mywhere1 = "";
            string mywhere2 = "";
            string mywhere3 = "";
            string mywhere4 = "";

            // When the nt.phieucktmo setting is 1, rows marked TMO are included; any other value
            // filters them out of the item part.
            int iTamung = Convert.ToInt16(LibraryApp.ClsThamSo.GetThamSo("nt.phieucktmo"));
            string streTamung = "";
            if (iTamung == 1)
            {
                streTamung = "";
            }
            else
            {
                streTamung = " AND coalesce(ct.kyhieu, '') != 'TMO' ";
            }

            // pTaiKhoa 0 applies no date or department filter. Any other value limits rows to days
            // between pNgayBD and pNgayKT, given as yyyyMMdd numbers. Value 2 keeps all
            // departments, and other values keep only pMaDV.
            if(pTaiKhoa == 0)
            {
                mywhere1 = "";
                mywhere2 = "";
                mywhere3 = "";
                mywhere4 = "";
            }
            else
            {
                mywhere1 = " AND cast(to_char(ngayhd, 'yyyyMMdd') as numeric) >= " + pNgayBD.ToString() + " AND cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString();
                mywhere2 = " AND cast(to_char(ngaykcb, 'yyyyMMdd') as numeric) >= " + pNgayBD.ToString() + " AND cast(to_char(ngaykcb, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString();
                if(pTaiKhoa == 2)
                {
                    mywhere3 = "";
                    mywhere4 = "";
                }
                else
                {
                    mywhere3 = " AND COALESCE(ct.madv,'') = '" + escapeSql(pMaDV) + "' ";
                    mywhere4 = " AND COALESCE(cd.madv,'') = '" + escapeSql(pMaDV) +"' ";
                }
            }

            // pToaCon 1 limits the item part to the child code pMaCon; the service part is never
            // filtered by it.
            if (pToaCon == 1) myqry = " AND coalesce(macon, '') = '" + escapeSql(pMaCon) + "' ";

            System.Data.DataTable tbl = new System.Data.DataTable();
            try
            {     
                // The setting is prefixed with "0" so an empty value parses as 0 and "3" parses as
                // 3. It selects how the displayed name is built from tenhh, tenhc and hamluong.
                int maubhyt = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("maubhyt.tenhh"));
                string mytenhh = "";
                string mysecon = "";
                // Every case keeps plain tenhh when dachat is 1. mysecon lists the name columns so
                // they can be added to GROUP BY, because the name expression uses them.
                switch (maubhyt)
                {
                    case 0:
                    case 1:
                        mytenhh = " CASE WHEN COALESCE(hh.dachat,0) = 1 THEN hh.tenhh ELSE hh.tenhh END ";
                        mysecon = " hh.tenhh, hh.dachat ";
                        break;
                    case 2:
                        mytenhh = " CASE WHEN COALESCE(hh.dachat,0) = 1 THEN hh.tenhh ELSE COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ')' END  ";
                        mysecon = " hh.tenhc, hh.dachat ";
                        break;
                    case 3:
                        mytenhh = " CASE WHEN COALESCE(hh.dachat,0) = 1 THEN hh.tenhh ELSE COALESCE(hh.tenhh,'') || ' ' || COALESCE(hh.hamluong,'') END  ";
                        mysecon = " hh.tenhc, hh.hamluong, hh.dachat ";
                        break;
                    case 4:
                        mytenhh = " CASE WHEN COALESCE(hh.dachat,0) = 1 THEN hh.tenhh ELSE COALESCE(hh.tenhc,'') || ' ' || COALESCE(hh.hamluong,'') || ' (' || COALESCE(hh.tenhh,'') || ')' END  ";
                        mysecon = " hh.tenhc, hh.hamluong, hh.dachat ";
                        break;
                    case 5:
                        mytenhh = " CASE WHEN COALESCE(hh.dachat,0) = 1 THEN hh.tenhh ELSE COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ' ' || COALESCE(hh.hamluong,'') || ')' END  ";
                        mysecon = " hh.tenhc, hh.hamluong, hh.dachat ";
                        break;
                    case 6:
                        mytenhh = " CASE WHEN COALESCE(hh.dachat,0) = 1 THEN hh.tenhh ELSE hh.tenhh || ' (' || hh.tenhc || ') ' END  ";
                        mysecon = " hh.tenhc, hh.dachat ";
                        break;
                    case 7:
                        mytenhh = " CASE WHEN COALESCE(hh.dachat,0) = 1 THEN hh.tenhh ELSE hh.tenhh || ' ' || hh.hamluong || ' (' || hh.tenhc || ') ' END  ";
                        mysecon = " hh.tenhc, hh.hamluong, hh.dachat ";
                        break;
                    case 8:
                        mytenhh = " CASE WHEN COALESCE(hh.dachat,0) = 1 THEN hh.tenhh ELSE hh.tenhh || ' (' || hh.tenhc || ' ' || hh.hamluong || ') ' END  ";
                        mysecon = " hh.tenhc, hh.hamluong, hh.dachat ";
                        break;
                    case 9:
                        mytenhh = " CASE WHEN COALESCE(hh.dachat,0) = 1 THEN hh.tenhh ELSE hh.tenhc || ' (' || hh.tenhh || ') ' || hh.hamluong END  ";
                        mysecon = " hh.tenhc, hh.hamluong, hh.dachat ";
                        break;
                    default:
                        mytenhh = " CASE WHEN COALESCE(hh.dachat,0) = 1 THEN hh.tenhh ELSE COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ')' END  ";
                        mysecon = " hh.tenhc, hh.dachat ";
                        break;
                }

                mysql = "";
                // Both halves of the UNION ALL return the same eight columns in the same order:
                // code, name, unit, price, kho, maloai, muc, phan. The fixed count of 10 used by
                // the caller depends on that.
                mysql = mysql + " SElECT DISTINCT hd.mahh,  " + mytenhh + " as tenhh, hh.dvt,  hd.dongia, hh.kho, '' as maloai, ";
                // kho codes not listed here leave muc and phan null.
                mysql = mysql + " CASE WHEN hh.kho = '01' OR hh.kho = '05' OR hh.kho = '06' OR hh.kho = '07' THEN '06' ";
                mysql = mysql + "      WHEN hh.kho = '03' OR hh.kho = '04' THEN '07' ";
                mysql = mysql + "      WHEN hh.kho = '02' THEN '05' ";
                mysql = mysql + "   END  as muc, ";
                mysql = mysql + "  CASE WHEN hh.kho = '01' OR hh.kho = '05' OR hh.kho = '06' OR hh.kho = '07' THEN '6. Thuốc, dịch truyền' ";
                mysql = mysql + "      WHEN hh.kho = '03' OR hh.kho = '04' THEN '7. Vật tư y tế'  ";
                mysql = mysql + "      WHEN hh.kho = '02' THEN '5. Máu và phế phẩm của máu' ";
                mysql = mysql + "   END as phan  ";
                // Grouping by distinct code and giaban gives one skeleton row per item and price,
                // so the same item sold at two prices appears twice.
                mysql = mysql + " FROM ( SELECT DISTINCT ct.mahh, giaban as dongia, giabhyt";
                mysql = mysql + "        FROM current.pshdxn ct ";
                mysql = mysql + "            LEFT JOIN current.dmdoituong dt ON ct.madt = dt.madt ";
                mysql = mysql + "        WHERE ct.noitru = 1  AND ct.xoa = 0 ";
                mysql = mysql + "            AND mabn = '" + escapeSql(pMaBN) + "' ";
                mysql = mysql + "            AND makh = '" + escapeSql(pMaBA) + "' "; 
                mysql = mysql + mywhere1;
                mysql = mysql + mywhere3;
                mysql = mysql + myqry;
                mysql = mysql + "            " + streTamung; 
                mysql = mysql + "        ) as hd ";
                mysql = mysql + "    LEFT JOIN current.dmthuoc hh ON hd.mahh = hh.mahh ";
                mysql = mysql + " GROUP BY hd.mahh, hh.tenhh, hh.dvt, hd.dongia, hd.giabhyt, hh.kho ," + mysecon; 
                mysql = mysql + " UNION ALL ";
                // Service rows have their own maloai, used to split imaging services from other
                // functional tests in muc and phan.
                mysql = mysql + "  SElECT DISTINCT ls.macls,  dmls.tencls as tenhh, dmls.dvt,  ls.dongia, dmls.kho, dmls.maloai, ";
                mysql = mysql + "  CASE WHEN dmls.kho = 'XN' THEN '01' ";
                mysql = mysql + "       WHEN dmls.kho = 'HA' AND (dmls.maloai ='XQ' OR dmls.maloai ='SA' OR dmls.maloai ='CCT'  OR dmls.maloai ='MRI'  OR dmls.maloai ='XQKTS') THEN '02' ";
                mysql = mysql + "       WHEN (dmls.kho = 'HA' AND dmls.maloai !='XQ' AND dmls.maloai !='SA' AND dmls.maloai !='CCT' AND dmls.maloai !='MRI' AND dmls.maloai !='XQKTS') OR dmls.kho = 'CN' THEN '03' ";
                mysql = mysql + "       WHEN dmls.kho = 'PT' OR dmls.kho ='TT' OR dmls.kho = 'DV' THEN '04' ";
                mysql = mysql + "       WHEN dmls.kho = 'MU' THEN '05' ";
                mysql = mysql + "   END  as muc ,  ";
                mysql = mysql + "   CASE WHEN dmls.kho = 'XN' THEN '1. Xét nghiệm' ";
                mysql = mysql + "       WHEN dmls.kho = 'HA' AND (dmls.maloai ='XQ' OR dmls.maloai ='SA' OR dmls.maloai ='CCT'  OR dmls.maloai ='MRI'  OR dmls.maloai ='XQKTS') THEN '2. Chẩn đoán hình ảnh' ";
                mysql = mysql + "       WHEN (dmls.kho = 'HA' AND dmls.maloai !='XQ' AND dmls.maloai !='SA' AND dmls.maloai !='CCT' AND dmls.maloai !='MRI' AND dmls.maloai !='XQKTS') OR dmls.kho = 'CN' THEN '3. Thăm dò chức năng' ";
                mysql = mysql + "       WHEN dmls.kho = 'PT' OR dmls.kho ='TT' OR dmls.kho = 'DV'  THEN '4. Dịch vụ kỹ thuật' ";
                mysql = mysql + "       WHEN dmls.kho = 'MU' THEN '5. Máu và phế phẩm của máu' ";
                mysql = mysql + "   END  as phan ";
                mysql = mysql + "  FROM(SELECT DISTINCT cd.macls, cd.dongia, cd.giabh as giabhyt ";
                mysql = mysql + "          FROM current.chidinhcls cd ";
                mysql = mysql + "           LEFT JOIN current.dmdoituong dt ON cd.madt = dt.madt ";
                mysql = mysql + "          WHERE COALESCE(cd.noitru, 0) = 1 ";
                mysql = mysql + "             AND COALESCE(cd.xoa, 0) = 0 ";
                mysql = mysql + "             AND cd.mabn = '" + escapeSql(pMaBN) + "' ";
                mysql = mysql + "                 AND cd.maba = '" + escapeSql(pMaBA) + "' ";
                mysql = mysql +                 mywhere2;
                mysql = mysql +                 mywhere4;
                // Services without a positive price are left out here and in getYLenhTT50, so the
                // two queries list the same services.
                mysql = mysql + "             AND COALESCE(cd.dongia, 0) > 0  ";
                mysql = mysql + "         ) as ls ";
                mysql = mysql + "          LEFT JOIN current.dmcls dmls ON ls.macls = dmls.macls ";
                mysql = mysql + " GROUP BY ls.macls,  dmls.tencls, dmls.dvt,  ls.dongia , dmls.kho, dmls.maloai ";
                mysql = mysql + " ";
                
                tbl = GetTable(mysql);

                string mynewcol = "";
                string mynewcolChot = "";
                DateTime tuNgay = pNgayNV;
                // Day columns are only added when rows exist; an empty result keeps just the 10
                // fixed columns, which makes the caller's day count 0.
                if (tbl.Rows.Count > 0)
                {
                    mynewcol = tuNgay.Year.ToString() + tuNgay.Month.ToString().PadLeft(2, Convert.ToChar("0")) + tuNgay.Day.ToString().PadLeft(2, Convert.ToChar("0"));
                    mynewcolChot = "t" + tuNgay.Year.ToString() + tuNgay.Month.ToString().PadLeft(2, Convert.ToChar("0")) + tuNgay.Day.ToString().PadLeft(2, Convert.ToChar("0"));

                    // The first day pair is always added, so the table has at least one day even
                    // when pSoNgayDT is 0 or 1. The loop then adds pSoNgayDT − 1 more pairs.
                    tbl.Columns.Add(mynewcol, Type.GetType("System.Double"));
                    tbl.Columns.Add(mynewcolChot, Type.GetType("System.Double"));

                    for (int n = 1; n < pSoNgayDT; n++)
                    {
                        tuNgay = tuNgay.AddDays(1);
                        mynewcol = tuNgay.Year.ToString() + tuNgay.Month.ToString().PadLeft(2, Convert.ToChar("0")) + tuNgay.Day.ToString().PadLeft(2, Convert.ToChar("0"));
                        tbl.Columns.Add(mynewcol, Type.GetType("System.Double"));
                        tbl.Columns[mynewcol].DefaultValue = 0;

                        mynewcolChot = "t" + tuNgay.Year.ToString() + tuNgay.Month.ToString().PadLeft(2, Convert.ToChar("0")) + tuNgay.Day.ToString().PadLeft(2, Convert.ToChar("0"));
                        tbl.Columns.Add(mynewcolChot, Type.GetType("System.Double"));
                        tbl.Columns[mynewcolChot].DefaultValue = 0;
                    }
                }

                // tong and thanhtien are added after the day columns and default to 0, so the
                // caller can add into them without a null check.
                tbl.Columns.Add("tong", Type.GetType("System.Double"));
                tbl.Columns["tong"].DefaultValue = 0;

                tbl.Columns.Add("thanhtien", Type.GetType("System.Double"));
                tbl.Columns["thanhtien"].DefaultValue = 0;

                tbl.AcceptChanges();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return tbl;
        }

        /// <summary>
        /// Returns one row per item, price, day, TMO mark and kho, and one row per service, price,
        /// ngaykcb and kho, with net quantity and amount. It uses the same filters as
        /// getCongKhaiTT50.
        /// </summary>
        private System.Data.DataTable getYLenhTT50(string pMaDV, string pMaBN, string pMaBA, int pToaCon, string pMaCon, int pNgayBD, int pNgayKT, int pTaiKhoa)
        {
            string mysql = "";
            string myqry = "";

            string mywhere1 = "";
            string mywhere2 = "";
            string mywhere3 = "";
            string mywhere4 = "";

            // Same TMO rule as in getCongKhaiTT50, read again from the nt.phieucktmo setting.
            int iTamung = Convert.ToInt16(LibraryApp.ClsThamSo.GetThamSo("nt.phieucktmo"));
            string streTamung = "";
            if (iTamung == 1)
            {
                streTamung = "";
            }
            else
            {
                streTamung = " AND coalesce(ct.kyhieu, '') != 'TMO' ";
            }

            if (pTaiKhoa == 0)
            {
                mywhere1 = "";
                mywhere2 = "";
                mywhere3 = "";
                mywhere4 = "";
            }
            else
            {
                mywhere1 = " AND cast(to_char(ngayhd, 'yyyyMMdd') as numeric) >= " + pNgayBD.ToString() + " AND cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString();
                mywhere2 = " AND cast(to_char(ngaykcb, 'yyyyMMdd') as numeric) >= " + pNgayBD.ToString() + " AND cast(to_char(ngaykcb, 'yyyyMMdd') as numeric) <= " + pNgayKT.ToString();
                if (pTaiKhoa == 2)
                {
                    mywhere3 = "";
                    mywhere4 = "";
                }
                else
                {
                    mywhere3 = " AND COALESCE(ct.madv,'') = '" + escapeSql(pMaDV) + "' ";
                    mywhere4 = " AND COALESCE(cd.madv,'') = '" + escapeSql(pMaDV) + "' ";
                }
            }

            if (pToaCon == 1) myqry = " AND coalesce(macon, '') = '" + escapeSql(pMaCon) + "' ";

            System.Data.DataTable tbl = new System.Data.DataTable();
            try
            {
                mysql = "";
                mysql += " SELECT ct.mahh, ct.giaban as dongia, ";
                mysql += "     COALESCE(ct.kyhieu,'') as kyhieu, cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, ";
                mysql += "     cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as tngayhd, ";
                // Net quantity is the xbb movements minus the nkt, tto and ttt movements. Example:
                // 5 issued and 2 returned give 3.
                mysql += "     (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt'  or loaixn='tto' or loaixn='ttt' then soluong else 0 end)) as soluong,";
                // Amounts on TMO rows are left out of the net amount, but their quantities still
                // count.
                mysql += "     (sum(case when loaixn='xbb' and COALESCE(ct.kyhieu,'') !='TMO' then thanhtien else 0 end) - sum(case when (loaixn='nkt'  or loaixn='tto' or loaixn='ttt') and COALESCE(ct.kyhieu,'') !='TMO' then thanhtien else 0 end)) as thanhtien,";
                mysql += "     hh.kho";
                mysql += " FROM current.pshdxn ct ";
                mysql += " \tLEFT JOIN current.dmdoituong dt ON ct.madt = dt.madt";
                mysql += "    LEFT JOIN current.dmthuoc hh ON ct.mahh = hh.mahh ";
                mysql += " WHERE ct.noitru = 1  AND coalesce(ct.xoa,0) = 0 ";
                mysql += "     AND mabn = '" + escapeSql(pMaBN) + "'";
                mysql += "     AND makh = '" + escapeSql(pMaBA) + "' " + streTamung;
                mysql += mywhere1;
                mysql += mywhere3;
                mysql += myqry;
                // Grouping uses the raw ngayhd value, so several rows can carry the same yyyyMMdd
                // text. The caller adds them into one cell.
                mysql += " GROUP BY ct.mahh, ct.giaban, ngayhd, COALESCE(ct.kyhieu,''), ct.giabhyt, hh.kho";

                mysql += " UNION ALL ";

                // Under UNION ALL the columns take the names of the first SELECT, so service rows
                // are read by the caller as mahh and ngayhd too.
                mysql += "  SELECT cd.macls, cd.dongia, ";
                // Services get an empty mark, so the caller always computes an amount for them.
                mysql += "     '' as kyhieu, cast(to_char(cd.ngaykcb, 'yyyyMMdd') as numeric) as ngaykcb,";
                mysql += "     cast(to_char(cd.ngaykcb, 'yyyyMMdd') as numeric) as tngaykcb,";
                mysql += "     sum(cd.soluong) as soluong,";
                mysql += "     sum(cd.thanhtien) as thanhtien, ";
                mysql += "     cls.kho";
                mysql += " FROM current.chidinhcls cd ";
                mysql += " \tLEFT JOIN current.dmdoituong dt ON cd.madt = dt.madt ";
                mysql += "    LEFT JOIN current.dmcls cls ON cd.macls = cls.macls ";
                mysql +=" WHERE COALESCE(cd.noitru,0) = 1  ";
                mysql +="      AND COALESCE(cd.xoa,0) = 0  ";
                mysql +="      AND cd.mabn = '" + escapeSql(pMaBN) + "'   ";
                mysql +="      AND cd.maba = '" + escapeSql(pMaBA) + "'";
                mysql += mywhere2;
                mysql += mywhere4;
                mysql +="      AND COALESCE(cd.dongia, 0) > 0 ";
                mysql +=" GROUP BY cd.macls,cd.dongia, cd.ngaykcb,cls.kho";
                tbl = GetTable(mysql);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return tbl;
        }

        /// <summary>
        /// Parses the value's text as a double in the current culture and rounds it to 2 decimals.
        /// Null, unparsable text or any other failure gives 0. Example: "3.14159" gives 3.14.
        /// </summary>
        private double convertDouble(Object value)
        {
            double myret = 0;
            try
            {
                string dgh = value != null ? value.ToString() : null;
                if (dgh == null) { dgh = ""; }
                myret = Math.Round(double.Parse(dgh), 2);
            }
            catch
            {
            }

            return myret;
        }

        /// <summary>
        /// Returns advances plus receipts plus discounts minus payouts from current.congno for one
        /// patient and record, ignoring deleted rows.
        /// </summary>
        private double GetTongThu(string pMaBN, string pMaBA)
        {
            string mysql = "";
            mysql = "";
            string d = "";
            // In SQL a sum over no rows is null, and null in any term makes the whole result null.
            // That comes back as DBNull and is turned into 0 below.
            mysql = "select sum(tamung) + sum(thu) + sum(miengiam) - sum(chi) from current.congno cn " +
               " where mabn ='" + escapeSql(pMaBN) + "' and maba ='" + escapeSql(pMaBA) + "' and coalesce(xoa,0) = 0 ";
            double tk;

            object value = GetOneValue(mysql);
            object sl = (value == DBNull.Value) ? 0 : value;
            tk = Convert.ToDouble(sl);

            return tk;
        }

        /// <summary>
        /// Returns true only when tinhtrangvv of the record's row with namvien 1 reads "1". No row,
        /// an empty value or any other value gives false.
        /// </summary>
        public bool getTinhTrangCC(string pMaBN, string pMaBA, string pMaKB)
        {
            bool kq = false;
            string strTTVV = "";
            try
            {
                strTTVV = getTinhTrangCapCuu(pMaBN, pMaBA, pMaKB);
                switch (strTTVV)
                {
                    case "0":
                        kq = false;
                        break;
                    case "1":
                        kq = true;
                        break;
                    default:
                        kq = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return kq;
        }

        /// <summary>
        /// Returns true when the record's makq is empty, "01" or "02". A missing row also reads as
        /// empty and gives true.
        /// </summary>
        public bool SoNgayDT_TT15(string pMaBN, string pMaBA, string pMaKB)
        {
            bool isconm = false;
            string strketqua = "";
            string strxutri = "";
            try
            {
                strketqua = getKetQua(pMaBN, pMaBA, pMaKB);
                strxutri = getXuTri(pMaBN, pMaBA, pMaKB);

                switch (strketqua)
                {
                    case "":
                        isconm = true;
                        break;
                    case "01":
                    case "02":
                        isconm = true;
                        break;
                    default:
                        isconm = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return isconm;
        }

        /// <summary>
        /// Returns true only when the cong values looked up for the record's outcome and treatment
        /// codes add up to exactly 2. Missing codes count as 0.
        /// </summary>
        public bool SoNgayDT_TT39_TT_BYT(string pMaBN, string pMaBA, string pMaKB)
        {
            bool isconm = false;
            int mytong = 0;
            try
            {
                mytong = getKetQua_Xutri(pMaBN, pMaBA, pMaKB);
                switch (mytong)
                {
                    case 0:
                    case 1:
                        isconm = false;
                        break;
                    case 2:
                        isconm = true;
                        break;
                    default:
                        isconm = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return isconm;
        }

        #region Private Method

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal, e.g. a'b
        /// becomes a''b. Null is returned as null, which adds nothing when concatenated.
        /// </summary>
        private string escapeSql(string value)
        {
            if (value == null) return null;
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Reads tinhtrangvv from the record's undeleted row with namvien 1. A null or DBNull
        /// result becomes an empty string, so callers get "" when no row is found.
        /// </summary>
        private string getTinhTrangCapCuu(string pMaBN, string pMaBA, string pMaKB)
        {
            string mysql = "";
            string kq = "";
            try
            {
                mysql = " SELECT tinhtrangvv ";
                mysql += " FROM current.bnnoitru ";
                mysql += " WHERE mabn = '" + escapeSql(pMaBN) + "'";
                mysql += "  AND maba = '" + escapeSql(pMaBA) + "'";
                mysql += "  AND makb = '" + escapeSql(pMaKB) + "'";
                mysql += "  AND COALESCE(namvien,0) = 1";
                mysql += "  AND COALESCE(xoa,0) = 0";

                mysql = (mysql != null) ? mysql : "";
                kq = GetOneValue(mysql)?.ToString() ?? "";
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return kq;
        }

        /// <summary>
        /// Reads makq for the record; a missing row or null value becomes "".
        /// </summary>
        private string getKetQua(string pMaBN, string pMaBA, string pMaKB)
        {
            string mysql = "";
            string kq = "";
            try
            {
                mysql = " SELECT makq ";
                mysql += " FROM current.bnnoitru ";
                mysql += " WHERE mabn = '" + escapeSql(pMaBN) + "'";
                mysql += "  AND maba = '" + escapeSql(pMaBA) + "'";
                mysql += "  AND makb = '" + escapeSql(pMaKB) + "'";
                mysql += "  AND COALESCE(xoa,0) = 0";


                mysql = (mysql != null) ? mysql : "";
                kq = GetOneValue(mysql)?.ToString() ?? "";
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return kq;
        }

        /// <summary>
        /// Reads maxt for the record; a missing row or null value becomes "".
        /// </summary>
        private string getXuTri(string pMaBN, string pMaBA, string pMaKB)
        {
            string mysql = "";
            string kq = "";
            try
            {
                mysql = " SELECT maxt ";
                mysql += " FROM current.bnnoitru ";
                mysql += " WHERE mabn = '" + escapeSql(pMaBN) + "'";
                mysql += "  AND maba = '" + escapeSql(pMaBA) + "'";
                mysql += "  AND makb = '" + escapeSql(pMaKB) + "'";
                mysql += "  AND COALESCE(xoa,0) = 0";

                mysql = (mysql != null) ? mysql : "";
                kq = GetOneValue(mysql)?.ToString() ?? "";
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return kq;
        }

        /// <summary>
        /// Adds the cong values of the record's makq and maxt codes from their lookup tables, using
        /// left joins so a missing code counts as 0.
        /// </summary>
        private int getKetQua_Xutri(string pMaBN, string pMaBA, string pMaKB)
        {
            string mysql = "";
            int kq = 0;
            try
            {
                mysql += " SELECT COALESCE(kq.cong, 0) + COALESCE(xt.cong, 0) as ketqua ";
                mysql += " FROM current.bnnoitru nt ";
                mysql += "     LEFT JOIN current.dmketqua kq ON nt.makq = kq.makq ";
                mysql += "    LEFT JOIN current.dmxutri xt ON nt.maxt = xt.maxt ";
                mysql += " WHERE mabn = '" + escapeSql(pMaBN) + "' ";
                mysql += "  AND maba = '" + escapeSql(pMaBA) + "' ";
                mysql += "  AND makb = '" + escapeSql(pMaKB) + "' ";
                mysql += "  AND COALESCE(xoa,0) = 0 ";

                // The "0" prefix makes a missing row or null result parse as 0, and "2" becomes
                // "02", which is 2.
                kq = Convert.ToInt16("0" + GetOneValue(mysql)?.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return kq;
        }
        #endregion

    }
}
