/*
 * Runs SQL against PostgreSQL through Npgsql and hands back results in three shapes: a single
 * value (first column of the first row), the first row as a Hashtable keyed by column name, or a
 * whole DataTable. It also has insert and update executors that can join a caller's transaction.
 * Public lookup methods build fixed parameterized queries over tables in the "current" schema and
 * route them through the private GetOneValueParam and GetOneRowParam helpers, returning the result
 * raw or converted to bool. Every method shares the one protected bsConn connection, and readers
 * are closed before returning so the next command can use it. clsTableName supplies the
 * schema-qualified table names that some queries splice into their SQL text.
 */
using System;
using System.Collections;
using System.Data;
namespace DataAccess
{
    #region ClsPublic
    /// <summary>
    /// Query helper built around one connection. Its methods do not open or close bsConn; they only
    /// create commands, readers and adapters on it.
    /// </summary>
    public class ClsPublic
    {
        #region Variables
        /// <summary>
        /// Every command in this class runs on this connection, so it must be open before any
        /// method is called. A transaction passed in must also belong to it.
        /// </summary>
        protected Npgsql.NpgsqlConnection bsConn;
        public String strSchema = "current.";
        /// <summary>
        /// Supplies the schema-qualified names spliced into the pshdxn and pstonkho queries below,
        /// such as "current.pshdxn".
        /// </summary>
        clsTableName oTableName = new clsTableName();

        #endregion Variables

        #region Methods
        /// <summary>
        /// Returns the first column of the first row, or null when the query yields no rows. A
        /// database NULL in that cell comes back as DBNull.Value, not null, so callers must check
        /// for both.
        /// </summary>
        public object GetOneValue(String selectStatement)
        {
            object tmp = null;
            try
            {
                Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand(selectStatement, bsConn);
                Npgsql.NpgsqlDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    tmp = reader[0];
                }
                // The reader is closed before returning because Npgsql allows only one open reader
                // per connection; a reader left open would block the next command on bsConn.
                reader.Close();
                reader.Dispose();
            }
            catch (System.Exception exp)
            {
                throw exp;
            }
            return tmp;
        }

        /// <summary>
        /// Parameterized form of GetOneValue, with the same null-on-no-row result. Each
        /// NpgsqlParameter name must match a :name placeholder in the SQL; for example,
        /// CheckKhoaThang passes "thangkt" for :thangkt. There is no catch here, so database errors
        /// reach the caller directly.
        /// </summary>
        private object GetOneValueParam(String selectStatement, params Npgsql.NpgsqlParameter[] pParams)
        {
            object tmp = null;
            Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand(selectStatement, bsConn);
            foreach (Npgsql.NpgsqlParameter p in pParams)
                cmd.Parameters.Add(p);
            Npgsql.NpgsqlDataReader reader = cmd.ExecuteReader();
            if (reader.Read())
            {
                tmp = reader[0];
            }
            reader.Close();
            reader.Dispose();
            return tmp;
        }

        /// <summary>
        /// Fills a DataTable and copies only row 0 into a Hashtable of column name to value, with
        /// the command enlisted in pTrans. For a query on columns a and b that returns (1,2) and
        /// (3,4), the result is {a:1, b:2}; later rows are dropped.
        /// </summary>
        public Hashtable GetOneRow(String selectStatement, Npgsql.NpgsqlTransaction pTrans)
        {
            Hashtable ht = new Hashtable();
            Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand(selectStatement, bsConn);
            Npgsql.NpgsqlDataAdapter da = new Npgsql.NpgsqlDataAdapter();
            da.SelectCommand = cmd;
            cmd.Transaction = pTrans;
            DataTable dt = new DataTable();
            da.Fill(dt);
            // The Rows.Count > 0 test in the loop guard stops the loop before its first pass when
            // there are no rows, so an empty result gives a Hashtable with Count 0, not one with
            // keys mapped to "".
            for (int i = 0; i < dt.Columns.Count && dt.Rows.Count > 0; i++)
            {
                if (dt.Rows.Count > 0)
                    ht.Add(dt.Columns[i].ColumnName, dt.Rows[0][i]);
                else
                    ht.Add(dt.Columns[i].ColumnName, "");
            }
            return ht;
        }

