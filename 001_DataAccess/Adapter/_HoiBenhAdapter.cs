/*
 * Reads and saves several kinds of per-admission records in PostgreSQL, each keyed by a patient
 * code mabn and an admission code maba, using the connection and query helpers inherited from
 * PgFunctions. Read methods build SELECT text with values quoted through EscapeSql and left-join
 * staff and lookup tables to add display text. They return one row as a Hashtable through
 * GetOneRow or many rows as a DataTable through GetTable. Each Insert_ method is a save entry
 * point: it asks CheckExist whether a row with the same mabn and maba exists, then calls the
 * matching AddNew_ or UpdateExist_ method, which run parameterized Npgsql commands. Two record
 * kinds keep child rows that are deleted and re-inserted from a DataTable on each save. Most
 * inserts stamp the month and year given to the constructor into thangkt and namkt, and the write
 * methods report failures through MsgBoxAdv.Error instead of throwing.
 */
using System;
using System.Collections;
using System.Data;
using Npgsql;
using LibraryApp;
using DataAccess.Adapter;
using System.Windows.Forms;


namespace DataAccess.Adapter
{
	/// <summary>
	/// Inherits bsConn, GetOneRow and GetTable from PgFunctions. Every command and query in this
	/// class runs on bsConn, and no method here opens or closes it, so it must already be usable
	/// when any method is called.
	/// </summary>
	public class _HoiBenhAdapter : PgFunctions
	{
		/// <summary>
		/// Source of every table name used in this class. Names are concatenated straight into the
		/// SQL text rather than bound as parameters; only values go through EscapeSql or Npgsql
		/// parameters.
		/// </summary>
		private clsTableName oTableName  = new clsTableName();
		private CheckLoginAdapter  oCheckLogIn    = new CheckLoginAdapter();

		private string strThangLV = "";
		/// <summary>
		/// Month passed to the constructor, kept exactly as given, spaces included. The AddNew
		/// methods that fill thangkt write this value, so all inserts made through one instance
		/// carry the same month.
		/// </summary>
		private string strThang = "";
		/// <summary>
		/// Year passed to the constructor, kept untrimmed. It is written into namkt by the same
		/// inserts that write thangkt.
		/// </summary>
		private string strNam = "";
		private string strMaKhoa = "";
		private string strTenMay = "";
		private string strTaiKhoan = "";

		/// <summary>
		/// Binds the adapter to the shared connection and fixes the reporting period for the
		/// lifetime of the instance. To stamp a different month or year on inserts, build a new
		/// adapter. pThang and pNam must not be null, because Trim is called on both.
		/// </summary>
		public _HoiBenhAdapter(string pThang, string pNam, string pMaKhoa, string pTaiKhoan,string pTenMay)
		{
			// Takes the connection object that ClsConnection.conn holds at construction time.
			// Every NpgsqlCommand below is created on bsConn.
			bsConn = LibraryApp.ClsConnection.conn;
			this.strThang = pThang;
			this.strNam = pNam;
			// Month and year are trimmed and joined with a slash. Example: pThang "07 " and pNam "
			// 19" give "07/19", while strThang and strNam keep their spaces.
			this.strThangLV = pThang.Trim() +"/"+ pNam.Trim();
			this.strTenMay = pTenMay;
			this.strMaKhoa = pMaKhoa;
			this.strTaiKhoan = pTaiKhoan;
		}

		/// <summary>
		/// Prepares a value to sit between single quotes in SQL text by doubling each quote
		/// character. For example, a'b becomes a''b, which the server reads back as the literal
		/// a'b. A null value is turned into an empty string first, so Replace is never called on
		/// null.
		/// </summary>
		private static string EscapeSql(string pValue)
		{
			return (pValue ?? "").Replace("'", "''");
		}


		#region Function GetList Data

		/// <summary>
		/// Returns the one record for the admission given by pMaBN and pMaBA, plus the staff
		/// member's full name under the alias tennv. The staff join is a left outer join, so a
		/// record whose manv has no staff row still comes back, with tennv null. Only mabn and maba
		/// filter the rows.
		/// </summary>
		public Hashtable GetHBTSBenh(string pMaBN, string pMaBA, string pMaHSBA)
		{
			string strSQL = "";
			string table = oTableName.tbl_c_hbtsbenh;
			string tblnv = oTableName.tbl_dmnhanvien;

			// The || operator in PostgreSQL yields null if either operand is null, so a staff row
			// missing holot or ten gives a null tennv. The WHERE columns mabn and maba are
			// unqualified, so they must stay unique among the joined tables' columns.
			strSQL = " select hb.*, nv.holot ||' '|| nv.ten as tennv from " + table + " hb " +
				" left outer join " + tblnv + " nv on hb.manv = nv.manv " +
				" where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";
			// GetOneRow returns a Hashtable. CheckExist reads Count on the same kind of result to
			// decide whether anything matched.
			return GetOneRow(strSQL);
		}
		/// <summary>
		/// Lists every record the patient has across all admissions. It marks the row whose maba
		/// equals pMaBA with hientai 1 and every other row with 0, so a history view can pick out
		/// the current admission.
		/// </summary>
		public DataTable GetLichSuHoiBenh(string pMaBN, string pMaBA)
		{
			string strSQL = "";
			string table = oTableName.tbl_c_hbtsbenh;
			string tblnv = oTableName.tbl_dmnhanvien;

			// pMaBA appears only inside the CASE, not in WHERE, so it flags a row without
			// narrowing the result. If no record has that maba, every row carries 0. Rows are
			// sorted by maba descending.
			strSQL = " select hb.*, nv.holot ||' '|| nv.ten as tennv, " +
					 "     CASE WHEN  hb.maba = '"+EscapeSql(pMaBA)+"' THEN 1 ELSE 0 END as hientai " +
					 " from " + table + " hb " +
					 " left outer join " + tblnv + " nv on hb.manv = nv.manv " +
					 " where mabn = '" + EscapeSql(pMaBN) + "' order by hb.maba desc";
			return GetTable(strSQL);
		}

		/// <summary>
		/// Fetches one record and resolves four coded columns, tienthai, ttkhisinh, nuoiduong and
		/// chamsoc, into the diengiai text of their lookup tables, aliased with a dg suffix. All
		/// joins are left outer joins, so a code missing from its lookup gives null text instead of
		/// dropping the record.
		/// </summary>
		public Hashtable GetHBQTSinhTruong(string pMaBN, string pMaBA, string pMaHSBA)
		{
			string strSQL = "";
			string table = oTableName.tbl_c_hbqtsinhtruong;
			string tblnv = oTableName.tbl_dmnhanvien;
			string tbltienthai = oTableName.tbl_dmtienthai;
			string tbltssk = oTableName.tbl_dmttkhisinh;
			string tblnd = oTableName.tbl_dmnuoiduong;
			string tblcs = oTableName.tbl_dmchamsoc;
			string tbltc = oTableName.tbl_dmtiemchung;
			// Each lookup is joined on a column of the same name in hb and the lookup table, for
			// example hb.tienthai = tt.tienthai. Renaming a coded column in either table breaks
			// that join.
			strSQL = " select hb.*, nv.holot ||' '|| nv.ten as tennv, tt.diengiai as tienthaidg,  " +
					 " ks.diengiai as ttkhisinhdg, nd.diengiai as nuoiduongdg, cs.diengiai as chamsocdg " +
					 " from " + table + " hb " +
					 " left outer join " + tblnv + " nv on hb.manv = nv.manv " +
					 " left outer join " + tbltienthai + " tt on hb.tienthai = tt.tienthai " +
					 " left outer join " + tbltssk + " ks on hb.ttkhisinh = ks.ttkhisinh " +
					 " left outer join " + tblnd + " nd on hb.nuoiduong = nd.nuoiduong " +
					 " left outer join " + tblcs + " cs on hb.chamsoc = cs.chamsoc " +
					 " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";
			return GetOneRow(strSQL);
		}

		/// <summary>
		/// History version of GetHBQTSinhTruong. It uses the same joins and dg columns for every
		/// admission of the patient, plus the hientai flag, which is 1 only for pMaBA.
		/// </summary>
		public DataTable GetLichSuHBQTSinhTruong(string pMaBN, string pMaBA)
		{
			string strSQL = "";
			string table = oTableName.tbl_c_hbqtsinhtruong;
			string tblnv = oTableName.tbl_dmnhanvien;
			string tbltienthai = oTableName.tbl_dmtienthai;
			string tbltssk = oTableName.tbl_dmttkhisinh;
			string tblnd = oTableName.tbl_dmnuoiduong;
			string tblcs = oTableName.tbl_dmchamsoc;
			string tbltc = oTableName.tbl_dmtiemchung;
			// The query has no ORDER BY, so row order is whatever the server returns. Callers that
			// need a stable order must sort the DataTable themselves.
			strSQL = " select hb.*, nv.holot ||' '|| nv.ten as tennv, tt.diengiai as tienthaidg, " +
					 "     ks.diengiai as ttkhisinhdg, nd.diengiai as nuoiduongdg, cs.diengiai as chamsocdg, " +
					 "     CASE WHEN  hb.maba = '" + EscapeSql(pMaBA) + "' THEN 1 ELSE 0 END as hientai " +
					 " from " + table + " hb " +
					 " left outer join " + tblnv + " nv on hb.manv = nv.manv " +
					 " left outer join " + tbltienthai + " tt on hb.tienthai = tt.tienthai " +
					 " left outer join " + tbltssk + " ks on hb.ttkhisinh = ks.ttkhisinh " +
					 " left outer join " + tblnd + " nd on hb.nuoiduong = nd.nuoiduong " +
					 " left outer join " + tblcs + " cs on hb.chamsoc = cs.chamsoc " +
					 " where mabn = '" + EscapeSql(pMaBN) + "'";
			return GetTable(strSQL);
		}

