/*
 * Supports inpatient ward screens over PostgreSQL. It finds and flags archive numbers (soluutru)
 * and transfer numbers (socv), answers yes/no questions about a patient's admission and transfer
 * rows, sums costs and payments for one admission, and lists ward patients and treatment records.
 * The constructors turn the selected month and a look-back day count into yyyyMM integers
 * (iThanght, iThang03), which bound the ward list query. The totals and list methods choose
 * between the tbl_c_ and tbl_s_ table sets by asking CheckKetChuyen about strThang, so the month
 * given at construction decides which tables they read. The yes/no checks read an empty or NULL
 * result as false, and the totals map NULL to zero.
 */
using System;
using System.Linq;
using System.Data;
using Npgsql;
using NpgsqlTypes;
using DataAccess.Entity;
using LibraryApp;
using OTH;

namespace DataAccess.Adapter
{
    public partial class KhamBenhAdapter : PgFunctions
    {
        /// <summary>
        /// Column names that match aFieldType by position: entry i is sent with type aFieldType[i].
        /// For example, "thanhtien" at index 1 pairs with Numeric and "ngayhd" at index 6 pairs
        /// with Date. Both arrays hold 13 entries and must be edited together, or every later name
        /// gets the wrong type.
        /// </summary>
        private string[] aField = new string[] {	"taikhoan",
        "thanhtien"	,
        "ghichu"	,
        "khochan"	,
        "khole"	,
        "sohd"	,
        "ngayhd"	,
        "madv"	,
        "makh"	,
        "loaixn"	,
        "tenmay"	,
        "thangkt",
        "namkt"	,};
        /// <summary>
        /// Matches aFieldTypeCT by position, with 17 entries each. "ngayhd" at index 7 is Date, and
        /// "giavat", "giaban", "soluong" and "ThanhTien" at indexes 9, 10, 12 and 13 are Numeric.
        /// Inserting or removing a name here shifts every type after it.
        /// </summary>
        private string[] aFieldCT = new string[] {	"taikhoan"	,
        "madv"	,
        "khochan"	,
        "khole"	,
        "makh"	,
        "loaixn",
        "sohd"	,
        "ngayhd"	,
        "mahh"	,
        "giavat"	,
        "giaban" 	,
        "handung"	,
        "soluong"   ,
        "ThanhTien" ,
        "tenmay"	,
        "thangkt"	,
        "namkt"};
        /// <summary>
        /// Matches aFieldTypeHD by position, with 6 entries each. Only "stt" at index 4 is Numeric.
        /// </summary>
        private string[] aFieldHD = new string[] {
		"thangkt"	,
		"namkt"	,        
		"loaixn"	,
		"tenmay"	,
		"stt"	,
        "maloai"	         
        };
        private NpgsqlTypes.NpgsqlDbType[] aFieldType = new NpgsqlTypes.NpgsqlDbType[] {	NpgsqlTypes.NpgsqlDbType.Varchar	,
        NpgsqlTypes.NpgsqlDbType.Numeric	,
        NpgsqlTypes.NpgsqlDbType.Varchar	,
        NpgsqlTypes.NpgsqlDbType.Varchar	,
        NpgsqlTypes.NpgsqlDbType.Varchar	,
        NpgsqlTypes.NpgsqlDbType.Varchar	,
        NpgsqlTypes.NpgsqlDbType.Date	,
        NpgsqlTypes.NpgsqlDbType.Varchar	,
        NpgsqlTypes.NpgsqlDbType.Varchar,
        NpgsqlTypes.NpgsqlDbType.Varchar ,
        NpgsqlTypes.NpgsqlDbType.Varchar	,
        NpgsqlTypes.NpgsqlDbType.Varchar,
	NpgsqlTypes.NpgsqlDbType.Varchar	};
        private NpgsqlTypes.NpgsqlDbType[] aFieldTypeCT = new NpgsqlTypes.NpgsqlDbType[] {	NpgsqlTypes.NpgsqlDbType.Varchar,
        NpgsqlTypes.NpgsqlDbType.Varchar	,
        NpgsqlTypes.NpgsqlDbType.Varchar	,
        NpgsqlTypes.NpgsqlDbType.Varchar	,
	    NpgsqlTypes.NpgsqlDbType.Varchar ,
        NpgsqlTypes.NpgsqlDbType.Varchar ,
        NpgsqlTypes.NpgsqlDbType.Varchar	,
        NpgsqlTypes.NpgsqlDbType.Date	,
        NpgsqlTypes.NpgsqlDbType.Varchar	,
        NpgsqlTypes.NpgsqlDbType.Numeric	,
        NpgsqlTypes.NpgsqlDbType.Numeric	,
        NpgsqlTypes.NpgsqlDbType.Varchar	,
        NpgsqlTypes.NpgsqlDbType.Numeric	,
        NpgsqlTypes.NpgsqlDbType.Numeric	,
	    NpgsqlTypes.NpgsqlDbType.Varchar,
        NpgsqlTypes.NpgsqlDbType.Varchar	,
        NpgsqlTypes.NpgsqlDbType.Varchar	};
        private NpgsqlTypes.NpgsqlDbType[] aFieldTypeHD = new NpgsqlTypes.NpgsqlDbType[] {
	    NpgsqlTypes.NpgsqlDbType.Varchar,
	    NpgsqlTypes.NpgsqlDbType.Varchar,
	    NpgsqlTypes.NpgsqlDbType.Varchar,
	    NpgsqlTypes.NpgsqlDbType.Varchar,
	    NpgsqlTypes.NpgsqlDbType.Numeric,
	    NpgsqlTypes.NpgsqlDbType.Varchar
        };
        /// <summary>
        /// strThang and strNam hold the selected month and year as given. strThang is passed to
        /// CheckKetChuyen, and both are inserted as text into the chuyenphong and qtdieutri month
        /// filters of GetDsBNNoiTru.
        /// </summary>
        string strThang = "";
        string strNam = "";
        string strMaKhoa = "";
        string strMaPhong = "";
        string strTenMay = "";
        string strTaiKhoan = "";
        string lThang02 = "";
        string lNam02 = "";
        /// <summary>
        /// The working date. The first constructor sets it to DateTime.Now and the second takes it
        /// from the caller. GetDsBNNoiTru turns it into a yyyyMMdd number to set khammoi and
        /// denhen.
        /// </summary>
        private DateTime dNgayChonLV;
        /// <summary>
        /// yyyyMM of the month reached by stepping iSoNgayLui days back from the 1st of the
        /// selected month. It is the exclusive lower bound of the accounting-month window in
        /// GetDsBNNoiTru.
        /// </summary>
        private int iThang03;
        /// <summary>
        /// Only the first constructor sets this, as iThang03 plus one using plain integer addition.
        /// The second constructor leaves it at 0.
        /// </summary>
        private int iThang02;
        /// <summary>
        /// yyyyMM of the selected month itself. It is the inclusive upper bound of the window and
        /// the cut-off for discharge months in GetDsBNNoiTru.
        /// </summary>
        private int iThanght;
        /// <summary>
        /// Scratch date used only while the constructors derive iThanght and iThang03.
        /// </summary>
        private DateTime dtam;
        private int iSoNgayLui = 0;

