/*
 * Reads and writes treatment-progress notes for one patient code (mabn) and medical-record code
 * (maba) in PostgreSQL through Npgsql. Several methods choose between the tbl_c_ and tbl_s_ table
 * sets by calling oCheckLogIn.CheckKetChuyen(strThang), then build SQL text around the chosen
 * table names. The three per-patient readers hand their SQL to GetTableBenhNhan, which binds :mabn
 * and :maba and fills a DataTable over the shared bsConn connection. GetDienBienDieuTri and
 * GetDienBienDieuTri_TruTra attach to each note an order text built from drug issue/return rows
 * and paid service orders. The write methods run on bsConn with ExecuteNonQuery and rethrow any
 * failure to the caller.
 */
using System;
using System.Linq;
using System.Data;
using Npgsql;
using NpgsqlTypes;
using DataAccess;
using LibraryApp;

namespace DataAccess.Adapter
{
    public partial class KhamBenhAdapter : PgFunctions
    {
        #region Diễn biến điều trị
        /// <summary>
        /// Returns the progress rows of one record with the staff name, disposition name and unit
        /// name looked up by code; because every catalogue join is a LEFT JOIN, a note whose code
        /// has no catalogue match still appears, with nulls in those looked-up columns.
        /// </summary>
        public DataTable GetQtDieuTri(string pMaBN, string pMaBA)
        {
            string strSQL, strTenCSDLC, strTenCSDLC_BNNoiTru;
            // A false result selects the tbl_c_ tables and a true result the tbl_s_ tables; the
            // progress table and the inpatient table are switched together so the join never mixes
            // the two sets.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                strTenCSDLC = oTableName.tbl_c_qtdieutri;
                strTenCSDLC_BNNoiTru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                strTenCSDLC = oTableName.tbl_s_qtdieutri;
                strTenCSDLC_BNNoiTru = oTableName.tbl_s_bnnoitru;
            }
            string strTenCSDLNV = oTableName.tbl_dmnhanvien;
            string strTenCSDLXT = oTableName.tbl_dmxutri;
            string strTenCSDLDV = oTableName.tbl_dmdonvi;
          

            // hoten is holot and ten joined by a space, and in PostgreSQL a null in either part
            // makes the whole name null. The sort stops at the minute, so two notes written in the
            // same minute come back in no fixed order.
            strSQL = " SELECT qt.*, nv.holot || ' ' || nv.ten as hoten, xt.tenxt, dv.tendv " +
                     " FROM " + strTenCSDLC + " qt " +
                     " LEFT JOIN " + strTenCSDLNV + " nv ON qt.manv = nv.manv " +
                     " LEFT JOIN " + strTenCSDLXT + " xt ON qt.maxt = xt.maxt " +
                     " LEFT JOIN " + strTenCSDLDV + " dv ON qt.madv = dv.madv " +
                     " LEFT JOIN " + strTenCSDLC_BNNoiTru + " nt ON qt.maba = nt.maba AND qt.mabn = nt.mabn " +
                     " WHERE qt.maba = :maba AND qt.mabn = :mabn " +
                     "ORDER BY date_part('year', ngaygio) ASC, date_part('month', ngaygio) ASC, date_part('day', ngaygio) ASC, " +
                     "          date_part('hour', ngaygio) ASC, date_part('minute', ngaygio) ASC ";

            DataTable dtbl_Return = GetTableBenhNhan(strSQL, pMaBN, pMaBA);
            return dtbl_Return;

        }

        /// <summary>
        /// Builds one row per progress note of the record with formatted date and time strings, the
        /// signer's name and chuky, a multi-line dienbien text and a ylenh text listing the drugs
        /// issued and services ordered under that note's iddienbien.
        /// </summary>
        public DataTable GetDienBienDieuTri(string pMaBN, string pMaBA)
        {
            string strSQL, strTenCSDLC, strTenCSDLC_BNNoiTru, strTenCSDLC_PSHD, strTenCSDLC_CLS;
            // Only the progress, inpatient, issue/return (pshdxn) and service-order tables follow
            // the period switch; the drug and unit catalogues are named as current.dmthuoc and
            // current.dmdonvi inside the SQL.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                strTenCSDLC = oTableName.tbl_c_qtdieutri;
                strTenCSDLC_BNNoiTru = oTableName.tbl_c_bnnoitru;
                strTenCSDLC_PSHD = oTableName.tbl_c_pshdxn;
                strTenCSDLC_CLS = oTableName.tbl_c_chidinhcls;
            }
            else
            {
                strTenCSDLC = oTableName.tbl_s_qtdieutri;
                strTenCSDLC_BNNoiTru = oTableName.tbl_s_bnnoitru;
                strTenCSDLC_PSHD = oTableName.tbl_s_pshdxn;
                strTenCSDLC_CLS = oTableName.tbl_s_chidinhcls;
            }
            string strTenCSDLNV = oTableName.tbl_dmnhanvien;
            string strTenCSDLXT = oTableName.tbl_dmxutri;
            string strTenCSDLDV = oTableName.tbl_dmdonvi;
            string strTenCSDLDMthuoc = oTableName.tbl_dmthuoc;
            string strTenCSDLCLS = oTableName.tbl_dmcls;
            
