/*
 * Reads and writes phauthuat rows for the patient and record fixed at construction, the ekippt
 * rows that attach staff to a row's id, and the dalappttt and id link on matching chidinhcls rows,
 * all over the shared connection bsConn. Most methods first call CheckKetChuyen(strThang) and take
 * the tbl_c_ or tbl_s_ table names from clsTableName by its answer, while some queries name
 * current.* tables outright. Insert, Insert_LayLaiPT and Update keep one transaction in the field
 * trans, enlist every command they build in it, commit at the end, and roll back and rethrow on
 * failure. BCEkipPhauThuat merges staff names from EkipPhauThuat into the DSPhauThuat list.
 */
using System;
using System.Data;
using System.Collections;
using LibraryApp;
using Npgsql;
using NpgsqlTypes;
using System.Data.Common;
using System.Globalization;

namespace DataAccess.Adapter
{
    /// <summary>
    /// Holds the context passed to the constructor for its whole lifetime. strThang drives the
    /// table choice. strMaDV is stamped on inserts, and strTaiKhoan, strTenMay and strMaHSBA on
    /// inserts and updates. Patient and record codes come from the fields in some reads but from
    /// parameters in every write, so a caller can write rows for codes other than the ones it
    /// constructed with.
    /// </summary>
    public class PhauThuatAdapter : PgFunctions
    {
        /// <summary>
        /// Written to madv by Insert and Insert_LayLaiPT only; Update leaves madv as it was.
        /// </summary>
        private string strMaDV;
        /// <summary>
        /// strMaBN and strMaBA filter GetPhauThuat and GetChiDinhPhauThuat, and the parameterless
        /// GetPhauThuatBN filters on strMaBA alone.
        /// </summary>
        private string strMaBN;
        private string strMaBA;
        private string strMaKB;
        /// <summary>
        /// Passed to CheckKetChuyen again on every call rather than once here, so each method
        /// re-decides between the tbl_c_ and tbl_s_ table names.
        /// </summary>
        private string strThang;
        /// <summary>
        /// strTaiKhoan, strTenMay and strMaHSBA are written onto the phauthuat row both when it is
        /// inserted and when it is updated, so after an Update they carry the updating instance's
        /// values.
        /// </summary>
        private string strTaiKhoan;
        private string strTenMay;
        private string strMaHSBA;
        /// <summary>
        /// Shared by Insert, Insert_LayLaiPT and Update: each overwrites it with a new transaction
        /// and then commits or rolls back that same object, so these calls on one instance must not
        /// overlap.
        /// </summary>
        private NpgsqlTransaction trans;
        /// <summary>
        /// oCheckLogIn answers CheckKetChuyen and oTableName supplies the names it selects between;
        /// each instance creates its own pair.
        /// </summary>
        CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();
        clsTableName oTableName = new clsTableName();
        /// <summary>
        /// Only stores the arguments; nothing is checked. A null code in the fields used by the
        /// string-built reads becomes an empty literal '' through QuoteSql, so those reads return
        /// no rows rather than failing.
        /// </summary>
        public PhauThuatAdapter(string pThang, string pMaDV, string pMaBN, string pMaBA, string pMaKB, string pTaiKhoan, string pTenMay, string pMaHSBA)
        {
            strMaDV = pMaDV;
            strMaBN = pMaBN;
            strMaBA = pMaBA;
            strMaKB = pMaKB;
            strThang = pThang;
            strTaiKhoan = pTaiKhoan;
            strTenMay = pTenMay;
            strMaHSBA = pMaHSBA;
            // Each instance takes the connection held in ClsConnection.conn when it is built and
            // runs every command on it; BeginTransaction and ExecuteNonQuery need that connection
            // already open.
            bsConn = ClsConnection.conn;
        }
        //------------------------------------------------------------------------------------------
        private static string QuoteSql(string pValue)
        {
            // Doubles each single quote so the value can sit inside a '...' SQL literal, and turns
            // null into an empty literal. Example: ab'c becomes ab''c, giving WHERE pt.maba =
            // 'ab''c'.
            return (pValue ?? "").Replace("'", "''");
        }
        //------------------------------------------------------------------------------------------
        private static string IntegerList(string pValues)
        {
            // Null is treated as empty, and an empty string still splits into one empty part,
            // which long.Parse rejects with FormatException, so the caller must pass at least one
            // number.
            string[] parts = (pValues ?? "").Split(',');
            // Each part loses spaces and single quotes at both ends and is reparsed as a 64-bit
            // integer under the invariant culture, so only plain integers reach the IN list.
            // Example: "0, '1'" yields "0,1"; "1,a" throws FormatException and a value past the
            // range of long throws OverflowException.
            for (int i = 0; i < parts.Length; i++)
                parts[i] = long.Parse(parts[i].Trim(' ', '\''), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            return string.Join(",", parts);
        }
        //------------------------------------------------------------------------------------------
        public DataTable GetPhauThuat()
        {
            string tblPhauThuat = "";
            // The same two-way choice by CheckKetChuyen recurs in most methods below; here it
            // selects only the phauthuat table.
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
                tblPhauThuat = oTableName.tbl_c_phauthuat;
            else
                tblPhauThuat = oTableName.tbl_s_phauthuat;
            string tblDMCLS = oTableName.tbl_dmcls;
            // Returns start time, code, name and id of every row for the stored record and
            // patient; the LEFT JOIN keeps rows whose macls has no dmcls entry, with tencls null.
            string sql = "SELECT pt.ngaygiobd, pt.macls, ls.tencls, pt.id " +
                          " FROM " + tblPhauThuat + " pt " +
                          "   LEFT JOIN " + tblDMCLS + " ls on ls.macls = pt.macls " +
                          " WHERE pt.maba = '" + QuoteSql(strMaBA) + "' and pt.mabn ='" + QuoteSql(strMaBN) + "'";
            return GetTable(sql);
        }

        //------------------------------------------------------------------------------------------
        public DataTable GetChiDinhPhauThuat(string con, int thuchien)
        {
            //thuchien ==1 la tat ca : kho = 'PT' OR kho = 'TT' OR COALESCE(ls.maloaipt,'') = ''
            string pthuchien = "";
            // With thuchien equal to 1 the OR clause below widens the filter; since AND binds
            // tighter than OR, the WHERE reads maloaipt non-empty OR (maloaipt empty AND kho is PT
            // or TT). Any other value keeps only designations whose dmcls entry has a non-empty
            // maloaipt, so rows with no dmcls match drop out.
            if (thuchien.Equals(1))
                pthuchien = "OR COALESCE(ls.maloaipt, '') = '' AND ls.kho IN ('PT', 'TT')";
            string tblChiDinh = "";
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
                tblChiDinh = oTableName.tbl_c_chidinhcls;
            else
                tblChiDinh = oTableName.tbl_s_chidinhcls;
            string tblDMCLS = oTableName.tbl_dmcls;
            var sql = "";
            sql += " SELECT cd.ngaykcb, cd.macls, ls.tencls, ";
            // dath comes back 1 when either the row's own dath or dalappttt is 1, so a designation
            // already linked to a phauthuat row by Insert reads as 1 even while its dath column is
            // still 0.
            sql += "        CASE WHEN COALESCE(cd.dath, 0) = 1 OR COALESCE(cd.dalappttt, 0) = 1 THEN 1 ELSE 0 END AS dath, ";
            sql += "        cd.id, ls.kho, ls.maloai, ls.maloaipt, lpt.tenloai, cd.mathe, cd.madv, cd.thangkt, cd.namkt, ";
            // thangnam joins the two period columns with a slash, the shape the ten-argument
            // AddEkip cuts apart at fixed positions; in PostgreSQL a null in either column makes
            // the whole value null.
            sql += "        cd.thangkt || '/' || cd.namkt AS thangnam, cd.idchidinh, ";
            // The item-level (ls_) and category-level (lls_) values and batbuoc_mamay fall back to
            // 0 when the column is null or the join found no match, so callers get numbers instead
            // of nulls.
            sql += "        COALESCE(ls.sophutthuchienylenh,0) as ls_batdau, ";
            sql += "        COALESCE(ls.sophuttraketqua,0) as ls_ketthuc, ";
            sql += "        COALESCE(lls.sophutthuchienylenh,0) as lls_batdau, ";
            sql += "        COALESCE(lls.sophuttraketqua,0) as lls_ketthuc, ";
            sql += "        COALESCE(ls.batbuoc_mamay,0) as batbuoc_mamay ";
            sql += " FROM   " + tblChiDinh + " cd ";
            // These lookups always use the CURRENT schema, whichever chidinhcls table was chosen
            // above.
            sql += "        LEFT JOIN CURRENT.dmcls ls ON ls.macls = cd.macls ";
            sql += "        LEFT JOIN CURRENT.dmloaicls lls ON ls.maloai = lls.maloai ";
            sql += "        LEFT JOIN CURRENT.dmloaipt lpt ON ls.maloaipt = lpt.maloai ";
            // maba and mabn come from the constructor and are escaped with QuoteSql before being
            // placed between quotes.
            sql += " WHERE  cd.maba = '" + QuoteSql(strMaBA) + "' ";
            sql += "        AND cd.mabn = '" + QuoteSql(strMaBN) + "' ";
            sql += "        AND ( COALESCE(ls.maloaipt, '') != '' ";
            sql += "              " + pthuchien + "";
            sql += "            ) ";
            // Rows with a non-zero xoa are excluded; a null xoa counts as 0 and is kept.
            sql += "        AND COALESCE(cd.xoa, 0) = 0 ";
            // toacon is matched against the caller's comma list after IntegerList rewrites it as
            // bare integers; a null toacon counts as 0, so con "0" keeps rows with no toacon, and
            // con "0,1" keeps both kinds. An empty or non-numeric con throws before any query
            // runs.
            sql += "        AND COALESCE(cd.toacon, 0) IN (" + IntegerList(con) + ") ";
            sql += " ORDER  BY cd.idchidinh ";
            return GetTable(sql);
        }

        //------------------------------------------------------------------------------------------
        public Hashtable htNgayNull()
        {
            // No connection state is touched beyond one read.
            Hashtable htTmp = new Hashtable();
            try
            {
                // Asks the server for one row with two null date columns, so the caller gets a
                // Hashtable whose ngaybd and ngaykt entries come from SQL NULL dates.
                string sql = " SELECT null::date as ngaybd, null::date as ngaykt ";
                htTmp = GetOneRow(sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return htTmp;
        }
        //-------------------------------------------------------------------------------------------------
        public DataTable GetEkip(string pMaEK)
        {
            string tblEkip = "";
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
                tblEkip = oTableName.tbl_c_ekippt;
            else
                tblEkip = oTableName.tbl_s_ekippt;
            string tblNguoi = oTableName.tbl_dmnhanvien;
            string tblCViecPT = oTableName.tbl_dmloaicvpt;
            // Lists every ekippt row for one id, with hoten built as holot, a space and ten, the
            // job text from current.dmcongviecphauthuat matched on loai, and hsphucap as a
            // constant 0. A member missing from the staff table gets a null hoten, since
            // concatenating with null yields null in PostgreSQL.
            string sql = "SELECT ek.*, nv.holot ||' '|| nv.ten as hoten, cv.diengiai as tenloai, 0 as hsphucap " +
                         " FROM " + tblEkip + " ek " +
                         " LEFT JOIN " + tblNguoi + " nv ON nv.manv = ek.manv " +
                         " LEFT JOIN current.dmcongviecphauthuat cv ON cv.macongviec = ek.loai " +
                         " WHERE ek.id = '" + QuoteSql(pMaEK) + "' " +
                         " ORDER BY ek.oid ";
            return GetTable(sql);
        }
        //------------------------------------------------------------------------------------------
        public Hashtable GetPhauThuatBN()
        {
            string tblPhauThuat = "";
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
                tblPhauThuat = oTableName.tbl_c_phauthuat;
            else
                tblPhauThuat = oTableName.tbl_s_phauthuat;
            string tblNhanVien = oTableName.tbl_dmnhanvien;
            string tblST = oTableName.tbl_dmsinhthiet;
            string tblPLPT = oTableName.tbl_dmcls;
            string tblPPDT = oTableName.tbl_dmppdt;
            string tblLPT = oTableName.tbl_dmloaipt;
            string tblPPVC = oTableName.tbl_dmppvc;
            string tblTaiBien = oTableName.tbl_dmtaibien;
            string tblTGTV = oTableName.tbl_dmtgtv;
            // Filters only by the stored record code and resolves codes through left joins: manv1
            // and manv2 each join the staff table under separate aliases to give bacsipt and
            // bacsigm, and the other joins add descriptive text for each coded column plus the
            // machine name and mamay_byt from current.dmmamay. An unmatched code leaves its name
            // null instead of dropping the row.
            string sql = "select pt.*, bs.holot ||' '||bs.ten as bacsipt, bs1.holot ||' '||bs1.ten as bacsigm, " +
                         " ls.tencls, lpt.tenloai, st.diengiai as tenst, pdt.diengiai as tenppdt, vc.diengiai as tenppvc, " +
                         " tb.tentb, tv.diengiai as tentgtv, " +
                         " mm.tenmay as tenmay_byt, mm.mamay_byt " +
                         " from " + tblPhauThuat + " pt " +
                         " left join " + tblNhanVien + " bs on bs.manv = pt.manv1 " +
                         " left join " + tblNhanVien + " bs1 on bs1.manv = pt.manv2 " +
                         " left join " + tblST + " st on st.mast = pt.mast " +
                         " left join " + tblPLPT + " ls on ls.macls = pt.macls " +
                         " left join " + tblPPDT + " pdt on pdt.mappdt = pt.mappdt " +
                         " left join " + tblTaiBien + " tb on tb.matb = pt.matb " +
                         " left join " + tblTGTV + " tv on tv.matgtv = pt.matgtv " +
                         " left join " + tblLPT + " lpt on lpt.maloai = pt.maloai " +
                         " left join " + tblPPVC + " vc on vc.mappvc = pt.mappvc " +
                         " left join current.dmmamay mm on pt.mamay = mm.mamay " +
                         " where pt.maba = '" + QuoteSql(strMaBA) + "'";
            // With only maba in the filter, a record holding several phauthuat rows yields
            // whichever single row GetOneRow keeps.
            return GetOneRow(sql);
        }
        //------------------------------------------------------------------------------------------
        public Hashtable GetPhauThuatBN(string pMaEK, string pMaBN, string pMaBA, string pMaCLS)
        {
            string tblPhauThuat = "";
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
                tblPhauThuat = oTableName.tbl_c_phauthuat;
            else
                tblPhauThuat = oTableName.tbl_s_phauthuat;
            string tblNhanVien = oTableName.tbl_dmnhanvien;
            string tblST = oTableName.tbl_dmsinhthiet;
            string tblPLPT = oTableName.tbl_dmcls;
            string tblPPDT = oTableName.tbl_dmppdt;
            string tblLPT = oTableName.tbl_dmloaipt;
            string tblPPVC = oTableName.tbl_dmppvc;
            string tblTaiBien = oTableName.tbl_dmtaibien;
            string tblTGTV = oTableName.tbl_dmtgtv;
            // Same joins as the parameterless version, narrowed to one row by record, id, patient
            // and macls. The id is the ekip id passed as pMaEK, the same value Insert writes to
            // phauthuat.id and ekippt.id; path, the diagnosis-code columns, nhommau and rh are
            // listed again after pt.*.
            string sql = "select pt.*, bs.holot ||' '||bs.ten as bacsipt, bs1.holot ||' '||bs1.ten as bacsigm, "+
                         " ls.tencls, lpt.tenloai, st.diengiai as tenst, pdt.diengiai as tenppdt, vc.diengiai as tenppvc,  "+
                         " tb.tentb, tv.diengiai as tentgtv, pt.path, pt.maicdpt, pt.maicdps, pt.kqcdoanpt, pt.kqcdoanps, pt.nhommau, pt.rh, "+
                         " mm.tenmay as tenmay_byt, mm.mamay_byt "+
                         " from " + tblPhauThuat + " pt "+
                         " left join " + tblNhanVien + " bs on bs.manv = pt.manv1 "+
                         " left join " + tblNhanVien + " bs1 on bs1.manv = pt.manv2 "+
                         " left join " + tblST + " st on st.mast = pt.mast "+
                         " left join " + tblPLPT + " ls on ls.macls = pt.macls "+
                         " left join " + tblPPDT + " pdt on pdt.mappdt = pt.mappdt "+
                         " left join " + tblTaiBien + " tb on tb.matb = pt.matb "+
                         " left join " + tblTGTV + " tv on tv.matgtv = pt.matgtv "+
                         " left join " + tblLPT + " lpt on lpt.maloai = pt.maloai "+
                         " left join " + tblPPVC + " vc on vc.mappvc = pt.mappvc " +
                         " LEFT JOIN current.dmmamay mm ON pt.mamay = mm.mamay " +
                         " where pt.maba = '" + QuoteSql(pMaBA) + "' AND id = '" + QuoteSql(pMaEK) + "' AND pt.mabn = '" + QuoteSql(pMaBN) + "' AND pt.macls = '" + QuoteSql(pMaCLS) + "'";
            return GetOneRow(sql);
        }
        //---------------------------------------------------------------------------------------
        public void Insert(string pMaBN, string pMaBA, string pMaKB,
            string  pMaPT, object pLoaiPT, string  pMaST,
            DateTime pNgayBD, DateTime pNgayKT,
            string  pMaICD, string  pKQCDoan,
            string  pMaICDT, string  pKQCDoanT,
            string  pMaICDS, string  pKQCDoanS,
            int pTinhHinhPT, string  pMaPPVC, string  pMaBSPT, string  pMaBSVC,
            string  pViTri, string  pLuocDo, string  pDanLuu, string  pBac,
            object pNgayRC, object pNgayCC, string  pKhac, string  pTrinhTu,
            string pMaEkip, string pMaTB, string pMaTGTV,
            DateTime pNgayKCB, 
            string pPath,
            string pICDPT, string pICDPS, string pKQCDPT, string pKQCDPS, string pNhomMau,
            string pRh, DataTable dtEK, string pMaMay, string pThangKT, string pNamKT, string pGhiChu)
        {
            // The phauthuat and chidinhcls tables follow the same CheckKetChuyen answer, so the
            // new row and the designation it marks come from the same set of tables.
            string tblPhauThuat = "", tblChiDinh = "";
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                tblPhauThuat = oTableName.tbl_c_phauthuat;
                tblChiDinh = oTableName.tbl_c_chidinhcls;
            }
            else
            {
                tblPhauThuat = oTableName.tbl_s_phauthuat;
                tblChiDinh = oTableName.tbl_s_chidinhcls;
            }
            // One transaction covers three steps: insert the phauthuat row, mark the matching
            // designation with dalappttt = 1 and the ekip id, then insert the ekip rows from dtEK;
            // a failure in any step undoes all three.
            try
            {
                // The new transaction replaces whatever the shared trans field held before.
                trans = bsConn.BeginTransaction();
                // pMaEkip goes into phauthuat.id; the same value links this row to its ekippt rows
                // and to the designation updated next, and is the key Update, Delete and GetEkip
                // look up by.
                string sql = "insert into " + tblPhauThuat +
                             "(madv, mabn,maba,makb,macls, mast, ngaygiobd, ngaygiokt, maicd, kqcdoan, maicdt, kqcdoant, maicds, kqcdoans, tinhhinhpt, maloai, mappvc, vitri, luocdo, danluu, bac, ngayrutchi, ngaycatchi, khac, trinhtu, manv1, manv2, taikhoan, tenmay, mahsba, id, matb, matgtv, thangkt, namkt, path,maicdpt,maicdps,kqcdoanpt,kqcdoanps,nhommau,rh, mamay, ghichu )  "+
                             "values (:madv, :mabn,:maba,:makb,:macls, :mast, :ngaygiobd, :ngaygiokt,  "+
                             ":maicd, :kqcdoan, :maicdt, :kqcdoant, :maicds, :kqcdoans, :tinhhinhpt, :maloai, :mappvc, :vitri, :luocdo, :danluu, :bac, :ngayrutchi, :ngaycatchi, :khac, :trinhtu, :manv1, :manv2, :taikhoan, :tenmay, :mahsba, :id, :matb, :matgtv, :thangkt, :namkt, :path, :maicdpt, :maicdps, :kqcdoanpt, :kqcdoanps, :nhommau, :rh, :mamay, :ghichu ) ";
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                // madv comes from the constructor rather than a parameter, as do taikhoan, tenmay
                // and mahsba further down.
                cmd.Parameters.Add(":madv", NpgsqlDbType.Varchar).Value = strMaDV;
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":macls", NpgsqlDbType.Varchar).Value = pMaPT;
                cmd.Parameters.Add(":mast", NpgsqlDbType.Varchar).Value = pMaST;
                cmd.Parameters.Add(":ngaygiobd", NpgsqlDbType.Timestamp).Value = pNgayBD;
                cmd.Parameters.Add(":ngaygiokt", NpgsqlDbType.Timestamp).Value = pNgayKT;
                cmd.Parameters.Add(":maicd", NpgsqlDbType.Varchar).Value = pMaICD;
                cmd.Parameters.Add(":kqcdoan", NpgsqlDbType.Varchar).Value = pKQCDoan;
                cmd.Parameters.Add(":maicdt", NpgsqlDbType.Varchar).Value = pMaICDT;
                cmd.Parameters.Add(":kqcdoant", NpgsqlDbType.Varchar).Value = pKQCDoanT;
                cmd.Parameters.Add(":maicds", NpgsqlDbType.Varchar).Value = pMaICDS;
                cmd.Parameters.Add(":kqcdoans", NpgsqlDbType.Varchar).Value = pKQCDoanS;
                cmd.Parameters.Add(":tinhhinhpt", NpgsqlDbType.Integer).Value = pTinhHinhPT;
                // pLoaiPT is an object bound as Varchar, so a caller may pass either a string or
                // DBNull.Value, which stores NULL.
                cmd.Parameters.Add(":maloai", NpgsqlDbType.Varchar).Value = pLoaiPT;
                cmd.Parameters.Add(":mappvc", NpgsqlDbType.Varchar).Value = pMaPPVC;
                cmd.Parameters.Add(":vitri", NpgsqlDbType.Varchar).Value = pViTri;
                cmd.Parameters.Add(":luocdo", NpgsqlDbType.Varchar).Value = pLuocDo;
                cmd.Parameters.Add(":danluu", NpgsqlDbType.Varchar).Value = pDanLuu;
                cmd.Parameters.Add(":bac", NpgsqlDbType.Varchar).Value = pBac;
                // The two object-typed dates accept a DateTime or DBNull.Value; the latter stores
                // NULL in ngayrutchi or ngaycatchi.
                cmd.Parameters.Add(":ngayrutchi", NpgsqlDbType.Date).Value = pNgayRC;
                cmd.Parameters.Add(":ngaycatchi", NpgsqlDbType.Date).Value = pNgayCC;
                cmd.Parameters.Add(":khac", NpgsqlDbType.Varchar).Value = pKhac;
                cmd.Parameters.Add(":trinhtu", NpgsqlDbType.Varchar).Value = pTrinhTu;
                cmd.Parameters.Add(":manv1", NpgsqlDbType.Varchar).Value = pMaBSPT;
                cmd.Parameters.Add(":manv2", NpgsqlDbType.Varchar).Value = pMaBSVC;
                cmd.Parameters.Add(":taikhoan", NpgsqlDbType.Varchar).Value = strTaiKhoan;
                cmd.Parameters.Add(":tenmay", NpgsqlDbType.Varchar).Value = strTenMay;
                cmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = strMaHSBA;
                cmd.Parameters.Add(":id", NpgsqlDbType.Varchar).Value = pMaEkip;
                cmd.Parameters.Add(":matb", NpgsqlDbType.Varchar).Value = pMaTB;
                cmd.Parameters.Add(":matgtv", NpgsqlDbType.Varchar).Value = pMaTGTV;
                cmd.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = pThangKT;
                cmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = pNamKT;
                cmd.Parameters.Add(":path", NpgsqlDbType.Varchar).Value = pPath;
                cmd.Parameters.Add(":maicdpt", NpgsqlDbType.Varchar).Value = pICDPT;
                cmd.Parameters.Add(":maicdps", NpgsqlDbType.Varchar).Value = pICDPS;
                cmd.Parameters.Add(":kqcdoanpt", NpgsqlDbType.Varchar).Value = pKQCDPT;
                cmd.Parameters.Add(":kqcdoanps", NpgsqlDbType.Varchar).Value = pKQCDPS;
                cmd.Parameters.Add(":nhommau", NpgsqlDbType.Varchar).Value = pNhomMau;
                cmd.Parameters.Add(":rh", NpgsqlDbType.Varchar).Value = pRh;
                cmd.Parameters.Add(":mamay", NpgsqlDbType.Varchar).Value = pMaMay;
                cmd.Parameters.Add(":ghichu", NpgsqlDbType.Varchar).Value = pGhiChu;
                // Assigning trans makes the insert part of the transaction the catch block rolls
                // back.
                cmd.Transaction = trans;
                cmd.ExecuteNonQuery();
                // Marks every designation with this mabn, maba, makb, macls and ngaykcb as linked
                // to pMaEkip; if none matches, nothing changes and the insert still commits.
                string sql2 = "update " + tblChiDinh +
                             " set  dalappttt = 1, " +
                             "  id = :id " +
                             " where mabn = :mabn AND maba = :maba AND makb = :makb AND macls = :macls AND ngaykcb = :ngaykcb";
                NpgsqlCommand cmd2 = new NpgsqlCommand(sql2, bsConn);
                cmd2.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd2.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd2.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd2.Parameters.Add(":macls", NpgsqlDbType.Varchar).Value = pMaPT;
                cmd2.Parameters.Add(":id", NpgsqlDbType.Varchar).Value = pMaEkip;
                // ngaykcb is compared with equality against a Timestamp parameter, so any
                // difference in time of day from the stored value misses the row.
                cmd2.Parameters.Add(":ngaykcb", NpgsqlDbType.Timestamp).Value = pNgayKCB;
                cmd2.Transaction = trans;
                cmd2.ExecuteNonQuery();
                // Ekip rows are inserted from dtEK's own mabn, maba, makb and id columns, not from
                // the arguments above, so the caller must fill those with the same values for
                // GetEkip and Delete to find them under pMaEkip.
                AddEkip(dtEK, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                // Rolls back every step taken so far and rethrows the same exception object.
                trans.Rollback();
                throw ex;
            }
        }
        /// <summary>
        /// Does what Insert does, then writes pNgayKT into ngaykq of the one designation named by
        /// pIDChiDinh, records that change through ClsOtherMethods.GhiNhatKy, and inserts the ekip
        /// rows itself, all under one transaction. pUsername and pTenMay go only to the log call;
        /// the phauthuat row still takes taikhoan and tenmay from the constructor.
        /// </summary>
        public void Insert_LayLaiPT(string pMaBN, string pMaBA, string pMaKB,
            string pMaPT, object pLoaiPT, string pMaST,
            DateTime pNgayBD, DateTime pNgayKT,
            string pMaICD, string pKQCDoan,
            string pMaICDT, string pKQCDoanT,
            string pMaICDS, string pKQCDoanS,
            int pTinhHinhPT, string pMaPPVC, string pMaBSPT, string pMaBSVC,
            string pViTri, string pLuocDo, string pDanLuu, string pBac,
            object pNgayRC, object pNgayCC, string pKhac, string pTrinhTu,
            string pMaEkip, string pMaTB, string pMaTGTV,
            DateTime pNgayKCB,
            string pPath,
            string pICDPT, string pICDPS, string pKQCDPT, string pKQCDPS, string pNhomMau,
            string pRh, string pIDChiDinh, string pUsername, string pTenMay, DataTable pDataEkip, string pMaMay, string pThangKT, string pNamKT, string pGhiChu)
        {
            string tblPhauThuat = "", tblChiDinh = "";
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                tblPhauThuat = oTableName.tbl_c_phauthuat;
                tblChiDinh = oTableName.tbl_c_chidinhcls;
            }
            else
            {
                tblPhauThuat = oTableName.tbl_s_phauthuat;
                tblChiDinh = oTableName.tbl_s_chidinhcls;
            }
            try
            {
                // This transaction is handed to the insert, both designation updates, the log call
                // and each ekip insert.
                trans = bsConn.BeginTransaction();
                //-------------------------------------------------------------
                string sql = "insert into " + tblPhauThuat +
                             "(madv, mabn,maba,makb,macls, mast, ngaygiobd, ngaygiokt, maicd, kqcdoan, maicdt, kqcdoant, maicds, kqcdoans, tinhhinhpt, maloai, mappvc, vitri, luocdo, danluu, bac, ngayrutchi, ngaycatchi, khac, trinhtu, manv1, manv2, taikhoan, tenmay, mahsba, id, matb, matgtv, thangkt, namkt, path,maicdpt,maicdps,kqcdoanpt,kqcdoanps,nhommau,rh, mamay, ghichu )  "+
                             "values (:madv, :mabn,:maba,:makb,:macls, :mast, :ngaygiobd, :ngaygiokt,  "+
                             ":maicd, :kqcdoan, :maicdt, :kqcdoant, :maicds, :kqcdoans, :tinhhinhpt, :maloai, :mappvc, :vitri, :luocdo, :danluu, :bac, :ngayrutchi, :ngaycatchi, :khac, :trinhtu, :manv1, :manv2, :taikhoan, :tenmay, :mahsba, :id, :matb, :matgtv, :thangkt, :namkt, :path, :maicdpt, :maicdps, :kqcdoanpt, :kqcdoanps, :nhommau, :rh, :mamay, :ghichu) ";
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(":madv", NpgsqlDbType.Varchar).Value = strMaDV;
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":macls", NpgsqlDbType.Varchar).Value = pMaPT;
                cmd.Parameters.Add(":mast", NpgsqlDbType.Varchar).Value = pMaST;
                cmd.Parameters.Add(":ngaygiobd", NpgsqlDbType.Timestamp).Value = pNgayBD;
                cmd.Parameters.Add(":ngaygiokt", NpgsqlDbType.Timestamp).Value = pNgayKT;
                cmd.Parameters.Add(":maicd", NpgsqlDbType.Varchar).Value = pMaICD;
                cmd.Parameters.Add(":kqcdoan", NpgsqlDbType.Varchar).Value = pKQCDoan;
                cmd.Parameters.Add(":maicdt", NpgsqlDbType.Varchar).Value = pMaICDT;
                cmd.Parameters.Add(":kqcdoant", NpgsqlDbType.Varchar).Value = pKQCDoanT;
                cmd.Parameters.Add(":maicds", NpgsqlDbType.Varchar).Value = pMaICDS;
                cmd.Parameters.Add(":kqcdoans", NpgsqlDbType.Varchar).Value = pKQCDoanS;
                cmd.Parameters.Add(":tinhhinhpt", NpgsqlDbType.Integer).Value = pTinhHinhPT;
                cmd.Parameters.Add(":maloai", NpgsqlDbType.Varchar).Value = pLoaiPT;
                cmd.Parameters.Add(":mappvc", NpgsqlDbType.Varchar).Value = pMaPPVC;
                cmd.Parameters.Add(":vitri", NpgsqlDbType.Varchar).Value = pViTri;
                cmd.Parameters.Add(":luocdo", NpgsqlDbType.Varchar).Value = pLuocDo;
                cmd.Parameters.Add(":danluu", NpgsqlDbType.Varchar).Value = pDanLuu;
                cmd.Parameters.Add(":bac", NpgsqlDbType.Varchar).Value = pBac;
                cmd.Parameters.Add(":ngayrutchi", NpgsqlDbType.Date).Value = pNgayRC;
                cmd.Parameters.Add(":ngaycatchi", NpgsqlDbType.Date).Value = pNgayCC;
                cmd.Parameters.Add(":khac", NpgsqlDbType.Varchar).Value = pKhac;
                cmd.Parameters.Add(":trinhtu", NpgsqlDbType.Varchar).Value = pTrinhTu;
                cmd.Parameters.Add(":manv1", NpgsqlDbType.Varchar).Value = pMaBSPT;
                cmd.Parameters.Add(":manv2", NpgsqlDbType.Varchar).Value = pMaBSVC;
                cmd.Parameters.Add(":taikhoan", NpgsqlDbType.Varchar).Value = strTaiKhoan;
                cmd.Parameters.Add(":tenmay", NpgsqlDbType.Varchar).Value = strTenMay;
                cmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = strMaHSBA;
                cmd.Parameters.Add(":id", NpgsqlDbType.Varchar).Value = pMaEkip;
                cmd.Parameters.Add(":matb", NpgsqlDbType.Varchar).Value = pMaTB;
                cmd.Parameters.Add(":matgtv", NpgsqlDbType.Varchar).Value = pMaTGTV;
                cmd.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = pThangKT;
                cmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = pNamKT;
                cmd.Parameters.Add(":path", NpgsqlDbType.Varchar).Value = pPath;
                cmd.Parameters.Add(":maicdpt", NpgsqlDbType.Varchar).Value = pICDPT;
                cmd.Parameters.Add(":maicdps", NpgsqlDbType.Varchar).Value = pICDPS;
                cmd.Parameters.Add(":kqcdoanpt", NpgsqlDbType.Varchar).Value = pKQCDPT;
                cmd.Parameters.Add(":kqcdoanps", NpgsqlDbType.Varchar).Value = pKQCDPS;
                cmd.Parameters.Add(":nhommau", NpgsqlDbType.Varchar).Value = pNhomMau;
                cmd.Parameters.Add(":rh", NpgsqlDbType.Varchar).Value = pRh;
                cmd.Parameters.Add(":mamay", NpgsqlDbType.Varchar).Value = pMaMay;
                cmd.Parameters.Add(":ghichu", NpgsqlDbType.Varchar).Value = pGhiChu;
                cmd.Transaction = trans;
                cmd.ExecuteNonQuery();

                //-------------------------------------------------------------
                string sql2 = "update " + tblChiDinh +
                             " set  dalappttt = 1, " +
                             "  id = :id " +
                             " where mabn = :mabn AND maba = :maba AND makb = :makb AND macls = :macls AND ngaykcb = :ngaykcb";
                NpgsqlCommand cmd2 = new NpgsqlCommand(sql2, bsConn);
                cmd2.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd2.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd2.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd2.Parameters.Add(":macls", NpgsqlDbType.Varchar).Value = pMaPT;
                cmd2.Parameters.Add(":id", NpgsqlDbType.Varchar).Value = pMaEkip;
                cmd2.Parameters.Add(":ngaykcb", NpgsqlDbType.Timestamp).Value = pNgayKCB;
                cmd2.Transaction = trans;
                cmd2.ExecuteNonQuery();
                //-------------------------------------------------------------
                var sqlCD = "";
                var contentLog = "";
                // This statement always targets current.chidinhcls, whichever table the
                // CheckKetChuyen choice picked, and narrows to one designation by idchidinh on top
                // of the keys used in the previous update.
                sqlCD = "" +
                        " UPDATE current.chidinhcls SET ngaykq = :ngaykq " +
                        " WHERE macls = :macls " +
                        "    AND mabn = :mabn " +
                        "    AND maba = :maba " +
                        "    AND makb = :makb " +
                        "    AND idchidinh = :idchidinh " +
                        "    AND ngaykcb = :ngaykcb " +
                        "";
                sqlCD = sqlCD ?? "";
                // The log text joins the designation id, macls and pNgayKT formatted by the
                // current culture's ToString; the same text is passed to GhiNhatKy in two argument
                // positions.
                contentLog = "Cập nhật ngày giường kết quả " + pIDChiDinh + " " + pMaPT + " <--" + pNgayKT.ToString();
                var cmd3 = new NpgsqlCommand(sqlCD, bsConn);
                // ngaykq receives the end time given to the phauthuat row, so after commit the
                // designation's ngaykq equals the row's ngaygiokt.
                cmd3.Parameters.AddWithValue("ngaykq", pNgayKT);
                cmd3.Parameters.AddWithValue("macls", pMaPT);
                cmd3.Parameters.AddWithValue("mabn", pMaBN);
                cmd3.Parameters.AddWithValue("maba", pMaBA);
                cmd3.Parameters.AddWithValue("makb", pMaKB);
                cmd3.Parameters.AddWithValue("idchidinh", pIDChiDinh);
                cmd3.Parameters.AddWithValue("ngaykcb", pNgayKCB);
                cmd3.Transaction = trans;
                cmd3.ExecuteNonQuery();

                //-------------------------------------------------------------
                //--ghi nhật ký
                ClsOtherMethods.GhiNhatKy(pUsername, pTenMay, contentLog, "Cập nhật kết quả ngày giường", "10", contentLog, trans);

                //-------------------------------------------------------------
                var sqlEkip = "";
                // Ekip rows go straight to current.ekippt, not to the table AddEkip would pick,
                // and take mabn, maba, makb and id from the arguments rather than from each row,
                // with noitru fixed at 1.
                sqlEkip += " insert into current.ekippt (mabn, makb, maba, id, manv, loai, maloai, thangkt, namkt, phauthuat, noitru ) ";
                sqlEkip += "   values (:mabn, :makb, :maba, :id, :manv, :loai, :maloai, :thangkt, :namkt, :phauthuat, :noitru) ";
                // An empty pDataEkip inserts no members and the rest still commits; the table must
                // have manv, loai, maloai, thangkt, namkt and phauthuat columns, or the indexer
                // throws and everything rolls back.
                foreach (DataRow dr in pDataEkip.Rows)
                {
                    NpgsqlCommand cmdEkip = new NpgsqlCommand(sqlEkip, bsConn);
                    cmdEkip.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                    cmdEkip.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                    cmdEkip.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                    cmdEkip.Parameters.Add(":id", NpgsqlDbType.Varchar).Value = pMaEkip;
                    // A DataRow reports an empty cell as DBNull, whose ToString returns an empty
                    // string, so missing values are stored as empty strings rather than NULL.
                    cmdEkip.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = dr["manv"]?.ToString() ?? "";
                    cmdEkip.Parameters.Add(":loai", NpgsqlDbType.Varchar).Value = dr["loai"]?.ToString() ?? "";
                    cmdEkip.Parameters.Add(":maloai", NpgsqlDbType.Varchar).Value = dr["maloai"]?.ToString() ?? "";
                    cmdEkip.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = dr["thangkt"]?.ToString() ?? "";
                    cmdEkip.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = dr["namkt"]?.ToString() ?? "";
                    cmdEkip.Parameters.Add(":phauthuat", NpgsqlDbType.Numeric).Value = dr["phauthuat"]?.ToString() ?? "";
                    cmdEkip.Parameters.Add(":noitru", NpgsqlDbType.Numeric).Value = 1;
                    cmdEkip.Transaction = trans;
                    cmdEkip.ExecuteNonQuery();
                }

                //-------------------------------------------------------------
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }
        //---------------------------------------------------------------
        public void Update(string pMaBN, string pMaBA, string pMaKB,
                           string pMaPT, object pLoaiPT, string pMaST,
                           DateTime pNgayBD, DateTime pNgayKT,
                           string pMaICD, string pKQCDoan,
                           string pMaICDT, string pKQCDoanT,
                           string pMaICDS, string pKQCDoanS,
                           int pTinhHinhPT, string pMaPPVC, string pMaBSPT, string pMaBSVC,
                           string pViTri, string pLuocDo, string pDanLuu, string pBac,
                           object pNgayRC, object pNgayCC, string pKhac, string pTrinhTu,
                           string pMaEkip, string pMaTB, string pMaTGTV,
                           string pPath, string pICDPT, string pICDPS, string pKQCDPT, 
                           string pKQCDPS, string pNhomMau,
                           string pRh, DataTable dtEkip, string pMaMay, string pThangKT, string pNamKT, string pGhiChu)
        {
            string tblPhauThuat = "";
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
                tblPhauThuat = oTableName.tbl_c_phauthuat;
            else
                tblPhauThuat = oTableName.tbl_s_phauthuat;
            try
            {
                trans = bsConn.BeginTransaction();
                // Rewrites every listed column of the row found by mabn, maba, makb and id; madv
                // and id themselves stay as they were, and no chidinhcls row is touched.
                string sql = "update " + tblPhauThuat +
                             " set  macls = :macls, " +
                             "  mast = :mast, " +
                             "  ngaygiobd = :ngaygiobd, " +
                             "  ngaygiokt = :ngaygiokt, " +
                             "  maicd = :maicd, " +
                             "  kqcdoan = :kqcdoan, " +
                             "  maicdt = :maicdt, " +
                             "  kqcdoant = :kqcdoant, " +
                             "  maicds = :maicds, " +
                             "  kqcdoans = :kqcdoans, " +
                             "  tinhhinhpt = :tinhhinhpt, " +
                             "  maloai = :maloai, " +
                             "  mappvc = :mappvc, " +
                             "  vitri = :vitri, " +
                             "  luocdo = :luocdo, " +
                             "  danluu = :danluu, " +
                             "  bac = :bac, " +
                             "  ngayrutchi = :ngayrutchi, " +
                             "  ngaycatchi = :ngaycatchi, " +
                             "  khac = :khac, " +
                             "  trinhtu = :trinhtu, " +
                             "  manv1 = :manv1, " +
                             "  manv2 = :manv2, " +
                             "  mahsba = :mahsba, " +
                             "  matb = :matb, " +
                             "  matgtv = :matgtv, " +
                             "  taikhoan = :taikhoan, " +
                             "  tenmay = :tenmay, " +
                             "  path = :path, " +
                             "  thangkt = :thangkt, " +
                             "  namkt = :namkt, " +
                             "  maicdpt = :maicdpt, " +
                             "  maicdps = :maicdps, " +
                             "  kqcdoanpt = :kqcdoanpt, " +
                             "  kqcdoanps = :kqcdoanps, " +
                             "  nhommau = :nhommau, " +
                             "  rh = :rh, " +
                             "  mamay = :mamay, " +
                             "  ghichu = :ghichu " +
                             " where mabn = :mabn AND maba = :maba and makb = :makb and id = :id";
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":macls", NpgsqlDbType.Varchar).Value = pMaPT;
                cmd.Parameters.Add(":mast", NpgsqlDbType.Varchar).Value = pMaST;
                cmd.Parameters.Add(":ngaygiobd", NpgsqlDbType.Timestamp).Value = pNgayBD;
                cmd.Parameters.Add(":ngaygiokt", NpgsqlDbType.Timestamp).Value = pNgayKT;
                cmd.Parameters.Add(":maicd", NpgsqlDbType.Varchar).Value = pMaICD;
                cmd.Parameters.Add(":kqcdoan", NpgsqlDbType.Varchar).Value = pKQCDoan;
                cmd.Parameters.Add(":maicdt", NpgsqlDbType.Varchar).Value = pMaICDT;
                cmd.Parameters.Add(":kqcdoant", NpgsqlDbType.Varchar).Value = pKQCDoanT;
                cmd.Parameters.Add(":maicds", NpgsqlDbType.Varchar).Value = pMaICDS;
                cmd.Parameters.Add(":kqcdoans", NpgsqlDbType.Varchar).Value = pKQCDoanS;
                cmd.Parameters.Add(":tinhhinhpt", NpgsqlDbType.Integer).Value = pTinhHinhPT;
                cmd.Parameters.Add(":maloai", NpgsqlDbType.Varchar).Value = pLoaiPT;
                cmd.Parameters.Add(":mappvc", NpgsqlDbType.Varchar).Value = pMaPPVC;
                cmd.Parameters.Add(":vitri", NpgsqlDbType.Varchar).Value = pViTri;
                cmd.Parameters.Add(":luocdo", NpgsqlDbType.Varchar).Value = pLuocDo;
                cmd.Parameters.Add(":danluu", NpgsqlDbType.Varchar).Value = pDanLuu;
                cmd.Parameters.Add(":bac", NpgsqlDbType.Varchar).Value = pBac;
                cmd.Parameters.Add(":ngayrutchi", NpgsqlDbType.Date).Value = pNgayRC;
                cmd.Parameters.Add(":ngaycatchi", NpgsqlDbType.Date).Value = pNgayCC;
                cmd.Parameters.Add(":khac", NpgsqlDbType.Varchar).Value = pKhac;
                cmd.Parameters.Add(":trinhtu", NpgsqlDbType.Varchar).Value = pTrinhTu;
                cmd.Parameters.Add(":manv1", NpgsqlDbType.Varchar).Value = pMaBSPT;
                cmd.Parameters.Add(":manv2", NpgsqlDbType.Varchar).Value = pMaBSVC;
                cmd.Parameters.Add(":taikhoan", NpgsqlDbType.Varchar).Value = strTaiKhoan;
                cmd.Parameters.Add(":tenmay", NpgsqlDbType.Varchar).Value = strTenMay;
                cmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = strMaHSBA;
                cmd.Parameters.Add(":id", NpgsqlDbType.Varchar).Value = pMaEkip;
                cmd.Parameters.Add(":matb", NpgsqlDbType.Varchar).Value = pMaTB;
                cmd.Parameters.Add(":matgtv", NpgsqlDbType.Varchar).Value = pMaTGTV;                
                cmd.Parameters.Add(":path", NpgsqlDbType.Varchar).Value = pPath;
                cmd.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = pThangKT;
                cmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = pNamKT;
                cmd.Parameters.Add(":maicdpt", NpgsqlDbType.Varchar).Value = pICDPT;
                cmd.Parameters.Add(":maicdps", NpgsqlDbType.Varchar).Value = pICDPS;
                cmd.Parameters.Add(":kqcdoanpt", NpgsqlDbType.Varchar).Value = pKQCDPT;
                cmd.Parameters.Add(":kqcdoanps", NpgsqlDbType.Varchar).Value = pKQCDPS;
                cmd.Parameters.Add(":nhommau", NpgsqlDbType.Varchar).Value = pNhomMau;
                cmd.Parameters.Add(":rh", NpgsqlDbType.Varchar).Value = pRh;
                cmd.Parameters.Add(":mamay", NpgsqlDbType.Varchar).Value = pMaMay;
                cmd.Parameters.Add(":ghichu", NpgsqlDbType.Varchar).Value = pGhiChu;
                cmd.Transaction = trans;
                cmd.ExecuteNonQuery();
                // The team is replaced wholesale: every ekip row with this id is deleted, then
                // dtEkip is inserted, both inside trans. Reversing the two calls would delete the
                // freshly inserted members too, and dropping the delete would leave the old
                // members alongside the new ones.
                DelAllEkip(pMaEkip, trans);
                AddEkip(dtEkip, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        //-------------------------------------------------------------
        public void Delete(string pMaBN, string pMaBA, string pMaKB, string pMaEkip, string pMaPT, DateTime pNgayKCB)
        {
            string tblPhauThuat = "", tblEkip = "", tblChiDinh = "";
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                tblPhauThuat = oTableName.tbl_c_phauthuat;
                tblEkip = oTableName.tbl_c_ekippt;
                tblChiDinh = oTableName.tbl_c_chidinhcls;
            }
            else
            {
                tblPhauThuat = oTableName.tbl_s_phauthuat;
                tblEkip = oTableName.tbl_s_ekippt;
                tblChiDinh = oTableName.tbl_s_chidinhcls;
            }
            try
            {
                // Runs three statements without a transaction object: remove the phauthuat row,
                // remove every ekip row under the id, then unlink the designation.
                string sql = " delete from " + tblPhauThuat + " where mabn = :mabn AND maba = :maba and makb = :makb and id = :id";
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":id", NpgsqlDbType.Varchar).Value = pMaEkip;
                cmd.ExecuteNonQuery();
                // Ekip rows are matched by id alone, so every member stored under pMaEkip goes,
                // whatever their patient or record columns say.
                string sqlDelEkip = " delete from " + tblEkip + " where id = :id ";
                NpgsqlCommand cmdDelEkip = new NpgsqlCommand(sqlDelEkip, bsConn);
                cmdDelEkip.Parameters.Add(":id", NpgsqlDbType.Varchar).Value = pMaEkip;
                cmdDelEkip.ExecuteNonQuery();

                // Resets only the designation still linked to pMaEkip, clearing dalappttt and dath
                // and emptying id; this undoes Insert's link, so GetChiDinhPhauThuat reports dath
                // 0 for it again.
                string sql2 = "update " + tblChiDinh +
                             " set  dalappttt = 0, " +
                             "  dath = 0, " +
                             "  id = ''" +
                             " where mabn = :mabn AND maba = :maba AND makb = :makb AND macls = :macls AND ngaykcb = :ngaykcb AND id = :id";
                NpgsqlCommand cmd2 = new NpgsqlCommand(sql2, bsConn);
                cmd2.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd2.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd2.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd2.Parameters.Add(":macls", NpgsqlDbType.Varchar).Value = pMaPT;
                cmd2.Parameters.Add(":ngaykcb", NpgsqlDbType.Timestamp).Value = pNgayKCB;
                cmd2.Parameters.Add(":id", NpgsqlDbType.Varchar).Value = pMaEkip;
                cmd2.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        //-------------------------------------------
        public void AddEkip(string pMaBN, string pMaBA, string pMaKB, string pMaEkip, string pMaNV, string pCongViec, string pMaLoai, int pPhauThuat, int pNoiTru, string pThangNam)
        {
            string tblEkip = "";
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
                tblEkip = oTableName.tbl_c_ekippt;
            else
                tblEkip = oTableName.tbl_s_ekippt;
            try
            {
                // Inserts one member without a transaction, so the row stands on its own once the
                // statement succeeds.
                string sql = "insert into " + tblEkip +
                             "(mabn, makb, maba, id, manv, loai, maloai, thangkt, namkt, phauthuat, noitru ) " +
                             " values (:mabn, :makb, :maba, :id, :manv, :loai, :maloai, :thangkt, :namkt, :phauthuat, :noitru) ";
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":id", NpgsqlDbType.Varchar).Value = pMaEkip;
                cmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":loai", NpgsqlDbType.Varchar).Value = pCongViec;
                cmd.Parameters.Add(":maloai", NpgsqlDbType.Varchar).Value = pMaLoai;
                // pThangNam is cut at fixed positions: characters 0 to 1 give thangkt and 3 to 6
                // give namkt, skipping the separator. Example: "12/3456" gives "12" and "3456"; a
                // string under seven characters throws ArgumentOutOfRangeException and null throws
                // NullReferenceException.
                cmd.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = pThangNam.Substring(0, 2);
                cmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = pThangNam.Substring(3, 4);
                cmd.Parameters.Add(":phauthuat", NpgsqlDbType.Numeric).Value = pPhauThuat;
                cmd.Parameters.Add(":noitru", NpgsqlDbType.Numeric).Value = pNoiTru;
                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        //--------------------------------------------------
        public void AddEkip(DataTable dtEK, NpgsqlTransaction ptrans)
        {
            string tblEkip = "";
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
                tblEkip = oTableName.tbl_c_ekippt;
            else
                tblEkip = oTableName.tbl_s_ekippt;
            try
            {

                // Inserts one row per DataRow, reading all eleven columns by name from the row
                // itself; a missing column throws ArgumentException from the indexer, and an empty
                // table inserts nothing.
                foreach (DataRow apRow in dtEK.Rows)
                {
                    string sql = "insert into " + tblEkip +
                                 "(mabn, makb, maba, id, manv, loai, maloai, thangkt, namkt, phauthuat, noitru ) " +
                                 " values (:mabn, :makb, :maba, :id, :manv, :loai, :maloai, :thangkt, :namkt, :phauthuat, :noitru) ";
                    NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                    // AddWithValue infers each parameter's database type from the cell's .NET
                    // type, and a DBNull cell writes NULL.
                    cmd.Parameters.AddWithValue(":mabn", apRow["mabn"]);
                    cmd.Parameters.AddWithValue(":maba", apRow["maba"]);
                    cmd.Parameters.AddWithValue(":makb", apRow["makb"]);
                    cmd.Parameters.AddWithValue(":id", apRow["id"]);
                    cmd.Parameters.AddWithValue(":manv", apRow["manv"]);
                    cmd.Parameters.AddWithValue(":loai", apRow["loai"]);
                    cmd.Parameters.AddWithValue(":maloai", apRow["maloai"]);
                    cmd.Parameters.AddWithValue(":thangkt", apRow["thangkt"]);
                    cmd.Parameters.AddWithValue(":namkt", apRow["namkt"]);
                    cmd.Parameters.AddWithValue(":phauthuat", apRow["phauthuat"]);
                    cmd.Parameters.AddWithValue(":noitru", apRow["noitru"]);
                    // Enlisting in ptrans lets the caller's commit or rollback cover these
                    // inserts, which is how Insert and Update keep the team in step with the main
                    // row.
                    cmd.Transaction = ptrans;
                    cmd.ExecuteNonQuery();
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        //------------------------------------
        public void DelAllEkip(string pMaEkip)
        {
            string tblEkip = "";
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
                tblEkip = oTableName.tbl_c_ekippt;
            else
                tblEkip = oTableName.tbl_s_ekippt;
            try
            {
                // Deletes every member stored under the id without a transaction object; an id
                // with no rows deletes nothing and raises no error.
                string sql = " delete from " + tblEkip + " where id = :id ";
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(":id", NpgsqlDbType.Varchar).Value = pMaEkip;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        //------------------------------------
        public void DelAllEkip(string pMaEkip, NpgsqlTransaction ptrans)
        {
            string tblEkip = "";
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
                tblEkip = oTableName.tbl_c_ekippt;
            else
                tblEkip = oTableName.tbl_s_ekippt;
            try
            {
                // Same delete, enlisted in ptrans so Update can undo it together with the
                // re-insert that follows.
                string sql = " delete from " + tblEkip + " where id = :id ";
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(":id", NpgsqlDbType.Varchar).Value = pMaEkip;
                cmd.Transaction = ptrans;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        //------------------------------------------
        public void DelEkip(string pMaEkip, string pMaNV, string pCongViec)
        {
            string tblEkip = "";
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
                tblEkip = oTableName.tbl_c_ekippt;
            else
                tblEkip = oTableName.tbl_s_ekippt;
            try
            {
                // Removes one member in one role: every row matching id, manv and loai goes, so a
                // person listed twice in that role is removed both times, while the same person
                // under another loai stays.
                string sql = " delete from " + tblEkip + " where id = :id AND manv = :manv AND loai = :loai";
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(":id", NpgsqlDbType.Varchar).Value = pMaEkip;
                cmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":loai", NpgsqlDbType.Varchar).Value = pCongViec;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        //--------------------------------------------------------------
        public Boolean KiemTraCoTrongDanhSach(string pMaBN, string pMaBA, string pMaNV, string pMaEkip)
        {
            string tblEkip = "";
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
                tblEkip = oTableName.tbl_c_ekippt;
            else
                tblEkip = oTableName.tbl_s_ekippt;
            Boolean tmp = false;
            try
            {
                // EXISTS returns a single boolean, true when a row with this manv, mabn, maba and
                // id is present; makb plays no part in the match.
                string sql = " SELECT EXISTS(" +
                             " SELECT * FROM " + tblEkip + " WHERE manv = :manv" +
                             "      AND mabn = :mabn" +
                             "      AND maba = :maba" +
                             "      AND id = :id" +
                             " ) ";
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("maba", pMaBA);
                cmd.Parameters.AddWithValue("manv", pMaNV);
                cmd.Parameters.AddWithValue("id", pMaEkip);
                tmp = Convert.ToBoolean(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return tmp;
        }

        //------------------------------------------------------------
        public DataTable BCEkipPhauThuat(DateTime pNgayBD, DateTime pNgayKT, string pThangKT, string pNamKT, string pMaDV)
        {
            DataTable dt = new DataTable();
            DataTable dtDS = new DataTable();
            DataTable dtEK = new DataTable();
            // DSPhauThuat supplies one row per phauthuat id with six blank name columns, and
            // EkipPhauThuat supplies member rows tagged with chinh and ptgm.
            dtDS = DSPhauThuat(pNgayBD, pNgayKT, pThangKT, pNamKT, pMaDV);
            dtEK = EkipPhauThuat(pNgayBD, pNgayKT, pThangKT, pNamKT, pMaDV);
            // With no member rows the list is returned with every name column empty.
            if (dtEK.Rows.Count > 0)
            {
                foreach (DataRow dr in dtDS.Rows)//ds phẫu thuật
                {
                    // Every member row is tested against every list row, so the work grows with
                    // the product of the two row counts.
                    foreach (DataRow dr1 in dtEK.Rows)//ds ekip
                    {
                        if (dr1["id"].Equals(dr["id"]))
                        {
                            // chinh arrives as the string '1', '2' or '3' and ptgm as '1' or '2'
                            // from the SQL CASE, so Equals on string literals matches; each pair
                            // picks one of six columns. Example: members A and B with chinh '1'
                            // and ptgm '1' on the same id give ptchinh "A, B".
                            if (dr1["chinh"].Equals("1"))//chính
                            {
                                if (dr1["ptgm"].Equals("1"))//phẫu thuật
                                {
                                    // An empty column takes the first name; later names are
                                    // appended after a comma and space, in the id, manv order
                                    // EkipPhauThuat returns.
                                    dr["ptchinh"] = ((dr["ptchinh"].ToString() == "") ? dr1["hoten"].ToString() : dr["ptchinh"].ToString() + ", " + dr1["hoten"].ToString());

                                }
                                else//gây mê
                                {
                                    // ptgm '2' covers every member whose phauthuat is not 1, null
                                    // included.
                                    dr["gmchinh"] = ((dr["gmchinh"].ToString() == "") ? dr1["hoten"].ToString() : dr["gmchinh"].ToString() + ", " + dr1["hoten"].ToString());
                                }
                            }
                            if (dr1["chinh"].Equals("2"))//phụ
                            {
                                if (dr1["ptgm"].Equals("1"))//phẫu thuật
                                {
                                    dr["ptphu"] = ((dr["ptphu"].ToString() == "") ? dr1["hoten"].ToString() : dr["ptphu"].ToString() + ", " + dr1["hoten"].ToString());

                                }
                                else//gây mê
                                {
                                    dr["gmphu"] = ((dr["gmphu"].ToString() == "") ? dr1["hoten"].ToString() : dr["gmphu"].ToString() + ", " + dr1["hoten"].ToString());
                                }

                            }
                            // chinh '3' collects every loai other than CHINH and PHU, null
                            // included, so each member row fills exactly one of the six columns.
                            if (dr1["chinh"].Equals("3"))//giupviec
                            {
                                if (dr1["ptgm"].Equals("1"))//phẫu thuật
                                {
                                    dr["ptgiupviec"] = ((dr["ptgiupviec"].ToString() == "") ? dr1["hoten"].ToString() : dr["ptgiupviec"].ToString() + ", " + dr1["hoten"].ToString());

                                }
                                else//gây mê
                                {
                                    dr["gmgiupviec"] = ((dr["gmgiupviec"].ToString() == "") ? dr1["hoten"].ToString() : dr["gmgiupviec"].ToString() + ", " + dr1["hoten"].ToString());
                                }
                            }
                        }
                    }
                }
            }
            // Marks the edited rows unchanged so the returned table carries no pending edits.
            dtDS.AcceptChanges();
            return dtDS;
        }
        //-------------------------------------------------------
        private DataTable DSPhauThuat(DateTime pNgayBD, DateTime pNgayKT, string pThangKT, string pNamKT, string pMaDV)
        {
            DataTable dt = new DataTable();
            string sql = "";
            try
            {
                // A blank or whitespace-only pMaDV drops the madv filter and lists all units; a
                // null pMaDV throws NullReferenceException on Trim.
                if (pMaDV.Trim() != "")
                {
                    // Reads current.phauthuat directly, not the CheckKetChuyen choice. Inner joins
                    // drop rows whose maloai or macls has no dmloaipt or dmcls entry, and the
                    // comma join drops rows whose patient is missing from dmbenhnhan. Day bounds
                    // are inclusive on the date part of ngaygiobd, and thangkt and namkt must
                    // match too. kqcdoan is maicdt in brackets followed by kqcdoant, so "A1" and
                    // "x" give "[A1]x"; a null in either part nulls it.
                    sql = " SELECT id, tam.mabn, tam.maba, '[' || maicdt || ']' || kqcdoant as kqcdoan, macls, tencls as cls, " +
                          "       loaipt, ngaygiobd::date as ngaypt, bn.holot || ' ' || bn.ten as hoten, " +
                          "       '' as ptchinh,'' as ptphu,'' as ptgiupviec,'' as gmchinh,'' as gmphu,'' as gmgiupviec " +
                          "   FROM ( " +
                          "           SELECT pt.id, pt.mabn, pt.maba, pt.maicdt, pt.kqcdoant, pt.macls, dls.tencls, " +
                          "               pt.maloai, dpt.tenloai as loaipt, pt.ngaygiobd " +
                          "           FROM current.phauthuat pt " +
                          "               INNER JOIN current.dmloaipt dpt ON pt.maloai = dpt.maloai " +
                          "               INNER JOIN current.dmcls dls ON pt.macls = dls.macls " +
                          "           WHERE pt.thangkt = :thangkt " +
                          "               AND pt.namkt = :namkt " +
                          "               AND pt.madv = :madv " +
                          "               AND pt.ngaygiobd::date >= :ngaybd::date " +
                          "               AND pt.ngaygiobd::date <= :ngaykt::date " +
                          "           GROUP BY pt.id, pt.mabn, pt.maba, pt.maicdt, pt.kqcdoant, pt.macls, dls.tencls, " +
                          "               pt.maloai, dpt.tenloai, pt.ngaygiobd " +
                          "   ) AS tam, " +
                          "   current.dmbenhnhan bn " +
                          "   WHERE bn.mabn = tam.mabn " +
                          "   GROUP BY id,tam.mabn, tam.maba,  maicdt,kqcdoant, macls, tencls, " +
                          "     loaipt, ngaygiobd::date, bn.holot, bn.ten " +
                          "   ORDER BY ngaypt, maba";
                }
                else
                {
                    sql = " SELECT id, tam.mabn, tam.maba, '[' || maicdt || ']' || kqcdoant as kqcdoan, macls, tencls as cls, " +
                          "       loaipt, ngaygiobd::date as ngaypt,  bn.holot || ' ' || bn.ten as hoten, " +
                          "       '' as ptchinh,'' as ptphu,'' as ptgiupviec,'' as gmchinh,'' as gmphu,'' as gmgiupviec " +
                          "   FROM ( " +
                          "           SELECT pt.id, pt.mabn, pt.maba, pt.maicdt, pt.kqcdoant, pt.macls, dls.tencls, " +
                          "               pt.maloai, dpt.tenloai as loaipt, pt.ngaygiobd " +
                          "            FROM current.phauthuat pt " +
                          "               INNER JOIN current.dmloaipt dpt ON pt.maloai = dpt.maloai " +
                          "               INNER JOIN current.dmcls dls ON pt.macls = dls.macls " +
                          "           WHERE pt.thangkt = :thangkt " +
                          "               AND pt.namkt = :namkt " +
                          "               AND pt.ngaygiobd::date >= :ngaybd::date " +
                          "               AND pt.ngaygiobd::date <= :ngaykt::date " +
                          "           GROUP BY pt.id, pt.mabn, pt.maba, pt.maicdt, pt.kqcdoant, pt.macls, dls.tencls, " +
                          "               pt.maloai, dpt.tenloai, pt.ngaygiobd " +
                          "   ) AS tam, " +
                          "   current.dmbenhnhan bn " +
                          "   WHERE bn.mabn = tam.mabn " +
                          "   GROUP BY id,tam.mabn, tam.maba,  maicdt,kqcdoant, macls, tencls, " +
                          "     loaipt, ngaygiobd::date, bn.holot, bn.ten " +
                          "   ORDER BY ngaypt, maba";
                }

                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = pThangKT;
                cmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamKT;
                cmd.Parameters.Add("madv", NpgsqlDbType.Varchar).Value = pMaDV;
                // Both bounds are sent as Date parameters and compared after ::date casts, so any
                // time of day in pNgayBD or pNgayKT has no effect.
                cmd.Parameters.Add("ngaybd", NpgsqlDbType.Date).Value = pNgayBD;
                cmd.Parameters.Add("ngaykt", NpgsqlDbType.Date).Value = pNgayKT;
                NpgsqlDataAdapter apt = new NpgsqlDataAdapter(cmd);
                apt.Fill(dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }
        //-------------------------------------------------
        private DataTable EkipPhauThuat(DateTime pNgayBD, DateTime pNgayKT, string pThangKT, string pNamKT, string pMaDV)
        {
            DataTable dt = new DataTable();

            string sql = "";
            try
            {

                // Any non-empty pMaDV adds the madv filter to the same query.
                if (pMaDV != "")
                {
                    // Collects each member of each phauthuat id in the period, with hoten from
                    // holot and ten. loai 'CHINH' maps to chinh '1', 'PHU' to '2' and anything
                    // else to '3'; phauthuat = 1 maps to ptgm '1', else '2'. Only rows whose
                    // macls, mabn and maba match a designation with xoa 0 survive, members missing
                    // from dmnhanvien drop out, and DISTINCT removes the repeats several matching
                    // designations produce. The outer ORDER BY id, manv sets the order names are
                    // appended in.
                    sql = " SELECT id, manv, hoten, chinh, ptgm " +
                          "   FROM ( " +
                          "           SELECT DISTINCT ek.id, ek.manv, " +
                          "               nv.holot || ' ' || nv.ten as hoten, " +
                          "               CASE WHEN ek.loai ='CHINH' THEN '1' " +
                          "                    WHEN ek.loai ='PHU' THEN '2' ELSE '3' END as chinh, " +
                          "               CASE WHEN ek.phauthuat = 1 THEN '1' ELSE '2' END as ptgm " +
                          "           FROM current.phauthuat pt " +
                          "               INNER JOIN current.dmloaipt dpt ON pt.maloai = dpt.maloai " +
                          "               INNER JOIN current.ekippt ek ON pt.id = ek.id " +
                          "               INNER JOIN current.chidinhcls ls ON pt.macls = ls.macls " +
                          "                   AND pt.mabn = ls.mabn AND pt.maba = ls.maba " +
                          "                   AND COALESCE(ls.xoa,0) = 0 " +
                          "               INNER JOIN current.dmcls dls ON pt.macls = dls.macls " +
                          "               INNER JOIN current.dmnhanvien nv ON ek.manv = nv.manv " +
                          "           WHERE pt.thangkt = :thangkt " +
                          "               AND pt.namkt = :namkt " +
                          "               AND pt.madv = :madv " +
                          "               AND pt.ngaygiobd::date >= :ngaybd::date " +
                          "               AND pt.ngaygiobd::date <= :ngaykt::date " +
                          "           ORDER BY ek.id " +
                          "   ) AS tam " +
                          "   ORDER BY id, manv";

                }
                else
                {
                    sql = " SELECT id, manv, hoten, chinh, ptgm " +
                          "   FROM ( " +
                          "           SELECT DISTINCT ek.id, ek.manv, " +
                          "               nv.holot || ' ' || nv.ten as hoten, " +
                          "               CASE WHEN ek.loai ='CHINH' THEN '1' " +
                          "                    WHEN ek.loai ='PHU' THEN '2' ELSE '3' END as chinh, " +
                          "               CASE WHEN ek.phauthuat = 1 THEN '1' ELSE '2' END as ptgm " +
                          "           FROM current.phauthuat pt " +
                          "               INNER JOIN current.dmloaipt dpt ON pt.maloai = dpt.maloai " +
                          "               INNER JOIN current.ekippt ek ON pt.id = ek.id " +
                          "               INNER JOIN current.chidinhcls ls ON pt.macls = ls.macls " +
                          "                   AND pt.mabn = ls.mabn AND pt.maba = ls.maba " +
                          "                   AND COALESCE(ls.xoa,0) = 0 " +
                          "               INNER JOIN current.dmcls dls ON pt.macls = dls.macls " +
                          "               INNER JOIN current.dmnhanvien nv ON ek.manv = nv.manv " +
                          "           WHERE pt.thangkt = :thangkt " +
                          "               AND pt.namkt = :namkt " +
                          "               AND pt.ngaygiobd::date >= :ngaybd::date " +
                          "               AND pt.ngaygiobd::date <= :ngaykt::date " +
                          "           ORDER BY ek.id " +
                          "   ) AS tam " +
                          "   ORDER BY id, manv";
                }

                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = pThangKT;
                cmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamKT;
                cmd.Parameters.Add("madv", NpgsqlDbType.Varchar).Value = pMaDV;
                cmd.Parameters.Add("ngaybd", NpgsqlDbType.Date).Value = pNgayBD;
                cmd.Parameters.Add("ngaykt", NpgsqlDbType.Date).Value = pNgayKT;
                NpgsqlDataAdapter apt = new NpgsqlDataAdapter(cmd);
                apt.Fill(dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }


        //-------------------------------------------------------------
        public Hashtable GetNgayBD_KT(string pThangKT)
        {
            Hashtable htTmp = new Hashtable();
            // Reads the ngaybd and ngaykt stored for one thang value in current.thangkt, with the
            // value spliced in after QuoteSql escaping.
            string sql = "select ngaybd, ngaykt " +
                         " from current.thangkt " +
                         " where thang = '" + QuoteSql(pThangKT) + "'";
            htTmp = GetOneRow(sql);
            return htTmp;
        }
        //-------------------------------------------------------------------------------------
        
        public Boolean checkExitEkipInPhauThuat(string ma_ekip)
        {
            bool tmp = false;
            string sql = "";
            try
            {
                // Always checks current.phauthuat, whatever CheckKetChuyen would choose, and
                // returns true when any row carries this id.
                sql = " SELECT EXISTS (SELECT id FROM current.phauthuat WHERE id = :ma_ekip) ";
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("ma_ekip", ma_ekip);
                tmp = Convert.ToBoolean(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {

                throw ex;
            }
            return tmp;
        }
        //------------------------------------------------------------
        public bool checkPPVC(string pMacls)
        {
            bool tmp = false;
            string sql = "";
            try
            {
                sql = "";
                // Yields 1 only when macls is in current.dmcls with vocamgayte 1, a null flag
                // counting as 0. With no row, ExecuteScalar returns null and Convert.ToBoolean of
                // null gives false; with a row, the integer 1 converts to true.
                sql += "   SELECT 1 ";
                sql += "   FROM current.dmcls ";
                sql += "   WHERE macls = :macls ";
                sql += "   AND COALESCE(vocamgayte,0) = 1 ";
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue(":macls", pMacls);
                tmp = Convert.ToBoolean(cmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return tmp;
        }
    }
}
