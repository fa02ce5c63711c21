/*
 * Inserts one examination record into a single PostgreSQL table through Npgsql, taking one string
 * argument per column plus a date, and reading two more values from members of the class. The
 * method builds an INSERT statement with a named placeholder for each column, binds each argument
 * to its placeholder, and executes it on the connection bsConn held by the class. Any exception is
 * handed to MsgBoxAdv.Error and not rethrown, so callers get neither a return value nor an
 * exception telling them whether the row was written.
 */
using DataAccess.Entity;
using Npgsql;
using NpgsqlTypes;
using System;
using System.Data.Common;
using System.Windows.Forms;


namespace DataAccess.Adapter
{
    public partial class _KhamBenhAdapter : PgFunctions
    {
        /// <summary>
        /// Most arguments come in pairs ending P and T, each bound to a column of the same stem
        /// ending p and t. Every parameter except pNgayBA is a string, so swapping two arguments at
        /// a call site still compiles and stores the values in the wrong columns. pMaBN, pMaKB,
        /// pMaBA, pSoDo, pSoDo2, pMaNV and pMaHSBA fill the single columns outside those pairs.
        /// </summary>
        public void AddNew_KBMatGL(string pMaBN, string pMaKB, string pMaBA, string pLeDaoP,
         string pLeDaoT, string pMatHotP, string pMatHotT, string pMiMatP,
         string pMiMatT, string pKetMacP, string pKetMacT, string pCuongTuP,
         string pCuongTuT, string pSeoMop, string pSeoMoT, string pBongP,
         string pBongT, string pGiacMacP, string pGiacMacT, string pTTTrongSuotP,
         string pTTTrongSuotT, string pDuongKinhP, string pDuongKinhT, string pDoCongP,
         string pDoCongT, string pPhuNeP, string pPhuNeT, string pTuaP, string pTuaT,
         string pCungMacP, string pCungMacT, string pDanLoiP, string pDanLoiT,
         string pCMSeoMoP, string pCMSeoMoT, string pTienPhongP, string pTienPhongT,
         string pTPDoSauP, string pTPDoSauT, string pHerickP, string pHerickT,
         string pSoiTpP, string pSoiTpT, string pMoTaP, string pMoTaT, string pSoDo,
         string pMongMatP, string pMongMatT, string pMauSacP, string pMauSacT,
         string pThoaiHoaP, string pThoaiHoaT, string pDongTuP, string pDongTuT,
         string pSacToP, string pSacToT, string pPhanXaP, string pPhanXaT,
         string pTThuyTinhP, string pTThuyTinhT, string pTTinhDichP, string pTTinhDichT,
         string pVNLacP, string pVNLacT, string pNhanCauP, string pNhanCauT,
         string pDayMatP, string pDayMatT, string pGiaThiP, string pGiaThiT,
         string pLomGaiP, string pLomGaiT, string pMachMauP, string pMachMauT, string pSoDo2,
         string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string TableName;

            // The table name comes from oTableName and is concatenated into the SQL text rather
            // than bound, because PostgreSQL placeholders can stand only for values and not for
            // identifiers such as a table name.
            TableName = oTableName.tbl_c_kbmatgl;
            // The try block covers building the command, binding the parameters and executing it.
            // A failure at any of these steps jumps to the catch with no row inserted.
            try
            {
                // The column list and the values list are matched by position: the nth column
                // receives the nth placeholder. Adding or removing a column means editing both
                // lists and the matching cmd.Parameters.Add line below.
                string sql = "insert into " + TableName + "(mabn, makb, maba, " +
                 " ledaop, ledaot, mathotp, mathott, mimatp, mimatt, ketmacp, " +
                 " ketmact, cuongtup, cuongtut, seomop, seomot, bongp, bongt, " +
                 " giacmacp, giacmact, tttrongsuotp, tttrongsuott, duongkinhp, " +
                 " duongkinht, docongp, docongt, phunep, phunet, tuap, tuat, " +
                 " cungmacp, cungmact, danloip, danloit, cmseomop, cmseomot, " +
                 " tienphongp, tienphongt, tpdosaup, tpdosaut, herickp, herickt, " +
                 " soitpp, soitpt, motap, motat, sodo, mongmacp, mongmact, mausacp, " +
                 " mausact, thoaihoap, thoaihoat, dongtup, dongtut, sactop, sactot, " +
                 " phanxap, phanxat, tthuytinhp, tthuytinht, ttinhdichp, ttinhdicht, " +
                 " vnlacp, vnlact, nhancaup, nhancaut, daymatp, daymatt, giathip, " +
                 " giathit, lomgaip, lomgait, machmaup, machmaut, sodo2, manv, " +
                 " ngayba, mahsba, thangkt, namkt)" +

                 " values (:mabn, :makb, :maba, :ledaop, :ledaot, :mathotp, :mathott, :mimatp, " +
                 " :mimatt, :ketmacp, :ketmact, :cuongtup, :cuongtut, :seomop, :seomot, " +
                 " :bongp, :bongt, :giacmacp, :giacmact, :tttrongsuotp, :tttrongsuott, " +
                 " :duongkinhp, :duongkinht, :docongp, :docongt, :phunep, :phunet, :tuap, " +
                 " :tuat, :cungmacp, :cungmact, :danloip, :danloit, :cmseomop, :cmseomot, " +
                 " :tienphongp, :tienphongt, :tpdosaup, :tpdosaut, :herickp, :herickt, :soitpp, " +
                 " :soitpt, :motap, :motat, :sodo, :mongmacp, :mongmact, :mausacp, :mausact, " +
                 " :thoaihoap, :thoaihoat, :dongtup, :dongtut, :sactop, :sactot, :phanxap, " +
                 " :phanxat, :tthuytinhp, :tthuytinht, :ttinhdichp, :ttinhdicht, :vnlacp, " +
                 " :vnlact, :nhancaup, :nhancaut, :daymatp, :daymatt, :giathip, :giathit, " +
                 " :lomgaip, :lomgait, :machmaup, :machmaut, :sodo2, :manv, :ngayba, :mahsba, " +
                 " :thangkt, :namkt)";


                // The command runs on bsConn as it is, and this method neither opens nor closes
                // it. The connection must already be open; otherwise ExecuteNonQuery throws and
                // the error goes to the catch.
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                // Each Add names a placeholder from sql and sets its type explicitly to varchar.
                // The strings are sent as bound values rather than spliced into the statement, so
                // quotes in free-text fields are stored as written.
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
                cmd.Parameters.Add(":tttrongsuotp", NpgsqlDbType.Varchar).Value =
                 pTTTrongSuotP;
                cmd.Parameters.Add(":tttrongsuott", NpgsqlDbType.Varchar).Value =
                 pTTTrongSuotT;
                cmd.Parameters.Add(":duongkinhp", NpgsqlDbType.Varchar).Value =
                 pDuongKinhP;
                cmd.Parameters.Add(":duongkinht", NpgsqlDbType.Varchar).Value =
                 pDuongKinhT;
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
                cmd.Parameters.Add(":tienphongp", NpgsqlDbType.Varchar).Value =
                 pTienPhongP;
                cmd.Parameters.Add(":tienphongt", NpgsqlDbType.Varchar).Value =
                 pTienPhongT;
                cmd.Parameters.Add(":tpdosaup", NpgsqlDbType.Varchar).Value = pTPDoSauP;
                cmd.Parameters.Add(":tpdosaut", NpgsqlDbType.Varchar).Value = pTPDoSauT;
                cmd.Parameters.Add(":herickp", NpgsqlDbType.Varchar).Value = pHerickP;
                cmd.Parameters.Add(":herickt", NpgsqlDbType.Varchar).Value = pHerickT;
                cmd.Parameters.Add(":soitpp", NpgsqlDbType.Varchar).Value = pSoiTpP;
                cmd.Parameters.Add(":soitpt", NpgsqlDbType.Varchar).Value = pSoiTpT;
                cmd.Parameters.Add(":motap", NpgsqlDbType.Varchar).Value = pMoTaP;
                cmd.Parameters.Add(":motat", NpgsqlDbType.Varchar).Value = pMoTaT;
                cmd.Parameters.Add(":sodo", NpgsqlDbType.Varchar).Value = pSoDo;
                // The columns here are mongmacp and mongmact, while the arguments are pMongMatP
                // and pMongMatT. Binding matches on the placeholder name, so these values go into
                // the mongmacp and mongmact columns.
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
                cmd.Parameters.Add(":tthuytinhp", NpgsqlDbType.Varchar).Value =
                 pTThuyTinhP;
                cmd.Parameters.Add(":tthuytinht", NpgsqlDbType.Varchar).Value =
                 pTThuyTinhT;
                cmd.Parameters.Add(":ttinhdichp", NpgsqlDbType.Varchar).Value =
                 pTTinhDichP;
                cmd.Parameters.Add(":ttinhdicht", NpgsqlDbType.Varchar).Value =
                 pTTinhDichT;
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
                // ngayba is the only parameter typed NpgsqlDbType.Date rather than Varchar.
                // pNgayBA is a DateTime sent as a date, so a time of day it carries is not kept in
                // the row.
                cmd.Parameters.Add(":ngayba", NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA;
                // thangkt and namkt are the only values not passed in as arguments. They are read
                // from strThang and strNam at the moment of the call, so two calls with identical
                // arguments can store different values here if those members change in between.
                cmd.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = strThang;
                cmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = strNam;


                // The affected-row count returned by ExecuteNonQuery is discarded, so success
                // shows only as the absence of an error report. Two calls with the same arguments
                // issue two separate inserts, and whether the second is rejected depends on the
                // table's constraints, not on this code.
                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                // The exception is passed to MsgBoxAdv.Error with a fixed Vietnamese message and
                // then swallowed. The method returns normally after a failure just as after a
                // success, so calling code cannot branch on the outcome.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }
    }
}
