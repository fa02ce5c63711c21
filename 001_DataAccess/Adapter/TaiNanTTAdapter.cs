/*
 * Reads and writes a patient's accident record for one unit, medical record and exam. It also
 * updates accident flags on the inpatient and accident tables. The constructor fixes the unit,
 * patient, record, exam, working month, account and machine name, and takes the shared connection.
 * Insert calls CheckExist, which searches with those fixed codes, and then calls AddNew or
 * UpdateExist. Reads and the two writers pick the c- or s-prefixed accident table from
 * CheckKetChuyen(strThang). The UpdateTNGT overloads always write the current tables. Database
 * failures are rethrown to the caller.
 */
using Npgsql;
using System;
using System.Linq;
using LibraryApp;
using System.Collections;
using System.Windows.Forms;
using NpgsqlTypes;

namespace DataAccess.Adapter
{
    /// <summary>
    /// Each instance is bound to one patient's record context through its constructor, and all
    /// queries use the connection in bsConn.
    /// </summary>
    public class TaiNanTTAdapter : PgFunctions
    {
        /// <summary>
        /// These values filter every lookup and fill the unit, account, machine and month columns
        /// on writes.
        /// </summary>
        private String strMaDV;
		private String strMaBN;
        private String strMaBA;
        private String strMaKB;
		/// <summary>
		/// strThang must hold at least seven characters for AddNew: the month in the first two, one
		/// separator, then a four-digit year.
		/// </summary>
		private String strThang, strTaiKhoan, strTenMay;
        /// <summary>
        /// Used only to decide, per call, whether the working month reads the c- or the s-prefixed
        /// accident table.
        /// </summary>
        private CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();
        private clsTableName oTableName = new clsTableName();
        public TaiNanTTAdapter(String pMaDV, String pThang, String pMaBN, String pMaBA, String pMaKB, string pTaiKhoan, string pTenMay)
        {
            this.strMaDV = pMaDV;
            this.strMaBN = pMaBN;
            this.strMaBA = pMaBA;
            this.strMaKB = pMaKB;
            this.strThang = pThang;
            this.strTaiKhoan = pTaiKhoan;
            this.strTenMay = pTenMay;
            // The command builders below run on this shared connection, so it must be open before
            // any write method is called.
            this.bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Returns a single row keyed by column name for the record strMaBA in unit strMaDV. It
        /// adds the doctor's full name and the text labels for department, cause, location, place
        /// and treatment, each through a left join, so missing codes give nulls.
        /// </summary>
        public Hashtable GetTaiNanBN()
        {
            String zTailieuTmp;
            // The same month test is repeated in CheckExist, AddNew and UpdateExist, so reads and
            // writes use the same table for a given strThang.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                zTailieuTmp = oTableName.tbl_c_tainan;
            else
                zTailieuTmp = oTableName.tbl_s_tainan;
            String tbl_bs =oTableName.tbl_dmnhanvien;
            String tbl_bp =oTableName.tbl_dmbophan;
            String tbl_nn =oTableName.tbl_dmnntn;
            String tbl_db =oTableName.tbl_dmdbtn;
            String tbl_diadiem =oTableName.tbl_dmdiadiem;
            String tbl_xutri =oTableName.tbl_dmxutri;
            
            // The tngt flag always comes from the c-prefixed inpatient table, whatever the month.
            // It is 0 when no inpatient row matches.
            String zSQLCommand = " select tn.*, bs.holot ||' '||bs.ten as hoten, tn.lydotn, tn.dieutri," +
                "        bp.tenbp, nn.diengiai, db.tendb, dd.tendd, xt.tenxt, coalesce(nt.tngt,0) as tngt " + 
                        " from " + zTailieuTmp + " tn " +
                        "   left join " + tbl_bs + " bs on bs.manv = tn.manv " +
                        "   left join " + tbl_bp + " bp on bp.mabp = tn.mabp " +
                        "   left join " + tbl_nn + " nn on nn.mann = tn.mann " +
                        "   left join " + tbl_db + " db on db.madb = tn.madb " +
                        "   left join " + tbl_diadiem + " dd on dd.madd = tn.madd " +
                        "   left join " + tbl_xutri + " xt on xt.maxt = tn.maxt " +
                        "   left join " + oTableName.tbl_c_bnnoitru + " nt on tn.maba = nt.maba AND tn.mabn = nt.mabn " +
                        " where tn.maba = '" + EscapeSqlText(strMaBA) + "' and tn.madv='" + EscapeSqlText(strMaDV) + "'";
            return GetOneRow(zSQLCommand);
        }
        /// <summary>
        /// Acts as an upsert. Whether a row exists is judged by the constructor's patient, record,
        /// exam and unit codes, but the write uses the codes passed as arguments.
        /// </summary>
        public void Insert(String pMaBN, String pMaBA, String pMaKB, DateTime pNgayTN, String pMaBS, String pMaICD, String pKQCDoan, String pMaICDP, String pKQCDoanP, String pDiaChiTN, String pMaBP, String pMaNN, String pMaDB, String pMaDD, String pMaXT, String pTTVaoVien, String pTTRaVien, int pCapCuu, int pXacNhan, String pLyDo, String pDieuTri)
        {
            if (!this.CheckExist())
                AddNew(pMaBN, pMaBA, pMaKB, pNgayTN, pMaBS, pMaICD, pKQCDoan, pMaICDP, pKQCDoanP, pDiaChiTN, pMaBP, pMaNN, pMaDB, pMaDD,
                        pMaXT, pTTVaoVien, pTTRaVien, pCapCuu, pXacNhan, pLyDo, pDieuTri);
            else
                UpdateExist(pMaBN, pMaBA, pMaKB, pNgayTN, pMaBS, pMaICD, pKQCDoan, pMaICDP, pKQCDoanP, pDiaChiTN, pMaBP, pMaNN, pMaDB, pMaDD,
                        pMaXT, pTTVaoVien, pTTRaVien, pCapCuu, pXacNhan, pLyDo, pDieuTri);
        }

        /// <summary>
        /// Returns true when a row exists in the month's accident table for all four constructor
        /// keys (record, patient, exam and unit).
        /// </summary>
        public bool CheckExist()
        {
            Hashtable hsResult = null;
            String zTailieuTmp;
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                zTailieuTmp = oTableName.tbl_c_tainan;
            else
                zTailieuTmp = oTableName.tbl_s_tainan;
            String zSQLCommand = " select * from " + zTailieuTmp + " tn " +
                " where tn.maba = '" + EscapeSqlText(strMaBA)  + "'" +
                " and tn.mabn = '" + EscapeSqlText(strMaBN) + "'" +
                " and tn.makb = '" + EscapeSqlText(strMaKB) + "'" +
                " and tn.madv = '" + EscapeSqlText(strMaDV) + "'";

            hsResult = GetOneRow(zSQLCommand);
            // Assumes GetOneRow returns an empty Hashtable when nothing matches. A null result
            // would throw here.
            if (hsResult.Count > 0)
               return true;
           else
               return false;
        }


        /// <summary>
        /// Inserts a new accident row. The unit, account, machine and month columns come from the
        /// instance fields, and the other columns come from the arguments.
        /// </summary>
        public void AddNew(String pMaBN, String pMaBA, String pMaKB, DateTime pNgayTN, String pMaBS, String pMaICD, String pKQCDoan, String pMaICDP, String pKQCDoanP, String pDiaChiTN, String pMaBP, String pMaNN, String pMaDB, String pMaDD, String pMaXT, String pTTVaoVien, String pTTRaVien, int pCapCuu, int pXacNhan, String pLyDo, String pDieuTri)
        {
            String zTailieuTmp;
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                zTailieuTmp = oTableName.tbl_c_tainan;
            else
                zTailieuTmp = oTableName.tbl_s_tainan;
            try
            {
                // Every column in this list must have a matching parameter below, or the insert
                // fails.
                String zSQLCmd = "insert into " + zTailieuTmp + "(madv, mabn,maba,makb,ngaytn, diachitn, mabp, mann, madb, maxt, madd, manv, maicd, kqcdoan, maicdp, kqcdoanp, capcuu, noitru, tinhtrangvv, tinhtrangrv, taikhoan, tenmay, thangkt, namkt, xacnhan, lydotn, dieutri) " +
                    " values (:madv, :mabn,:maba,:makb,:ngaytn, :diachitn, :mabp, :mann, :madb, :maxt, :madd, :manv, :maicd, :kqcdoan, :maicdp, :kqcdoanp, :capcuu, :noitru, :tinhtrangvv, :tinhtrangrv, :taikhoan, :tenmay, :thangkt, :namkt, :xacnhan, :lydotn, :dieutri) ";
                NpgsqlCommand zNpgsqlComm = new NpgsqlCommand(zSQLCmd, this.bsConn);
                zNpgsqlComm.Parameters.Add(":madv", NpgsqlDbType.Varchar).Value = this.strMaDV;
                zNpgsqlComm.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                zNpgsqlComm.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value =pMaBA;
                zNpgsqlComm.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                zNpgsqlComm.Parameters.Add(":ngaytn", NpgsqlDbType.Timestamp).Value = pNgayTN;
                zNpgsqlComm.Parameters.Add(":diachitn", NpgsqlDbType.Varchar).Value = pDiaChiTN;
                zNpgsqlComm.Parameters.Add(":mabp", NpgsqlDbType.Varchar).Value = pMaBP;
                zNpgsqlComm.Parameters.Add(":mann", NpgsqlDbType.Varchar).Value = pMaNN;
                zNpgsqlComm.Parameters.Add(":madb", NpgsqlDbType.Varchar).Value = pMaDB;
                zNpgsqlComm.Parameters.Add(":maxt", NpgsqlDbType.Varchar).Value = pMaXT;
                zNpgsqlComm.Parameters.Add(":madd", NpgsqlDbType.Varchar).Value = pMaDD;
                zNpgsqlComm.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaBS;
                zNpgsqlComm.Parameters.Add(":maicd", NpgsqlDbType.Varchar).Value = pMaICD;
                zNpgsqlComm.Parameters.Add(":kqcdoan", NpgsqlDbType.Varchar).Value = pKQCDoan;
                zNpgsqlComm.Parameters.Add(":maicdp", NpgsqlDbType.Varchar).Value = pMaICDP;
                zNpgsqlComm.Parameters.Add(":kqcdoanp", NpgsqlDbType.Varchar).Value = pKQCDoanP;
                zNpgsqlComm.Parameters.Add(":capcuu", NpgsqlDbType.Integer).Value = pCapCuu;
                // noitru is always written as 1 for rows created here.
                zNpgsqlComm.Parameters.Add(":noitru", NpgsqlDbType.Integer).Value = 1;
                zNpgsqlComm.Parameters.Add(":tinhtrangvv", NpgsqlDbType.Varchar).Value = pTTVaoVien;
                zNpgsqlComm.Parameters.Add(":tinhtrangrv", NpgsqlDbType.Varchar).Value = pTTRaVien;
                zNpgsqlComm.Parameters.Add(":taikhoan", NpgsqlDbType.Varchar).Value = this.strTaiKhoan;
                zNpgsqlComm.Parameters.Add(":tenmay", NpgsqlDbType.Varchar).Value = this.strTenMay;
                // The month and year are cut from strThang by position. For example, "07/xxxx"
                // gives thangkt "07" and namkt "xxxx". A string shorter than seven characters
                // throws ArgumentOutOfRangeException.
                zNpgsqlComm.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = this.strThang.Substring(0, 2);
                zNpgsqlComm.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = this.strThang.Substring(3, 4);
                zNpgsqlComm.Parameters.Add(":lydotn", NpgsqlDbType.Varchar).Value = pLyDo;
                zNpgsqlComm.Parameters.Add(":dieutri", NpgsqlDbType.Varchar).Value = pDieuTri;
                zNpgsqlComm.Parameters.Add("xacnhan", NpgsqlDbType.Integer).Value = pXacNhan;
                zNpgsqlComm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Overwrites the descriptive and diagnostic columns of the row matching patient, record,
        /// exam and unit. madv comes from strMaDV. noitru, thangkt and namkt are left unchanged.
        /// </summary>
        public void UpdateExist(String pMaBN, String pMaBA, String pMaKB, DateTime pNgayTN, String pMaBS, String pMaICD, String pKQCDoan, String pMaICDP, String pKQCDoanP, String pDiaChiTN, String pMaBP, String pMaNN, String pMaDB, String pMaDD, String pMaXT, String pTTVaoVien, String pTTRaVien, int pCapCuu, int pXacNhan, String pLyDo, String pDieuTri)
        {

            String zTailieuTmp;
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                zTailieuTmp = oTableName.tbl_c_tainan;
            else
                zTailieuTmp = oTableName.tbl_s_tainan;
            try
            {
                // The key columns appear only in WHERE, so this method cannot change a row's
                // identity. If no row matches, nothing is updated and no error is raised.
                String zSQLCmd = "update " + zTailieuTmp +  " set " 
                    + " ngaytn = :ngaytn, "
                    +" diachitn = :diachitn, "
                    +" mabp = :mabp,"
                    +" mann = :mann,"
                    +" madb = :madb, "
                    +" madd = :madd, "
                    +" maxt = :maxt, "
                     +" tinhtrangvv  = :tinhtrangvv, "
                     +" tinhtrangrv = :tinhtrangrv,"
                     +" capcuu  = :capcuu,"
                     +" xacnhan = :xacnhan,"
                     +" manv = :manv, "
                     +" maicd = :maicd, "
                     +" kqcdoan = :kqcdoan, "
                     +" maicdp = :maicdp,"
                     +" kqcdoanp = :kqcdoanp, "
                     +" taikhoan = :taikhoan, "
                     +" lydotn = :lydotn, "
                     +" dieutri = :dieutri, "
                     +" tenmay = :tenmay " 
                      + " where mabn = :mabn AND maba = :maba and makb = :makb and madv = :madv";
                // The parameter set is the same as AddNew's minus noitru, thangkt and namkt, which
                // this statement does not use.
                NpgsqlCommand zNpgsqlComm = new NpgsqlCommand(zSQLCmd, this.bsConn);
                zNpgsqlComm.Parameters.Add(":madv", NpgsqlDbType.Varchar).Value = this.strMaDV;
                zNpgsqlComm.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                zNpgsqlComm.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                zNpgsqlComm.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                zNpgsqlComm.Parameters.Add(":ngaytn", NpgsqlDbType.Timestamp).Value = pNgayTN;
                zNpgsqlComm.Parameters.Add(":diachitn", NpgsqlDbType.Varchar).Value = pDiaChiTN;
                zNpgsqlComm.Parameters.Add(":mabp", NpgsqlDbType.Varchar).Value = pMaBP;
                zNpgsqlComm.Parameters.Add(":mann", NpgsqlDbType.Varchar).Value = pMaNN;
                zNpgsqlComm.Parameters.Add(":madb", NpgsqlDbType.Varchar).Value = pMaDB;
                zNpgsqlComm.Parameters.Add(":maxt", NpgsqlDbType.Varchar).Value = pMaXT;
                zNpgsqlComm.Parameters.Add(":madd", NpgsqlDbType.Varchar).Value = pMaDD;
                zNpgsqlComm.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaBS;
                zNpgsqlComm.Parameters.Add(":maicd", NpgsqlDbType.Varchar).Value = pMaICD;
                zNpgsqlComm.Parameters.Add(":kqcdoan", NpgsqlDbType.Varchar).Value = pKQCDoan;
                zNpgsqlComm.Parameters.Add(":maicdp", NpgsqlDbType.Varchar).Value = pMaICDP;
                zNpgsqlComm.Parameters.Add(":kqcdoanp", NpgsqlDbType.Varchar).Value = pKQCDoanP;
                zNpgsqlComm.Parameters.Add(":capcuu", NpgsqlDbType.Integer).Value = pCapCuu;
                zNpgsqlComm.Parameters.Add("xacnhan", NpgsqlDbType.Integer).Value = pXacNhan;
                zNpgsqlComm.Parameters.Add(":tinhtrangvv", NpgsqlDbType.Varchar).Value = pTTVaoVien;
                zNpgsqlComm.Parameters.Add(":tinhtrangrv", NpgsqlDbType.Varchar).Value = pTTRaVien;
                zNpgsqlComm.Parameters.Add(":taikhoan", NpgsqlDbType.Varchar).Value = this.strTaiKhoan;
                zNpgsqlComm.Parameters.Add(":tenmay", NpgsqlDbType.Varchar).Value = this.strTenMay;
                zNpgsqlComm.Parameters.Add(":lydotn", NpgsqlDbType.Varchar).Value = pLyDo;
                zNpgsqlComm.Parameters.Add(":dieutri", NpgsqlDbType.Varchar).Value = pDieuTri;
                zNpgsqlComm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Sets the tngt flag on current.bnnoitru for every row with this patient and record. The
        /// unit is not part of the filter.
        /// </summary>
        public void UpdateTNGT(String pMaBN, String pMaBA, int pTNGT)
        {
            try
            {
                // Writes the current inpatient table directly, even when the working month reads
                // the s-prefixed tables.
                String zSqlCmd = " UPDATE current.bnnoitru SET " +
                                        "   tngt = :tngt " +
                                        " WHERE mabn=:mabn and maba =:maba ";
                NpgsqlCommand zNpgSqlcomm = new NpgsqlCommand(zSqlCmd, this.bsConn);
                zNpgSqlcomm.Parameters.AddWithValue("tngt", pTNGT);
                zNpgSqlcomm.Parameters.AddWithValue("mabn", pMaBN);
                zNpgSqlcomm.Parameters.AddWithValue("maba", pMaBA);
                zNpgSqlcomm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sets the discharge (ravien) and transfer (chuyenvien) flags on every current.tainan row
        /// for this patient and record, in any unit.
        /// </summary>
        public void UpdateTNGT(String pMaBN, String pMaBA, int pRaVien, int pChuyenVien)
        {
            try
            {
                // The two integers are written into the SQL text through ToString, while the key
                // codes are sent as parameters.
                String zSqlCmd = " UPDATE current.tainan SET " +
                                        "   ravien = " + pRaVien.ToString() + ", " +
                                        "   chuyenvien =" + pChuyenVien.ToString() + " " +
                                        " WHERE mabn=:mabn" +
                                        " and maba =:maba";
                NpgsqlCommand zNpgSqlcomm = new NpgsqlCommand(zSqlCmd, this.bsConn);
                // A null code becomes "", so it matches only rows whose code is empty rather than
                // failing.
                zNpgSqlcomm.Parameters.AddWithValue("mabn", pMaBN ?? "");
                zNpgSqlcomm.Parameters.AddWithValue("maba", pMaBA ?? "");
                zNpgSqlcomm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same as the overload above, and it also stores the destination code mabv. A null mabv is
        /// stored as "".
        /// </summary>
        public void UpdateTNGT(String pMaBN, String pMaBA, int pRaVien, int pChuyenVien, String pMaBV)
        {
            try
            {
                String zSqlCmd = " UPDATE current.tainan SET " +
                                        "   ravien = " + pRaVien.ToString() + ", " +
                                        "   chuyenvien =" + pChuyenVien.ToString() + ", " +
                                        "   mabv =:mabv" +
                                        " WHERE mabn=:mabn" +
                                        " and maba =:maba";
                NpgsqlCommand zNpgSqlcomm = new NpgsqlCommand(zSqlCmd, this.bsConn);
                zNpgSqlcomm.Parameters.AddWithValue("mabv", pMaBV ?? "");
                zNpgSqlcomm.Parameters.AddWithValue("mabn", pMaBN ?? "");
                zNpgSqlcomm.Parameters.AddWithValue("maba", pMaBA ?? "");
                zNpgSqlcomm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal; for example,
        /// a'b becomes a''b. Null is returned as null.
        /// </summary>
        private static string EscapeSqlText(string pValue)
        {
            return pValue == null ? null : pValue.Replace("'", "''");
        }
    }
}
