/*
 * Reads and flags numbers in current.socs by stt and year, looks up rows in current.ttcon and
 * current.dmchucai, and writes a second card record for a linked entry. The lookups build SQL
 * text, double any single quote, and pass it to GetOneValue, turning a null result into an empty
 * string or zero. The writes use Npgsql commands on the shared bsConn connection. InsertBHYT2 runs
 * its statements in a fixed order: first a ttcon insert into one of two tables, then a
 * current.bnnoitru update, then an update or insert in the dmthebhyt table.
 */
using DataAccess;
using System;
using System.Linq;

using System.Data.Common;

using Npgsql;
using NpgsqlTypes;
using System.Collections;

namespace DataAccess.Adapter
{
    public partial class ThongTinBenhNhanAdapter : PgFunctions
    {
        #region Số chứng sinh
        /// <summary>
        /// Returns the smallest stt for year pNamKT whose tam and dacap are both false. A number
        /// keeps being returned until UpdateSoCS sets one of those flags for it. When no row
        /// qualifies, min yields SQL NULL rather than no row.
        /// </summary>
        public object GetSoCS(string pNamKT)
        {

            string strQuery;
            strQuery = " select min(stt) "
                       + " from current.socs "
                       + " where dacap = false and tam=false and nam='" + (pNamKT ?? "").Replace("'", "''") + "'";
            return GetOneValue(strQuery);
        }

        /// <summary>
        /// Sets both flags together on the row matching stt and nam, so a caller must pass the
        /// current value of the flag it is not changing. No match updates zero rows without error.
        /// </summary>
        public void UpdateSoCS(bool pTam, bool pDaCap, double pStt, string pNamKT)
        {
            string strSQL;
            strSQL = " UPDATE current.socs SET "
                     + "      tam = :tam, dacap = :dacap "
                     + " WHERE stt = :stt "
                     + " AND nam = :nam ";


            // bsConn must already be open. AddWithValue infers each parameter type from the C#
            // value: bool for the flags, double for stt and string for nam.
            NpgsqlCommand cm = new NpgsqlCommand(strSQL, bsConn);

            cm.Parameters.AddWithValue("tam", pTam);
            cm.Parameters.AddWithValue("dacap", pDaCap);
            cm.Parameters.AddWithValue("stt", pStt);
            cm.Parameters.AddWithValue("nam", pNamKT);

            cm.ExecuteNonQuery();

        }
        #endregion

        /// <summary>
        /// True only when a row with this stt and year already has dacap set. A row with dacap
        /// false, or no row at all, gives false.
        /// </summary>
        public bool CheckSoCSDaCap(double pSTT, string pNamKT)
        {
            string strResul = "";
            // pSTT is formatted with ToString, so 15 becomes "stt =15" in the query text.
            string strSQL = " SELECT stt FROM current.socs "
                           + " WHERE stt =" + pSTT.ToString()
                           + "      AND nam='" + (pNamKT ?? "").Replace("'", "''") + "'"
                           + "      AND dacap = true ";

            // Both a null result and DBNull turn into "", because DBNull.ToString returns an empty
            // string. Any other value counts as found.
            strResul = (GetOneValue(strSQL) ?? "").ToString();

            if (strResul == "")
                return false;
            else
                return true;
        }

        /// <summary>
        /// True when a ttcon row links this mabnme to this maba and is not marked deleted. A NULL
        /// xoa counts as 0, so it is treated as not deleted.
        /// </summary>
        public bool CheckSoCS_TTCon(string pMaBNMe, string pMaBACon)
        {
            string strResul = "";
            string strSQL = " SELECT so FROM current.ttcon "
                           + " WHERE mabnme ='" + (pMaBNMe ?? "").Replace("'", "''") + "'"
                           + " AND maba ='" + (pMaBACon ?? "").Replace("'", "''") + "'"
                           + " AND COALESCE(xoa,0) = 0 ";

            // A matching row whose so column is NULL still yields "" here, so it reports false.
            strResul = (GetOneValue(strSQL)??"").ToString();

            if (strResul == "")
                return false;
            else
                return true;
        }


