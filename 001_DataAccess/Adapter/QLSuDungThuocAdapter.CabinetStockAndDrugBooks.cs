/*
 * Builds the report tables behind a unit's inpatient drug records: the stock movement of one
 * cabinet for a period, a drug book that turns each patient into a row and each drug into a
 * column, flat summary rows, and a grid of drug lines with one column per day. Each query reads
 * the period fields strThang and strNam. CheckKetChuyen picks the table family: the c_ tables when
 * it returns false, the s_ tables otherwise. GetSoThuoc calls GetThuocCongKhai to build the empty
 * grid of patients by drug labels, then GetYLenh for net quantities per patient and drug, and adds
 * each quantity into the matching cell and into "tong". The two helpers must build the drug label
 * with the same SQL expression, because the label text is the column name used to match.
 */
using System;
using System.Data;

namespace DataAccess.Adapter
{
    public partial class QLSuDungThuocAdapter : PgFunctions
    {
        /// <summary>
        /// Returns the stock lines of the cabinet in strTuTruc for strThang/strNam: opening, in,
        /// out, closing, price, lot and expiry, with group and store names joined in. The table
        /// family is chosen from strThangLV, but the rows are filtered by strThang and strNam.
        /// </summary>
        public DataTable GetTonKhoTuTruc()
        {
            string lSQL;
            string pTableKT;
            // CheckKetChuyen returning false selects the c_ stock table, anything else the s_
            // table; the rest of the query is the same for both.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                pTableKT = oTableName.tbl_c_pstonkho;
            }
            else
            {
                pTableKT = oTableName.tbl_s_pstonkho;
            }
            string pTableMaster = oTableName.tbl_dmthuoc;
            string pTableKho = oTableName.tbl_dmkhoql;
            string pTableLoaiKho = oTableName.tbl_dmloaikhoql;
            string pTableNhom = oTableName.tbl_dmnhomsp;
            // A "0" is put in front so that an empty parameter parses as 0 and "3" parses as "03",
            // which is 3; a value that is not made of digits makes int.Parse throw.
            int intTenHH = int.Parse("0" + LibraryApp.ClsThamSo.GetThamSo("duoc.tenthuoc"));
            // The first item of the tuple from getTenHH is placed in the select list as raw SQL
            // text, so it must be a valid expression over the aliases tk and hh.
            string strTenHH = this.getTenHH(intTenHH).Item1.ToString();

            // Zero quantities are returned as NULL so that the grid shows them blank. thanhtien is
            // closing stock times giavat rounded to whole units, e.g. 3 × 12500.4 = 37501.2, which
            // gives 37501. Rows whose opening, in and out are all zero or null are dropped, so
            // items with nothing but a closing balance do not appear. Rows are sorted by the raw
            // drug name, not by the configured label.
            lSQL = " SElECT tk.mahh, " + strTenHH + " as tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                   " hh.kho, khoql.diengiai as tenkho, hh.khoql, hh.maloai, " +
                   " tk.giavat, tk.giavat as dongia, tk.giaxuat, tk.handung, case when tk.tondau = 0 then null else tk.tondau end as tondau, tk.solo, " +
                   " case when tk.nhap = 0 then null else tk.nhap end as nhap, " +
                   " case when tk.xuat = 0 then null else tk.xuat end as xuat, " +
                   " case when tk.toncuoi = 0 then null else tk.toncuoi end as toncuoi, " +
                   " round(tk.toncuoi*tk.giavat,0) as thanhtien " +
                   " FROM " + pTableKT + " tk " +
                   " LEFT JOIN " + pTableMaster + " hh ON tk.mahh = hh.mahh " +
                   " LEFT JOIN " + pTableLoaiKho + " khoql ON hh.kho = khoql.kho " +
                   " LEFT JOIN " + pTableNhom + " nh ON hh.manhom = nh.manhom " +
                   " WHERE COALESCE(tk.xoa,0) = 0 " +
                   "      AND tk.thangkt = '" + SqlText(strThang) + "' " +
                   "      AND tk.namkt = '" + SqlText(strNam) + "' " +
                   "      AND tk.madv = '" + SqlText(strTuTruc) + "' " +
                   "       AND (COALESCE(tondau,0.00) > 0.00 OR COALESCE(nhap,0.00) > 0.00 OR " +
                   "  COALESCE(xuat,0.00) > 0.00) " +
                   " ORDER BY hh.tenhh, hh.khoql ";
            // Every filter value goes through SqlText before it is placed between quotes.
            DataTable lTable = GetTable(lSQL);
            return lTable;
        }

        /// <summary>
        /// Builds the empty drug book for unit pMaDV over the whole period. Each row is an
        /// inpatient with name, birth year split into male (nam) and female (nu) columns, and
        /// admission date. There is one Double column per distinct drug label, plus "tong", and the
        /// values are left for GetSoThuoc to fill.
        /// </summary>
        private DataTable GetThuocCongKhai(string pMaDV, int pToaMo, int pTongHop, int pTruTra, int pTuTruc)  //Tạo table thuốc
        {
            string lSQL, pTableCT, pSSoi, pTableDMBN, pTableMaster, pTablePhong, pTableBN, pTableDM;
            string pNgayCT = "";
            string pTongHopSQL = "";
            string pTruTraSQL = "";
            string pTuTrucSQL = "";

            // Only pTableCT, pTableBN and the master tables are used in the queries below; the
            // same c_/s_ choice is repeated in each method.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                pTableCT = oTableName.tbl_c_pshdxn;
                pTableDM = oTableName.tbl_c_psdangky;
                pTablePhong = oTableName.tbl_c_chuyenphong;
                pTableBN = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                pTableCT = oTableName.tbl_s_pshdxn;
                pTableDM = oTableName.tbl_s_psdangky;
                pTablePhong = oTableName.tbl_s_chuyenphong;
                pTableBN = oTableName.tbl_s_bnnoitru;
            }

            pTableMaster = oTableName.tbl_dmthuoc;
            pTableDMBN = oTableName.tbl_dmbenhnhan;



