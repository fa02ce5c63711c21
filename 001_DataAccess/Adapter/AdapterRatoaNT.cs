/*
 * Builds and runs PostgreSQL statements through Npgsql for document headers in chungtu and their
 * line rows in pshdxn, and keeps the tamxuat, xuat and toncuoi columns of the pstonkho lot table
 * and a per-workstation temp table in step with those lines. The constructor fixes the period,
 * workstation and unit values that most WHERE clauses and inserts reuse, and every command runs on
 * the one connection taken from ClsConnection.conn. AddHangHoaSoNgayUong spreads a requested
 * quantity over stock lots, adds the resulting rows to the caller's detail table, reserves them in
 * tamxuat and logs them in the temp table. Insert later writes the header and lines, moves the
 * document counter and clears the temp rows. Update checks stock, soft-deletes the old rows and
 * writes them again, and UpdateChinhToa sets one flag on a header and its lines. Public methods
 * that write open their own transaction and hand it to the private steps, so a failed step rolls
 * back the whole operation.
 */
using System;
using System.Collections;
using System.Data;
using System.Net;
using Npgsql;
using NpgsqlTypes;
using LibraryApp;

namespace DataAccess.Adapter
{ 
    /// <summary>
    /// Adapter over the PgFunctions base, whose inherited helpers (GetOneRow, GetTable, PgInsert,
    /// PgUpdate, GetOneValueStore) run the SQL text built here. The instance fields set by the
    /// constructor scope most statements to one period (thangkt, namkt), one workstation (tenmay,
    /// tenmaywin) and one unit (strMaKhoa, strMaKhoCP), so one instance serves one such
    /// combination.
    /// </summary>
    public class AdapterRatoaNT: PgFunctions
    {
        #region "phương thức khởi tạo"
        /// <summary>
        /// Stores the caller's values unchanged. Later methods paste thangkt, namkt, tenmay,
        /// strMaKhoa and strMaKhoCP straight into quoted SQL literals, so the values given here
        /// decide which rows those statements match. ploaixn is kept in loaixn, which only the
        /// temp-table methods use. Documents are written with strLoaixn instead.
        /// </summary>
        public AdapterRatoaNT(string pthangkt, string pnamkt, string pmakhoa, string ptenmay, string ploaixn, 
			string pmakhocp, string pmakhocpc, string pmadvcp, string ptaikhoan)
        {
            // Every NpgsqlCommand and BeginTransaction in this class uses this shared connection,
            // so it must already be open before any method here is called.
            bsConn = ClsConnection.conn;
            thangkt = pthangkt;
            namkt = pnamkt;
            // The local DNS host name, upper-cased, is kept apart from the caller-given ptenmay.
            // Temp rows are matched on both, so two machines that pass the same tenmay still see
            // only their own temp rows.
            tenmaywin = Dns.GetHostName().ToUpper();
            tenmay = ptenmay;            
            strMaKhoa = pmakhoa;            
            loaixn = ploaixn;
            strMaKhoCP = pmakhocp;
            strMaKhoCPCha = pmakhocpc;
            strMadvCP = pmadvcp;
            strtaikhoan = ptaikhoan;
        }
        #endregion

        #region "phương thức hàm"
        // nhân đôi dấu nháy đơn trong giá trị chuỗi đưa vào câu lệnh SQL
        private static string SqlText(string pValue)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal: O'Ha
            // becomes O''Ha. A null input returns null, and concatenating that null into SQL
            // yields an empty literal ''.
            return pValue == null ? null : pValue.Replace("'", "''");
        }

