/*
 * Reads and writes two kinds of per-patient rows in PostgreSQL through Npgsql: single rows in a
 * care table, and header rows in an infusion table whose item lines sit in a matching detail table
 * joined on id, mabn, maba and makb. Every method first passes strThang to
 * oCheckLogIn.CheckKetChuyen and uses the tbl_c_ table names when it returns false and the tbl_s_
 * names otherwise. All commands run on the shared connection bsConn. Writes to the infusion detail
 * table go through Add_TruyenDichCT and Del_TruyenDichCT, which the header insert and update call
 * after writing the header. Reads hide soft-deleted rows by treating a null xoa as 0.
 */
using System;
using System.Text;

using Npgsql;
using System.Data;
using System.Windows.Forms;




using LibraryApp;




namespace DataAccess.Adapter
{
    public partial class ThongTinBenhNhanAdapter : PgFunctions
    {
        #region Cham Soc
        /// <summary>
        /// Inserts one care row keyed by mabn, maba, makb and idchamsoc. It returns true after the
        /// insert runs, and any database error is thrown back to the caller.
        /// </summary>
        public bool InsertDienBien(string pMaBN, string pMaBA, string pMaKB, string pMaNV, DateTime pNgay,
            decimal pMach, string pHuyetAp, decimal pNhietDo, decimal pNhipTho,
            decimal pChieuCao, decimal pCanNang, string pMaICD, string pKQCDoan, string pMaICDP, string pKQCDoanP, string pDienBien,
            string pMaDV, string pBuong, string pSoGiuong, string pIDChamSoc, string pYLenh)
        {
            StringBuilder cmdSQL;
            string table = "";
            // The table name is chosen again on every call from the current strThang. It is pasted
            // into the SQL text, while all column values go in as bound parameters.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                table = oTableName.tbl_c_chamsoc;
            }
            else
            {
                table = oTableName.tbl_s_chamsoc;
            }
            try
            {
                cmdSQL = new StringBuilder("insert into " + table + "(mabn,maba, makb, manv, ngaykcb, mach,huyetap,nhietdo,nhiptho, chieucao, cannang,  maicd,kqcdoan,maicdp,kqcdoanp, ylenh, dienbien, madv, buong, sogiuong, idchamsoc) ");
                cmdSQL.Append(" values (:mabn, :maba, :makb, :manv, :ngaykcb, :mach,:huyetap,:nhietdo,:nhiptho, :chieucao, :cannang, :maicd,:kqcdoan,:maicdp,:kqcdoanp, :ylenh, :dienbien, :madv, :buong, :sogiuong, :idchamsoc)");
                // Parameters are bound by name, so the order of the Add calls does not have to
                // follow the column list in the statement.
                NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL.ToString(), bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":ngaykcb", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgay;
                cmd.Parameters.Add(":mach", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pMach;
                cmd.Parameters.Add(":huyetap", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHuyetAp;
                cmd.Parameters.Add(":nhietdo", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNhietDo;
                cmd.Parameters.Add(":nhiptho", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNhipTho;
                cmd.Parameters.Add(":chieucao", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pChieuCao;
                cmd.Parameters.Add(":cannang", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pCanNang;
                cmd.Parameters.Add(":maicd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICD;
                cmd.Parameters.Add(":kqcdoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKQCDoan;
                cmd.Parameters.Add(":maicdp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICDP;
                cmd.Parameters.Add(":kqcdoanp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKQCDoanP;
                cmd.Parameters.Add(":ylenh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pYLenh;
                cmd.Parameters.Add(":dienbien", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDienBien;
                cmd.Parameters.Add(":madv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaDV;
                cmd.Parameters.Add(":buong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBuong;
                cmd.Parameters.Add(":sogiuong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSoGiuong;
                cmd.Parameters.Add(":idchamsoc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pIDChamSoc;

                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Overwrites the vitals, diagnosis codes, notes, bed, staff and timestamp of the care row
        /// found by maba, mabn, makb and idchamsoc. It returns true once the statement runs,
        /// without checking how many rows matched. A key that matches nothing still returns true.
        /// </summary>
        public bool UpdateDienBien(string pMaBN, string pMaBA, string pMaKB, string pMaNV, DateTime pNgay,
            decimal pMach, string pHuyetAp, decimal pNhietDo, decimal pNhipTho,
            decimal pChieuCao, decimal pCanNang, string pMaICD, string pKQCDoan, string pMaICDP, string pKQCDoanP, string pDienBien,
            string pMaDV, string pBuong, string pSoGiuong, string pIDChamSoc, string pYLenh)
        {
            StringBuilder cmdSQL;
            string table = "";
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                table = oTableName.tbl_c_chamsoc;
            }
            else
            {
                table = oTableName.tbl_s_chamsoc;
            }
            try
            {
                // The SET list leaves out the key columns, so those key columns cannot be changed
                // through this method.
                cmdSQL = new StringBuilder("UPDATE " + table + " SET ");
                cmdSQL.Append("        mach = :mach,");
                cmdSQL.Append("        huyetap = :huyetap,");
                cmdSQL.Append("       nhiptho = :nhiptho,");
                cmdSQL.Append("       nhietdo = :nhietdo,");
                cmdSQL.Append("       chieucao = :chieucao,");
                cmdSQL.Append("       cannang = :cannang,");
                cmdSQL.Append("       ngaykcb  = :ngaykcb,");
                cmdSQL.Append("       ylenh = :ylenh, ");
                cmdSQL.Append("       dienbien = :dienbien, ");
                cmdSQL.Append("       buong = :buong, ");
                cmdSQL.Append("       sogiuong = :sogiuong, ");
                cmdSQL.Append("       maicd = :maicd, ");
                cmdSQL.Append("       kqcdoan = :kqcdoan, ");
                cmdSQL.Append("       maicdp = :maicdp, ");
                cmdSQL.Append("       kqcdoanp = :kqcdoanp, ");
                cmdSQL.Append("       manv = :manv ");
                // The WHERE clause has no xoa filter, so a soft-deleted care row with the same key
                // is updated too.
                cmdSQL.Append(" WHERE maba = :maba ");
                cmdSQL.Append("         AND mabn = :mabn");
                cmdSQL.Append("        AND makb = :makb");
                cmdSQL.Append("        AND idchamsoc = :idchamsoc ");

                NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL.ToString(), bsConn);

                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":mach", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pMach;
                cmd.Parameters.Add(":huyetap", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHuyetAp;
                cmd.Parameters.Add(":nhiptho", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNhipTho;
                cmd.Parameters.Add(":nhietdo", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNhietDo;
                cmd.Parameters.Add(":chieucao", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pChieuCao;
                cmd.Parameters.Add(":cannang", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pCanNang;
                cmd.Parameters.Add(":ngaykcb", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgay;
                cmd.Parameters.Add(":ylenh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pYLenh;
                cmd.Parameters.Add(":dienbien", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDienBien;
                cmd.Parameters.Add(":buong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBuong;
                cmd.Parameters.Add(":sogiuong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSoGiuong;
                cmd.Parameters.Add(":maicd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICD;
                cmd.Parameters.Add(":kqcdoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKQCDoan;
                cmd.Parameters.Add(":maicdp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICDP;
                cmd.Parameters.Add(":kqcdoanp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKQCDoanP;
                cmd.Parameters.Add(":idchamsoc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pIDChamSoc;
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns the care rows of one record for printing, oldest first. Each row carries the
        /// date and the time as separate text columns (dd/MM/yyyy and HH24:MI), the note, the order
        /// text, the staff name and the staff signature.
        /// </summary>
        public DataTable GetPhieuInChamSoc(string pMaBN, string pMaBA, string pMaKB)
        {
            string sql;
            string TChamSoc = "";
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                TChamSoc = oTableName.tbl_c_chamsoc;
            else
                TChamSoc = oTableName.tbl_s_chamsoc;
            string TNhanVien = oTableName.tbl_dmnhanvien;
            // The LEFT OUTER JOIN keeps a care row even when its manv has no staff match, in which
            // case nhanvien and chuky are null. In PostgreSQL, || with a null operand gives null,
            // so a missing holot or ten also makes nhanvien null.
            sql = "SELECT cast(to_char(ngaykcb, 'dd/MM/yyyy') as varchar) as ngay, cast(to_char(ngaykcb, 'HH24:MI') as varchar) as gio, cs.idchamsoc, " +
                " cs.dienbien,  ylenh,   " +
                "  nv.holot ||' '|| nv.ten as nhanvien, nv.chuky " +
                " FROM " + TChamSoc + " cs " +
                " LEFT OUTER JOIN " + TNhanVien + " nv ON cs.manv = nv.manv " +
                " WHERE mabn = :mabn AND maba = :maba AND makb = :makb AND COALESCE(cs.xoa,0) = 0 " +
                " ORDER BY ngaykcb ";

            NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
            // A null key is sent as an empty string rather than SQL NULL, so the query then
            // matches only rows whose stored key is empty.
            cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN ?? "";
            cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA ?? "";
            cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB ?? "";
            DataTable dt = new DataTable();
            new NpgsqlDataAdapter(cmd).Fill(dt);
            return dt;
        }
        #endregion
        #region Truyen dich
        /// <summary>
        /// Returns the infusion header rows of one record with every header column. It adds the
        /// names of the staff in mabs and mayt, a formatted day and start and end times for
        /// display, and a yyyyMMdd sort key.
        /// </summary>
        public DataTable GetTruyenDich(string pMaBN, string pMaBA, string pMaKB)
        {
            string sql;
            string TTruyenDich = "";
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                TTruyenDich = oTableName.tbl_c_truyendich;
            else
                TTruyenDich = oTableName.tbl_s_truyendich;
            string TNhanVien = oTableName.tbl_dmnhanvien;
            string TThuoc = oTableName.tbl_dmthuoc;
            // ngaysx is a fixed-width yyyyMMdd string, so sorting it as text gives calendar order,
            // and giobdin (HH24:mi:ss) does the same within a day. In to_char, mi means minutes
            // and MM means month. The deleted-row filter calls a database function current.isnull
            // instead of COALESCE, so that function has to exist in the database for this query to
            // run.
            sql = "SELECT td.* , nv.holot ||' '|| nv.ten as tenbs, nv1.holot ||' '|| nv1.ten as tenyt, " +
                "       cast(to_char(td.ngayth, 'dd/MM/yyyy') as varchar) as ngaythin, " +
                "       cast(to_char(td.giobd, 'HH24:mi:ss') as varchar) as giobdin, cast(to_char(td.giokt, 'HH24:mi:ss') as varchar) as gioktin, " +
                "       Cast(To_char(td.ngayth, 'yyyyMMdd') AS VARCHAR) AS ngaysx " +
                " FROM " + TTruyenDich + " td " +
                " LEFT OUTER JOIN " + TNhanVien + " nv ON td.mabs = nv.manv " +
                " LEFT OUTER JOIN " + TNhanVien + " nv1 ON td.mayt = nv1.manv " +
                " WHERE mabn = :mabn AND maba = :maba AND makb = :makb " +
                "       AND current.isnull(td.xoa,0) = 0 " +
                " ORDER BY ngaysx, giobdin ";

            NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN ?? "";
            cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA ?? "";
            cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB ?? "";
            DataTable dt = new DataTable();
            new NpgsqlDataAdapter(cmd).Fill(dt);
            return dt;
        }
        /// <summary>
        /// Returns the detail lines of one infusion header, chosen by its id. Each line carries the
        /// item name and unit looked up by mahh. A line whose mahh is not in the catalogue still
        /// comes back, with null tenhh and dvt.
        /// </summary>
        public DataTable GetTruyenDichChiTiet(string pMaBN, string pMaBA, string pMaKB, string pID)
        {
            string sql;
            string CTTruyenDich = "";
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                CTTruyenDich = oTableName.tbl_c_truyendichct;
            else
                CTTruyenDich = oTableName.tbl_s_truyendichct;
            string TNhanVien = oTableName.tbl_dmnhanvien;
            string TThuoc = oTableName.tbl_dmthuoc;          
            // The result is not ordered, so callers get the lines in whatever order the database
            // returns them.
            sql = "SELECT td.* , " +
                "         dm.tenhh, dm.dvt " +
                " FROM " + CTTruyenDich + " td " +
                " LEFT OUTER JOIN " + TThuoc + " dm ON td.mahh = dm.mahh " +
                " WHERE mabn = :mabn AND maba = :maba AND makb = :makb and id = :id " +
                "       AND current.isnull(td.xoa,0) = 0 ";

            NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN ?? "";
            cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA ?? "";
            cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB ?? "";
            cmd.Parameters.Add(":id", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pID ?? "";
            DataTable dt = new DataTable();
            new NpgsqlDataAdapter(cmd).Fill(dt);
            return dt;
        }

        /// <summary>
        /// Same lookup as GetTruyenDichChiTiet but for every header of the record, ordered by id so
        /// that lines of the same infusion come out together.
        /// </summary>
        public DataTable GetTruyenDichChiTietALL(string pMaBN, string pMaBA, string pMaKB)
        {
            string sql;
            string CTTruyenDich = "";
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                CTTruyenDich = oTableName.tbl_c_truyendichct;
            else
                CTTruyenDich = oTableName.tbl_s_truyendichct;
            string TNhanVien = oTableName.tbl_dmnhanvien;
            string TThuoc = oTableName.tbl_dmthuoc;
            sql = "SELECT td.* , " +
                "         dm.tenhh, dm.dvt " +
                " FROM " + CTTruyenDich + " td " +
                " LEFT OUTER JOIN " + TThuoc + " dm ON td.mahh = dm.mahh " +
                " WHERE mabn = :mabn AND maba = :maba AND makb = :makb " +
                "       AND current.isnull(td.xoa,0) = 0 " +
                " ORDER BY id ";

            NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN ?? "";
            cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA ?? "";
            cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB ?? "";
            DataTable dt = new DataTable();
            new NpgsqlDataAdapter(cmd).Fill(dt);
            return dt;
        }
        /// <summary>
        /// Returns one infusion flattened for printing, with one result row per live detail line
        /// and the header fields repeated on each.
        /// </summary>
        public DataTable GetTruyenDichIn(string pMaBN, string pMaBA, string pMaKB, string pID)
        {
            string sql;
            string TTruyenDich = "";
            string CTTruyenDich = "";
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                TTruyenDich = oTableName.tbl_c_truyendich;
                CTTruyenDich = oTableName.tbl_c_truyendichct;
            }
            else
            {
                TTruyenDich = oTableName.tbl_s_truyendich;
                CTTruyenDich = oTableName.tbl_s_truyendichct;
            }
            string TNhanVien = oTableName.tbl_dmnhanvien;
            string TThuoc = oTableName.tbl_dmthuoc;
            // The ON clause and the WHERE clause both test coalesce(ct.xoa,0). For a header with
            // no live lines the join yields a null ct, coalesce turns that null into 0, and the
            // header still comes back as a single row with null item columns. For a header with
            // two live lines and one deleted line, the result has two rows.
            sql = "SELECT td.id, td.mabn, td.maba, td.makb, td.ngayth, td.tocdo, td.maba, td.mayt, td.madv, td.giobd, td.giokt ," +
                "       nv.holot ||' '|| nv.ten as tenbs, nv1.holot ||' '|| nv1.ten as tenyt, " +
                "       cast(to_char(td.ngayth, 'dd/MM/yyyy') as varchar) as ngaythin, " +
                "       cast(to_char(td.giobd, 'HH24:mi:ss') as varchar) as giobdin, cast(to_char(td.giokt, 'HH24:mi:ss') as varchar) as gioktin, " +
                "       ct.mahh, hh.tenhh, hh.dvt, ct.solo, ct.soluong " +
                " FROM " + TTruyenDich + " td " +
                " LEFT OUTER JOIN " + TNhanVien + " nv ON td.mabs = nv.manv " +
                " LEFT OUTER JOIN " + TNhanVien + " nv1 ON td.mayt = nv1.manv " +
                " LEFT OUTER JOIN " + CTTruyenDich + " ct ON td.id = ct.id and td.mabn = ct.mabn and td.maba = ct.maba and td.makb = ct.makb AND coalesce(td.xoa,0) = 0 AND coalesce(ct.xoa,0) = 0" +
                " LEFT OUTER JOIN " + TThuoc + " hh ON ct.mahh = hh.mahh " +
                " WHERE td.mabn = :mabn AND td.maba = :maba AND td.makb = :makb and td.id = :id " +
                "       AND coalesce(td.xoa,0) = 0 AND coalesce(ct.xoa,0) = 0 ";

            NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN ?? "";
            cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA ?? "";
            cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB ?? "";
            cmd.Parameters.Add(":id", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pID ?? "";
            DataTable dt = new DataTable();
            new NpgsqlDataAdapter(cmd).Fill(dt);
            return dt;
        }
        /// <summary>
        /// Flattens every live infusion of the record in the same way as GetTruyenDichIn, ordered
        /// by day and then start time.
        /// </summary>
        public DataTable GetTruyenDichInALL(string pMaBN, string pMaBA, string pMaKB)
        {
            string sql;
            string TTruyenDich = "";
            string CTTruyenDich = "";
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                TTruyenDich = oTableName.tbl_c_truyendich;
                CTTruyenDich = oTableName.tbl_c_truyendichct;
            }
            else
            {
                TTruyenDich = oTableName.tbl_s_truyendich;
                CTTruyenDich = oTableName.tbl_s_truyendichct;
            }
            string TNhanVien = oTableName.tbl_dmnhanvien;
            string TThuoc = oTableName.tbl_dmthuoc;
            // Rows that belong to the same header share the same ngaysx and giobdin, so the ORDER
            // BY sets no order among the lines within one infusion.
            sql = " SELECT td.id, td.mabn, td.maba, td.makb, td.ngayth, td.tocdo, td.maba, td.mayt, td.madv, td.giobd, td.giokt ," +
                "       nv.holot ||' '|| nv.ten as tenbs, nv1.holot ||' '|| nv1.ten as tenyt, " +
                "       cast(to_char(td.ngayth, 'dd/MM/yyyy') as varchar) as ngaythin, " +
                "       cast(to_char(td.giobd, 'HH24:mi:ss') as varchar) as giobdin, cast(to_char(td.giokt, 'HH24:mi:ss') as varchar) as gioktin, " +
                "       Cast(To_char(td.ngayth, 'yyyyMMdd') AS VARCHAR) AS ngaysx, " +
                "       ct.mahh, hh.tenhh, hh.dvt, ct.solo, ct.soluong " +
                " FROM " + TTruyenDich + " td " +
                " LEFT OUTER JOIN " + TNhanVien + " nv ON td.mabs = nv.manv " +
                " LEFT OUTER JOIN " + TNhanVien + " nv1 ON td.mayt = nv1.manv " +
                " LEFT OUTER JOIN " + CTTruyenDich + " ct ON td.id = ct.id and td.mabn = ct.mabn and td.maba = ct.maba and td.makb = ct.makb AND coalesce(td.xoa,0) = 0 AND coalesce(ct.xoa,0) = 0" +
                " LEFT OUTER JOIN " + TThuoc + " hh ON ct.mahh = hh.mahh " +
                " WHERE td.mabn = :mabn AND td.maba = :maba AND td.makb = :makb" +
                "       AND coalesce(td.xoa,0) = 0 AND coalesce(ct.xoa,0) = 0 " +
                " ORDER BY ngaysx, giobdin ";
            NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN ?? "";
            cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA ?? "";
            cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB ?? "";
            DataTable dt = new DataTable();
            new NpgsqlDataAdapter(cmd).Fill(dt);
            return dt;
        }
        /// <summary>
        /// Inserts one infusion header and then one detail line for each row of pChiTiet, all under
        /// the same pID. pChiTiet must have columns mahh, solo and soluong. An empty table leaves a
        /// header with no lines. Returns true when every insert has run.
        /// </summary>
        public bool InsertTruyenDich(string pID, string pMaBN, string pMaBA, string pMaKB, string pMaBS, string pMaYT, DateTime pNgay, double pTocDo, DateTime pGioBD, DateTime pGioKT,
            string pMaDV, string pTaiKhoan, string pTenMay, DataTable pChiTiet)
        {
            StringBuilder cmdSQL;
            string TruyenDich = "", CTTruyenDich = "";
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                TruyenDich = oTableName.tbl_c_truyendich;
                CTTruyenDich = oTableName.tbl_c_truyendichct;
            }
            else
            {
                TruyenDich = oTableName.tbl_s_truyendich;
                CTTruyenDich = oTableName.tbl_s_truyendichct;
            }
            try
            {
                // thangkt and namkt record the month string that was current when the row was
                // written.
                cmdSQL = new StringBuilder("insert into " + TruyenDich + "(id, mabn, makb, maba, ngayth, tocdo, giobd, giokt, mabs, mayt, madv, taikhoan, tenmay, thangkt, namkt) ");
                cmdSQL.Append(" values (:id, :mabn, :makb, :maba, :ngayth, :tocdo, :giobd, :giokt, :mabs, :mayt, :madv, :taikhoan, :tenmay, :thangkt, :namkt)");
                NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL.ToString(), bsConn);
                cmd.Parameters.Add(":id", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pID;
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":ngayth", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgay;
                cmd.Parameters.Add(":tocdo", NpgsqlTypes.NpgsqlDbType.Double).Value = pTocDo;
                cmd.Parameters.Add(":giobd", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pGioBD;
                cmd.Parameters.Add(":giokt", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pGioKT;
                cmd.Parameters.Add(":mabs", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBS;
                cmd.Parameters.Add(":mayt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaYT;
                cmd.Parameters.Add(":madv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaDV;
                cmd.Parameters.Add(":taikhoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTaiKhoan;
                cmd.Parameters.Add(":tenmay", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTenMay;
                // strThang must hold at least seven characters after trimming. The month is read
                // from positions 0 to 1 and the year from positions 3 to 6, so a value shaped like
                // MM/yyyy splits into its two parts. A shorter string makes Substring throw
                // ArgumentOutOfRangeException before the header is inserted.
                cmd.Parameters.Add(":thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang.Trim().Substring(0, 2);
                cmd.Parameters.Add(":namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang.Trim().Substring(3, 4);
                cmd.ExecuteNonQuery();
                // The header is inserted before the lines. The method opens no transaction of its
                // own, so if a line fails here, the header and any lines already written are not
                // undone by this code.
                foreach (DataRow row in pChiTiet.Rows)
                {
                    Add_TruyenDichCT(pID, pMaBN, pMaBA, pMaKB, pMaBS, pMaYT, pNgay, row["mahh"]?.ToString() ?? "", row["solo"]?.ToString() ?? "", Convert.ToDouble(row["soluong"]), pMaDV, pTaiKhoan, pTenMay);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Inserts a single infusion detail line. It takes the header's id, key, staff and date so
        /// the line can be joined back to its header. It works out the table pair from strThang by
        /// itself rather than being told by its caller.
        /// </summary>
        public void Add_TruyenDichCT(string pID, string pMaBN, string pMaBA, string pMaKB, string pMaBS, string pMaYT, DateTime pNgay,
            string pMaHH, string pSoLo, double pSoLuong,
            string pMaDV, string pTaiKhoan, string pTenMay)
        {
            StringBuilder cmdSQL;
            string TruyenDich = "";
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                TruyenDich = oTableName.tbl_c_truyendichct;
            }
            else
            {
                TruyenDich = oTableName.tbl_s_truyendichct;
            }
            // The detail row stores the header date in ngayth but has no speed or time columns.
            // Those stay on the header row only.
            cmdSQL = new StringBuilder("insert into " + TruyenDich + "(id, mabn, makb, maba, ngayth, mahh, solo, soluong, mabs, mayt, madv, taikhoan, tenmay, thangkt, namkt) ");
            cmdSQL.Append(" values (:id, :mabn, :makb, :maba, :ngayth, :mahh, :solo, :soluong, :mabs, :mayt, :madv, :taikhoan, :tenmay, :thangkt, :namkt)");
            NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL.ToString(), bsConn);
            cmd.Parameters.Add(":id", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pID;
            cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
            cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
            cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
            cmd.Parameters.Add(":ngayth", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgay;
            cmd.Parameters.Add(":mahh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHH;
            cmd.Parameters.Add(":solo", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSoLo;
            cmd.Parameters.Add(":soluong", NpgsqlTypes.NpgsqlDbType.Double).Value = pSoLuong;
            cmd.Parameters.Add(":mabs", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBS;
            cmd.Parameters.Add(":mayt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaYT;
            cmd.Parameters.Add(":madv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaDV;
            cmd.Parameters.Add(":taikhoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTaiKhoan;
            cmd.Parameters.Add(":tenmay", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTenMay;
            cmd.Parameters.Add(":thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang.Trim().Substring(0, 2);
            cmd.Parameters.Add(":namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang.Trim().Substring(3, 4);
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Soft-deletes every detail line of one infusion id by setting xoa to 1 and stamping
        /// ngayxoa with the current local time. The account and machine columns are overwritten
        /// with those of the user doing the delete.
        /// </summary>
        private void Del_TruyenDichCT(string pID, string pMaBN, string pMaBA, string pMaKB, string pTaiKhoan, string pTenMay)
        {
            StringBuilder cmdSQL;
            string CTTruyenDich = !oCheckLogIn.CheckKetChuyen(strThang) ? oTableName.tbl_c_truyendichct : oTableName.tbl_s_truyendichct;
            try
            {
                // The WHERE clause has no xoa filter, so lines that were already deleted get their
                // ngayxoa, taikhoan and tenmay stamped again.
                cmdSQL = new StringBuilder("UPDATE " + CTTruyenDich + " SET ");
                cmdSQL.Append("        xoa = 1,");
                cmdSQL.Append("        ngayxoa = :ngay,");
                cmdSQL.Append("       taikhoan = :taikhoan, ");
                cmdSQL.Append("        tenmay = :tenmay ");
                cmdSQL.Append(" WHERE maba = :maba ");
                cmdSQL.Append("         AND mabn = :mabn");
                cmdSQL.Append("        AND makb = :makb");
                cmdSQL.Append("        AND id = :id ");

                NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL.ToString(), bsConn);

                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":id", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pID;
                cmd.Parameters.Add(":tenmay", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTenMay;
                cmd.Parameters.Add(":taikhoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTaiKhoan;
                cmd.Parameters.Add(":ngay", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = DateTime.Now;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Errors are shown in a message box and not rethrown, so the caller carries on as
                // though the delete succeeded.
                MsgBoxAdv.Error("Lỗi khi xóa dữ liệu !", ex);
            }
        }
        /// <summary>
        /// Rewrites an infusion header and replaces its detail lines. The lines are not edited in
        /// place: all existing lines for pID are soft-deleted and the rows of pChiTiet are inserted
        /// fresh. Returns true once this sequence finishes.
        /// </summary>
        public bool UpdateTruyenDich(string pID, string pMaBN, string pMaBA, string pMaKB, string pMaBS, string pMaYT, DateTime pNgay, double pTocDo, DateTime pGioBD, DateTime pGioKT,
            string pMaDV, string pTaiKhoan, string pTenMay, DataTable pChiTiet)
        {
            StringBuilder cmdSQL;
            string TruyenDich = "", CTTruyenDich = "";
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                TruyenDich = oTableName.tbl_c_truyendich;
                CTTruyenDich = oTableName.tbl_c_truyendichct;
            }
            else
            {
                TruyenDich = oTableName.tbl_s_truyendich;
                CTTruyenDich = oTableName.tbl_s_truyendichct;
            }
            try
            {
                // thangkt and namkt are overwritten with the current strThang, so after an update
                // they show the month of the last edit.
                cmdSQL = new StringBuilder("UPDATE " + TruyenDich + " SET ");
                cmdSQL.Append("        ngayth = :ngayth,");
                cmdSQL.Append("        tocdo = :tocdo,");
                cmdSQL.Append("       giobd = :giobd,");
                cmdSQL.Append("       giokt  = :giokt,");
                cmdSQL.Append("       mabs = :mabs, ");
                cmdSQL.Append("        mayt = :mayt, ");
                cmdSQL.Append("        madv = :madv,");
                cmdSQL.Append("       thangkt = :thangkt,");
                cmdSQL.Append("       namkt = :namkt,");
                cmdSQL.Append("       taikhoan = :taikhoan,");
                cmdSQL.Append("       tenmay = :tenmay ");
                cmdSQL.Append("WHERE maba = :maba ");
                cmdSQL.Append("         AND mabn = :mabn");
                cmdSQL.Append("        AND makb = :makb");
                cmdSQL.Append("        AND id = :id");
                // A header whose xoa is 1 is left unchanged. Even so, because the affected-row
                // count is not checked, the line replacement below still runs for that id.
                cmdSQL.Append("        AND COALESCE(xoa,0) != 1 ");

                NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL.ToString(), bsConn);
                cmd.Parameters.Add(":id", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pID;
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":ngayth", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgay;
                cmd.Parameters.Add(":tocdo", NpgsqlTypes.NpgsqlDbType.Double).Value = pTocDo;
                cmd.Parameters.Add(":giobd", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pGioBD;
                cmd.Parameters.Add(":giokt", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pGioKT;
                cmd.Parameters.Add(":mabs", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBS;
                cmd.Parameters.Add(":mayt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaYT;
                cmd.Parameters.Add(":madv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaDV;
                cmd.Parameters.Add(":taikhoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTaiKhoan;
                cmd.Parameters.Add(":tenmay", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTenMay;
                cmd.Parameters.Add(":thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang.Trim().Substring(0, 2);
                cmd.Parameters.Add(":namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang.Trim().Substring(3, 4);
                cmd.ExecuteNonQuery();

                // The delete has to come before the re-insert. Del_TruyenDichCT matches every line
                // with this id, so running it after Add_TruyenDichCT would mark the new lines as
                // deleted too.
                Del_TruyenDichCT(pID, pMaBN, pMaBA, pMaKB, pTaiKhoan, pTenMay);
                // Each new line gets the same conversions as in InsertTruyenDich. An empty
                // pChiTiet leaves the header with no live lines.
                foreach (DataRow row in pChiTiet.Rows)
                {
                    Add_TruyenDichCT(pID, pMaBN, pMaBA, pMaKB, pMaBS, pMaYT, pNgay, row["mahh"]?.ToString() ?? "", row["solo"]?.ToString() ?? "", Convert.ToDouble(row["soluong"]), pMaDV, pTaiKhoan, pTenMay);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}
