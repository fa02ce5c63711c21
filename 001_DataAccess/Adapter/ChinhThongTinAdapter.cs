/*
 * Reads and corrects PostgreSQL rows identified by mabn, maba and makb, using Npgsql commands on
 * the connection bsConn. The constructor fixes a month window (iThang03, iThang02, iThanght) and
 * the values strThang, strTaiKhoan and strTenMay that later calls reuse. Most methods pass
 * strThang to CheckKetChuyen to choose between the tbl_c_ and tbl_s_ names of clsTableName. Query
 * methods return DataTables or Hashtables whose columns feed the update methods, as
 * GetBNNoiTruRaVienSaiThang feeds UpdateThangRV. Multi-step updates begin a transaction, run their
 * commands or the CN helpers inside it, call ClsOtherMethods.GhiNhatKy with it, then commit, or
 * roll back and rethrow.
 */
using System;
using System.Collections;
using System.Data;
using LibraryApp;
using Npgsql;
using NpgsqlTypes;
using System.Net;


namespace DataAccess.Adapter
{
    /// <summary>
    /// Extends PgFunctions, which supplies bsConn and GetOneRow. One instance keeps the period and
    /// user values from its constructor and reuses them on every call, so a different period needs
    /// a new instance.
    /// </summary>
    public class ChinhThongTinAdapter : PgFunctions
    {
        /// <summary>
        /// Value given to oCheckLogIn.CheckKetChuyen. False selects the tbl_c_ table names and true
        /// selects the tbl_s_ ones. This class never parses it. Several methods declare a local
        /// strThang that hides this field, and those methods reach the field through this.strThang.
        /// </summary>
        private String strThang;
        /// <summary>
        /// Exclusive lower bound of the month window, written as the year digits followed by a
        /// two-digit month. It is the month of the date reached by stepping back nt.songaylui days
        /// from the first day of the period.
        /// </summary>
        private int iThang03;
        /// <summary>
        /// Equal to iThang03 plus one. GetBNNoiTruXoa uses it as an inclusive lower bound, so that
        /// query starts one number above the month held in iThang03.
        /// </summary>
        private int iThang02;
        /// <summary>
        /// Inclusive upper bound of the month window for the period given to the constructor. For
        /// month 7 it is the year digits followed by 07.
        /// </summary>
        private int iThanght;
        /// <summary>
        /// Scratch date used only inside the constructor: first the first day of the period, then
        /// that day moved back.
        /// </summary>
        private DateTime dtam;
        /// <summary>
        /// Source of CheckKetChuyen, which decides whether table names come from the tbl_c_ or the
        /// tbl_s_ set.
        /// </summary>
        private CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();
        /// <summary>
        /// Supplies every table name that this class concatenates into its SQL, apart from the
        /// literal current., xml130. and thangkt names written directly in some queries.
        /// </summary>
        private clsTableName oTableName = new clsTableName();
        /// <summary>
        /// Month and year text of the period. The constructor parses both with Convert.ToInt16, so
        /// non-numeric text throws FormatException and a month outside 1 to 12 makes the DateTime
        /// constructor throw.
        /// </summary>
        String strThangKT = "";
        String strNamKT = "";
        /// <summary>
        /// strTaiKhoan and strTenMay become the first two GhiNhatKy arguments in most writing
        /// methods. DoiTrangThaiRaVien, XoaHoSoBenhAn and PhucHoiHoSoBenhAn take their own
        /// pUsername and pTenMay instead.
        /// </summary>
        string strTaiKhoan = "";
        String strTenMay = "";

        #region "CHINH THONG TIN BENH NHAN"

        /// <summary>
        /// Stores the inputs and derives the window. Example for month 7: iThanght is the year
        /// followed by 07. With nt.songaylui 1, the first of month 7 moves back to the last day of
        /// month 6, so iThang03 ends in 06 and iThang02 ends in 07. With nt.songaylui 0 the date
        /// does not move, iThang03 equals iThanght, and a test of the form greater-than iThang03
        /// and at-most iThanght matches nothing.
        /// </summary>
        public ChinhThongTinAdapter(String pThang, String pThangKT, String pNamKT, String pTaiKhoan, String pTenMay)
        {
            strThang = pThang;
            strThangKT = pThangKT;
            strNamKT = pNamKT;
            strTaiKhoan = pTaiKhoan;
            strTenMay = pTenMay;
            // bsConn takes whatever ClsConnection.conn holds at construction. Every command and
            // transaction of this instance then runs on that one connection object.
            bsConn = ClsConnection.conn;
            dtam = new DateTime(Convert.ToInt16(strNamKT), Convert.ToInt16(strThangKT), 1);
            // Year text and zero-padded month are joined, then parsed. Month 7 gives the year
            // followed by 07, and month 11 gives the year followed by 11, so larger numbers are
            // later months.
            iThanght = Convert.ToInt32(dtam.Year.ToString().Trim() + dtam.Month.ToString().PadLeft(2, '0').Trim());
            // Prefixing "0" turns a missing or empty setting into "0", and the value 0. A setting
            // of 40 becomes "040", which is 40. Text that is not a number throws FormatException
            // before any field below it is set.
            int iNgaySLui = Convert.ToInt16("0" + ClsThamSo.GetThamSo("nt.songaylui")); //Số ngày lùi
            // Subtracting days from the first day always lands in an earlier month when the count
            // is at least 1. Forty days back from the first of month 7 lands on the 22nd of month
            // 5, so the window then covers months 6 and 7.
            dtam = dtam.AddDays(-iNgaySLui);

            iThang03 = Convert.ToInt32(dtam.Year.ToString().Trim() + dtam.Month.ToString().PadLeft(2, '0').Trim());
            // Plain integer addition on the packed value, with no carry into the year.
            iThang02 = iThang03 + 1;
        }

        /// <summary>
        /// Returns rows of the c or s table set with namvien 1 whose namkt and thangkt fall in the
        /// window after iThang03 up to iThanght. Rows with ravien other than 0 are kept only if
        /// their namrv and thangrv are at or after iThanght. Each row is joined to tbl_dmbenhnhan
        /// by mabn and to the dangky table by maba, makb and mabn.
        /// </summary>
        public DataTable GetBNNoiTru(String pMaDV)
        {
            String strSQL, strTablePS, strTableNT, strTableDangKy;
            // The bnnoitru and psdangky names are switched together, so the two tables always come
            // from the same set. tbl_dmbenhnhan is the same in both cases.
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                strTableNT = oTableName.tbl_c_bnnoitru;
                strTableDangKy = oTableName.tbl_c_psdangky;
            }
            else
            {
                strTableNT = oTableName.tbl_s_bnnoitru;
                strTableDangKy = oTableName.tbl_s_psdangky;
            }
            strTablePS = oTableName.tbl_dmbenhnhan;
            String strDMHSBA = oTableName.tbl_dmhsba;
            String strDMXuTri = oTableName.tbl_dmxutri;
            String strDMCN = oTableName.tbl_dmnghe;
            String strDMDoiTuong = oTableName.tbl_dmdoituong;
            String strDMDanToc = oTableName.tbl_dmdantoc;
            String strDMTonGiao = oTableName.tbl_dmtongiao;
            String strDMThe = oTableName.tbl_dmthebhyt;

            // An empty pMaDV returns rows for every madv. Any other value adds nt.madv = :madv.
            // The two SQL texts otherwise select the same columns, so callers can treat both
            // results alike.
            if (pMaDV == "")
            {
                // ngaycap falls back to today's date when it is NULL. dvttuoi codes other than 1,
                // 2 and 3 give NULL, and the concatenated dvtuoi is then NULL too. The '0' prefix
                // on namrv||thangrv lets empty strings cast to 0. A NULL part makes the comparison
                // NULL, which drops rows whose ravien is not 0.
                strSQL = " SELECT nt.mabn, nt.makb, nt.maba, bn.holot, bn.ten, bn.ngaysinh, bn.bhxh,"
                       + "    bn.cmnd, bn.iddinhdanh, case when bn.ngaycap::date is NULL then LOCALTIMESTAMP::date else bn.ngaycap::date end ngaycap, bn.noicap, bn.macv, bn.noict, bn.diachi, bn.dienthoai, nt.ngayvv, bn.ngoaikieu, bn.vienchuc, bn.thanhthi,"
                       + "   bn.madt as madtoc, bn.matg, bn.maqg, bn.manghe, bn.giayks,"
                       + "    dk.loaiqh, dk.hotenqh, dk.dienthoaiqh, dk.diachiqh, dk.namsinhqh, dk.tuoiqh, dk.cmndqh,"
                       + "    dk.tuoi,"
                       + "CASE WHEN dk.dvttuoi = 1 THEN 'Năm' "
                       + " WHEN dk.dvttuoi = 2 THEN 'Tháng' "
                       + "WHEN dk.dvttuoi = 3 THEN 'Ngày'"
                       + "          END as dvttuoi ,"
                       + "    cast(dk.tuoi as varchar)||' '||"
                       + " CASE WHEN dk.dvttuoi = 1 THEN 'T' "
                       + " WHEN dk.dvttuoi = 2 THEN 'Th'"
                       + " WHEN dk.dvttuoi = 3 THEN 'Ng' END as dvtuoi,"
                       + "    bn.gioitinh,"
                       + "    nt.madt, nt.mathe, nt.ngaybd, nt.ngaykt, 0 as chuyenkhoa , nt.mahsba, bn.maxa,"
                       + "    nt.ravien, nt.ngayrv, nt.madv, nt.mabvdk, nt.mabvkb, nt.manoicap, nt.travedieutri, nt.ngaytrave, nt.tinhtrangvv , nt.manoigt, nt.noigt, dk.cdoantd,"
                       + "    nt.themoi, nt.tuyen, nt.vanchuyen, COALESCE(nt.nkho,0) as nkho, COALESCE(nt.namsinh,0) as namsinh, COALESCE(nt.tuyenbv,0) as tuyenbv,"
                       + "    COALESCE(nt.mienchitra,0) as mienchitra, COALESCE(nt.ptngansach,0) as ptngansach, nt.mahongheo, nt.dtss, COALESCE(nt.bangay,0) as bangay, dk.ngaydk "
                       + "  FROM " + strTableNT + " nt"
                       + "    LEFT JOIN " + strTablePS + " bn on nt.mabn = bn.mabn"
                       + "    LEFT JOIN " + strTableDangKy + " dk on nt.maba = dk.maba and nt.makb = dk.makb and nt.mabn = dk.mabn"
                       + "  WHERE nt.namvien = 1 "
                       + "       AND ((nt.namkt||nt.thangkt)::numeric) > " + iThang03.ToString() + " AND ((nt.namkt||nt.thangkt)::numeric) <= " + iThanght.ToString()
                       + " AND (nt.ravien = 0 OR (nt.ravien != 0 AND (('0' || nt.namrv||nt.thangrv)::numeric) >= " + iThanght.ToString() + ")) ";
            }
            else
            {
                // Same column list and window tests as the branch above, with the extra madv
                // filter bound to the :madv parameter.
                strSQL = " SELECT nt.mabn, nt.makb, nt.maba, bn.holot, bn.ten, bn.ngaysinh, bn.bhxh,"
                       + "    bn.cmnd,bn.iddinhdanh, case when bn.ngaycap::date is NULL then LOCALTIMESTAMP::date else bn.ngaycap::date end ngaycap, bn.noicap, bn.macv, bn.noict, bn.diachi, bn.dienthoai, nt.ngayvv, bn.ngoaikieu, bn.vienchuc, bn.thanhthi,"
                       + "   bn.madt as madtoc, bn.matg, bn.maqg, bn.manghe, bn.giayks,"
                       + "    dk.loaiqh, dk.hotenqh, dk.dienthoaiqh, dk.diachiqh, dk.namsinhqh, dk.tuoiqh, dk.cmndqh,"
                       + "    dk.tuoi,"
                       + "CASE WHEN dk.dvttuoi = 1 THEN 'Năm' "
                       + " WHEN dk.dvttuoi = 2 THEN 'Tháng' "
                       + "WHEN dk.dvttuoi = 3 THEN 'Ngày'"
                       + "          END as dvttuoi ,"
                       + "    cast(dk.tuoi as varchar)||' '||"
                       + " CASE WHEN dk.dvttuoi = 1 THEN 'T' "
                       + " WHEN dk.dvttuoi = 2 THEN 'Th'"
                       + " WHEN dk.dvttuoi = 3 THEN 'Ng' END as dvtuoi,"
                       + "    bn.gioitinh,"
                       + "    nt.madt, nt.mathe, nt.ngaybd, nt.ngaykt, 0 as chuyenkhoa , nt.mahsba, bn.maxa,"
                       + "    nt.ravien, nt.ngayrv, nt.madv, nt.mabvdk, nt.mabvkb, nt.manoicap, nt.travedieutri, nt.ngaytrave, nt.tinhtrangvv , nt.manoigt, nt.noigt, dk.cdoantd,"
                       + "    nt.themoi, nt.tuyen, nt.vanchuyen, COALESCE(nt.nkho,0) as nkho, COALESCE(nt.namsinh,0) as namsinh , COALESCE(nt.tuyenbv,0) as tuyenbv,"
                       + "    COALESCE(nt.mienchitra,0) as mienchitra, COALESCE(nt.ptngansach,0) as ptngansach, nt.mahongheo, nt.dtss, COALESCE(nt.bangay,0) as bangay, dk.ngaydk "
                       + "  FROM " + strTableNT + " nt"
                       + "    LEFT JOIN " + strTablePS + " bn on nt.mabn = bn.mabn"
                       + "    LEFT JOIN " + strTableDangKy + " dk on nt.maba = dk.maba and nt.makb = dk.makb and nt.mabn = dk.mabn"
                       + "  WHERE nt.namvien = 1 "
                       + "        AND nt.madv = :madv"
                       + "        AND ((nt.namkt||nt.thangkt)::numeric) > " + iThang03.ToString() + " AND ((nt.namkt||nt.thangkt)::numeric) <= " + iThanght.ToString()
                       + " AND (nt.ravien = 0 OR (nt.ravien != 0 AND (('0' || nt.namrv||nt.thangrv)::numeric) >= " + iThanght.ToString() + ")) ";
            }
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
            // :madv is added in both branches. Only the second SQL text refers to it. AddVarchar
            // turns a null pMaDV into an empty string.
            AddVarchar(cmd, ":madv", pMaDV);
            DataTable oResult = GetTableCmd(cmd);
            return oResult;
        }

