/*
 * Integration tests that drive the inpatient business classes (ThongTinBenhNhan, BenhNhan,
 * ChinhThongTin, HSBA, BL2163, BLCapSoCT, _InBenhAn, TomTatBA, _TongKetBenhAn) against real tables
 * through the Db helper, then check the results with Db.Scalar queries or with the classes' own
 * getters. Most tests start from Patients(), which clears and reseeds the shared tables of the
 * current schema, and then clear and fill whatever other tables that test reads. Several tests
 * insert a thangkt row with ketchuyen true to close 12/2026, and then check that writes land in
 * the store schema instead of current. Because every test rewrites the same tables, the tests
 * depend on running one at a time against a dedicated database.
 */
using System;
using System.Data;
using System.Windows.Forms;
using BusinessLogic.Classes;
using Xunit;

namespace Program.Tests
{
    public class PatientRecordTests
    {
        /// <summary>
        /// Two insurance card numbers used as mathe values. The1 is seeded on BN1's stay by
        /// Patients(), and The2 is assigned later by the card-change and second-card tests.
        /// </summary>
        const string The1 = "DN4797900000001", The2 = "HC4797900000002";
        /// <summary>
        /// Validity window of the cards, covering all of 2026, passed wherever a card's from and to
        /// dates are needed.
        /// </summary>
        static readonly DateTime D1 = new DateTime(2026, 1, 1), D2 = new DateTime(2026, 12, 31);

        /// <summary>
        /// Fails the test unless the table has exactly one row, and returns that row for field
        /// checks.
        /// </summary>
        static DataRow One(DataTable t) => (DataRow)Assert.Single(t.Rows);

        /// <summary>Two inpatients of December 2026: BN1 (insured, Khoa Nội) and BN2 (paying, Khoa Ngoại).</summary>
        static void Patients()
        {
            // Deletes before inserting, so repeated runs start from the same two stays. The delete
            // list covers only these shared tables, so each test clears any other table it reads
            // itself. BN2 gets an empty mathe, which is what makes it the uninsured case in the
            // card tests.
            Db.Exec("delete from current.dmbenhnhan; delete from current.bnnoitru; delete from current.psdangky; delete from current.dmdoituong;"
                + "delete from current.dmdonvi; delete from current.dmgioitinh; delete from current.dmthebhyt; delete from current.chinhdoituong;"
                + "delete from current.nhatky; delete from current.chungtu; delete from current.thangkt; delete from current.chidinhcls;"
                + "insert into current.dmbenhnhan (mabn, holot, ten, ngaysinh, gioitinh, diachi) values"
                + " ('BN1', 'Nguyễn Văn', 'An', '1980-05-01', 1, 'Q1'), ('BN2', 'Trần Thị', 'Bình', '1990-02-03', 0, 'Q3');"
                + "insert into current.bnnoitru (mabn, maba, makb, ngayvv, madv, madt, mathe) values"
                + " ('BN1', 'BA1', 'KB1', '2026-12-01 08:00', 'K01', 'BH', '" + The1 + "'), ('BN2', 'BA2', 'KB2', '2026-12-03 09:00', 'K02', 'TP', '');"
                + "insert into current.psdangky (mabn, maba, makb, tuoi, dvttuoi, madt, mathe, loaiqh, hotenqh) values"
                + " ('BN1', 'BA1', 'KB1', 46, 1, 'BH', '" + The1 + "', 'Vợ', 'Lê Thị Cúc'), ('BN2', 'BA2', 'KB2', 36, 1, 'TP', '', 'Chồng', 'Phạm Văn Dũng');"
                + "insert into current.dmdoituong (madt, tendt, bhyt) values ('BH', 'Bảo hiểm', 1), ('TP', 'Thu phí', 0);"
                + "insert into current.dmdonvi (madv, tendv) values ('K01', 'Khoa Nội'), ('K02', 'Khoa Ngoại');"
                + "insert into current.dmgioitinh values (0, 'Nữ'), (1, 'Nam')");
        }

        /// <summary>
        /// Covers read, miss and update of the admission record in an open month, and then the same
        /// update after the month is closed.
        /// </summary>
        [Fact]
        public void ThongTinBenhNhan_reads_and_corrects_the_admission_record()
        {
            Patients();
            // The constructor takes the accounting month as "MM/yyyy" followed by the stay keys.
            // The getters below are still given their keys explicitly.
            var ttbn = new ThongTinBenhNhan("12/2026", "BN1", "BA1", "KB1");

            var ht = ttbn.GetThongTinBenhNhan("BN1", "BA1", "KB1");
            Assert.Equal("An", ht["ten"]);
            Assert.Equal("Nam", ht["tengioitinh"]);
            Assert.Equal("Bảo hiểm", ht["tendt"]);
            // dvttuoi 1 in psdangky reads back as the age-unit name "Năm".
            Assert.Equal("Năm", ht["tendvtuoi"]);
            // A key that matches no stay (BA2 paired with BN1) gives an empty row collection
            // rather than throwing.
            Assert.Empty(ttbn.GetThongTinBenhNhan("BN1", "BA2", "KB1"));
            // With no payment rows seeded, GetLuongTT yields 0.
            Assert.Equal(0d, ttbn.GetLuongTT("BN1", "BA1"));

            // Positional arguments whose order has to match the method's signature. The gender,
            // birth date, age and unit come first, and the relative's data and the trailing 1 /
            // 2010 date / 16 group come near the end.
            ttbn.UpdateThongTinBenhNhan("BN1", "BA1", "KB1", "Nguyễn Văn", "Anh", 1, new DateTime(1980, 5, 1), 46, 1, "VN", "Q5", "0909", "", "", "01",
                "", "", "", "", "BH", The1, D1, D2, "79001", "Con", "Nguyễn Văn Bé", "Q5", "0908", "", 1, new DateTime(2010, 1, 1), 16);

            ht = ttbn.GetThongTinBenhNhan("BN1", "BA1", "KB1");
            Assert.Equal("Anh", ht["ten"]);
            Assert.Equal("Q5", ht["diachi"]);
            // loaigoi takes the 1 passed near the end of the argument list above.
            Assert.Equal(1, ht["loaigoi"]);
            Assert.Equal("Nguyễn Văn Bé", ttbn.getThongTinNguoiThan("BN1", "BA1", "KB1")["hotenqh"]);
            // BN2's relative is unchanged, so the update touched only the stay it was keyed on.
            Assert.Equal("Phạm Văn Dũng", ttbn.getThongTinNguoiThan("BN2", "BA2", "KB2")["hotenqh"]);

            // Closes 12/2026 and seeds matching store rows for BN2, so the next update has a
            // closed-month record to write into.
            Db.Exec("insert into current.thangkt (thang, thangkt, namkt, ketchuyen) values ('12/2026', '12', '2026', true); delete from store.bnnoitru; delete from store.psdangky;"
                + "insert into store.bnnoitru (mabn, maba, makb) values ('BN2', 'BA2', 'KB2'); insert into store.psdangky (mabn, maba, makb) values ('BN2', 'BA2', 'KB2')");
            ttbn.UpdateThongTinBenhNhan("BN2", "BA2", "KB2", "Trần Thị", "Bình", 0, new DateTime(1990, 2, 3), 36, 1, "VN", "Q3", "", "", "", "01",
                "", "", "", "", "TP", "", D1, D2, "", "Chồng", "Phạm Văn Dũng", "Q3", "", "", 2, new DateTime(1988, 1, 1), 38);
            // In the closed month the new loaigoi (2) and the relative are found in store.bnnoitru
            // and store.psdangky.
            Assert.Equal(2, Db.Scalar("select loaigoi from store.bnnoitru"));
            Assert.Equal("Phạm Văn Dũng", Db.Scalar("select hotenqh from store.psdangky"));
        }

