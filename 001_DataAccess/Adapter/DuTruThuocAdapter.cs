/*
 * Manages records kept in the tables named by tbl_c_dutru (headers) and tbl_c_dutruct (detail
 * lines), each scoped to the accounting month, year, unit and machine given to the constructor.
 * Detail edits are first staged per workstation in the T_bangtemp table through AddHangHoa,
 * AddTemp and UpdStatusTemp. Insert, Update and Delete then write or soft-delete the header and
 * its lines inside one Npgsql transaction and clear the staging rows. A separate group of methods
 * stamps, clears or rewrites the soctnb column of rows in tbl_c_pshdxn and tbl_c_chungtu, which
 * links those source rows to a document and hides them from GetTongHopXuat. Most queries are built
 * by string concatenation, while the staging-table methods bind named parameters.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data;
using Npgsql;
using NpgsqlTypes;
using System.Windows.Forms;
using LibraryApp;
using DataAccess.Adapter;

namespace DataAccess.Adapter
{
    /// <summary>
    /// Every query reads the period, unit and machine fields set once in the constructor, so one
    /// instance serves exactly one month, year, unit and workstation. The public methods that open
    /// a transaction do so on the shared bsConn. Npgsql allows one transaction per connection at a
    /// time, so they must not be called while another transaction is open on that connection.
    /// </summary>
    public class DuTruThuocAdapter : PgFunctions
    {
        /// <summary>
        /// Month and year as text. They are compared with thangkt and namkt in every period filter
        /// and are written into those columns on insert.
        /// </summary>
        private string strThang = "";
        private string strNam = "";
        /// <summary>
        /// Upper-cased DNS host name of the local computer. Together with strTenMay, it keys every
        /// staging row, so two workstations with the same strTenMay still keep separate staging
        /// data.
        /// </summary>
        private string sTenMayWin = "";
        /// <summary>
        /// Written to the module column of each staging row by AddTemp. No other method in this
        /// class reads that column back.
        /// </summary>
        private string sModule = "Treatment";
        private string strMaKhoa = "";
        private string strMaTuTruc = "";
        private string strMaPhong = "";
        /// <summary>
        /// Machine name passed by the caller. It is used in staging keys, in the capsoct counter
        /// lookups and as an argument to the generatesohd store function.
        /// </summary>
        private string strTenMay = "";
        private string strTaiKhoan = "";
        private string strLoaixnSTT = "";
        private string strMaKhoCP = "";
        private string strMaKhoCPCha = "";
        private string strMadvCP = "";
        /// <summary>
        /// Month and year joined with a slash. Only CheckKetChuyen receives it, to decide whether
        /// the current or the s_ tables are read.
        /// </summary>
        private string strThangLV = "";

        /// <summary>
        /// Column list for the header insert in the private Insert. Its order must match both the
        /// data array built there and aFieldType, position by position (14 entries each).
        /// </summary>
        private string[] aField = { "madv", "sohd", "ngaylap", "tungay",
                                    "denngay", "loaidt", "noitru", "khocp",
                                    "thangkt", "namkt", "taikhoan", "tenmay",
                                    "ghichu", "khoql" };

        /// <summary>
        /// Column list for each detail-line insert. It pairs by position with aFieldTypeCT and with
        /// the data1 array in the private Insert (12 entries each).
        /// </summary>
        private string[] aFieldCT = { "madv", "sohd", "ngaylap", "loaidt",
                                      "noitru", "khocp", "mahh", 
                                      "soluong", "thangkt", "namkt", 
                                      "taikhoan", "tenmay" };

        /// <summary>
        /// Column list for a new row in T_capsoct. It pairs with aFieldTypeHD and the dataHD array,
        /// in which stt is the converted sequence number and maloai is an empty string.
        /// </summary>
        private string[] aFieldHD = { "thangkt", "namkt", "loaixn", "tenmay",
                                      "stt", "maloai" };

        /// <summary>
        /// Npgsql types for aField, in the same order. noitru is sent as Numeric, and ngaylap,
        /// tungay and denngay are sent as Timestamp.
        /// </summary>
        private NpgsqlDbType[] aFieldType = {NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                                             NpgsqlDbType.Timestamp, NpgsqlDbType.Timestamp,
                                             NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, 
                                             NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, 
                                             NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                             NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                             NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                            };

        /// <summary>
        /// Types for aFieldCT. soluong is sent as Double, matching the double value produced for
        /// each line in the private Insert.
        /// </summary>
        private NpgsqlDbType[] aFieldTypeCT = {NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, 
                                             NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, 
                                             NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                                             NpgsqlDbType.Double, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                             NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };

        private NpgsqlDbType[] aFieldTypeHD = {NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                                             NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, 
                                             NpgsqlDbType.Varchar };

        /// <summary>
        /// Supplies the qualified table names for the header, detail, catalogue and source tables
        /// used throughout.
        /// </summary>
        private clsTableName oTableName = new clsTableName();
        /// <summary>
        /// Used only for CheckKetChuyen, which chooses between the current and s_ tables in the two
        /// report queries.
        /// </summary>
        private CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();

        /// <summary>
        /// pThang and pNam must not be null, because both are trimmed to build strThangLV. The
        /// remaining arguments are stored as given.
        /// </summary>
        public DuTruThuocAdapter(string pThang, string pNam, string pMaKhoa, string pMaPhong,
                                 string pTaiKhoan, string pTenMay)
        {
            bsConn = LibraryApp.ClsConnection.conn;
            strThang = pThang;
            strNam = pNam;
            // For example, pThang " 03" and pNam "2024" give "03/2024". strThang itself keeps the
            // untrimmed " 03".
            strThangLV = pThang.Trim() + "/" + pNam.Trim();
            strTenMay = pTenMay;
            this.strMaKhoa = pMaKhoa;
            this.strMaPhong = pMaPhong;
            this.strTaiKhoan = pTaiKhoan;
            sTenMayWin = System.Net.Dns.GetHostName().ToUpper();
        }

        /// <summary>
        /// Returns true when a non-deleted header already exists for the unit, type and calendar
        /// day of pNgayLap. The time of day is ignored because only the day, month and year parts
        /// are compared.
        /// </summary>
        public bool KiemTraDaCoDuTru(string pMaDV, string pLoaidt, int pNoiTru, DateTime pNgayLap)
        {
            bool bStatus = false;
            string strSql = "";

            try
            {
                // A negative pNoiTru drops the noitru condition, so headers of any noitru value
                // match. Zero or a positive value must match exactly.
                if (pNoiTru >= 0)
                {
                    // The date parts are concatenated as integers. For 2024-03-05 the conditions
                    // become day = 5, month = 3 and year = 2024.
                    strSql = " SELECT EXISTS( "
                           + " SELECT * FROM " + oTableName.tbl_c_dutru
                           + " WHERE madv = :madv "
                           + "       AND loaidt = :loaidt "
                           + "       AND coalesce(xoa, 0) = 0 "
                           + "       AND noitru = " + pNoiTru.ToString()
                           + "      AND date_part('day',ngaylap)   = " + pNgayLap.Day.ToString()
                           + "      AND date_part('month',ngaylap) = " + pNgayLap.Month.ToString()
                           + "      AND date_part('year',ngaylap)  = " + pNgayLap.Year.ToString()
                           + " ) ";
                }
                else
                {
                    strSql = " SELECT EXISTS( "
                           + " SELECT * FROM " + oTableName.tbl_c_dutru
                           + " WHERE madv = :madv "
                           + "       AND loaidt = :loaidt "
                           + "       AND coalesce(xoa, 0) = 0 "
                           + "      AND date_part('day',ngaylap)   = " + pNgayLap.Day.ToString()
                           + "      AND date_part('month',ngaylap) = " + pNgayLap.Month.ToString()
                           + "      AND date_part('year',ngaylap)  = " + pNgayLap.Year.ToString()
                           + " ) ";
                }

                NpgsqlCommand bsCmd = new NpgsqlCommand(strSql, this.bsConn);

                // Only madv and loaidt are bound as parameters; noitru and the date parts are
                // already literal numbers in the SQL text.
                bsCmd.Parameters.AddWithValue("madv", pMaDV);
                bsCmd.Parameters.AddWithValue("loaidt", pLoaidt);
                // EXISTS always returns exactly one boolean row, so the scalar is never null here.
                bStatus = Convert.ToBoolean(bsCmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException is caught and thrown again. Any other exception also
                // propagates unchanged, so the method never returns false because of an error.
                throw ex;
            }

            return bStatus;
        }

        /// <summary>
        /// Lists the non-deleted headers of unit pMaDV for the instance's period and the given
        /// type, ordered by date. noitru2 shows 'X' when noitru = 1 and an empty string otherwise.
        /// </summary>
        public DataTable GetDsDuTru(string pMaDV, string pMaTuTruc, int pNoiTru, string pLoaidt)
        {
            string pSql = "";
            // This C# comparison is case-sensitive. "DTKP" therefore takes the other branch, even
            // though the SQL in both branches lowercases loaidt before comparing.
            if (pLoaidt == "dtkp")
            {
                // For the "dtkp" type, khocp is looked up directly in the tbl_dmkhocp table, and
                // that table's diengiai becomes the description column.
                pSql = " select dt.madv, dt.sohd, dt.ngaylap, dt.khocp, dt.khoql, kcp.khocpc, "
                     + " kcp.diengiai, dt.manv, nv.holot || ' ' || nv.ten as hotennv, "
                     + " dt.ghichu, dt.trangthai as duyet, dt.trangthai, dt.taikhoan, dt.noitru, dt.tungay, dt.denngay, "
                     + " case when dt.noitru = 1 then 'X' ELSE '' END as noitru2 "
                     + " from " + oTableName.tbl_c_dutru + " dt "
                     + "    left join " + oTableName.tbl_dmnhanvien + " nv on dt.manv = nv.manv "
                     + "    left join " + oTableName.tbl_dmkhocp + " kcp on dt.khocp = kcp.khocp "
                     + " where coalesce(dt.xoa,0) = 0 "
                     + "   and dt.madv = '" + pMaDV + "' "
                     + "   and lower(dt.loaidt) = '" + pLoaidt.ToLower() + "' "
                     + "   and dt.thangkt = '" + strThang + "' "
                     + "   and dt.namkt = '" + strNam + "' "
                     + " order by dt.ngaylap ";
            }
            else
            {
                // For every other type, khocp is matched against madv in tbl_dmdonvi, which
                // supplies tendv as diengiai. The khocp of that unit then reaches tbl_dmkhocp for
                // khocpc. The result is also restricted to dt.khocp = pMaTuTruc.
                pSql = " select dt.madv, dt.sohd, dt.ngaylap, dt.khocp, dt.khoql, kcp1.khocpc, "
                    + " kcp.tendv as diengiai, dt.manv, nv.holot || ' ' || nv.ten as hotennv, "
                    + " dt.ghichu, dt.trangthai as duyet, dt.trangthai, dt.taikhoan, dt.noitru, dt.tungay, dt.denngay, "
                     + " case when dt.noitru = 1 then 'X' ELSE '' END as noitru2 "
                    + " from " + oTableName.tbl_c_dutru + " dt "
                    + "    left join " + oTableName.tbl_dmnhanvien + " nv on dt.manv = nv.manv "
                    + "    left join " + oTableName.tbl_dmdonvi + " kcp on dt.khocp = kcp.madv "
                    + "    left join " + oTableName.tbl_dmkhocp + " kcp1 on kcp.khocp = kcp1.khocp "
                    + " where coalesce(dt.xoa,0) = 0 "
                    + "   and dt.madv = '" + pMaDV + "' "
                    + "   and dt.khocp = '" + pMaTuTruc + "'"
                    + "   and lower(dt.loaidt) = '" + pLoaidt.ToLower() + "' "
                    + "   and dt.thangkt = '" + strThang + "' "
                    + "   and dt.namkt = '" + strNam + "' "
                    + " order by dt.ngaylap ";
            }

            DataTable dt = this.GetTable("", pSql);

            return dt;
        }

        /// <summary>
        /// Returns the non-deleted detail lines for a unit, type and noitru value in the current
        /// period, sorted by item name. The display name is shaped by the duoc.tenthuoc setting.
        /// </summary>
        public DataTable GetChungTuDetail(string pSoHD, string pMaDV, int pNoiTru, string pLoaidt)
        {
            string pSql = "";
            string pWhere = "";

            // Prefixing "0" lets an empty setting parse as 0, while "3" becomes "03", which is 3.
            // A non-numeric setting makes int.Parse throw.
            int nTenHH = int.Parse("0" + LibraryApp.ClsThamSo.GetThamSo("duoc.tenthuoc"));
            string pHH = "";
            // Each case builds the tenhh column from tenhh, tenhc and hamluong in a different
            // order. When dachat = 1, every case falls back to plain tenhh.
            switch (nTenHH)
            {
                case 0:
                case 1:
                    // Settings 0 and 1 yield tenhh in both CASE branches, so the name never
                    // depends on dachat for these values.
                    pHH = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhh END "; break;
                case 2:
                    pHH = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhc || ' (' || b.tenhh || ') ' END  "; break;
                case 3:
                    pHH = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhh || ' ' || b.hamluong END  "; break;
                case 4:
                    pHH = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhc || ' ' || b.hamluong || ' (' || b.tenhh || ') ' END  "; break;
                case 5:
                    pHH = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhc || ' (' || b.tenhh || ' ' || b.hamluong || ') ' END  "; break;
                case 6:
                    pHH = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhh || ' (' || b.tenhc || ') ' END  "; break;
                case 7:
                    pHH = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhh || ' ' || b.hamluong || ' (' || b.tenhc || ') ' END  "; break;
                case 8:
                    pHH = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhh || ' (' || b.tenhc || ' ' || b.hamluong || ') ' END  "; break;
                case 9:
                    pHH = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhc || ' (' || b.tenhc || ') ' || b.hamluong END  "; break;
                default:
                    // Any value above 9 (or a negative one) uses the same expression as setting 2.
                    pHH = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhc || ' (' || b.tenhh || ') ' END  "; break;
            }
            // An empty pSoHD drops the document filter, so lines of all documents for the unit,
            // type and noitru value in the period are returned.
            if (pSoHD != "")
                pWhere = " AND a.sohd = '" + pSoHD + "' ";
            else
                pWhere = "";

            // trangthai and change come back as the text '0' for every loaded line. AddHangHoa and
            // the private Insert compare trangthai with "2" when they decide which lines are still
            // active.
            pSql = "select a.sohd, a.mahh, a.soluong, a.soluongcap , "
                 + pHH + " as tenhh, b.dvt, b.kho, "
                 + "       b.kho || ' : ' || lk.diengiai as tenkho, "
                 + " cast(0 as varchar) as trangthai, cast(0 as varchar) as change, "
                 + " sohdc, makhc, tutrucc, COALESCE(maloai,'') as maloai "
                 + "     from " + oTableName.tbl_c_dutruct + " a "
                 + "     left outer join current.dmthuoc b on a.mahh = b.mahh "
                 + "     left outer join current.dmloaikhoql lk on b.kho = lk.kho "
                 + "     where a.madv ='" + pMaDV + "' "
                 + "      and a.xoa = 0 " + pWhere + " "
                 + "      and lower(a.loaidt) = '" + pLoaidt.ToLower() + "' "
                 + "      and a.noitru = " + pNoiTru.ToString() + " "
                 + "      and a.thangkt = '" + this.strThang + "' "
                 + "       and a.namkt = '" + this.strNam + "' "
                 + "     ORDER BY b.tenhh ASC ";

            return this.GetTable("", pSql);
        }

        /// <summary>
        /// Removes this workstation's staging rows for one document and type. The rows are matched
        /// on strTenMay, the host name and strMaKhoa, so other machines' staging rows stay.
        /// </summary>
        public void DeleteTemp(string pSoHD, string pLoaidt, NpgsqlTransaction pTrans)
        {
            string strSql = "delete from " + clsTableName.T_bangtemp
                          + " where sohd = :sohd "
                          + "   and  upper(loaixn) = :loaixn "
                          + "   and  tenmay   = :tenmay "
                          + "   and  tenmaywin   = :tenmaywin "
                          + "   and  madv   = :madv";

            NpgsqlCommand cmd = new NpgsqlCommand(strSql, this.bsConn);
            cmd.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = pSoHD ?? "";
            // Both sides are upper-cased, so a row stored by AddTemp as "dttt" matches pLoaidt
            // "DTTT" and the other way round.
            cmd.Parameters.Add("loaixn", NpgsqlDbType.Varchar).Value = pLoaidt.ToUpper();
            cmd.Parameters.Add("tenmay", NpgsqlDbType.Varchar).Value = strTenMay ?? "";
            cmd.Parameters.Add("tenmaywin", NpgsqlDbType.Varchar).Value = sTenMayWin ?? "";
            cmd.Parameters.Add("madv", NpgsqlDbType.Varchar).Value = strMaKhoa ?? "";
            // Attaching pTrans makes the delete commit or roll back together with the caller's
            // header and line writes.
            cmd.Transaction = pTrans;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Sets trangthai on the staging row of one item within a document for this workstation.
        /// pNgayLV must equal the ngaylv that AddTemp stored for that row.
        /// </summary>
        public void UpdStatusTemp(string pLoaidt, string pMahh, string pSoHD, DateTime pNgayLV,
                                  string pTrangThai, string pChange, NpgsqlTransaction pTrans)
        {
            string strSql = "update " + clsTableName.T_bangtemp + " set "
                          + "    trangthai = :trangthai "
                          + "where mahh   = :mahh "
                          + "   and  sohd   = :sohd "
                          + "   and  tenmay   = :tenmay "
                          + "   and  tenmaywin   = :tenmaywin "
                          + "   and  madv   = :madv "
                          + "   and  upper(loaixn) = :loaixn "
                          + "   and  ngaylv = :ngaylv ";

            NpgsqlCommand cmd = new NpgsqlCommand(strSql, this.bsConn);
            cmd.Parameters.Add("trangthai", NpgsqlDbType.Varchar).Value = pTrangThai ?? "";
            cmd.Parameters.Add("mahh", NpgsqlDbType.Varchar).Value = pMahh ?? "";
            cmd.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = pSoHD ?? "";
            cmd.Parameters.Add("tenmay", NpgsqlDbType.Varchar).Value = strTenMay ?? "";
            cmd.Parameters.Add("tenmaywin", NpgsqlDbType.Varchar).Value = sTenMayWin ?? "";
            cmd.Parameters.Add("madv", NpgsqlDbType.Varchar).Value = strMaKhoa ?? "";
            cmd.Parameters.Add("loaixn", NpgsqlDbType.Varchar).Value = pLoaidt.ToUpper();
            // The value is sent as a Date, so only the calendar day of pNgayLV takes part in the
            // match.
            cmd.Parameters.Add("ngaylv", NpgsqlDbType.Date).Value = pNgayLV;
            cmd.Transaction = pTrans;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Inserts one staging row for this workstation, carrying the current period, the unit and
        /// the module tag. AddHangHoa calls it for each new or replaced line unless pFormStatus is
        /// "S".
        /// </summary>
        public void AddTemp(string pFormStatus, string pLoaidt, string pSoHD, DateTime pNgayHD, string pMahh,
                            object pSoLuong, string pTrangThai, string pChange,
                            NpgsqlTransaction pTrans)
        {
            string strSql = " insert into " + clsTableName.T_bangtemp + @"
       (formstatus,mahh,soluong,sohd,ngaylv,loaixn,trangthai,change, module, tenmay, tenmaywin, thangkt, namkt, madv) "
                          + @" values (:formstatus,:mahh,:soluong,:sohd,:ngaylv,:loaixn,:trangthai,:change, :module, :tenmay, :tenmaywin, :thangkt, :namkt, :madv)";

            NpgsqlCommand cmd = new NpgsqlCommand(strSql, this.bsConn);
            cmd.Parameters.Add("formstatus", NpgsqlDbType.Varchar).Value = pFormStatus;
            cmd.Parameters.Add("mahh", NpgsqlDbType.Varchar).Value = pMahh;
            // soluong is passed as an object and typed as Numeric. AddHangHoa passes a double
            // here.
            cmd.Parameters.Add("soluong", NpgsqlDbType.Numeric).Value = pSoLuong;
            cmd.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = pSoHD;
            cmd.Parameters.Add("ngaylv", NpgsqlDbType.Date).Value = pNgayHD;
            // loaixn is stored exactly as passed. The other staging methods compare upper(loaixn)
            // with an upper-cased argument, so the case used here does not matter for later
            // matches.
            cmd.Parameters.Add("loaixn", NpgsqlDbType.Varchar).Value = pLoaidt;
            cmd.Parameters.Add("trangthai", NpgsqlDbType.Varchar).Value = pTrangThai;
            cmd.Parameters.Add("change", NpgsqlDbType.Varchar).Value = pChange;
            cmd.Parameters.Add("module", NpgsqlDbType.Varchar).Value = this.sModule;
            cmd.Parameters.Add("tenmay", NpgsqlDbType.Varchar).Value = strTenMay;
            cmd.Parameters.Add("tenmaywin", NpgsqlDbType.Varchar).Value = sTenMayWin;
            cmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = strThang;
            cmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = strNam;
            cmd.Parameters.Add("madv", NpgsqlDbType.Varchar).Value = strMaKhoa;
            cmd.Transaction = pTrans;

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns this workstation's staging rows for the type, unit and current period. Each row
        /// is joined to current.dmthuoc for tenhh and dvt, which stay null when the item code has
        /// no catalogue row.
        /// </summary>
        public DataTable CheckTemp(string pLoaidt)
        {
            string strSql = @"select a.mahh,b.tenhh,b.dvt,a.soluong,a.sohd,a.ngaylv,a.loaixn,a.trangthai,a.formstatus,a.change  "
                          + @"  from  " + clsTableName.T_bangtemp + @" a "
                          + @"  left join current.dmthuoc b on a.mahh = b.mahh "
                          + @"  where upper(a.loaixn) = :loaixn "
                          + @"    AND tenmay = :tenmay "
                          + @"    AND madv = :madv "
                          + @"    AND tenmaywin = :tenmaywin "
                          + @"    AND thangkt = :thangkt "
                          + @"    AND namkt = :namkt";

            NpgsqlCommand cmd = new NpgsqlCommand(strSql, this.bsConn);
            cmd.Parameters.Add("loaixn", NpgsqlDbType.Varchar).Value = pLoaidt.ToUpper();
            cmd.Parameters.Add("tenmay", NpgsqlDbType.Varchar).Value = strTenMay ?? "";
            cmd.Parameters.Add("madv", NpgsqlDbType.Varchar).Value = strMaKhoa ?? "";
            cmd.Parameters.Add("tenmaywin", NpgsqlDbType.Varchar).Value = sTenMayWin ?? "";
            cmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = strThang ?? "";
            cmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = strNam ?? "";
            // The adapter opens no transaction of its own; it runs the command on the shared
            // connection and fills a new table.
            DataTable pTable = new DataTable();
            NpgsqlDataAdapter pAdapter = new NpgsqlDataAdapter();
            pAdapter.SelectCommand = cmd;
            pAdapter.Fill(pTable);

            return pTable;
        }

        /// <summary>
        /// Adds an item line to the in-memory detail table pDtChiTiet. Earlier active lines for the
        /// same item are marked with trangthai 2, and staging rows are mirrored unless pStatus is
        /// "S", all in one transaction. pDtChiTiet must already have the mahh, tenhh, dvt, kho,
        /// tenkho, trangthai, change, soluong, sohdc, makhc and tutrucc columns.
        /// </summary>
        public void AddHangHoa(bool pSuaHang, string pStatus, string pLoaiDT, DateTime pNgayLV,
                               string pSoHD, string pMaHangUpdate, double pSoLuongUpDate,
                               string pMaHang, string pTenHH, string pDVT,
                               string pKho, string pTenKho, double pSoLuong,
                               string pSoHDC, string pMaKHC, string pTuTrucC, DataTable pDtChiTiet,
                               string pKhoCP)
        {
            NpgsqlTransaction pTrans = null;

            try
            {
                pTrans = bsConn.BeginTransaction();

                // In edit mode the line being replaced is the one whose item code is
                // pMaHangUpdate. The new line keeps pSoLuong as given, and the old quantity is not
                // added to it.
                if (pSuaHang)
                {
                    foreach (DataRow pR in pDtChiTiet.Rows)
                    {
                        string sTrangThai = pR["trangthai"]?.ToString() ?? "";
                        string sMaKho = pR["mahh"]?.ToString() ?? "";

                        // Lines already marked 2 are skipped, so repeated edits never mark or
                        // stage the same old line twice.
                        if (sTrangThai != "2" && sMaKho == pMaHangUpdate)
                        {
                            // When pStatus is "S", only the DataTable is changed and the staging
                            // table is left alone.
                            if (pStatus != "S")
                            {
                                UpdStatusTemp(pLoaiDT, sMaKho, pSoHD,
                                              pNgayLV, "2", "1", pTrans);
                            }
                            // The integer 2 is stored, and its text "2" is what every later
                            // trangthai check compares with.
                            pR["trangthai"] = 2;
                        }
                    }

                    DataRow pRow = pDtChiTiet.NewRow();
                    pRow["mahh"] = pMaHang;
                    pRow["tenhh"] = pTenHH;
                    pRow["dvt"] = pDVT;
                    pRow["kho"] = pKho;
                    pRow["tenkho"] = pTenKho;
                    pRow["trangthai"] = 1;
                    pRow["change"] = 1;
                    pRow["soluong"] = pSoLuong;
                    pRow["sohdc"] = pSoHDC;
                    pRow["makhc"] = pMaKHC;
                    pRow["tutrucc"] = pTuTrucC;
                    pDtChiTiet.Rows.Add(pRow);
                    // AcceptChanges sets every row to Unchanged, so later code cannot tell from
                    // RowState which lines were added here.
                    pDtChiTiet.AcceptChanges();

                    if (pStatus != "S")
                    {
                        AddTemp(pStatus, pLoaiDT, pSoHD, pNgayLV, pMaHang, pSoLuong, "1", "1"
                            , pTrans);
                    }
                }
                else
                {                    
                    // In add mode an existing active line for the same item is merged: its
                    // quantity is added to the new line and the old line is marked 2.
                    double sluongmathang = 0;
                    string mahangnhap = pMaHang;

                    foreach (DataRow dr in pDtChiTiet.Rows)
                    {
                        string itrangthai = dr["trangthai"]?.ToString() ?? "";
                        string mahang = dr["mahh"]?.ToString() ?? "";

                        if (itrangthai != "2" && mahangnhap == mahang)
                        {
                            if (pStatus != "S")
                            {
                                UpdStatusTemp(pLoaiDT, mahang, pSoHD,
                                              pNgayLV, "2", "1", pTrans);
                            }

                            // For example, active lines of 3 and 2 for the same item plus pSoLuong
                            // 5 give a new line of 10, and both old lines become trangthai 2.
                            sluongmathang += Convert.ToDouble(dr["soluong"]);
                            dr["trangthai"] = 2;
                        }
                    }

                    pSoLuong += sluongmathang;

                    DataRow pRow = pDtChiTiet.NewRow();
                    pRow["mahh"] = pMaHang;
                    pRow["tenhh"] = pTenHH;
                    pRow["dvt"] = pDVT;
                    pRow["kho"] = pKho;
                    pRow["tenkho"] = pTenKho;
                    pRow["trangthai"] = 1;
                    pRow["change"] = 1;
                    pRow["soluong"] = pSoLuong;
                    pRow["sohdc"] = pSoHDC;
                    pRow["makhc"] = pMaKHC;
                    pRow["tutrucc"] = pTuTrucC;
                    pDtChiTiet.Rows.Add(pRow);
                    pDtChiTiet.AcceptChanges();

                    if (pStatus != "S")
                    {
                        AddTemp(pStatus, pLoaiDT, pSoHD, pNgayLV, pMaHang, pSoLuong, "1", "1"
                            , pTrans);
                    }
                }

                // The commit covers only the staging-table writes. The DataTable edits above are
                // made immediately.
                pTrans.Commit();
            }
            catch (Exception ex)
            {
                // A rollback undoes only the database writes; rows already changed in pDtChiTiet
                // stay changed. The error is shown in a message box and not thrown again, so
                // callers see a normal return.
                pTrans.Rollback();
                MsgBoxAdv.Error("Lỗi thêm thuốc, VTTH.", ex);
            }
        }

        /// <summary>
        /// Returns true when current.capsoct already holds a row for the given month, year, machine
        /// and type. loaixn is compared exactly, without case folding.
        /// </summary>
        public bool SelectCapsoCT(string pThang, string pNam, string pTenmay, string pLoaixn, 
                                  NpgsqlTransaction pTrans)
        {
            string strSql = "";

            strSql = "select *  "
                + "from current.capsoct a "
                + "where a.thangkt = '" + pThang + "' "
                + "  and a.namkt     = '" + pNam + "' "
                + "  and a.tenmay    = '" + pTenmay + "' "
                + "  and a.loaixn    = '" + pLoaixn + "'";

            // The row is read through the caller's transaction, so a counter row inserted earlier
            // in that transaction is visible here.
            Hashtable pList = base.GetOneRow(strSql, pTrans);
            if (pList != null && pList.Count > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Same check as the other overload, but it uses the instance's period and machine and the
        /// T_capsoct table name.
        /// </summary>
        public bool SelectCapsoCT(string pLoaidt, NpgsqlTransaction pTrans)
        {
            string strSql = "";

            strSql = "select * from " + clsTableName.T_capsoct + " a "
                + "where a.thangkt = '" + this.strThang + "' "
                + "  and a.namkt     = '" + this.strNam + "' "
                + "  and a.tenmay    = '" + this.strTenMay + "' "
                + "  and a.loaixn    = '" + pLoaidt + "'";


            Hashtable pList = base.GetOneRow(strSql, pTrans);
            if (pList != null && pList.Count > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Returns whatever single value the generatesohd store function yields for the instance's
        /// month, year and machine and the given type, with an empty fifth argument. strSchema
        /// prefixes the function name.
        /// </summary>
        public object GenerateSoHD(string pLoaidt)
        {
            try
            {
                return this.GetOneValueStore(strSchema + "generatesohd", new object[] { strThang, strNam, strTenMay, pLoaidt, "" });
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Saves a new document in one transaction: the header, the sequence counter and all active
        /// lines, and it clears the staging rows. Any failure rolls back all of these writes and is
        /// thrown to the caller.
        /// </summary>
        public void Insert(string pSTT, string pMaDV, string pSoHD, DateTime pNgayLap,
                           DateTime pTuNgay, DateTime pDenNgay, string pLoaiDT,
                           int pNoiTru, string pGhiChu, string pKhoCP, string pKhoQL, 
                           DataTable pDtChiTiet)
        {
            // The transaction is opened before the try, so a failure to open it reaches the caller
            // directly.
            NpgsqlTransaction pTrans = bsConn.BeginTransaction();

            try
            {
                this.Insert(true, pSTT, pMaDV, pSoHD, pNgayLap, pTuNgay, pDenNgay,
                            pLoaiDT, pNoiTru, pGhiChu, pKhoCP, pKhoQL, pDtChiTiet, pTrans);

                // The private Insert has already cleared these staging rows. Running the same
                // delete again inside the transaction leaves nothing to remove.
                this.DeleteTemp(pSoHD, pLoaiDT, pTrans);

                pTrans.Commit();
            }
            catch (Exception ex)
            {
                pTrans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Writes a header row and one detail row per active line of pDtChiTiet inside the caller's
        /// transaction. When pStatus is true, it also records pSTT as the latest sequence number
        /// for the type and machine.
        /// </summary>
        private void Insert(bool pStatus, string pSTT, string pMaDV, string pSoHD, 
                            DateTime pNgayLap, DateTime pTuNgay, DateTime pDenNgay, 
                            string pLoaiDT, int pNoiTru, string pGhiChu, string pKhoCP,
                            string pKhoQL, DataTable pDtChiTiet, NpgsqlTransaction pTrans)
        {
            string strSql = "";
            string mahang = "";

            try
            {
                // The order here is fixed by aField and aFieldType. Moving one entry without the
                // matching column and type would write values into the wrong columns.
                object[] data = { pMaDV, pSoHD, pNgayLap, pTuNgay, pDenNgay,
                                  pLoaiDT, pNoiTru, pKhoCP, this.strThang, this.strNam,
                                  this.strTaiKhoan, this.strTenMay, pGhiChu, pKhoQL };

                this.PgInsert(aField, aFieldType, oTableName.tbl_c_dutru, data, pTrans);

                // Update passes false with an empty pSTT, so editing a document never changes the
                // sequence counter.
                if (pStatus)
                {
                    if (this.SelectCapsoCT(pLoaiDT, pTrans) == true)
                    {
                        // Convert.ToInt32 throws on an empty or non-numeric pSTT, which aborts the
                        // whole save. The update matches loaixn and tenmay case-insensitively.
                        strSql = "update " + clsTableName.T_capsoct + " set "
                               + "  stt = " + Convert.ToInt32(pSTT).ToString() + " "
                               + "where thangkt = '" + strThang + "' "
                               + "and   namkt   = '" + strNam + "' "
                               + "and   upper(loaixn)  = '" + pLoaiDT.ToUpper() + "' "
                               + "and   upper(tenmay) = '" + strTenMay.ToUpper() + "'";

                        this.PgUpdate(strSql, pTrans);

                    }
                    else
                    {
                        // When no counter row exists yet for this month, year, type and machine,
                        // one is created with stt = pSTT and an empty maloai.
                        object[] dataHD = { this.strThang, this.strNam, pLoaiDT, this.strTenMay, Convert.ToInt32(pSTT), "" };

                        this.PgInsert(aFieldHD, aFieldTypeHD, clsTableName.T_capsoct, dataHD, pTrans);
                    }
                }

                // pDtChiTiet is expected to hold mahh, sohd, trangthai and soluong columns. A
                // missing column throws and the caller's transaction is rolled back.
                foreach (DataRow dr in pDtChiTiet.Rows)
                {
                    mahang = dr["mahh"]?.ToString() ?? "";

                    // A line is skipped here only when its item code is empty and its sohd differs
                    // from pSoHD. An empty-code line of this document continues to the trangthai
                    // check.
                    if (mahang == "" && (dr["sohd"]?.ToString() ?? "") != pSoHD)
                        continue;

                    // Lines with trangthai 2 have been replaced by AddHangHoa and are not written.
                    if ((dr["trangthai"]?.ToString() ?? "") != "2")
                    {
                        // Prefixing "0" turns an empty or null quantity into 0, while "5" becomes
                        // "05", which is 5, and "1.5" becomes "01.5". The value is parsed with the
                        // current culture.
                        double soluong_tmp = Convert.ToDouble("0" + dr["soluong"]?.ToString());

                        object[] data1 = { pMaDV, pSoHD, pNgayLap, pLoaiDT, pNoiTru, pKhoCP,
                                           dr["mahh"], soluong_tmp, strThang, strNam, 
                                           strTaiKhoan, strTenMay };

                        this.PgInsert(aFieldCT, aFieldTypeCT, oTableName.tbl_c_dutruct, data1, pTrans);
                    }
                }

                // Clearing the staging rows in the same transaction keeps them in place if any
                // line insert fails.
                this.DeleteTemp(pSoHD, pLoaiDT, pTrans);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Soft-deletes a document's header and lines. It then clears the soctnb marks that begin
        /// with pSoHD on source rows of cupboard pMaTuTruc, all in one transaction that rolls back
        /// and rethrows on error.
        /// </summary>
        public void Delete(string pLoaidt, string pMaTuTruc, string pMaDV, string pSoHD, DateTime pNgayLap, 
                           string pTenMay, DataTable pDtChiTiet)
        {
            NpgsqlTransaction pTrans = bsConn.BeginTransaction();

            try
            {
                Delete(true, pLoaidt, pMaDV, pSoHD, pNgayLap, pDtChiTiet, pTrans);
                // Passing pSoHD as the prefix releases the source rows that UpdateDuTru stamped
                // for this document, so they appear again in GetTongHopXuat.
                DeleteDuTru(pMaTuTruc, pSoHD, pTenMay, pTrans);

                pTrans.Commit();
            }
            catch (Exception ex)
            {
                pTrans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Marks the header and its lines as deleted with the current timestamp. Only rows still at
        /// xoa = 0 are touched, so a second call changes nothing.
        /// </summary>
        private void Delete(bool pStatus, string pLoaidt, string pMaDV, string pSoHD,
                            DateTime pNgayLap, DataTable pDtChiTiet, NpgsqlTransaction pTrans)
        {
            string strSql = "";

            try
            {
                // The header is matched by document number, calendar day of ngaylap, exact type
                // and unit.
                strSql = "update " + oTableName.tbl_c_dutru + " set "
                       + " xoa = 1, ngayxoa  = CURRENT_TIMESTAMP "
                       + "where sohd = '" + pSoHD + "' "
                       + "      and   date_part('day',ngaylap)   = " + pNgayLap.Day.ToString() + " "
                       + "      and   date_part('month',ngaylap) = " + pNgayLap.Month.ToString() + " "
                       + "      and   date_part('year',ngaylap)  = " + pNgayLap.Year.ToString() + " "
                       + "      and   loaidt = '" + pLoaidt + "' "
                       + "      and   madv = '" + pMaDV + "' "
                       + "      and   xoa = 0 ";

                this.PgUpdate(strSql, pTrans);

                // The lines use the same match as the header, so lines are found only when their
                // own ngaylap falls on the same day as pNgayLap.
                strSql = "update " + oTableName.tbl_c_dutruct + " set "
                       + "  xoa = 1, ngayxoa = CURRENT_TIMESTAMP "
                       + " where  sohd = '" + pSoHD + "' "
                       + "       and   date_part('day',ngaylap)   = " + pNgayLap.Day.ToString() + " "
                       + "       and   date_part('month',ngaylap) = " + pNgayLap.Month.ToString() + " "
                       + "       and   date_part('year',ngaylap)  = " + pNgayLap.Year.ToString() + " "
                       + "       and   loaidt = '" + pLoaidt + "' "
                       + "       and   madv = '" + pMaDV + "' "
                       + "       and   xoa = 0 ";

                this.PgUpdate(strSql, pTrans);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Replaces a document by soft-deleting its current header and lines and inserting new rows
        /// with the same number from pDtChiTiet. The old rows stay in the tables with xoa = 1.
        /// </summary>
        public void Update(string pLoaidt, string pMaDV, string pSoHD, DateTime pNgayLap, DateTime pTuNgay,
                           DateTime pDenNgay, string pGhiChu, int pNoiTru, DataTable pDtChiTiet, string pKhoCP, string pKhoQL)
        {
            NpgsqlTransaction pTrans = bsConn.BeginTransaction();

            try
            {
                // The delete must come first. Afterwards, only the rows inserted next are at xoa =
                // 0, so readers do not see the old and new versions together.
                this.Delete(false, pLoaidt, pMaDV, pSoHD, pNgayLap, pDtChiTiet, pTrans);
                this.Insert(false, "", pMaDV, pSoHD, pNgayLap, pTuNgay, pDenNgay, pLoaidt,
                           pNoiTru, pGhiChu, pKhoCP, pKhoQL, pDtChiTiet, pTrans);
                pTrans.Commit();
            }
            catch (Exception ex)
            {
                pTrans.Rollback();
                // Errors are rolled back and shown in a message box but not rethrown, so the
                // caller cannot tell that the save failed.
                MsgBoxAdv.Error("Không thể cập nhật !", ex);
            } 
        }

        /// <summary>
        /// Sets duyet = 1 on the matching header in its own transaction, which is rolled back and
        /// rethrown on error.
        /// </summary>
        public void UpdateDaIn(string pSoHD, string pLoaidt, DateTime pNgayLap)
        {
            NpgsqlTransaction pTrans = bsConn.BeginTransaction();
            try
            {
                this.UpdateDaIn(pSoHD, pLoaidt, pNgayLap, pTrans);

                pTrans.Commit();
            }
            catch (Exception ex)
            {
                pTrans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// The document number is compared case-insensitively. The date, period and type must match
        /// exactly, and only the header row changes, not its lines.
        /// </summary>
        private void UpdateDaIn(string pSoHD, string pLoaidt, DateTime pNgayLap, NpgsqlTransaction pTrans)
        {
            string strSql = "update " + oTableName.tbl_c_dutru + " set "
                          + "  duyet = 1 "
                          + "where upper(sohd) = '" + pSoHD.ToUpper() + "' "
                          + "       and   date_part('day',ngaylap)   = " + pNgayLap.Day.ToString() + " "
                          + "       and   date_part('month',ngaylap) = " + pNgayLap.Month.ToString() + " "
                          + "       and   date_part('year',ngaylap)  = " + pNgayLap.Year.ToString() + " "
                          + "       and   thangkt = '" + this.strThang + "' "
                          + "       and   namkt   = '" + this.strNam + "' "
                          + "       and   loaidt = '" + pLoaidt + "' "
                          + "       and   xoa = 0 ";

            this.PgUpdate(strSql, pTrans);
        }

        /// <summary>
        /// Totals soluong and soluongcap per item for rows with noitru = 1 of the instance's unit,
        /// period and given type. The rows come from the current or s_ detail table, as
        /// CheckKetChuyen decides.
        /// </summary>
        public DataTable GetBaoCaoDuTru(int pTuNgay, int pDenNgay, string pLoaidt, string pMaTuTruc)
        {
            string strSql = "";
            string strWhere = "";

            string ctTbl;
            // When CheckKetChuyen returns true for the period, the s_ detail table is read instead
            // of the current one.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
                ctTbl = oTableName.tbl_c_dutruct;
            else ctTbl = oTableName.tbl_s_dutruct;

            string mhTbl = oTableName.tbl_dmthuoc;
            string lkqlTbl = oTableName.tbl_dmloaikhoql;
            string nhTbl = oTableName.tbl_dmnhomsp;

            // Either bound at 0 turns off the date filter, so the whole period is summed.
            if (pDenNgay == 0 || pTuNgay == 0)
                strWhere = "";
            else
            {
                // Bounds are yyyymmdd integers compared with ngaylap formatted the same way. For
                // example, 20240301 and 20240331 cover all of March 2024, inclusive.
                strWhere = "      AND cast(to_char(hd.ngaylap, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString()
                         + "      AND cast(to_char(hd.ngaylap, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString();
            }

            // loaidt is also in GROUP BY and the WHERE already limits it to pLoaidt, so each CASE
            // always takes the sum branch. Results are ordered by khoql, group name and item name.
            strSql = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, hh.kho, hh.khoql, khoql.diengiai as tenkhoql, "
                   + "  CASE WHEN hd.loaidt = '" + pLoaidt + "' THEN sum(hd.soluong) ELSE 0.0 END as soluong, "
                   + "  CASE WHEN hd.loaidt = '" + pLoaidt + "' THEN sum(hd.soluongcap) ELSE 0.0 END as soluongcap "
                   + "FROM " + ctTbl + " hd "
                   + "LEFT JOIN " + mhTbl + " hh ON hd.mahh = hh.mahh "
                   + "LEFT JOIN " + lkqlTbl + " khoql ON hh.kho = khoql.kho "
                   + "LEFT JOIN " + nhTbl + " nh ON hh.manhom = nh.manhom "
                   + "WHERE hd.noitru = 1 "
                   + "       AND hd.loaidt = '" + pLoaidt + "' "
                   + "      AND hd.xoa = 0 "
                   + "      AND hd.thangkt = '" + strThang + "'"
                   + "     AND hd.namkt = '" + strNam + "' "
                   + "     AND hd.madv = '" + strMaKhoa + "' " + strWhere
                   + " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, "
                   + "      hh.kho, hh.khoql, khoql.diengiai , hd.loaidt "
                   + " ORDER BY hh.khoql, nh.tennhom, hh.tenhh ";

            DataTable dt = this.GetTable(strSql);

            return dt;
        }

        /// <summary>
        /// Lists the source rows in tbl_c_pshdxn that are not yet linked for cupboard pTuTruc
        /// within a time range and period, one row per document, item and transaction type. The
        /// quantity is positive for type 'xbb' and negative for the others.
        /// </summary>
        public DataTable GetTongHopXuat(double pTuNgay, double pDenNgay, string pTuTruc, string pMaKho,
                                        string pNoiTru, string pKhoCP, int pNKho, string pLoaiXN,
                                        string pThangKT, string pNamKT)
        {
            string strSql = "";
            string xTbl = oTableName.tbl_c_pshdxn;
            string mhTbl = oTableName.tbl_dmthuoc;
            string kqlTbl = oTableName.tbl_dmloaikhoql;
            string colXN = "";

            // Either string gives the same signed sum; only the letter case and the spacing
            // differ.
            if ((LibraryApp.ClsThamSo.GetThamSo("mabvbh") ?? "") == "87014")
                colXN = "(CASE WHEN ps.loaixn = 'xbb' THEN Sum(ps.soluong) ELSE -Sum(soluong) END) AS soluong ";
            else
                colXN = "case when ps.loaixn = 'xbb' then sum(ps.soluong) else -sum(soluong) end as soluong ";

            // The four branches differ only in whether current.dmkho is joined and filtered by
            // pKhoCP (pNKho > 0) and whether hh.kho must equal pMaKho.
            if (pMaKho == "")
            {
                if (pNKho > 0)
                {
                    // pTuNgay and pDenNgay are yyyyMMddHHmmss numbers, for example 20240301000000
                    // to 20240331235959. pNoiTru is placed directly after IN, so it must include
                    // its own parentheses, for example "(0,1)". pLoaiXN goes inside parentheses
                    // and must be a list of quoted values.
                    strSql = " SElECT ps.sohd, ps.makh, ps.mahh, hh.tenhh, hh.dvt, hh.kho, "
                           + "hh.kho || ' : '|| lk.diengiai as tenkho, ps.loaixn, "
                           + " '[' || ps.sohd || ']: ' || bn.holot || ' ' || bn.ten as hoten, "
                           + colXN
                           + "FROM " + xTbl + " ps "
                           + "     LEFT JOIN " + mhTbl + " hh ON ps.mahh = hh.mahh "
                           + "     LEFT JOIN " + kqlTbl + " lk ON hh.kho = lk.kho "
                           + "     LEFT JOIN current.dmkho kh ON ps.mahh = kh.mahh "
                           + "     LEFT JOIN current.dmbenhnhan bn ON ps.mabn = bn.mabn "
                           + "WHERE COALESCE(ps.xoa,0) = 0 "
                           + "      AND cast(to_char(ps.giolap, 'yyyyMMddHH24miss') as numeric) >= " + pTuNgay.ToString() + " "
                           + "     AND cast(to_char(ps.giolap, 'yyyyMMddHH24miss') as numeric) <= " + pDenNgay.ToString() + " "
                           + "     AND COALESCE(ps.toatutruc, 0) != 0 "
                           + "     AND COALESCE(ps.noitru, 0) IN " + pNoiTru + " "
                           + "     AND COALESCE(ps.tutruc,'') = '" + pTuTruc + "' "
                           + "     AND COALESCE(kh.makho,'') = '" + pKhoCP + "' "
                           + "     AND COALESCE(ps.soctnb, '') = '' "
                           + "      AND ps.thangkt = '" + pThangKT + "' "
                           + "      AND ps.namkt = '" + pNamKT + "' "
                           + "      AND ps.loaixn IN (" + pLoaiXN + ")"
                           + " GROUP BY ps.sohd, ps.makh, ps.mahh, hh.tenhh, hh.dvt, hh.kho, lk.diengiai, ps.loaixn, bn.holot, bn.ten "
                           + " ORDER BY hh.kho, hh.tenhh";
                }
                else
                {
                    strSql = " SElECT ps.sohd, ps.makh, ps.mahh, hh.tenhh, hh.dvt, hh.kho, "
                           + "hh.kho || ' : '|| lk.diengiai as tenkho, ps.loaixn, "
                           + " '[' || ps.sohd || ']: ' || bn.holot || ' ' || bn.ten as hoten, "
                           + colXN
                           + "FROM " + xTbl + " ps "
                           + "     LEFT JOIN " + mhTbl + " hh ON ps.mahh = hh.mahh "
                           + "     LEFT JOIN " + kqlTbl + " lk ON hh.kho = lk.kho "
                           + "     LEFT JOIN current.dmbenhnhan bn ON ps.mabn = bn.mabn "
                           + "WHERE COALESCE(ps.xoa,0) = 0 "
                           + "      AND cast(to_char(ps.giolap, 'yyyyMMddHH24miss') as numeric) >= " + pTuNgay.ToString() + " "
                           + "     AND cast(to_char(ps.giolap, 'yyyyMMddHH24miss') as numeric) <= " + pDenNgay.ToString() + " "
                           + "     AND COALESCE(ps.toatutruc, 0) !=0 "
                           + "     AND COALESCE(ps.noitru, 0) IN " + pNoiTru + " "
                           + "     AND COALESCE(ps.tutruc,'') = '" + pTuTruc + "' "
                           + "      AND ps.thangkt = '" + pThangKT + "' "
                           + "      AND ps.namkt = '" + pNamKT + "' "
                           + "     AND COALESCE(ps.soctnb, '') = '' "
                           + "      AND ps.loaixn IN (" + pLoaiXN + ")"
                           + " GROUP BY ps.sohd, ps.makh, ps.mahh, hh.tenhh, hh.dvt, hh.kho, lk.diengiai, ps.loaixn , bn.holot, bn.ten "
                           + " ORDER BY hh.kho, hh.tenhh";

                }
            }
            else
            {
                // A non-empty pMaKho adds the hh.kho filter only when pNKho > 0 as well; the last
                // branch ignores pMaKho.
                if (pNKho > 0)
                {
                    strSql = " SElECT ps.sohd, ps.makh, ps.mahh, hh.tenhh, hh.dvt, hh.kho, "
                           + "hh.kho || ' : '|| lk.diengiai as tenkho, ps.loaixn, "
                           + " '[' || ps.sohd || ']: ' || bn.holot || ' ' || bn.ten as hoten, "
                           + colXN
                           + "FROM " + xTbl + " ps "
                           + "     LEFT JOIN " + mhTbl + " hh ON ps.mahh = hh.mahh "
                           + "     LEFT JOIN " + kqlTbl + " lk ON hh.kho = lk.kho "
                           + "     LEFT JOIN current.dmkho kh ON ps.mahh = kh.mahh "
                           + "     LEFT JOIN current.dmbenhnhan bn ON ps.mabn = bn.mabn "
                           + "WHERE COALESCE(ps.xoa,0) = 0 "
                           + "      AND cast(to_char(ps.giolap, 'yyyyMMddHH24miss') as numeric) >= " + pTuNgay.ToString() + " "
                           + "     AND cast(to_char(ps.giolap, 'yyyyMMddHH24miss') as numeric) <= " + pDenNgay.ToString() + " "
                           + "     AND COALESCE(ps.toatutruc, 0) != 0 "
                           + "     AND COALESCE(ps.noitru, 0) IN " + pNoiTru + " "
                           + "     AND COALESCE(ps.tutruc,'') = '" + pTuTruc + "' "
                           + "     AND COALESCE(kh.makho,'') = '" + pKhoCP + "' "
                           + "      AND ps.thangkt = '" + pThangKT + "' "
                           + "      AND ps.namkt = '" + pNamKT + "' "
                           + "     AND COALESCE(ps.soctnb, '') = '' "
                           + "     AND COALESCE(hh.kho,'') ='" + pMaKho + "'"
                           + "      AND ps.loaixn IN (" + pLoaiXN + ")"
                           + " GROUP BY ps.sohd, ps.makh, ps.mahh, hh.tenhh, hh.dvt, hh.kho, lk.diengiai, ps.loaixn, bn.holot, bn.ten  "
                           + " ORDER BY hh.kho, hh.tenhh";
                }
                else
                {
                    strSql = " SElECT ps.sohd, ps.makh, ps.mahh, hh.tenhh, hh.dvt, hh.kho, "
                           + "hh.kho || ' : '|| lk.diengiai as tenkho, ps.loaixn, "
                           + " '[' || ps.sohd || ']: ' || bn.holot || ' ' || bn.ten as hoten, "
                           + colXN
                           + "FROM " + xTbl + " ps "
                           + "     LEFT JOIN " + mhTbl + " hh ON ps.mahh = hh.mahh "
                           + "     LEFT JOIN " + kqlTbl + " lk ON hh.kho = lk.kho "
                           + "     LEFT JOIN current.dmbenhnhan bn ON ps.mabn = bn.mabn "
                           + "WHERE COALESCE(ps.xoa,0) = 0 "
                           + "      AND cast(to_char(ps.giolap, 'yyyyMMddHH24miss') as numeric) >= " + pTuNgay.ToString() + " "
                           + "     AND cast(to_char(ps.giolap, 'yyyyMMddHH24miss') as numeric) <= " + pDenNgay.ToString() + " "
                           + "     AND COALESCE(ps.toatutruc, 0) != 0 "
                           + "     AND COALESCE(ps.noitru, 0) IN " + pNoiTru + " "
                           + "     AND COALESCE(ps.tutruc,'') = '" + pTuTruc + "' "
                           + "      AND ps.thangkt = '" + pThangKT + "' "
                           + "      AND ps.namkt = '" + pNamKT + "' "
                           + "     AND COALESCE(ps.soctnb, '') = '' "
                           + "      AND ps.loaixn IN (" + pLoaiXN + ")"
                           + " GROUP BY ps.sohd, ps.makh, ps.mahh, hh.tenhh, hh.dvt, hh.kho, lk.diengiai, ps.loaixn, bn.holot, bn.ten "
                           + " ORDER BY hh.kho, hh.tenhh";
                }

            }

            // Rows whose soctnb is already set are excluded by every branch, so rows stamped by
            // UpdateDuTru drop out of later listings.
            DataTable dt = this.GetTable(strSql);

            return dt;
        }

        /// <summary>
        /// Stamps soctnb on the source rows of one document, customer code and item in cupboard
        /// pTuTruc, committing in its own transaction. Only rows with toatutruc = 1 and xoa = 0
        /// change.
        /// </summary>
        public void UpdateDuTru(string pTuTruc, string pSoHD, string sohd, string makh, string mahh, int pGiaTri, string pTenMay)
        {
            NpgsqlTransaction pTrans = bsConn.BeginTransaction();
            // The stamp is the two strings joined, for example "DT01" and "PC1" give "DT01PC1".
            // DeleteDuTru later matches on the "DT01" prefix.
            string strSql = "update " + oTableName.tbl_c_pshdxn + " set "
                + "  soctnb = '" + pSoHD + pTenMay + "' "
                + "where sohd = '" + sohd + "' "
                + "  and makh = '" + makh + "' "
                + "  and mahh = '" + mahh + "' "
                + "  and coalesce(toatutruc,0) = 1  "
                + "  and tutruc = '" + pTuTruc + "' "
                + "  and xoa = 0 ";

            try
            {
                this.PgUpdate(strSql, pTrans);
                pTrans.Commit();
            }
            catch (Exception ex)
            {
                pTrans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Clears the soctnb stamp on the source rows in both tbl_c_pshdxn and tbl_c_chungtu whose
        /// trimmed stamp starts with pSoHD, within the caller's transaction.
        /// </summary>
        private void DeleteDuTru(string pTuTruc, string pSoHD, string pTenMay, NpgsqlTransaction pTrans)
        {
            try
            {
                // For pSoHD "DT01", substr(trim(soctnb), 1, 4) is compared with 'DT01', so
                // "DT01PC1" matches. An empty pSoHD matches every non-null stamp for the cupboard,
                // and a null soctnb never matches.
                string strSql = "update " + oTableName.tbl_c_pshdxn + " set "
                    + "  soctnb = '' "
                    + "where substr(trim(soctnb),1,length('" + pSoHD + "')) = '" + pSoHD + "' "
                    + "  and coalesce(toatutruc,0) = 1  "
                    + "  and tutruc = '" + pTuTruc + "' "
                    + "  and xoa = 0 ";

                string strSql1 = "update " + oTableName.tbl_c_chungtu + " set "
                    + "  soctnb = '' "
                    + "where substr(trim(soctnb),1,length('" + pSoHD + "')) = '" + pSoHD + "' "
                    + "  and coalesce(toatutruc,0) = 1  "
                    + "  and tutruc = '" + pTuTruc + "' "
                    + "  and xoa = 0 ";

                // Both updates share pTrans, so the two tables are cleared together or not at all.
                this.PgUpdate(strSql, pTrans);
                this.PgUpdate(strSql1, pTrans);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Clears the stamp for one item in cupboard pTuTruc in its own transaction. Both the
        /// stamps starting with pSoHD and the exact stamp 'dangdutru' followed by pTenMay are
        /// cleared.
        /// </summary>
        public void DeleteDuTruOne(string pTuTruc, string pSoHD, string mahh, string pTenMay)
        {
            NpgsqlTransaction pTrans = bsConn.BeginTransaction();
            string strSql = "update " + oTableName.tbl_c_pshdxn + " set "
                + "soctnb = '' "
                + "where substr(trim(soctnb),1,length('" + pSoHD + "')) = '" + pSoHD + "' "
                + "  and mahh ='" + mahh + "' "
                + "  and coalesce(toatutruc,0) = 1  "
                + "  and tutruc = '" + pTuTruc + "' "
                + "  and xoa = 0 ";

            // This second update also releases rows stamped as 'dangdutru' plus the machine name,
            // for example 'dangdutruPC1' when pTenMay is "PC1".
            string strSql1 = "update " + oTableName.tbl_c_pshdxn + " set "
                + "  soctnb = '' "
                + "where trim(soctnb)= 'dangdutru" + pTenMay + "' "
                + "  and mahh ='" + mahh + "' "
                + "  and coalesce(toatutruc,0) = 1  "
                + "  and tutruc = '" + pTuTruc + "' "
                + "  and xoa = 0 ";

            try
            {
                PgUpdate(strSql, pTrans);
                PgUpdate(strSql1, pTrans);
                pTrans.Commit();
            }
            catch (Exception ex)
            {
                pTrans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Stamps each listed source row by calling the single-row overload. Each call commits
        /// separately, so a failure partway leaves the earlier rows stamped.
        /// </summary>
        public void UpdateDuTru(string pTuTruc, string pSoHD, DataTable pTable, string pTenMay)
        {
            foreach (DataRow dr in pTable.Rows)
            {
                UpdateDuTru(pTuTruc, pSoHD, (dr["sohd"]?.ToString() ?? ""), (dr["makh"]?.ToString() ?? ""),
                            (dr["mahh"]?.ToString() ?? ""), 1, pTenMay);
            }
        }

        /// <summary>
        /// Rewrites the stamp row by row through the private overload. Each row commits in its own
        /// transaction, so earlier rows stay changed if a later one fails.
        /// </summary>
        public void ResetDangDuTru(string pTuTruc, string pSoHD, DataTable pTable, string pTenMay)
        {
            foreach (DataRow dr in pTable.Rows)
            {
                ResetDangDuTru(pTuTruc, pSoHD, (dr["sohd"]?.ToString() ?? ""), (dr["makh"]?.ToString() ?? ""),
                            (dr["mahh"]?.ToString() ?? ""), 1, pTenMay);
            }
        }

        /// <summary>
        /// Replaces a machine-specific stamp with pSoHD on the noitru = 1 source rows of one
        /// document in both source tables.
        /// </summary>
        private void ResetDangDuTru(string pTuTruc, string pSoHD, string sohd, string makh, string mahh, int pGiaTri, string pTenMay)
        {
            NpgsqlTransaction pTrans = bsConn.BeginTransaction();

            // The stamp is matched on everything after its first nine characters. For
            // 'dangdutruPC1' (length 12), substr from position 10 for 4 characters returns 'PC1',
            // which is then compared with pTenMay.
            string strSql = "update " + oTableName.tbl_c_pshdxn + " set "
                          + "  soctnb = '" + pSoHD + "' "
                          + "where sohd = '" + sohd + "' "
                          + "  and makh = '" + makh + "' "
                          + "  and mahh = '" + mahh + "' "
                          + "  and coalesce(toatutruc,0) = 1  "
                          + "  and coalesce(noitru,0) = 1  "
                          + "  and tutruc = '" + pTuTruc + "' "
                          + "  and xoa = 0 "
                          + "  and trim(substr(soctnb,10,length(soctnb)-8)) ='" + pTenMay + "'";

            // The tbl_c_chungtu update has no mahh condition, so every matching line of that
            // document and customer code receives the new stamp.
            string strSql1 = "update " + oTableName.tbl_c_chungtu + " set "
                + "  soctnb = '" + pSoHD + "' "
                + "where sohd = '" + sohd + "' "
                + "  and makh = '" + makh + "' "
                + "  and coalesce(toatutruc,0) = 1  "
                + "  and coalesce(noitru,0) = 1  "
                + "  and tutruc = '" + pTuTruc + "' "
                + "  and xoa = 0 "
                + "  and trim(substr(soctnb,10,length(soctnb)-8)) ='" + pTenMay + "'";

            try
            {
                this.PgUpdate(strSql, pTrans);
                this.PgUpdate(strSql1, pTrans);
                pTrans.Commit();
            }
            catch (Exception ex)
            {
                pTrans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Clears every stamp that starts with 'dangdutru' and ends with pTenMay for the cupboard
        /// and period, in both source tables. Unlike the other stamp methods, it matches any
        /// non-zero toatutruc.
        /// </summary>
        public void ResetDangDuTruLoi(string pTenMay, string pTuTruc, string pthangkt, string pnamkt)
        {
            NpgsqlTransaction pTrans = bsConn.BeginTransaction();

            // Both the nine-character prefix and the trimmed rest must match. A stamp such as
            // 'DT01PC1' is therefore left alone even when pTenMay is "PC1".
            string strSql = "update " + oTableName.tbl_c_pshdxn + " set "
                          + "  soctnb = ''  "
                          + "where coalesce(toatutruc,0) != 0 "
                          + "  and tutruc = '" + pTuTruc + "' "
                          + "  and coalesce(xoa,0) = 0 "
                          + "  and thangkt = '" + pthangkt + "' "
                          + "  and namkt = '" + pnamkt + "' "
                          + " and trim(substr(soctnb,10,length(soctnb)-8)) ='" + pTenMay + "'"
                          + " and substr(soctnb,1,9)='dangdutru' ";

            string strSql1 = "update " + oTableName.tbl_c_chungtu + " set "
                + "  soctnb = '' "
                + "where coalesce(toatutruc,0) != 0 "
                + "  and tutruc = '" + pTuTruc + "' "
                + "  and coalesce(xoa,0) = 0 "
                + "  and thangkt = '" + pthangkt + "' "
                + "  and namkt = '" + pnamkt + "' "
                + " and trim(substr(soctnb,10,length(soctnb)-8)) ='" + pTenMay + "'"
                + " and substr(soctnb,1,9)='dangdutru' ";

            try
            {
                this.PgUpdate(strSql, pTrans);
                this.PgUpdate(strSql1, pTrans);
                pTrans.Commit();
            }
            catch (Exception ex)
            {
                pTrans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Sets soctnb to an empty string on the source rows that each detail line points to
        /// through its tutrucc, sohdc and makhc columns. This works because the single-row overload
        /// joins the empty pSoHD and pTenMay into an empty stamp.
        /// </summary>
        public void UpdateDuTru(DataTable pTable)
        {
            foreach (DataRow dr in pTable.Rows)
            {
                this.UpdateDuTru((dr["tutrucc"]?.ToString() ?? ""), "", (dr["sohdc"]?.ToString() ?? ""),
                                (dr["makhc"]?.ToString() ?? ""), (dr["mahh"]?.ToString() ?? ""), 
                            0, "");
            }
        }


        /// <summary>
        /// Lists the non-deleted headers of the instance's unit for the current period, reading the
        /// s_ header table when CheckKetChuyen is true for the period.
        /// </summary>
        public DataTable GetPhieuDuTru()
        {
            string sql = "";

            string ctTbl;
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
                ctTbl = oTableName.tbl_c_dutru;
            else ctTbl = oTableName.tbl_s_dutru;

            string nvTbl;
            string dvTbl;

            nvTbl = oTableName.tbl_dmnhanvien;
            dvTbl = oTableName.tbl_dmdonvi;

            // The integer duyet is cast to boolean, so 0 becomes false and any other value true. A
            // null duyet stays null.
            sql = " SElECT dt.sohd, dt.ngaylap, dt.loaidt, dt.madv, tendv, dt.taikhoan, nv.holot ||' '||nv.ten as hoten, "
                + "        (dt.duyet :: int :: boolean) as duyet, dt.trangthai "
                + "FROM " + ctTbl + " dt "
                + "LEFT JOIN " + dvTbl + " dv ON dt.madv = dv.madv "
                + "LEFT JOIN " + nvTbl + " nv ON dt.taikhoan = nv.taikhoan "
                + "WHERE dt.xoa = 0 "
                + "      AND dt.thangkt = '" + this.strThang + "' "
                + "     AND dt.namkt = '" + this.strNam + "' "
                + "     AND dt.madv = '" + this.strMaKhoa + "' "
                + "  ";

            return this.GetTable(sql);
        }

        /// <summary>
        /// Sets duyet to pDuyet on the header and all its lines for the current period in one
        /// transaction, so both tables always carry the same value afterwards.
        /// </summary>
        public void MoKhoaPhieuDuTru(string pMaDV, string pSoHD, string pLoaiDT, int pDuyet)
        {
            NpgsqlTransaction pTrans = bsConn.BeginTransaction();

            string strSql = "update " + oTableName.tbl_c_dutru + " set "
                + "  duyet = " + pDuyet.ToString() + " "
                + "where sohd = '" + pSoHD + "' "
                + "       and   madv = '" + pMaDV + "' "
                + "       and   thangkt = '" + this.strThang + "' "
                + "       and   namkt   = '" + this.strNam + "' "
                + "       and   loaidt = '" + pLoaiDT + "' "
                + "       and   xoa = 0 ";

            string strSql1 = "update " + oTableName.tbl_c_dutruct + " set "
                + "  duyet = " + pDuyet.ToString() + " "
                + "where sohd = '" + pSoHD + "' "
                + "       and   madv = '" + pMaDV + "' "
                + "       and   thangkt = '" + this.strThang + "' "
                + "       and   namkt   = '" + this.strNam + "' "
                + "       and   loaidt = '" + pLoaiDT + "' "
                + "       and   xoa = 0 ";

            try
            {
                this.PgUpdate(strSql, pTrans);
                this.PgUpdate(strSql1, pTrans);

                pTrans.Commit();
            }
            catch (Exception ex)
            {
                pTrans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Returns true when the matching non-deleted header in current.dutru has a non-zero
        /// trangthai. A missing header, or a null trangthai, gives false.
        /// </summary>
        public bool KTPhieuDuTruDaTH(string pSoHD, string pThangKT, string pNamKT, string pLoaiDT)
        {
            int nTrangThai = 0;
            string strSql = " SELECT coalesce(trangthai,0) "
                          + "   FROM current.dutru "
                          + " WHERE sohd ='" + pSoHD + "' "
                          + " AND loaidt = '" + pLoaiDT + "' "
                          + " AND coalesce(xoa,0) = 0  "
                          + " AND thangkt ='" + pThangKT + "' "
                          + " AND namkt ='" + pNamKT + "'";

            // Prefixing "0" turns a missing value into "0", while "2" becomes "02", which is 2, so
            // the method returns true. A value that does not fit in a 16-bit integer makes
            // Convert.ToInt16 throw.
            nTrangThai = Convert.ToInt16("0" + GetOneValue(strSql)?.ToString());

            if (nTrangThai == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets ttchinhtoa only on non-deleted headers of type 'dttt' with the given number. No
        /// period or unit filter is applied, and the update runs outside any transaction.
        /// </summary>
        public void UpDateTTChinhToaDuTru(string pSoHD, int pTrangThai)
        {
            string strSql = " UPDATE current.dutru SET ttchinhtoa = " + pTrangThai.ToString()
                          + " WHERE sohd = :sohd "
                          + " AND loaidt = 'dttt'  "
                          + " AND coalesce(xoa,0) = 0 ";

            NpgsqlCommand cmd = new NpgsqlCommand(strSql, this.bsConn);
            cmd.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = pSoHD ?? "";
            cmd.ExecuteNonQuery();
        }
    }
}