        /// <summary>
        /// Lists rows whose namvien is 2, the value XoaHoSoBenhAn writes and PhucHoiHoSoBenhAn
        /// turns back to 1. Only namkt||thangkt at or above iThang02 is tested, with no upper
        /// bound. Age text and gioitinh are formatted the same way as in GetBNNoiTruRaVienSaiThang.
        /// </summary>
        public DataTable GetBNNoiTruXoa(String pMaDV)
        {
            String strTablePhanSu, strTableNoiTru, strTableDangKy;
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                strTableNoiTru = oTableName.tbl_c_bnnoitru;
                strTableDangKy = oTableName.tbl_c_psdangky;
            }
            else
            {
                strTableNoiTru = oTableName.tbl_s_bnnoitru;
                strTableDangKy = oTableName.tbl_s_psdangky;
            }
            strTablePhanSu = oTableName.tbl_dmbenhnhan;
            String strSQL;
            if (pMaDV == "")
            {
                // gioitinh 1 maps to 'Nam'. Any other value, NULL included, maps to 'Nữ', because
                // the CASE has an ELSE. Columns maicdvv and kqcdoanvv come from the bnnoitru table
                // itself.
                strSQL = " SELECT nt.mabn, nt.makb, nt.maba, bn.holot, bn.ten, bn.diachi, nt.ngayvv, dk.tuoi, cast(dk.tuoi as varchar)||' '|| "
                       + " CASE WHEN dk.dvttuoi = 1 THEN 'T' " 
                       + "      WHEN dk.dvttuoi = 2 THEN 'Th' "
                       + "      WHEN dk.dvttuoi = 3 THEN 'Ng' END as dvtuoi, " 
                       + " CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END as gioitinh,"
                       + " nt.maicdvv, nt.kqcdoanvv "
                       + " FROM " + strTableNoiTru + " nt "
                       + " LEFT JOIN " + strTablePhanSu + " bn on nt.mabn = bn.mabn "
                       + " LEFT JOIN " + strTableDangKy + " dk on nt.makb = dk.makb AND nt.maba = dk.maba AND nt.mabn = dk.mabn"
                       + " WHERE nt.namvien = 2 AND ((nt.namkt||nt.thangkt)::numeric) >= " + iThang02.ToString();
            }
            else
            {
                // Adds the madv filter to the same query. Without pMaDV the :madv parameter is
                // still bound but unused.
                strSQL = " SELECT nt.mabn, nt.makb, nt.maba, bn.holot, bn.ten, bn.diachi, nt.ngayvv, dk.tuoi, cast(dk.tuoi as varchar)||' '|| "
                       + " CASE WHEN dk.dvttuoi = 1 THEN 'T' "
                       + "      WHEN dk.dvttuoi = 2 THEN 'Th' "
                       + "      WHEN dk.dvttuoi = 3 THEN 'Ng' END as dvtuoi, "
                       + " CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END as gioitinh,"
                       + " nt.maicdvv, nt.kqcdoanvv "
                       + " FROM " + strTableNoiTru + " nt "
                       + " LEFT JOIN " + strTablePhanSu + " bn on nt.mabn = bn.mabn "
                       + " LEFT JOIN " + strTableDangKy + " dk on nt.makb = dk.makb AND nt.maba = dk.maba AND nt.mabn = dk.mabn"
                       + " WHERE nt.namvien = 2 AND ((nt.namkt||nt.thangkt)::numeric) >= " + iThang02.ToString()
                       + "       AND nt.madv = :madv ";
            }
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
            AddVarchar(cmd, ":madv", pMaDV);
            DataTable oResult = GetTableCmd(cmd);
            return oResult;
        }

        /// <summary>
        /// Finds the tbl_c_ngaylv row whose ngay has the same day, month and year as pNgay and
        /// returns its thang column, or "" when nothing matches. The time of pNgay is ignored. Only
        /// tbl_c_ngaylv is read, whatever CheckKetChuyen says. The integers come from DateTime
        /// properties, so the SQL holds only digits.
        /// </summary>
        public String ThangKTNgayKT(DateTime pNgay)
        {
            String strSQL = "";
            strSQL = " SELECT thang FROM " + oTableName.tbl_c_ngaylv 
                   + " WHERE date_part('day', ngay) = " + pNgay.Day.ToString()
                   + "     AND date_part('month', ngay) = " + pNgay.Month.ToString()
                   + "     AND date_part('year', ngay) = " + pNgay.Year.ToString();
            Hashtable OneRow = GetOneRow(strSQL);
            // GetOneRow comes from PgFunctions. An empty Hashtable counts as no match. If several
            // rows share the date, the returned value depends on GetOneRow.
            if (OneRow.Count > 0)
                return OneRow["thang"].ToString();
            else
                return "";
        }

        /// <summary>
        /// For each row of pTable, looks up the thang of its ngayrv through ThangKTNgayKT and
        /// writes the split month and year back through UpdateThangRVBenhNhan. Rows are committed
        /// one by one with no transaction. An exception on a later row leaves the earlier rows
        /// changed.
        /// </summary>
        public void UpdateThangRV(DataTable pTable)
        {
            // This local hides the strThang field. The field and CheckKetChuyen are not involved
            // in this method.
            String strThang = "";
            String strThangRV = "";
            String strNamRV = "";
            if (pTable.Rows.Count > 0)
            {
                foreach (DataRow r in pTable.Rows)
                {
                    strThang = "";
                    strThangRV = "";
                    strNamRV = "";
                    // Convert.ToDateTime throws InvalidCastException when ngayrv is DBNull, and
                    // that ends the loop.
                    strThang = ThangKTNgayKT(Convert.ToDateTime(r["ngayrv"]));
                    strThang = strThang.Trim();
                    // Shorter text, including "" for a date with no ngaylv row, skips the row. For
                    // "07/2030" the month is Substring(0, 2) = "07" and the year is Substring(3) =
                    // "2030". The third character is assumed to be a separator, the same "/" that
                    // GetBNNoiTruRaVienSaiThang puts there.
                    if (strThang.Length >= 5)
                    {
                        strThangRV = strThang.Substring(0, 2);
                        strNamRV = strThang.Substring(3);
                        UpdateThangRVBenhNhan(r["mabn"].ToString(), r["makb"].ToString(), r["maba"].ToString(), strThangRV, strNamRV);
                        
                    }
                }
            }
        }

        /// <summary>
        /// Writes thangrv and namrv of the one row matching mabn, makb and maba. It always targets
        /// tbl_c_bnnoitru, unlike the readers, which switch on CheckKetChuyen. No transaction is
        /// set on the command.
        /// </summary>
        public void UpdateThangRVBenhNhan(String pMaBN, String pMaKB, String pMaBA, String pThangRV, String pNamRV)
        {
            String sqlStr = "update " + oTableName.tbl_c_bnnoitru + " set " +
                " thangrv = :thangrv, " +
                " namrv   = :namrv " +
                " where mabn = :mabn and makb = :makb and maba = :maba";
            try
            {
                NpgsqlCommand cm = new NpgsqlCommand(sqlStr, bsConn);
                cm.Parameters.Add(":thangrv", NpgsqlDbType.Varchar).Value = pThangRV;
                cm.Parameters.Add(":namrv", NpgsqlDbType.Varchar).Value = pNamRV;
                cm.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cm.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cm.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cm.ExecuteNonQuery();
            }
            catch (Exception rErr)
            {
                // Rethrows the caught exception unchanged to the caller.
                throw rErr;
            }
        }

        /// <summary>
        /// Lists discharged rows (ravien &gt; 0, namvien 1) whose stored thangrv and namrv equal
        /// the requested month, but whose ngayrv lies outside the ngaybd to ngaykt span of that
        /// month in current.thangkt. The result carries mabn, makb, maba and ngayrv, the columns
        /// UpdateThangRV reads.
        /// </summary>
        public DataTable GetBNNoiTruRaVienSaiThang(String pMaDV, String pThangKT, String pNamKT)
        {
            String strSQL, strTablePS, strTableNoiTru, strTableDangKy;
            // Builds the key "MM/YYYY" from the parameters, for example "07" and "2030" giving
            // "07/2030". It is matched against current.thangkt.thang and hides the strThang field.
            string strThang = pThangKT + "/" + pNamKT;
            // this.strThang reaches the field, because the local strThang declared above hides it.
            if (oCheckLogIn.CheckKetChuyen(this.strThang) == false)
            {
                strTableNoiTru = oTableName.tbl_c_bnnoitru;
                strTableDangKy = oTableName.tbl_c_psdangky;
            }
            else
            {
                strTableNoiTru = oTableName.tbl_s_bnnoitru;
                strTableDangKy = oTableName.tbl_s_psdangky;
            }
            strTablePS = oTableName.tbl_dmbenhnhan;
            if (pMaDV == "")
            {
                // to_char with yyyyMMdd gives fixed-width text, so BETWEEN on strings orders dates
                // correctly. If no thangkt row has that thang, both subqueries return NULL and
                // every row is dropped. More than one row makes PostgreSQL raise an error. The dk
                // join omits maba, so several dangky rows for one makb and mabn repeat a patient.
                strSQL = " SELECT nt.mabn, nt.makb, nt.maba, bn.holot, bn.ten, bn.ngaysinh, "
                       + " dk.tuoi, CASE WHEN dk.dvttuoi = 1 THEN 'Năm' "
                       + " WHEN dk.dvttuoi = 2 THEN 'Tháng' "
                       + " WHEN dk.dvttuoi = 3 THEN 'Ngày' END as dvttuoi , "
                       + " cast(dk.tuoi as varchar)||' '||"
                       + " CASE WHEN dk.dvttuoi = 1 THEN 'T' "
                       + " WHEN dk.dvttuoi = 2 THEN 'Th'"
                       + " WHEN dk.dvttuoi = 3 THEN 'Ng' END as dvtuoi,"
                       + " CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END as gioitinh,"
                       + " nt.ravien, nt.ngayrv, nt.madv, nt.thangrv, nt.namrv "
                       + " FROM " + strTableNoiTru + " nt "
                       + " LEFT JOIN " + strTablePS + " bn on nt.mabn = bn.mabn "
                       + " LEFT JOIN " + strTableDangKy + " dk on nt.makb = dk.makb and nt.mabn = dk.mabn"
                       + " WHERE nt.namvien = 1 "
                       + "       and nt.ravien > 0"
                       + "       and nt.thangrv = :thangrv"
                       + "       and nt.namrv = :namrv"
                       + " and to_char(nt.ngayrv, 'yyyyMMdd') not "
                       + " BETWEEN (select to_char(ngaybd, 'yyyyMMdd') from current.thangkt where thang = :thang ) "
                       + "       AND (select to_char(ngaykt, 'yyyyMMdd') from current.thangkt where thang = :thang ) ";
            }
            else
            {
                // Same query with the extra nt.madv = :madv condition.
                strSQL = " SELECT nt.mabn, nt.makb, nt.maba, bn.holot, bn.ten, bn.ngaysinh, "
                       + " dk.tuoi, CASE WHEN dk.dvttuoi = 1 THEN 'Năm' "
                       + " WHEN dk.dvttuoi = 2 THEN 'Tháng' "
                       + " WHEN dk.dvttuoi = 3 THEN 'Ngày' END as dvttuoi , "
                       + " cast(dk.tuoi as varchar)||' '||"
                       + " CASE WHEN dk.dvttuoi = 1 THEN 'T' "
                       + " WHEN dk.dvttuoi = 2 THEN 'Th'"
                       + " WHEN dk.dvttuoi = 3 THEN 'Ng' END as dvtuoi,"
                       + " CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END as gioitinh,"
                       + " nt.ravien, nt.ngayrv, nt.madv, nt.thangrv, nt.namrv "
                       + " FROM " + strTableNoiTru + " nt "
                       + " LEFT JOIN " + strTablePS + " bn on nt.mabn = bn.mabn "
                       + " LEFT JOIN " + strTableDangKy + " dk on nt.makb = dk.makb and nt.mabn = dk.mabn"
                       + " WHERE nt.namvien = 1 "
                       + "       AND nt.madv = :madv"
                       + "       and nt.ravien > 0"
                       + "       and nt.thangrv = :thangrv"
                       + "       and nt.namrv = :namrv"
                       + " and to_char(nt.ngayrv, 'yyyyMMdd') not "
                       + " BETWEEN (select to_char(ngaybd, 'yyyyMMdd') from current.thangkt where thang = :thang ) "
                       + "       AND (select to_char(ngaykt, 'yyyyMMdd') from current.thangkt where thang = :thang ) ";
            }
            // :thangrv and :namrv get the raw month and year, and :thang gets the joined "MM/YYYY"
            // text, so callers must pass the same zero-padded form that the table stores.
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
            AddVarchar(cmd, ":madv", pMaDV);
            AddVarchar(cmd, ":thangrv", pThangKT);
            AddVarchar(cmd, ":namrv", pNamKT);
            AddVarchar(cmd, ":thang", strThang);
            DataTable oResult = GetTableCmd(cmd);
            return oResult;
        }

        /// <summary>
        /// Same flow as UpdateThangRV but uses ngayvv. It writes thangkt and namkt through
        /// UpdateThangVVBenhNhan, despite the RV-named locals. Rows are processed one at a time
        /// with no transaction around the loop.
        /// </summary>
        public void UpdateThangVV(DataTable pTable)
        {
            String strThang = "";
            String strThangRV = "";
            String strNamRV = "";

            if (pTable.Rows.Count > 0)
            {
                foreach (DataRow r in pTable.Rows)
                {
                    strThang = "";
                    strThangRV = "";
                    strNamRV = "";
                    // A DBNull ngayvv makes Convert.ToDateTime throw, and that stops the remaining
                    // rows.
                    strThang = ThangKTNgayKT(Convert.ToDateTime(r["ngayvv"]));
                    strThang = strThang.Trim();
                    // Same split as UpdateThangRV: the first two characters become the month and
                    // everything from index 3 becomes the year. Text shorter than five characters
                    // leaves the row untouched.
                    if (strThang.Length >= 5)
                    {
                        strThangRV = strThang.Substring(0, 2);
                        strNamRV = strThang.Substring(3);
                        UpdateThangVVBenhNhan(r["mabn"].ToString(), r["makb"].ToString(), r["maba"].ToString(), strThangRV, strNamRV);
                    }
                }
            }
        }

        /// <summary>
        /// Writes thangkt and namkt on tbl_c_bnnoitru for the row matching mabn, makb and maba.
        /// These are the columns that the month window of GetBNNoiTru and GetDsBenhNhan tests.
        /// </summary>
        public void UpdateThangVVBenhNhan(String pMaBN, String pMaKB, String pMaBA, String pThangKT, String pNamKT)
        {
            String sqlStr = "update " + oTableName.tbl_c_bnnoitru + " set " +
                " thangkt = :thangkt, " +
                " namkt   = :namkt " +
                " where mabn = :mabn and makb = :makb and maba = :maba";
            try
            {
                NpgsqlCommand cm = new NpgsqlCommand(sqlStr, bsConn);
                cm.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = pThangKT;
                cm.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = pNamKT;
                cm.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cm.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cm.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cm.ExecuteNonQuery();
            }
            catch (Exception rErr)
            {
                throw rErr;
            }
        }

        /// <summary>
        /// Lists namvien 1 rows stored under the given thangkt and namkt whose ngayvv date is not
        /// one of the current.ngaylv dates with thang "MM/YYYY". The output includes ngayvv, mabn,
        /// makb and maba, the columns UpdateThangVV needs.
        /// </summary>
        public DataTable GetBNNoiTruVaoVienSaiThang(String pMaDV, String pThangKT, String pNamKT)
        {
            String strSQL, strTablePS, strTableNoiTru, strTableDangKy;
            string strThang = pThangKT + "/" + pNamKT;

            if (oCheckLogIn.CheckKetChuyen(this.strThang) == false)
            {
                strTableNoiTru = oTableName.tbl_c_bnnoitru;
                strTableDangKy = oTableName.tbl_c_psdangky;
            }
            else
            {
                strTableNoiTru = oTableName.tbl_s_bnnoitru;
                strTableDangKy = oTableName.tbl_s_psdangky;
            }
            strTablePS = oTableName.tbl_dmbenhnhan;
            if (pMaDV == "")
            {
                // NOT IN against an empty subquery is true, so when current.ngaylv has no dates
                // for that thang, every row of the month is returned.
                strSQL = " SELECT nt.mabn, nt.makb, nt.maba, bn.holot, bn.ten, bn.ngaysinh, "
                       + " dk.tuoi, CASE WHEN dk.dvttuoi = 1 THEN 'Năm' "
                       + " WHEN dk.dvttuoi = 2 THEN 'Tháng' "
                       + " WHEN dk.dvttuoi = 3 THEN 'Ngày' END as dvttuoi , "
                       + " cast(dk.tuoi as varchar)||' '||"
                       + " CASE WHEN dk.dvttuoi = 1 THEN 'T' "
                       + " WHEN dk.dvttuoi = 2 THEN 'Th'"
                       + " WHEN dk.dvttuoi = 3 THEN 'Ng' END as dvtuoi,"
                       + " CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END as gioitinh,"
                       + " nt.ravien, nt.ngayvv, nt.ngayrv, nt.madv, nt.thangrv, nt.namrv "
                       + " FROM " + strTableNoiTru + " nt "
                       + " LEFT JOIN " + strTablePS + " bn on nt.mabn = bn.mabn "
                       + " LEFT JOIN " + strTableDangKy + " dk on nt.makb = dk.makb and nt.mabn = dk.mabn"
                       + " WHERE nt.namvien = 1 "
                       + "       and nt.thangkt = :thangkt"
                       + "       and nt.namkt = :namkt"
                       + "       and to_char(nt.ngayvv, 'yyyyMMdd') not "
                       + " in (select to_char(ngay, 'yyyyMMdd') from current.ngaylv where thang = :thang ) ";
            }
            else
            {
                // Same query limited to one madv.
                strSQL = " SELECT nt.mabn, nt.makb, nt.maba, bn.holot, bn.ten, bn.ngaysinh, "
                       + " dk.tuoi, CASE WHEN dk.dvttuoi = 1 THEN 'Năm' "
                       + " WHEN dk.dvttuoi = 2 THEN 'Tháng' "
                       + " WHEN dk.dvttuoi = 3 THEN 'Ngày' END as dvttuoi , "
                       + " cast(dk.tuoi as varchar)||' '||"
                       + " CASE WHEN dk.dvttuoi = 1 THEN 'T' "
                       + " WHEN dk.dvttuoi = 2 THEN 'Th'"
                       + " WHEN dk.dvttuoi = 3 THEN 'Ng' END as dvtuoi,"
                       + " CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END as gioitinh,"
                       + " nt.ravien, nt.ngayvv, nt.ngayrv, nt.madv, nt.thangrv, nt.namrv "
                       + " FROM " + strTableNoiTru + " nt "
                       + " LEFT JOIN " + strTablePS + " bn on nt.mabn = bn.mabn "
                       + " LEFT JOIN " + strTableDangKy + " dk on nt.makb = dk.makb and nt.mabn = dk.mabn"
                       + " WHERE nt.namvien = 1 "
                       + "       AND nt.madv = :madv"
                       + "       and nt.thangkt = :thangkt"
                       + "       and nt.namkt = :namkt"
                       + "       and to_char(nt.ngayvv, 'yyyyMMdd') not "
                       + " in (select to_char(ngay, 'yyyyMMdd') from current.ngaylv where thang = :thang ) ";
            }
            // Binds :thangkt and :namkt to the raw parameters and :thang to the joined "MM/YYYY"
            // key built above.
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
            AddVarchar(cmd, ":madv", pMaDV);
            AddVarchar(cmd, ":thangkt", pThangKT);
            AddVarchar(cmd, ":namkt", pNamKT);
            AddVarchar(cmd, ":thang", strThang);
            DataTable oResult = GetTableCmd(cmd);
            return oResult;
        }

        /// <summary>
        /// Replaces ngayvv on the bnnoitru row of the chosen table set, then calls GhiNhatKy in the
        /// same transaction. Either both are committed or the transaction is rolled back and the
        /// exception rethrown.
        /// </summary>
        public void UpdateNgayVV(String pMaBN, string pMaBA, DateTime pNgayVV, string pHoTen, string pNgayGoc, string pModule)
        {
            String strTablePS, strTablePT, strTableNoiTru;
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                strTablePS = oTableName.tbl_c_psdangky;
                strTablePT = oTableName.tbl_c_khambenh;
                strTableNoiTru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                strTablePS = oTableName.tbl_s_psdangky;
                strTablePT = oTableName.tbl_s_khambenh;
                strTableNoiTru = oTableName.tbl_s_bnnoitru;
            }
            // The WHERE uses only mabn and maba, so every makb row of that pair receives the new
            // ngayvv.
            String sqlStr = "update " + strTableNoiTru + " set " +
                " ngayvv = :ngayvv " +
                " where mabn = :mabn and maba = :maba";

            // BeginTransaction runs before the try, so a failure there propagates without
            // Rollback. Npgsql does not nest transactions, so bsConn must have no transaction
            // already open.
            NpgsqlTransaction oTrans = bsConn.BeginTransaction();

            try
            {
                NpgsqlCommand cm = new NpgsqlCommand(sqlStr, bsConn);
                cm.Parameters.Add(":ngayvv", NpgsqlDbType.Timestamp).Value = pNgayVV;              
                cm.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cm.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cm.ExecuteNonQuery();

                // The text passed is maba, hoten and pNgayGoc joined by ". " and " . ", followed
                // by the local host name from Dns.GetHostName in parentheses.
                ClsOtherMethods.GhiNhatKy(strTaiKhoan, strTenMay, "Chỉnh ngày vào viện", "", pModule,
                    pMaBA + ". " + pHoTen + " . " + pNgayGoc + " (" + Dns.GetHostName() + ")", oTrans);

                oTrans.Commit();
            }
            catch (Exception rErr)
            {
                oTrans.Rollback();
                throw rErr;
            }
        }

        /// <summary>
        /// Same pattern as UpdateNgayVV for ngayrv: update the rows matching mabn and maba in the
        /// chosen table set, call GhiNhatKy in the same transaction, then commit.
        /// </summary>
        public void UpdateNgayRV(String pMaBN, string pMaBA, DateTime pNgayRV, string pHoTen, string pNgayGoc, string pModule)
        {
            String strTableNoiTru;
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                strTableNoiTru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                strTableNoiTru = oTableName.tbl_s_bnnoitru;
            }
            String sqlStr = "update " + strTableNoiTru + " set " +
                " ngayrv = :ngayrv " +
                " where mabn = :mabn and maba = :maba";

            // Begun outside the try, so a failure to begin it is not rolled back here.
            NpgsqlTransaction oTrans = bsConn.BeginTransaction();

            try
            {
                NpgsqlCommand cm = new NpgsqlCommand(sqlStr, bsConn);
                cm.Parameters.Add(":ngayrv", NpgsqlDbType.Timestamp).Value = pNgayRV;
                cm.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cm.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cm.ExecuteNonQuery();

                ClsOtherMethods.GhiNhatKy(strTaiKhoan, strTenMay, "Chỉnh ngày ra viện", "", pModule,
                    pMaBA + ". " + pHoTen + " . " + pNgayGoc + " (" + Dns.GetHostName() + ")", oTrans);

                oTrans.Commit();
            }
            catch (Exception rErr)
            {
                oTrans.Rollback();
                throw rErr;
            }
        }

        /// <summary>
        /// Returns true when a tbl_c_thuchi row exists for mabn with makb equal to pMaBA, noitru 1
        /// and xoa 0. Only whether pLoai is empty matters: any non-empty value adds the loai in
        /// ('pt', 'ttu') filter.
        /// </summary>
        public Boolean KiemTraCoPhieuThu(String pMaBN, String pMaBA, String pLoai)
        {
            Boolean bResult = false;
            String strSQL = "";
            try
            {
                if (pLoai == "")
                {
                    strSQL = " SELECT EXISTS( SELECT * FROM " + oTableName.tbl_c_thuchi
                       + " WHERE mabn = :mabn"
                       + "       AND makb = :maba"
                       + "       AND noitru = 1"
                       + "       AND xoa = 0 "
                       + " ) ";
                }
                else
                {
                    strSQL = " SELECT EXISTS( SELECT * FROM " + oTableName.tbl_c_thuchi
                       + " WHERE mabn = :mabn"
                       + "       AND makb = :maba"
                       + "       AND noitru = 1"
                       + "       AND xoa = 0"
                       + "       AND loai in ('pt', 'ttu') "
                       + " ) ";
                }
                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                // Parameter names without the colon match the :mabn and :maba placeholders. The
                // SQL maps :maba onto the makb column.
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("maba", pMaBA);
                // EXISTS always yields exactly one boolean row, so ExecuteScalar never returns
                // null here.
                bResult = Convert.ToBoolean(cmd.ExecuteScalar());
            }
            catch (NpgsqlException rErr)
            {
                throw rErr;
            }
            return bResult;
        }

        /// <summary>
        /// Moves a record back to the not-discharged state. It clears ravien, makq, thangrv, namrv
        /// and ngayrv, sets travedieutri to 1 and ngaytrave to pNgayTraVe. It also clears ngayrv
        /// and ravien on the dangky row, then calls GhiNhatKy with pUsername and pTenMay. All three
        /// steps share one transaction.
        /// </summary>
        public void DoiTrangThaiRaVien(string pMaBN, string pMaBA, string pHoTen, string pUsername, string pTenMay,
            string pNgayTraVe, string pModule, String pNoidung)
        {
            String sqlStr;
            string sqlStr2 = "";
            String strTableNT;
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                strTableNT = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                strTableNT = oTableName.tbl_s_bnnoitru;
            }
            // Begun before the try. Any exception after this point, including a bad pNgayTraVe,
            // rolls back both updates.
            NpgsqlTransaction oTrans = bsConn.BeginTransaction();
            // The bnnoitru table follows CheckKetChuyen, but the dangky update below always uses
            // tbl_c_psdangky.
            sqlStr = "update " + strTableNT + " set " +
                " ravien = 0, " +
                " makq = '', " +
                " thangrv = '', " +
                " namrv = '', " +
                " ngayrv = :ngayrv, " +
                " travedieutri = 1, " +
                " ngaytrave = :ngaytrave " +
                " where mabn = :mabn and maba = :maba";

            sqlStr2 = "update " + oTableName.tbl_c_psdangky + " set " +
                " ngayrv = :ngayrv, " +
                " ravien = :ravien " +
                " where maba = :maba and mabn = :mabn";

            try
            {
                NpgsqlCommand cm = new NpgsqlCommand(sqlStr, bsConn);
                cm.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cm.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cm.Parameters.Add(":ngayrv", NpgsqlDbType.Timestamp).Value = DBNull.Value;
                // Convert.ToDateTime parses with the current culture. Text that does not parse
                // throws FormatException inside the try, so nothing is kept.
                cm.Parameters.Add(":ngaytrave", NpgsqlDbType.Timestamp).Value = Convert.ToDateTime(pNgayTraVe);
                cm.Transaction = oTrans;
                cm.ExecuteNonQuery();

                NpgsqlCommand cm2 = new NpgsqlCommand(sqlStr2, bsConn);
                cm2.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cm2.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cm2.Parameters.Add(":ngayrv", NpgsqlDbType.Timestamp).Value = DBNull.Value;
                cm2.Parameters.Add(":ravien", NpgsqlDbType.Integer).Value = 0;
                cm2.Transaction = oTrans;
                cm2.ExecuteNonQuery();

                ClsOtherMethods.GhiNhatKy(pUsername, pTenMay, "Trả về danh sách đang điều trị", "", pModule,
                    pMaBA + ". " + pHoTen + " - " + pNoidung + " (" + Dns.GetHostName() + ")", oTrans);
                oTrans.Commit();

            }
            catch (Exception rErr)
            {
                oTrans.Rollback();
                throw rErr;
            }
        }

        /// <summary>
        /// Sets namvien to 2 for the mabn and maba rows of the chosen bnnoitru table and calls
        /// GhiNhatKy in the same transaction. Rows are not removed, and GetBNNoiTruXoa later lists
        /// them.
        /// </summary>
        public void XoaHoSoBenhAn(string pMaBN, string pMaBA, string pHoTen, string pUsername, string pTenMay, string pModule)
        {
            String sqlStr;
            string strTableNT, strTableKB;
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                strTableNT = oTableName.tbl_c_bnnoitru;
                strTableKB = oTableName.tbl_c_kbtongquat;
            }
            else
            {
                strTableNT = oTableName.tbl_s_bnnoitru;
                strTableKB = oTableName.tbl_s_kbtongquat;
            }
            // Every makb row of the mabn and maba pair is flagged, because makb is not in the
            // WHERE.
            sqlStr = "UPDATE " + strTableNT + " SET "
                   + "  namvien = 2 "
                   + " WHERE mabn = :mabn and maba = :maba ";
            NpgsqlTransaction oTrans = bsConn.BeginTransaction();
            try
            {
                NpgsqlCommand cm = new NpgsqlCommand(sqlStr, bsConn);
                cm.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cm.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cm.Transaction = oTrans;
                cm.ExecuteNonQuery();
              
                ClsOtherMethods.GhiNhatKy(pUsername, pTenMay, "Xóa hồ sơ bệnh án", "", pModule,
                    pMaBA + ". " + pHoTen + " (" + Dns.GetHostName() + ")", oTrans);

                oTrans.Commit();
            }
            catch (Exception rErr)
            {
                oTrans.Rollback();
                throw rErr;
            }
        }

        /// <summary>
        /// Reverse of XoaHoSoBenhAn: sets namvien back to 1 for the mabn and maba rows of the
        /// chosen table, calling GhiNhatKy in the same transaction.
        /// </summary>
        public void PhucHoiHoSoBenhAn(string pMaBN, string pMaBA, string pHoTen, string pUsername, string pTenMay, string pModule)
        {
            String sqlStr, strTableNoiTru;
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
                strTableNoiTru = oTableName.tbl_c_bnnoitru;
            else
                strTableNoiTru = oTableName.tbl_s_bnnoitru;
            sqlStr = " UPDATE " + strTableNoiTru + " SET "
                   + "  namvien = 1 "
                   + " WHERE mabn = :mabn and maba = :maba ";
            NpgsqlTransaction oTrans = bsConn.BeginTransaction();
            try
            {
                NpgsqlCommand cm = new NpgsqlCommand(sqlStr, bsConn);
                cm.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cm.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cm.Transaction = oTrans;
                cm.ExecuteNonQuery();

                ClsOtherMethods.GhiNhatKy(pUsername, pTenMay, "Phục hồi bệnh án", "", pModule,
                    pMaBA + ". " + pHoTen + " (" + Dns.GetHostName() + ")", oTrans);

                oTrans.Commit();
            }
            catch (Exception rErr)
            {
                oTrans.Rollback();
                throw rErr;
            }
        }

        /// <summary>
        /// Returns true if either the chidinhcls table or the chungtu table of the chosen set holds
        /// a row for the patient with xoa 0 and noitru 1. chidinhcls is matched on maba and chungtu
        /// on makh, both set to pMaBA.
        /// </summary>
        public Boolean KiemTraCoChiPhiPhatSinh(String pMaBN, String pMaBA)
        {
            String strTableChiDinhCLS, strTableChungTu, strMaBA, strMaCT;
            Boolean delTT = true;
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                strTableChiDinhCLS = oTableName.tbl_c_chidinhcls;
                strTableChungTu = oTableName.tbl_c_chungtu;
            }
            else
            {
                strTableChiDinhCLS = oTableName.tbl_s_chidinhcls;
                strTableChungTu = oTableName.tbl_s_chungtu;
            }
            NpgsqlCommand cmdCLS = new NpgsqlCommand("select maba from " + strTableChiDinhCLS + " where mabn = :mabn and maba = :maba and xoa = 0 and noitru = 1", bsConn);
            AddVarchar(cmdCLS, ":mabn", pMaBN);
            AddVarchar(cmdCLS, ":maba", pMaBA);
            // ExecuteScalar returns null when no row matches. Appending "" turns null, and DBNull,
            // into "", so "" means nothing was found.
            strMaBA = cmdCLS.ExecuteScalar() + "";
            NpgsqlCommand cmdCT = new NpgsqlCommand("select makh from " + strTableChungTu + " where mabn = :mabn and makh = :makh and xoa = 0  and noitru = 1", bsConn);
            AddVarchar(cmdCT, ":mabn", pMaBN);
            AddVarchar(cmdCT, ":makh", pMaBA);
            strMaCT = cmdCT.ExecuteScalar() + "";

            // Example: a chungtu row is found but no chidinhcls row, so strMaBA is "" and strMaCT
            // is not, and the result is true.
            if (strMaBA != "" || strMaCT != "") delTT = true;
            else delTT = false;

            return delTT;
        }

        /// <summary>
        /// Updates the dmbenhnhan row by mabn, then the dangky row of the chosen set by mabn and
        /// makb, in one transaction. The object-typed parameters let callers pass DBNull.Value. No
        /// GhiNhatKy call is made here.
        /// </summary>
        public void CapNhatThongTinBenhNhan(String pMaBN, String pMaKB, String pHoLot, String pTen, object pGioiTinh, DateTime pNgaySinh, String pDiaChi, String pDienThoai,
            String pCMND, String pNoiCT, String pMaCV, String pMaQG, String pMaNghe, String pMaDT, String pMaTG, String pMaXa, String pNgoaiKieu,
            object pVienChuc, object pThanhThi, object pTuoi, object pDVTTuoi, String pNoiDung, String pMaNoiGT, String pNoiGT, String pDienThoaiQH, object pNgayCap,
            String pNoiCap, String pBHXH, String pIDDinhDanh, DateTime pNgaySinhQH, int pTuoiQH, String pCMNDQH)
        {
            String strTablePhanSu, strTableDangKy, strUpdate;
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
                strTableDangKy = oTableName.tbl_c_psdangky;
            else
                strTableDangKy = oTableName.tbl_s_psdangky;
            strTablePhanSu = oTableName.tbl_dmbenhnhan;

            NpgsqlTransaction oTrans = bsConn.BeginTransaction();
            try
            {
                strUpdate = "UPDATE " + strTablePhanSu + " SET "
                          + "  holot = :holot, "
                          + "  ten = :ten, "
                          + "  gioitinh = :gioitinh, "
                          + "  ngaysinh = :ngaysinh, "
                          + "  diachi = :diachi, "
                          + "  dienthoai = :dienthoai, "
                          + "  cmnd = :cmnd, "
                          + "  bhxh = :bhxh, "
                          + "  ngaycap = :ngaycap, "
                          + "  noicap = :noicap, "
                          + "  iddinhdanh = :iddinhdanh, "
                          + "  noict = :noict, "
                          + "  macv = :macv, "
                          + "  maqg = :maqg, "
                          + "  manghe = :manghe, "
                          + "  madt = :madt, "
                          + "  matg = :matg, "
                          + "  maxa = :maxa, "
                          + "  ngoaikieu = :ngoaikieu, "
                          + "  vienchuc = :vienchuc, "
                          + "  thanhthi = :thanhthi"
                          + "  WHERE mabn = :mabn";

                // The transaction is given in the constructor and set again on the Transaction
                // property. Both name the same oTrans.
                NpgsqlCommand cm = new NpgsqlCommand(strUpdate, bsConn, oTrans);
                cm.Parameters.Add(":holot", NpgsqlDbType.Varchar).Value = pHoLot;
                cm.Parameters.Add(":ten", NpgsqlDbType.Varchar).Value = pTen;
                // pGioiTinh, pNgayCap, pVienChuc and pThanhThi are objects, so a caller can store
                // NULL by passing DBNull.Value.
                cm.Parameters.Add(":gioitinh", NpgsqlDbType.Integer).Value = pGioiTinh;
                cm.Parameters.Add(":ngaysinh", NpgsqlDbType.Date).Value = pNgaySinh;
                cm.Parameters.Add(":diachi", NpgsqlDbType.Varchar).Value = pDiaChi;
                cm.Parameters.Add(":dienthoai", NpgsqlDbType.Varchar).Value = pDienThoai;
                cm.Parameters.Add(":cmnd", NpgsqlDbType.Varchar).Value = pCMND;
                cm.Parameters.Add(":bhxh", NpgsqlDbType.Varchar).Value = pBHXH;
                cm.Parameters.Add(":ngaycap", NpgsqlDbType.Date).Value = pNgayCap;
                cm.Parameters.Add(":noicap", NpgsqlDbType.Varchar).Value = pNoiCap;
                cm.Parameters.Add(":iddinhdanh", NpgsqlDbType.Varchar).Value = pIDDinhDanh;
                cm.Parameters.Add(":noict", NpgsqlDbType.Varchar).Value = pNoiCT;
                cm.Parameters.Add(":macv", NpgsqlDbType.Varchar).Value = pMaCV;
                cm.Parameters.Add(":maqg", NpgsqlDbType.Varchar).Value = pMaQG;
                cm.Parameters.Add(":manghe", NpgsqlDbType.Varchar).Value = pMaNghe;
                cm.Parameters.Add(":madt", NpgsqlDbType.Varchar).Value = pMaDT;
                cm.Parameters.Add(":matg", NpgsqlDbType.Varchar).Value = pMaTG;
                cm.Parameters.Add(":maxa", NpgsqlDbType.Varchar).Value = pMaXa;
                cm.Parameters.Add(":ngoaikieu", NpgsqlDbType.Varchar).Value = pNgoaiKieu;
                cm.Parameters.Add(":vienchuc", NpgsqlDbType.Integer).Value = pVienChuc;
                cm.Parameters.Add(":thanhthi", NpgsqlDbType.Integer).Value = pThanhThi;
                cm.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cm.Transaction = oTrans;
                cm.ExecuteNonQuery();

                // xoa != 1 is NULL when xoa is NULL, so dangky rows with a NULL xoa are not
                // updated.
                strUpdate = "UPDATE " + strTableDangKy + " SET "
                          + "  tuoi = :tuoi, "
                          + "  dvttuoi = :dvttuoi, "
                          + "  dienthoaiqh = :dienthoaiqh, "
                          + "  namsinhqh = :namsinhqh, "
                          + "  tuoiqh = :tuoiqh, "
                          + "  cmndqh = :cmndqh "
                          + " WHERE mabn = :mabn"
                          + "       AND makb = :makb"
                          + "       AND xoa != 1 ";

                NpgsqlCommand cmd = new NpgsqlCommand(strUpdate, bsConn, oTrans);
                cmd.Parameters.Add(":tuoi", NpgsqlDbType.Integer).Value = pTuoi;
                cmd.Parameters.Add(":dvttuoi", NpgsqlDbType.Integer).Value = pDVTTuoi;
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":dienthoaiqh", NpgsqlDbType.Varchar).Value = pDienThoaiQH;
                // namsinhqh is bound as a Date from pNgaySinhQH, while tuoiqh is a separate
                // integer.
                cmd.Parameters.Add(":namsinhqh", NpgsqlDbType.Date).Value = pNgaySinhQH;
                cmd.Parameters.Add(":tuoiqh", NpgsqlDbType.Integer).Value = pTuoiQH;
                cmd.Parameters.Add(":cmndqh", NpgsqlDbType.Varchar).Value = pCMNDQH;
                cmd.Transaction = oTrans;
                cmd.ExecuteNonQuery();

                oTrans.Commit();
            }
            catch (Exception rErr)
            {
                oTrans.Rollback();
                throw rErr;
            }
        }

        /// <summary>
        /// In one transaction, updates bnnoitru, then the ttcon rows whose mabnme and mabame equal
        /// the patient, then the psdangky cdoantd. It then calls GhiNhatKy with pNoiDung. Only the
        /// tbl_c_ tables are used, whatever CheckKetChuyen returns.
        /// </summary>
        public void CapNhatBNNoiTru(String pMaBN, String pMaBA, String pMaNoiGT, string pNoiGT, string pTinhTranhVV, string pCDTD, string pNoiDung, int pTuyen, decimal pPTThu1, decimal pPTThu2, string pModule, int pNamSinh, int pBANgay, int pTuyenXML)
        {
            NpgsqlTransaction oTrans = bsConn.BeginTransaction();
            try
            {
                String strUpdate = "UPDATE " + oTableName.tbl_c_bnnoitru + " SET "
                                 + " manoigt = :manoigt, "
                                 + " tuyen = :tuyen, "
                                 + " tuyenxml = :tuyenxml, "
                                 + " ptthu = :ptthu, "
                                 + " tinhtrangvv =:tinhtrangvv, "
                                 + " noigt = :noigt, "
                                 + " namsinh = :namsinh, "
                                 + " bangay = :bangay, "
                                 + " cdoantd = :cdoantd "
                                 + " WHERE mabn = :mabn AND maba =:maba";

                NpgsqlCommand cm = new NpgsqlCommand(strUpdate, bsConn, oTrans);
                // Parameter names are given without the colon. Npgsql matches them to the :name
                // placeholders.
                cm.Parameters.Add("manoigt", NpgsqlDbType.Varchar).Value = pMaNoiGT;
                cm.Parameters.Add("noigt", NpgsqlDbType.Varchar).Value = pNoiGT;
                cm.Parameters.Add("tuyen", NpgsqlDbType.Integer).Value = pTuyen;
                cm.Parameters.Add("tuyenxml", NpgsqlDbType.Integer).Value = pTuyenXML;
                // bnnoitru receives pPTThu1, and the ttcon rows below receive pPTThu2, so the two
                // ptthu values can differ.
                cm.Parameters.Add("ptthu", NpgsqlDbType.Numeric).Value = pPTThu1;
                cm.Parameters.Add("tinhtrangvv", NpgsqlDbType.Varchar).Value = pTinhTranhVV;
                cm.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cm.Parameters.Add("maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cm.Parameters.Add("namsinh", NpgsqlDbType.Integer).Value = pNamSinh;
                cm.Parameters.Add("bangay", NpgsqlDbType.Integer).Value = pBANgay;
                cm.Parameters.AddWithValue("cdoantd", pCDTD);
                cm.Transaction = oTrans;
                cm.ExecuteNonQuery();

                // The ttcon rows are found by mabnme and mabame, the columns that hold the
                // patient's mabn and maba.
                strUpdate = "UPDATE " + oTableName.tbl_c_ttcon + " SET " +
                                 " tuyen = :tuyen, " +
                                 " tuyenxml = :tuyenxml, " +
                                 " ptthu = :ptthu " +
                                 " WHERE mabnme = :mabn AND mabame =:maba";
                NpgsqlCommand cm1 = new NpgsqlCommand(strUpdate, bsConn, oTrans);
                cm1.Parameters.Add("tuyen", NpgsqlDbType.Integer).Value = pTuyen;
                cm1.Parameters.Add("tuyenxml", NpgsqlDbType.Integer).Value = pTuyenXML;
                cm1.Parameters.Add("ptthu", NpgsqlDbType.Numeric).Value = pPTThu2;
                cm1.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cm1.Parameters.Add("maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cm1.Transaction = oTrans;
                cm1.ExecuteNonQuery();

                strUpdate = "UPDATE " + oTableName.tbl_c_psdangky + " SET " +
                                 "  cdoantd = :cdoantd " +
                                 " WHERE mabn = :mabn" +
                                 "       AND maba = :maba" +
                                 "       AND xoa != 1 ";

                NpgsqlCommand cmd = new NpgsqlCommand(strUpdate, bsConn, oTrans);
                // A null pCDTD is stored as "" in psdangky.
                cmd.Parameters.AddWithValue("cdoantd", pCDTD ?? "");
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add("maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Transaction = oTrans;
                cmd.ExecuteNonQuery();

                ClsOtherMethods.GhiNhatKy(strTaiKhoan, strTenMay, "Chỉnh thông tin bệnh nhân", "", pModule, pNoiDung + " (" + Dns.GetHostName() + ")", oTrans);

                oTrans.Commit();
            }
            catch (NpgsqlException rErr)
            {
                oTrans.Rollback();
                throw rErr;
            }
        }

        /// <summary>
        /// Sets loaigoi on the one tbl_c_bnnoitru row matching mabn, maba and makb, then calls
        /// GhiNhatKy in the same transaction. AddWithValue infers the parameter types from the .NET
        /// values.
        /// </summary>
        public void CapNhatGoiDV(String pMaBN, String pMaBA, string pMaKB, int pLoaiGoi, string pModule, string pNoiDung)
        {
            NpgsqlTransaction oTrans = bsConn.BeginTransaction();
            try
            {
                String strUpdate = "UPDATE " + oTableName.tbl_c_bnnoitru + " SET "
                                 + " loaigoi = :loaigoi "
                                 + " WHERE mabn = :mabn AND maba =:maba AND makb =:makb";

                NpgsqlCommand cm = new NpgsqlCommand(strUpdate, bsConn, oTrans);
                cm.Parameters.AddWithValue("mabn", pMaBN);
                cm.Parameters.AddWithValue("maba", pMaBA);
                cm.Parameters.AddWithValue("makb", pMaKB);
                cm.Parameters.AddWithValue("loaigoi", pLoaiGoi);
                cm.Transaction = oTrans;
                cm.ExecuteNonQuery();

                ClsOtherMethods.GhiNhatKy(strTaiKhoan, strTenMay, "Cập nhật gói dịch vụ", "", pModule, pNoiDung + " (" + Dns.GetHostName() + ")", oTrans);

                oTrans.Commit();
            }
            catch (NpgsqlException rErr)
            {
                oTrans.Rollback();
                throw rErr;
            }
        }

        /// <summary>
        /// Sets madt and mathe on the chidinhcls, chungtu and pshdxn rows of the chosen set for
        /// this patient, dated on or after pNgayChinh. No transaction is begun here, and no
        /// GhiNhatKy call is made.
        /// </summary>
        public void UpDateThongTinBenhNhan(String pMaBN, String pMaKB, String pMaBA, string pMaDT, string pMaThe, DateTime pNgayBD, DateTime pNgayKT, String pMaBVDK, String pMaNoiCap, String pGiayKS,
           String pLoaiQH, String pHoTenQH, String pDiaChiQH, DateTime pNgayChinh)
        {
            String strTableChungTu, strTableDangKy, strTableChiDinh,
                    strTablePhanSu, strTablePhieuXN, strUpdate, strTableDMThe;
            // Ngay chinh de xac dinh thang la Ngay Chinh
            int iNgayChinh = Convert.ToInt32(pNgayChinh.Year.ToString() + pNgayChinh.Month.ToString().PadLeft(2, '0') + pNgayChinh.Day.ToString().PadLeft(2, '0'));

            if (oCheckLogIn.CheckKetChuyen(strThang) == false) // neu chua ket chuyen
            {
                strTableDangKy = oTableName.tbl_c_psdangky;
                strTableChungTu = oTableName.tbl_c_chungtu;
                strTablePhieuXN = oTableName.tbl_c_pshdxn;
                strTableChiDinh = oTableName.tbl_c_chidinhcls;
            }
            else
            {
                strTableDangKy = oTableName.tbl_s_psdangky;
                strTableChungTu = oTableName.tbl_s_chungtu;
                strTablePhieuXN = oTableName.tbl_s_pshdxn;
                strTableChiDinh = oTableName.tbl_s_chidinhcls;
            }
            strTablePhanSu = oTableName.tbl_dmbenhnhan;
            strTableDMThe = oTableName.tbl_dmthebhyt;

            // chidinhcls is filtered by maba and ngaykcb. Its ngaykcb is formatted the same way as
            // iNgayChinh, so >= keeps the day itself and later days.
            strUpdate = "UPDATE " + strTableChiDinh + " SET "
                      + " madt = :madt, "
                      + " mathe = :mathe "
                      + " WHERE mabn = :mabn "
                      + "       and maba = :maba "
                      + "       and cast(to_char(ngaykcb, 'yyyyMMdd') as numeric) >= " + iNgayChinh.ToString();
            NpgsqlCommand cm = new NpgsqlCommand(strUpdate, bsConn);
            cm.Parameters.Add(":madt", NpgsqlDbType.Varchar).Value = pMaDT;
            cm.Parameters.Add(":mathe", NpgsqlDbType.Varchar).Value = pMaThe;
            cm.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
            cm.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
            cm.ExecuteNonQuery();

            // chungtu and pshdxn store pMaBA in makh and are filtered by ngayhd instead.
            strUpdate = "UPDATE " + strTableChungTu + " SET "
                      + " madt = :madt, "
                      + " mathe = :mathe "
                      + " WHERE mabn = :mabn "
                      + "       and makh = :makh "
                      + "       and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) >= " + iNgayChinh.ToString();
            NpgsqlCommand cmd = new NpgsqlCommand(strUpdate, bsConn);
            cmd.Parameters.Add(":madt", NpgsqlDbType.Varchar).Value = pMaDT;
            cmd.Parameters.Add(":mathe", NpgsqlDbType.Varchar).Value = pMaThe;
            cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
            cmd.Parameters.Add(":makh", NpgsqlDbType.Varchar).Value = pMaBA;
            cmd.ExecuteNonQuery();

            strUpdate = "UPDATE " + strTablePhieuXN + " SET "
                      + " madt = :madt, "
                      + " mathe = :mathe "
                      + " WHERE mabn = :mabn "
                      + "       and makh = :makh "
                      + "       and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) >= " + iNgayChinh.ToString();
            NpgsqlCommand cmd2 = new NpgsqlCommand(strUpdate, bsConn);
            cmd2.Parameters.Add(":madt", NpgsqlDbType.Varchar).Value = pMaDT;
            cmd2.Parameters.Add(":mathe", NpgsqlDbType.Varchar).Value = pMaThe;
            cmd2.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
            cmd2.Parameters.Add(":makh", NpgsqlDbType.Varchar).Value = pMaBA;
            cmd2.ExecuteNonQuery();
        }

        /// <summary>
        /// Sets madt and mathe on pshdxn detail lines for one item, then on the chungtu header, for
        /// one sohd of the patient on day iNgay. Both commands run in the caller's pTrans. Headers
        /// that have a thanhtoan value are left alone unless api is 1.
        /// </summary>
        public void CNChiPhiThuoc(string pMaBN, string pMaBA, String pSoHD, String pMaHH, string pMaDT, String pMaThe, int iNgay, NpgsqlTransaction pTrans)
        {
            string strSQL = "";
            string strSQLCT = "";
            // Detail lines change only when their sohd belongs to a chungtu header with the same
            // mabn, makh and sohd, the same day, xoa 0, and an empty or NULL thanhtoan or an api
            // of 1. Days are compared as yyyyMMdd numbers, matching the iNgay that callers take
            // from ngayhd.
            strSQL = " update " + oTableName.tbl_c_pshdxn
                   + " set "
                   + "    madt        =  :madt , "
                   + "    mathe     =  :mathe "
                   + " where mahh  = :mahh "
                   + "    and sohd       =  :sohd "
                   + "    and mabn       =  :mabn "
                   + "    and makh      =  :makh "
                   + "    and sohd IN ( "
                   + "                SELECT sohd FROM " + oTableName.tbl_c_chungtu
                   + "                WHERE mabn = :mabn"
                   + "                      and makh      =  :makh "
                   + "                      and sohd      =  :sohd "
                   + "                      and (COALESCE(thanhtoan,'') = '' OR COALESCE(api,0)=1) "
                   + "                      and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) = " + iNgay.ToString()
                   + "                     and xoa   = 0"
                   + "   )"
                   + "    and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) = " + iNgay.ToString()
                   + "   and xoa   = 0 ";
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn, pTrans);
            AddVarchar(cmd, ":madt", pMaDT);
            AddVarchar(cmd, ":mathe", pMaThe);
            AddVarchar(cmd, ":mahh", pMaHH);
            AddVarchar(cmd, ":sohd", pSoHD);
            AddVarchar(cmd, ":mabn", pMaBN);
            AddVarchar(cmd, ":makh", pMaBA);
            cmd.ExecuteNonQuery();

            // The header update repeats the same conditions on chungtu itself. It changes only
            // madt and mathe, not the columns that the detail subquery tests.
            strSQLCT = " update " + oTableName.tbl_c_chungtu
                     + " set "
                     + "    madt        =  :madt , "
                     + "    mathe     =  :mathe "
                     + " where mabn       =  :mabn "
                     + "    and makh      =  :makh "
                     + "    and sohd      =  :sohd "
                     + "    and (COALESCE(thanhtoan,'') = '' OR COALESCE(api,0)=1) "
                     + "    and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) = " + iNgay.ToString()
                     + "   and xoa   = 0 ";
            NpgsqlCommand cmdCT = new NpgsqlCommand(strSQLCT, bsConn, pTrans);
            AddVarchar(cmdCT, ":madt", pMaDT);
            AddVarchar(cmdCT, ":mathe", pMaThe);
            AddVarchar(cmdCT, ":mabn", pMaBN);
            AddVarchar(cmdCT, ":makh", pMaBA);
            AddVarchar(cmdCT, ":sohd", pSoHD);
            cmdCT.ExecuteNonQuery();
        }

        /// <summary>
        /// Moves lines of one sohd that are tied to pMaCon back to the main record. It clears
        /// macon, sets toacon to 0 and applies madt and mathe, first on pshdxn and then on chungtu.
        /// Unlike CNChiPhiThuoc, a header must have an empty thanhtoan; api is not tested.
        /// </summary>
        public void CNChiPhiThuocBH2_BH1(string pMaBN, string pMaCon, String pSoHD, String pMaHH, string pMaDT, String pMaThe, int iNgay, NpgsqlTransaction pTrans)
        {
            string strSQL = "";
            string strSQLCT = "";
            // There is no mahh condition, so every detail line of the sohd that matches macon and
            // the day changes together.
            strSQL = " update " + oTableName.tbl_c_pshdxn
                     + " set "
                     + "    madt        =  :madt , "
                     + "    macon        =  '' , "
                     + "    toacon        =  0 , "
                     + "    mathe     =  :mathe "
                     + " where sohd       =  :sohd "
                     + "    and mabn       =  :mabn "
                     + "    and macon      =  :macon "
                     + "    and sohd IN ( "
                     + "                SELECT sohd FROM " + oTableName.tbl_c_chungtu
                     + "                WHERE mabn = :mabn"
                     + "                      and macon      =  :macon "
                     + "                      and sohd      =  :sohd "
                     + "                      and COALESCE(thanhtoan,'') = '' "
                     + "                      and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) = " + iNgay.ToString()
                     + "                     and xoa   = 0"
                     + "   )"
                     + "    and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) = " + iNgay.ToString()
                     + "   and xoa   = 0 ";
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn, pTrans);
            AddVarchar(cmd, ":madt", pMaDT);
            AddVarchar(cmd, ":mathe", pMaThe);
            AddVarchar(cmd, ":sohd", pSoHD);
            AddVarchar(cmd, ":mabn", pMaBN);
            AddVarchar(cmd, ":macon", pMaCon);
            cmd.ExecuteNonQuery();

            // The header is found by macon rather than makh, and gets the same cleared macon and
            // zero toacon.
            strSQLCT = " update " + oTableName.tbl_c_chungtu
                     + " set "
                     + "    madt        =  :madt , "
                     + "    macon        =  '' , "
                     + "    toacon        =  0 , "
                     + "    mathe     =  :mathe "
                     + " where mabn       =  :mabn "
                     + "    and macon      =  :macon "
                     + "    and sohd      =  :sohd "
                     + "    and COALESCE(thanhtoan,'') = '' "
                     + "    and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) = " + iNgay.ToString()
                     + "   and xoa   = 0 ";
            NpgsqlCommand cmdCT = new NpgsqlCommand(strSQLCT, bsConn, pTrans);
            AddVarchar(cmdCT, ":madt", pMaDT);
            AddVarchar(cmdCT, ":mathe", pMaThe);
            AddVarchar(cmdCT, ":mabn", pMaBN);
            AddVarchar(cmdCT, ":macon", pMaCon);
            AddVarchar(cmdCT, ":sohd", pSoHD);
            cmdCT.ExecuteNonQuery();
        }

        /// <summary>
        /// Ties lines of one sohd under makh pMaBA to pMaBA2. It sets macon to pMaBA2, toacon to 2,
        /// madt and mathe to pMaThe2, on pshdxn and then on chungtu. This is the opposite of
        /// CNChiPhiThuocBH2_BH1.
        /// </summary>
        public void CNChiPhiThuocBH1_BH2(string pMaBN, string pMaBA, string pMaBA2, String pSoHD, String pMaHH, string pMaDT, String pMaThe2, int iNgay, NpgsqlTransaction pTrans)
        {
            string strSQL = "";
            string strSQLCT = "";
            // As in the BH2_BH1 variant, mahh is not tested, so all detail lines of the sohd on
            // that day are re-tagged.
            strSQL = " update " + oTableName.tbl_c_pshdxn
                     + " set "
                     + "    madt        =  :madt , "
                     + "    macon        =  :macon , "
                     + "    toacon        =  2 , "
                     + "    mathe     =  :mathe "
                     + " where sohd       =  :sohd "
                     + "    and mabn       =  :mabn "
                     + "    and makh      =  :makh "
                     + "    and sohd IN ( "
                     + "                SELECT sohd FROM " + oTableName.tbl_c_chungtu
                     + "                WHERE mabn = :mabn"
                     + "                      and makh      =  :makh "
                     + "                      and sohd      =  :sohd "
                     + "                      and COALESCE(thanhtoan,'') = '' "
                     + "                      and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) = " + iNgay.ToString()
                     + "                     and xoa   = 0"
                     + "   )"
                     + "    and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) = " + iNgay.ToString()
                     + "   and xoa   = 0 ";
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn, pTrans);
            AddVarchar(cmd, ":madt", pMaDT);
            AddVarchar(cmd, ":macon", pMaBA2);
            AddVarchar(cmd, ":mathe", pMaThe2);
            AddVarchar(cmd, ":sohd", pSoHD);
            AddVarchar(cmd, ":mabn", pMaBN);
            AddVarchar(cmd, ":makh", pMaBA);
            cmd.ExecuteNonQuery();

            // Header update with the same macon, toacon and thanhtoan rules.
            strSQLCT = " update " + oTableName.tbl_c_chungtu
                     + " set "
                     + "    madt        =  :madt , "
                     + "    macon        =  :macon , "
                     + "    toacon        =  2 , "
                     + "    mathe     =  :mathe "
                     + " where mabn       =  :mabn "
                     + "    and makh      =  :makh "
                     + "    and sohd      =  :sohd "
                     + "    and COALESCE(thanhtoan,'') = '' "
                     + "    and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) = " + iNgay.ToString()
                     + "   and xoa   = 0 ";
            NpgsqlCommand cmdCT = new NpgsqlCommand(strSQLCT, bsConn, pTrans);
            AddVarchar(cmdCT, ":madt", pMaDT);
            AddVarchar(cmdCT, ":macon", pMaBA2);
            AddVarchar(cmdCT, ":mathe", pMaThe2);
            AddVarchar(cmdCT, ":mabn", pMaBN);
            AddVarchar(cmdCT, ":makh", pMaBA);
            AddVarchar(cmdCT, ":sohd", pSoHD);
            cmdCT.ExecuteNonQuery();
        }

        /// <summary>
        /// Sets madt and mathe on chidinhcls rows for one macls of the patient with xoa 0, at the
        /// exact second pNgay, inside pTrans.
        /// </summary>
        public void CNChiPhiCLS(string pMaBN, string pMaBA, String pMaCLS, string pMaDT, String pMaThe, DateTime pNgay, NpgsqlTransaction pTrans)
        {
            string strSQL = "";

            // ngaykcb is matched field by field down to the second. PostgreSQL's
            // date_part('second') includes fractional seconds, so a stored value with microseconds
            // never equals the whole-second number taken from pNgay.
            strSQL = " update " + oTableName.tbl_c_chidinhcls
                   + " set "
                   + "    madt      =  :madt , "
                   + "    mathe     =  :mathe "
                   + " where macls  = :macls "
                   + "   and mabn  =  :mabn "
                   + "    and maba  =  :maba "
                   + "    and date_part('day', ngaykcb) = " + pNgay.Day.ToString()
                   + "   and date_part('month', ngaykcb) = " + pNgay.Month.ToString()
                   + "   and date_part('year', ngaykcb) = " + pNgay.Year.ToString()
                   + "   and date_part('hour', ngaykcb) = " + pNgay.Hour.ToString()
                   + "   and date_part('minute', ngaykcb) = " + pNgay.Minute.ToString()
                   + "   and date_part('second', ngaykcb) = " + pNgay.Second.ToString()
                   + "   and xoa   = 0 ";
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn, pTrans);
            AddVarchar(cmd, ":madt", pMaDT);
            AddVarchar(cmd, ":mathe", pMaThe);
            AddVarchar(cmd, ":macls", pMaCLS);
            AddVarchar(cmd, ":mabn", pMaBN);
            AddVarchar(cmd, ":maba", pMaBA);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// CLS counterpart of CNChiPhiThuocBH2_BH1. Rows are found by macon instead of maba, and
        /// macon is cleared and toacon set to 0 along with the new madt and mathe.
        /// </summary>
        public void CNChiPhiCLSBH2_BH1(string pMaBN, string pMaCon, String pMaCLS, string pMaDT, String pMaThe, DateTime pNgay, NpgsqlTransaction pTrans)
        {
            string strSQL = "";

            strSQL = " update " + oTableName.tbl_c_chidinhcls
                   + " set "
                   + "    madt      =  :madt , "
                   + "    macon      =  '' , "
                   + "    toacon        =  0 , "
                   + "    mathe     =  :mathe "
                   + " where macls  = :macls "
                   + "   and mabn  =  :mabn "
                   + "    and macon  =  :macon "
                   + "    and date_part('day', ngaykcb) = " + pNgay.Day.ToString()
                   + "   and date_part('month', ngaykcb) = " + pNgay.Month.ToString()
                   + "   and date_part('year', ngaykcb) = " + pNgay.Year.ToString()
                   + "   and date_part('hour', ngaykcb) = " + pNgay.Hour.ToString()
                   + "   and date_part('minute', ngaykcb) = " + pNgay.Minute.ToString()
                   + "   and date_part('second', ngaykcb) = " + pNgay.Second.ToString()
                   + "   and xoa   = 0 ";
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn, pTrans);
            AddVarchar(cmd, ":madt", pMaDT);
            AddVarchar(cmd, ":mathe", pMaThe);
            AddVarchar(cmd, ":macls", pMaCLS);
            AddVarchar(cmd, ":mabn", pMaBN);
            AddVarchar(cmd, ":macon", pMaCon);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// CLS counterpart of CNChiPhiThuocBH1_BH2. Rows under maba pMaBA get macon pMaBA2, toacon
        /// 2 and the new madt and mathe.
        /// </summary>
        public void CNChiPhiCLSBH1_BH2(string pMaBN, string pMaBA, string pMaBA2, String pMaCLS, string pMaDT, String pMaThe2, DateTime pNgay, NpgsqlTransaction pTrans)
        {
            string strSQL = "";

            strSQL = " update " + oTableName.tbl_c_chidinhcls
                   + " set "
                   + "    madt      =  :madt , "
                   + "    macon      =  :macon , "
                   + "    toacon        =  2 , "
                   + "    mathe     =  :mathe "
                   + " where macls  = :macls "
                   + "   and mabn  =  :mabn "
                   + "    and maba  =  :maba "
                   + "    and date_part('day', ngaykcb) = " + pNgay.Day.ToString()
                   + "   and date_part('month', ngaykcb) = " + pNgay.Month.ToString()
                   + "   and date_part('year', ngaykcb) = " + pNgay.Year.ToString()
                   + "   and date_part('hour', ngaykcb) = " + pNgay.Hour.ToString()
                   + "   and date_part('minute', ngaykcb) = " + pNgay.Minute.ToString()
                   + "   and date_part('second', ngaykcb) = " + pNgay.Second.ToString()
                   + "   and xoa   = 0 ";
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn, pTrans);
            AddVarchar(cmd, ":madt", pMaDT);
            AddVarchar(cmd, ":macon", pMaBA2);
            AddVarchar(cmd, ":mathe", pMaThe2);
            AddVarchar(cmd, ":macls", pMaCLS);
            AddVarchar(cmd, ":mabn", pMaBN);
            AddVarchar(cmd, ":maba", pMaBA);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// True when tbl_dmcls has a row for pMaCLS with laybo 1. GetOneRowCmd never returns null,
        /// so the Count test does the deciding.
        /// </summary>
        public Boolean KiemTraLayGiaBo(String pMaCLS)
        {
            Boolean bResult = false;
            string strSQL = "select * from " + oTableName.tbl_dmcls + " where  macls = :macls and laybo = 1 ";
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
            AddVarchar(cmd, ":macls", pMaCLS);
            Hashtable oRes = GetOneRowCmd(cmd);
            if (oRes != null && oRes.Count > 0)
                bResult = true;
            else
                bResult = false;
            return bResult;
        }

        /// <summary>
        /// Returns the tbl_dmcls rows with laybo 1 whose macha is pMaCLS. macls is renamed mahh so
        /// each child row can be read like a detail row of the caller's table.
        /// </summary>
        public DataTable GetCLSCon(String pMaCLS)
        {
            string strSQL = "select macls as mahh, tencls, macha from " + oTableName.tbl_dmcls + " where  macha = :macha and laybo = 1 ";
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
            AddVarchar(cmd, ":macha", pMaCLS);
            DataTable oRes = GetTableCmd(cmd);
            return oRes;
        }

        /// <summary>
        /// Calls CNChiPhiThuoc, inside pTrans, for each row whose chon is 1. Each row must carry
        /// sohd, mahh and a ngayhd that converts to a yyyyMMdd integer.
        /// </summary>
        public void UpDateChiPhiThuoc(String pMaBN, String pMaKB, String pMaBA, string pMaDT, string pMaThe, DataTable pDtChiTiet, NpgsqlTransaction pTrans)
        {
            try
            {
                foreach (DataRow r in pDtChiTiet.Rows)
                {
                    // Convert.ToInt16 throws on a DBNull chon. The rethrow below lets UpDateChiPhi
                    // roll back every row already changed.
                    if (Convert.ToInt16(r["chon"]) == 1)
                    {
                        //Cập nhật đối tượng
                        CNChiPhiThuoc(pMaBN, pMaBA, r["sohd"].ToString(), r["mahh"].ToString(), pMaDT, pMaThe, Convert.ToInt32((r["ngayhd"])), pTrans);
                    }
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// For each chosen row, re-tags that CLS line. If the code has laybo set in tbl_dmcls, it
        /// also re-tags each child from GetCLSCon at the same timestamp. ngayhd here must convert
        /// to a full DateTime, not a yyyyMMdd number.
        /// </summary>
        public void UpDateChiPhiCLS(String pMaBN, String pMaKB, String pMaBA, string pMaDT, string pMaThe, DataTable pDtChiTiet, NpgsqlTransaction pTrans)
        {
            try
            {
                DataTable dtCon;
                foreach (DataRow r in pDtChiTiet.Rows)
                {
                    if (Convert.ToInt16(r["chon"]) == 1)
                    {
                        CNChiPhiCLS(pMaBN, pMaBA, r["mahh"].ToString(), pMaDT, pMaThe, Convert.ToDateTime(r["ngayhd"]), pTrans);
                        // KiemTraLayGiaBo and GetCLSCon read tbl_dmcls through bsConn without
                        // being given pTrans.
                        if (KiemTraLayGiaBo(r["mahh"].ToString()))
                        {
                            dtCon = GetCLSCon(r["mahh"].ToString());
                            if (dtCon.Rows.Count > 0)
                            {
                                foreach (DataRow rr in dtCon.Rows)
                                {
                                    // Children use the parent row's ngayhd, so their chidinhcls
                                    // entries must share the parent's exact second.
                                    CNChiPhiCLS(pMaBN, pMaBA, rr["mahh"].ToString(), pMaDT, pMaThe, Convert.ToDateTime(r["ngayhd"]), pTrans);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Runs the drug and CLS re-tagging and then GhiNhatKy in one transaction. A failure at any
        /// row rolls back everything done for both tables.
        /// </summary>
        public void UpDateChiPhi(string pMaBN, string pMaKB, string pMaBA, string pHoTen, string pMaDT, string pMaThe, DataTable pDtThuoc, DataTable pDtCLS, string pModule)
        {
            NpgsqlTransaction oTran = bsConn.BeginTransaction();
            try
            {
                UpDateChiPhiThuoc(pMaBN, pMaKB, pMaBA, pMaDT, pMaThe, pDtThuoc, oTran);
                UpDateChiPhiCLS(pMaBN, pMaKB, pMaBA, pMaDT, pMaThe, pDtCLS, oTran);
                ClsOtherMethods.GhiNhatKy(strTaiKhoan, strTenMay, "Chỉnh lùi chi phí", "", pModule, pMaBA + "." + pHoTen + " (" + Dns.GetHostName() + ")", oTran);
                oTran.Commit();
            }
            catch (Exception oErr)
            {
                oTran.Rollback();
                throw oErr;
            }
        }

        /// <summary>
        /// Same shape as UpDateChiPhi but uses the BH2_BH1 helpers, which locate lines by pMaCon
        /// and clear their macon and toacon.
        /// </summary>
        public void UpDateChiPhiBH2_BH1(string pMaBN, string pMaKB, string pMaCon, string pHoTen, string pMaDT, string pMaThe, DataTable pDtThuoc, DataTable pDtCLS, string pModule)
        {
            NpgsqlTransaction oTran = bsConn.BeginTransaction();
            try
            {
                UpDateChiPhiThuocBH2_BH1(pMaBN, pMaKB, pMaCon, pMaDT, pMaThe, pDtThuoc, oTran);
                UpDateChiPhiCLSBH2_BH1(pMaBN, pMaKB, pMaCon, pMaDT, pMaThe, pDtCLS, oTran);
                ClsOtherMethods.GhiNhatKy(strTaiKhoan, strTenMay, "Chỉnh lùi chi phí BH2 --> BH1", "", pModule, pMaCon + "." + pHoTen + " (" + Dns.GetHostName() + ")", oTran);
                oTran.Commit();
            }
            catch (Exception oErr)
            {
                oTran.Rollback();
                throw oErr;
            }
        }

        /// <summary>
        /// Tags drug and CLS lines with pMaBA2 and then runs UpDate_ToaTra_BH1_BH2 to align the
        /// linked lines, all before GhiNhatKy and one Commit. That last step relies on the macon
        /// values the two earlier calls have just written.
        /// </summary>
        public void UpDateChiPhiBH1_BH2(string pMaBN, string pMaKB, string pMaBA, string pMaBA2, string pHoTen, string pMaDT, string pMaThe2, DataTable pDtThuoc, DataTable pDtCLS, string pModule)
        {
            NpgsqlTransaction oTran = bsConn.BeginTransaction();
            try
            {
                UpDateChiPhiThuocBH1_BH2(pMaBN, pMaKB, pMaBA, pMaBA2, pMaDT, pMaThe2, pDtThuoc, oTran);
                UpDateChiPhiCLSBH1_BH2(pMaBN, pMaKB, pMaBA, pMaBA2, pMaDT, pMaThe2, pDtCLS, oTran);
                UpDate_ToaTra_BH1_BH2(pMaBN, pMaKB, pMaBA, pMaBA2, oTran);
                ClsOtherMethods.GhiNhatKy(strTaiKhoan, strTenMay, "Chỉnh lùi chi phí BH1 --> BH2", "", pModule, pMaBA + "." + pHoTen, oTran);
                oTran.Commit();
            }
            catch (Exception oErr)
            {
                oTran.Rollback();
                throw oErr;
            }
        }

        // Chinh Chi Phi BH2_BH1
        public void UpDateChiPhiThuocBH2_BH1(String pMaBN, String pMaKB, String pMaCon, string pMaDT, string pMaThe, DataTable pDtChiTiet, NpgsqlTransaction pTrans)
        {
            try
            {
                foreach (DataRow r in pDtChiTiet.Rows)
                {
                    // mahh is passed as "", which the BH2_BH1 helper does not test. Rows are
                    // located by sohd, macon and the yyyyMMdd day.
                    if (Convert.ToInt16(r["chon"]) == 1)
                    {
                        //Cập nhật đối tượng
                        CNChiPhiThuocBH2_BH1(pMaBN, pMaCon, r["sohd"].ToString(), "", pMaDT, pMaThe, Convert.ToInt32((r["ngayhd"])), pTrans);
                    }
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Returns false when, across the chosen sohd values, any mahh in current.pshdxn has more
        /// quantity on 'nkt', 'ttt' or 'tto' lines than on 'xbb' lines. Otherwise it returns true.
        /// Nothing is written.
        /// </summary>
        public bool CheckChuyenChiPhi(DataTable dtThuoc)
        {
            Boolean bResult = true;
            string sListHoaDon = "";
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand();
                cmd.Connection = bsConn;
                int iSoHD = 0;
                foreach (DataRow r in dtThuoc.Rows)
                {
                    if (Convert.ToInt16(r["chon"]) == 1)
                    {
                        // Each chosen row gets its own placeholder, :sohd0, :sohd1 and so on, and
                        // the names are joined into the IN list. Two chosen rows give "IN
                        // (:sohd0,:sohd1)".
                        String strTenThamSo = ":sohd" + iSoHD.ToString();
                        AddVarchar(cmd, strTenThamSo, r["sohd"]);
                        iSoHD++;
                        if (sListHoaDon == "") sListHoaDon = strTenThamSo;
                        else sListHoaDon = sListHoaDon + "," + strTenThamSo;
                    }
                }
                // With no chosen rows the list becomes '' and the query matches nothing, so the
                // result is true.
                if (sListHoaDon == "") sListHoaDon = "''";
                //Check ton (so luong  + tra)
                string strSQL = "";
                // Example: mahh A has 'xbb' lines totalling 10 and 'ttt' lines totalling 12. The
                // inner query gives (A, 10, 0) and (A, 0, 12), the outer sum is −2, HAVING keeps
                // A, and the method returns false.
                strSQL += " SELECT mahh, sum(soluong - sltra) as soluong ";
                strSQL += " FROM ( ";
                strSQL += "         SELECT mahh, ";
                strSQL += "             case when coalesce(ct.loaixn, '') IN('xbb') then sum(ct.soluong) else 0.0 end as soluong, ";
                strSQL += "             case when coalesce(ct.loaixn, '') IN('nkt', 'ttt', 'tto') then sum(ct.soluong) else 0.0 end as sltra ";
                strSQL += "         FROM current.pshdxn ct ";
                strSQL += "         WHERE COALESCE(xoa, 0) = 0 ";
                strSQL += "             AND ct.sohd IN (" + sListHoaDon + ") ";
                strSQL += "         GROUP BY mahh, loaixn ";
                strSQL += "       ) as tam ";
                strSQL += " GROUP BY mahh ";
                strSQL += " HAVING sum(soluong - sltra) < 0 ";

                cmd.CommandText = strSQL;
                DataTable dt = GetTableCmd(cmd);
                if (dt.Rows.Count > 0) bResult = false;
                else bResult = true;
            }
            catch (Exception exp)
            {
                throw exp;
            }
            return bResult;
        }

        // Chinh Chi Phi BH1_BH2
        public void UpDateChiPhiThuocBH1_BH2(String pMaBN, String pMaKB, String pMaBA, String pMaBA2, string pMaDT, string pMaThe2, DataTable pDtChiTiet, NpgsqlTransaction pTrans)
        {
            try
            {
                foreach (DataRow r in pDtChiTiet.Rows)
                {
                    // Passes "" as mahh and pMaThe2 as mathe. The helper ties the whole sohd on
                    // that day to pMaBA2.
                    if (Convert.ToInt16(r["chon"]) == 1)
                    {
                        //Cập nhật đối tượng
                        CNChiPhiThuocBH1_BH2(pMaBN, pMaBA, pMaBA2, r["sohd"].ToString(), "", pMaDT, pMaThe2, Convert.ToInt32((r["ngayhd"])), pTrans);
                    }
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// CLS counterpart for moving back to the main record. Each chosen line, and its dmcls
        /// children when laybo is set, is found by pMaCon and timestamp, then has macon cleared.
        /// </summary>
        public void UpDateChiPhiCLSBH2_BH1(String pMaBN, String pMaKB, String pMaCon, string pMaDT, string pMaThe, DataTable pDtChiTiet, NpgsqlTransaction pTrans)
        {
            try
            {
                DataTable dtCon;
                foreach (DataRow r in pDtChiTiet.Rows)
                {
                    if (Convert.ToInt16(r["chon"]) == 1)
                    {
                        CNChiPhiCLSBH2_BH1(pMaBN, pMaCon, r["mahh"].ToString(), pMaDT, pMaThe, Convert.ToDateTime(r["ngayhd"]), pTrans);
                        if (KiemTraLayGiaBo(r["mahh"].ToString()))
                        {
                            dtCon = GetCLSCon(r["mahh"].ToString());
                            if (dtCon.Rows.Count > 0)
                            {
                                foreach (DataRow rr in dtCon.Rows)
                                {
                                    // Children are located with the parent's ngayhd and the same
                                    // pMaCon.
                                    CNChiPhiCLSBH2_BH1(pMaBN, pMaCon, rr["mahh"].ToString(), pMaDT, pMaThe, Convert.ToDateTime(r["ngayhd"]), pTrans);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Tags each chosen CLS line, and its laybo children, with pMaBA2 and toacon 2, using
        /// pMaThe2 as mathe.
        /// </summary>
        public void UpDateChiPhiCLSBH1_BH2(String pMaBN, String pMaKB, String pMaBA, string pMaBA2, string pMaDT, string pMaThe2, DataTable pDtChiTiet, NpgsqlTransaction pTrans)
        {
            try
            {
                DataTable dtCon;
                foreach (DataRow r in pDtChiTiet.Rows)
                {
                    if (Convert.ToInt16(r["chon"]) == 1)
                    {
                        CNChiPhiCLSBH1_BH2(pMaBN, pMaBA, pMaBA2, r["mahh"].ToString(), pMaDT, pMaThe2, Convert.ToDateTime(r["ngayhd"]), pTrans);
                        if (KiemTraLayGiaBo(r["mahh"].ToString()))
                        {
                            dtCon = GetCLSCon(r["mahh"].ToString());
                            if (dtCon.Rows.Count > 0)
                            {
                                foreach (DataRow rr in dtCon.Rows)
                                {
                                    CNChiPhiCLSBH1_BH2(pMaBN, pMaBA, pMaBA2, rr["mahh"].ToString(), pMaDT, pMaThe2, Convert.ToDateTime(r["ngayhd"]), pTrans);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        // Cập nhật trả sai thẻ BH1 --> BH2
        public void capnhat_TraSaiThe(String pMaBN, String pMaKB, String pMaBA, String pMaBA2)
        {
            // Runs only UpDate_ToaTra_BH1_BH2 plus GhiNhatKy in their own transaction. The module
            // text is fixed to "Treatment" and the detail text is mabn, maba and pMaBA2 joined by
            // dots.
            NpgsqlTransaction oTran = bsConn.BeginTransaction();
            try
            {
                UpDate_ToaTra_BH1_BH2(pMaBN, pMaKB, pMaBA, pMaBA2, oTran);
                ClsOtherMethods.GhiNhatKy(strTaiKhoan, strTenMay, "Cập nhật trả sai thẻ", "", "Treatment", pMaBN + "." + pMaBA + "." + pMaBA2, oTran);
                oTran.Commit();
            }
            catch (Exception oErr)
            {
                oTran.Rollback();
                throw oErr;
            }
        }

        // Cập nhật trả sai thẻ
        public void UpDate_ToaTra_BH1_BH2(String pMaBN, String pMaKB, String pMaBA, string pMaBA2, NpgsqlTransaction pTrans)
        {
            // Sends four UPDATE statements in one command, so they share pTrans and run in order.
            // Each later statement sees the changes of the earlier ones. The first pair gives
            // macon pMaBA2 to chungtu and pshdxn rows whose sohdx points at a pshdxn sohd already
            // tagged pMaBA2. The second pair clears macon on rows tagged pMaBA2 whose sohdx points
            // at an untagged sohd.
            string strSQL = "";
            try
            {
                strSQL = "";
                // The subquery picks untagged chungtu rows of mabn and makh whose sohdx is a sohd
                // of pshdxn lines carrying macon pMaBA2.
                strSQL = strSQL + " UPDATE current.chungtu SET macon = :macon ";
                strSQL += " FROM ( ";
                strSQL += "           SELECT mabn, makh, macon, sohd, ngayhd, loaixn ";
                strSQL += "           FROM current.chungtu ";
                strSQL += "           WHERE xoa = 0 ";
                strSQL = strSQL + "               AND mabn = :mabn ";
                strSQL = strSQL + "               AND makh = :makh ";
                strSQL += "               AND COALESCE(macon, '') = '' ";
                // COALESCE with one argument returns sohdx unchanged, so a NULL sohdx never
                // matches the IN list.
                strSQL += "               AND COALESCE(sohdx) IN(SELECT COALESCE(sohd, '') as sohd ";
                strSQL += "                                         FROM current.pshdxn ";
                strSQL += "                                         WHERE xoa = 0 ";
                strSQL = strSQL + "                                             AND mabn = :mabn ";
                strSQL = strSQL + "                                             AND makh = :makh ";
                strSQL = strSQL + "                                             AND COALESCE(macon, '') = :macon ";
                strSQL += "                                      ) ";
                strSQL += "           ORDER BY sohd ";
                strSQL += "       ) as tam ";
                // The join back uses mabn, makh, ngayhd and loaixn but not sohd, so every chungtu
                // row sharing those four values with a picked row is tagged.
                strSQL += " WHERE current.chungtu.mabn = tam.mabn ";
                strSQL += "       AND current.chungtu.makh = tam.makh ";
                strSQL += "       AND current.chungtu.ngayhd = tam.ngayhd ";
                strSQL += "       AND current.chungtu.loaixn = tam.loaixn; ";
                strSQL += " ";
                // Same selection applied to pshdxn lines, also joined on mahh, so matching item
                // lines of the same day and loaixn are tagged.
                strSQL = strSQL + " UPDATE current.pshdxn SET macon = :macon ";
                strSQL += " FROM ( ";
                strSQL += "           SELECT mabn, makh, macon, sohd, mahh, soluong, ngayhd, loaixn ";
                strSQL += "           FROM current.pshdxn ";
                strSQL += "           WHERE xoa = 0 ";
                strSQL = strSQL + "               AND mabn = :mabn ";
                strSQL = strSQL + "               AND makh = :makh ";
                strSQL += "               AND COALESCE(macon, '') = '' ";
                strSQL += "               AND COALESCE(sohdx) IN(SELECT COALESCE(sohd, '') as sohd ";
                strSQL += "                                         FROM current.pshdxn ";
                strSQL += "                                         WHERE xoa = 0 ";
                strSQL = strSQL + "                                             AND mabn = :mabn ";
                strSQL = strSQL + "                                             AND makh = :makh ";
                strSQL = strSQL + "                                             AND COALESCE(macon, '') = :macon ";
                strSQL += "                                      ) ";
                strSQL += "           ORDER BY sohd ";
                strSQL += "       ) as tam ";
                strSQL += " WHERE current.pshdxn.mabn = tam.mabn ";
                strSQL += "       AND current.pshdxn.makh = tam.makh ";
                strSQL += "       AND current.pshdxn.mahh = tam.mahh ";
                strSQL += "       AND current.pshdxn.ngayhd = tam.ngayhd ";
                strSQL += "       AND current.pshdxn.loaixn = tam.loaixn;";
                // The reverse pass: chungtu rows already carrying pMaBA2 whose sohdx points at
                // pshdxn lines with an empty macon get macon cleared.
                strSQL += " UPDATE current.chungtu SET macon = '' ";
                strSQL += " FROM ( ";
                strSQL += "           SELECT mabn, makh, macon, sohd, ngayhd, loaixn ";
                strSQL += "           FROM current.chungtu ";
                strSQL += "           WHERE xoa = 0 ";
                strSQL = strSQL + "               AND mabn = :mabn ";
                strSQL = strSQL + "               AND makh = :makh ";
                strSQL = strSQL + "               AND COALESCE(macon, '') = :macon ";
                strSQL += "               AND COALESCE(sohdx) IN(SELECT COALESCE(sohd, '') as sohd ";
                strSQL += "                                         FROM current.pshdxn ";
                strSQL += "                                         WHERE xoa = 0 ";
                strSQL = strSQL + "                                             AND mabn = :mabn ";
                strSQL = strSQL + "                                             AND makh = :makh ";
                strSQL += "                                             AND COALESCE(macon, '') = '' ";
                strSQL += "                                      ) ";
                strSQL += "           ORDER BY sohd ";
                strSQL += "       ) as tam ";
                strSQL += " WHERE current.chungtu.mabn = tam.mabn ";
                strSQL += "       AND current.chungtu.makh = tam.makh ";
                strSQL += "       AND current.chungtu.ngayhd = tam.ngayhd ";
                strSQL += "       AND current.chungtu.loaixn = tam.loaixn; ";
                strSQL += " ";
                // Same clearing for pshdxn lines, joined on mabn, makh, mahh, ngayhd and loaixn.
                strSQL += " UPDATE current.pshdxn SET macon = '' ";
                strSQL += " FROM ( ";
                strSQL += "           SELECT mabn, makh, macon, sohd, mahh, soluong, ngayhd, loaixn ";
                strSQL += "           FROM current.pshdxn ";
                strSQL += "           WHERE xoa = 0 ";
                strSQL = strSQL + "               AND mabn = :mabn ";
                strSQL = strSQL + "               AND makh = :makh ";
                strSQL = strSQL + "               AND COALESCE(macon, '') = :macon ";
                strSQL += "               AND COALESCE(sohdx) IN(SELECT COALESCE(sohd, '') as sohd ";
                strSQL += "                                         FROM current.pshdxn ";
                strSQL += "                                         WHERE xoa = 0 ";
                strSQL = strSQL + "                                             AND mabn = :mabn ";
                strSQL = strSQL + "                                             AND makh = :makh ";
                strSQL += "                                             AND COALESCE(macon, '') = '' ";
                strSQL += "                                      ) ";
                strSQL += "           ORDER BY sohd ";
                strSQL += "       ) as tam ";
                strSQL += " WHERE current.pshdxn.mabn = tam.mabn ";
                strSQL += "       AND current.pshdxn.makh = tam.makh ";
                strSQL += "       AND current.pshdxn.mahh = tam.mahh ";
                strSQL += "       AND current.pshdxn.ngayhd = tam.ngayhd ";
                strSQL += "       AND current.pshdxn.loaixn = tam.loaixn;";
                strSQL = strSQL ?? "";
                // One parameter set serves all four statements. :makh is bound to pMaBA and :macon
                // to pMaBA2.
                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn, pTrans);
                AddVarchar(cmd, ":mabn", pMaBN);
                AddVarchar(cmd, ":makh", pMaBA);
                AddVarchar(cmd, ":macon", pMaBA2);
                cmd.ExecuteNonQuery();
            }
            catch (Exception rExp)
            {
                throw rExp;
            }
        }

        /// <summary>
        /// Rewrites the prices of one chidinhcls line, found by exact second as in CNChiPhiCLS,
        /// inside pTrans. The numbers are written into the SQL text, and only the keys are
        /// parameters.
        /// </summary>
        public void CNGiaCLS(string pMaBN, string pMaBA, String pMaCLS, Double pSoLuong, Double pDonGiaBH, Double pDonGia, Double pTile, DateTime pNgay, NpgsqlTransaction pTrans)
        {
            string strSQL = "";
            Double pChenhLech = 0;
            Double pThanhTien = 0;
            Double pTyLe = 0;
            // pTile is a percentage. Convert.ToInt16 rounds to nearest even, so values up to 0.5
            // count as 0 and give a factor of 1. A pTile of 50 gives 0.5.
            if (Convert.ToInt16(pTile) == 0) pTyLe = 1;
            else pTyLe = pTile / 100;
            // Example: pDonGiaBH 100, pDonGia 150, pTile 50 and pSoLuong 2. giabh becomes 50,
            // giabhdm 100, dongia 75, chenhlech 50 (difference of the unscaled prices) and
            // thanhtien 150 × 0.5 × 2 = 150.
            pChenhLech = pDonGia - pDonGiaBH;
            pThanhTien = pDonGia * pTyLe * pSoLuong;
            // InvariantCulture keeps a dot as the decimal separator, so the literals parse in
            // PostgreSQL whatever the client culture.
            strSQL = " update " + oTableName.tbl_c_chidinhcls
                   + " set "
                   + "    giabh      =  " + (pDonGiaBH * pTyLe).ToString(System.Globalization.CultureInfo.InvariantCulture) + " , "
                   + "    giabhdm      =  " + (pDonGiaBH).ToString(System.Globalization.CultureInfo.InvariantCulture) + " , "
                   + "    dongia     =  " + (pDonGia * pTyLe).ToString(System.Globalization.CultureInfo.InvariantCulture) + ","
                   + "    chenhlech  =  " + pChenhLech.ToString(System.Globalization.CultureInfo.InvariantCulture) + ","
                   + "    thanhtien  =  " + pThanhTien.ToString(System.Globalization.CultureInfo.InvariantCulture)
                   + "  where macls  = :macls "
                   + "   and mabn  =  :mabn "
                   + "    and maba  =  :maba "
                   + "    and date_part('day', ngaykcb) = " + pNgay.Day.ToString()
                   + "   and date_part('month', ngaykcb) = " + pNgay.Month.ToString()
                   + "   and date_part('year', ngaykcb) = " + pNgay.Year.ToString()
                   + "   and date_part('hour', ngaykcb) = " + pNgay.Hour.ToString()
                   + "   and date_part('minute', ngaykcb) = " + pNgay.Minute.ToString()
                   + "   and date_part('second', ngaykcb) = " + pNgay.Second.ToString()
                   + "   and xoa   = 0 ";
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn, pTrans);
            AddVarchar(cmd, ":macls", pMaCLS);
            AddVarchar(cmd, ":mabn", pMaBN);
            AddVarchar(cmd, ":maba", pMaBA);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Chooses the pDonGia given to CNGiaCLS for each row with chon 1. pDonGiaBH is always
        /// giabh_goc. With pBHYT 0, pLayGiaDV 1 takes giadv_goc for all rows; otherwise rows with
        /// dichvu 1 take giadv_goc and the rest take giadan_goc. Any non-zero pBHYT goes to the
        /// other branch.
        /// </summary>
        public void UpDateGiaCLS(String pMaBN, String pMaKB, String pMaBA, DataTable pDtChiTiet, int pBHYT, int pLayGiaDan, int pLayGiaDV, int pThongTu37, NpgsqlTransaction pTrans)
        {
            try
            {
                if (pBHYT == 0) //Dich vu
                {
                    // Dịch vụ branch: pLayGiaDV 1 applies giadv_goc to every chosen row regardless
                    // of its dichvu flag.
                    if (pLayGiaDV == 1)
                    {
                        foreach (DataRow r in pDtChiTiet.Rows)
                        {
                            if (Convert.ToInt16(r["chon"]) == 1)
                            {
                                CNGiaCLS(pMaBN, pMaBA, r["mahh"].ToString(), Convert.ToDouble(r["soluong"]),
                                    Convert.ToDouble(r["giabh_goc"]), Convert.ToDouble(r["giadv_goc"]), Convert.ToDouble(r["tile"]),
                                    Convert.ToDateTime(r["ngayhd"]), pTrans);
                            }
                        }
                    }
                    else
                    {
                        foreach (DataRow r in pDtChiTiet.Rows)
                        {
                            if (Convert.ToInt16(r["chon"]) == 1)
                            {
                                if (Convert.ToDouble(r["dichvu"]) == 1)
                                    CNGiaCLS(pMaBN, pMaBA, r["mahh"].ToString(), Convert.ToDouble(r["soluong"]),
                                        Convert.ToDouble(r["giabh_goc"]), Convert.ToDouble(r["giadv_goc"]), Convert.ToDouble(r["tile"]),
                                        Convert.ToDateTime(r["ngayhd"]), pTrans);
                                else
                                    CNGiaCLS(pMaBN, pMaBA, r["mahh"].ToString(), Convert.ToDouble(r["soluong"]),
                                        Convert.ToDouble(r["giabh_goc"]), Convert.ToDouble(r["giadan_goc"]), Convert.ToDouble(r["tile"]),
                                        Convert.ToDateTime(r["ngayhd"]), pTrans);
                            }
                        }
                    }
                }
                else // BHYT
                {
                    // With pLayGiaDan 1, rows with dichvu 1 take giadv_goc. The others take
                    // giadan_goc when pThongTu37 is 0; otherwise they take the larger of
                    // giadan_goc and giabh_goc. With giadan_goc 80 and giabh_goc 100, pDonGia is
                    // 100 and chenhlech is 0.
                    if (pLayGiaDan == 1)
                    {
                        foreach (DataRow r in pDtChiTiet.Rows)
                        {
                            if (Convert.ToInt16(r["chon"]) == 1)
                            {
                                if (Convert.ToDouble(r["dichvu"]) == 1)
                                    CNGiaCLS(pMaBN, pMaBA, r["mahh"].ToString(), Convert.ToDouble(r["soluong"]),
                                        Convert.ToDouble(r["giabh_goc"]), Convert.ToDouble(r["giadv_goc"]), Convert.ToDouble(r["tile"]),
                                        Convert.ToDateTime(r["ngayhd"]), pTrans);
                                else
                                {
                                    if (pThongTu37 == 0)
                                        CNGiaCLS(pMaBN, pMaBA, r["mahh"].ToString(), Convert.ToDouble(r["soluong"]),
                                            Convert.ToDouble(r["giabh_goc"]), Convert.ToDouble(r["giadan_goc"]), Convert.ToDouble(r["tile"]),
                                            Convert.ToDateTime(r["ngayhd"]), pTrans);
                                    else
                                        if (Convert.ToDouble(r["giadan_goc"]) >= Convert.ToDouble(r["giabh_goc"]))
                                            CNGiaCLS(pMaBN, pMaBA, r["mahh"].ToString(), Convert.ToDouble(r["soluong"]),
                                                 Convert.ToDouble(r["giabh_goc"]), Convert.ToDouble(r["giadan_goc"]), Convert.ToDouble(r["tile"]),
                                                 Convert.ToDateTime(r["ngayhd"]), pTrans);
                                        else
                                            CNGiaCLS(pMaBN, pMaBA, r["mahh"].ToString(), Convert.ToDouble(r["soluong"]),
                                               Convert.ToDouble(r["giabh_goc"]), Convert.ToDouble(r["giabh_goc"]), Convert.ToDouble(r["tile"]),
                                               Convert.ToDateTime(r["ngayhd"]), pTrans);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without pLayGiaDan, rows with dichvu 1 take giadv_goc and all others
                        // take giabh_goc as both prices, so their chenhlech is 0.
                        foreach (DataRow r in pDtChiTiet.Rows)
                        {
                            if (Convert.ToInt16(r["chon"]) == 1)
                            {
                                if (Convert.ToDouble(r["dichvu"]) == 1)
                                    CNGiaCLS(pMaBN, pMaBA, r["mahh"].ToString(), Convert.ToDouble(r["soluong"]),
                                       Convert.ToDouble(r["giabh_goc"]), Convert.ToDouble(r["giadv_goc"]), Convert.ToDouble(r["tile"]),
                                       Convert.ToDateTime(r["ngayhd"]), pTrans);
                                else
                                    CNGiaCLS(pMaBN, pMaBA, r["mahh"].ToString(), Convert.ToDouble(r["soluong"]),
                                       Convert.ToDouble(r["giabh_goc"]), Convert.ToDouble(r["giabh_goc"]), Convert.ToDouble(r["tile"]),
                                       Convert.ToDateTime(r["ngayhd"]), pTrans);
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Overload that owns the transaction: runs the pricing overload above inside it and
        /// commits, or rolls back and rethrows. It makes no GhiNhatKy call.
        /// </summary>
        public void UpDateGiaCLS(String pMaBN, String pMaKB, String pMaBA, DataTable pTable, int pBHYT, int pLayGiaDan, int pLayGiaDV, int pThongTu37)
        {
            NpgsqlTransaction oTran = bsConn.BeginTransaction();
            try
            {
                UpDateGiaCLS(pMaBN, pMaKB, pMaBA, pTable, pBHYT, pLayGiaDan, pLayGiaDV, pThongTu37, oTran);
                oTran.Commit();
            }
            catch (Exception oErr)
            {
                oTran.Rollback();
                throw oErr;
            }
        }

        /// <summary>
        /// Sets hoten on current.ttcon rows whose mabame and mabnme match. Null arguments become
        /// "". No transaction is begun here.
        /// </summary>
        public void UpdateHoTenCon(String pMaBA, String pMaBN, String pHoTen)
        {
            String strSQL = "";
            try
            {
                strSQL = " UPDATE current.ttcon    SET hoten = :hoten"
                       + "  WHERE mabame = :mabame "
                       + "      AND mabnme = :mabnme";
                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.AddWithValue("hoten", pHoTen ?? "");
                cmd.Parameters.AddWithValue("mabame", pMaBA ?? "");
                cmd.Parameters.AddWithValue("mabnme", pMaBN ?? "");
                cmd.ExecuteNonQuery();
            }
            catch (NpgsqlException rErr)
            {
                throw rErr;
            }
        }

        /// <summary>
        /// Returns nhanphieu of the current.bnnoitru row for mabn and maba, with NULL read as 0.
        /// When no row exists, ExecuteScalar gives null, which Convert.ToInt16 also turns into 0.
        /// </summary>
        public int GetNhanPhieu(String pMaBN, String pMaBA)
        {
            int iResult = 0;
            try
            {
                String strSQL = " SELECT COALESCE(nhanphieu,0) as nhanphieu"
                              + "    FROM current.bnnoitru"
                              + "    WHERE mabn = :mabn"
                              + "        AND maba = :maba ";
                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                AddVarchar(cmd, ":mabn", pMaBN);
                AddVarchar(cmd, ":maba", pMaBA);
                iResult = Convert.ToInt16(cmd.ExecuteScalar());
            }
            catch (Exception rErr)
            {
                throw rErr;
            }
            return iResult;
        }

        /// <summary>
        /// Returns the noitru value of the first current.thuchi row matched on mabn, on makb equal
        /// to pMaBA, on loai 'pt' or 'ttu' and on xoa 0. This is not a count. With several rows,
        /// the one returned is unspecified. No row gives 0.
        /// </summary>
        public int BNDaDongTienVP(String pMaBN, String pMaBA)
        {
            int iResult = 0;
            try
            {
                String strSQL = " SELECT COALESCE(noitru,0) as noitru"
                              + "    FROM current.thuchi"
                              + "    WHERE mabn = :mabn"
                              + "        AND makb = :makb"
                              + "        AND COALESCE(loai,'') IN ('pt','ttu')"
                              + "        AND COALESCE(xoa,0) = 0"
                              + " ";
                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                AddVarchar(cmd, ":mabn", pMaBN);
                AddVarchar(cmd, ":makb", pMaBA);
                iResult = Convert.ToInt16(cmd.ExecuteScalar());
            }
            catch (Exception rErr)
            {
                throw rErr;
            }
            return iResult;
        }

        /// <summary>
        /// Returns daguibhxh of the xml130.psxml row for mabn, maba and makb, with NULL and a
        /// missing row both giving 0.
        /// </summary>
        public int BNDaGuiXML130(String pMaBN, String pMaBA, String pMaKB)
        {
            int iResult = 0;
            try
            {
                String strSQL = "";
                strSQL += " SELECT COALESCE(daguibhxh,0) as daguibhxh ";
                strSQL += " FROM xml130.psxml ";
                strSQL  = strSQL + " WHERE mabn = :mabn ";
                strSQL  = strSQL + "       AND maba = :maba ";
                strSQL  = strSQL + "       AND makb = :makb ";
                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                AddVarchar(cmd, ":mabn", pMaBN);
                AddVarchar(cmd, ":maba", pMaBA);
                AddVarchar(cmd, ":makb", pMaKB);
                iResult = Convert.ToInt16(cmd.ExecuteScalar());
            }
            catch (Exception rErr)
            {
                throw rErr;
            }
            return iResult;
        }

        // kiem tra the BH2
        public Hashtable KTTheBH2(String pMaBNMe, String pMaBAMe)
        {
            // Fetches the ttcon row for the given mother keys whose loaitt is 1 and xoa is 0.
            string strSQL = "";
            strSQL = " SELECT * FROM " + oTableName.tbl_c_ttcon
                   + " WHERE mabame= :mabame "
                   + "     AND mabnme = :mabnme "
                   + "     AND COALESCE(loaitt,0) = 1 "
                   + "     AND COALESCE(xoa,0) = 0 ";
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
            AddVarchar(cmd, ":mabame", pMaBAMe);
            AddVarchar(cmd, ":mabnme", pMaBNMe);
            // The result is an empty Hashtable, never null, when no row qualifies. Callers test
            // Count.
            Hashtable oRow = GetOneRowCmd(cmd);
            return oRow;
        }

        /// <summary>
        /// Lists namvien 1 rows of current.bnnoitru with ravien 0 and a namkt||thangkt after
        /// pThang03 up to pThangHT, ordered by madv then maba. The bounds are passed in rather than
        /// taken from the fields. Tables are named directly, without CheckKetChuyen.
        /// </summary>
        public DataTable GetDsBenhNhan(String pMaDV, int pThangHT, int pThang03)
        {
            DataTable dsTable = new DataTable();
            String strSQL = "";
            try
            {
                // Trim makes a blank pMaDV count as empty. A null pMaDV throws
                // NullReferenceException here and is rethrown.
                if (pMaDV.Trim().Equals(""))
                {
                    strSQL = "";
                    strSQL += " SELECT nt.mabn, nt.makb, nt.maba,nt.soluu, bn.holot, bn.ten, bn.ngaysinh, bn.diachi, nt.ngayvv, nt.ngayrv, ";
                    strSQL += " bn.giayks,  nt.tinhtrangvv, nt.manoigt, nt.cdoantd, ";
                    strSQL += " cast(dk.tuoi as varchar)||' '|| CASE WHEN dk.dvttuoi = 1 THEN 'T'  WHEN dk.dvttuoi = 2 THEN 'Th' WHEN dk.dvttuoi = 3 THEN 'Ng' END as dvtuoi, ";
                    strSQL += " CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END as gioitinh, ";
                    strSQL += " nt.madt, dt.tendt, nt.tuyen, nt.mathe, nt.ngaybd, nt.ngaykt, nt.mabvdk, nt.mabvkb, nt.macc, ";
                    strSQL += " nt.maphong, ph.tenphong, ";
                    // ngaykcb falls back to ngayvv when it is NULL.
                    strSQL += " CASE WHEN  nt.ngaykcb is null THEN nt.ngayvv ELSE nt.ngaykcb END as ngaykcb, ";
                    strSQL = strSQL + " case when (nt.ravien != 0 AND (('0'|| nt.namrv||nt.thangrv)::numeric) >  " + pThangHT.ToString() + " ) then 0 else nt.ravien end as ravien, ";
                    strSQL += " COALESCE(nt.namsinh,0) as namsinh, COALESCE(nt.nkho,0) as nkho, COALESCE(nt.hangbv,0) as hangbv, COALESCE(nt.tuyenbv,0) as tuyenbv, COALESCE(nt.ptthu,0) as ptthu, ";
                    strSQL += " COALESCE(nt.mienchitra,0) as mienchitra, COALESCE(nt.ptngansach,0) as ptngansach, nt.mahongheo, nt.dtss, nt.madv, dv.tendv ";
                    strSQL += " FROM  current.bnnoitru  nt ";
                    strSQL += " LEFT JOIN  current.dmbenhnhan  bn on nt.mabn = bn.mabn ";
                    strSQL += " LEFT JOIN  current.psdangky  dk on nt.maba = dk.maba and nt.mabn = dk.mabn and nt.makb = dk.makb ";
                    strSQL += " LEFT JOIN current.dmphong ph on nt.maphong = ph.maphong ";
                    strSQL += " LEFT JOIN current.dmdoituong dt on nt.madt = dt.madt ";
                    strSQL += " LEFT JOIN current.dmdonvi dv ON nt.madv = dv.madv ";
                    strSQL += " WHERE nt.namvien = 1  ";
                    strSQL += " AND nt.ravien >= 0 ";
                    // ravien >= 0 excludes NULL, and COALESCE(ravien, 0) = 0 then keeps only rows
                    // whose ravien is exactly 0. The '0' prefix lets empty namkt and thangkt cast
                    // to 0, which falls outside any real window.
                    strSQL = strSQL + " AND (('0'|| nt.namkt||nt.thangkt)::numeric) >  " + pThang03.ToString() + "  AND (('0'|| nt.namkt||nt.thangkt)::numeric) <=  " + pThangHT.ToString() + "  AND COALESCE(nt.ravien,0) = 0 ";
                    strSQL += " ORDER BY nt.madv, nt.maba";
                }
                else
                {
                    strSQL = "";
                    strSQL += " SELECT nt.mabn, nt.makb, nt.maba,nt.soluu, bn.holot, bn.ten, bn.ngaysinh, bn.diachi, nt.ngayvv, nt.ngayrv, ";
                    strSQL += " bn.giayks,  nt.tinhtrangvv, nt.manoigt, nt.cdoantd, ";
                    strSQL += " cast(dk.tuoi as varchar)||' '|| CASE WHEN dk.dvttuoi = 1 THEN 'T'  WHEN dk.dvttuoi = 2 THEN 'Th' WHEN dk.dvttuoi = 3 THEN 'Ng' END as dvtuoi, ";
                    strSQL += " CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END as gioitinh, ";
                    strSQL += " nt.madt, dt.tendt, nt.tuyen, nt.mathe, nt.ngaybd, nt.ngaykt, nt.mabvdk, nt.mabvkb, nt.macc, ";
                    strSQL += " nt.maphong, ph.tenphong, ";
                    strSQL += " CASE WHEN  nt.ngaykcb is null THEN nt.ngayvv ELSE nt.ngaykcb END as ngaykcb, ";
                    strSQL = strSQL + " case when (nt.ravien != 0 AND (('0'|| nt.namrv||nt.thangrv)::numeric) >  " + pThangHT.ToString() + " ) then 0 else nt.ravien end as ravien, ";
                    strSQL += " COALESCE(nt.namsinh,0) as namsinh, COALESCE(nt.nkho,0) as nkho, COALESCE(nt.hangbv,0) as hangbv, COALESCE(nt.tuyenbv,0) as tuyenbv, COALESCE(nt.ptthu,0) as ptthu, ";
                    strSQL += " COALESCE(nt.mienchitra,0) as mienchitra, COALESCE(nt.ptngansach,0) as ptngansach, nt.mahongheo, nt.dtss, nt.madv, dv.tendv ";
                    strSQL += " FROM  current.bnnoitru  nt ";
                    strSQL += " LEFT JOIN  current.dmbenhnhan  bn on nt.mabn = bn.mabn ";
                    strSQL += " LEFT JOIN  current.psdangky  dk on nt.maba = dk.maba and nt.mabn = dk.mabn and nt.makb = dk.makb ";
                    strSQL += " LEFT JOIN current.dmphong ph on nt.maphong = ph.maphong ";
                    strSQL += " LEFT JOIN current.dmdoituong dt on nt.madt = dt.madt ";
                    strSQL += " LEFT JOIN current.dmdonvi dv ON nt.madv = dv.madv ";
                    strSQL += " WHERE nt.namvien = 1  ";
                    strSQL += " AND nt.ravien >= 0 ";
                    strSQL = strSQL + " AND nt.madv = :madv ";
                    strSQL = strSQL + " AND (('0'|| nt.namkt||nt.thangkt)::numeric) >  " + pThang03.ToString() + "  AND (('0'|| nt.namkt||nt.thangkt)::numeric) <=  " + pThangHT.ToString() + "  AND COALESCE(nt.ravien,0) = 0 ";
                    strSQL += " ORDER BY nt.madv, nt.maba ";
                }
                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                AddVarchar(cmd, ":madv", pMaDV);
                dsTable = GetTableCmd(cmd);
            }
            catch (Exception rErr)
            {
                throw rErr;
            }
            return dsTable;
        }

        /// <summary>
        /// Returns drug and CLS lines tagged for the second card to the main record. Lines of mabn
        /// and maba whose toacon is 2 and whose macon is maba followed by ".BH2" get an empty macon
        /// and toacon 0 in chidinhcls, chungtu and pshdxn.
        /// </summary>
        public void ChuyenCP_The2toThe1(String pMaBN, String pMaBA)
        {
            try
            {
                // The tag is derived, for example maba "X" gives macon "X.BH2".
                String strMaBA = pMaBA + ".BH2";
                string strSQL = "";

                // ABORT first rolls back any transaction open on bsConn. The script's own begin
                // and commit then make the three updates a single unit. The method must not run
                // while another method's transaction on bsConn is pending.
                strSQL += " ABORT; ";
                strSQL += "begin; ";
                strSQL = strSQL + "update current.chidinhcls set macon = '', toacon = 0 where mabn = :mabn and maba = :maba and COALESCE(toacon,0) = 2 and macon = :macon; ";
                strSQL = strSQL + "update current.chungtu set macon = '', toacon = 0 where mabn = :mabn and makh = :maba and COALESCE(toacon,0) = 2 and macon = :macon; ";
                strSQL = strSQL + "update current.pshdxn set macon = '', toacon = 0 where mabn = :mabn and makh = :maba and COALESCE(toacon,0) = 2 and macon = :macon; ";
                strSQL += "commit; ";
                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN ?? "");
                cmd.Parameters.AddWithValue("maba", pMaBA ?? "");
                cmd.Parameters.AddWithValue("macon", strMaBA);
                cmd.ExecuteNonQuery();
            }
            catch (Exception rErr)
            {
                throw rErr;
            }
        }

        /// <summary>
        /// Returns true when the first chidinhcls row of the patient with soluong × giabh not equal
        /// to thanhtien, under the listed flag conditions, has a non-zero thanhtien. No row gives
        /// false.
        /// </summary>
        private Boolean checkLechGiaCLS(String pmabn, String pmaba, String pmakb)
        {
            decimal dThanhTienKhongLechGia;
            string strSQL = "";
            strSQL = " SELECT thanhtien FROM current.chidinhcls ";
            strSQL = strSQL + " WHERE mabn = :mabn ";
            strSQL = strSQL + " AND maba = :maba ";
            strSQL = strSQL + " AND makb = :makb ";
            strSQL += " AND COALESCE(dichvu,0) = 0";
            strSQL += " AND COALESCE(dathu,0) = 0";
            strSQL += " AND COALESCE(chenhlech,0) = 0";
            strSQL += " AND COALESCE(xoa,0) = 0";
            strSQL += " AND COALESCE(noitru,0) = 1";
            strSQL += " AND COALESCE(madt,'') IN ('01', '03')";
            // Only rows with dichvu, dathu, chenhlech and xoa at 0, noitru 1 and madt '01' or '03'
            // are tested, the same set that UpdateLechGiaCLS rewrites.
            strSQL += " AND COALESCE(soluong,0) * COALESCE(giabh, 0) != COALESCE(thanhtien, 0)";
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
            AddVarchar(cmd, ":mabn", pmabn);
            AddVarchar(cmd, ":maba", pmaba);
            AddVarchar(cmd, ":makb", pmakb);
            // Prefixing "0" lets a null result parse as 0. A value of 150 becomes "0150", which is
            // 150. A matching row whose thanhtien is 0 also reads as 0 and gives false.
            dThanhTienKhongLechGia = Convert.ToDecimal("0" + cmd.ExecuteScalar());
            if (dThanhTienKhongLechGia == 0) return false;
            else return true;
        }

        /// <summary>
        /// If checkLechGiaCLS finds a mismatch, sets giabh to dongia on every row meeting the same
        /// conditions, calls GhiNhatKy and returns true. Otherwise it commits the empty transaction
        /// and returns false. On failure it rolls back and rethrows, so the false set there is
        /// never returned.
        /// </summary>
        public Boolean UpdateLechGiaCLS(String pmabn, String pmaba, String pmakb, String ptaikhoan, String pmodule)
        {
            Boolean bResult = false;
            string strSQL = "";
            NpgsqlTransaction oTrans = bsConn.BeginTransaction();

            try
            {
                // The check runs after BeginTransaction, on the same bsConn, without the
                // transaction object attached to its command.
                if (checkLechGiaCLS(pmabn, pmaba, pmakb))
                {
                    strSQL = " UPDATE current.chidinhcls set giabh = dongia ";
                    strSQL += " WHERE mabn = :mabn ";
                    strSQL += " AND maba = :maba ";
                    strSQL += " AND makb = :makb ";
                    strSQL += " AND COALESCE(dichvu,0) = 0";
                    strSQL += " AND COALESCE(dathu,0) = 0";
                    strSQL += " AND COALESCE(chenhlech,0) = 0";
                    strSQL += " AND COALESCE(xoa,0) = 0";
                    strSQL += " AND COALESCE(noitru,0) = 1";
                    strSQL += " AND COALESCE(madt,'') IN ('01', '03')";
                    strSQL += " AND COALESCE(soluong,0) * COALESCE(giabh, 0) != COALESCE(thanhtien, 0)";
                    NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                    cmd.Parameters.AddWithValue(":mabn", pmabn);
                    cmd.Parameters.AddWithValue(":maba", pmaba);
                    cmd.Parameters.AddWithValue(":makb", pmakb);
                    cmd.Transaction = oTrans;
                    cmd.ExecuteNonQuery();
                    ClsOtherMethods.GhiNhatKy(strTaiKhoan, strTenMay, "Cập nhật lệch tiền CLS", "", pmodule, pmabn + "." + pmaba + " . " + pmakb + " (" + Dns.GetHostName() + ")", oTrans);
                    bResult = true;
                }
                oTrans.Commit();
            }
            catch (Exception rErr)
            {
                bResult = false;
                oTrans.Rollback();
                throw rErr;
            }
            return bResult;
        }


        /// <summary>
        /// Returns false only when ravien of the tbl_c_bnnoitru row reads "0". A missing row yields
        /// "" and so returns true, as does any non-zero value.
        /// </summary>
        public bool KiemTraRaVien(String pMaBN, String pMaBA, String pMaKB)
        {
            String strSQL, str;
            String strTableNT = oTableName.tbl_c_bnnoitru;
            strSQL = "select ravien from " + strTableNT + " where mabn = :mabn and maba = :maba and makb = :makb";
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
            AddVarchar(cmd, ":mabn", pMaBN);
            AddVarchar(cmd, ":maba", pMaBA);
            AddVarchar(cmd, ":makb", pMaKB);
            str = cmd.ExecuteScalar() + "";
            if (str == "0")
                return false;
            else
                return true;
        }

        /// <summary>
        /// Reads sdnguonkhac of the tbl_c_bnnoitru row, with NULL read as 0. Like KiemTraRaVien, it
        /// returns true when the row is missing.
        /// </summary>
        public bool CheckBNCovid(String pMaBN, String pMaBA, String pMaKB)
        {
            String strSQL, str;
            String strTableNT = oTableName.tbl_c_bnnoitru;
            strSQL = "select coalesce(sdnguonkhac,0) as sdnguonkhac from " + strTableNT + " where mabn = :mabn and maba = :maba and makb = :makb";
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
            AddVarchar(cmd, ":mabn", pMaBN);
            AddVarchar(cmd, ":maba", pMaBA);
            AddVarchar(cmd, ":makb", pMaKB);
            str = cmd.ExecuteScalar() + "";
            if (str == "0")
                return false;
            else
                return true;
        }

        /// <summary>
        /// Same test against current.ttcon using the mother keys mabnme, mabame and makbme. A
        /// missing row also returns true.
        /// </summary>
        public bool CheckBNCovid2(String pMaBN, String pMaBA, String pMaKB)
        {
            String strSQL, str;
            strSQL = "select coalesce(sdnguonkhac,0) as sdnguonkhac from current.ttcon  where mabnme = :mabnme and mabame = :mabame and makbme = :makbme";
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
            AddVarchar(cmd, ":mabnme", pMaBN);
            AddVarchar(cmd, ":mabame", pMaBA);
            AddVarchar(cmd, ":makbme", pMaKB);
            str = cmd.ExecuteScalar() + "";
            if (str == "0")
                return false;
            else
                return true;
        }

        /// <summary>
        /// Lists distinct chidinhcls lines of the patient whose dmcls entry has covid19 1, while
        /// bnnoitru has namvien 1 and sdnguonkhac 1. pthe1 of 1 keeps lines with an empty macon,
        /// and any other value keeps tagged lines. The WHERE on dm and ls columns drops rows that
        /// the LEFT JOINs leave unmatched.
        /// </summary>
        public DataTable getCLSCovid(String pmabn, String pmaba, String pmakb, int pthe1)
        {
            DataTable dsTable = new DataTable();
            String strSQL = "";
            try
            {
                if(pthe1.Equals(1))
                {
                    strSQL = "";
                    strSQL += " SELECT DISTINCT ls.idchidinh, ls.ngaykcb, dm.macls, dm.tencls, dm.dvt, ls.soluong, dm.nguonkhac, COALESCE(ls.sdnguonkhac,0) as sdnguonkhac ";
                    strSQL += " FROM current.bnnoitru nt ";
                    strSQL += "     LEFT JOIN current.chidinhcls ls ON nt.mabn = ls.mabn AND nt.maba = ls.maba ";
                    strSQL += "     LEFT JOIN current.dmcls dm ON ls.macls = dm.macls ";
                    strSQL += " WHERE COALESCE(nt.namvien, 0) = 1 ";
                    strSQL += "     AND COALESCE(nt.sdnguonkhac, 0) = 1 ";
                    strSQL += "     AND COALESCE(dm.covid19, 0) = 1 ";
                    strSQL += "     AND COALESCE(ls.xoa, 0) = 0 ";
                    strSQL += "     AND COALESCE(ls.macon, '') = '' ";
                    strSQL  = strSQL + "     AND nt.mabn = :mabn ";
                    strSQL  = strSQL + "     AND nt.maba = :maba ";
                    strSQL  = strSQL + "     AND nt.makb = :makb ";
                    strSQL += "  ORDER BY ls.idchidinh ";
                }
                else
                {
                    strSQL = "";
                    strSQL += " SELECT DISTINCT ls.idchidinh, ls.ngaykcb, dm.macls, dm.tencls, dm.dvt, ls.soluong, dm.nguonkhac, COALESCE(ls.sdnguonkhac,0) as sdnguonkhac ";
                    strSQL += " FROM current.bnnoitru nt ";
                    strSQL += "     LEFT JOIN current.chidinhcls ls ON nt.mabn = ls.mabn AND nt.maba = ls.maba ";
                    strSQL += "     LEFT JOIN current.dmcls dm ON ls.macls = dm.macls ";
                    strSQL += " WHERE COALESCE(nt.namvien, 0) = 1 ";
                    strSQL += "     AND COALESCE(nt.sdnguonkhac, 0) = 1 ";
                    strSQL += "     AND COALESCE(dm.covid19, 0) = 1 ";
                    strSQL += "     AND COALESCE(ls.xoa, 0) = 0 ";
                    strSQL += "     AND COALESCE(ls.macon, '') != '' ";
                    strSQL  = strSQL + "     AND nt.mabn = :mabn ";
                    strSQL  = strSQL + "     AND nt.maba = :maba ";
                    strSQL  = strSQL + "     AND nt.makb = :makb ";
                    strSQL += "  ORDER BY ls.idchidinh ";
                }
                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                AddVarchar(cmd, ":mabn", pmabn);
                AddVarchar(cmd, ":maba", pmaba);
                AddVarchar(cmd, ":makb", pmakb);
                dsTable = GetTableCmd(cmd);
            }
            catch (Exception rErr)
            {
                throw rErr;
            }
            return dsTable;
        }

        /// <summary>
        /// Drug counterpart of getCLSCovid over pshdxn and dmthuoc, with makh matched to maba.
        /// Without DISTINCT, duplicate detail lines appear as separate rows.
        /// </summary>
        public DataTable getThuocCovid(String pmabn, String pmaba, String pmakb, int pthe1)
        {
            DataTable dsTable = new DataTable();
            String strSQL = "";
            try
            {
                if (pthe1.Equals(1))
                {
                    strSQL = "";
                    strSQL += " SELECT hd.sohd, hd.ngayhd, hd.mahh, dm.tenhh, dm.dvt, hd.soluong, dm.nguonkhac, COALESCE(hd.sdnguonkhac,0) as sdnguonkhac ";
                    strSQL += " FROM current.bnnoitru nt ";
                    strSQL += "     LEFT JOIN current.pshdxn hd ON nt.mabn = hd.mabn AND nt.maba = hd.makh ";
                    strSQL += "     LEFT JOIN current.dmthuoc dm ON hd.mahh = dm.mahh ";
                    strSQL += " WHERE COALESCE(nt.namvien, 0) = 1 ";
                    strSQL += "     AND COALESCE(nt.sdnguonkhac, 0) = 1 ";
                    strSQL += "     AND COALESCE(dm.covid19, 0) = 1 ";
                    strSQL += "     AND COALESCE(hd.xoa, 0) = 0 ";
                    strSQL += "     AND COALESCE(hd.macon, '') = '' ";
                    strSQL  = strSQL + "     AND nt.mabn = :mabn ";
                    strSQL  = strSQL + "     AND nt.maba = :maba ";
                    strSQL  = strSQL + "     AND nt.makb = :makb ";
                    strSQL += " ORDER BY hd.sohd ";
                }
                else
                {
                    strSQL = "";
                    strSQL += " SELECT hd.sohd, hd.ngayhd, hd.mahh, dm.tenhh, dm.dvt, hd.soluong, dm.nguonkhac, COALESCE(hd.sdnguonkhac,0) as sdnguonkhac ";
                    strSQL += " FROM current.bnnoitru nt ";
                    strSQL += "     LEFT JOIN current.pshdxn hd ON nt.mabn = hd.mabn AND nt.maba = hd.makh ";
                    strSQL += "     LEFT JOIN current.dmthuoc dm ON hd.mahh = dm.mahh ";
                    strSQL += " WHERE COALESCE(nt.namvien, 0) = 1 ";
                    strSQL += "     AND COALESCE(nt.sdnguonkhac, 0) = 1 ";
                    strSQL += "     AND COALESCE(dm.covid19, 0) = 1 ";
                    strSQL += "     AND COALESCE(hd.xoa, 0) = 0 ";
                    strSQL += "     AND COALESCE(hd.macon, '') != '' ";
                    strSQL  = strSQL + "     AND nt.mabn = :mabn ";
                    strSQL  = strSQL + "     AND nt.maba = :maba ";
                    strSQL  = strSQL + "     AND nt.makb = :makb ";
                    strSQL += " ORDER BY hd.sohd ";
                }
                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                AddVarchar(cmd, ":mabn", pmabn);
                AddVarchar(cmd, ":maba", pmaba);
                AddVarchar(cmd, ":makb", pmakb);
                dsTable = GetTableCmd(cmd);
            }
            catch (Exception rErr)
            {
                throw rErr;
            }
            return dsTable;
        }

        /// <summary>
        /// In one transaction, sets sdnguonkhac to nguonkhac on each listed chidinhcls line (by
        /// macls and idchidinh) and each listed pshdxn line (by mahh and sohd). The macon split
        /// follows pthe1 as in the getters, so their tables can be passed back directly.
        /// </summary>
        public void updateCovid(DataTable dtCLS, DataTable dtThuoc, int nguonkhac, String pmabn, String pmaba, String pmakb, int pthe1)
        {
            NpgsqlTransaction oTrans = bsConn.BeginTransaction();
            try
            {
                foreach (DataRow rr in dtCLS.Rows)
                {
                    string strUpdate = "";
                    if (pthe1.Equals(1))
                    {
                        strUpdate = "";
                        // nguonkhac is an int, so its text is only digits. Only the key values are
                        // parameters.
                        strUpdate = strUpdate + " UPDATE current.chidinhcls SET sdnguonkhac = " + nguonkhac.ToString();
                        strUpdate = strUpdate + " WHERE mabn = :mabn ";
                        strUpdate = strUpdate + " AND maba = :maba ";
                        strUpdate = strUpdate + " AND makb = :makb";
                        strUpdate = strUpdate + " AND macls = :macls";
                        strUpdate += " AND COALESCE(macon,'') = ''";
                        // idchidinh is compared as text because AddVarchar binds every value as a
                        // varchar string.
                        strUpdate = strUpdate + " AND idchidinh::text = :idchidinh";
                        strUpdate = strUpdate ?? ""; 
                    }
                    else
                    {
                        strUpdate = "";
                        strUpdate = strUpdate + " UPDATE current.chidinhcls SET sdnguonkhac = " + nguonkhac.ToString();
                        strUpdate = strUpdate + " WHERE mabn = :mabn ";
                        strUpdate = strUpdate + " AND maba = :maba ";
                        strUpdate = strUpdate + " AND makb = :makb";
                        strUpdate = strUpdate + " AND macls = :macls";
                        strUpdate += " AND COALESCE(macon,'') != ''";
                        strUpdate = strUpdate + " AND idchidinh::text = :idchidinh";
                        strUpdate = strUpdate ?? "";
                    }
                    NpgsqlCommand cmdCLS = new NpgsqlCommand(strUpdate, bsConn, oTrans);
                    AddVarchar(cmdCLS, ":mabn", pmabn);
                    AddVarchar(cmdCLS, ":maba", pmaba);
                    AddVarchar(cmdCLS, ":makb", pmakb);
                    AddVarchar(cmdCLS, ":macls", rr["macls"]);
                    AddVarchar(cmdCLS, ":idchidinh", rr["idchidinh"]);
                    cmdCLS.ExecuteNonQuery();
                }

                foreach (DataRow rr in dtThuoc.Rows)
                {
                    string strUpdate = "";
                    if (pthe1.Equals(1))
                    {
                        strUpdate = "";
                        strUpdate = strUpdate + " UPDATE current.pshdxn SET sdnguonkhac = " + nguonkhac.ToString();
                        strUpdate = strUpdate + " WHERE mabn = :mabn ";
                        strUpdate = strUpdate + " AND makh = :makh ";
                        strUpdate = strUpdate + " AND mahh = :mahh";
                        strUpdate = strUpdate + " AND sohd = :sohd";
                        strUpdate += " AND COALESCE(macon,'') = ''";
                        strUpdate = strUpdate ?? ""; 
                    }
                    else
                    {
                        strUpdate = "";
                        strUpdate = strUpdate + " UPDATE current.pshdxn SET sdnguonkhac = " + nguonkhac.ToString();
                        strUpdate = strUpdate + " WHERE mabn = :mabn ";
                        strUpdate = strUpdate + " AND makh = :makh ";
                        strUpdate = strUpdate + " AND mahh = :mahh";
                        strUpdate = strUpdate + " AND sohd = :sohd";
                        strUpdate += " AND COALESCE(macon,'') != ''";
                        strUpdate = strUpdate ?? "";
                    }
                    NpgsqlCommand cmdThuoc = new NpgsqlCommand(strUpdate, bsConn, oTrans);
                    AddVarchar(cmdThuoc, ":mabn", pmabn);
                    // pshdxn stores maba in makh. The drug update has no makb condition, unlike
                    // the CLS update.
                    AddVarchar(cmdThuoc, ":makh", pmaba);
                    AddVarchar(cmdThuoc, ":mahh", rr["mahh"]);
                    AddVarchar(cmdThuoc, ":sohd", rr["sohd"]);
                    cmdThuoc.ExecuteNonQuery();
                }
                oTrans.Commit();
            }
            catch (Exception rErr)
            {
                oTrans.Rollback();
                throw rErr;
            }
        }

        /// <summary>
        /// Returns the current.dmxa4750 row whose id equals pID, with id renamed maxa, or an empty
        /// Hashtable when there is none.
        /// </summary>
        public Hashtable GetDiaPhuong4750(string pID)
        {
            string strSQL = "";
            try
            {
                strSQL = " SELECT id as maxa, tenxa, mahuyen, tenhuyen, matinh, tentinh FROM current.dmxa4750 WHERE id = :id";
            }
            catch (Exception rErr)
            {
                throw rErr;
            }
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
            AddVarchar(cmd, ":id", pID);
            return GetOneRowCmd(cmd);

        }

        /// <summary>
        /// Sets mathe on the patient's chidinhcls lines that have xoa 0 and an empty macon, so
        /// lines tagged for another record keep their card. It then calls GhiNhatKy with module
        /// "Treatment", all in one transaction.
        /// </summary>
        public void updateBHYT_CLS(string pMaBN, string pMaBA, string pMaKB, string pMaThe)
        {
            string strSQLUpdate = "";
            NpgsqlTransaction oTrans = bsConn.BeginTransaction();
            try
            {
                //Chinh sua BHYT sau khi luu luot kham
                strSQLUpdate = "";
                strSQLUpdate += " UPDATE current.chidinhcls SET mathe = :mathe ";
                strSQLUpdate += " WHERE mabn = :mabn ";
                strSQLUpdate += "   AND maba = :maba  ";
                strSQLUpdate += "   AND makb = :makb  ";
                strSQLUpdate += "   AND COALESCE(xoa, 0) = 0 ";
                strSQLUpdate += "   AND COALESCE(macon,'') = ''";
                strSQLUpdate = strSQLUpdate ?? "";
                NpgsqlCommand cmd = new NpgsqlCommand(strSQLUpdate, bsConn);
                cmd.Parameters.AddWithValue(":mabn", pMaBN);
                cmd.Parameters.AddWithValue(":maba", pMaBA);
                cmd.Parameters.AddWithValue(":makb", pMaKB);
                cmd.Parameters.AddWithValue(":mathe", pMaThe);
                cmd.Transaction = oTrans;
                cmd.ExecuteNonQuery();
                ClsOtherMethods.GhiNhatKy(strTaiKhoan, strTenMay, "Cập nhật thẻ BHYT --> Chỉ định CLS", "", "Treatment", "Mã BN: " + pMaBN + ". Mã BA: " + pMaBA + " . (" + System.Net.Dns.GetHostName() + ")", oTrans);
                oTrans.Commit();
            }
            catch (Exception rErr)
            {
                oTrans.Rollback();
                throw rErr;
            }
        }

        /// <summary>
        /// Every value is bound as a varchar string. Convert.ToString turns null and DBNull.Value
        /// into "", so callers never bind a SQL NULL through this helper.
        /// </summary>
        private void AddVarchar(NpgsqlCommand pCmd, String pName, object pValue)
        {
            pCmd.Parameters.Add(pName, NpgsqlDbType.Varchar).Value = Convert.ToString(pValue);
        }

        /// <summary>
        /// Fill opens bsConn if it is closed and closes it afterwards, leaving an already open
        /// connection open.
        /// </summary>
        private DataTable GetTableCmd(NpgsqlCommand pCmd)
        {
            DataTable dt = new DataTable();
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(pCmd);
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Copies the first row's columns into a Hashtable keyed by column name. Extra rows are
        /// ignored, and an empty result gives an empty Hashtable rather than null.
        /// </summary>
        private Hashtable GetOneRowCmd(NpgsqlCommand pCmd)
        {
            Hashtable oRow = new Hashtable();
            DataTable dt = GetTableCmd(pCmd);
            if (dt.Rows.Count > 0)
            {
                foreach (DataColumn c in dt.Columns)
                    oRow[c.ColumnName] = dt.Rows[0][c];
            }
            return oRow;
        }

        #endregion
    }
}
