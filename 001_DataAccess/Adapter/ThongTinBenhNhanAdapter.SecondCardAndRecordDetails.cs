/*
 * Reads and writes a patient's ttcon child records (rows with loaitt = 1, keyed by the mother
 * patient, record and ward codes plus a child record code), together with the linked bnnoitru stay
 * row and the card catalogue table. Several methods read one row as a Hashtable via GetOneRow, or
 * a list as a DataTable via GetTable. They build their WHERE clauses by passing each key through
 * EscapeSql and wrapping it in quotes. The writers bind named parameters and run their commands on
 * the shared connection bsConn. UpdateLoiDanRV and TuChoiNhapVien begin a transaction on bsConn,
 * store it in the shared field trans and commit or roll back before returning. UpdateBHYT2,
 * BHYT2Delete and UpdDoiTuongCon run their statements one after another and open no transaction
 * here.
 */
namespace DataAccess.Adapter
{
    using System;
    using System.Collections;
    using System.Data;
    using Npgsql;
    using NpgsqlTypes;
    using System.Windows.Forms;
    using LibraryApp;
    public partial class ThongTinBenhNhanAdapter : PgFunctions
    {
        /// <summary>
        /// Performs three writes in a fixed order: it rewrites the matching ttcon row, stamps
        /// ngaytachthe on the mother's bnnoitru row, then updates or inserts the card catalogue
        /// entry for pMaThe. The diagnosis and staff columns (maicd, kqcdoan, maicdp, kqcdoanp,
        /// manv) are not taken from the arguments. They are copied from the mother's current
        /// bnnoitru row. If an exception is thrown, the statements that already ran stay executed.
        /// </summary>
        public void UpdateBHYT2(string pMaBNMe, string pMaBAMe, string pMaKBMe, string pMaBaCon, string pHoTen, DateTime pNgaySinh, string pTaiKhoan, string pTenMay, string pMaThe, string pMaBVKB, string pMaBVDK, string pTenBVDK, string pManocap, string pTennoicap, string pMaCC, decimal pTuyen, string pDiaChi, decimal pPTThu, DateTime pNgayBD, DateTime pNgayKT, int pVanChuyen, double pTienAn, double pTienThuKTC, string pMaHoNgheo, double pPTNganSach, double pMienChiTra, string pDTSS, int pNamSinh, decimal pGioiTinh,object ngaytach, object ngaymien, double pCannang, int pThongTuyen7312, decimal pDVTuoi, int pTuyenXML, int pSDNguonKhac, object ngaymien_ketthuc, object ngay5nam)
        {
            string cmdText;
            string table;
            string tableDMTheBHYT;
            // When CheckKetChuyen(strThang) returns false, the ttcon row is written to
            // tbl_c_ttcon. Otherwise it goes to tbl_s_ttcon. The catalogue table and the bnnoitru
            // update further down do not depend on this choice.
            if (!oCheckLogIn.CheckKetChuyen(this.strThang))
            {
                table=this.oTableName.tbl_c_ttcon;
            }
            else
            {
                table=this.oTableName.tbl_s_ttcon;
            }
            tableDMTheBHYT = this.oTableName.tbl_dmthebhyt;
            Hashtable tblThongTinChanDoan = new Hashtable();
            // The diagnosis values are looked up by mother patient and record code only. The ward
            // code is not used, and bnnoitru rows with xoa set are skipped.
            tblThongTinChanDoan = GetMaICDTHe1(pMaBNMe, pMaBAMe);
            try
            {
               
                // The WHERE clause matches all four keys, so child rows with other child record
                // codes are left untouched. If no row matches, this UPDATE changes nothing and no
                // row is inserted in its place. The later statements still run.
                cmdText=" UPDATE " + table;
                cmdText+=" SET    taikhoan = :taikhoan,";
                cmdText+="    tenmay = :tenmay,";
                cmdText+="    mathe = :mathe,";
                cmdText+="    macc = :macc,";
                cmdText+="    hoten = :hoten,";
                cmdText+="    ngaysinh = :ngaysinh,";
                  cmdText+="    dvtuoi = :dvtuoi,";
                cmdText+="    gioitinh = :gioitinh,";
                cmdText+="    mabvdk = :mabvdk,";
                cmdText+="    tenbvdk = :tenbvdk,";
                cmdText+="    manoicap = :manoicap,";
                cmdText+="    tennoicap = :tennoicap,";
                cmdText+="    tuyen = :tuyen,";
                cmdText+="    diachi = :diachi,";
                cmdText+="    ptthu = :ptthu,";
                cmdText+="    ngaybd = :ngaybd,";
                cmdText+="    ngaykt = :ngaykt,";
                cmdText+="    vanchuyen = :vanchuyen,";
                cmdText+="    tienhotro = :tienhotro,";
                cmdText+="    tienthu_ktc = :tienthu_ktc,";
                cmdText+="    maicd = :maicd,";
                cmdText+="    kqcdoan = :kqcdoan,";
                cmdText+="    maicdp = :maicdp,";
                cmdText+="    kqcdoanp = :kqcdoanp,";
                cmdText+="    manv = :manv,";
                cmdText+="    mahongheo = :mahongheo,";
                cmdText+="    ptngansach = :ptngansach,";
                cmdText+="    mienchitra = :mienchitra,";
                cmdText+="    dtss = :dtss,";
                cmdText+="    ngaymienct = :ngaymienct,";
                cmdText+="    namsinh = :namsinh,";
                cmdText+="    cannang = :cannang,";
                cmdText+="    thongtuyen7312 = :thongtuyen7312,";
                  cmdText+="    tuyenxml = :tuyenxml,";
                cmdText+="    sdnguonkhac = :sdnguonkhac,";
                cmdText+="    ngaymienct_ketthuc = :ngaymienct_ketthuc,";
                cmdText+="    ngay5nam = :ngay5nam ";
                cmdText+=" WHERE mabnme = :mabnme";
                cmdText+="    AND mabame = :mabame";
                cmdText+="    AND makbme = :makbme";
                cmdText+="    AND maba = :maba ";

               
                // Parameters are named with the leading colon, the same form as the placeholders
                // in the text. Each placeholder in the SET and WHERE lists needs one entry here.
                NpgsqlCommand command = new NpgsqlCommand(cmdText, bsConn);
                command.Parameters.Add(":mabnme", NpgsqlDbType.Varchar).Value = pMaBNMe;
                command.Parameters.Add(":mabame", NpgsqlDbType.Varchar).Value = pMaBAMe;
                command.Parameters.Add(":makbme", NpgsqlDbType.Varchar).Value = pMaKBMe;
                command.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBaCon;
                command.Parameters.Add(":hoten", NpgsqlDbType.Varchar).Value = pHoTen;
                command.Parameters.Add(":ngaysinh", NpgsqlDbType.Timestamp).Value = pNgaySinh;
                command.Parameters.Add(":taikhoan", NpgsqlDbType.Varchar).Value = pTaiKhoan;
                command.Parameters.Add(":tenmay", NpgsqlDbType.Varchar).Value = pTenMay;
                command.Parameters.Add(":mathe", NpgsqlDbType.Varchar).Value = pMaThe;
                command.Parameters.Add(":macc", NpgsqlDbType.Varchar).Value = pMaCC;
                command.Parameters.Add(":mabvdk", NpgsqlDbType.Varchar).Value = pMaBVDK;
                command.Parameters.Add(":tenbvdk", NpgsqlDbType.Varchar).Value = pTenBVDK;
                command.Parameters.Add(":manoicap", NpgsqlDbType.Varchar).Value = pManocap;
                command.Parameters.Add(":tennoicap", NpgsqlDbType.Varchar).Value = pTennoicap;
                command.Parameters.Add(":tuyen", NpgsqlDbType.Numeric).Value = pTuyen;
                command.Parameters.Add(":diachi", NpgsqlDbType.Varchar).Value = pDiaChi;
                command.Parameters.Add(":ptthu", NpgsqlDbType.Numeric).Value = pPTThu;
                command.Parameters.Add(":ngaybd", NpgsqlDbType.Date).Value = pNgayBD;
                command.Parameters.Add(":ngaykt", NpgsqlDbType.Date).Value = pNgayKT;
                command.Parameters.Add(":vanchuyen", NpgsqlDbType.Numeric).Value = pVanChuyen;
                // The tienhotro column is filled from pTienAn, and vanchuyen gets the integer
                // pVanChuyen sent as numeric.
                command.Parameters.Add(":tienhotro", NpgsqlDbType.Numeric).Value = pTienAn;
                command.Parameters.Add(":tienthu_ktc", NpgsqlDbType.Numeric).Value = pTienThuKTC;
                // A key that is missing from the Hashtable, or holds null, makes the indexer or ?.
                // yield null, and ?? turns that into an empty string. For example, a stay with no
                // secondary diagnosis stores "" in maicdp rather than NULL.
                command.Parameters.Add(":maicd", NpgsqlDbType.Varchar).Value = tblThongTinChanDoan["maicd"]?.ToString() ?? "";
                command.Parameters.Add(":kqcdoan", NpgsqlDbType.Varchar).Value = tblThongTinChanDoan["kqcdoan"]?.ToString() ?? "";
                command.Parameters.Add(":maicdp", NpgsqlDbType.Varchar).Value = tblThongTinChanDoan["maicdp"]?.ToString() ?? "";
                command.Parameters.Add(":kqcdoanp", NpgsqlDbType.Varchar).Value = tblThongTinChanDoan["kqcdoanp"]?.ToString() ?? "";
                command.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = tblThongTinChanDoan["manv"]?.ToString() ?? "";
                command.Parameters.Add(":mahongheo", NpgsqlDbType.Varchar).Value = pMaHoNgheo;
                command.Parameters.Add(":ptngansach", NpgsqlDbType.Numeric).Value = pPTNganSach;
                command.Parameters.Add(":mienchitra", NpgsqlDbType.Numeric).Value = pMienChiTra;
                command.Parameters.Add(":dtss", NpgsqlDbType.Varchar).Value = pDTSS;
                command.Parameters.Add(":namsinh", NpgsqlDbType.Numeric).Value = pNamSinh;
                command.Parameters.Add(":gioitinh", NpgsqlDbType.Numeric).Value = pGioiTinh;
                // The exemption dates and ngay5nam are typed object. This lets a caller pass a
                // DateTime or DBNull.Value, and DBNull.Value stores NULL in the date column.
                command.Parameters.Add(":ngaymienct", NpgsqlDbType.Date).Value = ngaymien;
                command.Parameters.Add(":cannang", NpgsqlDbType.Numeric).Value = pCannang;
                command.Parameters.Add(":thongtuyen7312", NpgsqlDbType.Numeric).Value = pThongTuyen7312;
                command.Parameters.Add(":dvtuoi", NpgsqlDbType.Numeric).Value = pDVTuoi;
                command.Parameters.Add(":tuyenxml", NpgsqlDbType.Integer).Value = pTuyenXML;
                command.Parameters.Add(":sdnguonkhac", NpgsqlDbType.Integer).Value = pSDNguonKhac;
                command.Parameters.Add(":ngaymienct_ketthuc", NpgsqlDbType.Date).Value = ngaymien_ketthuc;
                command.Parameters.Add(":ngay5nam", NpgsqlDbType.Date).Value = ngay5nam;
                command.ExecuteNonQuery();
               
               
                // Stamps the split date on the mother's stay row, matched by patient, record and
                // ward code. BHYT2Delete sets this same column back to null.
                string strSql = " update current.bnnoitru set ngaytachthe = :ngaytachthe ";
                strSql += " WHERE mabn = :mabn ";
                strSql += " AND maba = :maba ";
                strSql += " AND makb = :makb ";

               


                // ngaytach is also an object, so DBNull.Value clears ngaytachthe instead of
                // setting it.
                NpgsqlCommand cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBNMe;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBAMe;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKBMe;
                cmd.Parameters.Add(":ngaytachthe", NpgsqlDbType.Timestamp).Value = ngaytach;
                cmd.ExecuteNonQuery();
              
                 
                // There are three cases. If ktMaTheBHYT(pMaThe) is true, the catalogue row holding
                // that card number is updated. If not, and ktDMTheBHYT(pMaBNMe) is true, the
                // patient's existing row is rewritten by mabn, which also replaces its mathe with
                // the new number. Otherwise a new row is inserted for the patient. For example, a
                // patient who already has a catalogue row and brings a card number not yet in the
                // table takes the second branch.
                if (ktMaTheBHYT(pMaThe))
                {
                    cmdText = "update " + tableDMTheBHYT + 
                    " set  mathe = :mathe, " +
                    " ngaybd = :ngaybd, ngaykt = :ngaykt, mabvdk = :mabvdk, mabvkb = :mabvkb, " +
                    " manoicap = :manoicap, macc = :macc, themoi = :themoi " +
                    " WHERE mathe = :mathe ";                    
                }
                else
                { 
                  
                if (ktDMTheBHYT(pMaBNMe))
                {
                    cmdText = "update " + tableDMTheBHYT + " set  mathe = :mathe, " +
                    " ngaybd = :ngaybd, ngaykt = :ngaykt, mabvdk = :mabvdk, mabvkb = :mabvkb, " +
                    " manoicap = :manoicap, macc = :macc, themoi = :themoi " +
                    " WHERE mabn = :mabnme ";
                }
                else
                {
                    cmdText = "insert into " + tableDMTheBHYT + "(mathe, ngaybd, ngaykt, mabvdk, mabvkb, macc, mabn, manoicap, themoi) " +
                        " values (:mathe, :ngaybd, :ngaykt, :mabvdk, :mabvkb, :macc, :mabnme, :manoicap, :themoi)";
                }
                }
                
                // This parameter set binds every placeholder that any of the three statement texts
                // uses, so one block serves whichever text was chosen above. mabame and makbme
                // appear in none of them.
                NpgsqlCommand command1 = new NpgsqlCommand(cmdText, bsConn);
                command1.Parameters.Add(":mabnme", NpgsqlDbType.Varchar).Value = pMaBNMe;
                command1.Parameters.Add(":mabame", NpgsqlDbType.Varchar).Value = pMaBAMe;
                command1.Parameters.Add(":makbme", NpgsqlDbType.Varchar).Value = pMaKBMe;
                command1.Parameters.Add(":mathe", NpgsqlDbType.Varchar).Value = pMaThe;
                command1.Parameters.Add(":macc", NpgsqlDbType.Varchar).Value = pMaCC;
                command1.Parameters.Add(":mabvkb", NpgsqlDbType.Varchar).Value = pMaBVKB;
                command1.Parameters.Add(":mabvdk", NpgsqlDbType.Varchar).Value = pMaBVDK;
                command1.Parameters.Add(":manoicap", NpgsqlDbType.Varchar).Value = pManocap;
                command1.Parameters.Add(":ngaybd", NpgsqlDbType.Date).Value = pNgayBD;
                command1.Parameters.Add(":ngaykt", NpgsqlDbType.Date).Value =pNgayKT;
                // themoi is written as 1 in every branch, on update as well as on insert.
                command1.Parameters.Add(":themoi", NpgsqlDbType.Integer).Value = 1;
                command1.ExecuteNonQuery();
            

            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Returns the mother's non-deleted bnnoitru row for this patient and record, with all
        /// columns. UpdateBHYT2 reads the diagnosis fields from it.
        /// </summary>
        private Hashtable GetMaICDTHe1(string pMaBN, string pMaBA)
        {
            string strSql = " SELECT * ";
            strSql += " from current.bnnoitru ";
            strSql += " WHERE mabn = '" + EscapeSql(pMaBN) + "'";
            strSql += "   AND maba = '" + EscapeSql(pMaBA) + "'";
            strSql += "   AND COALESCE(xoa,0) = 0";
            return GetOneRow(strSql);
        }
        /// <summary>
        /// Joins the child row with the mother's stay, its referring hospital name and the subject
        /// name. The bnnoitru join uses record and patient code only. dmbenhvien and dmdoituong are
        /// joined on manoigt and madt, so a missing lookup leaves tennoigt or tendt null rather
        /// than dropping the row. Only rows with loaitt = 1 and xoa unset or 0 qualify.
        /// </summary>
        public Hashtable GetThongTinBHYT2(string pMaBNMe, string pMaBAMe, string pMaKBMe)
        {
            // The CASE expression returns ngaytachthe unchanged in both branches, so the result
            // equals the plain column.
            string strSql = " SELECT tt.*, nt.tinhtrangvv, nt.manoigt, bv.tenbv as tennoigt, ";
            strSql += "   CASE WHEN nt.ngaytachthe is null THEN null ELSE nt.ngaytachthe END as ngaytachthe, dt.tendt ";
            strSql += " from current.ttcon tt ";
            strSql += "   LEFT JOIN current.bnnoitru nt ON tt.mabame = nt.maba AND tt.mabnme = nt.mabn ";
            strSql += "   LEFT JOIN current.dmbenhvien bv ON nt.manoigt = bv.mabv ";
            strSql += "   LEFT JOIN current.dmdoituong dt ON dt.madt = tt.madt ";
            strSql += " WHERE mabnme = '" + EscapeSql(pMaBNMe) + "'";
            strSql += "   AND mabame = '" + EscapeSql(pMaBAMe) + "'";
            strSql += "   AND makbme = '" + EscapeSql(pMaKBMe) + "'";
            strSql += "   AND COALESCE(tt.xoa,0) = 0";
            strSql += "   AND COALESCE(tt.loaitt,0) = 1";
            return GetOneRow(strSql);
        }
      
        /// <summary>
        /// Returns true as soon as the query finds at least one non-deleted pshdxn row for this
        /// mother patient and child code. In that table the record code is matched against the makh
        /// column. Query errors are rethrown to the caller.
        /// </summary>
        public bool BHYT2Thuoc(string pMaBNMe, string pMaBAMe, string pMaBACon)
        {
            bool flag=false;
            DataTable dataTable = new DataTable();
            try
            {
                string cmdText = " SELECT * ";
                cmdText += " from current.pshdxn ";
                cmdText += " WHERE mabn = '" + EscapeSql(pMaBNMe) + "'";
                cmdText += "   AND makh = '" + EscapeSql(pMaBAMe) + "'";
                cmdText += "   AND macon = '" + EscapeSql(pMaBACon) + "'";
                cmdText += "   AND COALESCE(xoa,0) = 0";
                dataTable = GetTable(cmdText);
               
                if (dataTable.Rows.Count > 0)
                {
                    flag = true;
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return flag;
        }
        /// <summary>
        /// Same test as BHYT2Thuoc but against chidinhcls, where the record code sits in maba. It
        /// returns true when any non-deleted order row exists for the child code.
        /// </summary>
        public bool BHYT2CLS(string pMaBNMe, string pMaBAMe, string pMaBACon)
        {
            bool flag=false;
            DataTable dataTable = new DataTable();
            try
            {
                string cmdText = " SELECT * ";
                cmdText += " from current.chidinhcls ";
                cmdText += " WHERE mabn = '" + EscapeSql(pMaBNMe) + "'";
                cmdText += "   AND maba = '" + EscapeSql(pMaBAMe) + "'";
                cmdText += "   AND macon = '" + EscapeSql(pMaBACon) + "'";
                cmdText += "   AND COALESCE(xoa,0) = 0";
                dataTable = GetTable(cmdText);
              
                if (dataTable.Rows.Count > 0)
                {
                    flag = true;
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return flag;
        }
        /// <summary>
        /// Removes the child rows outright instead of flagging xoa. The delete filters on mother
        /// patient, record and child code with loaitt = 1, but not on ward code, so matching rows
        /// under every makbme go. It then clears ngaytachthe on the stay row for the given ward
        /// code pMaKB.
        /// </summary>
        public void BHYT2Delete(string pMaBNMe, string pMaBAMe, string pMaBACon, string pMaKB)
        {
            try
            {
                // Rows already marked with xoa are deleted as well, since the filter does not look
                // at xoa.
                string cmdText = " DELETE ";
                cmdText += " FROM   current.ttcon ";
                cmdText += "   WHERE mabnme = :mabnme ";
                cmdText += "   AND mabame = :mabame ";
                cmdText += "   AND maba = :maba ";
                cmdText += "   AND COALESCE(loaitt,0) = 1 ";
                
                NpgsqlCommand command = new NpgsqlCommand(cmdText, bsConn);
                command.Parameters.Add(":mabnme", NpgsqlDbType.Varchar).Value = pMaBNMe;
                command.Parameters.Add(":mabame", NpgsqlDbType.Varchar).Value = pMaBAMe;
                command.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBACon;
                command.ExecuteNonQuery();
               
                string strSql = " UPDATE current.bnnoitru set ngaytachthe = null ";
                strSql += "   WHERE mabn = :mabn ";
                strSql += "   AND maba = :maba ";
                strSql += "   and makb = :makb ";
                NpgsqlCommand cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBNMe;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBAMe;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.ExecuteNonQuery();
               
                 
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }
        /// <summary>
        /// Reads the hbtsbenh row for a patient and record with all its columns. There is no xoa
        /// filter.
        /// </summary>
        public Hashtable GetQTBenhLy(string pMaBN, string pMaBA)
        {
            string strSql = " SELECT ts.* ";
            strSql += " from current.hbtsbenh ts ";
            strSql += " WHERE mabn = '" + EscapeSql(pMaBN) + "'";
            strSql += "   AND maba = '" + EscapeSql(pMaBA) + "'";
            return GetOneRow(strSql);
        }
        /// <summary>
        /// Finds this exact stay (patient, record, ward) when it carries the given card number and
        /// namvien = 1 and ravien = 0. Null flags count as 0 through COALESCE.
        /// </summary>
        public Hashtable kiemTraTrungThe01(string pMaBN, string pMaBA, string pMaKB, string pMaThe)
        {
            string strSql = "";
            try
            {
                // In PostgreSQL, || yields NULL if either operand is NULL, so hoten is null when
                // holot or ten is missing. The result is also null when the LEFT JOIN finds no
                // dmbenhnhan row.
                strSql += " SELECT nt.mabn, nt.maba, nt.makb, nt.mathe, nt.mabvdk, bn.holot || ' ' || bn.ten  as hoten ";
                strSql += " FROM current.bnnoitru nt ";
                strSql += "       LEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
                strSql += " WHERE nt.mabn = '" + EscapeSql(pMaBN) + "' ";
                strSql += "     AND nt.maba = '" + EscapeSql(pMaBA) + "' ";
                strSql += "     AND nt.makb = '" + EscapeSql(pMaKB) + "' ";
                strSql += "     AND nt.mathe = '" + EscapeSql(pMaThe) + "' ";
                strSql += "     AND COALESCE(nt.namvien,0) = 1 ";
                strSql += "     AND COALESCE(nt.ravien,0) = 0 ";
                return GetOneRow(strSql);
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// Looks for any stay holding this card number with namvien = 1 and ravien = 0, whichever
        /// patient it belongs to. The query has no ORDER BY, so when several stays match, the query
        /// itself does not fix which row comes first.
        /// </summary>
        public Hashtable kiemTraTrungTheDangDT(string pMaThe)
        {
            string strSql = "";
            try
            {
                strSql += " SELECT nt.mabn, nt.maba, nt.makb, nt.mathe, nt.mabvdk, bn.holot || ' ' || bn.ten  as hoten ";
                strSql += " FROM current.bnnoitru nt ";
                strSql += "       LEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
                strSql += " WHERE nt.mathe = '" + EscapeSql(pMaThe) + "' ";
                strSql += "     AND COALESCE(nt.namvien,0) = 1 ";
                strSql += "     AND COALESCE(nt.ravien,0) = 0 ";
                return GetOneRow(strSql);
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// Reads the kbtongquat row for a patient and record with all its columns. There is no xoa
        /// filter.
        /// </summary>
        public Hashtable GetToanThanBoPhan(string pMaBN, string pMaBA)
        {
            string strSql = " SELECT tq.* ";
            strSql += " from current.kbtongquat tq ";
            strSql += " WHERE mabn = '" + EscapeSql(pMaBN) + "'";
            strSql += "   AND maba = '" + EscapeSql(pMaBA) + "'";
            return GetOneRow(strSql);
        }
        /// <summary>
        /// Aggregates without GROUP BY always produce exactly one row. When no non-deleted pshdxn
        /// rows match, ngaymin and ngaymax are both NULL rather than the row being absent.
        /// </summary>
        public Hashtable GetMaxMinHD_TTCon(string pMaBN, string pMaBA, string pMaCon)
        {
            string strSql = " SELECT min(ngayhd) as ngaymin, max(ngayhd) as ngaymax ";
            strSql += " from current.pshdxn tq ";
            strSql += " WHERE mabn = '" + EscapeSql(pMaBN) + "'";
            strSql += "   AND makh = '" + EscapeSql(pMaBA) + "'";
            strSql += "   AND macon ='" + EscapeSql(pMaCon) + "'";
            strSql += "   AND COALESCE(xoa,0) = 0 ";
            return GetOneRow(strSql);
        }
        /// <summary>
        /// Builds the four choices 0 to 3 from literals, with no table read. UNION drops duplicate
        /// rows, and ORDER BY hinhthuc fixes the order as 0, 1, 2, 3.
        /// </summary>
        public DataTable GetHinhThuc()
        {
            DataTable dataTable=new DataTable();
            string cmdText="";
            try
            {
                cmdText = "";
                cmdText += " SELECT 0 as hinhthuc, 'Khoa' as tenhinhthuc ";
                cmdText += " UNION ";
                cmdText += " SELECT 1 as hinhthuc, 'Liên khoa' as tenhinhthuc ";
                cmdText += " UNION ";
                cmdText += " SELECT 2 as hinhthuc, 'Toàn bệnh viện' as tenhinhthuc " ;
                cmdText += " UNION ";
                cmdText += " SELECT 3 as hinhthuc, 'Liên bệnh viện' as tenhinhthuc " ;
                cmdText += " ORDER BY hinhthuc ";
                cmdText = cmdText ?? "";
                dataTable = base.GetTable(cmdText);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dataTable;
        }

        /// <summary>
        /// Sets madt to pMaDT for the given child in three tables. pshdxn and chungtu hold the
        /// record code in makh, and chidinhcls holds it in maba. None of the three statements
        /// filters on xoa, so deleted rows are changed as well.
        /// </summary>
        public void UpdDoiTuongCon(string pMaDT, string pMaBN_M, string pMaBA_M , string pMaCon)
        {
            string cmdText = "";
            string strSqlCLS = "";
            string strSqlPS = "";
            try
            {
                cmdText += " UPDATE current.pshdxn SET madt = :madt ";
                cmdText += " WHERE mabn = :mabn ";
                cmdText += " AND makh = :makh ";
                cmdText += " AND macon = :macon ";
                // Each statement is its own command. If a later one throws, the earlier ones have
                // already run.
                NpgsqlCommand command = new NpgsqlCommand(cmdText, bsConn);
                command.Parameters.Add(":madt", NpgsqlDbType.Varchar).Value = pMaDT;

                command.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN_M;
                command.Parameters.Add(":makh", NpgsqlDbType.Varchar).Value = pMaBA_M;
                command.Parameters.Add(":macon", NpgsqlDbType.Varchar).Value = pMaCon;
                command.ExecuteNonQuery();

                strSqlPS += " UPDATE current.chungtu SET madt = :madt ";
                strSqlPS += " WHERE mabn = :mabn ";
                strSqlPS += " AND makh = :makh ";
                strSqlPS += " AND macon = :macon ";
                NpgsqlCommand cmdPS = new NpgsqlCommand(strSqlPS, bsConn);
                cmdPS.Parameters.Add(":madt", NpgsqlDbType.Varchar).Value = pMaDT;

                cmdPS.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN_M;
                cmdPS.Parameters.Add(":makh", NpgsqlDbType.Varchar).Value = pMaBA_M;
                cmdPS.Parameters.Add(":macon", NpgsqlDbType.Varchar).Value = pMaCon;
                cmdPS.ExecuteNonQuery();


                strSqlCLS += " UPDATE current.chidinhcls SET madt = :madt ";
                strSqlCLS += " WHERE mabn = :mabn ";
                strSqlCLS += " AND maba = :maba ";
                strSqlCLS += " AND macon = :macon ";
                NpgsqlCommand cmdCLS = new NpgsqlCommand(strSqlCLS, bsConn);
                cmdCLS.Parameters.Add(":madt", NpgsqlDbType.Varchar).Value = pMaDT;
                cmdCLS.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN_M;
                cmdCLS.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA_M;
                cmdCLS.Parameters.Add(":macon", NpgsqlDbType.Varchar).Value = pMaCon;
                cmdCLS.ExecuteNonQuery();

            
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns five fixed code and label pairs with text codes '01' to '05'. UNION ALL keeps
        /// all rows, but with no ORDER BY the row order is left to the server.
        /// </summary>
        public DataTable getLyDoHoiChan()
        {
            DataTable dataTable = new DataTable();
            string cmdText = "";
            try
            {
                cmdText = "";
                cmdText += " SELECT '01' as malydo, 'Khó chẩn đoán và điều trị' as tenlydo ";
                cmdText += " UNION ALL ";
                cmdText += " SELECT '02' as malydo, 'Tiên lượng dè dặt' as tenlydo ";
                cmdText += " UNION ALL ";
                cmdText += " SELECT '03' as malydo, 'Cấp cứu' as tenlydo ";
                cmdText += " UNION ALL ";
                cmdText += " SELECT '04' as malydo, 'Chỉ định phẫu thuật' as tenlydo ";
                cmdText += " UNION ALL ";
                cmdText += " SELECT '05' as malydo, 'Chỉ định thủ thuật' as tenlydo ";
                cmdText = cmdText ?? "";
                dataTable = base.GetTable(cmdText);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dataTable;
        }
        /// <summary>
        /// Numeric stay fields are wrapped in COALESCE, so callers get 0 instead of NULL. The dates
        /// ngaymienct, ngaymienct_ketthuc and ngay5nam come back as stored and may be null.
        /// ngaysinh and diachi come from dmbenhnhan through a LEFT JOIN and are null when no
        /// patient row exists.
        /// </summary>
        public Hashtable getThongTinNoiTru(string pmabn, string pmaba, string pmakb)
        {
            string cmdText = " SELECT nt.mabn, nt.maba, nt.makb, COALESCE(nt.namsinh,0) as namsinh, bn.ngaysinh, ";
            cmdText += "       COALESCE(nt.sdnguonkhac,0) as sdnguonkhac, bn.diachi, COALESCE(nt.thetam,0) as thetam,";
            cmdText += "       COALESCE(nt.mienchitra,0) as mienchitra, ngaymienct, ngaymienct_ketthuc, ngay5nam, COALESCE(nt.tuyen,0) as tuyen, COALESCE(nt.tuyenxml,0) as tuyenxml ";
            cmdText += " FROM current.bnnoitru nt ";
            cmdText += "     LEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
            cmdText += " WHERE nt.mabn = '" + EscapeSql(pmabn) + "'";
            cmdText += "   AND nt.maba = '" + EscapeSql(pmaba) + "'";
            cmdText += "   AND nt.makb = '" + EscapeSql(pmakb) + "'";
            return GetOneRow(cmdText);
        }
       
        /// <summary>
        /// Writes the discharge advice text and the log entry together. GhiNhatKy receives trans,
        /// and Commit runs only after both have run, so the method returns true only after the
        /// commit. Any exception rolls back and is rethrown. It always writes to tbl_c_bnnoitru and
        /// does not check CheckKetChuyen.
        /// </summary>
        public bool UpdateLoiDanRV(string pMaBN, string pMaBA, string pMaKB, string pLoiDan, string pUserName, string pHoten, string pTenMay)
        {
            string cmdText="";
            string table = "";
            // The transaction is started before the try block. If BeginTransaction itself throws,
            // there is nothing to roll back, and the exception leaves the method directly.
            trans = bsConn.BeginTransaction();
            table = oTableName.tbl_c_bnnoitru;
            try
            {
                cmdText = "UPDATE " + table + " SET ";
                cmdText += "       loidan = :loidan ";
                cmdText += " WHERE maba = :maba ";
                cmdText += "        AND mabn = :mabn ";
                cmdText += "       AND makb = :makb ";

                NpgsqlCommand command = new NpgsqlCommand(cmdText, bsConn);
                command.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                command.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                command.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                command.Parameters.Add(":loidan", NpgsqlDbType.Varchar).Value = pLoiDan;
                command.ExecuteNonQuery();
                  // The log entry text joins the record code, the patient name and the current
                  // local time.
                  ClsOtherMethods.GhiNhatKy(pUserName, pTenMay, "Lời dặn ra viện", "", "10", pMaBA + ". " + pHoten + " . " + DateTime.Now.ToString(), trans);

                trans.Commit();
                
                return true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }
        /// <summary>
        /// Sets namvien on the stay row and frees the patient's bed in dmgiuongbenh by blanking its
        /// mabn and maba, all in one transaction with the log entry. The bed is matched on record
        /// and patient only, not ward code.
        /// </summary>
        public bool TuChoiNhapVien(string pMaBN, string pMaBA, string pMaKB, int pNamVien, string pUserName, string pHoten, string pTenMay)
        {
            string cmdText = "";
            string table = "";
            trans = bsConn.BeginTransaction();
            table = oTableName.tbl_c_bnnoitru;
            try
            {
                cmdText = " UPDATE " + table + " SET ";
                cmdText += "       namvien = :namvien ";
                cmdText += " WHERE maba = :maba ";
                cmdText += "        AND mabn = :mabn ";
                // The semicolon sends both statements in one command, and they share the :mabn and
                // :maba values bound below. :makb and :namvien are used only by the first
                // statement.
                cmdText += "       AND makb = :makb ; ";
                cmdText += " UPDATE current.dmgiuongbenh SET ";
                // The bed row is kept and its patient and record codes are set to empty strings,
                // not NULL.
                cmdText += "       mabn = '', ";
                cmdText += "       maba = '' ";
                cmdText += " WHERE maba = :maba ";
                cmdText += "        AND mabn = :mabn  ";

                NpgsqlCommand command = new NpgsqlCommand(cmdText, bsConn);
                command.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                command.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                command.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                command.Parameters.Add(":namvien", NpgsqlDbType.Integer).Value = pNamVien;
                command.ExecuteNonQuery();
                // A pNamVien of 9 logs the refusal message. Any other value logs the
                // return-to-admission message, and that same value is what was written to namvien
                // above.
                if (pNamVien == 9)
                    ClsOtherMethods.GhiNhatKy(pUserName, pTenMay, "Tuchoi", "", "10", "Từ chối nhập viện : " + pMaBA + ". " + pHoten + " . " + DateTime.Now.ToString(), trans);
                else
                    ClsOtherMethods.GhiNhatKy(pUserName, pTenMay, "Tuchoi", "", "10", "Trả về nhập viện : " + pMaBA + ". " + pHoten + " . " + DateTime.Now.ToString(), trans);
                // Commit comes after the log write, so the flag change, the bed release and the
                // log entry are committed together or rolled back together.
                trans.Commit();
                
                return true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }
    }
}
