using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using Npgsql;
using NpgsqlTypes;

namespace DataAccess.Adapter
{
    /// <summary>
    /// TraThuocTuTrucAdapter : Trả thuốc tủ trực
    /// </summary>
    public  class TraThuocTuTrucAdapter :PgFunctions
    {
        /// <summary>
        /// Number of decimal places kept when AddHangHoa rounds thanhtien and thanhtienbhyt, with
        /// midpoints rounded away from zero; for example 1.5 × 2.3335 = 3.50025 becomes 3.500.
        /// </summary>
        private const int iSle = 3;
        /// <summary>
        /// Holds a yyyyMM value as an integer, fixed once in the constructor, and used as an
        /// exclusive lower bound on (namkt||thangkt) in the balance queries so that only recent
        /// accounting months count.
        /// </summary>
        private int iThang03;// Tháng để tham chiếu trong phần trả thuốc (Xuất tủ trực - Tủ trực)
        /// <summary>
        /// Scratch date used by the constructor while it derives iThang03.
        /// </summary>
        private DateTime dtam;
        /// <summary>
        /// Instance used only for the tbl_c_pshdxn and tbl_c_pstonkho names; the other queries use
        /// the static clsTableName members such as T_chungtu and T_pshdxn instead.
        /// </summary>
        private readonly clsTableName oTableName = new clsTableName();

        /// <summary>
        /// Column names for a chungtu header, 34 entries, in the same order as the value array the
        /// decimal Insert overload builds; entry i pairs with aFieldType[i], so adding a column
        /// means adding a name, a type and a value at the same position in all three arrays.
        /// </summary>
        string[] aField = new string[] 
		{"iddienbien","sohd","sohdx","ngayhd","ngaylap","giolap","loaixn","mabn","makh","madt","mathe","madv",
		"noitru","khochan","khole","thanhtien","ghichu","taikhoan","tenmay","thangkt","namkt",
			"travedieutri","thanhtienbhyt", "tratoa","toacon","macon","tutruc", "toatutruc", "dain", "kyhieu","macls", "idchidinh","manv","toaxv"};

        /// <summary>
        /// Column names for a pshdxn detail line, 39 entries, matched index by index with
        /// aFieldTypeCT and with the obj2 array that the decimal Insert overload builds for each
        /// row.
        /// </summary>
        string[] aFieldCT = new string[]
		{"iddienbien","sohd","ngayhd","ngaylap","giolap","loaixn","madt","mathe","mabn","makh","khochan","khole",
			"noitru","madv","mahh","giavat","giaban","solo","handung","soluong","thanhtien",
			"taikhoan","tenmay","thangkt","namkt","travedieutri","giabhyt","thanhtienbhyt","giakc",
			"toacon","macon","tutruc","toatutruc", "dain", "kyhieu", "bhyt", "thuock", "sdnguonkhac","sohdx"};
        /// <summary>
        /// Columns of a capsoct numbering row, paired with aFieldTypeHD; the int Insert overload
        /// uses them when no numbering row exists yet for the month, year, record type and machine.
        /// </summary>
        string[] aFieldHD = new string[]
		{"thangkt","namkt","loaixn","tenmay","stt","maloai"};

        /// <summary>
        /// Columns of a new pstonkho stock row, paired with aFieldTypeTK; the decimal Insert
        /// overload supplies values in exactly this order, with nhap and toncuoi both set to the
        /// line quantity.
        /// </summary>
        string[] aFieldTK = new string[]
		{"nhap","toncuoi","madv","thangkt","namkt","mahh","giavat","giaxuat","handung","solo"};
        /// <summary>
        /// Types for aFieldTK in the same order; giavat and giaxuat are Numeric so the lot prices
        /// are stored as numbers and later matched by equality in the stock UPDATE statements.
        /// </summary>
        NpgsqlDbType[] aFieldTypeTK = new NpgsqlDbType[]
		{NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
			};
        /// <summary>
        /// Types for aField, one per header column; ngayhd and ngaylap are sent as Date while
        /// giolap keeps the full Timestamp, which is why Delete can match headers on day, month and
        /// year alone.
        /// </summary>
        NpgsqlDbType[] aFieldType = new NpgsqlDbType[]
		{NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Date,NpgsqlDbType.Date,NpgsqlDbType.Timestamp,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,
			 NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar,
			 NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric, 
			 NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric
        };
        /// <summary>
        /// Types for aFieldCT, one per detail column; the count must stay at 39 to keep names,
        /// types and values aligned.
        /// </summary>
        NpgsqlDbType[] aFieldTypeCT = new NpgsqlDbType[]
		{NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Date,NpgsqlDbType.Date,NpgsqlDbType.Timestamp,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,
			 NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
			 NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
			 NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric, NpgsqlDbType.Varchar,
			 NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,
			 NpgsqlDbType.Varchar
		};
        /// <summary>
        /// Types for aFieldHD; stt is Numeric while the other numbering keys are Varchar.
        /// </summary>
        NpgsqlDbType[] aFieldTypeHD = new NpgsqlDbType[]
		{NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar
			};

        /// <summary>
        /// Accounting month and year as strings from the constructor; they are written to thangkt
        /// and namkt, pick the pstonkho and capsoct rows that change, and are parsed to compute
        /// iThang03.
        /// </summary>
        private string strThang = "";
        private string strNam = "";
        /// <summary>
        /// Upper-cased host name of the local machine, set in the constructor; the machine name
        /// that is written to rows and used for numbering is strTenMay, not this value.
        /// </summary>
        private string sTenMayWin = "";
        private string sModule = "Treatment";
        private string strMaKhoa = "";
        private string strMaPhong = "";
        /// <summary>
        /// Machine name passed in by the caller; it keys the numbering in generatesohd and capsoct
        /// and is written to tenmay on every inserted row.
        /// </summary>
        private string strTenMay = "";
        /// <summary>
        /// Account written to taikhoan on inserted headers and lines.
        /// </summary>
        private string strTaiKhoan = "";
        /// <summary>
        /// Record type stamped on every header and line this class inserts, and the filter its
        /// reads and soft-deletes use to stay within return records.
        /// </summary>
        private string strLoaixn = "ttt";
        /// <summary>
        /// Passed to generatesohd as the numbering type and stored as maloai in capsoct rows.
        /// </summary>
        private string strLoaixnSTT = "3";
        private string strMaKhoCP = "";
        private string strMaKhoCPCha = "";
        /// <summary>
        /// Written into madv on inserted headers and lines.
        /// </summary>
        private string strMadvCP = "";
        /// <summary>
        /// Store code whose pstonkho rows Delete reverses; Update passes it on to Insert, and
        /// KiemTraXoa checks stock against it.
        /// </summary>
        private string strMaKhoTuTruc = "";

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pThang"></param>
        /// <param name="pNam"></param>
        /// <param name="pMaKhoa"></param>
        /// <param name="pMaPhong"></param>
        /// <param name="pTaiKhoan"></param>
        /// <param name="pTenMay"></param>
        /// <param name="pMaKhoCP"></param>
        /// <param name="pMaKhoCPCha"></param>
        /// <param name="pMaDVCP"></param>
        /// <param name="pMaTuTruc"></param>
        public TraThuocTuTrucAdapter(string pThang, string pNam, string pMaKhoa, string pMaPhong, string pTaiKhoan, string pTenMay, string pMaKhoCP, string pMaKhoCPCha, string pMaDVCP, string pMaTuTruc)
        {
            // Every transaction in this class begins on this shared connection; Npgsql allows one
            // open transaction per connection, so Insert, Delete and Update must not be called
            // while another transaction is open on it.
            bsConn = LibraryApp.ClsConnection.conn;

            strThang = pThang;
            strNam = pNam;
            strTenMay = pTenMay;
            strMaKhoa = pMaKhoa;
            strMaPhong = pMaPhong;
            strTaiKhoan = pTaiKhoan;
            strMaKhoCP = pMaKhoCP;
            strMaKhoCPCha = pMaKhoCPCha;
            strMadvCP = pMaDVCP;
            strMaKhoTuTruc = pMaTuTruc;

            // Convert.ToInt16 throws FormatException when the month or year text is not numeric,
            // and the DateTime constructor throws ArgumentOutOfRangeException for a month outside
            // 1 to 12, so a bad period fails construction.
            dtam = new DateTime(Convert.ToInt16(pNam), Convert.ToInt16(pThang), 1);
            // Stepping back 200 days from the first of the month lands roughly six to seven months
            // earlier; from day 1 of month 03 in year Y it reaches mid-August of year Y-1.
            dtam = dtam.AddDays(-200);
            // Joins the four-digit year with the zero-padded month, so the month 03 example above
            // gives the number (Y-1)08; this only lines up with the SQL comparison when thangkt is
            // also stored with two digits.
            iThang03 = Convert.ToInt32(dtam.Year.ToString().Trim() + dtam.Month.ToString().PadLeft(2, '0').Trim());

            // Captured for reference only; nothing in this class writes or filters on it.
            sTenMayWin = System.Net.Dns.GetHostName().ToUpper();
        }