        /// <summary>
        /// Covers duplicate-card checks, letter-prefix lookups and the change of patient category
        /// with its history and log.
        /// </summary>
        [Fact]
        public void ThongTinBenhNhan_checks_and_changes_the_insurance_card()
        {
            Patients();
            var ttbn = new ThongTinBenhNhan("12/2026", "BN2", "BA2", "KB2");

            // True because The1 belongs to BN1's stay, which differs from the BN2 stay given. The
            // next line gives false when the only holder is the stay passed in.
            Assert.True(ttbn.ktTrungMaThe(The1, "BN2", "KB2", "BA2"));
            Assert.False(ttbn.ktTrungMaThe(The1, "BN1", "KB1", "BA1"));
            // The label joins the holder's full name (holot + ten) and department name from
            // dmdonvi.
            Assert.Equal("Bệnh nhân: Nguyễn Văn An. Khoa Nội", ttbn.GetBN(The1));
            // Prefix table rows. For ("DN", "4", 1) GetPTThu returns the fourth column (80), and
            // KTQLVanChuyen returns 1 only for HC, whose last column is 1.
            Db.Exec("delete from current.dmchucai; insert into current.dmchucai values ('DN', '4', 1, 80, 0, 0), ('HC', '4', 1, 95, 5, 1)");
            Assert.Equal(80m, ttbn.GetPTThu("DN", "4", 1));
            // The lowercase "hc" still matches the HC row, so the prefix lookup ignores case.
            Assert.Equal(1, ttbn.KTQLVanChuyen("hc", "4"));
            Assert.Equal(0, ttbn.KTQLVanChuyen("DN", "4"));
            // An unknown prefix gives false.
            Assert.False(ttbn.KTChuCai("ZZ"));

            // Moves BN2 from TP (paying) to BH with card The2. The later asserts expect the stay
            // updated, one chinhdoituong row TP>BH, and one log entry.
            ttbn.UpdateChinhDoiTuong("BN2", "BA2", "KB2", "BH", The2, D1, D2, "79001", "79001", "79", "Chồng", "Phạm Văn Dũng", "Q3", "HC", 1,
                "TP", "", D1, D1, "", DateTime.Now, "bs01", "may1", "có thẻ", "K02", "79", "", 0, 1, 3, 80m, "", "", "", "bs01", "Treatment",
                DBNull.Value, DBNull.Value, DBNull.Value);

            Assert.Equal("BH" + The2, Db.Scalar("select madt || mathe from current.bnnoitru where mabn = 'BN2'"));
            Assert.Equal("Bệnh nhân: Trần Thị Bình", ttbn.GetBNTheBHYT(The2));
            // True because The2 is now registered to BN2 and the patient asked about is BN1.
            // Asking for BN2 itself gives false.
            Assert.True(ttbn.ktTrungDMTheBHYT("BN1", The2));
            Assert.False(ttbn.ktTrungDMTheBHYT("BN2", The2));
            Assert.Equal("TP>BH", Db.Scalar("select madt_bd || '>' || madt from current.chinhdoituong"));
            Assert.Equal(1L, Db.Scalar("select count(*) from current.nhatky where tacvu = 'Chỉnh đối tượng'"));

            // Supplies DialogResult.OK through the Db helper before a second change whose target
            // category XX has no dmdoituong row.
            Db.Answer(DialogResult.OK);
            ttbn.UpdateChinhDoiTuong("BN2", "BA2", "KB2", "XX", The2, D1, D2, "79001", "79001", "79", "", "", "", "HC", 1,
                "BH", The2, D1, D2, "", DateTime.Now, "bs01", "may1", "sai", "K02", "79", "", 0, 1, 3, 80m, "", "", "", "bs01", "Treatment",
                DBNull.Value, DBNull.Value, DBNull.Value);
            // After that call the history still holds one row and the stay keeps BH, so the XX
            // change wrote nothing.
            Assert.Equal(1L, Db.Scalar("select count(*) from current.chinhdoituong"));
            Assert.Equal("BH", Db.Scalar("select madt from current.bnnoitru where mabn = 'BN2'"));
            // The issuing-place name is inserted after the change was saved, and it still shows in
            // the history, so GetChinhDoiTuong joins names when it reads.
            Db.Exec("delete from current.dmnoicapthe; insert into current.dmnoicapthe (manoicap, tennoicap) values ('79', 'BHXH TP HCM')");
            var history = ttbn.GetChinhDoiTuong();
            // tendt_bd and tendt are the old and new category names looked up from dmdoituong.
            Assert.Equal("Thu phí>Bảo hiểm", history.Rows[0]["tendt_bd"] + ">" + history.Rows[0]["tendt"]);
            Assert.Equal("BHXH TP HCM/HC", history.Rows[0]["tennoicap"] + "/" + history.Rows[0]["macc"]);

            // Adds a third stay holding The1, so BN1 is no longer its only holder.
            Db.Exec("insert into current.bnnoitru (mabn, maba, makb, madv, madt, mathe) values ('BN3', 'BA3', 'KB1', 'K01', 'BH', '" + The1 + "');"
                + "insert into current.psdangky (mabn, maba, makb, madt, mathe) values ('BN3', 'BA3', 'KB1', 'BH', '" + The1 + "')");
            // Now true even for BN1's own stay, because BN3 holds the same card.
            Assert.True(ttbn.ktTrungMaThe(The1, "BN1", "KB1", "BA1"));
        }

