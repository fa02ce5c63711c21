/*
 * Reads and writes PostgreSQL voucher records whose loaixn is 'ntt' and noitru is 1, scoped to one
 * tutruc store and one thangkt/namkt period that the constructor fixes along with machine and
 * store codes. Lookups list voucher headers and lines, choosing the tbl_c_ or tbl_s_ table by the
 * CheckKetChuyen result. AddHangHoa moves quantities out of tbl_c_pstonkho lot by lot into the
 * caller's detail DataTable and records each move in T_bangtemp. Insert saves header and lines,
 * CancelAddNew reverses moves listed in current.tkdatatemp, and both then clear the voucher's
 * T_bangtemp rows. Helpers that write take the caller's NpgsqlTransaction, while Insert, Delete,
 * Update, CancelAddNew, DeleteDetailTuTruc and AddHangHoa begin and end their own.
 */
namespace DataAccess.Adapter
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Linq.Expressions;
    using System.Net;
    using Npgsql;
    using NpgsqlTypes;
    using LibraryApp;

    /// <summary>
    /// Inherits bsConn, strSchema, GetOneValueStore and PgInsert from PgFunctions, and every
    /// command here runs on bsConn. Methods that call BeginTransaction need that connection to be
    /// open already, since Npgsql does not open a connection in order to start a transaction.
    /// </summary>
    public class XuatDieuVeAdapter : PgFunctions
    {
        /// <summary>
        /// Header column names passed to PgInsert for tbl_c_chungtu. Position i pairs with
        /// aFieldType[i] and with element i of the value array built in the private Insert, so all
        /// three must change together. In that array madv receives strMaKhoa and noitru the
        /// constant 1.
        /// </summary>
        string[] aField = { "sohd", "ngayhd", "ngaylap", "loaixn", "makh", "madv", "noitru", "khochan", "khole", 
                  "tutruc", "thanhtien", "taikhoan", "tenmay", "thangkt", "namkt", "ghichu", "giolap"
                                            };

        /// <summary>
        /// Column names paired by position with aFieldTypeCT; both lists hold 26 entries and must
        /// keep the same length and order.
        /// </summary>
        string[] aFieldCT = { "sohd", "ngayhd", "loaixn", "madt", "mathe", "mabn", "makh", "khochan", "khole", "noitru", "madv", 
                                              "mahh", "giavat", "giaban", "solo", "handung", "visa", "soluong", "thanhtien", 
                                              "cachuong", "tutruc", "toatutruc", "taikhoan", "tenmay", "thangkt", "namkt" 
                                            };

        /// <summary>
        /// Detail column names for the tbl_c_pshdxn insert: 24 entries, matched by position to
        /// aFieldTypeCTNoiTru and to the value array in the private Insert. There theodon is filled
        /// with the same quantity as soluong.
        /// </summary>
        string[] aFieldCTNoiTru = { "sohd", "ngayhd", "ngaylap", "loaixn", "makh", "khochan", "khole", "tutruc", "noitru", "madv", "mahh", "giavat", "giaban", 
                                              "solo", "handung", "visa", "soluong", "thanhtien", "taikhoan", "tenmay", "thangkt", "namkt", "theodon", "giolap"
                                            };

        /// <summary>
        /// Columns for a new T_capsoct row, written only when SelectCapsoCT finds none for the
        /// period, machine and loaixn; stt takes the integer voucher sequence and maloai takes
        /// strLoaixnSTT.
        /// </summary>
        string[] aFieldHD = { "thangkt", "namkt", "loaixn", "tenmay", "stt", "maloai"
                                            };

        /// <summary>
        /// Npgsql types for aField in the same order, so noitru and thanhtien go as Numeric, the
        /// two dates as Date and giolap as Timestamp; keep its length equal to that of aField.
        /// </summary>
        NpgsqlDbType[] aFieldType = { NpgsqlDbType.Varchar, NpgsqlDbType.Date, NpgsqlDbType.Date, NpgsqlDbType.Varchar, 
                                      NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, 
                                      NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, 
                                      NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                      NpgsqlDbType.Timestamp 
                                    };

        NpgsqlDbType[] aFieldTypeCT = { NpgsqlDbType.Varchar, NpgsqlDbType.Date, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                                      NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, 
                                      NpgsqlDbType.Varchar, NpgsqlDbType.Double, NpgsqlDbType.Double, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                                      NpgsqlDbType.Varchar, NpgsqlDbType.Double, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                                      NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                    };

        NpgsqlDbType[] aFieldTypeCTNoiTru = { NpgsqlDbType.Varchar, NpgsqlDbType.Date, NpgsqlDbType.Date, NpgsqlDbType.Varchar, 
                                              NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                                              NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Double, 
                                              NpgsqlDbType.Double, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Double,
                                              NpgsqlDbType.Double, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                              NpgsqlDbType.Double, NpgsqlDbType.Timestamp
        };

        /// <summary>
        /// Types for aFieldHD; stt is Numeric and receives the Int32 parsed from pSTT.
        /// </summary>
        NpgsqlDbType[] aFieldTypeHD = { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                                      NpgsqlDbType.Numeric, NpgsqlDbType.Varchar
        };

        /// <summary>
        /// Month and year as given to the constructor. They are bound untrimmed to thangkt and
        /// namkt in every query and passed to generatesohd.
        /// </summary>
        string strThang = "";
        string strNam = "";
        /// <summary>
        /// Upper-cased DNS host name of this computer, matched against the tenmaywin column by
        /// CheckTemp, DeleteTemp and DeleteDetailTuTruc; AddHangHoa instead receives this value as
        /// pTenMayWin.
        /// </summary>
        string sTenMayWin = "";
        string sModule = "Treatment";



        string strMaKhoa = "";
        string strMaPhong = "";
        string strTenMay = "";
        string strTaiKhoan = "";
        /// <summary>
        /// Value written to and matched against loaixn. Some queries compare it case-insensitively,
        /// but GetChungTuTuTrucTra, GetChungTuTuTrucTraChiTiet, CheckTemp and the two KiemTra
        /// checks carry 'ntt' or 'NTT' as literals, so changing this field alone does not move
        /// those filters.
        /// </summary>
        string strLoaixn = "ntt";
        /// <summary>
        /// Passed as the last argument to generatesohd and stored as maloai in T_capsoct, where the
        /// counter update also filters on it.
        /// </summary>
        string strLoaixnSTT = "6";
        /// <summary>
        /// Store codes fixed for the instance. strTuTruc is the store for header, detail, stock and
        /// temp operations that take no store parameter. strKhoChan and strKhoLe are written into
        /// header and detail rows, and AddTemp also stores strKhoLe as khocp.
        /// </summary>
        string strTuTruc = "";
        string strKhoChan = "";
        string strKhoLe = "";
        /// <summary>
        /// Trimmed month, a slash and the trimmed year, built in the constructor and handed only to
        /// CheckKetChuyen to choose between the tbl_c_ and tbl_s_ tables.
        /// </summary>
        string strThangLV = "";

        /// <summary>
        /// Supplies the tbl_ table names; other queries take static names such as
        /// clsTableName.T_bangtemp and T_pshdxn straight from the class.
        /// </summary>
        clsTableName oTableName = new clsTableName();
        /// <summary>
        /// Used only for CheckKetChuyen in the two lookups that may read the tbl_s_ tables.
        /// </summary>
        CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();

        /// <summary>
        /// Fixes the period, machine, account and store codes that every later query filters by. A
        /// null pThang or pNam throws at the Trim calls. No method here changes these fields
        /// afterwards, so a different period or store needs a new adapter.
        /// </summary>
        public XuatDieuVeAdapter(string pThang, string pNam, string pMaKhoa, string pMaPhong, string pTaiKhoan, string pTenMay, string pTuTruc
            , string pKhoChan, string pKhoLe)
        {
            // Takes the shared connection from ClsConnection, so every command and transaction of
            // this adapter runs on that single connection.
            bsConn = ClsConnection.conn;
            strThang = pThang;
            strNam = pNam;
            strThangLV = (pThang.Trim()) + "/" + (pNam.Trim());
            strTenMay = pTenMay;
            strMaKhoa = pMaKhoa;
            strMaPhong = pMaPhong;
            strTaiKhoan = pTaiKhoan;
            strTuTruc = pTuTruc;
            strKhoChan = pKhoChan;
            strKhoLe = pKhoLe;

            // Read once here, so the tenmaywin value stays fixed for the life of the adapter.
            sTenMayWin = Dns.GetHostName().ToUpper();
        }



        /// <summary>
        /// Returns the non-deleted headers of the current period for store pMaTuTruc. kyhieutt
        /// holds sohd followed by kyhieu, and tenkh holds the matching dmkhocp description.
        /// </summary>
        public DataTable GetChungTuTuTrucTra(string pMaTuTruc)
        {
            string s;
            DataTable dt;

            // CheckKetChuyen decides the source table for strThangLV: false reads tbl_c_chungtu
            // and true reads tbl_s_chungtu.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
                s = oTableName.tbl_c_chungtu;
            else
                s = oTableName.tbl_s_chungtu;

            string strTableKhoCP = oTableName.tbl_dmkhocp;

            // coalesce keeps kyhieutt non-null when kyhieu is null, because || with NULL yields
            // NULL in PostgreSQL; for sohd 'A1' and a null kyhieu it gives 'A1'. The left join
            // keeps headers whose makh has no dmkhocp row, with tenkh null. Table names are
            // concatenated into the text and values are bound as parameters.
            s = " select a.*, a.sohd || coalesce(a.kyhieu,'') as kyhieutt, kcp.diengiai as tenkh "
              + " from " + s + " a "
              + " left outer join " + strTableKhoCP + " kcp on a.makh = kcp.khocp "
              + " where a.xoa = 0 "
              + "   and lower(a.loaixn) = 'ntt' "
              + "   and a.noitru = 1 "
              + "   and a.tutruc = :tutruc "
              + "   and a.thangkt = :thangkt "
              + "   and a.namkt   = :namkt";

            NpgsqlCommand cmd = new NpgsqlCommand(s, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("tutruc", NpgsqlDbType.Varchar)).Value = pMaTuTruc;
            cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = strThang;
            cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = strNam;
            dt = FillTable(cmd);
            return dt;
        }

        /// <summary>
        /// Returns the non-deleted lines of the current period for store pMaTuTruc, either for one
        /// voucher or, when pSoHD is empty, for every voucher. trangthai and change start as the
        /// string '0', and theodon repeats soluong.
        /// </summary>
        public DataTable GetChungTuTuTrucTraChiTiet(string pMaTuTruc, string pSoHD)
        {
            string s = "";
            // Same table choice as the header lookup: tbl_c_pshdxn unless CheckKetChuyen returns
            // true for strThangLV.
            string strPshdxn = !oCheckLogIn.CheckKetChuyen(strThangLV) ? oTableName.tbl_c_pshdxn : oTableName.tbl_s_pshdxn;

            if (pSoHD != "")
            {
                s = " select a.madt, a.sohd, a.mahh, a.giavat, a.giaban, a.handung, a.visa, a.solo, a.soluong, a.soluong as theodon, a.thanhtien, b.tenhh, b.dvt, "
                  + "            a.iddienbien, cast(0 as varchar) as trangthai, cast(0 as varchar) as change "
                  + " from " + strPshdxn + " a "
                  + " left outer join current.dmthuoc b on a.mahh = b.mahh "
                  + " where a.sohd = :sohd "
                  + "     and a.tutruc = :tutruc "
                  + "     and a.xoa = 0  "
                  + "     and a.loaixn = 'ntt' "
                  + "     and a.noitru = 1  "
                  + "     and a.thangkt = :thangkt "
                  + "     and a.namkt   = :namkt";
            }
            else
            {
                // All-vouchers variant. It also returns cachuong, which the single-voucher query
                // omits.
                s = " select a.madt, a.sohd, a.mahh,b.tenhh, b.dvt, a.giavat, a.giaban, a.handung, a.visa, a.solo, a.soluong, a.soluong as theodon, a.thanhtien, a.cachuong,"
                  + "           a.iddienbien, cast(0 as varchar) as trangthai, cast(0 as varchar) as change "
                  + " from " + strPshdxn + " a "
                  + " left outer join current.dmthuoc b on a.mahh = b.mahh "
                  + "    where a.xoa = 0  "
                  + "      and a.tutruc = :tutruc "
                  + "      and a.loaixn = 'ntt' "
                  + "      and a.noitru = 1  "
                  + "      and a.thangkt = :thangkt "
                  + "      and a.namkt   = :namkt";
            }

            NpgsqlCommand cmd = new NpgsqlCommand(s, bsConn);
            // sohd is bound only when the first query, which references :sohd, was chosen.
            if (pSoHD != "")
                cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlDbType.Varchar)).Value = pSoHD;
            cmd.Parameters.Add(new NpgsqlParameter("tutruc", NpgsqlDbType.Varchar)).Value = pMaTuTruc;
            cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = strThang;
            cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = strNam;
            return FillTable(cmd);
        }

        /// <summary>
        /// Asks the stored function generatesohd in strSchema for the next voucher number, passing
        /// month, year, machine, loaixn and strLoaixnSTT in that order, and returns the raw object
        /// that GetOneValueStore yields.
        /// </summary>
        public object GenerateSoHD()
        {
            try
            {
                return GetOneValueStore(strSchema + "generatesohd", new object[] { strThang, strNam, strTenMay, strLoaixn, strLoaixnSTT });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sets trangthai on the T_bangtemp rows that match one item of one voucher for the given
        /// machine pair, madv, store, loaixn and working date. AddHangHoa and DeleteDetailTuTruc
        /// pass '2' when they release a line. When no row fits, zero rows change and no error is
        /// raised.
        /// </summary>
        public void UpdStatusTemp(string pMaKhoTuTruc, string pMaDV, string pTenMay, string pTenMayWin, string pMahh, string pSoHD, DateTime pNgayLV, string pTrangThai, string pChange, NpgsqlTransaction pTrans)
        {
            string qry = "update " + clsTableName.T_bangtemp + " set "
                       + "    trangthai = :trangthai "
                       + " where mahh   = :mahh "
                       + "   and  sohd   = :sohd "
                       + "   and  tenmay   = :tenmay "
                       + "   and  tenmaywin   = :tenmaywin "
                       + "   and  madv   = :madv "
                       + "   and  tutruc   = :tutruc "
                       + "   and  upper(loaixn) = '" + strLoaixn.ToUpper() + "' "
                       + "   and  ngaylv = :ngaylv ";
            NpgsqlCommand cmd = new NpgsqlCommand(qry, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("trangthai", NpgsqlDbType.Varchar)).Value = pTrangThai;
            cmd.Parameters.Add(new NpgsqlParameter("mahh", NpgsqlDbType.Varchar)).Value = pMahh;
            cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlDbType.Varchar)).Value = pSoHD;
            cmd.Parameters.Add(new NpgsqlParameter("tenmay", NpgsqlDbType.Varchar)).Value = pTenMay;
            cmd.Parameters.Add(new NpgsqlParameter("tenmaywin", NpgsqlDbType.Varchar)).Value = pTenMayWin;
            cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlDbType.Varchar)).Value = pMaDV;
            cmd.Parameters.Add(new NpgsqlParameter("tutruc", NpgsqlDbType.Varchar)).Value = pMaKhoTuTruc;
            cmd.Parameters.Add(new NpgsqlParameter("ngaylv", NpgsqlDbType.Date)).Value = pNgayLV;
            // Attaching pTrans makes this update commit or roll back together with the stock
            // change the caller made in the same transaction.
            cmd.Transaction = pTrans;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Inserts one T_bangtemp row for a quantity just taken from a lot. The row is tagged with
        /// module, machines, store, madv and working date so that UpdStatusTemp and DeleteTemp can
        /// find it later; loaixn, khocp, thangkt and namkt come from the instance. Prices and
        /// quantity are objects, so DataRow values, including DBNull, can be passed straight
        /// through.
        /// </summary>
        public void AddTemp(string pMoDule, string pMaKhoTuTruc, string pMaDV, string pTenMay, string pTenMayWin,
                            string pFormStatus, string pSoHD, DateTime pNgayHD, string pMahh,
                            object pGiaVat, object pGiaXuat, string pHandung, string pVisa, string pSolo,
                            object pSoLuong, object pTonKho, string pTrangThai, string pChange, NpgsqlTransaction pTrans)
        {
            string qry = " insert into " + clsTableName.T_bangtemp
                  + "        (formstatus,mahh,giavat,giaxuat,handung,visa,solo,soluong,sohd,ngaylv, "
                  + "         loaixn,trangthai,change, module, tenmay, tenmaywin, khocp, tutruc, thangkt, namkt, madv)"
                  + " values (:formstatus,:mahh,:giavat,:giaxuat,:handung,:visa,:solo,:soluong,:sohd,:ngaylv, "
                  + "         :loaixn,:trangthai,:change, :module, :tenmay, :tenmaywin, :khocp, :tutruc, :thangkt, :namkt, :madv)";
            NpgsqlCommand cmd = new NpgsqlCommand(qry, bsConn);

            cmd.Parameters.Add(new NpgsqlParameter("formstatus", NpgsqlDbType.Varchar)).Value = pFormStatus;
            cmd.Parameters.Add(new NpgsqlParameter("mahh", NpgsqlDbType.Varchar)).Value = pMahh;
            cmd.Parameters.Add(new NpgsqlParameter("giavat", NpgsqlDbType.Numeric)).Value = pGiaVat;
            cmd.Parameters.Add(new NpgsqlParameter("giaxuat", NpgsqlDbType.Numeric)).Value = pGiaXuat;
            cmd.Parameters.Add(new NpgsqlParameter("handung", NpgsqlDbType.Varchar)).Value = pHandung;
            cmd.Parameters.Add(new NpgsqlParameter("visa", NpgsqlDbType.Varchar)).Value = pVisa;
            cmd.Parameters.Add(new NpgsqlParameter("solo", NpgsqlDbType.Varchar)).Value = pSolo;
            cmd.Parameters.Add(new NpgsqlParameter("soluong", NpgsqlDbType.Numeric)).Value = pSoLuong;
            cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlDbType.Varchar)).Value = pSoHD;
            cmd.Parameters.Add(new NpgsqlParameter("ngaylv", NpgsqlDbType.Date)).Value = pNgayHD;
            cmd.Parameters.Add(new NpgsqlParameter("loaixn", NpgsqlDbType.Varchar)).Value = strLoaixn;
            cmd.Parameters.Add(new NpgsqlParameter("trangthai", NpgsqlDbType.Varchar)).Value = pTrangThai;
            cmd.Parameters.Add(new NpgsqlParameter("change", NpgsqlDbType.Varchar)).Value = pChange;
            cmd.Parameters.Add(new NpgsqlParameter("module", NpgsqlDbType.Varchar)).Value = pMoDule;
            cmd.Parameters.Add(new NpgsqlParameter("tenmay", NpgsqlDbType.Varchar)).Value = pTenMay;
            cmd.Parameters.Add(new NpgsqlParameter("tenmaywin", NpgsqlDbType.Varchar)).Value = pTenMayWin;
            // khocp receives strKhoLe from the constructor, not the store passed in pMaKhoTuTruc.
            cmd.Parameters.Add(new NpgsqlParameter("khocp", NpgsqlDbType.Varchar)).Value = strKhoLe;


            cmd.Parameters.Add(new NpgsqlParameter("tutruc", NpgsqlDbType.Varchar)).Value = pMaKhoTuTruc;
            cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = strThang;
            cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = strNam;
            cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlDbType.Varchar)).Value = pMaDV;

            cmd.Transaction = pTrans;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Lists this machine's T_bangtemp rows of loaixn NTT for madv pMaDV in the current period,
        /// across all vouchers and stores, joined to dmthuoc for name and unit. thanhtien is giavat
        /// times soluong (1200 × 3 = 3600), and giaxuat is renamed giaban.
        /// </summary>
        public DataTable CheckTemp(string pMaDV)
        {
            string s = "select a.mahh,b.tenhh,b.dvt,a.giavat,a.giaxuat as giaban, "
                    + "    a.handung,a.visa,a.solo,a.soluong,a.sohd,a.giavat * a.soluong as thanhtien, "
                    + "    a.ngaylv,a.loaixn,a.trangthai,a.formstatus,a.change"
                    + "  from " + clsTableName.T_bangtemp + " a "
                    + " left join current.dmthuoc b on a.mahh = b.mahh "
                    + " where upper(a.loaixn) = 'NTT' "
                    + "    AND tenmay = :tenmay "
                    + "    AND madv = :madv "
                    + "    AND tenmaywin = :tenmaywin "
                    + "    AND thangkt = :thangkt "
                    + "    AND namkt = :namkt";
            NpgsqlCommand cmd = new NpgsqlCommand(s, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("tenmay", NpgsqlDbType.Varchar)).Value = strTenMay;
            cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlDbType.Varchar)).Value = pMaDV;
            cmd.Parameters.Add(new NpgsqlParameter("tenmaywin", NpgsqlDbType.Varchar)).Value = sTenMayWin;
            cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = strThang;
            cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = strNam;
            DataTable tbl = new DataTable();
            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter();
            adapter.SelectCommand = cmd;
            adapter.Fill(tbl);
            return tbl;
        }

        /// <summary>
        /// Removes the T_bangtemp rows of voucher pSoHD for this adapter's machine pair, using
        /// strMaKhoa as madv and strTuTruc as store. Rows written with other store or madv values
        /// stay in place.
        /// </summary>
        public void DeleteTemp(string pSoHD, NpgsqlTransaction pTrans)
        {
            string qry = "delete from " + clsTableName.T_bangtemp + " where sohd = :sohd "
                       + "   and  upper(loaixn) = '" + strLoaixn.ToUpper() + "' "
                       + "   and  tenmay   = :tenmay "
                       + "   and  tenmaywin   = :tenmaywin "
                       + "   and  madv   = :madv "
                       + "   and  tutruc   = :tutruc";
            NpgsqlCommand cmd = new NpgsqlCommand(qry, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlDbType.Varchar)).Value = pSoHD;
            cmd.Parameters.Add(new NpgsqlParameter("tenmay", NpgsqlDbType.Varchar)).Value = strTenMay;
            cmd.Parameters.Add(new NpgsqlParameter("tenmaywin", NpgsqlDbType.Varchar)).Value = sTenMayWin;
            cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlDbType.Varchar)).Value = strMaKhoa;
            cmd.Parameters.Add(new NpgsqlParameter("tutruc", NpgsqlDbType.Varchar)).Value = strTuTruc;
            cmd.Transaction = pTrans;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Moves pSoLuong of one lot in tbl_c_pstonkho for the current period: xuat grows and
        /// toncuoi shrinks by that amount, so a negative amount returns stock. For xuat 10, toncuoi
        /// 40 and pSoLuong 5 the lot becomes 15 and 35; with -5 it becomes 5 and 45.
        /// </summary>
        public void CNTonKhoTuTruc(string pSoHD, string pMahh, object pGiaVat, object pGiaXuat, string pHandung, string pSolo, double pSoLuong, string pMaKhoTuTruc, NpgsqlTransaction pTrans)
        {
            string s = "";
            // coalesce treats a null xuat or toncuoi as 0. mahh and madv are compared upper-cased
            // on both sides. handung and solo compare a null column as '', which matches the ''
            // that null arguments become below.
            s = " update  " + oTableName.tbl_c_pstonkho + " set "
              + "    xuat        =  coalesce(xuat,0)    + (:soluong), "
              + "    toncuoi     =  coalesce(toncuoi,0) - (:soluong) "
              + " where upper(mahh)  = :mahh "
              + "   and giavat       =  :giavat "
              + "   and giaxuat      =  :giaxuat "
              + "   and coalesce(handung,'') = :handung "
              + "   and coalesce(solo,'') = :solo "
              + "   and thangkt = :thangkt "
              + "   and namkt   = :namkt "
              + "   and xoa = 0  "
              + "   and upper(madv)   = :madv";

            NpgsqlCommand cmd = new NpgsqlCommand(s, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("soluong", NpgsqlDbType.Numeric)).Value = pSoLuong;
            cmd.Parameters.Add(new NpgsqlParameter("mahh", NpgsqlDbType.Varchar)).Value = pMahh.ToUpper();
            // A null price binds DBNull, and because equality with NULL is never true in SQL, such
            // a call updates no row.
            cmd.Parameters.Add(new NpgsqlParameter("giavat", NpgsqlDbType.Numeric)).Value = pGiaVat ?? DBNull.Value;
            cmd.Parameters.Add(new NpgsqlParameter("giaxuat", NpgsqlDbType.Numeric)).Value = pGiaXuat ?? DBNull.Value;
            cmd.Parameters.Add(new NpgsqlParameter("handung", NpgsqlDbType.Varchar)).Value = pHandung ?? "";
            cmd.Parameters.Add(new NpgsqlParameter("solo", NpgsqlDbType.Varchar)).Value = pSolo ?? "";
            cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = strThang;
            cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = strNam;
            cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlDbType.Varchar)).Value = pMaKhoTuTruc.ToUpper();
            // The row count is not checked: when no lot matches, zero rows change and no error is
            // raised.
            cmd.Transaction = pTrans;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Replaces or adds the quantity pSoLuong of item pMaHang in the in-memory lines pDtChiTiet
        /// by drawing it lot by lot from store stock. It works in two committed phases. First, live
        /// lines being replaced are returned to stock and marked trangthai 2. Then lots from
        /// GetCacLoHangHoaTuTruc are consumed in the order returned, each portion becoming a new
        /// line with trangthai 1 and change 1. Unless pStatus is 'S', each step also updates
        /// tbl_c_pstonkho and T_bangtemp; with 'S' only the DataTable changes.
        /// </summary>
        public void AddHangHoa(bool pSuaHang, string pStatus, DateTime pNgayLV, string pSoHD, string pMakh,
                               string pMaHangUpdate, double pSoLuongUpDate,
                               string pMaHang, double pSoLuong, DataTable pDtLoHH, DataTable pDtChiTiet, string pMaKhoTuTruc, string pTenMayWin)
        {

            NpgsqlTransaction trans = null;
            try
            {

                // pSuaHang selects which lines are released: here those whose mahh equals
                // pMaHangUpdate, and in the other branch those matching a lot of pDtLoHH on every
                // lot field.
                if (pSuaHang)
                {

                    trans = bsConn.BeginTransaction();

                    double dTemp = 0;

                    foreach (DataRow drCT in pDtChiTiet.Rows)
                    {
                        // DBNull.ToString() is '', so a missing trangthai reads as empty and the
                        // line counts as live.
                        string strTT = drCT["trangthai"]?.ToString() ?? "";
                        string strMaHang = drCT["mahh"]?.ToString() ?? "";
                        double dblGiavat = Convert.ToDouble(drCT["giavat"]);
                        double dblGiaban = Convert.ToDouble(drCT["giaban"]);
                        string strHandung = drCT["handung"]?.ToString() ?? "";
                        string strSolo = drCT["solo"]?.ToString() ?? "";
                        string strVisa = drCT["visa"]?.ToString() ?? "";
                        // Negated so that CNTonKhoTuTruc lowers xuat and raises toncuoi, returning
                        // the line's quantity to its lot; a line of 4 becomes -4.
                        double dblSoluong = (-1) * Convert.ToDouble(drCT["soluong"]);
                        //Update kho tu truc
                        if ((strTT != "2") && (strMaHang == pMaHangUpdate))
                        {
                            if (pStatus != "S")
                            {
                                //Cap nhat ton kho
                                CNTonKhoTuTruc(pSoHD, strMaHang, dblGiavat, dblGiaban, strHandung, strSolo, dblSoluong, pMaKhoTuTruc, trans);
                                //UPD : bang tam
                                UpdStatusTemp(pMaKhoTuTruc, strMaKhoa, strTenMay, pTenMayWin, strMaHang, pSoHD, pNgayLV, "2", "1", trans);
                            }
                            // Marked 2 even when pStatus is 'S', so the later loops and the
                            // private Insert skip this line.
                            drCT["trangthai"] = 2;
                        }
                    }
                    // Committed before the lots are read again, since GetCacLoHangHoaTuTruc is not
                    // given the transaction. If the second phase then fails, only that phase is
                    // rolled back and the released stock stays.
                    trans.Commit();

                    #region Them thuoc

                    // Reads the lots of pMaHang for the store and current period with the sort
                    // argument 'DESC'; the allocation below takes them in exactly that order.
                    DataTable dt = GetCacLoHangHoaTuTruc(strThang, strNam, pMaHang, pMaKhoTuTruc, "DESC");

                    trans = bsConn.BeginTransaction();

                    foreach (DataRow drNew in dt.Rows)
                    {
                        double tonnew = 0;
                        // When the item being added is the one just released, the lot's stock
                        // counts as toncuoi plus pSoLuongUpDate: for toncuoi 3 and pSoLuongUpDate
                        // 2, tonnew is 5. Lots are not filtered by tonnew > 0 in this branch.
                        if (pMaHang == pMaHangUpdate)
                            tonnew = Convert.ToDouble(drNew["toncuoi"]) + pSoLuongUpDate;
                        else
                            tonnew = Convert.ToDouble(drNew["toncuoi"]);

                        DataRow dr = pDtChiTiet.NewRow();
                        dr["mahh"] = drNew["mahh"];
                        dr["tenhh"] = drNew["tenhh"];
                        dr["dvt"] = drNew["dvt"];
                        dr["giavat"] = drNew["giavat"];
                        dr["giaban"] = drNew["giaxuat"];
                        dr["handung"] = drNew["handung"];
                        dr["visa"] = drNew["visa"];
                        dr["solo"] = drNew["solo"];
                        dr["trangthai"] = 1;
                        dr["change"] = 1;
                        dr["cachuong"] = "";
                        // A lot that covers the rest takes all of it and ends the loop; otherwise
                        // the lot is drained and the remainder carries on. For pSoLuong 7 and lots
                        // of 5 then 4, the lines get 5 and 2. If the lots run out first, the
                        // remainder is left unallocated without error.
                        if (tonnew >= pSoLuong)
                        {
                            dr["soluong"] = pSoLuong;
                            // The '0' prefix makes an empty or null giaxuat parse as 0 and leaves
                            // '1500' as 1500. The amount is quantity times giaxuat rounded to a
                            // whole number: 5 × 1500 = 7500.
                            Int64 Thanhtien = Convert.ToInt64(Math.Round(pSoLuong * Convert.ToDouble("0" + drNew["giaxuat"].ToString())));
                            dr["thanhtien"] = Thanhtien;
                            dTemp = pSoLuong;
                            pSoLuong = 0;

                        }
                        else
                        {
                            dr["soluong"] = tonnew;
                            Int64 Thanhtien = Convert.ToInt64(Math.Round(tonnew * Convert.ToDouble("0" + drNew["giaxuat"].ToString())));
                            dr["thanhtien"] = Thanhtien;
                            dTemp = tonnew;
                            pSoLuong = pSoLuong - tonnew;
                        }
                        pDtChiTiet.Rows.Add(dr);
                        // AcceptChanges marks the new row and the earlier trangthai edits as
                        // unchanged, so the table carries no pending row states afterwards.
                        pDtChiTiet.AcceptChanges();

                        // dTemp, the portion just allocated, is taken from the lot and recorded in
                        // T_bangtemp with trangthai and change '1'.
                        if (pStatus != "S")
                        {
                            //cap nhap ton kho
                            CNTonKhoTuTruc(pSoHD, drNew["mahh"]?.ToString() ?? "", drNew["giavat"], drNew["giaxuat"], drNew["handung"]?.ToString() ?? "", dr["solo"]?.ToString() ?? "", dTemp, pMaKhoTuTruc, trans);

                            //them bang tam
                            AddTemp("Treatment", pMaKhoTuTruc, strMaKhoa, strTenMay, pTenMayWin,
                                    pStatus, pSoHD, pNgayLV, drNew["mahh"]?.ToString() ?? "", drNew["giavat"], drNew["giaxuat"],
                                    drNew["handung"]?.ToString() ?? "", drNew["visa"]?.ToString() ?? "", drNew["solo"]?.ToString() ?? "",
                                    dTemp, dTemp, "1", "1", trans);
                        }

                        // Exact zero test on a double; pSoLuong reaches 0 only through the
                        // assignment in the covering case.
                        if (pSoLuong == 0)
                        {
                            break;
                        }
                    }

                    #endregion
                    trans.Commit();
                }
                else
                {
                    // dTonDauLo sums the quantities of the live lines released below, so the new
                    // allocation covers pSoLuong plus what was just returned.
                    double dTemp = 0;
                    double dTonDauLo = 0;

                    trans = bsConn.BeginTransaction();

                    dTonDauLo = 0;

                    foreach (DataRow drLoHH in pDtLoHH.Rows)
                    {
                        string strMaHang = drLoHH["mahh"]?.ToString() ?? "";
                        double dblGiavat = Convert.ToDouble(drLoHH["giavat"]);
                        double dblGiaban = Convert.ToDouble(drLoHH["giaxuat"]);
                        string strHandung = drLoHH["handung"]?.ToString() ?? "";
                        string strSolo = drLoHH["solo"]?.ToString() ?? "";
                        string strVisa = drLoHH["visa"]?.ToString() ?? "";
                        double dblTon = Convert.ToDouble(drLoHH["toncuoi"]);

                        foreach (DataRow drCT in pDtChiTiet.Rows)
                        {
                            string strMaHangCT = drCT["mahh"]?.ToString() ?? "";
                            double dblGiavatCT = Convert.ToDouble(drCT["giavat"]);
                            double dblGiabanCT = Convert.ToDouble(drCT["giaban"]);
                            double dblSoluongCT = (-1) * Convert.ToDouble(drCT["soluong"]);
                            string strHandungCT = drCT["handung"]?.ToString() ?? "";
                            string strSoloCT = drCT["solo"]?.ToString() ?? "";
                            string strVisaCT = drCT["visa"]?.ToString() ?? "";
                            string strTrangThai = drCT["trangthai"]?.ToString() ?? "";


                            // A line is released only if it is live and equal to the lot on mahh,
                            // both prices, handung, solo and visa; the prices are compared as
                            // doubles.
                            if ((strTrangThai != "2") && (strMaHang == strMaHangCT) && (dblGiavat == dblGiavatCT) && (dblGiaban == dblGiabanCT)
                                && (strHandung == strHandungCT) && (strSolo == strSoloCT) && (strVisa == strVisaCT))
                            {

                                if (pStatus != "S")
                                {
                                    //Cap nhat ton kho tu truc
                                    CNTonKhoTuTruc(pSoHD, strMaHangCT, dblGiavatCT, dblGiabanCT, strHandungCT, strSoloCT, dblSoluongCT, pMaKhoTuTruc, trans);

                                    //UPD : bang tam
                                    UpdStatusTemp(pMaKhoTuTruc, strMaKhoa, strTenMay, pTenMayWin, strMaHangCT, pSoHD, pNgayLV, "2", "1", trans);
                                }

                                // Adds the original positive quantity. Lines of 2 and 3 make
                                // dTonDauLo 5, so with pSoLuong 4 the allocation below targets 9.
                                dTonDauLo = dTonDauLo + Convert.ToDouble(drCT["soluong"]);
                                drCT["trangthai"] = 2;
                            }
                        }
                    }
                    trans.Commit();
                    // Read after the commit, so each lot's toncuoi already includes the released
                    // quantities.
                    DataTable dt = GetCacLoHangHoaTuTruc(strThang, strNam, pMaHang, pMaKhoTuTruc, "DESC");

                    trans = bsConn.BeginTransaction();
                    pSoLuong = pSoLuong + dTonDauLo;
                    foreach (DataRow drNew in dt.Rows)
                    {
                        double tonnew = Convert.ToDouble(drNew["toncuoi"]);
                        // Lots with no stock left are skipped, but the zero check below still runs
                        // for them.
                        if (tonnew > 0)
                        {
                            DataRow dr = pDtChiTiet.NewRow();
                            dr["mahh"] = drNew["mahh"];
                            dr["tenhh"] = drNew["tenhh"];
                            dr["dvt"] = drNew["dvt"];
                            dr["giavat"] = drNew["giavat"];
                            dr["giaban"] = drNew["giaxuat"];
                            dr["handung"] = drNew["handung"];
                            dr["visa"] = drNew["visa"];
                            dr["solo"] = drNew["solo"];
                            dr["trangthai"] = 1;
                            dr["change"] = 1;
                            dr["cachuong"] = "";
                            // Same allocation as in the first branch: a target of 9 with lots of 6
                            // and 5 yields lines of 6 and 3.
                            if (tonnew >= pSoLuong)
                            {
                                dr["soluong"] = pSoLuong;
                                Int64 Thanhtien = Convert.ToInt64(Math.Round(pSoLuong * Convert.ToDouble("0" + drNew["giaxuat"].ToString())));
                                dr["thanhtien"] = Thanhtien;
                                dTemp = pSoLuong;
                                pSoLuong = 0;

                            }
                            else
                            {
                                dr["soluong"] = tonnew;
                                Int64 Thanhtien = Convert.ToInt64(Math.Round(tonnew * Convert.ToDouble("0" + drNew["giaxuat"].ToString())));
                                dr["thanhtien"] = Thanhtien;
                                dTemp = tonnew;
                                pSoLuong = pSoLuong - tonnew;
                            }
                            pDtChiTiet.Rows.Add(dr);
                            pDtChiTiet.AcceptChanges();

                            if (pStatus != "S")
                            {
                                //cap nhap ton kho
                                CNTonKhoTuTruc(pSoHD, drNew["mahh"]?.ToString() ?? "", drNew["giavat"], drNew["giaxuat"], drNew["handung"]?.ToString() ?? "", dr["solo"]?.ToString() ?? "", dTemp, pMaKhoTuTruc, trans);

                                //them bang tam
                                AddTemp("Treatment", pMaKhoTuTruc, strMaKhoa, strTenMay, pTenMayWin,
                                        pStatus, pSoHD, pNgayLV, drNew["mahh"]?.ToString() ?? "", drNew["giavat"], drNew["giaxuat"],
                                        drNew["handung"]?.ToString() ?? "", drNew["visa"]?.ToString() ?? "", drNew["solo"]?.ToString() ?? "",
                                        dTemp, dTemp, "1", "1", trans);
                            }
                        }
                        if (pSoLuong == 0)
                        {
                            break;
                        }
                    }
                    trans.Commit();
                }
            }
            catch (Exception ex)
            {
                // Rollback is attempted only if a transaction exists, and
                // InvalidOperationException is ignored, which covers a transaction already
                // committed. The error is shown and not rethrown, so the caller gets no exception
                // and pDtChiTiet may already hold rows added before the failure.
                try { trans?.Rollback(); } catch (InvalidOperationException) { }
                MsgBoxAdv.Error("Lỗi thêm thuốc, VTTH.", ex);
            }
        }

        /// <summary>
        /// Undoes the stock moves listed in current.tkdatatemp for voucher pSoHD with da_can_kho 0,
        /// then deletes the voucher's T_bangtemp rows. Both steps share one transaction, which is
        /// rolled back and the error rethrown on failure.
        /// </summary>
        public void CancelAddNew(string pSoHD, DateTime pNgayLV, DataTable pData, string pKhoCP, string pTenMayWin)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                DataTable dtTemp = get_tkdatatemp(pSoHD, "", 0);

                foreach (DataRow drData in dtTemp.Rows)
                {
                    // Only rows with trangthai '1' and change '1' are reversed.
                    if (((drData["trangthai"]?.ToString() ?? "") == "1") && ((drData["change"]?.ToString() ?? "") == "1"))
                    {
                        // The quantity is negated so that CNTonKhoTuTruc gives it back to store
                        // pKhoCP; '0' prefixing turns null into 0 and '4' into 4, which then
                        // becomes -4.
                        double dblSoluong = (-1) * Convert.ToDouble("0" + drData["soluong"]?.ToString());
                        CNTonKhoTuTruc(drData["sohd"]?.ToString() ?? "", drData["mahh"]?.ToString() ?? "", drData["giavat"], drData["giaban"], drData["handung"]?.ToString() ?? "", drData["solo"]?.ToString() ?? "", dblSoluong, pKhoCP, trans);
                    }
                }
                // Runs after the loop, so the rows to reverse have already been read.
                DeleteTemp(pSoHD, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }


        /// <summary>
        /// Saves a new voucher in one transaction. The private Insert with pStatus true writes
        /// header, counter and lines and clears T_bangtemp, then DeleteTemp runs again for pSoHD.
        /// Any failure rolls everything back and rethrows.
        /// </summary>
        public void Insert(string pSTT, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, string pMakh,
                            object pThanhTien, string pGhiChu, DataTable pDtChiTiet, DateTime pGioLap)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                Insert(true, pSTT, pSoHD, pNgayHD, pNgayLap, pMakh, pThanhTien, pGhiChu, pDtChiTiet, pGioLap, trans);
                DeleteTemp(pSoHD, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }


        /// <summary>
        /// Tells whether T_capsoct already has a row for this period, machine and loaixn, reading
        /// inside pTrans.
        /// </summary>
        public bool SelectCapsoCT(NpgsqlTransaction pTrans)
        {
            string qry = "select * from " + clsTableName.T_capsoct + " a "
                       + " where a.thangkt = :thangkt "
                       + "   and a.namkt     = :namkt "
                       + "   and a.tenmay    = :tenmay "
                       + "   and a.loaixn    = :loaixn";
            NpgsqlCommand cmd = new NpgsqlCommand(qry, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = strThang;
            cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = strNam;
            cmd.Parameters.Add(new NpgsqlParameter("tenmay", NpgsqlDbType.Varchar)).Value = strTenMay;
            cmd.Parameters.Add(new NpgsqlParameter("loaixn", NpgsqlDbType.Varchar)).Value = strLoaixn;
            cmd.Transaction = pTrans;
            // The using block closes the reader before returning, which Npgsql requires before the
            // next command can run on the same connection.
            using (NpgsqlDataReader reader = cmd.ExecuteReader())
            {
                return reader.HasRows;
            }
        }

        /// <summary>
        /// Writes a voucher inside pTrans. With pStatus true (new voucher) the sequence counter is
        /// stored and lines are inserted without touching stock. With pStatus false (Update path)
        /// the counter is left alone and each inserted line is also taken from stock. Both paths
        /// then apply the current.tkdatatemp rows with da_can_kho 1 and clear the voucher's
        /// T_bangtemp rows.
        /// </summary>
        void Insert(bool pStatus, string pSTT, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, string pMakh,
                   object pThanhTien, string pGhiChu, DataTable pDtChiTiet, DateTime pGioLap, NpgsqlTransaction pTrans)
        {
            try
            {
                var oValue = new object[] { pSoHD, pNgayHD, pNgayLap, strLoaixn, pMakh, strMaKhoa, 1, strKhoChan, strKhoLe, strTuTruc, pThanhTien, strTaiKhoan,
                                            strTenMay, strThang,strNam, pGhiChu, pGioLap};
                // The header goes to tbl_c_chungtu with noitru 1 and madv strMaKhoa.
                PgInsert(aField, aFieldType, oTableName.tbl_c_chungtu, oValue, pTrans);

                // Only new vouchers touch the counter, so Update can pass an empty pSTT without
                // reaching Convert.ToInt32.
                if (pStatus)
                {
                    // An existing counter row gets stt set to pSTT as an integer, so '12' becomes
                    // 12. A pSTT that is not a whole number throws FormatException and the caller
                    // rolls back.
                    if (SelectCapsoCT(pTrans))
                    {
                        string qry = "update " + clsTableName.T_capsoct + " set  "
                               + "  stt = " + Convert.ToInt32(pSTT).ToString()
                               + " where thangkt = :thangkt "
                               + "   and   namkt   = :namkt "
                               + "   and   upper(loaixn)  = '" + strLoaixn.ToUpper() + "' "
                               + "   and   upper(tenmay) = :tenmay "
                               + "   and   maloai = '" + strLoaixnSTT + "'";
                        NpgsqlCommand cmd = new NpgsqlCommand(qry, bsConn);
                        cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = strThang;
                        cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = strNam;
                        cmd.Parameters.Add(new NpgsqlParameter("tenmay", NpgsqlDbType.Varchar)).Value = strTenMay.ToUpper();
                        cmd.Transaction = pTrans;
                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        var oValueHD = new object[] { strThang, strNam, strLoaixn, strTenMay, Convert.ToInt32(pSTT), strLoaixnSTT };
                        PgInsert(aFieldHD, aFieldTypeHD, clsTableName.T_capsoct, oValueHD, pTrans);
                    }
                }

                foreach (DataRow dr in pDtChiTiet.Rows)
                {

                    // A row is skipped here only when its mahh is empty and its sohd also differs
                    // from pSoHD; a row with an empty mahh but the same sohd is still inserted.
                    if (((dr["mahh"]?.ToString() ?? "") == "") && ((dr["sohd"]?.ToString() ?? "") != pSoHD)) continue;
                    // Lines marked 2 were released by AddHangHoa and are not saved.
                    if ((dr["trangthai"]?.ToString() ?? "") == "2") continue;

                    // '0' prefixing makes null or empty cells parse as 0.
                    double soluong = Convert.ToDouble("0" + dr["soluong"]?.ToString());
                    double giaban = Convert.ToDouble("0" + dr["giaban"]?.ToString());
                    double thanhtien = Convert.ToDouble("0" + dr["thanhtien"]?.ToString());

                    // giavat and giaban are parsed to double to match their Double types, while
                    // solo, handung and visa go in as the raw cells.
                    var oValueCTNoiTru = new object[] { pSoHD, pNgayHD, pNgayLap, strLoaixn, pMakh, strKhoChan, strKhoLe, strTuTruc, 1, strMaKhoa, dr["mahh"], Convert.ToDouble("0" + dr["giavat"]?.ToString()), Convert.ToDouble("0" + dr["giaban"]?.ToString()),
                                                     dr["solo"], dr["handung"], dr["visa"], soluong, thanhtien, strTaiKhoan, strTenMay, strThang, strNam, soluong, pGioLap};
                    PgInsert(aFieldCTNoiTru, aFieldTypeCTNoiTru, oTableName.tbl_c_pshdxn, oValueCTNoiTru, pTrans);

                    // On the Update path each saved line is taken from store strTuTruc, since
                    // Delete(false) has just returned the old lines.
                    if (!pStatus)
                    {
                        //Update kho tu truc
                        CNTonKhoTuTruc(pSoHD, dr["mahh"]?.ToString() ?? "", dr["giavat"], dr["giaban"], dr["handung"]?.ToString() ?? "", dr["solo"]?.ToString() ?? "", soluong, strTuTruc, pTrans);
                    }

                }

                // These moves are applied only when the instance has a store. Each
                // current.tkdatatemp row with da_can_kho 1 and with trangthai and change '1' takes
                // its positive quantity from strTuTruc.
                if (strTuTruc != "")
                {
                    DataTable dtTemp = get_tkdatatemp(pSoHD, "", 1);

                    if (dtTemp.Rows.Count > 0)
                    {
                        foreach (DataRow drData in dtTemp.Rows)
                        {
                            if (((drData["trangthai"]?.ToString() ?? "") == "1") && ((drData["change"]?.ToString() ?? "") == "1"))
                            {
                                double dblSoluong = Convert.ToDouble("0" + drData["soluong"]?.ToString());
                                CNTonKhoTuTruc(drData["sohd"]?.ToString() ?? "", drData["mahh"]?.ToString() ?? "", drData["giavat"], drData["giaban"], drData["handung"]?.ToString() ?? "", drData["solo"]?.ToString() ?? "", dblSoluong, strTuTruc, pTrans);
                            }
                        }
                    }
                }

                // Clears the voucher's T_bangtemp rows inside the same transaction as the inserts.
                DeleteTemp(pSoHD, pTrans);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Reads the current.tkdatatemp rows of voucher pSoHD whose da_can_kho, with null read as
        /// 0, equals the given flag. giaxuat is renamed giaban, so callers use the same column
        /// names as for detail lines.
        /// </summary>
        private DataTable get_tkdatatemp(string pSoHD, string pTenMayWin, int da_can_kho)
        {
            DataTable dt = new DataTable();

            try
            {
                string strSql = " ";

                strSql += " SELECT mahh, sohd, giavat, giaxuat as giaban, handung, solo, soluong, COALESCE(da_can_kho,0) as da_can_kho, trangthai, change  ";
                strSql += " FROM current.tkdatatemp ";
                // Because of the COALESCE, a null pSoHD, bound as '', matches rows whose sohd is
                // null.
                strSql += " WHERE COALESCE(sohd,'') = :sohd ";
                strSql += "       AND COALESCE(da_can_kho,0) = " + da_can_kho;

                NpgsqlCommand cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlDbType.Varchar)).Value = pSoHD ?? "";
                dt = FillTable(cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }

        /// <summary>
        /// Runs cmd through an NpgsqlDataAdapter into a new DataTable. Fill opens and closes the
        /// connection itself only if it was closed, so an open bsConn stays open.
        /// </summary>
        private DataTable FillTable(NpgsqlCommand cmd)
        {
            DataTable tbl = new DataTable();
            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter();
            adapter.SelectCommand = cmd;
            adapter.Fill(tbl);
            return tbl;
        }

        /// <summary>
        /// Binds every parameter that the two stock-restoring queries in the private Delete
        /// reference. Quantity, prices, handung, solo and visa come from the line dr, and store,
        /// month and year from the instance; the names here must match the :names in those queries.
        /// </summary>
        private void AddTonKhoParameters(NpgsqlCommand cmd, DataRow dr)
        {
            cmd.Parameters.Add(new NpgsqlParameter("soluong", NpgsqlDbType.Numeric)).Value = dr["soluong"];
            cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlDbType.Varchar)).Value = strTuTruc;
            cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = strThang;
            cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = strNam;
            cmd.Parameters.Add(new NpgsqlParameter("mahh", NpgsqlDbType.Varchar)).Value = dr["mahh"]?.ToString() ?? "";
            // Prices bind the cell as it is, so a DBNull price makes the equality false and leaves
            // the lot unchanged.
            cmd.Parameters.Add(new NpgsqlParameter("giavat", NpgsqlDbType.Numeric)).Value = dr["giavat"];
            cmd.Parameters.Add(new NpgsqlParameter("giaxuat", NpgsqlDbType.Numeric)).Value = dr["giaban"];
            cmd.Parameters.Add(new NpgsqlParameter("handung", NpgsqlDbType.Varchar)).Value = dr["handung"]?.ToString() ?? "";
            cmd.Parameters.Add(new NpgsqlParameter("solo", NpgsqlDbType.Varchar)).Value = dr["solo"]?.ToString() ?? "";
            cmd.Parameters.Add(new NpgsqlParameter("visa", NpgsqlDbType.Varchar)).Value = dr["visa"]?.ToString() ?? "";
        }


        /// <summary>
        /// Returns the non-deleted lines of tbl_c_pshdxn with loaixn strLoaixn and noitru pNoiTru
        /// whose ngaylap falls on the date of pNgayLap, for one voucher or, when pSoHD is empty,
        /// for all vouchers; trangthai and change start as '0'.
        /// </summary>
        public DataTable GetChungTuDetail(string pSoHD, DateTime pNgayLap, int pNoiTru)
        {
            string s = "";
            if (pSoHD != "")
            {
                // Matching day, month and year separately ignores the time of day, so a pNgayLap
                // at 14:30 matches any ngaylap on that date; the three numbers and pNoiTru are
                // written into the SQL text.
                s = "select a.kyhieu, a.sohd, a.mahh, a.giavat, a.giaban, a.handung, a.visa, a.solo, "
                  + "            a.cachuong,  a.soluong, a.sang, a.trua, a.chieu, a.toi, a.thanhtien, "
                  + "            b.tenhh, b.dvt, a.cachuong, a.iddienbien, "
                  + "            cast(0 as varchar) as trangthai, cast(0 as varchar) as change "
                  + "    from " + oTableName.tbl_c_pshdxn + " a "
                  + "    left outer join current.dmthuoc b on a.mahh = b.mahh "
                  + "    where a.sohd = :sohd "
                  + "      and   date_part('day',ngaylap)   = " + pNgayLap.Day.ToString() + " "
                  + "      and   date_part('month',ngaylap) = " + pNgayLap.Month.ToString() + " "
                  + "      and   date_part('year',ngaylap)  = " + pNgayLap.Year.ToString() + " "
                  + "      and a.xoa = 0  "
                  + "      and a.noitru = " + pNoiTru + " "
                  + "      and a.loaixn = '" + strLoaixn + "'";
            }
            else
            {
                s = "select a.kyhieu, a.sohd, a.mahh,b.tenhh, b.dvt, a.giavat, a.giaban, a.handung, "
                  + "            a.visa, a.solo, a.soluong, a.sang, a.trua, a.chieu, a.toi, "
                  + "            a.thanhtien, a.cachuong, a.iddienbien, "
                  + "            cast(0 as varchar) as trangthai,cast(0 as varchar) as change "
                  + " from " + oTableName.tbl_c_pshdxn + " a "
                  + " left outer join current.dmthuoc b on a.mahh = b.mahh "
                  + "    where a.xoa  = 0  "
                  + "       and a.noitru  = " + pNoiTru + " "
                  + "       and date_part('day',ngaylap)   = " + pNgayLap.Day.ToString() + " "
                  + "       and date_part('month',ngaylap) = " + pNgayLap.Month.ToString() + " "
                  + "       and date_part('year',ngaylap)  = " + pNgayLap.Year.ToString() + " "
                  + "       and a.loaixn = '" + strLoaixn + "'";
            }
            NpgsqlCommand cmd = new NpgsqlCommand(s, bsConn);
            if (pSoHD != "")
                cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlDbType.Varchar)).Value = pSoHD;
            return FillTable(cmd);
        }


        /// <summary>
        /// Soft-deletes voucher pSoHD and returns the quantities in pDtChiTiet to stock, all in one
        /// transaction that is rolled back and rethrown on failure.
        /// </summary>
        public void Delete(string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DataTable pDtChiTiet)
        {

            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                Delete(true, pSoHD, pNgayHD, pNgayLap, pDtChiTiet, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Marks the voucher's lines and header deleted and returns their stock. With pStatus false
        /// (Update path) stock is restored from the lines stored in tbl_c_pshdxn; with pStatus true
        /// it is restored from the caller's rows in pDtChiTiet through T_pstonkho.
        /// </summary>
        private void Delete(bool pStatus, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DataTable pDtChiTiet, NpgsqlTransaction pTrans)
        {

            string qry = "";
            try
            {
                // Restoring happens before the lines are flagged, because GetChungTuDetail reads
                // only rows with xoa = 0 and would return nothing afterwards.
                if (!pStatus)
                {
                    DataTable dt = GetChungTuDetail(pSoHD, pNgayLap, 1);
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Reverses a take: xuat 15 and toncuoi 35 with soluong 5 become 10 and 40.
                        // There is no coalesce here, so a null xuat or toncuoi stays null.
                        qry = "update " + oTableName.tbl_c_pstonkho + " set "
                            + " xuat    = xuat    - :soluong, "
                            + " toncuoi = toncuoi + :soluong where "
                            + " madv   = :madv "
                            + " and thangkt = :thangkt "
                            + " and namkt   = :namkt "
                            + " and mahh    = :mahh "
                            + " and giavat  = :giavat "
                            + " and giaxuat =  :giaxuat "
                            + " and coalesce(handung,'')= :handung "
                            + " and coalesce(solo,'')= :solo "
                            + " and coalesce(visa,'')= :visa";

                        NpgsqlCommand cmdTon = new NpgsqlCommand(qry, bsConn);
                        AddTonKhoParameters(cmdTon, dr);
                        cmdTon.Transaction = pTrans;
                        cmdTon.ExecuteNonQuery();
                    }
                }

                // Flags only lines still at xoa = 0 with this sohd, loaixn and ngaylap date, and
                // stamps ngayxoa; the rows stay in the table.
                qry = "update " + clsTableName.T_pshdxn + " set "
                    + "  xoa = 1, ngayxoa  = CURRENT_TIMESTAMP "
                    + "  where sohd = :sohd "
                    + "       and   date_part('day',ngaylap)   = " + pNgayLap.Day.ToString() + " "
                    + "       and   date_part('month',ngaylap) = " + pNgayLap.Month.ToString() + " "
                    + "       and   date_part('year',ngaylap)  = " + pNgayLap.Year.ToString() + " "
                    + "       and   loaixn = '" + strLoaixn + "' "
                    + "       and   xoa = 0 ";

                NpgsqlCommand cmdCT = new NpgsqlCommand(qry, bsConn);
                cmdCT.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlDbType.Varchar)).Value = pSoHD;
                cmdCT.Transaction = pTrans;
                cmdCT.ExecuteNonQuery();

                // The header match compares upper(sohd) with an upper-cased parameter, so case is
                // ignored, while the line update above compares sohd exactly.
                qry = "update " + clsTableName.T_chungtu + " set "
                    + "  xoa = 1, ngayxoa = CURRENT_TIMESTAMP "
                    + "  where upper(sohd) = :sohd  "
                    + "        and   date_part('day',ngaylap)   = " + pNgayLap.Day.ToString() + " "
                    + "        and   date_part('month',ngaylap) = " + pNgayLap.Month.ToString() + " "
                    + "        and   date_part('year',ngaylap)  = " + pNgayLap.Year.ToString() + " "
                    + "        and   loaixn = '" + strLoaixn + "' "
                    + "        and   xoa = 0 ";

                NpgsqlCommand cmdHD = new NpgsqlCommand(qry, bsConn);
                cmdHD.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlDbType.Varchar)).Value = pSoHD.ToUpper();
                cmdHD.Transaction = pTrans;
                cmdHD.ExecuteNonQuery();

                // Each caller row is restored whatever its trangthai, matched on store strTuTruc
                // and every lot field.
                if (pStatus)
                {
                    foreach (DataRow dr in pDtChiTiet.Rows)
                    {
                        qry = "update " + clsTableName.T_pstonkho + " set "
                            + " xuat    = xuat    - :soluong, "
                            + " toncuoi = toncuoi + :soluong where "
                            + " madv    = :madv "
                            + " and thangkt = :thangkt "
                            + " and namkt   = :namkt "
                            + " and mahh    = :mahh "
                            + " and giavat  = :giavat "
                            + " and giaxuat =  :giaxuat "
                            + " and coalesce(handung,'')= :handung "
                            + " and coalesce(solo,'')= :solo "
                            + " and coalesce(visa,'')= :visa "
                            + " and xoa = 0 ";
                        NpgsqlCommand cmdTon = new NpgsqlCommand(qry, bsConn);
                        AddTonKhoParameters(cmdTon, dr);
                        cmdTon.Transaction = pTrans;
                        cmdTon.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Replaces voucher pSoHD in one transaction. Stock is first checked for each line that
        /// will be kept; then Delete(false) returns and flags the old lines and header, and
        /// Insert(false) writes them again and takes stock. Errors are shown to the user and not
        /// rethrown.
        /// </summary>
        public void Update(string pSoHD, DateTime pNgayHD, DateTime pNgayLap, string pMakh,
                            object pThanhTien, string pGhiChu, DataTable pDtChiTiet, DateTime pGioLap)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                foreach (DataRow dr in pDtChiTiet.Rows)
                {
                    // Uses the same skip rules as the private Insert, so exactly the lines that
                    // will be saved are checked.
                    if (((dr["mahh"]?.ToString() ?? "") == "") && ((dr["sohd"]?.ToString() ?? "") != pSoHD)) continue;
                    if ((dr["trangthai"]?.ToString() ?? "") == "2") continue;

                    // If KiemTraLoTonKhoTuTruc rejects a line, the message names its mahh, the
                    // transaction is rolled back and the method returns before anything is
                    // written.
                    if (!KiemTraLoTonKhoTuTruc(strThang, strNam, dr["mahh"]?.ToString() ?? "", dr["giavat"], dr["giaban"], dr["handung"]?.ToString() ?? "", strTuTruc))
                    {
                        MsgBoxAdv.Error("Khi điều chỉnh, mặt hàng : " + dr["mahh"]?.ToString() + " không đủ tồn kho !");
                        trans.Rollback();
                        return;
                    }
                }

                // Delete(false) runs first so that the old lines are still readable at xoa = 0
                // while their stock is returned. Insert(false) then writes the rows and takes
                // their stock, with an empty pSTT because the counter is skipped on that path.
                Delete(false, pSoHD, pNgayHD, pNgayLap, pDtChiTiet, trans);
                Insert(false, "", pSoHD, pNgayHD, pNgayLap, pMakh, pThanhTien, pGhiChu, pDtChiTiet, pGioLap, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                MsgBoxAdv.Error("Không thể cập nhật !", ex);
            }
        }

        /// <summary>
        /// Applies pSoLuong to one lot of strTuTruc through CNTonKhoTuTruc, so a negative amount
        /// returns stock, and marks the matching T_bangtemp row trangthai '2'. Both steps share one
        /// transaction, which is rolled back and the error rethrown on failure.
        /// </summary>
        public void DeleteDetailTuTruc(DateTime pNgayLV, string pSoHD, string pMahh, object pGiavat, object pGiaxuat, string pHandung, string pVisa, string pSolo, double pSoLuong)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                CNTonKhoTuTruc(pSoHD, pMahh, pGiavat, pGiaxuat, pHandung, pSolo, pSoLuong, strTuTruc, trans);
                // Uses the instance's store, madv, machine and host name, so only rows written for
                // strTuTruc by this computer are updated.
                UpdStatusTemp(strTuTruc, strMaKhoa, strTenMay, sTenMayWin, pMahh, pSoHD, pNgayLV, "2", "0", trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Returns whether a non-deleted header with noitru 1, loaixn NTT and this sohd has dain =
        /// 1 and an ngayhd on the date of pNgay. EXISTS yields a single boolean, which
        /// Convert.ToBoolean reads.
        /// </summary>
        public bool KiemTraChungTuDieuVeDaIn(string pSoHD, DateTime pNgay)
        {
            Boolean bDaIn = false;
            try
            {
                string strSql = " SELECT EXISTS( SELECT * FROM " + oTableName.tbl_c_chungtu + " WHERE sohd = :sohd "
                              + "       AND xoa = 0 "
                              + "       AND noitru = 1 "
                              + "       AND upper(loaixn) = 'NTT'"
                              + "      AND date_part('day', ngayhd)   = " + pNgay.Day.ToString()
                              + "      AND date_part('month', ngayhd) = " + pNgay.Month.ToString()
                              + "      AND date_part('year', ngayhd)  = " + pNgay.Year.ToString()
                              + "      AND dain = 1 ) ";


                NpgsqlCommand command = new NpgsqlCommand(strSql, bsConn);

                // AddWithValue lets Npgsql infer the parameter type from the string value.
                command.Parameters.AddWithValue("sohd", pSoHD);
                bDaIn = Convert.ToBoolean(command.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return bDaIn;
        }

        /// <summary>
        /// Same lookup as KiemTraChungTuDieuVeDaIn, but it tests nhanct = 1 instead of dain.
        /// </summary>
        public bool KiemTraChungTuDieuVeDaNhan(string pSoHD, DateTime pNgay)
        {
            Boolean bDaNhan = false;
            try
            {
                string strSql = " SELECT EXISTS( SELECT * FROM " + oTableName.tbl_c_chungtu + " WHERE sohd = :sohd "
                              + "       AND xoa = 0 "
                              + "       AND noitru = 1 "
                              + "       AND upper(loaixn) = 'NTT'"
                              + "      AND date_part('day', ngayhd)   = " + pNgay.Day.ToString()
                              + "      AND date_part('month', ngayhd) = " + pNgay.Month.ToString()
                              + "      AND date_part('year', ngayhd)  = " + pNgay.Year.ToString()
                              + "      AND nhanct = 1 ) ";


                NpgsqlCommand command = new NpgsqlCommand(strSql, bsConn);

                command.Parameters.AddWithValue("sohd", pSoHD);
                bDaNhan = Convert.ToBoolean(command.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return bDaNhan;
        }
    }
}
