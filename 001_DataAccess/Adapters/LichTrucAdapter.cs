/*
 * Reads and writes duty roster rows keyed by machine name and module. It also lists staff who are
 * not yet on the roster and holds setup and lookup routines: seeding the system parameter and
 * document-type tables, a schema migration that creates tables and adds month and year columns, a
 * backfill of those columns from inpatient records, and single-row lookups of staff, units and
 * machine settings. Every method works on the one connection taken from ClsConnection and reuses
 * instance fields for the command, adapter, result table and current transaction, so calls on one
 * instance must not overlap. Each write opens and commits its own transaction. UpdateCSDL must run
 * before UpdateDataCSDL, because the backfill only touches tables where both new columns already
 * exist.
 */
using System;
using System.Data;
using System.Collections;
using Npgsql;
using NpgsqlTypes;

using DataAccess.Entity;
using LibraryApp;

namespace DataAccess.Adapters
{
    /// <summary>
    /// The base class PgFunctions supplies the bsConn connection field, the TableName, arrField and
    /// arrType members, and the helpers PgInsert, PgUpdate, GetTable, GetOneRow, CheckTable,
    /// CheckColumn and the other Check and GetMax calls used below. This class builds the SQL text
    /// and argument arrays and hands them to those helpers.
    /// </summary>
    public class LichTrucAdapter : PgFunctions
    {
        #region DUNG CHUNG
        /// <summary>
        /// Supplies the table names that are spliced into the SQL text. In UpdateCSDL and
        /// UpdateDataCSDL each check passes a literal table name while the statement uses a
        /// property of this object, so the two must name the same table.
        /// </summary>
        clsTableName oTableName = new clsTableName();
        /// <summary>
        /// Transaction of the write method that is running. Each write method assigns it near the
        /// start of its try block, and its catch block calls Rollback on this same field before
        /// rethrowing or returning.
        /// </summary>
        NpgsqlTransaction trans;
        /// <summary>
        /// Adapter reused by the query methods; each query builds a new one around the command it
        /// has just created.
        /// </summary>
        NpgsqlDataAdapter ad;
        /// <summary>
        /// Result table of the most recent query method. Each query assigns a fresh DataTable
        /// before filling it, so a table already handed to a caller is not refilled by a later
        /// call.
        /// </summary>
        DataTable dt;
        /// <summary>
        /// Command reused by the query and update methods. Methods that declare a local cmd leave
        /// this field untouched.
        /// </summary>
        NpgsqlCommand cmd;
        DataTable dttam;
        /// <summary>
        /// Holds the entity cast from the IEntity argument in DsBsTruc, Insert, Update and Delete.
        /// The cast throws InvalidCastException for any other entity type.
        /// </summary>
        DataAccess.Entity.LichTruc lichtruc;

        /// <summary>
        /// Every instance uses the static connection ClsConnection.conn, and this class never opens
        /// or closes it. Npgsql allows only one open transaction per connection, so
        /// BeginTransaction in any method here throws while another transaction on that connection
        /// is still active.
        /// </summary>
        public LichTrucAdapter()
        {
            // bsConn is the inherited field that the PgFunctions helpers also use, so the helpers
            // run on this same connection.
            bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Doubles each single quote so that a value can sit inside a quoted SQL literal, and turns
        /// null into an empty string. For example, a'b becomes a''b, which appears in SQL as
        /// 'a''b'. It is called only where a value is concatenated into SQL text instead of being
        /// bound as a parameter.
        /// </summary>
        private static string EscapeSql(string pValue)
        {
            return pValue == null ? "" : pValue.Replace("'", "''");
        }

        /// <summary>
        /// Returns the active roster rows (trangthai 1) for the entity's machine name and module,
        /// sorted by manv, with the columns manv, holot, ten and id. The id column is the key that
        /// Update needs. Any exception raised by the query returns null instead of propagating, but
        /// the entity cast sits before the try and still throws for a wrong entity type.
        /// </summary>
        public DataTable DsBsTruc(IEntity entity)
        {
            dt = new DataTable();
            lichtruc = (DataAccess.Entity.LichTruc)entity;
            try
            {
                // Only the table name is concatenated; the machine name and module are bound as
                // Varchar parameters, so their text never becomes part of the SQL.
                String sql = " SELECT manv, holot, ten, id " +
                             "              FROM " + oTableName.tbl_lichtruc +
                             " WHERE trangthai = 1 " +
                             "     AND tenmay = :tenmay " +
                             "    AND module = :module " +
                             "  ORDER BY manv ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("tenmay", NpgsqlDbType.Varchar)).Value = lichtruc.Tenmay;
                cmd.Parameters.Add(new NpgsqlParameter("module", NpgsqlDbType.Varchar)).Value = lichtruc.Module;
                ad = new NpgsqlDataAdapter(cmd);
                // Fill opens no transaction of its own and reads through the shared connection.
                ad.Fill(dt);

            }
            catch
            {
                // The bare catch swallows every exception type, so a caller must treat null as a
                // failed query, distinct from an empty table meaning no roster rows.
                return null;
            }
            return dt;
        }
        /// <summary>
        /// Lists staff of unit pMaDV who are active and have duockham '1', leaving out anyone who
        /// already holds an active roster row for the same unit, machine and module. The result
        /// uses the column layout madv, maphong, manv, holot, ten, which is exactly what
        /// InsertBSTruc reads, so chosen rows can be passed straight to it. Only NpgsqlException
        /// yields null; other exceptions reach the caller.
        /// </summary>
        public DataTable DsBacSiChuaTruc(string pMaDV, string pTenMay, string pModule)
        {
            dt = new DataTable();
            try
            {
                // pMaDV is written into the select list as a quoted literal so every row carries
                // the unit code, and maphong is an empty literal; both values end up in the rows
                // that InsertBSTruc creates. The :madv placeholder appears in the outer and the
                // inner query but is bound once, so both use the same value.
                String sql = "select '" + EscapeSql(pMaDV) + "' as madv,'' as maphong, manv, holot, ten, trangthai " +
                                " from " + oTableName.tbl_dmnhanvien +
                                " where duockham = '1' and " +
                                "       trangthai = '1' and " +
                                "       madv = :madv and " +
                                "manv not in ( " +
                                "               SELECT manv " +
                                "                         FROM " + oTableName.tbl_lichtruc +
                                "                       WHERE  trangthai ='1' and madv=:madv" +
                                " and tenmay =:tenmay and module =:module)" +
                             "  ORDER BY manv";

                cmd = new NpgsqlCommand(sql, bsConn);
                // This one parameter also serves the subquery's madv filter, so the exclusion list
                // is limited to the same unit.
                cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlDbType.Varchar)).Value = pMaDV;
                cmd.Parameters.Add(new NpgsqlParameter("tenmay", NpgsqlDbType.Varchar)).Value = pTenMay;
                cmd.Parameters.Add(new NpgsqlParameter("module", NpgsqlDbType.Varchar)).Value = pModule;
                ad = new NpgsqlDataAdapter(cmd);
                ad.Fill(dt);

            }
            catch (NpgsqlException)
            {
                return null;
            }
            return dt;
        }

        #endregion

