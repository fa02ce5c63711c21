/*
 * Saves one dated patient entry (pulse, blood pressure, temperature, height, weight, diagnosis
 * codes and notes) and copies its values into related records, all in one transaction on bsConn.
 * ChinhDienBien routes to InsertDienBien or UpdateDienBien. Each of those picks a table set
 * through oCheckLogIn.CheckKetChuyen(strThang), then writes the entry table, the inpatient table,
 * the tbl_*_ttcon rows with loaitt 1, and nhom_mau in current.dmbenhnhan. UpdateDienBien may also
 * call updateIDDienBien, gated by the nt.capnhat_dienbien parameter, to copy diagnosis fields into
 * current.chidinhcls and current.chungtu. All statements run under the shared field trans, so a
 * save commits or rolls back as a unit.
 */
using System;
using Npgsql;
using NpgsqlTypes;


using LibraryApp;

namespace DataAccess.Adapter
{
    public partial class KhamBenhAdapter : PgFunctions
    {
        /// <summary>
        /// Chỉnh sửa diễn biến
        /// </summary>
        public bool ChinhDienBien(bool pThem, string pMaBN, string pMaBA, string pMaKB, 
            string pMaHSBA, string pMaNV, DateTime pNgay, decimal pMach, string pHuyetAp, decimal pNhietDo,
            decimal pNhipTho, decimal pChieuCao, decimal pCanNang, string pMaICD, string pKQCDoan,
            string pMaICDP, string pKQCDoanP, string pDienBien, string pMaDV, string pMaPhong, string pSoGiuong,
            string pMaXT, string pIDDienBien, string pThangHT, string pThangLV,
            string pMaYHCT, string pTenYHCT, string pMa_Giuong, string pChamSoc, string pHb, string pFIO2, string giai_doan_benh, string nhom_mau)
        {
            // pThem picks the path: true inserts a new row, false rewrites the row matched by
            // pIDDienBien. pMaHSBA is passed only to the insert, because the update signature has
            // no such argument. Error handling differs between the two paths: a failed insert
            // returns false, while a failed update throws to the caller of this method.
            if (pThem)
                return InsertDienBien(pMaBN, pMaBA, pMaKB, pMaHSBA, pMaNV, pNgay, pMach, pHuyetAp, pNhietDo,
                pNhipTho, pChieuCao, pCanNang, pMaICD, pKQCDoan,
                pMaICDP, pKQCDoanP, pDienBien, pMaDV, pMaPhong, pSoGiuong,
                pMaXT, pIDDienBien, pThangHT, pThangLV, pMaYHCT, pTenYHCT, pMa_Giuong, pChamSoc, pHb, pFIO2, giai_doan_benh, nhom_mau);
            else
                return UpdateDienBien(pMaBN, pMaBA, pMaKB, pMaNV, pNgay, pMach, pHuyetAp, pNhietDo,
                pNhipTho, pChieuCao, pCanNang, pMaICD, pKQCDoan,
                pMaICDP, pKQCDoanP, pDienBien, pMaDV, pMaPhong, pSoGiuong,
                pMaXT, pIDDienBien, pThangHT, pThangLV, pMaYHCT, pTenYHCT, pMa_Giuong, pChamSoc, pHb, pFIO2, giai_doan_benh, nhom_mau);
        }

        /// <summary>
        /// Inserts a new entry and makes it the current one for the inpatient row, which is then
        /// matched on mabn, maba and makb and overwritten whatever entry it pointed at before.
        /// Returns true only after Commit. On any exception it rolls back, shows an error box and
        /// returns false, so callers must test the result rather than catch.
        /// </summary>
        public bool InsertDienBien(string pMaBN, string pMaBA, string pMaKB,
            string pMaHSBA, string pMaNV, DateTime pNgay, decimal pMach, string pHuyetAp, decimal pNhietDo,
            decimal pNhipTho, decimal pChieuCao, decimal pCanNang, string pMaICD, string pKQCDoan,
            string pMaICDP, string pKQCDoanP, string pDienBien, string pMaDV, string pMaPhong, string pSoGiuong,
            string pMaXT, string pIDDienBien, string pThangHT, string pThangLV,
            string pMaYHCT, string pTenYHCT, string pMa_Giuong, string pChamSoc, string pHb, string pFIO2, string giai_doan_benh, string nhom_mau)
        {
            string strSQL;
            string strTblQtDt, strTblBNNT, strTblTTC;

            // Stays false unless every statement and the commit succeed.
            bool blnRet = false;

            // The result of CheckKetChuyen for strThang decides which table set receives the
            // writes. False selects the tbl_c_ names held by oTableName; true selects the tbl_s_
            // names. The blood-group statement further down does not follow this choice and always
            // targets current.dmbenhnhan.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                strTblQtDt = oTableName.tbl_c_qtdieutri;
                strTblBNNT = oTableName.tbl_c_bnnoitru;
                strTblTTC = oTableName.tbl_c_ttcon;
            }
            else
            {
                strTblQtDt = oTableName.tbl_s_qtdieutri;
                strTblBNNT = oTableName.tbl_s_bnnoitru;
                strTblTTC = oTableName.tbl_s_ttcon;
            }

