/*
 * Builds PostgreSQL query text for service and nutrition orders, runs reads through the inherited
 * GetTable, and runs writes on the connection taken in the constructor. Report methods summarise
 * chidinhcls rows by date range or by accounting month and year. Catalog methods read item and
 * unit lists, and UpdateNuTrition rewrites the nutrition item table from a DataTable. The listing,
 * detail and update methods combine chidinhcls rows (tam = 1) with chidinhnutrition rows (tam = 0)
 * using UNION, and apply the same filters. The update stamps dath, soth and a date, which GetSoTH,
 * GetSoTH_One and GetNuTritionChiTiet read back, while UpdateMoKhoaDV clears dath again. In every
 * method that takes pMaDV, the value "00" drops the madv filter.
 */
using System;
using System.Data;
using System.Linq;
using DataAccess;
using Npgsql;
using NpgsqlTypes;
using System.Data.Common;
using LibraryApp;

namespace DataAccess.Adapter
{
    /// <summary>
    /// Relies on PgFunctions for bsConn, GetTable, PgDelete, PgInsert and the arrField/arrType
    /// fields. This class only assembles SQL text, binds the few typed parameters and orders the
    /// calls.
    /// </summary>
    public class DinhDuongApdapter : PgFunctions
    {
        /// <summary>
        /// Holds the transaction of the write in progress in UpdateNuTrition or
        /// UpdateChiDinhNuTrition. Each call replaces it, so two writes overlapping on one instance
        /// would share and overwrite this handle.
        /// </summary>
        private NpgsqlTransaction trans;
        /// <summary>
        /// Supplies the table names tbl_dmcls, tbl_dmnutrition and tbl_dmdonvi, and the kho list
        /// used in GetDmCLS. The other queries name their current.* tables directly in the text.
        /// </summary>
        private clsTableName objclsTableName = new clsTableName();
        /// <summary>
        /// The adapter keeps no state of its own beyond the two fields above, so building one only
        /// binds it to the shared connection.
        /// </summary>
        public DinhDuongApdapter()
        {
            // Every command and transaction in this class runs on this shared connection. Nothing
            // in the class opens, closes or disposes it.
            this.bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Doubles every single quote so that a value can sit between quotes in SQL text. For
        /// example, ab'c becomes ab''c and the query reads 'ab''c'. It escapes only values that the
        /// code itself wraps in quotes. Values appended after IN are passed through without
        /// escaping.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            // A null input returns null. C# concatenation adds nothing for null, so the SQL
            // literal ends up as two adjacent quotes.
            return value == null ? null : value.Replace("'", "''");
        }