        /// <summary>
        /// Returns vanchuyen for the dmchucai row whose macc matches ignoring case and whose maql
        /// matches after trimming both sides. Only rows with moi = 1 are considered. A NULL
        /// vanchuyen reads as 0.
        /// </summary>
        public int KTQLVanChuyen(string pMaCC, string pMaQL)
        {
            string strSQL;
            strSQL = " SELECT COALESCE(vanchuyen,0) as vanchuyen  "
                    + " FROM current.dmchucai "
                    + " WHERE upper(macc)=upper('" + (pMaCC ?? "").Replace("'", "''") + "') "
                    + "    AND trim(maql) = trim('" + (pMaQL ?? "").Replace("'", "''") + "') "
                    + "   AND COALESCE(moi,0) = 1 ";

            // Prefixing "0" turns a missing result into "0", which gives 0, while a value of 2
            // becomes "02", which gives 2. The Int16 result widens to int.
            return System.Convert.ToInt16("0" + GetOneValue(strSQL));
        }

        /// <summary>
        /// Returns macc as stored, which may differ in case from pMaCC, or "" when no row matches.
        /// Unlike KTQLVanChuyen there is no moi filter here, so inactive rows also match.
        /// </summary>
        public string KTMaCCQL(string pMaCC, string pMaQL)
        {
            string strSQL;
            strSQL = " SELECT macc "
                    + " FROM current.dmchucai "
                    + " WHERE upper(macc)=upper('" + (pMaCC ?? "").Replace("'", "''") + "') "
                    + "    AND trim(maql) = trim('" + (pMaQL ?? "").Replace("'", "''") + "')";

            return System.Convert.ToString((GetOneValue(strSQL)??""));

        }

        /// <summary>
        /// The object parameters (ngaytach, ngaymien, ngaymien_ketthuc, ngay5nam) let a caller pass
        /// either a DateTime or DBNull.Value. They are bound as Date or Timestamp parameters below.
        /// </summary>
        public void InsertBHYT2(string pMaBNMe, string pMaBAMe, string pMaKBMe,
                            string pMaBaCon, string pHoTen, DateTime pNgaySinh,
                            decimal pTuoi, decimal pDVTuoi, decimal pGioiTinh,
                            string pMaDT, string pThangKT, string pNamKT,
                            string pTaiKhoan, string pTenMay, string pMaThe,
                            string pMaBVKB, string pMaBVDK, string pTenBVDK,
                            string pManocap, string pTennoicap, string pMaCC,
                            decimal pTuyen, string pDiaChi, decimal pPTThu,
                            DateTime pNgayBD, DateTime pNgayKT, int pLoaiTT,
                            int pVanChuyen, double pTienAn, double pTienThuKTC,
                            int pTuyenBV, string pMaHoNgheo, double pPTNganSach,
                            double pMienChiTra, string pDTSS, int pNamSinh, object ngaytach,
                            object ngaymien, double pCannang,
                            int pThongTuyen7312, int pTuyenXML, int pSDNguonKhac,
                            object ngaymien_ketthuc, object ngay5nam)
        {
            string strSQL, cTableName, cnTableName;
            string strSQL2 = "";

            // The target ttcon table depends on oCheckLogIn.CheckKetChuyen for the member
            // strThang, not on pThangKT. False selects tbl_c_ttcon and true selects tbl_s_ttcon.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                cTableName = oTableName.tbl_c_ttcon;

            }
            else
            {
                cTableName = oTableName.tbl_s_ttcon;

            }

            cnTableName = oTableName.tbl_dmthebhyt;

            Hashtable htbMaICD = new Hashtable();
            // The Hashtable comes from GetMaICDTHe1 for pMaBNMe and pMaBAMe. Any key it lacks is
            // read below as null and stored as "".
            htbMaICD = GetMaICDTHe1(pMaBNMe, pMaBAMe);