            // The new transaction is stored in the class field trans. Each command below sets
            // Transaction to it, so the statements and the log entry succeed or are undone
            // together.
            trans = bsConn.BeginTransaction();
            try
            {
                //---thêm diễn biến (chỉnh sửa trong ngày)
                strSQL = "insert into " + strTblQtDt + "(mabn,maba,makb,manv, ngaygio, mach,huyetap,nhietdo,nhiptho, chieucao, cannang,  maicd,kqcdoan,maicdp,kqcdoanp, maxt, dienbien, madv, maphong, sogiuong, mahsba, iddienbien, thangkt, namkt, ma_giuong, chamsoc, mayhct, tenyhct, hb, fio2, giai_doan_benh) " +
                        " values (:mabn, :maba,:makb, :manv, :ngay,:mach,:huyetap,:nhietdo,:nhiptho, :chieucao, :cannang,  " +
                        " :maicd,:kqcdoan,:maicdp,:kqcdoanp, :maxt, :dienbien, :madv, :maphong, :sogiuong, :mahsba, " +
                        " :iddienbien, :thangkt, :namkt, :ma_giuong, :chamsoc, :mayhct, :tenyhct, :hb, :fio2, :giai_doan_benh)";
                // Parameters are bound by their :name placeholders, so the order of the Add calls
                // need not follow the column list. thangkt and namkt are filled from the adapter's
                // strThang and strNam rather than from arguments, so the row is stamped with the
                // period the adapter is set to.
                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":ngay", NpgsqlDbType.Timestamp).Value = pNgay;
                cmd.Parameters.Add(":mach", NpgsqlDbType.Numeric).Value = pMach;
                cmd.Parameters.Add(":huyetap", NpgsqlDbType.Varchar).Value = pHuyetAp;
                cmd.Parameters.Add(":nhietdo", NpgsqlDbType.Numeric).Value = pNhietDo;
                cmd.Parameters.Add(":nhiptho", NpgsqlDbType.Numeric).Value = pNhipTho;
                cmd.Parameters.Add(":chieucao", NpgsqlDbType.Numeric).Value = pChieuCao;
                cmd.Parameters.Add(":cannang", NpgsqlDbType.Numeric).Value = pCanNang;
                cmd.Parameters.Add(":maicd", NpgsqlDbType.Varchar).Value = pMaICD;
                cmd.Parameters.Add(":kqcdoan", NpgsqlDbType.Varchar).Value = pKQCDoan;
                cmd.Parameters.Add(":maicdp", NpgsqlDbType.Varchar).Value = pMaICDP;
                cmd.Parameters.Add(":kqcdoanp", NpgsqlDbType.Varchar).Value = pKQCDoanP;
                cmd.Parameters.Add(":maxt", NpgsqlDbType.Varchar).Value = pMaXT;
                cmd.Parameters.Add(":dienbien", NpgsqlDbType.Varchar).Value = pDienBien;
                cmd.Parameters.Add(":madv", NpgsqlDbType.Varchar).Value = pMaDV;
                cmd.Parameters.Add(":maphong", NpgsqlDbType.Varchar).Value = pMaPhong;
                cmd.Parameters.Add(":sogiuong", NpgsqlDbType.Varchar).Value = pSoGiuong;
                cmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA;
                cmd.Parameters.Add(":iddienbien", NpgsqlDbType.Varchar).Value = pIDDienBien;
                cmd.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = strThang;
                cmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = strNam;
                cmd.Parameters.Add(":ma_giuong", NpgsqlDbType.Varchar).Value = pMa_Giuong;
                cmd.Parameters.Add(":chamsoc", NpgsqlDbType.Varchar).Value = pChamSoc;
                cmd.Parameters.Add(":mayhct", NpgsqlDbType.Varchar).Value = pMaYHCT;
                cmd.Parameters.Add(":tenyhct", NpgsqlDbType.Varchar).Value = pTenYHCT;
                // Unlike the other values, hb, fio2 and giai_doan_benh go through AddWithValue, so
                // their database type is inferred from the string values instead of being declared
                // as Varchar.
                cmd.Parameters.AddWithValue(":hb", pHb);
                cmd.Parameters.AddWithValue(":fio2", pFIO2);
                cmd.Parameters.AddWithValue(":giai_doan_benh", giai_doan_benh);
                cmd.Transaction = trans;
                cmd.ExecuteNonQuery();