        /// <summary>
        /// Same as the transactional overload but with no transaction set. An empty result likewise
        /// gives an empty Hashtable, and only the first row is kept.
        /// </summary>
        public Hashtable GetOneRow(String selectStatement)
        {
            Hashtable ht = new Hashtable();
            Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand(selectStatement, bsConn);
            Npgsql.NpgsqlDataAdapter da = new Npgsql.NpgsqlDataAdapter();
            da.SelectCommand = cmd;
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

        /// <summary>
        /// Parameterized first-row reader used by GetHangHoa, KiemTraLoTonKho and
        /// GetMaxMinNgayHDTMO. When nothing matches it returns an empty Hashtable, which
        /// KiemTraLoTonKho relies on to mean "no row". Duplicate column names in the select list
        /// would make Hashtable.Add throw.
        /// </summary>
        private Hashtable GetOneRowParam(String selectStatement, params Npgsql.NpgsqlParameter[] pParams)
        {
            Hashtable ht = new Hashtable();
            Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand(selectStatement, bsConn);
            foreach (Npgsql.NpgsqlParameter p in pParams)
                cmd.Parameters.Add(p);
            Npgsql.NpgsqlDataAdapter da = new Npgsql.NpgsqlDataAdapter();
            da.SelectCommand = cmd;
            DataTable dt = new DataTable();
            da.Fill(dt);
            for (int i = 0; i < dt.Columns.Count && dt.Rows.Count > 0; i++)
            {
                ht.Add(dt.Columns[i].ColumnName, dt.Rows[0][i]);
            }
            return ht;
        }

        /// <summary>
        /// Looks up tenhh and dvt for one mahh. A match gives a two-key Hashtable; no match gives
        /// an empty one, so callers should check Count or ContainsKey before indexing. A null code
        /// is sent as "" so the parameter is never null.
        /// </summary>
        public Hashtable GetHangHoa(String pHangHoa)
        {
            string sql = " SELECT tenhh, dvt FROM current.dmthuoc "
                        + " WHERE mahh = :mahh";
            return GetOneRowParam(sql, new Npgsql.NpgsqlParameter("mahh", pHangHoa ?? ""));
        }

        /// <summary>
        /// Like GetOneValue, but reads the named column from the first row instead of column 0. A
        /// field name missing from the select list makes the reader indexer throw, and that
        /// exception is passed on.
        /// </summary>
        public object GetOneValue(String selectStatement, String field)
        {
            object tmp = null;
            try
            {
                Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand(selectStatement, bsConn);
                Npgsql.NpgsqlDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    tmp = reader[field];
                }
                reader.Close();
                reader.Dispose();
            }
            catch (System.Exception exp)
            {
                throw exp;
            }
            return tmp;
        }
        /// <summary>
        /// Returns whether the month row is flagged dakhoa. COALESCE turns a NULL flag into false.
        /// When no row matches, GetOneValueParam returns null and Convert.ToBoolean(null) yields
        /// false, so a month with no row counts as not flagged.
        /// </summary>
        public bool CheckKhoaThang(String pThangKT, String pNamKT)
        {
            String vSQL = " SELECT COALESCE(dakhoa,false) dakhoa "
                        + " FROM current.thangkt "
                        + " WHERE thangkt = :thangkt"
                        + "      AND namkt = :namkt";
            object tmp = GetOneValueParam(vSQL,
                new Npgsql.NpgsqlParameter("thangkt", pThangKT ?? ""),
                new Npgsql.NpgsqlParameter("namkt", pNamKT ?? ""));
            return Convert.ToBoolean(tmp);
        }
        /// <summary>
        /// Day-level version of CheckKhoaThang against ngaylv. The thang parameter is the month and
        /// year joined by a slash, so it must match the stored text exactly; "5" and "05" are
        /// different values. The ngay column is formatted as yyyyMMdd and cast to a number, so
        /// pNgay must be written as year*10000 + month*100 + day. No matching row, or a NULL flag,
        /// gives false.
        /// </summary>
        public bool CheckKhoaNgay(int pNgay, String pThangKT, String pNamKT)
        {
            string thang = pThangKT + "/" + pNamKT;
            String vSQL = " SELECT COALESCE(dakhoa,false) dakhoa "
                        + " FROM current.ngaylv "
                        + " WHERE thang = :thang "
                        + " AND CAST(TO_CHAR(ngay,'yyyyMMdd') as numeric) =" + pNgay.ToString();
            object tmp = GetOneValueParam(vSQL, new Npgsql.NpgsqlParameter("thang", thang));
            return Convert.ToBoolean(tmp);
        }
        /// <summary>
        /// Calls a stored function by name with positional, unnamed arguments. The order of pTS
        /// must therefore match the function's parameter order, and an empty array calls it with no
        /// arguments. ExecuteScalar returns the first column of the first row, or null when there
        /// is no row.
        /// </summary>
        public object GetOneValueStore(String pStoreName, object[] pTS)
        {
            Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand(pStoreName, this.bsConn);
            cmd.CommandType = CommandType.StoredProcedure;
            for (int i = 0; i < pTS.Length; i++)
            {
                cmd.Parameters.AddWithValue(pTS[i]);
            }
            object temp = cmd.ExecuteScalar();
            return temp;
        }


        /// <summary>
        /// Returns a full DataTable. With pSelectString equal to "", it reads every row of the bare
        /// table name given, so "dmkho" becomes SELECT * FROM current.dmkho. Any other
        /// pSelectString, including null, replaces that query entirely, and pTable is then ignored.
        /// </summary>
        public DataTable GetTable(String pTable, String pSelectString)
        {
            pTable = "current." + pTable;
            String _sql = "SELECT * FROM " + pTable;
            if (pSelectString != "")
                _sql = pSelectString;
            Npgsql.NpgsqlCommand _cmd = new Npgsql.NpgsqlCommand(_sql, bsConn);
            Npgsql.NpgsqlDataAdapter _da = new Npgsql.NpgsqlDataAdapter();
            _da.SelectCommand = _cmd;
            DataTable dt = new DataTable();
            _da.Fill(dt);
            return dt;
        }


        /// <summary>
        /// Thin wrapper over GetOneValue(string): returns the first column of the first row, or
        /// null when there is no row.
        /// </summary>
        public object GetTen(String pSQL)
        {
            return GetOneValue(pSQL);
        }


