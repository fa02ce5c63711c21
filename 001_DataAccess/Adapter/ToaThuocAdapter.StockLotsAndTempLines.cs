/*
 * Reserves drug and supply stock for a prescription or issue slip and keeps a per-workstation
 * scratch table in step with those reservations. Read methods load slip detail lines and group
 * stock by lot; the write methods adjust stock counters and insert, re-mark or delete scratch
 * rows, and must share the caller's Npgsql transaction. AddHangHoa drives the rest. It first
 * releases the stock already held by a drug's lines, then allocates the requested quantity across
 * lots into new detail rows, and reserves each portion while logging it as a scratch row. Scratch
 * rows are keyed on the adapter's own workstation, department, warehouse, movement-type and period
 * fields, so these fields must be set before any call.
 */
using System;
using System.Data;
using Npgsql;

namespace DataAccess.Adapter
{
    public partial class ToaThuocAdapter : PgFunctions
    {
        /// <summary>
        /// Returns the detail lines of one slip, joined to the drug catalogue for name and unit.
        /// Lines are filtered on the calendar date, not deleted (xoa = 0), the noitru flag and the
        /// adapter's strLoaixn. Two varchar columns, trangthai and change, are added and set to '0'
        /// so callers can mark each line's edit state.
        /// </summary>
        public DataTable GetChungTuDetail(string pSoHD, DateTime pNgayLap, int pNoiTru)
        {
            string sQry = "";

            // A non-empty slip number narrows the result to that slip; an empty one returns every
            // line of that date and type.
            if (pSoHD != "")
            {
                // Day, month and year are matched separately with date_part, so a ngaylap with any
                // time of day on the same calendar date matches.
                sQry = "select a.stt, a.kyhieu, a.sohd, a.mahh, a.giavat, a.giaban, a.handung, a.visa, a.solo, "
                     + "        a.cachuong,  a.soluong, a.sang, a.trua, a.chieu, a.toi, a.thanhtien, "
                     + "        b.tenhh, b.dvt, a.cachuong, a.iddienbien, "
                     + "        cast(0 as varchar) as trangthai, cast(0 as varchar) as change "
                     + "    from " + oTableName.tbl_c_pshdxn + " a "
                     + "    left outer join " + oTableName.tbl_dmthuoc + " b on a.mahh = b.mahh "
                     + "    where a.sohd ='" + QuoteSafe(pSoHD) + "' "
                     + "      and   date_part('day',ngaylap)   = " + pNgayLap.Day.ToString()
                     + "      and   date_part('month',ngaylap) = " + pNgayLap.Month.ToString()
                     + "      and   date_part('year',ngaylap)  = " + pNgayLap.Year.ToString()
                     + "      and a.xoa = 0 "
                     + "       and a.noitru = " + pNoiTru.ToString()
                     + "      and a.loaixn = '" + strLoaixn + "'";
            }
            else
            {
                // Same filters without sohd, and a different column order, so callers should read
                // columns by name rather than by position.
                sQry = "select a.stt, a.kyhieu, a.sohd, a.mahh,b.tenhh, b.dvt, a.giavat, a.giaban, a.handung, "
                     + "            a.visa, a.solo, a.soluong, a.sang, a.trua, a.chieu, a.toi, "
                     + "            a.thanhtien, a.cachuong, a.iddienbien, "
                     + "            cast(0 as varchar) as trangthai,cast(0 as varchar) as change "
                     + " from " + oTableName.tbl_c_pshdxn + " a "
                     + " left outer join " + oTableName.tbl_dmthuoc + " b on a.mahh = b.mahh "
                     + "    where a.xoa  = 0 "
                     + "       and a.noitru  = " + pNoiTru.ToString()
                     + "       and date_part('day',ngaylap)   = " + pNgayLap.Day.ToString()
                     + "       and date_part('month',ngaylap) = " + pNgayLap.Month.ToString()
                     + "       and date_part('year',ngaylap)  = " + pNgayLap.Year.ToString()
                     + "       and a.loaixn = '" + strLoaixn + "'";
            }

            return this.GetTable("", sQry);
        }

