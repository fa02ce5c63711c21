/*
 * Supplies a base class of PostgreSQL helpers that run through Npgsql on the protected connection
 * bsConn. Nothing in this class assigns bsConn, and apart from DBDelete, ExecuteReaderQuery and
 * ExecuteNonReader, no method opens it before use. At the bottom sit the generic runners:
 * GetOneValue, GetOneRow, GetTable and the PgInsert, PgUpdate and PgDelete families. Many lookup
 * methods above them just compose a SQL string and hand it to one of these runners. Results come
 * back as a boxed scalar, a first-row Hashtable keyed by column name, a DataTable, or a bool from
 * SELECT EXISTS. The parameterless PgInsert and PgUpdate need TableName, arrField and arrType set
 * in matching order, while the stock reconciliation path, CapNhatTuTruc, runs its own transactions
 * on LibraryApp.ClsConnection.conn instead of bsConn.
 */
using Npgsql;
using NpgsqlTypes;
using System;
using System.Data;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;

namespace DataAccess
{
    /// <summary>
    /// Abstract, so it is used through a subclass that supplies the connection and, for the
    /// array-based insert and update, the table and column description.
    /// </summary>
    public abstract class PgFunctions
    {
        #region protected variable
        /// <summary>
        /// Connection behind nearly every command here; each helper binds to it at call time.
        /// DBInsert always closes and disposes it, and DBDelete and ExecuteNonReader do so when
        /// they opened it themselves, after which this instance needs a usable connection again.
        /// </summary>
        protected NpgsqlConnection bsConn;
        /// <summary>
        /// Column names for PgInsert(object[]) and PgUpdate(string, object[]). Position i pairs
        /// with arrType[i] and with values[i] from the caller, and each name also becomes a
        /// parameter placeholder.
        /// </summary>
        protected String[] arrField; //list of Field
        /// <summary>
        /// Target table of PgInsert(object[]) and PgUpdate(string, object[]); it is spliced in as
        /// written, so it may carry a schema prefix.
        /// </summary>
        protected String TableName;
        /// <summary>
        /// Parallel to arrField and null until a subclass fills it; the two array-based writers
        /// index it alongside arrField, so it must be at least as long.
        /// </summary>
        protected NpgsqlDbType[] arrType = null;
        #endregion
        #region public variable
        public string strSchema = "current.";
        public string strDatabase = "dbhospital";
        /// <summary>
        /// Source of the tbl_ table names spliced into many queries below; each instance creates
        /// its own when constructed.
        /// </summary>
        clsTableName oTableName = new clsTableName();
        #endregion
        #region function thuong xuyen
        /// <summary>
        /// Asks the database, not the client, for the current local timestamp. The boxed value
        /// comes back through GetOneValue, or null if the reader yields no row.
        /// </summary>
        public object GetNgayHienTaiServer()
        {
            string selectStatement = "SELECT LOCALTIMESTAMP";
            return GetOneValue(selectStatement);
        }

        /// <summary>
        /// Does not touch bsConn; the value comes from LibraryApp.ClsOtherMethods, unlike
        /// GetNgayHienTaiServer, which reads the server clock.
        /// </summary>
        public DateTime GetDateTimeSystem()
        {
            return LibraryApp.ClsOtherMethods.GetDateTimeSystem();
        }

        /*
         * tạo bảng vật tư kèm theo
         * @param: điều kiện mã chỉ định cls để lấy danh sách vật tư kèm theo
         * */
        public DataTable VatTuKemTheo(string pDieuKien)
        {
            // pDieuKien is pasted after 'macls in', so the caller passes a full parenthesised list
            // such as ('X1','X2'). soluong is summed per mahh, tenhh and chidinh, the left outer
            // join keeps items missing from dmthuoc with a null tenhh, and trangthai is a constant
            // 0 column.
            string select = " select vt.mahh, tenhh, chidinh, 0 as trangthai, sum(vt.soluong) as soluong from " + oTableName.tbl_cauhinhvattu + " vt " 
                            + " left outer join current.dmthuoc dm on vt.mahh = dm.mahh where macls in " + pDieuKien + " group by vt.mahh, tenhh, chidinh "; 
            
            DataTable dt = GetTable(select);
            return dt;
        }

