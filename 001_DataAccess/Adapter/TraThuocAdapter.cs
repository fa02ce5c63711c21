/*
 * Records ward returns of medicines and supplies in PostgreSQL through Npgsql and the helpers
 * inherited from PgFunctions. A return is stored with loaixn 'nkt' (summed as "tra"), and it
 * points back through sohdx to dispatch lines with loaixn 'xbb' (summed as "xuat"). The
 * constructor fixes an accounting month, the workstation names and the ward and store codes, and
 * most queries and writes are scoped by those fields. Read methods total dispatched minus returned
 * quantities per item or lot so a caller can cap a return, and AddHangHoa spreads a wanted
 * quantity across lots in an in-memory detail table. Insert, Update and Delete write T_chungtu
 * headers and T_pshdxn lines and move tamnhap or tamxuat in T_pstonkho inside one transaction,
 * while a temp table keyed by sohd, machine and store holds pending edits that the Cancel and
 * reset methods undo.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Net;
using Npgsql;
using NpgsqlTypes;
using LibraryApp;

namespace DataAccess.Adapter
{
    /// <summary>
    /// Each instance is tied to one accounting month, one machine and one store from its
    /// constructor; the fields are private with no setters, so working on another period takes a
    /// new instance.
    /// </summary>
    public class TraThuocAdapter : PgFunctions
    {
        /// <summary>
        /// Lower bound, as a yyyyMM number, used by the period filters "(namkt||thangkt)::numeric
        /// &gt; iThang03". The constructor sets it to the month that falls 200 days before the
        /// first day of the working month.
        /// </summary>
        int iThang03;
        /// <summary>
        /// Scratch date that only the constructor uses, to derive iThang03.
        /// </summary>
        DateTime dtam;
        /// <summary>
        /// Number of decimal places that AddHangHoa rounds giaxuat and giabhyt to, away from zero,
        /// before multiplying by a quantity; for example 12.3455 becomes 12.346.
        /// </summary>
        int isole = 3;
                 /// <summary>
                 /// Instance that supplies tbl_c_pshdxn and tbl_c_pstonkho. Most other statements
                 /// take their table names from the static clsTableName.T_* members instead.
                 /// </summary>
                 clsTableName oTableName = new clsTableName();

        /// <summary>
        /// Column list for the header insert into T_chungtu. PgInsert pairs it position by position
        /// with aFieldType and with the value array built in Insert, so all three must keep the
        /// same 30-entry order.
        /// </summary>
        string[] aField       = new string[] 
            { "loaitoa", "iddienbien", "sohd", "ngayhd", "ngaylap", "giolap", "loaixn", "mabn", "makh", "madt", "mathe", 
                      "madv", "noitru", "khochan", "khole", "thanhtien", "ghichu", "taikhoan", "tenmay", "thangkt", "namkt", "travedieutri", 
                      "thanhtienbhyt", "sohdx", "tratoa", "toacon", "macon", "toaxv", "thanhtoan", "manv"};
        
        /// <summary>
        /// Column list for each detail line written to T_pshdxn, with 38 entries. Insert builds
        /// oInsertCT in exactly this order; for example, position 35, thuock, receives nSuatSD.
        /// </summary>
        string[] aFieldCT     = new string[]  
            { "loaitoa", "iddienbien", "sohd", "ngayhd", "ngaylap", "giolap", "loaixn", "madt", "mathe", "mabn", "makh", "khochan",
                      "khole", "noitru", "madv", "mahh", "giavat", "giaban", "solo", "handung", "visa", "soluong", "thanhtien", 
                      "taikhoan", "tenmay", "thangkt", "namkt", "travedieutri", "giabhyt", "thanhtienbhyt", "giakc", "toacon", "macon", "bhyt", 
                      "thuock", "thanhtoan", "sdnguonkhac", "sohdx"};

        /// <summary>
        /// Six-column list that is paired position by position with aFieldTypeHD.
        /// </summary>
        string[] aFieldHD     = new string[] { "thangkt", "namkt", "loaixn", "tenmay", "stt", "maloai" };

        /// <summary>
        /// Columns for a new T_pstonkho lot row. Insert uses it when KiemTraLoTonKho finds no
        /// existing lot, and it writes solo and visa empty and toncuoi as 0.
        /// </summary>
        string[] aFieldTK     = new string[] 
            { "mahh", "giavat", "giaxuat", "handung", "solo", "visa", "tamnhap", "toncuoi", "khocp", "thangkt", "namkt", "giabhyt", "giakc" };

        /// <summary>
        /// Npgsql types for aFieldTK, index for index; the 13 entries must stay aligned with it.
        /// </summary>
        NpgsqlTypes.NpgsqlDbType[] aFieldTypeTK = new NpgsqlTypes.NpgsqlDbType[] 
            { NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                     NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                     NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric };

        /// <summary>
        /// Types for aField. giolap, at position 6, is a Timestamp while ngayhd and ngaylap are
        /// Date. noitru at 13 and toacon at 26 are Numeric, and toaxv at 28 is Integer.
        /// </summary>
        NpgsqlTypes.NpgsqlDbType[] aFieldType = new NpgsqlTypes.NpgsqlDbType[]  { 
                            NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Date, NpgsqlDbType.Date, 
                            NpgsqlDbType.Timestamp,NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                            NpgsqlDbType.Varchar,NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                            NpgsqlDbType.Numeric,NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                            NpgsqlDbType.Varchar,NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric,
                            NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Integer, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar};

        /// <summary>
        /// Types for aFieldCT. thuock at 35 and sdnguonkhac at 37 are Numeric, so the values placed
        /// there must convert to numbers.
        /// </summary>
        NpgsqlTypes.NpgsqlDbType[] aFieldTypeCT = new NpgsqlTypes.NpgsqlDbType[] { 
                            NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Date, NpgsqlDbType.Date, 
                            NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                            NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar,
                            NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                            NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                            NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                            NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                            NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar};

        /// <summary>
        /// Types for aFieldHD; stt, the fifth entry, is the only Numeric one.
        /// </summary>
        NpgsqlTypes.NpgsqlDbType[] aFieldTypeHD = new NpgsqlTypes.NpgsqlDbType[]  { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                                NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar };

        /// <summary>
        /// Month and year are kept as strings and compared verbatim with thangkt and namkt. Their
        /// text, such as a leading zero on the month, must therefore match what is stored.
        /// </summary>
        string strThang = "";
        string strNam = "";
        /// <summary>
        /// Upper-case host name of this computer. Together with strTenMay it keeps apart temp-table
        /// rows written from different workstations.
        /// </summary>
        string sTenMayWin = "";
        /// <summary>
        /// Written into the module column of each temp row by AddTemp.
        /// </summary>
        string sModule = "Treatment";
        /// <summary>
        /// Ward code. The temp table stores it, and is filtered on it, in the madv column.
        /// </summary>
        string strMaKhoa = "";
        string strMaPhong = "";
        string strTenMay = "";
        string strTaiKhoan = "";
        /// <summary>
        /// Record type that this adapter writes and filters on. Temp-table statements compare
        /// upper(loaixn) with its upper-case form, so lookups there do not depend on the letter
        /// case that is stored.
        /// </summary>
        string strLoaixn = "nkt";
        string strLoaixnSTT = "2";
        /// <summary>
        /// Store code that is written and matched as khocp in temp-table rows.
        /// </summary>
        string strMaKhoCP = "";
        string strMaKhoCPCha = "";
        /// <summary>
        /// Written into the madv column of both the header and the detail rows by Insert.
        /// </summary>
        string strMadvCP = "";

        /// <summary>
        /// Captures the session context once. pNam and pThang must parse as Int16 and form a valid
        /// month, or the DateTime constructor throws. Example: for month 3 of year Y, the first of
        /// the month minus 200 days lands in August of Y-1, so iThang03 becomes (Y-1)*100+8. The
        /// period filters then keep September of Y-1 onward.
        /// </summary>
        public TraThuocAdapter(string pThang, string pNam,
                                        string pMaKhoa, string pMaPhong, string pTaiKhoan, string pTenMay,
                                        string pMaKhoCP, string pMaKhoCPCha, string pMaDVCP)
        {

            // Every command here runs on this shared connection. The methods that call
            // BeginTransaction need it to be open already.
            this.bsConn = ClsConnection.conn;

            this.strThang = pThang;
            this.strNam = pNam;
            this.strTenMay = pTenMay;

            this.strMaKhoa = pMaKhoa;
            this.strMaPhong = pMaPhong;
            this.strTaiKhoan = pTaiKhoan;

            this.strMaKhoCP = pMaKhoCP;
            this.strMaKhoCPCha = pMaKhoCPCha;
            this.strMadvCP = pMaDVCP;

            this.dtam = new DateTime(Convert.ToInt16(pNam), Convert.ToInt16(pThang), 1);
            this.dtam = dtam.AddDays(-200);
            // The month is padded to two digits so the number has the yyyyMM shape. The SQL side
            // joins namkt and thangkt as text, and that matches this shape only when thangkt is
            // also stored with two digits.
            this.iThang03 = Convert.ToInt32(dtam.Year.ToString().Trim() + dtam.Month.ToString().PadLeft(2,'0').Trim());

            // Used as tenmaywin in the temp table, so two workstations that share a strTenMay
            // value still keep separate pending rows.
            this.sTenMayWin = Dns.GetHostName().ToUpper();
        }

        /// <summary>
        /// Asks the stored function generatesohd in strSchema for the next record number. It passes
        /// the month, year, machine name, 'nkt' and the constant "2", and returns the raw object
        /// that GetOneValueStore yields.
        /// </summary>
        public Object GenerateSoHD()
        {
            try
            {
                return GetOneValueStore(this.strSchema + "generatesohd",
                                                        new Object[] { this.strThang, this.strNam, this.strTenMay, strLoaixn, "2" });
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a single-quoted SQL literal; for
        /// example ab'c becomes ab''c. Null comes back unchanged, and C# string concatenation then
        /// turns it into an empty literal ''.
        /// </summary>
        private static string QuoteEsc(string s)
        {
            return s == null ? null : s.Replace("'", "''");
        }

        #region GET INFO
        /// <summary>
        /// Lists this period's non-deleted 'nkt' headers with staff name, patient name and ICD
        /// description. The inner joins leave out a header whose manv or mabn has no match, while a
        /// missing maicd only leaves tenviet null.
        /// </summary>
        public DataTable GetDsChungTu()
        {
            String sSQL = " select a.sohd,a.ngayhd,a.manv,a.mabn,a.ghichu,a.ngayuong,a.thanhtien,b.holot || ' ' || b.ten as hotennv," +
                                "                      c.holot, c.ten,a.maicd,d.tenviet,taikham,chedoan,sinhhoat,ghichu  from " + clsTableName.T_chungtu + " a " +
                                "  inner join current.dmnhanvien b on a.manv = b.manv " +
                                "  inner join current.dmbenhnhan c on a.mabn = c.mabn " +
                                "  left outer join current.dmicd      d on a.maicd= d.maicd " +
                                "  where a.xoa = 0 " +
                                "   and lower(a.loaixn) = '" + strLoaixn + "' " +
                                "   and a.thangkt = '" + strThang + "' " +
                                "   and a.namkt   = '" + strNam + "'";

            DataTable dtb = GetTable("", sSQL);
            return dtb;
        }

        //Lấy DS chứng từ theo khoa lâm sàng, lâm sàng tra thuốc khoa
        public DataTable GetDsChungTu(string pMaBA, string pMaBN, int pToaCon, string pMaCon)
        {
            // Escapes the three text arguments before they go into the SQL. It returns the 'nkt'
            // headers of one patient and admission (makh), either for the main prescription or,
            // when pToaCon is 1, for one sub-prescription chosen by macon.
            pMaBA = QuoteEsc(pMaBA); pMaBN = QuoteEsc(pMaBN); pMaCon = QuoteEsc(pMaCon);
            string sSqlToaCon = "";

            // Only the value 1 adds the macon filter. Any other pToaCon is simply compared with
            // coalesce(toacon,0), so 0 selects rows whose toacon is null or 0.
            if (pToaCon == 1)
            {
                sSqlToaCon = " AND macon ='" + pMaCon + "'";
            }

            // ngayhd is added to the time part of giolap to give one timestamp column. Coalesce
            // defaults dain, dongy and toaxv to 0, and thanhtoan and ttchinhtoa to '0'. Left joins
            // keep headers whose staff, patient, object or store codes have no match.
            String sSQL = " select a.madt, d.tendt, a.sohd, a.ngaylap, a.ngayhd + a.giolap::time as ngayhd, a.manv, a.mabn, a.ghichu, a.ngayuong, a.thanhtien, a.thanhtienbhyt, b.holot || ' ' || b.ten as hotennv, " +
                                "              a.iddienbien, c.holot, c.ten, a.maicd, a.kqcdoan as tenviet , " +
                                "              taikham, chedoan, sinhhoat, ghichu, coalesce(a.dain,0) as dain, " +
                                "              a.khochan, a.khole, a.madv, a.taikhoan, a.sohdx, a.tratoa, coalesce(e.dongy,0) as dongy, coalesce(a.toaxv,0) as toaxv, " +
                                "              coalesce(a.thanhtoan,'0') as thanhtoan, coalesce(a.ttchinhtoa,'0') as ttchinhtoa, a.thangkt, a.namkt, khole " +
                                " from " + clsTableName.T_chungtu + " a " +
                                " left join current.dmnhanvien b on a.manv = b.manv " +
                                " left join current.dmbenhnhan c on a.mabn = c.mabn " +
                                " left join current.dmdoituong d on a.madt = d.madt " +
                                " left join current.dmkhocp e on a.khole = e.khocp " +
                                " where a.xoa = 0 " +
                                "    and a.loaixn = '" + strLoaixn + "' " +
                                "    and a.makh = '" + pMaBA + "' " +
                                "    and a.mabn = '" + pMaBN + "' " +
                                "    and coalesce(toacon,0) = " + pToaCon + sSqlToaCon;

            DataTable dtb = GetTable("", sSQL);
            return dtb;
        }

        /// <summary>
        /// Hands GetOneRowH a base query of the header madt and its name, the key column a.madt
        /// with pMaDT, and the caller's extra condition. How these are combined is decided inside
        /// GetOneRowH.
        /// </summary>
        public Hashtable GetDoiTuongCT(string pMaDT, string pDieuKien)
        {
            string sSQL = " select a.madt, d.tendt " +
                                " from " + clsTableName.T_chungtu + " a " +
                                " left join current.dmdoituong d on a.madt = d.madt ";

            return GetOneRowH(sSQL, "a.madt", pMaDT, pDieuKien);
        }

        /// <summary>
        /// Returns the distinct object codes and names on the admission's inpatient 'xbb' headers,
        /// that is, the dispatch side rather than this adapter's 'nkt' type. pMaBA is not passed
        /// through QuoteEsc here.
        /// </summary>
        public DataTable GetDistinctDoiTuong(String pMaBA)
        {
            String sSQL = " select distinct a.madt, d.tendt" +
                                "  from " + clsTableName.T_chungtu + " a " +
                                "  left join current.dmdoituong d on a.madt = d.madt " +
                                "  where a.xoa = 0 " +
                                "    and a.noitru = 1 " +
                                "    and a.loaixn = 'xbb' " +
                                "    and a.makh = '" + pMaBA + "'";

            DataTable dtb = GetTable("", sSQL);
            return dtb;
        }

        //Lấy Chi tiết chứng từ theo khoa lâm sàng, lâm sàng tra thuốc khoa
        public DataTable GetChungTuDetail(string pSoHD, string pMaBA, string pMaBN, int pToaCon, string pMaCon)
        {
            // Escapes the text arguments, then picks one of two queries. A non-empty pSoHD returns
            // the lines of that one return record; an empty pSoHD returns every 'nkt' line of the
            // patient and admission, with cachuong added. Both add trangthai and change as '0', so
            // every loaded line starts unmarked.
            pSoHD = QuoteEsc(pSoHD); pMaBA = QuoteEsc(pMaBA); pMaBN = QuoteEsc(pMaBN); pMaCon = QuoteEsc(pMaCon);
            String sSQL = "";
            string sSqlToaCon = "";

            if (pToaCon == 1)
            {
                sSqlToaCon = " AND macon = '" + pMaCon + "'";
            }

            if (pSoHD != "")
            {
                // Subquery c holds the same patient's 'nkt' lines. Joining a.sohdx to c.sohd on
                // mahh, giavat and handung brings in c.soctvp for a line whose sohdx names another
                // 'nkt' record with the same lot; otherwise soctvp stays null.
                sSQL = " select a.madt, a.sohd, a.mahh, a.giavat, a.giaban, a.giabhyt, a.giakc, a.handung, a.visa, a.solo, a.soluong, " +
                            "  a.soluong as theodon, a.thanhtien, a.thanhtienbhyt, b.tenhh, b.dvt, a.khole, a.bhyt, " +
                            "            a.iddienbien, a.sdnguonkhac, cast(0 as varchar) as trangthai,cast(0 as varchar) as change, a.sohdx, a.loaixn, c.soctvp " +
                            " from " + clsTableName.T_pshdxn + " a " +
                            " left outer join current.dmthuoc b on a.mahh = b.mahh " +
                            " left outer join (" +
                            "                   SELECT mabn, makh, mahh, giavat, giaban, handung, visa, solo, sohd, soctvp" +
                            "                   FROM current.pshdxn" +
                            "                   WHERE xoa = 0" +
                            "                       AND makh ='" + pMaBA + "'" +
                            "                       AND mabn ='" + pMaBN + "'" +
                            "                      AND coalesce(toacon, 0) = " + pToaCon + sSqlToaCon +
                            "                      AND loaixn = '" + strLoaixn + "'" +
                            "  ) c ON  a.sohdx = c.sohd AND a.mabn =c.mabn AND a.makh =c.makh AND a.mahh =c.mahh AND a.giavat =c.giavat AND a.handung =c.handung " +
                            " where a.sohd ='" + pSoHD + "' " +
                            "      and a.makh ='" + pMaBA + "' " +
                            "      and a.mabn ='" + pMaBN + "' " +
                            "      and a.xoa = 0 " +
                            "      and coalesce(toacon, 0) = " + pToaCon + sSqlToaCon +
                            "      and a.loaixn = '" + strLoaixn + "'";
            }
            else
            {
                sSQL = " select a.madt, a.sohd, a.mahh,b.tenhh, b.dvt, a.giavat, a.giaban, a.giabhyt, a.giakc, a.handung, a.visa, a.solo, a.soluong, " +
                            "  a.soluong as theodon, a.thanhtien, a.thanhtienbhyt, a.cachuong, " +
                            "  a.khole, a.bhyt, " +
                            "            a.iddienbien, a.sdnguonkhac, cast(0 as varchar) as trangthai, cast(0 as varchar) as change, a.sohdx, a.loaixn, c.soctvp " +
                            " from " + clsTableName.T_pshdxn + " a " +
                            " left outer join current.dmthuoc b on a.mahh = b.mahh " +
                            " left outer join (" +
                            "                   SELECT mabn, makh, mahh, giavat, giaban, handung, visa, solo, sohd, soctvp" +
                            "                   FROM current.pshdxn" +
                            "                   WHERE xoa = 0" +
                            "                       AND makh ='" + pMaBA + "'" +
                            "                       AND mabn ='" + pMaBN + "'" +
                            "                      AND coalesce(toacon, 0) = " + pToaCon + sSqlToaCon +
                            "                      AND loaixn = '" + strLoaixn + "'" +
                            "  ) c ON  a.sohdx = c.sohd AND a.mabn =c.mabn AND a.makh =c.makh AND a.mahh =c.mahh AND a.giavat =c.giavat AND a.handung =c.handung " +
                            "   where a.xoa = 0 " +
                            "      and a.makh ='" + pMaBA + "' " +
                            "      and a.mabn ='" + pMaBN + "' " +
                            "      and coalesce(toacon, 0) = " + pToaCon + sSqlToaCon +
                            "      and a.loaixn = '" + strLoaixn + "'";
            }

            // The sub-prescription filter appears both inside c and in the outer WHERE, so both
            // sides keep to the same toacon and macon.
            return GetTable("", sSQL);
        }

        /// <summary>
        /// Lines of one 'nkt' record, with loaixn kept. Delete with pStatus false reads them to
        /// decide, line by line, whether tamxuat or tamnhap is reversed.
        /// </summary>
        public DataTable GetChungTuDetail(string pSoHD)
        {
            String sSQL = "";
            sSQL = " select a.sohd, a.mahh, a.giavat, a.giaban, a.handung, a.visa, a.solo, a.soluong, " +
                        "  a.soluong as theodon, a.thanhtien, b.tenhh, b.dvt, " +
                        "            a.iddienbien,a.sdnguonkhac, cast(0 as varchar) as trangthai,cast(0 as varchar) as change, a.sohdx, a.loaixn, a.soctvp " +
                        " from " + clsTableName.T_pshdxn + " a " +
                        " left outer join current.dmthuoc b on a.mahh = b.mahh " +
                        " where a.sohd = '" + pSoHD + "' " +
                        "     and a.xoa = 0 " +
                        "      and a.loaixn = '" + strLoaixn + "'";

            return GetTable("", sSQL);
        }

        #endregion

        #region BANG TEMP
        /// <summary>
        /// Removes the temp rows of one record only for this machine, ward and store, so rows with
        /// the same sohd from other workstations remain. Null arguments are sent as empty strings.
        /// </summary>
        public void DeleteTemp(string pSoHD, NpgsqlTransaction pTrans)
        {
            String sSQL = "delete from " + clsTableName.T_bangtemp + 
                          " where sohd   = :sohd" +
                          "   and  upper(loaixn) = :loaixn" +
                          "   and  tenmay   = :tenmay" +
                          "   and  tenmaywin   = :tenmaywin" +
                          "   and  madv   = :madv" +
                          "   and  khocp   = :khocp" ;

            NpgsqlCommand commandDel = new NpgsqlCommand(sSQL, bsConn);
            commandDel.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = pSoHD ?? "";
            commandDel.Parameters.Add("loaixn", NpgsqlDbType.Varchar).Value = strLoaixn.ToUpper();
            commandDel.Parameters.Add("tenmay", NpgsqlDbType.Varchar).Value = this.strTenMay ?? "";
            commandDel.Parameters.Add("tenmaywin", NpgsqlDbType.Varchar).Value = this.sTenMayWin ?? "";
            commandDel.Parameters.Add("madv", NpgsqlDbType.Varchar).Value = this.strMaKhoa ?? "";
            commandDel.Parameters.Add("khocp", NpgsqlDbType.Varchar).Value = strMaKhoCP ?? "";
            // Runs inside the caller's transaction, so the delete is undone if that transaction
            // rolls back.
            commandDel.Transaction = pTrans;
            commandDel.ExecuteNonQuery();
        }

        /// <summary>
        /// Sets trangthai on the temp row that matches goods, record, host, ward, store, record
        /// type and working date ngaylv. DeleteDetail calls it with "2".
        /// </summary>
        public void UpdStatusTemp(string pMahh, string pSoHD, DateTime pNgayLV,
                                    string pTrangThai, string pChange, NpgsqlTransaction pTrans)
        {
            String sSQL = "update " + clsTableName.T_bangtemp +                         
                          " set    trangthai = :trangthai" + 
                          " where mahh   = :mahh" +
                          "   and  sohd   = :sohd" +
                          "   and  tenmaywin   = :tenmaywin" +
                          "   and  madv   = :madv" +
                          "   and  khocp   = :khocp" +
                          "   and  upper(loaixn) = :loaixn" +
                          "   and  ngaylv = :ngaylv ";

            
            NpgsqlCommand commandUpd = new NpgsqlCommand(sSQL, bsConn);
            commandUpd.Parameters.Add("trangthai", NpgsqlDbType.Varchar).Value = pTrangThai ?? "";
            commandUpd.Parameters.Add("mahh", NpgsqlDbType.Varchar).Value = pMahh ?? "";
            commandUpd.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = pSoHD ?? "";
            commandUpd.Parameters.Add("tenmaywin", NpgsqlDbType.Varchar).Value = this.sTenMayWin ?? "";
            commandUpd.Parameters.Add("madv", NpgsqlDbType.Varchar).Value = this.strMaKhoa ?? "";
            commandUpd.Parameters.Add("khocp", NpgsqlDbType.Varchar).Value = strMaKhoCP ?? "";
            commandUpd.Parameters.Add("loaixn", NpgsqlDbType.Varchar).Value = strLoaixn.ToUpper();
            // ngaylv is typed as a Date, so any time part of pNgayLV plays no role in the match.
            commandUpd.Parameters.Add("ngaylv", NpgsqlDbType.Date).Value = pNgayLV;  
            commandUpd.Transaction = pTrans;
            commandUpd.ExecuteNonQuery();
        }

        /// <summary>
        /// Writes one pending line to the temp table, tagged with this session's module, machine
        /// names, store, period and ward. Those are the keys that DeleteTemp and CheckTemp match
        /// later. Unlike DeleteTemp, null arguments here are not replaced by empty strings.
        /// </summary>
        public void AddTemp(string pFormStatus, string pSoHD, DateTime pNgayHD, string pMahh,
                                object pGiaVat, object pGiaXuat, string pHandung, string pVisa, string pSolo,
                                    object pSoLuong, object pTonKho, string pTrangThai, string pChange, NpgsqlTransaction pTrans)
        {
            String sSQL = " insert into " + clsTableName.T_bangtemp + 
                            "        (formstatus,mahh,giavat,giaxuat,handung,visa,solo,soluong,sohd,ngaylv, " +
                            "         loaixn,trangthai,change, module, tenmay, tenmaywin, khocp, thangkt, namkt, madv)" +
                            "  values (:formstatus,:mahh,:giavat,:giaxuat,:handung,:visa,:solo,:soluong,:sohd,:ngaylv, " +
                            "         :loaixn,:trangthai,:change, :module, :tenmay, :tenmaywin, :khocp, :thangkt, :namkt, :madv)";

            
            
            NpgsqlCommand commandAdd = new NpgsqlCommand(sSQL, bsConn);
                            commandAdd.Parameters.Add("formstatus", NpgsqlDbType.Varchar).Value = pFormStatus;
                            commandAdd.Parameters.Add("mahh", NpgsqlDbType.Varchar).Value = pMahh;
                            commandAdd.Parameters.Add("giavat", NpgsqlDbType.Numeric).Value = pGiaVat;
                            commandAdd.Parameters.Add("giaxuat", NpgsqlDbType.Numeric).Value = pGiaXuat;
                            commandAdd.Parameters.Add("handung", NpgsqlDbType.Varchar).Value = pHandung;
                            commandAdd.Parameters.Add("visa", NpgsqlDbType.Varchar).Value = pVisa;
                            commandAdd.Parameters.Add("solo", NpgsqlDbType.Varchar).Value = pSolo;
                            commandAdd.Parameters.Add("soluong", NpgsqlDbType.Numeric).Value = pSoLuong;
                            commandAdd.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = pSoHD;
                            commandAdd.Parameters.Add("ngaylv", NpgsqlDbType.Date).Value = pNgayHD;
                            // loaixn is stored in lower case as 'nkt'. Reads compare upper(loaixn)
                            // with 'NKT', so either case matches.
                            commandAdd.Parameters.Add("loaixn", NpgsqlDbType.Varchar).Value = this.strLoaixn;
                            commandAdd.Parameters.Add("trangthai", NpgsqlDbType.Varchar).Value = pTrangThai;
                            commandAdd.Parameters.Add("change", NpgsqlDbType.Varchar).Value = pChange;
                            commandAdd.Parameters.Add("module", NpgsqlDbType.Varchar).Value = this.sModule;
                            commandAdd.Parameters.Add("tenmay", NpgsqlDbType.Varchar).Value = this.strTenMay;
                            commandAdd.Parameters.Add("tenmaywin", NpgsqlDbType.Varchar).Value = this.sTenMayWin;
                            commandAdd.Parameters.Add("khocp", NpgsqlDbType.Varchar).Value = strMaKhoCP;
                            commandAdd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = strThang;
                            commandAdd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = strNam;
                            commandAdd.Parameters.Add("madv", NpgsqlDbType.Varchar).Value = strMaKhoa;
                            commandAdd.Transaction = pTrans;
                            commandAdd.ExecuteNonQuery();
        }

        /// <summary>
        /// Reads back every pending temp row of this machine, ward and period, whatever its sohd or
        /// khocp. thanhtien is computed as giavat times soluong, and giaxuat is returned under the
        /// name giaban.
        /// </summary>
        public DataTable CheckTemp()
        {
            String sSQL = "select a.mahh,b.tenhh,b.dvt,a.giavat,a.giaxuat as giaban, " +
                            "     a.handung, a.visa, a.solo, a.soluong, a.sohd, a.giavat * a.soluong as thanhtien, " +
                            "     a.ngaylv, a.loaixn, a.trangthai, a.formstatus, a.change " +
                            "   from  " + clsTableName.T_bangtemp + " a" +
                            "  left join current.dmthuoc b on a.mahh = b.mahh" +
                            "  where  upper(a.loaixn) = :loaixn" +
                            "     AND tenmay = :tenmay" +
                            "     AND madv = :madv" +
                            "     AND tenmaywin = :tenmaywin" +
                            "     AND thangkt = :thangkt" +
                            "     AND namkt = :namkt";


            NpgsqlCommand command = new NpgsqlCommand(sSQL, bsConn);
            command.Parameters.Add("loaixn", NpgsqlDbType.Varchar).Value = strLoaixn.ToUpper();
            command.Parameters.Add("tenmay", NpgsqlDbType.Varchar).Value = this.strTenMay ?? "";
            command.Parameters.Add("madv", NpgsqlDbType.Varchar).Value = strMaKhoa ?? "";
            command.Parameters.Add("tenmaywin", NpgsqlDbType.Varchar).Value = this.sTenMayWin ?? "";
            command.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = this.strThang ?? "";
            command.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = this.strNam ?? "";
            DataTable table = new DataTable();
            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter();
            adapter.SelectCommand = command;
            // An empty result still gives a table that has the selected columns but no rows.
            adapter.Fill(table);
            return table;
        }
        #endregion

        #region TỒN KHO
        /// <summary>
        /// Adds pSoLuong to tamnhap of T_pstonkho lots in this period; a negative pSoLuong takes
        /// quantity back, so tamnhap 10 with -4 leaves 6. Lots are matched on goods (ignoring
        /// case), giavat, giaxuat, handung with null treated as '', and store, and also on solo
        /// when pTheoSoLo is true.
        /// </summary>
        public void CNTonKho(string pKhoCP, string pSoHD, string pMahh, object pGiaVat, object pGiaXuat,
                                string pHandung, double pSoLuong, string pSoLo, bool pTheoSoLo, NpgsqlTransaction pTrans)
        {
            String sSQL = "";

            // Without lot tracking, every solo row that shares the goods, prices and handung is
            // updated together.
            if (!pTheoSoLo)
            {
                sSQL = " update " + clsTableName.T_pstonkho +
                            " set    tamnhap        =  COALESCE(tamnhap,0)    + (" + pSoLuong + ") " +
                            " where upper(mahh)  = '" + QuoteEsc(pMahh.ToUpper()) + "'" +
                            "   and giavat       =  " + (pGiaVat != null ? pGiaVat.ToString() : null) +
                            "   and giaxuat      =  " + (pGiaXuat != null ? pGiaXuat.ToString() : null) +
                            "   and COALESCE(handung,'') = '" + QuoteEsc(pHandung) + "'" +
                            "   and thangkt = '" + strThang + "'" +
                            "   and namkt   = '" + strNam + "'" +
                            "   and xoa   = 0 " +
                            "   and upper(khocp)   = '" + QuoteEsc(pKhoCP) + "'";
            }
            else
            {
                sSQL = " update " + clsTableName.T_pstonkho +
                            " set    tamnhap        =  COALESCE(tamnhap,0)    + (" + pSoLuong + ") " +
                            " where upper(mahh)  = '" + QuoteEsc(pMahh.ToUpper()) + "'" +
                            "   and giavat       =  " + (pGiaVat != null ? pGiaVat.ToString() : null) +
                            "   and giaxuat      =  " + (pGiaXuat != null ? pGiaXuat.ToString() : null) +
                            "   and COALESCE(handung,'') = '" + QuoteEsc(pHandung) + "'" +
                            "   and coalesce(solo,'') = '" + QuoteEsc(pSoLo.Trim()) + "'" +
                            "   and thangkt = '" + strThang + "'" +
                            "   and namkt   = '" + strNam + "'" +
                            "   and xoa   = 0 " +
                            "   and upper(khocp)   = '" + QuoteEsc(pKhoCP) + "'";
            }

            // PgUpdate runs the statement in pTrans, so the change commits or rolls back together
            // with the caller's other steps.
            PgUpdate(sSQL, pTrans);
        }

        /// <summary>
        /// Returns, per lot and per record number, what is left of one item for the admission and
        /// object. The inner query sums 'xbb' lines with toatutruc 0 and dain 1 as xuat and all
        /// 'nkt' lines as tra, grouped by loaixn, and the outer query adds xuat minus tra. Rows
        /// combine only when sohd also matches, so a dispatch of 10 and a return of 3 under
        /// different sohd come back as 10 and -3.
        /// </summary>
        public DataTable GetHoangHoaDaXuat(string pMaHH, string pMaKH, string pMaDT, int pToaCon, string pMaCon)
        {
            string sSqlToaCon = "";

            if (pToaCon == 1)
            {
                sSqlToaCon = " AND macon ='" + pMaCon + "'";
            }

            string ssql = " ";
            // The outer grouping drops loaixn, so the xbb and nkt groups of one lot and sohd fold
            // into a single toncuoi.
            ssql += "  SELECT mahh, tenhh, dvt, giavat, giaxuat, giabhyt, giakc, handung,khole, ";
            ssql += "       bhyt, visa, solo, sdnguonkhac, sohd, sum(xuat-tra) as toncuoi ";
            ssql += "  FROM ( ";
            ssql += " select a.mahh, b.tenhh,b.dvt,a.giavat,a.giaban as giaxuat, a.giabhyt, a.giakc, a.handung, a.khole, COALESCE(a.bhyt,0) as bhyt, COALESCE(a.sdnguonkhac,0) as sdnguonkhac,";
            ssql += "     a.visa, a.solo, a.sohd, ";
            ssql += "     case when loaixn = 'xbb' then sum(a.soluong) else 0 end  as xuat, ";
            ssql += "     case when loaixn = 'nkt' then sum(a.soluong) else 0 end  as tra ";
            ssql += "  from " + oTableName.tbl_c_pshdxn + " a ";
            ssql += "  left join current.dmthuoc b on a.mahh = b.mahh ";
            ssql += "  where a.mahh = '" + pMaHH + "' ";
            ssql += "        and a.makh = '" + pMaKH + "' ";
            ssql += "        and a.madt = '" + pMaDT + "' ";
            ssql += "        and ((loaixn = 'xbb' and a.toatutruc = 0 and a.dain = 1) or loaixn = 'nkt') ";
            ssql += "        and a.noitru = 1 ";
            ssql += "        and a.xoa = 0 ";
            ssql += "        and COALESCE(toacon, 0) = " + pToaCon + sSqlToaCon;
            ssql += "        and COALESCE(a.kyhieu,'') != 'TMO' ";
            // Lines marked kyhieu 'TMO' and periods at or before iThang03 are excluded.
            ssql += "        and ((a.namkt||a.thangkt)::numeric) > " + iThang03;
            ssql += "  group by a.mahh,b.tenhh,b.dvt,a.giavat,a.giaban, a.giabhyt, a.giakc, a.handung, a.visa, a.solo, a.sohd, a.khole, a.bhyt, a.sdnguonkhac, a.loaixn ";
            ssql += " ) as tam ";
            ssql += " GROUP BY mahh, tenhh, dvt, giavat, giaxuat, giabhyt, giakc, handung,khole, bhyt, visa, solo, sdnguonkhac, sohd ";

            return GetTable("", ssql);
        }

        /// <summary>
        /// Total dispatched quantity of one item, counting both 'xbb' and 'xbl' lines, for the
        /// admission and object over periods after iThang03. Apostrophes are removed from pMaHH
        /// rather than doubled.
        /// </summary>
        public double GetTongXuat(string pMaHH, string pMaKH, string pMaDT)
        {
            String sSQL = " select sum(soluong) as toncuoi " +
                          " from " + oTableName.tbl_c_pshdxn +
                          " where mahh  = '" + pMaHH.Replace("'", "") + "'" +
                          "       and makh = '" + pMaKH + "'" +
                          "       and madt = '" + pMaDT + "'" +
                          "       and (loaixn ='xbb' or loaixn ='xbl') " +
                          "       and noitru = 1 " +
                          "       and xoa = 0 " +
                          "       and COALESCE(kyhieu,'') != 'TMO' " +
                          "       and ((namkt||thangkt)::numeric) > " + iThang03 +
                          " group by mahh ";

            Object oKQ = GetOneValue(sSQL, "toncuoi");
            // No row, a null sum or DBNull all become 0 here, because DBNull.ToString() is empty.
            return Convert.ToDouble((oKQ ?? "").ToString() != "" ? oKQ : 0);
        }

        /// <summary>
        /// Returnable quantity of one item: 'xbb' lines with dain 1 and toatutruc 0 minus all 'nkt'
        /// lines, for the admission, object, store khole, payment type and records dated up to
        /// pNgayHD, a yyyyMMdd number. The sum runs twice, and only the first run is narrowed to
        /// ward pMaDV when pTraTheoKhoa is "1". The smaller result is returned, so 5 within the
        /// ward and 8 overall gives 5.
        /// </summary>
        public double GetTongXuatTruTra(string pMaHH, string pMaKH, string pMaDT, int pToaCon, string pMaCon, string pKhoLe, int pNgayHD,
                                            string pThanhToan, string pMaDV, string pTraTheoKhoa)
        {
            string sSqlToaCon = "";
            string sSqlTraTheoKhoa = "";

            if (pToaCon == 1)
            {
                sSqlToaCon = " AND macon ='" + pMaCon + "'";
            }
            if (pTraTheoKhoa == "1")
            {
                sSqlTraTheoKhoa = " AND madv = '" + pMaDV + "'";
            }

            // ngayhd is turned into a yyyyMMdd number, so any line dated on the pNgayHD day itself
            // is included.
            String sSQL = " select (sum(case when loaixn='xbb' and coalesce(dain,0) = 1 then soluong else 0.0 end) - sum(case when loaixn='nkt' then soluong else 0.0 end)) as toncuoi " +
                          " from " + oTableName.tbl_c_pshdxn +
                          " where mahh  = '" + pMaHH.Replace("'", "") + "'" +
                          "       and makh = '" + pMaKH + "'" +
                          "       and madt = '" + pMaDT + "'" +
                          "       and khole ='" + pKhoLe + "'" +
                          "       and ((loaixn ='xbb' and toatutruc = 0 and dain = 1) or loaixn ='nkt') " +
                          "       and noitru = 1 " +
                          "       and xoa = 0 " +
                          "       and COALESCE(toacon, 0) = " + pToaCon + sSqlToaCon + sSqlTraTheoKhoa +
                          "       and COALESCE(kyhieu,'') != 'TMO' " +
                          "       and ((namkt||thangkt)::numeric) > " + iThang03 +
                          "       and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <=" + pNgayHD +
                          "       and COALESCE(thanhtoan,'') = '" + pThanhToan + "'" +
                          " group by mahh ";
            Object oKQ = GetOneValue(sSQL, "toncuoi");

            // Same sum without the ward filter, so it covers every ward under the other
            // conditions.
            String sSQL2 = " select (sum(case when loaixn='xbb' and coalesce(dain,0) = 1 then soluong else 0.0 end) - sum(case when loaixn='nkt' then soluong else 0.0 end)) as toncuoi " +
                          " from " + oTableName.tbl_c_pshdxn +
                          " where mahh  = '" + pMaHH.Replace("'", "") + "'" +
                          "       and makh = '" + pMaKH + "'" +
                          "       and madt = '" + pMaDT + "'" +
                          "       and khole ='" + pKhoLe + "'" +
                          "       and ((loaixn ='xbb' and toatutruc = 0 and dain = 1) or loaixn ='nkt') " +
                          "       and noitru = 1 " +
                          "       and xoa = 0 " +
                          "       and COALESCE(toacon, 0) = " + pToaCon + sSqlToaCon +
                          "       and COALESCE(kyhieu,'') != 'TMO' " +
                          "       and ((namkt||thangkt)::numeric) > " + iThang03 +
                          "       and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <=" + pNgayHD +
                          "       and COALESCE(thanhtoan,'') = '" + pThanhToan + "'" +
                          " group by mahh ";
            Object oKQ2 = GetOneValue(sSQL2, "toncuoi");

            double nNum_toncuoi = Convert.ToDouble((oKQ ?? "").ToString() != "" ? oKQ : 0);
            double nNum_toncuoi2 = Convert.ToDouble((oKQ2 ?? "").ToString() != "" ? oKQ2 : 0);

            // Each missing result counts as 0 before the two are compared, so a ward with no lines
            // yields 0 even when other wards have stock.
            return nNum_toncuoi <= nNum_toncuoi2 ? nNum_toncuoi : nNum_toncuoi2;
        }

        /// <summary>
        /// Net dispatched minus returned for one exact lot (goods, giavat, giaban, handung),
        /// without the dain, toatutruc, store, date or payment conditions of the longer overload.
        /// For example, 12 dispatched and 5 returned give 7.
        /// </summary>
        public double GetTongXuatTruTra(string pMaHH, double pGiaVAT, double pGiaXuat, string pHanDung, string pMaKH, string pMaDT,
                                            int pToaCon, string pMaCon)
        {
            string sSqlToaCon = "";

            if (pToaCon == 1)
            {
                sSqlToaCon = " AND macon ='" + pMaCon + "'";
            }

            // Both loaixn values are summed in one pass with CASE, so a lot that has only returns
            // gives a negative result.
            String sSQL = " select (sum(case when loaixn='xbb' then soluong else 0.0 end) - sum(case when loaixn='nkt' then soluong else 0.0 end)) as toncuoi " +
                          " from " + oTableName.tbl_c_pshdxn +
                          " where mahh  = '" + pMaHH.Replace("'", "") + "'" +
                          "       and giavat = " + pGiaVAT +
                          "       and giaban = " + pGiaXuat +
                          "       and COALESCE(handung, '') = '" + pHanDung + "' " +
                          "       and makh = '" + pMaKH + "'" +
                          "       and madt = '" + pMaDT + "'" +
                          "       and (loaixn ='xbb' or loaixn ='nkt') " +
                          "       and noitru = 1 " +
                          "       and xoa = 0 " +
                          "       and COALESCE(toacon, 0) = " + pToaCon + sSqlToaCon +
                          "       and COALESCE(kyhieu,'') != 'TMO' " +
                          "       and ((namkt||thangkt)::numeric) > " + iThang03 +
                          " group by mahh ";

            Object oKQ = GetOneValue(sSQL, "toncuoi");
            // A lot with no matching lines returns 0.
            return Convert.ToDouble((oKQ ?? "").ToString() != "" ? oKQ : 0);
        }

        /// <summary>
        /// Delegates to the base implementation, handing it the adapter's own this.strThang and
        /// this.strNam together with the goods and store codes.
        /// </summary>
        public double GetHangHoaTonCuoi(string strThang, string strNam, string pMaHH, string pKhoCP)
        {
            return base.GetHangHoaTonCuoi(this.strThang, this.strNam, pMaHH, pKhoCP);
        }
        #endregion

        #region UPDATE
        /// <summary>
        /// Adds lines for one item to the in-memory table pDtChiTiet and writes nothing to the
        /// database. The wanted pSoLuong is split across the lots of pDtLoHH in their row order,
        /// each lot giving the smaller of its toncuoi and what is still wanted. thanhtien and
        /// thanhtienbhyt are that quantity times the price rounded to isole places. Example:
        /// wanting 10 from lots of 6 and 8 adds a 6 and a 4 and then stops.
        /// </summary>
        public void AddHangHoa(Boolean pSuaHang, String pStatus,DateTime pNgayLV, 
                                string pSoHD, string pMakh, string pMaHangUpdate, string pMaHang, double pSoLuong,
                                DataTable pDtLoHH, DataTable pDtChiTiet,
                                string pKhoCP, string pKhoCPCha, string pSoHDX, string pSoCTVP)
        {
            NpgsqlTransaction trans = null;
            try
            {
                //Thêm thuốc, nếu hàng hoá này đã có trong lưới chi tiết thì cộng số lượng lên
                if (pSuaHang)
                {
                    // Edit mode: every existing line of pMaHangUpdate not already "2" is marked
                    // "2", whatever its lot, and the full pSoLuong is then redistributed. The old
                    // quantities are not added back in this branch.
                    double nSoLuongDuyet = 0;
                    double nSoLuongIn = 0;

                    foreach (DataRow drChiTiet in pDtChiTiet.Rows)
                    {
                        string strTrangThai = drChiTiet["trangthai"] != null ? drChiTiet["trangthai"].ToString() : "";
                        string strMaHH = drChiTiet["mahh"] != null ? drChiTiet["mahh"].ToString() : "";
                        double nGiaVAT = Convert.ToDouble(drChiTiet["giavat"]);
                        double nGiaXuat = Convert.ToDouble(drChiTiet["giaban"]);
                        string strHanDung = drChiTiet["handung"] != null ? drChiTiet["handung"].ToString() : "";
                        double nSoLuong = -Convert.ToDouble(drChiTiet["soluong"]);

                        // A line already at "2" is left alone, so running this twice does not
                        // change earlier markings.
                        if (strTrangThai != "2" && strMaHH == pMaHangUpdate )
                        {
                            drChiTiet["trangthai"] = "2";
                        }
                    }
                    // Lots are taken in pDtLoHH order, so the caller's ordering decides which lot
                    // is used first.
                    foreach (DataRow dr in pDtLoHH.Rows)
                    {
                        double nToncuoi = Convert.ToDouble(dr["toncuoi"]);
                        DataRow drNew = pDtChiTiet.NewRow();
                        drNew["mahh"] = dr["mahh"];
                        drNew["tenhh"] = dr["tenhh"];
                        drNew["dvt"] = dr["dvt"];
                        drNew["giavat"] = dr["giavat"];
                        drNew["giaban"] = dr["giaxuat"];
                        drNew["giabhyt"] = dr["giabhyt"];
                        drNew["giakc"] = dr["giakc"];
                        drNew["handung"] = dr["handung"];
                        drNew["visa"] = dr["visa"];
                        drNew["solo"] = dr["solo"];
                        // New rows start with trangthai "1" and change "1", the pair that
                        // CancelAddNew, CancelUpdate and RevertCancelUpd reverse as added stock.
                        drNew["trangthai"] = "1";
                        drNew["change"] = "1";
                        drNew["sohdx"] = pSoHDX;
                        drNew["soctvp"] = pSoCTVP;
                        drNew["bhyt"] = Convert.ToInt16(dr["bhyt"]);


                        // This lot covers the rest: the row takes all of the remaining pSoLuong,
                        // which drops to 0 and ends the loop.
                        if (nToncuoi >= pSoLuong)
                        {
                            drNew["soluong"] = pSoLuong;
                            // Prefixing "0" makes an empty price convert to 0. For example,
                            // giaxuat 1250.4567 rounds to 1250.457, and 4 units give 5001.828.
                            double nThanhTien = pSoLuong* Math.Round(Convert.ToDouble ("0" + dr["giaxuat"].ToString()), isole, MidpointRounding.AwayFromZero);
                            double nThanhTien_BHYT = pSoLuong * Math.Round(Convert.ToDouble("0" + dr["giabhyt"].ToString()), isole, MidpointRounding.AwayFromZero);
                            drNew["thanhtien"] = nThanhTien;
                            drNew["thanhtienbhyt"] = nThanhTien_BHYT;

                            nSoLuongDuyet = pSoLuong;
                            pSoLuong = 0;
                        }
                        else
                        {
                            // Not enough stock: the lot gives all its toncuoi and the shortfall
                            // carries over to the next lot. If the lots run out first, the
                            // quantity left over is not placed.
                            drNew["soluong"] = nToncuoi;
                            double nThanhTien = nToncuoi * Math.Round(Convert.ToDouble("0" + dr["giaxuat"].ToString()), isole, MidpointRounding.AwayFromZero);
                            double nThanhTien_BHYT = nToncuoi * Math.Round(Convert.ToDouble("0" + dr["giabhyt"].ToString()), isole, MidpointRounding.AwayFromZero);
                            drNew["thanhtien"] = nThanhTien;
                            drNew["thanhtienbhyt"] = nThanhTien_BHYT;

                            nSoLuongDuyet = nToncuoi;
                            pSoLuong = pSoLuong - nToncuoi;
                        }

                        pDtChiTiet.Rows.Add(drNew);
                        // AcceptChanges after each add leaves every row, including the "2"
                        // markings made above, in the Unchanged state.
                        pDtChiTiet.AcceptChanges();
                        if (pSoLuong == 0)
                            break;
                    }
                }
                else
                {
                    // Add mode: existing active lines that match a lot exactly (goods, giavat,
                    // giaban, handung, solo, visa, and sohdx equal to pSoHDX) have their soluong
                    // summed into nSoLuongIn and are marked "2". That sum is added to pSoLuong, so
                    // an existing 3 plus a new request of 5 redistributes 8.
                    double nSoLuongDuyet = 0;

                    double nToncuoi = 0;
                    double nSoLuongIn = 0;
                    nSoLuongIn = 0;
                    // Each detail line is counted once, because after it is marked "2" it no
                    // longer passes the trangthai test for later lots.
                    foreach (DataRow dr in pDtLoHH.Rows)
                    {
                        string strMaHH = dr["mahh"] != null ? dr["mahh"].ToString() : "";
                        double nGiaVAT = Convert.ToDouble(dr["giavat"]);
                        double nGiaXuat = Convert.ToDouble(dr["giaxuat"]);
                        string strHanDung = dr["handung"] != null ? dr["handung"].ToString() : "";
                        string strSoLo = dr["solo"] != null ? dr["solo"].ToString() : "";
                        string strVisa = dr["visa"] != null ? dr["visa"].ToString() : "";
                        string strSohdx = pSoHDX;
                        double nSoLuong = Convert.ToDouble(dr["toncuoi"]);
                        string strKhole = dr["khole"] != null ? dr["khole"].ToString() : "";
                        int nBHYT = Convert.ToInt16(dr["bhyt"]);

                        foreach (DataRow drChiTiet in pDtChiTiet.Rows)
                        {
                            string strMaHH1 = drChiTiet["mahh"] != null ? drChiTiet["mahh"].ToString() : "";
                            double nGiaVAT1 = Convert.ToDouble(drChiTiet["giavat"]);
                            double nGiaXuat1 = Convert.ToDouble(drChiTiet["giaban"]);
                            double nSoLuong1 = -Convert.ToDouble(drChiTiet["soluong"]);
                            string strHanDung1 = drChiTiet["handung"] != null ? drChiTiet["handung"].ToString() : "";
                            string strSoLo1 = drChiTiet["solo"] != null ? drChiTiet["solo"].ToString() : "";
                            string strVisa1 = drChiTiet["visa"] != null ? drChiTiet["visa"].ToString() : "";
                            string strSohdx1 = drChiTiet["sohdx"] != null ? drChiTiet["sohdx"].ToString() : "";
                            string strTrangThai = drChiTiet["trangthai"] != null ? drChiTiet["trangthai"].ToString() : "";

                            if (strTrangThai != "2" && strMaHH == strMaHH1 && nGiaVAT == nGiaVAT1 && nGiaXuat == nGiaXuat1 && strHanDung == strHanDung1 && strSoLo == strSoLo1 && strVisa == strVisa1 && strSohdx == strSohdx1)
                            {
                                nSoLuongIn += System.Convert.ToDouble(drChiTiet["soluong"]);
                                drChiTiet["trangthai"] = "2";
                            }
                        }
                    }
                    // The merged total is spread over the lots in the next loop, replacing the
                    // lines retired above.
                    pSoLuong += nSoLuongIn;
                    foreach (DataRow dr in pDtLoHH.Rows)
                    {
                        nToncuoi = Convert.ToDouble(dr["toncuoi"]);
                        // Lots whose toncuoi is not positive are skipped here, unlike in the edit
                        // branch.
                        if (nToncuoi > 0) {
                            DataRow drNew = pDtChiTiet.NewRow();
                            drNew["mahh"] = dr["mahh"];
                            drNew["tenhh"] = dr["tenhh"];
                            drNew["dvt"] = dr["dvt"];
                            drNew["giavat"] = dr["giavat"];
                            drNew["giaban"] = dr["giaxuat"];
                            drNew["giabhyt"] = dr["giabhyt"];
                            drNew["giakc"] = dr["giakc"];
                            drNew["handung"] = dr["handung"];
                            drNew["visa"] = dr["visa"];
                            drNew["solo"] = dr["solo"];
                            drNew["khole"] = dr["khole"];
                            drNew["bhyt"] = dr["bhyt"];
                            drNew["trangthai"] = "1";
                            drNew["change"] = "1";
                            drNew["sdnguonkhac"] = dr["sdnguonkhac"];
                            drNew["sohdx"] = pSoHDX;
                            drNew["soctvp"] = pSoCTVP;


                            if (nToncuoi >= pSoLuong)
                            {
                                drNew["soluong"] = pSoLuong;
                                double nThanhTien = pSoLuong * Math.Round(Convert.ToDouble("0" + dr["giaxuat"].ToString()), isole, MidpointRounding.AwayFromZero);
                                double nThanhTien_BHYT = pSoLuong * Math.Round(Convert.ToDouble("0" + dr["giabhyt"].ToString()), isole, MidpointRounding.AwayFromZero);
                                drNew["thanhtien"] = nThanhTien;
                                drNew["thanhtienbhyt"] = nThanhTien_BHYT;

                                nSoLuongDuyet = pSoLuong;
                                pSoLuong = 0;
                            }
                            else
                            {
                                drNew["soluong"] = nToncuoi;
                                double nThanhTien = nToncuoi * Math.Round(Convert.ToDouble("0" + dr["giaxuat"].ToString()), isole, MidpointRounding.AwayFromZero);
                                double nThanhTien_BHYT = nToncuoi * Math.Round(Convert.ToDouble("0" + dr["giabhyt"].ToString()), isole, MidpointRounding.AwayFromZero);
                                drNew["thanhtien"] = nThanhTien;
                                drNew["thanhtienbhyt"] = nThanhTien_BHYT;

                                nSoLuongDuyet = nToncuoi;
                                pSoLuong = pSoLuong - nToncuoi;
                            }

                            pDtChiTiet.Rows.Add(drNew);
                            pDtChiTiet.AcceptChanges();
                        }
                        // The break check also runs for skipped lots, so once pSoLuong is used up
                        // no further lot is visited.
                        if (pSoLuong == 0)
                            break;
                        
                    }

                }
            }
            catch (Exception e)
            {
                if (trans != null)
                    trans.Rollback();
                // Errors are shown through MsgBoxAdv.Error and not rethrown, so the caller
                // continues with whatever rows were already added.
                MsgBoxAdv.Error("Lỗi thêm thuốc, VTTH.", e);
            }
        }


        /// <summary>
        /// Reports whether current.capsoct already has a row for the given month, year, machine and
        /// record type, reading inside pTrans. A null or empty Hashtable from GetOneRow counts as
        /// false.
        /// </summary>
        public bool SelectCapsoCT(string pThang, string pNam, string pTenmay, string pLoaixn, NpgsqlTransaction pTrans)
        {
            String sSQL = "select *" +
                            "  from current.capsoct a" +
                            "  where a.thangkt = '" + pThang + "'" +
                            "       and a.namkt     = '" + pNam + "'" +
                            "       and a.tenmay    = '" + pTenmay + "'" +
                            "       and a.loaixn    = '" + pLoaixn + "'";

            Hashtable htCapsoct = GetOneRow(sSQL, pTrans);
            if (htCapsoct != null && htCapsoct.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Same check against clsTableName.T_capsoct, using this adapter's period, machine name and
        /// 'nkt'.
        /// </summary>
        public bool SelectCapsoCT(NpgsqlTransaction pTrans)
        {
            String sSQL = "select *" +
                            "  from " + clsTableName.T_capsoct + " a" +
                            "  where a.thangkt = '" + strThang + "'" +
                            "       and a.namkt     = '" + strNam + "'" +
                            "       and a.tenmay    = '" + this.strTenMay + "'" +
                            "       and a.loaixn    = '" + this.strLoaixn + "'";

            Hashtable htCapsoct = GetOneRow(sSQL, pTrans);
            if (htCapsoct != null && htCapsoct.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Removes one pending line in its own transaction. It changes the lot's tamnhap by
        /// pSoLuong, matching without solo, and marks the line's temp row "2". The sign of pSoLuong
        /// decides whether tamnhap rises or falls.
        /// </summary>
        public void DeleteDetail(DateTime pNgayLV, string pSoHD, string pMahh,
                                    object pGiavat, object pGiaxuat, string pHandung, string pVisa, string pSolo,
                                    Double pSoLuong, object pTonKho, string pKhoCP)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                // Both steps share trans, so the stock change and the temp mark commit or roll
                // back together.
                CNTonKho(pKhoCP, pSoHD, pMahh, pGiavat, pGiaxuat, pHandung, pSoLuong, pSolo, false, trans);
                UpdStatusTemp( pMahh, pSoHD, pNgayLV, "2", "0", trans);
                trans.Commit();
            }
            catch (Exception e)
            {
                trans.Rollback();
                throw e;
            }
        }

        #endregion

        #region INSERT   

        /// <summary>
        /// Saves a new return record. It opens a transaction on bsConn, runs the private Insert
        /// with it and commits, or rolls back and rethrows on any failure.
        /// </summary>
        public void Insert(String pSTT, Int32 pLoaiToa, String pIDDienBien, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DateTime pGioLap,
                                    string pMaBN,
                            string pMakh, string pMaDT, string pMaThe, int pNoiTru, object pThanhTien, string pLyDo,
                            DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha, int pTraVeDieuTri, object pThanhTienBHYT,
                               string pSoHDX, object pTraToa, Int32 pToaCon, String pMaCon, Int32 pToaXV, string pThanhToan, string pMaNV)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                Insert(true, pSTT, pLoaiToa, pIDDienBien, pSoHD, pNgayHD, pNgayLap, pGioLap, pMaBN,
                                pMakh, pMaDT, pMaThe, pNoiTru, pThanhTien, pLyDo,
                                pDtChiTiet, pKhoCP, pKhoCPCha, pTraVeDieuTri, pThanhTienBHYT,
                                pSoHDX, pTraToa, pToaCon, pMaCon, pToaXV, pThanhToan, pMaNV, trans);
                trans.Commit();
            }
            catch (Exception e)
            {
                trans.Rollback();
                throw e;
            }
        }

        /// <summary>
        /// Writes header and lines within pTrans. It inserts one T_chungtu row from the arguments
        /// and session fields, then one T_pshdxn row per active detail line, and for each line
        /// either raises tamnhap on the matching T_pstonkho lot or creates that lot. Integer
        /// arguments from the public overloads widen to the Decimal parameters here.
        /// </summary>
        private void Insert(Boolean pStatus, String pSTT, Int32 pLoaiToa, String pIDDienBien, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DateTime pGioLap,
                                string pMaBN,
                             string pMakh, string pMaDT, string pMaThe, Decimal pNoiTru, object pThanhTien, string pLyDo,
                             DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha, Decimal pTraVeDieuTri, object pThanhTienBHYT,
                               string pSoHDX, object pTraToa, Decimal pToaCon, String pMaCon, Decimal pToaXV, string pThanhToan, String pMaNV, NpgsqlTransaction pTrans)
        {
            String sSQL = "";
            try
            {
                string strKhoCP = pKhoCP;

                // pKhoCP is trimmed, so it must not be null. A blank store skips the whole insert
                // without any error.
                if (strKhoCP.Trim() != "" )
                {
                    // Order follows aField: madv gets strMadvCP, khochan gets pKhoCPCha and khole
                    // gets pKhoCP.
                    Object[] oInsert = new Object[] {pLoaiToa, pIDDienBien, pSoHD, pNgayHD, pNgayLap, pGioLap, this.strLoaixn,
                                                pMaBN, pMakh, pMaDT, pMaThe, this.strMadvCP, pNoiTru, pKhoCPCha, strKhoCP, pThanhTien, pLyDo, this.strTaiKhoan, this.strTenMay,
                                                this.strThang, this.strNam, pTraVeDieuTri, pThanhTienBHYT, pSoHDX, pTraToa, pToaCon, pMaCon,pToaXV, pThanhToan, pMaNV};
                    PgInsert(aField, aFieldType, clsTableName.T_chungtu, oInsert, pTrans);
                    foreach (DataRow drChiTiet in pDtChiTiet.Rows)
                    {
                        // A line is skipped when it has no mahh and belongs to another sohd. A
                        // line with no mahh but the same sohd still goes on to the trangthai test.
                        if ((drChiTiet["mahh"] != null ? drChiTiet["mahh"].ToString() : "") == "" && (drChiTiet["sohd"].ToString() != pSoHD))
                        {
                            
                        }
                        else
                        {
                            // Lines with trangthai "2", the mark AddHangHoa uses for retired
                            // lines, are not saved.
                            if ((drChiTiet["trangthai"] != null ? drChiTiet["trangthai"].ToString() : "") != "2")
                            {
                                // Prefixing "0" turns an empty or DBNull cell into 0; for example
                                // "" becomes "0" and "3.5" becomes "03.5", and both parse.
                                Decimal nSoLuong = Decimal.Parse("0" + drChiTiet["soluong"].ToString());
                                Decimal nGiaBan = Decimal.Parse("0" + drChiTiet["giaban"].ToString());
                                Decimal nThanhTien = Decimal.Parse("0" + drChiTiet["thanhtien"].ToString());
                                Decimal nThanhTienBHYT = Decimal.Parse("0" + drChiTiet["thanhtienbhyt"].ToString());
                                Decimal nGiaBHYT = Decimal.Parse("0" + drChiTiet["giabhyt"].ToString());
                                Decimal nGiaKC = Decimal.Parse("0" + drChiTiet["giakc"].ToString());
                                Decimal nBHYT = Decimal.Parse("0" + drChiTiet["bhyt"].ToString());
                                String sKhoLe = drChiTiet["khole"] != null ? drChiTiet["khole"].ToString() : "";
                                String sSohdx = drChiTiet["sohdx"] != null ? drChiTiet["sohdx"].ToString() : "";

                                Decimal nSuatSDSauXuat = Decimal.Parse("0" + GetHangHoaTraThuocBHYT(
                                                            drChiTiet["mahh"] != null ? drChiTiet["mahh"].ToString() : "", pMakh,
                                                            Decimal.Parse("0" + drChiTiet["giavat"].ToString()),
                                                            Decimal.Parse("0" + drChiTiet["giaban"].ToString()),
                                                            drChiTiet["handung"] != null ? drChiTiet["handung"].ToString() : "", strKhoCP, pToaCon)?.ToString());

                                // nSuatSD is looked up for the same goods, admission, prices,
                                // handung, store and sub-prescription flag, and it is stored in
                                // the thuock column.
                                Decimal nSuatSD = Decimal.Parse("0" + GetHangHoaTraThuocThuocK(
                                                            drChiTiet["mahh"] != null ? drChiTiet["mahh"].ToString() : "", pMakh,
                                                            Decimal.Parse("0" + drChiTiet["giavat"].ToString()),
                                                            Decimal.Parse("0" + drChiTiet["giaban"].ToString()),
                                                            drChiTiet["handung"] != null ? drChiTiet["handung"].ToString() : "", strKhoCP, pToaCon)?.ToString());

                                // Values line up with aFieldCT. Prices, solo, handung and visa
                                // come from the grid row as they are, while soluong and the totals
                                // use the parsed Decimal values.
                                object[] oInsertCT = new object[] {pLoaiToa, pIDDienBien, pSoHD,pNgayHD, pNgayLap, pGioLap, this.strLoaixn, pMaDT, pMaThe, pMaBN, pMakh, pKhoCPCha, strKhoCP,
                                                                 pNoiTru, this.strMadvCP, drChiTiet["mahh"],
                                                                 drChiTiet["giavat"], drChiTiet["giaban"], drChiTiet["solo"], drChiTiet["handung"], drChiTiet["visa"],
                                                                 nSoLuong, nThanhTien, this.strTaiKhoan, this.strTenMay,
                                                                 this.strThang, this.strNam, pTraVeDieuTri, nGiaBHYT, nThanhTienBHYT, nGiaKC, pToaCon, pMaCon, nBHYT, nSuatSD, pThanhToan, drChiTiet["sdnguonkhac"], sSohdx};
                                PgInsert(aFieldCT, aFieldTypeCT, clsTableName.T_pshdxn, oInsertCT, pTrans);

                                // When the lot already exists in this store and period, its
                                // tamnhap is raised by the line's quantity; otherwise a new lot
                                // row is inserted.
                                if (KiemTraLoTonKho(this.strThang, this.strNam, drChiTiet["mahh"] != null ? drChiTiet["mahh"].ToString() : "",
                                                drChiTiet["giavat"], drChiTiet["giaban"],
                                                drChiTiet["handung"] != null ? drChiTiet["handung"].ToString() : "", strKhoCP))
                                {
                                    // The update touches only stock rows with an empty madv, and
                                    // it embeds the row values directly in the SQL text.
                                    sSQL = "update " + clsTableName.T_pstonkho + " set " +
                                                "tamnhap   = coalesce(tamnhap,0) + " + drChiTiet["soluong"] +
                                                " where khocp   = '" + strKhoCP + "'" +
                                                "   and thangkt = '" + strThang + "'" +
                                                "   and namkt   = '" + strNam + "'" +
                                                "   and mahh    = '" + drChiTiet["mahh"] + "'" +
                                                "   and giavat  = " + drChiTiet["giavat"] +
                                                "   and giaxuat =  " + drChiTiet["giaban"] +
                                                "   and COALESCE(handung,'')='" + drChiTiet["handung"] + "'" +
                                                "   and COALESCE(madv,'') = '' " ;
                                    PgUpdate(sSQL, pTrans);
                                }
                                else
                                {
                                    // Order follows aFieldTK: giaban fills giaxuat, the line's
                                    // soluong fills tamnhap and toncuoi starts at 0.
                                    object[] oInsertTK = new object[] {drChiTiet["mahh"], drChiTiet["giavat"], drChiTiet["giaban"],
                                                                   drChiTiet["handung"], "", "", drChiTiet["soluong"], 0, strKhoCP, strThang, strNam,
                                                                   drChiTiet["giabhyt"], drChiTiet["giakc"]};
                                    PgInsert(aFieldTK, aFieldTypeTK, clsTableName.T_pstonkho, oInsertTK, pTrans);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;            
            }
        }

        #endregion

        #region UPDATE
        /// <summary>
        /// Runs the private overload in its own transaction, committing on success and rolling back
        /// then rethrowing on failure.
        /// </summary>
        public void updateTamNhapXuat(Boolean pStatus,string pSoHD, DateTime pNgayHD, DateTime pNgayLap,
                                  DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha, string pThangKT, string pNamKT)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                updateTamNhapXuat(pStatus, pSoHD, pNgayHD, pNgayLap, 
                                   pDtChiTiet,  pKhoCP,  pKhoCPCha, pThangKT, pNamKT, trans);
                trans.Commit();
            }
            catch (Exception e)
            {
                trans.Rollback();
                throw e;
            }
        }

        /// <summary>
        /// Moves tamnhap for each detail line's lot in store pKhoCP for the given period: pStatus
        /// true subtracts soluong and false adds it. For example, tamnhap 7 and a line of 2 give 5
        /// or 9. Only rows with empty madv that are not deleted are touched, and a null tamnhap
        /// stays null because no coalesce is applied.
        /// </summary>
        private void updateTamNhapXuat(Boolean pStatus, string pSoHD, DateTime pNgayHD, DateTime pNgayLap,
                                  DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha, string pThangKT, string pNamKT, NpgsqlTransaction pTrans)
        {
            String sSQL = "";
            try
            {
                Double dSoluong = 0;
                if (pStatus)
                {
                    foreach (DataRow drChiTiet in pDtChiTiet.Rows)
                    {
                        dSoluong = Convert.ToDouble(drChiTiet["soluong"]);
                        sSQL = "update " + clsTableName.T_pstonkho + " set" +
                                    " tamnhap    = tamnhap    - " + dSoluong +
                                    " where khocp   = '" + pKhoCP + "'" +
                                    "       and thangkt = '" + pThangKT + "'" +
                                    "       and namkt   = '" + pNamKT + "'" +
                                    "       and mahh    = '" + drChiTiet["mahh"] + "'" +
                                    "       and giavat  = " + drChiTiet["giavat"] +
                                    "       and giaxuat =  " + drChiTiet["giaban"] +
                                    "       and COALESCE(handung,'') = '" + drChiTiet["handung"] + "'" +
                                    "       and COALESCE(madv,'') = '' " +
                                    "       and COALESCE(xoa, 0) = 0 " ;
                        PgUpdate(sSQL, pTrans);
                    }
                }
                else
                {
                    foreach (DataRow drChiTiet in pDtChiTiet.Rows)
                    {
                        dSoluong = Convert.ToDouble(drChiTiet["soluong"]);
                        sSQL = "update " + clsTableName.T_pstonkho + " set" +
                                    " tamnhap    = tamnhap    + " + dSoluong +
                                    " where khocp   = '" + pKhoCP + "'" +
                                    "       and thangkt = '" + pThangKT + "'" +
                                    "       and namkt   = '" + pNamKT + "'" +
                                    "       and mahh    = '" + drChiTiet["mahh"] + "'" +
                                    "       and giavat  = " + drChiTiet["giavat"] +
                                    "       and giaxuat =  " + drChiTiet["giaban"] +
                                    "       and COALESCE(handung,'') = '" + drChiTiet["handung"] + "'" +
                                    "       and COALESCE(madv,'') = '' " +
                                    "       and COALESCE(xoa, 0) = 0 " ;
                        PgUpdate(sSQL, pTrans);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Links one dispatch header to its return. It sets sohdx to pChungTuTra and tratoa to
        /// pTraToa on the header that matches patient, admission and sohd pChungTuXuat, then
        /// commits, or rolls back and rethrows.
        /// </summary>
        public void UpDateChungTuDaTra(String pMaBN, string pMaBA, string pChungTuTra, string pChungTuXuat, int pTraToa)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                string sql = " UPDATE " + clsTableName.T_chungtu +
                                "      SET sohdx = :sohdx, tratoa = " + pTraToa +
                                " WHERE mabn = :mabn" +
                                "      AND makh = :makh" +
                                "      AND sohd = :sohd";

                NpgsqlCommand command = new NpgsqlCommand(sql, bsConn);
                command.Parameters.Add("sohdx", NpgsqlDbType.Varchar).Value = pChungTuTra ?? "";
                command.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMaBN ?? "";
                command.Parameters.Add("makh", NpgsqlDbType.Varchar).Value = pMaBA ?? "";
                command.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = pChungTuXuat ?? "";
                command.ExecuteNonQuery();
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Clears that link on the dispatch header, setting sohdx to '' and tratoa to 0.
        /// </summary>
        public void DeleteChungTuDaTra(String pMaBN, string pMaBA, string pChungTuTra, string pChungTuXuat, int pTraToa)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                string sql = " UPDATE " + clsTableName.T_chungtu +
                                "      SET sohdx = '', tratoa = 0" +
                                " WHERE mabn = :mabn" +
                                "      AND makh = :makh" +
                                "      AND sohd = :sohd";

                NpgsqlCommand command = new NpgsqlCommand(sql, bsConn);
                command.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMaBN ?? "";
                command.Parameters.Add("makh", NpgsqlDbType.Varchar).Value = pMaBA ?? "";
                command.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = pChungTuXuat ?? "";
                command.ExecuteNonQuery();
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// True when a non-deleted inpatient header with this sohd and makh lies in the adapter's
        /// month and year. A null or empty result means false.
        /// </summary>
        public bool KiemTraChungTuThuocThang(string pMaKH, string pSoHD)
        {
            pMaKH = QuoteEsc(pMaKH); pSoHD = QuoteEsc(pSoHD);
            string sSql = " select sohd from " + clsTableName.T_chungtu +
                            " where sohd = '" + pSoHD + "'" +
                            "       and makh ='" + pMaKH + "' " +
                            "        and thangkt = '" + strThang + "'" +
                            "       and namkt   = '" + this.strNam + "'" +
                            "       and xoa = 0" +
                            "       and noitru = 1 ";

            // The null-conditional call and ?? turn a missing row into "", which is then read as
            // false.
            string sKQ = GetOneValue(sSql)?.ToString()??"";
            if (sKQ == "")
                return false;
            else
                return true;
        }

        /// <summary>
        /// Runs the private UpdateDaIn in its own transaction, committing or rolling back and
        /// rethrowing.
        /// </summary>
        public void UpdateDaIn(String pSoHD, DateTime pNgayLap)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                UpdateDaIn(pSoHD, pNgayLap, trans);
                trans.Commit();
            }
            catch (Exception e)
            {
                trans.Rollback();
                throw e;
            }
        }

        /// <summary>
        /// Sets dain = 1 on the 'nkt' header of this period whose sohd matches ignoring case and
        /// whose ngaylap falls on the same calendar day as pNgayLap. Comparing day, month and year
        /// separately ignores any time part.
        /// </summary>
        private void UpdateDaIn(String pSoHD, DateTime pNgayLap, NpgsqlTransaction pTrans)
        {
            String sSQL = "update " + clsTableName.T_chungtu +
                            " set  dain = 1 " +
                            " where upper(sohd) = '" + pSoHD.ToUpper() + "'" +
                            "       and   date_part('day',ngaylap)   = " + pNgayLap.Day +
                            "       and   date_part('month',ngaylap) = " + pNgayLap.Month +
                            "       and   date_part('year',ngaylap)  = " + pNgayLap.Year +
                            "       and   thangkt = '" + this.strThang + "'" +
                            "       and   namkt   = '" + this.strNam + "'" +
                            "       and   loaixn = '" + this.strLoaixn + "'";

            PgUpdate(sSQL, pTrans);
        }

        /// <summary>
        /// Deletes a record in its own transaction by calling the private Delete with pStatus true.
        /// That lowers tamnhap from the caller's pDtChiTiet lines after the rows are marked
        /// deleted.
        /// </summary>
        public void Delete( String pSoHD, DateTime pNgayHD, DateTime pNgayLap,
                        DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha, string pThangKT,string pNamKT)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                Delete(true, pSoHD,pNgayHD, pNgayLap, pDtChiTiet, pKhoCP, pKhoCPCha,pThangKT, pNamKT, trans);
                trans.Commit();
            }
            catch (Exception e)
            {
                trans.Rollback();
                throw e;
            }
        }

        /// <summary>
        /// True when the lot (store, goods, giavat, giaxuat, handung with null as '', period)
        /// exists with tamnhap of at least pSoLuong. tamnhap 5 passes for 3 and fails for 7, and a
        /// missing lot also gives false because EXISTS finds nothing.
        /// </summary>
        private Boolean KiemTraXoaThuocTra(string pKhoCP, string pMaHH, double pGiaVat, double pGiaXuat,
                                            string pHanDung, double pSoLuong, string pThang, string pNam)
        {
            Boolean nResult = false;
            try
            {
                string sSQL = " SELECT   EXISTS( SELECT * FROM " + oTableName.tbl_c_pstonkho +
                                    " WHERE    khocp = :khocp " +
                                    "       and mahh = :mahh " +
                                    "       and giavat = :giavat " +
                                    "       and giaxuat = :giaxuat " +
                                    "       and coalesce(handung,'') = :handung " +
                                    "       and tamnhap >= :nhap " +
                                    "       and thangkt = :thangkt " +
                                    "       and namkt = :namkt " +
                                    "  ) ";

                NpgsqlCommand cm = new NpgsqlCommand(sSQL, bsConn);
                cm.Parameters.AddWithValue("khocp", pKhoCP);
                cm.Parameters.AddWithValue("mahh", pMaHH);
                cm.Parameters.AddWithValue("giavat", pGiaVat);
                cm.Parameters.AddWithValue("giaxuat", pGiaXuat);
                cm.Parameters.AddWithValue("handung", pHanDung);
                cm.Parameters.AddWithValue("nhap", pSoLuong);
                cm.Parameters.AddWithValue("thangkt", pThang);
                cm.Parameters.AddWithValue("namkt", pNam);
                // EXISTS always returns one boolean row, so ExecuteScalar yields true or false
                // here rather than null.
                nResult = Convert.ToBoolean(cm.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return nResult;
        }

        /// <summary>
        /// Checks every line of pData with KiemTraXoaThuocTra and collects one text line per
        /// failing lot. An empty string means every line passed or pData had no rows; otherwise the
        /// list is wrapped in a fixed Vietnamese message for display.
        /// </summary>
        public string KiemTraXoa(string pKhoCP, DataTable pData, string pThangKT, string pNamKT)
        {
            string strResult = "";
            string strHHLoi = "";

            if (pData.Rows.Count > 0)
            {
                foreach (DataRow dr in pData.Rows)
                {
                    // Numeric cells are prefixed with "0", so empty or DBNull values are checked
                    // as 0.
                    if (!KiemTraXoaThuocTra(pKhoCP, dr["mahh"]!= null? dr["mahh"].ToString() : "",
                                        Convert.ToDouble ("0" + dr["giavat"].ToString()),
                                        Convert.ToDouble ("0" + dr["giaban"].ToString()),
                                        dr["handung"]!= null? dr["handung"].ToString() : "",
                                        Convert.ToDouble ("0" + dr["soluong"].ToString()),
                                        pThangKT, pNamKT))
                   {
                        // Each failing lot adds its code, name, prices, handung and solo, ending
                        // with a newline.
                        strHHLoi +="[" + dr["mahh"] + "] " + dr["tenhh"] + ", giá VAT: " 
                                    + dr["giavat"] + ", giá bán: " + dr["giaban"]
                                    + ", hạn dùng :" + dr["handung"] + ", số lô: " + dr["solo"] +"\n";
                    }
                }
            }

            if (strHHLoi == "")
                strResult = "";
            else
                strResult = "Những mặt hàng " + "\n" + strHHLoi
                            + "\n" + " không đủ tồn kho để giảm !";

            return strResult;
        }

        /// <summary>
        /// Marks the record's lines and header deleted in pTrans and corrects stock. With pStatus
        /// false, as Update calls it, it first reads the stored lines and lowers tamxuat for 'xbb'
        /// lines or tamnhap for the rest. With pStatus true it lowers tamnhap afterwards from the
        /// caller's pDtChiTiet. Each decrease is the smaller of soluong and the current value, so
        /// tamnhap 4 with soluong 6 subtracts 4 and leaves 0.
        /// </summary>
        private void Delete(Boolean pStatus,string pSoHD, DateTime pNgayHD, DateTime pNgayLap, 
                                DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha, string pThangKT, string pNamKT, NpgsqlTransaction pTrans)
        {
            DataTable dt;
            string strSql = "";
            string strSql1 = "";
            try
            {
                string strLoai = "";

                if (!pStatus)
                {
                    // Tồn kho việc của khoa trả thuốc là update lại 
                    dt = GetChungTuDetail(pSoHD);
                    // The lines are read before the soft delete below, because GetChungTuDetail
                    // filters on xoa = 0 and would no longer return them afterwards.
                    foreach (DataRow drChiTiet in dt.Rows)
                    {
                        strLoai = drChiTiet["loaixn"] != null ? drChiTiet["loaixn"].ToString() : "";
                        // Lines whose loaixn is 'xbb' reverse tamxuat; any other type reverses
                        // tamnhap.
                        if (strLoai == "xbb")
                        {
                            strSql1 = "";
                            strSql1 += " SELECT tamxuat FROM " + oTableName.tbl_c_pstonkho;
                            strSql1 += " where khocp = '" + pKhoCP + "'";
                            strSql1 += "       and thangkt = '" + pThangKT + "'";
                            strSql1 += "       and namkt   = '" + pNamKT + "'";
                            strSql1 += "       and mahh    = '" + drChiTiet["mahh"].ToString() + "'";
                            strSql1 += "       and giavat  = " + drChiTiet["giavat"];
                            strSql1 += "       and giaxuat =  " + drChiTiet["giaban"];
                            strSql1 += "       and COALESCE(handung,'') = '" + drChiTiet["handung"] + "'";
                            strSql1 += "       and COALESCE(solo,'') = '" + drChiTiet["solo"] + "'";
                            strSql1 += "       and COALESCE(madv,'') = '' ";
                            strSql1 += "       and COALESCE(xoa, 0) = 0 ";
                            NpgsqlCommand c1 = new NpgsqlCommand(strSql1, bsConn);
                            Double giatri = Convert.ToDouble(c1.ExecuteScalar());
                            double gtri = 0;
                            // Subtracts at most what is there, so a non-negative column does not
                            // go below zero.
                            if (giatri >= Convert.ToDouble(drChiTiet["soluong"]))
                                gtri = Convert.ToDouble(drChiTiet["soluong"]);
                            else
                                gtri = giatri;
                            strSql = "update " + clsTableName.T_pstonkho + " set" +
                                        " tamxuat    = tamxuat    - " + gtri +
                                        " where khocp   = '" + pKhoCP + "'" +
                                        "       and thangkt = '" + pThangKT + "'" +
                                        "       and namkt   = '" + pNamKT + "'" +
                                        "       and mahh    = '" + drChiTiet["mahh"].ToString() + "'" +
                                        "       and giavat  = " + drChiTiet["giavat"] +
                                        "       and giaxuat =  " + drChiTiet["giaban"] +
                                        "       and COALESCE(handung,'') = '" + drChiTiet["handung"] + "'" +
                                        "       and COALESCE(madv,'') = '' " +
                                        "       and COALESCE(xoa, 0) = 0 " ;

                            PgUpdate(strSql, pTrans);
                        }
                        else
                        {
                            strSql1 = "";
                            strSql1 += " SELECT tamnhap FROM " + oTableName.tbl_c_pstonkho;
                            strSql1 += " where khocp = '" + pKhoCP + "'";
                            strSql1 += "       and thangkt = '" + pThangKT + "'";
                            strSql1 += "       and namkt   = '" + pNamKT + "'";
                            strSql1 += "       and mahh    = '" + drChiTiet["mahh"].ToString() + "'";
                            strSql1 += "       and giavat  = " + drChiTiet["giavat"];
                            strSql1 += "       and giaxuat =  " + drChiTiet["giaban"];
                            strSql1 += "       and COALESCE(handung,'') = '" + drChiTiet["handung"] + "'";
                            strSql1 += "       and COALESCE(solo,'') = '" + drChiTiet["solo"] + "'";
                            strSql1 += "       and COALESCE(madv,'') = '' ";
                            strSql1 += "       and COALESCE(xoa, 0) = 0 ";
                            NpgsqlCommand c1 = new NpgsqlCommand(strSql1, bsConn);
                            Double giatri = Convert.ToDouble(c1.ExecuteScalar());
                            double gtri = 0;
                            if (giatri >= Convert.ToDouble(drChiTiet["soluong"]))
                                gtri = Convert.ToDouble(drChiTiet["soluong"]);
                            else
                                gtri = giatri;
                            strSql = "update " + clsTableName.T_pstonkho + " set" +
                                        " tamnhap    = tamnhap - " + gtri +
                                        " where khocp    = '" + pKhoCP + "'" +
                                        "       and thangkt = '" + pThangKT + "'" +
                                        "       and namkt   = '" + pNamKT + "'" +
                                        "       and mahh    = '" + drChiTiet["mahh"].ToString() + "'" +
                                        "       and giavat  = " + drChiTiet["giavat"] +
                                        "       and giaxuat =  " + drChiTiet["giaban"] +
                                        "       and COALESCE(handung,'') = '" + drChiTiet["handung"] + "'";
                            PgUpdate(strSql, pTrans);
                        }
                    }
                }

                //Update xóa hdxn các thuốc/hóa chất xóa
                strSql = "update " + clsTableName.T_pshdxn + " set " +
                                " xoa = 1, ngayxoa  = CURRENT_TIMESTAMP" +
                                "  where sohd = '" + pSoHD + "'" +
                                "       and   date_part('day',ngayhd)   = " + pNgayHD.Day +
                                "       and   date_part('month',ngayhd) = " + pNgayHD.Month +
                                "       and   date_part('year',ngayhd)  = " + pNgayHD.Year +
                                "       and   date_part('day',ngaylap)   = " + pNgayLap.Day +
                                "       and   date_part('month',ngaylap) = " + pNgayLap.Month +
                                "       and   date_part('year',ngaylap)  = " + pNgayLap.Year +
                                "       and   loaixn = '" + this.strLoaixn + "'";

                // Lines and then the header are marked xoa = 1 with a timestamp rather than
                // removed. Rows are matched on sohd, loaixn and the calendar days of ngayhd and
                // ngaylap.
                PgUpdate(strSql, pTrans);

                //Update xóa chứng từ
                strSql = "update " + clsTableName.T_chungtu +
                                " set  xoa = 1, ngayxoa = CURRENT_TIMESTAMP" +
                                "  where sohd = '" + pSoHD + "'" +
                                "        and   date_part('day',ngayhd)   = " + pNgayHD.Day +
                                "        and   date_part('month',ngayhd) = " + pNgayHD.Month +
                                "        and   date_part('year',ngayhd)  = " + pNgayHD.Year +
                                "        and   date_part('day',ngaylap)   = " + pNgayLap.Day +
                                "        and   date_part('month',ngaylap) = " + pNgayLap.Month +
                                "        and   date_part('year',ngaylap)  = " + pNgayLap.Year +
                                "        and   loaixn = '" + this.strLoaixn + "'";


                // The header is marked only after its lines, both in pTrans, so a failure between
                // them rolls back both.
                PgUpdate(strSql, pTrans);

                // Runs after the soft delete and works from pDtChiTiet, not from the rows stored
                // in the database.
                if (pStatus)
                {
                    //Tồn kho việc của nkt là update lại
                    foreach (DataRow drChiTiet in pDtChiTiet.Rows)
                    {
                        strSql1 = "";
                        strSql1 += " SELECT tamnhap FROM " + oTableName.tbl_c_pstonkho;
                        strSql1 += " where khocp = '" + pKhoCP + "'";
                        strSql1 += "       and thangkt = '" + pThangKT + "'";
                        strSql1 += "       and namkt   = '" + pNamKT + "'";
                        strSql1 += "       and mahh    = '" + drChiTiet["mahh"].ToString() + "'";
                        strSql1 += "       and giavat  = " + drChiTiet["giavat"];
                        strSql1 += "       and giaxuat =  " + drChiTiet["giaban"];
                        strSql1 += "       and COALESCE(handung,'') = '" + drChiTiet["handung"] + "'";
                        strSql1 += "       and COALESCE(solo,'') = '" + drChiTiet["solo"] + "'";
                        strSql1 += "       and COALESCE(madv,'') = '' ";
                        strSql1 += "       and COALESCE(xoa, 0) = 0 ";
                        NpgsqlCommand c1 = new NpgsqlCommand(strSql1, bsConn);
                        Double giatri = Convert.ToDouble(c1.ExecuteScalar());
                        double gtri = 0;
                        if(giatri >= Convert.ToDouble(drChiTiet["soluong"]))
                            gtri =Convert.ToDouble(drChiTiet["soluong"]) ;
                        else
                            gtri = giatri;
                        strSql = "update " + clsTableName.T_pstonkho + " set" +
                                    " tamnhap    = tamnhap - " + gtri +
                                    " where khocp    = '" + pKhoCP + "'" +
                                    "       and thangkt = '" + pThangKT + "'" +
                                    "       and namkt   = '" + pNamKT + "'" +
                                    "       and mahh    = '" + drChiTiet["mahh"].ToString() + "'" +
                                    "       and giavat  = " + drChiTiet["giavat"] +
                                    "       and giaxuat =  " + drChiTiet["giaban"] +
                                    "       and COALESCE(handung,'') = '" + drChiTiet["handung"] + "'";


                        PgUpdate(strSql, pTrans);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// Replaces a stored record in one transaction. The private Delete with pStatus false
        /// reverses the old lines' stock and marks the old rows deleted, then Insert writes the new
        /// header and lines under the same sohd. The order matters: the soft delete matches by sohd
        /// and dates, so running it after the insert would mark the new rows too.
        /// </summary>
        public void Update( int pLoaiToa, string pIDDienBien, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DateTime pGioLap, string pMaBN,
                            string pMakh, string pMaDT, string pMaThe, int pNoiTru, object pThanhTien,
                            string pLyDo, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha, int pTraVeDieuTri, 
                            object pThanhTienBHYT, string pSoHDX, object pTraToa,Int32 pToaCon, String pMaCon, Int32 pToaXV,
                            string pThanhToan, string pMaNV, string pThangKT, string pNamKT) 
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                // Both calls use the same trans, so the old stock reversal and the new stock
                // increase commit together.
                Delete(false, pSoHD, pNgayHD, pNgayLap, pDtChiTiet, pKhoCP, pKhoCPCha, pThangKT, pNamKT, trans);
                Insert(false, "", pLoaiToa, pIDDienBien, pSoHD, pNgayHD, pNgayLap, pGioLap, pMaBN, pMakh, pMaDT, pMaThe, pNoiTru, pThanhTien, pLyDo,
                                    pDtChiTiet, pKhoCP, pKhoCPCha, pTraVeDieuTri, pThanhTienBHYT,
                                    pSoHDX, pTraToa, pToaCon, pMaCon, pToaXV, pThanhToan, pMaNV, trans);
                trans.Commit();
            }
            catch (Exception e)
            {
                trans.Rollback();
                // A failure rolls back and shows a message; the exception is not rethrown to the
                // caller.
                MsgBoxAdv.Error("Không thể cập nhật !", e);
            }
        }

        //Update từ khoa được trả thuốc
        public void FillTempChinh(DateTime pNgayLV, DataTable pDtChiTiet)
        {
            // Copies each detail line into the temp table in one transaction, with formstatus "S",
            // trangthai "0", change "0" and working date pNgayLV.
            NpgsqlTransaction trans = bsConn.BeginTransaction();

            try
            {
                foreach (DataRow drChiTiet in pDtChiTiet.Rows)
                {
                    Double dSoluong = Convert.ToDouble("0" + drChiTiet["soluong"].ToString());
                    // Null checks on handung, visa and solo guard only against a null object; a
                    // DBNull cell becomes "" through ToString.
                    AddTemp("S", drChiTiet["sohd"].ToString(), pNgayLV,
                        drChiTiet["mahh"].ToString(), drChiTiet["giavat"], drChiTiet["giaban"], drChiTiet["handung"] == null ? "" : drChiTiet["handung"].ToString(),
                        drChiTiet["visa"] == null ? "" : drChiTiet["visa"].ToString(), drChiTiet["solo"] == null ? "" : drChiTiet["solo"].ToString(),
                        dSoluong, dSoluong, "0", "0", trans);
                }
                trans.Commit();
            }
            catch (Exception e)
            {
                trans.Rollback();
                throw e;
            }
        }

        //Hủy Trả thuốc tại khoa và tự trực thêm mới
        public void CancelAddNew(String pSoHD, DateTime pNgayLV, DataTable pData,
                                            string pKhoCP, int pToaTuTruc, string pMaKhoTuTruc, Boolean pTheoSoLo)
        {
            // Abandons a new return for sohd pSoHD in one transaction. When pToaTuTruc is 0, temp
            // rows of that sohd with da_can_kho 0 that have both trangthai and change "1" have
            // their soluong taken back out of tamnhap. The temp rows are then deleted for this
            // machine, ward and store.
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                //Hủy trả thuốc tại khoa
                if (pToaTuTruc == 0)
                {
                    // Rows are read from current.tkdatatemp by sohd and da_can_kho alone, so they
                    // are not filtered by machine here.
                    DataTable dttkdatatemp = get_tkdatatemp(pSoHD, "", 0);

                    foreach (DataRow dr in dttkdatatemp.Rows)
                    {
                        if ((dr["trangthai"] != null ? dr["trangthai"].ToString() : "") == "1"
                            && (dr["change"] != null ? dr["change"].ToString() : "") == "1")
                        {
                            
                            // Prefixing "0" makes an empty value 0 before negation; 5 becomes -5,
                            // which CNTonKho subtracts, matching solo when pTheoSoLo is true.
                            Double dSoluong = -Convert.ToDouble("0" + dr["soluong"]);
                            CNTonKho(pKhoCP, dr["sohd"] != null ? dr["sohd"].ToString() : "",
                                            dr["mahh"] != null ? dr["mahh"].ToString() : "",
                                            dr["giavat"], dr["giaban"],
                                            dr["handung"] != null ? dr["handung"].ToString() : "",
                                            dSoluong,
                                            dr["solo"] != null ? dr["solo"].ToString() : "",
                                            pTheoSoLo, trans);
                        }

                    }
                }

                //Xóa bảng temp
                DeleteTemp(pSoHD, trans);

                // Stock reversal and temp deletion commit together; any failure rolls back both
                // and rethrows.
                trans.Commit();
            }
            catch (Exception e)
            {
                trans.Rollback();
                throw e;
            }
        }

        /// <summary>
        /// Rolls back the pending stock effects of an edit, row by row from pData, then clears the
        /// temp rows. A row with trangthai "1" and change "1", as AddHangHoa creates, has its
        /// soluong removed from tamnhap. A row with trangthai other than "0" and change "0", such
        /// as a loaded line that AddHangHoa marked "2", has its soluong added back. So an added 4
        /// gives -4 and a retired 3 gives +3.
        /// </summary>
        public void CancelUpdate(String pSoHD, DateTime pNgayLV, DataTable pData,string pKhoCP)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                foreach (DataRow dr in pData.Rows)
                {
                    // The two conditions cannot both hold for one row, because change must be "1"
                    // in the first and "0" in the second.
                    if ((dr["trangthai"] != null ? dr["trangthai"].ToString() : "") == "1"
                        && (dr["change"] != null ? dr["change"].ToString() : "") == "1")
                    {
                        Double dSoluong = -Convert.ToDouble(dr["soluong"]);
                        CNTonKho(pKhoCP, dr["sohd"] != null ? dr["sohd"].ToString() : "",
                                            dr["mahh"] != null ? dr["mahh"].ToString() : "",
                                            dr["giavat"], dr["giaban"],
                                            dr["handung"] != null ? dr["handung"].ToString() : "",
                                            dSoluong,
                                            dr["solo"] != null ? dr["solo"].ToString() : "", 
                                            false, trans);
                    }
                    // Loaded lines still at trangthai "0" match neither branch and leave stock as
                    // it is.
                    if ((dr["trangthai"] != null ? dr["trangthai"].ToString() : "") != "0"
                        && (dr["change"] != null ? dr["change"].ToString() : "") == "0")
                    {
                        Double dSoluong = Convert.ToDouble(dr["soluong"]);
                        CNTonKho(pKhoCP, dr["sohd"] != null ? dr["sohd"].ToString() : "",
                                         dr["mahh"] != null ? dr["mahh"].ToString() : "",
                                         dr["giavat"], dr["giaban"],
                                         dr["handung"] != null ? dr["handung"].ToString() : "",
                                         dSoluong,
                                         dr["solo"] != null ? dr["solo"].ToString() : "",
                                          false, trans);
                    }
                }

                DeleteTemp(pSoHD, trans);
                trans.Commit();
            }
            catch (Exception e)
            {
                trans.Rollback();
                throw e;
            }
        }

        /// <summary>
        /// Performs the same two reversals and the same temp cleanup as CancelUpdate, in its own
        /// transaction.
        /// </summary>
        public void RevertCancelUpd(String pSoHD, DateTime pNgayLV, DataTable pData, string pKhoCP)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                foreach (DataRow dr in pData.Rows)
                {
                    if ((dr["trangthai"] != null ? dr["trangthai"].ToString() : "") =="1"
                        && (dr["change"] != null ? dr["change"].ToString() : "") == "1")
                    {
                        Double dSoluong = -Convert.ToDouble(dr["soluong"]);
                        CNTonKho(pKhoCP, dr["sohd"] != null ? dr["sohd"].ToString() : "",
                                            dr["mahh"] != null ? dr["mahh"].ToString() : "",
                                            dr["giavat"], dr["giaban"],
                                            dr["handung"] != null ? dr["handung"].ToString() : "",
                                            dSoluong,
                                            dr["solo"] != null ? dr["solo"].ToString() : "",
                                            false, trans);
                    }
                    if ((dr["trangthai"] != null ? dr["trangthai"].ToString() : "") != "0"
                        && (dr["change"] != null ? dr["change"].ToString() : "") == "0")
                    {
                        Double dSoluong = Convert.ToDouble(dr["soluong"]);
                        CNTonKho(pKhoCP, dr["sohd"] != null ? dr["sohd"].ToString() : "",
                                            dr["mahh"] != null ? dr["mahh"].ToString() : "",
                                            dr["giavat"], dr["giaban"],
                                            dr["handung"] != null ? dr["handung"].ToString() : "",
                                            dSoluong,
                                             dr["solo"] != null ? dr["solo"].ToString() : "",
                                            false, trans);
                    }
                }

                DeleteTemp(pSoHD, trans);
                trans.Commit();
            }
            catch (Exception e)
            {
                trans.Rollback();
                throw e;
            }
        }
        #endregion

        #region KHÁC

        //Khoa lẻ lỗi
        public DataTable GetLoiKhoLe(string pThangKT,string pNamKT)
        {
            DataTable dataTable = new DataTable();

            try
            {
                // Lists 'nkt' records whose lines have a blank khole, summing thanhtien per record
                // together with header and patient details and kh.bhyt. kh.bhyt comes from
                // current.dmkho, matched on goods and khochan. trim(khole) = '' is not true for a
                // null khole, so lines with null khole are not listed.
                string strSql = " select hd.sohd, hd.ngayhd,hd.ngaylap, hd.loaixn, ct.mabn, ct.makh, " +
                                "       bn.holot || ' ' || bn.ten as hoten, ct.madt," +
                                "       ct.noitru, hd.madv, hd.khochan, ct.khole, sum(hd.thanhtien) as thanhtien," +
                                "       hd.tenmay, hd.thangkt, hd.namkt, ct.ngayth, ct.iddienbien, ct.giolap, kh.bhyt, ct.dathu, ct.dain, ct.soctnb " +
                            "   from current.pshdxn hd, current.chungtu ct, current.dmbenhnhan bn, current.dmkho kh " +
                            "   where trim(hd.khole) = ''" +
                            "       and COALESCE(hd.xoa,0) = 0" +
                            "       and hd.loaixn ='nkt'" +
                            "       and COALESCE(ct.xoa,0) = 0" +
                            "       and hd.sohd=ct.sohd" +
                            "       and ct.mabn = bn.mabn" +
                            "       and kh.mahh = hd.mahh" +
                            "       and kh.makho = hd.khochan" +
                            "   group by hd.sohd, hd.madv, hd.ngayhd,hd.ngaylap, hd.loaixn, ct.mabn, ct.makh," +
                            "   bn.holot, bn.ten, ct.madt," +
                            "   ct.noitru, hd.khochan, ct.khole," +
                            "   hd.tenmay, hd.thangkt, hd.namkt, ct.ngayth, ct.iddienbien, ct.giolap, kh.bhyt, ct.dathu, ct.dain, ct.soctnb";

                NpgsqlCommand command = new NpgsqlCommand(strSql, bsConn);
                NpgsqlDataAdapter da = new NpgsqlDataAdapter();
                da.SelectCommand = command;
                // Because bhyt comes from dmkho per goods, a record whose lines carry different
                // bhyt values comes back as several rows.
                da.Fill(dataTable);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dataTable;
        }

        //Chi tiết phiếu đang chỉnh sửa
        public DataTable GetCTDangChinh(string pThangKT, string pNamKT)
        {
            DataTable dataTable = new DataTable();

            try
            {
                // Returns inpatient headers flagged ttchinhtoa = 1 and not deleted, with the
                // patient name. The inner join to bnnoitru keeps only headers whose mabn and makh
                // match an admission's mabn and maba.
                string strSql = " select nt.mabn, nt.maba, bn.holot || ' ' || bn.ten as hoten, ct.sohd, ct.ngayhd, ct.khochan, ct.khole," +
                                    "       ct.thangkt, ct.namkt, ct.thanhtien " +
                                    "   from current.chungtu ct " +
                                    "       inner join current.bnnoitru nt on nt.mabn = ct.mabn and nt.maba = ct.makh " +
                                    "       inner join current.dmbenhnhan bn on bn.mabn = nt.mabn" +
                                    "   where coalesce(ct.ttchinhtoa,0) = 1" +
                                    "       and coalesce(ct.xoa,0) = 0" +
                                    "       and coalesce(ct.noitru,0) = 1";

                NpgsqlCommand command = new NpgsqlCommand(strSql, bsConn);
                NpgsqlDataAdapter da = new NpgsqlDataAdapter();
                da.SelectCommand = command;
                da.Fill(dataTable);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dataTable;
        }

        //Danh sách KHoaLe null
        public DataTable GetDsKhoLeNull(string pThangKT, string pNamKT)
        {
            DataTable dataTable = new DataTable();

            try
            {
                // Returns the 'nkt' lines themselves, not records, that have a blank khole in the
                // given period, with goods name and unit, ordered by goods code. A null khole does
                // not match the trim test.
                string strSql = " SELECT hd.sohd, hd.ngayhd,hd.ngaylap, hd.loaixn, hd.mahh, th.tenhh, th.dvt, " +
                                "       hd.tenmay, hd.thangkt, hd.namkt, hd.soluong, hd.thanhtien" +
                                "  FROM current.pshdxn hd," +
                                "    current.dmthuoc th" +
                                "  WHERE trim(hd.khole) = ''" +
                                "       AND COALESCE(hd.xoa,0) = 0" +
                                "       AND hd.loaixn ='nkt'" +
                                "       AND hd.mahh = th.mahh" +
                                "       AND hd.thangkt = :thangkt" +
                                "       AND hd.namkt = :namkt" +
                                "  ORDER BY hd.mahh";

                NpgsqlCommand command = new NpgsqlCommand(strSql, bsConn);
                // Null period arguments become empty strings, which match only rows whose thangkt
                // or namkt is stored empty.
                command.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = pThangKT ?? "";
                command.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamKT ?? "";
                NpgsqlDataAdapter da = new NpgsqlDataAdapter();
                da.SelectCommand = command;
                da.Fill(dataTable);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dataTable;
        }

        //Update chi tiết đang chỉnh sửa
        public void UpdateCTDangChinh(string pMaBN, string pMaBA, string pSoHD)
        {
            // Clears the editing flag ttchinhtoa and the fields ngayth and ngayth_khoa on the
            // record's lines and then on its header. Both updates share one transaction, so either
            // both change or neither does.
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                UpHDXN(pMaBN, pMaBA, pSoHD, trans);
                UpChungTu(pMaBN, pMaBA, pSoHD, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        private void UpChungTu(String pMaBN, string pMaBA, string pSoHD, NpgsqlTransaction pTrans)
        {
            try
            {
                // Applies to non-deleted headers with this sohd, patient and admission.
                string sql = " UPDATE " + clsTableName.T_chungtu +
                                        " SET ttchinhtoa = 0, ngayth = null, ngayth_khoa = null " +
                                        " WHERE sohd = :sohd AND mabn = :mabn AND makh = :makh AND xoa = 0 " ;

                NpgsqlCommand command = new NpgsqlCommand(sql, bsConn);
                command.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = pSoHD ?? "";
                command.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMaBN ?? "";
                command.Parameters.Add("makh", NpgsqlDbType.Varchar).Value = pMaBA ?? "";
                command.Transaction = pTrans;
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private void UpHDXN(String pMaBN, string pMaBA, string pSoHD, NpgsqlTransaction pTrans)
        {
            try
            {
                // Same reset on the detail lines, run before the header in UpdateCTDangChinh.
                string sql = " UPDATE " + clsTableName.T_pshdxn +
                                        " SET ttchinhtoa = 0, ngayth = null, ngayth_khoa = null " +
                                        " WHERE sohd = :sohd AND mabn = :mabn AND makh = :makh AND xoa = 0 ";

                NpgsqlCommand command = new NpgsqlCommand(sql, bsConn);
                command.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = pSoHD ?? "";
                command.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMaBN ?? "";
                command.Parameters.Add("makh", NpgsqlDbType.Varchar).Value = pMaBA ?? "";
                command.Transaction = pTrans;
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //Bắn khoa lẻ vào bớ nội trú 
        public void UpdateHXNDKhoLe(string pKhole,int pBHYT, string pSoHD, string pSoCTNB,int pDaIn, int pDaThu, DataTable pTable)
        {
            // For each row of pTable, fills khole, soctnb and dain from that row and sets bhyt to
            // 1 on the T_pshdxn lines of its sohd that still have no khole. Lines that already
            // have one are left alone, so a second run changes nothing more.
            try
            {
                foreach (DataRow dr in pTable.Rows)
                {
                    // dain is placed into the SQL text as the cell's string form, so it must hold
                    // a number.
                    string strSql = " UPDATE " + clsTableName.T_pshdxn +
                                " SET khole = :khole, bhyt = 1, soctnb = :soctnb"
                                + ", dain = " + dr["dain"] +
                                " WHERE sohd = :sohd AND COALESCE(khole,'') = ''";

                    NpgsqlCommand command = new NpgsqlCommand(strSql, bsConn);
                    command.Parameters.Add("khole", NpgsqlDbType.Varchar).Value = dr["khole"].ToString();
                    command.Parameters.Add("soctnb", NpgsqlDbType.Varchar).Value = dr["soctnb"].ToString();
                    command.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = dr["sohd"].ToString();
                    command.ExecuteNonQuery();

                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        //Bắn khoa lẻ vào bớ nội trú lỗi không có khoa lẻ
        public void CapNhatKL(string pSOHDcu, string pSOHDmoi, string pKhole, double pTienLech,
                                DataTable pTable)
        {
            // Moves lines that have no store out of a record into a new one, in one transaction.
            // It copies the old header under pSOHDmoi, lowers the old header's thanhtien by
            // pTienLech, then moves the old record's lines with empty khole to the new sohd,
            // giving them khole pKhole and bhyt 1. Errors are shown, then rolled back, and not
            // rethrown.
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                // The new header is inserted before the lines are renamed, so the lines never
                // point to a sohd that has no header row inside the transaction.
                InsertHDmoi(pSOHDmoi, pSOHDcu, pTable, trans);
                UpdateChungtu(pSOHDmoi, pSOHDcu, pTienLech, trans);
                UpdateHDXN(pSOHDcu, pSOHDmoi, pKhole, trans);
                trans.Commit();
            }
            catch (Exception e)
            {
                MsgBoxAdv.Error("lỗi", e);
                trans.Rollback();
            }
        }

        private void InsertHDmoi(string pSoHDmoi, string pSoHDcu, DataTable pTable, NpgsqlTransaction pTrans)
        {
            try
            {
                // Local column and type lists of 15 entries that must stay aligned with each other
                // and with oInsertCT; noitru is sent as Integer and giolap as Timestamp.
                string[] aFieldCTt = new string[] 
                    {"sohd","ngayhd","ngaylap","loaixn","mabn","makh","madt","madv","noitru","khochan","khole","thanhtien","thangkt","namkt", "giolap"};
                NpgsqlTypes.NpgsqlDbType[] aFieldType = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Date, 
                    NpgsqlDbType.Date,NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar , NpgsqlDbType.Varchar , 
                    NpgsqlDbType.Varchar, NpgsqlDbType.Integer, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,
                                                        NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp};
                
                // Only the first row of pTable is read, so pTable must have at least one row.
                // Adding "" turns text cells into strings, so DBNull becomes ''.
                object[] oInsertCT = new object[] { pSoHDmoi,pTable.Rows[0]["ngayhd"], pTable.Rows[0]["ngaylap"], pTable.Rows[0]["loaixn"]
                                                            +"", pTable.Rows[0]["mabn"]+"", pTable.Rows[0]["makh"]+"",pTable.Rows[0]["madt"]+"",
                                                            pTable.Rows[0]["madv"]+"",pTable.Rows[0]["noitru"],pTable.Rows[0]["khochan"]+"",
                                                            pTable.Rows[0]["khole"]+"",pTable.Rows[0]["thanhtien"], pTable.Rows[0]["thangkt"]+"",
                                                            pTable.Rows[0]["namkt"]+"",pTable.Rows[0]["giolap"]};
                PgInsert( aFieldCTt, aFieldType, "current.chungtu", oInsertCT, pTrans);
                
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void UpdateChungtu(string pSoHDmoi, string pSoHDcu, double pTienLech,NpgsqlTransaction pTrans)
        {
            try
            {
                // Subtracts pTienLech from the old header's thanhtien; 500 with a difference of
                // 120 leaves 380.
                string sql = " update " + clsTableName.T_chungtu + " SET thanhtien = thanhtien - :tienlech" +
                                        " WHERE sohd = :sohd";
                NpgsqlCommand command = new NpgsqlCommand(sql, bsConn);
                command.Parameters.Add("tienlech", NpgsqlDbType.Numeric).Value = pTienLech;
                command.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = pSoHDcu ?? "";
                command.Transaction = pTrans;
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private void UpdateHDXN( String pSOHDcu, string pSOHDmoi, string pKhole, NpgsqlTransaction pTrans)
        {
            try
            {
                // Only lines with empty or null khole move to the new sohd, so lines that already
                // have a store stay on the old record.
                string sql = " UPDATE " + clsTableName.T_pshdxn + 
                     " SET khole = :khole, sohd = :sohdmoi, bhyt = 1" +
                                        " WHERE sohd = :sohdcu AND COALESCE(khole,'') = ''";

                NpgsqlCommand command = new NpgsqlCommand(sql, bsConn);
                command.Parameters.Add("khole", NpgsqlDbType.Varchar).Value = pKhole ?? "";
                command.Parameters.Add("sohdmoi", NpgsqlDbType.Varchar).Value = pSOHDmoi ?? "";
                command.Parameters.Add("sohdcu", NpgsqlDbType.Varchar).Value = pSOHDcu ?? "";
                command.Transaction = pTrans;
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //Thay để fix lỗi lô
        public void FixLo(string pMaDV, string pMaKho, string pThangKT, string pNamKT, string pMaHH)
        {
            // Reassigns handung on unprinted dispatch lines when a lot is short. It groups the
            // period's inpatient 'xbb' lines of one item, ward and store by lot. For each group
            // whose summed soluong exceeds toncuoi (CheckLo), it finds other handung values at the
            // same prices with stock left (GetLoCon) and rewrites the matching lines to them
            // (DsFixlo, UpdDsFixlo).
            string sql = "";
            DataTable tbDsTun = new DataTable();
            DataTable tbDsLoCon = new DataTable();
            DataTable tbDSthuc = new DataTable();

            try
            {
                sql += " select a.mahh,b.tenhh,b.dvt,a.giavat, a.giaban, a.handung, a.solo, ";
                sql += " sum(a.soluong) as soluong,sum(a.theodon) as theodon,sum(a.thanhtien) as thanhtien ";
                sql += " from current.pshdxn  a  ";
                sql += " left  join current.dmthuoc     b on a.mahh = b.mahh ";
                // The inner join to dmloaikhoql drops goods whose kho has no entry there.
                sql += " inner join current.dmloaikhoql e on b.kho  = e.kho ";
                sql += " left  join current.dmnhomsp    g on b.manhom  = g.manhom ";
                sql += " where a.loaixn in ('xbb') and coalesce(a.xoa,0) = 0 ";
                sql += " and a.thangkt = '" + pThangKT + "' and a.namkt = '" + pNamKT + "' ";
                sql += " and coalesce(a.dain,0)   = 0 ";
                sql += " and a.madv = '" + pMaDV + "' ";
                sql += " and a.khole  = '" + pMaKho + "' ";
                sql += " and a.mahh  = '" + pMaHH + "' ";
                sql += " and coalesce(a.noitru,0) = 1 ";

                sql += " group by a.mahh,b.tenhh,b.dvt,a.giavat, a.giaban, a.handung, a.solo";
                sql += " order by b.tenhh ";

                // Any exception below is caught without being reported to the caller, and lot
                // changes already committed by UpdDsFixlo remain.
                tbDsTun = GetTable(sql);
                if (tbDsTun.Rows.Count > 0)
                {
                    foreach (DataRow dr in tbDsTun.Rows)
                    {
                        // The summed soluong of the group is compared with stock for the same
                        // goods, prices and handung; solo is not part of that check.
                        int pCheckLo = CheckLo(pMaDV, pMaKho, pThangKT, pNamKT, dr["mahh"].ToString(), dr["soluong"], dr["giavat"], dr["giaban"], dr["handung"].ToString());
                        if (pCheckLo == 1)
                        {
                            tbDsLoCon = new DataTable();
                            tbDsLoCon = GetLoCon(pMaDV, pMaKho, pThangKT, pNamKT, dr["mahh"].ToString(), dr["soluong"], dr["giavat"], dr["giaban"], dr["handung"].ToString(), dr["solo"] == null? "" : dr["solo"].ToString());
                            // For each other lot, lines are read again by the original handung.
                            // UpdDsFixlo commits each change at once, so lines moved for the first
                            // lot no longer match on later passes.
                            foreach (DataRow drLomoi in tbDsLoCon.Rows)
                            {
                                tbDSthuc = new DataTable();
                                tbDSthuc = DsFixlo(pMaDV, pMaKho, pThangKT, pNamKT, dr["mahh"].ToString(), dr["soluong"], dr["giavat"], dr["giaban"], dr["handung"].ToString(), dr["solo"] == null ? "" : dr["solo"].ToString());
                                foreach (DataRow drds in tbDSthuc.Rows)
                                {
                                    UpdDsFixlo(drds["sohd"].ToString(), drds["mabn"].ToString(), drds["makh"].ToString(), drds["mahh"].ToString(), drds["giavat"], drds["giaban"], drds["handung"].ToString(), drLomoi["handung"].ToString());
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Returns 1 when the store's toncuoi for the lot is below pSL and 0 otherwise; toncuoi 3
        /// against 5 wanted gives 1, toncuoi 5 gives 0. The lot is looked up among rows with empty
        /// madv that are not deleted.
        /// </summary>
        private int CheckLo(string pMaDV, string pMaKho, string pThangKT, string pNamKT, string pMaHH, object pSL, object pGiaVat, object pGiaXuat, string pHanDung)
        {
            string sSQL = "";
            object obj = new object();

            DataTable dt = new DataTable();
            try
            {

                // Coalesce treats a null toncuoi or quantity as 0, so a null toncuoi against a
                // positive quantity counts as short.
                sSQL += " select case when coalesce(a.toncuoi,0) < coalesce(:soluong,0) then true else false end kt ";
                sSQL += " from  current.pstonkho a  ";
                sSQL += " where coalesce(a.xoa,0) = 0  ";
                sSQL += " and a.thangkt = :thangkt and a.namkt = :namkt ";
                sSQL += " and a.khocp   = :khocp and coalesce(madv,'') = ''  ";
                sSQL += " and a.mahh    = :mahh ";
                sSQL += " and a.giavat  = :giavat and a.giaxuat = :giaxuat ";
                sSQL += " and coalesce(a.handung,'') = :handung";

                NpgsqlCommand cmd = new NpgsqlCommand(sSQL, bsConn);
                cmd.Parameters.Add(":soluong", NpgsqlDbType.Numeric).Value = pSL;
                cmd.Parameters.Add(":giavat", NpgsqlDbType.Numeric).Value = pGiaVat;
                cmd.Parameters.Add(":giaxuat", NpgsqlDbType.Numeric).Value = pGiaXuat;
                cmd.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = pThangKT ?? "";
                cmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = pNamKT ?? "";
                cmd.Parameters.Add(":khocp", NpgsqlDbType.Varchar).Value = pMaKho ?? "";
                cmd.Parameters.Add(":mahh", NpgsqlDbType.Varchar).Value = pMaHH ?? "";
                cmd.Parameters.Add(":handung", NpgsqlDbType.Varchar).Value = pHanDung ?? "";

                obj = cmd.ExecuteScalar();
                // No matching row gives a null scalar, which is treated as not short.
                if ((obj != null ? obj.ToString() : "") != "")
                {
                    if (Convert.ToBoolean(obj))
                    {
                        obj = 1;
                    }
                    else
                    {
                        obj = 0;
                    }
                }
                else
                {
                    obj = 0;
                }

            }
            catch (Exception)
            {

            }

            return Convert.ToInt16(obj);
        }

        /// <summary>
        /// Returns other lots of the same goods and prices in store pMaKho for the period, whose
        /// handung differs from pHanDung and whose toncuoi minus tamxuat is positive, with that
        /// difference as conlai. madv must equal pMaTuTruc, which FixLo fills with its ward code.
        /// </summary>
        private DataTable GetLoCon(string pMaTuTruc, string pMaKho, string pThangKT, string pNamKT, string pMaHH, object pSL, object pGiaVat, object pGiaXuat, string pHanDung, string pSolo)
        {
            string sSQL = "";

            DataTable dt = new DataTable();
            try
            {
                sSQL += " select mahh, giavat, giaxuat, handung, solo, visa, toncuoi, tamxuat, toncuoi - tamxuat as conlai ";
                sSQL += " from  current.pstonkho a ";
                sSQL += " where a.thangkt = :thangkt ";
                sSQL += "       and a.namkt   = :namkt ";
                sSQL += "       and a.khocp   = :khocp ";
                sSQL += "       and a.xoa     = 0 ";
                sSQL += "       and a.mahh    = :mahh ";
                sSQL += "       and (a.toncuoi - a.tamxuat) > 0 ";
                sSQL += "       and a.giavat  = :giavat ";
                sSQL += "       and a.giaxuat  = :giaxuat ";
                // A stock row with null handung counts as '' here, so it is offered as an
                // alternative unless pHanDung is also empty.
                sSQL += "       and coalesce(a.handung,'') != :handung ";
                sSQL += "       and coalesce(a.madv,'') = :madv ";

                NpgsqlCommand cmd = new NpgsqlCommand(sSQL, bsConn);
                cmd.Parameters.Add(":giavat", NpgsqlDbType.Numeric).Value = pGiaVat;
                cmd.Parameters.Add(":giaxuat", NpgsqlDbType.Numeric).Value = pGiaXuat;
                cmd.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = pThangKT ?? "";
                cmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = pNamKT ?? "";
                cmd.Parameters.Add(":khocp", NpgsqlDbType.Varchar).Value = pMaKho ?? "";
                cmd.Parameters.Add(":mahh", NpgsqlDbType.Varchar).Value = pMaHH ?? "";
                cmd.Parameters.Add(":handung", NpgsqlDbType.Varchar).Value = pHanDung ?? "";
                cmd.Parameters.Add(":madv", NpgsqlDbType.Varchar).Value = pMaTuTruc ?? "";
                NpgsqlDataAdapter sqlDa = new NpgsqlDataAdapter();
                sqlDa.SelectCommand = cmd;
                sqlDa.Fill(dt);

            }
            catch (Exception)
            {

            }

            return dt;
        }

        private DataTable DsFixlo(string pMaDV, string pMaKho, string pThangKT, string pNamKT, string pMaHH, object pSL, object pGiaVat, object pGiaXuat, string pHanDung, string pSolo)
        {
            string sSQL = "";

            DataTable dt = new DataTable();
            try
            {

                // Returns the distinct dispatch lines of store pMaKho (khole) in the period for
                // one lot that are unprinted (dain 0), not toatutruc 1 and positive, ordered by
                // sohd.
                sSQL += " select distinct a.sohd, a.mabn,a.makh,a.mahh,b.holot,b.ten,a.giavat,a.giaban,a.handung, a.solo, a.visa, ";
                sSQL += "    a.soluong,a.thanhtien  ";
                sSQL += " from      current.pshdxn a  ";
                sSQL += " left join current.dmbenhnhan b on a.mabn = b.mabn  ";
                sSQL += " where a.thangkt = :thangkt ";
                sSQL += " and a.namkt   = :namkt ";
                sSQL += " and a.khole   = :khole ";
                sSQL += " and a.xoa     = 0 ";
                // A null toatutruc does not satisfy != 1 in SQL, so such lines are left out.
                sSQL += " and a.toatutruc != 1  ";
                sSQL += " and a.loaixn  IN ('xbb') ";
                sSQL += " and a.dain    = 0  ";
                sSQL += " and a.soluong > 0  ";
                sSQL += " and a.mahh    = :mahh ";
                sSQL += " and a.giavat  = :giavat ";
                sSQL += " and a.giaban  = :giaban ";
                sSQL += " and coalesce(a.handung,'') = :handung ";

                sSQL += " order by a.sohd ";

                NpgsqlCommand cmd = new NpgsqlCommand(sSQL, bsConn);
                cmd.Parameters.Add(":giavat", NpgsqlDbType.Numeric).Value = pGiaVat;
                cmd.Parameters.Add(":giaban", NpgsqlDbType.Numeric).Value = pGiaXuat;
                cmd.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = pThangKT ?? "";
                cmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = pNamKT ?? "";
                cmd.Parameters.Add(":khole", NpgsqlDbType.Varchar).Value = pMaKho ?? "";
                cmd.Parameters.Add(":mahh", NpgsqlDbType.Varchar).Value = pMaHH ?? "";
                cmd.Parameters.Add(":handung", NpgsqlDbType.Varchar).Value = pHanDung ?? "";
                NpgsqlDataAdapter sqlDa = new NpgsqlDataAdapter();
                sqlDa.SelectCommand = cmd;
                sqlDa.Fill(dt);

            }
            catch (Exception)
            {

            }

            return dt;
        }

        /// <summary>
        /// Sets handung to pHDNew on the lines of one record, patient and admission that match
        /// goods, prices and the old handung, committing in its own transaction. A line whose
        /// handung is null is not matched, because equality with null is not true in SQL.
        /// </summary>
        private void UpdDsFixlo(string pSoHD, string pMaBN, string pMaKH, string pMaHH, object pGiaVAT, object pGiaBan, string pHanDung, string pHDNew)
        {
            string sSQL = "";

            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {

                sSQL += " UPDATE current.pshdxn SET handung = :hdmoi";
                sSQL += " WHERE mabn = :mabn ";
                sSQL += "   AND makh = :makh ";
                sSQL += "   AND sohd = :sohd ";
                sSQL += "   AND mahh = :mahh ";
                sSQL += "   AND giavat = :giavat ";
                sSQL += "   AND giaban = :giaban ";
                sSQL += "   AND handung = :handung ";

                NpgsqlCommand command = new NpgsqlCommand(sSQL, bsConn);
                command.Parameters.Add(":hdmoi", NpgsqlDbType.Varchar).Value = pHDNew ?? "";
                command.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                command.Parameters.Add(":makh", NpgsqlDbType.Varchar).Value = pMaKH;
                command.Parameters.Add(":sohd", NpgsqlDbType.Varchar).Value = pSoHD;
                command.Parameters.Add(":giavat", NpgsqlDbType.Numeric).Value =pGiaVAT ;
                command.Parameters.Add(":giaban", NpgsqlDbType.Numeric).Value = pGiaBan;
                command.Parameters.Add(":handung", NpgsqlDbType.Varchar).Value = pHanDung;
                command.Parameters.Add(":mahh", NpgsqlDbType.Varchar).Value = pMaHH;

                command.Transaction = trans;
                command.ExecuteNonQuery();
                trans.Commit();

            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

        }

        #endregion

        #region KHO CP

        //Lấy danh mục kho CP theo noitru
        public DataTable GetDMKhoCP(Int32 pNoitru)
        {
            // Returns store codes and descriptions for the given noitru value, ordered by code.
            DataTable dt = new DataTable();
            string ssql = "";
            try
            {
                ssql += " select khocp, diengiai ";
                ssql += " from current.dmkhocp ";
                ssql += " where noitru = " + pNoitru;
                ssql += " order by khocp ";

                NpgsqlCommand command = new NpgsqlCommand(ssql, bsConn);
                NpgsqlDataAdapter da = new NpgsqlDataAdapter();
                da.SelectCommand = command;
                da.Fill(dt);
            }
            catch (Exception exp)
            {
                throw exp;
            }
            return dt;
        }

        #endregion

        #region Cấp Bhyt

        //Item1 thuốc đã xuất, Item2 thuốc đã trả
        public Tuple<DataTable, DataTable> getThuoc_Xuat_Tra(string mabn, string makh, string khole, string madt, int itoacon,
                                                                        string macon, string theokhoa, int ithang, int ingayhd, string toatp)
        {
            // Returns two tables for a patient, admission, store and object: Item1 sums 'xbb'
            // lines with toatutruc 0 and dain 1, and Item2 sums 'nkt' lines, each per goods,
            // store, bhyt, record numbers and soctvp. ithang is the exclusive lower yyyyMM bound,
            // and toatp must equal coalesce(thanhtoan,'').
            DataTable dtUong = new DataTable();
            DataTable dtKC = new DataTable();
            string ssql = "";
            string ssql2 = "";

            try
            {
                //Lấy thêm soctvp để khi vào màn hình sửa trả trên quầy không bị lỗi thay kho tủ / thay kho quầy
                ssql = "";
                ssql += " SELECT hd.mahh, khole, hd.bhyt, b.tenhh, b.tenhc, b.hamluong, b.ghichu, b.dvt, hd.soctvp, ";
                // This query keeps only 'xbb' lines, so sohdx is always '' and tra is always null
                // in Item1; the second query mirrors this with sohd '' and xuat null.
                ssql += "         CASE WHEN loaixn = 'xbb' THEN sohd ELSE '' END sohd, ";
                ssql += "           CASE WHEN loaixn = 'nkt' THEN sohdx ELSE '' END sohdx, ";
                ssql += "             CASE WHEN loaixn = 'xbb' THEN sum(soluong)::numeric END AS xuat, ";
                ssql += "               CASE WHEN loaixn = 'nkt' THEN sum(soluong)::numeric END AS tra ";
                ssql += "       FROM current.pshdxn hd ";
                ssql += "           LEFT OUTER JOIN current.dmthuoc b ON hd.mahh = b.mahh ";
                ssql += "       WHERE hd.mabn = :mabn ";
                ssql += "               AND hd.makh = :makh ";
                ssql += "               AND hd.khole = :khole ";
                ssql += "               AND hd.madt = :madt ";
                ssql += "               AND coalesce(hd.xoa,0) = 0 ";
                ssql += "               AND hd.loaixn = 'xbb' AND hd.toatutruc = 0 AND hd.dain = 1 ";
                ssql += "         AND coalesce(hd.kyhieu, '') != 'TMO' ";
                // macon and theokhoa are raw SQL text appended right after the toacon test. Each
                // must be empty or a complete condition that begins with " AND".
                ssql += "         AND coalesce(hd.toacon, 0) = " + itoacon + macon + theokhoa;
                ssql += "         AND((hd.namkt || hd.thangkt)::numeric) > :ithang ";
                ssql += "         AND coalesce(hd.thanhtoan, '') = :toatp ";
                ssql += " GROUP BY  hd.mahh, loaixn, khole, bhyt, sohd, sohdx, b.tenhh, b.tenhc, b.hamluong, b.ghichu, b.dvt, hd.soctvp ";
                ssql += " ORDER BY hd.mahh";
                
                NpgsqlCommand cmd = new NpgsqlCommand(ssql, bsConn);
                cmd.Parameters.AddWithValue(":mabn", mabn);
                cmd.Parameters.AddWithValue(":makh", makh);
                cmd.Parameters.AddWithValue(":khole", khole);
                cmd.Parameters.AddWithValue(":madt", madt);
                cmd.Parameters.AddWithValue(":ithang", ithang);
                cmd.Parameters.AddWithValue(":ingayhd", ingayhd);
                cmd.Parameters.AddWithValue(":toatp", toatp);
                NpgsqlDataAdapter sqlDaUctvp = new NpgsqlDataAdapter();
                sqlDaUctvp.SelectCommand = cmd;
                sqlDaUctvp.Fill(dtUong);

                ssql2 = "";

                // Same shape as the first query but restricted to 'nkt' lines, with no toatutruc
                // or dain condition.
                ssql2 += " SELECT hd.mahh, khole, hd.bhyt, b.tenhh, b.tenhc, b.hamluong, b.ghichu, b.dvt, hd.soctvp, ";
                ssql2 += "         CASE WHEN loaixn = 'xbb' THEN sohd ELSE '' END sohd, ";
                ssql2 += "           CASE WHEN loaixn = 'nkt' THEN sohdx ELSE '' END sohdx, ";
                ssql2 += "             CASE WHEN loaixn = 'xbb' THEN sum(soluong)::numeric END AS xuat, ";
                ssql2 += "               CASE WHEN loaixn = 'nkt' THEN sum(soluong)::numeric END AS tra ";
                ssql2 += "       FROM current.pshdxn hd ";
                ssql2 += "           LEFT OUTER JOIN current.dmthuoc b ON hd.mahh = b.mahh ";
                ssql2 += "       WHERE hd.mabn = :mabn ";
                ssql2 += "               AND hd.makh = :makh ";
                ssql2 += "               AND hd.khole = :khole ";
                ssql2 += "               AND hd.madt = :madt ";
                ssql2 += "               AND coalesce(hd.xoa,0) = 0 ";
                ssql2 += "               AND hd.loaixn = 'nkt'";
                ssql2 += "         AND coalesce(hd.kyhieu, '') != 'TMO' ";
                ssql2 += "         AND coalesce(hd.toacon, 0) = " + itoacon + macon + theokhoa;
                ssql2 += "         AND((hd.namkt || hd.thangkt)::numeric) > :ithang ";
                ssql2 += "         AND coalesce(hd.thanhtoan, '') = :toatp ";
                ssql2 += " GROUP BY  hd.mahh, loaixn, khole, bhyt, sohd, sohdx, b.tenhh, b.tenhc, b.hamluong, b.ghichu, b.dvt, hd.soctvp ";
                ssql2 += " ORDER BY hd.mahh";
                
                NpgsqlCommand cm = new NpgsqlCommand(ssql2, bsConn);
                cm.Parameters.AddWithValue(":mabn", mabn);
                cm.Parameters.AddWithValue(":makh", makh);
                cm.Parameters.AddWithValue(":khole", khole);
                cm.Parameters.AddWithValue(":madt", madt);
                cm.Parameters.AddWithValue(":ithang", ithang);
                cm.Parameters.AddWithValue(":ingayhd", ingayhd);
                cm.Parameters.AddWithValue(":toatp", toatp);
                NpgsqlDataAdapter sqlDatteotp = new NpgsqlDataAdapter();
                sqlDatteotp.SelectCommand = cm;
                sqlDatteotp.Fill(dtKC);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return new Tuple<DataTable, DataTable>(dtUong, dtKC);
        }

        //Lấy thông tin thuốc theo từng số hóa đơn
        public DataTable GetHoangHoaDaXuatTheoSoHD(string mahh, string mabn, string makh, string madt, string sohd, int pToaCon, string pMaCon)
        {
            // Returns the remaining quantity per lot of one item on one dispatch record. 'xbb'
            // lines of record sohd with toatutruc 0 and dain 1 count as positive, 'nkt' lines that
            // point back to it through sohdx count as negative, and the two are summed per lot.
            // For example, 10 dispatched and 4 returned give toncuoi 6.
            DataTable dt = new DataTable();
            string sSqlToaCon = "";

            if (pToaCon == 1)
            {
                // With a sub-prescription, macon is bound as a parameter, which is added further
                // down only in that case.
                sSqlToaCon = " AND macon = :macon";
            }
            
            string ssql = "";

            try
            {
                ssql = "";
                ssql += " SELECT a.mahh, ";
                ssql += "       th.tenhh, ";
                ssql += "       th.dvt, ";
                ssql += "       giavat, ";
                ssql += "       giaxuat, ";
                ssql += "       giabhyt, ";
                ssql += "       giakc, ";
                ssql += "       handung, ";
                ssql += "       khole, ";
                ssql += "       bhyt, ";
                ssql += "       visa, ";
                ssql += "       solo, ";
                ssql += "       sdnguonkhac, ";
                // Summing the signed quantities per lot leaves out sohd and sohdx, so all returns
                // against the record fold into each lot's total.
                ssql += "       Sum(soluong) AS toncuoi ";
                ssql += " FROM   (SELECT a.mahh, ";
                ssql += "               a.giavat, ";
                ssql += "               a.giaban                   AS giaxuat, ";
                ssql += "               a.giabhyt, ";
                ssql += "               a.giakc, ";
                ssql += "               a.handung, ";
                ssql += "               a.khole, ";
                ssql += "               COALESCE(a.bhyt, 0)        AS bhyt, ";
                ssql += "               COALESCE(a.sdnguonkhac, 0) AS sdnguonkhac, ";
                ssql += "               a.visa, ";
                ssql += "               a.solo, ";
                ssql += "               a.sohd, ";
                ssql += "               a.sohdx, ";
                ssql += "               a.soluong ";
                ssql += "        FROM   CURRENT.pshdxn a ";
                ssql += "        WHERE  a.mahh = :mahh ";
                ssql += "               AND a.makh = :makh ";
                ssql += "               AND loaixn = 'xbb' ";
                ssql += "               AND a.toatutruc = 0 ";
                ssql += "               AND a.dain = 1 ";
                ssql += "               AND a.sohd = :sohd ";
                ssql += "               AND a.noitru = 1 ";
                ssql += "               AND a.xoa = 0 ";
                ssql += "               AND COALESCE(toacon, 0) = " + pToaCon + sSqlToaCon;
                ssql += "               AND COALESCE(a.kyhieu, '') != 'TMO' ";
                // UNION drops rows that are identical in every selected column, so two lines with
                // the same lot, record numbers and quantity are counted once.
                ssql += "        UNION ";
                ssql += "        SELECT a.mahh, ";
                ssql += "               a.giavat, ";
                ssql += "               a.giaban                   AS giaxuat, ";
                ssql += "               a.giabhyt, ";
                ssql += "               a.giakc, ";
                ssql += "               a.handung, ";
                ssql += "               a.khole, ";
                ssql += "               COALESCE(a.bhyt, 0)        AS bhyt, ";
                ssql += "               COALESCE(a.sdnguonkhac, 0) AS sdnguonkhac, ";
                ssql += "               a.visa, ";
                ssql += "               a.solo, ";
                ssql += "               a.sohd, ";
                ssql += "               a.sohdx, ";
                // The sign is flipped on the return side so that one Sum yields dispatched minus
                // returned.
                ssql += "               -a.soluong ";
                ssql += "        FROM   CURRENT.pshdxn a ";
                ssql += "        WHERE  a.mahh = :mahh ";
                ssql += "               AND a.makh = :makh ";
                ssql += "               AND loaixn = 'nkt' ";
                ssql += "               AND a.sohdx = :sohd ";
                ssql += "               AND a.noitru = 1 ";
                ssql += "               AND a.xoa = 0 ";
                ssql += "               AND COALESCE(toacon, 0) = " + pToaCon + sSqlToaCon;
                ssql += "               AND COALESCE(a.kyhieu, '') != 'TMO') a ";
                ssql += "       LEFT JOIN CURRENT.dmthuoc th ON a.mahh = th.mahh ";
                ssql += " GROUP  BY a.mahh, ";
                ssql += "          th.tenhh, ";
                ssql += "          th.dvt, ";
                ssql += "          giavat, ";
                ssql += "          giaxuat, ";
                ssql += "          giabhyt, ";
                ssql += "          giakc, ";
                ssql += "          handung, ";
                ssql += "          khole, ";
                ssql += "          bhyt, ";
                ssql += "          visa, ";
                ssql += "          solo, ";
                ssql += "          sdnguonkhac ";
                NpgsqlCommand cm = new NpgsqlCommand(ssql, bsConn);
                cm.Parameters.AddWithValue(":mahh", mahh);
                cm.Parameters.AddWithValue(":mabn", mabn);
                cm.Parameters.AddWithValue(":makh", makh);
                cm.Parameters.AddWithValue(":madt", madt);
                cm.Parameters.AddWithValue(":sohd", sohd);
                // The macon parameter is added only when the SQL text contains :macon.
                if (pToaCon == 1)
                {
                    cm.Parameters.Add(":macon", NpgsqlDbType.Varchar).Value = pMaCon ?? "";
                }

                NpgsqlDataAdapter sqlDaUctvp = new NpgsqlDataAdapter();
                sqlDaUctvp.SelectCommand = cm;
                sqlDaUctvp.Fill(dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }

        //Lấy thông tin hàng cần trả
        public double GetTongXuatTruTraTheoSoHD(string pMaHH, string pMaKH, string pMaDT, int pToaCon, string pMaCon, string pKhoLe, int pNgayHD,
                                                     string pThanhToan, string pMaDV, string pTraTheoKhoa, string pSoHDX, string pSoCT_Tra)
        {
            // Returnable quantity of one item against one dispatch record pSoHDX, taken as the
            // smaller of two nets. The first is dispatched on pSoHDX minus returns whose sohdx is
            // pSoHDX, with the ward filter when pTraTheoKhoa is "1". The second is everything
            // dispatched for the admission, object, store and payment type minus all returns
            // there. For example, 6 on the record and 4 overall gives 4.
            pMaKH = QuoteEsc(pMaKH); pMaDT = QuoteEsc(pMaDT); pMaCon = QuoteEsc(pMaCon); pKhoLe = QuoteEsc(pKhoLe);
            pThanhToan = QuoteEsc(pThanhToan); pMaDV = QuoteEsc(pMaDV); pSoHDX = QuoteEsc(pSoHDX); pSoCT_Tra = QuoteEsc(pSoCT_Tra);
            string sSqlToaCon = "";
            string sSqlTraTheoKhoa = "";
            string sSql_SoHD = "";

            // Returns whose sohd is pSoCT_Tra are excluded from both nets, so a return being
            // edited does not count against itself. An empty pSoCT_Tra adds no exclusion.
            if (pSoCT_Tra != "") sSql_SoHD = " AND sohd != '" + pSoCT_Tra + "' ";
            if (pToaCon == 1)
            {
                sSqlToaCon = " AND macon ='" + pMaCon + "'";
            }
            if (pTraTheoKhoa == "1")
            {
                sSqlTraTheoKhoa = " AND madv = '" + pMaDV + "'";
            }

            string ssql = "";
            // Each inner SELECT yields one aggregate row and the outer Sum adds them. A side with
            // no lines contributes null, which Sum skips.
            ssql += "SELECT Sum(toncuoi) AS toncuoi ";
            ssql += "FROM   ( SELECT Sum(soluong) AS toncuoi ";
            ssql += "        FROM   CURRENT.pshdxn ";
            ssql += "        WHERE  mahh = '" + pMaHH.Replace("'", "") + "' ";
            ssql += "               AND makh = '" + pMaKH + "' ";
            ssql += "               AND madt = '" + pMaDT + "' ";
            ssql += "               AND khole = '" + pKhoLe + "' ";
            ssql += "               AND sohd = '" + pSoHDX + "' ";
            ssql += "               AND loaixn = 'xbb' ";
            ssql += "               AND toatutruc = 0 ";
            ssql += "               AND dain = 1 ";
            ssql += "               AND noitru = 1 ";
            ssql += "               AND COALESCE(xoa,0) = 0 ";
            ssql += "               AND COALESCE(toacon, 0) = " + pToaCon + sSqlToaCon + sSqlTraTheoKhoa;
            ssql += "               AND COALESCE(kyhieu, '') != 'TMO' ";
            ssql += "               AND COALESCE(thanhtoan, '') = '" + pThanhToan + "' ";
            ssql += "        UNION ";
            ssql += "        SELECT Sum(-soluong) AS toncuoi ";
            ssql += "        FROM   CURRENT.pshdxn ";
            ssql += "        WHERE  mahh = '" + pMaHH.Replace("'", "") + "' ";
            ssql += "               AND makh = '" + pMaKH + "' ";
            ssql += "               AND madt = '" + pMaDT + "' ";
            ssql += "               AND khole = '" + pKhoLe + "' ";
            // The record-level net counts only returns that name pSoHDX in sohdx.
            ssql += "               AND sohdx = '" + pSoHDX + "' " + sSql_SoHD;
            ssql += "               AND loaixn = 'nkt' ";
            ssql += "               AND noitru = 1 ";
            ssql += "               AND COALESCE(xoa,0) = 0 ";
            ssql += "               AND COALESCE(toacon, 0) = " + pToaCon + sSqlToaCon + sSqlTraTheoKhoa;
            ssql += "               AND COALESCE(kyhieu, '') != 'TMO' ";
            ssql += "               AND COALESCE(thanhtoan, '') = '" + pThanhToan + "') AS tam ";
            Object oKQ = GetOneValue(ssql, "toncuoi");

            string ssql2 = "";
            ssql2 += "SELECT Sum(toncuoi) AS toncuoi ";
            ssql2 += "FROM   ( SELECT Sum(soluong) AS toncuoi ";
            ssql2 += "        FROM   CURRENT.pshdxn ";
            ssql2 += "        WHERE  mahh = '" + pMaHH.Replace("'", "") + "' ";
            ssql2 += "               AND makh = '" + pMaKH + "' ";
            ssql2 += "               AND madt = '" + pMaDT + "' ";
            ssql2 += "               AND khole = '" + pKhoLe + "' ";
            ssql2 += "               AND loaixn = 'xbb' ";
            ssql2 += "               AND toatutruc = 0 ";
            ssql2 += "               AND dain = 1 ";
            ssql2 += "               AND noitru = 1 ";
            ssql2 += "               AND xoa = 0 ";
            ssql2 += "               AND COALESCE(toacon, 0) = " + pToaCon + sSqlToaCon;
            ssql2 += "               AND COALESCE(kyhieu, '') != 'TMO' ";
            ssql2 += "               AND COALESCE(thanhtoan, '') = '" + pThanhToan + "' ";
            ssql2 += "        UNION ";
            ssql2 += "        SELECT Sum(-soluong) AS toncuoi ";
            ssql2 += "        FROM   CURRENT.pshdxn ";
            ssql2 += "        WHERE  mahh = '" + pMaHH.Replace("'", "") + "' ";
            ssql2 += "               AND makh = '" + pMaKH + "' ";
            ssql2 += "               AND madt = '" + pMaDT + "' ";
            // The overall net uses neither the pSoHDX filter nor the ward filter, so it caps the
            // return at what remains across every record of the admission.
            ssql2 += "               AND khole = '" + pKhoLe + "' " + sSql_SoHD;
            ssql2 += "               AND loaixn = 'nkt' ";
            ssql2 += "               AND noitru = 1 ";
            ssql2 += "               AND xoa = 0 ";
            ssql2 += "               AND COALESCE(toacon, 0) = " + pToaCon + sSqlToaCon;
            ssql2 += "               AND COALESCE(kyhieu, '') != 'TMO' ";
            ssql2 += "               AND COALESCE(thanhtoan, '') = '" + pThanhToan + "') AS tam ";
            Object oKQ2 = GetOneValue(ssql2, "toncuoi");

            double nNum_toncuoi = Convert.ToDouble((oKQ ?? "").ToString() != "" ? oKQ : 0);
            double nNum_toncuoi2 = Convert.ToDouble((oKQ2 ?? "").ToString() != "" ? oKQ2 : 0);

            // A missing result on either side counts as 0 before the smaller value is chosen.
            return nNum_toncuoi <= nNum_toncuoi2 ? nNum_toncuoi : nNum_toncuoi2;
        }
        #endregion

        #region Thực hiện

        /// <summary>
        /// Reads rows of current.tkdatatemp for one sohd and da_can_kho flag, with null counted as
        /// 0, and returns giaxuat renamed as giaban.
        /// </summary>
        private DataTable get_tkdatatemp(string pSoHD, string pTenMayWin, int da_can_kho)
        {
            DataTable dataTable = new DataTable();
            try{
            string ssql = " ";
   
            // trangthai and change are included so callers such as CancelAddNew can pick the rows
            // they reverse.
            ssql += " SELECT mahh, sohd, giavat, giaxuat as giaban, handung, solo, soluong, COALESCE(da_can_kho,0) as da_can_kho, trangthai, change  ";
            ssql += " FROM current.tkdatatemp ";
            ssql += " WHERE COALESCE(sohd,'') = '" + pSoHD + "' ";
            ssql += "       AND COALESCE(da_can_kho,0) = " + da_can_kho;

            dataTable = GetTable(ssql);}
            catch (Exception ex)
            {
                throw ex;
            }
            return dataTable;
        }

        /// <summary>
        /// Same columns, selected by machine name, tutruc store, period, record type and da_can_kho
        /// instead of sohd.
        /// </summary>
        private DataTable reset_tkdatatemp(string pTenmay, string pMaKhoTuTruc, string pThangKT, string pNamKT, int pDaCanKho, string pLoaiXN)
        {
            DataTable dataTable = new DataTable();
            try{
            string ssql = " ";
   
            ssql += " SELECT mahh, sohd, giavat, giaxuat as giaban, handung, solo, soluong, COALESCE(da_can_kho,0) as da_can_kho, trangthai, change  ";
            ssql += " FROM current.tkdatatemp ";
            ssql += " WHERE COALESCE(tenmay,'') = '" + pTenmay + "' ";
            ssql += "       AND COALESCE(tutruc,'') = '" + pMaKhoTuTruc + "' ";
            ssql += "       AND COALESCE(thangkt,'') = '" + pThangKT + "'";
            ssql += "       AND COALESCE(namkt,'') = '" + pNamKT + "'";
            ssql += "       AND COALESCE(loaixn,'') = '" + pLoaiXN + "'";
            ssql += "       AND COALESCE(da_can_kho,0) = " + pDaCanKho;

            dataTable = GetTable(ssql);}
            catch (Exception ex)
            {
                throw ex;
            }
            return dataTable;
        }

        /// <summary>
        /// Undoes temp rows left by a machine for a period and record type, in one transaction.
        /// Each row's soluong goes to CNTonKho with lot matching on solo, negated when da_can_kho
        /// is 0 and positive otherwise, so 5 becomes -5 or +5. The temp rows of its sohd are then
        /// deleted.
        /// </summary>
        public void reset_TamXuat(string pTenmay, string pTenmaywin, string pThangKT, string pNamKT, int pDaCanKho, string pLoaiXN)
        {
            DataTable dataTable = new DataTable();
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {

                dataTable = reset_tkdatatemp_tamxuat(pTenmay, pTenmaywin, pThangKT, pNamKT, pDaCanKho, pLoaiXN);
                if (dataTable.Rows.Count > 0)
                {
                    foreach (DataRow dr in dataTable.Rows)
                    {
                        string pKhoCP = dr["khocp"].ToString();
                        string pSoHD = dr["sohd"].ToString();
                        string pMahh = dr["mahh"].ToString();
                        double pGiaVat = Convert.ToDouble(dr["giavat"]);
                        double pGiaXuat = Convert.ToDouble(dr["giaxuat"]);
                        string pHandung = dr["handung"].ToString();
                        string pSolo = dr["solo"].ToString();
                        string pVisa = dr["visa"].ToString();
                        double pSoLuong = 0;
                        // da_can_kho has already been coalesced to 0 by the query, so
                        // Convert.ToInt16 does not meet a null here.
                        if (Convert.ToInt16(dr["da_can_kho"]) == 0)
                            pSoLuong = -Convert.ToDouble(dr["soluong"]);
                        else
                            pSoLuong = Convert.ToDouble(dr["soluong"]);

                        CNTonKho(pKhoCP, pSoHD, pMahh, pGiaVat, pGiaXuat, pHandung, pSoLuong, pSolo, true, trans);
                        // DeleteTemp scopes by this adapter's machine, ward and store, not by the
                        // row's own khocp or tenmaywin.
                        DeleteTemp(pSoHD, trans);
                    }
                }
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        private DataTable reset_tkdatatemp_tamxuat(string pTenmay, string pTenmaywin, string pThangKT, string pNamKT, int pDaCanKho, string pLoaiXN)
        {
            DataTable dataTable = new DataTable();
            try{
            string ssql = " ";

            // khocp and da_can_kho are selected because reset_TamXuat needs them. Comparisons use
            // exact stored text after null becomes '', and only rows with an empty tutruc are
            // taken.
            ssql += " SELECT sohd, mahh, giavat, giaxuat, handung, solo, visa, soluong, tenmay, tenmaywin, loaixn, khocp, thangkt, namkt, COALESCE(da_can_kho,0) as da_can_kho  ";
            ssql += " FROM current.tkdatatemp ";
            ssql += " WHERE COALESCE(tenmay,'') = '" + pTenmay + "' ";
            ssql += "       AND COALESCE(tutruc,'') = '' ";
            ssql += "       AND COALESCE(thangkt,'') = '" + pThangKT + "'";
            ssql += "       AND COALESCE(namkt,'') = '" + pNamKT + "'";
            ssql += "       AND COALESCE(loaixn,'') = '" + pLoaiXN + "'";

            dataTable = GetTable(ssql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dataTable;
        }
        #endregion
    }
}
