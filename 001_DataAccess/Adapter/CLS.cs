/*
 * Reads the current.dmcls catalogue from PostgreSQL in several filtered shapes, and maintains
 * current.clskhoa, which links catalogue codes to a unit code. The GetCLS overloads and
 * GetCLS_TheoKhoa each return a DataSet with two tables: the first holds top-level rows (empty
 * macha) and the second holds child rows. A DataRelation named ChiTiet ties them from macls to
 * macha. Which stored price columns appear under the giadan, giadv and giabh names depends on
 * settings read through ClsThamSo.GetThamSo, on the pThongTu37 argument and on the date passed in.
 * Reads go through the inherited GetTable, or through getDATA with named parameters, on the shared
 * connection bsConn set by the constructor. UpdateCLSKHOA and DeleteCLSKHOA run their changes in a
 * transaction held in trans, committing on success and rolling back with an error message
 * otherwise.
 */
using System;
using System.Data;
using System.Data.OleDb;
using NpgsqlTypes;
using Npgsql;
using System.Windows.Forms;
using LibraryApp;
using System.Globalization;
namespace DataAccess.Adapter
{
	/// <summary>
	/// Derives from PgFunctions, which supplies bsConn, GetTable, PgDelete, PgInsert and the
	/// arrField and arrType fields used below; none of these are declared in this class.
	/// </summary>
	public class DmCLSAdapter : PgFunctions
	{
        /// <summary>
        /// Set afresh by BeginTransaction at the start of each write method and used by that same
        /// method for its commit or rollback; the read methods never pass it.
        /// </summary>
        private NpgsqlTransaction trans;
		/// <summary>
		/// Supplies the clskhoa table name passed to PgDelete and PgInsert, so both write methods
		/// target the same table.
		/// </summary>
		clsTableName clsTableName = new clsTableName();

        public DmCLSAdapter()
		{
			// Every query and transaction in this class runs on this shared application
			// connection; BeginTransaction on an Npgsql connection throws unless the connection is
			// already open.
			bsConn = LibraryApp.ClsConnection.conn;
		}

		/// <summary>
		/// Dùng cho cấp mã
		/// </summary>
		public DataSet GetCLS()
        {
             // Builds two tables for code assignment: table 0 holds top-level rows and table 1
             // their children. There is no sudung, gioitinh or tt37 filter here, so inactive
             // entries are included.
             DataSet ds = new DataSet();
             DataTable dt = new DataTable();
             DataTable dtChi = new DataTable();
             // Top-level means macha is NULL or empty after current.isnull. In the output macha is
             // coalesced to a single space, so a NULL becomes ' ' while an empty string stays
             // empty; rows are ordered by kho, then tencls.
             dt = GetTable(" SELECT macls, tencls, dvt, giabh, giadan, giadv, maloai, kho, coalesce(macha,' ')as macha, laybo, sttxn  " +
                " FROM current.dmcls WHERE current.isnull(macha,'') ='' ORDER BY KHO, tencls ");
            // In SQL, macha != '' is unknown for a NULL macha, so such rows are left out here as
            // well as rows with an empty macha. Children are ordered by sttxn only, across all
            // parents.
            dtChi = GetTable(" SELECT macls, tencls, dvt, giabh, giadan, giadv, maloai, kho, coalesce(macha,' ')as macha, laybo, sttxn  " +
                " FROM current.dmcls WHERE macha != '' ORDER BY sttxn ");
             ds.Tables.Add(dt);
             ds.Tables.Add(dtChi);
             // Marks every row in both tables as unchanged, so HasChanges and GetChanges on the
             // returned DataSet report no pending edits.
             ds.AcceptChanges();

            // createConstraints is false, so no unique key is forced on parent macls and no
            // foreign key on child macha. A child whose macha matches no parent is kept and simply
            // has no parent row, and duplicate parent codes do not throw.
            DataRelation rel = new DataRelation("ChiTiet", ds.Tables[0].Columns["macls"], ds.Tables[1].Columns["macha"], false);
             ds.Relations.Add(rel);
             return ds;                      
        }