            // pToaMo == 1 keeps every line; any other value keeps only lines whose kyhieu is null
            // or empty.
            if (pToaMo == 1)
                pNgayCT = "";
            else
                pNgayCT = " AND coalesce(hd.kyhieu, '') = '' ";

            // -1 means no dain filter, 0 means not-yet (null counts as 0), 1 means done. Any other
            // value leaves the filter empty, which has the same effect as -1.
            if (pTongHop == -1)
                pTongHopSQL = "";
            else if (pTongHop == 0)
                pTongHopSQL = " AND coalesce(hd.dain, 0) = 0 ";
            else if (pTongHop == 1)
                pTongHopSQL = " AND coalesce(hd.dain, 0) = 1 ";

            // With 1, lines of type 'nkt' are allowed next to 'xbb'; otherwise only 'xbb'.
            if (pTruTra == 1)
                pTruTraSQL = " AND (hd.loaixn = 'xbb' or hd.loaixn = 'nkt') ";
            else
                pTruTraSQL = " AND hd.loaixn = 'xbb' ";

            // With pTuTruc == 1, lines marked toatutruc are included; otherwise only lines where
            // it is null or 0.
            if (pTuTruc == 1)
                pTuTrucSQL = "";
            else
                pTuTrucSQL = " AND coalesce(hd.toatutruc, 0) = 0 ";


            // The label layout parameter is parsed as Int16 with a "0" prefix, so an empty value
            // becomes 0 and a value above 32767 throws an OverflowException.
            int intTenHH = Int16.Parse("0" + LibraryApp.ClsThamSo.GetThamSo("soth.tenhh"));
            string strTenHH = "";
            string ssMaHH = "";
            // For this one configured code, every label is prefixed with the drug code in
            // brackets, e.g. "[M01]" in front of the name.
            if (LibraryApp.ClsThamSo.GetThamSo("mabvbh").Trim() == "84006")
            {
                ssMaHH = "'[' || hd.mahh || ']' || ";
            }
            // Cases 0 and 1 use the plain name, and case 2 shares its layout with default. E.g.
            // case 3 with tenhh "A", hamluong "500mg" and dvt "vien" gives the final label "A
            // 500mg (vien)" once the unit suffix below is added. GetYLenh builds the same switch,
            // and the two must stay identical or no quantity will find its column.
            switch (intTenHH)
            {
                case 0:
                case 1:
                    strTenHH = ssMaHH + " hh.tenhh ";
                    break;
                case 2:
                    strTenHH = ssMaHH + " COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ') ' ";
                    break;
                case 3:
                    strTenHH = ssMaHH + " COALESCE(hh.tenhh,'') || ' ' || COALESCE(hh.hamluong,'') ";
                    break;
                case 4:
                    strTenHH = ssMaHH + " COALESCE(hh.tenhc,'') || ' ' || COALESCE(hh.hamluong,'') || ' (' || COALESCE(hh.tenhh,'') || ') ' ";
                    break;
                case 5:
                    strTenHH = ssMaHH + " COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ' ' || COALESCE(hh.hamluong,'') || ') ' ";
                    break;
                default:
                    strTenHH = ssMaHH + " COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ') ' ";
                    break;
            }

            // Gives one row per distinct drug label among the unit's inpatient lines in the
            // period, ordered by store, group and label. In PostgreSQL, || with a NULL operand
            // yields NULL, so a drug with no dvt has a NULL label.
            lSQL = " SELECT DISTINCT hh.kho, hh.manhom, hd.mahh, " + strTenHH + " ||' (' || hh.dvt ||')' as tenhh " +
                   " FROM " + pTableCT + " hd " +
                   " LEFT JOIN " + pTableMaster + " hh ON hd.mahh = hh.mahh " +
                   " WHERE hd.noitru = 1 " +
                   " AND hd.xoa = 0 " +
                   "       AND hd.madv = '" + SqlText(pMaDV) + "'" + pTruTraSQL + pNgayCT + pTongHopSQL + pTuTrucSQL +
                   "       AND hd.loaixn = 'xbb' " +
                   "       AND hd.thangkt = '" + SqlText(strThang) + "' " +
                   "       AND hd.namkt = '" + SqlText(strNam) + "' " +
                   " ORDER BY hh.kho, hh.manhom, tenhh ";
            // The patient query that follows is not limited to the period: it takes every patient
            // with namvien = 1 who has any line for this unit in pTableCT. DISTINCT removes the
            // duplicates that come from the join with many lines per patient.
            DataTable lTable = GetTable(lSQL);

            //Tạo cột động
            pSSoi = " SELECT DISTINCT nt.ravien, nt.mabn, nt.maba, bn.holot, bn.ten, bn.holot ||' '|| bn.ten as hoten, " +
                    "        CASE WHEN bn.gioitinh = 1 THEN cast(date_part('year',bn.ngaysinh) as varchar) ELSE '' END as nam, " +
                    "        CASE WHEN bn.gioitinh = 0 THEN cast(date_part('year',bn.ngaysinh) as varchar) ELSE '' END as nu, to_char(nt.ngayvv, 'dd/MM/yyyy') as ngayvv " +
                    "    FROM " + pTableBN + " nt " +
                    "       LEFT JOIN " + pTableDMBN + " bn on nt.mabn = bn.mabn " +
                    "        INNER JOIN " + pTableCT + " hd on nt.mabn = hd.mabn and nt.maba = hd.makh " +
                    "    WHERE nt.namvien = 1 " +
                    "        AND hd.madv = '" + SqlText(pMaDV) + "' ";
            DataTable sTable = GetTable(pSSoi);
            string pName;
            // Drug columns are added only when both queries returned rows; otherwise the result
            // has just the patient fields and "tong".
            if (sTable.Rows.Count > 0 && lTable.Rows.Count > 0)
            {
                foreach (DataRow row in lTable.Rows)
                {
                    // A NULL label comes back as DBNull, whose ToString is empty, so pName becomes
                    // "".
                    pName = row["tenhh"]?.ToString() ?? "";
                    if (!ColumnExists(sTable, pName))
                    {
                        // DefaultValue only affects rows added later; the patient rows already
                        // loaded hold DBNull in the new column, which is why GetSoThuoc treats
                        // DBNull as 0.
                        sTable.Columns.Add(pName, System.Type.GetType("System.Double"));
                        sTable.Columns[pName].DefaultValue = 0;
                        sTable.Columns[pName].Caption = row["tenhh"]?.ToString() ?? "";
                    }

                }
            }

