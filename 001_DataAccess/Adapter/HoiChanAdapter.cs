/*
 * Saves HoiChan entities to the PostgreSQL table current.hoichan using helpers inherited from
 * PgFunctions. Insert and Update each open a transaction on the connection taken from
 * ClsConnection.conn at construction and cast the IEntity to HoiChan. They then build three
 * parallel arrays (column names, Npgsql parameter types and entity values) and pass them to
 * PgInsert or PgUpdate. On success the transaction is committed and true is returned; an exception
 * rolls it back and is rethrown, and the transaction is disposed either way. The transaction,
 * entity, table name and arrays are instance members, so each call overwrites what the previous
 * call left there.
 */
using DataAccess.Entity;
using Npgsql;
using System;
using DataAccess;

namespace DataAccess.Adapter
{
    #region [Using]

    using LibraryApp;

    #endregion

    /// <summary>
    /// The Class HoiChanAdapter.
    /// </summary>
    public class HoiChanAdapter : PgFunctions, IAdapter
    {

        #region [Fields]

        /// <summary>
        /// Transaction for the current Insert or Update call. Each call replaces it with a new one
        /// from bsConn, and the finally block disposes it before the call returns.
        /// </summary>
        private NpgsqlTransaction trans;
        private NpgsqlDataAdapter da;
        private System.Data.DataTable dt;
        private NpgsqlCommand cmd;
        /// <summary>
        /// The entity being written, cast from the IEntity argument. Its properties supply the
        /// value array, and each call overwrites it.
        /// </summary>
        private DataAccess.Entity.HoiChan hoichan;

        #endregion

        #region [Constructor]

        /// <summary>
        /// An adapter can write only after construction, because the constructor sets the
        /// connection that both methods open transactions on.
        /// </summary>
        public HoiChanAdapter()
        {
            // bsConn is not declared in this class, so it is inherited. It is set from the static
            // ClsConnection.conn, so the adapter uses that connection rather than opening one of
            // its own.
            bsConn = ClsConnection.conn;
        }

        #endregion

        #region [IAdapter]

