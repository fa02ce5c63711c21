/*
 * Reads and writes the order rows kept in the chidinhcls tables, together with the catalog, room,
 * bed, note and document tables around them, over the PostgreSQL connection held in bsConn. Read
 * methods build SQL text and run it through NpgsqlDataAdapter or the inherited GetTable, GetOneRow
 * and GetTen helpers. They return DataTables, Hashtables or DataSets; the DataSet variants put
 * top-level items in table 0 and child items in table 1, linked by a relation named ChiTiet. Write
 * methods begin a transaction in the shared trans field and run PgInsert, PgUpdate or their own
 * command. Most then log through ClsOtherMethods.GhiNhatKy in the same transaction and commit, or
 * roll back and rethrow. Several reads choose the tbl_c_ or tbl_s_ table variant through
 * CheckKetChuyen on the month given to the constructor.
 */
using System;
using System.Data;
using System.Drawing.Text;
using System.Windows.Forms;

using System.Collections;

using Npgsql;
using NpgsqlTypes;
using LibraryApp;
using OTH;
using DataAccess.Entity;

namespace DataAccess.Adapter
{
    /// <summary>
    /// Inherits bsConn, TableName and the query helpers GetTable, GetOneRow, GetTen, GetOneValue,
    /// PgInsert and PgUpdate from PgFunctions. Per-call state lives in instance fields that each
    /// method overwrites, so one instance should serve one call at a time: a second transactional
    /// call would replace trans before the first one commits or rolls back.
    /// </summary>
    public class ChiDinhCLSAdapter : PgFunctions, IAdapter
    {
        /// <summary>
        /// Holds the transaction of the write method now running. Each such method assigns it from
        /// bsConn.BeginTransaction and passes it to PgInsert, PgUpdate or GhiNhatKy. It then
        /// commits or rolls back this same field, so the field must keep that transaction from
        /// begin to commit.
        /// </summary>
        NpgsqlTransaction trans;
        /// <summary>
        /// Adapter reused by the read methods that fill the dt field; each call replaces it with a
        /// new NpgsqlDataAdapter bound to the command it has just built.
        /// </summary>
        NpgsqlDataAdapter da;
        /// <summary>
        /// Returned directly by GetCLS, both GetLSCLS overloads and several GetChiDinh methods.
        /// Each call assigns a new DataTable before filling it, so a table already handed to a
        /// caller is never refilled by a later call.
        /// </summary>
        DataTable dt;
        /// <summary>
        /// Command shared by the methods that assign it; methods that declare their own pgCmd or
        /// npgCmd local leave this field as it was.
        /// </summary>
        NpgsqlCommand cmd;

        /// <summary>
        /// aFields, aTypes and aValues are parallel arrays consumed by PgInsert: index n of each
        /// names, types and supplies the same column, so a column added to one must be added at the
        /// same index in the others. Insert fills all three with 60 entries; Update fills aFields
        /// and aTypes with 57 and passes its values inline.
        /// </summary>
        string[] aFields = null;
        NpgsqlDbType[] aTypes = null;
        object[] aValues = null;
        /// <summary>
        /// Insert target handed to PgInsert; Insert, Update and Delete each set it to
        /// current.chidinhcls before any insert runs.
        /// </summary>
        string pTable = "";
        /// <summary>
        /// Month key from the constructor. CheckKetChuyen receives it, and a true result sends
        /// reads to the tbl_s_ table names instead of the tbl_c_ ones.
        /// </summary>
        string strThang;

        /// <summary>
        /// Set by casting the IEntity argument in Insert, Update and Delete. Insert and Update read
        /// header values such as Mabn, Maba and Ngaykcb from it and per-item values from its
        /// Chidinh rows; Delete reads its key values from the Cls indexer.
        /// </summary>
        ChiDinhCLS chidinhcls;
        /// <summary>
        /// Source of table names; every name it returns is concatenated straight into SQL text, so
        /// each must be a valid qualified table name.
        /// </summary>
        clsTableName ClsTableName = new clsTableName();
        /// <summary>
        /// Used only for CheckKetChuyen, which decides whether the tbl_c_ or the tbl_s_ tables are
        /// queried.
        /// </summary>
        private CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();
        
