/*
 * Reads and updates the stock records of one ward cabinet for one accounting month: it lists the
 * cabinet's 'xtt' documents, and receiving or returning one changes the stock rows and the
 * document status. The constructor fixes the month, year, unit, account and cabinet code, and
 * every query below filters on them. NhanChungTu and TraChungTu run all their steps inside one
 * transaction on bsConn and roll everything back on any exception. GetSoNhap and GetSoXuat list
 * the stock rows whose recorded nhap or xuat differs from the totals summed from the detail table.
 * They return the columns that CapNhatNhapXuat reads, and CapNhatNhapXuat writes those totals
 * back.
 */
using System;
using System.Data;
using Npgsql;
using LibraryApp;

namespace DataAccess.Adapter
{
    public class NhapBuTuTrucAdapter : PgFunctions
    {
        #region Khai bao bien
        clsTableName oTableName = new clsTableName();
        /// <summary>
        /// CheckKetChuyen(strThangLV) decides whether the read methods query the tbl_c_ tables or
        /// the tbl_s_ tables. The write methods always use the tbl_c_ tables.
        /// </summary>
        CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();
        /// <summary>
        /// Number of decimal places used to round prices before they are matched or inserted. With
        /// 6 and AwayFromZero, 1.2345675 becomes 1.234568.
        /// </summary>
        private int sole = 6;

        string strThang = "";
        string strNam = "";
        /// <summary>
        /// Month and year joined as "month/year" and passed to CheckKetChuyen.
        /// </summary>
        string strThangLV = "";
        /// <summary>
        /// Document type used by GetDsChungTu and GetChungTuDetail. The update statements write the
        /// same 'xtt' literal directly into their SQL.
        /// </summary>
        string strLoaiXN = "";
        string strMaKhoa = "";
        string strTenMay = "";
        string strTaiKhoan = "";
        /// <summary>
        /// Cabinet code. It is matched against makh on documents and against madv on stock rows,
        /// and it is the madv value written by AddTonKhoTuTruc.
        /// </summary>
        string strMaKhoTuTruc = "";
        /// <summary>
        /// Column list for the insert in AddTonKhoTuTruc. Entry i pairs with aFieldType[i] and with
        /// oValue[i] there, so the three arrays must keep the same order and length (15).
        /// </summary>
        string[] aField = { "mahh", "giavat", "giaxuat", "giabhyt", "handung", "solo", "tondau", "nhap", "xuat", "toncuoi", "tontt", "madv", "thangkt", "namkt", "uutien" };
        /// <summary>
        /// Npgsql type for each column in aField, by position.
        /// </summary>
        NpgsqlTypes.NpgsqlDbType[] aFieldType = { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric };
        #endregion

        /// <summary>
        /// Stores the period and identity values that every query uses later. The document type is
        /// always 'xtt', whatever the caller passes.
        /// </summary>
        public NhapBuTuTrucAdapter(string pThang, string pNam, string pMaKhoa, string pTaiKhoan, string pTenMay, string pMaKhoTuTruc)
        {
            bsConn = ClsConnection.conn;
            strThang = pThang;
            strNam = pNam;
            // Month and year are trimmed before joining, so " 3" and " 2024" give "3/2024".
            strThangLV = pThang.Trim() + "/" + pNam.Trim();
            strTenMay = pTenMay;
            strMaKhoa = pMaKhoa;
            strTaiKhoan = pTaiKhoan;
            strMaKhoTuTruc = pMaKhoTuTruc;
            strLoaiXN = "xtt";
        }

