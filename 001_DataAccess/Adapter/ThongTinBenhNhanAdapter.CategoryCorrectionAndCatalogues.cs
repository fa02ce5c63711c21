/*
 * Writes and reads inpatient data for one patient visit in PostgreSQL through Npgsql, and also
 * serves several fixed lookup lists built directly in SQL. UpdateChinhDoiTuong is the main write
 * path: it checks pDoiTuong through objDM, then in one transaction updates the inpatient row, may
 * write the tbl_dmthebhyt row, updates the patient catalogue, appends a before/after row to the
 * chinhdoituong table and logs the action. Several methods choose between the c- and s-prefixed
 * tables through oCheckLogIn.CheckKetChuyen(strThang), so strThang must be set first; others
 * always use the current schema. GetChinhDoiTuong reads back the rows that UpdateChinhDoiTuong
 * writes with noitru = 1. All commands run on the shared bsConn, and only UpdateChinhDoiTuong
 * opens a transaction, kept in the shared trans field.
 */
using System;
using System.Data;
using Npgsql;
using NpgsqlTypes;
using System.Collections;
using LibraryApp;

namespace DataAccess.Adapter
{
    /// <summary>
    /// Summary description for ThongTinBenhNhanAdapter.
    /// </summary>
	public partial class ThongTinBenhNhanAdapter: PgFunctions 
	{

        #region " cap nhat thong tin "