     /// <summary>
     /// Dùng cho yêu cầu
     /// </summary>
        public DataSet GetCLS(int pGioiTinh, int pThongTu37,DateTime pNgayVV)
        {
            // Same two-table shape as GetCLS(), but only active rows (sudung = 1) whose gioitinh
            // differs from pGioiTinh are read. Price columns are picked by settings and by
            // pNgayVV, and top-level rows also carry tenck and tenloai.
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            DataTable dtChi = new DataTable();
            // Fixed cutoff, compared with pNgayVV only where pThongTu37 is 1: earlier dates keep
            // the base columns and later ones use the 03 columns.
            DateTime ngaytt03 = new DateTime(2016, 3, 1, 0, 0, 0);
            object value = ClsThamSo.GetThamSo("ngaytt37");
            // Cutoff for pThongTu37 = 2, read from the ngaytt37 setting; Convert.ToDateTime parses
            // a string value by the current culture's rules.
            DateTime ngaytt37 = Convert.ToDateTime(value);

            string pFields = "";
            // Prefixing "0" lets an empty or null setting read as 0 instead of failing: "" becomes
            // "0" (0), "1" becomes "01" (1) and "2" becomes "02" (2).
            int thongtu02 = Convert.ToInt16("0" + ClsThamSo.GetThamSo("thongtu02"));
            object oNgayTT = ClsThamSo.GetThamSo("ngaytt02");
            string ngaytt02 = oNgayTT.ToString();
            // The ngaytt02 setting is parsed only when thongtu02 is not 0, and it must then be
            // exactly in dd/MM/yyyy form or ParseExact throws FormatException. With thongtu02 at
            // 0, NgayTT02 is never compared.
            DateTime NgayTT02 = thongtu02 == 0 ? DateTime.MinValue : DateTime.ParseExact(ngaytt02, "dd/MM/yyyy", CultureInfo.InvariantCulture);

            string pThongTu = "";
            // A pThongTu37 of 0 keeps rows whose tt37 is 0 or NULL; any other value, including 2,
            // keeps rows with tt37 = 1. The pThongTu37 = 1 branch below may overwrite this.
            if (pThongTu37 == 0)
            {
                pThongTu = " AND coalesce(ls.tt37,0) = 0 ";
            }
            else
            {
                pThongTu = " AND coalesce(ls.tt37,0) = 1 ";
            }

            // Picks which stored pair is exposed under the giadan and giadv aliases, so the output
            // column names stay the same whatever period applies. With thongtu02 at 0 the choice
            // follows pThongTu37 and its cutoff; with 1 or 2 it follows NgayTT02 alone. Example:
            // thongtu02 = 2 and pNgayVV before NgayTT02 gives giadan03 and giadv03, while on or
            // after it gives giadan07 and giadv07. Other thongtu02 values, or pThongTu37 outside 0
            // to 2 with thongtu02 at 0, leave pFields empty.
            if (thongtu02 == 0)
            {
                if (pThongTu37 == 0)
                {
                    pFields = " COALESCE(ls.giadan,0) as giadan, coalesce(ls.giadv,0) as giadv ";
                }
                else if (pThongTu37 == 1)
                {
                    // DateTime.Compare below zero means strictly earlier, so a pNgayVV equal to
                    // the cutoff already takes the later columns.
                    if (DateTime.Compare(pNgayVV, ngaytt03) < 0)
                    {
                        pFields = " COALESCE(ls.giadan,0) as giadan, coalesce(ls.giadv,0) as giadv ";
                    }
                    else
                    {
                        pFields = " COALESCE(ls.giadan03,0) as giadan, coalesce(ls.giadv03,0) as giadv ";
                    }
                }//ngaytt37
                else if (pThongTu37 == 2)
                {
                    if (DateTime.Compare(pNgayVV, ngaytt37) < 0)
                    {
                        pFields = " COALESCE(ls.giadan03,0) as giadan, coalesce(ls.giadv03,0) as giadv ";
                    }
                    else
                    {
                        pFields = " COALESCE(ls.giadan07,0) as giadan, coalesce(ls.giadv07,0) as giadv ";
                    }
                }
            }
            else if (thongtu02 == 1)
            {
                // pThongTu37 plays no part in this choice, while the query branches below pick
                // giabh from pThongTu37 alone. So giadan and giadv can come from a different
                // period than giabh: for example, thongtu02 = 1 and pThongTu37 = 0 with pNgayVV on
                // or after NgayTT02 gives giadan03 beside plain giabh.
                if (DateTime.Compare(pNgayVV, NgayTT02) < 0)
                {
                    pFields = " COALESCE(ls.giadan,0) as giadan, coalesce(ls.giadv,0) as giadv ";
                }
                else
                {
                    pFields = " COALESCE(ls.giadan03,0) as giadan, coalesce(ls.giadv03,0) as giadv ";
                }
            }
            else if (thongtu02 == 2)
            {
                if (DateTime.Compare(pNgayVV, NgayTT02) < 0)
                {
                    pFields = " COALESCE(ls.giadan03,0) as giadan, coalesce(ls.giadv03,0) as giadv ";
                }
                else
                {
                    pFields = " COALESCE(ls.giadan07,0) as giadan, coalesce(ls.giadv07,0) as giadv ";
                }
            }            

            DataTable table403 = new DataTable();
            table403 = GetTable("SELECT * FROM current.dmcls WHERE COALESCE(macls,'') = '' ");

            // When the cknoitru setting is 1 or 2, no kho filter is added; for any other value,
            // rows with kho 'KB' are dropped. In SQL a NULL kho also fails kho != 'KB', so those
            // rows are dropped too.
            string strWhereCK = "";
            if (Convert.ToInt16(ClsThamSo.GetThamSo("cknoitru")) == 1 || Convert.ToInt16(ClsThamSo.GetThamSo("cknoitru")) == 2)
                strWhereCK = " ";
            else
                strWhereCK = " AND ls.kho != 'KB' ";
           
            // Top-level query: active rows with NULL or empty macha. The outer joins add the
            // dmloaicls and mahoack917 lookups without dropping rows that have no match; those
            // rows then show NULL names. As with kho, gioitinh != pGioiTinh is unknown for a NULL
            // gioitinh, so such rows are excluded.
            if (pThongTu37 == 0)
            {
                dt = GetTable(" SELECT ls.macls, ls.tencls,mh.tenck, ls.dvt, coalesce(ls.giabh,0) as giabh, " + pFields +
               ", ls.maloai, ls.kho,    current.isnull(ls.macha,' ') as macha, ls.laybo, ls.sttxn, ls.bhyt, ls.giausd,    coalesce(ls.ktcao,0) as ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen,    tenloai, ls.thuchien, coalesce(ls.slmau,0) as slmau, coalesce(ls.chiphint,0) chiphint, ls.diengiaicls, coalesce(ls.nguonkhac,0) as nguonkhac "+
               " FROM current.dmcls as ls "+
               "  LEFT OUTER JOIN current.dmloaicls as lls ON ls.maloai = lls.maloai " +
               " LEFT OUTER JOIN current.mahoack917 as mh ON ls.mack = mh.mack "+
               " WHERE ls.sudung = 1 and current.isnull(ls.macha,'') = ''    AND ls.gioitinh != " + pGioiTinh.ToString() +  pThongTu +  strWhereCK + "   ORDER BY ls.stt, ls.sttxn, ls.tencls");
                // Child query with the same filters, plus a subquery that keeps only children
                // whose parent code is an active entry with a different gioitinh; that subquery
                // ignores tt37 and kho. Child rows carry neither tenck nor tenloai, so the two
                // tables have different columns.
                dtChi = GetTable(" SELECT macls, tencls, dvt, coalesce(giabh,0) as giabh, " + pFields +
                ", maloai, kho, current.isnull(macha,' ') as macha,    laybo, sttxn, bhyt, giausd, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh," +
                "    coalesce(pttraituyen,0) as pttraituyen, thuchien, coalesce(ls.slmau,0) as slmau, coalesce(chiphint,0) chiphint, ls.diengiaicls, coalesce(ls.nguonkhac,0) as nguonkhac  " +
                " FROM current.dmcls as ls " +
                "  WHERE coalesce(sudung,0) = 1   and current.isnull(macha,'') != '' AND gioitinh != " + pGioiTinh.ToString() +  pThongTu +  strWhereCK + "      " +
                "  and current.isnull(macha,'') in (select macls from current.dmcls where sudung = 1  " +
                " and gioitinh != " + pGioiTinh.ToString() + ") " +
                " ORDER BY stt, sttxn ");

            }
            else if (pThongTu37 == 1)
            {
                // Before the fixed cutoff the tt37 filter is switched back to 0, so pThongTu37 = 1
                // yields the same rows and giabh column as pThongTu37 = 0. Only giadan and giadv
                // may differ, and they match when thongtu02 is 0.
                if (DateTime.Compare(pNgayVV, ngaytt03) < 0)
                {
                    pThongTu = " AND coalesce(ls.tt37,0) = 0 ";
                    dt = GetTable(" SELECT ls.macls, ls.tencls, mh.tenck, ls.dvt, coalesce(ls.giabh,0) as giabh, " + pFields + 
                    ", ls.maloai, ls.kho,    current.isnull(ls.macha,' ') as macha, ls.laybo, ls.sttxn, ls.bhyt, ls.giausd,    coalesce(ls.ktcao,0) as ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen,    tenloai, ls.thuchien, coalesce(ls.slmau,0) as slmau, coalesce(ls.chiphint,0) chiphint, ls.diengiaicls, coalesce(ls.nguonkhac,0) as nguonkhac  " +
                    " FROM current.dmcls as ls "+
                    "  LEFT OUTER JOIN current.dmloaicls as lls ON ls.maloai = lls.maloai " +
                    " LEFT OUTER JOIN current.mahoack917 as mh ON ls.mack = mh.mack "+
                    " WHERE ls.sudung = 1  and current.isnull(ls.macha,'') = ''    AND ls.gioitinh != " + pGioiTinh.ToString() + pThongTu +  strWhereCK + "   ORDER BY ls.stt, ls.sttxn, ls.tencls");
        
                    dtChi = GetTable(" SELECT macls, tencls, dvt, coalesce(giabh,0) as giabh, " + pFields + 
                    ", maloai, kho, current.isnull(macha,' ') as macha,    laybo, sttxn, bhyt, giausd, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh," +
                    "    coalesce(pttraituyen,0) as pttraituyen, thuchien, coalesce(ls.slmau,0) as slmau, coalesce(chiphint,0) chiphint, ls.diengiaicls, coalesce(ls.nguonkhac,0) as nguonkhac  " +
                    " FROM current.dmcls as ls " +
                    "  WHERE coalesce(sudung,0) = 1   and current.isnull(macha,'') != '' AND gioitinh != " + pGioiTinh.ToString() +  pThongTu +  strWhereCK + "      " +
                    "  and current.isnull(macha,'') in (select macls from current.dmcls where sudung = 1  " +
                    " and gioitinh != " + pGioiTinh.ToString() + ") " +
                    " ORDER BY stt, sttxn ");
                }
                else
                {
                    // On or after the cutoff, rows with tt37 = 1 are read and giabh comes from
                    // giabh03 under the same alias.
                    dt = GetTable(" SELECT ls.macls, ls.tencls, mh.tenck, ls.dvt, coalesce(ls.giabh03,0) as giabh, " + pFields + 
                   ", ls.maloai, ls.kho,    current.isnull(ls.macha,' ') as macha, ls.laybo, ls.sttxn, ls.bhyt, ls.giausd,    coalesce(ls.ktcao,0) as ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen,    tenloai, ls.thuchien, coalesce(ls.slmau,0) as slmau, coalesce(ls.chiphint,0) chiphint, ls.diengiaicls, coalesce(ls.nguonkhac,0) as nguonkhac "+
                   " FROM current.dmcls as ls "+
                   "  LEFT OUTER JOIN current.dmloaicls as lls ON ls.maloai = lls.maloai " +
                   " LEFT OUTER JOIN current.mahoack917 as mh ON ls.mack = mh.mack "+
                   " WHERE ls.sudung = 1 and current.isnull(ls.macha,'') = ''    AND ls.gioitinh != " + pGioiTinh.ToString() + pThongTu +  strWhereCK + "   ORDER BY ls.stt, ls.sttxn, ls.tencls");
                    dtChi = GetTable(" SELECT macls, tencls, dvt, coalesce(giabh03,0) as giabh, " + pFields + 
                   ", maloai, kho, current.isnull(macha,' ') as macha,    laybo, sttxn, bhyt, giausd, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh," +
                   "    coalesce(pttraituyen,0) as pttraituyen, thuchien, coalesce(ls.slmau,0) as slmau, coalesce(chiphint,0) chiphint, ls.diengiaicls, coalesce(ls.nguonkhac,0) as nguonkhac  " +
                   " FROM current.dmcls as ls " +
                   "  WHERE coalesce(sudung,0) = 1   and current.isnull(macha,'') != '' AND gioitinh != " + pGioiTinh.ToString() +  pThongTu +  strWhereCK + "      " +
                   "  and current.isnull(macha,'') in (select macls from current.dmcls where sudung = 1  " +
                   " and gioitinh != " + pGioiTinh.ToString() + ") " +
                   " ORDER BY stt, sttxn ");
                }
            }
            else if (pThongTu37 == 2)
            {
                // Before ngaytt37 this branch keeps the tt37 = 1 filter, unlike the pThongTu37 = 1
                // branch, and reads giabh from giabh03.
                if (DateTime.Compare(pNgayVV, ngaytt37) < 0)
                {
                    dt = GetTable(" SELECT ls.macls, ls.tencls, mh.tenck, ls.dvt, coalesce(ls.giabh03,0) as giabh, " + pFields + 
                   ", ls.maloai, ls.kho,    current.isnull(ls.macha,' ') as macha, ls.laybo, ls.sttxn, ls.bhyt, ls.giausd,    coalesce(ls.ktcao,0) as ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen,    tenloai, ls.thuchien, coalesce(ls.slmau,0) as slmau, coalesce(ls.chiphint,0) chiphint, ls.diengiaicls, coalesce(ls.nguonkhac,0) as nguonkhac "+
                   " FROM current.dmcls as ls "+
                   "  LEFT OUTER JOIN current.dmloaicls as lls ON ls.maloai = lls.maloai " +
                   " LEFT OUTER JOIN current.mahoack917 as mh ON ls.mack = mh.mack "+
                   " WHERE ls.sudung = 1   and current.isnull(ls.macha,'') = ''    AND ls.gioitinh != " + pGioiTinh.ToString() + pThongTu +  strWhereCK + "   ORDER BY ls.stt, ls.sttxn, ls.tencls");
                    dtChi = GetTable(" SELECT macls, tencls, dvt, coalesce(giabh03,0) as giabh, " + pFields + 
                     ", maloai, kho, current.isnull(macha,' ') as macha,    laybo, sttxn, bhyt, giausd, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh," +
                     "    coalesce(pttraituyen,0) as pttraituyen, thuchien, coalesce(ls.slmau,0) as slmau, coalesce(chiphint,0) chiphint, ls.diengiaicls, coalesce(ls.nguonkhac,0) as nguonkhac  " +
                     " FROM current.dmcls as ls " +
                     "  WHERE coalesce(sudung,0) = 1   and current.isnull(macha,'') != '' AND gioitinh != " + pGioiTinh.ToString() +  pThongTu +  strWhereCK + "      " +
                     "  and current.isnull(macha,'') in (select macls from current.dmcls where sudung = 1  " +
                     " and gioitinh != " + pGioiTinh.ToString() + ") " +
                     " ORDER BY stt, sttxn ");

                }
                else
                {
                    // On or after ngaytt37, giabh comes from giabh07. Here macha is coalesced to
                    // an empty string rather than a space, so a NULL macha on a top-level row
                    // reads as '' in this branch only.
                    dt = GetTable(" SELECT ls.macls, ls.tencls,mh.tenck, ls.dvt, coalesce(ls.giabh07,0) as giabh, " + pFields + 
                    ", ls.maloai, ls.kho,    COALESCE(ls.macha,'') as macha, ls.laybo, ls.sttxn, ls.bhyt, ls.giausd,    coalesce(ls.ktcao,0) as ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen,    tenloai, ls.thuchien, coalesce(ls.slmau,0) as slmau, coalesce(ls.chiphint,0) chiphint, ls.diengiaicls, coalesce(ls.nguonkhac,0) as nguonkhac "+
                    " FROM current.dmcls as ls "+
                    "  LEFT OUTER JOIN current.dmloaicls as lls ON ls.maloai = lls.maloai " +
                    " LEFT OUTER JOIN current.mahoack917 as mh ON ls.mack = mh.mack "+
                    " WHERE ls.sudung = 1   and current.isnull(ls.macha,'') = ''    AND ls.gioitinh != " + pGioiTinh.ToString() + pThongTu +  strWhereCK + "   ORDER BY ls.stt, ls.sttxn, ls.tencls");
                    // macls is coalesced to '' here, so a NULL child code appears as an empty
                    // string rather than NULL.
                    dtChi = GetTable(" SELECT COALESCE(macls,'') as macls, tencls, dvt, coalesce(giabh07,0) as giabh, " + pFields + 
                    ", maloai, kho, COALESCE(macha,'') as macha,    laybo, sttxn, bhyt, giausd, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh," +
                    "    coalesce(pttraituyen,0) as pttraituyen, thuchien, coalesce(ls.slmau,0) as slmau, coalesce(chiphint,0) chiphint, ls.diengiaicls, coalesce(ls.nguonkhac,0) as nguonkhac  " +
                    " FROM current.dmcls as ls " +
                    "  WHERE coalesce(sudung,0) = 1   and current.isnull(macha,'') != '' AND gioitinh != " + pGioiTinh.ToString() +  pThongTu +  strWhereCK + "      " +
                    "  and current.isnull(macha,'') in (select macls from current.dmcls where sudung = 1  " +
                    " and gioitinh != " + pGioiTinh.ToString() + ") " +
                    " ORDER BY stt, sttxn ");

                }
            }
                       
            // If pThongTu37 is none of 0, 1 or 2, no query runs and both tables stay the empty
            // ones created at the top, with no columns. The relation below then gets a null macls
            // column and its constructor throws.
            ds.Tables.Add(dt);
            ds.Tables.Add(dtChi);
            ds.AcceptChanges();

            // GetChildRows on a top-level row, through ChiTiet, returns the child rows whose macha
            // equals its macls.
            DataRelation rel = new DataRelation("ChiTiet", ds.Tables[0].Columns["macls"], ds.Tables[1].Columns["macha"], false);
            ds.Relations.Add(rel);
            return ds;                      
        }

