/*
 * Reads and writes prescription documents, insurance cards and inpatient records in PostgreSQL
 * through the one Npgsql connection the constructor takes from LibraryApp.ClsConnection. The
 * constructor stores the working month, year, machine name and store codes, and later queries use
 * them as filters or as arguments to a stored function. Values that come from callers are bound as
 * named parameters. Table names from clsTableName and the integer flags pNoiTru and pToaCon are
 * joined straight into the SQL text. UpdateTheBHYT runs the two existence checks KiemTraTheBHYT
 * and KiemTraMaBN first, and their results decide whether it updates by card, updates by patient,
 * or inserts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;
using NpgsqlTypes;
using DataAccess;

namespace DataAccess.Adapter
{
    public partial class ToaThuocAdapter : PgFunctions
    {
        private int isole = 3;
        /// <summary>
        /// Field names for a document row; the type for each name sits at the same position in
        /// aFieldType, and both arrays hold 55 entries.
        /// </summary>
        private string[] aField =
       {
            "iddienbien","sohd","ngayhd","ngaylap","loaixn","mabn","makh","madt","mathe","manv","madv","noitru","khochan","khole",
            "thanhtien","ngayuong","maicd","kqcdoan","maicdp","kqcdoanp","loaitoa","taikhoan","tutruc","toatutruc","tenmay","thangkt","namkt","ghichu","soctnb","kyhieu","giolap","travedieutri",
             "tienvat","toaxv","toacon","macon","thanhtienbhyt","thanhtoan","tenkhbl","chedoan","sinhhoat","boan","benhnang", "tresot","thobt","phancm","trekhat",
             "maphong","macls","idchidinh","taikham", "madonthuoc","loaitoatt","mayhct","tenyhct"
        };

        /// <summary>
        /// Field names for a detail row; they pair by position with aFieldTypeCT, and both hold 26
        /// entries.
        /// </summary>
        private string[] aFieldCT =
        {
            "sohd","ngayhd","loaixn","madt","mathe","mabn","makh","khochan","khole","noitru","madv", "mahh","giavat","giaban","solo","handung",
            "visa","soluong","thanhtien","cachuong","tutruc","toatutruc","taikhoan","tenmay","thangkt","namkt"        
        };
        /// <summary>
        /// Inpatient detail field names; they pair by position with aFieldTypeCTNoiTru (52 entries
        /// each), so loaitoa at index 0 is Numeric and giolap at index 35 is Timestamp.
        /// </summary>
        private string[] aFieldCTNoiTru =
        {
            "loaitoa","iddienbien","sohd","ngayhd","ngaylap","loaixn","madt","mathe","mabn","makh","khochan","khole","noitru","madv", "mahh",
            "giavat","giaban","solo","handung","visa","soluong","sang","trua","chieu","toi","thanhtien","cachuong","tutruc","toatutruc","taikhoan",
            "tenmay","thangkt","namkt","theodon","kyhieu","giolap","travedieutri","tienvat","toaxv","toacon","macon","giabhyt","thanhtienbhyt",
            "giakc","stt","bhyt","thuock","maphong","thanhtoan","sdnguonkhac","loaitoatt","lieu_dung"
        };

        /// <summary>
        /// Six field names that pair by position with aFieldTypeHD, so stt at index 4 is Numeric.
        /// </summary>
        private string[] aFieldHD =
        {
            "thangkt","namkt","loaixn","tenmay","stt","maloai"
        };

        /// <summary>
        /// Types for aField, in the same order; for example ngayhd at index 2 is Date and noitru at
        /// index 11 is Numeric, so any entry added to or removed from one array must also change in
        /// the other.
        /// </summary>
        NpgsqlDbType[] aFieldType =
        {
            NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Date,NpgsqlDbType.Date,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,
            NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,
            NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,
            NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,
            NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,
            NpgsqlDbType.Timestamp,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,
            NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,
            NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,        NpgsqlDbType.Varchar, 
            NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar
        };

        /// <summary>
        /// Types for aFieldCT, in the same order; giavat and giaban at indexes 12 and 13 are
        /// Double, while thanhtien is Numeric.
        /// </summary>
        NpgsqlDbType[] aFieldTypeCT =
        {
            NpgsqlDbType.Varchar,NpgsqlDbType.Date,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,
            NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,
            NpgsqlDbType.Double,NpgsqlDbType.Double,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Double,
            NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,
            NpgsqlDbType.Varchar,NpgsqlDbType.Varchar
        };
        
         /// <summary>
         /// Types for aFieldCTNoiTru, in the same order; its count must stay at 52 to keep the
         /// pairing.
         /// </summary>
         NpgsqlDbType[] aFieldTypeCTNoiTru =
        {
            NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Date,NpgsqlDbType.Date,NpgsqlDbType.Varchar,
            NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,
            NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,
            NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,
            NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,
            NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,NpgsqlDbType.Timestamp,
            NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,
            NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,
            NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Varchar
        };

        NpgsqlDbType[] aFieldTypeHD =
        {
            NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Varchar
        };

        /// <summary>
        /// Working month and year, set by the constructor; GetDsChungTu() filters thangkt and namkt
        /// on them, and GenerateSoHD passes them to the stored function.
        /// </summary>
        String strThang = "";
        String strNam = "";
        String sTenMayWin = "";
        String sModule = "Treatment";
        String strMaKhoa = "";
        String strMaPhong = "";
        String strTenMay = "";
        String strTaiKhoan = "";

        /// <summary>
        /// Document kind used by every document query here; the SQL compares it against
        /// lower(a.loaixn), so only a lowercase value can match.
        /// </summary>
        string strLoaixn = "xbb";
        string strLoaixnSTT = "8";
        string strMaKhoCP = "";
        string strMaKhoCPCha = "";
        string strMadvCP = "";
        string strThangLV = "";

        /// <summary>
        /// Provides the schema-qualified table names that are joined into the SQL text.
        /// </summary>
        clsTableName oTableName = new clsTableName();
        CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();

        /// <summary>
        /// Stores all arguments in fields for the later queries; pThang and pNam must not be null,
        /// because they are trimmed here.
        /// </summary>
        public ToaThuocAdapter(string pThang, string pNam, string pMaKhoa, string pMaPhong, string pTaiKhoan, string pTenMay,
            string pMaKhoCP, string pMaKhoCPCha, string pMaDVCP)
        {
            // All commands in this class share this connection and none of them open or close it,
            // so ExecuteScalar and ExecuteNonQuery need it to be open already.
            bsConn = LibraryApp.ClsConnection.conn;
            strThang = pThang;
            strNam = pNam;
            // Month and year with their spaces trimmed, joined by a slash; GetDsBNNoiTru passes it
            // to CheckKetChuyen.
            strThangLV = pThang.Trim() + "/" + pNam.Trim();
            strTenMay = pTenMay;
            strMaKhoa = pMaKhoa;
            strMaPhong = pMaPhong;
            strTaiKhoan = pTaiKhoan;
            strMaKhoCP = pMaKhoCP;
            strMaKhoCPCha = pMaKhoCPCha;
            strMadvCP = pMaDVCP;
            // The local host name in upper case, kept apart from the machine name pTenMay that the
            // caller supplies.
            sTenMayWin = System.Net.Dns.GetHostName().ToUpper();
        }

        /// <summary>
        /// Runs a query with named parameters and returns the filled table; each parameter name has
        /// no colon and binds to the matching :name in pSQL, and its type is inferred from its
        /// value.
        /// </summary>
        private DataTable GetTableWithParams(string pSQL, params NpgsqlParameter[] pParams)
        {
            NpgsqlCommand cmd = new NpgsqlCommand(pSQL, bsConn);
            foreach (NpgsqlParameter p in pParams)
            {
                cmd.Parameters.Add(p);
            }
            DataTable dt = new DataTable();
            // Fill opens and closes the connection itself when it is closed, and leaves it open
            // when it is already open.
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            return dt;
        }

        //---Hàm cập nhật giá trị toán ngoại trú cuả bệnh nhân nội trú
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaBA">Mã bệnh án</param>
        /// <param name="pNgay">Ngày lưu trữ</param>
        /// <param name="pGiaTri">Giá trị lưu trữ</param>
        public void CNToaNgoaiTru(string pMaBN, string pMaBA, DateTime pNgay, decimal pGiaTri)
        {
            // Sets the outpatient-prescription value and its time on the inpatient record that
            // matches both codes; if no row matches, nothing changes and no error is raised.
            string strSQL = "";
            strSQL = " update " + oTableName.tbl_c_bnnoitru + " set " +
                       "   toangoaitru        =  :toangoaitru," +
                       "   ngaytoangoaitru     =  :ngay " +
                       "where maba = :maba and mabn = :mabn ";
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
            cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
            cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
            cmd.Parameters.Add(":toangoaitru", NpgsqlDbType.Numeric).Value = pGiaTri;
            cmd.Parameters.Add(":ngay", NpgsqlDbType.Timestamp).Value = pNgay;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns true when the card table already holds pMaThe; the SQL EXISTS result arrives as
        /// a boolean, and Convert.ToBoolean passes it through.
        /// </summary>
        private bool KiemTraTheBHYT(string pMaThe)
        {
            bool result = false;
            try
            {
                string strSQL = " SELECT EXISTS( SELECT * FROM " + oTableName.tbl_dmthebhyt + " WHERE mathe = :mathe  ) ";
                NpgsqlCommand objcmd = new NpgsqlCommand(strSQL, bsConn);

                objcmd.Parameters.AddWithValue("mathe", pMaThe);
                result = Convert.ToBoolean(objcmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                // Database errors are rethrown to the caller, and other exception types pass
                // through without being caught.
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Checks the card table, not the patient table, for any row with this patient code;
        /// UpdateTheBHYT uses the result to choose between an update by patient and an insert.
        /// </summary>
        private bool KiemTraMaBN(string pMaBN)
        {
            bool result = false;
            try
            {
                string strSQL = " SELECT EXISTS( SELECT * FROM " + oTableName.tbl_dmthebhyt + " WHERE mabn = :mabn  ) ";
                NpgsqlCommand objcmd = new NpgsqlCommand(strSQL, bsConn);

                objcmd.Parameters.AddWithValue("mabn", pMaBN);
                result = Convert.ToBoolean(objcmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Desc: Lấy ngày uống của chứng từ toa XVHC lần trc
        /// </summary>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaBA">Mã bệnh án</param>
        /// <param name="pSoHD">Số hóa đơn</param>
        /// <returns>Ngày uống</returns>
        public int GetNgayUongToaXV(string pMaBN, string pMaBA, string pSoHD)
        {
            // Finds the largest ngayuong among the patient's documents under this makh where toaxv
            // is 1 and that are not deleted, leaving out pSoHD itself.
            int result = 0;
            string strSQL = "";
            try
            {
                strSQL += " select max(ngayuong) ";
                strSQL += " from current.chungtu ";
                strSQL += " where mabn = :mabn ";
                strSQL += " and makh = :maba ";
                strSQL += " and COALESCE(toaxv,0) = 1 ";
                strSQL += " and COALESCE(xoa,0) = 0 ";
                strSQL += " and sohd != :sohd ";

                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("maba", pMaBA);
                cmd.Parameters.AddWithValue("sohd", pSoHD);

                // When no row qualifies, max returns null, the ?. yields null, and "0" + null
                // becomes "0", so the result is 0; a maximum of 5 becomes "05" and gives 5, and
                // any value above 32767 makes Convert.ToInt16 throw OverflowException.
                result = Convert.ToInt16("0" + cmd.ExecuteScalar()?.ToString());
            }
            catch (Exception ex )
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Saves a patient's insurance card in one of three ways, picked by two existence checks
        /// against the card table.
        /// </summary>
        public void UpdateTheBHYT(string pMaBN, DateTime pNgay, string pMaThe, DateTime pNgayBD, DateTime pNgayKT,
            string pMaBVDK, string pMaBVKB, string pMaCC, int pSoNgay, string pNamKT, string pMaNoiCap, int pTheMoi)
        {
            string strSQL = "";
            // First case: the card number already exists, so only ngaycuoi and songay change, and
            // only on that card's row.
            if (KiemTraTheBHYT(pMaThe)) //Cập nhật
            {
                strSQL = " update " + oTableName.tbl_dmthebhyt + " set " +
                         "    ngaycuoi =  :ngaycuoi," +
                         "    songay =  :songay " +
                         " where mathe = :mathe ";
            }
            else
            {
                // Second case: the card is new but the patient already has a row. The patient
                // check runs first, so pMaThe.Trim() runs only when it is true and throws if
                // pMaThe is null. A non-blank card then overwrites that patient's card details.
                if (KiemTraMaBN(pMaBN) && pMaThe.Trim() != "") //Cập nhật
                {
                    strSQL = " update " + oTableName.tbl_dmthebhyt + " set " +
                             "    mathe =  :mathe," +
                             "    ngaybd =  :ngaybd," +
                             "    ngaykt =  :ngaykt," +
                             "    mabvdk =  :mabvdk," +
                             "    mabvkb =  :mabvkb," +
                             "    macc =  :macc," +
                             "    ngaycuoi =  :ngaycuoi," +
                             "    songay =  :songay," +
                             "    namkt =  :namkt," +
                             "    manoicap =  :manoicap," +
                             "    themoi =  :themoi" +
                             " where mabn = :mabn ";
                }
                else
                {
                    // Third case: an unknown card for a patient with no row, or a blank card
                    // number for any patient whose blank number is not already stored, inserts a
                    // new row.
                    strSQL = " insert into " + oTableName.tbl_dmthebhyt + "       " +
                        " (mathe, ngaybd, ngaykt, mabvdk, mabvkb, macc, mabn, ngaycuoi, songay, namkt, manoicap, themoi) " +
                        " values (:mathe,:ngaybd,:ngaykt,:mabvdk,:mabvkb,:macc,:mabn,:ngaycuoi,:songay,:namkt, :manoicap, :themoi)";
                }
            }
            // All twelve parameters are bound whichever statement was chosen, so any of the three
            // SQL texts can refer to any of them; pNgay is written as ngaycuoi.
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
            cmd.Parameters.Add(":ngaybd", NpgsqlDbType.Date).Value = pNgayBD;
            cmd.Parameters.Add(":ngaykt", NpgsqlDbType.Date).Value = pNgayKT;
            cmd.Parameters.Add(":mabvdk", NpgsqlDbType.Varchar).Value = pMaBVDK;
            cmd.Parameters.Add(":mabvkb", NpgsqlDbType.Varchar).Value = pMaBVKB;
            cmd.Parameters.Add(":macc", NpgsqlDbType.Varchar).Value = pMaCC;
            cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
            cmd.Parameters.Add(":ngaycuoi", NpgsqlDbType.Date).Value = pNgay;
            cmd.Parameters.Add(":songay", NpgsqlDbType.Integer).Value = pSoNgay;
            cmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = pNamKT;
            cmd.Parameters.Add(":manoicap", NpgsqlDbType.Varchar).Value = pMaNoiCap;
            cmd.Parameters.Add(":themoi", NpgsqlDbType.Integer).Value = pTheMoi;
            cmd.Parameters.Add(":mathe", NpgsqlDbType.Varchar).Value = pMaThe;
            cmd.ExecuteNonQuery();
        }

        //---Hàm lấy danh sách bệnh nhân nội trú
        /// <returns>Danh  sách bệnh nhân nội trú</returns>
        public DataTable GetDsBNNoiTru()
        {
            string strSQL, tbl_cthdbhyt;
            // Once the working month counts as transferred according to CheckKetChuyen, the query
            // reads the tbl_s_ inpatient table instead of the tbl_c_ one.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
                tbl_cthdbhyt = oTableName.tbl_c_bnnoitru;
            else
                tbl_cthdbhyt = oTableName.tbl_s_bnnoitru;
            // Despite its name, this variable holds the patient table, which supplies the name and
            // sex columns.
            string tbl_dmthebhyt = oTableName.tbl_dmbenhnhan;
            // Inner joins drop inpatients that have no patient row or no psdangky row, and the
            // ravien test keeps only rows where ravien is 0 or null.
            strSQL = " select a.mabn,a.maba,b.holot,b.ten,a.ngayvv,c.tuoi,c.dvttuoi, b.gioitinh " +
                     " from " + tbl_cthdbhyt + " a " +
                     " inner join " + tbl_dmthebhyt + " b on a.mabn = b.mabn " +
                     " inner join current.psdangky c on a.mabn = c.mabn " +
                     " where current.isnull(ravien,0) = 0 ";

            DataTable dt = GetTable("", strSQL);
            return dt;
        }
        /// <summary>
        /// Desc: Tạo số hóa đơn
        /// </summary>
        /// <returns>Chuỗi số hóa đơn</returns>
        public object GenerateSoHD()
        {
            try
            {
                // The stored function receives month, year, machine name, document kind and the
                // literal "8", and its result is returned as a plain object without conversion.
                return GetOneValueStore(strSchema + "generatesohd", new Object[] { strThang, strNam, strTenMay,strLoaixn, "8"});
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Desc: Tạo bảng chứng từ
        /// </summary>
        /// <returns>Trả về bảng chứng từ</returns>

        public DataTable GetDsChungTu()
        {
            // Lists the working month's documents of kind strLoaixn that are not deleted; the
            // inner joins drop documents whose staff or patient code has no match, while the left
            // join to dmicd keeps documents that have no diagnosis.
            string strSQL = " select a.sohd,a.ngayhd,a.manv,a.mabn,a.ghichu," +
                        "       a.ngayuong,a.thanhtien,b.holot || ' ' || b.ten as hotennv, " +
                        "       c.holot, c.ten,a.maicd,d.tenviet,taikham,chedoan,sinhhoat,ghichu , a.soctnb, a.ngayth, a.madt, a.taikhoan " +
                        " from " + oTableName.tbl_c_chungtu + " a " +
                        " inner join current.dmnhanvien b on a.manv = b.manv " +
                        " inner join current.dmbenhnhan c on a.mabn = c.mabn " +
                        " left outer join current.dmicd      d on a.maicd= d.maicd " +
                        " where current.isnull(a.xoa,0) = 0 " +
                        "   and lower(a.loaixn) = :loaixn " +
                        "   and a.thangkt = :thangkt " +
                        "   and a.namkt   = :namkt";
            // A null field becomes "" so the parameter still has a typed value.
            DataTable dt = GetTableWithParams(strSQL,
                new NpgsqlParameter("loaixn", strLoaixn ?? ""),
                new NpgsqlParameter("thangkt", strThang ?? ""),
                new NpgsqlParameter("namkt", strNam ?? ""));
            return dt;
        }
        /// <summary>
        /// Desc: Tạo bảng chứng từ
        /// </summary>
        /// <returns>Trả về bảng chứng từ</returns>

        public DataTable GetDsChungTu(string pMaBA, int pNoiTru)
        {
            // Lists the documents of kind strLoaixn for one makh across all months; with left
            // joins, documents whose staff or patient is unknown still appear, with null names.
            string strSQL = " select a.kyhieu, a.sohd,a.ngayhd, a.ngaylap, a.manv,a.mabn,a.ghichu, " +
                            "        a.ngayuong,a.thanhtien,b.holot || ' ' || b.ten as hotennv, " +
                            "        c.holot, c.ten, a.maicd, a.kqcdoan as tenviet , taikham, chedoan, " +
                            "        sinhhoat, ghichu, current.isnull(a.dain,0) as dain, a.tutruc, a.toatutruc, a.iddienbien, a.khochan, a.khole, a.madv " +
                            "        , a.soctnb, a.ngayth, a.madt, a.taikhoan " +
                            " from " + oTableName.tbl_c_chungtu + " a " +
                            " left join current.dmnhanvien b on a.manv = b.manv " +
                            " left join current.dmbenhnhan c on a.mabn = c.mabn " +
                            " where current.isnull(a.xoa,0) = 0 " +
                            "   and lower(a.loaixn) = :loaixn " +
                            "   and current.isnull(a.noitru,0) = " + pNoiTru + " " +
                            "   and a.makh = :maba";
            DataTable dt = GetTableWithParams(strSQL,
                new NpgsqlParameter("loaixn", strLoaixn ?? ""),
                new NpgsqlParameter("maba", pMaBA ?? ""));
            return dt;
        }
        /// <summary>
        /// Desc: Tạo bảng chứng từ
        /// </summary>
        /// <returns>Trả về bảng chứng từ</returns>

        public DataTable GetDsChungTu(string pMaBN, string pMaBA, int pNoiTru, int pToaCon, string pMaCon)
        {
            // Builds a per-patient document list, either for sub-prescriptions (pToaCon 1, limited
            // to pMaCon) or for the main prescriptions.
            string strSQL = "";
            string strInsert = "";
            List<NpgsqlParameter> lstParams = new List<NpgsqlParameter>();
            // The macon filter and its parameter are added only when pToaCon is 1; any other value
            // filters on toacon alone.
            if(pToaCon == 1)
            {
                strInsert = " AND macon = :macon";
                lstParams.Add(new NpgsqlParameter("macon", pMaCon ?? ""));
            }
            strSQL = " select distinct a.kyhieu, a.sohd, a.ngayhd, a.ngaylap, a.manv, a.mabn, a.ghichu, a.ghichu as ghichu2, " +
                     "       a.ngayuong, a.taikham, a.thanhtien, a.tienvat, a.thanhtienbhyt, b.holot || ' ' || b.ten as hotennv, " +
                     "       c.holot, c.ten, a.maicd, a.kqcdoan as tenviet , taikham, chedoan, COALESCE(a.thanhtoan, '') as thanhtoan, "+
                     "       sinhhoat, ghichu, COALESCE(a.dain,0) as dain, COALESCE(a.tamin,0) as tamin, a.tutruc, " +
                     "       a.iddienbien,  a.khochan, a.khole, a.madv, d.tendv, a.ngayth, a.madt, dt.tendt, a.taikhoan, COALESCE(a.toaxv,0) as toaxv, a.solanin, " +
                     "       COALESCE(a.boan,0) as boan, COALESCE(a.benhnang,0) as benhnang, COALESCE(a.tresot,0) as tresot, " +
                     "       COALESCE(a.thobt,0) as thobt, COALESCE(a.phancm,0) as phancm, COALESCE(a.trekhat,0) as trekhat, COALESCE(a.ttchinhtoa,0) as ttchinhtoa, a.soctnb, a.giolap, " +
                     " CASE WHEN COALESCE(a.toatutruc, 0) = 0 THEN 0 " +
                     "      WHEN COALESCE(a.toatutruc, 0) = 1 AND COALESCE(a.loaitoatt, 0) = 0  THEN 1" +
                     "      WHEN COALESCE(a.toatutruc, 0) = 1 AND COALESCE(a.loaitoatt, 0) = 1  THEN 1" +
                     "      WHEN COALESCE(a.toatutruc, 0) = 1 AND COALESCE(a.loaitoatt, 0) = 2  THEN 2" +
                     "      WHEN COALESCE(a.toatutruc, 0) = 1 AND COALESCE(a.loaitoatt, 0) = 3  THEN 3" +
                     "      ELSE 0 END AS toatutruc, " +
							"	  kcp.khoaduoc," +
                     " to_char(a.giolap,'yyyyMMddHH24MIss') as sapxep, a.madonthuoc " +
                     " from " + oTableName.tbl_c_chungtu + " a " +
                     "    LEFT JOIN current.dmdonvi d ON a.madv = d.madv " +
                     "    LEFT JOIN current.dmnhanvien b on a.manv = b.manv " +
                     "    LEFT JOIN current.dmbenhnhan c on a.mabn = c.mabn " +
                     "    LEFT JOIN CURRENT.dmkhocp kcp ON a.khole = kcp.khocp " +
                     "    LEFT JOIN CURRENT.dmdoituong dt ON a.madt = dt.madt " +
                     " where a.mabn = :mabn " +
                     "   and a.makh = :maba " +
                     "   and COALESCE(a.xoa,0) = 0 " +
                     "   and COALESCE(a.toacon,0) = " + pToaCon + "" + strInsert + " " +
                     "   and lower(a.loaixn) = :loaixn " +
                     "   and COALESCE(a.noitru,0) = " + pNoiTru + " " +
                     " order by sapxep asc ";
            // Parameters bind by name, so it does not matter that macon is added to the list
            // before these three.
            lstParams.Add(new NpgsqlParameter("mabn", pMaBN ?? ""));
            lstParams.Add(new NpgsqlParameter("maba", pMaBA ?? ""));
            lstParams.Add(new NpgsqlParameter("loaixn", strLoaixn ?? ""));
            DataTable dt = GetTableWithParams(strSQL, lstParams.ToArray());
            return dt;
        }

        /// <summary>
        /// Like the per-patient document list, but limited to documents whose tenkhbl is 'TVT' and
        /// whose idchidinh equals pIDChiDinh.
        /// </summary>
        public DataTable GetDsChungTuToaVatTu(string pMaBN, string pMaBA, int pNoiTru, int pToaCon, string pMaCon, string pIDChiDinh)
        {
            string strSQL = "";
            string strInsert = "";
            List<NpgsqlParameter> lstParams = new List<NpgsqlParameter>();
            if (pToaCon == 1)
            {
                strInsert = " AND macon = :macon";
                lstParams.Add(new NpgsqlParameter("macon", pMaCon ?? ""));
            }
            // This query has no distinct and no order by, so rows come back in whatever order the
            // database returns them.
            strSQL = " select a.kyhieu, a.sohd, a.ngayhd, a.ngaylap, a.giolap, a.manv, a.mabn, a.ghichu, " +
                     "       a.ngayuong,a.thanhtien, a.tienvat, a.thanhtienbhyt, b.holot || ' ' || b.ten as hotennv, " +
                     "       c.holot, c.ten, a.maicd, a.kqcdoan as tenviet , taikham, chedoan, COALESCE(a.thanhtoan, '') as thanhtoan, " +
                     "       sinhhoat, COALESCE(a.dain,0) as dain, a.tutruc, a.iddienbien, a.idchidinh, " +
                     "       a.khochan, a.khole, a.madv, a.soctnb, a.ngayth, a.madt, a.taikhoan, COALESCE(a.toaxv,0) as toaxv, COALESCE(tenkhbl,'') as tenkhbl, a.solanin, a.madonthuoc, " +
                     " CASE WHEN COALESCE(a.toatutruc, 0) = 0 THEN 0 " +
                     "      WHEN COALESCE(a.toatutruc, 0) = 1 AND COALESCE(a.loaitoatt, 0) = 0  THEN 1" +
                     "      WHEN COALESCE(a.toatutruc, 0) = 1 AND COALESCE(a.loaitoatt, 0) = 1  THEN 1" +
                     "      WHEN COALESCE(a.toatutruc, 0) = 1 AND COALESCE(a.loaitoatt, 0) = 2  THEN 2" +
                     "      WHEN COALESCE(a.toatutruc, 0) = 1 AND COALESCE(a.loaitoatt, 0) = 3  THEN 3" +
                     "      ELSE 0 END AS toatutruc " +
                     " from " + oTableName.tbl_c_chungtu + " a " +
                     " left join current.dmnhanvien b on a.manv = b.manv " +
                     " left join current.dmbenhnhan c on a.mabn = c.mabn " +
                     " where a.mabn = :mabn " +
                     "   and a.makh = :maba " +
                     "   and COALESCE(a.xoa,0) = 0 " +
                     "   and COALESCE(a.toacon,0) = " + pToaCon + "" + strInsert + " " +
                     "   and lower(a.loaixn) = :loaixn " +
                     "   and COALESCE(a.noitru,0) = " + pNoiTru + " " +
                     "   and COALESCE(a.idchidinh,'') = :idchidinh" +
                     "   and COALESCE(a.tenkhbl,'') = 'TVT'";
            // A null code becomes "", which matches only rows that store an empty code.
            lstParams.Add(new NpgsqlParameter("mabn", pMaBN ?? ""));
            lstParams.Add(new NpgsqlParameter("maba", pMaBA ?? ""));
            lstParams.Add(new NpgsqlParameter("loaixn", strLoaixn ?? ""));
            lstParams.Add(new NpgsqlParameter("idchidinh", pIDChiDinh ?? ""));
            DataTable dt = GetTableWithParams(strSQL, lstParams.ToArray());
            return dt;
        }
    }
}