                //---cập nhật tbl bệnh nhân nội trú
                strSQL = "update " + strTblBNNT + " set " +
                        "    mach = :mach, " +
                        "    huyetap = :huyetap, " +
                        "   nhiptho = :nhiptho, " +
                        "   nhietdo = :nhietdo, " +
                        "   chieucao = :chieucao, " +
                        "   cannang = :cannang, " +
                        "   maicd   = :maicd,   " +
                        "   kqcdoan = :kqcdoan,   " +
                        "   maicdp  = :maicdp,   " +
                        "   kqcdoanp = :kqcdoanp,  " +
                        "   ngaykcb  = :ngaygio,  " +
                        "   maxt = :maxt,   " +
                        "   dienbien = :dienbien,   " +
                        "   maphong = :maphong,   " +
                        "   sogiuong = :sogiuong,   " +
                        "   iddienbien = :iddienbien,   " +
                        "   manv = :manv,   " +
                        "   mayhct = :mayhct,   " +
                        "   tenyhct = :tenyhct,   " +
                        "   chamsoc = :chamsoc,   " +
                        //---cập nhật ngayvao, ngayvv
                        "   ngayvao = CASE WHEN ngayvao is null THEN ngayvv ELSE ngayvao END " +
                        " where mabn = :mabn and maba = :maba and makb = :makb ";

                // Updates every inpatient row for this mabn, maba and makb, with no iddienbien
                // filter, so the new entry becomes the one those rows point to. ngayvao is filled
                // from ngayvv only when it is null; an existing ngayvao is kept. ma_giuong, hb,
                // fio2, giai_doan_benh and madv are not copied into this table.
                NpgsqlCommand cmdBN = new NpgsqlCommand(strSQL, bsConn);

                cmdBN.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmdBN.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmdBN.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmdBN.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                cmdBN.Parameters.Add(":mach", NpgsqlDbType.Numeric).Value = pMach;
                cmdBN.Parameters.Add(":huyetap", NpgsqlDbType.Varchar).Value = pHuyetAp;
                cmdBN.Parameters.Add(":nhiptho", NpgsqlDbType.Numeric).Value = pNhipTho;
                cmdBN.Parameters.Add(":nhietdo", NpgsqlDbType.Numeric).Value = pNhietDo;
                cmdBN.Parameters.Add(":chieucao", NpgsqlDbType.Numeric).Value = pChieuCao;
                cmdBN.Parameters.Add(":cannang", NpgsqlDbType.Numeric).Value = pCanNang;
                cmdBN.Parameters.Add(":maicd", NpgsqlDbType.Varchar).Value = pMaICD;
                cmdBN.Parameters.Add(":kqcdoan", NpgsqlDbType.Varchar).Value = pKQCDoan;
                cmdBN.Parameters.Add(":maicdp", NpgsqlDbType.Varchar).Value = pMaICDP;
                cmdBN.Parameters.Add(":kqcdoanp", NpgsqlDbType.Varchar).Value = pKQCDoanP;
                cmdBN.Parameters.Add(":ngaygio", NpgsqlDbType.Timestamp).Value = pNgay;
                cmdBN.Parameters.Add(":maxt", NpgsqlDbType.Varchar).Value = pMaXT;
                cmdBN.Parameters.Add(":dienbien", NpgsqlDbType.Varchar).Value = pDienBien;
                cmdBN.Parameters.Add(":maphong", NpgsqlDbType.Varchar).Value = pMaPhong;
                cmdBN.Parameters.Add(":sogiuong", NpgsqlDbType.Varchar).Value = pSoGiuong;
                cmdBN.Parameters.Add(":iddienbien", NpgsqlDbType.Varchar).Value = pIDDienBien;
                cmdBN.Parameters.Add(":mayhct", NpgsqlDbType.Varchar).Value = pMaYHCT;
                cmdBN.Parameters.Add(":tenyhct", NpgsqlDbType.Varchar).Value = pTenYHCT;
                cmdBN.Parameters.Add(":chamsoc", NpgsqlDbType.Varchar).Value = pChamSoc;

                cmdBN.Transaction = trans;

                cmdBN.ExecuteNonQuery();

                //---cập nhật bệnh án
                strSQL = "update " + strTblTTC + " set " +
                        "    maicd   = :maicd,   " +
                        "    kqcdoan = :kqcdoan,   " +
                        "    mayhct   = :mayhct,    " +
                        "    tenyhct = :tenyhct,   " +
                        "    maicdp  = :maicdp,   " +
                        "    kqcdoanp = :kqcdoanp,   " +
                        "    iddienbien = :iddienbien,   " +
                        "    manv = :manv " +
                        " where mabnme = :mabn and mabame = :maba " +
                        " and COALESCE(loaitt,0) = 1";