		/// <summary>
		/// Fetches one record with the staff name and resolves the tienthai code to tienthaidg,
		/// through the same lookup table GetHBQTSinhTruong uses. Both joins are left outer, so
		/// unmatched codes give null text.
		/// </summary>
		public Hashtable GetHBPhuKhoa(string pMaBN, string pMaBA, string pMaHSBA)
		{
			string strSQL = "";
			string table = oTableName.tbl_c_hbphukhoa;
			string tblnv = oTableName.tbl_dmnhanvien;
			string tbltienthai = oTableName.tbl_dmtienthai;
			strSQL = " select hb.*, nv.holot ||' '|| nv.ten as tennv, tt.diengiai as tienthaidg " +
				" from " + table + " hb " +
				" left outer join " + tblnv + " nv on hb.manv = nv.manv " +
				" left outer join " + tbltienthai + " tt on hb.tienthai = tt.tienthai " +
				" where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'"; 
			return GetOneRow(strSQL);
		}
		/// <summary>
		/// Fetches only the header record. Its child rows are read separately by GetHBTSSanKhoa,
		/// and Insert_HBSanKhoa saves header and children together.
		/// </summary>
		public Hashtable GetHBSanKhoa(string pMaBN, string pMaBA, string pMaHSBA)
		{
			string strSQL = "";
			string table = oTableName.tbl_c_hbsankhoa;
			string tblnv = oTableName.tbl_dmnhanvien;
			strSQL = " select hb.*, nv.holot ||' '|| nv.ten as tennv " +
				" from " + table + " hb " +
				" left outer join " + tblnv + " nv on hb.manv = nv.manv " +
				" where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA)+ "'";
			return GetOneRow(strSQL);
		}

		/// <summary>
		/// Returns the child rows of the admission, one per row written by AddNew_TSSanKhoa, with
		/// the method name tenpp joined from the ppde lookup. The output column names match those
		/// the DataTable overload of AddNew_TSSanKhoa reads, so a table loaded here and edited can
		/// be passed back to Insert_HBSanKhoa as pTableTS.
		/// </summary>
		public DataTable GetHBTSSanKhoa(string pMaBN, string pMaBA, string pMaHSBA)
		{
			string strSQL = "";
			string table = oTableName.tbl_c_tssankhoa;
			string tblppde = oTableName.tbl_dmppde;
			// Each numeric flag is cast to int and then to boolean, so PostgreSQL maps 0 to false
			// and any other value to true. A stored 2 arrives as true, and Convert.ToInt16 turns
			// it back into 1 when saved. dett is the opposite of dedt: false when dedt is 1,
			// otherwise true, including when dedt is null, because the comparison is then not
			// true.
			strSQL = " select lanthai, nam, (dedt :: int :: boolean) as dedt, (say :: int :: boolean) as say, " +
					 "         (hut :: int :: boolean) as hut, (nao :: int :: boolean) as nao, " +
					 "         (covac :: int :: boolean) as covac, (chuantc :: int :: boolean) as chuantc, " +
					 "         (chuatrung :: int :: boolean) as chuatrung, (thaicl :: int :: boolean) as thaicl, " +
					 "         conhs, cannang, " +
					 "         hb.ppde, p.tenpp, (taibien :: int :: boolean) as taibien " +
					 " , case when hb.dedt = 1 then false else true end as dett " +
					 " from " + table + " hb " +
					 " left outer join " + tblppde + " p on hb.ppde = p.ppde " +
					 " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";
			return GetTable(strSQL);
		}

		/// <summary>
		/// Fetches one record identified by the child's mabn and maba together with the mother's
		/// mabnme and mabame. The staff join uses mabs rather than manv, and its name is aliased
		/// tenbs, which keeps it apart from the tennv column the record stores itself. cachde is
		/// resolved against the same ppde lookup used for child rows in GetHBTSSanKhoa, giving
		/// cachdedg.
		/// </summary>
		public Hashtable GetHBTreSoSinh(string pMaBN, string pMaBA, string pMaBNMe, string pMaBAMe, string pMaHSBA)
		{
			string strSQL = "";
			string tblnv = oTableName.tbl_dmnhanvien;
			string table = oTableName.tbl_c_hbtresosinh;
			string tbltt = oTableName.tbl_dmtinhtrangkh;
			string tblcd = oTableName.tbl_dmppde;

			// tinhtrangdg comes from the tinhtrang lookup. All three joins are left outer, so
			// missing codes give null text and never remove the record.
			strSQL = " select hb.*, nv.holot ||' '|| nv.ten as tenbs , tt.diengiai as tinhtrangdg, cd.tenpp as cachdedg " +
				" from " + table + " hb " +
				" left outer join " + tblnv + " nv on hb.mabs = nv.manv " +
				" left outer join " + tbltt + " tt on hb.tinhtrang = tt.tinhtrang " +
				" left outer join " + tblcd + " cd on hb.cachde = cd.ppde " +
				" where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "' " +
				"     and mabnme = '" + EscapeSql(pMaBNMe) + "' and mabame = '" + EscapeSql(pMaBAMe) + "'";
			return GetOneRow(strSQL);
		}

		/// <summary>
		/// Reads by the same four keys as GetHBTreSoSinh and adds tenpp from the method lookup on
		/// mapp. Insert_HBHoiSinh writes one row per mapp under these keys.
		/// </summary>
		public Hashtable GetHBHoiSinh(string pMaBN, string pMaBA, string pMaBNMe, string pMaBAMe, string pMaHSBA)
		{
			string strSQL = "";
			string table = oTableName.tbl_c_hbhoisinh;
			string tblpp = oTableName.tbl_dmpphoisinh;
			strSQL = " select hb.*, pp.tenpp " +
				" from " + table + " hb " +
				" left outer join " + tblpp + " pp on hb.mapp = pp.mapp " +
				" where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "' " +
				"     and mabnme = '" + EscapeSql(pMaBNMe) + "' and mabame = '" + EscapeSql(pMaBAMe) + "'";
			return GetOneRow(strSQL);
		}

		/// <summary>
		/// Fetches one record with the staff name tennv from the table that Insert_HBCNSinhHoat
		/// writes. The filter is mabn and maba only.
		/// </summary>
		public Hashtable GetHBCNSinhHoat(string pMaBN, string pMaBA, string pMaHSBA)
		{
			string strSQL = "";
			string tblnv = oTableName.tbl_dmnhanvien;
			string table = oTableName.tbl_c_hbcnsinhhoat;
			strSQL = " select hb.*, nv.holot ||' '|| nv.ten as tennv " +
				" from " + table + " hb " +
				" left outer join " + tblnv + " nv on hb.manv = nv.manv " +
				" where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";
			return GetOneRow(strSQL);
		}
		#endregion Function GetList Data

