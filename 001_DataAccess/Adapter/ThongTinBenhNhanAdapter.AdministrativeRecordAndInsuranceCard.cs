/*
 * Reads and writes PostgreSQL rows for one admission by building SQL text around table names from
 * clsTableName and running it on bsConn, which the constructor takes from ClsConnection.conn. Four
 * methods pass strThang to CheckKetChuyen and use the tbl_c_ tables when it returns false and the
 * tbl_s_ tables when it returns true; the rest do not consult it. Reads cover the dmxa, dmhuyen
 * and dmtinh catalogs, one joined admission row, ngaydk, and EXISTS checks on mabn and mathe.
 * Writes touch dmbenhnhan, psdangky and bnnoitru columns, including ngayvv. Only UpdateNgayVV
 * begins a transaction, which it keeps in trans and passes to the log call.
 */
using System;
using System.Linq;
using System.Collections;

using System.Data;
using Npgsql;

using System.Windows.Forms ;

using DataAccess;
using LibraryApp;
using NpgsqlTypes;
using System.Data.Common;

namespace DataAccess.Adapter
{
    public partial class ThongTinBenhNhanAdapter:PgFunctions
    {
        private string strMaBN;
        private string strMaBA;
        private string strMaKB;
        /// <summary>
        /// Month value that GetThongTinBenhNhan, UpdateThongTinBenhNhan,
        /// KiemTraCPPhatSinhTruocNgayVV and UpdateNgayVV pass to CheckKetChuyen; false selects the
        /// tbl_c_ tables, true the tbl_s_ tables.
        /// </summary>
        private string strThang;
        /// <summary>
        /// Set only by UpdateNgayVV, which overwrites it on each call and uses it for Commit,
        /// Rollback and the log write.
        /// </summary>
        private NpgsqlTransaction trans;
        /// <summary>
        /// Used only for CheckKetChuyen, which decides which table set the strThang-dependent
        /// methods read and write.
        /// </summary>
        private CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();
        /// <summary>
        /// Supplies every table name that is not written inline; its properties are concatenated
        /// directly into the SQL text.
        /// </summary>
        private clsTableName oTableName = new clsTableName();
        private GetDMAdapter objDM = new GetDMAdapter();

