/*
 * Reads and writes the medical record of one stay, keyed by mabn, maba and makb plus mahsba for
 * the record row, and answers login and permission checks. Every query goes through Command, which
 * binds name/value pairs as parameters. Scalar, Table or Row then run the command on the
 * connection set in the constructor. Each record section has its own Insert method, and all of
 * them funnel into LuuBenhAn. Sections can therefore be saved in any order, and a later save
 * touches only its own columns. Lookup lists and treatment-sheet queries read other tables whose
 * names come from clsTableName.
 */
using System;
using System.Collections;
using System.Data;
using Npgsql;
using LibraryApp;

namespace DataAccess.Adapter
{
    /// <summary>
    /// Hồ sơ bệnh án (y học cổ truyền): đăng nhập, quyền, các phần của bệnh án.
    /// Mỗi bệnh án là một dòng của current.hsba theo mabn, maba, makb, mahsba.
    /// </summary>
    public class AdapterHSBA : PgFunctions
    {
        /// <summary>
        /// Supplies the table names spliced into the SQL text; tbl_hsba below is the only table
        /// named directly in this class.
        /// </summary>
        private clsTableName oTableName = new clsTableName();
        /// <summary>
        /// Used only by CheckTaiKhoan.
        /// </summary>
        private CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();
        /// <summary>
        /// Table with one row per record (four keys); getBenhAn reads it, LuuBenhAn writes it, and
        /// the check methods test for rows in it.
        /// </summary>
        private string tbl_hsba = "current.hsba";

