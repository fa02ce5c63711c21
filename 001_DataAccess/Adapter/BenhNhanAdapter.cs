/*
 * Builds PostgreSQL SELECT statements over patient, examination, inpatient, transfer and catalogue
 * tables, runs them through Npgsql and returns the rows as DataTables. The constructor fixes the
 * report period: it stores one month/year pair, turns it into an integer yyyyMM (iThanght) that
 * case 0 of GetXuatVien writes straight into its SQL, and keeps a second pair that becomes the
 * :thang02 and :nam parameters. GetXuatVien and GetXuatVienQuiNam take table names from
 * clsTableName, switch four of them on CheckKetChuyen for the stored month, pick one query by a
 * status number and pass it to GetTableTheoDonVi, which binds :madv, :thang02 and :nam and fills a
 * new table. GetLichSuBenh builds and runs its own command, and GetDsPhongMo hands fixed SQL to
 * GetTable. Each command runs on the connection copied from ClsConnection.conn and overwrites the
 * shared cmd and da fields, so those fields only ever hold the most recent query.
 */
using System;
using System.Linq;
using Npgsql;
using System.Data;
using DataAccess;
using LibraryApp;

namespace DataAccess.Adapter
{
    public class BenhNhanAdapter : PgFunctions
    {
        /// <summary>
        /// Every table name in the queries below is read from this object's properties and
        /// concatenated into the SQL text, so the schema-qualified names come from clsTableName
        /// rather than from this class.
        /// </summary>
        private clsTableName oTableName = new clsTableName();
        /// <summary>
        /// Only its CheckKetChuyen result is used here: given the stored month, it decides whether
        /// GetXuatVien and GetXuatVienQuiNam read the tbl_c_ or the tbl_s_ versions of the
        /// inpatient, registration, room-transfer and hospital-transfer tables.
        /// </summary>
        private CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();
        /// <summary>
        /// Replaced with a new DataTable on every GetLichSuBenh call, so a table returned earlier
        /// is not filled again by a later call.
        /// </summary>
        private DataTable dt;
        /// <summary>
        /// Reassigned by GetLichSuBenh and GetTableTheoDonVi before each query; no command is kept
        /// or reused between calls.
        /// </summary>
        private NpgsqlCommand cmd;
        /// <summary>
        /// Like cmd, recreated for each query and pointed at the command just built before Fill
        /// runs.
        /// </summary>
        private NpgsqlDataAdapter da;

        /// <summary>
        /// Filled once by the constructor. strThang and strNam set the period used for iThanght and
        /// for the CheckKetChuyen switch; lThang02 and lNam02 are bound later as :thang02 and :nam,
        /// and null values are bound as empty strings.
        /// </summary>
        private string strThang = "", strNam = "", strMaKhoa = "", strMaPhong = "", strTenMay = "", strTaiKhoan = "", lThang02 = "", lNam02 = "";
        /// <summary>
        /// Year and month of the date 200 days before the first day of the report month, packed as
        /// yyyyMM by the constructor.
        /// </summary>
        int iThang03;
        /// <summary>
        /// Report month packed as yyyyMM, for example year "2023" and month "3" give 202303; case 0
        /// of GetXuatVien compares it with namrv||thangrv and namkt||thangkt.
        /// </summary>
        int iThanght;
        /// <summary>
        /// Working date used only while the constructor derives iThanght and iThang03.
        /// </summary>
        DateTime dtam;


        public BenhNhanAdapter(string pThang, string pNam, string pThang02, string pNam02, string pMaKhoa, string pMaPhong, string pTaiKhoan, string pTenMay)
        {
            // Every command created in this class is bound to this connection, so the connection
            // must exist in ClsConnection.conn before the adapter is constructed.
            bsConn = ClsConnection.conn;
            strThang = pThang;
            strNam = pNam;
            strTenMay = pTenMay;
            strMaKhoa = pMaKhoa;
            strMaPhong = pMaPhong;
            strTaiKhoan = pTaiKhoan;
            lThang02 = pThang02;
            lNam02 = pNam02;            
            // First day of the report month. Convert.ToInt16 throws FormatException for
            // non-numeric text such as an empty pThang, and the DateTime constructor throws
            // ArgumentOutOfRangeException for a month outside 1 to 12, so a bad period fails here
            // rather than at query time.
            dtam = new DateTime((Int16)Convert.ToInt16(strNam), (Int16)Convert.ToInt16(strThang), 1);
            // The month is padded to two digits before the digits are joined, so 1 March 2023
            // becomes "2023" + "03" = 202303; without padding, "2023" + "3" would give 20233,
            // which no longer lines up with six-digit yyyyMM values in the SQL comparisons.
            iThanght = Convert.ToInt32(dtam.Year.ToString().Trim() + dtam.Month.ToString().PadLeft(2, '0').Trim());
            // Moves the working date back 200 days; from 1 March 2023 this lands on 13 August
            // 2022, crossing year boundaries as DateTime handles them.
            dtam = dtam.AddDays(-200);
            // Packs the shifted date the same way as iThanght, so the example above gives 202208.
            iThang03 = Convert.ToInt32(dtam.Year.ToString().Trim() + dtam.Month.ToString().PadLeft(2, '0').Trim());
        }

