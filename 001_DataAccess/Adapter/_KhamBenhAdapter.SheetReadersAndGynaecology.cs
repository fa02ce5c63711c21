/*
 * Reads a patient's clinical exam sheets from PostgreSQL and writes the gynaecology and obstetric
 * ones, each keyed by a patient code (mabn) and a record code (maba). The read methods build SQL
 * text, passing each value through EscapeSql. They left-join the staff table and, for some sheets,
 * lookup tables and the general exam table. They return either one row as a Hashtable via
 * GetOneRow, or all of a patient's rows as a DataTable via GetTable. The write methods bind Npgsql
 * parameters and run on the connection set by the constructor, and they follow a check-then-write
 * order in which CheckExist chooses between insert and update. Every table name comes from the
 * shared oTableName instance.
 */
using System;
using System.Collections;
using Npgsql;
using LibraryApp;
using System.Data;


namespace DataAccess.Adapter
{
    public partial class _KhamBenhAdapter : PgFunctions
    {
        #region<Declare>
        /// <summary>
        /// Supplies every table name used in this part; each method copies the names it needs into
        /// locals before building its command text.
        /// </summary>
        private clsTableName oTableName = new clsTableName();
        private CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();
        
        string strThangLV = "";
        string strThang = "";
        string strNam = "";
        string strMaKhoa = "";
        string strTenMay = "";
        string strTaiKhoan = "";


        #endregion

        #region <Constructor>
        /// <summary>
        /// Khai báo hàm dựng 
        /// </summary>

        public _KhamBenhAdapter(string pThang, string pNam, string pMaKhoa, string pTaiKhoan, string pTenMay)
        {
            // The connection comes from ClsConnection.conn rather than being opened here; the
            // insert and update commands below execute on it.
            this.bsConn = ClsConnection.conn;
            this.strThang = pThang;
            this.strNam = pNam;
            // Joined as trimmed month, a slash, then trimmed year; for example " 7 " and " 99 "
            // give "7/99".
            this.strThangLV = pThang.Trim() + "/" + pNam.Trim();
            this.strTenMay = pTenMay;
            this.strMaKhoa = pMaKhoa;
            this.strTaiKhoan = pTaiKhoan;
        }
        #endregion

        /// <summary>
        /// Makes a value fit inside a single-quoted SQL literal. Each quote is doubled first, then
        /// each backslash closes the literal, appends chr(92) and reopens it. The order matters
        /// because the backslash replacement adds quotes of its own, which would be doubled and
        /// break the literal if quotes were handled second. Traced: O'K\x becomes O''K' || chr(92)
        /// || 'x, so wrapped in quotes it reads as 'O''K' || chr(92) || 'x'. Null input gives an
        /// empty result instead of throwing.
        /// </summary>
        private static string EscapeSql(string pValue)
        {
            if (pValue == null)
                return "";
            // Backslashes are emitted through chr(92) so the literal reads the same
            // whatever the server's standard_conforming_strings setting is.
            return pValue.Replace("'", "''").Replace("\\", "' || chr(92) || '");
        }

        #region<kham tong quat>