        /// <summary>
        /// Applies a new madt and card data to one inpatient visit (keyed by pMaBN, pMaKB and
        /// pMaBA) and records the change. Each write after the check on pDoiTuong shares one
        /// transaction, so either all of them commit or the catch rolls them all back. The _BD
        /// parameters carry the values from before the change and go only into the history row.
        /// pNgayMienCT, pNgay5Nam and pNgayMienCT_KT are typed object, so whatever the caller
        /// passes is bound unchanged as a Date parameter.
        /// </summary>
        public void UpdateChinhDoiTuong(String pMaBN, String pMaBA, String pMaKB, String pDoiTuong, String pMaThe,
            DateTime pNgayBD, DateTime pNgayKT, String pNoiDK, String pMaBVKB, String pMaNoiCapThe, String pLoaiQH,
            String pHoTenQH, String pDiaChiQH, String pMaCC, int pTheMoi, String pDoiTuong_BD, String pMaThe_BD,
            DateTime pNgayBD_BD, DateTime pNgayKT_BD, String pNoiDK_BD, DateTime pNgayChinh, String pTaiKhoan,
            String pTenMay, String pLyDo, String pMaDV, String pMaNoiCap, String pGiayKS, int pBHSangTP, int pTuyen,
            int pHangBV, decimal pPTThu, String pMaNoiGT, String pNoiGT, string pCDTD, string pUserName,string pModule,
            object pNgayMienCT,object pNgay5Nam,object pNgayMienCT_KT
            )
        {
            // sqlGHI_DMBHYT starts as "" and stays empty on the pBHSangTP == 1 path; the later
            // test on "" uses this to skip the tbl_dmthebhyt write.
            String sqlGHI, sqlGHI_DMBHYT = "", sqlDM, sqlDMBN, tablePSDangKy, tableBNNoiTru, tableChinhDoiTuong;

            // namDK is taken from the last four characters of the trimmed strThang; a trimmed
            // value shorter than four characters makes Substring throw before anything is written.
            int thangDK = this.strThang.Trim().Length;
            String namDK = this.strThang.Trim().Substring(thangDK - 4);

            // The table set is picked from strThang: false from CheckKetChuyen selects the tbl_c_
            // tables and true selects the tbl_s_ tables. GetChinhDoiTuong and GetChamSoc use the
            // same switch, so for a given strThang they read the tables this method writes.
            if (!oCheckLogIn.CheckKetChuyen(this.strThang))//C_THANG== S_THANG
            {
                tablePSDangKy = oTableName.tbl_c_psdangky;
                tableBNNoiTru = oTableName.tbl_c_bnnoitru;
                tableChinhDoiTuong = oTableName.tbl_c_chinhdoituong;
            }
            else
            {
                tablePSDangKy = oTableName.tbl_s_psdangky;
                tableBNNoiTru = oTableName.tbl_s_bnnoitru;
                tableChinhDoiTuong = oTableName.tbl_s_chinhdoituong;
            }

            // The card and patient catalogue tables are not switched; they are the same whichever
            // table set was chosen above.
            sqlDM = oTableName.tbl_dmthebhyt;
            sqlDMBN = oTableName.tbl_dmbenhnhan;


            Hashtable hashDoiTuong = new Hashtable();
            // The new madt must resolve through objDM.GetDoiTuong. A null result or an empty or
            // missing "madt" entry shows a message and returns before the transaction starts, so
            // nothing is written and no exception reaches the caller.
            hashDoiTuong = objDM.GetDoiTuong(pDoiTuong);
            if (hashDoiTuong == null || (hashDoiTuong["madt"]?.ToString() ?? "") == "" )
            {
                MsgBoxAdv.Information("Đối tượng không phù hợp, không thể cập nhật !");
                return;
            }

            String sBHYT = "";
            if (hashDoiTuong["bhyt"] != null)
                sBHYT = hashDoiTuong["bhyt"].ToString();
            try
            {
                //kiểm tra yêu cầu bảo hiểm chuyển sang thanh toán
                if (pBHSangTP == 1)
                {
                    // Short form: only madt changes on the inpatient row, card fields stay as they
                    // are, and no tbl_dmthebhyt statement is built.
                    sqlGHI = "update " + tableBNNoiTru
                   + " set "
                   + " madt = :madt"
                   + " WHERE mabn = :mabn AND makb = :makb AND maba = :maba";
                }
                else
                {
                    // Full form: every card, route and date field on the inpatient row is
                    // overwritten from the parameters, matched on all three keys mabn, makb and
                    // maba.
                    sqlGHI = "update " + tableBNNoiTru
                    + " set "
                    + " mathe = :mathe, "
                    + " ngaybd = :ngaybd, "
                    + " ngaykt = :ngaykt, "
                    + " mabvdk = :mabvdk, "
                    + " mabvkb = :mabvkb, "
                    + " manoicap = :manoicap, "
                    + " madt = :madt, "
                    + " macc = :macc, "
                    + " themoi = :themoi, "
                    + " tuyen = :tuyen, "
                    + " ptthu = :ptthu, "
                    + " manoigt = :manoigt, "
                    + " noigt = :noigt, "
                    + " ngaymienct = :ngaymienct, "
                    + " ngaymienct_ketthuc = :ngaymienct_ketthuc, "
                    + " ngay5nam = :ngay5nam, "
                    + " cdoantd = :cdoantd "
                    + " WHERE mabn = :mabn AND makb = :makb AND maba = :maba";
                    // The tbl_dmthebhyt statement is chosen in order: if ktMaTheBHYT accepts
                    // pMaThe, the row is updated by card number; otherwise, if ktDMTheBHYT finds
                    // pMaBN, the row is updated by patient; otherwise a new row is inserted.
                    if (ktMaTheBHYT(pMaThe))
                    {
                        // Here mathe is both set and matched, so the statement only refreshes the
                        // other card fields of the row that already holds pMaThe.
                        sqlGHI_DMBHYT = "update " + sqlDM
                   + " set "
                   + " mathe = :mathe, "
                   + " ngaybd = :ngaybd, "
                   + " ngaykt = :ngaykt, "
                   + " mabvdk = :mabvdk, "
                   + " mabvkb = :mabvkb, "
                   + " manoicap = :manoicap, "
                   + " macc = :macc, "
                   + " themoi = :themoi "
                   + " WHERE mathe = :mathe "
                   ;
                    }
                    else
                    {
                        // Updating by mabn can replace the card number stored for this patient
                        // with pMaThe.
                        if (ktDMTheBHYT(pMaBN))
                        {
                            sqlGHI_DMBHYT = "update " + sqlDM
                            + " set "
                            + " mathe = :mathe, "
                            + " ngaybd = :ngaybd, "
                            + " ngaykt = :ngaykt, "
                            + " mabvdk = :mabvdk, "
                            + " mabvkb = :mabvkb, "
                            + " manoicap = :manoicap, "
                            + " macc = :macc, "
                            + " themoi = :themoi "
                            + " WHERE mabn = :mabn ";
                        }
                        else
                        {
                            // The insert links the new card row to the patient through mabn, using
                            // the same values as the update forms.
                            sqlGHI_DMBHYT = "insert into " + sqlDM
                            + "(mathe, "
                            + " ngaybd, "
                            + " ngaykt, "
                            + " mabvdk, "
                            + " mabvkb, "
                            + " macc, "
                            + " mabn, "
                            + " manoicap, "
                            + " themoi) "
                            + " values (:mathe, "
                            + " :ngaybd, "
                            + " :ngaykt, "
                            + " :mabvdk, "
                            + " :mabvkb, "
                            + " :macc, "
                            + " :mabn, "
                            + " :manoicap, "
                            + " :themoi)";
                        }
                    }
                }



                
                // The command is built outside any transaction and is joined to trans only once
                // trans is opened. The same parameter list is bound for both forms of sqlGHI.
                NpgsqlCommand sqlCmd = new NpgsqlCommand(sqlGHI, bsConn);
                
                // Parameter names keep the leading colon that matches the placeholders in the SQL
                // text; parameters are bound by name, so their order does not matter.
                sqlCmd.Parameters.Add(":mathe", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaThe;                
                sqlCmd.Parameters.Add(":ngaybd", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBD;
                sqlCmd.Parameters.Add(":ngaykt", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayKT;
                sqlCmd.Parameters.Add(":mabvdk", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNoiDK;
                sqlCmd.Parameters.Add(":mabvkb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBVKB;
                sqlCmd.Parameters.Add(":manoicap", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNoiCap;
                sqlCmd.Parameters.Add(":madt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDoiTuong;
                sqlCmd.Parameters.Add(":macc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaCC;
                sqlCmd.Parameters.Add(":themoi", NpgsqlTypes.NpgsqlDbType.Integer).Value = pTheMoi;

                sqlCmd.Parameters.Add(":tuyen", NpgsqlTypes.NpgsqlDbType.Integer).Value = pTuyen;
                // pPTThu is a decimal and is bound as Numeric, so its scale is kept.
                sqlCmd.Parameters.Add(":ptthu", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pPTThu;

                sqlCmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                sqlCmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                sqlCmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;

                sqlCmd.Parameters.Add(":manoigt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNoiGT;
                sqlCmd.Parameters.Add(":noigt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNoiGT;
                // These three come from object parameters, so each stored value is whatever the
                // caller passed in.
                sqlCmd.Parameters.Add(":ngaymienct", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayMienCT;
                sqlCmd.Parameters.Add(":ngaymienct_ketthuc", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayMienCT_KT;
                sqlCmd.Parameters.Add(":ngay5nam", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgay5Nam;

                sqlCmd.Parameters.Add(":cdoantd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCDTD;

                // The transaction starts only here, after all the checks, so an early return never
                // leaves an open transaction. Every later command is given trans.
                trans = bsConn.BeginTransaction();
                sqlCmd.Transaction = trans;


                // The inpatient row is written first; if it throws, the catch rolls back and
                // nothing else runs.
                sqlCmd.ExecuteNonQuery();

                // The tbl_dmthebhyt write runs only when a statement was built and pMaThe is not
                // empty, so it is skipped on the pBHSangTP == 1 path and for an empty card.
                if (sqlGHI_DMBHYT != "" && pMaThe != "")
                {
                    // This command binds only the nine values the card statements use and runs
                    // inside trans, so it commits or rolls back with the inpatient update.
                    NpgsqlCommand sqlCmdOUT_DMBHYT = new NpgsqlCommand(sqlGHI_DMBHYT, bsConn, trans);
                    sqlCmdOUT_DMBHYT.Parameters.Add(":mathe", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaThe;                    
                    sqlCmdOUT_DMBHYT.Parameters.Add(":ngaybd", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBD;
                    sqlCmdOUT_DMBHYT.Parameters.Add(":ngaykt", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayKT;
                    sqlCmdOUT_DMBHYT.Parameters.Add(":mabvdk", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNoiDK;
                    sqlCmdOUT_DMBHYT.Parameters.Add(":mabvkb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBVKB;
                    sqlCmdOUT_DMBHYT.Parameters.Add(":manoicap", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNoiCap;
                    
                    sqlCmdOUT_DMBHYT.Parameters.Add(":macc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaCC;
                    sqlCmdOUT_DMBHYT.Parameters.Add(":themoi", NpgsqlTypes.NpgsqlDbType.Integer).Value = pTheMoi;
                    sqlCmdOUT_DMBHYT.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                    
                    sqlCmdOUT_DMBHYT.ExecuteNonQuery();

                }


                //kiểm tra thẻ rỗng update thời gian null
                if (pMaThe == "")
                {

                    // Any failure here is rethrown to the outer catch, which rolls back the whole
                    // transaction.
                    try
                    {

                        // This statement is built as literal SQL; each key passes through
                        // EscapeSqlLiteral before it is placed between quotes, and PgUpdate runs
                        // it inside trans.
                        string strUP = " update " + tableBNNoiTru + " set "
                            + "   ngaybd = NULL "
                            + " ,   ngaykt = NULL "
                            + " WHERE mabn = '" + EscapeSqlLiteral(pMaBN) + "' AND makb = '" + EscapeSqlLiteral(pMaKB) + "' AND maba = '" + EscapeSqlLiteral(pMaBA)
                            + "'";

                        PgUpdate(strUP, trans);

                    }
                    catch (Exception ex)
                    {

                        throw ex;
                    }


                }



                // The patient catalogue row gets the birth-certificate value and the new madt on
                // both paths, matched on mabn only.
                String sqlGHI_DMBN = "UPDATE "
                    + sqlDMBN + " SET "
                    + " giayks = :giayks, "
                    + " madtuong = :madt "
                    + " WHERE mabn = :mabn "
                    ;


                NpgsqlCommand sqlCmdDMBN = new NpgsqlCommand(sqlGHI_DMBN, bsConn, trans);
                sqlCmdDMBN.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                sqlCmdDMBN.Parameters.Add(":giayks", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pGiayKS;
                sqlCmdDMBN.Parameters.Add(":madt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDoiTuong;

                sqlCmdDMBN.ExecuteNonQuery();




                // Appends one row per call to the chinhdoituong table. The row holds the before
                // values (_bd columns), the after values, when and by whom the change was made,
                // and the reason; noitru = 1 marks it as inpatient, the value GetChinhDoiTuong
                // filters on.
                string sqlOUT = "insert into " + tableChinhDoiTuong
                    + "(mabn, "
                    + " makb, "
                    + " maba, "
                    + " madt_bd, "
                    + " mathe_bd, "
                    + " ngaybd_bd, "
                    + " ngaykt_bd, "
                    + " mabvdk_bd, "
                    + " madt, "
                    + " mathe, "
                    + " ngaybd, "
                    + " ngaykt, "
                    + " mabvdk, "
                    + " ngaychinh, "
                    + " taikhoan, "
                    + " tenmay,"
                    + " lydo, "
                    + " madv, "
                    + " thangkt, "
                    + " namkt, "
                    + " noitru) "
                    + " values (:mabn, "
                    + " :makb, "
                    + " :maba, "
                    + " :madt_bd, "
                    + " :mathe_bd, "
                    + " :ngaybd_bd, "
                    + " :ngaykt_bd,:mabvdk_bd, "
                    + " :madt, "
                    + " :mathe, "
                    + " :ngaybd, "
                    + " :ngaykt, "
                    + " :mabvdk, "
                    + " :ngaychinh, "
                    + " :taikhoan, "
                    + " :tenmay,"
                    + " :lydo, "
                    + " :madv, "
                    + " :thangkt, "
                    + " :namkt, "
                    + " :noitru)";
                NpgsqlCommand sqlCmdOUT = new NpgsqlCommand(sqlOUT, bsConn, trans);
                sqlCmdOUT.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                sqlCmdOUT.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                sqlCmdOUT.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                sqlCmdOUT.Parameters.Add(":madt_bd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDoiTuong_BD;
                sqlCmdOUT.Parameters.Add(":mathe_bd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaThe_BD;
                
                sqlCmdOUT.Parameters.Add(":ngaybd_bd", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBD_BD;
                sqlCmdOUT.Parameters.Add(":ngaykt_bd", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayKT_BD;

                sqlCmdOUT.Parameters.Add(":mabvdk_bd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNoiDK_BD;
                sqlCmdOUT.Parameters.Add(":madt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDoiTuong;
                sqlCmdOUT.Parameters.Add(":mathe", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaThe;
                
                sqlCmdOUT.Parameters.Add(":ngaybd", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBD;
                sqlCmdOUT.Parameters.Add(":ngaykt", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayKT;
                sqlCmdOUT.Parameters.Add(":mabvdk", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNoiDK;                
                // pNgayChinh is bound as Timestamp, so its time of day is kept, unlike the card
                // dates above, which are bound as Date.
                sqlCmdOUT.Parameters.Add(":ngaychinh", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgayChinh;
                
                sqlCmdOUT.Parameters.Add(":taikhoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTaiKhoan;
                sqlCmdOUT.Parameters.Add(":tenmay", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTenMay;
                sqlCmdOUT.Parameters.Add(":lydo", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLyDo;
                sqlCmdOUT.Parameters.Add(":madv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaDV;
                // thangkt takes the first two characters of strThang and namkt the four characters
                // from index 3. Example: a seven-character value gives characters 0–1 and 3–6,
                // with index 2 left out. A shorter strThang makes Substring throw, and the catch
                // then rolls back.
                sqlCmdOUT.Parameters.Add(":thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang.Substring(0, 2);
                sqlCmdOUT.Parameters.Add(":namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang.Substring(3, 4);
                sqlCmdOUT.Parameters.Add(":noitru", NpgsqlTypes.NpgsqlDbType.Numeric).Value = 1;
                sqlCmdOUT.ExecuteNonQuery();

                //Ghi nhat ky
               
                ClsOtherMethods.GhiNhatKy(pUserName, pTenMay, "Chỉnh đối tượng", "", pModule, pLyDo, trans);
                trans.Commit();

            }
            catch (Exception ex)
            {
                // Rollback covers every write made so far in the transaction; the exception is
                // then passed on to the caller.
                trans.Rollback();
                throw ex;
            }
        }
        /// <summary>
        /// Updates transport, route and funding fields on the inpatient row in current.bnnoitru,
        /// whatever the table switch says. The row is matched on mabn and maba only, not makb. It
        /// runs as a single statement with no transaction, so it is not tied to
        /// UpdateChinhDoiTuong's writes.
        /// </summary>
        public void UpdateVanChuyen2BnNoiTru(String pMaBN, String pMaBA, int pVanChuyen, int pNKho
            , double pTienHT
            , double pDVKTC
            , double pTienThuKTC
            , String pMaHoNgheo
            , double pPTNganSach
            , double pMienChiTra
            , String pDTSS
            , int pThetam
            , int pTuyenXML
            , int pSDNguonKhac
            , int pTuyen)
        {
            try
            {
                // This statement writes tuyen as well; a call after UpdateChinhDoiTuong on the
                // same visit replaces the tuyen that method set.
                String sqlGHI = "UPDATE current.bnnoitru SET "
                    + " vanchuyen = :vanchuyen, "
                    + " nkho = :nkho, "
                    + " tienthu_ktc = :tienthu_ktc, "
                    + " tienhotro = :tienhotro, "
                    + " mahongheo = :mahongheo, "
                    + " ptngansach = :ptngansach, "
                    + " mienchitra = :mienchitra, "
                    + " dtss = :dtss, "
                    + " thetam = :thetam, "
                    + " tuyenxml = :tuyenxml, "
                    + " sdnguonkhac = :sdnguonkhac, "
                    + " tuyen = :tuyen "
                    + " WHERE mabn = :mabn "
                    + "       AND maba =:maba";

                NpgsqlCommand sqlCmd = new NpgsqlCommand(sqlGHI, bsConn);

                sqlCmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                sqlCmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;


                sqlCmd.Parameters.Add(":vanchuyen", NpgsqlTypes.NpgsqlDbType.Integer).Value = pVanChuyen;
                sqlCmd.Parameters.Add(":nkho", NpgsqlTypes.NpgsqlDbType.Integer).Value = pNKho;


                // The double amounts are bound as Numeric, so the stored value is the double's
                // decimal conversion.
                sqlCmd.Parameters.Add(":tienthu_ktc", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTienThuKTC;
                sqlCmd.Parameters.Add(":dvktc", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pDVKTC;
                sqlCmd.Parameters.Add(":tienhotro", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTienHT;
                sqlCmd.Parameters.Add(":mahongheo", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHoNgheo;
                sqlCmd.Parameters.Add(":ptngansach", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pPTNganSach;
                sqlCmd.Parameters.Add(":mienchitra", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pMienChiTra;
                sqlCmd.Parameters.Add(":dtss", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDTSS;


                sqlCmd.Parameters.Add(":thetam", NpgsqlTypes.NpgsqlDbType.Integer).Value = pThetam;
                sqlCmd.Parameters.Add(":tuyenxml", NpgsqlTypes.NpgsqlDbType.Integer).Value = pTuyenXML;
                sqlCmd.Parameters.Add(":sdnguonkhac", NpgsqlTypes.NpgsqlDbType.Integer).Value = pSDNguonKhac;
                sqlCmd.Parameters.Add(":tuyen", NpgsqlTypes.NpgsqlDbType.Integer).Value = pTuyen;

                sqlCmd.ExecuteNonQuery();

            }
            catch (NpgsqlException ex)
            {

                throw ex;
            }
        }


        /// <summary>
        /// Sets the certificate fields and trangthaichuyentuyen on current.psdangky for one visit,
        /// matched on mabn and maba. AddWithValue infers each parameter type from the .NET value,
        /// so pTrangThaiChuyenTuyen goes in as an integer and the rest as text.
        /// </summary>
        public void UpdateGiayChungNhan2PSDangKy(String pMaBN, String pMaBA, String pGiayXacNhan, String pGiayChungSinh, int pTrangThaiChuyenTuyen)
        {
            try
            {
                String sqlGHI = "UPDATE current.psdangky SET "
                    + " giayxacnhan = :giayxacnhan, "
                    + " giaychungsinh = :giaychungsinh, "
                    + " trangthaichuyentuyen = :trangthaichuyentuyen "
                    + " WHERE mabn = :mabn "
                    + "       AND maba =:maba";

                NpgsqlCommand sqlCmd = new NpgsqlCommand(sqlGHI, bsConn);

                sqlCmd.Parameters.AddWithValue(":mabn", pMaBN);
                sqlCmd.Parameters.AddWithValue(":maba", pMaBA);
                sqlCmd.Parameters.AddWithValue(":giayxacnhan", pGiayXacNhan);
                sqlCmd.Parameters.AddWithValue(":giaychungsinh", pGiayChungSinh);
                sqlCmd.Parameters.AddWithValue(":trangthaichuyentuyen", pTrangThaiChuyenTuyen);

                sqlCmd.ExecuteNonQuery();

            }
            catch (NpgsqlException ex)
            {

                throw ex;
            }
        }
        #endregion

        #region " lay thong tin"

        /// <summary>
        /// Returns every row of the country table through GetTable.
        /// </summary>
        public DataTable GetQuocGia()
        {
            String strSQL = "SELECT * FROM " + oTableName.tbl_dmquocgia;

            return GetTable(strSQL);
        }

        public DataTable GetDMGioiTinh()
        {
            String strSQL = "SELECT * FROM " + oTableName.tbl_dmgioitinh;

            return GetTable(strSQL);
        }

        /// <summary>
        /// The package list is built in SQL with no table read: three rows with ids 0, 1 and 2,
        /// where id 0 means no package.
        /// </summary>
        public DataTable GetDMGoiDV()
        {
            String strSQL = "";
            
            strSQL += " SELECT 0 as id, 'Không sử dụng' as loaigoi ";
            strSQL += " UNION ALL ";
            strSQL += " SELECT 1 as id, 'Gói sanh' as loaigoi";
            strSQL += " UNION ALL ";
            strSQL += " SELECT 2 as id, 'Gói mổ' as loaigoi";
            strSQL += " ";

            return GetTable(strSQL);
        }

        public DataTable GetDMTuoi()
        {
            String strSQL = "SELECT * FROM " + oTableName.tbl_dmdvtuoi;

            return GetTable(strSQL);
        }

        /// <summary>
        /// Reads the history rows for the visit given by the instance fields strMaBN and strMaBA,
        /// not by parameters, so those fields must be set before the call. Only rows with noitru =
        /// 1 are returned, which are the rows UpdateChinhDoiTuong writes.
        /// </summary>
        public DataTable GetChinhDoiTuong()
        {
            string CHINHDOITUONG, PSDANGKY, NHANVIEN, DONVI, DMDOITUONG, DMBENHVIEN, NOICAPTHE, BENHNHAN;
            String strSQL;



            // Same table switch as UpdateChinhDoiTuong, so the history and registration tables
            // read here follow strThang.
            if (!oCheckLogIn.CheckKetChuyen(this.strThang))//C_THANG== S_THANG
            {                
                CHINHDOITUONG = oTableName.tbl_c_chinhdoituong;
                PSDANGKY = oTableName.tbl_c_psdangky;                
            }
            else
            {                
                CHINHDOITUONG = oTableName.tbl_s_chinhdoituong;
                PSDANGKY = oTableName.tbl_s_psdangky;
            }

            BENHNHAN = oTableName.tbl_dmbenhnhan;
            NHANVIEN = oTableName.tbl_dmnhanvien;
            DONVI = oTableName.tbl_dmdonvi;
            DMDOITUONG = oTableName.tbl_dmdoituong;
            DMBENHVIEN = oTableName.tbl_dmbenhvien;
            NOICAPTHE = oTableName.tbl_dmnoicapthe;


            // Each join is LEFT OUTER, so a history row is still returned when a lookup has no
            // match; the looked-up columns are then null. dt1 and bv1 resolve the before values
            // (madt_bd, mabvdk_bd) and dt and bv the after values. The inpatient join always uses
            // current.bnnoitru.
            strSQL = "SELECT ch.* "
                + " , nv.holot ||' '|| nv.ten as hoten, dv.tendv, "
                + " dt1.tendt as tendt_bd,  dt.tendt , "
                + " bv1.tenbv as tenbvdk_bd, bv.tenbv as tenbvdk,  "
                + " nt.manoicap, nc.tennoicap, bn.giayks, "
                + " dk.loaiqh,dk.hotenqh, dk.diachiqh, nt.macc, nt.themoi, nt.manoigt, nt.cdoantd "
                + " FROM " + CHINHDOITUONG + " ch "
                + " LEFT OUTER JOIN " + NHANVIEN + " nv ON ch.taikhoan = nv.taikhoan "
                + " LEFT OUTER JOIN " + DMDOITUONG + " dt1 ON ch.madt_bd = dt1.madt "
                + " LEFT OUTER JOIN " + DMDOITUONG + " dt ON ch.madt = dt.madt "
                + " LEFT OUTER JOIN " + DMBENHVIEN + " bv1 ON ch.mabvdk_bd = bv1.mabv "
                + " LEFT OUTER JOIN " + DMBENHVIEN + " bv ON ch.mabvdk = bv.mabv "
                + " LEFT OUTER JOIN " + DONVI + " dv ON ch.madv = dv.madv "                                
                + " LEFT OUTER JOIN " + PSDANGKY + " dk ON ch.mabn = dk.mabn and ch.makb = dk.makb and ch.maba = dk.maba"
                + " LEFT OUTER JOIN " + BENHNHAN + " bn ON ch.mabn = bn.mabn "
                
                + " LEFT OUTER JOIN current.bnnoitru nt ON ch.mabn = nt.mabn AND ch.maba = nt.maba "
                + " LEFT OUTER JOIN " + NOICAPTHE + " nc ON nt.manoicap = nc.manoicap "
                + " WHERE ch.mabn = '" + EscapeSqlLiteral(strMaBN) + "'   "
                + " AND ch.maba = '" + EscapeSqlLiteral(strMaBA) + "'   "                
                + " AND COALESCE(ch.noitru,0) = 1 "
                ;



            return GetTable(strSQL);

        }

        /// <summary>
        /// Builds a fixed four-row list in SQL: an empty code first, then K1, K2 and K3, where each
        /// code is also its display name.
        /// </summary>
        public DataTable GetK()
        {
            String strSQL = "";
            try
            {
                strSQL = "";
                strSQL += " SELECT '' as madtss, '' as tendtss";
                strSQL += " UNION ALL ";
                strSQL += " SELECT 'K1' as madtss, 'K1' as tendtss";
                strSQL += " UNION ALL ";
                strSQL += " SELECT 'K2' as madtss, 'K2' as tendtss";
                strSQL += " UNION ALL ";
                strSQL += " SELECT 'K3' as madtss, 'K3' as tendtss";


            }
            catch (Exception ex)
            {
                throw ex;
            }

            return GetTable(strSQL);
        }
        

        /// <summary>
        /// Builds a fixed list in SQL with ids 0 to 6; id 0 has an empty name.
        /// </summary>
        public DataTable getTrangThaiChuyenVien()
        {
            String strSQL = "";

            try
            {

                strSQL = "";
                strSQL += " SELECT 0 as id, '' as name";
                strSQL += " UNION ALL ";
                strSQL += " SELECT 1 as id, 'Chuyển tuyến theo yêu cầu' as name";
                strSQL += " UNION ALL ";
                strSQL += " SELECT 2 as id, 'Chuyển tuyến đúng quy định (vượt khả năng điều trị/ngoài phạm vi chuyên môn của cơ sở KCB)' as name";
                strSQL += " UNION ALL ";
                strSQL += " SELECT 3 as id, 'Hẹn tái khám' as name";
                strSQL += " UNION ALL ";
                strSQL += " SELECT 4 as id, 'Chuyển tuyến người bệnh khám và điều trị bệnh lao' as name";
                strSQL += " UNION ALL ";
                strSQL += " SELECT 5 as id, 'Giấy hẹn lãnh thuốc' as name";
                strSQL += " UNION ALL ";
                strSQL += " SELECT 6 as id, 'Giấy hẹn lãnh thuốc' as name";

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return GetTable(strSQL);
        }

        /// <summary>
        /// Reads column gi from current.kbtongquat for the visit, filtered on mabn and maba, and
        /// returns what GetOneRow gives for that query.
        /// </summary>
        public Hashtable getGiayCN(String pMaBN, String pMaBA, String pMaKB)
        {
            String strSQL = "";
            Hashtable hashgiayCN = new Hashtable();
            try
            {

                strSQL = "";
                strSQL += " SELECT gi ";
                strSQL += " from current.kbtongquat tq ";
                strSQL += " WHERE mabn = '" + EscapeSqlLiteral(pMaBN) + "'";
                strSQL += "   AND maba = '" + EscapeSqlLiteral(pMaBA) + "'";


                hashgiayCN = this.GetOneRow(strSQL);

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return hashgiayCN;
        }

        /// <summary>
        /// Lists the care records of one visit, filtered on mabn, maba and makb, with the nurse's
        /// full name joined in as tennv. COALESCE treats a null xoa as 0, so only rows that
        /// deleteChamSoc has not marked are returned.
        /// </summary>
        public DataTable GetChamSoc(String pMaBN, String pMaBA, String pMaKB)
        {
            String CHAMSOC, NHANVIEN;
            String strSQL;



            // Same table switch as UpdateChinhDoiTuong: false selects the c-prefixed care table
            // and true the s-prefixed one.
            if (!oCheckLogIn.CheckKetChuyen(this.strThang))//C_THANG== S_THANG
            {
                CHAMSOC = oTableName.tbl_c_chamsoc;
                
            }
            else
            {
                CHAMSOC = oTableName.tbl_s_chamsoc;                
            }
            NHANVIEN = oTableName.tbl_dmnhanvien;


            strSQL = "SELECT cs.* "
                + " , nv.holot ||' '|| nv.ten as tennv "
                + " FROM " + CHAMSOC + " cs "
                + " LEFT OUTER JOIN " + NHANVIEN + " nv ON cs.manv = nv.manv "
                        
                + " WHERE mabn='" + EscapeSqlLiteral(pMaBN) + "' AND maba ='" + EscapeSqlLiteral(pMaBA) + "' AND makb ='" + EscapeSqlLiteral(pMaKB) + "' AND COALESCE(cs.xoa,0) = 0 ";
                
         



            return GetTable(strSQL);

        }
        /// <summary>
        /// Deletes a care record softly: it sets xoa = 1 and stamps ngayxoa, so GetChamSoc stops
        /// listing the row but the row stays in the table. It always writes to current.chamsoc,
        /// whatever the table switch says, and it runs without a transaction.
        /// </summary>
        public void deleteChamSoc(String pMaBN, String pMaBA, String pMaKB, String idchamsoc, String taikhoan, String tenmay)
        {
            String strSql = "";

            try
            {
                strSql = "UPDATE current.chamsoc SET "
                         + "       xoa = 1, "
                         + "       ngayxoa = :ngay "
                         + " WHERE maba = :maba "
                         + "       AND mabn = :mabn "
                         + "       AND makb = :makb "
                         + "       AND idchamsoc = :idchamsoc "
                        ;

                // ngay is read once so the same moment goes into ngayxoa and into the log text.
                DateTime ngay = DateTime.Now;

                NpgsqlCommand sqlCmd = new NpgsqlCommand(strSql, bsConn);
                sqlCmd.Parameters.AddWithValue(":idchamsoc", idchamsoc);
                sqlCmd.Parameters.AddWithValue(":mabn", pMaBN);
                sqlCmd.Parameters.AddWithValue(":maba", pMaBA);
                sqlCmd.Parameters.AddWithValue(":makb", pMaKB);
                sqlCmd.Parameters.AddWithValue(":ngay", ngay);

                sqlCmd.ExecuteNonQuery();

                //ghi nhat ky
                ClsOtherMethods.GhiNhatKy(taikhoan, tenmay, "Xóa phiếu chăm sóc", idchamsoc, "10", pMaBN + ". " + pMaBA + " . " + pMaKB + ". ID: " + idchamsoc + " Ngày: " + ngay.ToString(), "");
                return;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns one visit's inpatient summary with the patient's name, birth date and age, and
        /// the diagnoses and vital signs from current.bnnoitru.
        /// </summary>
        public DataTable GetThongTin(String pMaBN, String pMaBA, String pMaKB)
        {
            String strSQL = "";

            strSQL += " SELECT nt.mabn, nt.maba, nt.makb, bn.holot, bn.ten, bn.ngaysinh, ";
            // A null or 0 gioitinh becomes 'Nữ ' (with a trailing space) and any other value
            // 'Nam'.
            strSQL += " \t   CASE WHEN COALESCE(bn.gioitinh, 0) = 0 THEN 'Nữ ' ELSE 'Nam' END as gioitinh, ";
            strSQL += "        dk.tuoi, ";
            strSQL += "        CASE ";
            // dvttuoi is shown as a unit label: 1 gives '', 2 'Tháng', 3 'Ngày', and null or any
            // other value 'Sai tuổi'.
            strSQL += "          WHEN COALESCE(dk.dvttuoi, 0) = 1 THEN '' ";
            strSQL += "          WHEN COALESCE(dk.dvttuoi, 0) = 2 THEN 'Tháng' ";
            strSQL += "          WHEN COALESCE(dk.dvttuoi, 0) = 3 THEN 'Ngày' ";
            strSQL += "          ELSE 'Sai tuổi' END AS dvttuoi, ";
            strSQL += "        nt.maicd, nt.kqcdoan, ";
            strSQL += "        nt.maicdp, nt.kqcdoanp,  ";
            // chieucaocm is chieucao times 100; for example, a chieucao of 1.65 gives 165.
            strSQL += "        nt.huyetap, nt.nhietdo, nt.mach, nt.nhiptho, nt.chieucao, nt.chieucao * 100 as chieucaocm, nt.cannang ";
            strSQL += " FROM current.bnnoitru nt ";
            strSQL += "     LEFT OUTER JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
            // The registration join matches on mabn and makb, not maba.
            strSQL += "     LEFT OUTER JOIN current.psdangky dk ON nt.mabn = dk.mabn AND nt.makb = dk.makb ";
            strSQL += " WHERE nt.mabn = '" + EscapeSqlLiteral(pMaBN) + "' ";
            strSQL += " AND nt.maba = '" + EscapeSqlLiteral(pMaBA) + "' ";
            strSQL += " AND nt.makb = '" + EscapeSqlLiteral(pMaKB) + "' ";


            return GetTable(strSQL);
        } 
      
        #endregion




    }
}