        /// <summary>
        /// Keeps pThang for later CheckKetChuyen calls and takes the shared connection from
        /// ClsConnection.conn. Nothing here opens that connection, so it must already be open
        /// before any method runs a command or begins a transaction.
        /// </summary>
        public ChiDinhCLSAdapter(string pThang)
        {
            strThang = pThang;
            bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Turns a value into text that can sit between single quotes in SQL: null becomes an empty
        /// string and each apostrophe is doubled, so O'Hara becomes O''Hara. Callers still add the
        /// surrounding quotes themselves.
        /// </summary>
        private static string EscSql(string pValue)
        {
            return (pValue ?? "").Replace("'", "''");
        }
        
        /// <summary>
        /// Returns one patient's live orders (xoa '0') for a single calendar day, with item name
        /// and ordering staff attached. Because ngaykcb is cast to date, every order between
        /// midnight and midnight of pNgayKCB matches. Any exception is swallowed and null is
        /// returned instead of a table, so callers must check for null before using the result.
        /// </summary>
        public DataTable GetCLS(string pMaBN, DateTime pNgayKCB)
        {
            dt = new DataTable();
            try
            {
                // giadan, giadv, laybo, stt and trangthai are emitted as the constant 0 so the
                // result carries those columns even though this query has no values for them. The
                // 0/1 columns dichvu and miengiam go through int to boolean, so a stored 1 arrives
                // as true. The bacsi text joins manv, holot and ten with ||, which yields null
                // whenever any part is null.
                string strSQL = " SELECT mabn, makb, madt, CD.madv, maphong, (CD.manv || '-' || holot || ' ' || ten) as bacsi, "
                                    + "  CD.macls, tencls, soluong, (dichvu :: int :: boolean) as dichvu, (miengiam :: int :: boolean) as miengiam, "
                                    + " cd.ptmiengiam, chenhlech, dongia, 0 as giadan, 0 as giadv, CD.giabh, thanhtien, thanhtienmg, "
                                    + " macha, 0 as laybo, 0 as stt, 0 as trangthai, ngaykcb, dathu, mathe"
                                    + " FROM " + ClsTableName.tbl_c_chidinhcls + " AS CD "
                                    + " LEFT OUTER JOIN " + ClsTableName.tbl_dmcls + " AS CLS       "
                                    + "       ON CD.macls =  CLS.macls"
                                    + " LEFT OUTER JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV       "
                                    + "       ON CD.manv =  NV.manv"
                                    + " WHERE mabn=:mabn AND xoa ='0'  "
                                    + "  AND ngaykcb::date =:ngaykcb "
                                    ;
                cmd = new NpgsqlCommand(strSQL, bsConn);
                // Both filters are bound parameters. The Date type sends only the date part of
                // pNgayKCB, which matches the ::date cast on the column side.
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                cmd.Parameters.Add(new NpgsqlParameter("ngaykcb", NpgsqlDbType.Date)).Value = pNgayKCB;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Lists the items ordered for a patient on one day across outpatient visits and inpatient
        /// stays, each row showing its top-level group. The first half reaches orders through the
        /// visit table on mabn and makb, the second through the inpatient table on mabn and maba.
        /// UNION drops rows identical in every column, so an order reachable both ways appears
        /// once. Items whose kho is KB or GB are left out.
        /// </summary>
        public DataTable GetLSCLS(string pMaBN, DateTime pNgay)
        {

            dt = new DataTable();
            // The cha subquery lists catalog items without a macha of their own. When an ordered
            // item's macha points to one of them, macha and tenclscha show that parent; otherwise
            // they show the item itself, so item X with macha P yields P and P's name while a
            // top-level item R yields R. Tests on cd and cls in WHERE drop visit rows that have no
            // matching order.
            string strSQL = " SELECT case when coalesce(cha.macls,'') ='' then cd.macls else cha.macls end as macha, "
                + "      cast(to_char(cd.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien, "
                + "      case when coalesce(cha.tencls,'') ='' then cls.tencls else cha.tencls end as tenclscha, "
                + "      cd.macls, cls.tencls, soluong, cd.thangkt, cd.namkt, cd.dath, cd.ngaykcb, "
                + "      cd.manv, (nv.holot || ' ' || nv.ten ||' (Chẩn đoán: ['|| cd.maicd ||'] ' || cd.kqcdoan ||')') as bacsi "
                + " FROM " + ClsTableName.tbl_c_khambenh + " AS kb  "
                + " LEFT OUTER JOIN " + ClsTableName.tbl_c_chidinhcls + " AS cd ON (kb.mabn = cd.mabn and kb.makb = cd.makb) "
                + " LEFT OUTER JOIN " + ClsTableName.tbl_dmcls + " AS cls ON cd.macls =  cls.macls"
                + " LEFT OUTER JOIN " + ClsTableName.tbl_dmnhanvien + " AS nv ON kb.manv = nv.manv "
                + " LEFT OUTER JOIN (select macls , tencls  from " + ClsTableName.tbl_dmcls + " as clscha where current.isnull(clscha.macha,'') = '') as cha"
                + " ON cls.macha = cha.macls"
                + " WHERE kb.mabn=:mabn AND cd.xoa = '0'     "
                + "      AND (cd.ngaykcb::date) =:ngaykcb "
                + " and cls.kho not in ('KB','GB') "
                + " UNION "
                + " SELECT  case when coalesce(cha.macls,'') ='' then cd.macls else cha.macls end as macha, "
                + "      cast(to_char(cd.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien, "
                + "      case when coalesce(cha.tencls,'') ='' then cls.tencls else cha.tencls end as tenclscha, "
                + "      cd.macls, cls.tencls, soluong, cd.thangkt, cd.namkt, cd.dath, cd.ngaykcb, "
                + "      cd.manv, (nv.holot || ' ' || nv.ten ||' (Chẩn đoán: ['|| cd.maicd ||'] ' || cd.kqcdoan ||')') as bacsi "
                + " FROM " + ClsTableName.tbl_c_bnnoitru + " AS nt "
                + " LEFT OUTER JOIN " + ClsTableName.tbl_c_chidinhcls + " AS cd ON (nt.mabn = cd.mabn and nt.maba = cd.maba)"
                + " LEFT OUTER JOIN " + ClsTableName.tbl_dmcls + " AS cls ON cd.macls =  cls.macls"
                + " LEFT OUTER JOIN " + ClsTableName.tbl_dmnhanvien + " AS nv ON cd.manv = nv.manv"
                + " LEFT OUTER JOIN (select macls , tencls  from " + ClsTableName.tbl_dmcls + " as clscha where coalesce(clscha.macha,'') = '') as cha"
                + " ON cls.macha = cha.macls"
                + " WHERE nt.mabn=:mabn"
                + "      AND cd.xoa ='0'"
                + "      AND (cd.ngaykcb::date) =:ngaykcb"
                + " and cls.kho not in ('KB','GB') "
                ;

            // The bacsi name comes from the visit's manv in the first half and from the order's
            // manv in the second. There is no catch here, unlike GetCLS, so a database error
            // reaches the caller instead of turning into null.
            cmd = new NpgsqlCommand(strSQL, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
            cmd.Parameters.Add(new NpgsqlParameter("ngaykcb", NpgsqlDbType.Date)).Value = pNgay;
            da = new NpgsqlDataAdapter();
            da.SelectCommand = cmd;
            da.Fill(dt);
            return dt;
        }
        

        /// <summary>
        /// Returns every live order of one inpatient stay (mabn plus maba) with its top-level group
        /// resolved the same way as the one-day overload, excluding kho KB and GB, with no date
        /// filter. Errors are swallowed and null is returned.
        /// </summary>
        public DataTable GetLSCLS(string pMaBN,string pMaBA, int pNoiTru)
        {
            dt = new DataTable();
            try
            {
                 // Here xoa is compared with the number 0 rather than the string '0'; a null xoa
                 // does not compare equal, so only rows with xoa exactly 0 appear.
                 string strSQL = " SELECT case when coalesce(cha.macls,'') ='' then cd.macls else cha.macls end as macha, "
                    + "      cast(to_char(cd.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien, "
                    + "      case when coalesce(cha.tencls,'') ='' then cls.tencls else cha.tencls end as tenclscha, "
                    + "      CD.macls, cls.tencls, soluong, CD.thangkt, CD.namkt, CD.dath, CD.ngaykcb, "
                    + "      cd.manv, (NV.holot || ' ' || NV.ten ||' (Chẩn đoán: ['|| cd.maicd ||'] ' || CD.kqcdoan ||')') as bacsi "
                    + " FROM " + ClsTableName.tbl_c_bnnoitru + " AS nt "
                    + " LEFT OUTER JOIN " + ClsTableName.tbl_c_chidinhcls + " AS CD ON (nt.mabn = CD.mabn and nt.maba = CD.maba)"
                    + " LEFT OUTER JOIN " + ClsTableName.tbl_dmcls + " AS CLS ON CD.macls =  CLS.macls"
                    + " LEFT OUTER JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV ON CD.manv = NV.manv"
                    + " LEFT OUTER JOIN (select macls , tencls  from " + ClsTableName.tbl_dmcls + " as clscha where coalesce(clscha.macha,'') = '') as cha"
                    + " ON cls.macha = cha.macls"
                    + " WHERE nt.mabn=:mabn AND nt.maba=:maba AND CD.xoa = 0 "
                    + " and cls.kho not in ('KB','GB') "
                    ;
                
                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaBA;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Builds a two-level view of one day's orders for a patient. Table 0 holds top-level items
        /// (catalog macha empty) and table 1 holds child items, linked by the ChiTiet relation from
        /// table 0 macls to table 1 macha so a grid can expand each group. Both queries union the
        /// outpatient and inpatient paths the way GetLSCLS does.
        /// </summary>
        public DataSet DS_GetLSCLS(string pMaBN, DateTime pNgay)
        {
            DataSet ds = new DataSet();
            DataTable dtTam = new DataTable();
            DataTable dtResult = new DataTable();
            // Packs the day into a yyyyMMdd integer to compare with the to_char text of ngaykcb
            // cast to numeric. Month and day are padded to two digits, so month 3 day 7 gives 0307
            // after the year, the same eight digits the SQL side produces; time of day is ignored
            // on both sides.
            int Ngay = Convert.ToInt32( pNgay.Year.ToString() + pNgay.Month.ToString().PadLeft(2, '0') + pNgay.Day.ToString().PadLeft(2, '0'));
            // Parent query: only rows whose catalog macha is null or empty. current.isnull maps a
            // null macha to a single space in the output column, and a null xoa counts as 0.
            string strSQL = " SELECT current.isnull(cls.macha,' ')as macha, cd.macls, tencls, soluong, cd.thangkt, cd.namkt, cd.dath, cd.ngaykcb, "
                + "  (nv.holot || ' ' || nv.ten ||' (Chẩn đoán: ['|| cd.maicd ||'] ' || cd.kqcdoan ||')') as bacsi "
                + " FROM " + ClsTableName.tbl_c_khambenh + " AS kb "
                + " LEFT OUTER JOIN " + ClsTableName.tbl_c_chidinhcls + " AS cd ON (kb.mabn = cd.mabn and kb.makb = cd.makb) "
                + " LEFT OUTER JOIN " + ClsTableName.tbl_dmcls + " AS cls ON cd.macls =  cls.macls"
                + " LEFT OUTER JOIN " + ClsTableName.tbl_dmnhanvien + " AS nv ON kb.manv = nv.manv "
                + " WHERE kb.mabn = '" + EscSql(pMaBN) + "'"
                + "      AND current.isnull(cd.xoa,0) = 0 "
                + "      AND current.isnull(cls.macha,'') = ''"
                + "      AND cast(to_char(cd.ngaykcb, 'yyyyMMdd') as numeric) = " + Ngay.ToString()
                + " UNION "
                + " SELECT current.isnull(cls.macha,' ')as macha, cd.macls, tencls, soluong, cd.thangkt, cd.namkt, cd.dath, cd.ngaykcb, "
                + "  (nv.holot || ' ' || nv.ten ||' (Chẩn đoán: ['|| cd.maicd ||'] ' || cd.kqcdoan ||')') as bacsi "
                + " FROM " + ClsTableName.tbl_c_bnnoitru + " AS nt "
                + " LEFT OUTER JOIN " + ClsTableName.tbl_c_chidinhcls + " AS cd ON (nt.mabn = cd.mabn and nt.maba = cd.maba)"
                + " LEFT OUTER JOIN " + ClsTableName.tbl_dmcls + " AS cls ON cd.macls =  cls.macls"
                + " LEFT OUTER JOIN " + ClsTableName.tbl_dmnhanvien + " AS nv ON cd.manv = nv.manv"
                + " WHERE nt.mabn = '" + EscSql(pMaBN) + "'"
                + "      AND current.isnull(cd.xoa,0) = 0 "
                + "      AND current.isnull(cls.macha,'') = ''"
                + "      AND cast(to_char(cd.ngaykcb, 'yyyyMMdd') as numeric) = " + Ngay.ToString()
                ;
            // Child query: the same joins with the macha test reversed, so each row carries its
            // parent's code in macha, which the relation matches against the parent macls.
            string strSQL1 = " SELECT current.isnull(cls.macha,' ')as macha, cd.macls, tencls, soluong, cd.thangkt, cd.namkt, cd.dath, cd.ngaykcb, "
                + "  (nv.holot || ' ' || nv.ten ||' (Chẩn đoán: ['|| cd.maicd ||'] ' || cd.kqcdoan ||')') as bacsi "
                + " FROM " + ClsTableName.tbl_c_khambenh + " AS kb "
                + " LEFT OUTER JOIN " + ClsTableName.tbl_c_chidinhcls + " AS cd ON (kb.mabn = cd.mabn and kb.makb = cd.makb) "
                + " LEFT OUTER JOIN " + ClsTableName.tbl_dmcls + " AS cls ON cd.macls =  cls.macls"
                + " LEFT OUTER JOIN " + ClsTableName.tbl_dmnhanvien + " AS nv ON kb.manv = nv.manv "
                + " WHERE kb.mabn = '" + pMaBN + "'"
                + "      AND current.isnull(cd.xoa,0) = 0 "
                + "      AND current.isnull(cls.macha,'') != ''"
                + "      AND cast(to_char(cd.ngaykcb, 'yyyyMMdd') as numeric) = " + Ngay.ToString()
                + " UNION "
                + " SELECT current.isnull(cls.macha,' ')as macha, cd.macls, tencls, soluong, cd.thangkt, cd.namkt, cd.dath, cd.ngaykcb, "
                + "  (nv.holot || ' ' || nv.ten ||' (Chẩn đoán: ['|| cd.maicd ||'] ' || cd.kqcdoan ||')') as bacsi "
                + " FROM " + ClsTableName.tbl_c_bnnoitru + " AS nt "
                + " LEFT OUTER JOIN " + ClsTableName.tbl_c_chidinhcls + " AS cd ON (nt.mabn = cd.mabn and nt.maba = cd.maba)"
                + " LEFT OUTER JOIN " + ClsTableName.tbl_dmcls + " AS cls ON cd.macls =  cls.macls"
                + " LEFT OUTER JOIN " + ClsTableName.tbl_dmnhanvien + " AS nv ON cd.manv = nv.manv"
                + " WHERE nt.mabn = '" + pMaBN + "'"
                + "      AND current.isnull(cd.xoa,0) = 0 "
                + "      AND current.isnull(cls.macha,'') != ''"
                + "      AND cast(to_char(cd.ngaykcb, 'yyyyMMdd') as numeric) = " + Ngay.ToString()
                ;
            // Table order matters: the relation below treats Tables[0] as parent and Tables[1] as
            // child. AcceptChanges marks all loaded rows unchanged, so later edits can be told
            // apart from fetched data.
            dtTam = GetTable(strSQL);
            dtResult = GetTable(strSQL1);
            ds.Tables.Add(dtTam);
            ds.Tables.Add(dtResult);
            ds.AcceptChanges();
            // Adding a DataRelation also adds a unique constraint on the parent macls column and a
            // foreign key on the child macha column. Relations.Add therefore throws if a code
            // repeats among parent rows or if a child macha has no matching parent row in table 0.
            DataRelation oDataRelation = new DataRelation("ChiTiet",ds.Tables[0].Columns["macls"],ds.Tables[1].Columns["macha"]);
            ds.Relations.Add(oDataRelation); 
            return ds;

        }



        /// <summary>
        /// Same two-level layout as the one-day overload but for a whole inpatient stay (mabn plus
        /// maba). It uses only the inpatient path with no date filter, and the ChiTiet relation
        /// links parent macls to child macha under the same constraint rules.
        /// </summary>
        public DataSet DS_GetLSCLS(string pMaBN, string pMaBA, int pNoiTru)
        {
            DataSet ds = new DataSet();
            DataTable dtTam = new DataTable();
            DataTable dtResult = new DataTable();
            
            string strSQL = " SELECT current.isnull(cls.macha,' ') as macha, cd.macls, tencls, soluong, cd.thangkt, cd.namkt, cd.dath, cd.ngaykcb, "
                + "  (nv.holot || ' ' || nv.ten ||' (Chẩn đoán: ['|| cd.maicd ||'] ' || cd.kqcdoan ||')') as bacsi "
                + " FROM " + ClsTableName.tbl_c_bnnoitru + " AS nt  "
                + " LEFT OUTER " + " JOIN " + ClsTableName.tbl_c_chidinhcls + " AS cd ON (nt.mabn = cd.mabn and nt.maba = cd.maba)"
                + " LEFT OUTER " + " JOIN " + ClsTableName.tbl_dmcls + " AS cls ON cd.macls =  cls.macls"
                + " LEFT OUTER " + " JOIN " + ClsTableName.tbl_dmnhanvien + " AS nv ON cd.manv = nv.manv "
                + " WHERE nt.mabn = '" + pMaBN + "'"
                + "       AND nt.maba = '" + pMaBA + "'"
                + "       AND current.isnull(cls.macha,'') = ''"
                + "       AND current.isnull(cd.xoa,0) = 0 "
                ;
            string strSQL1 = " SELECT current.isnull(cls.macha,' ')as macha, cd.macls, tencls, soluong, cd.thangkt, cd.namkt, cd.dath, cd.ngaykcb, "
                + "  (nv.holot || ' ' || nv.ten ||' (Chẩn đoán: ['|| cd.maicd ||'] ' || cd.kqcdoan ||')') as bacsi "
                + " FROM " + ClsTableName.tbl_c_bnnoitru + " AS nt  "
                + " LEFT OUTER " + " JOIN " + ClsTableName.tbl_c_chidinhcls + " AS cd ON (nt.mabn = cd.mabn and nt.maba = cd.maba)"
                + " LEFT OUTER " + " JOIN " + ClsTableName.tbl_dmcls + " AS cls ON cd.macls =  cls.macls"
                + " LEFT OUTER " + " JOIN " + ClsTableName.tbl_dmnhanvien + " AS nv ON cd.manv = nv.manv"
                + " WHERE nt.mabn = '" + pMaBN + "'"
                + "       AND nt.maba = '" + pMaBA + "'"
                + "       AND current.isnull(cls.macha,'') != ''"
                + "       AND current.isnull(cd.xoa,0) = 0 "
                ;
            dtTam = GetTable(strSQL);
            dtResult = GetTable(strSQL1);
            ds.Tables.Add(dtTam);
            ds.Tables.Add(dtResult);
            ds.AcceptChanges();
            DataRelation oDataRelation = new DataRelation("ChiTiet",ds.Tables[0].Columns["macls"],ds.Tables[1].Columns["macha"]);
            ds.Relations.Add(oDataRelation); 
            return ds;
        }

        /// <summary>
        /// Returns the rows of current.phauthuat for one stay (mabn plus maba), with each coded
        /// column joined to its catalog for a display name. Left joins keep a row even when a code
        /// has no catalog entry; that name column is then null.
        /// </summary>
        public DataTable  GetPhauThuat(string pMaBN, string pMaBA)
        {
            DataTable dt = new DataTable();
            string strTable = ClsTableName.tbl_c_phauthuat;
            string strCLS = ClsTableName.tbl_dmcls;
            try
            {
                // tinhhinhpt 0 maps to the first label; any other value, including null because
                // null = 0 is not true, maps to the second.
                string strSQL = " select id, mabn, maba, makb, pt.macls, dm.tencls, pt.mast, st.diengiai as sinhthiet, " 
                   + "       pt.maloai, lpt.tenloai as loaipt, ngaygiobd, ngaygiokt, kqcdoant, kqcdoanpt, " 
                   + "       kqcdoans, kqcdoanps, pt.mappvc, ppvc.diengiai as phuongphapvc, "
                   + "       case when tinhhinhpt = 0 then 'Cấp cứu' else 'Chủ động' end as tinhhinhpt, "
                   + "       pt.matb, tb.tentb as taibien, pt.matgtv, tv.diengiai as tuvong, "
                   + "       vitri, luocdo, danluu, bac, ngayrutchi, ngaycatchi, khac, trinhtu, "
                   + "       nhommau, rh"
                   + "   from current.phauthuat as pt "
                   + "    left join current.dmcls as dm ON pt.macls = dm.macls "
                   + "    left join current.dmsinhthiet as st ON pt.mast = st.mast "
                   + "    left join current.dmloaipt as lpt ON pt.maloai = lpt.maloai "
                   + "    left join current.dmppvc as ppvc ON pt.mappvc = ppvc.mappvc "
                   + "    left join current.dmtaibien as tb ON pt.matb = tb.matb " 
                   + "    left join current.dmtgtv as tv ON pt.matgtv = tv.matgtv "
                   + "  where mabn = :mabn"
                   + "     AND maba = :maba"
                    ;
                NpgsqlCommand pgCmd = new NpgsqlCommand(strSQL, bsConn);
                // Null arguments are bound as empty strings, so a null key matches only rows whose
                // column is literally empty.
                pgCmd.Parameters.AddWithValue("mabn", pMaBN ?? "");
                pgCmd.Parameters.AddWithValue("maba", pMaBA ?? "");
                NpgsqlDataAdapter da = new NpgsqlDataAdapter(pgCmd);
                da.Fill(dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }


        /// <summary>
        /// Returns the rows of the tbl_c_hoichan table for one stay, joining the staff table three
        /// times so mabs, mact and matk each get their own full name. A missing staff code keeps
        /// the row but leaves that name null; errors are rethrown.
        /// </summary>
        public DataTable  GetHoiChan(string pMaBN, string pMaBA)
        {
            DataTable dt = new DataTable();
            string strTable = ClsTableName.tbl_c_hoichan;
            try
            {
                string strSQL = " select hc.mabn, hc.maba, hc.makb, hc.id, hc.ngay, hc.hoptai, hc.tdhoichan, hc.ychoichan, hc.mabs, bs.holot || ' ' || bs.ten as tenbs, "
                + "  hc.kqcdoan, hc.kqcdoanp, hc.mact, ct.holot || ' ' || ct.ten as tenct, hc.matk, tk.holot || ' ' || tk.ten as tentk, "
                + "  hc.tiensu, hc.tinhtrang, hc.chandoantd, hc.dienbien, hc.nguyennhan, hc.huongdt, hc.chamsoc, hc.ketluan "
                + "  from " + strTable +" as hc "
                + "      left join " + ClsTableName.tbl_dmnhanvien + " bs ON hc.mabs = bs.manv "
                + "      left join " + ClsTableName.tbl_dmnhanvien + " ct ON hc.mact = ct.manv "
                + "      left join " + ClsTableName.tbl_dmnhanvien + " tk ON hc.matk = tk.manv "
                + "  where mabn = :mabn"
                + "     AND maba = :maba"
                 ;
                NpgsqlCommand pgCmd = new NpgsqlCommand(strSQL, bsConn);
                pgCmd.Parameters.AddWithValue("mabn", pMaBN ?? "");
                pgCmd.Parameters.AddWithValue("maba", pMaBA ?? "");
                NpgsqlDataAdapter da = new NpgsqlDataAdapter(pgCmd);
                da.Fill(dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Returns a fixed list of percentage choices as one integer column without reading any
        /// table. pGB 1 gives 0, 25, 30, 33, 50, 70 and 100 under the name tile; any other value
        /// gives 0, 25, 30, 33, 50, 70, 80 and 100.
        /// </summary>
        public DataTable GetTile(int pGB)
        {
            DataTable dtTmp = new DataTable();
            string strSQL = "";
            try
            {
                if (pGB == 1)
                {
                    strSQL = "";
                    strSQL += " SELECT 0::integer as tile ";
                    strSQL += " UNION ALL ";
                    strSQL += " SELECT 25::integer as tile ";
                    strSQL += " UNION ALL ";
                    strSQL += " SELECT 30::integer as tile ";
                    strSQL += " UNION ALL ";
                    strSQL += " SELECT 33::integer as tile ";
                    strSQL += " UNION ALL ";
                    strSQL += " SELECT 50::integer as tile ";
                    strSQL += " UNION ALL ";
                    strSQL += " SELECT 70::integer as tile ";
                    strSQL += " UNION ALL ";
                    strSQL += " SELECT 100::integer as tile ";
                }
                else
                {
                    // Column names of a UNION ALL come from its first SELECT, so this list is
                    // returned under tile2, the same alias GetChiDinhCLS gives the stored tile.
                    strSQL = "";
                    strSQL += " SELECT 0::integer as tile2 ";
                    strSQL += " UNION ALL ";
                    strSQL += " SELECT 25::integer as tile2 ";
                    strSQL += " UNION ALL ";
                    strSQL += " SELECT 30::integer as tile2 ";
                    strSQL += " UNION ALL ";
                    strSQL += " SELECT 33::integer as tile2 ";
                    strSQL += " UNION ALL ";
                    strSQL += " SELECT 50::integer as tile2 ";
                    strSQL += " UNION ALL ";
                    strSQL += " SELECT 70::integer as tile ";
                    strSQL += " UNION ALL ";
                    strSQL += " SELECT 80::integer as tile2 ";
                    strSQL += " UNION ALL ";
                    strSQL += " SELECT 100::integer as tile2 ";
                }
                dtTmp = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTmp;
        }

        /// <summary>
        /// Returns the live orders of one stay for the main prescription or one sub-prescription,
        /// with prices, flags, staff, room and display texts for the order grid. pThongTu37 picks
        /// the catalog price pair shown as giadan and giadv. Case 0 always uses giadan/giadv; case
        /// 1 switches to giadan03/giadv03 for admissions on or after ngayTT37. Case 2 uses
        /// giadan03/giadv03 before the configured cutoff and giadan07/giadv07 from it on. Any other
        /// pThongTu37 leaves the SQL text empty.
        /// </summary>
        public DataTable GetChiDinhCLS(string pMaBN, string pMaBA, int pToaCon, string pMaCon, string pPhieuYCChuan, int pThongTu37, DateTime pNgayVV)
        {
            string strTblChiDinhCLS;
            string strtblDM_CLS;
            string strTblNhanVien;

            // With pToaCon 1 the query also requires macon to equal the bound pMaCon; with any
            // other value rows are matched only on the toacon number itself.
            string strDKToaCon = "";
            if (pToaCon == 1)
            {
                strDKToaCon = " AND macon = :macon";
            }

            // When CheckKetChuyen reports true for the constructor's month, orders are read from
            // the tbl_s_ table instead of tbl_c_; the catalog and staff tables stay the same.
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                strTblChiDinhCLS = ClsTableName.tbl_c_chidinhcls;
            }
            else
            {
                strTblChiDinhCLS = ClsTableName.tbl_s_chidinhcls;
            }

            strtblDM_CLS = ClsTableName.tbl_dmcls;
            strTblNhanVien = ClsTableName.tbl_dmnhanvien;

            dt = new DataTable();

            string strSQL = "";
            // Fixed cutoff used only by case 1; case 2 compares against the configured ngaytt37
            // value instead.
            DateTime ngayTT37 = new DateTime(2016, 3, 1, 0, 0, 0);
            object ngayTT37ThS = ClsThamSo.GetThamSo("ngaytt37");
            string pPCCHD = (ClsThamSo.GetThamSo("pcchandoan").ToString());

            // Convert.ToDateTime turns a null parameter into DateTime.MinValue, and no admission
            // date compares earlier than that, so case 2 would then always take its later price
            // branch.
            DateTime ngayTT37Ths = Convert.ToDateTime(ngayTT37ThS);

            try
            {
                // Each branch builds the whole statement, ten texts in all. They differ in the
                // price columns, the cauhinhxn join, the extra idpacs and tendv columns and the
                // final ORDER BY, so a column added to the grid must be added to every text.
                switch (pThongTu37)
                {
                    case 0: // Không áp dụng TT37
                        // Any value other than "1", null included, takes the plain query; "1"
                        // takes the variant that joins cauhinhxn.
                        if (pPhieuYCChuan != "1")
                        {
                            // The source is a DISTINCT over the whole order table, so rows
                            // identical in every column collapse to one. tile2 and tile_tam are
                            // both the stored tile as an integer with null as 0, and madttam and
                            // bhyt_tam repeat madt and bhyt. Stored tinhtrang 0 shows as true, and
                            // dath is 1 when dath or dalappttt is 1. kqcdoan becomes
                            // kqcdoan;kqcdoanp when kqcdoanp is non-empty, so A and B give A;B.
                            // The INNER JOIN drops orders whose macls is missing from the catalog.
                            strSQL = " SELECT mabn, maba, makb, madt, madt as madttam, ls.madv, ls.madv_dichvu, ls.maphong, ls.manv, ls.macls, dm.thuchien, coalesce(ls.tile,0)::integer as tile2, coalesce(ls.tile,0)::integer as tile_tam, ls.giabhdm, dm.dvt,"
                                   + "   tencls,ls.tenclsphu, coalesce(tencls,'') || ' ' || coalesce(ls.tenclsphu,'') as tenmoi, soluong, (ls.dichvu :: int :: boolean) as dichvu, (coalesce(thuphi,0) :: int :: boolean) as thuphi , "
                                   + "   (miengiam :: int :: boolean) as miengiam, ls.ptmiengiam, chenhlech, case when tinhtrang = 0 then true else false end as tinhtrang,"
                                   + "   dongia, coalesce(dm.giadan,0) as giadan, coalesce(dm.giadv,0) as giadv, ls.giabh, thanhtien, thanhtienmg, ls.dongiausd as giausd, thanhtienusd, tygia,"
                                   + "   dm.maloai, lls.tenloai, dm.kho, macha, dm.laybo as laybo, 0 as stt, 0 as trangthai, ngaykcb, dathu, coalesce(lls.phieuyc,0) as phieuyc,"
                                   + "  case when COALESCE(ls.dath,0) = 1 OR COALESCE(ls.dalappttt,0) = 1 then 1 else 0 end as dath, mathe, ls.thangkt, ls.namkt, ngaycd, ls.bhyt,ls.bhyt as bhyt_tam, ls.ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen,"
                                   + "   cast(to_char(ngaykcb, 'yyyy.MM.dd HH24:MI:SS') as varchar) || '; Bác sĩ : ' || nv.holot ||' ' || nv.ten || '; Nhân viên : ' ||  nv1.holot ||' ' || nv1.ten as chidinh,"
                                   + "   CASE WHEN COALESCE(trisobt,'') !='' THEN tencls || ' (' || trisobt || ')' ELSE tencls END as chisobt, coalesce(ls.chiphint,0) chiphint,"
                                   + "   ls.buong, ls.sogiuong as giuong, nv.holot ||' ' || nv.ten as tenbs , ls.maicd,"
                                   + "   CASE WHEN COALESCE(ls.kqcdoanp,'') != '' THEN COALESCE(ls.kqcdoan,'') || ';' || COALESCE(ls.kqcdoanp,'') ELSE COALESCE(ls.kqcdoan,'') END as kqcdoan,"
                                   + "   ls.kqcdoanp, idchidinh, ls.sophong , ls.stt_led, ph.tenphong, nv1.holot ||' ' || nv1.ten as nvchidinh, coalesce(ls.sdnguonkhac,0) as sdnguonkhac "
                                   + " FROM ( select distinct cdls.* from " + strTblChiDinhCLS + " as cdls ) ls "
                                   + "        LEFT JOIN " + strTblNhanVien + " nv on ls.manv = nv.manv "
                                   + "        LEFT JOIN " + strTblNhanVien + " nv1 on ls.taikhoan = nv1.taikhoan "
                                   + "        LEFT JOIN current.dmphong ph on ls.maphong = ph.maphong "
                                   + "        INNER JOIN " + strtblDM_CLS + " dm ON ls.macls =  dm.macls "
                                   + "       LEFT JOIN current.dmloaicls lls ON dm.maloai = lls.maloai "
                                   + " WHERE mabn = :mabn AND maba = :maba AND  coalesce(ls.xoa,0) = 0 "
                                   + "        AND coalesce(toacon, 0) = " + pToaCon.ToString()
                                   + strDKToaCon
                                   + " ORDER BY to_char(ls.ngaykcb, 'yyyyMMdd'), dm.sttxn ";
                        }

                        else
                        {
                            // Same output as the plain query, except maloai comes from cauhinhxn
                            // when the item has a row there with a non-empty maloai, and from the
                            // catalog otherwise. chisobt appends trisobt in parentheses when it is
                            // set, so name N with trisobt T shows N (T). An item with several
                            // cauhinhxn rows comes back once per row, because the join keeps every
                            // match.
                            strSQL = " SELECT mabn, maba, makb, madt, madt as madttam, ls.madv, ls.madv_dichvu, ls.maphong, ls.manv, ls.macls, dm.thuchien, coalesce(ls.tile,0)::integer as tile2, coalesce(ls.tile,0)::integer as tile_tam, ls.giabhdm, dm.dvt,"
                                   + "   tencls,ls.tenclsphu, coalesce(tencls,'') || ' ' || coalesce(ls.tenclsphu,'') as tenmoi, soluong, (ls.dichvu :: int :: boolean) as dichvu, (coalesce(thuphi,0) :: int :: boolean) as thuphi , "
                                   + "   (miengiam :: int :: boolean) as miengiam, ls.ptmiengiam, chenhlech, case when tinhtrang = 0 then true else false end as tinhtrang,"
                                   + "   dongia, coalesce(dm.giadan,0) as giadan, coalesce(dm.giadv,0) as giadv, ls.giabh, thanhtien, thanhtienmg, ls.dongiausd as giausd, thanhtienusd, tygia,"
                                   + "   CASE WHEN COALESCE(chxn.maloai,'') = '' THEN dm.maloai ELSE chxn.maloai END as maloai , lls.tenloai,"
                                   + "   dm.kho, macha, dm.laybo as laybo, 0 as stt, 0 as trangthai, ngaykcb, dathu, coalesce(lls.phieuyc,0) as phieuyc,"
                                   + "  case when COALESCE(ls.dath,0) = 1 OR COALESCE(ls.dalappttt,0) = 1 then 1 else 0 end as dath, mathe, ls.thangkt, ls.namkt, ngaycd, ls.bhyt,ls.bhyt as bhyt_tam, ls.ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen,"
                                   + "   cast(to_char(ngaykcb, 'yyyy.MM.dd HH24:MI:SS') as varchar) || '; Bác sĩ : ' || nv.holot ||' ' || nv.ten || '; Nhân viên : ' ||  nv1.holot ||' ' || nv1.ten as chidinh, "
                                   + "    CASE WHEN COALESCE(trisobt,'') !='' THEN tencls || ' (' || trisobt || ')' ELSE tencls END as chisobt, coalesce(ls.chiphint,0) chiphint,"
                                   + "   ls.buong, ls.sogiuong as giuong , nv.holot ||' ' || nv.ten as tenbs , ls.maicd, CASE WHEN COALESCE(ls.kqcdoanp,'') != '' THEN COALESCE(ls.kqcdoan,'') || ';' || COALESCE(ls.kqcdoanp,'') ELSE COALESCE(ls.kqcdoan,'') END as kqcdoan,"
                                   + "   ls.kqcdoanp, idchidinh, ls.sophong , ls.stt_led, ph.tenphong, nv1.holot ||' ' || nv1.ten as nvchidinh, coalesce(ls.sdnguonkhac,0) as sdnguonkhac "
                                   + "  FROM ( select distinct cdls.* from " + strTblChiDinhCLS + " as cdls ) ls "
                                   + "         LEFT JOIN " + strTblNhanVien + " nv on ls.manv = nv.manv "
                                   + "        LEFT JOIN " + strTblNhanVien + " nv1 on ls.taikhoan = nv1.taikhoan "
                                   + "        LEFT JOIN current.dmphong ph on ls.maphong = ph.maphong "
                                   + "        INNER JOIN " + strtblDM_CLS + " dm ON ls.macls =  dm.macls "
                                   + "        LEFT JOIN current.dmloaicls lls ON dm.maloai = lls.maloai "
                                   + "         LEFT JOIN ( SELECT chxn.* "
                                   + "                FROM current.cauhinhxn chxn, "
                                   + "                     current.dmcls dmls "
                                   + "                WHERE chxn.macls = dmls.macls ORDER BY thutu ASC ) chxn ON ls.macls = chxn.macls "
                                   + "  WHERE mabn = :mabn AND maba = :maba AND  coalesce(ls.xoa,0) = 0 "
                                   + "         AND coalesce(toacon, 0) = " + pToaCon.ToString()
                                   + strDKToaCon
                                   + "  ORDER BY to_char(ls.ngaykcb, 'yyyyMMdd'), dm.sttxn ";
                        }
                        break;
                    case 1:// Thông tư 37
                        // DateTime.Compare is negative when pNgayVV is earlier, so admissions
                        // before ngayTT37 keep the giadan/giadv prices and admissions on or after
                        // it get giadan03/giadv03.
                        if (DateTime.Compare(pNgayVV, ngayTT37) < 0)
                        {
                            if (pPhieuYCChuan != "1")
                            {
                                strSQL = " SELECT mabn, maba, makb, madt, madt as madttam, ls.madv, ls.madv_dichvu, ls.maphong, ls.manv, ls.macls, dm.thuchien, coalesce(ls.tile,0)::integer as tile2, coalesce(ls.tile,0)::integer as tile_tam, ls.giabhdm, dm.dvt,"
                                + "   tencls,ls.tenclsphu, coalesce(tencls,'') || ' ' || coalesce(ls.tenclsphu,'') as tenmoi, soluong, (ls.dichvu :: int :: boolean) as dichvu, (coalesce(thuphi,0) :: int :: boolean) as thuphi , "
                                + "   (miengiam :: int :: boolean) as miengiam, ls.ptmiengiam, chenhlech, case when tinhtrang = 0 then true else false end as tinhtrang,"
                                + "   dongia, coalesce(dm.giadan,0) as giadan, coalesce(dm.giadv,0) as giadv, ls.giabh, thanhtien, thanhtienmg, ls.dongiausd as giausd, thanhtienusd, tygia,"
                                + "   dm.maloai, lls.tenloai, dm.kho, macha, dm.laybo as laybo, 0 as stt, 0 as trangthai, ngaykcb, dathu, coalesce(lls.phieuyc,0) as phieuyc,"
                                + "  case when COALESCE(ls.dath,0) = 1 OR COALESCE(ls.dalappttt,0) = 1 then 1 else 0 end as dath, mathe, ls.thangkt, ls.namkt, ngaycd, ls.bhyt,ls.bhyt as bhyt_tam, ls.ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen,"
                                + "   cast(to_char(ngaykcb, 'yyyy.MM.dd HH24:MI:SS') as varchar) || '; Bác sĩ : ' || nv.holot ||' ' || nv.ten || '; Nhân viên : ' ||  nv1.holot ||' ' || nv1.ten as chidinh,"
                                + "   CASE WHEN COALESCE(trisobt,'') !='' THEN tencls || ' (' || trisobt || ')' ELSE tencls END as chisobt, coalesce(ls.chiphint,0) chiphint,"
                                + "   ls.buong, ls.sogiuong as giuong, nv.holot ||' ' || nv.ten as tenbs , ls.maicd, CASE WHEN COALESCE(ls.kqcdoanp,'') != '' THEN COALESCE(ls.kqcdoan,'') || ';' || COALESCE(ls.kqcdoanp,'') ELSE COALESCE(ls.kqcdoan,'') END as kqcdoan,"
                                + "   ls.kqcdoanp, idchidinh, ls.sophong, ls.stt_led, ph.tenphong , nv1.holot ||' ' || nv1.ten as nvchidinh, coalesce(ls.sdnguonkhac,0) as sdnguonkhac "
                                + " FROM ( select distinct cdls.* from " + strTblChiDinhCLS + " as cdls ) ls "
                                + "        LEFT JOIN " + strTblNhanVien + " nv on ls.manv = nv.manv "
                                + "        LEFT JOIN " + strTblNhanVien + " nv1 on ls.taikhoan = nv1.taikhoan "
                                + "        LEFT JOIN current.dmphong ph on ls.maphong = ph.maphong "
                                + "        INNER JOIN " + strtblDM_CLS + " dm ON ls.macls =  dm.macls "
                                + "        LEFT JOIN current.dmloaicls lls ON dm.maloai = lls.maloai "
                                + " WHERE mabn = :mabn AND maba = :maba AND  coalesce(ls.xoa,0) = 0 "
                                + "        AND coalesce(toacon, 0) = " + pToaCon.ToString()
                                + strDKToaCon
                                + " ORDER BY to_char(ls.ngaykcb, 'yyyyMMdd'), dm.sttxn ";
                            }
                        
                            else
                            {
                                strSQL = " SELECT mabn, maba, makb, madt, madt as madttam, ls.madv, ls.madv_dichvu, ls.maphong, ls.manv, ls.macls, dm.thuchien, coalesce(ls.tile,0)::integer as tile2, coalesce(ls.tile,0)::integer as tile_tam, ls.giabhdm, dm.dvt,"
                                + "   tencls,ls.tenclsphu, coalesce(tencls,'') || ' ' || coalesce(ls.tenclsphu,'') as tenmoi, soluong, (ls.dichvu :: int :: boolean) as dichvu, (coalesce(thuphi,0) :: int :: boolean) as thuphi , "
                                + "   (miengiam :: int :: boolean) as miengiam, ls.ptmiengiam, chenhlech, case when tinhtrang = 0 then true else false end as tinhtrang,"
                                + "   dongia, coalesce(dm.giadan,0) as giadan, coalesce(dm.giadv,0) as giadv, ls.giabh, thanhtien, thanhtienmg, ls.dongiausd as giausd, thanhtienusd, tygia,"
                                + "   CASE WHEN COALESCE(chxn.maloai,'') = '' THEN dm.maloai ELSE chxn.maloai END as maloai , lls.tenloai,"
                                + "   dm.kho, macha, dm.laybo as laybo, 0 as stt, 0 as trangthai, ngaykcb, dathu, coalesce(lls.phieuyc,0) as phieuyc,"
                                + "  case when COALESCE(ls.dath,0) = 1 OR COALESCE(ls.dalappttt,0) = 1 then 1 else 0 end as dath, mathe, ls.thangkt, ls.namkt, ngaycd, ls.bhyt,ls.bhyt as bhyt_tam, ls.ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen,"
                                + "   cast(to_char(ngaykcb, 'yyyy.MM.dd HH24:MI:SS') as varchar) || '; Bác sĩ : ' || nv.holot ||' ' || nv.ten || '; Nhân viên : ' ||  nv1.holot ||' ' || nv1.ten as chidinh, "
                                + "    CASE WHEN COALESCE(trisobt,'') !='' THEN tencls || ' (' || trisobt || ')' ELSE tencls END as chisobt, coalesce(ls.chiphint,0) chiphint,"
                                + "   ls.buong, ls.sogiuong as giuong , nv.holot ||' ' || nv.ten as tenbs , ls.maicd, CASE WHEN COALESCE(ls.kqcdoanp,'') != '' THEN COALESCE(ls.kqcdoan,'') || ';' || COALESCE(ls.kqcdoanp,'') ELSE COALESCE(ls.kqcdoan,'') END as kqcdoan,"
                                + "   ls.kqcdoanp, idchidinh, ls.sophong , ls.stt_led, ph.tenphong, nv1.holot ||' ' || nv1.ten as nvchidinh, coalesce(ls.sdnguonkhac,0) as sdnguonkhac "
                                + "  FROM ( select distinct cdls.* from " + strTblChiDinhCLS + " as cdls ) ls "
                                + "         LEFT JOIN " + strTblNhanVien + " nv on ls.manv = nv.manv "
                                + "        LEFT JOIN " + strTblNhanVien + " nv1 on ls.taikhoan = nv1.taikhoan "
                                + "        LEFT JOIN current.dmphong ph on ls.maphong = ph.maphong "
                                + "        INNER JOIN " + strtblDM_CLS + " dm ON ls.macls =  dm.macls "
                                + "        LEFT JOIN current.dmloaicls lls ON dm.maloai = lls.maloai "
                                + "         LEFT JOIN ( SELECT chxn.* "
                                + "                FROM current.cauhinhxn chxn, "
                                + "                     current.dmcls dmls "
                                + "                WHERE chxn.macls = dmls.macls ORDER BY thutu ASC ) chxn ON ls.macls = chxn.macls "
                                + "  WHERE mabn = :mabn AND maba = :maba AND  coalesce(ls.xoa,0) = 0 "
                                + "         AND coalesce(toacon, 0) = " + pToaCon.ToString()
                                + strDKToaCon
                                + "  ORDER BY to_char(ls.ngaykcb, 'yyyyMMdd'), dm.sttxn ";
                            }
                        }
                        else
                        {
                            if (pPhieuYCChuan != "1")
                            {
                                // Later-admission branch: identical to the earlier one except that
                                // giadan and giadv are read from giadan03 and giadv03, with null
                                // shown as 0.
                                strSQL = " SELECT mabn, maba, makb, madt, madt as madttam, ls.madv, ls.madv_dichvu, ls.maphong, ls.manv, ls.macls, dm.thuchien, coalesce(ls.tile,0)::integer as tile2, coalesce(ls.tile,0)::integer as tile_tam, ls.giabhdm, dm.dvt,"
                                + "   tencls,ls.tenclsphu, coalesce(tencls,'') || ' ' || coalesce(ls.tenclsphu,'') as tenmoi, soluong, (ls.dichvu :: int :: boolean) as dichvu, (coalesce(thuphi,0) :: int :: boolean) as thuphi , "
                                + "   (miengiam :: int :: boolean) as miengiam, ls.ptmiengiam, chenhlech, case when tinhtrang = 0 then true else false end as tinhtrang,"
                                + "   dongia, coalesce(dm.giadan03,0) as giadan, coalesce(dm.giadv03,0) as giadv, ls.giabh, thanhtien, thanhtienmg, ls.dongiausd as giausd, thanhtienusd, tygia,"
                                + "   dm.maloai, lls.tenloai, dm.kho, macha, dm.laybo as laybo, 0 as stt, 0 as trangthai, ngaykcb, dathu, coalesce(lls.phieuyc,0) as phieuyc,"
                                + "  case when COALESCE(ls.dath,0) = 1 OR COALESCE(ls.dalappttt,0) = 1 then 1 else 0 end as dath, mathe, ls.thangkt, ls.namkt, ngaycd, ls.bhyt,ls.bhyt as bhyt_tam, ls.ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen,"
                                + "   cast(to_char(ngaykcb, 'yyyy.MM.dd HH24:MI:SS') as varchar) || '; Bác sĩ : ' || nv.holot ||' ' || nv.ten || '; Nhân viên : ' ||  nv1.holot ||' ' || nv1.ten as chidinh,"
                                + "   CASE WHEN COALESCE(trisobt,'') !='' THEN tencls || ' (' || trisobt || ')' ELSE tencls END as chisobt, coalesce(ls.chiphint,0) chiphint,"
                                + "   ls.buong, ls.sogiuong as giuong, nv.holot ||' ' || nv.ten as tenbs , ls.maicd, CASE WHEN COALESCE(ls.kqcdoanp,'') != '' THEN COALESCE(ls.kqcdoan,'') || ';' || COALESCE(ls.kqcdoanp,'') ELSE COALESCE(ls.kqcdoan,'') END as kqcdoan,"
                                + "   ls.kqcdoanp, idchidinh, ls.sophong , ls.stt_led, ph.tenphong , nv1.holot ||' ' || nv1.ten as nvchidinh, coalesce(ls.sdnguonkhac,0) as sdnguonkhac "
                                + " FROM ( select distinct cdls.* from " + strTblChiDinhCLS + " as cdls ) ls "
                                + "        LEFT JOIN " + strTblNhanVien + " nv on ls.manv = nv.manv "
                                + "        LEFT JOIN " + strTblNhanVien + " nv1 on ls.taikhoan = nv1.taikhoan "
                                + "        LEFT JOIN current.dmphong ph on ls.maphong = ph.maphong "
                                + "        INNER JOIN " + strtblDM_CLS + " dm ON ls.macls =  dm.macls "
                                + "        LEFT JOIN current.dmloaicls lls ON dm.maloai = lls.maloai "
                                + " WHERE mabn = :mabn AND maba = :maba AND  coalesce(ls.xoa,0) = 0 "
                                + "        AND coalesce(toacon, 0) = " + pToaCon.ToString()
                                + strDKToaCon
                                + " ORDER BY to_char(ls.ngaykcb, 'yyyyMMdd'), dm.sttxn ";
                            }

                            else
                            {
                                strSQL = " SELECT mabn, maba, makb, madt, madt as madttam, ls.madv, ls.madv_dichvu, ls.maphong, ls.manv, ls.macls, dm.thuchien, coalesce(ls.tile,0)::integer as tile2, coalesce(ls.tile,0)::integer as tile_tam, ls.giabhdm, dm.dvt,"
                                + "   tencls,ls.tenclsphu, coalesce(tencls,'') || ' ' || coalesce(ls.tenclsphu,'') as tenmoi, soluong, (ls.dichvu :: int :: boolean) as dichvu, (coalesce(thuphi,0) :: int :: boolean) as thuphi , "
                                + "   (miengiam :: int :: boolean) as miengiam, ls.ptmiengiam, chenhlech, case when tinhtrang = 0 then true else false end as tinhtrang,"
                                + "   dongia, coalesce(dm.giadan03,0) as giadan, coalesce(dm.giadv03,0) as giadv, ls.giabh, thanhtien, thanhtienmg, ls.dongiausd as giausd, thanhtienusd, tygia,"
                                + "   CASE WHEN COALESCE(chxn.maloai,'') = '' THEN dm.maloai ELSE chxn.maloai END as maloai , lls.tenloai,"
                                + "   dm.kho, macha, dm.laybo as laybo, 0 as stt, 0 as trangthai, ngaykcb, dathu, coalesce(lls.phieuyc,0) as phieuyc,"
                                + "  case when COALESCE(ls.dath,0) = 1 OR COALESCE(ls.dalappttt,0) = 1 then 1 else 0 end as dath, mathe, ls.thangkt, ls.namkt, ngaycd, ls.bhyt,ls.bhyt as bhyt_tam, ls.ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen,"
                                + "   cast(to_char(ngaykcb, 'yyyy.MM.dd HH24:MI:SS') as varchar) || '; Bác sĩ : ' || nv.holot ||' ' || nv.ten || '; Nhân viên : ' ||  nv1.holot ||' ' || nv1.ten as chidinh, "
                                + "    CASE WHEN COALESCE(trisobt,'') !='' THEN tencls || ' (' || trisobt || ')' ELSE tencls END as chisobt, coalesce(ls.chiphint,0) chiphint,"
                                + "   ls.buong, ls.sogiuong as giuong , nv.holot ||' ' || nv.ten as tenbs , ls.maicd, CASE WHEN COALESCE(ls.kqcdoanp,'') != '' THEN COALESCE(ls.kqcdoan,'') || ';' || COALESCE(ls.kqcdoanp,'') ELSE COALESCE(ls.kqcdoan,'') END as kqcdoan,"
                                + "   ls.kqcdoanp, idchidinh, ls.sophong , ls.stt_led, ph.tenphong, nv1.holot ||' ' || nv1.ten as nvchidinh, coalesce(ls.sdnguonkhac,0) as sdnguonkhac "
                                + "  FROM ( select distinct cdls.* from " + strTblChiDinhCLS + " as cdls ) ls "
                                + "         LEFT JOIN " + strTblNhanVien + " nv on ls.manv = nv.manv "
                                + "        LEFT JOIN " + strTblNhanVien + " nv1 on ls.taikhoan = nv1.taikhoan "
                                + "        LEFT JOIN current.dmphong ph on ls.maphong = ph.maphong "
                                + "        INNER JOIN " + strtblDM_CLS + " dm ON ls.macls =  dm.macls "
                                + "        LEFT JOIN current.dmloaicls lls ON dm.maloai = lls.maloai "
                                + "         LEFT JOIN ( SELECT chxn.* "
                                + "                FROM current.cauhinhxn chxn, "
                                + "                     current.dmcls dmls "
                                + "                WHERE chxn.macls = dmls.macls ORDER BY thutu ASC ) chxn ON ls.macls = chxn.macls "
                                + "  WHERE mabn = :mabn AND maba = :maba AND  coalesce(ls.xoa,0) = 0 "
                                + "         AND coalesce(toacon, 0) = " + pToaCon.ToString()
                                + strDKToaCon
                                + "  ORDER BY to_char(ls.ngaykcb, 'yyyyMMdd'), dm.sttxn ";
                            }
                        }
                        break;
                    case 2:
                        // Same split as case 1 but against the configured cutoff: earlier
                        // admissions show giadan03/giadv03 and admissions on or after it show
                        // giadan07/giadv07.
                        if (DateTime.Compare(pNgayVV, ngayTT37Ths) < 0)
                        {
                            if (pPhieuYCChuan != "1")
                            {
                                // Case 2 texts add idpacs, empty when null, and tendv through a
                                // left join from the order's madv to current.dmdonvi, so an
                                // unknown madv leaves tendv null but keeps the row.
                                strSQL = " SELECT mabn, maba, makb, madt, madt as madttam, ls.madv, ls.madv_dichvu, ls.maphong, ls.manv, ls.macls, dm.thuchien, coalesce(ls.tile,0)::integer as tile2, coalesce(ls.tile,0)::integer as tile_tam, ls.giabhdm, dm.dvt,"
                                + "   tencls,ls.tenclsphu, coalesce(tencls,'') || ' ' || coalesce(ls.tenclsphu,'') as tenmoi, soluong, (ls.dichvu :: int :: boolean) as dichvu, (coalesce(thuphi,0) :: int :: boolean) as thuphi , "
                                + "   (miengiam :: int :: boolean) as miengiam, ls.ptmiengiam, chenhlech, case when tinhtrang = 0 then true else false end as tinhtrang,"
                                + "   dongia, coalesce(dm.giadan03,0) as giadan, coalesce(dm.giadv03,0) as giadv, ls.giabh, thanhtien, thanhtienmg, ls.dongiausd as giausd, thanhtienusd, tygia,"
                                + "   dm.maloai, lls.tenloai, dm.kho, macha, dm.laybo as laybo, 0 as stt, 0 as trangthai, ngaykcb, dathu, coalesce(lls.phieuyc,0) as phieuyc,"
                                + "  case when COALESCE(ls.dath,0) = 1 OR COALESCE(ls.dalappttt,0) = 1 then 1 else 0 end as dath, mathe, ls.thangkt, ls.namkt, ngaycd, ls.bhyt,ls.bhyt as bhyt_tam, ls.ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen,"
                                + "   cast(to_char(ngaykcb, 'yyyy.MM.dd HH24:MI:SS') as varchar) || '; Bác sĩ : ' || nv.holot ||' ' || nv.ten || '; Nhân viên : ' ||  nv1.holot ||' ' || nv1.ten as chidinh,"
                                + "   CASE WHEN COALESCE(trisobt,'') !='' THEN tencls || ' (' || trisobt || ')' ELSE tencls END as chisobt, coalesce(ls.chiphint,0) chiphint,"
                                + "   ls.buong, ls.sogiuong as giuong, nv.holot ||' ' || nv.ten as tenbs , ls.maicd, CASE WHEN COALESCE(ls.kqcdoanp,'') != '' THEN COALESCE(ls.kqcdoan,'') || ';' || COALESCE(ls.kqcdoanp,'') ELSE COALESCE(ls.kqcdoan,'') END as kqcdoan,"
                                + "   ls.kqcdoanp, idchidinh, ls.sophong , ls.stt_led, ph.tenphong , nv1.holot ||' ' || nv1.ten as nvchidinh, coalesce(ls.sdnguonkhac,0) as sdnguonkhac, "
                                + " COALESCE(ls.idpacs,'') AS idpacs, dv.tendv"
                                + " FROM ( select distinct cdls.* from " + strTblChiDinhCLS + " as cdls ) ls "
                                + "        LEFT JOIN " + strTblNhanVien + " nv on ls.manv = nv.manv "
                                + "        LEFT JOIN " + strTblNhanVien + " nv1 on ls.taikhoan = nv1.taikhoan "
                                + "        LEFT JOIN current.dmphong ph on ls.maphong = ph.maphong "
                                + "        INNER JOIN " + strtblDM_CLS + " dm ON ls.macls =  dm.macls "
                                + "        LEFT JOIN current.dmloaicls lls ON dm.maloai = lls.maloai "
                                + " LEFT JOIN current.dmdonvi AS dv ON ls.madv = dv.madv"
                                + " WHERE mabn = :mabn AND maba = :maba AND  coalesce(ls.xoa,0) = 0 "
                                + "        AND coalesce(toacon, 0) = " + pToaCon.ToString()
                                + strDKToaCon
                                + " ORDER BY to_char(ls.ngaykcb, 'yyyyMMdd'), dm.sttxn ";
                            }

                            else
                            {
                                strSQL = " SELECT mabn, maba, makb, madt, madt as madttam, ls.madv, ls.madv_dichvu, ls.maphong, ls.manv, ls.macls, dm.thuchien, coalesce(ls.tile,0)::integer as tile2, coalesce(ls.tile,0)::integer as tile_tam, ls.giabhdm, dm.dvt,"
                                + "   tencls,ls.tenclsphu, coalesce(tencls,'') || ' ' || coalesce(ls.tenclsphu,'') as tenmoi, soluong, (ls.dichvu :: int :: boolean) as dichvu, (coalesce(thuphi,0) :: int :: boolean) as thuphi , "
                                + "   (miengiam :: int :: boolean) as miengiam, ls.ptmiengiam, chenhlech, case when tinhtrang = 0 then true else false end as tinhtrang,"
                                + "   dongia, coalesce(dm.giadan03,0) as giadan, coalesce(dm.giadv03,0) as giadv, ls.giabh, thanhtien, thanhtienmg, ls.dongiausd as giausd, thanhtienusd, tygia,"
                                + "   CASE WHEN COALESCE(chxn.maloai,'') = '' THEN dm.maloai ELSE chxn.maloai END as maloai , lls.tenloai,"
                                + "   dm.kho, macha, dm.laybo as laybo, 0 as stt, 0 as trangthai, ngaykcb, dathu, coalesce(lls.phieuyc,0) as phieuyc,"
                                + "  case when COALESCE(ls.dath,0) = 1 OR COALESCE(ls.dalappttt,0) = 1 then 1 else 0 end as dath, mathe, ls.thangkt, ls.namkt, ngaycd, ls.bhyt,ls.bhyt as bhyt_tam, ls.ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen,"
                                + "   cast(to_char(ngaykcb, 'yyyy.MM.dd HH24:MI:SS') as varchar) || '; Bác sĩ : ' || nv.holot ||' ' || nv.ten || '; Nhân viên : ' ||  nv1.holot ||' ' || nv1.ten as chidinh, "
                                + "    CASE WHEN COALESCE(trisobt,'') !='' THEN tencls || ' (' || trisobt || ')' ELSE tencls END as chisobt, coalesce(ls.chiphint,0) chiphint,"
                                + "   ls.buong, ls.sogiuong as giuong , nv.holot ||' ' || nv.ten as tenbs , ls.maicd, CASE WHEN COALESCE(ls.kqcdoanp,'') != '' THEN COALESCE(ls.kqcdoan,'') || ';' || COALESCE(ls.kqcdoanp,'') ELSE COALESCE(ls.kqcdoan,'') END as kqcdoan,"
                                + "   ls.kqcdoanp, idchidinh, ls.sophong , ls.stt_led, ph.tenphong, nv1.holot ||' ' || nv1.ten as nvchidinh, coalesce(ls.sdnguonkhac,0) as sdnguonkhac, "
                                + " COALESCE(ls.idpacs,'') AS idpacs, dv.tendv"
                                + "  FROM ( select distinct cdls.* from " + strTblChiDinhCLS + " as cdls ) ls "
                                + "         LEFT JOIN " + strTblNhanVien + " nv on ls.manv = nv.manv "
                                + "        LEFT JOIN " + strTblNhanVien + " nv1 on ls.taikhoan = nv1.taikhoan "
                                + "        LEFT JOIN current.dmphong ph on ls.maphong = ph.maphong "
                                + "        INNER JOIN " + strtblDM_CLS + " dm ON ls.macls =  dm.macls "
                                + "        LEFT JOIN current.dmloaicls lls ON dm.maloai = lls.maloai "
                                + "        LEFT JOIN current.dmdonvi AS dv ON ls.madv = dv.madv"
                                + "         LEFT JOIN ( SELECT chxn.* "
                                + "                FROM current.cauhinhxn chxn, "
                                + "                     current.dmcls dmls "
                                + "                WHERE chxn.macls = dmls.macls ORDER BY thutu ASC ) chxn ON ls.macls = chxn.macls "
                                + "  WHERE mabn = :mabn AND maba = :maba AND  coalesce(ls.xoa,0) = 0 "
                                + "         AND coalesce(toacon, 0) = " + pToaCon.ToString()
                                + strDKToaCon
                                + "  ORDER BY to_char(ls.ngaykcb, 'yyyyMMdd'), dm.sttxn ";
                            }
                        }
                        else
                        {
                            if (pPhieuYCChuan != "1")
                            {
                                // On or after the configured cutoff the displayed prices come from
                                // giadan07 and giadv07.
                                strSQL = " SELECT mabn, maba, makb, madt, madt as madttam, ls.madv, ls.madv_dichvu, ls.maphong, ls.manv, ls.macls, dm.thuchien, coalesce(ls.tile,0)::integer as tile2, coalesce(ls.tile,0)::integer as tile_tam, ls.giabhdm, dm.dvt,"
                                + "   tencls,ls.tenclsphu, coalesce(tencls,'') || ' ' || coalesce(ls.tenclsphu,'') as tenmoi, soluong, (ls.dichvu :: int :: boolean) as dichvu, (coalesce(thuphi,0) :: int :: boolean) as thuphi , "
                                + "   (miengiam :: int :: boolean) as miengiam, ls.ptmiengiam, chenhlech, case when tinhtrang = 0 then true else false end as tinhtrang,"
                                + "   dongia, coalesce(dm.giadan07,0) as giadan, coalesce(dm.giadv07,0) as giadv, ls.giabh, thanhtien, thanhtienmg, ls.dongiausd as giausd, thanhtienusd, tygia,"
                                + "   dm.maloai, lls.tenloai, dm.kho, macha, dm.laybo as laybo, 0 as stt, 0 as trangthai, ngaykcb, dathu, coalesce(lls.phieuyc,0) as phieuyc,"
                                + "  case when COALESCE(ls.dath,0) = 1 OR COALESCE(ls.dalappttt,0) = 1 then 1 else 0 end as dath, mathe, ls.thangkt, ls.namkt, ngaycd, ls.bhyt,ls.bhyt as bhyt_tam, ls.ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen,"
                                + "   cast(to_char(ngaykcb, 'yyyy.MM.dd HH24:MI:SS') as varchar) || '; Bác sĩ : ' || nv.holot ||' ' || nv.ten || '; Nhân viên : ' ||  nv1.holot ||' ' || nv1.ten as chidinh,"
                                + "   CASE WHEN COALESCE(trisobt,'') !='' THEN tencls || ' (' || trisobt || ')' ELSE tencls END as chisobt, coalesce(ls.chiphint,0) chiphint,"
                                + "   ls.buong, ls.sogiuong as giuong, nv.holot ||' ' || nv.ten as tenbs , ls.maicd, CASE WHEN COALESCE(ls.kqcdoanp,'') != '' THEN COALESCE(ls.kqcdoan,'') || ';' || COALESCE(ls.kqcdoanp,'') ELSE COALESCE(ls.kqcdoan,'') END as kqcdoan,"
                                + "   ls.kqcdoanp, idchidinh, ls.sophong, ls.stt_led, ph.tenphong, nv1.holot ||' ' || nv1.ten as nvchidinh, coalesce(ls.sdnguonkhac,0) as sdnguonkhac, "
                                + " COALESCE(ls.idpacs,'') AS idpacs, dv.tendv"
                                + " FROM ( select distinct cdls.* from " + strTblChiDinhCLS + " as cdls ) ls "
                                + "        LEFT JOIN " + strTblNhanVien + " nv on ls.manv = nv.manv "
                                + "        LEFT JOIN " + strTblNhanVien + " nv1 on ls.taikhoan = nv1.taikhoan "
                                + "        LEFT JOIN current.dmphong ph on ls.maphong = ph.maphong "
                                + "        INNER JOIN " + strtblDM_CLS + " dm ON ls.macls =  dm.macls "
                                + "        LEFT JOIN current.dmloaicls lls ON dm.maloai = lls.maloai "
                                + " LEFT JOIN current.dmdonvi AS dv ON ls.madv = dv.madv"
                                + " WHERE mabn = :mabn AND maba = :maba AND  coalesce(ls.xoa,0) = 0 "
                                + "        AND coalesce(toacon, 0) = " + pToaCon.ToString()
                                + strDKToaCon
                                + " ORDER BY to_char(ls.ngaykcb, 'yyyyMMdd'), dm.sttxn ";
                            }

                            else
                            {
                                // Only this variant sorts by chxn.thutu between the day and sttxn,
                                // so within a day configured items follow their cauhinhxn order.
                                // Items without a configuration row have a null thutu, which
                                // PostgreSQL places last in ascending order.
                                strSQL = " SELECT mabn, maba, makb, madt, madt as madttam, ls.madv, ls.madv_dichvu, ls.maphong, ls.manv, ls.macls, dm.thuchien, coalesce(ls.tile,0)::integer as tile2, coalesce(ls.tile,0)::integer as tile_tam, ls.giabhdm, dm.dvt,"
                                + "   tencls,ls.tenclsphu, coalesce(tencls,'') || ' ' || coalesce(ls.tenclsphu,'') as tenmoi, soluong, (ls.dichvu :: int :: boolean) as dichvu, (coalesce(thuphi,0) :: int :: boolean) as thuphi , "
                                + "   (miengiam :: int :: boolean) as miengiam, ls.ptmiengiam, chenhlech, case when tinhtrang = 0 then true else false end as tinhtrang,"
                                + "   dongia, coalesce(dm.giadan07,0) as giadan, coalesce(dm.giadv07,0) as giadv, ls.giabh, thanhtien, thanhtienmg, ls.dongiausd as giausd, thanhtienusd, tygia,"
                                + "   CASE WHEN COALESCE(chxn.maloai,'') = '' THEN dm.maloai ELSE chxn.maloai END as maloai, lls.tenloai,"
                                + "   dm.kho, macha, dm.laybo as laybo, 0 as stt, 0 as trangthai, ngaykcb, dathu, coalesce(lls.phieuyc,0) as phieuyc,"
                                + "  case when COALESCE(ls.dath,0) = 1 OR COALESCE(ls.dalappttt,0) = 1 then 1 else 0 end as dath, mathe, ls.thangkt, ls.namkt, ngaycd, ls.bhyt,ls.bhyt as bhyt_tam, ls.ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen,"
                                + "   cast(to_char(ngaykcb, 'yyyy.MM.dd HH24:MI:SS') as varchar) || '; Bác sĩ : ' || nv.holot ||' ' || nv.ten || '; Nhân viên : ' ||  nv1.holot ||' ' || nv1.ten as chidinh, "
                                + "    CASE WHEN COALESCE(trisobt,'') !='' THEN tencls || ' (' || trisobt || ')' ELSE tencls END as chisobt, coalesce(ls.chiphint,0) chiphint,"
                                + "   ls.buong, ls.sogiuong as giuong , nv.holot ||' ' || nv.ten as tenbs , ls.maicd, CASE WHEN COALESCE(ls.kqcdoanp,'') != '' THEN COALESCE(ls.kqcdoan,'') || ';' || COALESCE(ls.kqcdoanp,'') ELSE COALESCE(ls.kqcdoan,'') END as kqcdoan,"
                                + "   ls.kqcdoanp, idchidinh, ls.sophong, ls.stt_led, ph.tenphong, nv1.holot ||' ' || nv1.ten as nvchidinh, coalesce(ls.sdnguonkhac,0) as sdnguonkhac, "
                                + " COALESCE(ls.idpacs,'') AS idpacs, dv.tendv"
                                + "  FROM ( select distinct cdls.* from " + strTblChiDinhCLS + " as cdls ) ls "
                                + "         LEFT JOIN " + strTblNhanVien + " nv on ls.manv = nv.manv "
                                + "        LEFT JOIN " + strTblNhanVien + " nv1 on ls.taikhoan = nv1.taikhoan "
                                + "        LEFT JOIN current.dmphong ph on ls.maphong = ph.maphong "
                                + "        INNER JOIN " + strtblDM_CLS + " dm ON ls.macls =  dm.macls "
                                + "        LEFT JOIN current.dmloaicls lls ON dm.maloai = lls.maloai "
                                + "         LEFT JOIN current.dmdonvi AS dv ON ls.madv = dv.madv"
                                + "         LEFT JOIN ( SELECT chxn.* "
                                + "                FROM current.cauhinhxn chxn, "
                                + "                     current.dmcls dmls "
                                + "                WHERE chxn.macls = dmls.macls ORDER BY thutu ASC ) chxn ON ls.macls = chxn.macls "
                                + "  WHERE mabn = :mabn AND maba = :maba AND  coalesce(ls.xoa,0) = 0 "
                                + "         AND coalesce(toacon, 0) = " + pToaCon.ToString()
                                + strDKToaCon
                                + "  ORDER BY to_char(ls.ngaykcb, 'yyyyMMdd'), chxn.thutu, dm.sttxn ";
                            }
                        }
                        break;
                }

                // pToaCon was already written into the text as a number, so only mabn, maba and,
                // for sub-prescriptions, macon are bound here.
                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaBA;
                // macon is added only when the text contains :macon, which keeps the parameter
                // list in step with strDKToaCon; a null pMaCon is bound as an empty string.
                if (pToaCon == 1)
                {
                    cmd.Parameters.Add(new NpgsqlParameter("macon", NpgsqlDbType.Varchar)).Value = pMaCon ?? "";
                }
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Lấy phòng đầu tiên của cận lâm sàng
        /// </summary>
        /// <param name="pMaCLS"></param>
        /// <returns></returns>
        public Hashtable getMaPhongCLS(string pMaCLS)
        {
            string strSql = "";
            Hashtable htReturn = new Hashtable();
            try
            {
                strSql = "";
                // Picks the first room configured for an item: rooms from cauhinh_phong_cls joined
                // to dmphong_cls, ordered by stt with null counted as 0, limited to one row. With
                // rooms at stt 2, null and 5 the null one wins, because it sorts as 0. GetOneRow
                // returns that row as a Hashtable.
                strSql += " select phong.maphong, phong.sophong, COALESCE(phong.stt, 0) as stt, phong.ngay ";
                strSql += " from current.cauhinh_phong_cls as cls";
                strSql += " inner join current.dmphong_cls as phong on cls.maphong = phong.maphong";
                strSql += " where cls.macls ='" + pMaCLS + "'";
                strSql += " order by COALESCE(phong.stt, 0) asc";
                strSql += " limit 1";
                htReturn = GetOneRow(strSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return htReturn;
        }

        /// <summary>
        /// Builds a two-level DataSet of one stay's live orders for the main or a sub-prescription.
        /// Table 0 holds orders of items with an empty macha, and table 1 holds orders of child
        /// items whose parent code is also ordered in the stay. The ChiTiet relation links them by
        /// code plus order time, and the table choice follows CheckKetChuyen as in GetChiDinhCLS.
        /// </summary>
        public DataSet GetChiDinhCLS_Group(string pMaBN, string pMaBA, int pToaCon, string pMaCon)
        {
            string strTblChiDinhCLS;
            string strtblDM_CLS;
            string strTblNhanVien;

            string strDKToaCon = "";
            if (pToaCon == 1)
            {
                // pMaCon is spliced here as an escaped literal because GetTable receives plain
                // text with no parameters.
                strDKToaCon = " AND macon = '" + EscSql(pMaCon) + "'";
            }

            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                strTblChiDinhCLS = ClsTableName.tbl_c_chidinhcls;
            }
            else
            {
                strTblChiDinhCLS = ClsTableName.tbl_s_chidinhcls;
            }

            strtblDM_CLS = ClsTableName.tbl_dmcls;
            strTblNhanVien = ClsTableName.tbl_dmnhanvien;

            DataSet ds = new DataSet();
            DataTable dtTam = new DataTable();
            DataTable dtResult = new DataTable();
            try
            {
                // maclst is the item code followed by ngaykcb as yyyyMMddHH24MISS, a 14-digit
                // stamp; item A1 ordered at 08:15:30 gets A1 plus a stamp ending in 081530. Two
                // orders of the same item in the same second share one key.
                dtTam = GetTable(" SELECT mabn, maba, makb, madt, ls.madv, maphong, ls.manv, ls.macls, ls.macls || cast(to_char(ngaykcb, 'yyyyMMddHH24MISS') as varchar) as maclst, "
                    + " cast(to_char(ngaykcb, 'yyyyMMddHH24MISS') as varchar) as ngaygiocd, "
                    + "  tencls, soluong, (dichvu :: int :: boolean) as dichvu,  "
                    + "  (miengiam :: int :: boolean) as miengiam, ls.ptmiengiam, chenhlech, "
                    + "  case when tinhtrang = 0 then true else false end as tinhtrang,"
                    + "  dongia, dm.giadan as giadan, dm.giadv as giadv, ls.giabh, thanhtien, thanhtienmg, ls.dongiausd as giausd, thanhtienusd, tygia,"
                    + "  dm.maloai, dm.kho, macha,'' as machat, dm.laybo as laybo, 0 as stt, 0 as trangthai, ngaykcb, dathu, "
                    + " dath, mathe, ls.thangkt, ls.namkt, ngaycd, ls.bhyt, ls.ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen,"
                    + "   cast(to_char(ngaykcb, 'yyyy.MM.dd HH24:MI:SS') as varchar) || '; Bác sĩ : ' || nv.holot ||' ' || nv.ten || '; Nhân viên : ' ||  nv1.holot ||' ' || nv1.ten as chidinh"
                    + " FROM ( select distinct cdls.* from " + strTblChiDinhCLS + " as cdls ) ls "
                    + "   LEFT JOIN " + strTblNhanVien + " nv on ls.manv = nv.manv "
                    + "  LEFT JOIN " + strTblNhanVien + " nv1 on ls.taikhoan = nv1.taikhoan "
                    + "  INNER JOIN " + strtblDM_CLS + " dm ON ls.macls =  dm.macls "
                    + " WHERE mabn = '" + EscSql(pMaBN) + "' AND maba = '" + EscSql(pMaBA) + "' AND  coalesce(xoa,0) = 0 AND COALESCE(macha,'') = ''"
                    + "        AND coalesce(toacon, 0) = " + pToaCon.ToString()
                    + strDKToaCon + " ORDER BY to_char(ls.ngaykcb, 'yyyyMMdd') ");

                // Child rows get machat as macha plus the same 14-digit stamp of their own
                // ngaykcb, so a child links to the parent order made in the same second. The IN
                // subquery keeps only children whose macha is among the parent codes ordered in
                // the stay, and maclst is empty here.
                dtResult = GetTable(" SELECT mabn, maba, makb, madt, ls.madv, maphong, ls.manv, ls.macls, '' as maclst, cast(to_char(ngaykcb, 'yyyyMMddHH24MISS') as varchar) as ngaygiocd,   "
                    + "  tencls, soluong, (dichvu :: int :: boolean) as dichvu,   "
                    + "  (miengiam :: int :: boolean) as miengiam, ls.ptmiengiam, chenhlech, "
                    + "  case when tinhtrang = 0 then true else false end as tinhtrang,"
                    + "  dongia, dm.giadan as giadan, dm.giadv as giadv, ls.giabh, thanhtien, thanhtienmg, ls.dongiausd as giausd, thanhtienusd, tygia,"
                    + "  dm.maloai, dm.kho, macha, macha || cast(to_char(ngaykcb, 'yyyyMMddHH24MISS') as varchar) as machat, dm.laybo as laybo, 0 as stt, 0 as trangthai, ngaykcb, dathu, "
                    + " dath, mathe, ls.thangkt, ls.namkt, ngaycd, ls.bhyt, ls.ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen,"
                    + "   cast(to_char(ngaykcb, 'yyyy.MM.dd HH24:MI:SS') as varchar) || '; Bác sĩ : ' || nv.holot ||' ' || nv.ten || '; Nhân viên : ' ||  nv1.holot ||' ' || nv1.ten as chidinh"
                    + " FROM ( select distinct cdls.* from " + strTblChiDinhCLS + " as cdls ) ls "
                     + "  LEFT JOIN " + strTblNhanVien + " nv on ls.manv = nv.manv "
                    + "  LEFT JOIN " + strTblNhanVien + " nv1 on ls.taikhoan = nv1.taikhoan "
                    + "  INNER JOIN " + strtblDM_CLS + " dm ON ls.macls =  dm.macls "
                    + " WHERE mabn = '" + EscSql(pMaBN) + "' AND maba = '" + EscSql(pMaBA) + "' AND  coalesce(xoa,0) = 0 AND COALESCE(macha,'') !=''"
                    + "        AND coalesce(toacon, 0) = " + pToaCon.ToString()
                    + strDKToaCon
                    + "       AND COALESCE(macha,'') in (SELECT ls.macls "
                    + "                                  FROM ( select distinct cdls.* from " + strTblChiDinhCLS + " as cdls ) ls "
                     + "  LEFT JOIN " + strTblNhanVien + " nv on ls.manv = nv.manv "
                    + "  LEFT JOIN " + strTblNhanVien + " nv1 on ls.taikhoan = nv1.taikhoan "
                    + "  INNER JOIN " + strtblDM_CLS + " dm ON ls.macls =  dm.macls "
                    + "                                  WHERE mabn = '" + EscSql(pMaBN) + "' AND maba = '" + EscSql(pMaBA) + "' AND  coalesce(xoa,0) = 0 AND COALESCE(macha,'') = '' "
                    + "                                       AND coalesce(toacon, 0) = " + pToaCon.ToString()
                    + strDKToaCon
                    + "                                  ORDER BY to_char(ls.ngaykcb, 'yyyyMMdd'))"
                    + " ORDER BY to_char(ls.ngaykcb, 'yyyyMMdd') ");

                ds.Tables.Add(dtTam);
                ds.Tables.Add(dtResult);
                ds.AcceptChanges();
                // The relation enforces unique maclst values in table 0 and requires each child
                // machat to match one of them. A repeated parent key, or a child ordered at a
                // different second from its parent, therefore makes Relations.Add throw, and the
                // catch rethrows.
                DataRelation oDataRelation = new DataRelation("ChiTiet", ds.Tables[0].Columns["maclst"], ds.Tables[1].Columns["machat"]);
                ds.Relations.Add(oDataRelation);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }

        /// <summary>
        /// Returns all orders of one stay in current.chidinhcls with item name and the same
        /// maclst/machat keys as GetChiDinhCLS_Group. Top-level items get maclst and an empty
        /// machat; child items get machat and an empty maclst. The WHERE on ls.mabn and ls.maba
        /// removes catalog items that have no order, and xoa is not tested, so retired rows appear
        /// too.
        /// </summary>
        public DataTable GetCLSDaCD_Group(string pMaBN, string pMaBA,string pNgayGioCD)
        { 
            DataTable dt = new DataTable();
            try
            {
                dt = GetTable("select ls.*, dmls.tencls, cast(to_char(ls.ngaykcb, 'yyyyMMddHH24MISS') as varchar) as ngaygiocd, " 
                + " CASE WHEN coalesce(dmls.macha,'') ='' THEN ls.macls || cast(to_char(ngaykcb, 'yyyyMMddHH24MISS') as varchar) ELSE '' END as maclst,"
                + " CASE WHEN coalesce(dmls.macha,'') !='' THEN dmls.macha || cast(to_char(ls.ngaykcb, 'yyyyMMddHH24MISS') as varchar) ELSE '' END as machat"
                + " from current.chidinhcls ls "
                + "  right join current.dmcls dmls on ls.macls = dmls.macls"
                + "  where ls.mabn ='" + pMaBN + "'" 
                + "    and ls.maba ='" + pMaBA + "'"
                );
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Returns every row of current.dmphieuyc sorted by phieuyc, the same code GetChiDinhCLS
        /// reads from the item-type table.
        /// </summary>
        public DataTable getDMPhieuYC()
        {
            DataTable dt = new DataTable();
            try
            {
                dt = GetTable(" SELECT * FROM current.dmphieuyc " +
                                " ORDER BY phieuyc");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }
        #region Update
        /// <summary>
        /// Returns the live inpatient orders (noitru 1) of one stay whose catalog kho is in pKho.
        /// pKho is inserted as the body of an IN list, so it must already be a comma-separated list
        /// of quoted codes such as 'GB','GB1'. Reads follow CheckKetChuyen; errors return null.
        /// </summary>
        public DataTable GetChiDinhGBDichVu(string pMaBN, string pMaBA, string pKho)
        {
            string strTblChiDinhCLS;
            string strtblDM_CLS;
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                strTblChiDinhCLS = ClsTableName.tbl_c_chidinhcls;
            }
            else
            {
                strTblChiDinhCLS = ClsTableName.tbl_s_chidinhcls;
            }

            strtblDM_CLS = ClsTableName.tbl_dmcls;
            dt = new DataTable();

            try
            {
                string strSQL = " SELECT mabn, maba, makb, madt, madv, maphong, manv, ls.macls, "
                + "   tencls, soluong, (ls.dichvu :: int :: boolean) as dichvu,(coalesce(thuphi,0) :: int :: boolean) as thuphi,  "
                + "   case when tinhtrang = 0 then true else false end as tinhtrang,"
                + "   (miengiam :: int :: boolean) as miengiam, ls.ptmiengiam, chenhlech,  "
                + "   dongia, dm.giadan as giadan, dm.giadv as giadv, ls.giabh, thanhtien, thanhtienmg, ls.dongiausd as giausd, ls.thanhtienusd, tygia, "
                + "   dm.kho, macha, dm.laybo as laybo, dm.stt, 0 as trangthai, ngaykcb, dathu, dath, mathe, ls.thangkt,ls.namkt, "
                + "   ls.bhyt, ls.ktcao, coalesce(ls.ldanh,0) as ldanh, coalesce(ls.pttraituyen,0) as pttraituyen, coalesce(ls.chiphint,0) as chiphint "
                + " FROM " + strTblChiDinhCLS + " ls "
                + "   INNER JOIN " + strtblDM_CLS + " dm ON ls.macls =  dm.macls"
                + " WHERE maba = :maba AND mabn = :mabn AND coalesce(xoa,0) = 0 "
                + "and dm.kho in (" + pKho + ")"
                + " and noitru = 1";
                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar )).Value = pMaBA;
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }
        

        /// <summary>
        /// Returns a visit's orders (mabn plus makb) for one noitru value that are still open: xoa
        /// 0, not in kho KB, and with dathu and dain both 0 or null. Every row starts with chon
        /// true, the flag UpdateChuyenCLS checks. Errors return null.
        /// </summary>
        public DataTable GetChiDinhCLS(string pMABN, string pMaKB, int pNoiTru)
        {
            string strTblChiDinhCLS;
            string strtblDM_CLS;
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                strTblChiDinhCLS = ClsTableName.tbl_c_chidinhcls;
            }
            else
            {
                strTblChiDinhCLS = ClsTableName.tbl_s_chidinhcls;
            }

            strtblDM_CLS = ClsTableName.tbl_dmcls;
            dt = new DataTable();

            try
            {
                string strSQL = " SELECT mabn, maba, makb, madt, madv, maphong, manv, ls.macls, "
                + "   tencls, soluong, (ls.dichvu :: int :: boolean) as dichvu,   "
                + "   (miengiam :: int :: boolean) as miengiam, ls.ptmiengiam, chenhlech,  "
                + "   dongia, dm.giadan as giadan, dm.giadv as giadv, ls.giabh, thanhtien, thanhtienmg, ls.dongiausd as giausd, thanhtienusd, tygia, "
                + "   dm.kho, macha, dm.laybo as laybo, dm.stt, 0 as trangthai, ngaykcb, dathu, dath, mathe, ls.thangkt,ls.namkt, (1 :: int :: boolean) as chon"
                + " FROM " + strTblChiDinhCLS + " ls "
                + "   INNER JOIN " + strtblDM_CLS + " dm ON ls.macls =  dm.macls"
                + " WHERE mabn= :mabn AND makb = :makb AND  noitru = " + pNoiTru.ToString()
                + "   AND xoa = 0 and dm.kho != 'KB' and coalesce(dathu,0) = 0 and coalesce(dain,0) = 0";
                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMABN;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKB;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        

        /// <summary>
        /// Lists orders not yet in any stay (noitru 0, empty maba) priced above 0, with xoa 0, not
        /// in kho KB and dathu and dain 0 or null. Each is joined by mabn and makb to the inpatient
        /// table so the stay's maba and the patient name show beside it. The result feeds
        /// UpdateChuyenCLS, and every row starts with chon true.
        /// </summary>
        public DataTable GetCLSChuaChuyenVaoNoiTru(string pMaDV)
        {
            string strSQL = "";
            string dkDV = "";
            string strTbl_CHL;
            string strTbl_BA;

            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                strTbl_CHL = ClsTableName.tbl_c_chidinhcls;
                strTbl_BA = ClsTableName.tbl_c_bnnoitru;
            }
            else
            {
                strTbl_CHL = ClsTableName.tbl_s_chidinhcls;
                strTbl_BA = ClsTableName.tbl_s_bnnoitru;
            }

            string strTbl_DMCLS = ClsTableName.tbl_dmcls;
            string strTbl_BN = ClsTableName.tbl_dmbenhnhan;
            string strTbl_DT = ClsTableName.tbl_dmdoituong;
            // An empty pMaDV lists all departments. A null pMaDV is not equal to "" and so adds
            // the filter, binding an empty string that matches only rows whose madv is ''.
            if (pMaDV == "") dkDV = ""; else dkDV = " AND nt.madv = :madv ";
            dt = new DataTable();
            try
            {
                strSQL = " select nt.mabn, nt.makb, nt.maba , bn.holot ||' '|| bn.ten as hoten, '[Mã BA: '||nt.maba||'] ' || bn.holot ||' '|| bn.ten as benhnhan, nt.ravien, " 
                        +" nt.ngayvv, ls.ngaykcb, ls.macls, dm.macha, ls.manv, dm.tencls, dm.dvt, ls.soluong, ls.dongia, ls.thanhtien,"
                        +" dm.kho, dm.laybo, "
                        +" ls.madt, dt.tendt, ls.thangkt, ls.namkt, (1 :: int :: boolean) as chon"
                        +" FROM " + strTbl_CHL + " ls "
                        +" LEFT OUTER JOIN " + strTbl_BA + " nt ON ls.mabn = nt.mabn AND ls.makb =  nt.makb"
                        +" LEFT OUTER JOIN " + strTbl_DMCLS + " dm ON ls.macls =  dm.macls"
                        +" LEFT OUTER JOIN " + strTbl_BN + " bn ON nt.mabn = bn.mabn "
                        +" LEFT OUTER JOIN " + strTbl_DT + " dt ON ls.madt = dt.madt "
                        +" WHERE ls.noitru = 0"
                        +"  AND COALESCE(ls.maba,'') = ''"
                        +"  AND ls.dongia > 0 AND ls.xoa = 0 and dm.kho != 'KB' AND COALESCE(ls.dathu,0) = 0 AND COALESCE(ls.dain,0) = 0 "
                        + dkDV;
                cmd = new NpgsqlCommand(strSQL, bsConn);
                if (dkDV != "")
                {
                    cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlDbType.Varchar)).Value = pMaDV ?? "";
                }
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Moves a visit's outpatient orders into stay pMaBA: sets maba, copies ngaykcb into ngaycd
        /// and sets noitru 1, only on rows with noitru 0 and dathu 0 (a null dathu does not match).
        /// pDieuKien is appended after macls IN, so it must be a parenthesised list of quoted codes
        /// such as ('A','B'). Runs outside any transaction and returns true or rethrows.
        /// </summary>
        public bool Update(string pMaBN, string pMaKB, string pMaBA, string pDieuKien)
        {
            string strTblChiDinhCLS = ClsTableName.tbl_c_chidinhcls;

            try
            {
                string strSQL = "update " + strTblChiDinhCLS + " set "
                    + "     maba = :maba, "
                    + "     ngaycd = ngaykcb , "
                    + "     noitru = 1 where mabn = :mabn AND makb = :makb AND noitru = 0 AND dathu = 0 " 
                    + "         AND macls IN " + pDieuKien;
                NpgsqlCommand pgCmd = new NpgsqlCommand(strSQL, bsConn);
                pgCmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                pgCmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                pgCmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                pgCmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Moves each selected row (chon 1) of a table such as the one from
        /// GetCLSChuaChuyenVaoNoiTru into its stay. Every row goes through the five-argument
        /// UpdateOneCLS, which commits its own transaction. If row three fails, rows one and two
        /// stay moved and the exception propagates.
        /// </summary>
        public void UpdateChuyenCLS(DataTable pDtChiTiet)
        {
            
            try
            {
                foreach (DataRow row in pDtChiTiet.Rows)
                {
                    // Convert.ToInt16 turns a boolean chon into 1 for true and 0 for false; a
                    // DBNull chon throws.
                    if (Convert.ToInt16(row["chon"]) == 1)
                    {
                        // Null-safe reads turn missing key values into empty strings. ngaykcb must
                        // hold a date, because Convert.ToDateTime is applied directly and the
                        // match in ChuyenCLSVaoNoitru depends on that value.
                        UpdateOneCLS(row["mabn"]?.ToString() ?? "", row["makb"]?.ToString() ?? "", row["maba"]?.ToString() ?? "", row["macls"]?.ToString() ?? "", 
                            Convert.ToDateTime(row["ngaykcb"]));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Wraps the move of one item and its children in its own transaction on bsConn: commit on
        /// success, rollback and rethrow on failure.
        /// </summary>
        public void UpdateOneCLS(string pMaBN, string pMaKB, string pMaBA, string pMaCLS, DateTime pNgay)
        {
            NpgsqlTransaction mytrans = bsConn.BeginTransaction();
            try
            {
                UpdateOneCLS(pMaBN, pMaKB, pMaBA, pMaCLS, pNgay, mytrans);
                mytrans.Commit();
            }
            catch (Exception ex)
            {
                mytrans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Runs in the caller's transaction. The parent order moves first. When the catalog marks
        /// the item laybo 1, each catalog child of it also moves using the same pNgay, so a child
        /// order moves only if its ngaykcb equals the parent's to the second.
        /// </summary>
        public void UpdateOneCLS(string pMaBN, string pMaKB, string pMaBA, string pMaCLS, DateTime pNgay, NpgsqlTransaction pTrans)
        {
            //cap nhat toa cha
            ChuyenCLSVaoNoitru(pMaBN, pMaKB, pMaBA, pMaCLS, pNgay, pTrans);

            //neu la clscha, chuyen ca cac cls con
            if (KiemTraLayGiaBo(pMaCLS) == true)
            {
                // GetCLSCon only reads the catalog, which this transaction does not change, so it
                // is called without pTrans.
                DataTable dtCLCon = this.GetCLSCon(pMaCLS);
                if (dtCLCon.Rows.Count > 0)
                {
                    foreach (DataRow row in dtCLCon.Rows)
                    {
                        this.ChuyenCLSVaoNoitru(pMaBN, pMaKB, pMaBA, row["macls"]?.ToString() ?? "", pNgay, pTrans);
                    }
                }
            }
        }

        /// <summary>
        /// Moves one order into a stay: sets maba, copies ngaykcb into ngaycd and sets noitru 1.
        /// Matching requires noitru 0 and xoa 0, so a second run on the same row changes nothing.
        /// </summary>
        public void ChuyenCLSVaoNoitru(string pMaBN, string pMaKB, string pMaBA, string pMaCLS, DateTime pNgay, NpgsqlTransaction pTrans)
        {
            string strTbl_CHL = ClsTableName.tbl_c_chidinhcls;
            
            string strSQL = "";
            // ngaykcb is matched part by part against pNgay from day through second. Day 7 of
            // month 3 at 08:05:09 produces tests for day 7, month 3, hour 8, minute 5 and second
            // 9, so orders of the same item at other times stay untouched.
            strSQL = " update " + strTbl_CHL + " set "
                + "    maba   = '" + EscSql(pMaBA) + "', "
                + "    ngaycd = ngaykcb, "
                + "    noitru = 1 "
                + " where macls = '" + EscSql(pMaCLS) + "' "
                + "    and mabn  = '" + EscSql(pMaBN) + "' "
                + "    and makb  = '" + EscSql(pMaKB) + "' "
                + "    and date_part('day', ngaykcb) = " + pNgay.Day.ToString()
                + "   and date_part('month', ngaykcb) = " + pNgay.Month.ToString()
                + "   and date_part('year', ngaykcb) = " + pNgay.Year.ToString()
                + "   and date_part('hour', ngaykcb) = " + pNgay.Hour.ToString()
                + "   and date_part('minute', ngaykcb) = " + pNgay.Minute.ToString()
                + "   and date_part('second', ngaykcb) = " + pNgay.Second.ToString()
                + "   and xoa    = 0 "
                + "   and noitru = 0 ";
            PgUpdate(strSQL, pTrans);
        }

        /// <summary>
        /// True when GetOneRow finds a catalog row for pMaCLS with laybo 1; a null or empty result
        /// gives false. UpdateOneCLS uses this to decide whether children move with the parent.
        /// </summary>
        public bool KiemTraLayGiaBo(string pMaCLS)
        {
            bool retVal = false;
            string strTbl_DMCLS = ClsTableName.tbl_dmcls;
            string strSQL = "select * from " + strTbl_DMCLS + " where  macls = '" + pMaCLS + "' and laybo = 1 ";
            Hashtable htTmp = GetOneRow(strSQL);
            if (htTmp != null && htTmp.Count > 0) retVal = true; else retVal = false;
            return retVal;
        }

        /// <summary>
        /// Returns catalog items whose macha equals pMaCLS and whose laybo is 1, the children that
        /// UpdateOneCLS moves together with their parent.
        /// </summary>
        public DataTable GetCLSCon(string pMaCLS)
        {
            string strTbl_DMCLS = ClsTableName.tbl_dmcls;
            string strSQL = "select macls , tencls, macha from " + strTbl_DMCLS + " where  macha = '" + pMaCLS + "' and laybo = 1 ";
            DataTable dt = GetTable(strSQL);
            return dt;
        }

        #endregion
        #region Functions

        /// <summary>
        /// Returns the orders of stay pMaBA on one calendar day with xoa '0', matched by maba only,
        /// with ngaykcb cut to its date in the output. giadan, giadv, stt and trangthai are
        /// constant 0, and errors return null.
        /// </summary>
        public DataTable GetChiDinhCLS(string pMaBA, DateTime pNgayKCB)
        {
            string strTblChiDinhCLS;
            string strtblDM_CLS;
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                strTblChiDinhCLS = ClsTableName.tbl_c_chidinhcls;
            }
            else
            {
                strTblChiDinhCLS = ClsTableName.tbl_s_chidinhcls;
            }

            strtblDM_CLS = ClsTableName.tbl_dmcls;
            dt = new DataTable();

            try
            {
                string strSQL = " SELECT mabn, maba, makb, madt, madv, maphong, manv, ls.macls, tencls, soluong, (dichvu :: int :: boolean) as dichvu, (miengiam :: int :: boolean) as miengiam, ls.ptmiengiam, chenhlech, ";
                strSQL += " dongia, 0 as giadan, 0 as giadv, ls.giabh, thanhtien, macha, laybo, 0 as stt, 0 as trangthai, ngaykcb ::date as ngaykcb, dathu, dath, mathe, ls.thangkt,ls.namkt";
                strSQL += " FROM " + strTblChiDinhCLS + " ls ";
                strSQL += " INNER JOIN " + strtblDM_CLS + " dm ON ls.macls =  dm.macls";
                strSQL += " WHERE maba = :maba AND xoa ='0'";
                strSQL += " AND ngaykcb ::date = :ngaykcb";
                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaBA;
                cmd.Parameters.Add(new NpgsqlParameter("ngaykcb", NpgsqlDbType.Date)).Value = pNgayKCB;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Saves the new rows of an order entity in one transaction. Each Chidinh row with
        /// trangthai "1" becomes an order row built from entity header values and row item values.
        /// That row's room in current.dmphong_cls also gets stt_led and the order date. Rows with
        /// other trangthai values are skipped. Any failure rolls back every row and rethrows;
        /// success returns true.
        /// </summary>
        public bool Insert(IEntity entity)
        {
            bool bRes = false;
            try
            {
                // The transaction begins before the cast, so an entity of the wrong type throws
                // inside the try and the rollback still has a transaction to undo.
                trans = bsConn.BeginTransaction();
                chidinhcls = (ChiDinhCLS)entity;
                TableName = "current.chidinhcls";
                pTable = "current.chidinhcls";
                // Column list for PgInsert; its order is the contract with aTypes and aValues
                // below, 60 entries each.
                aFields = new string[]{"mabn",
                    "maba",
                    "makb",
                    "noitru",
                    "madt",
                    "madv",
                    "madv_dichvu",
                    "maphong",
                    "ngaykcb",
                    "manv",
                    "macls",
                    "soluong",
                    "thuphi",
                    "dongia",
                    "giabh",
                    "chenhlech",
                    "dichvu",
                    "miengiam",
                    "ptmiengiam",
                    "thanhtien",
                    "dath",
                    "dain",
                    "dathu",
                    "taikhoan",
                    "tenmay",
                    "xoa",
                    "thangkt",
                    "namkt",
                    "maicd",
                    "kqcdoan",
                    "mathe",
                    "thanhtienmg",
                    "iddienbien",
                    "tinhtrang",
                    "ngaycd",
                    "travedieutri",
                    "buong",
                    "sogiuong",
                    "toacon",
                    "macon",
                    "dongiausd" ,
                    "thanhtienusd",
                    "tygia",
                    "bhyt", 
                    "ktcao", 
                    "ldanh",
                    "pttraituyen",
                    "idchidinh",
                    "chiphint",
                    "tenclsphu", 
                    "tile",
                    "giabhdm",
                    "maicdp", 
                    "sophong", 
                    "stt_led",
                    "dinhsuat", 
                    "sdnguonkhac",
                    "ngaykq",
                    "mayhct",
                    "tenyhct"
                    };

                aTypes = new NpgsqlDbType[]{NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Timestamp,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Timestamp,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Timestamp,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar
                    };

                //cap nhat phong nhan benh nhan
                string[] ColName = new string[] {"stt", "ngay", "maphong"};
                // Room update columns: stt receives the row's stt_led and ngay the order date,
                // with maphong passed separately as the column argument to PgUpdate.
                NpgsqlDbType[] ColType = new NpgsqlDbType[]{NpgsqlDbType.Numeric, NpgsqlDbType.Date, NpgsqlDbType.Varchar}; 

                // With no item rows nothing is written, but the empty transaction still commits
                // and the method returns true.
                if (chidinhcls.Chidinh.Rows.Count > 0)
                {
                    // Prefixing "0" to parameter nt.capnhat_ngaykq makes a null or empty value "0"
                    // and "1" become "01", so the result is 0 or 1; a non-numeric value throws
                    // FormatException.
                    int capNhat = Convert.ToInt16("0" + ClsThamSo.GetThamSo("nt.capnhat_ngaykq"));
                    object ngayKQ;
                    DateTime ngayKCB = Convert.ToDateTime(chidinhcls.Ngaykcb);
                    foreach (DataRow row in chidinhcls.Chidinh.Rows)
                    {
                        // When that parameter is 1 and the item belongs to kho GB, GB1 or GB2,
                        // ngaykq is the order day at 23:59:59; otherwise ngaykq is stored as null.
                        if ( capNhat == 1 && this.checkEXISTS_CLS(row["macls"].ToString(), "'GB','GB1','GB2'") )
                            ngayKQ = new DateTime(ngayKCB.Year, ngayKCB.Month, ngayKCB.Day,23,59,59);
                        else
                            ngayKQ = DBNull.Value;

                        
                        // Values in aFields order. thuphi, dichvu and miengiam arrive as booleans
                        // and are stored as 1 or 0, so those cells must not be DBNull or the cast
                        // throws. tinhtrang is inverted: the reads show stored 0 as true, and true
                        // is written back as 0, so a loaded row round-trips unchanged. madt comes
                        // from the row, buong and sogiuong from the entity, and tile from the grid
                        // column tile2.
                        aValues = new object[] {
                            chidinhcls.Mabn,//mabn
                            chidinhcls.Maba,//maba
                            chidinhcls.Makb,//makb
                            chidinhcls.Noitru,//noitru
                            row["madt"], //madt
                            chidinhcls.Madv,//madv
                            chidinhcls.Madv_dichvu,//madv_dichvu
                            row["maphong"], //maphong
                            chidinhcls.Ngaykcb,//ngaykcb
                            chidinhcls.Manv,//manv
                            row["macls"],//macls
                            row["soluong"],//soluong
                            (bool)row["thuphi"] ? 1:0, //thuphi
                            row["dongia"],//dongia
                            row["giabh"],//giabh
                            row["chenhlech"],//chenhlech
                            (bool)row["dichvu"] ? 1:0,// dichvu
                            (bool)row["miengiam"] ? 1:0,//miengiam
                            row["ptmiengiam"],//ptmiengiam
                            row["thanhtien"],//thanhtien
                            chidinhcls.Dath,//dath
                            chidinhcls.Dain,//dain
                            chidinhcls.Dathu,//dathu
                            chidinhcls.Taikhoan,//taikhoan
                            chidinhcls.Tenmay,//tenmay
                            chidinhcls.Xoa,//xoa
                            chidinhcls.Thangkt,//thangkt
                            chidinhcls.Namkt,//namkt
                            chidinhcls.Maicd,//maicd
                            chidinhcls.Kqcdoan,//kqcdoan
                            chidinhcls.Mathe,//mathe
                            row["thanhtienmg"], //thanhtienmg
                            chidinhcls.IDDienBien,//iddienbien
                            (bool)row["tinhtrang"] ? 0:1, //tinhtrang
                            chidinhcls.Ngaychidinh,//ngaycd
                            chidinhcls.Travedieutri,//travedieutri
                            chidinhcls.Buong, // buong
                            chidinhcls.Sogiuong,//sogiuong
                            chidinhcls.Toacon, //toacon
                            chidinhcls.Macon, //macon
                            row["giausd"], //dongiausd
                            row["thanhtienusd"], //thanhtienusd
                            row["tygia"], //tygia
                            row["bhyt"], //bhyt
                            row["ktcao"], //ktcao
                            row["ldanh"], //ldanh
                            row["pttraituyen"], //pttraituyen
                            chidinhcls.IDchidinh,//idChiDinh
                            row["chiphint"],
                            row["tenclsphu"], //tenclsphu
                            row["tile2"], //tile
                            row["giabhdm"], //giabhdm
                            chidinhcls.Maicdp, //maicdp
                            row["sophong"], //sophong
                            row["stt_led"], //stt_led
                            DH2.Xml.CheckDinhSuat(row["macls"]?.ToString() ?? "",0), //dinhsuat 
                            row["sdnguonkhac"],
                            ngayKQ,
                            chidinhcls.Mayhct,
                            chidinhcls.Tenyhct
                        };
                        // Room update values: the row's stt_led, the entity's order date and the
                        // row's maphong.
                        object[] ColValue = new object[]{row["stt_led"], chidinhcls.Ngaykcb, row["maphong"]};
                        // Only rows marked "1" are new; a null trangthai becomes "" and is
                        // skipped.
                        if ((row["trangthai"]?.ToString() ?? "") == "1") //add
                        {
                            PgInsert(aFields, aTypes, pTable, aValues, trans);
                            // The room stamp runs only for rows actually inserted and shares
                            // trans, so an insert and its room stamp are saved or undone together.
                            PgUpdate("current.dmphong_cls", "maphong", ColName, ColType, ColValue, trans);

                        }
                    }
                }

                // Commit comes after the loop, so every inserted order and room stamp becomes
                // visible at once.
                trans.Commit();
                bRes = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return bRes;
        }
        /// <summary>
        /// Checks whether macls exists in current.dmcls with a kho among a caller-given list,
        /// compared after UPPER on the stored kho. kho is spliced as the body of an IN list, so it
        /// must be quoted upper-case codes such as 'GB','GB1','GB2'; lower-case entries never
        /// match.
        /// </summary>
        private bool checkEXISTS_CLS(string macls, string kho)
        {
            bool bresult = false;
            string strSQL = "";
            try
            {
                strSQL = "";
                strSQL += " SELECT " +
                            "  EXISTS ( " +
                            " SELECT macls FROM current.dmcls ";
                strSQL += " WHERE COALESCE(macls,'') = :macls";
                strSQL += "    AND UPPER(COALESCE(kho,'')) IN (" + kho + ")";
                strSQL += " ) ";

                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.AddWithValue("macls", macls ?? "");
                // EXISTS always yields exactly one boolean row, so the scalar converts to true or
                // false.
                bresult = Convert.ToBoolean(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return bresult;
        }

        /// <summary>
        /// Rewrites the price columns, dichvu and tile of one order identified by mabn, maba, macls
        /// and ngaykcb, then logs the change in the same transaction, so both are saved or neither
        /// is.
        /// </summary>
        public void UpdateCheckDV(string pMaBN, string pMaBA, string pMaCLS, DateTime pNgayKCB, double pDonGia, double pGiaBH, double pChenhLech, double pThanhTien, 
                                int pDichVu, string pUserName, string pTenMay, int pTile)
        {
            try
            {
                TableName = "current.chidinhcls";

                trans = bsConn.BeginTransaction();
                // The first array lists mabn, maba, macls and ngaykcb; the second repeats them
                // ahead of the changed columns, and the types and values arrays follow the second
                // array's order, ten entries each.
                PgUpdate(TableName, new string[] {"mabn", "maba", "macls", "ngaykcb"}, new string[] {"mabn", "maba", "macls", "ngaykcb", 
                    "dongia", "giabh", "chenhlech", "thanhtien", "dichvu", "tile"}, 
                    new NpgsqlDbType[] {NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, 
                        NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Integer, NpgsqlDbType.Integer},
                     new object[] {pMaBN, pMaBA, pMaCLS, pNgayKCB, pDonGia, pGiaBH, pChenhLech, pThanhTien, pDichVu, pTile}, trans);
                string Noidung = "Chỉnh cột dịch vụ CLS :" + pMaCLS + "; Mã BN: " + pMaBN + "; Mã BA: " + pMaBA;
                // The log text names the item and both keys; the log write shares trans, so a
                // logging failure also undoes the price change.
                ClsOtherMethods.GhiNhatKy(pUserName,pTenMay,"Chỉnh cột dịch vụ CLS",pMaCLS,"10", Noidung, trans);

                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Sets thuphi, prices and bhyt of one order and logs it in one transaction. When pThuPhi
        /// is 1 bhyt is forced to 0; otherwise bhyt is copied from the catalog row of the item.
        /// </summary>
        public void UpdateCheckTP(string pMaBN, string pMaBA, string pMaCLS, DateTime pNgayKCB, int pThuPhi
                                    , string pUserName, string pTenMay, decimal giabhdm, decimal dongia, decimal giabh, decimal thanhtien)
        {
            try
            {
                TableName = "current.chidinhcls";
                int bhyt = 0;
                // The catalog lookup runs before the transaction begins; its value gets a "0"
                // prefix, so null becomes 0 and 1 becomes 01, that is 1.
                if (pThuPhi == 1)
                    bhyt = 0;
                else
                    bhyt = Convert.ToInt16("0" + (GetTen("SELECT bhyt FROM current.dmcls where macls = '" + pMaCLS + "'") ?.ToString() ?? ""));
                trans = bsConn.BeginTransaction();
                PgUpdate(TableName, new string[] {"mabn", "maba", "macls", "ngaykcb"}, 
                    new string[] {"mabn", "maba", "macls", "ngaykcb", "bhyt", "thuphi", "giabhdm", "dongia", "giabh", "thanhtien"}, 
                    new NpgsqlDbType[] {NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp ,
                    NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric},
                     new object[] {pMaBN, pMaBA, pMaCLS, pNgayKCB, bhyt, pThuPhi, giabhdm, dongia, giabh, thanhtien}, trans);
                ClsOtherMethods.GhiNhatKy(pUserName,pTenMay,"Chỉnh cột thu phí CLS",pMaCLS,"10", "Chỉnh cột thu phí CLS :" + pMaCLS, trans);

                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Rewrites dongia, giabh, chenhlech, thanhtien and tile of one order matched by mabn,
        /// maba, macls and ngaykcb, then logs the change, all inside one transaction.
        /// </summary>
        public void UpdateTile(string pMaBN, string pMaBA, string pMaCLS, DateTime pNgayKCB, double pDonGia, double pGiaBH,
                                double pChenhLech, double pThanhTien, string pUserName, string pTenMay, int pTile)
        {
            try
            {
                TableName = "current.chidinhcls";

                trans = bsConn.BeginTransaction();
                PgUpdate(TableName, new string[] {"mabn", "maba", "macls", "ngaykcb"}, 
                    new string[] {"mabn", "maba", "macls", "ngaykcb", "dongia", "giabh", "chenhlech", "thanhtien", "tile"}, 
                    new NpgsqlDbType[] {NpgsqlDbType.Varchar,  NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp,
                    NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Integer, NpgsqlDbType.Integer},
                     new object[] {pMaBN, pMaBA, pMaCLS, pNgayKCB, pDonGia, pGiaBH, pChenhLech, pThanhTien, pTile}, trans);
                ClsOtherMethods.GhiNhatKy(pUserName,pTenMay,"Chỉnh cột tỉ lệ",pMaCLS,"10", "Chỉnh cột tỉ lệ :" + pMaCLS, trans);

                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Saves an edited order entity in one transaction. Rows marked "1" are inserted as new
        /// orders, and rows marked "2" or "0" retire the stored order with xoa 1 and insert a
        /// replacement. Other rows are left alone. Each insert or replacement also writes stt_led
        /// and the order date to the row's room.
        /// </summary>
        public bool Update(IEntity entity)
        {
            bool bRes = false;
            try
            {
                TableName = "current.chidinhcls";
                pTable = "current.chidinhcls";
                trans = bsConn.BeginTransaction();
                chidinhcls = (ChiDinhCLS)entity;
                aFields = new string[]{"mabn",
                    "maba",
                    "makb",
                    "noitru",
                    "madt",
                    "madv",
                    "madv_dichvu",
                    "maphong",
                    "ngaykcb",
                    "manv",
                    "macls",
                    "soluong",
                    "thuphi",
                    "dongia",
                    "giabh",
                    "chenhlech",
                    "dichvu",
                    "miengiam",
                    "ptmiengiam",
                    "thanhtien",
                    "dath",
                    "dain",
                    "dathu",
                    "taikhoan",
                    "tenmay",
                    "xoa",
                    "thangkt",
                    "namkt",
                    "maicd",
                    "kqcdoan",
                    "mathe",
                    "thanhtienmg",
                    "iddienbien",
                    "tinhtrang",
                    "ngaycd",
                    "travedieutri",
                    "buong",
                    "sogiuong",
                    "toacon",
                    "macon",
                    "dongiausd" ,
                    "thanhtienusd",
                    "tygia",
                    "bhyt", 
                    "ktcao", 
                    "ldanh",
                    "pttraituyen",
                    "idchidinh",
                    "chiphint",
                    "tenclsphu", 
                    "tile",
                    "giabhdm",
                    "maicdp",
                    "sophong",
                    "stt_led",
                    "dinhsuat",
                    "ngaykq"
                    };

                aTypes = new NpgsqlDbType[]{NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Timestamp,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Timestamp,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric,
                    NpgsqlDbType.Timestamp};

                //cap nhat phong nhan benh nhan
                string[] ColName = new string[] {"stt", "ngay", "maphong"};
                NpgsqlDbType[] ColType = new NpgsqlDbType[]{NpgsqlDbType.Numeric, NpgsqlDbType.Date, NpgsqlDbType.Varchar}; 

                if (chidinhcls.Chidinh.Rows.Count > 0)
                {
                    int capNhat = Convert.ToInt16("0" + ClsThamSo.GetThamSo("nt.capnhat_ngaykq"));
                    object ngayKQ;
                    DateTime ngayKCB = Convert.ToDateTime(chidinhcls.Ngaykcb);
                    foreach (DataRow row in chidinhcls.Chidinh.Rows)
                    {
                        if ( capNhat == 1 && this.checkEXISTS_CLS(row["macls"].ToString(), "'GB','GB1','GB2'") )
                            ngayKQ = new DateTime(ngayKCB.Year, ngayKCB.Month, ngayKCB.Day,23,59,59);
                        else
                            ngayKQ = DBNull.Value;

                        object[] ColValue = new object[]{row["stt_led"], chidinhcls.Ngaykcb, row["maphong"]};
                        // ToString on a DBNull trangthai yields an empty string, so such rows
                        // match neither branch.
                        if (row["trangthai"].ToString() == "1") //add
                        {
                            // Unlike Insert, madt comes from the entity here, and buong and
                            // sogiuong from the row's buong and giuong columns. The list stops at
                            // ngaykq with 57 values, matching aFields.
                            PgInsert(aFields, aTypes, pTable, new object[] { chidinhcls.Mabn, //mabn
                        chidinhcls.Maba,//maba
                        chidinhcls.Makb,//makb
                        chidinhcls.Noitru,//noitru
                        chidinhcls.Madt,//madt
                        chidinhcls.Madv,//madv
                        chidinhcls.Madv_dichvu,//madv_dichvu
                        row["maphong"], //maphong
                        chidinhcls.Ngaykcb,//ngaykcb
                        chidinhcls.Manv,//manv
                        row["macls"],//macls
                        row["soluong"],//soluong
                        (bool)row["thuphi"] ? 1:0, //thuphi
                        row["dongia"],//dongia
                        row["giabh"],//giabh
                        row["chenhlech"],//chenhlech
                        (bool)row["dichvu"] ? 1:0,// dichvu
                        (bool)row["miengiam"] ? 1:0,//miengiam
                        row["ptmiengiam"],//ptmiengiam
                        row["thanhtien"],//thanhtien
                        chidinhcls.Dath,//dath
                        chidinhcls.Dain,//dain
                        chidinhcls.Dathu,//dathu
                        chidinhcls.Taikhoan,//taikhoan
                        chidinhcls.Tenmay,//tenmay
                        chidinhcls.Xoa,//xoa
                        chidinhcls.Thangkt,//thangkt
                        chidinhcls.Namkt,//namkt
                        chidinhcls.Maicd,//maicd
                        chidinhcls.Kqcdoan,//kqcdoan
                        chidinhcls.Mathe,//mathe
                        row["thanhtienmg"], //thanhtienmg
                        chidinhcls.IDDienBien,//iddienbien
                        (bool)row["tinhtrang"] ? 0 : 1, //tinhtrang
                        chidinhcls.Ngaychidinh,//ngaycd
                        chidinhcls.Travedieutri,//travedieutri
                        row["buong"], // buong
                        row["giuong"],//sogiuong
                        chidinhcls.Toacon, //toacon
                        chidinhcls.Macon, //macon
                        row["giausd"], //dongiausd
                        row["thanhtienusd"], //thanhtienusd
                        row["tygia"], //tygia
                        row["bhyt"], //bhyt
                        row["ktcao"], //ktcao
                        row["ldanh"], //ldanh
                        row["pttraituyen"], //pttraituyen
                        chidinhcls.IDchidinh,//idChiDinh
                        row["chiphint"],
                        row["tenclsphu"], //tenclsphu
                        row["tile2"], //tile
                        row["giabhdm"], //giabhdm
                        chidinhcls.Maicdp, //maicdp
                        row["sophong"], //sophong
                        row["stt_led"], //stt_led
                        DH2.Xml.CheckDinhSuat(row["macls"]?.ToString() ?? "",0), //dinhsuat
                        ngayKQ
                        }, trans);
                            PgUpdate("current.dmphong_cls", "maphong", ColName, ColType, ColValue, trans);

                        }
                        else if (row["trangthai"].ToString() == "2" || row["trangthai"].ToString() == "0")
                        {
                            //Cap nhat nhung cái có trangthai != 1 la edit
                            PgUpdate(TableName, new string[] { "mabn", "maba", "makb", "ngaykcb", "manv", "macls" }, new string[] { "mabn", "maba", "makb", "ngaykcb", "manv", "macls","xoa", "ngayxoa" },
                                new NpgsqlDbType[] {NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp
                                , NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Timestamp },
                                new object[] { chidinhcls.Mabn, chidinhcls.Maba, chidinhcls.Makb, row["ngaykcb"], row["manv"], row["macls"],1,chidinhcls.Ngaykcb }, trans);
                            // Rows with trangthai 2 or 0 are edits. The PgUpdate just above sets
                            // xoa 1 and ngayxoa on the stored row matched by mabn, maba, makb, the
                            // row's own ngaykcb, manv and macls. This insert then adds a
                            // replacement row stamped with the entity's Ngaykcb.
                            PgInsert(aFields, aTypes, pTable, new object[] { chidinhcls.Mabn, //mabn
                        chidinhcls.Maba,//maba
                        chidinhcls.Makb,//makb
                        chidinhcls.Noitru,//noitru
                        chidinhcls.Madt,//madt
                        chidinhcls.Madv,//madv
                        chidinhcls.Madv_dichvu,//madv_dichvu
                        row["maphong"], //maphong
                        chidinhcls.Ngaykcb,//ngaykcb
                        chidinhcls.Manv,//manv
                        row["macls"],//macls
                        row["soluong"],//soluong
                        (bool)row["thuphi"] ? 1:0, //thuphi
                        row["dongia"],//dongia
                        row["giabh"],//giabh
                        row["chenhlech"],//chenhlech
                        (bool)row["dichvu"] ? 1:0,// dichvu
                        (bool)row["miengiam"] ? 1:0,//miengiam
                        row["ptmiengiam"],//ptmiengiam
                        row["thanhtien"],//thanhtien
                        chidinhcls.Dath,//dath
                        chidinhcls.Dain,//dain
                        chidinhcls.Dathu,//dathu
                        chidinhcls.Taikhoan,//taikhoan
                        chidinhcls.Tenmay,//tenmay
                        chidinhcls.Xoa,//xoa
                        chidinhcls.Thangkt,//thangkt
                        chidinhcls.Namkt,//namkt
                        chidinhcls.Maicd,//maicd
                        chidinhcls.Kqcdoan,//kqcdoan
                        chidinhcls.Mathe,//mathe
                        row["thanhtienmg"], //thanhtienmg
                        chidinhcls.IDDienBien,//iddienbien
                        (bool)row["tinhtrang"] ? 0 : 1, //tinhtrang
                        chidinhcls.Ngaychidinh,//ngaycd
                        chidinhcls.Travedieutri,//travedieutri
                        row["buong"], // buong
                        row["giuong"],//sogiuong
                        chidinhcls.Toacon, //toacon
                        chidinhcls.Macon, //macon
                        row["giausd"], //dongiausd
                        row["thanhtienusd"], //thanhtienusd
                        row["tygia"], //tygia
                        row["bhyt"], //bhyt
                        row["ktcao"], //ktcao
                        row["ldanh"], //ldanh
                        row["pttraituyen"], //pttraituyen
                        chidinhcls.IDchidinh,//idChiDinh
                        row["chiphint"],
                        row["tenclsphu"], //tenclsphu
                        row["tile2"], //tile
                        row["giabhdm"], //giabhdm
                        chidinhcls.Maicdp, //maicdp
                        row["sophong"], //sophong
                        row["stt_led"], //stt_led
                        DH2.Xml.CheckDinhSuat(row["macls"]?.ToString() ?? "",0), //dinhsuat
                        ngayKQ
                        }, trans);
                            // The replacement row also refreshes its room's stt and ngay, the same
                            // as a new row.
                            PgUpdate("current.dmphong_cls", "maphong", ColName, ColType, ColValue, trans);
                        }
                    }
                }

                // All retirements, inserts and room stamps commit together; any failure rolls all
                // of them back.
                trans.Commit();
                bRes = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return bRes;
        }

        /// <summary>
        /// Soft-deletes one order by setting xoa 1, ngayxoa, taikhoan and tenmay on the row matched
        /// by the entity's key values. The row stays in the table, and reads that filter xoa 0 stop
        /// returning it.
        /// </summary>
        public bool Delete(IEntity entity)
        {
            bool bRes = false;
            try
            {
                trans = bsConn.BeginTransaction();
                chidinhcls = (ChiDinhCLS)entity;
                TableName = "current.chidinhcls";
                pTable = "current.chidinhcls";
                // Key values come from chidinhcls.Cls by column name, so Cls must carry mabn,
                // makb, maba, ngaykcb and macls, and ngaykcb must equal the stored timestamp for
                // the row to match.
                PgUpdate(TableName, new string[]{"mabn", "makb", "maba", "ngaykcb", "macls"}, 
                    new string[]{"mabn", "makb", "maba", "ngaykcb", "macls", "xoa", "ngayxoa", "taikhoan", "tenmay"}, 
                    new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                        NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar},
                     new object[] {chidinhcls.Cls["mabn"], chidinhcls.Cls["makb"], chidinhcls.Cls["maba"], chidinhcls.Cls["ngaykcb"], chidinhcls.Cls["macls"]
                    , 1, chidinhcls.Ngayxoa, chidinhcls.Taikhoan, chidinhcls.Tenmay}, trans);

                trans.Commit();
                bRes = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return bRes;
        }
        /// <summary>
        /// Xoa chi dinh CLS nhung phai set xoa = 1, tai khoan de bao cao vu xoa
        /// </summary>
        /// <param name="pMaBN"></param>
        /// <param name="pMaKB"></param>
        /// <param name="pMaBA"></param>
        /// <param name="pMaCLS"></param>
        /// <param name="pNgay"></param>
        /// <returns></returns>
        public bool DeleteCLS(string pMaBN, string pMaKB, string pMaBA, string pMaCLS, long pNgay, string pTaiKhoan,string pTenMay)
        {
            bool bResult = false;
            string TableName = ClsTableName.tbl_c_chidinhcls;
            try
            {
                // Soft-deletes an inpatient order (noitru 1) by stamping xoa 1, the current time,
                // taikhoan and tenmay. pNgay must be the order time as a 14-digit yyyyMMddHHmmss
                // number, ending in 080509 for 08:05:09, because it is compared with
                // to_char(ngaykcb) cast to numeric.
                string strSQL = "update " + TableName + " set "
                    + "     xoa      = 1, "
                    + "     ngayxoa  = :ngayxoa, "
                    + "     taikhoan = :taikhoan, "
                    + "    tenmay   = :tenmay "
                    + "  where mabn = :mabn AND maba = :maba and  makb = :makb "
                    + "        AND macls = :macls and noitru = 1 " 
                    + "        AND cast(to_char(ngaykcb, 'yyyyMMddHH24miss') as numeric) = " + pNgay.ToString();
                
                NpgsqlCommand pgCmd = new NpgsqlCommand(strSQL, bsConn);
                pgCmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                pgCmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                pgCmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                pgCmd.Parameters.Add(":ngayxoa", NpgsqlDbType.Timestamp).Value = System.DateTime.Now;
                pgCmd.Parameters.Add(":macls", NpgsqlDbType.Varchar).Value = pMaCLS;
                pgCmd.Parameters.Add(":tenmay", NpgsqlDbType.Varchar).Value = pTenMay;
                pgCmd.Parameters.Add(":taikhoan", NpgsqlDbType.Varchar).Value = pTaiKhoan;
                pgCmd.ExecuteNonQuery();
                // The update and the log entry run as separate statements with no transaction, so
                // if logging fails the deletion stays while the method reports false.
                ClsOtherMethods.GhiNhatKy(pTaiKhoan, pTenMay, "Xóa cận lâm sàng", pMaCLS, "MIRORIA.Hospital Treatment", "Xóa CLS, mabn :" + pMaBN + ", maba : "+ pMaBA +", CLS bị xóa : " + pMaCLS,"");
                bResult = true;
            }
            catch (Exception ex)
            {
                // Errors are shown in a message box and reported by returning false instead of
                // being rethrown.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
            return bResult;
        }

        /// <summary>
        /// Returns the cauhinhxn rows of one maloai in thutu order with item names, matched to the
        /// catalog case-insensitively. Case 0 uses macls; cases 1 and 2 use macls37 but still
        /// return it under the name macls. Any other pThongTu37 leaves the text empty.
        /// </summary>
        public DataTable getCauhinhCLS(string pLoaiCLS, int pThongTu37)
        {
            DataTable dtTmp = new DataTable();
            string strSQL = "";
            try
            {
                
                switch (pThongTu37)
                {
                    case 0:
                        strSQL += " SELECT chxn.maloai, chxn.thutu, UPPER(chxn.macls) as macls, dmls.tencls ";
                        strSQL += " FROM current.cauhinhxn chxn, " ;
                        strSQL += "      current.dmcls dmls " ;
                        strSQL += " WHERE chxn.maloai = '" + pLoaiCLS + "'";
                        strSQL += "      AND UPPER(chxn.macls) = UPPER(dmls.macls) " ;
                        strSQL += " ORDER BY thutu ASC ";
                        break;
                    case 1:
                    case 2:
                        strSQL += " SELECT chxn.maloai, chxn.thutu, UPPER(chxn.macls37) as macls, dmls.tencls ";
                        strSQL += " FROM current.cauhinhxn chxn, ";
                        strSQL += "      current.dmcls dmls ";
                        strSQL += " WHERE chxn.maloai = '" + pLoaiCLS + "'";
                        strSQL += "      AND UPPER(chxn.macls37) = UPPER(dmls.macls) ";
                        strSQL += " ORDER BY thutu ASC ";
                        break;
                }

                dtTmp = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTmp;
        }

        /// <summary>
        /// Returns the codes that cauhinhxn configures, using macls for case 0 and macls37 for
        /// cases 1 and 2. It adds top-level catalog items with laybo 1 that are the macha of one of
        /// those codes.
        /// </summary>
        public DataTable getMaCLSCauhinh(int pThongTu37)
        {
            DataTable dtTmp = new DataTable();
            string strSQL = "";
            try
            {
                switch (pThongTu37)
                {
                    case 0:
                        strSQL += " SELECT DISTINCT macls ";
                        strSQL += " FROM current.cauhinhxn  ";
                        strSQL += " WHERE COALESCE(macls,'') != '' ";
                        break;
                    case 1:
                    case 2:
                        strSQL += " SELECT DISTINCT macls37 as macls ";
                        strSQL += " FROM current.cauhinhxn  ";
                        strSQL += " WHERE COALESCE(macls37,'') != '' ";
                        break;
                }
                // The UNION adds parents: if configured code C has macha P in the catalog, and P
                // has laybo 1 and no macha of its own, P is returned too. UNION also removes
                // duplicate codes.
                strSQL += " UNION ";
                strSQL += " SELECT macls FROM current.dmcls ";
                strSQL += " WHERE COALESCE(laybo,0) = 1 and COALESCE(macha, '') = '' ";
                strSQL += "   AND macls IN ( SELECT distinct macha FROM current.dmcls ";
                strSQL += "                   WHERE macls IN ( ";
                switch (pThongTu37)
                {
                    case 0:
                        strSQL += " SELECT DISTINCT macls ";
                        strSQL += " FROM current.cauhinhxn  ";
                        strSQL += " WHERE COALESCE(macls,'') != '' ";
                        strSQL += " ORDER BY macls ASC ))";
                        break;
                    case 1:
                    case 2:
                        strSQL += " SELECT DISTINCT macls37 as macls ";
                        strSQL += " FROM current.cauhinhxn  ";
                        strSQL += " WHERE COALESCE(macls37,'') != '' ";
                        strSQL += " ORDER BY macls37 ASC ))";
                        break;
                }
                dtTmp = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTmp;
        }

        /// <summary>
        /// Returns each distinct maloai used in cauhinhxn, sorted ascending.
        /// </summary>
        public DataTable getMLCauhinh()
        {
            DataTable dtTmp = new DataTable();
            string strSQL = "";
            try
            {

                strSQL += " SELECT DISTINCT maloai ";
                strSQL += " FROM current.cauhinhxn  ";
                strSQL += " ORDER BY maloai ASC ";
                dtTmp = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTmp;
        }

        /// <summary>
        /// Returns the maloai of the cauhinhxn row for pMaCLS as GetOneRow delivers it; the code is
        /// compared exactly, without the UPPER used in getCauhinhCLS.
        /// </summary>
        public Hashtable GetMaloaiCauHinhXN(string pMaCLS)
        {
            string strSQL = " select maloai "
                        + " from current.cauhinhxn "
                        + " where macls = '" + pMaCLS + "'";
            Hashtable htTmp = GetOneRow(strSQL);
            return htTmp;
        }

        /// <summary>
        /// Recomputes chenhlech as dongia minus giabh for one stay's live inpatient orders with
        /// dichvu 1 where dongia exceeds giabh, so dongia 150000 and giabh 100000 give 50000. Rows
        /// where dongia is not above giabh keep their chenhlech. Runs without a transaction.
        /// </summary>
        public void UpdateCLS_DV(string pMaBN, string pMaBA)
        {
            try
            {
                string strSQL = " update current.chidinhcls    "
                                + " set chenhlech = dongia - giabh    "
                                + " where COALESCE(dichvu,0) = 1 "
                                + "     AND COALESCE(xoa,0) = 0 "
                                + "     AND COALESCE(noitru,0) = 1 "
                                + "     AND dongia > giabh "
                                + "     AND maba = :maba "
                                + "     AND mabn = :mabn";
                NpgsqlCommand pgcmd = new NpgsqlCommand(strSQL, bsConn);
                pgcmd.Parameters.AddWithValue("maba", pMaBA ?? "");
                pgcmd.Parameters.AddWithValue("mabn", pMaBN ?? "");
                pgcmd.ExecuteNonQuery();
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// True when the item's ktcao is non-zero, because Convert.ToBoolean gives true for any
        /// non-zero number. When no row matches, the null scalar converts to false.
        /// </summary>
        public bool KiemTraCLSKTC(string pMaCLS)
        {
            bool bResult = false;
            try
            {
                string strSQL = " SELECT COALESCE(ktcao,0) as ktcao "
                    + "   FROM current.dmcls "
                    + "   WHERE upper(macls) = upper(:macls)"
                    ;
                NpgsqlCommand pgCmd = new NpgsqlCommand(strSQL, bsConn);
                pgCmd.Parameters.AddWithValue("macls", pMaCLS ?? "");
                bResult = Convert.ToBoolean(pgCmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bResult;
        }

        /// <summary>
        /// Same test on thuchien: non-zero is true, and a missing item is false.
        /// </summary>
        public bool KiemTraCLSCoKQ(string pMaCLS)
        {
            bool bResult = false;
            try
            {
                string strSQL = " SELECT COALESCE(thuchien,0) as thuchien "
                    + "   FROM current.dmcls "
                    + "   WHERE upper(macls) = upper(:macls)"
                    ;
                NpgsqlCommand pgCmd = new NpgsqlCommand(strSQL, bsConn);
                pgCmd.Parameters.AddWithValue("macls", pMaCLS ?? "");
                bResult = Convert.ToBoolean(pgCmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bResult;
        }

        /// <summary>
        /// True when the stay has at least one live order of the item with dath 0 or null; the item
        /// code is compared case-insensitively.
        /// </summary>
        public bool KiemTraCLSChuaTH(string pMaCLS, string pMaBN, string pMaBA)
        {
            bool bResult = false;
            DataTable dt = new DataTable();
            try
            {
                string strSQL = " SELECT COALESCE(dath,0) as dath "
                    + "   FROM current.chidinhcls "
                    + "   WHERE upper(macls) = upper('" + pMaCLS + "')"
                    + "      and mabn ='" + pMaBN + "'"
                    + "      and maba ='" + pMaBA + "'"
                    + "      and COALESCE(xoa,0) = 0"
                    + "      and COALESCE(dath,0) = 0"
                    ;
                NpgsqlCommand pgCmd = new NpgsqlCommand(strSQL, bsConn);
                dt = GetTable(strSQL);
                if (dt.Rows.Count > 0) bResult = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bResult;
        }

        /// <summary>
        /// Compares a new order date with the patient's latest live insured order (bhyt 1) of the
        /// same item. An aggregate without GROUP BY always returns one row, so the Hashtable always
        /// gets every result column. With no earlier order, ngaymax and ngaycuoi are null and
        /// cdtruoc is 0.
        /// </summary>
        public Hashtable GetDateMax(string pMaBN, string pMaCLS, DateTime pNgayCD)
        {
            Hashtable ht = new Hashtable();
            try
            {
                // ngaycuoi counts days inclusively. Same day gives 1. ngaycd on day 10 with the
                // latest order on day 7 gives 10 - 7 + 1 = 4. ngaycd on day 5 with the latest on
                // day 7 gives 7 - 5 + 1 = 3 and sets cdtruoc 1, marking that a later order already
                // exists.
                string strSQL = " select max(ngaykcb)::date ngaymax, :ngaycd::date, "
                    + "    CASE WHEN :ngaycd::date = max(ngaykcb::date) THEN 1 "
                    + "         WHEN :ngaycd::date < max(ngaykcb::date) THEN max(ngaykcb::date) - :ngaycd::date + 1"
                    + "        ELSE :ngaycd::date - max(ngaykcb::date) + 1 END as ngaycuoi, "
                    + "    COALESCE(CASE WHEN :ngaycd::date < max(ngaykcb::date) THEN 1 ELSE 0 END,0) AS cdtruoc "
                    + "    from current.chidinhcls  "
                    + "     where mabn = :mabn "
                    + "        and macls = :macls "
                    + "        and COALESCE(xoa,0) = 0 "
                    + "        and COALESCE(bhyt,0) = 1 "
                    ;
                NpgsqlCommand pgCmd = new NpgsqlCommand(strSQL, bsConn);
                pgCmd.Parameters.AddWithValue("ngaycd", pNgayCD);
                pgCmd.Parameters.AddWithValue("macls", pMaCLS ?? "");
                pgCmd.Parameters.AddWithValue("mabn", pMaBN ?? "");
                NpgsqlDataAdapter da = new NpgsqlDataAdapter();
                da.SelectCommand = pgCmd;
                DataTable dtTemp = new DataTable();
                da.Fill(dtTemp);

                // Copies the single result row into the Hashtable column by column, keyed by
                // result column name; the loop ends at once when there is no row.
                for (int i = 0; i < dtTemp.Columns.Count && dtTemp.Rows.Count > 0; i++)
                {
                    if (dtTemp.Rows.Count > 0)
                    {
                        ht.Add(dtTemp.Columns[i].ColumnName, dtTemp.Rows[0][i]);
                    }
                    else
                    {
                        ht.Add(dtTemp.Columns[i].ColumnName, "");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ht;
        }

        /// <summary>
        /// Same comparison against today, by insurance card mathe instead of patient: the same day
        /// gives 1, otherwise today minus the latest date, so an order three days ago gives 3.
        /// GetOneRow returns the row.
        /// </summary>
        public Hashtable GetDateMax(string pMaBN, string pMaCLS,string pMathe)
        {
            string strSQL = " select max(ngaykcb)::date ngaymax, CURRENT_DATE::date, "
                + "    CASE WHEN CURRENT_DATE::date = max(ngaykcb::date) THEN 1 "
                + "        ELSE CURRENT_DATE::date - max(ngaykcb::date) END as ngaycuoi "
                + "    from current.chidinhcls  "
                + "     where mathe = '" + pMathe + "' "
                + "        and macls ='" + pMaCLS + "' "
                + "        and COALESCE(xoa,0) = 0 "
                + "        and COALESCE(bhyt,0) = 1 "
                ;
            Hashtable ht = GetOneRow(strSQL);
            return ht;
        }

        /// <summary>
        /// Returns songay of an in-use catalog item (sudung 1), or 0 when the stored value is null.
        /// </summary>
        public Hashtable GetNgayDMCLS(string pMaCLS)
        {
            string strSQL = " select COALESCE(songay,0) as songay "
                    + "     from current.dmcls "
                    + "     where macls ='" + pMaCLS + "'"
                    +"       AND COALESCE(sudung,0) = 1 "
                    ;
            Hashtable ht = GetOneRow(strSQL);
            return ht;
        }

        /// <summary>
        /// Returns the item types of one kho. upper(kho) is compared with pMaKho as given, so
        /// pMaKho must already be upper-case.
        /// </summary>
        public DataTable GetDmLoaiCLS(string pMaKho)
        {
            string strSQL = " select maloai, tenloai, kho " 
                          + " from current.dmloaicls " 
                          + " where upper(kho) = '" + pMaKho + "'"
                          + " order by maloai ";
            DataTable dt = GetTable(strSQL);
            return dt;
        }

        /// <summary>
        /// Returns the type name for a maloai, or an empty string when none is found; pmaloai must
        /// be upper-case because only the stored side is upper-cased.
        /// </summary>
        public string getTenLoai(string pmaloai)
        {
            string strQuery = " SELECT DISTINCT tenloai FROM current.dmloaicls WHERE upper(maloai) = '" + pmaloai + "'";
            string ret = GetOneValue(strQuery)?.ToString() ?? "";
            return ret;
        }

        /// <summary>
        /// Returns the diengiai of a kho in current.dmkhocls, or an empty string; pmakho must be
        /// upper-case for the same reason.
        /// </summary>
        public string getTenKho(string pmakho)
        {
            string strQuery = " SELECT DISTINCT diengiai FROM current.dmkhocls WHERE upper(kho) = '" + pmakho + "'";
            string ret = GetOneValue(strQuery)?.ToString() ?? "";
            return ret;
        }

        /// <summary>
        /// Looks up an in-use top-level catalog item that either belongs to one of the listed kho
        /// codes or has a maloaipt. pKho is spliced as an IN list compared with upper(kho), so it
        /// must be quoted upper-case codes.
        /// </summary>
        public Hashtable GetCLS_GB_PT(string pMaCLS, string pKho)
        {
            string strSQL = " select macls, coalesce(macha,'') as macha, kho, maloaipt " 
                    + "     from current.dmcls " 
                    + "     where upper(macls) =upper('" + pMaCLS + "')"
                    +"       AND (upper(kho) IN (" + pKho + ")  OR COALESCE(maloaipt,'') != '') "
                    + "       AND COALESCE(sudung,0) = 1 " 
                    + "       AND COALESCE(macha,'') = '' ";
            Hashtable ht = GetOneRow(strSQL);
            return ht;
        }

        /// <summary>
        /// Returns code, empty macha and kho for an in-use top-level item; a child or unused item
        /// yields no row.
        /// </summary>
        public Hashtable GetCLS_Cha(string pMaCLS)
        {
            string strSQL = " select macls, coalesce(macha,'') as macha, kho " 
                    + "     from current.dmcls " 
                    + "     where upper(macls) =upper('" + pMaCLS + "')"
                    + "       AND COALESCE(sudung,0) = 1 " 
                    + "       AND COALESCE(macha,'') = '' ";
            Hashtable ht = GetOneRow(strSQL);
            return ht;
        }

        /// <summary>
        /// True when the catalog holds this exact macls and kho pair; stored nulls count as empty
        /// strings, and both values are compared as given.
        /// </summary>
        public bool CheckExistCLS(string pmacls, string pkho)
        {
            bool bResult = false;
            string strSQL = " ";
            try
            {
                strSQL = "";
                strSQL += " SELECT EXISTS( ";
                strSQL += " SELECT kho ";
                strSQL += " FROM current.dmcls ";
                strSQL += " WHERE COALESCE(macls, '') = :macls AND COALESCE(kho,'') = :kho ";
                strSQL += " ) ";

                NpgsqlCommand npgCmd = new NpgsqlCommand(strSQL, bsConn);
                npgCmd.Parameters.AddWithValue("macls", pmacls ?? "");
                npgCmd.Parameters.AddWithValue("kho", pkho ?? "");
                bResult = Convert.ToBoolean(npgCmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bResult;
        }

        /// <summary>
        /// True when any note row in current.qtdieutri carries this iddienbien, compared
        /// case-insensitively.
        /// </summary>
        public bool CheckIDDienBien(string pIDdienbien)
        {
            bool bResult = false;
            string strSQL = " ";
            try
            {
                strSQL = "";
                strSQL += " SELECT EXISTS( ";
                strSQL += "               SELECT * ";
                strSQL += "               FROM current.qtdieutri ";
                strSQL += "               WHERE upper(iddienbien) = upper(:iddienbien) ";
                strSQL += " ) ";

                NpgsqlCommand npgCmd = new NpgsqlCommand(strSQL, bsConn);
                npgCmd.Parameters.AddWithValue("iddienbien", pIDdienbien ?? "");
                bResult = Convert.ToBoolean(npgCmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bResult;
        }

        /// <summary>
        /// True when the visit (mabn, maba, makb) already has a live inpatient order of the item
        /// linked to this iddienbien; every compared column treats null as empty.
        /// </summary>
        public bool CheckIDDienBien_GB(string pMaBN, string pMaBA, string pMaKB, string pMaCLS, string pIDDienBien)
        {
            bool bResult = false;
            string strSQL = " ";
            try
            {
                strSQL = "";
                strSQL += " SELECT EXISTS( ";
                strSQL += " SELECT mabn, maba, makb, macls, iddienbien ";
                strSQL += " FROM current.chidinhcls ";
                strSQL += " WHERE COALESCE(macls, '') = :macls";
                strSQL += "   AND COALESCE(iddienbien,'') = :iddienbien";
                strSQL += "   AND COALESCE(mabn,'') = :mabn";
                strSQL += "   AND COALESCE(maba,'') = :maba";
                strSQL += "   AND COALESCE(makb,'') = :makb";
                strSQL += "   AND COALESCE(noitru,0) = 1 ";
                strSQL += "   AND COALESCE(xoa,0) = 0 ";
                strSQL += " ) ";

                NpgsqlCommand npgCmd = new NpgsqlCommand(strSQL, bsConn);
                npgCmd.Parameters.AddWithValue("macls", pMaCLS ?? "");
                npgCmd.Parameters.AddWithValue("iddienbien", pIDDienBien ?? "");
                npgCmd.Parameters.AddWithValue("mabn", pMaBN ?? "");
                npgCmd.Parameters.AddWithValue("maba", pMaBA ?? "");
                npgCmd.Parameters.AddWithValue("makb", pMaKB ?? "");
                bResult = Convert.ToBoolean(npgCmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bResult;
        }

        /// <summary>
        /// Returns the item's trisobt, or an empty string when the item is missing or the value is
        /// null, since Convert.ToString maps both to an empty string.
        /// </summary>
        public string GetTriSoBT(string pmacls)
        {
            string strSQL = "";
            string result = "";
            try
            {
                strSQL = " SELECT trisobt ";
                strSQL += " FROM current.dmcls ";
                strSQL += " WHERE macls = :macls";
                strSQL += " ";
                NpgsqlCommand npgCmd = new NpgsqlCommand(strSQL, bsConn);
                npgCmd.Parameters.AddWithValue("macls", pmacls ?? "");
                result = Convert.ToString(npgCmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Lists the distinct mathe values on a visit's live inpatient orders that differ from
        /// pMaThe. A null mathe counts as empty, so it appears unless pMaThe itself is empty.
        /// </summary>
        public DataTable getMaTheCLS(string pMaBN, string pMaBA, string pMaKB, string pMaThe)
        {
            DataTable dtTmp = new DataTable();
            string strSQL = "";
            try
            {
                strSQL = "";
                strSQL += " SELECT DISTINCT mabn, maba, makb, mathe ";
                strSQL += " FROM current.chidinhcls ";
                strSQL += " WHERE mabn = '" + pMaBN + "' ";
                strSQL += " AND maba = '" + pMaBA + "' ";
                strSQL += " AND makb = '" + pMaKB + "' ";
                strSQL += " AND COALESCE(mathe,'') != '" + pMaThe + "' ";
                strSQL += " AND COALESCE(noitru,0) = 1 ";
                strSQL += " AND COALESCE(xoa,0) = 0 ";
                dtTmp = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTmp;
        }

        /// <summary>
        /// Returns the bed-type orders (kho GB, GB1 or GB2) of a visit with ngaykq, bed code and
        /// department code, ordered by idchidinh.
        /// </summary>
        public DataTable getNgayGiuongKQ(string pMaBN, string pMaBA, string pMaKB, string pMaCLS, string pMaDV)
        {
            DataTable dtTmp = new DataTable();
            int pcapnhat_khackhoa = Convert.ToInt16("0" + ClsThamSo.GetThamSo("nt.capnhat_giuongbenh_khackhoa"));
            string strSQL = "";
            string strQuery = "";

            // Parameter nt.capnhat_giuongbenh_khackhoa 0, or empty, limits the list to pMaDV's
            // orders; any other value lists every department's bed orders.
            if (pcapnhat_khackhoa == 0)
            {
                strQuery = "AND COALESCE(ls.madv,'') = '" + pMaDV + "' ";
            }
            
            try
            {
                strSQL = "";
                strSQL += " SELECT ls.mabn, ls.maba, ls.makb, ls.idchidinh, ls.ngaykq, ls.macls, dm.tencls, dm.dvt, ls.soluong, ls.ngaykcb, ls.ma_giuong, dv.ma_khoa_cv2348 ";
                strSQL += " FROM current.chidinhcls ls";
                strSQL += " \tLEFT JOIN current.dmcls dm ON ls.macls = dm.macls ";
                strSQL += " \tLEFT JOIN current.dmdonvi dv ON ls.madv = dv.madv ";
                strSQL += " WHERE ls.mabn = '" + pMaBN + "' ";
                strSQL += "   AND ls.maba = '" + pMaBA + "' ";
                strSQL += "   AND ls.makb = '" + pMaKB + "' ";
                strSQL += "   AND COALESCE(ls.xoa,0) = 0 ";
                strSQL += "   " + strQuery;
                strSQL += "   AND UPPER(COALESCE(dm.kho,'')) IN ('GB','GB1','GB2') ";
                strSQL += " ORDER BY ls.idchidinh ";
                strSQL += " ";
                dtTmp = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTmp;
        }

        /// <summary>
        /// Sets ngaykq to ngayck_rv on a visit's live bed-type orders in department madv that have
        /// no ngaykq yet. Earlier values stay, so a second call with a later time changes nothing
        /// already set.
        /// </summary>
        public void updateNgayKQ_CK_RV(string mabn, string maba, string makb, string madv, DateTime ngayck_rv)
        {
            string sql = "";
            try
            {
                // The subquery picks the rows to change; the outer WHERE pairs each table row with
                // it by mabn, makb, macls, madv and idchidinh and repeats the null-ngaykq and xoa
                // tests.
                sql += " UPDATE current.chidinhcls SET ngaykq = tam.ngay_update ";
                sql += " FROM ( ";
                sql += "           SELECT ls.mabn, ls.maba, ls.makb, ls.idchidinh, ";
                sql += "            ls.ngaykq, ls.macls, dm.tencls, dm.dvt, ls.ngaykcb, ";
                sql += "            ls.ma_giuong, dv.ma_khoa_cv2348, ";
                sql += "            :ngayck_rv as ngay_update, ";
                sql += "            ls.madv ";
                sql += "             FROM current.chidinhcls ls ";
                sql += "                 LEFT JOIN current.dmcls dm ON ls.macls = dm.macls ";
                sql += "                 LEFT JOIN current.dmdonvi dv  ON ls.madv = dv.madv ";
                sql += "             WHERE ls.mabn = :mabn ";
                sql += "                     AND ls.maba = :maba ";
                sql += "                     AND ls.makb = :makb ";
                sql += "                     AND COALESCE(ls.xoa, 0) = 0 ";
                sql += "                     AND ls.madv = :madv ";
                sql += "                     AND ls.ngaykq is null ";
                sql += "                     AND UPPER(COALESCE(dm.kho, '')) IN ('GB', 'GB1', 'GB2') ";
                sql += "             ORDER BY  ls.idchidinh ";
                sql += "       ) as tam ";
                sql += " WHERE current.chidinhcls.mabn = tam.mabn ";
                sql += "       AND current.chidinhcls.makb = tam.makb ";
                sql += "       AND current.chidinhcls.makb = tam.makb ";
                sql += "       AND current.chidinhcls.makb = tam.makb ";
                sql += "       AND current.chidinhcls.macls = tam.macls ";
                sql += "       AND current.chidinhcls.madv = tam.madv ";
                sql += "       AND current.chidinhcls.idchidinh = tam.idchidinh ";
                sql += "       AND current.chidinhcls.ngaykq is null ";
                sql += "       AND COALESCE(current.chidinhcls.xoa, 0)= 0 ";

                NpgsqlCommand npgcmd = new NpgsqlCommand(sql, bsConn);
                npgcmd.Parameters.AddWithValue(":mabn", mabn);
                npgcmd.Parameters.AddWithValue(":makb", makb);
                npgcmd.Parameters.AddWithValue(":maba", maba);
                npgcmd.Parameters.AddWithValue(":ngayck_rv", ngayck_rv);
                npgcmd.Parameters.AddWithValue(":madv", madv);

                npgcmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the stay's mabn, maba, makb and the patient's full name; the name is null when
        /// the patient row is missing.
        /// </summary>
        public Hashtable getThongTinBN(string pMaBN, string pMaBA, string pMaKB)
        {
            string strSQL = "";
            Hashtable htReturn = new Hashtable();
            try
            {
                strSQL = "";
                strSQL += " SELECT nt.mabn, nt.maba, nt.makb, bn.holot || ' ' || bn.ten as hoten ";
                strSQL += " FROM current.bnnoitru nt ";
                strSQL += "    LEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
                strSQL += "WHERE nt.mabn = '" + pMaBN + "' ";
                strSQL += "    AND nt.maba = '" + pMaBA + "' ";
                strSQL += "    AND nt.makb = '" + pMaKB + "' ";
                htReturn = GetOneRow(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return htReturn;
        }

        /// <summary>
        /// Returns one live kho GB order of the visit whose iddienbien has no matching note in
        /// current.qtdieutri, with item and patient details; GetOneRow keeps only one row.
        /// </summary>
        public Hashtable getThongTinGB(string pMaBN, string pMaBA, string pMaKB)
        {
            string strSQL = "";
            Hashtable htReturn = new Hashtable();
            try
            {
                strSQL = "";
                strSQL += " SELECT DISTINCT ls1.* ";
                strSQL += " FROM ( ";
                strSQL += " SELECT ls.macls, cls.tencls, cls.dvt, ls.iddienbien, ls.mabn, ls.maba, ls.makb, bn.holot || ' ' || bn.ten as hoten, ls.ngaycd::date ";
                strSQL += " FROM current.chidinhcls ls ";
                strSQL += "    LEFT JOIN current.dmcls cls ON ls.macls = cls.macls ";
                strSQL += "    LEFT JOIN current.dmbenhnhan bn ON ls.mabn = bn.mabn ";
                strSQL += " WHERE cls.kho = 'GB' ";
                strSQL += " AND COALESCE(ls.xoa, 0) = 0 ";
                strSQL += " AND ls.mabn = '" + pMaBN + "' ";
                strSQL += " AND ls.maba = '" + pMaBA + "' ";
                strSQL += " AND ls.makb = '" + pMaKB + "' ";
                strSQL += " ORDER BY ls.macls ";
                strSQL += " ) as ls1 ";
                // NOT IN yields no match when the subquery returns any null iddienbien, so a note
                // without iddienbien hides every candidate.
                strSQL += " WHERE iddienbien NOT IN (SELECT distinct iddienbien ";
                strSQL += "                          FROM current.qtdieutri ";
                strSQL += "                          WHERE mabn = '" + pMaBN + "' ";
                strSQL += "                           AND maba = '" + pMaBA + "' ";
                strSQL += "                           AND makb = '" + pMaKB + "' ";
                strSQL += "                          ORDER by iddienbien) ";
                htReturn = GetOneRow(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return htReturn;
        }

        /// <summary>
        /// Lists the stay's notes that still lack a bed code, newest first; UpdateMaGiuong fills
        /// exactly these rows.
        /// </summary>
        public DataTable getMaGiuongQTDieuTri(string pMaBN, string pMaBA)
        {
            DataTable dtTmp = new DataTable();
            string strSQL = "";
            try
            {
                strSQL = "";
                strSQL += " SELECT DISTINCT mabn, maba, ngaygio, ma_giuong, iddienbien ";
                strSQL += " FROM current.qtdieutri ";
                strSQL += " WHERE mabn = '" + pMaBN + "' ";
                strSQL += " AND maba = '" + pMaBA + "' ";
                strSQL += " AND COALESCE(ma_giuong,'') = '' ";
                strSQL += " ORDER BY ngaygio DESC ";
                dtTmp = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTmp;
        }

        /// <summary>
        /// Lists a stay's live inpatient documents marked thanhtoan '1' and not collected, skipping
        /// any whose sohd is referenced as sohdx by a document of the same stay. UpdateToaThuPhi
        /// clears thanhtoan, after which a document drops out of this list.
        /// </summary>
        public DataTable getDSToaThuPhi(string pMaBN, string pMaBA)
        {
            DataTable dtTmp = new DataTable();
            string strSQL = "";
            try
            {
                strSQL = "";
                strSQL += " SELECT mabn, makh, sohd, thanhtoan, dathu, madt, sohdx ";
                strSQL += " FROM current.chungtu ";
                strSQL += " WHERE COALESCE(thanhtoan, '0') = '1' ";
                strSQL += "     AND COALESCE(xoa,0) = 0 ";
                strSQL += "     AND COALESCE(dathu,0) = 0 ";
                strSQL += "     AND COALESCE(noitru,0) = 1 ";
                strSQL += "     AND mabn = '" + pMaBN + "' ";
                strSQL += "     AND makh = '" + pMaBA + "' ";
                // COALESCE turns a null sohdx into '', so the NOT IN list never contains null and
                // the filter still matches when some rows have no sohdx.
                strSQL += "     AND sohd NOT IN (SELECT COALESCE(sohdx, '') as sohdx ";
                strSQL += "                      FROM current.chungtu ";
                strSQL += "                      WHERE mabn = '" + pMaBN + "'";
                strSQL += "                         AND makh = '" + pMaBA + "')";
                dtTmp = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTmp;
        }

        /// <summary>
        /// Lấy danh sách giường đang điều trị và xuất viện trong khoa
        /// </summary>
        /// <param name="pMaKhoa"></param>
        /// <returns></returns>
        public DataTable getDSGiuongBenh(string pMaKhoa)
        {
            DataTable dtTmp = new DataTable();
            string strSQL = "";
            try
            {
                strSQL = "";
                // Lists beds of one department that hold a patient (mabn and maba set) with the
                // stay's ravien. xuatvien takes the first label when ravien is 0 or null,
                // including beds with no stay row, and the second otherwise.
                strSQL += " SELECT g.mabn, g.maba, g.diengiai, g.ma_giuong, nt.ravien, ";
                strSQL += "  CASE WHEN COALESCE(nt.ravien,0) = 0 THEN 'Đang điều trị' ELSE 'Xuất viện' END as xuatvien ";
                strSQL += " FROM current.dmgiuongbenh g ";
                strSQL += " \tLEFT JOIN current.bnnoitru nt ON g.mabn = nt.mabn AND g.maba = nt.maba ";
                strSQL += " WHERE COALESCE(g.madv,'') = '" + pMaKhoa + "' ";
                strSQL += " AND COALESCE(g.mabn,'') != '' ";
                strSQL += " AND COALESCE(g.maba,'') != '' ";
                strSQL += " ORDER BY g.ma_giuong ";
                dtTmp = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTmp;
        }

        /// <summary>
        /// Returns the distinct notes of a stay on one day with their date. pNgayGio must be the
        /// day as an eight-character yyyyMMdd string to equal the to_char text.
        /// </summary>
        public DataTable getDSIDDienBien(string pMaBN, string pMaBA, string pMaKB, string pNgayGio)
        {
            DataTable dtTmp = new DataTable();
            string strSQL = "";
            try
            {
                strSQL = "";
                strSQL += "  SELECT distinct mabn, maba, makb, ngaygio::date as ngay, iddienbien ";
                strSQL += " FROM current.qtdieutri qt ";
                strSQL += " WHERE mabn = '" + pMaBN + "' ";
                strSQL += " AND maba = '" + pMaBA + "' ";
                strSQL += " AND cast(to_char(ngaygio, 'yyyyMMdd') as varchar) = '" + pNgayGio + "'";
                strSQL += " ORDER by iddienbien";
                dtTmp = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTmp;
        }

        /// <summary>
        /// Lists every bed of a department, sorted by bed code.
        /// </summary>
        public DataTable getMaGiuongQTDieuTri(string pMaKhoa)
        {
            DataTable dtTmp = new DataTable();
            string strSQL = "";
            try
            {
                strSQL = "";
                strSQL += " SELECT ma_giuong, diengiai ";
                strSQL += " FROM current.dmgiuongbenh ";
                strSQL += " WHERE madv = '" + pMaKhoa + "' ";
                strSQL += " ORDER BY ma_giuong ASC ";
                dtTmp = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTmp;
        }

        /// <summary>
        /// Lists the department's beds with an empty ma_giuong followed by the beds assigned to
        /// this stay; the final ORDER BY sorts the combined list.
        /// </summary>
        public DataTable getMaGiuongQTDieuTri(string pMaKhoa, string pMaBN, string pMaBA)
        {
            DataTable dtTmp = new DataTable();
            string strSQL = "";
            try
            {
                strSQL = "";
                strSQL += " SELECT ma_giuong, diengiai ";
                strSQL += " FROM current.dmgiuongbenh ";
                strSQL += " WHERE madv = '" + pMaKhoa + "' ";
                strSQL += " AND COALESCE(ma_giuong,'') = '' ";
                strSQL += " UNION ALL ";
                strSQL += " SELECT ma_giuong, diengiai ";
                strSQL += " FROM current.dmgiuongbenh ";
                strSQL += " WHERE mabn = '" + pMaBN + "' ";
                strSQL += " AND maba = '" + pMaBA + "' ";
                strSQL += " AND madv = '" + pMaKhoa + "' ";
                strSQL += " ORDER BY ma_giuong ASC ";
                dtTmp = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTmp;
        }

        /// <summary>
        /// In one transaction, writes pMaGiuong into each note of the stay that lacks a bed code
        /// and into the stay's kho GB orders that lack one, then logs it. Bed codes already set are
        /// not overwritten.
        /// </summary>
        public void UpdateMaGiuong( string pMaBN, string pMaBA, string pMaGiuong, 
                                    string pTaiKhoan, string pTenMay)
        {
            try
            {
                trans = bsConn.BeginTransaction();
                // Both statements go into one string separated by a semicolon and run in a single
                // PgUpdate call inside trans.
                string strQuery = " UPDATE current.qtdieutri SET ma_giuong = '" + EscSql(pMaGiuong) + "' ";
                strQuery += " WHERE mabn = '" + EscSql(pMaBN) + "' ";
                strQuery += " AND maba = '" + EscSql(pMaBA) + "' ";
                strQuery += " AND COALESCE(ma_giuong,'') = '' ;";
                
                // The subquery picks GB orders with an empty bed code, and the outer WHERE matches
                // them by mabn, maba, macls and iddienbien. An order with a null iddienbien is not
                // updated, because null never equals null.
                strQuery += " UPDATE current.chidinhcls SET ma_giuong = '" + EscSql(pMaGiuong) + "' ";
                strQuery += " FROM ( ";
                strQuery += "        SELECT dm.kho, ls.mabn, ls.maba, ls.macls, dm.tencls, ls.ma_giuong, ls.iddienbien ";
                strQuery += "        FROM current.chidinhcls ls ";
                strQuery += "           INNER join current.dmcls dm ON ls.macls = dm.macls and dm.kho = 'GB' ";
                strQuery += "        WHERE mabn = '" + EscSql(pMaBN) + "' ";
                strQuery += "           AND maba = '" + EscSql(pMaBA) + "' ";
                strQuery += "           AND COALESCE(ls.ma_giuong, '') = '' ";
                strQuery += "       ) as tam ";
                strQuery += " WHERE current.chidinhcls.mabn = tam.mabn ";
                strQuery += "     AND current.chidinhcls.maba = tam.maba ";
                strQuery += "     AND current.chidinhcls.macls = tam.macls ";
                strQuery += "     AND current.chidinhcls.iddienbien = tam.iddienbien ";

                strQuery = strQuery ?? "";
                PgUpdate(strQuery, trans);
                LibraryApp.ClsOtherMethods.GhiNhatKy(pTaiKhoan, pTenMay, "Cập nhật mã giường ", pMaGiuong, "10", "Cập nhật mã giường : '' --> thẻ mới : " + pMaGiuong, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }
        /// <summary>
        /// Cập nhật giường điều trị theo ID diễn biến
        /// </summary>
        /// <param name="pIDDienBien"></param>
        /// <param name="pMaBN"></param>
        /// <param name="pMaBA"></param>
        /// <param name="pMaGiuong"></param>
        /// <param name="pTaiKhoan"></param>
        /// <param name="pTenMay"></param>
        public void UpdateMaGiuongTheoIDDienBien( string pIDDienBien, string pMaBN, string pMaBA, string pMaGiuong, 
                                    string pTaiKhoan, string pTenMay)
        {
            try
            {
                trans = bsConn.BeginTransaction();
                // Same as UpdateMaGiuong but limited to one iddienbien, both for the note and for
                // the GB orders linked to it; bed codes already set stay.
                string strQuery = " UPDATE current.qtdieutri SET ma_giuong = '" + pMaGiuong + "' ";
                strQuery += " WHERE mabn = '" + pMaBN + "' ";
                strQuery += " AND maba = '" + pMaBA + "' ";
                strQuery += " AND iddienbien = '" + pIDDienBien + "' ";
                strQuery += " AND COALESCE(ma_giuong,'') = '' ;";
                
                strQuery += " UPDATE current.chidinhcls SET ma_giuong = '" + pMaGiuong + "' ";
                strQuery += " FROM ( ";
                strQuery += "        SELECT dm.kho, ls.mabn, ls.maba, ls.macls, dm.tencls, ls.ma_giuong, ls.iddienbien ";
                strQuery += "        FROM current.chidinhcls ls ";
                strQuery += "           INNER join current.dmcls dm ON ls.macls = dm.macls and dm.kho = 'GB' ";
                strQuery += "        WHERE mabn = '" + pMaBN + "' ";
                strQuery += "           AND maba = '" + pMaBA + "' ";
                strQuery += "           AND iddienbien = '" + pIDDienBien + "' ";
                strQuery += "           AND COALESCE(ls.ma_giuong, '') = '' ";
                strQuery += "       ) as tam ";
                strQuery += " WHERE current.chidinhcls.mabn = tam.mabn ";
                strQuery += "     AND current.chidinhcls.maba = tam.maba ";
                strQuery += "     AND current.chidinhcls.macls = tam.macls ";
                strQuery += "     AND current.chidinhcls.iddienbien = tam.iddienbien ";

                PgUpdate(strQuery, trans);
                LibraryApp.ClsOtherMethods.GhiNhatKy(pTaiKhoan, pTenMay, "Cập nhật mã giường ", pMaGiuong, "10", "Cập nhật mã giường : '' --> thẻ mới : " + pMaGiuong, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// In one transaction with a log entry, clears thanhtoan on the current.chungtu row and the
        /// current.pshdxn rows with this sohd, mabn and makh. The document then no longer meets
        /// getDSToaThuPhi's thanhtoan '1' filter.
        /// </summary>
        public void UpdateToaThuPhi( string pMaBN, string pMaBA, string pSoHD, 
                                    string pTaiKhoan, string pTenMay)
        {
            try
            {
                trans = bsConn.BeginTransaction();
                string strQuery = "";
                strQuery += " UPDATE current.chungtu SET thanhtoan = '' WHERE sohd = '" + EscSql(pSoHD) + "' AND mabn = '" + EscSql(pMaBN) + "' AND makh = '" + EscSql(pMaBA) + "'; ";
                strQuery +=" UPDATE current.pshdxn SET thanhtoan = '' WHERE sohd = '" + EscSql(pSoHD) + "' AND mabn = '" + EscSql(pMaBN) + "' AND makh = '" + EscSql(pMaBA) + "'";
                PgUpdate(strQuery, trans);
                LibraryApp.ClsOtherMethods.GhiNhatKy(pTaiKhoan, pTenMay, "Chuyển toa thu phí sang toa thường ", pSoHD, "10", "Chuyển toa thu phí '" + pSoHD + "' --> toa thường : " + pSoHD, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Frees a bed and logs it in one transaction. It blanks mabn and maba on the bed row in
        /// pMaDV and blanks sogiuong on the stay whose sogiuong equals that bed.
        /// </summary>
        public void RemoveMaGiuong( string pMaGiuong, string pMaBN, string pMaBA, string pMaDV,
                                     string pTaiKhoan, string pTenMay)
        {
            try
            {
                trans = bsConn.BeginTransaction();
                string strQuery = " UPDATE current.dmgiuongbenh SET mabn = '', maba = '' ";
                strQuery += "  WHERE COALESCE(ma_giuong,'') = '" + pMaGiuong + "' " ;
                strQuery += "        AND madv = '" + pMaDV + "' ;";
                
                strQuery += " UPDATE current.bnnoitru SET sogiuong = '' ";
                strQuery += " WHERE COALESCE(sogiuong,'') = '" + pMaGiuong + "'";
                strQuery += "    AND madv = '" + pMaDV + "' ";
                strQuery += "    AND mabn = '" + pMaBN + "' ";
                strQuery += "    AND maba = '" + pMaBA + "'";
                strQuery += " ";

                PgUpdate(strQuery, trans);
                LibraryApp.ClsOtherMethods.GhiNhatKy(pTaiKhoan, pTenMay, "Phục hồi mã giường sang rỗng ", pMaGiuong, "10", "Phục hồi mã giường : '" + pMaGiuong + "' --> rỗng.", trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Replaces card number pTheCu with pTheMoi on a visit's live inpatient orders and logs old
        /// and new values in the same transaction; only exact matches of pTheCu change.
        /// </summary>
        public void UpdateMaTheCLS( string pMaBN, string pMaBA, string pMaKB, string pTheCu, string pTheMoi, 
                                    string pTaiKhoan, string pTenMay)
        {
            try
            {
                trans = bsConn.BeginTransaction();
                string strQuery = " UPDATE current.chidinhcls SET mathe = '" + EscSql(pTheMoi) + "' ";
                strQuery += " WHERE mabn = '" + EscSql(pMaBN) + "' ";
                strQuery += " AND maba = '" + EscSql(pMaBA) + "' ";
                strQuery += " AND makb = '" + EscSql(pMaKB) + "'";
                strQuery += " AND mathe = '" + EscSql(pTheCu) + "'";
                strQuery += " AND COALESCE(noitru,0) = 1 ";
                strQuery += " AND COALESCE(xoa,0) = 0 ";
                strQuery = strQuery ?? "";
                PgUpdate(strQuery, trans);
                LibraryApp.ClsOtherMethods.GhiNhatKy(pTaiKhoan, pTenMay, "Cập nhật thẻ BH trên CLS", pTheCu, "10", "Cập nhật thẻ : " + pTheCu + " --> thẻ mới : " + pTheMoi, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Sets ngaykq on bed orders of a visit and logs the change in the same transaction. With
        /// checkAll, every order of the item for the visit is updated; otherwise only the one
        /// matching idchidinh and the exact ngaykcb.
        /// </summary>
        public void UpdateMaGiuongKQ(string pMaBN, string pMaBA, string pMaKB, string pMaCLS, string pIDChiDinh, DateTime pNgayKQ,
                                    DateTime pNgayKCB, string pTaiKhoan, string pTenMay, bool checkAll, string pMaDV)
        {
            try
            {
                trans = bsConn.BeginTransaction();
                string strQuery = "";
                string strTen = "";
                int pcapnhat_khackhoa = Convert.ToInt16("0" + ClsThamSo.GetThamSo("nt.capnhat_giuongbenh_khackhoa"));
                string strdk = "";
                // With nt.capnhat_giuongbenh_khackhoa 0, the checkAll update is limited to pMaDV;
                // the single-row form never tests madv.
                if (pcapnhat_khackhoa == 0)
                {
                    strdk = " AND madv = :madv";
                }

                if (checkAll)
                {

                    strQuery += " UPDATE current.chidinhcls SET ngaykq = :ngaykq ";
                    strQuery += " WHERE macls = :macls ";
                    strQuery += "    AND mabn = :mabn ";
                    strQuery += "    AND maba = :maba ";
                    strQuery += "    AND makb = :makb ";
                    strQuery += strdk;

                    strQuery = strQuery ?? "";
                    strTen = "Cập nhật tất cả ngày giường kết quả " + pIDChiDinh + " " + pMaCLS + "<-- " + pNgayKQ.ToString();
                }
                else
                {
                    strQuery += " UPDATE current.chidinhcls SET ngaykq = :ngaykq ";
                    strQuery += " WHERE macls = :macls ";
                    strQuery += "    AND mabn = :mabn ";
                    strQuery += "    AND maba = :maba ";
                    strQuery += "    AND makb = :makb ";
                    strQuery += "    AND idchidinh = :idchidinh ";
                    strQuery += "    AND ngaykcb = :ngaykcb ";

                    strQuery = strQuery ?? "";
                    strTen = "Cập nhật ngày giường kết quả " + pIDChiDinh + " " + pMaCLS + " <--" + pNgayKQ.ToString();
                }

                // All eight parameters are added whichever text was built, and each statement
                // refers only to the names it contains. Setting Transaction puts this command
                // inside trans.
                NpgsqlCommand npgCmd = new NpgsqlCommand(strQuery, bsConn);
                npgCmd.Parameters.AddWithValue("ngaykq", pNgayKQ);
                npgCmd.Parameters.AddWithValue("macls", pMaCLS);
                npgCmd.Parameters.AddWithValue("mabn", pMaBN);
                npgCmd.Parameters.AddWithValue("maba", pMaBA);
                npgCmd.Parameters.AddWithValue("makb", pMaKB);
                npgCmd.Parameters.AddWithValue("idchidinh", pIDChiDinh);
                npgCmd.Parameters.AddWithValue("ngaykcb", pNgayKCB);
                npgCmd.Parameters.AddWithValue("madv", pMaDV);
                npgCmd.Transaction = trans;
                npgCmd.ExecuteNonQuery();
                LibraryApp.ClsOtherMethods.GhiNhatKy(pTaiKhoan, pTenMay, strTen, "Cập nhật kết quả ngày giường", "10", strTen, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }
        
        /// <summary>
        /// Renames an iddienbien in current.qtdieutri for one visit and logs it in one transaction;
        /// orders in chidinhcls that carry the old value are not changed here.
        /// </summary>
        public void UpdateIDDienBien(   string pMaBN, string pMaBA, string pMaKB, string pDienBienCu, string pDienBienMoi, 
                                    string pTaiKhoan, string pTenMay)
        {
            try
            {
                trans = bsConn.BeginTransaction();
                string strQuery = " UPDATE current.qtdieutri SET iddienbien = '" + pDienBienMoi + "' ";
                strQuery += " WHERE mabn = '" + pMaBN + "' ";
                strQuery += " AND maba = '" + pMaBA + "' ";
                strQuery += " AND makb = '" + pMaKB + "'";
                strQuery += " AND iddienbien = '" + pDienBienCu + "'";
                strQuery = strQuery ?? "";
                PgUpdate(strQuery, trans);
                LibraryApp.ClsOtherMethods.GhiNhatKy(pTaiKhoan, pTenMay, "Cập nhật ID diễn biến", pDienBienCu, "10", "Cập nhật ID diễn biến : " + pDienBienCu + " --> diễn biến mới : " + pDienBienMoi, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// True when current.cauhinh_cls_icd has any row for the item, judged by GetOneRow
        /// returning a non-empty Hashtable.
        /// </summary>
        public bool KiemTraCLS_ICD(string pMaCLS)
        {
            bool result = false;
            string strSQL = " SELECT *  FROM current.cauhinh_cls_icd  WHERE macls    = '" + pMaCLS + "'";
            Hashtable htTmp = GetOneRow(strSQL);

            if (htTmp.Count > 0) result = true; else result = false;
            return result;
        }

        /// <summary>
        /// True when that table pairs the item with this exact maicd.
        /// </summary>
        public bool KiemTraCLS_ICD(string pMaCLS, string pMaICD)
        {
            bool result = false;
            string strSQL = " SELECT *  FROM current.cauhinh_cls_icd  WHERE macls    = '" + pMaCLS + "' AND maicd ='" + pMaICD + "'";
            Hashtable htTmp = GetOneRow(strSQL);

            if (htTmp.Count > 0) result = true; else result = false;
            return result;
        }

        /// <summary>
        /// Writes a log entry for the two pMaBV values handled below, inside its own transaction;
        /// any other pMaBV writes nothing and commits an empty transaction.
        /// </summary>
        public void GhiNhatKy(string pMaBV, string pTaiKhoan, string pTenMay,string pSoTien)
        {
            try
            {
                trans = bsConn.BeginTransaction();
                // Both entries use the account name as the object and carry pSoTien in the text.
                switch (pMaBV)
                {
                    case "92003":
                        ClsOtherMethods.GhiNhatKy(pTaiKhoan, pTenMay, "Đồng ý cho tiếp chi phí", pTaiKhoan, "10", "Đồng ý cho tiếp chi phí, số tiền cảnh báo : " + pSoTien, trans);
                        break;

                    case "60152":
                        ClsOtherMethods.GhiNhatKy(pTaiKhoan, pTenMay, "Nội trú: Vượt trần bảo hiểm", pTaiKhoan, "10", "Nội trú: Vượt trần bảo hiểm : " +  pSoTien, trans);
                        break;
                }
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }    

        /// <summary>
        /// Lists units with loaidv 1, xoa 0, dieutri '1' and khoaduoc 0, 4 or null, sorted by madv.
        /// </summary>
        public DataTable getDSKhoa()
        {
            DataTable dtTmp = new DataTable();
            string strSQL = "";
            try
            {
                strSQL = "";
                strSQL += " SELECT madv, tendv ";
                strSQL += " FROM current.dmdonvi ";
                strSQL += " WHERE COALESCE(khoaduoc, 0) IN(0, 4) ";
                strSQL += " AND COALESCE(loaidv,0) = 1 ";
                strSQL += " AND COALESCE(xoa,0) = 0 ";
                strSQL += " AND COALESCE(dieutri,'') = '1' ";
                strSQL += " ORDER BY madv ";
                dtTmp = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTmp;
        }

        /// <summary>
        /// Lists units with loaidv 3 and xoa 0 whose vietngan equals pMaKhoa, sorted by madv.
        /// </summary>
        public DataTable getDSTuTruc(string pMaKhoa)
        {
            DataTable dtTmp = new DataTable();
            string strSQL = "";
            try
            {
                strSQL = "";
                strSQL += " SELECT madv, tendv ";
                strSQL += " FROM current.dmdonvi ";
                strSQL += " WHERE COALESCE(loaidv,0) = 3 ";
                strSQL += " AND COALESCE(xoa,0) = 0 ";
                strSQL += " AND COALESCE(vietngan,'') = '" + pMaKhoa + "' ";
                strSQL += " ORDER BY madv ";
                dtTmp = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTmp;
        }

        /// <summary>
        /// Lists live documents with toatutruc 1 for one tutruc and department whose soctnb starts
        /// with 'dangdutru' or is exactly 17 characters long.
        /// </summary>
        public DataTable getDangDuTru(string pMaKhoa, string pMaTuTuc)
        {
            DataTable dtTmp = new DataTable();
            string strSQL = "";
            try
            {
                strSQL = "";
                strSQL += " SELECT sohd, ngayhd, tutruc, madv, soctnb, tenmay ";
                strSQL += " FROM current.chungtu ";
                strSQL += " WHERE COALESCE(toatutruc, 0) = 1 ";
                strSQL += "    AND COALESCE(tutruc,'') = '" + pMaTuTuc + "' ";
                strSQL += "    AND COALESCE(madv,'') = '" + pMaKhoa + "' ";
                strSQL += "    AND COALESCE(xoa,0) = 0 ";
                // substr(soctnb,1,9) takes the first nine characters, the length of 'dangdutru'; a
                // null soctnb fails the first test and counts as length 0 in the second.
                strSQL += "    AND (substr(soctnb,1,9)='dangdutru' OR length(COALESCE(soctnb,''))= 17)";
                dtTmp = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTmp;
        }

        /// <summary>
        /// In one transaction with a log entry, clears soctnb on the document set getDangDuTru
        /// returns, in both current.pshdxn and current.chungtu. Afterwards getDangDuTru returns
        /// nothing for that tutruc and department.
        /// </summary>
        public void updateDangDuTru(string pMaKhoa, string pMaTuTuc, string pTaiKhoan, string pTenMay)
        {
            try
            {
                trans = bsConn.BeginTransaction();
                string strQuery = "";
                strQuery += " UPDATE current.pshdxn set soctnb = '' ";
                strQuery += " WHERE COALESCE(toatutruc,0) = 1 ";
                strQuery += "   AND COALESCE(tutruc,'') = '" + pMaTuTuc + "' ";
                strQuery += "   AND COALESCE(madv,'') = '" + pMaKhoa + "' ";
                strQuery += "   AND COALESCE(xoa,0) = 0 ";
                strQuery += "   AND (substr(soctnb,1,9)='dangdutru' OR length(COALESCE(soctnb,''))= 17); ";

                strQuery += " UPDATE current.chungtu set soctnb = '' ";
                strQuery += " WHERE COALESCE(toatutruc,0) = 1 ";
                strQuery += "   AND COALESCE(tutruc,'') = '" + pMaTuTuc + "' ";
                strQuery += "   AND COALESCE(madv,'') = '" + pMaKhoa + "' ";
                strQuery += "   AND COALESCE(xoa,0) = 0 ";
                strQuery += "   AND (substr(soctnb,1,9)='dangdutru' OR length(COALESCE(soctnb,''))= 17); ";
                strQuery = strQuery ?? "";
                PgUpdate(strQuery, trans);
                LibraryApp.ClsOtherMethods.GhiNhatKy(pTaiKhoan, pTenMay, "Cập nhật phiếu đang dự trù ", pMaTuTuc, "10", "Cập nhật thẻ : " + pMaTuTuc + " -->  : " + pMaTuTuc, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Returns all notes of a visit with the author's name, oldest first. The comma join to
        /// dmnhanvien acts as an inner join, so a note whose manv has no staff row is left out.
        /// </summary>
        public DataTable getDSDienBien(string pMaBN, string pMaBA, string pMaKB)
        {
            DataTable dtTmp = new DataTable();
            string strSQL = "";
            try
            {
                strSQL = "";
                strSQL += " SELECT qt.*, nv.holot || ' ' || nv.ten as hotenbs ";
                strSQL += " FROM current.qtdieutri qt, current.dmnhanvien nv ";
                strSQL += " WHERE mabn = '" + pMaBN + "' ";
                strSQL += "     AND maba = '" + pMaBA + "'";
                strSQL += "     AND makb = '" + pMaKB + "'";
                strSQL += "     AND qt.manv = nv.manv";
                strSQL += " ORDER BY ngaygio";
                dtTmp = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTmp;
        }

        /// <summary>
        /// Lists staff with duockham '1', trangthai '1' and a macc_hanhnghe_cv2348 value, excluding
        /// the account admin, ordered by department then code.
        /// </summary>
        public DataTable getDSBacsi()
        {
            DataTable dtTmp = new DataTable();
            string strSQL = "";
            try
            {
                strSQL = "";
                strSQL += " SELECT manv, holot || ' ' || ten as hoten, nv.madv, nv.macc_hanhnghe_cv2348 ";
                strSQL += " FROM current.dmnhanvien nv ";
                strSQL += " WHERE COALESCE(duockham,'') = '1' ";
                strSQL += "    AND COALESCE(nv.trangthai, '')  = '1' ";
                strSQL += "    AND COALESCE(taikhoan,'') != 'admin' ";
                strSQL += "    AND COALESCE(nv.macc_hanhnghe_cv2348, '') != '' ";
                strSQL += " ORDER BY nv.madv, nv.manv ";
                dtTmp = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTmp;
        }

        /// <summary>
        /// Returns two fixed choices, id 0 and id 1, each with its label, without reading any
        /// table.
        /// </summary>
        public DataTable getChonBS()
        {
            DataTable dtTmp = new DataTable();
            string strSQL = "";
            try
            {
                strSQL = "";
                strSQL += " SELECT 0 as id, 'Bác sĩ tại khoa' as ten ";
                strSQL += " UNION ";
                strSQL += " SELECT 1 as id, 'Tất cả bác sĩ' as ten ";
                dtTmp = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTmp;
        }

        /// <summary>
        /// Reports whether a note already carries cost: first the thanhtien sum of its live
        /// inpatient orders, then, only if that is not positive, the net of its inpatient
        /// documents. A null sum from no rows fails TryParse and counts as no cost.
        /// </summary>
        public bool checkXoaDienBien(string pMaBN, string pMaBA, string pIDienBien)
        {
            Hashtable htTmp = new Hashtable();
            bool pResult = false;
            string strSQL = "";
            string strSQL1 = "";
            try
            {
                strSQL = "";
                strSQL += " SELECT sum(thanhtien) as tong ";
                strSQL += " FROM current.chidinhcls cd ";
                strSQL += " WHERE mabn = '" + pMaBN + "' ";
                strSQL += "     AND maba = '" + pMaBA + "'";
                strSQL += "     AND iddienbien = '" + pIDienBien + "'";
                strSQL += "     AND COALESCE(cd.xoa,0) = 0 ";
                strSQL += "     AND COALESCE(noitru,0) = 1 ";
                htTmp = GetOneRow(strSQL);

                decimal dTongCLS;
                if (decimal.TryParse(htTmp["tong"]?.ToString() ?? "", out dTongCLS) && dTongCLS > 0) pResult = true;

                if (pResult == false)
                {
                    strSQL1 = "";
                    strSQL1 += " SELECT SUM(tong) as tong ";
                    strSQL1 += " FROM ( ";
                    // Per loaixn group, xbb documents add their total and nkt, ttt and tmo
                    // subtract it, while other types add 0. With xbb 500 and ttt 200 the net is
                    // 300 and the result is true; with xbb 200 and nkt 200 it is 0 and false.
                    strSQL1 += " SELECT CASE WHEN loaixn IN ('xbb') THEN sum(thanhtien) ELSE 0 END - ";
                    strSQL1 += "     CASE WHEN loaixn IN ('nkt','ttt', 'tmo') THEN sum(thanhtien) ELSE 0 END as tong ";
                    strSQL1 += " FROM current.chungtu ";
                    strSQL1 += " WHERE mabn = '" + pMaBN + "' ";
                    strSQL1 += "     AND makh = '" + pMaBA + "'";
                    strSQL1 += "     AND iddienbien = '" + pIDienBien + "'";
                    strSQL1 += "     AND COALESCE(xoa,0) = 0 ";
                    strSQL1 += "     AND COALESCE(noitru,0) = 1 ";
                    strSQL1 += "  GROUP BY loaixn ) as tam";
                    htTmp = GetOneRow(strSQL1);

                    decimal dTong;
                    if (decimal.TryParse(htTmp["tong"]?.ToString() ?? "", out dTong) && dTong > 0) pResult = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return pResult;
        }

        /// <summary>
        /// Deletes the visit's note rows with this iddienbien outright, not by setting xoa, and
        /// logs it in the same transaction. It returns a text naming the account and the note;
        /// orders linked to the note are not touched.
        /// </summary>
        public string xoaDienBien(  string pMaBN, string pMaBA, string pMaKB, string pIDDienBien,
                                    string pTaiKhoan, string pTenMay)
        {
            string ret = "";
            try
            {
                trans = bsConn.BeginTransaction();
                string strQuery = "";
                strQuery += " DELETE FROM current.qtdieutri ";
                strQuery += " WHERE COALESCE(mabn,'') = :mabn ";
                strQuery += "   AND COALESCE(maba,'') = :maba ";
                strQuery += "   AND COALESCE(makb,'') = :makb ";
                strQuery += "   AND COALESCE(iddienbien,'') = :iddienbien ";
                strQuery = strQuery ?? "";
                NpgsqlCommand npgCmd = new NpgsqlCommand(strQuery, bsConn);
                npgCmd.Parameters.AddWithValue("mabn", pMaBN ?? "");
                npgCmd.Parameters.AddWithValue("maba", pMaBA ?? "");
                npgCmd.Parameters.AddWithValue("makb", pMaKB ?? "");
                npgCmd.Parameters.AddWithValue("iddienbien", pIDDienBien ?? "");
                npgCmd.Transaction = trans;
                npgCmd.ExecuteNonQuery();
                LibraryApp.ClsOtherMethods.GhiNhatKy(pTaiKhoan, pTenMay, "Xóa diễn biến ", pIDDienBien, "10", "Xóa diễn biến : '" + pIDDienBien + "', Mã BN: " + pMaBN + ", Mã BA: " + pMaBA, trans);
                ret = "Nhân viên xóa: " + pTaiKhoan + "\nDiễn biến: " + pIDDienBien;
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// Lấy điện thoại của khoa
        /// </summary>
        /// <param name="pmakhoa"></param>
        /// <returns></returns>
        public string getDienThoaiKhoa(string pmakhoa)
        {
            string ret = "";
            try
            {
                // Returns the unit's dienthoai, or an empty string when the unit or the value is
                // missing.
                ret = GetTen("SELECT dienthoai FROM current.dmdonvi where madv = '" + pmakhoa + "'") ?.ToString() ?? "";
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// Lấy Logo
        /// </summary>
        /// <param name="pthamso"></param>
        /// <returns></returns>
        public byte[] getLogo(string pthamso)
        {
            byte[] ret = new byte[0];
            try
            {
                // Reads the anh bytes for tents pthamso. A DBNull value fails the byte[] cast and
                // any error is caught, both giving an empty array; a null result passes the cast
                // and is returned as null.
                object temp = GetTen("SELECT anh FROM current.system logo WHERE tents = '" + pthamso + "'");
                ret = (byte[])temp;
            }
            catch(Exception)
            {
                ret = new byte[0];
            }
            return ret;
        }

        /// <summary>
        /// Lấy người nhận mẫu
        /// </summary>
        /// <param name="ptaikhoan"></param>
        /// <returns></returns>
        public string getNguoiNhanMau(string ptaikhoan)
        {
            string ret = "";
            try
            {
                // Returns the full name of staff account ptaikhoan, or an empty string when none
                // is found.
                ret = GetTen("SELECT holot || ' ' || ten as hoten FROM current.dmnhanvien where taikhoan = '" + ptaikhoan + "'") ?.ToString() ?? "";
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// Returns base.GetDateTimeSystem() unchanged.
        /// </summary>
        public DateTime getDateSystem()
        {
            return base.GetDateTimeSystem();
        }
        #endregion
    }
}
