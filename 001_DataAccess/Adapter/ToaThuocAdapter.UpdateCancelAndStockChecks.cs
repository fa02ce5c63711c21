/*
 * Reverses, re-posts and checks stock movements for a document identified by sohd against the
 * pstonkho stock table, and marks its header rows in pshdxn and chungtu with xoa = 1. Update first
 * checks lot stock for each detail row, then calls Delete to undo the quantities of the stored
 * detail and mark the headers, then Insert to write the new version, all on one transaction from
 * bsConn so any failure rolls every step back. The cancel and revert methods take rows flagged by
 * trangthai and change, undo or reapply their quantities through CNTonKho or CNTonKhoTuTruc, and
 * then clear the temp rows. Most stock methods choose between a warehouse path keyed by khocp with
 * an empty madv and a tutruc path keyed by madv, selected by pToaTuTruc. Month and year filters
 * come from the instance fields strThang and strNam.
 */
using System;
using System.Data;
using Npgsql;
using LibraryApp;
using System.Windows.Forms;
using System.Globalization;

namespace DataAccess.Adapter
{
    public partial class ToaThuocAdapter : PgFunctions
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, for example
        /// a'b becomes a''b. A null input returns null, which string concatenation turns into an
        /// empty string, so a null code ends up compared with ''.
        /// </summary>
        private static string QuoteSafe(string pValue)
        {
            return pValue == null ? null : pValue.Replace("'", "''");
        }