        /// <summary>
        /// Same logic as the overload above, restricted to one unit through current.clskhoa.
        /// Top-level rows must be linked to pMaKhoa themselves, while child rows are included when
        /// their parent code is linked, whether or not the child is.
        /// </summary>
        public DataSet GetCLS_TheoKhoa(int pGioiTinh, int pThongTu37, DateTime pNgayVV, string pMaKhoa)
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            DataTable dtChi = new DataTable();
            // Doubling single quotes keeps the value inside the SQL string literals built below,
            // so a code ab'c is embedded as 'ab''c'; null becomes an empty string.
            pMaKhoa = (pMaKhoa ?? "").Replace("'", "''");

            DateTime ngaytt03 = new DateTime(2016, 3, 1, 0, 0, 0);
            object value = ClsThamSo.GetThamSo("ngaytt37");
            DateTime ngaytt37 = Convert.ToDateTime(value);

            string pFields = "";
            int thongtu02 = Convert.ToInt16("0" + ClsThamSo.GetThamSo("thongtu02"));
            object oNgayTT = ClsThamSo.GetThamSo("ngaytt02");
            // Unlike the other overload, which requires dd/MM/yyyy, this reads ngaytt02 with
            // Convert.ToDateTime. A string value is therefore parsed by the current culture's
            // rules and can yield a different date from the same text.
            DateTime NgayTT02 = thongtu02 == 0 ? DateTime.MinValue : Convert.ToDateTime(oNgayTT);

