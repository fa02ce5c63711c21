/*
 * Lists admitted, not-yet-discharged inpatients of one department, with their operation, birth or
 * transfer details, for display screens, and writes those details back to PostgreSQL. Each read
 * method builds SQL text and passes it to the inherited GetTable, which returns a DataTable.
 * Department codes go into that text through EscapeSql, display-flag lists through ToIntegerList,
 * and paging numbers as integer text. Each write method begins a transaction on the shared bsConn
 * and stores it in the trans field. It passes parallel arrays of column names, NpgsqlDbType values
 * and values to the inherited PgInsert, PgUpdate or PgDelete, then commits, or rolls back and
 * rethrows.
 */
using System;
using System.Data;
using Npgsql;
using NpgsqlTypes;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Globalization;
using LibraryApp;
using DataAccess;

namespace DataAccess.Adapter
{
    /// <summary>
    /// bsConn, GetTable, PgInsert, PgUpdate and PgDelete come from PgFunctions. All database work
    /// in this class goes through them, except KiemTra_PhauThuat, which builds its own
    /// NpgsqlCommand on bsConn.
    /// </summary>
    public class AdapterShowPT : PgFunctions
    {
        public AdapterShowPT()
        {
            // Copies the reference held in ClsConnection.conn at construction time. This instance
            // keeps that connection object even if ClsConnection.conn is later pointed elsewhere,
            // and a null there surfaces only when a query or transaction is first attempted.
            bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Holds the transaction begun by the most recent write method. Each writer overwrites it
        /// before use, hands it to PgInsert, PgUpdate or PgDelete, and then commits or rolls it
        /// back, so it carries nothing from one call to the next.
        /// </summary>
        private NpgsqlTransaction trans;

        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted SQL literal; for
        /// example O'Hara becomes O''Hara. A null input returns null, and C# concatenation treats
        /// null as empty, so the callers then build the literal ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Turns a comma-separated list of integers, optionally in parentheses and with items
        /// optionally in single quotes, into a parenthesised list of plain integers for an IN
        /// clause. For example, "('0', 1)" is stripped to "'0', 1", split into "'0'" and " 1",
        /// parsed, and returned as "(0,1)". Null or empty input leaves one empty item, so int.Parse
        /// throws FormatException. A non-numeric item such as "a" does the same, and a value beyond
        /// the Int32 range throws OverflowException.
        /// </summary>
        private static string ToIntegerList(string value)
        {
            string inner = (value ?? "").Trim();
            // The parentheses are removed only when both ends have them. "(1,2" keeps its "(", so
            // the first item "(1" fails to parse.
            if (inner.StartsWith("(") && inner.EndsWith(")"))
                inner = inner.Substring(1, inner.Length - 2);
            // Splitting on commas keeps empty items, so "1,,2" yields an empty middle item and a
            // FormatException.
            string[] items = inner.Split(',');
            // Trimming spaces, then quotes, then spaces again reduces " ' 3 ' " to "3".
            // NumberStyles.Integer also accepts a leading sign, and invariant-culture parsing and
            // formatting keep "-1" as "-1" whatever the machine culture.
            for (int i = 0; i < items.Length; i++)
                items[i] = int.Parse(items[i].Trim().Trim('\'').Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            // Items are rejoined without spaces, so "1, 2" comes back as "(1,2)".
            return "(" + string.Join(",", items) + ")";
        }

        /// <summary>
        /// Load thông tin bệnh nhân phẫu thuật
        /// </summary>
        /// <returns></returns>
        public DataTable GetDataFormPT(string pMaKhoa)
        {
            string CmdStr = "";
            DataTable dtable;

            try
            {
                // Produces one row per inpatient of the department whether or not an operation
                // record exists. dsphauthuat is left-joined on mabn and maba, so a patient with
                // two operation rows appears twice, and a patient with none appears once with null
                // operation columns.
                CmdStr += " SELECT nt.mabn, nt.makb, nt.maba, bn.holot || ' ' || bn.ten as hoten, ";
                // namsinh is always the 'yyyy' text of dmbenhnhan.ngaysinh, whatever nt.namsinh
                // holds. The raw bnnoitru.namsinh value is returned separately as ns.
                CmdStr += " case when coalesce(nt.namsinh,0) = 0 then to_char(bn.ngaysinh,'yyyy') else to_char(bn.ngaysinh,'yyyy') end as namsinh, nt.namsinh as ns,  ";
                CmdStr += " hu.tenhuyen || ' - ' || ti.tentinh as diachi, nt.maicd, ";
                // chandoan appends kqcdoanp after a slash only when kqcdoanp is non-empty: kqcdoan
                // 'A' with kqcdoanp 'B' gives 'A/B', while a null or empty kqcdoanp gives 'A'. In
                // PostgreSQL a NULL operand of || makes the result NULL, so a null kqcdoan yields
                // a null chandoan.
                CmdStr += "  case when coalesce(nt.kqcdoanp,'') != '' then nt.kqcdoan || '/' || nt.kqcdoanp else nt.kqcdoan end as chandoan, pt.mabs, ";
                // Prefixes the staff name by dmnhanvien.loai: '1' gives 'BS. ', '2' gives 'ĐD. ',
                // '3' gives 'HS. ', and anything else gives ''. When no staff row joins, bs.ten is
                // NULL, so ptvien is NULL as well.
                CmdStr += "    case when COALESCE(bs.loai,'') = '1' Then 'BS. ' ";
                CmdStr += "    		when COALESCE(bs.loai,'') = '2' Then 'ĐD. '";
                CmdStr += "           when COALESCE(bs.loai,'') = '3' Then 'HS. ' else '' end || ";
                CmdStr += "    bs.ten  as ptvien, ";
                CmdStr += "    bs.holot || ' ' || bs.ten as tenbs, ";
                // hienthi is coalesced so patients without an operation row report 0 rather than
                // NULL, which also puts them after hienthi 1 rows in the descending sort.
                CmdStr += "  pt.ngaypt, pt.ngaykt, pt.chuyenkhoa, COALESCE(pt.hienthi,0) as hienthi ";
                CmdStr += " FROM  current.bnnoitru  nt ";
                CmdStr += "  LEFT JOIN  current.dmbenhnhan  bn on nt.mabn = bn.mabn ";
                CmdStr += "  LEFT JOIN current.dsphauthuat pt on nt.mabn = pt.mabn and nt.maba = pt.maba  ";
                CmdStr += "  LEFT JOIN  current.dmnhanvien  bs on pt.mabs = bs.manv ";
                CmdStr += "  LEFT JOIN  current.dmxa  xa on bn.maxa = xa.maxa ";
                CmdStr += "  LEFT JOIN  current.dmhuyen  hu on xa.mahuyen = hu.mahuyen ";
                CmdStr += "  LEFT JOIN  current.dmtinh  ti on hu.matinh = ti.matinh ";
                // namvien = 1 and ravien = 0 select admitted, undischarged patients. A NULL ravien
                // fails this test here, whereas GetShowSS and getShowCC coalesce it to 0 and keep
                // the row.
                CmdStr += " WHERE nt.namvien = 1 ";
                CmdStr += "  AND nt.ravien = 0 ";
                CmdStr += "  AND nt.madv = '" + EscapeSql(pMaKhoa) + "' ";
                // ORDER BY hienthi refers to the coalesced output column, not the raw pt.hienthi.
                CmdStr += " ORder by hienthi DESC";
                dtable = GetTable(CmdStr);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtable;
        }
// <summary>
        /// Load thông tin phẫu thuật hiển thị 2/7/2017
        /// </summary>
        /// <returns></returns>
        public DataTable GetShowPT_DS(string pNgayPT,string pMaKhoa)
        {
            string CmdStr = "";
            DataTable dtable;

            try
            {
                // stt numbers rows by pt.maba, and the outer ORDER BY stt keeps that order.
                // Because stt is unique per row, the later sort keys ngaypt, maba and ten never
                // change it.
                CmdStr += " SELECT Row_number() over(order by pt.maba) stt, nt.mabn, nt.makb, nt.maba, bn.holot || ' ' || bn.ten as hoten, ";
                CmdStr += "  case when coalesce(nt.namsinh,0) = 0 then to_char(bn.ngaysinh,'yyyy') else to_char(bn.ngaysinh,'yyyy') end as namsinh, nt.namsinh as ns, ";
                CmdStr += "   hu.tenhuyen || ' - ' || ti.tentinh as diachi, nt.maicd, ";
                CmdStr += "   nt.kqcdoan as chandoan, pt.mabs, ";
                CmdStr += "    case when COALESCE(bs.loai,'') = '1' Then 'BS. ' ";
                CmdStr += "    		when COALESCE(bs.loai,'') = '2' Then 'ĐD. '";
                CmdStr += "           when COALESCE(bs.loai,'') = '3' Then 'HS. ' else '' end || ";
                CmdStr += "    bs.ten  as ptvien, ";
                CmdStr += "    bs.holot || ' ' || bs.ten as tenbs, ";
                CmdStr += "   pt.ngaypt, pt.ngaykt, pt.chuyenkhoa, pt.ttsaupt, COALESCE(pt.hienthi,0) as hienthi, ";
                // chanle is 1 for odd row numbers and 2 for even, so rows 1, 2 and 3 get 1, 2 and
                // 1.
                CmdStr += "   case when  Row_Number() OVER(ORDER BY pt.maba) % 2 = 0 then 2 else 1 end as chanle ";
                CmdStr += "  FROM  current.bnnoitru  nt  ";
                CmdStr += "   LEFT JOIN  current.dmbenhnhan  bn on nt.mabn = bn.mabn  ";
                CmdStr += "   LEFT JOIN current.dsphauthuat pt on nt.mabn = pt.mabn and nt.maba = pt.maba  ";
                CmdStr += "   LEFT JOIN  current.dmnhanvien  bs on pt.mabs = bs.manv ";
                CmdStr += "   LEFT JOIN  current.dmxa  xa on bn.maxa = xa.maxa ";
                CmdStr += "   LEFT JOIN  current.dmhuyen  hu on xa.mahuyen = hu.mahuyen ";
                CmdStr += "   LEFT JOIN  current.dmtinh  ti on hu.matinh = ti.matinh ";
                CmdStr += "  WHERE nt.namvien = 1  ";
                CmdStr +="   AND nt.ravien = 0  ";
                // These tests read left-joined dsphauthuat columns. A patient with no matching row
                // coalesces to 0 and is dropped, so only patients with a loai 1, hienthi 1
                // operation row appear.
                CmdStr += "   AND coalesce(pt.hienthi,0) = 1 ";
                CmdStr += "  AND COALESCE(pt.loai,0) = 1 ";
                CmdStr += "   AND nt.madv = '" + EscapeSql(pMaKhoa) + "' ";
                // The operation row must also carry the same department code, so an operation
                // recorded under another madv hides the patient here even though the patient's own
                // madv matches.
                CmdStr += "   AND pt.madv = '" + EscapeSql(pMaKhoa) + "' ";
                CmdStr += "  ORDER by stt, pt.ngaypt, nt.maba, bn.ten  ";
                dtable = GetTable(CmdStr);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtable;
        }

        // <summary>
        /// Load hiển thị
        /// </summary>
        /// <returns></returns>
        public DataTable LoadHienThi()
        {
            // Starts as an empty table, but the GetTable result replaces it. An exception is
            // rethrown, so callers never receive the initial empty table.
            DataTable dtable = new DataTable();
            try
            {
                string CmdStr = "";
                // Returns a fixed two-row lookup without reading any table: code 0 labelled
                // 'Không' and code 1 labelled 'Có '. The trailing space is part of the label, so a
                // caller comparing labels must include it.
                CmdStr += " SELECT 0 as maht, 'Không' as tenht ";
                CmdStr += " UNION ALL ";
                CmdStr += " SELECT 1 as maht, 'Có ' as tenht ";
                dtable = GetTable(CmdStr);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtable;
        }

        /// <summary>
        /// Load giới tính
        /// </summary>
        /// <returns></returns>
        public DataTable LoadGioiTinh()
        {
            DataTable dtable = new DataTable();
            try
            {
                string CmdStr = "";
                // Same shape as LoadHienThi, with maht 0 labelled 'Nữ ' (with its trailing space)
                // and 1 labelled 'Nam'. The display queries apply the same 0 and 1 mapping inline
                // in their gender CASE expressions.
                CmdStr += " SELECT 0 as maht, 'Nữ ' as tenht ";
                CmdStr += " UNION ALL ";
                CmdStr += " SELECT 1 as maht, 'Nam' as tenht ";
                dtable = GetTable(CmdStr);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtable;
        }

        /// <summary>
        /// Load kiểm tra sản
        /// </summary>
        /// <returns></returns>
        public bool KiemTra_PhauThuat(string pMaBN, string pMaBA, int pLoai)
        {
            bool result = false; DataTable tbl; string cmd;
            try
            {
                // mabn and maba travel as command parameters, while pLoai is appended as integer
                // text, which can only hold digits and a sign. A null key is sent as an empty
                // string and so matches only rows whose key is empty.
                cmd = " SELECT * FROM current.dsphauthuat WHERE mabn = @mabn AND maba = @maba AND loai = " + pLoai.ToString();
                NpgsqlCommand cmm = new NpgsqlCommand(cmd, bsConn);
                cmm.Parameters.AddWithValue("@mabn", pMaBN ?? "");
                cmm.Parameters.AddWithValue("@maba", pMaBA ?? "");
                // The adapter uses cmm as its select command, so Fill runs the parameterised query
                // on bsConn.
                NpgsqlDataAdapter dap = new NpgsqlDataAdapter();
                dap.SelectCommand = cmm;
                tbl = new DataTable();
                // Fill loads every matching row. Only whether the count is above zero matters, so
                // one or many matches both return true.
                dap.Fill(tbl);
                if (tbl.Rows.Count > 0)
                    result = true;
                else
                    result = false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }
        #region Bảng phẫu thuật

        /// <summary>
        /// Insert Phẫu thuật
        /// </summary>        //MaBN , MaBA , MaBS ,
        public void InsertPhauThuat(string pMaBN, string pMaBA, string pMaBs, string pChanDoan, object pNgayPT,
            object pNgayKT, string pTinhTrang, string pChuyenKhoa, int pHienThi, int pLoai,string pMaDV)
        {
            // BeginTransaction runs before the try, so if it fails the exception leaves directly
            // and no Rollback is attempted on an unassigned transaction.
            trans = bsConn.BeginTransaction();
            try
            {
                // Eleven names, eleven types and eleven values are lined up by index. Adding a
                // column means adding an entry at the same position in all three arrays.
                string[] cols = { "mabn", "maba", "mabs", "chandoan", "ngaypt", "ngaykt", "ttsaupt", "chuyenkhoa", "hienthi", "loai", "madv" };
                // pNgayPT and pNgayKT are typed object and declared Timestamp here, so whatever
                // the caller passes must be something Npgsql can send as a timestamp.
                NpgsqlDbType[] typs = { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp,
                                        NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Integer, NpgsqlDbType.Integer, NpgsqlDbType.Varchar };
                object[] vals = {pMaBN, pMaBA, pMaBs, pChanDoan, pNgayPT, pNgayKT, pTinhTrang, pChuyenKhoa, pHienThi, pLoai, pMaDV };
                // The insert runs inside trans, so it is not committed until the next line
                // succeeds.
                PgInsert(cols, typs, "current.dsphauthuat", vals, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                // Rollback discards the uncommitted insert, and then the caught exception is
                // rethrown to the caller.
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Update Phẫu thuật
        /// </summary>        //MaBN , MaBA , MaBS ,
        public void UpdatePhauThuat(string pMaBN, string pMaBA, string pMaBs, string pChanDoan, object pNgayPT, int pHienThi,int pLoai)
        {
            trans = bsConn.BeginTransaction();
            try
            {
                // mabn and maba, named in wheres as the keys, also lead cols, so vals[0] and
                // vals[1] must hold the existing keys of the row. Columns not listed here, such as
                // ngaykt, ttsaupt, chuyenkhoa and madv, are not part of this call.
                string[] wheres = { "mabn", "maba" };
                string[] cols = { "mabn", "maba", "mabs", "chandoan","ngaypt", "hienthi" ,"loai" };
                NpgsqlDbType[] typs = { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Integer,NpgsqlDbType.Integer };
                object[] vals = { pMaBN, pMaBA, pMaBs, pChanDoan, pNgayPT, pHienThi,pLoai };
                // Arguments go in the order table, key names, column names, types and values; the
                // inserts above take the columns first and the table third.
                PgUpdate("current.dsphauthuat", wheres, cols, typs, vals, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        #endregion
        #region Thông tin

        //update thông tin 14/7/2017

        /// <summary>
        /// Update Thông tin - Ngày đồng ý chuyển - khoa đến
        /// </summary>        //MaBN , MaBA , MaBS ,
        public void updateThongTin(string pMaBN, string pMaBA,DateTime pNgaydkchuyen, string pMakhoaden, string pTinhtrangbn,bool pCheck)
        {
            trans = bsConn.BeginTransaction();
            try
            {
                object pNgaydkchuyen1;
                string pMakhoaden1;
                // When pCheck is false, the incoming date and destination are ignored:
                // ngaydkchuyen is sent as DBNull.Value and makhoaden as an empty string. For
                // example, pCheck false with pMakhoaden "K01" still stores ''. tinhtrangbn is
                // written in both cases.
                if (pCheck == true)
                {
                    pNgaydkchuyen1 = pNgaydkchuyen;
                    pMakhoaden1 = pMakhoaden;
                }
                else
                {
                    pNgaydkchuyen1 = DBNull.Value;
                    pMakhoaden1 = string.Empty;
                }
                string[] wheres = { "mabn", "maba" };
                string[] cols = { "mabn", "maba", "ngaydkchuyen", "makhoaden", "tinhtrangbn" };
                // C# allows the trailing comma and adds no element, so typs still has five entries
                // for the five columns.
                NpgsqlDbType[] typs = { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar,NpgsqlDbType.Varchar, };
                object[] vals = { pMaBN, pMaBA, pNgaydkchuyen1, pMakhoaden1, pTinhtrangbn };
                // These are bnnoitru columns; getShowCC and getShowCC_Monitor read them back as
                // ngaychuyen and the destination department.
                PgUpdate("current.bnnoitru", wheres, cols, typs, vals, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }
        /// <summary>
        /// Update Thông tin - Thông báo về khoa đã chuyển đến
        /// </summary>        //MaBN , MaBA , MaBS ,
        public void updateThongBao(string pMaBN, string pMaBA, string pMagiuong, string pTinhtrangbn,string pThongbao)
        {
            trans = bsConn.BeginTransaction();
            try
            {
                string[] wheres = { "mabn", "maba" };
                // The bed code goes into magiuong_tb, which getShowCC and getShowCC_Monitor return
                // as sogiuong together with tinhtrangbn and thongbao.
                string[] cols = { "mabn", "maba", "magiuong_tb","tinhtrangbn", "thongbao" };
                NpgsqlDbType[] typs = { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,NpgsqlDbType.Varchar };
                object[] vals = { pMaBN, pMaBA,pMagiuong, pTinhtrangbn, pThongbao };
                // Same key pair and table as updateThongTin, but a disjoint set of non-key
                // columns, so neither call overwrites the values the other writes.
                PgUpdate("current.bnnoitru", wheres, cols, typs, vals, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }
        #endregion

        #region Kiểm tra phẫu thuật

        /// <summary>
        /// Update Kiểm tra phẫu thuật
        /// </summary>        //MaBN , MaBA , MaBS ,
        public void KTPhauThuat(string pMaBN, string pMaBA, string pMaBS, string pChanDoan, object pNgayPT,
            object pNgayKT, string pTinhTrang, string pChuyenKhoa, int pHienThi)
        {
            trans = bsConn.BeginTransaction();
            try
            {
                // Same table and keys as UpdatePhauThuat, but this list adds ngaykt, ttsaupt and
                // chuyenkhoa and leaves out loai.
                string[] wheres = { "mabn", "maba" };
                string[] cols = { "mabn", "maba", "mabs", "chandoan", "ngaypt", "ngaykt", "ttsaupt", "chuyenkhoa", "hienthi" };
                NpgsqlDbType[] typs = { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, 
                                        NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Integer };
                object[] vals = { pMaBN, pMaBA, pMaBS, pChanDoan, pNgayPT, pNgayKT, pTinhTrang, pChuyenKhoa, pHienThi };
                // pHienThi is written here, and GetShowPT_DS filters on it, so setting 0 removes
                // the patient from that list.
                PgUpdate("current.dsphauthuat", wheres, cols, typs, vals, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        #endregion

        #region Sinh ( 13/5/2017 )
        // <summary>
        /// Hiển thị biểu mẫu mổ sinh
        /// </summary>
        /// <returns></returns>
        public DataTable GetShowSS(string pMaKhoa)
        {
            string CmdStr = "";
            DataTable dtable;

            try
            {
                // Gives one row per admitted inpatient of the department. Weight comes from
                // psdangky, and both giosinh and namsinh return the full dmbenhnhan.ngaysinh value
                // rather than a year.
                CmdStr += " SELECT nt.mabn, nt.makb, nt.maba, bn.holot || ' ' || bn.ten as hoten, ";
                // Only an explicit 0 shows 'Nữ '. A NULL gioitinh is not equal to 0 in SQL, so it
                // falls to ELSE and shows 'Nam'.
                CmdStr += " case when bn.gioitinh = 0 then 'Nữ ' else 'Nam' end as gioitinh, dk.cannang, ";
                CmdStr += " bn.ngaysinh as giosinh, ";
                CmdStr += " bn.ngaysinh as namsinh, ";
                CmdStr += " ti.tentinh as diachi, nt.maicd, ";
                CmdStr += " nt.kqcdoan as chandoan, pt.mabs, bs.holot || ' ' || bs.ten  as ptvien, ";
                CmdStr += "   pt.ttsaupt, COALESCE(pt.hienthi,0) as hienthi ";
                CmdStr += " FROM  current.bnnoitru  nt  ";
                CmdStr += "   LEFT JOIN  current.dmbenhnhan  bn on nt.mabn = bn.mabn  ";
                // psdangky is the table that InsertSoSinh and UpdateSoSinh also update with
                // cannang, so this column reflects their last committed value.
                CmdStr += "   LEFT JOIN current.psdangky dk on nt.mabn =dk.mabn and nt.maba = dk.maba  ";
                CmdStr += "   LEFT JOIN current.dsphauthuat pt on nt.mabn = pt.mabn and nt.maba = pt.maba  ";
                CmdStr += "   LEFT JOIN  current.dmnhanvien  bs on pt.mabs = bs.manv ";
                CmdStr += "   LEFT JOIN  current.dmxa  xa on bn.maxa = xa.maxa ";
                CmdStr += "   LEFT JOIN  current.dmhuyen  hu on xa.mahuyen = hu.mahuyen ";
                CmdStr += "   LEFT JOIN  current.dmtinh  ti on hu.matinh = ti.matinh ";
                // Both sides of these tests are coalesced, so a NULL ravien counts as not
                // discharged. An empty or null pMaKhoa also matches rows whose madv is NULL as
                // well as empty.
                CmdStr += " WHERE COALESCE(nt.namvien,0) = 1  ";
                CmdStr += "   AND COALESCE(nt.ravien,0) = 0  ";
                CmdStr += "   AND COALESCE(nt.madv,'') = '" + EscapeSql(pMaKhoa) + "' ";
                // The raw pt.hienthi is sorted. PostgreSQL places NULLs last in ascending order,
                // so patients without an operation row come after those with 0 or 1.
                CmdStr += "  ORDER BY pt.hienthi ASC  ";
                dtable = GetTable(CmdStr);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtable;
        }
        /// <summary>
        /// Load thông tin phẫu thuật hiển thị 2/7/2017
        /// </summary>
        /// <returns></returns>
        public DataTable GetShowSS_DS(string pMaKhoa, int offset, int fetch)
        {
            string CmdStr = "";
            DataTable dtable;

            try
            {
                // Unlike GetShowSS, weight and birth time come from dsphauthuat (pt.cannang,
                // pt.giosinh), the values InsertSoSinh and UpdateSoSinh write there.
                CmdStr += " SELECT Row_number() over(order by pt.maba) stt, nt.mabn, nt.makb, nt.maba, bn.holot || ' ' || bn.ten as hoten, ";
                CmdStr += " case when bn.gioitinh = 0 then 'Nữ ' else 'Nam' end as gioitinh, pt.cannang, ";
                CmdStr += " pt.giosinh, ";
                CmdStr += " bn.ngaysinh as namsinh, ";
                CmdStr += " ti.tentinh as diachi, nt.maicd, ";
                CmdStr += " nt.kqcdoan as chandoan, pt.mabs, bs.holot || ' ' || bs.ten  as ptvien, ";
                CmdStr += "   pt.ttsaupt, COALESCE(pt.hienthi,0) as hienthi, ";
                CmdStr += "   case when  Row_Number() OVER(ORDER BY pt.maba) % 2 = 0 then 2 else 1 end as chanle ";
                CmdStr += " FROM  current.bnnoitru  nt  ";
                CmdStr += "   LEFT JOIN  current.dmbenhnhan  bn on nt.mabn = bn.mabn  ";
                CmdStr += "   LEFT JOIN current.dsphauthuat pt on nt.mabn = pt.mabn and nt.maba = pt.maba  ";
                CmdStr += "   LEFT JOIN  current.dmnhanvien  bs on pt.mabs = bs.manv ";
                CmdStr += "   LEFT JOIN  current.dmxa  xa on bn.maxa = xa.maxa ";
                CmdStr += "   LEFT JOIN  current.dmhuyen  hu on xa.mahuyen = hu.mahuyen ";
                CmdStr += "   LEFT JOIN  current.dmtinh  ti on hu.matinh = ti.matinh ";
                CmdStr += " WHERE nt.namvien = 1  ";
                CmdStr += "   AND coalesce(pt.hienthi,0) = 1 ";
                CmdStr += "   AND nt.ravien = 0  ";
                // loai 2 separates these rows from the loai 1 rows read by GetShowPT_DS and the
                // loai 3 rows read by GetShowSP_DS in the same table.
                CmdStr += "   AND COALESCE(pt.loai,0) = 2 ";
                CmdStr += "   AND nt.madv = '" + EscapeSql(pMaKhoa) + "' ";
                CmdStr += "   AND pt.madv = '" + EscapeSql(pMaKhoa) + "' ";
                CmdStr += "  ORDER BY stt";
                // ROW_NUMBER is computed before OFFSET and FETCH apply. With offset 10 and fetch
                // 5, the page holds the rows numbered 11 to 15. PostgreSQL rejects a negative
                // value for either.
                CmdStr += " OFFSET " + offset + " ROWS ";
                CmdStr += " FETCH NEXT " + fetch + " ROWS ONLY ";
                dtable = GetTable(CmdStr);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtable;
        }
        /// <summary>
        /// Insert Sinh
        /// </summary>        
        public void InsertSoSinh(string pMaBN, string pMaBA, object pGioSinh, int pCanNang, string pTinhTrang, int pHienThi, int pLoai,string pMaDV)
        {
            // Both writes below share this transaction, so an exception in either rolls back both
            // and the weight never ends up in only one table.
            trans = bsConn.BeginTransaction();
            try
            {
                // Eight columns, with pCanNang declared Integer; madv is stored so GetShowSS_DS
                // can match the row by department.
                string[] cols = { "mabn", "maba", "giosinh", "cannang", "ttsaupt", "hienthi", "loai", "madv" };
                NpgsqlDbType[] typs = { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                                        NpgsqlDbType.Timestamp, NpgsqlDbType.Integer,NpgsqlDbType.Varchar,NpgsqlDbType.Integer,NpgsqlDbType.Integer,NpgsqlDbType.Varchar};
                object[] vals = { pMaBN, pMaBA, pGioSinh, pCanNang, pTinhTrang, pHienThi, pLoai, pMaDV };
                PgInsert(cols, typs, "current.dsphauthuat", vals, trans);

                string[] wheres = { "mabn", "maba" };
                string[] cols1 = { "mabn", "maba", "cannang" };
                NpgsqlDbType[] typs1 = { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Integer };
                object[] vals1 = { pMaBN, pMaBA, pCanNang };
                // Runs after the insert and only if it succeeded. The mabn and maba pair picks the
                // psdangky row whose cannang GetShowSS then reads.
                PgUpdate("current.psdangky", wheres, cols1, typs1, vals1, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }
        /// <summary>
        /// Update Sinh
        /// </summary>        //MaBN , MaBA , MaBS ,
        public void UpdateSoSinh(string pMaBN, string pMaBA, object pGioSinh, int pCanNang, string pTinhTrang, int pHienThi, int pLoai)
        {
            trans = bsConn.BeginTransaction();
            try
            {
                // Mirrors InsertSoSinh as two updates under one transaction. wheres1 repeats the
                // same key pair, so both tables are addressed by the same mabn and maba.
                string[] wheres = { "mabn", "maba" };
                string[] cols = { "mabn", "maba", "giosinh", "cannang", "ttsaupt", "hienthi", "loai" };
                NpgsqlDbType[] typs = { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Integer,NpgsqlDbType.Varchar,NpgsqlDbType.Integer,NpgsqlDbType.Integer };
                object[] vals = { pMaBN, pMaBA, pGioSinh, pCanNang, pTinhTrang, pHienThi, pLoai };
                // madv is not in this list, so the department stored at insert time stays as it
                // was.
                PgUpdate("current.dsphauthuat", wheres, cols, typs, vals, trans);

                string[] wheres1 = { "mabn", "maba" };
                string[] cols1 = { "mabn", "maba", "cannang" };
                NpgsqlDbType[] typs1 = { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,NpgsqlDbType.Integer };
                object[] vals1 = { pMaBN, pMaBA, pCanNang };
                PgUpdate("current.psdangky", wheres1, cols1, typs1, vals1, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        #endregion

        #region FormShowCC (26/5/2017)
        /// <summary>
        /// Hiển thị biểu mẫu chuyển khoa
        /// </summary>
        /// <returns></returns>
        public DataTable getShowCC(string pbenhvien, string pmakhoa, int offset, int fetch, int ploaiphong)
        {
            string CmdStr = "";
            DataTable dtable;
            try
            {
                // Only "92004" has its own case; every other code, null included, goes to default.
                // Both branches build the same SQL text, so an edit to one must be repeated in the
                // other to keep results equal.
                switch (pbenhvien)
                {
                    case "92004":
                        CmdStr = "";
                        CmdStr += " SELECT Row_number() over(order by nt.mabn) stt, ";
                        // odd is 1 for odd row numbers and 2 for even, numbered in mabn order
                        // before paging is applied.
                        CmdStr += "   CASE WHEN Row_Number() OVER(ORDER BY nt.mabn) % 2 = 0 THEN 2 ELSE 1 END as odd, ";
                        CmdStr += "   nt.mabn, nt.maba, bn.holot || ' ' || bn.ten as hoten, bn.ngaysinh, ";
                        // tuoi appends a unit from dvttuoi: 1 gives 'T', 2 gives 'Th', 3 gives
                        // 'Ng', and anything else gives no suffix. For example, tuoi 5 with
                        // dvttuoi 2 gives '5Th'. A NULL tuoi, or no psdangky row, makes the whole
                        // value NULL.
                        CmdStr += "   dk.tuoi || CASE WHEN COALESCE(dk.dvttuoi, 0) = 1 THEN 'T' ";
                        CmdStr += "                   WHEN COALESCE(dk.dvttuoi, 0) = 2 THEN 'Th' ";
                        CmdStr += "                   WHEN COALESCE(dk.dvttuoi, 0) = 3 THEN  'Ng' ";
                        CmdStr += "                   ELSE '' END as tuoi, ";
                        // Here gioitinh is coalesced, so NULL shows 'Nữ ', and values other than 0
                        // or 1 show 'Chưa xác định'. GetShowSS treats NULL differently.
                        CmdStr += "   CASE WHEN COALESCE(bn.gioitinh, 0) = 0 THEN 'Nữ ' ";
                        CmdStr += "        WHEN COALESCE(bn.gioitinh, 0) = 1 THEN 'Nam' ";
                        CmdStr += "        ELSE 'Chưa xác định' END as gioitinh, ";
                        CmdStr += "   nt.maicd, nt.kqcdoan, nt.tinhtrangbn, ";
                        CmdStr += "   bn.maxa, hu.tenhuyen || ' - ' || ti.tentinh as tinh, ";
                        // These are the values set by updateThongTin and updateThongBao. makhoaden
                        // is returned as madv and joined to dmdonvi for the destination name
                        // tendv.
                        CmdStr += "   nt.ngaydkchuyen AS ngaychuyen, ";
                        CmdStr += "   nt.makhoaden as madv, dv.tendv, nt.magiuong_tb as sogiuong, nt.thongbao ";
                        CmdStr += " FROM current.bnnoitru nt ";
                        CmdStr += "      LEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
                        CmdStr += "      LEFT JOIN current.psdangky dk ON nt.mabn = dk.mabn AND nt.maba = dk.maba ";
                        CmdStr += "      LEFT JOIN current.dmxa xa ON bn.maxa = xa.maxa ";
                        CmdStr += "      LEFT JOIN current.dmhuyen hu ON xa.mahuyen = hu.mahuyen ";
                        CmdStr += "      LEFT JOIN current.dmtinh ti ON hu.matinh = ti.matinh ";
                        CmdStr += "      LEFT JOIN current.dmdonvi dv ON nt.makhoaden = dv.madv ";
                        CmdStr += " WHERE COALESCE(nt.namvien, 0) = 1 ";
                        CmdStr += "       AND COALESCE(nt.ravien, 0) = 0 ";
                        CmdStr += "       AND nt.madv = '" + EscapeSql(pmakhoa) + "' ";
                        // stt is numbered by mabn alone, so two records sharing a mabn get
                        // consecutive numbers in an order that maba does not decide.
                        CmdStr += " ORDER BY nt.mabn, nt.maba ";
                        // Paging is applied after numbering: offset 20 with fetch 10 returns the
                        // rows numbered 21 to 30.
                        CmdStr += " OFFSET " + offset + " ROWS ";
                        CmdStr += " FETCH NEXT " + fetch + " ROWS ONLY ";
                        CmdStr = CmdStr ?? "";
                        break;
                    default:
                        CmdStr = "";
                        CmdStr += " SELECT Row_number() over(order by nt.mabn) stt, ";
                        CmdStr += "   CASE WHEN Row_Number() OVER(ORDER BY nt.mabn) % 2 = 0 THEN 2 ELSE 1 END as odd, ";
                        CmdStr += "   nt.mabn, nt.maba, bn.holot || ' ' || bn.ten as hoten, bn.ngaysinh, ";
                        CmdStr += "   dk.tuoi || CASE WHEN COALESCE(dk.dvttuoi, 0) = 1 THEN 'T' ";
                        CmdStr += "                   WHEN COALESCE(dk.dvttuoi, 0) = 2 THEN 'Th' ";
                        CmdStr += "                   WHEN COALESCE(dk.dvttuoi, 0) = 3 THEN  'Ng' ";
                        CmdStr += "                   ELSE '' END as tuoi, ";
                        CmdStr += "   CASE WHEN COALESCE(bn.gioitinh, 0) = 0 THEN 'Nữ ' ";
                        CmdStr += "        WHEN COALESCE(bn.gioitinh, 0) = 1 THEN 'Nam' ";
                        CmdStr += "        ELSE 'Chưa xác định' END as gioitinh, ";
                        CmdStr += "   nt.maicd, nt.kqcdoan, nt.tinhtrangbn, ";
                        CmdStr += "   bn.maxa, hu.tenhuyen || ' - ' || ti.tentinh as tinh, ";
                        CmdStr += "   nt.ngaydkchuyen AS ngaychuyen, ";
                        CmdStr += "   nt.makhoaden as madv, dv.tendv , nt.magiuong_tb as sogiuong, nt.thongbao";
                        CmdStr += " FROM current.bnnoitru nt ";
                        CmdStr += "      LEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
                        CmdStr += "      LEFT JOIN current.psdangky dk ON nt.mabn = dk.mabn AND nt.maba = dk.maba ";
                        CmdStr += "      LEFT JOIN current.dmxa xa ON bn.maxa = xa.maxa ";
                        CmdStr += "      LEFT JOIN current.dmhuyen hu ON xa.mahuyen = hu.mahuyen ";
                        CmdStr += "      LEFT JOIN current.dmtinh ti ON hu.matinh = ti.matinh ";
                        CmdStr += "      LEFT JOIN current.dmdonvi dv ON nt.makhoaden = dv.madv ";
                        CmdStr += " WHERE COALESCE(nt.namvien, 0) = 1 ";
                        CmdStr += "       AND COALESCE(nt.ravien, 0) = 0 ";
                        CmdStr += "       AND nt.madv = '" + EscapeSql(pmakhoa) + "' ";
                        CmdStr += " ORDER BY nt.mabn, nt.maba ";
                        CmdStr += " OFFSET " + offset + " ROWS ";
                        CmdStr += " FETCH NEXT " + fetch + " ROWS ONLY ";
                        CmdStr = CmdStr ?? "";
                        break;
                }
                // Runs whichever branch filled CmdStr. Any database error surfaces here and is
                // rethrown by the catch.
                dtable = GetTable(CmdStr);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtable;
        }

        /// <summary>
        /// Hiển thị biểu mẫu chuyển khoa trên màn hình theo dõi
        /// </summary>
        /// <returns></returns>
        public DataTable getShowCC_Monitor(string pbenhvien, string pmakhoa, int offset, int fetch, int ploaiphong)
        {
            string CmdStr = "";
            DataTable dtable;
            try
            {
                // Differs from getShowCC only in its output. District and province are joined with
                // ', ' instead of ' - ', and makhoaden keeps its own column name instead of being
                // aliased to madv. As in getShowCC, the "92004" and default branches build
                // identical text.
                switch (pbenhvien)
                {
                    case "92004":
                        CmdStr = "";
                        CmdStr += " SELECT Row_number() over(order by nt.mabn) stt, ";
                        CmdStr += "   CASE WHEN Row_Number() OVER(ORDER BY nt.mabn) % 2 = 0 THEN 2 ELSE 1 END as odd, ";
                        CmdStr += "   nt.mabn, nt.maba, bn.holot || ' ' || bn.ten as hoten, bn.ngaysinh, ";
                        CmdStr += "   dk.tuoi || CASE WHEN COALESCE(dk.dvttuoi, 0) = 1 THEN 'T' ";
                        CmdStr += "                   WHEN COALESCE(dk.dvttuoi, 0) = 2 THEN 'Th' ";
                        CmdStr += "                   WHEN COALESCE(dk.dvttuoi, 0) = 3 THEN  'Ng' ";
                        CmdStr += "                   ELSE '' END as tuoi, ";
                        CmdStr += "   CASE WHEN COALESCE(bn.gioitinh, 0) = 0 THEN 'Nữ ' ";
                        CmdStr += "        WHEN COALESCE(bn.gioitinh, 0) = 1 THEN 'Nam' ";
                        CmdStr += "        ELSE 'Chưa xác định' END as gioitinh, ";
                        CmdStr += "   nt.maicd, nt.kqcdoan, nt.tinhtrangbn, ";
                        CmdStr += "   bn.maxa, hu.tenhuyen || ', ' || ti.tentinh as tinh, ";
                        CmdStr += "   nt.ngaydkchuyen as ngaychuyen, ";
                        // A reader of this table must use makhoaden where getShowCC's result uses
                        // madv.
                        CmdStr += "   nt.makhoaden, dv.tendv, nt.magiuong_tb as sogiuong, nt.thongbao";
                        CmdStr += " FROM current.bnnoitru nt ";
                        CmdStr += "      LEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
                        CmdStr += "      LEFT JOIN current.psdangky dk ON nt.mabn = dk.mabn AND nt.maba = dk.maba ";
                        CmdStr += "      LEFT JOIN current.dmxa xa ON bn.maxa = xa.maxa ";
                        CmdStr += "      LEFT JOIN current.dmhuyen hu ON xa.mahuyen = hu.mahuyen ";
                        CmdStr += "      LEFT JOIN current.dmtinh ti ON hu.matinh = ti.matinh ";
                        CmdStr += "      LEFT JOIN current.dmdonvi dv ON nt.makhoaden = dv.madv ";
                        CmdStr += " WHERE COALESCE(nt.namvien, 0) = 1 ";
                        CmdStr += "       AND COALESCE(nt.ravien, 0) = 0 ";
                        CmdStr += "       AND nt.madv = '" + EscapeSql(pmakhoa) + "' ";
                        CmdStr += " ORDER BY nt.mabn, nt.maba ";
                        CmdStr += " OFFSET " + offset + " ROWS ";
                        CmdStr += " FETCH NEXT " + fetch + " ROWS ONLY ";
                        CmdStr = CmdStr ?? "";
                        break;
                    default:
                        CmdStr = "";
                        CmdStr += " SELECT Row_number() over(order by nt.mabn) stt, ";
                        CmdStr += "   CASE WHEN Row_Number() OVER(ORDER BY nt.mabn) % 2 = 0 THEN 2 ELSE 1 END as odd, ";
                        CmdStr += "   nt.mabn, nt.maba, bn.holot || ' ' || bn.ten as hoten, bn.ngaysinh, ";
                        CmdStr += "   dk.tuoi || CASE WHEN COALESCE(dk.dvttuoi, 0) = 1 THEN 'T' ";
                        CmdStr += "                   WHEN COALESCE(dk.dvttuoi, 0) = 2 THEN 'Th' ";
                        CmdStr += "                   WHEN COALESCE(dk.dvttuoi, 0) = 3 THEN  'Ng' ";
                        CmdStr += "                   ELSE '' END as tuoi, ";
                        CmdStr += "   CASE WHEN COALESCE(bn.gioitinh, 0) = 0 THEN 'Nữ ' ";
                        CmdStr += "        WHEN COALESCE(bn.gioitinh, 0) = 1 THEN 'Nam' ";
                        CmdStr += "        ELSE 'Chưa xác định' END as gioitinh, ";
                        CmdStr += "   nt.maicd, nt.kqcdoan, nt.tinhtrangbn,";
                        CmdStr += "   bn.maxa, hu.tenhuyen || ', ' || ti.tentinh as tinh, ";
                        CmdStr += "   nt.ngaydkchuyen as ngaychuyen, ";
                        CmdStr += "   nt.makhoaden, dv.tendv, nt.magiuong_tb as sogiuong, nt.thongbao";
                        CmdStr += " FROM current.bnnoitru nt ";
                        CmdStr += "      LEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
                        CmdStr += "      LEFT JOIN current.psdangky dk ON nt.mabn = dk.mabn AND nt.maba = dk.maba ";
                        CmdStr += "      LEFT JOIN current.dmxa xa ON bn.maxa = xa.maxa ";
                        CmdStr += "      LEFT JOIN current.dmhuyen hu ON xa.mahuyen = hu.mahuyen ";
                        CmdStr += "      LEFT JOIN current.dmtinh ti ON hu.matinh = ti.matinh ";
                        CmdStr += "      LEFT JOIN current.dmdonvi dv ON nt.makhoaden = dv.madv ";
                        CmdStr += " WHERE COALESCE(nt.namvien, 0) = 1 ";
                        CmdStr += "       AND COALESCE(nt.ravien, 0) = 0 ";
                        CmdStr += "       AND nt.madv = '" + EscapeSql(pmakhoa) + "' ";
                        CmdStr += " ORDER BY nt.mabn, nt.maba ";
                        CmdStr += " OFFSET " + offset + " ROWS ";
                        CmdStr += " FETCH NEXT " + fetch + " ROWS ONLY ";
                        CmdStr = CmdStr ?? "";
                        break;
                }
                // The rows, ordering and paging are the same as getShowCC for the same arguments;
                // only the two output differences above apply.
                dtable = GetTable(CmdStr);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtable;
        }
        #endregion
        #region Chuyển sản (13/5/2017)

        /// <summary>
        /// Hiển thị biểu mẫu mổ sản
        /// </summary>
        /// <returns></returns>
        public DataTable GetShowSP(string pBenhVien, string pMaKhoa, string pHienThi, int offset, int fetch, int pLoaiPhong)
        {
            DataTable dtTableResult;
            string CmdStr = "";            
            try
            {
                #region Chia trường hợp theo mã bệnh viện
                // Only "92118" has its own handling, and within it pLoaiPhong 1 takes a different
                // query from every other value. All other codes use default. pHienThi must be a
                // list ToIntegerList accepts, such as "0,1" or "(1)"; otherwise the method throws
                // before any SQL runs.
                switch (pBenhVien)
                {
                    case "92118":
                        if (pLoaiPhong == 1)//Buồng Nội
                        {
                            // The outer query numbers and pages the union as one set. stt and
                            // chanle follow giosinh across both parts, and then offset and fetch
                            // apply, so offset 0 with fetch 20 returns the first 20 rows by
                            // giosinh, whichever part they came from.
                            CmdStr += " SELECT Row_number() over(order by giosinh) stt, * , ";
                            CmdStr += " case when  Row_Number() OVER(ORDER BY giosinh) % 2 = 0 then 2 else 1 end as chanle ";
                            CmdStr += " FROM ( ";
                            #region Bé
                            // This part reads bnnoitru rows of the department that have no ttcon
                            // row pointing at them through mabnme||mabame. Null, '' and 0
                            // placeholders fill cannang, gioitinh, chieucao, ttbe and conthumay so
                            // its 24 columns line up with the second part, and ttcon 0 marks the
                            // source.
                            CmdStr += "  SELECT nt.mabn, nt.makb, nt.maba, '' as mabacon, bn.holot || ' ' || bn.ten as hoten, ";
                            CmdStr += "   case when coalesce(nt.namsinh,0) = 0 then to_char(bn.ngaysinh,'yyyy') else to_char(bn.ngaysinh,'yyyy') end as namsinh, ";
                            CmdStr += "    ti.tentinh as diachi, nt.maicd, ";
                            CmdStr += "    nt.kqcdoan as chandoan, pt.mabs, ";
                            CmdStr += "    case when COALESCE(bs.loai,'') = '1' Then 'BS. ' ";
                            CmdStr += "    		when COALESCE(bs.loai,'') = '2' Then 'ĐD. '";
                            CmdStr += "           when COALESCE(bs.loai,'') = '3' Then 'HS. ' else '' end || ";
                            CmdStr += "    bs.ten  as ptvien, ";
                            CmdStr += "    bs.holot || ' ' || bs.ten as tenbs, ";
                            // giosinh in this part is the operation time pt.ngaypt, so the shared
                            // ordering mixes operation times from here with ttcon.ngaysinh from
                            // the other part.
                            CmdStr += "   pt.ngaypt as giosinh, pt.ngaykt, pt.chuyenkhoa, pt.ttsaupt, COALESCE(pt.hienthi,0) as hienthi, ";
                            CmdStr += "   null as cannang, '' as gioitinh, 0 as chieucao, '' as ttbe, 0 as conthumay, 0 as ttcon, pt.chuyenkhoa ";
                            CmdStr += "   FROM  current.bnnoitru  nt ";
                            CmdStr += "    LEFT JOIN  current.dmbenhnhan  bn on nt.mabn = bn.mabn ";
                            CmdStr += "    LEFT JOIN current.dsphauthuat pt on nt.mabn = pt.mabn and nt.maba = pt.maba ";
                            CmdStr += "    LEFT JOIN  current.dmnhanvien  bs on pt.mabs = bs.manv ";
                            CmdStr += "    LEFT JOIN  current.dmxa  xa on bn.maxa = xa.maxa ";
                            CmdStr += "    LEFT JOIN  current.dmhuyen  hu on xa.mahuyen = hu.mahuyen ";
                            CmdStr += "    LEFT JOIN  current.dmtinh  ti on hu.matinh = ti.matinh ";
                            CmdStr += "   WHERE nt.namvien = 1 ";
                            CmdStr += "    AND nt.ravien = 0 ";
                            // The hienthi list applies to the coalesced dsphauthuat value, so
                            // including 0 keeps patients with no operation row, while "(1)" drops
                            // them.
                            CmdStr += "    AND coalesce(pt.hienthi,0) IN " + ToIntegerList(pHienThi);
                            CmdStr += "    AND COALESCE(nt.mabn,'')||COALESCE(nt.maba,'') NOT IN (select mabnme||mabame from current.ttcon) ";
                            CmdStr += "    AND nt.madv = '" + EscapeSql(pMaKhoa) + "' ";
                            #endregion
                            // UNION ALL keeps duplicates, and its column types are resolved
                            // position by position, so both parts must keep the same column order.
                            CmdStr += " UNION ALL ";
                            #region Mẹ
                            // This part starts from ttcon rows and joins each one to its parent
                            // inpatient through mabnme and mabame. mabacon is the ttcon maba, mabs
                            // comes from nguoidd, and hienthi and ttsaupt come from ttcon, with
                            // ttcon 1 marking the source.
                            CmdStr += "  SELECT nt.mabn, nt.makb, nt.maba, tt.maba as mabacon, bn.holot || ' ' || bn.ten as hoten, ";
                            CmdStr += "  to_char(bn.ngaysinh,'yyyy') as namsinh, ";
                            CmdStr += "  ti.tentinh as diachi, tt.maicd, ";
                            CmdStr += "  nt.kqcdoan as chandoan, tt.nguoidd as mabs , ";
                            CmdStr += "    case when COALESCE(bs.loai,'') = '1' Then 'BS. ' ";
                            CmdStr += "    		when COALESCE(bs.loai,'') = '2' Then 'ĐD. '";
                            CmdStr += "           when COALESCE(bs.loai,'') = '3' Then 'HS. ' else '' end || ";
                            CmdStr += "    bs.ten  as ptvien, ";
                            CmdStr += "    bs.holot || ' ' || bs.ten as tenbs, ";
                            // ngaykt repeats the ttcon birth time so this column is filled in both
                            // parts.
                            CmdStr += "  tt.ngaysinh as giosinh, tt.ngaysinh as ngaykt, '' chuyenkhoa, tt.sksp as ttsaupt, COALESCE(tt.hienthi,0) as hienthi, ";
                            CmdStr += "  tt.cannang, ";
                            CmdStr += "  case when coalesce(tt.gioitinh,0) = 0 then 'Nữ ' else 'Nam' end as gioitinh, tt.chieucao, tt.suckhoe as ttbe, tt.conthumay, 1 as ttcon, '' as chuyenkhoa ";
                            CmdStr += "   FROM  current.ttcon tt ";
                            CmdStr += "    LEFT JOIN current.bnnoitru  nt on tt.mabnme = nt.mabn and tt.mabame = nt.maba ";
                            CmdStr += "    LEFT JOIN  current.dmbenhnhan  bn on nt.mabn = bn.mabn ";
                            CmdStr += "    LEFT JOIN current.dsphauthuat pt on nt.mabn = pt.mabn and nt.maba = pt.maba ";
                            CmdStr += "    LEFT JOIN  current.dmnhanvien  bs on tt.nguoidd = bs.manv ";
                            CmdStr += "    LEFT JOIN  current.dmxa  xa on bn.maxa = xa.maxa ";
                            CmdStr += "    LEFT JOIN  current.dmhuyen  hu on xa.mahuyen = hu.mahuyen ";
                            CmdStr += "    LEFT JOIN  current.dmtinh  ti on hu.matinh = ti.matinh ";
                            CmdStr += "   WHERE nt.namvien = 1 ";
                            CmdStr += "    AND nt.ravien = 0 ";
                            CmdStr += "    AND nt.madv = '" + EscapeSql(pMaKhoa) + "' ";
                            // Only ttcon rows with loaitt 0 (or NULL) are kept, and they are
                            // filtered by their own hienthi against the same list as the first
                            // part.
                            CmdStr += "    AND COALESCE(tt.loaitt,0) = 0 ";
                            CmdStr += "    AND COALESCE(tt.hienthi,0) IN " + ToIntegerList(pHienThi);
                            CmdStr += "    ) as pttam ";
                            #endregion
                            CmdStr += "  ORDER BY giosinh ";
                            CmdStr += " OFFSET " + offset + " ROWS ";
                            CmdStr += " FETCH NEXT " + fetch + " ROWS ONLY ";
                            // Each branch ends in break because C# does not allow falling through
                            // into default.
                            break;//Thoát case 92118 và đi đến phần hiện thị lấy bên dưới
                        }
                        else//Các buồng khác
                        {
                            // For other room types, only ttcon rows are read, numbered and paged
                            // directly by birth time, with no union. dsphauthuat is joined but
                            // none of its columns are selected, so a parent with two dsphauthuat
                            // rows repeats each of its ttcon rows.
                            CmdStr += " SELECT Row_number() over(order by tt.ngaysinh) stt, nt.mabn, nt.makb, nt.maba, tt.maba as mabacon, bn.holot || ' ' || bn.ten as hoten, ";
                            CmdStr += "  ti.tentinh as diachi, to_char(bn.ngaysinh,'yyyy') as namsinh,  ";
                            CmdStr += "  nt.kqcdoan as chandoan, ";
                            CmdStr += "  tt.ngaysinh as giosinh, tt.ngaysinh as ngaykt, tt.sksp as ttsaupt, tt.cannang, ";
                            CmdStr += "  case when coalesce(tt.gioitinh,0) = 0 then 'Nữ ' else 'Nam' end as gioitinh, tt.chieucao, tt.suckhoe as ttbe, tt.conthumay, ";
                            CmdStr += "  COALESCE(tt.hienthi,0) as hienthi, 1 as ttcon, ";
                            CmdStr += "  tt.nguoidd as mabs , ";
                            CmdStr += "    case when COALESCE(bs.loai,'') = '1' Then 'BS. ' ";
                            CmdStr += "    		when COALESCE(bs.loai,'') = '2' Then 'ĐD. '";
                            CmdStr += "           when COALESCE(bs.loai,'') = '3' Then 'HS. ' else '' end || ";
                            CmdStr += "    bs.ten  as ptvien, ";
                            CmdStr += "    bs.holot || ' ' || bs.ten as tenbs, ";
                            CmdStr += "    case when  Row_Number() OVER(ORDER BY tt.ngaysinh) % 2 = 0 then 2 else 1 end as chanle ";
                            CmdStr += "  FROM  current.ttcon tt ";
                            CmdStr += "   LEFT JOIN current.bnnoitru  nt on tt.mabnme = nt.mabn and tt.mabame = nt.maba ";
                            CmdStr += "   LEFT JOIN  current.dmbenhnhan  bn on nt.mabn = bn.mabn ";
                            CmdStr += "   LEFT JOIN current.dsphauthuat pt on nt.mabn = pt.mabn and nt.maba = pt.maba ";
                            CmdStr += "   LEFT JOIN  current.dmnhanvien  bs on tt.nguoidd = bs.manv ";
                            CmdStr += "   LEFT JOIN  current.dmxa  xa on bn.maxa = xa.maxa ";
                            CmdStr += "   LEFT JOIN  current.dmhuyen  hu on xa.mahuyen = hu.mahuyen ";
                            CmdStr += "   LEFT JOIN  current.dmtinh  ti on hu.matinh = ti.matinh ";
                            CmdStr += "  WHERE nt.namvien = 1 ";
                            CmdStr += "   AND nt.ravien = 0 ";
                            CmdStr += "   AND nt.madv = '" + EscapeSql(pMaKhoa) + "' ";
                            CmdStr += "   AND COALESCE(tt.loaitt,0) = 0 ";
                            // UpdateSanPhu's four-argument overload writes ttcon.hienthi, so it
                            // controls which children pass this filter.
                            CmdStr += "   AND COALESCE(tt.hienthi,0) IN " + ToIntegerList(pHienThi);
                            CmdStr += "  ORDER BY giosinh ";
                            CmdStr += "  OFFSET " + offset + " ROWS ";
                            CmdStr += "  FETCH NEXT " + fetch + " ROWS ONLY ";
                            break;
                        }
                    default:
                        // Same source as the other-rooms branch but without the ngaykt and ttcon
                        // columns, and sorted by tt.ngaysinh directly instead of by the giosinh
                        // alias.
                        CmdStr += " SELECT Row_number() over(order by tt.ngaysinh) stt, nt.mabn, nt.makb, nt.maba, tt.maba as mabacon, bn.holot || ' ' || bn.ten as hoten, ";
                        CmdStr += "  ti.tentinh as diachi, to_char(bn.ngaysinh,'yyyy') as namsinh,  ";
                        CmdStr += "  nt.kqcdoan as chandoan, ";
                        CmdStr += "  tt.ngaysinh as giosinh, tt.sksp as ttsaupt, tt.cannang, ";
                        CmdStr += "  case when coalesce(tt.gioitinh,0) = 0 then 'Nữ ' else 'Nam' end as gioitinh, tt.chieucao, tt.suckhoe as ttbe, tt.conthumay, ";
                        CmdStr += "  COALESCE(tt.hienthi,0) as hienthi, ";
                        CmdStr += "  tt.nguoidd as mabs , ";
                        CmdStr += "    case when COALESCE(bs.loai,'') = '1' Then 'BS. ' ";
                        CmdStr += "    		when COALESCE(bs.loai,'') = '2' Then 'ĐD. '";
                        CmdStr += "           when COALESCE(bs.loai,'') = '3' Then 'HS. ' else '' end || ";
                        CmdStr += "    bs.ten  as ptvien, ";
                        CmdStr += "    bs.holot || ' ' || bs.ten as tenbs, ";
                        CmdStr += "  case when  Row_Number() OVER(ORDER BY tt.ngaysinh) % 2 = 0 then 2 else 1 end as chanle ";
                        CmdStr += "  FROM  current.ttcon tt ";
                        CmdStr += "   LEFT JOIN current.bnnoitru  nt on tt.mabnme = nt.mabn and tt.mabame = nt.maba ";
                        CmdStr += "   LEFT JOIN  current.dmbenhnhan  bn on nt.mabn = bn.mabn ";
                        CmdStr += "   LEFT JOIN current.dsphauthuat pt on nt.mabn = pt.mabn and nt.maba = pt.maba ";
                        CmdStr += "   LEFT JOIN  current.dmnhanvien  bs on tt.nguoidd = bs.manv ";
                        CmdStr += "   LEFT JOIN  current.dmxa  xa on bn.maxa = xa.maxa ";
                        CmdStr += "   LEFT JOIN  current.dmhuyen  hu on xa.mahuyen = hu.mahuyen ";
                        CmdStr += "   LEFT JOIN  current.dmtinh  ti on hu.matinh = ti.matinh ";
                        CmdStr += "  WHERE nt.namvien = 1 ";
                        CmdStr += "   AND nt.ravien = 0 ";
                        CmdStr += "   AND nt.madv = '" + EscapeSql(pMaKhoa) + "' ";
                        CmdStr += "   AND COALESCE(tt.loaitt,0) = 0 ";
                        CmdStr += "   AND COALESCE(tt.hienthi,0) IN " + ToIntegerList(pHienThi);
                        CmdStr += "  ORDER BY tt.ngaysinh ";
                        CmdStr += " OFFSET " + offset + " ROWS ";
                        CmdStr += " FETCH NEXT " + fetch + " ROWS ONLY ";                        
                        break;
                }
                #endregion
                // Returns inside the try. Exceptions from ToIntegerList or GetTable reach the
                // catch and are rethrown.
                dtTableResult = GetTable(CmdStr);
                return dtTableResult;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Load thông tin phẫu thuật hiển thị 6/28/2017
        /// </summary>
        /// <returns></returns>
        public DataTable GetShowSP_DS(string pMaKhoa)
        {
            string CmdStr = "";
            DataTable dtable;

            try
            {
                // Lists loai 3 rows, reading birth details from dsphauthuat columns giosinh,
                // cannang, gioitinh and ttbe, which are the values InsertSanPhu and the
                // nine-argument UpdateSanPhu write. gioitinh is returned as stored, with no label
                // mapping.
                CmdStr += " SELECT Row_number() over(order by pt.maba) stt, nt.mabn, nt.makb, nt.maba, bn.holot || ' ' || bn.ten as hoten, ";
                CmdStr += " to_char(bn.ngaysinh,'yyyy') as namsinh, ";
                CmdStr += " hu.tenhuyen || ' - ' || ti.tentinh as diachi, ";
                // Same chandoan rule as GetDataFormPT: kqcdoanp is appended after a slash only
                // when it is non-empty.
                CmdStr += " case when coalesce(nt.kqcdoanp,'') != '' then nt.kqcdoan || '/' || nt.kqcdoanp else nt.kqcdoan end as chandoan, ";                
                CmdStr += " pt.giosinh, pt.ttsaupt, pt.cannang, pt.gioitinh, pt.ttbe, ";
                CmdStr += " COALESCE(pt.hienthi,0) as hienthi,  ";
                CmdStr += " pt.mabs,";
                CmdStr += "    case when COALESCE(bs.loai,'') = '1' Then 'BS. ' ";
                CmdStr += "    		when COALESCE(bs.loai,'') = '2' Then 'ĐD. '";
                CmdStr += "           when COALESCE(bs.loai,'') = '3' Then 'HS. ' else '' end || ";
                CmdStr += "    bs.ten  as ptvien, ";
                CmdStr += " case when  Row_Number() OVER(ORDER BY pt.maba) % 2 = 0 then 2 else 1 end as chanle ";
                CmdStr += " FROM  current.bnnoitru  nt  ";
                CmdStr += "  LEFT JOIN  current.dmbenhnhan  bn on nt.mabn = bn.mabn ";
                CmdStr += "  LEFT JOIN current.dsphauthuat pt on nt.mabn = pt.mabn and nt.maba = pt.maba  ";
                CmdStr += "  LEFT JOIN  current.dmnhanvien  bs on pt.mabs = bs.manv ";
                CmdStr += "  LEFT JOIN  current.dmxa  xa on bn.maxa = xa.maxa ";
                CmdStr += "  LEFT JOIN  current.dmhuyen  hu on xa.mahuyen = hu.mahuyen ";
                CmdStr += "  LEFT JOIN  current.dmtinh  ti on hu.matinh = ti.matinh ";
                CmdStr += " WHERE nt.namvien = 1  ";
                CmdStr +="  AND nt.ravien = 0  ";
                CmdStr += "  AND coalesce(pt.hienthi,0) = 1 ";
                // Like the other list methods, only patients whose operation row has hienthi 1 and
                // the same madv appear.
                CmdStr += "  AND COALESCE(pt.loai,0) = 3 ";
                CmdStr += "  AND nt.madv = '" + EscapeSql(pMaKhoa) + "' ";
                CmdStr += "  AND pt.madv = '" + EscapeSql(pMaKhoa) + "' ";
                CmdStr += " ORder by stt, nt.maba, bn.ten ";
                dtable = GetTable(CmdStr);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtable;
        }

        /// <summary>
        /// Insert Sản
        /// </summary>        
        public void InsertSanPhu(string pMaBN, string pMaBA, object pGioSinh, string pTinhTrangSP,
            string pCanNang, string pGioiTinh, string pTinhTrangSS, string pMaBS, int pHienThi, int pLoai,string pMaDV)
        {
            trans = bsConn.BeginTransaction();
            try
            {
                // cannang and gioitinh arrive as strings and are declared Varchar, whereas
                // InsertSoSinh sends cannang to the same table as Integer.
                string[] cols = { "mabn", "maba", "giosinh", "ttsaupt", "cannang", "gioitinh", "ttbe", "mabs", "hienthi", "loai", "madv" };
                NpgsqlDbType[] typs = { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, 
                                        NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,
                                        NpgsqlDbType.Integer,NpgsqlDbType.Integer, NpgsqlDbType.Varchar};
                object[] vals = { pMaBN, pMaBA, pGioSinh, pTinhTrangSP, pCanNang, pGioiTinh, pTinhTrangSS, pMaBS, pHienThi, pLoai, pMaDV };
                // A single insert, with no psdangky update, unlike InsertSoSinh.
                PgInsert(cols, typs, "current.dsphauthuat", vals, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Update Sản
        /// </summary>        //MaBN , MaBA , MaBS ,
        public void UpdateSanPhu(string pMaBN, string pMaBA, int pHienThi,string pSKSP)
        {
            trans = bsConn.BeginTransaction();
            try
            {
                // Updates ttcon, not dsphauthuat. The wheres list names mabnme and mabame, the
                // columns through which GetShowSP joins ttcon rows to their parent's mabn and
                // maba. GetShowSP reads the written hienthi and sksp back as hienthi and ttsaupt.
                string[] wheres = { "mabnme", "mabame" };
                string[] cols = { "mabnme", "mabame","hienthi","sksp"};
                NpgsqlDbType[] typs = { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,NpgsqlDbType.Integer,NpgsqlDbType.Varchar };
                object[] vals = { pMaBN, pMaBA, pHienThi,pSKSP};
                // The key values pMaBN and pMaBA are also at the head of vals, matching mabnme and
                // mabame at the head of cols.
                PgUpdate("current.ttcon", wheres, cols, typs, vals, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }
        /// <summary>
        /// Update Sản
        /// </summary>        
        public void UpdateSanPhu(string pMaBN, string pMaBA, object pGioSinh, string pTinhTrangSP,
            string pCanNang, string pGioiTinh, string pTinhTrangSS, string pMaBS, int pHienThi)
        {
            trans = bsConn.BeginTransaction();
            try
            {
                // Counterpart of InsertSanPhu on dsphauthuat, keyed by mabn and maba. loai and
                // madv are not in the list, so they keep their inserted values.
                string[] wheres = { "mabn", "maba" };
                string[] cols = { "mabn", "maba", "giosinh", "ttsaupt", "cannang", "gioitinh", "ttbe", "mabs", "hienthi" };
                NpgsqlDbType[] typs = { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, 
                                        NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,
                                        NpgsqlDbType.Integer};
                object[] vals = { pMaBN, pMaBA, pGioSinh, pTinhTrangSP, pCanNang, pGioiTinh, pTinhTrangSS, pMaBS, pHienThi };
                PgUpdate("current.dsphauthuat", wheres, cols, typs, vals, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }
        #endregion

        #region Show Phẫu thuật bên VP BH ( 25/5/2017 )
        /// <summary>
        /// Lấy thông tin phẫu thuật bên bảo hiểm
        /// </summary>
        /// <returns></returns>
        public DataTable GetFixPhauThuat(string pThangKT, string pNamKT)
        {
            string CmdStr = "";
            DataTable dtable;

            try
            {
                // Reads current.phauthuat, a different table from dsphauthuat, for one closing
                // month and year, naming each service from dmcls. hoten holds the patient name,
                // then ' - Bệnh án : ', then maba, so the record number shows inside one text
                // field.
                CmdStr += " select pt.mabn, pt.maba, pt.makb, pt.macls, ls.tencls, pt.ngaygiobd, pt.ngaygiokt, ";
                CmdStr += " pt.thangkt, pt.namkt, pt.id, bn.holot || ' ' || bn.ten || ' - Bệnh án : ' || pt.maba   as hoten, bn.ngaysinh, ";
                CmdStr += " case when COALESCE(bn.gioitinh,0) = 0 then 'Nữ ' else 'Nam' end as gioitinh, ls.kho ";
                CmdStr += " from current.phauthuat pt ";
                CmdStr += " 	left join current.dmcls ls on ls.macls = pt.macls ";
                CmdStr += "     left join current.dmbenhnhan bn on pt.mabn = bn.mabn  ";
                CmdStr += " where pt.thangkt = '" + EscapeSql(pThangKT) + "'";
                CmdStr += " 	AND pt.namkt = '" + EscapeSql(pNamKT) + "' ";
                // Rows with a NULL or empty id or maba are skipped. Only services whose dmcls.kho
                // is 'TT' or 'PT' are kept, so rows with no dmcls match fail this test.
                CmdStr += " 	AND COALESCE(id,'') != '' ";
                CmdStr += "     AND COALESCE(maba,'') != '' ";
                CmdStr += "     AND COALESCE(ls.kho,'') IN ('TT', 'PT') ";
                // Ordered by start time, with no paging.
                CmdStr += " ORDER BY pt.ngaygiobd ";
                dtable = GetTable(CmdStr);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtable;
        }

        /// <summary>
        /// Update Phẫu thuật
        /// </summary>       
        public void UpdateFixPhauThuat(string pId, string pMaBN, string pMaBA, string pMaCLS, string pThangKt, string pNamKT, object pNgayBD, object pNgayKT)
        {
            trans = bsConn.BeginTransaction();
            try
            {
                // Four key columns (id, mabn, maba, macls) are all repeated at the head of cols,
                // so those four values must be the row's existing ones. The call writes thangkt,
                // namkt and both timestamps.
                string[] wheres = { "id", "mabn", "maba", "macls" };
                string[] cols = { "id", "mabn", "maba", "macls", "thangkt", "namkt", "ngaygiobd", "ngaygiokt" };
                NpgsqlDbType[] typs = { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                                        NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Timestamp };
                object[] vals = { pId, pMaBN, pMaBA, pMaCLS, pThangKt, pNamKT, pNgayBD, pNgayKT };
                // pNgayBD and pNgayKT are typed object and declared Timestamp, so they must be
                // values Npgsql can send as timestamps.
                PgUpdate("current.phauthuat", wheres, cols, typs, vals, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }
        #endregion

        #region Danh muc tuong trinh phau thuat
        /// <summary>
        /// Returns the whole dmtuongtrinhpt list ordered by its code, with no filter. This is the
        /// table InsTuongTrinhPT, UpdTuongTrinhPT and DelTuongTrinhPT write.
        /// </summary>
        public DataTable GetTuongTrinhPT()
        {
            string CmdStr = "";
            DataTable dtable;

            try
            {
                CmdStr += " select mattpt, tenttpt, noidung ";
                CmdStr += " from current.dmtuongtrinhpt ";
                CmdStr += " ORDER BY mattpt ";
                dtable = GetTable(CmdStr);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtable;
        }

        /// <summary>
        /// Insert Tuong trinh phau thuat
        /// </summary>        
        public void InsTuongTrinhPT(string pMaTTPT, string pTenTTPT, string pNoidung)
        {
            trans = bsConn.BeginTransaction();
            try
            {
                // All three columns are text, including the code mattpt, which UpdTuongTrinhPT and
                // DelTuongTrinhPT later use as the key.
                string[] cols = { "mattpt", "tenttpt", "noidung" };
                NpgsqlDbType[] typs = { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                object[] vals = { pMaTTPT, pTenTTPT, pNoidung };
                PgInsert(cols, typs, "current.dmtuongtrinhpt", vals, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }
        /// <summary>
        /// Update tuong trinh phau thuat
        /// </summary>        //MaBN , MaBA , MaBS ,
        public void UpdTuongTrinhPT(string pMaTTPT, string pTenTTPT, string pNoidung)
        {
            trans = bsConn.BeginTransaction();
            try
            {
                // mattpt alone is the key, and it appears in both wheres and cols, so pMaTTPT must
                // be an existing code for the update to reach a row.
                string[] wheres = { "mattpt" };
                string[] cols = { "mattpt", "tenttpt", "noidung" };
                NpgsqlDbType[] typs = { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                object[] vals = { pMaTTPT, pTenTTPT, pNoidung };

                PgUpdate("current.dmtuongtrinhpt", wheres, cols, typs, vals, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Removes dmtuongtrinhpt rows through PgDelete with mattpt as the only key. wheres, typs
        /// and vals each hold one entry, and the delete is committed at once or rolled back on
        /// error.
        /// </summary>
        public void DelTuongTrinhPT(string pMaTTPT)
        {
            trans = bsConn.BeginTransaction();
            try
            {
                string[] wheres = { "mattpt" };
                NpgsqlDbType[] typs = { NpgsqlDbType.Varchar };
                object[] vals = { pMaTTPT };

                // Unlike PgUpdate, PgDelete takes no column list, only the key names with their
                // types and values.
                PgDelete("current.dmtuongtrinhpt", wheres, typs, vals, trans);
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
