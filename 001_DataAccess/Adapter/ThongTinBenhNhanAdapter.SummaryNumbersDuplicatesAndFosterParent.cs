/*
 * Reads and writes inpatient paperwork on the shared PostgreSQL connection bsConn. It renumbers
 * and lists summary numbers (soctnb) on current.chungtu and current.pshdxn, finds chungtu rows
 * sharing a sohd and renames them, lists bnnoitru rows, and reads, upserts or deletes the
 * psnguoinuoiduong record keyed by a child's maba and a mother's mabame. Reads build SQL text,
 * passing interpolated strings through EscapeSqlLiteral, and hand it to the inherited GetTable,
 * GetOneRow or GetOneValue. Writes assign the shared trans field from bsConn.BeginTransaction, run
 * named-parameter Npgsql commands and commit, or roll back and rethrow on any exception. Since
 * each write reassigns trans, writes on one instance have to run one after another.
 */
using System;
using System.Data;
using System.Linq;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Collections;
using DataAccess;
using LibraryApp;
using static LibraryApp.ClsOtherMethods;
using static DataAccess.PgFunctions;
using Npgsql;
using System.Data.Sql;
using System.Data.SqlClient;
using NpgsqlTypes;
namespace DataAccess.Adapter
{
    public partial class ThongTinBenhNhanAdapter : PgFunctions
    {
        #region Cập nhật số tổng hợp
        /// <summary>
        /// Gives the not-yet-flagged chungtu and pshdxn rows carrying pSoCTNB in month pThangKT of
        /// year pNamKT the next six-digit number, then logs the change. It returns true after
        /// commit; on any exception it rolls back and rethrows, so it never returns false.
        /// </summary>
        public bool CapNhatSoTongHop(string pSoCTNB, string pThangKT, string pNamKT, int pDaIn, string pUserName, string pHoten, string pTenMay)
        {
            string _mSql = "";

            // The transaction starts before the new number is computed, so the read, both updates
            // and the log call all sit between BEGIN and the commit or rollback below.
            trans = bsConn.BeginTransaction();
            string chungtu = oTableName.tbl_c_chungtu;
            string pshdxn = oTableName.tbl_c_pshdxn;

            try
            {
                //lấy số ct mới
                _mSql = "";
                // Takes the largest six-character soctnb among 'xbb' rows, adds one numerically
                // and left-pads it to six digits: a maximum of '000123' gives '000124'. Only the
                // length test filters values before the ::numeric cast, so a six-character value
                // that is not numeric makes the query fail and the catch rolls back.
                _mSql += " SELECT lpad((max(soctnb)::numeric + 1)::text, 6, '0') ";
                _mSql += " FROM current.chungtu ";
                _mSql += " WHERE loaixn in ('xbb') ";
                _mSql += "     AND coalesce(soctnb,'') != ''";
                _mSql += "    AND length(coalesce(soctnb, '')) = 6 ";

                NpgsqlCommand cmd1 = new NpgsqlCommand(_mSql, bsConn);
                // With no qualifying row, max is NULL and ExecuteScalar returns DBNull, whose
                // ToString is empty, so _mSoBD becomes '' and the updates below write an empty
                // number.
                string _mSoBD = cmd1.ExecuteScalar()?.ToString() ?? "";

                _mSql = "";
                // Both UPDATEs run as one command with shared parameters, so chungtu and pshdxn
                // get the same new number. coalesce(soctnb,'') lets a pSoCTNB of '' match rows
                // whose soctnb is NULL, and rows with a non-zero dain keep their old number.
                _mSql += " UPDATE current.chungtu ";
                _mSql += " set soctnb = :soctnb_new ";
                _mSql += " WHERE coalesce(soctnb,'') = :soctnb ";
                _mSql += " AND thangkt = :thangkt AND namkt = :namkt ";
                _mSql += " AND coalesce(dain,0) = 0; ";

                _mSql += " UPDATE current.pshdxn ";
                _mSql += " set soctnb = :soctnb_new ";
                _mSql += " WHERE coalesce(soctnb,'') = :soctnb ";
                _mSql += " AND thangkt = :thangkt AND namkt = :namkt ";
                _mSql += " AND coalesce(dain,0) = 0;";


                _mSql = _mSql ?? "";
                NpgsqlCommand cmd = new NpgsqlCommand(_mSql, bsConn);
                cmd.Parameters.Add(":soctnb_new", NpgsqlDbType.Varchar).Value = _mSoBD;
                cmd.Parameters.Add(":soctnb", NpgsqlDbType.Varchar).Value = pSoCTNB;
                cmd.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = pThangKT;
                cmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = pNamKT;
                cmd.ExecuteNonQuery();

                //Ghi nhật ký cập nhật số tổng hợp
                ClsOtherMethods.GhiNhatKy(pUserName, pTenMay, "Cập nhật số tổng hợp", "", "10", "Cập nhật số tổng hợp: từ số " + pSoCTNB + " sang số: " + _mSoBD + ".(" + pHoten + ")"
                + DateTime.Now.ToString(), trans);

                // The commit comes only after GhiNhatKy returns; if the log call throws, the catch
                // undoes the renumbering as well.
                trans.Commit();
                return true;
            }
            catch (Exception ex)
            {
                // Rolling back before rethrowing ends trans, so the next write method can open a
                // fresh transaction while the caller still receives the exception.
                trans.Rollback();
                throw ex;
            }
        }
        #endregion

        #region Lay danh sách số tổng hợp