        #region Cap nhat
        /// <summary>
        /// Inserts one roster row from a LichTruc entity inside its own transaction and returns
        /// true after the commit. An NpgsqlException is rolled back and yields false; any other
        /// exception type propagates to the caller.
        /// </summary>
        public bool Insert(IEntity entity)
        {
            bool bResult = false;
            try
            {
                trans = bsConn.BeginTransaction();
                lichtruc = (DataAccess.Entity.LichTruc)entity;

                TableName = oTableName.tbl_lichtruc;
                // The field names, the NpgsqlDbType list and the value array passed to PgInsert
                // are matched by position. A column added to one of them must be added at the same
                // index in the other two, or values land in the wrong columns.
                arrField = new String[] { "madv", "maphong", "manv", "holot", "ten", 
                                            "ngaytruc", "trangthai","tenmay","module"};
                // ngaytruc is sent as Timestamp and trangthai as Numeric; every other column is
                // sent as Varchar.
                arrType = new NpgsqlDbType[] {
                                                NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                NpgsqlDbType.Timestamp, NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar};
                // The transaction is passed in so the insert runs inside it and the commit or
                // rollback below covers it.
                PgInsert(arrField, arrType, TableName, new object[] { 
                                                                        lichtruc.Madv,lichtruc.Maphong,lichtruc.Manv,lichtruc.Holot,lichtruc.Ten,
                                                                        lichtruc.Ngaytruc,lichtruc.Trangthai,lichtruc.Tenmay,lichtruc.Module}, trans);
                trans.Commit();
                bResult = true;
            }
            catch (NpgsqlException)
            {
                // After the rollback the method returns false instead of rethrowing, unlike Update
                // and Delete.
                trans.Rollback();
            }

            return bResult;
        }
        /// <summary>
        /// them bac sĩ vao bảng  lichtruc
        /// </summary>
        /// <param name="dtDsBsTruc"></param>
        /// <param name="pTenMay"></param>
        /// <param name="pNgayTruc"></param>
        public void InsertBSTruc(DataTable dtDsBsTruc, String pTenMay, DateTime pNgayTruc)
        {
            // Writes one roster row per row of dtDsBsTruc in a single transaction. madv, maphong,
            // manv, holot and ten come from the row, ngaytruc from pNgayTruc and tenmay from
            // pTenMay, while trangthai is always 1 and module is the literal "10". An
            // NpgsqlException rolls back every row of the batch and is rethrown, so the roster
            // gains either all of the rows or none. A table lacking one of the five columns throws
            // ArgumentException, which this catch does not handle.
            try
            {
                trans = bsConn.BeginTransaction();
                TableName = oTableName.tbl_lichtruc;
                // Moves the id sequence to one above the current maximum id. With two arguments
                // PostgreSQL's setval marks that value as already used, so if MAX(id) is 40 the
                // sequence is set to 41 and the next nextval returns 42. Sequence changes are not
                // undone by a rollback, so this step persists even when the inserts below fail.
                NpgsqlCommand cmdUpdate = new NpgsqlCommand("SELECT setval('current.lichtruc_id_seq', (SELECT MAX(id) FROM current.lichtruc)+1);", bsConn);
                cmdUpdate.ExecuteNonQuery();

                foreach (DataRow row in dtDsBsTruc.Rows)
                {
                    // A row whose manv is empty is skipped. A DBNull value also prints as an empty
                    // string, so rows with no staff code add nothing to the roster.
                    if (row["manv"]?.ToString() == "")
                        continue;

                    // ToString turns DBNull in madv, maphong, holot or ten into an empty string,
                    // so those columns receive empty text, not SQL NULL.
                    String madv = row["madv"].ToString();
                    String maphong = row["maphong"].ToString();
                    string manv = row["manv"].ToString();
                    string holot = row["holot"].ToString();
                    string ten = row["ten"].ToString();
                    // Every inserted row gets the same date and machine name from the arguments,
                    // whatever the table holds.
                    DateTime ngaytruc = pNgayTruc;
                    Int32 trangthai = 1;
                    String tenmay = pTenMay;
                    // The module is fixed whatever the caller uses elsewhere. Rows written here
                    // are among those Delete deactivates, because Delete matches module '10' or
                    // 'Treatment'.
                    String module = "10";

                    // The arrays are rebuilt for each row with the same positional pairing as in
                    // Insert; fields, types and values must stay aligned index by index.
                    arrField = new String[] { "madv", "maphong", "manv", "holot", "ten", 
                                            "ngaytruc", "trangthai","tenmay","module"};
                    arrType = new NpgsqlDbType[] {
                                                NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                NpgsqlDbType.Timestamp, NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar};
                    PgInsert(arrField, arrType, TableName, new object[] { 
                                                                        madv,maphong,manv,holot,ten,
                                                                        ngaytruc,trangthai,tenmay,module}, trans);
                }
                // Runs only after every row has been inserted, so a partial batch is never
                // committed through this path.
                trans.Commit();
            }

            catch (NpgsqlException ex)
            {
                trans.Rollback();
                // Rethrowing after the rollback gives the caller the NpgsqlException that ended
                // the batch.
                throw ex;
            }
        }

