/*
 * Writes eye-examination data into two PostgreSQL tables, whose names come from oTableName, using
 * Npgsql commands on the shared connection bsConn. One method overwrites an existing tbl_c_kbmatgl
 * row. The tbl_c_kbtqmat table is written through an entry point that asks CheckExist whether a
 * row is present, then calls either the insert method or the update method with the same
 * arguments. Values are bound as named parameters, all varchar except the date column, and bsConn
 * is used as it is, without being opened or closed here. Each method catches its own exceptions
 * and shows them through MsgBoxAdv.Error, so callers get neither a result nor an exception.
 */
using System;
using Npgsql;
using NpgsqlTypes;
using System.Windows.Forms;
using LibraryApp;

namespace DataAccess.Adapter
{
    public partial class _KhamBenhAdapter : PgFunctions
    {
        #region-------Update, Insert-------
        /// <summary>
        /// Overwrites the descriptive columns of the tbl_c_kbmatgl row matched by mabn, maba and
        /// makb. Arguments ending in P and T feed columns ending in p and t. No row is inserted: if
        /// nothing matches, nothing changes and no message appears. The three key columns are only
        /// matched, never rewritten.
        /// </summary>
        public void UpdateExist_KBMatGL(string pMaBN, string pMaKB, string pMaBA, string pLeDaoP, string pLeDaoT, string pMatHotP, string pMatHotT, string pMiMatP, string pMiMatT, string pKetMacP, string pKetMacT, string pCuongTuP, string pCuongTuT, string pSeoMop, string pSeoMoT, string pBongP, string pBongT, string pGiacMacP, string pGiacMacT, string pTTTrongSuotP, string pTTTrongSuotT, string pDuongKinhP, string pDuongKinhT, string pDoCongP, string pDoCongT, string pPhuNeP, string pPhuNeT, string pTuaP, string pTuaT, string pCungMacP, string pCungMacT, string pDanLoiP, string pDanLoiT, string pCMSeoMoP, string pCMSeoMoT, string pTienPhongP, string pTienPhongT, string pTPDoSauP, string pTPDoSauT, string pHerickP, string pHerickT, string pSoiTpP, string pSoiTpT, string pMoTaP, string pMoTaT, string pSoDo, string pMongMatP, string pMongMatT, string pMauSacP, string pMauSacT, string pThoaiHoaP, string pThoaiHoaT, string pDongTuP, string pDongTuT, string pSacToP, string pSacToT, string pPhanXaP, string pPhanXaT, string pTThuyTinhP, string pTThuyTinhT, string pTTinhDichP, string pTTinhDichT, string pVNLacP, string pVNLacT, string pNhanCauP, string pNhanCauT, string pDayMatP, string pDayMatT, string pGiaThiP, string pGiaThiT, string pLomGaiP, string pLomGaiT, string pMachMauP, string pMachMauT, string pSoDo2, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // Only the table name is concatenated into the SQL text. Every value below goes
            // through a parameter, so argument contents never become part of the statement.
            string strT = oTableName.tbl_c_kbmatgl;
            try
            {

                // The last SET item, mahsba, has no trailing comma because the WHERE clause
                // follows it. A column added after it needs a comma on the previous line, or the
                // statement fails and ends in the catch.
                string strSql = "update " + strT + " set " +
                   " ledaop = :ledaop, " +
                   " ledaot = :ledaot, " +
                    " mathotp = :mathotp, " +
                    " mathott = :mathott, " +
                    " mimatp = :mimatp, " +
                    " mimatt = :mimatt, " +
                    " ketmacp = :ketmacp, " +
                    " ketmact = :ketmact, " +
                    " cuongtup = :cuongtup, " +
                    " cuongtut = :cuongtut, " +
                    " seomop = :seomop, " +
                    " seomot = :seomot, " +
                    " bongp = :bongp, " +
                    " bongt = :bongt, " +
                    " giacmacp = :giacmacp, " +
                    " giacmact = :giacmact, " +
                    " tttrongsuotp = :tttrongsuotp, " +
                    " tttrongsuott = :tttrongsuott, " +
                    " duongkinhp = :duongkinhp, " +
                    " duongkinht = :duongkinht, " +
                    " docongp = :docongp, " +
                    " docongt = :docongt, " +
                    " phunep = :phunep, " +
                    " phunet = :phunet, " +
                    " tuap = :tuap, " +
                    " tuat = :tuat, " +
                    " cungmacp = :cungmacp, " +
                    " cungmact = :cungmact, " +
                    " danloip = :danloip, " +
                    " danloit = :danloit, " +
                    " cmseomop = :cmseomop, " +
                    " cmseomot = :cmseomot, " +
                    " tienphongp = :tienphongp, " +
                    " tienphongt = :tienphongt, " +
                    " tpdosaup = :tpdosaup, " +
                    " tpdosaut = :tpdosaut, " +
                    " herickp = :herickp, " +
                    " herickt = :herickt, " +
                    " soitpp = :soitpp, " +
                    " soitpt = :soitpt, " +
                    " motap = :motap, " +
                    " motat = :motat, " +
                    " sodo = :sodo, " +
                    " mongmacp = :mongmacp, " +
                    " mongmact = :mongmact, " +
                    " mausacp = :mausacp, " +
                    " mausact = :mausact, " +
                    " thoaihoap = :thoaihoap, " +
                    " thoaihoat = :thoaihoat, " +
                    " dongtup = :dongtup, " +
                    " dongtut = :dongtut, " +
                    " sactop = :sactop, " +
                    " sactot = :sactot, " +
                    " phanxap = :phanxap, " +
                    " phanxat = :phanxat, " +
                    " tthuytinhp = :tthuytinhp, " +
                    " tthuytinht = :tthuytinht, " +
                    " ttinhdichp = :ttinhdichp, " +
                    " ttinhdicht = :ttinhdicht, " +
                    " vnlacp = :vnlacp, " +
                    " vnlact = :vnlact, " +
                    " nhancaup = :nhancaup, " +
                    " nhancaut = :nhancaut, " +
                    " daymatp = :daymatp, " +
                    " daymatt = :daymatt, " +
                    " giathip = :giathip, " +
                    " giathit = :giathit, " +
                    " lomgaip = :lomgaip, " +
                    " lomgait = :lomgait, " +
                    " machmaup = :machmaup, " +
                    " machmaut = :machmaut, " +
                    " sodo2 = :sodo2, " +
                    " manv = :manv, " +
                    " ngayba = :ngayba, " +
                    " mahsba =:mahsba  " +
                    " where mabn = :mabn AND maba = :maba and " +
                    " makb = :makb ";

                // The command runs on bsConn as it is. If that connection is not open,
                // ExecuteNonQuery throws, and the catch below shows the message.
                NpgsqlCommand cmd = new NpgsqlCommand(strSql, bsConn);

                // Parameters are matched to the placeholders by name, so the order of these Add
                // calls does not need to follow the SET list. Every placeholder in the text still
                // needs a parameter with the same name, or execution throws into the catch.
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":ledaop", NpgsqlDbType.Varchar).Value = pLeDaoP;
                cmd.Parameters.Add(":ledaot", NpgsqlDbType.Varchar).Value = pLeDaoT;
                cmd.Parameters.Add(":mathotp", NpgsqlDbType.Varchar).Value = pMatHotP;
                cmd.Parameters.Add(":mathott", NpgsqlDbType.Varchar).Value = pMatHotT;
                cmd.Parameters.Add(":mimatp", NpgsqlDbType.Varchar).Value = pMiMatP;
                cmd.Parameters.Add(":mimatt", NpgsqlDbType.Varchar).Value = pMiMatT;
                cmd.Parameters.Add(":ketmacp", NpgsqlDbType.Varchar).Value = pKetMacP;
                cmd.Parameters.Add(":ketmact", NpgsqlDbType.Varchar).Value = pKetMacT;
                cmd.Parameters.Add(":cuongtup", NpgsqlDbType.Varchar).Value = pCuongTuP;
                cmd.Parameters.Add(":cuongtut", NpgsqlDbType.Varchar).Value = pCuongTuT;
                cmd.Parameters.Add(":seomop", NpgsqlDbType.Varchar).Value = pSeoMop;
                cmd.Parameters.Add(":seomot", NpgsqlDbType.Varchar).Value = pSeoMoT;
                cmd.Parameters.Add(":bongp", NpgsqlDbType.Varchar).Value = pBongP;
                cmd.Parameters.Add(":bongt", NpgsqlDbType.Varchar).Value = pBongT;
                cmd.Parameters.Add(":giacmacp", NpgsqlDbType.Varchar).Value = pGiacMacP;
                cmd.Parameters.Add(":giacmact", NpgsqlDbType.Varchar).Value = pGiacMacT;
                cmd.Parameters.Add(":tttrongsuotp", NpgsqlDbType.Varchar).Value = pTTTrongSuotP;
                cmd.Parameters.Add(":tttrongsuott", NpgsqlDbType.Varchar).Value = pTTTrongSuotT;
                cmd.Parameters.Add(":duongkinhp", NpgsqlDbType.Varchar).Value = pDuongKinhP;
                cmd.Parameters.Add(":duongkinht", NpgsqlDbType.Varchar).Value = pDuongKinhT;
                cmd.Parameters.Add(":docongp", NpgsqlDbType.Varchar).Value = pDoCongP;
                cmd.Parameters.Add(":docongt", NpgsqlDbType.Varchar).Value = pDoCongT;
                cmd.Parameters.Add(":phunep", NpgsqlDbType.Varchar).Value = pPhuNeP;
                cmd.Parameters.Add(":phunet", NpgsqlDbType.Varchar).Value = pPhuNeT;
                cmd.Parameters.Add(":tuap", NpgsqlDbType.Varchar).Value = pTuaP;
                cmd.Parameters.Add(":tuat", NpgsqlDbType.Varchar).Value = pTuaT;
                cmd.Parameters.Add(":cungmacp", NpgsqlDbType.Varchar).Value = pCungMacP;
                cmd.Parameters.Add(":cungmact", NpgsqlDbType.Varchar).Value = pCungMacT;
                cmd.Parameters.Add(":danloip", NpgsqlDbType.Varchar).Value = pDanLoiP;
                cmd.Parameters.Add(":danloit", NpgsqlDbType.Varchar).Value = pDanLoiT;
                cmd.Parameters.Add(":cmseomop", NpgsqlDbType.Varchar).Value = pCMSeoMoP;
                cmd.Parameters.Add(":cmseomot", NpgsqlDbType.Varchar).Value = pCMSeoMoT;
                cmd.Parameters.Add(":tienphongp", NpgsqlDbType.Varchar).Value = pTienPhongP;
                cmd.Parameters.Add(":tienphongt", NpgsqlDbType.Varchar).Value = pTienPhongT;
                cmd.Parameters.Add(":tpdosaup", NpgsqlDbType.Varchar).Value = pTPDoSauP;
                cmd.Parameters.Add(":tpdosaut", NpgsqlDbType.Varchar).Value = pTPDoSauT;
                cmd.Parameters.Add(":herickp", NpgsqlDbType.Varchar).Value = pHerickP;
                cmd.Parameters.Add(":herickt", NpgsqlDbType.Varchar).Value = pHerickT;
                cmd.Parameters.Add(":soitpp", NpgsqlDbType.Varchar).Value = pSoiTpP;
                cmd.Parameters.Add(":soitpt", NpgsqlDbType.Varchar).Value = pSoiTpT;
                cmd.Parameters.Add(":motap", NpgsqlDbType.Varchar).Value = pMoTaP;
                cmd.Parameters.Add(":motat", NpgsqlDbType.Varchar).Value = pMoTaT;
                // sodo is a single column with no p/t pair, like sodo2 further down.
                cmd.Parameters.Add(":sodo", NpgsqlDbType.Varchar).Value = pSoDo;
                // The column here is mongmacp, filled from pMongMatP. The binding follows the
                // placeholder name, so the different spelling of the argument has no effect on
                // which column is written.
                cmd.Parameters.Add(":mongmacp", NpgsqlDbType.Varchar).Value = pMongMatP;
                cmd.Parameters.Add(":mongmact", NpgsqlDbType.Varchar).Value = pMongMatT;
                cmd.Parameters.Add(":mausacp", NpgsqlDbType.Varchar).Value = pMauSacP;
                cmd.Parameters.Add(":mausact", NpgsqlDbType.Varchar).Value = pMauSacT;
                cmd.Parameters.Add(":thoaihoap", NpgsqlDbType.Varchar).Value = pThoaiHoaP;
                cmd.Parameters.Add(":thoaihoat", NpgsqlDbType.Varchar).Value = pThoaiHoaT;
                cmd.Parameters.Add(":dongtup", NpgsqlDbType.Varchar).Value = pDongTuP;
                cmd.Parameters.Add(":dongtut", NpgsqlDbType.Varchar).Value = pDongTuT;
                cmd.Parameters.Add(":sactop", NpgsqlDbType.Varchar).Value = pSacToP;
                cmd.Parameters.Add(":sactot", NpgsqlDbType.Varchar).Value = pSacToT;
                cmd.Parameters.Add(":phanxap", NpgsqlDbType.Varchar).Value = pPhanXaP;
                cmd.Parameters.Add(":phanxat", NpgsqlDbType.Varchar).Value = pPhanXaT;
                cmd.Parameters.Add(":tthuytinhp", NpgsqlDbType.Varchar).Value = pTThuyTinhP;
                cmd.Parameters.Add(":tthuytinht", NpgsqlDbType.Varchar).Value = pTThuyTinhT;
                cmd.Parameters.Add(":ttinhdichp", NpgsqlDbType.Varchar).Value = pTTinhDichP;
                cmd.Parameters.Add(":ttinhdicht", NpgsqlDbType.Varchar).Value = pTTinhDichT;
                cmd.Parameters.Add(":vnlacp", NpgsqlDbType.Varchar).Value = pVNLacP;
                cmd.Parameters.Add(":vnlact", NpgsqlDbType.Varchar).Value = pVNLacT;
                cmd.Parameters.Add(":nhancaup", NpgsqlDbType.Varchar).Value = pNhanCauP;
                cmd.Parameters.Add(":nhancaut", NpgsqlDbType.Varchar).Value = pNhanCauT;
                cmd.Parameters.Add(":daymatp", NpgsqlDbType.Varchar).Value = pDayMatP;
                cmd.Parameters.Add(":daymatt", NpgsqlDbType.Varchar).Value = pDayMatT;
                cmd.Parameters.Add(":giathip", NpgsqlDbType.Varchar).Value = pGiaThiP;
                cmd.Parameters.Add(":giathit", NpgsqlDbType.Varchar).Value = pGiaThiT;
                cmd.Parameters.Add(":lomgaip", NpgsqlDbType.Varchar).Value = pLomGaiP;
                cmd.Parameters.Add(":lomgait", NpgsqlDbType.Varchar).Value = pLomGaiT;
                cmd.Parameters.Add(":machmaup", NpgsqlDbType.Varchar).Value = pMachMauP;
                cmd.Parameters.Add(":machmaut", NpgsqlDbType.Varchar).Value = pMachMauT;
                cmd.Parameters.Add(":sodo2", NpgsqlDbType.Varchar).Value = pSoDo2;
                cmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                // Because this parameter is typed Date, only the calendar day of pNgayBA is
                // stored. A value carrying a time such as 14:30 is saved as that day alone.
                cmd.Parameters.Add(":ngayba", NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA;
                // The affected-row count is discarded. The caller cannot tell an update of one row
                // from a WHERE clause that matched none.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // After the message is shown, the exception is not rethrown. The caller continues
                // as though the write had succeeded.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }

        /// <summary>
        /// Despite its name, this method either inserts or updates a tbl_c_kbtqmat row. It forwards
        /// its full argument list unchanged to whichever branch it takes.
        /// </summary>
        public void Insert_KBTQMat(string pMaBN, string pMaKB, string pMaBA, string pToanThan, string pHoHap, string pXuongKhop, string pTuanHoan, string pTietNieu, string pTieuHoa, string pTMH, string pTomTat, string pMaICD, string pKqCDoan, string pMaICDp, string pKqCDoanP, string pPhanBiet, string pTienLuong, string pPPDT, string pCheDoAn, string pKienCu, string pChamSoc, string pMaNV, System.DateTime pNgayBA, string pMaHSBA)
        {
            // The same table name goes to CheckExist, so the check and the write that follows
            // target the same table.
            string strT = oTableName.tbl_c_kbtqmat;
            // CheckExist receives pMaBN, pMaBA and pMaHSBA, but not pMaKB. The update in the else
            // branch matches its row by mabn, maba and makb instead, and sets mahsba. Keep both
            // key sets in mind when changing either one. When CheckExist returns false the insert
            // path runs; otherwise the update path runs.
            if (!CheckExist(strT, pMaBN, pMaBA, pMaHSBA))
            {
                AddNew_KBTQMat(pMaBN, pMaKB, pMaBA, pToanThan, pHoHap, pXuongKhop, pTuanHoan, pTietNieu, pTieuHoa, pTMH, pTomTat, pMaICD, pKqCDoan, pMaICDp, pKqCDoanP, pPhanBiet, pTienLuong, pPPDT, pCheDoAn, pKienCu, pChamSoc, pMaNV, pNgayBA, pMaHSBA);
            }
            else
            {
                // Both branches take the identical argument list. A new column therefore has to be
                // added here, in AddNew_KBTQMat and in UpdateExist_KBTQMat together.
                UpdateExist_KBTQMat(pMaBN, pMaKB, pMaBA, pToanThan, pHoHap, pXuongKhop, pTuanHoan, pTietNieu, pTieuHoa, pTMH, pTomTat, pMaICD, pKqCDoan, pMaICDp, pKqCDoanP, pPhanBiet, pTienLuong, pPPDT, pCheDoAn, pKienCu, pChamSoc, pMaNV, pNgayBA, pMaHSBA);
            }
        }

        /// <summary>
        /// Inserts one tbl_c_kbtqmat row containing every argument plus thangkt and namkt. It makes
        /// no existence check of its own; Insert_KBTQMat is the path that checks first.
        /// </summary>
        public void AddNew_KBTQMat(string pMaBN, string pMaKB, string pMaBA, string pToanThan, string pHoHap, string pXuongKhop, string pTuanHoan, string pTietNieu, string pTieuHoa, string pTMH, string pTomTat, string pMaICD, string pKqCDoan, string pMaICDp, string pKqCDoanP, string pPhanBiet, string pTienLuong, string pPPDT, string pCheDoAn, string pKienCu, string pChamSoc, string pMaNV, System.DateTime pNgayBA, string pMaHSBA)
        {
            // As in the other methods, only the table name is concatenated into the SQL, and all
            // values are passed as parameters.
            string strT = oTableName.tbl_c_kbtqmat;
            try
            {
                // INSERT pairs the column list and the VALUES list by position. Both lists hold 26
                // entries in the same order, so any column added to one must go at the same place
                // in the other.
                string strSql = "insert into " + strT +
                    "(mabn, makb, maba, toanthan, hohap, xuongkhop, tuanhoan, tietnieu, tieuhoa, tmh, tomtat, maicd, kqcdoan, maicdp, kqcdoanp, phanbiet, tienluong, ppdt, chedoan, kiencu, chamsoc, manv, ngayba, mahsba, thangkt, namkt) " +
                    " values (:mabn, :makb, :maba, :toanthan, :hohap, :xuongkhop, :tuanhoan, :tietnieu, :tieuhoa, :tmh, :tomtat, :maicd, :kqcdoan, :maicdp, :kqcdoanp, :phanbiet, :tienluong, :ppdt, :chedoan, :kiencu, :chamsoc, :manv, :ngayba, :mahsba, :thangkt, :namkt)";

                // The command uses the shared bsConn. An unopened connection makes ExecuteNonQuery
                // throw, and that exception ends in this method's catch.
                NpgsqlCommand cmd = new NpgsqlCommand(strSql, bsConn);
                // Each placeholder in the VALUES list needs a parameter with a matching name here.
                // The order of the Add calls does not matter, because binding is by name.
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":toanthan", NpgsqlDbType.Varchar).Value = pToanThan;
                cmd.Parameters.Add(":hohap", NpgsqlDbType.Varchar).Value = pHoHap;
                cmd.Parameters.Add(":xuongkhop", NpgsqlDbType.Varchar).Value = pXuongKhop;
                cmd.Parameters.Add(":tuanhoan", NpgsqlDbType.Varchar).Value = pTuanHoan;
                cmd.Parameters.Add(":tietnieu", NpgsqlDbType.Varchar).Value = pTietNieu;
                cmd.Parameters.Add(":tieuhoa", NpgsqlDbType.Varchar).Value = pTieuHoa;
                cmd.Parameters.Add(":tmh", NpgsqlDbType.Varchar).Value = pTMH;
                cmd.Parameters.Add(":tomtat", NpgsqlDbType.Varchar).Value = pTomTat;
                cmd.Parameters.Add(":maicd", NpgsqlDbType.Varchar).Value = pMaICD;
                cmd.Parameters.Add(":kqcdoan", NpgsqlDbType.Varchar).Value = pKqCDoan;
                cmd.Parameters.Add(":maicdp", NpgsqlDbType.Varchar).Value = pMaICDp;
                cmd.Parameters.Add(":kqcdoanp", NpgsqlDbType.Varchar).Value = pKqCDoanP;
                cmd.Parameters.Add(":phanbiet", NpgsqlDbType.Varchar).Value = pPhanBiet;
                cmd.Parameters.Add(":tienluong", NpgsqlDbType.Varchar).Value = pTienLuong;
                cmd.Parameters.Add(":ppdt", NpgsqlDbType.Varchar).Value = pPPDT;
                cmd.Parameters.Add(":chedoan", NpgsqlDbType.Varchar).Value = pCheDoAn;
                cmd.Parameters.Add(":kiencu", NpgsqlDbType.Varchar).Value = pKienCu;
                cmd.Parameters.Add(":chamsoc", NpgsqlDbType.Varchar).Value = pChamSoc;
                cmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                // Typed as Date, so any time-of-day part of pNgayBA is dropped and only the day is
                // stored.
                cmd.Parameters.Add(":ngayba", NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA;
                // thangkt and namkt take their values from the instance members strThang and
                // strNam, not from arguments. Whatever those hold when the call runs is what gets
                // stored. The update method never writes these two columns, so they keep their
                // values from the insert.
                cmd.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = strThang;
                cmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = strNam;

                // The affected-row count is not used. Success is inferred only from the absence of
                // an exception.
                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                // The exception is shown and then dropped. Insert_KBTQMat and any other caller get
                // no sign that the row was not written.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }

        /// <summary>
        /// Overwrites the tbl_c_kbtqmat row matched by mabn, maba and makb, setting every passed
        /// column except those three keys. thangkt and namkt are left as they were. If no row
        /// matches, nothing changes and no message is shown.
        /// </summary>
        public void UpdateExist_KBTQMat(string pMaBN, string pMaKB, string pMaBA, string pToanThan, string pHoHap, string pXuongKhop, string pTuanHoan, string pTietNieu, string pTieuHoa, string pTMH, string pTomTat, string pMaICD, string pKqCDoan, string pMaICDp, string pKqCDoanP, string pPhanBiet, string pTienLuong, string pPPDT, string pCheDoAn, string pKienCu, string pChamSoc, string pMaNV, System.DateTime pNgayBA, string pMaHSBA)
        {
            string strT = oTableName.tbl_c_kbtqmat;
            try
            {
                // Here mahsba is written as a value rather than used as a filter, even though
                // Insert_KBTQMat passes it to CheckExist when deciding to come here.
                string strSql = "update " + strT + " set " +
                "toanthan = :toanthan, " +
                "hohap = :hohap, " +
                "xuongkhop = :xuongkhop, " +
                "tuanhoan = :tuanhoan, " +
                "tietnieu = :tietnieu, " +
                "tieuhoa = :tieuhoa, " +
                "tmh = :tmh, " +
                "tomtat = :tomtat, " +
                "maicd = :maicd, " +
                "kqcdoan = :kqcdoan, " +
                "maicdp = :maicdp, " +
                "kqcdoanp = :kqcdoanp, " +
                "phanbiet = :phanbiet, " +
                "tienluong = :tienluong, " +
                "ppdt = :ppdt, " +
                "chedoan = :chedoan, " +
                "kiencu = :kiencu, " +
                "chamsoc = :chamsoc, " +
                "manv = :manv, " +
                "ngayba = :ngayba, " +
                "mahsba = :mahsba " +
                "where mabn = :mabn AND maba = :maba AND makb = :makb ";

                // Runs on bsConn without opening it, so the connection must already be open for
                // the update to reach the database.
                NpgsqlCommand cmd = new NpgsqlCommand(strSql, bsConn);

                // pMaKB binds only to the WHERE clause. The row's makb value is used to find the
                // row and is never changed.
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":toanthan", NpgsqlDbType.Varchar).Value = pToanThan;
                cmd.Parameters.Add(":hohap", NpgsqlDbType.Varchar).Value = pHoHap;
                cmd.Parameters.Add(":xuongkhop", NpgsqlDbType.Varchar).Value = pXuongKhop;
                cmd.Parameters.Add(":tuanhoan", NpgsqlDbType.Varchar).Value = pTuanHoan;
                cmd.Parameters.Add(":tietnieu", NpgsqlDbType.Varchar).Value = pTietNieu;
                cmd.Parameters.Add(":tieuhoa", NpgsqlDbType.Varchar).Value = pTieuHoa;
                cmd.Parameters.Add(":tmh", NpgsqlDbType.Varchar).Value = pTMH;
                cmd.Parameters.Add(":tomtat", NpgsqlDbType.Varchar).Value = pTomTat;
                cmd.Parameters.Add(":maicd", NpgsqlDbType.Varchar).Value = pMaICD;
                cmd.Parameters.Add(":kqcdoan", NpgsqlDbType.Varchar).Value = pKqCDoan;
                cmd.Parameters.Add(":maicdp", NpgsqlDbType.Varchar).Value = pMaICDp;
                cmd.Parameters.Add(":kqcdoanp", NpgsqlDbType.Varchar).Value = pKqCDoanP;
                cmd.Parameters.Add(":phanbiet", NpgsqlDbType.Varchar).Value = pPhanBiet;
                cmd.Parameters.Add(":tienluong", NpgsqlDbType.Varchar).Value = pTienLuong;
                cmd.Parameters.Add(":ppdt", NpgsqlDbType.Varchar).Value = pPPDT;
                cmd.Parameters.Add(":chedoan", NpgsqlDbType.Varchar).Value = pCheDoAn;
                cmd.Parameters.Add(":kiencu", NpgsqlDbType.Varchar).Value = pKienCu;
                cmd.Parameters.Add(":chamsoc", NpgsqlDbType.Varchar).Value = pChamSoc;
                cmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                // Date-typed, so only the calendar day of pNgayBA is kept.
                cmd.Parameters.Add(":ngayba", NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA;
                // The return value is ignored, so an update that matches zero rows looks the same
                // to the caller as one that matches a row.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The message is shown and the method returns normally. A failed update is
                // therefore invisible to the calling code, as with the other write methods.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }


        #endregion
    }
}