        /// <summary>
        /// Builds a parameterized INSERT from parallel arrays; index i of pFieldNames, pFieldTypes
        /// and pValues must describe the same column. For names {"a","b"}, the SQL is INSERT INTO
        /// t(a,b) VALUES (:a,:b), with each value bound under its column's name and type.
        /// pTableName is inserted verbatim, so it should carry its schema, as clsTableName's fields
        /// do.
        /// </summary>
        public bool ClsInsert(String[] pFieldNames
            , NpgsqlTypes.NpgsqlDbType[] pFieldTypes
            , String pTableName
            , Object[] pValues
            , Npgsql.NpgsqlTransaction pTrans)
        {
            try
            {
                String fields = "";
                String mfields = "";
                // The first name starts both lists with no leading comma; each later name is
                // appended after a comma, giving matching column and placeholder lists of equal
                // length.
                for (int i = 0; i < pFieldNames.Length; i++)
                {
                    if (i == 0)
                    {
                        fields = pFieldNames[i];
                        mfields = ":" + pFieldNames[i];
                    }
                    else
                    {
                        fields = fields + "," + pFieldNames[i];
                        mfields = mfields + ",:" + pFieldNames[i];
                    }
                }
                String _sql = " INSERT INTO " + pTableName + "(" + fields + ") VALUES (" + mfields + ")";
                Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand(_sql, bsConn);
                // A pFieldTypes or pValues array shorter than pFieldNames throws
                // IndexOutOfRangeException here, before anything runs.
                for (int i = 0; i < pFieldNames.Length; i++)
                {
                    cmd.Parameters.Add(pFieldNames[i], pFieldTypes[i]).Value = pValues[i];
                }
                cmd.Transaction = pTrans;
                cmd.ExecuteNonQuery();
                // Success always returns true; a failure surfaces as an exception rather than
                // false, so the bool carries no extra information.
                return true;
            }
            catch (Npgsql.NpgsqlException exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Executes the given statement text unchanged inside pTrans; any values must already be
        /// embedded in the text. It returns true on success, and errors propagate as exceptions.
        /// </summary>
        public bool ClsUpdate(String pUpdateString,
            Npgsql.NpgsqlTransaction pTrans)
        {
            try
            {
                Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand(pUpdateString, this.bsConn);
                cmd.Transaction = pTrans;
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (System.Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Reads bhyt from the first pshdxn row that matches the item, customer, both prices,
        /// expiry text, store and toacon, limited to loaixn 'xbb' and xoa = 0. pkhocp is bound to
        /// the khole column. The returned value is null when no row matches and DBNull.Value when
        /// bhyt is NULL.
        /// </summary>
        public object GetHangHoaTraThuocBHYT(String pHangHoa, String pMaKH
            , decimal giavat, decimal giaban, String handung, String pkhocp, decimal toacon)
        {
            string sql = "select bhyt "
                         + " from " + oTableName.tbl_c_pshdxn + " hd "
                         + " where mahh = :mahh and makh = :makh and giavat = :giavat"
                         + "       and giaban = :giaban and coalesce(handung,'') = :handung"
                         + "        and khole = :khole and toacon = :toacon"
                         + "       and loaixn = 'xbb' and xoa = 0";
            return GetOneValueParam(sql,
                new Npgsql.NpgsqlParameter("mahh", pHangHoa ?? ""),
                new Npgsql.NpgsqlParameter("makh", pMaKH ?? ""),
                new Npgsql.NpgsqlParameter("giavat", giavat),
                new Npgsql.NpgsqlParameter("giaban", giaban),
                new Npgsql.NpgsqlParameter("handung", handung ?? ""),
                new Npgsql.NpgsqlParameter("khole", pkhocp ?? ""),
                new Npgsql.NpgsqlParameter("toacon", toacon));
        }
        /// <summary>
        /// Same filter as GetHangHoaTraThuocBHYT but returns the thuock column instead; the two
        /// WHERE clauses must stay identical for the results to describe the same row. It returns
        /// null when no row matches.
        /// </summary>
        public object GetHangHoaTraThuocThuocK(String pHangHoa, String pMaKH
            , decimal giavat, decimal giaban, String handung, String pkhocp, decimal toacon)
        {
            string sql = "select thuock "
                        + " from " + oTableName.tbl_c_pshdxn + " hd "
                        + " where mahh = :mahh and makh = :makh and giavat = :giavat"
                        + "       and giaban = :giaban and coalesce(handung,'') = :handung and khole = :khole and toacon = :toacon"
                        + "       and loaixn = 'xbb' and xoa = 0";
            return GetOneValueParam(sql,
                new Npgsql.NpgsqlParameter("mahh", pHangHoa ?? ""),
                new Npgsql.NpgsqlParameter("makh", pMaKH ?? ""),
                new Npgsql.NpgsqlParameter("giavat", giavat),
                new Npgsql.NpgsqlParameter("giaban", giaban),
                new Npgsql.NpgsqlParameter("handung", handung ?? ""),
                new Npgsql.NpgsqlParameter("khole", pkhocp ?? ""),
                new Npgsql.NpgsqlParameter("toacon", toacon));
        }

        /// <summary>
        /// Reports whether a pstonkho row exists for the given store, month, year, item, both
        /// prices and expiry text, among rows with xoa = 0 and an empty or NULL madv. The SQL casts
        /// the two price parameters to numeric, so a number or a numeric text string both compare
        /// as numbers.
        /// </summary>
        public bool KiemTraLoTonKho(String pThang, String pNam,
            String pMaHH, object pGiaVat, object pGiaXuat
            , String pHanDung, String pKhoCP)
        {
            bool ret = false;
            string strWhere = " SELECT *"
                                + " FROM " + oTableName.tbl_c_pstonkho
                                + " WHERE khocp    = :khocp"
                                + "   and thangkt = :thangkt"
                                + "   and namkt   = :namkt"
                                + "   and xoa = 0 "
                                + "   and mahh    = :mahh"
                                + "   and giavat  = CAST(:giavat AS numeric)"
                                + "   and giaxuat = CAST(:giaxuat AS numeric)"
                                + "   and coalesce(handung,'') = :handung"
                                + "   and coalesce(madv,'') = ''";
            // A null price is sent as DBNull.Value; "= NULL" is never true in SQL, so a null price
            // always makes the method return false.
            Hashtable _table = GetOneRowParam(strWhere,
                new Npgsql.NpgsqlParameter("khocp", pKhoCP ?? ""),
                new Npgsql.NpgsqlParameter("thangkt", pThang ?? ""),
                new Npgsql.NpgsqlParameter("namkt", pNam ?? ""),
                new Npgsql.NpgsqlParameter("mahh", pMaHH ?? ""),
                new Npgsql.NpgsqlParameter("giavat", pGiaVat ?? DBNull.Value),
                new Npgsql.NpgsqlParameter("giaxuat", pGiaXuat ?? DBNull.Value),
                new Npgsql.NpgsqlParameter("handung", pHanDung ?? ""));
            // SELECT * always yields columns, so the Hashtable is empty only when GetOneRowParam
            // found no row; any match gives a non-zero Count and returns true.
            if (_table.Count > 0)
                ret = true;
            else
                ret = false;
            return ret;
        }
        #endregion Methods


        /// <summary>
        /// Appends " WHERE field=:field" to selectStatement, and criteriaAnd after " AND " when it
        /// is not "", so selectStatement must not already contain a WHERE clause. For ("SELECT *
        /// FROM current.dmkho", "makho", "K1", "") the SQL becomes "... WHERE makho=:makho" with K1
        /// bound as varchar. When no row matches, unlike GetOneRow, every column is mapped to "".
        /// Any exception returns null instead of throwing, so callers must test for null.
        /// </summary>
        public Hashtable GetOneRowH(string selectStatement, string field, string value, string criteriaAnd)
        {
            Hashtable ht = new Hashtable();
            try
            {
                selectStatement += " WHERE " + field + "=:" + field;
                if (criteriaAnd != "")
                    selectStatement += " AND " + criteriaAnd;
                Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand(selectStatement, bsConn);
                // The value is always bound as varchar, so the field should be a text column or
                // one that PostgreSQL can compare with text.
                cmd.Parameters.Add(new Npgsql.NpgsqlParameter(field, NpgsqlTypes.NpgsqlDbType.Varchar)).Value = value;
                Npgsql.NpgsqlDataAdapter da = new Npgsql.NpgsqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                da.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        ht.Add(dt.Columns[j].ColumnName, dt.Rows[0][j]);
                    }
                }
                else
                {
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        ht.Add(dt.Columns[j].ColumnName, "");
                    }
                }
            }
            catch
            {
                return null;
            }
            return ht;
        }

        /// <summary>
        /// Returns ngaymin and ngaymax for the makh and mabn pair, counting only rows whose
        /// coalesced kyhieu is 'TMO' and whose coalesced toatutruc is 0. An aggregate with no GROUP
        /// BY always returns exactly one row, so both keys are always present and hold DBNull.Value
        /// when no row qualifies.
        /// </summary>
        public Hashtable GetMaxMinNgayHDTMO(String pMaBA, String pMaBN,
            String pThangKT, String pNamKT)
        {
            string sql = " select min(ngayhd) as ngaymin, max(ngayhd) as ngaymax "
                         + " from current.pshdxn "
                         + " where makh = :makh "
                         + "   AND mabn = :mabn "
                         + "   AND coalesce(toatutruc,0) = 0 "
                         + "   AND coalesce(kyhieu,'') = 'TMO' ";
            return GetOneRowParam(sql,
                new Npgsql.NpgsqlParameter("makh", pMaBA ?? ""),
                new Npgsql.NpgsqlParameter("mabn", pMaBN ?? ""));
        }

        /// <summary>
        /// Writes pSoHD into sohdx on chungtu rows whose sohd equals pSoHDX, for the given mabn and
        /// makh. Errors are rolled back and handed to MsgBoxAdv.Error rather than rethrown, so the
        /// caller gets no signal of failure.
        /// </summary>
        public void UpdateChungTuSoHDX(string pMaBN, string pMaBA, string pSoHD, string pSoHDX)
        {
            // This call is outside the try, so an error starting the transaction goes straight to
            // the caller and never reaches the rollback and message path below.
            Npgsql.NpgsqlTransaction tran = bsConn.BeginTransaction();
            try
            {
                string sqlUpd = " UPDATE current.chungtu SET "
                                + "  sohdx = :newsohdx"
                                + " WHERE mabn = :mabn "
                                + " AND makh = :makh "
                                + " AND sohd = :oldsohd";
                Npgsql.NpgsqlCommand Cmd = new Npgsql.NpgsqlCommand(sqlUpd, bsConn);
                Cmd.Parameters.Add(new Npgsql.NpgsqlParameter("newsohdx", pSoHD ?? ""));
                Cmd.Parameters.Add(new Npgsql.NpgsqlParameter("mabn", pMaBN ?? ""));
                Cmd.Parameters.Add(new Npgsql.NpgsqlParameter("makh", pMaBA ?? ""));
                Cmd.Parameters.Add(new Npgsql.NpgsqlParameter("oldsohd", pSoHDX ?? ""));
                Cmd.ExecuteNonQuery();
                Cmd.Transaction = tran;
                tran.Commit();
            }
            catch (Exception ex)
            {
                tran.Rollback();
                MsgBoxAdv.Error("Không thể cập nhật !", ex);
            }
        }
    }
    #endregion ClsPublic

    /// <summary>
    /// Holds schema-qualified table names as strings: "current." for the working tables and
    /// "store." for the same-named tables in the Store region. Most are instance fields read
    /// through an object, as ClsPublic does; the static ones are read through the type.
    /// </summary>
    public class clsTableName
    {
        ////////////////////////Danh muc//////////////////////////
        public string tbl_cauhinhba = "current.cauhinhba";
        public string tbl_cauhinhmay = "current.cauhinhmay";
        public string tbl_chucnang = "current.chucnang";
        public string tbl_dmautotext = "current.dmautotext";
        public string tbl_dmbenhly = "current.dmbenhly";
        public string tbl_dmbenhnhan = "current.dmbenhnhan";
        public string tbl_dmbenhvien = "current.dmbenhvien";
        public string tbl_dmbienchung = "current.dmbienchung";
        public string tbl_dmbophan = "current.dmbophan";
        public string tbl_dmcachdt = "current.dmcachdt";
        public string tbl_dmcapdo = "current.dmcapdo";
        public string tbl_dmchamsoc = "current.dmchamsoc";
        public string tbl_dmchidinh = "current.dmchidinh";
        public string tbl_dmchucai = "current.dmchucai";
        public string tbl_dmchucvu = "current.dmchucvu";
        public string tbl_dmchuyenkhoa = "current.dmchuyenkhoa";
        public string tbl_dmcls = "current.dmcls";
        public string tbl_dmbo = "current.dmbo";
        public string tbl_bocls = "current.bocls";
        public string tbl_dmdanhgia = "current.dmdanhgia";
        public string tbl_dmdantoc = "current.dmdantoc";
        public string tbl_dmdapung = "current.dmdapung";
        public string tbl_dmdbtn = "current.dmdbtn";
        public string tbl_dmdiadiem = "current.dmdiadiem";
        public string tbl_dmdoituong = "current.dmdoituong";
        public string tbl_dmnoicapthe = "current.dmnoicapthe";
        public string tbl_dmdoituongkhocp = "current.dmdoituongkhocp";
        public string tbl_dmdolot = "current.dmdolot";
        public string tbl_dmdonvi = "current.dmdonvi";
        public string tbl_dmdvt = "current.dmdvt";
        public string tbl_dmgoithau = "current.dmgoithau";
        public string tbl_dmhsba = "current.dmhsba";
        public string tbl_dmhspa = "current.dmhspa";
        public string tbl_dmhuyen = "current.dmhuyen";
        public string tbl_dmicd = "current.dmicd";
        public string tbl_dmkho = "current.dmkho";
        public string tbl_dmkhocp = "current.dmkhocp";
        public string tbl_dmkhotp = "current.dmkhotp";
        public string tbl_dmkhoql = "current.dmkhoql";
        public string tbl_dmloaibv = "current.dmloaibv";
        public string tbl_dmloaick = "current.dmloaick";
        public string tbl_dmloaicls = "current.dmloaicls";
        public string tbl_dmkhocls = "current.dmkhocls";
        public string tbl_dmloaidt = "current.dmloaidt";
        public string tbl_dmloaidv = "current.dmloaidv";
        public string tbl_dmloaikhoql = "current.dmloaikhoql";
        public string tbl_dmloainv = "current.dmloainv";
        public string tbl_dmloaipt = "current.dmloaipt";
        public string tbl_dmloaiql = "current.dmloaiql";
        public string tbl_dmloaitm = "current.dmloaitm";
        public string tbl_dmloaixn = "current.dmloaixn";
        public string tbl_dmmauda = "current.dmmauda";
        public string tbl_dmmaytinh = "current.dmmaytinh";
        public string tbl_dmmotabenhly = "current.dmmotabenhly";
        public string tbl_dmnghe = "current.dmnghe";
        public string tbl_dmngodoc = "current.dmngodoc";
        public string tbl_dmnhanvien = "current.dmnhanvien";
        public string tbl_dmnhomicd = "current.dmnhomicd";
        public string tbl_dmnhommau = "current.dmnhommau";
        public string tbl_dmnhomnd = "current.dmnhomnd";
        public string tbl_dmnhomsp = "current.dmnhomsp";
        public string tbl_dmnntn = "current.dmnntn";
        public string tbl_dmnuoiduong = "current.dmnuoiduong";
        public string tbl_dmoivo = "current.dmoivo";
        public string tbl_dmphanicd = "current.dmphanicd";
        public string tbl_dmphanung = "current.dmphanung";
        public string tbl_dmphong = "current.dmphong";
        public string tbl_dmplbenh = "current.dmplbenh";
        public string tbl_dmppde = "current.dmppde";
        public string tbl_dmppdt = "current.dmppdt";
        public string tbl_dmpphoisinh = "current.dmpphoisinh";
        public string tbl_dmppvc = "current.dmppvc";
        public string tbl_dmquocgia = "current.dmquocgia";
        public string tbl_dmsinhthiet = "current.dmsinhthiet";
        public string tbl_dmsoyt = "current.dmsoyt";
        public string tbl_dmtacvu = "current.dmtacvu";
        public string tbl_dmtaibien = "current.dmtaibien";
        public string tbl_dmketqua = "current.dmketqua";
        public string tbl_dmgiaiphau = "current.dmgiaiphau";
        public string tbl_dmtgsinhhoat = "current.dmtgsinhhoat";
        public string tbl_dmtgtv = "current.dmtgtv";
        public string tbl_dmthanhtoan = "current.dmthanhtoan";
        public string tbl_dmthebhyt = "current.dmthebhyt";
        public string tbl_dmthuoc = "current.dmthuoc";
        public string tbl_dmtiemchung = "current.dmtiemchung";
        public string tbl_dmtienthai = "current.dmtienthai";
        public string tbl_dmtinh = "current.dmtinh";
        public string tbl_dmtinhtrangkh = "current.dmtinhtrangkh";
        public string tbl_dmtinhtrangoi = "current.dmtinhtrangoi";
        public string tbl_dmtoathuoc = "current.dmtoathuoc";
        public string tbl_dmtongiao = "current.dmtongiao";
        public string tbl_dmtrinhdo = "current.dmtrinhdo";
        public string tbl_dmttdt = "current.dmttdt";
        public string tbl_dmttkhisinh = "current.dmttkhisinh";
        public string tbl_dmtttv = "current.dmtttv";
        public string tbl_dmxa = "current.dmxa";
        public string tbl_dmxa4750 = "current.dmxa4750";
        public string tbl_dmxutri = "current.dmxutri";
        public string tbl_dmloaicvpt = "current.dmloaicvpt";
        public string tbl_system = "current.system";
        public string tbl_thangkt = "current.thangkt";
        public string tbl_psndnhom = "current.psndnhom";
        public string tbl_psquyennhom = "current.psquyennhom";
        public string tbl_pssdmay = "current.pssdmay";
        public string tbl_icdbacsi = "current.icdbacsi";
        public string tbl_icdchuyenkhoa = "current.icdchuyenkhoa";
        public string tbl_lichtruc = "current.lichtruc";
        public string tbl_dmgioitinh = "current.dmgioitinh";
        public string tbl_dmgiuongbenh = "current.dmgiuongbenh";
        public string tbl_dmdvtuoi = "current.dmtuoi";
        public string tbl_plbenhkhoa = "current.plbenhkhoa";
        #region "Chung tu truot"
        protected bool bThangKetChuyen = false;

        /////////////////////Chung tu truot//////////////////////
        public string tbl_c_chinhdoituong = "current.chinhdoituong";
        public string tbl_c_chuyenvien = "current.chuyenvien";
        public string tbl_c_chuyenvien_lao = "current.chuyenvienlao";
        public string tbl_c_bamat = "current.bamat";
        public string tbl_c_bangoai = "current.bangoai";
        public string tbl_c_barhm = "current.barhm";
        public string tbl_c_batmh = "current.batmh";
        public string tbl_c_bnnoitru = "current.bnnoitru";
        public string tbl_c_bnsankhoa = "current.bnsankhoa";
        public string tbl_c_bntruyenmau = "current.bntruyenmau";
        public string tbl_c_capsoct = "current.capsoct";
        /// <summary>
        /// Static copies such as T_capsoct, T_chungtu, T_pshdxn and T_pstonkho hold the same text
        /// as their instance counterparts, so a name change must be made in both places.
        /// </summary>
        public static string T_capsoct = "current.capsoct";
        public static string T_bangtemp = "current.tkdatatemp";
        public string tbl_c_chidinhcls = "current.chidinhcls";
        public string tbl_c_chitietxn = "current.chitietxn";
        public static string T_chungtu = "current.chungtu";
        public string tbl_c_chungtu = "current.chungtu";
        public string tbl_c_chuyenphong = "current.chuyenphong";
        public string tbl_c_congno = "current.congno";
        public string tbl_c_ekippt = "current.ekippt";
        public string tbl_c_hbcnsinhhoat = "current.hbcnsinhhoat";
        public string tbl_c_hbdichte = "current.hbdichte";
        public string tbl_c_hbhoisinh = "current.hbhoisinh";
        public string tbl_c_hbphukhoa = "current.hbphukhoa";
        public string tbl_c_hbqtkythai = "current.hbqtkythai";
        public string tbl_c_hbqtsinhtruong = "current.hbqtsinhtruong";
        public string tbl_c_hbsankhoa = "current.hbsankhoa";
        public string tbl_c_tssankhoa = "current.tssankhoa";
        public string tbl_c_hbtresosinh = "current.hbtresosinh";
        public string tbl_c_hbtsbenh = "current.hbtsbenh";
        public string tbl_c_kbdieuduong = "current.kbdieuduong";
        public string tbl_c_kbhuyethoc = "current.kbhuyethoc";
        public string tbl_c_kbtruyenmau = "current.kbtruyenhoc";
        public string tbl_c_kbmat = "current.kbmat";
        public string tbl_c_kbmatgl = "current.kbmatgl";
        public string tbl_c_kbmatlvn = "current.kbmatlvn";
        public string tbl_c_kbmatte = "current.kbmatte";
        public string tbl_c_kbphukhoa = "current.kbphukhoa";
        public string tbl_c_kbrhm = "current.kbrhm";
        public string tbl_c_kbsan = "current.kbsan";
        public string tbl_c_kbthankinh = "current.kbthankinh";
        public string tbl_c_kbtmh = "current.kbtmh";
        public string tbl_c_kbtongquat = "current.kbtongquat";
        public string tbl_c_kbtqmat = "current.kbtqmat";
        public string tbl_c_kbtresosinh = "current.kbtresosinh";
        public string tbl_c_kehoach = "current.kehoach";
        public string tbl_c_khambenh = "current.khambenh";
        public string tbl_c_ngaylv = "current.ngaylv";
        public string tbl_c_nhatky = "current.nhatky";
        public string tbl_c_phauthuat = "current.phauthuat";
        public string tbl_c_psbnbienchung = "current.psbnbienchung";
        public string tbl_c_psbntaibien = "current.psbntaibien ";
        public string tbl_c_psdangky = "current.psdangky";
        public string tbl_c_psdmtk = "current.psdmtk";
        public static string T_pshdxn = "current.pshdxn";
        public string tbl_c_pshdxn = "current.pshdxn";
        public string tbl_c_pshinhanh = "current.pshinhanh";
        public string tbl_c_pshspa = "current.pshspa";
        public string tbl_c_pskehoachct = "current.pskehoachct";
        public string tbl_c_pskhamha = "current.pskhamha";
        public string tbl_c_pskhamxn = "current.pskhamxn";
        public string tbl_c_psmotabenhly = "current.psmotabenhly";
        public string tbl_c_psmotaxn = "current.psmotaxn";
        public string tbl_c_pssttcls = "current.pssttcls";
        public string tbl_c_psthuocthau = "current.psthuocthau";
        public string tbl_c_pstonkho = "current.pstonkho";
        public static string T_pstonkho = "current.pstonkho";
        public string tbl_c_psttthuoc = "current.psttthuoc";
        public string tbl_c_qtdieutri = "current.qtdieutri";
        public string tbl_c_soba = "current.soba";
        public string tbl_c_sobn = "current.sobn";
        public string tbl_c_sokb = "current.sokb";
        public string tbl_c_tainan = "current.tainan";
        public string tbl_c_thuchi = "current.thuchi";
        public string tbl_c_tkbamat = "current.tkbamat";
        public string tbl_c_tksanbd = "current.tksanbd";
        public string tbl_c_tksanbdphauthuat = "current.tksanbdphauthuat";
        public string tbl_c_tongketba = "current.tongketba";
        public string tbl_c_chamsoc = "current.chamsoc";
        public string tbl_c_truyendich = "current.truyendich";
        public string tbl_c_truyendichct = "current.truyendichct";
        public string tbl_c_tongket15 = "current.tongket15";
        public string tbl_c_cnsong = "current.cnsong";
        public string tbl_c_phcn = "current.phcn";
        public string tbl_c_ttcon = "current.ttcon";
        public string tbl_c_hoichan = "current.hoichan";
        public string tbl_c_dshoichan = "current.dshoichan";
        public string tbl_c_dutru = "current.dutru";
        public string tbl_c_dutruct = "current.dutruct";
        public string tbl_c_psspkemtheo = "current.psspkemtheo";
        /// <summary>
        /// These static fields keep the tbl_c_ prefix, but being static they are reached through
        /// clsTableName itself, not through an instance.
        /// </summary>
        public static string tbl_c_toabacsi = "current.toabacsi";
        public static string tbl_c_ctthuoc = "current.ctthuoc";
        public static string tbl_c_ctthuocbs = "current.ctthuocbs";
        public static string tbl_c_toaphacdo = "current.toaphacdo";
        public static string tbl_c_phacdo = "current.phacdo";
        public string tbl_dmchedoan = "current.dmchedoan";
        public string tbl_dmsinhhoat = "current.dmsinhhoat";

        public string tbl_dmghichu = "current.dmghichu";

        public string tbl_cauhinhvattu = "current.cauhinhvattu";
        public static string dmychoichan = "current.dmychoichan";
        public string tbl_c_phieutainan = "current.phieutainan";
        public static string clskhoa = "current.clskhoa";
        #endregion "Chung tu truot"


        #region "Store - Du lieu so sanh"
        ///////////////////////Store//////////////////////////////
        public string tbl_s_chinhdoituong = "store.chinhdoituong";
        /// <summary>
        /// Store-region names mirror the "current." tables above but point at the "store." schema;
        /// the same suffix refers to the same table name in each schema.
        /// </summary>
        public string tbl_s_chuyenvien = "store.chuyenvien";
        public string tbl_s_chuyenvien_lao = "store.chuyenvienlao";
        public string tbl_s_bamat = "store.bamat";
        public string tbl_s_bangoai = "store.bangoai";
        public string tbl_s_barhm = "store.barhm";
        public string tbl_s_batmh = "store.batmh";
        public string tbl_s_bnnoitru = "store.bnnoitru";
        public string tbl_s_bnsankhoa = "store.bnsankhoa";
        public string tbl_s_bntruyenmau = "store.bntruyenmau";
        public string tbl_s_capsoct = "store.capsoct";
        public string tbl_s_chidinhcls = "store.chidinhcls";
        public string tbl_s_chitietxn = "store.chitietxn";
        public string tbl_s_chungtu = "store.chungtu";
        public string tbl_s_chuyenphong = "store.chuyenphong";
        public string tbl_s_congno = "store.congno";
        public string tbl_s_ekippt = "store.ekippt";
        public string tbl_s_hbcnsinhhoat = "store.hbcnsinhhoat";
        public string tbl_s_hbdichte = "store.hbdichte";
        public string tbl_s_hbhoisinh = "store.hbhoisinh";
        public string tbl_s_hbphukhoa = "store.hbphukhoa";
        public string tbl_s_hbqtkythai = "store.hbqtkythai";
        public string tbl_s_hbqtsinhtruong = "store.hbqtsinhtruong";
        public string tbl_s_hbsankhoa = "store.hbsankhoa";
        public string tbl_s_tssankhoa = "store.tssankhoa";
        public string tbl_s_hbtresosinh = "store.hbtresosinh";
        public string tbl_s_hbtsbenh = "store.hbtsbenh";
        public string tbl_s_kbdieuduong = "store.kbdieuduong";
        public string tbl_s_kbhuyethoc = "store.kbhuyethoc";
        public string tbl_s_kbmat = "store.kbmat";
        public string tbl_s_kbmatgl = "store.kbmatgl";
        public string tbl_s_kbmatlvn = "store.kbmatlvn";
        public string tbl_s_kbmatte = "store.kbmatte";
        public string tbl_s_kbphukhoa = "store.kbphukhoa";
        public string tbl_s_kbrhm = "store.kbrhm";
        public string tbl_s_kbsan = "store.kbsan";
        public string tbl_s_kbthankinh = "store.kbthankinh";
        public string tbl_s_kbtmh = "store.kbtmh";
        public string tbl_s_kbtongquat = "store.kbtongquat";
        public string tbl_s_kbtqmat = "store.kbtqmat";
        public string tbl_s_kbtresosinh = "store.kbtresosinh";
        public string tbl_s_kehoach = "store.kehoach";
        public string tbl_s_khambenh = "store.khambenh";
        public string tbl_s_ngaylv = "store.ngaylv";
        public string tbl_s_nhatky = "store.nhatky";
        public string tbl_s_phauthuat = "store.phauthuat";
        public string tbl_s_psbnbienchung = "store.psbnbienchung";
        public string tbl_s_psbntaibien = "store.psbntaibien ";
        public string tbl_s_psdangky = "store.psdangky";
        public string tbl_s_psdmtk = "store.psdmtk";
        public string tbl_s_pshdxn = "store.pshdxn";
        public string tbl_s_pshinhanh = "store.pshinhanh";
        public string tbl_s_pshspa = "store.pshspa";
        public string tbl_s_pskehoachct = "store.pskehoachct";
        public string tbl_s_pskhamha = "store.pskhamha";
        public string tbl_s_pskhamxn = "store.pskhamxn";
        public string tbl_s_psmotabenhly = "store.psmotabenhly";
        public string tbl_s_psmotaxn = "store.psmotaxn";
        public string tbl_s_pssttcls = "store.pssttcls";
        public string tbl_s_psthuocthau = "store.psthuocthau";
        public string tbl_s_pstonkho = "store.pstonkho";
        public string tbl_s_psttthuoc = "store.psttthuoc";
        public string tbl_s_qtdieutri = "store.qtdieutri";
        public string tbl_s_soba = "store.soba";
        public string tbl_s_sobn = "store.sobn";
        public string tbl_s_sokb = "store.sokb";
        public string tbl_s_tainan = "store.tainan";
        public string tbl_s_thuchi = "store.thuchi";
        public string tbl_s_tksanbd = "store.tksanbd";
        public string tbl_s_tksanbdphauthuat = "store.tksanbdphauthuat";
        public string tbl_s_tongketba = "store.tongketba";
        public string tbl_s_chamsoc = "store.chamsoc";
        public string tbl_s_truyendich = "store.truyendich";
        public string tbl_s_truyendichct = "store.truyendichct";
        public string tbl_s_tongket15 = "store.tongket15";
        public string tbl_s_cnsong = "store.cnsong";
        public string tbl_s_phcn = "store.phcn";
        public string tbl_s_ttcon = "store.ttcon";
        public string tbl_s_hoichan = "store.hoichan";
        public string tbl_s_dshoichan = "store.dshoichan";
        public string tbl_s_dutru = "store.dutru";
        public string tbl_s_dutruct = "store.dutruct";
        /// <summary>
        /// These two names sit in the Store region but point at the "current." schema;
        /// tbl_chidinhcls has the same value as tbl_c_chidinhcls.
        /// </summary>
        public string tbl_dmnutrition = "current.dmnutrition";
        public string tbl_chidinhcls = "current.chidinhcls";
        #endregion

        /// <summary>
        /// Holds a parenthesized, quoted list, so it can follow IN directly in SQL text, as in "...
        /// IN " + kho.
        /// </summary>
        public string kho = "('DV')";

        /// <summary>
        /// A user-facing message string kept in the same class as the table names.
        /// </summary>
        public string msg_CauHinh = "Máy đang sử dụng chưa được cấu hình, hãy liên hệ với quản trị hệ thống";
    }
}