            // An exception from any statement reaches the caller. Statements that already ran
            // before the failure are not undone in this method.
            try
            {
                // Column names and placeholders are listed in the same order. Adding a column
                // needs an entry in both lists plus a matching parameter on cm.
                strSQL = " insert into " + cTableName + "(mabnme,mabame, makbme, maba, hoten, ngaysinh, tuoi, dvtuoi, gioitinh, madt, thangkt, namkt, "
                        + "  taikhoan, tenmay, mathe, macc, mabvdk, tenbvdk, manoicap, tennoicap, tuyen, diachi, ptthu, ngaybd, ngaykt, loaitt, vanchuyen, "
                        + "  tienhotro, tienthu_ktc, maicd, kqcdoan, maicdp, kqcdoanp, manv, tuyenbv, mahongheo, ptngansach, mienchitra, dtss, namsinh, "
                        + "  ngaymienct, cannang, thongtuyen7312, tuyenxml, sdnguonkhac, ngaymienct_ketthuc, ngay5nam) "
                        + " values (:mabnme, :mabame, :makbme, :maba, :hoten, :ngaysinh, :tuoi, :dvtuoi, :gioitinh, :madt, :thangkt, :namkt, "
                        + "  :taikhoan, :tenmay, :mathe, :macc, :mabvdk, :tenbvdk, :manoicap, :tennoicap, :tuyen, :diachi, :ptthu, :ngaybd, :ngaykt, :loaitt, :vanchuyen, "
                        + "  :tienhotro, :tienthu_ktc, :maicd, :kqcdoan, :maicdp, :kqcdoanp, :manv, :tuyenbv, :mahongheo, :ptngansach, :mienchitra, :dtss, :namsinh, "
                        + "  :ngaymienct, :cannang, :thongtuyen7312, :tuyenxml, :sdnguonkhac, :ngaymienct_ketthuc, :ngay5nam)";


                NpgsqlCommand cm = new NpgsqlCommand(strSQL, bsConn);

                cm.Parameters.Add(":mabnme", NpgsqlDbType.Varchar).Value = pMaBNMe;
                cm.Parameters.Add(":mabame", NpgsqlDbType.Varchar).Value = pMaBAMe;
                cm.Parameters.Add(":makbme", NpgsqlDbType.Varchar).Value = pMaKBMe;
                cm.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBaCon;
                cm.Parameters.Add(":hoten", NpgsqlDbType.Varchar).Value = pHoTen;
                // ngaysinh is bound as Timestamp, so its time part is kept. ngaybd and ngaykt are
                // bound as Date and lose it.
                cm.Parameters.Add(":ngaysinh", NpgsqlDbType.Timestamp).Value = pNgaySinh;
                cm.Parameters.Add(":tuoi", NpgsqlDbType.Numeric).Value = pTuoi;
                cm.Parameters.Add(":dvtuoi", NpgsqlDbType.Numeric).Value = pDVTuoi;
                cm.Parameters.Add(":gioitinh", NpgsqlDbType.Numeric).Value = pGioiTinh;
                cm.Parameters.Add(":madt", NpgsqlDbType.Varchar).Value = pMaDT;
                cm.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = pThangKT;
                cm.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = pNamKT;
                cm.Parameters.Add(":taikhoan", NpgsqlDbType.Varchar).Value = pTaiKhoan;
                cm.Parameters.Add(":tenmay", NpgsqlDbType.Varchar).Value = pTenMay;
                cm.Parameters.Add(":mathe", NpgsqlDbType.Varchar).Value = pMaThe;
                cm.Parameters.Add(":macc", NpgsqlDbType.Varchar).Value = pMaCC;
                cm.Parameters.Add(":mabvkb", NpgsqlDbType.Varchar).Value = pMaBVKB;
                cm.Parameters.Add(":mabvdk", NpgsqlDbType.Varchar).Value = pMaBVDK;
                cm.Parameters.Add(":tenbvdk", NpgsqlDbType.Varchar).Value = pTenBVDK;
                cm.Parameters.Add(":manoicap", NpgsqlDbType.Varchar).Value = pManocap;
                cm.Parameters.Add(":tennoicap", NpgsqlDbType.Varchar).Value = pTennoicap;
                cm.Parameters.Add(":tuyen", NpgsqlDbType.Numeric).Value = pTuyen;
                cm.Parameters.Add(":diachi", NpgsqlDbType.Varchar).Value = pDiaChi;
                cm.Parameters.Add(":ptthu", NpgsqlDbType.Numeric).Value = pPTThu;
                cm.Parameters.Add(":ngaybd", NpgsqlDbType.Date).Value = pNgayBD;
                cm.Parameters.Add(":ngaykt", NpgsqlDbType.Date).Value = pNgayKT;
                cm.Parameters.Add(":loaitt", NpgsqlDbType.Numeric).Value = pLoaiTT;
                cm.Parameters.Add(":vanchuyen", NpgsqlDbType.Numeric).Value = pVanChuyen;
                // pTienAn is stored in the tienhotro column.
                cm.Parameters.Add(":tienhotro", NpgsqlDbType.Numeric).Value = pTienAn;
                cm.Parameters.Add(":tienthu_ktc", NpgsqlDbType.Numeric).Value = pTienThuKTC;

                // These five values come from the Hashtable rather than from parameters. A missing
                // or null entry becomes an empty string.
                cm.Parameters.Add(":maicd", NpgsqlDbType.Varchar).Value = (htbMaICD["maicd"] ?? "").ToString();
                cm.Parameters.Add(":kqcdoan", NpgsqlDbType.Varchar).Value = (htbMaICD["kqcdoan"] ?? "").ToString();
                cm.Parameters.Add(":maicdp", NpgsqlDbType.Varchar).Value = (htbMaICD["maicdp"] ?? "").ToString();
                cm.Parameters.Add(":kqcdoanp", NpgsqlDbType.Varchar).Value = (htbMaICD["kqcdoanp"] ?? "").ToString();
                cm.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = (htbMaICD["manv"] ?? "").ToString();

                cm.Parameters.Add(":tuyenbv", NpgsqlDbType.Numeric).Value = pTuyenBV;

                cm.Parameters.Add(":mahongheo", NpgsqlDbType.Varchar).Value = pMaHoNgheo;
                cm.Parameters.Add(":ptngansach", NpgsqlDbType.Numeric).Value = pPTNganSach;
                cm.Parameters.Add(":mienchitra", NpgsqlDbType.Numeric).Value = pMienChiTra;
                cm.Parameters.Add(":dtss", NpgsqlDbType.Varchar).Value = pDTSS;
                cm.Parameters.Add(":namsinh", NpgsqlDbType.Numeric).Value = pNamSinh;
                // ngaymien fills ngaymienct. DBNull.Value stores NULL.
                cm.Parameters.Add(":ngaymienct", NpgsqlDbType.Date).Value = ngaymien;
                cm.Parameters.Add(":cannang", NpgsqlDbType.Numeric).Value = pCannang;
                cm.Parameters.Add(":thongtuyen7312", NpgsqlDbType.Numeric).Value = pThongTuyen7312;
                cm.Parameters.Add(":tuyenxml", NpgsqlDbType.Integer).Value = pTuyenXML;
                cm.Parameters.Add(":sdnguonkhac", NpgsqlDbType.Integer).Value = pSDNguonKhac;
                cm.Parameters.Add(":ngaymienct_ketthuc", NpgsqlDbType.Date).Value = ngaymien_ketthuc;
                cm.Parameters.Add(":ngay5nam", NpgsqlDbType.Date).Value = ngay5nam;

                cm.ExecuteNonQuery();

                // Stamps ngaytachthe on the bnnoitru row keyed by pMaBNMe, pMaBAMe and pMaKBMe. If
                // no row matches, nothing changes and no error occurs.
                string strSQL1 = " update current.bnnoitru set ngaytachthe = :ngaytachthe ";
                strSQL1 += " WHERE mabn = :mabn ";
                strSQL1 += " AND maba = :maba ";
                strSQL1 += " AND makb = :makb ";

                NpgsqlCommand cmd1 = new NpgsqlCommand(strSQL1, bsConn);

                cmd1.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBNMe;
                cmd1.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBAMe;
                cmd1.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKBMe;
                cmd1.Parameters.Add(":ngaytachthe", NpgsqlDbType.Timestamp).Value = ngaytach;

                cmd1.ExecuteNonQuery();

                // Three cases decide the card-table statement. If the card code already exists,
                // that row is updated by mathe. Otherwise, if ktDMTheBHYT finds an entry for
                // pMaBNMe, the row with that mabn is updated. Otherwise a new row is inserted.
                if (ktMaTheBHYT(pMaThe))
                {
                    strSQL2 = "update " + cnTableName + " set  mathe = :mathe,  ngaybd = :ngaybd,"
                                + " ngaykt = :ngaykt, mabvdk = :mabvdk, mabvkb = :mabvkb,"
                                + " manoicap = :manoicap, macc = :macc, themoi = :themoi "
                                + " WHERE mathe = :mathe ";
                }
                else
                {
                    if (ktDMTheBHYT(pMaBNMe))
                    {
                        // In this branch mathe itself is overwritten, so the row keyed by mabn
                        // takes the new card code.
                        strSQL2 = "update " + cnTableName + " set  mathe = :mathe,  ngaybd = :ngaybd,"
                                + " ngaykt = :ngaykt, mabvdk = :mabvdk, mabvkb = :mabvkb,"
                                + " manoicap = :manoicap, macc = :macc, themoi = :themoi "
                                + " WHERE mabn = :mabnme ";
                    }
                    else
                    {
                        strSQL2 = "insert into " + cnTableName + "(mathe, ngaybd, ngaykt, "
                                + "                    mabvdk, mabvkb, macc, mabn, manoicap, themoi) "
                                + " values (:mathe, :ngaybd, :ngaykt, "
                                + "  :mabvdk, :mabvkb, :macc, :mabnme, :manoicap, :themoi)";
                    }
                }

                // cm2 receives the same parameter set whichever statement was chosen, and each
                // statement uses only the names it contains.
                NpgsqlCommand cm2 = new NpgsqlCommand(strSQL2, bsConn);

                cm2.Parameters.Add(":mabnme", NpgsqlDbType.Varchar).Value = pMaBNMe;
                cm2.Parameters.Add(":mabame", NpgsqlDbType.Varchar).Value = pMaBAMe;
                cm2.Parameters.Add(":makbme", NpgsqlDbType.Varchar).Value = pMaKBMe;
                cm2.Parameters.Add(":mathe", NpgsqlDbType.Varchar).Value = pMaThe;
                cm2.Parameters.Add(":macc", NpgsqlDbType.Varchar).Value = pMaCC;
                cm2.Parameters.Add(":mabvkb", NpgsqlDbType.Varchar).Value = pMaBVKB;
                cm2.Parameters.Add(":mabvdk", NpgsqlDbType.Varchar).Value = pMaBVDK;
                cm2.Parameters.Add(":manoicap", NpgsqlDbType.Varchar).Value = pManocap;
                cm2.Parameters.Add(":ngaybd", NpgsqlDbType.Date).Value = pNgayBD;
                cm2.Parameters.Add(":ngaykt", NpgsqlDbType.Date).Value = pNgayKT;
                // themoi is written as 1 in all three branches.
                cm2.Parameters.Add(":themoi", NpgsqlDbType.Integer).Value = 1;

                cm2.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