        NpgsqlTransaction trans;
        NpgsqlDataAdapter da;
        /// <summary>
        /// Each Update method replaces this command with a new one on bsConn before executing it.
        /// </summary>
        NpgsqlCommand cmd;
        /// <summary>
        /// The local dt variables inside the query methods hide this field.
        /// </summary>
        DataTable dt;

        /// <summary>
        /// Supplies the table names spliced into the queries. Its c_ and s_ variants are chosen
        /// through oCheckLogIn.
        /// </summary>
        private clsTableName oTableName = new clsTableName();
        private clsTableName ClsTableName = new clsTableName();
        /// <summary>
        /// Its CheckKetChuyen(strThang) decides whether the tbl_c_ or tbl_s_ tables are queried.
        /// </summary>
        private CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();

        private KhamBenh khambenh;

        private int pTuyen = 0;
        private int pTuyenXML = 0;

        /// <summary>
        /// Uses the global connection and fixes the working date at construction time. The month
        /// bounds are derived exactly as in the constructor that takes pNgayLV.
        /// </summary>
        public KhamBenhAdapter(string pThang, string pNam, string pThang02, string pNam02, string pMaKhoa, string pMaPhong, string pTaiKhoan, string pTenMay, int pSoNgayLui)
        {
            bsConn = LibraryApp.ClsConnection.conn;
            strThang = pThang;
            strNam = pNam;
            strTenMay = pTenMay;
            strMaKhoa = pMaKhoa;
            strMaPhong = pMaPhong;
            strTaiKhoan = pTaiKhoan;
            lThang02 = pThang02;
            lNam02 = pNam02;
            dNgayChonLV = DateTime.Now;
            iSoNgayLui = pSoNgayLui;
            // Convert.ToInt16 throws on non-numeric year or month text, and the DateTime
            // constructor throws for a month outside 1 to 12. A bad month therefore fails
            // construction.
            dtam = new DateTime(Convert.ToInt16(strNam), Convert.ToInt16(strThang), 1);
            // Joins the year with a two-digit month, so month 3 of year Y becomes the integer Y03.
            // Because of this format, later months always compare as larger numbers, even across
            // years.
            iThanght = Convert.ToInt32(dtam.Year.ToString().Trim() + dtam.Month.ToString().PadLeft(2, '0').Trim());
            // Example: from the 1st of month 03, stepping back 40 days lands in January, so
            // iThang03 becomes Y01. A step of 1 day from month 01 lands in month 12 of year Y-1,
            // giving (Y-1)12, which is still below Y01.
            dtam = dtam.AddDays(-iSoNgayLui);
            iThang03 = Convert.ToInt32(dtam.Year.ToString().Trim() + dtam.Month.ToString().PadLeft(2, '0').Trim());
            // With a 40-day step from month 03, iThang02 is Y02.
            iThang02 = iThang03 + 1;
        }

