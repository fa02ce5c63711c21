/*
 * Writes examination records into PostgreSQL through Npgsql, all on the connection bsConn held by
 * the class. AddNew_KBMat inserts a row into the table named by oTableName.tbl_c_kbmat, and
 * UpdateExist_KBMat overwrites a row of that table. Both take the same argument list and bind
 * nearly every argument to a same-named column, with the visit date sent as a Date. The insert
 * also stores the class members strThang and strNam, which the update leaves alone. Both methods
 * turn any exception into an error message box instead of rethrowing, so callers cannot tell
 * success from failure. Insert_KBMatLVN checks for an existing row with CheckExist, then forwards
 * every argument, in the same order, to AddNew_KBMatLVN or UpdateExist_KBMatLVN.
 */
using System;
using Npgsql;
using DataAccess;
using System.Windows.Forms;
using NpgsqlTypes;

namespace DataAccess.Adapter
{
    public partial class _KhamBenhAdapter : PgFunctions
    {
        /// <summary>
        /// Add data row of benh nhan eye examination to database
        /// </summary>
        public void AddNew_KBMat(string pMaBN, string pMaKB, string pMaBA, string pToanThan, string pMaICDCk,
                string pKqcDoanCk, string pMotaBenhCK,
                string pThiLucP, string pThiLucT, string pThiLucPK, string pThiLucTK, string pNhanApP,
                string pNhanApT, string pNhanApPK, string pNhanApTK, string pLeDaoP, string pLeDaoT,
                string pMiMatP, string pMiMatT, string pKetMacP, string pKetMacT, string pMatHotP, string pMatHotT,
                string pGiacMacP, string pGiacMacT, string pCungMacP, string pCungMacT, string pTienPhongP,
                string pTienPhongT, string pMongMatP, string pMongMatT, string pPhanXaDTP, string pPhanXaDTT,
                string pTTTheP, string pTTTheT, string pTTDichP, string pTTDichT, string pAnhDTP, string pAnhDTT,
                string pNhanCauP, string pNhanCauT, string pHocMatP, string pHocMatT, string pDayMatP, string pDayMatT,
                string pThiLucRVP, string pThiLucRVT, string pThiLucRVPK, string pThiLucRVTK, string pNhanApRVP,
                string pNhanApRVT,
                string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // The table name comes from oTableName and is the only part concatenated into the SQL
            // text. Every value goes in as a parameter, so quotes or other text in the arguments
            // cannot change the statement.
            string sTable = oTableName.tbl_c_kbmat;
                // The try covers building, binding and executing the command. A failure at any of
                // these steps ends in the message box below, and the method then returns normally.
                try
                {
                    // The statement lists 56 columns and 56 placeholders, and the two lists must
                    // line up by position. For example, the 8th column thilucp receives the 8th
                    // placeholder :thilucp, which is bound to pThiLucP below. Adding a column
                    // therefore means adding it to both lists at the same position and adding a
                    // matching parameter. The last two columns, thangkt and namkt, are not filled
                    // from the arguments.
                    string strInsert = "insert into " + sTable + "(mabn, makb, maba, toanthan, maicdck, kqcdoanck, motabenhck, thilucp, thiluct, thilucpk, thiluctk, nhanapp, nhanapt, nhanappk, nhanaptk, ledaop, ledaot, mimatp, mimatt, ketmacp, ketmact, mathotp, mathott, giacmacp, giacmact, cungmacp, cungmact, tienphongp, tienphongt, mongmatp, mongmatt, phanxadtp, phanxadtt, ttthep, ttthet, ttdichp, ttdicht, anhdtp, anhdtt, nhancaup, nhancaut, hocmatp, hocmatt, daymatp, daymatt, thilucrvp, thilucrvt, thilucrvpk, thilucrvtk, nhanaprvp, nhanaprvt, manv, ngayba, mahsba, thangkt, namkt) "
                                        + " values (:mabn, :makb, :maba, :toanthan, :maicdck, :kqcdoanck, :motabenhck, :thilucp, :thiluct, :thilucpk, :thiluctk, :nhanapp, :nhanapt, :nhanappk, :nhanaptk, :ledaop, :ledaot, :mimatp, :mimatt, :ketmacp, :ketmact, :mathotp, :mathott, :giacmacp, :giacmact, :cungmacp, :cungmact, :tienphongp, :tienphongt, :mongmatp, :mongmatt, :phanxadtp, :phanxadtt, :ttthep, :ttthet, :ttdichp, :ttdicht, :anhdtp, :anhdtt, :nhancaup, :nhancaut, :hocmatp, :hocmatt, :daymatp, :daymatt, :thilucrvp, :thilucrvt, :thilucrvpk, :thilucrvtk, :nhanaprvp, :nhanaprvt, :manv, :ngayba, :mahsba, :thangkt, :namkt)";

                    // The command runs on bsConn exactly as that connection stands at call time.
                    // If the connection is closed, Npgsql throws on execution, and the catch below
                    // handles that exception like any other.
                    NpgsqlCommand cmd = new NpgsqlCommand(strInsert, bsConn);
                    // Npgsql binds parameters by name, so the order of these Add calls need not
                    // follow the column order. Each placeholder in the SQL still needs one
                    // parameter whose name matches it. Every text value is declared as Varchar
                    // explicitly rather than having its type inferred from the string.
                    cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                    cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                    cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                    cmd.Parameters.Add(":toanthan", NpgsqlDbType.Varchar).Value = pToanThan;
                    cmd.Parameters.Add(":maicdck", NpgsqlDbType.Varchar).Value = pMaICDCk;
                    cmd.Parameters.Add(":kqcdoanck", NpgsqlDbType.Varchar).Value = pKqcDoanCk;
                    cmd.Parameters.Add(":motabenhck", NpgsqlDbType.Varchar).Value = pMotaBenhCK;
                    cmd.Parameters.Add(":thilucp", NpgsqlDbType.Varchar).Value = pThiLucP;
                    cmd.Parameters.Add(":thiluct", NpgsqlDbType.Varchar).Value = pThiLucT;
                    cmd.Parameters.Add(":thilucpk", NpgsqlDbType.Varchar).Value = pThiLucPK;
                    cmd.Parameters.Add(":thiluctk", NpgsqlDbType.Varchar).Value = pThiLucTK;
                    cmd.Parameters.Add(":nhanapp", NpgsqlDbType.Varchar).Value = pNhanApP;
                    cmd.Parameters.Add(":nhanapt", NpgsqlDbType.Varchar).Value = pNhanApT;
                    cmd.Parameters.Add(":nhanappk", NpgsqlDbType.Varchar).Value = pNhanApPK;
                    cmd.Parameters.Add(":nhanaptk", NpgsqlDbType.Varchar).Value = pNhanApTK;
                    cmd.Parameters.Add(":ledaop", NpgsqlDbType.Varchar).Value = pLeDaoP;
                    cmd.Parameters.Add(":ledaot", NpgsqlDbType.Varchar).Value = pLeDaoT;
                    cmd.Parameters.Add(":mimatp", NpgsqlDbType.Varchar).Value = pMiMatP;
                    cmd.Parameters.Add(":mimatt", NpgsqlDbType.Varchar).Value = pMiMatT;
                    cmd.Parameters.Add(":ketmacp", NpgsqlDbType.Varchar).Value = pKetMacP;
                    cmd.Parameters.Add(":ketmact", NpgsqlDbType.Varchar).Value = pKetMacT;
                    cmd.Parameters.Add(":mathotp", NpgsqlDbType.Varchar).Value = pMatHotP;
                    cmd.Parameters.Add(":mathott", NpgsqlDbType.Varchar).Value = pMatHotT;
                    cmd.Parameters.Add(":giacmacp", NpgsqlDbType.Varchar).Value = pGiacMacP;
                    cmd.Parameters.Add(":giacmact", NpgsqlDbType.Varchar).Value = pGiacMacT;
                    cmd.Parameters.Add(":cungmacp", NpgsqlDbType.Varchar).Value = pCungMacP;
                    cmd.Parameters.Add(":cungmact", NpgsqlDbType.Varchar).Value = pCungMacT;
                    cmd.Parameters.Add(":tienphongp", NpgsqlDbType.Varchar).Value = pTienPhongP;
                    cmd.Parameters.Add(":tienphongt", NpgsqlDbType.Varchar).Value = pTienPhongT;
                    cmd.Parameters.Add(":mongmatp", NpgsqlDbType.Varchar).Value = pMongMatP;
                    cmd.Parameters.Add(":mongmatt", NpgsqlDbType.Varchar).Value = pMongMatT;
                    cmd.Parameters.Add(":phanxadtp", NpgsqlDbType.Varchar).Value = pPhanXaDTP;
                    cmd.Parameters.Add(":phanxadtt", NpgsqlDbType.Varchar).Value = pPhanXaDTT;
                    cmd.Parameters.Add(":ttthep", NpgsqlDbType.Varchar).Value = pTTTheP;
                    cmd.Parameters.Add(":ttthet", NpgsqlDbType.Varchar).Value = pTTTheT;
                    cmd.Parameters.Add(":ttdichp", NpgsqlDbType.Varchar).Value = pTTDichP;
                    cmd.Parameters.Add(":ttdicht", NpgsqlDbType.Varchar).Value = pTTDichT;
                    cmd.Parameters.Add(":anhdtp", NpgsqlDbType.Varchar).Value = pAnhDTP;
                    cmd.Parameters.Add(":anhdtt", NpgsqlDbType.Varchar).Value = pAnhDTT;
                    cmd.Parameters.Add(":nhancaup", NpgsqlDbType.Varchar).Value = pNhanCauP;
                    cmd.Parameters.Add(":nhancaut", NpgsqlDbType.Varchar).Value = pNhanCauT;
                    cmd.Parameters.Add(":hocmatp", NpgsqlDbType.Varchar).Value = pHocMatP;
                    cmd.Parameters.Add(":hocmatt", NpgsqlDbType.Varchar).Value = pHocMatT;
                    cmd.Parameters.Add(":daymatp", NpgsqlDbType.Varchar).Value = pDayMatP;
                    cmd.Parameters.Add(":daymatt", NpgsqlDbType.Varchar).Value = pDayMatT;
                    cmd.Parameters.Add(":thilucrvp", NpgsqlDbType.Varchar).Value = pThiLucRVP;
                    cmd.Parameters.Add(":thilucrvt", NpgsqlDbType.Varchar).Value = pThiLucRVT;
                    cmd.Parameters.Add(":thilucrvpk", NpgsqlDbType.Varchar).Value = pThiLucRVPK;
                    cmd.Parameters.Add(":thilucrvtk", NpgsqlDbType.Varchar).Value = pThiLucRVTK;
                    cmd.Parameters.Add(":nhanaprvp", NpgsqlDbType.Varchar).Value = pNhanApRVP;
                    cmd.Parameters.Add(":nhanaprvt", NpgsqlDbType.Varchar).Value = pNhanApRVT;
                    cmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                    // This is the only value not declared as text. With NpgsqlDbType.Date only the
                    // calendar part of pNgayBA is sent, so a value of 14:30 on some day is stored
                    // as just that day.
                    cmd.Parameters.Add(":ngayba", NpgsqlDbType.Date).Value = pNgayBA;
                    cmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA;
                    // The thangkt and namkt values come from the class members strThang and
                    // strNam, not from the caller. Whatever those members hold when the method
                    // runs is what gets stored, so they must be set beforehand.
                    cmd.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = strThang;
                    cmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = strNam;
                    // The returned count of affected rows is discarded. Any rejection by the
                    // database, such as a constraint violation, arrives as an exception and is
                    // handled by the catch below.
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // The error is shown to the user and swallowed. The method does not rethrow,
                    // so the caller carries on exactly as it would after a successful insert.
                    MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
                }

        }

