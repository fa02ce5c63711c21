/*
 * Reads and writes consultation headers and their member lists, plus print counts and lookups for
 * child records, in PostgreSQL through Npgsql. Many methods first pick a tbl_c_ or tbl_s_ table
 * name from oTableName depending on oCheckLogIn.CheckKetChuyen(strThang), so the shared strThang
 * field decides which table set those calls touch. Writes run parameterised NpgsqlCommands on the
 * shared bsConn. Reads build SQL text with values escaped by SqlText. A header is added by
 * InsertHoiChan, edited by UpdateHoiChan and hidden through XoaHoiChan's xoa flag, which
 * GetHoiChan filters on; member rows are tied to a header by its keys and id.
 */
using LibraryApp;
using Npgsql;
using NpgsqlTypes;
using System;
using System.Collections;
using System.Text;
using System.Data;
using System.Windows.Forms;

namespace DataAccess.Adapter
{
    public partial class ThongTinBenhNhanAdapter : PgFunctions
    {

        // Update mabac cho ma con
        public bool UpdateThongTinMe(string pMaBNMe, string pMaBAMe, string pMaKBMe, string pMaBaCon)
        {
            // Writes pMaBaCon into the mabac column of the row matching the mother's mabn, maba
            // and makb. If no row matches, nothing changes and the method still returns true,
            // because the affected-row count from ExecuteNonQuery is not checked.
            string query;
            string txtTable;

            // When CheckKetChuyen(strThang) is false the update goes to tbl_c_bnnoitru, otherwise
            // to tbl_s_bnnoitru. strThang is class state, so it must already hold the intended
            // value before this call.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                txtTable = oTableName.tbl_c_bnnoitru;
            else
                txtTable = oTableName.tbl_s_bnnoitru;

            try
            {
                query = "UPDATE " + txtTable + " SET " +
                      "        mabac = :mabac " +
                      "  WHERE maba = :maba " +
                      "        AND mabn = :mabn" +
                      "        AND makb = :makb ";

                // The command runs on the shared bsConn, which must already be open for
                // ExecuteNonQuery to succeed.
                NpgsqlCommand cmd = new NpgsqlCommand(query, bsConn);

                // Parameters are bound by name, so the order of these Add calls need not follow
                // the order of the placeholders in the SQL text.
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBNMe;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBAMe;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKBMe;
                cmd.Parameters.Add(":mabac", NpgsqlDbType.Varchar).Value = pMaBaCon;

                cmd.ExecuteNonQuery();

                return true;
            }
            catch (Exception ex)
            {
                // Any database error reaches the caller as an exception; the method never returns
                // false.
                throw ex;
            }
        }

        // 01/07/2013: Theo doi hoi chan
        public DataTable GetHoiChan(string pMaBN, string pMaBA, string pMaKB, int pLoaiHC)
        {
            string query;
            string txtTable, nhanvien;
            // Uses the same CheckKetChuyen(strThang) rule as InsertHoiChan, UpdateHoiChan and
            // XoaHoiChan. A record written under one result of that check is only found while
            // strThang gives the same result.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                txtTable = oTableName.tbl_c_hoichan;
            else
                txtTable = oTableName.tbl_s_hoichan;

            nhanvien = oTableName.tbl_dmnhanvien;
            query = "";
            // hthuc repeats hinhthuc with null turned into 0. tenct, tentk and tenbs join holot
            // and ten with a space; in PostgreSQL, || with a null operand yields null, so a
            // missing part makes the whole name null.
            query += " SELECT hc.*, COALESCE(hc.hinhthuc,0) as hthuc , nv.holot ||' '|| nv.ten as tenct, cv.tencv as cvchutoa, tk.holot ||' '|| tk.ten as tentk , cvtk.tencv as cvthuky, bs.holot ||' '|| bs.ten as tenbs, hc.taikhoan ";
            query += " FROM " + txtTable + " hc ";
            // The staff table is joined three times, as nv, tk and bs, once for each of mact, matk
            // and mabs. The LEFT OUTER joins keep the consultation row even when a code has no
            // staff match; the name and position columns are then null.
            query += " LEFT OUTER JOIN " + nhanvien + " nv ON hc.mact = nv.manv ";
            query += " LEFT OUTER JOIN current.dmchucvu cv ON nv.macv = cv.macv ";
            query += " LEFT OUTER JOIN " + nhanvien + " tk ON hc.matk = tk.manv ";
            query += " LEFT OUTER JOIN current.dmchucvu cvtk ON tk.macv = cvtk.macv ";
            query += " LEFT OUTER JOIN " + nhanvien + " bs ON hc.mabs = bs.manv ";
            // Keys are placed in the SQL text after SqlText doubles single quotes. A null key
            // becomes an empty literal, so it matches rows whose key is '' rather than rows whose
            // key is null.
            query += " WHERE mabn='" + SqlText(pMaBN) + "' AND maba ='" + SqlText(pMaBA) + "' AND makb ='" + SqlText(pMaKB) + "'";
            // Rows marked by XoaHoiChan (xoa = 1) drop out here, and a null xoa or loaihc counts
            // as 0. InsertHoiChan writes neither column, so a row it adds is returned for pLoaiHC
            // 0 whenever the table leaves both null.
            query += " AND COALESCE(xoa,0) = 0 AND COALESCE(loaihc,0) = " + pLoaiHC.ToString();
            return GetTable(query);
        }