        /// <summary>
        /// Same derivation as the first constructor, except that the working date comes from
        /// pNgayLV and iThang02 is not set.
        /// </summary>
        public KhamBenhAdapter(DateTime pNgayLV, string pThang, string pNam, string pThang02, string pNam02, string pMaKhoa, string pMaPhong, string pTaiKhoan, string pTenMay, int pSoNgayLui)
        {
            bsConn = LibraryApp.ClsConnection.conn;
            strThang = pThang;
            strNam = pNam;
            strTenMay = pTenMay;
            strMaKhoa = pMaKhoa;
            strMaPhong = pMaPhong;
            strTaiKhoan = pTaiKhoan;
            lThang02 = pThang02;
            lNam02 = pNam02;
            dNgayChonLV = pNgayLV;
            iSoNgayLui = pSoNgayLui;
            dtam = new DateTime(Convert.ToInt16(strNam), Convert.ToInt16(strThang), 1);
            iThanght = Convert.ToInt32(dtam.Year.ToString().Trim() + dtam.Month.ToString().PadLeft(2, '0').Trim());
            dtam = dtam.AddDays(-iSoNgayLui);
            iThang03 = Convert.ToInt32(dtam.Year.ToString().Trim() + dtam.Month.ToString().PadLeft(2, '0').Trim());
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a '...' literal, for example O'Hara
        /// becomes O''Hara. A null input returns null, which string concatenation turns into empty
        /// text, so the query compares against ''.
        /// </summary>
        private static string EscapeSql(string pValue)
        {
            return pValue == null ? null : pValue.Replace("'", "''");
        }

        /// <summary>
        /// The lookup ignores case because both tents and the argument are lowered. A null pThamSo
        /// throws at ToLower before any query runs.
        /// </summary>
        public object GetThamSo(string pThamSo)
        {
            string str = "select giatri from current.system where lower(tents) ='" + EscapeSql(pThamSo.ToLower()) + "'";
            return GetOneValue(str);
        }

        /// <summary>
        /// Returns the lowest stt with both tam and dacap false. Because min is an aggregate, it
        /// yields one SQL NULL rather than no row when nothing is free.
        /// </summary>
        public object GetSoLuuTru(string pNamKT)
        {
            string str = " select min(stt)  from current.soluutru  where dacap = false and tam=false ";

            return GetOneValue(str);
        }

        /// <summary>
        /// Writes both flags for one stt. GetSoLuuTru skips any number where either flag is true,
        /// so setting either flag removes the number from that pool, and setting both to false puts
        /// it back.
        /// </summary>
        public void UpdateSoLuuTru(bool pTam, bool pDaCap, double pStt,string pNamKT)
        {
            string Sql = " UPDATE current.soluutru SET " +
                           "      tam = :tam, dacap = :dacap " +
                           " WHERE stt = :stt "
                ;
            cmd = new NpgsqlCommand(Sql, bsConn);
            cmd.Parameters.AddWithValue("tam", pTam);
            cmd.Parameters.AddWithValue("dacap", pDaCap);
            cmd.Parameters.AddWithValue("stt", pStt);
            cmd.Parameters.AddWithValue("nam", pNamKT);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// True only when a row with this stt has dacap set to true. A DBNull result converts to
        /// "", so a missing row reads as false.
        /// </summary>
        public Boolean CheckSoLuuTruDaCap(double pSTT, string pNamKT)
        {
            string ret = "";
            string Sql = " SELECT stt FROM current.soluutru " +
                           " WHERE stt =" + pSTT.ToString() + "" +
                           "      AND dacap = true "
                ;
            ret = (GetOneValue(Sql) ?? "").ToString();
            if (ret == "") return false;
            else return true;
        }

        /// <summary>
        /// True when the admission row exists and its soluu is non-empty. No row, a NULL soluu and
        /// an empty soluu all give false.
        /// </summary>
        public Boolean CheckSoLuuBNNoiTru(string pMaBN, string pMaBA)
        {
            string ret = "";
            string Sql = " SELECT soluu FROM current.bnnoitru " +
                           " WHERE mabn ='" + EscapeSql(pMaBN) + "' AND maba ='" + EscapeSql(pMaBA) + "'"
                ;
            ret = (GetOneValue(Sql) ?? "").ToString();
            if (ret == "") return false;
            else return true;
        }

        /// <summary>
        /// Searches every other mabn for the same soluu. True means a different patient already
        /// holds the number, and the patient's own row never counts.
        /// </summary>
        public Boolean CheckSoLuuDaCapChoBNKhac(string pMaBN, string pSoLuu)
        {
            string ret = "";
            string Sql = " SELECT soluu FROM current.bnnoitru " +
                           " WHERE mabn !='" + EscapeSql(pMaBN) + "' AND soluu ='" + EscapeSql(pSoLuu) + "'"
                ;
            ret = (GetOneValue(Sql) ?? "").ToString();
            if (ret == "") return false;
            else return true;
        }

    //chuyen vien

     public object GetSoChuyenVien()
     {
        // Same pattern as GetSoLuuTru, applied to the transfer-number table. The lowest free socv
        // is returned as text.
        string sql = "";
        string stam = "";
        try
        {
            // Filters on the same tam and dacap pair that UpdateSoChuyenVien writes, so a number
            // marked by that method is no longer offered.
            sql = " SELECT min(socv)  FROM current.socv  WHERE tam = false AND dacap = false ";
            stam = GetOneValue(sql).ToString();
        }
        catch (Exception ex)
        {
            throw ex;
        }
        return stam;
     }

     /// <summary>
     /// Sets both flags on one socv. If no row matches, the statement changes nothing and raises no
     /// error.
     /// </summary>
     public void UpdateSoChuyenVien(Boolean pTam,Boolean pDaCap, string pSoCV)
     {
         string Sql = " UPDATE current.socv SET " +
                        "      tam=:tam, dacap =:dacap " +
                        " WHERE socv =:socv "
             ;
         cmd = new NpgsqlCommand(Sql, bsConn);
         cmd.Parameters.AddWithValue("tam", pTam);
         cmd.Parameters.AddWithValue("dacap", pDaCap);
         cmd.Parameters.AddWithValue("socv", pSoCV);
         cmd.ExecuteNonQuery();
     }

     /// <summary>
     /// True only when this socv exists with dacap set to true. A missing row reads as false.
     /// </summary>
     public bool CheckSoChuyenVienDaCap(string pSoCV)
     {
         string ret = "";
         string Sql = " SELECT socv FROM current.socv " +
                        " WHERE socv = '" + EscapeSql(pSoCV) + "' " +
                        "      AND dacap = true "
             ;
         ret = (GetOneValue(Sql) ?? "").ToString();
         if (ret == "") return false;
         else return true;
     }

     /// <summary>
     /// True when a transfer record with this socv and mabn is not deleted. COALESCE makes a NULL
     /// xoa count as not deleted.
     /// </summary>
     public bool CheckSoCV(string pSoCV, string pMaBN)
     {
         string ret = "";
         string Sql = " SELECT socv FROM current.chuyenvien " +
                        " WHERE socv = '" + EscapeSql(pSoCV) + "' AND mabn = '" + EscapeSql(pMaBN) + "' AND COALESCE(xoa,0)=0 "
             ;
         ret = (GetOneValue(Sql) ?? "").ToString();
         if (ret == "") return false;
         else return true;
     }

     /// <summary>
     /// True when the admission row exists and its socv is non-empty. No row, NULL and '' all give
     /// false.
     /// </summary>
     public bool CheckSoCVBNNoiTru(string pMaBN, string pMaBA)
     {
         string ret = "";
         string Sql = " SELECT socv FROM current.bnnoitru " +
                        " WHERE mabn ='" + EscapeSql(pMaBN) + "' AND maba ='" + EscapeSql(pMaBA) + "'"
             ;
         ret = (GetOneValue(Sql) ?? "").ToString();
         if (ret == "") return false;
         else return true;
     }

     /// <summary>
     /// Writes socv onto the admission row, always in tbl_c_bnnoitru whatever CheckKetChuyen would
     /// choose. If no row matches mabn and maba, nothing changes.
     /// </summary>
     public void UpdateSoCV2BNNoiTru(string pMaBN, string pMaBA, string pSoCV)
     {
         string Sql = " UPDATE " + oTableName.tbl_c_bnnoitru + " SET " +
                        "      socv=:socv " +
                        " WHERE mabn =:mabn AND maba =:maba "
             ;
         cmd = new NpgsqlCommand(Sql, bsConn);
         cmd.Parameters.AddWithValue("mabn", pMaBN);
         cmd.Parameters.AddWithValue("maba", pMaBA);
         cmd.Parameters.AddWithValue("socv", pSoCV);
         cmd.ExecuteNonQuery();
     }

     /// <summary>
     /// Counts only non-deleted transfer records with noitru = 1, so a transfer that is not for an
     /// inpatient admission returns false.
     /// </summary>
     public Boolean CheckBNDaChuyenVien(string pMaBN, string pMaBA)
     {
         string ret = "";
         string Sql = "";
         Sql = " SELECT mabn FROM current.chuyenvien " +
                 " WHERE mabn = '" + EscapeSql(pMaBN) + "' AND maba = '" + EscapeSql(pMaBA) + "' AND COALESCE(XOA,0) = 0 AND COALESCE(noitru,0) = 1 ";
         ret = (GetOneValue(Sql) ?? "").ToString();

         if (ret == "") return false;
         else return true;
     }

     /// <summary>
     /// An iCV of 1 reads chuyenvienlao, and any other value reads chuyenvien. The first query only
     /// tests whether a matching non-deleted inpatient transfer exists.
     /// </summary>
     public string getSOCV_CVLao(string pMaBN, string pMaBA,string pNamKT,int iCV)
     {
         string ret = "";
         string ret1 = "";
         string s = "";
         if (iCV == 1)
             s = "current.chuyenvienlao ";
         else
             s = "current.chuyenvien ";

         Boolean b = false;

         string Sql = " SELECT mabn FROM " + s + " WHERE mabn = '" + EscapeSql(pMaBN) + "' AND maba = '" + EscapeSql(pMaBA) + "' AND COALESCE(XOA,0) = 0 AND COALESCE(noitru,0) = 1 ";
         ret = (GetOneValue(Sql) ?? "").ToString();

         if (ret == "") b = false;
         else b = true;

         // The socv lookup runs only when that row was found. The method returns "" when there is
         // no row or when socv is NULL.
         if (b)
         {
             Sql = " SELECT socv FROM " + s + " WHERE mabn = '" + EscapeSql(pMaBN) + "' AND maba = '" + EscapeSql(pMaBA) + "' AND COALESCE(XOA,0) = 0 AND COALESCE(noitru,0) = 1 ";
             ret1 = (GetOneValue(Sql) ?? "").ToString();
         }

         return ret1;
     }

     /// <summary>
     /// True when the admission is not deleted and has a non-empty matttv. A missing row or an
     /// empty matttv gives false.
     /// </summary>
     public Boolean CheckBNDaTuVong(string pMaBN, string pMaBA)
     {
         string ret = "";
         string Sql = "";
         Sql = " SELECT matttv FROM current.bnnoitru " +
                 ""+
                 " WHERE mabn = '" + EscapeSql(pMaBN) + "' AND maba = '" + EscapeSql(pMaBA) + "' AND COALESCE(XOA,0) = 0 ";

         ret = (GetOneValue(Sql) ?? "").ToString();
         

         if (ret == "") return false;
         else return true;
     }

    //chuc nang vien phi noi tru
    
        private DateTime GetNgayLV()
        {
            // Reads the 'ngaylv' system value and converts it with Convert.ToDateTime. A text
            // value is parsed using the current culture.
            object oRet;
            string sql = "select giatri from current.system where lower(tents) ='ngaylv'";
            oRet = GetOneValue(sql);
            return Convert.ToDateTime(oRet);
        }

        /// <summary>
        /// Adds the cost total from vouchers (chungtu) to the total from test orders (chidinhcls)
        /// for one inpatient admission.
        /// </summary>
        public double GetTongChiPhi(string pMaBN, string pMaBA)
        {
            double dRet=0;
            double dtmpBH, dtmpDV;
            object oRet;
            string sql = "";
            string sql2 = "";
            string stable="";
            string stable2="";
            // When CheckKetChuyen(strThang) is false, the tbl_c_ tables are read, otherwise the
            // tbl_s_ ones. The same rule applies in every total and list method below.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                stable = oTableName.tbl_c_chidinhcls;
                stable2 = oTableName.tbl_c_chungtu;
            }
            else{
                stable = oTableName.tbl_s_chidinhcls;
                stable2 = oTableName.tbl_s_chungtu;
            }
            // Vouchers are matched on makh = pMaBA. xbb amounts count as positive and nkt amounts
            // as negative. Example: xbb rows of 500 and 300 with an nkt row of 100 give 700.
            sql = " select sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' then thanhtien else 0 end) from " + stable2 +" where mabn ='" + EscapeSql(pMaBN) + "' and makh ='" + EscapeSql(pMaBA) + "' " +
                  " and current.isnull(noitru,0) = 1 " +
                  " and current.isnull(xoa,0) != 1       " +
                  " and (loaixn='xbb' or loaixn='nkt')";
            oRet = GetOneValue(sql);

            dtmpBH = Convert.ToDouble(oRet == DBNull.Value ? 0 : oRet);

            // Test orders are matched on maba, not makh, and keep the same noitru and xoa filters.
            sql2 = "select sum(current.isnull(thanhtien,0)) from " + stable + " where mabn ='" + EscapeSql(pMaBN) + "' and maba ='" + EscapeSql(pMaBA) + "' " +
                   " and current.isnull(noitru,0) = 1 " +
                   " and current.isnull(xoa,0) != 1 ";
            oRet = GetOneValue(sql2);
            dtmpDV = Convert.ToDouble(oRet == DBNull.Value ? 0 : oRet);

            // Continuing the example: 700 from vouchers plus 200 from test orders gives 900.
            dRet = dtmpBH + dtmpDV;

            return dRet;
        }

        /// <summary>
        /// Net amount received for the admission: tamung plus thu plus miengiam minus chi. Example:
        /// 1000 + 200 + 50 - 300 = 950.
        /// </summary>
        public double GetTongThu(string pMaBN, string pMaBA)
        {
            string sql = "";
            string stable = "";
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                stable = oTableName.tbl_c_congno;
            }
            else
            {
                stable = oTableName.tbl_s_congno;
            }
            // If any one sum is NULL, for example thu is NULL on every matching row, the whole
            // expression is NULL and the method returns 0, not the other amounts.
            sql = "select sum(tamung) + sum(thu) + sum(miengiam) - sum(chi) from " + stable + " cn  where mabn ='" + EscapeSql(pMaBN) + "' and maba ='" + EscapeSql(pMaBA) + "' and coalesce(xoa,0) = 0 ";
            double dRet;
            object oRet =  GetOneValue(sql);
            dRet = Convert.ToDouble(oRet == DBNull.Value ? 0 : oRet);
            return dRet;
        }

