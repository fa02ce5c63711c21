/*
 * Reads drug catalogue data from PostgreSQL on the shared connection that the constructor takes
 * from ClsConnection.conn. Each method builds its SQL from table names held by a clsTableName
 * instance and binds lookup values as named Varchar parameters. It then fills a fresh DataTable
 * through an adapter, except GetTTThuoc, which hands its query to the inherited GetOneRowH. The
 * two Kt methods turn a lookup into a bool and let errors propagate, most DataTable methods return
 * null on any error, and the nine-argument GetThuoc rethrows database errors. No call order is
 * needed, but every query method reassigns the shared dt, cmd and da fields.
 */
using System.Linq;
using System.Data;
using System.Collections;
using Npgsql;
using LibraryApp;

namespace DataAccess.Adapters
{
    public class DmThuocAdapter : PgFunctions
    {
        /// <summary>
        /// Shared by the query methods and replaced on each call, so after a call they hold only
        /// that call's adapter, table and command.
        /// </summary>
        NpgsqlDataAdapter da;
        DataTable dt;
        NpgsqlCommand cmd;
        /// <summary>
        /// Supplies the table names spliced into the SQL text; lookup values never go into the text
        /// and are bound as parameters instead.
        /// </summary>
        clsTableName ClsTableName = new clsTableName();
        public DmThuocAdapter()
        {
            // bsConn is the inherited connection that every command in this class runs on; this
            // class never opens or closes it itself.
            bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Returns true when the catalogue has a row with this code in kho '06' whose xoa, passed
        /// through current.isnull with default 0, equals 0. An unknown code gives false, and a
        /// query error reaches the caller.
        /// </summary>
        public bool KtThuocDuocLieu(string pMahh)
        {
            bool bRes = false;
            dt = new DataTable();
            string strSQL = " SELECT mahh FROM " + ClsTableName.tbl_dmthuoc + " AS thuoc " +
                            " WHERE thuoc.mahh =:mahh " +
                            "    and thuoc.kho = '06' " +
                            "    and current.isnull(thuoc.xoa, 0) = 0  " +
                            "   ";
            cmd = new NpgsqlCommand(strSQL, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mahh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMahh;
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if ((dt != null) && (dt.Rows.Count > 0)) bRes = true;
            else bRes = false;
            return bRes;

        }

		 /// <summary>
		 /// Returns true when the code appears in the mahhkem column of any tbl_c_psspkemtheo row;
		 /// there is no try block, so errors reach the caller.
		 /// </summary>
		 public bool KtVTKem(string pMahhKem)
        {
            bool bRes = false;
            dt = new DataTable();
            string strSQL = " SELECT mahhkem FROM " + ClsTableName.tbl_c_psspkemtheo +
                            " WHERE mahhkem =:mahhkem " +
                            "  ";
            cmd = new NpgsqlCommand(strSQL, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mahhkem", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMahhKem;
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if ((dt != null) && (dt.Rows.Count > 0)) bRes = true;
            else bRes = false;
            return bRes;

        }
        /// <summary>
        /// Lists the mahhkem codes recorded against pMahh, with name and unit taken from the
        /// catalogue; the inner join drops any code that has no catalogue row. Any error yields
        /// null rather than an empty table, so callers must test for null.
        /// </summary>
        public DataTable GetVTKem(string pMahh)
        {
            dt = new DataTable();
            try
            {
                string strSQL = " select a.mahhkem, b.tenhh, b.dvt";
                strSQL += " from " + ClsTableName.tbl_c_psspkemtheo + " as a";
                strSQL += " inner join " + ClsTableName.tbl_dmthuoc + " as b on a.mahhkem = b.mahh ";
                strSQL += " where a.mahh = :mahh";

                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mahh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMahh;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }
        /// <summary>
        /// Fetches code, name and unit for one catalogue code; an unknown code gives an empty table
        /// and any error gives null.
        /// </summary>
        public DataTable GetThuoc(string pMahh)
        {
            dt = new DataTable();
            try
            {
                string strSQL = " SELECT mahh, tenhh, dvt " +
                                " FROM " + ClsTableName.tbl_dmthuoc + " WHERE mahh = :mahh ";
                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mahh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMahh;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }
        /// <summary>
        /// Returns the catalogue row for pMahh only if a stock row exists for khocp '14' in the
        /// given month and year, one result row per matching stock row. A null month or year is
        /// sent as an empty string.
        /// </summary>
        public DataTable GetThuoc(string pMahh, string pThangkt, string pNamkt, bool pConTon)
        {
            dt = new DataTable();
            try
            {
                string strSQL = " SELECT a.mahh, a.tenhh, a.dvt " +
                                " FROM " + ClsTableName.tbl_dmthuoc + " as a INNER JOIN " + ClsTableName.tbl_c_pstonkho + " as b ON a.mahh = b.mahh " +
                                " WHERE a.mahh = :mahh " +
                                "    and b.khocp = '14' " +
                                "   and b.thangkt = :thangkt " +
                                "   and b.namkt = :namkt";
                // Keeps only rows with stock left after tamxuat is subtracted; a row whose tamxuat
                // is null makes the difference null, so it is left out as well.
                if (pConTon) strSQL += " and (b.toncuoi - b.tamxuat) >0";

                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mahh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMahh;
                cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pThangkt ?? "";
                cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pNamkt ?? "";
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Lists the stock lots of one drug that still have quantity, with prices, expiry, batch
        /// and the dmkho bhyt flag for warehouse pKhoCPCha. Lots are filtered by warehouse pKhoCP
        /// when pTuTruc is empty and by madv equal to pTuTruc otherwise. Rows are sorted by uutien
        /// then oid, lots with uutien '2' are excluded, and database errors are rethrown rather
        /// than turned into null.
        /// </summary>
        public DataTable GetThuoc(string pMahh, string pKhoCP, string pKhoCPCha, string pKhoQL, string pKhoDB, string pThangKT, string pNamKT, bool pThanhBH, string pTuTruc)
        {
            dt = new DataTable();
            try
            {
                string strSQL = "";
                // Only an empty string selects the warehouse branch; a null pTuTruc takes the else
                // branch.
                if (pTuTruc == "")
                {
                    // Quantity is reported net of tamxuat, with a null tamxuat counted as 0, and
                    // that same net figure must be above zero.
                    strSQL = " SELECT TH.mahh, TH.tenhh, TH.theodon, TH.dvt, TK.giavat, TK.giaxuat, TK.giakc, TK.giabhyt, \n" +
                                   "TK.handung, (TK.toncuoi - COALESCE(TK.tamxuat,0)) as toncuoi, TK.solo, TK.visa, KHO.bhyt, TH.kho \n" +
                                   "     FROM " + ClsTableName.tbl_c_pstonkho + " AS TK \n" +
                                   "             INNER JOIN " + ClsTableName.tbl_dmthuoc + " AS TH  ON TK.mahh = TH.mahh  \n";
                    // These conditions are appended to the ON clause of the catalogue join, so
                    // TH.kho must equal pKhoQL or differ from pKhoDB. A null argument also passes
                    // the != "" test, which adds the condition and binds the parameter as an empty
                    // string.
                    if (pKhoQL != "")
                    {
                        strSQL += "                                            AND TH.kho = :khoql";
                    }
                    if (pKhoDB != "")
                    {
                        strSQL += "                                            AND TH.kho != :khodb";
                    }
                    // dmkho is joined for warehouse pKhoCPCha, so a drug with no dmkho row there
                    // is dropped; upper() on both sides matches the code regardless of letter
                    // case.
                    strSQL += " INNER JOIN " + ClsTableName.tbl_dmkho + " AS KHO ON TH.mahh = KHO.mahh AND KHO.makho =  :khocpcha \n" +
                                   "WHERE    upper(TH.mahh) = upper(:mahh) \n" +
                                   "          and (TK.toncuoi - COALESCE(TK.tamxuat,0)) > 0 \n" +
                                   "         and TK.thangkt = :thangkt \n" +
                                   "         and TK.namkt   = :namkt \n" +
                                   "         and TK.uutien  != '2'  \n" +
                                   "         and TK.khocp = :khocp ";
                    // For example, pKhoCPCha "05" with pThanhBH true adds the bhyt = 1 filter,
                    // while "13" never adds it, whatever pThanhBH is.
                    if ((pKhoCPCha != "13") & (pThanhBH))
                    {
                        strSQL += "       and KHO.bhyt  = 1 ";
                    }
                    strSQL += " order by TK.uutien, TK.oid ";
                }
                else
                {
                    // This branch takes toncuoi without subtracting tamxuat, filters on TK.madv
                    // instead of TK.khocp, and does not return TH.kho.
                    strSQL = " SELECT TH.mahh, TH.tenhh, TH.theodon, TH.dvt, TK.giavat, TK.giaxuat, TK.giakc, TK.giabhyt, \n" +
                                   "TK.handung, TK.toncuoi, TK.solo, TK.visa, KHO.bhyt \n" +
                                   "     FROM " + ClsTableName.tbl_c_pstonkho + " AS TK \n" +
                                   "             INNER JOIN " + ClsTableName.tbl_dmthuoc + " AS TH  ON TK.mahh = TH.mahh  \n";
                    if (pKhoQL != "")
                    {
                        strSQL += "                                            AND TH.kho = :khoql";
                    }
                    if (pKhoDB != "")
                    {
                        strSQL += "                                            AND TH.kho != :khodb";
                    }
                    strSQL += " INNER JOIN " + ClsTableName.tbl_dmkho + " AS KHO ON TH.mahh = KHO.mahh AND KHO.makho =  :khocpcha \n" +
                                   "WHERE    upper(TH.mahh) = upper(:mahh) \n" +
                                   "          and TK.toncuoi > 0 \n" +
                                   "         and TK.thangkt = :thangkt \n" +
                                   "         and TK.namkt   = :namkt \n" +
                                   "         and TK.uutien  != '2'  \n" +
                                   "         and TK.madv = :tutruc ";
                    strSQL += " order by TK.uutien, TK.oid ";
                }

                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mahh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMahh;
                cmd.Parameters.Add(new NpgsqlParameter("tutruc", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pTuTruc;
                cmd.Parameters.Add(new NpgsqlParameter("khocp", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pKhoCP;
                cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pThangKT;
                cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pNamKT;
                cmd.Parameters.Add(new NpgsqlParameter("khoql", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pKhoQL ?? "";
                cmd.Parameters.Add(new NpgsqlParameter("khodb", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pKhoDB ?? "";
                cmd.Parameters.Add(new NpgsqlParameter("khocpcha", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pKhoCPCha ?? "";
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
          
            return dt;
        }

        /// <summary>
        /// Lists drugs whose dmkho row has luuhanh '1' and xoa '0', together with their dmtoathuoc
        /// fields. Because WHERE tests kho columns, drugs without a dmkho row are dropped despite
        /// the LEFT JOIN, while a missing dmtoathuoc row only leaves those fields null. DISTINCT
        /// works on whole rows, so a drug with two different ngayhh values appears twice. Errors
        /// give null.
        /// </summary>
        public DataTable GetDSThuoc()
        {
            dt = new DataTable();
            try
            {
                // thuocmoi is 1 only when kho.ngayhh is after today: a ngayhh of tomorrow gives 1,
                // and today or earlier gives 0.
                string strSQL = " SELECT distinct thuoc.mahh, thuoc.tenhh, thuoc.tenhc, thuoc.nhasx, thuoc.nuocsx, thuoc.dvt, kho.ngayhh, case when kho.ngayhh > CURRENT_DATE " 
                +" then 1 else 0 end as thuocmoi,\n"
                + " toa.cachdung, toa.chongcd, toa.congthuc, toa.dangbc, toa.thantrong,\n"
                + " toa.tinhchat, toa.ttthuoc, toa.tacdungkmm, toa.chidinh"
                + " FROM " + ClsTableName.tbl_dmthuoc + " as thuoc LEFT JOIN " + ClsTableName.tbl_dmkho + " as kho"
                + " ON thuoc.mahh = kho.mahh"
                + " LEFT JOIN " + ClsTableName.tbl_dmtoathuoc + " as toa ON kho.mahh = toa.mahh"
                + " WHERE kho.luuhanh = '1' AND kho.xoa = '0' ORDER BY thuoc.mahh";
                cmd = new NpgsqlCommand(strSQL, bsConn);
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Builds a query over the dmkho, dmthuoc and dmtoathuoc tables in schema current, written
        /// out here instead of taken from clsTableName. It passes the query to the inherited
        /// GetOneRowH with kho.mahh as the key column and pMaHH as its value, and the Hashtable
        /// comes from that helper.
        /// </summary>
        public Hashtable GetTTThuoc(string pMaHH)
        {
            string pSQL = " SELECT kho.mahh, thuoc.tenhh, thuoc.tenhc, thuoc.dvt, kho.ngayhh,"
            + " toa.cachdung, toa.chongcd, toa.congthuc, toa.dangbc, toa.thantrong,"
            + " toa.tinhchat, toa.ttthuoc, toa.tacdungkmm, toa.chidinh"
            + " FROM current.dmkho as kho LEFT JOIN current.dmthuoc as thuoc"
            + " ON kho.mahh = thuoc.mahh"
            + " LEFT JOIN current.dmtoathuoc as toa ON kho.mahh = toa.mahh";


            return GetOneRowH(pSQL, "kho.mahh", pMaHH);
        }

        /// <summary>
        /// Lists groups whose kho is '01' or '06', sorted by name; any error gives null.
        /// </summary>
        public DataTable GetNhom()
        {
            dt = new DataTable();
            try
            {
                string strSQL = " SELECT manhom, tennhom FROM " + ClsTableName.tbl_dmnhomsp
                              + " WHERE (kho = '01' OR kho = '06') "
                              + " ORDER BY tennhom";

                cmd = new NpgsqlCommand(strSQL, bsConn);
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }


    }
}