            string pThongTu = "";
            if (pThongTu37 == 0)
            {
                pThongTu = " AND coalesce(ls.tt37,0) = 0 ";
            }
            else
            {
                pThongTu = " AND coalesce(ls.tt37,0) = 1 ";
            }

            // Price columns are chosen exactly as in GetCLS(int, int, DateTime).
            if (thongtu02 == 0)
            {
                if (pThongTu37 == 0)
                {
                    pFields = " COALESCE(ls.giadan,0) as giadan, coalesce(ls.giadv,0) as giadv ";
                }
                else if(pThongTu37 == 1)
                {
                    if (DateTime.Compare(pNgayVV, ngaytt03) < 0)
                    {
                        pFields = " COALESCE(ls.giadan,0) as giadan, coalesce(ls.giadv,0) as giadv ";
                    }
                    else
                    {
                        pFields = " COALESCE(ls.giadan03,0) as giadan, coalesce(ls.giadv03,0) as giadv ";
                    }
                }
                else if (pThongTu37 == 2)
                {
                    if (DateTime.Compare(pNgayVV, ngaytt37) < 0)
                    {
                        pFields = " COALESCE(ls.giadan03,0) as giadan, coalesce(ls.giadv03,0) as giadv ";
                    }
                    else
                    {
                        pFields = " COALESCE(ls.giadan07,0) as giadan, coalesce(ls.giadv07,0) as giadv ";
                    }
                }
            }
            else if (thongtu02 == 1)
            {
                if (DateTime.Compare(pNgayVV, NgayTT02) < 0)
                {
                    pFields = " COALESCE(ls.giadan,0) as giadan, coalesce(ls.giadv,0) as giadv ";
                }
                else
                {
                    pFields = " COALESCE(ls.giadan03,0) as giadan, coalesce(ls.giadv03,0) as giadv ";
                }
            }
            else if (thongtu02 == 2)
            {
                if (DateTime.Compare(pNgayVV, NgayTT02) < 0)
                {
                    pFields = " COALESCE(ls.giadan03,0) as giadan, coalesce(ls.giadv03,0) as giadv ";
                }
                else
                {
                    pFields = " COALESCE(ls.giadan07,0) as giadan, coalesce(ls.giadv07,0) as giadv ";
                }
            }