                // Copies the diagnosis codes and text, manv and iddienbien onto tbl_*_ttcon rows
                // linked through mabnme and mabame. COALESCE makes a null loaitt count as 0, so
                // only rows with loaitt exactly 1 change. When no row matches, the statement
                // changes nothing and the save goes on.
                NpgsqlCommand cmdTTC = new NpgsqlCommand(strSQL, bsConn);

                cmdTTC.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmdTTC.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmdTTC.Parameters.Add(":maicd", NpgsqlDbType.Varchar).Value = pMaICD;
                cmdTTC.Parameters.Add(":kqcdoan", NpgsqlDbType.Varchar).Value = pKQCDoan;
                cmdTTC.Parameters.Add(":maicdp", NpgsqlDbType.Varchar).Value = pMaICDP;
                cmdTTC.Parameters.Add(":kqcdoanp", NpgsqlDbType.Varchar).Value = pKQCDoanP;
                cmdTTC.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                cmdTTC.Parameters.Add(":mayhct", NpgsqlDbType.Varchar).Value = pMaYHCT;
                cmdTTC.Parameters.Add(":tenyhct", NpgsqlDbType.Varchar).Value = pTenYHCT;
                cmdTTC.Parameters.Add(":iddienbien", NpgsqlDbType.Varchar).Value = pIDDienBien;

                cmdTTC.Transaction = trans;

                cmdTTC.ExecuteNonQuery();

                // Update nhom mau
                strSQL = @" UPDATE current.dmbenhnhan SET " +
                                   "    nhom_mau   = :nhom_mau " +
                                   "  where mabn = :mabn " ;

                // Blood group is written by mabn alone, so it applies to the patient across every
                // record, not just this maba. The value is bound unchanged through AddWithValue.
                NpgsqlCommand cmdBNhom = new NpgsqlCommand(strSQL, bsConn);

                cmdBNhom.Parameters.AddWithValue(":mabn", pMaBN);
                cmdBNhom.Parameters.AddWithValue(":nhom_mau", nhom_mau);

                cmdBNhom.Transaction = trans;

                cmdBNhom.ExecuteNonQuery();                
                //---ghi nhật ký
                if (pThangHT != pThangLV)
                {
                    ClsOtherMethods.GhiNhatKy(
                    strTaiKhoan, strTenMay, "Thay đổi diễn biến", "",
                    "10", "[Mã BA: " + pMaBA + "] ", trans);
                }
                // Commit comes last, so a failure in any of the four statements or the log call
                // leaves nothing written.
                trans.Commit();
                blnRet = true;
            }
            catch (Exception ex)
            {
                // Rollback discards the inserted row too, even when only a later update failed.
                // The exception is shown to the user and not rethrown.
                trans.Rollback();
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu", ex);
                blnRet = false;
            }