        /// <summary>
        /// Calls the stored function strSchema + "generatesohd" with the period, machine and type
        /// taken from the arguments rather than from the fields, plus strLoaixnSTT as the fifth
        /// argument. The function's single result is returned as a plain object, and the caller
        /// converts it.
        /// </summary>
        public object GenerateSoHD(string pthangkt, string pnamkt, string ptenmay, string ploaixn)
        {
            try
            {
                return GetOneValueStore(strSchema + "generatesohd", new object[] { pthangkt, pnamkt, ptenmay, ploaixn, strLoaixnSTT });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // public phương thức lấy kho cấp phát theo đối tượng
        public Hashtable getKhoCP(string pmadt)
        {
            // Gets one row (khocp, khocpc, diengiai) from dmkhocp for the store mapped to pmadt in
            // dmdoituongkhocp, where only mappings with noitru null or 0 count. Because the WHERE
            // uses = against a subquery, PostgreSQL raises an error if pmadt maps to more than one
            // such store, and no row comes back if it maps to none.
            Hashtable htb = new Hashtable();
            string strSql = ""; 
            try
            {
                strSql = " SELECT khocp, khocpc, diengiai ";
                strSql += " FROM current.dmkhocp ";
                strSql += " WHERE khocp = (SELECT khocp FROM current.dmdoituongkhocp WHERE madt = '" + SqlText(pmadt) + "' AND COALESCE(noitru,0) = 0) ";
                htb = GetOneRow(strSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return htb = GetOneRow(strSql);
        }

        // phương thức cập nhật lại tồn kho
        public void CNTonKho(string pKhoCP, string pSoHD, string pMahh, object pGiaVat, object pGiaXuat, string pHandung, object pSoLuong, NpgsqlTransaction pTrans)
        {
            string strSql = "";
            // Adds pSoLuong to tamxuat of the pstonkho rows for one lot: the same mahh, giavat,
            // giaxuat and handung (null handung matches ''), the instance period, a khocp equal to
            // pKhoCP ignoring case, an empty madv and xoa = 0. A negative pSoLuong releases a
            // reservation, e.g. -5 lowers tamxuat by 5. pKhoCP must not be null, because ToUpper
            // is called on it. The prices and quantity are written as their ToString text.
            strSql = " update current.pstonkho"
					+ " set    tamxuat      =  coalesce(tamxuat,0)    + ("+ pSoLuong +")"
                    + " where mahh  = '" + SqlText(pMahh) + "'"
                    + "   and giavat   =  " + pGiaVat
                    + "   and giaxuat  =  " + pGiaXuat
                    + "   and coalesce(handung,'') = '" + SqlText(pHandung) + "'"
                    + "   and thangkt = '" + thangkt + "'"
                    + "   and namkt   = '" + namkt + "'"
                    + "   and xoa     = 0 "
                    + "   and upper(khocp)   = '" + SqlText(pKhoCP.ToUpper()) + "'"
                    + "   and coalesce(madv,'') = '' ";
            // Runs inside the caller's transaction, so the stock change commits or rolls back with
            // the temp-table and document writes made in the same call.
            PgUpdate(strSql, pTrans);
        }

        // phương thức cập nhật trạng thái tạm
        public void UpdStatusTemp(string pMahh, string pSoHD, DateTime pNgayLV, string pTrangThai, string pChange, string pKhoCP, NpgsqlTransaction pTrans)
        {

            // Sets trangthai on the current.tkdatatemp rows for one item, document, khocp and
            // working date, limited to this workstation pair, strMaKhoa and the constructor's
            // loaixn compared upper-cased. A null argument is sent as an empty string through the
            // ?? fallbacks. AddHangHoaSoNgayUong passes "2" here for lines it drops.
            string strSql = "update current.tkdatatemp"
						+ " set    trangthai = :trangthai"
                        + " where mahh   = :mahh"
                        + "   and  sohd   = :sohd"
                        + "   and  tenmay   = '" + tenmay + "'"
                        + "   and  tenmaywin   = '" + tenmaywin + "'"
                        + "   and  madv   = '" + strMaKhoa + "'"
                        + "   and  khocp   = :khocp"
                        + "   and  upper(loaixn) = '" + loaixn.ToUpper() + "'"
                        + "   and  ngaylv = :ngaylv ";
            NpgsqlCommand cmd = new NpgsqlCommand(strSql, bsConn);
            cmd.Parameters.Add("trangthai", NpgsqlDbType.Varchar).Value = pTrangThai ?? "";
            cmd.Parameters.Add("mahh", NpgsqlDbType.Varchar).Value = pMahh ?? "";
            cmd.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = pSoHD ?? "";
            cmd.Parameters.Add("khocp", NpgsqlDbType.Varchar).Value = pKhoCP ?? "";
            // Sent as a Date, so only the day part of pNgayLV takes part in the match. AddTemp
            // also stores ngaylv as a Date, so passing the same working date finds the rows it
            // wrote.
            cmd.Parameters.Add("ngaylv", NpgsqlDbType.Date).Value = pNgayLV;
            // Binds the command to the caller's transaction so the update joins that unit of work.
            cmd.Transaction = pTrans;
            cmd.ExecuteNonQuery();
        }

        // thêm bản tạm
        public void AddTemp(string pFormStatus, string pSoHD, DateTime pNgayHD, string pMahh, object pGiaVat,
            object pGiaXuat, string pHandung, string pVisa, string pSolo, object pSoLuong, object pTonKho,
            string pTrangThai, string pChange, string pKhoCP, NpgsqlTransaction pTrans)
        {


            // Inserts one temp row into clsTableName.T_bangtemp that records a line just reserved.
            // The quantity, state, change flag and khocp come from the arguments, and module is
            // fixed to "Treatment". The loaixn, workstation, period and madv columns come from
            // instance fields, and these are the same fields UpdStatusTemp and DeleteTemp filter
            // on later.
            string strSql = " insert into " + clsTableName.T_bangtemp
					+ "        (formstatus,mahh,giavat,giaxuat,handung,visa,solo,soluong,sohd,ngaylv, "
					+ "         loaixn,trangthai,change, module, tenmay, tenmaywin, khocp, thangkt, namkt, madv)"
					+ "  values (:formstatus,:mahh,:giavat,:giaxuat,:handung,:visa,:solo,:soluong,:sohd,:ngaylv, "
					+ "         :loaixn,:trangthai,:change, :module, :tenmay, :tenmaywin, :khocp, :thangkt, :namkt, :madv)";
            NpgsqlCommand cmd = new NpgsqlCommand(strSql, bsConn);

            cmd.Parameters.Add("formstatus", NpgsqlDbType.Varchar).Value = pFormStatus;
            cmd.Parameters.Add("mahh", NpgsqlDbType.Varchar).Value = pMahh;
            cmd.Parameters.Add("giavat", NpgsqlDbType.Numeric).Value = pGiaVat;
            cmd.Parameters.Add("giaxuat", NpgsqlDbType.Numeric).Value = pGiaXuat;
            cmd.Parameters.Add("handung", NpgsqlDbType.Varchar).Value = pHandung;
            cmd.Parameters.Add("visa", NpgsqlDbType.Varchar).Value = pVisa;
            cmd.Parameters.Add("solo", NpgsqlDbType.Varchar).Value = pSolo;
            cmd.Parameters.Add("soluong", NpgsqlDbType.Numeric).Value = pSoLuong;
            cmd.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = pSoHD;
            // The temp row's ngaylv takes pNgayHD, so UpdStatusTemp must later be given this same
            // date to find the row.
            cmd.Parameters.Add("ngaylv", NpgsqlDbType.Date).Value = pNgayHD;
            cmd.Parameters.Add("loaixn", NpgsqlDbType.Varchar).Value = loaixn;
            cmd.Parameters.Add("trangthai", NpgsqlDbType.Varchar).Value = pTrangThai;
            cmd.Parameters.Add("change", NpgsqlDbType.Varchar).Value = pChange;
            cmd.Parameters.Add("module", NpgsqlDbType.Varchar).Value = "Treatment";
            cmd.Parameters.Add("tenmay", NpgsqlDbType.Varchar).Value = tenmay;
            cmd.Parameters.Add("tenmaywin", NpgsqlDbType.Varchar).Value = tenmaywin;
            cmd.Parameters.Add("khocp", NpgsqlDbType.Varchar).Value = pKhoCP;
            cmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = thangkt;
            cmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = namkt;
            cmd.Parameters.Add("madv", NpgsqlDbType.Varchar).Value = strMaKhoa;
            cmd.Transaction = pTrans;

            cmd.ExecuteNonQuery();
        }

        // phương thức thêm thuốc
        public void AddHangHoaSoNgayUong(bool pSuaHang, string pStatus, DateTime pNgayLV, string pSoHD, string pMakh,
            string pMaHangUpdate, double pSoLuongUpDate, string pMaHang, double pSoLuong, string pCachUong, DataTable pDtLoHH,
            DataTable pDtChiTiet, string pKhoCP, int pSTTThuoc)
        {
            // Declared outside the try so the catch can tell whether a transaction was opened
            // before the failure and roll it back.
            NpgsqlTransaction pTrans = null;

            try
            {
                // pSuaHang picks between two allocation paths. Both end by splitting pSoLuong
                // across lots and appending rows to pDtChiTiet. They differ in where lot
                // availability comes from and in which existing lines get released first.
                if (pSuaHang)
                {

					// Reads the current lots of pMaHang in pKhoCP for the period. Then, for every
					// kept detail line of the same lot, it adds that line's quantity back to
					// toncuoi in memory, so availability counts those lines as released. Example:
					// a lot with toncuoi 3 and a kept line of 2 from it gives 5 to allocate.
					// Matching uses boxed Equals, so values must also share a runtime type (a
					// decimal 10 does not equal a double 10).
					DataTable dtTonKhoCoDinh2 = GetCacLoHangHoa(thangkt, namkt, pMaHang, pKhoCP);
					foreach (DataRow row1 in dtTonKhoCoDinh2.Rows)
					{
						foreach (DataRow row2 in pDtChiTiet.Rows)
						{
							if (row1["mahh"].Equals(row2["mahh"]) && row1["giavat"].Equals(row2["giavat"]) && row1["giaxuat"].Equals(row2["giaban"]) && row1["handung"].Equals(row2["handung"]) && (row2["trangthai"]?.ToString() ?? "") != "2")
							{
								row1["toncuoi"] = Convert.ToDouble(row1["toncuoi"]) + Convert.ToDouble(row2["soluong"]);
								// AcceptChanges only marks rows unchanged. The toncuoi value just
								// written stays in place.
								dtTonKhoCoDinh2.AcceptChanges();
							}
						}
					}
                    // The transaction starts after the in-memory adjustment, so the lot read above
                    // is not part of it.
                    pTrans = bsConn.BeginTransaction();

                    double dSoLuongDuocTru = 0;

                    // Releases every kept line whose mahh equals pMaHangUpdate. Its quantity,
                    // negated, is taken back from tamxuat and its temp row is set to state "2". In
                    // every case the row is marked trangthai 2, so Insert and Update later skip
                    // it. With pStatus "S" only the in-memory mark is made.
                    foreach (DataRow row1 in pDtChiTiet.Rows)
                    {
                        string pstrTrangThai = row1["trangthai"]?.ToString() ?? "";
                        string pstrMahh = row1["mahh"]?.ToString() ?? "";
                        double pdblVat = Convert.ToDouble(row1["giavat"]);
                        double pdblGiaXuat = Convert.ToDouble(row1["giaban"]);
                        string pstrHandung = row1["handung"]?.ToString() ?? "";
                        // Negated so that CNTonKho subtracts this line's reservation instead of
                        // adding to it.
                        double pdblSoLuong = -Convert.ToDouble(row1["soluong"]);

                        if (pstrTrangThai != "2")
                        {
                            if (pstrMahh == pMaHangUpdate)
                            {
                                if (pStatus != "S")
                                {
                                    CNTonKho(pKhoCP, pSoHD, pstrMahh, pdblVat, pdblGiaXuat, pstrHandung, pdblSoLuong, pTrans);
                                    UpdStatusTemp(pstrMahh, pSoHD, pNgayLV, "2", "1", pKhoCP, pTrans);
                                }
                                row1["trangthai"] = 2;
                            }
                        }
                    }

                    // Greedy split over lots in the order returned. Lots with toncuoi 0 or less
                    // are passed over. Example: a request of 10 with lots of 4 and 8 gives a row
                    // of 4 (remaining 6), then a row of 6, and the loop stops. If the lots hold
                    // less than requested, the loop simply ends with pSoLuong still positive and
                    // no error. A request of 0 still adds a row of 0 from the first positive lot
                    // before breaking.
                    foreach (DataRow row1 in dtTonKhoCoDinh2.Rows)
                    {
                        double pdblToncuoi = Convert.ToDouble(row1["toncuoi"]);
                        if (pdblToncuoi > 0)
                        {
                            // New rows take their lot keys and prices from the lot, trangthai 1
                            // and change 1 so Insert will write them, and stt pSTTThuoc so they
                            // share the caller's ordering slot.
                            DataRow dtRow = pDtChiTiet.NewRow();

                            dtRow["mahh"] = row1["mahh"];
                            dtRow["tenhh"] = row1["tenhh"];
                            dtRow["dvt"] = row1["dvt"];
                            dtRow["giavat"] = row1["giavat"];
                            dtRow["giaban"] = row1["giaxuat"];
                            dtRow["giabhyt"] = row1["giabhyt"];
                            dtRow["giakc"] = row1["giakc"];
                            dtRow["trangthai"] = 1;
                            dtRow["change"] = 1;
                            dtRow["cachuong"] = pCachUong;
                            dtRow["handung"] = row1["handung"];
                            dtRow["visa"] = row1["visa"];
                            dtRow["solo"] = row1["solo"];
                            dtRow["stt"] = pSTTThuoc;

                            // This lot covers the rest of the request, so it takes pSoLuong and
                            // zeroes the remainder. Only the other branch sets sang, trua, chieu
                            // and toi to 0. Here those columns keep the new row's default.
                            if (pdblToncuoi >= pSoLuong)
                            {
                                dtRow["soluong"] = pSoLuong;
                                // Each total is the unit price rounded to isole (2) decimals away
                                // from zero, times the quantity. Example: price 10.125 rounds to
                                // 10.13, and 3 units give 30.39. The "0" prefix turns an empty or
                                // DBNull price into "0". A price of "12.5" becomes "012.5", which
                                // still parses as 12.5.
                                double pdblThanhTienTemp = pSoLuong * Math.Round(Convert.ToDouble("0" + row1["giaxuat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                double pdblThanhTienVatTemp = pSoLuong * Math.Round(Convert.ToDouble("0" + row1["giavat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
								// An empty or DBNull giabhyt becomes 0. Any other value is
								// converted as the object itself, not from text with a "0" prefix.
								double pdblThanhTienBHYTTemp = pSoLuong * Math.Round(Convert.ToDouble((row1["giabhyt"]?.ToString() ?? "") == "" ? 0 : row1["giabhyt"]), isole, MidpointRounding.AwayFromZero);

                                dtRow["thanhtien"] = pdblThanhTienTemp;
                                dtRow["tienvat"] = pdblThanhTienVatTemp;
                                dtRow["thanhtienbhyt"] = pdblThanhTienBHYTTemp;

                                dSoLuongDuocTru = pSoLuong;
                                pSoLuong = 0;

                            }
                            else
                            {

                                // This lot is not enough, so the whole lot is taken, its dose
                                // columns are cleared, and the remaining request shrinks by the
                                // lot's toncuoi.
                                dtRow["soluong"] = pdblToncuoi;
                                dtRow["sang"] = 0;
                                dtRow["trua"] = 0;
                                dtRow["chieu"] = 0;
                                dtRow["toi"] = 0;

                                double pdblThanhTienTemp = pdblToncuoi * Math.Round(Convert.ToDouble("0" + row1["giaxuat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                double pdblThanhTienVatTemp = pdblToncuoi * Math.Round(Convert.ToDouble("0" + row1["giavat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
                                double pdblThanhTienBHYTTemp = pdblToncuoi * Math.Round(Convert.ToDouble((row1["giabhyt"]?.ToString() ?? "") == "" ? 0 : row1["giabhyt"]), isole, MidpointRounding.AwayFromZero);

                                dtRow["thanhtien"] = pdblThanhTienTemp;
                                dtRow["tienvat"] = pdblThanhTienVatTemp;
                                dtRow["thanhtienbhyt"] = pdblThanhTienBHYTTemp;

                                dSoLuongDuocTru = pdblToncuoi;
                                pSoLuong -= pdblToncuoi;
                            }

                            // The row is added to the caller's table, so the caller sees the new
                            // lines after this method returns, even if a later step fails and the
                            // database is rolled back.
                            pDtChiTiet.Rows.Add(dtRow);
                            pDtChiTiet.AcceptChanges();

                            // Unless pStatus is "S", the chosen quantity is reserved in tamxuat
                            // and logged as a temp row with state "1" and change "1". With "S"
                            // only the in-memory rows change.
                            if (pStatus != "S")
                            {
                                CNTonKho(pKhoCP, pSoHD, row1["mahh"]?.ToString() ?? "", row1["giavat"], row1["giaxuat"], row1["handung"]?.ToString() ?? "", dSoLuongDuocTru, pTrans);
                                AddTemp(pStatus, pSoHD, pNgayLV, row1["mahh"]?.ToString() ?? "", row1["giavat"], row1["giaxuat"], row1["handung"]?.ToString() ?? "",
                                    row1["visa"]?.ToString() ?? "", row1["solo"]?.ToString() ?? "", dSoLuongDuocTru, dSoLuongDuocTru, "1", "1", pKhoCP, pTrans);
                            }
                        }

                        // Checked after each lot, including skipped ones, so the loop stops as
                        // soon as the request is filled.
                        if (pSoLuong == 0)
                        {
                            break;
                        }
                    }

                    // Commits the releases, reservations and temp rows of this path together.
                    pTrans.Commit();

                }
                else
                {

                    double dSoLuongDuocTru = 0;

                    // Holds the stt of the first kept line of pMaHang, so the replacement rows
                    // take the place of the lines they replace. It stays -1 when no such line
                    // exists, and then pSTTThuoc is used.
                    int iSTT = -1;
                    pTrans = bsConn.BeginTransaction();
					foreach (DataRow row1 in pDtChiTiet.Rows)
					{
                        string strMaHH = row1["mahh"]?.ToString() ?? "";
                        string strTrangThai = row1["trangthai"]?.ToString() ?? "";
                        // An empty or DBNull stt gives "0", which parses as 0. A value of 5 gives
                        // "05", which parses as 5.
                        int iSTThh = Convert.ToInt32("0" + row1["stt"]?.ToString());
                        if (strTrangThai != "2" && pMaHang == strMaHH)
                        {
                            dSoLuongDuocTru += Convert.ToDouble(row1["soluong"]);
                            if(iSTT == -1) iSTT = iSTThh;
                        }
					}

					// Releases every kept detail line that matches a lot in the caller's pDtLoHH
					// by mahh, giavat, giaban and handung, with prices compared as doubles.
					// Normally the quantity is taken back from tamxuat and the temp row set to
					// "2". With "S" the quantity is added back to that lot's toncuoi in pDtLoHH
					// instead. Either way the line is marked 2, so the item is rebuilt from
					// scratch below.
					foreach (DataRow row1 in pDtLoHH.Rows)
					{
						string pstrMahh = row1["mahh"]?.ToString() ?? "";
						double pdblVat = Convert.ToDouble(row1["giavat"]);
						double pdblGiaXuat = Convert.ToDouble(row1["giaxuat"]);
						string pstrHandung = row1["handung"]?.ToString() ?? "";

						foreach(DataRow row2 in pDtChiTiet.Rows)
						{
							string pstrMahh2 = row2["mahh"]?.ToString() ?? "";
							double pdblVat2 = Convert.ToDouble(row2["giavat"]);
							double pdblGiaXuat2 = Convert.ToDouble(row2["giaban"]);
							double pdblSoLuong2 = -Convert.ToDouble(row2["soluong"]);
							string pstrHandung2 = row2["handung"]?.ToString() ?? "";
							string pstrTrangThai = row2["trangthai"]?.ToString() ?? "";
							if (pstrTrangThai != "2" && pstrMahh == pstrMahh2 && pdblVat == pdblVat2 && pdblGiaXuat == pdblGiaXuat2 && pstrHandung == pstrHandung2)
							{
								if (pStatus != "S")
								{
									CNTonKho(pKhoCP, pSoHD, pstrMahh2, pdblVat2, pdblGiaXuat2, pstrHandung2, pdblSoLuong2, pTrans);
									UpdStatusTemp(pstrMahh2, pSoHD, pNgayLV, "2", "1", pKhoCP, pTrans);
								}
								else
								{
									row1["toncuoi"] = Convert.ToDouble(row1["toncuoi"]) + Convert.ToDouble(row2["soluong"]);
								}
								row2["trangthai"] = 2;
							}
						}
					}
                    DataTable dtLHH;

                    // Outside "S" mode, availability is read again from the database after the
                    // releases above. In "S" mode the in-memory pDtLoHH already carries the
                    // returned quantities, and a copy is used so iteration does not run over the
                    // caller's table.
                    if(pStatus != "S") dtLHH = GetCacLoHangHoa(thangkt, namkt, pMaHang, pKhoCP);
                    else dtLHH = pDtLoHH.Copy();

					foreach (DataRow row1 in dtLHH.Rows)
					{
						double pdblToncuoi = Convert.ToDouble(row1["toncuoi"]);
						if (pdblToncuoi > 0)
						{
							DataRow dtRow = pDtChiTiet.NewRow();

							dtRow["mahh"] = row1["mahh"];
							dtRow["tenhh"] = row1["tenhh"];
							dtRow["dvt"] = row1["dvt"];
							dtRow["giavat"] = row1["giavat"];
							dtRow["giaban"] = row1["giaxuat"];
							dtRow["giabhyt"] = row1["giabhyt"];
							dtRow["giakc"] = row1["giakc"];
							dtRow["handung"] = row1["handung"];
							dtRow["visa"] = row1["visa"];
							dtRow["solo"] = row1["solo"];
							dtRow["trangthai"] = 1;
							dtRow["change"] = 1;
							dtRow["cachuong"] = pCachUong;
                            // Replacement rows reuse the old lines' position when one was found.
                            dtRow["stt"] = iSTT != -1? iSTT : pSTTThuoc;

                            // Same greedy split as the pSuaHang path: take the whole remainder
                            // when this lot covers it, otherwise take the whole lot and carry the
                            // rest forward.
                            if (pdblToncuoi >= pSoLuong)
							{
								dtRow["soluong"] = pSoLuong;
								double pdblThanhTienTemp = pSoLuong * Math.Round(Convert.ToDouble("0" + row1["giaxuat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
								double pdblThanhTienVatTemp = pSoLuong * Math.Round(Convert.ToDouble("0" + row1["giavat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
								double pdblThanhTienBHYTTemp = pSoLuong * Math.Round(Convert.ToDouble((row1["giabhyt"]?.ToString() ?? "") == "" ? 0 : row1["giabhyt"]), isole, MidpointRounding.AwayFromZero);

								dtRow["thanhtien"] = pdblThanhTienTemp;
								dtRow["tienvat"] = pdblThanhTienVatTemp;
								dtRow["thanhtienbhyt"] = pdblThanhTienBHYTTemp;

								dSoLuongDuocTru = pSoLuong;
								pSoLuong = 0;

							}
							else
							{

								dtRow["soluong"] = pdblToncuoi;
								dtRow["sang"] = 0;
								dtRow["trua"] = 0;
								dtRow["chieu"] = 0;
								dtRow["toi"] = 0;

								double pdblThanhTienTemp = pdblToncuoi * Math.Round(Convert.ToDouble("0" + row1["giaxuat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
								double pdblThanhTienVatTemp = pdblToncuoi * Math.Round(Convert.ToDouble("0" + row1["giavat"]?.ToString()), isole, MidpointRounding.AwayFromZero);
								double pdblThanhTienBHYTTemp = pdblToncuoi * Math.Round(Convert.ToDouble((row1["giabhyt"]?.ToString() ?? "") == "" ? 0 : row1["giabhyt"]), isole, MidpointRounding.AwayFromZero);

								dtRow["thanhtien"] = pdblThanhTienTemp;
								dtRow["tienvat"] = pdblThanhTienVatTemp;
								dtRow["thanhtienbhyt"] = pdblThanhTienBHYTTemp;

								dSoLuongDuocTru = pdblToncuoi;
								pSoLuong -= pdblToncuoi;

							}

							pDtChiTiet.Rows.Add(dtRow);
							pDtChiTiet.AcceptChanges();

							if (pStatus != "S")
							{

								CNTonKho(pKhoCP, pSoHD, row1["mahh"]?.ToString() ?? "", row1["giavat"], row1["giaxuat"], row1["handung"]?.ToString() ?? "", dSoLuongDuocTru, pTrans);

								AddTemp(pStatus, pSoHD, pNgayLV, row1["mahh"]?.ToString() ?? "", row1["giavat"], row1["giaxuat"], row1["handung"]?.ToString() ?? "",
									row1["visa"]?.ToString() ?? "", row1["solo"]?.ToString() ?? "", dSoLuongDuocTru, dSoLuongDuocTru, "1", "1", pKhoCP, pTrans);
							}
						}

						if (pSoLuong == 0)
						{
							break;
						}
					}

					// Commits the releases, reservations and temp rows of this path in one step.
					pTrans.Commit();
				}
            }
            catch (Exception ex)
            {

				// Any failure rolls back if a transaction was started and shows MsgBoxAdv.Error.
				// The exception is not rethrown, so the caller cannot tell failure from success.
				// Rows already added to or marked in pDtChiTiet stay as they are.
				if (pTrans != null) pTrans.Rollback();
                MsgBoxAdv.Error("Lỗi thêm thuốc, VTTH.", ex);
            }

        }

        /// <summary>
        /// Lists the headers of one patient (mabn) and makh with kyhieu 'TMN' and toaxv 1 that are
        /// not deleted, whose loaixn equals strLoaixn ignoring case and whose noitru equals pNoiTru
        /// (null counts as 0). Staff and patient names come from left joins, so a header without a
        /// match still appears, with null names. Rows are ordered by sohd and then ngayhd.
        /// </summary>
        public DataTable getChungTu(string pMaBN, string pMaBA, int pNoiTru)
        {
            string strSql = "";
            DataTable dtTable = new DataTable();
            try
            {
                strSql = " select distinct a.kyhieu, a.sohd, a.ngayhd, a.ngaylap, a.manv, a.mabn, a.ghichu, a.ghichu as ghichu2, "
						+ "  a.ngayuong, a.taikham, a.thanhtien, a.tienvat, a.thanhtienbhyt, b.holot || ' ' || b.ten as hotennv, "
						+ "  c.holot, c.ten, a.maicd, a.kqcdoan as tenviet , taikham, chedoan, coalesce(a.thanhtoan, '') as thanhtoan, "
                        + "  sinhhoat, ghichu, coalesce(a.dain,0) as dain, coalesce(a.tamin,0) as tamin, a.tutruc, a.toatutruc, a.iddienbien, "
                        + "  a.khochan, a.khole, a.madv, a.soctnb, a.ngayth, a.madt, a.taikhoan, coalesce(a.toaxv,0) as toaxv, a.solanin, "
                        + "  coalesce(a.boan,0) as boan, coalesce(a.benhnang,0) as benhnang, coalesce(a.tresot,0) as tresot, "
						+ "  coalesce(a.thobt,0) as thobt, coalesce(a.phancm,0) as phancm, coalesce(a.trekhat,0) as trekhat, coalesce(a.ttchinhtoa,0) as ttchinhtoa, a.soctnb "
						+ "  from current.chungtu a "
                        + "  left join current.dmnhanvien b on a.manv = b.manv "
						+ "  left join current.dmbenhnhan c on a.mabn = c.mabn "
						+ "  where a.mabn = '" + SqlText(pMaBN) + "'"
                        + "   and a.makh = '" + SqlText(pMaBA) + "'"
                        + "   and coalesce(a.xoa,0) = 0  "
                        + "   and coalesce(a.kyhieu,'') = 'TMN'  "
                        + "   and coalesce(a.toaxv,0) = 1  "
                        + "   and lower(a.loaixn) = '" + strLoaixn.ToLower() + "' "
                        + "   and coalesce(a.noitru,0) = " + pNoiTru.ToString() + " ORDER BY a.sohd, a.ngayhd ";

                dtTable = GetTable("", strSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTable;

        }

        /// <summary>
        /// Returns every column of the pshdxn lines for one sohd in stt order. No xoa filter is
        /// applied, so deleted lines are included.
        /// </summary>
        public DataTable getThuoc(string pSoHD)
        {
            string strSql = "";
            
            DataTable dtTable = new DataTable();
            try
            {
                strSql = "";
				strSql += " SELECT * FROM current.pshdxn ";
                strSql += " WHERE sohd = '" + SqlText(pSoHD) + "'";
				strSql += " ORDER BY stt ";
                dtTable = GetTable(strSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTable;

        }

        /// <summary>
        /// Builds the name column from the setting maubhyt.tenhh. 0 or 1 gives tenhh, 3 gives tenhh
        /// followed by hamluong, and 2 or any other number gives tenhc followed by tenhh in
        /// parentheses. An empty setting becomes "0" and so tenhh. A non-numeric setting makes
        /// Convert.ToInt16 throw.
        /// </summary>
        public DataTable getChungTuDetail(string pSoHD, string pMaBN, string pMaBA, int pNoiTru)
        {
            string strSql = "";
            #region select1
            int iHienThi = Convert.ToInt16("0" + ClsThamSo.GetThamSo("maubhyt.tenhh"));
            string sHienThi = "";
            switch (iHienThi)
            {
                case 0:
                case 1:
                    sHienThi = " b.tenhh ";
                    break;
                case 2:
                    sHienThi = " b.tenhc || ' (' || b.tenhh || ') ' ";
                    break;
                case 3:
                    sHienThi = " b.tenhh || ' ' || b.hamluong ";
                    break;
                default:
                    sHienThi = " b.tenhc || ' (' || b.tenhh || ') ' ";
                    break;
            }

            // A non-empty sohd limits the lines to that document and adds a join to dmkhocp for
            // the dongy column. The empty case returns all kept lines of the patient and makh, and
            // it has no dongy column. A null pSoHD takes the first branch and matches sohd ''.
            if (pSoHD != "")
            {
                // trangthai and change are returned as the text '0', so loaded lines start as
                // kept. Insert and Update skip only rows whose trangthai reads "2". theodon
                // repeats soluong.
                strSql = "select a.stt, a.kyhieu,a.sohd,a.ngayhd, a.mahh, a.giavat, a.giaban, a.giabhyt, a.giakc, "
						+ "     a.handung, a.visa, a.solo, a.cachuong,  a.soluong, a.soluong as theodon , a.sang, a.trua, "
						+ "     a.chieu, a.toi, a.thanhtien, a.tienvat, a.thanhtienbhyt, "
                        + sHienThi + " as tenhh, b.dvt, a.cachuong, a.iddienbien, "
                        + "     cast(0 as varchar) as trangthai, cast(0 as varchar) as change, coalesce(a.bhyt,0) as bhyt, "
                        + "     coalesce(a.thuock,0) as thuock, coalesce(c.dongy,0) as dongy, COALESCE(maloai,'') as maloai, a.khole , "
                        + "     a.soluong::text as slchu, a.soluong::text as sltext, COALESCE(b.theodon,'0') as mypham, b.ghichu "
                        + "    from current.pshdxn a "
                        + "    left outer join current.dmthuoc b on a.mahh = b.mahh "
                        + "    left outer join current.dmkhocp c on a.khole = c.khocp "
                        + "    where a.sohd ='" + SqlText(pSoHD) + "' "
                        + "   and a.mabn = '" + SqlText(pMaBN) + "'"
                        + "   and a.makh = '" + SqlText(pMaBA) + "'"
                        + "   and coalesce(a.xoa,0) = 0  "
                        + "   and lower(a.loaixn) = '" + strLoaixn.ToLower() + "' "
                        + "   and coalesce(a.noitru,0) = " + pNoiTru.ToString();
            }
            else
            {
                strSql = "select a.stt, a.kyhieu, a.sohd,a.ngayhd, a.mahh," + 
                                sHienThi + " as tenhh, b.dvt, a.giavat, a.giaban, a.giabhyt, a.giakc, "
                        + "   a.handung, a.visa, a.solo, a.soluong , a.soluong as theodon , a.sang, a.trua, a.chieu, a.toi, a.thanhtien, "
                        + "   a.tienvat, a.thanhtienbhyt, a.cachuong, a.iddienbien, "
                        + "     cast(0 as varchar) as trangthai,cast(0 as varchar) as change, coalesce(a.bhyt,0) as bhyt, "
                        + "    coalesce(a.thuock,0) as thuock, COALESCE(maloai,'') as maloai , a.khole, a.soluong::text as slchu, "
                        + "   a.soluong::text as sltext, COALESCE(b.theodon,'0') as mypham, b.ghichu "
                        + " from current.pshdxn a "
                        + " left outer join current.dmthuoc b on a.mahh = b.mahh "
                        + "    where a.mabn = '" + SqlText(pMaBN) + "'"
                        + "   and a.makh = '" + SqlText(pMaBA) + "'"
                        + "   and coalesce(a.xoa,0) = 0  "
                        + "   and lower(a.loaixn) = '" + strLoaixn.ToLower() + "' "
                        + "   and coalesce(a.noitru,0) = " + pNoiTru.ToString();
            }
            #endregion
            return GetTable("", strSql);

        }
        // public phương thức thêm
        public void Insert(string pSTT, int pLoaiToa, string pIDDienBien, string pSoHD, DateTime pNgayHD, DateTime pNgayLap,
            string pMaBN, string pMakh, string pMaDT, string pMaThe, string pMaNV, int pNoiTru, string pMaICD, string pKQCDoan, string pMaICDP, string pKQCDoanP,
            object pThanhTien, object pThanhTienVat, object pNgayUong, string pGhiChu, string pTuTruc, object pToaTuTruc, DataTable pDtChiTiet,
            string pKhoCP, string pKhoCPCha, string pSoCTNB, DateTime pNgayTH, string pKyHieu, DateTime pGioLap,
            object pTraVeDieuTri, object pToaXuatVien, object pToaCon, string pMaCon, object pThanhTienBHYT, 
            string pThanhToan, string pTenkhbl, string pCheDoAn, string pSinhHoat, decimal pBoAn, decimal pBenhNang, decimal pTreSot,
            decimal pThoBatThuong, decimal pPhanCoMau, decimal pTreKhat, string pMaPhong, string pMaCLS, string pIDChiDinh, object pNgayTK)
        {
            // The transaction covers the header, lines, counter and temp cleanup. pStatus true
            // makes the private Insert move the document counter and leave stock alone, since
            // AddHangHoaSoNgayUong already reserved the lines. On failure everything is rolled
            // back and the exception rethrown.
            NpgsqlTransaction pTrans = bsConn.BeginTransaction();
            try
            {
                Insert(true, pSTT, pLoaiToa, pIDDienBien, pSoHD, pNgayHD, pNgayLap, pMaBN, pMakh, pMaDT, pMaThe, pMaNV, pNoiTru,
                    pMaICD, pKQCDoan, pMaICDP, pKQCDoanP, pThanhTien, pThanhTienVat, pNgayUong, pGhiChu, pTuTruc, pToaTuTruc, pDtChiTiet,
                    pKhoCP, pKhoCPCha, pSoCTNB, pNgayTH, pKyHieu, pGioLap, pTraVeDieuTri, pToaXuatVien, pToaCon, pMaCon, pThanhTienBHYT,
                    pThanhToan, pTenkhbl, pCheDoAn, pSinhHoat, pBoAn, pBenhNang, pTreSot, pThoBatThuong, pPhanCoMau, pTreKhat, pMaPhong, 
                    pMaCLS, pIDChiDinh, pNgayTK, pTrans);
				DeleteTemp(pSoHD, pTrans);

				pTrans.Commit();
            }
            catch (Exception ex)
            {
				pTrans.Rollback();
                throw ex;
            }

        }

        /// <summary>
        /// Shared writer for new documents (pStatus true, from the public Insert) and rewrites
        /// (pStatus false, from Update). It inserts the header, optionally moves the counter,
        /// inserts each kept line, reserves stock for lines only on rewrites of non-tutruc
        /// documents, and finally clears this document's temp rows, all on pTrans.
        /// </summary>
        private void Insert(bool pStatus, string pSTT, object pLoaiToa, string pIDDienBien, string pSoHD, DateTime pNgayHD, DateTime pNgayLap,
            string pMaBN, string pMakh, string pMaDT, string pMaThe, string pMaNV, object pNoiTru, string pMaICD, string pKQCDoan, string pMaICDP, string pKQCDoanP,
            object pThanhTien, object pThanhTienVat, object pNgayUong, string pGhiChu, string pTuTruc, object pToaTuTruc, DataTable pDtChiTiet, 
            string pKhoCP, string pKhoCPCha, string pSoCTNB, DateTime pNgayTH, string pKyHieu, DateTime pGioLap,
            object pTraVeDieuTri, object pToaXuatVien, object pToaCon, string pMaCon, object pThanhTienBHYT,
            string pThanhToan, string pTenkhbl, string pCheDoAn, string pSinhHoat, decimal pBoAn, decimal pBenhNang, decimal pTreSot,
            decimal pThoBatThuong, decimal pPhanCoMau, decimal pTreKhat, string pMaPhong, string pMaCLS, string pIDChiDinh, object pNgayTK,
            NpgsqlTransaction pTrans)
        {
            try
            {
                object pMaPhong0 = System.DBNull.Value;

                // An empty room code is stored as database NULL. A null pMaPhong is not "" and is
                // passed through as null.
                if (pMaPhong != "") pMaPhong0 = pMaPhong;

                // Values pair with aField and aFieldType by position, 52 entries each. For example
                // pNgayTK lands in taikham, strtaikhoan in taikhoan and pKhoCPCha in khochan.
                // Adding or moving a column means editing all three lists in the same order.
                object[] aValue = { pIDDienBien, pSoHD, pNgayHD, pNgayLap, strLoaixn, pMaBN, pMakh, pMaDT, pMaThe, pMaNV,
                    strMadvCP, pNoiTru, pKhoCPCha, pKhoCP, pThanhTien, pNgayUong,
                    pMaICD, pKQCDoan, pMaICDP, pKQCDoanP, pLoaiToa, strtaikhoan, pTuTruc, pToaTuTruc,
                    tenmay, thangkt, namkt, pGhiChu, pSoCTNB, pNgayTH, pKyHieu, pGioLap, pTraVeDieuTri, pThanhTienVat,
					pToaXuatVien, pToaCon, pMaCon, pThanhTienBHYT, pThanhToan, pTenkhbl, pCheDoAn, pSinhHoat,
					pBoAn, pBenhNang, pTreSot, pThoBatThuong, pPhanCoMau, pTreKhat, pMaPhong0, pMaCLS, pIDChiDinh, pNgayTK
                };
                PgInsert(aField, aFieldType, oTableName.tbl_c_chungtu, aValue, pTrans);

                if (pStatus)
                {
                    // The counter row is keyed by period, machine and strLoaixn. If it exists, its
                    // stt is overwritten with pSTT. Otherwise a new row is inserted. pSTT must
                    // then be integer text, or Convert.ToInt32 throws and the whole insert rolls
                    // back. Update passes "" here, which is harmless only because it sends pStatus
                    // false.
                    if (SelectCapsoCT(pTrans))
                    {
                        string strSql = "update " + clsTableName.T_capsoct + " set "
                                        + " stt = " + Convert.ToInt32(pSTT.ToString()) + " where "
                                        + " thangkt = '" + thangkt + "' and "
                                        + " namkt   = '" + namkt + "' and "
                                        + " upper(loaixn)  = '" + strLoaixn.ToUpper() + "' and "
                                        + " upper(tenmay) = '" + tenmay.ToUpper() + "' and "
                                        + " maloai = '" + strLoaixnSTT + "'";
                        PgUpdate(strSql, pTrans);
                    }
                    else
                    {
                        // Six values in the order of aFieldHD: period, strLoaixn, machine, stt and
                        // maloai strLoaixnSTT.
                        object[] obj = { thangkt, namkt, strLoaixn, tenmay, Convert.ToInt32(pSTT), strLoaixnSTT };
                        PgInsert(aFieldHD, aFieldTypeHD, clsTableName.T_capsoct, obj, pTrans);
                    }
                }

                foreach (DataRow row in pDtChiTiet.Rows)
                {
					// Skips rows that have no item code and belong to another document. A row with
					// no item code but the same sohd still goes on to the trangthai check.
					if ((row["mahh"]?.ToString() ?? "") == "" && (row["sohd"]?.ToString() ?? "") != pSoHD)
					{
                        continue;
					}
                    // Lines marked 2 (dropped by AddHangHoaSoNgayUong) are neither inserted nor
                    // reserved.
                    if ((row["trangthai"]?.ToString() ?? "") != "2")
                    {
                        // Every numeric cell is parsed as decimal with a "0" prefix, so an empty
                        // or DBNull cell becomes 0. For example 2.5 turns into "02.5", which
                        // parses as 2.5.
                        decimal pSoLuong = decimal.Parse("0" + row["soluong"]?.ToString());
                        decimal pSang = decimal.Parse("0" + row["sang"]?.ToString());
                        decimal pTrua = decimal.Parse("0" + row["trua"]?.ToString());
                        decimal pChieu = decimal.Parse("0" + row["chieu"]?.ToString());
                        decimal pToi = decimal.Parse("0" + row["toi"]?.ToString());
                        decimal pGiaBan = decimal.Parse("0" + row["giaban"]?.ToString());
                        decimal pThanhTien2 = decimal.Parse("0" + row["thanhtien"]?.ToString());
                        decimal pTienVat = decimal.Parse("0" + row["tienvat"]?.ToString());
                        decimal pGiaBHYT = decimal.Parse("0" + row["giabhyt"]?.ToString());
                        decimal pThanhTienBHYT2 = decimal.Parse("0" + row["thanhtienbhyt"]?.ToString());
                        decimal pGiaKC = decimal.Parse("0" + row["giakc"]?.ToString());
                        decimal pSTTRow = decimal.Parse("0" + row["stt"]?.ToString());
                        // The bhyt and thuock flags are looked up per item through GetHangHoaBHYT
                        // and GetThuocK. A null result becomes 0.
                        decimal pBHYT = decimal.Parse("0" + GetHangHoaBHYT(row["mahh"]?.ToString() ?? "")?.ToString());
                        decimal pThuoc = decimal.Parse("0" + GetThuocK(row["mahh"]?.ToString() ?? "", "")?.ToString());
                        
                        // Pairs with aFieldCTNoiTru and aFieldTypeCTNoiTru by position, 50 entries
                        // each. pSoLuong fills both soluong and theodon, and the computed decimals
                        // replace the raw cells for quantities and money.
                        object[] aValueData = { pLoaiToa, pIDDienBien, pSoHD, pNgayHD, pNgayLap, strLoaixn, pMaDT, pMaThe,
                                                             pMaBN, pMakh, pKhoCPCha, pKhoCP, pNoiTru, strMadvCP, row["mahh"], row["giavat"], row["giaban"],
                                                             row["solo"], row["handung"], row["visa"], pSoLuong, pSang, pTrua, pChieu, pToi,
                                                             pThanhTien2, row["cachuong"], pTuTruc, pToaTuTruc, strtaikhoan,
                                                             tenmay, thangkt, namkt, pNgayTH, pSoLuong, pKyHieu, pGioLap,
                                                             pTraVeDieuTri, pTienVat, pToaXuatVien, pToaCon, pMaCon,
                                                             pGiaBHYT, pThanhTienBHYT2, pGiaKC, pSTTRow, pBHYT, pThuoc,
                                                             pMaPhong0, pThanhToan};
                        PgInsert(aFieldCTNoiTru, aFieldTypeCTNoiTru, oTableName.tbl_c_pshdxn, aValueData, pTrans);
                        // Stock is re-reserved only on rewrites. Delete has just released the old
                        // quantities, and the current ones are added back to tamxuat here at the
                        // giaban price. Tutruc documents (pToaTuTruc not 0) get no reservation in
                        // this step.
                        if (!pStatus)
                        {
                            if (int.Parse("0" + pToaTuTruc?.ToString()) == 0)
                            {
                                CNTonKho(pKhoCP, pSoHD, row["mahh"]?.ToString() ?? "", row["giavat"], row["giaban"], row["handung"]?.ToString() ?? "", pSoLuong, pTrans);
                            }
                        }
                    }
                }

                // Clears this workstation's temp rows for the document as part of the same
                // transaction.
                DeleteTemp(pSoHD, pTrans);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Rewrites a saved document. Each kept line is first checked for enough stock, through
        /// KiemTraLoTonKho for the store or KiemTraLoTonKhoTuTruc for pTuTruc. The first shortage
        /// shows a message, rolls back and returns with nothing changed. Then the old rows are
        /// soft-deleted and the new ones inserted in one transaction. Errors are shown with
        /// MsgBoxAdv.Error, not rethrown.
        /// </summary>
        public void Update(int pLoaiToa, string pIDDienBien, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, string pMaBN, string pMakh, string pMaDT, string pMaThe, string pMaNV, int pNoiTru, 
            string pMaICD, string pKQCDoan, string pMaICDP, string pKQCDoanP, object pThanhTien, object pThanhTienVat, int pNgayUong,
            string pGhiChu, string pTuTruc, int pToaTuTruc, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha,
            string pSoCTNB, DateTime pNgayTH, string pKyHieu, DateTime pGioLap, int pTraVeDieuTri, int pToaXuatVien, int pToaCon,
            string pMaCon, object pThanhTienBHYT, string pThanhToan, string pTenkhbl, string pCheDoAn, string pSinhHoat,
            int pBoAn, int pBenhNang, int pTreSot, int pThoBatThuong, int pPhanCoMau, int pTreKhat, string pMaPhong, string pMaCLS,
            string pIDChiDinh, object pNgayTK)
        {
            NpgsqlTransaction pTrans = bsConn.BeginTransaction();
            try
            {
                foreach (DataRow row in pDtChiTiet.Rows)
                {
                    if ((row["mahh"]?.ToString() ?? "") == "" && (row["sohd"]?.ToString() ?? "") != pSoHD)
                    {
                        continue;
                    }
					if ((row["trangthai"]?.ToString() ?? "") != "2")
					{
						if (pToaTuTruc == 0)
						{
							if (!KiemTraLoTonKho(thangkt, namkt, row["mahh"]?.ToString() ?? "", row["giavat"], row["giaban"], row["handung"]?.ToString() ?? "", pKhoCP))
							{
								MsgBoxAdv.Error("Khi điều chỉnh, mặt hàng : " + row["mahh"]?.ToString() + " không đủ tồn kho !");
								pTrans.Rollback();
								return;
							}

						}
						else
						{
							if (!KiemTraLoTonKhoTuTruc(thangkt, namkt, row["mahh"]?.ToString() ?? "", row["giavat"], row["giaban"], row["handung"]?.ToString() ?? "", pTuTruc))
							{
								MsgBoxAdv.Error("Khi điều chỉnh, mặt hàng : " + row["mahh"]?.ToString() + " không đủ tồn kho !");
								pTrans.Rollback();
								return;
							}
						}
					}
                }

                // Delete must run before Insert. Delete soft-deletes every live line of this sohd
                // and day, so running it after Insert would also mark the freshly inserted lines
                // as deleted.
                Delete(false, pSoHD, pNgayHD, pNgayLap, pDtChiTiet, pNoiTru, pToaTuTruc, pTuTruc, pKhoCP, pKhoCPCha, pTrans);

                Insert(false, "", pLoaiToa, pIDDienBien, pSoHD, pNgayHD, pNgayLap, pMaBN, pMakh, pMaDT, pMaThe, pMaNV,
                    pNoiTru, pMaICD, pKQCDoan, pMaICDP, pKQCDoanP, pThanhTien, pThanhTienVat, pNgayUong,
                    pGhiChu, pTuTruc, pToaTuTruc, pDtChiTiet, pKhoCP, pKhoCPCha,
                    pSoCTNB, pNgayTH, pKyHieu, pGioLap, pTraVeDieuTri, pToaXuatVien, pToaCon,
                    pMaCon, pThanhTienBHYT, pThanhToan, pTenkhbl, pCheDoAn, pSinhHoat,
                    pBoAn, pBenhNang, pTreSot, pThoBatThuong, pPhanCoMau, pTreKhat, pMaPhong, pMaCLS,
                    pIDChiDinh, pNgayTK, pTrans);

                pTrans.Commit();
            }
            catch (Exception ex)
            {
                pTrans.Rollback();
                MsgBoxAdv.Error("Không thể cập nhật !", ex);
            }
        }

        /// <summary>
        /// Reverses the stock effect of a document and soft-deletes it. With pStatus false (the
        /// only value Update passes) the lines are read back from the database and their quantities
        /// come off tamxuat in the store or, for tutruc, xuat falls and toncuoi rises in the madv
        /// pMaKhoTuTruc. With pStatus true the same reversal runs after the soft delete, using the
        /// caller's pDtChiTiet instead.
        /// </summary>
        private void Delete(bool pStatus, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DataTable pDtChiTiet,
            int pNoiTru, int pToaTuTruc, string pMaKhoTuTruc, string pKhoCP, string pKhoCPCha, NpgsqlTransaction pTrans)
        {
            DataTable dtChiTiet;
            string strSql = "";
            try
            {
                if (!pStatus)
                {
                    // The database lines are used, not the edited table, so the reversal undoes
                    // exactly what was saved before.
                    dtChiTiet = GetChungTuDetail(pSoHD, pNgayLap, pNoiTru);
                    if (pToaTuTruc == 0)
                    {
                        foreach (DataRow dr in dtChiTiet.Rows)
                        {
                            strSql = "update " + oTableName.tbl_c_pstonkho
									+ " set tamxuat   = coalesce(tamxuat,0)    - " + dr["soluong"]?.ToString()
                                    + " where khocp   = '" + SqlText(pKhoCP) + "'"
                                    + "   and thangkt = '" + thangkt + "'"
                                    + "   and namkt   = '" + namkt + "'"
                                    + "   and mahh    = '" + dr["mahh"]?.ToString() + "'"
                                    + "   and giavat  = " + dr["giavat"]?.ToString()
                                    + "   and giaxuat =  " + dr["giaban"]?.ToString()
                                    + "   and coalesce(handung,'')='" + dr["handung"]?.ToString() + "'"
                                    + "   and coalesce(madv,'') = ''";
                            PgUpdate(strSql, pTrans);
                        }
                    }
                    else
                    {
                        foreach (DataRow dr in dtChiTiet.Rows)
                        {
                            strSql = "update " + oTableName.tbl_c_pstonkho
									+ " set xuat    = xuat    - " + dr["soluong"]?.ToString() + ","
                                    + "     toncuoi = toncuoi + " + dr["soluong"]?.ToString()
                                    + " where madv   = '" + SqlText(pMaKhoTuTruc) + "'"
                                    + "   and thangkt = '" + thangkt + "'"
                                    + "   and namkt   = '" + namkt + "'"
                                    + "   and mahh    = '" + dr["mahh"]?.ToString() + "'"
                                    + "   and giavat  = " + dr["giavat"]?.ToString()
                                    + "   and giaxuat =  " + dr["giaban"]?.ToString()
                                    + "   and coalesce(handung,'')='" + dr["handung"]?.ToString() + "'";
                            PgUpdate(strSql, pTrans);
                        }
                    }
                }


				// Marks the lines deleted and stamps ngayxoa, matching sohd, the calendar day of
				// ngaylap (day, month and year parts compared separately, so time of day is
				// ignored), strLoaixn and xoa = 0. Rows already deleted are left untouched.
				strSql = "update " + clsTableName.T_pshdxn
						 + " set  xoa = 1, ngayxoa  = CURRENT_TIMESTAMP "
						 + " where sohd = '" + SqlText(pSoHD) + "'"
						 + "       and   date_part('day',ngaylap)   = " + pNgayLap.Day
						 + "       and   date_part('month',ngaylap) = " + pNgayLap.Month
						 + "       and   date_part('year',ngaylap)  = " + pNgayLap.Year
						 + "       and   loaixn = '" + strLoaixn + "'"
						 + "       and   xoa = 0 ";
                PgUpdate(strSql, pTrans);

                // Same soft delete for the header, with sohd compared upper-cased on both sides.
                strSql = "update " + clsTableName.T_chungtu
						 + " set  xoa = 1, ngayxoa = CURRENT_TIMESTAMP "
						 + " where upper(sohd) = '" + SqlText(pSoHD.ToUpper()) + "'"
                         + "       and   date_part('day',ngaylap)   = " + pNgayLap.Day
                         + "       and   date_part('month',ngaylap) = " + pNgayLap.Month
                         + "       and   date_part('year',ngaylap)  = " + pNgayLap.Year
                         + "       and   loaixn = '" + strLoaixn + "'"
                         + "       and   xoa = 0 ";
                PgUpdate(strSql, pTrans);


                if (pStatus)
                {
                    if (pToaTuTruc == 0)
                    {
                        foreach (DataRow dr in pDtChiTiet.Rows)
                        {
                            strSql = "update " + clsTableName.T_pstonkho
									+ " set tamxuat    = coalesce(tamxuat) - " + dr["soluong"]?.ToString()
                                    + " where khocp    = '" + SqlText(pKhoCP) + "'"
                                    + "   and thangkt = '" + thangkt + "'"
                                    + "   and namkt   = '" + namkt + "'"
                                    + "   and mahh    = '" + dr["mahh"]?.ToString() + "'"
                                    + "   and giavat  = " + dr["giavat"]?.ToString()
                                    + "   and giaxuat =  " + dr["giaban"]?.ToString()
                                    + "   and coalesce(handung,'')='" + dr["handung"]?.ToString() + "'"
                                    + "   and coalesce(madv,'')= ''"
                                    + "   and xoa = 0";
                            PgUpdate(strSql, pTrans);
                        }
                    }
                    else
                    {
                        foreach (DataRow dr in pDtChiTiet.Rows)
                        {
                            strSql = "update " + clsTableName.T_pstonkho
									+ " set xuat    = xuat    - " + dr["soluong"]?.ToString() + ","
                                    + "     toncuoi = toncuoi + " + dr["soluong"]?.ToString()
                                    + " where madv    = '" + SqlText(pMaKhoTuTruc) + "'"
                                    + "   and thangkt = '" + thangkt + "'"
                                    + "   and namkt   = '" + namkt + "'"
                                    + "   and mahh    = '" + dr["mahh"]?.ToString() + "'"
                                    + "   and giavat  = " + dr["giavat"]?.ToString()
                                    + "   and giaxuat =  " + dr["giaban"]?.ToString()
                                    + "   and coalesce(handung,'')='" + dr["handung"]?.ToString() + "'"
                                    + "   and xoa = 0 ";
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
        /// Reads the live lines (xoa exactly 0, so a null xoa is excluded) of one sohd on the
        /// calendar day of pNgayLap, with matching noitru and strLoaixn. An empty sohd returns
        /// every such line of that day. trangthai and change are returned as '0', as in
        /// getChungTuDetail.
        /// </summary>
        public DataTable GetChungTuDetail(string pSoHD, DateTime pNgayLap, int pNoiTru)
        {
            string strSql = "";
            #region select1
            if (pSoHD != "")
            {
                strSql = "select a.stt, a.kyhieu, a.sohd, a.mahh, a.giavat, a.giaban, a.handung, a.visa, a.solo, "
                        + "            a.cachuong,  a.soluong, a.sang, a.trua, a.chieu, a.toi, a.thanhtien, "
                        + "            b.tenhh, b.dvt, a.cachuong, a.iddienbien, "
                        + "            cast(0 as varchar) as trangthai, cast(0 as varchar) as change "
                        + "    from " + oTableName.tbl_c_pshdxn + " a "
                        + "    left outer join " + oTableName.tbl_dmthuoc + " b on a.mahh = b.mahh "
                        + "    where a.sohd ='" + SqlText(pSoHD) + "'"
                        + "      and   date_part('day',ngaylap)   = " + pNgayLap.Day
                        + "      and   date_part('month',ngaylap) = " + pNgayLap.Month
                        + "      and   date_part('year',ngaylap)  = " + pNgayLap.Year
                        + "      and a.xoa = 0 "
                        + "      and a.noitru = " + pNoiTru.ToString()
                        + "      and a.loaixn = '" + strLoaixn + "'";
            }
            else
            {
                strSql = "select a.stt, a.kyhieu, a.sohd, a.mahh,b.tenhh, b.dvt, a.giavat, a.giaban, a.handung, "
                        + "            a.visa, a.solo, a.soluong, a.sang, a.trua, a.chieu, a.toi, "
                        + "            a.thanhtien, a.cachuong, a.iddienbien, "
                        + "            cast(0 as varchar) as trangthai,cast(0 as varchar) as change "
                        + " from " + oTableName.tbl_c_pshdxn + " a "
                        + " left outer join " + oTableName.tbl_dmthuoc + " b on a.mahh = b.mahh "
                        + "    where a.xoa  = 0 "
                        + "      and a.noitru  = " + pNoiTru.ToString()
                        + "      and date_part('day',ngaylap)   = " + pNgayLap.Day
                        + "      and date_part('month',ngaylap) = " + pNgayLap.Month
                        + "      and date_part('year',ngaylap)  = " + pNgayLap.Year
                        + "      and a.loaixn = '" + strLoaixn + "'";
            }
            #endregion
            return GetTable("", strSql);
        }

        // phương thức kiểm tra ghi số chứng từ
        public Boolean SelectCapsoCT(NpgsqlTransaction pTrans)
        {
            string strSql = "select * from " + clsTableName.T_capsoct + " a "
                    + "  where a.thangkt = '" + thangkt + "'"
                    + "   and a.namkt     = '" + namkt + "'"
                    + "   and a.tenmay    = '" + tenmay + "'"
                    + "   and a.loaixn    = '" + strLoaixn + "'";
            Hashtable htb = GetOneRow(strSql, pTrans);
            if (htb != null && htb.Count > 0) return true;
            return false;
        }

        // xóa dữ liệu ở bản tạm
        public void DeleteTemp(string pSoHD, NpgsqlTransaction pTrans)
        {
            // Removes this workstation's temp rows for one sohd. The khocp filter uses strMaKhoCP
            // from the constructor, not a per-call store, and loaixn is compared with strLoaixn,
            // not with the loaixn AddTemp stores. A row is therefore removed only when its khocp
            // equals strMaKhoCP and the constructor's ploaixn equals strLoaixn ignoring case.
            string strSql = "delete from " + clsTableName.T_bangtemp
					+ " where sohd = :sohd"
					+ "   and  upper(loaixn) = '" + strLoaixn.ToUpper() + "'"
                        + "   and  tenmay   = '" + tenmay + "'"
                        + "   and  tenmaywin   = '" + tenmaywin + "'"
                        + "   and  madv   = '" + strMaKhoa + "'"
                        + "   and  khocp   = '" + strMaKhoCP + "'";
            NpgsqlCommand cmd = new NpgsqlCommand(strSql, bsConn);
            cmd.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = pSoHD ?? "";
            cmd.Transaction = pTrans;
            cmd.ExecuteNonQuery();
        }

        public DataTable GetTableTonKho(string pKhoCP, string pMaHang)
        {
					// Sums reserved and available stock per lot for the store and period, leaving
					// out deleted rows, rows with uutien '2' and rows with a madv. pMaHang goes
					// into the IN clause as raw text, so the caller must pass a parenthesised,
					// quoted list. Available stock is recomputed as tondau + nhap - xuat: two rows
					// of one lot with 10 + 5 - 3 and 2 + 0 - 1 give toncuoi 13.
					string strSql = " select mahh, giavat, giaxuat, handung, sum(coalesce(tamxuat, 0)) as tamxuat, sum(tondau+nhap-xuat) as toncuoi"
						+ " from " + clsTableName.T_pstonkho
						+ " where khocp ='" + SqlText(pKhoCP) + "'"
						+ "       and thangkt = '" + thangkt + "'"
						+ "       and namkt = '" + namkt + "'"
						+ "       and xoa = 0"
						+ "       and uutien != '2'"
						+ "       and coalesce(madv,'') = ''"
						+ "       and mahh in " + pMaHang
						+ " group by mahh, giavat, giaxuat, handung"
						+ " order by mahh";
					return GetTable(strSql);
        }
	
		// Chính toa
		public void UpdateChinhToa(string pMaBN, string pMaBA, string pSoHD, int pGiaTri)
		{
			// Own transaction, so the header and line updates commit together. On failure both are
			// rolled back and the exception rethrown.
			NpgsqlTransaction pTrans = bsConn.BeginTransaction();
			try
			{
                UpdateChinhToa(pMaBN, pMaBA, pSoHD, pGiaTri, pTrans);
				pTrans.Commit();
			}
			catch (Exception ex)
			{
				pTrans.Rollback();
                throw ex;
			}
		}

        /// <summary>
        /// Writes the same ttchinhtoa value to the live header and its live lines for one patient,
        /// makh and sohd. pGiaTri is an int, so it goes into the SQL as a plain number.
        /// </summary>
        private void UpdateChinhToa(string pMaBN, string pMaBA, string pSoHD, int pGiaTri, NpgsqlTransaction pTrans)
        {
            try
            {
                string strSql = " UPDATE current.chungtu SET "
                              + "   ttchinhtoa = " + pGiaTri.ToString()     
                              + " WHERE mabn = '" + SqlText(pMaBN) + "'"
                              + "  AND makh = '" + SqlText(pMaBA) + "'"
                              + "  AND sohd = '" + SqlText(pSoHD) + "'"
                              + "  AND coalesce(xoa,0) = 0 ";
                PgUpdate(strSql, pTrans);

                strSql = " UPDATE current.pshdxn SET "
                              + "   ttchinhtoa = " + pGiaTri.ToString()
                              + " WHERE mabn = '" + SqlText(pMaBN) + "'"
                              + "  AND makh = '" + SqlText(pMaBA) + "'"
                              + "  AND sohd = '" + SqlText(pSoHD) + "'"
                              + "  AND coalesce(xoa,0) = 0 ";
                PgUpdate(strSql, pTrans);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
		#endregion

		#region Khai báo biến cục bộ
		/// <summary>
		/// thangkt and namkt are stored as text and always compared as quoted strings, so their
		/// format must match the stored column values exactly.
		/// </summary>
		private string thangkt = "";
        private string namkt = "";
        private string tenmaywin = "";
        private string tenmay = "";
        /// <summary>
        /// Used only for the temp-table rows. Document, line and counter rows use strLoaixn.
        /// </summary>
        private string loaixn = "";
        /// <summary>
        /// Fixed loaixn written to every header and line row and used as the filter when they are
        /// read, deleted or counted.
        /// </summary>
        private string strLoaixn = "xbb";
        /// <summary>
        /// Sent as the fifth argument to generatesohd and stored as maloai in the counter row.
        /// </summary>
        private string strLoaixnSTT = "8";
        /// <summary>
        /// Number of decimals unit prices are rounded to before line totals are computed.
        /// </summary>
        private int isole = 2;
        private string strMaKhoa = "";
        private string strMaKhoCP = "";
        private string strMaKhoCPCha = "";
        private string strMadvCP = "";
		private string strtaikhoan = "";

		/// <summary>
		/// Instance used for tbl_ table names. Other statements use the static T_ names of
		/// clsTableName.
		/// </summary>
		private clsTableName oTableName = new clsTableName();
        /// <summary>
        /// Header column names. Position i pairs with aFieldType[i] and with aValue[i] built in the
        /// private Insert.
        /// </summary>
        private string[] aField = {
                                        "iddienbien", "sohd", "ngayhd", "ngaylap", "loaixn",
                                        "mabn", "makh", "madt", "mathe", "manv", "madv",
                                        "noitru", "khochan", "khole", "thanhtien", "ngayuong", "maicd",
                                        "kqcdoan", "maicdp", "kqcdoanp", "loaitoa", "taikhoan", "tutruc",
                                        "toatutruc", "tenmay", "thangkt", "namkt", "ghichu",
										"soctnb", "ngayth", "kyhieu", "giolap", "travedieutri", "tienvat", "toaxv",
										"toacon", "macon", "thanhtienbhyt", "thanhtoan",
                                        "tenkhbl", "chedoan", "sinhhoat", "boan",
                                        "benhnang", "tresot", "thobt",
                                        "phancm", "trekhat", "maphong", "macls",
                                        "idchidinh", "taikham"
									};
       
		/// <summary>
		/// Twenty-six line column names, paired by position with the 26 types in aFieldTypeCT.
		/// </summary>
		private string[] aFieldCT = {
										"sohd", "ngayhd", "loaixn", "madt", "mathe",
										"mabn", "makh", "khochan", "khole", "noitru", "madv",
										 "mahh", "giavat", "giaban", "solo", "handung",
										"visa", "soluong", "thanhtien", "cachuong", "tutruc", "toatutruc",
										"taikhoan", "tenmay", "thangkt", "namkt"
									};
		/// <summary>
		/// Fifty line column names used by the private Insert. Position i pairs with
		/// aFieldTypeCTNoiTru[i] and with aValueData[i], so all three must change together.
		/// </summary>
		private string[] aFieldCTNoiTru = {
										"loaitoa", "iddienbien", "sohd", "ngayhd", "ngaylap", "loaixn", "madt", "mathe",
										"mabn", "makh", "khochan", "khole", "noitru", "madv",
										 "mahh", "giavat", "giaban", "solo", "handung",
										"visa", "soluong", "sang", "trua", "chieu", "toi",  "thanhtien", "cachuong", "tutruc", "toatutruc",
										"taikhoan", "tenmay", "thangkt", "namkt", "ngayth", "theodon", "kyhieu", "giolap", "travedieutri",
										"tienvat", "toaxv", "toacon", "macon", "giabhyt", "thanhtienbhyt", "giakc", "stt", "bhyt", "thuock",
										"maphong", "thanhtoan"
									};
		/// <summary>
		/// Counter-row columns in the order of the six-value array built in the private Insert. stt
		/// is typed Numeric in aFieldTypeHD.
		/// </summary>
		private string[] aFieldHD = { "thangkt", "namkt", "loaixn", "tenmay", "stt", "maloai" };

        /// <summary>
        /// Npgsql types for aField, one per column in the same order. For example noitru, thanhtien
        /// and ngayuong are Numeric, and ngayth and giolap are Timestamp.
        /// </summary>
        NpgsqlTypes.NpgsqlDbType[] aFieldType ={
                        NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date,
                        NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Varchar,
                        NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                        NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                        NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                        NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar,
                        NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                        NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                        NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                        NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                        NpgsqlTypes.NpgsqlDbType.Timestamp, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Timestamp,
                        NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,
                        NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric,
                        NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
						NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,
						NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,
						NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                        NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric};
		/// <summary>
		/// Types for aFieldCT by position. giavat, giaban and soluong are Double here.
		/// </summary>
		NpgsqlTypes.NpgsqlDbType[] aFieldTypeCT = {
                        NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Varchar,
                        NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                        NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                        NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                        NpgsqlTypes.NpgsqlDbType.Double, NpgsqlTypes.NpgsqlDbType.Double, NpgsqlTypes.NpgsqlDbType.Varchar,
                        NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Double,
                        NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                        NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                        NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar
									};
		/// <summary>
		/// Types for aFieldCTNoiTru by position. ngayhd and ngaylap are Date, ngayth and giolap are
		/// Timestamp, and quantities, prices and flags are Numeric.
		/// </summary>
		NpgsqlTypes.NpgsqlDbType[] aFieldTypeCTNoiTru = {
										NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,
										NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Varchar,
										NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,	NpgsqlTypes.NpgsqlDbType.Varchar,
										NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
										NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
										NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar,
										NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric,
										NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,
										NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar,
										NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar,
										NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,	NpgsqlTypes.NpgsqlDbType.Varchar,
										NpgsqlTypes.NpgsqlDbType.Timestamp, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar,
										NpgsqlTypes.NpgsqlDbType.Timestamp, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,
                                        NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar,
                                        NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,
                                        NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,
                                        NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar
									};
		/// <summary>
		/// Types for aFieldHD by position. Only stt is numeric.
		/// </summary>
		NpgsqlTypes.NpgsqlDbType[] aFieldTypeHD = {
										NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
										NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar
									};

		#endregion
	}
}