        /// <summary>
        /// Covers patient history by month, from a month onward, and by card number.
        /// </summary>
        [Fact]
        public void BenhNhan_lists_visits_and_stays_of_the_month_or_from_the_month_on()
        {
            Patients();
            // Discharges BN1 on 2026-12-06 with result 1 (Khỏi) and adds an outpatient visit KB0
            // on 2026-12-10, giving one inpatient and one outpatient entry in December.
            Db.Exec("delete from current.khambenh; delete from current.dmketqua;"
                + "update current.bnnoitru set ravien = 1, ngayrv = '2026-12-06', thangrv = '12', namrv = '2026', makq = '1' where mabn = 'BN1';"
                + "insert into current.dmketqua (makq, tenkq) values ('1', 'Khỏi');"
                + "insert into current.psdangky (mabn, maba, makb, ttkham) values ('BN1', '', 'KB0', 1);"
                + "insert into current.khambenh (mabn, makb, maba, ngaykcb, maicd, thangkt, namkt) values ('BN1', 'KB0', '', '2026-12-10', 'J00', '12', '2026')");
            // The constructor's first two pairs are 12/2026 and 11/2026, followed by department
            // K01 and the user and machine.
            var bn = new BenhNhan("12", "2026", "11", "2026", "K01", "", "bs01", "may1");

            var month = bn.GetLichSuBenh("BN1", "12", "2026", false, "");
            Assert.Equal(2, month.Rows.Count);
            // The inpatient row is marked "X", carries the result name, and has songay 5, which is
            // admission 1 Dec to discharge 6 Dec.
            Assert.Contains(month.Select(), r => (string)r["noitru"] == "X" && (string)r["tenkq"] == "Khỏi" && (int)r["songay"] == 5);
            // With false only the given month counts, and November has nothing.
            Assert.Equal(0, bn.GetLichSuBenh("BN1", "11", "2026", false, "").Rows.Count);
            // With true the listing runs from November onward and picks up both December entries.
            Assert.Equal(2, bn.GetLichSuBenh("BN1", "11", "2026", true, "").Rows.Count);
            // An empty patient code with a card number finds the one stay holding The1.
            Assert.Single(bn.GetLichSuBenh("", "12", "2026", false, The1).Rows);
        }

        /// <summary>
        /// Covers soft delete and restore of a record, change of admission time, and the check for
        /// issued documents.
        /// </summary>
        [Fact]
        public void ChinhThongTin_deletes_and_restores_a_record_and_sees_its_costs()
        {
            Patients();
            var ctt = new ChinhThongTin("12/2026", "12", "2026", "bs01", "may1");

            // Deleting sets namvien to 2 on BN1 only. BN2 keeps 1, the value a live record has.
            ctt.XoaHoSoBenhAn("BN1", "BA1", "Nguyễn Văn An", "bs01", "may1", "Treatment");
            Assert.Equal(2, Db.Scalar("select namvien from current.bnnoitru where mabn = 'BN1'"));
            Assert.Equal(1, Db.Scalar("select namvien from current.bnnoitru where mabn = 'BN2'"));
            ctt.PhucHoiHoSoBenhAn("BN1", "BA1", "Nguyễn Văn An", "bs01", "may1", "Treatment");
            Assert.Equal(1, Db.Scalar("select namvien from current.bnnoitru where mabn = 'BN1'"));
            // The new admission time is passed as a DateTime, and the old date is passed as a
            // "dd/MM/yyyy" string.
            ctt.UpdateNgayVV("BN1", "BA1", new DateTime(2026, 11, 30, 7, 0, 0), "Nguyễn Văn An", "01/12/2026", "Treatment");
            Assert.Equal(new DateTime(2026, 11, 30, 7, 0, 0), Db.Scalar("select ngayvv from current.bnnoitru where mabn = 'BN1'"));
            // Three log entries by bs01, one each for delete, restore and date change.
            Assert.Equal(3L, Db.Scalar("select count(*) from current.nhatky where taikhoan = 'bs01'"));

            // False while chungtu has no row for the stay. The document inserted next links to it
            // through makh = BA1 and counts.
            Assert.False(ctt.KiemTraCoChiPhiPhatSinh("BN1", "BA1"));
            Db.Exec("insert into current.chungtu (sohd, makh, mabn, xoa, noitru) values ('HD1', 'BA1', 'BN1', 0, 1)");
            Assert.True(ctt.KiemTraCoChiPhiPhatSinh("BN1", "BA1"));
            // BN2 has no document, so it stays false.
            Assert.False(ctt.KiemTraCoChiPhiPhatSinh("BN2", "BA2"));
        }

        /// <summary>
        /// Covers the assignment of an accounting month to stays from a DataTable of their
        /// admission dates.
        /// </summary>
        [Fact]
        public void ChinhThongTin_UpdateThangVV_files_a_stay_under_its_admission_month()
        {
            Patients();
            // Working-day rows, one per month. The 11/2026 row falls on 30 Nov, the day of BN1's
            // adjusted admission.
            Db.Exec("delete from current.ngaylv; insert into current.ngaylv (thang, ngay) values ('11/2026', '2026-11-30'), ('12/2026', '2026-12-05')");
            var rows = new DataTable();
            // The DataTable needs these column names and types: keys as text, ngayvv and ngayrv as
            // DateTime, with ngayrv allowed to be DBNull.
            rows.Columns.Add("mabn"); rows.Columns.Add("makb"); rows.Columns.Add("maba");
            rows.Columns.Add("ngayvv", typeof(DateTime)); rows.Columns.Add("ngayrv", typeof(DateTime));
            rows.Rows.Add("BN1", "KB1", "BA1", new DateTime(2026, 11, 30, 7, 0, 0), DBNull.Value);
            var ctt = new ChinhThongTin("12/2026", "12", "2026", "bs01", "may1");

            ctt.UpdateThangVV(rows);

            // BN1, admitted 30 Nov at 07:00, is filed under 11/2026 although the object was built
            // for December.
            Assert.Equal("11/2026", Db.Scalar("select thangkt || '/' || namkt from current.bnnoitru where mabn = 'BN1'"));
            // BN2 is not in the table, so its thangkt stays null.
            Assert.Equal(DBNull.Value, Db.Scalar("select thangkt from current.bnnoitru where mabn = 'BN2'"));
        }