        /// <summary>
        /// Insert a new "hoichan" into system.
        /// </summary>
        /// <param name="entity">HoiChan entity.</param>
        /// <returns>Return true if insert success, otherwise return false.</returns>
        public bool Insert(IEntity entity)
        {
            // The method returns true on success and otherwise throws. No path returns this
            // initial false.
            bool result = false;
            try
            {
                // The transaction starts before the cast and the array building. A wrong entity
                // type therefore fails inside the try block and goes through the rollback path.
                trans = bsConn.BeginTransaction();
                // A direct cast, so an IEntity that is not a HoiChan throws InvalidCastException
                // here. That exception then goes to the catch block.
                hoichan = (DataAccess.Entity.HoiChan)entity;
                // TableName is an inherited member, and PgInsert receives this schema-qualified
                // name.
                TableName = "current.hoichan";
                // Column names in the order shared with arrType and the value array. All three
                // have 59 entries, and entry i of each describes the same column. A column added,
                // removed or moved in one array must change the same way in the other two.
                arrField = new string[] { 
                    "id", "mabn", "maba", "makb", "ngay", "buong", "giuong", "mact", "matk", "dienbien", 
                    "ketluan", "huongdt", "ghichu", "thangkt", "namkt", "noitru", "madv", "taikhoan", "tenmay",
                    "maicd", "kqcdoan", "maicdp", "kqcdoanp", "hoptai", "ychoichan", "tiensu", "tinhtrang",
                    "chandoantd", "nguyennhan", "chamsoc", "mabs", "tdhoichan", "huongdt2", "loaihc", "xoa",
                    "para", "dusanh", "sanphu", "huyetap", "mach", "nhietdo", "nhiptho", "vongbung", "becaotc",
                    "timthai", "cotucung", "cotucungtxt", "kinhchot", "tim", "phoi", "bung", "niem", "amdao", 
                    "thantucung", "phanphutrai", "phanphuphai", "tuicung", "sieuam", "clskhac"
                };
                // Parameter types matched to arrField by index. For example, index 4 is "ngay"
                // with Timestamp and index 15 is "noitru" with Integer. The types are not always
                // the ones the names suggest, because "thangkt" and "namkt" are Varchar, so any
                // change must follow the table's real column types.
                arrType = new NpgsqlTypes.NpgsqlDbType[] { 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Timestamp,
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar,
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar,
                    NpgsqlTypes.NpgsqlDbType.Integer, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar,
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar,
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Integer, 
                    NpgsqlTypes.NpgsqlDbType.Integer, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Date, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Integer, 
                    NpgsqlTypes.NpgsqlDbType.Numeric,
                    NpgsqlTypes.NpgsqlDbType.Numeric, 
                    NpgsqlTypes.NpgsqlDbType.Numeric, 
                    NpgsqlTypes.NpgsqlDbType.Numeric, 
                    NpgsqlTypes.NpgsqlDbType.Numeric, 
                    NpgsqlTypes.NpgsqlDbType.Numeric, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Date, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar,
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar,
                };
                // Entity values in the same order as arrField. Index 0 is hoichan.Id for "id", and
                // index 58 is hoichan.Clskhac for "clskhac". The array holds objects, so each
                // value is passed boxed with the type arrType gives at its position.
                object[] o = { 
                     hoichan.Id,hoichan.Mabn,hoichan.Maba,hoichan.Makb,hoichan.Ngay,hoichan.Buong,hoichan.Giuong,
                     hoichan.Mact,hoichan.Matk,hoichan.Dienbien,hoichan.Ketluan,hoichan.Huongdt,hoichan.Ghichu,
                     hoichan.Thangkt,hoichan.Namkt,hoichan.Noitru,hoichan.Madv,hoichan.Taikhoan,hoichan.Tenmay,
                     hoichan.Maicd,hoichan.Kqcdoan,hoichan.Maicdp,hoichan.Kqcdoanp,hoichan.Hoptai,hoichan.Ychoichan,
                     hoichan.Tiensu,hoichan.Tinhtrang,hoichan.Chandoantd,hoichan.Nguyennhan,hoichan.Chamsoc,
                     hoichan.Mabs,hoichan.Tdhoichan,hoichan.Huongdt2,hoichan.Loaihc,hoichan.Xoa,
                     hoichan.Para,hoichan.Dusanh,hoichan.Sanphu,hoichan.Huyetap,hoichan.Mach,
                     hoichan.Nhietdo,hoichan.Nhiptho,hoichan.Vongbung,hoichan.Becaotc,hoichan.Timthai,
                     hoichan.Cotucung,hoichan.Cotucungtxt,hoichan.Kinhchot,hoichan.Tim,hoichan.Phoi,
                     hoichan.Bung,hoichan.Niem,hoichan.Amdao,hoichan.Thantucung,hoichan.Phanphutrai,
                     hoichan.Phanphuphai,hoichan.Tuicung,hoichan.Sieuam,hoichan.Clskhac
                };
                // The transaction is passed in so the insert belongs to it and takes effect only
                // when the next line commits.
                PgInsert(TableName, arrField, arrType, o, trans);
                // The commit comes after PgInsert returns, so any exception thrown while inserting
                // skips it and reaches the rollback.
                trans.Commit();
                result = true;
            }
            catch (Exception ex)
            {
                // Undoes any partial write before the exception is passed on. The caller then sees
                // the exception, never a false result.
                trans.Rollback();
                throw ex;
            }
            finally
            {
                // Disposes the transaction on both paths. A later call to either method creates a
                // new one, so this one is never reused.
                trans.Dispose();
            }
            return result;
        }


