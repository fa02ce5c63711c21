/*
 * Writes examination records into two database tables over the connection `bsConn` that the class
 * holds. `AddNew_KBMatTE` and `UpdateExist_KBMatTE` are the insert and update halves for the table
 * named by `oTableName.tbl_c_kbmatte`. Each builds one parameterized SQL statement and runs it
 * once. `Insert_KBMatGL` is an insert-or-update entry point for the table named by
 * `oTableName.tbl_c_kbmatgl`: it asks `CheckExist` whether a row exists, then hands every argument
 * unchanged to `AddNew_KBMatGL` or `UpdateExist_KBMatGL`. Nothing here opens or closes the
 * connection or starts a transaction, so the caller must have `bsConn` ready before any of these
 * calls.
 */
using System;
using Npgsql;
using DataAccess;
using NpgsqlTypes;
using System.Windows.Forms;
using OTH;
using LibraryApp;

namespace DataAccess.Adapter
{
    public partial class _KhamBenhAdapter : PgFunctions
    {
        /// <summary>
        /// Inserts one new row built from all 56 arguments, plus the instance values `strThang` and
        /// `strNam`, for 58 columns in all. Every argument except `pNgayBA` is a string, so two
        /// swapped arguments still compile and quietly land in each other's columns. Callers must
        /// pass each P/T pair in the declared order. Nothing is returned, and a failure is shown to
        /// the user rather than thrown.
        /// </summary>
        public void AddNew_KBMatTE(string pMaBN, string pMaKB, string pMaBA, string pThiLucP, string pThiLucT, string pThiLucPK, string pThiLucTK, string pNhanApP, string pNhanApT, string pChoiMatP, string pChoiMatT, string pChayNMP, string pChayNMT, string pSoASP, string pSoAST, string pMoMatP, string pMoMatT, string pRucMatP, string pRucMatT, string pTrieuChungP, string pTrieuChungT, string pMiMatP, string pMiMatT, string pLeBoP, string pLeBoT, string pKetMacP, string pKetMacT, string pCungMacP, string pCungMacT, string pVungRiaP, string pVungRiaT, string pDKGMP, string pDKGMT, string pSDTonThuongP, string pSDTonThuongT, string pTienPhongP, string pTienPhongT, string pGTienPhongP, string pGTienPhongT, string pMongMatP, string pMongMatT, string pDongTuP, string pDongTuT, string pTThuyTinhP, string pTthuyTinhT, string pDichKinhP, string pDichKinhT, string pNhanCauP, string pNhanCauT, string pVanNhanP, string pVanNhanT, string pDayMatP, string pDayMatT, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // The table name is looked up on every call and pasted into the SQL text. Only the
            // column values go through parameters.
            string tbl_name = oTableName.tbl_c_kbmatte;
                // Everything from building the command to executing it sits inside this try, so
                // any failure along the way ends in the single catch below.
                try
                {
                    // The column list and the placeholder list pair up by position: the nth column
                    // receives the nth placeholder. A new column must go in at the same position
                    // in both lists and also needs its own `Parameters.Add` below. Placeholder
                    // names are spelled exactly like their columns (`ketmatp`, `ketmact`), so keep
                    // all three places in step.
                    string sqlSelect = @"insert into " + tbl_name + "(mabn, makb, maba, thilucp, thiluct, thilucpk, thiluctk, nhanapp, nhanapt, choimatp, choimatt, chaynmp, chaynmt, soasp, soast, momatp, momatt, rucmatp, rucmatt, trieuchungp, trieuchungt, mimatp, mimatt, lebop, lebot, ketmatp, ketmact, cungmacp, cungmact, vungriap, vungriat, dkgmp, dkgmt, sdtonthuongp, sdtonthuongt, tienphongp, tienphongt, gtienphongp, gtienphongt, mongmatp, mongmatt, dongtup, dongtut, tthuytinhp, tthuytinht, dichkinhp, dichkinht, nhancaup, nhancaut, vannhanp, vannhant, daymatp, daymatt, manv, ngayba, mahsba, thangkt, namkt)  values (:mabn, :makb, :maba, :thilucp, :thiluct, :thilucpk, :thiluctk, :nhanapp, :nhanapt, :choimatp, :choimatt, :chaynmp, :chaynmt, :soasp, :soast, :momatp, :momatt, :rucmatp, :rucmatt, :trieuchungp, :trieuchungt, :mimatp, :mimatt, :lebop, :lebot, :ketmatp, :ketmact, :cungmacp, :cungmact, :vungriap, :vungriat, :dkgmp, :dkgmt, :sdtonthuongp, :sdtonthuongt, :tienphongp, :tienphongt, :gtienphongp, :gtienphongt, :mongmatp, :mongmatt, :dongtup, :dongtut, :tthuytinhp, :tthuytinht, :dichkinhp, :dichkinht, :nhancaup, :nhancaut, :vannhanp, :vannhant, :daymatp, :daymatt, :manv, :ngayba, :mahsba, :thangkt, :namkt)";
                    // The command runs on the shared `bsConn`. If that connection is closed,
                    // `ExecuteNonQuery` throws, and the catch below turns that into a message box.
                    NpgsqlCommand cmd = new NpgsqlCommand(sqlSelect, bsConn);
                    // Npgsql binds parameters to placeholders by name, so these `Add` calls do not
                    // have to follow the column order in the SQL. Each placeholder needs its own
                    // `Add`, or the statement fails when it runs.
                    cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                    cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                    cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                    cmd.Parameters.Add(":thilucp", NpgsqlDbType.Varchar).Value = pThiLucP;
                    cmd.Parameters.Add(":thiluct", NpgsqlDbType.Varchar).Value = pThiLucT;
                    cmd.Parameters.Add(":thilucpk", NpgsqlDbType.Varchar).Value = pThiLucPK;
                    cmd.Parameters.Add(":thiluctk", NpgsqlDbType.Varchar).Value = pThiLucTK;
                    cmd.Parameters.Add(":nhanapp", NpgsqlDbType.Varchar).Value = pNhanApP;
                    cmd.Parameters.Add(":nhanapt", NpgsqlDbType.Varchar).Value = pNhanApT;
                    cmd.Parameters.Add(":choimatp", NpgsqlDbType.Varchar).Value = pChoiMatP;
                    cmd.Parameters.Add(":choimatt", NpgsqlDbType.Varchar).Value = pChoiMatT;
                    cmd.Parameters.Add(":chaynmp", NpgsqlDbType.Varchar).Value = pChayNMP;
                    cmd.Parameters.Add(":chaynmt", NpgsqlDbType.Varchar).Value = pChayNMT;
                    cmd.Parameters.Add(":soasp", NpgsqlDbType.Varchar).Value = pSoASP;
                    cmd.Parameters.Add(":soast", NpgsqlDbType.Varchar).Value = pSoAST;
                    cmd.Parameters.Add(":momatp", NpgsqlDbType.Varchar).Value = pMoMatP;
                    cmd.Parameters.Add(":momatt", NpgsqlDbType.Varchar).Value = pMoMatT;
                    cmd.Parameters.Add(":rucmatp", NpgsqlDbType.Varchar).Value = pRucMatP;
                    cmd.Parameters.Add(":rucmatt", NpgsqlDbType.Varchar).Value = pRucMatT;
                    cmd.Parameters.Add(":trieuchungp", NpgsqlDbType.Varchar).Value = pTrieuChungP;
                    cmd.Parameters.Add(":trieuchungt", NpgsqlDbType.Varchar).Value = pTrieuChungT;
                    cmd.Parameters.Add(":mimatp", NpgsqlDbType.Varchar).Value = pMiMatP;
                    cmd.Parameters.Add(":mimatt", NpgsqlDbType.Varchar).Value = pMiMatT;
                    cmd.Parameters.Add(":lebop", NpgsqlDbType.Varchar).Value = pLeBoP;
                    cmd.Parameters.Add(":lebot", NpgsqlDbType.Varchar).Value = pLeBoT;
                    // The placeholder is named `ketmatp` while the argument is `pKetMacP`. Binding
                    // follows the placeholder name in the SQL, not the argument's name.
                    cmd.Parameters.Add(":ketmatp", NpgsqlDbType.Varchar).Value = pKetMacP;
                    cmd.Parameters.Add(":ketmact", NpgsqlDbType.Varchar).Value = pKetMacT;
                    cmd.Parameters.Add(":cungmacp", NpgsqlDbType.Varchar).Value = pCungMacP;
                    cmd.Parameters.Add(":cungmact", NpgsqlDbType.Varchar).Value = pCungMacT;
                    cmd.Parameters.Add(":vungriap", NpgsqlDbType.Varchar).Value = pVungRiaP;
                    cmd.Parameters.Add(":vungriat", NpgsqlDbType.Varchar).Value = pVungRiaT;
                    cmd.Parameters.Add(":dkgmp", NpgsqlDbType.Varchar).Value = pDKGMP;
                    cmd.Parameters.Add(":dkgmt", NpgsqlDbType.Varchar).Value = pDKGMT;
                    cmd.Parameters.Add(":sdtonthuongp", NpgsqlDbType.Varchar).Value = pSDTonThuongP;
                    cmd.Parameters.Add(":sdtonthuongt", NpgsqlDbType.Varchar).Value = pSDTonThuongT;
                    cmd.Parameters.Add(":tienphongp", NpgsqlDbType.Varchar).Value = pTienPhongP;
                    cmd.Parameters.Add(":tienphongt", NpgsqlDbType.Varchar).Value = pTienPhongT;
                    cmd.Parameters.Add(":gtienphongp", NpgsqlDbType.Varchar).Value = pGTienPhongP;
                    cmd.Parameters.Add(":gtienphongt", NpgsqlDbType.Varchar).Value = pGTienPhongT;
                    cmd.Parameters.Add(":mongmatp", NpgsqlDbType.Varchar).Value = pMongMatP;
                    cmd.Parameters.Add(":mongmatt", NpgsqlDbType.Varchar).Value = pMongMatT;
                    cmd.Parameters.Add(":dongtup", NpgsqlDbType.Varchar).Value = pDongTuP;
                    cmd.Parameters.Add(":dongtut", NpgsqlDbType.Varchar).Value = pDongTuT;
                    cmd.Parameters.Add(":tthuytinhp", NpgsqlDbType.Varchar).Value = pTThuyTinhP;
                    cmd.Parameters.Add(":tthuytinht", NpgsqlDbType.Varchar).Value = pTthuyTinhT;
                    cmd.Parameters.Add(":dichkinhp", NpgsqlDbType.Varchar).Value = pDichKinhP;
                    cmd.Parameters.Add(":dichkinht", NpgsqlDbType.Varchar).Value = pDichKinhT;
                    cmd.Parameters.Add(":nhancaup", NpgsqlDbType.Varchar).Value = pNhanCauP;
                    cmd.Parameters.Add(":nhancaut", NpgsqlDbType.Varchar).Value = pNhanCauT;
                    cmd.Parameters.Add(":vannhanp", NpgsqlDbType.Varchar).Value = pVanNhanP;
                    cmd.Parameters.Add(":vannhant", NpgsqlDbType.Varchar).Value = pVanNhanT;
                    cmd.Parameters.Add(":daymatp", NpgsqlDbType.Varchar).Value = pDayMatP;
                    cmd.Parameters.Add(":daymatt", NpgsqlDbType.Varchar).Value = pDayMatT;
                    cmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                    // This is the only non-text parameter. `pNgayBA` is a non-nullable `DateTime`,
                    // so `ngayba` always gets a value, and `Timestamp` keeps both its date and its
                    // time.
                    cmd.Parameters.Add(":ngayba", NpgsqlDbType.Timestamp).Value = pNgayBA;
                    cmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA;
                    // `strThang` and `strNam` are read from the instance when the call runs, not
                    // passed in, so whatever they hold at that moment is stored. The update method
                    // never writes `thangkt` or `namkt`, so these two columns keep the values from
                    // this insert.
                    cmd.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = strThang;
                    cmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = strNam;
                    // The affected-row count that `ExecuteNonQuery` returns is discarded. The only
                    // sign of success is that no exception was raised.
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // Every exception ends here: a closed connection, a rejected value, a
                    // constraint the table enforces, or a placeholder with no matching parameter.
                    // It is shown through `MsgBoxAdv.Error` and not rethrown, so the method
                    // returns normally and the caller cannot tell a failed insert from a good one.
                    MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
                }
        }
        /// <summary>
        /// Overwrites the stored fields of whatever rows match `pMaBN`, `pMaBA` and `pMaKB`. Those
        /// three only pick the row and are never changed, while `pMaHSBA`, `pMaNV` and `pNgayBA`
        /// are written like any other field. If no row matches, the statement changes nothing and
        /// reports nothing. If several rows match, all of them get the same values.
        /// </summary>
        public void UpdateExist_KBMatTE(string pMaBN, string pMaKB, string pMaBA, string pThiLucP, string pThiLucT, string pThiLucPK, string pThiLucTK, string pNhanApP, string pNhanApT, string pChoiMatP, string pChoiMatT, string pChayNMP, string pChayNMT, string pSoASP, string pSoAST, string pMoMatP, string pMoMatT, string pRucMatP, string pRucMatT, string pTrieuChungP, string pTrieuChungT, string pMiMatP, string pMiMatT, string pLeBoP, string pLeBoT, string pKetMacP, string pKetMacT, string pCungMacP, string pCungMacT, string pVungRiaP, string pVungRiaT, string pDKGMP, string pDKGMT, string pSDTonThuongP, string pSDTonThuongT, string pTienPhongP, string pTienPhongT, string pGTienPhongP, string pGTienPhongT, string pMongMatP, string pMongMatT, string pDongTuP, string pDongTuT, string pTThuyTinhP, string pTthuyTinhT, string pDichKinhP, string pDichKinhT, string pNhanCauP, string pNhanCauT, string pVanNhanP, string pVanNhanT, string pDayMatP, string pDayMatT, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // Same table as the insert above, so a row written by `AddNew_KBMatTE` can be found
            // here by its `mabn`, `maba` and `makb`.
            string tbl_name = oTableName.tbl_c_kbmatte;
            // As in the insert, building and running the statement share one try, so every failure
            // goes to the same message.
            try
            {
                // All 53 `SET` columns are overwritten on every call, empty strings included.
                // Callers must therefore pass complete current values: to change only `thilucp`,
                // the other 52 fields must be passed back exactly as they are stored. `thangkt`
                // and `namkt` are left out of the list, so an update never touches them.
                string sqlSelect = @"update " + tbl_name + " set "
                        + " thilucp = :thilucp, "
                        + " thiluct = :thiluct, "
                        + " thilucpk = :thilucpk, "
                        + " thiluctk = :thiluctk, "
                        + " nhanapp = :nhanapp, "
                        + " nhanapt = :nhanapt, "
                        + " choimatp = :choimatp, "
                        + " choimatt = :choimatt, "
                        + " chaynmp = :chaynmp, "
                        + " chaynmt = :chaynmt, "
                        + " soasp = :soasp, "
                        + " soast = :soast, "
                        + " momatp = :momatp, "
                        + " momatt = :momatt, "
                        + " rucmatp = :rucmatp, "
                        + " rucmatt = :rucmatt, "
                        + " trieuchungp = :trieuchungp, "
                        + " trieuchungt = :trieuchungt, "
                        + " mimatp = :mimatp, "
                        + " mimatt = :mimatt, "
                        + " lebop = :lebop, "
                        + " lebot = :lebot, "
                        + " ketmatp = :ketmatp, "
                        + " ketmact = :ketmact, "
                        + " cungmacp = :cungmacp, "
                        + " cungmact = :cungmact, "
                        + " vungriap = :vungriap, "
                        + " vungriat = :vungriat, "
                        + " dkgmp = :dkgmp, "
                        + " dkgmt = :dkgmt, "
                        + " sdtonthuongp = :sdtonthuongp, "
                        + " sdtonthuongt = :sdtonthuongt, "
                        + " tienphongp = :tienphongp, "
                        + " tienphongt = :tienphongt, "
                        + " gtienphongp = :gtienphongp, "
                        + " gtienphongt = :gtienphongt, "
                        + " mongmatp = :mongmatp, "
                        + " mongmatt = :mongmatt, "
                        + " dongtup = :dongtup, "
                        + " dongtut = :dongtut, "
                        + " tthuytinhp = :tthuytinhp, "
                        + " tthuytinht = :tthuytinht, "
                        + " dichkinhp = :dichkinhp, "
                        + " dichkinht = :dichkinht, "
                        + " nhancaup = :nhancaup, "
                        + " nhancaut = :nhancaut, "
                        + " vannhanp = :vannhanp, "
                        + " vannhant = :vannhant, "
                        + " daymatp = :daymatp, "
                        + " daymatt = :daymatt, "
                        + " manv = :manv, "
                        + " ngayba = :ngayba, "
                        + " mahsba =:mahsba "
                        + " where mabn = :mabn AND maba = :maba and "
                        + " makb = :makb ";
                // Runs on the same shared `bsConn` as the insert, with no transaction, so an
                // update interrupted after the insert leaves the inserted row as it was written.
                NpgsqlCommand cmd = new NpgsqlCommand(sqlSelect, bsConn);
                // `mabn`, `makb` and `maba` appear only in the `WHERE` clause. Binding them
                // selects the row rather than changing it, and a value mismatched against the
                // stored key makes the update match nothing.
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":thilucp", NpgsqlDbType.Varchar).Value = pThiLucP;
                cmd.Parameters.Add(":thiluct", NpgsqlDbType.Varchar).Value = pThiLucT;
                cmd.Parameters.Add(":thilucpk", NpgsqlDbType.Varchar).Value = pThiLucPK;
                cmd.Parameters.Add(":thiluctk", NpgsqlDbType.Varchar).Value = pThiLucTK;
                cmd.Parameters.Add(":nhanapp", NpgsqlDbType.Varchar).Value = pNhanApP;
                cmd.Parameters.Add(":nhanapt", NpgsqlDbType.Varchar).Value = pNhanApT;
                cmd.Parameters.Add(":choimatp", NpgsqlDbType.Varchar).Value = pChoiMatP;
                cmd.Parameters.Add(":choimatt", NpgsqlDbType.Varchar).Value = pChoiMatT;
                cmd.Parameters.Add(":chaynmp", NpgsqlDbType.Varchar).Value = pChayNMP;
                cmd.Parameters.Add(":chaynmt", NpgsqlDbType.Varchar).Value = pChayNMT;
                cmd.Parameters.Add(":soasp", NpgsqlDbType.Varchar).Value = pSoASP;
                cmd.Parameters.Add(":soast", NpgsqlDbType.Varchar).Value = pSoAST;
                cmd.Parameters.Add(":momatp", NpgsqlDbType.Varchar).Value = pMoMatP;
                cmd.Parameters.Add(":momatt", NpgsqlDbType.Varchar).Value = pMoMatT;
                cmd.Parameters.Add(":rucmatp", NpgsqlDbType.Varchar).Value = pRucMatP;
                cmd.Parameters.Add(":rucmatt", NpgsqlDbType.Varchar).Value = pRucMatT;
                cmd.Parameters.Add(":trieuchungp", NpgsqlDbType.Varchar).Value = pTrieuChungP;
                cmd.Parameters.Add(":trieuchungt", NpgsqlDbType.Varchar).Value = pTrieuChungT;
                cmd.Parameters.Add(":mimatp", NpgsqlDbType.Varchar).Value = pMiMatP;
                cmd.Parameters.Add(":mimatt", NpgsqlDbType.Varchar).Value = pMiMatT;
                cmd.Parameters.Add(":lebop", NpgsqlDbType.Varchar).Value = pLeBoP;
                cmd.Parameters.Add(":lebot", NpgsqlDbType.Varchar).Value = pLeBoT;
                cmd.Parameters.Add(":ketmatp", NpgsqlDbType.Varchar).Value = pKetMacP;
                cmd.Parameters.Add(":ketmact", NpgsqlDbType.Varchar).Value = pKetMacT;
                cmd.Parameters.Add(":cungmacp", NpgsqlDbType.Varchar).Value = pCungMacP;
                cmd.Parameters.Add(":cungmact", NpgsqlDbType.Varchar).Value = pCungMacT;
                cmd.Parameters.Add(":vungriap", NpgsqlDbType.Varchar).Value = pVungRiaP;
                cmd.Parameters.Add(":vungriat", NpgsqlDbType.Varchar).Value = pVungRiaT;
                cmd.Parameters.Add(":dkgmp", NpgsqlDbType.Varchar).Value = pDKGMP;
                cmd.Parameters.Add(":dkgmt", NpgsqlDbType.Varchar).Value = pDKGMT;
                cmd.Parameters.Add(":sdtonthuongp", NpgsqlDbType.Varchar).Value = pSDTonThuongP;
                cmd.Parameters.Add(":sdtonthuongt", NpgsqlDbType.Varchar).Value = pSDTonThuongT;
                cmd.Parameters.Add(":tienphongp", NpgsqlDbType.Varchar).Value = pTienPhongP;
                cmd.Parameters.Add(":tienphongt", NpgsqlDbType.Varchar).Value = pTienPhongT;
                cmd.Parameters.Add(":gtienphongp", NpgsqlDbType.Varchar).Value = pGTienPhongP;
                cmd.Parameters.Add(":gtienphongt", NpgsqlDbType.Varchar).Value = pGTienPhongT;
                cmd.Parameters.Add(":mongmatp", NpgsqlDbType.Varchar).Value = pMongMatP;
                cmd.Parameters.Add(":mongmatt", NpgsqlDbType.Varchar).Value = pMongMatT;
                cmd.Parameters.Add(":dongtup", NpgsqlDbType.Varchar).Value = pDongTuP;
                cmd.Parameters.Add(":dongtut", NpgsqlDbType.Varchar).Value = pDongTuT;
                cmd.Parameters.Add(":tthuytinhp", NpgsqlDbType.Varchar).Value = pTThuyTinhP;
                cmd.Parameters.Add(":tthuytinht", NpgsqlDbType.Varchar).Value = pTthuyTinhT;
                cmd.Parameters.Add(":dichkinhp", NpgsqlDbType.Varchar).Value = pDichKinhP;
                cmd.Parameters.Add(":dichkinht", NpgsqlDbType.Varchar).Value = pDichKinhT;
                cmd.Parameters.Add(":nhancaup", NpgsqlDbType.Varchar).Value = pNhanCauP;
                cmd.Parameters.Add(":nhancaut", NpgsqlDbType.Varchar).Value = pNhanCauT;
                cmd.Parameters.Add(":vannhanp", NpgsqlDbType.Varchar).Value = pVanNhanP;
                cmd.Parameters.Add(":vannhant", NpgsqlDbType.Varchar).Value = pVanNhanT;
                cmd.Parameters.Add(":daymatp", NpgsqlDbType.Varchar).Value = pDayMatP;
                cmd.Parameters.Add(":daymatt", NpgsqlDbType.Varchar).Value = pDayMatT;
                cmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                // `ngayba` is overwritten too, so the timestamp stored at insert time is replaced
                // by whatever `pNgayBA` holds on this call.
                cmd.Parameters.Add(":ngayba", NpgsqlDbType.Timestamp).Value = pNgayBA;
                // `mahsba` is a `SET` column here, not part of the `WHERE`. An update can
                // therefore move a row to a different `mahsba` while it keeps the same `mabn`,
                // `maba` and `makb`.
                cmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA;
                // The affected-row count is discarded here as well. An update that matched zero
                // rows looks exactly like one that changed a row.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Same handling as the insert: the error is shown and swallowed, and the method
                // returns normally whether or not anything was written.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }

        }