        /// <summary>
        /// Lists summary numbers that occur under more than one (ngayth_khoa, dain) group for the
        /// given month, year and unit, returning one row per group. Each group carries the maxima
        /// of solanin, toaxv, userin and ngayin, each taken separately. Example: if '000045' has
        /// rows under two different ngayth_khoa values, the inner query yields two groups, HAVING
        /// count &gt; 1 keeps it, and both groups are returned; a number with a single group is
        /// dropped.
        /// </summary>
        public DataTable getSoTongHop(string pThangKT, string pNamKT, string pMaDV)
        {
            DataTable dt = new DataTable();
            string _mSQL = "";
            try
            {
                _mSQL = "";
                _mSQL += " SELECT a.soctnb, a.ngayth_khoa, ";
                _mSQL += "     current.isnull(a.dain, 0) as dain, ";
                _mSQL += "     max(a.solanin) as solanin, max(a.toaxv) as toaxv, max(a.userin) as userin, ";
                _mSQL += "    max(a.ngayin) as ngayin ";
                _mSQL += " FROM current.chungtu a ";
                _mSQL += " WHERE loaixn in ('xbb') ";
                _mSQL += "     AND a.thangkt = '" + EscapeSqlLiteral(pThangKT) + "'   and a.namkt = '" + EscapeSqlLiteral(pNamKT) + "' ";
                _mSQL += "     AND a.madv = '" + EscapeSqlLiteral(pMaDV) + "'   and coalesce(a.xoa, 0) = 0 ";
                _mSQL += "     AND coalesce(a.soctnb, '') != ''    and a.ngayth_khoa is not null ";
                _mSQL += "     AND coalesce(a.soctnb, '') IN( ";
                _mSQL += "                                      SELECT soctnb ";
                _mSQL += "                                        FROM( ";
                _mSQL += "                                              select a.soctnb, a.ngayth_khoa, ";
                _mSQL += "                                                  current.isnull(a.dain, 0) as dain, ";
                _mSQL += "                                                  max(a.solanin) as solanin, max(a.toaxv) as toaxv, max(a.userin) as userin, ";
                _mSQL += "                                                  max(a.ngayin) as ngayin ";
                _mSQL += "                                              from current.chungtu a ";
                _mSQL += "                                             where loaixn in ('xbb') ";
                _mSQL += "                                                 and a.thangkt = '" + EscapeSqlLiteral(pThangKT) + "'   and a.namkt = '" + EscapeSqlLiteral(pNamKT) + "' ";
                _mSQL += "                                                 and a.madv = '" + EscapeSqlLiteral(pMaDV) + "'   and coalesce(a.xoa, 0) = 0 ";
                _mSQL += "                                                 and coalesce(a.soctnb, '') != ''    and a.ngayth_khoa is not null ";
                _mSQL += "                                             group by a.soctnb, ngayth_khoa, dain ";
                _mSQL += "                                             order by ngayth_khoa desc, a.soctnb desc ";
                _mSQL += "                                           ) as tam ";
                _mSQL += "                                       GROUP BY tam.soctnb ";
                _mSQL += "                                       HAVING count(soctnb) > 1 ";
                _mSQL += "     ) ";
                _mSQL += " GROUP BY a.soctnb, ngayth_khoa, dain ";

                // The outer sort is ngayth_khoa ascending, then soctnb descending.
                _mSQL += " ORDER BY ngayth_khoa, a.soctnb DESC ";

                dt = GetTable(_mSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Returns every bnnoitru row whose namvien equals pNamVien and whose ravien is 0 or NULL,
        /// across all months and units. Each row is joined to patient, registration and unit names
        /// and sorted by unit, ngayvv and maba.
        /// </summary>
        public DataTable getBenhNhanTuChoi(string pThangKT, string pNamKT, int pNamVien, int pSoThangLui)
        {
            DataTable dt = new DataTable();
            // pNamKT + pThangKT must form an integer string, e.g. '2020' + '07' = 202007;
            // otherwise Convert throws FormatException before any SQL runs. This line is outside
            // the try.
            int namThangKT = Convert.ToInt32(pNamKT + pThangKT);
            string _mSql = "";
            try
            {
                _mSql = "";
                _mSql += " SELECT nt.mabn, nt.makb, nt.maba, nt.soluu, bn.holot || ' ' || bn.ten as hoten, bn.ngaysinh, ";
                // A NULL noict makes the comparison NULL rather than true, so the ELSE branch
                // supplies diachi both for NULL and for empty noict.
                _mSql += "    CASE WHEN bn.noict !='' THEN bn.noict ELSE bn.diachi END AS diachi, ";
                _mSql += "    nt.ngayvv, nt.ngayrv,dk.tuoi, ";
                // dvttuoi codes 1, 2 and 3 get a label and a short suffix, e.g. tuoi 5 with
                // dvttuoi 2 gives dvtuoi '5 Th'. Any other code yields NULL, and because || with
                // NULL is NULL, dvtuoi is then NULL too.
                _mSql += "    CASE WHEN dk.dvttuoi = 1 THEN ' '  WHEN dk.dvttuoi = 2 THEN 'Tháng' WHEN dk.dvttuoi = 3 THEN 'Ngày' END as dvttuoi , ";
                _mSql += "    cast(dk.tuoi as varchar)||' '|| CASE WHEN dk.dvttuoi = 1 THEN 'T'  WHEN dk.dvttuoi = 2 THEN 'Th' WHEN dk.dvttuoi = 3 THEN 'Ng' END as dvtuoi, ";
                // Any gioitinh other than 1, NULL included, is shown as 'Nữ'.
                _mSql += "    CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END as gioitinh, ";
                // When ngaykcb is NULL the admission date ngayvv is returned in its place.
                _mSql += "    CASE WHEN  nt.ngaykcb is null THEN nt.ngayvv ELSE nt.ngaykcb END as ngaykcb, ";
                _mSql += "    nt.ravien, nt.namvien, nt.madv, dv.tendv, nt.thangkt, nt.namkt ";
                _mSql += " FROM current.bnnoitru nt ";
                _mSql += "    LEFT JOIN current.dmbenhnhan bn on nt.mabn = bn.mabn ";
                // The registration join needs maba, mabn and makb to all match, so a missing
                // psdangky row only blanks tuoi and the age columns.
                _mSql += "    LEFT JOIN current.psdangky dk on nt.maba = dk.maba and nt.mabn = dk.mabn and nt.makb = dk.makb ";
                _mSql += "    LEFT JOIN current.dmdonvi dv on nt.madv = dv.madv ";
                // pNamVien is an int and is appended unquoted, so the comparison stays numeric;
                // rows with NULL namvien match only when pNamVien is 0.
                _mSql += " WHERE COALESCE(nt.namvien,0) = " + pNamVien.ToString();
                _mSql += "    AND COALESCE(nt.ravien,0) = 0 ";
                _mSql += " ORDER BY nt.madv, nt.ngayvv, nt.maba ";

                dt = GetTable(_mSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }
        #endregion

        #region Lay danh sách nhật ký
        /// <summary>
        /// Returns every log row whose tacvu is 'Tuchoi', newest ngaygio first, with no limit on
        /// user, machine or period.
        /// </summary>
        public DataTable getNhatKy()
        {
            DataTable dt = new DataTable();
            string _mSQL = "";

            try
            {
                _mSQL = "";
                _mSQL += " SELECT * FROM current.nhatky WHERE tacvu = 'Tuchoi' ORDER BY ngaygio DESC ";
                dt = GetTable(_mSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }
        #endregion
        #region Lay danh sách bệnh nhân
        /// <summary>
        /// Lists bnnoitru rows with namvien = 1 whose stored accounting year-month falls in a
        /// window ending at pNamKT/pThangKT and starting pSoThangLui months earlier, both ends
        /// inclusive. ravien is exposed both as a number (trangthai) and as a label.
        /// </summary>
        public DataTable getTimBenhNhan(string pThangKT, string pNamKT, int pNamVien, int pSoThangLui)
        {
            DataTable dt = new DataTable();
            // pThangKT needs two digits: '2020' + '07' gives 202007, split below into year 202007
            // / 100 = 2020 and month 202007 % 100 = 7. A one-digit '7' would give 20207, which
            // splits into year 202 and month 7.
            int namThangKT = Convert.ToInt32(pNamKT + pThangKT);
            string _mSql = "";
            try
            {
                _mSql = "";
                _mSql += " SELECT nt.mabn, nt.makb, nt.maba, nt.soluu, bn.holot || ' ' || bn.ten as hoten, bn.ngaysinh, ";
                _mSql += " CASE WHEN bn.noict != '' THEN bn.noict ELSE bn.diachi END AS diachi, ";
                _mSql += " nt.ngayvv, CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END as gioitinh, ";
                _mSql += " nt.madv, dv.tendv, nt.thangkt, nt.namkt, COALESCE(nt.ravien, 0) as trangthai, ";
                // A NULL ravien is treated as 0. Codes 0 to 4 get a label prefixed with their
                // number, and any other code gives ''.
                _mSql += " CASE WHEN COALESCE(nt.ravien, 0) = 0 THEN '0. Đang điều trị' ";
                _mSql += "     WHEN COALESCE(nt.ravien, 0) = 1 THEN '1. Xuất viện' ";
                _mSql += "     WHEN COALESCE(nt.ravien, 0) = 2 THEN '2. Trốn viện' ";
                _mSql += "     WHEN COALESCE(nt.ravien, 0) = 3 THEN '3. Tử vong' ";
                _mSql += "     WHEN COALESCE(nt.ravien, 0) = 4 THEN '4. Chuyển viện' ";
                _mSql += "     ELSE '' END as ravien  ";
                _mSql += " FROM current.bnnoitru nt ";
                _mSql += "   LEFT JOIN current.dmbenhnhan bn on nt.mabn = bn.mabn ";
                _mSql += "   LEFT JOIN current.dmdonvi dv on nt.madv = dv.madv ";
                _mSql += " WHERE COALESCE(nt.namvien,0) = 1";
                // Each row's period is rebuilt as a number: '0' || namkt || thangkt, e.g. '0' +
                // '2020' + '07' = 202007. If either column is NULL, the concatenation is NULL and
                // the row is excluded. With namThangKT 202002 and pSoThangLui 3, the lower bound
                // is the first of month 2 of 2020 moved back three months, formatted as 201911, so
                // the window crosses the year boundary correctly.
                _mSql += "    AND (('0'|| nt.namkt||nt.thangkt)::numeric) >= " + new DateTime(namThangKT / 100, namThangKT % 100, 1).AddMonths(-pSoThangLui).ToString("yyyyMM");
                _mSql += "    AND (('0'|| nt.namkt||nt.thangkt)::numeric) <= " + namThangKT.ToString();
                _mSql += " ORDER BY nt.madv, nt.ngayvv, nt.maba ";

                dt = GetTable(_mSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }
        #endregion

        #region Lay thông tin người thân
        /// <summary>
        /// Reads the relative fields (loaiqh, hotenqh, diachiqh, dienthoaiqh, cmndqh) of the
        /// psdangky row matching mabn, maba and makb, as a Hashtable from GetOneRow.
        /// </summary>
        public Hashtable getThongTinNguoiThan(string pMaBN, string pMaBA, string pMaKB)
        {
            string _mSQL = "";
            _mSQL = " SELECT loaiqh, hotenqh, diachiqh, dienthoaiqh, cmndqh  from current.psdangky " +
                    " WHERE mabn = '" + EscapeSqlLiteral(pMaBN) + "' " +
                    "   AND maba = '" + EscapeSqlLiteral(pMaBA) + "' " +
                    "   AND makb = '" + EscapeSqlLiteral(pMaKB) + "'";
            return this.GetOneRow(_mSQL);
        }
        #endregion

        #region Thông tin giấy chứng nhận
        /// <summary>
        /// Returns the giayxacnhan and giaychungsinh flags of the matching psdangky row, plus
        /// giayks from dmbenhnhan. Because of the left join, giayks is NULL when the patient row is
        /// absent.
        /// </summary>
        public Hashtable getGiayChungNhan(string pMaBN, string pMaBA, string pMaKB)
        {
            string _mSQL = "";
            _mSQL
                = "  SELECT giayxacnhan, giaychungsinh, bn.giayks " +
                  "   FROM current.psdangky dk " +
                  "   LEFT JOIN current.dmbenhnhan bn ON dk.mabn = bn.mabn " +
                  "   WHERE dk.mabn = '" + EscapeSqlLiteral(pMaBN) + "' " +
                  "   AND dk.maba = '" + EscapeSqlLiteral(pMaBA) + "' " +
                  "   AND dk.makb = '" + EscapeSqlLiteral(pMaKB) + "'";
            return this.GetOneRow(_mSQL);
        }
        #endregion

        #region Lấy danh sách số chứng từ bị trùng
        /// <summary>
        /// Finds the 'xbb' chungtu rows, filtered by month, year and unit, that are not deleted and
        /// have noitru = 1, and whose sohd is shared by more than one such row. Each is returned
        /// with its giolap as a number (ngaygio) and a proposed replacement sohdmoi. The inner
        /// count and the outer list use identical filters, so a duplicate counts only between rows
        /// that both pass them.
        /// </summary>
        public DataTable getChungTuDouble(string pThangKT, string pNamKT, string pMaDV)
        {
            DataTable dt = new DataTable();
            int namThangKT = Convert.ToInt32(pNamKT + pThangKT);
            string _mSql = "";

            try
            {
                _mSql = "";
                _mSql += " select a.sohd,a.mabn, a.makh, b.holot,b.ten,a.ngayhd, loaixn, a.tenmay, ";
                _mSql += "     coalesce(a.kyhieu,'') as kyhieu, a.idchidinh, a.iddienbien, a.giolap, ";
                // ngaygio is giolap at whole-second precision as a 14-digit number, e.g.
                // 20200307090503. updateSoCTDouble matches rows on this value; 14 digits fit
                // exactly in a double.
                _mSql += "     cast(to_char(a.giolap,'yyyyMMddhh24miss') as numeric) as ngaygio, ";
                // sohdmoi joins tenmay, '.X', and three parts cast to numeric, which drops leading
                // zeros. For tenmay 'M1' and giolap 2020-03-07 09:05:03, it gives
                // 'M1.X20.307.90503'. Two rows from the same tenmay in the same second get the
                // same value, and a NULL tenmay makes sohdmoi NULL.
                _mSql += "     a.tenmay || '.X' || cast(to_char(a.giolap,'yy') as numeric) || '.' || cast(to_char(a.giolap,'MMdd') as numeric) || '.' || cast(to_char(a.giolap,'hh24miss') as numeric) as sohdmoi";
                _mSql += " from current.chungtu a ";
                _mSql += " \tleft join current.dmbenhnhan b on a.mabn = b.mabn ";
                _mSql += "     inner join ( ";
                _mSql += "     \t\t\t\tselect a.sohd, count(a.sohd) as soluong ";
                _mSql += "                     from current.chungtu a ";
                _mSql += "                         left join current.dmbenhnhan b on a.mabn = b.mabn ";
                _mSql += "                     where a.loaixn in ('xbb') ";
                _mSql += "                         and coalesce(a.xoa,0) = 0 ";
                _mSql += "                         and a.thangkt = '" + EscapeSqlLiteral(pThangKT) + "' ";
                _mSql += "                         and a.namkt = '" + EscapeSqlLiteral(pNamKT) + "' ";
                _mSql += "                         and a.madv = '" + EscapeSqlLiteral(pMaDV) + "' ";
                // A row counts if dain is 0 or NULL, or if dain is 1 with ngayth_khoa set. dain 1
                // without ngayth_khoa, or any other dain, is excluded from both the count and the
                // list.
                _mSql += "                         and (coalesce(a.dain,0) = 0 OR (coalesce(a.dain,0) = 1  AND a.ngayth_khoa is not null)) ";
                _mSql += "                         and coalesce(a.noitru,0) = 1 ";
                _mSql += "                     group by a.sohd ";
                _mSql += "                     having count(a.sohd) > 1 ";
                _mSql += "                     order by a.sohd asc ";
                _mSql += "                ) as tam ON a.sohd = tam.sohd ";
                _mSql += " where a.loaixn in ('xbb') ";
                _mSql += " \tand coalesce(a.xoa,0) = 0 ";
                _mSql += "     and a.thangkt = '" + EscapeSqlLiteral(pThangKT) + "' ";
                _mSql += "     and a.namkt = '" + EscapeSqlLiteral(pNamKT) + "' ";
                _mSql += "     and a.madv = '" + EscapeSqlLiteral(pMaDV) + "' ";
                _mSql += "     and (coalesce(a.dain,0) = 0 OR (coalesce(a.dain,0) = 1  AND a.ngayth_khoa is not null)) ";
                _mSql += "     and coalesce(a.noitru,0) = 1 ";
                // Sorting by soctnb and then sohd places the rows sharing a number next to each
                // other within each summary number.
                _mSql += "  order by a.soctnb asc, sohd asc ";
                dt = GetTable(_mSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }
        /// <summary>
        /// Renames sohd to pNewSoHD on the pshdxn and chungtu rows matching mabn, makh, the old
        /// sohd and the giolap second pGioLap, in one transaction. Other rows that share the old
        /// sohd but carry a different giolap keep it. This overload writes no log entry; it returns
        /// true or rolls back and rethrows.
        /// </summary>
        public bool updateSoCTDouble(string pMaBN, string pMaKH, string pSoHD, double pGioLap, string pNewSoHD)
        {
            string _mSql = "";

            trans = bsConn.BeginTransaction();
            try
            {
                _mSql = " UPDATE current.pshdxn SET ";
                _mSql += "       sohd = :newsohd ";
                _mSql += " WHERE mabn = :mabn  ";
                _mSql += "       AND makh = :makh ";
                _mSql += "       AND sohd = :sohd ";
                // to_char truncates giolap to the second, so fractional seconds never affect the
                // match; pGioLap has to be in the same yyyyMMddhh24miss form as the ngaygio column
                // of getChungTuDouble.
                _mSql += "       AND cast(to_char(giolap, 'yyyyMMddhh24miss') as numeric) = :giolap ";
                _mSql += ";";
                _mSql += " UPDATE current.chungtu SET ";
                _mSql += "       sohd = :newsohd ";
                _mSql += " WHERE mabn = :mabn  ";
                _mSql += "       AND makh = :makh ";
                _mSql += "       AND sohd = :sohd ";
                _mSql += "       AND cast(to_char(giolap, 'yyyyMMddhh24miss') as numeric) = :giolap ";
                _mSql += ";";
                NpgsqlCommand cmd = new NpgsqlCommand(_mSql, bsConn);
                cmd.Parameters.AddWithValue(":mabn", pMaBN);
                cmd.Parameters.AddWithValue(":makh", pMaKH);
                cmd.Parameters.AddWithValue(":sohd", pSoHD);
                cmd.Parameters.AddWithValue(":newsohd", pNewSoHD);
                cmd.Parameters.AddWithValue(":giolap", pGioLap);
                cmd.ExecuteNonQuery();

                trans.Commit();
                return true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }
        #endregion
        /// <summary>
        /// Applies the same two-table rename to each row of pTable, which is read through its sohd,
        /// mabn, makh, sohdmoi and ngaygio columns as produced by getChungTuDouble, logging each
        /// old-to-new pair. Everything runs in one transaction, so a failure on any row also undoes
        /// the rows already processed. An empty table commits nothing and returns true.
        /// </summary>
        public bool updateSoCTDouble(string pUsername, string pTenMay, DataTable pTable)
        {
            trans = bsConn.BeginTransaction();
            string _mSql = "";
            try
            {

                foreach (DataRow dr in pTable.Rows)
                {
                    //Thông tin bệnh nhân
                    string sohd = dr["sohd"]?.ToString() ?? "";
                    // A DBNull cell's ToString is '', so a missing value binds as an empty string,
                    // not NULL, and then matches only rows whose column is ''.
                    string mabn = dr["mabn"]?.ToString() ?? "";
                    string makh = dr["makh"]?.ToString() ?? "";
                    string sohdmoi = dr["sohdmoi"]?.ToString() ?? "";
                    double ngaygio = Convert.ToDouble(dr["ngaygio"]);

                    _mSql = "";
                    _mSql = " UPDATE current.pshdxn SET ";
                    _mSql += "       sohd = :newsohd ";
                    _mSql += " WHERE mabn = :mabn  ";
                    _mSql += "       AND makh = :makh ";
                    _mSql += "       AND sohd = :sohd ";
                    _mSql += "       AND cast(to_char(giolap, 'yyyyMMddhh24miss') as numeric) = :giolap ";
                    _mSql += ";";
                    _mSql += " UPDATE current.chungtu SET ";
                    _mSql += "       sohd = :newsohd ";
                    _mSql += " WHERE mabn = :mabn  ";
                    _mSql += "       AND makh = :makh ";
                    _mSql += "       AND sohd = :sohd ";
                    _mSql += "       AND cast(to_char(giolap, 'yyyyMMddhh24miss') as numeric) = :giolap ";
                    _mSql += ";";
                    NpgsqlCommand cmd = new NpgsqlCommand(_mSql, bsConn);
                    cmd.Parameters.AddWithValue(":mabn", mabn);
                    cmd.Parameters.AddWithValue(":makh", makh);
                    cmd.Parameters.AddWithValue(":sohd", sohd);
                    cmd.Parameters.AddWithValue(":newsohd", sohdmoi);
                    cmd.Parameters.AddWithValue(":giolap", ngaygio);
                    cmd.ExecuteNonQuery();

                    //Ghi nhật ký
                    ClsOtherMethods.GhiNhatKy(pUsername, pTenMay, "Cập nhật trùng số chứng từ", "", "10"
                        , mabn + "." + makh + ". chứng từ cũ : " + sohd + " -> chứng từ mới : " + sohdmoi, trans);
                }
                // The commit happens once, after every row has been updated and logged.
                trans.Commit();
                return true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        #region Lay danh sách số chứng từ xuất của người thân
        /// <summary>
        /// Returns dagui from the non-deleted ttcon row linking mother keys mabnme/mabame to child
        /// maba, with NULL read as 0. With no matching row, ExecuteScalar returns null and
        /// Convert.ToInt16 turns it into 0, so a missing row and a stored 0 look the same. With
        /// several matches, the value comes from whichever row PostgreSQL returns first.
        /// </summary>
        public int checkDagui(string mabn_me, string maba_me, string maba_con)
        {
            string _mSql = "";
            int _mDagui = 0;
            try
            {
                _mSql = "";
                _mSql += "  SELECT COALESCE(dagui,0) as dagui ";
                _mSql += "  FROM current.ttcon ";
                _mSql += "  WHERE mabnme = :mabnme ";
                _mSql += "   AND mabame = :mabame ";
                _mSql += "   AND maba = :maba ";
                _mSql += "   AND COALESCE(xoa,0) = 0";
                NpgsqlCommand cmd = new NpgsqlCommand(_mSql, bsConn);
                cmd.Parameters.AddWithValue("mabnme", mabn_me);
                cmd.Parameters.AddWithValue("mabame", maba_me);
                cmd.Parameters.AddWithValue("maba", maba_con);

                // Convert.ToInt16 throws OverflowException for a dagui outside the 16-bit range,
                // and the catch rethrows it.
                _mDagui = Convert.ToInt16(cmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return _mDagui;
        }
        /// <summary>
        /// Fetches the non-deleted ttcon row for child maba and mother mabame together with its
        /// psnguoinuoiduong record, its dmxa4750 residence row, and the ethnicity and nationality
        /// names, all as one Hashtable. nnd.* and x.* expand to every column of those tables, so
        /// names such as maba and mabame appear more than once in the select list.
        /// </summary>
        public Hashtable getThongTinNND(string pMaBACon, string pMaBAME)
        {
            Hashtable dtb = new Hashtable();
            string _mSQL = "";
            try
            {
                _mSQL = "";
                _mSQL += " SELECT tt.maba, tt.mabame, tt.hoten, tt.hotencha, tt.tendudinh,  nnd.*, ";
                _mSQL += "       x.*, dt.tendt, qg.tenqg ";
                _mSQL += " FROM current.ttcon tt ";
                // COALESCE on both sides lets a NULL key join to a NULL or '' key, so a ttcon row
                // with NULL maba still finds its record.
                _mSQL += " \tLEFT JOIN current.psnguoinuoiduong nnd ON COALESCE(tt.maba,'') = COALESCE(nnd.maba,'') AND COALESCE(tt.mabame,'') = COALESCE(nnd.mabame,'') ";
                _mSQL += " \tLEFT JOIN current.dmxa4750 x ON nnd.id_cu_tru_nnd = x.id ";
                _mSQL += " \tLEFT JOIN current.dmdantoc dt ON COALESCE(nnd.ma_dantoc_nnd,'') = COALESCE(dt.ma4750,'') ";
                _mSQL += " \tLEFT JOIN current.dmquocgia qg ON COALESCE(nnd.ma_quoctich_nnd,'') = COALESCE(qg.ma4750,'') ";
                _mSQL += " WHERE tt.maba = '" + EscapeSqlLiteral(pMaBACon) + "' ";
                _mSQL += " \tAND tt.mabame = '" + EscapeSqlLiteral(pMaBAME) + "' ";
                _mSQL += "   AND COALESCE(tt.xoa,0) = 0";
                dtb = this.GetOneRow(_mSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtb;
        }

        /// <summary>
        /// Reports whether any psnguoinuoiduong row has exactly this maba and mabame. EXISTS always
        /// yields one boolean row, so ExecuteScalar has a value to convert. Plain = means NULL keys
        /// never match here, unlike the COALESCE joins in getThongTinNND.
        /// </summary>
        private bool checkExistNND(string maba, string mabame)
        {
            bool _mExist = false;
            string _mSql = "";
            try
            {
                _mSql += " SELECT   EXISTS ( ";
                _mSql += " SELECT * FROM current.psnguoinuoiduong ";
                _mSql += " WHERE maba = :maba ";
                _mSql += "        AND mabame = :mabame) ";
                NpgsqlCommand cmd = new NpgsqlCommand(_mSql, bsConn);
                cmd.Parameters.AddWithValue("maba", maba);
                cmd.Parameters.AddWithValue("mabame", mabame);
                _mExist = Convert.ToBoolean(cmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return _mExist;
        }
        /// <summary>
        /// Upserts the psnguoinuoiduong record for (maba, mabame). If checkExistNND finds one,
        /// every other column is overwritten with the arguments; otherwise a new row is inserted.
        /// Each branch commits on its own, and any exception rolls back and rethrows.
        /// </summary>
        public void insertNguoiND(string maba, string mabame, string ma_bhxh_nnd, string ma_the_nnd, string ho_ten_nnd,
            DateTime ngaysinh_nnd, string ma_dantoc_nnd, string so_cccd_nnd, object ngaycap_cccd_nnd,
            string noicap_cccd_nnd, string noi_cu_tru_nnd, string ma_quoctich_nnd, string id_cu_tru_nnd)
        {
            string _mSql = "";

            try
            {
                trans = bsConn.BeginTransaction();
                // The existence check runs on the same connection after BEGIN, so it sees this
                // session's uncommitted state.
                if (checkExistNND(maba, mabame))
                {
                    #region Update NND
                    _mSql = "";
                    _mSql += " UPDATE current.psnguoinuoiduong SET ";
                    _mSql += "       ma_bhxh_nnd = :ma_bhxh_nnd, ";
                    _mSql += "       ma_the_nnd = :ma_the_nnd, ";
                    _mSql += "       ho_ten_nnd = :ho_ten_nnd, ";
                    _mSql += "       ngaysinh_nnd = :ngaysinh_nnd, ";
                    _mSql += "       ma_dantoc_nnd = :ma_dantoc_nnd, ";
                    _mSql += "       so_cccd_nnd = :so_cccd_nnd, ";
                    _mSql += "       ngaycap_cccd_nnd = :ngaycap_cccd_nnd, ";
                    _mSql += "       noicap_cccd_nnd = :noicap_cccd_nnd, ";
                    _mSql += "       noi_cu_tru_nnd = :noi_cu_tru_nnd, ";
                    _mSql += "       ma_quoctich_nnd = :ma_quoctich_nnd, ";
                    _mSql += "       id_cu_tru_nnd = :id_cu_tru_nnd ";
                    // The update is keyed only on maba and mabame, so if several rows share that
                    // pair, all of them receive the new values.
                    _mSql += " WHERE maba = :maba  ";
                    _mSql += "       AND mabame = :mabame ";
                    NpgsqlCommand cmd1 = new NpgsqlCommand(_mSql, bsConn);
                    cmd1.Parameters.AddWithValue(":maba", maba);
                    cmd1.Parameters.AddWithValue(":mabame", mabame);
                    cmd1.Parameters.AddWithValue(":ma_bhxh_nnd", ma_bhxh_nnd);
                    cmd1.Parameters.AddWithValue(":ma_the_nnd", ma_the_nnd);
                    cmd1.Parameters.AddWithValue(":ho_ten_nnd", ho_ten_nnd);
                    cmd1.Parameters.AddWithValue(":ngaysinh_nnd", ngaysinh_nnd);
                    cmd1.Parameters.AddWithValue(":ma_dantoc_nnd", ma_dantoc_nnd);
                    cmd1.Parameters.AddWithValue(":so_cccd_nnd", so_cccd_nnd);
                    // ngaycap_cccd_nnd is typed object, so a caller can pass DBNull.Value to store
                    // NULL. ngaysinh_nnd is a non-nullable DateTime and always writes a value.
                    cmd1.Parameters.AddWithValue(":ngaycap_cccd_nnd", ngaycap_cccd_nnd);
                    cmd1.Parameters.AddWithValue(":noicap_cccd_nnd", noicap_cccd_nnd);
                    cmd1.Parameters.AddWithValue(":noi_cu_tru_nnd", noi_cu_tru_nnd);
                    cmd1.Parameters.AddWithValue(":ma_quoctich_nnd", ma_quoctich_nnd);
                    cmd1.Parameters.AddWithValue(":id_cu_tru_nnd", id_cu_tru_nnd);
                    cmd1.ExecuteNonQuery();
                    trans.Commit();
                    #endregion
                }
                else
                {
                    #region Insert NND

                    _mSql = "";
                    _mSql += " INSERT INTO current.psnguoinuoiduong ( ";
                    _mSql += " maba, mabame,ma_bhxh_nnd, ma_the_nnd, ho_ten_nnd, ";
                    _mSql += " ngaysinh_nnd, ma_dantoc_nnd, so_cccd_nnd, ngaycap_cccd_nnd, ";
                    _mSql += " noicap_cccd_nnd, noi_cu_tru_nnd, ma_quoctich_nnd, id_cu_tru_nnd ";
                    _mSql += " ) ";
                    _mSql += " VALUES ( ";
                    _mSql += " :maba, :mabame, :ma_bhxh_nnd, :ma_the_nnd, :ho_ten_nnd, ";
                    _mSql += " :ngaysinh_nnd, :ma_dantoc_nnd, :so_cccd_nnd, :ngaycap_cccd_nnd, ";
                    _mSql += " :noicap_cccd_nnd, :noi_cu_tru_nnd, :ma_quoctich_nnd, :id_cu_tru_nnd ";
                    _mSql += " ) ";

                    NpgsqlCommand cmd = new NpgsqlCommand(_mSql, bsConn);
                    cmd.Parameters.AddWithValue(":maba", maba);
                    cmd.Parameters.AddWithValue(":mabame", mabame);
                    cmd.Parameters.AddWithValue(":ma_bhxh_nnd", ma_bhxh_nnd);
                    cmd.Parameters.AddWithValue(":ma_the_nnd", ma_the_nnd);
                    cmd.Parameters.AddWithValue(":ho_ten_nnd", ho_ten_nnd);
                    cmd.Parameters.AddWithValue(":ngaysinh_nnd", ngaysinh_nnd);
                    cmd.Parameters.AddWithValue(":ma_dantoc_nnd", ma_dantoc_nnd);
                    cmd.Parameters.AddWithValue(":so_cccd_nnd", so_cccd_nnd);
                    cmd.Parameters.AddWithValue(":ngaycap_cccd_nnd", ngaycap_cccd_nnd);
                    cmd.Parameters.AddWithValue(":noicap_cccd_nnd", noicap_cccd_nnd);
                    cmd.Parameters.AddWithValue(":noi_cu_tru_nnd", noi_cu_tru_nnd);
                    cmd.Parameters.AddWithValue(":ma_quoctich_nnd", ma_quoctich_nnd);
                    cmd.Parameters.AddWithValue(":id_cu_tru_nnd", id_cu_tru_nnd);

                    cmd.ExecuteNonQuery();
                    trans.Commit();
                    #endregion
                }
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Deletes every psnguoinuoiduong row for this maba and mabame, then logs it with taikhoan,
        /// tenmay and the current time, all in one transaction. Deleting a pair that has no row
        /// still writes the log entry and commits.
        /// </summary>
        public void deleteNguoiND(string maba, string mabame, string taikhoan, string tenmay)
        {
            trans = bsConn.BeginTransaction();
            string _mSql = "";
            try
            {
                // The time is read once and later joined to the log text through DateTime's
                // culture-dependent default ToString.
                DateTime date_now = DateTime.Now;
                #region Delete NND
                _mSql = "";
                _mSql += " DELETE FROM current.psnguoinuoiduong ";
                _mSql += " WHERE maba = :maba  ";
                _mSql += "       AND mabame = :mabame ";
                _mSql = _mSql ?? "";
                NpgsqlCommand cmd1 = new NpgsqlCommand(_mSql, bsConn);
                cmd1.Parameters.AddWithValue(":maba", maba);
                cmd1.Parameters.AddWithValue(":mabame", mabame);
                cmd1.ExecuteNonQuery();

                //Ghi nhật ký xóa người nuôi dưỡng
                ClsOtherMethods.GhiNhatKy(taikhoan, tenmay, "Xóa thông tin người nuôi dưỡng", "", "10", "Bệnh án con: " + maba + ", Bệnh án mẹ: " + mabame + ". Ngày: " + date_now,
                    trans);

                trans.Commit();
                #endregion
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Reads the record for one maba/mabame pair, returning both dates as dd/MM/yyyy text. The
        /// issue date comes back as '' whenever so_cccd_nnd is NULL or empty, even if a date is
        /// stored. Ethnicity and nationality names come from COALESCE joins, so NULL codes pair
        /// with '' codes.
        /// </summary>
        public Hashtable getNND(string pMaBACon, string pMaBAMe)
        {
            string _mSQL = "";
            try
            {
                _mSQL = "";
                _mSQL += " SELECT tt.ho_ten_nnd, CAST(to_char(ngaysinh_nnd, 'dd/MM/yyyy') as varchar) as ngaysinh_nnd, ";
                _mSQL += "        tt.noi_cu_tru_nnd, tt.so_cccd_nnd, tt.ma_the_nnd,";
                _mSQL += "        CASE WHEN COALESCE(tt.so_cccd_nnd,'') = '' THEN '' ELSE CAST(to_char(ngaycap_cccd_nnd, 'dd/MM/yyyy') as varchar) END as ngaycap_cccd_nnd, ";
                _mSQL += "        tt.noi_cu_tru_nnd,tt.noicap_cccd_nnd, dt.tendt, qg.tenqg ";
                _mSQL += " FROM current.psnguoinuoiduong tt ";
                _mSQL += "     LEFT JOIN current.dmxa4750 x ON tt.id_cu_tru_nnd = x.id ";
                _mSQL += "     LEFT JOIN current.dmdantoc dt ON COALESCE(tt.ma_dantoc_nnd,'') = COALESCE(dt.ma4750,'') ";
                _mSQL += "     LEFT JOIN current.dmquocgia qg ON COALESCE(tt.ma_quoctich_nnd,'') = COALESCE(qg.ma4750,'') ";
                _mSQL += " WHERE tt.maba = '" + EscapeSqlLiteral(pMaBACon) + "'";
                _mSQL += " AND tt.mabame = '" + EscapeSqlLiteral(pMaBAMe) + "'";
                return this.GetOneRow(_mSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region Lấy giấy xác nhận nơi cư trú
        /// <summary>
        /// Returns giayxacnhancutru for one psdangky row, with NULL read as 0. Prefixing '0' makes
        /// a null or DBNull result, or a missing row, parse as 0, and a stored 1 as '01', which is
        /// 1. A negative value would become '0-1', and Convert.ToInt16 would throw.
        /// </summary>
        public int getXacNhanNoiCuTru(string pMaBN, string pMaBA, string pMaKB)
        {
            string _mSQL = "";
            _mSQL
                = " SELECT COALESCE(dk.giayxacnhancutru,0) as giayxacnhancutru" +
                  " FROM current.psdangky dk " +
                  "  WHERE dk.mabn = '" + EscapeSqlLiteral(pMaBN) + "' " +
                  "    AND dk.maba = '" + EscapeSqlLiteral(pMaBA) + "' " +
                  "     AND dk.makb = '" + EscapeSqlLiteral(pMaKB) + "'";
            return Convert.ToInt16("0" + this.GetOneValue(_mSQL)?.ToString());
        }

        /// <summary>
        /// Uses the same '0'-prefix parsing for trangthaichuyentuyen: a missing row or NULL gives
        /// 0, and a stored value comes back unchanged.
        /// </summary>
        public int getTT_ChuyenVien(string pMaBN, string pMaBA, string pMaKB)
        {
            string _mSQL = "";
            _mSQL
                = " SELECT COALESCE(dk.trangthaichuyentuyen,0) as trangthaichuyentuyen" +
                  " FROM current.psdangky dk " +
                  "  WHERE dk.mabn = '" + EscapeSqlLiteral(pMaBN) + "' " +
                  "    AND dk.maba = '" + EscapeSqlLiteral(pMaBA) + "' " +
                  "     AND dk.makb = '" + EscapeSqlLiteral(pMaKB) + "'";
            return Convert.ToInt16("0" + this.GetOneValue(_mSQL)?.ToString());
        }
        #endregion

        #region Lấy thông tin cơ sở chuyển viện
        /// <summary>
        /// Looks up one dmbenhvien row by mabv among rows with bhyt = 1 and xoa 0 or NULL; a code
        /// that is deleted or lacks bhyt = 1 yields no row.
        /// </summary>
        public Hashtable getBenhVien(string pMaBV)
        {
            string _mSQL = "";
            try
            {
                _mSQL = "";
                _mSQL += " SELECT mabv, tenbv, matinh, masyt ";
                _mSQL += " FROM current.dmbenhvien bv ";
                _mSQL += " WHERE COALESCE(bhyt,0) = 1 AND COALESCE(xoa,0) = 0 AND mabv = '" + EscapeSqlLiteral(pMaBV) + "' ";

                return this.GetOneRow(_mSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns all dmthongtingcs columns for mabn where hotenme equals the second argument;
        /// pMaCon is compared with the hotenme column as given.
        /// </summary>
        public Hashtable getThongTinCS(string pMaBN, string pMaCon)
        {
            string _mSQL = "";
            try
            {
                _mSQL = "";
                _mSQL += " SELECT * ";
                _mSQL += " FROM current.dmthongtingcs ";
                _mSQL += " WHERE mabn = '" + EscapeSqlLiteral(pMaBN) + "'";
                _mSQL += " AND hotenme = '" + EscapeSqlLiteral(pMaCon) + "'";
                return this.GetOneRow(_mSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

    }
}