            DataTable table403 = new DataTable();
            table403 = GetTable("SELECT * FROM current.dmcls WHERE COALESCE(macls,'') = '' ");

            string strWhereCK = "";
            if (Convert.ToInt16(ClsThamSo.GetThamSo("cknoitru")) == 1 || Convert.ToInt16(ClsThamSo.GetThamSo("cknoitru")) == 2)
                strWhereCK = " ";
            else
                strWhereCK = " AND ls.kho != 'KB' ";
           
            // The INNER JOIN on clskhoa drops top-level entries not linked to pMaKhoa. If clskhoa
            // holds the same macls and madv pair more than once, the row appears once per link.
            if (pThongTu37 == 0)
            {
                //Xac định dm CLS của khoa
                dt = GetTable(" SELECT ls.macls, ls.tencls,mh.tenck, ls.dvt, coalesce(ls.giabh,0) as giabh, " + pFields + ", ls.maloai, ls.kho, " +
                "    current.isnull(ls.macha,' ') as macha, ls.laybo, ls.sttxn, ls.bhyt, ls.giausd, " +
                "    coalesce(ls.ktcao,0) as ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen, " +
                "    tenloai, ls.thuchien, coalesce(ls.slmau,0) as slmau, coalesce(ls.chiphint,0) chiphint, ls.diengiaicls, coalesce(ls.nguonkhac,0) as nguonkhac " +
                " FROM current.dmcls as ls " +
                "   INNER JOIN current.clskhoa as k ON ls.macls = k.macls AND k.madv = '" + pMaKhoa + "'" +
                "   LEFT OUTER JOIN current.dmloaicls as lls ON ls.maloai = lls.maloai " +
                " LEFT OUTER JOIN current.mahoack917 as mh ON ls.mack = mh.mack "+
                " WHERE ls.sudung = 1 and current.isnull(ls.macha,'') = '' " +
                "   AND ls.gioitinh != " + pGioiTinh.ToString() + pThongTu + strWhereCK +
                " ORDER BY ls.stt, ls.sttxn, ls.tencls");
               
                // Child rows join clskhoa on macha, so they follow their parent's link. The ls
                // prefix on macls is needed because clskhoa also has a macls column.
                dtChi = GetTable(" SELECT ls.macls, tencls, dvt, coalesce(giabh,0) as giabh, " + pFields + ", maloai, kho, current.isnull(macha,' ') as macha, " +
                "    laybo, sttxn, bhyt, giausd, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh, " +
                "    coalesce(pttraituyen,0) as pttraituyen, thuchien, coalesce(ls.slmau,0) as slmau, coalesce(chiphint,0) chiphint, ls.diengiaicls, coalesce(ls.nguonkhac,0) as nguonkhac " +                
                " FROM current.dmcls as ls " +
                "   INNER JOIN current.clskhoa as k ON ls.macha = k.macls AND k.madv = '" + pMaKhoa + "'" +
                "  WHERE coalesce(sudung,0) = 1 " +
                "   and current.isnull(macha,'') != '' AND gioitinh != " + pGioiTinh.ToString() + pThongTu + strWhereCK +
                "       and current.isnull(macha,'') in (select macls from current.dmcls where sudung = 1  and gioitinh != " + pGioiTinh.ToString() + ") " +
                " ORDER BY ls.stt, sttxn ");

            }
            else if (pThongTu37 == 1)
            {
                // As in GetCLS, the tt37 filter is reset to 0 before the fixed cutoff.
                if (DateTime.Compare(pNgayVV, ngaytt03) < 0)
                {
                    pThongTu = " AND coalesce(ls.tt37,0) = 0 ";
                    dt = GetTable(" SELECT ls.macls, ls.tencls, mh.tenck, ls.dvt, coalesce(ls.giabh,0) as giabh, " + pFields + 
                    ", ls.maloai, ls.kho,    current.isnull(ls.macha,' ') as macha, ls.laybo, ls.sttxn, ls.bhyt, ls.giausd,    coalesce(ls.ktcao,0) as ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen,    tenloai, ls.thuchien, coalesce(ls.slmau,0) as slmau, coalesce(ls.chiphint,0) chiphint, ls.diengiaicls, coalesce(ls.nguonkhac,0) as nguonkhac  " +
                    " FROM current.dmcls as ls  " +
                    "   INNER JOIN current.clskhoa as k ON ls.macls = k.macls AND k.madv = '" + pMaKhoa + "'" +
                    "   LEFT OUTER JOIN current.dmloaicls as lls ON ls.maloai = lls.maloai  " +
                    " LEFT OUTER JOIN current.mahoack917 as mh ON ls.mack = mh.mack " +
                    " WHERE ls.sudung = 1  and current.isnull(ls.macha,'') = ''    AND ls.gioitinh != " + pGioiTinh.ToString() + pThongTu + strWhereCK+ "   ORDER BY ls.stt, ls.sttxn, ls.tencls");
                    
                    dtChi = GetTable(" SELECT ls.macls, tencls, dvt, coalesce(giabh,0) as giabh, " + pFields + 
                    ", maloai, kho, current.isnull(macha,' ') as macha,    laybo, sttxn, bhyt, giausd, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh,    coalesce(pttraituyen,0) as pttraituyen, thuchien, coalesce(ls.slmau,0) as slmau, coalesce(chiphint,0) chiphint, ls.diengiaicls, coalesce(ls.nguonkhac,0) as nguonkhac  " +
                    " FROM current.dmcls as ls  " +
                    "   INNER JOIN current.clskhoa as k ON ls.macha = k.macls AND k.madv = '" + pMaKhoa + "'" +
                    "  WHERE coalesce(sudung,0) = 1   and current.isnull(macha,'') != '' AND gioitinh != " + pGioiTinh.ToString() + pThongTu + strWhereCK + "       and current.isnull(macha,'') in (select macls from current.dmcls where sudung = 1   and gioitinh != " + pGioiTinh.ToString() + ")  ORDER BY ls.stt, sttxn");
                }
                else
                {
                    dt = GetTable(" SELECT ls.macls, ls.tencls, mh.tenck, ls.dvt, coalesce(ls.giabh03,0) as giabh, " + pFields + 
                    ", ls.maloai, ls.kho,    current.isnull(ls.macha,' ') as macha, ls.laybo, ls.sttxn, ls.bhyt, ls.giausd,    coalesce(ls.ktcao,0) as ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen,    tenloai, ls.thuchien, coalesce(ls.slmau,0) as slmau, coalesce(ls.chiphint,0) chiphint, ls.diengiaicls, coalesce(ls.nguonkhac,0) as nguonkhac  " +
                    " FROM current.dmcls as ls "+
                    "   INNER JOIN current.clskhoa as k ON ls.macls = k.macls AND k.madv = '" + pMaKhoa + "'" +
                    "   LEFT OUTER JOIN current.dmloaicls as lls ON ls.maloai = lls.maloai  " +
                    " LEFT OUTER JOIN current.mahoack917 as mh ON ls.mack = mh.mack "+
                    " WHERE ls.sudung = 1 and current.isnull(ls.macha,'') = ''    AND ls.gioitinh != " + pGioiTinh.ToString() + pThongTu + strWhereCK + "   ORDER BY ls.stt, ls.sttxn, ls.tencls");
                    
                    dtChi = GetTable(" SELECT ls.macls, tencls, dvt, coalesce(giabh03,0) as giabh, " + pFields + 
                    ", maloai, kho, current.isnull(macha,' ') as macha,    laybo, sttxn, bhyt, giausd, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh,    coalesce(pttraituyen,0) as pttraituyen, thuchien, coalesce(ls.slmau,0) as slmau, coalesce(chiphint,0) chiphint, ls.diengiaicls, coalesce(ls.nguonkhac,0) as nguonkhac  " +
                    " FROM current.dmcls as ls " +
                    "   INNER JOIN current.clskhoa as k ON ls.macha = k.macls AND k.madv = '" + pMaKhoa + "'" +
                    "  WHERE coalesce(sudung,0) = 1   and current.isnull(macha,'') != '' AND gioitinh != " + pGioiTinh.ToString() + pThongTu + strWhereCK + "       and current.isnull(macha,'') in (select macls from current.dmcls where sudung = 1   and gioitinh != " + pGioiTinh.ToString() + ")  ORDER BY ls.stt, sttxn");
                }
            }
            else if (pThongTu37 == 2)
            {
                if (DateTime.Compare(pNgayVV, ngaytt37) < 0)
                {
                    dt = GetTable(" SELECT ls.macls, ls.tencls, mh.tenck, ls.dvt, coalesce(ls.giabh03,0) as giabh, " + pFields + 
                    ", ls.maloai, ls.kho,    current.isnull(ls.macha,' ') as macha, ls.laybo, ls.sttxn, ls.bhyt, ls.giausd,    coalesce(ls.ktcao,0) as ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen,    tenloai, ls.thuchien, coalesce(ls.slmau,0) as slmau, coalesce(ls.chiphint,0) chiphint, ls.diengiaicls, coalesce(ls.nguonkhac,0) as nguonkhac " +
                    " FROM current.dmcls as ls  " +
                    "   INNER JOIN current.clskhoa as k ON ls.macls = k.macls AND k.madv = '" + pMaKhoa + "'" +
                    "   LEFT OUTER JOIN current.dmloaicls as lls ON ls.maloai = lls.maloai  " +
                    " LEFT OUTER JOIN current.mahoack917 as mh ON ls.mack = mh.mack " +
                    " WHERE ls.sudung = 1   and current.isnull(ls.macha,'') = ''    AND ls.gioitinh != " + pGioiTinh.ToString() + pThongTu + strWhereCK+ "   ORDER BY ls.stt, ls.sttxn, ls.tencls");
                    
                    dtChi = GetTable(" SELECT ls.macls, tencls, dvt, coalesce(giabh03,0) as giabh, " + pFields + 
                    ", maloai, kho, current.isnull(macha,' ') as macha,    laybo, sttxn, bhyt, giausd, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh,    coalesce(pttraituyen,0) as pttraituyen, thuchien, coalesce(ls.slmau,0) as slmau, coalesce(chiphint,0) chiphint, ls.diengiaicls, coalesce(ls.nguonkhac,0) as nguonkhac  " +
                    " FROM current.dmcls as ls  " +
                    "   INNER JOIN current.clskhoa as k ON ls.macha = k.macls AND k.madv = '" + pMaKhoa + "'" +
                    "  WHERE coalesce(sudung,0) = 1   and current.isnull(macha,'') != '' AND gioitinh != " + pGioiTinh.ToString() + pThongTu + strWhereCK + "       and current.isnull(macha,'') in (select macls from current.dmcls where sudung = 1   and gioitinh != " + pGioiTinh.ToString() + ")  ORDER BY ls.stt, sttxn");

                }
                else
                {
                    dt = GetTable(" SELECT ls.macls, ls.tencls,mh.tenck, ls.dvt, coalesce(ls.giabh07,0) as giabh, " + pFields +
                    ", ls.maloai, ls.kho,    COALESCE(ls.macha,'') as macha, ls.laybo, ls.sttxn, ls.bhyt, ls.giausd,    coalesce(ls.ktcao,0) as ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen,    tenloai, ls.thuchien, coalesce(ls.slmau,0) as slmau, coalesce(ls.chiphint,0) chiphint, ls.diengiaicls, coalesce(ls.nguonkhac,0) as nguonkhac  " +
                    " FROM current.dmcls as ls  " +
                    "   INNER JOIN current.clskhoa as k ON ls.macls = k.macls AND k.madv = '" + pMaKhoa + "'" +
                    "   LEFT OUTER JOIN current.dmloaicls as lls ON ls.maloai = lls.maloai  " +
                    " LEFT OUTER JOIN current.mahoack917 as mh ON ls.mack = mh.mack " +
                    " WHERE ls.sudung = 1   and current.isnull(ls.macha,'') = ''    AND ls.gioitinh != " + pGioiTinh.ToString() + pThongTu + strWhereCK + "   ORDER BY ls.stt, ls.sttxn, ls.tencls");
                    
                    dtChi = GetTable(" SELECT COALESCE(ls.macls,'') as macls, tencls, dvt, coalesce(giabh07,0) as giabh, " + pFields + 
                    ", maloai, kho, COALESCE(macha,'') as macha,    laybo, sttxn, bhyt, giausd, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh,    coalesce(pttraituyen,0) as pttraituyen, thuchien, coalesce(ls.slmau,0) as slmau, coalesce(chiphint,0) chiphint, ls.diengiaicls, coalesce(ls.nguonkhac,0) as nguonkhac  " +
                    " FROM current.dmcls as ls " +
                    "   INNER JOIN current.clskhoa as k ON ls.macha = k.macls AND k.madv = '" + pMaKhoa + "'" +
                    "  WHERE coalesce(sudung,0) = 1   and current.isnull(macha,'') != '' AND gioitinh != " + pGioiTinh.ToString() + pThongTu + strWhereCK + "       and current.isnull(macha,'') in (select macls from current.dmcls where sudung = 1   and gioitinh != " + pGioiTinh.ToString() + ")  ORDER BY ls.stt, sttxn");

                }
            }    
            ds.Tables.Add(dt);
            ds.Tables.Add(dtChi);
            ds.AcceptChanges();

