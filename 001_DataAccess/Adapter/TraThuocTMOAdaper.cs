/*
 * Builds, saves and looks up loaixn 'tto' documents in PostgreSQL. Each document is one header row
 * in the chungtu table and one line per lot in pshdxn, and each line points through sohdx at an
 * earlier 'xbb' document, while the tamnhap counter in pstonkho is kept in step. Read methods net
 * 'xbb' quantities against 'tto' quantities to find what is still open per lot, and AddHangHoa
 * spreads a requested quantity over those lots into an in-memory detail table tagged by trangthai.
 * Insert, Update and Delete then write that table in one transaction on the shared connection, and
 * Update must reverse the stored document before writing the edited one.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data;
using Npgsql;
using NpgsqlTypes;
using LibraryApp;
using System.Data.Common;

namespace DataAccess.Adapter
{
    /// <summary>
    /// Holds the accounting period, machine, account and warehouse context given to the
    /// constructor. It stamps that context on every header and line it writes and uses it as a
    /// filter in its reads. All database work goes through the connection and helper methods
    /// inherited from ClsPublic.
    /// </summary>
    public class TraThuocTMOAdaper : ClsPublic
    {
        /// <summary>
        /// Number of decimal places used, with midpoint rounding away from zero, on giaxuat and
        /// giabhyt before they are multiplied by a quantity in AddHangHoa. For example, a price of
        /// 1234.56789 becomes 1234.568.
        /// </summary>
        private int isole = 3;
        /// <summary>
        /// Instance used only for the tbl_c_pstonkho and tbl_c_pshdxn names. Every other query
        /// takes its table names from the static clsTableName.T_* members instead.
        /// </summary>
        private clsTableName oTableName = new clsTableName();

        /// <summary>
        /// Header columns of chungtu written by the private Insert, 28 in all. Entry order must
        /// match aFieldType and the obj array built in Insert position by position. For example,
        /// the 14th entry khochan receives pKhoCPCha and the 17th, ghichu, receives pLyDo.
        /// </summary>
        private String[] aField = new String[] { 
            "iddienbien", "sohd", "sohdx", "ngayhd", "ngaylap", "giolap",
            "loaixn", "mabn", "makh", "madt", "mathe", "madv", "noitru",
            "khochan", "khole", "thanhtien", "ghichu", "taikhoan", "tenmay",
            "thangkt", "namkt", "travedieutri", "thanhtienbhyt", "tratoa", "toacon", "macon", "macls", "idchidinh" };
        /// <summary>
        /// Npgsql type for the aField entry at the same index, also 28 entries. Adding a header
        /// column means adding one entry to this array, one to aField and one to the obj array at
        /// the same position, or the three lists passed to ClsInsert stop lining up.
        /// </summary>
        private NpgsqlTypes.NpgsqlDbType[] aFieldType = { 
            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, 
            NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Timestamp, 
            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, 
            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, 
            NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
            NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
            NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar };
        /// <summary>
        /// Line columns of pshdxn written by the private Insert, 37 in all, aligned index by index
        /// with aFieldTypeCT and the objCt array. Position 36, thuock, receives the tonCuoi value
        /// that Insert gets from GetHangHoaTraThuocThuocK, and position 37, sohdx, receives each
        /// detail row's own sohdx.
        /// </summary>
        private String[] aFieldCT = new String[] { 
            "iddienbien", "sohd", "ngayhd", "ngaylap", "giolap", "loaixn", "madt",
            "mathe", "mabn", "makh", "khochan", "khole", "noitru", "madv", "mahh", 
            "giavat", "giaban", "solo", "handung", "visa", "soluong", "thanhtien",
            "taikhoan", "tenmay", "thangkt", "namkt", "travedieutri", "giabhyt",
            "thanhtienbhyt", "giakc", "toacon", "macon", "kyhieu", "bhyt", "thuock", "sdnguonkhac", "sohdx" };
        /// <summary>
        /// Npgsql types for aFieldCT in the same order, 37 entries. The Numeric entries near the
        /// end belong to toacon, bhyt and thuock, and the final Varchar belongs to sohdx.
        /// </summary>
        private NpgsqlTypes.NpgsqlDbType[] aFieldTypeCT = { 
            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date,
            NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Timestamp, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, 
            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, 
            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, 
            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric,
            NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, 
            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,
            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,
            NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Varchar };

        private String[] aFieldHD = new String[] { 
            "thangkt", "namkt", "loaixn", "tenmay", "stt", "maloai" };
        private NpgsqlTypes.NpgsqlDbType[] aFieldTypeHD = { 
            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, 
            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar };
        /// <summary>
        /// Columns of a new pstonkho row, created by Insert when KiemTraLoTonKho returns false for
        /// a lot. Insert fills solo and visa with empty strings, tamnhap with the line quantity and
        /// toncuoi with 0, so a new row starts holding only this document's quantity.
        /// </summary>
        private String[] aFieldTK = new String[] { 
            "mahh", "giavat", "giaxuat", "handung", "solo", "visa",
            "tamnhap", "toncuoi", "khocp", "thangkt", "namkt", "giabhyt", "giakc" };
        private NpgsqlTypes.NpgsqlDbType[] aFieldTypeTK = { 
            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,
            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, 
            NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, 
            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Numeric };

        /// <summary>
        /// Context captured once by the constructor. strThangKT and strNamKT pick the accounting
        /// period row in pstonkho and are written on every header and line, and strTenMay takes
        /// part in numbering and in the capsoct lookup.
        /// </summary>
        private String strThangKT = "", strNamKT = "", strTenMay = "";
        private String strMaKhoa = "", strMaPhong = "", strTaiKhoan = "";
        /// <summary>
        /// Written into loaixn of every header and line this class inserts. It is also the loaixn
        /// filter used by the reads, by the soft deletes and by GenerateSoHD. The 'xbb' rows these
        /// documents refer to are matched by literal strings instead.
        /// </summary>
        private String strLoaiXN = "tto";
        /// <summary>
        /// Written into kyhieu of each inserted line. The read queries filter on the literal 'TMO'
        /// or on a passed pToaMo, so a different value here would hide new lines from those
        /// queries.
        /// </summary>
        private String strKyHieu = "TMO";
        private String strLoaixnSTT = "3";
        /// <summary>
        /// strMadvCP is the madv value written on headers and lines. The warehouse codes used by
        /// the stock updates come from method parameters, not from these fields.
        /// </summary>
        private String strMaKhoCP = "", strMaKhoCPCha = "";
        private String strMadvCP = "", strMaTuTruc = "";

        public TraThuocTMOAdaper(String pThangKT, String pNamKT, String pMaKhoa, String pMaPhong,
                                String pTaiKhoan, String pTenMay,
                                String pMaKhoCP, String pMaKhoCPCha, String pMaDVCP, String pMaTuTruc)
        {
            // Every command, data adapter and transaction in this class runs on this one shared
            // connection. BeginTransaction is called on it directly, so it must already be open
            // and have no transaction in progress when Insert, Update or Delete start.
            bsConn = ClsConnection.conn;

            strThangKT = pThangKT;
            strNamKT = pNamKT;
            strMaKhoa = pMaKhoa;
            strMaPhong = pMaPhong;
            strTaiKhoan = pTaiKhoan;
            strTenMay = pTenMay;

            strMaKhoCP = pMaKhoCP;
            strMaKhoCPCha = pMaKhoCPCha;
            strMadvCP = pMaDVCP;
            strMaTuTruc = pMaTuTruc;
        }

        /// <summary>
        /// Hàm sinh số hóa đơn mới
        /// </summary>
        /// <returns>Số hóa đơn mới</returns>
        public Object GenerateSoHD()
        {
            try
            {
                // GetOneValueStore calls the generatesohd routine under strSchema with month,
                // year, machine name, loaixn and the fixed argument "3". The result comes back as
                // an unconverted object, so callers must convert it themselves.
                return GetOneValueStore(strSchema + "generatesohd",
                    new Object[] {strThangKT,strNamKT,strTenMay, strLoaiXN, "3"});
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Hiển thị chi tiết chứng từ
        /// </summary>
        /// <param name="pSoHD">số chứng từ</param>
        /// <param name="pMaBN">mã bệnh nhân</param>
        /// <param name="pMaBA">mã bệnh án</param>
        /// <returns>Datatable chứa chi tiết chứng từ</returns>
        public DataTable GetChungTuDetail(String pSoHD, String pMaBN, String pMaBA, int pToaCon, String pMaCon)
        {
            String strSQL = "", pDK = "";
            // A pToaCon of 1 narrows both the outer query and the joined subquery to the given
            // macon. Any other value leaves pDK empty, and the COALESCE(toacon,0) comparison then
            // selects rows with exactly that toacon value, with NULL counted as 0.
            if (pToaCon == 1)
            {
                pDK = " AND macon = '" + pMaCon + "'";
            }
            // A non-empty pSoHD loads the lines of one stored document. Subquery c finds the
            // matching source line in pshdxn (its sohd equals a.sohdx, with the same mabn, makh,
            // mahh, giavat and handung) to return its soctvp. trangthai and change come back as
            // '0', so loaded rows count as untouched for AddHangHoa, Update and Insert.
            if (pSoHD != "")
            {
                strSQL = " select a.madt, a.sohd, a.mahh, a.giavat, a.giaban, a.giabhyt, a.giakc, a.handung, a.visa, a.solo, a.soluong, a.soluong as theodon, a.thanhtien, a.thanhtienbhyt, b.tenhh, b.dvt, \n" +
                        "            a.iddienbien, a.sdnguonkhac, cast(0 as varchar) as trangthai,cast(0 as varchar) as change, a.khole, a.bhyt, a.sohdx, c.soctvp \n" +
                        " from " + clsTableName.T_pshdxn + " a \n" +
                        " left outer join current.dmthuoc b on a.mahh = b.mahh \n" +
                        " left outer join ( \n" +
                        "                  SELECT mabn, makh, mahh, giavat, giaban, handung, visa, solo, sohd, soctvp \n" +
                        "                  FROM current.pshdxn \n" +
                        "                  WHERE xoa = 0 \n" +
                        "                      AND makh ='" + pMaBA.Replace("'", "''") + "' \n" +
                        "                      AND mabn ='" + pMaBN.Replace("'", "''") + "' \n" +
                        "                     AND COALESCE(toacon, 0) = " + pToaCon.ToString() + pDK + " \n" +
                        " ) c ON a.sohdx = c.sohd AND a.mabn = c.mabn AND a.makh = c.makh AND a.mahh = c.mahh AND a.giavat = c.giavat AND a.handung = c.handung \n" +

                        " where a.sohd ='" + pSoHD.Replace("'", "''") + "' \n" +
                        "     and a.makh ='" + pMaBA.Replace("'", "''") + "' \n" +
                        "     and a.mabn ='" + pMaBN.Replace("'", "''") + "' \n" +
                        "     and a.xoa = 0 \n " +
                        "     and COALESCE(toacon, 0) = " + pToaCon.ToString() + pDK + " \n" +
                        "     and a.loaixn = '" + strLoaiXN + "'";
            }
            else
            {
                // An empty pSoHD returns every non-deleted 'tto' line for the makh across all
                // documents. In this branch the outer filter has no mabn condition, and pMaBN only
                // narrows the joined subquery. This branch also returns cachuong, which the other
                // one does not.
                strSQL = " select a.madt, a.sohd, a.mahh,b.tenhh, b.dvt, a.giavat, a.giaban, a.giabhyt, a.giakc, a.handung, a.visa, a.solo, a.soluong, a.soluong as theodon, a.thanhtien, a.thanhtienbhyt, a.cachuong, \n" +
                        "           a.iddienbien, a.sdnguonkhac, cast(0 as varchar) as trangthai, cast(0 as varchar) as change , a.khole, a.bhyt, a.sohdx, c.soctvp \n" +
                        " from " + clsTableName.T_pshdxn + " a \n" +
                        " left outer join current.dmthuoc b on a.mahh = b.mahh \n" +
                        " left outer join ( \n" +
                        "                  SELECT mabn, makh, mahh, giavat, giaban, handung, visa, solo, sohd, soctvp\n" +
                        "                  FROM current.pshdxn \n" +
                        "                  WHERE xoa = 0 \n" +
                        "                      AND makh ='" + pMaBA.Replace("'", "''") + "' \n" +
                        "                      AND mabn ='" + pMaBN.Replace("'", "''") + "' \n" +
                        "                     AND COALESCE(toacon, 0) = " + pToaCon.ToString() + pDK + " \n" +
                        " ) c ON a.sohdx = c.sohd AND a.mabn = c.mabn AND a.makh = c.makh AND a.mahh = c.mahh AND a.giavat = c.giavat AND a.handung = c.handung \n" +
                        "   where a.xoa = 0 \n" +
                        "     and a.makh ='" + pMaBA.Replace("'", "''") + "' \n" +
                        "     and COALESCE(toacon, 0) = " + pToaCon.ToString() + pDK + " \n" +
                        "     and a.loaixn = '" + strLoaiXN + "'";
            }

            return GetTable("", strSQL);
        }
        /// <summary>
        /// Used by the private Delete on the Update path to read back what is stored before it is
        /// reversed. It filters only by sohd, xoa and loaixn, without makh, mabn or toacon, and
        /// returns the mahh, giavat, giaban, handung and soluong that Delete needs.
        /// </summary>
        public DataTable GetChungTuDetail(String pSoHD)
        {
            String strSQL = "";
            strSQL = " select a.sohd, a.mahh, a.giavat, a.giaban, a.handung, a.visa, a.solo, a.soluong, a.soluong as theodon, a.thanhtien, b.tenhh, b.dvt, \n";
            strSQL += "            a.iddienbien, a.sdnguonkhac, cast(0 as varchar) as trangthai,cast(0 as varchar) as change \n";
            strSQL += " from " + clsTableName.T_pshdxn + " a  \n";
            strSQL += "  left outer join current.dmthuoc b on a.mahh = b.mahh \n";
            strSQL += " where a.sohd = '" + pSoHD + "' \n";
            strSQL += "     and a.xoa = 0 \n ";
            strSQL += "     and a.loaixn = '" + strLoaiXN + "'";

            return GetTable("", strSQL);
        }

        /// <summary>
        /// Hiển thị dnah sách chứng từ
        /// </summary>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaBA">Mã bệnh án</param>
        /// <returns>Datatable danh sách chứng từ</returns>
        public DataTable GetDsChungTu(String pMaBN, String pMaBA, int pToaCon, String pMaCon)
        {
            String pDK = "";
            if (pToaCon == 1)
            {
                pDK = " AND macon ='" + pMaCon + "'";
            }

            // Returns one row per non-deleted 'tto' header for the given makh, mabn and toacon.
            // giolap is returned under the alias ngayhd. hotennv joins dmnhanvien holot and ten
            // with a space, and in PostgreSQL it becomes NULL if either part is NULL.
            String strSQL = "select a.madt, d.tendt, a.sohd, a.giolap as ngayhd, a.ngaylap, a.manv, a.mabn, a.ghichu, a.ngayuong, a.thanhtien, a.thanhtienbhyt, b.holot || ' ' || b.ten as hotennv, \n" +
                            "  a.iddienbien, c.holot, c.ten, a.maicd, a.kqcdoan as tenviet , \n" +
                            "  taikham, chedoan, sinhhoat, ghichu, COALESCE(a.dain,0) as dain, \n" +
                            "  a.khochan, a.khole, a.madv, a.taikhoan, a.sohdx, a.tratoa, a.idchidinh, a.macls, a.soctnb \n" +
                            " from " + clsTableName.T_chungtu + " a \n" +
                            " left join current.dmnhanvien b on a.manv = b.manv \n" +
                            " left join current.dmbenhnhan c on a.mabn = c.mabn \n" +
                            " left join current.dmdoituong d on a.madt = d.madt \n" +
                            " where a.xoa = 0 \n" +
                            "    and a.loaixn = '" + strLoaiXN + "' \n" +
                            "    and a.makh = '" + pMaBA + "' \n" +
                            "    and a.mabn = '" + pMaBN + "' \n" +
                            "    and COALESCE(toacon,0) = " + pToaCon.ToString() + pDK;


           DataTable dt = GetTable("", strSQL);
            return dt;
        }

        /// <summary>
        /// Lấy tổng tồn cuối
        /// </summary>
        /// <param name="pMaHH">Mã hàng hóa</param>
        /// <param name="pMaKH">Mã bệnh án</param>
        /// <param name="pMaDT">Mã đối tượng</param>
        /// <param name="pToaCon">Có phải toa con hay không (1: là khoa yêu cầu, ""/0 là Khoa khác)</param>
        /// <param name="pMaCon">Mã số con (ngày sinh+giờ sinh)</param>
        /// <param name="pMaKho">Mã kho</param>
        public Double GetTongTMOXuatTruTra(String pMaHH, String pMaKH, String pMaDT,
                                    int pToaCon, String pMaCon, String pMaKho, int pNgayHD, string pMaDV, string pTraTheoKhoa)
        {
            // pDK limits rows to one macon when pToaCon is 1. pDK1 limits rows to one madv only
            // when pTraTheoKhoa is "1", and only the first of the two queries below uses it.
            String pDK = "", pDK1 = "";
            if (pToaCon == 1)
            {
                pDK = " AND macon ='" + pMaCon + "'";
            }
            if (pTraTheoKhoa == "1")
            {
                pDK1 = " AND madv = '" + pMaDV + "'";
            }
            // Net quantity for one mahh, makh, madt and khole: 'xbb' rows with dain 1 minus 'tto'
            // rows, restricted to noitru 1, toatutruc 0, not deleted, kyhieu 'TMO' and ngayhd on
            // or before pNgayHD. pNgayHD is an int in yyyyMMdd form compared with ngayhd formatted
            // the same way. Grouping by the single filtered mahh yields at most one row.
            String strSQL = " select (sum(case when hd.loaixn='xbb' then hd.soluong else 0.0 end) - sum(case when hd.loaixn='tto' then hd.soluong else 0.0 end)) as toncuoi \n" +
                            "  from  current.pshdxn as hd \n" +
                            "  where hd.mahh  = '" + pMaHH.Replace("'", "") + "' \n" +
                            "       and hd.makh = '" + pMaKH + "' \n" +
                            "       and hd.madt = '" + pMaDT + "' \n" +
                            "       and hd.khole = '" + pMaKho + "' \n" +
                            "       and ((hd.loaixn ='xbb' and COALESCE(hd.dain,0) = 1) or hd.loaixn='tto') \n" +
                            "       and COALESCE(hd.noitru,0) = 1 \n" +
                            "       and COALESCE(hd.toatutruc,0) = 0 \n" +
                            "       and COALESCE(hd.xoa,0) = 0 \n" +
                            "       and COALESCE(hd.toacon, 0) = " + pToaCon.ToString() + pDK + pDK1 + " \n" +
                            "       and COALESCE(hd.kyhieu,'') = 'TMO' \n" +
                            "       and cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <=" + pNgayHD.ToString() + " \n" +
                            " group by hd.mahh ";

            Object objResult = GetOneValue(strSQL, "toncuoi");

            // The same net quantity computed without the madv condition pDK1, so it counts rows
            // from every madv even when pTraTheoKhoa is "1".
            String strSQL1 = " select (sum(case when loaixn='xbb' then soluong else 0.0 end) - sum(case when loaixn='tto' then soluong else 0.0 end)) as toncuoi \n" +
                            "  from  current.pshdxn \n" +
                            "  where mahh  = '" + pMaHH.Replace("'", "") + "' \n" +
                            "       and makh = '" + pMaKH + "' \n" +
                            "       and madt = '" + pMaDT + "' \n" +
                            "       and khole = '" + pMaKho + "' \n" +
                            "       and ((loaixn ='xbb' and COALESCE(dain,0) = 1) or loaixn='tto') \n" +
                            "       and COALESCE(noitru,0) = 1 \n" +
                            "       and COALESCE(toatutruc,0) = 0 \n" +
                            "       and COALESCE(xoa,0) = 0 \n" +
                            "       and COALESCE(toacon, 0) = " + pToaCon.ToString() + pDK + " \n" +
                            "       and COALESCE(kyhieu,'') = 'TMO' \n" +
                            "       and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <=" + pNgayHD.ToString() + " \n" +
                            " group by mahh ";

            Object objResult2 = GetOneValue(strSQL1, "toncuoi");

            // A missing or empty result, which is what no matching rows produce, counts as 0 in
            // both totals.
            Double pTonCu = Convert.ToDouble(objResult != null && objResult.ToString() != "" ? objResult : 0);
            Double pTonTam = Convert.ToDouble(objResult2 != null && objResult2.ToString() != "" ? objResult2 : 0);

            // Returns the smaller of the two totals. For example, 5 under the madv filter and 3
            // overall gives 3, and 0 from an empty first query gives 0 even if the second is
            // positive.
            return pTonCu <= pTonTam ? pTonCu : pTonTam;
        }

        /// <summary>
        /// Per-lot totals of one item's 'xbb' lines for a mabn, makh and madt, always with toacon 0
        /// and kyhieu 'TMO'. toncuoi here is the plain sum of those lines, with no 'tto' quantity
        /// subtracted. giaban is aliased as giaxuat, so the columns match what AddHangHoa reads
        /// from pDtLoHH.
        /// </summary>
        public DataTable GetHangHoaTMODaXuat(String pMaHH, String pMaKH, String pMaBN, String pMaDT,
                                    int pToaCon, String pMaCon)
        {
            String pDK = "";
            if (pToaCon == 1)
            {
                pDK = " AND macon='" + pMaCon + "'";
            }
            String strSQL = "SELECT a.mahh, b.tenhh,b.dvt,a.giavat,a.giaban as giaxuat, a.giabhyt, a.giakc, a.handung, " +
                    " sum(a.soluong) as toncuoi, a.khole, a.bhyt, a.sdnguonkhac  " +
                    "  from current.pshdxn a " +
                    "  left join current.dmthuoc b on a.mahh = b.mahh" +
                    "  where a.mahh = '" + pMaHH.Replace("'", "") + "'" +
                     "       and a.mabn = '" + pMaBN + "' " +
                     "       and a.makh = '" + pMaKH + "' " +
                     "       and a.madt = '" + pMaDT + "' " +
                     "       and loaixn = 'xbb' " +
                    "       and a.noitru = 1 " +
                    "       and a.toatutruc = 0 " +
                    "       and a.xoa = 0 " +
                      "       and COALESCE(toacon, 0) = 0 " +
                    "       and COALESCE(a.kyhieu,'') = 'TMO' " +
                " group by a.mahh,b.tenhh,b.dvt,a.giavat,a.giaban, a.giabhyt, a.giakc, a.handung, a.khole, a.bhyt, a.sdnguonkhac";

            return GetTable("", strSQL);
        }

        /// <summary>
        /// Adds new lines to the in-memory pDtChiTiet by taking pSoLuong from the lots in pDtLoHH
        /// in row order, never more than a lot's toncuoi from any lot. Nothing is written to the
        /// database. New rows get trangthai 1 and change 1 plus pSoHDX and pSoCTVP, and rows they
        /// replace get trangthai 2, which Insert and Update then skip.
        /// </summary>
        public void AddHangHoa(Boolean pSuaHang, string pStatus, DateTime pNgayLV, string pMaKH, string pMaHangUpdate,
                                    string pMaHang, double pSoLuong, DataTable pDtLoHH, DataTable pDtChiTiet, String pKhoCP, String pKhoCPCha,
                                    string pSoHDX, String pSoCTVP)
        {
            NpgsqlTransaction trans = null;
            // Only NpgsqlException is handled below. The FormatException or InvalidCastException
            // that the Convert calls in this method can raise pass straight to the caller.
            try
            {
                // Edit mode. Every line not yet marked 2 whose mahh equals pMaHangUpdate is marked
                // 2 whatever its lot, and then pSoLuong is spread afresh. The old quantities are
                // not added back, so pSoLuong must be the full new amount.
                if (pSuaHang == true)
                {
                    double soluongMoi = 0.0, sluongConLai = 0.0;
                    foreach (DataRow loHh in pDtChiTiet.Rows)
                    {
                        String strStatus = loHh["trangthai"] != null ? loHh["trangthai"].ToString() : "";
                        String MaHangs = loHh["mahh"] != null ? loHh["mahh"].ToString() : "";
                        Double Vat = Convert.ToDouble(loHh["giavat"]);
                        Double GiaXuat = Convert.ToDouble(loHh["giaban"]);
                        String HanDung = loHh["handung"] != null ? loHh["handung"].ToString() : "";
                        Double pNhap = -Convert.ToDouble(loHh["soluong"]);

                        if (strStatus != "2")
                        {
                            if (MaHangs == pMaHangUpdate)
                                loHh["trangthai"] = 2;
                        }
                    }

                    // Allocation in lot order. For example, pSoLuong 5 over lots with toncuoi 3
                    // and 4 gives a row of 3, leaving 2, then a row of 2, leaving 0, and the loop
                    // stops. Lots are not skipped here when toncuoi is 0, so such a lot adds a row
                    // with soluong 0.
                    foreach (DataRow DrLH in pDtLoHH.Rows)
                    {
                        double tonCuoi = Convert.ToDouble(DrLH["toncuoi"]);

                        DataRow NewRow = pDtChiTiet.NewRow();
                        NewRow["mahh"] = DrLH["mahh"];
                        NewRow["tenhh"] = DrLH["tenhh"];
                        NewRow["dvt"] = DrLH["dvt"];
                        NewRow["giavat"] = DrLH["giavat"];
                        NewRow["giaban"] = DrLH["giaxuat"];
                        NewRow["giabhyt"] = DrLH["giabhyt"];
                        NewRow["giakc"] = DrLH["giakc"];
                        NewRow["handung"] = DrLH["handung"];
                        NewRow["khole"] = DrLH["khole"];
                        NewRow["bhyt"] = DrLH["bhyt"];
                        NewRow["sdnguonkhac"] = DrLH["sdnguonkhac"];
                        NewRow["trangthai"] = 1; // Mới
                        NewRow["change"] = 1;
                        NewRow["sohdx"] = pSoHDX;
                        NewRow["soctvp"] = pSoCTVP;
                        // Replaces the bhyt value copied two lines above with its Int16 form. A
                        // DBNull bhyt in the lot row makes this conversion throw
                        // InvalidCastException.
                        NewRow["bhyt"] = Convert.ToInt16(DrLH["bhyt"]);
                        // The lot covers the rest of the request. thanhtien uses the unrounded
                        // price and is converted to a whole number by Convert.ToInt64, which
                        // rounds halves to even: 2 × 10.25 = 20.5 becomes 20 and 3 × 1234.5 =
                        // 3703.5 becomes 3704.
                        if (tonCuoi >= pSoLuong)
                        {
                            NewRow["soluong"] = pSoLuong;

                            // Prefixing "0" turns an empty or DBNull value, whose ToString is "",
                            // into "0", and leaves "12.5" as "012.5", which still parses to 12.5.
                            long thanhTien = Convert.ToInt64(pSoLuong * Convert.ToDouble(("0" + (DrLH["giaxuat"] != null ? DrLH["giaxuat"].ToString() : ""))));
                            long thanhTienBhyt = Convert.ToInt64(pSoLuong * Convert.ToDouble(("0" + (DrLH["giabhyt"] != null ? DrLH["giabhyt"].ToString() : ""))));

                            NewRow["thanhtien"] = thanhTien;
                            NewRow["thanhtienbhyt"] = thanhTienBhyt;

                            soluongMoi = pSoLuong;
                            pSoLuong = 0;
                        }
                        else
                        {
                            // The lot is used up. Here the price is first rounded to isole places
                            // and the product stays a double with its fraction. For example,
                            // toncuoi 2 at giaxuat 10.12345 gives 10.123 × 2 = 20.246.
                            NewRow["soluong"] = tonCuoi;

                            double thanhTien = tonCuoi * (Math.Round(Convert.ToDouble(("0" + (DrLH["giaxuat"] != null ? DrLH["giaxuat"].ToString() : ""))), isole, MidpointRounding.AwayFromZero));
                            double thanhTienBhyt = tonCuoi * (Math.Round(Convert.ToDouble(("0" + (DrLH["giabhyt"] != null ? DrLH["giabhyt"].ToString() : ""))), isole, MidpointRounding.AwayFromZero));

                            NewRow["thanhtien"] = thanhTien;
                            NewRow["thanhtienbhyt"] = thanhTienBhyt;

                            soluongMoi = tonCuoi;
                            pSoLuong = pSoLuong - tonCuoi;
                        }

                        pDtChiTiet.Rows.Add(NewRow);
                        // AcceptChanges resets every row, including rows just marked trangthai 2,
                        // to Unchanged. After this the DataTable row state no longer tells new,
                        // edited and replaced rows apart, and only the trangthai and change
                        // columns carry that information.
                        pDtChiTiet.AcceptChanges();

                        // The loop stops once the request is filled. If the lots run out first,
                        // the remaining quantity is not placed on any row and nothing reports it.
                        if (pSoLuong == 0)
                            break;
                    }
                }
                else
                {
                    Double pNhap = 0.0;
                    Double pSoLuongTra = 0.0;
                    // Merge step. For every lot, each existing line not yet marked 2 that matches
                    // it is absorbed into the new quantity. Because absorbed lines are marked 2 at
                    // once, a line is counted at most once even though the inner loop runs again
                    // for every later lot.
                    foreach (DataRow loHH in pDtLoHH.Rows)
                    {
                        String MaHangs = loHH["mahh"] != null ? loHH["mahh"].ToString() : "";
                        Double Vat = Convert.ToDouble(("0" + (loHH["giavat"] != null ? loHH["giavat"].ToString() : "")));
                        Double GiaXuat = Convert.ToDouble(("0" + (loHH["giaxuat"] != null ? loHH["giaxuat"].ToString() : "")));
                        String HanDung = loHH["handung"] != null ? loHH["handung"].ToString() : "";
                        Double TonCuoi = Convert.ToDouble(loHH["toncuoi"]);
                        String sSoHDX = pSoHDX;
                        String pKhoLe = loHH["khole"] != null ? loHH["khole"].ToString() : "";
                        int pBHYT = Convert.ToInt16(loHH["bhyt"]);

                        // Check lại số lượng đó đã có trước đó chưa, nếu có rồi thì cộng thêm chứ không thêm mới => Để khi in bảng kê xuất không sẽ không hiện tới 2 dòng
                        foreach (DataRow LoHh in pDtChiTiet.Rows)
                        {
                            String MaHH = LoHh["mahh"] != null ? LoHh["mahh"].ToString() : "";
                            Double giaVat = Convert.ToDouble(LoHh["giavat"]);
                            Double giaXuat = Convert.ToDouble(LoHh["giaban"]);
                            Double pTra = -Convert.ToDouble(LoHh["soluong"]);
                            String handung = LoHh["handung"] != null ? LoHh["handung"].ToString() : "";
                            String sTrangThai = LoHh["trangthai"] != null ? LoHh["trangthai"].ToString() : "";
                            String sCheckSoHDX = LoHh["sohdx"] != null ? LoHh["sohdx"].ToString() : "";
                            if (sTrangThai != "2")
                            {
                                // A match needs equal mahh and handung, an equal giavat, the row's
                                // giaban equal to the lot's giaxuat, and sohdx equal to pSoHDX.
                                // The doubles are compared exactly, so 10.5 and 10.50000001 do not
                                // match.
                                if (MaHangs == MaHH && Vat == giaVat && GiaXuat == giaXuat && HanDung == handung && pSoHDX == sCheckSoHDX)
                                {
                                    pSoLuongTra += Convert.ToDouble(LoHh["soluong"]);
                                    LoHh["trangthai"] = 2;
                                }
                            }
                        }
                    }

                    // The absorbed quantities are added to the request before it is allocated
                    // again. For example, a request of 2 with one matching existing line of 3
                    // becomes 5, and the old line is replaced by new rows holding 5 in total.
                    pSoLuong = pSoLuong + pSoLuongTra;
                    foreach (DataRow Drlh in pDtLoHH.Rows)
                    {
                        double tonCuoi = Convert.ToDouble(Drlh["toncuoi"]);
                        // Lots with a toncuoi of 0 or less are skipped in this mode, so they never
                        // produce empty rows.
                        if (tonCuoi > 0)
                        {
                            DataRow NewRow = pDtChiTiet.NewRow();
                            NewRow["mahh"] = Drlh["mahh"];
                            NewRow["tenhh"] = Drlh["tenhh"];
                            NewRow["dvt"] = Drlh["dvt"];
                            NewRow["giavat"] = Drlh["giavat"];
                            NewRow["giaban"] = Drlh["giaxuat"];
                            NewRow["giabhyt"] = Drlh["giabhyt"];
                            NewRow["giakc"] = Drlh["giakc"];
                            NewRow["handung"] = Drlh["handung"];
                            NewRow["khole"] = Drlh["khole"];
                            NewRow["bhyt"] = Drlh["bhyt"];
                            NewRow["sdnguonkhac"] = Drlh["sdnguonkhac"];
                            NewRow["trangthai"] = 1; // Mới
                            NewRow["change"] = 1;
                            NewRow["sohdx"] = pSoHDX;
                            NewRow["soctvp"] = pSoCTVP;
                            // The test is strict. When toncuoi equals the remaining quantity, the
                            // else branch takes toncuoi, which is the same amount, and brings
                            // pSoLuong to 0. Both branches here keep thanhtien as a double of
                            // quantity times the price rounded to isole places.
                            if (tonCuoi > pSoLuong)
                            {
                                NewRow["soluong"] = pSoLuong;
                                double thanhTien = pSoLuong * (Math.Round(Convert.ToDouble(("0" + (Drlh["giaxuat"] != null ? Drlh["giaxuat"].ToString() : ""))), isole, MidpointRounding.AwayFromZero));
                                double thanhTienBhyt = pSoLuong * (Math.Round(Convert.ToDouble(("0" + (Drlh["giabhyt"] != null ? Drlh["giabhyt"].ToString() : ""))), isole, MidpointRounding.AwayFromZero));

                                NewRow["thanhtien"] = thanhTien;
                                NewRow["thanhtienbhyt"] = thanhTienBhyt;

                                pNhap = pSoLuong;
                                pSoLuong = 0;
                            }
                            else
                            {
                                NewRow["soluong"] = tonCuoi;

                                double thanhTien = tonCuoi * (Math.Round(Convert.ToDouble(("0" + (Drlh["giaxuat"] != null ? Drlh["giaxuat"].ToString() : ""))), isole, MidpointRounding.AwayFromZero));
                                double thanhTienBhyt = tonCuoi * (Math.Round(Convert.ToDouble(("0" + (Drlh["giabhyt"] != null ? Drlh["giabhyt"].ToString() : ""))), isole, MidpointRounding.AwayFromZero));

                                NewRow["thanhtien"] = thanhTien;
                                NewRow["thanhtienbhyt"] = thanhTienBhyt;

                                pNhap = tonCuoi;
                                pSoLuong = pSoLuong - tonCuoi;
                            }

                            pDtChiTiet.Rows.Add(NewRow);
                            pDtChiTiet.AcceptChanges();
                        }

                        // The loop stops once the whole request, absorbed quantities included, has
                        // been placed. Any remainder left when the lots run out is dropped the
                        // same way as in edit mode.
                        if (pSoLuong == 0)
                            break;
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                trans.Rollback();
                MsgBoxAdv.Error("Lỗi thêm thuốc, VTTH.", ex);
            }
        }

        /// <summary>
        /// Hàm cập nhật chứng từ
        /// </summary>
        /// <param name="pSTT">số thứ tự</param>
        /// <param name="pLoaiToa">Loại phiếu xuất : BenhNhan / BHYT</param>
        /// <param name="pSoHD">số chứng từ</param>
        /// <param name="pNgayHD">ngày hóa đơn</param>
        /// <param name="pMaBN">mã bệnh nhân</param>
        /// <param name="pMaKH">Mã bệnh án</param>
        /// <param name="pMaDT">Mã Đối tượng</param>
        /// <param name="pMaThe">Mã BHYT của bệnh nhân</param>
        /// <param name="pNoiTru">Nội trú</param>
        /// <param name="pThanhTien">Thành tiền</param>
        /// <param name="pLyDo">Lý do</param>
        /// <param name="pDtChiTiet">Datatable chứa chi tiết chứng từ</param>
        /// <param name="pKhoCP">Kho cấp phát</param>
        /// <param name="pKhoCPCha">Kho cấp phát cha</param>
        /// <param name="pTraVeDieuTri">Vật tư hay thuoc tra về điều trị</param>
        /// <param name="pThanhTienBHYT">Bhyt chi trả</param>
        /// <param name="pTraToa">Tính chất phiếu</param>
        public void Update(String pSTT, String pLoaiToa, String pIDDienBien, String pSoHD, String pSoHDX, DateTime pNgayHD, DateTime pNgayLap, DateTime pGioLap,
        String pMaBN, String pMaKH, String pMaDT, String pMaThe, Decimal pNoiTru, Object pThanhTien, String pLyDo, DataTable pDtChiTiet, String pKhoCP,
        String pKhoCPCha, Decimal pTraVeDieuTri, Object pThanhTienBHYT, Object pTraToa, Decimal pToaCon, String pMaCon, String pMaCLS, String pIDChiDinh)
        {
            // Replaces a stored document within one transaction. Every line to be kept is
            // validated first, then the stored lines are reversed and soft-deleted, then the
            // edited table is written back under the same sohd.
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                // Lines with an empty mahh are skipped only when their sohd differs from pSoHD,
                // which is the same rule the private Insert applies. Lines marked trangthai 2 are
                // not checked.
                foreach (DataRow Dr in pDtChiTiet.Rows)
                {
                    String MaHH = Dr["mahh"] != null ? Dr["mahh"].ToString() : "";
                    String pSoHDTM = Dr["sohd"] != null ? Dr["sohd"].ToString() : "";
                    if (MaHH == "" && pSoHDTM != pSoHD)
                    {
                        continue;
                    }
                                     
                    String trangThai =  Dr["trangthai"] != null ? Dr["trangthai"].ToString() : "";
                     
                    if(trangThai != "2")
                    { 
                        // If KiemTraLoTonKho returns false for any remaining line, an error is
                        // shown and the transaction is rolled back. The method then returns before
                        // anything is deleted or inserted, and the caller receives no exception.
                        if (!KiemTraLoTonKho(strThangKT, strNamKT, (Dr["mahh"] != null ? Dr["mahh"].ToString() : ""), Convert.ToDouble("0" + Dr["giavat"].ToString()), Convert.ToDouble("0" + Dr["giaban"].ToString()), (Dr["handung"] != null ? Dr["handung"].ToString() : ""), pKhoCP))
                        {
                            MsgBoxAdv.Error("Khi điều chỉnh, mặt hàng : " + (Dr["mahh"] != null ? Dr["mahh"].ToString() : "") + " không đủ tồn kho !");
                            trans.Rollback();
                            return;
                        }
                    }
                }
                // The order matters. The soft delete matches rows by sohd, loaixn and the ngayhd
                // and ngaylap dates, so running Insert first would mark the freshly written rows
                // as deleted too. With pStatus false, Delete reverses tamnhap from the lines read
                // back from the database, not from pDtChiTiet.
                Delete(false, pSoHD, pNgayHD, pNgayLap, pDtChiTiet, pKhoCP, pKhoCPCha, trans);
                Insert(false, pSTT, "", pIDDienBien, pSoHD, pSoHDX, pNgayHD, pNgayLap, pGioLap, pMaBN, pMaKH, pMaDT, pMaThe, pNoiTru,
                    pThanhTien, pLyDo, pDtChiTiet, pKhoCP, pKhoCPCha, pTraVeDieuTri, pThanhTienBHYT, pTraToa, pToaCon, pMaCon, pMaCLS, pIDChiDinh, trans);

                // The commit happens only after both steps succeed. Any exception rolls back both
                // the deletion and the insertion together.
                trans.Commit();
            }
            catch (Exception ex)
            {

                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Hàm thêm chứng từ
        /// </summary>
        /// <param name="pSTT">số thứ tự</param>
        /// <param name="pLoaiToa">Loại phiếu xuất : BenhNhan / BHYT</param>
        /// <param name="pSoHD">Số hồ đơn</param>
        /// <param name="pSoHDX">Số hồ đơn xuất</param>
        /// <param name="pNgayHD">Ngày hóa đơn</param>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaKH">Mã bệnh án</param>
        /// <param name="pMaDT">Mã đối tượng</param>
        /// <param name="pMaThe">Mã BHYT của bệnh nhân</param>
        /// <param name="pNoiTru">Nội trú</param>
        /// <param name="pThanhTien">Thành tiền</param>
        /// <param name="pLyDo">Lý do</param>
        /// <param name="pDtChiTiet">Datatable chứa chi tiết chứng từ</param>
        /// <param name="pKhoCP">Kho cấp phát</param>
        /// <param name="pKhoCPCha">Kho cấp phát cha</param>
        /// <param name="pTraVeDieuTri">Vật tư hay thuoc tra về điều trị</param>
        /// <param name="pThanhTienBHYT">Bhyt chi trả</param>
        /// <param name="pTraToa">Tính chất phiếu</param>
        /// <param name="pToaCon">Có phải toa con không?</param>
        /// <param name="pMaCon">Mã con (ngày sinh+giờ sinh)</param>
        public void Insert(String pSTT, String pLoaiToa, String pIDDienBien, String pSoHD, String pSoHDX, DateTime pNgayHD, DateTime pNgayLap, DateTime pGioLap,
            String pMaBN, String pMaKH, String pMaDT, String pMaThe, Decimal pNoiTru, Object pThanhTien, String pLyDo, DataTable pDtChiTiet, String pKhoCP,
            String pKhoCPCha, Decimal pTraVeDieuTri, Object pThanhTienBHYT, Object pTraToa, Decimal pToaCon, String pMaCon, String pMaCLS, String pIDChiDinh)
        {
            // Opens its own transaction around the private Insert. The commit happens only after
            // the header, all lines and all stock adjustments are written, and any exception
            // undoes all of them and is rethrown.
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                Insert(true, pSTT, pLoaiToa, pIDDienBien, pSoHD, pSoHDX, pNgayHD, pNgayLap, pGioLap, pMaBN, pMaKH, pMaDT, pMaThe, pNoiTru,
                    pThanhTien, pLyDo, pDtChiTiet, pKhoCP, pKhoCPCha, pTraVeDieuTri, pThanhTienBHYT, pTraToa, pToaCon, pMaCon, pMaCLS, pIDChiDinh, trans);

                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Writes the header and then the lines and stock changes inside the caller's pTrans. It
        /// never commits or rolls back, so the caller owns the outcome.
        /// </summary>
        private void Insert(bool pStatus, String pSTT, String pLoaiToa, String pIDDienBien, String pSoHD, String pSoHDX, DateTime pNgayHD, DateTime pNgayLap, DateTime pGioLap,
            String pMaBN, String pMaKH, String pMaDT, String pMaThe, Decimal pNoiTru, Object pThanhTien, String pLyDo, DataTable pDtChiTiet, String pKhoCP,
            String pKhoCPCha, Decimal pTraVeDieuTri, Object pThanhTienBHYT, Object pTraToa, Decimal pToaCon, String pMaCon, String pMaCLS, String pIDChiDinh, 
			NpgsqlTransaction pTrans)
        {
            String strSQL = "";
            try
            {
                // The header's khole is taken from the first detail row for the whole document. An
                // empty pDtChiTiet throws here before anything is written.
                String pKhoLe = pDtChiTiet.Rows[0]["khole"] != null ? pDtChiTiet.Rows[0]["khole"].ToString() : "";
                // The values must follow aField order exactly. madv gets strMadvCP, khochan gets
                // pKhoCPCha, ghichu gets pLyDo and loaixn gets strLoaiXN.
                Object[] obj = new Object[]
                      {
                          pIDDienBien,
                          pSoHD, pSoHDX, pNgayHD, pNgayLap, pGioLap, strLoaiXN, pMaBN, pMaKH, pMaDT, pMaThe, strMadvCP,
                          pNoiTru, pKhoCPCha, pKhoLe, pThanhTien, pLyDo, strTaiKhoan, strTenMay, strThangKT, strNamKT, pTraVeDieuTri, pThanhTienBHYT,
                           pTraToa, pToaCon, pMaCon, pMaCLS, pIDChiDinh
                      };
                ClsInsert(aField, aFieldType, clsTableName.T_chungtu, obj, pTrans);

                // Each line gets its own pshdxn row and one stock change. Rows with an empty mahh
                // and a foreign sohd are skipped, and so are rows marked trangthai 2.
                foreach (DataRow Dr in pDtChiTiet.Rows)
                {
                    String MaHH = Dr["mahh"] != null ? Dr["mahh"].ToString() : "";
                    String pSoHDTM = Dr["sohd"] != null ? Dr["sohd"].ToString() : "";
                    if (MaHH == "" && pSoHDTM != pSoHD)
                    {
                        continue;
                    }

                    String pTrangThai = Dr["trangthai"] != null ? Dr["trangthai"].ToString() : "";
                                     
                    if(pTrangThai != "2")
                    { 
                        // The "0" prefix lets an empty or DBNull value parse as 0. A negative
                        // value such as "-3" becomes "0-3", decimal.Parse throws FormatException,
                        // and the caller's transaction rolls back.
                        decimal soluong = decimal.Parse("0" + Dr["soluong"].ToString());
                        decimal giaxuat = decimal.Parse("0" + Dr["giaban"].ToString());
                        decimal thanhtien = decimal.Parse("0" + Dr["thanhtien"].ToString());
                        decimal thanhtienbhyt = decimal.Parse("0" + Dr["thanhtienbhyt"].ToString());
                        decimal giabhyt = decimal.Parse("0" + Dr["giabhyt"].ToString());
                        decimal giakc = decimal.Parse("0" + Dr["giakc"].ToString());
                        decimal pBHYT = decimal.Parse("0" + Dr["bhyt"].ToString());
                        String pKhole = Dr["khole"] != null ? Dr["khole"].ToString() : "";
                        // The value returned by GetHangHoaTraThuocThuocK for this lot, parsed with
                        // the same "0" prefix, is stored in the line's thuock column through its
                        // position in objCt.
                        decimal tonCuoi = decimal.Parse("0" + GetHangHoaTraThuocThuocK((Dr["mahh"] != null ? Dr["mahh"].ToString() : ""), pMaKH, decimal.Parse("0" + Dr["giavat"].ToString()),
                                      decimal.Parse("0" + Dr["giaban"].ToString()), (Dr["handung"] != null ? Dr["handung"].ToString() : ""), pKhoCP, pToaCon));
                        Object[] objCt = new Object[]
                          {
                              pIDDienBien,
                              pSoHD, pNgayHD, pNgayLap, pGioLap, strLoaiXN, pMaDT, pMaThe, pMaBN, pMaKH, pKhoCPCha, pKhole,
                              pNoiTru, strMadvCP, Dr["mahh"], Dr["giavat"], Dr["giaban"], Dr["solo"], Dr["handung"], Dr["visa"],
                              soluong, thanhtien, strTaiKhoan, strTenMay, strThangKT, strNamKT, pTraVeDieuTri,
                              giabhyt, thanhtienbhyt, giakc, pToaCon, pMaCon, strKyHieu, pBHYT, tonCuoi, Dr["sdnguonkhac"], Dr["sohdx"]    
                          };
                        ClsInsert(aFieldCT, aFieldTypeCT, clsTableName.T_pshdxn, objCt, pTrans);

                        // If KiemTraLoTonKho returns true for the lot, the line quantity is added
                        // to that pstonkho row's tamnhap. Otherwise a new pstonkho row is inserted
                        // holding the quantity in tamnhap and 0 in toncuoi.
                        if (KiemTraLoTonKho(strThangKT, strNamKT, (Dr["mahh"] != null ? Dr["mahh"].ToString() : ""), Dr["giavat"], Dr["giaban"], (Dr["handung"] != null ? Dr["handung"].ToString() : ""), pKhoCP))
                        {
                            // COALESCE treats a NULL tamnhap as 0 before adding. Only rows whose
                            // madv is empty or NULL are updated, and the quantity text is added as
                            // stored in the row, for example tamnhap 4 plus soluong 3 gives 7.
                            strSQL = "update " + clsTableName.T_pstonkho + " set tamnhap   = COALESCE(tamnhap,0) + " + Dr["soluong"].ToString() +
                            "   where khocp   = '" + pKhoCP + "' " +
                                  "   and thangkt = '" + strThangKT + "' " +
                                  "   and namkt   = '" + strNamKT + "' " +
                                  "   and mahh    = '" + Dr["mahh"].ToString() + "' " +
                                  "   and giavat  = " + Dr["giavat"].ToString() +
                                  "   and giaxuat =  " + Dr["giaban"].ToString() +
                                  "   and COALESCE(handung,'')='" + Dr["handung"].ToString() + "' " +
                     "   and COALESCE(madv,'') = '' ";

                            ClsUpdate(strSQL, pTrans);
                        }
                        else
                        {
                            // The new row takes mahh, giavat, giaban as giaxuat, handung, the
                            // quantity, khocp and the period from this line and context. solo and
                            // visa are left empty.
                            Object[] objTK = new Object[]{
                              Dr["mahh"], Dr["giavat"], Dr["giaban"], Dr["handung"], "", "", Dr["soluong"], 0,
                              pKhoCP, strThangKT, strNamKT, Dr["giabhyt"], Dr["giakc"]};
                            ClsInsert(aFieldTK, aFieldTypeTK, clsTableName.T_pstonkho, objTK, pTrans);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        // Lấy danh sách Toa TMO từ phân hệ CLS
        public DataTable TraTMO_CLS(String pMaBN, String pMaBA, String pMaDT)
        {
            // Lists each distinct macls, tencls and idchidinh of non-deleted chidinhcls rows for a
            // mabn, maba and madt whose dmcls entry has vattu 1. It returns an empty table when
            // nothing matches.
            DataTable dt = new DataTable();
            try
            {
                String strSQL = "";
                strSQL += " SELECT distinct ls.macls, cls.tencls, ls.idchidinh ";
                strSQL += " FROM current.chidinhcls ls, ";
                strSQL += " current.dmcls cls ";
                strSQL += " WHERE ls.macls = cls.macls ";
                strSQL += " and ls.mabn = '" + pMaBN + "' ";
                strSQL += " and ls.maba = '" + pMaBA + "' ";
                strSQL += " and ls.madt = '" + pMaDT + "'";
                strSQL += " and COALESCE(cls.vattu,0) = 1 ";
                strSQL += " and ls.xoa = 0 ";

                dt = GetTable("", strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Returns true when a capsoct row exists for this adapter's month, year, machine name and
        /// loaixn. The lookup runs inside pTrans, so it sees rows written earlier in the same
        /// transaction.
        /// </summary>
        public bool SelectCapsoCT(NpgsqlTransaction pTrans)
        {
            String strSQL = "select * from " + clsTableName.T_capsoct + " a " +
                    " where a.thangkt = '" + strThangKT + "' " +
                    "       and a.namkt     = '" + strNamKT + "' " +
                    "       and a.tenmay    = '" + strTenMay + "' " +
                    "       and a.loaixn    = '" + strLoaiXN + "'";
            Hashtable htbResult = GetOneRow(strSQL, pTrans);
            if (htbResult != null && htbResult.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>Hàm kiểm tra có được xóa dòng định trên lưới hay không</summary>
        /// <returns>Không : Trả về thông báo </returns>
        /// <returns>Có : Trả về  ""</returns>
        public String KiemTraXoa(string pMaKhoCP, DataTable pTable)
        {
            // Checks every row of pTable with KiemTraXoaThuocTra against pMaKhoCP and this period.
            // It returns "" when all rows pass or the table is empty, and otherwise returns one
            // message listing each failing item with its prices and handung.
            String Message = "", pHangHoa = ""; ;
            try
            {
                if (pTable.Rows.Count > 0)
                {
                    foreach (DataRow Dr in pTable.Rows)
                    {
                        // Numbers are parsed with the "0" prefix, so an empty value counts as 0.
                        // mahh, handung and tenhh are read with ToString directly, so a DBNull in
                        // them yields "".
                        if (!KiemTraXoaThuocTra(pMaKhoCP, Dr["mahh"].ToString(), Convert.ToDouble(("0" + Dr["giavat"].ToString())), Convert.ToDouble(("0" + Dr["giaban"].ToString())), Dr["handung"].ToString(), Convert.ToDouble(("0" + Dr["soluong"].ToString())), strThangKT, strNamKT))
                        {
                            pHangHoa += "[" + Dr["mahh"].ToString() + "] " + Dr["tenhh"].ToString() + " giá VAT " + Dr["giavat"].ToString() + " giá bán " + Dr["giaban"].ToString() + " hạn dùng " + Dr["handung"].ToString() + "\n";
                        }                        
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (pHangHoa == "")
                Message = "";
            else
                Message = "Những mặt hàng \n" + pHangHoa + "\n không đủ tồn kho để giảm !";
            return Message;
        }

        /// <summary>
        /// Returns true only when a pstonkho row for the lot key (khocp, mahh, giavat, giaxuat,
        /// handung) in the given period has tamnhap of at least pSoLuong. For example, tamnhap 4
        /// against soluong 5 returns false. A NULL tamnhap never satisfies the comparison, and an
        /// empty pHanDung matches a NULL handung.
        /// </summary>
        public Boolean KiemTraXoaThuocTra(string pKhoCP, string pMaHH, Double pGiaVAT, Double pGiaXuat, string pHanDung, Double pSoLuong, string pThangKT, string pNamKT)
        {
            Boolean pTonKho = false;
            try
            {
                string pSQL = " SELECT EXISTS(" +
                             " SELECT * FROM " + oTableName.tbl_c_pstonkho + " WHERE khocp =:khocp" +
                                   "  AND mahh=:mahh" +
                                   "  AND giavat=:giavat" +
                                   "  AND giaxuat=:giaxuat" +
                                   "  AND COALESCE(handung,'')=:handung" +
                                   "  AND tamnhap >= :nhap" +
                                   "  AND thangkt=:thangkt" +
                                   "  AND namkt=:namkt )";


                NpgsqlCommand cmd1 = new NpgsqlCommand(pSQL, bsConn);
                cmd1.Parameters.Add(new NpgsqlParameter("khocp", pKhoCP));
                cmd1.Parameters.Add(new NpgsqlParameter("mahh", pMaHH));
                cmd1.Parameters.Add(new NpgsqlParameter("giavat", pGiaVAT));
                cmd1.Parameters.Add(new NpgsqlParameter("giaxuat", pGiaXuat));
                cmd1.Parameters.Add(new NpgsqlParameter("handung", pHanDung));
                cmd1.Parameters.Add(new NpgsqlParameter("nhap", pSoLuong));
                cmd1.Parameters.Add(new NpgsqlParameter("thangkt", pThangKT));
                cmd1.Parameters.Add(new NpgsqlParameter("namkt", pNamKT));
                // EXISTS always yields exactly one boolean row, so ExecuteScalar never returns
                // null here.
                pTonKho = Convert.ToBoolean(cmd1.ExecuteScalar());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return pTonKho;
        }

        /// <summary>
        /// Deletes a document in its own transaction by running the private Delete with pStatus
        /// true. tamnhap is reduced from the caller's pDtChiTiet rows, not from what is stored.
        /// </summary>
        public void Delete(String pSoHD, DateTime pNgayHD, DateTime pNgayLap, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                Delete(true, pSoHD, pNgayHD, pNgayLap, pDtChiTiet, pKhoCP, pKhoCPCha, trans);

                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// pStatus decides where the quantities to reverse come from. false, the Update path, reads
        /// the stored lines back before deleting them, and true uses every row of pDtChiTiet after
        /// the soft delete. Either way, the header and lines are marked xoa 1 instead of being
        /// removed.
        /// </summary>
        private void Delete(bool pStatus, String pSoHD, DateTime pNgayHD, DateTime pNgayLap, DataTable pDtChiTiet, String pKhoCP, String pKhoCPCha,
            NpgsqlTransaction pTrans)
        {
            DataTable dtChiTiet;
            String strSQL = "", SQL = "";
            try
            {
                if (!pStatus)
                {
                    // Reads the lines as stored, so the reversal undoes exactly what was written
                    // earlier, even if the in-memory table has since been edited.
                    dtChiTiet = GetChungTuDetail(pSoHD);
                    foreach (DataRow Dr in dtChiTiet.Rows)
                    {
                        SQL = "";
                        SQL += " SELECT tamnhap FROM " + oTableName.tbl_c_pstonkho;
                        SQL += " WHERE khocp = '" + pKhoCP + "'";
                        SQL += "       and thangkt = '" + strThangKT + "'";
                        SQL += "       and namkt   = '" + strNamKT + "'";
                        SQL += "       and mahh    = '" + Dr["mahh"].ToString() + "'";
                        SQL += "       and giavat  = " + Dr["giavat"].ToString();
                        SQL += "       and giaxuat =  " + Dr["giaban"].ToString();
                        SQL += "       and COALESCE(handung,'') = '" + Dr["handung"].ToString() + "'";
                        SQL += "       and COALESCE(madv,'') = '' ";
                        SQL += "       and COALESCE(xoa, 0) = 0 ";
                        
                        NpgsqlCommand command = new NpgsqlCommand(SQL, bsConn);
                        Double pTonKho = Convert.ToDouble(command.ExecuteScalar());
                        Double pTamNhap = 0;
                        // Subtracts the smaller of tamnhap and the line quantity. For example,
                        // tamnhap 4 against soluong 6 subtracts 4 and leaves 0, so this step never
                        // drives tamnhap below zero.
                        if (pTonKho >= Convert.ToDouble(Dr["soluong"]))
                            pTamNhap = Convert.ToDouble(Dr["soluong"]);
                        else
                            pTamNhap = pTonKho;
                        
                        strSQL = " UPDATE " + clsTableName.T_pstonkho +
                                       " SET tamnhap = tamnhap - " + pTamNhap +
                                       " WHERE khocp   = '" + pKhoCP + "'" +
                                       "       and thangkt = '" + strThangKT + "'" +
                                       "       and namkt   = '" + strNamKT + "'" +
                                       "       and mahh    = '" + Dr["mahh"].ToString() + "'" +
                                       "       and giavat  = " + Dr["giavat"].ToString() +
                                       "       and giaxuat =  " + Dr["giaban"].ToString() +
                                       "       and COALESCE(handung,'') = '" + Dr["handung"].ToString() + "'" +
                                       "       and COALESCE(madv,'') = '' " + 
                                       "       and COALESCE(xoa, 0) = 0 ";
                        ClsUpdate(strSQL, pTrans);
                    }
                }

                // Soft-deletes the lines, setting ngayxoa, by sohd, loaixn and the calendar day of
                // ngayhd and ngaylap. Because the times of day are ignored, every line of that
                // sohd on those two days is affected.
                strSQL = " UPDATE " + clsTableName.T_pshdxn + " SET xoa = 1, ngayxoa = CURRENT_TIMESTAMP " +
                            " WHERE sohd = '" + pSoHD + "'" +
                            "        and   date_part('day',ngayhd)   = " + pNgayHD.Day +
                            "        and   date_part('month',ngayhd) = " + pNgayHD.Month +
                            "        and   date_part('year',ngayhd)  = " + pNgayHD.Year +
                            "        and   date_part('day',ngaylap)   = " + pNgayLap.Day +
                            "        and   date_part('month',ngaylap) = " + pNgayLap.Month +
                            "        and   date_part('year',ngaylap)  = " + pNgayLap.Year +
                            "        and   loaixn = '" + strLoaiXN + "'";
                ClsUpdate(strSQL, pTrans);

                // Soft-deletes the header with the same sohd, date-part and loaixn conditions as
                // the lines, so header and lines stay consistent.
                strSQL = " UPDATE " + clsTableName.T_chungtu + " SET xoa = 1, ngayxoa = CURRENT_TIMESTAMP "+
                            " WHERE sohd = '" + pSoHD + "'" +
                            "        and   date_part('day',ngayhd)   = " + pNgayHD.Day +
                            "        and   date_part('month',ngayhd) = " + pNgayHD.Month +
                            "        and   date_part('year',ngayhd)  = " + pNgayHD.Year +
                            "        and   date_part('day',ngaylap)   = " + pNgayLap.Day +
                            "        and   date_part('month',ngaylap) = " + pNgayLap.Month +
                            "        and   date_part('year',ngaylap)  = " + pNgayLap.Year +
                            "        and   loaixn = '" + strLoaiXN + "'";
                ClsUpdate(strSQL, pTrans);

                if (pStatus)
                {
                    // Every row of the caller's table is reversed, whatever its trangthai, with
                    // the same clamp to the current tamnhap as in the Update path.
                    foreach (DataRow Dr in pDtChiTiet.Rows)
                    {
                        SQL = "";
                        SQL += " SELECT tamnhap FROM " + oTableName.tbl_c_pstonkho;
                        SQL += " WHERE khocp = '" + pKhoCP + "'";
                        SQL += "       and thangkt = '" + strThangKT + "'";
                        SQL += "       and namkt   = '" + strNamKT + "'";
                        SQL += "       and mahh    = '" + Dr["mahh"].ToString() + "'";
                        SQL += "       and giavat  = " + Dr["giavat"].ToString();
                        SQL += "       and giaxuat =  " + Dr["giaban"].ToString();
                        SQL += "       and COALESCE(handung,'') = '" + Dr["handung"].ToString() + "'";
                        SQL += "       and COALESCE(madv,'') = '' ";
                        SQL += "       and COALESCE(xoa, 0) = 0 ";

                        NpgsqlCommand command = new NpgsqlCommand(SQL, bsConn);
                        Double pTonKho = Convert.ToDouble(command.ExecuteScalar());
                        Double pTamNhap = 0;
                        if (pTonKho >= Convert.ToDouble(Dr["soluong"]))
                            pTamNhap = Convert.ToDouble(Dr["soluong"]);
                        else
                            pTamNhap = pTonKho;

                        strSQL = "UPDATE " + clsTableName.T_pstonkho + 
                                    " SET tamnhap    = tamnhap - " + pTamNhap +
                                    " WHERE khocp    = '" + pKhoCP + "'" +
                                "       and thangkt = '" + strThangKT + "'" +
                                "       and namkt   = '" + strNamKT + "'" +
                                "       and mahh    = '" + Dr["mahh"].ToString() + "'" +
                                "       and giavat  = " + Dr["giavat"].ToString() +
                                "       and giaxuat =  " + Dr["giaban"].ToString() +
                                "       and COALESCE(handung,'') = '" + Dr["handung"].ToString() + "'";
                        ClsUpdate(strSQL, pTrans);
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
        }

        public void DeleteDetail(DateTime pNgayLV, String pSoHD, String pMaHH, Object pGiaVAT, Object pGiaXuat, String pHanDung,
                                   String pViSa, String pSoLo, Double pSoLuong, Object pTonKho, String pKhoCP)
        {
        }

        /// <summary>
        /// Delegates to GetOneRowH with the chungtu and dmdoituong join, the key column a.madt, the
        /// value pMaDT and the extra condition pDieuKien, and returns what that helper returns.
        /// </summary>
        public Hashtable GetDoiTuongCT(String pMaDT, String pDieuKien)
        {
            string strSQL = " select a.madt, d.tendt " +
                            " from " + clsTableName.T_chungtu + " a " +
                            " left join current.dmdoituong d on a.madt = d.madt ";
            return GetOneRowH(strSQL, "a.madt", pMaDT, pDieuKien);
        }

        /// <summary>
        /// Loads the header of source document pSoCT for a mabn and makh, joined to dmdoituong for
        /// tendt. It requires dain 1, the given toatutruc and kyhieu, and the toacon, macon and
        /// (when pTraTheoKhoa is "1") madv conditions.
        /// </summary>
        public Hashtable GetChungTuXuatTMO(String pMaBA, String pMaBN, String pSoCT, int pToaCon, String pMaCon,
                                    int pTuTruc, String pToaMo, String pMaDT, String pMaKhoCP, String pMaDV, string pTraTheoKhoa, String pMaCLS, String pIDChiDinh)
        {
            String strDKToaCon = "", strDKDV = "";
            if(pToaCon == 1)
            {
                strDKToaCon = " AND coalesce(macon,'') ='" + pMaCon + "'"; 
            }
            if (pTraTheoKhoa == "1")
            {
                strDKDV = " AND madv = '" + pMaDV + "'";
            }
            // toatutruc is compared without COALESCE, so a header with NULL toatutruc never
            // matches. giolap is returned as ngayhd, and GetOneRow returns a single row as a
            // Hashtable.
            String strSQL = " select sohd, makh, giolap as ngayhd, ngaylap, ct.madt, dt.tendt, ct.macls, ct.idchidinh \n" +
                            " from current.chungtu ct, current.dmdoituong dt \n" +
                            " where sohd = '" + pSoCT.Replace("'", "''") + "' \n" +
                            "       AND ct.madt = dt.madt \n" +
                            "       AND mabn = '" + pMaBN + "' \n" +
                            "       AND makh = '" + pMaBA + "' \n" +
                            "       AND COALESCE(toacon,0) = " + pToaCon.ToString() + strDKToaCon + strDKDV +
                            "      AND COALESCE(ct.xoa,0) = 0 \n" +
                            "       AND toatutruc = " + pTuTruc.ToString() + "\n" +
                            "      AND COALESCE(dain,0) = 1 \n" +
                            "       AND COALESCE(kyhieu,'') = '" + pToaMo + "' \n";
            return GetOneRow(strSQL);
        }

         public Hashtable getCheckCTTra(String pMaBA, String pMaBN, String pSoCT)
        {
            // Finds a non-deleted header whose sohdx is pSoCT for the same mabn and makh, which
            // tells the caller whether a document already refers to that source.
            String strSQL = " select sohd, makh, thanhtien \n" +
                            " from current.chungtu ct \n" +
                            " where sohdx = '" + pSoCT + "' \n" +
                            "       AND mabn = '" + pMaBN + "' \n" +
                            "       AND makh = '" + pMaBA + "' \n" +
                            "       AND COALESCE(xoa,0) = 0 ";
            return GetOneRow(strSQL);
        }

        /// <summary>
        /// Loads the 'xbb' lines of source document pSoCT with dain 1, the given toatutruc, kyhieu
        /// and toacon. trangthai and change start as '0', and bhyt, thuock and khole are coalesced
        /// so later conversions do not meet NULL.
        /// </summary>
        public DataTable GetChungTuXuatTMOChiTiet(String pMaBA, String pMaBN, String pSoCT, int pToaCon, String pMaCon,
                                    int pTuTruc, String pToaMo, String pMaKhoCP)
        {
            String strDK = "";
            if (pToaCon == 1)
            {
                strDK = " AND coalesce(macon,'') ='" + pMaCon + "'";
            }
            String strSQL = " SELECT a.stt, a.kyhieu,a.sohd,a.ngayhd, a.mahh, a.giavat, a.giaban, a.giabhyt, a.giakc, a.handung, a.visa, a.solo, a.cachuong, a.sdnguonkhac, \n" +
                    "    a.soluong, a.soluong as theodon , a.sang, a.trua, a.chieu, a.toi, a.thanhtien, a.tienvat, a.thanhtienbhyt, b.tenhh, b.dvt, a.cachuong, a.iddienbien, \n" +
                    "    cast(0 as varchar) as trangthai, cast(0 as varchar) as change, COALESCE(a.bhyt,0) as bhyt, coalesce(a.thuock,0) as thuock,coalesce(a.khole,'') as khole, a.soctvp \n" +
                        " FROM current.pshdxn a \n" +
                        "    LEFT OUTER JOIN current.dmthuoc b on a.mahh = b.mahh \n" +
                        " WHERE a.sohd ='" + pSoCT + "' \n" +
                        "  AND a.mabn ='" + pMaBN + "' \n" +
                        "   AND a.makh ='" + pMaBA + "' \n" +
                        "   AND a.xoa = 0 \n" +
                        "   AND COALESCE(dain,0) = 1 \n" +
                        "   AND COALESCE(toatutruc,0) = " + pTuTruc.ToString() + "\n" +
                        "  AND COALESCE(kyhieu,'') = '" + pToaMo + "' \n" +
                        "  AND COALESCE(a.toacon,0) = " + pToaCon.ToString() + strDK + "\n" +
                        "  AND a.loaixn = 'xbb' ";
           return GetTable("", strSQL);
        }

        /// <summary>
        /// Net quantity for one exact lot (mahh, giavat, giaban, handung) of a mabn, makh and madt.
        /// 'xbb' rows are added and both 'ttt' and 'tto' rows are subtracted, for example 10
        /// issued, 3 and 2 back gives 5.
        /// </summary>
        public Double GetTongXuatTruTraTMO(String pMaHH, Double pGiaVAT, Double pGiaXuat, string pHanDung,
                                      String pMaKH, String pMaBN, String pMaDT, int pToaCon, String pMaCon, int pTuTruc, String pToaMo)
        {
            String strDK = "";
            if (pToaCon == 1)
            {
                strDK = " AND macon ='" + pMaCon + "'";
            }
            String strSQL = " select (sum(case when loaixn='xbb' then soluong else 0.0 end) - sum(case when loaixn='ttt' or loaixn='tto' then soluong else 0.0 end)) as toncuoi\n" +
                        "  from " + oTableName.tbl_c_pshdxn + " where mahh  = '" + pMaHH.Replace("'", "") + "' \n" +
                        "       and giavat = " + pGiaVAT +
                        "       and giaban = " + pGiaXuat +
                        "       and COALESCE(handung, '') = '" + pHanDung.Replace("'", "''") + "' \n" +
                        "       and makh = '" + pMaKH.Replace("'", "''") + "' \n" +
                        "       and mabn = '" + pMaBN.Replace("'", "''") + "' \n" +
                        "       and madt = '" + pMaDT.Replace("'", "''") + "' \n" +
                        "       and (loaixn ='xbb' or loaixn ='ttt' or loaixn ='tto') \n" +
                        "       and noitru = 1 \n" +
                        "       and xoa = 0 \n" +
                        "       and COALESCE(toacon, 0) = " + pToaCon.ToString() + strDK + "\n" +
                        "       and COALESCE(kyhieu,'') = '" + pToaMo + "' \n" +
                        "       and COALESCE(toatutruc,0) = " + pTuTruc.ToString() + "\n" +
                        " group by mahh ";

            Object objResult = GetOneValue(strSQL, "toncuoi");
            // No matching rows yields no value, which counts as 0.
            return Convert.ToDouble(objResult != null && objResult.ToString() != "" ? objResult : 0);
        }

        //Hàm đưa thuốc TMO xuất or trả theo
        public Tuple<DataTable, DataTable> getThuocTMO_Xuat_Tra(string mabn, string makh, string khole, string madt, int itoacon, string macon, string theokhoa, string macls, string idchidinh)
        {
            DataTable dtXuat = new DataTable();
            DataTable dtTra = new DataTable();
            
            string strSQL = "", strSQL1 = "";
            try
            {
                strSQL = "";
                strSQL += " SELECT hd.mahh, hd.khole, hd.bhyt, b.tenhh, b.tenhc, b.hamluong, b.ghichu, b.dvt, hd.soctvp, ";
                // Because the first query selects only 'xbb' rows, its sohdx is always '' and its
                // tra column always NULL. In the second query, sohd is '' and xuat is NULL.
                strSQL += "       CASE WHEN hd.loaixn = 'xbb' THEN hd.sohd ELSE '' END sohd, ";
                strSQL += "       CASE WHEN hd.loaixn != 'xbb' THEN hd.sohdx ELSE '' END sohdx, ";
                strSQL += "       CASE WHEN hd.loaixn = 'xbb' THEN Sum(soluong)::numeric END AS xuat, ";
                strSQL += "       CASE WHEN hd.loaixn != 'xbb' THEN Sum(soluong)::numeric END AS tra ";
                strSQL += "     FROM CURRENT.pshdxn hd ";
                strSQL += "         LEFT OUTER JOIN CURRENT.dmthuoc b ON hd.mahh = b.mahh ";
                // The join to chungtu supplies macls and idchidinh. COALESCE makes lines without a
                // matching header match only when the passed macls and idchidinh are empty
                // strings.
                strSQL += "         LEFT OUTER JOIN CURRENT.chungtu ct ON hd.sohd = ct.sohd AND ct.loaixn = hd.loaixn AND COALESCE(ct.xoa,0) = 0 ";
                strSQL += "     WHERE hd.mabn = :mabn ";
                strSQL += "             AND hd.makh = :makh ";
                strSQL += "             AND hd.khole = :khole ";
                strSQL += "             AND hd.madt = :madt ";
                strSQL += "             AND COALESCE(hd.xoa,0) = 0 ";
                strSQL += "             AND COALESCE(hd.noitru,0) = 1 ";
                strSQL += "             AND COALESCE(hd.toatutruc,0) = 0 ";
                strSQL += "             AND COALESCE(hd.kyhieu,'') = 'TMO' ";
                strSQL += "             AND hd.loaixn = 'xbb' AND COALESCE(hd.dain,0) = 1 ";
                strSQL += "             AND COALESCE(ct.macls,'') = :macls ";
                strSQL += "             AND COALESCE(ct.idchidinh,'') = :idchidinh ";
                // itoacon, macon and theokhoa are appended directly after the toacon comparison.
                // macon and theokhoa must therefore be empty or complete SQL conditions that start
                // with AND, and they are not bound as parameters.
                strSQL += "       AND COALESCE(hd.toacon, 0) = " + itoacon + macon + theokhoa;
                strSQL += " GROUP BY  hd.mahh, hd.loaixn, hd.khole, hd.bhyt, hd.sohd, hd.sohdx, b.tenhh, b.tenhc, b.hamluong, b.ghichu, b.dvt, hd.soctvp ";
                strSQL += " ORDER BY hd.mahh";
                strSQL = strSQL ?? "";
                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.AddWithValue(":mabn", mabn);
                cmd.Parameters.AddWithValue(":makh", makh);
                cmd.Parameters.AddWithValue(":khole", khole);
                cmd.Parameters.AddWithValue(":madt", madt);
                cmd.Parameters.AddWithValue(":macls", macls);
                cmd.Parameters.AddWithValue(":idchidinh", idchidinh);
                NpgsqlDataAdapter da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                // Fill runs the command on the shared connection, and the result columns come from
                // the query's aliases.
                da.Fill(dtXuat);


                strSQL1 = "";
                strSQL1 += "SELECT hd.mahh, hd.khole, hd.bhyt, b.tenhh, b.tenhc, b.hamluong, b.ghichu, b.dvt, hd.soctvp, ";
                strSQL1 += "     CASE WHEN hd.loaixn = 'xbb' THEN hd.sohd ELSE '' END sohd, ";
                strSQL1 += "     CASE WHEN hd.loaixn != 'xbb' THEN hd.sohdx ELSE '' END sohdx, ";
                strSQL1 += "     CASE WHEN hd.loaixn = 'xbb' THEN Sum(soluong)::numeric END AS xuat, ";
                strSQL1 += "     CASE WHEN hd.loaixn != 'xbb' THEN Sum(soluong)::numeric END AS tra ";
                strSQL1 += "   FROM CURRENT.pshdxn hd ";
                strSQL1 += "       LEFT OUTER JOIN CURRENT.dmthuoc b ON hd.mahh = b.mahh ";
                strSQL1 += "       LEFT OUTER JOIN CURRENT.chungtu ct ON hd.sohd = ct.sohd AND ct.loaixn = hd.loaixn AND COALESCE(ct.xoa,0) = 0 ";
                strSQL1 += "   WHERE hd.mabn = :mabn ";
                strSQL1 += "           AND hd.makh = :makh ";
                strSQL1 += "           AND hd.khole = :khole ";
                strSQL1 += "           AND hd.madt = :madt ";
                strSQL1 += "           AND COALESCE(hd.xoa,0) = 0 ";
                strSQL1 += "           AND COALESCE(hd.noitru,0) = 1 ";
                strSQL1 += "           AND COALESCE(hd.toatutruc,0) = 0 ";
                strSQL1 += "           AND COALESCE(hd.kyhieu,'') = 'TMO' ";
                // Same query shape for the 'tto' lines. The dain condition is dropped, and each
                // line's sohdx in the result points back to its source document.
                strSQL1 += "           AND hd.loaixn = 'tto' ";
                strSQL1 += "           AND COALESCE(ct.macls,'') = :macls ";
                strSQL1 += "           AND COALESCE(ct.idchidinh,'') = :idchidinh ";
                strSQL1 += "     AND COALESCE(hd.toacon, 0) = " + itoacon + macon + theokhoa;
                strSQL1 += " GROUP BY  hd.mahh, hd.loaixn, hd.khole, hd.bhyt, hd.sohd, hd.sohdx, b.tenhh, b.tenhc, b.hamluong, b.ghichu, b.dvt, hd.soctvp ";
                strSQL1 += "ORDER BY hd.mahh";
                strSQL1 = strSQL1 ?? "";
                NpgsqlCommand cmd1 = new NpgsqlCommand(strSQL1, bsConn);
                cmd1.Parameters.AddWithValue(":mabn", mabn);
                cmd1.Parameters.AddWithValue(":makh", makh);
                cmd1.Parameters.AddWithValue(":khole", khole);
                cmd1.Parameters.AddWithValue(":madt", madt);
                cmd1.Parameters.AddWithValue(":macls", macls);
                cmd1.Parameters.AddWithValue(":idchidinh", idchidinh);
                NpgsqlDataAdapter da1 = new NpgsqlDataAdapter();
                da1.SelectCommand = cmd1;
                da1.Fill(dtTra);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Item1 is the 'xbb' table and Item2 is the 'tto' table.
            return new Tuple<DataTable, DataTable>(dtXuat, dtTra);
        }

        //Hảm đếm tổng số hàng còn lại (xuất)
         public Double GetTongTMOXuatTruTra_TheoSOHD(String pMaHH, String pMaKH, String pMaDT,
                                    int pToaCon, String pMaCon, String pKhoLe, int pNgayHD, String pThanhToan,string pMaDV, string pTraTheoKhoa, String pSoHDX, String pSoCT_Tra)
        {
            // pDK adds a macon condition when pToaCon is 1. pDK1 adds a madv condition when
            // pTraTheoKhoa is "1". pDK2 excludes the document pSoCT_Tra, so lines of the document
            // being edited do not count against itself.
            String pDK = "", pDK1="",pDK2="";
            if (pToaCon == 1)
            {
                pDK = " AND macon ='" + pMaCon + "'";
            }
            if (pTraTheoKhoa == "1")
            {
                pDK1 = " AND madv = '" + pMaDV + "'";
            }
            if (pSoCT_Tra != "")  pDK2 = " AND sohd != '" + pSoCT_Tra.Replace("'", "''") + "' ";

            // Net open quantity of item pMaHH on one source document. It takes the 'xbb' lines of
            // pSoHDX plus the negated 'tto' lines whose sohdx is pSoHDX, both with empty
            // thanhtoan. For example, 10 issued and 4 returned gives 10 + (-4) = 6, and SUM
            // ignores the NULL from a branch with no rows.
            String strSQL = "SELECT Sum(toncuoi) AS toncuoi" +
                                "  FROM   ( SELECT Sum(soluong) AS toncuoi" +
                                "           FROM   CURRENT.pshdxn" +
                                "           WHERE  mahh = '" + pMaHH.Replace("'", "") + "'" +
                                "                  AND makh = '" + pMaKH + "'" +
                                "                  AND madt = '" + pMaDT + "'" +
                                "                  AND khole = '" + pKhoLe + "'" +
                                "                  AND sohd = '" + pSoHDX.Replace("'", "''") + "'" +
                                "                  AND loaixn = 'xbb'" +
                                "                  AND toatutruc = 0" +
                                "                  AND dain = 1" +
                                "                  AND noitru = 1" +
                                "                  AND COALESCE(xoa,0) = 0" +
                                "                  AND COALESCE(toacon, 0) = " + pToaCon + pDK + pDK1 +
                                "                  AND COALESCE(kyhieu, '') = 'TMO'" +
                                "                  AND COALESCE(thanhtoan, '') = ''" +
                                "           UNION" +
                                "           SELECT Sum(-soluong) AS toncuoi" +
                                "           FROM   CURRENT.pshdxn" +
                                "           WHERE  mahh = '" + pMaHH.Replace("'", "") + "'" +
                                "                  AND makh = '" + pMaKH + "'" +
                                "                  AND madt = '" + pMaDT + "'" +
                                "                  AND khole = '" + pKhoLe + "'" +
                                "                  AND sohdx = '" + pSoHDX.Replace("'", "''") + "'" +pDK2 +
                                "                  AND loaixn = 'tto'" +
                                "                  AND noitru = 1" +
                                "                  AND COALESCE(xoa,0) = 0" +
                                "                  AND COALESCE(toacon, 0) = " + pToaCon + pDK + pDK1 +
                                "                  AND COALESCE(kyhieu, '') = 'TMO'" +
                                "                  AND COALESCE(thanhtoan, '') = '') AS tam";

            Object objResult = GetOneValue(strSQL, "toncuoi");

            // The same net quantity across all source documents of that item, makh, madt and
            // khole, without the madv condition. Its 'xbb' branch also has no thanhtoan filter.
            String strSQL1 = "SELECT Sum(toncuoi) AS toncuoi" +
                                "  FROM   ( SELECT Sum(soluong) AS toncuoi" +
                                "           FROM   CURRENT.pshdxn" +
                                "           WHERE  mahh = '" + pMaHH.Replace("'", "") + "'" +
                                "                  AND makh = '" + pMaKH + "'" +
                                "                  AND madt = '" + pMaDT + "'" +
                                "                  AND khole = '" + pKhoLe + "'" +
                                "                   AND loaixn = 'xbb'" +
                                "                  AND toatutruc = 0" +
                                "                  AND dain = 1" +
                                "                  AND noitru = 1" +
                                "                  AND xoa = 0" +
                                "                  AND COALESCE(toacon, 0) = " + pToaCon + pDK +
                                "                  AND COALESCE(kyhieu, '') = 'TMO'" +
                                "           UNION" +
                                "           SELECT Sum(-soluong) AS toncuoi" +
                                "           FROM   CURRENT.pshdxn" +
                                "           WHERE  mahh = '" + pMaHH.Replace("'", "") + "'" +
                                "                  AND makh = '" + pMaKH + "'" +
                                "                  AND madt = '" + pMaDT + "'" +
                                "                  AND khole = '" + pKhoLe + "'" + pDK2 +
                                "                  AND loaixn = 'tto'" +
                                "                  AND noitru = 1" +
                                "                  AND xoa = 0" +
                                "                  AND COALESCE(toacon, 0) = " + pToaCon + pDK +
                                "                  AND COALESCE(kyhieu, '') = 'TMO'" +
                                "                  AND COALESCE(thanhtoan, '') = '') AS tam";

            Object objResult2 = GetOneValue(strSQL1, "toncuoi");

            Double pTonCu = Convert.ToDouble(objResult != null && objResult.ToString() != "" ? objResult : 0);
            Double pTonTam = Convert.ToDouble(objResult2 != null && objResult2.ToString() != "" ? objResult2 : 0);

            // Returns the smaller total. For example, 6 left on the document and 4 left overall
            // gives 4, so the result never exceeds either limit.
            return pTonCu <= pTonTam ? pTonCu : pTonTam;
        }

        //Hàm hiển thị danh sách hàng theo hàng, hdbn, hdbh, đối tượng
        public DataTable GetHoangHoaTMODaXuat_TheoSOHD(String mahh, String mabn, String makh, String madt, String sohd)
        {
            // Per-lot net quantity of one item on one source document, with toacon 0 and kyhieu
            // 'TMO'. Its columns, including giaxuat and toncuoi, match what AddHangHoa reads from
            // pDtLoHH, plus visa and solo.
            DataTable dt = new DataTable();
            String strSQL = "";
            try
            {
                strSQL = "";
                strSQL += " SELECT a.mahh, ";
                strSQL += "       th.tenhh, ";
                strSQL += "       th.dvt, ";
                strSQL += "       giavat, ";
                strSQL += "       giaxuat, ";
                strSQL += "       giabhyt, ";
                strSQL += "       giakc, ";
                strSQL += "       handung, ";
                strSQL += "       khole, ";
                strSQL += "       bhyt, ";
                strSQL += "       visa, ";
                strSQL += "       solo, ";
                strSQL += "       sdnguonkhac, ";
                strSQL += "       Sum(soluong) AS toncuoi ";
                // The union adds the document's 'xbb' lines as positive quantities and the 'tto'
                // lines that point back to it through sohdx as negative ones. UNION drops rows
                // identical in every selected column, so two lines of the same lot, document and
                // quantity count once.
                strSQL += " FROM   (SELECT a.mahh, ";
                strSQL += "               a.giavat, ";
                strSQL += "               a.giaban                   AS giaxuat, ";
                strSQL += "               a.giabhyt, ";
                strSQL += "               a.giakc, ";
                strSQL += "               a.handung, ";
                strSQL += "               a.khole, ";
                strSQL += "               COALESCE(a.bhyt, 0)        AS bhyt, ";
                strSQL += "               COALESCE(a.sdnguonkhac, 0) AS sdnguonkhac, ";
                strSQL += "               a.visa, ";
                strSQL += "               a.solo, ";
                strSQL += "               a.sohd, ";
                strSQL += "               a.sohdx, ";
                strSQL += "               a.soluong ";
                strSQL += "        FROM   CURRENT.pshdxn a ";
                strSQL += "        WHERE  a.mahh = :mahh ";
                strSQL += "               AND a.mabn = :mabn ";
                strSQL += "               AND a.makh = :makh ";
                strSQL += "               AND a.madt = :madt ";
                strSQL += "               AND loaixn = 'xbb' ";
                strSQL += "               AND a.noitru = 1 ";
                strSQL += "               AND COALESCE(a.toatutruc, 0) = 0 ";
                strSQL += "               AND a.dain = 1 ";
                strSQL += "               AND a.sohd = :sohd ";
                strSQL += "               AND a.xoa = 0 ";
                strSQL += "               AND COALESCE(toacon, 0) = 0 ";
                strSQL += "               AND COALESCE(a.kyhieu, '') = 'TMO' ";
                strSQL += "        UNION ";
                strSQL += "        SELECT a.mahh, ";
                strSQL += "               a.giavat, ";
                strSQL += "               a.giaban                   AS giaxuat, ";
                strSQL += "               a.giabhyt, ";
                strSQL += "               a.giakc, ";
                strSQL += "               a.handung, ";
                strSQL += "               a.khole, ";
                strSQL += "               COALESCE(a.bhyt, 0)        AS bhyt, ";
                strSQL += "               COALESCE(a.sdnguonkhac, 0) AS sdnguonkhac, ";
                strSQL += "               a.visa, ";
                strSQL += "               a.solo, ";
                strSQL += "               a.sohd, ";
                strSQL += "               a.sohdx, ";
                // Negating the quantity lets the outer Sum produce what is still open per lot. For
                // example, 5 issued and 2 returned gives toncuoi 3.
                strSQL += "               -a.soluong ";
                strSQL += "        FROM   CURRENT.pshdxn a ";
                strSQL += "        WHERE  a.mahh = :mahh ";
                strSQL += "               AND a.mabn = :mabn ";
                strSQL += "               AND a.makh = :makh ";
                strSQL += "               AND a.madt = :madt ";
                strSQL += "               AND loaixn = 'tto' ";
                strSQL += "               AND a.sohdx = :sohd ";
                strSQL += "               AND a.noitru = 1 ";
                strSQL += "               AND COALESCE(a.toatutruc, 0) = 0 ";
                strSQL += "               AND a.xoa = 0 ";
                strSQL += "               AND COALESCE(toacon, 0) = 0 ";
                strSQL += "               AND COALESCE(a.kyhieu, '') = 'TMO') a ";
                strSQL += "       LEFT JOIN CURRENT.dmthuoc th ON a.mahh = th.mahh ";
                // Grouping by the lot fields merges lines from different documents into one lot
                // row. sohd and sohdx are not grouped, so they do not split the result.
                strSQL += " GROUP  BY a.mahh, ";
                strSQL += "          th.tenhh, ";
                strSQL += "          th.dvt, ";
                strSQL += "          giavat, ";
                strSQL += "          giaxuat, ";
                strSQL += "          giabhyt, ";
                strSQL += "          giakc, ";
                strSQL += "          handung, ";
                strSQL += "          khole, ";
                strSQL += "          bhyt, ";
                strSQL += "          visa, ";
                strSQL += "          solo, ";
                strSQL += "          sdnguonkhac ";
                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.AddWithValue(":mahh", mahh);
                cmd.Parameters.AddWithValue(":mabn", mabn);
                cmd.Parameters.AddWithValue(":makh", makh);
                cmd.Parameters.AddWithValue(":madt", madt);
                cmd.Parameters.AddWithValue(":sohd", sohd);
                NpgsqlDataAdapter da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }
    }
}