        /// <summary>
        /// Lấy thông tin mã bệnh nhân
        /// </summary>
        /// <param name="pMabn">Mã bệnh nhân</param>
        /// <param name="pThang">Tháng điều trị</param>
        /// <param name="pNam">Năm điều trị</param>
        /// <returns>Lịch sử khám và điều trị của bệnh nhân</returns>
        public DataTable GetLichSuBenh(string pMabn, string pThang, string pNam, Boolean pTK, string mathe)
        {
            // The caller receives this new table; on an exception nothing is returned, because the
            // catch rethrows.
            dt = new DataTable();
            string strWhere = "", strWhere1 = "";
            // A non-empty card number takes priority over pMabn: the filter switches to ps.mathe
            // and nt.mathe and the patient code is ignored, even though :mabn is still bound
            // below.
            if (mathe != "" && mathe != null)
            {
                // strWhere goes into the examination half of the UNION (aliases kb and ps) and
                // strWhere1 into the inpatient half (alias nt), because the two SELECTs filter on
                // different tables.
                strWhere = " and ps.mathe = :mathe ";
                strWhere1 = " and nt.mathe = :mathe ";
            }
            else
            {
                // Filtering on KB.mabn depends on the alias kb declared in the FROM clause;
                // PostgreSQL folds the unquoted alias to lower case, so the upper-case spelling
                // matches.
                strWhere = " and KB.mabn =:mabn ";
                strWhere1 = " and nt.mabn =:mabn ";
            }
            try
            {
                string strSQL = "";
                // Both branches union an examination half and an inpatient half. In the first
                // half, ngayvv and ngayrv are both the examination date, songay is fixed at 1 and
                // noitru is ''. In the second, noitru is 'X' and songay is the day difference
                // between discharge and admission, or 1 when that difference is zero or negative,
                // so admission and discharge on 10 March give 1 and 10 to 14 March give 4. Because
                // ps.ttkham > 0 sits in the WHERE clause, an examination row with no ps match is
                // dropped even though the join is LEFT. With pTK false, only the given month and
                // year match. With pTK true, the period is open-ended: pThang "05" and pNam "2023"
                // keep month 5 or later of 2023 and every month of any later year. UNION rather
                // than UNION ALL removes rows that are identical across both halves.
                if (!pTK)
                    strSQL = " SELECT DISTINCT kb.mabn, kb.makb, kb.maba, kb.ngaykcb ::date as ngayvv, kb.ngaykcb ::date as ngayrv, " +
                            " (bn.holot || ' ' || bn.ten ) as hoten, bn.ngaysinh,  " +
                           " CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END AS gt, 1 as songay,  " +
                           " nv.manv, nv.holot ||' '||nv.ten as hotennv, kb.maicd, kb.maicdp, kb.kqcdoanp, ps.huyetap, ps.mach, ps.nhiptho,  " +
                           " ps.chieucao, ps.cannang, ps.nhietdo,  kb.kqcdoan, ps.mathe, ps.tuoi, kb.maxt as makq, xt.tenxt as tenkq, '' as noitru, " +
                           " bn.holot, bn.ten, bn.ngaysinh, 0 as namsinh  " +
                           " FROM " + oTableName.tbl_c_khambenh + " as kb " +
                           " LEFT JOIN " + oTableName.tbl_c_psdangky + " as ps ON (kb.mabn = ps.mabn AND kb.makb = ps.makb) " +
                           " LEFT JOIN " + oTableName.tbl_dmbenhnhan + " as bn ON kb.mabn= bn.mabn " +
                           " LEFT JOIN " + oTableName.tbl_dmxutri + "  as xt ON kb.maxt= xt.maxt " +
                           " LEFT JOIN " + oTableName.tbl_dmnhanvien + "  as nv ON kb.manv= nv.manv " +
                           " WHERE ps.ttkham > 0 and COALESCE(ps.maba,'') = '' "+strWhere+
                           "       AND KB.thangkt =:thangkt and KB.namkt =:namkt" +
                           " " +
                           " UNION " +
                           " SELECT DISTINCT nt.mabn, nt.makb, nt.maba, nt.ngayvv :: date as ngayvv, nt.ngayrv :: date as ngayrv, " +
                           " (bn.holot || ' ' || bn.ten ) as hoten, bn.ngaysinh,  " +
                           " CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END AS gt,  " +
                           " CASE WHEN nt.ngayrv::date-nt.ngayvv::date > 0 THEN nt.ngayrv::date-nt.ngayvv::date ELSE 1 END as songay,  " +
                           " nv.manv, nv.holot ||' '||nv.ten as hotennv, nt.maicd, nt.maicdp, nt.kqcdoanp, nt.huyetap, nt.mach, nt.nhiptho,  " +
                           " nt.chieucao, nt.cannang, nt.nhietdo,  nt.kqcdoan, ps.mathe, ps.tuoi, nt.makq, kq.tenkq, 'X' as noitru , " +
                           " bn.holot, bn.ten, bn.ngaysinh, COALESCE(nt.namsinh,0) as namsinh " +
                           " FROM " + oTableName.tbl_c_bnnoitru + " as nt " +
                           " LEFT JOIN " + oTableName.tbl_c_psdangky + "  as ps ON (nt.mabn = ps.mabn AND nt.makb = ps.makb) " +
                           " LEFT JOIN " + oTableName.tbl_dmbenhnhan + "  as bn ON nt.mabn= bn.mabn " +
                           " LEFT JOIN " + oTableName.tbl_dmketqua + "  as kq ON nt.makq = kq.makq" +
                           " LEFT JOIN " + oTableName.tbl_dmnhanvien + "  as nv ON nt.manv= nv.manv" +
                           " WHERE nt.ravien > 0" + strWhere1+
                           "       AND nt.thangrv =:thangkt and nt.namrv =:namkt ";
                
                    else strSQL = " SELECT DISTINCT kb.mabn, kb.makb, kb.maba, kb.ngaykcb ::date as ngayvv, kb.ngaykcb ::date as ngayrv, " +
                            " (bn.holot || ' ' || bn.ten ) as hoten, bn.ngaysinh,  " +
                            " CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END AS gt, 1 as songay,  " +
                            " nv.manv, nv.holot ||' '||nv.ten as hotennv, kb.maicd, kb.maicdp, kb.kqcdoanp, ps.huyetap, ps.mach, ps.nhiptho,  " +
                            " ps.chieucao, ps.cannang, ps.nhietdo,  kb.kqcdoan, ps.mathe, ps.tuoi, kb.maxt as makq, xt.tenxt as tenkq, '' as noitru , " +
                            " bn.holot, bn.ten, bn.ngaysinh, 0 as namsinh " +
                            " FROM " + oTableName.tbl_c_khambenh + " as kb " +
                            " LEFT JOIN " + oTableName.tbl_c_psdangky + " as ps ON (kb.mabn = ps.mabn AND kb.makb = ps.makb) " +
                            " LEFT JOIN " + oTableName.tbl_dmbenhnhan + " as bn ON kb.mabn= bn.mabn " +
                            " LEFT JOIN " + oTableName.tbl_dmxutri + "  as xt ON kb.maxt= xt.maxt " +
                            " LEFT JOIN " + oTableName.tbl_dmnhanvien + "  as nv ON kb.manv= nv.manv " +
                            " WHERE ps.ttkham > 0 and COALESCE(ps.maba,'') = ''" + strWhere +
                            "       AND ((kb.thangkt::int >= :thangkt ::int and kb.namkt = :namkt) or ((kb.namkt::int) > :namkt ::int)) " +
                            " " +
                            " UNION " +
                            " SELECT DISTINCT nt.mabn, nt.makb, nt.maba , nt.ngayvv :: date as ngayvv, nt.ngayrv :: date as ngayrv, " +
                            " (bn.holot || ' ' || bn.ten ) as hoten, bn.ngaysinh,  " +
                            " CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END AS gt,  " +
                            " CASE WHEN nt.ngayrv::date-nt.ngayvv::date > 0 THEN nt.ngayrv::date-nt.ngayvv::date ELSE 1 END as songay,  " +
                            " nv.manv, nv.holot ||' '||nv.ten as hotennv, nt.maicd, nt.maicdp, nt.kqcdoanp, nt.huyetap, nt.mach, nt.nhiptho,  " +
                            " nt.chieucao, nt.cannang, nt.nhietdo,  nt.kqcdoan, ps.mathe, ps.tuoi, nt.makq, kq.tenkq, 'X' as noitru , " +
                            " bn.holot, bn.ten, bn.ngaysinh, COALESCE(nt.namsinh,0) as namsinh " +
                            " FROM " + oTableName.tbl_c_bnnoitru + " as nt " +
                            " LEFT JOIN " + oTableName.tbl_c_psdangky + "  AS ps ON (nt.mabn = ps.mabn AND nt.makb = ps.makb) " +
                            " LEFT JOIN " + oTableName.tbl_dmbenhnhan + "  as bn ON nt.mabn= bn.mabn " +
                            " LEFT JOIN " + oTableName.tbl_dmketqua + "  as kq ON nt.makq= kq.makq " +
                            " LEFT JOIN " + oTableName.tbl_dmnhanvien + "  as nv ON nt.manv= nv.manv" +
                            " WHERE nt.ravien > 0" + strWhere1+
                            "       and ((nt.thangrv::int >= :thangkt ::int and nt.namrv =:namkt) or ((nt.namrv::int) > :namkt ::int)) ";

                // The SQL uses :name placeholders; the parameters below are added by the same
                // names without the colon.
                cmd = new NpgsqlCommand(strSQL, bsConn);
                // All four parameters are bound whichever filter was chosen above, so the SQL text
                // alone decides which of :mabn and :mathe is used.
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn;
                // Bound as varchar; the pTK branch casts :thangkt and :namkt to int inside the
                // SQL, so values such as "05" and "5" compare equal there, while the exact-match
                // branch compares them as text.
                cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pThang;
                cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pNam;
                // Null is bound as an empty string, which matches the null-or-empty test that
                // chose the :mabn filter.
                cmd.Parameters.Add(new NpgsqlParameter("mathe", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = mathe ?? "";

                // A new adapter per call; Fill runs the SELECT through cmd and adds the result
                // columns and rows to dt.
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                // Only Npgsql errors pass through this handler, and it rethrows them, so callers
                // see the same exception type; other exceptions are not caught here at all.
                throw ex;
            }

            // Empty but non-null when no rows match.
            return dt;
        }   
        
        /// <summary>
        /// pTrangThai picks the report: 0 covers the unit's inpatients for the month, including
        /// transfers out; 1 to 3 use the matching ravien value; 4 covers hospital transfers; 5
        /// covers room transfers out; 6 covers transfers in; 7 selects by madvvv. pTatCa = 0 limits
        /// results to unit pMaDV, and any other value drops that limit, except in case 7, which
        /// always filters by :madv. For case 4, the returned rows have blank hospital codes filled
        /// in.
        /// </summary>
        public DataTable GetXuatVien(string pMaDV, int pTrangThai, int pTatCa)
        {
            string strSQL = "";
            string strNoiTru, strPsDangKy, strChuyenPhong, strBenhNhan, strHoSoBA, strNhanVien,
                    strXuTri, strNghe, strDoiTuong, strDanToc, strTonGiao, strTinhTrangVoiCo, strChuyenVien, strBenhVien, strTGTV, strDonVi;
            string strDieuKien01 = "", strDieuKien02 = "", strDieuKien03 = "", strDieuKien04 = "";
            // CheckKetChuyen is called with the stored month strThang only; whatever it returns
            // selects one consistent set of four tables, so inpatient, registration, room-transfer
            // and hospital-transfer rows always come from the same side.
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                // The tbl_c_ set is used when CheckKetChuyen returns false.
                strNoiTru = oTableName.tbl_c_bnnoitru;
                strPsDangKy = oTableName.tbl_c_psdangky;
                strChuyenPhong = oTableName.tbl_c_chuyenphong;
                strChuyenVien = oTableName.tbl_c_chuyenvien;
            }
            else
            {
                // The tbl_s_ set is used when CheckKetChuyen returns true; the catalogue tables
                // below are the same in both cases.
                strNoiTru = oTableName.tbl_s_bnnoitru;
                strPsDangKy = oTableName.tbl_s_psdangky;
                strChuyenPhong = oTableName.tbl_s_chuyenphong;
                strChuyenVien = oTableName.tbl_s_chuyenvien;
            }

            // Catalogue table names are the same for every status and every CheckKetChuyen result.
            strBenhNhan = oTableName.tbl_dmbenhnhan;
            strHoSoBA = oTableName.tbl_dmhsba;
            strNhanVien = oTableName.tbl_dmnhanvien;
            strXuTri = oTableName.tbl_dmxutri;
            strNghe = oTableName.tbl_dmnghe;
            strDoiTuong = oTableName.tbl_dmdoituong;
            strDanToc = oTableName.tbl_dmdantoc;
            strTonGiao = oTableName.tbl_dmtongiao;
            strTGTV = oTableName.tbl_dmtgtv;
            strDonVi = oTableName.tbl_dmdonvi;
            strBenhVien = oTableName.tbl_dmbenhvien;
            // pTatCa = 0 narrows every filtered query to one unit bound as :madv; any other value,
            // not just 1, removes that filter.
            if (pTatCa == 0)
            {
                // Starts with AND because it is appended after the fixed "nt.namvien = 1"
                // condition in cases 0 to 4.
                strDieuKien01 = "       AND nt.madv = :madv ";
                // Room-transfer queries (the second half of case 0, and case 5) filter on the unit
                // the patient was moved out of, ck.madvc.
                strDieuKien02 = "       AND ck.madvc = :madv ";
                // Case 6 filters on the receiving unit ck.madvn. This string carries its own WHERE
                // because the case 6 subquery has no other condition before its "AND ck.thangkt"
                // text.
                strDieuKien03 = "        where ck.madvn = :madv ";
                strDieuKien04 = "        where (nt1.madvvv != :madv or COALESCE(nt1.madvvv,'') = '') ";
            }
            else
            {
                // With these two empty, the SQL keeps only the fixed namvien and period
                // conditions, so all units are returned.
                strDieuKien01 = "";
                strDieuKien02 = "";
                // "where TRUE" keeps case 6 syntactically valid when no unit filter is wanted,
                // since the subquery still appends "AND ck.thangkt = :thang02 AND ck.namkt = :nam"
                // after it.
                strDieuKien03 = "        where TRUE ";
                strDieuKien04 = "        where (nt1.madvvv != nt1.madv or COALESCE(nt1.madvvv,'') = '') ";
            }


            // Each branch only assigns strSQL; execution happens once after the switch, so every
            // branch must produce SQL that uses only :madv, :thang02 and :nam as parameters.
            switch (pTrangThai)
            {
                case 0:
                    strSQL = " SELECT ntr.madv, dv.tendv, ntr.mabn, ntr.makb, ntr.maba, ntr.matgtv, bn.holot||' '||bn.ten as hotenba, bn.holot || ' ' || bn.ten || ' [' || ntr.maba || ']' as hoten, bn.ten, " +
                              "       dk.tuoi,CASE WHEN dk.dvttuoi = 1 THEN 'Năm' WHEN dk.dvttuoi = 2 THEN 'Tháng' WHEN dk.dvttuoi = 3 THEN 'Ngày' END as dvttuoi , " +
                              "       CASE WHEN bn.gioitinh = 1 THEN date_part('year',bn.ngaysinh) END as tuoinam, " +
                              "       CASE WHEN bn.gioitinh = 0 THEN date_part('year',bn.ngaysinh) END as tuoinu, " +
                              "       CASE WHEN bn.vienchuc = 1 THEN 'X' ELSE '' END as vienchuc, " +
                              "       dtuong.bhyt as dienphi, " +
                              "       CASE WHEN dtuong.bhyt = 1 or dtuong.bhyt = 2 THEN ntr.mathe " +
                              "       WHEN dtuong.bhyt = 3 THEN '[Miễn phí]' " +
                              "       ELSE ' ' " +
                              "       END as bhyt , " +
                              "       CASE WHEN bn.thanhthi = 1 THEN 'X' ELSE '' END as thanhthi, " +
                              "       CASE WHEN bn.vienchuc = 2 THEN 'X' ELSE '' END as nongthon, " +
                              "       CASE WHEN (dk.dvttuoi = 2 and dk.tuoi <= 12) OR  dk.dvttuoi = 3 " +
                              "               THEN cast(dk.tuoi as varchar) ||' '|| " +
                              "                    CASE " +
                              "                         WHEN dk.dvttuoi = 2 THEN 'Tg' " +
                              "                         WHEN dk.dvttuoi = 3 THEN 'Ng' " +
                              "                    END " +
                              "       END as tre1, " +
                              "       CASE WHEN (dk.dvttuoi = 1 AND  dk.tuoi <= 15) OR (dk.dvttuoi = 2 AND  dk.tuoi > 12) " +
                              "                THEN cast(dk.tuoi as varchar) ||' '|| " +
                              "                    CASE " +
                              "                         WHEN dk.dvttuoi = 1 THEN 'T' " +
                              "                         WHEN dk.dvttuoi = 2 THEN 'Th' " +
                              "                    END " +
                              "       END as tre2, " +
                              "       ng.tennghe as nghenghiep, bn.diachi, ntr.noigt, " +
                              "       tv.diengiai as tvtrong24g, dk.cdoantd as kqcdoantd, " +
                              "       to_char(cv.ngaycv, 'dd/MM/yyyy HH24:MI:SS') as ngaycv, " +
                              "       ntr.ngayvv, ntr.ingayvv,	ntr.ngayrv,	ntr.ingayrv, ntr.ngaytv,	ntr.kqcdoankkb, ntr.kqcdoankdt, ntr.kqcdoankgp, " +
                              "       ntr.khoi,	ntr.dogiam,	ntr.khongdoi,	ntr.nanghon, ntr.tvong, ntr.songaydt, ntr.ravien, ntr.chuyenkhoa, '' as mabv, '' as tenbv, ntr.madt, ntr.bangay " +
                              " FROM (" +
                              "      SELECT  nt.madv, nt.mabn, nt.makb, nt.maba, nt.mathe, nt.noigt, nt.matgtv, " +
                              "              to_char(case when nt.ngayvao is null then nt.ngayvv else nt.ngayvao end, 'dd/MM/yyyy HH24:MI:SS') as ngayvv, " +
                              "              coalesce(cast(to_char(case when nt.ngayvao is null then nt.ngayvv else nt.ngayvao end, 'yyyyMMddHH24mi') as numeric), 0) as ingayvv, " +
                              "              to_char(nt.ngayrv, 'dd/MM/yyyy HH24:MI:SS') as ngayrv, " +
                              "              coalesce(cast(to_char(nt.ngayrv, 'yyyyMMddHH24mi') as numeric), 0) as ingayrv, " +
                              "              to_char(nt.ngaytv, 'dd/MM/yyyy HH24:MI:SS') as ngaytv, " +
                              "              '['||nt.maicdvv||'] '|| nt.kqcdoanvv as kqcdoankkb, " +
                              "              '['||nt.maicd||'] '|| nt.kqcdoan as kqcdoankdt, " +
                              "              gpb.kqcdoankgp, " +
                              "              CASE WHEN nt.makq = '01' THEN 'X' ELSE '' END as khoi , " +
                              "              CASE WHEN nt.makq = '02' THEN 'X' ELSE '' END as dogiam , " +
                              "              CASE WHEN nt.makq = '03' THEN 'X' ELSE '' END as khongdoi , " +
                              "              CASE WHEN nt.makq = '04' THEN 'X' ELSE '' END as nanghon , " +
                              "              CASE WHEN nt.makq = '05' THEN 'X' ELSE '' END as tvong , " +
                              "              CASE WHEN nt.ngayrv is null or nt.ravien = 0 THEN (CURRENT_DATE - case when nt.ngayvao is null then nt.ngayvv else nt.ngayvao end ::date) + 1 ELSE (nt.ngayrv :: date - case when nt.ngayvao is null then nt.ngayvv else nt.ngayvao end ::date) + 1  END as songaydt, " +
                              "              case when (nt.ravien = 0 OR (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) > " + iThanght.ToString() + ")) then 0 else nt.ravien end as ravien, " +
                              "              case when (nt.ravien = 0 OR (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) > " + iThanght.ToString() + ")) then 'Đang điều trị' else 'Ra viện' end as chuyenkhoa, " +
                              "              nt.madt, COALESCE(nt.bangay,0) as bangay " +
                              "      FROM current.bnnoitru nt " +
                              "          LEFT JOIN " + 
							  "             (" +
                              "               SELECT   mabn, makb, current.sumtext(TRIM(chandoangiaiphaubenh) || '\n') AS kqcdoankgp " +
                              "               FROM    current.pssinhthiet " +
                              "               WHERE   TRIM(COALESCE(chandoangiaiphaubenh, '')) != '' " +
                              "               GROUP BY mabn, makb " +
                              "             ) gpb ON nt.mabn = gpb.mabn AND nt.makb = gpb.makb " +
                              "      WHERE nt.namvien = 1 " + strDieuKien01 +
                              "             AND (nt.ravien = 0 or (nt.ravien != 0  and ((nt.namrv||nt.thangrv):: numeric)>= " + iThanght.ToString() + " ))" +
                              "      UNION ALL" +
                              "      SELECT DISTINCT ck.madvc as madv, ck.mabn, ck.makb, ck.maba, nt.mathe, nt.noigt, nt.matgtv, " +
                              "              to_char(ck.ngayvao, 'dd/MM/yyyy HH24:MI:SS') as ngayvv, " +
                              "              coalesce(cast(to_char(ck.ngayvao, 'yyyyMMddHH24mi') as numeric), 0) as ingayvv, " +
                              "              to_char(ck.ngaychuyen, 'dd/MM/yyyy HH24:MI:SS') as ngayrv, " +
                              "              coalesce(cast(to_char(ck.ngaychuyen, 'yyyyMMddHH24mi') as numeric), 0) as ingayrv, " +
                              "              to_char(nt.ngaytv, 'dd/MM/yyyy HH24:MI:SS') as ngaytv, " +
                              "              '['||nt.maicdvv||'] '|| nt.kqcdoanvv as kqcdoankkb, " +
                              "              '['||nt.maicd||'] '|| nt.kqcdoan as kqcdoankdt, " +
                              "              gpb.kqcdoankgp, " +
                              "              CASE WHEN nt.makq = '01' THEN 'X' ELSE '' END as khoi , " +
                              "              CASE WHEN nt.makq = '02' THEN 'X' ELSE '' END as dogiam , " +
                              "              CASE WHEN nt.makq = '03' THEN 'X' ELSE '' END as khongdoi , " +
                              "              CASE WHEN nt.makq = '04' THEN 'X' ELSE '' END as nanghon , " +
                              "              CASE WHEN nt.makq = '05' THEN 'X' ELSE '' END as tvong , " +
                              "              (ck.ngaychuyen :: date - ck.ngayvao ::date) + 1  as songaydt, " +
                              "              case when (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) > " + iThanght.ToString() + ") then 0 else nt.ravien end as ravien, 'Chuyển khoa' as chuyenkhoa, nt.madt, COALESCE(nt.bangay,0) as bangay " +
                              "      FROM current.chuyenphong ck " +
                              "          LEFT JOIN current.bnnoitru nt on ck.mabn = nt.mabn and ck.makb = nt.makb and ck.maba = nt.maba " +
                              "          LEFT JOIN " +
							  "             (" +
                              "               SELECT   mabn, makb, current.sumtext(TRIM(chandoangiaiphaubenh) || '\n') AS kqcdoankgp " +
                              "               FROM    current.pssinhthiet " +
                              "               WHERE   TRIM(COALESCE(chandoangiaiphaubenh, '')) != '' " +
                              "               GROUP BY mabn, makb " +
                              "             ) gpb ON nt.mabn = gpb.mabn AND nt.makb = gpb.makb " +
                              "      WHERE nt.namvien = 1 " + strDieuKien02 +
                              "             AND ((ck.namkt||ck.thangkt)::numeric) = " + iThanght.ToString() +
                              "      ) as ntr " +
                              "  LEFT JOIN " + strBenhNhan + " bn on ntr.mabn = bn.mabn " +
                              "  LEFT JOIN " + strPsDangKy + " dk on ntr.makb = dk.makb and ntr.mabn = dk.mabn" +
                              " LEFT JOIN " + strChuyenVien + " cv on ntr.maba = cv.maba AND ntr.mabn = cv.mabn AND COALESCE(cv.noitru,0) = 1 AND COALESCE(cv.xoa,0) = 0 " +
                              "  LEFT JOIN " + strDoiTuong + " dtuong on ntr.madt = dtuong.madt " +
                              "  LEFT JOIN " + strNghe + " ng on bn.manghe = ng.manghe " +
                              "  LEFT JOIN " + strTGTV + " tv on ntr.matgtv = tv.matgtv " +
                              "  LEFT JOIN " + strDonVi + " dv on ntr.madv = dv.madv " +
                              " ORDER BY ntr.maba ";
                    // No parameters are bound inside the switch; iThanght is already part of the
                    // case 0 text as literal digits, and :madv appears only when pTatCa is 0.
                    break;
                case 1:
                case 2:
                case 3:
                    // Cases 1, 2 and 3 share one statement. The status number is written into the
                    // SQL as "nt.ravien = <pTrangThai>", and the discharge month and year come
                    // from :thang02 and :nam, so the constructor's second month/year pair, not
                    // strThang, sets the period here. Rows whose registration has a non-empty
                    // tiepnhan are excluded. songaydt counts inclusive days from ngayvv to ngayrv,
                    // or to CURRENT_DATE when ngayrv is null. ngaytrv carries ngayrv only when
                    // ravien is 2 and is null otherwise. The cv join keeps only hospital-transfer
                    // rows with noitru = 1 and xoa = 0, so ngaycv is null for patients without
                    // such a row.
                    strSQL = " SELECT date_part('day',nt.ngayvv), nt.maba, bn.holot||' '||bn.ten as hotenba, bn.holot || ' ' || bn.ten || ' [' || nt.maba || ']' as hoten, bn.ten, " +
                             " dk.tuoi,CASE WHEN dk.dvttuoi = 1 THEN 'Năm'" +
                             "               WHEN dk.dvttuoi = 2 THEN 'Tháng'" +
                             "               WHEN dk.dvttuoi = 3 THEN 'Ngày'" +
                             "          END as dvttuoi ," +
                             " CASE WHEN bn.gioitinh = 1 THEN date_part('year',bn.ngaysinh) END as tuoinam, " +
                             " CASE WHEN bn.gioitinh = 0 THEN date_part('year',bn.ngaysinh) END as tuoinu, " +
                             " CASE WHEN bn.vienchuc = 1 THEN 'X' ELSE '' END as vienchuc, " +
                             " dtuong.bhyt as dienphi, " +
                             " CASE WHEN dtuong.bhyt = 1 or dtuong.bhyt = 2 THEN nt.mathe" +
                             "       WHEN dtuong.bhyt = 3 THEN '[Miễn phí]'" +
                             "       ELSE ' '" +
                             "  END as bhyt ," +
                             " CASE WHEN bn.thanhthi = 1 THEN 'X' ELSE '' END as thanhthi, " +
                             " CASE WHEN bn.vienchuc = 2 THEN 'X' ELSE '' END as nongthon, " +
                             " CASE WHEN (dk.dvttuoi = 2 and dk.tuoi <= 12) OR  dk.dvttuoi = 3" +
                             "       THEN cast(dk.tuoi as varchar) ||' '||" +
                             "                CASE WHEN dk.dvttuoi = 2 THEN 'Th'" +
                             "                                WHEN dk.dvttuoi = 3 THEN 'Ng'" +
                             "                            END END as tre1, " +
                             " CASE WHEN (dk.dvttuoi = 1 AND  dk.tuoi <= 15) OR (dk.dvttuoi = 2 AND  dk.tuoi > 12)" +
                             "        THEN cast(dk.tuoi as varchar) ||' '||" +
                             "                CASE WHEN dk.dvttuoi = 1 THEN 'T'" +
                             "                                WHEN dk.dvttuoi = 2 THEN 'Th'" +
                             "                                WHEN dk.dvttuoi = 3 THEN 'Ng'" +
                             "                            END END as tre2, " +
                             " ng.tennghe as nghenghiep, bn.diachi, nt.noigt, " +
                             " to_char(nt.ngayvv, 'dd/MM/yyyy HH24:MI:SS') as ngayvv, " +
                             " coalesce(cast(to_char(nt.ngayvv, 'yyyyMMddHH24mi') as numeric), 0) as ingayvv, " +
                             " to_char(nt.ngayrv, 'dd/MM/yyyy HH24:MI:SS') as ngayrv, " +
                             " coalesce(cast(to_char(nt.ngayrv, 'yyyyMMddHH24mi') as numeric), 0) as ingayrv, " +
                             " to_char(cv.ngaycv, 'dd/MM/yyyy HH24:MI:SS') as ngaycv, " +
                             " to_char(nt.ngaytv, 'dd/MM/yyyy HH24:MI:SS') as ngaytv, " +
                             " tv.diengiai as tvtrong24g, " +
                             " CASE WHEN nt.ravien = 2 THEN nt.ngayrv ELSE null END as ngaytrv , " +
                             " dk.cdoantd as kqcdoantd, " +
                             " '['||nt.maicdvv||'] '|| nt.kqcdoanvv as kqcdoankkb, " +
                             " '['||nt.maicd||'] '|| nt.kqcdoan as kqcdoankdt, " +
                             " gpb.kqcdoankgp, " +
                             " CASE WHEN nt.makq = '01' THEN 'X' ELSE '' END as khoi , " +
                             " CASE WHEN nt.makq = '02' THEN 'X' ELSE '' END as dogiam , " +
                             " CASE WHEN nt.makq = '03' THEN 'X' ELSE '' END as khongdoi , " +
                             " CASE WHEN nt.makq = '04' THEN 'X' ELSE '' END as nanghon , " +
                             " CASE WHEN nt.makq = '05' THEN 'X' ELSE '' END as tvong , " +
                             " CASE WHEN nt.ngayrv is null THEN (CURRENT_DATE - nt.ngayvv ::date)+1 ELSE (nt.ngayrv :: date - nt.ngayvv ::date) +1  END as songaydt, nt.ravien, nt.madv, dv.tendv, '' as mabv, '' as tenbv, nt.madt, COALESCE(nt.bangay,0) as bangay " +
                             " FROM " + strNoiTru + " nt " +
                             " LEFT JOIN " + strBenhNhan + " bn on nt.mabn = bn.mabn " +
                             " LEFT JOIN " + strPsDangKy + " dk on nt.makb = dk.makb and nt.mabn = dk.mabn LEFT JOIN " + strChuyenVien + " cv on nt.maba = cv.maba AND nt.mabn = cv.mabn AND COALESCE(cv.noitru,0) = 1 AND COALESCE(cv.xoa,0) = 0 " +
                             " LEFT JOIN " + strDoiTuong + " dtuong on nt.madt = dtuong.madt " +
                             " LEFT JOIN " + strXuTri + " xt on nt.maxt = xt.maxt " +
                             " LEFT JOIN " + strNghe + " ng on bn.manghe = ng.manghe " +
                             " LEFT JOIN " + strTGTV + " tv on nt.matgtv = tv.matgtv " +
                             " LEFT JOIN " + strDonVi + " dv on nt.madv = dv.madv " +
                             " LEFT JOIN " +
							 "  (" +
                             "   SELECT   mabn, makb, current.sumtext(TRIM(chandoangiaiphaubenh) || '\n') AS kqcdoankgp" +
                             "   FROM    current.pssinhthiet" +
                             "   WHERE   TRIM(COALESCE(chandoangiaiphaubenh, '')) != ''" +
                             "   GROUP BY mabn, makb" +
                             "  ) gpb ON nt.mabn = gpb.mabn AND nt.makb = gpb.makb" +
                             " WHERE  nt.namvien  = 1 " + strDieuKien01 +
                             "       AND nt.ravien  = " + pTrangThai.ToString() + " AND nt.thangrv = :thang02 AND nt.namrv = :nam  " +
                             "       AND COALESCE(dk.tiepnhan,'') = '' ";
                    // The strNoiTru and strPsDangKy names chosen by CheckKetChuyen take effect
                    // here, unlike the literal current.* tables used inside case 0.
                    break;
                case 4:
                    // Two sources are combined into one result with the same column list. The
                    // first half takes inpatient records with ravien = 4, discharged in
                    // :thang02/:nam, that have a chuyenvien row with noitru = 1 and xoa = 0; the
                    // WHERE repeats the noitru test, so a record without such a row is dropped
                    // despite the LEFT JOIN. The second half starts from chuyenvien rows with
                    // noitru = 2 and xoa = 0, joins the inpatient record by maba, and reports
                    // ravien as the literal 4 and kqcdoankgp as '' for each of them. In both
                    // halves ngayrv and ngaytv are null and the discharge time appears under
                    // ngaycv. UNION removes rows that are identical across the halves. Columns
                    // chuyenvien, mabv, tenbv, malydocv and lydocv come from the transfer,
                    // hospital and reason joins. When strDieuKien01 is set, the unit filter
                    // applies to both halves.
                    strSQL = " SELECT * FROM (" +
                             " SELECT date_part('day',nt.ngayvv), cv.socv, nt.maba, bn.holot||' '||bn.ten as hotenba, bn.holot || ' ' || bn.ten || ' [' || nt.maba || ']' as hoten, bn.ten, " +
                             " dk.tuoi,CASE WHEN dk.dvttuoi = 1 THEN 'Năm'" +
                             "               WHEN dk.dvttuoi = 2 THEN 'Tháng'" +
                             "               WHEN dk.dvttuoi = 3 THEN 'Ngày'" +
                             "          END as dvttuoi ," +
                             " CASE WHEN bn.gioitinh = 1 THEN date_part('year',bn.ngaysinh) END as tuoinam, " +
                             " CASE WHEN bn.gioitinh = 0 THEN date_part('year',bn.ngaysinh) END as tuoinu, " +
                             " CASE WHEN bn.vienchuc = 1 THEN 'X' ELSE '' END as vienchuc, " +
                             " dtuong.bhyt as dienphi, " +
                             " CASE WHEN dtuong.bhyt = 1 or dtuong.bhyt = 2 THEN nt.mathe" +
                             "       WHEN dtuong.bhyt = 3 THEN '[Miễn phí]'" +
                             "       ELSE ' '" +
                             "  END as bhyt ," +
                             " CASE WHEN bn.thanhthi = 1 THEN 'X' ELSE '' END as thanhthi, " +
                             " CASE WHEN bn.vienchuc = 2 THEN 'X' ELSE '' END as nongthon, " +
                             " CASE WHEN (dk.dvttuoi = 2 and dk.tuoi <= 12) OR  dk.dvttuoi = 3" +
                             "       THEN cast(dk.tuoi as varchar) ||' '||" +
                             "                CASE WHEN dk.dvttuoi = 2 THEN 'Th'" +
                             "                                WHEN dk.dvttuoi = 3 THEN 'Ng'" +
                             "                            END END as tre1, " +
                             " CASE WHEN (dk.dvttuoi = 1 AND  dk.tuoi <= 15) OR (dk.dvttuoi = 2 AND  dk.tuoi > 12)" +
                             "        THEN cast(dk.tuoi as varchar) ||' '||" +
                             "                CASE WHEN dk.dvttuoi = 1 THEN 'T'" +
                             "                                WHEN dk.dvttuoi = 2 THEN 'Th'" +
                             "                                WHEN dk.dvttuoi = 3 THEN 'Ng'" +
                             "                            END END as tre2, " +
                             " ng.tennghe as nghenghiep, bn.diachi, nt.noigt, " +
                             " to_char(nt.ngayvv, 'dd/MM/yyyy HH24:MI:SS') as ngayvv, " +
                             " coalesce(cast(to_char(nt.ngayvv, 'yyyyMMddHH24mi') as numeric), 0) as ingayvv, " +
                             " null as ngayrv, " +
                             " coalesce(cast(to_char(nt.ngayrv, 'yyyyMMddHH24mi') as numeric), 0) as ingayrv, " +
                             " to_char(nt.ngayrv, 'dd/MM/yyyy HH24:MI:SS') as ngaycv, " +
                             " null as ngaytv, " +
                             " tv.diengiai as tvtrong24g, " +
                             " CASE WHEN nt.ravien = 2 THEN nt.ngayrv ELSE null END as ngaytrv , " +
                             " dk.cdoantd as kqcdoantd, " +
                             " '['||nt.maicdvv||'] '|| nt.kqcdoanvv as kqcdoankkb, " +
                             " '['||nt.maicd||'] '|| nt.kqcdoan as kqcdoankdt, " +
                             " gpb.kqcdoankgp, " +
                             " CASE WHEN nt.makq = '01' THEN 'X' ELSE '' END as khoi , " +
                             " CASE WHEN nt.makq = '02' THEN 'X' ELSE '' END as dogiam , " +
                             " CASE WHEN nt.makq = '03' THEN 'X' ELSE '' END as khongdoi , " +
                             " CASE WHEN nt.makq = '04' THEN 'X' ELSE '' END as nanghon , " +
                             " CASE WHEN nt.makq = '05' THEN 'X' ELSE '' END as tvong , " +
                             " CASE WHEN nt.ngayrv is null THEN (CURRENT_DATE - nt.ngayvv ::date)+1 ELSE (nt.ngayrv :: date - nt.ngayvv ::date) +1  END as songaydt, " +
                             " nt.ravien, nt.madv, dv.tendv, cv.mabv, bv.tenbv, cv.malydocv, ld.diengiai as lydocv, '' as group, nt.madt, COALESCE(cv.noitru,0) as chuyenvien, COALESCE(nt.bangay,0) as bangay" +
                             " FROM " + strNoiTru + " nt " +
                             " LEFT JOIN " + strBenhNhan + " bn on nt.mabn = bn.mabn " +
                             " LEFT JOIN " + strPsDangKy + " dk on nt.makb = dk.makb and nt.mabn = dk.mabn LEFT JOIN " + strChuyenVien + " cv on nt.maba = cv.maba AND nt.mabn = cv.mabn AND COALESCE(cv.noitru,0) = 1 AND COALESCE(cv.xoa,0) = 0" +
                             " LEFT JOIN " + strDoiTuong + " dtuong on nt.madt = dtuong.madt " +
                             " LEFT JOIN " + strXuTri + " xt on nt.maxt = xt.maxt " +
                             " LEFT JOIN " + strNghe + " ng on bn.manghe = ng.manghe " +
                             " LEFT JOIN " + strTGTV + " tv on nt.matgtv = tv.matgtv " +
                             " LEFT JOIN " + strDonVi + " dv on nt.madv = dv.madv " +
                             " LEFT JOIN " + strBenhVien + " bv on cv.mabv = bv.mabv " +
                             " LEFT JOIN current.dmlydocv ld on cv.malydocv = ld.malydocv " +
                             " LEFT JOIN " +
							 "  (" +
                             "   SELECT   mabn, makb, current.sumtext(TRIM(chandoangiaiphaubenh) || '\n') AS kqcdoankgp" +
                             "   FROM    current.pssinhthiet" +
                             "   WHERE   TRIM(COALESCE(chandoangiaiphaubenh, '')) != ''" +
                             "   GROUP BY mabn, makb" +
                             "  ) gpb ON nt.mabn = gpb.mabn AND nt.makb = gpb.makb" +
                             " WHERE  nt.namvien  = 1 " + strDieuKien01 +
                             "       AND nt.ravien  = " + pTrangThai.ToString() + " AND nt.thangrv = :thang02 AND nt.namrv = :nam  " +
                             "       AND COALESCE(dk.tiepnhan,'') = '' " +
                             "       AND COALESCE(cv.noitru,0) = 1 " +
                             " UNION " +
                             " SELECT date_part('day',nt.ngayvv), cv.socv, nt.maba, bn.holot||' '||bn.ten as hotenba, bn.holot || ' ' || bn.ten || ' [' || nt.maba || ']' as hoten, bn.ten, " +
                             " dk.tuoi,CASE WHEN dk.dvttuoi = 1 THEN 'Năm'" +
                             "               WHEN dk.dvttuoi = 2 THEN 'Tháng'" +
                             "               WHEN dk.dvttuoi = 3 THEN 'Ngày'" +
                             "          END as dvttuoi ," +
                             " CASE WHEN bn.gioitinh = 1 THEN date_part('year',bn.ngaysinh) END as tuoinam, " +
                             " CASE WHEN bn.gioitinh = 0 THEN date_part('year',bn.ngaysinh) END as tuoinu, " +
                             " CASE WHEN bn.vienchuc = 1 THEN 'X' ELSE '' END as vienchuc, " +
                             " dtuong.bhyt as dienphi, " +
                             " CASE WHEN dtuong.bhyt = 1 or dtuong.bhyt = 2 THEN nt.mathe" +
                             "       WHEN dtuong.bhyt = 3 THEN '[Miễn phí]'" +
                             "       ELSE ' '" +
                             "  END as bhyt ," +
                             " CASE WHEN bn.thanhthi = 1 THEN 'X' ELSE '' END as thanhthi, " +
                             " CASE WHEN bn.vienchuc = 2 THEN 'X' ELSE '' END as nongthon, " +
                             " CASE WHEN (dk.dvttuoi = 2 and dk.tuoi <= 12) OR  dk.dvttuoi = 3" +
                             "       THEN cast(dk.tuoi as varchar) ||' '||" +
                             "                CASE WHEN dk.dvttuoi = 2 THEN 'Th'" +
                             "                                WHEN dk.dvttuoi = 3 THEN 'Ng'" +
                             "                            END END as tre1, " +
                             " CASE WHEN (dk.dvttuoi = 1 AND  dk.tuoi <= 15) OR (dk.dvttuoi = 2 AND  dk.tuoi > 12)" +
                             "        THEN cast(dk.tuoi as varchar) ||' '||" +
                             "                CASE WHEN dk.dvttuoi = 1 THEN 'T'" +
                             "                                WHEN dk.dvttuoi = 2 THEN 'Th'" +
                             "                                WHEN dk.dvttuoi = 3 THEN 'Ng'" +
                             "                            END END as tre2, " +
                             " ng.tennghe as nghenghiep, bn.diachi, nt.noigt, " +
                             " to_char(nt.ngayvv, 'dd/MM/yyyy HH24:MI:SS') as ngayvv, " +
                             " coalesce(cast(to_char(nt.ngayvv, 'yyyyMMddHH24mi') as numeric), 0) as ingayvv, " +
                             " null as ngayrv, " +
                             " coalesce(cast(to_char(nt.ngayrv, 'yyyyMMddHH24mi') as numeric), 0) as ingayrv, " +
                             " to_char(nt.ngayrv, 'dd/MM/yyyy HH24:MI:SS') as ngaycv, " +
                             " null as ngaytv, " +
                             " tv.diengiai as tvtrong24g, " +
                             " CASE WHEN nt.ravien = 2 THEN nt.ngayrv ELSE null END as ngaytrv , " +
                             " dk.cdoantd as kqcdoantd, " +
                             " '['||nt.maicdvv||'] '|| nt.kqcdoanvv as kqcdoankkb, " +
                             " '['||nt.maicd||'] '|| nt.kqcdoan as kqcdoankdt, " +
                             " '' as kqcdoankgp, " +
                             " CASE WHEN nt.makq = '01' THEN 'X' ELSE '' END as khoi , " +
                             " CASE WHEN nt.makq = '02' THEN 'X' ELSE '' END as dogiam , " +
                             " CASE WHEN nt.makq = '03' THEN 'X' ELSE '' END as khongdoi , " +
                             " CASE WHEN nt.makq = '04' THEN 'X' ELSE '' END as nanghon , " +
                             " CASE WHEN nt.makq = '05' THEN 'X' ELSE '' END as tvong , " +
                             " CASE WHEN nt.ngayrv is null THEN (CURRENT_DATE - nt.ngayvv ::date)+1 ELSE (nt.ngayrv :: date - nt.ngayvv ::date) +1  END as songaydt, " +
                             " 4 as ravien , nt.madv, dv.tendv, cv.mabv, bv.tenbv, cv.malydocv, ld.diengiai as lydocv, '' as group, nt.madt, COALESCE(cv.noitru,0) as chuyenvien, COALESCE(nt.bangay,0) as bangay " +
                             " FROM " + strChuyenVien + " cv " +
                             " LEFT JOIN " + strNoiTru + " nt on cv.maba = nt.maba" +
                             " LEFT JOIN " + strBenhNhan + " bn on nt.mabn = bn.mabn " +
                             " LEFT JOIN " + strPsDangKy + " dk on nt.makb = dk.makb and nt.mabn = dk.mabn " +
                             " LEFT JOIN " + strDoiTuong + " dtuong on nt.madt = dtuong.madt " +
                             " LEFT JOIN " + strXuTri + " xt on nt.maxt = xt.maxt " +
                             " LEFT JOIN " + strNghe + " ng on bn.manghe = ng.manghe " +
                             " LEFT JOIN " + strTGTV + " tv on nt.matgtv = tv.matgtv " +
                             " LEFT JOIN " + strDonVi + " dv on nt.madv = dv.madv " +
                             " LEFT JOIN " + strBenhVien + " bv on cv.mabv = bv.mabv " +
                             " LEFT JOIN current.dmlydocv ld on cv.malydocv = ld.malydocv " +
                             " WHERE  nt.namvien  = 1 " + strDieuKien01 +
                             "       AND COALESCE(cv.noitru, 0) = 2" +
                             "       AND COALESCE(cv.xoa, 0) = 0" +
                             "       AND nt.thangrv = :thang02 AND nt.namrv = :nam  " +
                             "       AND COALESCE(dk.tiepnhan,'') = '' " +
                             " ) as tam " +
                             " ORDER BY ngayrv ";
                    // Case 4 is the only status whose result is post-processed after the query, in
                    // the loop further down.
                    break;
                case 5:
                    // Lists room transfers from chuyenphong for period :thang02/:nam. When pTatCa
                    // is 0, only transfers out of unit :madv (ck.madvc) are kept. Columns madv and
                    // tendv describe the receiving unit ck.madvn, and madvc and tendvc the sending
                    // unit, both named through two separate joins on the unit catalogue. songaydt
                    // counts the inclusive days spent before the move, so ngayvao 1 March and
                    // ngaychuyen 5 March give 5. ingayck packs the transfer date as yyyyMMdd, and
                    // 0 when it is null. The nt.namvien = 1 condition in the WHERE drops transfers
                    // with no matching inpatient row, even though that join is LEFT.
                    strSQL = " SELECT date_part('day',nt.ngayvv), ck.maba, bn.holot||' '||bn.ten as hoten, bn.holot, bn.ten, " +
                            " CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END as gioitinh, " +
                            " dtuong.bhyt as dienphi, " +
                            " CASE WHEN dtuong.bhyt = 1 or dtuong.bhyt = 2 THEN nt.mathe" +
                            "       WHEN dtuong.bhyt = 3 THEN '[Miễn phí]'" +
                            "       ELSE ' '" +
                            "  END as bhyt ," +
                            " cast(dk.tuoi as varchar) ||' '||" +
                            "                CASE WHEN dk.dvttuoi = 1 THEN ''" +
                            "                                    WHEN dk.dvttuoi = 2 THEN 'Tháng'" +
                            "                                    WHEN dk.dvttuoi = 3 THEN 'Ngày'" +
                            "                                    END as tuoi," +
                            " ng.tennghe as nghenghiep, bn.diachi, nt.noigt, " +
                            " to_char(nt.ngayvv, 'dd/MM/yyyy HH24:MI:SS') as ngayvv, " +
                            " to_char(ck.ngayvao, 'dd/MM/yyyy HH24:MI:SS') as ngayvao, " +
                            " to_char(ck.ngaychuyen, 'dd/MM/yyyy HH24:MI:SS') as ngaychuyen, " +
                            " (ck.ngaychuyen:: date - ck.ngayvao ::date ) + 1 as songaydt, " +
                            " nt.maicd, nt.kqcdoan, ck.taikhoan, ck.tenmay, " +
                            " coalesce(cast(to_char(nt.ngayvv, 'yyyyMMddHH24mi') as numeric), 0) as ingayvv, " +
                            " to_char(nt.ngayrv, 'dd/MM/yyyy HH24:MI:SS') as ngayrv, " +
                            " cast(to_char(nt.ngayrv, 'yyyyMMddHH24mi') as numeric) as ingayrv, " +
                            " coalesce(cast(to_char(ck.ngaychuyen, 'yyyyMMdd') as numeric), 0) as ingayck, " +
                            " ck.madvn as madv, dv.tendv, nt.ravien, ck.madvc, dvc.tendv as tendvc , '' as mabv, '' as tenbv, nt.madt, COALESCE(nt.bangay,0) as bangay " +
                            " FROM " + strChuyenPhong + " ck " +
                            " LEFT JOIN " + strNoiTru + " nt on ck.mabn = nt.mabn AND ck.maba = nt.maba " +
                            " LEFT JOIN " + strBenhNhan + " bn on ck.mabn = bn.mabn " +
                            " LEFT JOIN " + strPsDangKy + " dk on ck.makb = dk.makb and ck.mabn = dk.mabn " +
                            " LEFT JOIN " + strDoiTuong + " dtuong on nt.madt = dtuong.madt " +
                            " LEFT JOIN " + strNghe + " ng on bn.manghe = ng.manghe " +
                            " LEFT JOIN " + strDonVi + " dv on ck.madvn = dv.madv " +
                            " LEFT JOIN " + strDonVi + " dvc on ck.madvc = dvc.madv " +
                            " WHERE nt.namvien = 1 " + strDieuKien02 +
                            "       AND ck.thangkt = :thang02 " +
                            "       AND ck.namkt = :nam " +
                            "       AND COALESCE(dk.tiepnhan,'') = '' ";
                    // Cases 5 and 6 depend on the tbl_c_/tbl_s_ strChuyenPhong choice made at the
                    // top.
                    break;
                case 6:
                    // Mirror of case 5 from the receiving side. Subquery vk picks transfers for
                    // :thang02/:nam; strDieuKien03 either restricts them to ck.madvn = :madv or
                    // supplies "where TRUE". In the result, madv is the sending unit ck.madvc, and
                    // madvn and tendvn name the receiving unit. Unlike case 5, vk's ingayck has no
                    // COALESCE, so a null transfer date stays null. The outer nt.namvien = 1
                    // condition keeps only transfers whose inpatient row exists and has namvien =
                    // 1.
                    strSQL = " SELECT vk.maba, vk.makb, vk.mabn, vk.ngaychuyen, vk.taikhoan, vk.tenmay, vk.ingayck, vk.madv, vk.madvn, dvn.tendv as tendvn, " +
                            "       date_part('day',nt.ngayvv), bn.holot||' '||bn.ten as hoten, bn.holot, bn.ten, " +
                            "       CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END as gioitinh, dtuong.bhyt as dienphi, " +
                            "       CASE WHEN dtuong.bhyt = 1 or dtuong.bhyt = 2 THEN nt.mathe" +
                            "               WHEN dtuong.bhyt = 3 THEN '[Miễn phí]'" +
                            "               ELSE ' '" +
                            "               END as bhyt ," +
                            "       cast(dk.tuoi as varchar) ||' '||" +
                            "           CASE WHEN dk.dvttuoi = 1 THEN ''" +
                            "                              WHEN dk.dvttuoi = 2 THEN 'Tháng'" +
                            "                              WHEN dk.dvttuoi = 3 THEN 'Ngày'" +
                            "                          END as tuoi," +
                            "       ng.tennghe as nghenghiep, bn.diachi, nt.noigt, " +
                            "       to_char(nt.ngayvv, 'dd/MM/yyyy HH24:MI:SS') as ngayvv, " +
                            "       coalesce(cast(to_char(nt.ngayvv, 'yyyyMMddHH24mi') as numeric), 0) as ingayvv, nt.maicd, nt.kqcdoan, " +
                            "       to_char(nt.ngayrv, 'dd/MM/yyyy HH24:MI:SS') as ngayrv, " +
                            "       coalesce(cast(to_char(nt.ngayrv, 'yyyyMMddHH24mi') as numeric), 0) as ingayrv, " +
                            "       dv.tendv, nt.ravien, '' as mabv, '' as tenbv, nt.madt, COALESCE(nt.bangay,0) as bangay " +
                            " FROM ( select ck.maba, ck.makb, ck.mabn, ck.ngaychuyen, ck.taikhoan, ck.tenmay, cast(to_char(ck.ngaychuyen, 'yyyyMMdd') as numeric) as ingayck, ck.madvc as madv, ck.madvn " +
                            "         from " + strChuyenPhong + " ck " + strDieuKien03 +
                            "              AND ck.thangkt = :thang02 " +
                            "               AND ck.namkt = :nam" +
                            "        ) vk " +
                            " LEFT JOIN " + strNoiTru + " nt on vk.mabn = nt.mabn AND vk.maba = nt.maba" +
                            " LEFT JOIN " + strBenhNhan + " bn on vk.mabn = bn.mabn " +
                            " LEFT JOIN " + strPsDangKy + " dk on vk.makb = dk.makb and vk.mabn = dk.mabn " +
                            " LEFT JOIN " + strDoiTuong + " dtuong on nt.madt = dtuong.madt " +
                            " LEFT JOIN " + strNghe + " ng on bn.manghe = ng.manghe " +
                            " LEFT JOIN " + strDonVi + " dv on vk.madv = dv.madv " +
                            " LEFT JOIN " + strDonVi + " dvn on vk.madvn = dvn.madv " +
                            " WHERE  nt.namvien = 1 ";
                    // Case 6 adds no tiepnhan condition, unlike cases 1 to 5 and 7.
                    break;
                case 7:
                    // Selects inpatient records whose madvvv equals :madv and whose thangkt/namkt
                    // match :thang02/:nam. This case never adds strDieuKien01, so pTatCa has no
                    // effect, and a null pMaDV is bound as '' and matches only empty madvvv
                    // values. ngayrv, ngaycv and ngaytv are returned as empty strings, while
                    // ingayrv still carries the packed discharge time, or 0. The tiepnhan, gpb and
                    // makq handling is the same as in cases 1 to 3.
                    strSQL = " SELECT date_part('day',nt.ngayvv), nt.maba, bn.holot||' '||bn.ten as hotenba, bn.holot || ' ' || bn.ten || ' [' || nt.maba || ']' as hoten, bn.ten, " +
                             " dk.tuoi,CASE WHEN dk.dvttuoi = 1 THEN 'Năm'" +
                             "               WHEN dk.dvttuoi = 2 THEN 'Tháng'" +
                             "               WHEN dk.dvttuoi = 3 THEN 'Ngày'" +
                             "          END as dvttuoi ," +
                             " CASE WHEN bn.gioitinh = 1 THEN date_part('year',bn.ngaysinh) END as tuoinam, " +
                             " CASE WHEN bn.gioitinh = 0 THEN date_part('year',bn.ngaysinh) END as tuoinu, " +
                             " CASE WHEN bn.vienchuc = 1 THEN 'X' ELSE '' END as vienchuc, " +
                             " dtuong.bhyt as dienphi, " +
                             " CASE WHEN dtuong.bhyt = 1 or dtuong.bhyt = 2 THEN nt.mathe" +
                             "       WHEN dtuong.bhyt = 3 THEN '[Miễn phí]'" +
                             "       ELSE ' '" +
                             "  END as bhyt ," +
                             " CASE WHEN bn.thanhthi = 1 THEN 'X' ELSE '' END as thanhthi, " +
                             " CASE WHEN bn.vienchuc = 2 THEN 'X' ELSE '' END as nongthon, " +
                             " CASE WHEN (dk.dvttuoi = 2 and dk.tuoi <= 12) OR  dk.dvttuoi = 3" +
                             "       THEN cast(dk.tuoi as varchar) ||' '||" +
                             "                CASE WHEN dk.dvttuoi = 2 THEN 'Th'" +
                             "                                WHEN dk.dvttuoi = 3 THEN 'Ng'" +
                             "                            END END as tre1, " +
                             " CASE WHEN (dk.dvttuoi = 1 AND  dk.tuoi <= 15) OR (dk.dvttuoi = 2 AND  dk.tuoi > 12)" +
                             "        THEN cast(dk.tuoi as varchar) ||' '||" +
                             "                CASE WHEN dk.dvttuoi = 1 THEN 'T'" +
                             "                                WHEN dk.dvttuoi = 2 THEN 'Th'" +
                             "                                WHEN dk.dvttuoi = 3 THEN 'Ng'" +
                             "                            END END as tre2, " +
                             " ng.tennghe as nghenghiep, bn.diachi, nt.noigt, " +
                             " to_char(nt.ngayvv, 'dd/MM/yyyy HH24:MI:SS') as ngayvv, " +
                             " coalesce(cast(to_char(nt.ngayvv, 'yyyyMMddHH24mi') as numeric), 0) as ingayvv, " +
                             " '' as ngayrv, " +
                              " coalesce(cast(to_char(nt.ngayrv, 'yyyyMMddHH24mi') as numeric), 0) as ingayrv, " +
                              " '' as ngaycv, " +
                              " '' as ngaytv, " +
                              " tv.diengiai as tvtrong24g, " +
                             " CASE WHEN nt.ravien = 2 THEN nt.ngayrv ELSE null END as ngaytrv , " +
                             " dk.cdoantd as kqcdoantd, " +
                             " '['||nt.maicdvv||'] '|| nt.kqcdoanvv as kqcdoankkb, " +
                             " '['||nt.maicd||'] '|| nt.kqcdoan as kqcdoankdt, " +
                             " gpb.kqcdoankgp, " +
                             " CASE WHEN nt.makq = '01' THEN 'X' ELSE '' END as khoi , " +
                             " CASE WHEN nt.makq = '02' THEN 'X' ELSE '' END as dogiam , " +
                             " CASE WHEN nt.makq = '03' THEN 'X' ELSE '' END as khongdoi , " +
                             " CASE WHEN nt.makq = '04' THEN 'X' ELSE '' END as nanghon , " +
                             " CASE WHEN nt.makq = '05' THEN 'X' ELSE '' END as tvong , " +
                             " CASE WHEN nt.ngayrv is null THEN (CURRENT_DATE - nt.ngayvv ::date)+1 ELSE (nt.ngayrv :: date - nt.ngayvv ::date) +1  END as songaydt, nt.ravien, nt.madv, dv.tendv, '' as mabv, '' as tenbv, nt.madt, COALESCE(nt.bangay,0) as bangay " +
                             " FROM " + strNoiTru + " nt " +
                             " LEFT JOIN " + strBenhNhan + " bn on nt.mabn = bn.mabn " +
                             " LEFT JOIN " + strPsDangKy + " dk on nt.makb = dk.makb and nt.mabn = dk.mabn " +
                             " LEFT JOIN " + strDoiTuong + " dtuong on nt.madt = dtuong.madt " +
                             " LEFT JOIN " + strXuTri + " xt on nt.maxt = xt.maxt " +
                             " LEFT JOIN " + strNghe + " ng on bn.manghe = ng.manghe " +
                             " LEFT JOIN " + strTGTV + " tv on nt.matgtv = tv.matgtv " +
                             " LEFT JOIN " + strDonVi + " dv on nt.madv = dv.madv " +
                             " LEFT JOIN " +
							 "  (" +
                             "   SELECT   mabn, makb, current.sumtext(TRIM(chandoangiaiphaubenh) || '\n') AS kqcdoankgp" +
                             "   FROM    current.pssinhthiet" +
                             "   WHERE   TRIM(COALESCE(chandoangiaiphaubenh, '')) != ''" +
                             "   GROUP BY mabn, makb" +
                             "  ) gpb ON nt.mabn = gpb.mabn AND nt.makb = gpb.makb" +
                             " WHERE  nt.namvien  = 1 AND nt.madvvv = :madv" +
                             "       AND nt.thangkt = :thang02 AND nt.namkt = :nam  " +
                             "       AND COALESCE(dk.tiepnhan,'') = '' ";
                    break;
                default:
                    // Any status outside 0 to 7 shows this message and leaves strSQL empty;
                    // execution still continues, so the empty text is passed on to
                    // GetTableTheoDonVi, which sends it to GetTable instead of building a command.
                    MsgBoxAdv.Information(" Tham số trạng thái nhận giá trị từ 0->7. \r\n 0: Tất cả bệnh nhân,1:Xuất viện, 2: Chốn Viện; 3: Tử Vong ; 4: Chuyển Viện ; 5: Chuyển khoa ; 6: Khoa khác chuyển đến");
                    break;
            }
            // This local dt hides the class field of the same name, so GetLichSuBenh's field is
            // left untouched. All three parameters are bound here whichever case was chosen.
            DataTable dt = GetTableTheoDonVi(strSQL, pMaDV);
            // Post-processing runs only for case 4, when there are rows, and changes the returned
            // table in place.
            if (pTrangThai == 4 && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // A database NULL in the mabv column turns into "" through DBNull.ToString, so
                    // null and empty hospital codes are treated alike; the ?. and ?? only matter
                    // for a C# null.
                    if ((dr["mabv"]?.ToString() ?? "") == "")
                    {
                        // Blank hospital codes get the code "00" and a fixed name, so rows grouped
                        // or printed by hospital always have a non-empty key.
                        dr["mabv"] = "00";
                        dr["tenbv"] = "Không nhập trên máy";
                    }
                }
            }
            // Returned as filled by GetTableTheoDonVi, with the case 4 changes applied.
            return dt;
        }

