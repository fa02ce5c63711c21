/*
 * Reads and writes patient-record rows in PostgreSQL through Npgsql, every query being keyed by
 * mabn, maba and makb, with an id for single rows. Most methods first call
 * oCheckLogIn.CheckKetChuyen(strThang) and use the "c" table set when it returns false and the "s"
 * set otherwise, while the PHCN methods always use fixed tables in the current schema. Writes run
 * parameterized commands on the shared bsConn connection. Reads build SQL text with escaped inline
 * literals and hand it to GetTable or GetOneRow. Deletes are soft: they set xoa = 1 plus a
 * deletion time, and the readers skip rows whose xoa is not 0.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DataAccess.Entity;
using Npgsql;
using System.Collections;

namespace DataAccess.Adapter
{
    public partial class ThongTinBenhNhanAdapter : PgFunctions
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal, e.g. O'Hara
        /// becomes O''Hara. Null becomes the empty string, so a null key compares as = '' rather
        /// than IS NULL and matches only rows holding an empty string.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Soft-deletes one record in two tables, the header table first and then the detail table,
        /// both matched by the same id and patient keys. The two UPDATEs are separate commands, and
        /// the method either returns true or throws.
        /// </summary>
        public bool XoaTruyenDich(string pID, string pMaBN, string pMaBA, string pMaKB, DateTime pNgay, string pTaiKhoan, string pTenMay)
        {
            string sql, tbl_ct, tbl_th;
            // The same strThang check decides both tables, so the header and detail updates always
            // land in the same table set.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                tbl_th = oTableName.tbl_c_truyendich;
                tbl_ct = oTableName.tbl_c_truyendichct;
            }
            else
            {
                tbl_th = oTableName.tbl_s_truyendich;
                tbl_ct = oTableName.tbl_s_truyendichct;
            }
            try
            {
                // There is no xoa condition, so deleting an already-deleted row again overwrites
                // ngayxoa, taikhoan and tenmay. The affected-row count is ignored, so a key that
                // matches nothing still returns true.
                sql = "UPDATE " + tbl_th + " SET        xoa = 1,        ngayxoa = :ngay,       taikhoan = :taikhoan,       tenmay = :tenmay WHERE maba = :maba         AND mabn = :mabn        AND makb = :makb        AND id = :id ";
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(":id", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pID;
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":ngay", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgay;
                cmd.Parameters.Add(":taikhoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTaiKhoan;
                cmd.Parameters.Add(":tenmay", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTenMay;
                cmd.ExecuteNonQuery();

                // Detail rows are matched on the header's id, so every detail row carrying that id
                // and those patient keys is marked, whatever their number.
                string sql1 = "UPDATE " + tbl_ct + " SET        xoa = 1,        ngayxoa = :ngay,       taikhoan = :taikhoan,       tenmay = :tenmay WHERE maba = :maba         AND mabn = :mabn        AND makb = :makb        AND id = :id ";
                NpgsqlCommand cm = new NpgsqlCommand(sql1, bsConn);
                cm.Parameters.Add(":id", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pID;
                cm.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cm.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cm.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cm.Parameters.Add(":ngay", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgay;
                cm.Parameters.Add(":taikhoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTaiKhoan;
                cm.Parameters.Add(":tenmay", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTenMay;
                cm.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                // Rethrows the caught exception, so failures reach the caller rather than turning
                // into a false return.
                throw ex;
            }
        }

        // Bảng tóm tắt bệnh án 15 ngày
        public DataTable GetSoKetDieutri15Ngay(string pMaBN, string pMaBA, string pMaKB)
        {
            string sql, tbl, tbl_nv;
            // The reading side picks the table with the same strThang rule as InsertSoKet15Ngay,
            // UpdateSoKet15Ngay and XoaSoKet15Ngay, so all four see the same rows for a given
            // strThang.
            if (!oCheckLogIn.CheckKetChuyen(strThang)) tbl = oTableName.tbl_c_tongket15; else tbl = oTableName.tbl_s_tongket15;
            tbl_nv = oTableName.tbl_dmnhanvien;
            // The LEFT OUTER JOIN keeps summary rows whose manv has no staff entry. For those
            // rows, or when holot or ten is null, PostgreSQL's || yields a null tennv. The rows
            // come back in no stated order, and deleted rows are filtered through
            // current.isnull(tk.xoa,0) = 0.
            sql = " SELECT tk.*, nv.holot ||' '||nv.ten as tennv " +
                  " FROM " + tbl + " tk " +
                  " LEFT OUTER JOIN " + tbl_nv + " nv ON tk.manv = nv.manv " +
                  " WHERE mabn ='" + EscapeSqlLiteral(pMaBN) + "' AND maba ='" + EscapeSqlLiteral(pMaBA) + "' AND makb ='" + EscapeSqlLiteral(pMaKB) + "'" +
                  "       AND current.isnull(tk.xoa,0) = 0 ";
            return GetTable(sql);
        }

        //Thêm mới số kết điều trị 15 ngày
        public bool InsertSoKet15Ngay(string pID, string pMaBN, string pMaBA, string pMaKB, string pMaBS, DateTime pNgay, string pMaICD, string pKQCDoan,
                                     string pMaICDP, string pKQCDoanP, string pDienBien, string pXetNghiem, string pQTDieuTri, string pDGKetQua, string pHuongDT, string pBuong, string pGiuong, string pMaDV)
        {
            string sql;
            string tbl;
            if (!oCheckLogIn.CheckKetChuyen(strThang)) tbl = oTableName.tbl_c_tongket15; else tbl = oTableName.tbl_s_tongket15;
            try
            {
                // The row is created without an xoa value, so it is whatever the table supplies;
                // the readers only return it if that value passes their xoa = 0 test.
                sql = "insert into " + tbl +
                      "(id, mabn, makb, maba, ngaysk, manv, maicd, kqcdoan, maicdp, kqcdoanp, dienbien, xetnghiem, qtdieutri, dgketqua, huongdieutri, buong, giuong, madv) " +
                      " values (:id, :mabn, :makb, :maba, :ngaysk, :manv, :maicd, :kqcdoan, :maicdp, :kqcdoanp, :dienbien, :xetnghiem, :qtdieutri, :dgketqua, :huongdieutri, :buong, :giuong, :madv)";
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                // Parameters are bound by name, so the order of these Add calls need not follow
                // the column list.
                cmd.Parameters.Add(":id", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pID;
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":ngaysk", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgay;
                // The caller's pMaBS is stored in manv, the column GetSoKetDieutri15Ngay joins to
                // the staff list to produce tennv.
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBS;
                cmd.Parameters.Add(":maicd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICD;
                cmd.Parameters.Add(":kqcdoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKQCDoan;
                cmd.Parameters.Add(":maicdp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICDP;
                cmd.Parameters.Add(":kqcdoanp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKQCDoanP;
                cmd.Parameters.Add(":dienbien", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDienBien;
                cmd.Parameters.Add(":xetnghiem", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pXetNghiem;
                cmd.Parameters.Add(":qtdieutri", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pQTDieuTri;
                cmd.Parameters.Add(":dgketqua", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDGKetQua;
                cmd.Parameters.Add(":huongdieutri", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHuongDT;
                cmd.Parameters.Add(":buong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBuong;
                cmd.Parameters.Add(":giuong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pGiuong;
                cmd.Parameters.Add(":madv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaDV;

                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // Update số kết điều trị 15 ngày
        public bool UpdateSoKet15Ngay(string pID, string pMaBN, string pMaBA, string pMaKB, string pMaBS, DateTime pNgay, string pMaICD, string pKQCDoan,
                                     string pMaICDP, string pKQCDoanP, string pDienBien, string pXetNghiem, string pQTDieuTri, string pDGKetQua, string pHuongDT, string pBuong, string pGiuong, string pMaDV)
        {
            string sql;
            string tbl;
            if (!oCheckLogIn.CheckKetChuyen(strThang)) tbl = oTableName.tbl_c_tongket15; else tbl = oTableName.tbl_s_tongket15;
            try
            {
                // Rewrites every content column but never the key columns. The xoa filter means a
                // soft-deleted summary is left unchanged even though the method still returns
                // true.
                sql = "UPDATE " + tbl +
                      " SET        ngaysk = :ngaysk,        maicd = :maicd,       kqcdoan = :kqcdoan,       maicdp = :maicdp,       kqcdoanp = :kqcdoanp,       manv = :manv,       dienbien  = :dienbien,       xetnghiem = :xetnghiem, " +
                      "       qtdieutri = :qtdieutri,        dgketqua = :dgketqua,        huongdieutri = :huongdieutri,        buong  = :buong,        giuong = :giuong,        madv = :madv" +
                      " WHERE maba = :maba         AND mabn = :mabn        AND makb = :makb        AND id = :id        AND current.isnull(xoa,0) = 0 ";
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(":id", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pID;
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":ngaysk", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgay;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBS;
                cmd.Parameters.Add(":maicd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICD;
                cmd.Parameters.Add(":kqcdoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKQCDoan;
                cmd.Parameters.Add(":maicdp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICDP;
                cmd.Parameters.Add(":kqcdoanp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKQCDoanP;
                cmd.Parameters.Add(":dienbien", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDienBien;
                cmd.Parameters.Add(":xetnghiem", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pXetNghiem;
                cmd.Parameters.Add(":qtdieutri", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pQTDieuTri;
                cmd.Parameters.Add(":dgketqua", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDGKetQua;
                cmd.Parameters.Add(":huongdieutri", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHuongDT;
                cmd.Parameters.Add(":buong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBuong;
                cmd.Parameters.Add(":giuong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pGiuong;
                cmd.Parameters.Add(":madv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaDV;

                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // Xóa số kết 15 ngày
        public bool XoaSoKet15Ngay(string pID, string pMaBN, string pMaBA, string pMaKB, DateTime pNgay, string pTaiKhoan, string pTenMay)
        {
            string sql;
            string tbl;
            if (!oCheckLogIn.CheckKetChuyen(strThang)) tbl = oTableName.tbl_c_tongket15; else tbl = oTableName.tbl_s_tongket15;
            try
            {
                // Marks the summary deleted and records when, by which account and on which
                // machine. There is no xoa filter, so a repeat call refreshes those audit columns.
                sql = "UPDATE " + tbl +
                      " SET        xoa = 1,        ngayxoa = :ngay,       taikhoan = :taikhoan,       tenmay = :tenmay" +
                      " WHERE maba = :maba         AND mabn = :mabn        AND makb = :makb        AND id = :id ";

                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(":id", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pID;
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":ngay", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgay;
                cmd.Parameters.Add(":taikhoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTaiKhoan;
                cmd.Parameters.Add(":tenmay", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTenMay;
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //Lấy theo dõi chức năng sống
        public DataTable GetCNSong(string pMaBN, string pMaBA, string pMaKB)
        {
            string sql, tbl, tbl_nv;
            if (!oCheckLogIn.CheckKetChuyen(strThang)) tbl = oTableName.tbl_c_cnsong; else tbl = oTableName.tbl_s_cnsong;
            tbl_nv = oTableName.tbl_dmnhanvien;
            // Sorting on the year, month, day, hour and minute parts gives chronological order to
            // the minute. Two readings at 08:30:10 and 08:30:50 tie, so their relative order is
            // not fixed by this query.
            sql = "SELECT cs.* , nv.holot ||' '|| nv.ten as tennv " +
                  " FROM " + tbl + " cs " +
                  " LEFT OUTER JOIN " + tbl_nv + " nv ON cs.manv = nv.manv " +
                  " WHERE mabn='" + EscapeSqlLiteral(pMaBN) + "' AND maba ='" + EscapeSqlLiteral(pMaBA) + "' AND makb ='" + EscapeSqlLiteral(pMaKB) + "' AND COALESCE(cs.xoa,0) = 0 " +
                  " ORDER BY date_part('year',ngay) ASC, date_part('month',ngay) ASC, date_part('day',ngay) ASC, " +
                  "date_part('hour',ngay) ASC, date_part('minute',ngay) ASC ";
            return GetTable(sql);
        }

        //Thêm mới theo dõi chức năng sống
        public bool InsertCNSong(string pMaBN, string pMaBA, string pMaKB, string pMaNV, DateTime pNgay, decimal pMach, string pHuyetAp,
                                 decimal pNhietDo, decimal pNhipTho, decimal pCanNang, string pMaDV, string pID)
        {
            string sql;
            string tbl;
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                tbl = oTableName.tbl_c_cnsong;
            }
            else
            {
                tbl = oTableName.tbl_s_cnsong;
            }
            try
            {
                // The numeric arguments are C# decimals, which cannot be null, so each insert
                // stores a number in mach, nhietdo, nhiptho and cannang. A caller without a value
                // has to pass some number, such as 0.
                sql = "insert into " + tbl + "(mabn,maba, makb, manv, ngay, mach,huyetap,nhietdo,nhiptho, cannang, madv, id) "+
                       " values (:mabn, :maba, :makb, :manv, :ngay, :mach, :huyetap, :nhietdo, :nhiptho, :cannang, :madv, :id)";
                // Both this insert and UpdateCNSong take pID from the caller, so creating the id
                // is left to the caller, not the database.
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":ngay", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgay;
                cmd.Parameters.Add(":mach", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pMach;
                cmd.Parameters.Add(":huyetap", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHuyetAp;
                cmd.Parameters.Add(":nhietdo", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNhietDo;
                cmd.Parameters.Add(":nhiptho", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNhipTho;
                cmd.Parameters.Add(":cannang", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pCanNang;
                cmd.Parameters.Add(":madv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaDV;
                cmd.Parameters.Add(":id", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pID;

                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // Update Theo dõi chức năng sống
        public bool UpdateCNSong(string pMaBN, string pMaBA, string pMaKB, string pMaNV, DateTime pNgay, decimal pMach, string pHuyetAp,
                                 decimal pNhietDo, decimal pNhipTho, decimal pCanNang, string pMaDV, string pID)
        {
            string sql;
            string tbl;
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                tbl = oTableName.tbl_c_cnsong;
            }
            else
            {
                tbl = oTableName.tbl_s_cnsong;
            }
            try
            {
                // The SET list covers the measurements, ngay and manv. Unlike UpdateSoKet15Ngay,
                // the WHERE has no xoa condition, so a row already marked deleted is still
                // updated.
                sql = "UPDATE " + tbl +
                      " SET        mach = :mach,        huyetap = :huyetap,       nhiptho = :nhiptho,       nhietdo = :nhietdo,       cannang = :cannang," +
                      "       ngay  = :ngay,       manv = :manv " +
                      " WHERE maba = :maba         AND mabn = :mabn        AND makb = :makb        AND id = :id ";
                // The command is bound to bsConn, the connection shared by every method here, so
                // the caller must have it open before calling.
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":ngay", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgay;
                cmd.Parameters.Add(":mach", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pMach;
                cmd.Parameters.Add(":huyetap", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHuyetAp;
                cmd.Parameters.Add(":nhietdo", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNhietDo;
                cmd.Parameters.Add(":nhiptho", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNhipTho;
                cmd.Parameters.Add(":cannang", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pCanNang;
                cmd.Parameters.Add(":madv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaDV;
                cmd.Parameters.Add(":id", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pID;
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // Xóa phiếu theo dõi chức năng sống
        public bool XoaCNSong(string pID, string pMaBN, string pMaBA, string pMaKB, DateTime pNgay, string pTaiKhoan, string pTenMay)
        {
            string sql;
            string tbl;
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                tbl = oTableName.tbl_c_cnsong;
            }
            else
            {
                tbl = oTableName.tbl_s_cnsong;
            }
            try
            {
                // Only xoa and ngayxoa are set here. The account and machine are not written to
                // this table but passed to GhiNhatKy below.
                sql = "UPDATE " + tbl +
                      " SET        xoa = 1,        ngayxoa = :ngay " +
                      " WHERE maba = :maba         AND mabn = :mabn        AND makb = :makb        AND id = :id ";

                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                // AddWithValue takes the Npgsql type from the CLR value, e.g. text for the strings
                // and a timestamp for pNgay. The other delete methods declare these types
                // explicitly.
                cmd.Parameters.AddWithValue(":id", pID);
                cmd.Parameters.AddWithValue(":mabn", pMaBN);
                cmd.Parameters.AddWithValue(":maba", pMaBA);
                cmd.Parameters.AddWithValue(":makb", pMaKB);
                cmd.Parameters.AddWithValue(":ngay", pNgay);
                cmd.ExecuteNonQuery();
                // The log entry is written only after ExecuteNonQuery returns, so a failed update
                // leaves no entry. For mabn A, maba B, makb C and id 7, the detail text reads "A.
                // B . C. ID: 7 Ngày: " followed by pNgay formatted in the current culture.
                LibraryApp.ClsOtherMethods.GhiNhatKy(pTaiKhoan, pTenMay, "Xóa phiếu chức năng sống", pID, "10", 
                                                     pMaBN + ". " + pMaBA + " . " + pMaKB + ". ID: " + pID + " Ngày: " + pNgay.ToString(), "");
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns one row as a Hashtable through GetOneRow, always from the current schema with no
        /// strThang switch. The LEFT JOINs keep the bnnoitru row even when the patient,
        /// registration or room row is missing, leaving those fields null.
        /// </summary>
        public Hashtable getThongTinPHCN(string pMaBN, string pMaBA, string pMaKB)
        {
            string sql = " ";
            sql += " SELECT nt.mabn, nt.maba, nt.makb, bn.holot, bn.ten, bn.ngaysinh, ";
            sql += "        nt.maphong, ph.tenphong, nt.buong, nt.sogiuong, nt.maicd, ";
            // Joins the two diagnosis texts when the second is non-empty. kqcdoan 'A' with
            // kqcdoanp 'B' gives 'A; B', while kqcdoanp null or '' gives just 'A'. A null kqcdoan
            // becomes ''.
            sql += "        CASE WHEN COALESCE(nt.kqcdoanp, '') <> '' THEN ";
            sql += "                COALESCE(nt.kqcdoan, '') || '; ' || COALESCE(nt.kqcdoanp, '') ";
            sql += "             ELSE COALESCE(nt.kqcdoan, '') END as kqcdoan, ";
            // Only gioitinh = 0 maps to 'Nữ ', which keeps a trailing space. Any other value, null
            // included, maps to 'Nam'.
            sql += "            CASE WHEN bn.gioitinh = 0 THEN 'Nữ ' ELSE 'Nam' END as gioitinh, ";
            sql += "       dk.tuoi,  ";
            // dvttuoi 1 becomes a single space, 2 and 3 become the labels shown, and anything
            // else, null included, becomes ''.
            sql += "       CASE WHEN dk.dvttuoi = 1 THEN ' ' ";
            sql += "            WHEN dk.dvttuoi = 2 THEN 'Tháng' ";
            sql += "            WHEN dk.dvttuoi = 3 THEN 'Ngày' ";
            sql += "            ELSE '' END as dvttuoi ";
            sql += " FROM current.bnnoitru nt ";
            sql += "     LEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
            sql += "     LEFT JOIN current.psdangky dk ON nt.mabn = dk.mabn AND nt.maba = dk.maba AND nt.makb = dk.makb ";
            sql += "     LEFT JOIN current.dmphong ph ON nt.maphong = ph.maphong ";
            sql += " WHERE nt.mabn = '" + EscapeSqlLiteral(pMaBN) + "'";
            sql += "       AND nt.maba = '" + EscapeSqlLiteral(pMaBA) + "'";
            sql += "       AND nt.makb = '" + EscapeSqlLiteral(pMaKB) + "' ";
            sql = sql ?? "";
            return GetOneRow(sql);
        }

        /// <summary>
        /// Lists the CLS orders for the stay whose dmcls row has a non-empty maloaipt. Each row
        /// carries the ordering staff name, the phut and mota from the phauthuat row sharing the
        /// order's id (phut defaults to 0), and a single string of the performing staff from
        /// ekippt. manv_th is always the literal ''.
        /// </summary>
        public DataTable getPHCN(string pMaBN, string pMaBA, string pMaKB)
        {
            string sql = "";
            try
            {
                sql = "";
                sql += " SELECT cd.mabn, cd.maba, cd.makb, cd.ngaykcb, cd.ngaycd, cd.macls, ls.tencls, ";
                sql += "     cd.id, cd.idchidinh, cd.madv, ";
                sql += "     cd.manv as manv_cd, nv.holot || ' ' || nv.ten as tennv_cd, ";
                sql += "     pt.ngaygiobd as ngay,  COALESCE(pt.phut, 0) as phut, pt.mota,'' as manv_th, bs.bs_thuchien as tennv_th";
                sql += " FROM current.chidinhcls cd ";
                sql += "     LEFT JOIN current.dmcls ls ON ls.macls = cd.macls ";
                sql += "     LEFT JOIN current.dmnhanvien nv ON cd.manv = nv.manv ";
                sql += "     LEFT JOIN current.phauthuat pt ON cd.id = pt.id ";
                // The derived table groups ekippt rows by id and runs current.sumtext over each
                // name followed by a space, giving one bs_thuchien value per id.
                sql += "     LEFT JOIN ( ";
                sql += "                 SELECT bsth.id as id_ek, current.sumtext(bsth.bs_thuchien || ' ') as bs_thuchien ";
                sql += "                 FROM ( ";
                sql += "                       SELECT ek.id, nv.holot || ' ' || nv.ten as bs_thuchien ";
                sql += "                       FROM current.ekippt ek ";
                sql += "                           LEFT JOIN current.dmnhanvien nv ON ek.manv = nv.manv ";
                sql += "                     ) as bsth ";
                sql += "                 GROUP by bsth.id ";
                sql += "                 ORDER BY bsth.id ";
                sql += "                ) as bs ON cd.id = bs.id_ek ";
                sql += " WHERE cd.mabn = '" + EscapeSqlLiteral(pMaBN) + "' ";
                sql += "         AND cd.maba = '" + EscapeSqlLiteral(pMaBA) + "' ";
                sql += "         AND cd.makb = '" + EscapeSqlLiteral(pMaKB) + "' ";
                sql += "         AND (COALESCE(ls.maloaipt, '') != '') ";
                sql += "         AND COALESCE(cd.xoa, 0) = 0 ";
                sql += "         AND COALESCE(cd.id, '') != '' ";
                // This filter drops every order with no ekippt name. So although bs is LEFT
                // JOINed, an order still needs at least one team entry to appear.
                sql += "         AND COALESCE(bs.bs_thuchien, '') != '' ";
                // ngaygiobd is sorted to the minute, as in GetCNSong. Orders with no phauthuat row
                // have a null date, and PostgreSQL sorts nulls last in ascending order, so they
                // come at the end.
                sql += " ORDER BY  date_part('year', ngaygiobd) ASC, ";
                sql += "           date_part('month', ngaygiobd) ASC, ";
                sql += "           date_part('day', ngaygiobd) ASC, ";
                sql += "           date_part('hour', ngaygiobd) ASC, ";
                sql += "           date_part('minute', ngaygiobd) ASC ";
            }
            catch (Exception)
            {
            }
            // Runs outside the try block, so database errors from GetTable reach the caller.
            return GetTable(sql);
        }

        /// <summary>
        /// Inserts into the fixed current.phcn table with no strThang switch, recording account,
        /// machine, thangkt and namkt as passed. The row's xoa value is left to the table, and the
        /// method returns true or throws.
        /// </summary>
        public Boolean insertPHCN(string pID, string pMaBN, string pMaBA, string pMaKB, string pMaDV, string pMaCLS,
            string pIDChidinh, string pIDDienbien, DateTime pNgay, string pMaNV, decimal pPhut, string pMoTa,
            string pTaiKhoan, string pTenMay, string pThangKT, string pNamKT)
        {
            try
            {
                string sql = "insert into current.phcn(id, mabn, makb, maba, madv, macls, idchidinh,iddienbien, ngay, manv, phut, mota, taikhoan, tenmay, thangkt, namkt) " +
                " values (:id, :mabn, :makb, :maba, :madv, :macls, :idchidinh, :iddienbien, :ngay, :manv, :phut, :mota, :taikhoan, :tenmay, :thangkt, :namkt)";
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue(":id", pID);
                cmd.Parameters.AddWithValue(":mabn", pMaBN);
                cmd.Parameters.AddWithValue(":maba", pMaBA);
                cmd.Parameters.AddWithValue(":makb", pMaKB);
                cmd.Parameters.AddWithValue(":madv", pMaDV);
                cmd.Parameters.AddWithValue(":macls", pMaCLS);
                cmd.Parameters.AddWithValue(":idchidinh", pIDChidinh);
                cmd.Parameters.AddWithValue(":iddienbien", pIDDienbien);
                cmd.Parameters.AddWithValue(":ngay", pNgay);
                cmd.Parameters.AddWithValue(":manv", pMaNV);
                cmd.Parameters.AddWithValue(":phut", pPhut);
                cmd.Parameters.AddWithValue(":mota", pMoTa);
                cmd.Parameters.AddWithValue(":taikhoan", pTaiKhoan);
                cmd.Parameters.AddWithValue(":tenmay", pTenMay);
                cmd.Parameters.AddWithValue(":thangkt", pThangKT);
                cmd.Parameters.AddWithValue(":namkt", pNamKT);
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes to current.phauthuat, not current.phcn. getPHCN reads phut and mota from
        /// phauthuat, so an update here changes what getPHCN returns. The row must also match
        /// macls, and no xoa condition is applied.
        /// </summary>
        public Boolean updatePHCN(string pID, string pMaBN, string pMaBA, string pMaKB, string pMaCLS,
            decimal pPhut, string pMoTa)
        {
            try
            {
                string sql = "";
                sql += " UPDATE current.phauthuat SET ";
                sql += "  phut = :phut, ";
                sql += "  mota = :mota ";
                sql += " WHERE maba = :maba  ";
                sql += "       AND mabn = :mabn ";
                sql += "       AND makb = :makb ";
                sql += "       AND macls = :macls ";
                sql += "       AND id = :id ";

                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                // AddWithValue infers types from the values: pPhut goes as numeric and the strings
                // as text.
                cmd.Parameters.AddWithValue(":mabn", pMaBN);
                cmd.Parameters.AddWithValue(":maba", pMaBA);
                cmd.Parameters.AddWithValue(":makb", pMaKB);
                cmd.Parameters.AddWithValue(":phut", pPhut);
                cmd.Parameters.AddWithValue(":mota", pMoTa);
                cmd.Parameters.AddWithValue(":macls", pMaCLS);
                cmd.Parameters.AddWithValue(":id", pID);
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
