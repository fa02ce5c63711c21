/*
 * Records an inpatient discharge and serves the lookup data used when a patient is discharged or
 * transferred. UpdateXuatVien first calls setTuyen, which sets the pTuyen and pTuyenXML instance
 * fields. It then opens a transaction on the shared bsConn and updates, in order, the inpatient
 * row, the registration row, the activity log, the linked child rows and, when a setting allows,
 * pending CLS order result times. The UpdateKQCDOANXML overloads write diagnosis values taken from
 * a Hashtable. GetThongTinRaVien and getBenhVien return a single row through GetOneRow, and the
 * other methods return fixed lists through GetTable.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data;
using Npgsql;
using NpgsqlTypes;
using LibraryApp;
using System.Windows.Forms;

namespace DataAccess.Adapter
{
    public partial class KhamBenhAdapter : PgFunctions
    {
        #region ham cap nhat ket qua can lam sang
        /// <summary>
        /// Discharges one admission in a single transaction; the setting check, the setTuyen call,
        /// the table choice and BeginTransaction all run before the try block. An exception inside
        /// the try rolls back every step and shows an error box; it is not rethrown, so the caller
        /// cannot tell success from failure. The date-only parameters pNgayXV and pNgayLapPhieu are
        /// used only in the log text, while pNgay is the timestamp actually stored.
        /// </summary>
        public void UpdateXuatVien(String pMaBN, String pMaBA, String pMaKB,
                                   String pHoTen, DateTime pNgay, String pSoLuu,
                                   String pMaNV, String pMaKQ, String pMaICDC,
                                   String pKQCDoanC, String pMaICDP, String pKQCDoanP,
                                   String pMaTT, Int32 pTaiBien, Int32 pBienChung,
                                   Int32 pGiaiPhau, String pMaTB, String pMaGP,
                                   String pMaPPDT, String pGhiChu, String pLoiDan,
                                   String pMaXT, String pNgayXV, String pNgayLapPhieu,
                                   Int32 pSoSanh, String pMaDV, String pTomTat_KQ)
        {
            // Must run first: it writes the pTuyen and pTuyenXML fields that are bound as :tuyen
            // and :tuyenxml further down. If the hospital setting is not 3, it leaves those fields
            // unchanged, so they keep their earlier values.
            setTuyen(pMaBN, pMaBA, pMaKB);
            String sqlUpdate = "";
            String sqlUpdateDK = "";
            String tables;
            int pRaVien = 0;
            // The inpatient table depends on CheckKetChuyen for the month in strThang: false
            // selects the tbl_c_ table, true selects the tbl_s_ table. The registration update
            // further down always uses tbl_c_psdangky, whatever this check returns.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                tables = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                tables = oTableName.tbl_s_bnnoitru;
            }
            // The transaction is stored in the shared trans field, which the log call and the CLS
            // command below also use.
            trans = bsConn.BeginTransaction();
            int CapBV = Int32.Parse(ClsThamSo.GetThamSo("cap"));
            String pCapChuyenMon = getCapChuyenMon(pMaICDC);
            String pBenhVienTuyenBV = ClsThamSo.GetThamSo("tuyenbv");
            String pLogPNoiDung = "";
            String pLogDData = "";
            // pSoSanh only picks the log heading: -1, 0 and 1 each have their own text, and any
            // other value reuses the text for 0. Every branch builds the same detail suffix, so
            // pSoSanh = 1 with pNgayXV "X" gives the heading "Xuất viện trước ngày" and the suffix
            // ", ngày xuất viện: X, ngày lập phiếu: …".
            switch (pSoSanh)
            {
                case -1:
                    pLogPNoiDung = "Lùi ngày xuất viện";
                    pLogDData = ", ngày xuất viện: " + pNgayXV + ", ngày lập phiếu: " + pNgayLapPhieu;
                    break;
                case 0:
                    pLogPNoiDung = "Kết thúc điều trị";
                    pLogDData = ", ngày xuất viện: " + pNgayXV + ", ngày lập phiếu: " + pNgayLapPhieu;
                    break;
                case 1:
                    pLogPNoiDung = "Xuất viện trước ngày";
                    pLogDData = ", ngày xuất viện: " + pNgayXV + ", ngày lập phiếu: " + pNgayLapPhieu;
                    break;
                default:
                    pLogPNoiDung = "Kết thúc điều trị";
                    pLogDData = ", ngày xuất viện: " + pNgayXV + ", ngày lập phiếu: " + pNgayLapPhieu;
                    break;
            }
            try
            {
                // Maps the outcome code pMaXT to the integer written to ravien in both tables:
                // "05", "09", "10" give 1, "08" gives 2, "06" gives 3, "03" and "11" give 4. Any
                // other code, including null, leaves 0. For example, pMaXT "11" stores ravien = 4.
                switch (pMaXT)
                {
                    case "05":
                    case "09":
                    case "10":
                        pRaVien = 1;
                        break;
                    case "08":
                        pRaVien = 2; break;
                    case "06":
                        pRaVien = 3; break;
                    case "03":
                    case "11":
                        pRaVien = 4; break;
                    default:
                        break;
                }

                sqlUpdate = sqlUpdate ?? "";
                // Only the table name is joined into the SQL, because identifiers cannot be bound;
                // every value goes in as a named parameter. lt_covid is reset to 0 on every
                // discharge. thangrv and namrv come from the lThang02 and strNam fields, not from
                // pNgay.
                sqlUpdate += "update " + tables + " set ";
                sqlUpdate += " ngayrv = :ngayrv, ";
                sqlUpdate += " lt_covid = 0, ";
                sqlUpdate += " soluu = :soluu,";
                sqlUpdate += " manv = :manv,";
                sqlUpdate += " makq = :makq,";
                sqlUpdate += " maicd   = :maicd,  ";
                sqlUpdate += " kqcdoan = :kqcdoan, ";
                sqlUpdate += " maicdp  = :maicdp, ";
                sqlUpdate += " kqcdoanp = :kqcdoanp,";
                sqlUpdate += " mattdt  = :mattdt,";
                sqlUpdate += " taibien = :taibien, ";
                sqlUpdate += " matb = :matb, ";
                sqlUpdate += " bienchung = :bienchung, ";
                sqlUpdate += " giaiphau = :giaiphau, ";
                sqlUpdate += " magp = :magp, ";
                sqlUpdate += " mappdt = :mappdt, ";
                sqlUpdate += " ghichu = :ghichu, ";
                sqlUpdate += " loidan = :loidan, ";
                sqlUpdate += " maxt = :maxt, ";
                sqlUpdate += " ravien = :ravien, ";
                sqlUpdate += " tomtat_kq = :tomtat_kq, ";
                sqlUpdate += " thangrv = :thangrv, ";
                sqlUpdate += " namrv = :namrv, ";
                sqlUpdate += " tuyen = :tuyen, ";
                sqlUpdate += " tuyenxml = :tuyenxml ";
                sqlUpdate += " where maba = :maba and mabn = :mabn";

                // Each :name placeholder in the statement must have a matching parameter added
                // below. A placeholder without one makes the execute throw, which sends control to
                // the rollback.
                NpgsqlCommand pComand = new NpgsqlCommand(sqlUpdate, bsConn);

                pComand.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                pComand.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                pComand.Parameters.Add(":ngayrv", NpgsqlDbType.Timestamp).Value = pNgay;
                pComand.Parameters.Add(":soluu", NpgsqlDbType.Varchar).Value = pSoLuu;
                pComand.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                pComand.Parameters.Add(":makq", NpgsqlDbType.Varchar).Value = pMaKQ;
                pComand.Parameters.Add(":maicd", NpgsqlDbType.Varchar).Value = pMaICDC;
                pComand.Parameters.Add(":kqcdoan", NpgsqlDbType.Varchar).Value = pKQCDoanC;
                pComand.Parameters.Add(":maicdp", NpgsqlDbType.Varchar).Value = pMaICDP;
                pComand.Parameters.Add(":kqcdoanp", NpgsqlDbType.Varchar).Value = pKQCDoanP;
                pComand.Parameters.Add(":mattdt", NpgsqlDbType.Varchar).Value = pMaTT;
                pComand.Parameters.Add(":taibien", NpgsqlDbType.Integer).Value = pTaiBien;
                pComand.Parameters.Add(":matb", NpgsqlDbType.Varchar).Value = pMaTB;
                pComand.Parameters.Add(":bienchung", NpgsqlDbType.Integer).Value = pBienChung;
                pComand.Parameters.Add(":giaiphau", NpgsqlDbType.Integer).Value = pGiaiPhau;
                pComand.Parameters.Add(":magp", NpgsqlDbType.Varchar).Value = pMaGP;
                pComand.Parameters.Add(":mappdt", NpgsqlDbType.Varchar).Value = pMaPPDT;
                pComand.Parameters.Add(":ghichu", NpgsqlDbType.Varchar).Value = pGhiChu;
                pComand.Parameters.Add(":loidan", NpgsqlDbType.Varchar).Value = pLoiDan;
                pComand.Parameters.Add(":maxt", NpgsqlDbType.Varchar).Value = pMaXT;
                pComand.Parameters.Add(":ravien", NpgsqlDbType.Integer).Value = pRaVien;
                pComand.Parameters.Add(":tomtat_kq", NpgsqlDbType.Varchar).Value = pTomTat_KQ;
                pComand.Parameters.Add(":thangrv", NpgsqlDbType.Varchar).Value = lThang02;
                pComand.Parameters.Add(":namrv", NpgsqlDbType.Varchar).Value = strNam;
                pComand.Parameters.Add(":tuyen", NpgsqlDbType.Integer).Value = pTuyen;
                pComand.Parameters.Add(":tuyenxml", NpgsqlDbType.Integer).Value = pTuyenXML;

                // The affected-row count is ignored. If no row matches maba and mabn, nothing
                // changes and the method carries on without an error.
                pComand.ExecuteNonQuery();
                //Cap nhat ke khai
                sqlUpdateDK = "update " + oTableName.tbl_c_psdangky + " set ";
                // Copies the same discharge timestamp and ravien code onto the registration row
                // for this admission, so the two tables agree on both values.
                sqlUpdateDK += " ngayrv = :ngayrv, ";
                sqlUpdateDK += " ravien = :ravien ";
                sqlUpdateDK += " where maba = :maba and mabn = :mabn";

                NpgsqlCommand pComandTT = new NpgsqlCommand(sqlUpdateDK, bsConn);

                pComandTT.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                pComandTT.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                pComandTT.Parameters.Add(":ngayrv", NpgsqlDbType.Timestamp).Value = pNgay;
                pComandTT.Parameters.Add(":ravien", NpgsqlDbType.Integer).Value = pRaVien;
                pComandTT.ExecuteNonQuery();

                #region LogNhatKy                

                // The log entry is passed trans, so it commits or rolls back together with the
                // updates. The entry text is pMaBA, ". ", the patient name and the date suffix
                // built by the switch above.
                ClsOtherMethods.GhiNhatKy(strTaiKhoan, strTenMay, pLogPNoiDung, "", "10", pMaBA + ". " + pHoTen + pLogDData, trans);
                #endregion

                #region cap nhat ket qua chan doan de tinh thuoc theo doi tuong ma them tam

                // Copies the new primary and secondary diagnosis to child rows that point back to
                // this admission through mabame and mabnme. Only rows whose loaitt is 1 are
                // updated, because the COALESCE makes a null loaitt count as 0.
                String sqlUpdateCDTL = @" update " + oTableName.tbl_c_ttcon + @" set
                                           maicd = :maicd,
                                           kqcdoan = :kqcdoan, 
                                           maicdp = :maicdp,
                                           kqcdoanp = :kqcdoanp
                                       where mabame = :maba and mabnme = :mabn 
                                             and COALESCE(loaitt,0) = 1 ";

                NpgsqlCommand pComandCDTL = new NpgsqlCommand(sqlUpdateCDTL, bsConn);

                pComandCDTL.Parameters.Add(":maicd", NpgsqlDbType.Varchar).Value = pMaICDC;
                pComandCDTL.Parameters.Add(":kqcdoan", NpgsqlDbType.Varchar).Value = pKQCDoanC;
                pComandCDTL.Parameters.Add(":maicdp", NpgsqlDbType.Varchar).Value = pMaICDP;
                pComandCDTL.Parameters.Add(":kqcdoanp", NpgsqlDbType.Varchar).Value = pKQCDoanP;
                pComandCDTL.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                pComandCDTL.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                pComandCDTL.ExecuteNonQuery();

                #endregion
                #region cap nhat ngaykq can lam sang
                // Prefixing "0" turns a missing or empty setting into "0", so it reads as 0; a
                // setting of "2" becomes "02", which is 2. A value that is not a number, or that
                // is too large for Int16, throws inside the try and rolls the whole discharge
                // back.
                int pNgayKQ = Convert.ToInt16("0" + ClsThamSo.GetThamSo("nt.capnhat_ngaykq"));
                // The CLS result-time step runs only when the setting is exactly 2; any other
                // value skips it.
                if (pNgayKQ.Equals(2))
                {
                    String sqlUpdate_cdcls = "";
                    sqlUpdate_cdcls += " UPDATE current.chidinhcls SET ngaykq = tam.ngay_update ";
                    sqlUpdate_cdcls += " FROM ( ";
                    sqlUpdate_cdcls += "           SELECT ls.mabn, ls.maba, ls.makb, ls.idchidinh, ";
                    sqlUpdate_cdcls += "            ls.ngaykq, ls.macls, dm.tencls, dm.dvt, ls.ngaykcb, ";
                    sqlUpdate_cdcls += "            ls.ma_giuong, dv.ma_khoa_cv2348, ";
                    sqlUpdate_cdcls += "            ls.madv, ";
                    // Gives each pending order a result time. An order made on a day before
                    // pNgay's date gets 23:59:59 of its own day, and an order made on pNgay's date
                    // or later gets pNgay itself. The comparison casts both sides to date, so the
                    // time of day does not change which branch is taken.
                    sqlUpdate_cdcls += "            CASE WHEN ls.ngaykcb::date < :ngay_chuyenkhoa::date THEN date(ls.ngaykcb) + time '23:59:59' ELSE :ngay_chuyenkhoa END as ngay_update ";
                    sqlUpdate_cdcls += "             FROM current.chidinhcls ls ";
                    sqlUpdate_cdcls += "                 LEFT JOIN current.dmcls dm ON ls.macls = dm.macls ";
                    sqlUpdate_cdcls += "                 LEFT JOIN current.dmdonvi dv  ON ls.madv = dv.madv ";
                    sqlUpdate_cdcls += "             WHERE ls.mabn = :mabn ";
                    sqlUpdate_cdcls += "                     AND ls.maba = :maba ";
                    sqlUpdate_cdcls += "                     AND ls.makb = :makb ";
                    sqlUpdate_cdcls += "                     AND COALESCE(ls.xoa, 0) = 0 ";
                    sqlUpdate_cdcls += "                     AND ls.madv = :madv ";
                    sqlUpdate_cdcls += "                     AND ls.ngaykq is null ";
                    // Only rows for this patient, admission, visit and department pMaDV are
                    // included. They must not be deleted, must have no result time yet, and must
                    // be catalogue items whose kho, uppercased with null treated as '', is GB, GB1
                    // or GB2.
                    sqlUpdate_cdcls += "                     AND UPPER(COALESCE(dm.kho, '')) IN ('GB', 'GB1', 'GB2') ";
                    sqlUpdate_cdcls += "             ORDER BY  ls.idchidinh ";
                    sqlUpdate_cdcls += "       ) as tam ";
                    // The outer WHERE matches the subquery rows back by key columns and repeats
                    // the null-ngaykq and not-deleted checks. Rows that already have a result time
                    // are therefore never overwritten.
                    sqlUpdate_cdcls += " WHERE current.chidinhcls.mabn = tam.mabn ";
                    sqlUpdate_cdcls += "       AND current.chidinhcls.maba = tam.maba ";
                    sqlUpdate_cdcls += "       AND current.chidinhcls.makb = tam.makb ";
                    sqlUpdate_cdcls += "       AND current.chidinhcls.macls = tam.macls ";
                    sqlUpdate_cdcls += "       AND current.chidinhcls.madv = tam.madv ";
                    sqlUpdate_cdcls += "       AND current.chidinhcls.idchidinh = tam.idchidinh ";
                    sqlUpdate_cdcls += "       AND current.chidinhcls.ngaykq is null ";
                    sqlUpdate_cdcls += "       AND COALESCE(current.chidinhcls.xoa, 0)= 0 ";

                    NpgsqlCommand pCmd = new NpgsqlCommand(sqlUpdate_cdcls, bsConn);
                    // AddWithValue infers each type from the .NET value, so pNgay is sent as a
                    // timestamp and the codes as text.
                    pCmd.Parameters.AddWithValue(":mabn", pMaBN);
                    pCmd.Parameters.AddWithValue(":maba", pMaBA);
                    pCmd.Parameters.AddWithValue(":makb", pMaKB);
                    pCmd.Parameters.AddWithValue(":ngay_chuyenkhoa", pNgay);
                    pCmd.Parameters.AddWithValue(":madv", pMaDV);
                    // This command is attached to trans explicitly, so its update commits or rolls
                    // back with the rest of the discharge.
                    pCmd.Transaction = trans;
                    pCmd.ExecuteNonQuery();
                }
                #endregion
                // Commits only after every step above has succeeded, so a discharge is saved
                // completely or not at all.
                trans.Commit();
            }
            catch (Exception ex)
            {
                // Undoes every statement run so far, then reports the error through MsgBoxAdv and
                // returns without rethrowing.
                trans.Rollback();
                MsgBoxAdv.Error("Lỗi khi cập nhật dữ liệu !", ex);
            }
        }
        /// <summary>
        /// Stores three diagnosis values taken from the xml Hashtable on the inpatient row, using
        /// the same c/s table choice as the discharge update. A key that is missing or holds null
        /// is written as an empty string, not as NULL.
        /// </summary>
        public void UpdateKQCDOANXML(String pMaBN, String pMaBA, String pMaKB, Hashtable xml)
        {
            String sqlUpdate;
            String tables;
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                tables = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                tables = oTableName.tbl_s_bnnoitru;
            }
            trans = bsConn.BeginTransaction();
            String pxmlMaICDC = "";
            String pxmlKQCDoanC = "";
            String pxmlMaICDP = "";
            // A Hashtable indexer returns null for an absent key instead of throwing, so the null
            // check covers both an absent key and a null value.
            pxmlMaICDC = xml["maicdxml"] == null ? "" : xml["maicdxml"].ToString();
            pxmlKQCDoanC = xml["kqcdoanxml"] == null ? "" : xml["kqcdoanxml"].ToString();
            pxmlMaICDP = xml["maicdpxml"] == null ? "" : xml["maicdpxml"].ToString();
            try
            {
                sqlUpdate = "update " + tables + " set ";
                sqlUpdate += " maicdxml = :maicdxml, ";
                sqlUpdate += " kqcdoanxml = :kqcdoanxml, ";
                sqlUpdate += " maicdpxml = :maicdpxml ";
                sqlUpdate += " where maba = :maba and mabn = :mabn";

                NpgsqlCommand pComand = new NpgsqlCommand(sqlUpdate, bsConn);

                pComand.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                pComand.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                pComand.Parameters.Add(":maicdxml", NpgsqlDbType.Varchar).Value = pxmlMaICDC;
                pComand.Parameters.Add(":kqcdoanxml", NpgsqlDbType.Varchar).Value = pxmlKQCDoanC;
                pComand.Parameters.Add(":maicdpxml", NpgsqlDbType.Varchar).Value = pxmlMaICDP;
                // Success commits; any exception rolls back, shows an error box and is not
                // rethrown.
                pComand.ExecuteNonQuery();
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                MsgBoxAdv.Error("Lỗi khi cập nhật dữ liệu !", ex);
            }
        }
        /// <summary>
        /// Does the same as the three-value overload and also writes pDienBienCLS to dienbien in
        /// the same statement. pDienBienCLS is bound as given, so null is stored as NULL.
        /// </summary>
        public void UpdateKQCDOANXML(String pMaBN, String pMaBA, String pMaKB, Hashtable xml, String pDienBienCLS)
        {
            String sqlUpdate;
            String tables;
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                tables = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                tables = oTableName.tbl_s_bnnoitru;
            }
            trans = bsConn.BeginTransaction();
            String pxmlMaICDC = "";
            String pxmlKQCDoanC = "";
            String pxmlMaICDP = "";
            pxmlMaICDC = xml["maicdxml"] == null ? "" : xml["maicdxml"].ToString();
            pxmlKQCDoanC = xml["kqcdoanxml"] == null ? "" : xml["kqcdoanxml"].ToString();
            pxmlMaICDP = xml["maicdpxml"] == null ? "" : xml["maicdpxml"].ToString();
            try
            {
                sqlUpdate = "update " + tables + " set ";
                sqlUpdate += " maicdxml = :maicdxml, ";
                sqlUpdate += " kqcdoanxml = :kqcdoanxml, ";
                sqlUpdate += " maicdpxml = :maicdpxml, ";
                sqlUpdate += " dienbien = :dienbien ";
                sqlUpdate += " where maba = :maba and mabn = :mabn";

                NpgsqlCommand pComand = new NpgsqlCommand(sqlUpdate, bsConn);

                pComand.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                pComand.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                pComand.Parameters.Add(":maicdxml", NpgsqlDbType.Varchar).Value = pxmlMaICDC;
                pComand.Parameters.Add(":kqcdoanxml", NpgsqlDbType.Varchar).Value = pxmlKQCDoanC;
                pComand.Parameters.Add(":maicdpxml", NpgsqlDbType.Varchar).Value = pxmlMaICDP;
                pComand.Parameters.Add(":dienbien", NpgsqlDbType.Varchar).Value = pDienBienCLS;
                pComand.ExecuteNonQuery();
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                MsgBoxAdv.Error("Lỗi khi cập nhật dữ liệu !", ex);
            }
        }
        /// <summary>
        /// Sets pTuyen and pTuyenXML from the current inpatient row and its registration data. It
        /// assigns them only when the tuyenbv setting is 3, and in that case pTuyen is always 0.
        /// pTuyenXML becomes 1 only when every exemption below fails. For example: dtss is empty,
        /// tinhtrangvv is "0", mabvdk is "A" and mabvkb is "B", thetam is "0", and manoigt is
        /// empty, which gives pTuyenXML = 1. int.Parse throws if the setting is not numeric.
        /// </summary>
        private void setTuyen(String pmabn, String pMaba, String pmakb)
        {
            int pBenhVienTuyenBV = int.Parse(ClsThamSo.GetThamSo("tuyenbv"));
            Hashtable lstBN = new Hashtable();

            // The values are embedded as quoted literals with each single quote doubled, and a
            // null argument becomes ''. The row is always read from current.bnnoitru, whatever the
            // archive check in the callers returns.
            string s = " SELECT mabvdk, mabvkb, manoigt, thetam, dtss, tinhtrangvv " +
                " FROM current.bnnoitru " +
                " WHERE mabn = '" + (pmabn ?? "").Replace("'", "''") + "' AND maba ='" + (pMaba ?? "").Replace("'", "''") + "' AND makb = '" + (pmakb ?? "").Replace("'", "''") + "'";

            lstBN = this.GetOneRow(s);

            // ?.ToString() turns a DBNull value into "" but a missing key into null. The null case
            // matters below: a null pDTSS counts as not equal to "", so it takes the pTuyenXML = 0
            // branch.
            String pManoiGT = lstBN["manoigt"]?.ToString();
            String pMaBVDK = lstBN["mabvdk"]?.ToString();
            String pMaBVKB = lstBN["mabvkb"]?.ToString();
            String pTheTam = lstBN["thetam"]?.ToString();
            String pDTSS = lstBN["dtss"]?.ToString();
            String pTinhTrangVV = lstBN["tinhtrangvv"]?.ToString();

            // Counts a transfer status only when it is 2, 3, 4, 5 or 6. If no such row exists, the
            // ?? "" turns the missing result into an empty string.
            String pTrangThaiCT = this.GetTen("SELECT trangthaichuyentuyen " +
            "FROM current.psdangky WHERE trangthaichuyentuyen IN(2, 3, 4, 5, 6) AND maba = '" + (pMaba ?? "").Replace("'", "''") + "'")?.ToString() ?? "";

            String pGiayCNCT = this.GetTen("SELECT giayxacnhancutru " +
           "FROM current.psdangky WHERE maba = '" + (pMaba ?? "").Replace("'", "''") + "'")?.ToString() ?? "";

            #region Tính tuyến cho thẻ

            #region Bệnh viện tuyến thẻ

            if (pBenhVienTuyenBV == 3)
            {
                // In order, each of these makes pTuyenXML 0: a non-empty dtss, tinhtrangvv "1",
                // matching mabvdk and mabvkb, thetam "1", or a referral source together with a
                // transfer status or a residence confirmation.
                if (pDTSS != "" || pTinhTrangVV == "1")
                {
                    pTuyen = 0;
                    pTuyenXML = 0;
                }
                else
                {
                    if (pMaBVDK == pMaBVKB)
                    {
                        pTuyen = 0;
                        pTuyenXML = 0;
                    }
                    else
                    {
                        if (pTheTam == "1")
                        {
                            pTuyen = 0;
                            pTuyenXML = 0;
                        }
                        else
                        {
                            // Needs a non-empty manoigt and at least one of the following: a
                            // transfer status from the query above, or giayxacnhancutru equal to
                            // "1".
                            if (pManoiGT != "" && (pTrangThaiCT != "" || pGiayCNCT == "1"))
                            {
                                pTuyen = 0;
                                pTuyenXML = 0;
                            }
                            else
                            {
                                pTuyen = 0;
                                pTuyenXML = 1;
                            }
                        }
                    }
                }
            }

            #endregion

            #endregion
        }

        /// <summary>
        /// Returns one row for the admission with the patient, staff, registration and catalogue
        /// details joined in. The bnnoitru and psdangky tables are both chosen by the same
        /// CheckKetChuyen test. Every join is a LEFT JOIN, so a missing catalogue entry yields
        /// nulls instead of dropping the row.
        /// </summary>
        public Hashtable GetThongTinRaVien(String pMaBN, String pMaBA)
        {
            String tables;
            String tenthe;

            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                tables = oTableName.tbl_c_bnnoitru;
                tenthe = oTableName.tbl_c_psdangky;
            }
            else
            {
                tables = oTableName.tbl_s_bnnoitru;
                tenthe = oTableName.tbl_s_psdangky;
            }
            String tablesName = oTableName.tbl_dmnhanvien;
            String tablesTT = oTableName.tbl_dmttdt;
            String tablesPP = oTableName.tbl_dmppdt;
            String tablesKQ = oTableName.tbl_dmketqua;
            String tablesTB = oTableName.tbl_dmtaibien;
            String tablesGP = oTableName.tbl_dmgiaiphau;
            String tablesNghe = oTableName.tbl_dmnghe;
            String tablesDanToc = oTableName.tbl_dmdantoc;
            String tablesTonGiao = oTableName.tbl_dmtongiao;
            String tablesDT = oTableName.tbl_dmdoituong;
            String tablesBN = oTableName.tbl_dmbenhnhan;
            String tablesTri = oTableName.tbl_dmxutri;
            // dvttuoi 1, 2 and 3 map to year, month and day labels, and any other value gives
            // null. gioitinh 1 gives 'Nam' and anything else, null included, gives 'Nữ'. diachi
            // prefers noict unless it is empty, and ngaykcb falls back to ngayvv when it is null.
            String sql = "select nt.*, nv.holot ||' '|| nv.ten as tenbs, nv1.holot ||' '|| nv1.ten as tenbsvv, " +
                         " bn.holot, bn.ten, bn.dienthoai, dk.ngaydk, " +
                         " bn.ngaysinh, dk.tuoi, CASE WHEN dk.dvttuoi = 1 THEN 'Năm' " +
                         " WHEN dk.dvttuoi = 2 THEN 'Tháng'" +
                         " WHEN dk.dvttuoi = 3 THEN 'Ngày' " +
                         " END as dvttuoi , " +
                         " bn.ngoaikieu, ng.tennghe, dtoc.tendt, tg.tentg, " +
                         " bn.cmnd, bn.ngaycap, bn.iddinhdanh, bn.noict, CASE WHEN bn.noict !='' THEN bn.noict ELSE bn.diachi END AS diachi, dt.tendt as doituong, nt.madt, nt.mathe, nt.mabvdk, nt.mabvkb, nt.themoi, nt.macc, nt.manoicap, bn.giayks, " +
                         "       nt.ngaybd as hsdbd, nt.ngaykt as hsdkt, dk.loaiqh, dk.hotenqh, dk.diachiqh, dk.dienthoaiqh, " +
                         "       CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END as gioitinh, " +
                         "       CASE WHEN  nt.ngaykcb is null THEN nt.ngayvv ELSE nt.ngaykcb END as ngaykcb, " +
                         "       kq.tenkq, kq.cong as cong_kq, tt.diengiai as tinhtrangdt, pp.diengiai as ppdt, tb.tentb, gp.tengp," +
                         "nt.maxt, xt.tenxt, xt.cong as cong_xt, bn.noict, bn.maqg, qg.tenqg, dk.tungaytd, dk.denngaytd, bn.bhxh, COALESCE(dt.bhyt,0) as dt_bhyt " +
                " from " + tables + " nt " +
                " left join " + tablesBN + " bn on nt.mabn = bn.mabn " +
                " left join " + tablesName + " nv on nt.manv = nv.manv " +
                " left join " + tablesName + " nv1 on nt.manvvv = nv1.manv " +
                " left join " + tenthe + " dk on nt.mabn = dk.mabn and nt.makb = dk.makb " +
                " left join " + tablesDT + " dt on nt.madt = dt.madt " +
                " left join " + tablesNghe + " ng on bn.manghe = ng.manghe " +
                " left join " + tablesDanToc + " dtoc on bn.madt = dtoc.madt " +
                " left join " + tablesTonGiao + " tg on bn.matg = tg.matg " +
                " left join " + tablesTT + " tt on nt.mattdt = tt.mattdt " +
                " left join " + tablesPP + " pp on nt.mappdt = pp.mappdt " +
                " left join " + tablesKQ + " kq on nt.makq = kq.makq " +
                " left join " + tablesTB + " tb on nt.matb = tb.matb " +
                " left join " + tablesGP + " gp on nt.magp = gp.magp " +
                " left join " + tablesTri + " xt on nt.maxt = xt.maxt " +
                " left join current.dmquocgia qg on bn.maqg = qg.maqg " +
                " where nt.mabn ='" + (pMaBN ?? "").Replace("'", "''") + "' and nt.maba ='" + (pMaBA ?? "").Replace("'", "''") + "'";
            // The registration join matches on mabn and makb only, not maba, so the row returned
            // depends on GetOneRow when several registrations match.
            return GetOneRow(sql);
        }
        /// <summary>
        /// Reads the catalogue row for one hospital code, skipping rows marked deleted. coalesce
        /// returns tuyen as 0 when tuyencmkt is null, and the quoting is the same as in setTuyen.
        /// </summary>
        public Hashtable getBenhVien(String pMaBV)
        {
            String sqlText = " SELECT mabv, tenbv, coalesce(tuyencmkt,0) as tuyen " +
               " FROM current.dmbenhvien where mabv = '" + (pMaBV ?? "").Replace("'", "''") + "' AND COALESCE(xoa,0) = 0";

            return GetOneRow(sqlText);
        }
        #endregion
        /// <summary>
        /// 17.05.2018 Bổ sung thêm tuyến, lý do chuyển cấp
        /// </summary>
        public DataTable getTuyenTren()
        {
            // Builds a fixed three-row list (ids 1, 2 and 3) from literal SELECTs joined by UNION
            // and sorted by id. No table is read, and any exception from GetTable is rethrown to
            // the caller.
            DataTable dtb = new DataTable();
            try
            {
                String sqlText = @" select 1 as id, 'Tuyến trên' as ten 
                                    union 
                                    select 2 as id, 'Tuyến dưới' as ten 
                                    union 
                                    select 3 as id, 'Chuyên khoa' as ten 
                                    order by id asc ";

                dtb = GetTable("", sqlText);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtb;
        }

        /// <summary>
        /// Returns two reason rows, '0' and '1'. tt 3 or 4 selects one wording, and any other
        /// value, including 0 or negative numbers, selects the other. malydo is text, but
        /// single-digit codes sort the same way as numbers.
        /// </summary>
        public DataTable GetLydoCV(int tt)
        {
            DataTable dtb = new DataTable();
            String sqlText = "";
            try
            {
                switch (tt)
                {
                    case 3:
                    case 4:
                        sqlText = @" select '0' as malydo, 'Đủ điều kiện chuyển tuyến' as tenlydo 
                            union 
                            select '1' as malydo, 'Theo yêu cầu của người bệnh hoặc người đại diện hợp pháp của người bệnh' as tenlydo
                            order by malydo asc ";
                        break;
                    default:
                        sqlText = @" select '0' as malydo, 'Đủ điều kiện chuyển tuyến (đúng tuyến)' as tenlydo 
                            union 
                            select '1' as malydo, 'Không đủ điều kiện chuyển tuyến (vượt tuyến)' as tenlydo
                            order by malydo asc ";
                        break;
                }
                dtb = GetTable("", sqlText);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtb;
        }

        /// <summary>
        /// Returns three condition rows. Row '0' has a single-space name and sorts first, and rows
        /// '1' and '2' change with tt: 4 has one pair of texts, 3 another, and every other value a
        /// third.
        /// </summary>
        public DataTable GetDuDKCV(int tt)
        {
            DataTable dtb = new DataTable();
            String sqlText = "";
            try
            {
                if (tt == 4)
                {
                    sqlText = @" select '0' as dudk, ' ' as tendudk 
                                union 
                                select '1' as dudk, 'Phù hợp với qui định chuyển cấp chuyên môn kỹ thuật' as tendudk 
                                union 
                                select '2' as dudk, 'Không phù hợp với khả năng đáp ứng của cơ sở khám bệnh, chữa bệnh' as tendudk 
                                order by dudk asc ";
                }
                else if (tt == 3)
                {
                    sqlText = @" select '0' as dudk, ' ' as tendudk 
                                union 
                                select '1' as dudk, 'Phù hợp với qui định chuyển tuyến' as tendudk 
                                union 
                                select '2' as dudk, 'Không phù hợp với khả năng đáp ứng của cơ sở khám bệnh, chữa bệnh' as tendudk 
                                order by dudk asc ";
                }
                else
                {
                    sqlText = @" select '0' as dudk, ' ' as tendudk 
                                union 
                                select '1' as dudk, 'Phát hiện bệnh ngoài phạm vi chuyên môn' as tendudk 
                                union 
                                select '2' as dudk, 'Tình trạng bệnh diễn biến vượt quá khả năng chuyên môn của cơ sở KCB' as tendudk 
                                order by dudk asc ";
                }

                dtb = GetTable("", sqlText);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtb;
        }

        /// <summary>
        /// Returns five fixed rows, '0' to '4'. Row '0' holds a heading text and sorts first
        /// because the codes are single-character strings.
        /// </summary>
        public DataTable GetHinhThucCV()
        {
            DataTable dtb = new DataTable();
            try
            {
                String sqlText = @" select '0' as mahinhthuc, 'Hình thức chuyển tuyến (theo TT 14)' as tenhinhthuc 
                                    union 
                                    select '1' as mahinhthuc, 'Chuyển NB từ tuyến dưới lên tuyến trên liền kề (theo trình tự)' as tenhinhthuc 
                                    union 
                                    select '2' as mahinhthuc, 'Chuyển NB từ tuyến dưới lên tuyến không qua tuyến liền kề (không theo theo trình tự)' as tenhinhthuc 
                                    union 
                                    select '3' as mahinhthuc, 'Chuyển NB từ tuyến trên về tuyến dưới' as tenhinhthuc 
                                    union 
                                    select '4' as mahinhthuc, 'Chuyển NB giữa các cơ sơ khám bệnh, chữa bệnh trong cùng tuyến' as tenhinhthuc 
                                    order by mahinhthuc asc ";

                dtb = GetTable("", sqlText);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtb;
        }

        /// <summary>
        /// Returns five fixed treatment-result rows, '0' to '4', with a heading text in row '0'.
        /// They come out in makq order, and any exception is rethrown unchanged.
        /// </summary>
        public DataTable GetKetQuaDT()
        {
            DataTable dtb = new DataTable();
            try
            {
                String sqlText = @" select '0' as makq, 'Kết quả điều trị (theo TT 14)' as tenkq 
                                    union 
                                    select '1' as makq, 'Tình trạng bệnh thuyên giảm, tiến triển tốt, ra viện' as tenkq 
                                    union 
                                    select '2' as makq, 'Tình trạng bệnh không thuyên giảm, nặng lên' as tenkq 
                                    union 
                                    select '3' as makq, 'Tử vong' as tenkq 
                                    union 
                                    select '4' as makq, 'Tuyến trên chuyển về CS KBCB nơi gửi NB để tiếp tục điều trị' as tenkq 
                                    order by makq asc ";
                dtb = GetTable("", sqlText);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtb;
        }
    }
}
