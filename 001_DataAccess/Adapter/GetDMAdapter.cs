/*
 * Reads catalog rows, single values and small tables from PostgreSQL by code, and writes the bed
 * table (dmgiuongbenh) and dosage entries (dmchidinh). Most lookups build a SELECT, usually from a
 * table name held in oTableName. They then pass it to an inherited helper: GetOneRowH gets the key
 * column and code, GetOneRow takes a finished statement, and GetOneValue or GetTable cover scalars
 * and lists. Codes typed into SQL text go through EscapeSql first. All work runs on the one
 * connection taken in the constructor. setMaGiuong drives setNullGiuongBenh and then setGiuongBenh
 * inside a transaction it commits or rolls back.
 */
using System;
using System.Collections;
using System.Data;
using LibraryApp;
using Npgsql;
using NpgsqlTypes;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.Adapter
{
    /// <summary>
    /// Inherits bsConn and the query helpers (GetOneRow, GetOneRowH, GetOneValue, GetTable,
    /// PgInsert, PgDelete) from PgFunctions; every method here depends on bsConn being set by the
    /// constructor.
    /// </summary>
    public class GetDMAdapter : PgFunctions
    {
        /// <summary>
        /// Supplies the table names concatenated after FROM; several queries instead name
        /// schema-qualified tables such as current.dmnhanvien directly.
        /// </summary>
        clsTableName oTableName = new clsTableName();
        #region Authentication

        /// <summary>
        /// Hàm khởi tạo sử dụng kết nối đã tạo trong clsConnection
        /// </summary>
        public GetDMAdapter()
        {
            // Reuses the connection already held in ClsConnection.conn instead of opening a new
            // one, so transactions started by this adapter begin on that shared connection.
            bsConn = ClsConnection.conn;
        }

        #endregion

        #region Datatable Common List
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal: "A'B"
        /// becomes "A''B". A null input stays null, and C# concatenation turns null into empty
        /// text, so a null code compares against ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public object GetLogo()
        {
            // Takes the anh column from the system row whose tents is 'logo'; GetTableLogo below
            // casts the result to byte[].
            string sql = "select anh from " + oTableName.tbl_system + " where tents = 'logo'";
            return GetOneValue(sql);
        }

        /// <summary>
        /// Builds a one-row, one-column table named "logo" holding image bytes, falling back to the
        /// caller's image when the database has no logo.
        /// </summary>
        public DataTable GetTableLogo(Image pImageNone)
        {
            DataTable dt = null;

            dt = new DataTable();
            dt.TableName = "logo";
            object o = GetLogo();
            dt.Columns.Add(new DataColumn("logo", typeof(byte[])));
            byte[] iByte;
            DataRow expdr1 = dt.NewRow();
            // A database NULL arrives as DBNull, whose ToString is "", so both a missing row and a
            // NULL anh fall back to pImageNone.
            if (o == null || o.ToString() == "")
            {
                iByte = ConvertImageToByte(pImageNone);
            }
            else
            {
                // The direct cast requires anh to be a binary column; any other stored type would
                // throw InvalidCastException here.
                iByte = (byte[])o;
            }
            expdr1["logo"] = iByte;
            dt.Rows.Add(expdr1);
            // AcceptChanges marks the new row Unchanged, so the table reports no pending additions
            // to whoever consumes it.
            dt.AcceptChanges();

            return dt;
        }

        /// <summary>
        /// Same shape as GetTableLogo but with no database read: the single "mavach" row always
        /// holds the bytes of the image passed in.
        /// </summary>
        public DataTable GetTableMavach(Image pImageNone)
        {
            DataTable dt = null;

            dt = new DataTable();
            dt.TableName = "mavach";
            dt.Columns.Add(new DataColumn("mavach", typeof(byte[])));
            byte[] iByte;
            DataRow expdr1 = dt.NewRow();
            iByte = ConvertImageToByte(pImageNone);

            expdr1["mavach"] = iByte;
            dt.Rows.Add(expdr1);
            dt.AcceptChanges();

            return dt;
        }

        /// <summary>
        /// Lookups from here to GetChucVu share one pattern: a SELECT with no WHERE clause, plus
        /// the key column name and code handed to GetOneRowH, which applies the filter.
        /// </summary>
        public Hashtable GetNgayThangKT(string pThang)
        {
            string strSql = " select ngaybd, ngaykt, thang";
            strSql += " from " + oTableName.tbl_thangkt;

            return GetOneRowH(strSql, "thang", pThang);

        }
        public Hashtable GetDanToc(string pMaDanToc)
        {
            string strSql = " select madt, tendt";
            strSql += " from " + oTableName.tbl_dmdantoc;

            return GetOneRowH(strSql, "madt", pMaDanToc);

        }
        public Hashtable GetQuocGia(string pMaGQ)
        {
            string strSql = " select maqg, tenqg";
            strSql += " from " + oTableName.tbl_dmquocgia;

            return GetOneRowH(strSql, "maqg", pMaGQ);

        }
        public Hashtable GetTonGiao(string pMa)
        {
            string strSql = " select matg, tentg";
            strSql += " from " + oTableName.tbl_dmtongiao;

            return GetOneRowH(strSql, "matg", pMa);
        }
        public Hashtable GetNgheNghiep(string pMa)
        {
            string strSql = " select manghe, tennghe";
            strSql += " from " + oTableName.tbl_dmnghe;

            return GetOneRowH(strSql, "manghe", pMa);
        }
        public Hashtable GetChucVu(string pMa)
        {
            string strSql = " select macv, tencv";
            strSql += " from " + oTableName.tbl_dmchucvu;

            return GetOneRowH(strSql, "macv", pMa);
        }
        /// <summary>
        /// Unlike the other single-row lookups, this one also returns the bhyt and cothe columns
        /// for the selected object code.
        /// </summary>
        public Hashtable GetDoiTuong(string pMa)
        {
            string strSql = " select madt, tendt, bhyt, cothe";
            strSql += " from " + oTableName.tbl_dmdoituong;

            return GetOneRowH(strSql, "madt", pMa);
        }
        /// <summary>
        /// Returns every madt/tendt pair with no filter, including rows marked in xoa.
        /// </summary>
        public DataTable GetDMDoiTuong()
        {
            string strSql = " select madt, tendt";
            strSql += " from " + oTableName.tbl_dmdoituong;
            return GetTable(strSql);
        }
        /// <summary>
        /// Accepts bhyt values 0, 2 and 3, while GetDoiTuongTreEmBH accepts 1, 2 and 3; a code with
        /// bhyt 2 or 3 is found by both, 0 only here, 1 only there. COALESCE treats a NULL xoa as
        /// 0, so unmarked rows count as not deleted.
        /// </summary>
        public Hashtable GetDoiTuongTreEmTP(string pMa)
        {
            string strSql = " select madt, tendt, bhyt, cothe";
            strSql += " from " + oTableName.tbl_dmdoituong;
            strSql += " where bhyt in (0,2,3) and madt = '" + EscapeSql(pMa) + "' and COALESCE(xoa,0) = 0 ";
            return GetOneRow(strSql);
        }
        public Hashtable GetDoiTuongTreEmBH(string pMa)
        {
            string strSql = " select madt, tendt, bhyt, cothe";
            strSql += " from " + oTableName.tbl_dmdoituong;
            strSql += " where bhyt in (1,2,3) and madt = '" + EscapeSql(pMa) + "' and COALESCE(xoa,0) = 0 ";
            return GetOneRow(strSql);
        }

        //YHCT
        public Hashtable GetICDYHCT(string pMaYHCT, string pMaYHHD)
        {
            // A new empty Hashtable is the starting value; it is replaced by whatever GetOneRow
            // returns.
            Hashtable hashTable = new Hashtable();
            string strSql = "";
            try
            {
                strSql += " SELECT ma_yhct, ten_benh_yhct ";
                strSql += " FROM  current.dmbyt_benhyhct ";
                // COALESCE on both sides lets a NULL ma_yhct or maicd10 match an empty or null
                // code, since a null parameter becomes '' after escaping.
                strSql += " WHERE COALESCE(ma_yhct,'') = '" + EscapeSql(pMaYHCT) + "'";
                strSql += "  AND COALESCE(maicd10,'') = '" + EscapeSql(pMaYHHD) + "'";
                strSql += " ORDER BY  ma_yhct ";
                hashTable = GetOneRow(strSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return hashTable;
        }
        public Hashtable GetICD10(string pMa)
        {
            string strSql = " select maicd, tenviet";
            strSql += " from " + oTableName.tbl_dmicd;

            // The extra condition hides ICD rows whose xoa flag is set; NULL xoa counts as 0.
            return GetOneRowH(strSql, "maicd", pMa, " COALESCE(xoa,0) = 0 ");
        }

        public Hashtable GetBSTruc(string pMa)
        {
            // Builds hoten by joining holot and ten with a space; in PostgreSQL a NULL holot or
            // ten makes the whole hoten NULL.
            string strSql = " select manv, holot ||' '|| ten as hoten";
            strSql += " from " + oTableName.tbl_lichtruc;

            return GetOneRowH(strSql, "manv", pMa);
        }
        /// <summary>
        /// All five filters must hold: duockham and trangthai equal '1', the account is not
        /// 'admin', and macc_hanhnghe_cv2348 is non-empty. A NULL taikhoan becomes '' and so passes
        /// the admin test.
        /// </summary>
        public Hashtable GetNhanVien(string pMa)
        {
            string strSql = " select manv, holot ||' '|| ten as hoten";
            strSql += " from " + oTableName.tbl_dmnhanvien;
            // Starts the WHERE clause directly, unlike the one-argument lookups that leave
            // filtering to GetOneRowH.
            strSql += " WHERE COALESCE(duockham,'') = '1' ";
            strSql += "   AND COALESCE(trangthai,'')  = '1'";
            strSql += "   AND COALESCE(taikhoan,'') != 'admin' ";
            strSql += "   AND COALESCE(macc_hanhnghe_cv2348,'') != '' ";
            strSql += "   AND manv = '" + EscapeSql(pMa) + "' ";
            strSql += "   ";

            return GetOneRow(strSql);
        }

        /// <summary>
        /// When pEkip_PTTT is 1 the staff member must also have a non-empty macc_hanhnghe_cv2348;
        /// any other value accepts any active account other than 'admin' with that manv.
        /// </summary>
        public Hashtable GetNhanVienHoiChan(string pMa, int pEkip_PTTT)
        {
            string strSql = "";
            if (pEkip_PTTT.Equals(1))
            {
                strSql = " select manv, holot ||' '|| ten as hoten";
                strSql += " from " + oTableName.tbl_dmnhanvien;
                strSql += " WHERE COALESCE(trangthai,'')  = '1'";
                strSql += "   AND COALESCE(taikhoan,'') != 'admin' ";
                strSql += "   AND COALESCE(manv,'') = '" + EscapeSql(pMa) + "' ";
                strSql += "   AND COALESCE(macc_hanhnghe_cv2348,'') != '' ";
                strSql += "   ";
            }
            else
            {
                strSql = " select manv, holot ||' '|| ten as hoten";
                strSql += " from " + oTableName.tbl_dmnhanvien;
                strSql += " WHERE COALESCE(trangthai,'')  = '1'";
                strSql += "   AND COALESCE(taikhoan,'') != 'admin' ";
                strSql += "   AND COALESCE(manv,'') = '" + EscapeSql(pMa) + "' ";
                strSql += "   ";
            }

            return GetOneRow(strSql);
        }

        /// <summary>
        /// Joins dmchucvu so the row also carries tencv; the LEFT JOIN keeps staff without a
        /// matching macv, leaving tencv NULL. The caller's condition goes to GetOneRowH along with
        /// the manv key.
        /// </summary>
        public Hashtable GetNhanVien(string pMa, string pDieuKien)
        {
            string sql = "";
            sql += " SELECT nv.manv, nv.holot || ' ' || nv.ten as hoten, cv.tencv ";
            sql += "   FROM current.dmnhanvien nv ";
            sql += "      LEFT OUTER JOIN current.dmchucvu cv ON nv.macv = cv.macv ";
            return GetOneRowH(sql, "manv", pMa, pDieuKien);
        }

        public Hashtable GetBSTruc(string pMa, string pDieuKien)
        {
            string strSql = " select manv, holot ||' '|| ten as hoten";
            strSql += " from " + oTableName.tbl_lichtruc;

            return GetOneRowH(strSql, "manv", pMa, pDieuKien);
        }

        /// <summary>
        /// The three getGiuongBenh overloads all return ma_giuong, diengiai, loai and madv. This
        /// one filters only by bed code via GetOneRowH; the next adds a caller condition; the
        /// four-argument form matches department, bed, patient and record exactly.
        /// </summary>
        public Hashtable getGiuongBenh(string pMaGiuong)
        {
            Hashtable hashTable = new Hashtable();
            string strSql = "";
            try
            {
                strSql += " SELECT ma_giuong, diengiai, loai, madv ";
                strSql += " FROM  " + oTableName.tbl_dmgiuongbenh;
                hashTable = GetOneRowH(strSql, "ma_giuong", pMaGiuong);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return hashTable;
        }

        public Hashtable getGiuongBenh(string pMaGiuong, string pDieuKien)
        {
            Hashtable hashTable = new Hashtable();
            string strSql = "";
            try
            {
                strSql += " SELECT ma_giuong, diengiai, loai, madv ";
                strSql += " FROM  " + oTableName.tbl_dmgiuongbenh;
                // ORDER BY is appended to the caller's condition text, so pDieuKien must be a
                // predicate that can be followed directly by ORDER BY.
                hashTable = GetOneRowH(strSql, "ma_giuong", pMaGiuong, pDieuKien + " ORDER BY  ma_giuong ");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return hashTable;
        }

        public Hashtable getGiuongBenh(string pMaGiuong, string pMaDV, string pMaBN, string pMaBA)
        {
            Hashtable hashTable = new Hashtable();
            string strSql = "";
            try
            {
                strSql += " SELECT ma_giuong, diengiai, loai, madv ";
                strSql += " FROM  " + oTableName.tbl_dmgiuongbenh;
                // Every column is wrapped in COALESCE, so a bed row with NULL mabn or maba matches
                // when the caller passes an empty or null code.
                strSql += " WHERE COALESCE(madv,'') = '" + EscapeSql(pMaDV) + "'";
                strSql += "  AND COALESCE(ma_giuong,'') = '" + EscapeSql(pMaGiuong) + "'";
                strSql += "  AND COALESCE(mabn,'') = '" + EscapeSql(pMaBN) + "'";
                strSql += "  AND COALESCE(maba,'') = '" + EscapeSql(pMaBA) + "'";
                strSql += " ORDER BY  ma_giuong ";
                hashTable = GetOneRow(strSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return hashTable;
        }

        public Hashtable getDMGiuongBenh(string pMadv)
        {
            Hashtable hashTable = new Hashtable();
            string strSql = "";
            try
            {
                strSql += " SELECT ma_giuong, diengiai, loai, madv ";
                strSql += " FROM  " + oTableName.tbl_dmgiuongbenh;
                // LOWER on both sides makes the department match case-insensitive: 'ABC' finds a
                // row stored as 'abc'.
                strSql += " WHERE LOWER(COALESCE(madv,'')) = LOWER('" + EscapeSql(pMadv) + "')";
                // Sorting by ma_giuong puts the lowest bed code of the department first.
                strSql += " ORDER BY  ma_giuong ";
                hashTable = GetOneRow(strSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return hashTable;
        }

        /// <summary>
        /// Looks up an active staff row (trangthai '1') by code with a space-joined full name; the
        /// WHERE clause uses only pMaNV.
        /// </summary>
        public Hashtable getNhanVienNhanEMR(string pMaNV, string pMaDV)
        {
            Hashtable hashTable = new Hashtable();
            string strSql = "";
            try
            {
                strSql += " SELECT manv, holot ||' '|| ten as hoten ";
                strSql += " FROM current.dmnhanvien ";
                strSql += " WHERE COALESCE(manv,'') = '" + EscapeSql(pMaNV) + "'";
                strSql += "  AND COALESCE(trangthai,'') = '1' ";

                hashTable = GetOneRow(strSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return hashTable;
        }

        //Tra ve true neu ma giuogn benh da co nguoi sinh hoat, false neu chua co nguoi sinh hoat
        public bool checkGiuongBenh(string pMaGiuong, string pMaDV, string pMaBN, string pMaBA)
        {
            // The Hashtable counts its entries, so an empty result means no other occupant was
            // found.
            Hashtable hashTable = new Hashtable();
            bool rs = false;
            string strSql = "";
            try
            {
                strSql += " SELECT ma_giuong, diengiai, loai, madv ";
                strSql += " FROM  " + oTableName.tbl_dmgiuongbenh;
                // Same department and bed, but patient and record must both differ from the
                // caller's, and both stored values must be non-empty. For example, a row holding
                // the same mabn with another maba does not count as occupied.
                strSql += " WHERE COALESCE(madv,'') = '" + EscapeSql(pMaDV) + "'";
                strSql += "  AND COALESCE(ma_giuong,'') = '" + EscapeSql(pMaGiuong) + "'";
                strSql += "  AND COALESCE(mabn,'') != '" + EscapeSql(pMaBN) + "'";
                strSql += "  AND COALESCE(maba,'') != '" + EscapeSql(pMaBA) + "'";
                strSql += "  AND COALESCE(mabn,'') != ''";
                strSql += "  AND COALESCE(maba,'') != ''";
                strSql += " ORDER BY  ma_giuong ";
                hashTable = GetOneRow(strSql);
                if (hashTable.Count > 0) rs = true;
                else rs = false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return rs;
        }

        /// <summary>
        /// pRaVien_ChuyenKhoa picks the steps: 0 releases the caller's bed rows and reassigns the
        /// bed, 1 only releases, 2 releases and reassigns with a discharge date. Any other value
        /// runs no statement and commits an empty transaction. Steps run in this order so the
        /// caller's old rows are cleared before the new bed row is written.
        /// </summary>
        public void setMaGiuong(string pMaDV, string pMaGiuong, string pMaBN, string pMaBA, int pRaVien_ChuyenKhoa, string pOMaGiuong, int iMaGiuong, DateTime? pNgayRV)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                switch (pRaVien_ChuyenKhoa)
                {
                    case 0:
                        // When the bed code did not change, an empty old code is passed.
                        // setNullGiuongBenh then skips its search for another occupant and blanks
                        // mabn and maba on the caller's rows before setGiuongBenh writes them back
                        // onto pMaGiuong.
                        setNullGiuongBenh(pMaDV, pMaBN, pMaBA, (pOMaGiuong != pMaGiuong) ? pOMaGiuong : "", trans);
                        setGiuongBenh(pMaDV, pMaGiuong, pMaBN, pMaBA, pRaVien_ChuyenKhoa, iMaGiuong, pNgayRV, trans);
                        break;
                    case 1:
                        setNullGiuongBenh(pMaDV, pMaBN, pMaBA, pOMaGiuong, trans);
                        break;
                    case 2:
                        setNullGiuongBenh(pMaDV, pMaBN, pMaBA, pOMaGiuong, trans);
                        setGiuongBenh(pMaDV, pMaGiuong, pMaBN, pMaBA, pRaVien_ChuyenKhoa, iMaGiuong, pNgayRV, trans);
                        break;
                }

                trans.Commit();
            }
            catch (Exception ex)
            {
                // Any failure in either step rolls back both, then rethrows so the caller still
                // sees the error.
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Rewrites every bed row in pMaDV currently held by this patient and record. If an old bed
        /// code is given and another still-admitted inpatient (ravien 0, namvien 1) sits on it,
        /// that inpatient's codes replace the caller's; otherwise mabn and maba become ''.
        /// </summary>
        private void setNullGiuongBenh(string pMaDV, string pMaBN, string pMaBA, string pOMaGiuong, NpgsqlTransaction pTrans)
        {
            string strSql;
            string sMaBN = "";
            string sMaBA = "";
            try
            {
                if (!string.IsNullOrEmpty(pOMaGiuong))
                {
                    // ORDER BY ngayvv DESC makes the most recently admitted other occupant win.
                    // For example, with B admitted after C on the old bed, the rows are handed to
                    // B.
                    strSql = @"SELECT mabn, maba, ngayvv
                            FROM current.bnnoitru
                            WHERE madv = '" + EscapeSql(pMaDV) + @"' 
                                AND sogiuong = '" + EscapeSql(pOMaGiuong) + @"' 
                                AND ravien = 0
                                AND namvien = 1
                                AND maba != '" + EscapeSql(pMaBA) + @"'
                                AND mabn != '" + EscapeSql(pMaBN) + @"'
                            ORDER BY ngayvv DESC";
                    DataTable dt = NpgsqlHelper.ExecuteDataTable(bsConn, CommandType.Text, strSql);

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // A NULL column comes back as DBNull, whose ToString is "", so a found row
                        // with NULL codes leads to the same blanking as no row.
                        sMaBN = dt.Rows[0]["mabn"]?.ToString() ?? "";
                        sMaBA = dt.Rows[0]["maba"]?.ToString() ?? "";
                    }
                }
                strSql = "";
                // The replacement codes are escaped into the SQL text, while the WHERE values go
                // in as bound Varchar parameters.
                strSql += " UPDATE current.dmgiuongbenh set mabn = '" + EscapeSql(sMaBN) + "', maba = '" + EscapeSql(sMaBA) + "'";
                // The filter does not include the bed code, so if this patient and record hold
                // several bed rows in the department, all of them are rewritten.
                strSql += " WHERE madv = :madv ";
                strSql += "AND mabn = :mabn ";
                strSql += "AND maba = :maba ";
                NpgsqlCommand dbcmd = new NpgsqlCommand(strSql, bsConn);
                dbcmd.Parameters.Add(":madv", NpgsqlDbType.Varchar).Value = pMaDV;
                dbcmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                dbcmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;

                dbcmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes the patient, record and discharge date onto the single row matching department
        /// and bed code, overwriting whatever codes that row held.
        /// </summary>
        private void setGiuongBenh(string pMaDV, string pMaGiuong, string pMaBN, string pMaBA, int pRaVien_ChuyenKhoa, int iMaGiuong, DateTime? pNgayRV, NpgsqlTransaction pTrans)
        {
            string strSql = "";
            try
            {
                strSql = "";
                strSql += " UPDATE current.dmgiuongbenh set mabn = :mabn, maba = :maba, ngayrv = :ngayrv ";
                strSql += " WHERE madv = :madv ";
                strSql += "AND ma_giuong = :ma_giuong ";
                NpgsqlCommand dbcmd = new NpgsqlCommand(strSql, bsConn);
                dbcmd.Parameters.Add(":ma_giuong", NpgsqlDbType.Varchar).Value = pMaGiuong;
                dbcmd.Parameters.Add(":madv", NpgsqlDbType.Varchar).Value = pMaDV;
                dbcmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                dbcmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                // ngayrv receives pNgayRV only when pRaVien_ChuyenKhoa is 2 and iMaGiuong is 2;
                // every other combination stores NULL, including the case-0 path of setMaGiuong.
                if (pRaVien_ChuyenKhoa == 2 && iMaGiuong == 2) dbcmd.Parameters.AddWithValue(":ngayrv", pNgayRV);
                else dbcmd.Parameters.AddWithValue(":ngayrv", DBNull.Value);

                dbcmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The lookups from here to GetTienThai follow the GetOneRowH pattern: select the code and
        /// label columns, and let GetOneRowH filter on the key column. The two-argument overloads
        /// also pass a caller condition.
        /// </summary>
        public Hashtable GetKetQua(string pMa)
        {
            string strSql = " select makq, tenkq, cong ";
            strSql += " from " + oTableName.tbl_dmketqua;

            return GetOneRowH(strSql, "makq", pMa);
        }

        public Hashtable GetPPDT(string pMa)
        {
            string strSql = " select mappdt, diengiai ";
            strSql += " from " + oTableName.tbl_dmppdt;

            return GetOneRowH(strSql, "mappdt", pMa);
        }

        public Hashtable GetXuTri(string pMa)
        {
            string strSql = " select maxt, tenxt ";
            strSql += " from " + oTableName.tbl_dmxutri;

            return GetOneRowH(strSql, "maxt", pMa);
        }

        public Hashtable GetXuTri(string pMa, string pDieuKien)
        {
            // This overload also selects cong, which the one-argument GetXuTri does not.
            string strSql = " select maxt, tenxt, cong ";
            strSql += " from " + oTableName.tbl_dmxutri;

            return GetOneRowH(strSql, "maxt", pMa, pDieuKien);
        }

        public Hashtable GetBenhVien(string pMa)
        {
            string strSql = " select mabv, tenbv ";
            strSql += " from " + oTableName.tbl_dmbenhvien;

            return GetOneRowH(strSql, "mabv", pMa);
        }

        public Hashtable GetBenhVien(string pMa, string pDieuKien)
        {
            string strSql = " select mabv, tenbv ";
            strSql += " from " + oTableName.tbl_dmbenhvien;

            return GetOneRowH(strSql, "mabv", pMa, pDieuKien);
        }

        public Hashtable GetNoiCap(string pMa)
        {
            string strSql = " select manoicap, tennoicap ";
            strSql += " from " + oTableName.tbl_dmnoicapthe;

            return GetOneRowH(strSql, "manoicap", pMa);
        }

        public Hashtable GetNoiCap(string pMa, string pDieuKien)
        {
            string strSql = " select manoicap, tennoicap ";
            strSql += " from " + oTableName.tbl_dmnoicapthe;

            return GetOneRowH(strSql, "manoicap", pMa, pDieuKien);
        }

        public Hashtable GetHSPA(string pMa)
        {
            string strSql = " select mahspa, tenhspa ";
            strSql += " from " + oTableName.tbl_dmhspa;

            return GetOneRowH(strSql, "mahspa", pMa);
        }

        public Hashtable GetLoaiPT(string pMa)
        {
            string strSql = " select maloai, tenloai ";
            strSql += " from " + oTableName.tbl_dmloaipt;

            return GetOneRowH(strSql, "maloai", pMa);
        }
        public Hashtable GetDmLoaiPT(string pMAPT, string pLoai)
        {
            string strSql = " select maloai, tenloai ";
            // Both maloai and loai must match exactly; there is no deleted-row filter.
            strSql += " from " + oTableName.tbl_dmloaipt + " where maloai ='" + EscapeSql(pMAPT) + "' AND loai ='" + EscapeSql(pLoai) + "'";

            return GetOneRow(strSql);
        }
        public Hashtable GetSinhThiet(string pMa)
        {
            string strSql = " select mast, diengiai ";
            strSql += " from " + oTableName.tbl_dmsinhthiet;

            return GetOneRowH(strSql, "mast", pMa);
        }
        public Hashtable GetPPVC(string pMa)
        {
            string strSql = " select mappvc, diengiai ";
            strSql += " from " + oTableName.tbl_dmppvc;

            return GetOneRowH(strSql, "mappvc", pMa);
        }

        /// <summary>
        /// Selects an order for this record and patient whose service has a non-empty maloaipt, is
        /// not deleted, has toacon 0 or 2 (NULL counts as 0), and has an empty id. Sorting by
        /// idchidinh puts the lowest order id first.
        /// </summary>
        public Hashtable GetPhauThuat(string pMaBN, string pMaBA)
        {
            string sql = "";
            Hashtable dt = new Hashtable();
            try
            {
                sql = "";
                sql += " SELECT cd.macls, ls.tencls, cd.idchidinh, cd.ngaykcb ";
                sql += " FROM current.chidinhcls cd ";
                sql += "     LEFT JOIN current.dmcls ls ON ls.macls = cd.macls ";
                sql += "     LEFT JOIN current.dmloaipt lpt ON ls.maloaipt = lpt.maloai ";
                sql += " WHERE cd.maba = '" + EscapeSql(pMaBA) + "' ";
                sql += "         AND cd.mabn = '" + EscapeSql(pMaBN) + "' ";
                sql += "         AND(COALESCE(ls.maloaipt, '') != '') ";
                sql += "         AND COALESCE(cd.xoa, 0) = 0 ";
                sql += "         AND COALESCE(cd.toacon, 0) IN (0, 2) ";
                sql += "         AND COALESCE(cd.id, '') = '' ";
                sql += " ORDER BY  cd.idchidinh ";
                dt = GetOneRow(sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        public Hashtable GetTaiBien(string pMa)
        {
            string strSql = " select matb, tentb ";
            strSql += " from " + oTableName.tbl_dmtaibien;

            return GetOneRowH(strSql, "matb", pMa);
        }

        public Hashtable GetTuVong(string pMa)
        {
            string strSql = " select matgtv, diengiai  ";
            strSql += " from " + oTableName.tbl_dmtgtv;

            return GetOneRowH(strSql, "matgtv", pMa);
        }

        public Hashtable GetLoaiCVPT(string pMa)
        {
            // Returns hsphucap along with the type name for the given loai.
            string strSql = " select loai, tenloai, hsphucap  ";
            strSql += " from " + oTableName.tbl_dmloaicvpt;

            return GetOneRowH(strSql, "loai", pMa);
        }
        public Hashtable GetTTKhiSinh(string pMa)
        {
            string strSql = " select ttkhisinh, diengiai ";
            strSql += " from " + oTableName.tbl_dmttkhisinh;
            return GetOneRowH(strSql, "ttkhisinh", pMa);
        }
        public Hashtable GetNuoiDuong(string pMa)
        {
            string strSql = " select nuoiduong, diengiai ";
            strSql += " from " + oTableName.tbl_dmnuoiduong;
            return GetOneRowH(strSql, "nuoiduong", pMa);
        }
        public Hashtable GetChamSoc(string pMa)
        {
            string strSql = " select chamsoc, diengiai ";
            strSql += " from " + oTableName.tbl_dmchamsoc;
            return GetOneRowH(strSql, "chamsoc", pMa);
        }
        public Hashtable GetTienThai(string pMa)
        {
            string strSql = " select tienthai, diengiai ";
            strSql += " from " + oTableName.tbl_dmtienthai;
            return GetOneRowH(strSql, "tienthai", pMa);
        }
        public Hashtable GetRaVien(string pMaBA, string pMaBN)
        {
            // Record and patient codes both must match; the result carries the ravien flag and
            // ngayrv.
            string strSql = " select ravien, ngayrv  from " + oTableName.tbl_c_bnnoitru + " where maba = '" + EscapeSql(pMaBA) + "' and mabn = '" + EscapeSql(pMaBN) + "'";

            return GetOneRow(strSql);
        }

        public DataTable GetDMKhoLe()
        {
            // Aliases khocp and diengiai as madv and tendv, so these warehouse lists have the same
            // column names as department lists. The loai 2 list also requires noitru 1 or 2 and
            // khoaduoc 1.
            string strSql = " select khocp as madv, diengiai as tendv  from " + oTableName.tbl_dmkhocp + " where loai = 2 and (noitru = 1 or noitru = 2) and khoaduoc = 1";
            return GetTable(strSql);
        }

        public DataTable GetDMKhoChan()
        {
            // Same aliasing as GetDMKhoLe, filtered to loai 1 with khoaduoc 1 and no noitru test.
            string strSql = " select khocp as madv, diengiai as tendv  from " + oTableName.tbl_dmkhocp + " where loai = 1 and khoaduoc = 1";
            return GetTable(strSql);
        }

        public Hashtable GetKhoLe(string pMa)
        {
            // Same filters as GetDMKhoLe narrowed to one khocp, so a code that exists but fails
            // any filter returns no row.
            string strSql = " select khocp as madv, diengiai as tendv  from " + oTableName.tbl_dmkhocp + " where loai = 2 and (noitru = 1 or noitru = 2) and khoaduoc = 1 "
                + "     and khocp = '" + EscapeSql(pMa) + "'";

            return GetOneRow(strSql);
        }

        public Hashtable GetDmPhong(string pMaDV, string pMaPhong)
        {
            // Department and room code must both match, and rows marked in xoa are skipped.
            string strSql = " select maphong, tenphong " +
                " from current.dmphong " +
                " where madv ='" + EscapeSql(pMaDV) + "' and maphong ='" + EscapeSql(pMaPhong) + "'" +
                " AND COALESCE(xoa,0) = 0 ";
            return GetOneRow(strSql);
        }
        public Hashtable GetKhoChan(string pMa)
        {
            // Unlike GetKhoLe, no loai or khoaduoc filter applies: any warehouse with this code is
            // returned.
            string strSql = " select khocp as madv, diengiai as tendv  from " + oTableName.tbl_dmkhocp + " where khocp = '" + EscapeSql(pMa) + "'";
            return GetOneRow(strSql);
        }
        public Hashtable GetKhoChanKhoLe(string pLoai)
        {
            string strSql = "";
            // Only the exact string "1" selects the loai 1 query; null, "2" or any other value
            // falls to the loai 2 query.
            if (pLoai == "1")
            {
                strSql = " select khocp as madv, diengiai as tendv  from " + oTableName.tbl_dmkhocp + " where loai = 1 and khoaduoc = 1";
            }
            else
            {
                strSql = " select khocp as madv, diengiai as tendv  from " + oTableName.tbl_dmkhocp + " where loai = 2 and (noitru = 1 or noitru = 2) and khoaduoc = 1";

            }            
            return GetOneRow(strSql);

        }

        public Hashtable GetKhoChanLeTuTruc(string pMaTuTruc, string pLoai)
        {
            string strSql = "";
            // With pLoai "2", khocp is read from the non-deleted dmdonvi row whose madv is the
            // given code. Otherwise khocpc is read from dmkhocp for that warehouse code. tendv is
            // always the empty literal, so both branches return the same columns.
            if (pLoai == "2")
            {
                strSql = " select khocp as madv, '' as tendv  from " + oTableName.tbl_dmdonvi + " where madv = '" + EscapeSql(pMaTuTruc) + "' "
                    + "     and coalesce(xoa,0) = 0 ";
            }
            else
            {
                strSql = " select khocpc as madv, '' as tendv  from " + oTableName.tbl_dmkhocp + " where khocp = '" + EscapeSql(pMaTuTruc) + "'";
            }
            return GetOneRow(strSql);

        }

        public Hashtable GetDMKhoCP(string pMa)
        {
            string strSql = " select khocp, diengiai ";
            strSql += " from " + oTableName.tbl_dmkhocp;

            return GetOneRowH(strSql, "khocp", pMa);
        }

        public Hashtable GetDMKhoCP(string pMa, string pDieuKien)
        {
            string strSql = " select khocp, diengiai ";
            strSql += " from " + oTableName.tbl_dmkhocp;

            return GetOneRowH(strSql, "khocp", pMa, pDieuKien);
        }
        public object GetBHYT(string pMa)
        {
            // Returns the bhyt value alone as a scalar, for callers that need only that field.
            string strSql = "select bhyt from " + oTableName.tbl_dmdoituong + " where madt = '" + EscapeSql(pMa) + "'";
            return GetOneValue(strSql);
        }
        public object GetMaNV(string pTaiKhoan)
        {
            // Finds the staff code by account name; GetOneValue returns a single value for the
            // first matching row.
            string strSql = " select manv from " + oTableName.tbl_dmnhanvien + " where taikhoan = '" + EscapeSql(pTaiKhoan) + "'";

            return GetOneValue(strSql);
        }
        public Hashtable GetKhoTuTruc(string pMaTuTruc)
        {
            // Implicit inner join: a unit whose khocp has no dmkhocp row returns nothing.
            string strSql = " select dv.khocp as madv, cp.diengiai as tendv ";
            strSql += " from current.dmdonvi dv, current.dmkhocp cp";
            strSql += " where dv.khocp = cp.khocp";
            strSql += " and dv.madv = '" + EscapeSql(pMaTuTruc) + "'";

            return GetOneRow(strSql);
        }
        public Hashtable GetKhoTuTruc(string mabv, string pmakho, string pmatutruc, int nkho)
        {
            string strSql = "";
            // The branch compares mabv with the literal code shown; that code always takes the
            // single-unit join below whatever nkho is.
            if (mabv == "84006")
            {
                strSql = " select dv.khocp as madv, cp.diengiai as tendv, cp.khocpc ";
                strSql += " from current.dmdonvi dv, current.dmkhocp cp ";
                strSql += " where dv.khocp = cp.khocp";
                strSql += " and dv.madv = '" + EscapeSql(pmatutruc) + "'";
            }
            else
            {
                // With nkho 2, the union combines the unit's own warehouse with every loai 1,
                // khoaduoc 1 warehouse not listed as khocpc of that warehouse. If that khocpc is
                // NULL, NOT IN yields unknown for every row and the second part returns nothing.
                if (nkho == 2)
                {
                    strSql = "";
                    strSql += " (select khocp as madv, diengiai as tendv, khocpc";
                    strSql += "  from current.dmkhocp ";
                    strSql += "  where khocp = (SELECT dv.khocp FROM current.dmdonvi dv WHERE dv.madv = '" + EscapeSql(pmatutruc) + "') ";
                    strSql += "  order by khocp ";
                    strSql += " ) ";
                    strSql += " union all ";
                    strSql += " (select khocp as madv, diengiai as tendv, khocpc";
                    strSql += "  from current.dmkhocp ";
                    strSql += "  where loai = 1 and khoaduoc = 1 ";
                    strSql += "  and khocp not in (select khocpc from current.dmkhocp where khocp = (SELECT dv.khocp FROM current.dmdonvi dv WHERE dv.madv = '" + EscapeSql(pmatutruc) + "')) ";
                    strSql += "  order by khocp ";
                    strSql += " ) ";
                }
                else
                {
                    // Any nkho other than 2 gives the same single-unit join used by the
                    // literal-code branch, with khocpc included.
                    strSql = " select dv.khocp as madv, cp.diengiai as tendv, cp.khocpc ";
                    strSql += " from current.dmdonvi dv, current.dmkhocp cp ";
                    strSql += " where dv.khocp = cp.khocp";
                    strSql += " and dv.madv = '" + EscapeSql(pmatutruc) + "'";
                }
            }
            return GetOneRow(strSql);
        }
        public Hashtable getMamay(string mamay, string khocls)
        {
            string strSql = "";
            strSql += " SELECT mamay, tenmay, mamay_byt ";
            strSql += " FROM current.dmmamay ";
            strSql += " WHERE mamay = '" + EscapeSql(mamay) + "' ";
            // khocls must not be null, because ToUpper is called on it before the query.
            // Uppercasing both sides makes the match case-insensitive.
            strSql += "     AND upper(khocls) = '" + EscapeSql(khocls.ToUpper()) + "'";
            strSql += " ORDER BY mamay";
            return GetOneRow(strSql);
        }

        public Hashtable getBacsi(string pmabs)
        {
            string strSql = "";
            // hoten uses holot_thuan when it is non-empty, otherwise holot. chucdanh is holot with
            // holot_thuan removed and trimmed: holot "Dr. A B" with holot_thuan "A B" gives
            // chucdanh "Dr.". A NULL holot_thuan fails the != test, so holot is used, and REPLACE
            // then yields a NULL chucdanh.
            strSql += " SELECT nv.manv, CASE WHEN nv.holot_thuan != '' THEN nv.holot_thuan ELSE nv.holot END || ' ' || nv.ten as hoten, ";
            strSql += "        TRIM(BOTH ' ' FROM REPLACE(nv.holot, nv.holot_thuan, '')) AS chucdanh";
            strSql += " FROM current.dmnhanvien nv ";
            strSql += " \tLEFT JOIN current.dmdonvi dv ON nv.madv = dv.madv ";
            // Only staff with a non-empty macc_hanhnghe_cv2348 are returned; the dmdonvi join adds
            // no selected columns or filters.
            strSql += " WHERE manv = '" + EscapeSql(pmabs) + "' ";
            strSql += "    AND COALESCE(nv.macc_hanhnghe_cv2348, '') != ''";
            strSql += " ";
            return GetOneRow(strSql);
        }

        /// <summary>
        /// Lay thong tin lieu dung chi dinh
        /// </summary>
        /// <param name="madv"></param>
        /// <returns></returns>
        public DataTable getLieuDung(string madv)
        {
            // The try block only builds the SQL string; GetTable runs it afterwards, so query
            // errors surface from that call.
            string sql = "";
            try
            {
                sql = "";
                sql += " SELECT id, lieudung ";
                sql += " FROM current.dmchidinh ";
                sql += " WHERE madv = '" + EscapeSql(madv) + "' ";
                sql += " ORDER BY id ";
            }
            catch (Exception)
            {
                throw;
            }
            return GetTable(sql);
        }

        /// <summary>
        /// Insert lieu dung
        /// </summary>
        /// <param name="lieudung"></param>
        /// <param name="madv"></param>
        public void insertLieuDung(string lieudung, string madv)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                // fname, ftype and fval are parallel arrays: index 0 pairs lieudung with Varchar,
                // and index 1 pairs madv with Varchar. PgInsert depends on that alignment.
                String[] fname = { "lieudung", "madv" };
                NpgsqlDbType[] ftype = { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                object[] fval = { lieudung, madv };  
                PgInsert(fname, ftype, "current.dmchidinh", fval, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Update lieu dung
        /// </summary>
        /// <param name="id"></param>
        /// <param name="lieudung"></param>
        /// <param name="madv"></param>
        public void updateLieuDung(decimal id, string lieudung, string madv)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            string sql = "";
            try
            {
                sql = "";
                sql += " UPDATE current.dmchidinh SET lieudung = :lieudung ";
                // Both id and madv must match, so an id that belongs to another department updates
                // nothing without raising an error.
                sql += " WHERE id = :id AND madv = :madv ";
                NpgsqlCommand dbcmd = new NpgsqlCommand(sql, bsConn);
                dbcmd.Parameters.AddWithValue(":id", id);
                dbcmd.Parameters.AddWithValue(":lieudung", lieudung);
                dbcmd.Parameters.AddWithValue(":madv", madv);
                // Assigning the transaction ties the command to trans, so the commit or rollback
                // below covers this UPDATE.
                dbcmd.Transaction = trans;
                dbcmd.ExecuteNonQuery();
                trans.Commit();
            }
            catch(Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Delete lieu dung
        /// </summary>
        /// <param name="id"></param>
        public void deleteLieuDung(decimal id)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                // Passes the numeric id as text to PgDelete, which deletes by the id column within
                // trans.
                PgDelete("id", "current.dmchidinh", id.ToString(), trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Lay thong tin giuong benh
        /// </summary>
        /// <param name="pmadv"></param>
        /// <param name="pmagiuong"></param>
        /// <param name="pmabn"></param>
        /// <param name="pmaba"></param>
        /// <param name="pmakb"></param>
        /// <returns></returns>
        public Tuple<bool, DataTable> getDMGiuongBenh(string pmadv, string pmagiuong, string pmabn, string pmaba, string pmakb)
        {
            // Item1 of the returned tuple is true when at least one row came back; Item2 holds the
            // rows.
            string sql = "";
            DataTable dt = new DataTable();
            bool res = false;
            try
            {
                sql += " SELECT gb.ma_giuong, gb.diengiai, gb.loai, ";
                sql += "     nt.madv, dv.tendv, ";
                sql += "     nt.mabn, nt.maba, bn.holot, bn.ten ";
                sql += " FROM current.dmgiuongbenh gb ";
                // The inpatient join matches only by bed code against sogiuong, with no department
                // test, and keeps only stays with ravien 0 (NULL counts as 0). A bed with no such
                // stay still appears, with NULL inpatient columns.
                sql += "     LEFT JOIN current.bnnoitru nt ON gb.ma_giuong = nt.sogiuong AND COALESCE(nt.ravien,0) = 0 ";
                sql += "     LEFT JOIN current.dmdonvi dv ON nt.madv = dv.madv ";
                sql += "     LEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
                sql += " WHERE COALESCE(gb.madv,'') = '" + EscapeSql(pmadv) + "' ";
                sql += "         AND COALESCE(gb.ma_giuong,'') = '" + EscapeSql(pmagiuong) + "' ";
                // As in checkGiuongBenh, the stored patient and record must both differ from the
                // caller's and both be non-empty for the bed to count as occupied.
                sql += "         AND COALESCE(gb.mabn,'') != '" + EscapeSql(pmabn) + "' ";
                sql += "         AND COALESCE(gb.maba,'') != '" + EscapeSql(pmaba) + "' ";
                sql += "         AND COALESCE(gb.mabn,'') != '' ";
                sql += "         AND COALESCE(gb.maba,'') != '' ";
                sql += " ORDER BY  gb.ma_giuong, nt.madv ";
                dt = GetTable(sql);

                if (dt.Rows.Count > 0) res = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return new Tuple<bool, DataTable>(res, dt);
        }


        /// <summary>
        /// Lay thong tin giuong benh noi tru
        /// </summary>
        /// <param name="pmadv"></param>
        /// <param name="pmagiuong"></param>
        /// <param name="pmabn"></param>
        /// <param name="pmaba"></param>
        /// <param name="pmakb"></param>
        /// <returns></returns>
        public Tuple<bool, DataTable> getDMGiuongBenhNT(string pmadv, string pmagiuong, string pmabn, string pmaba, string pmakb)
        {
            string sql = "";
            DataTable dt = new DataTable();
            bool res = false;
            try
            {
                // Starts from inpatient stays rather than beds, so each other still-admitted
                // patient on the bed gives a row, sorted by bed, department and record.
                sql += " SELECT gb.ma_giuong, gb.diengiai, gb.loai, ";
                sql += "     nt.madv, dv.tendv, ";
                sql += "     nt.mabn, nt.maba, bn.holot, bn.ten ";
                sql += " FROM current.bnnoitru nt ";
                sql += "     LEFT JOIN current.dmgiuongbenh gb ON gb.ma_giuong = nt.sogiuong ";
                sql += "     LEFT JOIN current.dmdonvi dv ON nt.madv = dv.madv ";
                sql += "     LEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
                // Testing gb.madv in WHERE drops stays whose bed code has no dmgiuongbenh row,
                // unless pmadv is empty, because the LEFT JOIN leaves gb.madv NULL, which COALESCE
                // turns into ''.
                sql += " WHERE COALESCE(gb.madv,'') = '" + EscapeSql(pmadv) + "' ";
                sql += "         AND COALESCE(nt.madv,'') = '" + EscapeSql(pmadv) + "' ";
                sql += "         AND COALESCE(nt.ravien,0) = 0 ";
                sql += "         AND COALESCE(nt.namvien,0) = 1 ";
                sql += "         AND COALESCE(nt.sogiuong,'') = '" + EscapeSql(pmagiuong) + "' ";
                // A stay is excluded if its patient, record or makb equals the caller's value;
                // NULL stored values become '' before the comparison.
                sql += "         AND COALESCE(nt.mabn,'') != '" + EscapeSql(pmabn) + "' ";
                sql += "         AND COALESCE(nt.maba,'') != '" + EscapeSql(pmaba) + "' ";
                sql += "         AND COALESCE(nt.makb,'') != '" + EscapeSql(pmakb) + "' ";
                sql += " ORDER BY  gb.ma_giuong, nt.madv, nt.maba ";
                dt = GetTable(sql);

                if (dt.Rows.Count > 0) res = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return new Tuple<bool, DataTable>(res, dt);
        }
        #endregion
    }
}
