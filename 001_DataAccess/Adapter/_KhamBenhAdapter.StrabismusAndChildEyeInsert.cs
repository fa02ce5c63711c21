/*
 * Writes rows for the tables named by oTableName.tbl_c_kbmatlvn and oTableName.tbl_c_kbmatte
 * through Npgsql on the shared connection bsConn. AddNew_KBMatLVN inserts one row into the first
 * table, and UpdateExist_KBMatLVN rewrites the editable columns of the row there found by mabn,
 * maba and makb. Insert_KBMatTE works on the second table: it asks CheckExist whether a row is
 * present, then forwards all its arguments unchanged to AddNew_KBMatTE or UpdateExist_KBMatTE.
 * Both LVN methods bind every value as a parameter and run the statement with ExecuteNonQuery.
 * They send any exception to MsgBoxAdv.Error instead of throwing, so they return normally whether
 * or not the write happened.
 */
using System;
using Npgsql;
namespace DataAccess.Adapter
{
    public partial class _KhamBenhAdapter : PgFunctions
    {
        #region Khám mắt
        /// <summary>
        /// Inserts one new row without any prior check. Nothing here looks for an existing row with
        /// the same mabn, maba and makb, so two calls for the same keys issue two inserts. Every
        /// value except pNgayBA travels as varchar text. thangkt and namkt are not taken from the
        /// arguments but from the class members strThang and strNam at the moment of the call.
        /// </summary>
        public void AddNew_KBMatLVN
            (string pMaBN,
             string pMaKB,
             string pMaBA,
             string pKhucXaT,
             string pKhucXaS,
             string pThiLuc,
             string pThiLucK,
             string pNhanAp,
             string pVNNgoaiLai,
             string pVNNoiTai,
             string pCanQT,
             string pNhanCau,
             string pTCLat,
             string pLacDung,
             string pTANhinXa,
             string pTANhinGan,
             string pSANhinXa,
             string pSANhinGan,
             string pSkhachQuan,
             string pSchuQuan,
             string pDongThi,
             string pHopThi,
             string pBDHopThi,
             string pPhuThi,
             string pVongMac,
             string pSongThiP,
             string pSongThiT,
             string pDDSongThi,
             string pMiMat,
             string pMatHot,
             string pBanPhanT,
             string pBanPhanS,
             string pTrieuChung,
             string pHoangDiem,
             string pMaNV,
             DateTime pNgayBA,
             string pMaHSBA
             )
        {
            // The table name comes from oTableName and is joined into the SQL text rather than
            // bound, because PostgreSQL parameters can stand only for values, not for identifiers.
            string strTable = oTableName.tbl_c_kbmatlvn;
            // Building, binding and executing all sit inside this try, so a failure at any step
            // ends the method with the error shown and the single insert statement not applied.
            try
            {
                // The column list and the values list are positional: the Nth column receives the
                // Nth placeholder, with 39 in each list. Adding a column therefore needs three
                // matching edits: one in the column list, one in the values list and one
                // Parameters.Add call.
                string strSQL =
                                               @"insert into "
                                               + strTable
                                               + @"(mabn, makb, maba, khucxat, khucxas, thiluc, thiluck, nhanap, 
                                                vnngoailai, vnnoitai, canqt, nhancau, tclac, lacdung, tanhinxa, tanhingan, sanhinxa, sanhingan, 
                                                skhachquan, schuquan, dongthi, hopthi, bdhopthi, phuthi, vongmac, songthip, songthit, ddsongthi, 
                                                mimat, mathot, banphant, banphans, trieuchung, hoangdiem, manv, ngayba, mahsba, thangkt, namkt) 
                                                values (:mabn, :makb, :maba, :khucxat, :khucxas, :thiluc, :thiluck, :nhanap, 
                                                :vnngoailai, :vnnoitai, :canqt, :nhancau, :tclac, :lacdung, :tanhinxa, :tanhingan, :sanhinxa, :sanhingan, 
                                                :skhachquan, :schuquan, :dongthi, :hopthi, :bdhopthi, :phuthi, :vongmac, :songthip, :songthit, :ddsongthi, 
                                                :mimat, :mathot, :banphant, :banphans, :trieuchung, :hoangdiem, :manv, :ngayba, :mahsba, :thangkt, :namkt)";

                // The command runs on the shared bsConn, and the connection's state is not checked
                // here. The connection must be usable when the method runs; otherwise the failure
                // shows up as an exception caught below.
                NpgsqlCommand command = new NpgsqlCommand(strSQL, bsConn);
                // Each parameter is added under the same name as its placeholder, and values are
                // matched to placeholders by name. The order of these Add calls therefore does not
                // have to follow the order of the SQL lists.
                command.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                command.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                command.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                command.Parameters.Add(":khucxat", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKhucXaT;
                command.Parameters.Add(":khucxas", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKhucXaS;
                command.Parameters.Add(":thiluc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThiLuc;
                command.Parameters.Add(":thiluck", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThiLucK;
                command.Parameters.Add(":nhanap", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNhanAp;
                command.Parameters.Add(":vnngoailai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pVNNgoaiLai;
                command.Parameters.Add(":vnnoitai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pVNNoiTai;
                command.Parameters.Add(":canqt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCanQT;
                command.Parameters.Add(":nhancau", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNhanCau;
                // pTCLat feeds the column tclac. The argument name and the column name differ, so
                // search by the column name when tracing this value.
                command.Parameters.Add(":tclac", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTCLat;
                command.Parameters.Add(":lacdung", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLacDung;
                command.Parameters.Add(":tanhinxa", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTANhinXa;
                command.Parameters.Add(":tanhingan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTANhinGan;
                command.Parameters.Add(":sanhinxa", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSANhinXa;
                command.Parameters.Add(":sanhingan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSANhinGan;
                command.Parameters.Add(":skhachquan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSkhachQuan;
                command.Parameters.Add(":schuquan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSchuQuan;
                command.Parameters.Add(":dongthi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDongThi;
                command.Parameters.Add(":hopthi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHopThi;
                command.Parameters.Add(":bdhopthi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBDHopThi;
                command.Parameters.Add(":phuthi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pPhuThi;
                command.Parameters.Add(":vongmac", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pVongMac;
                command.Parameters.Add(":songthip", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSongThiP;
                command.Parameters.Add(":songthit", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSongThiT;
                command.Parameters.Add(":ddsongthi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDDSongThi;
                command.Parameters.Add(":mimat", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMiMat;
                command.Parameters.Add(":mathot", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMatHot;
                command.Parameters.Add(":banphant", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBanPhanT;
                command.Parameters.Add(":banphans", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBanPhanS;
                command.Parameters.Add(":trieuchung", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTrieuChung;
                command.Parameters.Add(":hoangdiem", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHoangDiem;
                command.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                // Bound as a PostgreSQL date, so only the calendar day of pNgayBA is stored and
                // any time of day it carries is dropped.
                command.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                command.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;

                // thangkt and namkt are filled from strThang and strNam, which are class state
                // outside this method's arguments. Whatever those hold when the method runs is
                // written, and UpdateExist_KBMatLVN never rewrites these two columns afterwards.
                command.Parameters.Add(":thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang;
                command.Parameters.Add(":namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strNam;
                // The affected-row count returned by ExecuteNonQuery is discarded.
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Any exception, whether from the SQL, the connection or parameter conversion, is
                // passed with the message to MsgBoxAdv.Error and then swallowed. The caller gets
                // no return value or exception showing that the insert failed.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }

        /// <summary>
        /// Rewrites every data column of the matching row with the given values, so a caller that
        /// wants to keep a field must pass its current value back. The row is chosen by mabn, maba
        /// and makb together, and those three columns stay unchanged, as do thangkt and namkt. If
        /// no row matches, the statement affects zero rows and ends without error.
        /// </summary>
        public void UpdateExist_KBMatLVN
            (string pMaBN,
             string pMaKB,
             string pMaBA,
             string pKhucXaT,
             string pKhucXaS,
             string pThiLuc,
             string pThiLucK,
             string pNhanAp,
             string pVNNgoaiLai,
             string pVNNoiTai,
             string pCanQT,
             string pNhanCau,
             string pTCLat,
             string pLacDung,
             string pTANhinXa,
             string pTANhinGan,
             string pSANhinXa,
             string pSANhinGan,
             string pSkhachQuan,
             string pSchuQuan,
             string pDongThi,
             string pHopThi,
             string pBDHopThi,
             string pPhuThi,
             string pVongMac,
             string pSongThiP,
             string pSongThiT,
             string pDDSongThi,
             string pMiMat,
             string pMatHot,
             string pBanPhanT,
             string pBanPhanS,
             string pTrieuChung,
             string pHoangDiem,
             string pMaNV,
             DateTime pNgayBA,
             string pMaHSBA
             )
        {
            // Uses the same table as AddNew_KBMatLVN; the two methods only act on the same rows
            // while both read oTableName.tbl_c_kbmatlvn.
            string strTable = oTableName.tbl_c_kbmatlvn;
            try
            {
                // SET covers 34 columns: the insert's 39 minus the three key columns, thangkt and
                // namkt. mahsba and ngayba are in the SET list, so an update can give the row
                // another mahsba or date. mahsba is not part of the WHERE clause, so it does not
                // narrow which row is chosen.
                string strSQL =
                                               @"update "
                                               + strTable
                                               + @" set 
                                                khucxat = :khucxat, 
                                                khucxas = :khucxas, 
                                                thiluc = :thiluc, 
                                                thiluck = :thiluck, 
                                                nhanap = :nhanap, 
                                                vnngoailai = :vnngoailai, 
                                                vnnoitai = :vnnoitai, 
                                                canqt = :canqt, 
                                                nhancau = :nhancau, 
                                                tclac = :tclac, 
                                                lacdung = :lacdung, 
                                                tanhinxa = :tanhinxa, 
                                                tanhingan = :tanhingan, 
                                                sanhinxa = :sanhinxa, 
                                                sanhingan = :sanhingan, 
                                                skhachquan = :skhachquan, 
                                                schuquan = :schuquan, 
                                                dongthi = :dongthi, 
                                                hopthi = :hopthi, 
                                                bdhopthi = :bdhopthi, 
                                                phuthi = :phuthi, 
                                                vongmac = :vongmac, 
                                                songthip = :songthip, 
                                                songthit = :songthit, 
                                                ddsongthi = :ddsongthi, 
                                                mimat = :mimat, 
                                                mathot = :mathot, 
                                                banphant = :banphant, 
                                                banphans = :banphans, 
                                                trieuchung = :trieuchung, 
                                                hoangdiem = :hoangdiem, 
                                                manv = :manv, 
                                                ngayba = :ngayba, 
                                                mahsba =:mahsba 
                                                where mabn = :mabn AND maba = :maba and  makb = :makb ";

                // A new command is built on bsConn for each call, with the same by-name binding
                // pattern as the insert.
                NpgsqlCommand command = new NpgsqlCommand(strSQL, bsConn);
                // The three key parameters are bound first but, like the rest, are matched by
                // name. They are used only in the WHERE clause.
                command.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                command.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                command.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                command.Parameters.Add(":khucxat", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKhucXaT;
                command.Parameters.Add(":khucxas", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKhucXaS;
                command.Parameters.Add(":thiluc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThiLuc;
                command.Parameters.Add(":thiluck", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThiLucK;
                command.Parameters.Add(":nhanap", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNhanAp;
                command.Parameters.Add(":vnngoailai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pVNNgoaiLai;
                command.Parameters.Add(":vnnoitai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pVNNoiTai;
                command.Parameters.Add(":canqt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCanQT;
                command.Parameters.Add(":nhancau", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNhanCau;
                command.Parameters.Add(":tclac", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTCLat;
                command.Parameters.Add(":lacdung", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLacDung;
                command.Parameters.Add(":tanhinxa", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTANhinXa;
                command.Parameters.Add(":tanhingan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTANhinGan;
                command.Parameters.Add(":sanhinxa", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSANhinXa;
                command.Parameters.Add(":sanhingan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSANhinGan;
                command.Parameters.Add(":skhachquan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSkhachQuan;
                command.Parameters.Add(":schuquan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSchuQuan;
                command.Parameters.Add(":dongthi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDongThi;
                command.Parameters.Add(":hopthi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHopThi;
                command.Parameters.Add(":bdhopthi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBDHopThi;
                command.Parameters.Add(":phuthi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pPhuThi;
                command.Parameters.Add(":vongmac", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pVongMac;
                command.Parameters.Add(":songthip", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSongThiP;
                command.Parameters.Add(":songthit", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSongThiT;
                command.Parameters.Add(":ddsongthi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDDSongThi;
                command.Parameters.Add(":mimat", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMiMat;
                command.Parameters.Add(":mathot", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMatHot;
                command.Parameters.Add(":banphant", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBanPhanT;
                command.Parameters.Add(":banphans", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBanPhanS;
                command.Parameters.Add(":trieuchung", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTrieuChung;
                command.Parameters.Add(":hoangdiem", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHoangDiem;
                command.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                // As on insert, only the date part of pNgayBA is kept.
                command.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                command.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;

                // The row count is ignored, so an update that matched nothing looks the same to
                // the caller as one that changed a row.
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Errors are shown and swallowed in the same way as in AddNew_KBMatLVN, and the
                // method returns normally.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }

        /// <summary>
        /// Saves one record of mostly P and T paired values by choosing between insert and update.
        /// Each argument is forwarded in its original order to AddNew_KBMatTE or
        /// UpdateExist_KBMatTE, so the parameter lists of all three methods must stay aligned.
        /// Unlike the LVN methods it has no try block of its own, so it does not catch exceptions.
        /// </summary>
        public void Insert_KBMatTE
            (
            string pMaBN
           , string pMaKB
           , string pMaBA
           , string pThiLucP
           , string pThiLucT
           , string pThiLucPK
           , string pThiLucTK
           , string pNhanApP
           , string pNhanApT
           , string pChoiMatP
           , string pChoiMatT
           , string pChayNMP
           , string pChayNMT
           , string pSoASP
           , string pSoAST
           , string pMoMatP
           , string pMoMatT
           , string pRucMatP
           , string pRucMatT
           , string pTrieuChungP
           , string pTrieuChungT
           , string pMiMatP
           , string pMiMatT
           , string pLeBoP
           , string pLeBoT
           , string pKetMacP
           , string pKetMacT
           , string pCungMacP
           , string pCungMacT
           , string pVungRiaP
           , string pVungRiaT
           , string pDKGMP
           , string pDKGMT
           , string pSDTonThuongP
           , string pSDTonThuongT
           , string pTienPhongP
           , string pTienPhongT
           , string pGTienPhongP
           , string pGTienPhongT
           , string pMongMatP
           , string pMongMatT
           , string pDongTuP
           , string pDongTuT
           , string pTThuyTinhP
           , string pTthuyTinhT
           , string pDichKinhP
           , string pDichKinhT
           , string pNhanCauP
           , string pNhanCauT
           , string pVanNhanP
           , string pVanNhanT
           , string pDayMatP
           , string pDayMatT
           , string pMaNV
           , DateTime pNgayBA
           , string pMaHSBA
            )
        {
            // The table name is read once here and used only for the existence test; the two
            // called methods are not given it.
            string strTable = oTableName.tbl_c_kbmatte;
            // The existence test uses only pMaBN, pMaBA and pMaHSBA, and pMaKB plays no part. For
            // example, once a row is stored for given mabn, maba and mahsba values, a second call
            // with the same three values and a new pMaKB takes the update branch.
            if (!CheckExist(strTable, pMaBN, pMaBA, pMaHSBA))
            {
                // No row for that key: all 56 arguments go to AddNew_KBMatTE in the order they
                // were received.
                AddNew_KBMatTE(pMaBN, pMaKB, pMaBA, pThiLucP, pThiLucT, pThiLucPK, pThiLucTK, pNhanApP, pNhanApT, pChoiMatP, pChoiMatT, pChayNMP, pChayNMT, pSoASP, pSoAST, pMoMatP,
                    pMoMatT, pRucMatP, pRucMatT, pTrieuChungP, pTrieuChungT, pMiMatP, pMiMatT, pLeBoP, pLeBoT, pKetMacP, pKetMacT, pCungMacP, pCungMacT, pVungRiaP, pVungRiaT,
                    pDKGMP, pDKGMT, pSDTonThuongP, pSDTonThuongT, pTienPhongP, pTienPhongT, pGTienPhongP, pGTienPhongT, pMongMatP, pMongMatT, pDongTuP, pDongTuT, pTThuyTinhP,
                    pTthuyTinhT, pDichKinhP, pDichKinhT, pNhanCauP, pNhanCauT, pVanNhanP, pVanNhanT, pDayMatP, pDayMatT, pMaNV, pNgayBA, pMaHSBA);
            }
            else
            {
                // A row exists: the same 56 arguments go to UpdateExist_KBMatTE. Which row it
                // rewrites, and by which key, is decided inside that method, not by the CheckExist
                // test above.
                UpdateExist_KBMatTE(pMaBN, pMaKB, pMaBA, pThiLucP, pThiLucT, pThiLucPK, pThiLucTK, pNhanApP, pNhanApT, pChoiMatP, pChoiMatT, pChayNMP, pChayNMT, pSoASP, pSoAST,
                    pMoMatP, pMoMatT, pRucMatP, pRucMatT, pTrieuChungP, pTrieuChungT, pMiMatP, pMiMatT, pLeBoP, pLeBoT, pKetMacP, pKetMacT, pCungMacP, pCungMacT, pVungRiaP, pVungRiaT,
                    pDKGMP, pDKGMT, pSDTonThuongP, pSDTonThuongT, pTienPhongP, pTienPhongT, pGTienPhongP, pGTienPhongT, pMongMatP, pMongMatT, pDongTuP, pDongTuT, pTThuyTinhP,
                    pTthuyTinhT, pDichKinhP, pDichKinhT, pNhanCauP, pNhanCauT, pVanNhanP, pVanNhanT, pDayMatP, pDayMatT, pMaNV, pNgayBA, pMaHSBA);
            }
        }
        #endregion
    }
}