        // Lay ma nhan vien theo taikhoan login
        public string GetManvByTaikhoanlv(string taiKhoan)
        {
            try
            {
                // Returns the manv of the staff row whose taikhoan equals the escaped account
                // name. It reads current.dmnhanvien by a fixed name rather than
                // oTableName.tbl_dmnhanvien, and runs through OTH.ClsPostgres.CmdPgSQL.GetString
                // instead of the inherited query helpers.
                return OTH.ClsPostgres.CmdPgSQL.GetString("SELECT manv FROM current.dmnhanvien WHERE taikhoan='" + SqlText(taiKhoan) +"';");
            }catch(Exception e)
            {
                throw e;
            }
        }

        // 01/07/2013: Danh sach hoi chan
        public DataTable GetDSThanhVienHoiChan(string pMaBN, string pMaBA, string pMaKB, string pID, string pThuKy_ChuToa)
        {
            string query;
            string txtTable, nhanvien;
            // Member rows come from tbl_c_dshoichan or tbl_s_dshoichan under the same strThang
            // rule as the header tables. They are tied to one consultation by mabn, maba, makb and
            // id together.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                txtTable = oTableName.tbl_c_dshoichan;
            else
                txtTable = oTableName.tbl_s_dshoichan;

            nhanvien = oTableName.tbl_dmnhanvien;

            // A non-empty pThuKy_ChuToa is pasted into the SQL unchanged after NOT IN. It must
            // therefore already be a complete parenthesised SQL list of quoted staff codes, for
            // example ('NV01','NV02') to leave those two out. An empty string takes the else
            // branch and returns every member.
            if (pThuKy_ChuToa != "")
            {
                // The nv join adds each member's full name as hoten plus macv, and the chucvu join
                // adds tencv. A member with no matching staff row still appears, with those
                // columns null.
                query = "SELECT hc.* , nv.holot ||' '|| nv.ten hoten, nv.macv, cv.tencv " +
                    " FROM " + txtTable + " hc " +
                    " LEFT OUTER JOIN " + nhanvien + " nv ON hc.manv = nv.manv " +
                    " LEFT OUTER JOIN current.dmchucvu cv ON nv.macv = cv.macv " +
                    " WHERE mabn='" + SqlText(pMaBN) + "' AND maba ='" + SqlText(pMaBA) + "' AND makb ='" + SqlText(pMaKB) + "' AND id = '" + SqlText(pID) + "' "+
                    " AND hc.manv NOT IN " + pThuKy_ChuToa;
            }
            else
            {
                query = "SELECT hc.* , nv.holot ||' '|| nv.ten hoten, nv.macv, cv.tencv " +
                    " FROM " + txtTable + " hc " +
                    " LEFT OUTER JOIN " + nhanvien + " nv ON hc.manv = nv.manv " +
                    " LEFT OUTER JOIN current.dmchucvu cv ON nv.macv = cv.macv " +
                    " WHERE mabn='" + SqlText(pMaBN) + "' AND maba ='" + SqlText(pMaBA) + "' AND makb ='" + SqlText(pMaKB) + "' AND id = '" + SqlText(pID) + "' ";
            }

            return GetTable(query);
        }