            string strDieuKienTuKy = "";
            // The returned fragment is spliced into the issue subqueries after their own
            // conditions; it is asked for alias th, which is the drug catalogue joined there.
            string strDieuKienVTYT = getStrVTYT("th");

            // The "0" prefix turns a missing or empty setting into "0", so the filter applies by
            // default; a value of "1" becomes "01", which parses to 1 and drops the filter. A
            // non-numeric setting makes Convert.ToInt16 throw. When the filter applies, only issue
            // rows with an empty kyhieu are counted.
            if (Convert.ToInt16("0"+ClsThamSo.GetThamSo("nt.qtdieutritmo")) == 1) strDieuKienTuKy = "";
            else strDieuKienTuKy = " AND coalesce(kyhieu,'') = '' ";

            strSQL = "";

            // dienbien joins the free-text note with one line per vital sign, separated by CRLF. A
            // null blood pressure becomes an empty string and a null number becomes 0; for
            // example, no pulse reading yields the line "- Mạch: 0". The ngay and gio columns are
            // text, formatted as dd/MM/yyyy and HH24:MI:SS.
            strSQL += " SELECT qt.iddienbien, " +
                     "     qt.ngaygio, " +
                     "     qt.madv, " +
                     "     dv.tendv, " +
                     "     qt.maphong, " +
                     "     qt.sogiuong, " +
                     "     qt.maicd, " +
                     "     qt.kqcdoan, " +
                     "     qt.mach, " +
                     "     qt.huyetap, " +
                     "     qt.nhietdo, " +
                     "     qt.nhiptho, " +
                     "     qt.chieucao, " +
                     "     qt.cannang, " +
                     "     cast(to_char(qt.ngaygio, 'dd/MM/yyyy') as varchar) as ngay, cast(to_char(qt.ngaygio, 'HH24:MI:SS') as varchar) as gio, " +
                     " nv.holot || ' ' || nv.ten as nhanvien, nv.chuky , " +
                     " (coalesce(qt.dienbien,'') ||  E'\r\n' || '- Huyết áp: '|| coalesce(qt.huyetap,'') ||  E'\r\n' || " +
                     " '- Nhiệt độ: '|| coalesce(qt.nhietdo,0) ||  E'\r\n' || '- Mạch: '|| coalesce(qt.mach,0)  ||  E'\r\n' || " +
                     " '- Nhịp thở: '|| coalesce(qt.nhiptho,0) ||  E'\r\n' || '- Chiều cao: '|| coalesce(qt.chieucao,0) ||' m' ||  E'\r\n' || " +
                     " '- Cân nặng: '|| coalesce(qt.cannang,0) || ' kg') as dienbien , " +
                     " coalesce(ylcls.ylenh,'')  as ylenh ";
            // The ylcls subquery nets each drug per note as xuat minus tra: 'xbb' rows count as
            // issued, and 'nkt', 'ttt' and 'tmo' rows count as returned. For example, 10 issued
            // and 3 returned gives round(7, 1) = 7. th2 supplies each drug's usage note, taken
            // from any non-empty cachuong recorded for the same iddienbien and mahh. Paid service
            // orders (thanhtien > 0) are appended with st 0, and ORDER BY st feeds them to
            // current.sumtext ahead of the drug lines (st 1). Each line reads "- name, tab,
            // quantity, unit", with the usage note on its own line when present.
            strSQL += " FROM " + strTenCSDLC + " qt " +
            /** lệnh thuốc*/
                    " LEFT JOIN " +
                         "(" +
                         " select hd.ngayhd::date, hd.mabn, hd.makh, iddienbien, current.sumtext('- '||hd.tenhh || '\t' || " +
                         " hd.soluong ||' ' || hd.dvt || " +
                         " case when coalesce(hd.cachuong,'')= '' then '' else  E'\r\n'  end || hd.cachuong ||  E'\r\n' ) as ylenh " +
                         " from  ( " +
                         " select * " +
                         "from " +
                         "( " +
                         " SELECT th1.ngayhd, th1.mabn, th1.makh, th1.iddienbien, tenhh, soluong::text, dvt, th2.cachuong, 1 AS st " +
                         "             FROM ( " +
                         "                   SELECT mabn, makh, ngayhd, iddienbien, mahh, tenhh, dvt, ROUND(sum(xuat - tra),1) as soluong " +
                         "                   FROM ( " +
                         "                           SELECT ps.mabn, ps.makh, ngayhd, ps.iddienbien, ps.mahh, th.tenhh, th.dvt, " +
                         "                                  CASE WHEN ps.loaixn IN('nkt', 'ttt', 'tmo') THEN ps.soluong ElSE 0 END as tra, " +
                         "                                  CASE WHEN ps.loaixn IN('xbb') THEN ps.soluong ElSE 0 END as xuat " +
                         "                           FROM " + strTenCSDLC_PSHD + " ps " +
                         "                               LEFT JOIN current.dmthuoc th ON ps.mahh = th.mahh " +
                         "                           WHERE ps.noitru = 1 and ps.xoa = 0 " +
                                                       strDieuKienVTYT +
                         "                               and ps.mabn = :mabn " +
                         "                               and ps.makh = :maba " +
                                                       strDieuKienTuKy +
                         "                           order by ps.oid " +
                         "                        ) as tam " +
                         "                   GROUP BY mabn, makh, ngayhd, iddienbien, mahh, tenhh, dvt " +
                         "                  ) as th1, " +
                         "                  ( " +
                         "            SELECT DISTINCT a.iddienbien, a.mabn, a.makh, a.mahh, COALESCE(b.cachuong, '') as cachuong " +
                         "      FROM (" +
                         "        SELECT DISTINCT iddienbien, mabn, makh, ps.mahh, COALESCE(ps.cachuong, '') as cachuong " +
                         "        FROM " + strTenCSDLC_PSHD + " ps " +
                         "            LEFT JOIN current.dmthuoc th ON ps.mahh = th.mahh " +
                         "        WHERE ps.noitru = 1 and ps.xoa = 0 " +
                                      strDieuKienVTYT +
                         "           and ps.mabn = :mabn " +
                         "           and ps.makh = :maba " +
                                     strDieuKienTuKy + ") a " +
                         "     LEFT JOIN ( " +
                         "       SELECT DISTINCT iddienbien, ps.mahh, COALESCE(ps.cachuong, '') as cachuong" +
                         "       FROM " + strTenCSDLC_PSHD + " ps " +
                         "       WHERE ps.noitru = 1 and ps.xoa = 0 " +
                         "          and ps.mabn = :mabn " +
                         "          and ps.makh = :maba " +
                                     strDieuKienTuKy +
                         "          AND COALESCE(ps.cachuong, '') != '') b ON a.iddienbien = b.iddienbien AND a.mahh = b.mahh" +
                         "                   ) as th2 " +
                         "             WHERE th1.mabn = th2.mabn " +
                         "                 AND th1.makh = th2.makh " +
                         "                 AND th1.iddienbien = th2.iddienbien " +
                         "                 AND th1.mahh = th2.mahh " +
                         " UNION ALL " +
                         " select ngaycd::date as ngayhd, mabn, maba as makh, iddienbien, " +
                         " cls.tencls as tenhh, '' as soluong, '' as dvt, '' as cachuong, 0 as st " +
                         " from ( SELECT * FROM " + strTenCSDLC_CLS +
                         "       where noitru = 1 and xoa = 0 " +
                         "       and thanhtien > 0  " +
                         "       and mabn = :mabn " +
                         "       and maba = :maba " +
                         "       ORDER BY iddienbien  " +
                         "     ) as ls " +
                         " left outer join " + strTenCSDLCLS + " cls on ls.macls = cls.macls " +
                         " where lower(cls.kho) not in ('kb', 'gb') " +
                         " ) as tam order by st asc " +
                         " ) as hd " +
                         " group by hd.ngayhd, hd.mabn, hd.makh, iddienbien  " +
                         " ) ylcls ON qt.iddienbien = ylcls.iddienbien " +
                    " LEFT JOIN " + strTenCSDLNV + " nv ON qt.manv = nv.manv  " +
                    " LEFT JOIN " + strTenCSDLC_BNNoiTru + " nt ON qt.maba = nt.maba AND qt.mabn = nt.mabn " +
                    "LEFT JOIN current.dmdonvi dv ON qt.madv = dv.madv " +
                    " WHERE qt.maba = :maba " +
                    " AND qt.mabn = :mabn " +
                "             ORDER BY date_part('year', ngaygio) ASC, date_part('month', ngaygio) ASC, date_part('day', ngaygio) ASC, " +
                "          date_part('hour', ngaygio) ASC, date_part('minute', ngaygio) ASC ";