        /// <summary>
        /// Advance payments net of refunds: sum of tamung minus sum of chi. Example: 1000 - 300 =
        /// 700. A NULL in either sum gives 0.
        /// </summary>
        public double GetTongTamUng(string pMaBN, string pMaBA)
        {
            string sql = "";
            string stable = "";
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                stable = oTableName.tbl_c_congno;
            }
            else
            {
                stable = oTableName.tbl_s_congno;
            }
            sql = "select sum(tamung) - sum(chi) from " + stable + " cn  where mabn ='" + EscapeSql(pMaBN) + "' and maba ='" + EscapeSql(pMaBA) + "' and coalesce(xoa,0) = 0 ";
            object oRet = GetOneValue(sql);
            double dRet = Convert.ToDouble(oRet == DBNull.Value ? 0 : oRet);
            return dRet;
        }

        /// <summary>
        /// Returns the raw ngayrv value, which may be a date, DBNull or whatever GetOneValue gives
        /// for no row. No conversion is done.
        /// </summary>
        public object GetNgayRaVien(string pMaBN, string pMaBA)
        {
            string sql, stable;
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                stable = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                stable = oTableName.tbl_s_bnnoitru;
            }
            sql = "select ngayrv from " + stable + " where mabn ='" + EscapeSql(pMaBN) + "' and maba ='" + EscapeSql(pMaBA) + "'";
            object oRet = GetOneValue(sql);
            return oRet;
        }

        /// <summary>
        /// Returns the raw ravien value without conversion. The first matching row decides the
        /// result.
        /// </summary>
        public object GetRaVien(string pMaBN, string pMaBA)
        {
            string sql, stable;
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                stable = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                stable = oTableName.tbl_s_bnnoitru;
            }
            sql = "select ravien from " + stable + " where mabn ='" + EscapeSql(pMaBN) + "' and maba ='" + EscapeSql(pMaBA) + "'";
            object oRet = GetOneValue(sql);
            return oRet;

        }


        /// <summary>
        /// Builds the ward list for department pMaDV, using the working-date flags and the month
        /// window from the constructor, then recomputes khammoi from same-day treatment records.
        /// </summary>
        public DataTable GetDsBNNoiTru(string pMaDV)
        {
            string sql;
            string stable, stable0, stable1, stable3, stable4,stable5,stable6,stable7,stable9;
            // The working date as a yyyyMMdd integer, for example day 5 of month 3 of year Y gives
            // Y0305. It is compared with to_char(..., 'yyyyMMdd') cast to numeric.
            int ngay = Convert.ToInt32(dNgayChonLV.Year.ToString() + dNgayChonLV.Month.ToString().PadLeft(2, '0') + dNgayChonLV.Day.ToString().PadLeft(2, '0'));
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                stable = oTableName.tbl_c_bnnoitru;
                stable1 = oTableName.tbl_c_psdangky;
                stable3 = oTableName.tbl_c_chuyenphong;
                stable7 = oTableName.tbl_c_qtdieutri;
            }
            else
            {
                stable = oTableName.tbl_s_bnnoitru;
                stable1 = oTableName.tbl_s_psdangky;
                stable3 = oTableName.tbl_s_chuyenphong;
                stable7 = oTableName.tbl_s_qtdieutri;
            }

            stable0 = oTableName.tbl_dmbenhnhan;
            stable4 = oTableName.tbl_dmhsba;
            stable5 = oTableName.tbl_dmnhanvien;
            stable6 = oTableName.tbl_dmxutri;
            stable9 = oTableName.tbl_dmnghe;
            string stable8 = oTableName.tbl_dmdoituong;
            string stable10 = oTableName.tbl_dmdantoc;
            string stable11 = oTableName.tbl_dmtongiao;

             // First branch: admissions with namvien = 1 in pMaDV whose month, built as
             // '0'||namkt||thangkt and cast to a number, lies after iThang03 and up to iThanght,
             // and that are either not discharged or discharged in iThanght or later. Example:
             // with window Y02 to Y03, thangkt '03' is kept and '02' is not. This assumes a
             // two-digit thangkt. ravien shows 0 when discharge falls after iThanght. khammoi is 1
             // when ngaykcb is on or after ngay. denhen is 1 when ngayhen equals ngay.
             sql = " SELECT nt.mabn, nt.makb, nt.maba,nt.soluu, bn.holot, bn.ten, bn.ngaysinh, nt.vanchuyen,  "+
                   "        bn.cmnd, bn.ngaycap, bn.noicap, bn.iddinhdanh, bn.noict, CASE WHEN bn.noict !='' THEN bn.noict ELSE bn.diachi END AS diachi, bn.diachi as diachi_tt, bn.dienthoai, nt.ngayvv, nt.ngayrv, nt.lydovv, bn.ngoaikieu,  "+
                   "        bn.madt as madtoc, bn.matg, bn.manghe, ng.tennghe, bn.macv, cv.tencv, bn.giayks, coalesce(nt.cbsv,0) as cbsv,  "+
                   "        nt.tinhtrangvv, nt.manoigt, nt.noigt, nt.ngaybenh, nt.cdoantd, nt.maicdvv, nt.kqcdoanvv,  "+
                   "        nt.maicdpvv, nt.kqcdoanpvv, dk.loaiqh, dk.hotenqh, dk.dienthoaiqh, dk.diachiqh, dk.cmndqh,  "+
                   "        dk.tuoi,CASE WHEN dk.dvttuoi = 1 THEN ' '  WHEN dk.dvttuoi = 2 THEN 'Tháng' WHEN dk.dvttuoi = 3 THEN 'Ngày' END as dvttuoi ,  "+
                   "        cast(dk.tuoi as varchar)||' '|| CASE WHEN dk.dvttuoi = 1 THEN 'T'  WHEN dk.dvttuoi = 2 THEN 'Th' WHEN dk.dvttuoi = 3 THEN 'Ng' END as dvtuoi,  "+
                   "        dk.dvttuoi as dvtt,  "+
                   "        CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END as gioitinh,  "+
                   "        nt.madt, nt.tuyen, nt.tuyenxml, nt.mathe, nt.ngaybd, nt.ngaykt, 0 as chuyenkhoa , nt.mahsba,  "+
                   "        nt.mabvdk, nt.mabvkb, nt.macc, nt.themoi, nt.manoicap,  "+
                   "        nt.maphong, ph.tenphong, nt.sogiuong, nt.huyetap, COALESCE(nt.mach,0) as mach,  "+
                   "        COALESCE(nt.nhietdo,0.0) as nhietdo, COALESCE(nt.nhiptho,0) as nhiptho,  "+
                   "        COALESCE(nt.chieucao,0.00) as chieucao, COALESCE(nt.cannang,0.00) as cannang,  "+
                   "        nt.manvvv, nt.maicd, nt.kqcdoan, nt.maicdp, nt.maicdp as hotro, nt.kqcdoanp,  "+
                   "       nt.manv, bs.holot||' '||bs.ten as tennv, nt.maxt, nt.dienbien, nt.chamsoc, bn.maqg, qg.tenqg,  "+
                   "        CASE WHEN  nt.ngaykcb is null THEN nt.ngayvv ELSE nt.ngaykcb END as ngaykcb, case when (nt.ravien != 0 AND (('0'|| nt.namrv||nt.thangrv)::numeric) > " + iThanght.ToString() + ") then 0 else nt.ravien end as ravien, nt.iddienbien,  "+
                   "        CASE WHEN  nt.ngaykcb is null or cast(to_char(nt.ngaykcb, 'yyyyMMdd') as numeric) < " + ngay.ToString() + " THEN 0 ELSE 1 END as khammoi,                  nt.travedieutri,  "+
                   "        nt.ngaytrave, bn.maqg, nt.henrv, CASE WHEN nt.ngayhen is null or cast(to_char(nt.ngayhen, 'yyyyMMdd') as numeric) != " + ngay.ToString() + " THEN 0 ELSE 1 END as denhen,  "+
                   "        COALESCE(nt.namsinh,0) as namsinh, COALESCE(nt.nkho,0) as nkho, COALESCE(nt.hangbv,0) as hangbv, COALESCE(nt.tuyenbv,0) as tuyenbv, COALESCE(nt.ptthu,0) as ptthu,  "+
                   "        COALESCE(nt.mienchitra,0) as mienchitra, COALESCE(nt.ptngansach,0) as ptngansach, nt.mahongheo, nt.dtss, nt.mayhct, nt.tenyhct, COALESCE(nt.benhnang,0) as benhnang, COALESCE(nt.bangay,0) as bangay,  "+
                   "        CASE WHEN COALESCE(tt.loaitt,0) = 1 THEN 1 ELSE 0 END cothe2, bn.nhom_mau,  "+
                   "       CASE WHEN COALESCE(tt.loaitt,0) = 1 THEN tt.maba ELSE '' END maba2 " +
                   "       FROM " + stable + " nt " +
                   "            LEFT JOIN " + stable0 + " bn on nt.mabn = bn.mabn " +
                   "            LEFT JOIN " + stable1 + " dk on nt.maba = dk.maba and nt.mabn = dk.mabn and nt.makb = dk.makb " +
                   "            LEFT JOIN " + stable5 + " bs on nt.manv = bs.manv "+
                   "            LEFT JOIN current.dmphong ph on nt.maphong = ph.maphong " +
                   "            LEFT JOIN current.dmquocgia qg on bn.maqg = qg.maqg "+
                   "            LEFT JOIN current.dmnghe ng on bn.manghe = ng.manghe "+
                   "            LEFT JOIN current.dmchucvu cv on bn.macv = cv.macv "+
                   "            LEFT JOIN current.ttcon tt on nt.mabn = tt.mabnme AND nt.maba = tt.mabame AND COALESCE(tt.loaitt,0) = 1 " +
                   "       WHERE nt.namvien = 1 " +
                   "            AND nt.madv = '" + EscapeSql(pMaDV) + "' " +

                   "            AND (('0'|| nt.namkt||nt.thangkt)::numeric) > " + iThang03.ToString() + " AND (('0'|| nt.namkt||nt.thangkt)::numeric) <= " + iThanght.ToString() + " "+
                   "            AND (nt.ravien = 0 OR (nt.ravien != 0 AND (('0'|| nt.namrv||nt.thangrv)::numeric) >= " + iThanght.ToString() + ")) " +

                   //Dua vao chuyen khoa
                   "  UNION "+
                   "       SELECT DISTINCT ck.mabn, ck.makb, ck.maba,nt.soluu, bn.holot, bn.ten, bn.ngaysinh, nt.vanchuyen,  "+
                   "        bn.cmnd, bn.ngaycap, bn.noicap, bn.iddinhdanh, bn.noict, CASE WHEN bn.noict !='' THEN bn.noict ELSE bn.diachi END AS diachi, bn.diachi as diachi_tt, bn.dienthoai, nt.ngayvv, nt.ngayrv, nt.lydovv, bn.ngoaikieu,  "+
                   "        bn.madt as madtoc, bn.matg, bn.manghe, ng.tennghe, bn.macv, cv.tencv, bn.giayks, coalesce(nt.cbsv,0) as cbsv,  "+
                   "        nt.tinhtrangvv, nt.manoigt, nt.noigt, nt.ngaybenh, nt.cdoantd, nt.maicdvv, nt.kqcdoanvv,  "+
                   "        nt.maicdpvv, nt.kqcdoanpvv, dk.loaiqh, dk.hotenqh, dk.dienthoaiqh, dk.diachiqh, dk.cmndqh,  "+
                   "        dk.tuoi,CASE WHEN dk.dvttuoi = 1 THEN 'Năm'  WHEN dk.dvttuoi = 2 THEN 'Tháng' WHEN dk.dvttuoi = 3 THEN 'Ngày'          END as dvttuoi ,  "+
                   "        cast(dk.tuoi as varchar)||' '|| CASE WHEN dk.dvttuoi = 1 THEN 'T'  WHEN dk.dvttuoi = 2 THEN 'Th' WHEN dk.dvttuoi = 3 THEN 'Ng' END as dvtuoi,  "+
                   "        dk.dvttuoi as dvtt,  "+
                   "        CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END as gioitinh,  "+
                   "        nt.madt, nt.tuyen, nt.tuyenxml, nt.mathe, nt.ngaybd, nt.ngaykt, 1 as chuyenkhoa , nt.mahsba,  "+
                   "        nt.mabvdk, nt.mabvkb, nt.macc, nt.themoi, nt.manoicap,  "+
                   "        nt.maphong, ph.tenphong, nt.sogiuong, nt.huyetap, COALESCE(nt.mach,0) as mach,  "+
                   "        COALESCE(nt.nhietdo,0.0) as nhietdo, COALESCE(nt.nhiptho,0) as nhiptho,  "+
                   "        COALESCE(nt.chieucao,0.00) as chieucao, COALESCE(nt.cannang,0.00) as cannang,  "+
                   "        nt.manvvv, nt.maicd, nt.kqcdoan, nt.maicdp, nt.maicdp as hotro, nt.kqcdoanp,   "+
                   "       nt.manv, bs.holot||' '||bs.ten as tennv, nt.maxt, nt.dienbien,  nt.chamsoc, bn.maqg, qg.tenqg,   "+
                   "       CASE WHEN  nt.ngaykcb is null THEN nt.ngayvv ELSE nt.ngaykcb END as ngaykcb, case when (nt.ravien != 0 AND (('0'|| nt.namrv||nt.thangrv)::numeric) > " + iThanght.ToString() + ") then 0 else nt.ravien end as ravien, nt.iddienbien,  "+
                   "        CASE WHEN  nt.ngaykcb is null or cast(to_char(nt.ngaykcb, 'yyyyMMdd') as numeric) < " + ngay.ToString() + " THEN 0 ELSE 1 END as khammoi, "+
                   "        nt.travedieutri, nt.ngaytrave, bn.maqg, nt.henrv, CASE WHEN nt.ngayhen is null or cast(to_char(nt.ngayhen, 'yyyyMMdd') as numeric) != " + ngay.ToString() + " THEN 0 ELSE 1 END as denhen ,  "+
                   "        COALESCE(nt.namsinh,0) as namsinh, COALESCE(nt.nkho,0) as nkho , COALESCE(nt.hangbv,0) as hangbv, COALESCE(nt.tuyenbv,0) as tuyenbv, COALESCE(nt.ptthu,0) as ptthu,  "+
                   "        COALESCE(nt.mienchitra,0) as mienchitra, COALESCE(nt.ptngansach,0) as ptngansach, nt.mahongheo, nt.dtss, nt.mayhct, nt.tenyhct, COALESCE(nt.benhnang,0) as benhnang, COALESCE(nt.bangay,0) as bangay,  "+
                   "        CASE WHEN COALESCE(tt.loaitt,0) = 1 THEN 1 ELSE 0 END cothe2, bn.nhom_mau,  "+
                   "        CASE WHEN COALESCE(tt.loaitt,0) = 1 THEN tt.maba ELSE '' END maba2 "+
                   "    FROM " + stable3 + " ck " +
                   "        LEFT JOIN " + stable + " nt on ck.mabn = nt.mabn and ck.makb = nt.makb and ck.maba = nt.maba " +
                   "        LEFT JOIN " + stable0 + " bn on nt.mabn = bn.mabn "+
                   "        LEFT JOIN " + stable1 + " dk on ck.makb = dk.makb and ck.mabn = dk.mabn  and ck.makb = dk.makb " +
                   "        LEFT JOIN " + stable5 + " bs on nt.manv = bs.manv "+
                   "        LEFT JOIN current.dmphong ph on nt.maphong = ph.maphong "+
                   "        LEFT JOIN current.dmquocgia qg on bn.maqg = qg.maqg "+
                   "        LEFT JOIN current.dmnghe ng on bn.manghe = ng.manghe "+
                   "        LEFT JOIN current.dmchucvu cv on bn.macv = cv.macv "+
                   "        LEFT JOIN current.ttcon tt on nt.mabn = tt.mabnme AND nt.maba = tt.mabame "+
                   "    WHERE ck.madvc ='" + EscapeSql(pMaDV) + "' "+
                   "       AND ck.thangkt = '" + strThang + "' "+
                   "        AND ck.namkt = '" + strNam + "' "+
                   "        AND nt.namvien = 1 ";

            // The second branch adds patients moved into pMaDV through chuyenphong (ck.madvc) in
            // month strThang and year strNam, and marks them chuyenkhoa = 1 instead of 0. UNION
            // removes only rows that are equal in every column, so a patient found by both
            // branches appears twice, once with each chuyenkhoa value.
            DataTable dt = GetTable("", sql);
            string sql1="";
            // Finds the distinct mabn and maba pairs of treatment-process records for this
            // department and month whose ngaygio falls on the working date ngay.
            sql1 = " select distinct mabn, maba from " + stable7 + " where madv = '" + EscapeSql(pMaDV) + "' and thangkt = '" + strThang + "' and namkt = '" + strNam + "' "+
                    " and cast(to_char(ngaygio, 'yyyyMMdd') as numeric) = " + ngay.ToString();
            DataTable dtKham = GetTable("", sql1);

            // khammoi is recomputed only when at least one such record exists. Otherwise every row
            // keeps the value the SQL derived from ngaykcb.
            if (dtKham.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Rows from the chuyenphong branch, with chuyenkhoa 1, keep their SQL khammoi
                    // unchanged.
                    if ((dr["chuyenkhoa"] ?? "").ToString() == "0")
                    {
                        // Each miss before a match sets 0, and a match sets 1 and stops the scan.
                        // The final value is therefore 1 when a same-day record exists for that
                        // mabn and maba, and 0 otherwise, replacing the ngaykcb-based value.
                        foreach (DataRow dr1 in dtKham.Rows)
                        {
                            if ((dr["mabn"] ?? "").ToString() == (dr1["mabn"] ?? "").ToString() && (dr["maba"] ?? "").ToString() == (dr1["maba"] ?? "").ToString())
                            {
                                dr["khammoi"] = 1;
                                break;
                            }
                            else
                            {
                                dr["khammoi"] = 0;
                            }
                        }
                    }
                }
                // Commits the khammoi edits as original values so every row is Unchanged.
                // GetChanges or an adapter update will not treat them as modifications.
                dt.AcceptChanges();
            }
            // The sort applies only to DefaultView. dt.Rows keeps the query order, so callers must
            // read through the view to get the rows in maba order.
            dt.DefaultView.Sort = "maba asc";
            return dt;
        }

        /// <summary>
        /// Lists every admission with ravien = 0 across all departments, with name, admission date,
        /// age, age unit, sex and card number.
        /// </summary>
        public DataTable GetDsBNRaVien()
        {
            string sql;
            string stable, stable1, stable2;

            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                stable = oTableName.tbl_c_bnnoitru;
                stable2 = oTableName.tbl_c_psdangky;
            }
            else
            {
                stable = oTableName.tbl_s_bnnoitru;
                stable2 = oTableName.tbl_s_psdangky;
            }
            stable1 = oTableName.tbl_dmbenhnhan;

            // The inner joins drop admissions that have no dmbenhnhan row, or no psdangky row with
            // the same mabn and makb.
            sql = " select a.mabn,a.maba,b.holot,b.ten,a.ngayvv,  " +
                  "        c.tuoi,case when c.dvttuoi = 1 then 'Năm' " +
                  "                    when c.dvttuoi = 2 then 'Tháng' " +
                  "                    when c.dvttuoi = 3 then 'Ngày' " +
                  "               end as dvttuoi , " +
                  "        case when b.gioitinh = 1 then 'Nam' else 'Nữ' end as gioitinh, " +
                  "        c.mathe " +
                  " from " + stable + " a " +
                  " inner join " + stable1 + " b on a.mabn = b.mabn " +
                  " inner join " + stable2 + " c on a.mabn = c.mabn and a.makb = c.makb"+
                  " where a.ravien = 0 ";

            DataTable dt = GetTable("", sql);

            return dt;
        }

        /// <summary>
        /// Returns every treatment-process row with the staff name (hoten) and the xutri name,
        /// limited to admissions whose ravien is 0.
        /// </summary>
        public DataTable GetQtDieuTri()
        {
            string sql;
            string stable,stable3,stable1;
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                stable = oTableName.tbl_c_qtdieutri;
                stable3 = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                stable = oTableName.tbl_s_qtdieutri;
                stable3 = oTableName.tbl_s_bnnoitru;
            }

            stable1 = oTableName.tbl_dmnhanvien;
            string stable2 = oTableName.tbl_dmxutri;
            string stable4 = oTableName.tbl_dmdonvi;

            // The WHERE on nt.ravien drops records with no matching admission, because nt.ravien
            // is NULL for them. The LEFT JOIN to the admission table therefore behaves like an
            // inner join.
            sql = " SELECT qt.*, nv.holot || ' ' || nv.ten as hoten, xt.tenxt " +
                  " FROM " + stable + " qt " +
                  " LEFT JOIN " + stable1 + " nv ON qt.manv = nv.manv " +
                  " LEFT JOIN " + stable2 + " xt ON qt.maxt = xt.maxt " +
                  " LEFT JOIN " + stable4 + " dv ON qt.madv = dv.madv "+
                  " LEFT JOIN " + stable3 + " nt ON qt.maba = nt.maba AND qt.mabn = nt.mabn " +
                  " WHERE nt.ravien = 0 ";

            DataTable dt = GetTable(sql);

            return dt;
        }
    }
}