        /// <summary>
        /// Multi-month version of statuses 1 to 4. pTuThang and pDenThang are compared with
        /// namrv||thangrv as numbers, so they must use the same yyyyMM form: 202301 to 202303 keeps
        /// discharges in January, February and March 2023, both ends included. Both values are ints
        /// written into the SQL as literal digits, while :thang02 and :nam are still bound but not
        /// referenced.
        /// </summary>
        public DataTable GetXuatVienQuiNam(string pMaDV, int pTrangThai, int pTatCa, int pTuThang, int pDenThang)
        {
            string strSQL = "";
            string strNoiTru, strPsDangKy, strChuyenPhong, strBenhNhan, strHoSoBA, strNhanVien,
                    strXuTri, strNghe, strDoiTuong, strDanToc, strTonGiao, strTinhTrangVoiCo, strChuyenVien, strBenhVien, strTGTV, strDonVi;
            string strDieuKien01 = "", strDieuKien02 = "", strDieuKien03 = "", strDieuKien04 = "";
            // Same switch as in GetXuatVien: the four table names depend only on CheckKetChuyen
            // for the stored month strThang, not on pTuThang or pDenThang.
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                strNoiTru = oTableName.tbl_c_bnnoitru;
                strPsDangKy = oTableName.tbl_c_psdangky;
                strChuyenPhong = oTableName.tbl_c_chuyenphong;
                strChuyenVien = oTableName.tbl_c_chuyenvien;
            }
            else
            {
                strNoiTru = oTableName.tbl_s_bnnoitru;
                strPsDangKy = oTableName.tbl_s_psdangky;
                strChuyenPhong = oTableName.tbl_s_chuyenphong;
                strChuyenVien = oTableName.tbl_s_chuyenvien;
            }