        /// <summary>
        /// Hàm thêm hội chẩn từng lần lẻ
        /// </summary>
        public bool InsertHoiChan(string pMaBN, string pMaBA, string pMaKB, string pID, DateTime pNgay, string pBuong, string pGiuong,
                                            string pMaCT, string pMaTK, string pMaBS,
                                            string pMaDV, decimal pNoiTru,
                                            string pMaICD, string pKQCDoan, string pMaICDP, string pKQCDoanP,
                                            string pThang, string pNam, string pTenMay, string pTaiKhoan,
                                            string pHopTai, string pTDHoiChan, string pYCHoiChan,
                                            string pTienSu, string pTinhTrang, string pChanDoanTD,
                                            string pDienBien, string pNguyenNhan,
                                            string pPhuongPhapDT, string pChamSoc, string pKetLuan, string pHuongDT_TT,
                                            int pHinhThuc, string pLyDo, string pIDDienBien)
        {
            string query;
            string txtTable;
            // Uses the same tbl_c/tbl_s choice as GetHoiChan. A row inserted into one table is not
            // seen by reads made while strThang selects the other.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                txtTable = oTableName.tbl_c_hoichan;
            }
            else
            {
                txtTable = oTableName.tbl_s_hoichan;
            }

            try
            {
                // Inserts one consultation header keyed by mabn, maba, makb and id. xoa, ngayxoa
                // and loaihc are not in the column list, so they take the table's default or null.
                query = "insert into " + txtTable + "(mabn,maba, makb, id, ngay, buong, giuong, mact, matk, mabs, " +
                    "          madv, noitru, maicd, kqcdoan, maicdp, kqcdoanp, thangkt, namkt, taikhoan, tenmay, " +
                    "          hoptai,tdhoichan, ychoichan, tiensu, tinhtrang, chandoantd, dienbien, nguyennhan, " +
                    "          huongdt, chamsoc, ketluan, huongdt2, hinhthuc, lydo, iddienbien ) " +
                    " values (:mabn, :maba, :makb, :id, :ngay, :buong, :giuong, :mact, :matk, :mabs, " +
                    "          :madv, :noitru, :maicd, :kqcdoan, :maicdp, :kqcdoanp, :thangkt, :namkt, :taikhoan, :tenmay, " +
                    "          :hoptai,:tdhoichan,:ychoichan,:tiensu,:tinhtrang,:chandoantd,:dienbien,:nguyennhan, " +
                    "         :huongdt,:chamsoc,:ketluan, :huongdt2, :hinhthuc, :lydo, :iddienbien)";

                NpgsqlCommand cmd = new NpgsqlCommand(query, bsConn);

                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":id", NpgsqlDbType.Varchar).Value = pID;
                // ngay is sent as a Timestamp, so the time of day in pNgay is stored along with
                // the date.
                cmd.Parameters.Add(":ngay", NpgsqlDbType.Timestamp).Value = pNgay;
                cmd.Parameters.Add(":buong", NpgsqlDbType.Varchar).Value = pBuong;
                cmd.Parameters.Add(":giuong", NpgsqlDbType.Varchar).Value = pGiuong;
                cmd.Parameters.Add(":mact", NpgsqlDbType.Varchar).Value = pMaCT;
                cmd.Parameters.Add(":matk", NpgsqlDbType.Varchar).Value = pMaTK;
                cmd.Parameters.Add(":mabs", NpgsqlDbType.Varchar).Value = pMaBS;
                cmd.Parameters.Add(":madv", NpgsqlDbType.Varchar).Value = pMaDV;
                cmd.Parameters.Add(":noitru", NpgsqlDbType.Numeric).Value = pNoiTru;
                cmd.Parameters.Add(":maicd", NpgsqlDbType.Varchar).Value = pMaICD;
                cmd.Parameters.Add(":kqcdoan", NpgsqlDbType.Varchar).Value = pKQCDoan;
                cmd.Parameters.Add(":maicdp", NpgsqlDbType.Varchar).Value = pMaICDP;
                cmd.Parameters.Add(":kqcdoanp", NpgsqlDbType.Varchar).Value = pKQCDoanP;
                cmd.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = pThang;
                cmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = pNam;
                cmd.Parameters.Add(":taikhoan", NpgsqlDbType.Varchar).Value = pTaiKhoan;
                cmd.Parameters.Add(":tenmay", NpgsqlDbType.Varchar).Value = pTenMay;
                cmd.Parameters.Add(":hoptai", NpgsqlDbType.Varchar).Value = pHopTai;
                cmd.Parameters.Add(":tdhoichan", NpgsqlDbType.Varchar).Value = pTDHoiChan;
                cmd.Parameters.Add(":ychoichan", NpgsqlDbType.Varchar).Value = pYCHoiChan;
                cmd.Parameters.Add(":tiensu", NpgsqlDbType.Varchar).Value = pTienSu;
                cmd.Parameters.Add(":tinhtrang", NpgsqlDbType.Varchar).Value = pTinhTrang;
                cmd.Parameters.Add(":chandoantd", NpgsqlDbType.Varchar).Value = pChanDoanTD;
                cmd.Parameters.Add(":dienbien", NpgsqlDbType.Varchar).Value = pDienBien;
                cmd.Parameters.Add(":nguyennhan", NpgsqlDbType.Varchar).Value = pNguyenNhan;
                // The column names do not follow the parameter names here: pPhuongPhapDT is stored
                // in huongdt and pHuongDT_TT in huongdt2. UpdateHoiChan keeps the same mapping, so
                // the two methods must change together.
                cmd.Parameters.Add(":huongdt", NpgsqlDbType.Varchar).Value = pPhuongPhapDT;
                cmd.Parameters.Add(":huongdt2", NpgsqlDbType.Varchar).Value = pHuongDT_TT;
                cmd.Parameters.Add(":chamsoc", NpgsqlDbType.Varchar).Value = pChamSoc;
                cmd.Parameters.Add(":ketluan", NpgsqlDbType.Varchar).Value = pKetLuan;
                cmd.Parameters.Add(":hinhthuc", NpgsqlDbType.Integer).Value = pHinhThuc;
                cmd.Parameters.Add(":lydo", NpgsqlDbType.Varchar).Value = pLyDo;
                cmd.Parameters.Add(":iddienbien", NpgsqlDbType.Varchar).Value = pIDDienBien;

