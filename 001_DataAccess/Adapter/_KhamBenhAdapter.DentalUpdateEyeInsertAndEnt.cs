/*
 * Writes specialist examination records to PostgreSQL tables through Npgsql: a plain update for
 * one exam table, and upsert entry points for two others that ask CheckExist whether a row is
 * already present and then route to an add or an update method. Every statement is built from a
 * table name read from oTableName plus named placeholders, and every value is bound as a typed
 * parameter, Varchar for text and Timestamp for the record date. All commands run on the shared
 * bsConn connection, which must already be open. Failures are caught inside each method and handed
 * to MsgBoxAdv.Error rather than thrown, so callers carry on as if the write had succeeded.
 */
#region System
using System;
using System.Data.Common;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Npgsql;
using NpgsqlTypes;
#endregion
namespace DataAccess.Adapter
{
    public partial class _KhamBenhAdapter : PgFunctions
    {
        #region Mat

        /// <summary>
        /// Overwrites the exam fields of existing rows in the tbl_c_kbrhm table that match the
        /// patient, record and exam codes; it never inserts, so if no row matches, nothing is
        /// written. pThangKT and pNamKT are accepted but no statement in this method refers to
        /// them.
        /// </summary>
        public void UpdateExist_KBRHM(
            string pMaBN,
            string pMaKB,
            string pMaBA,
            string pToanThan,
            string pMaICDCK,
            string pKqcDoanCK,
            string pMotaBenhCK,
            string pMatPhai,
            string pMatThang,
            string pMatTrai,
            string pHamTren,
            string pHong,
            string pHamDuoi,
            string pMoi,
            string pOrang,
            string pCungHam,
            string pVMCung,
            string pVMMem,
            string pTomTat,
            string pThangKT,
            string pNamKT,
            string pMaNV,
            DateTime pNgayBA,
            string pMaHSBA)
        {
            // The table name is concatenated into the SQL text rather than bound, because a table
            // name cannot be a parameter; only the column values below go through parameters.
            string strTableName = oTableName.tbl_c_kbrhm ;
            try
            {
                // The WHERE clause keys on mabn, maba and makb together, so a row is changed only
                // when all three codes match. mahsba is among the SET columns, which means this
                // call can replace the stored mahsba value of the matched row.
                string sSQL = "update " + strTableName + " "
                + "set  toanthan = :toanthan, "
                + "  maicdck = :maicdck, "
                + "  kqcdoanck = :kqcdoanck, "
                + "  motabenhck = :motabenhck, "
                + "  matphai = :matphai, "
                + "  matthang = :matthang, "
                + "  mattrai = :mattrai, "
                + "  hamtren = :hamtren, "
                + "  hong = :hong, "
                + "  hamduoi = :hamduoi, "
                + "  moi = :moi, "
                + "  orang = :orang, "
                + "  cungham = :cungham, "
                + "  vmcung = :vmcung, "
                + "  vmmem = :vmmem, "
                + "  tomtat = :tomtat, "
                + "  manv = :manv, "
                + "  ngayba = :ngayba, "
                + "  mahsba =:mahsba "
                + "where mabn = :mabn AND maba = :maba and "
                + "  makb = :makb ";
                // The command is created on bsConn and executed right away; ExecuteNonQuery needs
                // that connection to be open already, otherwise it throws and the catch below
                // reports it.
                NpgsqlCommand oCommand = new NpgsqlCommand(sSQL, bsConn);
                // Parameters are matched to placeholders by name, so adding them in a different
                // order from the SQL text (keys first here) does not change the binding.
                oCommand.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                oCommand.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                oCommand.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                oCommand.Parameters.Add(":toanthan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pToanThan;
                oCommand.Parameters.Add(":maicdck", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICDCK;
                oCommand.Parameters.Add(":kqcdoanck", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKqcDoanCK;
                oCommand.Parameters.Add(":motabenhck", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMotaBenhCK;
                oCommand.Parameters.Add(":matphai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMatPhai;
                oCommand.Parameters.Add(":matthang", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMatThang;
                oCommand.Parameters.Add(":mattrai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMatTrai;
                oCommand.Parameters.Add(":hamtren", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHamTren;
                oCommand.Parameters.Add(":hong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHong;
                oCommand.Parameters.Add(":hamduoi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHamDuoi;
                oCommand.Parameters.Add(":moi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMoi;
                oCommand.Parameters.Add(":orang", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pOrang;
                oCommand.Parameters.Add(":cungham", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCungHam;
                oCommand.Parameters.Add(":vmcung", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pVMCung;
                oCommand.Parameters.Add(":vmmem", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pVMMem;
                oCommand.Parameters.Add(":tomtat", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTomTat;
                oCommand.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                // The record date is the only non-text column; it is bound as Timestamp, so the
                // DateTime is sent without a time-zone conversion.
                oCommand.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgayBA;
                oCommand.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value  = pMaHSBA;

                // The affected row count is discarded. A WHERE clause that matches zero rows
                // therefore ends the method exactly like a successful update.
                oCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Any exception, from building the command or from the database, stops here: it is
                // reported through MsgBoxAdv.Error and not rethrown, so the caller gets no signal
                // that the update failed.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }

        /// <summary>
        /// Saves an eye examination by choosing between adding a row and updating one, passing all
        /// of its arguments through unchanged and in the same order to AddNew_KBMat or
        /// UpdateExist_KBMat.
        /// </summary>
        public void Insert_KBMat(
            string pMaBN,
            string pMaKB,
            string pMaBA,
            string pToanThan,
            string pMaICDCk,
            string pKqcDoanCk,
            string pMotaBenhCK,
            string pThiLucP,
            string pThiLucT,
            string pThiLucPK,
            string pThiLucTK,
            string pNhanApP,
            string pNhanApT,
            string pNhanApPK,
            string pNhanApTK,
            string pLeDaoP,
            string pLeDaoT,
            string pMiMatP,
            string pMiMatT,
            string pKetMacP,
            string pKetMacT,
            string pMatHotP,
            string pMatHotT,
            string pGiacMacP,
            string pGiacMacT,
            string pCungMacP,
            string pCungMacT,
            string pTienPhongP,
            string pTienPhongT,
            string pMongMatP,
            string pMongMatT,
            string pPhanXaDTP,
            string pPhanXaDTT,
            string pTTTheP,
            string pTTTheT,
            string pTTDichP,
            string pTTDichT,
            string pAnhDTP,
            string pAnhDTT,
            string pNhanCauP,
            string pNhanCauT,
            string pHocMatP,
            string pHocMatT,
            string pDayMatP,
            string pDayMatT,
            string pThiLucRVP,
            string pThiLucRVT,
            string pThiLucRVPK,
            string pThiLucRVTK,
            string pNhanApRVP,
            string pNhanApRVT,
            string pMaNV,
            DateTime pNgayBA,
            string pMaHSBA)
        {
            string strTableName = oTableName.tbl_c_kbmat;
            // The existence test is given the table plus the patient, record and mahsba codes;
            // pMaKB is not part of this check. The test and the write that follows are two
            // separate calls with no transaction around them.
            if (!CheckExist(strTableName, pMaBN, pMaBA, pMaHSBA))
            {
                // No row found for these codes, so a new row is created with every value supplied.
                AddNew_KBMat(pMaBN, pMaKB, pMaBA, pToanThan, pMaICDCk, pKqcDoanCk, pMotaBenhCK, pThiLucP, pThiLucT, pThiLucPK, pThiLucTK, pNhanApP, pNhanApT, pNhanApPK, pNhanApTK, pLeDaoP, pLeDaoT, pMiMatP, pMiMatT, pKetMacP, pKetMacT, pMatHotP, pMatHotT, pGiacMacP, pGiacMacT, pCungMacP, pCungMacT, pTienPhongP, pTienPhongT, 
                    pMongMatP, pMongMatT, pPhanXaDTP, pPhanXaDTT, pTTTheP, pTTTheT, pTTDichP, pTTDichT, pAnhDTP, pAnhDTT, 
                    pNhanCauP, pNhanCauT, pHocMatP, pHocMatT, pDayMatP, pDayMatT, pThiLucRVP, pThiLucRVT, pThiLucRVPK, pThiLucRVTK, 
                    pNhanApRVP, pNhanApRVT, pMaNV, pNgayBA, pMaHSBA);
            }
            else
            {
                // A row already exists, so its fields are overwritten instead of a duplicate being
                // added.
                UpdateExist_KBMat(pMaBN, pMaKB, pMaBA, pToanThan, pMaICDCk, pKqcDoanCk, pMotaBenhCK, pThiLucP, pThiLucT, pThiLucPK, pThiLucTK, pNhanApP, pNhanApT, pNhanApPK, pNhanApTK, pLeDaoP, pLeDaoT, pMiMatP, pMiMatT, pKetMacP, pKetMacT, pMatHotP, pMatHotT, pGiacMacP, pGiacMacT, pCungMacP, pCungMacT, pTienPhongP, pTienPhongT, 
                    pMongMatP, pMongMatT, pPhanXaDTP, pPhanXaDTT, pTTTheP, pTTTheT, pTTDichP, pTTDichT, pAnhDTP, pAnhDTT, 
                    pNhanCauP, pNhanCauT, pHocMatP, pHocMatT, pDayMatP, pDayMatT, pThiLucRVP, pThiLucRVT, pThiLucRVPK, pThiLucRVTK, 
                    pNhanApRVP, pNhanApRVT, pMaNV, pNgayBA, pMaHSBA);
            }
        }
        #endregion
        #region TaiMuiHong
        /// <summary>
        /// Saves an ear, nose and throat examination with the same add-or-update routing as
        /// Insert_KBMat, forwarding every argument in order to AddNew_KBTMH or UpdateExist_KBTMH.
        /// </summary>
        public void Insert_KBTMH(
           string pMaBN,
           string pMaKB,
           string pMaBA,

           string pToanThan,
           string pMaICDCK,
           string pKqcDoanCK,
           string pMotaBenhCK,
           string pMangNhiP,
           string pMangNhiT,
           string pMuiTruoc,
           string pMuiSau,
           string pThanhQuan,
           string pHong,
           string pCoNghiengP,
           string pCoNghiengT,
           string pKQToanThan,

           string pMaNV,
           DateTime pNgayBA,
           string pMaHSBA)
        {
            string strTableName = oTableName.tbl_c_kbtmh;
            // Same check as for the eye exam: table, patient, record and mahsba codes decide which
            // branch runs; the exam code pMaKB plays no part in the choice.
            if (!CheckExist(strTableName, pMaBN, pMaBA, pMaHSBA))
            {
                AddNew_KBTMH(pMaBN, pMaKB, pMaBA, pToanThan, pMaICDCK, pKqcDoanCK, pMotaBenhCK, pMangNhiP, pMangNhiT, pMuiTruoc, pMuiSau,
                    pThanhQuan, pHong, pCoNghiengP, pCoNghiengT, pKQToanThan, pMaNV, pNgayBA, pMaHSBA);
            }
            else
            {
                UpdateExist_KBTMH(pMaBN, pMaKB, pMaBA, pToanThan, pMaICDCK, pKqcDoanCK, pMotaBenhCK, pMangNhiP, pMangNhiT, pMuiTruoc, pMuiSau,
                   pThanhQuan, pHong, pCoNghiengP, pCoNghiengT, pKQToanThan, pMaNV, pNgayBA, pMaHSBA);
            }
        }

        /// <summary>
        /// Inserts one new row into tbl_c_kbtmh holding all the exam fields plus the month and year
        /// values held by the adapter. Insert_KBTMH calls it only after CheckExist found no row,
        /// but the method itself does no check, so a direct call can add a second row for the same
        /// codes.
        /// </summary>
        public void AddNew_KBTMH(
            string pMaBN,
            string pMaKB,
            string pMaBA,

            string pToanThan,
            string pMaICDCK,
            string pKqcDoanCK,
            string pMotaBenhCK,
            string pMangNhiP,
            string pMangNhiT,
            string pMuiTruoc,
            string pMuiSau,
            string pThanhQuan,
            string pHong,
            string pCoNghiengP,
            string pCoNghiengT,
            string pKQToanThan,

            string pMaNV,
            DateTime pNgayBA,
            string pMaHSBA)
        {
            string strTableName = oTableName.tbl_c_kbtmh;
            try
            {
                // The column list and the values list must stay in the same order and length: 21
                // columns map to 21 placeholders, and adding a field means editing both lists and
                // binding one more parameter.
                string sSQL =
                     "insert into " + strTableName
                     + "(mabn, makb, maba, toanthan, maicdck, kqcdoanck, motabenhck, mangnhip, mangnhit, muitruoc, muisau, thanhquan, hong, conghiengp, conghiengt, kqtoanthan, manv, ngayba, mahsba, thangkt, namkt) "
                     + " values (:mabn, :makb, :maba, :toanthan, :maicdck, :kqcdoanck, :motabenhck, :mangnhip, :mangnhit, :muitruoc, :muisau, :thanhquan, :hong, :conghiengp, :conghiengt, :kqtoanthan, :manv, :ngayba, :mahsba, :thangkt, :namkt)";
                NpgsqlCommand oCommand = new NpgsqlCommand(sSQL, bsConn);
                oCommand.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                oCommand.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                oCommand.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                oCommand.Parameters.Add(":toanthan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pToanThan;
                oCommand.Parameters.Add(":maicdck", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICDCK;
                oCommand.Parameters.Add(":kqcdoanck", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKqcDoanCK;
                oCommand.Parameters.Add(":motabenhck", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMotaBenhCK;
                oCommand.Parameters.Add(":mangnhip", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMangNhiP;
                oCommand.Parameters.Add(":mangnhit", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMangNhiT;
                oCommand.Parameters.Add(":muitruoc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMuiTruoc;
                oCommand.Parameters.Add(":muisau", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMuiSau;
                oCommand.Parameters.Add(":thanhquan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThanhQuan;
                oCommand.Parameters.Add(":hong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHong;
                oCommand.Parameters.Add(":conghiengp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCoNghiengP;
                oCommand.Parameters.Add(":conghiengt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCoNghiengT;
                oCommand.Parameters.Add(":kqtoanthan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKQToanThan;

                oCommand.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                oCommand.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgayBA;
                oCommand.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;
                // thangkt and namkt come from the class-level strThang and strNam fields, not from
                // arguments, so whatever those fields hold at the moment of the call is what is
                // stored.
                oCommand.Parameters.Add(":thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang;
                oCommand.Parameters.Add(":namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strNam;
                // The row count is not read; a failed insert surfaces only as an exception, which
                // the catch below reports through MsgBoxAdv.Error.
                oCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Errors are swallowed after being reported, so Insert_KBTMH and its callers
                // continue normally even when no row was written.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }

        /// <summary>
        /// Overwrites the exam fields of existing tbl_c_kbtmh rows matching the patient, record and
        /// exam codes. Unlike AddNew_KBTMH it does not set thangkt or namkt, so those columns keep
        /// the values written when the row was first inserted.
        /// </summary>
        public void UpdateExist_KBTMH(
           string pMaBN,
           string pMaKB,
           string pMaBA,
                
            string pToanThan,
            string pMaICDCK,
            string pKqcDoanCK,
            string pMotaBenhCK,
            string pMangNhiP,
            string pMangNhiT,
            string pMuiTruoc,
            string pMuiSau,
            string pThanhQuan,
            string pHong,
            string pCoNghiengP,
            string pCoNghiengT,
            string pKQToanThan,

            string pMaNV,
            DateTime pNgayBA,
            string pMaHSBA)
        {
            string strTableName = oTableName.tbl_c_kbtmh;
            try
            {
                // SET lists the same exam columns the insert writes, minus thangkt and namkt; the
                // row is picked by mabn, maba and makb, while mahsba is rewritten like any other
                // field.
                string sSQL = "update " + strTableName + " "
                + "set  toanthan = :toanthan, "
                + "  maicdck = :maicdck, "
                + "  kqcdoanck = :kqcdoanck, "
                + "  motabenhck = :motabenhck, "
                + "  mangnhip = :mangnhip, "
                + "  mangnhit = :mangnhit, "
                + "  muitruoc = :muitruoc, "
                + "  muisau = :muisau, "
                + "  thanhquan = :thanhquan, "
                + "  hong = :hong, "
                + "  conghiengp = :conghiengp, "
                + "  conghiengt = :conghiengt, "
                + "  kqtoanthan = :kqtoanthan, "

                + "  manv = :manv, "
                + "  ngayba = :ngayba, "
                + "  mahsba =:mahsba "
                + "where mabn = :mabn AND maba = :maba and "
                + "  makb = :makb ";
                // Runs on the shared bsConn connection, which must already be open; parameters are
                // then bound by name, so their order here does not have to follow the SQL text.
                NpgsqlCommand oCommand = new NpgsqlCommand(sSQL, bsConn);
                oCommand.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                oCommand.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                oCommand.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                oCommand.Parameters.Add(":toanthan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pToanThan;
                oCommand.Parameters.Add(":maicdck", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICDCK;
                oCommand.Parameters.Add(":kqcdoanck", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKqcDoanCK;
                oCommand.Parameters.Add(":motabenhck", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMotaBenhCK;
                oCommand.Parameters.Add(":mangnhip", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMangNhiP;
                oCommand.Parameters.Add(":mangnhit", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMangNhiT;
                oCommand.Parameters.Add(":muitruoc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMuiTruoc;
                oCommand.Parameters.Add(":muisau", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMuiSau;
                oCommand.Parameters.Add(":thanhquan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThanhQuan;
                oCommand.Parameters.Add(":hong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHong;
                oCommand.Parameters.Add(":conghiengp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCoNghiengP;
                oCommand.Parameters.Add(":conghiengt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCoNghiengT;
                oCommand.Parameters.Add(":kqtoanthan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKQToanThan;

                oCommand.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                oCommand.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgayBA;
                oCommand.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;

                // As in the other update, zero matched rows gives no error and no report, because
                // the returned count is ignored.
                oCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Failures are shown through MsgBoxAdv.Error and not rethrown, so the caller
                // cannot distinguish a failed update from a successful one.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }
        #endregion
    }
}