        #region BaoCao
        /// <summary>
        /// Lists each chidinhcls row with chiphint = 1 and dath = 1 whose dmcls item has kho 'DV'
        /// and whose ngaykcb falls between the bounds. The bounds are inclusive, and patient name,
        /// unit, room and item names are joined in. If pMaDV is "00", all units are kept; otherwise
        /// only that madv is kept.
        /// </summary>
        public DataTable GetTongHopDD(int pTuNgay, int pDenNgay,string pMaDV)
        {
            string strSql = "";
            DataTable dt = new DataTable();
            try
            {
                strSql += " SELECT bn.mabn, ls.maba, bn.holot || ' ' || bn.ten as hoten, bn.ngaysinh, ls.madv, dv.tendv, ";
                strSql += " ls.maphong, ph.tenphong, ls.sogiuong, ls.macls, cls.tencls, ls.soluong, ls.ngaykcb ";
                strSql += " FROM current.chidinhcls ls ";
                strSql += " LEFT JOIN current.bnnoitru nt ON ls.mabn = nt.mabn AND ls.maba = nt.maba ";
                strSql += " LEFT JOIN current.dmbenhnhan bn ON ls.mabn = bn.mabn ";
                strSql += " LEFT JOIN current.dmdonvi dv ON ls.madv = dv.madv ";
                strSql += " LEFT JOIN current.dmphong ph ON ls.maphong = ph.maphong ";
                strSql += " LEFT JOIN current.dmcls cls ON ls.macls = cls.macls ";
                // COALESCE turns a null flag into 0, so rows with null chiphint or dath are left
                // out rather than matched.
                strSql += " WHERE COALESCE(ls.chiphint,0) = 1 ";
                strSql += " AND COALESCE(ls.dath,0) = 1 ";
                // dmcls is LEFT JOINed but filtered here on kho. A row with no dmcls match has a
                // null kho and fails the test, so this join behaves like an inner join.
                strSql += " AND cls.kho = 'DV' ";
                // ngaykcb is formatted as yyyyMMdd and cast to a number, so pTuNgay and pDenNgay
                // must be eight-digit integers in the same form. Numeric order equals calendar
                // order because year digits come before month and day. To select a single day,
                // pass the same number as both bounds.
                strSql += " AND to_char(ls.ngaykcb,'yyyyMMdd')::numeric BETWEEN " + pTuNgay.ToString() + " AND " + pDenNgay.ToString();
                if (pMaDV != "00")
                    strSql += " AND ls.madv = '" + EscapeLiteral(pMaDV) + "' ";
            }
            catch (Exception err)
            {
                throw err;
            }
            // The try above wraps only the string building. GetTable runs outside it, so a
            // database error reaches the caller directly and is not shown in a message box.
            dt = this.GetTable(strSql);
            return dt;

        }
        /// <summary>
        /// Returns the same rows and columns as GetTongHopDD, selected by thangkt and namkt instead
        /// of a date range. It applies no unit filter and orders by maba.
        /// </summary>
        public DataTable GetTongHopQuyNam(string pQuy,string pNam)
        {
            string strSql = "";
            DataTable dt = new DataTable();
            try
            {
                strSql += " SELECT bn.mabn, ls.maba, bn.holot || ' ' || bn.ten as hoten, bn.ngaysinh, ls.madv, dv.tendv, ";
                strSql += " ls.maphong, ph.tenphong, ls.sogiuong, ls.macls, cls.tencls, ls.soluong, ls.ngaykcb ";
                strSql += " FROM current.chidinhcls ls ";
                strSql += " LEFT JOIN current.bnnoitru nt ON ls.mabn = nt.mabn AND ls.maba = nt.maba ";
                strSql += " LEFT JOIN current.dmbenhnhan bn ON ls.mabn = bn.mabn ";
                strSql += " LEFT JOIN current.dmdonvi dv ON ls.madv = dv.madv ";
                strSql += " LEFT JOIN current.dmphong ph ON ls.maphong = ph.maphong ";
                strSql += " LEFT JOIN current.dmcls cls ON ls.macls = cls.macls ";
                strSql += " WHERE COALESCE(ls.chiphint,0) = 1 ";
                strSql += " AND COALESCE(ls.dath,0) = 1 ";
                strSql += " AND cls.kho = 'DV' ";
                // pQuy and pNam are appended after IN without quotes or escaping, so each must
                // already be a parenthesised SQL list. For example, a quarter of three months is
                // passed as ('01','02','03'), and the year list follows the same form.
                strSql += " AND ls.thangkt IN " + pQuy;
                strSql += " AND ls.namkt IN " + pNam;
                strSql += " ORDER BY ls.maba ";
            }
            catch (Exception err)
            {
                throw err;
            }
            dt = this.GetTable(strSql);
            return dt;

        }
        /// <summary>
        /// Totals soluong per item code, name and unit over the inclusive yyyyMMdd range. It uses
        /// the same chiphint, dath and kho 'DV' filters as GetTongHopDD and has no unit filter. If
        /// two orders of one item have soluong 2 and 3, the result is a single row with 5.
        /// </summary>
        public DataTable GetTongHo(int pTuNgay, int pDenNgay)
        {
            string strSql = "";
            DataTable dt = new DataTable();
            try
            {
                strSql += " SELECT ls.macls, cls.tencls, cls.dvt, SUM(ls.soluong) as soluong ";
                strSql += " FROM current.chidinhcls ls ";
                strSql += " LEFT JOIN current.bnnoitru nt ON ls.mabn = nt.mabn AND ls.maba = nt.maba ";
                strSql += " LEFT JOIN current.dmbenhnhan bn ON ls.mabn = bn.mabn ";
                strSql += " LEFT JOIN current.dmdonvi dv ON ls.madv = dv.madv ";
                strSql += " LEFT JOIN current.dmphong ph ON ls.maphong = ph.maphong ";
                strSql += " LEFT JOIN current.dmcls cls ON ls.macls = cls.macls ";
                strSql += " WHERE COALESCE(ls.chiphint,0) = 1 ";
                strSql += " AND COALESCE(ls.dath,0) = 1 ";
                strSql += " AND cls.kho = 'DV' ";
                strSql += " AND to_char(ls.ngaykcb,'yyyyMMdd')::numeric BETWEEN " + pTuNgay.ToString() + " AND " + pDenNgay.ToString();
                strSql += " GROUP BY ls.macls, cls.tencls, cls.dvt ";
            }
            catch (Exception err)
            {
                throw err;
            }
            dt = this.GetTable(strSql);
            return dt;

        }
        /// <summary>
        /// Quarter-and-year counterpart of GetTongHo. pQuy and pNam follow the same parenthesised
        /// IN-list rule as GetTongHopQuyNam.
        /// </summary>
        public DataTable GetTongHoQuyNam(string pQuy, string pNam)
        {
            string strSql = "";
            DataTable dt = new DataTable();
            try
            {
                strSql += " SELECT ls.macls, cls.tencls, cls.dvt, SUM(ls.soluong) as soluong ";
                strSql += " FROM current.chidinhcls ls ";
                strSql += " LEFT JOIN current.bnnoitru nt ON ls.mabn = nt.mabn AND ls.maba = nt.maba ";
                strSql += " LEFT JOIN current.dmbenhnhan bn ON ls.mabn = bn.mabn ";
                strSql += " LEFT JOIN current.dmdonvi dv ON ls.madv = dv.madv ";
                strSql += " LEFT JOIN current.dmphong ph ON ls.maphong = ph.maphong ";
                strSql += " LEFT JOIN current.dmcls cls ON ls.macls = cls.macls ";
                strSql += " WHERE COALESCE(ls.chiphint,0) = 1 ";
                strSql += " AND COALESCE(ls.dath,0) = 1 ";
                strSql += " AND cls.kho = 'DV' ";
                strSql += " AND ls.thangkt IN " + pQuy;
                strSql += " AND ls.namkt IN " + pNam;
                strSql += " GROUP BY ls.macls, cls.tencls, cls.dvt ";
            }
            catch (Exception err)
            {
                throw err;
            }
            dt = this.GetTable(strSql);
            return dt;

        }

        #endregion