        /// <summary>
        /// Deletes this workstation's scratch rows for one slip, matching on machine names,
        /// department (strMaKhoa), warehouse (strMaKhoCP) and movement type. Month and year are not
        /// part of the match.
        /// </summary>
        public void DeleteTemp(string pSoHD, NpgsqlTransaction pTrans)
        {
            string sQry = "delete from " + clsTableName.T_bangtemp + " where sohd = :sohd "
                        + "  and  upper(loaixn) = :loaixn "
                        + "  and  tenmay   = :tenmay "
                        + "  and  tenmaywin   = :tenmaywin "
                        + "  and  madv   = :madv "
                        + "  and  khocp   = :khocp";

            NpgsqlCommand prcm = new NpgsqlCommand(sQry, this.bsConn);
            // Null values become empty strings so that the parameter always carries a value; a
            // null field therefore matches only rows stored with ''.
            prcm.Parameters.Add("sohd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSoHD ?? "";
            // Both sides are upper-cased, so the movement-type match ignores case; strLoaixn must
            // not be null because ToUpper is called on it.
            prcm.Parameters.Add("loaixn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.strLoaixn.ToUpper();
            prcm.Parameters.Add("tenmay", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.strTenMay ?? "";
            prcm.Parameters.Add("tenmaywin", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.sTenMayWin ?? "";
            prcm.Parameters.Add("madv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.strMaKhoa ?? "";
            prcm.Parameters.Add("khocp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.strMaKhoCP ?? "";
            // Running on the caller's transaction lets the delete roll back together with the
            // stock updates around it.
            prcm.Transaction = pTrans;
            prcm.ExecuteNonQuery();
        }

        /// <summary>
        /// Deletes scratch rows for a cabinet stock-count session, matched by machine, cabinet
        /// code, month, year, count flag and movement type. Unlike DeleteTemp it takes every key as
        /// an argument instead of reading the adapter fields.
        /// </summary>
        public void DeleteTemp_CanKho(string pTenmay, string pMaKhoTuTruc, string pThangKT, string pNamKT, int pDaCanKho, string pLoaiXN, NpgsqlTransaction pTrans)
        {
            string sQry = "delete from " + clsTableName.T_bangtemp + " where tenmay = :tenmay "
                        + "  and  tutruc = :tutruc "
                        + "  and  thangkt = :thangkt "
                        + "  and  namkt = :namkt "
                        + "  and  COALESCE(da_can_kho,0) = :da_can_kho "
                        + "  and  upper(loaixn) = :loaixn";

            NpgsqlCommand prcm = new NpgsqlCommand(sQry, this.bsConn);
            prcm.Parameters.Add("tenmay", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTenmay ?? "";
            prcm.Parameters.Add("tutruc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKhoTuTruc ?? "";
            prcm.Parameters.Add("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThangKT ?? "";
            prcm.Parameters.Add("namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNamKT ?? "";
            // The SQL side uses COALESCE(da_can_kho,0), so passing 0 also deletes rows whose flag
            // is NULL.
            prcm.Parameters.Add("da_can_kho", NpgsqlTypes.NpgsqlDbType.Integer).Value = pDaCanKho;
            // pLoaiXN must not be null, because it is upper-cased before binding.
            prcm.Parameters.Add("loaixn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLoaiXN.ToUpper();
            prcm.Transaction = pTrans;
            prcm.ExecuteNonQuery();
        }

        /// <summary>
        /// Sets trangthai on this workstation's scratch rows for one drug on one slip and working
        /// date. AddHangHoa sets it to "2" after it releases a line's reservation, which marks that
        /// row as superseded.
        /// </summary>
        public void UpdStatusTemp(string pMahh, string pSoHD, DateTime pNgayLV, string pTrangThai, string pChange, NpgsqlTransaction pTrans)
        {
            string sQry = "update " + clsTableName.T_bangtemp + " set "
                        + "    trangthai = :trangthai "
                        + "where mahh   = :mahh "
                        + "  and  sohd   = :sohd "
                        + "  and  tenmay   = :tenmay "
                        + "  and  tenmaywin   = :tenmaywin "
                        + "  and  madv   = :madv "
                        + "  and  khocp   = :khocp "
                        + "  and  upper(loaixn) = :loaixn "
                        + "  and  ngaylv = :ngaylv ";

            NpgsqlCommand prcm = new NpgsqlCommand(sQry, this.bsConn);
            prcm.Parameters.Add("trangthai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTrangThai ?? "";
            prcm.Parameters.Add("mahh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMahh ?? "";
            prcm.Parameters.Add("sohd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSoHD ?? "";
            prcm.Parameters.Add("tenmay", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.strTenMay ?? "";
            prcm.Parameters.Add("tenmaywin", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.sTenMayWin ?? "";
            prcm.Parameters.Add("madv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.strMaKhoa ?? "";
            prcm.Parameters.Add("khocp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.strMaKhoCP ?? "";
            prcm.Parameters.Add("loaixn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.strLoaixn.ToUpper();
            // Bound as a Date, so only the date part of pNgayLV takes part in the match.
            prcm.Parameters.Add("ngaylv", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayLV;

            prcm.Transaction = pTrans;
            prcm.ExecuteNonQuery();
        }

        /// <summary>
        /// Inserts one scratch row for a reserved lot portion. The adapter supplies movement type,
        /// module, machine names, warehouse, period and department, so this row is found again by
        /// CheckTemp, DeleteTemp and UpdStatusTemp under the same session keys. The price and
        /// quantity arguments are objects bound as Numeric and must hold values Npgsql can convert
        /// to numeric.
        /// </summary>
        public void AddTemp(string pFormStatus, string pSoHD, DateTime pNgayHD, string pMahh
                          , object pGiaVat, object pGiaXuat, string pHandung, string pVisa
                          , string pSolo, object pSoLuong, object pTonKho, string pTrangThai
                          , string pChange, string pTuTruc, NpgsqlTransaction pTrans)
        {
            string sQry = " insert into " + clsTableName.T_bangtemp + " "
                        + "       (formstatus,mahh,giavat,giaxuat,handung,visa,solo,soluong,sohd,ngaylv, "
                        + "        loaixn,trangthai,change, module, tenmay, tenmaywin, khocp, thangkt, namkt, madv, tutruc) "
                        + " values (:formstatus,:mahh,:giavat,:giaxuat,:handung,:visa,:solo,:soluong,:sohd,:ngaylv, "
                        + "        :loaixn,:trangthai,:change, :module, :tenmay, :tenmaywin, :khocp, :thangkt, :namkt, :madv, :tutruc)";

            NpgsqlCommand prcm = new NpgsqlCommand(sQry, this.bsConn);
            prcm.Parameters.Add("formstatus", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pFormStatus;
            prcm.Parameters.Add("mahh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMahh;
            prcm.Parameters.Add("giavat", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pGiaVat;
            prcm.Parameters.Add("giaxuat", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pGiaXuat;
            prcm.Parameters.Add("handung", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHandung;
            prcm.Parameters.Add("visa", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pVisa;
            prcm.Parameters.Add("solo", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSolo;
            prcm.Parameters.Add("soluong", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pSoLuong;
            prcm.Parameters.Add("sohd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSoHD;
            prcm.Parameters.Add("ngaylv", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayHD;
            // Stored without upper-casing; the readers compare upper(loaixn), so either case is
            // found again.
            prcm.Parameters.Add("loaixn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.strLoaixn;
            prcm.Parameters.Add("trangthai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTrangThai;
            prcm.Parameters.Add("change", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pChange;
            prcm.Parameters.Add("tutruc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTuTruc;
            prcm.Parameters.Add("module", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.sModule;
            prcm.Parameters.Add("tenmay", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.strTenMay;
            prcm.Parameters.Add("tenmaywin", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.sTenMayWin;
            prcm.Parameters.Add("khocp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.strMaKhoCP;
            // The period comes from strThang and strNam, which is what CheckTemp filters on, so
            // changing the period between AddTemp and CheckTemp hides earlier rows.
            prcm.Parameters.Add("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.strThang;
            prcm.Parameters.Add("namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.strNam;
            prcm.Parameters.Add("madv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.strMaKhoa;

            prcm.Transaction = pTrans;
            prcm.ExecuteNonQuery();
        }

        /// <summary>
        /// Lists the current session's scratch rows with drug name and unit. It filters on movement
        /// type, machine names, department and period, but not on slip number or warehouse. giaxuat
        /// is renamed giaban and thanhtien is computed in SQL as giavat * soluong, for example 1200
        /// × 3 = 3600.
        /// </summary>
        public DataTable CheckTemp()
        {
            string sQry = " select a.mahh,b.tenhh,b.dvt,a.giavat,a.giaxuat as giaban, "
                        + "     a.handung,a.visa,a.solo,a.soluong,a.sohd,a.giavat * a.soluong as thanhtien, "
                        + "     a.ngaylv,a.loaixn,a.trangthai,a.formstatus,a.change "
                        + "   from  " + clsTableName.T_bangtemp + " a "
                        + "  left join current.dmthuoc b on a.mahh = b.mahh "
                        + "  where upper(a.loaixn) = :loaixn "
                        + "    AND tenmay = :tenmay "
                        + "    AND madv = :madv "
                        + "    AND tenmaywin = :tenmaywin "
                        + "    AND thangkt = :thangkt "
                        + "    AND namkt = :namkt";

            NpgsqlCommand prcm = new NpgsqlCommand(sQry, this.bsConn);
            prcm.Parameters.Add("loaixn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.strLoaixn.ToUpper();
            prcm.Parameters.Add("tenmay", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.strTenMay ?? "";
            prcm.Parameters.Add("madv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.strMaKhoa ?? "";
            prcm.Parameters.Add("tenmaywin", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.sTenMayWin ?? "";
            prcm.Parameters.Add("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.strThang ?? "";
            prcm.Parameters.Add("namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.strNam ?? "";
            // The adapter fills a fresh table, so an empty session returns a table with columns
            // and no rows.
            DataTable dt = new DataTable();
            
            NpgsqlDataAdapter da = new NpgsqlDataAdapter();
            da.SelectCommand = prcm;
            da.Fill(dt);

            return dt;
        }

        // Lấy toàn bộ danh sách hàng hóa, giá, số lô của tất cả các hàng hóa trong tồn kho
        // hàng hóa, mà phiếu đang lên chi tiết có trong danh sách
        public DataTable GetTableTonKho(string pKhoCP, string pMaHang)
        {
            // Main-warehouse stock only: rows with an empty or null madv for the given khocp in
            // the adapter's period. pMaHang is inserted as written and must already be a
            // parenthesised SQL list such as ('A','B'). Rows are grouped per drug, price pair and
            // expiry, summing tamxuat (null as 0) and tondau+nhap-xuat. Rows where any of those
            // three is null add nothing to toncuoi, and rows with a null uutien fail the != '2'
            // test.
            string sQry = " select mahh, giavat, giaxuat, handung, sum(coalesce(tamxuat, 0)) as tamxuat, sum(tondau+nhap-xuat) as toncuoi "
                        + " from " + clsTableName.T_pstonkho
                        + " where khocp ='" + QuoteSafe(pKhoCP) + "' "
                        + "       and thangkt = '" + this.strThang + "' "
                        + "       and namkt = '" + this.strNam + "' "
                        + "       and xoa = 0 "
                        + "       and uutien != '2' "
                        + "       and coalesce(madv,'') = '' "
                        + "       and mahh in " + pMaHang
                        + " group by mahh, giavat, giaxuat, handung "
                        + " order by mahh";

            // toncuoi here does not subtract tamxuat; the two come back as separate columns for
            // the caller to combine.
            return this.GetTable(sQry);
        }

        // Lấy toàn bộ danh sách hàng hóa, giá, số lô của tất cả các hàng hóa trong tồn kho
        // hàng hóa, mà phiếu đang lên chi tiết có trong danh sách
        public DataTable GetTableTonKhoTuTruc(string pKhoCP, string pMaHang)
        {
            // Same grouping as GetTableTonKho, but for cabinet stock: pKhoCP is matched against
            // madv and only rows with a non-empty madv are kept.
            string sQry = " select mahh, giavat, giaxuat, handung, sum(coalesce(tamxuat, 0)) as tamxuat, sum(tondau+nhap-xuat) as toncuoi "
                        + " from " + clsTableName.T_pstonkho
                        + " where madv = '" + QuoteSafe(pKhoCP) + "' "
                        + "       and thangkt = '" + this.strThang + "' "
                        + "       and namkt = '" + this.strNam + "' "
                        + "       and xoa = 0 "
                        + "       and uutien != '2' "
                        + "       and coalesce(madv,'') != '' "
                        + "       and mahh in " + pMaHang
                        + " group by mahh, giavat, giaxuat, handung "
                        + " order by mahh";

            return this.GetTable(sQry);
        }

        // Cập nhật số lượng cho kho có số hóa đơn
        public void CNTonKho(string pKhoCP, string pSoHD, string pMahh, object pGiaVat, object pGiaXuat, string pHandung, object pSoLuong, string pSoLo, Boolean pTheoSoLo, NpgsqlTransaction pTrans)
        {
            // Changes the reserved quantity (tamxuat) of main-warehouse stock rows that match the
            // drug, both prices, expiry, period and warehouse. A positive pSoLuong reserves and a
            // negative one releases. Prices and quantity are inserted as text, so their ToString
            // form must be a valid SQL number.
            string sQry = "";

            // With pTheoSoLo the match also requires the lot number; without it, every lot that
            // shares the prices and expiry is updated.
            if (pTheoSoLo == false)
            {
                // The quantity is wrapped in parentheses so a negative value gives "+ (-3)".
                // coalesce turns a null tamxuat into 0 before the addition, so the result is not
                // null.
                sQry = " update " + this.oTableName.tbl_c_pstonkho
                     + " set    tamxuat      =  coalesce(tamxuat,0)    + (" + pSoLuong + ")"
                     + " where mahh  = '" + QuoteSafe(pMahh) + "'"
                     + "   and giavat   =  " + pGiaVat
                     + "   and giaxuat  =  " + pGiaXuat
                     + "   and coalesce(handung,'') = '" + QuoteSafe(pHandung) + "'"
                     + "   and thangkt = '" + this.strThang + "'"
                     + "   and namkt   = '" + this.strNam + "'"
                     + "   and xoa     = 0"
                     + "   and upper(khocp)   = '" + QuoteSafe(pKhoCP.ToUpper()) + "'"
                     + "   and coalesce(madv,'') = '' ";
            }
            else
            {
                // The lot number is trimmed before comparing, so pSoLo must not be null.
                sQry = " update " + this.oTableName.tbl_c_pstonkho
                     + " set    tamxuat      =  coalesce(tamxuat,0)    + (" + pSoLuong + ")"
                     + " where mahh  = '" + QuoteSafe(pMahh) + "'"
                     + "   and giavat   =  " + pGiaVat
                     + "   and giaxuat  =  " + pGiaXuat
                     + "   and coalesce(handung,'') = '" + QuoteSafe(pHandung) + "'"
                     + "   and coalesce(solo,'') = '" + QuoteSafe(pSoLo.Trim()) + "'"
                     + "   and thangkt = '" + this.strThang + "'"
                     + "   and namkt   = '" + this.strNam + "'"
                     + "   and xoa     = 0"
                     + "   and upper(khocp)   = '" + QuoteSafe(pKhoCP.ToUpper()) + "'"
                     + "   and coalesce(madv,'') = '' ";
            }

            // PgUpdate runs the statement on pTrans, so the change commits or rolls back with the
            // rest of the caller's work.
            PgUpdate(sQry, pTrans);
        }

        // Cập nhật số lượng cho kho có sô hóa đơn
        public void CNTonKhoTuTruc(string pSoHD, string pMahh, object pGiaVat, object pGiaXuat, string pHandung, object pSoLuong, string pMaKhoTuTruc, string pSoLo, Boolean pTheoSoLo, NpgsqlTransaction pTrans)
        {
            // Cabinet stock is changed for real rather than reserved: xuat goes up and toncuoi
            // goes down by pSoLuong in one statement. Rows are found by cabinet code in madv,
            // case-insensitive drug code, prices, expiry and period. pMahh and pMaKhoTuTruc must
            // not be null because they are upper-cased.
            string sQry = "";

            if (pTheoSoLo == false)
            {
                // For example xuat 5, toncuoi 20 and pSoLuong 3 become xuat 8 and toncuoi 17; a
                // negative pSoLuong reverses that.
                sQry = " update " + this.oTableName.tbl_c_pstonkho
                     + " set    xuat        =  coalesce(xuat,0)    + (" + pSoLuong + "), "
                     + "        toncuoi     =  coalesce(toncuoi,0) - (" + pSoLuong + ") "
                     + " where upper(mahh)  = '" + QuoteSafe(pMahh.ToUpper()) + "'"
                     + "   and giavat       =  " + pGiaVat
                     + "   and giaxuat      =  " + pGiaXuat
                     + "   and coalesce(handung,'') = '" + QuoteSafe(pHandung) + "'"
                     + "   and thangkt = '" + this.strThang + "'"
                     + "   and namkt   = '" + this.strNam + "'"
                     + "   and xoa = 0 "
                     + "   and upper(madv)   = '" + QuoteSafe(pMaKhoTuTruc.ToUpper()) + "'";
            }
            else
            {
                // Adds the lot match; pSoLo is compared without trimming, unlike CNTonKho.
                sQry = " update " + this.oTableName.tbl_c_pstonkho
                     + " set    xuat        =  coalesce(xuat,0)    + (" + pSoLuong + "), "
                     + "        toncuoi     =  coalesce(toncuoi,0) - (" + pSoLuong + ") "
                     + " where upper(mahh)  = '" + QuoteSafe(pMahh.ToUpper()) + "'"
                     + "   and giavat       =  " + pGiaVat
                     + "   and giaxuat      =  " + pGiaXuat
                     + "   and coalesce(handung,'') = '" + QuoteSafe(pHandung) + "'"
                     + "   and coalesce(solo,'') = '" + QuoteSafe(pSoLo) + "'"
                     + "   and thangkt = '" + this.strThang + "'"
                     + "   and namkt   = '" + this.strNam + "'"
                     + "   and xoa = 0 "
                     + "   and upper(madv)   = '" + QuoteSafe(pMaKhoTuTruc.ToUpper()) + "'";
            }

            PgUpdate(sQry, pTrans);
        }

        public double GetHangHoaTonCuoi(string strThang, string strNam, string pMaHH, string pKhoCP)
        {
            // The query uses the adapter's own period, this.strThang and this.strNam, which the
            // same-named parameters would otherwise hide.
            return base.GetHangHoaTonCuoi(this.strThang, this.strNam, pMaHH, pKhoCP);
        }

        public double GetHangHoaTonCuoiTuTruc(string strThang, string strNam, string pMaHH, string pKhoCP)
        {
            // Delegates to the base cabinet query and likewise passes the adapter's own period.
            return base.GetHangHoaTonCuoiTuTruc(this.strThang, this.strNam, pMaHH, pKhoCP);
        }

        /// <summary>
        /// Replaces a drug's lines in pDtChiTiet with lines allocated lot by lot from stock, inside
        /// one transaction. Old lines for the drug are set to trangthai 2 and, unless pStatus is
        /// "S", their reservation is released. The quantity is then split across lots in the order
        /// the lot table gives, and each new portion is reserved and logged as a scratch row. With
        /// pStatus "S" only the in-memory tables change. pDtChiTiet must contain every column
        /// assigned below, including giabhyt, giakc, tienvat and thanhtienbhyt.
        /// </summary>
        public void AddHangHoa(bool pSuaHang, string pStatus, DateTime pNgayLV, string pSoHD, string pMakh
                , string pMaHangUpdate, double pSoLuongUpDate, string pMaHang, double pSoLuong, double pSang
                , double pTrua, double pChieu, double pToi, string pCachUong, DataTable pDtLoHH, DataTable pDtChiTiet
                , string pKhoCP, int pSTTThuoc, bool pTheoSoLo)
        {
            // Stays null until a transaction begins, so the catch block can tell whether there is
            // anything to roll back.
            NpgsqlTransaction prsTrans = null;
            // Snapshot of the detail table, put back by the catch block so a failure leaves the
            // caller's grid as it was.
            DataTable dtChiTietCu = pDtChiTiet.Copy();
            try
            {
                // The edit path re-allocates pMaHang; the lines it releases are picked by
                // pMaHangUpdate.
                if (pSuaHang == true)
                {
                    // Lấy danh sách các lô hàng
                    DataTable dtCacLoHHTCTH = GetCacLoHangHoa(this.strThang, this.strNam, pMaHang, pKhoCP);

                    // Cộng lại tồn cuối của những chi tiết đã lên kế truoc
                    foreach (DataRow drHH in dtCacLoHHTCTH.Rows)
                    {
                        // Adds the quantity of each still-active line back onto its lot's toncuoi,
                        // so stock held by the line being edited counts as free again when the new
                        // amount is allocated.
                        foreach (DataRow drCT in pDtChiTiet.Rows)
                        {
                            // Object.Equals on boxed values needs the same runtime type, so a
                            // decimal in one table and a double in the other never match. A line's
                            // giaban is compared with the lot's giaxuat.
                            if (drHH["mahh"].Equals(drCT["mahh"]) &&
                                drHH["giavat"].Equals(drCT["giavat"]) &&
                                drHH["giaxuat"].Equals(drCT["giaban"]) &&
                                drHH["handung"].Equals(drCT["handung"]) &&
                                (drCT["trangthai"]?.ToString()??"") != "2")
                            {
                                // Lot 4 with toncuoi 6 and an existing line of 4 on that lot gives
                                // 10 available for re-allocation.
                                drHH["toncuoi"] = Convert.ToDouble(drHH["toncuoi"]) + Convert.ToDouble(drCT["soluong"]);
                                dtCacLoHHTCTH.AcceptChanges();
                            }
                        }
                    }

                    // The transaction starts only after the lot query and the add-back, so an
                    // error before this point has nothing to roll back.
                    prsTrans = this.bsConn.BeginTransaction();

                    double dbl_soluongxuat = 0, dbl_slxuathientai = 0;

                    foreach (DataRow drCT in pDtChiTiet.Rows)
                    {
                        string sHhTrangThai = drCT["trangthai"]?.ToString() ?? "";
                        string sHhMahh = drCT["mahh"]?.ToString() ?? "";
                        double dbl_giavatcttu = Convert.ToDouble(drCT["giavat"]);
                        double dbl_giabancttu = Convert.ToDouble(drCT["giaban"]);
                        string sHhHandung = drCT["handung"]?.ToString() ?? "";

                        string sHhSolo = drCT["solo"]?.ToString() ?? "";
                        string sHhVisa = drCT["visa"]?.ToString() ?? "";
                        
                        // Negated so that CNTonKho subtracts the line's quantity from tamxuat and
                        // releases the reservation.
                        double dbl_slxuatcttu = -Convert.ToDouble(drCT["soluong"]);

                        // Lines already at trangthai 2 are skipped, so a line is never released
                        // twice within one call.
                        if (sHhTrangThai != "2" && sHhMahh == pMaHangUpdate)
                        {
                            if (pStatus != "S")
                            {
                                CNTonKho(pKhoCP, pSoHD, sHhMahh, dbl_giavatcttu, dbl_giabancttu, sHhHandung, dbl_slxuatcttu, sHhSolo, pTheoSoLo, prsTrans);
                                UpdStatusTemp(sHhMahh, pSoHD, pNgayLV, "2", "1", prsTrans);
                            }
                            
                            // Set in both modes so that later passes and the caller treat the line
                            // as superseded.
                            drCT["trangthai"] = 2;
                        }
                    }

                    // Allocation walks the lots in the order GetCacLoHangHoa returns them, filling
                    // from the first lot that has stock.
                    foreach (DataRow drToncuoi in dtCacLoHHTCTH.Rows)
                    {
                        double dbl_toncuoi = Convert.ToDouble(drToncuoi["toncuoi"]);

                        // Lots with zero or negative stock get no line.
                        if (dbl_toncuoi > 0)
                        {
                            // add vào dt_chitiet
                            DataRow drchitiet = pDtChiTiet.NewRow();
                            drchitiet["mahh"] = drToncuoi["mahh"];
                            drchitiet["tenhh"] = drToncuoi["tenhh"];
                            drchitiet["dvt"] = drToncuoi["dvt"];
                            drchitiet["giavat"] = drToncuoi["giavat"];
                            drchitiet["giaban"] = drToncuoi["giaxuat"];
                            drchitiet["giabhyt"] = drToncuoi["giabhyt"];
                            drchitiet["giakc"] = drToncuoi["giakc"];
                            drchitiet["handung"] = drToncuoi["handung"];
                            drchitiet["visa"] = drToncuoi["visa"];
                            drchitiet["solo"] = drToncuoi["solo"];
                            drchitiet["trangthai"] = 1;
                            drchitiet["change"] = 1;
                            drchitiet["cachuong"] = pCachUong;
                            drchitiet["stt"] = pSTTThuoc;

                            // When the lot covers the remainder, the line takes all of it with the
                            // dosing fields. Otherwise it takes the whole lot with the dosing
                            // fields at 0. For 10 requested over lots of 4 and 8, the lines are 4
                            // (dosing 0) and 6 (dosing set).
                            if (dbl_toncuoi >= pSoLuong)
                            {
                                drchitiet["soluong"] = pSoLuong;
                                drchitiet["sang"] = pSang;
                                drchitiet["trua"] = pTrua;
                                drchitiet["chieu"] = pChieu;
                                drchitiet["toi"] = pToi;

                                // Prefixing "0" turns an empty or DBNull price into "0" and leaves
                                // "2500" as "02500", which is 2500. The amount is rounded to isole
                                // decimals with halves away from zero, so 3751.5 becomes 3752 when
                                // isole is 0.
                                Double dbl_thanhtien = Math.Round(pSoLuong * Convert.ToDouble("0" + drToncuoi["giaxuat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                Double dbl_tienvat = Math.Round(pSoLuong * Convert.ToDouble("0" + drToncuoi["giavat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                // An empty text form, including DBNull, is treated as a price of
                                // 0; any other value is converted directly.
                                Double dbl_tienbhyt = Math.Round(pSoLuong * Convert.ToDouble((drToncuoi["giabhyt"]?.ToString() ?? "") == "" ? 0 : drToncuoi["giabhyt"]), isole, MidpointRounding.AwayFromZero);

                                drchitiet["thanhtien"] = dbl_thanhtien;
                                drchitiet["tienvat"] = dbl_tienvat;
                                drchitiet["thanhtienbhyt"] = dbl_tienbhyt;

                                dbl_slxuathientai = pSoLuong;
                                // Setting exactly 0 here is what makes the equality test further
                                // down end the loop.
                                pSoLuong = 0;
                            }
                            else
                            {
                                drchitiet["soluong"] = dbl_toncuoi;
                                drchitiet["sang"] = 0;
                                drchitiet["trua"] = 0;
                                drchitiet["chieu"] = 0;
                                drchitiet["toi"] = 0;

                                Double dbl_thanhtien = Math.Round(dbl_toncuoi * Convert.ToDouble("0" + drToncuoi["giaxuat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                Double dbl_tienvat = Math.Round(dbl_toncuoi * Convert.ToDouble("0" + drToncuoi["giavat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                Double dbl_tienbhyt = Math.Round(dbl_toncuoi * Convert.ToDouble((drToncuoi["giabhyt"]?.ToString() ?? "") == "" ? 0 : drToncuoi["giabhyt"]), isole, MidpointRounding.AwayFromZero);

                                drchitiet["thanhtien"] = dbl_thanhtien;
                                drchitiet["tienvat"] = dbl_tienvat;
                                drchitiet["thanhtienbhyt"] = dbl_tienbhyt;

                                dbl_slxuathientai = dbl_toncuoi;
                                // A shortfall carries to the next lot; if every lot runs out
                                // first, the loop ends with part of the quantity unallocated and
                                // no error is raised.
                                pSoLuong = pSoLuong - dbl_toncuoi;
                            }

                            pDtChiTiet.Rows.Add(drchitiet);
                            // AcceptChanges resets RowState to Unchanged, so the new lines stand
                            // out only through trangthai 1 and change 1.
                            pDtChiTiet.AcceptChanges();

                            // cập nhật chi tiết tạm
                            if (pStatus != "S")
                            {
                                // Reserves the allocated portion, a positive value, on the lot it
                                // came from.
                                CNTonKho(pKhoCP, pSoHD, drToncuoi["mahh"]?.ToString() ?? "", drToncuoi["giavat"], drToncuoi["giaxuat"], drToncuoi["handung"]?.ToString() ?? "", dbl_slxuathientai, drToncuoi["solo"]?.ToString() ?? "", pTheoSoLo, prsTrans);
                                // Logs the portion as a scratch row with trangthai and change "1"
                                // and an empty cabinet code, in the same transaction as the
                                // reservation.
                                AddTemp(pStatus, pSoHD, pNgayLV, drToncuoi["mahh"]?.ToString() ?? "", drToncuoi["giavat"], drToncuoi["giaxuat"], drToncuoi["handung"]?.ToString() ?? "", drToncuoi["visa"]?.ToString() ?? "", drToncuoi["solo"]?.ToString() ?? "", dbl_slxuathientai, dbl_slxuathientai, "1", "1", "", prsTrans);
                            }
                        }

                        // Exact comparison is enough because the covering branch assigns 0
                        // outright.
                        if (pSoLuong == 0)
                        {
                            break;
                        }
                    }
                    // Committed even in "S" mode, where nothing was written.
                    prsTrans.Commit();
                }
                else
                {
                    double dbl_slxuathientai = 0;

                    // Running total of the quantity on the drug's active lines; it is added to the
                    // request so old and new amounts are allocated again as one.
                    double dbl_soluongxuatttdichuyen = 0;
                    // -1 means no existing line was found; otherwise it holds the stt of the first
                    // active line, which the new lines reuse.
                    int stt = -1;

                    prsTrans = this.bsConn.BeginTransaction();

                    foreach (DataRow drCT in pDtChiTiet.Rows)
                    {
                        string sHhMahh = drCT["mahh"]?.ToString() ?? "";
                        string sHhTrangThai = drCT["trangthai"]?.ToString() ?? "";
                        // The "0" prefix makes an empty or DBNull stt read as 0.
                        int iSTT = Convert.ToInt32("0" + drCT["stt"]?.ToString());

                        if (sHhTrangThai != "2" && pMaHang == sHhMahh)
                        {
                            // For example, active lines of 3 and 2 plus a new request of 5 lead to
                            // 10 being allocated.
                            dbl_soluongxuatttdichuyen += Convert.ToDouble(drCT["soluong"]);

                            if (stt == -1) stt = iSTT;
                        }
                    }

                    // Each active line of the drug is matched to a lot in pDtLoHH by drug, both
                    // prices and expiry; the lot number is not part of this match.
                    foreach (DataRow drHH in pDtLoHH.Rows)
                    {
                        string sHhMahh = drHH["mahh"]?.ToString() ?? "";
                        double dbl_giavathh = Convert.ToDouble(drHH["giavat"]);
                        double dbl_giabanhh = Convert.ToDouble(drHH["giaxuat"]);
                        string sHhHandung = drHH["handung"]?.ToString() ?? "";

                        string sHhSolo = drHH["solo"]?.ToString() ?? "";
                        
                        foreach (DataRow drCT in pDtChiTiet.Rows)
                        {
                            string sHhMahhCT = drCT["mahh"]?.ToString() ?? "";
                            double dbl_giavatchitiet = Convert.ToDouble(drCT["giavat"]);
                            double dbl_giabanchitiet = Convert.ToDouble(drCT["giaban"]);
                            // Negated for CNTonKho, so the call releases the line's reserved
                            // quantity.
                            double dbl_soluongchitiet = -Convert.ToDouble(drCT["soluong"]);
                            string sHhHandungCT = drCT["handung"]?.ToString() ?? "";
                            
                            string sHhSoloCT = drCT["solo"]?.ToString() ?? "";
                            string sHhVisaCT = drCT["visa"]?.ToString() ?? "";
                            string sHhTrangThaiCT = drCT["trangthai"]?.ToString() ?? "";

                            if (sHhTrangThaiCT != "2" && sHhMahh == sHhMahhCT && dbl_giavathh == dbl_giavatchitiet && dbl_giabanhh == dbl_giabanchitiet && sHhHandung == sHhHandungCT)
                            {
                                // In database mode the reservation is released and the scratch row
                                // marked 2; in "S" mode the quantity is added back onto pDtLoHH's
                                // toncuoi instead.
                                if (pStatus != "S")
                                {
                                    CNTonKho(pKhoCP, pSoHD, sHhMahhCT, dbl_giavatchitiet, dbl_giabanchitiet, sHhHandungCT, dbl_soluongchitiet, sHhSoloCT, pTheoSoLo, prsTrans);
                                    UpdStatusTemp(sHhMahhCT, pSoHD, pNgayLV, "2", "1", prsTrans);
                                }
                                else
                                {
                                    drHH["toncuoi"] = Convert.ToDouble(drHH["toncuoi"]) + Convert.ToDouble(drCT["soluong"]);
                                }

                                drCT["trangthai"] = 2;
                            }
                        }
                    }
                    DataTable dtCacLoHHTCTH;

                    // Database mode reads the lots again; "S" mode works on a copy of pDtLoHH that
                    // already includes the added-back quantities.
                    if (pStatus != "S")
                        dtCacLoHHTCTH = GetCacLoHangHoa(this.strThang, this.strNam, pMaHang, pKhoCP);
                    else
                        dtCacLoHHTCTH = pDtLoHH.Copy();

                    // The combined quantity is now spread over the lots, as in the edit path.
                    pSoLuong = pSoLuong + dbl_soluongxuatttdichuyen;
                    
                    foreach (DataRow drToncuoi in dtCacLoHHTCTH.Rows)
                    {
                        Double dbl_toncuoi = Convert.ToDouble(drToncuoi["toncuoi"]);

                        if (dbl_toncuoi > 0)
                        {
                            // add vào dt_chitiet
                            DataRow drchitiet = pDtChiTiet.NewRow();
                            drchitiet["mahh"] = drToncuoi["mahh"];
                            drchitiet["tenhh"] = drToncuoi["tenhh"];
                            drchitiet["dvt"] = drToncuoi["dvt"];
                            drchitiet["giavat"] = drToncuoi["giavat"];
                            drchitiet["giaban"] = drToncuoi["giaxuat"];
                            drchitiet["giabhyt"] = drToncuoi["giabhyt"];
                            drchitiet["giakc"] = drToncuoi["giakc"];
                            drchitiet["handung"] = drToncuoi["handung"];
                            drchitiet["visa"] = drToncuoi["visa"];
                            drchitiet["solo"] = drToncuoi["solo"];
                            drchitiet["trangthai"] = 1;
                            drchitiet["change"] = 1;
                            drchitiet["cachuong"] = pCachUong;
                            // New lines keep the stt of the drug's earlier line when there was
                            // one, otherwise they take pSTTThuoc.
                            drchitiet["stt"] = (stt != -1) ? stt : pSTTThuoc;

                            if (dbl_toncuoi >= pSoLuong)
                            {
                                drchitiet["soluong"] = pSoLuong;
                                drchitiet["sang"] = pSang;
                                drchitiet["trua"] = pTrua;
                                drchitiet["chieu"] = pChieu;
                                drchitiet["toi"] = pToi;

                                // Same pricing as the edit path: the "0" prefix covers empty
                                // prices, and the amount is rounded to isole decimals with halves
                                // away from zero.
                                Double dbl_thanhtien = Math.Round(pSoLuong * Convert.ToDouble("0" + drToncuoi["giaxuat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                Double dbl_tienvat = Math.Round(pSoLuong * Convert.ToDouble("0" + drToncuoi["giavat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                Double dbl_tienbhyt = Math.Round(pSoLuong * Convert.ToDouble((drToncuoi["giabhyt"]?.ToString() ?? "") == "" ? 0 : drToncuoi["giabhyt"]), isole, MidpointRounding.AwayFromZero);

                                drchitiet["thanhtien"] = dbl_thanhtien;
                                drchitiet["tienvat"] = dbl_tienvat;
                                drchitiet["thanhtienbhyt"] = dbl_tienbhyt;

                                dbl_slxuathientai = pSoLuong;
                                pSoLuong = 0;
                            }
                            else
                            {
                                drchitiet["soluong"] = dbl_toncuoi;
                                drchitiet["sang"] = 0;
                                drchitiet["trua"] = 0;
                                drchitiet["chieu"] = 0;
                                drchitiet["toi"] = 0;

                                Double dbl_thanhtien = Math.Round(dbl_toncuoi * Convert.ToDouble("0" + drToncuoi["giaxuat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                Double dbl_tienvat = Math.Round(dbl_toncuoi * Convert.ToDouble("0" + drToncuoi["giavat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                Double dbl_tienbhyt = Math.Round(dbl_toncuoi * Convert.ToDouble((drToncuoi["giabhyt"]?.ToString() ?? "") == "" ? 0 : drToncuoi["giabhyt"]), isole, MidpointRounding.AwayFromZero);

                                drchitiet["thanhtien"] = dbl_thanhtien;
                                drchitiet["tienvat"] = dbl_tienvat;
                                drchitiet["thanhtienbhyt"] = dbl_tienbhyt;

                                dbl_slxuathientai = dbl_toncuoi;
                                pSoLuong = pSoLuong - dbl_toncuoi;
                            }

                            pDtChiTiet.Rows.Add(drchitiet);
                            pDtChiTiet.AcceptChanges();

                            // cập nhật chi tiết tạm
                            if (pStatus != "S")
                            {
                                // Reserves the portion and logs it as a scratch row within the
                                // open transaction.
                                CNTonKho(pKhoCP, pSoHD, drToncuoi["mahh"]?.ToString() ?? "", drToncuoi["giavat"], drToncuoi["giaxuat"], drToncuoi["handung"]?.ToString() ?? "", dbl_slxuathientai, drToncuoi["solo"]?.ToString() ?? "", pTheoSoLo, prsTrans);
                                AddTemp(pStatus, pSoHD, pNgayLV, drToncuoi["mahh"]?.ToString() ?? "", drToncuoi["giavat"], drToncuoi["giaxuat"], drToncuoi["handung"]?.ToString() ?? "", drToncuoi["visa"]?.ToString() ?? "", drToncuoi["solo"]?.ToString() ?? "", dbl_slxuathientai, dbl_slxuathientai, "1", "1", "", prsTrans);
                            }
                        }

                        // Stops once a lot has covered the remaining quantity; later lots are left
                        // untouched.
                        if (pSoLuong == 0)
                        {
                            break;
                        }
                    }
                    prsTrans.Commit();
                }
            }
            catch (Exception ex)
            {
                // Rolls back only when a transaction was opened; an error during the first lot
                // read in the edit path leaves none.
                if (prsTrans != null)
                    prsTrans.Rollback();
                // Restores the caller's table in place from the snapshot, so references the caller
                // holds to pDtChiTiet stay valid.
                pDtChiTiet.Clear();
                pDtChiTiet.Merge(dtChiTietCu);
                // The exception is shown and not rethrown, so the caller continues with its table
                // restored and no exception to catch.
                MsgBoxAdv.Error("Lỗi thêm thuốc, VTTH.", ex);
            }
        }
    }
}
