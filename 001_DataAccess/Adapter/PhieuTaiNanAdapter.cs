/*
 * Loads and saves a tbl_c_phieutainan record keyed by mabn, makb and maba. Loading runs one
 * parameterized SELECT and returns the first matching row. Saving replaces the record inside a
 * transaction: it deletes any rows with the same three keys, then inserts the entity's twelve
 * values. It commits only after both steps succeed, so a failed insert also undoes the delete. The
 * command, adapter, table and entity fields are reassigned by each call and are not relied on
 * between calls.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DataAccess.Entity;
using Npgsql;
using NpgsqlTypes;
using DataAccess.Adapter;

namespace DataAccess.Adapter
{
    public class PhieuTaiNanAdapter : PgFunctions
    {
        NpgsqlTransaction trans;
        NpgsqlDataAdapter da;
        DataTable dt;
        NpgsqlCommand cmd;
        PhieuTaiNan phieutainan;
        /// <summary>
        /// Supplies the table names used in the SQL, so the queries follow whatever names it holds.
        /// </summary>
        private clsTableName ClsTableName = new clsTableName();

        public PhieuTaiNanAdapter()
        {
            bsConn = LibraryApp.ClsConnection.conn;
        }

        #region Load data
        public DataRow GetPhieuTaiNan(string pMaBn, string pMaKb, string pMaBa)
        {
            dt = new DataTable();
            try
            {
                string strSql = " select tn.mabn, tn.makb, tn.maba, nghenghiep, diadiem, bophan, nguyennhan, dienbien, xutri, ngaylap ";
                strSql += " from " + ClsTableName.tbl_c_phieutainan + " as tn";
                // The left joins keep the record even when no psdangky or dmbenhnhan row matches.
                // More than one psdangky match would repeat the record, and only the first copy is
                // returned below.
                strSql += " left join " + ClsTableName.tbl_c_psdangky + " as ps ON tn.mabn = ps.mabn and tn.makb = ps.makb";
                strSql += " left join " + ClsTableName.tbl_dmbenhnhan + " as bn ON tn.mabn = bn.mabn";
                strSql += " where tn.mabn=:mabn and tn.makb=:makb and tn.maba=:maba";

                cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKb;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaBa;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                // Returns null rather than throwing when no record exists, so callers must test
                // for null.
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
                return null;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
        }
        #endregion

        #region Insert data
        /// <summary>
        /// Hàm thêm mới phiếu tai nạn
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool InsPhieuTaiNan(IEntity entity)
        {
            bool result = false;

            try
            {
                // The transaction is opened before the cast below, so a wrong entity type is also
                // caught and rolled back.
                trans = bsConn.BeginTransaction();
                phieutainan = (PhieuTaiNan)entity;

                // Bắt đầu xóa hết dữ liệu trước khi thêm mới
                object[] objDelkeys = new object[3]{
                    phieutainan.Mabn,
                    phieutainan.Maba,
                    phieutainan.Makb};
                // The delete column names, types and values are matched by index, so their order
                // must stay the same across all three arrays.
                string[] colDelkeys = new string[3]{"mabn", "maba", "makb"};
                NpgsqlDbType[] tyDelkeys = new NpgsqlDbType[3]{
                    NpgsqlDbType.Varchar, 
                    NpgsqlDbType.Varchar, 
                    NpgsqlDbType.Varchar};
                // Deleting first turns the save into an overwrite: any earlier rows with these
                // keys are removed and replaced by the single new row.
                PgDelete(ClsTableName.tbl_c_phieutainan, colDelkeys, tyDelkeys, objDelkeys, trans);

                // Đưa dữ liệu insert vào strkeys theo trình tự phải đúng
                arrField = new string[] { "mabn", "makb", "maba", "nghenghiep", "diadiem", "bophan",
                                          "nguyennhan", "dienbien", "xutri", "thangkt", "namkt", "ngaylap" };
                // These twelve types line up by index with the twelve field names above and the
                // twelve values below. The six codes go in as Numeric, thangkt and namkt as
                // Varchar, and ngaylap as Date.
                arrType = new NpgsqlDbType[] { 
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Date};
                object[] arrObj = new object[] {
                phieutainan.Mabn,
                phieutainan.Makb,
                phieutainan.Maba,
                phieutainan.Nghenghiep,
                phieutainan.Diadiem,
                phieutainan.Bophan,
                phieutainan.Nguyennhan,
                phieutainan.Dienbien,
                phieutainan.Xutri,
                phieutainan.Thangkt,
                phieutainan.Namkt,
                phieutainan.Ngaylap};
                PgInsert(arrField, arrType, ClsTableName.tbl_c_phieutainan, arrObj, trans);

                // Commit happens only after both the delete and the insert succeed. The method
                // never returns false, because any failure throws instead.
                trans.Commit();
                result = true;
            }
            catch (Exception ex)
            {
                // Rolling back also undoes the delete, so the earlier record survives a failed
                // insert.
                trans.Rollback();
                throw ex;
            }
            return result;
        }

        #endregion



    }
}
