/*
 * Writes patient examination and transfusion records to PostgreSQL through the shared connection
 * bsConn, as one part of the partial class _KhamBenhAdapter. Each method that runs SQL builds it
 * with the table name from oTableName, binds every value as a typed Npgsql parameter and runs
 * ExecuteNonQuery. None of them opens bsConn, so it must already be open. The Insert_ methods call
 * CheckExist with mabn, maba and mahsba first. They then either add a record or replace the
 * existing one: by update for the KBRHM table, or by delete-and-reinsert for BNTruyenMau. Methods
 * that run SQL catch every exception and pass it to MsgBoxAdv.Error rather than returning a result
 * or rethrowing.
 */
using System;
using System.Data;
using Npgsql;

namespace DataAccess.Adapter
{
    public partial class _KhamBenhAdapter : PgFunctions
    {
        #region Kham benh huyet hoc
        /// <summary>
        /// Inserts one row built from all the arguments plus the month and year fields. It does no
        /// existence check, so a second call with the same mabn, maba and makb tries to add another
        /// row. Anything the database rejects ends in the catch below.
        /// </summary>
        public void AddNew_KBHuyetHoc(string pMaBN, string pMaKB, string pMaBA, string pTinhThan, string pHinhDang, string pDa, string pNiemMac, string pTrieuChungXH, string pLTMong, 
                    string pTCPhu, string pTuyenGiap, string pGanKT, string pGanMD, string pGanBo, string pGanMG, string pGanDau,
                    string pLachKT, string pLachMD, string pLachBo, string pLachMG, string pLachDau, string pHachVT, string pHachKT,
                    string pHachSL, string pHachDD, string pHachDau, string pThanKinh, string pTimMach, string pHoHap, string pTieuHoa,
                    string pTietNieu, string pKhac, string pCanLS, string pTomTatBA, string pPhanBiet, string pTienLuong,
                    string pHuongDT, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // Only the table name is joined into the SQL text. Every value goes through a
            // parameter.
            string strTableName = oTableName.tbl_c_kbhuyethoc; 
            try
            {
                // The column list and the VALUES list pair up by position. A new column needs an
                // entry in both lists and a matching Parameters.Add call, or the command fails on
                // an unbound or misplaced placeholder.
                string strSQL = "insert into " + strTableName + "(mabn, makb, maba, tinhthan, hinhdanh, da, niemmac, trieuchungxh," +
                "ltmong, tcphu, tuyengiap, gankt, ganmd, ganbo, ganmg, gandau, lachkt, lachmd, lachbo, lachmg, lachdau, hachvt, hachkt, " +
                "hachsl, hachdd, hachdau, thankinh, timmach, hohap, tieuhoa, tietnieu, khac, canls, tomtatba, phanbiet, tienluong, " +
                "huongdt, manv, ngayba, mahsba, thangkt, namkt) " +
                " values (:mabn, :makb, :maba, :tinhthan, :hinhdanh, :da, :niemmac, :trieuchungxh," +
                ":ltmong, :tcphu, :tuyengiap, :gankt, :ganmd, :ganbo, :ganmg, :gandau, :lachkt, :lachmd, :lachbo, :lachmg, :lachdau, " +
                ":hachvt, :hachkt, :hachsl, :hachdd, :hachdau, :thankinh, :timmach, :hohap, :tieuhoa, :tietnieu, :khac, :canls, :tomtatba, " +
                ":phanbiet, :tienluong, :huongdt, :manv, :ngayba, :mahsba, :thangkt, :namkt)";
                // The command runs on the class-wide connection bsConn. If bsConn is closed,
                // ExecuteNonQuery throws and the catch reports it.
                NpgsqlCommand bscmd = new NpgsqlCommand(strSQL, bsConn);

                // Npgsql matches these parameters to placeholders by name, so the order of the Add
                // calls does not have to follow the SQL text.
                bscmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                bscmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                bscmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                bscmd.Parameters.Add(":tinhthan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTinhThan;
                bscmd.Parameters.Add(":hinhdanh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHinhDang;
                bscmd.Parameters.Add(":da", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDa;
                bscmd.Parameters.Add(":niemmac", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNiemMac;
                bscmd.Parameters.Add(":trieuchungxh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTrieuChungXH;
                bscmd.Parameters.Add(":ltmong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLTMong;
                bscmd.Parameters.Add(":tcphu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTCPhu;
                bscmd.Parameters.Add(":tuyengiap", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTuyenGiap;
                bscmd.Parameters.Add(":gankt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pGanKT;
                bscmd.Parameters.Add(":ganmd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pGanMD;
                bscmd.Parameters.Add(":ganbo", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pGanBo;
                bscmd.Parameters.Add(":ganmg", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pGanMG;
                bscmd.Parameters.Add(":gandau", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pGanDau;
                bscmd.Parameters.Add(":lachkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLachKT;
                bscmd.Parameters.Add(":lachmd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLachMD;
                bscmd.Parameters.Add(":lachbo", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLachBo;
                bscmd.Parameters.Add(":lachmg", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLachMG;
                bscmd.Parameters.Add(":lachdau", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLachDau;
                bscmd.Parameters.Add(":hachvt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHachVT;
                bscmd.Parameters.Add(":hachkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHachKT;
                bscmd.Parameters.Add(":hachsl", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHachSL;
                bscmd.Parameters.Add(":hachdd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHachDD;
                bscmd.Parameters.Add(":hachdau", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHachDau;
                bscmd.Parameters.Add(":thankinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThanKinh;
                bscmd.Parameters.Add(":timmach", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTimMach;
                bscmd.Parameters.Add(":hohap", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHoHap;
                bscmd.Parameters.Add(":tieuhoa", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTieuHoa;
                bscmd.Parameters.Add(":tietnieu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTietNieu;
                bscmd.Parameters.Add(":khac", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKhac;
                bscmd.Parameters.Add(":canls", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCanLS;
                bscmd.Parameters.Add(":tomtatba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTomTatBA;
                bscmd.Parameters.Add(":phanbiet", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pPhanBiet;
                bscmd.Parameters.Add(":tienluong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTienLuong;
                bscmd.Parameters.Add(":huongdt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHuongDT;
                bscmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                // The Date type keeps only the calendar day of pNgayBA. A DateTime carrying a time
                // of day is stored as that day alone.
                bscmd.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                bscmd.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;
                // thangkt and namkt are taken from the class fields strThang and strNam as they
                // stand at the moment of the call, not from the arguments.
                bscmd.Parameters.Add(":thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang;
                bscmd.Parameters.Add(":namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strNam;
                // The affected-row count returned here is discarded.
                bscmd.ExecuteNonQuery();	
            }
            catch (Exception er)
            {
                // The exception is shown and swallowed. The caller gets no signal and carries on
                // as if the row had been saved.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !",er);
            }
        }

        /// <summary>
        /// Overwrites the examination columns of the rows matching mabn, maba and makb. It takes
        /// the same argument list as AddNew_KBHuyetHoc, so a caller can pick either with identical
        /// arguments.
        /// </summary>
        public void UpdateExist_KBHuyetHoc(string pMaBN, string pMaKB, string pMaBA, string pTinhThan, string pHinhDang, string pDa, string pNiemMac, string pTrieuChungXH, string pLTMong,
                    string pTCPhu, string pTuyenGiap, string pGanKT, string pGanMD, string pGanBo, string pGanMG, string pGanDau,
                    string pLachKT, string pLachMD, string pLachBo, string pLachMG, string pLachDau, string pHachVT, string pHachKT,
                    string pHachSL, string pHachDD, string pHachDau, string pThanKinh, string pTimMach, string pHoHap, string pTieuHoa,
                    string pTietNieu, string pKhac, string pCanLS, string pTomTatBA, string pPhanBiet, string pTienLuong,
                    string pHuongDT, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string strTableName = oTableName.tbl_c_kbhuyethoc; 
            try
            {
                // The SET list leaves out the three key columns and thangkt/namkt, so those keep
                // their inserted values. If no row matches the WHERE, zero rows change and no
                // error is raised. If several rows match, all of them receive the same values.
                string strSQL = "update " + strTableName + " set " + 
				" tinhthan = :tinhthan, "+
				" hinhdanh = :hinhdanh, "+
				" da = :da, "+
				" niemmac = :niemmac, "+
                " trieuchungxh = :trieuchungxh, " +
                " ltmong = :ltmong, " +
                " tcphu = :tcphu, " +
                " tuyengiap = :tuyengiap, " +
                " gankt = :gankt, " +
                " ganmd = :ganmd, " +
                " ganbo = :ganbo, " +
                " ganmg = :ganmg, " +
                " gandau = :gandau, " +
                " lachkt = :lachkt, " +
                " lachmd = :lachmd, " +
                " lachbo = :lachbo, " +
                " lachmg = :lachmg, " +
                " lachdau = :lachdau, " +
                " hachvt = :hachvt, " +
                " hachkt = :hachkt, " +
                " hachsl = :hachsl, " +
                " hachdd = :hachdd, " +
                " hachdau = :hachdau, " +
                " thankinh = :thankinh, " +
                " timmach = :timmach, " +
                " hohap = :hohap, " +
                " tieuhoa = :tieuhoa, " +
                " tietnieu = :tietnieu, " +
                " khac = :khac, " +
                " canls = :canls, " +
                " tomtatba = :tomtatba, " +
                " phanbiet = :phanbiet, " +
                " tienluong = :tienluong, " +
                " huongdt = :huongdt, " +
                " manv = :manv, " +
                " ngayba = :ngayba, " +
                " mahsba =:mahsba " +
                "where mabn = :mabn AND maba = :maba and  makb = :makb ";

                // Same connection rule as the insert: bsConn must be open before this runs.
                NpgsqlCommand bscmd = new NpgsqlCommand(strSQL, bsConn);

                // These three key parameters feed only the WHERE clause, not the SET list.
                bscmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                bscmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                bscmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                bscmd.Parameters.Add(":tinhthan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTinhThan;
                bscmd.Parameters.Add(":hinhdanh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHinhDang;
                bscmd.Parameters.Add(":da", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDa;
                bscmd.Parameters.Add(":niemmac", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNiemMac;
                bscmd.Parameters.Add(":trieuchungxh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTrieuChungXH;
                bscmd.Parameters.Add(":ltmong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLTMong;
                bscmd.Parameters.Add(":tcphu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTCPhu;
                bscmd.Parameters.Add(":tuyengiap", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTuyenGiap;
                bscmd.Parameters.Add(":gankt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pGanKT;
                bscmd.Parameters.Add(":ganmd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pGanMD;
                bscmd.Parameters.Add(":ganbo", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pGanBo;
                bscmd.Parameters.Add(":ganmg", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pGanMG;
                bscmd.Parameters.Add(":gandau", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pGanDau;
                bscmd.Parameters.Add(":lachkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLachKT;
                bscmd.Parameters.Add(":lachmd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLachMD;
                bscmd.Parameters.Add(":lachbo", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLachBo;
                bscmd.Parameters.Add(":lachmg", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLachMG;
                bscmd.Parameters.Add(":lachdau", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLachDau;
                bscmd.Parameters.Add(":hachvt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHachVT;
                bscmd.Parameters.Add(":hachkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHachKT;
                bscmd.Parameters.Add(":hachsl", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHachSL;
                bscmd.Parameters.Add(":hachdd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHachDD;
                bscmd.Parameters.Add(":hachdau", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHachDau;
                bscmd.Parameters.Add(":thankinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThanKinh;
                bscmd.Parameters.Add(":timmach", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTimMach;
                bscmd.Parameters.Add(":hohap", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHoHap;
                bscmd.Parameters.Add(":tieuhoa", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTieuHoa;
                bscmd.Parameters.Add(":tietnieu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTietNieu;
                bscmd.Parameters.Add(":khac", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKhac;
                bscmd.Parameters.Add(":canls", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCanLS;
                bscmd.Parameters.Add(":tomtatba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTomTatBA;
                bscmd.Parameters.Add(":phanbiet", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pPhanBiet;
                bscmd.Parameters.Add(":tienluong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTienLuong;
                bscmd.Parameters.Add(":huongdt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHuongDT;
                bscmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                // As in the insert, only the date part of pNgayBA reaches the column.
                bscmd.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                bscmd.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;
                // A zero row count, meaning nothing was updated, is ignored here just like a
                // successful one.
                bscmd.ExecuteNonQuery();
            }
            catch (Exception er)
            {
                // Errors end here without being rethrown, so a failed update looks the same to the
                // caller as a successful one.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !",er);
            }
        }
        #endregion

        #region Benh nhan truyen mau
        /// <summary>
        /// Makes the stored transfusion rows for the patient equal the rows of pTable. Example: if
        /// 3 rows exist and pTable holds 2, the method deletes, then inserts 2, leaving 2. If
        /// pTable is empty and rows exist, the delete runs and nothing is added, so the patient
        /// ends with none.
        /// </summary>
        public void Insert_BNTruyenMau(string pMaBN, string pMaKB, string pMaBA, DataTable pTable, string pMaHSBA)
        {
            string strtblName = oTableName.tbl_c_bntruyenmau; 
            // CheckExist runs outside any try block here, so an exception from it is not caught in
            // this method.
            if (!CheckExist(strtblName, pMaBN, pMaBA, pMaHSBA)) {
                this.AddNew_BNTruyenMau(pMaBN, pMaKB, pMaBA, pTable, pMaHSBA);
            }
            else
            {
                // The delete must come before the add. Reversing the order would delete the newly
                // inserted rows as well, and skipping the delete would leave the old rows beside
                // the new ones.
                this.Delete_BNTruyenMau(pMaBN, pMaKB, pMaBA, pMaHSBA);
                this.AddNew_BNTruyenMau(pMaBN, pMaKB, pMaBA, pTable, pMaHSBA);
            }
        }
        /// <summary>
        /// Inserts one database row per DataRow of pTable. Each row must have the columns loaitm,
        /// solan and phanung. A missing column makes the DataRow indexer throw, and the catch below
        /// then stops the loop. Rows already inserted stay in the table. A null pTable also lands
        /// in that catch.
        /// </summary>
        public void AddNew_BNTruyenMau(string pMaBN, string pMaKB, string pMaBA, DataTable pTable, string pMaHSBA)
        {
            try
            {
                // The rows are read in the table's own order, and each one becomes a separate
                // INSERT.
                foreach (DataRow drItem in pTable.Rows) {
                    // Calls the single-row overload. That overload catches its own database
                    // errors, so one failing row shows a message and the loop goes on with the
                    // next.
                    this.AddNew_BNTruyenMau(pMaBN, pMaKB, pMaBA, drItem["loaitm"], drItem["solan"], drItem["phanung"], pMaHSBA);
                }
            }
            catch (Exception er)
            {
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !",er);
            }
        }

        /// <summary>
        /// Inserts one transfusion row. The three row values arrive as object so that DataRow cells
        /// can be passed without conversion here.
        /// </summary>
        public void AddNew_BNTruyenMau(string pMaBN, string pMaKB, string pMaBA, object pLoaiTM, object pSolan, object pPhanUng, string pMaHSBA)
        {
            string strTableName = oTableName.tbl_c_bntruyenmau;
            try
            {
                string strSQL = "insert into " + strTableName + "(mabn, makb, maba, loaitm, solan, phanung, mahsba, thangkt, namkt) " +
                " values (:mabn, :makb, :maba, :loaitm, :solan, :phanung, :mahsba, :thangkt, :namkt)";
                // Needs bsConn open, as the other writers do.
                NpgsqlCommand bscmd = new NpgsqlCommand(strSQL, bsConn);

                bscmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                bscmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                bscmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                // The object values are bound as Integer. Npgsql must be able to convert whatever
                // the cell holds, or ExecuteNonQuery throws and the catch reports it.
                bscmd.Parameters.Add(":loaitm", NpgsqlTypes.NpgsqlDbType.Integer).Value = pLoaiTM;
                bscmd.Parameters.Add(":solan", NpgsqlTypes.NpgsqlDbType.Integer).Value = pSolan;
                bscmd.Parameters.Add(":phanung", NpgsqlTypes.NpgsqlDbType.Integer).Value = pPhanUng;
                bscmd.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;
                // Month and year come from the class fields strThang and strNam, the same as in
                // the examination insert.
                bscmd.Parameters.Add(":thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang;
                bscmd.Parameters.Add(":namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strNam;
                // Each call is its own statement. A later failure does not undo rows already
                // written.
                bscmd.ExecuteNonQuery();
            }
            catch (Exception er)
            {
                // When this method is called from the loop in AddNew_BNTruyenMau, catching here is
                // what lets the remaining rows still be tried.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !",er);
            }
        }

        /// <summary>
        /// Removes every row for the patient that matches mabn, maba and makb. If nothing matches,
        /// the statement simply affects zero rows.
        /// </summary>
        public void Delete_BNTruyenMau(string pMaBN, string pMaKB, string pMaBA, string pMaHSBA)
        {
            string strTableName = oTableName.tbl_c_bntruyenmau;
            try
            {
                // The WHERE clause uses the same three keys as the update in
                // UpdateExist_KBHuyetHoc.
                string strSQL = "delete from " + strTableName + " where mabn = :mabn AND maba = :maba and makb = :makb ";
                NpgsqlCommand bscmd = new NpgsqlCommand(strSQL, bsConn);
                bscmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                bscmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                bscmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                // The row count is discarded, so the caller cannot tell how many rows were
                // removed.
                bscmd.ExecuteNonQuery();
            }
            catch (Exception er)
            {
                // A failed delete is reported and swallowed. Insert_BNTruyenMau then still goes on
                // to call AddNew_BNTruyenMau.
                MsgBoxAdv.Error("Lỗi khi xóa dữ liệu !",er);
            }
        }
        #endregion //Benh nhan truyen mau

        #region Kham Benh Rang Ham Mat
        /// <summary>
        /// Chooses between insert and update for the KBRHM table using CheckExist on mabn, maba and
        /// mahsba. Both branches receive exactly the same arguments in the same order.
        /// </summary>
        public void Insert_KBRHM(string pMaBN, string pMaKB, string pMaBA, string pToanThan, string pMaICDCK,
                        string pKqcDoanCK, string pMotaBenhCK, string pMatPhai, string pMatThang, string pMatTrai,
                        string pHamTren, string pHong, string pHamDuoi, string pMoi, string pOrang, string pCungHam,
                        string pVMCung, string pVMMem, string pTomTat, string pThangKT, string pNamKT, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // The table name passed to CheckExist must be the same one the two branches write to,
            // or the existence test would look at the wrong table.
            string strtblName = oTableName.tbl_c_kbrhm;
            // As in Insert_BNTruyenMau, CheckExist is called outside a try block here.
            if (!CheckExist(strtblName, pMaBN, pMaBA, pMaHSBA))
            {
                this.AddNew_KBRHM(pMaBN, pMaKB, pMaBA, pToanThan, pMaICDCK,
                        pKqcDoanCK, pMotaBenhCK, pMatPhai, pMatThang, pMatTrai,
                        pHamTren, pHong, pHamDuoi, pMoi, pOrang, pCungHam,
                        pVMCung, pVMMem, pTomTat,pThangKT,pNamKT, pMaNV, pNgayBA, pMaHSBA);
            }
            else
            {
                // The existing record goes to UpdateExist_KBRHM instead of being deleted, so it is
                // changed in place.
                this.UpdateExist_KBRHM(pMaBN, pMaKB, pMaBA, pToanThan, pMaICDCK,
                        pKqcDoanCK, pMotaBenhCK, pMatPhai, pMatThang, pMatTrai,
                        pHamTren, pHong, pHamDuoi, pMoi, pOrang, pCungHam,
                        pVMCung, pVMMem, pTomTat, pThangKT, pNamKT, pMaNV, pNgayBA, pMaHSBA);
            }
        }
        /// <summary>
        /// Inserts one KBRHM row with the same placeholder pattern as the other inserts, stamping
        /// thangkt and namkt from the class fields.
        /// </summary>
        public void AddNew_KBRHM(string pMaBN, string pMaKB, string pMaBA, string pToanThan, string pMaICDCK,
                string pKqcDoanCK, string pMotaBenhCK, string pMatPhai, string pMatThang, string pMatTrai,
                string pHamTren, string pHong, string pHamDuoi, string pMoi, string pOrang, string pCungHam,
                string pVMCung, string pVMMem, string pTomTat, string pThangKT, string pNamKT, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string strtblName = oTableName.tbl_c_kbrhm;
            try
            {
                // As in the other inserts, the column list and the VALUES list must stay paired by
                // position, with a parameter added for each placeholder.
                string strSQL = "insert into "+strtblName+"(mabn, makb, maba, toanthan, maicdck, kqcdoanck, motabenhck, " +
                "matphai, matthang, mattrai, hamtren, hong, hamduoi, moi, orang, cungham, " +
                "vmcung, vmmem, tomtat, manv, ngayba, mahsba, thangkt, namkt) " +
                " values (:mabn, :makb, :maba, :toanthan, :maicdck, :kqcdoanck, :motabenhck, " +
                ":matphai, :matthang, :mattrai, :hamtren, :hong, :hamduoi, :moi, :orang, :cungham, " +
                ":vmcung, :vmmem, :tomtat, :manv, :ngayba, :mahsba, :thangkt, :namkt)"; 

                // Same open-connection precondition on bsConn as the other writers.
                NpgsqlCommand bscmd = new NpgsqlCommand(strSQL, bsConn);

                bscmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                bscmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                bscmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                bscmd.Parameters.Add(":toanthan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pToanThan;
                bscmd.Parameters.Add(":maicdck", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICDCK;
                bscmd.Parameters.Add(":kqcdoanck", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKqcDoanCK;
                bscmd.Parameters.Add(":motabenhck", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMotaBenhCK;
                bscmd.Parameters.Add(":matphai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMatPhai;
                bscmd.Parameters.Add(":matthang", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMatThang;
                bscmd.Parameters.Add(":mattrai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMatTrai;
                bscmd.Parameters.Add(":hamtren", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHamTren;
                bscmd.Parameters.Add(":hong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHong;
                bscmd.Parameters.Add(":hamduoi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHamDuoi;
                bscmd.Parameters.Add(":moi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMoi;
                bscmd.Parameters.Add(":orang", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pOrang;
                bscmd.Parameters.Add(":cungham", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCungHam;
                bscmd.Parameters.Add(":vmcung", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pVMCung;
                bscmd.Parameters.Add(":vmmem", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pVMMem;                
                bscmd.Parameters.Add(":tomtat", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTomTat;
                bscmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                // Only the calendar day of pNgayBA is kept by the Date type.
                bscmd.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                bscmd.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;
                // strThang and strNam supply the month and year columns at the moment of the call.
                bscmd.Parameters.Add(":thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang;
                bscmd.Parameters.Add(":namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strNam;
                bscmd.ExecuteNonQuery();
            }
            catch (Exception er)
            {
                // Any failure, including a closed connection or a value the database rejects, is
                // shown here and not rethrown to Insert_KBRHM's caller.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !",er);
            }
        }
        #endregion
    }
}