        /// <summary>
        /// Covers the infusion sheet. An update replaces the detail lines instead of merging them,
        /// both in an open month and after closing.
        /// </summary>
        [Fact]
        public void ThongTinBenhNhan_infusion_sheet_replaces_its_lines_on_update_in_an_open_or_a_closed_month()
        {
            Patients();
            Db.Exec("delete from current.truyendich; delete from current.truyendichct; delete from store.truyendich; delete from store.truyendichct;"
                + "delete from current.dmthuoc; delete from current.dmnhanvien; insert into current.dmnhanvien (manv, holot, ten) values ('bs01', 'Lý Văn', 'Tâm');"
                + "insert into current.dmthuoc (mahh, tenhh, dvt) values ('H1', 'NaCl 0.9%', 'chai'), ('H2', 'Glucose 5%', 'chai')");
            var lines = new DataTable();
            lines.Columns.Add("mahh"); lines.Columns.Add("solo"); lines.Columns.Add("soluong", typeof(double));
            // Two lines, H1 and H2. The same DataTable is edited in place and reused for every
            // later call.
            lines.Rows.Add("H1", "L1", 2d); lines.Rows.Add("H2", "L2", 1d);
            var day = new DateTime(2026, 12, 2);
            var ttbn = new ThongTinBenhNhan("12/2026", "BN1", "BA1", "KB1");

            Assert.True(ttbn.InsertTruyenDich("TD1", "BN1", "BA1", "KB1", "bs01", "yt01", day, 40, day.AddHours(8), day.AddHours(10), "K01", "bs01", "may1", lines));
            // BN2's sheet reuses the lines, so the deletion below can be shown not to reach
            // another stay.
            ttbn.InsertTruyenDich("TD2", "BN2", "BA2", "KB2", "bs01", "yt01", day, 30, day.AddHours(9), day.AddHours(11), "K02", "bs01", "may1", lines);
            var print = ttbn.GetTruyenDichInALL("BN1", "BA1", "KB1");
            Assert.Equal(2, print.Rows.Count);
            // The print view joins the doctor's full name and the drug name, and formats the start
            // time as HH:mm:ss.
            Assert.Equal("Lý Văn Tâm NaCl 0.9% 08:00:00", print.Rows[0]["tenbs"] + " " + print.Rows[0]["tenhh"] + " " + print.Rows[0]["giobdin"]);
            lines.Rows.RemoveAt(0);
            // Only H2 is left in lines, and after the update the sheet holds just H2, so the old
            // H1 line was removed.
            ttbn.UpdateTruyenDich("TD1", "BN1", "BA1", "KB1", "bs01", "yt01", day, 50, day.AddHours(8), day.AddHours(12), "K01", "bs01", "may1", lines);
            Assert.Equal("H2", One(ttbn.GetTruyenDichChiTiet("BN1", "BA1", "KB1", "TD1"))["mahh"]);
            Assert.True(ttbn.XoaTruyenDich("TD1", "BN1", "BA1", "KB1", day, "bs01", "may1"));
            Assert.Empty(ttbn.GetTruyenDich("BN1", "BA1", "KB1").Rows);
            // BN2's two lines survive the deletion of BN1's sheet.
            Assert.Equal(2, ttbn.GetTruyenDichChiTietALL("BN2", "BA2", "KB2").Rows.Count);

            // Closes 12/2026, so the next insert and update run against a closed month.
            Db.Exec("insert into current.thangkt (thang, thangkt, namkt, ketchuyen) values ('12/2026', '12', '2026', true)");
            // lines now hold H2 then H1. Removing index 0 below leaves only H1.
            lines.Rows.Add("H1", "L1", 2d);
            ttbn.InsertTruyenDich("TD3", "BN1", "BA1", "KB1", "bs01", "yt01", day, 40, day.AddHours(8), day.AddHours(10), "K01", "bs01", "may1", lines);
            lines.Rows.RemoveAt(0);
            ttbn.UpdateTruyenDich("TD3", "BN1", "BA1", "KB1", "bs01", "yt01", day, 40, day.AddHours(8), day.AddHours(10), "K01", "bs01", "may1", lines);
            Assert.Equal("H1", One(ttbn.GetTruyenDichChiTietALL("BN1", "BA1", "KB1"))["mahh"]);
            // One sheet header is in store after the closed-month writes, while current.truyendich
            // holds two.
            Assert.Equal(1L, Db.Scalar("select count(*) from store.truyendich"));
            Assert.Equal(2L, Db.Scalar("select count(*) from current.truyendich"));
        }

        /// <summary>
        /// Covers the care sheet: the update overwrites the main and secondary diagnoses and the
        /// progress text written by the insert.
        /// </summary>
        [Fact]
        public void ThongTinBenhNhan_care_sheet_update_saves_the_changed_diagnosis()
        {
            Patients();
            Db.Exec("delete from current.chamsoc");
            var ttbn = new ThongTinBenhNhan("12/2026", "BN1", "BA1", "KB1");
            var day = new DateTime(2026, 12, 2, 8, 0, 0);

            // The insert has main diagnosis J00 with empty secondary fields. The update changes
            // them to J18, R50 and "Ho".
            ttbn.InsertDienBien("BN1", "BA1", "KB1", "bs01", day, 80, "120/80", 37, 18, 165, 60, "J00", "Viêm mũi họng", "", "", "Sốt", "K01", "B1", "G1", "CS1", "");
            ttbn.UpdateDienBien("BN1", "BA1", "KB1", "bs01", day, 80, "120/80", 37, 18, 165, 60, "J18", "Viêm phổi", "R50", "Sốt", "Ho", "K01", "B1", "G1", "CS1", "");

            // A single row afterwards shows the update changed the row in place and added none.
            var cs = One(ttbn.GetChamSoc("BN1", "BA1", "KB1"));
            Assert.Equal("J18 Viêm phổi R50 Sốt Ho", cs["maicd"] + " " + cs["kqcdoan"] + " " + cs["maicdp"] + " " + cs["kqcdoanp"] + " " + cs["dienbien"]);
        }