            // Each of :mabn and :maba appears many times in the text; GetTableBenhNhan adds each
            // name once, and Npgsql fills every occurrence from that single parameter.
            DataTable dtbl_Return = GetTableBenhNhan(strSQL, pMaBN, pMaBA);
            return dtbl_Return;

        }

        /// <summary>
        /// A variant of GetDienBienDieuTri that always reads the CURRENT schema tables. It nets
        /// returns against the issue document they refer to, lets a stored ylenh replace the
        /// computed order text, and lets settings in CURRENT.system decide how returns are counted
        /// and how service names are shown.
        /// </summary>
        public DataTable GetDienBienDieuTri_TruTra(string pMaBN, string pMaBA)
        {
            string strDieuKienTuKy = "";
            string strDieuKienVTYT = getStrVTYT("th");

            // Same kyhieu filter rule as in GetDienBienDieuTri: the filter is dropped only when
            // nt.qtdieutritmo parses to 1.
            if (Convert.ToInt16("0" + ClsThamSo.GetThamSo("nt.qtdieutritmo")) == 1) strDieuKienTuKy = "";
            else strDieuKienTuKy = " AND coalesce(kyhieu,'') = '' ";

            string strSQL = string.Empty;
            DataTable dtbl_return = null;

            try
            {
                strSQL = " ";
                strSQL += " SELECT qt.iddienbien, ";
                strSQL += "          qt.ngaygio, ";
                strSQL += "          qt.madv, ";
                strSQL += "          dv.tendv, ";
                strSQL += "          qt.maphong, ";
                strSQL += "          qt.sogiuong, ";
                strSQL += "          qt.maicd, ";
                strSQL += "          qt.kqcdoan, ";
                strSQL += "          qt.mach, ";
                strSQL += "          qt.huyetap, ";
                strSQL += "          qt.nhietdo, ";
                strSQL += "          qt.nhiptho, ";
                strSQL += "          qt.chieucao, ";
                strSQL += "          qt.cannang, ";
                strSQL += "          Cast(To_char(qt.ngaygio,'dd/MM/yyyy') AS VARCHAR) AS ngay, ";
                strSQL += "          Cast(To_char(qt.ngaygio, 'HH24:MI:SS') AS VARCHAR) AS gio, ";
                strSQL += "          nv.holot || ' ' || nv.ten AS nhanvien, nv.chuky , ";
                // Here the vital-sign parts are separated by single spaces rather than CRLF, so
                // dienbien comes out as one line of text.
                strSQL += "          (COALESCE(qt.dienbien,'') ||' '|| '- Huyết áp: '|| COALESCE(qt.huyetap,'') ||' ' ";
                strSQL += "          || '- Nhiệt độ: '|| COALESCE(qt.nhietdo,0) ||' '|| '- Mạch: '|| COALESCE(qt.mach,0) ||' ' ";
                strSQL += "          || '- Nhịp thở: '|| COALESCE(qt.nhiptho,0) ||' ' ";
                strSQL += "          || '- Chiều cao: '|| COALESCE(qt.chieucao,0) ||' m' ||' ' ";
                strSQL += "          || '- Cân nặng: '|| COALESCE(qt.cannang,0) || ' kg' ";
                strSQL += "          ) AS dienbien, ";
                // A non-empty ylenh stored on the note, as written by UpdateQTDieuTri_Ylenh, is
                // returned as it is. Otherwise current.sumtext aggregates the ylcls texts that the
                // GROUP BY below collects for this note.
                strSQL += "         CASE WHEN COALESCE(qt.ylenh, '') <> '' THEN qt.ylenh ELSE CURRENT.sumtext(COALESCE(ylcls.ylenh, '')) END as ylenh";
                strSQL += " FROM CURRENT.qtdieutri qt ";
                strSQL += " 	LEFT JOIN ";
                //lenh thuoc -> cập nhật hiển thị cả hàng trả + gán cờ cho thống kê được
                strSQL += " 		 ( ";
                // ylcls yields one order text per issue date and iddienbien, so a note whose lines
                // carry several dates matches several ylcls rows. The outer GROUP BY merges those
                // rows back into one.
                strSQL += "           SELECT hd.ngayhd::date, hd.mabn, hd.makh, iddienbien, ";
                strSQL += "                       CURRENT.sumtext('- '||hd.tenhh || ' ' || hd.soluong ||' ' || hd.dvt ";
                strSQL += "                       || CASE WHEN COALESCE(hd.cachuong,'') = '' THEN '' ELSE E'\r\n' END || hd.cachuong || E'\r\n') AS ylenh ";
                strSQL += "           FROM ";
                strSQL += "           ( ";
                strSQL += "           ";
                // Each surviving document/drug group from yl is joined back to the pshdxn rows of
                // that same document to recover the note id, issue date and usage note. The
                // quantity shown comes from yl's net figure, not from the individual row.
                strSQL += "           SELECT hd.ngayhd::date AS ngayhd, yl.mabn, yl.makh,  hd.iddienbien, th.tenhh, yl.soluong::text as soluong, th.dvt, COALESCE(hd.cachuong,'') AS cachuong, 1 AS stt ";
                strSQL += "           FROM ";
                strSQL += "               ( ";
                strSQL += "                 SELECT mabn, makh, mahh, sohd, handung, sum(soluong1) AS soluong ";
                strSQL += "                 FROM ( ";
                // A return row is keyed by sohdx, the issue document it refers to, so that
                // grouping by sohd puts the issue and its returns in one group. soluong1 always
                // subtracts a return.
                strSQL += "                       SELECT ct.mabn, ct.makh, ct.mahh, ct.handung, CASE WHEN ct.loaixn IN ('nkt', 'ttt', 'tmo') THEN ct.sohdx ELSE ct.sohd END AS sohd, ";
                strSQL += "                       CASE WHEN ct.loaixn IN ('nkt', 'ttt', 'tmo') THEN -ct.soluong ELSE ct.soluong END AS soluong1, ";
                strSQL += "                       COALESCE(hdt.tstra,'') AS tt, ";
                // The adjusted soluong subtracts a return only when the return found its issue in
                // hdt and the nt.qtdieutri_trutrathuoc setting is neither empty nor '0'. Otherwise
                // the return counts as 0.
                strSQL += "                       CASE WHEN ct.loaixn IN ('nkt', 'ttt', 'tmo') AND COALESCE(hdt.tstra,'') IN ('','0') THEN 0 ";
                strSQL += "                            WHEN ct.loaixn IN ('nkt', 'ttt', 'tmo') AND COALESCE(hdt.tstra,'') NOT IN ('','0') THEN -ct.soluong ELSE ct.soluong END AS soluong ";
                strSQL += "                       FROM   CURRENT.pshdxn ct ";
                strSQL += "                              LEFT JOIN current.dmthuoc th ON ct.mahh = th.mahh ";
                // hdt lists the issue rows (empty sohdx) of this patient and record, each tagged
                // with the raw nt.qtdieutri_trutrathuoc setting value. A missing setting row
                // becomes ''.
                strSQL += "                              LEFT JOIN (SELECT ct.sohd, ct.mahh, ct.sohdx, ct.handung, loaixn, ";
                strSQL += "                                         COALESCE((SELECT giatri FROM CURRENT.system WHERE tents = 'nt.qtdieutri_trutrathuoc'),'') AS tstra ";
                strSQL += "                                         FROM   CURRENT.pshdxn ct ";
                strSQL += "                                         WHERE  ct.noitru = 1 ";
                strSQL += "                                                AND ct.xoa = 0 ";
                strSQL += "                                                AND ct.mabn = :mabn ";
                strSQL += "                                                AND ct.makh = :maba " + strDieuKienTuKy;
                strSQL += "                                                AND COALESCE(ct.sohdx, '') = '' ";
                // Matching uses document number, drug and handung, with nulls treated as ''. A
                // return with no matching issue gets a null tstra, which then counts as ''.
                strSQL += "                                         ) hdt ON COALESCE(ct.sohdx,'') = COALESCE(hdt.sohd,'') ";
                strSQL += "                                               AND COALESCE(ct.mahh,'') = COALESCE(hdt.mahh,'') ";
                strSQL += "                                               AND COALESCE(ct.handung,'') = COALESCE(hdt.handung,'') ";
                strSQL += "                       WHERE  ct.noitru = 1 ";
                strSQL += "                              " + strDieuKienVTYT;
                strSQL += "                              AND ct.xoa = 0 ";
                strSQL += "                              AND ct.mabn = :mabn ";
                strSQL += "                              AND ct.makh = :maba ";
                strSQL += "                       ) AS pshd ";
                strSQL += "                 GROUP BY mabn, makh, mahh, sohd, handung ";
                // HAVING tests the setting-adjusted sum, while the selected soluong is the sum of
                // soluong1. For example, with 10 issued and 10 returned and the setting at '1',
                // the adjusted sum is 0 and the drug is dropped. With the setting at '0', the
                // adjusted sum is 10, so the drug stays and is listed with quantity 0.
                strSQL += "                 HAVING sum(soluong) > 0 ";
                strSQL += "                ) AS yl ";
                // Any additional pshdxn row of the same document, patient, drug and handung that
                // passes the xoa and noitru checks adds another line for that drug.
                strSQL += "               INNER JOIN CURRENT.pshdxn hd ON yl.sohd = hd.sohd AND yl.mabn = hd.mabn AND yl.makh = hd.makh AND yl.mahh = hd.mahh AND yl.handung = hd.handung ";
                strSQL += "               INNER JOIN CURRENT.dmthuoc th ON yl.mahh = th.mahh ";
                strSQL += "           WHERE hd.xoa = 0 ";
                strSQL += "               AND hd.noitru = 1 ";
                strSQL += "           ";
                strSQL += "           UNION ALL ";
                // When the todieutri.tenclsphu setting is '0', only the service name is shown; any
                // other value appends tenclsphu, with a null becoming ''.
                strSQL += "           SELECT ngaycd::date AS ngayhd, mabn, maba AS makh, iddienbien, CASE WHEN tents = '0' THEN cls.tencls ELSE cls.tencls || ' ' || COALESCE(ls.tenclsphu,'') END as tenhh, '' AS soluong, '' AS dvt, '' AS cachuong, 0 AS st ";
                strSQL += "           FROM ";
                // If the setting row does not exist, this scalar subquery returns null. tents =
                // '0' is then not true, so the CASE appends tenclsphu.
                strSQL += "                 ( SELECT *, (SELECT COALESCE(giatri,'') FROM current.system WHERE tents = 'todieutri.tenclsphu') AS tents ";
                strSQL += "                  FROM CURRENT.chidinhcls ";
                strSQL += "                  WHERE noitru = 1 ";
                strSQL += "                          AND xoa = 0 ";
                strSQL += "                          AND thanhtien > 0 ";
                strSQL += "                          AND mabn = :mabn ";
                strSQL += "                          AND maba = :maba ";
                strSQL += "                  ORDER BY  iddienbien ";
                strSQL += "                  ) AS ls ";
                strSQL += "           LEFT OUTER JOIN CURRENT.dmcls cls ON ls.macls = cls.macls ";
                // Orders whose macls has no catalogue row get a null kho. The NOT IN test then
                // yields null, so those orders are dropped, just like kho 'kb' and 'gb'.
                strSQL += "           WHERE lower(cls.kho) NOT IN ('kb', 'gb') ";
                strSQL += "           ) AS hd ";
                strSQL += "           GROUP BY hd.ngayhd::date, hd.mabn, hd.makh, iddienbien ";
                strSQL += "          ) ylcls ON qt.iddienbien = ylcls.iddienbien ";
                //end ylenh
                strSQL += "     LEFT JOIN CURRENT.dmnhanvien nv ON qt.manv = nv.manv ";
                strSQL += "     LEFT JOIN CURRENT.bnnoitru nt ON qt.maba = nt.maba AND qt.mabn = nt.mabn ";
                strSQL += "     LEFT JOIN CURRENT.dmdonvi dv ON qt.madv = dv.madv ";
                strSQL += " WHERE qt.mabn = :mabn ";
                strSQL += " AND qt.maba = :maba ";
                // Grouping on every selected note column folds the several ylcls rows a note can
                // match into one row, which lets the sumtext in the select list aggregate them.
                strSQL += " GROUP BY qt.iddienbien, qt.ngaygio, qt.madv, dv.tendv, qt.maphong, qt.sogiuong,";
                strSQL += "          qt.maicd, qt.kqcdoan, qt.mach, qt.huyetap, qt.nhietdo, qt.nhiptho,";
                strSQL += "          qt.chieucao, qt.cannang, nv.holot, nv.ten, nv.chuky, qt.dienbien, qt.ylenh";
                strSQL += " ORDER BY  date_part('year', ngaygio) ASC, ";
                strSQL += " 	date_part('month', ngaygio) ASC, ";
                strSQL += "    date_part('day', ngaygio) ASC, ";
                strSQL += "    date_part('hour', ngaygio) ASC, ";
                strSQL += "    date_part('minute', ngaygio) ASC ";

                dtbl_return = GetTableBenhNhan(strSQL, pMaBN, pMaBA);

            }
            catch (Exception ex)
            {

                throw ex;
            }

            return dtbl_return;
        }

        public DataTable getToDieuTriEMR(string pMaBN, string pMaBA)
        {
            string strSQL = "";
            DataTable dtbl_return = null;
            try
            {
                strSQL = "";               
                strSQL += " ";
                dtbl_return = base.GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtbl_return;
        }

        /// <summary>
        /// Returns every row of the tbl_dmhsba catalogue through base.GetTable, without any filter.
        /// </summary>
        public DataTable GetDanhMucBenhAn()
        {
            string strSQL;
            string strTenCSDL = oTableName.tbl_dmhsba;
            strSQL = "Select * from " + strTenCSDL;
            return base.GetTable(strSQL);
        }

        /// <summary>
        /// Adds one progress row to the qtdieutri table of the period chosen by CheckKetChuyen.
        /// Columns not in the list, such as iddienbien, dienbien and madv, take whatever the
        /// database supplies for them.
        /// </summary>
        public void InsertKhamBenh(string pMaBN, string pMaBA,  string pManv, double pMach, string pHuyetAp, double pNhipTho, double pNhietDo,   string pMaICD, string pKqcdoan, string pMaICDP, string pKqcdoanp, DateTime pNgayGioKCB, string pMaXT)
        {

            string strSQL;
            string strTenCSDLC;

            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                strTenCSDLC = oTableName.tbl_c_qtdieutri;
            }
            else 
            {
                strTenCSDLC = oTableName.tbl_s_qtdieutri;
            }
            
           
           try
           {
               strSQL = "insert into " + strTenCSDLC + "(mabn,maba,manv,mach,huyetap,nhiptho,nhietdo, maicd,kqcdoan,maicdp,kqcdoanp,ngaygio,maxt) " +
                         "values ( :mabn,:maba,:manv,:mach,:huyetap,:nhiptho,:nhietdo, :maicd,:kqcdoan,:maicdp,:kqcdoanp,:ngaygio,:maxt)";
               // ExecuteNonQuery does not open bsConn, so the connection must already be open. The
               // ':' prefix on the parameter names is accepted by Npgsql and matches the
               // placeholders.
               NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
               cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
               cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
               cmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pManv;
               cmd.Parameters.Add(":mach", NpgsqlDbType.Double).Value = pMach;
               cmd.Parameters.Add(":huyetap", NpgsqlDbType.Varchar).Value = pHuyetAp;
               cmd.Parameters.Add(":nhiptho", NpgsqlDbType.Double).Value = pNhipTho;
               cmd.Parameters.Add(":nhietdo", NpgsqlDbType.Double).Value = pNhietDo;               
               cmd.Parameters.Add(":maicd", NpgsqlDbType.Varchar).Value = pMaICD;
               cmd.Parameters.Add(":kqcdoan", NpgsqlDbType.Varchar).Value = pKqcdoan;
               cmd.Parameters.Add(":maicdp", NpgsqlDbType.Varchar).Value = pMaICDP;
               cmd.Parameters.Add(":kqcdoanp", NpgsqlDbType.Varchar).Value = pKqcdoanp;
               cmd.Parameters.Add(":ngaygio", NpgsqlDbType.Timestamp).Value = pNgayGioKCB;
               cmd.Parameters.Add(":maxt", NpgsqlDbType.Varchar).Value = pMaXT;
               cmd.ExecuteNonQuery();
           }
           catch (Exception ex)
           {
               
                    throw ex;
           }
        }

        // Check qtdieutri
        public bool checkDienBien(string pIDDienBien)
        {
            // Reports whether current.qtdieutri holds any row with this iddienbien. This table is
            // fixed and does not follow the period switch.
            bool kq = false;
            string strSQL = "";

            try
            {
                strSQL = "";
                strSQL += " SELECT iddienbien ";
                strSQL += " FROM current.qtdieutri ";
                strSQL += " WHERE iddienbien = :iddienbien";
                strSQL = strSQL ?? "";

                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.AddWithValue("iddienbien", pIDDienBien);

                NpgsqlDataAdapter sqlAdap = new NpgsqlDataAdapter();
                DataTable dt = new DataTable();
                sqlAdap.SelectCommand = cmd;
                // Fill opens bsConn if it is closed and restores it afterwards. Any result row,
                // duplicates included, yields true.
                sqlAdap.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    kq = true;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return kq;
        }

        /// <summary>
        /// Overwrites the examination fields, including ngaygio, on every row of the period's
        /// qtdieutri table that has this maba and mabn. A record with several notes therefore ends
        /// up with identical values on all of them.
        /// </summary>
        public void UpdateKhamBenh(string pMaBN, string pMaBA,  string pManv, double pMach, string pHuyetAp, double pNhipTho, double pNhietDo,   string pMaICD, string pKqcdoan, string pMaICDP, string pKqcdoanp, DateTime pNgayGioKCB, string pMaXT)
        {

            string strSQL;
            string strTenCSDLC;

            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                strTenCSDLC = oTableName.tbl_c_qtdieutri;
            }
            else
            {
                strTenCSDLC = oTableName.tbl_s_qtdieutri;
            }

            try
            {
                strSQL = "update " + strTenCSDLC + " set " +
                         " manv = :manv, " +
                         " mach = :mach, " +
                         " huyetap = :huyetap, " +
                         " nhiptho = :nhiptho, " +
                         " nhietdo = :nhietdo, " +
                         " maicd   = :maicd,   " +
                         " kqcdoan = :kqcdoan,  " +
                         " maicdp  = :maicdp,  " +
                         " kqcdoanp = :kqcdoanp, " +
                         " ngaygio  = :ngaygio, " +
                         " maxt = :maxt " +
                         " where maba = :maba and mabn = :mabn ";
                           
                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pManv;
                cmd.Parameters.Add(":mach", NpgsqlDbType.Double).Value = pMach;
                cmd.Parameters.Add(":huyetap", NpgsqlDbType.Varchar).Value = pHuyetAp;
                cmd.Parameters.Add(":nhiptho", NpgsqlDbType.Double).Value = pNhipTho;
                cmd.Parameters.Add(":nhietdo", NpgsqlDbType.Double).Value = pNhietDo;
                cmd.Parameters.Add(":maicd", NpgsqlDbType.Varchar).Value = pMaICD;
                cmd.Parameters.Add(":kqcdoan", NpgsqlDbType.Varchar).Value = pKqcdoan;
                cmd.Parameters.Add(":maicdp", NpgsqlDbType.Varchar).Value = pMaICDP;
                cmd.Parameters.Add(":kqcdoanp", NpgsqlDbType.Varchar).Value = pKqcdoanp;
                cmd.Parameters.Add(":ngaygio", NpgsqlDbType.Timestamp).Value = pNgayGioKCB;
                cmd.Parameters.Add(":maxt", NpgsqlDbType.Varchar).Value = pMaXT;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }


        // Cập nhật qtdieutri
        public bool UpdateQTDieuTri(string pMaBN, string pMaBA, string pIDDienBien, string pDienBien, double pMach, string pHuyetAp, double pNhipTho, double pNhietDo, double pChieuCao, double pCanNang)
        {
            bool kq = false;
            string strSQL;
            // Always writes the tbl_c_ table, whatever CheckKetChuyen would choose. Rows are
            // matched by maba and iddienbien only.
            string strTenCSDLC = oTableName.tbl_c_qtdieutri;

            try
            {
                strSQL = "update " + strTenCSDLC + " set " +
                    "       dienbien = :dienbien, " +
                    "       mach = :mach, " +
                    "       huyetap = :huyetap, " +
                    "      nhiptho = :nhiptho, " +
                    "      nhietdo = :nhietdo, " +
                    "      chieucao = :chieucao,  " +
                    "      cannang = :cannang  " +
                    "where maba = :maba and iddienbien = :iddienbien ";

                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":iddienbien", NpgsqlDbType.Varchar).Value = pIDDienBien;
                cmd.Parameters.Add(":dienbien", NpgsqlDbType.Varchar).Value = pDienBien;
                cmd.Parameters.Add(":mach", NpgsqlDbType.Double).Value = pMach;
                cmd.Parameters.Add(":huyetap", NpgsqlDbType.Varchar).Value = pHuyetAp;
                cmd.Parameters.Add(":nhiptho", NpgsqlDbType.Double).Value = pNhipTho;
                cmd.Parameters.Add(":nhietdo", NpgsqlDbType.Double).Value = pNhietDo;
                cmd.Parameters.Add(":chieucao", NpgsqlDbType.Double).Value = pChieuCao;
                cmd.Parameters.Add(":cannang", NpgsqlDbType.Double).Value = pCanNang;
                cmd.ExecuteNonQuery();
                // true only means the statement ran; a statement that matched no row still returns
                // true, and errors propagate as exceptions instead of false.
                kq = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return kq;
        }


        /// <summary>
        /// Stores a hand-written order text on one note, matched by maba and iddienbien in the
        /// tbl_c_ table. GetDienBienDieuTri_TruTra then shows this text in place of the computed
        /// one while it is non-empty.
        /// </summary>
        public bool UpdateQTDieuTri_Ylenh(string pMaBN, string pMaBA, string pIDDienBien, string pYlenh)
        {
            bool kq = false;
            string strSQL;
            string strTenCSDLC = oTableName.tbl_c_qtdieutri;

            try
            {
                strSQL = "update " + strTenCSDLC + " set " +
                    "       ylenh = :ylenh " +
                    "where maba = :maba and iddienbien = :iddienbien ";

                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":iddienbien", NpgsqlDbType.Varchar).Value = pIDDienBien;
                cmd.Parameters.Add(":ylenh", NpgsqlDbType.Varchar).Value = pYlenh;   
                cmd.ExecuteNonQuery();
                kq = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return kq;
        }

        // Check ngay da tao qtdieutri chua
        public bool KiemTraNgayQTDieuTri(string pMaBN, string pMaBA, string pMaHSBA, string pMaNV, string pMaDV, DateTime pNgay)
        {
            // Returns true when the period's qtdieutri table already has a note for this record,
            // patient, hsba, staff member and unit on the calendar day of pNgay.
            bool kq = false;
            string strSQL, strTenCSDLC;

            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                strTenCSDLC = oTableName.tbl_c_qtdieutri;
            }
            else
            {
                strTenCSDLC = oTableName.tbl_s_qtdieutri;
            }

            // The day, month and year of pNgay are written into the SQL as integers, so the time
            // of pNgay plays no part and any note on that calendar day matches.
            strSQL = " SELECT *  FROM " + strTenCSDLC + " qt" +
                     "  WHERE qt.maba = :maba" +
                     "   AND qt.mabn = :mabn" +
                     "   AND qt.mahsba = :mahsba" +
                     "   AND qt.manv = :manv" +
                     "   AND qt.madv = :madv" +
                     "   AND date_part('day',ngaygio) = " + pNgay.Day.ToString() +
                     "  AND date_part('month',ngaygio) = " + pNgay.Month.ToString() +
                     "  AND date_part('year',ngaygio) = " + pNgay.Year.ToString();

            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
            // A null argument is bound as "", so it matches only rows whose code is an empty
            // string rather than throwing.
            cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA ?? "";
            cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN ?? "";
            cmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA ?? "";
            cmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV ?? "";
            cmd.Parameters.Add(":madv", NpgsqlDbType.Varchar).Value = pMaDV ?? "";

            NpgsqlDataAdapter sqlAdap = new NpgsqlDataAdapter(cmd);
            DataTable dt = new DataTable();
            sqlAdap.Fill(dt);

            if (dt.Rows.Count > 0) kq = true;
            else kq = false;

            return kq;
        }

        /// <summary>
        /// Shared runner for the per-patient queries. The SQL must use :mabn and :maba, and null
        /// codes are bound as "". The DataTable comes back empty when no row matches.
        /// </summary>
        private DataTable GetTableBenhNhan(string strSQL, string pMaBN, string pMaBA)
        {
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
            cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN ?? "";
            cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA ?? "";

            // The adapter opens bsConn for the Fill if it is closed and closes it again, so the
            // readers do not need it open beforehand.
            NpgsqlDataAdapter sqlAdap = new NpgsqlDataAdapter(cmd);
            DataTable dt = new DataTable();
            sqlAdap.Fill(dt);
            return dt;
        }
        #endregion
    }
}