        /// <summary>
        /// Keeps the identifiers and strThang and points bsConn at the shared ClsConnection.conn,
        /// so every NpgsqlCommand built in this class runs on that one connection.
        /// </summary>
        public ThongTinBenhNhanAdapter(string pThang, string pMaBN, string pMaBA, string pMaKB)
        {
            strMaBN = pMaBN;
            strMaBA = pMaBA;
            strMaKB = pMaKB;
            strThang = pThang;
            this.bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Returns one display string per row, built as viettat and ': ', then tenxa and tenhuyen
        /// each followed by '-' when present, then tentinh, ': ' and the row's code. For viettat
        /// 'V', tenxa 'A', tenhuyen 'B', tentinh 'C' and code '01' the result is 'V: A-B-C: 01';
        /// with tenxa empty it is 'V: B-C: 01'. Only tenxa and tenhuyen are guarded, so under
        /// PostgreSQL's || a NULL viettat, tentinh or code makes that row's string NULL.
        /// </summary>
        public ArrayList GetVietTat(string pMaTinh, bool p4750)
        {
            string strSQL = "";
            try
            {
                // p4750 false reads current.dmxa joined through dmhuyen to dmtinh and ends each
                // string with maxa; p4750 true reads current.dmxa4750 alone and ends it with id,
                // the key that GetDiaPhuong4750 looks up.
                if(!p4750)
                {
                    strSQL = "";
                    strSQL += " SELECT (viettat || ': ' || ";
                    strSQL += " (case when (tenxa ISNULL or tenxa = '') then '' else (tenxa || '-') end)  ||";
                    strSQL += " (case when (tenhuyen ISNULL or tenhuyen = '') then '' else (tenhuyen || '-') end) || tentinh || ': ' ||maxa) as viettat";
                    strSQL += " FROM current.dmxa AS xa ";
                    strSQL += " LEFT JOIN current.dmhuyen AS huyen ON xa.mahuyen = huyen.mahuyen";
                    strSQL += " LEFT JOIN current.dmtinh AS tinh ON huyen.matinh = tinh.matinh";
                    // An empty pMaTinh adds no WHERE, so all rows come back; a null pMaTinh is not
                    // equal to "" and EscapeSql turns it into a filter on an empty code.
                    if (pMaTinh != "")
                        strSQL += " WHERE huyen.matinh ='" + EscapeSql(pMaTinh) + "'";
                }
                else
                {
                    strSQL = "";
                    strSQL += " SELECT (viettat || ': ' || ";
                    strSQL += " (case when (tenxa ISNULL or tenxa = '') then '' else (tenxa || '-') end)  ||";
                    strSQL += " (case when (tenhuyen ISNULL or tenhuyen = '') then '' else (tenhuyen || '-') end) || tentinh || ': ' || id) as viettat";
                    // This table is read without joins, so tenhuyen, tentinh and matinh all come
                    // from its own columns.
                    strSQL += " FROM current.dmxa4750 AS xa ";
                    if (pMaTinh != "")
                        strSQL += " WHERE matinh ='" + EscapeSql(pMaTinh) + "'";
                }

                // The column name passed to GetMultValues matches the viettat alias given in both
                // SELECTs.
                return GetMultValues(strSQL, "viettat");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads maxa, tenxa, mahuyen, tenhuyen, matinh and tentinh through left joins on the
        /// oTableName catalog tables, then hands the column name maxa and pMaxa to GetOneRowH.
        /// Because the joins are left joins, a dmxa row without a matching dmhuyen or dmtinh row
        /// still yields its own columns, with the others NULL.
        /// </summary>
        public Hashtable GetDiaPhuong(string pMaxa)
        {
            string strSQL = " select maxa, tenxa, huyen.mahuyen, tenhuyen, tinh.matinh, tentinh";
            strSQL += " from " + this.oTableName.tbl_dmxa + " AS xa ";
            strSQL += " left join " + this.oTableName.tbl_dmhuyen + " AS huyen ";
            strSQL += " on xa.mahuyen = huyen.mahuyen";
            strSQL += " left join " + this.oTableName.tbl_dmtinh + " AS tinh ";
            strSQL += " on huyen.matinh = tinh.matinh";

            return this.GetOneRowH(strSQL, "maxa", pMaxa);
        }

        /// <summary>
        /// Fetches every column of the current.dmxa4750 row whose id equals pMaxa, the same code
        /// that GetVietTat appends when p4750 is true; the Hashtable keys are therefore that
        /// table's own column names.
        /// </summary>
        public Hashtable GetDiaPhuong4750(string pMaxa)
        {
            string strSQL = " SELECT * FROM current.dmxa4750 WHERE id = '" + EscapeSql(pMaxa) + "'";

            return this.GetOneRow(strSQL);
        }

        /// <summary>
        /// Uses the same joined SELECT as the single-argument GetDiaPhuong, but gives GetOneRowH
        /// viettat as its column name and pViettat as its value.
        /// </summary>
        public Hashtable GetDiaPhuong(string pViettat, string pMaxa)
        {
            string strSQL = " select maxa, tenxa, huyen.mahuyen, tenhuyen, tinh.matinh, tentinh";
            strSQL += " from " + this.oTableName.tbl_dmxa + " AS xa ";
            strSQL += " left join " + this.oTableName.tbl_dmhuyen + " AS huyen ";
            strSQL += " on xa.mahuyen = huyen.mahuyen";
            strSQL += " left join " + this.oTableName.tbl_dmtinh + " AS tinh ";
            strSQL += " on huyen.matinh = tinh.matinh";

            // An empty pMaxa leaves the lookup on viettat alone; otherwise the text maxa =
            // '<escaped pMaxa>' is passed to GetOneRowH as a fourth argument.
            if (pMaxa == "")
            {
                return this.GetOneRowH(strSQL, "viettat", pViettat);
            }
            else
            {
                return this.GetOneRowH(strSQL, "viettat", pViettat, "maxa = '" + EscapeSql(pMaxa) + "'");
            }
        }

        /// <summary>
        /// Returns one Hashtable for the admission identified by pMaBN, pMaBA and pMaKB by joining
        /// the bnnoitru row to dmbenhnhan, the psdangky row and the name catalogs.
        /// </summary>
        public Hashtable GetThongTinBenhNhan(string pMaBN, string pMaBA, string pMaKB)
        {
            Hashtable htbResult = null;

            string strBNNoiTru, strBANoiTru, strBenhNhan, strDMQuocGia, strDMTonGiao, strDMDanToc, strDMNgheNghiep;
            string strDMChucVu, strDMDoiTuong, strBenhVien ;

            // CheckKetChuyen(strThang) false picks the tbl_c_ pair and true the tbl_s_ pair; the
            // catalog names assigned below are the same either way.
            if (!this.oCheckLogIn.CheckKetChuyen(this.strThang))
            {
                strBNNoiTru = this.oTableName.tbl_c_bnnoitru;
                strBANoiTru = this.oTableName.tbl_c_psdangky;
            }
            else
            {
                strBNNoiTru = this.oTableName.tbl_s_bnnoitru;
                strBANoiTru = this.oTableName.tbl_s_psdangky;
            }
            strBenhNhan = this.oTableName.tbl_dmbenhnhan;
            strDMQuocGia = this.oTableName.tbl_dmquocgia;
            strDMTonGiao = this.oTableName.tbl_dmtongiao;
            strDMDanToc = this.oTableName.tbl_dmdantoc;
            strDMNgheNghiep = this.oTableName.tbl_dmnghe;
            strDMChucVu = this.oTableName.tbl_dmchucvu;
            strDMDoiTuong = this.oTableName.tbl_dmdoituong;
            strBenhVien = this.oTableName.tbl_dmbenhvien;

            // dvttuoi 1 maps to 'Năm', 2 maps to 'Tháng', and any other value, NULL included, maps
            // to 'Ngày'. psdangky is joined on mabn and makb only, not on maba. COALESCE turns a
            // NULL namsinh, tuyen, hangbv, loaigoi or bangay into 0, so those columns never read
            // NULL.
            string strSQL = ""
                        + " SELECT nt.mabn, nt.maba, nt.makb, nt.ngayvv, bn.hinh, bn.holot, bn.ten, bn.bhxh,"
                        + "       bn.ngaysinh::date,dk.tuoi, dk.dvttuoi,"
                        + "       CASE WHEN dk.dvttuoi = 1 THEN 'Năm'"
                        + "            WHEN dk.dvttuoi = 2 THEN 'Tháng' "
                        + "            ELSE 'Ngày' END as tendvtuoi,"
                        + "       bn.gioitinh,  bn.diachi,"
                        + "       gt.gioitinh as tengioitinh ,"
                        + "      bn.dienthoai, bn.cmnd, bn.ngaycap::date, bn.noicap, bn.iddinhdanh, bn.giayks, bn.maqg, qg.tenqg,"
                        + "       bn.madt as madtoc, dtoc.tendt as tendtoc,"
                        + "      bn.matg, tg.tentg, bn.manghe, ng.tennghe, bn.macv, cv.tencv, "
                        + "       bn.noict, nt.manoigt, nt.noigt, nt.cdoantd, nt.madt, dt.tendt, nt.mathe, "
                        + "       nt.ngaybd::date, nt.ngaykt::date,nt.mabvkb, nt.mabvdk, bv.tenbv as tenbvdk, bn.hinh,"
                        + "       dk.loaiqh, dk.hotenqh, dk.diachiqh, dk.dienthoaiqh, bn.ngoaikieu, bn.vienchuc, bn.thanhthi, "
                        + "       bn.maxa, nt.ghichu, nt.tinhtrangvv, COALESCE(nt.namsinh,0) as namsinh,  COALESCE(nt.tuyen,0) as tuyen, "
                        + "       COALESCE(nt.hangbv,0) as hangbv, COALESCE(nt.loaigoi,0) as loaigoi, COALESCE(nt.bangay,0) as bangay,"
                        + "       dk.namsinhqh::date, dk.tuoiqh, dk.cmndqh, nt.dtss "

                        + "  FROM " + strBNNoiTru + " nt "
                        + "  LEFT JOIN " + strBenhNhan + " bn ON nt.mabn = bn.mabn "
                        + "  LEFT JOIN " + strBANoiTru + " dk ON nt.mabn = dk.mabn and nt.makb = dk.makb "
                        + "  LEFT JOIN " + strDMQuocGia + " qg ON bn.maqg = qg.maqg "
                        + "  LEFT JOIN " + strDMDanToc + " dtoc ON bn.madt = dtoc.madt "
                        + "  LEFT JOIN " + strDMTonGiao + " tg ON bn.matg = tg.matg "
                        + "  LEFT JOIN " + strDMNgheNghiep + " ng ON bn.manghe = ng.manghe "
                        + "  LEFT JOIN " + strDMChucVu + " cv ON bn.macv = cv.macv "
                        + "  LEFT JOIN " + strDMDoiTuong + " dt ON nt.madt = dt.madt "
                        + "  LEFT JOIN " + strBenhVien + " bv ON dk.mabvdk = bv.mabv "
                        + "  LEFT JOIN current.dmgioitinh gt ON bn.gioitinh = gt.id "
                        + "  WHERE nt.mabn = '" + EscapeSql(pMaBN) + "'"
                        + "   AND nt.maba = '" + EscapeSql(pMaBA) + "'"
                        +"   AND nt.makb = '" + EscapeSql(pMaKB) + "'"
                        + "   AND current.isnull(nt.xoa,0) = 0"
                        + "   AND current.isnull(dk.xoa,0) = 0"
                       ;

            htbResult = this.GetOneRow(strSQL);

            return htbResult;
        }

        /// <summary>
        /// Reads ngaydk from the fixed current.psdangky table for mabn and maba, skipping rows
        /// whose xoa is nonzero; a NULL xoa counts as 0. strThang has no effect here.
        /// </summary>
        public Hashtable GetNgayDangKy(string pMaBN, string pMaBA)
        {
            Hashtable htbResult = null;

            string strSQL = " SELECT ngaydk FROM current.psdangky WHERE "
                          + "  mabn='" + EscapeSql(pMaBN) + "' AND maba ='" + EscapeSql(pMaBA) + "' AND COALESCE(xoa,0)=0";

            htbResult = this.GetOneRow(strSQL);

            return htbResult;
        }

        /// <summary>
        /// Writes the edited values in three statements run in order: the dmbenhnhan row keyed by
        /// mabn, the psdangky rows keyed by mabn and makb, and then loaigoi on the bnnoitru row
        /// keyed by mabn and maba. Affected-row counts are not read, so a key that matches nothing
        /// passes without error. Any exception propagates to the caller, and statements that have
        /// already run stay applied.
        /// </summary>
        public void UpdateThongTinBenhNhan(string pMaBN, string pMaBA, string pMaKB, string pHoLot, string pTen, int pGioiTinh, DateTime pNgaySinh, int pTuoi, int pDVTuoi, string pQuocGia, string pDiaChi, string pDienThoai
            , string pCMND, string pGiayKS, string pDanToc, string pTonGiao, string pNgheNghiep, string pChucVu, string pNoiCT, string pDoiTuong, string pMaThe
            , DateTime pNgayBD, DateTime pNgayKT, string pNoiDK, string pLoaiQH, string pHoTenQH, string pDiaChiQH , string pDienThoaiQH , string pPhuongXa
            , int pLoaiGoi, DateTime pNgaySinhQH, int pTuoiQH)
        {
            string strBANoiTru, strUpdate, strUpdate_NoiTru,strBenhNhan, strBNNoiTru;

            if (!this.oCheckLogIn.CheckKetChuyen(this.strThang))
            {
                strBANoiTru = this.oTableName.tbl_c_psdangky;
                strBNNoiTru = this.oTableName.tbl_c_bnnoitru;
            }
            else
            {
                strBANoiTru = this.oTableName.tbl_s_psdangky;
                strBNNoiTru = this.oTableName.tbl_s_bnnoitru;
            }
            strBenhNhan = this.oTableName.tbl_dmbenhnhan;

            try
            {
                // pNgaySinh is sent as NpgsqlDbType.Date, so only its date part is written; tuoi
                // and dvttuoi are stored in psdangky and are set by the second statement.
                strUpdate = "update " + strBenhNhan + " set "
                    + " holot = :holot, "
                    + " ten = :ten, "
                    + " gioitinh = :gioitinh,"
                    + "ngaysinh = :ngaysinh,"
                    + "diachi = :diachi,"
                    + "dienthoai = :dienthoai,  "
                    + "cmnd = :cmnd, "
                    + "giayks  = :giayks, "
                    + "noict = :noict,"
                    + "macv  = :chucvu,"
                    + "maqg = :quocgia, "
                    + "manghe = :nghenghiep, "
                    + "madt = :dantoc, "
                    + "matg = :tongiao ,"
                    + "maxa = :phuongxa "
                    + " where mabn = :mabn ";

                NpgsqlCommand sqlUpdate = new NpgsqlCommand(strUpdate, bsConn);

                sqlUpdate.Parameters.Add(":holot", NpgsqlDbType.Varchar).Value = pHoLot;
                sqlUpdate.Parameters.Add(":ten", NpgsqlDbType.Varchar).Value = pTen;
                sqlUpdate.Parameters.Add(":gioitinh", NpgsqlDbType.Integer).Value = pGioiTinh;
                sqlUpdate.Parameters.Add(":ngaysinh", NpgsqlDbType.Date).Value = pNgaySinh;
                sqlUpdate.Parameters.Add(":diachi", NpgsqlDbType.Varchar).Value = pDiaChi;
                sqlUpdate.Parameters.Add(":dienthoai", NpgsqlDbType.Varchar).Value = pDienThoai;
                sqlUpdate.Parameters.Add(":cmnd", NpgsqlDbType.Varchar).Value = pCMND;
                sqlUpdate.Parameters.Add(":giayks", NpgsqlDbType.Varchar).Value = pGiayKS;
                sqlUpdate.Parameters.Add(":noict", NpgsqlDbType.Varchar).Value = pNoiCT;
                sqlUpdate.Parameters.Add(":chucvu", NpgsqlDbType.Varchar).Value = pChucVu;
                sqlUpdate.Parameters.Add(":quocgia", NpgsqlDbType.Varchar).Value = pQuocGia;
                sqlUpdate.Parameters.Add(":nghenghiep", NpgsqlDbType.Varchar).Value = pNgheNghiep;
                sqlUpdate.Parameters.Add(":dantoc", NpgsqlDbType.Varchar).Value = pDanToc;
                sqlUpdate.Parameters.Add(":tongiao", NpgsqlDbType.Varchar).Value = pTonGiao;
                sqlUpdate.Parameters.Add(":phuongxa", NpgsqlDbType.Varchar).Value = pPhuongXa;
                sqlUpdate.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                sqlUpdate.ExecuteNonQuery();

                // Keyed on mabn and makb without maba, so every psdangky row of that mabn under
                // that makb receives the same values.
                strUpdate = "update " + strBANoiTru + " set "
                    + " mathe = :mathe, "
                    + " ngaybd = :ngaybd, "
                    + " ngaykt = :ngaykt,"
                    + " mabvdk = :mabvdk,"
                    + " madt = :madt, "
                    + " tuoi = :tuoi, "
                    + "dvttuoi = :dvttuoi,  "
                    + "loaiqh = :loaiqh, "
                    + "hotenqh = :hotenqh, "
                    + "dienthoaiqh  = :dienthoaiqh,"
                    + "diachiqh = :diachiqh,            "
                    + "namsinhqh  = :namsinhqh, "
                    + "tuoiqh = :tuoiqh "

                    + "WHERE mabn = :mabn "
                    + "      AND makb = :makb "
                    ;

                NpgsqlCommand cmdUpdate = new NpgsqlCommand(strUpdate, bsConn);

                cmdUpdate.Parameters.Add(":mathe", NpgsqlDbType.Varchar).Value = pMaThe;
                // ngaybd, ngaykt and namsinhqh are also sent as Date, which drops any time of day.
                cmdUpdate.Parameters.Add(":ngaybd", NpgsqlDbType.Date).Value = pNgayBD;
                cmdUpdate.Parameters.Add(":ngaykt", NpgsqlDbType.Date).Value = pNgayKT;
                cmdUpdate.Parameters.Add(":mabvdk", NpgsqlDbType.Varchar).Value = pNoiDK;
                cmdUpdate.Parameters.Add(":diachi", NpgsqlDbType.Varchar).Value = pDiaChi;
                cmdUpdate.Parameters.Add(":madt", NpgsqlDbType.Varchar).Value = pDoiTuong;
                cmdUpdate.Parameters.Add(":tuoi", NpgsqlDbType.Integer).Value = pTuoi;
                cmdUpdate.Parameters.Add(":dvttuoi", NpgsqlDbType.Integer).Value = pDVTuoi;
                cmdUpdate.Parameters.Add(":loaiqh", NpgsqlDbType.Varchar).Value = pLoaiQH;
                cmdUpdate.Parameters.Add(":hotenqh", NpgsqlDbType.Varchar).Value = pHoTenQH;
                cmdUpdate.Parameters.Add(":dienthoaiqh", NpgsqlDbType.Varchar).Value = pDienThoaiQH;
                cmdUpdate.Parameters.Add(":diachiqh", NpgsqlDbType.Varchar).Value = pDiaChiQH;
                cmdUpdate.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmdUpdate.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmdUpdate.Parameters.Add(":namsinhqh", NpgsqlDbType.Date).Value = pNgaySinhQH;
                cmdUpdate.Parameters.Add(":tuoiqh", NpgsqlDbType.Integer).Value = pTuoiQH;
                cmdUpdate.ExecuteNonQuery();

                // Only loaigoi is changed in bnnoitru, and the row is matched on maba rather than
                // on makb.
                strUpdate_NoiTru = "update " + strBNNoiTru + " set "
                             + " loaigoi = :loaigoi "
                             + " where mabn = :mabn and maba = :maba";


                NpgsqlCommand cmdUpdate_NoiTru = new NpgsqlCommand(strUpdate_NoiTru, bsConn);

                // AddWithValue infers the types from the CLR values: int for loaigoi and string
                // for the two keys.
                cmdUpdate_NoiTru.Parameters.AddWithValue(":loaigoi", pLoaiGoi);
                cmdUpdate_NoiTru.Parameters.AddWithValue(":maba", pMaBA);
                cmdUpdate_NoiTru.Parameters.AddWithValue(":mabn", pMaBN);
                cmdUpdate_NoiTru.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns true when anything for this admission was recorded before pNgayVV. It first
        /// looks for any undeleted noitru = 1 row in the chidinhcls table with an earlier ngaykcb;
        /// only if there is none does it look for any mahh whose net quantity ('xbb' minus 'nkt',
        /// 'ttt' and 'tto') before that time is positive. pNgayVV is compared as a twelve-digit
        /// yyyyMMddHHmm number, so numeric order follows time order.
        /// </summary>
        public bool KiemTraCPPhatSinhTruocNgayVV(string pMaBN, string pMaBA , long pNgayVV)
        {
            string strSQL = "";
            string strBNNoiTru, strChungTu, strHDXuatNhap ;

            // Here strBNNoiTru holds the chidinhcls table, not bnnoitru; the table set again
            // follows CheckKetChuyen(strThang).
            if (!this.oCheckLogIn.CheckKetChuyen(this.strThang))
            {
                strBNNoiTru = this.oTableName.tbl_c_chidinhcls;
                strChungTu = this.oTableName.tbl_c_chungtu;
                strHDXuatNhap = this.oTableName.tbl_c_pshdxn;
            }
            else
            {
                strBNNoiTru = this.oTableName.tbl_s_chidinhcls;
                strChungTu = this.oTableName.tbl_s_chungtu;
                strHDXuatNhap = this.oTableName.tbl_s_pshdxn;
            }

            NpgsqlCommand cmd;
            NpgsqlDataAdapter da;
            DataTable dt = new DataTable();
            DataTable dt2 = new DataTable();

            try
            {
                // pNgayVV is concatenated as text while mabn and maba go in as parameters; to_char
                // with 'yyyyMMddHH24mi' renders ngaykcb in the same twelve-digit form before the
                // cast to numeric.
                strSQL = " SELECT mabn, maba "
                                + " FROM " + strBNNoiTru + " ls "
                                + "  WHERE mabn = :mabn AND maba = :maba AND coalesce(xoa,0) = 0 and noitru = 1 "
                                + " and cast(to_char(ngaykcb, 'yyyyMMddHH24mi') as numeric) < " + pNgayVV.ToString()
                                ;

                cmd = new NpgsqlCommand(strSQL, bsConn);

                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaBA;

                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);

                // A single matching row already decides the answer, so the second query runs only
                // when the first finds nothing.
                if (dt.Rows.Count == 0)
                {
                    // The inner query sums quantities per mahh, giaban and loaixn, putting 'xbb'
                    // totals in slxuat and 'nkt', 'ttt' and 'tto' totals in sltra; the outer query
                    // nets them per mahh and dongia. For example, 5 'xbb' and 2 'nkt' leave 3, so
                    // the item counts, while 2 'xbb' and 2 'ttt' leave 0 and HAVING drops the
                    // item. Here a.xoa = 0 has no coalesce, so rows with a NULL xoa are left out,
                    // and maba is matched against makh.
                    strSQL = " SELECT hd.mahh, hd.dongia, (sum(hd.slxuat) - sum(hd.sltra)) as soluong "
                                    + " FROM (select a.mahh, a.giaban as dongia, "
                                    + "           CASE WHEN a.loaixn = 'nkt' OR a.loaixn = 'ttt'  OR a.loaixn = 'tto' THEN sum(a.soluong) ELSE 0.0 END as sltra, "
                                    + "           CASE WHEN a.loaixn = 'xbb' THEN sum(a.soluong) ELSE 0.0 END as slxuat "
                                    + "       from " + strHDXuatNhap + " a "
                                    + "       where mabn = :mabn AND makh = :maba " 
                                    + "            AND a.noitru = 1 "
                                    + "            AND (a.loaixn = 'xbb' OR a.loaixn = 'nkt' OR a.loaixn = 'ttt'  OR a.loaixn = 'tto' )"
                                    + "           AND a.xoa = 0"
                                    + "           AND cast(to_char(a.giolap, 'yyyyMMddHH24mi') as numeric) < " + pNgayVV.ToString()
                                    + "      group by a.mahh, a.giaban, a.loaixn) hd "
                                    + " GROUP BY hd.mahh, hd.dongia "
                                    + " HAVING (sum(hd.slxuat) - sum(hd.sltra)) > 0 ";

                    cmd = new NpgsqlCommand(strSQL, bsConn);

                    cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                    cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaBA;

                    da = new NpgsqlDataAdapter();
                    da.SelectCommand = cmd;
                    da.Fill(dt2);

                    // Returns true as soon as at least one item keeps a positive net quantity.
                    if (dt2.Rows.Count == 0)
                        return false;
                    else
                        return true;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // A failed query is reported through MsgBoxAdv.Error and then answered with false,
                // the same result as finding nothing.
                MsgBoxAdv.Error("Lỗi khi truy vấn dữ liệu !", ex);
                return false;
            }

        }

        /// <summary>
        /// Changes ngayvv of the bnnoitru row for mabn and maba and writes a log entry, both under
        /// one transaction begun on bsConn.
        /// </summary>
        public void UpdateNgayVV(string pMaBN, string pMaBA, DateTime pNgayVV, string pHoTen, string pNgayGoc, string pUsername , string pTenMay)
        {
            string strBANoiTru, strUpdate, strBNNoiTru, strKB;

            if (!this.oCheckLogIn.CheckKetChuyen(this.strThang))
            {
                strBANoiTru = this.oTableName.tbl_c_psdangky;
                strKB = this.oTableName.tbl_c_khambenh;
                strBNNoiTru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                strBANoiTru = this.oTableName.tbl_s_psdangky;
                strKB = this.oTableName.tbl_s_khambenh;
                strBNNoiTru = oTableName.tbl_s_bnnoitru;
            }

            // ngayvv is bound as NpgsqlDbType.Timestamp, so the time of day in pNgayVV is kept,
            // unlike the Date fields in UpdateThongTinBenhNhan.
            strUpdate = "update " + strBNNoiTru + " set "
                         + " ngayvv = :ngayvv "
                         + " where mabn = :mabn and maba = :maba";

            // The transaction starts before the try, so a failure in BeginTransaction itself
            // propagates without a rollback.
            this.trans = this.bsConn.BeginTransaction();

            try
            {
                NpgsqlCommand cmdUpdate = new NpgsqlCommand(strUpdate, bsConn);

                cmdUpdate.Parameters.Add(":ngayvv", NpgsqlDbType.Timestamp).Value = pNgayVV;
                cmdUpdate.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmdUpdate.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;

                cmdUpdate.ExecuteNonQuery();

                //ghi nhật ký
                ClsOtherMethods.GhiNhatKy(pUsername, pTenMay, "Chỉnh ngày vào viện", "", "10", pMaBA+". "+pHoTen+" . "+ pNgayGoc, trans);

                // Commit runs only after the update and the GhiNhatKy call have both returned; if
                // GhiNhatKy throws, the catch also rolls back the ngayvv change. The log detail
                // joins pMaBA, pHoTen and pNgayGoc, so 'A1', 'X' and 'Y' give "A1. X . Y".
                trans.Commit();
            }
            catch (Exception ex)
            {
                // Rolls back and then rethrows, so the caller still sees the failure.
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Returns true when the mathe is already used by a psdangky row of another admission that
        /// has namvien = 1 and ravien = 0 in bnnoitru. The admission given by mabn, makb and maba
        /// is excluded, so its own mathe does not count. This method always reads the tbl_c_
        /// tables, whatever strThang is.
        /// </summary>
        public bool ktTrungMaThe(string mathe ,string mabn, string makb, string maba)
        {
            Boolean result = false;

           try
            {
                // mathe is bound as a parameter, while mabn, makb and maba are escaped and
                // inlined. Admissions are matched by comparing the concatenation mabn||makb||maba
                // with the same concatenation in bnnoitru.
                var strQuery = " SELECT   EXISTS( SELECT mabn, makb, maba FROM " + oTableName.tbl_c_psdangky +
                                       " WHERE" +
                "    mathe = :mathe " +
                "       and mabn||makb||maba in (select mabn||makb||maba from " + oTableName.tbl_c_bnnoitru +
                "                              where namvien = 1 and ravien = 0 " +
                "                                     and not (mabn = '" + EscapeSql(mabn) + "' and makb = '" + EscapeSql(makb) + "' and maba = '" + EscapeSql(maba) + "')" +
                "                              ) ) " ;

                var sqlComm = new NpgsqlCommand(strQuery, bsConn);

                sqlComm.Parameters.AddWithValue("mathe", mathe);

                // EXISTS always yields exactly one boolean row, so ExecuteScalar has a value to
                // convert here.
                result = Convert.ToBoolean(sqlComm.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

           return result;
             
        }

        /// <summary>
        /// Returns 'Bệnh nhân: ' followed by holot, ten, '. ' and tendv for a bnnoitru admission
        /// with namvien = 1 and ravien = 0 whose psdangky row has this mathe. Unlike ktTrungMaThe,
        /// it excludes no admission. When there is no row, or a NULL holot, ten or tendv makes the
        /// concatenation NULL, the ?. and ?? yield an empty string whether GetOneValue hands back
        /// null or DBNull.
        /// </summary>
        public string GetBN(string mathe)
        {

             var strSQL = " select 'Bệnh nhân: ' || holot ||' '||ten ||'. '|| tendv from " + oTableName.tbl_c_bnnoitru + " as nt " +
                "  left join current.dmbenhnhan bn on nt.mabn = bn.mabn " +
                "  left join " + oTableName.tbl_c_psdangky + " dk on nt.mabn = dk.mabn and nt.makb = dk.makb and nt.maba = dk.maba" +
                "  left join current.dmdonvi dv on nt.madv = dv.madv " +
                "  where nt.namvien = 1 and nt.ravien = 0       and dk.mathe = '" + EscapeSql(mathe) + "'";

            return this.GetOneValue(strSQL)?.ToString() ?? "";
        }

        /// <summary>
        /// Builds the same text without tendv, from tbl_dmthebhyt by mathe joined to dmbenhnhan on
        /// mabn; a missing row or a NULL holot or ten again yields an empty string.
        /// </summary>
        public string GetBNTheBHYT(string mathe)
        {

            var strSQL = " select 'Bệnh nhân: ' || holot ||' '||ten from " + oTableName.tbl_dmthebhyt + " as bh " +
               "  left join current.dmbenhnhan bn on bh.mabn = bn.mabn " +
               "  where bh.mathe = '" + EscapeSql(mathe) + "'";

            return this.GetOneValue(strSQL)?.ToString() ?? "";
        }

        /// <summary>
        /// Returns true when tbl_dmthebhyt holds at least one row with this mabn.
        /// </summary>
        public bool ktDMTheBHYT(string mabn)
        {
            Boolean result = false;

            try
            {
                var strQuery = " SELECT   EXISTS( SELECT mabn FROM " + oTableName.tbl_dmthebhyt +
                                       " WHERE" +
                "    mabn = :mabn " +
                "  ) ";

                var sqlComm = new NpgsqlCommand(strQuery, bsConn);

                sqlComm.Parameters.AddWithValue("mabn", mabn);

                result = Convert.ToBoolean(sqlComm.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return result;
 
        }

        /// <summary>
        /// Returns true when tbl_dmthebhyt holds at least one row with this mathe, whichever mabn
        /// it belongs to.
        /// </summary>
        public bool ktMaTheBHYT(string mathe)
        {
            Boolean result = false;

            try
            {
                var strQuery = " SELECT   EXISTS( SELECT mathe FROM " + oTableName.tbl_dmthebhyt +
                                       " WHERE" +
                "    mathe = :mathe " +
                "  ) ";

                var sqlComm = new NpgsqlCommand(strQuery, bsConn);

                sqlComm.Parameters.AddWithValue("mathe", mathe);

                result = Convert.ToBoolean(sqlComm.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return result;

        }

        /// <summary>
        /// Returns true only when the mathe is recorded under a different mabn. Rows of this mabn
        /// are ignored, and rows whose mabn is NULL never satisfy != and are ignored too.
        /// </summary>
        public bool ktTrungDMTheBHYT(string mabn, string mathe)
        {
            Boolean result = false;

            try
            {
                var strQuery = " SELECT   EXISTS( SELECT mabn FROM " + oTableName.tbl_dmthebhyt +
                                       " WHERE" +
                "    mabn != :mabn and mathe = :mathe " +
                "  ) ";

                var sqlComm = new NpgsqlCommand(strQuery, bsConn);

                sqlComm.Parameters.AddWithValue("mabn", mabn);
                sqlComm.Parameters.AddWithValue("mathe", mathe);

                result = Convert.ToBoolean(sqlComm.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return result;

        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal, so a'b becomes
        /// a''b, and turns null into an empty string.
        /// </summary>
        private static string EscapeSql(string pValue)
        {
            return pValue == null ? "" : pValue.Replace("'", "''");
        }
    }
}
