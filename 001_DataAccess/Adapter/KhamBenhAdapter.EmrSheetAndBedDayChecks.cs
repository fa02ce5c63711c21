/*
 * Runs read queries and one two-table update for a patient record picked by the mabn/maba pair,
 * sometimes narrowed by makb, through members declared elsewhere in the class or in PgFunctions
 * (GetOneRow, GetTable, GetOneValue, PgUpdate, bsConn, trans). Most methods pass the text
 * arguments they splice into SQL through EscapeLiteral and wrap them in PostgreSQL E'...'
 * literals; BNDieuTriTaiKhoa and InsGiayHen hand values over as typed parameters instead.
 * toDieuTriIPC dispatches on a message name to one of three private builders, each returning one
 * SQL string whose single row is a JSON document echoing the request fields next to the data. The
 * remaining checks query current.chidinhcls or current.pshdxn and return a flag, mostly paired
 * with the rows or the summed quantity that set it.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections;
using Npgsql;
using NpgsqlTypes;
using DataAccess.Entity;
using System.Data.Common;

namespace DataAccess.Adapter
{	
	public partial class KhamBenhAdapter: PgFunctions
	{
        /// <summary>
        /// Prepares a value for splicing between E' and ' in the SQL text. Inside an E'' literal a
        /// backslash starts an escape sequence, so backslashes are doubled first and single quotes
        /// are doubled second; for example a\b'c becomes a\\b''c. Doing the quote pass first would
        /// make no difference to the output, but dropping the backslash pass would let a trailing
        /// backslash swallow the closing quote. A null input comes back as null, and C# string
        /// concatenation turns that null into an empty string, so the literal becomes E''.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Looks up the follow-up and admission fields for one mabn/maba pair and returns whatever
        /// GetOneRow builds from the query.
        /// </summary>
        public Hashtable GetInfo(string pMaBN, string pMaBA)
        {
            pMaBN = EscapeLiteral(pMaBN);
            pMaBA = EscapeLiteral(pMaBA);
            // CheckKetChuyen(strThang) picks the source table: false selects tbl_c_bnnoitru and
            // true selects tbl_s_bnnoitru. This method calls the inherited CheckKetChuyen, while
            // BNDieuTriTaiKhoa calls it through oCheckLogIn, so the two can disagree if those
            // implementations differ.
            string tablename;
            if (!CheckKetChuyen(strThang))
                tablename = oTableName.tbl_c_bnnoitru;
            else
                tablename = oTableName.tbl_s_bnnoitru;

            string ptMaNV = oTableName.tbl_dmnhanvien;
            string pdvtablename = oTableName.tbl_dmdonvi;

            // The table name comes from oTableName rather than from the caller, so only the two
            // key values need escaping here.
            string strSQL = " select nt.ngaytaikham, nt.tinhtrangvv, nt.tuyen, nt.tuyenxml "
                + " from " + tablename + " nt "
                + " left join " + pdvtablename + " dv on nt.madv = dv.madv "
                + " where nt.maba = E'" + pMaBA +"' and nt.mabn =E'" + pMaBN +"'";
            return GetOneRow(strSQL);
        }

        /// <summary>
        /// Returns the latest ngaykcb for the pair among rows not marked deleted. Because max is an
        /// aggregate with no GROUP BY, the query yields exactly one row, and its ngaykham is NULL
        /// when nothing matches.
        /// </summary>
        public Hashtable getMaxNgayKCB(string pMaBN, string pMaBA)
        {
            pMaBN = EscapeLiteral(pMaBN);
            pMaBA = EscapeLiteral(pMaBA);
            // COALESCE(xoa,0) = 0 treats a NULL xoa as not deleted, so such rows still count
            // toward the maximum.
            string strSQL = " select max(ngaykcb) as ngaykham "
                + " from current.khambenh "
                + " where maba = E'" + pMaBA + "' and mabn =E'" + pMaBN + "' and COALESCE(xoa,0) = 0 ";
            return GetOneRow(strSQL);
        }

        /// <summary>
        /// Writes the follow-up date onto current.bnnoitru and the phone number onto
        /// current.dmbenhnhan inside one transaction, so either both updates land or neither does.
        /// The transaction is stored in the shared trans field, so it is only valid for the length
        /// of this call.
        /// </summary>
        public void InsGiayHen(string pMaBN, string pMaBA, DateTime pNgayHen, string pDienThoai)
        {
            trans = bsConn.BeginTransaction();
            try
            {
                string[] key2 = { "mabn", "maba" };
                string[] colName2 = { "mabn", "maba", "ngaytaikham" };
                NpgsqlDbType[] colType2 = {NpgsqlDbType.Varchar , NpgsqlDbType.Varchar, NpgsqlDbType.Date};
                object[] colValue2 = { pMaBN, pMaBA, pNgayHen };
                // The key array names the columns that pick the row. The column, type and value
                // arrays are parallel and keep the same order, so mabn and maba sit at index 0 and
                // 1 in all three, and pNgayHen is sent as a Date.
                PgUpdate("current.bnnoitru", key2, colName2, colType2, colValue2, "", trans);

                string[] key1 = { "mabn" };
                string[] colName1 = { "mabn", "dienthoai", };
                NpgsqlDbType[] colType1 = { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                object[] colValue1 = { pMaBN, pDienThoai};
                // The second update is keyed on mabn alone, so it touches every dmbenhnhan row
                // with that code, whereas the first one is keyed on both mabn and maba.
                PgUpdate("current.dmbenhnhan", key1, colName1, colType1, colValue1, "", trans);

                // Commit only runs after both PgUpdate calls have returned without throwing.
                trans.Commit();
            }
            catch (Exception ex)
            {
                // If either update throws, the rollback undoes the first update too, and the
                // exception is then rethrown to the caller.
                trans.Rollback();
                throw ex;
            }
        }

		/// <summary>
		/// Reports whether the inpatient table holds a row matching the given mabn, maba and madv
		/// (passed in as pMaKhoa). This is the one read here that binds values as Npgsql named
		/// parameters (:mabn and so on) instead of splicing escaped text into the SQL.
		/// </summary>
		public bool BNDieuTriTaiKhoa(string pMaKhoa, string pMaBN, string pMaBA)
		{
			bool isResult = false;		
			string queryString;
			string tablename;
			if (!oCheckLogIn.CheckKetChuyen(strThang))
				tablename = oTableName.tbl_c_bnnoitru;
			else
				tablename = oTableName.tbl_s_bnnoitru;
			try
			{
				// SELECT EXISTS always returns exactly one boolean row, so ExecuteScalar has a
				// value to read even when no record matches.
				queryString = " SELECT EXISTS( SELECT mabn FROM " + tablename + " WHERE mabn = :mabn " +
					"      and maba = :maba " +
					"      and madv = :madv " +
					" ) ";
				
				NpgsqlCommand command = new NpgsqlCommand(queryString, bsConn);
				
				command.Parameters.AddWithValue("mabn", pMaBN);
				command.Parameters.AddWithValue("maba", pMaBA);
				command.Parameters.AddWithValue("madv", pMaKhoa);
				
				// Convert.ToBoolean turns the boxed PostgreSQL boolean into a bool; true means at
				// least one matching row exists.
				isResult = System.Convert.ToBoolean(command.ExecuteScalar());                
			}
			catch ( NpgsqlException exNpgsql)
			{
				// Only NpgsqlException is caught, and it is rethrown; any other exception
				// propagates on its own, so this method never swallows errors.
				throw exNpgsql; 
			}
			
			return isResult; 

		}

        /// <summary>
        /// Fetches the qtdieutri rows for one iddienbien under a given mabn/maba/makb, together
        /// with the staff member's name built as holot, a space, then ten. The result goes through
        /// GetOneRow, and ORDER BY ngaygio fixes which row comes first.
        /// </summary>
        public Hashtable getIDDienBien(string pMaBN, string pMaBA, string pMaKB, string pIDDienBien)
        {
            pMaBN = EscapeLiteral(pMaBN);
            pMaBA = EscapeLiteral(pMaBA);
            pMaKB = EscapeLiteral(pMaKB);
            pIDDienBien = EscapeLiteral(pIDDienBien);
            string strSQL = "";

            strSQL += " SELECT DISTINCT qt.*, nv.holot || ' ' || nv.ten as hotenbs ";
            // The comma join matched on qt.manv = nv.manv acts as an inner join, so an entry whose
            // manv has no dmnhanvien row is not returned at all.
            strSQL += " FROM current.qtdieutri qt, current.dmnhanvien nv ";
            strSQL += " WHERE mabn = E'" + pMaBN + "' ";
            strSQL += "     AND maba = E'" + pMaBA + "' ";
            strSQL += "     AND makb = E'" + pMaKB + "' ";
            strSQL += "     AND qt.manv = nv.manv ";
            strSQL += "     AND qt.iddienbien = E'" + pIDDienBien + "'";
            strSQL += " ORDER BY ngaygio ";

            return GetOneRow(strSQL);
        }
        /// <summary>
        /// Looks up a qtdieutri row by iddienbien alone; only pIDDienBien is escaped because it is
        /// the only argument placed into the SQL.
        /// </summary>
        public Hashtable getHb(string pMaBN, string pMaBA, string pMaKB, string pIDDienBien)
        {
            pIDDienBien = EscapeLiteral(pIDDienBien);
            string strSQL = "";

            strSQL += " SELECT * ";
            // LIMIT 1 with no ORDER BY returns one arbitrary match if iddienbien is repeated.
            strSQL += " FROM current.qtdieutri WHERE iddienbien = E'" + pIDDienBien + "'";
            strSQL += " LIMIT 1 ";

            return GetOneRow(strSQL);
        }

        /// <summary>
        /// Entry point for the JSON exports. msg chooses the builder: taotodieutri, medications or
        /// meorders, compared case-insensitively through ToLower. The chosen SQL is run with
        /// GetTable and the resulting table is returned.
        /// </summary>
        public DataTable toDieuTriIPC(string patientNo, string emrNo, string msg, string documentName, string documentNo, string documentDate, string tid, string gid, string caseNo, string squery) {

            // All ten inputs are escaped before dispatch because each builder echoes every one of
            // them back as an E'' literal in the output JSON.
            patientNo = EscapeLiteral(patientNo);
            emrNo = EscapeLiteral(emrNo);
            msg = EscapeLiteral(msg);
            documentName = EscapeLiteral(documentName);
            documentNo = EscapeLiteral(documentNo);
            documentDate = EscapeLiteral(documentDate);
            tid = EscapeLiteral(tid);
            gid = EscapeLiteral(gid);
            caseNo = EscapeLiteral(caseNo);
            squery = EscapeLiteral(squery);
            string vSql = "";
            object obj = new object();
            DataTable dt = new DataTable();
            try
            {
                // msg is lowercased only to choose the builder; the escaped but original-case msg
                // is what the builders echo back. A null msg makes ToLower throw, which lands in
                // the catch below.
                switch (msg.ToLower())
                {
                    case "taotodieutri":
                        vSql = "";
                        vSql = toDieuTri(patientNo, emrNo, msg, documentName, documentNo, documentDate, tid, gid, caseNo, squery);
                        break;
                    case "medications":
                        vSql = "";
                        vSql = medications(patientNo, emrNo, msg, documentName, documentNo, documentDate, tid, gid, caseNo, squery);
                        break;
                    case "meorders":
                        vSql = "";
                        vSql = meorders(patientNo, emrNo, msg, documentName, documentNo, documentDate, tid, gid, caseNo, squery);
                        break;
                    // For an unknown msg, vSql stays empty and is still passed to GetTable.
                    default:
                        break;
                }
                dt = GetTable(vSql);
            }
            catch (Exception ex)
            {
                // Exceptions are written to the console and not rethrown, so on any failure the
                // caller receives the DataTable that was created at the start, or whatever dt last
                // held.
                System.Console.WriteLine(ex.ToString());
            }

            return dt;
        }

        /// <summary>
        /// Builds the treatment-sheet export. Prescription lines and order lines are merged per
        /// treatment entry, nested into JSON and collapsed into one row. Each subquery layer, l
        /// through l6, adds one level of nesting, so the GROUP BY lists must stay in step with the
        /// columns each layer selects.
        /// </summary>
        private string toDieuTri(string patientNo, string emrNo, string msg, string documentName, string documentNo, string documentDate, string tid, string gid, string caseNo, string squery) {
            string vSql = "";
            try
            {
                vSql = "";
                // row_to_json(final) turns the single outer row into one JSON object whose keys
                // are the column aliases: msg, patientNo, emrNo, documentName, documentNo,
                // documentDate, tid, gid, caseNo, query and data.
                vSql += " SELECT row_to_json(final) as final ";
                vSql += " FROM ";
                vSql += " ( ";
                vSql += "     SELECT  E'"+ msg+"' as msg, E'"+patientNo+"' as patientNo, E'"+ emrNo + "' as emrNo, E'"+ documentName + "' as documentName, E'"+ documentNo + "' as documentNo, E'"+ documentDate + "' as documentDate, E'"+ tid + "' as tid, E'"+ gid + "' as gid, E'"+ caseNo + "' as caseNo, E'"+ squery + "' as query, data ";
                vSql += "     FROM (  ";
                vSql += "           SELECT json_build_object('todieutri_dienbienvaylenh', l5.todieutri_dienbienvaylenh) as data ";
                vSql += "           FROM (  ";
                // This array_agg has no GROUP BY, so every treatment entry collapses into one
                // array and the query returns one row even when nothing matches; in that case the
                // array is NULL.
                vSql += "                 SELECT array_to_json(array_agg(json_build_object('daymonth', l4.daymonth,'time',l4.time,'todieutri_dienbien', l4.todieutri_dienbien,'todieutri_ylenh', l4.todieutri_ylenh))) as todieutri_dienbienvaylenh  ";
                vSql += "                 FROM ( ";
                vSql += "                       SELECT l3.daymonth, l3.time, l3.todieutri_dienbien, ";
                vSql += "                           json_build_object('ylenh', l3.ylenh, 'danhsachdonthuoc', l3.danhsachdonthuoc, 'danhsachphieuchidinh', l3.danhsachphieuchidinh) as todieutri_ylenh ";
                vSql += "                       FROM (  ";
                vSql += "                             SELECT l2.iddienbien, l2.daymonth, l2.time, l2.todieutri_dienbien, l2.ylenh,  ";
                // l2 regroups per treatment entry (iddienbien, date, time, progress text, ylenh),
                // so each entry gets one list of prescription objects and one list of order
                // objects.
                vSql += "                                 array_to_json(array_agg(json_build_object('donthuoc', l2.donthuoc))) as danhsachdonthuoc,  ";
                vSql += "                                 array_to_json(array_agg(json_build_object('phieuchidinh', l2.phieuchidinh))) as danhsachphieuchidinh  ";
                vSql += "                             FROM (  ";
                vSql += "                                   SELECT l1.iddienbien, l1.daymonth, l1.time, l1.todieutri_dienbien, l1.ylenh,  ";
                vSql += "                                          json_build_object('bacsikedonthuoc', l1.bacsikedonthuoc, 'ngaykedonthuoc', l1.ngaykedonthuoc, 'danhsachthuoc', l1.danhsachthuoc) as donthuoc,  ";
                vSql += "                                          json_build_object('phieuchidinhbacsy', l1.phieuchidinhbacsy, 'phieuchidinhngay', l1.phieuchidinhngay,'report',l1.report, 'danhsachchidinh', l1.danhsachchidinh) as phieuchidinh  ";
                vSql += "                                   FROM (  ";
                vSql += "                                           SELECT l.iddienbien, l.daymonth, l.time, l.todieutri_dienbien, l.ylenh,  ";
                vSql += "                                               l.bacsikedonthuoc, ngaykedonthuoc, l.phieuchidinhbacsy, l.phieuchidinhngay, l.report,  ";
                // The innermost grouping puts the drug and order fields of rows that share the
                // same entry, doctor, date and report into two arrays. Because each row feeds both
                // arrays, prescription rows also add blank entries to danhsachchidinh and order
                // rows add blank entries to danhsachthuoc. For example, two drugs under one doctor
                // and date give a two-item danhsachthuoc and a two-item danhsachchidinh whose
                // names are blank.
                vSql += "                                               array_to_json(array_agg(json_build_object('tenthuoc', l.tenthuoc, 'soluongthuoc', l.soluongthuoc, 'cachdungthuoc', l.cachdungthuoc))) as danhsachthuoc,  ";
                vSql += "                                               array_to_json(array_agg(json_build_object('tenchidinh', l.tenchidinh,'noithuchienchidinh',l.noithuchienchidinh,'paraid', l.paraid))) as danhsachchidinh  ";
                vSql += "                                           FROM (  ";
                // Dates are formatted as text (dd/MM/yyyy, and HH24:MI:SS for the time) before
                // grouping, so two entries a few seconds apart stay separate, but everything else
                // in the key must match exactly for rows to merge.
                vSql += "                                                 SELECT dt.iddienbien, CAST(to_char(dt.ngaygio, 'dd/MM/yyyy') as varchar) as daymonth,  ";
                vSql += "                                                        cast(to_char(dt.ngaygio, 'HH24:MI:SS') as varchar) as time,  ";
                vSql += "                                                        dt.dienbien as todieutri_dienbien,  ";
                vSql += "                                                        '' ylenh, nv.holot || ' ' || nv.ten as bacsikedonthuoc,  ";
                vSql += "                                                      CAST(to_char(ct.ngayhd, 'dd/MM/yyyy') as varchar) as ngaykedonthuoc,  ";
                vSql += "                                                      th.tenhh as tenthuoc, hd.soluong as soluongthuoc, hd.cachuong as cachdungthuoc,  ";
                vSql += "                                                      ' ' as phieuchidinhbacsy,  ";
                vSql += "                                                      ' ' as phieuchidinhngay,  ";
                vSql += "                                                      ' ' as report,  ";
                vSql += "                                                      ' ' as tenchidinh,  ";
                vSql += "                                                      ' ' as noithuchienchidinh, ";
                vSql += "                                                      ct.idchidinh as paraid ";
                vSql += "                                                 FROM current.chungtu as ct ";
                // The sohd equality sits in the WHERE clause rather than in this join, so chungtu
                // rows with no matching pshdxn line drop out.
                vSql += "                                                     LEFT JOIN current.pshdxn hd ON ct.mabn = hd.mabn AND ct.makh = hd.makh ";
                vSql += "                                                     LEFT JOIN current.qtdieutri dt ON ct.mabn = dt.mabn AND ct.makh = dt.maba AND ct.iddienbien = dt.iddienbien ";
                vSql += "                                                     LEFT JOIN current.dmnhanvien nv ON ct.manv = nv.manv ";
                vSql += "                                                     LEFT JOIN current.dmthuoc th ON hd.mahh = th.mahh ";
                vSql += "                                                 WHERE ct.mabn = E'"+ patientNo + "' AND ct.makh = E'"+ emrNo + "' ";
                vSql += "                                                   AND ct.sohd = hd.sohd ";
                vSql += "                                                   AND COALESCE(ct.xoa) = 0 ";
                vSql += "                                                   AND COALESCE(hd.xoa) = 0 ";
                // UNION ALL matches columns by position and takes its column names from the first
                // branch. The order-line branch must therefore list its columns in exactly the
                // same order, with literal blanks or 0 standing in for the drug fields.
                vSql += "                                                 UNION ALL ";
                vSql += "                                                 SELECT dt.iddienbien, CAST(to_char(dt.ngaygio, 'dd/MM/yyyy') as varchar) as daymonth, ";
                vSql += "                                                      cast(to_char(dt.ngaygio, 'HH24:MI:SS') as varchar) as time, ";
                vSql += "                                                      dt.dienbien as todieutri_dienbien,'' ylenh, ";
                vSql += "                                                      '' as bacsikedonthuoc, ";
                vSql += "                                                      '' as ngaykedonthuoc, ";
                vSql += "                                                      '' as tenthuoc, ";
                vSql += "                                                      0 as soluongthuoc, ";
                vSql += "                                                      '' as cachdungthuoc, ";
                vSql += "                                                      nv.holot || ' ' || nv.ten as phieuchidinhbacsi, ";
                vSql += "                                                      CAST(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as phieuchidinhngay, ";
                vSql += "                                                   lls.tenloai as report, ";
                vSql += "                                                   cls.tencls as tenchidinh,dv.tendv as noithuchienchidinh, ls.idchidinh as paraid ";
                vSql += "                                                 FROM current.chidinhcls as ls ";
                vSql += "                                                     LEFT JOIN current.dmcls cls ON ls.macls = cls.macls ";
                vSql += "                                                     LEFT JOIN current.dmloaicls lls ON cls.maloai = lls.maloai ";
                vSql += "                                                     LEFT JOIN current.qtdieutri dt ON ls.mabn = dt.mabn AND ls.maba = dt.maba AND ls.iddienbien = dt.iddienbien ";
                vSql += "                                                     LEFT JOIN current.dmnhanvien nv ON ls.manv = nv.manv ";
                vSql += "                                                     LEFT JOIN current.dmdonvi dv ON ls.madv = dv.madv ";
                vSql += "                                                 WHERE ls.mabn = E'"+ patientNo + "' AND ls.maba = E'"+ emrNo + "' ";
                vSql += "                                                   AND COALESCE(ls.xoa) = 0 ";
                // cls.macha = '' is tested in WHERE, so orders with no dmcls row (NULL macha) are
                // excluded along with those whose macha is not empty.
                vSql += "                                                   AND cls.macha ='' ";
                vSql += "                                              ) as l ";
                // Grouping includes the doctor, date and report columns as well as iddienbien, so
                // one treatment entry with two prescribing doctors yields two l rows and later two
                // donthuoc objects under that entry.
                vSql += "                                           GROUP BY l.iddienbien, l.daymonth, l.time, l.todieutri_dienbien, l.ylenh, ";
                vSql += "                                               l.bacsikedonthuoc, l.ngaykedonthuoc, l.phieuchidinhbacsy, l.phieuchidinhngay, l.report ";
                vSql += "                                   ) as l1 ";
                vSql += "                             ) as l2 ";
                // paraid is aggregated inside the l layer and not grouped here, so it never splits
                // an entry into separate rows.
                vSql += "                             GROUP BY l2.iddienbien, l2.daymonth, l2.time, l2.todieutri_dienbien, l2.ylenh ";
                vSql += "                       ) as l3 ";
                vSql += "                 ) as l4 ";
                vSql += "           ) as l5 ";
                vSql += "     ) as l6 ";
                vSql += " ) as final ";
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return vSql;
        }

        /// <summary>
        /// Builds the prescription-only export. It uses the same prescription branch as toDieuTri
        /// plus the unit column donvithuoc, but groups only by doctor name and formatted
        /// prescription date, not by treatment entry.
        /// </summary>
        private string medications(string patientNo, string emrNo, string msg, string documentName, string documentNo, string documentDate, string tid, string gid, string caseNo, string squery)
        {
            string vSql = "";

            try
            {
                vSql = "";
                vSql += " SELECT row_to_json(final) as final ";
                vSql += " FROM ";
                vSql += " ( ";
                vSql += "     SELECT  E'" + msg + "' as msg, E'" + patientNo + "' as patientNo, E'" + emrNo + "' as emrNo, E'" + documentName + "' as documentName, E'" + documentNo + "' as documentNo, E'" + documentDate + "' as documentDate, E'" + tid + "' as tid, E'" + gid + "' as gid, E'" + caseNo + "' as caseNo, E'" + squery + "' as query, data ";
                vSql += "     FROM (  ";
                vSql += "           SELECT json_build_object('danhsachdonthuoc', l3.danhsachdonthuoc) as data ";
                vSql += "           FROM ( ";
                vSql += "                 SELECT array_to_json(array_agg(json_build_object('donthuoc', l2.donthuoc))) as danhsachdonthuoc ";
                vSql += "                 FROM ( ";
                vSql += "                       SELECT json_build_object('bacsikedonthuoc', l1.bacsikedonthuoc, 'ngaykedonthuoc', l1.ngaykedonthuoc, 'danhsachthuoc', l1.danhsachthuoc) as donthuoc ";
                vSql += "                       FROM ( ";
                vSql += "                             SELECT l.bacsikedonthuoc, ngaykedonthuoc, ";
                vSql += "                                 array_to_json(array_agg(json_build_object('cachdungthuoc', l.cachdungthuoc,'tenthuoc', l.tenthuoc, 'soluongthuoc', l.soluongthuoc, 'donvithuoc', l.donvithuoc))) as danhsachthuoc ";
                vSql += "                             FROM ( ";
                vSql += "                                   SELECT nv.holot || ' ' || nv.ten as bacsikedonthuoc, ";
                vSql += "                                        CAST(to_char(ct.ngayhd, 'dd/MM/yyyy') as varchar) as ngaykedonthuoc, ";
                vSql += "                                        th.tenhh as tenthuoc, hd.soluong as soluongthuoc, hd.cachuong as cachdungthuoc, ";
                vSql += "                                        th.dvt as donvithuoc ";
                vSql += "                                   FROM current.chungtu as ct ";
                vSql += "                                       LEFT JOIN current.pshdxn hd ON ct.mabn = hd.mabn AND ct.makh = hd.makh ";
                vSql += "                                       LEFT JOIN current.qtdieutri dt ON ct.mabn = dt.mabn AND ct.makh = dt.maba AND ct.iddienbien = dt.iddienbien ";
                vSql += "                                       LEFT JOIN current.dmnhanvien nv ON ct.manv = nv.manv ";
                vSql += "                                       LEFT JOIN current.dmthuoc th ON hd.mahh = th.mahh ";
                vSql += "                                   WHERE ct.mabn = E'" + patientNo + "' AND ct.makh = E'" + emrNo + "' ";
                vSql += "                                     AND ct.sohd = hd.sohd ";
                vSql += "                                     AND COALESCE(ct.xoa) = 0 ";
                vSql += "                                     AND COALESCE(hd.xoa) = 0 ";
                vSql += "                                ) as l ";
                // Because iddienbien is not in this grouping, drugs the same doctor prescribed on
                // the same day under different treatment entries merge into one donthuoc object.
                vSql += "                             GROUP BY l.bacsikedonthuoc, l.ngaykedonthuoc ";
                vSql += "                             ) as l1 ";
                vSql += "                       ) as l2 ";
                // As in toDieuTri, the ungrouped array_agg above reduces everything to one row, so
                // the export always returns at most one JSON document.
                vSql += "                 ) as l3 ";
                vSql += "           ) as l4 ";
                vSql += " ) as final ";
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return vSql;
        }

        /// <summary>
        /// Builds the order-only export from current.chidinhcls, nesting orders under one
        /// phieuchidinh object per doctor, date and report-type name.
        /// </summary>
        private string meorders(string patientNo, string emrNo, string msg, string documentName, string documentNo, string documentDate, string tid, string gid, string caseNo, string squery)
        {
            string vSql = "";
            try
            {
                vSql = "";
                vSql += " SELECT row_to_json(final) as final ";
                vSql += " FROM ";
                vSql += " ( ";
                vSql += "     SELECT  E'" + msg + "' as msg, E'" + patientNo + "' as patientNo, E'" + emrNo + "' as emrNo, E'" + documentName + "' as documentName, E'" + documentNo + "' as documentNo, E'" + documentDate + "' as documentDate, E'" + tid + "' as tid, E'" + gid + "' as gid, E'" + caseNo + "' as caseNo, E'" + squery + "' as query, data ";
                vSql += "     FROM (  ";
                vSql += "           SELECT json_build_object('danhsachphieuchidinh', l3.danhsachphieuchidinh) as data ";
                vSql += "           FROM ( ";
                vSql += "                 SELECT array_to_json(array_agg(json_build_object('phieuchidinh', l2.phieuchidinh))) as danhsachphieuchidinh ";
                vSql += "                 FROM ( ";
                // Each phieuchidinh object carries the doctor, date and report fields plus the
                // danhsachchidinh array built one layer down, so those key names are what
                // consumers of the JSON see.
                vSql += "                       SELECT json_build_object('phieuchidinhbacsy', l1.phieuchidinhbacsy, 'phieuchidinhngay', l1.phieuchidinhngay,'report',l1.report, 'danhsachchidinh', l1.danhsachchidinh) as phieuchidinh ";
                vSql += "                       FROM ( ";
                vSql += "                             SELECT l.phieuchidinhbacsy, l.phieuchidinhngay, l.report, ";
                vSql += "                                     array_to_json(array_agg(json_build_object('tenchidinh', l.tenchidinh,'noithuchienchidinh',l.noithuchienchidinh,'paraid', l.paraid))) as danhsachchidinh ";
                vSql += "                             FROM ( ";
                vSql += "                                   SELECT nv.holot || ' ' || nv.ten as phieuchidinhbacsy, ";
                vSql += "                                        CAST(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as phieuchidinhngay, ";
                vSql += "                                     lls.tenloai as report, ";
                vSql += "                                     cls.tencls as tenchidinh,dv.tendv as noithuchienchidinh, ls.idchidinh as paraid ";
                vSql += "                                   FROM current.chidinhcls as ls ";
                vSql += "                                       LEFT JOIN current.dmcls cls ON ls.macls = cls.macls ";
                vSql += "                                       LEFT JOIN current.dmloaicls lls ON cls.maloai = lls.maloai ";
                vSql += "                                       LEFT JOIN current.qtdieutri dt ON ls.mabn = dt.mabn AND ls.maba = dt.maba AND ls.iddienbien = dt.iddienbien ";
                vSql += "                                       LEFT JOIN current.dmnhanvien nv ON ls.manv = nv.manv ";
                vSql += "                                       LEFT JOIN current.dmdonvi dv ON ls.madv = dv.madv ";
                vSql += "                                   WHERE ls.mabn = E'" + patientNo + "' AND ls.maba = E'" + emrNo + "' ";
                vSql += "                                     AND COALESCE(ls.xoa) = 0 ";
                vSql += "                                     AND cls.macha ='' ";
                vSql += "                                 ) as l ";
                // Orders from one doctor on the same day but of different dmloaicls types become
                // separate phieuchidinh objects, since report is part of the key.
                vSql += "                             GROUP BY l.phieuchidinhbacsy, l.phieuchidinhngay, l.report ";
                vSql += "                     ) as l1 ";
                vSql += "                     ) as l2 ";
                vSql += "               ) as l3 ";
                vSql += "     		) as l4 ";
                vSql += " ) as final ";
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return vSql;
        }

        /// <summary>
        /// Returns the latest ngaykq among non-deleted rows with noitru = 1 for the given
        /// mabn/maba/makb, as the raw object that GetOneValue produces.
        /// </summary>
        public object getNgayKQ(string pmabn, string pmaba, string pmakb) {

            pmabn = EscapeLiteral(pmabn);
            pmaba = EscapeLiteral(pmaba);
            pmakb = EscapeLiteral(pmakb);
            string vSql = "";
            object obj = new object();
            try
            {
                // max over zero rows is SQL NULL, so when nothing matches the query still returns
                // one row holding NULL.
                vSql += " SELECT max(ls.ngaykq) as ngaykq  ";
                vSql += " FROM current.chidinhcls ls  ";
                vSql += " WHERE COALESCE(ls.xoa,0) = 0  ";
                vSql += " 	 AND COALESCE(ls.noitru,0) = 1  ";
                vSql += "	 AND ls.mabn = E'"+pmabn+"' ";
                vSql += "    AND ls.maba = E'"+pmaba+"'  ";
                vSql += "    AND ls.makb = E'"+pmakb+"'  ";

                obj = GetOneValue(vSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return obj;
        }
        /// <summary>
        /// Returns true when at least one non-deleted noitru row whose dmcls.kho is 'GB' has no
        /// ngaykq yet.
        /// </summary>
        public bool getNgayGiuongChuaKQ(string pmabn, string pmaba, string pmakb) {

            pmabn = EscapeLiteral(pmabn);
            pmaba = EscapeLiteral(pmaba);
            pmakb = EscapeLiteral(pmakb);
            string vSql = "";
            bool hasResult = false;
            try
            {
                vSql += " SELECT ls.macls, dm.tencls, dm.dvt, dm.kho, ls.ngaykq ";
                vSql += " FROM current.chidinhcls ls ";
                vSql += " 	LEFT JOIN current.dmcls dm ON ls.macls = dm.macls ";
                vSql += " WHERE COALESCE(ls.xoa,0) = 0 ";
                vSql += " 	AND COALESCE(ls.noitru,0) = 1 ";
                // dm.kho is tested in WHERE, so rows with no dmcls match (NULL kho) are excluded
                // despite the LEFT JOIN.
                vSql += "     AND dm.kho IN ('GB') ";
                vSql += " 	AND ls.mabn = E'"+pmabn+"' ";
                vSql += "     AND ls.maba = E'"+pmaba+"' ";
                vSql += "     AND ls.makb = E'"+pmakb+"' ";
                // This is the only condition that separates this check from getCoSDGuongBenh,
                // which accepts rows with or without ngaykq.
                vSql += "     AND ls.ngaykq is null ";

                DataTable dt = GetTable(vSql);
                // Only the row count matters; the fetched columns are discarded.
                if (dt.Rows.Count > 0) hasResult = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return hasResult;
        }
        /// <summary>
        /// Same check as getNgayGiuongChuaKQ, narrowed to rows with bhyt = 1 whose dmdoituong.bhyt
        /// is 1 or 2. The matching rows are returned with the flag so the caller can list them.
        /// </summary>
        public Tuple<bool, DataTable> getNgayGiuongChuaNhapKQ(string pmabn, string pmaba, string pmakb)
        {
            pmabn = EscapeLiteral(pmabn);
            pmaba = EscapeLiteral(pmaba);
            pmakb = EscapeLiteral(pmakb);
            string vSql = "";
            DataTable dt = new DataTable();
            bool hasResult = false;
            try
            {
                vSql += " SELECT ls.macls, dm.tencls, dm.dvt, dm.kho, ls.ngaykq ";
                vSql += " FROM current.chidinhcls ls ";
                vSql += " 	LEFT JOIN current.dmcls dm ON ls.macls = dm.macls ";
                // Inside the SQL, dt is the alias for dmdoituong; it is unrelated to the C#
                // DataTable variable of the same name.
                vSql += " 	LEFT JOIN current.dmdoituong dt ON ls.madt = dt.madt ";
                vSql += " WHERE COALESCE(ls.xoa,0) = 0 ";
                vSql += " 	  AND COALESCE(ls.noitru,0) = 1 ";
                vSql += " 	  AND COALESCE(ls.bhyt,0) = 1 ";
                vSql += "     AND dm.kho IN ('GB') ";
                vSql += " 	  AND ls.mabn = E'" + pmabn + "' ";
                vSql += "     AND ls.maba = E'" + pmaba + "' ";
                vSql += "     AND ls.makb = E'" + pmakb + "' ";
                vSql += "     AND ls.ngaykq is null ";
                // COALESCE maps a missing dmdoituong row or a NULL bhyt to 0, which is outside
                // (1,2), so such rows are excluded.
                vSql += "     AND COALESCE(dt.bhyt,0) IN (1,2) ";

                dt = GetTable(vSql);
                if (dt.Rows.Count > 0) hasResult = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Item1 is true exactly when Item2 has at least one row.
            return new Tuple<bool, DataTable>(hasResult, dt);
        }
        /// <summary>
        /// Same filters as getNgayGiuongChuaNhapKQ without the ngaykq IS NULL test, so it flags any
        /// such 'GB' row whether or not a result date has been entered.
        /// </summary>
        public Tuple<bool, DataTable> getNgayGiuong4H(string pmabn, string pmaba, string pmakb)
        {
            pmabn = EscapeLiteral(pmabn);
            pmaba = EscapeLiteral(pmaba);
            pmakb = EscapeLiteral(pmakb);
            string vSql = "";
            DataTable dt = new DataTable();
            bool hasResult = false;
            try
            {
                vSql += " SELECT ls.macls, dm.tencls, dm.dvt, dm.kho, ls.ngaykq ";
                vSql += " FROM current.chidinhcls ls ";
                vSql += " 	LEFT JOIN current.dmcls dm ON ls.macls = dm.macls ";
                vSql += " 	LEFT JOIN current.dmdoituong dt ON ls.madt = dt.madt ";
                vSql += " WHERE COALESCE(ls.xoa,0) = 0 ";
                vSql += " 	AND COALESCE(ls.noitru,0) = 1 ";
                vSql += " 	AND COALESCE(ls.bhyt,0) = 1 ";
                vSql += "   AND dm.kho IN ('GB') ";
                vSql += " 	AND ls.mabn = E'" + pmabn + "' ";
                vSql += "   AND ls.maba = E'" + pmaba + "' ";
                vSql += "   AND ls.makb = E'" + pmakb + "' ";
                vSql += "   AND COALESCE(dt.bhyt,0) IN (1,2) ";
                vSql += "     ";

                dt = GetTable(vSql);
                if (dt.Rows.Count > 0) hasResult = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return new Tuple<bool, DataTable>(hasResult, dt);
        }
        /// <summary>
        /// Sums soluong over the same rows that getNgayGiuong4H selects and returns the total
        /// together with a flag.
        /// </summary>
        public Tuple<bool, double> getNgayGiuong24(string pmabn, string pmaba, string pmakb)
        {
            pmabn = EscapeLiteral(pmabn);
            pmaba = EscapeLiteral(pmaba);
            pmakb = EscapeLiteral(pmakb);
            string vSql = "";
            double soluong = 0.0;
            bool hasResult = false;
            try
            {
                vSql += " SELECT COALESCE(sum(ls.soluong),0) as soluong ";
                vSql += " FROM current.chidinhcls ls ";
                vSql += " 	LEFT JOIN current.dmcls dm ON ls.macls = dm.macls ";
                vSql += " 	LEFT JOIN current.dmdoituong dt ON ls.madt = dt.madt ";
                vSql += " WHERE COALESCE(ls.xoa,0) = 0 ";
                vSql += " 	AND COALESCE(ls.noitru,0) = 1 ";
                vSql += " 	AND COALESCE(ls.bhyt,0) = 1 ";
                vSql += "   AND dm.kho IN ('GB') ";
                vSql += " 	AND ls.mabn = E'" + pmabn + "' ";
                vSql += "   AND ls.maba = E'" + pmaba + "' ";
                vSql += "   AND ls.makb = E'" + pmakb + "' ";
                vSql += "   AND COALESCE(dt.bhyt,0) IN (1,2) ";
                vSql += "     ";
                // The scalar is read straight from bsConn with an NpgsqlCommand instead of going
                // through GetTable.
                NpgsqlCommand command = new NpgsqlCommand(vSql, bsConn);
                soluong = System.Convert.ToDouble(command.ExecuteScalar());
                // The flag needs a total strictly above 1.0: a total of 1 gives false, while 1.5
                // or 2 gives true.
                if (soluong > 1.0) hasResult = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return new Tuple<bool, double>(hasResult, soluong);
        }
        /// <summary>
        /// Flags any non-deleted noitru row with dmcls.kho 'GB' for the record, regardless of
        /// result date or bhyt, and returns the matching rows with the flag.
        /// </summary>
        public Tuple<bool, DataTable> getCoSDGuongBenh(string pmabn, string pmaba, string pmakb)
        {
            pmabn = EscapeLiteral(pmabn);
            pmaba = EscapeLiteral(pmaba);
            pmakb = EscapeLiteral(pmakb);
            string vSql = "";
            DataTable dt = new DataTable();
            bool hasResult = false;
            try
            {
                vSql += " SELECT ls.macls, dm.tencls, dm.dvt, dm.kho, ls.ngaykq ";
                vSql += " FROM current.chidinhcls ls ";
                vSql += " 	LEFT JOIN current.dmcls dm ON ls.macls = dm.macls ";
                vSql += " WHERE COALESCE(ls.xoa,0) = 0 ";
                vSql += " 	AND COALESCE(ls.noitru,0) = 1 ";
                vSql += "     AND dm.kho IN ('GB') ";
                vSql += " 	AND ls.mabn = E'" + pmabn + "' ";
                vSql += "     AND ls.maba = E'" + pmaba + "' ";
                vSql += "     AND ls.makb = E'" + pmakb + "' ";

                dt = GetTable(vSql);
                if (dt.Rows.Count > 0) hasResult = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return new Tuple<bool, DataTable>(hasResult, dt);
        }
        /// <summary>
        /// Returns the non-deleted noitru orders for the record whose ngaykcb is at or after
        /// ngayrv, with ngaykcb formatted for display.
        /// </summary>
        public Tuple<bool, DataTable> getCLS_SauRavien(string pmabn, string pmaba, string pmakb, long ngayrv) {

            pmabn = EscapeLiteral(pmabn);
            pmaba = EscapeLiteral(pmaba);
            pmakb = EscapeLiteral(pmakb);
            string vSql = "";
            DataTable dt = new DataTable();
            bool hasResult = false;
            try
            {
                // The output ngaykcb is text in HH24:mi dd/MM/yyyy form, so callers receive a
                // display string rather than a timestamp.
                vSql += " SELECT ls.macls, dm.tencls, dm.dvt, dm.kho, cast(to_char(ngaykcb, 'HH24:mi dd/MM/yyyy') as varchar) as ngaykcb ";
                vSql += " FROM current.chidinhcls ls ";
                vSql += " 	LEFT JOIN current.dmcls dm ON ls.macls = dm.macls ";
                vSql += " WHERE COALESCE(ls.xoa,0) = 0 ";
                vSql += " 	  AND COALESCE(ls.noitru,0) = 1 ";
                vSql += " 	  AND ls.mabn = E'" + pmabn + "' ";
                vSql += "     AND ls.maba = E'" + pmaba + "' ";
                vSql += "     AND ls.makb = E'" + pmakb + "' ";
                // ngayrv is expected as a yyyyMMddHHmm number. Formatting ngaykcb into the same
                // twelve digits makes numeric order follow time order, and an order in the same
                // minute as ngayrv counts as after it. A long needs no quoting, so it is appended
                // as-is.
                vSql += "     AND cast(to_char(ngaykcb, 'yyyyMMddHH24mi') as numeric) >= " + ngayrv;

                dt = GetTable(vSql);
                if (dt.Rows.Count > 0) hasResult = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return new Tuple<bool, DataTable>(hasResult, dt);
        }
        /// <summary>
        /// Returns drugs whose net issued quantity on or after ngayrv is still positive for the
        /// mabn/makh pair, one row per drug, name, unit and price.
        /// </summary>
        public Tuple<bool, DataTable> getThuoc_SauRavien(string pmabn, string pmaba, string pmakb, long ngayrv) {

            pmabn = EscapeLiteral(pmabn);
            pmaba = EscapeLiteral(pmaba);
            string vSql = "";
            DataTable dt = new DataTable();
            bool hasResult = false;
            try
            {
                // The outer query nets issued minus returned per drug, unit and price. A drug sold
                // at two prices therefore gives two rows that are checked separately.
                vSql += "  SELECT hd.mahh, hd.tenhh, hd.dvt, hd.dongia, (sum(hd.slxuat) - sum(hd.sltra)) as soluong ";
                vSql += " FROM ( SELECT a.mahh, t.tenhh, t.dvt, a.giaban as dongia, ";
                // Rows whose loaixn is nkt, ttt or tto count as returns and rows whose loaixn is
                // xbb count as issues; each inner row carries its sum in one column and 0.0 in the
                // other.
                vSql += "           CASE WHEN a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto' THEN sum(a.soluong) ELSE 0.0 END as sltra, ";
                vSql += "           CASE WHEN a.loaixn = 'xbb' THEN sum(a.soluong) ELSE 0.0 END as slxuat ";
                vSql += "       FROM current.pshdxn a ";
                vSql += "          LEFT JOIN current.dmthuoc t ON a.mahh = t.mahh ";
                vSql += "       WHERE mabn = E'" + pmabn + "' ";
                vSql += "            AND makh = E'" + pmaba + "' ";
                vSql += "            AND a.noitru = 1 ";
                vSql += "            AND (a.loaixn = 'xbb' OR a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto') ";
                vSql += "            AND a.xoa = 0 ";
                vSql += "            AND cast(to_char(a.giolap, 'yyyyMMddHH24mi') as numeric) >= " + ngayrv;
                // Grouping also by loaixn and kyhieu keeps the issue and return totals in separate
                // inner rows before the outer query adds them up.
                vSql += "       group by a.mahh, t.tenhh, t.dvt, a.giaban, a.loaixn, a.kyhieu ";
                vSql += "       ) hd ";
                vSql += " GROUP BY hd.mahh,hd.tenhh, hd.dvt, hd.dongia ";
                // Only positive net quantities survive. For example, issues of 10 against returns
                // of 3 and 2 leave 5 and are kept, while 10 against 10 leaves 0 and is dropped.
                vSql += " HAVING(sum(hd.slxuat) - sum(hd.sltra)) > 0 ";

                dt = GetTable(vSql);
                if (dt.Rows.Count > 0) hasResult = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return new Tuple<bool, DataTable>(hasResult, dt);
        }
    }
}