        /// <summary>
        /// Covers renumbering of summary documents whose number collides with a printed one.
        /// </summary>
        [Fact]
        public void ThongTinBenhNhan_CapNhatSoTongHop_moves_unprinted_documents_to_the_next_free_number()
        {
            Patients();
            // Four xbb documents: HD1 000005 printed, HD2 000007 printed, HD3 000007 unprinted in
            // 12/2026, and HD4 000007 unprinted in 11/2026.
            Db.Exec("delete from current.pshdxn; insert into current.chungtu (sohd, mabn, loaixn, soctnb, dain, thangkt, namkt) values"
                + " ('HD1', 'BN1', 'xbb', '000005', 1, '12', '2026'), ('HD2', 'BN1', 'xbb', '000007', 1, '12', '2026'), ('HD3', 'BN2', 'xbb', '000007', 0, '12', '2026'),"
                + " ('HD4', 'BN2', 'xbb', '000007', 0, '11', '2026')");
            var ttbn = new ThongTinBenhNhan("12/2026", "BN1", "BA1", "KB1");

            Assert.True(ttbn.CapNhatSoTongHop("000007", "12", "2026", 0, "bs01", "Lý Văn Tâm", "may1"));

            // Only HD3 moves, to 000008, the number after 000007. HD2 is printed and HD4 is in
            // another month, so both keep 000007.
            Assert.Equal("000005 000007 000008 000007", Db.Scalar("select string_agg(soctnb, ' ' order by sohd) from current.chungtu"));
        }

        /// <summary>
        /// Covers newborn records, birth certificate numbering, the foster-parent link and the
        /// newborn's second card.
        /// </summary>
        [Fact]
        public void ThongTinBenhNhan_records_newborns_their_foster_parent_birth_numbers_and_second_card()
        {
            Patients();
            // Numbers 1 to 3 for 2026. Only 1 is already issued, so 2 is the first free number.
            Db.Exec("delete from current.ttcon; delete from current.psnguoinuoiduong; delete from current.dmdantoc; delete from current.socs;"
                + "insert into current.dmdantoc (madt, tendt, ma4750) values ('01', 'Kinh', '01');"
                + "insert into current.socs (stt, nam, tam, dacap) values (1, '2026', false, true), (2, '2026', false, false), (3, '2026', false, false)");
            var ttbn = new ThongTinBenhNhan("12/2026", "BN2", "BA2", "KB2");
            var born = new DateTime(2026, 12, 4, 6, 30, 0);
            // Two newborns. Only child 1 gets gender 1 and the birth number "2", which
            // CheckSoCS_TTCon then reports.
            foreach (var con in new[] { "1", "2" })
                Assert.True(ttbn.InsertTTCon("BN2", "BA2", "KB2", "bs01", con, "BAC" + con, "Con " + con + " Trần Thị Bình", born, 0, 3, con == "1" ? 1 : 0, "", 50, 3.1m,
                    "Z38", "Trẻ sơ sinh", "", "", "", "", "BH", "12", "2026", "bs01", "may1", born, "", "", "", 1, "Q3", 100, D1, D2, "Q1", con == "1" ? "2" : "", 1, 2, "", "",
                    2, "Tốt", 0, 0, 1, "", "BV", "", 0, 1, 0, 0));

            Assert.Equal("2", ttbn.GetTTCon("BN2", "BA2"));
            Assert.True(ttbn.CheckSoCS_TTCon("BN2", "BAC1"));
            Assert.False(ttbn.CheckSoCS_TTCon("BN2", "BAC2"));
            // GetSoCS gives 2, the lowest number with dacap false. After UpdateSoCS marks 2 as
            // issued it gives 3.
            Assert.Equal(2d, ttbn.GetSoCS("2026"));
            ttbn.UpdateSoCS(false, true, 2, "2026");
            Assert.Equal(3d, ttbn.GetSoCS("2026"));
            Assert.True(ttbn.CheckSoCSDaCap(2, "2026"));

            // Two calls for the same newborn leave one psnguoinuoiduong row holding the second
            // call's name "Ngà".
            ttbn.insertNguoiND("BAC1", "BA2", "", "", "Lê Thị Nga", new DateTime(1985, 1, 1), "01", "079185000001", DBNull.Value, "", "Q3", "000", "");
            ttbn.insertNguoiND("BAC1", "BA2", "", "", "Lê Thị Ngà", new DateTime(1985, 1, 1), "01", "079185000001", new DateTime(2021, 5, 1), "", "Q3", "000", "");
            // Deleting BAC2 leaves one newborn. Its gender name and the foster parent's ethnicity
            // ("01" → Kinh) are joined from the lookup tables.
            Assert.True(ttbn.DeleteTTCon("BN2", "BA2", "KB2", "BAC2", born, "bs01", "may1"));
            var tre = One(ttbn.GetThongTinTreSoSinh("BN2", "BA2", "KB2"));
            Assert.Equal("Nam Lê Thị Ngà Kinh", tre["tengioitinh"] + " " + tre["ho_ten_nnd"] + " " + tre["dantoc_nnd"]);
            Assert.Equal(1L, Db.Scalar("select count(*) from current.psnguoinuoiduong"));

            // Adds a second card The2 for BAC1. The newborn list still has one row, so this adds
            // no extra newborn entry.
            ttbn.InsertBHYT2("BN2", "BA2", "KB2", "BAC1", "Con 1 Trần Thị Bình", born, 0, 3, 1, "BH", "12", "2026", "bs01", "may1", The2, "79001", "79001", "BV", "79", "BHXH",
                "HC", 1, "Q3", 100, D1, D2, 1, 0, 0, 0, 1, "", 0, 0, "", 2026, born, DBNull.Value, 3.1, 0, 1, 0, DBNull.Value, DBNull.Value);
            Assert.Equal(The2, ttbn.GetThongTinBHYT2("BN2", "BA2", "KB2")["mathe"]);
            Assert.Single(ttbn.GetThongTinTreSoSinh("BN2", "BA2", "KB2").Rows);
            // Removing the second card empties the lookup, and ngaytachthe on BN2's stay reads
            // back null.
            ttbn.BHYT2Delete("BN2", "BA2", "BAC1", "KB2");
            Assert.Empty(ttbn.GetThongTinBHYT2("BN2", "BA2", "KB2"));
            Assert.Equal(DBNull.Value, Db.Scalar("select ngaytachthe from current.bnnoitru where mabn = 'BN2'"));
        }