        /// <summary>
        /// Runs the select through a data adapter and returns the rows as a new DataTable. The
        /// adapter opens the connection itself if it is closed.
        /// </summary>
        private DataTable FillCommand(NpgsqlCommand pCommand)
        {
            NpgsqlDataAdapter dap = new NpgsqlDataAdapter();
            dap.SelectCommand = pCommand;
            DataTable dt = new DataTable();
            dap.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Lay chung tu
        /// </summary>
        public DataTable GetDsChungTu()
        {
            string strSQL = "";

            string vTableChungTu;
            // When CheckKetChuyen returns false the current header table is read; otherwise the
            // tbl_s_ table is read.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV)) vTableChungTu = oTableName.tbl_c_chungtu;
            else vTableChungTu = oTableName.tbl_s_chungtu;


            // coalesce keeps kyhieutt from becoming null when kyhieu is null, because || with a
            // null gives null in PostgreSQL. For example, sohd 'A1' with a null kyhieu gives 'A1'.
            // nguoinhan exposes userin, the column that CNNhanChungTu fills with the receiving
            // account.
            strSQL = " select a.*, a.sohd || coalesce(a.kyhieu,'') as kyhieutt, a.userin as nguoinhan " +
                     " from " + vTableChungTu + " a " +
                     " where a.xoa = 0 " +
                     "   and lower(a.loaixn) = :loaixn " +
                     "   and a.makh = :makh " +
                     "   and a.thangkt = :thangkt " +
                     "   and a.namkt   = :namkt ";

            NpgsqlCommand npgSelectCommand = new NpgsqlCommand(strSQL, bsConn);
            // loaixn is lowercased on the database side before the comparison, so the parameter
            // must be lowercase.
            npgSelectCommand.Parameters.AddWithValue("loaixn", strLoaiXN);
            npgSelectCommand.Parameters.AddWithValue("makh", strMaKhoTuTruc);
            npgSelectCommand.Parameters.AddWithValue("thangkt", strThang);
            npgSelectCommand.Parameters.AddWithValue("namkt", strNam);
            DataTable dt = FillCommand(npgSelectCommand);
            return dt;
        }

        /// <summary>
        /// Lay chung tu detail
        /// </summary>
        public DataTable GetChungTuDetail(string pSoHD)
        {
            string strSQL = "", vTableChungTu;
            // Uses the same month test as GetDsChungTu, so headers and details come from the same
            // table family.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV)) vTableChungTu = oTableName.tbl_c_pshdxn;
            else vTableChungTu = oTableName.tbl_s_pshdxn;

            // The left join keeps lines whose mahh has no catalog row; tenhh and dvt are null for
            // them. giaban appears twice, once as dongia. NhanChungTu reads mahh, giavat, giaban,
            // giabhyt, soluong, handung, khole, visa and solo from these rows.
            strSQL = 
                "select a.sohd, a.kyhieu, a.mahh,b.tenhh, b.dvt, a.giavat, a.giaban as dongia, a.giaban, a.giabhyt , a.handung, a.visa, a.solo, a.soluong, a.thanhtien, a.tutruc, a.toatutruc, a.khochan, a.khole " +
                " from " + vTableChungTu + " a " +
                " left outer join current.dmthuoc b on a.mahh = b.mahh " +
                " where a.xoa = 0 " +
                "       and a.sohd = :sohd " +
                "       and lower(a.loaixn) = :loaixn " +
                "       and a.makh = :makh " +
                "       and a.thangkt = :thangkt " +
                "       and a.namkt   = :namkt ";
            NpgsqlCommand npgSelectCommand = new NpgsqlCommand(strSQL, bsConn);
            npgSelectCommand.Parameters.AddWithValue("sohd", pSoHD);
            npgSelectCommand.Parameters.AddWithValue("loaixn", strLoaiXN);
            npgSelectCommand.Parameters.AddWithValue("makh", strMaKhoTuTruc);
            npgSelectCommand.Parameters.AddWithValue("thangkt", strThang);
            npgSelectCommand.Parameters.AddWithValue("namkt", strNam);
            DataTable dt = FillCommand(npgSelectCommand);
            return dt;
        }

        /// <summary>
        /// Cap nhat chung tu
        /// </summary>
        private void CNNhanChungTu(string pSoHD, NpgsqlTransaction pTrans)
        {
            string strSQL = "";
            string strSQL_NT = "";
            // Always updates the current tables, whatever CheckKetChuyen would return for the
            // period.
            string vTableChungTu = oTableName.tbl_c_chungtu;
            string vTableChiTietCT = oTableName.tbl_c_pshdxn;
            // Marks the header as received: nhanct and dain set to 1, and userin set to the
            // account from the constructor. The filters mirror GetDsChungTu, but loaixn is
            // compared without lower().
            strSQL = " update " + vTableChungTu + " set " +
                     "    nhanct =  1, " +
                     "    dain   =  1, " +
                     "    userin = :userin " +
                     "where sohd  = :sohd " +
                     "   and xoa =  0 " +
                     "   and loaixn = 'xtt' " +
                     "   and thangkt = :thangkt " +
                     "   and namkt = :namkt " +
                     "   and makh = :makh ";
            // The command is bound to the caller's transaction, so this change commits or rolls
            // back together with the stock updates.
            NpgsqlCommand cmdChungTu = new NpgsqlCommand(strSQL, pTrans.Connection, pTrans);
            cmdChungTu.Parameters.AddWithValue("userin", strTaiKhoan);
            cmdChungTu.Parameters.AddWithValue("sohd", pSoHD);
            cmdChungTu.Parameters.AddWithValue("thangkt", strThang);
            cmdChungTu.Parameters.AddWithValue("namkt", strNam);
            cmdChungTu.Parameters.AddWithValue("makh", strMaKhoTuTruc);
            cmdChungTu.ExecuteNonQuery();
            
            // Sets nhanct = 1 on the header's detail lines as well. GetSoNhap counts 'xtt' lines
            // only when nhanct = 1.
            strSQL_NT = " update " + vTableChiTietCT + " set nhanct =  1 " +
                      "    where sohd  = :sohd " +
                      "   and xoa =  0 " +
                      "   and loaixn = 'xtt' " +
                      "   and thangkt = :thangkt " +
                      "   and namkt = :namkt " +
                      "   and makh = :makh ";
            NpgsqlCommand cmdChiTiet = new NpgsqlCommand(strSQL_NT, pTrans.Connection, pTrans);
            cmdChiTiet.Parameters.AddWithValue("sohd", pSoHD);
            cmdChiTiet.Parameters.AddWithValue("thangkt", strThang);
            cmdChiTiet.Parameters.AddWithValue("namkt", strNam);
            cmdChiTiet.Parameters.AddWithValue("makh", strMaKhoTuTruc);
            cmdChiTiet.ExecuteNonQuery();
        }

        /// <summary>
        /// Reverses the received state of a document inside the caller's transaction. Header and
        /// detail lines both go back to nhanct = 0.
        /// </summary>
        private void CNTraChungTu(string pSoHD, NpgsqlTransaction pTrans)
        {
            string strSQL = "";
            string strSQL_NT = "";
            string vTableChungTu = oTableName.tbl_c_chungtu;
            string vTableChiTietCT = oTableName.tbl_c_pshdxn;


            // The account is written to tenkhbl. dain and userin keep the values CNNhanChungTu
            // set.
            strSQL = " update " + vTableChungTu + " set " +
                     "     nhanct =  0, " +
                     "     tenkhbl = :tenkhbl " +
                     "where sohd  = :sohd " +
                     "   and xoa =  0 " +
                     "   and loaixn = 'xtt' " +
                     "   and thangkt = :thangkt " +
                     "   and namkt   = :namkt " +
                     "   and makh   = :makh ";
            NpgsqlCommand cmdChungTu = new NpgsqlCommand(strSQL, pTrans.Connection, pTrans);
            cmdChungTu.Parameters.AddWithValue("tenkhbl", strTaiKhoan);
            cmdChungTu.Parameters.AddWithValue("sohd", pSoHD);
            cmdChungTu.Parameters.AddWithValue("thangkt", strThang);
            cmdChungTu.Parameters.AddWithValue("namkt", strNam);
            cmdChungTu.Parameters.AddWithValue("makh", strMaKhoTuTruc);
            cmdChungTu.ExecuteNonQuery();

            // Clearing nhanct on the detail lines removes them from the received totals in
            // GetSoNhap.
            strSQL_NT = " update " + vTableChiTietCT + " set " +
                        "     nhanct =  0 " +
                        "where sohd  = :sohd " +
                        "   and xoa =  0 " +
                        "   and loaixn = 'xtt' " +
                        "   and thangkt = :thangkt " +
                        "   and namkt   = :namkt " +
                        "   and makh   = :makh ";
            NpgsqlCommand cmdChiTiet = new NpgsqlCommand(strSQL_NT, pTrans.Connection, pTrans);
            cmdChiTiet.Parameters.AddWithValue("sohd", pSoHD);
            cmdChiTiet.Parameters.AddWithValue("thangkt", strThang);
            cmdChiTiet.Parameters.AddWithValue("namkt", strNam);
            cmdChiTiet.Parameters.AddWithValue("makh", strMaKhoTuTruc);
            cmdChiTiet.ExecuteNonQuery();
        }   

        /// <summary>
        /// Cap nhat ton chi tiet
        /// </summary>
        public void CNTonKhoTuTruc(string pMahh, object pGiaVat, object pGiaXuat, object pGiaBHYT, string pHandung, double pSoLuong, string pMaKhoTuTruc, NpgsqlTransaction pTrans)
        {
            string strSQL = "";
            string vTableTonKho = oTableName.tbl_c_pstonkho;
            // Adds the quantity to both nhap and toncuoi, treating null as 0. With nhap 5, toncuoi
            // 8 and soluong 3, the row becomes 8 and 11; with soluong -3 it becomes 2 and 5. A
            // stock row matches on item, the three prices, handung (null counts as ''), month,
            // year and cabinet; it must not be deleted and must have an empty khocp. Every row
            // that matches is changed.
            strSQL = " update " + vTableTonKho + " set " +
                     "    nhap        =  coalesce(nhap,0)    + (:soluong)," +
                     "   toncuoi     =  coalesce(toncuoi,0) + (:soluong)" +
                     "where mahh  = :mahh " +
                     "   and giavat  =  :giavat " +
                     "   and giaxuat =  :giaxuat " +
                     "   and giabhyt =  :giabhyt " +
                     "   and coalesce(handung,'') = :handung " +
                     "   and thangkt = :thangkt " +
                     "   and namkt   = :namkt " +
                     "   and xoa   = 0 " +
                     "   and upper(madv)   = :madv " +
                     "   and coalesce(khocp, '') = '' ";
            NpgsqlCommand npgUpdateCommand = new NpgsqlCommand(strSQL, pTrans.Connection, pTrans);
            npgUpdateCommand.Parameters.AddWithValue("soluong", pSoLuong);
            npgUpdateCommand.Parameters.AddWithValue("mahh", pMahh);
            npgUpdateCommand.Parameters.AddWithValue("giavat", pGiaVat);
            npgUpdateCommand.Parameters.AddWithValue("giaxuat", pGiaXuat);
            npgUpdateCommand.Parameters.AddWithValue("giabhyt", pGiaBHYT);
            npgUpdateCommand.Parameters.AddWithValue("handung", pHandung);
            npgUpdateCommand.Parameters.AddWithValue("thangkt", strThang);
            npgUpdateCommand.Parameters.AddWithValue("namkt", strNam);
            // Both sides are uppercased, so the cabinet code matches regardless of case.
            npgUpdateCommand.Parameters.AddWithValue("madv", pMaKhoTuTruc.ToUpper());
            // When no row matches, the statement changes nothing and no error is raised.
            npgUpdateCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Inserts a new stock row for this month in the caller's transaction. It opens with zero
        /// stock and receives soluong as both nhap and toncuoi.
        /// </summary>
        public void AddTonKhoTuTruc(string pMahh, object pGiaVat, object pGiaXuat, object pGiaBHYT, string pHandung, string strSoLo, double pSoLuong, string pMaKhoTuTruc, NpgsqlTransaction pTrans)
        {

            string vTableTonKho = oTableName.tbl_c_pstonkho;
            // Positional mapping onto aField: tondau 0, nhap soluong, xuat 0, toncuoi soluong,
            // tontt 0, madv from the field strMaKhoTuTruc, thangkt and namkt from the constructor,
            // uutien 1. For example, 10 units give nhap 10 and toncuoi 10.
            object[] oValue = { pMahh, pGiaVat, pGiaXuat, pGiaBHYT, pHandung, strSoLo, 0.0, pSoLuong, 0.0, pSoLuong, 0.0, strMaKhoTuTruc, strThang, strNam, 1 };
            PgInsert(aField, aFieldType, vTableTonKho, oValue, pTrans);
        }

        /// <summary>
        /// Returns true when at least one live stock row with empty khocp matches the item, prices,
        /// handung, cabinet and period. NhanChungTu uses the result to choose between
        /// CNTonKhoTuTruc and AddTonKhoTuTruc.
        /// </summary>
        private bool KiemTraLo(string mahh, decimal giavat, decimal giaban, decimal giabhyt, double soluong, string handung, string solo, string khocp)
        {
            bool result = false;
            try
            {
                // The match keys follow CNTonKhoTuTruc, except that madv is compared through
                // coalesce and without upper(). The match result decides between updating a row
                // and inserting a new one.
                string strSQL = " SELECT EXISTS( SELECT * FROM " + oTableName.tbl_c_pstonkho + " WHERE mahh = :mahh " +
                                "      and giavat = :giavat " +
                                "      and giaxuat = :giaxuat " +
                                "      and giabhyt = :giabhyt " +
                                "      and coalesce(handung, '') = :handung " +
                                "      and coalesce(madv, '') = :madv " +
                                "      and xoa  = 0 " +
                                "      and coalesce(khocp, '') = '' " +
                                "      and thangkt = :thangkt " +
                                "     and namkt   = :namkt ) ";
                NpgsqlCommand npgSelectCommand = new NpgsqlCommand(strSQL, bsConn);
                npgSelectCommand.Parameters.AddWithValue("mahh", mahh);
                npgSelectCommand.Parameters.AddWithValue("giavat", giavat);
                npgSelectCommand.Parameters.AddWithValue("giaxuat", giaban);
                npgSelectCommand.Parameters.AddWithValue("giabhyt", giabhyt);
                npgSelectCommand.Parameters.AddWithValue("handung", handung);
                npgSelectCommand.Parameters.AddWithValue("solo", solo);
                npgSelectCommand.Parameters.AddWithValue("madv", strMaKhoTuTruc);
                npgSelectCommand.Parameters.AddWithValue("thangkt", strThang);
                npgSelectCommand.Parameters.AddWithValue("namkt", strNam);
                // EXISTS always returns exactly one boolean row, so ExecuteScalar never returns
                // null here.
                result = Convert.ToBoolean(npgSelectCommand.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Receives a document. For each line it adds the quantity to the matching stock row, or
        /// creates that row, then marks the document received and writes a log entry. Returns true
        /// only after the commit; on any exception it rolls back, shows an error and returns false.
        /// </summary>
        public bool NhanChungTu(string pSoHD, DataTable pChiTiet, string pUsername, string pTenMay)
        {
            bool flag = false;
            NpgsqlTransaction pTran = null;
            try
            {
                // Every write below uses this one transaction, so a failure on any line undoes the
                // earlier lines too.
                pTran = bsConn.BeginTransaction();
                foreach (DataRow drMaster in pChiTiet.Rows)
                {
                    // A DataRow indexer returns DBNull rather than null for an empty value, and
                    // DBNull.ToString() gives "". So null text becomes "", which matches the
                    // coalesce(...,'') used in the SQL. A missing column throws, and the catch
                    // below rolls back.
                    string mahh = (drMaster["mahh"] != null ? drMaster["mahh"].ToString() : "");
                    // DBNull prices become 0. Prices are rounded to sole places so they match
                    // stored values exactly, for example 12.3456785 becomes 12.345679.
                    decimal giavat = Math.Round(Convert.ToDecimal(drMaster["giavat"] == DBNull.Value ? 0 : drMaster["giavat"]), sole, MidpointRounding.AwayFromZero);
                    decimal giaban = Math.Round(Convert.ToDecimal(drMaster["giaban"] == DBNull.Value ? 0 : drMaster["giaban"]), sole, MidpointRounding.AwayFromZero);
                    decimal giabhyt = Math.Round(Convert.ToDecimal(drMaster["giabhyt"] == DBNull.Value ? 0 : drMaster["giabhyt"]), sole, MidpointRounding.AwayFromZero);
                    double soluong = Convert.ToDouble(drMaster["soluong"] == DBNull.Value ? 0 : drMaster["soluong"]);
                    string handung = (drMaster["handung"] != null ? drMaster["handung"].ToString() : "");
                    string khocp = (drMaster["khole"] != null ? drMaster["khole"].ToString() : "");
                    string visa = (drMaster["visa"] != null ? drMaster["visa"].ToString() : "");
                    string solo = (drMaster["solo"] != null ? drMaster["solo"].ToString() : "");
                    // Upsert: an existing stock row gets the quantity added, otherwise a new row
                    // starts at that quantity. With toncuoi 5 and soluong 10, the existing row
                    // ends at nhap +10 and toncuoi 15.
                    if (KiemTraLo(mahh, giavat, giaban, giabhyt, soluong, handung, solo, strMaKhoTuTruc))
                    {
                        CNTonKhoTuTruc(mahh, giavat, giaban, giabhyt, handung, soluong, strMaKhoTuTruc, pTran);
                    }
                    else
                    {
                        AddTonKhoTuTruc(mahh, giavat, giaban, giabhyt, handung, solo, soluong, strMaKhoTuTruc, pTran);
                    }
                }
                // The status update and the log entry run after all lines are processed, in the
                // same transaction, so a document is marked received only when every stock change
                // succeeded.
                CNNhanChungTu(pSoHD, pTran);
                // The log entry is written through the same transaction, so a rollback removes it
                // as well.
                ClsOtherMethods.GhiNhatKy(pUsername, pTenMay, "Nhận bù tủ trực", pSoHD, "10", pSoHD, pTran);
                pTran.Commit();
                flag = true;
            }
            catch (Exception ex)
            {
                // Undoes every stock, status and log change made since BeginTransaction.
                pTran.Rollback();
                MsgBoxAdv.Error("Lỗi cập nhật tồn kho.", ex);
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Returns a received document. Each line's quantity is subtracted from its stock row, then
        /// the document is reset to not received and a log entry is written, all in one
        /// transaction. Returns false after a rollback.
        /// </summary>
        public bool TraChungTu(string pSoHD, DataTable pChiTiet, string pUsername, string pTenMay)
        {
            bool flag = false;
            NpgsqlTransaction pTran = null;
            try
            {
                pTran = bsConn.BeginTransaction();
                foreach (DataRow drMaster in pChiTiet.Rows)
                {
                    string mahh = (drMaster["mahh"] != null ? drMaster["mahh"].ToString() : "");
                    decimal giavat = Math.Round(Convert.ToDecimal(drMaster["giavat"] == DBNull.Value ? 0 : drMaster["giavat"]), sole, MidpointRounding.AwayFromZero);
                    decimal giaban = Math.Round(Convert.ToDecimal(drMaster["giaban"] == DBNull.Value ? 0 : drMaster["giaban"]), sole, MidpointRounding.AwayFromZero);
                    decimal giabhyt = Math.Round(Convert.ToDecimal(drMaster["giabhyt"] == DBNull.Value ? 0 : drMaster["giabhyt"]), sole, MidpointRounding.AwayFromZero);
                    // The quantity is negated so that CNTonKhoTuTruc subtracts it. A line of 4
                    // lowers nhap and toncuoi by 4.
                    double soluong = -Convert.ToDouble(drMaster["soluong"] == DBNull.Value ? 0 : drMaster["soluong"]);
                    string handung = (drMaster["handung"] != null ? drMaster["handung"].ToString() : "");
                    string solo = (drMaster["solo"] != null ? drMaster["solo"].ToString() : "");
                    string visa = (drMaster["visa"] != null ? drMaster["visa"].ToString() : "");

                    // Only existing rows are updated; a line with no matching stock row changes no
                    // stock and raises no error.
                    CNTonKhoTuTruc(mahh, giavat, giaban, giabhyt, handung, soluong, strMaKhoTuTruc, pTran);
                }
                // Runs after the stock changes so that the document status changes only if they
                // all succeeded.
                CNTraChungTu(pSoHD, pTran);
                ClsOtherMethods.GhiNhatKy(pUsername, pTenMay, "Trả chứng từ bù tủ trực", pSoHD, "10", pSoHD, pTran);
                pTran.Commit();
                flag = true;
            }
            catch (Exception ex)
            {
                pTran.Rollback();
                MsgBoxAdv.Error("Lỗi cập nhật tồn kho.", ex);
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Overwrites nhap (pLoaiXN 1) or xuat (any other value) on the stock rows with the totals
        /// in the rows of pChiTiet, and recomputes toncuoi, in one transaction. Unlike NhanChungTu,
        /// it writes no log entry and changes no document status.
        /// </summary>
        public bool CapNhatNhapXuat(string pKhoTuTruc, DataTable pChiTiet, int pLoaiXN)
        {
            bool flag = false;
            NpgsqlTransaction pTran = null;
            double dSoLuong = 0;

            try
            {
                pTran = bsConn.BeginTransaction();

                if (pLoaiXN == 1)
                {
                    foreach (DataRow dr in pChiTiet.Rows)
                    {
                        // An empty or DBNull thucnhap counts as 0. GetSoNhap returns thucnhap as
                        // null when no detail lines match, so those stock rows are set to nhap 0.
                        dSoLuong = Convert.ToDouble((dr["thucnhap"] != null ? dr["thucnhap"].ToString() : "") == "" ? "0" : (dr["thucnhap"]));
                        // The cabinet code comes from the parameter pKhoTuTruc, not from the
                        // constructor field.
                        CNSoNhap(dr["mahh"] != null ? dr["mahh"].ToString() : "", dr["giavat"], dr["giaxuat"], (dr["handung"] != null ? dr["handung"].ToString() : ""), dSoLuong, pKhoTuTruc, pTran);
                    }
                }
                else
                {
                    // Every pLoaiXN other than 1 takes this branch and reads thucxuat.
                    foreach (DataRow dr in pChiTiet.Rows)
                    {
                        // A null thucxuat from GetSoXuat becomes 0 here as well.
                        dSoLuong = Convert.ToDouble((dr["thucxuat"] != null ? dr["thucxuat"].ToString() : "") == "" ? "0" : (dr["thucxuat"]));
                        CNSoXuat(dr["mahh"] != null ? dr["mahh"].ToString() : "", dr["giavat"], dr["giaxuat"], (dr["handung"] != null ? dr["handung"].ToString() : ""), dSoLuong, pKhoTuTruc, pTran);
                    }
                }
                
                pTran.Commit();
                flag = true;
            }
            catch (Exception ex)
            {
                pTran.Rollback();
                MsgBoxAdv.Error("Lỗi cập nhật tồn kho.", ex);
                flag = false;
            }
            return flag;
        }
        
        /// <summary>
        /// Replaces nhap with the given quantity and recomputes toncuoi from tondau and xuat. With
        /// tondau 10, xuat 4 and soluong 7, the row gets nhap 7 and toncuoi 13.
        /// </summary>
        public void CNSoNhap(string pMahh, object pGiaVat, object pGiaXuat, string pHandung, double pSoLuong, string pMaKhoTuTruc, NpgsqlTransaction pTrans)
        {
            string strSQL = "";
            string vTableTonKho = oTableName.tbl_c_pstonkho;
            // There is no coalesce here, so a null tondau or xuat makes toncuoi null. giabhyt is
            // not a match key, so rows that differ only in giabhyt all get the same value.
            strSQL = " update " + vTableTonKho + " set " +
                     "    nhap        =  :soluong, " +
                     "    toncuoi     =  tondau - xuat + :soluong " +
                     " where mahh  = :mahh " +
                     "   and giavat       =  :giavat " +
                     "   and giaxuat      =  :giaxuat " +
                     "   and coalesce(handung,'') = :handung " +
                     "   and thangkt = :thangkt " +
                     "   and namkt   = :namkt " +
                     "   and xoa   = 0 " +
                     "   and upper(madv)   = :madv " +
                     "   and coalesce(khocp, '') = '' ";
            NpgsqlCommand npgUpdateCommand = new NpgsqlCommand(strSQL, pTrans.Connection, pTrans);
            npgUpdateCommand.Parameters.AddWithValue("soluong", pSoLuong);
            npgUpdateCommand.Parameters.AddWithValue("mahh", pMahh);
            npgUpdateCommand.Parameters.AddWithValue("giavat", pGiaVat);
            npgUpdateCommand.Parameters.AddWithValue("giaxuat", pGiaXuat);
            npgUpdateCommand.Parameters.AddWithValue("handung", pHandung);
            npgUpdateCommand.Parameters.AddWithValue("thangkt", strThang);
            npgUpdateCommand.Parameters.AddWithValue("namkt", strNam);
            npgUpdateCommand.Parameters.AddWithValue("madv", pMaKhoTuTruc.ToUpper());
            npgUpdateCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Replaces xuat with the given quantity and recomputes toncuoi. With tondau 10, nhap 7 and
        /// soluong 3, the row gets xuat 3 and toncuoi 14.
        /// </summary>
        public void CNSoXuat(string pMahh, object pGiaVat, object pGiaXuat, string pHandung, double pSoLuong, string pMaKhoTuTruc, NpgsqlTransaction pTrans)
        {
            string strSQL = "";
            string vTableTonKho = oTableName.tbl_c_pstonkho;
            // The null and key rules are the same as in CNSoNhap, with nhap and xuat swapped.
            strSQL = " update " + vTableTonKho + " set " +
                     "    xuat        =  :soluong, " +
                     "    toncuoi     =  tondau + nhap -  :soluong " +
                     " where mahh  = :mahh " +
                     "   and giavat       =  :giavat " +
                     "   and giaxuat      =  :giaxuat " +
                     "   and coalesce(handung,'') = :handung " +
                     "   and thangkt = :thangkt " +
                     "   and namkt   = :namkt " +
                     "   and xoa   = 0 " +
                     "   and upper(madv)   = :madv " +
                     "   and coalesce(khocp, '') = '' ";
            NpgsqlCommand npgUpdateCommand = new NpgsqlCommand(strSQL, pTrans.Connection, pTrans);
            npgUpdateCommand.Parameters.AddWithValue("soluong", pSoLuong);
            npgUpdateCommand.Parameters.AddWithValue("mahh", pMahh);
            npgUpdateCommand.Parameters.AddWithValue("giavat", pGiaVat);
            npgUpdateCommand.Parameters.AddWithValue("giaxuat", pGiaXuat);
            npgUpdateCommand.Parameters.AddWithValue("handung", pHandung);
            npgUpdateCommand.Parameters.AddWithValue("thangkt", strThang);
            npgUpdateCommand.Parameters.AddWithValue("namkt", strNam);
            npgUpdateCommand.Parameters.AddWithValue("madv", pMaKhoTuTruc.ToUpper());
            npgUpdateCommand.ExecuteNonQuery();
        }


        /// <summary>
        /// Lists the cabinet's stock groups whose recorded xuat differs from the xuat total summed
        /// from detail lines. The rows feed CapNhatNhapXuat with any pLoaiXN other than 1.
        /// </summary>
        public DataTable GetSoXuat()
        {
            string strSQL = "";
            strSQL = "";
            strSQL += " SELECT a.mahh, c.tenhh, c.dvt, a.giavat, a.giaxuat, a.handung, a.solo, a.visa, a.xuat, b.thucxuat ";
            strSQL += " FROM ";
            // Subquery a sums recorded xuat per item, prices, handung, solo and visa for the
            // cabinet and period. Nulls are folded into '' so that null and empty values share a
            // group.
            strSQL += "     (SELECT mahh, giavat, giaxuat, coalesce(handung, '') as handung, coalesce(solo, '') as solo, coalesce(visa, '') as visa, coalesce(sum(xuat), 0) AS xuat ";
            strSQL += "       FROM current.pstonkho ";
            strSQL += "       WHERE thangkt = :thangkt ";
            strSQL += "               AND namkt = :namkt ";
            strSQL += "               AND coalesce(madv, '') = :makhotutruc ";
            strSQL += "               AND coalesce(xoa, 0) = 0 ";
            strSQL += "     GROUP BY  mahh, giavat, giaxuat, coalesce(handung, ''), coalesce(solo, ''), coalesce(visa, '')) a ";
            strSQL += "    LEFT JOIN ";
            strSQL += "        ( SELECT mahh, giavat, giaxuat, handung, solo, visa, SUM(thucxuat) AS thucxuat ";
            strSQL += "          FROM ";
            // The inner query sums soluong per key, and the outer query re-sums those totals under
            // giaxuat, the alias for giaban, so that the key names line up with a.
            strSQL += "              ( SELECT mahh, giavat, giaban AS giaxuat, handung, solo, visa, coalesce(sum(soluong), 0) AS thucxuat ";
            strSQL += "                FROM current.pshdxn ";
            strSQL += "                WHERE thangkt = :thangkt ";
            strSQL += "                    AND namkt = :namkt ";
            strSQL += "                    AND tutruc = :makhotutruc ";
            // Counts 'xbb' lines whose toatutruc is nonzero, plus 'ntt' lines whose madv equals
            // the unit code from the constructor.
            strSQL += "                    AND((loaixn = 'xbb' AND COALESCE(toatutruc,0) != 0) OR (loaixn = 'ntt' AND madv = :makhoa)) ";
            strSQL += "                    AND coalesce(xoa, 0) = 0 ";
            strSQL += "                GROUP BY  mahh, giavat, giaban, handung, solo, visa) X ";
            strSQL += "           GROUP BY mahh, giavat, giaxuat, handung, solo, visa ";
            // The join compares handung, solo and visa through coalesce, because b does not fold
            // nulls itself.
            strSQL += "         ) b ON a.mahh = b.mahh ";
            strSQL += "             AND a.giavat = b.giavat ";
            strSQL += "             AND a.giaxuat = b.giaxuat ";
            strSQL += "             AND COALESCE(a.handung, '') = COALESCE(b.handung, '') ";
            strSQL += "             AND COALESCE(a.solo, '') = COALESCE(b.solo, '') ";
            strSQL += "             AND COALESCE(a.visa, '') = COALESCE(b.visa, '') ";
            strSQL += " LEFT JOIN current.dmthuoc c ON a.mahh = c.mahh ";
            // Keeps only the mismatches. A group with xuat 12 and summed lines of 10 is returned;
            // a group with no matching lines compares against 0.
            strSQL += " WHERE a.xuat<> coalesce(thucxuat,0) ";

            // The command uses ClsConnection.conn directly instead of bsConn; the constructor sets
            // both to the same object.
            NpgsqlCommand npgSelectCommand = new NpgsqlCommand(strSQL, ClsConnection.conn);
            npgSelectCommand.Parameters.AddWithValue("thangkt", strThang);
            npgSelectCommand.Parameters.AddWithValue("namkt", strNam);
            npgSelectCommand.Parameters.AddWithValue("makhotutruc", strMaKhoTuTruc);
            npgSelectCommand.Parameters.AddWithValue("makhoa", strMaKhoa);
            NpgsqlDataAdapter dap = new NpgsqlDataAdapter();
            dap.SelectCommand = npgSelectCommand;
            DataTable dtbTableName = new DataTable();
            dap.Fill(dtbTableName);
            return dtbTableName;
        }

        /// <summary>
        /// Lists the cabinet's stock groups whose recorded nhap differs from the received total.
        /// The rows feed CapNhatNhapXuat with pLoaiXN 1.
        /// </summary>
        public DataTable GetSoNhap()
        {
            string strSQL = "";

            strSQL = " select a.mahh,c.tenhh,c.dvt,a.giavat,a.giaxuat,a.handung,a.nhap,b.thucnhap " +
                     " from (" +
                     "    select mahh,giavat,giaxuat,COALESCE(handung,'') as handung,COALESCE(sum(nhap),0) as nhap" +
                     "    from current.pstonkho" +
                     "    where thangkt = :thangkt " +
                     "     and namkt   = :namkt " +
                     "     and current.isnull(madv,'') = :makhotutruc " +
                     "     and xoa     =  0" +
                     "    group by mahh,giavat,giaxuat,handung" +
                     "  ) a " +
                     "  left join (" +
                     "    select mahh,giavat,giaban,handung, COALESCE(sum(thucnhap),0) as thucnhap" +
                     "    from (" +
                     "        select mahh,giavat,giaban,COALESCE(handung,'') as handung, COALESCE(sum(soluong),0) as thucnhap" +
                     "        from current.pshdxn" +
                     "        where thangkt   = :thangkt " +
                     "           and namkt   = :namkt " +
                     "           and makh    = :makhotutruc " +
                     "           and loaixn in ('xtt') " +
                     "            and xoa  = 0 and nhanct = 1" +
                     "        group by  mahh,giavat,giaban,handung" +
                     "    union all" +
                     "        select mahh,giavat,giaban,COALESCE(handung,'') as handung, COALESCE(sum(soluong),0) as thucnhap" +
                     "        from current.pshdxn" +
                     "        where thangkt   = :thangkt " +
                     "           and namkt   = :namkt " +
                     "           and tutruc    = :makhotutruc " +
                     "           and loaixn in ('ttt') " +
                     "            and xoa     = 0" +
                     "        group by  mahh,giavat,giaban,handung" +
                     "  ) x" +
                     "  group by mahh,giavat,giaban,handung" +
                     "  ) b on a.mahh = b.mahh and a.giavat = b.giavat and a.giaxuat = b.giaban " +
                     "     and COALESCE(a.handung,'') = COALESCE(b.handung,'') " +
                     "  left join current.dmthuoc c on a.mahh = c.mahh " +
                     "  where a.nhap <> COALESCE(thucnhap,0) " +
                     "  ";

            NpgsqlCommand npgSelectCommand = new NpgsqlCommand(strSQL, ClsConnection.conn);
            npgSelectCommand.Parameters.AddWithValue("thangkt", strThang);
            npgSelectCommand.Parameters.AddWithValue("namkt", strNam);
            npgSelectCommand.Parameters.AddWithValue("makhotutruc", strMaKhoTuTruc);
            NpgsqlDataAdapter dap = new NpgsqlDataAdapter();
            dap.SelectCommand = npgSelectCommand;
            DataTable dtbTableName = new DataTable();
            dap.Fill(dtbTableName);
            return dtbTableName;
        }
    }
}