        /// <summary>
        /// Sets trangthai of the single roster row whose id equals the entity's Id to the entity's
        /// Trangthai, with both values bound as Integer, in its own transaction. An NpgsqlException
        /// is rolled back and rethrown, so the caller sees either true or an exception. If no row
        /// has that id, the statement changes nothing and the method still returns true.
        /// </summary>
        public Boolean Update(IEntity entity, String ptrangthai)
        {
            bool bResult = false;
            try
            {
                trans = bsConn.BeginTransaction();

                lichtruc = (DataAccess.Entity.LichTruc)entity;

                String strSQL = " UPDATE " + oTableName.tbl_lichtruc +
                                " SET trangthai = :trangthai " +
                                " WHERE id = :id ";

                // The command is created with the transaction, so the update takes part in the
                // commit and rollback below.
                cmd = new NpgsqlCommand(strSQL, bsConn, trans);
                cmd.Parameters.Add(new NpgsqlParameter("id", NpgsqlDbType.Integer)).Value = lichtruc.Id;
                cmd.Parameters.Add(new NpgsqlParameter("trangthai", NpgsqlDbType.Integer)).Value = lichtruc.Trangthai;

                cmd.Transaction = trans;
                cmd.ExecuteNonQuery();
                trans.Commit();
                bResult = true;
            }
            catch (NpgsqlException ex)
            {
                trans.Rollback();
                throw ex;

            }
            return bResult;
        }
        /// <summary>
        /// Marks roster rows inactive instead of removing them. Every row for the entity's machine
        /// name and unit in module '10' or 'Treatment' gets trangthai '0', whatever its doctor or
        /// id. For example, with three active doctors on one machine and unit, a single call
        /// deactivates all three; DsBsTruc for that machine then returns an empty table, and
        /// DsBacSiChuaTruc lists the three again as not on the roster. Like Update, it returns true
        /// or rethrows after a rollback.
        /// </summary>
        public Boolean Delete(IEntity entity)
        {
            bool bResult = false;
            try
            {
                trans = bsConn.BeginTransaction();

                lichtruc = (DataAccess.Entity.LichTruc)entity;

                // Only Tenmay and Madv from the entity are used; its Manv and Id play no part in
                // choosing rows.
                String strSQL = " UPDATE " + oTableName.tbl_lichtruc +
                                " SET trangthai = '0' " +
                                " WHERE tenmay = :tenmay " +
                                " AND module IN ('10','Treatment') " +
                                " AND madv = :madv ";

                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("tenmay", NpgsqlDbType.Varchar)).Value = lichtruc.Tenmay;
                cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlDbType.Varchar)).Value = lichtruc.Madv;
                // The transaction is attached after construction, unlike in Update; the effect is
                // the same, since it is set before ExecuteNonQuery.
                cmd.Transaction = trans;
                cmd.ExecuteNonQuery();
                trans.Commit();
                bResult = true;
            }
            catch (NpgsqlException ex)
            {
                trans.Rollback();
                throw ex;

            }

            return bResult;

        }
        #endregion

        #region Nghiep vu
        /// <summary>
        /// Check cau truc bang
        /// </summary>
        /// <returns></returns>
        public DataTable GetCauTrucBang()
        {
            // Lists every column of every table in the 'current' schema from
            // information_schema.columns, ordered by table and column position, as table, tencot,
            // kieudl and dodai. dodai holds the character length for character columns and
            // otherwise "precision, scale". Both parts are formatted with to_char and the mask
            // '9999', which pads with leading spaces; a number above 9999 does not fit the mask
            // and prints as # signs. When a column has neither a length nor a precision, the
            // concatenation is null.
            String strSelect = "SELECT table_name as table, column_name as tencot, udt_name as kieudl, " +
                                 "  case when coalesce(character_maximum_length,0) = 0 " +
                                 "then to_char(numeric_precision, '9999') ||', '|| to_char(numeric_scale,'9999') " +
                                 "else to_char(character_maximum_length,'9999') " +
                                 "end as dodai " +
                                 " FROM information_schema.columns " +
                                 "  where table_schema ='current' " +
                                 " order by table_name, ordinal_position";
            // The query runs through the inherited GetTable helper, so its failure behaviour is
            // whatever that helper does.
            return base.GetTable(strSelect);
        }

        public ArrayList FindBsTruc(string pMadv, string pMaphong, string pManv)
        {
            // Uses the four-argument form of GetOneRow: the select, the key column manv with pManv
            // as the key value, and an extra condition requiring trangthai 1 plus the given unit
            // and room. The unit and room are quoted inline after EscapeSql; pManv is passed to
            // GetOneRow as is, so that helper decides how it is quoted.
            return GetOneRow("SELECT manv, holot, ten FROM " + oTableName.tbl_lichtruc,
                            "manv", pManv, "trangthai=1 AND madv='" + EscapeSql(pMadv) + "' AND maphong='" + EscapeSql(pMaphong) + "'");
        }

        public Hashtable DefaultBsTruc()
        {
            // Reads active roster rows with no machine, module or unit filter. ORDER BY id fixes
            // which active row comes first in the set handed to GetOneRow.
            string strSelect = "SELECT manv, holot, ten FROM " + oTableName.tbl_lichtruc + " WHERE trangthai = 1 ORDER BY id ";
            return GetOneRow(strSelect);
        }

        /// <summary>
        /// Kiểm tra bảng có tồn tại hay không.
        /// </summary>
        /// <param name="pTable">Tên bảng cần kiểm tra</param>
        /// <returns>True nếu bảng có tồn tại trong CSDL</returns>
        public bool KiemTraBangTrongCSDL(string pTable)
        {
            // Thin wrapper over the inherited CheckTable. UpdateCSDL uses the same helper before
            // each CREATE TABLE.
            return CheckTable(pTable);
        }

        /// <summary>
        /// Kiểm tra cột có tồn tại hay không.
        /// </summary>
        /// <param name="pCol">Tên cột cần kiểm tra</param>
        /// <returns>True nếu cột có tồn tại trong CSDL</returns>
        /// <param name="pTable"> </param>
        public bool KiemTraCotTrongBang(string pCol, string pTable)
        {
            // Passes the database name from ClsConnection as the third argument, the same value
            // UpdateCSDL and UpdateDataCSDL use for their column checks.
            return CheckColumn(pCol, pTable, ClsConnection.DataBase);
        }

        /// <summary>
        /// Seeds the system parameter table by calling InsertSystemParameter once per setting,
        /// passing the name, description, default value, type code and module code. Each call skips
        /// a name that already exists, so running this again adds only new settings and never
        /// changes values already stored. Each call commits on its own, so an exception partway
        /// leaves the earlier settings in place; it is rethrown to the caller.
        /// </summary>
        public bool InsertValueForSystemTable()
        {
            bool bResult = false;
            bool bSuccess = true;
            try
            {
                #region Noi Tru
                // The first setting is seeded on its own; the remaining settings follow inside the
                // bSuccess block.
                InsertSystemParameter("nt.phieu02a5", "Nội trú: in mẫu 02/BV trên giấy A5 (0: In giấy A4 (mặc định), 1: In giấy A5 (đứng))", "0", "1", "9");
                if (bSuccess)
                {
                    // The type and module codes are passed as strings exactly as written, and the
                    // description text is stored verbatim, including its own explanation of the
                    // allowed values.
                    InsertSystemParameter("thongtu7117", "Áp dụng cách tính số ngày điều trị theo thông tư 7117/BYT-KH-TC (0: Không áp dụng, 1: Áp dụng)", "0", "1", "0");
                    InsertSystemParameter("hotro.tienan", "Tiền hỗ trợ tiền ăn/ngày", "36000", "1", "0");
                    InsertSystemParameter("nt.truongkhoadt", "Tiêu đề trưởng khoa điều trị trên giấy ra viện ", "TRƯỞNG KHOA ĐIỀU TRỊ", "0", "9");
                    InsertSystemParameter("nt.giayravientt14", "Sử dụng giấy ra viện theo TT14: 0: Không sử dụng, 1: Sử dụng", "0", "1", "9");
                    InsertSystemParameter("nt.lapttpt", "Lập phiếu PT-TT khác khoa: 0: Không cho lập, 1: Cho phép lập", "0", "1", "9");
                    InsertSystemParameter("ngaytt37", "Ngày áp dụng giá tháng 7, thông tư 37", "01/07/2016", "3", "0");
                    InsertSystemParameter("nt.ksdinhmuccls", "Kiểm soát định mức CLS 0: Không kiểm soát, 1: Kiểm soát", "0", "1", "9");
                    InsertSystemParameter("nt.gioin", "Hiển thị giờ in ở phiếu ra viện 0: không hiển thị, 1: Hiển thị", "1", "1", "9");
                    InsertSystemParameter("nt.benhtrengiayhentk", "Phân biệt bệnh chính, bệnh phụ trên giấy hẹn tái khám 0: không phân biệt, 1: Phân biệt", "1", "1", "9");
                    InsertSystemParameter("nt.ravientruocngaykb", "Cho phép ra viện trước ngày thay đổi diễn biến sau cùng, 0: Không cho phép (mặc định), 1: Cho phép", "0", "1", "9");
                    InsertSystemParameter("nt.inbienbanhc", "Trang in biên bản hội chẩn, 1: in trên 1 tờ, 2: in trên 2 tờ: tờ A và tờ B (mặc định)", "2", "1", "9");
                    InsertSystemParameter("thongtuyen_syt", "Liên thông dữ liệu với SYT (mặc định 0) 0: Bến Tre, 1: Đồng Tháp, 2: Trà Vinh, 3: Cà Mau, ... ", "0", "1", "0");
                    InsertSystemParameter("syt_url", "Links giao tiếp giao tiếp dữ liệu của SYT ", "http://syt.example/api/", "0", "0");
                    InsertSystemParameter("nt.phieulinh", "Nội trú : Phiếu lĩnh/trả thuốc (1: Mẫu 01D/BV-01; 2: Mẫu 05D/BV-01) ", "1", "1", "9");
                    InsertSystemParameter("nt.phieucktmo", "Nội trú : Phiếu CK có thuốc toa mổ (0: Không có; 1: Có) ", "0", "1", "9");
                    InsertSystemParameter("nt.songaylui", "Nội trú : Số ngày nằm viện tối đa của BN (60: mặc định 60 ngày) ", "60", "1", "9");
                    InsertSystemParameter("nt.giayhena5", "Nội trú : Mẫu giấy hẹn tái khám (0: A4 đứng, 1: A5 ngang) ", "0", "1", "9");
                    InsertSystemParameter("mayte", "Mã y tế", "...../......./........./.........", "0", "9");
                    InsertSystemParameter("nt.toangoaitrubh", "Nội trú : Cho toa ngoại trú BHYT (0: không cho phép ra toa ngoại trú, 1: cho phép)", "0", "1", "9");
                    InsertSystemParameter("nt.toangoaitrutp", "Nội trú : Toa ngoại trú thu phí (0: không cho phép ra toa ngoại trú, 1: cho phép)", "0", "1", "9");
                    InsertSystemParameter("nt.phieutonghopcp", "Nội trú : Phiếu tổng hợp chi phí (0: không in, 1: Có in)", "1", "1", "9");
                    InsertSystemParameter("nt.khoatoatrathuoc", "Nội trú : Cấu hình cho phép ở KHOA nhấn IN thì khóa toa TRẢ THUỐC (0: Không khóa (dược in mới khóa), 1: Khoa in thì khóa luôn)", "0", "1", "9");
                    InsertSystemParameter("nt.sotoacongkhai", "Nội trú : Số bản in phiếu công khai (Số bản in mặc định là 1) ", "1", "1", "9");
                    InsertSystemParameter("nt.bnphieucongkhai", "Nội trú : Hiển thị text cho bệnh nhân ký (1: hiển thị, 0: Không hiển thị) ", "1", "1", "9");
                    InsertSystemParameter("nt.dmtamung", "Nội trú : Số tiền định mức tạm ứng ", "0", "1", "9");
                    InsertSystemParameter("nt.gbkhiratoa", "Nội trú : Cho tiền giường khi ra toa ", "0", "1", "9");
                    InsertSystemParameter("nt.ckphieucongkhaith", "Nội trú : In chữ ký bác sĩ lên phiếu công khai tổng hợp (1: in, 0: không in) ", "1", "1", "9");
                    InsertSystemParameter("nt.bsphieucongkhai", "Nội trú : Bệnh nhân ký tên phiếu công khai tổng hợp (1: Có, 0: không ) ", "1", "1", "9");
                    InsertSystemParameter("nt.ckphieucongkhai", "Nội trú : In chữ ký bác sĩ lên phiếu công khai hàng ngày (1: in, 0: không in) ", "1", "1", "9");
                    InsertSystemParameter("nt.cktoathuoc", "Nội trú : In chữ ký bác sĩ lên toa thuoc (1: in, 0: không in) ", "1", "1", "9");
                    InsertSystemParameter("nt.moctamung", "Nội trú : In Mộc tạm ứng lên phiếu công khai hàng ngày (1: in, 0: không in) ", "0", "1", "9");
                    InsertSystemParameter("nt.toadieutria5", "Nội trú : In toa điều trị theo khổ A5 (1: in A5, 0: In A4) ", "0", "1", "9");
                    InsertSystemParameter("nt.sonhapviena4", "Nội trú : In sổ nhập viện theo khổ giấy A4 (1: in A4, 0: In A2) ", "1", "1", "9");
                    InsertSystemParameter("nt.gioinphieubhyt", "Nội trú : Hiển thị giờ in lên các phiếu thanh toán BHYT Mẫu 38; Phiếu công khai TH (1: Có, 0: Không) ", "1", "1", "9");
                    InsertSystemParameter("nt.titlethu_pck", "Nội trú : Hiển thị Label Thu % trên phiếu công khai hàng ngày (1: Có, 0: Không) ", "1", "1", "9");
                    InsertSystemParameter("nt.titlethu_tkngay", "Nội trú : Hiển thị Label thu % lên phiếu TK CHi phí theo ngày (1: Có, 0: Không) ", "1", "1", "9");
                    InsertSystemParameter("nt.khoaphieulinh", "Nội trú : Khóa phiếu lĩnh dự trù (Khoa phòng, tủ trực) (1: Có, 0: Không) ", "1", "1", "9");
                    InsertSystemParameter("nt.maytesoba", "Nội trú : lấy số BA vào viện ghép với mã y tế (1: Có, 0: Không) ", "0", "1", "9");
                    InsertSystemParameter("nt.ktphieulinhkhixv", "Nội trú : Khóa không cho xuất viện nếu còn toa thuốc chưa lĩnh (1: Có, 0: Không) ", "0", "1", "9");
                    InsertSystemParameter("nt.sobalamsoluu", "Nội trú : Lấy số bệnh án làm số lưu khi ra viện (1: Có, 0: Không) ", "1", "1", "9");
                    InsertSystemParameter("nt.sobalamsocv", "Nội trú : Lấy số bệnh án làm số chuyển viện (1: Có, 0: Không) ", "1", "1", "9");
                    InsertSystemParameter("nt.toathuphichobhyt", "Nội trú : Ra toa thu phí cho đối tượng BHYT (1: Có, 0: Không) ", "0", "1", "9");
                    InsertSystemParameter("nt.sangtruachieutoi", "Nội trú : Sử dụng chức năng Sáng - Trưa - Chiều - Tôi (1: Có, 0: Không) ", "0", "1", "9");
                    InsertSystemParameter("nt.raviendungngay", "Nội trú : Ràng buộc ra viện đúng ngày (1: Có, 0: Không) ", "0", "1", "9");
                    InsertSystemParameter("nt.giayraviena4", "Nội trú : Giấy ra viện in khổ A4 (1: Có, 0: Không) ", "0", "0", "9");
                    InsertSystemParameter("nt.phieutonghopcpa4", "Nội trú : In phiếu tổng hợp chi phí theo mẫu A4 (1: A4, 0: A5) ", "0", "0", "9");
                    InsertSystemParameter("nt.trathuoctheokhoa", "Nội trú : Trả thuốc theo khoa - Không trả được thuốc do khoa khác xuất (1: Trả theo khoa, 0: Trả tổng hợp) ", "0", "0", "9");
                    InsertSystemParameter("nt.cpthu_ngoaidm", "Nội trú : Mẫu 02/BV in chi  phí thuộc thu phí ở mục Thuốc (vật tư) ngoài danh mục ", "0", "0", "9");
                    // An empty default value is allowed: the row is still inserted, with an empty
                    // giatri.
                    InsertSystemParameter("nt.ngayapdungmau02", "Nội trú : Ngày bắt đầu sử dụng mẫu 02/BV ", "", "3", "9");
                    InsertSystemParameter("nt.tachcpbhtpmau02", "Nội trú : Mẫu 02/BV tách riêng chi phí thuộc BHYT, Thu phí, miễn phí", "0", "0", "9");
                    InsertSystemParameter("nt.ckphieucdcls", "Nội trú : In chữ ký bác sĩ lên phiếu chỉ định cls (1: in, 0: không in) ", "1", "1", "9");
                    InsertSystemParameter("nt.themdsbstruc", "Nội trú : Thêm ds bs trong khoa vào lịch trực (1: Thêm, 0: Không thêm) ", "0", "1", "9");
                    InsertSystemParameter("nt.sdsongaylamsotoa", "Nội trú : SD số ngày uống làm số toa thuốc (1: Sử dụng, 0: Không) ", "0", "1", "9");
                    InsertSystemParameter("nt.laysoluutrutudong", "Nội trú : Lấy số lưu trữ tự động (1: Sử dụng, 0: Không) ", "0", "1", "9");
                    InsertSystemParameter("nt.phieudttachrieng", "Nội trú : Phiếu dự trù tách riêng từng loại (1: Tách, 0: Không tách) ", "0", "1", "9");
                    InsertSystemParameter("nt.cocpsaungayxv", "Nội trú : Nếu có chi phí sau ngày xuất viện (1: Không cho XV, 0: Cho XV) ", "0", "1", "9");
                    InsertSystemParameter("nt.tongkettmo", "Nội trú : Tổng kết toa mổ (1: hiển thị, 0: không hiển thị) ", "0", "1", "9");
                    InsertSystemParameter("nt.toathuocngayuong", "Nội trú : Số ngày uống thuốc (1: Ngày uống > 9, 0: Ngày uống <=9 ) ", "0", "1", "9");
                    InsertSystemParameter("nt.qltheophong", "Nội trú : Quản lý theo phòng(1: Có, 0: Không ) ", "0", "1", "9");
                    InsertSystemParameter("nt.tdkhoacdcls", "Nội trú : Thay đổi khoa chỉ định CLS(1: Cho thay đổi, 0: Không ) ", "0", "1", "9");
                    InsertSystemParameter("nt.them1ngaydttp", "Nội trú : Thêm 1 ngày điều trị cho đt thu phí (mẫu 02/BV)(1: Thêm, 0: Không ) ", "0", "1", "9");
                    InsertSystemParameter("nt.phieucvtam", "Nội trú : Phiếu chuyển viện tạm(1: sử dụng, 0: Không ) ", "0", "1", "9");
                    InsertSystemParameter("nt.sotoaxuatvien", "Nội trú : Số toa xuất viện(1: Một toa, 2: Nhiều toa ) ", "1", "1", "9");
                    InsertSystemParameter("nt.daidiencskcb", "Nội trú : Đại diện CSKCB (Nội Trú)","", "0","9");
                    InsertSystemParameter("nt.tenbsphieuck", "Nội trú : Hiển thị tên BS trên phiếu CK hàng ngày(1: Hiển thị, 0: Không ) ", "1", "1", "9");
                    InsertSystemParameter("cv.bvortrungtam", "Nội trú : Hiển thị chuỗi 'bệnh viện' hoặc 'trung tâm' trên phiếu chuyển viện","Bệnh viện", "0", "9");
                    InsertSystemParameter("nt.imgphauthuat", "Nội trú : Sử dụng hình cho phiếu TT/PT","0","1","9");
                    InsertSystemParameter("nt.laysocstudong", "Nội trú : Lấy số chứng sinh tự động (1: Sử dụng, 0: Không) ", "0", "1", "9");
                    InsertSystemParameter("nt.nguoilapbang", "Nội trú : Người lập bảng", "", "0", "9");
                    InsertSystemParameter("nt.nguoibenh", "Nội trú : Người bệnh ký nhận", "", "0", "9");
                    InsertSystemParameter("nt.truongkhoa", "Nội trú : Trưởng khoa", "", "0", "9");
                    InsertSystemParameter("nt.chinhdoituong", "Nội trú : Chỉnh đối tượng tại Khoa(0: Không được chỉnh, 1: Được chỉnh ) ", "1", "1", "9");
                    InsertSystemParameter("nt.lydocv", "Nội trú : Lý do chuyển viện(0: Không theo danh mục, 1: Theo danh mục ) ", "0", "1", "9");
                    InsertSystemParameter("nt.kstoamo", "Nội trú : Kiểm soát CLS có thuốc, vật tư kèm theo(0: Không kiểm soát, 1: Kiểm soát ) ", "0", "1", "9");
                    InsertSystemParameter("nt.mau02tmo", "Nội trú : In mẫu 02/BV gồm toa mổ(0: Không lấy, 1: Lấy ) ", "0", "1", "9");
                    InsertSystemParameter("nt.nkho", "Nội trú : Sử dụng nhiều kho (0: Không sử dụng, 1: Sử dụng ) ", "0", "1", "9");
                    InsertSystemParameter("nt.giaycnpta5", "Nội trú : Giấy chứng nhận phẫu thuật A5 (0: Không sử dụng, 1: Sử dụng ) ", "0", "1", "9");
                    InsertSystemParameter("nt.tkcpngay", "Nội trú : Tổng kết chi phí ngày (0: Không theo khoa, 1: Theo khoa ) ", "1", "1", "9");
                    InsertSystemParameter("nt.htngayrv", "Nội trú : Hiển thị ngày RV (0: Không, 1: Hiển thị ) ", "0", "1", "9");
                    InsertSystemParameter("nt.htgiabh", "Nội trú : Hiển thị giá BH trên phiếu 02/BV (0: Hiển thị đơn giá, 1: Hiển thị giá BH) ", "0", "1", "9");
                    InsertSystemParameter("qlthuock", "Hiển thị thuốc K trên phiếu 01, 02/BV (0: Hiển thị ở mục 8.3 (02/BV) 9.3 (01/BV); 1: Hiển thị ở mục 8.1 (02/BV), 9.1 (01/BV)) ", "0", "1", "0");
                    InsertSystemParameter("nt.daidien", "Nội trú : Hiển thị nhãn 'Giám đốc' trên phiếu ra viện (mặc định)","GIÁM ĐỐC BỆNH VIỆN", "0", "9");
                    InsertSystemParameter("inphieutonghop", "In tổng hợp phiếu lĩnh/phiếu trả. Giá trị: 0 (mặc định): In phiếu lĩnh/trả thuốc tại khoa dược; 1: In phiếu lĩnh/trả thuốc tại khoa lâm sàng (trên module Treatment).", "0", "1", "0");
                    InsertSystemParameter("nt.trichbbhc", "Nội trú :In phiếu trích biên bản hội chuẩn (0: Hiển thị đúng hướng điều trị, 1: Lấy mục chăm sóc thay cho hướng điều trị) ", "1", "1", "9");
                    InsertSystemParameter("nt.ckphieuck", "Nội trú : Chữ ký ĐD và Bs trên phiếu CK hàng ngày (0: Không hiển thị chữ ký, 1: Hiển thị) ", "1", "1", "9");
                    InsertSystemParameter("nt.tinhlaituoi", "Nội trú : Tính lại tuổi khi ra viện, chuyển viện (0: Không tính, 1: Tính) ", "0", "1", "9");
                    InsertSystemParameter("nt.ycclsgiay", "Nội trú : Giấy chỉ định CLS A5 (0: in đứng, 1: in ngang) ", "0", "1", "9");

                }
                #endregion

                // Reached only when every InsertSystemParameter call has returned; an exception
                // from any of them goes to the catch below instead.
                bResult = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return bResult;
        }

        /// <summary>
        /// Inserts one setting only when CheckTenTS reports the name as absent, and returns true
        /// only in that case. Exceptions are rolled back and rethrown, so a false return means the
        /// name was already present. The id comes from GetMaxIDSystem and is read before the
        /// transaction starts; the insert itself runs in its own transaction.
        /// </summary>
        public bool InsertSystemParameter(String pTenTS, String pDienGiai, String pGiaTri, String pLoai, String pModule)
        {
            bool bResult = false;
            try
            {
                if (!CheckTenTS(pTenTS))
                {

                    // The id column receives this value explicitly; the insert does not rely on a
                    // column default.
                    int pId = GetMaxIDSystem();
                    trans = bsConn.BeginTransaction();

                    // The target table current.system is written as a literal here rather than
                    // taken from clsTableName.
                    String strSQL = " insert into current.system(id, tents, diengiai, giatri, loai, module ) " +
                                    " values (:id, :tents, :diengiai, :giatri, :loai, :module) ";

                    // The local cmd shadows the field of the same name, so this method leaves the
                    // shared command untouched.
                    NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                    cmd.Parameters.Add(":id", NpgsqlDbType.Numeric).Value = pId;
                    cmd.Parameters.Add(":tents", NpgsqlDbType.Varchar).Value = pTenTS;
                    cmd.Parameters.Add(":diengiai", NpgsqlDbType.Varchar).Value = pDienGiai;
                    cmd.Parameters.Add(":giatri", NpgsqlDbType.Varchar).Value = pGiaTri;
                    cmd.Parameters.Add(":loai", NpgsqlDbType.Varchar).Value = pLoai;
                    cmd.Parameters.Add(":module", NpgsqlDbType.Varchar).Value = pModule;

                    cmd.Transaction = trans;
                    cmd.ExecuteNonQuery();
                    // Commits one setting at a time, which is why a failure in a later seeding
                    // call does not undo earlier ones.
                    trans.Commit();
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return bResult;
        }

        /// <summary>
        /// Removes every row with the given parameter name, without a transaction, and returns
        /// nothing. A name with no rows makes the statement a no-op. Exceptions are rethrown.
        /// </summary>
        public void DeleteSystemParameter(String pTenTS)
        {
            try
            {
                String strSQL = " DELETE FROM current.system WHERE tents =:tents";
                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);

                cmd.Parameters.Add("tents", NpgsqlDbType.Varchar).Value = pTenTS;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Seeds two document-type codes through InsertParameterLoaiXN. Codes already present are
        /// skipped, so repeated calls add nothing. Returns true once both calls have returned, and
        /// rethrows NpgsqlException.
        /// </summary>
        public bool InsertValueLoaiXN()
        {
            bool bResult = false;
            try
            {
                // Each code is inserted in its own transaction, so if the second fails the first
                // stays committed.
                InsertParameterLoaiXN("ttt", "Bệnh nhân trả tủ trực");
                InsertParameterLoaiXN("tto", "Trả thuốc toa mổ");
                bResult = true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return bResult;
        }

        /// <summary>
        /// The parameterless overload seeds only the code "thphieu". The two-argument overload of
        /// the same name does a different job: it writes a numbering row into capsoct.
        /// </summary>
        public bool InsertCapSoCT()
        {
            bool bResult = false;
            try
            {
                InsertParameterLoaiXN("thphieu", "Tổng hợp phiếu");
                bResult = true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return bResult;
        }

        /// <summary>
        /// Adds a code to dmloaixn when CheckLoaiXN reports it absent, in its own transaction.
        /// Returns true only when a row was inserted and false when the code already existed;
        /// errors are rolled back and rethrown.
        /// </summary>
        public bool InsertParameterLoaiXN(String pLoaiXN, String pDienGiai)
        {
            bool bResult = false;
            try
            {
                if (!CheckLoaiXN(pLoaiXN))
                {
                    trans = bsConn.BeginTransaction();

                    // Only the code and its description are written; no id is supplied, so any
                    // other column of dmloaixn takes its default.
                    String strSQL = " INSERT INTO current.dmloaixn(loaixn,diengiai)  VALUES (:loaixn,:diengiai)";

                    NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                    cmd.Parameters.Add(new NpgsqlParameter("loaixn", NpgsqlDbType.Varchar)).Value = pLoaiXN;
                    cmd.Parameters.Add(new NpgsqlParameter("diengiai", NpgsqlDbType.Varchar)).Value = pDienGiai;
                    cmd.Transaction = trans;

                    cmd.ExecuteNonQuery();
                    trans.Commit();
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return bResult;
        }

        /// <summary>
        /// Creates the capsoct numbering row for year pNamKT and type pLoaiXN when CheckTHPhieu
        /// reports none. Its starting stt is taken from the highest existing soctnb among documents
        /// of type 'xbb' in that year that have a number of at least six characters and an empty or
        /// null tutruc, so the new row starts from that number. Returns true only when a row was
        /// inserted.
        /// </summary>
        public bool InsertCapSoCT(String pNamKT, String pLoaiXN)
        {
            bool bResult = false;

            try
            {
                if (!CheckTHPhieu(pNamKT, pLoaiXN))
                {

                    Hashtable ht = new Hashtable();
                    // The year is quoted inline after EscapeSql. max on a text column compares as
                    // text, so it gives the largest number only while all numbers have the same
                    // length: "000200" beats "000123", but "999999" would beat "1000000", because
                    // '9' sorts after '1'.
                    string strSQL = " SELECT max(soctnb) as max "
                                    + " FROM current.chungtu ct "
                                    + "   WHERE COALESCE(soctnb,'') != '' "
                                    + "     AND loaixn = 'xbb'"
                                    + "     AND namkt = '" + EscapeSql(pNamKT) + "'"
                                    + "     AND length(soctnb) >=6"
                                    + "     AND COALESCE(ct.tutruc,'') = '' ";
                    // Reads the single aggregate row; its only column is the alias max.
                    ht = GetOneRow(strSQL);

                    // Prefixing "0" turns a missing maximum into 0 and leaves a numeric one
                    // unchanged: "000123" becomes "0000123" and then 123, while a null or DBNull
                    // max prints as empty and gives "0", then 0. A value with non-digit characters
                    // makes Convert.ToInt32 throw FormatException before any insert is made.
                    int stt = Convert.ToInt32("0" + ht["max"]?.ToString());

                    // The transaction starts only after the read, so the lookup of the maximum is
                    // not part of it.
                    trans = bsConn.BeginTransaction();
                    String strSQL1 = " INSERT INTO current.capsoct(namkt,thangkt,tenmay,loaixn, stt,maloai) "
                                    + " VALUES (:namkt,:thangkt,:tenmay,:loaixn,:stt,:maloai)";
                    NpgsqlCommand cmd = new NpgsqlCommand(strSQL1, bsConn);
                    cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = pNamKT;
                    // thangkt, tenmay and maloai receive fixed literal values, not values derived
                    // from the arguments.
                    cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = "XX";
                    cmd.Parameters.Add(new NpgsqlParameter("tenmay", NpgsqlDbType.Varchar)).Value = "YY";
                    cmd.Parameters.Add(new NpgsqlParameter("maloai", NpgsqlDbType.Varchar)).Value = "ZZ";
                    cmd.Parameters.Add(new NpgsqlParameter("loaixn", NpgsqlDbType.Varchar)).Value = pLoaiXN;
                    // stt is bound as Numeric from the int computed above, so for example a max of
                    // "000123" is stored as 123.
                    cmd.Parameters.Add(new NpgsqlParameter("stt", NpgsqlDbType.Numeric)).Value = stt;
                    cmd.Transaction = trans;
                    cmd.ExecuteNonQuery();

                    trans.Commit();
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return bResult;
        }

        /// <summary>
        /// Schema migration in one transaction. It creates tables that CheckTable reports missing,
        /// then adds a month column (thangkt, VARCHAR(2)) and a year column (namkt, VARCHAR(4)) to
        /// each listed table that CheckColumn reports without them, plus a few other columns.
        /// PostgreSQL runs these DDL statements transactionally, so an error anywhere rolls back
        /// the whole migration, and the exception is rethrown. Because most steps are guarded,
        /// running it again on a migrated database repeats only the unguarded statements. It must
        /// run before UpdateDataCSDL.
        /// </summary>
        public bool UpdateCSDL()
        {
            bool bReturn = false;
            // The database name is read once and passed to every CheckColumn call below.
            String strDb = ClsConnection.DataBase;
            try
            {
                // All PgUpdate calls receive this transaction, so the commit at the end makes
                // every change visible at once.
                trans = bsConn.BeginTransaction();
                // Tables are created before any column step because later steps add columns to
                // some of them: cnsong and tongket15 are created here without thangkt and namkt,
                // and the column steps further down add both.
                if (!CheckTable("pskhodb"))
                    PgUpdate(" CREATE TABLE current.pskhodb(madt VARCHAR(20), makho VARCHAR(20), noitru NUMERIC(1,0) DEFAULT 0) WITH OIDS", trans);

                // truyendich is created with thangkt and namkt already in its definition, so its
                // later add-column steps only matter for a truyendich table that existed before
                // without them.
                if (!CheckTable("truyendich"))
                    PgUpdate(" CREATE TABLE current.truyendich(mabn VARCHAR(20), makb VARCHAR(20), maba VARCHAR(20), ngayth DATE, mahh VARCHAR(20),soluong NUMERIC(10,2), solo VARCHAR(20), tocdo NUMERIC(10,0), mabs VARCHAR(20), mayt VARCHAR(20), madv VARCHAR(20),xoa NUMERIC(1,0), ngayxoa TIMESTAMP WITHOUT TIME ZONE, giobd TIMESTAMP WITHOUT TIME ZONE, giokt TIMESTAMP WITHOUT TIME ZONE,id VARCHAR(20), taikhoan VARCHAR(20), tenmay VARCHAR(20), thangkt VARCHAR(2), namkt VARCHAR(4)) WITH OIDS", trans);

                if (!CheckTable("truyendichct"))
                    PgUpdate(" CREATE TABLE current.truyendichct (id VARCHAR(20) NOT NULL, mabn VARCHAR(20), makb VARCHAR(20), maba VARCHAR(20), mahh VARCHAR(20), solo VARCHAR(20), soluong NUMERIC(4,0), mabs VARCHAR(20), mayt VARCHAR(20), madv VARCHAR(20), xoa NUMERIC(1,0), ngayxoa TIMESTAMP WITHOUT TIME ZONE, taikhoan VARCHAR(20), tenmay VARCHAR(20), ngayth DATE, thangkt VARCHAR(2), namkt VARCHAR(4)) WITH OIDS", trans);
                // Runs on every call, not only after creation; it needs truyendichct to exist,
                // which the step above ensures.
                PgUpdate("ALTER TABLE current.truyendichct ALTER COLUMN ngayth SET STATISTICS 10", trans);

                if (!CheckTable("cnsong"))
                    PgUpdate(" CREATE TABLE current.cnsong (mabn VARCHAR(20), makb VARCHAR(20), maba VARCHAR(20), madv VARCHAR(20), ngay TIMESTAMP WITHOUT TIME ZONE, manv VARCHAR(20), mach NUMERIC(4,0), nhietdo NUMERIC(4,1), huyetap VARCHAR(10), cannang NUMERIC(4,1), nhiptho NUMERIC(4,0), xoa NUMERIC(1,0), ngayxoa TIMESTAMP WITHOUT TIME ZONE, taikhoan VARCHAR(20), tenmay VARCHAR(20), id VARCHAR(20), chieucao NUMERIC(4,1)) WITH OIDS", trans);

                if (!CheckTable("tongket15"))
                    PgUpdate(" CREATE TABLE current.tongket15 (mabn VARCHAR(20), makb VARCHAR(20), maba VARCHAR(20), dienbien VARCHAR(1000), xetnghiem VARCHAR(1000), qtdieutri VARCHAR(1000), dgketqua VARCHAR(1000), huongdieutri VARCHAR(1000),  ngaysk TIMESTAMP WITHOUT TIME ZONE, manv VARCHAR(20), maicd VARCHAR(20), kqcdoan VARCHAR(500), maicdp VARCHAR(20), kqcdoanp VARCHAR(500), madv VARCHAR(20), buong VARCHAR(20), giuong VARCHAR(20), xoa NUMERIC(1,0), ngayxoa TIMESTAMP WITHOUT TIME ZONE, taikhoan VARCHAR(20), tenmay VARCHAR(20), id VARCHAR(20)) WITH OIDS", trans);

                // tksanbdphauthuat also gets thangkt and namkt in its definition, and no later
                // step alters it.
                if (!CheckTable("tksanbdphauthuat"))
                    PgUpdate(" CREATE TABLE current.tksanbdphauthuat(mabn VARCHAR(20), makb VARCHAR(20), maba VARCHAR(20), id VARCHAR(40), ngaypt TIMESTAMP WITHOUT TIME ZONE, mappvc VARCHAR(20), mabspt VARCHAR(20) , mabsgm VARCHAR(20), thangkt VARCHAR(2), namkt VARCHAR(4)) WITH OIDS", trans);

                // Each pair below checks by a literal table name and alters through the matching
                // clsTableName property, and the two must name the same table. For example, if
                // bnsankhoa already has thangkt but not namkt, only the namkt column is added.
                if (!CheckColumn("thangkt", "bnsankhoa", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_bnsankhoa + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "bnsankhoa", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_bnsankhoa + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "psbntaibien", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_psbntaibien + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "psbntaibien", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_psbntaibien + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "psbnbienchung", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_psbnbienchung + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "psbnbienchung", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_psbnbienchung + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "hbtsbenh", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_hbtsbenh + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "hbtsbenh", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_hbtsbenh + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "hbqtsinhtruong", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_hbqtsinhtruong + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "hbqtsinhtruong", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_hbqtsinhtruong + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "hbphukhoa", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_hbphukhoa + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "hbphukhoa", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_hbphukhoa + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "hbsankhoa", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_hbsankhoa + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "hbsankhoa", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_hbsankhoa + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "hbqtkythai", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_hbqtkythai + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "hbqtkythai", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_hbqtkythai + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "hbdichte", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_hbdichte + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "hbdichte", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_hbdichte + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "chuyenvien", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_chuyenvien + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "chuyenvien", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_chuyenvien + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "chinhdoituong", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_chinhdoituong + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "chinhdoituong", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_chinhdoituong + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "chamsoc", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_chamsoc + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "chamsoc", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_chamsoc + "  ADD COLUMN namkt VARCHAR(4)", trans);

                // cnsong was created above without these two columns, so on a new database this is
                // the step that gives it thangkt.
                if (!CheckColumn("thangkt", "cnsong", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_cnsong + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "cnsong", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_cnsong + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "hbtresosinh", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_hbtresosinh + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "hbtresosinh", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_hbtresosinh + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "hbhoisinh", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_hbhoisinh + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "hbhoisinh", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_hbhoisinh + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "hbcnsinhhoat", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_hbcnsinhhoat + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "hbcnsinhhoat", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_hbcnsinhhoat + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "kbphukhoa", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbphukhoa + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "kbphukhoa", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbphukhoa + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "kbsan", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbsan + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "kbsan", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbsan + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "kbtresosinh", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbtresosinh + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "kbtresosinh", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbtresosinh + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "kbthankinh", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbthankinh + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "kbthankinh", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbthankinh + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "kbdieuduong", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbdieuduong + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "kbdieuduong", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbdieuduong + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "kbhuyethoc", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbhuyethoc + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "kbhuyethoc", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbhuyethoc + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "bntruyenmau", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_bntruyenmau + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "bntruyenmau", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_bntruyenmau + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "kbtongquat", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbtongquat + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "kbtongquat", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbtongquat + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "kbtqmat", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbtqmat + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "kbtqmat", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbtqmat + "  ADD COLUMN namkt VARCHAR(4)", trans);

                // For kbrhm, kbtmh and kbmat, an existing column is also retyped with ALTER COLUMN
                // ... TYPE, so a column already present with another type is converted to
                // VARCHAR(2) or VARCHAR(4). These retyping statements name current.kbrhm,
                // current.kbtmh and current.kbmat literally rather than through clsTableName, and
                // they run on every call.
                if (!CheckColumn("thangkt", "kbrhm", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbrhm + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                else
                    PgUpdate("ALTER TABLE current.kbrhm  ALTER COLUMN thangkt TYPE VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "kbrhm", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbrhm + "  ADD COLUMN namkt VARCHAR(4)", trans);
                else
                    PgUpdate("ALTER TABLE current.kbrhm  ALTER COLUMN namkt TYPE VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "kbtmh", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbtmh + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                else
                    PgUpdate("ALTER TABLE current.kbtmh  ALTER COLUMN thangkt TYPE VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "kbtmh", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbtmh + "  ADD COLUMN namkt VARCHAR(4)", trans);
                else
                    PgUpdate("ALTER TABLE current.kbtmh  ALTER COLUMN namkt TYPE VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "kbmatte", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbmatte + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "kbmatte", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbmatte + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "kbmatlvn", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbmatlvn + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "kbmatlvn", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbmatlvn + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "kbmatgl", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbmatgl + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "kbmatgl", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbmatgl + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "kbmat", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbmat + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                else
                    PgUpdate("ALTER TABLE current.kbmat  ALTER COLUMN thangkt TYPE VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "kbmat", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_kbmat + "  ADD COLUMN namkt VARCHAR(4)", trans);
                else
                    PgUpdate("ALTER TABLE current.kbmat  ALTER COLUMN namkt TYPE VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "tksanbd", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_tksanbd + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "tksanbd", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_tksanbd + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "tongketba", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_tongketba + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "tongketba", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_tongketba + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "pshspa", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_pshspa + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "pshspa", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_pshspa + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "qtdieutri", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_qtdieutri + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "qtdieutri", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_qtdieutri + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "phauthuat", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_phauthuat + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "phauthuat", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_phauthuat + "  ADD COLUMN namkt VARCHAR(4)", trans);

                // ekippt gains the key columns mabn, makb and maba as well as thangkt and namkt.
                // UpdateDataCSDL later matches ekippt rows to bnnoitru on mabn and maba, so these
                // columns must exist first.
                if (!CheckColumn("mabn", "ekippt", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_ekippt + "  ADD COLUMN mabn VARCHAR(20)", trans);
                if (!CheckColumn("makb", "ekippt", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_ekippt + "  ADD COLUMN makb VARCHAR(20)", trans);
                if (!CheckColumn("maba", "ekippt", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_ekippt + "  ADD COLUMN maba VARCHAR(20)", trans);
                if (!CheckColumn("thangkt", "ekippt", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_ekippt + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "ekippt", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_ekippt + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "tainan", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_tainan + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "tainan", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_tainan + "  ADD COLUMN namkt VARCHAR(4)", trans);

                // tongket15 was created above without these columns, so on a new database these
                // steps add them.
                if (!CheckColumn("thangkt", "tongket15", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_tongket15 + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "tongket15", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_tongket15 + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "truyendich", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_truyendich + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "truyendich", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_truyendich + "  ADD COLUMN namkt VARCHAR(4)", trans);

                if (!CheckColumn("thangkt", "truyendichct", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_truyendichct + "  ADD COLUMN thangkt VARCHAR(2)", trans);
                if (!CheckColumn("namkt", "truyendichct", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_truyendichct + "  ADD COLUMN namkt VARCHAR(4)", trans);

                // bnnoitru, the table the backfill reads from, gets two further columns here,
                // madvvv and ghichu; UpdateDataCSDL does not read either of them.
                if (!CheckColumn("madvvv", "bnnoitru", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_bnnoitru + "  ADD COLUMN madvvv VARCHAR(20)", trans);
                if (!CheckColumn("ghichu", "bnnoitru", strDb))
                    PgUpdate("ALTER TABLE " + oTableName.tbl_c_bnnoitru + "  ADD COLUMN ghichu VARCHAR(250)", trans);


                // The commit happens only after every step has run, so a migration that stops
                // partway is never committed.
                trans.Commit();
                bReturn = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return bReturn;
        }

        /// <summary>
        /// Backfills thangkt and namkt on the tables UpdateCSDL extends, copying them from the
        /// bnnoitru row with the same mabn and maba. A table is updated only when CheckColumn
        /// reports both columns, so calling this before UpdateCSDL skips most tables without error.
        /// All updates share one transaction and, on any error, are rolled back together and the
        /// exception is rethrown.
        /// </summary>
        public bool UpdateDataCSDL()
        {
            bool bReturn = false;
            String strSQL = "";
            String strDb = ClsConnection.DataBase;

            try
            {
                trans = bsConn.BeginTransaction();
                // Each UPDATE has no WHERE clause, so it rewrites every row of the table. A row
                // with no matching bnnoitru row gets null in both columns, replacing any value it
                // had. If two bnnoitru rows share one mabn and maba, the scalar subquery returns
                // more than one row, PostgreSQL raises an error, and the whole backfill rolls
                // back. For example, a bnsankhoa row with mabn A and maba 1 receives thangkt and
                // namkt from the bnnoitru row keyed A and 1.
                strSQL = " UPDATE " + oTableName.tbl_c_bnsankhoa + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                // Both columns must be present; if either is missing, the statement is skipped
                // instead of failing, and that table's values stay as they were.
                if (CheckColumn("thangkt", "bnsankhoa", strDb) && CheckColumn("namkt", "bnsankhoa", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_psbntaibien + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "psbntaibien", strDb) && CheckColumn("namkt", "psbntaibien", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_psbnbienchung + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "psbnbienchung", strDb) && CheckColumn("namkt", "psbnbienchung", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_hbtsbenh + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "hbtsbenh", strDb) && CheckColumn("namkt", "hbtsbenh", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_hbqtsinhtruong + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "hbqtsinhtruong", strDb) && CheckColumn("namkt", "hbqtsinhtruong", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_hbphukhoa + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "hbphukhoa", strDb) && CheckColumn("namkt", "hbphukhoa", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_hbsankhoa + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "hbsankhoa", strDb) && CheckColumn("namkt", "hbsankhoa", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_hbqtkythai + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "hbqtkythai", strDb) && CheckColumn("namkt", "hbqtkythai", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_hbdichte + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "hbdichte", strDb) && CheckColumn("namkt", "hbdichte", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_chuyenvien + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "chuyenvien", strDb) && CheckColumn("namkt", "chuyenvien", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_chinhdoituong + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "chinhdoituong", strDb) && CheckColumn("namkt", "chinhdoituong", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_chamsoc + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "chamsoc", strDb) && CheckColumn("namkt", "chamsoc", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_cnsong + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "cnsong", strDb) && CheckColumn("namkt", "cnsong", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_hbtresosinh + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "hbtresosinh", strDb) && CheckColumn("namkt", "hbtresosinh", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_hbhoisinh + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "hbhoisinh", strDb) && CheckColumn("namkt", "hbhoisinh", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_hbcnsinhhoat + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "hbcnsinhhoat", strDb) && CheckColumn("namkt", "hbcnsinhhoat", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_kbphukhoa + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "kbphukhoa", strDb) && CheckColumn("namkt", "kbphukhoa", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_kbsan + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "kbsan", strDb) && CheckColumn("namkt", "kbsan", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_kbtresosinh + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "kbtresosinh", strDb) && CheckColumn("namkt", "kbtresosinh", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_kbthankinh + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "kbthankinh", strDb) && CheckColumn("namkt", "kbthankinh", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_kbdieuduong + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "kbdieuduong", strDb) && CheckColumn("namkt", "kbdieuduong", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_kbhuyethoc + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "kbhuyethoc", strDb) && CheckColumn("namkt", "kbhuyethoc", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_bntruyenmau + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "bntruyenmau", strDb) && CheckColumn("namkt", "bntruyenmau", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_kbtongquat + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "kbtongquat", strDb) && CheckColumn("namkt", "kbtongquat", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_kbtqmat + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "kbtqmat", strDb) && CheckColumn("namkt", "kbtqmat", strDb))
                    PgUpdate(strSQL, trans);


                // kbrhm, kbtmh and kbmat get the same backfill as the other tables; their retyping
                // in UpdateCSDL does not change which rows are updated here.
                strSQL = " UPDATE " + oTableName.tbl_c_kbrhm + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "kbrhm", strDb) && CheckColumn("namkt", "kbrhm", strDb))
                    PgUpdate(strSQL, trans);


                strSQL = " UPDATE " + oTableName.tbl_c_kbtmh + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "kbtmh", strDb) && CheckColumn("namkt", "kbtmh", strDb))
                    PgUpdate(strSQL, trans);



                strSQL = " UPDATE " + oTableName.tbl_c_kbmatte + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "kbmatte", strDb) && CheckColumn("namkt", "kbmatte", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_kbmatlvn + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "kbmatlvn", strDb) && CheckColumn("namkt", "kbmatlvn", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_kbmatgl + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "kbmatgl", strDb) && CheckColumn("namkt", "kbmatgl", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_kbmat + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "kbmat", strDb) && CheckColumn("namkt", "kbmat", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_tksanbd + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "tksanbd", strDb) && CheckColumn("namkt", "tksanbd", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_tongketba + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "tongketba", strDb) && CheckColumn("namkt", "tongketba", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_pshspa + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "pshspa", strDb) && CheckColumn("namkt", "pshspa", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_qtdieutri + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "qtdieutri", strDb) && CheckColumn("namkt", "qtdieutri", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_phauthuat + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "phauthuat", strDb) && CheckColumn("namkt", "phauthuat", strDb))
                    PgUpdate(strSQL, trans);

                // ekippt is checked only for thangkt and namkt, but the statement also reads its
                // mabn and maba, which UpdateCSDL adds to that table.
                strSQL = " UPDATE " + oTableName.tbl_c_ekippt + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "ekippt", strDb) && CheckColumn("namkt", "ekippt", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_tainan + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "tainan", strDb) && CheckColumn("namkt", "tainan", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_tongket15 + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "tongket15", strDb) && CheckColumn("namkt", "tongket15", strDb))
                    PgUpdate(strSQL, trans);

                // truyendich and truyendichct define mabn and maba in their create statements, so
                // they have the key columns that the subqueries match on.
                strSQL = " UPDATE " + oTableName.tbl_c_truyendich + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "truyendich", strDb) && CheckColumn("namkt", "truyendich", strDb))
                    PgUpdate(strSQL, trans);

                strSQL = " UPDATE " + oTableName.tbl_c_truyendichct + " a " +
                                " SET " +
                                "  thangkt = (select thangkt from current.bnnoitru b where a.mabn = b.mabn and a.maba = b.maba), " +
                                "  namkt = (select namkt from current.bnnoitru c where a.mabn = c.mabn and a.maba = c.maba)";

                if (CheckColumn("thangkt", "truyendichct", strDb) && CheckColumn("namkt", "truyendichct", strDb))
                    PgUpdate(strSQL, trans);

                // A single commit covers every backfilled table.
                trans.Commit();
                bReturn = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return bReturn;
        }

        /// <summary>
        /// Finds the active staff member whose account equals pTaiKhoan, ignoring case, together
        /// with the unit name. The unit must have khoaduoc 4 and an xoa of 0 or null. Although the
        /// join is FULL, the WHERE conditions on both nv and dv drop unmatched rows, so it behaves
        /// like an inner join. On any exception the error is shown with XMsgBox.Error and the
        /// initial empty Hashtable is returned, so callers must handle an empty result rather than
        /// an exception.
        /// </summary>
        public Hashtable getMaDV(String pTaiKhoan)
        {
            Hashtable ht = new Hashtable();
            string strSQL = "";
            try
            {

                strSQL = "";
                strSQL += " SELECT nv.taikhoan, nv.manv, nv.holot, nv.ten, nv.madv, dv.tendv ";
                strSQL += " FROM current.dmnhanvien nv ";
                strSQL += "     FULL JOIN current.dmdonvi dv ON nv.madv = dv.madv ";
                // lower() on both sides makes the account match case-insensitive; the account is
                // quoted inline after EscapeSql.
                strSQL += " WHERE lower(COALESCE(nv.taikhoan, '')) = lower('" + EscapeSql(pTaiKhoan) + "') ";
                strSQL += " AND COALESCE(dv.khoaduoc, 0) = 4 ";
                strSQL += " AND COALESCE(dv.xoa, 0) = 0 ";
                strSQL += " AND COALESCE(nv.trangthai, '') = '1' ";

                // Replaces the empty Hashtable created above with whatever GetOneRow yields.
                ht = GetOneRow(strSQL);
            }

            catch (Exception ex)
            {
                // The exception is shown to the user and not rethrown, so this method never throws
                // for a failed query.
                XMsgBox.Error("Lỗi", ex);
            }
            return ht;
        }
        /// <summary>
        /// Reads the machine configuration row for unit pMaDV, machine name pTenMayW and module
        /// pModule. The unit must match exactly, while machine name and module ignore case. It
        /// returns the columns khott, tenkhott, khottnhathuoc, tenkhottnhathuoc, tenmayw and
        /// module. On error the message is shown and an empty Hashtable is returned.
        /// </summary>
        public Hashtable getMaKhoTT(String pMaDV, String pTenMayW, String pModule)
        {
            Hashtable ht = new Hashtable();
            string strSQL = "";
            try
            {

                strSQL = "";
                // SQL keywords are case-insensitive, so the mixed-case SElECT is valid.
                strSQL += " SElECT khott, tenkhott, khottnhathuoc, tenkhottnhathuoc, tenmayw, module ";
                strSQL += " FROM current.cauhinhmay ";
                strSQL += " WHERE madv = '" + EscapeSql(pMaDV) + "' ";
                strSQL += "     AND lower(tenmayw) = lower('" + EscapeSql(pTenMayW) + "') ";
                strSQL += " AND lower(module) = lower('" + EscapeSql(pModule) + "') ";

                ht = GetOneRow(strSQL);
            }

            catch (Exception ex)
            {
                XMsgBox.Error("Lỗi", ex);
            }
            return ht;
        }

        /// <summary>
        /// Looks up a staff member by account name; unlike getMaDV, the comparison here is
        /// case-sensitive. Only active staff with duockham '1' are returned, and the account
        /// 'admin' is excluded. On error the message is shown and an empty Hashtable is returned.
        /// </summary>
        public Hashtable getBSDangNhap(String ptaikhoan)
        {
            Hashtable ht = new Hashtable();
            string strSQL = "";
            try
            {

                strSQL = "";
                // hoten joins holot and ten with a space: holot "X Y" and ten "Z" give "X Y Z". If
                // either part is null, the || operator makes hoten null.
                strSQL += " SELECT manv, holot || ' ' || ten as hoten, madv, trangthai, duockham ";
                strSQL += " FROM current.dmnhanvien ";
                strSQL += " WHERE taikhoan = '" + EscapeSql(ptaikhoan) + "' ";
                strSQL += "     AND COALESCE(duockham,'') = '1' ";
                strSQL += "     AND COALESCE(trangthai,'')  = '1' ";
                strSQL += "     AND COALESCE(taikhoan,'') != 'admin' ";

                ht = GetOneRow(strSQL);
            }

            catch (Exception ex)
            {
                XMsgBox.Error("Lỗi", ex);
            }
            return ht;
        }
        /// <summary>
        /// Uses the same columns and filters as getBSDangNhap but is keyed by manv instead of the
        /// account name. Errors are shown with XMsgBox.Error and leave the empty Hashtable as the
        /// result.
        /// </summary>
        public Hashtable getBacsi(String pmanv, String pmadv)
        {
            Hashtable ht = new Hashtable();
            string strSQL = "";
            try
            {

                strSQL = "";
                strSQL += " SELECT manv, holot || ' ' || ten as hoten, madv, trangthai, duockham ";
                strSQL += " FROM current.dmnhanvien ";
                strSQL += " WHERE manv = '" + EscapeSql(pmanv) + "' ";
                strSQL += "     AND COALESCE(duockham,'') = '1' ";
                strSQL += "     AND COALESCE(taikhoan,'') != 'admin' ";
                strSQL += "     AND COALESCE(trangthai,'')  = '1' ";

                ht = GetOneRow(strSQL);
            }

            catch (Exception ex)
            {
                XMsgBox.Error("Lỗi", ex);
            }
            return ht;
        }
        /// <summary>
        /// Returns all active, non-admin staff of one unit who have duockham '1', as a DataTable
        /// with madv bound as a parameter. It assigns the shared dt field. Only NpgsqlException
        /// yields null; other exceptions reach the caller.
        /// </summary>
        public DataTable getDSBacSi(String pmadv)
        {
            dt = new DataTable();
            string strSQL = "";
            try
            {

                strSQL = "";
                strSQL += " SELECT manv, holot || ' ' || ten as hoten, madv, trangthai, duockham ";
                strSQL += " FROM current.dmnhanvien ";
                // COALESCE on the column means an empty pmadv matches staff whose madv is null as
                // well as those whose madv is empty.
                strSQL += " WHERE COALESCE(madv,'')  = :madv ";
                strSQL += "     AND COALESCE(duockham,'') = '1' ";
                strSQL += "     AND COALESCE(taikhoan,'') != 'admin' ";
                strSQL += "     AND COALESCE(trangthai,'')  = '1' ";

                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlDbType.Varchar)).Value = pmadv;
                ad = new NpgsqlDataAdapter(cmd);
                ad.Fill(dt);
            }
            catch (NpgsqlException)
            {
                return null;
            }
            return dt;
        }
        #endregion
    }
}