        public DataTable GetToaMau(double pDieuKien)
        {
            string select = "";
            // Same columns as VatTuKemTheo but with soluong before trangthai, so callers that read
            // by position cannot treat the two tables alike.
            select += " select vt.mahh, tenhh, vt.chidinh, sum(vt.soluong) as soluong, 0 as trangthai ";
            select += " from current.ctthuocbs vt ";
            select += " left outer join current.dmthuoc dm on vt.mahh = dm.mahh";
            // The double is rendered with ToString and compared with idtoabs, so a whole id such
            // as 12 becomes the literal 12.
            select += " where vt.idtoabs = " + pDieuKien.ToString();
            select += " group by vt.mahh, tenhh, vt.chidinh ";

            DataTable dt = GetTable(select);
            return dt;
        }
        /*
        * check BV có phải là bệnh viện chuyển viện ko để thu tiền tàu xe
        */
        public bool CheckBVChuyenVien()
        {
            bool flg = false;
            try
            {
                // coalesce makes a null chuyenvien or xoa count as 0, so the check is true as soon
                // as one row has chuyenvien 1 and is not marked deleted.
                string selectStatement = " SELECT   EXISTS( SELECT * FROM " + this.oTableName.tbl_dmbenhvien + " WHERE    coalesce(chuyenvien, 0) = 1 AND COALESCE(xoa,0) = 0 ) ";
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                // A SELECT EXISTS returns exactly one boolean row, so ExecuteScalar yields true or
                // false and Convert.ToBoolean only unboxes it.
                flg = Convert.ToBoolean(dbCommand.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException is caught, and it is rethrown; other exceptions pass
                // through as well, so the caller sees every failure.
                throw ex;
            }
            return flg;
        }
        /*
        * check mã nhân viên có đang làm việc ở bệnh viện không.
        * nếu đang làm việc return true, nghĩ việc return false
        */
        public bool CheckDangLamViec(string taikhoan)
        {
            bool flg = false;
            try
            {
                // Both sides are upper-cased, so the account match ignores case, and the account
                // is bound as a parameter. A null trangthai is read as '0' and so fails the '1'
                // test.
                string selectStatement = " SELECT   EXISTS( SELECT * FROM " + this.oTableName.tbl_dmnhanvien + " WHERE    UPPER(taikhoan) = UPPER(:taikhoan) AND COALESCE(trangthai,'0') = '1'  ) ";
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                dbCommand.Parameters.AddWithValue("taikhoan", taikhoan);
                flg = Convert.ToBoolean(dbCommand.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return flg;
        }

        /*
        * lay DataTable Kho Chuyen Kiem
        */
        public DataTable GetDMKhoQL()
        {
            // Returns every row of dmloaikhoql sorted by kho, with no filter.
            string selectStatement = " SELECT * FROM current.dmloaikhoql ORDER BY kho";
            return GetTable(selectStatement);
        }

        /*
       * Lay khochp quan ly trong dmkhocp
       * */
        public DataTable GetKhoQL(string madvbh, string pkhole)
        {
            string sSQL = "";
            // madvbh is compared with one fixed code. That site gets the whole dmkhocp list; every
            // other value gets pkhole itself plus the other stores that qualify.
            if (madvbh == "92118")
            {
                sSQL = "";
                sSQL += " SELECT khocp as kho, diengiai, khocpc ";
                sSQL += " from current.dmkhocp ";
                sSQL += " ORDER BY khocp ";
            }
            else
            {
                sSQL = "";
                // First branch returns the row of pkhole itself, with khocp renamed to kho so both
                // branches share column names.
                sSQL += " (select khocp as kho, diengiai, khocpc ";
                sSQL += " from current.dmkhocp ";
                sSQL += " where khocp = '" + pkhole + "' ";
                sSQL += " order by khocp ";
                sSQL += " ) ";
                sSQL += " union all ";
                sSQL += " ( select khocp as kho, diengiai, khocpc ";
                sSQL += "  from current.dmkhocp ";
                // Second branch adds stores with loai 1 and khoaduoc 1, minus the store listed as
                // khocpc of pkhole. For example, with pkhole 'K1' whose khocpc is 'K0', K0 is left
                // out, while K1 can appear in both branches because UNION ALL keeps duplicates.
                sSQL += "  where loai = 1 and khoaduoc = 1 ";
                // If pkhole's khocpc is null, NOT IN against a null yields unknown for every row
                // and this branch returns nothing. If pkhole has no row at all, the subquery is
                // empty and nothing is excluded.
                sSQL += "  and khocp not in (select khocpc from current.dmkhocp where khocp = '" + pkhole + "') ";
                sSQL += "  order by khocp )";
            }
            return GetTable(sSQL);
        }

        /*
         * Lay khochp trả về hash
         */
        public Hashtable getHashKhoCP(string pkhocp)
        {
            string sSQL = "";
            sSQL = "";
            sSQL += " SELECT khocp, diengiai, khocpc ";
            sSQL += "  from current.dmkhocp ";
            // GetOneRow keeps only the first row, so the ORDER BY matters only when several rows
            // share the code; an unmatched code gives an empty Hashtable.
            sSQL += " where COALESCE(khocp,'') = '" + pkhocp + "'";
            sSQL += " ORDER BY khocp ";
            return GetOneRow(sSQL);
        }

        /*
         * kiểm tra tháng đã khóa sổ chuyển 
         * @param: pThang, pNam
         */
        public bool CheckKetChuyen(string pThang)
        {
            bool flg = false;
            // Checked on thang alone, with ketchuyen true. The year is not part of the filter, so
            // pThang has to carry whatever the thang column holds.
            string select = "select * from " + this.oTableName.tbl_thangkt + " where  ketchuyen = TRUE  and thang = '" + pThang + "'";
            Hashtable hash = this.GetOneRow(select);
            // GetOneRow returns an empty Hashtable when there are no rows, so Count > 0 is what
            // decides the answer.
            if (hash != null && hash.Count > 0)
                flg = true;
            else
                flg = false;
            return flg;
        }

        /*
        * Lay khoql quan ly trong dmloaiql
        */
        public DataTable GetLoaiQL()
        {
            string selectStatement = " SELECT * FROM current.dmloaiql ";
            return GetTable(selectStatement);
        }


        /*
         * lay manv bac si truc tu bang lichtruc
         * @param: pTenMay, pMoDule
         */
        public Hashtable GetBSTruc(string pTenMay, string pMoDule)
        {
            // Picks among active (trangthai 1) roster rows for this machine and module. ORDER BY
            // id, together with GetOneRow keeping row 0, means the lowest id wins when several
            // match.
            string strSQl = "SELECT manv, holot, ten, taikhoan " +
                            " FROM " + this.oTableName.tbl_lichtruc + " WHERE trangthai = 1" +
                            "   and tenmay = '" + pTenMay + "'" + 
                            "   and module ='" + pMoDule + "'" +
                            "   ORDER BY id ";

            return GetOneRow(strSQl);
        }

        /*
         * table gan image ky cho bao cao
         */
        public DataTable GetTableChuKy(string pMaNV, string pInChyKy, Image pImageNone)
        {
            // Builds a one-row, one-column table named ChuKy for report binding; the column chuky
            // is typed byte[] so an image field can bind to it.
            DataTable dt = null;
            dt = new DataTable();
            dt.TableName = "ChuKy";
            // The signature is fetched even when pInChyKy is '0' and the stored value will be
            // discarded.
            object objChuKy = GetChuKy(pMaNV);
            
            System.Data.DataColumn column = new System.Data.DataColumn("chuky", typeof(System.Byte[]));            
            dt.Columns.Add(column);
            DataRow dtRow = dt.NewRow();
            byte[] arr;
            // '0' forces the placeholder image; any other value prefers the stored signature.
            if (pInChyKy == "0")
            {
                arr = ConvertImageToByte(pImageNone);
            }
            else
            {
                // A null column arrives as DBNull, whose ToString is empty, and a missing employee
                // gives null, so both fall back to pImageNone. If pImageNone is also null, the
                // cell gets a null array.
                if (objChuKy == null || objChuKy.ToString() == "")
                {
                    arr = ConvertImageToByte(pImageNone);
                }
                else
                {
                    // Assumes the stored value is a byte array, as Npgsql returns for a bytea
                    // column; any other type throws InvalidCastException here.
                    arr = (byte[])objChuKy;
                }
            }              
            dtRow["chuky"] = arr;
            dt.Rows.Add(dtRow);
            // AcceptChanges leaves the row in the Unchanged state, so the table looks freshly
            // loaded to consumers.
            dt.AcceptChanges();

            return dt;
        }

        /// <summary>
        /// Makes the same choice as GetTableChuKy but returns the bytes directly instead of
        /// wrapping them in a table.
        /// </summary>
        public byte[] getChuky(string pMaNV, string pInChyKy, Image pImageNone)
        {
            DataTable dt = null;
            dt = new DataTable();
            dt.TableName = "ChuKy";
            object objChuKy = GetChuKy(pMaNV);
            byte[] arr;
            if (pInChyKy == "0")
            {
                arr = ConvertImageToByte(pImageNone);
            }
            else
            {
                if (objChuKy == null || objChuKy.ToString() == "")
                {
                    arr = ConvertImageToByte(pImageNone);
                }
                else
                {
                    arr = (byte[])objChuKy;
                }
            }
            return arr;
        }

        /// <summary>
        /// Returns null for a null image; otherwise the image is encoded in its own RawFormat, so a
        /// JPEG stays JPEG.
        /// </summary>
        public byte[] ConvertImageToByte(Image img)
        {            
            byte[] mg = null;
            if (img != null)
            {
                MemoryStream stream = new MemoryStream();
                img.Save(stream, img.RawFormat);
                // GetBuffer returns the stream's internal array, which can be longer than the
                // bytes written, so the result may carry unused trailing bytes beyond the stream's
                // Length.
                mg = stream.GetBuffer();
                stream.Close();
            }
            return mg;
        }

        /*
         * public function lấy tên BS
         * @param: pTaiKhoan
         */

        public Hashtable GetChiTietTaiKhoan(string pTaiKhoan)
        {
            // Matches taikhoan exactly, case included, unlike CheckDangLamViec, which upper-cases
            // both sides; only trangthai '1' rows count.
            string strSQl = "SELECT manv, holot, ten " +
                            " FROM " + this.oTableName.tbl_dmnhanvien + " WHERE trangthai = '1'" +
                            "   and taikhoan ='" + pTaiKhoan + "' ";
            

            return GetOneRow(strSQl);
        }

        /*
        * lấy ngày min và max của chứng từ trong tháng kết toán
        */
        public Hashtable GetMaxMinNgayHD(string pMaBA, string pMaBN, string pThangKT, string pNamKT)
        {
            // Aggregates without GROUP BY return one row even when nothing matches, and COALESCE
            // then turns both null bounds into CURRENT_DATE.
            string sSQL = " select COALESCE(min(ngayhd),CURRENT_DATE) as ngaymin, COALESCE(max(ngayhd),CURRENT_DATE) as ngaymax " +
                        " from current.pshdxn " +
                        " where makh = '" + pMaBA + "'" +
                         "   AND mabn ='" + pMaBN + "'";

            return GetOneRow(sSQL);
        }
        /*
        * lấy ngày min và max của toa thứ trực trong tháng kết toán
        */
        public Hashtable GetMaxMinDate(string pThangKT, string pNamKT)
        {
            // Restricted to rows of the given month and year that are not deleted and have noitru
            // 1; with no match, both bounds fall back to CURRENT_DATE.
            string sSQL = " select COALESCE(min(ngayhd),CURRENT_DATE) as ngaymin, COALESCE(max(ngayhd),CURRENT_DATE) as ngaymax " +
                        " from current.pshdxn " +
                        " where thangkt = '" + pThangKT + "'" + 
                        "   AND namkt ='" + pNamKT + "'"+ 
                        "   AND COALESCE(xoa,0) = 0"+ 
                        "   AND COALESCE(noitru,0) = 1";

            return GetOneRow(sSQL);
        }
        /*
        * lấy ngày min và max của chứng từ CĐ cls trong tháng kết toán
        */
        public Hashtable GetMaxMinNgayCD(string pMaBA, string pMaBN)
        {
            // Reads ngaykcb from chidinhcls instead of ngayhd, with the same CURRENT_DATE fallback
            // when the record has no orders.
            string sSQL = " select COALESCE(min(ngaykcb),CURRENT_DATE) as ngaymin, COALESCE(max(ngaykcb),CURRENT_DATE) as ngaymax " +
                         " from current.chidinhcls " +
                         " where maba = '" + pMaBA + "'" +
                          "   AND mabn ='" + pMaBN + "'";

            return GetOneRow(sSQL);
        }
        /*
        * lấy ngày min và max của toa thứ trực trong tháng kết toán
        */
        public Hashtable GetMaxMinNgayHDTuTruc(string pMaBA, string pThangKT, string pNamKT)
        {
            // There is no COALESCE here, so when the record has no toatutruc rows both keys are
            // present but hold DBNull; callers must test for that before converting.
            string sSQL = " select min(ngayhd) as ngaymin, max(ngayhd) as ngaymax " +
                        " from current.pshdxn " +
                        " where makh = '" + pMaBA + "'" +
                        "       AND coalesce(toatutruc,0)= 1 ";
                        

            return GetOneRow(sSQL);
        }
        /*
         * lấy tên của máy.
         */
        public object GetTen(string pSQL)
        {
            // Runs the caller's whole statement and returns the first column of the first row, or
            // null if there is none.
            return GetOneValue(pSQL);
        }

        /*
         * lay phan trăm vi trăm
         * @ param: pMacc,pMaql
         */
        public object GetPTThu(string pMaCC, string pMaQL, int pTheMoi)
        {
            // coalesce covers only a null ptthu on an existing row. When no row matches,
            // GetOneValue returns null, so callers see null rather than 0.
            string sSQL = " select coalesce(ptthu,0) as ptthu " + 
                        " from current.dmchucai " + 
                        " where maql = '" + pMaQL + "'" + 
                        " and macc ='"+pMaCC+"' and moi = "+pTheMoi.ToString();

            return GetOneValue(sSQL);
        }
        /*
         * lay phan trăm vi trăm ngan sách tra theo clsToa
         * @ param: pMacc,pMaql
         */
        public object GetPTNganSach(string pMaCC, string pMaQL)
        {
            // Same pattern as GetPTThu, without the moi filter.
            string sSQL = " select coalesce(ptngansach,0) as ptngansach " +
                        " from current.dmchucai " +
                        " where maql = '" + pMaQL + "'" +
                        " and macc ='" + pMaCC + "'";

            return GetOneValue(sSQL);
        }
        #endregion

        #region function action in phieu
        /*
         * Kiểm tra chứng đã in hay chưa
         * @param: pSoHD, pNgayLap, pMaBN, pMaBA, pNoiTru
         * return: có in rồi hay chưa in dựa vao mã return trong database
         */

        public bool KiemTraChungTuDaIn(string sohd, DateTime ngaylap, string mabn, string maba, int noitru)
        {
            bool flg = false;

            try
            {
                // sohd, mabn, maba and noitru are bound as parameters, while the date is split
                // into day, month and year integers, so any time on the same calendar day as
                // ngaylap matches.
                string selectStatement = " SELECT EXISTS( SELECT * FROM " + this.oTableName.tbl_c_chungtu + " WHERE sohd = :sohd " +
                                         "       AND mabn = :mabn" +
                                         "       AND makh = :maba" +
                                         "       AND noitru = :noitru" +
                                         "       AND xoa = 0" +
                                         "       AND coalesce(dain, 0) != 0" +
                                         "       AND date_part('day',  ngaylap)= " + ngaylap.Day.ToString() +
                                         "      AND date_part('month',ngaylap)= " + ngaylap.Month.ToString() +
                                         "      AND date_part('year', ngaylap)= " + ngaylap.Year.ToString() + " ) ";

                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);

                dbCommand.Parameters.AddWithValue("sohd", sohd);
                dbCommand.Parameters.AddWithValue("mabn", mabn);
                dbCommand.Parameters.AddWithValue("maba", maba);
                dbCommand.Parameters.AddWithValue("noitru", noitru);
                flg = Convert.ToBoolean(dbCommand.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return flg;
        }
        /*
         * Kiểm tra tốt or kê chính
         * @param: pSoHD, pNgayLap, pMaBN, pMaBA, pNoiTru
         * return: true or false
         */

        public bool KiemTraChungTuDangChinh(string sohd, DateTime ngaylap, string mabn, string maba, int noitru, int pChinh)
        {
            bool flg = false;

            try
            {
                // Same lookup as KiemTraChungTuDaIn but tests ttchinhtoa against pChinh; because
                // of coalesce, pChinh 0 also matches rows where the column is null.
                string selectStatement = " SELECT EXISTS( SELECT * FROM " + this.oTableName.tbl_c_chungtu + " WHERE sohd = :sohd " +
                                         "       AND mabn = :mabn" +
                                         "       AND makh = :maba" +
                                         "       AND noitru = :noitru" +
                                         "       AND xoa = 0" +
                                         "       AND coalesce(ttchinhtoa, 0) = " + pChinh.ToString() +
                                         "      AND date_part('day',  ngaylap)= " + ngaylap.Day.ToString() +
                                         "      AND date_part('month',ngaylap)= " + ngaylap.Month.ToString() +
                                         "      AND date_part('year', ngaylap)= " + ngaylap.Year.ToString() + " ) ";

                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);

                dbCommand.Parameters.AddWithValue("sohd", sohd);
                dbCommand.Parameters.AddWithValue("mabn", mabn);
                dbCommand.Parameters.AddWithValue("maba", maba);
                dbCommand.Parameters.AddWithValue("noitru", noitru);
                flg = Convert.ToBoolean(dbCommand.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return flg;
        }
        /*
         * Kiểm tra chứng từ đã thu chưa
         * @param: pSoHD, pNgayLap, pMaBN, pMaBA, pNoiTru
         */

        public bool KiemTraChungTuDaThu(string sohd, DateTime ngaylap, string mabn, string maba, int noitru, int pThu)
        {
            bool flg = false;

            try
            {
                string selectStatement = " SELECT EXISTS( SELECT * FROM " + this.oTableName.tbl_c_chungtu + " WHERE sohd = :sohd " +
                                         "       AND mabn = :mabn" +
                                         "       AND makh = :maba" +
                                         "       AND noitru = :noitru" +
                                         "       AND xoa = 0" +
                                         "       AND coalesce(dathu, 0) = " + pThu.ToString() +
                                         "      AND date_part('day',  ngaylap)= " + ngaylap.Day.ToString() +
                                         "      AND date_part('month',ngaylap)= " + ngaylap.Month.ToString() +
                                         "      AND date_part('year', ngaylap)= " + ngaylap.Year.ToString() + " ) ";

                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);

                dbCommand.Parameters.AddWithValue("sohd", sohd);
                dbCommand.Parameters.AddWithValue("mabn", mabn);
                dbCommand.Parameters.AddWithValue("maba", maba);
                dbCommand.Parameters.AddWithValue("noitru", noitru);
                flg = Convert.ToBoolean(dbCommand.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return flg;
        }
        /*
        * Kiểm tra ngay của toa xuất viện
        */
        public bool KiemTraHenRaVien(DateTime ngayhen, string madv)
        {
            bool flg = false;
            try
            {
                // madv is bound. namvien 1 and ravien 0 are compared without coalesce, so rows
                // where either is null do not count, and ngayhen matches by calendar day.
                string selectStatement = " SELECT EXISTS( SELECT madv FROM " + this.oTableName.tbl_c_bnnoitru + " WHERE madv = :madv" +
                                         "       AND namvien = 1" +
                                         "       AND ravien = 0" +
                                         "       AND date_part('day',   ngayhen) = " + ngayhen.Day.ToString() +
                                         "      AND date_part('month', ngayhen) = " + ngayhen.Month.ToString() +
                                         "      AND date_part('year',  ngayhen) = " + ngayhen.Year.ToString() + " ) ";

                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                dbCommand.Parameters.AddWithValue("madv", madv);
                flg = Convert.ToBoolean(dbCommand.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return flg;
        }

        /*
       * Kiểm tra ngay của toa xuất viện
       */
        public int KiemTraBNRaVien(string pMaBN, string pMaBA, string pMaKB)
        {
            int flg = 0;
            try
            {
                // Returns ravien of the first matching row. There is no ORDER BY, so with several
                // rows the one chosen is whichever the server returns first.
                string selectStatement = " SELECT ravien FROM " + this.oTableName.tbl_c_bnnoitru + " WHERE mabn = :mabn" +
                                         "       AND maba = :maba" +
                                         "       AND makb = :makb";

                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                dbCommand.Parameters.AddWithValue("mabn", pMaBN);
                dbCommand.Parameters.AddWithValue("maba", pMaBA);
                dbCommand.Parameters.AddWithValue("makb", pMaKB);
                // Prefixing '0' turns a missing row (null) or a null column (DBNull, empty text)
                // into '0', so both give 0, and a stored 1 becomes '01' and parses to 1. Text that
                // is not a number raises FormatException, which is not an NpgsqlException and so
                // passes the catch.
                flg = Convert.ToInt16("0" + dbCommand.ExecuteScalar()?.ToString());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return flg;
        }

        public bool ThanhPhiVanChuyen(string macc, string maql, int themoi)
        {
            bool flg = false;
            try
            {
                // All three keys are bound; a null vanchuyen fails the = 1 test and counts as
                // false.
                string selectStatement = " SELECT   EXISTS( SELECT * FROM " + this.oTableName.tbl_dmchucai + " WHERE macc = :macc" +
                                         "       and maql = :maql and moi = :moi" +
                                         "       and vanchuyen = 1  ) ";
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                dbCommand.Parameters.AddWithValue("macc", macc);
                dbCommand.Parameters.AddWithValue("maql", maql);
                dbCommand.Parameters.AddWithValue("moi", themoi);
                flg = Convert.ToBoolean(dbCommand.ExecuteScalar());
            }

            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return flg;
        }

        public bool ThanhPhiVanChuyenMoi(string pMaBN, string pMaBA)
        {
            bool flg = false;
            try
            {
                // Looks at the inpatient row rather than dmchucai. The column selected inside
                // EXISTS does not matter; only whether a row with namvien 1 and vanchuyen 1
                // exists.
                string selectStatement = " SELECT EXISTS(" +
                                         "   SELECT COALESCE(vanchuyen,0) as vanchuyen" +
                                         "  FROM current.bnnoitru" +
                                         "  where mabn=:mabn" +
                                         "         and maba =:maba" +
                                         "         and COALESCE(namvien,0) = 1" +
                                         "         and COALESCE(vanchuyen,0) = 1 )";
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                dbCommand.Parameters.AddWithValue("mabn", pMaBN);
                dbCommand.Parameters.AddWithValue("maba", pMaBA);
                flg = Convert.ToBoolean(dbCommand.ExecuteScalar());
            }

            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return flg;
        }

        /*
        * ThanhPhiCVBHYT2
        * BN < 6 tuổi;
        * BA không phải của BV;
        * có vận chuyển
        * in thêm thanh phí vận chuyển
        */
        public bool ThanhPhiCVBHYT2(string pMaBNme, string pMaBAme, string pMaBAcon)
        {
            bool flg = false;
            try
            {
                // Keyed by the mother's patient and record codes plus the child's record code;
                // true when that ttcon row has vanchuyen 1.
                string selectStatement = " SELECT EXISTS(" +
                                         "   SELECT COALESCE(vanchuyen,0) as vanchuyen" +
                                         "  FROM current.ttcon" +
                                         "  where mabnme=:mabnme" +
                                         "         and mabame =:mabame" +
                                         "         and maba =:mabacon" +
                                         "         and COALESCE(vanchuyen,0) = 1 )";
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                dbCommand.Parameters.AddWithValue("mabnme", pMaBNme);
                dbCommand.Parameters.AddWithValue("mabame", pMaBAme);
                dbCommand.Parameters.AddWithValue("mabacon", pMaBAcon);
                flg = Convert.ToBoolean(dbCommand.ExecuteScalar());
            }

            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return flg;
        }
        /*
         * ThanhPhiVanChuyen
         * lấy dữ liệu quyết định có được in thanh phí vận chuyển hay không
         */
        public int KiemTraVanChuyen(string pMaCC, string pMaQL)
        {
            int flg = 0;
            try
            {
                // Unlike ThanhPhiVanChuyen, there is no moi filter and the codes are spliced into
                // the text. The answer is an int: 1 when any matching row exists and 0 otherwise.
                string selectStatement = " SELECT COALESCE(vanchuyen,0) as vanchuyen " +
                                        "    FROM current.dmchucai " +
                                        "    WHERE macc ='" + pMaCC + "' " +
                                        "         and maql ='" + pMaQL + "' " +
                                        "         and COALESCE(vanchuyen,0) = 1";
                Hashtable hasTable = new Hashtable();
                hasTable = GetOneRow(selectStatement);
                // GetOneRow returns an empty Hashtable when there are no rows and one key per
                // column otherwise, so Count > 0 means at least one row.
                if (hasTable.Count > 0)
                    flg = 1;
                else
                    flg = 0;
            }

            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return flg;
        }
        /*
        * lay phan trăm thu cho tuyến
        */
        public object GetPTThuTuyen(string pLoai)
        {
            // Returns ptthanhtoan of the matching dmloaibv row, or null when pLoai has no row.
            string sSQL = " select ptthanhtoan " +
                        " from current.dmloaibv " +
                        " where maloai ='"+pLoai+"'";

            return GetOneValue(sSQL);
        }

        public Hashtable getDonvi(string pmadv)
        {
            string sSQL = "";
            try
            {
                sSQL += " SELECT madv, tendv ";
                sSQL += " FROM current.dmdonvi dv ";
                // Keeps a unit only if it is loaidv 1, dieutri '1', khoaduoc 0 or 4 (null counts
                // as 0) and not deleted. LIMIT 1 caps the result even if madv repeats.
                sSQL += " WHERE dv.loaidv = 1 AND COALESCE(dv.dieutri,'') = '1' AND COALESCE(khoaduoc,0) in (0,4) AND COALESCE(xoa,0) = 0 ";
                sSQL += "   AND madv = '"+pmadv+"'";
                sSQL += " LIMIT 1";

                return GetOneRow(sSQL);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region function all
        public ArrayList GetTenBacSi(string pMaBacSi)
        {
            // Uses the ArrayList overload of GetOneRow, which appends WHERE manv = :manv, so the
            // base statement carries no WHERE. The list holds manv, holot and ten in that order,
            // or is null when no row matches.
            return GetOneRow("SELECT manv, holot, ten FROM " + this.oTableName.tbl_dmnhanvien, "manv", pMaBacSi);
        }
        /*
        * @param：mã NV và password để kiểm tra
        * return: true: username và password hợp lệ
        *         false: ko hợp lệ
        * */
        public bool CheckPassWord(string manv, string password)
        {
            bool flg = false;

            try
            {
                // PostgreSQL md5() returns the lowercase hex digest of the bound password, so the
                // stored matkhau must be in that same form; manv is compared case-insensitively.
                string selectStatement = " SELECT   EXISTS( SELECT * FROM " + this.oTableName.tbl_dmnhanvien + " WHERE    UPPER(manv) = UPPER(:manv) AND " +
                                         "           matkhau = MD5(:password)  ) ";

                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);

                dbCommand.Parameters.AddWithValue("manv", manv);

                dbCommand.Parameters.AddWithValue("password", password);

                flg = Convert.ToBoolean(dbCommand.ExecuteScalar());
            }

            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return flg;
        }

        /*
       * @param：mã đối tượng cần kiểm tra xem mã đối tượng có phải là bảo hiểm không
       * return: true: là đối tượng bảo hiểm
       *         false: ko là bảo hiểm
       * */
        public bool KiemDoiTuongBaoHiem(string pMaDT)
        {
            bool flg = false;

            try
            {
                // Counts as insured only when bhyt is 1 or 2; other values and null do not.
                string selectStatement = " SELECT   EXISTS( SELECT *" +
                                         "  FROM current.dmdoituong" +
                                         "  WHERE madt ='" + pMaDT + "'" +
                                         "    and bhyt in (1,2)  ) ";


                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                flg = Convert.ToBoolean(dbCommand.ExecuteScalar());
            }

            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return flg;
        }

        /*
       * @param：tên column cần kiểm tra xem có tồn tại hay không
       * return: true: tồn tại
       *         false: ko tồn tại
       * */
        public bool CheckColumn(string pCol, string pTable, string pDatabase)
        {
            bool flg = false;

            try
            {
                // The schema is fixed to 'current'. pDatabase, pTable and pCol must equal the
                // catalog names exactly, and PostgreSQL stores unquoted names in lower case.
                string selectStatement = " SELECT   EXISTS( SELECT * FROM information_schema.columns " +
                                         "  WHERE    table_catalog = '" + pDatabase + "' " +
                                         "          and table_schema = 'current' " +
                                         "          and table_name = '" + pTable + "'" +
                                         "          and column_name = '" + pCol + "'  ) ";


                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                flg = Convert.ToBoolean(dbCommand.ExecuteScalar());
            }

            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return flg;
        }


        /*
      * hàm kiểm tra table này có hay không
      * @param: table string, column string
      * */
        public bool CheckTable(string pTable)
        {
            bool flg = false;

            try
            {
                // The stored name is lowered but pTable is not, so a mixed-case argument finds
                // nothing. pg_tables covers every schema and excludes views, so a same-named table
                // in another schema also yields true.
                string selectStatement = " SELECT   EXISTS( " +
                                         "     SELECT * FROM pg_tables WHERE " +
                                         "    lower(tablename) = '" + pTable + "'  ) ";


                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                flg = Convert.ToBoolean(dbCommand.ExecuteScalar());
            }

            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return flg;
        }

        /*
        * hàm kiểm tra table này có hay không
        * @param: table string, column string
        * */
        public bool EXISTS_TABLE(string pSchema, string pTable)
        {
            bool flg = false;

            try
            {
                // information_schema.tables lists views as well as tables, and only objects the
                // current role has some privilege on; names are compared case-sensitively.
                string selectStatement = " SELECT EXISTS ( SELECT * " +
                                         " FROM information_schema.tables " +
                                         " WHERE table_schema = '" + pSchema + "'" +
                                         " AND table_name = '" + pTable + "')";

                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                flg = Convert.ToBoolean(dbCommand.ExecuteScalar());
            }

            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return flg;
        }

        /*
        * hàm kiểm tra table này có hay không
        * @param: table string, column string
        * */
        public bool EXISTS_DATA(string pSchema, string pTable)
        {
            bool flg = false;

            try
            {
                // Schema and table are pasted in as identifiers. LIMIT 1 lets the server stop at
                // the first row, and a missing table raises an NpgsqlException that is rethrown.
                string selectStatement = " SELECT   EXISTS( " +
                                         "     SELECT * FROM " + pSchema + "." + pTable + " LIMIT 1 ) ";

                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                flg = Convert.ToBoolean(dbCommand.ExecuteScalar());
            }

            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return flg;
        }

        /*
       * hàm kiểm tra tên trạm có hay không
       * @param: pTenTS
       * */
        public bool CheckTenTS(string pTenTS)
        {
            bool flg = false;

            try
            {
                // The stored tents is lowered but the argument is not, so callers pass pTenTS
                // already in lower case.
                string selectStatement = " SELECT   EXISTS( " +
                                         "     SELECT * FROM current.system WHERE " +
                                         "    lower(tents) = '" + pTenTS + "'  ) ";


                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                flg = Convert.ToBoolean(dbCommand.ExecuteScalar());
            }

            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return flg;
        }

        /*
       * kiểm tra nhóm có hay không
       * @param: pNhom
       * */
        public bool CheckLoaiXN(string pLoaiXN)
        {
            bool flg = false;

            try
            {
                // Same lower-case rule as CheckTenTS, applied to the loaixn column of dmloaixn.
                string selectStatement = " SELECT EXISTS(" +
                                        "  SELECT * " +
                                        "  FROM current.dmloaixn " +
                                        "  WHERE lower(loaixn) = '" + pLoaiXN + "')";


                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                flg = Convert.ToBoolean(dbCommand.ExecuteScalar());
            }

            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return flg;
        }

        /*
     * kiểm tra nhóm có hay không
     * @param: pNhom
     * */
        public bool CheckTHPhieu(string pNamKT, string pLoaiXN)
        {
            bool flg = false;

            try
            {
                // namkt is trimmed before the comparison, so stored values with padding still
                // match a clean year string; loaixn is compared lowered.
                string selectStatement = " SELECT EXISTS(" +
                                         "  SELECT * " +
                                         "  FROM current.capsoct " +
                                         "  WHERE trim(namkt) = '" + pNamKT + "' " +
                                         "      AND lower(loaixn) = '" + pLoaiXN + "')";


                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                flg = Convert.ToBoolean(dbCommand.ExecuteScalar());
            }

            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return flg;
        }

        /*
       * hàm kiểm tra giá trị có hay không
       * @param: value string, tableCng = phiquan, hamgs, columnCompare = macn, ma_cng
       * */
        public bool CheckValues(string pValue, string pTable, string pCol)
        {
            bool flg = false;

            try
            {
                // Table and column are pasted in as identifiers and the value is quoted as text,
                // so the check works on any table reachable by that name.
                string selectStatement = " SELECT EXISTS(" +
                                         "     SELECT * FROM " + pTable + " WHERE " + pCol + " = '" + pValue + "'  ) ";

                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                flg = Convert.ToBoolean(dbCommand.ExecuteScalar());
            }

            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return flg;
        }
        /*
         * Lấy id tiếp theo của bảng system
         * */
        public int GetMaxIDSystem()
        {
            int iIDMax = 0;
            // max(id) of an empty table is NULL, which reaches Convert.ToInt32 as DBNull and
            // throws InvalidCastException; otherwise a max of 41, for example, gives 42.
            string selectStatement = "select max(id) from current.system";
            iIDMax = Convert.ToInt32(GetOneValue(selectStatement));
            return iIDMax + 1;
        }


        /*
        * hàm kiểm tra tháng đã khóa chưa
        * @param: thangkt string, namkt string
        * */
        public virtual bool CheckKhoaThang(string pThangkt, string pNamkt)
        {

            // current.isnull is a function in the database's current schema. If the month has no
            // row, GetOneValue returns null and Convert.ToBoolean(null) gives false, so an unknown
            // month counts as not locked.
            string selectStatement = " select current.isnull(dakhoa,false) as dakhoa " +
                                     " from current.thangkt " +
                                     " where thangkt = '" + pThangkt + "'" +
                                     "   and namkt   = '" + pNamkt + "'";
            object val = GetOneValue(selectStatement);
            return Convert.ToBoolean(val);
        }

        /*
       * kiểm tra xem khoa thang của kho hien tai có khóa ko
       */
        public int CheckKhoaKho(string pMaKhoCP)
        {
            // A missing store returns null, and Convert.ToInt16(null) is 0, so an unknown store
            // counts as unlocked; the short is widened to int.
            string sSQL = " SELECT COALESCE(khoa,0) as khoa " +
                        "   FROM current.dmkhocp " +
                        "   WHERE khocp ='" + pMaKhoCP + "'";
            object val = GetOneValue(sSQL);
            return Convert.ToInt16(val);
        }
        /*
        * hàm kiểm tra ngày đã khóa chưa
        * @param: pNgay int, thangkt string, namkt string
        * */
        public virtual bool CheckKhoaNgay(int pNgay, string pThangkt, string pNamkt)
        {
            string selectStatement;
            string telTempDate;

            // Builds the thang key as month, slash, year; for example '03' and year Y give '03/Y',
            // so the stored thang text must use the same form.
            telTempDate = pThangkt + "/" + pNamkt;
            selectStatement = " select current.isnull(dakhoa,false) as dakhoa " +
                              " from current.ngaylv " +
                              " where thang = '" + telTempDate + "'" +
                              "       and cast(to_char(ngay, 'yyyyMMdd') as numeric) = " + pNgay.ToString();

            object val = GetOneValue(selectStatement);
            // A missing day gives null, which converts to false, as in CheckKhoaThang.
            return Convert.ToBoolean(val);
        }
        /*
        * hàm kiểm tra mã thẻ mã BN đang thu 20%
        * @param: pMaThe
        * */
        public bool KiemTraThu20(string pMaThe)
        {
            bool flg = false;
            // True when any dmchucai row for the card code has ptthu above zero; a null ptthu
            // fails the comparison.
            string selectStatement = " SELECT * FROM current.dmchucai " +
                                     " WHERE macc = '" + pMaThe + "' and ptthu > 0 ";
            Hashtable hash = GetOneRow(selectStatement);
            if (hash.Count > 0)
            {
                flg = true;
            }
            else
            {
                flg = false;
            }
            return flg;
        }

        public bool KiemTraThangKT(string pThangKT, string pNamKT)
        {
            bool flg = false;
            // Requires dakhoa to be exactly true, so a null dakhoa counts as unlocked, the same
            // outcome CheckKhoaThang reaches through isnull.
            string selectStatement = " SELECT * FROM current.thangkt " +
                                     " WHERE thangkt = '" + pThangKT + "' AND namkt = '" + pNamKT + "' AND dakhoa = true ";
            Hashtable hash = GetOneRow(selectStatement);
            if (hash.Count > 0)
            {
                flg = true;
            }
            else
            {
                flg = false;
            }
            return flg;
        }
        /*
        * hàm trả về bản ghi nếu trùng với macc
        * @param: pMaThe
        * */
        public Hashtable TraVeDongThu20(string pMaThe)
        {
            // Returns every column of the first matching row, or an empty Hashtable.
            string selectStatement = " SELECT * FROM current.dmchucai " +
                                     " WHERE macc = '" + pMaThe + "'";
            return GetOneRow(selectStatement);
        }
        /*
        * hàm trả về bản ghi nếu trùng với macc
        * @param: pMaThe
        * */
        public object TraVeBienThu(string pMaThe, string pField)
        {
            // pField is both the selected column and the reader key, so it must be a plain column
            // name. An expression would get a generated name, and the lookup by name would then
            // throw IndexOutOfRangeException.
            string selectStatement = " SELECT " + pField + " FROM  current.dmchucai WHERE macc = '" + pMaThe + "'";
            return GetOneValue(selectStatement, pField);

        }

        /*
        * hàm lấy hàng hoá
        * @param: pThang, pNam, pMaHH
        * */
        public DataTable GetCacLoHangHoa(string pThang, string pNam, string pMaHH, string pKhoCP)
        {
            string strsql = "";

            try
            {
                // The xuattheohandung setting changes only the ORDER BY: '1' orders lots by expiry
                // within each uutien, and any other value orders by uutien then oid.
                if (LibraryApp.ClsThamSo.GetThamSo("xuattheohandung") != "1")
                {
                    strsql = "";

                    strsql += " select a.mahh, b.tenhh, b.dvt, a.giavat, a.giaxuat, coalesce(a.giabhyt, 0) as giabhyt, coalesce(a.giakc, 0) as giakc, a.handung, ";
                    // toncuoi comes back net of tamxuat, with a null in either treated as 0, so
                    // the caller sees the quantity still free to issue.
                    strsql += "    a.visa, a.solo, coalesce(a.toncuoi, 0) - coalesce(a.tamxuat, 0)  as toncuoi, ";
                    // tyle_tt is divided by 100 in SQL, and an item without a route gets an empty
                    // duongdung instead of null.
                    strsql += "    coalesce(b.tyle_tt, 0)/100 as tyle_tt, COALESCE(dd.duongdung,'') as duongdung ";
                    strsql += " from " + oTableName.tbl_c_pstonkho + " a ";
                    strsql += " left join current.dmthuoc b on a.mahh = b.mahh ";
                    strsql += " LEFT JOIN current.dmduongdung dd ON b.madd = dd.madd ";
                    strsql += " where a.mahh = '" + pMaHH + "' ";
                    strsql += "   and a.thangkt = '" + pThang + "'";
                    strsql += "   and a.namkt = '" + pNam + "'";
                    strsql += "   and a.khocp = '" + pKhoCP + "' ";
                    // Rows with toncuoi 0, uutien '2' rows and deleted rows are excluded, and
                    // coalesce(madv,'') = '' keeps only store rows not tied to a unit.
                    strsql += "   and a.toncuoi != 0 ";
                    strsql += "   and a.uutien != '2' ";
                    strsql += "   and a.xoa = 0 ";
                    strsql += "   and coalesce(a.madv, '') = '' ";
                    strsql += " order by a.uutien, a.oid ";
                }
                else
                {
                    strsql += " select a.mahh, b.tenhh, b.dvt, a.giavat, a.giaxuat, coalesce(a.giabhyt, 0) as giabhyt, coalesce(a.giakc, 0) as giakc, a.handung, ";
                    strsql += "    a.visa, a.solo, coalesce(a.toncuoi, 0) - coalesce(a.tamxuat, 0)  as toncuoi, ";
                    strsql += "    coalesce(b.tyle_tt, 0)/100 as tyle_tt, COALESCE(dd.duongdung,'') as duongdung ";
                    strsql += " from " + oTableName.tbl_c_pstonkho + " a ";
                    strsql += " left join current.dmthuoc b on a.mahh = b.mahh ";
                    strsql += " LEFT JOIN current.dmduongdung dd ON b.madd = dd.madd ";
                    strsql += " where a.mahh = '" + pMaHH + "' ";
                    strsql += "   and a.thangkt = '" + pThang + "'";
                    strsql += "   and a.namkt = '" + pNam + "'";
                    strsql += "   and a.khocp = '" + pKhoCP + "' ";
                    strsql += "   and a.toncuoi != 0 ";
                    strsql += "   and a.uutien != '2' ";
                    strsql += "   and a.xoa = 0 ";
                    strsql += "   and coalesce(a.madv, '') = '' ";
                    // The CASE turns the handung text into a sortable string. Empty text gives
                    // '0'; a length of 4 to 7 is read as m/yyyy and becomes yyyy followed by the
                    // two-digit month; any other length is read as d/m/yyyy and becomes yyyymmdd,
                    // so day 5 month 7 gives yyyy then '07' then '05'. Text order then follows
                    // calendar order, with '0' ahead of any year.
                    strsql += " order by a.uutien, " +
                                "	CASE        " +
                                "		WHEN COALESCE(a.handung, '') = '' THEN     " +
                                "			'0'    " +
                                "		WHEN length(COALESCE(a.handung, '')) BETWEEN 4     " +
                                "		AND 7 THEN     " +
                                "			(  " +
                                "				lpad (split_part (a.handung, '/', 2),4,'0')  " +
                                "					|| lpad (split_part (a.handung, '/', 1),2,'0')  " +
                                "			)   " +
                                "		ELSE     " +
                                "			(  " +
                                "				lpad (split_part (a.handung, '/', 3),4,'0')  " +
                                "					|| lpad (split_part (a.handung, '/', 2),2,'0')  " +
                                "		|| lpad (split_part (a.handung, '/', 1),2,'0')  " +
                                "			)     " +
                                "	END, a.oid ";
                }
            }
            catch (Exception)
            {
            }

            // GetTable(string, string) uses strsql whenever it is non-empty, so the empty table
            // name plays no part.
            return GetTable("", strsql);
        }
        /*
   * hàm kiểm tra Thuoc ICD
   * @param: pMaHH
   * */
        public bool KiemTraThuocICD(string pMaHH)
        {
            bool flg = false;
            // True when the drug has any row in cauhinh_thuoc_icd, whatever its maicd.
            string selectStatement = " SELECT *" +
                                     "  FROM current.cauhinh_thuoc_icd" +
                                     "  WHERE mahh    = '" + pMaHH + "'";
            Hashtable hash = GetOneRow(selectStatement);
            if (hash.Count > 0)
            {
                flg = true;
            }
            else
            {
                flg = false;
            }
            return flg;
        }
        /*
       * hàm kiểm tra Thuoc ICD
       * @param: pMaHH
       * */
        public bool KiemTraThuocICD(string pMaHH, string pMaICD)
        {
            bool flg = false;
            // Narrows the same check to one drug and ICD pair, compared exactly.
            string selectStatement = " SELECT *" +
                                     "  FROM current.cauhinh_thuoc_icd" +
                                     "  WHERE mahh    = '" + pMaHH + "' AND maicd ='" + pMaICD + "'";
            Hashtable hash = GetOneRow(selectStatement);
            if (hash.Count > 0)
            {
                flg = true;
            }
            else
            {
                flg = false;
            }
            return flg;
        }
        /*
         * hàm kiểm tra chỉ định thuốc
         * @param: pMaHH
         * */
        public Hashtable KiemTraChiDinhThuoc(string pMaHH)
        {
            string sSQL = "";
            try
            {
                sSQL += " SELECT mahh, chidinh ";
                sSQL += " FROM current.dmtoathuoc ";
                // Both sides are upper-cased, so the drug code matches regardless of case. LIMIT 1
                // returns at most one row, and an unknown code gives an empty Hashtable.
                sSQL += " WHERE upper(COALESCE(mahh, '')) = upper('" + pMaHH + "') ";
                sSQL += " LIMIT 1";

                return GetOneRow(sSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /*
         * hàm kiểm tra chỉ định cls
         * @param: pMaHH
         * */
        public Hashtable KiemTraChiDinhCLS(string pMaCLS)
        {
            string sSQL = "";
            try
            {
                sSQL += " SELECT macls, chidinh ";
                sSQL += " FROM current.dmcls ";
                sSQL += " WHERE upper(COALESCE(macls, '')) = upper('" + pMaCLS + "') ";
                // Only service rows in use (sudung 1, with null counting as 0) are returned.
                sSQL += " AND COALESCE(sudung,0) = 1 ";
                sSQL += " LIMIT 1";

                return GetOneRow(sSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /*
        * hàm kiểm tra Lô pstonkho có hay không.
        * @param: pThang, pNam, pMaHH, pGiaVat, pGiaXuat, pHalHang
        * */
        public bool KiemTraLoTonKho(string pThang, string pNam, string pMaHH, object pGiaVat, object pGiaXuat, string pHanDung, string pKhoCP)
        {
            bool flg = false;
            // A lot is identified by store, month, year, drug, giavat, giaxuat and handung,
            // limited to non-deleted rows with no madv. The two price objects are spliced through
            // ToString, so they must render as SQL number literals.
            string selectStatement = " SELECT *" +
                                    "  FROM " + oTableName.tbl_c_pstonkho + "" +
                                    "  WHERE khocp    = '" + pKhoCP + "'" +
                                    "   and thangkt = '" + pThang + "'" +
                                    "   and namkt   = '" + pNam + "'" +
                                    "   and xoa = 0 " +
                                    "   and mahh    = '" + pMaHH + "'" +
                                    "   and giavat  = " + pGiaVat + "" +
                                    "   and giaxuat =  " + pGiaXuat + "" +
                                    "   and coalesce(handung,'')='" + pHanDung + "'" +
                                    "   and coalesce(madv,'') = ''";
            Hashtable hash = GetOneRow(selectStatement);
            if (hash.Count > 0)
            {
                flg = true;
            }
            else
            {
                flg = false;
            }
            return flg;
        }

        /*
        * hàm kiểm tra Lô pstonkho tu truc có hay không.
        * @param: pThang, pNam, pMaHH, pGiaVat, pGiaXuat, pHalHang
        * */
        public bool KiemTraLoTonKhoTuTruc(string pThang, string pNam, string pMaHH, object pGiaVat, object pGiaXuat, string pHanDung, string pKhoTuTruc)
        {
            bool flg = false;
            // Same lot key as KiemTraLoTonKho but located by madv instead of khocp, and without
            // the empty-madv test.
            string selectStatement = " SELECT *" +
                                    "  FROM " + oTableName.tbl_c_pstonkho + "" +
                                    "  WHERE madv    = '" + pKhoTuTruc + "'" +
                                    "   and thangkt = '" + pThang + "'" +
                                    "   and namkt   = '" + pNam + "'" +
                                    "   and xoa = 0 " +
                                    "   and mahh    = '" + pMaHH + "'" +
                                    "   and giavat  = " + pGiaVat + "" +
                                    "   and giaxuat =  " + pGiaXuat + "" +
                                    "   and coalesce(handung,'')='" + pHanDung + "'" ;
            Hashtable hash = GetOneRow(selectStatement);
            if (hash.Count > 0)
            {
                flg = true;
            }
            else
            {
                flg = false;
            }
            return flg;
        }

        /*
        * hàm kiểm tra toa xuất viện
        * @param: pMaBN, pMaBA, pNoiTru
        * */
        public bool KiemTraToaXuatVien(string pMaBN, string pMaBA, int pNoiTru)
        {
            bool flg = false;
            // True when the patient and record have any non-deleted document with toaxv 1 for the
            // given noitru value.
            string selectStatement = " SELECT toaxv " +
                                     " FROM current.chungtu " +
                                     " WHERE mabn ='" + pMaBN + "'" +
                                     "   AND makh='" + pMaBA + "'" +
                                     "   AND COALESCE(toaxv,0) = 1" +
                                     "   AND COALESCE(xoa,0) = 0" +
                                     "   AND noitru = " + pNoiTru.ToString();
            Hashtable hash = GetOneRow(selectStatement);
            if (hash.Count > 0)
            {
                flg = true;
            }
            else
            {
                flg = false;
            }
            return flg;
        }

        /*
        * hàm kiểm tra toa xuất viện
        * @param: pMaBN, pMaBA, pNoiTru
        * */
        public bool KiemTraToaXuatVienNT(string pMaBN, string pMaBA, int pNoiTru)
        {
            bool flg = false;
            // Nets the value of the document lines: thanhtien counts as plus for loaixn 'xbb' and
            // as minus for 'nkt' and 'ttt', and other types add nothing. For example, xbb 500 and
            // nkt 200 give 300, so the result is true; xbb 500 and ttt 500 give 0, so it is false.
            string selectStatement = " SELECT COALESCE(sum(tienx-tient),0) as ttien " +
                                    " FROM (" + 
                                    " SELECT CASE WHEN loaixn =" +
                                                "'xbb'" +
                                                "	THEN thanhtien else 0 " +
                                                "	end as tienx, " +
                                                "       CASE WHEN loaixn IN (" +
                                                "'nkt'" +
                                                "			,'ttt'" +
                                                "		) " +
                                                "	THEN thanhtien else 0 " +
                                                "	end as tient" +
                                    " FROM current.chungtu " +
                                     " WHERE mabn ='" + pMaBN + "'" +
                                     "   AND makh='" + pMaBA + "'" +
                                     "   AND COALESCE(toaxv,0) = 1" +
                                     "   AND COALESCE(xoa,0) = 0" +
                                     "   AND noitru = " + pNoiTru.ToString() + ") as tam ";
            // The outer sum without GROUP BY yields one row, so the hash holds ttien here, and
            // COALESCE supplies 0 when no document matches.
            Hashtable hash = GetOneRow(selectStatement);
            if (hash.Count > 0)
            {
                // Convert.ToInt64 rounds to the nearest whole number, so a net of 0.4 becomes 0
                // and returns false, while 0.6 becomes 1 and returns true.
                if (Convert.ToInt64(hash["ttien"]) > 0)
                    flg = true;
                else
                    flg = false;
            }
            return flg;
        }

        /*
        * hàm kiểm tra Lô Tu Truc có hay không.
        * @param: pThang, pNam, pMaHH
        * */
        public DataTable GetCacLoHangHoaTuTruc(string pThang, string pNam, string pMaHH, string pKhoCP, string pOrder)
        {
            // Lists the positive lots of one unit cabinet; pKhoCP is compared with madv, not
            // khocp.
            string strsql = "";

            /* và toncuoi lớn hơn 0 để hiện thị ,nếu cần loại bỏ -> và toncuoi != 0 
             * và bỏ dòng có groud by*/
            try
            {

                if (LibraryApp.ClsThamSo.GetThamSo("xuattheohandung") != "1")
                {
                    strsql += " select a.mahh,b.tenhh,b.dvt,a.giavat,a.giaxuat, coalesce(a.giabhyt, 0) as giabhyt, coalesce(a.giakc, 0) as giakc ,a.handung,";
                    // tondau + nhap - xuat is null if any of the three is null, and coalesce then
                    // counts that row as 0.
                    strsql += "    a.visa,a.solo, sum(COALESCE(a.tondau + a.nhap - a.xuat,0)) as toncuoi, ";
                    strsql += "    coalesce(b.tyle_tt, 0)/100 as tyle_tt, COALESCE(dd.duongdung,'') as duongdung ";
                    strsql += " from " + oTableName.tbl_c_pstonkho + " a ";
                    strsql += " left join current.dmthuoc b on a.mahh = b.mahh ";
                    strsql += " LEFT JOIN current.dmduongdung dd ON b.madd = dd.madd ";
                    strsql += " where a.mahh  = '" + pMaHH + "' ";
                    strsql += "   and a.thangkt = '" + pThang + "'";
                    strsql += "   and a.namkt   = '" + pNam + "'";
                    strsql += "   and a.madv = '" + pKhoCP + "' ";
                    strsql += "   and a.xoa = 0 ";
                    strsql += "   and a.uutien  != '2' "; //dòng không phải total
                    strsql += "   group by a.mahh, b.tenhh, b.dvt, a.giavat, a.giaxuat, a.giabhyt, a.giakc, ";
                    // The grouping includes a.oid, so every group is a single stored row and each
                    // sum equals that row's own value; HAVING keeps only rows whose computed
                    // balance is above zero.
                    strsql += "   a.handung, a.visa, a.solo, a.uutien, a.oid, b.tyle_tt, dd.duongdung ";
                    strsql += "   having sum(COALESCE(a.tondau + a.nhap - a.xuat,0)) > 0 ";
                    strsql += " order by a.uutien, a.oid ";
                }
                else
                {
                    strsql += " select a.mahh,b.tenhh,b.dvt,a.giavat,a.giaxuat, coalesce(a.giabhyt, 0) as giabhyt, coalesce(a.giakc, 0) as giakc ,a.handung,";
                    strsql += "    a.visa,a.solo, sum(COALESCE(a.tondau + a.nhap - a.xuat,0)) as toncuoi, ";
                    strsql += "    coalesce(b.tyle_tt, 0)/100 as tyle_tt, COALESCE(dd.duongdung,'') as duongdung ";
                    strsql += " from " + oTableName.tbl_c_pstonkho + " a ";
                    strsql += " left join current.dmthuoc b on a.mahh = b.mahh ";
                    strsql += " LEFT JOIN current.dmduongdung dd ON b.madd = dd.madd ";
                    strsql += " where a.mahh  = '" + pMaHH + "' ";
                    strsql += "   and a.thangkt = '" + pThang + "'";
                    strsql += "   and a.namkt   = '" + pNam + "'";
                    strsql += "   and a.madv = '" + pKhoCP + "' ";
                    strsql += "   and a.xoa = 0 ";
                    strsql += "   and a.uutien  != '2' "; //dòng không phải total
                    strsql += "   group by a.mahh, b.tenhh, b.dvt, a.giavat, a.giaxuat, a.giabhyt, a.giakc, ";
                    strsql += "   a.handung, a.visa, a.solo, a.uutien, a.oid, b.tyle_tt,dd.duongdung ";
                    strsql += "   having sum(COALESCE(a.tondau + a.nhap - a.xuat,0)) > 0 ";
                    // Same expiry ordering as in GetCacLoHangHoa.
                    strsql += " order by a.uutien, " +
                                "	CASE        " +
                                "		WHEN COALESCE(a.handung, '') = '' THEN     " +
                                "			'0'    " +
                                "		WHEN length(COALESCE(a.handung, '')) BETWEEN 4     " +
                                "		AND 7 THEN     " +
                                "			(  " +
                                "				lpad (split_part (a.handung, '/', 2),4,'0')  " +
                                "					|| lpad (split_part (a.handung, '/', 1),2,'0')  " +
                                "			)   " +
                                "		ELSE     " +
                                "			(  " +
                                "				lpad (split_part (a.handung, '/', 3),4,'0')  " +
                                "					|| lpad (split_part (a.handung, '/', 2),2,'0')  " +
                                "		|| lpad (split_part (a.handung, '/', 1),2,'0')  " +
                                "			)     " +
                                "	END, a.oid ";
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return GetTable("", strsql);
        }

        /*
       * hàm kiểm tra Lô Tu Truc có hay không.
       * @param: pThang, pNam, pMaHH
       * */
        public DataTable GetCacLoHangHoaTuTruc_TheoKhoCP(string pThang, string pNam, string pMaHH, string pMaTuTruc, string pKhoCPC)
        {
            // Same cabinet listing as GetCacLoHangHoaTuTruc, further limited to items that appear
            // in dmkho under pKhoCPC.
            string strsql = "";

            /* và toncuoi lớn hơn 0 để hiện thị ,nếu cần loại bỏ -> và toncuoi != 0 
             * và bỏ dòng có groud by*/
            try
            {

                if (LibraryApp.ClsThamSo.GetThamSo("xuattheohandung") != "1")
                {
                    strsql += " select a.mahh,b.tenhh,b.dvt,a.giavat,a.giaxuat, coalesce(a.giabhyt, 0) as giabhyt, coalesce(a.giakc, 0) as giakc ,a.handung,";
                    strsql += "    a.visa,a.solo, sum(COALESCE(a.tondau + a.nhap - a.xuat,0)) as toncuoi, ";
                    strsql += "    coalesce(b.tyle_tt, 0)/100 as tyle_tt, COALESCE(dd.duongdung,'') as duongdung ";
                    strsql += " from " + oTableName.tbl_c_pstonkho + " a ";
                    strsql += " left join current.dmthuoc b on a.mahh = b.mahh ";
                    strsql += " LEFT JOIN current.dmduongdung dd ON b.madd = dd.madd ";
                    strsql += " where a.mahh  = '" + pMaHH + "' ";
                    strsql += "    and a.thangkt = '" + pThang + "'";
                    strsql += "    and a.namkt   = '" + pNam + "'";
                    strsql += "    and a.madv = '" + pMaTuTruc + "' ";
                    strsql += "    and a.xoa = 0 ";
                    strsql += "    and a.uutien  != '2' "; //dòng không phải total
                    // mahh is already fixed to pMaHH, so this subquery only decides whether the
                    // whole result is kept or empty.
                    strsql += "    AND a.mahh in (select mahh from current.dmkho  where makho ='"+pKhoCPC+"') ";
                    strsql += "   group by a.mahh, b.tenhh, b.dvt, a.giavat, a.giaxuat, a.giabhyt, a.giakc, ";
                    strsql += "   a.handung, a.visa, a.solo, a.uutien, a.oid, b.tyle_tt, dd.duongdung ";
                    strsql += "   having sum(COALESCE(a.tondau + a.nhap - a.xuat,0)) > 0 ";
                    strsql += " order by a.uutien, a.oid ";
                }
                else
                {
                    strsql += " select a.mahh,b.tenhh,b.dvt,a.giavat,a.giaxuat, coalesce(a.giabhyt, 0) as giabhyt, coalesce(a.giakc, 0) as giakc ,a.handung,";
                    strsql += "    a.visa,a.solo, sum(COALESCE(a.tondau + a.nhap - a.xuat,0)) as toncuoi, ";
                    strsql += "    coalesce(b.tyle_tt, 0)/100 as tyle_tt, COALESCE(dd.duongdung,'') as duongdung ";
                    strsql += " from " + oTableName.tbl_c_pstonkho + " a ";
                    strsql += " left join current.dmthuoc b on a.mahh = b.mahh ";
                    strsql += " LEFT JOIN current.dmduongdung dd ON b.madd = dd.madd ";
                    strsql += " where a.mahh  = '" + pMaHH + "' ";
                    strsql += "   and a.thangkt = '" + pThang + "'";
                    strsql += "   and a.namkt   = '" + pNam + "'";
                    strsql += "   and a.madv = '" + pMaTuTruc + "' ";
                    strsql += "   and a.xoa = 0 ";
                    strsql += "   and a.uutien  != '2' "; //dòng không phải total
                    strsql += "    AND a.mahh in (select mahh from current.dmkho  where makho ='"+pKhoCPC+"') ";
                    strsql += "   group by a.mahh, b.tenhh, b.dvt, a.giavat, a.giaxuat, a.giabhyt, a.giakc, ";
                    strsql += "   a.handung, a.visa, a.solo, a.uutien, a.oid, b.tyle_tt, dd.duongdung ";
                    strsql += "   having sum(COALESCE(a.tondau + a.nhap - a.xuat,0)) > 0 ";
                    strsql += " order by a.uutien, " +
                                "	CASE        " +
                                "		WHEN COALESCE(a.handung, '') = '' THEN     " +
                                "			'0'    " +
                                "		WHEN length(COALESCE(a.handung, '')) BETWEEN 4     " +
                                "		AND 7 THEN     " +
                                "			(  " +
                                "				lpad (split_part (a.handung, '/', 2),4,'0')  " +
                                "					|| lpad (split_part (a.handung, '/', 1),2,'0')  " +
                                "			)   " +
                                "		ELSE     " +
                                "			(  " +
                                "				lpad (split_part (a.handung, '/', 3),4,'0')  " +
                                "					|| lpad (split_part (a.handung, '/', 2),2,'0')  " +
                                "		|| lpad (split_part (a.handung, '/', 1),2,'0')  " +
                                "			)     " +
                                "	END, a.oid ";
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return GetTable("", strsql);
        }

        /*
       * hàm kiểm tra hang hoa ton kho == 0 before insert update
       * @param: pThang, pNam, pMaHH, pKhoCP
       * */
        public Hashtable GetHangHoaTonKho(string pThangkt, string pNamkt, string pMaHH, string pKhoCP)
        {
            // Returns one non-zero store lot of the drug for the month, with its names from
            // dmthuoc. Without ORDER BY, which lot comes first is up to the server when there are
            // several.
            string selectStatement = " select a.mahh, tenhh, dvt, giavat, giaxuat,handung, coalesce(toncuoi,0) as toncuoi " +
                                     " from  " +
                                     " ( select mahh,giavat,giaxuat,handung,toncuoi" +
                                     "   from " + oTableName.tbl_c_pstonkho +
                                    "   where mahh = '" + pMaHH + "' and khocp = '" + pKhoCP + "' and coalesce(madv, '') = '' and coalesce(xoa, 0) = 0 " +
                                    " and toncuoi != 0 and thangkt =  '" + pThangkt + "' and namkt = '" + pNamkt + "'  " +
                                     " ) a left outer join current.dmthuoc b on a.mahh = b.mahh ";
            return GetOneRow(selectStatement);
        }
        /*
       * hàm kiểm tra hang hoa tu truc ton kho == 0 before insert update
       * @param: pThang, pNam, pMaHH, pKhoCP
       * */
        public Hashtable GetHangHoaTonKhoTuTruc(string pThang, string pNam, string pMaHH, string pKhoCP)
        {
            // Cabinet version: located by madv instead of khocp, and it uses the schema's isnull
            // function on toncuoi.
            string selectStatement = " select a.mahh, tenhh, dvt, giavat, giaxuat,handung, current.isnull(toncuoi,0) as toncuoi " +
                                    " from  " +
                                    " ( select mahh,giavat,giaxuat,handung,toncuoi" +
                                    "   from " + oTableName.tbl_c_pstonkho +
                                    "   where mahh = '" + pMaHH + "' and madv = '" + pKhoCP + "' and coalesce(xoa, 0) = 0 " +
                                    " and toncuoi != 0 and thangkt =  '" + pThang + "' and namkt = '" + pNam + "'  " +
                                    " ) a left outer join current.dmthuoc b on a.mahh = b.mahh ";
            return GetOneRow(selectStatement);
        }
        /*
       * hàm lấy hàng hoá từ dmthuoc
       * @param: pMaICD
       *
       * */
        public string GetKQCDoan(string pMaICD)
        {
            string selectStatement = "select tenviet as kqcdoan " +
                                    " from current.dmicd " +
                                    " where upper(maicd) = '" + pMaICD.ToUpper() + "'";
            // Both sides are upper-cased; an unknown code or a null name gives an empty string. A
            // null pMaICD throws NullReferenceException before any query runs.
            return GetOneValue(selectStatement)?.ToString() ?? "";
        }
        /*
       * hàm lấy tên NV từ dmnhanvien
       * @param: pManv
       *
       * */
        public string GetHoTenNV(string pManv)
        {
            // In PostgreSQL, || with a null operand yields null, so a missing holot or ten makes
            // the whole name DBNull, which ToString turns into an empty string.
            string selectStatement = "select holot || ' ' || ten as hoten " +
                                 " from current.dmnhanvien " +
                                 " where upper(manv) = '" + pManv.ToUpper() + "'";
            return GetOneValue(selectStatement)?.ToString() ?? "";
        }
        /*
      * hàm lấy chữ ký từ dmnhanvien
      * @param: pManv
      *
      */

        public object GetChuKy(string pManv)
        {
            // Returns the raw chuky value: a byte array for a stored bytea, DBNull when empty, or
            // null when the employee code is unknown. GetTableChuKy and getChuky turn these cases
            // into image bytes.
            string selectStatement = "select chuky " +
                                 " from current.dmnhanvien " +
                                 " where manv = '" + pManv + "'";
            return GetOneValue(selectStatement);
        }


        /*
        * hàm kiểm tra lấy tồn cuối 
        * @param: pThang, pNam, pMaHH
        * */
        public double GetHangHoaTonCuoi(string pThangkt, string pNamkt, string pMaHH, string pKhoCP)
        {
            // Single quotes are stripped from the trimmed drug code before it is spliced. The
            // balance is the sum of tondau + nhap - xuat over the drug's store lots minus the sum
            // of tamxuat; lots (10+5-3) and (4+0-1) with tamxuat 2 and 0 give 15 - 2 = 13. GROUP
            // BY mahh yields at most one row.
            string strSQL = " select sum(tondau+nhap-xuat) - sum(coalesce(tamxuat,0)) as toncuoi " +
                        " from " + oTableName.tbl_c_pstonkho +
                        " where mahh  = '" + pMaHH.Trim().Replace("'", "") + "' " +
                        "   and thangkt = '" + pThangkt + "'" +
                        "   and namkt   = '" + pNamkt + "'" +
                        "   and khocp = '" + pKhoCP + "' " +
                        "   and coalesce(madv, '') = '' " +
                        "    and xoa = 0 " +
                        "    and uutien != '2' "+
                        "  group by mahh ";

            // No lots means no row, so val is null, and a sum over only-null terms gives DBNull.
            object val = GetOneValue(strSQL, "toncuoi");
            string s = val?.ToString() ?? "";
            // Both null and DBNull become an empty string here and fall back to 0, so the caller
            // gets a number in either case.
            return Convert.ToDouble(s != "" ? val : 0);
        }

        /*
       * hàm kiểm tra lấy tồn cuối  tu truc
       * @param: pThang, pNam, pMaHH
       * */
        public double GetHangHoaTonCuoiTuTruc(string pThangkt, string pNamkt, string pMaHH, string pKhoCP)
        {
            // Cabinet balance: madv is compared case-insensitively, khocp is not checked, and
            // tamxuat is not subtracted.
            string strSQL = " select sum(tondau+nhap-xuat) as toncuoi " +
                        " from " + oTableName.tbl_c_pstonkho +
                        " where mahh  = '" + pMaHH.Trim().Replace("'", "") + "' " +
                        "   and thangkt = '" + pThangkt + "'" +
                        "   and namkt   = '" + pNamkt + "'" +
                        "   and upper(madv) = '" + pKhoCP.ToUpper() + "' " +
                        "    and xoa = 0 " +
                        "    and uutien != '2' " +
                        "  group by mahh ";

            object val = GetOneValue(strSQL, "toncuoi");
            string s = val?.ToString() ?? "";
            return Convert.ToDouble(s != "" ? val : 0);
        }

        /*
        * hàm kiểm tra lấy tồn cuối  tu truc
        * @param: pThang, pNam, pMaHH
        * */
        public double GetHangHoaTonCuoiTuTruc(string pthangkt, string pnamkt, string pmahh, string pmatutruc, string pkhocpc)
        {
            // Names current.pstonkho directly instead of going through oTableName, and counts only
            // items listed in dmkho under pkhocpc, so an unlisted drug reads as 0.
            string strSQL = "";
            strSQL += " SELECT sum(tondau+nhap-xuat) AS toncuoi ";
            strSQL += " FROM current.pstonkho ";
            strSQL += " WHERE mahh = '" + pmahh.Trim().Replace("'", "") + "' ";
            strSQL += "         AND thangkt = '" + pthangkt + "' ";
            strSQL += "         AND namkt = '" + pnamkt + "' ";
            strSQL += "         AND upper(madv) = '" + pmatutruc.ToUpper() + "' ";
            strSQL += "         AND xoa = 0 ";
            strSQL += "         AND uutien != '2' ";
            strSQL += "         AND mahh in (select mahh from current.dmkho  where makho ='"+pkhocpc+"') ";
            strSQL += " GROUP BY  mahh  ";

            object val = GetOneValue(strSQL, "toncuoi");
            
            string s = val?.ToString() ?? "";
            return Convert.ToDouble(s != "" ? val : 0);
        }


        /*
        * hàm lấy hàng hoá từ dmthuoc (DV,HH)
        * @param: pHangHoa
        * */
        public Hashtable GetHangHoa(string pHangHoa)
        {
            // Returns tenhh and dvt of one item, or an empty Hashtable.
            string selectStatement = "select tenhh,dvt from current.dmthuoc a " +
                                     " where a.mahh = '" + pHangHoa + "' ";
            return GetOneRow(selectStatement);
        }

        /*
        * lấy thông tin kho từ tutruc
        * @breif: để phục vụ cho xuất trả khi chọn kho, mã không xác định được kho gốc.
        * @param: pMaTT
        */
        public Hashtable getKhoCPTT(string pMaTT)
        {
            string sSQL = "";
            // The left join keeps units with no store; for those, diengiai, khocpc and khoaduoc
            // come back as DBNull.
            sSQL += " SELECT dv.madv, dv.tendv, dv.khocp, k.diengiai, k.khocpc, k.khoaduoc ";
            sSQL += " FROM current.dmdonvi dv ";
            sSQL += "     LEFT JOIN current.dmkhocp k ON dv.khocp = k.khocp ";
            sSQL += " WHERE dv.madv = '" + pMaTT + "' ";
            sSQL += "     AND COALESCE(dv.xoa, 0) = 0 ";

            return GetOneRow(sSQL);
        }

        /*
         * hàm kiểm tra số chứng từ đã dùng chưa
         * */
        public Hashtable GetSoChungTuXuat(string pSoHD, string pMaBA, int pToaCon, string pMaCon, string pMaDV, string pTraTheoKhoa)
        {
            string sSQL = "";
            string strWhere = "";
            string strKhoaDuoc = "";
            // The macon filter is added only for child prescriptions (pToaCon 1) and the madv
            // filter only when pTraTheoKhoa is '1'; otherwise both stay empty strings.
            if (pToaCon == 1)
            {
                strWhere = " AND coalesce(macon,'') ='" + pMaCon + "'";
            }
            if (pTraTheoKhoa == "1")
            {
                strKhoaDuoc = " AND madv = '" + pMaDV + "'";
            }

            // The comma join with ct.madt = dt.madt is an inner join, so documents whose madt has
            // no dmdoituong row are not found. Only printed (dain 1), non-deleted, non-cabinet
            // (toatutruc 0) documents with an empty kyhieu qualify, and a null toatutruc fails the
            // = 0 test.
            sSQL = " select sohd, makh, ngayhd, giolap as ngaylap, coalesce(toaxv,0) as toaxv, coalesce(thanhtoan,'0') as thanhtoan, ct.madt, dt.tendt, ct.khole " +
                  "  from " + oTableName.tbl_c_chungtu + " as ct, " + oTableName.tbl_dmdoituong + " as dt" +
                  "  where sohd = '" + pSoHD + "'" +
                  "        AND ct.madt = dt.madt" +
                  "        AND makh = '" + pMaBA + "'" +
                  "        AND coalesce(toacon,0) = " + pToaCon.ToString() + strWhere + strKhoaDuoc +
                  "       AND coalesce(ct.xoa,0) = 0" +
                  "       AND toatutruc = 0" +
                  "       AND coalesce(kyhieu,'') = ''" +
                  "        AND dain = 1 ";

            return GetOneRow(sSQL);
        }
        /*
         * hàm kiểm tra số chứng từ trùng
         * */
        public Hashtable getCheckCTTra(string pMaBA, string pMaBN, string pSoCT)
        {
            string sSQL = "";

            // Looks for a live document of this patient and record whose sohdx already points at
            // pSoCT; a non-empty result means that number is already referenced.
            sSQL = " select sohd, makh, thanhtien " +
                    " from current.chungtu ct " +
                  "  where sohdx = '" + pSoCT + "'" +
                  "       AND mabn = '" + pMaBN + "'" +
                  "       AND makh = '" + pMaBA + "'" +
                  "       AND COALESCE(xoa,0) = 0";

            return GetOneRow(sSQL);
        }

        /*
        * hàm lấy hàng hoá từ dmthuoc có dieu kien
        * @param: pHangHoa
        * */
        public Hashtable GetHangHoa(string pHangHoa, string pDieuKien)
        {
            // pDieuKien is appended unchanged after the drug filter, so it must start with its own
            // AND or be empty.
            string selectStatement = "select tenhh, dvt, maloai from current.dmthuoc " +
                                     " where mahh = '" + pHangHoa + "' " + pDieuKien;
            return GetOneRow(selectStatement);
        }

        /*
       * hàm lấy hàng hoá bhyt
       * @param: pHangHoa
       * */
        public object GetHangHoaBHYT(string pHangHoa, string pKhoCP)
        {
            // Reads bhyt from the store's item list rather than from dmthuoc; returns null when
            // the item is not listed.
            string selectStatement = "select bhyt from current.dmkho where makho = '" + pKhoCP + "' and mahh = '" + pHangHoa + "' ";
            return GetOneValue(selectStatement);
        }
        /*
         * hàm lấy hàng hoá thuocK
         * @param: pHangHoa
         * */
        public object GetThuocK(string pHangHoa, string pDieuKien)
        {
            // Same appended-condition rule as GetHangHoa(string, string).
            string selectStatement = "select thuock from current.dmthuoc " +
                                     " where mahh = '" + pHangHoa + "' " + pDieuKien;
            return GetOneValue(selectStatement);
        }
        /*
      * hàm lấy hàng hoá nguồn khác
      * @param: pHangHoa
      * */
        public object GetNguonKhac(string pHangHoa, string pDieuKien)
        {
            string selectStatement = "select nguonkhac from current.dmthuoc " +
                                     " where mahh = '" + pHangHoa + "' " + pDieuKien;
            return GetOneValue(selectStatement);
        }



        /*
       * hàm lấy hàng hoá bhyt
       * @param: pHangHoa
       * */
        public object GetHangHoaBHYT(string pHangHoa)
        {
            // Takes bhyt from the first store-list row belonging to a store with khoaduoc 1. There
            // is no ORDER BY, so if stores disagree the answer depends on row order.
            string selectStatement = "select bhyt " +
                                 " from " + oTableName.tbl_dmkho + " kh " +
                                 " left outer join " + oTableName.tbl_dmkhocp + " kcp on kh.makho = kcp.khocp " +
                                 " where coalesce(kcp.khoaduoc, 0) = 1 and mahh = '" + pHangHoa + "'";
            return GetOneValue(selectStatement);
        }

        /*
        * lấy hang hoa bhyt trên chidinh_tra - trả thuốc
        */
        public object GetHangHoaTraThuocBHYT(string pHangHoa, string pMaKH, decimal giavat, decimal giaban, string handung, string pkhocp, decimal toacon)
        {
            // Finds the issue line ('xbb', not deleted) that this return refers to, by item,
            // record, both prices, expiry, store and toacon. The decimals are spliced through
            // ToString, which follows the current culture, so they must render with a dot.
            string selectStatement = "select bhyt " +
                                "  from " + oTableName.tbl_c_pshdxn + " hd " +
                                "  where mahh = '" + pHangHoa + "' and makh = '" + pMaKH + "' and giavat = " + giavat + "" +
                                "       and giaban = " + giaban + " and coalesce(handung,'') ='" + handung + "' " +
                                "       and khole = '" + pkhocp + "' and toacon = " + toacon + "" +
                                "       and loaixn = 'xbb' and xoa = 0";
            return GetOneValue(selectStatement);
        }
        /*
 * hàm lấy hàng hoá thuocK
 * @param: pHangHoa
 * */
        public object GetHangHoaTraThuocThuocK(string pHangHoa, string pMaKH, decimal giavat, decimal giaban, string handung, string pkhocp, decimal toacon)
        {
            // Same match as GetHangHoaTraThuocBHYT, returning thuock instead.
            string selectStatement = "select thuock " +
                                "  from " + oTableName.tbl_c_pshdxn + " hd " +
                                "  where mahh = '" + pHangHoa + "' and makh = '" + pMaKH + "' and giavat = " + giavat + "" +
                                "       and giaban = " + giaban + " and coalesce(handung,'') ='" + handung + "' and khole = '" + pkhocp + "' and toacon = " + toacon + "" +
                                "       and loaixn = 'xbb' and xoa = 0";
            return GetOneValue(selectStatement);
        }

        /*
         * hàm lấy đối tượng sử dụng thuốc
         * @param: pHangHoa
         * */
        public object GetHangHoaDoiTuong(string pHangHoa)
        {
            // Returns thuocsd of the item, or null.
            string selectStatement = "select thuocsd from current.dmthuoc " +
                                    " where mahh = '" + pHangHoa + "'";
            return GetOneValue(selectStatement);
        }
        /*
         * Kiem tra tương tác thuốc.
         * */
        public string KiemTraTuongTacThuoc(DataTable pChiTiet, string pMaHH)
        {
            // Returns one text line per interacting item already in pChiTiet, or an empty string.
            string lodau = "";
            string selectStatement = "";
            string strTable = "";
            string strCapDo = "";
            string mahh = "";
            string lcd = "";
            string strTen = "";
            lodau = "(";

            strTable = this.oTableName.tbl_c_psttthuoc;
            strCapDo = this.oTableName.tbl_dmcapdo;
            strTen = this.oTableName.tbl_dmthuoc;

            // Skips the query when pChiTiet is empty, since an empty list would produce 'in ()',
            // which PostgreSQL rejects.
            if (pChiTiet.Rows.Count > 0)
            {
                foreach (DataRow dr in pChiTiet.Rows)
                {
                    // lodau still equal to '(' marks the first item, which gets no leading comma;
                    // rows A and B give ('A', 'B').
                    if (lodau == "(")
                        lodau = lodau + "'" + dr["mahh"] + "'";
                    else
                        lodau = lodau + ", '" + dr["mahh"] + "'";
                }
                lodau = lodau + ")";
                // An interaction may be stored with pMaHH on either side, so two selects cover
                // both directions, and UNION merges pairs stored both ways into one line.
                selectStatement = " select distinct tt.mahhtt as mahh, dm.tenhh, cd.diengiai as capdo " +
                                    " from " + strTable + " tt left outer join " + strCapDo + " cd on tt.capdo = cd.capdo " +
                                    " left outer join " + strTen + " dm on tt.mahhtt = dm.mahh " +
                                    " where tt.mahh = '" + pMaHH + "' " +
                                    "     and tt.mahhtt in " + lodau +
                                    " union " +
                                    " select distinct tt.mahh, dm.tenhh, cd.diengiai as capdo" +
                                    " from " + strTable + " tt left outer join " + strCapDo + " cd on tt.capdo = cd.capdo " +
                                    " left outer join " + strTen + " dm on tt.mahh = dm.mahh " +
                                    " where tt.mahhtt = '" + pMaHH + "' " +
                                    "     and tt.mahh in " + lodau;
                DataTable dtData = GetTable(selectStatement);
                if (dtData.Rows.Count == 0)
                {
                    lcd = "";
                }
                else
                {
                    foreach (DataRow dr in dtData.Rows)
                    {
                        // Each line is the item name, a fixed label and the level text; DBNull
                        // renders as empty.
                        lcd = lcd + dr["tenhh"] + " Cấp độ: " + dr["capdo"] + "\n";
                    }
                }
            }
            return lcd;
        }

        /*
        * thực thi câu lệnh tạo hashtable chứa tên column
        * @param: selectStatement
        * */

        public Hashtable GetColToH(string selectStatement)
        {
            // Builds a map from the first column to the second column of each row.
            Hashtable ht = new Hashtable();

            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                NpgsqlDataAdapter dbDataAdapter = new NpgsqlDataAdapter();
                dbDataAdapter.SelectCommand = dbCommand;

                DataTable dt = new DataTable();

                dbDataAdapter.Fill(dt);
                for (int i = 0;i < dt.Rows.Count;i++)
                {
                    if(dt.Rows.Count > 0)
                        ht.Add(dt.Rows[i][0], dt.Rows[i][1]);
                    else
                        ht.Add(dt.Rows[i][0], "");
                }
            }
            catch
            {
                // Any failure returns null: a statement with fewer than two columns, a repeated
                // key value (Hashtable.Add throws on duplicates), or a database error.
                return null;
            }

            return ht;
        }        

        /*
       * lay loai CLS tu bang dmcls
       * @param: pMaCLS
       * */
        public Hashtable GetMaloaiCLS(string pMaCLS)
        {
            Hashtable ht = new Hashtable();

            // Returns maloai of the service, or an empty Hashtable.
            string selectStatement = " SELECT maloai FROM current.dmcls WHERE macls ='" + pMaCLS + "'";
            return ht = GetOneRow(selectStatement);
        }
        /*
       * lay di vat tu bang chidinhcls
       * @param: pMaBN, pMaBA, pMaCLS
       * */
        public Hashtable GetDiVat(string pMaBN, string pMaBA, string pMaCLS)
        {
            Hashtable ht = new Hashtable();

            // Returns divat of the first matching order row.
            string selectStatement = " SELECT divat FROM current.chidinhcls WHERE macls ='" + pMaCLS + "' AND mabn ='" + pMaBN + "' AND maba ='" + pMaBA + "'";
            return ht = GetOneRow(selectStatement);
        }

        /*virtual DataTable GetTable*/
        public virtual DataTable GetTable(string pTable, string pSelectString)
        {
            try
            {
                // pTable gets the 'current.' prefix and is used only when pSelectString is empty;
                // for example, ('dmthuoc', '') runs SELECT * FROM current.dmthuoc.
                pTable = "current." + pTable;
                string strSQL = "SELECT * FROM " + pTable;
                if (pSelectString != "")
                    strSQL = pSelectString;

                NpgsqlCommand dbCommand = new NpgsqlCommand(strSQL, this.bsConn);
                NpgsqlDataAdapter dbDataAdapter = new NpgsqlDataAdapter();
                dbDataAdapter.SelectCommand = dbCommand;

                DataTable dt = new DataTable();

                dbDataAdapter.Fill(dt);

                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /*
        *select table
        *@param: selectStatement, ParamName, ParamType, Paramvalue
        */
        public virtual DataTable GetTable(string pSelectString, string[] ParamName,
                                          NpgsqlDbType[] ParamType, object[] Paramvalue)
        {
            NpgsqlCommand dbCommand = new NpgsqlCommand(pSelectString, this.bsConn);
            // Three parallel arrays: entry i gives the name, type and value of one parameter. The
            // loop runs over ParamName, so the other two arrays must be at least as long.
            for (int i = 0; i < ParamName.Length; i++)
            {
                dbCommand.Parameters.Add(new NpgsqlParameter(ParamName[i], ParamType[i])).Value = Paramvalue[i];
            }

            NpgsqlDataAdapter dbDataAdapter = new NpgsqlDataAdapter();
            dbDataAdapter.SelectCommand = dbCommand;

            DataTable dt = new DataTable();

            dbDataAdapter.Fill(dt);

            return dt;
        }

        /*
        *select table
        *@param: selectStatement
        */
        public virtual DataTable GetTable(string pSelectString)
        {
            // Plain form: the adapter fills a new DataTable with the statement's result.
            NpgsqlCommand dbCommand = new NpgsqlCommand(pSelectString, this.bsConn);
            NpgsqlDataAdapter dbDataAdapter = new NpgsqlDataAdapter();
            dbDataAdapter.SelectCommand = dbCommand;
            DataTable dt = new DataTable();
            dbDataAdapter.Fill(dt);
            return dt;
        }

        /*GetTableDS*/
        public DataSet GetTableDS(string tableName, string pSelectString)
        {
            string strSQL = "";
            // A non-empty statement wins; otherwise the whole table named by tableName is read.
            if (pSelectString != "")
                strSQL = pSelectString;
            else
            {
                strSQL = "SELECT * FROM " + tableName;
            }
            NpgsqlCommand dbCommand = new NpgsqlCommand(strSQL, this.bsConn);
            NpgsqlDataAdapter dbDataAdapter = new NpgsqlDataAdapter(dbCommand);
            DataSet dst = new DataSet();
            // With no name, the adapter uses its default table name 'Table'; otherwise the DataSet
            // table gets the upper-cased name, so 'dmthuoc' becomes 'DMTHUOC'.
            if (tableName == "")
                dbDataAdapter.Fill(dst);
            else
                dbDataAdapter.Fill(dst, tableName.ToUpper());
            return dst;
        }
        /*
        * hàm trả về giá trị 1 record
        * @param: selectStatement
        */
        public object GetOneValue(string selectStatement)
        {
            // The result is the first column of the first row: null when there is no row and
            // DBNull when that cell is null.
            object val = null;

            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);

                NpgsqlDataReader dbReader = dbCommand.ExecuteReader();

                if (dbReader.Read())
                {
                    val = dbReader[0];
                }

                // The reader is closed before returning because Npgsql allows only one open reader
                // per connection, and the next command on bsConn would fail otherwise.
                dbReader.Close();
                dbReader.Dispose();
            }

            catch (Exception ex)
            {
                throw ex;
            }

            return val;
        }
        /*
       * hàm trả về giá trị 1 record
       * @param: selectStatement
       */
        public object GetOneValue(string selectStatement, string field)
        {
            // Same as GetOneValue(string) but picks the column by name, so field must match a
            // column name of the result.
            object val = null;

            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);

                NpgsqlDataReader dbReader = dbCommand.ExecuteReader();

                if (dbReader.Read())
                {
                    val = dbReader[field];
                }

                dbReader.Close();
                dbReader.Dispose();
            }

            catch (Exception ex)
            {
                throw ex;
            }

            return val;
        }

        /// <summary>
        /// Runs pStoreName as a function with CommandType.StoredProcedure. The values are added as
        /// unnamed positional parameters, so pTS must follow the function's argument order.
        /// </summary>
        public virtual object GetOneValueStore(string pStoreName, object[] pTS)
        {
            NpgsqlCommand dbCommand = new NpgsqlCommand(pStoreName, this.bsConn);
            dbCommand.CommandType = CommandType.StoredProcedure;
            for (int i = 0; i < pTS.Length; i++)
            {
                dbCommand.Parameters.AddWithValue(pTS[i]);
            }

            object obj = dbCommand.ExecuteScalar();
            return obj;
        }
        /*
        * hàm trả về giá trị 1 record
        * @param: selectStatement
        */
        public bool CheckDataExist(string selectStatement, NpgsqlTransaction pTrans)
            {
            // True when the statement yields at least one row. It runs inside pTrans, so it sees
            // that transaction's uncommitted changes.
            bool val = false;

            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                dbCommand.Transaction = pTrans;
                NpgsqlDataReader dbReader = dbCommand.ExecuteReader();

                if (dbReader.Read())
                {
                    val = true;
                }

                dbReader.Close();
                dbReader.Dispose();
            }

            catch (Exception ex)
            {
                throw ex;
            }

            return val;
        }
        /*
        * hàm trả về giá trị 1 record
        * @param: selectStatement
        */
    public object GetOneValue(string selectStatement, string field, NpgsqlTransaction pTrans)
        {
            // Transaction-aware form of GetOneValue(string, string).
            object val = null;

            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                dbCommand.Transaction = pTrans;
                NpgsqlDataReader dbReader = dbCommand.ExecuteReader();

                if (dbReader.Read())
                {
                    val = dbReader[field];
                }

                dbReader.Close();
                dbReader.Dispose();
            }

            catch (Exception ex)
            {
                throw ex;
            }

            return val;
        }
        /*
        * hàm Tìm kiếm 1 giá trị 
        * @param: field, table, criteria
        */
        public object Find(string field, string table, string criteria)
        {

            // A null criteria returns null without a query, while an empty one reads the whole
            // table; field is both the select list and the reader key.
            if (criteria == null) return null;
            string selectStatement = "SELECT " + field + " FROM " + table;
            if (criteria != "")
            {
                selectStatement = selectStatement + " WHERE " + criteria + " ";
            }

            return this.GetOneValue(selectStatement, field);
        }
        /*
        * hàm lấy danh sách giá trị của 1 cột
        * @param: selectStatement, field
        */
        public ArrayList GetMultValues(string selectStatement, string field)
        {
            // Collects field from every row, DBNull included.
            ArrayList resultList = new ArrayList();

            NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
            NpgsqlDataReader dbReader = dbCommand.ExecuteReader();

            while (dbReader.Read())
            {
                resultList.Add(dbReader[field]);
            }

            // Closing the reader frees bsConn for the next command.
            dbReader.Close();

            return resultList;
        }
        /*
        * hàm lấy hashtable trong transaction
        * @param: selectStatement
        */
        public Hashtable GetOneRow(string selectStatement, NpgsqlTransaction pTrans)
        {
            Hashtable ht = new Hashtable();

            NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
            NpgsqlDataAdapter da = new NpgsqlDataAdapter();
            da.SelectCommand = dbCommand;
            // The transaction is set before Fill runs, so the read sees work done earlier in
            // pTrans.
            dbCommand.Transaction = pTrans;
            DataTable dt = new DataTable();

            da.Fill(dt);
            // The Rows.Count test in the loop condition ends the loop at once when there are no
            // rows, so no match gives an empty Hashtable. Keys are column names, so a statement
            // with two columns of the same name, such as a.mahh and b.mahh, makes Hashtable.Add
            // throw.
            for (int i = 0; i < dt.Columns.Count && dt.Rows.Count > 0; i++)
            {
                if (dt.Rows.Count > 0)
                    ht.Add(dt.Columns[i].ColumnName, dt.Rows[0][i]);
                else
                    ht.Add(dt.Columns[i].ColumnName, "");
            }
            return ht;
        }
        /*
         * hàm lấy hashtable
         * @param: selectStatement
         */
        public Hashtable GetOneRow(string selectStatement)
        {
            // Used by many lookups here: returns the first row as column name to value, or an
            // empty Hashtable when nothing matches; extra rows are ignored.
            Hashtable ht = new Hashtable();

            NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
            NpgsqlDataAdapter da = new NpgsqlDataAdapter();
            da.SelectCommand = dbCommand;
            DataTable dt = new DataTable();
            da.Fill(dt);
            for (int i = 0; i < dt.Columns.Count && dt.Rows.Count > 0; i++)
            {
                if (dt.Rows.Count > 0)
                    ht.Add(dt.Columns[i].ColumnName, dt.Rows[0][i]);
                else
                    ht.Add(dt.Columns[i].ColumnName, "");
            }

            return ht;
        }
        /*
         * hàm lấy hashtable
         * @param: selectStatement
         */
        public Hashtable GetOneRow(string selectStatement, string[] ParaName, NpgsqlDbType[] ParaType,
                                   object[] ParaValue)
        {
            Hashtable ht = new Hashtable();

            NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
            // Parameters come from three parallel arrays indexed together, and ParaName's length
            // drives the loop.
            for (int i = 0; i < ParaName.Length; i++)
            {
                dbCommand.Parameters.Add(new NpgsqlParameter(ParaName[i], ParaType[i])).Value = ParaValue[i];
            }
            NpgsqlDataAdapter da = new NpgsqlDataAdapter();
            da.SelectCommand = dbCommand;
            DataTable dt = new DataTable();
            da.Fill(dt);
            for (int i = 0; i < dt.Columns.Count && dt.Rows.Count > 0; i++)
            {
                if (dt.Rows.Count > 0)
                    ht.Add(dt.Columns[i].ColumnName, dt.Rows[0][i]);
                else
                    ht.Add(dt.Columns[i].ColumnName, "");
            }
            return ht;
        }
        /*
       * hàm lấy hashtable
       * @param: selectStatement
       * @dieukhien: 1 kiểu dữ liệu (date var)
       */
        public Hashtable GetOneRowVAR(string selectStatement, string field, DateTime value)
        {

            // Appends AND field = :field, so selectStatement must already hold a WHERE. The
            // parameter is typed Date, so the time part of value takes no part in the match.
            selectStatement = selectStatement + " and  " + field + "=:" + field;

            Hashtable ht = new Hashtable();

            NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
            dbCommand.Parameters.Add(new NpgsqlParameter(field, NpgsqlDbType.Date)).Value = value;
            NpgsqlDataAdapter da = new NpgsqlDataAdapter();
            da.SelectCommand = dbCommand;
            DataTable dt = new DataTable();
            da.Fill(dt);
            for (int i = 0; i < dt.Columns.Count && dt.Rows.Count > 0; i++)
            {
                if (dt.Rows.Count > 0)
                    ht.Add(dt.Columns[i].ColumnName, dt.Rows[0][i]);
                else
                    ht.Add(dt.Columns[i].ColumnName, "");
            }
            return ht;
        }
        /*
         * hàm lấy arraylist
         * @param: selectStatement, field, criteria
         */
        public ArrayList GetOneRow(string selectStatement, string field, string criteria)
        {
            ArrayList ht = new ArrayList();
            try
            {
                // Appends the WHERE clause itself, so the base statement must not have one; the
                // value is bound as varchar.
                selectStatement = selectStatement + " WHERE " + field + "=:" + field;
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                dbCommand.Parameters.Add(new NpgsqlParameter(field, NpgsqlDbType.Varchar)).Value = criteria;
                NpgsqlDataAdapter da = new NpgsqlDataAdapter(dbCommand);
                DataTable dt = new DataTable();
                da.Fill(dt);

                // Values go in column order. With no rows, Rows[0] throws and the catch turns that
                // into a null return, as it does for any database error.
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    ht.Add(dt.Rows[0][i]);
                }
            }
            catch
            {
                return null;
            }
            return ht;
        }
        /*
        * hàm lấy arraylist
        * @param: selectStatement, field, criteria
        */
        public ArrayList GetOneRow(string selectStatement, string field, string criteria, string criteriaAnd)
        {
            ArrayList ht = new ArrayList();
            try
            {

                selectStatement = selectStatement + " WHERE " + field + "=:" + field;
                // criteriaAnd is pasted in unchanged after AND when it is not empty.
                if (criteriaAnd != "")
                    selectStatement = selectStatement + " AND " + criteriaAnd;

                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                dbCommand.Parameters.Add(new NpgsqlParameter(field, NpgsqlDbType.Varchar)).Value = criteria;
                NpgsqlDataAdapter da = new NpgsqlDataAdapter(dbCommand);
                DataTable dt = new DataTable();
                da.Fill(dt);

                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    ht.Add(dt.Rows[0][i]);
                }
            }
            catch
            {
                return null;
            }
            return ht;
        }
        /*
         *  hàm lấy 1 hash trả về hash
        * @param: selectStatement, field, value
        */
        public Hashtable GetOneRowH(string selectStatement, string field, string value)
        {
            Hashtable ht = new Hashtable();

            try
            {
                // Both sides are upper-cased, so the match ignores case.
                selectStatement = selectStatement + " WHERE UPPER(" + field + ")=UPPER(:" + field + ")";
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                dbCommand.Parameters.Add(new NpgsqlParameter(field, NpgsqlDbType.Varchar)).Value = value;
                NpgsqlDataAdapter dbDataAdapter = new NpgsqlDataAdapter(dbCommand);

                DataTable dt = new DataTable();
                dbDataAdapter.Fill(dt);
                // Unlike GetOneRow, no match still yields every column name as a key, each with an
                // empty string value, so callers can index without checking Count; null comes back
                // only on an error.
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        ht.Add(dt.Columns[i].ColumnName, dt.Rows[0][i]);
                    }
                }
                else
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        ht.Add(dt.Columns[i].ColumnName, "");
                    }
                }
            }
            catch
            {
                return null;
            }
            return ht;
        }
        /*
       * hàm lấy 1 hash trả về hash
       * @param: selectStatement, field, value
       */
        public Hashtable GetOneRowH(string selectStatement, string field, string value, string criteriaAnd)
        {
            Hashtable ht = new Hashtable();

            try
            {
                // Same as the three-argument GetOneRowH, but the match is case-sensitive and an
                // extra condition can be added.
                selectStatement = selectStatement + " WHERE " + field + "=:" + field;
                if (criteriaAnd != "")
                    selectStatement = selectStatement + " AND " + criteriaAnd;

                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, this.bsConn);
                dbCommand.Parameters.Add(new NpgsqlParameter(field, NpgsqlDbType.Varchar)).Value = value;
                NpgsqlDataAdapter dbDataAdapter = new NpgsqlDataAdapter(dbCommand);

                DataTable dt = new DataTable();
                dbDataAdapter.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        ht.Add(dt.Columns[i].ColumnName, dt.Rows[0][i]);
                    }
                }
                else
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        ht.Add(dt.Columns[i].ColumnName, "");
                    }
                }
            }
            catch
            {
                return null;
            }
            return ht;
        }

        /*
        * PgInsert
        * @param: pNameField: danh sách tên cột
        * @param: pNameType: danh sách thuộc tính cột
        * @param: pValue: danh sách giá trị
        */
        public bool PgInsert(object[] values)
        {
            try
            {
                // A length mismatch returns false before anything is sent. arrType is not checked,
                // so it must be at least as long as arrField.
                if (arrField.Length != values.Length) return false;
                string fieldNamesStr = "";
                string token = "";
                // Builds the column list and the matching placeholders together; arrField {mahh,
                // soluong} gives (mahh,soluong) values (:mahh,:soluong).
                for (int i = 0; i < arrField.Length; i++)
                {
                    if (i == 0)
                    {
                        fieldNamesStr = arrField[i];
                        token = ":" + arrField[i];
                    }
                    else
                    {
                        fieldNamesStr = fieldNamesStr + "," + arrField[i];
                        token = token + ",:" + arrField[i];
                    }
                }

                string insertStatement = "insert into " + TableName + "(" + fieldNamesStr + ") values (" + token + ")";

                NpgsqlCommand dbCommand = new NpgsqlCommand(insertStatement, this.bsConn);

                for (int i = 0; i < arrField.Length; i++)
                {
                    // Each parameter is registered under ':' plus the column name to match its
                    // placeholder, typed from arrType and valued from values at the same index.
                    dbCommand.Parameters.Add(":" + arrField[i], arrType[i]).Value = values[i];
                }

                dbCommand.ExecuteNonQuery();
                // True means the statement ran without error; database errors are rethrown rather
                // than reported as false.
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /*
       * hàm PgInsert có danh sách field và type
       * @param: fieldNames, fieldTypes, table, values
       * return : true/false
       */
        public bool PgInsert(string[] fieldNames, NpgsqlDbType[] fieldTypes, string table, object[] values)
        {
            try
            {
                // Same build as PgInsert(object[]), with the table, names and types passed in.
                if (fieldNames.Length != values.Length) return false;
                string fieldNamesStr = "";
                string token = "";
                for (int i = 0; i < fieldNames.Length; i++)
                {
                    if (i == 0)
                    {
                        fieldNamesStr = fieldNames[i];
                        token = ":" + fieldNames[i];
                    }
                    else
                    {
                        fieldNamesStr = fieldNamesStr + "," + fieldNames[i];
                        token = token + ",:" + fieldNames[i];
                    }
                }

                string insertStatement = "insert into " + table + "(" + fieldNamesStr + ") values (" + token + ")";

                NpgsqlCommand dbCommand = new NpgsqlCommand(insertStatement, this.bsConn);

                for (int i = 0; i < fieldNames.Length; i++)
                {
                    dbCommand.Parameters.Add(":" + fieldNames[i], fieldTypes[i]).Value = values[i];
                }

                dbCommand.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Transactional insert with no length check, so fewer values than names throws
        /// IndexOutOfRangeException while binding, and that is rethrown.
        /// </summary>
        public bool PgInsert(string[] fieldNames, NpgsqlDbType[] fieldTypes, string table, object[] values, NpgsqlTransaction pTrans)
        {
            try
            {
                string fieldNamesStr = "";
                string token = "";
                for (int i = 0; i < fieldNames.Length; i++)
                {
                    if (i == 0)
                    {
                        fieldNamesStr = fieldNames[i];
                        token = ":" + fieldNames[i];
                    }
                    else
                    {
                        fieldNamesStr = fieldNamesStr + "," + fieldNames[i];
                        token = token + ",:" + fieldNames[i];
                    }
                }

                string insertStatement = "insert into " + table + "(" + fieldNamesStr + ") values (" + token + ")";

                NpgsqlCommand dbCommand = new NpgsqlCommand(insertStatement, this.bsConn);

                for (int i = 0; i < fieldNames.Length; i++)
                {
                    dbCommand.Parameters.Add(":" + fieldNames[i], fieldTypes[i]).Value = values[i];
                }
                // The command joins pTrans, so the row becomes visible to others only when the
                // caller commits.
                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /*
            * hàm Update 2 giá trị cuối sẽ mặc định là update
            * @param: pKeyUpdate, values
            */
        public bool PgUpdate(string pKeyUpdate, object[] values)
        {

            try
            {
                // SET lists every arrField column except the key, compared without case; the key
                // appears only in WHERE.
                if (arrField.Length != values.Length) return false;
                string tempString = "";

                for (int i = 0; i < arrField.Length; i++)
                {
                    if (arrField[i].ToUpper() == pKeyUpdate.ToUpper())
                    {
                    }
                    else
                    {
                        if (tempString == "")
                        {
                            tempString = arrField[i] + " = :" + arrField[i];
                        }
                        else
                        {
                            tempString = tempString + "," + arrField[i] + " = :" + arrField[i];
                        }
                    }
                }

                // With arrField {id, ten, sl} and key 'id', the text is update T set ten = :ten,sl
                // = :sl where id = :id. Every column, key included, is bound from values, so the
                // key's value selects the row; pKeyUpdate has to be one of arrField, since no
                // other parameter is bound.
                string updateStatement = "update " + this.TableName + " set " + tempString + " where " + pKeyUpdate +
                                         " = :" + pKeyUpdate;

                NpgsqlCommand dbCommand = new NpgsqlCommand(updateStatement, this.bsConn);

                for (int i = 0; i < arrField.Length; i++)
                {
                    dbCommand.Parameters.Add(":" + arrField[i], arrType[i]).Value = values[i];
                }

                dbCommand.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /*
        * hàm Update 2 giá trị cuối sẽ mặc định là update
        * @param: pKeyUpdate, fieldsname, values
        */
        public bool PgUpdate(string pTable, string pFieldDel, int pValueDel, string pKeyUpdate, string pValue,
                             NpgsqlTransaction pTrans)
        {

            try
            {
                // Sets one integer column on rows whose key equals pValue as quoted text; for
                // example, table current.chungtu, xoa, 1, sohd, X1 gives update current.chungtu
                // set xoa = 1 where sohd = 'X1'.
                string updateStatement = "update " + pTable + " set " +
                                         pFieldDel + " = " + pValueDel.ToString() + " where " + pKeyUpdate + " = '" +
                                         pValue + "'";

                NpgsqlCommand dbCommand = new NpgsqlCommand(updateStatement, this.bsConn);
                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Explicit-array form of PgUpdate(string, object[]), with no length check or transaction;
        /// pKeyUpdate must be among fieldsname so that its parameter gets bound.
        /// </summary>
        public bool PgUpdate(string pTableName, string pKeyUpdate, string[] fieldsname, NpgsqlDbType[] pType, object[] values)
        {

            try
            {


                string tempString = "";

                for (int i = 0; i < fieldsname.Length; i++)
                {
                    if (fieldsname[i].ToUpper() == pKeyUpdate.ToUpper())
                    {
                    }
                    else
                    {
                        if (tempString == "")
                        {
                            tempString = fieldsname[i] + " = :" + fieldsname[i];
                        }
                        else
                        {
                            tempString = tempString + "," + fieldsname[i] + " = :" + fieldsname[i];
                        }
                    }
                }

                string updateStatement = "update " + pTableName + " set " + tempString + " where " + pKeyUpdate +
                                         " = :" + pKeyUpdate;

                NpgsqlCommand dbCommand = new NpgsqlCommand(updateStatement, this.bsConn);

                for (int i = 0; i < fieldsname.Length; i++)
                {
                    dbCommand.Parameters.Add(":" + fieldsname[i], pType[i]).Value = values[i];
                }

                dbCommand.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /*
        * hàm Update 2 giá trị cuối sẽ mặc định là update
        * @param: pKeyUpdate, fieldsname, values
        */
        public bool PgUpdate(string pTableName, string pKeyUpdate, string[] fieldsname, NpgsqlDbType[] pType, object[] values, NpgsqlTransaction pTrans)
        {

            // Same statement as the previous overload, run inside pTrans.
            try
            {


                string tempString = "";

                for (int i = 0; i < fieldsname.Length; i++)
                {
                    if (fieldsname[i].ToUpper() == pKeyUpdate.ToUpper())
                    {
                    }
                    else
                    {
                        if (tempString == "")
                        {
                            tempString = fieldsname[i] + " = :" + fieldsname[i];
                        }
                        else
                        {
                            tempString = tempString + "," + fieldsname[i] + " = :" + fieldsname[i];
                        }
                    }
                }

                string updateStatement = "update " + pTableName + " set " + tempString + " where " + pKeyUpdate +
                                         " = :" + pKeyUpdate;

                NpgsqlCommand dbCommand = new NpgsqlCommand(updateStatement, this.bsConn);

                for (int i = 0; i < fieldsname.Length; i++)
                {
                    dbCommand.Parameters.Add(":" + fieldsname[i], pType[i]).Value = values[i];
                }
                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public bool PgUpdate(string pTableName, string[] pKeyUpdate, string[] fieldsname, NpgsqlDbType[] pType, object[] values, NpgsqlTransaction pTrans)
        {
            try
            {
                string tempString = "";
                // The first pKeyUpdate.Length names in fieldsname must equal the keys in the same
                // order, ignoring case; the first mismatch returns false with nothing executed.
                for (int i = 0; i < pKeyUpdate.Length; i++)
                {
                    if (fieldsname[i].ToUpper() == pKeyUpdate[i].ToUpper())
                    {
                        if (tempString == "")
                        {
                            tempString = pKeyUpdate[i] + " = :" + pKeyUpdate[i];
                        }
                        else
                        {
                            tempString = tempString + " and " + pKeyUpdate[i] + " = :" + pKeyUpdate[i];
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                string setString = "";
                // SET lists every field, keys included, so key columns are rewritten with the same
                // bound values the WHERE uses. Keys {mabn, maba} with fields {mabn, maba, ghichu}
                // give set mabn = :mabn,maba = :maba,ghichu = :ghichu where mabn = :mabn and maba
                // = :maba.
                for (int i = 0; i < fieldsname.Length; i++)
                {
                    if (setString == "")
                    {
                        setString = fieldsname[i] + " = :" + fieldsname[i];
                    }
                    else
                    {
                        setString = setString + "," + fieldsname[i] + " = :" + fieldsname[i];
                    }
                }
                string updateStatement = "update " + pTableName + " set " + setString + " where " + tempString;

                NpgsqlCommand dbCommand = new NpgsqlCommand(updateStatement, this.bsConn);

                for (int i = 0; i < fieldsname.Length; i++)
                {

                    dbCommand.Parameters.Add(":" + fieldsname[i], pType[i]).Value = values[i];
                }
                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /*
        * hàm thực thi câu lệnh update trong transaction
        * @param: pUpdateString, pTrans
        */
        public bool PgUpdate(string pUpdateString, NpgsqlTransaction pTrans)
        {
            try
            {
                // Runs a ready-made statement inside pTrans; CNSoNhap and CNSoXuat go through
                // here.
                NpgsqlCommand dbCommand = new NpgsqlCommand(pUpdateString, this.bsConn);
                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /*
        * hàm Update 2 giá trị cuối sẽ mặc định là update
        * @param: pCondition : điều kiện đưa vào where
        *         pUpdate : tên cột dùng update
        *         fieldTypes: kiểu dữ liệu
        *         pValues: dữ liệu cần update.
        * */
        public bool PgUpdate(string pTableName, string[] pCondition, string[] pUpdate, NpgsqlDbType[] fieldTypes, object[] pValues, string pThem, NpgsqlTransaction pTrans)
        {
            try
            {
                string strCondition = "";
                // Condition columns are ANDed, each with a placeholder named after the column.
                for (int i = 0; i < pCondition.Length; i++)
                {
                    if (strCondition == "")
                    {
                        strCondition = pCondition[i] + " = :" + pCondition[i];
                    }
                    else
                    {
                        strCondition = strCondition + " AND " + pCondition[i] + " = :" + pCondition[i];
                    }
                }

                string strUpdate = "";
                for (int i = 0; i < pUpdate.Length; i++)
                {
                    if (strUpdate == "")
                    {
                        strUpdate = pUpdate[i] + " = :" + pUpdate[i];
                    }
                    else
                    {
                        strUpdate = strUpdate + "," + pUpdate[i] + " =:" + pUpdate[i];
                    }
                }

                string updateStatement = " UPDATE " + pTableName + " SET " + strUpdate + " WHERE " + strCondition;

                NpgsqlCommand dbCommand = new NpgsqlCommand(updateStatement, this.bsConn);

                // Only the pUpdate names are bound, so a condition column gets a value only when
                // it also appears in pUpdate, and it is then also set to that same value.
                for (int i = 0; i < pUpdate.Length; i++)
                {
                    dbCommand.Parameters.Add(":" + pUpdate[i], fieldTypes[i]).Value = pValues[i];
                }

                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /*
        * hàm tìm maxValue của key
        * @param: field, table, criterial, howMany, orderField
        * */
        public ArrayList PgMax(string field, string table, string criteria, int howMany, string orderField)
        {
            string selectStatement = " SELECT " + field + " FROM " + table;
            // A null criteria means no WHERE; results are ordered descending on orderField and cut
            // to howMany rows.
            if (criteria != null) selectStatement = selectStatement + " WHERE " + criteria;
            selectStatement = selectStatement + " ORDER BY " + orderField + " DESC";
            selectStatement = selectStatement + " LIMIT " + howMany.ToString();
            return GetMultValues(selectStatement, field);
        }
        /*
        * hàm tìm maxValue của key
        * @param: field, table, criterial, howMany, orderField
        * */
        public double PgMax(string field, string table, string criteria)
        {
            double result = 0;
            // Ordering by the field itself makes the first row the maximum. PostgreSQL puts NULLs
            // first in a descending sort, so a null in the column gives DBNull first, TryParse
            // fails and the result is 0, the same as for an empty table.
            ArrayList resultList = PgMax(field, table, criteria, 1, field);

            if (resultList == null) return result;
            if (resultList.Count > 0) double.TryParse(resultList[0].ToString(), out result);
            return result;
        }

        /*
       * hàm delete giá trị key
       * @param: field, table, valueDelete
       * */
        public bool PgDelete(string field, string table, string valueDelete)
        {
            bool kq = false;
            // Deletes every row whose field equals valueDelete as quoted text; returns true even
            // when no row matched, and errors are rethrown.
            string deleteStatement = "DELETE FROM " + table + " WHERE " + field + " = '" + valueDelete + "'";
            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(deleteStatement, this.bsConn);
                dbCommand.ExecuteNonQuery();
                kq = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return kq;


        }
        /*
       * hàm delete giá trị key
       * @param: field, table, valueDelete
       * */
        public bool PgDelete(string field, string table, string valueDelete, NpgsqlTransaction pTrans)
        {
            bool kq = false;
            string deleteStatement = "DELETE FROM " + table + " WHERE " + field + " = '" + valueDelete + "'";
            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(deleteStatement, this.bsConn);
                // Transactional form; nothing is removed for other sessions until pTrans commits.
                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();
                kq = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return kq;
        }
        /*
       * hàm delete giá trị key
       * @param: field, table, valueDelete
       * */
        public bool PgDelete(string table, string[] pKeyDelete, NpgsqlDbType[] fieldTypes, object[] values, NpgsqlTransaction pTrans)
        {
            bool kq = false;
            try
            {
                string strCondiion = "";
                if (pKeyDelete.Length != values.Length) kq = false;

                // Builds k1 = :k1 AND k2 = :k2 from the key names.
                for (int i = 0; i < pKeyDelete.Length; i++)
                {
                    if (i == 0)
                    {
                        strCondiion = pKeyDelete[i] + " = :" + pKeyDelete[i];
                    }
                    else
                    {
                        strCondiion = strCondiion + " AND " + pKeyDelete[i] + " = :" + pKeyDelete[i];
                    }
                }

                string deleteStatement = " DELETE FROM " + table + " WHERE " + strCondiion;

                NpgsqlCommand dbCommand = new NpgsqlCommand(deleteStatement, this.bsConn);

                for (int i = 0; i < pKeyDelete.Length; i++)
                {
                    // These parameters are added under the bare column name, without the colon
                    // used by other overloads.
                    dbCommand.Parameters.Add(pKeyDelete[i], fieldTypes[i]).Value = values[i];
                }
                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();
                kq = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return kq;
        }
        /*
       * hàm delete giá trị key
       * @param: field, table, valueDelete
       * */
        public bool PgDelete(string table, string where, NpgsqlTransaction pTrans)
        {
            bool kq = false;
            // where is pasted in unchanged, so the caller writes the whole condition text.
            string deleteStatement = "DELETE FROM " + table + " WHERE " + where;
            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(deleteStatement, this.bsConn);
                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();
                kq = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return kq;
        }
        /*
        * hàm delete 1 bản ghi với khóa là mảng
        * @param: primaryKeys, table
        */
        public int DBDelete(Guid[] primaryKeys, string table)
        {
            int rowsAffected = -1;
            // An empty key list or table name returns -1 without touching the database.
            if (primaryKeys.Length < 1 || string.IsNullOrEmpty(table)) return rowsAffected;

            NpgsqlCommand cmd;

            string key = GetKeyField(table);
            string deleteStatement = "DELETE FROM " + table + " WHERE";
            foreach (Guid primaryKey in primaryKeys) deleteStatement += " (" + key + " = '" + primaryKey.ToString() + "') OR";
            // Each key adds (key = 'guid') OR, and Substring drops the last three characters, the
            // trailing ' OR'; two keys give WHERE (k = 'g1') OR (k = 'g2').
            deleteStatement = deleteStatement.Substring(0, deleteStatement.Length - 3);
            // opened is true when this call found bsConn not open. Only then does it open the
            // connection and, in finally, close and dispose it, so a connection the caller opened
            // stays open.
            bool opened = this.bsConn.State != ConnectionState.Open;
            try
            {
                cmd = new NpgsqlCommand(deleteStatement, this.bsConn);
                if (opened) this.bsConn.Open();
                rowsAffected = cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Errors are shown in a message box together with the statement, and -1 is
                // returned instead of throwing.
                System.Windows.Forms.MessageBox.Show(ex.Message + "\n\nCommand was: " + deleteStatement);
            }
            finally
            {
                if (opened)
                {
                    this.bsConn.Close();
                    this.bsConn.Dispose();
                }
            }

            return rowsAffected;
        }
        /*
        * hàm delete theo điều kiện
        * @param: criteria, table
        */
        public int DBDelete(string criteria, string table)
        {
            int rowsAffected = -1;
            // Refuses an empty criteria, so this overload cannot clear a whole table; -1 signals
            // that nothing ran or the delete failed.
            if (string.IsNullOrEmpty(criteria) || string.IsNullOrEmpty(table)) return rowsAffected;

            NpgsqlCommand cmd;

            string deleteStatement = "DELETE FROM " + table + " WHERE " + criteria;
            bool opened = this.bsConn.State != ConnectionState.Open;
            try
            {
                cmd = new NpgsqlCommand(deleteStatement, this.bsConn);
                if (opened) this.bsConn.Open();
                rowsAffected = cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + "\n\nCommand was: " + deleteStatement);
            }
            finally
            {
                if (opened)
                {
                    this.bsConn.Close();
                    this.bsConn.Dispose();
                }
            }

            return rowsAffected;
        }
        /*
         * hàm insert 1 bản ghi với 2 mảng giá trị và cột
         * @param: fieldNames, values, table, userID
         */
        public Guid DBInsert(string[] fieldNames, string table, object[] values, Guid userID)
        {
            int rowsAffected = -1;

            if (fieldNames.Length != values.Length)
            {
                return new Guid();
            }

            string fieldNamesStr = "";
            string fieldValuesStr = "";

            for (int i = 0; i < fieldNames.Length; i++)
            {
                if ((fieldNames[i] != "[User]") && (fieldNames[i] != "RegDate"))
                {
                    fieldNamesStr += "[" + fieldNames[i] + "], ";
                    if (values[i].GetType() == typeof(string))
                        fieldValuesStr += "N'" + values[i].ToString() + "', ";
                    else if (values[i].GetType() == typeof(Guid))
                        fieldValuesStr += "'" + values[i].ToString() + "', ";
                    else
                        fieldValuesStr += values[i].ToString() + ", ";
                }
            }

            fieldNamesStr += "[User]";
            fieldValuesStr += "'" + userID.ToString() + "'";


            string insertStatement = "INSERT INTO [" + table + "] (" + fieldNamesStr + ") VALUES (" + fieldValuesStr + ")";

            NpgsqlCommand dbCommand;

            try
            {
                dbCommand = new NpgsqlCommand(insertStatement, this.bsConn);
                rowsAffected = dbCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + "\nInsert Command was: " + insertStatement);
            }
            finally
            {
                // Closes and disposes bsConn in every case, whether or not it was open before the
                // call.
                this.bsConn.Close();
                this.bsConn.Dispose();
            }

            if (rowsAffected == 1) return this.DLast(table);
            return new Guid();
        }
        /*
       * hàm lấy giá trị 1 giá cột
       * @param: field, table
       */
        public ArrayList FindMult(string field, string table)
        {
            string selectStatement = "SELECT [" + field + "] FROM [" + table + "]";
            return GetMultValues(selectStatement, field);
        }
        /*
        * hàm lấy giá trị 1 giá cột, có điều kiện
        * @param: field, table, criteria
        */
        public ArrayList FindMult(string field, string table, string criteria)
        {
            if (criteria == null) return null;
            string selectStatement = "SELECT [" + field + "] FROM [" + table + "] WHERE (" + criteria + ")";
            return GetMultValues(selectStatement, field);
        }
        /*
       * hàm lấy giá trị 1 giá cột, có điều kiện, có order by
       * @param: field, table, criteria, sortField
       */
        public ArrayList FindMult(string field, string table, string criteria, string sortField)
        {
            if (criteria == null) return null;
            string selectStatement = "SELECT [" + field + "] FROM [" + table + "] WHERE (" + criteria + ") ORDER BY " + sortField;
            return GetMultValues(selectStatement, field);
        }
        /*
       * hàm lấy giá trị 1 giá cột theo khóa chính.
       * @param: field, table, primaryKey
       */
        public object DLookup(string field, string table, Guid primaryKey)
        {
            if (primaryKey.Equals(null)) return null;
            string selectStatement = "SELECT [" + field + "] FROM [" + table + "] WHERE ([" + GetKeyField(table) + "] = '" + primaryKey.ToString() + "')";
            return this.GetOneValue(selectStatement, field);
        }
        /*
        * hàm lấy giá trị max của 1 cột
        * @param: field, table
        */
        public double DMax(string field, string table)
        {

            return DMax(field, table, null);
        }
        /*
        * hàm lấy giá trị max của 1 cột, có điều kiện
        * @param: field, table, criteria
        */
        public double DMax(string field, string table, string criteria)
        {
            double result = -1;
            ArrayList resultList = DMax(field, table, criteria, 1, "[" + field + "]");
            // -1 survives only when no row comes back; if a row comes back but does not parse,
            // TryParse sets result to 0.
            if (resultList.Count > 0) double.TryParse(resultList[0].ToString(), out result);
            return result;
        }
        /*
       * hàm lấy giá trị max của 1 cột, có điều kiện, có sort, có sắp xếp
       * @param: field, table, criteria, howMany, orderField
       */
        public ArrayList DMax(string field, string table, string criteria, int howMany, string orderField)
        {
            string selectStatement = "SELECT TOP " + howMany.ToString() + " [" + field + "] FROM [" + table + "]";
            if (criteria != null) selectStatement = selectStatement + " WHERE " + criteria;
            selectStatement = selectStatement + " ORDER BY " + orderField + " DESC";
            return GetMultValues(selectStatement, field);
        }
        /*
       * hàm lấy giá trị min của 1 cột
       * @param: field, table
       */
        public double DMin(string field, string table)
        {
            return DMin(field, table, null);
        }
        /*
        * hàm lấy giá trị min của 1 cột, có điều kiện
        * @param: field, table, criteria
        */
        public double DMin(string field, string table, string criteria)
        {
            double result = -1;
            ArrayList resultList = DMin(field, table, criteria, 1, "[" + field + "]");
            // Same -1 and 0 outcomes as DMax.
            if (resultList.Count > 0) double.TryParse(resultList[0].ToString(), out result);
            return result;
        }
        /*
       * hàm lấy giá trị min của 1 cột, có điều kiện, có sort, có sắp xếp
       * @param: field, table, criteria, howMany, orderField
       */
        public ArrayList DMin(string field, string table, string criteria, int howMany, string orderField)
        {
            string selectStatement = "SELECT TOP " + howMany.ToString() + " " + field + " FROM " + table;
            if (criteria != null) selectStatement = selectStatement + " WHERE " + criteria;
            selectStatement = selectStatement + " ORDER BY " + orderField;
            return GetMultValues(selectStatement, field);
        }
        /*
       * hàm lấy 1 giá trị phần tử đầu tiên
       * @param: table
       */
        public Guid DFirst(string table)
        {
            return new Guid(DFirst(null, table, null).ToString());
        }
        /*
        * hàm lấy 1 giá trị phần tử đầu tiên
        * @param: field, table
        */
        public object DFirst(string field, string table)
        {
            return DFirst(field, table, null);
        }
        /*
       * hàm lấy 1 giá trị phần tử đầu tiên, có điều kiện where
       * @param: field, table, criteria
       */
        public object DFirst(string field, string table, string criteria)
        {
            return DFirst(field, table, criteria, 1)[0];
        }
        /*
       * hàm lấy danh sách các phần tử đầu tiên
       * @param: field, table, criteria, howMany
       */
        public ArrayList DFirst(string field, string table, string criteria, int howMany)
        {
            if (field == null) field = GetKeyField(table);
            string selectStatement = "SELECT TOP " + howMany.ToString() + " [" + field + "] FROM [" + table + "]";
            if (criteria != null) selectStatement = selectStatement + " WHERE " + criteria;
            return GetMultValues(selectStatement, field);
        }
        /*
       * hàm lấy 1 giá trị phần tử cuối cùng
       * @param: table
       */
        public Guid DLast(string table)
        {
            return new Guid(DLast(null, table, null).ToString());
        }
        /*
       * hàm lấy 1 giá trị phần tử cuối cùng
       * @param: field, table
       */
        public object DLast(string field, string table)
        {
            return DLast(field, table, null);
        }
        /*
       * hàm lấy 1 giá trị phần tử cuối cùng, có điều kiện
       * @param: field, table, criteria
       */
        public object DLast(string field, string table, string criteria)
        {
            return DLast(field, table, criteria, 1)[0];
        }
        /*
       * hàm lấy các phần tử cuối cùng, có điều kiện
       * @param: field, table, criteria, howmany
       */
        public ArrayList DLast(string field, string table, string criteria, int howMany)
        {
            if (field == null) field = GetKeyField(table);
            string selectStatement = "SELECT TOP " + howMany.ToString() + " [" + field + "] FROM [" + table + "]";
            if (criteria != null) selectStatement = selectStatement + " WHERE " + criteria;
            selectStatement = selectStatement + " ORDER BY [AutoNumber] DESC";
            return GetMultValues(selectStatement, field);
        }
        /*
       * hàm lấy tổng giá trị cột
       * @param: field, table
       */
        public double DSum(string field, string table)
        {
            return DSum(field, table, null);
        }
        /*
       * hàm lấy tổng giá trị cột, có điều kiện
       * @param: field, table, criteria
       */
        public double DSum(string field, string table, string criteria)
        {
            string selectStatement = "SELECT ISNULL(SUM([" + field + "]),0) AS SumField FROM [" + table + "]";
            if (criteria != null) selectStatement = selectStatement + " WHERE " + criteria;
            return double.Parse(GetOneValue(selectStatement, "SumField").ToString());
        }
        /*
      * hàm lấy giá trị trung bình cột
      * @param: field, table
      */
        public double DAverage(string field, string table)
        {
            return DAverage(field, table, null);
        }
        /*
        * hàm lấy giá trị trung bình cột, có điều kiện
        * @param: field, table, criteria
        */
        public double DAverage(string field, string table, string criteria)
        {
            string selectStatement = "SELECT isnull(AVG([" + field + "]),0) AS AvgField FROM " + table + "]";
            if (criteria != null) selectStatement = selectStatement + " WHERE " + criteria;
            return double.Parse(GetOneValue(selectStatement, "AvgField").ToString());
        }
        /*
       * hàm đếm tổng số phần tử của bảng "*"
       * @param: table
       */
        public int DCount(string table)
        {
            return DCount("*", table, null);
        }
        /*
       * hàm đếm tổng số phần tử của bảng, của table
       * @param: field, table
       */
        public int DCount(string field, string table)
        {
            return DCount(field, table, null);
        }
        /*
       * hàm đếm tổng số phần tử của bảng, của table có điều kiện
       * @param: field, table, criteria
       */
        public int DCount(string field, string table, string criteria)
        {
            if (!field.Equals("*")) field = "[" + field + "]";
            string selectStatement = "SELECT isnull(COUNT(" + field + "),0) AS CountField FROM [" + table + "]";
            if (criteria != null) selectStatement = selectStatement + " WHERE " + criteria;
            return int.Parse(GetOneValue(selectStatement, "CountField").ToString());
        }
        /*
       * hàm update
       * @param: field, table, criteria, newValue
       */
        public int DUpdate(string field, string table, string criteria, string newValue)
        {
            int rowsAffected = -1;
            NpgsqlCommand cmd;

            string updateStatement = "UPDATE [" + table + "] SET [" + field + "] = " + newValue;
            if (criteria != null) updateStatement = updateStatement + " WHERE (" + criteria + ")";

            try
            {
                cmd = new NpgsqlCommand(updateStatement, this.bsConn);
                rowsAffected = cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            return rowsAffected;
        }
        public string GetKeyField(string tableName)
        {
            return GetOneValue(
                "(SELECT c.name AS COLUMN_NAME " +
                "FROM sys.key_constraints AS k INNER JOIN " +
                      "sys.tables AS t ON t.object_id = k.parent_object_id INNER JOIN " +
                      "sys.index_columns AS ic ON ic.object_id = t.object_id AND ic.index_id = k.unique_index_id INNER JOIN " +
                      "sys.columns AS c ON c.object_id = t.object_id AND c.column_id = ic.column_id " +
                "WHERE (t.name = N'" + tableName + "'))", "COLUMN_NAME").ToString();
        }
        public ArrayList ExecuteReaderQuery(string commandText)
        {
            ArrayList resultList = new ArrayList();

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(commandText, this.bsConn);
                // When the connection was closed, it is opened here and the reader is created with
                // CloseConnection, so closing the reader closes the connection again.
                bool opened = this.bsConn.State != ConnectionState.Open;
                if (opened) this.bsConn.Open();
                NpgsqlDataReader dr = cmd.ExecuteReader(opened ? CommandBehavior.CloseConnection : CommandBehavior.Default);
                while (dr.Read())
                {
                    Dictionary<string, string> drDictionary = new Dictionary<string, string>(dr.FieldCount);
                    // Each row becomes a Dictionary of column name to text, with DBNull turned
                    // into an empty string.
                    for (int i = 0; i < dr.FieldCount; i++) drDictionary.Add(dr.GetName(i), dr[i].ToString());
                    resultList.Add(drDictionary);
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                // Errors go to the console and the caller gets the rows read so far, possibly
                // none; a repeated column name makes Dictionary.Add throw and stops reading there.
                Console.WriteLine(ex.Message);
            }

            return resultList;
        }
        public int ExecuteNonReader(string commandText)
        {
            int rowsAffected = -1;

            // Null or empty text returns -1 without running anything.
            if (string.IsNullOrEmpty(commandText)) return rowsAffected;
            // Same open, close and dispose pattern as DBDelete; failures go to a message box and
            // return -1.
            bool opened = this.bsConn.State != ConnectionState.Open;
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(commandText, this.bsConn);
                if (opened) this.bsConn.Open();
                rowsAffected = cmd.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                System.Windows.Forms.MessageBox.Show(exp.Message + "\n\nCommand was: " + commandText);
            }
            finally
            {
                if (opened)
                {
                    this.bsConn.Close();
                    this.bsConn.Dispose();
                }
            }

            return rowsAffected;
        }
        /*
         * hàm kiểm tra phiếu xuất tủ trực đã nhận chứng từ
         * */
        public bool ktNhapTuTruc(string pSoHD, string pThangKT, string pNamKT)
        {
            string sSQL = "";
            // Looks at 'xtt' documents of the month. coalesce with one argument returns xoa
            // itself, so a null xoa fails the = 0 test. The result is true only when the first
            // row's nhanct reads as the text 1; no row gives null and then false.
            sSQL = " select nhanct from " + clsTableName.T_chungtu + " where sohd = :sohd and loaixn = 'xtt' AND thangkt =:thangkt AND namkt =:namkt AND coalesce(xoa) = 0";
            NpgsqlCommand dbCommand = new NpgsqlCommand(sSQL, this.bsConn);
            dbCommand.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = pSoHD;
            dbCommand.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = pThangKT;
            dbCommand.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamKT;

            string s = dbCommand.ExecuteScalar()?.ToString() ?? "";

            return s == "1";
        }
        /*
         * hàm kiểm tra chứng từ đang chỉnh
         * */
        public bool KT_CT_DangChinh(string pSoHD, string pThangKT, string pNamKT)
        {
            string sSQL = "";
            // Same lookup as ktNhapTuTruc, testing ttchinhtoa instead.
            sSQL = " select ttchinhtoa from " + clsTableName.T_chungtu + " where sohd = :sohd and loaixn = 'xtt' AND thangkt =:thangkt AND namkt =:namkt AND coalesce(xoa) = 0";
            NpgsqlCommand dbCommand = new NpgsqlCommand(sSQL, this.bsConn);
            dbCommand.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = pSoHD;
            dbCommand.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = pThangKT;
            dbCommand.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamKT;
            string s = dbCommand.ExecuteScalar()?.ToString() ?? "";

            return s == "1";
        }
        /*
         * hàm kiểm tra chứng từ bị xoa
         * */
        public bool KT_CT_Xoa(string pSoHD, string pThangKT, string pNamKT)
        {
            string sSQL = "";
            // Selects only rows with xoa 1, so any such 'xtt' document makes the result true.
            sSQL = " select xoa from " + clsTableName.T_chungtu + " where sohd = :sohd and loaixn = 'xtt' AND thangkt =:thangkt AND namkt =:namkt AND coalesce(xoa) = 1";
            NpgsqlCommand dbCommand = new NpgsqlCommand(sSQL, this.bsConn);
            dbCommand.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = pSoHD;
            dbCommand.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = pThangKT;
            dbCommand.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamKT;
            string s = dbCommand.ExecuteScalar()?.ToString() ?? "";

            return s == "1";
        }
        public string ToProper(string str, bool flag)
        {
            string result = str.Trim();

            // With flag true, the trimmed text is lowered and then title-cased with the current
            // culture, so 'hello WORLD' becomes 'Hello World'. With flag false, only the first
            // character is upper-cased and the rest lowered, giving 'Hello world'. A null str
            // throws at Trim.
            if (flag)
            {
                System.Globalization.CultureInfo cultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Globalization.TextInfo textInfo = cultureInfo.TextInfo;
                result = textInfo.ToTitleCase(result.ToLower());
            }
            else
            {
                result = result.Length > 0 ? result.Substring(0, 1).ToUpper() + result.Substring(1, result.Length - 1).ToLower() : "";
            }

            return result;
        }
        /*
         * Update Chungtu soHDX
         * @param: pMaBA và số chứng từ HDX
         * */
        public void UpdateChungTuSoHDX(string pMaBN, string pMaBA, string pSoHD, string pSoHDX)
        {
            NpgsqlTransaction dbTrans = bsConn.BeginTransaction();
            try
            {
                // pSoHD is written into sohdx, and pSoHDX selects the row by sohd for this patient
                // and record.
                string select = " UPDATE current.chungtu SET " +
                        "   sohdx = '" + pSoHD + "' " +
                        "WHERE mabn = '" + pMaBN + "' " +
                        " AND makh ='" + pMaBA + "' " +
                        " AND sohd = '" + pSoHDX + "'";

                NpgsqlCommand dbCommand = new NpgsqlCommand(select, this.bsConn);
                dbCommand.ExecuteNonQuery();

                dbCommand.Transaction = dbTrans;
                dbTrans.Commit();
            }
            catch (Exception ex)
            {
                dbTrans.Rollback();
                // Failures roll back and show a message; nothing is rethrown, so the caller cannot
                // tell success from failure.
                MsgBoxAdv.Error("Không thể cập nhật !", ex);
            }
        }
        /*
        * Update Lùi phiên bản cho Client cũ có sẵn
        * */
        public void UpdateLuiPB(string pCurrentVersion, string pPreviousVersion)
        {
            NpgsqlTransaction dbTrans = bsConn.BeginTransaction();
            try
            {
                // Moves every 'Treatment' row of cauhinhmay that is at pCurrentVersion back to
                // pPreviousVersion.
                string select = " UPDATE current.cauhinhmay SET " +
                        "   phienban = '" + pPreviousVersion + "' " +
                        "WHERE phienban = '" + pCurrentVersion + "' " +
                        " AND module ='Treatment'";

                NpgsqlCommand dbCommand = new NpgsqlCommand(select, this.bsConn);
                dbCommand.ExecuteNonQuery();

                dbCommand.Transaction = dbTrans;
                dbTrans.Commit();
            }
            catch (Exception ex)
            {
                dbTrans.Rollback();
                MsgBoxAdv.Error("Không thể cập nhật !", ex);
            }
        }
        #endregion

        #region COMMON
        /*
        * lay danh sach 
        */
        public DataTable dtDoiTuong(int ploai)
        {
            DataTable dt = new DataTable();
            string strSQL = "";
            try
            {
                // ploai 0 lists all objects; any other value keeps bhyt 1, 2 or 3, with null
                // counted as 0 and so left out.
                if (ploai.Equals(0))
                {
                    strSQL = " SELECT madt, tendt " +
                                " FROM current.dmdoituong " +
                                " ORDER BY madt ";
                }
                else
                {
                    strSQL = " SELECT madt, tendt " +
                                " FROM current.dmdoituong " +
                                " WHERE COALESCE(bhyt,0) IN (1,2,3) " +
                                " ORDER BY madt ";
                }
                dt = GetTable(strSQL);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return dt;
        }

        /*
        * kiem tra xu tim ten doi tuong
        */
        public Hashtable getDoituong(string madt, int bhyt)
        {
            Hashtable ht = new Hashtable();
            string strSQL = "";
            // bhyt 3 accepts objects with bhyt 0 or 3 (null counts as 0). Any other number is put
            // into IN (n), so bhyt 1 accepts only 1.
            if (bhyt == 3)
            {
                strSQL = " SELECT madt, tendt " +
                            " FROM current.dmdoituong " +
                            " WHERE COALESCE(bhyt,0) IN (0,3) AND madt = '" + madt + "' ORDER BY madt ";
            }
            else
            {
                strSQL = " SELECT madt, tendt " +
                        " FROM current.dmdoituong " +
                        " WHERE madt = '" + madt + "' " +
                            "    AND COALESCE(bhyt,0) IN (" + bhyt + ") ORDER BY madt ";
            }
            return ht = GetOneRow(strSQL);
        }

        /*
         * hàm tra get thong tin doi tuong voi ma doi tuong
         * 
         * */
        public Hashtable getAllDoituong(string madt)
        {
            Hashtable ht = new Hashtable();
            string strSQL = "";
            // Returns cccd_required alongside the code and name.
            strSQL = " SELECT madt, tendt, cccd_required " +
                        " FROM current.dmdoituong " +
                        " WHERE madt = '" + madt + "' ORDER BY madt ";
            return ht = GetOneRow(strSQL);
        }
        /*
        * hàm tra get thong tin dan toc 4750 voi ma doi tuong
        */
        public Hashtable getAllDanToc(string madt)
        {
            Hashtable ht = new Hashtable();
            string strSQL = "";
            // Looks up by ma4750 and returns it under the alias madt; the != '' test keeps rows
            // without a code out of the result.
            strSQL = " SELECT ma4750 as madt, tendt " +
                        " FROM current.dmdantoc " +
                        " WHERE COALESCE(ma4750,'') = '"+ madt +"' "+ 
                         "   AND COALESCE(ma4750,'') != '' "+
                        " ORDER BY ma4750 ";
            return ht = GetOneRow(strSQL);
        }
        /*
       * hàm tra get thong tin quoc gia 4750 voi ma quoc gia
       */
        public Hashtable getAllQuocGia(string maqg)
        {
            Hashtable ht = new Hashtable();
            string strSQL = "";
            // Same as getAllDanToc but for countries, with ma4750 returned as maqg.
            strSQL = " SELECT ma4750 as maqg, tenqg " +
                        " FROM current.dmquocgia " +
                        " WHERE COALESCE(ma4750,'') = '" + maqg + "' " +
                         "   AND COALESCE(ma4750,'') != '' " +
                        " ORDER BY ma4750 ";
            return ht = GetOneRow(strSQL);
        }

        /*
         * kiểm tra ngày thuộc tháng kt
         * */
        public Hashtable KTNgayThuocThangKT(string pThangKT, string pNamKT, string pNgay)
        {
            Hashtable ht = new Hashtable();
            // pNgay is a yyyyMMdd string compared as text with to_char of ngaybd and ngaykt.
            // Fixed-width digits make text order equal date order, so an empty Hashtable means the
            // day is outside the month.
            string strSQL = " SELECT thangkt, namkt " +
                           " FROM current.thangkt " +
                           " WHERE thangkt ='" + pThangKT + "'" +
                            "   AND namkt ='" + pNamKT + "'" +
                            "   AND '" + pNgay + "' BETWEEN to_char(ngaybd,'yyyyMMdd') AND to_char(ngaykt,'yyyyMMdd')";
            return ht = GetOneRow(strSQL);
        }
        //kiem tra BN có tien an khong
        public int KiemTraTTTienAn(string pMaBN, string pMaBA)
        {
            int flg = 0;
            try
            {
                string strSQL = " select tthotro " +
                                " from current.bnnoitru " +
                                " where maba ='" + pMaBA + "' " +
                                "     and mabn ='" + pMaBN + "'";
                // A missing row gives null, and Convert.ToInt16 returns 0. A row with a null
                // tthotro gives DBNull, which Convert.ToInt16 rejects with InvalidCastException.
                flg = Convert.ToInt16(GetOneValue(strSQL));
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return flg;
        }
        //Lay thong tin chu cai
        public Hashtable GetThongTinCC(string pMaCC, string pMaQL)
        {
            Hashtable htThongTin = new Hashtable();
            try
            {
                // upper(macc) is compared with pMaCC as given, so the caller must pass the code in
                // upper case; maql is matched exactly.
                string strSQL = " select * " +
                                " from current.dmchucai " +
                                " where upper(macc) ='" + pMaCC + "' " +
                                "     and maql ='" + pMaQL + "'";
                htThongTin = GetOneRow(strSQL);                
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return htThongTin;
        }
        //Lay luong tra thu truoc
        public double GetLuongTT(string pMaBN, string pMaBA)
        {
            double flg = 0;
            try
            {
                string strSQL = " select coalesce(luongtt,0) " +
                                " from current.psdangky " +
                                " where mabn ='" + pMaBN + "' " +
                                "     and maba ='" + pMaBA + "'";
                flg = Convert.ToDouble(GetOneValue(strSQL));
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return flg;
        }

        
        /* public Delete pThangKT, pNamKT
        * @param: pTable,pNamHT, multi
        */

        public bool PgDelete(string pTable, NpgsqlTransaction pTrans)
        {
            bool flg = false;

            // Removes all rows of pTable inside pTrans; there is no WHERE.
            string deleteStatement = "DELETE FROM " + pTable;

            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(deleteStatement, this.bsConn);
                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();
                flg = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return flg;


        }

        /* 
       * Lay ngay gio server hien tai
       */
        public object GetLocalTimeServer()
        {
            // Same query as GetNgayHienTaiServer.
            string selectStatement = "select LOCALTIMESTAMP";
            return GetOneValue(selectStatement);
        }
        /* 
       * Lay ngay gio bat dau ket thuc cua thang kt
       */
        public Hashtable GetNgayThangKT(string pThangNam)
        {
            string selectStatement = " select ngaybd, ngaykt, thang";
            selectStatement += " from current.thangkt";
            // GetOneRowHast appends WHERE thang = :thang, so pThangNam must match the thang text
            // exactly.
            return GetOneRowHast(selectStatement,"thang",pThangNam);
        }
        /*
        * hàm hàm lấy kết quả trả về hast khi biết khóa
        * @param: selectStatemnet, field, value
        */
        public Hashtable GetOneRowHast(string selectStatemnet, string field, string value)
        {
            Hashtable ht = new Hashtable();

            try
            {
                // Case-sensitive match with the value bound as varchar. As in GetOneRowH, no match
                // gives every column with an empty string, and errors give null.
                selectStatemnet = selectStatemnet + " WHERE " + field + " = :" + field;
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatemnet, this.bsConn);
                dbCommand.Parameters.Add(field, NpgsqlDbType.Varchar).Value = value;
                NpgsqlDataAdapter dbDataAdapter = new NpgsqlDataAdapter(dbCommand);

                DataTable dt = new DataTable();
                dbDataAdapter.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        ht.Add(dt.Columns[i].ColumnName, dt.Rows[0][i]);
                    }
                }
                else
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        ht.Add(dt.Columns[i].ColumnName, "");
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            return ht;
        }
        /*
        * Kiem tra co chua chuoi:lay chuoi strSource so sanh voi strSource.
        * @param: strSource, strStart
        */
        public bool FindText(string strSource, string strStart)
        {
            bool flg = false;
            // Ordinal, case-sensitive test; a null strSource throws NullReferenceException.
            if (strSource.Contains(strStart)) 
            {
                flg = true;
            }
            else
            {
                flg = false;
            }
            return flg;
        }
        /* 
        * Lay ten cot trong bang
        *@param:pColumn,pTable
        */
        public object GetColumnName(string pColumn, string pTable)
        {
            object datauslect = new object();
            string sSQL_Select= "";
            try
            {
                
                sSQL_Select += " SELECT COLUMN_NAME ";
                sSQL_Select += " FROM Information_schema.columns ";
                // There is no schema filter, so a column of that name in a same-named table of any
                // schema counts; returns the column name, or null.
                sSQL_Select += " WHERE Table_name = '" + pTable + "'";
                sSQL_Select += " AND COLUMN_NAME = '" + pColumn + "'";
                datauslect = GetOneValue(sSQL_Select);
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return datauslect;
        }

        /*
        * hàm hàm cập nhật vào số nhập bảng pstonkho
        * @param: pMahh, pGiaVat, pGiaXuat, pHandung, pSoLuong, pMakho, pThang, pNam
        */
        public void CNSoNhap(string pMahh, object pGiaVat, object pGiaXuat, string pHandung, double pSoLuong, string pMaKhoTuTruc, string pThang, string pNam, NpgsqlTransaction pTrans)
        {
            string selectStatement = "";
            string table = oTableName.tbl_c_pstonkho;
            // Overwrites nhap with pSoLuong instead of adding to it, and recomputes toncuoi as
            // tondau - xuat + pSoLuong; tondau 10, xuat 4 and pSoLuong 6 give 12.
            selectStatement = " update " + table + " set " +
                              "    nhap        =  " + pSoLuong + "," +
                              "    toncuoi     =  tondau - xuat + " + pSoLuong + 
                              " where mahh  = '" + pMahh + "' " +
                              "   and giavat       =  " + pGiaVat + "" +
                              "   and giaxuat      =  " + pGiaXuat + "" +
                              "   and coalesce(handung,'') = '" + pHandung + "'" +
                              "   and thangkt = '" + pThang + "'" +
                              "   and namkt   = '" + pNam + "'" +
                              "   and xoa   = 0 " +
                              "   and upper(madv)   = '" + pMaKhoTuTruc.ToUpper() + "'" +
                              "   and coalesce(khocp, '') = '' ";
            PgUpdate(selectStatement, pTrans);
        }
        /*
        * hàm hàm cập nhật vào số xuất bảng pstonkho
        * @param: pMahh, pGiaVat, pGiaXuat, pHandung, pSoLuong, pMakho, pThang, pNam
        */
        public void CNSoXuat(string pMahh, object pGiaVat, object pGiaXuat, string pHandung, double pSoLuong, string pMaKhoTuTruc, string pThang, string pNam, NpgsqlTransaction pTrans)
        {
            string selectStatement = "";
            string table = oTableName.tbl_c_pstonkho;
            // Overwrites xuat and recomputes toncuoi as tondau + nhap - pSoLuong; tondau 10, nhap
            // 6 and pSoLuong 4 give 12.
            selectStatement = " update " + table + " set " +
                              "    xuat        =  " + pSoLuong + "," +
                              "    toncuoi     =  tondau + nhap -  " + pSoLuong +
                              " where mahh  = '" + pMahh + "' " +
                              "   and giavat       =  " + pGiaVat + "" +
                              "   and giaxuat      =  " + pGiaXuat + "" +
                              "   and coalesce(handung,'') = '" + pHandung + "'" +
                              "   and thangkt = '" + pThang + "'" +
                              "   and namkt   = '" + pNam + "'" +
                              "   and xoa   = 0 " +
                              "   and upper(madv)   = '" + pMaKhoTuTruc.ToUpper() + "'" +
                              "   and coalesce(khocp, '') = '' ";
            PgUpdate(selectStatement, pTrans);
        }
        /*
       * Chuyen ky tu hoa dau co dau
       * */
        public string ToProper(string mText)
        {
            // Title-cases with the current culture; if anything throws, such as a null mText, the
            // input is returned as it came.
            string result = "";
            try
            {
                System.Globalization.CultureInfo cultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Globalization.TextInfo textInfo = cultureInfo.TextInfo;
                result = textInfo.ToTitleCase(mText.ToLower());
            }
            catch
            {
                result = mText;
            }

            return result;
        }

        /*
         * hàm lấy kho từ tu truc
         * */
        public Hashtable GetKhoCP(string pMaTuTruc)
        {
            Hashtable ht = new Hashtable();
            // Returns madv, tendv, khocp and vietngan of one unit, or an empty Hashtable.
            string strSQL = " select madv, tendv, khocp, vietngan from current.dmdonvi where madv = '" + pMaTuTruc + "' ";
            return ht = GetOneRow(strSQL);
        }
        /*
        * hàm lấy giá trị max + 1 của cột, thêm số 0 phía trước
        * @param: pTable, pColumm, pKytu
        */

        public string GetMax(string pTable, string pColumm, int pKytu)
        {
            string tam = "";
            try
            {
                string sSQL = "";
                // Takes max over the whole table, with the column and table pasted in.
                sSQL += " SELECT max(" + pColumm + ") as max ";
                sSQL += " FROM " + pTable + " as tb ";
                NpgsqlCommand dbCommand = new NpgsqlCommand(sSQL, this.bsConn);
                object sVal = dbCommand.ExecuteScalar();
                // An empty table gives DBNull, treated as 0, so the first value is 1 padded, '001'
                // for pKytu 3. A max of '007' gives '008', and since PadLeft does not truncate,
                // 999 gives '1000'. Text that does not parse throws FormatException, which is
                // rethrown.
                sVal = sVal == System.DBNull.Value ? 0 : sVal;
                tam = (Convert.ToInt32(sVal.ToString().Trim()) + 1).ToString().PadLeft(pKytu, '0');
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return tam;
        }
        /*
        * tu Truc cap nhat ton
        * */
        public void CapNhatTuTruc(string pMaTT, string pThangKT, string pNamKT, bool pSD)
        {
            // Receipts are reconciled first, then issues, each in its own transaction on
            // LibraryApp.ClsConnection.conn. A failure in the first is reported and the second
            // still runs; with pSD false, both steps change nothing.
            CapNhatNhap(pMaTT, pThangKT, pNamKT, pSD);
            CapNhatXuat(pMaTT, pThangKT, pNamKT, pSD);
        }

        private void CapNhatNhap(string pMaTT, string pThangKT, string pNamKT, bool pSD)
        {
            DataTable dtLech = new DataTable();
            // Each returned row is a cabinet lot whose recorded nhap differs from the quantity
            // received on documents.
            dtLech = GetLechKhoTT_Nhap(pMaTT, pThangKT, pNamKT, pSD);
            string strLoi = "";

            // One transaction covers all rows, so either every lot is corrected or none is.
            NpgsqlTransaction pTrans = LibraryApp.ClsConnection.conn.BeginTransaction();
            try
            {
                int r = 0;
                if (dtLech.Rows.Count > 0)
                {
                    foreach (DataRow row in dtLech.Rows)
                    {
                        string sSQL = " update current.pstonkho set " +
                            "   nhap    = coalesce(:thucnhap,0)," +
                            "   toncuoi = coalesce(tondau,0) + coalesce(:thucnhap,0) - coalesce(xuat,0) " +
                            "where thangkt = '" + pThangKT + "'" +
                            "  and namkt   = '" + pNamKT + "'" +
                            "  and coalesce(madv,'') = '" + pMaTT + "'" +
                            "  and mahh    = '" + row["mahh"] + "'" +
                            "  and giavat  = :giavat" +
                            "  and giaxuat = :giaxuat" +
                            "  and xoa     = 0 and coalesce(handung,'') = '" + row["handung"] + "' ";
                        strLoi = strLoi + row["mahh"] + ";";

                        NpgsqlCommand dbCommand = new NpgsqlCommand(sSQL, LibraryApp.ClsConnection.conn);
                        // thucnhap is DBNull when no document matched the lot (left join), and
                        // coalesce then sets nhap to 0.
                        dbCommand.Parameters.Add(":thucnhap", NpgsqlDbType.Numeric).Value = row["thucnhap"];
                        dbCommand.Parameters.Add(":giavat", NpgsqlDbType.Numeric).Value = row["giavat"];
                        dbCommand.Parameters.Add(":giaxuat", NpgsqlDbType.Numeric).Value = row["giaxuat"];
                        dbCommand.Transaction = pTrans;
                        r = r + dbCommand.ExecuteNonQuery();
                    }
                }
                pTrans.Commit();
            }
            catch (Exception ex)
            {
                string loi = strLoi;
                pTrans.Rollback();
                // PostgreSQL check-constraint failures begin with 'new row for relation'; that
                // case gets a dedicated message, anything else the generic one with details.
                // Nothing is rethrown.
                if (ex.ToString().IndexOf("new row for relation") != -1)
                {
                    MsgBoxAdv.Error("Không thể cập nhật được dữ liệu do số lượng xuất > số lượng tồn đầu + số lượng nhập.");
                }
                else
                {
                    MsgBoxAdv.Error("Không thể cập nhật dữ liệu.", ex);
                }
            }
        }

        private void CapNhatXuat(string pMaTT, string pThangKT, string pNamKT, bool pSD)
        {
            DataTable dtLech = new DataTable();
            // Rows are lots whose recorded xuat differs from the quantity issued on documents.
            dtLech = GetLechKhoTT_Xuat(pMaTT, pThangKT, pNamKT, pSD);
            string strLoi = "";
            
            NpgsqlTransaction pTrans = LibraryApp.ClsConnection.conn.BeginTransaction();
            try
            {                
                if (dtLech.Rows.Count > 0)
                {
                    foreach (DataRow row in dtLech.Rows)
                    {
                        string sSQL = "  update current.pstonkho set " +
         "    xuat    = coalesce(:thucxuat,0)," +
         "    toncuoi = coalesce(tondau,0) + coalesce(nhap,0) - coalesce(:thucxuat,0) " +
         "  where thangkt = '" + pThangKT + "'" +
         "   and namkt   = '" + pNamKT + "'" +
         "   and coalesce(madv,'') = '" + pMaTT + "'" +
         "   and mahh    = '" + row["mahh"] + "'" +
         "   and giavat  = :giavat" +
         "   and giaxuat = :giaxuat" +
         "   and xoa     = 0" +
         "   and coalesce(handung,'') = '" + row["handung"] + "' ";
                        strLoi = strLoi + row["mahh"] + ";";

                        NpgsqlCommand dbCommand = new NpgsqlCommand(sSQL, LibraryApp.ClsConnection.conn);
                        // A DBNull thucxuat becomes 0 through coalesce, so a lot with no issue
                        // documents gets xuat 0.
                        dbCommand.Parameters.Add(":thucxuat", NpgsqlDbType.Numeric).Value = row["thucxuat"];
                        dbCommand.Parameters.Add(":giavat", NpgsqlDbType.Numeric).Value = row["giavat"];
                        dbCommand.Parameters.Add(":giaxuat", NpgsqlDbType.Numeric).Value = row["giaxuat"];
                        dbCommand.Transaction = pTrans;
                        dbCommand.ExecuteNonQuery();
                    }
                }
                pTrans.Commit();
            }
            catch (Exception ex)
            {
                string loi = strLoi;
                pTrans.Rollback();
                if (ex.ToString().IndexOf("new row for relation") != -1)
                {
                    MsgBoxAdv.Error("Không thể cập nhật được dữ liệu do số lượng xuất > số lượng tồn đầu + số lượng nhập.");
                }
                else
                {
                    MsgBoxAdv.Error("Không thể cập nhật dữ liệu.", ex);
                }
            }
        }
        /*
         * hàm lấy các lô chênh lệch giữa bảng pstonkho và lượng nhập, xuất ở các phiếu kho phát sinh để cập nhật phục vụ
         * cho tự trực và thuốc có bảo hiểm.
         * */
        private DataTable GetLechKhoTT_Nhap(string pMaTT, string pThangKT, string pNamKT, bool pSD)
        {
            DataTable dt = new DataTable();
            string sSQL = "";
            try
            {
                // pSD false returns the empty table without querying.
                if (pSD == true)
                {
                    sSQL += " select a.madv, a.mahh,c.tenhh,c.dvt,a.giavat, a.giaxuat,a.handung,a.nhap,b.thucnhap ";
                    sSQL += " from ( "; //1
                    // Side a: pstonkho receipts per cabinet lot, with store rows excluded by the
                    // empty-khocp test.
                    sSQL += " select madv,mahh,giavat,giaxuat,handung,current.isnull(sum(nhap),0) as nhap ";
                    sSQL += " from current.pstonkho ";
                    sSQL += " where thangkt = '" + pThangKT + "' ";
                    sSQL += "   and namkt   = '" + pNamKT + "' ";
                    sSQL += "   and coalesce(khocp,'')  = '' ";
                    sSQL += "   and current.isnull(madv,'') IN ('" + pMaTT + "') ";
                    sSQL += "   and xoa     =  0 ";
                    sSQL += " group by madv,mahh,giavat,giaxuat,handung ";
                    sSQL += " ) a  "; //1

                    // Side b: 'xtt' documents received (nhanct 1), keyed by makh, plus 'ttt'
                    // documents keyed by tutruc, summed per lot.
                    sSQL += " left join ( ";//2
                    sSQL += "   select  madv, mahh,giavat,giaban,handung, current.isnull(sum(thucnhap),0) as thucnhap ";
                    sSQL += "   from ( ";//3                    
                    sSQL += "       select makh as madv, mahh, giavat, giaban, coalesce(handung,'') as handung, coalesce(sum(soluong),0) as thucnhap ";
                    sSQL += "       from current.pshdxn ";
                    sSQL += "       where thangkt = '" + pThangKT + "' and namkt   = '" + pNamKT + "' ";
                    sSQL += "         and makh    IN ('" + pMaTT + "') ";
                    sSQL += "         and loaixn in ('xtt') ";
                    sSQL += "         and xoa  = 0 and nhanct = 1 ";
                    sSQL += "       group by  makh, mahh,giavat,giaban,handung ";
                    sSQL += "       UNION ALL ";
                    sSQL += "       select tutruc, mahh, giavat, giaban, coalesce(handung,'') as handung, coalesce(sum(soluong),0) as thucnhap ";
                    sSQL += "       from current.pshdxn ";
                    sSQL += "       where thangkt = '" + pThangKT + "' ";
                    sSQL += "         and namkt   = '" + pNamKT + "' ";
                    sSQL += "         and tutruc  IN ( '" + pMaTT + "'  ) ";
                    sSQL += "         and loaixn in ('ttt') ";
                    sSQL += "         and xoa     = 0 ";
                    sSQL += "       group by  tutruc, mahh,giavat,giaban,handung ";
                    sSQL += "   ) x ";//3
                    sSQL += " group by madv, mahh,giavat,giaban,handung ";
                    // Document giaban is matched with pstonkho giaxuat. A lot with nhap 10 and
                    // documents totalling 6 + 3 = 9 is listed with thucnhap 9. Lots without
                    // documents have a null thucnhap, read as 0, so they appear whenever nhap is
                    // non-zero.
                    sSQL += " ) b on a.mahh = b.mahh and a.giavat = b.giavat and a.giaxuat = b.giaban "; //2
                    sSQL += "    and coalesce(a.handung,'') = coalesce(b.handung,'') ";
                    sSQL += "    and a.madv = b.madv";
                    sSQL += " left join current.dmthuoc c on a.mahh = c.mahh  ";
                    sSQL += " where coalesce(a.nhap,0) <> coalesce(thucnhap,0) ";
                    dt = GetTable(sSQL);
                }
            }
            catch (Exception)
            {

            }
            // Any error is swallowed and leaves the empty table, so the caller updates nothing and
            // shows no message.
            return dt;
        }
        /*
        * hàm lấy các lô chênh lệch giữa bảng pstonkho và lượng nhập, xuất ở các phiếu kho phát sinh để cập nhật phục vụ
        * cho tự trực và thuốc có bảo hiểm.
        * */
        private DataTable GetLechKhoTT_Xuat(string pMaTT, string pThangKT, string pNamKT, bool pSD)
        {
            DataTable dt = new DataTable();
            string sSQL = "";
            try
            {
                if (pSD == true)
                {
                    // Mirror of GetLechKhoTT_Nhap for issues: pstonkho xuat is compared against
                    // 'ntt' documents plus the cabinet's 'xbb' and 'xkh' documents.
                    sSQL += " select a.madv, a.mahh,c.tenhh,c.dvt,a.giavat, a.giaxuat,a.handung,a.xuat,b.thucxuat ";
                    sSQL += " from ( "; //1
                    sSQL += "    select madv,mahh,giavat,giaxuat,handung,current.isnull(sum(xuat),0) as xuat ";
                    sSQL += "    from current.pstonkho ";
                    sSQL += "    where thangkt = '" + pThangKT + "' ";
                    sSQL += "      and namkt   = '" + pNamKT + "' ";
                    sSQL += "      and coalesce(madv,'')  IN ('" + pMaTT + "') ";
                    sSQL += "      and coalesce(khocp,'') = ''  ";
                    sSQL += "      and xoa     =  0  ";
                    sSQL += "    group by madv,mahh,giavat,giaxuat,handung ";
                    sSQL += " ) a ";

                    sSQL += " left join ( ";
                    sSQL += "   SELECT tutruc as madv, mahh,giavat,giaxuat,handung,SUM(thucxuat) AS thucxuat ";
                    sSQL += "   FROM ( ";

                    sSQL += "    select tutruc, mahh,giavat,giaban as giaxuat,coalesce(handung,'') as handung, ";
                    sSQL += "           current.isnull(sum(soluong),0) as thucxuat ";
                    sSQL += "    from current.pshdxn ";
                    sSQL += "    where thangkt = '" + pThangKT + "' and namkt   = '" + pNamKT + "' ";
                    sSQL += "      and tutruc  IN ('" + pMaTT + "') ";
                    sSQL += "      and loaixn  IN ('ntt') ";
                    sSQL += "      and xoa = 0 ";
                    sSQL += "    group by  tutruc, mahh,giavat,giaban,handung ";
                    sSQL += "    UNION ALL ";
                    sSQL += "    SELECT tutruc, mahh,giavat,giaban as giaxuat,current.isnull(handung,'') as handung,current.isnull(sum(soluong),0) as thucxuat ";
                    sSQL += "    from current.pshdxn ";
                    sSQL += "    where thangkt  = '" + pThangKT + "' and namkt   = '" + pNamKT + "' ";
                    sSQL += "      and tutruc  IN ('" + pMaTT + "') ";
                    sSQL += "      and loaixn  IN ('xbb','xkh') ";
                    sSQL += "      and xoa       = 0  ";
                    sSQL += "    group by  tutruc, mahh,giavat,giaban,handung ";
                    sSQL += "   ) X  ";
                    sSQL += "   GROUP BY tutruc, mahh,giavat,giaxuat,handung ";
                    sSQL += " ) b on a.mahh = b.mahh and a.giavat = b.giavat and a.giaxuat = b.giaxuat ";
                    // Expiry text is trimmed on both sides here, unlike in the receipt query.
                    sSQL += "     and trim(current.isnull(a.handung,'')) = trim(current.isnull(b.handung,'')) ";
                    sSQL += "     and a.madv = b.madv";
                    sSQL += " left join current.dmthuoc c on a.mahh = c.mahh ";
                    sSQL += " where coalesce(a.xuat,0) <> current.isnull(thucxuat,0) ";
                    dt = GetTable(sSQL);
                }
            }
            catch (Exception)
            {

            }
            // Errors are swallowed and give an empty table, as in GetLechKhoTT_Nhap.
            return dt;
        }

        /*
        * hàm thục thi câu lệnh ko có return only for RIS
        * @param: table, fieldNames, fieldTypes, values, pTrans
        */
        public bool PgInsert(string tableName, string[] fieldNames, NpgsqlDbType[] fieldTypes, object[] values, NpgsqlTransaction pTrans)
        {
            try
            {
                
                string fieldNamesStr = "";
                string token = "";
                // Same statement as the other PgInsert overloads, ending with a semicolon.
                for (int i = 0; i < fieldNames.Length; i++)
                {
                    if (i == 0)
                    {
                        fieldNamesStr = fieldNames[i];
                        token = ":" + fieldNames[i];
                    }
                    else
                    {
                        fieldNamesStr = fieldNamesStr + "," + fieldNames[i];
                        token = token + ",:" + fieldNames[i];
                    }
                }

                string insertStatement = "insert into " + tableName + "(" + fieldNamesStr + ") values (" + token + ");";

                NpgsqlCommand dbCommand = new NpgsqlCommand(insertStatement, this.bsConn);

                for (int i = 0; i < fieldNames.Length; i++)
                {
                    // Parameters are added under the bare column name here, not ':' plus the name.
                    dbCommand.Parameters.Add(fieldNames[i], fieldTypes[i]).Value = values[i];
                }
                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /*
       * ExecuteSQL 
       * @param: pSQL
       */
        public void ExecuteSQL(string sSQL)
        {
            // PostgreSQL refuses CREATE DATABASE inside a transaction block, so that text runs
            // alone. The test is case-sensitive, so 'create database' in lower case takes the
            // transactional path.
            if (sSQL.Contains("CREATE DATABASE"))
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(sSQL, this.bsConn);
                try
                {
                    dbCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                // Any other text, possibly several statements, runs in one transaction that
                // commits on success and rolls back before the error is rethrown.
                NpgsqlTransaction pTrans = bsConn.BeginTransaction();

                NpgsqlCommand dbCommand = new NpgsqlCommand(sSQL, this.bsConn);
                dbCommand.Transaction = pTrans;
                try
                {
                    dbCommand.ExecuteNonQuery();
                    pTrans.Commit();
                }
                catch (Exception ex)
                {
                    pTrans.Rollback();
                    throw ex;
                }
            }
        }
        /*
        * Kiem tra pcol co trong pTabel hay chua.
        * */
        public bool PgCheckColumn(string pSchemas, string pTableName, string pColumnName)
        {
            bool flg = false;
            try
            {
                string sSQL = "";
                sSQL = "";
                sSQL += " SELECT EXISTS ( ";
                sSQL += " SELECT column_name ";
                sSQL += "FROM information_schema.columns ";
                // Exact, case-sensitive match on schema, table and column; unlike CheckColumn, the
                // database name is not tested.
                sSQL += "WHERE table_schema='" + pSchemas + "' AND table_name='" + pTableName + "' AND column_name='" + pColumnName + "'";
                sSQL += ")";
                NpgsqlCommand dbCommand = new NpgsqlCommand(sSQL, this.bsConn);
                object o = dbCommand.ExecuteScalar();
                flg = Convert.ToBoolean(o);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return flg;
        }


        /*
       * hay check bang xem no có dữ liệu hay ko
       * */
        public bool funCheckEXIST(string pTableName, string[] pCondition, NpgsqlDbType[] fieldTypes, object[] pValues)
        {
            bool flg = false;
            try
            {
                string strCondition = "";
                // Builds c1 = :c1 AND c2 = :c2 from pCondition; an empty array leaves the WHERE
                // empty and the statement fails to parse.
                for (int i = 0; i < pCondition.Length; i++)
                {
                    if (strCondition == "")
                    {
                        strCondition = pCondition[i] + " = :" + pCondition[i];
                    }
                    else
                    {
                        strCondition = strCondition + " AND " + pCondition[i] + " = :" + pCondition[i];
                    }
                }

                string sSql = "";
                sSql += " SELECT EXISTS ( ";
                sSql += "                 SELECT * ";
                sSql += "                 FROM  " + pTableName;
                sSql += "                 WHERE " + strCondition;
                sSql += "               ) as tam ";
                NpgsqlCommand dbCommand = new NpgsqlCommand(sSql, this.bsConn);

                for (int i = 0; i < pCondition.Length; i++)
                {
                    // Entry i of the three arrays supplies one condition's name, type and value.
                    dbCommand.Parameters.Add(":" + pCondition[i], fieldTypes[i]).Value = pValues[i];
                }
                flg = Convert.ToBoolean(dbCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return flg;
        }

        /*
       * checkChiDinhGiuongBenh
       * @des: Kiem tra chi dinh giuong benh phong kham
       * @param: pMaBN,pMaBA,pMaKB,pMaDV
       */
        public bool checkChiDinhGiuongBenh(string pMaBN, string pMaBA, string pMaKB, string pMaDV, DateTime pNgayDienBien)
        {
            bool flg = false;
            string sSQL = "";
            // The date as an integer yyyyMMdd: year, then month and day padded to two digits, so
            // year Y, month 3, day 7 gives Y0307.
            int ndkh = Convert.ToInt32(pNgayDienBien.Year.ToString() + pNgayDienBien.Month.ToString().PadLeft(2, '0') + pNgayDienBien.Day.ToString().PadLeft(2, '0'));
            DataTable dt = new DataTable();
            // A missing setting becomes an empty string and lands in the default branch.
            string mabvbh = Convert.ToString(LibraryApp.ClsThamSo.GetThamSo("mabvbh") ?? "");
            switch (mabvbh)
            {                
                // Only these two mabvbh values run the check; every other value returns false
                // without a query.
                case "92003":
                case "92013":
                    try
                    {
                        sSQL += " SELECT ls.mabn, ls.maba, ls.makb, ls.macls, ls.ngaycd, cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngay, ls.madv ";
                        sSQL += " FROM current.chidinhcls ls ";
                        sSQL += "    LEFT JOIN current.dmcls dm ON ls.macls = dm.macls ";
                        sSQL += " WHERE COALESCE(ls.xoa, 0) = 0 ";
                        sSQL += "  AND dm.kho = 'GB' ";
                        sSQL += "  AND ls.mabn = '" + pMaBN + "' ";
                        sSQL += "  AND ls.maba = '" + pMaBA + "' ";
                        sSQL += "  AND ls.makb = '" + pMaKB + "' ";
                        sSQL += "  AND ls.madv = '" + pMaDV + "' ";
                        sSQL += "  AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) =  " + ndkh.ToString();
                        dt = GetTable(sSQL);
                        // true means no bed order (dm.kho 'GB') exists for this patient, record,
                        // visit and unit on that day; an existing order gives false.
                        if (dt.Rows.Count > 0)
                            flg = false;
                        else
                            flg = true;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    break;

                default:
                    flg = false;
                    break;
            }
            return flg;
        }

        
        public Hashtable getDiaPhuong(string pMabn)
        {
            string sSQL = "";
            // The try covers only the string building; GetOneRow runs outside it.
            try
            {
                sSQL += " ";
                sSQL += " SELECT mabn, diachi, bn.maxa, x.tenxa, x.mahuyen, h.tenhuyen, h.matinh, t.tentinh ";
                sSQL += " FROM current.dmbenhnhan bn ";
                sSQL += "     LEFT JOIN current.dmxa x ON bn.maxa = x.maxa ";
                sSQL += "     LEFT JOIN current.dmhuyen h ON x.mahuyen = h.mahuyen ";
                // Chained left joins keep the patient when xa, huyen or tinh is missing, with
                // those names then DBNull.
                sSQL += "     LEFT JOIN current.dmtinh t ON h.matinh = t.matinh ";
                sSQL += " WHERE mabn = '" + pMabn + "' ";
                sSQL += " ";
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return GetOneRow(sSQL);
        }

        /*
        * Lay thông tin dịa phuong theo danh muc du lieu 4750
        * @param: pMabn
        */
        public Hashtable getDiaPhuong4750(string pMabn)
        {
            string sSQL = "";
            try
            {
                sSQL += " ";
                sSQL += " SELECT mabn, diachi, bn.maxa, x.tenxa, x.mahuyen, x.tenhuyen, x.matinh, x.tentinh ";
                sSQL += " FROM current.dmbenhnhan bn ";
                // A single join to dmxa4750 by id supplies all three levels.
                sSQL += " LEFT JOIN current.dmxa4750 x ON bn.maxa = x.id ";
                sSQL += " WHERE mabn = '" + pMabn + "' ";
                sSQL += " ";
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return GetOneRow(sSQL);
        }
        private void tinhTuoi(DateTime ngaysinh, DateTime ngaylv)
        {
        }

        public Hashtable tinhLaiTuoi(DateTime ngaysinh, DateTime ngayra, string dvttuoi)
        {
            Hashtable ht = new Hashtable();

            int tuoi = 0;
            string strtuoi = "";
            try
            {
                /* Tuoi thang */
                int years = ngayra.Year - ngaysinh.Year;
                int months = ngayra.Month - ngaysinh.Month;
                int days = ngayra.Day - ngaysinh.Day;
                // months is the calendar-month difference, ignoring days; a birth in month 11 of
                // one year and a reference in month 2 of the next give 3. years likewise compares
                // only the year numbers.
                months = (((ngayra.Year * 12) + ngayra.Month) - ((ngaysinh.Year * 12) + ngaysinh.Month));
                int totalMonths = (ngayra.Month - ngaysinh.Month) + ((ngayra.Year - ngaysinh.Year) * 12);
                TimeSpan timeDiff = (ngayra - ngaysinh);
                int diffDays = timeDiff.Days;
                double diffDayss = timeDiff.TotalDays;

                // namtuoi is whole years taken from months, and thanhtuoi is the leftover months.
                int namtuoi = months / 12;
                double thanhtuoi = months % 12;

                // 'Năm' or a blank unit gives the year difference, 'Tháng' gives months, and any
                // other unit gives days. A null dvttuoi fails the first comparison and then throws
                // at Trim, which is rethrown.
                if (dvttuoi == "Năm" || dvttuoi.Trim().Equals(""))
                {
                    tuoi = years;
                    strtuoi = "Năm";

                }
                else if (dvttuoi == "Tháng")
                {
                    if (months > 0)
                    {
                        // Above 72 months the age becomes years rounded up: 80 months is 6 years
                        // with 8 left over, so 7 in unit 'Tuổi'. Exactly 72 stays as 72 months.
                        if (months > 72)
                        {
                            tuoi = namtuoi + (thanhtuoi > 0 ? 1 : 0);
                            strtuoi = "Tuổi";
                        }
                        else
                        {

                            tuoi = months;
                            strtuoi = "Tháng";
                        }
                    }
                    else
                    {

                        tuoi = months;
                        strtuoi = "Tháng";
                    }
                }
                else
                {
                    // TimeSpan.Days counts whole days, so a partial day is dropped.
                    tuoi = diffDays;
                    strtuoi = "Ngày";
                }

                // The Hashtable holds two keys: dvttuoi with the unit text and tuoi with the
                // number.
                ht.Add("dvttuoi", strtuoi);
                ht.Add("tuoi", tuoi);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ht;
        }

        /*
        * lay tham so
        * @param: pthamso
        */
        public object getThamSo(string pthamso)
        {
            object val = new object();
            string sSQL_Select;
            try
            {
                sSQL_Select = "";
                sSQL_Select += " SELECT st.giatri";
                sSQL_Select += " FROM current.system  as st ";
                // Looks up a setting in current.system by tents; null when the name is unknown.
                sSQL_Select += " WHERE  COALESCE(st.tents,'') = '" + pthamso + "'";
                sSQL_Select = sSQL_Select ?? "";
                val = GetOneValue(sSQL_Select);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return val;
        }
        /*
         * table selectStatement
         * @param: pColumnGet, pCurrent, pTable, pColumnCompare, pValue
         */
        public object getTen(string pColumnGet, string pCurrent, string pTable, string pColumnCompare, string pValue)
        {
            object val = new object();
            string sSQL_Select;
            try
            {
                sSQL_Select = "";
                // Generic single-value lookup. The column, schema.table and comparison column are
                // pasted in as identifiers and the value is quoted; returns the first row's value,
                // or null.
                sSQL_Select += " SELECT " + pColumnGet;
                sSQL_Select += " FROM " + pCurrent + "." + pTable;
                sSQL_Select += " WHERE  " + pColumnCompare + " = '" + pValue + "'";
                sSQL_Select = sSQL_Select ?? "";
                val = GetOneValue(sSQL_Select);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return val;
        }

        /*
         * kiemtraTuoiChiDinh
         * @des: Kiem tra tuoi chi dinh.
         * @param: ploai, pmabv, pmaso, ptuoi, pdvttuoi
         * @retun: true, false
         */
        public bool kiemtraTuoiChiDinh(int ploai, string pmabv, string pmaso, int ptuoi, string pdvttuoi, bool pchidinh_chongchidinh)
        {
            bool flg = false;
            try
            {
                /*
                 * quyet dinh chi dinh CLS
                 * quyet dinh loai thuoc
                 * */
                pchidinh_chongchidinh = true;
                int tuoi = ptuoi;
                int kttutuoi = 0;
                int ktdentuoi = 0;
                if (pchidinh_chongchidinh)
                {
                    // ploai 2 reads the limits from dmcls by macls; any other value reads them
                    // from dmtoathuoc by mahh.
                    if (ploai == 2)
                    {
                        // Prefixing '0' makes a missing row or a null column parse as 0; a stored
                        // 5 becomes '05' and then 5.
                        kttutuoi = Convert.ToInt16("0" + getTen("kttutuoi", "current", "dmcls", "macls", pmaso)?.ToString());
                        ktdentuoi = Convert.ToInt16("0" + getTen("ktdentuoi", "current", "dmcls", "macls", pmaso)?.ToString());
                    }
                    else
                    {
                        kttutuoi = Convert.ToInt16("0" + getTen("kttutuoi", "current", "dmtoathuoc", "mahh", pmaso)?.ToString());
                        ktdentuoi = Convert.ToInt16("0" + getTen("ktdentuoi", "current", "dmtoathuoc", "mahh", pmaso)?.ToString());
                    }

                    // Both limits at 0 means no limit is configured, so nothing is flagged.
                    if (kttutuoi == 0 && ktdentuoi == 0)
                        flg = false;
                    else
                    {
                        switch (pdvttuoi.ToLower())
                        {
                            case "tháng":
                                // An age in months becomes whole years by integer division, so 30
                                // months counts as 2; an age in days counts as 1.
                                tuoi = tuoi / 12;   //tuoi thang thi chuyen doi ra nam.
                                break;
                            case "ngày":
                                tuoi = 1;
                                break;
                        }

                        // Flags when the age is above kttutuoi or below ktdentuoi, each test
                        // applying only when that limit is positive. With kttutuoi 60, age 65 is
                        // flagged; with ktdentuoi 18, age 10 is flagged.
                        if ((kttutuoi > 0 && tuoi > kttutuoi) || (ktdentuoi > 0 && tuoi < ktdentuoi))
                        {
                            flg = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }


            return flg;
        }

        /*
         * kiemtraChongChiDinh
         * @des: Kiem tra Chong chi dinh.
         * @param: ploai, pmabv, pmaso, pmaicd, pkqcdoan, pmaicdp, pkqcdoanp
         * @retun: true, false
         */
        public Tuple<bool, string, string> kiemtraChongChiDinh(int ploai, string pmabv, string pmaso, string pmaicd, string pkqcdoan, string pmaicdp, string pkqcdoanp, bool pchidinh_chongchidinh)
        {
            bool flg = false;
            string icd = "";
            string dieutri = "";
            string kqcdoan = "";
            try
            {
                // When the flag is false nothing is checked, and the tuple is (false, '', '').
                if (pchidinh_chongchidinh)
                {
                    if (ploai == 2)
                    {
                        dieutri = getTen("tencls", "current", "dmcls", "macls", pmaso)?.ToString() ?? "";
                        // Contraindication lists come from ccdmaicd and ccdkqcdoan: from dmcls for
                        // ploai 2, from dmtoathuoc otherwise.
                        icd = getTen("ccdmaicd", "current", "dmcls", "macls", pmaso)?.ToString() ?? "";
                        kqcdoan = getTen("ccdkqcdoan", "current", "dmcls", "macls", pmaso)?.ToString() ?? "";
                    }
                    else
                    {
                        dieutri = getTen("tenhh", "current", "dmthuoc", "mahh", pmaso)?.ToString() ?? "";
                        icd = getTen("ccdmaicd", "current", "dmtoathuoc", "mahh", pmaso)?.ToString() ?? "";
                        kqcdoan = getTen("ccdkqcdoan", "current", "dmtoathuoc", "mahh", pmaso)?.ToString() ?? "";
                    }

                    // The separator for the patient's diagnosis lists is the pcchandoan setting.
                    // Convert.ToChar of a null setting gives the null character, and a value
                    // longer than one character throws FormatException. It is read before the
                    // emptiness test, so a bad setting throws even when no contraindication is
                    // configured.
                    char khoangcach = Convert.ToChar(getThamSo("pcchandoan"));
                    // With both lists empty, nothing is contraindicated and false is returned.
                    if (icd == "" && kqcdoan == "")
                        flg = false;
                    else
                    {
                        flg = scanMaICD_chiDinh_chongChiDinh(icd, kqcdoan, khoangcach, pmaicd, pkqcdoan, pmaicdp, pkqcdoanp);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Returns the flag together with the configured ICD and diagnosis lists, so the caller
            // can show what was matched against.
            return Tuple.Create(flg, icd, kqcdoan);
        }

        private bool scanMaICD_chiDinh_chongChiDinh(string maicd, string kqcdoan, char khoangcach, string scan_maicd, string scan_kqcdoan, string scan_maicdp, string scan_kqcdoanp)
        {
            // Sets the flag on any overlap between the configured lists, split on '|', and the
            // patient's values, split on khoangcach, and keeps scanning after a hit. A null scan
            // argument throws at Split or ToLower, and that is rethrown.
            bool flg = false;
            try
            {
                if (maicd != "")
                {
                    for (int i = 0; i < maicd.Split('|').Length; i++)
                    {
                        // The main ICD code must equal one configured code exactly, with only case
                        // ignored; 'b02' against 'A01|B02' matches.
                        if (scan_maicd.ToLower() == (maicd.Split('|')[i] ?? "").ToLower())
                            flg = true;
                    }

                    // Each secondary code, split on khoangcach, is compared the same way; with ';'
                    // as the separator, 'C03;A01' matches 'A01|B02'.
                    for (int i = 0; i < scan_maicdp.Split(khoangcach).Length; i++)
                        for (int j = 0; j < maicd.Split('|').Length; j++)
                        {
                            if ((scan_maicdp.Split(khoangcach)[i] ?? "").ToLower() == (maicd.Split('|')[j] ?? "").ToLower())
                                flg = true;
                        }
                }

                //kiem tra kqcdoan
                if (kqcdoan != "")
                {
                    for (int i = 0; i < scan_kqcdoan.Split(khoangcach).Length; i++)
                    {
                        for (int j = 0; j < kqcdoan.Split('|').Length; j++)
                        {
                            // Diagnosis texts are trimmed and lowered before comparison, so
                            // spacing around the separators does not matter.
                            if ((scan_kqcdoan.Split(khoangcach)[i] ?? "").ToLower().Trim() == (kqcdoan.Split('|')[j] ?? "").ToLower().Trim())
                                flg = true;
                        }
                    }

                    for (int i = 0; i < scan_kqcdoanp.Split(khoangcach).Length; i++)
                        for (int j = 0; j < kqcdoan.Split('|').Length; j++)
                        {
                            if ((scan_kqcdoanp.Split(khoangcach)[i] ?? "").ToLower().Trim() == (kqcdoan.Split('|')[j] ?? "").ToLower().Trim())
                                flg = true;
                        }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return flg;
        }
        /*
        * kiemtraChiDinh
        * @des: Kiem tra loai thuoc chi dinh.
        * @param: ploai, pmabv, pmaso, pmaicd, pkqcdoan, pmaicdp, pkqcdoanp
        * @retun: true, false
        */
        public bool kiemtraChiDinh(int ploai, string pmabv, string pmaso, string pmaicd, string pkqcdoan, string pmaicdp, string pkqcdoanp, bool pchidinh_chongchidinh)
        {
            bool flg = false;
            try
            {
                /*
                 * quyet dinh chi dinh CLS
                 * quyet dinh loai thuoc
                 * */
                string ten = "";
                string icd = "";
                string kqcdoan = "";
                // Same lookup pattern as kiemtraChongChiDinh but with the ktmaicd and ktkqcdoan
                // lists; when the flag is false the result is false.
                if (pchidinh_chongchidinh)
                {
                    if (ploai == 2)
                    {
                        ten = getTen("tencls", "current", "dmcls", "macls", pmaso)?.ToString() ?? "";
                        icd = getTen("ktmaicd", "current", "dmcls", "macls", pmaso)?.ToString() ?? "";
                        kqcdoan = getTen("ktkqcdoan", "current", "dmcls", "macls", pmaso)?.ToString() ?? "";
                    }
                    else
                    {
                        ten = getTen("tenhh", "current", "dmthuoc", "mahh", pmaso)?.ToString() ?? "";
                        icd = getTen("ktmaicd", "current", "dmtoathuoc", "mahh", pmaso)?.ToString() ?? "";
                        kqcdoan = getTen("ktkqcdoan", "current", "dmtoathuoc", "mahh", pmaso)?.ToString() ?? "";
                    }

                    char khoangcach = Convert.ToChar(getThamSo("pcchandoan"));
                    // Empty lists mean the item has no required diagnosis, so it passes with true,
                    // the opposite default to kiemtraChongChiDinh.
                    if (icd == "" && kqcdoan == "")
                        flg = true;
                    else
                    {
                        // Otherwise the result is true only when the patient's diagnoses overlap a
                        // configured entry.
                        flg = scanMaICD_chiDinh_chongChiDinh(icd, kqcdoan, khoangcach, pmaicd, pkqcdoan, pmaicdp, pkqcdoanp);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return flg;
        }

        /*
       * dateCompare
       * đếm so sánh ngày với ngày.
       */
        public int dateCompare(DateTime ngay1, DateTime ngay2)
        {
            // Negative when ngay1 is earlier, zero when equal, positive when later, comparing
            // ticks.
            return DateTime.Compare(ngay1, ngay2);
        }

        /*
        * countString
        * @des: Đếm chieu dai chuoi (maychieu, danhmuc)
        * @param: input
        */
        public int countString(string input)
        {
            int retcount = 0;
            try
            {
                // Length after trimming, so '  ab ' counts 2; a null input throws
                // NullReferenceException, which is rethrown.
                retcount = input.Trim().Length;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return retcount;
        }

        /*
       * countOctetLengthUtf8
       * @des: Đếm chieu dai chuoi byte (diachi 200)
       * @param: input
       */
        public int countOctetLengthUtf8(string input)
        {
            if (input == null) return 0;
            // Counts UTF-8 bytes, not characters: 'a' is 1 byte and 'ă' is 2, so Vietnamese text
            // reaches a byte limit sooner than its character count; null gives 0.
            return System.Text.Encoding.UTF8.GetByteCount(input);
        }

        /*
        * countElements
        * @description: Đếm chieu dai chuoi, count phan tu 
        * @param: input
        */
        public int countElements(string input)
        {
            int retcount = 0;
            try
            {
                // Counts the pieces split on ';', so an empty string gives 1 and 'a;b;' gives 3;
                // null throws and is rethrown.
                string[] word = input.Split(';');
                retcount = word.Length;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return retcount;
        }

        /*
       * checkCCCD
       * @param: pCMND (so CMND/CCCD)
       */
        public bool checkCCCD(string pCMND)
        {
            bool retbool = false;
            try
            {
                int x = pCMND.Length;
                // The length picks the rule: 0 is accepted, 8, 9 and 12 go to IsValidString, and
                // every other length, 10 and 11 included, is rejected.
                switch (x)
                {
                    case 0:
                        retbool = true;
                        break;
                    case 8:
                        retbool = IsValidString(pCMND);
                        break;
                    case 9:
                        retbool = IsValidString(pCMND);
                        break;
                    case 12:
                        retbool = IsValidString(pCMND);
                        break;
                    case 10:
                        break;
                    case 11:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors, such as a null pCMND, are shown in a message box and the result stays
                // false.
                MsgBoxAdv.Error(ex.ToString());
            }

            return retbool;
        }

        /*
         * IsValidString
         * @param: input (chuoi input
         */
        public bool IsValidString(string input)
        {
            int checklength = input.Length;
            bool retbool = false;
            switch (checklength)
            {
                // Length 8 needs one letter and seven digits; 9 needs nine digits or two letters
                // and seven digits; 12 needs twelve digits; other lengths give false.
                case 8:
                    // \d in .NET also matches digits of other scripts, not only 0 to 9.
                    if (System.Text.RegularExpressions.Regex.IsMatch(input, @"^[A-Za-z]{1}\d{7}$"))
                        retbool = true;
                    break;
                case 9:
                    if (System.Text.RegularExpressions.Regex.IsMatch(input, @"^\d{9}$"))
                        retbool = true;
                    if (System.Text.RegularExpressions.Regex.IsMatch(input, @"^[A-Za-z]{2}\d{7}$"))
                        retbool = true;
                    break;
                case 12:
                    if (System.Text.RegularExpressions.Regex.IsMatch(input, @"^\d{12}$"))
                        retbool = true;
                    break;
                case 10:
                    break;
                case 11:
                    break;
            }
            return retbool;
        }

        /*
       * lay phư xã danh muc 4750 theo ma xa
       * @param: maxa
       */
        public Hashtable getPhuongXa4750(string maxa)
        {
            Hashtable ht = new Hashtable();
            string strSQL = "";
            // Returns the first commune row with this maxa in id order, or an empty Hashtable.
            strSQL = " SELECT maxa, tenxa, mahuyen, tenhuyen, matinh, tentinh, id " +
                        " FROM current.dmxa4750 " +
                        " WHERE maxa = '" + maxa + "' ORDER BY id ";
            return ht = GetOneRow(strSQL);
        }

        /*
       * containsString
       * Kiem tra co chua chuoi: lay chuoi A so sanh voi Chuoi B.
       * @param: pChuoiA, pChuoiB
       */
        public bool containsString(string A,string B)
        {
            try
            {
                // True when A occurs inside B, for example A 'ab' and B 'xaby'; the test is
                // ordinal and case-sensitive, and a null B throws.
                return B.Contains(A);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        /*
       * lấy gioi tinh .
       */
        public DataTable getGioiTinh()
        {
            DataTable dt = new DataTable();
            string strSQL = "";
            try
            {
                strSQL = "";
                // A fixed list built in SQL so it binds like any table; UNION removes duplicates
                // and ORDER BY id gives 0, 1, 2.
                strSQL += " SELECT 0 as id, 'Nữ' as name ";
                strSQL += " UNION ";
                strSQL += " SELECT 1 as id, 'Nam' as name ";
                strSQL += " UNION ";
                strSQL += " SELECT 2 as id, 'Chưa XĐ' as name ";
                strSQL += " ORDER BY id ";
                dt = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }
        /*
       * lấy danh mục bản sao.
       */
        public DataTable getBanSao()
        {
            DataTable dt = new DataTable();
            string strSQL = "";
            try
            {
                strSQL = "";
                // The blank entry has id 9, so after ORDER BY id it comes last: 0, 1, 9.
                strSQL += " SELECT 9 as id, '' as name ";
                strSQL += " UNION ";
                strSQL += " SELECT 0 as id, 'Không' as name ";
                strSQL += " UNION ";
                strSQL += " SELECT 1 as id, 'Có' as name ";
                strSQL += " ORDER BY id ";
                dt = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }
        /*
       * lấy danh mục bản sao thẻ BHYT.
       */
        public DataTable getBanSao_TheBHYT()
        {
            DataTable dt = new DataTable();
            string strSQL = "";
            try
            {
                strSQL = "";
                // Same as getBanSao with one more entry, id 2, giving the order 0, 1, 2, 9.
                strSQL += " SELECT 9 as id, '' as name ";
                strSQL += " UNION ";
                strSQL += " SELECT 0 as id, 'Không' as name ";
                strSQL += " UNION ";
                strSQL += " SELECT 1 as id, 'Có' as name ";
                strSQL += " UNION ";
                strSQL += " SELECT 2 as id, 'Có, không mang theo' as name ";
                strSQL += " ORDER BY id ";
                dt = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }
        /*
       * lấy tình trạng phẫu thuật danh mục.
       */
        public DataTable getTinhTrangPhauThuat()
        {
            DataTable dt = new DataTable();
            string strSQL = "";
            try
            {
                strSQL = "";
                strSQL += " SELECT 0 as id, '' as name ";
                strSQL += " UNION ";
                strSQL += " SELECT 1 as id, 'Cấp cứu' as name ";
                strSQL += " UNION ";
                strSQL += " SELECT 2 as id, 'Bán cấp' as name ";
                strSQL += " UNION ";
                // This branch has no alias, which works because a UNION takes its column names
                // from the first SELECT.
                strSQL += " SELECT 3 as id, 'Chương trình/phiên' ";
                strSQL += " ORDER BY id ";
                dt = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }
        /*
       * lấy PhauThuat phương pháp danh mục.
       */
        public DataTable getPhuongPhapPT()
        {
            DataTable dt = new DataTable();
            string strSQL = "";
            try
            {
                strSQL = "";
                strSQL += " SELECT 0 as id, '' as name ";
                strSQL += " UNION ";
                strSQL += " SELECT 1 as id, 'Phẫu thuật mở' as name ";
                strSQL += " UNION ";
                strSQL += " SELECT 2 as id, 'Phẫu thuật nội soi' as name ";
                strSQL += " UNION ";
                // As above, the unnamed column takes its name from the first branch.
                strSQL += " SELECT 3 as id, 'Thủ thuật' ";
                strSQL += " ORDER BY id ";
                dt = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }
        /*
        * chuyen chuoi thanh mang
        * */
        public int[] stringToArray(string input, char separator)
        {
            // Splits the input and parses each piece: '1,2,3' gives {1, 2, 3}. An empty piece, as
            // in '1,,2', or any non-integer throws FormatException.
            return (input.Split(separator).Select(x => int.Parse(x)).ToArray());
        }

        /*
         * chuyen mang thanh chuoi
         * */
        public string arrayToString(int[] input, char separator)
        {
            // Inverse of stringToArray: {1, 2, 3} with ',' gives '1,2,3'.
            return (string.Join(separator.ToString(), input));
        }

        /*
        * chuyen chuoi thanh mang
        * */
        public int[] createArrayFromInput(string input, int elementCount, char separator)
        {
            // The result has elementCount slots, zero-filled, and null or empty input leaves them
            // all 0.
            int[] placeHolderArray = new int[elementCount];

            if (!string.IsNullOrEmpty(input))
            {
                int[] returnArray = (input.Split(separator).Select(x => int.Parse(x)).ToArray());
                // Copies at most elementCount values: '4;5' with 3 slots gives {4, 5, 0}, and
                // '1;2;3;4' gives {1, 2, 3}; a non-integer piece throws.
                Array.Copy(returnArray, placeHolderArray, Math.Min(returnArray.Length, elementCount));
            }

            return (placeHolderArray);
        }

        /*
       * Lay thamsovtyt
       * */
        public string getStrVTYT(string alias)
        {
            string sSQL = "";
            try
            {
                // Reads the vtyt.todieutri setting with '0' prefixed, so a missing value parses as
                // 0.
                int thamso = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("vtyt.todieutri"));
                switch (thamso)
                {
                    case (0):
                    default:
                        sSQL = "";
                        break;
                    case (1):
                        // With setting 1, the caller's query gets an extra condition on alias.kho;
                        // alias 'dm' gives AND dm.kho NOT IN ('03'). Any other value adds nothing,
                        // and a parse error is shown and leaves the empty string.
                        sSQL = " AND " + alias + ".kho NOT IN ('03') ";
                        break;
                }
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error(ex.ToString());
            }


            return sSQL;
        }
        #endregion
    }
}
