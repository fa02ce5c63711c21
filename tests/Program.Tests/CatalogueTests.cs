/*
 * Tests the catalogue classes against a live database. They cover services, sets and prices, ICD
 * codes, staff sign-in and duty, drugs and stock lots, protocols and doctor templates, general
 * lookups and beds. The seed methods Services, Icd, Staff and Drugs empty and refill the tables a
 * group of tests reads, and each test calls one of them or runs its own SQL before acting. Col
 * flattens a result column into strings, and Lines builds the drug-line tables the protocol
 * classes save.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using BusinessLogic;
using BusinessLogic.Classes;
using Xunit;

namespace Program.Tests
{
    public class CatalogueTests
    {
        /// <summary>
        /// Convert.ToString turns DBNull into an empty string. Row order is kept, so a test that
        /// does not sort relies on the order the class returns.
        /// </summary>
        static string[] Col(DataTable dt, string col)
        {
            return dt.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[col])).ToArray();
        }

        static void Services()
        {
            // C3 hangs under C1 through macha, C5 has gioitinh 0 and C6 has sudung 0. Every
            // service has the prices 10, 30 and 70 in giadan, giadan03 and giadan07, so a test can
            // tell which price a rule chose. Set B1 holds C1 and C2; set B2 holds only C5.
            Db.Exec("delete from current.system; insert into current.system values ('thongtu37', '0'), ('ngaytt37', '2016-07-01'),"
                + " ('thongtu02', '0'), ('ngaytt02', '01/03/2016'), ('cknoitru', '0');"
                + "delete from current.dmcls; delete from current.dmloaicls; delete from current.clskhoa; delete from current.dmbo; delete from current.bocls;"
                + "insert into current.dmloaicls values ('L1', 'Huyết học', 'XN');"
                + "insert into current.dmcls (macls, tencls, maloai, kho, macha, sudung, tt37, gioitinh, stt, sttxn, giadan, giadan03, giadan07) values"
                + " ('C1', 'Công thức máu', 'L1', 'XN', '', 1, 0, 2, 1, 1, 10, 30, 70), ('C2', 'Siêu âm', 'L1', 'CDHA', '', 1, 1, 2, 2, 1, 10, 30, 70),"
                + " ('C3', 'Hồng cầu', 'L1', 'XN', 'C1', 1, 0, 2, 3, 1, 10, 30, 70), ('C4', 'Khám', 'L1', 'KB', '', 1, 0, 2, 4, 1, 10, 30, 70),"
                + " ('C5', 'Soi tươi nữ', 'L1', 'XN', '', 1, 0, 0, 5, 1, 10, 30, 70), ('C6', 'Ngưng dùng', 'L1', 'XN', '', 0, 0, 2, 6, 1, 10, 30, 70);"
                + "insert into current.dmbo values ('B1', 'Bộ khám'), ('B2', 'Bộ nữ');"
                + "insert into current.bocls values ('B1', 'C1', 1, 0), ('B1', 'C2', 2, 3), ('B2', 'C5', 1, 1)");
        }

        [Fact]
        public void DmBo_lists_sets_with_their_services_for_the_patients_sex()
        {
            Services();

            // Both sets are listed, but with 0 as first argument B2's only line, C5 with gioitinh
            // 0, is expected to be left out.
            DataSet ds = new DmBo().GetDmBo(0, new DateTime(2026, 1, 5));

            Assert.Equal(2, ds.Tables[0].Rows.Count);
            DataRow b1 = ds.Tables[0].Select("mabo = 'B1'")[0];
            // Sets sit in Tables[0] and reach their lines through a DataSet relation named
            // ChiTiet.
            DataRow[] lines = b1.GetChildRows("ChiTiet");
            Assert.Equal(new[] { "C1", "C2" }, lines.Select(r => (string)r["macls"]).OrderBy(s => s));
            Assert.Equal(1m, lines.First(r => (string)r["macls"] == "C1")["soluong"]);
            Assert.Empty(ds.Tables[0].Select("mabo = 'B2'")[0].GetChildRows("ChiTiet"));
        }

        [Fact]
        public void Prices_follow_circular_37_by_the_admission_date()
        {
            Services();
            Db.Exec("update current.system set giatri = '2' where tents = 'thongtu37'");

            DataTable before = new DmBo().GetDmBo(1, new DateTime(2016, 6, 30)).Tables[1];
            DataTable after = new DmBo().GetDmBo(1, new DateTime(2016, 7, 1)).Tables[1];
            DataSet cls = new DmCLS().GetCLS(0, 1, new DateTime(2016, 4, 1));

            // With thongtu37 at '2', C2 (tt37 1) is expected at giadan03 (30) the day before
            // ngaytt37 and at giadan07 (70) from that day. C1 (tt37 0) keeps giadan (10) on both
            // dates.
            Assert.Equal(30m, before.Select("macls = 'C2'")[0]["giadan"]);
            Assert.Equal(70m, after.Select("macls = 'C2'")[0]["giadan"]);
            Assert.Equal(10m, before.Select("macls = 'C1'")[0]["giadan"]);
            // With 1 as second argument only C2 is expected, the one service with tt37 1. Its
            // price is 30 because the date falls before ngaytt37.
            Assert.Equal(new[] { "C2" }, Col(cls.Tables[0], "macls"));
            Assert.Equal(30m, cls.Tables[0].Rows[0]["giadan"]);
        }

        [Fact]
        public void DmCLS_lists_services_children_and_those_of_a_department()
        {
            Services();
            var dmCls = new DmCLS();

            DataSet all = dmCls.GetCLS();
            DataSet asked = dmCls.GetCLS(0, 0, new DateTime(2026, 1, 5));
            var k01 = new DataTable();
            k01.Columns.Add("macls");
            k01.Rows.Add("C1");
            k01.Rows.Add("C5");
            // UpdateCLSKHOA takes the department's services from the macls column, together with a
            // staff code.
            Assert.True(dmCls.UpdateCLSKHOA(k01, "K01", "NV1"));

            // Without arguments, GetCLS links C3 under C1 through ChiTiet, matching C3's macha.
            Assert.Equal("C3", all.Tables[0].Select("macls = 'C1'")[0].GetChildRows("ChiTiet").Single()["macls"]);
            // Only C1 is expected as a top-level service for this call, and its child C3 is
            // expected in the second table.
            Assert.Equal(new[] { "C1" }, Col(asked.Tables[0], "macls"));
            Assert.Equal(new[] { "C3" }, Col(asked.Tables[1], "macls"));
            Assert.Equal(new[] { "C1", "C5" }, Col(dmCls.getDMCLS_KHOA("K01"), "macls").OrderBy(s => s));
            // getDMCLS is expected to give C2 and C4, leaving out the assigned C1 and C5, the
            // child C3 and the unused C6.
            Assert.Equal(new[] { "C2", "C4" }, Col(dmCls.getDMCLS("K01"), "macls"));
            Assert.Equal(new[] { "C1" }, Col(dmCls.GetCLS_TheoKhoa(0, 0, new DateTime(2026, 1, 5), "K01").Tables[0], "macls"));
            // The argument is a ready-made list of quoted kho codes. Of the XN and CDHA rows, only
            // C6, the one with sudung 0, is expected to be missing.
            Assert.Equal(new[] { "C1", "C2", "C3", "C5" }, Col(dmCls.GetGBDichVu("'XN','CDHA'"), "macls"));
            Assert.Equal(new[] { "C3" }, Col(dmCls.GetCLSCon("C1", 1), "macls"));
            Assert.True(dmCls.DeleteCLSKHOA("K01"));
            Assert.Empty(dmCls.getDMCLS_KHOA("K01").Rows);
        }

        [Fact]
        public void UpdateCLSKHOA_with_a_bad_line_shows_the_error_and_keeps_the_old_rows()
        {
            Services();
            Db.Exec("insert into current.clskhoa values ('C1', 'K01', 'NV1')");
            var bad = new DataTable();
            // The table has ma instead of macls, which the test expects to make the update fail.
            bad.Columns.Add("ma");
            bad.Rows.Add("C2");
            // Db.Boxes is set to 0 here and expected at 1 after the failed call.
            Db.Boxes = 0;

            Db.Answer(DialogResult.OK);
            Assert.False(new DmCLS().UpdateCLSKHOA(bad, "K01", "NV1"));

            Assert.Equal(1, Db.Boxes);
            // The earlier C1 row is expected to survive, so a failed update leaves the
            // department's list as it was.
            Assert.Equal(new[] { "C1" }, Col(new DmCLS().getDMCLS_KHOA("K01"), "macls"));
        }

        [Fact]
        public void DmLoaiCLS_lists_kinds_and_service_stores()
        {
            Services();
            Db.Exec("delete from current.dmkhocls; insert into current.dmkhocls values ('XN', 'Xét nghiệm'), ('CDHA', 'Chẩn đoán hình ảnh')");

            Assert.Equal("Huyết học", new DmLoaiCLS().GetLoaiCLS().Rows[0]["tenloai"]);
            Assert.Equal(2, new DmLoaiCLS().GetKhoCLS().Rows.Count);
        }

        static void Icd()
        {
            // A00 and J18 are live and Z99 has xoa 1. phacdo flags A00 with 1 and J18 with 0, and
            // only A00 has giatri1nam 1. icdbacsi gives BS1 a personal J18 entry with the short
            // name VP.
            Db.Exec("delete from current.dmicd; delete from current.dmnhomicd; delete from current.dmplbenh; delete from current.phacdo;"
                + " delete from current.icdbacsi; delete from current.icdchuyenkhoa; delete from current.plbenhkhoa; delete from current.chuyenvien;"
                + "insert into current.dmnhomicd values ('N1', 'Nhiễm trùng'), ('N2', 'Hô hấp');"
                + "insert into current.dmplbenh values ('P1', 'Nội'), ('P2', 'Ngoại');"
                + "insert into current.dmicd (maicd, tenviet, tenanh, tenrieng, manhom, mapl, xoa, giatri1nam) values ('A00', 'Tả', 'Cholera', '', 'N1', 'P1', 0, 1), ('J18', 'Viêm phổi', 'Pneumonia', '', 'N2', 'P1', 0, 0),"
                + " ('Z99', 'Đã xóa', '', '', 'N2', 'P2', 1, 0);"
                + "insert into current.phacdo values ('A00', 1), ('J18', 0);"
                + "insert into current.icdbacsi values ('J18', 'Viêm phổi', 'Pneumonia', 'VP', 'P1', 'BS1');"
                + "insert into current.chuyenvien (maicd) values ('A00')");
        }

        [Fact]
        public void DmICD_and_PhacDo_list_codes_protocol_states_and_find_one()
        {
            Icd();
            var dmIcd = new DmICD();

            // Z99 is expected despite its xoa of 1, with the group name joined in as tennhom.
            Assert.Equal(new[] { "A00", "J18", "Z99" }, Col(dmIcd.GetICD(), "maicd"));
            Assert.Equal("Nhiễm trùng", dmIcd.GetICD().Rows[0]["tennhom"]);
            // GetPhatDo lists codes flagged 1. After PhacDo.Update sets J18 to 1, both codes are
            // listed and GetPhatDo0 is expected empty.
            Assert.Equal(new[] { "A00" }, Col(dmIcd.GetPhatDo(), "maicd"));
            Assert.True(new PhacDo().Update("J18", 1));
            Assert.Equal(new[] { "A00", "J18" }, Col(dmIcd.GetPhatDo(), "maicd"));
            Assert.Empty(dmIcd.GetPhatDo0().Rows);
            Assert.Equal("Tả", dmIcd.FindICD("A00")[1]);
            // An unknown code gives null, not an empty row.
            Assert.Null(dmIcd.FindICD("X00"));
            // With a doctor code, FindICD reads that doctor's icdbacsi entry, whose item 2 is the
            // short name; another doctor gets null.
            Assert.Equal("VP", dmIcd.FindICD("J18", "BS1")[2]);
            Assert.Null(dmIcd.FindICD("J18", "BS2"));
            Assert.True(dmIcd.KtGiaTri1Nam("A00"));
            Assert.False(dmIcd.KtGiaTri1Nam("J18"));
            Assert.Equal(2, new DmNhomICD().GetNhomICD().Rows.Count);
        }

        [Fact]
        public void ChonICD_keeps_a_departments_codes_and_its_disease_groups()
        {
            Icd();
            var chon = new ChonICD();
            // GetDMICD lists the codes the department has not chosen, without the deleted Z99. The
            // assertions below show the removed row is J18, so only A00 goes to Update.
            DataTable pick = chon.GetDMICD("K01");
            pick.Rows.RemoveAt(1);
            var pl = new DataTable();
            pl.Columns.Add("maicd"); pl.Columns.Add("taikhoan"); pl.Columns.Add("ngaydc"); pl.Columns.Add("tenmay");
            pl.Rows.Add("J18", "bs01", "2026-01-05", "may1");
            pl.Rows.Add("A00", "bs01", "2026-01-05", "may1");

            Assert.Equal(2, chon.GetNhomICD().Rows.Count);
            Assert.Equal(new[] { "P1", "P2" }, Col(chon.GetDMPLBenh(), "mapl"));
            Assert.Equal(2, chon.GetDMICD_PLBenh("P1").Rows.Count);
            Assert.True(chon.Update(pick, "K01"));
            Assert.Equal(new[] { "A00" }, Col(chon.GetICDChuyenKhoa("K01"), "maicd"));
            Assert.Equal(new[] { "J18" }, Col(chon.GetDMICD("K01"), "maicd"));
            Assert.True(chon.UpdateICDPLBenh(pl, "K01", "P1"));
            // The codes come back as A00, J18, although they were added the other way round.
            Assert.Equal(new[] { "A00", "J18" }, Col(chon.GetICDPLBenh("K01", "P1"), "maicd"));
            Assert.Equal(new[] { "J18" }, Col(chon.GetICDBacSi("BS1"), "maicd"));
            Assert.True(chon.Delete("K01"));
            Assert.Empty(chon.GetICDChuyenKhoa("K01").Rows);
        }

        static void Staff()
        {
            // BS1 and BS2 are active and BS3 has trangthai '0'. Passwords are stored as md5 hashes
            // made by the database, and only BS1 has a macv and a signature. BS2 is on duty on
            // may1 for module KB.
            Db.Exec("delete from current.dmnhanvien; delete from current.lichtruc;"
                + "insert into current.dmnhanvien (manv, holot, ten, taikhoan, matkhau, trangthai, duockham, madv, macv, macc_hanhnghe_cv2348, chuky) values"
                + " ('BS1', 'Nguyễn Văn', 'An', 'an', md5('123'), '1', '1', 'K01', 'CV1', 'CC1', '\\x0102'),"
                + " ('BS2', 'Trần Thị', 'Bình', 'binh', md5('456'), '1', '1', 'K01', null, '', null),"
                + " ('BS3', 'Lê', 'Cũ', 'cu', md5('789'), '0', '1', 'K01', null, 'CC3', null);"
                + "insert into current.lichtruc (manv, holot, ten, taikhoan, trangthai, tenmay, module, madv) values"
                + " ('BS2', 'Trần Thị', 'Bình', 'binh', 1, 'may1', 'KB', 'K01')");
        }

        [Fact]
        public void DmNhanVien_signs_in_lists_doctors_not_on_duty_and_changes_a_password()
        {
            Staff();
            var nv = new DmNhanVien();
            nv.dmnhanvien.Taikhoan = "an";
            nv.dmnhanvien.Manv = "BS2";

            // ktLogin looks staff up by Taikhoan and ktNhanVien by Manv, so the same object finds
            // BS1 and BS2.
            Assert.Equal("BS1", nv.ktLogin()["manv"]);
            Assert.Equal("binh", nv.ktNhanVien()["taikhoan"]);
            // Doctors on duty on the given machine and module are left out: BS2 is missing on may1
            // but listed on may2, and the inactive BS3 never appears.
            Assert.Equal(new[] { "BS1" }, Col(nv.GetDsBacSi("may1", "KB"), "manv"));
            Assert.Equal(new[] { "BS1", "BS2" }, Col(nv.GetDsBacSi("may2", "KB"), "manv").OrderBy(s => s));
            Assert.Equal(new[] { "BS1" }, Col(nv.GetDsBacSiTaiKhoa("KB", "K01"), "manv"));
            Assert.Equal("Bình", nv.GetTenBacSi("BS2")[2]);
            // The bytea literal of the seed comes back as the bytes 1 and 2.
            Assert.Equal(new byte[] { 1, 2 }, nv.getChuKy("BS1"));
            // UpdatePass is expected to write this hash for Manv BS2, not for the account an.
            // BS2's old password then fails, and the new check passes with the code in lower case.
            nv.dmnhanvien.Matkhau = "0cc175b9c0f1b6a831c399e269772661";
            Assert.True(nv.UpdatePass());
            Assert.True(nv.CheckPassWord("bs2", "a"));
            Assert.False(nv.CheckPassWord("BS2", "456"));
        }

        [Fact]
        public void ktLogin_of_a_retired_or_unknown_account_gives_empty_values()
        {
            Staff();
            var nv = new DmNhanVien();
            nv.dmnhanvien.Taikhoan = "cu";

            // An inactive staff row and an unknown account both give a row of empty strings, not
            // null.
            Assert.Equal("", nv.ktLogin()["manv"]);
            nv.dmnhanvien.Taikhoan = "khongco";
            Assert.Equal("", nv.ktLogin()["matkhau"]);
        }

        [Fact]
        public void ChonICD_reads_the_doctor_on_duty_and_checks_a_password()
        {
            Staff();
            var chon = new ChonICD();

            // An unknown machine gives an empty collection.
            Assert.Equal("BS2", chon.GetBSTruc("may1", "KB")["manv"]);
            Assert.Empty(chon.GetBSTruc("may9", "KB"));
            Assert.Equal("An", chon.GetChiTietTaiKhoan("an")["ten"]);
            Assert.Equal("BS1", chon.GetTenBacSi("BS1")[0]);
            // The plain password is expected to match BS1's seeded md5 hash, and one wrong
            // character fails.
            Assert.True(chon.CheckPassWord("BS1", "123"));
            Assert.False(chon.CheckPassWord("BS1", "124"));
        }

        static void Drugs()
        {
            // T1 (kho 01) has three lots in store 14, with toncuoi and tamxuat of 10 and 2, 5 and
            // 5, and 5 and 0, plus one TT lot for cabinet TT01. T2 (kho 06) is past its ngayhh, V1
            // is attached to T1 through psspkemtheo, and T3 has xoa 1.
            Db.Exec("delete from current.dmthuoc; delete from current.dmkho; delete from current.pstonkho; delete from current.psspkemtheo;"
                + " delete from current.dmtoathuoc; delete from current.dmnhomsp;"
                + "insert into current.dmthuoc (mahh, tenhh, dvt, tenhc, kho, xoa, theodon) values ('T1', 'Paracetamol', 'viên', 'paracetamol', '01', 0, 0),"
                + " ('T2', 'Cao ích mẫu', 'chai', 'ích mẫu', '06', 0, 0), ('V1', 'Bơm tiêm', 'cái', '', '03', 0, 0), ('T3', 'Thuốc xóa', 'viên', '', '06', 1, 0);"
                + "insert into current.dmkho (mahh, makho, bhyt, ngayhh, luuhanh, xoa) values ('T1', 'K1', 1, current_date + 30, '1', '0'),"
                + " ('T2', 'K1', 0, current_date - 30, '1', '0'), ('V1', 'K1', 1, null, '0', '0');"
                + "insert into current.dmtoathuoc (mahh, cachdung) values ('T1', 'uống sau ăn');"
                + "insert into current.psspkemtheo values ('T1', 'V1');"
                + "insert into current.pstonkho (mahh, khocp, madv, thangkt, namkt, giavat, giaxuat, handung, toncuoi, tamxuat, uutien) values"
                + " ('T1', '14', null, '01', '2026', 100, 120, '2027', 10, 2, '1'), ('T1', '14', null, '01', '2026', 90, 110, '2028', 5, 5, '0'),"
                + " ('T1', '14', null, '01', '2026', 80, 100, '2029', 5, 0, '2'), ('T1', 'TT', 'TT01', '01', '2026', 100, 120, '2027', 3, 0, '1');"
                + "insert into current.dmnhomsp values ('G1', 'Giảm đau', '01'), ('G2', 'Vật tư', '03'), ('G3', 'Đông y', '06')");
        }

        [Fact]
        public void DmThuoc_reads_drugs_their_stock_lots_attached_supplies_and_groups()
        {
            Drugs();
            var dm = new DmThuoc();

            // T2 and T3 share kho 06, but T3 has xoa 1 and is expected to fail.
            Assert.True(dm.KtThuocDuocLieu("T2"));
            Assert.False(dm.KtThuocDuocLieu("T3"));
            Assert.True(dm.KtVTKem("V1"));
            Assert.False(dm.KtVTKem("T1"));
            Assert.Equal("Bơm tiêm", dm.GetVTKem("T1").Rows[0]["tenhh"]);
            Assert.Equal("viên", dm.GetThuoc("T1").Rows[0]["dvt"]);
            // Of the store-14 lots, toncuoi less tamxuat is 8, 0 and 5. Three rows are expected
            // with the flag false and two with it true.
            Assert.Equal(3, dm.GetThuoc("T1", "01", "2026", false).Rows.Count);
            Assert.Equal(2, dm.GetThuoc("T1", "01", "2026", true).Rows.Count);
            // The lower-case code is still expected to match T1. Only the first-seeded lot comes
            // back, with toncuoi 8: the seeded 10 less the 2 in tamxuat.
            DataTable lots = dm.GetThuoc("t1", "14", "K1", "", "", "01", "2026", true, "");
            Assert.Equal(new[] { "2027" }, Col(lots, "handung"));
            Assert.Equal(8m, lots.Rows[0]["toncuoi"]);
            // With cabinet TT01 as the last argument, the TT lot is expected; asking for kho 06
            // gives nothing, since T1 is in kho 01.
            Assert.Equal(new[] { "2027" }, Col(dm.GetThuoc("T1", "", "K1", "01", "", "01", "2026", false, "TT01"), "handung"));
            Assert.Empty(dm.GetThuoc("T1", "14", "K1", "06", "", "01", "2026", false, "").Rows);
            // The supply V1 and the deleted T3 are expected to be absent.
            Assert.Equal(new[] { "T1", "T2" }, Col(dm.GetDSThuoc(), "mahh"));
            Assert.Equal(1, dm.GetDSThuoc().Rows[0]["thuocmoi"]);
            Assert.Equal("uống sau ăn", dm.GetTTThuoc("T1")["cachdung"]);
            // The supplies group G2 of kho 03 is expected to be absent.
            Assert.Equal(new[] { "Giảm đau", "Đông y" }, Col(dm.GetNhom(), "tennhom"));
        }

        [Fact]
        public void DMDoiTuong_and_BLBenhVien_list_categories_and_add_a_hospital_once()
        {
            Db.Exec("delete from current.dmdoituong; delete from current.dmbenhvien; delete from current.dmtinh;"
                + "insert into current.dmdoituong (madt, tendt, bhyt) values ('1', 'BHYT', 1), ('2', 'Thu phí', 0);"
                + "insert into current.dmbenhvien (mabv, tenbv, xoa) values ('79001', 'BV Chợ Rẫy', 0);"
                + "insert into current.dmtinh values ('79', 'TP HCM'), ('01', 'Hà Nội')");
            var bv = new BLBenhVien();
            bv.benhvien = new DataAccess.Entity.BenhVien("79002") { Tenbv = "BV Nhân dân" };

            Assert.Equal(2, new DMDoiTuong().GetDMDoiTuong().Rows.Count);
            Assert.Equal("BV Chợ Rẫy", bv.GetBenhVien("79001")[1]);
            Assert.Null(bv.GetBenhVien("79002"));
            Assert.Equal("Hà Nội", bv.GetTinh("01")[1]);
            // Two Inserts of the same code are expected to leave one row, with xoa 2.
            Assert.True(bv.Insert());
            Assert.True(bv.Insert());
            Assert.Equal(1L, Db.Scalar("select count(*) from current.dmbenhvien where mabv = '79002' and xoa = 2"));
        }

        /// <summary>
        /// Arguments come in threes per row (code, quantity, instruction). A count that is not a
        /// multiple of three throws an IndexOutOfRangeException on the last pass, and no arguments
        /// give an empty table with the three columns.
        /// </summary>
        static DataTable Lines(params object[] mahhSoluongChidinh)
        {
            var dt = new DataTable();
            dt.Columns.Add("mahh"); dt.Columns.Add("soluong", typeof(decimal)); dt.Columns.Add("chidinh");
            for (int i = 0; i < mahhSoluongChidinh.Length; i += 3)
                dt.Rows.Add(mahhSoluongChidinh[i], mahhSoluongChidinh[i + 1], mahhSoluongChidinh[i + 2]);
            return dt;
        }

        [Fact]
        public void ToaPhacDo_numbers_saves_changes_and_deletes_a_protocol_with_its_drugs()
        {
            Drugs();
            Db.Exec("delete from current.toaphacdo; delete from current.ctthuoc; delete from current.toabacsi;"
                + "insert into current.toaphacdo (matoa, tentoa) values ('PD0007', 'Cũ'), ('X1', 'Khác')");
            var pd = new ToaPhacDo();
            // From the existing PD0007, the next code is expected to be PD0008, with the number
            // padded to 4 digits; X1 has another prefix.
            pd.toaphacdo.Matoa = pd.GetMaToa("PD", 4);
            pd.toaphacdo.Tentoa = "Sốt";
            pd.toaphacdo.Ngayuong = 3;
            pd.toaphacdo.Chedoan = pd.toaphacdo.Sinhhoat = pd.toaphacdo.Ghichu = "";
            pd.toaphacdo.Toathuoc = Lines("T1", 6m, "ngày 2 lần", "T2", 1m, "tối");

            Assert.Equal("PD0008", pd.toaphacdo.Matoa);
            Assert.True(pd.Insert());
            Assert.Equal(new[] { "PD0007", "PD0008", "X1" }, Col(pd.GetPhacDo(), "matoa"));
            Assert.Equal(new[] { "Paracetamol", "Cao ích mẫu" }, Col(pd.GetThuocToaPhatDo("PD0008"), "tenhh"));
            Assert.Equal(2, new CTThuoc().GetThuoc("PD0008").Rows.Count);
            pd.toaphacdo.Toathuoc = Lines("T1", 4m, "sáng");
            pd.toaphacdo.Tentoa = "Sốt cao";
            // Update replaces the drug lines: only the single line with quantity 4 is expected.
            Assert.True(pd.Update());
            Assert.Equal(4m, new CTThuoc().GetThuoc("PD0008").Rows.Cast<DataRow>().Single()["soluong"]);
            Assert.Equal("Sốt cao", pd.GetPhacDoView().Select("matoa = 'PD0008'")[0]["tentoa"]);
            // Delete is expected to remove the protocol's ctthuoc lines too.
            Assert.True(pd.Delete());
            Assert.Equal(0L, Db.Scalar("select count(*) from current.ctthuoc where matoa = 'PD0008'"));
            Assert.Equal(new[] { "PD0007", "X1" }, Col(pd.GetPhacDo(), "matoa"));
            Assert.Empty(new CTThuoc().GetThuoc("").Rows);
        }

        [Fact]
        public void ToaPhacDo_saves_a_protocol_without_diet_activity_or_notes()
        {
            Db.Exec("delete from current.toaphacdo; delete from current.ctthuoc");
            var pd = new ToaPhacDo();
            pd.toaphacdo.Matoa = "PD0001";
            pd.toaphacdo.Tentoa = "Sốt";
            pd.toaphacdo.Toathuoc = Lines();

            Assert.True(pd.Insert());
            // Chedoan, Sinhhoat and Ghichu are never set. In PostgreSQL, text || null is null, so
            // an empty result shows that all three were stored as empty text.
            Assert.Equal("", Db.Scalar("select chedoan || sinhhoat || ghichu from current.toaphacdo where matoa = 'PD0001'"));
        }

        [Fact]
        public void ToaBacSi_keeps_a_doctors_templates_in_order_with_their_drugs()
        {
            Drugs();
            Db.Exec("delete from current.toaphacdo; delete from current.ctthuoc; delete from current.toabacsi; delete from current.ctthuocbs;"
                + "insert into current.toaphacdo (matoa, tentoa) values ('PD0001', 'Sốt'), ('PD0002', 'Ho')");
            var bs = new ToaBacSi();
            bs.toabacsi = new DataAccess.Entity.ToaBacSi { Manv = "BS1", Matoa = "M1", Diengiai = "Mẫu 1", Ngayuong = 2, Toabacsi = Lines("T1", 4m, "sáng") };
            Assert.True(bs.InsertToaMau());
            bs.toabacsi = new DataAccess.Entity.ToaBacSi { Manv = "BS1", Matoa = "PD0001", Ngayuong = 5, Toabacsi = Lines("T2", 1m, "tối") };
            // Insert(true) links the existing protocol PD0001 to BS1 with its own lines, and
            // Update then replaces them with two lines.
            Assert.True(bs.Insert(true));
            bs.toabacsi.Toabacsi = Lines("T2", 2m, "tối", "T1", 1m, "trưa");
            Assert.True(bs.Update());

            // GetToaMau is expected to list the template M1 but not the linked protocol;
            // GetToaMauBacSi lists both, M1 first.
            DataTable mau = bs.GetToaMau("BS1", 1, 1, 1);
            Assert.Equal(new[] { "M1" }, Col(mau, "matoa"));
            Assert.Equal(new[] { "M1", "PD0001" }, Col(new ToaPhacDo().GetToaMauBacSi("BS1"), "matoa"));
            Assert.Equal(new[] { "PD0001" }, Col(bs.GetToaPhacDo("BS1"), "matoa"));
            Assert.Equal(2, new CTThuocBS().GetThuocToaBs("BS1", "PD0001").Rows.Count);
            // Template lines are keyed by idtoabs, so the template's id is kept for later reads.
            int id = Convert.ToInt32(mau.Rows[0]["idtoabs"]);
            Assert.Equal("sáng", new CTThuocBS().GetThuocToaMauBs("BS1", id).Rows[0]["chidinh"]);
            Assert.Equal("BS1", new ToaPhacDo().GetPhacDoBacSi("BS1").Select("matoa = 'PD0001'")[0]["manv"]);

            // Each code is passed with its current place, PD0001 second and M1 first, and the two
            // are expected to swap.
            Assert.True(bs.moveUpDown("BS1", "PD0001", 2, "M1", 1));
            Assert.Equal(new[] { "PD0001", "M1" }, Col(new ToaPhacDo().GetToaMauBacSi("BS1"), "matoa"));
            bs.toabacsi = new DataAccess.Entity.ToaBacSi { Manv = "BS1", Idtoabs = id, Matoa = "M1", Diengiai = "Mẫu sửa", Toabacsi = Lines("T2", 9m, "x") };
            Assert.True(bs.UpdateToaMau());
            Assert.Equal(9m, new CTThuocBS().GetThuocToaMauBs("BS1", id).Rows.Cast<DataRow>().Single()["soluong"]);
            Assert.True(bs.DeleteToaMau());
            bs.toabacsi.Matoa = "PD0001";
            Assert.True(bs.Delete());
            // No rows are expected to remain in toabacsi or ctthuocbs.
            Assert.Equal(0L, Db.Scalar("select count(*) from current.toabacsi"));
            Assert.Equal(0L, Db.Scalar("select count(*) from current.ctthuocbs"));
        }

        [Fact]
        public void GetDM_reads_one_row_of_each_general_catalogue_by_its_code()
        {
            Staff();
            // In dmdoituong, row 1 has bhyt 1, row 2 has bhyt 0 and a null xoa, and row 3 has xoa
            // 1. Cabinet TT01 uses store KL1, whose khocpc is KC1.
            Db.Exec("delete from current.dmdantoc; delete from current.dmdoituong; delete from current.dmicd; delete from current.dmkhocp; delete from current.dmdonvi;"
                + " delete from current.dmchucvu; delete from current.dmchidinh;"
                + "insert into current.dmdantoc values ('01', 'Kinh'), ('02', 'Tày');"
                + "insert into current.dmdoituong (madt, tendt, bhyt, cothe, xoa) values ('1', 'BHYT', 1, 1, 0), ('2', 'Thu phí', 0, 0, null), ('3', 'Cũ', 0, 0, 1);"
                + "insert into current.dmicd (maicd, tenviet, xoa) values ('A00', 'Tả', 0), ('Z99', 'Đã xóa', 1);"
                + "insert into current.dmchucvu values ('CV1', 'Trưởng khoa');"
                + "insert into current.dmkhocp (khocp, diengiai, loai, noitru, khoaduoc, khocpc) values ('KL1', 'Kho lẻ', 2, 1, 1, 'KC1'), ('KC1', 'Kho chẵn', 1, 0, 1, null), ('KC2', 'Kho chẵn 2', 1, 0, 1, null);"
                + "insert into current.dmdonvi (madv, tendv, khocp, xoa) values ('TT01', 'Tủ trực', 'KL1', 0)");
            var dm = new GetDM();

            Assert.Equal("Tày", dm.GetDanToc("02")["tendt"]);
            // An unknown code gives a row of empty strings, not null.
            Assert.Equal("", dm.GetDanToc("09")["tendt"]);
            Assert.Equal(3, dm.GetDMDoiTuong().Rows.Count);
            // Row 2 passes the TP lookup and row 3 does not; the BH lookup is expected to find
            // only row 1, the one with bhyt 1.
            Assert.Equal("Thu phí", dm.GetDoiTuongTreEmTP("2")["tendt"]);
            Assert.Empty(dm.GetDoiTuongTreEmTP("3"));
            Assert.Equal("BHYT", dm.GetDoiTuongTreEmBH("1")["tendt"]);
            Assert.Empty(dm.GetDoiTuongTreEmBH("2"));
            Assert.Equal("Tả", dm.GetICD10("A00")["tenviet"]);
            Assert.Equal("", dm.GetICD10("Z99")["tenviet"]);
            // hoten joins holot and ten with a space. BS2, whose macv is null, is expected to give
            // an empty result.
            Assert.Equal("Nguyễn Văn An", dm.GetNhanVien("BS1")["hoten"]);
            Assert.Empty(dm.GetNhanVien("BS2"));
            // The second argument is a raw SQL condition written against the alias nv.
            Assert.Equal("Trưởng khoa", dm.GetNhanVien("BS1", "nv.madv = 'K01'")["tencv"]);
            Assert.Equal("BS1", dm.GetMaNV("an"));
            // Only the loai 1 stores KC1 and KC2 are expected, in a column named madv.
            Assert.Equal(new[] { "KC1", "KC2" }, Col(dm.GetDMKhoChan(), "madv"));
            Assert.Equal("KC1", dm.GetKhoTuTruc("79001", "", "TT01", 1)["khocpc"]);
            dm.insertLieuDung("1 viên", "K01");
            dm.insertLieuDung("2 viên", "K01");
            // The test takes Rows[0] as the first insert and id + 1 as the second, so it relies on
            // consecutive ids: the first row is renamed and the second is deleted.
            decimal id = Convert.ToDecimal(dm.getLieuDung("K01").Rows[0]["id"]);
            dm.updateLieuDung(id, "3 viên", "K01");
            dm.deleteLieuDung(id + 1);
            Assert.Equal(new[] { "3 viên" }, Col(dm.getLieuDung("K01"), "lieudung"));
        }

        [Fact]
        public void GetDM_moves_a_patient_to_another_bed_and_sees_who_holds_one()
        {
            // G1 is held by BN1/BA1 and G2 is free. BN1 and BN2 are both inpatients listed on G1,
            // and only BN2 has a dmbenhnhan row.
            Db.Exec("delete from current.dmgiuongbenh; delete from current.bnnoitru; delete from current.dmbenhnhan;"
                + "insert into current.dmgiuongbenh values ('G1', 'Giường 1', '1', 'K01', 'BN1', 'BA1', null), ('G2', 'Giường 2', '1', 'K01', '', '', null);"
                + "insert into current.bnnoitru (mabn, maba, makb, madv, sogiuong, ngayvv, ravien, namvien) values"
                + " ('BN1', 'BA1', 'KB1', 'K01', 'G1', '2026-01-02', 0, 1), ('BN2', 'BA2', 'KB2', 'K01', 'G1', '2026-01-03', 0, 1);"
                + "insert into current.dmbenhnhan (mabn, holot, ten) values ('BN2', 'Lê', 'Hai')");
            var dm = new GetDM();

            // The check is expected true for a patient other than G1's holder and false for the
            // holder.
            Assert.True(dm.checkGiuongBenh("G1", "K01", "BN9", "BA9"));
            Assert.False(dm.checkGiuongBenh("G1", "K01", "BN1", "BA1"));
            // Moving BN1 to G2 is expected to hand G1 to BN2, the other inpatient listed on it.
            dm.setMaGiuong("K01", "G2", "BN1", "BA1", 0, "G1", 1, null);

            Assert.Equal("G1:BN2/BA2 G2:BN1/BA1", Db.Scalar("select string_agg(ma_giuong || ':' || mabn || '/' || maba, ' ' order by ma_giuong) from current.dmgiuongbenh"));
            // The flag is expected true, and the table is expected to carry BN2's name from
            // dmbenhnhan.
            Tuple<bool, DataTable> nt = dm.getDMGiuongBenhNT("K01", "G1", "BN1", "BA1", "KB1");
            Assert.True(nt.Item1);
            Assert.Equal("Hai", nt.Item2.Rows[0]["ten"]);
        }
    }
}