		#region INSERT, UPDATE, DELETE
		/// <summary>
		/// kiem tra thong tin da ton tai
		/// </summary>
		public bool CheckExist(string pTable, string pMaBN, string pMABA, string pMaHSBA)
		{
			// Chooses the insert-or-update branch for every Insert_ method: it returns true when
			// any row of pTable has the given maba and mabn. pTable is concatenated into the SQL
			// as is, so callers pass names from clsTableName. Exceptions from GetOneRow are not
			// caught here and reach the Insert_ caller.
			Hashtable htb = null;
			string strSQL = " select * from " + pTable + " tb " +   
				" where tb.maba = '" + EscapeSql(pMABA) + "' and  tb.mabn = '" + EscapeSql(pMaBN) + "'"; 
			htb = GetOneRow(strSQL);
			// A Count above zero means at least one match, so duplicate rows under the same keys
			// still answer true.
			if (htb.Count > 0)
				return true;
			else
				return false;
		}
		public bool CheckExist(string pTable, string pMaBN, string pMABA, string pMaHSBA, string pMaPP)
		{
			// The same check, narrowed by mapp. It suits tables such as the one Insert_HBHoiSinh
			// fills, where several rows share mabn and maba and differ only by mapp.
			Hashtable htb = null;
			string strSQL = " select * from " + pTable + " tb " +
				" where tb.maba = '" + EscapeSql(pMABA) + "' and  tb.mabn = '" + EscapeSql(pMaBN) + "' and mapp = '" + EscapeSql(pMaPP) + "'";
			htb = GetOneRow(strSQL);
			if (htb.Count > 0)
				return true;
			else
				return false;
		}
        /// <summary>
        /// Add New hoi benh tien su benh
        /// </summary>
        public void Insert_HBTSBenh(string pMaBN, string pMaKB, string pMaBA, string pLyDoVV, int pNgayBenh, string pQTBenhLy, string pTSBanThan,
            int pDiUng, int pMaTuy, int pRuouBia, int pThuocLa, int pThuocLao, int pKhac, string PTSGiaDinh, string pMaNV, DateTime pNgayBA, string pMaHSBA,
            string pLuuHanh, string pNoiCT, DateTime pThoiGian, string pMoiSinh, string pGhiChu)
        {
            // Existence is decided on mabn and maba only, but UpdateExist_HBTSBenh also matches
            // makb. The update therefore changes the stored row only when pMaKB equals its makb;
            // otherwise it matches no row, and since the affected-row count is not read, nothing
            // is reported.
            string table = oTableName.tbl_c_hbtsbenh;
            if (CheckExist(table, pMaBN, pMaBA, pMaHSBA) == false)
                AddNew_HBTSBenh(pMaBN, pMaKB, pMaBA, pLyDoVV, pNgayBenh, pQTBenhLy, pTSBanThan, pDiUng,
                    pMaTuy, pRuouBia, pThuocLa, pThuocLao, pKhac, PTSGiaDinh, pMaNV, pNgayBA, pMaHSBA,
                    pLuuHanh, pNoiCT, pThoiGian, pMoiSinh, pGhiChu);
            else
                UpdateExist_HBTSBenh(pMaBN, pMaKB, pMaBA, pLyDoVV, pNgayBenh, pQTBenhLy, pTSBanThan, pDiUng,
                    pMaTuy, pRuouBia, pThuocLa, pThuocLao, pKhac, PTSGiaDinh, pMaNV, pNgayBA, pMaHSBA,
                    pLuuHanh, pNoiCT, pThoiGian, pMoiSinh, pGhiChu);
        }
        /// <summary>
        /// Inserts a new record with every value bound as a typed parameter, so text needs no
        /// escaping here. thangkt and namkt are stamped with the month and year held by this
        /// instance.
        /// </summary>
        public void AddNew_HBTSBenh(string pMaBN, string pMaKB, string pMaBA, string pLyDoVV, int pNgayBenh, string pQTBenhLy, string pTSBanThan,
            int pDiUng, int pMaTuy, int pRuouBia, int pThuocLa, int pThuocLao, int pKhac, string PTSGiaDinh, string pMaNV, DateTime pNgayBA, string pMaHSBA,
            string pLuuHanh, string pNoiCT, DateTime pThoiGian, string pMoiSinh, string pGhiChu)
        {

            string table = oTableName.tbl_c_hbtsbenh;
            try
            {
                // Placeholders are bound by name, so the order of the Parameters.Add calls below
                // need not follow the column list. Each placeholder in the text still needs a
                // parameter of the same name.
                string cmdSQL = "insert into " + table + "(mabn, makb, maba, lydovv, ngaybenh, qtbenhly, tsbanthan, dddiung, ddmatuy, " +
                    " ddruoubia, ddthuocla, ddthuoclao, ddkhac, tsgiadinh, manv, ngayba, mahsba, luuhanh, noict, thoigian, moisinh, ghichu, thangkt, namkt) " +
                    " values (:mabn, :makb, :maba, :lydovv, :ngaybenh, :qtbenhly, :tsbanthan, :dddiung, :ddmatuy, " +
                    " :ddruoubia, :ddthuocla, :ddthuoclao, :ddkhac, :tsgiadinh, :manv, :ngayba, :mahsba, :luuhanh, :noict, :thoigian, :moisinh, :ghichu, :thangkt, :namkt) ";
                NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":lydovv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLyDoVV;
                cmd.Parameters.Add(":ngaybenh", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNgayBenh;
                cmd.Parameters.Add(":qtbenhly", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pQTBenhLy;
                cmd.Parameters.Add(":tsbanthan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTSBanThan;
                cmd.Parameters.Add(":dddiung", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pDiUng;
                cmd.Parameters.Add(":ddmatuy", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pMaTuy;
                cmd.Parameters.Add(":ddruoubia", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pRuouBia;
                cmd.Parameters.Add(":ddthuocla", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pThuocLa;
                cmd.Parameters.Add(":ddthuoclao", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pThuocLao;
                cmd.Parameters.Add(":ddkhac", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pKhac;
                cmd.Parameters.Add(":tsgiadinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = PTSGiaDinh;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                // Date parameters keep only the calendar day of the DateTime, and the time of day
                // is dropped. DateTime is a value type, so these columns can never be set to NULL
                // through this method.
                cmd.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;
                cmd.Parameters.Add(":luuhanh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLuuHanh;
                cmd.Parameters.Add(":noict", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNoiCT;
                cmd.Parameters.Add(":thoigian", NpgsqlTypes.NpgsqlDbType.Date).Value = pThoiGian;
                cmd.Parameters.Add(":moisinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMoiSinh;
                cmd.Parameters.Add(":ghichu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pGhiChu;
                cmd.Parameters.Add(":thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang;
                cmd.Parameters.Add(":namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strNam;

                // Any exception raised by the insert is caught below and shown to the user. The
                // method then returns normally, so callers cannot tell success from failure by its
                // result.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }

        /// <summary>
        /// Overwrites every descriptive column and mahsba of the row matched by mabn, maba and
        /// makb. thangkt and namkt are not in the SET list, so they keep the period stamped when
        /// the row was inserted.
        /// </summary>
        public void UpdateExist_HBTSBenh(string pMaBN, string pMaKB, string pMaBA, string pLyDoVV, int pNgayBenh, string pQTBenhLy, string pTSBanThan,
            int pDiUng, int pMaTuy, int pRuouBia, int pThuocLa, int pThuocLao, int pKhac, string PTSGiaDinh, string pMaNV, DateTime pNgayBA, string pMaHSBA,
            string pLuuHanh, string pNoiCT, DateTime pThoiGian, string pMoiSinh, string pGhiChu)
        {
            string table = oTableName.tbl_c_hbtsbenh;
            try
            {
                // makb is bound only for the WHERE clause. Changing a record's makb is not
                // possible through this statement.
                string cmdSQL = "update " + table + " set " +
                    " lydovv = :lydovv, " +
                    " ngaybenh = :ngaybenh, " +
                    " qtbenhly = :qtbenhly, tsbanthan = :tsbanthan, dddiung = :dddiung, ddmatuy = :ddmatuy,  " +
                    " ddruoubia = :ddruoubia, " +
                    " ddthuocla  = :ddthuocla, " +
                    " ddthuoclao = :ddthuoclao, ddkhac  = :ddkhac, tsgiadinh = :tsgiadinh, " +
                    " manv = :manv, " +
                    " ngayba = :ngayba, " +
                    " luuhanh = :luuhanh, " +
                    " noict = :noict, " +
                    " thoigian = :thoigian, " +
                    " moisinh = :moisinh, " +
                    " ghichu = :ghichu, " +
                    " mahsba =:mahsba where mabn = :mabn AND maba = :maba and makb = :makb ";
                NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":lydovv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLyDoVV;
                cmd.Parameters.Add(":ngaybenh", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNgayBenh;
                cmd.Parameters.Add(":qtbenhly", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pQTBenhLy;
                cmd.Parameters.Add(":tsbanthan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTSBanThan;
                cmd.Parameters.Add(":dddiung", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pDiUng;
                cmd.Parameters.Add(":ddmatuy", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pMaTuy;
                cmd.Parameters.Add(":ddruoubia", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pRuouBia;
                cmd.Parameters.Add(":ddthuocla", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pThuocLa;
                cmd.Parameters.Add(":ddthuoclao", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pThuocLao;
                cmd.Parameters.Add(":ddkhac", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pKhac;
                cmd.Parameters.Add(":tsgiadinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = PTSGiaDinh;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;
                cmd.Parameters.Add(":luuhanh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLuuHanh;
                cmd.Parameters.Add(":noict", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNoiCT;
                cmd.Parameters.Add(":thoigian", NpgsqlTypes.NpgsqlDbType.Date).Value = pThoiGian;
                cmd.Parameters.Add(":moisinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMoiSinh;
                cmd.Parameters.Add(":ghichu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pGhiChu;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }

        /// <summary>
        /// Save entry point for the record of tbl_c_hbqtsinhtruong. It branches on CheckExist like
        /// Insert_HBTSBenh and passes p1 to p7 through so the callee can build the tiemchung text.
        /// </summary>
        public void Insert_HBQTSinhTruong(string pMaBN, string pMaKB, string pMaBA, string pLyDoVV, int pNgayBenh, string pQTBenhLy, string pTSBanThan, string pTSGiaDinh,
            int pTTCon, string pTienThai, string TTKhiSinh, int pCanNangLS, int DiTatLS, string pMaICDDT, string pKQCDoanDT, string pTinhThan
            , string pVanDong, string pBenhKhac, string pNuoiDuong, int pCaiSua, string pChamSoc, string pTiemChung, int p1, int p2, int p3, int p4, int p5, int p6, int p7,
			string pBenhDTC, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string table = oTableName.tbl_c_hbqtsinhtruong;
            if (CheckExist(table, pMaBN, pMaBA, pMaHSBA) == false)
                AddNew_HBQTSinhTruong(pMaBN, pMaKB, pMaBA, pLyDoVV, pNgayBenh, pQTBenhLy, pTSBanThan, pTSGiaDinh, pTTCon, pTienThai,
                    TTKhiSinh, pCanNangLS, DiTatLS, pMaICDDT, pKQCDoanDT, pTinhThan, pVanDong, pBenhKhac, pNuoiDuong, pCaiSua, pChamSoc, pTiemChung,
                    p1, p2, p3, p4, p5, p6, p7, pBenhDTC, pMaNV, pNgayBA, pMaHSBA);
            else
                UpdateExist_HBQTSinhTruong(pMaBN, pMaKB, pMaBA, pLyDoVV, pNgayBenh, pQTBenhLy, pTSBanThan, pTSGiaDinh, pTTCon, pTienThai, TTKhiSinh,
                    pCanNangLS, DiTatLS, pMaICDDT, pKQCDoanDT, pTinhThan, pVanDong, pBenhKhac, pNuoiDuong, pCaiSua, pChamSoc, pTiemChung,
                   p1, p2, p3,p4, p5, p6, p7, pBenhDTC, pMaNV, pNgayBA, pMaHSBA);
        }
        /// <summary>
        /// Inserts the record and stamps thangkt and namkt from the constructor values. The
        /// tiemchung column is filled from p1 to p7, not from a single text argument.
        /// </summary>
        public void AddNew_HBQTSinhTruong(string pMaBN, string pMaKB, string pMaBA, string pLyDoVV, int pNgayBenh, string pQTBenhLy, string pTSBanThan, string pTSGiaDinh,
            int pTTCon, string pTienThai, string pTTKhiSinh, int pCanNangLS, int pDiTatLS, string pMaICDDT, string pKQCDoanDT, string pTinhThan,
            string pVanDong, string pBenhKhac, string pNuoiDuong, int pCaiSua, string pChamSoc, string pTiemChung, int p1, int p2, int p3,
            int p4, int p5, int p6, int p7, string pBenhDTC, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string table = oTableName.tbl_c_hbqtsinhtruong;
            // Each of p1 to p7 is padded on the left with zeros to two characters, and the results
            // are joined by slashes. Example: 1, 0, 12, 3, 0, 0, 5 becomes 01/00/12/03/00/00/05.
            // PadLeft never cuts, so 123 stays 123 and the text grows longer. -1 is already two
            // characters and stays -1.
            string strTiemChung = p1.ToString().PadLeft(2, '0') + "/"
                + p2.ToString().PadLeft(2, '0') + "/"
                + p3.ToString().PadLeft(2, '0') + "/"
                + p4.ToString().PadLeft(2, '0') + "/"
                + p5.ToString().PadLeft(2, '0') + "/"
                + p6.ToString().PadLeft(2, '0') + "/"
                + p7.ToString().PadLeft(2, '0');
            try
            {
                string cmdSQL = "insert into " + table + "(mabn, makb, maba, lydovv, ngaybenh, qtbenhly, tsbanthan, tsgiadinh, ttcon, tienthai," +
                    " ttkhisinh, cannangls, ditatls, maicddt, kqcdoandt, tinhthan" +
                    ", vandong, benhkhac, nuoiduong, caisua, chamsoc, tiemchung, benhdtc" +
                    ", manv, ngayba, mahsba, thangkt, namkt) " +
                    " values (:mabn, :makb, :maba, :lydovv, :ngaybenh, :qtbenhly, :tsbanthan, :tsgiadinh, :ttcon, :tienthai, " +
                    " :ttkhisinh, :cannangls, :ditatls, :maicddt, :kqcdoandt, :tinhthan " +
                    ", :vandong, :benhkhac, :nuoiduong, :caisua, :chamsoc, :tiemchung, :benhdtc " +
                    ", :manv, :ngayba, :mahsba, :thangkt, :namkt) ";
                NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":lydovv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLyDoVV;
                cmd.Parameters.Add(":ngaybenh", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNgayBenh;
                cmd.Parameters.Add(":qtbenhly", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pQTBenhLy;
                cmd.Parameters.Add(":tsbanthan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTSBanThan;
                cmd.Parameters.Add(":tsgiadinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTSGiaDinh;
                cmd.Parameters.Add(":ttcon", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTTCon;
                cmd.Parameters.Add(":tienthai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTienThai;
                cmd.Parameters.Add(":ttkhisinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTTKhiSinh;
                cmd.Parameters.Add(":cannangls", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pCanNangLS;
                cmd.Parameters.Add(":ditatls", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pDiTatLS;
                cmd.Parameters.Add(":maicddt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICDDT;
                cmd.Parameters.Add(":kqcdoandt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKQCDoanDT;
                cmd.Parameters.Add(":tinhthan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTinhThan;
                cmd.Parameters.Add(":vandong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pVanDong;
                cmd.Parameters.Add(":benhkhac", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBenhKhac;
                cmd.Parameters.Add(":nuoiduong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNuoiDuong;
                cmd.Parameters.Add(":caisua", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pCaiSua;
                cmd.Parameters.Add(":chamsoc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pChamSoc;
                cmd.Parameters.Add(":tiemchung", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strTiemChung;
                cmd.Parameters.Add(":benhdtc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBenhDTC;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;
                cmd.Parameters.Add(":thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang;
                cmd.Parameters.Add(":namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strNam;


                // Any failure of the insert is reported through the catch below, and the method
                // returns normally.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }

        /// <summary>
        /// Rebuilds tiemchung from p1 to p7 exactly as AddNew_HBQTSinhTruong does, then writes it
        /// with all other descriptive columns. The two builders must stay identical, or a record's
        /// text would change form between its first save and later saves.
        /// </summary>
        public void UpdateExist_HBQTSinhTruong(string pMaBN, string pMaKB, string pMaBA, string pLyDoVV, int pNgayBenh, string pQTBenhLy, string pTSBanThan, string pTSGiaDinh,
            int pTTCon, string pTienThai, string pTTKhiSinh, int pCanNangLS, int pDiTatLS, string pMaICDDT, string pKQCDoanDT, string pTinhThan,
            string pVanDong, string pBenhKhac, string pNuoiDuong, int pCaiSua, string pChamSoc, string pTiemChung, int p1, int p2, int p3,
            int p4, int p5, int p6, int p7, string pBenhDTC, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string table = oTableName.tbl_c_hbqtsinhtruong;
            string strTiemChung = p1.ToString().PadLeft(2, '0') + "/"
                + p2.ToString().PadLeft(2, '0') + "/"
                + p3.ToString().PadLeft(2, '0') + "/"
                + p4.ToString().PadLeft(2, '0') + "/"
                + p5.ToString().PadLeft(2, '0') + "/"
                + p6.ToString().PadLeft(2, '0') + "/"
                + p7.ToString().PadLeft(2, '0');
            try
            {
                // The row is chosen by mabn, maba and makb, and mahsba is rewritten from the
                // argument. thangkt and namkt are left untouched.
                string cmdSQL = "update " + table + " set " +
                    " lydovv = :lydovv, " +
                    " ngaybenh = :ngaybenh, " +
                    " qtbenhly = :qtbenhly, tsbanthan = :tsbanthan, tsgiadinh = :tsgiadinh, " +
                    " ttcon = :ttcon, " +
                    " tienthai = :tienthai, " +
                    " ttkhisinh = :ttkhisinh, " +
                    " cannangls = :cannangls, " +
                    " ditatls = :ditatls, " +
                    " maicddt = :maicddt, " +
                    " kqcdoandt = :kqcdoandt, " +
                    " tinhthan = :tinhthan, " +
                    " vandong = :vandong, " +
                    " benhkhac = :benhkhac, " +
                    " nuoiduong = :nuoiduong, " +
                    " caisua = :caisua, " +
                    " chamsoc = :chamsoc, " +
                    " tiemchung = :tiemchung, " +
                    " benhdtc = :benhdtc, " +
                    " manv = :manv, " +
                    " ngayba = :ngayba, " +
                    " mahsba =:mahsba where mabn = :mabn AND maba = :maba and makb = :makb ";
                NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":lydovv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLyDoVV;
                cmd.Parameters.Add(":ngaybenh", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNgayBenh;
                cmd.Parameters.Add(":qtbenhly", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pQTBenhLy;
                cmd.Parameters.Add(":tsbanthan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTSBanThan;
                cmd.Parameters.Add(":tsgiadinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTSGiaDinh;
                cmd.Parameters.Add(":ttcon", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTTCon;
                cmd.Parameters.Add(":tienthai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTienThai;
                cmd.Parameters.Add(":ttkhisinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTTKhiSinh;
                cmd.Parameters.Add(":cannangls", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pCanNangLS;
                cmd.Parameters.Add(":ditatls", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pDiTatLS;
                cmd.Parameters.Add(":maicddt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICDDT;
                cmd.Parameters.Add(":kqcdoandt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKQCDoanDT;
                cmd.Parameters.Add(":tinhthan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTinhThan;
                cmd.Parameters.Add(":vandong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pVanDong;
                cmd.Parameters.Add(":benhkhac", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBenhKhac;
                cmd.Parameters.Add(":nuoiduong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNuoiDuong;
                cmd.Parameters.Add(":caisua", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pCaiSua;
                cmd.Parameters.Add(":chamsoc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pChamSoc;
                cmd.Parameters.Add(":tiemchung", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strTiemChung;
                cmd.Parameters.Add(":benhdtc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBenhDTC;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }
        /// <summary>
        /// The update this method can call matches on mahsba as well as mabn, maba and makb. A row
        /// found by CheckExist is therefore changed only when pMaKB and pMaHSBA both equal the
        /// stored values.
        /// </summary>
        public void Insert_HBPhuKhoa(string pMaBN, string pMaKB, string pMaBA, string pLyDoVV, int pNgayBenh,
            string pQTBenhLy, string pTSBanThan, string pTSGiaDinh,int pTuoi, string pTCKinh, int pChuKy, int pSoNgay, string pLuongKinh, DateTime pNgayCuoi, int pDauBung, int pThoiDiem, DateTime pNgayLGD,
            int pTuoiLGD, DateTime pNgayHK, int pTuoiHK, string pBenhDDT, string pTienThai, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string table = oTableName.tbl_c_hbphukhoa;
            if (CheckExist(table, pMaBN, pMaBA, pMaHSBA) == false)
                AddNew_HBPhuKhoa(pMaBN, pMaKB, pMaBA, pLyDoVV, pNgayBenh, pQTBenhLy, pTSBanThan, pTSGiaDinh, pTuoi, pTCKinh, pChuKy,
                    pSoNgay, pLuongKinh, pNgayCuoi, pDauBung, pThoiDiem, pNgayLGD, pTuoiLGD, pNgayHK, pTuoiHK, pBenhDDT, pTienThai, 
                    pMaNV, pNgayBA, pMaHSBA);
            else
                UpdateExist_HBPhuKhoa(pMaBN, pMaKB, pMaBA, pLyDoVV, pNgayBenh, pQTBenhLy, pTSBanThan, pTSGiaDinh, pTuoi, pTCKinh, pChuKy,
                    pSoNgay, pLuongKinh, pNgayCuoi, pDauBung, pThoiDiem, pNgayLGD, pTuoiLGD, pNgayHK, pTuoiHK, pBenhDDT, pTienThai, 
                    pMaNV, pNgayBA, pMaHSBA);
        }
        /// <summary>
        /// Unlike most inserts in this class, this one writes no thangkt or namkt. Those columns
        /// get whatever the table gives rows that omit them.
        /// </summary>
        public void AddNew_HBPhuKhoa(string pMaBN, string pMaKB, string pMaBA, string pLyDoVV, int pNgayBenh,
            string pQTBenhLy, string pTSBanThan, string pTSGiaDinh,int pTuoi, string pTCKinh, int pChuKy, int pSoNgay, string pLuongKinh, DateTime pNgayCuoi, int pDauBung, int pThoiDiem, DateTime pNgayLGD,
            int pTuoiLGD, DateTime pNgayHK, int pTuoiHK, string pBenhDDT, string pTienThai, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string table = oTableName.tbl_c_hbphukhoa;
            try
            {
                string cmdSQL = "insert into " + table + "(mabn, makb, maba, lydovv, ngaybenh, qtbenhly, tsbanthan" +
                    ", tsgiadinh, tuoi, tckinh, chuky, songay" +
                    ", luongkinh, ngaycuoi, daubung, thoidiem, ngaylgd" +
                    ", tuoilgd, ngayhk, tuoihk, benhddt, tienthai" +
                    ", manv, ngayba, mahsba) " +
                    " values (:mabn, :makb, :maba, :lydovv, :ngaybenh, :qtbenhly, :tsbanthan" +
                    ", :tsgiadinh, :tuoi, :tckinh, :chuky, :songay" +
                    ", :luongkinh, :ngaycuoi, :daubung, :thoidiem, :ngaylgd" +
                    ", :tuoilgd, :ngayhk, :tuoihk, :benhddt, :tienthai" +
                    ", :manv, :ngayba, :mahsba) ";
                NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":lydovv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLyDoVV;
                cmd.Parameters.Add(":ngaybenh", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNgayBenh;
                cmd.Parameters.Add(":qtbenhly", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pQTBenhLy;
                cmd.Parameters.Add(":tsbanthan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTSBanThan;
                cmd.Parameters.Add(":tsgiadinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTSGiaDinh;
                cmd.Parameters.Add(":tuoi", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTuoi;
                cmd.Parameters.Add(":tckinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTCKinh;
                cmd.Parameters.Add(":chuky", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pChuKy;
                cmd.Parameters.Add(":songay", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pSoNgay;
                cmd.Parameters.Add(":luongkinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLuongKinh;
                // ngaycuoi, ngaylgd and ngayhk are bound as Date, so any time part of the DateTime
                // is dropped. As DateTime values, they can never be sent as NULL from here.
                cmd.Parameters.Add(":ngaycuoi", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayCuoi;
                cmd.Parameters.Add(":daubung", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pDauBung;
                cmd.Parameters.Add(":thoidiem", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pThoiDiem;
                cmd.Parameters.Add(":ngaylgd", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayLGD;
                cmd.Parameters.Add(":tuoilgd", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTuoiLGD;
                cmd.Parameters.Add(":ngayhk", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayHK;
                cmd.Parameters.Add(":tuoihk", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTuoiHK;
                cmd.Parameters.Add(":benhddt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBenhDDT;
                cmd.Parameters.Add(":tienthai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTienThai;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }
        /// <summary>
        /// mahsba sits in the WHERE clause here rather than in SET as in the other updates, so this
        /// update can't move a record to another mahsba. All other descriptive columns, manv and
        /// ngayba are overwritten.
        /// </summary>
        public void UpdateExist_HBPhuKhoa(string pMaBN, string pMaKB, string pMaBA, string pLyDoVV, int pNgayBenh,
            string pQTBenhLy, string pTSBanThan, string pTSGiaDinh,int pTuoi, string pTCKinh, int pChuKy, int pSoNgay, string pLuongKinh, DateTime pNgayCuoi, int pDauBung, int pThoiDiem, DateTime pNgayLGD,
            int pTuoiLGD, DateTime pNgayHK, int pTuoiHK, string pBenhDDT, string pTienThai, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string table = oTableName.tbl_c_hbphukhoa;
            try
            {
                string cmdSQL = "update " + table + " set " +
                    " lydovv = :lydovv, " +
                    " ngaybenh = :ngaybenh, " +
                    " qtbenhly = :qtbenhly, tsbanthan = :tsbanthan, tsgiadinh = :tsgiadinh, " +
                    " tuoi = :tuoi, " +
                    " tckinh = :tckinh, " +
                    " chuky = :chuky, " +
                    " songay = :songay, " +
                    " luongkinh = :luongkinh, " +
                    " ngaycuoi = :ngaycuoi, " +
                    " daubung = :daubung, thoidiem = :thoidiem, " +
                    " ngaylgd = :ngaylgd, " +
                    " tuoilgd = :tuoilgd, " +
                    " ngayhk = :ngayhk, " +
                    " tuoihk = :tuoihk, " +
                    " benhddt = :benhddt, " +
                    " tienthai = :tienthai, " +
                    " manv = :manv, " +
                    " ngayba = :ngayba " +
                    " where mabn = :mabn AND maba = :maba and makb = :makb and mahsba =:mahsba ";
                NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":lydovv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLyDoVV;
                cmd.Parameters.Add(":ngaybenh", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNgayBenh;
                cmd.Parameters.Add(":qtbenhly", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pQTBenhLy;
                cmd.Parameters.Add(":tsbanthan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTSBanThan;
                cmd.Parameters.Add(":tsgiadinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTSGiaDinh;
                cmd.Parameters.Add(":tuoi", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTuoi;
                cmd.Parameters.Add(":tckinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTCKinh;
                cmd.Parameters.Add(":chuky", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pChuKy;
                cmd.Parameters.Add(":songay", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pSoNgay;
                cmd.Parameters.Add(":luongkinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLuongKinh;
                cmd.Parameters.Add(":ngaycuoi", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayCuoi;
                cmd.Parameters.Add(":daubung", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pDauBung;
                cmd.Parameters.Add(":thoidiem", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pThoiDiem;
                cmd.Parameters.Add(":ngaylgd", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayLGD;
                cmd.Parameters.Add(":tuoilgd", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTuoiLGD;
                cmd.Parameters.Add(":ngayhk", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayHK;
                cmd.Parameters.Add(":tuoihk", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTuoiHK;
                cmd.Parameters.Add(":benhddt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBenhDDT;
                cmd.Parameters.Add(":tienthai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTienThai;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }

        /// <summary>
        /// Saves a header record and its child rows from pTableTS together. For a new record, the
        /// header is inserted first, then one child row per DataTable row. For an existing record,
        /// all child rows are deleted, the table's rows are inserted, and then the header is
        /// updated, so the children end up matching pTableTS when every step succeeds.
        /// </summary>
        public void Insert_HBSanKhoa(string pMaBN, string pMaKB, string pMaBA, string pLyDoVV, int pNgayBenh, string pTSBanThan, string pTSGiaDinh,
            DateTime pNgayBDK, DateTime pNgayKTK, int pTuoiThai, string pNoiKT, int pTiemPUV, int pSoLanTiem, DateTime pNgayCD,
            string pDauHieu, string pChuyenBien, DateTime pNamCK, int pTuoi, string pTCKinh, int pChuKy, int pSoNgay, string pLuongKinh,
            DateTime pNgayLGD, int pTuoiLGD, 
            string pBenhDDT, string pMaNV, DateTime pNgayBA, string pMaHSBA, System.Data.DataTable pTableTS)
        {
            string table = oTableName.tbl_c_hbsankhoa;
            if (CheckExist(table, pMaBN, pMaBA, pMaHSBA) == false)
            {
                AddNew_HBSanKhoa(pMaBN, pMaKB, pMaBA, pLyDoVV, pNgayBenh, pTSBanThan, pTSGiaDinh, pNgayBDK, pNgayKTK, pTuoiThai,
                    pNoiKT, pTiemPUV, pSoLanTiem, pNgayCD, pDauHieu, pChuyenBien, pNamCK, pTuoi, pTCKinh, pChuKy,
                    pSoNgay, pLuongKinh, pNgayLGD, pTuoiLGD, pBenhDDT, pMaNV, pNgayBA, pMaHSBA);
                // An empty pTableTS leaves the new header with no child rows.
                AddNew_TSSanKhoa(pMaBN, pMaKB, pMaBA, pTableTS);
            }
            else
            {
                // Each step catches and reports its own exceptions, so a failing delete does not
                // stop the re-insert that follows. The delete filters on makb too, so child rows
                // stored under another makb are kept alongside the new ones.
                Delete_TSSanKhoa(pMaBN, pMaKB, pMaBA);            
                AddNew_TSSanKhoa(pMaBN, pMaKB, pMaBA, pTableTS);
                // The header update runs last and does not depend on whether the child steps
                // succeeded.
                UpdateExist_HBSanKhoa(pMaBN, pMaKB, pMaBA, pLyDoVV, pNgayBenh, pTSBanThan, pTSGiaDinh, pNgayBDK, pNgayKTK, pTuoiThai,
                    pNoiKT, pTiemPUV, pSoLanTiem, pNgayCD, pDauHieu, pChuyenBien, pNamCK, pTuoi, pTCKinh, pChuKy,
                    pSoNgay, pLuongKinh, pNgayLGD, pTuoiLGD, pBenhDDT, pMaNV, pNgayBA, pMaHSBA);
            }
        }
        /// <summary>
        /// Inserts the header record and stamps thangkt and namkt from the constructor values.
        /// Child rows are written separately by AddNew_TSSanKhoa.
        /// </summary>
        public void AddNew_HBSanKhoa(string pMaBN, string pMaKB, string pMaBA, string pLyDoVV, int pNgayBenh, string pTSBanThan, string pTSGiaDinh,
            DateTime pNgayBDK, DateTime pNgayKTK, int pTuoiThai, string pNoiKT, int pTiemPUV, int pSoLanTiem, DateTime pNgayCD,
            string pDauHieu, string pChuyenBien, DateTime pNamCK, int pTuoi, string pTCKinh, int pChuKy, int pSoNgay, string pLuongKinh,
            DateTime pNgayLGD, int pTuoiLGD, 
            string pBenhDDT, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string table = oTableName.tbl_c_hbsankhoa;
            try
            {
                string cmdSQL = "insert into " + table + "(mabn, makb, maba, lydovv, ngaybenh, tsbanthan, tsgiadinh, ngaybdk, ngayktk" +
                    ", tuoithai, noikt, tiempuv, solantiem, ngaycd" +
                    ", dauhieu, chuyenbien, namck, tuoi, tckinh, chuky" +
                    ", songay, luongkinh, ngaylgd, tuoilgd" +
                    ", benhddt" +
                    ", manv, ngayba, mahsba, thangkt, namkt) " +
                    " values (:mabn, :makb, :maba, :lydovv, :ngaybenh, :tsbanthan, :tsgiadinh, :ngaybdk, :ngayktk " +
                    ", :tuoithai, :noikt, :tiempuv, :solantiem, :ngaycd " +
                    ", :dauhieu, :chuyenbien, :namck, :tuoi, :tckinh, :chuky" +
                    ", :songay, :luongkinh, :ngaylgd, :tuoilgd " +
                    ", :benhddt " +
                    ", :manv, :ngayba, :mahsba, :thangkt, :namkt) ";
                NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":lydovv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLyDoVV;
                cmd.Parameters.Add(":ngaybenh", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNgayBenh;
                cmd.Parameters.Add(":tsbanthan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTSBanThan;
                cmd.Parameters.Add(":tsgiadinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTSGiaDinh;
                cmd.Parameters.Add(":ngaybdk", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBDK;
                cmd.Parameters.Add(":ngayktk", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayKTK;
                cmd.Parameters.Add(":tuoithai", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTuoiThai;
                cmd.Parameters.Add(":noikt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNoiKT;
                cmd.Parameters.Add(":tiempuv", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTiemPUV;
                cmd.Parameters.Add(":solantiem", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pSoLanTiem;
                // ngaycd is bound as Timestamp, so its time of day is kept, while ngaybdk,
                // ngayktk, namck and ngaylgd are Date and lose it.
                cmd.Parameters.Add(":ngaycd", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgayCD;
                cmd.Parameters.Add(":dauhieu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDauHieu;
                cmd.Parameters.Add(":chuyenbien", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pChuyenBien;
                cmd.Parameters.Add(":namck", NpgsqlTypes.NpgsqlDbType.Date).Value = pNamCK;
                cmd.Parameters.Add(":tuoi", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTuoi;
                cmd.Parameters.Add(":tckinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTCKinh;
                cmd.Parameters.Add(":chuky", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pChuKy;
                cmd.Parameters.Add(":songay", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pSoNgay;
                cmd.Parameters.Add(":luongkinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLuongKinh;
                cmd.Parameters.Add(":ngaylgd", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayLGD;
                cmd.Parameters.Add(":tuoilgd", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTuoiLGD;
                cmd.Parameters.Add(":benhddt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBenhDDT;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;
                cmd.Parameters.Add(":thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang;
                cmd.Parameters.Add(":namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strNam;

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }
        /// <summary>
        /// Header update keyed by mabn, maba and makb. mahsba is set from the argument, and thangkt
        /// and namkt keep the values they got at insert.
        /// </summary>
        public void UpdateExist_HBSanKhoa(string pMaBN, string pMaKB, string pMaBA, string pLyDoVV, int pNgayBenh, string pTSBanThan, string pTSGiaDinh,
            DateTime pNgayBDK, DateTime pNgayKTK, int pTuoiThai, string pNoiKT, int pTiemPUV, int pSoLanTiem, DateTime pNgayCD,
            string pDauHieu, string pChuyenBien, DateTime pNamCK, int pTuoi, string pTCKinh, int pChuKy, int pSoNgay, string pLuongKinh,
            DateTime pNgayLGD, int pTuoiLGD, 
            string pBenhDDT, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string table = oTableName.tbl_c_hbsankhoa;
            try
            {
                string cmdSQL = "update " + table + " set " +
                    " lydovv = :lydovv, " +
                    " ngaybenh = :ngaybenh, " +
                    " tsbanthan = :tsbanthan, tsgiadinh = :tsgiadinh, " +
                    " ngaybdk = :ngaybdk, " +
                    " ngayktk = :ngayktk, " +
                    " tuoithai = :tuoithai, " +
                    " noikt = :noikt, " +
                    " tiempuv = :tiempuv, " +
                    " solantiem = :solantiem, " +
                    " ngaycd = :ngaycd, " +
                    " dauhieu = :dauhieu, " +
                    " chuyenbien = :chuyenbien, " +
					" namck = :namck, " +
                    " tuoi = :tuoi, " +
                    " tckinh = :tckinh, " +
                    " chuky = :chuky, " +
                    " songay = :songay, " +
                    " luongkinh = :luongkinh, " +
                    " ngaylgd = :ngaylgd, " +
                    " tuoilgd = :tuoilgd, " +
                    " benhddt = :benhddt, " +
                    " manv = :manv, " +
                    " ngayba = :ngayba " +
                    " , mahsba =:mahsba " +
                    " where mabn = :mabn AND maba = :maba and makb = :makb ";
                NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":lydovv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLyDoVV;
                cmd.Parameters.Add(":ngaybenh", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNgayBenh;
                cmd.Parameters.Add(":tsbanthan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTSBanThan;
                cmd.Parameters.Add(":tsgiadinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTSGiaDinh;
                cmd.Parameters.Add(":ngaybdk", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBDK;
                cmd.Parameters.Add(":ngayktk", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayKTK;
                cmd.Parameters.Add(":tuoithai", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTuoiThai;
                cmd.Parameters.Add(":noikt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNoiKT;
                cmd.Parameters.Add(":tiempuv", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTiemPUV;
                cmd.Parameters.Add(":solantiem", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pSoLanTiem;
                // ngaycd again uses Timestamp, matching the insert, so a re-save keeps the same
                // precision.
                cmd.Parameters.Add(":ngaycd", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgayCD;
                cmd.Parameters.Add(":dauhieu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDauHieu;
                cmd.Parameters.Add(":chuyenbien", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pChuyenBien;
                cmd.Parameters.Add(":namck", NpgsqlTypes.NpgsqlDbType.Date).Value = pNamCK;
                cmd.Parameters.Add(":tuoi", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTuoi;
                cmd.Parameters.Add(":tckinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTCKinh;
                cmd.Parameters.Add(":chuky", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pChuKy;
                cmd.Parameters.Add(":songay", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pSoNgay;
                cmd.Parameters.Add(":luongkinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLuongKinh;
                cmd.Parameters.Add(":ngaylgd", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayLGD;
                cmd.Parameters.Add(":tuoilgd", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTuoiLGD;
                cmd.Parameters.Add(":benhddt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBenhDDT;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }

        /// <summary>
        /// Removes every child row of the admission for the given makb. If no row matches, nothing
        /// is deleted and no error is raised. Insert_HBSanKhoa calls it right before re-adding
        /// rows, so the saved set mirrors the DataTable.
        /// </summary>
        public void Delete_TSSanKhoa(string pMaBN, string pMaKB, string pMaBA)
        {
            string table = oTableName.tbl_c_tssankhoa;
            try
            {
                string cmdSQL = "delete from " + table + " where mabn = :mabn AND maba = :maba and makb = :makb ";
                NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // A failed delete is reported here with its own message, and control returns to
                // the caller, which goes on to the insert step.
                MsgBoxAdv.Error("Lỗi khi xóa dữ liệu !", ex);
            }
        }

        /// <summary>
        /// Inserts one child row per DataRow by converting its columns and calling the typed
        /// overload, in table order. The column names it reads are those GetHBTSSanKhoa returns.
        /// Extra columns such as tenpp and dett are ignored.
        /// </summary>
        public void AddNew_TSSanKhoa(string pMaBN, string pMaKB, string pMaBA, DataTable pTable)
        {
            try
            {
                // Rows includes rows marked Deleted whose deletion has not been accepted yet.
                // Reading a field of such a row throws, which ends the loop through the catch.
                foreach (DataRow dr in pTable.Rows)
                {
                    // Columns that may be empty are read through "0" plus the value: DBNull
                    // becomes "0" and parses as 0, and 3 becomes "03" and parses as 3. Flag
                    // columns are converted directly, so true and false give 1 and 0, but DBNull
                    // throws InvalidCastException. Any conversion error, such as a negative value
                    // turned into "0-1", jumps to the catch. Rows already inserted stay, and the
                    // rest are skipped.
                    AddNew_TSSanKhoa(pMaBN, pMaKB, pMaBA, Convert.ToInt16("0" + dr["lanthai"]), Convert.ToInt16("0" + dr["nam"]),
                        Convert.ToInt16(dr["dedt"]), Convert.ToInt16(dr["say"]), Convert.ToInt16(dr["hut"]), Convert.ToInt16(dr["nao"]),
                        Convert.ToInt16(dr["covac"]), Convert.ToInt16(dr["chuantc"]), Convert.ToInt16(dr["chuatrung"]), Convert.ToInt16(dr["thaicl"]),
                        Convert.ToInt16("0" + dr["conhs"]), Convert.ToDouble("0" + dr["cannang"]), Convert.ToInt16("0" + dr["ppde"]),
                        Convert.ToInt16(dr["taibien"]));
                }
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }

        /// <summary>
        /// Inserts a single child row. cannang is the only Double parameter and all other measures
        /// are Numeric; thangkt and namkt come from the constructor. Each call runs its own command
        /// with no transaction, so rows inserted before a later failure remain.
        /// </summary>
        public void AddNew_TSSanKhoa(string pMaBN, string pMaKB, string pMaBA, int pLanThai, int pNam, int pDeDT, int pSay, int pHut
            , int pNao, int pCoVac, int pChuaNTC, int pChuaTrung, int pThaiCL, int pConHS, double pCanNang, int pPPDe
            , int pTaiBien)
        {

            string table = oTableName.tbl_c_tssankhoa;
            try
            {
                string cmdSQL = "insert into " + table + "(mabn, makb, maba, lanthai, nam, dedt" +
                    ", say, hut, nao, covac, chuantc, chuatrung, thaicl, conhs" +
                    ", cannang, ppde, taibien, thangkt, namkt) " +
                    " values (:mabn, :makb, :maba, :lanthai, :nam, :dedt " +
                    ", :say, :hut, :nao, :covac, :chuantc, :chuatrung, :thaicl, :conhs " +
                    ", :cannang, :ppde, :taibien, :thangkt, :namkt) ";
                NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":lanthai", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pLanThai;
                cmd.Parameters.Add(":nam", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNam;
                cmd.Parameters.Add(":dedt", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pDeDT;
                cmd.Parameters.Add(":say", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pSay;
                cmd.Parameters.Add(":hut", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pHut;
                cmd.Parameters.Add(":nao", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNao;
                cmd.Parameters.Add(":covac", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pCoVac;
                cmd.Parameters.Add(":chuantc", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pChuaNTC;
                cmd.Parameters.Add(":chuatrung", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pChuaTrung;
                cmd.Parameters.Add(":thaicl", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pThaiCL;
                cmd.Parameters.Add(":conhs", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pConHS;
                cmd.Parameters.Add(":cannang", NpgsqlTypes.NpgsqlDbType.Double).Value = pCanNang;
                cmd.Parameters.Add(":ppde", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pPPDe;
                cmd.Parameters.Add(":taibien", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTaiBien;
                cmd.Parameters.Add(":thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang;
                cmd.Parameters.Add(":namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strNam;

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }


        /// <summary>
        /// CheckExist looks only at the child's mabn and maba, while the update also needs mabnme,
        /// mabame, makb and mahsba to match. This method takes pMaBAMe before pMaBNMe, the reverse
        /// of the order GetHBTreSoSinh uses, and forwards them in that same order.
        /// </summary>
        public void Insert_HBTreSoSinh(string pMaBN, string pMaKB, string pMaBA, string pMaBAMe, string pMaBNMe,
            string pLyDoVV, int pNgayBenh, DateTime pNgayOV, string pMauSac, int pCachDe, DateTime pNgayDe,
            string pLyDoCT, int pTinhTrang, DateTime pNgaySinh, int pApGar1, int pApGar5, int pApGar10, int pCanNang,
            string pMaNV, string pTenNV, string pChucDanh, string pDinhDuong,
            string pMaBS, DateTime pNgayBA, string pMaHSBA)
        {
            string table = oTableName.tbl_c_hbtresosinh;
            if (CheckExist(table, pMaBN, pMaBA, pMaHSBA) == false)
                AddNew_HBTreSoSinh(pMaBN, pMaKB, pMaBA, pMaBAMe, pMaBNMe, pLyDoVV, pNgayBenh, pNgayOV, pMauSac, pCachDe, pNgayDe,
                    pLyDoCT, pTinhTrang, pNgaySinh, pApGar1, pApGar5, pApGar10, pCanNang
                    , pMaNV, pTenNV, pChucDanh, pDinhDuong, pMaBS, pNgayBA, pMaHSBA);
            else
                UpdateExist_HBTreSoSinh(pMaBN, pMaKB, pMaBA, pMaBAMe, pMaBNMe, pLyDoVV, pNgayBenh, pNgayOV, pMauSac, pCachDe, pNgayDe,
                    pLyDoCT, pTinhTrang, pNgaySinh, pApGar1, pApGar5, pApGar10, pCanNang
                    , pMaNV, pTenNV, pChucDanh, pDinhDuong, pMaBS, pNgayBA, pMaHSBA);
        }
        /// <summary>
        /// Writes the record with the staff code manv, the stored tennv and chucdanh text, and a
        /// separate mabs, which GetHBTreSoSinh resolves to tenbs. No thangkt or namkt are written.
        /// </summary>
        public void AddNew_HBTreSoSinh(string pMaBN, string pMaKB, string pMaBA, string pMaBAMe, string pMaBNMe,
            string pLyDoVV, int pNgayBenh, DateTime pNgayOV, string pMauSac, int pCachDe, DateTime pNgayDe,
            string pLyDoCT, int pTinhTrang, DateTime pNgaySinh, int pApGar1, int pApGar5, int pApGar10, int pCanNang, 
            string pMaNV, string pTenNV, string pChucDanh, string pDinhDuong,
            string pMaBS, DateTime pNgayBA, string pMaHSBA)
        {
            string table = oTableName.tbl_c_hbtresosinh;
            try
            {
                string cmdSQL = "insert into " + table + "(mabn, makb, maba, mabnme, mabame, lydovv, ngaybenh, ngayov, mausac" +
                    ", cachde, ngayde, lydoct, tinhtrang, ngaysinh, apgar1, apgar5, apgar10, cannang" +
                    ", manv, tennv, chucdanh, dinhduong" +
                    ", mabs, ngayba, mahsba) " +
                    " values (:mabn, :makb, :maba, :mabnme, :mabame, :lydovv, :ngaybenh, :ngayov, :mausac" +
                    ", :cachde, :ngayde, :lydoct, :tinhtrang, :ngaysinh, :apgar1, :apgar5, :apgar10, :cannang" +
                    ", :manv, :tennv, :chucdanh, :dinhduong" +
                    ", :mabs, :ngayba, :mahsba)";
                NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":mabnme", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBNMe;
                cmd.Parameters.Add(":mabame", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBAMe;    
                cmd.Parameters.Add(":lydovv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLyDoVV;
                cmd.Parameters.Add(":ngaybenh", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNgayBenh;
                cmd.Parameters.Add(":ngayov", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayOV;
                cmd.Parameters.Add(":mausac", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMauSac;
                cmd.Parameters.Add(":cachde", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pCachDe;
                // ngayde and ngaysinh are bound as Timestamp and keep their time of day, while
                // ngayov and ngayba are Date and keep only the day.
                cmd.Parameters.Add(":ngayde", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgayDe;
                cmd.Parameters.Add(":lydoct", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLyDoCT;
                cmd.Parameters.Add(":tinhtrang", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTinhTrang;
                cmd.Parameters.Add(":ngaysinh", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgaySinh;
                cmd.Parameters.Add(":apgar1", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pApGar1;
                cmd.Parameters.Add(":apgar5", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pApGar5;
                cmd.Parameters.Add(":apgar10", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pApGar10;
                cmd.Parameters.Add(":cannang", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pCanNang;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":tennv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTenNV;
                cmd.Parameters.Add(":chucdanh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pChucDanh;
                cmd.Parameters.Add(":dinhduong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDinhDuong;
                cmd.Parameters.Add(":mabs", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBS;
                cmd.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }
        /// <summary>
        /// The row is identified by six columns, mabn, maba, mabnme, mabame, makb and mahsba, so
        /// this method can change none of them. Every column from lydovv to ngayba is overwritten.
        /// </summary>
        public void UpdateExist_HBTreSoSinh(string pMaBN, string pMaKB, string pMaBA, string pMaBAMe, string pMaBNMe,
            string pLyDoVV, int pNgayBenh, DateTime pNgayOV, string pMauSac, int pCachDe, DateTime pNgayDe,
            string pLyDoCT, int pTinhTrang, DateTime pNgaySinh, int pApGar1, int pApGar5, int pApGar10, int pCanNang,
            string pMaNV, string pTenNV, string pChucDanh, string pDinhDuong,
             string pMaBS, DateTime pNgayBA, string pMaHSBA)
        {
            string table = oTableName.tbl_c_hbtresosinh;
            try
            {
                string cmdSQL = "update " + table + " set " +
                    " lydovv = :lydovv, " +
                    " ngaybenh = :ngaybenh, " +
                    " ngayov = :ngayov," +
                    " mausac = :mausac, " +
                    " cachde = :cachde, " +
                    " ngayde = :ngayde, " +
                    " lydoct = :lydoct, " +
                    " tinhtrang = :tinhtrang, " +
                    " ngaysinh = :ngaysinh, " +
                    " apgar1 = :apgar1, " +
                    " apgar5 = :apgar5, " +
                    " apgar10 = :apgar10, " +
                    " cannang = :cannang, " +
                    " manv = :manv, " +
                    " tennv = :tennv, " +
                    " chucdanh = :chucdanh, " +
                    " dinhduong = :dinhduong, " +
                    " mabs = :mabs, " +
                    " ngayba = :ngayba " +
                    " where mabn = :mabn AND maba = :maba and " +
                    " mabnme = :mabnme AND mabame = :mabame and makb = :makb and mahsba =:mahsba ";
                NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":mabnme", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBNMe;
                cmd.Parameters.Add(":mabame", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBAMe; 
                cmd.Parameters.Add(":lydovv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLyDoVV;
                cmd.Parameters.Add(":ngaybenh", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNgayBenh;
                cmd.Parameters.Add(":ngayov", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayOV;
                cmd.Parameters.Add(":mausac", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMauSac;
                cmd.Parameters.Add(":cachde", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pCachDe;
                cmd.Parameters.Add(":ngayde", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgayDe;
                cmd.Parameters.Add(":lydoct", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLyDoCT;
                cmd.Parameters.Add(":tinhtrang", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTinhTrang;
                cmd.Parameters.Add(":ngaysinh", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgaySinh;
                cmd.Parameters.Add(":apgar1", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pApGar1;
                cmd.Parameters.Add(":apgar5", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pApGar5;
                cmd.Parameters.Add(":apgar10", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pApGar10;
                cmd.Parameters.Add(":cannang", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pCanNang;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":tennv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTenNV;
                cmd.Parameters.Add(":chucdanh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pChucDanh;
                cmd.Parameters.Add(":dinhduong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDinhDuong;
                cmd.Parameters.Add(":mabs", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBS;
                cmd.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }
        /// <summary>
        /// Replaces the record's method rows with the rows of pTableHS. If any row exists for mabn
        /// and maba, the existing rows are deleted first, then each mapp is inserted. Passing an
        /// empty table for an existing record therefore leaves it with no method rows.
        /// </summary>
        public void Insert_HBHoiSinh(string pMaBN, string pMaKB, string pMaBA, string pMaBNMe,
            string pMaBAMe, DataTable pTableHS, DateTime pNgayBA, string pMaHSBA)
        {
            string table = oTableName.tbl_c_hbhoisinh;            
            if (CheckExist(table, pMaBN, pMaBA, pMaHSBA) == false)
                AddNew_HBHoiSinh(pMaBN, pMaKB, pMaBA, pMaBNMe, pMaBAMe, pTableHS, pNgayBA, pMaHSBA);
            else
            {
                // The delete filters on mabn, maba and makb only, so rows of that admission go
                // regardless of their mabnme or mabame.
                Delete_HBHoiSinh(pMaBN,pMaKB,pMaBA, pMaHSBA);
                AddNew_HBHoiSinh(pMaBN, pMaKB, pMaBA, pMaBNMe, pMaBAMe, pTableHS, pNgayBA, pMaHSBA);
            }
        }
        /// <summary>
        /// Each DataRow supplies only its mapp column. All other values come from the arguments, so
        /// every row inserted in one call shares the same keys, ngayba and mahsba.
        /// </summary>
        public void AddNew_HBHoiSinh(string pMaBN, string pMaKB, string pMaBA, string pMaBNMe,
            string pMaBAMe, DataTable pTableHS, DateTime pNgayBA, string pMaHSBA)
        {           
            try
            {
                foreach (DataRow dr in pTableHS.Rows)
                {
                    // A DBNull mapp gives DBNull.ToString(), an empty string, and ?? covers a null
                    // reference, so such a row is still inserted with an empty mapp. A table
                    // without a mapp column throws on the first row, and the catch below reports
                    // it with nothing inserted.
                    AddNew_HBHoiSinh(pMaBN, pMaKB, pMaBA, pMaBNMe, pMaBAMe, dr["mapp"]?.ToString() ?? "", pNgayBA, pMaHSBA);
                }
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }   

        /// <summary>
        /// Inserts one method row and stamps thangkt and namkt. The DataTable overload calls it
        /// once per row, and each call catches its own failure, so one bad row does not stop the
        /// next.
        /// </summary>
        public void AddNew_HBHoiSinh(string pMaBN, string pMaKB, string pMaBA, string pMaBNMe,
            string pMaBAMe, string pMaPP, DateTime pNgayBA, string pMaHSBA)
        {
            string table = oTableName.tbl_c_hbhoisinh;
            try
            {
                string cmdSQL = "insert into " + table + "(mabn, makb, maba, mabnme, mabame, mapp, ngayba, mahsba, thangkt, namkt) " +
                    " values (:mabn, :makb, :maba, :mabnme, :mabame, :mapp, :ngayba, :mahsba, :thangkt, :namkt)";
                NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":mabnme", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBNMe;
                cmd.Parameters.Add(":mabame", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBAMe;
                cmd.Parameters.Add(":mapp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaPP;
                cmd.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;
                cmd.Parameters.Add(":thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang;
                cmd.Parameters.Add(":namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strNam;

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }

        public void Delete_HBHoiSinh(string pMaBN, string pMaKB, string pMaBA,string pMaHSBA)
        {
            string table = oTableName.tbl_c_hbhoisinh;
            try
            {
                // Removing no rows is not an error; Insert_HBHoiSinh continues to the insert
                // either way.
                string cmdSQL = "delete from " + table + " where mabn = :mabn AND maba = :maba and makb = :makb ";
                NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi khi xóa dữ liệu !", ex);
            }
        }

        /// <summary>
        /// Uses the same existence check and branch as the other Insert_ methods. The update keys
        /// on mabn, maba and makb and rewrites mahsba.
        /// </summary>
        public void Insert_HBCNSinhHoat(string pMaBN, string pMaKB, string pMaBA, int pAnUong, int pChaiToc, int pDanhRang,
            int pTam, int pMacQA, int pDiVS, int pNamNS, int pNamNN, int pDungNgoi, int pTuSanDL,
            int pKhaNangDC, int pDungCuTG, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string table = oTableName.tbl_c_hbcnsinhhoat;            
            if (CheckExist(table, pMaBN, pMaBA, pMaHSBA) == false)
                AddNew_HBCNSinhHoat(pMaBN, pMaKB, pMaBA, pAnUong, pChaiToc, pDanhRang,
                pTam, pMacQA, pDiVS, pNamNS, pNamNN, pDungNgoi, pTuSanDL,
                pKhaNangDC, pDungCuTG, pMaNV, pNgayBA, pMaHSBA);
            else
                UpdateExist_HBCNSinhHoat(pMaBN, pMaKB, pMaBA, pAnUong, pChaiToc, pDanhRang,
                pTam, pMacQA, pDiVS, pNamNS, pNamNN, pDungNgoi, pTuSanDL,
                pKhaNangDC, pDungCuTG, pMaNV, pNgayBA, pMaHSBA);
        }

        /// <summary>
        /// Stores the record's twelve scores, from anuong to dungcutg, as ints bound to Numeric,
        /// with thangkt and namkt from the constructor. No range is checked here, so any int the
        /// caller sends is stored.
        /// </summary>
        public void AddNew_HBCNSinhHoat(string pMaBN, string pMaKB, string pMaBA, int pAnUong, int pChaiToc, int pDanhRang,
            int pTam, int pMacQA, int pDiVS, int pNamNS, int pNamNN, int pDungNgoi, int pTuSanDL,
            int pKhaNangDC, int pDungCuTG, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {

            string table = oTableName.tbl_c_hbcnsinhhoat;
            try
            {
                string cmdSQL = "insert into " + table + "(mabn, makb, maba, anuong, chaitoc, danhrang" +
                    ", tam, macqa, divs, namns, namnn, dungngoi, tusandl" +
                    ", khanangdc, dungcutg" +
                    ", manv, ngayba, mahsba, thangkt, namkt) " +
                    " values (:mabn, :makb, :maba, :anuong, :chaitoc, :danhrang" +
                    ", :tam, :macqa, :divs, :namns, :namnn, :dungngoi, :tusandl" +
                    ", :khanangdc, :dungcutg" +
                    ", :manv, :ngayba, :mahsba, :thangkt, :namkt)";
                NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":anuong", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pAnUong;
                cmd.Parameters.Add(":chaitoc", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pChaiToc;
                cmd.Parameters.Add(":danhrang", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pDanhRang;
                cmd.Parameters.Add(":tam", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTam;
                cmd.Parameters.Add(":macqa", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pMacQA;
                cmd.Parameters.Add(":divs", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pDiVS;
                cmd.Parameters.Add(":namns", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNamNS;
                cmd.Parameters.Add(":namnn", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNamNN;
                cmd.Parameters.Add(":dungngoi", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pDungNgoi;
                cmd.Parameters.Add(":tusandl", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTuSanDL;
                cmd.Parameters.Add(":khanangdc", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pKhaNangDC;
                cmd.Parameters.Add(":dungcutg", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pDungCuTG;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;
                cmd.Parameters.Add(":thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang;
                cmd.Parameters.Add(":namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strNam;

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }
        /// <summary>
        /// Overwrites the twelve scores, manv, ngayba and mahsba of the row matched by mabn, maba
        /// and makb. thangkt and namkt stay as they were inserted.
        /// </summary>
        public void UpdateExist_HBCNSinhHoat(string pMaBN, string pMaKB, string pMaBA, int pAnUong, int pChaiToc, int pDanhRang,
            int pTam, int pMacQA, int pDiVS, int pNamNS, int pNamNN, int pDungNgoi, int pTuSanDL,
            int pKhaNangDC, int pDungCuTG, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string table = oTableName.tbl_c_hbcnsinhhoat;
            try
            {
                string cmdSQL = "update " + table + " set " +
                    " anuong = :anuong, " +
                    " chaitoc = :chaitoc, " +
                    " danhrang = :danhrang, tam = :tam, " +
                    " macqa = :macqa, " +
                    " divs = :divs, " +
                    " namns = :namns, " +
                    " namnn = :namnn, " +
                    " dungngoi = :dungngoi, " +
                    " tusandl = :tusandl, " +
                    " khanangdc = :khanangdc, " +
                    " dungcutg = :dungcutg, " +
                    " manv = :manv, " +
                    " ngayba = :ngayba , " +
                    " mahsba =:mahsba " +
                    " where mabn = :mabn AND maba = :maba and " +
                    " makb = :makb ";
                NpgsqlCommand cmd = new NpgsqlCommand(cmdSQL, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":anuong", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pAnUong;
                cmd.Parameters.Add(":chaitoc", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pChaiToc;
                cmd.Parameters.Add(":danhrang", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pDanhRang;
                cmd.Parameters.Add(":tam", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTam;
                cmd.Parameters.Add(":macqa", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pMacQA;
                cmd.Parameters.Add(":divs", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pDiVS;
                cmd.Parameters.Add(":namns", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNamNS;
                cmd.Parameters.Add(":namnn", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNamNN;
                cmd.Parameters.Add(":dungngoi", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pDungNgoi;
                cmd.Parameters.Add(":tusandl", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTuSanDL;
                cmd.Parameters.Add(":khanangdc", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pKhaNangDC;
                cmd.Parameters.Add(":dungcutg", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pDungCuTG;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }

		#endregion

	}
}