        /// <summary>
        /// Update data row of benh nhan eye examination in database
        /// </summary>
        public void UpdateExist_KBMat(string pMaBN, string pMaKB, string pMaBA, string pToanThan, string pMaICDCk, 
                string pKqcDoanCk, string pMotaBenhCK,
                string pThiLucP, string pThiLucT, string pThiLucPK, string pThiLucTK, string pNhanApP,
                string pNhanApT, string pNhanApPK, string pNhanApTK, string pLeDaoP, string pLeDaoT,
                string pMiMatP, string pMiMatT, string pKetMacP, string pKetMacT, string pMatHotP, string pMatHotT,
                string pGiacMacP, string pGiacMacT, string pCungMacP, string pCungMacT, string pTienPhongP,
                string pTienPhongT, string pMongMatP, string pMongMatT, string pPhanXaDTP, string pPhanXaDTT,
                string pTTTheP, string pTTTheT, string pTTDichP, string pTTDichT, string pAnhDTP, string pAnhDTT,
                string pNhanCauP, string pNhanCauT, string pHocMatP, string pHocMatT, string pDayMatP, string pDayMatT,
                string pThiLucRVP, string pThiLucRVT, string pThiLucRVPK, string pThiLucRVTK, string pNhanApRVP,
                string pNhanApRVT,
                string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // This is the same table that AddNew_KBMat writes to, so an update here changes rows
            // created by that insert.
            string sTable = oTableName.tbl_c_kbmat;
                // Failures are handled the same way as in AddNew_KBMat: the user sees a message
                // box and the method returns without signalling the error.
                try
                {
                    // mabn, maba and makb appear only in the WHERE clause, so this update can
                    // never change a row's key values. mahsba, by contrast, is in the SET list and
                    // is overwritten. thangkt and namkt are not set at all, so they keep the
                    // values stored at insert time. If no row matches the three keys, nothing
                    // changes and no error is raised. If several rows match, every one of them
                    // receives the same values.
                    string strUpdate = "update " + sTable + " set " +
                            " toanthan = :toanthan, " +
                            " maicdck = :maicdck, " +
                            " kqcdoanck = :kqcdoanck, " +
                            " motabenhck = :motabenhck, " +
                            " thilucp = :thilucp, " +
                            " thiluct = :thiluct, " +
                            " thilucpk = :thilucpk, "  +
                            " thiluctk = :thiluctk, " +
                            " nhanapp = :nhanapp, " +
                            " nhanapt = :nhanapt, " +
                            " nhanappk = :nhanappk, " +
                            " nhanaptk = :nhanaptk, " +
                            " ledaop = :ledaop, " +
                            " ledaot = :ledaot, " +
                            " mimatp = :mimatp, " +
                            " mimatt = :mimatt, " +
                            " ketmacp = :ketmacp, " +
                            " ketmact = :ketmact, " +
                            " mathotp = :mathotp, " +
                            " mathott = :mathott, " +
                            " giacmacp = :giacmacp, " +
                            " giacmact = :giacmact, " +
                            " cungmacp = :cungmacp, " +
                            " cungmact = :cungmact, " +
                            " tienphongp = :tienphongp, " +
                            " tienphongt = :tienphongt, " +
                            " mongmatp = :mongmatp, " +
                            " mongmatt = :mongmatt, " +
                            " phanxadtp = :phanxadtp, " +
                            " phanxadtt = :phanxadtt, " +
                            " ttthep = :ttthep, " +
                            " ttthet = :ttthet, " +
                            " ttdichp = :ttdichp, " +
                            " ttdicht = :ttdicht, " +
                            " anhdtp = :anhdtp, " +
                            " anhdtt = :anhdtt, " +
                            " nhancaup = :nhancaup, " +
                            " nhancaut = :nhancaut, " +
                            " hocmatp = :hocmatp, " +
                            " hocmatt = :hocmatt, " +
                            " daymatp = :daymatp, " +
                            " daymatt = :daymatt, " +
                            " thilucrvp = :thilucrvp, " +
                            " thilucrvt = :thilucrvt, " +
                            " thilucrvpk = :thilucrvpk, " +
                            " thilucrvtk = :thilucrvtk, " +
                            " nhanaprvp = :nhanaprvp, " +
                            " nhanaprvt = :nhanaprvt, " +
                            " manv = :manv, " +
                            " ngayba = :ngayba, " +
                            " mahsba =:mahsba " +
                            " where mabn = :mabn AND maba = :maba and  makb = :makb ";

                    // A new command is built on the shared bsConn, mirroring the insert. The
                    // connection must be usable at call time, or execution throws into the catch
                    // below.
                    NpgsqlCommand cmd = new NpgsqlCommand(strUpdate, bsConn);
                    // The three key parameters are bound in the same way as the data values. In
                    // this statement they only filter the rows in the WHERE clause and are never
                    // written.
                    cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                    cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                    cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                    // From here on, the bindings follow the same name-for-name pattern as
                    // AddNew_KBMat, without the thangkt and namkt parameters. A column added to
                    // the SET list needs a matching Add here, or the command fails on its unbound
                    // placeholder.
                    cmd.Parameters.Add(":toanthan", NpgsqlDbType.Varchar).Value = pToanThan;
                    cmd.Parameters.Add(":maicdck", NpgsqlDbType.Varchar).Value = pMaICDCk;
                    cmd.Parameters.Add(":kqcdoanck", NpgsqlDbType.Varchar).Value = pKqcDoanCk;
                    cmd.Parameters.Add(":motabenhck", NpgsqlDbType.Varchar).Value = pMotaBenhCK;
                    cmd.Parameters.Add(":thilucp", NpgsqlDbType.Varchar).Value = pThiLucP;
                    cmd.Parameters.Add(":thiluct", NpgsqlDbType.Varchar).Value = pThiLucT;
                    cmd.Parameters.Add(":thilucpk", NpgsqlDbType.Varchar).Value = pThiLucPK;
                    cmd.Parameters.Add(":thiluctk", NpgsqlDbType.Varchar).Value = pThiLucTK;
                    cmd.Parameters.Add(":nhanapp", NpgsqlDbType.Varchar).Value = pNhanApP;
                    cmd.Parameters.Add(":nhanapt", NpgsqlDbType.Varchar).Value = pNhanApT;
                    cmd.Parameters.Add(":nhanappk", NpgsqlDbType.Varchar).Value = pNhanApPK;
                    cmd.Parameters.Add(":nhanaptk", NpgsqlDbType.Varchar).Value = pNhanApTK;
                    cmd.Parameters.Add(":ledaop", NpgsqlDbType.Varchar).Value = pLeDaoP;
                    cmd.Parameters.Add(":ledaot", NpgsqlDbType.Varchar).Value = pLeDaoT;
                    cmd.Parameters.Add(":mimatp", NpgsqlDbType.Varchar).Value = pMiMatP;
                    cmd.Parameters.Add(":mimatt", NpgsqlDbType.Varchar).Value = pMiMatT;
                    cmd.Parameters.Add(":ketmacp", NpgsqlDbType.Varchar).Value = pKetMacP;
                    cmd.Parameters.Add(":ketmact", NpgsqlDbType.Varchar).Value = pKetMacT;
                    cmd.Parameters.Add(":mathotp", NpgsqlDbType.Varchar).Value = pMatHotP;
                    cmd.Parameters.Add(":mathott", NpgsqlDbType.Varchar).Value = pMatHotT;
                    cmd.Parameters.Add(":giacmacp", NpgsqlDbType.Varchar).Value = pGiacMacP;
                    cmd.Parameters.Add(":giacmact", NpgsqlDbType.Varchar).Value = pGiacMacT;
                    cmd.Parameters.Add(":cungmacp", NpgsqlDbType.Varchar).Value = pCungMacP;
                    cmd.Parameters.Add(":cungmact", NpgsqlDbType.Varchar).Value = pCungMacT;
                    cmd.Parameters.Add(":tienphongp", NpgsqlDbType.Varchar).Value = pTienPhongP;
                    cmd.Parameters.Add(":tienphongt", NpgsqlDbType.Varchar).Value = pTienPhongT;
                    cmd.Parameters.Add(":mongmatp", NpgsqlDbType.Varchar).Value = pMongMatP;
                    cmd.Parameters.Add(":mongmatt", NpgsqlDbType.Varchar).Value = pMongMatT;
                    cmd.Parameters.Add(":phanxadtp", NpgsqlDbType.Varchar).Value = pPhanXaDTP;
                    cmd.Parameters.Add(":phanxadtt", NpgsqlDbType.Varchar).Value = pPhanXaDTT;
                    cmd.Parameters.Add(":ttthep", NpgsqlDbType.Varchar).Value = pTTTheP;
                    cmd.Parameters.Add(":ttthet", NpgsqlDbType.Varchar).Value = pTTTheT;
                    cmd.Parameters.Add(":ttdichp", NpgsqlDbType.Varchar).Value = pTTDichP;
                    cmd.Parameters.Add(":ttdicht", NpgsqlDbType.Varchar).Value = pTTDichT;
                    cmd.Parameters.Add(":anhdtp", NpgsqlDbType.Varchar).Value = pAnhDTP;
                    cmd.Parameters.Add(":anhdtt", NpgsqlDbType.Varchar).Value = pAnhDTT;
                    cmd.Parameters.Add(":nhancaup", NpgsqlDbType.Varchar).Value = pNhanCauP;
                    cmd.Parameters.Add(":nhancaut", NpgsqlDbType.Varchar).Value = pNhanCauT;
                    cmd.Parameters.Add(":hocmatp", NpgsqlDbType.Varchar).Value = pHocMatP;
                    cmd.Parameters.Add(":hocmatt", NpgsqlDbType.Varchar).Value = pHocMatT;
                    cmd.Parameters.Add(":daymatp", NpgsqlDbType.Varchar).Value = pDayMatP;
                    cmd.Parameters.Add(":daymatt", NpgsqlDbType.Varchar).Value = pDayMatT;
                    cmd.Parameters.Add(":thilucrvp", NpgsqlDbType.Varchar).Value = pThiLucRVP;
                    cmd.Parameters.Add(":thilucrvt", NpgsqlDbType.Varchar).Value = pThiLucRVT;
                    cmd.Parameters.Add(":thilucrvpk", NpgsqlDbType.Varchar).Value = pThiLucRVPK;
                    cmd.Parameters.Add(":thilucrvtk", NpgsqlDbType.Varchar).Value = pThiLucRVTK;
                    cmd.Parameters.Add(":nhanaprvp", NpgsqlDbType.Varchar).Value = pNhanApRVP;
                    cmd.Parameters.Add(":nhanaprvt", NpgsqlDbType.Varchar).Value = pNhanApRVT;
                    cmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                    // As in the insert, only the date part of pNgayBA reaches the ngayba column;
                    // any time of day is dropped.
                    cmd.Parameters.Add(":ngayba", NpgsqlDbType.Date).Value = pNgayBA;
                    cmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA;
                    // The affected-row count is discarded, so an update that matches no row looks
                    // the same to the caller as one that changed a row.
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // The exception is swallowed and shown with the same message as the insert, so
                    // the two failure paths cannot be told apart from the message text.
                    MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
                }
        }