                cmd.ExecuteNonQuery();

                return true;
            }
            catch (Exception ex)
            {
                // Errors, including a key clash on a repeated id if the table enforces one, reach
                // the caller as exceptions.
                throw ex;
            }
        }

        //Hàm update 1 hội chẩn
        public bool UpdateHoiChan(string pMaBN, string pMaBA, string pMaKB, string pID, DateTime pNgay, string pBuong, string pGiuong,
                                            string pMaCT, string pMaTK, string pMaBS,
                                            string pMaDV, decimal pNoiTru,
                                            string pMaICD, string pKQCDoan, string pMaICDP, string pKQCDoanP,
                                            string pThang, string pNam, string pTenMay, string pTaiKhoan,
                                            string pHopTai, string pTDHoiChan, string pYCHoiChan,
                                            string pTienSu, string pTinhTrang, string pChanDoanTD,
                                            string pDienBien, string pNguyenNhan,
                                            string pPhuongPhapDT, string pChamSoc, string pKetLuan, string pHuongDT_TT,
                                            int pHinhThuc, string pLyDo)
        {
            string query;
            string txtTable;
            // Must select the same table as the InsertHoiChan call that created the row. With a
            // different CheckKetChuyen result, the WHERE clause finds nothing and true is still
            // returned.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                txtTable = oTableName.tbl_c_hoichan;
            }
            else
            {
                txtTable = oTableName.tbl_s_hoichan;
            }

            try
            {
                // Overwrites every editable column of the single header matched by maba, mabn,
                // makb and id, so empty arguments clear stored values. The keys, iddienbien, xoa
                // and ngayxoa are never changed by this statement.
                query = "UPDATE " + txtTable + " SET " +
                "        ngay = :ngay, " +
                "        buong = :buong, " +
                "       giuong = :giuong, " +
                "       mact = :mact, " +
                "       matk = :matk, " +
                "       mabs = :mabs, " +
                "       madv = :madv, " +
                        "        noitru = :noitru, " +
                        "        maicd = :maicd, " +
                        "        kqcdoan = :kqcdoan, " +
                        "        maicdp = :maicdp, " +
                        "        kqcdoanp = :kqcdoanp, " +
                        "        thangkt = :thangkt, " +
                        "        namkt = :namkt, " +
                        "        taikhoan = :taikhoan, " +
                        "        tenmay = :tenmay, " +
                        "        hoptai = :hoptai, " +
                        "        tdhoichan = :tdhoichan, " +
                        "        ychoichan = :ychoichan, " +
                        "        tiensu = :tiensu, " +
                        "        tinhtrang = :tinhtrang, " +
                        "        chandoantd = :chandoantd, " +
                        "        dienbien = :dienbien, " +
                        "        nguyennhan = :nguyennhan, " +
                        "        huongdt = :huongdt, " +
                        "        huongdt2 = :huongdt2, " +
                        "        chamsoc = :chamsoc, " +
                        "        hinhthuc = :hinhthuc, " +
                        "        ketluan = :ketluan, " +
                        "        lydo = :lydo " +
                        "  WHERE maba = :maba " +
                        "         AND mabn = :mabn" +
                        "        AND makb = :makb" +
                        "        AND id = :id ";

                NpgsqlCommand cmd = new NpgsqlCommand(query, bsConn);

                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":id", NpgsqlDbType.Varchar).Value = pID;
                cmd.Parameters.Add(":ngay", NpgsqlDbType.Timestamp).Value = pNgay;
                cmd.Parameters.Add(":buong", NpgsqlDbType.Varchar).Value = pBuong;
                cmd.Parameters.Add(":giuong", NpgsqlDbType.Varchar).Value = pGiuong;
                cmd.Parameters.Add(":mact", NpgsqlDbType.Varchar).Value = pMaCT;
                cmd.Parameters.Add(":matk", NpgsqlDbType.Varchar).Value = pMaTK;
                cmd.Parameters.Add(":mabs", NpgsqlDbType.Varchar).Value = pMaBS;
                cmd.Parameters.Add(":madv", NpgsqlDbType.Varchar).Value = pMaDV;
                cmd.Parameters.Add(":noitru", NpgsqlDbType.Numeric).Value = pNoiTru;
                cmd.Parameters.Add(":maicd", NpgsqlDbType.Varchar).Value = pMaICD;
                cmd.Parameters.Add(":kqcdoan", NpgsqlDbType.Varchar).Value = pKQCDoan;
                cmd.Parameters.Add(":maicdp", NpgsqlDbType.Varchar).Value = pMaICDP;
                cmd.Parameters.Add(":kqcdoanp", NpgsqlDbType.Varchar).Value = pKQCDoanP;
                cmd.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = pThang;
                cmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = pNam;
                cmd.Parameters.Add(":taikhoan", NpgsqlDbType.Varchar).Value = pTaiKhoan;
                cmd.Parameters.Add(":tenmay", NpgsqlDbType.Varchar).Value = pTenMay;
                cmd.Parameters.Add(":hoptai", NpgsqlDbType.Varchar).Value = pHopTai;
                cmd.Parameters.Add(":tdhoichan", NpgsqlDbType.Varchar).Value = pTDHoiChan;
                cmd.Parameters.Add(":ychoichan", NpgsqlDbType.Varchar).Value = pYCHoiChan;
                cmd.Parameters.Add(":tiensu", NpgsqlDbType.Varchar).Value = pTienSu;
                cmd.Parameters.Add(":tinhtrang", NpgsqlDbType.Varchar).Value = pTinhTrang;
                cmd.Parameters.Add(":chandoantd", NpgsqlDbType.Varchar).Value = pChanDoanTD;
                cmd.Parameters.Add(":dienbien", NpgsqlDbType.Varchar).Value = pDienBien;
                cmd.Parameters.Add(":nguyennhan", NpgsqlDbType.Varchar).Value = pNguyenNhan;
                // Same huongdt and huongdt2 mapping as InsertHoiChan: pPhuongPhapDT goes to
                // huongdt and pHuongDT_TT to huongdt2.
                cmd.Parameters.Add(":huongdt", NpgsqlDbType.Varchar).Value = pPhuongPhapDT;
                cmd.Parameters.Add(":huongdt2", NpgsqlDbType.Varchar).Value = pHuongDT_TT;
                cmd.Parameters.Add(":chamsoc", NpgsqlDbType.Varchar).Value = pChamSoc;
                cmd.Parameters.Add(":ketluan", NpgsqlDbType.Varchar).Value = pKetLuan;
                cmd.Parameters.Add(":hinhthuc", NpgsqlDbType.Integer).Value = pHinhThuc;
                cmd.Parameters.Add(":lydo", NpgsqlDbType.Varchar).Value = pLyDo;


                cmd.ExecuteNonQuery();

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // 2013: Insert dshc
        public bool InsertDSHoiChan(string pMaBN, string pMaBA, string pMaKB, string pID, string pMaNV, string pGhiChu)
        {
            string query;
            string txtTable;
            // Member inserts follow the same strThang table rule as GetDSThanhVienHoiChan, which
            // reads them back.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                txtTable = oTableName.tbl_c_dshoichan;
            }
            else
            {
                txtTable = oTableName.tbl_s_dshoichan;
            }

            try
            {
                // Adds one member row for staff pMaNV under consultation pID. The method does not
                // look for an existing row with the same id and manv; KTDanhSachHoiChan answers
                // that question.
                query = "insert into " + txtTable + "(mabn,maba, makb, id, manv, ghichu) " +
                    " values (:mabn, :maba, :makb, :id, :manv, :ghichu)";

                NpgsqlCommand cmd = new NpgsqlCommand(query, bsConn);

                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":id", NpgsqlDbType.Varchar).Value = pID;
                cmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":ghichu", NpgsqlDbType.Varchar).Value = pGhiChu;

                cmd.ExecuteNonQuery();

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //Kiểm tra nhân viên tồn tại trong dshc có id trước đó hay chưa?
        public bool KTDanhSachHoiChan(string pID, string pMaNV)
        {
            bool kq = false;
            // Matches only id and manv, not mabn, maba or makb. It therefore answers true if the
            // staff code appears under that id for any record. The table follows the same strThang
            // rule as InsertDSHoiChan.
            string cmdText = " select * from " + (!oCheckLogIn.CheckKetChuyen(strThang) ? oTableName.tbl_c_dshoichan : oTableName.tbl_s_dshoichan) + " where  id = '" + SqlText(pID) + "' AND manv ='" + SqlText(pMaNV) + "'";
            Hashtable rsName = GetOneRow(cmdText);
            // True only when GetOneRow returns a row holding at least one column. A null result
            // and an empty Hashtable both mean not found.
            if (rsName != null && rsName.Count > 0)
                kq = true;
            else
                kq = false;

            return kq;
        }

        // Xoa hoi chan
        public bool XoaHoiChan(string pMaBN, string pMaBA, string pMaKB, string pHoTen, string pID, DateTime pNgayXoa,
                                    decimal pNoiTru, string pTenMay, string pTaiKhoan)
        {
            string query;
            string txtTable;
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                txtTable = oTableName.tbl_c_hoichan;
            }
            else
            {
                txtTable = oTableName.tbl_s_hoichan;
            }

            try
            {
                // Marks the header instead of deleting it. xoa becomes 1 and ngayxoa takes
                // pNgayXoa, which is what GetHoiChan's COALESCE(xoa,0) = 0 filter uses to hide it.
                // The member rows in dshoichan are not touched.
                query = "UPDATE " + txtTable + " SET " +
                        "        xoa = :xoa, " +
                        "        ngayxoa = :ngayxoa " +
                        "  WHERE maba = :maba " +
                        "         AND mabn = :mabn" +
                        "        AND makb = :makb" +
                        "        AND id = :id ";

                NpgsqlCommand cmd = new NpgsqlCommand(query, bsConn);

                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":xoa", NpgsqlDbType.Integer).Value = 1;
                cmd.Parameters.Add(":id", NpgsqlDbType.Varchar).Value = pID;
                cmd.Parameters.Add(":ngayxoa", NpgsqlDbType.Timestamp).Value = pNgayXoa;

                cmd.ExecuteNonQuery();

                // After the update, a log entry is written with the account, the machine name, a
                // fixed action text and code, and a detail string built from the id, maba and
                // patient name. The class field trans is passed along.
                ClsOtherMethods.GhiNhatKy(pTaiKhoan, pTenMay, "Xóa phiếu biên bản hội chẩn", "", "10",
                    "ID: " + pID + ", Mã BA: " + pMaBA + " - " + pHoTen, trans);

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // Xoa ds hoi chan
        public bool DelDSHoiChan(string pMaBN, string pMaBA, string pMaKB, string pID, string pMaNV)
        {
            string query;
            string txtTable;
            if (!oCheckLogIn.CheckKetChuyen(strThang))
            {
                txtTable = oTableName.tbl_c_dshoichan;
            }
            else
            {
                txtTable = oTableName.tbl_s_dshoichan;
            }

            try
            {
                // Unlike XoaHoiChan, this removes the member row outright. All five keys must
                // match, so the same staff code under another id or record stays.
                query = "delete from " + txtTable + " where mabn = :mabn AND maba = :maba and makb = :makb and id = :id and manv = :manv";

                NpgsqlCommand cmd = new NpgsqlCommand(query, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":id", NpgsqlDbType.Varchar).Value = pID;
                cmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
              

                cmd.ExecuteNonQuery();

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // Ham: Kiem tra trung ma the du phong
        public bool KTTrungMaTheCon(string pMaThe)
        {
            string str = "";
            string cmdText = " SELECT mathe FROM current.ttcon "+
            " WHERE mathe ='" + SqlText(pMaThe)+ "'";
            // Appending "" turns a null result into "", and the method returns true only when a
            // non-empty mathe comes back. For example, an empty pMaThe can only match a row whose
            // mathe is '', and that still yields false.
            str = GetOneValue(cmdText)+ "";
            if (str== "")
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        // Kiem tra tinh trang cua con
        public bool KTThongTinConDaTT(string pMaBACon)
        {
            string str = "";
            // Only rows of current.ttcon whose maba equals pMaBACon and whose madt is '03' count.
            // Any other madt, or no row at all, gives false.
            string cmdText = " SELECT maba FROM current.ttcon "+
            " WHERE maba ='" + SqlText(pMaBACon)+ "' AND madt ='03'";
            str = GetOneValue(cmdText)+ "";
            if (str== "")
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        // Mã chữ cái
        public bool KTChuCai(string pMaCC)
        {
            string str = "";
            // Existence test on current.dmchucai by macc, with the same null-to-empty handling as
            // KTTrungMaTheCon.
            string cmdText = " SELECT macc FROM current.dmchucai  WHERE macc ='" + SqlText(pMaCC) + "'";
            str = GetOneValue(cmdText) + "";
            if (str == "")
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        // ma quyen loi
        public bool KTMaQuyenLoi(string pMaQL)
        {
            string str = "";
            // Also reads current.dmchucai, here by its maql column. pMaQL is accepted only when
            // some dmchucai row carries that exact value in maql.
            string cmdText = " SELECT maql FROM current.dmchucai " +
            " WHERE maql ='" + SqlText(pMaQL) + "'";
            str = GetOneValue(cmdText) + "";
            if (str == "")
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        // Update quan he
        public bool UpdateQuanHe(string pMaBN, string pMaBA, string pMaKB, string pLoaiQH,
                                string pHoTenQH, string pDiaChiQH, string pDienThoaiQH, string pCMNDQH)
        {
            string query;
            // Always writes to tbl_c_psdangky; unlike the consultation methods, it does not
            // consult CheckKetChuyen(strThang).
            string txtTable = oTableName.tbl_c_psdangky;
            try
            {
                // Replaces all five relation fields at once on the row matched by maba, mabn and
                // makb. Passing an empty string for one field clears it instead of leaving it
                // unchanged.
                query = "UPDATE " + txtTable + " SET " +
                      "        loaiqh = :loaiqh, " +
                      "        hotenqh = :hotenqh, " +
                      "       diachiqh = :diachiqh, " +
                      "        dienthoaiqh = :dienthoaiqh, " +
                      "        cmndqh = :cmndqh " +
                      "  WHERE maba = :maba " +
                      "        AND mabn = :mabn" +
                      "        AND makb = :makb ";

                NpgsqlCommand cmd = new NpgsqlCommand(query, bsConn);

                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":loaiqh", NpgsqlDbType.Varchar).Value = pLoaiQH;
                cmd.Parameters.Add(":hotenqh", NpgsqlDbType.Varchar).Value = pHoTenQH;
                cmd.Parameters.Add(":diachiqh", NpgsqlDbType.Varchar).Value = pDiaChiQH;
                cmd.Parameters.Add(":dienthoaiqh", NpgsqlDbType.Varchar).Value = pDienThoaiQH;
                cmd.Parameters.Add(":cmndqh", NpgsqlDbType.Varchar).Value = pCMNDQH;

                cmd.ExecuteNonQuery();

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // Voi cac con de mo: Lay thong tin khoa
        public Hashtable GetKhoaVV(string pMaBN, string pMaBA)
        {
            // Implicit inner join of current.bnnoitru with current.dmdonvi on madvvv = madv. A
            // record whose madvvv has no match in dmdonvi yields no row, and GetOneRow then has
            // nothing to return. Both tables are named directly rather than through oTableName.
            string cmdText = " select nt.madvvv, dv.tendv "+
            " from current.bnnoitru nt, current.dmdonvi dv "+
            " where mabn = '" + SqlText(pMaBN) + "'        AND maba ='" + SqlText(pMaBA) + "'"+
            "       AND nt.madvvv=dv.madv ";
            return GetOneRow(cmdText);
        }

        // 2014/01/23: Cap nhat so lan in
        public void UpdateSoLanIn(string pMaBNMe, string pMaBACon)
        {
            try
            {
                // The increment is done inside the UPDATE rather than by reading and writing back,
                // so each call adds exactly one: for example, 2 becomes 3. A null solanin stays
                // null, because null + 1 is null in SQL.
                string query = " UPDATE current.ttcon SET solanin = solanin + 1 "+
                " WHERE mabnme = :mabnme   AND maba = :maba";
                NpgsqlCommand cmd = new NpgsqlCommand(query, bsConn);
                // A null argument is bound as an empty string, so the condition compares with ''
                // instead of with null; an equality test against null never matches.
                cmd.Parameters.Add(":mabnme", NpgsqlDbType.Varchar).Value = pMaBNMe ?? "";
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBACon ?? "";

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sets solanin to pSoLan outright. For instance, pSoLan 0 resets the count, and the next
        /// call to the two-argument overload then makes it 1.
        /// </summary>
        public void UpdateSoLanIn(string pMaBNMe, string pMaBACon, int pSoLan)
        {
            try
            {
                string query = " UPDATE current.ttcon SET solanin = :solanin WHERE mabnme = :mabnme   AND maba = :maba";
                NpgsqlCommand cmd = new NpgsqlCommand(query, bsConn);
                cmd.Parameters.Add(":solanin", NpgsqlDbType.Integer).Value = pSoLan;
                // Null keys become "" exactly as in the incrementing overload, so both overloads
                // address the same row.
                cmd.Parameters.Add(":mabnme", NpgsqlDbType.Varchar).Value = pMaBNMe ?? "";
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBACon ?? "";

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads back solanin for the same mabnme and maba pair. SqlText turns a null key into an
        /// empty literal, which lines up with the "" the update overloads bind for null.
        /// </summary>
        public Hashtable GetSoLanIn(string pMaBNMe, string pMaBACon)
        {
            string cmdText = " select solanin "+
            " from current.ttcon where mabnme = '" + SqlText(pMaBNMe) + "'"+
            "        AND maba ='" + SqlText(pMaBACon) + "'";
            return GetOneRow(cmdText);
        }

        /// <summary>
        /// Escapes text for a single-quoted SQL literal by doubling each apostrophe: "a'b" becomes
        /// "a''b", which PostgreSQL reads back as a'b. null is returned as null, and C#
        /// concatenation then treats it as an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
