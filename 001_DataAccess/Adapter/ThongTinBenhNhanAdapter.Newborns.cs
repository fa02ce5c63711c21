/*
 * Reads and writes newborn records tied to a mother's patient, record and visit codes, checks
 * whether child-linked charges exist, and soft-deletes a rehabilitation record. Most methods first
 * call oCheckLogIn.CheckKetChuyen(strThang) to choose between a tbl_c_ and a tbl_s_ table name
 * from oTableName, so one method's reads and writes for a month hit the same table. Writes run
 * Npgsql commands on the shared connection bsConn with bound parameters. Reads build SQL text with
 * EscapeSqlLiteral and pass it to the base helpers GetTable, GetTen or GetOneValue. Deletions set
 * xoa = 1 with a timestamp instead of removing rows, and the newborn read query filters on xoa.
 */
using System;
using System.Linq;
using System.Data;
using Npgsql;
using DataAccess;
using LibraryApp;

namespace DataAccess.Adapter
{
    public partial class ThongTinBenhNhanAdapter : PgFunctions
    {
        /// <summary>
        /// Soft-deletes a row in current.phcn and then records an audit entry; the table name is
        /// fixed here and is not chosen by the month check the other methods use.
        /// </summary>
        public bool deletePHCN(string pID, string pMaBN, string pMaBA, string pMaKB, string pMaCLS, DateTime pNgayXoa, string pTaiKhoan, string pTenMay)
        {
            try
            {
                string _query = "";

                // All five identifiers must match; if no row matches, the update affects zero
                // rows, yet the method still logs and returns true because the affected-row count
                // from ExecuteNonQuery is ignored.
                _query = @" UPDATE current.phcn SET "
                       + "  xoa = 1, "
                       + "  ngayxoa = :ngayxoa "
                       + " WHERE maba = :maba  "
                       + "       AND mabn = :mabn "
                       + "       AND makb = :makb "
                       + "       AND macls = :macls "
                       + "       AND id = :id ";

                var cmd = new NpgsqlCommand(_query, bsConn);

                // Parameters are matched to the query by name, so adding them in an order
                // different from the query text has no effect.
                cmd.Parameters.AddWithValue(":mabn", pMaBN);
                cmd.Parameters.AddWithValue(":maba", pMaBA);
                cmd.Parameters.AddWithValue(":makb", pMaKB);
                cmd.Parameters.AddWithValue(":ngayxoa", pNgayXoa);
                cmd.Parameters.AddWithValue(":macls", pMaCLS);
                cmd.Parameters.AddWithValue(":id", pID);

                cmd.ExecuteNonQuery();

                // The audit entry is written only after the update returns, so an exception from
                // ExecuteNonQuery skips logging; the description joins mabn, maba, makb, the ID
                // and the date, formatted by DateTime.ToString under the current culture.
                ClsOtherMethods.GhiNhatKy(pTaiKhoan, pTenMay, "Xóa phiếu phục hồi chức năng", pID, "10", pMaBN + ". " + pMaBA + " . " + pMaKB + ". ID: " + pID + " Ngày: " + pNgayXoa.ToString(), "");
                return true;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Returns the mother's non-deleted newborn rows, each with every ttcon column plus display
        /// fields: a gender label, object name, the names of the two linked staff members, and the
        /// caregiver's details.
        /// </summary>
        public DataTable GetThongTinTreSoSinh(string pMaBN, string pMaBA, string pMaKB)
        {
            DataTable tb;
            string sql, subquery, tbname;

            //Kiem tra data tu hien hanh hay lich su=========================
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                // CheckKetChuyen(strThang) returning false selects tbl_c_ttcon, and true selects
                // tbl_s_ttcon; the lookup tables below do not switch with it.
                tbname = oTableName.tbl_c_ttcon;
            }
            else
            {
                tbname = oTableName.tbl_s_ttcon;
            }

            string tbname_nv = oTableName.tbl_dmnhanvien;
            string tbname_dt = oTableName.tbl_dmdoituong;

            // gioitinh 0 gives 'Nữ' and any other value gives 'Nam', including null, because null
            // = 0 is not true and falls to ELSE. PostgreSQL's || yields null if holot or ten is
            // null, so hotenbs or tennguoidd is null then. All joins are LEFT, so a child row
            // stays even without matches. COALESCE turns missing caregiver text into '', but
            // ngaysinh_nnd and ngaycap_cccd_nnd stay null. The caregiver join maps null maba or
            // mabame to '', so nulls on both sides match; several matching caregiver rows repeat
            // the child row.
            sql = " SELECT ttc.*, " +
                  "       CASE WHEN ttc.gioitinh = 0 THEN 'Nữ' ELSE 'Nam' END as tengioitinh , dt.tendt, " +
                  " nv.holot || ' ' || nv.ten as hotenbs, " +
                  " nv1.holot || ' ' || nv1.ten as tennguoidd, " +
                  "       COALESCE(nnd.ho_ten_nnd,'') as ho_ten_nnd, " +
                  "       nnd.ngaysinh_nnd, " +
                  "       COALESCE(nnd.noi_cu_tru_nnd,'') as noi_cu_tru_nnd, " +
                  "       COALESCE(nnd.so_cccd_nnd,'') as so_cccd_nnd, " +
                  "       nnd.ngaycap_cccd_nnd as ngaycap_cccd_nnd, " +
                  "       COALESCE(nnd.noicap_cccd_nnd,'') as noicap_cccd_nnd, " +
                  "       COALESCE(dtoc.tendt,'') as dantoc_nnd " +
                  " FROM " + tbname + " ttc " +
                  " LEFT JOIN " + tbname_nv + " nv ON ttc.manv = nv.manv " +
                  " LEFT JOIN " + tbname_nv + " nv1 ON ttc.nguoidd = nv1.manv " +
                  " LEFT JOIN " + tbname_dt + " dt ON ttc.madt = dt.madt " +
                  " LEFT JOIN current.psnguoinuoiduong nnd ON COALESCE(ttc.maba,'') = COALESCE(nnd.maba,'') AND COALESCE(ttc.mabame,'') = COALESCE(nnd.mabame,'') " +
                  " LEFT JOIN current.dmdantoc dtoc ON nnd.ma_dantoc_nnd = dtoc.madt " +
                  " WHERE ttc.mabnme = '" + EscapeSqlLiteral(pMaBN) + "' " +
                  "   AND ttc.mabame = '" + EscapeSqlLiteral(pMaBA) + "' " +
                  "   AND ttc.makbme = '" + EscapeSqlLiteral(pMaKB) + "' " +
                  "   AND coalesce(ttc.loaitt,0) = 0 " +
                  "  AND coalesce(ttc.xoa,0) = 0";

            // GetTable runs the assembled text; since the three codes are spliced in as quoted
            // literals, EscapeSqlLiteral is what keeps a quote in a code from ending the literal.
            tb = GetTable(sql);
            return tb;
        }

        /// <summary>
        /// Inserts one newborn row into the table chosen by the month check and returns true; any
        /// database error is rethrown to the caller. Several arguments land in columns with other
        /// names: pTTCon in thutu, pMaBaCon in maba, pMaNDD in nguoidd, pConThu in conthumay, pHthi
        /// in hienthi and pMaBV in mabvdk.
        /// </summary>
        public bool InsertTTCon(string pMaBNMe, string pMaBAMe, string pMaKBMe, string pMaNV, string pTTCon, string pMaBaCon, string pHoTen, DateTime pNgaySinh, decimal pTuoi, decimal pDVTuoi, decimal pGioiTinh, string pGiayKS, decimal pChieuCao, decimal pCanNang, string pMaICD, string pKQCDoan, string pMaICDP, string pKQCDoanP, string pDienBien, string pIDDienBien, string pMaDT, string pThangKT, string pNamKT, string pTaiKhoan, string pTenMay, DateTime pNgayChinh, string pMaThe, string pMaBV, string pMaCC, decimal pTuyen, string pDiaChi, decimal pPTThu, DateTime pNgayBD, DateTime pNgayKT, string pQuyen, string pSo, decimal pConThu, decimal pSoCon, string pTenDuDinh, string pMaNDD, decimal pSoConSong, string pSucKhoe, int pLoaiTT, int pVanChuyen,int pHthi,string pHoTenCha,string pNoiSinh,string pGhiChu,int pThetam, decimal pLan_sinh, decimal pSinhcon_phauthuat, decimal pSinhcon_duoi32tuan)
        {
            string sql, tbname;

            //Kiem tra data tu hien hanh hay lich su=========================
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                tbname = oTableName.tbl_c_ttcon;
            }
            else
            {
                tbname = oTableName.tbl_s_ttcon;
            }

            try
            {
                // Each column pairs by position with the placeholder at the same place in the
                // values list, so adding a field means adding it to both lists and binding a
                // parameter of the same name.
                sql = "insert into " + tbname + "(mabnme,mabame, makbme, thutu, maba, hoten, ngaysinh, tuoi, dvtuoi, " +
                    "gioitinh, giayks, chieucao, cannang, maicd, kqcdoan, maicdp, kqcdoanp, dienbien, iddienbien, " +
                    "madt, manv, thangkt, namkt, taikhoan, tenmay, ngaychinh,mathe, macc, mabvdk, tuyen, diachi, ptthu, ngaybd, ngaykt," +
                    "so, quyen, conthumay, socon, tendudinh, nguoidd, soconsong, suckhoe, loaitt, vanchuyen, hienthi, hotencha, noisinh, ghichu, thetam, lan_sinh, sinhcon_phauthuat, sinhcon_duoi32tuan) " +
                    " values (:mabnme, :mabame, :makbme, :ttcon, :maba, :hoten, :ngaysinh, :tuoi, :dvtuoi, :gioitinh, :giayks, :chieucao, :cannang, :maicd, :kqcdoan, " +
                    ":maicdp, :kqcdoanp, :dienbien, :iddienbien, :madt, :manv, :thangkt, :namkt, :taikhoan, :tenmay, :ngaychinh, :mathe, :macc, :mabv, :tuyen, :diachi, :ptthu, :ngaybd, :ngaykt," +
                    ":so, :quyen, :conthumay, :socon, :tendudinh, :nguoidd, :soconsong, :suckhoe, :loaitt, :vanchuyen, :hienthi, :hotencha, :noisinh, :ghichu, :thetam, :lan_sinh, :sinhcon_phauthuat, :sinhcon_duoi32tuan)";

                var cmd = new NpgsqlCommand(sql, bsConn);

                // Types are stated explicitly rather than inferred. ngaysinh and ngaychinh go as
                // Timestamp and keep the time of day, while ngaybd and ngaykt go as Date, which
                // drops it.
                cmd.Parameters.Add(":mabnme", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBNMe;
                cmd.Parameters.Add(":mabame", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBAMe;
                cmd.Parameters.Add(":makbme", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKBMe;
                cmd.Parameters.Add(":ttcon", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTTCon;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBaCon;
                cmd.Parameters.Add(":hoten", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHoTen;
                cmd.Parameters.Add(":ngaysinh", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgaySinh;
                cmd.Parameters.Add(":tuoi", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTuoi;
                cmd.Parameters.Add(":dvtuoi", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pDVTuoi;
                cmd.Parameters.Add(":gioitinh", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pGioiTinh;
                cmd.Parameters.Add(":giayks", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pGiayKS;
                cmd.Parameters.Add(":chieucao", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pChieuCao;
                cmd.Parameters.Add(":cannang", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pCanNang;
                cmd.Parameters.Add(":maicd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICD;
                cmd.Parameters.Add(":kqcdoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKQCDoan;
                cmd.Parameters.Add(":maicdp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICDP;
                cmd.Parameters.Add(":kqcdoanp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKQCDoanP;
                cmd.Parameters.Add(":dienbien", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDienBien;
                cmd.Parameters.Add(":iddienbien", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pIDDienBien;
                cmd.Parameters.Add(":madt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaDT;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThangKT;
                cmd.Parameters.Add(":namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNamKT;
                cmd.Parameters.Add(":taikhoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTaiKhoan;
                cmd.Parameters.Add(":tenmay", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTenMay;
                cmd.Parameters.Add(":ngaychinh", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgayChinh;
                cmd.Parameters.Add(":mathe", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaThe;
                cmd.Parameters.Add(":macc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaCC;
                cmd.Parameters.Add(":mabv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBV;
                cmd.Parameters.Add(":tuyen", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTuyen;
                cmd.Parameters.Add(":diachi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDiaChi;
                cmd.Parameters.Add(":ptthu", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pPTThu;
                cmd.Parameters.Add(":ngaybd", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBD;
                cmd.Parameters.Add(":ngaykt", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayKT;
                cmd.Parameters.Add(":so", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSo;
                cmd.Parameters.Add(":quyen", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pQuyen;
                cmd.Parameters.Add(":conthumay", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pConThu;
                cmd.Parameters.Add(":socon", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pSoCon;
                cmd.Parameters.Add(":tendudinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTenDuDinh;
                cmd.Parameters.Add(":nguoidd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNDD;
                cmd.Parameters.Add(":soconsong", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pSoConSong;
                cmd.Parameters.Add(":suckhoe", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSucKhoe;
                // The int arguments loaitt, vanchuyen and hienthi are sent with the Numeric type,
                // like the decimal fields.
                cmd.Parameters.Add(":loaitt", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pLoaiTT;
                cmd.Parameters.Add(":vanchuyen", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pVanChuyen;
                cmd.Parameters.Add(":hienthi", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pHthi;
                cmd.Parameters.Add(":hotencha", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHoTenCha;
                cmd.Parameters.Add(":noisinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNoiSinh;
                cmd.Parameters.Add(":ghichu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pGhiChu;
                // thetam is the only field bound as Smallint, though the argument is an int.
                cmd.Parameters.Add(":thetam", NpgsqlTypes.NpgsqlDbType.Smallint).Value = pThetam;
                // These three use AddWithValue, so Npgsql infers the type from the decimal
                // argument, which maps to numeric.
                cmd.Parameters.AddWithValue(":lan_sinh", pLan_sinh);
                cmd.Parameters.AddWithValue(":sinhcon_phauthuat", pSinhcon_phauthuat);
                cmd.Parameters.AddWithValue(":sinhcon_duoi32tuan", pSinhcon_duoi32tuan);
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Takes the same arguments as InsertTTCon and rewrites the columns in its SET list for the
        /// row found by the mother's three codes plus the child's maba and thutu; the key columns
        /// themselves are never changed here.
        /// </summary>
        public bool UpdateTTCon(string pMaBNMe, string pMaBAMe, string pMaKBMe, string pMaNV, string pTTCon, string pMaBaCon, string pHoTen, DateTime pNgaySinh, decimal pTuoi, decimal pDVTuoi, decimal pGioiTinh, string pGiayKS, decimal pChieuCao, decimal pCanNang, string pMaICD, string pKQCDoan, string pMaICDP, string pKQCDoanP, string pDienBien, string pIDDienBien, string pMaDT, string pThangKT, string pNamKT, string pTaiKhoan, string pTenMay, DateTime pNgayChinh, string pMaThe, string pMaBV, string pMaCC, decimal pTuyen, string pDiaChi, decimal pPTThu, DateTime pNgayBD, DateTime pNgayKT, string pQuyen, string pSo, decimal pConThu, decimal pSoCon, string pTenDuDinh, string pMaNDD, decimal pSoConSong, string pSucKhoe,int pLoaiTT,int pVanChuyen, int pHthi, string pHoTenCha, string pNoiSinh, string pGhiChu, int pThetam, decimal pLan_sinh, decimal pSinhcon_phauthuat, decimal pSinhcon_duoi32tuan)
        {
            string sql, tbname;

            //Kiem tra data tu hien hanh hay lich su=========================
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                tbname = oTableName.tbl_c_ttcon;
            }
            else
            {
                tbname = oTableName.tbl_s_ttcon;
            }

            try
            {
                // If no row matches the five keys, nothing changes and true is still returned; if
                // several rows share them, all receive the same values.
                sql = "UPDATE " + tbname + " SET " +
                       "        manv = :manv," +
                       "        hoten = :hoten," +
                       "       ngaysinh = :ngaysinh," +
                       "       tuoi = :tuoi," +
                       "       dvtuoi = :dvtuoi," +
                       "       gioitinh = :gioitinh, " +
                        "        giayks = :giayks, " +
                        "        chieucao = :chieucao, " +
                        "        cannang = :cannang, " +
                        "        maicd = :maicd, " +
                        "        kqcdoan = :kqcdoan, " +
                        "        maicdp = :maicdp, " +
                        "        kqcdoanp = :kqcdoanp, " +
                        "        dienbien = :dienbien, " +
                        "        iddienbien = :iddienbien, " +
                        "        madt = :madt, " +
                        "        taikhoan = :taikhoan, " +
                        "        tenmay = :tenmay, " +
                        "        ngaychinh = :ngaychinh, " +
                        "        mathe =:mathe, " +
                        "        macc =:macc, " +
                        "        mabvdk =:mabv, " +
                        "        tuyen =:tuyen, " +
                        "        diachi =:diachi, " +
                        "        ptthu =:ptthu, " +
                        "        ngaybd =:ngaybd, " +
                        "        ngaykt =:ngaykt, " +
                        "        so = :so, " +
                        "        quyen =:quyen, " +
                        "        conthumay =:conthumay, " +
                        "        socon =:socon, " +
                        "        tendudinh =:tendudinh, " +
                        "        nguoidd =:nguoidd, " +
                        "        soconsong =:soconsong, " +
                        "        suckhoe =:suckhoe, " +
                        "        loaitt =:loaitt, " +
                        "        vanchuyen =:vanchuyen, " +
                        "        hienthi =:hienthi, " +
                        "        hotencha =:hotencha, " +
                        "        noisinh =:noisinh, " +
                        "        ghichu =:ghichu, " +
                        "        thetam =:thetam, " +
                        "        lan_sinh =:lan_sinh, " +
                        "        sinhcon_phauthuat =:sinhcon_phauthuat, " +
                        "        sinhcon_duoi32tuan =:sinhcon_duoi32tuan " +
                       "  WHERE mabame = :mabame " +
                       "         AND mabnme = :mabnme " +
                       "        AND makbme = :makbme " +
                       "        AND maba = :maba " +
                       "        AND thutu = :ttcon ";




                var cmd = new NpgsqlCommand(sql, bsConn);

                // Bindings use the same names and types as InsertTTCon, so a value written by
                // either method is converted the same way.
                cmd.Parameters.Add(":mabnme", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBNMe;
                cmd.Parameters.Add(":mabame", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBAMe;
                cmd.Parameters.Add(":makbme", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKBMe;
                cmd.Parameters.Add(":ttcon", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTTCon;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBaCon;
                cmd.Parameters.Add(":hoten", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHoTen;
                cmd.Parameters.Add(":ngaysinh", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgaySinh;
                cmd.Parameters.Add(":tuoi", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTuoi;
                cmd.Parameters.Add(":dvtuoi", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pDVTuoi;
                cmd.Parameters.Add(":gioitinh", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pGioiTinh;
                cmd.Parameters.Add(":giayks", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pGiayKS;
                cmd.Parameters.Add(":chieucao", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pChieuCao;
                cmd.Parameters.Add(":cannang", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pCanNang;
                cmd.Parameters.Add(":maicd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICD;
                cmd.Parameters.Add(":kqcdoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKQCDoan;
                cmd.Parameters.Add(":maicdp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICDP;
                cmd.Parameters.Add(":kqcdoanp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKQCDoanP;
                cmd.Parameters.Add(":dienbien", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDienBien;
                cmd.Parameters.Add(":iddienbien", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pIDDienBien;
                cmd.Parameters.Add(":madt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaDT;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":taikhoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTaiKhoan;
                cmd.Parameters.Add(":tenmay", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTenMay;
                cmd.Parameters.Add(":ngaychinh", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgayChinh;
                cmd.Parameters.Add(":mathe", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaThe;
                cmd.Parameters.Add(":macc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaCC;
                cmd.Parameters.Add(":mabv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBV;
                cmd.Parameters.Add(":tuyen", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTuyen;
                cmd.Parameters.Add(":diachi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDiaChi;
                cmd.Parameters.Add(":ptthu", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pPTThu;
                cmd.Parameters.Add(":ngaybd", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBD;
                cmd.Parameters.Add(":ngaykt", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayKT;
                cmd.Parameters.Add(":so", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSo;
                cmd.Parameters.Add(":quyen", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pQuyen;
                cmd.Parameters.Add(":conthumay", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pConThu;
                cmd.Parameters.Add(":socon", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pSoCon;
                cmd.Parameters.Add(":tendudinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTenDuDinh;
                cmd.Parameters.Add(":nguoidd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNDD;
                cmd.Parameters.Add(":soconsong", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pSoConSong;
                cmd.Parameters.Add(":suckhoe", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSucKhoe;
                cmd.Parameters.Add(":loaitt", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pLoaiTT;
                cmd.Parameters.Add(":vanchuyen", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pVanChuyen;
                cmd.Parameters.Add(":hienthi", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pHthi;
                cmd.Parameters.Add(":hotencha", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHoTenCha;
                cmd.Parameters.Add(":noisinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNoiSinh;
                cmd.Parameters.Add(":ghichu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pGhiChu;
                cmd.Parameters.Add(":thetam", NpgsqlTypes.NpgsqlDbType.Smallint).Value = pThetam;
                cmd.Parameters.AddWithValue(":lan_sinh",pLan_sinh);
                cmd.Parameters.AddWithValue(":sinhcon_phauthuat", pSinhcon_phauthuat);
                cmd.Parameters.AddWithValue(":sinhcon_duoi32tuan", pSinhcon_duoi32tuan);

                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Reports whether the mother's record has non-deleted rows flagged toacon = 1 and linked
        /// to the child's record code in either the order table or the document table chosen by the
        /// month check. For example, no order row but one document row with makh = pMaBA and macon
        /// = pMaBACon gives an empty sql1, a non-empty sql2, and true.
        /// </summary>
        public bool KiemTraChiPhiCon(string pMaBN, string pMaBA,string pMaBACon)
        {
            string sql1, sql2, tbname1, tbname2;
            bool rt = true;

            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                tbname1 = oTableName.tbl_c_chidinhcls;
                tbname2 = oTableName.tbl_c_chungtu;
            }
            else
            {
                tbname1 = oTableName.tbl_s_chidinhcls;
                tbname2 = oTableName.tbl_s_chungtu;
            }
            // The order table keys the record by maba and the document table by makh. xoa = 0 is
            // tested directly, unlike the coalesce on toacon, so rows whose xoa is null are not
            // counted. A null result from GetTen becomes "" through ?. and ??.
            sql1 = GetTen("select maba from " + tbname1 + " where mabn='" + EscapeSqlLiteral(pMaBN) + "' and maba = '" + EscapeSqlLiteral(pMaBA) + "' and xoa = 0 and coalesce(toacon,0) = 1 and macon = '" + EscapeSqlLiteral(pMaBACon) + "' ")?.ToString() ?? "";
            sql2 = GetTen("select makh from " + tbname2 + " where mabn='" + EscapeSqlLiteral(pMaBN) + "' and makh = '" + EscapeSqlLiteral(pMaBA) + "' and xoa = 0 and coalesce(toacon,0) = 1 and macon = '" + EscapeSqlLiteral(pMaBACon) + "' ")?.ToString() ?? "";

            // A hit in either table is enough; only both lookups coming back empty gives false.
            if(sql1 != "" || sql2 !="")
            rt= true;
            else
            rt= false;

            return rt;
        }

        /// <summary>
        /// Soft-deletes a newborn by setting xoa and ngayxoa and overwriting taikhoan and tenmay
        /// with the deleting account and machine. Unlike deletePHCN, no audit entry is written.
        /// </summary>
        public bool DeleteTTCon(string pMaBNMe, string pMaBAMe, string pMaKBMe,string pMaBACon, DateTime pNgay, string pTaiKhoan,string pTenMay)
        {
            string sql,tbname;

            //Kiem tra data tu hien hanh hay lich su=========================
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                tbname = oTableName.tbl_c_ttcon;
            }
            else
            {
                tbname = oTableName.tbl_s_ttcon;
            }

            try
            {
                // The match does not include thutu, so every row for that child record under the
                // mother's three codes is marked; GetThongTinTreSoSinh then hides them through its
                // xoa filter.
                sql = "UPDATE " + tbname + " SET " +
                       "        xoa = 1," +
                       "        ngayxoa = :ngay," +
                       "       taikhoan = :taikhoan," +
                       "       tenmay = :tenmay" +
                       "  WHERE mabame = :mabame " +
                       "         AND mabnme = :mabnme " +
                       "        AND makbme = :makbme " +
                       "        AND maba = :maba ";




                var cmd = new NpgsqlCommand(sql, bsConn);

                cmd.Parameters.Add(":mabnme", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBNMe;
                cmd.Parameters.Add(":mabame", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBAMe;
                cmd.Parameters.Add(":makbme", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKBMe;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBACon;
                // The deletion time is bound as Timestamp, so its time of day is stored in
                // ngayxoa.
                cmd.Parameters.Add(":ngay", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgay;
                cmd.Parameters.Add(":taikhoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTaiKhoan;
                cmd.Parameters.Add(":tenmay", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTenMay;

                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// Returns the highest thutu for the mother's patient and record codes, always from
        /// current.ttcon rather than the table chosen by the month check. Deleted rows still count,
        /// since no xoa filter is applied, and the visit code is not part of the match.
        /// </summary>
        public object GetTTCon(string pMaBNMe,string pMaBAMe)
        {
            string sql = "";
            // SQL max over no matching rows still returns one row holding null rather than no row;
            // GetOneValue receives that result.
            sql = "select max(thutu) from current.ttcon where mabnme = '" + EscapeSqlLiteral(pMaBNMe) + "' and mabame = '" + EscapeSqlLiteral(pMaBAMe) + "' ";
                       
            return GetOneValue(sql);
        }
    }
}