            strBenhNhan = oTableName.tbl_dmbenhnhan;
            strHoSoBA = oTableName.tbl_dmhsba;
            strNhanVien = oTableName.tbl_dmnhanvien;
            strXuTri = oTableName.tbl_dmxutri;
            strNghe = oTableName.tbl_dmnghe;
            strDoiTuong = oTableName.tbl_dmdoituong;
            strDanToc = oTableName.tbl_dmdantoc;
            strTonGiao = oTableName.tbl_dmtongiao;
            strTGTV = oTableName.tbl_dmtgtv;
            strDonVi = oTableName.tbl_dmdonvi;
            // Same unit filter as GetXuatVien, but only strDieuKien01 ends up in the SQL below,
            // since this method builds only the nt-based statement.
            if (pTatCa == 0)
            {
                strDieuKien01 = "       AND nt.madv = :madv ";
                strDieuKien02 = "       AND ck.madvc = :madv ";
                strDieuKien03 = "        where ck.madvn = :madv ";
                strDieuKien04 = "        where (nt1.madvvv = :madv or COALESCE(nt1.madvvv,'') = '') ";
            }
            else
            {
                strDieuKien01 = "";
                strDieuKien02 = "";
                // Unlike in GetXuatVien, this is empty rather than "where TRUE"; no query here
                // uses it.
                strDieuKien03 = "";
                strDieuKien04 = "        where (nt1.madvvv = nt1.madv or COALESCE(nt1.madvvv,'') = '') ";
            }
            // Only statuses 1 to 4 are handled; 0 and anything outside 1 to 4 fall through to the
            // message and an empty statement.
            switch (pTrangThai)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                    // One statement for all four statuses, filtered by "nt.ravien = <pTrangThai>",
                    // so status 4 here reads only inpatient records with ravien = 4 and has no
                    // chuyenvien union or hospital-code filling. ingayvv and ingayrv pack the date
                    // only as yyyyMMdd, so 2023-03-01 08:05 gives 20230301. kqcdoankgp is built
                    // from the record's own maicdkgp and kqcdoankgp fields. The result stops at
                    // madv and tendv, without the mabv, tenbv, madt and bangay columns that
                    // GetXuatVien returns. The cv join still supplies ngaycv from
                    // hospital-transfer rows with noitru = 1 and xoa = 0.
                    strSQL = " SELECT date_part('day',nt.ngayvv), nt.maba, bn.holot||' '||bn.ten as hotenba, bn.holot || ' ' || bn.ten || ' [' || nt.maba || ']' as hoten, bn.ten, " +
                                 " dk.tuoi,CASE WHEN dk.dvttuoi = 1 THEN 'Năm'" +
                                 "               WHEN dk.dvttuoi = 2 THEN 'Tháng'" +
                                 "               WHEN dk.dvttuoi = 3 THEN 'Ngày'" +
                                 "          END as dvttuoi ," +
                                 " CASE WHEN bn.gioitinh = 1 THEN date_part('year',bn.ngaysinh) END as tuoinam, " +
                                 " CASE WHEN bn.gioitinh = 0 THEN date_part('year',bn.ngaysinh) END as tuoinu, " +
                                 " CASE WHEN bn.vienchuc = 1 THEN 'X' ELSE '' END as vienchuc, " +
                                 " dtuong.bhyt as dienphi, " +
                                 " CASE WHEN dtuong.bhyt = 1 or dtuong.bhyt = 2 THEN nt.mathe" +
                                 "       WHEN dtuong.bhyt = 3 THEN '[Miễn phí]'" +
                                 "       ELSE ' '" +
                                 "  END as bhyt ," +
                                 " CASE WHEN bn.thanhthi = 1 THEN 'X' ELSE '' END as thanhthi, " +
                                 " CASE WHEN bn.vienchuc = 2 THEN 'X' ELSE '' END as nongthon, " +
                                 " CASE WHEN (dk.dvttuoi = 2 and dk.tuoi <= 12) OR  dk.dvttuoi = 3" +
                                 "       THEN cast(dk.tuoi as varchar) ||' '||" +
                                 "                CASE WHEN dk.dvttuoi = 2 THEN 'Th'" +
                                 "                                WHEN dk.dvttuoi = 3 THEN 'Ng'" +
                                 "                            END END as tre1, " +
                                 " CASE WHEN (dk.dvttuoi = 1 AND  dk.tuoi <= 15) OR (dk.dvttuoi = 2 AND  dk.tuoi > 12)" +
                                 "        THEN cast(dk.tuoi as varchar) ||' '||" +
                                 "                CASE WHEN dk.dvttuoi = 1 THEN 'T'" +
                                 "                                WHEN dk.dvttuoi = 2 THEN 'Th'" +
                                 "                                WHEN dk.dvttuoi = 3 THEN 'Ng'" +
                                 "                            END END as tre2, " +
                                 " ng.tennghe as nghenghiep, bn.diachi, nt.noigt, " +
                                 " to_char(nt.ngayvv, 'dd/MM/yyyy HH24:MI:SS') as ngayvv, " +
                                 " coalesce(cast(to_char(nt.ngayvv, 'yyyyMMdd') as numeric), 0) as ingayvv, " +
                                 " to_char(nt.ngayrv, 'dd/MM/yyyy HH24:MI:SS') as ngayrv, " +
                                 " coalesce(cast(to_char(nt.ngayrv, 'yyyyMMdd') as numeric), 0) as ingayrv, " +
                                 " to_char(cv.ngaycv, 'dd/MM/yyyy HH24:MI:SS') as ngaycv, " +
                                 " to_char(nt.ngaytv, 'dd/MM/yyyy HH24:MI:SS') as ngaytv, " +
                                 " tv.diengiai as tvtrong24g, " +
                                 " CASE WHEN nt.ravien = 2 THEN nt.ngayrv ELSE null END as ngaytrv , " +
                                 " dk.cdoantd as kqcdoantd, " +
                                 " '['||nt.maicdvv||'] '|| nt.kqcdoanvv as kqcdoankkb, " +
                                 " '['||nt.maicd||'] '|| nt.kqcdoan as kqcdoankdt, " +
                                 " '['||nt.maicdkgp ||'] '|| nt.kqcdoankgp as kqcdoankgp, " +
                                 " CASE WHEN nt.makq = '01' THEN 'X' ELSE '' END as khoi , " +
                                 " CASE WHEN nt.makq = '02' THEN 'X' ELSE '' END as dogiam , " +
                                 " CASE WHEN nt.makq = '03' THEN 'X' ELSE '' END as khongdoi , " +
                                 " CASE WHEN nt.makq = '04' THEN 'X' ELSE '' END as nanghon , " +
                                 " CASE WHEN nt.makq = '05' THEN 'X' ELSE '' END as tvong , " +
                                 " CASE WHEN nt.ngayrv is null THEN (CURRENT_DATE - nt.ngayvv ::date)+1 ELSE (nt.ngayrv :: date - nt.ngayvv ::date) +1  END as songaydt, nt.ravien, nt.madv, dv.tendv " +
                                 " FROM " + strNoiTru + " nt " +
                                 " LEFT JOIN " + strBenhNhan + " bn on nt.mabn = bn.mabn " +
                                 " LEFT JOIN " + strPsDangKy + " dk on nt.makb = dk.makb and nt.mabn = dk.mabn LEFT JOIN " + strChuyenVien + " cv on nt.maba = cv.maba AND nt.mabn = cv.mabn AND COALESCE(cv.noitru,0) = 1 AND COALESCE(cv.xoa,0) = 0" +
                                 " LEFT JOIN " + strDoiTuong + " dtuong on nt.madt = dtuong.madt " +
                                 " LEFT JOIN " + strXuTri + " xt on nt.maxt = xt.maxt " +
                                 " LEFT JOIN " + strNghe + " ng on bn.manghe = ng.manghe " +
                                 " LEFT JOIN " + strTGTV + " tv on nt.matgtv = tv.matgtv " +
                                 " LEFT JOIN " + strDonVi + " dv on nt.madv = dv.madv " +
                                 " WHERE  nt.namvien  = 1 " + strDieuKien01 +
                                 "       AND nt.ravien  = " + pTrangThai.ToString() +
                                 "       AND ((nt.namrv||nt.thangrv)::numeric) >= " + pTuThang.ToString() + " AND ((nt.namrv||nt.thangrv)::numeric) <= " + pDenThang.ToString() + " " +
                                 "       AND COALESCE(dk.tiepnhan,'') = '' ";
                    break;
                default:
                    // The message lists statuses 0 to 6, but only 1 to 4 produce a query here; for
                    // any other value the method shows the message and passes on an empty
                    // statement.
                    MsgBoxAdv.Information(" Tham số trạng thái nhận giá trị từ 0->6. \r\n 0: Tất cả bệnh nhân,1:Xuất viện, 2: Chốn Viện; 3: Tử Vong ; 4: Chuyển Viện ; 5: Chuyển khoa ; 6: Khoa khác chuyển đến");
                    break;
            }
            // Returns GetTableTheoDonVi's table directly, without post-processing.
            return GetTableTheoDonVi(strSQL, pMaDV);
        }

        /// <summary>
        /// Shared runner for the two status reports. It binds :madv from pMaDV, and :thang02 and
        /// :nam from the constructor's lThang02 and lNam02, whether or not the SQL uses them, and
        /// returns a new table. There is no try/catch, so Npgsql exceptions reach the caller
        /// unchanged.
        /// </summary>
        private DataTable GetTableTheoDonVi(string pSQL, string pMaDV)
        {
            // The status switches leave the SQL empty for unsupported values; that case goes to
            // GetTable without creating a command or binding parameters.
            if (string.IsNullOrEmpty(pSQL))
                return GetTable(pSQL);
            DataTable dtKetQua = new DataTable();
            // Overwrites the class-level cmd, so the command from any earlier call on this
            // instance is no longer referenced.
            cmd = new NpgsqlCommand(pSQL, bsConn);
            // Null pMaDV becomes '' so the parameter always has a value; with an empty unit code,
            // the :madv filters match only rows whose unit column is an empty string.
            cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaDV ?? "";
            cmd.Parameters.Add(new NpgsqlParameter("thang02", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = lThang02 ?? "";
            cmd.Parameters.Add(new NpgsqlParameter("nam", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = lNam02 ?? "";
            // A new adapter for each call; Fill adds the result columns and rows to dtKetQua.
            da = new NpgsqlDataAdapter();
            da.SelectCommand = cmd;
            da.Fill(dtKetQua);
            // A new table on each call, empty but non-null when no rows match.
            return dtKetQua;
        }

        /// <summary>
        /// Danh sách bệnh nhân trong phòng mổ
        /// </summary>
        public DataTable GetDsPhongMo(String pMDV)
        {
            // Fixed statement with no parameters; the unit code passed in is not part of the
            // query.
            string strSQL = "";
            // The guarded block only assigns a string, and the catch rethrows whatever it
            // receives.
            try
            {
                // Reads current.phongmo by literal name, so the clsTableName and CheckKetChuyen
                // switches have no effect here. Only rows with tinhtrang 1 or 2 are kept, ordered
                // by tinhtrang and then ngaymo, so status 1 rows come before status 2 rows. gtinh
                // is 'Nữ ' only for gioitinh 0; any other value, including null, falls to the ELSE
                // and gives 'Nam'. ttrang maps 1 and 2 to their labels, and the ELSE '' cannot be
                // reached under this WHERE.
                strSQL = " SELECT mabn, maba, makb, hoten, namsinh, tinhtrang, " +
                         " case when gioitinh = 0 then 'Nữ ' else 'Nam' end as gtinh, " +
                         " case when tinhtrang = 1 then 'Đang mổ ' " +
                         "      when tinhtrang = 2 then 'Chờ mổ ' else '' end as ttrang " +
                         " FROM current.phongmo WHERE tinhtrang in (1,2) ORDER BY tinhtrang, ngaymo";
            }
            catch (Exception ex)
            {
                // Rethrows the caught exception to the caller.
                throw ex;
            }
            // Execution and result-building are left to GetTable, which receives the statement
            // above as its only input.
            return GetTable(strSQL);

        }
    }
}