        /// <summary>
        /// Reads catalog items that are in use (sudung = 1) and have chiphint = 1. Each item's kho
        /// must be in objclsTableName.kho, and it must have no macha (null or empty counts as
        /// none). Results are ordered by macls. Any error is rethrown to the caller.
        /// </summary>
        public DataTable GetDmCLS()
        {
            DataTable dt = new DataTable();
            try
            {
                // objclsTableName.kho is appended right after IN, so it must hold a parenthesised
                // SQL list. COALESCE(macha,'') = '' keeps only top-level items.
                string strSql = " SELECT macls, macha, tencls, dvt, bhyt, giabh, giadan,  giadv, giausd, stt, mau, mabl, maloai, kho, trisobt,  ketqua, min, max, gioitinh, laybo, sttxn, ktcao, slmau, giavon, sudung, ldanh, pttraituyen, type, mienphi, macls2, dongy, maloaipt" +
                                " FROM " + objclsTableName.tbl_dmcls + 
                                " WHERE COALESCE(sudung,0) = 1" +
                                " AND COALESCE(chiphint,0) = 1" +
                                "   AND kho IN " + objclsTableName.kho +
                                "   AND COALESCE(macha,'') = '' " + 
                                " ORDER BY macls ";
                dt = GetTable(strSql);
            }
            catch (Exception err)
            {
                throw err;
            }
            return dt;
        }
        /// <summary>
        /// Reads every row of the nutrition item table, with the same 32-column list as GetDmCLS
        /// and no filter. The table must have all of these columns or the query fails.
        /// </summary>
        public DataTable GetDmCLSChon()
        {
            DataTable dt = new DataTable();
            try
            {
                string strSql = " SELECT macls, macha, tencls, dvt, bhyt, giabh, giadan,  giadv, giausd, stt, mau, mabl, maloai, kho, trisobt,  ketqua, min, max, gioitinh, laybo, sttxn, ktcao, slmau, giavon, sudung, ldanh, pttraituyen, type, mienphi, macls2, dongy, maloaipt " +
                                " FROM " + objclsTableName.tbl_dmnutrition + " ORDER BY macls ";

                dt = GetTable(strSql);
            }
            catch (Exception err)
            {
                throw err;
            }
            return dt;
        }
        /// <summary>
        /// Replaces the contents of the nutrition item table from pTable inside one transaction. It
        /// calls PgDelete on the table, then calls PgInsert once for each row with six columns. It
        /// returns true only after Commit. On any exception it rolls back, shows the message and
        /// returns false. If pTable is empty, only the PgDelete call runs.
        /// </summary>
        public bool UpdateNuTrition(DataTable pTable)
        {
            bool ret = false;
            // BeginTransaction runs before the try. If it throws, the exception goes to the caller
            // instead of the message box, and no rollback is attempted.
            trans = bsConn.BeginTransaction();
            try
            {
                // PgInsert reads the inherited arrField and arrType arrays by position. The n-th
                // name, type and value must line up: three Varchar text columns followed by three
                // Numeric price columns.
                arrField = new string[]
                                        {
                                            "macls","tencls","dvt",
                                            "giabh","giadan","giadv"
                                        };

                arrType = new NpgsqlDbType[]
                                        {
                                            NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,
                                            NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric
                                        };

                // Runs inside the same transaction as the inserts. If any later insert fails, the
                // rollback restores what this call changed.
                PgDelete(objclsTableName.tbl_dmnutrition, trans);
                foreach (DataRow dtrow in pTable.Rows)
                {
                    // Values are taken from pTable by column name, in arrField order. If a column
                    // is missing from pTable, the indexer throws and the whole batch is rolled
                    // back.
                    PgInsert(arrField, arrType, objclsTableName.tbl_dmnutrition,
                         new object[]{
                             dtrow["macls"],dtrow["tencls"],dtrow["dvt"],
                             dtrow["giabh"],dtrow["giadan"],dtrow["giadv"]
                         }, trans);
                }

                // Commit runs only after every row has been inserted, so callers see either all
                // new rows or the previous state.
                trans.Commit();
                ret = true;

            }
            catch (Exception ex)
            {
                trans.Rollback();
                MsgBoxAdv.Error(ex.ToString());
            }
            return ret;

        }
        /// <summary>
        /// Lists units whose dieutri text is '1', with loaidv = 1 and khoaduoc = 4, ordered by
        /// madv. On error it shows the message and returns an empty table.
        /// </summary>
        public DataTable GetDmDonVi()
        {
            DataTable dt = new DataTable();
            try
            {
                // tendv is rebuilt as the bracketed code, two spaces and the name. For example,
                // madv K01 with tendv Noi gives "[K01]  Noi", so callers that display tendv show
                // the code as well.
                string strSQL = " select madv, '['||madv||']  '||tendv as tendv    from " + objclsTableName.tbl_dmdonvi + 
                                "   where COALESCE(dieutri,'') = '1'" +
                                "        AND loaidv= 1" +
                                "        AND khoaduoc= 4" +
                                "    order by madv ";
                dt = base.GetTable(strSQL);
            }
            catch (Exception err)
            {
                MsgBoxAdv.Error(err.ToString());
            }
            return dt;
        }
        /// <summary>
        /// Returns order groups for one accounting month and year from two sources joined by UNION.
        /// The first is non-deleted inpatient chidinhcls rows whose item is in dmnutrition, with
        /// patient name and tam = 1. The second is non-deleted chidinhnutrition rows with staff
        /// name and tam = 0. On error it shows the message and returns an empty table.
        /// </summary>
        public DataTable GetChiDinhNuTrition(string pMaDV, string pThangKT,string pNamKT)
        {
            DataTable dt = new DataTable();
            try
            {
                string strSql = "";
                // The two branches are the same except for the madv conditions in each half. UNION
                // needs both halves to keep the same column count and order, so any change to the
                // select list must be made in all four halves.
                if (pMaDV == "00")
                {
                    strSql = " SELECT * FROM ( ";
                    strSql += " select cls.macls, dd.tencls, cls.mabn, cls.maba, ";
                    strSql += "   bn.holot, bn.ten, cls.madt, cls.ngaycd, COALESCE(cls.dath,0) as dath, ";
                    // chon is a boolean copy of dath, so a row already stamped done comes back
                    // pre-selected.
                    strSql += "   CASE WHEN COALESCE(cls.dath,0) = 1 THEN true ELSE false END as chon, cls.madv, ";
                    strSql += "   to_char(cls.ngaykcb,'dd/MM/yyyy') as ngaycd2, cls.soth, cls.ngayxoa, 1 as tam, ";
                    // soluong is summed over rows that share every GROUP BY column. ngaykcb is
                    // grouped but appears only through ngaycd2. For example, two orders of one
                    // item for a patient on the same ngaycd, with 2 and 3, give one row with 5.
                    strSql += "   sum(cls.soluong) as soluong ";
                    strSql += "   from current.dmnutrition dd, ";
                    strSql += "       current.chidinhcls cls, ";
                    strSql += "       current.dmbenhnhan bn ";
                    strSql += "   where dd.macls = cls.macls ";
                    strSql += "       AND bn.mabn = cls.mabn ";
                    strSql += "       AND COALESCE(cls.xoa,0) = 0 ";
                    strSql += "       AND COALESCE(cls.noitru,0) = 1 ";
                    strSql += "       AND cls.thangkt = '" + EscapeLiteral(pThangKT) + "'";
                    strSql += "       AND cls.namkt = '" + EscapeLiteral(pNamKT) + "'";
                    strSql += "   GROUP BY cls.macls, dd.tencls, cls.mabn, cls.maba, ";
                    strSql += "   bn.holot, bn.ten, cls.madt, cls.ngaycd, cls.ngaykcb, cls.soth, cls.ngayxoa, cls.dath, cls.madv ";
                    strSql += " UNION  ";
                    // For staff orders, manv fills both the mabn and maba columns, madt is an
                    // empty string, and ngayth is returned under the name ngayxoa. This keeps the
                    // row shape equal to the first half. It is also why the detail and update
                    // methods match chidinhnutrition.manv against the maba list.
                    strSql += " SELECT nt.macls, cls.tencls, nt.manv as mabn, nt.manv as maba, ";
                    strSql += "       nv.holot, nv.ten, '' as madt, nt.ngaycd, COALESCE(nt.dath,0) as dath, ";
                    strSql += "       CASE WHEN COALESCE(nt.dath,0) = 1 THEN true ELSE false END as chon, nt.madv, ";
                    strSql += "       to_char(nt.ngaycd,'dd/MM/yyyy') as ngaycd2, nt.soth, nt.ngayth as ngayxoa, 0 as tam , ";
                    strSql += "       sum(nt.soluong) as soluong ";
                    strSql += "    FROM current.chidinhnutrition nt, ";
                    strSql += "         current.dmcls cls, ";
                    strSql += "         current.dmnhanvien nv ";
                    strSql += "    WHERE nt.macls = cls.macls  ";
                    strSql += "       AND nt.manv = nv.manv ";
                    strSql += "       AND COALESCE(nt.xoa,0) = 0 ";
                    strSql += "       AND nt.thangkt = '" + EscapeLiteral(pThangKT) + "'";
                    strSql += "       AND nt.namkt = '" + EscapeLiteral(pNamKT) + "'";
                    strSql += "    GROUP BY nt.macls, cls.tencls, nt.manv , ";
                    strSql += "       nv.holot, nv.ten, nt.ngaycd, nt.dath, nt.madv, nt.soth, nt.ngayth ";
                    strSql += " ) as tam ";
                    strSql += " ORDER BY ngaycd2 ";
                }
                else
                {
                    strSql = " SELECT * FROM ( ";
                    strSql += " select cls.macls, dd.tencls, cls.mabn, cls.maba, ";
                    strSql += "   bn.holot, bn.ten, cls.madt, cls.ngaycd, COALESCE(cls.dath,0) as dath, ";
                    strSql += "   CASE WHEN COALESCE(cls.dath,0) = 1 THEN true ELSE false END as chon, cls.madv, ";
                    strSql += "   to_char(cls.ngaykcb,'dd/MM/yyyy') as ngaycd2, cls.soth, cls.ngayxoa, 1 as tam, ";
                    strSql += "   sum(cls.soluong) as soluong ";
                    strSql += "   from current.dmnutrition dd, ";
                    strSql += "       current.chidinhcls cls, ";
                    strSql += "       current.dmbenhnhan bn ";
                    strSql += "   where dd.macls = cls.macls ";
                    strSql += "       AND bn.mabn = cls.mabn ";
                    strSql += "       AND COALESCE(cls.xoa,0) = 0 ";
                    strSql += "       AND COALESCE(cls.noitru,0) = 1 ";
                    strSql += "       AND cls.madv = '" + EscapeLiteral(pMaDV) + "'";
                    strSql += "       AND cls.thangkt = '" + EscapeLiteral(pThangKT) + "'";
                    strSql += "       AND cls.namkt = '" + EscapeLiteral(pNamKT) + "'";
                    strSql += "   GROUP BY cls.macls, dd.tencls, cls.mabn, cls.maba, ";
                    strSql += "   bn.holot, bn.ten, cls.madt, cls.ngaycd, cls.ngaykcb, cls.soth, cls.ngayxoa, cls.dath, cls.madv ";
                    strSql += " UNION  ";
                    strSql += " SELECT nt.macls, cls.tencls, nt.manv as mabn, nt.manv as maba, ";
                    strSql += "       nv.holot, nv.ten, '' as madt, nt.ngaycd, COALESCE(nt.dath,0) as dath, ";
                    strSql += "       CASE WHEN COALESCE(nt.dath,0) = 1 THEN true ELSE false END as chon, nt.madv, ";
                    strSql += "       to_char(nt.ngaycd,'dd/MM/yyyy') as ngaycd2, nt.soth, nt.ngayth as ngayxoa, 0 as tam , ";
                    strSql += "       sum(nt.soluong) as soluong ";
                    strSql += "    FROM current.chidinhnutrition nt, ";
                    strSql += "         current.dmcls cls, ";
                    strSql += "         current.dmnhanvien nv ";
                    strSql += "    WHERE nt.macls = cls.macls  ";
                    strSql += "       AND nt.manv = nv.manv ";
                    strSql += "       AND COALESCE(nt.xoa,0) = 0 ";
                    strSql += "       AND nt.madv = '" + EscapeLiteral(pMaDV) + "'";
                    strSql += "       AND nt.thangkt = '" + EscapeLiteral(pThangKT) + "'";
                    strSql += "       AND nt.namkt = '" + EscapeLiteral(pNamKT) + "'";
                    strSql += "    GROUP BY nt.macls, cls.tencls, nt.manv , ";
                    strSql += "       nv.holot, nv.ten, nt.ngaycd, nt.dath, nt.madv, nt.soth, nt.ngayth ";
                    strSql += " ) as tam ";
                    strSql += " ORDER BY ngaycd2 ";
                }
                dt = GetTable(strSql);
            }
            catch (Exception err)
            {
                MsgBoxAdv.Error(err.ToString());
            }
            return dt;
        }
        /// <summary>
        /// Sums soluong and thanhtien per item, price, insurance price and unit for a chosen set of
        /// orders. chidinhcls rows carry tam = 1, and chidinhnutrition rows carry tam = 0 with
        /// giadv returned as dongia. Month, year and unit are quoted here. On error it shows the
        /// message and returns an empty table.
        /// </summary>
        public DataTable GetChiDinhNuTritionChiTiet(string pThangKT, string pNamKT,string pMaDV,string pMaBN,string pMaBA,string pMaCLS,string pDate)
        {
            DataTable dt = new DataTable();
            string strSql = "";
            try
            {
                // pDate, pMaCLS, pMaBA and pMaBN are appended after IN as given. Each must be a
                // parenthesised list of already-quoted SQL literals, such as ('A1','A2').
                if (pMaDV == "00")
                {
                    strSql += " SELECT cls.macls, ls.tencls, ls.dvt, cls.dongia, cls.giabh, cls.madv, sum(cls.soluong) as soluong, 1 as tam, ";
                    strSql += "  sum(cls.thanhtien) as thanhtien ";
                    strSql += "   FROM current.chidinhcls cls ";
                    strSql += "       INNER JOIN current.dmcls ls ON ls.macls = cls.macls ";
                    strSql += "   WHERE  cls.ngaycd IN " + pDate;
                    strSql += "    AND cls.thangkt = '" + EscapeLiteral(pThangKT) + "' ";
                    strSql += "    AND cls.namkt ='" + EscapeLiteral(pNamKT) + "' ";
                    strSql += "    AND cls.macls IN " + pMaCLS;
                    // Each list is matched on its own. Any combination of a listed date, item,
                    // record and patient that exists is included, not only the combinations picked
                    // together.
                    strSql += "    AND cls.maba IN " + pMaBA;
                    strSql += "    AND cls.mabn IN " + pMaBN;
                    strSql += "    AND COALESCE(cls.xoa,0) =0 ";
                    strSql += "    AND COALESCE(cls.noitru,0)=1 ";
                    strSql += "   GROUP BY cls.macls, ls.tencls, ls.dvt, cls.dongia, cls.giabh, cls.madv";
                    strSql += " UNION ";
                    strSql += " SELECT nt.macls, ls.tencls, ls.dvt, nt.giadv as dongia, nt.giabh, nt.madv, sum(nt.soluong) as soluong, 0 as tam, ";
                    strSql += "       sum(nt.thanhtien) as thanhtien ";
                    strSql += "    FROM current.chidinhnutrition nt ";
                    strSql += "       INNER JOIN current.dmcls ls ON ls.macls = nt.macls ";
                    strSql += "    WHERE  nt.ngaycd IN " + pDate;
                    strSql += "       AND nt.thangkt = '" + EscapeLiteral(pThangKT) + "' ";
                    strSql += "       AND nt.namkt ='" + EscapeLiteral(pNamKT) + "' ";
                    strSql += "       AND nt.macls IN " + pMaCLS;
                    // The staff half has no mabn or noitru condition. manv is matched against the
                    // maba list because the listing placed manv in that column.
                    strSql += "       AND nt.manv IN " + pMaBA;
                    strSql += "       AND COALESCE(nt.xoa,0) =0 ";
                    strSql += "    GROUP BY nt.macls, ls.tencls, ls.dvt, nt.giadv, nt.giabh, nt.madv";
                }
                else
                {
                    strSql += " SELECT cls.macls, ls.tencls, ls.dvt, cls.dongia, cls.giabh, cls.madv, sum(cls.soluong) as soluong, 1 as tam, ";
                    strSql += "  sum(cls.thanhtien) as thanhtien ";
                    strSql += "   FROM current.chidinhcls cls ";
                    strSql += "       INNER JOIN current.dmcls ls ON ls.macls = cls.macls ";
                    strSql += "   WHERE  cls.ngaycd IN " + pDate;
                    strSql += "    AND cls.thangkt = '" + EscapeLiteral(pThangKT) + "' ";
                    strSql += "    AND cls.namkt ='" + EscapeLiteral(pNamKT) + "' ";
                    strSql += "    AND cls.macls IN " + pMaCLS;
                    strSql += "    AND cls.madv = '" + EscapeLiteral(pMaDV) + "' ";
                    strSql += "    AND cls.maba IN " + pMaBA;
                    strSql += "    AND cls.mabn IN " + pMaBN;
                    strSql += "    AND COALESCE(cls.xoa,0) =0 ";
                    strSql += "    AND COALESCE(cls.noitru,0)=1 ";
                    strSql += "   GROUP BY cls.macls, ls.tencls, ls.dvt, cls.dongia, cls.giabh, cls.madv";
                    strSql += " UNION ";
                    strSql += " SELECT nt.macls, ls.tencls, ls.dvt, nt.giadv as dongia, nt.giabh, nt.madv, sum(nt.soluong) as soluong, 0 as tam, ";
                    strSql += "       sum(nt.thanhtien) as thanhtien ";
                    strSql += "    FROM current.chidinhnutrition nt ";
                    strSql += "       INNER JOIN current.dmcls ls ON ls.macls = nt.macls ";
                    strSql += "    WHERE  nt.ngaycd IN " + pDate;
                    strSql += "       AND nt.thangkt = '" + EscapeLiteral(pThangKT) + "' ";
                    strSql += "       AND nt.namkt ='" + EscapeLiteral(pNamKT) + "' ";
                    strSql += "       AND nt.macls IN " + pMaCLS;
                    strSql += "       AND nt.madv = '" + EscapeLiteral(pMaDV) + "' ";
                    strSql += "       AND nt.manv IN " + pMaBA;
                    strSql += "       AND COALESCE(nt.xoa,0) =0 ";
                    strSql += "    GROUP BY nt.macls, ls.tencls, ls.dvt, nt.giadv, nt.giabh, nt.madv";
                }
                
                dt = GetTable(strSql);
            }
            catch (Exception err)
            {
                MsgBoxAdv.Error(err.ToString());
            }
            return dt;
        }
        /// <summary>
        /// Looks up one soth within a month and year across both sources. It returns distinct soth,
        /// the date part of the stamp, unit and unit name, and skips deleted rows and rows with a
        /// null or empty soth. chidinhcls rows must also have noitru = 1. Errors are rethrown.
        /// </summary>
        public DataTable GetSoTH_One(string pThangKT, string pNamKT, string pSoTH)
        {
            DataTable dt = new DataTable();
            string strSql = "";
            try
            {
                // The ::date cast collapses rows stamped at different times on the same day into
                // one row. Rows under the same soth in two units stay as two rows.
                strSql += " SELECT DISTINCT soth,ngayth::date, madv, tendv ";
                strSql += "  FROM ( SELECT cls.soth, cls.ngayxoa as ngayth, cls.madv, dv.tendv ";
                strSql += " FROM current.chidinhcls cls, current.dmdonvi dv ";
                strSql += " WHERE  cls.thangkt = '" + EscapeLiteral(pThangKT) + "' ";
                strSql += "    AND cls.namkt ='" + EscapeLiteral(pNamKT) + "' ";
                strSql += "    AND cls.soth = '" + EscapeLiteral(pSoTH) + "' ";
                strSql += "    AND cls.madv = dv.madv ";
                strSql += "    AND COALESCE(cls.xoa,0) =0 ";
                strSql += "    AND COALESCE(cls.noitru,0)=1 ";
                // For chidinhcls, the stamp date is read from ngayxoa. That is the column
                // UpdateChiDinhNuTrition writes the date into for this table.
                strSql += "    AND COALESCE(cls.soth,'') <> ''";
                strSql += " UNION ";
                strSql += "  SELECT nt.soth, nt.ngayth, nt.madv, dv.tendv ";
                strSql += "  FROM current.chidinhnutrition nt, current.dmdonvi dv ";
                strSql += "  WHERE  nt.thangkt = '" + EscapeLiteral(pThangKT) + "' ";
                strSql += "     AND nt.namkt ='" + EscapeLiteral(pNamKT) + "' ";
                strSql += "     AND nt.soth = '" + EscapeLiteral(pSoTH) + "' ";
                strSql += "     AND nt.madv = dv.madv ";
                strSql += "     AND COALESCE(nt.xoa,0) =0 ";
                strSql += "     AND COALESCE(nt.soth,'') <> '' ";
                strSql += " ) as tam ";
                strSql += " ORDER BY soth ";
                dt = base.GetTable(strSql);
            }
            catch (Exception err)
            {
                throw err;
            }
            return dt;

        }
        /// <summary>
        /// Lists the distinct soth numbers and stamp dates of a month and year across both sources.
        /// It uses the same deleted, inpatient and empty-soth filters as GetSoTH_One. Errors are
        /// rethrown.
        /// </summary>
        public DataTable GetSoTH(string pThangKT, string pNamKT, string pMaDV)
        {
            DataTable dt = new DataTable();
            string strSql = "";
            try
            {

                // With "00", the rows also carry madv and tendv, and the join to dmdonvi drops
                // orders whose madv has no unit row. With a specific unit, the rows have only soth
                // and date, so the columns returned depend on pMaDV.
                if (pMaDV == "00")
                {
                    strSql += " SELECT DISTINCT soth,ngayth::date, madv, tendv ";
                    strSql += "  FROM ( ";
                    strSql += " SELECT cls.soth, cls.ngayxoa as ngayth, cls.madv, dv.tendv ";
                    strSql += " FROM current.chidinhcls cls, current.dmdonvi dv ";
                    strSql += " WHERE  cls.thangkt = '" + EscapeLiteral(pThangKT) + "' ";
                    strSql += "    AND cls.namkt ='" + EscapeLiteral(pNamKT) + "' ";
                    strSql += "    AND cls.madv = dv.madv ";
                    strSql += "    AND COALESCE(cls.xoa,0) =0 ";
                    strSql += "    AND COALESCE(cls.noitru,0)=1 ";
                    strSql += "    AND COALESCE(cls.soth,'') <> ''";
                    strSql += " UNION ";
                    strSql += "  SELECT nt.soth, nt.ngayth, nt.madv, dv.tendv ";
                    strSql += "  FROM current.chidinhnutrition nt, current.dmdonvi dv ";
                    strSql += "  WHERE  nt.thangkt = '" + EscapeLiteral(pThangKT) + "' ";
                    strSql += "     AND nt.namkt ='" + EscapeLiteral(pNamKT) + "' ";
                    strSql += "     AND nt.madv = dv.madv ";
                    strSql += "     AND COALESCE(nt.xoa,0) =0 ";
                    strSql += "     AND COALESCE(nt.soth,'') <> '' ";
                    strSql += " ) as tam ";
                    strSql += " ORDER BY soth ";
                }
                else
                {
                    // Only soth and ngayth are selected here. Two units can no longer split a
                    // number into separate rows, because the filter keeps a single madv.
                    strSql += " SELECT DISTINCT soth,ngayth::date FROM (";
                    strSql += " SELECT cls.soth, cls.ngayxoa as ngayth ";
                    strSql += " FROM current.chidinhcls cls ";
                    strSql += " WHERE  cls.thangkt = '" + EscapeLiteral(pThangKT) + "' ";
                    strSql += "    AND cls.namkt ='" + EscapeLiteral(pNamKT) + "' ";
                    strSql += "    AND cls.madv = '" + EscapeLiteral(pMaDV) + "' ";
                    strSql += "    AND COALESCE(cls.xoa,0) =0 ";
                    strSql += "    AND COALESCE(cls.noitru,0)=1 ";
                    strSql += "    AND COALESCE(cls.soth,'') <> ''";
                    strSql += " UNION ";
                    strSql += "  SELECT nt.soth, nt.ngayth ";
                    strSql += "  FROM current.chidinhnutrition nt ";
                    strSql += "  WHERE  nt.thangkt = '" + EscapeLiteral(pThangKT) + "' ";
                    strSql += "     AND nt.namkt ='" + EscapeLiteral(pNamKT) + "' ";
                    strSql += "     AND nt.madv = '" + EscapeLiteral(pMaDV) + "' ";
                    strSql += "     AND COALESCE(nt.xoa,0) =0 ";
                    strSql += "     AND COALESCE(nt.soth,'') <> '' ";
                    strSql += " ) as tam ";
                    strSql += " ORDER BY soth ";
                }

                dt = base.GetTable(strSql);
            }
            catch (Exception err)
            {
                throw err;
            }
            return dt;
        }
        /// <summary>
        /// Sums soluong and thanhtien per soth, stamp time, item, price pair and unit for one month
        /// and year. It uses both sources, with tam marking the source. There is no dath or soth
        /// filter, so orders that were never stamped are included and grouped under an empty soth.
        /// On error it shows the message and returns an empty table.
        /// </summary>
        public DataTable GetNuTritionChiTiet(string pThangKT, string pNamKT, string pMaDV)
        {
            DataTable dt = new DataTable();
            string strSql = "";
            try
            {
                if (pMaDV == "00")
                {
                    strSql += " SELECT cls.soth, cls.ngayxoa as ngayth, cls.macls, ls.tencls, ls.dvt, cls.dongia, cls.giabh, 1 as tam, ";
                    strSql += "      cls.madv, sum(cls.soluong) as soluong, sum(cls.thanhtien) as thanhtien ";
                    strSql += "   FROM current.chidinhcls cls ";
                    strSql += "       INNER JOIN current.dmcls ls ON ls.macls = cls.macls ";
                    strSql += "   WHERE  cls.thangkt = '" + EscapeLiteral(pThangKT) + "' ";
                    strSql += "    AND cls.namkt ='" + EscapeLiteral(pNamKT) + "' ";
                    strSql += "    AND COALESCE(cls.xoa,0) =0 ";
                    strSql += "    AND COALESCE(cls.noitru,0)=1 ";
                    // Grouping uses the full ngayxoa timestamp, not its date. Two stamps of one
                    // soth at different times therefore produce separate rows.
                    strSql += "   GROUP BY cls.soth, cls.ngayxoa, cls.macls, ls.tencls, ls.dvt, cls.dongia, cls.giabh, cls.madv";
                    strSql += " UNION ";
                    strSql += " SELECT nt.soth, nt.ngayth, nt.macls, ls.tencls, ls.dvt, nt.giadv as dongia, nt.giabh, 0 as tam, ";
                    strSql += "   nt.madv, sum(nt.soluong) as soluong, sum(nt.thanhtien) as thanhtien ";
                    strSql += "  FROM current.chidinhnutrition nt ";
                    strSql += "      INNER JOIN current.dmcls ls ON ls.macls = nt.macls ";
                    strSql += "  WHERE  nt.thangkt = '" + EscapeLiteral(pThangKT) + "' ";
                    strSql += "   AND nt.namkt ='" + EscapeLiteral(pNamKT) + "' ";
                    strSql += "   AND COALESCE(nt.xoa,0) =0 ";
                    strSql += "  GROUP BY nt.soth, nt.ngayth, nt.macls, ls.tencls, ls.dvt, nt.giadv, nt.giabh, nt.madv ";
                }
                else
                {
                    strSql += " SELECT cls.soth, cls.ngayxoa as ngayth, cls.macls, ls.tencls, ls.dvt, cls.dongia, cls.giabh, 1 as tam, ";
                    strSql += "      cls.madv, sum(cls.soluong) as soluong, sum(cls.thanhtien) as thanhtien ";
                    strSql += "   FROM current.chidinhcls cls ";
                    strSql += "       INNER JOIN current.dmcls ls ON ls.macls = cls.macls ";
                    strSql += "   WHERE  cls.thangkt = '" + EscapeLiteral(pThangKT) + "' ";
                    strSql += "    AND cls.namkt ='" + EscapeLiteral(pNamKT) + "' ";
                    strSql += "    AND cls.madv = '" + EscapeLiteral(pMaDV) + "' ";
                    strSql += "    AND COALESCE(cls.xoa,0) =0 ";
                    strSql += "    AND COALESCE(cls.noitru,0)=1 ";
                    strSql += "   GROUP BY cls.soth, cls.ngayxoa, cls.macls, ls.tencls, ls.dvt, cls.dongia, cls.giabh, cls.madv";
                    strSql += " UNION ";
                    strSql += " SELECT nt.soth, nt.ngayth, nt.macls, ls.tencls, ls.dvt, nt.giadv as dongia, nt.giabh, 0 as tam, ";
                    strSql += "   nt.madv, sum(nt.soluong) as soluong, sum(nt.thanhtien) as thanhtien ";
                    strSql += "  FROM current.chidinhnutrition nt ";
                    strSql += "      INNER JOIN current.dmcls ls ON ls.macls = nt.macls ";
                    strSql += "  WHERE  nt.thangkt = '" + EscapeLiteral(pThangKT) + "' ";
                    strSql += "   AND nt.namkt ='" + EscapeLiteral(pNamKT) + "' ";
                    strSql += "   AND nt.madv = '" + EscapeLiteral(pMaDV) + "' ";
                    strSql += "   AND COALESCE(nt.xoa,0) =0 ";
                    strSql += "  GROUP BY nt.soth, nt.ngayth, nt.macls, ls.tencls, ls.dvt, nt.giadv, nt.giabh, nt.madv ";
                }
                dt = GetTable(strSql);
            }
            catch (Exception err)
            {
                MsgBoxAdv.Error(err.ToString());
            }
            return dt;
        }
        /// <summary>
        /// Marks a chosen set of orders as done in one transaction. Matching chidinhcls rows get
        /// dath = 1, soth = pSoTH and ngayxoa = pNgayTH. Matching chidinhnutrition rows get the
        /// same values, with the time written to ngayth. The WHERE clauses are the same as in
        /// GetChiDinhNuTritionChiTiet, so the rows it totals are the rows updated here. The list
        /// parameters follow its IN rules.
        /// </summary>
        public void UpdateChiDinhNuTrition(string pThangKT, string pNamKT, string pMaDV, string pMaBN, string pMaBA, string pMaCLS,string pDate,DateTime pNgayTH,string pSoTH)
        {
            string strSql = "";
            string strSql2 = "";
            try
            {
                trans = bsConn.BeginTransaction();
                if (pMaDV == "00")
                {
                    strSql += " UPDATE current.chidinhcls ";
                    // :ngayth is a named parameter bound below as a Timestamp, while soth is
                    // inlined as an escaped literal. Each command has its own parameter
                    // collection, so both commands bind the same name separately.
                    strSql += "       SET dath = 1, ngayxoa =:ngayth, soth = '" + EscapeLiteral(pSoTH) + "'";
                    strSql += "   WHERE  ngaycd IN " + pDate;
                    strSql += "    AND thangkt = '" + EscapeLiteral(pThangKT) + "' ";
                    strSql += "    AND namkt ='" + EscapeLiteral(pNamKT) + "' ";
                    strSql += "    AND macls IN " + pMaCLS;
                    strSql += "    AND maba IN " + pMaBA;
                    strSql += "    AND mabn IN " + pMaBN;
                    strSql += "    AND COALESCE(xoa,0) =0 ";
                    strSql += "    AND COALESCE(noitru,0)=1 ";

                    NpgsqlCommand cmd = new NpgsqlCommand(strSql, bsConn);
                    cmd.Parameters.Add("ngayth", NpgsqlDbType.Timestamp).Value = pNgayTH;

                    strSql2 += " UPDATE current.chidinhnutrition ";
                    strSql2 += "       SET dath = 1, ngayth =:ngayth, soth = '" + EscapeLiteral(pSoTH) + "'";
                    strSql2 += "   WHERE  ngaycd IN " + pDate;
                    strSql2 += "    AND thangkt = '" + EscapeLiteral(pThangKT) + "' ";
                    strSql2 += "    AND namkt ='" + EscapeLiteral(pNamKT) + "' ";
                    strSql2 += "    AND macls IN " + pMaCLS;
                    strSql2 += "    AND manv IN " + pMaBA;
                    strSql2 += "    AND COALESCE(xoa,0) =0 ";
                    NpgsqlCommand cmd2 = new NpgsqlCommand(strSql2, bsConn);
                    cmd2.Parameters.Add("ngayth", NpgsqlDbType.Timestamp).Value = pNgayTH;


                    // Both commands are attached to trans before they run, so the chidinhcls and
                    // chidinhnutrition changes commit or roll back together.
                    cmd.Transaction = trans;
                    cmd.ExecuteNonQuery();
                    cmd2.Transaction = trans;
                    cmd2.ExecuteNonQuery();
                }
                else
                {
                    strSql += " UPDATE current.chidinhcls ";
                    strSql += "       SET dath = 1, ngayxoa =:ngayth, soth = '" + EscapeLiteral(pSoTH) + "'";
                    strSql += "   WHERE  ngaycd IN " + pDate;
                    strSql += "    AND thangkt = '" + EscapeLiteral(pThangKT) + "' ";
                    strSql += "    AND namkt ='" + EscapeLiteral(pNamKT) + "' ";
                    strSql += "    AND macls IN " + pMaCLS;
                    strSql += "    AND madv = '" + EscapeLiteral(pMaDV) + "' ";
                    strSql += "    AND maba IN " + pMaBA;
                    strSql += "    AND mabn IN " + pMaBN;
                    strSql += "    AND COALESCE(xoa,0) =0 ";
                    strSql += "    AND COALESCE(noitru,0)=1 ";

                    NpgsqlCommand cmd = new NpgsqlCommand(strSql, bsConn);
                    cmd.Parameters.Add("ngayth", NpgsqlDbType.Timestamp).Value = pNgayTH;


                    strSql2 += " UPDATE current.chidinhnutrition ";
                    strSql2 += "       SET dath = 1, ngayth =:ngayth, soth = '" + EscapeLiteral(pSoTH) + "'";
                    strSql2 += "   WHERE  ngaycd IN " + pDate;
                    strSql2 += "    AND thangkt = '" + EscapeLiteral(pThangKT) + "' ";
                    strSql2 += "    AND namkt ='" + EscapeLiteral(pNamKT) + "' ";
                    strSql2 += "    AND macls IN " + pMaCLS;
                    strSql2 += "    AND madv = '" + EscapeLiteral(pMaDV) + "' ";
                    strSql2 += "    AND manv IN " + pMaBA;
                    strSql2 += "    AND COALESCE(xoa,0) =0 ";
                    NpgsqlCommand cmd2 = new NpgsqlCommand(strSql2, bsConn);
                    cmd2.Parameters.Add("ngayth", NpgsqlDbType.Timestamp).Value = pNgayTH;


                    cmd.Transaction = trans;
                    cmd.ExecuteNonQuery();
                    cmd2.Transaction = trans;
                    cmd2.ExecuteNonQuery();
                }

                // Commit runs only after both updates succeed. An update that matches no rows does
                // not count as an error.
                trans.Commit();
            }
            catch (Exception ex)
            {
                // On failure, the rollback undoes both updates and the message is shown. The
                // method returns nothing and does not rethrow, so the caller cannot tell from the
                // call whether it succeeded.
                trans.Rollback();
                MsgBoxAdv.Error(ex.ToString());
            }

        }
        /// <summary>
        /// Lists inpatient chidinhcls orders for nutrition items in one month and year for every
        /// unit, whatever their dath, with patient name. The columns are the first half of
        /// GetChiDinhNuTrition without tam, and staff orders are not included. On error it shows
        /// the message and returns an empty table.
        /// </summary>
        public DataTable GetMoKhoaDV(string pThangKT, string pNamKT)
        {
            DataTable dt = new DataTable();
            string strSql = "";
            try
            {
                strSql += " select cls.macls, dd.tencls, cls.mabn, cls.maba, ";
                strSql += "   bn.holot, bn.ten, cls.madt, cls.ngaycd, COALESCE(cls.dath,0) as dath, ";
                strSql += "   CASE WHEN COALESCE(cls.dath,0) = 1 THEN true ELSE false END as chon, cls.madv, ";
                strSql += "   to_char(cls.ngaykcb,'dd/MM/yyyy') as ngaycd2, cls.soth, cls.ngayxoa, ";
                strSql += "   sum(cls.soluong) as soluong ";
                strSql += "   from current.dmnutrition dd, ";
                strSql += "       current.chidinhcls cls, ";
                strSql += "       current.dmbenhnhan bn ";
                strSql += "   where dd.macls = cls.macls ";
                strSql += "       AND bn.mabn = cls.mabn ";
                strSql += "       AND COALESCE(cls.xoa,0) = 0 ";
                strSql += "       AND COALESCE(cls.noitru,0) = 1 ";
                strSql += "       AND cls.thangkt = '" + EscapeLiteral(pThangKT) + "' ";
                strSql += "       AND cls.namkt = '" + EscapeLiteral(pNamKT) + "' ";
                strSql += "   GROUP BY cls.macls, dd.tencls, cls.mabn, cls.maba, ";
                strSql += "   bn.holot, bn.ten, cls.madt,cls.ngaycd, cls.ngaykcb, cls.soth, cls.ngayxoa, cls.dath, cls.madv ";
                // The rows are sorted by bn.ten and then by the dd/MM/yyyy text in ngaycd2, so
                // ties in bn.ten are sorted as text.
                strSql += "   ORDER BY bn.ten, ngaycd2 ";
                dt = GetTable(strSql);
            }
            catch (Exception err)
            {
                MsgBoxAdv.Error(err.ToString());
            }
            return dt;
        }
        /// <summary>
        /// Sets dath back to 0 for one order key: ngaycd, month, year, macls, maba and mabn, on
        /// non-deleted inpatient rows. soth and ngayxoa keep the values the stamp wrote. The
        /// command runs on the shared connection without an explicit transaction, and errors are
        /// rethrown. chidinhnutrition rows are not changed here.
        /// </summary>
        public void UpdateMoKhoaDV(string pThangKT, string pNamKT, string pMaBN, string pMaBA, string pMaCLS,DateTime pDate)
        {
            string strSql = "";
            try
            {
                strSql += " UPDATE current.chidinhcls ";
                strSql += "       SET dath = 0 ";
                // ngaycd is compared for equality with a Timestamp parameter, so pDate must equal
                // the stored value exactly, including its time part.
                strSql += "   WHERE  ngaycd =:ngaycd ";
                strSql += "    AND thangkt = '" + EscapeLiteral(pThangKT) + "' ";
                strSql += "    AND namkt ='" + EscapeLiteral(pNamKT) + "' ";
                strSql += "    AND macls = '" + EscapeLiteral(pMaCLS) + "' ";
                strSql += "    AND maba = '" + EscapeLiteral(pMaBA) + "' ";
                strSql += "    AND mabn = '" + EscapeLiteral(pMaBN) + "' ";
                strSql += "    AND COALESCE(xoa,0) = 0 ";
                strSql += "    AND COALESCE(noitru,0) = 1 ";

                NpgsqlCommand cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.Add("ngaycd", NpgsqlDbType.Timestamp).Value = pDate;

                // The number of affected rows is ignored. A key that matches nothing completes
                // silently.
                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