        /// <summary>
        /// Covers consultation minutes: member list, filtering by the kind flag, and soft deletion
        /// with a log entry.
        /// </summary>
        [Fact]
        public void ThongTinBenhNhan_keeps_a_consultation_with_its_members_and_hides_it_when_deleted()
        {
            Patients();
            Db.Exec("delete from current.hoichan; delete from current.dshoichan; delete from current.dmnhanvien;"
                + "insert into current.dmnhanvien (manv, holot, ten) values ('bs01', 'Lý Văn', 'Tâm'), ('bs02', 'Võ', 'Hùng'), ('yt01', 'Hồ Thị', 'Lan')");
            var ttbn = new ThongTinBenhNhan("12/2026", "BN1", "BA1", "KB1");

            // The numeric 1 after the department sets hthuc. GetHoiChan with 0 returns the minute,
            // and with 1 returns nothing.
            Assert.True(ttbn.InsertHoiChan("BN1", "BA1", "KB1", "HC1", new DateTime(2026, 12, 3, 9, 0, 0), "B1", "G1", "bs01", "yt01", "bs02", "K01", 1, "J18", "Viêm phổi", "", "",
                "12", "2026", "may1", "bs01", "Phòng giao ban", "", "", "", "", "", "", "", "Kháng sinh", "", "Tiếp tục điều trị", "", 1, "01", "DB1"));
            foreach (var nv in new[] { "bs01", "bs02", "yt01" })
                ttbn.InsertDSHoiChan("BN1", "BA1", "KB1", "HC1", nv, "");

            var hc = One(ttbn.GetHoiChan("BN1", "BA1", "KB1", 0));
            // The chair (bs01) and secretary (yt01) names are joined from dmnhanvien.
            Assert.Equal("Lý Văn Tâm/Hồ Thị Lan/1", hc["tenct"] + "/" + hc["tentk"] + "/" + hc["hthuc"]);
            Assert.Empty(ttbn.GetHoiChan("BN1", "BA1", "KB1", 1).Rows);
            // The last argument is a parenthesised list of quoted staff codes, and members in it
            // are left out. An empty string returns all three.
            Assert.Equal("bs02", One(ttbn.GetDSThanhVienHoiChan("BN1", "BA1", "KB1", "HC1", "('bs01', 'yt01')"))["manv"]);
            Assert.Equal(3, ttbn.GetDSThanhVienHoiChan("BN1", "BA1", "KB1", "HC1", "").Rows.Count);
            ttbn.DelDSHoiChan("BN1", "BA1", "KB1", "HC1", "bs02");
            // After removing bs02 its membership check is false, while yt01 stays a member.
            Assert.False(ttbn.KTDanhSachHoiChan("HC1", "bs02"));
            Assert.True(ttbn.KTDanhSachHoiChan("HC1", "yt01"));

            // Deleting hides the minute from GetHoiChan and writes one log entry with that task
            // name.
            Assert.True(ttbn.XoaHoiChan("BN1", "BA1", "KB1", "Nguyễn Văn An", "HC1", DateTime.Now, 1, "may1", "bs01"));
            Assert.Empty(ttbn.GetHoiChan("BN1", "BA1", "KB1", 0).Rows);
            Assert.Equal(1L, Db.Scalar("select count(*) from current.nhatky where tacvu = 'Xóa phiếu biên bản hội chẩn'"));
        }

        /// <summary>
        /// Covers the transfer and discharge listing for a department.
        /// </summary>
        [Fact]
        public void BenhNhan_GetXuatVien_lists_the_patients_moved_into_the_department_or_into_any()
        {
            Patients();
            Db.Exec("delete from current.chuyenphong; insert into current.chuyenphong (mabn, maba, makb, ngaychuyen, madvc, madvn, thangkt, namkt) values"
                + " ('BN1', 'BA1', 'KB1', '2026-12-02', 'K01', 'K02', '12', '2026'), ('BN2', 'BA2', 'KB2', '2026-12-04', 'K02', 'K01', '12', '2026')");
            var bn = new BenhNhan("12", "2026", "12", "2026", "K01", "", "bs01", "may1");

            // Kind 6 with 0 lists only transfers into K01, here BN2 from K02. tendv is the source
            // department and tendvn the target.
            var vao = bn.GetXuatVien("K01", 6, 0);
            Assert.Equal("BN2", ((System.Data.DataRow)Assert.Single(vao.Rows))["mabn"]);
            Assert.Equal("Khoa Ngoại", vao.Rows[0]["tendv"]);
            Assert.Equal("Khoa Nội", vao.Rows[0]["tendvn"]);
            // With 1 both transfers are listed, including BN1's move out of K01.
            Assert.Equal(2, bn.GetXuatVien("K01", 6, 1).Rows.Count);

            Db.Exec("update current.bnnoitru set ravien = 1, ngayrv = '2026-12-06', thangrv = '12', namrv = '2026' where mabn = 'BN1'");
            // Built for 01/2027 with 12/2026 as its second month pair. Kind 1 then lists BN1's
            // stay, which was discharged in December.
            var january = new BenhNhan("01", "2027", "12", "2026", "K01", "", "bs01", "may1");
            Assert.Equal("BA1", ((System.Data.DataRow)Assert.Single(january.GetXuatVien("K01", 1, 0).Rows))["maba"]);
        }

        /// <summary>
        /// Covers returning a discharged patient to treatment and checking for receipts.
        /// </summary>
        [Fact]
        public void ChinhThongTin_returns_a_discharged_patient_to_treatment_and_sees_the_receipts()
        {
            Patients();
            Db.Exec("delete from current.thuchi; update current.bnnoitru set ravien = 1, ngayrv = '2026-12-05', thangrv = '12', namrv = '2026' where mabn = 'BN1';"
                + "update current.psdangky set ravien = 1 where mabn = 'BN1';"
                + "insert into current.thuchi (mabn, makb, noitru, xoa, loai) values ('BN1', 'BA1', 1, 0, 'tu')");
            var ctt = new ChinhThongTin("12/2026", "12", "2026", "bs01", "may1");

            // The return time is passed as text. Afterwards ravien is 0, travedieutri is 1, and
            // ngaytrave holds that time, in both bnnoitru and psdangky.
            ctt.DoiTrangThaiRaVien("BN1", "BA1", "Nguyễn Văn An", "bs01", "may1", "2026-12-06 08:00", "Treatment", "ra nhầm");

            Assert.Equal("0/1/2026-12-06 08:00:00", Db.Scalar("select ravien || '/' || travedieutri || '/' || ngaytrave from current.bnnoitru where mabn = 'BN1'"));
            Assert.Equal(0, Db.Scalar("select ravien from current.psdangky where mabn = 'BN1'"));
            // An empty type matches the seeded 'tu' row. "pt" matches only once a pt row exists.
            Assert.True(ctt.KiemTraCoPhieuThu("BN1", "BA1", ""));
            Assert.False(ctt.KiemTraCoPhieuThu("BN1", "BA1", "pt"));
            Assert.False(ctt.KiemTraCoPhieuThu("BN2", "BA2", ""));
            Db.Exec("insert into current.thuchi (mabn, makb, noitru, xoa, loai) values ('BN1', 'BA1', 1, 0, 'pt')");
            Assert.True(ctt.KiemTraCoPhieuThu("BN1", "BA1", "pt"));
            // Returns 1 once the stay has receipts.
            Assert.Equal(1, ctt.BNDaDongTienVP("BN1", "BA1"));
        }

