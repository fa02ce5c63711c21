/*
 * Runs the inpatient queries and writes for this adapter over the shared connection bsConn. It
 * lists a department's current inpatients with their latest bed order, saves and reads biopsy
 * records, and resolves working days and discharge months. It also tests prescriptions against
 * insurance-card expiry, reads an admission sheet, counts transfers, records operating-room rows
 * and sets a discharge pay percentage. Text values are either spliced into SQL through SqlText or
 * bound as Npgsql parameters. Most writes begin a transaction on bsConn and commit it, or roll it
 * back and rethrow on an exception. InsertSinhThiet first checks for an existing row and then
 * calls either UpSinhThiet or InSinhThiet.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Npgsql;
using NpgsqlTypes;
using DataAccess.Entity;
namespace DataAccess.Adapter
{
    public partial class KhamBenhAdapter : PgFunctions
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, so O'Neil
        /// becomes O''Neil. A null input returns null, and C# concatenation turns null into
        /// nothing, so the literal becomes ''.
        /// </summary>
        private static string SqlText(string pValue)
        {
            return pValue == null ? null : pValue.Replace("'", "''");
        }
        #region CHIDINHGIUONGBENH
        /// <summary>
        /// Returns one row per inpatient record of department pMaDV who is still admitted, with
        /// patient, age, diagnosis and room columns. It also adds the most recent single-quantity
        /// bed order found for that record, or nulls when there is none.
        /// </summary>
        public DataTable GetChiDinhGiuongBenh(string pMaDV)
        {
            // Builds a yyyyMMdd integer from dNgayChonLV by left-padding month and day to two
            // digits, so month 7 and day 9 become 07 and 09 before the three parts are joined and
            // parsed.
            int iNgay = Convert.ToInt32(dNgayChonLV.Year.ToString()+dNgayChonLV.Month.ToString().PadLeft(2,'0')+dNgayChonLV.Day.ToString().PadLeft(2,'0'));
            string strNoiTru, strDmBenhNhan, strDmHSBA, strNhanVien, strXuTri, strNghe,strDoiTuong, strDanToc, strTonGiao, strCLS, strChuyenPhong, strPSDangKy, strChiDinhCLS;
            // When CheckKetChuyen reports false for strThang, the four period tables (inpatients,
            // registrations, room moves, test orders) come from the tbl_c_ names; otherwise they
            // come from the tbl_s_ names.
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {

                strNoiTru = oTableName.tbl_c_bnnoitru;
                strPSDangKy = oTableName.tbl_c_psdangky;
                strChuyenPhong = oTableName.tbl_c_chuyenphong;
                strChiDinhCLS = oTableName.tbl_c_chidinhcls;
                
            }
            else
            {
                strNoiTru = oTableName.tbl_s_bnnoitru;
                strPSDangKy = oTableName.tbl_s_psdangky;
                strChuyenPhong = oTableName.tbl_s_chuyenphong;
                strChiDinhCLS = oTableName.tbl_s_chidinhcls;
            }
            // The catalog table names below are the same whichever period tables were chosen
            // above.
            strDmBenhNhan = oTableName.tbl_dmbenhnhan;
            strDmHSBA = oTableName.tbl_dmhsba;
            strNhanVien = oTableName.tbl_dmnhanvien;
            strXuTri = oTableName.tbl_dmxutri;
            strNghe = oTableName.tbl_dmnghe;
            strDoiTuong = oTableName.tbl_dmdoituong;
            strDanToc = oTableName.tbl_dmdantoc;
            strTonGiao = oTableName.tbl_dmtongiao;
            strCLS = oTableName.tbl_dmcls;
            
            // Age unit 1 shows blank, 2 shows Tháng and 3 shows Ngày, so age 5 with unit 2 gives
            // dvtuoi '5 Th'. The LATERAL subquery runs once per inpatient row and keeps only the
            // newest (ngaykcb DESC, limit 1) undeleted inpatient order for catalog stock GB with
            // quantity 1. Because the lateral join is LEFT, patients with no such order still
            // appear with null order columns. Year and month texts are joined and cast to a number
            // shaped YYYYMM, which must be above iThang03 and at most iThanght. This relies on
            // months being stored as two digits. The final nt.ravien = 0 keeps only rows not yet
            // discharged, whatever the OR before it allows.
            string strSql = " SELECT nt.mabn, nt.makb, nt.maba, bn.holot, bn.ten, nt.ngayvv, nt.ngayrv, "
                         + " dk.tuoi, CASE WHEN dk.dvttuoi = 1 THEN ' ' "
                         + " WHEN dk.dvttuoi = 2 THEN 'Tháng' "
                         + " WHEN dk.dvttuoi = 3 THEN 'Ngày' END as dvttuoi, "
                         + " cast(dk.tuoi as varchar)||' '|| CASE WHEN dk.dvttuoi = 1 THEN 'T' "
                         + " WHEN dk.dvttuoi = 2 THEN 'Th' "
                         + " WHEN dk.dvttuoi = 3 THEN 'Ng' END as dvtuoi, "
                         + " CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END as gioitinh, "
                         + " nt.madt, nt.mathe, nt.maphong, nt.sogiuong, nt.maicd, nt.kqcdoan, nt.maicdp, nt.kqcdoanp, "
                         + " nt.manv, CASE WHEN  nt.ngaykcb is null THEN nt.ngayvv ELSE nt.ngaykcb END as ngaykcb, nt.iddienbien, "
                         + " cls.macls, cls.tencls, cls.soluong, cls.dongia, cls.giabh, cls.chenhlech, cls.miengiam, cls.ptmiengiam, cls.thanhtien, cls.dichvu, cls.thanhtienmg"
                         + " FROM " + strNoiTru + " nt "
                         + " LEFT JOIN " + strDmBenhNhan + " bn on nt.mabn = bn.mabn "
                         + " LEFT JOIN " + strPSDangKy + " dk on nt.makb = dk.makb and nt.mabn = dk.mabn"
                         + " LEFT JOIN " + strNhanVien + " bs on nt.manv = bs.manv "
                         + " LEFT JOIN LATERAL "
                         + "       (" 
                         + "           select ls.maba, ls.macls, dm.tencls, ls.soluong, ls.dongia, ls.giabh, ls.chenhlech, ls.miengiam, ls.ptmiengiam, ls.thanhtien, ls.dichvu, ls.thanhtienmg " 
                         + "           from " + strChiDinhCLS + " ls " 
                         + "              left outer join " + strCLS + " dm on ls.macls = dm.macls"
                         + "           left outer join " + strNoiTru + " nt1 on ls.maba = nt1.maba" 
                         + "           where "
                         + "   dm.kho = 'GB' and ls.noitru = 1 and ls.xoa = 0 and ls.soluong = 1 "
                         + "          AND ls.maba = nt.maba "
                         + "          AND nt1.namvien = 1 "
                         + "          AND ls.madv = '" + SqlText(pMaDV) + "'"
                         + "          AND nt1.madv = '" + SqlText(pMaDV) + "'"
                         + "          AND ((nt1.namkt||nt1.thangkt)::numeric) > " + iThang03.ToString()
                         + "          AND ((nt1.namkt||nt1.thangkt)::numeric) <= " + iThanght.ToString()
                         + "          AND (nt1.ravien = 0 OR (nt1.ravien != 0 AND ((nt1.namrv||nt1.thangrv)::numeric) >= " + iThanght.ToString() + "))"
                         + "           order by ls.ngaykcb DESC " 
                         + "           limit 1 "
                         + "       ) cls "
                         + "         on nt.maba = cls.maba "
                         + " WHERE nt.namvien = 1 "
                         + "        AND nt.madv = '" + SqlText(pMaDV) + "'"
                         + "        AND ((nt.namkt||nt.thangkt)::numeric) > " + iThang03.ToString() + " AND ((nt.namkt||nt.thangkt)::numeric) <= " + iThanght.ToString()
                         + " AND (nt.ravien = 0 OR (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) >= " + iThanght.ToString() + "))"
                         + "        AND nt.ravien = 0 ";

            // GetTable runs the text as built; every value in it has already been quoted or
            // formatted above.
            DataTable tbData = GetTable("", strSql);
            return tbData;
        }
        #endregion
        #region KHOASINHTHIET
        //CẬP NHẬT SINH THIỆT
        public void UpdateDiVat(string pMaBN, string pMaBA, string pMaCLS, string pDiVat,DateTime pNgayKCB)
        {
            // Sets divat on current.chidinhcls rows matching patient, record and test. The
            // timestamp is matched part by part, from second up to year. In PostgreSQL,
            // date_part('second') includes any fraction, so only rows stored with whole seconds
            // can equal pNgayKCB.Second. No transaction is used, and zero matching rows is not an
            // error.
            string sqlUpdate = " UPDATE current.chidinhcls SET divat ='" + SqlText(pDiVat) + "' "
                            + " WHERE mabn = '" + SqlText(pMaBN) + "'   "
                            + "   AND maba ='" + SqlText(pMaBA) + "'  "
                            + "   AND macls ='" + SqlText(pMaCLS) + "'  "
                            + "   AND date_part('second',ngaykcb) = " + pNgayKCB.Second.ToString() + "  "
                            + "   AND date_part('minute',ngaykcb) = " + pNgayKCB.Minute.ToString() + "  "
                            + "   AND date_part('hour',ngaykcb) = " + pNgayKCB.Hour.ToString() + "  "
                            + "   AND date_part('day',ngaykcb) = " + pNgayKCB.Day.ToString() + "  "
                            + "   AND date_part('month',ngaykcb) = " + pNgayKCB.Month.ToString() + "  "
                            + "   AND date_part('year',ngaykcb) = " + pNgayKCB.Year.ToString() + "";
            // Executes directly on bsConn, so the connection must already be open.
            NpgsqlCommand dbCommand = new NpgsqlCommand(sqlUpdate, bsConn);
            dbCommand.ExecuteNonQuery();
        }
        /// <summary>
        /// Saves a biopsy record keyed by patient, record, test and exact ngaykcb. It first asks
        /// whether that key exists and then updates the row or inserts a new one. Each of the two
        /// steps commits its own transaction.
        /// </summary>
        public void InsertSinhThiet(string pMaBN, string pMaBA, string pMaCLS, DateTime pNgayKCB, string pLayTu, string pCoDinh, DateTime pNgayCoDinh, string pTomTat, string pQuaTrinhDT, string pNhanXet, string pKQLanTruoc,string pChanDoanLS)
        {
            bool ktSinhThiet = false;
            try
            {
                // The transaction wraps only the existence check and is committed as soon as the
                // answer is read.
                NpgsqlTransaction trans = bsConn.BeginTransaction();
                string sqlSelect = " SELECT EXISTS( SELECT maba FROM current.pssinhthiet "
                         + " WHERE mabn = '" + SqlText(pMaBN) + "' "
                         + "     and maba = '" + SqlText(pMaBA) + "' "
                         + "     and macls = '" + SqlText(pMaCLS) + "' "
                         + "     and ngaykcb = :ngaykcb) ";
                NpgsqlCommand dbCommand = new NpgsqlCommand(sqlSelect, bsConn);
                dbCommand.Parameters.AddWithValue("ngaykcb", pNgayKCB);
                dbCommand.Transaction = trans;
                // EXISTS yields a single boolean, so the scalar converts directly.
                ktSinhThiet = Convert.ToBoolean(dbCommand.ExecuteScalar());
                trans.Commit();
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            // An existing key is overwritten with the new field values; a missing key gets a fresh
            // row.
            if (ktSinhThiet == true)
            {
                //Nhập
                UpSinhThiet(pMaBN, pMaBA, pMaCLS, pNgayKCB, pLayTu, pCoDinh, pNgayCoDinh, pTomTat, pQuaTrinhDT, pNhanXet, pKQLanTruoc,pChanDoanLS);
            }
            else
            {
                //Nhập
                InSinhThiet(pMaBN, pMaBA, pMaCLS, pNgayKCB, pLayTu, pCoDinh, pNgayCoDinh, pTomTat, pQuaTrinhDT, pNhanXet, pKQLanTruoc,pChanDoanLS);
            }
        }
        /// <summary>
        /// Inserts one biopsy row with noitru fixed at 1. makb is looked up from current.bnnoitru
        /// by patient and record, takes the first match, and is null when no inpatient row exists.
        /// </summary>
        private void InSinhThiet(string pMaBN, string pMaBA, string pMaCLS, DateTime pNgayKCB, string pLayTu, string pCoDinh, DateTime pNgayCoDinh, string pTomTat, string pQuaTrinhDT, string pNhanXet, string pKQLanTruoc, string pChanDoanLS)
        {
            NpgsqlTransaction trans = null;
            try
            {
                trans = bsConn.BeginTransaction();
                string sqlInsert = " INSERT INTO current.pssinhthiet "
                                + " ( mabn, makb,maba, noitru, macls, ngaykcb,  "
                                + "   duoclaytu, dungdichcodinh, ngaycodinh, tomtat, quatrinhdieutri, nhanxetdaithelaysinhthiet, ketqualantruoc,  "
                                + "   chandoanlamsang ) "
                                + "  VALUES (:mabn, (SELECT makb FROM current.bnnoitru WHERE mabn = :mabn AND maba = :maba LIMIT 1), :maba, :noitru, :macls, :ngaykcb, :duoclaytu, :dungdichcodinh, "
                                + "  :ngaycodinh, :tomtat, :quatrinhdieutri, :nhanxetdaithelaysinhthiet, "
                                + "  :ketqualantruoc, :chandoanlamsang )";
                NpgsqlCommand cmdInsert = new NpgsqlCommand(sqlInsert, bsConn);
                // Npgsql binds a named parameter wherever its name appears, so mabn and maba serve
                // both the VALUES list and the makb subquery.
                cmdInsert.Parameters.Add(new NpgsqlParameter("mabn", pMaBN)); ;
                cmdInsert.Parameters.Add(new NpgsqlParameter("maba", pMaBA));
                cmdInsert.Parameters.Add(new NpgsqlParameter("noitru", 1));
                cmdInsert.Parameters.Add(new NpgsqlParameter("macls", pMaCLS));
                cmdInsert.Parameters.Add(new NpgsqlParameter("ngaykcb", pNgayKCB));
                cmdInsert.Parameters.Add(new NpgsqlParameter("duoclaytu", pLayTu));
                cmdInsert.Parameters.Add(new NpgsqlParameter("dungdichcodinh", pCoDinh));
                cmdInsert.Parameters.Add(new NpgsqlParameter("ngaycodinh", pNgayCoDinh));
                cmdInsert.Parameters.Add(new NpgsqlParameter("tomtat", pTomTat));
                cmdInsert.Parameters.Add(new NpgsqlParameter("quatrinhdieutri", pQuaTrinhDT));
                cmdInsert.Parameters.Add(new NpgsqlParameter("nhanxetdaithelaysinhthiet", pNhanXet));
                cmdInsert.Parameters.Add(new NpgsqlParameter("ketqualantruoc", pKQLanTruoc));
                cmdInsert.Parameters.Add(new NpgsqlParameter("chandoanlamsang", pChanDoanLS));
                cmdInsert.Transaction = trans;
                cmdInsert.ExecuteNonQuery();
                trans.Commit();
            }
            catch (Exception exp)
            {
                // trans stays null if BeginTransaction itself failed, so rollback is attempted
                // only when a transaction was actually opened; the exception is then rethrown.
                if (trans != null) trans.Rollback();
                throw exp;
            }

        }
        /// <summary>
        /// Overwrites the eight descriptive biopsy columns on every row matching patient, record,
        /// test and exact ngaykcb; the key columns are left unchanged.
        /// </summary>
        private void UpSinhThiet(string pMaBN, string pMaBA, string pMaCLS, DateTime pNgayKCB, string pLayTu, string pCoDinh, DateTime pNgayCoDinh, string pTomTat, string pQuaTrinhDT, string pNhanXet, string pKQLanTruoc, string pChanDoanLS)
        {
            NpgsqlTransaction trans = null;
            try
            {
                trans = bsConn.BeginTransaction();
                string sqlUpdate = " UPDATE current.pssinhthiet SET "
                        + "         duoclaytu =:duoclaytu, "
                        + "         dungdichcodinh =:dungdichcodinh, "
                        + "         ngaycodinh =:ngaycodinh, "
                        + "         tomtat =:tomtat, "
                        + "         quatrinhdieutri =:quatrinhdieutri, "
                        + "         nhanxetdaithelaysinhthiet =:nhanxetdaithelaysinhthiet, "
                        + "         ketqualantruoc =:ketqualantruoc, "
                        + "         chandoanlamsang =:chandoanlamsang "
                        + "   WHERE mabn =:mabn AND maba = :maba AND macls =:macls AND ngaykcb = :ngaykcb";
                NpgsqlCommand cmdUpdate = new NpgsqlCommand(sqlUpdate, bsConn);
                cmdUpdate.Parameters.Add(new NpgsqlParameter("mabn", pMaBN)); ;
                cmdUpdate.Parameters.Add(new NpgsqlParameter("maba", pMaBA));
                cmdUpdate.Parameters.Add(new NpgsqlParameter("noitru", 1));
                cmdUpdate.Parameters.Add(new NpgsqlParameter("macls", pMaCLS));
                cmdUpdate.Parameters.Add(new NpgsqlParameter("ngaykcb", pNgayKCB));
                cmdUpdate.Parameters.Add(new NpgsqlParameter("duoclaytu", pLayTu));
                cmdUpdate.Parameters.Add(new NpgsqlParameter("dungdichcodinh", pCoDinh));
                cmdUpdate.Parameters.Add(new NpgsqlParameter("ngaycodinh", pNgayCoDinh));
                cmdUpdate.Parameters.Add(new NpgsqlParameter("tomtat", pTomTat));
                cmdUpdate.Parameters.Add(new NpgsqlParameter("quatrinhdieutri", pQuaTrinhDT));
                cmdUpdate.Parameters.Add(new NpgsqlParameter("nhanxetdaithelaysinhthiet", pNhanXet));
                cmdUpdate.Parameters.Add(new NpgsqlParameter("ketqualantruoc", pKQLanTruoc));
                cmdUpdate.Parameters.Add(new NpgsqlParameter("chandoanlamsang", pChanDoanLS));
                cmdUpdate.Transaction = trans;
                cmdUpdate.ExecuteNonQuery();
                trans.Commit();
            }
            catch (Exception exp)
            {
                // Rolls back only a transaction that was opened, then rethrows to the caller.
                if (trans != null) trans.Rollback();
                throw exp;
            }
        }
        // LẤY BẢNG SINH THIỆT
        public Hashtable GetSinhThiet(string pMaBN, string pMaBA, string pMaCLS, DateTime pNgayKCB)
        {
            // The empty table created here is replaced by whatever GetOneRow returns.
            Hashtable htaSinhThiet = new Hashtable();
            // Matches ngaykcb component by component like UpdateDiVat, so the same whole-seconds
            // rule applies here. This differs from the exact timestamp equality used by
            // InsertSinhThiet and UpSinhThiet.
            string sqlSelect = " SELECT * FROM current.pssinhthiet "
            + " WHERE macls ='" + SqlText(pMaCLS) + "' "
            + " AND mabn ='" + SqlText(pMaBN) + "' "
            + " AND maba ='" + SqlText(pMaBA) + "' "
            + " AND date_part('second',ngaykcb) = " + pNgayKCB.Second.ToString()
            + " AND date_part('minute',ngaykcb) = " + pNgayKCB.Minute.ToString()
            + " AND date_part('hour',ngaykcb) = " + pNgayKCB.Hour.ToString()
            + " AND date_part('day',ngaykcb) = " + pNgayKCB.Day.ToString()
            + " AND date_part('month',ngaykcb) = " + pNgayKCB.Month.ToString()
            + " AND date_part('year',ngaykcb) = " + pNgayKCB.Year.ToString() ;
            return htaSinhThiet = base.GetOneRow(sqlSelect);
        }
        #endregion
        #region GĐ_THANHTOÁN_RAVIÊN
        /// <summary>
        /// Looks in current.ngaylv for a working day equal to pNgay (yyyyMMdd text) filed under the
        /// month key built as pThangKT/pNamKT, shaped MM/YYYY. The one-row result holds that day's
        /// formatted text when such a row exists.
        /// </summary>
        public Hashtable XuatVienKhacThang(string pThangKT, string pNamKT, string pNgay)
        {
            Hashtable ht = new Hashtable();
            string sql = " SELECT to_char(ngay::date, 'yyyyMMdd') " 
                         + " FROM current.ngaylv "
                         + " WHERE thang ='"+ SqlText(pThangKT)+"/"+SqlText(pNamKT)+"' AND to_char(ngay::date, 'yyyyMMdd')='" + SqlText(pNgay) + "'";
            return ht = base.GetOneRow(sql);
        }
        public Hashtable LayTNTheoNgayXV(string pNgay)
        {
            Hashtable ht = new Hashtable();
            // In PostgreSQL, substr starting at 0 with length 3 yields only the first two
            // characters. A trimmed MM/YYYY value therefore gives month MM, and substr from
            // position 4 gives YYYY.
            string sql = " SELECT substr(trim(thang),0,3) as thang, substr(trim(thang),4) as nam " 
                         + " FROM current.ngaylv "
                         + " WHERE to_char(ngay::date, 'yyyyMMdd')='" + SqlText(pNgay) + "' "
                         +" ORDER BY substr(trim(thang),4) DESC, substr(trim(thang),0,3) DESC "
                         + " LIMIT 1 ";
            return ht = base.GetOneRow(sql);
        }
        /// <summary>
        /// Writes discharge month and year to every current.bnnoitru row of the patient and record
        /// inside its own transaction, rolling back and rethrowing on failure.
        /// </summary>
        public void UpdateNgayXV(string pMaBN, string pMaBA, string pThangRV, string pNamRV)
        {
            NpgsqlTransaction trans = null;
            try
            {
                trans = bsConn.BeginTransaction();
                string sqlUpdate = " UPDATE current.bnnoitru SET "
                        + "         thangrv =:thangrv, "
                        + "         namrv =:namrv "
                        + "   WHERE mabn =:mabn AND maba = :maba ";
                NpgsqlCommand cmdUpdate = new NpgsqlCommand(sqlUpdate, bsConn);
                cmdUpdate.Parameters.Add(new NpgsqlParameter("mabn", pMaBN)); ;
                cmdUpdate.Parameters.Add(new NpgsqlParameter("maba", pMaBA));
                cmdUpdate.Parameters.Add(new NpgsqlParameter("thangrv", pThangRV));
                cmdUpdate.Parameters.Add(new NpgsqlParameter("namrv", pNamRV));
                cmdUpdate.Transaction = trans;
                cmdUpdate.ExecuteNonQuery();
                trans.Commit();
            }
            catch (Exception exp)
            {
                if (trans != null) trans.Rollback();
                throw exp;
            }
        }
        #endregion
        #region KIỂM TRA CẬN LÂM SÀNG CÓ VẬT TƯ
        /// <summary>
        /// Returns the vattu flag of an active (sudung = 1) test catalog entry, matching the code
        /// case-insensitively.
        /// </summary>
        public Int32 KTCLScoVT(string pMaCLS)
        {
            string sqlSelect = " SELECT COALESCE(vattu,0) "
                            + " FROM current.dmcls "
                            + " WHERE upper(macls)=upper('" + SqlText(pMaCLS) + "') "
                            + "     AND COALESCE(sudung,0) = 1";
            // Prefixing 0 turns a missing value into 0. A null result concatenates as nothing, and
            // DBNull.ToString() is empty. A value of 1 becomes "01" and parses to 1.
            return Convert.ToInt16("0" + GetOneValue(sqlSelect));
        }
        #endregion
        #region CHANGEXUATVIEN
        /// <summary>
        /// Reads the grace-day count for a card prefix (case-insensitive) and management code
        /// (exact); it returns 0 when no row is found.
        /// </summary>
        public int GetSoNgayGH(string pMaCC, string pMaQL)
        {
            string sqlSelect = " SELECT COALESCE(songay,0) "
                            + " FROM current.dmchucai "
                            + " WHERE upper(macc)=upper('" + SqlText(pMaCC) + "') "
                            + "     AND maql='" + SqlText(pMaQL) + "'";
            return Convert.ToInt16("0" + GetOneValue(sqlSelect));
        }
        /// <summary>
        /// Returns true only when macc is not KT, toaxuatvien is true, the patient type's bhyt flag
        /// is 1 or 2, and the prescription end is later than the card expiry plus grace days. The
        /// prescription end is ngayratoa plus ngayuong days, and the card expiry is hsdkt. With 15
        /// grace days, a prescription issued 10 days before hsdkt for 30 days ends 20 days after
        /// hsdkt, which is past the 15-day limit, so the result is true.
        /// </summary>
        public bool checkToaRVBH(DateTime hsdkt, DateTime ngayratoa, string mathe, string macc, string madt, int ngayuong, bool toaxuatvien)
        {
            bool thevalidatetoa = false;
            
            // Grace days come from the card number mathe, not from the macc argument, and are read
            // before any check. A null mathe or one shorter than three characters therefore throws
            // here.
            int soNgayGH = getSoNgayGH(mathe);
            DateTime ngayhethangiaTuHSD = hsdkt.AddDays(soNgayGH);
            try
            {
                // macc must not be null, because Equals is called on it.
                if (macc.Equals("KT")
                    || toaxuatvien == false)
                {
                    thevalidatetoa = false;
                }
                else
                {
                    // Each comparison calls checkDoiTuong again, so a non-matching type costs two
                    // queries.
                    if (checkDoiTuong(madt) == 1
                        || checkDoiTuong(madt) == 2)
                    {
                        if (ngayratoa.AddDays(ngayuong) > ngayhethangiaTuHSD)
                            thevalidatetoa = true;
                    }
                    else
                    {
                        thevalidatetoa = false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return thevalidatetoa;
        }
        /// <summary>
        /// Splits the card number into its first two characters as macc and its third as maql, then
        /// reads songay. An empty card number skips the query and yields 0 grace days.
        /// </summary>
        private int getSoNgayGH(string mathe)
        {
            int ngaygiathem = 0;
            string query = "";
            try
            {
                if (!mathe.Equals(""))
                {
                    string macc = mathe.Substring(0, 2);
                    string maql = mathe.Substring(2, 1);
                    query = " SELECT DISTINCT COALESCE(songay,0)    " +
                        " FROM current.dmchucai "+
                        " WHERE macc = '" + SqlText(macc) + "' AND maql = '" + SqlText(maql) + "' ";
                    ngaygiathem = Convert.ToInt16("0" + GetOneValue(query));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ngaygiathem;

        }

        /// <summary>
        /// Returns the bhyt flag of patient type madt, or 0 when the type is missing or the flag is
        /// null.
        /// </summary>
        private int checkDoiTuong(string madt)
        {
            string sqlSelect = " SELECT COALESCE(bhyt,0) "
                            + " FROM current.dmdoituong "
                            + " WHERE madt = '" + SqlText(madt) + "'";
            return Convert.ToInt16("0" + GetOneValue(sqlSelect));
        }
        #endregion
        #region PHIEU_NHAPVIEN
        /// <summary>
        /// Reads one admission-sheet row for a patient and visit, matched case-insensitively, by
        /// joining the inpatient record with exam, registration, vitals, history and catalog
        /// tables.
        /// </summary>
        public Hashtable htGetPhieuNhapVien(string pMaBN, string pMaKB, string pMaBV)
        {
            Hashtable ht = new Hashtable();
            try
            {
                string strSql = "";
                // For this pMaBV value, patient type, card number, registering hospital and card
                // validity dates are taken from the inpatient row NT, and the type name is joined
                // on NT.madt.
                if (pMaBV == "92003")
                {
                    strSql = "";
                    strSql = " SELECT distinct NT.mabn, NT.makb, NT.maba, NT.ngayvv, NT.madvvv, tendv, KB.maphong, PH.tenphong, NT.buong, NT.sogiuong, NT.noigt, NT.cdoantd, "
                            + "     (BN.holot || ' ' ||  BN.ten ) as hoten, hinh, tuoi, (case when dvttuoi = 1 then '' when dvttuoi = 2 then 'Tháng' else 'Ngày' end) as dvttuoi, "
                            + "     (case when BN.gioitinh = 1 then 'Nam' else 'Nữ' end) as gioitinh, loaiqh, hotenqh, diachiqh, dienthoaiqh, "
                            + "     NT.manvvv, (NV.holot || ' '|| NV.ten) as hotenbs, "
                            + "     NT.lydovv, maicdvv, kqcdoanvv, maicdpvv, kqcdoanpvv,  NT.mahsba, HS.tenhsba, tinhtrangvv, NT.loidan, "
                            + "     BN.ngaysinh, DT.tendt, BN.maqg, TG.tenqg, BN.noict, NGH.tennghe, NT.madt as madtuong, DTG.tendt as tendtuong, CASE WHEN bn.noict !='' THEN bn.noict ELSE bn.diachi END AS diachi, "
                            + "     BN.maxa, XA.viettat, (tenxa || '-' || tenhuyen || '-' || tentinh) as phuongxa, "
                            + "     PS.ngaydk, NT.mathe, NT.mabvdk, NT.ngaybd, NT.ngaykt, "
                            + "     PS.mach, PS.huyetap, PS.nhietdo, PS.nhiptho, PS.cannang, PS.chieucao, PS.vongdau, PS.vongnguc, "
                            + "     TQ.toanthan, TQ.bophan, TQ.kqcls, TQ.daxutri, TQ.tmh, "
                            + "     TS.qtbenhly, TS.tsbanthan, TS.tsgiadinh, COALESCE(nt.namsinh,0) as namsinh "
                            + " FROM current.bnnoitru  AS NT "
                            + "     LEFT JOIN current.khambenh  AS KB ON (NT.mabn = KB.mabn and NT.makb = KB.makb and NT.maba = KB.maba) "
                            + "     LEFT JOIN current.psdangky  AS PS ON (KB.mabn = PS.mabn and KB.makb = PS.makb and KB.maba = PS.maba) "
                            + "     LEFT JOIN current.kbtongquat  AS TQ ON (KB.mabn = TQ.mabn and KB.makb = TQ.makb and KB.maba = TQ.maba) "
                            + "     LEFT JOIN current.hbtsbenh  AS TS ON (KB.mabn = TS.mabn and KB.makb = TS.makb and KB.maba = TS.maba) "
                            + "     LEFT JOIN current.dmnhanvien  AS NV ON NT.manvvv = NV.manv "
                            + "     LEFT JOIN current.dmdonvi  AS DV ON NT.madvvv = DV.madv "
                            + "     LEFT JOIN current.dmhsba  AS HS ON NT.mahsba = HS.mahsba "
                            + "     LEFT JOIN current.dmbenhnhan  AS BN ON KB.mabn = BN.mabn "
                            + "     LEFT JOIN current.dmdantoc  AS DT ON BN.madt = DT.madt "
                            + "     LEFT JOIN current.dmquocgia  AS TG ON BN.maqg = TG.maqg "
                            + "     LEFT JOIN current.dmnghe  AS NGH ON BN.manghe = NGH.manghe "
                            + "     LEFT JOIN current.dmdoituong  AS DTG ON NT.madt = DTG.madt "
                            + "     LEFT JOIN current.dmphong  AS PH ON KB.maphong = PH.maphong "
                            + "     LEFT JOIN current.dmxa  AS XA ON BN.maxa = XA.maxa "
                            + "     LEFT JOIN current.dmhuyen  AS HUYEN ON XA.mahuyen = HUYEN.mahuyen "
                            + "     LEFT JOIN current.dmtinh  AS TINH ON HUYEN.matinh = TINH.matinh "
                            + " WHERE lower(NT.mabn) = lower('" + SqlText(pMaBN) + "') "
                            + "     and lower(NT.makb) = lower('" + SqlText(pMaKB) + "') ";
                }
                else
                {
                    // For other values, the same columns come from the registration row PS, and
                    // the type name is joined on PS.madt.
                    strSql = "";
                    strSql = " SELECT distinct NT.mabn, NT.makb, NT.maba, NT.ngayvv, NT.madvvv, tendv, KB.maphong, PH.tenphong, NT.buong, NT.sogiuong, NT.noigt, NT.cdoantd, "
                            + "     (BN.holot || ' ' ||  BN.ten ) as hoten, hinh, tuoi, (case when dvttuoi = 1 then '' when dvttuoi = 2 then 'Tháng' else 'Ngày' end) as dvttuoi, "
                            + "     (case when BN.gioitinh = 1 then 'Nam' else 'Nữ' end) as gioitinh, loaiqh, hotenqh, diachiqh, dienthoaiqh, "
                            + "     NT.manvvv, (NV.holot || ' '|| NV.ten) as hotenbs, "
                            + "     NT.lydovv, maicdvv, kqcdoanvv, maicdpvv, kqcdoanpvv,  NT.mahsba, HS.tenhsba, tinhtrangvv, NT.loidan, "
                            + "     BN.ngaysinh, DT.tendt, BN.maqg, TG.tenqg, BN.noict, NGH.tennghe, PS.madt as madtuong, DTG.tendt as tendtuong, CASE WHEN bn.noict !='' THEN bn.noict ELSE bn.diachi END AS diachi, "
                            + "     BN.maxa, XA.viettat, (tenxa || '-' || tenhuyen || '-' || tentinh) as phuongxa, "
                            + "     PS.ngaydk, PS.mathe, PS.mabvdk, PS.ngaybd, PS.ngaykt, "
                            + "     PS.mach, PS.huyetap, PS.nhietdo, PS.nhiptho, PS.cannang, PS.chieucao, PS.vongdau, PS.vongnguc, "
                            + "     TQ.toanthan, TQ.bophan, TQ.kqcls, TQ.daxutri, TQ.tmh, "
                            + "     TS.qtbenhly, TS.tsbanthan, TS.tsgiadinh, COALESCE(nt.namsinh,0) as namsinh  "
                            + " FROM current.bnnoitru  AS NT "
                            + "     LEFT JOIN current.khambenh  AS KB ON (NT.mabn = KB.mabn and NT.makb = KB.makb and NT.maba = KB.maba) "
                            + "     LEFT JOIN current.psdangky  AS PS ON (KB.mabn = PS.mabn and KB.makb = PS.makb and KB.maba = PS.maba) "
                            + "     LEFT JOIN current.kbtongquat  AS TQ ON (KB.mabn = TQ.mabn and KB.makb = TQ.makb and KB.maba = TQ.maba) "
                            + "     LEFT JOIN current.hbtsbenh  AS TS ON (KB.mabn = TS.mabn and KB.makb = TS.makb and KB.maba = TS.maba) "
                            + "     LEFT JOIN current.dmnhanvien  AS NV ON NT.manvvv = NV.manv "
                            + "     LEFT JOIN current.dmdonvi  AS DV ON NT.madvvv = DV.madv "
                            + "     LEFT JOIN current.dmhsba  AS HS ON NT.mahsba = HS.mahsba "
                            + "     LEFT JOIN current.dmbenhnhan  AS BN ON KB.mabn = BN.mabn "
                            + "     LEFT JOIN current.dmdantoc  AS DT ON BN.madt = DT.madt "
                            + "     LEFT JOIN current.dmquocgia  AS TG ON BN.maqg = TG.maqg "
                            + "     LEFT JOIN current.dmnghe  AS NGH ON BN.manghe = NGH.manghe "
                            + "     LEFT JOIN current.dmdoituong  AS DTG ON PS.madt = DTG.madt "
                            + "     LEFT JOIN current.dmphong  AS PH ON KB.maphong = PH.maphong "
                            + "     LEFT JOIN current.dmxa  AS XA ON BN.maxa = XA.maxa "
                            + "     LEFT JOIN current.dmhuyen  AS HUYEN ON XA.mahuyen = HUYEN.mahuyen "
                            + "     LEFT JOIN current.dmtinh  AS TINH ON HUYEN.matinh = TINH.matinh "
                            + " WHERE lower(NT.mabn) = lower('" + SqlText(pMaBN) + "') "
                            + "     and lower(NT.makb) = lower('" + SqlText(pMaKB) + "') ";
                }
               
                ht = base.GetOneRow(strSql);
                // An empty result is turned into null, so callers test for null rather than for
                // Count.
                if (ht.Count <= 0) ht = null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ht;
        }
        #endregion
        #region THEBH2
        // LẤY TT THẺ BH CON
        public Hashtable GetTTThe2(string pMaBNMe, string pMaBAMe)
        {
            // Returns the first row in current.ttcon for the mother's patient and record codes
            // that is not deleted (xoa null or 0) and has loaitt 1.
            string strSql = " SELECT *" 
                            + " from current.ttcon " 
                            + " WHERE mabnme = '" + SqlText(pMaBNMe) + "' "
                            + "   AND mabame = '" + SqlText(pMaBAMe) + "' "
                            + "   AND COALESCE(xoa,0) = 0  "
                            + "   AND COALESCE(loaitt,0) = 1";
            return base.GetOneRow(strSql);
        }
        #endregion
        #region CONVIEN
        //Đếm số con vào viện
        public double GetCountSoCVT(string pMaBA, string pMaBN)
        {
            object val;
            double pSoCVT = 0.0;
            string sqlSelect = " SELECT count(maba) "
            + " FROM current.chuyenvien "
            + " WHERE maba='" + SqlText(pMaBA) + "' "
            + "     AND COALESCE(noitru,0) = 2";
            val = GetOneValue(sqlSelect);
            // A DBNull result is treated as 0 before adding 1.
            pSoCVT = Convert.ToDouble(val == DBNull.Value ? 0 : val)  + 1 ;
            return pSoCVT;
        }
        #endregion 
        #region PHONG MO
        /// <summary>
        /// Records an operating-room entry for patient, record and visit on the shared trans field.
        /// A new key is inserted with all nine fields; an existing key only has tinhtrang updated.
        /// Either path commits, or rolls back and rethrows.
        /// </summary>
        public void InsertPhongMo(string pMaBN, string pMaBA,string pMaKB, string pHoTen, DateTime pNamSinh, int pGioiTinh, DateTime pNgayMo, int pTinhTrang, string pMaDV)
        {
            trans = bsConn.BeginTransaction();
            string strSql = "";
            // The three arrays are read by position, so each field name, its NpgsqlDbType and its
            // value must stay in the same order and count. The birth value is sent as Date and the
            // operation time as Timestamp.
            string[] arrFieldName = { "mabn", "maba", "makb", "hoten", "namsinh", "gioitinh", "ngaymo", "tinhtrang", "madv" };
            NpgsqlDbType[] arrFieldType = { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Date, NpgsqlDbType.Numeric, NpgsqlDbType.Timestamp, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar };
            object[] arrFieldValue = { pMaBN, pMaBA, pMaKB, pHoTen, pNamSinh, pGioiTinh, pNgayMo, pTinhTrang, pMaDV };
            try
            {
                if (KTPhongMo(pMaBN, pMaBA, pMaKB) == false)
                {
                    PgInsert(arrFieldName, arrFieldType, "current.phongmo", arrFieldValue, trans);
                }
                else 
                {
                    strSql = ("update current.phongmo set "
                                      + " tinhtrang = " + pTinhTrang.ToString()
                                      + " where  mabn = '" + SqlText(pMaBN) + "'"
                                      + "        and   maba = '" + SqlText(pMaBA) + "'"
                                      + "        and   makb = '" + SqlText(pMaKB) + "'");
                    PgUpdate(strSql, trans);
                }
                trans.Commit();
            }
            catch (Exception ex)
            {
                // Rolls back the shared trans field that was opened at the start of this method.
                trans.Rollback();
                throw ex;
            }
        }
        /// <summary>
        /// Tells whether current.phongmo already holds a row for the exact patient, record and
        /// visit codes, using bound parameters.
        /// </summary>
        public bool KTPhongMo(string pMaBN, string pMaBA, string pMaKB)
        {
            bool pRes = false;
            string sqlComm = "";
            try
            {
                sqlComm = (" SELECT "
                          + "   EXISTS( SELECT * "
                          + " FROM current.phongmo "
                          + " WHERE "
                          + "    mabn = :mabn "
                          + "       and maba = :maba "
                          + "       and makb = :makb "
                          + "  ) ");
                NpgsqlCommand cmd = new NpgsqlCommand(sqlComm, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("maba", pMaBA);
                cmd.Parameters.AddWithValue("makb", pMaKB);
                pRes = Convert.ToBoolean(cmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return pRes;
        }
        #endregion
        #region TÍNH_PTTHU
        /// <summary>
        /// Sets ptthuxv on the inpatient record from its route values in one transaction. If tuyen
        /// or tuyenbv is 0 or missing, the stored ptthu is copied. Otherwise pLuat46 1 stores
        /// pPTThuNgoai, and pLuat46 2 blends it with the card's rate. Any other pLuat46 value
        /// leaves the row unchanged but still commits.
        /// </summary>
        public void UpdatePTThuRV(string pMaBN, string pMaBA, string pMaThe, int pLuat46, decimal pPTThuNgoai, decimal pPTThuNoi)
        {
            trans = bsConn.BeginTransaction();
            try
            {
                // Prefixing 0 before parsing makes a missing route read as 0. Both reads trim the
                // codes, so null codes throw here and roll back.
                int iTuyenBV = Convert.ToInt16("0"+GetTen("SELECT tuyenbv FROM current.bnnoitru WHERE mabn ='" + SqlText(pMaBN.Trim()) + "' AND maba='" + SqlText(pMaBA.Trim()) + "'"));
                int iTuyen = Convert.ToInt16("0" + GetTen("SELECT tuyen FROM current.bnnoitru WHERE mabn ='" + SqlText(pMaBN.Trim()) + "' AND maba='" + SqlText(pMaBA.Trim()) + "'"));
                if (iTuyen == 0 || iTuyenBV == 0) // TUYỂN 0, UPDATE LẠI NỘI TRÚ
                {
                    string strSql = "update current.bnnoitru set "
                                        + "  ptthuxv = ptthu "
                                        + "  where  mabn = '" + SqlText(pMaBN) + "'"
                                        + "        and   maba = '" + SqlText(pMaBA) + "'";
                    PgUpdate(strSql, trans);
                }
                else
                {
                    switch (pLuat46)
                    {
                        case 1: // NGOÀI TUYẾN
                            {
                                string strSql = "update current.bnnoitru set "
                                        + "  ptthuxv = " + pPTThuNgoai.ToString()
                                        + " where  mabn = '" + SqlText(pMaBN) + "'"
                                        + "        and   maba = '" + SqlText(pMaBA) + "'";
                                PgUpdate(strSql, trans);
                                break;
                            }
                        case 2: // TRONG TUYẾN
                            {
                                // The card rate is looked up from the first two characters of the
                                // card number and its third character, so the card number must
                                // have at least three characters after trimming.
                                decimal pmt= Convert.ToDecimal(GetPTThu(pMaThe.Trim().Substring(0, 2), pMaThe.Trim().Substring(2, 1), 1));
                                // Adds the outside-route share to the card rate applied to the
                                // remainder. With pPTThuNgoai 40 and a card rate of 20, (1 - 0.4)
                                // × 20 + 40 gives 52.
                                decimal dPTthu = (1 - pPTThuNgoai / 100) * pmt + pPTThuNgoai;
                                // Formatting with the invariant culture keeps a period as the
                                // decimal separator inside the SQL text.
                                string strSql = "update current.bnnoitru set "
                                    + "  ptthuxv = " + dPTthu.ToString(CultureInfo.InvariantCulture)
                                    + " where  mabn = '" + SqlText(pMaBN) + "'"
                                    + "        and   maba = '" + SqlText(pMaBA) + "'";
                                PgUpdate(strSql, trans);
                                break;
                            }
                    }
                }
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }
        #endregion
    }
}