        /// <summary>
        /// Add or update data row of benh nhan - grid row of lvn in database
        /// </summary>
        public void Insert_KBMatLVN(
                string pMaBN, string pMaKB, string pMaBA, 
                string pKhucXaT, string pKhucXaS, string pThiLuc, string pThiLucK, 
                string pNhanAp, string pVNNgoaiLai, string pVNNoiTai, string pCanQT, string pNhanCau, 
                string pTCLat, string pLacDung, string pTANhinXa, string pTANhinGan, string pSANhinXa, 
                string pSANhinGan, string pSkhachQuan, string pSchuQuan, string pDongThi, string pHopThi, 
                string pBDHopThi, string pPhuThi, string pVongMac, string pSongThiP, string pSongThiT, 
                string pDDSongThi, string pMiMat, 
                string pMatHot, string pBanPhanT, string pBanPhanS, string pTrieuChung, string pHoangDiem, 
                string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // This uses a second table, different from the one used by AddNew_KBMat and
            // UpdateExist_KBMat above.
            string sTable = oTableName.tbl_c_kbmatlvn;
            // The choice between insert and update rests on CheckExist, called with pMaBN, pMaBA
            // and pMaHSBA. pMaKB is not part of that check. Both branches receive the full
            // argument list positionally in the same order, so AddNew_KBMatLVN,
            // UpdateExist_KBMatLVN and this method must keep identical parameter orders. A field
            // added to one signature must be added to all three at the same position; otherwise
            // values can land in the wrong columns without any compile error, because every
            // parameter except pNgayBA is a string.
            if (!CheckExist(sTable, pMaBN, pMaBA, pMaHSBA))

                AddNew_KBMatLVN(pMaBN, pMaKB, pMaBA, pKhucXaT, pKhucXaS, pThiLuc, pThiLucK, pNhanAp, pVNNgoaiLai, pVNNoiTai, pCanQT,
                  pNhanCau, pTCLat, pLacDung, pTANhinXa, pTANhinGan, pSANhinXa, pSANhinGan, pSkhachQuan, pSchuQuan, pDongThi,
                  pHopThi, pBDHopThi, pPhuThi, pVongMac, pSongThiP, pSongThiT, pDDSongThi, pMiMat, 
                  pMatHot, pBanPhanT, pBanPhanS, pTrieuChung, pHoangDiem, 
                  pMaNV, pNgayBA, pMaHSBA);

            else

                UpdateExist_KBMatLVN(pMaBN, pMaKB, pMaBA, pKhucXaT, pKhucXaS, pThiLuc, pThiLucK, pNhanAp, pVNNgoaiLai, pVNNoiTai, pCanQT,
                  pNhanCau, pTCLat, pLacDung, pTANhinXa, pTANhinGan, pSANhinXa, pSANhinGan, pSkhachQuan, pSchuQuan, pDongThi,
                  pHopThi, pBDHopThi, pPhuThi, pVongMac, pSongThiP, pSongThiT, pDDSongThi, pMiMat, 
                  pMatHot, pBanPhanT, pBanPhanS, pTrieuChung, pHoangDiem, 
                  pMaNV, pNgayBA, pMaHSBA);
        }
    }
}