        /// <summary>
        /// Covers sign-in and examination rights from dmnhanvien.
        /// </summary>
        [Fact]
        public void HSBA_signs_in_and_checks_rights()
        {
            Db.Exec("delete from current.dmnhanvien; insert into current.dmnhanvien (manv, holot, ten, taikhoan, matkhau, trangthai, duockham) values"
                + " ('NV1', 'Lê', 'Hoa', 'bs01', '123', '1', '1'), ('NV2', 'Võ', 'Nam', 'bs02', '456', '1', '0'), ('NV3', 'Đỗ', 'Lan', 'bs03', '789', '0', '1')");
            var hsba = new HSBA();

            // The account name matches regardless of case. A wrong password, or an account with
            // trangthai '0' (bs03), gives 0.
            Assert.Equal(1, hsba.CheckTaiKhoan("BS01", "123"));
            Assert.Equal(0, hsba.CheckTaiKhoan("bs01", "456"));
            Assert.Equal(0, hsba.CheckTaiKhoan("bs03", "789"));
            // checkUser returns the staff code for bs02 even though its duockham is '0'. A wrong
            // password returns "".
            Assert.Equal("NV2", hsba.checkUser("bs02", "456"));
            Assert.Equal("", hsba.checkUser("bs02", "123"));
            Assert.Equal(1, hsba.CheckDuocKham("bs01"));
            Assert.Equal(0, hsba.CheckDuocKham("bs02"));
        }

        /// <summary>
        /// Covers saving the medical record in sections, which merge into one row per stay and
        /// record type.
        /// </summary>
        [Fact]
        public void HSBA_saves_the_record_section_by_section()
        {
            Patients();
            Db.Exec("delete from current.hsba");
            var hsba = new HSBA();

            hsba.InsertChung("BN1", "BA1", "KB1", "YHCT", 2, 1, 1, "Yêu thống", "Lý hư hàn", "", "Thận", "", "", "Phong hàn", "bs01");
            // The tong-ket section for the same stay fills the row the general section created.
            // numxetnghiem takes the 3 in its numeric group.
            hsba.InsertTongKet("BN1", "BA1", "KB1", "YHCT", "", "Ổn định", "Đỡ", "Tái khám", 1, 0, 2, 3, 0, "", "Châm cứu", "bs02");
            hsba.InsertChung("BN2", "BA2", "KB2", "YHCT", 1, 2, 1, "Tý chứng", "", "", "", "", "", "", "bs02");

            var ba = hsba.getBenhAn("BN1", "BA1", "KB1", "YHCT");
            Assert.Equal("Yêu thống", ba["benhdanh"]);
            Assert.Equal("Châm cứu", ba["ppdieutri_yhct"]);
            Assert.Equal(3, ba["numxetnghiem"]);
            // Two rows for two stays, so the second section did not add a row.
            Assert.Equal(2L, Db.Scalar("select count(*) from current.hsba"));
            // True for bs02, who saved the later section, and false for bs01, who saved the first.
            Assert.True(hsba.checkUSER("BN1", "BA1", "KB1", "bs02"));
            Assert.False(hsba.checkUSER("BN1", "BA1", "KB1", "bs01"));
            Assert.False(hsba.checkNhapBenhAn("BN1", "BA2", "KB1", "bs01"));
            // A record type with no row gives an empty result.
            Assert.Empty(hsba.getBenhAn("BN1", "BA1", "KB1", "KHAC"));
            Assert.Equal("Nguyễn Văn An", hsba.getPhanChung("BN1", "BA1", "KB1")["hoten"]);
            // Expected 5: calendar days 1 to 5 December counted inclusively, while only 3 days 8
            // hours elapse.
            Assert.Equal(5, hsba.TinhNgay(new DateTime(2026, 12, 1, 22, 0, 0), new DateTime(2026, 12, 5, 6, 0, 0)));
        }

        /// <summary>
        /// Covers reading the patient and relative of one stay.
        /// </summary>
        [Fact]
        public void BL2163_gives_the_patient_and_relative_of_one_stay()
        {
            Patients();
            var bl = new BL2163();

            Assert.Equal("Bình", bl.getThongTin("BN2", "BA2", "KB2")["ten"]);
            Assert.Equal("Chồng", bl.getNguoiThan("BN2", "BA2", "KB2")["loaiqh"]);
            Assert.Equal("Vợ", bl.getNguoiThan("BN1", "BA1", "KB1")["loaiqh"]);
            // A stay key that matches nothing gives an empty result.
            Assert.Empty(bl.getNguoiThan("BN2", "BA1", "KB2"));
            // Three rows are expected while dmgioitinh is seeded with two.
            Assert.Equal(3, bl.getGioiTinh().Rows.Count);
        }

        /// <summary>
        /// Covers the document-number counter, kept as one row per month, document type and
        /// machine.
        /// </summary>
        [Fact]
        public void BLCapSoCT_keeps_one_counter_per_month_type_and_machine()
        {
            Db.Exec("delete from current.capsoct");
            var cap = new BLCapSoCT();
            // Counter for 12/2026, type xbb, machine may1, starting at 5.
            cap.capsoct = new DataAccess.Entity.CapSoCT("12", "2026", "xbb", "may1", 5, "T");

            // No row yet, so GetSott gives null. The first Update inserts and the second updates
            // the same row, leaving one row.
            Assert.Null(cap.GetSott());
            Assert.True(cap.Update());
            cap.capsoct.Stt = 6;
            Assert.True(cap.Update());

            Assert.Equal(6m, cap.GetSott());
            Assert.Equal(1L, Db.Scalar("select count(*) from current.capsoct"));
            // A different machine has no counter, so GetSott is null again.
            cap.capsoct.Tenmay = "may2";
            Assert.Null(cap.GetSott());
        }