        #region Functions
        /// <summary>
        /// Sinh số hóa đơn
        /// </summary>
        /// <returns>Số hóa đơn đã sinh</returns>
        public object GenerateSoHD()
        {
            // Gets the next document number from the database function generatesohd, prefixed with
            // strSchema, keyed by month, year, machine, record type and strLoaixnSTT; the result
            // is returned as an untyped object and any exception is rethrown unchanged.
            try
            {
                return GetOneValueStore(strSchema + "generatesohd",
                    new object[] { strThang, strNam, strTenMay, strLoaixn, strLoaixnSTT });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Lấy thông tin hàng hóa tủ trực
        /// </summary>
        /// <param name="pMaHH"></param>
        /// <param name="pMaKH"></param>
        /// <param name="pMaBN"></param>
        /// <param name="pMaDT"></param>
        /// <param name="pToaCon"></param>
        /// <param name="pMaCon"></param>
        /// <param name="pKyHieuTMO"></param>
        /// <param name="pMaTuTruc"></param>
        /// <returns></returns>
        public DataTable GetHoangHoaDaXuat(string pMaHH, string pMaKH, string pMaBN, string pMaDT, 
            int pToaCon, string pMaCon, string pKyHieuTMO, string pMaTuTruc)
        {
            // Lists the lots of one item that were issued ('xbb') to a patient from a given tutruc
            // store and not yet fully returned ('ttt'), with the remaining quantity in toncuoi;
            // only the SQL text is built inside the try block, and the query runs afterwards.
            string sWhereToaCon = "";
            string sSql = "";
            try
            {
                // A child record (pToaCon 1) is further narrowed to its own macon; otherwise only
                // toacon = 0 rows match through the COALESCE filter below.
                if (pToaCon == 1)
                {
                    sWhereToaCon = " AND macon ='" + pMaCon.Replace("'", "''") + "'";
                }

                // Neither grouping level includes solo, so lots that differ only by solo are
                // merged and solo comes back as an empty string.
                sSql += " SELECT mahh,tenhh,dvt, giavat, giaxuat, giabhyt, giakc, ";
                sSql += " handung, '' as solo,sdnguonkhac, kyhieu, khole, bhyt, ";
                sSql += " sum(xuat-tra) as toncuoi ";
                sSql += " FROM ( ";
                sSql += " SELECT a.mahh,b.tenhh,b.dvt, a.giavat,a.giaban as giaxuat, a.giabhyt, a.giakc, ";
                sSql += " a.handung, sdnguonkhac, a.kyhieu, a.khole, a.bhyt, ";
                // Issued and returned quantities are summed separately per lot in the inner query;
                // the outer query subtracts them.
                sSql += " sum(CASE WHEN a.loaixn = 'xbb' THEN a.soluong else 0 end) as xuat, ";
                sSql += " sum(CASE WHEN a.loaixn = 'ttt' THEN a.soluong else 0 end) as tra  ";
                sSql += " FROM current.pshdxn a  ";
                sSql += " left join current.dmthuoc b on a.mahh = b.mahh ";
                sSql += " where a.mahh = '" + pMaHH.Replace("'", "''") + "' ";
                sSql += " and a.makh = '" + pMaKH.Replace("'", "''") + "' ";
                sSql += " and a.mabn = '" + pMaBN.Replace("'", "''") + "' ";
                sSql += " and a.madt = '" + pMaDT.Replace("'", "''") + "'  ";
                sSql += " and ((loaixn = 'xbb') or loaixn = 'ttt') ";
                sSql += " and a.xoa = 0 ";
                // Rows whose toacon is null are treated as 0, so they count as non-child rows.
                sSql += " and COALESCE(toacon, 0) = " + pToaCon + sWhereToaCon;
                // Rows with a null kyhieu match only when pKyHieuTMO is empty, because of the
                // COALESCE.
                sSql += " and COALESCE(a.kyhieu,'') = '" + pKyHieuTMO.Replace("'", "''") + "' ";
                sSql += " and COALESCE(a.tutruc,'') = '" + pMaTuTruc.Replace("'", "''") + "' ";
                sSql += " group by a.mahh,b.tenhh,b.dvt, a.giavat,a.giaban, a.giabhyt, a.giakc, ";
                sSql += " a.handung, a.sdnguonkhac, a.kyhieu, a.khole, a.bhyt ";
                sSql += " ) as tam ";
                sSql += " group by mahh,tenhh,dvt, giavat, giaxuat, giabhyt, giakc, ";
                sSql += " handung, sdnguonkhac, kyhieu, khole, bhyt ";
                // Keeps only lots with something left; for example 10 issued and 10 returned gives
                // 0 and the lot is dropped.
                sSql += " having sum(xuat-tra) > 0 ";
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Runs the finished query through the inherited GetTable helper; an empty result means
            // nothing is left to return for this item.
            return GetTable("", sSql);
        }

        /// <summary>
        /// Lấy số hàng hóa đã xuất (chưa bị xóa) theo thuốc
        /// </summary>
        /// <param name="pMaHH"></param>
        /// <param name="pMaKH"></param>
        /// <param name="pMaDT"></param>
        /// <param name="pToaCon"></param>
        /// <param name="pMaCon"></param>
        /// <param name="pToaMo"></param>
        /// <returns></returns>
        public double GetTongXuatTruTra(string pMaHH, string pMaKH, string pMaDT, int pToaCon, string pMaCon, int pToaMo)
        {
            string sWhereToaCon = "";
            string sWhereToaMo = "";
            string sSql = "";
            object oVal;
            // pToaMo 1 restricts the sum to kyhieu 'TMO'; any other value restricts it to blank
            // kyhieu, so the two kinds are never summed together.
            if (pToaMo == 1)
            {
                sWhereToaMo = " AND COALESCE(kyhieu,'')='TMO'";
            }
            else
            {
                sWhereToaMo = " AND COALESCE(kyhieu,'')=''";
            }
            if (pToaCon == 1)
            {
                sWhereToaCon = " AND macon ='" + pMaCon + "'";
            }

            // Net issued quantity: 'xbb' lines that have toatutruc = 1 minus 'nkt' and 'ttt'
            // lines; for example 10 issued, 2 'nkt' and 3 'ttt' gives 5.
            sSql = " select (sum(case when loaixn='xbb' then soluong else 0.0 end) - sum(case when loaixn='nkt' or loaixn='ttt' then soluong else 0.0 end)) as toncuoi "
                + " from "+ oTableName.tbl_c_pshdxn 
                + " where mahh  = '" + pMaHH.Replace("'", "") + "' " 
                + "       and makh = '" + pMaKH + "' "
                + "       and madt = '" + pMaDT + "' "
                + "       and ((loaixn ='xbb' and toatutruc = 1) or loaixn ='nkt' or loaixn='ttt')  "
                + "       and COALESCE(noitru,0) = 1  "
                + "       and xoa = 0  "
                + "       and COALESCE(toacon, 0) = " + pToaCon + sWhereToaCon +sWhereToaMo
                + "       and ((namkt||thangkt)::numeric) > " + iThang03
                + " group by mahh ";
            oVal = GetOneValue(sSql, "toncuoi");

            // Concatenating with an empty string turns null and DBNull into "", which is read as
            // 0, so an item with no movements reports a balance of 0.
            return Convert.ToDouble(("" + oVal) == "" ? 0 : oVal);
        }


        /// <summary>
        /// Tính tổng số đã xuất trừ trả theo hạn dùng
        /// </summary>
        /// <param name="pMaHH"></param>
        /// <param name="pHanDung"></param>
        /// <param name="pMaKH"></param>
        /// <param name="pMaDT"></param>
        /// <param name="pToaCon"></param>
        /// <param name="pMaCon"></param>
        /// <param name="pToaMo"></param>
        /// <param name="pNgayHD"></param>
        /// <param name="pMaDV"></param>
        /// <param name="pTraTheoKhoa"></param>
        /// <returns></returns>
        public double GetTongXuatTruTraTT_Handung(string pMaHH, string pHanDung, string pMaKH, string pMaDT, 
            int pToaCon, string pMaCon, int pToaMo, int pNgayHD, string pMaDV, string pTraTheoKhoa)
        {
            // Computes the returnable balance of one item for a single handung, capped by both a
            // per-madv figure and an overall figure.
            string sWhereToaCon = "";
            string sWhereToaMo = "";
            string sWhereMaDV = "";
            string sSql = "";
            string sSql1 = "";
            object oVal;
            object oVal1;
            double dVal;
            double dVal1;

            if (pToaMo == 1)
            {
                sWhereToaMo = " AND COALESCE(kyhieu,'')='TMO'";
            }
            else
            {
                sWhereToaMo = " AND COALESCE(kyhieu,'')=''";
            }
            if (pToaCon == 1)
            {
                sWhereToaCon = " AND macon ='" + pMaCon + "'";
            }

            // With pTraTheoKhoa "1", the first query is narrowed to one madv; with any other value
            // both queries are identical and the result is simply the overall balance.
            if (pTraTheoKhoa == "1")
            {
                sWhereMaDV = " AND madv = '" + pMaDV + "'";
            }

            // The WHERE clause admits only 'xbb' lines with toatutruc = 1 and 'ttt' lines, so the
            // 'nkt' term in the subtraction always adds 0 here.
            sSql = " select (sum(case when loaixn='xbb' then soluong else 0.0 end) - sum(case when loaixn='nkt' or loaixn='ttt' then soluong else 0.0 end)) as toncuoi "
                + " from " + oTableName.tbl_c_pshdxn
                + " where mahh  = '" + pMaHH.Replace("'", "") + "' "
                + "       and makh = '" + pMaKH + "' "
                + "       and madt = '" + pMaDT + "' "
                + "       and ((loaixn ='xbb' and toatutruc = 1) or loaixn='ttt')  "
                + "       and COALESCE(noitru,0) = 1  "
                + "       and xoa = 0  "
                + "       and COALESCE(toacon, 0) = " + pToaCon + sWhereToaCon + sWhereToaMo + sWhereMaDV
                + "       and ((namkt||thangkt)::numeric) > " + iThang03
                + "       and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <=" + pNgayHD
                + "       and COALESCE(handung,'') = '" + pHanDung
                + "' group by mahh ";

            // Same query without the madv filter, giving the balance for every madv combined.
            sSql1 = " select (sum(case when loaixn='xbb' then soluong else 0.0 end) - sum(case when loaixn='nkt' or loaixn='ttt' then soluong else 0.0 end)) as toncuoi "
                + " from " + oTableName.tbl_c_pshdxn
                + " where mahh  = '" + pMaHH.Replace("'", "") + "' "
                + "       and makh = '" + pMaKH + "' "
                + "       and madt = '" + pMaDT + "' "
                + "       and ((loaixn ='xbb' and toatutruc = 1) or loaixn='ttt')  "
                + "       and COALESCE(noitru,0) = 1  "
                + "       and xoa = 0  "
                + "       and COALESCE(toacon, 0) = " + pToaCon + sWhereToaCon + sWhereToaMo
                + "       and ((namkt||thangkt)::numeric) > " + iThang03
                + "       and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <=" + pNgayHD
                + "       and COALESCE(handung,'') = '" + pHanDung
                + "' group by mahh ";

            // Two separate lookups; each null or DBNull result becomes 0 below.
            oVal = GetOneValue(sSql, "toncuoi");
            oVal1 = GetOneValue(sSql1, "toncuoi");

            dVal = Convert.ToDouble(("" + oVal) == "" ? 0 : oVal);
            dVal1 = Convert.ToDouble(("" + oVal1) == "" ? 0 : oVal1);

            // Returns the smaller figure, so one madv can never hand back more than exists
            // overall; for example 4 for the madv and 6 overall gives 4.
            return dVal <= dVal1 ? dVal : dVal1;
        }
        /// <summary>
        /// Kiểm tra tồn tủ trực tại kho
        /// </summary>
        /// <param name="pMaTuTruc"></param>
        /// <param name="pMaHH"></param>
        /// <param name="pMaKH"></param>
        /// <param name="pMaDT"></param>
        /// <param name="pToaCon"></param>
        /// <param name="pMaCon"></param>
        /// <param name="pToaMo"></param>
        /// <param name="pNgayHD"></param>
        /// <param name="pMaDV"></param>
        /// <param name="pTraTheoKhoa"></param>
        /// <returns></returns>
        public double GetTongXuatTruTraTT(string pMaTuTruc, string pMaHH, string pMaKH, string pMaDT,
            int pToaCon, string pMaCon, int pToaMo, int pNgayHD, string pMaDV, string pTraTheoKhoa)
        {
            // Like GetTongXuatTruTraTT_Handung, but for a named tutruc store and across every
            // handung of the item.
            string sWhereToaCon = "";
            string sWhereToaMo = "";
            string sWhereMaDV = "";
            string sSql = "";
            string sSql1 = "";
            object oVal;
            object oVal1;
            double dVal;
            double dVal1;

            // TMO versus blank kyhieu, exactly as in the other balance methods.
            if (pToaMo == 1)
            {
                sWhereToaMo = " AND COALESCE(kyhieu,'')='TMO'";
            }
            else
            {
                sWhereToaMo = " AND COALESCE(kyhieu,'')=''";
            }
            if (pToaCon == 1)
            {
                sWhereToaCon = " AND macon ='" + pMaCon + "'";
            }

            // Adds the madv filter to the first query only when pTraTheoKhoa is "1".
            if (pTraTheoKhoa == "1")
            {
                sWhereMaDV = " AND madv = '" + pMaDV + "'";
            }

            // Accepts 'xbb' lines with toatutruc 1 or 2, unlike GetTongXuatTruTra, and requires
            // the line's tutruc to equal pMaTuTruc, with null treated as empty.
            sSql = " select (sum(case when loaixn='xbb' then soluong else 0.0 end) - sum(case when loaixn='nkt' or loaixn='ttt' then soluong else 0.0 end)) as toncuoi "
                + " from  " + oTableName.tbl_c_pshdxn
                + " where mahh  = '" + pMaHH.Replace("'", "") + "' "
                + "       and makh = '" + pMaKH + "' "
                + "       and madt = '" + pMaDT + "' "
                + "       and ((loaixn ='xbb' and toatutruc IN (1,2)) or loaixn='ttt')  "
                + "       and COALESCE(noitru,0) = 1  "
                + "       and COALESCE(tutruc,'') = '" + pMaTuTruc + "'"
                + "       and xoa = 0  "
                + "       and COALESCE(toacon, 0) = " + pToaCon + sWhereToaCon + sWhereToaMo + sWhereMaDV
                + "       and ((namkt||thangkt)::numeric) > " + iThang03
                + "       and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <=" + pNgayHD
                + " group by mahh ";

            // Overall variant without the madv filter; both queries group by the single mahh, so
            // each yields at most one row.
            sSql1 = " select (sum(case when loaixn='xbb' then soluong else 0.0 end) - sum(case when loaixn='nkt' or loaixn='ttt' then soluong else 0.0 end)) as toncuoi "
                + " from " + oTableName.tbl_c_pshdxn
                + " where mahh  = '" + pMaHH.Replace("'", "") + "' "
                + "       and makh = '" + pMaKH + "' "
                + "       and madt = '" + pMaDT + "' "
                + "       and ((loaixn ='xbb' and toatutruc IN (1,2)) or loaixn='ttt')  "
                + "       and COALESCE(noitru,0) = 1  "
                + "       and COALESCE(tutruc,'') = '" + pMaTuTruc + "'"
                + "       and xoa = 0  "
                + "       and COALESCE(toacon, 0) = " + pToaCon + sWhereToaCon + sWhereToaMo
                + "       and ((namkt||thangkt)::numeric) > " + iThang03
                + "       and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <=" + pNgayHD
                + " group by mahh ";
            oVal = GetOneValue(sSql, "toncuoi");
            oVal1 = GetOneValue(sSql1, "toncuoi");

            dVal = Convert.ToDouble(("" + oVal) == "" ? 0 : oVal);
            dVal1 = Convert.ToDouble(("" + oVal1) == "" ? 0 : oVal1);

            // Returns the smaller of the per-madv and the overall balance; for example 5 and 3
            // gives 3.
            return dVal <= dVal1 ? dVal : dVal1;
        }
        #endregion

        #region AddHangHoa

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pSuaHang"></param>
        /// <param name="pStatus"></param>
        /// <param name="pNgayLV"></param>
        /// <param name="pSoHD"></param>
        /// <param name="pMakh"></param>
        /// <param name="pMaHangUpdate"></param>
        /// <param name="pMaHang"></param>
        /// <param name="pSoLuong"></param>
        /// <param name="pDtLoHH"></param>
        /// <param name="pDtChiTiet"></param>
        /// <param name="pKhoCP"></param>
        /// <param name="pKhoCPCha"></param>
        /// <param name="pSoHDX"></param>
        /// <param name="pSoCTVP"></param>
        public void AddHangHoa(bool pSuaHang, string pStatus, DateTime pNgayLV, string pSoHD, string pMakh, 
            string pMaHangUpdate, string pMaHang, double pSoLuong, DataTable pDtLoHH, DataTable pDtChiTiet, 
            string pKhoCP, string pKhoCPCha, string pSoHDX, string pSoCTVP)
        {
            NpgsqlTransaction bTrans = null;
            try
            {
                // Edit path: every earlier active line of pMaHangUpdate is retired, whatever its
                // lot, and the requested quantity is laid out again from scratch across the lots.
                if (pSuaHang)
                {
                    double dSoLuongMax = 0;
                    double dThanhTienMax = 0;
                    foreach (DataRow dr in pDtChiTiet.Rows)
                    {
                        string sTrangThai = "" + dr["trangthai"];
                        string sMaHH = "" + dr["mahh"];
                        double dGiaVAT = Convert.ToDouble(dr["giavat"]);
                        double dGiaBan = Convert.ToDouble(dr["giaban"]);
                        string sHanDung = "" + dr["handung"];
                        double sSoLuong = -Convert.ToDouble(dr["soluong"]);
                        if (sTrangThai != "2" && sMaHH == pMaHangUpdate)
                        {
                            // Status "2" marks the row as replaced; Insert skips rows with this
                            // status, so they are never written.
                            dr["trangthai"] = 2;
                        }
                    }
                    // Lots are consumed in the order they appear in pDtLoHH, so the first lot is
                    // drained before the next one is touched.
                    foreach (DataRow dr in pDtLoHH.Rows)
                    {
                        // toncuoi is the quantity still returnable on this lot, as produced by the
                        // lot queries above.
                        double dSoLuongLoTonKho = Convert.ToDouble(dr["toncuoi"]);
                        DataRow drChiTiet = pDtChiTiet.NewRow();
                        drChiTiet["mahh"] = dr["mahh"];
                        drChiTiet["tenhh"] = dr["tenhh"];
                        drChiTiet["dvt"] = dr["dvt"];
                        drChiTiet["giavat"] = dr["giavat"];
                        drChiTiet["giaban"] = dr["giaxuat"];
                        drChiTiet["giabhyt"] = dr["giabhyt"];
                        drChiTiet["giakc"] = dr["giakc"];
                        drChiTiet["handung"] = dr["handung"];
                        drChiTiet["kyhieu"] = dr["kyhieu"];
                        drChiTiet["solo"] = dr["solo"];
                        drChiTiet["khole"] = dr["khole"];
                        drChiTiet["sdnguonkhac"] = dr["sdnguonkhac"];
                        // trangthai 1 and change 1 flag the row as newly added; the
                        // GetChungTuDetail queries start their rows with '0' in both columns.
                        drChiTiet["trangthai"] = 1;
                        drChiTiet["change"] = 1;
                        // Every new row carries the caller's sohdx and soctvp, which ties it to
                        // the issuing document.
                        drChiTiet["sohdx"] = pSoHDX;
                        drChiTiet["soctvp"] = pSoCTVP;
                        drChiTiet["bhyt"] = dr["bhyt"];
                        // soluonglo>soluong yc
                        if (dSoLuongLoTonKho >= pSoLuong)
                        {
                            // The lot covers what is still requested, so all of it is placed here
                            // and the request drops to 0; for example a request of 5 against a lot
                            // with 8 gives one row of 5.
                            drChiTiet["soluong"] = pSoLuong;

                            // Prefixing "0" turns a null price into "0" and leaves a plain number
                            // such as 12.5 unchanged as "012.5"; the amount is quantity × price
                            // rounded to iSle places.
                            double dThanhTien = Math.Round(pSoLuong * Convert.ToDouble("0" + dr["giaxuat"]), iSle, MidpointRounding.AwayFromZero);
                            double dThanhTienBHYT = Math.Round(pSoLuong * Convert.ToDouble("0" + dr["giabhyt"]), iSle, MidpointRounding.AwayFromZero);
                            drChiTiet["thanhtien"] = dThanhTien;
                            drChiTiet["thanhtienbhyt"] = dThanhTienBHYT;

                            dSoLuongMax = pSoLuong;
                            pSoLuong = 0;
                        }
                        else
                        {
                            // The lot holds less than requested, so the whole lot is taken and the
                            // rest carries over; for example a request of 5 against lots of 3 and
                            // 4 gives rows of 3 and 2.
                            drChiTiet["soluong"] = dSoLuongLoTonKho;
                            double dThanhTien = Math.Round(dSoLuongLoTonKho * Convert.ToDouble("0" + dr["giaxuat"]), iSle, MidpointRounding.AwayFromZero);
                            double dThanhTienBHYT = Math.Round(dSoLuongLoTonKho * Convert.ToDouble("0" + dr["giabhyt"]), iSle, MidpointRounding.AwayFromZero);
                            drChiTiet["thanhtien"] = dThanhTien;
                            drChiTiet["thanhtienbhyt"] = dThanhTienBHYT;
                            dSoLuongMax = dSoLuongLoTonKho;
                            pSoLuong = pSoLuong - dSoLuongLoTonKho;
                        }
                        pDtChiTiet.Rows.Add(drChiTiet);
                        // AcceptChanges leaves every row Unchanged, so row state does not tell new
                        // rows from old ones; trangthai and change carry that information instead.
                        pDtChiTiet.AcceptChanges();
                        // Stops once the request is met; when the lots run out first, the loop
                        // ends and the remainder is simply not placed.
                        if (pSoLuong == 0)
                            break;
                    }
                }
                else
                {
                    // Add path: quantities already sitting on the same lots are folded into the
                    // new request, so each lot ends up with a single active row.
                    double dSoLuongCu = 0;
                    double dSoLuongMax = 0;
                    double dThanhTienMax = 0;

                    dSoLuongCu = 0;
                    foreach (DataRow dr in pDtLoHH.Rows)
                    {
                        string sMaHH = "" + dr["mahh"];
                        double dGiaVAT = Convert.ToDouble(dr["giavat"]);
                        double dGiaBan = Convert.ToDouble(dr["giaxuat"]);
                        string sHanDung = "" + dr["handung"];
                        string sSolo = "" + dr["solo"];
                        string sKyHieu = "" + dr["kyhieu"];
                        double dSoLuongLoTonKho = Convert.ToDouble(dr["toncuoi"]);
                        string sSoHDX = pSoHDX;
                        // Only an active row that matches the lot on mahh, giavat, giaban,
                        // handung, solo, kyhieu and sohdx is merged; prices are compared with
                        // exact double equality.
                        foreach (DataRow dr2 in pDtChiTiet.Rows)
                        {
                            string sMaHH2 = "" + dr2["mahh"];
                            double dGiaVAT2 = Convert.ToDouble(dr2["giavat"]);
                            double dGiaBan2 = Convert.ToDouble(dr2["giaban"]);
                            double sSoLuong = -Convert.ToDouble(dr2["soluong"]);
                            string sHanDung2 = "" + dr2["handung"];
                            string sSolo2 = "" + dr2["solo"];
                            string sKyHieu2 = "" + dr2["kyhieu"];
                            string sTrangThai = "" + dr2["trangthai"];
                            string sSoHDX2 = "" + dr2["sohdx"];
                            if (sTrangThai != "2" && sMaHH == sMaHH2 && dGiaVAT == dGiaVAT2 && dGiaBan == dGiaBan2 &&
                                sHanDung == sHanDung2 && sSolo == sSolo2 && sKyHieu == sKyHieu2 && sSoHDX == sSoHDX2)
                            {
                                // Collects the old quantity and retires the row; for example 2
                                // already on the lot plus a new request of 3 becomes a single row
                                // of 5 after the split below.
                                dSoLuongCu += Convert.ToDouble(dr2["soluong"]);
                                dr2["trangthai"] = 2;
                            }
                        }
                    }
                    DataTable dtLoHHView = pDtLoHH;
                    // The merged request is the new quantity plus everything that was retired
                    // above.
                    pSoLuong = pSoLuong + dSoLuongCu;
                    foreach (DataRow dr in dtLoHHView.Rows)
                    {
                        double dSoLuong = Convert.ToDouble(dr["toncuoi"]);

                        // Lots with nothing left to return are skipped in this path, which covers
                        // zero balances from GetHoangHoaDaXuat_THEO_SOHD.
                        if (dSoLuong > 0)
                        {
                            DataRow drChiTiet = pDtChiTiet.NewRow();
                            drChiTiet["mahh"] = dr["mahh"];
                            drChiTiet["tenhh"] = dr["tenhh"];
                            drChiTiet["dvt"] = dr["dvt"];
                            drChiTiet["giavat"] = dr["giavat"];
                            drChiTiet["giaban"] = dr["giaxuat"];
                            drChiTiet["giabhyt"] = dr["giabhyt"];
                            drChiTiet["giakc"] = dr["giakc"];
                            drChiTiet["handung"] = dr["handung"];
                            drChiTiet["solo"] = dr["solo"];
                            drChiTiet["kyhieu"] = dr["kyhieu"];
                            drChiTiet["khole"] = dr["khole"];
                            drChiTiet["bhyt"] = dr["bhyt"];
                            drChiTiet["sdnguonkhac"] = dr["sdnguonkhac"];
                            drChiTiet["trangthai"] = 1;
                            drChiTiet["change"] = 1;
                            drChiTiet["sohdx"] = pSoHDX;
                            drChiTiet["soctvp"] = pSoCTVP;
                            // Same split rule as the edit path: fill from the current lot, then
                            // carry the remainder to the next one.
                            if (dSoLuong >= pSoLuong)
                            {
                                drChiTiet["soluong"] = pSoLuong;
                                double dThanhTien = Math.Round(pSoLuong * Convert.ToDouble("0" + dr["giaxuat"]), iSle, MidpointRounding.AwayFromZero);
                                double dThanhTienBHYT = Math.Round(pSoLuong * Convert.ToDouble("0" + dr["giabhyt"]), iSle, MidpointRounding.AwayFromZero);
                                drChiTiet["thanhtien"] = dThanhTien;
                                drChiTiet["thanhtienbhyt"] = dThanhTienBHYT;
                                dSoLuongMax = pSoLuong;
                                pSoLuong = 0;
                            }
                            else
                            {
                                drChiTiet["soluong"] = dSoLuong;
                                double dThanhTien = Math.Round(dSoLuong * Convert.ToDouble("0" + dr["giaxuat"]), iSle, MidpointRounding.AwayFromZero);
                                double dThanhTienBHYT = Math.Round(dSoLuong * Convert.ToDouble("0" + dr["giabhyt"]), iSle, MidpointRounding.AwayFromZero);
                                drChiTiet["thanhtien"] = dThanhTien;
                                drChiTiet["thanhtienbhyt"] = dThanhTienBHYT;
                                dSoLuongMax = dSoLuong;
                                pSoLuong = pSoLuong - dSoLuong;
                            }
                            pDtChiTiet.Rows.Add(drChiTiet);
                            pDtChiTiet.AcceptChanges();
                        }
                        // Leaves the loop as soon as the whole merged request has been placed.
                        if (pSoLuong == 0)
                            break;
                    }
                }
            }
            catch (Exception exx)
            {
                if (bTrans != null)
                    bTrans.Rollback();
                // Errors are shown through MsgBoxAdv and not rethrown, so the caller gets no
                // exception and pDtChiTiet may already hold part of the changes.
                MsgBoxAdv.Error("Lỗi thêm thuốc, VTTH.", exx);
            }
        }

        #endregion

        #region GetDsChungTu
        /// <summary>
        /// Lấy chứng từ chi tiết
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <param name="pMaBA"></param>
        /// <param name="pToaCon"></param>
        /// <param name="pMaCon"></param>
        /// <returns>DataTable</returns>
        public DataTable GetChungTuDetail(string pSoHD, string pMaBA, int pToaCon, string pMaCon)
        {
            string sWhere = "";

            // For a child record the lines are also filtered to its macon.
            if (pToaCon == 1)
                sWhere = " AND macon = '" + pMaCon.Replace("'", "''") + "'";

            string sSql = "";
            // With a document number, returns the lines of that one document for the given makh;
            // with an empty number, returns every active 'ttt' line for that makh across
            // documents.
            if (pSoHD != "")
            {
                // trangthai and change start as the text '0', and AddHangHoa compares trangthai as
                // a string with "2"; theodon copies soluong as a starting value.
                sSql = " select a.madt, a.sohd, a.mahh, a.giavat, a.giaban, a.giabhyt, a.giakc, a.handung, a.kyhieu, a.solo, a.soluong, a.soluong as theodon, a.thanhtien, a.thanhtienbhyt, b.tenhh, b.dvt, "
                    + "            a.iddienbien, a.sdnguonkhac, cast(0 as varchar) as trangthai,cast(0 as varchar) as change, a.khole, a.bhyt, a.sohdx, COALESCE(a.soctvp,'') as soctvp"
                    + "  from " + clsTableName.T_pshdxn + " a "
                    + "  left outer join current.dmthuoc b on a.mahh = b.mahh "
                    + "  where a.sohd ='" + pSoHD.Replace("'", "''") + "'"
                    + "      and a.makh ='" + pMaBA.Replace("'", "''") + "'"
                    + "      and a.xoa = 0 "
                    + "      and coalesce(toacon, 0) = " + pToaCon + sWhere
                    + "      and a.loaixn = '" + strLoaixn + "'";
            }
            else
            {
                // Variant without a document number; it also returns cachuong.
                sSql = " select a.madt, a.sohd, a.mahh,b.tenhh, b.dvt, a.giavat, a.giaban, a.giabhyt, a.giakc, a.handung, a.kyhieu, a.solo, a.soluong, a.soluong as theodon, a.thanhtien, a.thanhtienbhyt, a.cachuong,"
                    + "           a.iddienbien, a.sdnguonkhac, cast(0 as varchar) as trangthai, cast(0 as varchar) as change, a.khole, a.bhyt, a.sohdx, COALESCE(a.soctvp,'') as soctvp"
                    + " from " + clsTableName.T_pshdxn + " a "
                    + " left outer join current.dmthuoc b on a.mahh = b.mahh "
                    + "    where a.xoa = 0 "
                    + "      and a.makh ='" + pMaBA.Replace("'", "''") + "'"
                    + "      and coalesce(toacon, 0) = " + pToaCon + sWhere
                    + "      and a.loaixn = '" + strLoaixn + "'";
            }
            // An empty table means no active return lines match.
            return GetTable("", sSql);
        }
        /// <summary>
        /// Lay danh dach chung tu
        /// </summary>
        /// <param name="pMaBA">Maba</param>
        /// <param name="pMaBN">Mabn</param>
        /// <param name="pToaCon"></param>
        /// <param name="pMaCon"></param>
        /// <returns>Datatable</returns>
        public DataTable GetDsChungTu(string pMaBN, string pMaBA, int pToaCon, string pMaCon)
        {
            string sWhere = "";
            // A child record is narrowed to its macon; otherwise only toacon 0 or null headers are
            // listed.
            if (pToaCon == 1)
                sWhere = " AND macon ='" + pMaCon.Replace("'", "''") + "'";

            // Lists the return headers of one patient and makh, with names from dmnhanvien,
            // dmbenhnhan and dmdoituong through left joins; in PostgreSQL, || with a null holot or
            // ten makes hotennv null.
            string sSql =
                " select a.madt, d.tendt, a.sohd,a.giolap as ngayhd, a.ngaylap, a.manv, a.mabn, a.ghichu, a.ngayuong, a.thanhtien, a.thanhtienbhyt, b.holot || ' ' || b.ten as hotennv, "
                + "              a.iddienbien, c.holot, c.ten, a.maicd, a.kqcdoan as tenviet , "
                + "              taikham, chedoan, sinhhoat, coalesce(a.dain,0) as dain, "
                + "              a.khochan, a.khole, a.madv, a.taikhoan, a.sohdx, a.tratoa, "
                + "              a.kyhieu, a.macls, a.idchidinh, a.tutruc, CASE WHEN COALESCE(a.toaxv,0) = 1 THEN True ELSE False END AS toaxv"
                + " from " + clsTableName.T_chungtu + " a "
                + " left join current.dmnhanvien b on a.manv = b.manv "
                + " left join current.dmbenhnhan c on a.mabn = c.mabn"
                + " left join current.dmdoituong d on a.madt = d.madt "
                + " where a.xoa = 0 "
                + "    and a.loaixn = '" + strLoaixn + "'"
                + "    and a.mabn = '" + pMaBN.Replace("'", "''") + "'"
                + "    and a.makh = '" + pMaBA.Replace("'", "''") + "'"
                + "    and coalesce(toacon,0) = " + pToaCon + sWhere;
            // Rows come back in whatever order the database returns, since the query has no ORDER
            // BY.
            DataTable dt = GetTable("", sSql);
            return dt;
        }
        #endregion

        #region Insert
        /// <summary>
        /// Thêm chứng từ trả thuốc tủ trực
        /// </summary>
        public void Insert(string pSTT, int pLoaiToa, string pIDDienBien, string pSoHD, string pSoHDX, DateTime pNgayHD, DateTime pNgayLap, DateTime pGioLap, string pMaBN, string pMakh, string pMaDT, string pMaThe, decimal pNoiTru, object pThanhTien, string pLyDo, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha, decimal pTraVeDieuTri, object pThanhTienBHYT, object pTraToa, decimal pToaCon, string pMaCon, decimal pToaMo, string pMaCLS, string pIDChiDinh, string pMaBS, string pMaKhoTuTruc, decimal pToaXV)
        {
            // Opens the transaction that covers the header, every line and every stock change of
            // this document.
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                // Delegates to the decimal overload with pStatus true; the int pLoaiToa is cast to
                // decimal to select that overload.
                Insert(true, pSTT, (decimal)pLoaiToa, pIDDienBien, pSoHD, pSoHDX, pNgayHD, pNgayLap, pGioLap, pMaBN, pMakh, pMaDT, pMaThe, pNoiTru, pThanhTien, pLyDo, pDtChiTiet, pKhoCP, pKhoCPCha, pTraVeDieuTri, pThanhTienBHYT, pTraToa, pToaCon, pMaCon, pToaMo, pMaCLS, pIDChiDinh, pMaBS, pMaKhoTuTruc, pToaXV, trans);
                // Commits only after every line and stock row has been written, so a failure part
                // way leaves nothing behind.
                trans.Commit();
            }
            catch (Exception ex)
            {
                // Rolls back everything written for this document and rethrows the error to the
                // caller.
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Thêm chứng từ
        /// </summary>
        /// <param name="pLoaiToa"></param>
        private void Insert(bool pStatus, string pSTT, decimal pLoaiToa, string pIDDienBien, string pSoHD, string pSoHDX, DateTime pNgayHD, DateTime pNgayLap, DateTime pGioLap, string pMaBN, string pMakh, string pMaDT, string pMaThe, decimal pNoiTru, object pThanhTien, string pLyDo, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha, decimal pTraVeDieuTri, object pThanhTienBHYT, object pTraToa, decimal pToaCon, string pMaCon, decimal pToaMo, string pMaCLS, string pIDChiDinh, string pMaBS, string pMaKhoTuTruc, decimal pToaXV, NpgsqlTransaction pTrans)
        {
            // sWhere is reused to hold each stock UPDATE statement.
            string sWhere = "";
            string sMaKyHieu = "";
            // pToaMo 1 writes kyhieu 'TMO' on the header and on every line; any other value leaves
            // kyhieu empty.
            if (pToaMo == 1)
                sMaKyHieu = "TMO";
            // Both constants are written as 1 into every header and line this overload inserts.
            int iSTT = 1, iSTTBN = 1;

            try
            {
                // The values follow aField position by position: khochan takes pKhoCPCha, khole
                // takes pKhoCP, ghichu takes pLyDo, tutruc takes pMaKhoTuTruc, manv takes pMaBS,
                // and iSTT and iSTTBN fall in the toatutruc and dain slots.
                object[] obj = new object[]
                {
                    pIDDienBien, pSoHD, pSoHDX, pNgayHD, pNgayLap, pGioLap, strLoaixn, pMaBN, pMakh, pMaDT, pMaThe, strMadvCP,
                    pNoiTru, pKhoCPCha, pKhoCP,pThanhTien, pLyDo, strTaiKhoan, strTenMay, strThang, strNam,pTraVeDieuTri,
                    pThanhTienBHYT, pTraToa, pToaCon, pMaCon, pMaKhoTuTruc, iSTT, iSTTBN, sMaKyHieu, pMaCLS, pIDChiDinh, pMaBS, pToaXV
                };
                // The header is inserted first within pTrans, so it rolls back together with the
                // lines if any later step throws.
                PgInsert(aField, aFieldType, clsTableName.T_chungtu, obj, pTrans);

                foreach (DataRow dr in pDtChiTiet.Rows)
                {
                    // A row is skipped only when its mahh is empty and its sohd differs from
                    // pSoHD; a row with an empty mahh but the same sohd still continues to the
                    // next check.
                    if ("" + dr["mahh"] == "" && "" + dr["sohd"] != pSoHD)
                        continue;
                    // Rows marked "2" by AddHangHoa have been replaced and are not written.
                    if ("" + dr["trangthai"] != "2")
                    {
                        // The "0" prefix turns a null cell into 0 before parsing, so empty amounts
                        // are stored as 0.
                        decimal dSoLuong = decimal.Parse("0" + dr["soluong"]);
                        decimal dGiaBan = decimal.Parse("0" + dr["giaban"]);
                        decimal dThanhTien = decimal.Parse("0" + dr["thanhtien"]);
                        decimal dThanhTienBHYT = decimal.Parse("0" + dr["thanhtienbhyt"]);
                        decimal dGiaBHYT = decimal.Parse("0" + dr["giabhyt"]);
                        decimal dGiaKC = decimal.Parse("0" + dr["giakc"]);
                        string sKhoLe = "" + dr["khole"];
                        int bBHYT = int.Parse("0" + dr["bhyt"]);

                        // thuocK comes from the inherited GetHangHoaTraThuocThuocK for this lot
                        // and store; a null result is read as 0.
                        decimal thuocK = decimal.Parse("0" + GetHangHoaTraThuocThuocK("" + dr["mahh"], pMakh, decimal.Parse("0" + dr["giavat"]), decimal.Parse("0" + dr["giaban"]), "" + dr["handung"], pKhoCP, pToaCon));

                        // The values follow aFieldCT position by position: khochan takes
                        // pKhoCPCha, khole comes from the row itself, madv takes strMadvCP, tutruc
                        // takes pMaKhoTuTruc, and sohdx comes from the row.
                        object[] obj2 =new object[]
                        {
                            pIDDienBien, pSoHD, pNgayHD, pNgayLap, pGioLap, strLoaixn, pMaDT, pMaThe, pMaBN, pMakh,
                            pKhoCPCha, sKhoLe, pNoiTru, strMadvCP, dr["mahh"], dr["giavat"], dr["giaban"], dr["solo"], dr["handung"], 
                            dSoLuong, dThanhTien, strTaiKhoan, strTenMay, strThang, strNam, pTraVeDieuTri, dGiaBHYT, dThanhTienBHYT, 
                            dGiaKC, pToaCon, pMaCon, pMaKhoTuTruc, iSTT, iSTTBN, sMaKyHieu, bBHYT, thuocK, dr["sdnguonkhac"], dr["sohdx"]
                        };
                        // Each line goes in inside the same transaction as its header.
                        PgInsert(aFieldCT, aFieldTypeCT, clsTableName.T_pshdxn, obj2, pTrans);

                        // Checks for an existing pstonkho row for this lot (mahh, giavat, giaban,
                        // handung) in the tutruc store for the current accounting month.
                        if (KiemTraLoTonKhoTuTruc(strThang, strNam, 
                            "" + dr["mahh"], dr["giavat"], dr["giaban"], "" + dr["handung"], pMaKhoTuTruc))
                        {
                            // The returned quantity goes back into the store: nhap and toncuoi
                            // both rise by it, with nulls treated as 0; for example toncuoi 4 plus
                            // a return of 3 gives 7.
                            sWhere = "update " + clsTableName.T_pstonkho
                                    + " set nhap   = coalesce(nhap,0) + " + dr["soluong"] + ","
                                    + "     toncuoi   = coalesce(toncuoi,0) + " + dr["soluong"]
                                    + " where madv    = '" + pMaKhoTuTruc + "'"
                                    + "   and thangkt = '" + strThang + "'"
                                    + "   and namkt   = '" + strNam + "'"
                                    + "   and mahh    = '" + dr["mahh"] + "'"
                                    + "   and giavat  = " + dr["giavat"]
                                    + "   and giaxuat =  " + dr["giaban"]
                                    + "   and COALESCE(handung,'')='" + dr["handung"] + "'";
                            // Runs inside pTrans, so the stock change commits or rolls back with
                            // the line that caused it.
                            PgUpdate(sWhere, pTrans);
                        }
                        else
                        {
                            // No stock row exists yet, so one is created with nhap and toncuoi
                            // equal to the quantity and an empty solo, following the aFieldTK
                            // order.
                            object[] objtk = new object[]
                            {
                                dr["soluong"], dr["soluong"], pMaKhoTuTruc, strThang, strNam, dr["mahh"], 
                                dr["giavat"], dr["giaban"], dr["handung"], ""
                            };
                            PgInsert(aFieldTK, aFieldTypeTK, clsTableName.T_pstonkho, objtk, pTrans);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is rethrown so the public caller can roll back the transaction.
                throw ex;
            }
        }
        private void Insert(bool pStatus, string pSTT, int pLoaiToa, string pIDDienBien, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DateTime pGioLap, string pMaBN, string pMakh, string pMaDT, string pMaThe, int pNoiTru, object pThanhTien, string pLyDo, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha, int pTraVeDieuTri, object pThanhTienBHYT, string pSoHDX, object pTraToa, int pToaCon, string pMaCon, string pMaCLS, string pIDChiDinh, string pMaBS, NpgsqlTransaction pTrans)
        {
            // Overload that also maintains the capsoct numbering row and moves stock through xuat
            // rather than nhap.
            string sWhere = "";
            int iSTT = 1, iSTTBN = 1;

            try
            {
                // The header takes its khole from the first detail row, so an empty table throws
                // IndexOutOfRangeException before anything is written.
                string sKhoLe = "" + pDtChiTiet.Rows[0]["khole"];

                // Uses strMaKhoTuTruc from the constructor as the header's tutruc value.
                object[] obj =new object[]
                {
                    pIDDienBien, pSoHD, pNgayHD, pNgayLap, pGioLap, strLoaixn, pMaBN, pMakh, pMaDT, pMaThe, strMadvCP,
                    pNoiTru, pKhoCPCha, sKhoLe, pThanhTien, pLyDo, strTaiKhoan, strTenMay, strThang, strNam, pTraVeDieuTri, 
                    pThanhTienBHYT, pTraToa, pToaCon, pMaCon, strMaKhoTuTruc, iSTT, iSTTBN, pMaBS
                };
                PgInsert(aField, aFieldType, clsTableName.T_chungtu, obj, pTrans);

                // With pStatus true, the numbering row is advanced to pSTT; Convert.ToInt32 throws
                // FormatException when pSTT is not numeric.
                if (pStatus)
                {
                    // An existing row matching the month, year, machine and record type is updated
                    // in place; otherwise a new one is inserted.
                    if (SelectCapsoCT(pTrans))
                    {
                        // The update matches loaixn and tenmay case-insensitively through upper(),
                        // and also requires maloai to equal strLoaixnSTT.
                        string strWhereCT = "update " + clsTableName.T_capsoct
                                + " set  stt = " + Convert.ToInt32(pSTT)
                                + " where thangkt = '" + strThang + "'"
                                + "   and   namkt   = '" + strNam + "'"
                                + "   and   upper(loaixn)  = '" + strLoaixn.ToUpper() + "'"
                                + "   and   upper(tenmay) = '" + strTenMay.ToUpper() + "'"
                                + "   and   maloai = '" + strLoaixnSTT + "'";
                        PgUpdate(strWhereCT, pTrans);
                    }
                    else
                    {
                        // The new numbering row follows the aFieldHD order: month, year, record
                        // type, machine, pSTT and strLoaixnSTT.
                        object[] objCT =new object[] { strThang, strNam, strLoaixn, strTenMay, pSTT, strLoaixnSTT };
                        PgInsert(aFieldHD, aFieldTypeHD, clsTableName.T_capsoct, objCT, pTrans);
                    }
                }
                foreach (DataRow dr in pDtChiTiet.Rows)
                {
                    // Same skip rules as the decimal overload: rows without mahh from another
                    // document, and rows with status "2".
                    if ("" + dr["mahh"] == "" && "" + dr["sohd"] != pSoHD)
                        continue;
                    if ("" + dr["trangthai"] != "2")
                    {
                        double dSoLuong = Convert.ToDouble("0" + dr["soluong"]);
                        double dGiaXuat = Convert.ToDouble("0" + dr["giaban"]);
                        double dThanhTien = Convert.ToDouble("0" + dr["thanhtien"]);
                        double dThanhTienBHYT = Convert.ToDouble("0" + dr["thanhtienbhyt"]);
                        double dGiaBHYT = Convert.ToDouble("0" + dr["giabhyt"]);
                        double dGiaKC = Convert.ToDouble("0" + dr["giakc"]);
                        // bBHYT and thuocK are looked up through inherited helpers for this lot
                        // and store, and a null result is read as 0 through the "0" prefix.
                        int bBHYT = Convert.ToInt16("0" + GetHangHoaTraThuocBHYT("" + dr["mahh"], pMakh, decimal.Parse("0" + dr["giavat"]), decimal.Parse("0" + dr["giaban"]), "" + dr["handung"], pKhoCP, pToaCon));
                        int thuocK = Convert.ToInt16("0" + GetHangHoaTraThuocThuocK("" + dr["mahh"], pMakh,
                            decimal.Parse("0" + dr["giavat"]),
                            decimal.Parse("0" + dr["giaban"]),
                            "" + dr["handung"],
                            pKhoCP,
                            pToaCon));

                        object[] obj2 =new object[]
                        {
                            pIDDienBien, pSoHD, pNgayHD, pNgayLap, pGioLap, strLoaixn, pMaDT, pMaThe, pMaBN, pMakh, pKhoCPCha,
                            pKhoCP, pNoiTru, strMadvCP, dr["mahh"], dr["giavat"], dr["giaban"], dr["solo"], dr["handung"], dSoLuong,
                            dThanhTien, strTaiKhoan, strTenMay, strThang, strNam, pTraVeDieuTri, dGiaBHYT, 
                            dThanhTienBHYT, dGiaKC, pToaCon, pMaCon, bBHYT, thuocK
                        };
                        PgInsert(aFieldCT, aFieldTypeCT, clsTableName.T_pshdxn, obj2, pTrans);

                        // The existing stock row is found in the tutruc store for the current
                        // month.
                        if (KiemTraLoTonKhoTuTruc(strThang, strNam, "" + dr["mahh"], dr["giavat"], dr["giaban"], "" + dr["handung"], strMaKhoTuTruc))
                        {
                            // Here the return lowers xuat and raises toncuoi by the quantity,
                            // whereas the decimal overload raises nhap; for example xuat 10 and
                            // toncuoi 2 with a return of 3 become 7 and 5.
                            sWhere = "update " + clsTableName.T_pstonkho
                                    + " set xuat   = coalesce(xuat,0) - " + dr["soluong"] + ","
                                    + "     toncuoi   = coalesce(toncuoi,0) + " + dr["soluong"]
                                    + " where madv    = '" + strMaKhoTuTruc + "'"
                                    + "   and thangkt = '" + strThang + "'"
                                    + "   and namkt   = '" + strNam + "'"
                                    + "   and mahh    = '" + dr["mahh"] + "'"
                                    + "   and giavat  = " + dr["giavat"]
                                    + "   and giaxuat =  " + dr["giaban"]
                                    + "   and COALESCE(handung,'')='" + dr["handung"] + "'";
                            PgUpdate(sWhere, pTrans);
                        }
                        else
                        {
                            object[] objtk =new object[]
                            {
                                dr["mahh"], dr["giavat"], dr["giaban"], dr["handung"], "", dr["soluong"], 0, pKhoCP,
                                strThang, strNam, dr["giabhyt"], dr["giakc"]
                            };
                            PgInsert(aFieldTK, aFieldTypeTK, clsTableName.T_pstonkho, objtk, pTrans);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrown so the surrounding transaction can be rolled back.
                throw ex;
            }
        }
        #endregion

        #region SelectCapsoCT
        /// <summary>
        /// Càp số chứng từ
        /// </summary>
        /// <param name="pThang">Tháng</param>
        /// <param name="pNam">Năm</param>
        /// <param name="pTenmay">Tên máy</param>
        /// <param name="pLoaixn">Loại</param>
        /// <param name="pTrans">NpgsqlTransaction</param>
        /// <returns>Có hay không</returns>
        public bool SelectCapsoCT(string pThang, string pNam, string pTenmay, string pLoaixn, NpgsqlTransaction pTrans)
        {
            // True when capsoct already holds a row for exactly this month, year, machine and
            // record type; the comparison here is case-sensitive.
            string sSql = "select *  from current.capsoct a "
                + "  where a.thangkt = '" + pThang + "'"
                + "       and a.namkt     = '" + pNam + "'"
                + "       and a.tenmay    = '" + pTenmay + "'"
                + "       and a.loaixn    = '" + pLoaixn + "'";
            Hashtable dt = GetOneRow(sSql, pTrans);

            // A null or empty row from GetOneRow means no numbering row exists yet.
            if (dt != null && dt.Count > 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Cap so chung tu
        /// </summary>
        /// <param name="pTrans"></param>
        /// <returns></returns>
        public bool SelectCapsoCT(NpgsqlTransaction pTrans)
        {
            // Same check as the overload above, but keyed by the month, year, machine and record
            // type held by this instance.
            string sSql = "select * from " + clsTableName.T_capsoct + " a "
                + "  where a.thangkt = '" + strThang + "'"
                + "       and a.namkt     = '" + strNam + "'"
                + "       and a.tenmay    = '" + strTenMay + "'"
                + "       and a.loaixn    = '" + strLoaixn + "'";
            Hashtable dt = GetOneRow(sSql, pTrans);

            if (dt != null && dt.Count > 0)
                return true;
            else
                return false;
        }
        #endregion

        #region KiemTra
        /// <summary>
        /// Kiểm tra trùng chứng từ trong tháng
        /// </summary>
        /// <param name="pMaKH">MaKH</param>
        /// <param name="pSoHD">SoHD</param>
        /// <returns>Có hay không</returns>
        public bool KiemTraChungTuThuocThang(string pMaKH, string pSoHD)
        {
            // Looks for an active header with noitru = 1, this number and this makh in the current
            // accounting month, of any record type.
            string sSql = " select sohd from " + clsTableName.T_chungtu
                    + " where sohd = '" + pSoHD.Replace("'", "''") + "'"
                    + "       and makh ='" + pMaKH.Replace("'", "''") + "' "
                    + "       and thangkt = '" + strThang + "'"
                    + "       and namkt   = '" + strNam + "'"
                    + "       and xoa = 0"
                    + "       and noitru = 1 ";
            // Concatenation turns a missing value into "", so no match returns false and any match
            // returns true.
            string sNumLine = "" + GetOneValue(sSql);
            if (sNumLine == "")
                return false;
            else
                return true;
        }
        /// <summary>
        /// Kiem tra co the xoa thuoc cua thu tru tra
        /// </summary>
        /// <param name="pKhoCP"></param>
        /// <param name="pData"></param>
        /// <returns></returns>
        public string KiemTraXoa(string pKhoCP, DataTable pData)
        {
            // Builds a message naming every line whose quantity the tutruc store can no longer
            // give back; an empty string means every line passed.
            string sMsg = "";
            string sMsgNoi = "";
            // An empty table skips the loop and yields "".
            if (pData.Rows.Count > 0)
            {
                foreach (DataRow dr in pData.Rows)
                {
                    // Checks each line against the stock of strMaKhoTuTruc for the current month;
                    // null prices or quantities are read as 0 through the "0" prefix.
                    if (!KiemTraXoaThuocTraTuTruc(strMaKhoTuTruc, "" + dr["mahh"],
                        Convert.ToDouble("0" + dr["giavat"]),
                        Convert.ToDouble("0" + dr["giaban"]),
                        "" + dr["handung"],
                        Convert.ToDouble("0" + dr["soluong"]),
                         strThang,
                        strNam))
                    {

                        // Adds one line per failing item, giving mahh in brackets followed by
                        // name, VAT price, sale price and handung.
                        sMsgNoi = sMsgNoi + "[" + dr["mahh"] + "] "
                            + dr["tenhh"] + " giá VAT " + dr["giavat"] + " giá bán " + dr["giaban"] + " hạn dùng " + dr["handung"] + "\n";

                    }
                }
            }
            // Wraps the collected lines with a heading and a closing sentence only when at least
            // one item failed.
            if (sMsgNoi == "")
                sMsg = "";
            else
                sMsg = "Những mặt hàng \n" + sMsgNoi + "\n không đủ tồn kho để giảm !";
            return sMsg;
        }

        /// <summary>
        /// Kiem tra so luong xuat-tra con lon hon xoa
        /// </summary>
        /// <param name="pMaTuTruc"></param>
        /// <param name="pMaHH"></param>
        /// <param name="pGiaVat"></param>
        /// <param name="pGiaXuat"></param>
        /// <param name="pHanDung"></param>
        /// <param name="pSoLuong"></param>
        /// <param name="pThang"></param>
        /// <param name="pNam"></param>
        /// <returns></returns>
        private bool KiemTraXoaThuocTraTuTruc(string pMaTuTruc, string pMaHH, double pGiaVat, double pGiaXuat, string pHanDung, double pSoLuong, string pThang, string pNam)
        {
            // True when the store's stock row for this exact lot and month holds at least pSoLuong
            // in toncuoi; for example toncuoi 5 allows 3 but not 6.
            bool dra = false;
            NpgsqlCommand cm;

            try
            {
                // The values are sent as parameters, and EXISTS makes the query return a single
                // boolean.
                string sSql = " SELECT   EXISTS( SELECT * FROM " + oTableName.tbl_c_pstonkho
                            + " WHERE    madv = :madv"
                            + "       and mahh = :mahh"
                            + "       and giavat = :giavat"
                            + "       and giaxuat = :giaxuat"
                            + "       and coalesce(handung,'') = :handung"
                            + "       and toncuoi >= :nhap"
                            + "       and thangkt = :thangkt"
                            + "       and namkt = :namkt "
                            + " ) ";

                // The command runs on bsConn without a transaction attached, so it reads committed
                // stock.
                cm = new NpgsqlCommand(sSql, bsConn);
                cm.Parameters.AddWithValue("madv", pMaTuTruc);
                cm.Parameters.AddWithValue("mahh", pMaHH);
                cm.Parameters.AddWithValue("giavat", pGiaVat);
                cm.Parameters.AddWithValue("giaxuat", pGiaXuat);
                cm.Parameters.AddWithValue("handung", pHanDung);
                cm.Parameters.AddWithValue("nhap", pSoLuong);
                cm.Parameters.AddWithValue("thangkt", pThang);
                cm.Parameters.AddWithValue("namkt", pNam);

                // ExecuteScalar returns the EXISTS boolean directly; no matching row gives false.
                dra = Convert.ToBoolean(cm.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException is caught, and it is rethrown; other exceptions propagate
                // on their own.
                throw ex;
            }

            return dra;
        }
        #endregion

        #region Delete
        /// <summary>
        /// Xóa chứng từ
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <param name="pNgayHD"></param>
        /// <param name="pNgayLap"></param>
        /// <param name="pDtChiTiet"></param>
        /// <param name="pKhoCP"></param>
        /// <param name="pKhoCPCha"></param>
        public void Delete(string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha)
        {
            // Opens the transaction that covers the stock reversal and both soft-deletes.
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                // pStatus true makes the inner Delete also take the document's lines back out of
                // stock.
                Delete(true, pSoHD, pNgayHD, pNgayLap, pDtChiTiet, pKhoCP, pKhoCPCha, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                // Any failure undoes the stock changes and the soft-deletes together before
                // rethrowing.
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pStatus"></param>
        /// <param name="pSoHD"></param>
        /// <param name="pNgayHD"></param>
        /// <param name="pNgayLap"></param>
        /// <param name="pDtChiTiet"></param>
        /// <param name="pKhoCP"></param>
        /// <param name="pKhoCPCha"></param>
        /// <param name="pTrans"></param>
        private void Delete(bool pStatus, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha, NpgsqlTransaction pTrans)
        {
            // Shared by Delete and Update: optionally reverses stock, then marks lines and header
            // as deleted.
            DataTable dt;
            string sSql = "";
            try
            {
                if (pStatus)
                {
                    // The lines must be read before they are soft-deleted below, because
                    // GetChungTuDetail only returns rows with xoa = 0.
                    dt = GetChungTuDetail(pSoHD);
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Undoes the nhap and toncuoi increase made by the decimal Insert overload
                        // for the tutruc store and current month; for example toncuoi 7 less 3
                        // gives 4, and a lot with no stock row is left untouched.
                        sSql = "update " + clsTableName.T_pstonkho
                                + " set nhap   = coalesce(nhap,0) - " + dr["soluong"] + ","
                                + "     toncuoi   = coalesce(toncuoi,0) - " + dr["soluong"]
                                + " where madv    = '" + strMaKhoTuTruc + "'"
                                + "   and thangkt = '" + strThang + "'"
                                + "   and namkt   = '" + strNam + "'"
                                + "   and mahh    = '" + dr["mahh"] + "'"
                                + "   and giavat  = " + dr["giavat"]
                                + "   and giaxuat =  " + dr["giaban"]
                                + "   and COALESCE(handung,'')='" + dr["handung"] + "'";
                        PgUpdate(sSql, pTrans);
                    }
                }
                // Marks the lines with xoa = 1 and a timestamp instead of removing them; it
                // matches on sohd, on the calendar day of ngayhd and ngaylap and on record type,
                // with no makh filter, so the time of day does not matter.
                sSql = "update " + clsTableName.T_pshdxn
                        + " set  xoa = 1, ngayxoa  = CURRENT_TIMESTAMP "
                        + " where sohd = '" + pSoHD + "'"
                        + "       and   date_part('day',ngayhd)   = " + pNgayHD.Day
                        + "       and   date_part('month',ngayhd) = " + pNgayHD.Month
                        + "       and   date_part('year',ngayhd)  = " + pNgayHD.Year
                        + "       and   date_part('day',ngaylap)   = " + pNgayLap.Day
                        + "       and   date_part('month',ngaylap) = " + pNgayLap.Month
                        + "       and   date_part('year',ngaylap)  = " + pNgayLap.Year
                        + "       and   loaixn = '" + strLoaixn + "'";
                PgUpdate(sSql, pTrans);

                // Marks the header the same way, using the same key, so lines and header disappear
                // together from every xoa = 0 query.
                sSql = "update " + clsTableName.T_chungtu
                        + " set  xoa = 1, ngayxoa = CURRENT_TIMESTAMP "
                        + " where sohd = '" + pSoHD + "' "
                        + "       and   date_part('day',ngayhd)   = " + pNgayHD.Day
                        + "       and   date_part('month',ngayhd) = " + pNgayHD.Month
                        + "       and   date_part('year',ngayhd)  = " + pNgayHD.Year
                        + "       and   date_part('day',ngaylap)   = " + pNgayLap.Day
                        + "       and   date_part('month',ngaylap) = " + pNgayLap.Month
                        + "       and   date_part('year',ngaylap)  = " + pNgayLap.Year
                        + "       and   loaixn = '" + strLoaixn + "'";
                PgUpdate(sSql, pTrans);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region GetChungTuDetail
        /// <summary>
        /// Lấy chứng từ chi tiết
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <returns></returns>
        public DataTable GetChungTuDetail(string pSoHD)
        {
            // Reads the active 'ttt' lines of one document number regardless of makh; Delete uses
            // it to know which quantities to take back out of stock.
            string sSql = "";
            sSql = " select a.sohd, a.mahh, a.giavat, a.giaban, a.handung, a.solo, a.soluong, a.soluong as theodon, a.thanhtien, b.tenhh, b.dvt, "
                + "            a.iddienbien, cast(0 as varchar) as trangthai,cast(0 as varchar) as change"
                + "  from " + clsTableName.T_pshdxn + " a "
                + "  left outer join current.dmthuoc b on a.mahh = b.mahh "
                + "  where a.sohd = '" + pSoHD + "'"
                + "      and a.xoa = 0 "
                + "      and a.loaixn = '" + strLoaixn + "'";
            return GetTable("", sSql);
        }
        #endregion

        #region Update
        public void Update(int pLoaiToa, string pIDDienBien, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DateTime pGioLap, string pMaBN, string pMakh, string pMaDT, string pMaThe, int pNoiTru, object pThanhTien, string pLyDo, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha, int pTraVeDieuTri, object pThanhTienBHYT, string pSoHDX, object pTraToa, int pToaCon, string pMaCon, string pMaCLS, string pIDChiDinh, string pMaBS)
        {
            // Reads the old header's flags before the transaction opens: toamo is 1 only for
            // kyhieu 'TMO', and toaxv defaults to 0.
            Hashtable htCu = GetOneRow("SELECT CASE WHEN coalesce(kyhieu,'') = 'TMO' THEN 1 ELSE 0 END AS toamo, coalesce(toaxv,0) AS toaxv FROM " + clsTableName.T_chungtu + " WHERE sohd = :sohd AND loaixn = :loaixn AND coalesce(xoa,0) = 0",
                new string[] { "sohd", "loaixn" }, new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar }, new object[] { pSoHD, strLoaixn });
            // Delete and Insert run in this one transaction, so the stock is either fully
            // re-posted or left as it was.
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                // Reverses the old lines' stock and soft-deletes the old header and lines first,
                // so the same sohd can be inserted again.
                Delete(true, pSoHD, pNgayHD, pNgayLap, pDtChiTiet, pKhoCP, pKhoCPCha, trans);
                // Re-creates the document under the same sohd with the old TMO and toaxv flags; a
                // missing key reads as null from the Hashtable and becomes 0 through ??, and the
                // int arguments widen to decimal.
                Insert(false, "", pLoaiToa, pIDDienBien, pSoHD, pSoHDX, pNgayHD, pNgayLap, pGioLap, pMaBN, pMakh, pMaDT, pMaThe, pNoiTru, pThanhTien, pLyDo, pDtChiTiet, pKhoCP, pKhoCPCha, pTraVeDieuTri, pThanhTienBHYT, pTraToa, pToaCon, pMaCon, Convert.ToDecimal(htCu["toamo"] ?? 0), pMaCLS, pIDChiDinh, pMaBS, strMaKhoTuTruc, Convert.ToDecimal(htCu["toaxv"] ?? 0), trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                // Errors roll back, are shown through MsgBoxAdv, and are not rethrown, so the
                // caller cannot tell the update failed.
                MsgBoxAdv.Error("Không thể cập nhật !", ex);
            }
        }
        #endregion

        #region GetChungTu

        /// <summary>
        /// Lấy đối tượng chứng từ
        /// </summary>
        /// <param name="pMaDT"></param>
        /// <param name="pDieuKien"></param>
        /// <returns></returns>
        public Hashtable GetDoiTuongCT(string pMaDT, string pDieuKien)
        {
            // Joins headers to dmdoituong so that GetOneRowH can fetch madt with its tendt, using
            // pMaDT as the key on a.madt and pDieuKien as an extra condition.
            string sTable = " select a.madt, d.tendt " 
                + " from " + clsTableName.T_chungtu +" a "
                + " left join current.dmdoituong d on a.madt = d.madt ";
            return GetOneRowH(sTable, "a.madt", pMaDT, pDieuKien);
        }

        /// <summary>
        /// Lấy tủ trực chứng từ
        /// </summary>
        /// <param name="pTuTruc"></param>
        /// <param name="pDieuKien"></param>
        /// <returns></returns>
        public Hashtable GetTuTrucCT(string pTuTruc, string pDieuKien)
        {
            // Same pattern as GetDoiTuongCT, resolving a header's tutruc to tendv from dmdonvi.
            string sTable = " select a.tutruc, d.tendv as tentutruc "
                + " from " + clsTableName.T_chungtu + " a "
                + " left join current.dmdonvi d on a.tutruc = d.madv ";
            return GetOneRowH(sTable, "a.tutruc", pTuTruc, pDieuKien);
        }

        /// <summary>
        /// Lấy chứng từ xuất tủ trực
        /// </summary>
        /// <param name="pMaBA"></param>
        /// <param name="pMaBN"></param>
        /// <param name="pSoCT"></param>
        /// <param name="pToaCon"></param>
        /// <param name="pMaCon"></param>
        /// <param name="pTuTruc"></param>
        /// <param name="pToaMo"></param>
        /// <param name="pMaDT"></param>
        /// <param name="pMaDV"></param>
        /// <param name="pTraTheoKhoa"></param>
        /// <param name="pMaTuTruc"></param>
        /// <returns></returns>
        public Hashtable GetChungTuXuatTuTruc(string pMaBA, string pMaBN, string pSoCT, int pToaCon, string pMaCon, int pTuTruc, string pToaMo, string pMaDT, string pMaDV, string pTraTheoKhoa, string pMaTuTruc)
        {
            string sWhere = "";
            string sWhereKoa = "";
            // A child record must match macon, with a null macon treated as empty.
            if (pToaCon == 1)
            {
                sWhere = " AND coalesce(macon,'') ='" + pMaCon.Replace("'", "''") + "'";
            }
            // With pTraTheoKhoa "1", the header must also belong to pMaDV.
            if (pTraTheoKhoa == "1")
            {
                sWhereKoa = " AND madv = '" + pMaDV.Replace("'", "''") + "'";
            }
            // Fetches the header of one document of any record type; kyhieu is kept only when it
            // is TMO or TVT, ignoring case, and returned as '' otherwise; the inner join to
            // dmdoituong drops headers whose madt is not listed there.
            string sSql = " select sohd, makh,giolap as ngayhd, coalesce(toaxv,0) as toaxv, " // load giờ
                    + " CASE WHEN UPPER(coalesce(kyhieu,'')) IN ('TMO','TVT') THEN coalesce(kyhieu,'') ELSE '' END as kyhieu, ct.madt, dt.tendt, ct.macls, ct.idchidinh "
                    + " from current.chungtu ct, current.dmdoituong dt "
                    + " where sohd = '" + pSoCT.Replace("'", "''") + "'"
                    + "       AND ct.madt = dt.madt "
                    + "       AND mabn = '" + pMaBN.Replace("'", "''") + "'"
                    + "       AND makh = '" + pMaBA.Replace("'", "''") + "'"
                    + "       AND coalesce(toacon,0) = " + pToaCon + sWhere
                    + sWhereKoa + "     "
                    + "      AND coalesce(ct.xoa,0) = 0  "
                    + "      AND coalesce(tutruc,'') = '" + pMaTuTruc.Replace("'", "''") + "'";

            // GetOneRow gives the first matching row as a Hashtable.
            return GetOneRow(sSql);
        }

        /// <summary>
        /// Lấy chứng từ tủ trực
        /// </summary>
        /// <param name="pMaBA"></param>
        /// <param name="pMaBN"></param>
        /// <param name="pSoCT"></param>
        /// <returns></returns>
        public Hashtable getCheckCTTra(string pMaBA, string pMaBN, string pSoCT)
        {
            // Finds an active header whose sohdx points at pSoCT, meaning another document refers
            // back to the given one; it does not filter on record type.
            string sSql = " select sohd, makh, thanhtien "
                    + " from current.chungtu ct"
                    + " where sohdx = '" + pSoCT + "'"
                    + "       AND mabn = '" + pMaBN + "'"
                    + "       AND makh = '" + pMaBA + "'"
                    + "       AND COALESCE(xoa,0) = 0 ";

            return GetOneRow(sSql);
        }

        /// <summary>
        /// Lây chi tiết chứng từ xuất tủ trực
        /// </summary>
        /// <param name="pMaBA"></param>
        /// <param name="pMaBN"></param>
        /// <param name="pSoCT"></param>
        /// <param name="pToaCon"></param>
        /// <param name="pMaCon"></param>
        /// <param name="pTuTruc"></param>
        /// <param name="pToaMo"></param>
        /// <returns></returns>
        public DataTable GetChungTuXuatTuTrucChiTiet(string pMaBA, string pMaBN, string pSoCT, int pToaCon, string pMaCon, int pTuTruc, string pToaMo)
        {
            string sWhere = "";
            // A child record must also match macon.
            if (pToaCon == 1)
            {
                sWhere = " AND coalesce(macon,'') ='" + pMaCon.Replace("'", "''") + "'";
            }
            // Returns the 'xbb' lines of one document with kyhieu shown as described for
            // GetChungTuXuatTuTruc, plus trangthai and change set to '0' so the rows can feed
            // AddHangHoa-style editing.
            string sSql = " SELECT a.stt, CASE WHEN UPPER(coalesce(kyhieu,'')) IN ('TMO','TVT') THEN coalesce(kyhieu,'') ELSE '' END as kyhieu, a.sdnguonkhac, "
                + "    a.sohd, a.mahh, a.giavat, a.giaban, a.giabhyt, a.giakc, a.handung, a.solo, a.cachuong, "
                + "    a.soluong, a.soluong as theodon , a.sang, a.trua, a.chieu, a.toi, a.thanhtien, a.tienvat, a.thanhtienbhyt, b.tenhh, b.dvt, a.cachuong, a.iddienbien, "
                + "    cast(0 as varchar) as trangthai, cast(0 as varchar) as change, coalesce(a.bhyt,0) as bhyt, coalesce(a.thuock,0) as thuock , a.khole, a.soctvp "
                + "  FROM current.pshdxn a "
                + "    LEFT OUTER JOIN current.dmthuoc b on a.mahh = b.mahh"
                + "  WHERE a.sohd ='" + pSoCT.Replace("'", "''") + "'"
                + "  AND a.mabn ='" + pMaBN.Replace("'", "''") + "'"
                + "   AND a.makh ='" + pMaBA.Replace("'", "''") + "'"
                + "   AND a.xoa = 0"
                + "   AND coalesce(kyhieu,'') = '" + pToaMo.Replace("'", "''") + "'"
                + "  AND coalesce(a.toacon,0) = " + pToaCon + sWhere
                + "  AND a.loaixn = 'xbb' ";
            return GetTable("", sSql);
        }

        /// <summary>
        /// Lấy tổng xuất tủ trực trả tủ trực
        /// </summary>
        /// <param name="pMaTuTruc"></param>
        /// <param name="pMaHH"></param>
        /// <param name="pGiaVAT"></param>
        /// <param name="pGiaXuat"></param>
        /// <param name="pHanDung"></param>
        /// <param name="pMaKH"></param>
        /// <param name="pMaBN"></param>
        /// <param name="pMaDT"></param>
        /// <param name="pToaCon"></param>
        /// <param name="pMaCon"></param>
        /// <param name="pTuTruc"></param>
        /// <param name="pToaMo"></param>
        /// <returns></returns>
        public double GetTongXuatTruTraTuTruc(string pMaTuTruc, string pMaHH, double pGiaVAT, double pGiaXuat, string pHanDung, string pMaKH, string pMaBN, string pMaDT, int pToaCon, string pMaCon, int pTuTruc, string pToaMo)
        {
            string sWhere = "";
            // A child record is narrowed to its own macon.
            if (pToaCon == 1)
            {
                sWhere = " AND macon ='" + pMaCon + "'";
            }
            // Balance of one exact lot for one patient and store: 'xbb' minus 'ttt' and 'tto'; for
            // example 6 issued, 1 'ttt' and 2 'tto' gives 3.
            string sSql = " select (sum(case when loaixn='xbb' then soluong else 0.0 end) - sum(case when loaixn='ttt' or loaixn='tto' then soluong else 0.0 end)) as toncuoi "
                + " from " + oTableName.tbl_c_pshdxn 
                + " where mahh  = '" + pMaHH.Replace("'", "") + "' "
                + "       and giavat = " + pGiaVAT + " "
                + "       and giaban = " + pGiaXuat + " "
                + "       and COALESCE(handung, '') = '" + pHanDung + "' "
                + "       and makh = '" + pMaKH + "' "
                + "       and mabn = '" + pMaBN + "' "
                + "       and madt = '" + pMaDT + "' "
                + "       and (loaixn ='xbb' or loaixn ='ttt' or loaixn ='tto') "
                + "       and noitru = 1 "
                + "       and xoa = 0 "
                + "       and COALESCE(toacon, 0) = " + pToaCon + sWhere
                + "       and COALESCE(kyhieu,'') = '" + pToaMo + "' "
                + "       and COALESCE(tutruc,'') = '" + pMaTuTruc + "' "
                + "       and ((namkt||thangkt)::numeric) > " + iThang03
                + " group by mahh ";
            object oVal = GetOneValue(sSql, "toncuoi");
            // A missing result becomes 0, meaning nothing is returnable for this lot.
            return Convert.ToDouble(("" + oVal) == "" ? 0 : oVal);
        }
        #endregion

        #region TraThuocTuTruc
        /// <summary>
        /// Lấy table danh mục thuốc cần trả tủ trực theo bn
        /// </summary>
        /// <param name="mabn"></param>
        /// <param name="makh"></param>
        /// <param name="tutruc"></param>
        /// <param name="madt"></param>
        /// <param name="itoacon"></param>
        /// <param name="macon"></param>
        /// <param name="toamo"></param>
        /// <param name="ithang"></param>
        /// <returns></returns>
        public System.Tuple<DataTable, DataTable> getThuocTT_Xuat_Tra(string mabn, string makh, string tutruc, string madt, int itoacon, string macon, string theokhoa, int ithang, int ingayhd, string toamo, string macls, string idchidinh)
        {
            // dr receives the issued lines and dr1 the returned lines; the method returns both as
            // a pair.
            DataTable dr = new DataTable();
            DataTable dr1 = new DataTable();
            string ssql = "";
            try
            {
                ssql = "";
                // Groups the 'xbb' lines per item, lot store (khole), bhyt, document and soctvp;
                // here sohd holds the issuing document and tra is always null.
                ssql += " SELECT hd.mahh, hd.khole, hd.bhyt, b.tenhh, b.tenhc, b.hamluong, b.ghichu, b.dvt, hd.soctvp, ";
                ssql += "         CASE WHEN hd.loaixn = 'xbb' THEN hd.sohd ELSE '' END sohd, ";
                ssql += "         CASE WHEN hd.loaixn != 'xbb' THEN hd.sohdx ELSE '' END sohdx, ";
                ssql += "         CASE WHEN hd.loaixn = 'xbb' THEN Sum(soluong)::numeric END AS xuat, ";
                ssql += "         CASE WHEN hd.loaixn != 'xbb' THEN Sum(soluong)::numeric END AS tra ";
                ssql += "       FROM CURRENT.pshdxn hd ";
                ssql += "           LEFT OUTER JOIN CURRENT.dmthuoc b ON hd.mahh = b.mahh ";
                // The left join matches each line to its own active header; because the filters
                // below test COALESCE(ct.macls, '') and COALESCE(ct.idchidinh, ''), lines without
                // a header pass only when both parameters are empty strings.
                ssql += "           LEFT OUTER JOIN CURRENT.chungtu ct ON hd.sohd = ct.sohd AND ct.loaixn = hd.loaixn AND COALESCE(ct.xoa,0) = 0 ";
                ssql += "       WHERE hd.mabn = :mabn ";
                ssql += "               AND hd.makh = :makh ";
                ssql += "               AND hd.tutruc = :tutruc ";
                ssql += "               AND hd.madt = :madt ";
                ssql += "               AND COALESCE(hd.xoa,0) = 0 ";
                ssql += "               AND hd.loaixn = 'xbb' ";
                ssql += "               AND COALESCE(ct.macls,'') = :macls ";
                ssql += "               AND COALESCE(ct.idchidinh,'') = :idchidinh ";
                // itoacon is appended as a number, and macon, toamo and theokhoa are appended
                // as-is, so the caller must pass them as ready SQL fragments starting with AND, or
                // as empty strings.
                ssql += "         AND COALESCE(hd.toacon, 0) = " + itoacon + macon + toamo + theokhoa;
                // :ithang is compared with (namkt||thangkt)::numeric, so it is a yyyyMM integer
                // acting as an exclusive lower bound.
                ssql += "         AND((hd.namkt || hd.thangkt)::numeric) > :ithang ";
                // loaixn is part of the grouping key, which lets the CASE expressions refer to it.
                ssql += " GROUP BY  hd.mahh, hd.loaixn, hd.khole, hd.bhyt, hd.sohd, hd.sohdx, b.tenhh, b.tenhc, b.hamluong, b.ghichu, b.dvt, hd.soctvp ";
                ssql += " ORDER BY hd.mahh";
                ssql = ssql == null ? "" : ssql;
                NpgsqlCommand cm = new NpgsqlCommand(ssql, bsConn);
                cm.Parameters.AddWithValue(":mabn", mabn);
                cm.Parameters.AddWithValue(":makh", makh);
                cm.Parameters.AddWithValue(":tutruc", tutruc);
                cm.Parameters.AddWithValue(":madt", madt);
                cm.Parameters.AddWithValue(":ithang", ithang);
                cm.Parameters.AddWithValue(":macls", macls);
                cm.Parameters.AddWithValue(":idchidinh", idchidinh);
                NpgsqlDataAdapter da = new NpgsqlDataAdapter();
                da.SelectCommand = cm;
                // Fill creates the columns from the query result, so dr gets whatever columns the
                // SELECT lists.
                da.Fill(dr);

                    // Second pass over 'ttt' and 'tmn' lines; here sohd is '', sohdx names the
                    // document the quantity came back against, and xuat is always null.
                    ssql = "";
                    ssql += " SELECT hd.mahh, hd.khole, hd.bhyt, b.tenhh, b.tenhc, b.hamluong, b.ghichu, b.dvt, hd.soctvp, ";
                    ssql += "        CASE WHEN hd.loaixn = 'xbb' THEN hd.sohd ELSE '' END sohd, ";
                    ssql += "        CASE WHEN hd.loaixn != 'xbb' THEN hd.sohdx ELSE '' END sohdx, ";
                    ssql += "        CASE WHEN hd.loaixn = 'xbb' THEN Sum(soluong)::numeric END AS xuat, ";
                    ssql += "        CASE WHEN hd.loaixn != 'xbb' THEN Sum(soluong)::numeric END AS tra ";
                    ssql += "       FROM CURRENT.pshdxn hd ";
                    ssql += "           LEFT OUTER JOIN CURRENT.dmthuoc b ON hd.mahh = b.mahh ";
                    ssql += "           LEFT OUTER JOIN CURRENT.chungtu ct ON hd.sohd = ct.sohd AND ct.loaixn = hd.loaixn AND COALESCE(ct.xoa,0) = 0 ";
                    ssql += "       WHERE hd.mabn = :mabn ";
                    ssql += "               AND hd.makh = :makh ";
                    ssql += "               AND hd.tutruc = :tutruc ";
                    ssql += "               AND hd.madt = :madt ";
                    ssql += "               AND COALESCE(hd.xoa,0) = 0 ";
                    ssql += "               AND (hd.loaixn = 'ttt' OR hd.loaixn = 'tmn') ";
                    ssql += "               AND COALESCE(ct.macls,'') = :macls ";
                    ssql += "               AND COALESCE(ct.idchidinh,'') = :idchidinh ";
                    ssql += "         AND COALESCE(hd.toacon, 0) = " + itoacon + macon + toamo + theokhoa;
                    ssql += "         AND((hd.namkt || hd.thangkt)::numeric) > :ithang ";
                    ssql += " GROUP BY  hd.mahh, hd.loaixn, hd.khole, hd.bhyt, hd.sohd, hd.sohdx, b.tenhh, b.tenhc, b.hamluong, b.ghichu, b.dvt, hd.soctvp ";
                    ssql += " ORDER BY hd.mahh";
                    ssql = ssql == null ? "" : ssql;
                    NpgsqlCommand cm1 = new NpgsqlCommand(ssql, bsConn);
                    cm1.Parameters.AddWithValue(":mabn", mabn);
                    cm1.Parameters.AddWithValue(":makh", makh);
                    cm1.Parameters.AddWithValue(":tutruc", tutruc);
                    cm1.Parameters.AddWithValue(":madt", madt);
                    cm1.Parameters.AddWithValue(":ithang", ithang);
                    cm1.Parameters.AddWithValue(":macls", macls);
                    cm1.Parameters.AddWithValue(":idchidinh", idchidinh);
                    NpgsqlDataAdapter da1 = new NpgsqlDataAdapter();
                    da1.SelectCommand = cm1;
                    da1.Fill(dr1);                
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Item1 holds the issued lines and Item2 the returned lines; any error was already
            // rethrown by the catch block.
            return new System.Tuple<DataTable, DataTable>(dr, dr1);
        }

        /// <summary>
        /// Lấy tổng đã xuất trừ trả thuốc theo số hóa đơn xuất, so với tổng xuất trừ trả chung,
        /// lấy giá trị nhỏ hơn
        /// </summary>
        /// <param name="pMaTuTruc"></param>
        /// <param name="pMaHH"></param>
        /// <param name="pMaKH"></param>
        /// <param name="pMaDT"></param>
        /// <param name="pToaCon"></param>
        /// <param name="pMaCon"></param>
        /// <param name="pToaMo"></param>
        /// <param name="pNgayHD"></param>
        /// <param name="pMaDV"></param>
        /// <param name="pTraTheoKhoa"></param>
        /// <returns></returns>
        public double GetTongXuatTruTraTT_TheoHD(string pMaTuTruc, string pMaHH, string pMaKH, string pMaDT,
            int pToaCon, string pMaCon, int pToaMo, int pNgayHD, string pMaDV, string pTraTheoKhoa, string pSOHDX)
        {
            // Returnable quantity of one item against one issuing document, capped by what the
            // store still owes overall.
            string sWhereToaCon = "";
            string sWhereToaMo = "";
            string sWhereMaDV = "";
            string sSql = "";
            
            object oVal;
            double dVal;

            // TMO versus blank kyhieu, as in the other balance methods.
            if (pToaMo == 1)
            {
                sWhereToaMo = " AND COALESCE(kyhieu,'')='TMO'";
            }
            else
            {
                sWhereToaMo = " AND COALESCE(kyhieu,'')=''";
            }
            if (pToaCon == 1)
            {
                sWhereToaCon = " AND macon ='" + pMaCon + "'";
            }

            // The madv filter applies only to the per-document sum below, not to the overall sum.
            if (pTraTheoKhoa == "1")
            {
                sWhereMaDV = " AND madv = '" + pMaDV + "'";
            }

            // Per-document balance: the document's 'xbb' lines, as positive quantities, plus the
            // negative 'ttt' lines whose sohdx names it.
            sSql += "SELECT Sum(toncuoi) AS toncuoi ";
            sSql += "FROM   ( SELECT Sum(soluong) AS toncuoi ";
            sSql += "        FROM   CURRENT.pshdxn ";
            sSql += "        WHERE  mahh = '" + pMaHH.Replace("'", "") + "' ";
            sSql += "               AND makh = '" + pMaKH + "' ";
            sSql += "               AND madt = '" + pMaDT + "' ";
            sSql += "               AND COALESCE(tutruc,'') = '" + pMaTuTruc + "'";
            // The issuing document is matched on sohd, and only 'xbb' lines with toatutruc 1 or 2
            // count.
            sSql += "               AND sohd = '" + pSOHDX + "' ";
            sSql += "               AND loaixn = 'xbb' AND toatutruc IN (1,2) ";
            sSql += "               AND COALESCE(noitru,0) = 1 ";
            sSql += "               AND COALESCE(xoa,0) = 0 ";
            sSql += "               AND COALESCE(toacon, 0) = " + pToaCon + sWhereToaCon + sWhereToaMo + sWhereMaDV;

            sSql += "        UNION ";

            // Returns are negated so the outer SUM subtracts them; only lines whose thanhtoan is
            // empty or null are included.
            sSql += "        SELECT Sum(-soluong) AS toncuoi ";
            sSql += "        FROM   CURRENT.pshdxn ";
            sSql += "        WHERE  mahh = '" + pMaHH.Replace("'", "") + "' ";
            sSql += "               AND makh = '" + pMaKH + "' ";
            sSql += "               AND madt = '" + pMaDT + "' ";
            sSql += "               AND COALESCE(tutruc,'') = '" + pMaTuTruc + "'";
            sSql += "               AND sohdx = '" + pSOHDX + "'";
            sSql += "               AND loaixn = 'ttt' ";            
            sSql += "               AND COALESCE(noitru,0) = 1 ";
            sSql += "               AND COALESCE(xoa,0) = 0 ";
            sSql += "               AND COALESCE(toacon, 0) = " + pToaCon + sWhereToaCon + sWhereToaMo + sWhereMaDV;
            sSql += "               AND COALESCE(thanhtoan, '') = '') AS tam ";

            // A document with no matching lines gives null, which becomes 0 below.
            oVal = GetOneValue(sSql, "toncuoi");


            // Overall balance for the item in this store across all documents; there is no month
            // window and no date cut-off here.
            string sSql2 = "";
            sSql2 += "SELECT Sum(toncuoi) AS toncuoi ";
            sSql2 += "FROM   ( SELECT Sum(soluong) AS toncuoi ";
            sSql2 += "        FROM   CURRENT.pshdxn ";
            sSql2 += "        WHERE  mahh = '" + pMaHH.Replace("'", "") + "' ";
            sSql2 += "               AND makh = '" + pMaKH + "' ";
            sSql2 += "               AND madt = '" + pMaDT + "' ";            
            sSql2 += "               AND COALESCE(tutruc,'') = '" + pMaTuTruc + "'";
            sSql2 += "               AND loaixn = 'xbb' AND toatutruc IN (1,2) ";
            sSql2 += "               AND COALESCE(noitru,0) = 1 ";
            sSql2 += "               AND COALESCE(xoa,0) = 0 ";
            sSql2 += "               AND COALESCE(toacon, 0) = " + pToaCon + sWhereToaCon + sWhereToaMo;

            sSql2 += "        UNION ";

            sSql2 += "        SELECT Sum(-soluong) AS toncuoi ";
            sSql2 += "        FROM   CURRENT.pshdxn ";
            sSql2 += "        WHERE  mahh = '" + pMaHH.Replace("'", "") + "' ";
            sSql2 += "               AND makh = '" + pMaKH + "' ";
            sSql2 += "               AND madt = '" + pMaDT + "' ";
            sSql2 += "               AND COALESCE(tutruc,'') = '" + pMaTuTruc + "'";
            sSql2 += "               AND loaixn = 'ttt' ";
            sSql2 += "               AND COALESCE(noitru,0) = 1 ";
            sSql2 += "               AND COALESCE(xoa,0) = 0 ";
            sSql2 += "               AND COALESCE(toacon, 0) = " + pToaCon + sWhereToaCon + sWhereToaMo;
            sSql2 += "               AND COALESCE(thanhtoan, '') = '') AS tam ";

            object oVal1 = GetOneValue(sSql2, "toncuoi");

            dVal = Convert.ToDouble(("" + oVal) == "" ? 0 : oVal);

            double dVal1;
            dVal1 = Convert.ToDouble(("" + oVal1) == "" ? 0 : oVal1);

            // Returns the smaller value; for example 10 issued on the document with 4 returned
            // gives 6, and an overall balance of 5 makes the result 5.
            return (dVal <= dVal1) ? dVal : dVal1;
        }

        /// <summary>
        /// Lấy tổng đã xuất trừ trả thuốc theo số hóa đơn xuất, so với tổng xuất trừ trả chung,
        /// lấy giá trị nhỏ hơn
        /// </summary>
        /// <param name="pMaTuTruc"></param>
        /// <param name="pMaHH"></param>
        /// <param name="pMaKH"></param>
        /// <param name="pMaDT"></param>
        /// <param name="pToaCon"></param>
        /// <param name="pMaCon"></param>
        /// <param name="pToaMo"></param>
        /// <param name="pNgayHD"></param>
        /// <param name="pMaDV"></param>
        /// <param name="pTraTheoKhoa"></param>
        /// <param name="pSoHDX"></param>
        /// <returns></returns>
        public double GetTongXuatTruTraTT_THEO_SOHD(string pMaTuTruc, string pMaHH, string pMaKH, string pMaDT,
            int pToaCon, string pMaCon, int pToaMo, int pNgayHD, string pMaDV, string pTraTheoKhoa, string pSoHDX)
        {
            // Same computation as GetTongXuatTruTraTT_TheoHD: a per-document balance capped by the
            // overall balance of the store.
            string sWhereToaCon = "";
            string sWhereToaMo = "";
            string sWhereMaDV = "";
            string sSql = "";
            string sSql2 = "";
            object oVal;
            object oVal1;
            double dVal;
            double dVal1;

            if (pToaMo == 1)
            {
                sWhereToaMo = " AND COALESCE(kyhieu,'')='TMO'";
            }
            else
            {
                sWhereToaMo = " AND COALESCE(kyhieu,'')=''";
            }
            if (pToaCon == 1)
            {
                sWhereToaCon = " AND macon ='" + pMaCon + "'";
            }

            if (pTraTheoKhoa == "1")
            {
                sWhereMaDV = " AND madv = '" + pMaDV + "'";
            }

            // Per-document sum: 'xbb' lines of pSoHDX minus the unpaid 'ttt' lines whose sohdx is
            // pSoHDX, with the madv filter applied when pTraTheoKhoa is "1".
            sSql += "SELECT Sum(toncuoi) AS toncuoi ";
            sSql += "FROM   ( SELECT Sum(soluong) AS toncuoi ";
            sSql += "        FROM   CURRENT.pshdxn ";
            sSql += "        WHERE  mahh = '" + pMaHH.Replace("'", "") + "' ";
            sSql += "               AND makh = '" + pMaKH + "' ";
            sSql += "               AND madt = '" + pMaDT + "' ";
            sSql += "               AND COALESCE(tutruc,'') = '" + pMaTuTruc + "' ";
            sSql += "               AND sohd = '" + pSoHDX + "' ";
            sSql += "               AND loaixn = 'xbb' AND toatutruc IN (1,2) ";
            sSql += "               AND COALESCE(noitru,0) = 1 ";
            sSql += "               AND COALESCE(xoa,0) = 0 ";
            sSql += "               AND COALESCE(toacon, 0) = " + pToaCon + sWhereToaCon + sWhereToaMo + sWhereMaDV;

            sSql += "        UNION ";

            sSql += "        SELECT Sum(-soluong) AS toncuoi ";
            sSql += "        FROM   CURRENT.pshdxn ";
            sSql += "        WHERE  mahh = '" + pMaHH.Replace("'", "") + "' ";
            sSql += "               AND makh = '" + pMaKH + "' ";
            sSql += "               AND madt = '" + pMaDT + "' ";
            sSql += "               AND COALESCE(tutruc,'') = '" + pMaTuTruc + "' ";
            sSql += "               AND sohdx = '" + pSoHDX + "' ";
            sSql += "               AND loaixn = 'ttt' ";
            sSql += "               AND COALESCE(noitru,0) = 1 ";
            sSql += "               AND COALESCE(xoa,0) = 0 ";
            sSql += "               AND COALESCE(toacon, 0) = " + pToaCon + sWhereToaCon + sWhereToaMo + sWhereMaDV;
            sSql += "               AND COALESCE(thanhtoan, '') = '') AS tam ";

            oVal = GetOneValue(sSql, "toncuoi");

            // Overall sum for the item in this store, without the document or madv filters.
            sSql2 += "SELECT Sum(toncuoi) AS toncuoi ";
            sSql2 += "FROM   ( SELECT Sum(soluong) AS toncuoi ";
            sSql2 += "        FROM   CURRENT.pshdxn ";
            sSql2 += "        WHERE  mahh = '" + pMaHH.Replace("'", "") + "' ";
            sSql2 += "               AND makh = '" + pMaKH + "' ";
            sSql2 += "               AND madt = '" + pMaDT + "' ";
            sSql2 += "               AND COALESCE(tutruc,'') = '" + pMaTuTruc + "' ";
            sSql2 += "               AND loaixn = 'xbb' AND toatutruc IN (1,2) ";
            sSql2 += "               AND COALESCE(noitru,0) = 1 ";
            sSql2 += "               AND COALESCE(xoa,0) = 0 ";
            sSql2 += "               AND COALESCE(toacon, 0) = " + pToaCon + sWhereToaCon + sWhereToaMo;

            sSql2 += "        UNION ";

            sSql2 += "        SELECT Sum(-soluong) AS toncuoi ";
            sSql2 += "        FROM   CURRENT.pshdxn ";
            sSql2 += "        WHERE  mahh = '" + pMaHH.Replace("'", "") + "' ";
            sSql2 += "               AND makh = '" + pMaKH + "' ";
            sSql2 += "               AND madt = '" + pMaDT + "' ";
            sSql2 += "               AND COALESCE(tutruc,'') = '" + pMaTuTruc + "' ";
            sSql2 += "               AND loaixn = 'ttt' ";
            sSql2 += "               AND COALESCE(noitru,0) = 1 ";
            sSql2 += "               AND COALESCE(xoa,0) = 0 ";
            sSql2 += "               AND COALESCE(toacon, 0) = " + pToaCon + sWhereToaCon + sWhereToaMo;
            sSql2 += "               AND COALESCE(thanhtoan, '') = '') AS tam ";

            oVal1 = GetOneValue(sSql2, "toncuoi");

            // Null or DBNull results count as 0.
            dVal = Convert.ToDouble(("" + oVal) == "" ? 0 : oVal);
            dVal1 = Convert.ToDouble(("" + oVal1) == "" ? 0 : oVal1);

            // The smaller value bounds how much can be returned against this document.
            return (dVal <= dVal1) ? dVal : dVal1;
        }

        /// <summary>
        /// Lấy các hàng hóa đã xuất theo số hóa đơn xuất, trừ đi số đã nhập trả
        /// </summary>
        /// <param name="pMaHH"></param>
        /// <param name="pMaKH"></param>
        /// <param name="pMaBN"></param>
        /// <param name="pMaDT"></param>
        /// <param name="pToaCon"></param>
        /// <param name="pMaCon"></param>
        /// <param name="pKyHieuTMO"></param>
        /// <param name="pMaTuTruc"></param>
        /// <returns></returns>
        public DataTable GetHoangHoaDaXuat_THEO_SOHD(string pMaHH, string pMaKH, string pMaBN, string pMaDT,
            int pToaCon, string pMaCon, string pKyHieuTMO, string pMaTuTruc, string pSoHDX)
        {
            // Lists the lots of one item issued on document pSoHDX to a patient from one store,
            // minus what has already come back against that document, as toncuoi per lot.
            string sWhere = "";
            string sSql = "";

            try
            {
                // A child record is narrowed to its own macon.
                if (pToaCon == 1)
                {
                    sWhere = " AND macon ='" + pMaCon.Replace("'", "''") + "'";
                }

                // The outer query sums the signed quantities per lot and keeps visa, solo and
                // kyhieu as part of each lot's identity.
                sSql += "SELECT a.mahh, ";
                sSql += "       th.tenhh, ";
                sSql += "       th.dvt, ";
                sSql += "       giavat, ";
                sSql += "       giaxuat, ";
                sSql += "       giabhyt, ";
                sSql += "       giakc, ";
                sSql += "       handung, ";
                sSql += "       khole, ";
                sSql += "       bhyt, ";
                sSql += "       visa, ";
                sSql += "       solo, kyhieu, ";
                sSql += "       sdnguonkhac, ";
                sSql += "       Sum(soluong) AS toncuoi ";
                // First branch: positive quantities from the 'xbb' lines of document pSoHDX that
                // have noitru = 1 and are not deleted.
                sSql += "FROM   (SELECT a.mahh, ";
                sSql += "               a.giavat, ";
                sSql += "               a.giaban                   AS giaxuat, ";
                sSql += "               a.giabhyt, ";
                sSql += "               a.giakc, ";
                sSql += "               a.handung, ";
                sSql += "               a.khole, ";
                sSql += "               COALESCE(a.bhyt, 0)        AS bhyt, ";
                sSql += "               COALESCE(a.sdnguonkhac, 0) AS sdnguonkhac, ";
                sSql += "               a.visa, ";
                sSql += "               a.solo, a.kyhieu, ";
                sSql += "               a.sohd, ";
                sSql += "               a.sohdx, ";
                sSql += "               a.soluong ";
                sSql += "        FROM   CURRENT.pshdxn a ";
                sSql += "        WHERE  a.mahh = '" + pMaHH.Replace("'", "''") + "' ";
                sSql += "               AND a.mabn = '" + pMaBN.Replace("'", "''") + "' ";
                sSql += "               AND a.makh = '" + pMaKH.Replace("'", "''") + "' ";
                sSql += "               AND loaixn = 'xbb' ";
                sSql += "               AND a.tutruc = '" + pMaTuTruc.Replace("'", "''") + "' ";
                sSql += "               AND a.sohd = '" + pSoHDX.Replace("'", "''") + "' ";
                sSql += "               AND a.noitru = 1 ";
                sSql += "               AND a.xoa = 0 ";
                sSql += "               AND COALESCE(toacon, 0) = " + pToaCon + sWhere;
                sSql += "               AND COALESCE(a.kyhieu, '') = '" + pKyHieuTMO.Replace("'", "''") + "' ";
                sSql += "        UNION ";
                // Second branch: the negated quantities of 'ttt' lines whose sohdx is pSoHDX, so
                // summing them subtracts the returns.
                sSql += "        SELECT a.mahh, ";
                sSql += "               a.giavat, ";
                sSql += "               a.giaban                   AS giaxuat, ";
                sSql += "               a.giabhyt, ";
                sSql += "               a.giakc, ";
                sSql += "               a.handung, ";
                sSql += "               a.khole, ";
                sSql += "               COALESCE(a.bhyt, 0)        AS bhyt, ";
                sSql += "               COALESCE(a.sdnguonkhac, 0) AS sdnguonkhac, ";
                sSql += "               a.visa, ";
                sSql += "               a.solo, a.kyhieu, ";
                sSql += "               a.sohd, ";
                sSql += "               a.sohdx, ";
                sSql += "               -a.soluong ";
                sSql += "        FROM   CURRENT.pshdxn a ";
                sSql += "        WHERE  a.mahh = '" + pMaHH + "' ";
                sSql += "               AND a.mabn = '" + pMaBN + "' ";
                sSql += "               AND a.makh = '" + pMaKH + "' ";
                sSql += "               AND loaixn = 'ttt' ";
                sSql += "               AND a.tutruc = '" + pMaTuTruc + "' ";
                sSql += "               AND a.sohdx = '" + pSoHDX + "' ";
                sSql += "               AND a.noitru = 1 ";
                sSql += "               AND a.xoa = 0 ";
                sSql += "               AND COALESCE(toacon, 0) = " + pToaCon + sWhere;
                sSql += "               AND COALESCE(a.kyhieu, '') = '" + pKyHieuTMO + "') a ";
                sSql += "       LEFT JOIN CURRENT.dmthuoc th ON a.mahh = th.mahh ";
                // There is no HAVING clause, so fully returned lots come back with toncuoi 0;
                // AddHangHoa's add path skips them.
                sSql += " GROUP  BY a.mahh, ";
                sSql += "          th.tenhh, ";
                sSql += "          th.dvt, ";
                sSql += "          giavat, ";
                sSql += "          giaxuat, ";
                sSql += "          giabhyt, ";
                sSql += "          giakc, ";
                sSql += "          handung, ";
                sSql += "          khole, ";
                sSql += "          bhyt, ";
                sSql += "          visa, ";
                sSql += "          solo, kyhieu, ";
                sSql += "          sdnguonkhac ";
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Runs the query through GetTable; the rows feed AddHangHoa as pDtLoHH.
            return GetTable("", sSql);
        }


        public DataTable TraTMO_TuTruc_CLS(string pMaBN, string pMaBA, string pMaDT, string pMaTuTruc)
        {
            // Lists the distinct orders (chidinhcls) for one patient, record and madt whose
            // catalogue entry in dmcls has vattu = 1 and which are not deleted.
            DataTable dtDsCls = new DataTable();
            try
            {
                string sSql = "";
                sSql += " SELECT distinct ls.macls, cls.tencls, ls.idchidinh, ls.ngaycd ";
                sSql += " FROM current.chidinhcls ls, ";
                sSql += " current.dmcls cls ";
                sSql += " WHERE ls.macls = cls.macls ";
                sSql += " and ls.mabn = '" + pMaBN.Replace("'", "''") + "' ";
                sSql += " and ls.maba = '" + pMaBA.Replace("'", "''") + "' ";
                sSql += " and ls.madt = '" + pMaDT.Replace("'", "''") + "'";
                // A null vattu counts as 0, so such catalogue entries are left out.
                sSql += " and COALESCE(cls.vattu,0) = 1 ";
                sSql += " and ls.xoa = 0 ";
                // Ordered by idchidinh so the list comes back in a stable order.
                sSql += " ORDER BY ls.idchidinh";
                
                dtDsCls = GetTable("", sSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Errors are rethrown; an empty table means no matching orders exist.
            return dtDsCls;
        }
        #endregion
    }
}