            return blnRet;
        }

        /// <summary>
        /// Rewrites an existing entry found by maba, mabn and iddienbien, then refreshes the
        /// related rows and may propagate diagnosis fields through updateIDDienBien. After a
        /// rollback the exception is rethrown, so this method returns only true and callers must
        /// catch. Text values bound for the first two statements turn null into an empty string.
        /// </summary>
        public bool UpdateDienBien(string pMaBN, string pMaBA, string pMaKB,
            string pMaNV, DateTime pNgay, decimal pMach, string pHuyetAp, decimal pNhietDo,
            decimal pNhipTho, decimal pChieuCao, decimal pCanNang, string pMaICD, string pKQCDoan,
            string pMaICDP, string pKQCDoanP, string pDienBien, string pMaDV, string pMaPhong, string pSoGiuong,
            string pMaXT, string pIDDienBien, string pThangHT, string pThangLV,
            string pMaYHCT, string pTenYHCT, string pMa_Giuong, string pChamSoc, string pHb, string pFIO2, string giai_doan_benh, string nhom_mau)
        {
            string strSQL;
            string strTblQtDt, strTblBNNT, strTblTTC;

            bool blnRet = false;

            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                strTblQtDt = oTableName.tbl_c_qtdieutri;
                strTblBNNT = oTableName.tbl_c_bnnoitru;
                strTblTTC = oTableName.tbl_c_ttcon;
            }
            else
            {
                strTblQtDt = oTableName.tbl_s_qtdieutri;
                strTblBNNT = oTableName.tbl_s_bnnoitru;
                strTblTTC = oTableName.tbl_s_ttcon;
            }

            // The transaction is opened before the try block, so a failure in BeginTransaction is
            // not handled here.
            trans = bsConn.BeginTransaction();

            //---cập nhật qua trinh dieu tri
            try
            {
                // The entry row is matched on maba, mabn and iddienbien; makb is not part of this
                // filter. ngaygio is overwritten too, so an edit can move the entry's time. If no
                // row matches, nothing changes here and the later statements still run.
                strSQL = "update " + strTblQtDt + " set " +
                        "        mach = :mach," +
                        "        huyetap = :huyetap," +
                        "       nhiptho = :nhiptho," +
                        "       nhietdo = :nhietdo," +
                        "       chieucao = :chieucao," +
                        "       cannang = :cannang," +
                        "       maicd   = :maicd," +
                        "         kqcdoan = :kqcdoan," +
                        "        maicdp  = :maicdp," +
                        "        kqcdoanp = :kqcdoanp," +
                        "       manv = :manv," +
                        "        maxt = :maxt," +
                        "        dienbien = :dienbien," +
                        "        maphong = :maphong," +
                        "        sogiuong = :sogiuong," +
                        "        ma_giuong = :ma_giuong," +
                        "        chamsoc = :chamsoc," +
                        "        mayhct = :mayhct," +
                        "        tenyhct = :tenyhct," +
                        "        hb = :hb," +
                        "        fio2 = :fio2," +
                        "        giai_doan_benh = :giai_doan_benh," +
                        "        ngaygio = :ngaygio " +
                        " where maba = :maba " +
                        "        AND mabn = :mabn" +
                        "        AND iddienbien = :iddienbien ";

                NpgsqlCommand cmdDD = new NpgsqlCommand(strSQL, bsConn);

                cmdDD.Parameters.Add(":mach", NpgsqlDbType.Numeric).Value = pMach;
                // The ?? "" pattern stores an empty string where an argument is null, for each
                // text field of this statement and the next. The decimal and DateTime values
                // cannot be null and are bound as given.
                cmdDD.Parameters.Add(":huyetap", NpgsqlDbType.Varchar).Value = pHuyetAp ?? "";
                cmdDD.Parameters.Add(":nhiptho", NpgsqlDbType.Numeric).Value = pNhipTho;
                cmdDD.Parameters.Add(":nhietdo", NpgsqlDbType.Numeric).Value = pNhietDo;
                cmdDD.Parameters.Add(":chieucao", NpgsqlDbType.Numeric).Value = pChieuCao;
                cmdDD.Parameters.Add(":cannang", NpgsqlDbType.Numeric).Value = pCanNang;
                cmdDD.Parameters.Add(":maicd", NpgsqlDbType.Varchar).Value = pMaICD ?? "";
                cmdDD.Parameters.Add(":kqcdoan", NpgsqlDbType.Varchar).Value = pKQCDoan ?? "";
                cmdDD.Parameters.Add(":maicdp", NpgsqlDbType.Varchar).Value = pMaICDP ?? "";
                // Single quotes are removed from kqcdoanp, dienbien and chamsoc before storing, so
                // a text such as a'b is saved as ab. The other text fields keep their quotes.
                cmdDD.Parameters.Add(":kqcdoanp", NpgsqlDbType.Varchar).Value = (pKQCDoanP ?? "").Replace("'", "");
                cmdDD.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV ?? "";
                cmdDD.Parameters.Add(":maxt", NpgsqlDbType.Varchar).Value = pMaXT ?? "";
                cmdDD.Parameters.Add(":dienbien", NpgsqlDbType.Varchar).Value = (pDienBien ?? "").Replace("'", "");
                cmdDD.Parameters.Add(":maphong", NpgsqlDbType.Varchar).Value = pMaPhong ?? "";
                cmdDD.Parameters.Add(":sogiuong", NpgsqlDbType.Varchar).Value = pSoGiuong ?? "";
                cmdDD.Parameters.Add(":ma_giuong", NpgsqlDbType.Varchar).Value = pMa_Giuong ?? "";
                cmdDD.Parameters.Add(":chamsoc", NpgsqlDbType.Varchar).Value = (pChamSoc ?? "").Replace("'", "");
                cmdDD.Parameters.Add(":mayhct", NpgsqlDbType.Varchar).Value = pMaYHCT ?? "";
                cmdDD.Parameters.Add(":tenyhct", NpgsqlDbType.Varchar).Value = pTenYHCT ?? "";
                cmdDD.Parameters.Add(":hb", NpgsqlDbType.Varchar).Value = pHb ?? "";
                cmdDD.Parameters.Add(":fio2", NpgsqlDbType.Varchar).Value = pFIO2 ?? "";
                cmdDD.Parameters.Add(":giai_doan_benh", NpgsqlDbType.Varchar).Value = giai_doan_benh ?? "";
                cmdDD.Parameters.Add(":ngaygio", NpgsqlDbType.Timestamp).Value = pNgay;
                cmdDD.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA ?? "";
                cmdDD.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN ?? "";
                cmdDD.Parameters.Add(":iddienbien", NpgsqlDbType.Varchar).Value = pIDDienBien ?? "";

                cmdDD.Transaction = trans;

                cmdDD.ExecuteNonQuery();

                //và trong bệnh nhân nội trú

                strSQL = "update " + strTblBNNT + " set " +
                            "        mach = :mach," +
                            "        huyetap = :huyetap," +
                            "       nhiptho = :nhiptho," +
                            "       nhietdo = :nhietdo," +
                            "       chieucao = :chieucao," +
                            "       cannang = :cannang," +
                            "       maicd   = :maicd," +
                            "         kqcdoan = :kqcdoan," +
                            "        maicdp  = :maicdp," +
                            "        kqcdoanp = :kqcdoanp," +
                            "       mayhct  = :mayhct," +
                            "        tenyhct = :tenyhct," +
                            "       maxt = :maxt," +
                            "        dienbien = :dienbien," +
                            "        maphong = :maphong," +
                            "        sogiuong = :sogiuong," +
                            "        chamsoc = :chamsoc, " +
                            " ngaykcb  = :ngaygio, iddienbien = :iddienbien, " +
                            " manv = :manv " +
                            " where maba = :maba " +
                            "        AND mabn = :mabn" +
                            "        AND makb = :makb" +
                            "        AND iddienbien = :iddienbien ";

                // The inpatient row changes only while its iddienbien still equals this entry's
                // id. Editing an older entry therefore leaves alone a row that already points to a
                // newer one. iddienbien is written back with the same value it was matched on, so
                // the link is kept.
                NpgsqlCommand cmdBN = new NpgsqlCommand(strSQL, bsConn);

                cmdBN.Parameters.Add(":mach", NpgsqlDbType.Numeric).Value = pMach;
                cmdBN.Parameters.Add(":huyetap", NpgsqlDbType.Varchar).Value = pHuyetAp ?? "";
                cmdBN.Parameters.Add(":nhiptho", NpgsqlDbType.Numeric).Value = pNhipTho;
                cmdBN.Parameters.Add(":nhietdo", NpgsqlDbType.Numeric).Value = pNhietDo;
                cmdBN.Parameters.Add(":chieucao", NpgsqlDbType.Numeric).Value = pChieuCao;
                cmdBN.Parameters.Add(":cannang", NpgsqlDbType.Numeric).Value = pCanNang;
                cmdBN.Parameters.Add(":maicd", NpgsqlDbType.Varchar).Value = pMaICD ?? "";
                cmdBN.Parameters.Add(":kqcdoan", NpgsqlDbType.Varchar).Value = pKQCDoan ?? "";
                cmdBN.Parameters.Add(":maicdp", NpgsqlDbType.Varchar).Value = pMaICDP ?? "";
                cmdBN.Parameters.Add(":kqcdoanp", NpgsqlDbType.Varchar).Value = (pKQCDoanP ?? "").Replace("'", "");
                cmdBN.Parameters.Add(":mayhct", NpgsqlDbType.Varchar).Value = pMaYHCT ?? "";
                cmdBN.Parameters.Add(":tenyhct", NpgsqlDbType.Varchar).Value = pTenYHCT ?? "";
                cmdBN.Parameters.Add(":maxt", NpgsqlDbType.Varchar).Value = pMaXT ?? "";
                cmdBN.Parameters.Add(":dienbien", NpgsqlDbType.Varchar).Value = (pDienBien ?? "").Replace("'", "");
                cmdBN.Parameters.Add(":maphong", NpgsqlDbType.Varchar).Value = pMaPhong ?? "";
                cmdBN.Parameters.Add(":sogiuong", NpgsqlDbType.Varchar).Value = pSoGiuong ?? "";
                cmdBN.Parameters.Add(":chamsoc", NpgsqlDbType.Varchar).Value = (pChamSoc ?? "").Replace("'", "");
                cmdBN.Parameters.Add(":ngaygio", NpgsqlDbType.Timestamp).Value = pNgay;
                cmdBN.Parameters.Add(":iddienbien", NpgsqlDbType.Varchar).Value = pIDDienBien ?? "";
                cmdBN.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV ?? "";
                cmdBN.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA ?? "";
                cmdBN.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN ?? "";
                cmdBN.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB ?? "";

                cmdBN.Transaction = trans;

                cmdBN.ExecuteNonQuery();

                //---cập nhật bệnh án
                strSQL = "update " + strTblTTC + " set " +
                        "    maicd   = :maicd,   " +
                        "    kqcdoan = :kqcdoan,   " +
                        "    mayhct   = :mayhct,    " +
                        "    tenyhct = :tenyhct,   " +
                        "    maicdp  = :maicdp,   " +
                        "    kqcdoanp = :kqcdoanp,   " +
                        "    iddienbien = :iddienbien,   " +
                        "    manv = :manv " +
                        " where mabnme = :mabn and mabame = :maba " +
                        " and COALESCE(loaitt,0) = 1";

                // Same statement and filter as in the insert path. Here the values are bound
                // without the null-to-empty and quote-removal steps used above, so this table can
                // receive nulls and quotes where the other two received cleaned text.
                NpgsqlCommand cmdTTC = new NpgsqlCommand(strSQL, bsConn);

                cmdTTC.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmdTTC.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmdTTC.Parameters.Add(":maicd", NpgsqlDbType.Varchar).Value = pMaICD;
                cmdTTC.Parameters.Add(":kqcdoan", NpgsqlDbType.Varchar).Value = pKQCDoan;
                cmdTTC.Parameters.Add(":maicdp", NpgsqlDbType.Varchar).Value = pMaICDP;
                cmdTTC.Parameters.Add(":kqcdoanp", NpgsqlDbType.Varchar).Value = pKQCDoanP;
                cmdTTC.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                cmdTTC.Parameters.Add(":mayhct", NpgsqlDbType.Varchar).Value = pMaYHCT;
                cmdTTC.Parameters.Add(":tenyhct", NpgsqlDbType.Varchar).Value = pTenYHCT;
                cmdTTC.Parameters.Add(":iddienbien", NpgsqlDbType.Varchar).Value = pIDDienBien;

                cmdTTC.Transaction = trans;

                cmdTTC.ExecuteNonQuery();
                // Update nhom mau
                strSQL = @" UPDATE current.dmbenhnhan SET " +
                                   "    nhom_mau   = :nhom_mau " +
                                   "  where mabn = :mabn ";

                // As in the insert path, blood group is set for the patient by mabn only, in
                // current.dmbenhnhan.
                NpgsqlCommand cmdBNhom = new NpgsqlCommand(strSQL, bsConn);

                cmdBNhom.Parameters.AddWithValue(":mabn", pMaBN);
                cmdBNhom.Parameters.AddWithValue(":nhom_mau", nhom_mau);

                cmdBNhom.Transaction = trans;

                cmdBNhom.ExecuteNonQuery();

                // Prefixing "0" turns an empty or null setting into "0", which gives 0, and "2"
                // into "02", which gives 2. A non-numeric value, or one beyond Int16, makes
                // Convert.ToInt16 throw, and the whole save rolls back. Zero or a negative value
                // skips the propagation step.
                int capnhat_dienbien = Convert.ToInt16("0" + ClsThamSo.GetThamSo("nt.capnhat_dienbien"));
                // The pcchandoan setting is used only inside updateIDDienBien, to join the main
                // and secondary diagnosis text for current.chungtu.
                string phancach = ClsThamSo.GetThamSo("pcchandoan");

                if (capnhat_dienbien > 0)
                {
                    updateIDDienBien(capnhat_dienbien, phancach, pMaBN, pMaBA, pMaKB,
                        pMaNV, pMaICD, pKQCDoan, pMaICDP, pKQCDoanP, pMaYHCT, pTenYHCT, pIDDienBien, trans);
                }

                //---ghi nhật ký
                ClsOtherMethods.GhiNhatKy(
                    strTaiKhoan, strTenMay, "Chỉnh diễn biến", "",
                    "10", "[Mã BA: " + pMaBA + "]", trans);

                trans.Commit();
                blnRet = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                // The exception goes to the caller after the rollback, so the false initial value
                // of blnRet is never returned.
                throw ex;
            }
            return blnRet;
        }

        /// <summary>
        /// Copies the edited diagnosis fields onto current.chidinhcls and current.chungtu rows tied
        /// to the same iddienbien, skipping rows whose xoa is set. These tables are fixed in schema
        /// current and do not follow the CheckKetChuyen table choice. The commands enlist in the
        /// class field trans, the transaction opened by UpdateDienBien. Any exception goes back to
        /// that method, which rolls everything back.
        /// </summary>
        private void updateIDDienBien(int capnhat_dienbien, string phancach, string mabn, string maba, string makb,
            string manv, string maicd, string kqcdoan, string maicdp, string kqcdoanp, string mayhct, string tenyhct, string iddienbien, NpgsqlTransaction ptrans)
        {
            string strSQL;
            string kqcld;
            string dath = "0";
            // capnhat_dienbien 1 gives the list "0", so only rows whose flag is 0 or null change.
            // Any other value that reaches here, which means 2 or more, gives "0,1" and also takes
            // rows flagged 1. The list is one of these two fixed literals and is spliced into both
            // IN clauses.
            if (capnhat_dienbien.Equals(1))
            {
                dath = "0";
            }
            else
            {
                dath = "0,1";
            }

            try
            {
                strSQL = @"";
                // chidinhcls rows are matched on mabn, maba, makb and iddienbien. A null dath or
                // xoa counts as 0 through COALESCE, so unflagged rows are included.
                strSQL += " UPDATE CURRENT.chidinhcls ";
                strSQL += " SET    manv = :manv, ";
                strSQL += "        maicd = :maicd, ";
                strSQL += "        kqcdoan = :kqcdoan, ";
                strSQL += "        maicdp = :maicdp, ";
                strSQL += "        kqcdoanp = :kqcdoanp, ";
                strSQL += "        mayhct = :mayhct, ";
                strSQL += "        tenyhct = :tenyhct ";
                strSQL += " WHERE  mabn = :mabn ";
                strSQL += "        AND maba = :maba ";
                strSQL += "        AND makb = :makb ";
                strSQL += "        AND iddienbien = :iddienbien ";
                strSQL += "        AND COALESCE(chidinhcls.dath, 0) IN (" + dath + ")";
                strSQL += "        AND COALESCE(chidinhcls.xoa, 0) = 0 ";

                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);

                cmd.Parameters.AddWithValue(":mabn", mabn);
                cmd.Parameters.AddWithValue(":maba", maba);
                cmd.Parameters.AddWithValue(":makb", makb);
                cmd.Parameters.AddWithValue(":manv", manv);
                cmd.Parameters.AddWithValue(":maicd", maicd);
                cmd.Parameters.AddWithValue(":kqcdoan", kqcdoan);
                cmd.Parameters.AddWithValue(":maicdp", maicdp);
                cmd.Parameters.AddWithValue(":kqcdoanp", kqcdoanp);
                cmd.Parameters.AddWithValue(":iddienbien", iddienbien);
                cmd.Parameters.AddWithValue(":mayhct", mayhct);
                cmd.Parameters.AddWithValue(":tenyhct", tenyhct);
                cmd.Parameters.AddWithValue(":dath", dath);

                cmd.Transaction = trans;

                cmd.ExecuteNonQuery();

                strSQL = "";
                // chungtu rows are matched on makh, which is bound to maba, plus mabn and
                // iddienbien. makb is not part of this match. dain is filtered with the same list
                // as dath.
                strSQL += " UPDATE CURRENT.chungtu ";
                strSQL += " SET    manv = :manv, ";
                strSQL += "        maicd = :maicd, ";
                strSQL += "        kqcdoan = :kqcdoan, ";
                strSQL += "        maicdp = :maicdp, ";
                strSQL += "        kqcdoanp = :kqcdoanp, ";
                strSQL += "        mayhct = :mayhct, ";
                strSQL += "        tenyhct = :tenyhct ";
                strSQL += " WHERE  mabn = :mabn ";
                strSQL += "        AND makh = :makh ";
                strSQL += "        AND iddienbien = :iddienbien ";
                strSQL += "        AND COALESCE(dain, 0) IN (" + dath + ") ";
                strSQL += "        AND COALESCE(xoa, 0) = 0 ";

                // When the secondary text is exactly "", the main text is used alone; otherwise
                // the two are joined with phancach. For example, kqcdoan "A", phancach "; " and
                // kqcdoanp "B" give "A; B". A null kqcdoanp is not equal to "", so it takes the
                // join branch and yields "A; ".
                kqcld = (kqcdoanp == "" ? kqcdoan : kqcdoan + phancach + kqcdoanp);

                NpgsqlCommand cmdct = new NpgsqlCommand(strSQL, bsConn);

                cmdct.Parameters.AddWithValue(":mabn", mabn);
                cmdct.Parameters.AddWithValue(":makh", maba);
                cmdct.Parameters.AddWithValue(":manv", manv);
                cmdct.Parameters.AddWithValue(":maicd", maicd);
                // In chungtu, kqcdoan receives the joined text kqcld, while kqcdoanp still gets
                // the secondary text on its own. chidinhcls above received the main text unjoined.
                cmdct.Parameters.AddWithValue(":kqcdoan", kqcld);
                cmdct.Parameters.AddWithValue(":maicdp", maicdp);
                cmdct.Parameters.AddWithValue(":kqcdoanp", kqcdoanp);
                cmdct.Parameters.AddWithValue(":mayhct", mayhct);
                cmdct.Parameters.AddWithValue(":tenyhct", tenyhct);
                cmdct.Parameters.AddWithValue(":iddienbien", iddienbien);
                cmdct.Parameters.AddWithValue(":dain", dath);

                cmdct.Transaction = trans;

                cmdct.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The exception is rethrown unchanged to UpdateDienBien's catch, which rolls back
                // the entry and related updates together.
                throw ex;
            }
        }
    }
}