        /// <summary>
        /// Reports whether pTable already holds a row for the given record and patient codes; the
        /// filter compares maba and mabn only. Insert_KBPhuKhoa and Insert_KBSan call it to choose
        /// between adding and updating.
        /// </summary>
        public bool CheckExist(string pTable, string pMaBN, string pMABA, string pMaHSBA)
        {
            Hashtable htbResult = null;

            // pTable is placed into the statement text as is, without escaping; the shown callers
            // pass names taken from oTableName.
            String cmdSQL = " select * from " + pTable + " tb "
                                      + " where tb.maba = '" + EscapeSql(pMABA) + "' and  tb.mabn = '" + EscapeSql(pMaBN) + "'";

            htbResult = GetOneRow(cmdSQL);
            // The answer is read from the entry count of the row map GetOneRow returns, so any
            // matching row yields true.
            if ((htbResult).Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Loads the gynaecology sheet of one record, with the examining staff member's name as
        /// tennv and the body-system findings from the general exam row sharing mabn, maba and
        /// makb. Left outer joins keep the sheet row when the general exam or the staff entry is
        /// missing; those columns then come back null. Because PostgreSQL's || yields null when
        /// either side is null, tennv is also null when there is no staff match.
        /// </summary>
        public Hashtable GetKBPhuKhoa(string pMaBN, string pMaBA, string pMaHSBA)
        {
            String cmdSQL = "";

            String tbl_c_kbphukhoa = oTableName.tbl_c_kbphukhoa;
            String tbl_c_kbtongquat = oTableName.tbl_c_kbtongquat;
            String tbl_dmnhanvien = oTableName.tbl_dmnhanvien;

            cmdSQL = " select kb.*, nv.holot ||' '|| nv.ten as tennv,"
                + "      tq.toanthan, tq.tuanhoan, tq.hohap, tq.tietnieu, tq.bophan, tq.canls "
                + " from " + tbl_c_kbphukhoa + " kb "
                + " left outer join " + tbl_c_kbtongquat + " tq on kb.mabn = tq.mabn and kb.maba = tq.maba and kb.makb = tq.makb "
                + " left outer join " + tbl_dmnhanvien + " nv on kb.manv = nv.manv "
                + " where kb.mabn = '" + EscapeSql(pMaBN) + "' and kb.maba = '" + EscapeSql(pMaBA) + "'";


            // Only one row is returned even if several sheets match; the query sets no order, so
            // which row comes first is left to the server.
            return GetOneRow(cmdSQL);
        }

        /// <summary>
        /// Uses the same joins as GetKBPhuKhoa but filters by patient code only, returning every
        /// gynaecology sheet the patient has across all records as a DataTable.
        /// </summary>
        public DataTable GetLichSuKBPhuKhoa(string pMaBN)
        {
            String cmdSQL = "";

            String tbl_c_kbphukhoa = oTableName.tbl_c_kbphukhoa;
            String tbl_c_kbtongquat = oTableName.tbl_c_kbtongquat;
            String tbl_dmnhanvien = oTableName.tbl_dmnhanvien;

            cmdSQL = " select kb.*, nv.holot ||' '|| nv.ten as tennv,"
                + "      tq.toanthan, tq.tuanhoan, tq.hohap, tq.tietnieu, tq.bophan, tq.canls "
                + " from " + tbl_c_kbphukhoa + " kb "
                + " left outer join " + tbl_c_kbtongquat + " tq on kb.mabn = tq.mabn and kb.maba = tq.maba and kb.makb = tq.makb "
                + " left outer join " + tbl_dmnhanvien + " nv on kb.manv = nv.manv "
                + " where kb.mabn = '" + EscapeSql(pMaBN) + "'";


            // The query has no ORDER BY, so rows arrive in whatever order the server produces;
            // callers that need a sequence must sort.
            return this.GetTable(cmdSQL);
        }

        /// <summary>
        /// Loads the obstetric sheet of one record. The codes stored on the sheet (oivo, dolot,
        /// tinhtrangoi) are turned into their diengiai text through three lookup tables, returned
        /// as oivodg, dolotdg and tinhtrangoidg. A code with no lookup match gives a null text but
        /// still returns the row.
        /// </summary>
        public Hashtable GetKBSanKhoa(string pMaBN, string pMaBA, string pMaHSBA)
        {
            String cmdSQL = "";

            String tbl_c_kbsan = oTableName.tbl_c_kbsan;
            String tbl_dmnhanvien = oTableName.tbl_dmnhanvien;
            String tbl_dmoivo = oTableName.tbl_dmoivo;
            String tbl_dmdolot = oTableName.tbl_dmdolot;
            String tbl_dmtinhtrangoi = oTableName.tbl_dmtinhtrangoi;
            String tbl_c_kbtongquat = oTableName.tbl_c_kbtongquat;
            

            // Besides findings, the general exam row contributes the diagnosis and outcome columns
            // (maicd, kqcdoan, maicdp, kqcdoanp, phanbiet, tienluong, huongdt), which
            // Insert_KBSan_KBTongQuat writes during the same save.
            cmdSQL = " select kb.*, nv.holot ||' '|| nv.ten as tennv, ov.diengiai as oivodg, dl.diengiai as dolotdg, tt.diengiai as tinhtrangoidg, "
                + "      tq.toanthan, tq.tuanhoan, tq.hohap, tq.tietnieu, tq.bophan, tq.canls, "
                + "      tq.phanbiet, tq.tienluong, tq.huongdt, tq.maicd, tq.kqcdoan, tq.maicdp, tq.kqcdoanp "
                + " from " + tbl_c_kbsan + " kb "
                + " left outer join " + tbl_dmnhanvien + " nv on kb.manv = nv.manv "
                + " left outer join " + tbl_dmoivo + " ov on kb.oivo = ov.oivo "
                + " left outer join " + tbl_dmdolot + " dl on kb.dolot = dl.dolot "
                + " left outer join " + tbl_dmtinhtrangoi + " tt on kb.tinhtrangoi = tt.tinhtrangoi "
                + " left outer join " + tbl_c_kbtongquat + " tq on kb.mabn = tq.mabn and kb.maba = tq.maba and kb.makb = tq.makb "
                + " where kb.mabn = '" + EscapeSql(pMaBN) + "' and kb.maba = '" + EscapeSql(pMaBA) + "'";

            return GetOneRow(cmdSQL);
        }

        /// <summary>
        /// Loads the tbl_c_kbtresosinh row of one record, with the staff name and the mauda code's
        /// text as maudadg. The where clause names mabn and maba without the kb alias. It therefore
        /// works only while neither joined table has columns of those names; otherwise PostgreSQL
        /// rejects the reference as ambiguous.
        /// </summary>
        public Hashtable GetKBTreSoSinh(string pMaBN, string pMaBA, string pMaHSBA)
        {
            String cmdSQL = "";

            String tbl_c_kbtresosinh = oTableName.tbl_c_kbtresosinh;
            String tbl_dmnhanvien = oTableName.tbl_dmnhanvien;
            String tbl_dmmauda = oTableName.tbl_dmmauda;


            cmdSQL = " select kb.*, nv.holot ||' '|| nv.ten as tennv, md.diengiai as maudadg "
                + " from " + tbl_c_kbtresosinh + " kb "
                + " left outer join " + tbl_dmnhanvien + " nv on kb.manv = nv.manv "
                + " left outer join " + tbl_dmmauda + " md on kb.mauda = md.mauda "
                + " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";


            return GetOneRow(cmdSQL);
        }

        /// <summary>
        /// Reads the tbl_c_kbthankinh row of one record with only the staff join. The same shape
        /// repeats in the dieu duong, huyet hoc, RHM, TMH and eye-sheet readers below, which differ
        /// only in the table read.
        /// </summary>
        public Hashtable GetKBThanKinh(string pMaBN, string pMaBA, string pMaHSBA)
        {
            String cmdSQL = "";

            String tbl_c_kbthankinh = oTableName.tbl_c_kbthankinh;
            String tbl_dmnhanvien = oTableName.tbl_dmnhanvien;

            cmdSQL = " select kb.*, nv.holot ||' '|| nv.ten as tennv "
                + " from " + tbl_c_kbthankinh + " kb "
                + " left outer join " + tbl_dmnhanvien + " nv on kb.manv = nv.manv "
                + " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";


            return GetOneRow(cmdSQL);
        }

        /// <summary>
        /// Same shape over tbl_c_kbdieuduong; with several matching rows, the server's row order
        /// decides which one comes first, since no order is set.
        /// </summary>
        public Hashtable GetKBDieuDuong(string pMaBN, string pMaBA, string pMaHSBA)
        {
            String cmdSQL = "";

            String tbl_c_kbdieuduong = oTableName.tbl_c_kbdieuduong;
            String tbl_dmnhanvien = oTableName.tbl_dmnhanvien;

            cmdSQL = " select kb.*, nv.holot ||' '|| nv.ten as tennv "
                + " from " + tbl_c_kbdieuduong + " kb "
                + " left outer join " + tbl_dmnhanvien + " nv on kb.manv = nv.manv "
                + " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";


            return GetOneRow(cmdSQL);
        }

        
        /// <summary>
        /// Same shape over tbl_c_kbhuyethoc; a missing staff entry leaves tennv null but still
        /// returns the sheet row.
        /// </summary>
        public Hashtable GetKBHuyetHoc(string pMaBN, string pMaBA, string pMaHSBA)
        {
            String cmdSQL = "";

            String tbl_c_kbhuyethoc = oTableName.tbl_c_kbhuyethoc;
            String tbl_dmnhanvien = oTableName.tbl_dmnhanvien;

            cmdSQL = " select kb.*, nv.holot ||' '|| nv.ten as tennv "
                + " from " + tbl_c_kbhuyethoc + " kb "
                + " left outer join " + tbl_dmnhanvien + " nv on kb.manv = nv.manv "
                + " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";

            return GetOneRow(cmdSQL);
        }

        /// <summary>
        /// Reads from oTableName.tbl_c_bntruyenmau, held in a local named tbl_c_kbtruyenmau. Unlike
        /// the other sheet readers, it joins no staff table; instead it adds tenloai from the
        /// loaitm lookup and tenpu from the phanung lookup, each null when its code has no match.
        /// </summary>
        public Hashtable GetKBTruyenMau(string pMaBN, string pMaBA, string pMaHSBA)
        {
            String cmdSQL = "";

            String tbl_c_kbtruyenmau = oTableName.tbl_c_bntruyenmau;
            String tbl_dmloaitm = oTableName.tbl_dmloaitm;
            String tbl_dmphanung = oTableName.tbl_dmphanung;

            cmdSQL = " select kb.*, tm.tenloai, pu.tenpu "
                + " from " + tbl_c_kbtruyenmau + " kb "
                + " left outer join " + tbl_dmloaitm + " tm on kb.loaitm = tm.loaitm " 
                + " left outer join " + tbl_dmphanung + " pu on kb.phanung = pu.phanung "
                + " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";

            return GetOneRow(cmdSQL);
        }

        /// <summary>
        /// Same single-row shape over tbl_c_kbrhm, filtered by record and patient codes.
        /// </summary>
        public Hashtable GetKBRHM(string pMaBN, string pMaBA, string pMaHSBA)
        {
            String cmdSQL = "";

            String tbl_c_kbrhm = oTableName.tbl_c_kbrhm;
            String tbl_dmnhanvien = oTableName.tbl_dmnhanvien;

            cmdSQL = " select kb.*, nv.holot ||' '|| nv.ten as tennv "
                + " from " + tbl_c_kbrhm + " kb "
                + " left outer join " + tbl_dmnhanvien + " nv on kb.manv = nv.manv "
                + " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";

            return GetOneRow(cmdSQL);
        }

        /// <summary>
        /// Same single-row shape over tbl_c_kbtmh.
        /// </summary>
        public Hashtable GetKBTMH(string pMaBN, string pMaBA, string pMaHSBA)
        {
            String cmdSQL = "";

            String tbl_c_kbtmh = oTableName.tbl_c_kbtmh;
            String tbl_dmnhanvien = oTableName.tbl_dmnhanvien;

            cmdSQL = " select kb.*, nv.holot ||' '|| nv.ten as tennv "
                + " from " + tbl_c_kbtmh + " kb "
                + " left outer join " + tbl_dmnhanvien + " nv on kb.manv = nv.manv "
                + " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";

            return GetOneRow(cmdSQL);
        }

        /// <summary>
        /// Same single-row shape over tbl_c_kbmat; the four eye readers that follow repeat it over
        /// their own tables.
        /// </summary>
        public Hashtable GetKBMat(string pMaBN, string pMaBA, string pMaHSBA)
        {
            String cmdSQL = "";

            String tbl_c_kbmat = oTableName.tbl_c_kbmat;
            String tbl_dmnhanvien = oTableName.tbl_dmnhanvien;

            cmdSQL = " select kb.*, nv.holot ||' '|| nv.ten as tennv "
                + " from " + tbl_c_kbmat + " kb "
                + " left outer join " + tbl_dmnhanvien + " nv on kb.manv = nv.manv "
                + " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";

            return GetOneRow(cmdSQL);
        }

        /// <summary>
        /// Same shape over tbl_c_kbmatlvn.
        /// </summary>
        public Hashtable GetKBMatLVN(string pMaBN, string pMaBA, string pMaHSBA)
        {
            String cmdSQL = "";

            String tbl_c_kbmatlvn = oTableName.tbl_c_kbmatlvn;
            String tbl_dmnhanvien = oTableName.tbl_dmnhanvien;

            cmdSQL = " select kb.*, nv.holot ||' '|| nv.ten as tennv "
                + " from " + tbl_c_kbmatlvn + " kb "
                + " left outer join " + tbl_dmnhanvien + " nv on kb.manv = nv.manv "
                + " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";

            return GetOneRow(cmdSQL);
        }

        /// <summary>
        /// Same shape over tbl_c_kbmatte.
        /// </summary>
        public Hashtable GetKBMatTE(string pMaBN, string pMaBA, string pMaHSBA)
        {
            String cmdSQL = "";

            String tbl_c_kbmatte = oTableName.tbl_c_kbmatte;
            String tbl_dmnhanvien = oTableName.tbl_dmnhanvien;

            cmdSQL = " select kb.*, nv.holot ||' '|| nv.ten as tennv "
                + " from " + tbl_c_kbmatte + " kb "
                + " left outer join " + tbl_dmnhanvien + " nv on kb.manv = nv.manv "
                + " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";

            return GetOneRow(cmdSQL);
        }

        /// <summary>
        /// Same shape over tbl_c_kbmatgl.
        /// </summary>
        public Hashtable GetKBMatGL(string pMaBN, string pMaBA, string pMaHSBA)
        {
            String cmdSQL = "";

            String tbl_c_kbmatgl = oTableName.tbl_c_kbmatgl;
            String tbl_dmnhanvien = oTableName.tbl_dmnhanvien;

            cmdSQL = " select kb.*, nv.holot ||' '|| nv.ten as tennv "
                + " from " + tbl_c_kbmatgl + " kb "
                + " left outer join " + tbl_dmnhanvien + " nv on kb.manv = nv.manv "
                + " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";

            return GetOneRow(cmdSQL);
        }

        /// <summary>
        /// Reads one record's tbl_c_kbtqmat row; GetLichSuKBTQMat below runs the same query without
        /// the record filter.
        /// </summary>
        public Hashtable GetKBTQMat(string pMaBN, string pMaBA, string pMaHSBA)
        {
            String cmdSQL = "";

            String tbl_c_kbtqmat = oTableName.tbl_c_kbtqmat;
            String tbl_dmnhanvien = oTableName.tbl_dmnhanvien;

            cmdSQL = " select kb.*, nv.holot ||' '|| nv.ten as tennv "
                + " from " + tbl_c_kbtqmat + " kb "
                + " left outer join " + tbl_dmnhanvien + " nv on kb.manv = nv.manv "
                + " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";

            return GetOneRow(cmdSQL);
        }


        /// <summary>
        /// Returns every tbl_c_kbtqmat row of the patient across all records as a DataTable,
        /// unordered, each with tennv from the staff join.
        /// </summary>
        public DataTable GetLichSuKBTQMat(string pMaBN)
        {
            String cmdSQL = "";

            String tbl_c_kbtqmat = oTableName.tbl_c_kbtqmat;
            String tbl_dmnhanvien = oTableName.tbl_dmnhanvien;

            cmdSQL = " select kb.*, nv.holot ||' '|| nv.ten as tennv "
                + " from " + tbl_c_kbtqmat + " kb "
                + " left outer join " + tbl_dmnhanvien + " nv on kb.manv = nv.manv "
                + " where mabn = '" + EscapeSql(pMaBN) + "'";

            return this.GetTable(cmdSQL);
        }

        /// <summary>
        /// Reads the general exam row of one record. This is the table the gynaecology and
        /// obstetric readers join to on mabn, maba and makb.
        /// </summary>
        public Hashtable GetKBTongQuat(string pMaBN, string pMaBA, string pMaHSBA)
        {
            String cmdSQL = "";

            String tbl_c_kbtongquat = oTableName.tbl_c_kbtongquat;
            String tbl_dmnhanvien = oTableName.tbl_dmnhanvien;
            // Unlike in the reader just above it, the select list here ends right after tennv, so
            // only kb columns and the staff name are returned.
            cmdSQL = " select kb.*, nv.holot ||' '|| nv.ten as tennv "
                + " from " + tbl_c_kbtongquat + " kb "
                + " left outer join " + tbl_dmnhanvien + " nv on kb.manv = nv.manv "
                + " where mabn = '" + EscapeSql(pMaBN) + "' and maba = '" + EscapeSql(pMaBA) + "'";

            return GetOneRow(cmdSQL);
        }

        /// <summary>
        /// Lists the patient's general exams across all records, newest record code first, and
        /// flags the current one. The hientai column is 1 for rows whose maba equals pMaBA and 0
        /// for the rest. For example, with rows A2 and A1 and pMaBA A1, the result is A2 with 0,
        /// then A1 with 1. The descending sort compares maba by its column type, so text codes sort
        /// character by character.
        /// </summary>
        public DataTable GetLichSuKBTongQuat(string pMaBN, string pMaBA)
        {
            String cmdSQL = "";
            String tbl_c_kbtongquat = oTableName.tbl_c_kbtongquat;
            String tbl_dmnhanvien = oTableName.tbl_dmnhanvien;

            cmdSQL = " select kb.*, nv.holot ||' '|| nv.ten as tennv, "
                 + "   CASE WHEN  kb.maba = '" + EscapeSql(pMaBA) + "' THEN 1 ELSE 0 END as hientai "
                 + " from " + tbl_c_kbtongquat + " kb "
                 + " left outer join " + tbl_dmnhanvien + " nv on kb.manv = nv.manv "
                 + " where mabn = '" + EscapeSql(pMaBN) + "' order by kb.maba desc";

            return this.GetTable(cmdSQL);
        }


        #endregion

        #region<phu khoa>

        /// <summary>
        /// Saves a gynaecology sheet. CheckExist looks for a row by mabn and maba, then the same
        /// arguments go to AddNew_KBPhuKhoa or UpdateExist_KBPhuKhoa. The update matches on mabn,
        /// maba and makb, so an existing row stored under a different makb is left unchanged and no
        /// new row is added. Both paths catch their own exceptions and show a message, so this
        /// method returns normally even when the write fails.
        /// </summary>
        public void Insert_KBPhuKhoa(string pMaBN, string pMaKB, string pMaBA, string pDHThuPhat, string pMoiLon, string pMoiBe, string pAmVat, string pAmHo, string pMangTrinh, string pTangSM, string pAmDao, string pCoTC, string pThanTC, string pPhanPhu, string pCacTC, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string table = oTableName.tbl_c_kbphukhoa;
            if (!this.CheckExist(table, pMaBN, pMaBA, pMaHSBA))
            {
                this.AddNew_KBPhuKhoa(pMaBN, pMaKB, pMaBA, pDHThuPhat, pMoiLon, pMoiBe, pAmVat, pAmHo, pMangTrinh, pTangSM, pAmDao, pCoTC, pThanTC, pPhanPhu, pCacTC, pMaNV, pNgayBA, pMaHSBA);
            }
            else
            {
                this.UpdateExist_KBPhuKhoa(pMaBN, pMaKB, pMaBA, pDHThuPhat, pMoiLon, pMoiBe, pAmVat, pAmHo, pMangTrinh, pTangSM, pAmDao, pCoTC, pThanTC, pPhanPhu, pCacTC, pMaNV, pNgayBA, pMaHSBA);
            }
        }

        public void AddNew_KBPhuKhoa(string pMaBN, string pMaKB, string pMaBA, string pDHThuPhat, string pMoiLon, string pMoiBe, string pAmVat, string pAmHo, string pMangTrinh, string pTangSM, string pAmDao, string pCoTC, string pThanTC, string pPhanPhu, string pCacTC, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string table = oTableName.tbl_c_kbphukhoa;
            try
            {
                // Every value is bound as a parameter instead of concatenated, so the EscapeSql
                // quoting used by the readers is not needed here. The parameter names include the
                // colon used in the command text.
                NpgsqlCommand cmdSQL = new NpgsqlCommand("insert into " + table + "(mabn, makb, maba, dhthuphat, moilon, moibe, amvat, amho, mangtrinh, tangsm, amdao, cotc, thantc, phanphu, cactc, manv, ngayba, mahsba) "
                                                          + " values (:mabn, :makb, :maba, :dhthuphat, :moilon, :moibe, :amvat, :amho, :mangtrinh, :tangsm, :amdao, :cotc, :thantc, :phanphu, :cactc, :manv, :ngayba, :mahsba)", bsConn);

                cmdSQL.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmdSQL.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmdSQL.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmdSQL.Parameters.Add(":dhthuphat", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDHThuPhat;
                cmdSQL.Parameters.Add(":moilon", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMoiLon;
                cmdSQL.Parameters.Add(":moibe", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMoiBe;
                cmdSQL.Parameters.Add(":amvat", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pAmVat;
                cmdSQL.Parameters.Add(":amho", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pAmHo;
                cmdSQL.Parameters.Add(":mangtrinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMangTrinh;
                cmdSQL.Parameters.Add(":tangsm", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTangSM;
                cmdSQL.Parameters.Add(":amdao", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pAmDao;
                cmdSQL.Parameters.Add(":cotc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCoTC;
                cmdSQL.Parameters.Add(":thantc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThanTC;
                cmdSQL.Parameters.Add(":phanphu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pPhanPhu;
                cmdSQL.Parameters.Add(":cactc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCacTC;

                cmdSQL.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                // Bound as Date, so only the calendar day of pNgayBA is stored and its time part
                // is dropped.
                cmdSQL.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                cmdSQL.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;

                // The affected-row count is not checked. Any exception from building or running
                // the command is caught below and reported through MsgBoxAdv.Error, and is not
                // rethrown.
                cmdSQL.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }

        /// <summary>
        /// Rewrites every non-key column, including manv, ngayba and mahsba, from the arguments, so
        /// empty arguments overwrite stored values with empty ones. mabn, maba and makb appear only
        /// in the where clause and are never changed. If no row matches, the statement affects zero
        /// rows without raising an error.
        /// </summary>
        public void UpdateExist_KBPhuKhoa(string pMaBN, string pMaKB, string pMaBA, string pDHThuPhat, string pMoiLon, string pMoiBe, string pAmVat, string pAmHo, string pMangTrinh, string pTangSM, string pAmDao, string pCoTC, string pThanTC, string pPhanPhu, string pCacTC, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string table = oTableName.tbl_c_kbphukhoa;
            try
            {
                NpgsqlCommand cmdSQL = new NpgsqlCommand("update " + table + " set "
                    + "  dhthuphat = :dhthuphat, "
                    + "  moilon = :moilon, "
                    + "  moibe = :moibe, "
                    + "  amvat = :amvat, "
                    + "  amho = :amho, "
                    + "  mangtrinh = :mangtrinh, "
                    + "  tangsm = :tangsm, "
                    + "  amdao = :amdao, "
                    + "  cotc = :cotc, "
                    + "  thantc = :thantc, "
                    + "  phanphu = :phanphu, "
                    + "  cactc = :cactc, "
                    + "  manv = :manv, "
                    + "  ngayba = :ngayba, "
                    + "  mahsba =:mahsba "
                    + " where mabn = :mabn AND maba = :maba and  makb = :makb ", bsConn);

                // The parameter set matches the insert's, and the key parameters feed only the
                // where clause.
                cmdSQL.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmdSQL.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmdSQL.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmdSQL.Parameters.Add(":dhthuphat", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDHThuPhat;
                cmdSQL.Parameters.Add(":moilon", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMoiLon;
                cmdSQL.Parameters.Add(":moibe", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMoiBe;
                cmdSQL.Parameters.Add(":amvat", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pAmVat;
                cmdSQL.Parameters.Add(":amho", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pAmHo;
                cmdSQL.Parameters.Add(":mangtrinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMangTrinh;
                cmdSQL.Parameters.Add(":tangsm", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTangSM;
                cmdSQL.Parameters.Add(":amdao", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pAmDao;
                cmdSQL.Parameters.Add(":cotc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCoTC;
                cmdSQL.Parameters.Add(":thantc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThanTC;
                cmdSQL.Parameters.Add(":phanphu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pPhanPhu;
                cmdSQL.Parameters.Add(":cactc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCacTC;
                cmdSQL.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                cmdSQL.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                cmdSQL.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;

                cmdSQL.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }
        #endregion

        #region<sản khoa>

        

        /// <summary>
        /// Saves an obstetric exam in two steps. Insert_KBSan first writes or updates the obstetric
        /// row. Insert_KBTongQuat then receives the general findings, diagnoses and prognosis, with
        /// empty strings and 0d in the positions this form does not fill. The vital signs go to
        /// both calls. The method returns false only when an exception escapes either call, and
        /// nothing here removes the obstetric row if the second call throws.
        /// </summary>
        public bool Insert_KBSan_KBTongQuat(string pMaBN, string pMaKB, string pMaBA, 
            string pToanThan, string pTuanHoan, string pHoHap, string pTieuHoa, string pTietNieu, string pBoPhan,

            int pPTCu, string pHinhDangTC, string pTuThe, int pChieuCaoTC, int pVongBung, string pConCoTC, int pTimThai,
            string pVu, int pBiShop, string pAmHo, string pAmDao, double pCoTC, string pPhanPhu, int pOiVo, DateTime pNgayVO,
            string pMauSac, string pLuongOi, string pNgoi, string pTheNgoi, string pKieuThe, int pDoLot,
            string pTangSM, int pTinhTrangOi, double pDKNHV,

            string pCanLS, 
            string pMaICD, string pKQCDoan, string pMaICDP, string pKQCDoanP, string pPhanBiet,
            string pTienLuong, string pHuongDT,

            double pMach, double pNhietDo, string pHuyetAp, double pNhipTho, double pChieuCao, double pCanNang,

            string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            bool bHasResult = true;
            try
            {
                this.Insert_KBSan(pMaBN, pMaKB, pMaBA,
                pPTCu, pHinhDangTC, pTuThe, pChieuCaoTC, pVongBung, pConCoTC, pTimThai,
                pVu, pBiShop, pAmHo, pAmDao, pCoTC, pPhanPhu, pOiVo, pNgayVO,
                pMauSac, pLuongOi, pNgoi, pTheNgoi, pKieuThe, pDoLot, pTangSM, pTinhTrangOi, pDKNHV,
                 pMach, pNhietDo, pHuyetAp, pNhipTho, pChieuCao, pCanNang,
                pMaNV, pNgayBA, pMaHSBA);


                // The arguments are positional, so each empty string and 0d must stay at the slot
                // Insert_KBTongQuat expects; changing that method's parameter list means
                // recounting this call.
                this.Insert_KBTongQuat(pMaBN, pMaKB, pMaBA, pToanThan, "", "", "", "", pTuanHoan, "", pHoHap, pTieuHoa, pTietNieu, "", "", "", "", "", "", "", "", pCanLS, "", "", 0d, "", "", "", "", "", "", "", "", "", "", "", "", "", "", pMaICD, pKQCDoan, pMaICDP, pKQCDoanP, pPhanBiet, pTienLuong, pHuongDT,
                    pMach, pNhietDo, pHuyetAp, pNhipTho, pChieuCao, pCanNang,
                    pMaNV, pNgayBA, pMaHSBA
                    );
                // Reached only when neither call threw, so true here reports that both calls
                // returned, not that rows were written.
                bHasResult = true;
            }
            catch
            {
                bHasResult = false;
            }

            return bHasResult;
        }

        /// <summary>
        /// Writes or updates an obstetric sheet in the same check-then-write order as
        /// Insert_KBPhuKhoa. CheckExist on tbl_c_kbsan by mabn and maba picks AddNew_KBSan for a
        /// new record and UpdateExist_KBSan otherwise.
        /// </summary>
        public void Insert_KBSan(string pMaBN, string pMaKB, string pMaBA,
           int pPTCu, string pHinhDangTC, string pTuThe, int pChieuCaoTC, int pVongBung, string pConCoTC, int pTimThai,
            string pVu, int pBiShop, string pAmHo, string pAmDao, double pCoTC, string pPhanPhu, int pOiVo, DateTime pNgayVO,
            string pMauSac, string pLuongOi, string pNgoi, string pTheNgoi, string pKieuThe, int pDoLot, 
            string pTangSM, int pTinhTrangOi, double pDKNHV,
             double pMach, double pNhietDo, string pHuyetAp, double pNhipTho, double pChieuCao, double pCanNang,

        string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string table = oTableName.tbl_c_kbsan;
            if (!this.CheckExist(table, pMaBN, pMaBA, pMaHSBA))
            {
                // All arguments are forwarded unchanged and in the same order, so the parameter
                // lists of this method and AddNew_KBSan must stay aligned.
                this.AddNew_KBSan(pMaBN, pMaKB, pMaBA,
                    pPTCu, pHinhDangTC, pTuThe, pChieuCaoTC, pVongBung, pConCoTC, pTimThai,
                    pVu, pBiShop, pAmHo, pAmDao, pCoTC, pPhanPhu, pOiVo, pNgayVO,
                    pMauSac, pLuongOi, pNgoi, pTheNgoi, pKieuThe, pDoLot, pTangSM, pTinhTrangOi, pDKNHV,
                     pMach, pNhietDo, pHuyetAp, pNhipTho, pChieuCao, pCanNang,
                     pMaNV, pNgayBA, pMaHSBA
                    );
            }
            else
            {
                // The update path receives the identical argument list; any parameter added to one
                // branch must be added to both.
                this.UpdateExist_KBSan(pMaBN, pMaKB, pMaBA,
                    pPTCu, pHinhDangTC, pTuThe, pChieuCaoTC, pVongBung, pConCoTC, pTimThai,
                    pVu, pBiShop, pAmHo, pAmDao, pCoTC, pPhanPhu, pOiVo, pNgayVO,
                    pMauSac, pLuongOi, pNgoi, pTheNgoi, pKieuThe, pDoLot, pTangSM, pTinhTrangOi, pDKNHV,
                     pMach, pNhietDo, pHuyetAp, pNhipTho, pChieuCao, pCanNang,
                     pMaNV, pNgayBA, pMaHSBA
                    );
            }
        }
        #endregion


    }
}