            DataRelation rel = new DataRelation("ChiTiet", ds.Tables[0].Columns["macls"], ds.Tables[1].Columns["macha"], false);
            ds.Relations.Add(rel);
            return ds;                      
        }
       
		/// <summary>
		/// Lay toan bo danh muc cls cho chuc nang Giam doanh thu
		/// </summary>
		/// <param name="pKho">pKho cua CLS bo: 'XN', 'CDHA', 'PT', 'TM', ... (mo ta tung dich vu danh muc CLS)</param>
		public DataTable GetGBDichVu(string pKho)
        {
            // Selects active rows whose kho is in the list, with no macha filter, so parents and
            // children both appear. kho = ANY(:kho) compares against a PostgreSQL array, so the
            // whole list travels as one parameter. giabh, giadan and giadv come straight from
            // their base columns.
            string SQL = " SELECT macls, tencls, dvt, giabh, giadan, giadv, maloai, kho, coalesce(macha,' ')as macha, laybo, " +
            " sttxn, bhyt, coalesce(giausd,0) as giausd, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh, " +
            " coalesce(pttraituyen,0) as pttraituyen, coalesce(chiphint,0) as chiphint " +
             " FROM current.dmcls " +            
            " WHERE kho = ANY(:kho)   AND COALESCE(sudung,0) = 1" +
            " ORDER BY stt, sttxn, tencls";
            NpgsqlCommand command = new NpgsqlCommand(SQL, bsConn);
            // Npgsql sends the string array as a text array. A null or empty pKho gives an empty
            // array, and ANY over an empty array is false, so no rows come back.
            command.Parameters.AddWithValue(":kho", SplitKhoList(pKho));
            DataTable dt = getDATA(command);
            return dt ;                      
        }