        /// <summary>
        /// Writes every column of an existing current.hoichan row from a HoiChan entity, keyed by
        /// id. Its transaction and error handling are the same as in Insert: it commits and returns
        /// true, or it rolls back and rethrows.
        /// </summary>
        public bool Update(IEntity entity)
        {
            bool result = false;
            try
            {
                // As in Insert, the transaction begins before the cast, so a failed cast also
                // takes the rollback path.
                trans = bsConn.BeginTransaction();
                hoichan = (DataAccess.Entity.HoiChan)entity;
                TableName = "current.hoichan";
                // Must stay identical in content and order to the list in Insert. Both methods
                // read the entity through the same index pairing.
                arrField = new string[] { 
                    "id", "mabn", "maba", "makb", "ngay", "buong", "giuong", "mact", "matk", "dienbien", 
                    "ketluan", "huongdt", "ghichu", "thangkt", "namkt", "noitru", "madv", "taikhoan", "tenmay",
                    "maicd", "kqcdoan", "maicdp", "kqcdoanp", "hoptai", "ychoichan", "tiensu", "tinhtrang",
                    "chandoantd", "nguyennhan", "chamsoc", "mabs", "tdhoichan", "huongdt2", "loaihc", "xoa",
                    "para", "dusanh", "sanphu", "huyetap", "mach", "nhietdo", "nhiptho", "vongbung", "becaotc",
                    "timthai", "cotucung", "cotucungtxt", "kinhchot", "tim", "phoi", "bung", "niem", "amdao", 
                    "thantucung", "phanphutrai", "phanphuphai", "tuicung", "sieuam", "clskhac"
                };
                // Names "id" as the key column for PgUpdate. "id" is also the first entry of
                // arrField, so its value hoichan.Id is at index 0 of the value array.
                string[] pk = { "id" };
                // Same 59 types in the same order as in Insert. A type change to one method's
                // array needs the same change in the other.
                arrType = new NpgsqlTypes.NpgsqlDbType[] { 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Timestamp,
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar,
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar,
                    NpgsqlTypes.NpgsqlDbType.Integer, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar,
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar,
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Integer, 
                    NpgsqlTypes.NpgsqlDbType.Integer, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Date, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Integer, 
                    NpgsqlTypes.NpgsqlDbType.Numeric,
                    NpgsqlTypes.NpgsqlDbType.Numeric, 
                    NpgsqlTypes.NpgsqlDbType.Numeric, 
                    NpgsqlTypes.NpgsqlDbType.Numeric, 
                    NpgsqlTypes.NpgsqlDbType.Numeric, 
                    NpgsqlTypes.NpgsqlDbType.Numeric, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Date, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar,
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar,
                };
                // Same value order as in Insert. PgUpdate pairs these values with arrField and
                // arrType by index.
                object[] o = { 
                     hoichan.Id,hoichan.Mabn,hoichan.Maba,hoichan.Makb,hoichan.Ngay,hoichan.Buong,hoichan.Giuong,
                     hoichan.Mact,hoichan.Matk,hoichan.Dienbien,hoichan.Ketluan,hoichan.Huongdt,hoichan.Ghichu,
                     hoichan.Thangkt,hoichan.Namkt,hoichan.Noitru,hoichan.Madv,hoichan.Taikhoan,hoichan.Tenmay,
                     hoichan.Maicd,hoichan.Kqcdoan,hoichan.Maicdp,hoichan.Kqcdoanp,hoichan.Hoptai,hoichan.Ychoichan,
                     hoichan.Tiensu,hoichan.Tinhtrang,hoichan.Chandoantd,hoichan.Nguyennhan,hoichan.Chamsoc,
                     hoichan.Mabs,hoichan.Tdhoichan,hoichan.Huongdt2,hoichan.Loaihc,hoichan.Xoa,
                     hoichan.Para,hoichan.Dusanh,hoichan.Sanphu,hoichan.Huyetap,hoichan.Mach,
                     hoichan.Nhietdo,hoichan.Nhiptho,hoichan.Vongbung,hoichan.Becaotc,hoichan.Timthai,
                     hoichan.Cotucung,hoichan.Cotucungtxt,hoichan.Kinhchot,hoichan.Tim,hoichan.Phoi,
                     hoichan.Bung,hoichan.Niem,hoichan.Amdao,hoichan.Thantucung,hoichan.Phanphutrai,
                     hoichan.Phanphuphai,hoichan.Tuicung,hoichan.Sieuam,hoichan.Clskhac
                };
                // The key, columns, types, values and transaction go to the inherited PgUpdate.
                // This class contains no SQL text.
                PgUpdate(TableName, pk, arrField, arrType, o, trans);
                // As in Insert, the commit comes only after PgUpdate returns without throwing.
                trans.Commit();
                result = true;
            }
            catch (Exception ex)
            {
                // Rolls back the update and rethrows, so a failed update never leaves a committed
                // partial change made through this transaction.
                trans.Rollback();
                throw ex;
            }
            finally
            {
                // Releases this call's transaction on both the success and the failure path.
                trans.Dispose();
            }
            return result;
        }

        #endregion

    }
}
