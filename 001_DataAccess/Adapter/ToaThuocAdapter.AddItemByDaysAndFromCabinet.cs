/*
 * Allocates a requested quantity of one item across its stock lots and writes one detail row per
 * lot used into a DataTable owned by the caller. There are two variants: one for the store given
 * by pKhoCP and one for a cabinet store given by pMaKhoTuTruc. Each variant first takes the item's
 * existing active detail rows out of play, reversing their stock and temp records and marking them
 * status 2. It then walks the lot list, draws from each lot until the quantity is met, and, unless
 * the status is S, posts stock and temp records for every new row. All database writes of one call
 * share a single Npgsql transaction on bsConn; on any exception that transaction is rolled back
 * and the detail table is restored from a snapshot. Two lookups test for a capsoct row, and
 * DeleteDetail reverses and removes one document line.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using DataAccess;
using Npgsql;
using OTH;

namespace DataAccess.Adapter
{
    /// <summary>
    /// Toa thuoc=>Phieu xuat kho
    /// </summary>
    public partial class ToaThuocAdapter : PgFunctions
    {
        /// <summary>
        /// Add hieu_thuoc.
        /// </summary>
        /// <param name="pSuaHang">có phải chuc năng sửa mặt hàng hay ko</param>
        /// <param name="pStatus">Status</param>
        /// <param name="pNgayLV">Ngay LV</param>
        /// <param name="pSoHD">Số hóa đơn</param>
        /// <param name="pMakh">Mã cơ sở</param>
        /// <param name="pMaHangUpdate">Mã hàng update</param>
        /// <param name="pSoLuongUpDate">Số lượng trước khi update</param>
        /// <param name="pMaHang">Mã hàng</param>
        /// <param name="pSoLuong">Số lượng update</param>
        /// <param name="pSang">sáng</param>
        /// <param name="pTrua">trưa</param>
        /// <param name="pChieu">chiều</param>
        /// <param name="pToi"> tối</param>
        /// <param name="pCachUong">Cách ưong</param>
        /// <param name="pDtLoHH">Bảng lô hàng</param>
        /// <param name="pDtChiTiet">Bảng chi tiết</param>
        /// <param name="pKhoCP">Mã kho chi phi</param>
        /// <param name="pSTTThuoc">STT thuoc</param>
        /// <param name="pLieu_dung">Liều dùng</param>
        public void AddHangHoaSoNgayUong(bool pSuaHang, string pStatus, DateTime pNgayLV, string pSoHD, string pMakh, string pMaHangUpdate, double pSoLuongUpDate, string pMaHang, double pSoLuong, double pSang, double pTrua, double pChieu, double pToi, string pCachUong, DataTable pDtLoHH, DataTable pDtChiTiet, string pKhoCP, int pSTTThuoc, string pLieu_dung, bool pTheoSoLo, string madt)
        {
            // Null until a branch opens the transaction. If the lot lookup or the first matching
            // loop throws before a transaction exists, the catch block's conditional rollback is
            // skipped.
            NpgsqlTransaction _trans = null;
            // Snapshot of the detail table taken before any edits. On failure the catch block
            // clears pDtChiTiet and merges this copy back, so the caller's table returns to its
            // entry state even though rows were already marked or added.
            DataTable dtChiTietCu = pDtChiTiet.Copy();
            try
            {
                // Edit path: the item named by pMaHangUpdate is taken out of the document and
                // pSoLuong of pMaHang is allocated afresh from the store's lots. The add path
                // below instead reverses the active rows of pMaHang itself.
                if (pSuaHang) //Neu la sua thuoc
                {
                    // Lot list for pMaHang in store pKhoCP for the working month and year held in
                    // strThang and strNam. Its toncuoi column is the remaining stock per lot,
                    // which the loop below tops up.
                    DataTable dt = GetCacLoHangHoa(strThang, strNam, pMaHang, pKhoCP);
                    foreach (DataRow row in dt.Rows)
                    {
                        foreach (DataRow rCt in pDtChiTiet.Rows)
                        {
                            // A lot matches a detail row only when item, both prices, expiry, lot
                            // number and visa all agree and the row is not already status 2.
                            // Values are compared with object.Equals, so both columns must hold
                            // the same boxed type as well as the same value.
                            if (row["mahh"].Equals(rCt["mahh"]) && row["giavat"].Equals(rCt["giavat"]) && row["giaxuat"].Equals(rCt["giaban"]) && row["handung"].Equals(rCt["handung"]) && row["solo"].Equals(rCt["solo"]) && row["visa"].Equals(rCt["visa"]) && (rCt["trangthai"]?.ToString() ?? "") != "2")
                            {
                                // Quantity this document already holds from the lot is added back
                                // to the lot's available stock, so the edit can reuse it. Example:
                                // a lot with toncuoi 3 and a matching detail row of 2 becomes 5.
                                row["toncuoi"] = Convert.ToDouble(row["toncuoi"]) + Convert.ToDouble(rCt["soluong"]);
                                dt.AcceptChanges();
                            }
                        }
                    }
                    // Every stock and temp write from here until the commit shares this one
                    // transaction on bsConn.
                    _trans = bsConn.BeginTransaction();
                    #region Reset lại tồn kho
                    double tSoLuong = 0;
                    double hsSoLuong = 0;
                    foreach (DataRow r1 in pDtChiTiet.Rows)
                    {
                        string sTraiThai      = r1["trangthai"]?.ToString() ?? "";
                        string sMahh          = r1["mahh"]?.ToString() ?? "";
                        double dGiavat        = Convert.ToDouble(r1["giavat"]);
                        double dGiaban        = Convert.ToDouble(r1["giaban"]);
                        string sHandung       = r1["handung"]?.ToString() ?? "";
                        string sSolo          = r1["solo"]?.ToString() ?? "";
                        string sVisa          = r1["visa"]?.ToString() ?? "";
                        double dSoLuong       = -Convert.ToDouble(r1["soluong"]);

                        // Rows already at status 2 count as reversed and are skipped, so no row is
                        // reversed twice.
                        if (sTraiThai != "2")
                        {
                            if (sMahh == pMaHangUpdate )
                            {
                                // With status S no database write happens. The row is still marked
                                // 2 below, so only the in-memory table changes.
                                if (pStatus != "S")
                                {
                                    // getTKdata gives the quantity recorded for this document
                                    // line, keyed by document number, item, both prices, expiry
                                    // and lot. A positive amount is posted back to stock with a
                                    // negative sign before the temp record is removed; otherwise
                                    // only the temp record is removed.
                                    double dTK = getTKdata(pSoHD, sMahh, dGiavat, dGiaban, sHandung, sSolo);
                                    if (dTK > 0)
                                    {
                                        double dSlUpdate = -dTK;
                                        CNTonKho(pKhoCP, pSoHD, sMahh, dGiavat, dGiaban, sHandung, dSlUpdate, sSolo, pTheoSoLo, _trans);
                                        deleteTemp(pSoHD, sMahh, dGiavat, dGiaban, sHandung, sSolo, _trans);
                                    }
                                    else
                                    {
                                        deleteTemp(pSoHD, sMahh, dGiavat, dGiaban, sHandung, sSolo, _trans);
                                    }
                                }
                                // Status 2 marks the row as replaced. It stays in the table, but
                                // every later match and reversal ignores it.
                                r1["trangthai"] = 2;
                            }
                        }
                    }
                    #endregion
                    // Allocation walks the lots in the order the lookup returned them and draws
                    // from each until pSoLuong is used up. Example: a need of 10 with lots holding
                    // 4 and 8 gives a row of 4 and a row of 6, and then the loop stops.
                    foreach (DataRow row in dt.Rows)
                    {
                        double dToncuoi = Convert.ToDouble(row["toncuoi"]);
                        // Lots without positive stock get no row, but the stop check at the end of
                        // the loop body still runs for them.
                        if (dToncuoi > 0)
                        {
                            // The new row takes the lot's item data. The lot's giaxuat becomes the
                            // row's giaban, which is the same pairing the matching above relies
                            // on.
                            DataRow rChitiet = pDtChiTiet.NewRow();
                            rChitiet["mahh"] = row["mahh"];
                            rChitiet["tenhh"] = row["tenhh"];
                            rChitiet["dvt"] = row["dvt"];
                            rChitiet["giavat"] = row["giavat"];
                            rChitiet["giaban"] = row["giaxuat"];
                            rChitiet["giabhyt"] = row["giabhyt"];
                            rChitiet["giakc"] = row["giakc"];
                            rChitiet["handung"] = row["handung"];
                            rChitiet["visa"] = row["visa"];
                            rChitiet["solo"] = row["solo"];
                            // New rows start with status 1 and change flag 1. The reversal loops
                            // treat any status other than 2 as active.
                            rChitiet["trangthai"] = 1;
                            rChitiet["change"] = 1;
                            rChitiet["cachuong"] = pCachUong;
                            rChitiet["lieu_dung"] = pLieu_dung;
                            rChitiet["stt"] = pSTTThuoc;
                            rChitiet["duongdung"] = row["duongdung"];
                            rChitiet["madt"] = madt;
                            // This lot covers everything that remains, so the row takes the whole
                            // remaining quantity and carries the per-time-of-day doses.
                            if (dToncuoi >= pSoLuong)
                            {
                                rChitiet["soluong"] = pSoLuong;
                                rChitiet["sang"] = pSang;
                                rChitiet["trua"] = pTrua;
                                rChitiet["chieu"] = pChieu;
                                rChitiet["toi"] = pToi;
                                double tyleTT = Convert.ToDouble(row["tyle_tt"]?.ToString() ?? "") == 0 ? 1 : Convert.ToDouble(row["tyle_tt"]);
                                // Each amount is quantity times the unit price rounded to isole
                                // decimals, with halves rounded away from zero. Prefixing "0"
                                // turns an empty price into 0 and leaves a plain number unchanged
                                // ("12.5" reads as 012.5). Example with isole 0: 3 × round(12.5) =
                                // 3 × 13 = 39.
                                double dThanhtien = pSoLuong * Math.Round(Convert.ToDouble("0" + row["giaxuat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                double dTienvat = pSoLuong * Math.Round(Convert.ToDouble("0" + row["giavat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                // An empty insurance price counts as 0; otherwise the stored value
                                // is converted as it is.
                                double dThanhtienBHYT = pSoLuong * Math.Round(Convert.ToDouble((row["giabhyt"]?.ToString() ?? "") == "" ? 0 : row["giabhyt"]), isole, MidpointRounding.AwayFromZero);

                                rChitiet["thanhtien"] = dThanhtien;
                                rChitiet["tienvat"] = dTienvat;
                                rChitiet["thanhtienbhyt"] = dThanhtienBHYT;
                                hsSoLuong = pSoLuong;
                                // Setting the remainder to 0 is what makes the check after this
                                // lot end the loop.
                                pSoLuong = 0;

                            }
                            else
                            {
                                // The lot runs out before the need is met, so the row takes the
                                // whole lot and its dose columns are 0. The doses therefore sit
                                // only on the row that closes the allocation.
                                rChitiet["soluong"] = dToncuoi;
                                rChitiet["sang"] = 0;
                                rChitiet["trua"] = 0;
                                rChitiet["chieu"] = 0;
                                rChitiet["toi"] = 0;
                                double tyleTT = Convert.ToDouble(row["tyle_tt"]?.ToString() ?? "") == 0 ? 1 : Convert.ToDouble(row["tyle_tt"]);
                                double dThanhtien = dToncuoi * Math.Round(Convert.ToDouble("0" + row["giaxuat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                double dTienvat = dToncuoi * Math.Round(Convert.ToDouble("0" + row["giavat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                double dThanhtienBHYT = dToncuoi * Math.Round(Convert.ToDouble((row["giabhyt"]?.ToString() ?? "") == "" ? 0 : row["giabhyt"]), isole, MidpointRounding.AwayFromZero);

                                rChitiet["thanhtien"] = dThanhtien;
                                rChitiet["tienvat"] = dTienvat;
                                rChitiet["thanhtienbhyt"] = dThanhtienBHYT;
                                // hsSoLuong holds the quantity of the row just built. It is the
                                // amount passed to the stock update and the temp record below.
                                hsSoLuong = dToncuoi;
                                pSoLuong -= dToncuoi;
                            }
                            // Rows are appended while iterating dt, not pDtChiTiet, so the
                            // enumeration is not disturbed.
                            pDtChiTiet.Rows.Add(rChitiet);
                            // After AcceptChanges the new row's RowState is Unchanged, not Added.
                            // The change column set to 1 is what flags it.
                            pDtChiTiet.AcceptChanges();
                            if (pStatus != "S")
                            {
                                // Positive hsSoLuong is posted for this lot and document, the
                                // opposite sign of the reversal above. A temp record for the same
                                // lot is then written with status values "1" and "1" and an empty
                                // final argument.
                                CNTonKho(pKhoCP, pSoHD, row["mahh"]?.ToString() ?? "", row["giavat"], row["giaxuat"], row["handung"]?.ToString() ?? "", hsSoLuong, row["solo"]?.ToString() ?? "", pTheoSoLo, _trans);
                                AddTemp(pStatus, pSoHD, pNgayLV, row["mahh"]?.ToString() ?? "", row["giavat"], row["giaxuat"], row["handung"]?.ToString() ?? "", row["visa"]?.ToString() ?? "", row["solo"]?.ToString() ?? "", hsSoLuong, hsSoLuong, "1", "1", "", _trans);
                            }
                        }
                        // pSoLuong becomes exactly 0 only through the assignment in the covering
                        // branch. If the lots run out first, the loop simply ends with the rest
                        // unallocated, and the commit below still runs.
                        if (pSoLuong == 0)
                        {
                            break;
                        }
                    }
                    // The commit comes only after all reversals and new lines have succeeded. Any
                    // exception jumps to the catch, which rolls every write back.
                    _trans.Commit();
                }
                else
                {
                    #region Reset lai Ton Kho
                    // Add path: the rows of pMaHang already active on the document are first
                    // summed and reversed, and then the item is allocated again.
                    double tSoLuong = 0;
                    double hsSoLuong = 0;
                    // A value of -1 means no active row of this item was found. Otherwise it keeps
                    // the stt of the first such row, so the re-added rows keep that position.
                    int tempStt = -1;
                    _trans = bsConn.BeginTransaction();
                    foreach (DataRow r1 in pDtChiTiet.Rows)
                    {
                        string sMahh = r1["mahh"]?.ToString() ?? "";
                        string sTrangThai = r1["trangthai"]?.ToString() ?? "";
                        // Prefixing "0" makes an empty stt read as 0, while "05" still parses to
                        // 5.
                        int sStt = Convert.ToInt32("0" + r1["stt"]?.ToString());

                        if (sTrangThai != "2")
                        {
                            if (pMaHang == sMahh)
                            {
                                // tSoLuong is the total quantity of this item already active on
                                // the document.
                                tSoLuong = tSoLuong + Convert.ToDouble(r1["soluong"]);
                                if (tempStt == -1) tempStt = sStt;
                            }
                        }
                    }
                    // Each lot in pDtLoHH is matched against each active detail row. The match key
                    // leaves out the lot number unless pTheoSoLo asks for it.
                    foreach (DataRow r1 in pDtLoHH.Rows)
                    {
                        string sMahh = r1["mahh"]?.ToString() ?? "";
                        double tGiavat = Convert.ToDouble(r1["giavat"]);
                        double tGiaban = Convert.ToDouble(r1["giaxuat"]);
                        string tHandung = r1["handung"]?.ToString() ?? "";
                        string tSolo = r1["solo"]?.ToString() ?? "";
                        foreach (DataRow r2 in pDtChiTiet.Rows)
                        {
                            string sMahh1 = r2["mahh"]?.ToString() ?? "";
                            double sGiaVat = Convert.ToDouble(r2["giavat"]);
                            double sGiaXuat = Convert.ToDouble(r2["giaban"]);
                            // The quantity is negated so that the stock update below reverses what
                            // the detail row had taken.
                            double sSoLuong = -Convert.ToDouble(r2["soluong"]);
                            string sHandung = r2["handung"]?.ToString() ?? "";
                            string sSolo = r2["solo"]?.ToString() ?? "";
                            string sVisa = "";
                            string sTrangThai = r2["trangthai"]?.ToString() ?? "";

                            // Without pTheoSoLo the key is item, both prices and expiry. Rows from
                            // different lot numbers that share those values therefore all match
                            // this lot.
                            if (!pTheoSoLo)
                            {
                                if (sTrangThai != "2" && sMahh == sMahh1 && tGiavat == sGiaVat && tGiaban == sGiaXuat && tHandung == sHandung)
                                {
                                    // Outside status S the reversal is written to stock, and the
                                    // document's temp rows for the item get status values "2" and
                                    // "1".
                                    if (pStatus != "S")
                                    {
                                        CNTonKho(pKhoCP, pSoHD, sMahh1, sGiaVat, sGiaXuat, sHandung, sSoLuong, sSolo, pTheoSoLo, _trans);
                                        UpdStatusTemp(sMahh1, pSoHD, pNgayLV, "2", "1", _trans);
                                    }
                                    else
                                    {
                                        // With status S nothing is written. The quantity is
                                        // instead added back to this lot's toncuoi in pDtLoHH, and
                                        // that table becomes the lot list used below.
                                        r1["toncuoi"] = Convert.ToDouble(r1["toncuoi"]) + Convert.ToDouble(r2["soluong"]);
                                    }
                                    // The row is marked inside the inner loop, so a detail row
                                    // matched by one lot is skipped by every later lot and is
                                    // reversed only once.
                                    r2["trangthai"] = 2;
                                }
                            }
                            else
                            {
                                // Same rule as above, with the lot number added to the key.
                                if (sTrangThai != "2" && sMahh == sMahh1 && tGiavat == sGiaVat && tGiaban == sGiaXuat && tHandung == sHandung && tSolo == sSolo)
                                {
                                    if (pStatus != "S")
                                    {
                                        CNTonKho(pKhoCP, pSoHD, sMahh1, sGiaVat, sGiaXuat, sHandung, sSoLuong, sSolo, pTheoSoLo, _trans);
                                        UpdStatusTemp(sMahh1, pSoHD, pNgayLV, "2", "1", _trans);
                                    }
                                    else
                                    {
                                        if (tSolo == sSolo)
                                            r1["toncuoi"] = Convert.ToDouble(r1["toncuoi"]) + Convert.ToDouble(r2["soluong"]);
                                    }
                                    r2["trangthai"] = 2;
                                }
                            }
                        }
                    }
                    #endregion
                    DataTable dt;
                    // Outside status S the lots are read again from the database. With status S a
                    // copy of pDtLoHH is used, which holds the stock just restored in memory.
                    if (pStatus != "S") dt = GetCacLoHangHoa(strThang, strNam, pMaHang, pKhoCP);
                    else dt = pDtLoHH.Copy();
                    foreach (DataRow row in dt.Rows)
                    {
                        double dToncuoi = Convert.ToDouble(row["toncuoi"]);
                        if (dToncuoi > 0)
                        {
                            DataRow rChitiet = pDtChiTiet.NewRow();
                            rChitiet["mahh"] = row["mahh"];
                            rChitiet["tenhh"] = row["tenhh"];
                            rChitiet["dvt"] = row["dvt"];
                            rChitiet["giavat"] = row["giavat"];
                            rChitiet["giaban"] = row["giaxuat"];
                            rChitiet["giabhyt"] = row["giabhyt"];
                            rChitiet["giakc"] = row["giakc"];
                            rChitiet["handung"] = row["handung"];
                            // Visa is left empty on the detail row, while AddTemp below receives
                            // the lot's own visa.
                            rChitiet["visa"] = "";
                            rChitiet["solo"] = row["solo"];
                            rChitiet["trangthai"] = 1;
                            rChitiet["change"] = 1;
                            rChitiet["cachuong"] = pCachUong;
                            rChitiet["lieu_dung"] = pLieu_dung;
                            // Re-added rows take the stt of the item's first earlier row when one
                            // existed, and otherwise the number passed in.
                            rChitiet["stt"] = (tempStt != -1) ? tempStt : pSTTThuoc;
                            rChitiet["duongdung"] = row["duongdung"];
                            rChitiet["madt"] = madt;
                            // Same split as in the edit path: the covering lot gets the remainder
                            // and the doses, while a drained lot gets its whole stock and zero
                            // doses.
                            if (dToncuoi >= pSoLuong)
                            {
                                rChitiet["soluong"] = pSoLuong;
                                rChitiet["sang"] = pSang;
                                rChitiet["trua"] = pTrua;
                                rChitiet["chieu"] = pChieu;
                                rChitiet["toi"] = pToi;
                                double tyleTT = Convert.ToDouble(row["tyle_tt"]?.ToString() ?? "") == 0 ? 1 : Convert.ToDouble(row["tyle_tt"]);
                                double dThanhtien = pSoLuong * Math.Round(Convert.ToDouble("0" + row["giaxuat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                double dTienvat = pSoLuong * Math.Round(Convert.ToDouble("0" + row["giavat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                double dThanhtienBHYT = pSoLuong * Math.Round(Convert.ToDouble((row["giabhyt"]?.ToString() ?? "") == "" ? 0 : row["giabhyt"]), isole, MidpointRounding.AwayFromZero);

                                rChitiet["thanhtien"] = dThanhtien;
                                rChitiet["tienvat"] = dTienvat;
                                rChitiet["thanhtienbhyt"] = dThanhtienBHYT;
                                hsSoLuong = pSoLuong;
                                pSoLuong = 0;

                            }
                            else
                            {
                                rChitiet["soluong"] = dToncuoi;
                                rChitiet["sang"] = 0;
                                rChitiet["trua"] = 0;
                                rChitiet["chieu"] = 0;
                                rChitiet["toi"] = 0;
                                double tyleTT = Convert.ToDouble(row["tyle_tt"]?.ToString() ?? "") == 0 ? 1 : Convert.ToDouble(row["tyle_tt"]);
                                double dThanhtien = dToncuoi * Math.Round(Convert.ToDouble("0" + row["giaxuat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                double dTienvat = dToncuoi * Math.Round(Convert.ToDouble("0" + row["giavat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                double dThanhtienBHYT = dToncuoi * Math.Round(Convert.ToDouble((row["giabhyt"]?.ToString() ?? "") == "" ? 0 : row["giabhyt"]), isole, MidpointRounding.AwayFromZero);

                                rChitiet["thanhtien"] = dThanhtien;
                                rChitiet["tienvat"] = dTienvat;
                                rChitiet["thanhtienbhyt"] = dThanhtienBHYT;
                                hsSoLuong = dToncuoi;
                                pSoLuong -= dToncuoi;
                            }
                            pDtChiTiet.Rows.Add(rChitiet);
                            pDtChiTiet.AcceptChanges();
                            if (pStatus != "S")
                            {
                                // Same posting as in the edit path: a positive quantity to stock
                                // in pKhoCP, then a temp record with an empty final argument.
                                CNTonKho(pKhoCP, pSoHD, row["mahh"]?.ToString() ?? "", row["giavat"], row["giaxuat"], row["handung"]?.ToString() ?? "", hsSoLuong, row["solo"]?.ToString() ?? "", pTheoSoLo, _trans);
                                AddTemp(pStatus, pSoHD, pNgayLV, row["mahh"]?.ToString() ?? "", row["giavat"], row["giaxuat"], row["handung"]?.ToString() ?? "", row["visa"]?.ToString() ?? "", row["solo"]?.ToString() ?? "", hsSoLuong, hsSoLuong, "1", "1", "", _trans);
                            }
                        }
                        if (pSoLuong == 0)
                        {
                            break;
                        }
                    }
                    _trans.Commit();
                }
            }
            catch (Exception Exc)
            {
                // Rollback happens only when a transaction was opened. The detail table is then
                // restored from the entry snapshot.
                _trans?.Rollback();
                pDtChiTiet.Clear();
                pDtChiTiet.Merge(dtChiTietCu);
                // The error is shown to the user and not rethrown, so the caller returns normally.
                // The restored pDtChiTiet is the only sign of the failure.
                MsgBoxAdv.Error("Lỗi thêm thuốc, VTTH.", Exc);
            }
        }

        /// <summary>
        /// Add hieu_thuoc.
        /// </summary>
        /// <param name="pSuaHang">có phải chuc năng sửa mặt hàng hay ko</param>
        /// <param name="pStatus">Status</param>
        /// <param name="pNgayLV">Ngay LV</param>
        /// <param name="pSoHD">Số hóa đơn</param>
        /// <param name="pMakh">Mã cơ sở</param>
        /// <param name="pMaHangUpdate">Mã hàng update</param>
        /// <param name="pSoLuongUpDate">Số lượng trước khi update</param>
        /// <param name="pMaHang">Mã hàng</param>
        /// <param name="pSoLuong">Số lượng update</param>
        /// <param name="pSang">sáng</param>
        /// <param name="pTrua">trưa</param>
        /// <param name="pChieu">chiều</param>
        /// <param name="pToi"> tối</param>
        /// <param name="pCachUong">Cách ưong</param>
        /// <param name="pDtLoHH">Bảng lô hàng</param>
        /// <param name="pDtChiTiet">Bảng chi tiết</param>
        /// <param name="pMaKhoTuTruc">Mã kho Tự trực</param>
        /// <param name="pSTTThhuoc">STT thuoc</param>
        /// <param name="pLieu_dung">Liều dùng</param>
        public void AddHangHoaTuTruc(bool pSuaHang, string pStatus, DateTime pNgayLV, string pSoHD, string pMakh, string pMaHangUpdate, double pSoLuongUpDate, string pMaHang, double pSoLuong, double pSang, double pTrua, double pChieu, double pToi, string pCachUong, DataTable pDtLoHH, DataTable pDtChiTiet, string pMaKhoTuTruc, int pSTTThhuoc, string pLieu_dung, bool pTheoSoLo, string madt)
        {
            // Cabinet-store counterpart of the method above, with the same flow. Lots come from
            // GetCacLoHangHoaTuTruc, stock moves go through CNTonKhoTuTruc with pMaKhoTuTruc, and
            // temp records carry that store code.
            NpgsqlTransaction _trans = null;
            DataTable dtChiTietCu = pDtChiTiet.Copy();
            try
            {
                if (pSuaHang) //Neu la sua thuoc
                {
                    // Cabinet lots for pMaHang, with the last argument passed as an empty string.
                    DataTable dt = GetCacLoHangHoaTuTruc(strThang, strNam, pMaHang, pMaKhoTuTruc, "");
                    foreach (DataRow row in dt.Rows)
                    {
                        foreach (DataRow rCt in pDtChiTiet.Rows)
                        {
                            // Same top-up as in the method above, but this match leaves visa out
                            // of the key.
                            if (row["mahh"].Equals(rCt["mahh"]) && row["giavat"].Equals(rCt["giavat"]) && row["giaxuat"].Equals(rCt["giaban"]) && row["handung"].Equals(rCt["handung"]) && row["solo"].Equals(rCt["solo"]) && (rCt["trangthai"]?.ToString() ?? "") != "2")
                            {
                                row["toncuoi"] = Convert.ToDouble(row["toncuoi"]) + Convert.ToDouble(rCt["soluong"]);
                                dt.AcceptChanges();
                            }
                        }
                    }
                    // From here on, every cabinet stock and temp write shares this transaction.
                    _trans = bsConn.BeginTransaction();
                    #region Reset lại tồn kho
                    double tSoLuong = 0;
                    double hsSoLuong = 0;
                    foreach (DataRow r1 in pDtChiTiet.Rows)
                    {
                        string sTraiThai = r1["trangthai"]?.ToString() ?? "";
                        string sMahh = r1["mahh"]?.ToString() ?? "";
                        double dGiavat = Convert.ToDouble(r1["giavat"]);
                        double dGiaban = Convert.ToDouble(r1["giaban"]);
                        string sHandung = r1["handung"]?.ToString() ?? "";
                        string sSolo = r1["solo"]?.ToString() ?? "";
                        string sVisa = "";
                        double dSoLuong = -Convert.ToDouble(r1["soluong"]);

                        if (sTraiThai != "2")
                        {
                            if (sMahh == pMaHangUpdate)
                            {
                                if (pStatus != "S")
                                {
                                    // The edit reversal here uses the detail row's own quantity,
                                    // negated, not the amount from getTKdata. The item's temp rows
                                    // get status values "2" and "1" instead of being deleted.
                                    CNTonKhoTuTruc(pSoHD, sMahh, dGiavat, dGiaban, sHandung, dSoLuong, pMaKhoTuTruc, sSolo, pTheoSoLo, _trans);
                                    UpdStatusTemp(sMahh, pSoHD, pNgayLV, "2", "1", _trans);
                                }
                                // The row is marked replaced even under status S, when no write
                                // was made.
                                r1["trangthai"] = 2;
                            }
                        }
                    }
                    #endregion
                    // Every lot row yields a detail row here, whatever its stock. A lot with 0 in
                    // stock gives a row of quantity 0 and leaves the remainder unchanged.
                    foreach (DataRow row in dt.Rows)
                    {
                        double dToncuoi = Convert.ToDouble(row["toncuoi"]);
                        DataRow rChitiet = pDtChiTiet.NewRow();
                        rChitiet["mahh"] = row["mahh"];
                        rChitiet["tenhh"] = row["tenhh"];
                        rChitiet["dvt"] = row["dvt"];
                        rChitiet["giavat"] = row["giavat"];
                        rChitiet["giaban"] = row["giaxuat"];
                        rChitiet["giabhyt"] = row["giabhyt"];
                        rChitiet["giakc"] = row["giakc"];
                        rChitiet["handung"] = row["handung"];
                        rChitiet["visa"] = "";
                        rChitiet["solo"] = row["solo"];
                        rChitiet["trangthai"] = 1;
                        rChitiet["change"] = 1;
                        rChitiet["cachuong"] = pCachUong;
                        rChitiet["lieu_dung"] = pLieu_dung;
                        rChitiet["stt"] = pSTTThhuoc;
                        rChitiet["duongdung"] = row["duongdung"];
                        rChitiet["madt"] = madt;
                        if (dToncuoi >= pSoLuong)
                        {
                            rChitiet["soluong"] = pSoLuong;
                            rChitiet["sang"] = pSang;
                            rChitiet["trua"] = pTrua;
                            rChitiet["chieu"] = pChieu;
                            rChitiet["toi"] = pToi;
                            double tyleTT = Convert.ToDouble(row["tyle_tt"]?.ToString() ?? "") == 0 ? 1 : Convert.ToDouble(row["tyle_tt"]);
                            double dThanhtien = pSoLuong * Math.Round(Convert.ToDouble("0" + row["giaxuat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                            double dTienvat = pSoLuong * Math.Round(Convert.ToDouble("0" + row["giavat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                            double dThanhtienBHYT = pSoLuong * Math.Round(Convert.ToDouble((row["giabhyt"]?.ToString() ?? "") == "" ? 0 : row["giabhyt"]), isole, MidpointRounding.AwayFromZero);

                            rChitiet["thanhtien"] = dThanhtien;
                            rChitiet["tienvat"] = dTienvat;
                            rChitiet["thanhtienbhyt"] = dThanhtienBHYT;
                            hsSoLuong = pSoLuong;
                            pSoLuong = 0;

                        }
                        else
                        {
                            rChitiet["soluong"] = dToncuoi;
                            rChitiet["sang"] = 0;
                            rChitiet["trua"] = 0;
                            rChitiet["chieu"] = 0;
                            rChitiet["toi"] = 0;
                            double tyleTT = Convert.ToDouble(row["tyle_tt"]?.ToString() ?? "") == 0 ? 1 : Convert.ToDouble(row["tyle_tt"]);
                            double dThanhtien = dToncuoi * Math.Round(Convert.ToDouble("0" + row["giaxuat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                            double dTienvat = dToncuoi * Math.Round(Convert.ToDouble("0" + row["giavat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                            double dThanhtienBHYT = dToncuoi * Math.Round(Convert.ToDouble((row["giabhyt"]?.ToString() ?? "") == "" ? 0 : row["giabhyt"]), isole, MidpointRounding.AwayFromZero);

                            rChitiet["thanhtien"] = dThanhtien;
                            rChitiet["tienvat"] = dTienvat;
                            rChitiet["thanhtienbhyt"] = dThanhtienBHYT;
                            hsSoLuong = dToncuoi;
                            pSoLuong -= dToncuoi;
                        }
                        pDtChiTiet.Rows.Add(rChitiet);
                        pDtChiTiet.AcceptChanges();
                        if (pStatus != "S")
                        {
                            // Positive posting to the cabinet store, followed by a temp record
                            // tagged with pMaKhoTuTruc.
                            CNTonKhoTuTruc(pSoHD, row["mahh"]?.ToString() ?? "", row["giavat"], row["giaxuat"], row["handung"]?.ToString() ?? "", hsSoLuong, pMaKhoTuTruc, row["solo"]?.ToString() ?? "", pTheoSoLo, _trans);
                            AddTemp(pStatus, pSoHD, pNgayLV, row["mahh"]?.ToString() ?? "", row["giavat"], row["giaxuat"], row["handung"]?.ToString() ?? "", row["visa"]?.ToString() ?? "", row["solo"]?.ToString() ?? "", hsSoLuong, hsSoLuong, "1", "1", pMaKhoTuTruc, _trans);
                        }
                        if (pSoLuong == 0)
                        {
                            break;
                        }
                    }
                    _trans.Commit();
                }
                else
                {
                    #region Reset lai Ton Kho
                    // Add path for the cabinet store: existing active rows of pMaHang are summed,
                    // reversed and then allocated again together with the new amount.
                    double tSoLuong = 0;
                    double hsSoLuong = 0;
                    int tempStt = -1;
                    _trans = bsConn.BeginTransaction();
                    foreach (DataRow r1 in pDtChiTiet.Rows)
                    {
                        string sMahh = r1["mahh"]?.ToString() ?? "";
                        string sTrangThai = r1["trangthai"]?.ToString() ?? "";
                        int sStt = Convert.ToInt32("0" + r1["stt"]?.ToString());

                        if (sTrangThai != "2")
                        {
                            if (pMaHang == sMahh)
                            {
                                tSoLuong = tSoLuong + Convert.ToDouble(r1["soluong"]);
                                if (tempStt == -1) tempStt = sStt;
                            }
                        }
                    }
                    // Same reversal as in the add path of the method above, with stock moved
                    // through CNTonKhoTuTruc, and with the in-memory top-up of pDtLoHH when the
                    // status is S.
                    foreach (DataRow r1 in pDtLoHH.Rows)
                    {
                        string sMahh = r1["mahh"]?.ToString() ?? "";
                        double tGiavat = Convert.ToDouble(r1["giavat"]);
                        double tGiaban = Convert.ToDouble(r1["giaxuat"]);
                        string tHandung = r1["handung"]?.ToString() ?? "";
                        string tSolo = r1["solo"]?.ToString() ?? "";
                        string tVisa = "";
                        double toncuoi = Convert.ToDouble(r1["toncuoi"]);
                        foreach (DataRow r2 in pDtChiTiet.Rows)
                        {
                            string sMahh1 = r2["mahh"]?.ToString() ?? "";
                            double sGiaVat = Convert.ToDouble(r2["giavat"]);
                            double sGiaXuat = Convert.ToDouble(r2["giaban"]);
                            double sSoLuong = -Convert.ToDouble(r2["soluong"]);
                            string sHandung = r2["handung"]?.ToString() ?? "";
                            string sSolo = r2["solo"]?.ToString() ?? "";
                            string sVisa = "";
                            string sTrangThai = r2["trangthai"]?.ToString() ?? "";

                            if (!pTheoSoLo)
                            {
                                if (sTrangThai != "2" && sMahh == sMahh1 && tGiavat == sGiaVat && tGiaban == sGiaXuat && tHandung == sHandung)
                                {
                                    if (pStatus != "S")
                                    {
                                        CNTonKhoTuTruc(pSoHD, sMahh1, sGiaVat, sGiaXuat, sHandung, sSoLuong, pMaKhoTuTruc, sSolo, pTheoSoLo, _trans);
                                        UpdStatusTemp(sMahh1, pSoHD, pNgayLV, "2", "1", _trans);
                                    }
                                    else
                                    {
                                        r1["toncuoi"] = Convert.ToDouble(r1["toncuoi"]) + Convert.ToDouble(r2["soluong"]);
                                    }
                                    r2["trangthai"] = 2;
                                }
                            }
                            else
                            {
                                if (sTrangThai != "2" && sMahh == sMahh1 && tGiavat == sGiaVat && tGiaban == sGiaXuat && tHandung == sHandung && tSolo == sSolo)
                                {
                                    if (pStatus != "S")
                                    {
                                        CNTonKhoTuTruc(pSoHD, sMahh1, sGiaVat, sGiaXuat, sHandung, sSoLuong, pMaKhoTuTruc, sSolo, pTheoSoLo, _trans);
                                        UpdStatusTemp(sMahh1, pSoHD, pNgayLV, "2", "1", _trans);
                                    }
                                    else
                                    {
                                        r1["toncuoi"] = Convert.ToDouble(r1["toncuoi"]) + Convert.ToDouble(r2["soluong"]);
                                    }
                                    r2["trangthai"] = 2;
                                }
                            }
                        }
                    }
                    #endregion
                    DataTable dt;
                    if (pStatus != "S") dt = GetCacLoHangHoaTuTruc(strThang, strNam, pMaHang, pMaKhoTuTruc, "");
                    else dt = pDtLoHH.Copy();
                    // The quantity already active for the item is folded into the request, so the
                    // item is allocated again as one total. Example: 5 already on the document
                    // plus 3 requested allocates 8.
                    pSoLuong = pSoLuong + tSoLuong;
                    foreach (DataRow row in dt.Rows)
                    {
                        double dToncuoi = Convert.ToDouble(row["toncuoi"]);
                        // Unlike the edit path of this method, this loop skips lots without
                        // positive stock.
                        if (dToncuoi > 0)
                        {
                            DataRow rChitiet = pDtChiTiet.NewRow();
                            rChitiet["mahh"] = row["mahh"];
                            rChitiet["tenhh"] = row["tenhh"];
                            rChitiet["dvt"] = row["dvt"];
                            rChitiet["giavat"] = row["giavat"];
                            rChitiet["giaban"] = row["giaxuat"];
                            rChitiet["giabhyt"] = row["giabhyt"];
                            rChitiet["giakc"] = row["giakc"];
                            rChitiet["handung"] = row["handung"];
                            rChitiet["visa"] = "";
                            rChitiet["solo"] = row["solo"];
                            rChitiet["trangthai"] = 1;
                            rChitiet["change"] = 1;
                            rChitiet["cachuong"] = pCachUong;
                            rChitiet["lieu_dung"] = pLieu_dung;
                            // Keeps the position of the item's first earlier row when there was
                            // one.
                            rChitiet["stt"] = (tempStt != -1) ? tempStt : pSTTThhuoc;
                            rChitiet["duongdung"] = row["duongdung"];
                            rChitiet["madt"] = madt;
                            if (dToncuoi >= pSoLuong)
                            {
                                rChitiet["soluong"] = pSoLuong;
                                rChitiet["sang"] = pSang;
                                rChitiet["trua"] = pTrua;
                                rChitiet["chieu"] = pChieu;
                                rChitiet["toi"] = pToi;
                                double tyleTT = Convert.ToDouble(row["tyle_tt"]?.ToString() ?? "") == 0 ? 1 : Convert.ToDouble(row["tyle_tt"]);
                                double dThanhtien = pSoLuong * Math.Round(Convert.ToDouble("0" + row["giaxuat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                double dTienvat = pSoLuong * Math.Round(Convert.ToDouble("0" + row["giavat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                double dThanhtienBHYT = pSoLuong * Math.Round(Convert.ToDouble((row["giabhyt"]?.ToString() ?? "") == "" ? 0 : row["giabhyt"]), isole, MidpointRounding.AwayFromZero);

                                rChitiet["thanhtien"] = dThanhtien;
                                rChitiet["tienvat"] = dTienvat;
                                rChitiet["thanhtienbhyt"] = dThanhtienBHYT;
                                hsSoLuong = pSoLuong;
                                pSoLuong = 0;

                            }
                            else
                            {
                                rChitiet["soluong"] = dToncuoi;
                                rChitiet["sang"] = 0;
                                rChitiet["trua"] = 0;
                                rChitiet["chieu"] = 0;
                                rChitiet["toi"] = 0;
                                double tyleTT = Convert.ToDouble(row["tyle_tt"]?.ToString() ?? "") == 0 ? 1 : Convert.ToDouble(row["tyle_tt"]);
                                double dThanhtien = dToncuoi * Math.Round(Convert.ToDouble("0" + row["giaxuat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                double dTienvat = dToncuoi * Math.Round(Convert.ToDouble("0" + row["giavat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                double dThanhtienBHYT = dToncuoi * Math.Round(Convert.ToDouble((row["giabhyt"]?.ToString() ?? "") == "" ? 0 : row["giabhyt"]), isole, MidpointRounding.AwayFromZero);

                                rChitiet["thanhtien"] = dThanhtien;
                                rChitiet["tienvat"] = dTienvat;
                                rChitiet["thanhtienbhyt"] = dThanhtienBHYT;
                                hsSoLuong = dToncuoi;
                                pSoLuong -= dToncuoi;
                            }
                            pDtChiTiet.Rows.Add(rChitiet);
                            pDtChiTiet.AcceptChanges();
                            // Outside status S each new row is posted to the cabinet stock and
                            // recorded as a temp row with pMaKhoTuTruc.
                            if (pStatus != "S")
                            {
                                CNTonKhoTuTruc(pSoHD, row["mahh"]?.ToString() ?? "", row["giavat"], row["giaxuat"], row["handung"]?.ToString() ?? "", hsSoLuong, pMaKhoTuTruc, row["solo"]?.ToString() ?? "", pTheoSoLo, _trans);
                                AddTemp(pStatus, pSoHD, pNgayLV, row["mahh"]?.ToString() ?? "", row["giavat"], row["giaxuat"], row["handung"]?.ToString() ?? "", row["visa"]?.ToString() ?? "", row["solo"]?.ToString() ?? "", hsSoLuong, hsSoLuong, "1", "1", pMaKhoTuTruc, _trans);
                            }
                        }
                        if (pSoLuong == 0)
                        {
                            break;
                        }
                    }
                    _trans.Commit();
                }
            }
            catch (Exception Exc)
            {
                // Rollback happens only if a transaction was opened, followed by restoring the
                // detail table from the snapshot.
                _trans?.Rollback();
                pDtChiTiet.Clear();
                pDtChiTiet.Merge(dtChiTietCu);
                // The failure is reported to the user and swallowed, as in the method above.
                MsgBoxAdv.Error("Lỗi thêm thuốc, VTTH.", Exc);
            }
        }

        /// <summary>
        /// Checks whether current.capsoct has a row for the given month, year, machine name and
        /// type. Each value has its single quotes doubled and null turned into an empty string
        /// before it is placed inside a quoted SQL literal. The lookup runs in pTrans.
        /// </summary>
        public bool SelectCapsoCT(string pThang, string pNam, string pTenmay, string pLoaixn, NpgsqlTransaction pTrans)
        {
            string strSql = @"select *  from current.capsoct a" + "\n"
                    + @"where a.thangkt = '" + (pThang ?? "").Replace("'", "''") + "'" + "\n"
                         + @"and a.namkt     = '" + (pNam ?? "").Replace("'", "''") + "'" + "\n"
                         + @"and a.tenmay    = '" + (pTenmay ?? "").Replace("'", "''") + "'" + "\n"
                         + @"and a.loaixn    = '" + (pLoaixn ?? "").Replace("'", "''") + "'";
            // True only when GetOneRow returns a non-null table with at least one entry.
            Hashtable objExecuteDT = GetOneRow(strSql, pTrans);
            if (objExecuteDT != null && objExecuteDT.Count > 0)
                return true;
            else return false;
        }

        /// <summary>
        /// Same check as the overload above, but the table name comes from clsTableName.T_capsoct
        /// and the four values come from the inherited fields strThang, strNam, strTenMay and
        /// strLoaixn.
        /// </summary>
        public bool SelectCapsoCT(NpgsqlTransaction pTrans)
        {
            string strSql = @"select * from " + clsTableName.T_capsoct + " a" + "\n"
                + @"where a.thangkt = '" + (strThang ?? "").Replace("'", "''") + "'" + "\n"
                     + @"and a.namkt     = '" + (strNam ?? "").Replace("'", "''") + "'" + "\n"
                     + @"and a.tenmay    = '" + (strTenMay ?? "").Replace("'", "''") + "'" + "\n"
                     + @"and a.loaixn    = '" + (strLoaixn ?? "").Replace("'", "''") + "'";
            Hashtable objExecuteDT = GetOneRow(strSql, pTrans);
            if (objExecuteDT != null && objExecuteDT.Count > 0)
                return true;
            else return false;
        }

        /// <summary>
        /// Removes one document line in its own transaction. When the quantity recorded for the
        /// line is positive, it is reversed out of stock in pKhoCP, and then the line's temp record
        /// is deleted.
        /// </summary>
        public void DeleteDetail(DateTime pNgayLV, string pSoHD, string pMahh, object pGiavat, object pGiaxuat, string pHandung, string pVisa, string pSolo, double pSoLuong, object pTonKho, string pKhoCP, bool pTheoSoLo)
        {
            NpgsqlTransaction _trans = bsConn.BeginTransaction();
            try
            {
                // The lookup and the delete use the same key: document, item, both prices
                // converted to double, expiry and lot number.
                double dTK = getTKdata(pSoHD, pMahh, Convert.ToDouble(pGiavat), Convert.ToDouble(pGiaxuat), pHandung, pSolo);
                if (dTK > 0)
                {
                    double dSlUpdate = -dTK;
                    CNTonKho(pKhoCP, pSoHD, pMahh, pGiavat, pGiaxuat, pHandung, dSlUpdate, pSolo, pTheoSoLo, _trans);
                    deleteTemp(pSoHD, pMahh, Convert.ToDouble(pGiavat), Convert.ToDouble(pGiaxuat), pHandung, pSolo, _trans);
                }
                else
                {
                    deleteTemp(pSoHD, pMahh, Convert.ToDouble(pGiavat), Convert.ToDouble(pGiaxuat), pHandung, pSolo, _trans);
                }
                _trans.Commit();
            }
            catch (Exception Exc)
            {
                // On any failure the transaction is rolled back and the exception goes on to the
                // caller, unlike the add methods, which swallow it.
                _trans.Rollback();
                throw Exc;
            }
        }
    }
}
