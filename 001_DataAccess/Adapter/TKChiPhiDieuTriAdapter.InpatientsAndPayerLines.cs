/*
 * Builds SQL text in PostgreSQL syntax that reads an inpatient's admission record, a department's
 * inpatient list, a child record linked to a mother, and per-item lines of goods issued to and
 * returned by an inpatient, then runs it through the inherited GetOneRow and GetTable helpers. The
 * constructor captures the period and department values and builds an exclusion clause once; after
 * that, the methods can be called in any order. Each inpatient query first asks CheckKetChuyen
 * about strThang to choose between the c-prefixed and s-prefixed table names from clsTableName.
 * Every caller-supplied text value passes through QuoteSqlText before it is placed inside a quoted
 * SQL literal.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using LibraryApp;

namespace DataAccess.Adapter
{
    #region DA_Hoa_ChiPhiDieuTri
    public partial class TKChiPhiDieuTriAdapter : PgFunctions
    {
        /// <summary>
        /// Filled only by the constructor. In the methods shown, only strThang (passed to
        /// CheckKetChuyen to choose tables) and strMaKhoa (the department filter in GetDsBNNoiTru)
        /// are used in queries; the other values are only stored.
        /// </summary>
        private string strThang = "", strNam = "", strMaKhoa = "", strMaPhong = "", strTenMay = "", strTaiKhoan = "";
        /// <summary>
        /// A second month and year from the constructor, stored alongside strThang and strNam; no
        /// query in these methods reads them.
        /// </summary>
        private string lThang02 = "", lNam02 = "";
        /// <summary>
        /// The constructor reads this once to decide whether to build the kyhieu exclusion.
        /// Changing it after construction does not rebuild strDKToaMoHD or strDKToaMoCT.
        /// </summary>
        private int iTinhToaMo = 0;
        /// <summary>
        /// A SQL fragment that begins with " AND " and is appended directly to a WHERE clause.
        /// Because it names the alias ct, any query that appends it must give its detail table the
        /// alias ct.
        /// </summary>
        private string strDKToaMoHD = "";
        private string strDKToaMoCT = "";
        /// <summary>
        /// Supplies every table name used here. Some names are chosen per call through the c/s
        /// selection; the catalog tables (patients, occupations, hospitals, results, goods, payer
        /// types) come from fixed properties.
        /// </summary>
        private clsTableName oTableName = new clsTableName();
        /// <summary>
        /// Only CheckKetChuyen(strThang) is used. It returns a bool that chooses which set of
        /// period tables a query reads.
        /// </summary>
        private CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();

        /// <summary>
        /// Stores the caller's period, department, room, account and machine values for later
        /// queries, and builds the kyhieu filter once. Nothing here touches the database.
        /// </summary>
        public TKChiPhiDieuTriAdapter(string pThang, string pNam, string pThang02, string pNam02, string pMaKhoa,
                                        string pMaPhong, string pTaiKhoan, string pTenMay)
        {
            // Stores the shared ClsConnection.conn in the inherited bsConn field before any method
            // of this object runs a query.
            bsConn = ClsConnection.conn;
            strThang = pThang;
            strNam = pNam;
            strTenMay = pTenMay;
            strMaKhoa = pMaKhoa;
            strMaPhong = pMaPhong;
            strTaiKhoan = pTaiKhoan;
            lThang02 = pThang02;
            lNam02 = pNam02;
            // When iTinhToaMo is 1, both fragments stay empty, so detail rows are not filtered on
            // kyhieu. For any other value, rows whose kyhieu is 'TMO' are dropped; coalesce makes
            // a NULL kyhieu compare as '' so those rows are kept.
            if (iTinhToaMo == 1)
            {
                strDKToaMoHD = "";
                strDKToaMoCT = "";
            }
            else
            {
                strDKToaMoHD = " AND coalesce(ct.kyhieu,'') != 'TMO' ";
                strDKToaMoCT = " AND coalesce(ct.kyhieu,'') != 'TMO' ";
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal. For example,
        /// O'Hara becomes O''Hara, which the database reads back as O'Hara. A null value becomes an
        /// empty string, so the filter compares against '' rather than producing the text "null".
        /// </summary>
        private static string QuoteSqlText(string pValue)
        {
            return pValue == null ? "" : pValue.Replace("'", "''");
        }

        #region Thong Tin Tre Con
        /// <summary>
        /// Returns the single current.ttcon row that matches all three mother keys, using
        /// GetOneRow. All three keys must match; a blank argument is compared as '' and is not
        /// treated as "any value".
        /// </summary>
        public Hashtable GetTTCon(string pMaBNMe, string pMaBaMe, string pMaKBMe)
        {
            string sSQL = "";
            sSQL = " SELECT *" +
                   " FROM current.ttcon ttc" +
                   " WHERE ttc.mabnme = '" + QuoteSqlText(pMaBNMe) + "'" +
                   "       AND ttc.mabame = '" + QuoteSqlText(pMaBaMe) + "'" +
                   "       AND ttc.makbme = '" + QuoteSqlText(pMaKBMe) + "'";

            Hashtable hsTTCon = GetOneRow(sSQL);
            return hsTTCon;
        }
        #endregion

        #region Nhap Thi Them
        /// <summary>
        /// Returns one admission row (namvien = 1) matched on patient, visit and record codes.
        /// Patient, registration, occupation, hospital, result, discharge-disposition and gender
        /// details are attached by LEFT JOINs, so a missing catalog entry gives NULL columns and
        /// never drops the row.
        /// </summary>
        public Hashtable GetBNNoiTru(string pMaBN, string pMaKB, string pMaBA)
        {
            string sSQL, sTableNTru, sTablePS, sTableCP;
            // If CheckKetChuyen(strThang) returns false, the inpatient, registration and
            // room-transfer names come from the tbl_c_ set; otherwise they come from the tbl_s_
            // set. The same decision is repeated in each inpatient query.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                sTableNTru = oTableName.tbl_c_bnnoitru;
                sTablePS = oTableName.tbl_c_psdangky;
                sTableCP = oTableName.tbl_c_chuyenphong;
            }
            else
            {
                sTableNTru = oTableName.tbl_s_bnnoitru;
                sTablePS = oTableName.tbl_s_psdangky;
                sTableCP = oTableName.tbl_s_chuyenphong;
            }
            string sTableBN = oTableName.tbl_dmbenhnhan;
            string sTableDM = oTableName.tbl_dmnghe;
            string sTableBV = oTableName.tbl_dmbenhvien;
            string sTableKQ = oTableName.tbl_dmketqua;
            string sTableTT = oTableName.tbl_dmttdt;
            string sTableXT = oTableName.tbl_dmxutri;

            // songay counts calendar days from the admission date to the discharge date, or to
            // today while ngayrv is NULL, with a minimum of 1. For example, admission and
            // discharge on the same day give 0, which becomes 1, while dates three days apart give
            // 3. diachi uses noict when it is not empty; a NULL noict makes the comparison NULL,
            // so the address falls back to bn.diachi. maql is the third character of mathe. ravien
            // becomes a boolean (true when the value is greater than 0), and ttravien keeps the
            // raw value. dvttuoi maps codes 1 to 3 to a label and gives NULL for any other code.
            sSQL = " SELECT nt.mabn, nt.makb, nt.maba, bn.holot, bn.ten, bn.ngaysinh, bn.dienthoai as dienthoaibn, " +
                   "  bn.cmnd, bn.giayks, bn.noict, ng.tennghe, " +
                   "  CASE WHEN bn.noict !='' THEN bn.noict ELSE bn.diachi END AS diachi," +
                   "nt.ngayvv, " +
                   "  CASE WHEN nt.ngayrv is null THEN LOCALTIMESTAMP ELSE nt.ngayrv END as ngayrv, " +
                   "  CASE WHEN nt.ngaytachthe is null THEN null ELSE nt.ngaytachthe END as ngaytachthe, " +
                   "  CASE WHEN case when nt.ngayrv is null then LOCALTIMESTAMP::date else nt.ngayrv::date end - nt.ngayvv::date > 0 THEN " +
                   "  case when nt.ngayrv is null then LOCALTIMESTAMP::date else nt.ngayrv::date end - nt.ngayvv::date ELSE 1 END as songay, " +
                   "  nt.lydovv, " +
                   "  dk.loaiqh, dk.hotenqh, dk.dienthoaiqh, dk.diachiqh, " +
                   "  CASE WHEN nt.ravien > 0 THEN true ELSE false END as ravien, nt.ravien as ttravien, " +
                   "  nt.makq, kq.tenkq, xt.tenxt as tinhtrangdt, coalesce(nt.tuyen,0) as tuyen, " +
                   "  dk.tuoi,CASE WHEN dk.dvttuoi = 1 THEN ''" +
                   "               WHEN dk.dvttuoi = 2 THEN 'Tháng'" +
                   "               WHEN dk.dvttuoi = 3 THEN 'Ngày'" +
                   "          END as dvttuoi ," +
                   "  gt.gioitinh as gioitinh, " +
                   "  nt.noigt,nt.madt, nt.mathe, nt.ngaybd, nt.ngaykt, nt.mabvdk, bv.tenbv, " +
                   "  nt.maphong, nt.sogiuong, nt.huyetap, coalesce(nt.mach,0) as mach, " +
                   "  nt.maicd, nt.kqcdoan, nt.maicdp, nt.kqcdoanp, nt.manv, nt.manoicap, nt.macc, nt.themoi, nt.luongtt, nt.tienthu, coalesce(nt.ptthu, 0) as ptthu, " +
                   " coalesce(nt.tinhtrangvv,'0') as tinhtrangvv, nt.tienhotro, coalesce(nt.namsinh,0) as namsinh, coalesce(nt.ptngansach,0) as ptngansach,coalesce(nt.tuyenbv,0) as tuyenbv, coalesce(nt.cv2384,0) as cv2384, nt.mayhct, nt.tenyhct, " +
                   "  substring(nt.mathe,3,1) as maql, coalesce(nt.mienchitra,0) as mienchitra " +
                   " FROM " + sTableNTru + " nt" +
                   "  LEFT JOIN " + sTableBN + " bn on nt.mabn = bn.mabn" +
                   "  LEFT JOIN " + sTablePS + " dk on nt.mabn = dk.mabn and nt.makb = dk.makb" +
                   "  LEFT JOIN " + sTableDM + " ng on bn.manghe = ng.manghe" +
                   "  LEFT JOIN " + sTableBV + " bv on nt.mabvdk = bv.mabv" +
                   "  LEFT JOIN " + sTableKQ + " kq on nt.makq = kq.makq" +
                   "  LEFT JOIN " + sTableXT + " xt on nt.mattdt = xt.maxt" +
                   "  LEFT JOIN current.dmgioitinh gt on bn.gioitinh = gt.id" +
                   "  WHERE nt.namvien = 1" +
                   "       AND nt.mabn = '" + QuoteSqlText(pMaBN) + "'" +
                   "       AND nt.makb = '" + QuoteSqlText(pMaKB) + "'" +
                   "       AND nt.maba = '" + QuoteSqlText(pMaBA) + "'";
            // GetOneRow turns the single expected row into a Hashtable. The three keys and namvien
            // = 1 are what narrow the result to that one admission.
            Hashtable ht = GetOneRow(sSQL);
            return ht;
        }
        /// <summary>
        /// Lists admissions in the department held by strMaKhoa whose namvien is 1 and whose
        /// registration tiepnhan is NULL or empty. The result comes back as a DataTable for list
        /// display.
        /// </summary>
        public DataTable GetDsBNNoiTru()
        {
            string sSQL, sTableNTru, sTablePS, sTableCP;
            // Uses the same c/s table choice as GetBNNoiTru, driven by the month given to the
            // constructor.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                sTableNTru = oTableName.tbl_c_bnnoitru;
                sTablePS = oTableName.tbl_c_psdangky;
                sTableCP = oTableName.tbl_c_chuyenphong;
            }
            else
            {
                sTableNTru = oTableName.tbl_s_bnnoitru;
                sTablePS = oTableName.tbl_s_psdangky;
                sTableCP = oTableName.tbl_s_chuyenphong;
            }
            string sTableBN = oTableName.tbl_dmbenhnhan;
            string sTableDM = oTableName.tbl_dmnghe;
            string sTableBV = oTableName.tbl_dmbenhvien;
            string sTableKQ = oTableName.tbl_dmketqua;
            string sTableTT = oTableName.tbl_dmttdt;

            // Unlike GetBNNoiTru, songay subtracts nt.ngayrv directly. While the patient has not
            // been discharged, the difference is NULL, the > 0 test fails, and songay is 1.
            // Registration rows are joined on makb alone, and the hospital name comes from
            // dk.mabvdk rather than nt.mabvdk. gioitinh shows 'Nam' only for code 1; any other
            // code, including NULL, shows 'Nữ'. Because dk is left-joined, an admission with no
            // registration row also passes the tiepnhan test.
            sSQL = " SELECT nt.mabn, nt.makb, nt.maba, bn.holot, bn.ten, bn.ngaysinh, " +
                   "  bn.cmnd, bn.giayks, bn.noict, ng.tennghe, bn.diachi," +
                   "nt.ngayvv, " +
                   "  CASE WHEN nt.ngayrv is null THEN CURRENT_TIMESTAMP ELSE nt.ngayrv END as ngayrv, " +
                   "  CASE WHEN nt.ngayrv::date-nt.ngayvv::date > 0 THEN nt.ngayrv::date-nt.ngayvv::date ELSE 1 END as songay, " +
                   "  nt.lydovv, " +
                   "  dk.loaiqh, dk.hotenqh, dk.dienthoaiqh, dk.diachiqh, " +
                   "  CASE WHEN current.isnull(nt.ravien,0) > 0 THEN true ELSE false END as ravien, nt.ravien as ttravien, " +
                   "  nt.makq, kq.tenkq, tt.diengiai as tinhtrangdt, " +
                   "  dk.tuoi,CASE WHEN dk.dvttuoi = 1 THEN 'Năm'" +
                   "               WHEN dk.dvttuoi = 2 THEN 'Tháng'" +
                   "               WHEN dk.dvttuoi = 3 THEN 'Ngày'" +
                   "          END as dvttuoi ," +
                   "  CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END as gioitinh, " +
                   "  nt.noigt, nt.mathe, nt.ngaybd, nt.ngaykt , nt.mabvdk, bv.tenbv, " +
                   "  nt.maphong, nt.sogiuong, nt.huyetap, current.isnull(nt.mach,0) as mach, " +
                   "  nt.maicd, nt.kqcdoan, nt.maicdp, nt.kqcdoanp, nt.manv" +
                   " FROM " + sTableNTru + " nt" +
                   "  LEFT JOIN " + sTableBN + " bn on nt.mabn = bn.mabn" +
                   "  LEFT JOIN " + sTablePS + " dk on nt.makb = dk.makb" +
                   "  LEFT JOIN " + sTableDM + " ng on bn.manghe = ng.manghe" +
                   "  LEFT JOIN " + sTableBV + " bv on dk.mabvdk = bv.mabv" +
                   "  LEFT JOIN " + sTableKQ + " kq on nt.makq = kq.makq" +
                   "  LEFT JOIN " + sTableTT + " tt on nt.mattdt = tt.mattdt" +
                   "  WHERE current.isnull(nt.namvien,0) = 1" +
                   "        AND nt.madv = '" + QuoteSqlText(strMaKhoa) + "' " +
                   "        AND current.isnull(dk.tiepnhan,'') = ''";

            DataTable dt = GetTable("", sSQL);
            return dt;
        }

        /// <summary>
        /// Returns net issued lines for one record code (makh), limited to non-deleted rows with
        /// noitru = 1, each labelled with a section (phan 1 or 3) and a sub-heading (muc 4, 6 or 7)
        /// derived from the goods catalog kho code.
        /// </summary>
        public DataTable GetChungTuChiTiet(string pMaBA)
        {
            string sSQL, sTableHD;
            // Both branches take tbl_c_pshdxn, so this overload reads the same table whatever
            // CheckKetChuyen returns.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                sTableHD = oTableName.tbl_c_pshdxn;
            else
                sTableHD = oTableName.tbl_c_pshdxn;

            string sTableDM = oTableName.tbl_dmthuoc;
            string sTableDT = oTableName.tbl_dmdoituong;

            // The inner query groups by item, VAT, price, expiry, payer, card and both dates.
            // Within each group it sums rows by loaixn: 'xbb' rows add to slxuat/tienxuat, and
            // 'nkt' rows add to sltra/tientra. For example, xbb rows of 10 and 5 with an nkt row
            // of 3 give slxuat 15, sltra 3 and soluong 12. Dates become eight-digit year-month-day
            // numbers. Kho 01/04/06 map to muc 6 and kho 02/05 map to muc 4, both under phan 1.
            // Any other kho, including NULL when the catalog join finds no item, falls to phan 3
            // and muc 7. Joins compare trimmed codes, so trailing spaces do not break a match.
            sSQL = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, " +
                    "  CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN " +
                    "  1 " +
                    "  ELSE 3 " +
                    "  END " +
                    "  as phan , " +
                    "  CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN " +
                    "  'I. THUỐC, HÓA CHẤT, MÁU, DỊCH TRUYỀN :' " +
                    "  ELSE 'III. VẬT TƯ TIÊU HAO :' " +
                    "  END " +
                    "  as tenphan , " +
                    "  CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN " +
                    "  6 " +
                    "      WHEN hh.kho = '02' or hh.kho = '05' THEN 4 " +
                    "      ELSE 7 " +
                    "  END " +
                    "  as muc , " +
                    "  CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN " +
                    "  '6. Thuốc:' " +
                    "      WHEN hh.kho = '02' or hh.kho = '05' THEN '4. Dịch truyền, máu, đạm:' " +
                    "      ELSE '7. Vật tư tiêu hao:' " +
                    "  END " +
                    "  as tenmuc , " +
                    "  hh.kho, cast(9 as numeric) as bhcls, dt.bhyt as bhyt, '' as maloai, " +
                    "  hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngayhd, hd.ngaylap, " +
                    "  hd.slxuat, hd.sltra, hd.soluong, hd.tienxuat, hd.tientra, hd.thanhtien, hd.thanhtien as thanhtienbh, " +
                    " cast(0 as numeric) as chenhlech , cast(0 as numeric) as miengiam, " +
                    " cast(0 as numeric) as ptmiengiam ,cast(0 as numeric) as dichvu , " +
                    " cast(0 as numeric) as thanhtienmg " +
                    " FROM " +
                    "      (SELECT mahh,giavat, giaban as dongia, giaban as giabh, " +
                    "          handung, madt, mathe, " +
                    "          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, "
                    + " cast(to_char(ngaylap, 'yyyyMMdd') as numeric) as ngaylap, " +
                    "          sum(case when loaixn='nkt' then soluong else 0 end) as sltra, " +
                    "         sum(case when loaixn='xbb' then soluong else 0 end) as slxuat, " +
                    "         (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt' then soluong else 0 end)) as soluong, " +
                    "         sum(case when loaixn='nkt' then thanhtien else 0 end) as tientra, " +
                    "         sum(case when loaixn='xbb' then thanhtien else 0 end) as tienxuat, " +
                    "         (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' then thanhtien else 0 end)) as thanhtien " +
                    "      FROM " + sTableHD +
                    "     WHERE noitru = 1" +
                    "        AND current.isnull(xoa,0) = 0" +
                    "          AND makh = '" + QuoteSqlText(pMaBA) + "'" +
                    "      GROUP BY mahh, giavat, giaban, handung, madt, mathe,ngayhd, ngaylap) as hd" +
                    " LEFT JOIN " + sTableDM + " hh ON trim(hd.mahh)= trim(hh.mahh)" +
                    " LEFT JOIN " + sTableDT + " dt ON trim(hd.madt)= trim(dt.madt) ";

            // The insurance amount, difference and discount columns are fixed values (thanhtienbh
            // copies thanhtien, bhcls is 9, the rest are 0), so callers get the same shape as the
            // other overload but with nothing computed for them.
            DataTable dt = GetTable(sSQL);
            return dt;
        }

        /// <summary>
        /// Returns net issued lines for one patient and record code, split by payer group: pBH 0
        /// selects lines that are not covered, pBH 1 selects covered lines, and pBH 2 selects all
        /// lines. pToaCon and pMaCon narrow the lines to a child prescription, and strDKToaMoHD
        /// applies the constructor's kyhieu exclusion.
        /// </summary>
        public DataTable GetChungTuChiTiet(string pMaBN, string pMaBA, int pBH, int pToaCon, string pMaCon)
        {
            string sSQL = "";
            string sGetData = "";
            string sDKToaCon1 = "";

            // The macon test is added only for pToaCon 1. The toacon equality below is always
            // applied, so pToaCon 0 keeps rows whose toacon is 0 or NULL, while pToaCon 1 keeps
            // rows with toacon 1 and the given macon (a NULL macon compares as '').
            if (pToaCon == 1)
                sDKToaCon1 = " AND coalesce(macon, '') = '" + QuoteSqlText(pMaCon) + "'";

            string sTableHD;
            // Unlike the one-argument overload, this one switches between tbl_c_pshdxn and
            // tbl_s_pshdxn according to CheckKetChuyen(strThang).
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                sTableHD = oTableName.tbl_c_pshdxn;
            else
                sTableHD = oTableName.tbl_s_pshdxn;

            string sTableDM = oTableName.tbl_dmthuoc;
            string sTableDT = oTableName.tbl_dmdoituong;

            // All three cases share the same inner aggregation and catalog subquery; they differ
            // only in the outer WHERE clause and in how chenhlech is expressed.
            switch (pBH)
            {
                case 0:
                    // This case keeps lines where the warehouse entry's bhyt flag (bhthanhtoan) is
                    // 0, or where the payer's bhyt code is not 1, 2 or 3. SQL three-valued logic
                    // matters here. An item with no catalog match has a NULL bhthanhtoan, so it
                    // appears only if hd.bhyt is a non-NULL value outside 1 to 3. A NULL hd.bhyt
                    // makes NOT IN NULL, so that line appears only when bhthanhtoan is 0.
                    // chenhlech is dongia minus giabh: for example, 12000 and 10000 with soluong 3
                    // give chenhlech 2000 and thanhtiencl 6000.
                    sGetData = "SELECT hd.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.phan , dm.tenphan , " +
                               " dm.muc, dm.tenmuc , dm.kho, dm.bhthanhtoan, hd.bhyt, " +
                               " '' as maloai, " +
                               " hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngayhd, hd.ngaylap, hd.ngayhd as ngayhd1, hd.ngayhien, " +
                               " hd.slxuat, hd.sltra, hd.soluong, hd.tienxuat, hd.tientra, hd.thanhtien, " +
                               " coalesce(hd.tienxuatbh,0) as tienxuatbh, coalesce(hd.tientrabh, 0) as tientrabh, coalesce(hd.thanhtienbhyt,0) as thanhtienbh, " +
                               " (coalesce(hd.dongia,0) - coalesce(hd.giabh,0)) as chenhlech, " +
                               " (coalesce(hd.dongia,0) - coalesce(hd.giabh,0)) * hd.soluong as thanhtiencl, " +
                               " 0 as pttraituyen , " +
                               " 0 as miengiam, 0 as ptmiengiam ,0 as dichvu , " +
                               " 0 as thanhtienmg, " +
                               " cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh " +
                               " FROM " +
                               "      (SELECT mahh,giavat, giaban as dongia, coalesce(giabhyt,0) as giabh, (giaban - coalesce(giabhyt,0)) as chenhlech," +
                               "          handung, ct.madt, mathe, dt.bhyt, " +
                               "          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                               "           cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngaylap, " +
                               "           cast(to_char(ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, " +
                               "          sum(case when loaixn='nkt' then soluong else 0 end) as sltra, " +
                               "         sum(case when loaixn='xbb' then soluong else 0 end) as slxuat, " +
                               "         (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt' then soluong else 0 end)) as soluong, " +
                               "         sum(case when loaixn='nkt' then thanhtien else 0 end) as tientra, " +
                               "         sum(case when loaixn='xbb' then thanhtien else 0 end) as tienxuat, " +
                               "         (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' then thanhtien else 0 end)) as thanhtien, " +
                               "          sum(case when loaixn='nkt' then thanhtienbhyt else 0 end) as tientrabh, " +
                               "         sum(case when loaixn='xbb' then thanhtienbhyt else 0 end) as tienxuatbh, " +
                               "         (sum(case when loaixn='xbb' then thanhtienbhyt else 0 end) - sum(case when loaixn='nkt' then thanhtienbhyt else 0 end)) as thanhtienbhyt " +
                               "      FROM " + sTableHD + " ct" +
                               "      LEFT JOIN " + sTableDT + " dt ON ct.madt = dt.madt" +
                               "      WHERE noitru = 1" +
                               "  AND current.isnull(ct.xoa,0) = 0" +
                               "          AND mabn = '" + QuoteSqlText(pMaBN) + "'" +
                               "          AND makh = '" + QuoteSqlText(pMaBA) + "' " + strDKToaMoHD +
                               "         AND coalesce(toacon,0) = " + pToaCon + " " + sDKToaCon1 + ""+
                               "      GROUP BY mahh, giavat, giaban, giabhyt, handung, ct.madt, mathe,ngayhd, dt.bhyt) as hd " +
                               " LEFT JOIN " +
                               "      (select distinct hh.mahh, hh.tenhh, hh.tenhc, hh.dvt, kh.bhyt as bhthanhtoan, hh.kho, hh.khoql, hh.manhom, " +
                               "          CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN " +
                               "           '1' ELSE '3' " +
                               "           END " +
                               "           as phan , " +
                               "          CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN " +
                               "           'I. THUỐC, HÓA CHẤT, MÁU, DỊCH TRUYỀN :' " +
                               "           ELSE 'III. VẬT TƯ TIÊU HAO :' " +
                               "           END " +
                               "           as tenphan , " +
                               "           CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN " +
                               "           6      WHEN hh.kho = '02' or hh.kho = '05' THEN '4' " +
                               "           ELSE '7' " +
                               "           END " +
                               "           as muc , " +
                               "          CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN " +
                               "           '6. Thuốc:'     WHEN hh.kho = '02' or hh.kho = '05' THEN '4. Dịch truyền, máu, đạm:' " +
                               "           ELSE '7. Vật tư tiêu hao:' " +
                               "           END " +
                               "           as tenmuc " +
                               "      from " + sTableDM + " hh" +
                               "       left join current.dmkho kh on hh.mahh = kh.mahh " +
                               "      left join current.dmkhocp dv on dv.khocp = kh.makho " +
                               "       where dv.khoaduoc = 1 and dv.loai = 1" +
                               "      order by hh.kho, hh.khoql, hh.manhom" +
                               "      ) as dm ON hd.mahh = dm.mahh" +
                               " WHERE dm.bhthanhtoan = 0 " +
                               " OR hd.bhyt NOT IN (1, 2, 3) " +
                               " ORDER BY dm.kho, dm.khoql, dm.manhom ";
                    break;
                // Covered lines: both conditions must hold, so any line whose catalog item is
                // unmatched or whose payer code is NULL or outside 1 to 3 is left out. Together
                // with case 0, this leaves no line in both results.
                case 1:
                    // The inner query groups by the full ngayhd timestamp, so two issues of the
                    // same item on the same day at different times become two rows that share the
                    // same ngayhd and ngaylap numbers. Here ngaylap is taken from ngayhd, and
                    // ngayhien adds a dd/MM/yyyy text form for display. The dm subquery's WHERE on
                    // dv keeps only items that have a dmkho row linked to a dmkhocp row with
                    // khoaduoc = 1 and loai = 1.
                    sGetData = "SELECT hd.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.phan , dm.tenphan , " +
                               " dm.muc, dm.tenmuc , dm.kho, dm.bhthanhtoan, hd.bhyt, " +
                               " '' as maloai, " +
                               " hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngayhd, hd.ngaylap, hd.ngayhd as ngayhd1, hd.ngayhien, " +
                               " hd.slxuat, hd.sltra, hd.soluong, hd.tienxuat, hd.tientra, hd.thanhtien, " +
                               " coalesce(hd.tienxuatbh,0) as tienxuatbh, coalesce(hd.tientrabh, 0) as tientrabh, coalesce(hd.thanhtienbhyt,0) as thanhtienbh, " +
                               " (coalesce(hd.dongia,0) - coalesce(hd.giabh,0)) as chenhlech, " +
                               " (coalesce(hd.dongia,0) - coalesce(hd.giabh,0)) * hd.soluong as thanhtiencl, " +
                               " 0 as pttraituyen , " +
                               " cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam ,cast(0 as numeric) as dichvu , " +
                               " cast(0 as numeric) as thanhtienmg, " +
                               " cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh " +
                               " FROM " +
                               "      (SELECT mahh,giavat, giaban as dongia, coalesce(giabhyt,0) as giabh, (giaban - coalesce(giabhyt,0)) as chenhlech," +
                               "          handung, ct.madt, mathe, dt.bhyt, " +
                               "          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                               "           cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngaylap, " +
                               "           cast(to_char(ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, " +
                               "          sum(case when loaixn='nkt' then soluong else 0 end) as sltra, " +
                               "         sum(case when loaixn='xbb' then soluong else 0 end) as slxuat, " +
                               "         (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt' then soluong else 0 end)) as soluong, " +
                               "         sum(case when loaixn='nkt' then thanhtien else 0 end) as tientra, " +
                               "         sum(case when loaixn='xbb' then thanhtien else 0 end) as tienxuat, " +
                               "         (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' then thanhtien else 0 end)) as thanhtien, " +
                               "          sum(case when loaixn='nkt' then thanhtienbhyt else 0 end) as tientrabh, " +
                               "         sum(case when loaixn='xbb' then thanhtienbhyt else 0 end) as tienxuatbh, " +
                               "         (sum(case when loaixn='xbb' then thanhtienbhyt else 0 end) - sum(case when loaixn='nkt' then thanhtienbhyt else 0 end)) as thanhtienbhyt " +
                               "      FROM " + sTableHD + " ct" +
                               "      LEFT JOIN " + sTableDT + " dt ON ct.madt = dt.madt" +
                               "      WHERE noitru = 1" +
                               "  AND current.isnull(ct.xoa,0) = 0" +
                               "          AND mabn = '" + QuoteSqlText(pMaBN) + "'" +
                               "          AND makh = '" + QuoteSqlText(pMaBA) + "' " + strDKToaMoHD +
                               "         AND coalesce(toacon,0) = " + pToaCon + " " + sDKToaCon1 + "" +
                               "      GROUP BY mahh, giavat, giaban, giabhyt, handung, ct.madt, mathe,ngayhd, dt.bhyt) as hd " +
                               " LEFT JOIN " +
                               "      (select distinct hh.mahh, hh.tenhh, hh.tenhc, hh.dvt, kh.bhyt as bhthanhtoan, hh.kho, hh.khoql, hh.manhom, " +
                               "          CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN " +
                               "           '1' ELSE '3' " +
                               "           END " +
                               "           as phan , " +
                               "          CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN " +
                               "           'I. THUỐC, HÓA CHẤT, MÁU, DỊCH TRUYỀN :' " +
                               "           ELSE 'III. VẬT TƯ TIÊU HAO :' " +
                               "           END " +
                               "           as tenphan , " +
                               "           CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN " +
                               "           6      WHEN hh.kho = '02' or hh.kho = '05' THEN '4' " +
                               "           ELSE '7' " +
                               "           END " +
                               "           as muc , " +
                               "          CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN " +
                               "           '6. Thuốc:'     WHEN hh.kho = '02' or hh.kho = '05' THEN '4. Dịch truyền, máu, đạm:' " +
                               "           ELSE '7. Vật tư tiêu hao:' " +
                               "           END " +
                               "           as tenmuc " +
                               "      from " + sTableDM + " hh" +
                               "       left join current.dmkho kh on hh.mahh = kh.mahh " +
                               "      left join current.dmkhocp dv on dv.khocp = kh.makho " +
                               "       where dv.khoaduoc = 1 and dv.loai = 1" +
                               "      order by hh.kho, hh.khoql, hh.manhom" +
                               "      ) as dm ON hd.mahh = dm.mahh" +
                               " WHERE dm.bhthanhtoan = 1" +
                               "       AND hd.bhyt IN (1, 2, 3) " +
                               " ORDER BY dm.kho, dm.khoql, dm.manhom ";
                    break;
                // Every line, with no payer or coverage filter. Items without a catalog match
                // still appear, with NULL names and headings, and sort according to how the
                // database orders NULL keys.
                case 2:
                    // Here chenhlech comes from the inner query as giaban minus
                    // coalesce(giabhyt,0), which is the same difference as in cases 0 and 1,
                    // except that dongia is not wrapped in coalesce. A NULL giaban therefore gives
                    // a NULL chenhlech and thanhtiencl instead of a negative value.
                    sGetData = "SELECT hd.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.phan , dm.tenphan , " +
                               " dm.muc, dm.tenmuc , dm.kho, dm.bhthanhtoan, hd.bhyt, " +
                               " '' as maloai, " +
                               " hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngayhd, hd.ngaylap, hd.ngayhd as ngayhd1, hd.ngayhien, " +
                               " hd.slxuat, hd.sltra, hd.soluong, hd.tienxuat, hd.tientra, hd.thanhtien, " +
                               " coalesce(hd.tienxuatbh,0) as tienxuatbh, coalesce(hd.tientrabh, 0) as tientrabh, coalesce(hd.thanhtienbhyt,0) as thanhtienbh, " +
                               " hd.chenhlech, hd.chenhlech * hd.soluong as thanhtiencl, 0 as pttraituyen , " +
                               " 0 as miengiam, 0 as ptmiengiam, 0 as dichvu, 0 as thanhtienmg, " +
                               " cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh " +
                               " FROM  " +
                               "      (SELECT mahh, giavat, giaban as dongia, coalesce(giabhyt,0) as giabh, (giaban - coalesce(giabhyt,0)) as chenhlech," +
                               "          handung, ct.madt, mathe, dt.bhyt, " +
                               "          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                               "           cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngaylap, " +
                               "           cast(to_char(ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien, " +
                               "          sum(case when loaixn='nkt' then soluong else 0 end) as sltra, " +
                               "         sum(case when loaixn='xbb' then soluong else 0 end) as slxuat, " +
                               "         (sum(case when loaixn='xbb' then soluong else 0 end) - sum(case when loaixn='nkt' then soluong else 0 end)) as soluong, " +
                               "         sum(case when loaixn='nkt' then thanhtien else 0 end) as tientra, " +
                               "         sum(case when loaixn='xbb' then thanhtien else 0 end) as tienxuat, " +
                               "         (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' then thanhtien else 0 end)) as thanhtien, " +
                               "          sum(case when loaixn='nkt' then thanhtienbhyt else 0 end) as tientrabh, " +
                               "         sum(case when loaixn='xbb' then thanhtienbhyt else 0 end) as tienxuatbh, " +
                               "         (sum(case when loaixn='xbb' then thanhtienbhyt else 0 end) - sum(case when loaixn='nkt' then thanhtienbhyt else 0 end)) as thanhtienbhyt " +
                               "      FROM " + sTableHD + " ct" +
                               "      LEFT JOIN " + sTableDT + " dt ON ct.madt = dt.madt" +
                               "      WHERE noitru = 1" +
                               "  AND current.isnull(ct.xoa,0) = 0" +
                               "          AND mabn = '" + QuoteSqlText(pMaBN) + "'" +
                               "          AND makh = '" + QuoteSqlText(pMaBA) + "' " + strDKToaMoHD +
                               "         AND coalesce(toacon,0) = " + pToaCon + " " + sDKToaCon1 + "" +
                               "      GROUP BY mahh, giavat, giaban, giabhyt, handung, ct.madt, mathe,ngayhd, dt.bhyt) as hd " +
                               " LEFT JOIN " +
                               "      (select distinct hh.mahh, hh.tenhh, hh.tenhc, hh.dvt, kh.bhyt as bhthanhtoan, hh.kho, hh.khoql, hh.manhom, " +
                               "           CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN " +
                               "           '1' ELSE '3' " +
                               "           END " +
                               "           as phan , " +
                               "          CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN " +
                               "           'I. THUỐC, HÓA CHẤT, MÁU, DỊCH TRUYỀN :' " +
                               "           ELSE 'III. VẬT TƯ TIÊU HAO :' " +
                               "           END " +
                               "           as tenphan , " +
                               "           CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN " +
                               "           6      WHEN hh.kho = '02' or hh.kho = '05' THEN '4' " +
                               "           ELSE '7' " +
                               "           END " +
                               "           as muc , " +
                               "          CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN " +
                               "           '6. Thuốc:'     WHEN hh.kho = '02' or hh.kho = '05' THEN '4. Dịch truyền, máu, đạm:' " +
                               "           ELSE '7. Vật tư tiêu hao:' " +
                               "           END " +
                               "           as tenmuc " +
                               "      from " + sTableDM + " hh" +
                               "       left join current.dmkho kh on hh.mahh = kh.mahh " +
                               "      left join current.dmkhocp dv on dv.khocp = kh.makho " +
                               "       where dv.khoaduoc = 1 and dv.loai = 1" +
                               "      order by hh.kho, hh.khoql, hh.manhom" +
                               "      ) as dm ON hd.mahh = dm.mahh" +
                               " ORDER BY dm.kho, dm.khoql, dm.manhom";
                    break;
                default:
                    break;
            }

            // Runs whichever text the switch built and returns the rows ordered by the catalog
            // kho, khoql and manhom columns, which groups the lines under their section headings.
            DataTable dt = GetTable(sGetData);
            return dt;
        }

        #endregion Hoa_ChiPhiDieuTri
    }
    #endregion
}