        // Ghi danh bệnh tật mắt glocom
        public void Insert_KBMatGL(string pMaBN, string pMaKB, string pMaBA, string pLeDaoP, string pLeDaoT, string pMatHotP, string pMatHotT, string pMiMatP, string pMiMatT, string pKetMacP, string pKetMacT, string pCuongTuP, string pCuongTuT, string pSeoMop, string pSeoMoT, string pBongP, string pBongT, string pGiacMacP, string pGiacMacT, string pTTTrongSuotP, string pTTTrongSuotT, string pDuongKinhP, string pDuongKinhT, string pDoCongP, string pDoCongT, string pPhuNeP, string pPhuNeT, string pTuaP, string pTuaT, string pCungMacP, string pCungMacT, string pDanLoiP, string pDanLoiT, string pCMSeoMoP, string pCMSeoMoT, string pTienPhongP, string pTienPhongT, string pTPDoSauP, string pTPDoSauT, string pHerickP, string pHerickT, string pSoiTpP, string pSoiTpT, string pMoTaP, string pMoTaT, string pSoDo, string pMongMatP, string pMongMatT, string pMauSacP, string pMauSacT, string pThoaiHoaP, string pThoaiHoaT, string pDongTuP, string pDongTuT, string pSacToP, string pSacToT, string pPhanXaP, string pPhanXaT, string pTThuyTinhP, string pTThuyTinhT, string pTTinhDichP, string pTTinhDichT, string pVNLacP, string pVNLacT, string pNhanCauP, string pNhanCauT, string pDayMatP, string pDayMatT, string pGiaThiP, string pGaiThiT, string pLomGiaP, string pLomGaiT, string pMachMauP, string pMachMauT, string pSoDo2, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // This path uses a different table from the two methods above. Both branches below
            // work against the name resolved here only through their own lookups, not through this
            // local.
            string tbl_name = oTableName.tbl_c_kbmatgl;
            // The existence test passes `pMaBN`, `pMaBA` and `pMaHSBA`, not `pMaKB`, so only those
            // three decide which branch runs. For example, a first call with a new combination of
            // the three takes the insert branch. A second call with the same three values but a
            // different `pMaKB` takes the update branch instead of adding a second row.
            if (!CheckExist(tbl_name, pMaBN, pMaBA, pMaHSBA))
            {
                // Every argument is forwarded by position in the same order as this method's
                // parameters. `pSoDo` and `pSoDo2` are single values sitting among the P/T pairs.
                // All but `pNgayBA` are strings, so any change to the callee's parameter order
                // must be repeated here exactly, or values shift into the wrong columns without a
                // compile error.
                AddNew_KBMatGL(pMaBN, pMaKB, pMaBA, pLeDaoP, pLeDaoT, pMatHotP, pMatHotT, pMiMatP, pMiMatT, pKetMacP, pKetMacT, pCuongTuP, pCuongTuT, pSeoMop, pSeoMoT, pBongP, pBongT, pGiacMacP, pGiacMacT, pTTTrongSuotP, pTTTrongSuotT, pDuongKinhP, pDuongKinhT,pDoCongP, pDoCongT, pPhuNeP, pPhuNeT, pTuaP, pTuaT, pCungMacP, pCungMacT, pDanLoiP, pDanLoiT, pCMSeoMoP, pCMSeoMoT, pTienPhongP, pTienPhongT, pTPDoSauP, pTPDoSauT, pHerickP, pHerickT, pSoiTpP, pSoiTpT, pMoTaP, pMoTaT, pSoDo, pMongMatP, pMongMatT, pMauSacP, pMauSacT, pThoaiHoaP, pThoaiHoaT, pDongTuP, pDongTuT, pSacToP, pSacToT, pPhanXaP, pPhanXaT, pTThuyTinhP, pTThuyTinhT, pTTinhDichP, pTTinhDichT, pVNLacP, pVNLacT, pNhanCauP, pNhanCauT, pDayMatP, pDayMatT, pGiaThiP, pGaiThiT, pLomGiaP, pLomGaiT, pMachMauP, pMachMauT, pSoDo2, pMaNV, pNgayBA, pMaHSBA);
            }
            else
            {
                // Passes the same argument list as the insert branch. A parameter added to or
                // moved in one call has to be mirrored in the other, or the two branches will
                // store the same input differently.
                UpdateExist_KBMatGL(pMaBN, pMaKB, pMaBA, pLeDaoP, pLeDaoT, pMatHotP, pMatHotT, pMiMatP, pMiMatT, pKetMacP, pKetMacT, pCuongTuP, pCuongTuT, pSeoMop, pSeoMoT, pBongP, pBongT, pGiacMacP, pGiacMacT, pTTTrongSuotP, pTTTrongSuotT, pDuongKinhP, pDuongKinhT, pDoCongP, pDoCongT, pPhuNeP, pPhuNeT, pTuaP, pTuaT, pCungMacP, pCungMacT, pDanLoiP, pDanLoiT, pCMSeoMoP, pCMSeoMoT, pTienPhongP, pTienPhongT, pTPDoSauP, pTPDoSauT, pHerickP, pHerickT, pSoiTpP, pSoiTpT, pMoTaP, pMoTaT, pSoDo, pMongMatP, pMongMatT, pMauSacP, pMauSacT, pThoaiHoaP, pThoaiHoaT, pDongTuP, pDongTuT, pSacToP, pSacToT, pPhanXaP, pPhanXaT, pTThuyTinhP, pTThuyTinhT, pTTinhDichP, pTTinhDichT, pVNLacP, pVNLacT, pNhanCauP, pNhanCauT, pDayMatP, pDayMatT, pGiaThiP, pGaiThiT, pLomGiaP, pLomGaiT, pMachMauP, pMachMauT, pSoDo2, pMaNV, pNgayBA, pMaHSBA);
            }
        }
    }
}