        /// <summary>
        /// Covers the data used to print the inpatient record and its discharge section.
        /// </summary>
        [Fact]
        public void InBenhAn_gives_the_inpatient_record_to_print()
        {
            Patients();
            // Discharge at 5 Dec 10:00 and discharge department K02, so the discharge part reads
            // differently from the admission part.
            Db.Exec("update current.bnnoitru set ngayrv = '2026-12-05 10:00', madvvv = 'K02' where mabn = 'BN1'");
            var inBA = new _InBenhAn("12", "2026", "K01", "bs01", "may1");

            var ba = inBA.GetBenhAnNoi("BN1", "BA1");
            // ngaydt is 5 for admission 1 Dec and discharge 5 Dec.
            Assert.Equal(5, ba["ngaydt"]);
            Assert.Equal("Khoa Nội", ba["tendv"]);
            // quanhe joins the relation and the relative's name from psdangky.
            Assert.Equal("Vợ Lê Thị Cúc", ba["quanhe"]);
            Assert.Equal(0m, ba["noigioithieu"]);
            var rv = inBA.GetThongTinRaVien("BN1", "BA1");
            Assert.Equal("Khoa Ngoại", rv["tendv"]);
            // The discharge time comes back as text in dd/MM/yyyy HH:mm:ss.
            Assert.Equal("05/12/2026 10:00:00", rv["ngayrv"]);
            Assert.Empty(inBA.GetThongTinRaVien("BN1", "BA2"));
        }

        /// <summary>
        /// Covers the record summary and the treatment-summary entries stored in the same table.
        /// </summary>
        [Fact]
        public void TomTatBA_adds_changes_and_deletes_the_summary()
        {
            Db.Exec("delete from current.tomtatba");
            var tt = new TomTatBA();

            tt.InsertTomTatBA("BN1", "BA1", "Viêm phổi", "Kháng sinh", "Khỏi", "Tái khám", 1, D2, "NV1");
            tt.InsertTomTatBA("BN2", "BA2", "Gãy xương", "Bó bột", "Đỡ", "", 1, D2, "NV1");
            tt.UpdateTomTatBA("BN1", "BA1", "Viêm phổi phải", "Kháng sinh", "Khỏi", "Tái khám", 1, D2, "NV2");

            // The update changed BN1's summary only. BN2's stays as inserted.
            Assert.Equal("Viêm phổi phải", tt.GetTomTatBA("BN1", "BA1")["qtcdoan"]);
            Assert.Equal("Gãy xương", tt.GetTomTatBA("BN2", "BA2")["qtcdoan"]);
            Assert.True(tt.checkEXIST_BN("BN1", "BA1"));
            // After deletion with kind 1 the summary is gone and the existence check is false.
            tt.DeleteTomTatBA("BN1", "BA1", 1);
            Assert.Empty(tt.GetTomTatBA("BN1", "BA1"));
            Assert.False(tt.checkEXIST_BN("BN1", "BA1"));

            // an edit of one treatment summary entry leaves the record's other entries
            foreach (var n in new[] { "1", "2" })
                tt.InsertTomTatDieuTri("BN1", "BA1", "CLS" + n, "XN", "QT", "DG", "HD", 2, D2, "NV1", "B1", "G1", "K01", "J18", "Viêm phổi", "", "");
            // Entries are told apart by id, read here from getDanhsach by their text.
            int id = Convert.ToInt32(tt.getDanhsach("BN1", "BA1", "KB1").Select("dienbiencls = 'CLS1'")[0]["id"]);
            tt.UpdateTomTatDieuTri("BN1", "BA1", "CLS1 sửa", "XN", "QT", "DG", "HD", 2, D2, "NV1", id);
            // Only CLS1 changed, and both entries are rows with noitru 2.
            Assert.Equal("CLS1 sửa CLS2", Db.Scalar("select string_agg(dienbiencls, ' ' order by id) from current.tomtatba where noitru = 2"));
        }

        /// <summary>
        /// Covers the discharge summary: one row per stay, history across stays, and replacement of
        /// surgery rows.
        /// </summary>
        [Fact]
        public void TongKetBenhAn_saves_once_per_record_and_lists_the_patients_history()
        {
            // Seeds an earlier summary for BA0, so the history has a previous stay next to the
            // current one.
            Db.Exec("delete from current.tongketba; delete from current.dmcachdt; delete from current.dmnhanvien;"
                + "insert into current.dmcachdt values (1, 'Phẫu thuật'); insert into current.dmnhanvien (manv, holot, ten) values ('NV1', 'Lê', 'Hoa');"
                + "insert into current.tongketba (mabn, makb, maba, qtbenhly) values ('BN1', 'KB0', 'BA0', 'lần trước')");
            var tk = new _TongKetBenhAn("12", "2026", "K01", "bs01", "may1");

            tk.Insert_TongKetBA("BN1", "KB1", "BA1", "Đau bụng", "", "", 1, "", "", "", "", "", "", "", "", 0, 0, "", "Khỏi", "", "", "", "NV1", D2, "A");
            // A second insert for the same stay overwrites the first rather than adding a row.
            tk.Insert_TongKetBA("BN1", "KB1", "BA1", "Đau bụng cấp", "", "", 1, "", "", "", "", "", "", "", "", 0, 0, "", "Khỏi", "", "", "", "NV1", D2, "A");

            var ba = tk.GetTongKetBA("BN1", "BA1");
            Assert.Equal("Đau bụng cấp", ba["qtbenhly"]);
            // cachdtdg is the name of method 1 from dmcachdt, and tennv joins the staff name.
            Assert.Equal("Phẫu thuật", ba["cachdtdg"]);
            Assert.Equal("Lê Hoa", ba["tennv"]);
            // thangkt "12" comes from the constructor's month.
            Assert.Equal("12", ba["thangkt"]);
            var ls = tk.GetLichSuTongKetBA("BN1", "BA1");
            Assert.Equal(2, ls.Rows.Count);
            // Two history rows, and only the current stay has hientai = 1.
            Assert.Single(ls.Select("hientai = 1"));

            // the surgery rows are replaced, a row without a date included
            Db.Exec("delete from current.tksanbdphauthuat; insert into current.tksanbdphauthuat (mabn, makb, maba, id) values ('BN1', 'KB1', 'BA1', 'cũ')");
            var pt = new System.Data.DataTable();
            foreach (var c in new[] { "id", "ngaypt", "mappvc", "mabspt", "mabsgm" })
                pt.Columns.Add(c, c == "ngaypt" ? typeof(DateTime) : typeof(string));
            pt.Rows.Add("1", D2, "01", "NV1", "NV1");
            pt.Rows.Add("2", DBNull.Value, "02", "NV1", "NV1");
            tk.Insert_SANPT("BN1", "KB1", "BA1", pt);
            // The old 'cũ' row is replaced by rows 1 and 2. Row 2 is stored even though its ngaypt
            // is DBNull.
            Assert.Equal("1 2", Db.Scalar("select string_agg(id, ' ' order by id) from current.tksanbdphauthuat"));
        }
    }
}