            // "tong" is added in every case, even when there are no patients or no drugs.
            sTable.Columns.Add("tong", System.Type.GetType("System.Double"));
            sTable.Columns["tong"].DefaultValue = 0;
            sTable.Columns["tong"].Caption = "Tổng";

            // The existing rows are set to 0 explicitly because DefaultValue does not reach rows
            // that are already loaded.
            foreach (DataRow row in sTable.Rows)
            {
                row["tong"] = 0;
            }

            // Marks every row Unchanged so that the zeroes written above are not seen as pending
            // edits.
            sTable.AcceptChanges();

            return sTable;
        }

        /// <summary>
        /// Linear scan of the columns with an exact, case-sensitive string comparison; returns
        /// false for a table with no columns.
        /// </summary>
        private bool ColumnExists(DataTable Table, String ColumnName)
        {
            bool Found = false;
            foreach (DataColumn Col in Table.Columns)
                if (Col.ColumnName == ColumnName)
                {
                    Found = true; break;
                }
            return Found;
        }

        /// <summary>
        /// Returns one row per patient (mabn), record (makh) and drug label, with soluong equal to
        /// the sum of 'xbb' quantities minus the sum of 'nkt' quantities. Filters are the same as
        /// in GetThuocCongKhai, so the labels match its column names.
        /// </summary>
        private DataTable GetYLenh(string pMaDV, int pToaMo, int pTongHop, int pTruTra, int pTuTruc)
        {
            string lSQL, pTableCT, pTableMaster;
            string pNgayCT = "";
            string pTongHopSQL = "";
            string pTruTraSQL = "";
            string pTuTrucSQL = "";

            // These flag translations repeat those in GetThuocCongKhai and must match them, or
            // quantities will come from lines that have no column.
            if (pToaMo == 1)
                pNgayCT = "";
            else
                pNgayCT = " AND coalesce(hd.kyhieu, '') = '' ";

            if (pTongHop == -1)
                pTongHopSQL = "";
            else if (pTongHop == 0)
                pTongHopSQL = " AND coalesce(hd.dain, 0) = 0 ";
            else if (pTongHop == 1)
                pTongHopSQL = " AND coalesce(hd.dain, 0) = 1 ";

            if (pTruTra == 1)
                pTruTraSQL = " AND (hd.loaixn = 'xbb' or hd.loaixn = 'nkt') ";
            else
                pTruTraSQL = " AND hd.loaixn = 'xbb' ";

            if (pTuTruc == 1)
                pTuTrucSQL = "";
            else
                pTuTrucSQL = " AND coalesce(hd.toatutruc, 0) = 0 ";

            // The table choice follows strThang here, the same field GetThuocCongKhai uses, so
            // both halves of a drug book read the same table family.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                pTableCT = oTableName.tbl_c_pshdxn;
            }
            else
            {
                pTableCT = oTableName.tbl_s_pshdxn;
            }
            pTableMaster = oTableName.tbl_dmthuoc;

            int intTenHH = Int16.Parse("0" + LibraryApp.ClsThamSo.GetThamSo("soth.tenhh"));
            string strTenHH = "";
            string ssMaHH = "";
            if (LibraryApp.ClsThamSo.GetThamSo("mabvbh").Trim() == "84006")
            {
                ssMaHH = "'[' || hd.mahh || ']' || ";
            }
            switch (intTenHH)
            {
                case 0:
                case 1:
                    strTenHH = ssMaHH + " hh.tenhh ";
                    break;
                case 2:
                    strTenHH = ssMaHH + " COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ') ' ";
                    break;
                case 3:
                    strTenHH = ssMaHH + " COALESCE(hh.tenhh,'') || ' ' || COALESCE(hh.hamluong,'') ";
                    break;
                case 4:
                    strTenHH = ssMaHH + " COALESCE(hh.tenhc,'') || ' ' || COALESCE(hh.hamluong,'') || ' (' || COALESCE(hh.tenhh,'') || ') ' ";
                    break;
                case 5:
                    strTenHH = ssMaHH + " COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ' ' || COALESCE(hh.hamluong,'') || ') ' ";
                    break;
                default:
                    strTenHH = ssMaHH + " COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ') ' ";
                    break;
            }

            // When pTruTra is not 1, only 'xbb' lines pass the filter and the 'nkt' sum is 0. When
            // it is 1, returns are subtracted, e.g. 10 issued and 3 returned give 7. The GROUP BY
            // lists the output alias tenhh and the unqualified dvt.
            lSQL = " SELECT mabn, makh, hd.mahh, " + strTenHH + " ||' (' || hh.dvt ||')' as tenhh , hh.tenhc, hh.hamluong, " +
                   "      (sum(case when loaixn='xbb' then soluong else 0.0 end) - sum(case when loaixn='nkt' then soluong else 0.0 end)) as soluong" +
                   " FROM " + pTableCT + " hd " +
                   " LEFT JOIN " + pTableMaster + " hh ON hd.mahh = hh.mahh " +
                   " WHERE noitru = 1 AND hd.xoa = 0 " +
                   "      AND hd.madv = '" + SqlText(pMaDV) + "'" + pTruTraSQL + pNgayCT + pTongHopSQL + pTuTrucSQL +
                   "     AND hd.thangkt = '" + SqlText(strThang) + "' " +
                   "     AND hd.namkt = '" + SqlText(strNam) + "' " +
                   " GROUP BY mabn, makh, hd.mahh, tenhh, dvt, hh.tenhc, hh.hamluong ";
            // The filter that follows drops rows whose net quantity is 0 or negative, such as 5
            // issued and 5 returned. ToTable then copies only the visible rows into a new table.
            DataTable lTable = GetTable(lSQL);

            lTable.DefaultView.RowFilter = "soluong > 0.0 ";

            DataTable pTable = lTable.DefaultView.ToTable();
            return pTable;
        }

        /// <summary>
        /// Same as the period version of GetThuocCongKhai, but drug labels come only from lines
        /// whose ngayhd lies between iTuNgay and iDenNgay. The patient rows are not limited by
        /// date.
        /// </summary>
        private DataTable GetThuocCongKhai(string pMaDV, int iTuNgay, int iDenNgay, int pToaMo, int pTongHop, int pTruTra, int pTuTruc)  //Tạo table thuốc
        {
            string lSQL, pTableCT, pSSoi, pTableMaster, pTableDMBN, pTablePhong, pTableBN, pTableDM;
            string pNgayCT = "";
            string pTongHopSQL = "";
            string pTruTraSQL = "";
            string pTuTrucSQL = "";
            if (pToaMo == 1)
                pNgayCT = "";
            else
                pNgayCT = " AND coalesce(hd.kyhieu, '') = '' ";

            if (pTongHop == -1)
                pTongHopSQL = "";
            else if (pTongHop == 0)
                pTongHopSQL = " AND coalesce(hd.dain, 0) = 0 ";
            else if (pTongHop == 1)
                pTongHopSQL = " AND coalesce(hd.dain, 0) = 1 ";

            if (pTruTra == 1)
                pTruTraSQL = " AND (hd.loaixn = 'xbb' or hd.loaixn = 'nkt') ";
            else
                pTruTraSQL = " AND hd.loaixn = 'xbb' ";

            if (pTuTruc == 1)
                pTuTrucSQL = "";
            else
                pTuTrucSQL = " AND coalesce(hd.toatutruc, 0) = 0 ";

            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                pTableCT = oTableName.tbl_c_pshdxn;
                pTableDM = oTableName.tbl_c_psdangky;
                pTablePhong = oTableName.tbl_c_chuyenphong;
                pTableBN = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                pTableCT = oTableName.tbl_s_pshdxn;
                pTableDM = oTableName.tbl_s_psdangky;
                pTablePhong = oTableName.tbl_s_chuyenphong;
                pTableBN = oTableName.tbl_s_bnnoitru;
            }

            pTableMaster = oTableName.tbl_dmthuoc;
            pTableDMBN = oTableName.tbl_dmbenhnhan;


            int intTenHH = Int16.Parse("0" + LibraryApp.ClsThamSo.GetThamSo("soth.tenhh"));
            string strTenHH = "";
            string ssMaHH = "";
            if (LibraryApp.ClsThamSo.GetThamSo("mabvbh").Trim() == "84006")
            {
                ssMaHH = "'[' || hd.mahh || ']' || ";
            }
            switch (intTenHH)
            {
                case 0:
                case 1:
                    strTenHH = ssMaHH + " hh.tenhh ";
                    break;
                case 2:
                    strTenHH = ssMaHH + " COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ') ' ";
                    break;
                case 3:
                    strTenHH = ssMaHH + " COALESCE(hh.tenhh,'') || ' ' || COALESCE(hh.hamluong,'') ";
                    break;
                case 4:
                    strTenHH = ssMaHH + " COALESCE(hh.tenhc,'') || ' ' || COALESCE(hh.hamluong,'') || ' (' || COALESCE(hh.tenhh,'') || ') ' ";
                    break;
                case 5:
                    strTenHH = ssMaHH + " COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ' ' || COALESCE(hh.hamluong,'') || ') ' ";
                    break;
                default:
                    strTenHH = ssMaHH + " COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ') ' ";
                    break;
            }

            // ngayhd is turned into a yyyyMMdd number and compared with iTuNgay and iDenNgay, so
            // both ends are inclusive and the bounds must use the same eight-digit layout. Being
            // ints, the bounds are added to the SQL without quotes.
            lSQL = " SELECT DISTINCT hh.kho, hh.manhom, hd.mahh, " + strTenHH + " ||' (' || hh.dvt ||')' as tenhh " +
                   " FROM " + pTableCT + " hd " +
                   " LEFT JOIN " + pTableMaster + " hh ON hd.mahh = hh.mahh " +
                   " WHERE hd.noitru = 1 " +
                   " AND current.isnull(hd.xoa,0) = 0 " +
                   "       AND hd.madv = '" + SqlText(pMaDV) + "'" + pTruTraSQL + pNgayCT + pTongHopSQL + pTuTrucSQL +
                   "       AND hd.loaixn = 'xbb' " +
                   "       AND hd.thangkt = '" + SqlText(strThang) + "' " +
                   "       AND hd.namkt = '" + SqlText(strNam) + "' " +
                   "       AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + iTuNgay + " " +
                   "       AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + iDenNgay + " " +
                   " ORDER BY hh.kho, hh.manhom, tenhh ";
            // Apart from the date bounds, the patient query and the column building match the
            // period version, including the case where no drug columns are added when either table
            // is empty.
            DataTable lTable = GetTable(lSQL);

            //Tạo cột động
            pSSoi = " SELECT DISTINCT nt.ravien, nt.mabn, nt.maba, bn.holot, bn.ten, bn.holot ||' '|| bn.ten as hoten, " +
                    "        CASE WHEN bn.gioitinh = 1 THEN cast(date_part('year',bn.ngaysinh) as varchar) ELSE '' END as nam, " +
                    "        CASE WHEN bn.gioitinh = 0 THEN cast(date_part('year',bn.ngaysinh) as varchar) ELSE '' END as nu, to_char(nt.ngayvv, 'dd/MM/yyyy') as ngayvv " +
                    "    FROM " + pTableBN + " nt " +
                    "       LEFT JOIN " + pTableDMBN + " bn on nt.mabn = bn.mabn " +
                    "        INNER JOIN " + pTableCT + " hd on nt.mabn = hd.mabn and nt.maba = hd.makh " +
                    "    WHERE nt.namvien = 1 " +
                    "        AND hd.madv = '" + SqlText(pMaDV) + "' ";
            DataTable sTable = GetTable(pSSoi);
            string pName = "";
            // Columns are named by the untrimmed label, and the matching step in the date overload
            // of GetSoThuoc trims both sides before comparing.
            if (sTable.Rows.Count > 0 && lTable.Rows.Count > 0)
            {
                foreach (DataRow row in lTable.Rows)
                {
                    pName = row["tenhh"]?.ToString() ?? "";
                    if (!ColumnExists(sTable, pName))
                    {
                        sTable.Columns.Add(pName, System.Type.GetType("System.Double"));
                        sTable.Columns[pName].DefaultValue = 0;
                        sTable.Columns[pName].Caption = row["tenhh"]?.ToString() ?? "";
                    }

                }
            }


            sTable.Columns.Add("tong", System.Type.GetType("System.Double"));
            sTable.Columns["tong"].DefaultValue = 0;
            sTable.Columns["tong"].Caption = "Tổng";

            foreach (DataRow row in sTable.Rows)
            {
                row["tong"] = 0;
            }
            sTable.AcceptChanges();

            return sTable;
        }

        /// <summary>
        /// The date-range counterpart of GetYLenh: the same net 'xbb' minus 'nkt' quantities per
        /// patient, record and drug label, limited to lines with ngayhd between iTuNgay and
        /// iDenNgay inclusive.
        /// </summary>
        private DataTable GetYLenh(string pMaDV, int iTuNgay, int iDenNgay, int pToaMo, int pTongHop, int pTruTra, int pTuTruc)
        {
            string lSQL, pTableCT, pTableMaster;
            string pNgayCT = "";
            string pTongHopSQL = "";
            string pTruTraSQL = "";
            string pTuTrucSQL = "";
            if (pToaMo == 1)
                pNgayCT = "";
            else
                pNgayCT = " AND coalesce(hd.kyhieu, '') = '' ";

            if (pTongHop == -1)
                pTongHopSQL = "";
            else if (pTongHop == 0)
                pTongHopSQL = " AND coalesce(hd.dain, 0) = 0 ";
            else if (pTongHop == 1)
                pTongHopSQL = " AND coalesce(hd.dain, 0) = 1 ";

            if (pTruTra == 1)
                pTruTraSQL = " AND (hd.loaixn = 'xbb' or hd.loaixn = 'nkt') ";
            else
                pTruTraSQL = " AND hd.loaixn = 'xbb' ";

            if (pTuTruc == 1)
                pTuTrucSQL = "";
            else
                pTuTrucSQL = " AND coalesce(hd.toatutruc, 0) = 0 ";

            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                pTableCT = oTableName.tbl_c_pshdxn;
            }
            else
            {
                pTableCT = oTableName.tbl_s_pshdxn;
            }
            pTableMaster = oTableName.tbl_dmthuoc;

            int intTenHH = Int16.Parse("0" + LibraryApp.ClsThamSo.GetThamSo("soth.tenhh"));
            string strTenHH = "";
            string ssMaHH = "";
            if (LibraryApp.ClsThamSo.GetThamSo("mabvbh").Trim() == "84006")
            {
                ssMaHH = "'[' || hd.mahh || ']' || ";
            }
            switch (intTenHH)
            {
                case 0:
                case 1:
                    strTenHH = ssMaHH + " hh.tenhh ";
                    break;
                case 2:
                    strTenHH = ssMaHH + " COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ') ' ";
                    break;
                case 3:
                    strTenHH = ssMaHH + " COALESCE(hh.tenhh,'') || ' ' || COALESCE(hh.hamluong,'') ";
                    break;
                case 4:
                    strTenHH = ssMaHH + " COALESCE(hh.tenhc,'') || ' ' || COALESCE(hh.hamluong,'') || ' (' || COALESCE(hh.tenhh,'') || ') ' ";
                    break;
                case 5:
                    strTenHH = ssMaHH + " COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ' ' || COALESCE(hh.hamluong,'') || ') ' ";
                    break;
                default:
                    strTenHH = ssMaHH + " COALESCE(hh.tenhc,'') || ' (' || COALESCE(hh.tenhh,'') || ') ' ";
                    break;
            }

            // Null xoa counts as 0 here; the period version compares hd.xoa = 0 directly, which
            // leaves out rows where xoa is null.
            lSQL = " SELECT mabn, makh, hd.mahh, " + strTenHH + " ||' (' || hh.dvt ||')' as tenhh, hh.tenhc, hh.hamluong, " +
                   "      (sum(case when loaixn='xbb' then soluong else 0.0 end) - sum(case when loaixn='nkt' then soluong else 0.0 end)) as soluong " +
                   " FROM " + pTableCT + " hd " +
                   " LEFT JOIN " + pTableMaster + " hh ON hd.mahh = hh.mahh " +
                   " WHERE noitru = 1 AND coalesce(hd.xoa,0) = 0 " +
                   "      AND hd.madv = '" + SqlText(pMaDV) + "'" + pTruTraSQL + pNgayCT + pTongHopSQL + pTuTrucSQL +
                   "     AND hd.thangkt = '" + SqlText(strThang) + "' " +
                   "     AND hd.namkt = '" + SqlText(strNam) + "' " +
                   "     AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + iTuNgay + " " +
                   "     AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + iDenNgay + " " +
                   " GROUP BY mabn, makh, hd.mahh, tenhh, dvt, hh.tenhc, hh.hamluong ";

            DataTable lTable = GetTable(lSQL);

            // As in the period version, only rows with a positive net quantity are kept.
            lTable.DefaultView.RowFilter = "soluong > 0.0";

            DataTable pTable = lTable.DefaultView.ToTable();
            return pTable;
        }
        /// <summary>
        /// Lấy sổ thuốc tổng hợp.
        /// </summary>
        public DataTable GetSoThuoc(string pMaDV, int pToaMo, int pTongHop, int pTruTra, int pTuTruc)
        {
            DataTable lTable = null;
            DataTable pYLenh = null;

            // The grid is built first and the quantities second. The grid's rows come from the
            // patient query and its columns from the drug labels, while the quantity rows carry
            // mabn, makh and the same labels.
            lTable = GetThuocCongKhai(pMaDV, pToaMo, pTongHop, pTruTra, pTuTruc); //Table sổ thuốc
            pYLenh = GetYLenh(pMaDV, pToaMo, pTongHop, pTruTra, pTuTruc); //table y lệnh

            // When either table is empty the grid is returned as built: drug cells hold DBNull and
            // "tong" holds 0.
            if (pYLenh.Rows.Count > 0 && lTable.Rows.Count > 0)
            {
                foreach (DataRow rowYL in pYLenh.Rows)
                {
                    foreach (DataRow row in lTable.Rows)
                    {
                        // A quantity row belongs to a grid row when mabn matches and its makh
                        // equals the grid's maba. Equals on the boxed values also requires both
                        // columns to have the same .NET type.
                        if (rowYL["mabn"].Equals(row["mabn"]) && rowYL["makh"].Equals(row["maba"]))
                        {
                            foreach (DataColumn col in lTable.Columns)
                            {
                                // Each column is checked by name against the quantity's drug
                                // label. A label with no column, or a label that matches mabn,
                                // hoten or another patient field, changes nothing useful, so
                                // labels and patient field names must not overlap.
                                if ((rowYL["tenhh"]?.ToString() ?? "") == col.ColumnName)
                                {
                                    // The cell starts as DBNull on rows loaded before its column
                                    // was added and counts as 0. E.g. DBNull + 7 gives 7, and a
                                    // later row of 2 for the same patient and drug gives 9.
                                    row[col.ColumnName] = Convert.ToDouble(row[col.ColumnName] == DBNull.Value ? 0 : row[col.ColumnName]) +
                                                          Convert.ToDouble(rowYL["soluong"] == DBNull.Value ? 0 : rowYL["soluong"]);
                                    // "tong" collects every quantity added to the row, so for two
                                    // drugs of 7 and 2 it ends at 9.
                                    row["tong"] = Convert.ToDouble(row["tong"] == DBNull.Value ? 0 : row["tong"]) +
                                                  Convert.ToDouble(rowYL["soluong"] == DBNull.Value
                                                      ? 0
                                                      : rowYL["soluong"]);
                                }
                            }
                        }
                    }
                }
            }

            // Accepts the added values so that callers see the table with no pending changes.
            lTable.AcceptChanges();

            return lTable;
        }
        /// <summary>
        /// Lấy sổ thuốc theo ngày.
        /// </summary>
        public DataTable GetSoThuoc(string pMaDV, int iTuNgay, int iDenNgay, int pToaMo, int pTongHop, int pTruTra,
            int pTuTruc)
        {
            DataTable lTable = null;
            DataTable pYLenh = null;

            // Uses the date-range builders; both get the same flags and bounds so that columns and
            // quantities come from the same lines.
            lTable = GetThuocCongKhai(pMaDV, iTuNgay, iDenNgay, pToaMo, pTongHop, pTruTra, pTuTruc); //Table sổ thuốc
            pYLenh = GetYLenh(pMaDV, iTuNgay, iDenNgay, pToaMo, pTongHop, pTruTra, pTuTruc); //table y lệnh

            if (pYLenh.Rows.Count > 0 && lTable.Rows.Count > 0)
            {
                foreach (DataRow rowYL in pYLenh.Rows)
                {
                    foreach (DataRow row in lTable.Rows)
                    {
                        // Matching on patient and record works as in the period overload.
                        if (rowYL["mabn"].Equals(row["mabn"]) && rowYL["makh"].Equals(row["maba"]))
                        {
                            foreach (DataColumn col in lTable.Columns)
                            {
                                // Both names are trimmed before comparing, so the label's trailing
                                // spaces, e.g. from the " hh.tenhh " layout, do not prevent a
                                // match.
                                string ten1 = (rowYL["tenhh"]?.ToString() ?? "").Trim();
                                string ten2 = col.ColumnName.Trim();
                                if (ten1 == ten2)
                                {
                                    // DBNull counts as 0.0 for both the quantity and the cell, so
                                    // the first addition into a new column works.
                                    double iYL = Convert.ToDouble(rowYL["soluong"] == DBNull.Value ? 0.0 : rowYL["soluong"]);
                                    double iCol = Convert.ToDouble(row[col.ColumnName] == DBNull.Value ? 0.0 : row[col.ColumnName]);
                                    row[col.ColumnName] = iCol + iYL;

                                    double iTotal = Convert.ToDouble(row["tong"] == DBNull.Value ? 0.0 : row["tong"]);
                                    row["tong"] = iTotal + iYL;
                                }
                            }

                        }
                    }
                }
            }

            // The returned table has one row per patient, a column for each drug label and "tong"
            // as the row total.
            lTable.AcceptChanges();
            return lTable;
        }

        /// <summary>
        /// Hiển thị sổ thuốc tổng hợp
        /// </summary>
        public DataTable GetSoTongHopThuoc()
        {
            string lSQL, pTableCT, pTableExpense, pTableMaster, pTablePatient, pTableNT;
            // The table family follows strThangLV, while the rows are filtered by strThang and
            // strNam, as in GetTonKhoTuTruc.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                pTableCT = oTableName.tbl_c_pshdxn;
                pTablePatient = oTableName.tbl_c_bnnoitru;
                pTableNT= oTableName.tbl_c_psdangky;
            }
            else
            {
                pTableCT = oTableName.tbl_s_pshdxn;
                pTablePatient = oTableName.tbl_s_bnnoitru;
                pTableNT = oTableName.tbl_s_psdangky;
            }

            pTableExpense = oTableName.tbl_dmthuoc;
            pTableMaster = oTableName.tbl_dmbenhnhan;

            // Returns flat rows per record and drug with patient name and quantity issued ('xbb')
            // in the period. Age is written with a unit suffix from dvttuoi: 1 gives "T", 2 gives
            // "Th", anything else "Ng". It goes into nam when gioitinh is 1 and into nu when it is
            // 0, and is NULL in both for other values. Patient and registration are joined on both
            // the patient code and the record key, and rows are sorted by given name, then family
            // name.
            lSQL = " SElECT hd.makh, hd.mahh, hh.tenhh, " +
                   " bn.holot ||' ' || bn.ten as hoten, " +
                   " CASE WHEN bn.gioitinh = 1 " +
                   "       THEN cast(dk.tuoi as varchar ) || " +
                   "               CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                   "                    WHEN dk.dvttuoi = 2 THEN 'Th' " +
                   "                    ELSE 'Ng' END " +
                   " END as nam , CASE WHEN bn.gioitinh = 0 " +
                   "       THEN cast(dk.tuoi as varchar ) || " +
                   "               CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                   "                    WHEN dk.dvttuoi = 2 THEN 'Th' " +
                   "                    ELSE 'Ng' END " +
                   " END as nu , CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.soluong) ELSE 0.0 END as soluong " +
                   " FROM " + pTableCT + " hd " +
                   " LEFT JOIN " + pTableExpense + " hh ON hd.mahh = hh.mahh " +
                   " LEFT JOIN " + pTablePatient + " nt ON hd.mabn = nt.mabn and hd.makh = nt.maba " +
                   " LEFT JOIN " + pTableNT + " dk ON nt.mabn = dk.mabn and nt.makb = dk.makb " +
                   " LEFT JOIN " + pTableMaster + " bn ON nt.mabn = bn.mabn " +
                   " WHERE hd.loaixn = 'xbb' " +
                   "      AND hd.xoa = 0 " +
                   "      AND hd.noitru = 1 " +
                   "       AND hd.thangkt = '" + SqlText(strThang) + "' " +
                   "      AND hd.namkt = '" + SqlText(strNam) + "' " +
                   " GROUP BY hd.makh, hd.mahh, hh.tenhh, " +
                   "      bn.holot, bn.ten, bn.gioitinh , " +
                   "      dk.tuoi, dk.dvttuoi, hd.loaixn " +
                   " ORDER BY bn.ten, bn.holot ";


            // No pivoting is done; the caller gets one row per group from the GROUP BY.
            DataTable lTable = GetTable(lSQL);
            return lTable;
        }

        /// <summary>
        /// Hiển thị sổ thuốc tổng hợp
        /// </summary>
        public DataTable GetSoTongHopThuoc(int pTuNgay, int pDenNgay)
        {
            // Works like the period overload but adds inclusive yyyyMMdd bounds on ngayhd. The
            // patient join uses only makh = maba and the registration join only makb, so these
            // keys alone must identify the rows.
            string lSQL, pTableCT, pTableExpense, pTableMaster, pTablePatient, pTableNT;
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                pTableCT = oTableName.tbl_c_pshdxn;
                pTablePatient = oTableName.tbl_c_bnnoitru;
                pTableNT = oTableName.tbl_c_psdangky;
            }
            else
            {
                pTableCT = oTableName.tbl_s_pshdxn;
                pTablePatient = oTableName.tbl_s_bnnoitru;
                pTableNT = oTableName.tbl_s_psdangky;
            }

            pTableExpense = oTableName.tbl_dmthuoc;
            pTableMaster = oTableName.tbl_dmbenhnhan;

            // Null xoa and noitru are handled inside the SQL before the comparisons.
            lSQL = " SElECT hd.makh, hd.mahh, hh.tenhh, " +
                   " bn.holot ||' ' || bn.ten as hoten, " +
                   " CASE WHEN bn.gioitinh = 1 " +
                   "       THEN cast(dk.tuoi as varchar ) || " +
                   "               CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                   "                    WHEN dk.dvttuoi = 2 THEN 'Th' " +
                   "                    ELSE 'Ng' END " +
                   " END as nam , CASE WHEN bn.gioitinh = 0 " +
                   "       THEN cast(dk.tuoi as varchar ) || " +
                   "               CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                   "                    WHEN dk.dvttuoi = 2 THEN 'Th' " +
                   "                    ELSE 'Ng' END " +
                   " END as nu , CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.soluong) ELSE 0.0 END as soluong " +
                   " FROM " + pTableCT + " hd " +
                   " LEFT JOIN " + pTableExpense + " hh ON hd.mahh = hh.mahh " +
                   " LEFT JOIN " + pTablePatient + " nt ON hd.makh = nt.maba " +
                   " LEFT JOIN " + pTableNT + " dk ON nt.makb= dk.makb " +
                   " LEFT JOIN " + pTableMaster + " bn ON nt.mabn = bn.mabn " +
                   " WHERE hd.loaixn = 'xbb' " +
                   "       AND current.isnull(hd.xoa,0) = 0 " +
                   "       AND current.isnull(hd.noitru,0) = 1 " +
                   "       AND hd.thangkt = '" + SqlText(strThang) + "' " +
                   "      AND hd.namkt = '" + SqlText(strNam) + "' " +
                   "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay + " " +
                   "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay + " " +
                   " GROUP BY hd.makh, hd.mahh, hh.tenhh, " +
                   "      bn.holot, bn.ten, bn.gioitinh , " +
                   "      dk.tuoi, dk.dvttuoi, hd.loaixn " +
                   " ORDER BY bn.ten, bn.holot ";


            DataTable lTable = GetTable(lSQL);
            return lTable;
        }
        /// <summary>
        /// Builds a grid of the drugs and prices that were issued to inpatients from stores flagged
        /// khoaduoc = 1 between iTuNgay and iDenNgay. Each row also gets day columns starting at
        /// pNgayBD, plus "tong" and "thanhtien" columns, all left for the caller to fill.
        /// </summary>
        private DataTable GetThuocSuDung(DateTime pNgayBD, int iTuNgay, int iDenNgay, string pMaDV, int pTongHop, int pToaMo) //Tạo table thuốc
        {
            string lSQL, pTableCT, pTableMaster, pTableDM, pTableKho, pTableKhoCP;
            string pNgayCT = "";
            string pTongHopSQL = "";
            // The loop below changes iNgayHD, while pNgayBD stays the start date.
            DateTime iNgayHD = pNgayBD;

            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                pTableCT = oTableName.tbl_c_pshdxn;
            }
            else
            {
                pTableCT = oTableName.tbl_s_pshdxn;
            }
            pTableMaster = oTableName.tbl_dmthuoc;
            pTableDM = oTableName.tbl_dmdoituong;
            pTableKho = oTableName.tbl_dmkho;
            pTableKhoCP = oTableName.tbl_dmkhocp;

            // This method uses the same kyhieu and dain flags as the drug-book helpers, applied to
            // alias ct.
            if (pToaMo == 1)
                pNgayCT = "";
            else
                pNgayCT = " AND coalesce(ct.kyhieu, '') = '' ";

            if (pTongHop == -1)
                pTongHopSQL = "";
            else if (pTongHop == 0)
                pTongHopSQL = " AND coalesce(ct.dain, 0) = 0 ";
            else if (pTongHop == 1)
                pTongHopSQL = " AND coalesce(ct.dain, 0) = 1 ";


            // An empty pMaDV drops the unit filter and covers every unit; a null pMaDV takes the
            // other branch, where SqlText turns it into an empty string.
            if (pMaDV == "")
            {
                // DISTINCT on (mahh, giaban) gives one row per drug and price, so a drug sold at
                // two prices appears twice. The WHERE on cp.khoaduoc = 1 leaves out lines whose
                // store has no matching khocp row, so those left joins behave like inner joins.
                lSQL = " SElECT hh.kho, kql.diengiai as tenkhoql, hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hd.dongia " +
                       " FROM " +
                       "      (SELECT DISTINCT ct.mahh, giaban as dongia " +
                       "       FROM " + pTableCT + " ct " +
                       "       LEFT JOIN " + pTableKho + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                       "      LEFT JOIN " + pTableKhoCP + " cp ON kh.makho = cp.khocp " +
                       "       WHERE ct.noitru = 1 " +
                       "  AND ct.xoa = 0 " +
                       pNgayCT + pTongHopSQL +
                       "          AND cp.khoaduoc = 1 " +
                       "           AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + iTuNgay + " " +
                       "          AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + iDenNgay + " " +
                       "      ) as hd " +
                       " LEFT JOIN " + pTableMaster + " hh ON hd.mahh = hh.mahh " +
                       " LEFT JOIN " + oTableName.tbl_dmloaikhoql + " kql ON hh.kho = kql.kho ";
            }
            else
            {
                // The same query as above with the unit filter added.
                lSQL = " SElECT hh.kho, kql.diengiai as tenkhoql ,hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hd.dongia " +
                       " FROM " +
                       "      (SELECT DISTINCT ct.mahh, giaban as dongia " +
                       "       FROM " + pTableCT + " ct " +
                       "       LEFT JOIN " + pTableKho + " kh ON ct.mahh = kh.mahh AND ct.khochan = kh.makho " +
                       "      LEFT JOIN " + pTableKhoCP + " cp ON kh.makho = cp.khocp " +
                       "  WHERE ct.noitru = 1 " +
                       "  AND ct.xoa = 0 " +
                       "       AND ct.madv = '" + SqlText(pMaDV) + "'" + pNgayCT + pTongHopSQL +
                       "          AND cp.khoaduoc = 1 " +
                       "           AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + iTuNgay + " " +
                       "          AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + iDenNgay + " " +
                       "      ) as hd " +
                       " LEFT JOIN " + pTableMaster + " hh ON hd.mahh = hh.mahh " +
                       " LEFT JOIN " + oTableName.tbl_dmloaikhoql + " kql ON hh.kho = kql.kho ";

            }
            // Day columns are added only when drugs were found; otherwise the table has just the
            // drug fields, "tong" and "thanhtien".
            DataTable lTable = GetTable(lSQL);

            string pNgayHD;
            // Column names are yyyyMMdd strings: month and day are padded to two digits, and the
            // year is written as is, which gives four digits for any year from 1000 on.
            if (lTable.Rows.Count > 0)
            {
                pNgayHD = iNgayHD.Year.ToString() + iNgayHD.Month.ToString().PadLeft(2, '0') + iNgayHD.Day.ToString().PadLeft(2, '0');
                lTable.Columns.Add(pNgayHD, System.Type.GetType("System.Double"));
                // Adds 109 more days after the first column, 110 day columns in all. AddDays moves
                // across month and year ends, so the names follow calendar dates, not a fixed
                // month.
                for (int i = 1; i < 110; i++)
                {
                    iNgayHD = iNgayHD.AddDays(1);
                    pNgayHD = iNgayHD.Year.ToString() + iNgayHD.Month.ToString().PadLeft(2, '0') +
                              iNgayHD.Day.ToString().PadLeft(2, '0');
                    lTable.Columns.Add(pNgayHD, System.Type.GetType("System.Double"));
                    lTable.Columns[pNgayHD].DefaultValue = 0;
                }
            }

            // "tong" and "thanhtien" are added whether or not any rows exist, and their
            // DefaultValue of 0 applies only to rows added later.
            lTable.Columns.Add("tong", System.Type.GetType("System.Double"));
            lTable.Columns["tong"].DefaultValue = 0;

            lTable.Columns.Add("thanhtien", System.Type.GetType("System.Double"));
            lTable.Columns["thanhtien"].DefaultValue = 0;

            // Resets row states so that the schema changes leave no pending edits on the loaded
            // rows.
            lTable.AcceptChanges();

            return lTable;
        }

        /// <summary>
        /// Makes a value fit between single quotes in a SQL literal by doubling every quote, e.g.
        /// a'b becomes a''b; null becomes an empty string. It handles only quoted text values,
        /// which is why the numeric bounds elsewhere are added without quotes.
        /// </summary>
        private static string SqlText(string pValue)
        {
            return (pValue ?? "").Replace("'", "''");
        }
    }
}
