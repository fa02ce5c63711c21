/*
 * Reads and writes several summary tables whose rows are keyed by a patient code (mabn) and a
 * record code (maba), with the physical table names taken from clsTableName. Reads concatenate the
 * key values into SQL text after EscapeSql doubles any single quotes, then pass the text to the
 * inherited GetOneRow (one row as a Hashtable) or GetTable (many rows as a DataTable). Writes use
 * parameterized NpgsqlCommand objects on the shared bsConn; each public Insert_ method first asks
 * CheckExist whether the key is present, then inserts, updates in place, or (for the list tables)
 * deletes and reinserts. Every insert stamps thangkt and namkt with the month and year given to
 * the constructor, so one adapter instance writes all its new rows into one period. Write failures
 * are caught inside each method and reported through MsgBoxAdv.Error instead of being thrown, so
 * callers get neither an exception nor a return value to test.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Collections;
using Npgsql;
using NpgsqlTypes;
using LibraryApp;
using OTH;

namespace DataAccess.Adapter
{
  /// <summary>
  /// Derives from PgFunctions, which supplies bsConn, GetOneRow and GetTable used throughout;
  /// nothing in this class opens or closes the connection, so it has to be open already when a
  /// write command executes.
  /// </summary>
  public class _TongKetBenhAnAdapter : PgFunctions
  {
    /// <summary>
    /// Resolves logical keys such as tbl_c_tongketba to the table names spliced into the SQL; each
    /// method reads the name it needs at call time.
    /// </summary>
    clsTableName oTableName = new clsTableName();
    CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();
    /// <summary>
    /// strThang and strNam are written into thangkt and namkt by the AddNew_ methods; the update
    /// statements never set those columns, so a row keeps the period of the adapter instance that
    /// first inserted it.
    /// </summary>
    private string strThangLV = "", strThang = "", strNam = "", strMaKhoa = "", strTenMay = "", strTaiKhoan = "";

    /// <summary>
    /// Stores the reporting period and caller details once; every later call on the instance reuses
    /// them, so a different month or year needs a new adapter.
    /// </summary>
    public _TongKetBenhAnAdapter(string pThang, string pNam, string pMaKhoa, string pTaiKhoan, string pTenMay)
    {
      // Captures whatever connection object ClsConnection.conn refers to at construction; if that
      // static is later pointed at another connection, this instance keeps using the old one.
      bsConn = ClsConnection.conn;
      // strThangLV joins the trimmed month and year with a slash, e.g. pThang " A " and pNam "B "
      // give "A/B"; strThang and strNam keep the untrimmed input, so any padding passes unchanged
      // into thangkt and namkt.
      strThang = pThang; strNam = pNam; strThangLV = pThang.Trim() + '/' + pNam.Trim(); strTenMay = pTenMay; strMaKhoa = pMaKhoa; strTaiKhoan = pTaiKhoan;
    }

    /// <summary>
    /// Prepares a value for embedding between single quotes in the SELECT text built by the read
    /// methods and CheckExist.
    /// </summary>
    private static string EscapeSql(string pValue)
    {
      // Null becomes the empty string and each ' becomes '', so the value stays inside its
      // literal; e.g. a'b becomes a''b. All other characters pass through unchanged.
      return pValue == null ? "" : pValue.Replace("'", "''");
    }

    #region --- Tam ket - Ban Mat ---
    /// <summary>
    /// Returns the tkbamat row for the patient and record, together with the staff member's full
    /// name as tennv.
    /// </summary>
    public Hashtable GetTKBAMat(string pMaBN, string pMaBA, string pMaHSBA)
    {
      string strSql_Select = "";
      string
        tk_table = oTableName.tbl_c_tkbamat,
        nv_table = oTableName.tbl_dmnhanvien;

      // In PostgreSQL || yields NULL when either side is NULL, so tennv is NULL when no staff row
      // matches or a name part is missing.
      strSql_Select = " select tk.*, nv.holot ||' '|| nv.ten as tennv ";
      strSql_Select += " from " + tk_table + " tk ";
      // The left outer join keeps the summary row even when its manv has no staff entry.
      strSql_Select += " left outer join " + nv_table + " nv on tk.manv = nv.manv ";
      // Only the two key codes filter the rows; they are embedded as quoted literals through
      // EscapeSql, whereas the write methods bind their values as parameters.
      strSql_Select += " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";

      // An empty Hashtable here means no row was found; CheckExist applies the same Count test to
      // decide between insert and update.
      return GetOneRow(strSql_Select);
    }
    #endregion

    #region --- Tam ket - San Bo Dau ---
    /// <summary>
    /// Returns the tksanbd row for the patient and record with the staff name as tennv and the
    /// lookup text tenpp.
    /// </summary>
    public Hashtable GetTKSanBD(string pMaBN, string pMaBA, string pMaHSBA)
    {
      string strSql_Select = "";
      string
        tk_table = oTableName.tbl_c_tksanbd,
        nv_table = oTableName.tbl_dmnhanvien,
        pde_table = oTableName.tbl_dmppde;

      // tenpp comes from the lookup table joined on sdppde; it is NULL when sdppde is NULL or has
      // no matching entry.
      strSql_Select = " select tk.*, nv.holot ||' '|| nv.ten as tennv, pp.tenpp ";
      strSql_Select += " from " + tk_table + " tk ";
      strSql_Select += " left outer join " + nv_table + " nv on tk.manv = nv.manv ";
      // Matches tk.sdppde to pp.ppde; sdppde is the value AddNew_TKSanBD writes as a Numeric
      // parameter.
      strSql_Select += " left outer join " + pde_table + " pp on tk.sdppde = pp.ppde ";
      strSql_Select += " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";

      return GetOneRow(strSql_Select);
    }
    #endregion

    #region --- Tam ket - Ban A ---
    /// <summary>
    /// Returns the tongketba row with three looked-up texts: the staff name (tennv), cachdtdg from
    /// the cachdt lookup and dapungdg from the dapung lookup.
    /// </summary>
    public Hashtable GetTongKetBA(string pMaBN, string pMaBA)
    {
      string strSql_Select = "";
      string
        tk_table = oTableName.tbl_c_tongketba,
        nv_table = oTableName.tbl_dmnhanvien,
        dt_table = oTableName.tbl_dmcachdt,
        du_table = oTableName.tbl_dmdapung;

      // Both lookup tables contribute a column called diengiai, so each is aliased to give the two
      // texts distinct names in the result.
      strSql_Select = " select tk.*, nv.holot ||' '|| nv.ten as tennv, dt.diengiai as cachdtdg, du.diengiai as dapungdg ";
      strSql_Select += " from " + tk_table + " tk ";
      strSql_Select += " left outer join " + nv_table + " nv on tk.manv = nv.manv ";
      // cachdt and dapung are the int codes Insert_TongKetBA stores; each join is left outer, so
      // an unknown code leaves its text NULL rather than dropping the row.
      strSql_Select += " left outer join " + dt_table + " dt on tk.cachdt = dt.cachdt ";
      strSql_Select += " left outer join " + du_table + " du on tk.dapung = du.dapung ";
      strSql_Select += " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";

      return GetOneRow(strSql_Select);
    }

    /// <summary>
    /// Returns the same columns under the same filter as the two-argument overload.
    /// </summary>
    public Hashtable GetTongKetBA(string pMaBN, string pMaBA, string pMaHSBA)
    {
      string strSql_Select = "";
      string
        tk_table = oTableName.tbl_c_tongketba,
        nv_table = oTableName.tbl_dmnhanvien,
        dt_table = oTableName.tbl_dmcachdt,
        du_table = oTableName.tbl_dmdapung;

      strSql_Select = " select tk.*, nv.holot ||' '|| nv.ten as tennv, dt.diengiai as cachdtdg, du.diengiai as dapungdg ";
      strSql_Select += " from " + tk_table + " tk ";
      strSql_Select += " left outer join " + nv_table + " nv on tk.manv = nv.manv ";
      strSql_Select += " left outer join " + dt_table + " dt on tk.cachdt = dt.cachdt ";
      strSql_Select += " left outer join " + du_table + " du on tk.dapung = du.dapung ";
      strSql_Select += " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";

      return GetOneRow(strSql_Select);
    }

    /// <summary>
    /// Returns every tongketba row of the patient across all record codes, with the same lookups as
    /// GetTongKetBA plus a hientai flag.
    /// </summary>
    public DataTable GetLichSuTongKetBA(string pMaBN, string pMaBA)
    {
      string strSql_Select = "";
      string
        tk_table = oTableName.tbl_c_tongketba,
        nv_table = oTableName.tbl_dmnhanvien,
        dt_table = oTableName.tbl_dmcachdt,
        du_table = oTableName.tbl_dmdapung;

      // hientai marks the row of the record being viewed: with rows for maba "R1" and "R2" and
      // pMaBA "R2", hientai comes out 0 and 1 respectively. The query has no ORDER BY, so row
      // order is whatever PostgreSQL returns.
      strSql_Select = " select tk.*, nv.holot ||' '|| nv.ten as tennv, dt.diengiai as cachdtdg, du.diengiai as dapungdg, "
        + " CASE WHEN  tk.maba = '" + EscapeSql(pMaBA) + "' THEN 1 ELSE 0 END as hientai "
        + " from " + tk_table + " tk "
        + " left outer join " + nv_table + " nv on tk.manv = nv.manv "
        + " left outer join " + dt_table + " dt on tk.cachdt = dt.cachdt "
        + " left outer join " + du_table + " du on tk.dapung = du.dapung "
        + " where mabn = '" + EscapeSql(pMaBN) + "'";

      return GetTable(strSql_Select);
    }
    #endregion

    /// <summary>
    /// Kiem tra load thoong tin
    /// </summary>
    public bool CheckExist(string pTable, string pMaBN, string pMABA, string pMaHSBA)
    {
      Hashtable htbResult = null;

      // pTable is concatenated as given, so callers pass names taken from clsTableName; only the
      // maba and mabn values go through EscapeSql.
      string strSelect = " select * from " + pTable + " tb "
        + " where tb.maba = '" + EscapeSql(pMABA) + "' and  tb.mabn = '" + EscapeSql(pMaBN) + "'";

      htbResult = GetOneRow(strSelect);

      // A row counts as existing exactly when GetOneRow returns a non-empty Hashtable; every
      // Insert_ method branches on this result.
      if (htbResult.Count > 0) return true; else return false;
    }

    #region --- Tam ket - Ban Mat ---
    /// <summary>
    /// Save entry point for tkbamat: chooses between insert and update with CheckExist, then
    /// forwards all nineteen arguments unchanged.
    /// </summary>
    public void Insert_TKBAMat(string pMaBN, string pMaKB, string pMaBA, string pQTBenhLy, string pCanLS, string pPPDieuTri,
      string pThiLucP, string pThiLucT, string pThiLucPK, string pThiLucTK, string pNhanApP, string pNhanAPT, string pTTRaVien,
      string pHuongDT, string pNguoiGiao, string pNguoiNhan, string pMaNV, DateTime pNgayBA, string pMaHSBA)
    {
      string strTable = oTableName.tbl_c_tkbamat;
      // Presence is tested on mabn and maba only, while the update in the else branch also matches
      // makb, so pMaKB has to equal the makb stored with the existing row for that update to
      // change it.
      if (!CheckExist(strTable, pMaBN, pMaBA, pMaHSBA))
      {
        AddNew_TKBAMat(pMaBN, pMaKB, pMaBA, pQTBenhLy, pCanLS, pPPDieuTri, pThiLucP, pThiLucT, pThiLucPK, pThiLucTK, pNhanApP, pNhanAPT,
          pTTRaVien, pHuongDT, pNguoiGiao, pNguoiNhan, pMaNV, pNgayBA, pMaHSBA);
      }
      else
      {
        UpdateExist_TKBAMat(pMaBN, pMaKB, pMaBA, pQTBenhLy, pCanLS, pPPDieuTri, pThiLucP, pThiLucT, pThiLucPK, pThiLucTK, pNhanApP, pNhanAPT,
          pTTRaVien, pHuongDT, pNguoiGiao, pNguoiNhan, pMaNV, pNgayBA, pMaHSBA);
      }
    }

    /// <summary>
    /// Inserts one tkbamat row from the arguments plus the adapter's period; it does not look for
    /// an existing row itself, Insert_TKBAMat does that first.
    /// </summary>
    public void AddNew_TKBAMat(string pMaBN, string pMaKB, string pMaBA, string pQTBenhLy, string pCanLS, string pPPDieuTri,
      string pThiLucP, string pThiLucT, string pThiLucPK, string pThiLucTK, string pNhanApP, string pNhanAPT, string pTTRaVien,
      string pHuongDT, string pNguoiGiao, string pNguoiNhan, string pMaNV, DateTime pNgayBA, string pMaHSBA)
    {
      string strTable = oTableName.tbl_c_tkbamat;
      try
      {
        // The column list and the values list must keep matching positions: 21 columns, the last
        // two being thangkt and namkt filled from the constructor rather than from the arguments.
        string strSQLCommand = "insert into " + strTable + "(mabn, makb, maba, qtbenhly, canls, ppdieutri,"
          + " thilucp, thiluct, thilucpk, thiluctk, nhanapp, nhanapt, ttravien, huongdt, nguoigiao,"
          + "nguoinhan, manv, ngayba, mahsba, thangkt, namkt) "
          + " values (:mabn, :makb, :maba, :qtbenhly, :canls, :ppdieutri, :thilucp, :thiluct, :thilucpk, :thiluctk, :nhanapp, :nhanapt,"
          + " :ttravien, :huongdt, :nguoigiao, :nguoinhan, :manv, :ngayba, :mahsba, :thangkt, :namkt)";

        NpgsqlCommand pCmd = new NpgsqlCommand(strSQLCommand, bsConn);

        // Parameters are matched to the :name placeholders by name, so the order of these Add
        // calls does not have to follow the SQL text.
        pCmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
        pCmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
        pCmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
        pCmd.Parameters.Add(":qtbenhly", NpgsqlDbType.Varchar).Value = pQTBenhLy;
        pCmd.Parameters.Add(":canls", NpgsqlDbType.Varchar).Value = pCanLS;
        pCmd.Parameters.Add(":ppdieutri", NpgsqlDbType.Varchar).Value = pPPDieuTri;
        pCmd.Parameters.Add(":thilucp", NpgsqlDbType.Varchar).Value = pThiLucP;
        pCmd.Parameters.Add(":thiluct", NpgsqlDbType.Varchar).Value = pThiLucT;
        pCmd.Parameters.Add(":thilucpk", NpgsqlDbType.Varchar).Value = pThiLucPK;
        pCmd.Parameters.Add(":thiluctk", NpgsqlDbType.Varchar).Value = pThiLucTK;
        pCmd.Parameters.Add(":nhanapp", NpgsqlDbType.Varchar).Value = pNhanApP;
        pCmd.Parameters.Add(":nhanapt", NpgsqlDbType.Varchar).Value = pNhanAPT;
        pCmd.Parameters.Add(":ttravien", NpgsqlDbType.Varchar).Value = pTTRaVien;
        pCmd.Parameters.Add(":huongdt", NpgsqlDbType.Varchar).Value = pHuongDT;
        pCmd.Parameters.Add(":nguoigiao", NpgsqlDbType.Varchar).Value = pNguoiGiao;
        pCmd.Parameters.Add(":nguoinhan", NpgsqlDbType.Varchar).Value = pNguoiNhan;
        pCmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
        // NpgsqlDbType.Date sends only the calendar date, so any time of day in pNgayBA is dropped
        // before it reaches ngayba.
        pCmd.Parameters.Add(":ngayba", NpgsqlDbType.Date).Value = pNgayBA;
        pCmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA;
        // thangkt and namkt come from the constructor, not from the arguments, so every row this
        // instance inserts carries one period.
        pCmd.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = strThang;
        pCmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = strNam;
        pCmd.ExecuteNonQuery();
      }
      catch (Exception objExce)
      {
        // The exception is reported and swallowed; the caller continues as if the insert had
        // succeeded and has no return value to check.
        MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", objExce);
      }
    }

    /// <summary>
    /// Overwrites every editable tkbamat column of the row matched by patient, record and makb; the
    /// key columns and thangkt and namkt keep their stored values.
    /// </summary>
    public void UpdateExist_TKBAMat(string pMaBN, string pMaKB, string pMaBA, string pQTBenhLy, string pCanLS, string pPPDieuTri,
      string pThiLucP, string pThiLucT, string pThiLucPK, string pThiLucTK, string pNhanApP, string pNhanAPT, string pTTRaVien,
      string pHuongDT, string pNguoiGiao, string pNguoiNhan, string pMaNV, DateTime pNgayBA, string pMaHSBA)
    {
      string strTable = oTableName.tbl_c_tkbamat;

      try
      {
        // A statement that matches no row updates zero rows without raising an error, and the
        // count ExecuteNonQuery returns is not read here.
        string strSQLCommand = "update " + strTable + " set "
          + " qtbenhly = :qtbenhly, "
          + " canls = :canls, "
          + " ppdieutri = :ppdieutri,"
          + " thilucp = :thilucp, "
          + " thiluct = :thiluct, "
          + " thilucpk = :thilucpk, "
          + " thiluctk = :thiluctk, "
          + " nhanapp = :nhanapp, "
          + " nhanapt = :nhanapt, "
          + " ttravien = :ttravien, "
          + " huongdt = :huongdt, "
          + " nguoigiao = :nguoigiao, "
          + " nguoinhan = :nguoinhan, "
          + " manv = :manv, "
          + " ngayba = :ngayba, "
          + " mahsba =:mahsba "
          + " where mabn = :mabn AND maba = :maba and "
          + " makb = :makb ";

        NpgsqlCommand pCmd = new NpgsqlCommand(strSQLCommand, bsConn);

        pCmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
        pCmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
        pCmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
        pCmd.Parameters.Add(":qtbenhly", NpgsqlDbType.Varchar).Value = pQTBenhLy;
        pCmd.Parameters.Add(":canls", NpgsqlDbType.Varchar).Value = pCanLS;
        pCmd.Parameters.Add(":ppdieutri", NpgsqlDbType.Varchar).Value = pPPDieuTri;
        pCmd.Parameters.Add(":thilucp", NpgsqlDbType.Varchar).Value = pThiLucP;
        pCmd.Parameters.Add(":thiluct", NpgsqlDbType.Varchar).Value = pThiLucT;
        pCmd.Parameters.Add(":thilucpk", NpgsqlDbType.Varchar).Value = pThiLucPK;
        pCmd.Parameters.Add(":thiluctk", NpgsqlDbType.Varchar).Value = pThiLucTK;
        pCmd.Parameters.Add(":nhanapp", NpgsqlDbType.Varchar).Value = pNhanApP;
        pCmd.Parameters.Add(":nhanapt", NpgsqlDbType.Varchar).Value = pNhanAPT;
        pCmd.Parameters.Add(":ttravien", NpgsqlDbType.Varchar).Value = pTTRaVien;
        pCmd.Parameters.Add(":huongdt", NpgsqlDbType.Varchar).Value = pHuongDT;
        pCmd.Parameters.Add(":nguoigiao", NpgsqlDbType.Varchar).Value = pNguoiGiao;
        pCmd.Parameters.Add(":nguoinhan", NpgsqlDbType.Varchar).Value = pNguoiNhan;
        pCmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
        // Same Date typing as the insert, so ngayba gains no time part on update either.
        pCmd.Parameters.Add(":ngayba", NpgsqlDbType.Date).Value = pNgayBA;
        pCmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA;
        pCmd.ExecuteNonQuery();
      }
      catch (Exception objExce)
      {
        // Failures are only shown to the user; Insert_TKBAMat returns normally either way.
        MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", objExce);
      }
    }
    #endregion

    #region --- Tam ket - San Bo Dau ---
    /// <summary>
    /// Save entry point for tksanbd: picks AddNew_TKSanBD or UpdateExist_TKSanBD from CheckExist
    /// and forwards the full argument list unchanged, including the object-typed numeric fields.
    /// </summary>
    public void Insert_TKSanBD(
       string pMaBN, string pMaKB, string pMaBA, DateTime pNgayVB, DateTime pSSNgaySinh, object pSSApGar1, object pSSApGar5, object pSSApGar10, object pSSCanNang, object pSSChieuCao, object pSSVongDau, object pSSDonThai, object pSSDaThai, object pSSTatBS, object pSSCoHM, string pSSTenTatBS, string pSSTTTre, string pSSXuLy,
       object pRrau, DateTime pRngaySR, string pRcachSR, string pRmatMang, string pRmatMui, string pRbanhRau, object pRcanNang, object pRrauCC, object pRCDCR, object pRChayMauSS, object pRmauMat, object pRKiemSoatTC, string pRxuLy,
       string pSDDa, string pSDNiemMac, object pSDPPDe, string pSDLyDoCT, object pSDTangSM, string pSDPPKhau, object pSDSMKhau, object pSDCoTC, object pSDMach, object pSDNhietDo, string pSDHuyetAp, object pSDNhipTho,
       string pMaNV, DateTime pNgayBA, string pMaHSBA, string pNguoiTheoDoi, string pChucDanh, string pMaICDTPT, string pKQCDoanTPT, string pMaICDSPT, string pKQCDoanSPT)
    {
      string strTable = oTableName.tbl_c_tksanbd;
      // Presence is judged on mabn and maba only; the update branch additionally filters on makb.
      if (!CheckExist(strTable, pMaBN, pMaBA, pMaHSBA))
      {
        AddNew_TKSanBD(
          pMaBN, pMaKB, pMaBA, pNgayVB, pSSNgaySinh, pSSApGar1, pSSApGar5, pSSApGar10, pSSCanNang, pSSChieuCao, pSSVongDau, pSSDonThai, pSSDaThai, pSSTatBS, pSSCoHM, pSSTenTatBS, pSSTTTre, pSSXuLy,
          pRrau, pRngaySR, pRcachSR, pRmatMang, pRmatMui, pRbanhRau, pRcanNang, pRrauCC, pRCDCR, pRChayMauSS, pRmauMat, pRKiemSoatTC, pRxuLy,
          pSDDa, pSDNiemMac, pSDPPDe, pSDLyDoCT, pSDTangSM, pSDPPKhau, pSDSMKhau, pSDCoTC, pSDMach, pSDNhietDo, pSDHuyetAp, pSDNhipTho,
          pMaNV, pNgayBA, pMaHSBA, pNguoiTheoDoi, pChucDanh, pMaICDTPT, pKQCDoanTPT, pMaICDSPT, pKQCDoanSPT);
      }
      else
      {
        UpdateExist_TKSanBD(
          pMaBN, pMaKB, pMaBA, pNgayVB, pSSNgaySinh, pSSApGar1, pSSApGar5, pSSApGar10, pSSCanNang, pSSChieuCao, pSSVongDau, pSSDonThai, pSSDaThai, pSSTatBS, pSSCoHM, pSSTenTatBS, pSSTTTre, pSSXuLy,
          pRrau, pRngaySR, pRcachSR, pRmatMang, pRmatMui, pRbanhRau, pRcanNang, pRrauCC, pRCDCR, pRChayMauSS, pRmauMat, pRKiemSoatTC, pRxuLy,
          pSDDa, pSDNiemMac, pSDPPDe, pSDLyDoCT, pSDTangSM, pSDPPKhau, pSDSMKhau, pSDCoTC, pSDMach, pSDNhietDo, pSDHuyetAp, pSDNhipTho,
          pMaNV, pNgayBA, pMaHSBA, pNguoiTheoDoi, pChucDanh, pMaICDTPT, pKQCDoanTPT, pMaICDSPT, pKQCDoanSPT);
      }
    }

    /// <summary>
    /// Inserts one tksanbd row. Numeric fields arrive as object, so each can carry a boxed number
    /// or DBNull.Value; Npgsql converts them to numeric when the command executes, and a value it
    /// cannot convert throws there and ends in the catch.
    /// </summary>
    public void AddNew_TKSanBD(
       string pMaBN, string pMaKB, string pMaBA, DateTime pNgayVB, DateTime pSSNgaySinh, object pSSApGar1, object pSSApGar5, object pSSApGar10, object pSSCanNang, object pSSChieuCao, object pSSVongDau, object pSSDonThai, object pSSDaThai, object pSSTatBS, object pSSCoHM, string pSSTenTatBS, string pSSTTTre, string pSSXuLy,
       object pRrau, DateTime pRngaySR, string pRcachSR, string pRmatMang, string pRmatMui, string pRbanhRau, object pRcanNang, object pRrauCC, object pRCDCR, object pRChayMauSS, object pRmauMat, object pRKiemSoatTC, string pRxuLy,
       string pSDDa, string pSDNiemMac, object pSDPPDe, string pSDLyDoCT, object pSDTangSM, string pSDPPKhau, object pSDSMKhau, object pSDCoTC, object pSDMach, object pSDNhietDo, string pSDHuyetAp, object pSDNhipTho,
       string pMaNV, DateTime pNgayBA, string pMaHSBA, string pNguoiTheoDoi, string pChucDanh, string pMaICDTPT, string pKQCDoanTPT, string pMaICDSPT, string pKQCDoanSPT)
    {
      string strTable = oTableName.tbl_c_tksanbd;
      try
      {
        // The 54 columns are grouped by prefix (ss, r, sd) in the order of the method's
        // parameters; when a field is added or removed, the column list and the values list must
        // keep matching positions.
        string strSQLCommand = " insert into " + strTable + "(mabn, makb, maba, ngayvb, ssngaysinh, ssapgar1, ssapgar5, ssapgar10, sscannang, sschieucao, ssvongdau, ssdonthai, ssdathai, sstatbs, sscohm, sstentatbs, sstttre, ssxuly,"
          + " rrau, rngaysr, rcachsr, rmatmang, rmatmui, rbanhrau, rcannang, rraucc, rcdcr, rchaymauss, rmaumat, rkiemsoattc, rxuly,"
          + " sdda, sdniemmac, sdppde, sdlydoct, sdtangsm, sdppkhau, sdsmkhau, sdcotc, sdmach, sdnhietdo, sdhuyetap, sdnhiptho,"
          + " manv, ngayba, mahsba, nguoitheodoi, chucdanh, maicdtpt, kqcdoantpt, maicdspt, kqcdoanspt, thangkt, namkt) "
          + " values (:mabn, :makb, :maba, :ngayvb, :ssngaysinh, :ssapgar1, :ssapgar5, :ssapgar10, :sscannang, :sschieucao, :ssvongdau, :ssdonthai, :ssdathai, :sstatbs, :sscohm, :sstentatbs, :sstttre, :ssxuly,"
          + " :rrau, :rngaysr, :rcachsr, :rmatmang, :rmatmui, :rbanhrau, :rcannang, :rraucc, :rcdcr, :rchaymauss, :rmaumat, :rkiemsoattc, :rxuly,"
          + " :sdda, :sdniemmac, :sdppde, :sdlydoct, :sdtangsm, :sdppkhau, :sdsmkhau, :sdcotc, :sdmach, :sdnhietdo, :sdhuyetap, :sdnhiptho,"
          + " :manv, :ngayba, :mahsba, :nguoitheodoi, :chucdanh, :maicdtpt, :kqcdoantpt, :maicdspt, :kqcdoanspt, :thangkt, :namkt)";

        NpgsqlCommand pCmd = new NpgsqlCommand(strSQLCommand, bsConn);

        pCmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
        pCmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
        pCmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
        // Dates in this table are bound as Timestamp, including ngayba, unlike the Date-typed
        // ngayba of tkbamat and tongketba, so times of day are stored as given.
        pCmd.Parameters.Add(":ngayvb", NpgsqlDbType.Timestamp).Value = pNgayVB;
        pCmd.Parameters.Add(":ssngaysinh", NpgsqlDbType.Timestamp).Value = pSSNgaySinh;
        pCmd.Parameters.Add(":ssapgar1", NpgsqlDbType.Numeric).Value = pSSApGar1;
        pCmd.Parameters.Add(":ssapgar5", NpgsqlDbType.Numeric).Value = pSSApGar5;
        pCmd.Parameters.Add(":ssapgar10", NpgsqlDbType.Numeric).Value = pSSApGar10;
        pCmd.Parameters.Add(":sscannang", NpgsqlDbType.Numeric).Value = pSSCanNang;
        pCmd.Parameters.Add(":sschieucao", NpgsqlDbType.Numeric).Value = pSSChieuCao;
        pCmd.Parameters.Add(":ssvongdau", NpgsqlDbType.Numeric).Value = pSSVongDau;
        pCmd.Parameters.Add(":ssdonthai", NpgsqlDbType.Numeric).Value = pSSDonThai;
        pCmd.Parameters.Add(":ssdathai", NpgsqlDbType.Numeric).Value = pSSDaThai;
        pCmd.Parameters.Add(":sstatbs", NpgsqlDbType.Numeric).Value = pSSTatBS;
        pCmd.Parameters.Add(":sscohm", NpgsqlDbType.Numeric).Value = pSSCoHM;
        pCmd.Parameters.Add(":sstentatbs", NpgsqlDbType.Varchar).Value = pSSTenTatBS;
        pCmd.Parameters.Add(":sstttre", NpgsqlDbType.Varchar).Value = pSSTTTre;
        pCmd.Parameters.Add(":ssxuly", NpgsqlDbType.Varchar).Value = pSSXuLy;
        pCmd.Parameters.Add(":rrau", NpgsqlDbType.Numeric).Value = pRrau;
        pCmd.Parameters.Add(":rngaysr", NpgsqlDbType.Timestamp).Value = pRngaySR;
        pCmd.Parameters.Add(":rcachsr", NpgsqlDbType.Varchar).Value = pRcachSR;
        pCmd.Parameters.Add(":rmatmang", NpgsqlDbType.Varchar).Value = pRmatMang;
        pCmd.Parameters.Add(":rmatmui", NpgsqlDbType.Varchar).Value = pRmatMui;
        pCmd.Parameters.Add(":rbanhrau", NpgsqlDbType.Varchar).Value = pRbanhRau;
        pCmd.Parameters.Add(":rcannang", NpgsqlDbType.Numeric).Value = pRcanNang;
        pCmd.Parameters.Add(":rraucc", NpgsqlDbType.Numeric).Value = pRrauCC;
        pCmd.Parameters.Add(":rcdcr", NpgsqlDbType.Numeric).Value = pRCDCR;
        pCmd.Parameters.Add(":rchaymauss", NpgsqlDbType.Numeric).Value = pRChayMauSS;
        pCmd.Parameters.Add(":rmaumat", NpgsqlDbType.Numeric).Value = pRmauMat;
        pCmd.Parameters.Add(":rkiemsoattc", NpgsqlDbType.Numeric).Value = pRKiemSoatTC;
        pCmd.Parameters.Add(":rxuly", NpgsqlDbType.Varchar).Value = pRxuLy;
        pCmd.Parameters.Add(":sdda", NpgsqlDbType.Varchar).Value = pSDDa;
        pCmd.Parameters.Add(":sdniemmac", NpgsqlDbType.Varchar).Value = pSDNiemMac;
        // sdppde is stored as a number; GetTKSanBD joins on it to fetch tenpp.
        pCmd.Parameters.Add(":sdppde", NpgsqlDbType.Numeric).Value = pSDPPDe;
        pCmd.Parameters.Add(":sdlydoct", NpgsqlDbType.Varchar).Value = pSDLyDoCT;
        pCmd.Parameters.Add(":sdtangsm", NpgsqlDbType.Numeric).Value = pSDTangSM;
        pCmd.Parameters.Add(":sdppkhau", NpgsqlDbType.Varchar).Value = pSDPPKhau;
        pCmd.Parameters.Add(":sdsmkhau", NpgsqlDbType.Numeric).Value = pSDSMKhau;
        pCmd.Parameters.Add(":sdcotc", NpgsqlDbType.Numeric).Value = pSDCoTC;
        pCmd.Parameters.Add(":sdmach", NpgsqlDbType.Numeric).Value = pSDMach;
        pCmd.Parameters.Add(":sdnhietdo", NpgsqlDbType.Numeric).Value = pSDNhietDo;
        pCmd.Parameters.Add(":sdhuyetap", NpgsqlDbType.Varchar).Value = pSDHuyetAp;
        pCmd.Parameters.Add(":sdnhiptho", NpgsqlDbType.Numeric).Value = pSDNhipTho;
        pCmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
        pCmd.Parameters.Add(":ngayba", NpgsqlDbType.Timestamp).Value = pNgayBA;
        pCmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA;
        pCmd.Parameters.Add(":nguoitheodoi", NpgsqlDbType.Varchar).Value = pNguoiTheoDoi;
        pCmd.Parameters.Add(":chucdanh", NpgsqlDbType.Varchar).Value = pChucDanh;
        pCmd.Parameters.Add(":maicdtpt", NpgsqlDbType.Varchar).Value = pMaICDTPT;
        pCmd.Parameters.Add(":kqcdoantpt", NpgsqlDbType.Varchar).Value = pKQCDoanTPT;
        pCmd.Parameters.Add(":maicdspt", NpgsqlDbType.Varchar).Value = pMaICDSPT;
        pCmd.Parameters.Add(":kqcdoanspt", NpgsqlDbType.Varchar).Value = pKQCDoanSPT;
        // As in the other inserts, the period comes from the adapter instance rather than from the
        // arguments.
        pCmd.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = strThang;
        pCmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = strNam;
        pCmd.ExecuteNonQuery();
      }
      catch (Exception objExce)
      {
        MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", objExce);
      }
    }

    /// <summary>
    /// Rewrites all 49 data columns of the tksanbd row matching mabn, maba and makb; the three key
    /// columns and thangkt and namkt are left as stored.
    /// </summary>
    public void UpdateExist_TKSanBD(
       string pMaBN, string pMaKB, string pMaBA, DateTime pNgayVB, DateTime pSSNgaySinh, object pSSApGar1, object pSSApGar5, object pSSApGar10, object pSSCanNang, object pSSChieuCao, object pSSVongDau, object pSSDonThai, object pSSDaThai, object pSSTatBS, object pSSCoHM, string pSSTenTatBS, string pSSTTTre, string pSSXuLy,
       object pRrau, DateTime pRngaySR, string pRcachSR, string pRmatMang, string pRmatMui, string pRbanhRau, object pRcanNang, object pRrauCC, object pRCDCR, object pRChayMauSS, object pRmauMat, object pRKiemSoatTC, string pRxuLy,
       string pSDDa, string pSDNiemMac, object pSDPPDe, string pSDLyDoCT, object pSDTangSM, string pSDPPKhau, object pSDSMKhau, object pSDCoTC, object pSDMach, object pSDNhietDo, string pSDHuyetAp, object pSDNhipTho,
       string pMaNV, DateTime pNgayBA, string pMaHSBA, string pNguoiTheoDoi, string pChucDanh, string pMaICDTPT, string pKQCDoanTPT, string pMaICDSPT, string pKQCDoanSPT)
    {
      string strTable = oTableName.tbl_c_tksanbd;

      try
      {
        // Every data column is set whether or not it changed, so the caller passes the complete
        // current values; a field passed as DBNull.Value clears the stored value to NULL.
        string strSQLCommand = "update " + strTable + " set "
          + " ngayvb = :ngayvb, "
          + " ssngaysinh = :ssngaysinh, "
          + " ssapgar1 = :ssapgar1,"
          + " ssapgar5 = :ssapgar5, "
          + " ssapgar10 = :ssapgar10, "
          + " sscannang = :sscannang, "
          + " sschieucao = :sschieucao, "
          + " ssvongdau = :ssvongdau, "
          + " ssdonthai = :ssdonthai, "
          + " ssdathai = :ssdathai, "
          + " sstatbs = :sstatbs, "
          + " sscohm = :sscohm, "
          + " sstentatbs = :sstentatbs, "
          + " sstttre = :sstttre, "
          + " ssxuly = :ssxuly, "
          + " rrau = :rrau, "
          + " rngaysr = :rngaysr, "
          + " rcachsr = :rcachsr, "
          + " rmatmang = :rmatmang, "
          + " rmatmui = :rmatmui, "
          + " rbanhrau = :rbanhrau, "
          + " rcannang = :rcannang, "
          + " rraucc = :rraucc, "
          + " rcdcr = :rcdcr, "
          + " rchaymauss = :rchaymauss, "
          + " rmaumat = :rmaumat, "
          + " rkiemsoattc = :rkiemsoattc, "
          + " rxuly = :rxuly, "
          + " sdda = :sdda, "
          + " sdniemmac = :sdniemmac, "
          + " sdppde = :sdppde, "
          + " sdlydoct = :sdlydoct, "
          + " sdtangsm = :sdtangsm, "
          + " sdppkhau = :sdppkhau, "
          + " sdsmkhau = :sdsmkhau, "
          + " sdcotc = :sdcotc, "
          + " sdmach = :sdmach, "
          + " sdnhietdo = :sdnhietdo, "
          + " sdhuyetap = :sdhuyetap, "
          + " sdnhiptho = :sdnhiptho, "
          + " manv = :manv, "
          + " ngayba = :ngayba, "
          + " mahsba =:mahsba, "
          + " nguoitheodoi = :nguoitheodoi, "
          + " chucdanh = :chucdanh, "
          + " maicdtpt = :maicdtpt, "
          + " kqcdoantpt = :kqcdoantpt, "
          + " maicdspt = :maicdspt, "
          + " kqcdoanspt =:kqcdoanspt "
          + " where mabn = :mabn AND maba = :maba and "
          + " makb = :makb ";

        NpgsqlCommand pCmd = new NpgsqlCommand(strSQLCommand, bsConn);

        pCmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
        pCmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
        pCmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
        // pNgayVB, pSSNgaySinh, pRngaySR and pNgayBA are non-nullable DateTime, so these four
        // columns always receive a concrete value on every save and cannot be written as NULL
        // through this path.
        pCmd.Parameters.Add(":ngayvb", NpgsqlDbType.Timestamp).Value = pNgayVB;
        pCmd.Parameters.Add(":ssngaysinh", NpgsqlDbType.Timestamp).Value = pSSNgaySinh;
        pCmd.Parameters.Add(":ssapgar1", NpgsqlDbType.Numeric).Value = pSSApGar1;
        pCmd.Parameters.Add(":ssapgar5", NpgsqlDbType.Numeric).Value = pSSApGar5;
        pCmd.Parameters.Add(":ssapgar10", NpgsqlDbType.Numeric).Value = pSSApGar10;
        pCmd.Parameters.Add(":sscannang", NpgsqlDbType.Numeric).Value = pSSCanNang;
        pCmd.Parameters.Add(":sschieucao", NpgsqlDbType.Numeric).Value = pSSChieuCao;
        pCmd.Parameters.Add(":ssvongdau", NpgsqlDbType.Numeric).Value = pSSVongDau;
        pCmd.Parameters.Add(":ssdonthai", NpgsqlDbType.Numeric).Value = pSSDonThai;
        pCmd.Parameters.Add(":ssdathai", NpgsqlDbType.Numeric).Value = pSSDaThai;
        pCmd.Parameters.Add(":sstatbs", NpgsqlDbType.Numeric).Value = pSSTatBS;
        pCmd.Parameters.Add(":sscohm", NpgsqlDbType.Numeric).Value = pSSCoHM;
        pCmd.Parameters.Add(":sstentatbs", NpgsqlDbType.Varchar).Value = pSSTenTatBS;
        pCmd.Parameters.Add(":sstttre", NpgsqlDbType.Varchar).Value = pSSTTTre;
        pCmd.Parameters.Add(":ssxuly", NpgsqlDbType.Varchar).Value = pSSXuLy;
        pCmd.Parameters.Add(":rrau", NpgsqlDbType.Numeric).Value = pRrau;
        pCmd.Parameters.Add(":rngaysr", NpgsqlDbType.Timestamp).Value = pRngaySR;
        pCmd.Parameters.Add(":rcachsr", NpgsqlDbType.Varchar).Value = pRcachSR;
        pCmd.Parameters.Add(":rmatmang", NpgsqlDbType.Varchar).Value = pRmatMang;
        pCmd.Parameters.Add(":rmatmui", NpgsqlDbType.Varchar).Value = pRmatMui;
        pCmd.Parameters.Add(":rbanhrau", NpgsqlDbType.Varchar).Value = pRbanhRau;
        pCmd.Parameters.Add(":rcannang", NpgsqlDbType.Numeric).Value = pRcanNang;
        pCmd.Parameters.Add(":rraucc", NpgsqlDbType.Numeric).Value = pRrauCC;
        pCmd.Parameters.Add(":rcdcr", NpgsqlDbType.Numeric).Value = pRCDCR;
        pCmd.Parameters.Add(":rchaymauss", NpgsqlDbType.Numeric).Value = pRChayMauSS;
        pCmd.Parameters.Add(":rmaumat", NpgsqlDbType.Numeric).Value = pRmauMat;
        pCmd.Parameters.Add(":rkiemsoattc", NpgsqlDbType.Numeric).Value = pRKiemSoatTC;
        pCmd.Parameters.Add(":rxuly", NpgsqlDbType.Varchar).Value = pRxuLy;
        pCmd.Parameters.Add(":sdda", NpgsqlDbType.Varchar).Value = pSDDa;
        pCmd.Parameters.Add(":sdniemmac", NpgsqlDbType.Varchar).Value = pSDNiemMac;
        pCmd.Parameters.Add(":sdppde", NpgsqlDbType.Numeric).Value = pSDPPDe;
        pCmd.Parameters.Add(":sdlydoct", NpgsqlDbType.Varchar).Value = pSDLyDoCT;
        pCmd.Parameters.Add(":sdtangsm", NpgsqlDbType.Numeric).Value = pSDTangSM;
        pCmd.Parameters.Add(":sdppkhau", NpgsqlDbType.Varchar).Value = pSDPPKhau;
        pCmd.Parameters.Add(":sdsmkhau", NpgsqlDbType.Numeric).Value = pSDSMKhau;
        pCmd.Parameters.Add(":sdcotc", NpgsqlDbType.Numeric).Value = pSDCoTC;
        pCmd.Parameters.Add(":sdmach", NpgsqlDbType.Numeric).Value = pSDMach;
        pCmd.Parameters.Add(":sdnhietdo", NpgsqlDbType.Numeric).Value = pSDNhietDo;
        pCmd.Parameters.Add(":sdhuyetap", NpgsqlDbType.Varchar).Value = pSDHuyetAp;
        pCmd.Parameters.Add(":sdnhiptho", NpgsqlDbType.Numeric).Value = pSDNhipTho;
        pCmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
        pCmd.Parameters.Add(":ngayba", NpgsqlDbType.Timestamp).Value = pNgayBA;
        pCmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA;
        pCmd.Parameters.Add(":nguoitheodoi", NpgsqlDbType.Varchar).Value = pNguoiTheoDoi;
        pCmd.Parameters.Add(":chucdanh", NpgsqlDbType.Varchar).Value = pChucDanh;
        pCmd.Parameters.Add(":maicdtpt", NpgsqlDbType.Varchar).Value = pMaICDTPT;
        pCmd.Parameters.Add(":kqcdoantpt", NpgsqlDbType.Varchar).Value = pKQCDoanTPT;
        pCmd.Parameters.Add(":maicdspt", NpgsqlDbType.Varchar).Value = pMaICDSPT;
        pCmd.Parameters.Add(":kqcdoanspt", NpgsqlDbType.Varchar).Value = pKQCDoanSPT;
        pCmd.ExecuteNonQuery();
      }
      catch (Exception objExce)
      {
        MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", objExce);
      }
    }

    /// <summary>
    /// Returns all tksanbdphauthuat rows for the patient and record, each with two staff names
    /// resolved from mabspt and mabsgm.
    /// </summary>
    public DataTable GetTKSanPT(string pMaBN, string pMaBA)
    {
      string strSql_Select = "";
      string
        tk_table = oTableName.tbl_c_tksanbdphauthuat,
        nv_table = oTableName.tbl_dmnhanvien;

      strSql_Select = " select hs.*, bs.holot ||' '||bs.ten as bacsipt, gm.holot ||' '||gm.ten as bacsigm ";
      strSql_Select += " from " + tk_table + " hs ";
      // The staff table is joined twice under different aliases so each code gets its own name; a
      // code with no match leaves that name NULL.
      strSql_Select += " left join " + nv_table + " bs on hs.mabspt = bs.manv ";
      strSql_Select += " left join " + nv_table + " gm on hs.mabsgm = gm.manv ";
      strSql_Select += " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";

      return GetTable(strSql_Select);
    }
    #endregion

    #region --- Tam ket - Ban A ---
    /// <summary>
    /// Save entry point for tongketba; cachdt, sodot and dapung are int here, so unlike the tksanbd
    /// numeric fields they cannot be passed as NULL.
    /// </summary>
    public void Insert_TongKetBA(
      string pMaBN, string pMaKB, string pMaBA, string pQTBenhLy, string pKQXetNghiem, string pPPDieuTri, int pCachDT,
      string pTXTPTaiU, string pTXTPTaiHach, string pTXDTTaiU, string pTXDTTaiHach,
      string pPhauThuat, string pTXHPTaiU, string pTXHPTaiHach, string pHoaChat,
      int pSoDot, int pDapUng, string pDieuTriK, string pTTRaVien, string pHuongDT, string pNguoiGiao, string pNguoiNhan, string pMaNV, DateTime pNgayBA, string pMaHSBA)
    {
      string strTable = oTableName.tbl_c_tongketba;
      // As for the other single-row tables, the check uses mabn and maba while the update also
      // requires makb to match.
      if (!CheckExist(strTable, pMaBN, pMaBA, pMaHSBA))
      {
        AddNew_TongKetBA(pMaBN, pMaKB, pMaBA, pQTBenhLy, pKQXetNghiem, pPPDieuTri, pCachDT,
          pTXTPTaiU, pTXTPTaiHach, pTXDTTaiU, pTXDTTaiHach,
          pPhauThuat, pTXHPTaiU, pTXHPTaiHach, pHoaChat,
          pSoDot, pDapUng, pDieuTriK, pTTRaVien, pHuongDT, pNguoiGiao, pNguoiNhan, pMaNV, pNgayBA, pMaHSBA);
      }
      else
      {
        UpdateExist_TongKetBA(pMaBN, pMaKB, pMaBA, pQTBenhLy, pKQXetNghiem, pPPDieuTri, pCachDT,
          pTXTPTaiU, pTXTPTaiHach, pTXDTTaiU, pTXDTTaiHach,
          pPhauThuat, pTXHPTaiU, pTXHPTaiHach, pHoaChat,
          pSoDot, pDapUng, pDieuTriK, pTTRaVien, pHuongDT, pNguoiGiao, pNguoiNhan, pMaNV, pNgayBA, pMaHSBA);
      }
    }

    public void AddNew_TongKetBA(
      string pMaBN, string pMaKB, string pMaBA, string pQTBenhLy, string pKQXetNghiem, string pPPDieuTri, int pCachDT,
      string pTXTPTaiU, string pTXTPTaiHach, string pTXDTTaiU, string pTXDTTaiHach,
      string pPhauThuat, string pTXHPTaiU, string pTXHPTaiHach, string pHoaChat,
      int pSoDot, int pDapUng, string pDieuTriK, string pTTRaVien, string pHuongDT, string pNguoiGiao, string pNguoiNhan, string pMaNV, DateTime pNgayBA, string pMaHSBA)
    {
      string strTable = oTableName.tbl_c_tongketba;
      try
      {
        // 27 columns in matching order with the values list; thangkt and namkt at the end are
        // filled from the constructor.
        string strSQLCommand = "insert into " + strTable + "(mabn, makb, maba, qtbenhly, kqxetnghiem, ppdieutri, cachdt,"
          + " txtptaiu, txtptaihach, txdttaiu, txdttaihach,"
          + " phauthuat, txhptaiu, txhptaihach, hoachat,"
          + " sodot, dapung, dieutrik, ttravien, huongdt, nguoigiao, nguoinhan, manv, ngayba, mahsba, thangkt, namkt) "
          + " values (:mabn, :makb, :maba, :qtbenhly, :kqxetnghiem, :ppdieutri, :cachdt,"
          + " :txtptaiu, :txtptaihach, :txdttaiu, :txdttaihach,"
          + " :phauthuat, :txhptaiu, :txhptaihach, :hoachat,"
          + " :sodot, :dapung, :dieutrik, :ttravien, :huongdt, :nguoigiao, :nguoinhan, :manv, :ngayba, :mahsba, :thangkt, :namkt)";

        NpgsqlCommand pCmd = new NpgsqlCommand(strSQLCommand, bsConn);

        pCmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
        pCmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
        pCmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
        pCmd.Parameters.Add(":qtbenhly", NpgsqlDbType.Varchar).Value = pQTBenhLy;
        pCmd.Parameters.Add(":kqxetnghiem", NpgsqlDbType.Varchar).Value = pKQXetNghiem;
        pCmd.Parameters.Add(":ppdieutri", NpgsqlDbType.Varchar).Value = pPPDieuTri;
        // The int argument is bound as Numeric; GetTongKetBA later joins this stored code to the
        // cachdt lookup, so e.g. pCachDT 2 shows the lookup text whose cachdt is 2 as cachdtdg.
        pCmd.Parameters.Add(":cachdt", NpgsqlDbType.Numeric).Value = pCachDT;
        pCmd.Parameters.Add(":txtptaiu", NpgsqlDbType.Varchar).Value = pTXTPTaiU;
        pCmd.Parameters.Add(":txtptaihach", NpgsqlDbType.Varchar).Value = pTXTPTaiHach;
        pCmd.Parameters.Add(":txdttaiu", NpgsqlDbType.Varchar).Value = pTXDTTaiU;
        pCmd.Parameters.Add(":txdttaihach", NpgsqlDbType.Varchar).Value = pTXDTTaiHach;
        pCmd.Parameters.Add(":phauthuat", NpgsqlDbType.Varchar).Value = pPhauThuat;
        pCmd.Parameters.Add(":txhptaiu", NpgsqlDbType.Varchar).Value = pTXHPTaiU;
        pCmd.Parameters.Add(":txhptaihach", NpgsqlDbType.Varchar).Value = pTXHPTaiHach;
        pCmd.Parameters.Add(":hoachat", NpgsqlDbType.Varchar).Value = pHoaChat;
        pCmd.Parameters.Add(":sodot", NpgsqlDbType.Numeric).Value = pSoDot;
        // dapung is stored the same way and supplies dapungdg through the dapung lookup on read.
        pCmd.Parameters.Add(":dapung", NpgsqlDbType.Numeric).Value = pDapUng;
        pCmd.Parameters.Add(":dieutrik", NpgsqlDbType.Varchar).Value = pDieuTriK;
        pCmd.Parameters.Add(":ttravien", NpgsqlDbType.Varchar).Value = pTTRaVien;
        pCmd.Parameters.Add(":huongdt", NpgsqlDbType.Varchar).Value = pHuongDT;
        pCmd.Parameters.Add(":nguoigiao", NpgsqlDbType.Varchar).Value = pNguoiGiao;
        pCmd.Parameters.Add(":nguoinhan", NpgsqlDbType.Varchar).Value = pNguoiNhan;
        pCmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
        // Date typing drops any time of day from pNgayBA, as in tkbamat.
        pCmd.Parameters.Add(":ngayba", NpgsqlDbType.Date).Value = pNgayBA;
        pCmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA;
        pCmd.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = strThang;
        pCmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = strNam;
        pCmd.ExecuteNonQuery();
      }
      catch (Exception objExce)
      {
        MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", objExce);
      }
    }

    /// <summary>
    /// Overwrites the 22 data columns of the tongketba row matching mabn, maba and makb; key
    /// columns and thangkt and namkt are not touched.
    /// </summary>
    public void UpdateExist_TongKetBA(
      string pMaBN, string pMaKB, string pMaBA, string pQTBenhLy, string pKQXetNghiem, string pPPDieuTri, int pCachDT,
      string pTXTPTaiU, string pTXTPTaiHach, string pTXDTTaiU, string pTXDTTaiHach,
      string pPhauThuat, string pTXHPTaiU, string pTXHPTaiHach, string pHoaChat,
      int pSoDot, int pDapUng, string pDieuTriK, string pTTRaVien, string pHuongDT, string pNguoiGiao, string pNguoiNhan, string pMaNV, DateTime pNgayBA, string pMaHSBA)
    {
      string strTable = oTableName.tbl_c_tongketba;

      try
      {
        // Zero matching rows is not an error here; ExecuteNonQuery's row count is not inspected.
        string strSQLCommand = "update " + strTable + " set "
          + " qtbenhly = :qtbenhly, "
          + " kqxetnghiem = :kqxetnghiem, "
          + " ppdieutri = :ppdieutri,"
          + " cachdt = :cachdt, "
          + " txtptaiu = :txtptaiu, "
          + " txtptaihach = :txtptaihach, "
          + " txdttaiu = :txdttaiu, "
          + " txdttaihach = :txdttaihach, "
          + " phauthuat = :phauthuat, "
          + " txhptaiu = :txhptaiu, "
          + " txhptaihach = :txhptaihach, "
          + " hoachat = :hoachat, "
          + " sodot = :sodot, "
          + " dapung = :dapung, "
          + " dieutrik = :dieutrik, "
          + " ttravien = :ttravien, "
          + " huongdt = :huongdt, "
          + " nguoigiao = :nguoigiao, "
          + " nguoinhan = :nguoinhan, "
          + " manv = :manv, "
          + " ngayba = :ngayba, "
          + " mahsba =:mahsba "
          + " where mabn = :mabn AND maba = :maba and "
          + " makb = :makb ";

        NpgsqlCommand pCmd = new NpgsqlCommand(strSQLCommand, bsConn);

        pCmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
        pCmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
        pCmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
        pCmd.Parameters.Add(":qtbenhly", NpgsqlDbType.Varchar).Value = pQTBenhLy;
        pCmd.Parameters.Add(":kqxetnghiem", NpgsqlDbType.Varchar).Value = pKQXetNghiem;
        pCmd.Parameters.Add(":ppdieutri", NpgsqlDbType.Varchar).Value = pPPDieuTri;
        pCmd.Parameters.Add(":cachdt", NpgsqlDbType.Numeric).Value = pCachDT;
        pCmd.Parameters.Add(":txtptaiu", NpgsqlDbType.Varchar).Value = pTXTPTaiU;
        pCmd.Parameters.Add(":txtptaihach", NpgsqlDbType.Varchar).Value = pTXTPTaiHach;
        pCmd.Parameters.Add(":txdttaiu", NpgsqlDbType.Varchar).Value = pTXDTTaiU;
        pCmd.Parameters.Add(":txdttaihach", NpgsqlDbType.Varchar).Value = pTXDTTaiHach;
        pCmd.Parameters.Add(":phauthuat", NpgsqlDbType.Varchar).Value = pPhauThuat;
        pCmd.Parameters.Add(":txhptaiu", NpgsqlDbType.Varchar).Value = pTXHPTaiU;
        pCmd.Parameters.Add(":txhptaihach", NpgsqlDbType.Varchar).Value = pTXHPTaiHach;
        pCmd.Parameters.Add(":hoachat", NpgsqlDbType.Varchar).Value = pHoaChat;
        pCmd.Parameters.Add(":sodot", NpgsqlDbType.Numeric).Value = pSoDot;
        pCmd.Parameters.Add(":dapung", NpgsqlDbType.Numeric).Value = pDapUng;
        pCmd.Parameters.Add(":dieutrik", NpgsqlDbType.Varchar).Value = pDieuTriK;
        pCmd.Parameters.Add(":ttravien", NpgsqlDbType.Varchar).Value = pTTRaVien;
        pCmd.Parameters.Add(":huongdt", NpgsqlDbType.Varchar).Value = pHuongDT;
        pCmd.Parameters.Add(":nguoigiao", NpgsqlDbType.Varchar).Value = pNguoiGiao;
        pCmd.Parameters.Add(":nguoinhan", NpgsqlDbType.Varchar).Value = pNguoiNhan;
        pCmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
        pCmd.Parameters.Add(":ngayba", NpgsqlDbType.Date).Value = pNgayBA;
        pCmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA;
        pCmd.ExecuteNonQuery();
      }
      catch (Exception objExce)
      {
        MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", objExce);
      }
    }

    /// <summary>
    /// Returns the pshspa list rows for the patient and record with tenhspa from the lookup table.
    /// </summary>
    public DataTable GetHSPA(string pMaBN, string pMaBA, string pMaHSBA)
    {
      string strSql_Select = "";
      string
        hs_table = oTableName.tbl_c_pshspa,
        dm_table = oTableName.tbl_dmhspa;

      strSql_Select = " select hs.*, dm.tenhspa ";
      strSql_Select += " from " + hs_table + " hs ";
      // The left join keeps list rows whose mahspa has no lookup entry; their tenhspa is NULL.
      strSql_Select += " left join " + dm_table + " dm on hs.mahspa = dm.mahspa ";
      strSql_Select += " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";

      return GetTable(strSql_Select);
    }

    /// <summary>
    /// Returns the same rows and columns as the three-argument overload.
    /// </summary>
    public DataTable GetHSPA(string pMaBN, string pMaBA)
    {
      string strSql_Select = "";
      string
        hs_table = oTableName.tbl_c_pshspa,
        dm_table = oTableName.tbl_dmhspa;

      strSql_Select = " select hs.*, dm.tenhspa ";
      strSql_Select += " from " + hs_table + " hs ";
      strSql_Select += " left join " + dm_table + " dm on hs.mahspa = dm.mahspa ";
      strSql_Select += " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";

      return GetTable(strSql_Select);
    }

    /// <summary>
    /// Replaces the whole pshspa list of one record with the rows of pTable: the first save
    /// inserts, later saves delete and reinsert, so rows absent from pTable disappear from the
    /// table.
    /// </summary>
    public void Insert_HSPA(string pMaBN, string pMaKB, string pMaBA, DataTable pTable, string pMaHSBA)
    {
      string strTable = oTableName.tbl_c_pshspa;
      // pTable may be empty; an existing list is then deleted and nothing is inserted, leaving the
      // record with no list rows.
      if (!CheckExist(strTable, pMaBN, pMaBA, pMaHSBA))
      {
        AddNew_HSPA(pMaBN, pMaKB, pMaBA, pTable, pMaHSBA);
      }
      else
      {
        // Delete_HSPA matches makb as well as the two keys CheckExist used, and it reports its own
        // errors and returns normally, so AddNew_HSPA runs next in every case.
        Delete_HSPA(pMaBN, pMaKB, pMaBA, pMaHSBA);
        AddNew_HSPA(pMaBN, pMaKB, pMaBA, pTable, pMaHSBA);
      }
    }

    /// <summary>
    /// Inserts one row per DataRow through the per-row overload; pTable needs mahspa and soto
    /// columns, otherwise the indexer throws, the outer catch reports it, and the loop stops at
    /// that row.
    /// </summary>
    public void AddNew_HSPA(string pMaBN, string pMaKB, string pMaBA, DataTable pTable, string pMaHSBA)
    {
      try
      {
        foreach (DataRow dr in pTable.Rows)
        {
          // A DBNull mahspa becomes "" because DBNull.ToString() returns the empty string; soto
          // passes through as object, so a DBNull soto is written as NULL. The per-row insert has
          // its own catch, so one failing row shows a message and the loop moves on to the next.
          AddNew_HSPA(pMaBN, pMaKB, pMaBA, dr["mahspa"]?.ToString() ?? "", dr["soto"], pMaHSBA);
        }
      }
      catch (Exception objExce)
      {
        MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", objExce);
      }
    }

    /// <summary>
    /// Inserts one list row; soto is bound as Numeric from whatever object is given, and thangkt
    /// and namkt come from the adapter's period.
    /// </summary>
    public void AddNew_HSPA(string pMaBN, string pMaKB, string pMaBA, string pMaHSPA, object pSoTo, string pMaHSBA)
    {
      string strTable = oTableName.tbl_c_pshspa;
      try
      {
        string strSQLCommand = "insert into " + strTable + "(mabn, makb, maba, mahspa, soto, mahsba, thangkt, namkt) "
          + " values (:mabn, :makb, :maba, :mahspa, :soto, :mahsba, :thangkt, :namkt)";

        NpgsqlCommand pCmd = new NpgsqlCommand(strSQLCommand, bsConn);

        pCmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
        pCmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
        pCmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
        pCmd.Parameters.Add(":mahspa", NpgsqlDbType.Varchar).Value = pMaHSPA;
        pCmd.Parameters.Add(":soto", NpgsqlDbType.Numeric).Value = pSoTo;
        pCmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA;
        pCmd.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = strThang;
        pCmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = strNam;
        pCmd.ExecuteNonQuery();
      }
      catch (Exception objExce)
      {
        MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", objExce);
      }
    }

    /// <summary>
    /// Removes every pshspa row matching mabn, maba and makb in one statement; Insert_HSPA calls it
    /// before reinserting.
    /// </summary>
    public void Delete_HSPA(string pMaBN, string pMaKB, string pMaBA, string pMaHSBA)
    {
      string strTable = oTableName.tbl_c_pshspa;

      try
      {
        string strSQLCommand = "delete from " + strTable + " where "
          + " mabn = :mabn AND maba = :maba and "
          + " makb = :makb ";

        NpgsqlCommand pCmd = new NpgsqlCommand(strSQLCommand, bsConn);

        pCmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
        pCmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
        pCmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
        pCmd.ExecuteNonQuery();
      }
      catch (Exception objExce)
      {
        MsgBoxAdv.Error("Lỗi khi xóa dữ liệu !", objExce);
      }
    }

    /// <summary>
    /// Same delete-and-reinsert replacement as Insert_HSPA, applied to the tksanbdphauthuat rows of
    /// one record.
    /// </summary>
    public void Insert_SANPT(string pMaBN, string pMaKB, string pMaBA, DataTable pTable)
    {
      string strTable = oTableName.tbl_c_tksanbdphauthuat;
      if (!CheckExist(strTable, pMaBN, pMaBA, ""))
      {
        AddNew_SANPT(pMaBN, pMaKB, pMaBA, pTable);
      }
      else
      {
        // Delete_SANPT filters on makb as well as the two keys CheckExist used.
        Delete_SANPT(pMaBN, pMaKB, pMaBA);
        AddNew_SANPT(pMaBN, pMaKB, pMaBA, pTable);
      }
    }

    /// <summary>
    /// Reads id, ngaypt, mappvc, mabspt and mabsgm from each row of pTable; a missing column throws
    /// from the indexer and the outer catch stops the loop there.
    /// </summary>
    public void AddNew_SANPT(string pMaBN, string pMaKB, string pMaBA, DataTable pTable)
    {
      try
      {
        foreach (DataRow dr in pTable.Rows)
        {
          // Operator precedence groups the date as ("" + dr["ngaypt"]) == "" ? null :
          // Convert.ToDateTime(...): a DBNull cell concatenates to "" and gives a null date, while
          // any other value goes through Convert.ToDateTime, which throws for text it cannot parse
          // and ends the loop in the outer catch.
          AddNew_SANPT(pMaBN, pMaKB, pMaBA,
            dr["id"]?.ToString() ?? "", "" + dr["ngaypt"] == "" ? (DateTime?)null : Convert.ToDateTime(dr["ngaypt"]),
            dr["mappvc"]?.ToString() ?? "", dr["mabspt"]?.ToString() ?? "", dr["mabsgm"]?.ToString() ?? "");
        }
      }
      catch (Exception objExce)
      {
        MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", objExce);
      }
    }

    /// <summary>
    /// Inserts one tksanbdphauthuat row; pNgayPT is nullable, so a row without a date can be
    /// stored.
    /// </summary>
    public void AddNew_SANPT(string pMaBN, string pMaKB, string pMaBA, string pID, DateTime? pNgayPT, string pMaPPVC,
      string pMaBSPT, string pMaBSGM)
    {
      string strTable = oTableName.tbl_c_tksanbdphauthuat;
      try
      {
        string strSQLCommand = "insert into " + strTable + "(mabn, makb, maba, id, ngaypt, mappvc, mabspt, mabsgm, thangkt, namkt) "
          + " values (:mabn, :makb, :maba, :id, :ngaypt, :mappvc, :mabspt, :mabsgm, :thangkt, :namkt)";

        NpgsqlCommand pCmd = new NpgsqlCommand(strSQLCommand, bsConn);

        pCmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
        pCmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
        pCmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
        pCmd.Parameters.Add(":id", NpgsqlDbType.Varchar).Value = pID;
        // Casting to object before ?? turns a null DateTime? into DBNull.Value, which Npgsql sends
        // as SQL NULL; a present value is boxed as its DateTime.
        pCmd.Parameters.Add(":ngaypt", NpgsqlDbType.Timestamp).Value = (object)pNgayPT ?? DBNull.Value;
        pCmd.Parameters.Add(":mappvc", NpgsqlDbType.Varchar).Value = pMaPPVC;
        pCmd.Parameters.Add(":mabspt", NpgsqlDbType.Varchar).Value = pMaBSPT;
        pCmd.Parameters.Add(":mabsgm", NpgsqlDbType.Varchar).Value = pMaBSGM;
        pCmd.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = strThang;
        pCmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = strNam;
        pCmd.ExecuteNonQuery();
      }
      catch (Exception objExce)
      {
        MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", objExce);
      }
    }

    /// <summary>
    /// Removes every tksanbdphauthuat row matching mabn, maba and makb; Insert_SANPT calls it
    /// before reinserting the list.
    /// </summary>
    public void Delete_SANPT(string pMaBN, string pMaKB, string pMaBA)
    {
      string strTable = oTableName.tbl_c_tksanbdphauthuat;

      try
      {
        string strSQLCommand = "delete from " + strTable + " where "
          + " mabn = :mabn AND maba = :maba and "
          + " makb = :makb ";

        NpgsqlCommand pCmd = new NpgsqlCommand(strSQLCommand, bsConn);

        pCmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
        pCmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
        pCmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
        pCmd.ExecuteNonQuery();
      }
      catch (Exception objExce)
      {
        MsgBoxAdv.Error("Lỗi khi xóa dữ liệu !", objExce);
      }
    }
    #endregion
  }
}