        /// <summary>
        /// Turns a comma-separated list into plain values. Example: "'XN', 'CDHA',,PT" splits into
        /// "'XN'", " 'CDHA'" and "PT", and trimming plus quote stripping give XN, CDHA and PT.
        /// Empty pieces between commas are dropped, but a piece of only spaces trims to an empty
        /// string and stays in the array.
        /// </summary>
        private static string[] SplitKhoList(string pKho)
        {
            string[] parts = (pKho ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; i++)
            {
                string item = parts[i].Trim();
                // Quotes are stripped only when the trimmed piece has at least two characters and
                // starts and ends with a quote; a doubled quote inside, as in 'a''b', becomes a
                // single one. Splitting on commas happens before quotes are examined, so a quoted
                // value containing a comma ends up as two pieces, each keeping one quote.
                if (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'"))
                    item = item.Substring(1, item.Length - 2).Replace("''", "'");
                parts[i] = item;
            }
            return parts;
        }

		/// <summary>
		/// Kiem tra xem dich vu chi co the chi theo gioi tinh nam, nu
		/// </summary>
		/// <param name="pMaCLS">Ma CLS cha</param>
		/// <param name="pGioiTinh">Gioi tinh benh nhan</param>
		public DataTable GetCLSCon(string pMaCLS, int pGioiTinh)
        {
            // A null pMaCLS becomes '', which matches rows whose macha is NULL or empty, that is
            // top-level entries rather than children.
            pMaCLS = (pMaCLS ?? "").Replace("'", "''");
            // A NULL gioitinh counts as 0, and a row is kept when its gioitinh equals pGioiTinh or
            // is 2. With pGioiTinh = 1, rows with 1 or 2 are returned and rows with 0 or NULL are
            // not. Only rows with sudung 1 are read.
            DataTable dt = GetTable(" SELECT macls, tencls, dvt, giabh, giadan, giadv, maloai, kho, coalesce(macha,' ') as macha, " +
            "      laybo, sttxn, bhyt, giausd, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh, " +
            "      coalesce(pttraituyen,0) as pttraituyen, coalesce(chiphint,0) as chiphint " +
             " FROM current.dmcls " +             
            " WHERE coalesce(macha,'') = '" + pMaCLS + "'" +
            " AND COALESCE(sudung,0) = 1  " +
            " AND (coalesce(gioitinh,0) =" + pGioiTinh.ToString() + " " +
            " OR coalesce(gioitinh,0) =2 ) " +
            "ORDER BY stt, sttxn ");
            return dt;                      
        }

        /// <summary>
        /// Lists active top-level entries not yet linked to madv, ordered by stt and macls;
        /// getDMCLS_KHOA lists the linked ones.
        /// </summary>
        public DataTable getDMCLS(string madv)
        {
            string strSQL = "";
            DataTable dtReturn = new DataTable();
            try
            {

                strSQL += " SELECT dm.macls, dm.tencls, dm.dvt, dm.maloai, l.tenloai, mh.tenck " +
                          " FROM current.dmcls dm " +
                          "   LEFT JOIN current.dmloaicls l ON dm.maloai = l.maloai " +
                          "   LEFT OUTER JOIN current.mahoack917 as mh ON dm.mack = mh.mack " +
                          " WHERE COALESCE(dm.sudung, 0) = 1" +
                          "    AND COALESCE(dm.macha, '') = ''" +
                          "    AND dm.macls NOT IN ( " +
                          "                            SELECT k.macls " +
                          "                             FROM current.clskhoa k " +
                          "                                 INNER JOIN current.dmcls dm ON k.macls = dm.macls " +
                          "                             WHERE k.madv = :madv " +
                          "                         ) " +
                          " ORDER BY dm.stt, dm.macls ";

                NpgsqlCommand command = new NpgsqlCommand(strSQL, bsConn);
                // madv is bound as a parameter, so quotes in it need no escaping.
                command.Parameters.AddWithValue(":madv", madv);

                dtReturn = getDATA(command);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtReturn;
        }

        public DataTable getDMCLS_KHOA(string madv)
        {
            string strSQL = "";
            DataTable dtReturn = new DataTable();
            try
            {
                // Returns every link for madv, joined to dmcls for names; the inner join drops
                // links whose macls has no dmcls row. There is no sudung or macha filter and no
                // ORDER BY, so inactive or child codes can appear and row order is up to the
                // database.
                strSQL += " SELECT k.macls, dm.tencls, dm.dvt, dm.maloai, l.tenloai, mh.tenck " +
                          " FROM current.clskhoa k " +
                          "    INNER JOIN current.dmcls dm ON k.macls = dm.macls " +
                          "    LEFT JOIN current.dmloaicls l ON dm.maloai = l.maloai " +
                          "    LEFT OUTER JOIN current.mahoack917 as mh ON dm.mack = mh.mack "+
                          "WHERE k.madv = :madv ";
                NpgsqlCommand command = new NpgsqlCommand(strSQL, bsConn);
                command.Parameters.AddWithValue(":madv", madv);
                dtReturn =  getDATA(command);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtReturn;
        }

        /// <summary>
        /// Runs the given command through an NpgsqlDataAdapter into a new DataTable. Fill opens the
        /// command's connection if it is closed and closes it again afterwards, and leaves an
        /// already open connection open.
        /// </summary>
        private DataTable getDATA(NpgsqlCommand command)
        {
            DataTable dtreturn = new DataTable();
            try
            {
                NpgsqlDataAdapter nda = new NpgsqlDataAdapter();
                nda.SelectCommand = command;
                
                nda.Fill(dtreturn);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtreturn;
        }

        /// <summary>
        /// Replaces the whole set of links for pMaDV: every clskhoa row with that madv is deleted,
        /// then one row is inserted per row of pTable. Both steps share one transaction, so a
        /// failure anywhere leaves the previous links in place. An empty pTable leaves the unit
        /// with no links, the same as DeleteCLSKHOA. The method returns true only after commit;
        /// errors are shown by MsgBoxAdv.Error and reported as false rather than thrown.
        /// </summary>
        public bool UpdateCLSKHOA(DataTable pTable, string pMaDV, string pMaNV)
        {
            bool blnReturn = false;
            // BeginTransaction sits outside the try, so if it throws, for example on a closed
            // connection, the exception reaches the caller with no message box and no rollback.
            trans = bsConn.BeginTransaction();
            try
            {
                // Field names and types are positional and must line up with the value array built
                // for each row: macls, then pMaDV into madv, then pMaNV into manv.
                arrField = new String[] { "macls", "madv", "manv" };
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };


                PgDelete("madv", clsTableName.clskhoa, pMaDV, trans);              


                foreach (DataRow dr in pTable.Rows)
                {
                    // pTable needs a macls column, or the indexer throws and everything rolls
                    // back. A macls repeated in pTable is inserted once per occurrence; if the
                    // database rejects that, the whole call rolls back.
                    PgInsert(arrField, arrType, clsTableName.clskhoa, new Object[] { dr["macls"], pMaDV, pMaNV }, trans);
                }

                trans.Commit();
                blnReturn = true;
            }
            catch (Exception ex)
            {
                // Rolling back also undoes the delete above, so the unit's earlier links survive a
                // failed insert.
                trans.Rollback();
                MsgBoxAdv.Error(ex.Message);
            }
            return blnReturn;
        }

        /// <summary>
        /// Removes every clskhoa row for pMaDV in its own transaction. It returns true after
        /// commit; on error it rolls back, shows the message and returns false.
        /// </summary>
        public bool DeleteCLSKHOA(string pMaDV)
        {
            bool blnReturn = false;
            trans = bsConn.BeginTransaction();
            try
            {
                PgDelete("madv", clsTableName.clskhoa, pMaDV, trans);
                trans.Commit();
                blnReturn = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                MsgBoxAdv.Error(ex.Message);
            }
            return blnReturn;
        }

    }
}