        /// <summary>
        /// Undoes the stock effect of a document and marks its pshdxn and chungtu rows deleted, all
        /// on pTrans. With pStatus false the quantities come from the stored detail read by
        /// GetChungTuDetail; with pStatus true they come from pDtChiTiet. The header marking runs
        /// in both modes, between the two stock blocks. Any exception is rethrown so the caller can
        /// roll back.
        /// </summary>
        private void Delete( bool pStatus,  string pSoHD,  DateTime pNgayHD, DateTime pNgayLap, DataTable pDtChiTiet, int pNoiTru, int pToaTuTruc, string pMaKhoTuTruc, string pKhoCP, string pKhoCPCha, NpgsqlTransaction pTrans )
        {
            DataTable oData;
            DateTime oDtNow = ClsOtherMethods.GetDateTimeSystem();
            string strSql = "";
            string aSql = "";
            try
            {
                if (!pStatus)
                {
                    // Reads the detail as it is stored now, so the reversal matches what was
                    // posted before, not what the caller is about to save.
                    oData = GetChungTuDetail(pSoHD, pNgayLap, pNoiTru);

                    // pToaTuTruc 0 means the warehouse path, keyed by khocp with an empty madv;
                    // any other value uses the tutruc path keyed by madv = pMaKhoTuTruc.
                    if (pToaTuTruc == 0)
                    {
                        foreach (DataRow oRow in oData.Rows)
                        {
                            aSql = "";
                            // Finds the current tamxuat of the exact stock row for this line: same
                            // warehouse, month, year, item, giavat, giaxuat equal to the line's
                            // giaban, and handung, with null handung and madv treated as empty.
                            aSql = aSql + " SELECT tamxuat FROM " + oTableName.tbl_c_pstonkho;
                            aSql = aSql + " WHERE khocp   = :khocp";
                            aSql = aSql + "   and thangkt = :thangkt";
                            aSql = aSql + "   and namkt   = :namkt";
                            aSql = aSql + "   and mahh    = :mahh";
                            // Prices are written straight into the SQL with the invariant culture
                            // so the decimal separator is always a dot, whatever the machine's
                            // regional settings.
                            aSql = aSql + "   and giavat  = " + Convert.ToString(oRow["giavat"], CultureInfo.InvariantCulture);
                            aSql = aSql + "   and giaxuat =  " + Convert.ToString(oRow["giaban"], CultureInfo.InvariantCulture);
                            aSql = aSql + "   and coalesce(handung,'')= :handung";
                            aSql += "   and coalesce(madv,'') = ''";

                            NpgsqlCommand cmd = new NpgsqlCommand(aSql, bsConn);
                            // The ?? "" keeps the parameters non-null; a null warehouse or period
                            // then matches only rows whose value is an empty string.
                            cmd.Parameters.AddWithValue("khocp", pKhoCP ?? "");
                            cmd.Parameters.AddWithValue("thangkt", strThang ?? "");
                            cmd.Parameters.AddWithValue("namkt", strNam ?? "");
                            cmd.Parameters.AddWithValue("mahh", oRow["mahh"].ToString());
                            cmd.Parameters.AddWithValue("handung", oRow["handung"].ToString());
                            Double dExists = Convert.ToDouble(cmd.ExecuteScalar());

                            Double dSoLuongTon = 0;
                            // Takes the smaller of the stored tamxuat and the line quantity so
                            // tamxuat is not pushed below zero. Example: soluong 8 with tamxuat 5
                            // subtracts 5, leaving 0; soluong 3 with tamxuat 10 subtracts 3,
                            // leaving 7.
                            if (dExists >= Convert.ToDouble(oRow["soluong"])) dSoLuongTon = Convert.ToDouble(oRow["soluong"]);
                            else dSoLuongTon = dExists;

                            strSql = "update " + oTableName.tbl_c_pstonkho;
                            // Uses the same row key as the SELECT above, so the subtraction lands
                            // on the row whose tamxuat was just read.
                            strSql = strSql + " set tamxuat   = coalesce(tamxuat,0)    - " + dSoLuongTon.ToString(CultureInfo.InvariantCulture);
                            strSql = strSql + " where khocp   = '" + QuoteSafe(pKhoCP) + "'";
                            strSql = strSql + "   and thangkt = '" + QuoteSafe(strThang) + "'";
                            strSql = strSql + "   and namkt   = '" + QuoteSafe(strNam) + "'";
                            strSql = strSql + "   and mahh    = '" + QuoteSafe(oRow["mahh"].ToString()) + "'";
                            strSql = strSql + "   and giavat  = " + Convert.ToString(oRow["giavat"], CultureInfo.InvariantCulture);
                            strSql = strSql + "   and giaxuat =  " + Convert.ToString(oRow["giaban"], CultureInfo.InvariantCulture);
                            strSql = strSql + "   and coalesce(handung,'')='" + QuoteSafe(oRow["handung"].ToString()) + "'";
                            strSql = strSql + "   and coalesce(madv,'') = ''";

                            PgUpdate(strSql, pTrans);
                        }
                    }
                    else
                    {
                        // On the tutruc path the issued quantity was booked directly in xuat and
                        // toncuoi, so both are put back in full: xuat drops by soluong and toncuoi
                        // rises by the same amount, with no clamping.
                        foreach (DataRow oRow in oData.Rows)
                        {
                            strSql = "update " + oTableName.tbl_c_pstonkho;
                            strSql = strSql + " set xuat    = xuat    - " + Convert.ToString(oRow["soluong"], CultureInfo.InvariantCulture) + ",";
                            strSql = strSql + "     toncuoi = toncuoi + " + Convert.ToString(oRow["soluong"], CultureInfo.InvariantCulture);
                            strSql = strSql + " where madv   = '" + QuoteSafe(pMaKhoTuTruc) + "'";
                            strSql = strSql + "   and thangkt = '" + QuoteSafe(strThang) + "'";
                            strSql = strSql + "   and namkt   = '" + QuoteSafe(strNam) + "'";
                            strSql = strSql + "   and mahh    = '" + QuoteSafe(oRow["mahh"].ToString()) + "'";
                            strSql = strSql + "   and giavat  = " + Convert.ToString(oRow["giavat"], CultureInfo.InvariantCulture);
                            strSql = strSql + "   and giaxuat =  " + Convert.ToString(oRow["giaban"], CultureInfo.InvariantCulture);
                            strSql = strSql + "   and coalesce(handung,'')='" + QuoteSafe(oRow["handung"].ToString()) + "'";

                            PgUpdate(strSql, pTrans);
                        }
                    }
                }

                // Marks the header as deleted rather than removing it. Only rows that are still
                // live (xoa = 0) and of the instance's strLoaixn type are touched, so a second
                // call finds nothing to mark.
                strSql = "update " + clsTableName.T_pshdxn +
                      " set  xoa = 1, ngayxoa  = LOCALTIMESTAMP ";
                // ngaylap is compared by day, month and year separately, so any time of day on the
                // same calendar date as pNgayLap matches.
                strSql +=
                  " where sohd = '" + QuoteSafe(pSoHD) + "'" +
                  "       and   date_part('day',ngaylap)   = " + pNgayLap.Day.ToString() +
                  "       and   date_part('month',ngaylap) = " + pNgayLap.Month.ToString() +
                  "       and   date_part('year',ngaylap)  = " + pNgayLap.Year.ToString() +
                  "       and   loaixn = '" + QuoteSafe(strLoaixn) + "'" +
                  "       and   xoa = 0 ";

                PgUpdate(strSql, pTrans);

                // chungtu is matched on upper(sohd) against the upper-cased number, so case
                // differences in sohd still match here, unlike the pshdxn update above.
                strSql = "update " + clsTableName.T_chungtu +
                                  " set  xoa = 1, ngayxoa = LOCALTIMESTAMP ";
                strSql +=
                  " where upper(sohd) = '" + QuoteSafe(pSoHD.ToUpper()) + "'" +
                  "        and   date_part('day',ngaylap)   = " + pNgayLap.Day.ToString() +
                  "        and   date_part('month',ngaylap) = " + pNgayLap.Month.ToString() +
                  "        and   date_part('year',ngaylap)  = " + pNgayLap.Year.ToString() +
                  "        and   loaixn = '" + QuoteSafe(strLoaixn) + "'" +
                  "        and   xoa = 0 ";

                PgUpdate(strSql, pTrans);

            // With pStatus true the caller's pDtChiTiet drives the reversal. The SQL here also
            // requires xoa = 0 on the stock row and uses clsTableName.T_pstonkho instead of
            // oTableName.tbl_c_pstonkho.
            if (pStatus)
            {
                if (pToaTuTruc == 0)
                {
                    // Same read-then-subtract logic as the pStatus false warehouse branch: read
                    // tamxuat, take the smaller of it and soluong, and subtract that amount.
                    foreach (DataRow oRow in pDtChiTiet.Rows)
                    {
                        aSql = "";
                        aSql = aSql + " SELECT tamxuat FROM " + oTableName.tbl_c_pstonkho;
                        aSql = aSql + " WHERE khocp   = :khocp";
                        aSql = aSql + "   and thangkt = :thangkt";
                        aSql = aSql + "   and namkt   = :namkt";
                        aSql = aSql + "   and mahh    = :mahh";
                        aSql = aSql + "   and giavat  = " + Convert.ToString(oRow["giavat"], CultureInfo.InvariantCulture);
                        aSql = aSql + "   and giaxuat =  " + Convert.ToString(oRow["giaban"], CultureInfo.InvariantCulture);
                        aSql = aSql + "   and coalesce(handung,'')= :handung";
                        aSql += "   and coalesce(madv,'') = ''";

                        NpgsqlCommand cmd = new NpgsqlCommand(aSql, bsConn);
                        cmd.Parameters.AddWithValue("khocp", pKhoCP ?? "");
                        cmd.Parameters.AddWithValue("thangkt", strThang ?? "");
                        cmd.Parameters.AddWithValue("namkt", strNam ?? "");
                        cmd.Parameters.AddWithValue("mahh", oRow["mahh"].ToString());
                        cmd.Parameters.AddWithValue("handung", oRow["handung"].ToString());
                        Double dExists = Convert.ToDouble(cmd.ExecuteScalar());

                        Double dSoLuongTon = 0;
                        if (dExists >= Convert.ToDouble(oRow["soluong"])) dSoLuongTon = Convert.ToDouble(oRow["soluong"]);
                        else dSoLuongTon = dExists;

                        strSql = "update " + clsTableName.T_pstonkho +
                              " set tamxuat    = coalesce(tamxuat) - " + dSoLuongTon.ToString(CultureInfo.InvariantCulture) +
                              " where khocp    = '" + QuoteSafe(pKhoCP) + "'" +
                              "   and thangkt = '" + QuoteSafe(strThang) + "'" +
                              "   and namkt   = '" + QuoteSafe(strNam) + "'" +
                              "   and mahh    = '" + QuoteSafe(oRow["mahh"].ToString()) + "'" +
                              "   and giavat  = " + Convert.ToString(oRow["giavat"], CultureInfo.InvariantCulture) +
                              "   and giaxuat =  " + Convert.ToString(oRow["giaban"], CultureInfo.InvariantCulture) +
                              "   and coalesce(handung,'')='" + QuoteSafe(oRow["handung"].ToString()) + "'" +
                              "   and coalesce(madv,'')= ''" +
                              "    and xoa = 0";

                        PgUpdate(strSql, pTrans);
                    }
                }
                else
                {
                    // Tutruc reversal from the caller's rows: xuat goes down and toncuoi goes up
                    // by soluong, limited to stock rows with xoa = 0.
                    foreach (DataRow oRow in pDtChiTiet.Rows)
                    {
                        strSql = "update " + clsTableName.T_pstonkho +
                                " set xuat    = xuat    - " + Convert.ToString(oRow["soluong"], CultureInfo.InvariantCulture) + ", " +
                                "     toncuoi = toncuoi + " + Convert.ToString(oRow["soluong"], CultureInfo.InvariantCulture) +
                                " where madv    = '" + QuoteSafe(pMaKhoTuTruc) + "'" +
                                "   and thangkt = '" + QuoteSafe(strThang) + "'" +
                                "   and namkt   = '" + QuoteSafe(strNam) + "'" +
                                "   and mahh    = '" + QuoteSafe(oRow["mahh"].ToString()) + "'" +
                                "   and giavat  = " + Convert.ToString(oRow["giavat"], CultureInfo.InvariantCulture) +
                                "   and giaxuat =  " + Convert.ToString(oRow["giaban"], CultureInfo.InvariantCulture) +
                                "   and coalesce(handung,'')='" + QuoteSafe(oRow["handung"].ToString()) + "'" +
                                "   and xoa = 0 ";

                        PgUpdate(strSql, pTrans);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }
      
        /// <summary>
        /// Replaces an existing document in one transaction. It checks stock for each changed
        /// detail row, reverses the old posting with Delete(false, …), writes the new version with
        /// Insert, then commits. It does not throw: a stock shortage or any exception rolls back
        /// and shows an error box, so callers cannot tell from a return value whether the update
        /// succeeded.
        /// </summary>
        public void Update(int pLoaiToa, string pIDDienBien, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, string pMaBN,
                             string pMakh, string pMaDT, string pMaThe, string pMaNV, int pNoiTru, string pMaICD, string pKQCDoan,
                             string pMaICDP, string pKQCDoanP, object pThanhTien, object pThanhTienVat, int pNgayUong, string pGhiChu,
                             string pTuTruc, int pToaTuTruc, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha, string pSoCTNB,
                             DateTime pNgayTH, string pKyHieu, DateTime pGioLap, int pTraVeDieuTri, int pToaXuatVien, int pToaCon, string pMaCon,
                             object pThanhTienBHYT, string pThanhToan, string pTenkhbl, string pCheDoAn, string pSinhHoat, int pBoAn, int pBenhNang, int pTreSot, int pThoBatThuong, int pPhanCoMau, int pTreKhat, string pMaPhong, string pMaCLS, string pIDChiDinh, object pNgayTK, string pmadonthuoc, int pLoaiToaTT, bool pTheoSoLo, string pMayhct, string pTenyhct)
        {
            // Every later step, including Delete and Insert, gets this transaction, so a failure
            // at any point leaves the database as it was before the call.
            NpgsqlTransaction oTrans = bsConn.BeginTransaction();
            try
            {
                foreach (DataRow arr in pDtChiTiet.Rows)
                {
                    // Bỏ qua dòng có mặt hàng rỗng và số phiếu khác số phiếu hiện tại.
                    if ((arr["mahh"]?.ToString() ?? "") == "" && (arr["sohd"]?.ToString() ?? "") != pSoHD) { continue; }
                    // Rows whose trangthai is "2" are not stock-checked; all other rows are
                    // checked against lot stock.
                    if ((arr["trangthai"]?.ToString() ?? "") != "2")
                    {
                        // Warehouse rows are checked by KiemTraLoTonKho against pKhoCP; tutruc
                        // rows by KiemTraLoTonKhoTuTruc against pTuTruc, each for the instance's
                        // month and year and the row's item, prices and handung.
                        if (pToaTuTruc == 0)
                        {
                            //Kt Ton Kho lo
                            if (!KiemTraLoTonKho(strThang, strNam, arr["mahh"]?.ToString() ?? "", arr["giavat"], arr["giaban"], arr["handung"]?.ToString() ?? "",  pKhoCP))
                            {
                                // The first row that fails stops the whole update: the message
                                // names that item, the transaction is rolled back before anything
                                // is written, and the method returns without trying the other
                                // rows.
                                MsgBoxAdv.Error("Khi điều chỉnh, mặt hàng : " + arr["mahh"]?.ToString() + " không đủ tồn kho !");
                                oTrans.Rollback();
                                return;
                            }
                         }
                        else{
                            if (!KiemTraLoTonKhoTuTruc(strThang, strNam, arr["mahh"]?.ToString() ?? "", arr["giavat"], arr["giaban"], arr["handung"]?.ToString() ?? "", pTuTruc))
                            {
                                MsgBoxAdv.Error("Khi điều chỉnh, mặt hàng : " + arr["mahh"]?.ToString() + " không đủ tồn kho !");
                                oTrans.Rollback();
                                return;
                            }
                        }
                    }
                }
                // pTuTruc is passed as Delete's pMaKhoTuTruc, so the tutruc reversal targets the
                // same madv that was stock-checked above.
                Delete(false, pSoHD, pNgayHD, pNgayLap, pDtChiTiet, pNoiTru, pToaTuTruc, pTuTruc, pKhoCP, pKhoCPCha, oTrans);

                // The leading false and "" are passed as they stand to Insert, together with every
                // header field and pDtChiTiet, so the new rows are written inside the same
                // transaction that just reversed the old ones.
                Insert(false, "", pLoaiToa, pIDDienBien, pSoHD, pNgayHD, pNgayLap, pMaBN, pMakh, pMaDT, pMaThe, pMaNV,
                    pNoiTru, pMaICD, pKQCDoan, pMaICDP, pKQCDoanP, pThanhTien, pThanhTienVat,
                    pNgayUong, pGhiChu, pTuTruc, pToaTuTruc, pDtChiTiet, pKhoCP, pKhoCPCha,
                    pSoCTNB, pNgayTH, pKyHieu, pGioLap, pTraVeDieuTri, pToaXuatVien, pToaCon, pMaCon,
                    pThanhTienBHYT, pThanhToan, pTenkhbl, pCheDoAn, pSinhHoat, pBoAn, pBenhNang, pTreSot, pThoBatThuong, pPhanCoMau, pTreKhat, pMaPhong, pMaCLS, pIDChiDinh, pNgayTK, pmadonthuoc, pLoaiToaTT, pTheoSoLo, pMayhct, pTenyhct, oTrans);

                oTrans.Commit();
            }
            catch (Exception ex)
            {
                // The exception is reported through MsgBoxAdv together with the message and is not
                // rethrown.
                oTrans.Rollback();
                MsgBoxAdv.Error("Không thể cập nhật !", ex);
            }
        }

        /// <summary>
        /// Writes every row of pDtChiTiet into the temp area through AddTemp with the "S" marker
        /// and pNgayLV, inside one transaction. Any failure rolls back all rows written so far and
        /// rethrows.
        /// </summary>
        public void FillTempChinh(DateTime pNgayLV, DataTable pDtChiTiet)
        {
            NpgsqlTransaction oTrans = bsConn.BeginTransaction();
            try
            {
                foreach (DataRow oRow in pDtChiTiet.Rows)
                {
                    // Prefixing "0" lets empty or DBNull values parse as 0: "5" becomes "05",
                    // which is 5, and "" becomes "0". Parsing uses the current culture. A value
                    // starting with a minus sign, such as "-3", becomes "0-3" and throws
                    // FormatException.
                    Double soluong = Convert.ToDouble("0" + oRow["soluong"]);

                    String solo = oRow["solo"]?.ToString() ?? "";

                    string malo = "";

                    // malo is always passed empty here, and the same soluong is passed twice; the
                    // last four arguments are fixed values.
                    AddTemp("S", oRow["sohd"].ToString(), pNgayLV,
                                oRow["mahh"].ToString(), oRow["giavat"], oRow["giaban"], 
                                oRow["handung"]?.ToString() ?? "",  malo, solo,
                                soluong,
                                soluong,
                                "0", "0", "", oTrans);
                }

                oTrans.Commit();
            }
            catch (Exception ex)
            {
                oTrans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Undoes the stock effect of a newly added document that is being abandoned. Temp rows for
        /// pSoHD with trangthai "1" and change "1" have their quantity applied negated through
        /// CNTonKho or CNTonKhoTuTruc, then the temp rows for pSoHD are deleted and everything is
        /// committed together. Any failure rolls back and rethrows.
        /// </summary>
        public void CancelAddNew(string pSoHD, DateTime pNgayLV, DataTable pData, int pToaTuTruc, string pMaKhoTuTruc, string pKhoCP, bool pTheoSoLo)
        {
            NpgsqlTransaction oTrans = bsConn.BeginTransaction();
            try
            {
                if (pToaTuTruc == 0)
                {
                    // The rows come from get_tkdatatemp for pSoHD, not from pData; both branches
                    // read them the same way and differ only in which stock routine they call.
                    DataTable dt = get_tkdatatemp(pSoHD, "", 0);
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Only rows flagged trangthai "1" and change "1" are reversed; every other
                        // temp row is just deleted below without a stock change.
                        if ((dr["trangthai"]?.ToString() ?? "") == "1" && (dr["change"]?.ToString() ?? "") == "1")
                        {
                            // The quantity is parsed with the "0" prefix so an empty value gives 0
                            // and then negated, for example a stored 4 becomes -4 sent to
                            // CNTonKho.
                            double soluongCN = -Convert.ToDouble("0" + dr["soluong"]?.ToString() );
                            CNTonKho(pKhoCP, dr["sohd"]?.ToString() ?? "", dr["mahh"]?.ToString() ?? "",
                                dr["giavat"], dr["giaban"], dr["handung"]?.ToString() ?? "",
                                soluongCN, dr["solo"]?.ToString() ?? "", pTheoSoLo, oTrans);
                        }
                    }
                }
                else
                {
                    DataTable dt = get_tkdatatemp(pSoHD, "", 0);
                    foreach (DataRow dr in dt.Rows)
                    {
                        if ((dr["trangthai"]?.ToString() ?? "") == "1" && (dr["change"]?.ToString() ?? "") == "1")
                        {
                            double soluongCN = -Convert.ToDouble("0" + dr["soluong"]?.ToString());
                            CNTonKhoTuTruc(dr["sohd"]?.ToString() ?? "", dr["mahh"]?.ToString() ?? "", 
                                dr["giavat"], dr["giaban"],
                                dr["handung"]?.ToString() ?? "", soluongCN, pMaKhoTuTruc, dr["solo"]?.ToString() ?? "", pTheoSoLo, oTrans);
                        }
                    }
                }

                // The temp rows are cleared in the same transaction as the stock reversal, so the
                // reversal cannot be applied twice by a later cancel.
                DeleteTemp(pSoHD, oTrans);

                oTrans.Commit();
            }
            catch (Exception ex)
            {
                oTrans.Rollback();
                throw ex;
            }
        }
        /// <summary>
        /// Reverses the flagged temp rows selected by reset_tkdatatemp from these filters and then
        /// deletes those temp rows with DeleteTemp_CanKho, all in one transaction.
        /// </summary>
        public void resetTKdatatemp(string pTenmay, string pMaKhoTuTruc, string pThangKT, string pNamKT, int pDaCanKho, string pLoaiXN)
        {
            // Ca hết dữ liệu làm lại
            NpgsqlTransaction oTrans = bsConn.BeginTransaction();
            try
            {
                DataTable dt = reset_tkdatatemp(pTenmay, pMaKhoTuTruc, pThangKT, pNamKT, pDaCanKho, pLoaiXN);
                // Every row goes through CNTonKhoTuTruc, and this fixed true is passed in the
                // position other callers fill with pTheoSoLo.
                bool istutruc = true;
                foreach (DataRow dr in dt.Rows)
                {
                    if ((dr["trangthai"]?.ToString() ?? "") == "1" && (dr["change"]?.ToString() ?? "") == "1")
                    {
                        double soluongCN = -Convert.ToDouble("0" + dr["soluong"]?.ToString());
                        CNTonKhoTuTruc(dr["sohd"]?.ToString() ?? "", dr["mahh"]?.ToString() ?? "", dr["giavat"], dr["giaban"],
                            dr["handung"]?.ToString() ?? "", soluongCN, pMaKhoTuTruc, dr["solo"]?.ToString() ?? "", istutruc, oTrans);
                    }
                }
                // DeleteTemp_CanKho uses the same six filters as reset_tkdatatemp, so it clears
                // the set of rows that was just reversed.
                DeleteTemp_CanKho(pTenmay, pMaKhoTuTruc, pThangKT, pNamKT, pDaCanKho, pLoaiXN, oTrans);
                oTrans.Commit();
            }
            catch (Exception ex)
            {
                oTrans.Rollback();
                throw ex;
            }
        }
        /// <summary>
        /// Rolls back pending edits of an existing document using the caller's pData rows, then
        /// deletes the temp rows for pSoHD, all in one transaction. Rows newly taken (trangthai
        /// "1", change "1") are given back by applying the negated quantity. Unchanged rows with a
        /// nonzero trangthai get their quantity applied again as a positive amount. Any failure
        /// rolls back and rethrows.
        /// </summary>
        public void CancelUpdate(string pSoHD, DateTime pNgayLV, DataTable pData, int pToaTuTruc, string pMaKhoTuTruc, string pKhoCP, bool pTheoSoLo)
        {
            NpgsqlTransaction oTrans = bsConn.BeginTransaction();
            try
            {
                if (pToaTuTruc == 0)
                {
                    foreach (DataRow dr in pData.Rows)
                    {
                        if ((dr["trangthai"]?.ToString() ?? "") == "1" && (dr["change"]?.ToString() ?? "") == "1")
                        {
                            Double SoLuongCN = -Convert.ToDouble(dr["soluong"]);
                            CNTonKho(pKhoCP, dr["sohd"]?.ToString() ?? "", dr["mahh"]?.ToString() ?? "", dr["giavat"], dr["giaban"],
                                dr["handung"]?.ToString() ?? "",  SoLuongCN, dr["solo"]?.ToString() ?? "", pTheoSoLo, oTrans);
                        }

                        // The two tests exclude each other because change must be "1" in one and
                        // "0" in the other, so each row is adjusted at most once. Example:
                        // trangthai "2", change "0", soluong 3 sends +3; trangthai "1", change
                        // "1", soluong 3 sends -3; change "1" with trangthai "2" sends nothing.
                        if ((dr["trangthai"]?.ToString() ?? "") != "0" && (dr["change"]?.ToString() ?? "") == "0")
                        {
                            Double SoLuongCN = Convert.ToDouble(dr["soluong"]);
                            CNTonKho(pKhoCP, dr["sohd"]?.ToString() ?? "", dr["mahh"]?.ToString() ?? "", dr["giavat"], dr["giaban"],
                                dr["handung"]?.ToString() ?? "", SoLuongCN, dr["solo"]?.ToString() ?? "", pTheoSoLo, oTrans);
                        }
                    }
                }
                else
                {
                    foreach (DataRow dr in pData.Rows)
                    {
                        if ((dr["trangthai"]?.ToString() ?? "") == "1" && (dr["change"]?.ToString() ?? "") == "1")
                        {
                            Double SoLuongCN = -Convert.ToDouble(dr["soluong"]);
                            CNTonKhoTuTruc(dr["sohd"]?.ToString() ?? "", dr["mahh"]?.ToString() ?? "", dr["giavat"], dr["giaban"],
                                dr["handung"]?.ToString() ?? "", SoLuongCN, pMaKhoTuTruc , dr["solo"]?.ToString() ?? "", pTheoSoLo, oTrans);
                        }

                        if ((dr["trangthai"]?.ToString() ?? "") != "0" && (dr["change"]?.ToString() ?? "") == "0")
                        {
                            Double SoLuongCN = Convert.ToDouble(dr["soluong"]);
                            CNTonKhoTuTruc(dr["sohd"]?.ToString() ?? "", dr["mahh"]?.ToString() ?? "", dr["giavat"], dr["giaban"],
                                dr["handung"]?.ToString() ?? "", SoLuongCN, pMaKhoTuTruc, dr["solo"]?.ToString() ?? "", pTheoSoLo, oTrans);
                        }
                    }
                }

                // DeleteTemp runs only after every stock call has succeeded; an exception in
                // between leaves both the stock and the temp rows as they were.
                DeleteTemp(pSoHD, oTrans);

                oTrans.Commit();
            }
            catch (Exception ex)
            {
                oTrans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Same two-rule adjustment as the warehouse branch of CancelUpdate, always through
        /// CNTonKho on pKhoCP with no tutruc branch, followed by DeleteTemp for pSoHD in the same
        /// transaction.
        /// </summary>
        public void RevertCancelUpd(string pSoHD, DateTime pNgayLV, DataTable pData, string pKhoCP, bool pTheoSoLo)
        {
            NpgsqlTransaction oTrans = bsConn.BeginTransaction();
            try
            {
                foreach (DataRow dr in pData.Rows)
                {
                    if ((dr["trangthai"]?.ToString() ?? "") == "1" && (dr["change"]?.ToString() ?? "") == "1")
                    {
                        Double SoLuongCN = -Convert.ToDouble(dr["soluong"]);
                        CNTonKho(pKhoCP, dr["sohd"]?.ToString() ?? "", dr["mahh"]?.ToString() ?? "", dr["giavat"], dr["giaban"],
                            dr["handung"]?.ToString() ?? "", SoLuongCN, dr["solo"]?.ToString() ?? "", pTheoSoLo, oTrans);

                    }

                    if ((dr["trangthai"]?.ToString() ?? "") != "0" && (dr["change"]?.ToString() ?? "") == "0")
                    {
                        Double SoLuongCN = Convert.ToDouble(dr["soluong"]);
                        CNTonKho(pKhoCP, dr["sohd"]?.ToString() ?? "", dr["mahh"]?.ToString() ?? "", dr["giavat"], dr["giaban"],
                            dr["handung"]?.ToString() ?? "", SoLuongCN, dr["solo"]?.ToString() ?? "", pTheoSoLo, oTrans);
                    }
                }

                DeleteTemp(pSoHD, oTrans);
                oTrans.Commit();
            }
            catch (Exception ex)
            {
                oTrans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Returns the chuky value of the staff row whose manv matches pManv ignoring case. A null
        /// pManv throws at ToUpper before any query runs.
        /// </summary>
        public object GetChuKy(string pManv)
        {
            string astrsql = "select chuky from current.dmnhanvien " +
                             " where upper(manv) = '" + QuoteSafe(pManv.ToUpper()) + "'";
            return GetOneValue(astrsql);
        }

        /// <summary>
        /// Returns the makho list from pskhodb for the given madt and noitru value; the table is
        /// empty when nothing matches.
        /// </summary>
        public DataTable GetDSKhoDacBiet(string pMaDT, int pNoiTru)
        {
            string astrsql = "select makho from current.pskhodb " +
                             " where madt = '" + QuoteSafe(pMaDT) + "' and noitru = " + pNoiTru.ToString();
            return GetTable(astrsql);
        }

        /// <summary>
        /// Lists the items attached to pMaHH in psspkemtheo where keotheo is 1. mahhkem is renamed
        /// to mahh and the original mahh to mahhchinh, so the result can be treated as item rows,
        /// and a null tangtheo or soluongkt reads as 0.
        /// </summary>
        public DataTable GetHangHoaKemTheo(string pMaHH)
        {
            string Sql = " SELECT mahhkem as mahh, mahh as mahhchinh, COALESCE(tangtheo,0) as tangtheo, COALESCE(soluongkt,0) as soluongkt " +
                             " FROM current.psspkemtheo " +
                             " WHERE mahh = '" + QuoteSafe(pMaHH) + "' " +
                             " AND COALESCE(keotheo,0) = 1 ";
            return GetTable(Sql);
        }

        /// <summary>
        /// Reports whether an item has at least pSoLuong available for the given month and year,
        /// counted as sum(toncuoi) minus sum(tamxuat) across all of its stock rows of any price,
        /// handung or lot.
        /// </summary>
        private bool KiemTraTonKhoLayToaMau(int pTuTruc, string pKhoCP, string pMaHH, Double pSoLuong, string pThang, string pNam)
        {
            Boolean bolExists = false;
            String Sql = "";
            try
            {
                if (pTuTruc == 0)
                {
                    // Warehouse case: rows of pKhoCP with an empty madv and xoa = 0. Example: two
                    // rows with toncuoi 10 and 5 and tamxuat 3 and 4 give 15 - 7 = 8, so a request
                    // of 8 passes and 9 fails. If every tamxuat is null, the difference is null
                    // and the HAVING test fails.
                    Sql = " SELECT   EXISTS( SELECT mahh, (sum(toncuoi) - sum(tamxuat)) as toncuoi"
                                          + " FROM " + oTableName.tbl_c_pstonkho
                                          + " WHERE    khocp = :khocp"
                                          + "       and mahh = :mahh"
                                          + "       and thangkt = :thangkt"
                                          + "       and namkt = :namkt"
                                          + "       and coalesce(madv,'') = ''"
                                          + "       and xoa     = 0"
                                          + " GROUP BY mahh"
                                          + " HAVING (sum(toncuoi) - sum(tamxuat)) >= "
                                          + pSoLuong.ToString()
                                          + " ) ";
                }
                else
                {
                    // Tutruc case: the same sum, but pKhoCP is matched against madv and there is
                    // no empty-madv condition.
                    Sql = " SELECT   EXISTS( SELECT mahh, (sum(toncuoi) - sum(tamxuat)) as toncuoi"
                                          + " FROM " + oTableName.tbl_c_pstonkho
                                          + " WHERE    madv = :khocp"
                                          + "       and mahh = :mahh"
                                          + "       and thangkt = :thangkt"
                                          + "       and namkt = :namkt"
                                          + "       and xoa     = 0"
                                          + " GROUP BY mahh"
                                          + " HAVING (sum(toncuoi) - sum(tamxuat)) >= "
                                          + pSoLuong.ToString()
                                          + " ) ";
                }
                NpgsqlCommand myCommand = new NpgsqlCommand(Sql, bsConn);
                myCommand.Parameters.AddWithValue("khocp", pKhoCP);
                myCommand.Parameters.AddWithValue("mahh", pMaHH);
                myCommand.Parameters.AddWithValue("thangkt", pThang);
                myCommand.Parameters.AddWithValue("namkt", pNam);
                // EXISTS always yields one boolean row, so the result is false both when the item
                // has no stock rows and when its total falls short.
                bolExists = Convert.ToBoolean(myCommand.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return bolExists;
        }

        /// <summary>
        /// Checks every row of pData against KiemTraTonKhoLayToaMau. It returns an empty string
        /// when all rows pass, otherwise a message listing each short item as "[ mahh ]" and its
        /// tenhh, one per line.
        /// </summary>
        public String KiemTraToaMau(int pTuTruc, string pKhoCP, DataTable pData)
        {
            String strMess = "";
            String strMahh = "";
            string soMAUDUOI = "";
            DataTable dttoaConLai = pData.Clone();

            if (pData.Rows.Count > 0)
            {
                foreach (DataRow oRow in pData.Rows)
                {
                    if (!KiemTraTonKhoLayToaMau(pTuTruc, pKhoCP, oRow["mahh"]?.ToString() ?? "",
                                       Convert.ToDouble("0" + oRow["soluong"]?.ToString()),
                                       strThang, strNam))
                    {
                        soMAUDUOI += "[ " + oRow["mahh"]?.ToString() + " ]    " + oRow["tenhh"]?.ToString() + "\n";
                        // The caller's row is flagged with trangthai 3, so pData carries the
                        // result of the check back to the caller in addition to the message.
                        oRow["trangthai"] = 3;
                    }  
                }
            }

            if (soMAUDUOI == "")
                strMess = "";
            else
                strMess = "Mặt hàng \n" + soMAUDUOI + "\n không đủ tồn kho để lấy !";

            return strMess;
        }

        /// <summary>
        /// Runs the same stock check as KiemTraToaMau, flags short rows with trangthai 3, and
        /// returns a new table holding only the rows whose trangthai is 0.
        /// </summary>
        public DataTable reLayLaiToa(int pTuTruc, string pKhoCP, DataTable pData)
        {
            DataTable dt2 = new DataTable();
            if (pData.Rows.Count > 0)
            {
                foreach (DataRow oRow in pData.Rows)
                {
                    if (!KiemTraTonKhoLayToaMau(pTuTruc, pKhoCP, oRow["mahh"]?.ToString() ?? "",
                                           Convert.ToDouble("0" + oRow["soluong"]?.ToString()),
                                           strThang, strNam))
                    {
                        oRow["trangthai"] = 3;
                    }
                }
            }
            // The filter keeps only trangthai 0, so rows already at 1 or 2 are dropped as well as
            // the newly flagged ones. The filter stays set on pData.DefaultView after the method
            // returns, and ToTable copies the matching rows into a new table with the same
            // columns.
            pData.DefaultView.RowFilter = "trangthai = 0 ";
            dt2 = pData.DefaultView.ToTable();
            return dt2;
        }

        /// <summary>
        /// Builds the same kind of shortage message as KiemTraToaMau, but uses the tutruc check and
        /// leaves the rows of pData unchanged.
        /// </summary>
        public String KiemTraTonKhoTuTruc(int pTuTruc, string pMaTuTruc, string pKhoCP, DataTable pData)
        {
            String strMess = "";
            String strMahh = "";

            if (pData.Rows.Count > 0)
            {
                foreach (DataRow oRow in pData.Rows)
                {
                    // KiemTraTonKhoLayTuTruc filters only on pMaTuTruc, the item and the period,
                    // so pTuTruc and pKhoCP do not affect the result.
                    if (!KiemTraTonKhoLayTuTruc(pTuTruc, pMaTuTruc, pKhoCP, oRow["mahh"]?.ToString() ?? "",
                                       Convert.ToDouble("0" + oRow["soluong"]?.ToString()),
                                       strThang, strNam))
                    {
                        strMahh = strMahh + "[ " + oRow["mahh"]?.ToString() + " ]    " + oRow["tenhh"]?.ToString() + "\n";
                    }
                }
            }

            if (strMahh == "")
                strMess = "";
            else
                strMess = "Mặt hàng \n" + strMahh + "\n không đủ tồn kho để lấy !";

            return strMess;
        }

        /// <summary>
        /// Tutruc counterpart of reLayLaiToa: rows short in pMaTuTruc are flagged with trangthai 3,
        /// and a copy of the rows still at trangthai 0 is returned.
        /// </summary>
        public DataTable reToaTuTruc(int pTuTruc, string pMaTuTruc, string pKhoCP, DataTable pData)
        {
            DataTable dt2 = new DataTable();
            if (pData.Rows.Count > 0)
            {
                foreach (DataRow oRow in pData.Rows)
                {
                    if (!KiemTraTonKhoLayTuTruc(pTuTruc, pMaTuTruc, pKhoCP, oRow["mahh"]?.ToString() ?? "", 
                                       Convert.ToDouble("0" + oRow["soluong"]?.ToString()),
                                       strThang, strNam))
                    {
                        oRow["trangthai"] = 3;
                    }
                }
            }
            // As in reLayLaiToa, this leaves the RowFilter set on pData.DefaultView for later
            // readers of that view.
            pData.DefaultView.RowFilter = "trangthai = 0 ";
            dt2 = pData.DefaultView.ToTable();
            return dt2;
        }

        /// <summary>
        /// Sets ttchinhtoa on both header tables inside its own transaction, so either both updates
        /// are committed or neither is.
        /// </summary>
        public void UpdateChinhToa(string pMaBN, string pMaBA, string pSoHD, int pGiaTri)
        {
            NpgsqlTransaction oTrans = bsConn.BeginTransaction();
            try
            {
                UpdateChinhToa(pMaBN, pMaBA, pSoHD, pGiaTri, oTrans);
                oTrans.Commit();
            }
            catch (Exception ex)
            {
                oTrans.Rollback();
                throw ex;
            }
        }
      
        /// <summary>
        /// Same availability sum as the tutruc branch of KiemTraTonKhoLayToaMau, keyed by madv =
        /// pMaTuTruc, and returns false when the item has no rows or not enough stock.
        /// </summary>
        private Boolean KiemTraTonKhoLayTuTruc(int pTuTruc, string pMaTuTruc, string pKhoCP, string pMaHH, Double pSoLuong, string pThang, string pNam)
        {
            Boolean bolExists = false;
            String Sql = "";
            try
            {
                Sql = " SELECT   EXISTS( SELECT mahh, (sum(toncuoi) - sum(tamxuat)) as toncuoi"
                                          + " FROM " + oTableName.tbl_c_pstonkho
                                          + " WHERE    mahh = :mahh"
                                          + "       and madv = :matutruc"
                                          + "       and thangkt = :thangkt"
                                          + "       and namkt = :namkt"
                                          + "       and xoa     = 0"
                                          + " GROUP BY mahh"
                                          + " HAVING (sum(toncuoi) - sum(tamxuat)) >= "
                                          + pSoLuong.ToString()
                                          + " ) ";

                NpgsqlCommand myCommand = new NpgsqlCommand(Sql, bsConn);
                myCommand.Parameters.AddWithValue("matutruc", pMaTuTruc);
                myCommand.Parameters.AddWithValue("mahh", pMaHH);
                myCommand.Parameters.AddWithValue("thangkt", pThang);
                myCommand.Parameters.AddWithValue("namkt", pNam);

                bolExists = Convert.ToBoolean(myCommand.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return bolExists;
        }

        private void UpdateChinhToa(string pMaBN, string pMaBA, string pSoHD, int pGiaTri, NpgsqlTransaction pTrans)
        {
            try
            {
                // Both tables are updated with the same key (mabn, makh = pMaBA, sohd) and skip
                // deleted rows, with a null xoa counted as 0, so the two flags stay in step.
                string sql = " UPDATE current.chungtu"
                             + " SET   ttchinhtoa = " + pGiaTri.ToString()
                             + " WHERE mabn = '" + QuoteSafe(pMaBN) + "' "
                             + " AND makh = '" + QuoteSafe(pMaBA) + "' "
                             + " AND sohd = '" + QuoteSafe(pSoHD) + "' "
                             + " AND coalesce(xoa,0) = 0 ";
                PgUpdate(sql, pTrans);

                string sql2 = " UPDATE current.pshdxn"
                             + " SET   ttchinhtoa = " + pGiaTri.ToString()
                             + " WHERE mabn = '" + QuoteSafe(pMaBN) + "' "
                             + " AND makh = '" + QuoteSafe(pMaBA) + "' "
                             + " AND sohd = '" + QuoteSafe(pSoHD) + "' "
                             + " AND coalesce(xoa,0) = 0 ";
                PgUpdate(sql2, pTrans);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads nhanphieuxv for the given mabn and maba from bnnoitru; a null value reads as 0
        /// through COALESCE.
        /// </summary>
        public int GetNhanPhieuXV(string pMaBN, string pMaBA)
        {
            int pNhanPhieu = 0;
            try
            {
                string sql = " SELECT COALESCE(nhanphieuxv,0) as nhanphieu "
                             + "    FROM current.bnnoitru "
                             + "    WHERE mabn ='" + QuoteSafe(pMaBN) + "' "
                             + "        AND maba ='" + QuoteSafe(pMaBA) + "' ";
                // Convert.ToInt16 throws OverflowException for values above 32767 or below -32768,
                // which is rethrown to the caller.
                pNhanPhieu = Convert.ToInt16(GetOneValue(sql));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return pNhanPhieu;
        }

        /// <summary>
        /// Returns the soluong configured in cauhinhvattu for pMaCLS, with a null value read as 0;
        /// the value is converted through Int16 as in GetNhanPhieuXV.
        /// </summary>
        public int VTKemTheo(string pMaCLS)
        {
            int pNhanPhieu = 0;
            try
            {
                string sql = " SELECT COALESCE(soluong,0) as soluong "
                             + "    FROM current.cauhinhvattu "
                             + "    WHERE macls ='" + QuoteSafe(pMaCLS) + "' ";
                pNhanPhieu = Convert.ToInt16(GetOneValue(sql));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return pNhanPhieu;
        }

        /// <summary>
        /// Runs the same query and conversion as VTKemTheo and returns the same value for the same
        /// pMaCLS.
        /// </summary>
        public int VTKemTheoQuadeNix(string pMaCLS)
        {
            int pNhanPhieu = 0;
            try
            {
                string sql = " SELECT COALESCE(soluong,0) as soluong "
                             + "    FROM current.cauhinhvattu "
                             + "    WHERE macls ='" + QuoteSafe(pMaCLS) + "' ";
                pNhanPhieu = Convert.ToInt16(GetOneValue(sql));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return pNhanPhieu;
        }
    }
}
