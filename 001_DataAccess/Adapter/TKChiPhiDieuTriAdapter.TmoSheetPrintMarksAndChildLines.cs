/*
 * Builds the print data for one patient's item sheet and marks the underlying database rows as
 * printed, working through partial-class methods on the inherited connection and SQL helpers.
 * GetPhieuCongKhaiTMO starts from a per-day table returned by another method. It writes detail
 * quantities into that table's day columns, then drops the days that have no nonzero value. The
 * public update methods each open a transaction on bsConn, hand it to a private overload that runs
 * several UPDATE statements, and then commit, or roll back and rethrow on any exception. The query
 * methods concatenate SQL text and pass every string argument through EscapeSql first.
 * GetBNNoiTruCon and GetChungTuChiTietCon each call a check on the inherited strThang to choose
 * between two sets of table names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Data;
using Npgsql;
using LibraryApp;
using System.Data.SqlClient;
using System.Data.Common;
using System.Windows.Forms;
using DataAccess;

namespace DataAccess.Adapter
{
    public partial class TKChiPhiDieuTriAdapter : PgFunctions
    {
        /// <summary>
        /// Returns the per-day item table from GetThuocCongKhaiTMO, filled with quantities from
        /// GetYLenhTMO and trimmed to the days that have at least one nonzero quantity. The table
        /// must have columns named by day keys in the form yyyyMMdd, a matching column for each key
        /// prefixed with "t", and a "tong" column. Every day from pNgayNV through pSoNgayDT days
        /// needs its pair of columns, or Compute and Columns.Remove below throw.
        /// </summary>
        public DataTable GetPhieuCongKhaiTMO(DateTime pNgayNV, string pMaBN, string pMaBA, string pMaDV, int pBH, int pToaCon, string pMaCon, int pSoNgayDT)
        {
            DataTable dtTam, dtChiTiet;
            string strCot = "";
            string strCot2 = "";
            string strTinhTong = "";
            string strDieuKien = "";
            string strWhere = "";

            // This table supplies the rows and day columns that are filled in and returned.
            dtTam = GetThuocCongKhaiTMO(pNgayNV, pMaBN, pMaBA, pMaDV, pBH, pToaCon, pMaCon, pSoNgayDT);
            // Detail rows must carry mahh, dongia, ngayhd and soluong, which the merge below
            // reads.
            dtChiTiet = GetYLenhTMO(pMaBN, pMaBA, pMaDV, pBH, pToaCon, pMaCon);

            DateTime dNgayHD = pNgayNV;
            object oValue;
            double Tong = 0, Tong1 = 0;            

            if (dtChiTiet.Rows.Count > 0)
            {
                // The nested loops compare every detail row with every sheet row, so the cost
                // grows as detail rows times sheet rows times columns.
                foreach (DataRow r1 in dtChiTiet.Rows)
                {
                    foreach (DataRow r in dtTam.Rows)
                    {
                        // The match uses object.Equals on the boxed values, so both mahh and
                        // dongia must have the same .NET type in both tables. A decimal price
                        // never equals a double price, even when the numbers are the same.
                        if (r1["mahh"].Equals(r["mahh"]) && r1["dongia"].Equals(r["dongia"]))
                        {
                            foreach (DataColumn c in dtTam.Columns)
                            {
                                // The detail date is turned into text and compared with the column
                                // names, so ngayhd must render exactly as the yyyyMMdd column keys
                                // do. A detail row whose day has no column is skipped.
                                if (Convert.ToString(r1["ngayhd"]) == c.ColumnName)
                                {
                                    // Assignment replaces the cell. When several detail rows share
                                    // an item, a price and a day, the cell holds the last row's
                                    // quantity, while tong below adds every row's quantity. A null
                                    // quantity writes 0.
                                    r[c.ColumnName] = r1["soluong"] != DBNull.Value ? r1["soluong"] : 0;
                                    string sTam = "";
                                    sTam = "t" + c.ColumnName;
                                    // The "t" column records whether the day had a quantity at
                                    // all: 1 for a non-null quantity, 0 for a null one.
                                    r[sTam] = r1["soluong"] != DBNull.Value ? 1 : 0;
                                    // A null running total counts as 0. For example, quantities 2
                                    // and 3 on two days for the same item and price make tong 5.
                                    r["tong"] = Convert.ToDouble(r["tong"] != DBNull.Value ? r["tong"] : 0) + Convert.ToDouble(r1["soluong"] != DBNull.Value ? r1["soluong"] : 0);
                                }
                            }
                        }
                    }
                }
            }

            // Marks the edited rows as unchanged, so the returned table carries no pending row
            // states from the merge.
            dtTam.AcceptChanges();

            if (dtTam.Rows.Count > 0)
            {
                // Walks pSoNgayDT consecutive days starting at pNgayNV. A zero or negative count
                // skips the loop, and every day column is kept.
                for (int i = 1; i <= pSoNgayDT; i++)
                {
                    // Builds the key by hand with zero padding, so month 3 becomes "03" and day 7
                    // becomes "07". The key then lines up with the column names and with the
                    // yyyyMMdd numbers used in SQL.
                    strCot = dNgayHD.Year.ToString() + dNgayHD.Month.ToString().PadLeft(2, '0') + dNgayHD.Day.ToString().PadLeft(2, '0');
                    strCot2 = "t" + dNgayHD.Year.ToString() + dNgayHD.Month.ToString().PadLeft(2, '0') + dNgayHD.Day.ToString().PadLeft(2, '0');
                    // COUNT over the rows where the cell is not 0. Null cells also fail the
                    // filter, because a comparison with null is not true in a DataColumn
                    // expression.
                    strTinhTong = "COUNT([" + strCot + "])";
                    strWhere = "[" + strCot + "] <> 0";
                    oValue = dtTam.Compute(strTinhTong, strWhere);
                    // The DBNull guard lets a null result count as no rows.
                    Tong1 = Convert.ToDouble(oValue != DBNull.Value ? oValue : 0);

                    // A day with no nonzero quantity loses both its quantity column and its flag
                    // column, which keeps the two columns paired.
                    if (Tong1 == 0)
                    {
                        dtTam.Columns.Remove(strCot);
                        dtTam.Columns.Remove(strCot2);
                    }

                    // Advances one calendar day. AddDays handles month and year ends, so the next
                    // key is always a valid date.
                    dNgayHD = dNgayHD.AddDays(1);
                }

            }

            // Column removal does not touch row states. This second AcceptChanges keeps the
            // returned table in the same state as after the merge.
            dtTam.AcceptChanges();

            return dtTam;
        }

        /// <summary>
        /// Sets the tamin mark on every matching row of the three tables as one unit. bsConn must
        /// already be open to start a transaction. If any update fails, all three are rolled back
        /// and the exception goes to the caller.
        /// </summary>
        public void UpdateTamIn(int pTuNgay, int pDenNgay, string pThang, string pNam)
        {
            NpgsqlTransaction oTrans = bsConn.BeginTransaction();
            try
            {
                UpdateTamIn(pTuNgay, pDenNgay, pThang, pNam, oTrans);

                oTrans.Commit();
            }
            catch (Exception ex)
            {
                oTrans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Runs inside the caller's transaction. pTuNgay and pDenNgay are inclusive yyyyMMdd
        /// integers compared numerically, so equal bounds select a single day. The month and year
        /// are compared as text and must match the stored values character for character.
        /// </summary>
        private void UpdateTamIn(int pTuNgay, int pDenNgay, string pThang, string pNam, NpgsqlTransaction pTrans)
        {
            string strSql = "";

            // Only non-deleted inpatient rows of type 'xbb' are marked. The date comes from
            // ngaylap converted to a yyyyMMdd number, so the time of day is ignored.
            strSql = "update " + clsTableName.T_chungtu + " set "
            + "  tamin = 1 "
            + "where cast(to_char(ngaylap, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString()
            + "   and   cast(to_char(ngaylap, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString()
            + "   and   thangkt = '" + EscapeSql(pThang) + "'"
            + "   and   namkt   = '" + EscapeSql(pNam) + "'"
            + "   and   loaixn = 'xbb'"
            + "   and   noitru = 1 "
            + "   and   xoa = 0 ";
            PgUpdate(strSql, pTrans);


            // Uses the same filter as the statement above, applied to the detail table, so the
            // header and line rows for the same range are marked together.
            strSql = "update " + clsTableName.T_pshdxn + " set "
            + "  tamin = 1 "
            + "where cast(to_char(ngaylap, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString()
            + "   and   cast(to_char(ngaylap, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString()
            + "   and   thangkt = '" + EscapeSql(pThang) + "'"
            + "   and   namkt   = '" + EscapeSql(pNam) + "'"
            + "   and   loaixn = 'xbb'"
            + "   and   noitru = 1 "
            + "   and   xoa = 0 ";
            PgUpdate(strSql, pTrans);

            // This table is filtered on ngaykcb and has no loaixn condition. Every non-deleted
            // inpatient row in the range and period is marked.
            strSql = "update " + oTableName.tbl_c_chidinhcls + " set "
            + "  tamin = 1 "
            + "where cast(to_char(ngaykcb, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString()
            + "    and   cast(to_char(ngaykcb, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString()
            + "    and   thangkt = '" + EscapeSql(pThang) + "'"
            + "    and   namkt   = '" + EscapeSql(pNam) + "'"
            + "    and   noitru = 1 "
            + "    and   xoa = 0 ";
            PgUpdate(strSql, pTrans);
        }

        /// <summary>
        /// Marks one day's documents and the listed ordered services as printed, in a single
        /// transaction on bsConn. The connection must be open. Any failure rolls back every update
        /// made by the call and rethrows.
        /// </summary>
        public void UpdateCLSChuaIn(DataTable pChiTiet, int pNgayIn, string pSoHD, string pMaBN, string pMaBA, string pThang, string pNam)
        {
            NpgsqlTransaction oTrans = bsConn.BeginTransaction();
            try
            {
                UpdateCLSChuaIn(pChiTiet, pNgayIn, pSoHD, pMaBN, pMaBA, pThang, pNam, oTrans);

                oTrans.Commit();
            }
            catch (Exception ex)
            {
                oTrans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// With a document number, the marked rows get intoadieutri 1. With an empty pSoHD, the
        /// per-service rows get 2 and an empty soct, so those rows still pass the empty-soct filter
        /// on a later call.
        /// </summary>
        private void UpdateCLSChuaIn(DataTable pChiTiet, int pNgayIn, string pSoHD, string pMaBN, string pMaBA, string pThang, string pNam, NpgsqlTransaction pTrans)
        {
            string strSql = "";
            string sMaCLS = ""; 
            DateTime dNgayCDinh;
            long lNgayCDinh;
            int iNoiTru = 1;

            // The marker chosen here is used only by the per-service update in the loop. The first
            // two statements always write 1.
            if (pSoHD == "") iNoiTru = 2;

            // Matches the print day as a yyyyMMdd number against ngayhd, together with the
            // document number, patient, record and period. An empty pSoHD matches only rows whose
            // sohd is an empty string.
            strSql = "update " + clsTableName.T_chungtu + " set "
            + "   intoadieutri = 1 "
            + "where cast(to_char(ngayhd, 'yyyyMMdd') as numeric) = " + pNgayIn.ToString()
            + "   and   sohd = '" + EscapeSql(pSoHD) + "'"
            + "   and   mabn = '" + EscapeSql(pMaBN) + "'"
            + "   and   makh = '" + EscapeSql(pMaBA) + "'"
            + "   and   thangkt = '" + EscapeSql(pThang) + "'"
            + "   and   namkt   = '" + EscapeSql(pNam) + "'"
            + "   and   loaixn = 'xbb'"
            + "   and   noitru = 1 "
            + "   and   xoa = 0 ";
            PgUpdate(strSql, pTrans);

            // Uses the same criteria as the statement above, applied to the detail table, so the
            // document and its lines get the same mark.
            strSql = "update " + clsTableName.T_pshdxn + " set "
            + "     intoadieutri = 1 "
            + "where cast(to_char(ngayhd, 'yyyyMMdd') as numeric) = " + pNgayIn.ToString()
            + "   and   sohd = '" + EscapeSql(pSoHD) + "'"
            + "   and   mabn = '" + EscapeSql(pMaBN) + "'"
            + "   and   makh = '" + EscapeSql(pMaBA) + "'"
            + "   and   thangkt = '" + EscapeSql(pThang) + "'"
            + "   and   namkt   = '" + EscapeSql(pNam) + "'"
            + "   and   loaixn = 'xbb'"
            + "   and   noitru = 1 "
            + "   and   xoa = 0 ";
            PgUpdate(strSql, pTrans);

            // Each row of pChiTiet needs an ngaykcb value that converts to a DateTime and a mahh.
            // A value that cannot convert throws, which rolls back the whole transaction through
            // the public overload.
            foreach (DataRow r in pChiTiet.Rows)
            {
                dNgayCDinh = Convert.ToDateTime(r["ngaykcb"]);
                // A DBNull value turns into an empty string through ToString, so the code then
                // matches on macls = ''.
                sMaCLS = r["mahh"]?.ToString() ?? "";
                // Builds a 14-digit yyyyMMddHHmmss number so the match below is exact to the
                // second. For example, 9:05:07 contributes "090507". Fractions of a second are
                // dropped on both sides of the comparison.
                lNgayCDinh = Convert.ToInt64(dNgayCDinh.Year.ToString() + dNgayCDinh.Month.ToString().PadLeft(2, '0') + dNgayCDinh.Day.ToString().PadLeft(2, '0') + dNgayCDinh.Hour.ToString().PadLeft(2, '0') + dNgayCDinh.Minute.ToString().PadLeft(2, '0') + dNgayCDinh.Second.ToString().PadLeft(2, '0'));
                // The condition coalesce(soct,'') = '' updates only rows that have no document
                // number yet. A service already stamped keeps its number when the same detail is
                // sent again.
                strSql = "update " + oTableName.tbl_c_chidinhcls + " set "
                + "     soct = '" + EscapeSql(pSoHD) + "',"
                + "     intoadieutri = " + iNoiTru.ToString() + " "
                + "where cast(to_char(ngaykcb, 'yyyyMMddHH24miss') as numeric) = " + lNgayCDinh.ToString()
                + "   and   mabn = '" + EscapeSql(pMaBN) + "'"
                + "   and   maba = '" + EscapeSql(pMaBA) + "'"
                + "   and   macls = '" + EscapeSql(sMaCLS) + "'"
                + "   and   thangkt = '" + EscapeSql(pThang) + "'"
                + "   and   namkt   = '" + EscapeSql(pNam) + "'"
                + "   and   coalesce(soct,'') = ''"
                + "   and   noitru = 1 "
                + "   and   xoa = 0 ";
                PgUpdate(strSql, pTrans);
            }
        }

        /// <summary>
        /// Returns one row of combined child and mother data as a Hashtable, looked up by the
        /// mother's patient, visit and record codes plus the child's record code.
        /// </summary>
        public Hashtable GetBNNoiTruCon(string pMaBN, string pMaKB, string pMaBA, string pMaCon)
        {
            string strSql, sBNNoiTru, sBenhNhan, sNghe, sBenhVien, sKetQua, sTinhTrangDT, sXuTri, sTTCon, sChuyenPhong, sPSDangKy;
            // When the check on the inherited strThang returns false, the c_ table set is used;
            // otherwise the s_ set is used. All four tables switch together so the joins stay in
            // one set.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                sBNNoiTru = oTableName.tbl_c_bnnoitru;
                sPSDangKy = oTableName.tbl_c_psdangky;
                sChuyenPhong = oTableName.tbl_c_chuyenphong;
                sTTCon = oTableName.tbl_c_ttcon;
            }
            else
            {
                sBNNoiTru = oTableName.tbl_s_bnnoitru;
                sPSDangKy = oTableName.tbl_s_psdangky;
                sChuyenPhong = oTableName.tbl_s_chuyenphong;
                sTTCon = oTableName.tbl_s_ttcon;
            }
            sBenhNhan = oTableName.tbl_dmbenhnhan;
            sNghe = oTableName.tbl_dmnghe;
            sBenhVien = oTableName.tbl_dmbenhvien;
            sKetQua = oTableName.tbl_dmketqua;
            sTinhTrangDT = oTableName.tbl_dmttdt;
            sXuTri = oTableName.tbl_dmxutri;

            // The WHERE condition on nt.namvien makes the join to nt behave as an inner join,
            // because rows with no matching nt fail it. For loaitt null or 0, holot gets a prefix,
            // ngayvv becomes the birth date, and songay is the discharge date minus the birth date
            // with a floor of 1. A same-day result gives 1, and three days later gives 3. A null
            // ngayrv is returned as LOCALTIMESTAMP. dvtuoi values other than 1, 2 and 3 give a
            // null dvttuoi.
            strSql = " SELECT ttc.mabnme as mabn, ttc.makbme as makb, ttc.mabame as maba, CASE WHEN COALESCE(ttc.loaitt,0) = 0 THEN 'CB: ' ELSE '' END || bn.holot as holot, bn.ten, ttc.ngaysinh, ttc.hoten, "
                   + "  '' as cmnd, ttc.giayks, '' as noict, '' as tennghe, ttc.diachi, bn.dienthoai as dienthoaibn, "
                   + "     CASE WHEN COALESCE(ttc.loaitt,0) = 0 THEN  ttc.ngaysinh "
                   + "  ELSE nt.ngayvv END as ngayvv, "
                   + "  CASE WHEN nt.ngayrv is null THEN LOCALTIMESTAMP "
                   + "  ELSE nt.ngayrv END as ngayrv, "
                   + "  CASE WHEN nt.ngaytachthe is null THEN null "
                   + "  ELSE nt.ngaytachthe END as ngaytachthe, "
                   + "  CASE WHEN COALESCE(ttc.loaitt,0) = 0 AND nt.ngayrv::date - ttc.ngaysinh::date > 0 THEN nt.ngayrv::date-ttc.ngaysinh::date "
                   + "       WHEN COALESCE(ttc.loaitt,0) = 0 AND nt.ngayrv::date - ttc.ngaysinh::date <= 0 THEN 1 "
                   + "       WHEN COALESCE(ttc.loaitt,0) = 1 AND nt.ngayrv is null THEN CURRENT_DATE-nt.ngayvv::date "
                   + "       ELSE nt.ngayrv::date-nt.ngayvv::date END as songay , "
                   + "  '' as lydovv, 'Mẹ' as loaiqh, bn.holot ||' '||bn.ten as hotenqh, '' as dienthoaiqh, '' as diachiqh, CASE WHEN nt.ravien > 0 THEN true ELSE false END as ravien, nt.ravien as ttravien, "
                   + "  nt.makq, kq.tenkq, xt.tenxt as tinhtrangdt, ttc.tuyen, "
                   + "  ttc.tuoi, CASE WHEN ttc.dvtuoi = 1 THEN'' " 
                   + "                WHEN ttc.dvtuoi = 2 THEN 'Tháng' "
                   + "                WHEN ttc.dvtuoi = 3 THEN 'Ngày' "
                   + "           END as dvttuoi , "
                   + "  gt.gioitinh as gioitinh, "
                   + "  nt.noigt, ttc.madt, ttc.mathe, ttc.ngaybd::date, ttc.ngaykt::date , ttc.mabvdk, bv.tenbv, "
                   + "  nt.maphong, nt.sogiuong, '' as huyetap, 0 as mach, "
                   + "  ttc.maicd, ttc.kqcdoan, ttc.maicdp, ttc.kqcdoanp, ttc.manv, '' as manoicap, ttc.macc, 1 as themoi, dk.luongtt, dk.tienthu, ttc.ptthu, "
                   + "  coalesce(nt.tinhtrangvv,'0') as tinhtrangvv, nt.tienhotro, coalesce(ttc.namsinh,0) as namsinh, coalesce(ttc.ptngansach,0) as ptngansach, "
                   + "  coalesce(nt.tuyenbv,0) as tuyenbv, coalesce(nt.cv2384,0) as cv2384, ttc.mayhct, ttc.tenyhct, substring(ttc.mathe,3,1) as maql, coalesce(ttc.mienchitra,0) as mienchitra "
                   + "  FROM " + sTTCon + " ttc "
                   + "       LEFT JOIN " + sBNNoiTru + " nt on ttc.mabnme = nt.mabn and ttc.makbme = nt.makb and ttc.mabame = nt.maba "
                   + "       LEFT JOIN " + sBenhNhan + " bn on nt.mabn = bn.mabn "
                   + "       LEFT JOIN " + sPSDangKy + " dk on nt.mabn = dk.mabn and nt.makb = dk.makb "
                   + "       LEFT JOIN " + sNghe + " ng on bn.manghe = ng.manghe "
                   + "       LEFT JOIN " + sBenhVien + " bv on ttc.mabvdk = bv.mabv "
                   + "       LEFT JOIN " + sKetQua + " kq on nt.makq = kq.makq "
                   + "       LEFT JOIN " + sXuTri + " xt on nt.mattdt = xt.maxt "
                   + "       LEFT JOIN current.dmgioitinh gt on ttc.gioitinh = gt.id "
                   + "  WHERE nt.namvien = 1 "
                   + "        AND ttc.mabnme = '" + EscapeSql(pMaBN) + "'"
                   + "       AND ttc.makbme = '" + EscapeSql(pMaKB) + "'"
                   + "       AND ttc.mabame = '" + EscapeSql(pMaBA) + "'"
                   + "       AND ttc.maba = '" + EscapeSql(pMaCon) + "'";

            // The row is read and returned unchanged. All codes in the query were already escaped.
            Hashtable htbReturn = GetOneRow(strSql);

            return htbReturn;
        }

        /// <summary>
        /// Returns the item lines of one inpatient record, with issued minus returned quantities
        /// and amounts per item, price, patient type, card and day. pBH selects which lines are
        /// kept.
        /// </summary>
        public DataTable GetChungTuChiTietCon(string pMaBN, string pMaBA, int pBH, int pToaCon, string pMaCon)
        {
            string strSql = "";
            string sTable;
            // Uses the same switch as GetBNNoiTruCon: the c_ detail table when the check returns
            // false, otherwise the s_ table.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                sTable = oTableName.tbl_c_pshdxn;
            else
                sTable = oTableName.tbl_s_pshdxn;
            string strDMThuoc = oTableName.tbl_dmthuoc;
            string strDMDoiTuong = oTableName.tbl_dmdoituong;
            

            // Values of pBH other than 0, 1 and 2 match no case and leave strSql as initialised.
            switch (pBH)
            {
                case 0:
                    // The inner query nets 'xbb' against 'nkt': 10 issued and 3 returned give
                    // soluong 7, and the amounts net the same way. The inherited strDKToaMoHD is
                    // added after the last AND, so it must be empty or text that continues the AND
                    // chain. The catalogue subquery maps kho '01', '04' and '06' to phan 1 and muc
                    // 6, '02' and '05' to phan 1 and muc 4, and any other kho to phan 3 and muc 7.
                    // The outer WHERE keeps a line when bhthanhtoan is 0 or bhyt is outside 1 to
                    // 3.
                    strSql = "SELECT hd.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.phan , dm.tenphan ,  dm.muc, dm.tenmuc , dm.kho, dm.bhthanhtoan, hd.bhyt, "
                    + " '' as maloai, "
                    + " hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngayhd, hd.ngaylap, hd.ngayhd as ngayhd1, hd.ngayhien, "
                    + " hd.slxuat, hd.sltra, hd.soluong, hd.tienxuat, hd.tientra, hd.thanhtien, hd.thanhtien as thanhtienbh, "
                    + " 0 as chenhlech, "
                    + " 0 as thanhtiencl, "
                    + " 0 as miengiam, "
                    + " 0 as ptmiengiam ,0 as dichvu ,   0 as thanhtienmg "
                    + " FROM "
                    + "      (SELECT mahh,giavat, giaban as dongia, giaban as giabh, "
                    + "          handung, ct.madt, mathe, dt.bhyt, "
                    + "          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, "
                    + "          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngaylap, "
                    + "          cast(to_char(ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, "
                    + "          sum(case when loaixn='nkt' then soluong else 0 end) as sltra, "
                    + "         sum(case when loaixn='xbb' then soluong else 0 end) as slxuat, "
                    + "         (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt' then soluong else 0 end)) as soluong, "
                    + "         sum(case when loaixn='nkt' then thanhtien else 0 end) as tientra, "
                    + "         sum(case when loaixn='xbb' then thanhtien else 0 end) as tienxuat, "
                    + "         (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' then thanhtien else 0 end)) as thanhtien "
                    + "      FROM " + sTable + " ct "
                    + "      LEFT JOIN " + strDMDoiTuong + " dt ON ct.madt = dt.madt "
                    + "      WHERE noitru = 1 "
                    + "           AND current.isnull(ct.xoa,0) = 0 "
                    + "           AND mabn = '" + EscapeSql(pMaBN) + "' "
                    + "           AND makh = '" + EscapeSql(pMaBA) + "' " + strDKToaMoHD
                    + "      GROUP BY mahh, giavat, giaban, handung, ct.madt, mathe,ngayhd, dt.bhyt) as hd "
                    + "  LEFT JOIN "
                    + "      (select distinct hh.mahh, hh.tenhh, hh.tenhc, hh.dvt, kh.bhyt as bhthanhtoan, hh.kho, hh.khoql, hh.manhom, "
                    + "          CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN  1 ELSE 3  END  as phan , "
                    + "          CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN  'I. THUỐC, HÓA CHẤT, MÁU, DỊCH TRUYỀN :'  ELSE 'III. VẬT TƯ TIÊU HAO :'  END  as tenphan , "
                    + "           CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN  6 WHEN hh.kho = '02' or hh.kho = '05' THEN 4 "
                    + "      ELSE 7  END  as muc , "
                    + "           CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN  '6. Thuốc:' WHEN hh.kho = '02' or hh.kho = '05' THEN '4. Dịch truyền, máu, đạm:' "
                    + "      ELSE '7. Vật tư tiêu hao:'  END  as tenmuc "
                    + "       from " + strDMThuoc + " hh "
                    + "       left join current.dmkho kh on hh.mahh = kh.mahh "
                    + "       left join current.dmkhocp dv on dv.khocp = kh.makho "
                    + "       where dv.khoaduoc = 1 and dv.loai = 1 "
                    + "      order by hh.kho, hh.khoql, hh.manhom "
                    + "      ) as dm ON hd.mahh = dm.mahh "
                    + " WHERE dm.bhthanhtoan = 0 OR hd.bhyt NOT IN (1, 2, 3) "
                    + " ORDER BY dm.kho, dm.khoql, dm.manhom ";
                    break;
                case 1:
                    // This is the complement of case 0 when bhthanhtoan is 0 or 1: a line is kept
                    // only when both conditions hold. Lines with bhthanhtoan of any other value
                    // and bhyt in 1 to 3 fall in neither case. The zero columns are cast to
                    // numeric here, unlike in the other cases.
                    strSql = "SELECT hd.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.phan , dm.tenphan ,  dm.muc, dm.tenmuc , dm.kho, dm.bhthanhtoan, hd.bhyt, "
                    + " '' as maloai, "
                    + " hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngayhd, hd.ngaylap, hd.ngayhd as ngayhd1, hd.ngayhien, "
                    + " hd.slxuat, hd.sltra, hd.soluong, hd.tienxuat, hd.tientra, hd.thanhtien, hd.thanhtien as thanhtienbh, "
                    + " cast(0 as numeric) as chenhlech , "
                    + " cast(0 as numeric) as thanhtiencl, "
                    + " cast(0 as numeric) as miengiam, "
                    + " cast(0 as numeric) as ptmiengiam ,cast(0 as numeric) as dichvu ,   cast(0 as numeric) as thanhtienmg "
                    + " FROM "
                    + "      (SELECT mahh,giavat, giaban as dongia, giaban as giabh, "
                    + "          handung, ct.madt, mathe, dt.bhyt, "
                    + "          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, "
                    + "          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngaylap, "
                    + "          cast(to_char(ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, "
                    + "          sum(case when loaixn='nkt' then soluong else 0 end) as sltra, "
                    + "        sum(case when loaixn='xbb' then soluong else 0 end) as slxuat, "
                    + "        (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt' then soluong else 0 end)) as soluong, "
                    + "        sum(case when loaixn='nkt' then thanhtien else 0 end) as tientra, "
                    + "        sum(case when loaixn='xbb' then thanhtien else 0 end) as tienxuat, "
                    + "        (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' then thanhtien else 0 end)) as thanhtien "
                    + "      FROM " + sTable + " ct "
                    + "      LEFT JOIN " + strDMDoiTuong + " dt ON ct.madt = dt.madt "
                    + "      WHERE noitru = 1 "
                    + "           AND current.isnull(ct.xoa,0) = 0 "
                    + "           AND mabn = '" + EscapeSql(pMaBN) + "' "
                    + "           AND makh = '" + EscapeSql(pMaBA) + "' " + strDKToaMoHD
                    + "      GROUP BY mahh, giavat, giaban, handung, ct.madt, mathe,ngayhd, dt.bhyt) as hd "
                    + "  LEFT JOIN "
                    + "      (select distinct hh.mahh, hh.tenhh, hh.tenhc, hh.dvt, kh.bhyt as bhthanhtoan, hh.kho, hh.khoql, hh.manhom, "
                    + "          CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN  1 ELSE 3  END  as phan , "
                    + "          CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN  'I. THUỐC, HÓA CHẤT, MÁU, DỊCH TRUYỀN :'  ELSE 'III. VẬT TƯ TIÊU HAO :'  END  as tenphan , "
                    + "           CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN  6 WHEN hh.kho = '02' or hh.kho = '05' THEN 4 "
                    + "      ELSE 7  END  as muc , "
                    + "           CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN  '6. Thuốc:' WHEN hh.kho = '02' or hh.kho = '05' THEN '4. Dịch truyền, máu, đạm:' "
                    + "      ELSE '7. Vật tư tiêu hao:'  END  as tenmuc "
                    + "       from " + strDMThuoc + " hh "
                    + "       left join current.dmkho kh on hh.mahh = kh.mahh "
                    + "       left join current.dmkhocp dv on dv.khocp = kh.makho "
                    + "       where dv.khoaduoc = 1 and dv.loai = 1 "
                    + "      order by hh.kho, hh.khoql, hh.manhom "
                    + "      ) as dm ON hd.mahh = dm.mahh "
                    + " WHERE dm.bhthanhtoan = 1 "
                    + "       AND hd.bhyt IN (1, 2, 3) "
                    + " ORDER BY dm.kho, dm.khoql, dm.manhom ";
                    break;
                case 2:
                    // This case has no outer filter, so lines with no catalogue match are kept
                    // with null dm columns. ct.xoa is compared directly, so rows whose xoa is null
                    // fail that test. Cases 0 and 1 wrap xoa in current.isnull with a default of
                    // 0.
                    strSql = "SELECT hd.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.phan , dm.tenphan ,  dm.muc, dm.tenmuc , dm.kho, dm.bhthanhtoan, hd.bhyt, "
                    + " '' as maloai, "
                    + " hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngayhd, hd.ngaylap, hd.ngayhd as ngayhd1, hd.ngayhien, "
                    + " hd.slxuat, hd.sltra, hd.soluong, hd.tienxuat, hd.tientra, hd.thanhtien, hd.thanhtien as thanhtienbh, "
                    + " 0 as chenhlech , 0 as thanhtiencl, "
                    + " 0 as miengiam, "
                    + " 0 as ptmiengiam ,0 as dichvu ,   0 as thanhtienmg "
                    + " FROM "
                    + "      (SELECT mahh, giavat, giaban as dongia, giaban as giabh, "
                    + "          handung, ct.madt, mathe, dt.bhyt, "
                    + "          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, "
                    + "          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngaylap, "
                    + "          cast(to_char(ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, "
                    + "          sum(case when loaixn='nkt' then soluong else 0 end) as sltra, "
                    + "        sum(case when loaixn='xbb' then soluong else 0 end) as slxuat, "
                    + "        (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt' then soluong else 0 end)) as soluong, "
                    + "        sum(case when loaixn='nkt' then thanhtien else 0 end) as tientra, "
                    + "        sum(case when loaixn='xbb' then thanhtien else 0 end) as tienxuat, "
                    + "        (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' then thanhtien else 0 end)) as thanhtien "
                    + "      FROM " + sTable + " ct "
                    + "      LEFT JOIN " + strDMDoiTuong + " dt ON ct.madt = dt.madt "
                    + "      WHERE noitru = 1 "
                    + "           AND ct.xoa = 0 "
                    + "           AND mabn = '" + EscapeSql(pMaBN) + "' "
                    + "           AND makh = '" + EscapeSql(pMaBA) + "' " + strDKToaMoHD
                    + "      GROUP BY mahh, giavat, giaban, handung, ct.madt, mathe,ngayhd, dt.bhyt) as hd "
                    + "  LEFT JOIN "
                    + "      (select distinct hh.mahh, hh.tenhh, hh.tenhc, hh.dvt, kh.bhyt as bhthanhtoan, hh.kho, hh.khoql, hh.manhom, "
                    + "          CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN  1 ELSE 3  END  as phan , "
                    + "          CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN  'I. THUỐC, HÓA CHẤT, MÁU, DỊCH TRUYỀN :'  ELSE 'III. VẬT TƯ TIÊU HAO :'  END  as tenphan , "
                    + "           CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN  6 WHEN hh.kho = '02' or hh.kho = '05' THEN 4 "
                    + "      ELSE 7  END  as muc , "
                    + "           CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN  '6. Thuốc:' WHEN hh.kho = '02' or hh.kho = '05' THEN '4. Dịch truyền, máu, đạm:' "
                    + "      ELSE '7. Vật tư tiêu hao:'  END  as tenmuc "
                    + "       from " + strDMThuoc + " hh "
                    + "       left join current.dmkho kh on hh.mahh = kh.mahh "
                    + "       left join current.dmkhocp dv on dv.khocp = kh.makho "
                    + "       where dv.khoaduoc = 1 and dv.loai = 1 "
                    + "      order by hh.kho, hh.khoql, hh.manhom "
                    + "      ) as dm ON hd.mahh = dm.mahh "
                    + " ORDER BY dm.kho, dm.khoql, dm.manhom";
                    break;
            }

            DataTable dtReturn;
            // The same call runs for all three cases. Only the SQL text differs.
            dtReturn = GetTable(strSql); 
                
            return dtReturn;
        }

        /// <summary>
        /// Returns net quantities and amounts per item and rounded price for one record's 'TMO'
        /// lines under the given toacon value. It reads current.pshdxn directly and has no switch
        /// between table sets.
        /// </summary>
        public DataTable GetDulieuTMO(string pMaBN, string pMaBA, int pToaCon, string pMaKhoa, int pTuNgay, int pDenNgay)
        {
            // If building or running the query throws, the exception is caught and this empty
            // table is returned, so callers get zero rows instead of an error.
            DataTable dt = new DataTable();
            try
            {
                string strSql = "";
                // An empty pMaKhoa drops both the madv and the date conditions, and pTuNgay and
                // pDenNgay are then ignored.
                if (pMaKhoa == "")
                {
                    // 'xbb' counts as issued, and 'ttt', 'tto' and 'nkt' count as returned. For
                    // example, 10 issued with returns of 2 and 1 gives soluong 7. The inner GROUP
                    // BY also splits rows by thanhtien, but the outer query sums those groups
                    // again, so the totals do not change. Prices are rounded to two decimals
                    // before the outer grouping, so 12.344 and 12.341 merge under 12.34. HAVING
                    // drops items whose net quantity is 0, even when the net amount is not.
                    strSql = " SELECT mahh, tenhh, dvt, giaban, sum(xuat-tra) as soluong, sum(txuat-ttra) as thanhtien "
                    + "   FROM ( "
                    + "   SELECT hd.mahh, th.tenhh, th.dvt, round(hd.giaban,2) as giaban, "
                    + "       SUM(CASE WHEN hd.loaixn = 'xbb' THEN hd.thanhtien ELSE 0 END) as txuat, "
                    + "       SUM(CASE WHEN hd.loaixn IN ('ttt','tto','nkt')  THEN hd.thanhtien ELSE 0 END) as ttra, "
                    + "       SUM(CASE WHEN hd.loaixn = 'xbb' THEN hd.soluong ELSE 0 END) as xuat, "
                    + "       SUM(CASE WHEN hd.loaixn IN ('ttt','tto','nkt')  THEN hd.soluong ELSE 0 END) as tra "
                    + "   FROM current.pshdxn hd "
                    + "       LEFT JOIN current.dmthuoc th ON hd.mahh = th.mahh "
                    + "   WHERE mabn ='" + EscapeSql(pMaBN) + "' "
                    + "       AND makh ='" + EscapeSql(pMaBA) + "' "
                    + "       AND COALESCE(hd.xoa,0) = 0 "
                    + "       AND COALESCE(hd.kyhieu,'') ='TMO' "
                    + "       AND COALESCE(hd.toacon,0) = " + pToaCon.ToString() + " "
                    + "  GROUP BY hd.mahh, th.tenhh, th.dvt, hd.giaban, hd.thanhtien "
                    + "        ) as tam "
                    + "   GROUP BY mahh, tenhh, dvt, giaban "
                    + "   HAVING sum(xuat-tra) <> 0 ";
                }
                else
                {
                    // Same query with the department and an inclusive yyyyMMdd range on ngayhd
                    // added. A null toacon counts as 0, so those rows match when pToaCon is 0.
                    strSql = " SELECT mahh, tenhh, dvt, giaban, sum(xuat-tra) as soluong, sum(txuat-ttra) as thanhtien "
                    + "   FROM ( "
                    + "   SELECT hd.mahh, th.tenhh, th.dvt, round(hd.giaban,2) as giaban, "
                    + "       SUM(CASE WHEN hd.loaixn = 'xbb' THEN hd.thanhtien ELSE 0 END) as txuat, "
                    + "       SUM(CASE WHEN hd.loaixn IN ('ttt','tto','nkt')  THEN hd.thanhtien ELSE 0 END) as ttra, "
                    + "       SUM(CASE WHEN hd.loaixn = 'xbb' THEN hd.soluong ELSE 0 END) as xuat, "
                    + "       SUM(CASE WHEN hd.loaixn IN ('ttt','tto','nkt')  THEN hd.soluong ELSE 0 END) as tra "
                    + "   FROM current.pshdxn hd "
                    + "       LEFT JOIN current.dmthuoc th ON hd.mahh = th.mahh "
                    + "   WHERE mabn ='" + EscapeSql(pMaBN) + "' "
                    + "       AND makh ='" + EscapeSql(pMaBA) + "' "
                    + "       AND COALESCE(hd.xoa,0) = 0 "
                    + "       AND COALESCE(hd.kyhieu,'') ='TMO' "
                    + "       AND COALESCE(hd.toacon,0) = " + pToaCon.ToString() + " "
                    + "      AND hd.madv = '" + EscapeSql(pMaKhoa) + "' "
                    + "       AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + " "
                    + "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() + " "
                    + "  GROUP BY hd.mahh, th.tenhh, th.dvt, hd.giaban, hd.thanhtien "
                    + "        ) as tam "
                    + "   GROUP BY mahh, tenhh, dvt, giaban "
                    + "   HAVING sum(xuat-tra) <> 0 ";
                }
                // A successful query replaces the empty table with the result.
                dt = GetTable(strSql);

            }
            catch (Exception)
            {
            }
            return dt;
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal, and turns null
        /// into an empty string. For example, a'b becomes a''b. No other characters are changed.
        /// </summary>
        private static string EscapeSql(string pValue)
        {
            return pValue == null ? "" : pValue.Replace("'", "''");
        }
    }
}