        /// <summary>
        /// Every query here runs on this one shared connection. ExecuteScalar, ExecuteNonQuery and
        /// BeginTransaction need it already open.
        /// </summary>
        public AdapterHSBA()
        {
            bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// pNameValue alternates parameter name and value, so its length must be even: "mabn", x,
        /// "maba", y gives two parameters. A null value is bound as an empty string, not DBNull, so
        /// a null argument matches or stores ''. AddWithValue infers each parameter type from the
        /// CLR value.
        /// </summary>
        private NpgsqlCommand Command(string pSQL, params object[] pNameValue)
        {
            NpgsqlCommand cmd = new NpgsqlCommand(pSQL, bsConn);
            for (int i = 0; i < pNameValue.Length; i += 2)
                cmd.Parameters.AddWithValue((string)pNameValue[i], pNameValue[i + 1] ?? "");
            return cmd;
        }

        /// <summary>
        /// Returns the first column of the first row. It gives null when the query yields no row
        /// and DBNull when that cell is null. The command is disposed after it runs.
        /// </summary>
        private object Scalar(string pSQL, params object[] pNameValue)
        {
            using (NpgsqlCommand cmd = Command(pSQL, pNameValue))
                return cmd.ExecuteScalar();
        }

        /// <summary>
        /// NpgsqlDataAdapter.Fill opens and closes the connection itself if it finds it closed, so
        /// Table works even when Scalar would not.
        /// </summary>
        private DataTable Table(string pSQL, params object[] pNameValue)
        {
            DataTable dt = new DataTable();
            using (NpgsqlCommand cmd = Command(pSQL, pNameValue))
                new NpgsqlDataAdapter(cmd).Fill(dt);
            return dt;
        }

        /// <summary>
        /// Copies only the first row into a column-name to value map. With no rows it returns an
        /// empty Hashtable, so callers must allow for missing keys. Null cells come back as
        /// DBNull.Value.
        /// </summary>
        private Hashtable Row(string pSQL, params object[] pNameValue)
        {
            DataTable dt = Table(pSQL, pNameValue);
            Hashtable ht = new Hashtable();
            if (dt.Rows.Count > 0)
                foreach (DataColumn col in dt.Columns) ht.Add(col.ColumnName, dt.Rows[0][col]);
            return ht;
        }

        /// <summary>
        /// Filter on the three keys of a stay; callers prefix it with " where" and must bind mabn,
        /// maba and makb.
        /// </summary>
        private const string strWhereBN = " mabn = :mabn and maba = :maba and makb = :makb ";

        #region Đăng nhập, quyền
        /// <returns>1: tài khoản, mật khẩu đúng và đang dùng; 0: không</returns>
        public int CheckTaiKhoan(string pTaiKhoan, string pMatKhau)
        {
            // Delegates to CheckLoginAdapter and maps its bool to 1 or 0.
            return oCheckLogIn.CheckTaiKhoan(pTaiKhoan, pMatKhau) ? 1 : 0;
        }

        /// <returns>mã nhân viên của tài khoản đúng mật khẩu, "" nếu sai</returns>
        public string checkUser(string pUsername, string pPassword)
        {
            // The account name matches ignoring case and the password must match exactly; only
            // rows with trangthai '1' count. No matching row gives null and so ""; a null manv
            // gives DBNull, whose ToString is also "".
            object manv = Scalar("select manv from " + oTableName.tbl_dmnhanvien
                + " where upper(taikhoan) = upper(:taikhoan) and matkhau = :matkhau and trangthai = '1'",
                "taikhoan", pUsername, "matkhau", pPassword);
            return manv == null ? "" : manv.ToString();
        }

        /// <returns>true: bệnh án của bệnh nhân do chính tài khoản này nhập</returns>
        public bool checkUSER(string pMaBN, string pMaBA, string pMaKB, string pTaiKhoan)
        {
            // exists() always returns one boolean row, so Convert.ToBoolean never sees null. It
            // checks hsba rows of the stay for any mahsba. Because LuuBenhAn overwrites taikhoan
            // on every save, this matches the account that saved a row last.
            return Convert.ToBoolean(Scalar("select exists(select * from " + tbl_hsba + " where" + strWhereBN + " and upper(taikhoan) = upper(:taikhoan))",
                "mabn", pMaBN, "maba", pMaBA, "makb", pMaKB, "taikhoan", pTaiKhoan));
        }

        /// <returns>true: bệnh nhân đã được nhập bệnh án</returns>
        public bool checkNhapBenhAn(string pMaBN, string pMaBA, string pMaKB, string pTaiKhoan)
        {
            // True as soon as any hsba row exists for the three keys, whatever its mahsba or
            // account.
            return Convert.ToBoolean(Scalar("select exists(select * from " + tbl_hsba + " where" + strWhereBN + ")",
                "mabn", pMaBN, "maba", pMaBA, "makb", pMaKB));
        }

        /// <returns>1: tài khoản được khám bệnh; 0: không</returns>
        public int CheckDuocKham(string pTaiKhoan)
        {
            // coalesce makes a null duockham count as not allowed; the account match ignores case.
            return Convert.ToBoolean(Scalar("select exists(select * from " + oTableName.tbl_dmnhanvien
                + " where upper(taikhoan) = upper(:taikhoan) and coalesce(duockham,'') = '1')", "taikhoan", pTaiKhoan)) ? 1 : 0;
        }
        #endregion

        #region Thông tin bệnh nhân
        public Hashtable getPhanChung(string pMaBN, string pMaBA, string pMaKB)
        {
            // Passes straight through to TomTatBAAdaper.getThongTinDieuTri and returns its
            // Hashtable unchanged.
            return new TomTatBAAdaper().getThongTinDieuTri(pMaBN, pMaBA, pMaKB);
        }

        /* chẩn đoán của lần điều trị đầu tiên */
        public Hashtable getChanDoanDauTien(string pMaBN, string pMaBA, string pMaKB)
        {
            // Sorting by ngaygio and keeping one row gives the earliest treatment entry; a stay
            // with no entries gives an empty Hashtable.
            return Row("select maicd, kqcdoan, ngaygio from " + oTableName.tbl_c_qtdieutri + " where" + strWhereBN + " order by ngaygio limit 1",
                "mabn", pMaBN, "maba", pMaBA, "makb", pMaKB);
        }

        /* ngày vào, ngày ra, số ngày điều trị, kết quả điều trị */
        public Hashtable getThongTinTongKet(string pMaBN, string pMaBA, string pMaKB)
        {
            // ngaydt counts both ends of the stay. Admission and discharge on the same day gives
            // 1, and a stay from the 3rd to the 5th gives 5 - 3 + 1 = 3. While ngayrv is null, the
            // count runs to CURRENT_DATE. The left join keeps the row when makq is not in the
            // result catalog, leaving tenkq null.
            return Row("select nt.ngayvv, nt.ngayrv, "
                + " CASE WHEN nt.ngayrv is null THEN (CURRENT_DATE - nt.ngayvv ::date) + 1 ELSE (nt.ngayrv :: date - nt.ngayvv ::date) + 1 END as ngaydt, "
                + " nt.makq, kq.tenkq from " + oTableName.tbl_c_bnnoitru + " nt "
                + " left join " + oTableName.tbl_dmketqua + " kq on nt.makq = kq.makq "
                + " where nt.mabn = :mabn and nt.maba = :maba and nt.makb = :makb",
                "mabn", pMaBN, "maba", pMaBA, "makb", pMaKB);
        }

        /// <summary>
        /// The left join keeps the transfer row even when mabv is not in the hospital list, and a
        /// null noigioithieu reads back as 0. If several transfer rows exist, Row keeps only the
        /// first.
        /// </summary>
        public Hashtable getThongTinCV(string pMaBN, string pMaBA, string pMaKB)
        {
            return Row("select cv.mabv, bv.tenbv, COALESCE(cv.noigioithieu,0) as noigioithieu from " + oTableName.tbl_c_chuyenvien + " cv "
                + " left join " + oTableName.tbl_dmbenhvien + " bv on cv.mabv = bv.mabv "
                + " where cv.mabn = :mabn and cv.maba = :maba and cv.makb = :makb",
                "mabn", pMaBN, "maba", pMaBA, "makb", pMaKB);
        }

        public DataTable getChuyenKhoa(string pMaBN, string pMaBA, string pMaKB)
        {
            // Only the three stay keys are passed; the other constructor arguments are empty
            // strings.
            return new ChuyenKhoaAdapter("", pMaBN, pMaBA, pMaKB, "", "", "").GetDSChuyenKhoa();
        }

        /* số ngày từ pNgayBD đến pNgayKT, tính cả hai đầu */
        public Object TinhNgay(DateTime pNgayBD, DateTime pNgayKT)
        {
            // Both values are cast to date, so times of day are ignored. The +1 counts both ends:
            // equal dates give 1, and a start one day after the end gives 0.
            return Scalar("select (:ngaykt ::date - :ngaybd ::date) + 1", "ngaybd", pNgayBD, "ngaykt", pNgayKT);
        }
        #endregion

        #region Danh mục
        /* nơi giới thiệu, theo mẫu bệnh án */
        public DataTable getNoiGioiThieu()
        {
            // Fixed list built in SQL rather than read from a table; ORDER BY id keeps 1, 2, 3
            // whatever order UNION produces.
            return GetTable(" SELECT 1 as id, 'Cơ quan y tế' as name UNION SELECT 2 as id, 'Tự đến' as name UNION SELECT 3 as id, 'Khác' as name ORDER BY id ");
        }

        /* trực tiếp vào, theo mẫu bệnh án */
        public DataTable getTrucTiepVao()
        {
            // Same fixed three-row pattern as getNoiGioiThieu, ordered by id.
            return GetTable(" SELECT 1 as id, 'Cấp cứu' as name UNION SELECT 2 as id, 'KKB' as name UNION SELECT 3 as id, 'Khoa điều trị' as name ORDER BY id ");
        }

        public DataTable getXuTriRaVien()
        {
            return GetTable("select maxt, tenxt from " + oTableName.tbl_dmxutri + " order by maxt");
        }

        public DataTable getKQDieuTri()
        {
            return GetTable("select makq, tenkq from " + oTableName.tbl_dmketqua + " order by makq");
        }

        public DataTable getChuyenVien()
        {
            return GetTable("select mabv, tenbv from " + oTableName.tbl_dmbenhvien + " order by mabv");
        }

        /* cột cong của xử trí ra viện */
        public int getThongTinXTRV(string pMaXT)
        {
            // Prefixing "0" handles every result. A missing row (null) or a DBNull cong becomes
            // "0" and so 0. A stored 1 becomes "01", which parses to 1.
            return Convert.ToInt32("0" + Scalar("select cong from " + oTableName.tbl_dmxutri + " where maxt = :maxt", "maxt", pMaXT));
        }

        /* cột cong của kết quả điều trị */
        public int getThongTinKQDT(string pMaXT, string pMaKQ)
        {
            // Same "0"-prefix conversion as getThongTinXTRV, looked up by makq in the result
            // catalog.
            return Convert.ToInt32("0" + Scalar("select cong from " + oTableName.tbl_dmketqua + " where makq = :makq", "makq", pMaKQ));
        }
        #endregion

        #region Các phần của bệnh án
        /* thêm dòng bệnh án nếu chưa có, rồi ghi các cột của một phần */
        private void LuuBenhAn(string pMaBN, string pMaBA, string pMaKB, string pMaHSBA, string pTaiKhoan, string[] pFields, object[] pValues)
        {
            // taikhoan is always in the SET list, so saving any section records the caller as that
            // row's account.
            string strCols = "mabn, maba, makb, mahsba, taikhoan", strVals = ":mabn, :maba, :makb, :mahsba, :taikhoan", strSet = "taikhoan = excluded.taikhoan";
            // Ten slots hold the five key pairs, then two slots per field. For example,
            // InsertTongKet's 11 fields give 10 + 22 = 32 entries.
            object[] aNameValue = new object[10 + 2 * pFields.Length];
            object[] aKey = { "mabn", pMaBN, "maba", pMaBA, "makb", pMaKB, "mahsba", pMaHSBA, "taikhoan", pTaiKhoan };
            aKey.CopyTo(aNameValue, 0);
            // Each field name goes into the SQL text as a column and also serves as a parameter
            // name. pFields and pValues must line up by index, and pValues must be at least as
            // long as pFields.
            for (int i = 0; i < pFields.Length; i++)
            {
                strCols += ", " + pFields[i];
                strVals += ", :" + pFields[i];
                strSet += ", " + pFields[i] + " = excluded." + pFields[i];
                aNameValue[10 + 2 * i] = pFields[i];
                aNameValue[11 + 2 * i] = pValues[i];
            }
            // Inserts the row if absent, otherwise updates only taikhoan and the listed columns,
            // so columns from other sections keep their stored values. PostgreSQL's ON CONFLICT
            // with this column list needs a unique index or constraint on (mabn, maba, makb,
            // mahsba).
            using (NpgsqlCommand cmd = Command("insert into " + tbl_hsba + " (" + strCols + ") values (" + strVals + ") "
                + " on conflict (mabn, maba, makb, mahsba) do update set " + strSet, aNameValue))
                cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// The field names and values below pair up by position. Reordering one list without the
        /// other stores values in the wrong columns.
        /// </summary>
        public void InsertChung(string pMaBN, string pMaBA, string pMaKB, string pMaHSBA, int pTrucTiepVao,
            int pNoiGioiThieu, int pLanThu, string pBenhDanh, string pBatCuong, string pBieu, string pTangPhu,
            string pKinhMach, string pDinhViBenh, string pNguyenNhan, string pTaiKhoan)
        {
            LuuBenhAn(pMaBN, pMaBA, pMaKB, pMaHSBA, pTaiKhoan,
                new string[] { "tructiepvao", "noigioithieu", "lanthu", "benhdanh", "batcuong", "bieu", "tangphu", "kinhmach", "dinhvibenh", "nguyennhan" },
                new object[] { pTrucTiepVao, pNoiGioiThieu, pLanThu, pBenhDanh, pBatCuong, pBieu, pTangPhu, pKinhMach, pDinhViBenh, pNguyenNhan });
        }

        /// <summary>
        /// Saves the modern-medicine section as text columns; positions in the two lists must stay
        /// matched.
        /// </summary>
        public void InsertYHHD(string pMaBN, string pMaBA, string pMaKB, string pMaHSBA, string pBenhSu, string pTSBanThan,
            string pTSGiaDinh, string pDDBenhTat, string pToanThan, string pTuanHoan, string pHoHap, string pTieuHoa, string pTietNieu, string pThanKinh,
            string pCoXuongKhop, string pTMH, string pRMH, string pBenhLyKhac, string pMoTaBenhLy,
            string pCLS, string pTomTatBenhAn, string pPhanBiet, string pTaiKhoan)
        {
            LuuBenhAn(pMaBN, pMaBA, pMaKB, pMaHSBA, pTaiKhoan,
                new string[] { "benhsu", "tsbanthan", "tsgiadinh", "ddbenhtat", "toanthan", "tuanhoan", "hohap", "tieuhoa", "tietnieu", "thankinh",
                    "coxuongkhop", "tmh", "rmh", "benhlykhac", "motabenhly", "cls", "tomtatbenhan", "phanbiet" },
                new object[] { pBenhSu, pTSBanThan, pTSGiaDinh, pDDBenhTat, pToanThan, pTuanHoan, pHoHap, pTieuHoa, pTietNieu, pThanKinh,
                    pCoXuongKhop, pTMH, pRMH, pBenhLyKhac, pMoTaBenhLy, pCLS, pTomTatBenhAn, pPhanBiet });
        }

        /// <summary>
        /// Mixes text and int columns. Ints are bound as integers through AddWithValue, so those
        /// columns must accept integer values.
        /// </summary>
        public void InsertVongChan(string pMaBN, string pMaBA, string pMaKB, string pMaHSBA,
            string pHinhThai, string pThan, string pSac, string pTrach, string pChatluoi, string pSacluoi,
            string pReuluoi, string pMotavongchan, string pTiengnoi, string pHoitho, string pHo, string pCo, string pKhong, string pHolientuc,
            int pCoMui, string pMui, int pChatThai, string pBl_chatthai, string pMotavanchan, int pCoHo, int pKhongHo,
            int pO, int pNac, string pTaiKhoan)
        {
            LuuBenhAn(pMaBN, pMaBA, pMaKB, pMaHSBA, pTaiKhoan,
                new string[] { "hinhthai", "than", "sac", "trach", "chatluoi", "sacluoi", "reuluoi", "motavongchan", "tiengnoi", "hoitho", "ho", "co", "khong", "holientuc",
                    "comui", "mui", "chatthai", "bl_chatthai", "motavanchan", "coho", "khongho", "o", "nac" },
                new object[] { pHinhThai, pThan, pSac, pTrach, pChatluoi, pSacluoi, pReuluoi, pMotavongchan, pTiengnoi, pHoitho, pHo, pCo, pKhong, pHolientuc,
                    pCoMui, pMui, pChatThai, pBl_chatthai, pMotavanchan, pCoHo, pKhongHo, pO, pNac });
        }

        /// <summary>
        /// The parameter named Ngu fills the ngu column. As with the other sections, name and value
        /// order must stay matched.
        /// </summary>
        public void InsertVanChan(string pMaBN, string pMaBA, string pMaKB, string pMaHSBA, string pHannhiet,
            string pBl_hannhiet, string pMohoi, string pBl_daumat, string pBl_lung, string pBl_bungnguc, string pBl_an, string pBl_uong, string pBl_tieutien, string pBl_daitien,
            string pBl_ngu, string pBl_kinhnguyet, string pBl_thongkinh, string pBl_doiha, string pBl_sinhducnam, string pBl_sinhducnu, string pMota_vanchan,
            int pCoho, int pKhongho, int pO, int pNac, int pComui, int pDaumat, int pLung, int pBung,
            int pChantay, int pAn, int pUong, int pDaitieutien, int Ngu, int pKinhnguyet, int pSinhduc, int pChatthai, int pDieukien,
            string pTaiKhoan)
        {
            LuuBenhAn(pMaBN, pMaBA, pMaKB, pMaHSBA, pTaiKhoan,
                new string[] { "hannhiet", "bl_hannhiet", "mohoi", "bl_daumat", "bl_lung", "bl_bungnguc", "bl_an", "bl_uong", "bl_tieutien", "bl_daitien",
                    "bl_ngu", "bl_kinhnguyet", "bl_thongkinh", "bl_doiha", "bl_sinhducnam", "bl_sinhducnu", "mota_vanchan",
                    "coho", "khongho", "o", "nac", "comui", "daumat", "lung", "bung", "chantay", "an", "uong", "daitieutien", "ngu", "kinhnguyet", "sinhduc", "chatthai", "dieukien" },
                new object[] { pHannhiet, pBl_hannhiet, pMohoi, pBl_daumat, pBl_lung, pBl_bungnguc, pBl_an, pBl_uong, pBl_tieutien, pBl_daitien,
                    pBl_ngu, pBl_kinhnguyet, pBl_thongkinh, pBl_doiha, pBl_sinhducnam, pBl_sinhducnu, pMota_vanchan,
                    pCoho, pKhongho, pO, pNac, pComui, pDaumat, pLung, pBung, pChantay, pAn, pUong, pDaitieutien, Ngu, pKinhnguyet, pSinhduc, pChatthai, pDieukien });
        }

        /// <summary>
        /// dtyhct and dtyhhd are bound as ints; every other field is text.
        /// </summary>
        public void InsertThietChan(string pMaBN, string pMaBA, string pMaKB, string pMaHSBA, string pxc_da, string pxc_mohoi, string pxc_coxuongkhop,
            string pxc_bung, string pmachchan, string ptongkhan_phai, string ptongkhan_trai, string pvikhantrai_thon, string pvikhantrai_quan,
            string pvikhantrai_xich, string pvikhanphai_thon, string pvikhanphai_quan, string pvikhanphai_xich, string pmota_thietchan, string ptomtat_tuchan,
            string pbienchung_luantri, string ptangphu_kinhlac, string pchandoan_nguyennhan, int pdtyhct, string pyhct_phapdieutri, string pyhct_phuongthuoc, string pyhct_phuonghuyet, string pyhct_xoabop,
            string pyhct_khac, int pdtyhhd, string pyhhd_dieutri, string pchedo_dinhduong, string pchedo_chamsoc, string ptienluong,
            string pTaiKhoan)
        {
            LuuBenhAn(pMaBN, pMaBA, pMaKB, pMaHSBA, pTaiKhoan,
                new string[] { "xc_da", "xc_mohoi", "xc_coxuongkhop", "xc_bung", "machchan", "tongkhan_phai", "tongkhan_trai", "vikhantrai_thon", "vikhantrai_quan",
                    "vikhantrai_xich", "vikhanphai_thon", "vikhanphai_quan", "vikhanphai_xich", "mota_thietchan", "tomtat_tuchan",
                    "bienchung_luantri", "tangphu_kinhlac", "chandoan_nguyennhan", "dtyhct", "yhct_phapdieutri", "yhct_phuongthuoc", "yhct_phuonghuyet", "yhct_xoabop",
                    "yhct_khac", "dtyhhd", "yhhd_dieutri", "chedo_dinhduong", "chedo_chamsoc", "tienluong" },
                new object[] { pxc_da, pxc_mohoi, pxc_coxuongkhop, pxc_bung, pmachchan, ptongkhan_phai, ptongkhan_trai, pvikhantrai_thon, pvikhantrai_quan,
                    pvikhantrai_xich, pvikhanphai_thon, pvikhanphai_quan, pvikhanphai_xich, pmota_thietchan, ptomtat_tuchan,
                    pbienchung_luantri, ptangphu_kinhlac, pchandoan_nguyennhan, pdtyhct, pyhct_phapdieutri, pyhct_phuongthuoc, pyhct_phuonghuyet, pyhct_xoabop,
                    pyhct_khac, pdtyhhd, pyhhd_dieutri, pchedo_dinhduong, pchedo_chamsoc, ptienluong });
        }

        /// <summary>
        /// The num* counts are bound as ints; the remaining fields are text.
        /// </summary>
        public void InsertTongKet(string pMaBN, string pMaBA, string pMaKB, string pMaHSBA, string pdienbiencls, string ptomtatkq,
            string ptinhtrang, string phuongdt, int pnumxquang, int pnumctscanner, int pnumsieuam, int pnumxetnghiem, int pnumkhac,
            string pppdieutri_yhhd, string pppdieutri_yhct, string pTaiKhoan)
        {
            LuuBenhAn(pMaBN, pMaBA, pMaKB, pMaHSBA, pTaiKhoan,
                new string[] { "dienbiencls", "tomtatkq", "tinhtrang", "huongdt", "numxquang", "numctscanner", "numsieuam", "numxetnghiem", "numkhac",
                    "ppdieutri_yhhd", "ppdieutri_yhct" },
                new object[] { pdienbiencls, ptomtatkq, ptinhtrang, phuongdt, pnumxquang, pnumctscanner, pnumsieuam, pnumxetnghiem, pnumkhac,
                    pppdieutri_yhhd, pppdieutri_yhct });
        }

        /// <summary>
        /// Reads the whole row for all four keys. An unsaved record gives an empty Hashtable, and
        /// columns never saved come back as DBNull.Value.
        /// </summary>
        public Hashtable getBenhAn(string pMaBN, string pMaBA, string pMaKB, string pMaHSBA)
        {
            return Row("select * from " + tbl_hsba + " where" + strWhereBN + " and mahsba = :mahsba",
                "mabn", pMaBN, "maba", pMaBA, "makb", pMaKB, "mahsba", pMaHSBA);
        }
        #endregion

        #region Tờ điều trị
        public DataTable getQTDieuTri(string pMaBN, string pMaBA)
        {
            // Filters on mabn and maba only, so entries from every makb of the record are
            // returned, earliest first.
            return Table("select * from " + oTableName.tbl_c_qtdieutri + " where mabn = :mabn and maba = :maba order by ngaygio",
                "mabn", pMaBN, "maba", pMaBA);
        }

        /* thuốc của một lần điều trị (diễn biến) trong ngày */
        public DataTable getThuoc(string pMaBN, string pMaBA, DateTime pNgay, string pIDDienBien)
        {
            // pMaBA is compared with the voucher's makh column, and lines are joined on sohd, makh
            // and mabn. Rows flagged xoa in either table are left out, with a null xoa counting as
            // 0. Casting both sides to date keeps time of day out of the match.
            return Table("select ct.sohd, ct.ngayhd, ps.mahh, t.tenhh, t.dvt, ps.soluong, ps.cachuong "
                + " from " + oTableName.tbl_c_chungtu + " ct "
                + " inner join " + oTableName.tbl_c_pshdxn + " ps on ct.sohd = ps.sohd and ct.makh = ps.makh and ct.mabn = ps.mabn "
                + " left join " + oTableName.tbl_dmthuoc + " t on ps.mahh = t.mahh "
                + " where ct.mabn = :mabn and ct.makh = :maba and ct.iddienbien = :iddienbien and ct.ngayhd ::date = :ngay ::date "
                + "   and coalesce(ct.xoa,0) = 0 and coalesce(ps.xoa,0) = 0 order by ct.sohd, ps.stt",
                "mabn", pMaBN, "maba", pMaBA, "iddienbien", pIDDienBien, "ngay", pNgay);
        }

        /* cận lâm sàng chỉ định trong một lần điều trị (diễn biến) trong ngày */
        public DataTable getCLS(string pMaBN, string pMaBA, DateTime pNgay, string pIDDienBien)
        {
            // Same day and iddienbien filter as getThuoc. A macls missing from the catalog still
            // appears, with a null tencls.
            return Table("select ls.macls, cls.tencls, ls.ngaykcb from " + oTableName.tbl_c_chidinhcls + " ls "
                + " left join " + oTableName.tbl_dmcls + " cls on ls.macls = cls.macls "
                + " where ls.mabn = :mabn and ls.maba = :maba and ls.iddienbien = :iddienbien and ls.ngaykcb ::date = :ngay ::date "
                + "   and coalesce(ls.xoa,0) = 0 order by ls.macls",
                "mabn", pMaBN, "maba", pMaBA, "iddienbien", pIDDienBien, "ngay", pNgay);
        }

        /* tờ điều trị để in: các lần điều trị với tên bác sĩ và khoa */
        public DataTable getInToDieuTri(string pMaBN, string pMaBA)
        {
            // The doctor's name is holot and ten joined by a space; under PostgreSQL's ||, a null
            // in either part makes hotenbs null.
            return Table("select qt.*, nv.holot || ' ' || nv.ten as hotenbs, dv.tendv from " + oTableName.tbl_c_qtdieutri + " qt "
                + " left join " + oTableName.tbl_dmnhanvien + " nv on qt.manv = nv.manv "
                + " left join " + oTableName.tbl_dmdonvi + " dv on qt.madv = dv.madv "
                + " where qt.mabn = :mabn and qt.maba = :maba order by qt.ngaygio",
                "mabn", pMaBN, "maba", pMaBA);
        }
        #endregion

        /* ghi tham số tiền thu và lương tối thiểu, có nhật ký */
        public void updateTienThu(double pTienThu, double pLuongTT, string pTaiKhoan, string pTenMay)
        {
            // Starts on the shared connection, which must be open with no transaction already in
            // progress.
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                // Each pair is (tents name, value), and the value is written as text through
                // ToString. A tents with no matching row updates nothing and raises no error.
                foreach (object[] ts in new object[][] { new object[] { "tienthu", pTienThu }, new object[] { "luongtt", pLuongTT } })
                    using (NpgsqlCommand cmd = Command("update " + oTableName.tbl_system + " set giatri = :giatri where upper(tents) = upper(:tents)",
                        "giatri", ts[1].ToString(), "tents", ts[0]))
                    {
                        // Attaching the transaction keeps both updates inside it, so Rollback
                        // undoes them.
                        cmd.Transaction = trans;
                        cmd.ExecuteNonQuery();
                    }
                // The log entry joins the same transaction, so it commits or rolls back together
                // with the two updates.
                ClsOtherMethods.GhiNhatKy(pTaiKhoan, pTenMay, "Sửa tham số", "", "HSBA", "tienthu = " + pTienThu + ", luongtt = " + pLuongTT, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                // A failure in either update, the log or Commit undoes the whole transaction and
                // is rethrown to the caller.
                trans.Rollback();
                throw ex;
            }
        }
    }
}
