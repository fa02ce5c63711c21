/*
 * Exercises the inpatient examination logic, KhamBenh, _KhamBenh, _HoiBenh and
 * HoiChanBussinessLogic, along with the nutrition and care-method classes, against a seeded
 * database. Most tests call Patient() or their own Db.Exec script to reset and fill the tables
 * they touch, then call the logic and check both its return values and the rows it leaves, read
 * back through Db.Scalar. Where a call is expected to prompt, the test first zeroes Db.Boxes and
 * sets the answer with Db.Answer. It then asserts how many prompts were counted. Tests with a
 * closed month insert a thangkt row with ketchuyen true and expect reads and writes to go to the
 * store tables.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using BusinessLogic.Classes;
using HoiChan = DataAccess.Entity.HoiChan;
using Xunit;

namespace Program.Tests
{
    public class ExaminationTests
    {
        /// <summary>
        /// Ngay2 is later than Ngay1 on the following day. Tests use the two values to tell apart
        /// entries, orders and ranges by time.
        /// </summary>
        static readonly DateTime Ngay1 = new DateTime(2026, 12, 3, 8, 0, 0), Ngay2 = new DateTime(2026, 12, 4, 9, 30, 0);

        /// <summary>
        /// Builds an instance for department K01 and room P01. The other arguments are passed as
        /// they stand.
        /// </summary>
        static KhamBenh NewKhamBenh() => new KhamBenh("12", "2026", "12", "2026", "K01", "P01", "bs01", "may1", 0);

        /// <summary>
        /// Wraps the long ChinhDienBien call with fixed vitals, diagnosis and department values.
        /// Only the add-or-edit flag, the entry id, its time, the text and the blood group vary.
        /// The "01" argument is the dmxutri code that GetQtDieuTri later resolves to a name.
        /// </summary>
        static bool DienBien(KhamBenh kb, bool them, string id, DateTime ngay, string dienBien, string nhomMau = "A")
        {
            return kb.ChinhDienBien(them, "BN1", "BA1", "KB1", "HS1", "NV1", ngay, 80, "120/80", 37.5m, 20, 165, 60,
                "J18", "Viêm phổi", "", "", dienBien, "K01", "P01", "G01", "01", id, "12", "12", "", "", "G01", "cấp 2", "", "", "", nhomMau);
        }

        /// <summary>
        /// Resets the patient, staff, log and treatment tables and seeds one patient, BN1, with
        /// record BA1 in both current and store bnnoitru. It also seeds two staff, NV1 with
        /// trangthai '1' and NV2 with '0'. thangkt is left empty, so no month is closed unless a
        /// test adds one.
        /// </summary>
        static void Patient()
        {
            Db.Exec("delete from current.thangkt; delete from current.qtdieutri; delete from store.qtdieutri; delete from current.bnnoitru; delete from store.bnnoitru;"
                + "delete from current.dmbenhnhan; delete from current.dmnhanvien; delete from current.nhatky; delete from current.psdangky;"
                + "insert into current.dmbenhnhan (mabn, holot, ten) values ('BN1', 'Trần Thị', 'Bình');"
                + "insert into current.dmnhanvien (manv, holot, ten, madv, trangthai) values ('NV1', 'Lê Văn', 'Cường', 'K01', '1'), ('NV2', 'Phạm', 'Dung', 'K01', '0');"
                + "insert into current.bnnoitru (mabn, maba, makb, ngayvv) values ('BN1', 'BA1', 'KB1', '2026-12-01 07:00');"
                + "insert into store.bnnoitru (mabn, maba, makb, ngayvv) values ('BN1', 'BA1', 'KB1', '2026-12-01 07:00');"
                + "insert into current.psdangky (mabn, maba, makb) values ('BN1', 'BA1', 'KB1');"
                + "delete from current.dmxutri; insert into current.dmxutri values ('01', 'Điều trị tiếp')");
        }

        [Fact]
        public void KhamBenh_records_the_course_of_treatment_and_lists_it_in_order()
        {
            Patient();
            var kb = NewKhamBenh();

            // DB2 is added first even though it is later in time, so the ordering assert below
            // tests sorting by time rather than by insert order.
            Assert.True(DienBien(kb, true, "DB2", Ngay2, "Còn sốt"));
            Assert.True(DienBien(kb, true, "DB1", Ngay1, "Sốt cao"));
            // Calling with the flag false edits DB1 in place rather than adding a third entry.
            Assert.True(DienBien(kb, false, "DB1", Ngay1, "Sốt 39 độ"));
            DataTable qt = kb.GetQtDieuTri("BN1", "BA1");

            Assert.Equal(2, qt.Rows.Count);
            // The earlier entry, DB1, is listed first.
            Assert.Equal("DB1", qt.Rows[0]["iddienbien"]);
            // The row carries the edited text.
            Assert.Equal("Sốt 39 độ", qt.Rows[0]["dienbien"]);
            // hoten is NV1's full name, read from dmnhanvien through the staff code passed to
            // ChinhDienBien.
            Assert.Equal("Lê Văn Cường", qt.Rows[0]["hoten"]);
            Assert.Equal("Điều trị tiếp", qt.Rows[0]["tenxt"]);
            Assert.Equal("Còn sốt", qt.Rows[1]["dienbien"]);
            // The blood group passed in is written onto the patient's dmbenhnhan row.
            Assert.Equal("A", Db.Scalar("select nhom_mau from current.dmbenhnhan where mabn = 'BN1'"));
            // After the three calls, the record's ngaykcb holds Ngay1, the time of the last call.
            Assert.Equal(Ngay1, Db.Scalar("select ngaykcb from current.bnnoitru where maba = 'BA1'"));
            // ngayvao still holds the admission time seeded as ngayvv.
            Assert.Equal(new DateTime(2026, 12, 1, 7, 0, 0), Db.Scalar("select ngayvao from current.bnnoitru where maba = 'BA1'"));
            // After two additions and one edit, the test expects exactly one log entry with this
            // action name.
            Assert.Equal(1L, Db.Scalar("select count(*) from current.nhatky where tacvu = 'Chỉnh diễn biến'"));
            Assert.Empty(kb.GetQtDieuTri("BN1", "BA9").Rows);
        }

        [Fact]
        public void KhamBenh_writes_to_store_once_the_month_is_closed_and_undoes_a_failed_entry()
        {
            Patient();
            // Closing the month makes KhamBenh use the store tables for this record.
            Db.Exec("insert into current.thangkt (thang, namkt, ketchuyen) values ('12', '2026', true)");
            var kb = NewKhamBenh();

            Assert.True(DienBien(kb, true, "DB1", Ngay1, "Sốt cao"));
            Db.Boxes = 0;
            Db.Answer(DialogResult.OK);
            // A null blood group makes the entry fail. The call shows one prompt, answered OK, and
            // returns false.
            Assert.False(DienBien(kb, true, "DB2", Ngay2, "Còn sốt", null));
            Assert.Equal(1, Db.Boxes);

            // Only DB1 reached store.qtdieutri, so the failed DB2 left no row behind.
            Assert.Equal(1L, Db.Scalar("select count(*) from store.qtdieutri"));
            // Nothing was written to the current table while the month was closed.
            Assert.Equal(0L, Db.Scalar("select count(*) from current.qtdieutri"));
            Assert.Equal("DB1", kb.GetQtDieuTri("BN1", "BA1").Rows[0]["iddienbien"]);
            // store.bnnoitru points to the last successful entry, DB1.
            Assert.Equal("DB1", Db.Scalar("select iddienbien from store.bnnoitru"));
        }

        [Fact]
        public void KhamBenh_asks_before_discharge_while_surgery_or_services_are_open()
        {
            // Seeds two open orders with dath unset. One is PT1, a surgery item with maloaipt L1.
            // The other is XN1, a service with thuchien 1.
            Db.Exec("delete from current.chidinhcls; delete from current.dmcls;"
                + "insert into current.dmcls (macls, tencls, kho, maloaipt, thuchien) values ('PT1', 'Cắt ruột thừa', 'PT', 'L1', 0), ('XN1', 'Công thức máu', 'XN', '', 1);"
                + "insert into current.chidinhcls (mabn, maba, makb, macls, noitru, ngaykcb) values ('BN1', 'BA1', 'KB1', 'PT1', 1, '2026-12-03 08:00'), ('BN1', 'BA1', 'KB1', 'XN1', 1, '2026-12-03 08:00')");
            var kb = NewKhamBenh();
            Db.Boxes = 0;

            // Each check below prompts once, and its result follows the preset answer. Yes gives
            // true and No gives false.
            Db.Answer(DialogResult.Yes);
            Assert.True(kb.CheckPTTT_ChuaLP("BN1", "BA1", "KB1", 1));
            Db.Answer(DialogResult.No);
            Assert.False(kb.CheckPTTT_ChuaLP("BN1", "BA1", "KB1", 5));
            Db.Answer(DialogResult.OK);
            // With the argument 2 and an OK answer, the surgery check returns false.
            Assert.False(kb.CheckPTTT_ChuaLP("BN1", "BA1", "KB1", 2));
            Db.Answer(DialogResult.Yes);
            Assert.True(kb.CheckCLS_ChuaTH("BN1", "BA1", "KB1", 1));
            Db.Answer(DialogResult.No);
            Assert.False(kb.CheckCLS_ChuaTH("BN1", "BA1", "KB1", 1));
            // Five checks were run and each one prompted.
            Assert.Equal(5, Db.Boxes);

            // Once every order is marked done, both checks return true without prompting, so
            // Db.Boxes stays at 5.
            Db.Exec("update current.chidinhcls set dath = 1");
            Assert.True(kb.CheckPTTT_ChuaLP("BN1", "BA1", "KB1", 2));
            Assert.True(kb.CheckCLS_ChuaTH("BN1", "BA1", "KB1", 2));
            Assert.Equal(5, Db.Boxes);
        }

        [Fact]
        public void KhamBenh_discharges_the_patient()
        {
            Patient();
            // Seeds the cap and tuyenbv settings and gives the record differing mabvdk and mabvkb
            // codes. With these values, the discharge below is expected to set tuyenxml to 1.
            Db.Exec("delete from current.system; insert into current.system values ('cap', '2'), ('tuyenbv', '3');"
                + "update current.bnnoitru set mabvdk = '79001', mabvkb = '79002'");
            var kb = NewKhamBenh();
            // Before UpdateXuatVien, the record does not count as discharged.
            Assert.False(kb.KiemTraRaVien("BN1", "BA1", "KB1"));

            kb.UpdateXuatVien("BN1", "BA1", "KB1", "Trần Thị Bình", Ngay2, "L01", "NV1", "1", "J18", "Viêm phổi", "", "", "1", 0, 0, 0, "", "", "1",
                "", "Tái khám", "05", "04/12/2026", "04/12/2026", 0, "K01", "Khỏi");

            Assert.True(kb.KiemTraRaVien("BN1", "BA1", "KB1"));
            // The check is keyed by the visit code as well, so KB9 is not discharged.
            Assert.False(kb.KiemTraRaVien("BN1", "BA1", "KB9"));
            // The discharge also marks the registration row in psdangky with ravien 1.
            Assert.Equal(1, Db.Scalar("select ravien from current.psdangky where maba = 'BA1'"));
            Assert.Equal(1, Db.Scalar("select tuyenxml from current.bnnoitru where maba = 'BA1'"));
            Assert.Equal(1L, Db.Scalar("select count(*) from current.nhatky where tacvu = 'Kết thúc điều trị'"));
        }

        [Fact]
        public void KhamBenh_lists_the_ward_with_patients_transferred_in_and_marks_those_seen_on_the_working_day()
        {
            Patient();
            // Places BA1 in K01 and adds BA2, which has madv K02 but has a chuyenphong row moving
            // it to K01. It also adds BA3, which is in K01 but marked discharged. A qtdieutri
            // entry for BA1 falls on the same day as Ngay1.
            Db.Exec("delete from current.chuyenphong; update current.bnnoitru set madv = 'K01', namvien = 1, ravien = 0, thangkt = '12', namkt = '2026';"
                + "insert into current.dmbenhnhan (mabn, holot, ten) values ('BN2', 'Lê', 'Nam'), ('BN3', 'Võ', 'Hà');"
                + "insert into current.bnnoitru (mabn, maba, makb, madv, namvien, ravien, thangkt, namkt, thangrv, namrv) values"
                + " ('BN2', 'BA2', 'KB2', 'K02', 1, 0, '12', '2026', null, null), ('BN3', 'BA3', 'KB3', 'K01', 1, 1, '11', '2026', '11', '2026');"
                + "insert into current.chuyenphong (mabn, maba, makb, madvc, thangkt, namkt) values ('BN2', 'BA2', 'KB2', 'K01', '12', '2026');"
                + "insert into current.qtdieutri (mabn, maba, madv, thangkt, namkt, ngaygio) values ('BN1', 'BA1', 'K01', '12', '2026', '2026-12-03 10:00')");
            // This constructor takes a working day first, Ngay1. The last argument is passed as it
            // stands.
            var kb = new KhamBenh(Ngay1, "12", "2026", "12", "2026", "K01", "P01", "bs01", "may1", 40);

            DataTable ds = kb.GetDsBNNoiTru("K01");

            // The list holds BA1 and the transferred BA2, while the discharged BA3 is excluded.
            Assert.Equal(2, ds.Rows.Count);
            DataRow bn1 = ds.Select("maba = 'BA1'")[0], bn2 = ds.Select("maba = 'BA2'")[0];
            Assert.Equal(0, bn1["chuyenkhoa"]);
            // khammoi is 1 for BA1 because it has a treatment entry on the working day given to
            // the constructor.
            Assert.Equal(1, bn1["khammoi"]);
            // BA2 is flagged as transferred in, and its name comes from dmbenhnhan.
            Assert.Equal(1, bn2["chuyenkhoa"]);
            Assert.Equal("Nam", bn2["ten"]);
            Assert.Empty(ds.Select("maba = 'BA3'"));
        }

        [Fact]
        public void KhamBenh_gives_the_discharge_information_with_its_catalogue_names()
        {
            Patient();
            // Gives the record codes for the doctor, result, autopsy finding, category and
            // treatment outcome. Each code resolves through its catalogue table.
            Db.Exec("delete from current.dmketqua; delete from current.dmgiaiphau; delete from current.dmdoituong;"
                + "insert into current.dmketqua (makq, tenkq) values ('1', 'Khỏi'); insert into current.dmgiaiphau (magp, tengp) values ('GP1', 'Phù hợp');"
                + "insert into current.dmdoituong (madt, tendt, bhyt) values ('BH', 'Bảo hiểm', 1);"
                + "update current.bnnoitru set manv = 'NV1', makq = '1', magp = 'GP1', madt = 'BH', maxt = '01'");

            // The result is a Hashtable keyed by column name.
            Hashtable rv = NewKhamBenh().GetThongTinRaVien("BN1", "BA1");

            Assert.Equal("Lê Văn Cường", rv["tenbs"]);
            Assert.Equal("Khỏi", rv["tenkq"]);
            Assert.Equal("Phù hợp", rv["tengp"]);
            Assert.Equal("Bảo hiểm", rv["doituong"]);
            // dt_bhyt copies the bhyt flag of the patient category BH.
            Assert.Equal(1, rv["dt_bhyt"]);
            Assert.Equal("Điều trị tiếp", rv["tenxt"]);
            // An unknown record gives an empty Hashtable rather than null.
            Assert.Empty(NewKhamBenh().GetThongTinRaVien("BN1", "BA9"));
        }

        [Fact]
        public void KhamBenh_hands_out_the_lowest_free_storage_and_transfer_numbers()
        {
            // Seeds number pools. In each pool, entry 1 is already issued and entries 2 and 3 are
            // free, all with tam false.
            Db.Exec("delete from current.soluutru; delete from current.socv;"
                + "insert into current.soluutru (stt, tam, dacap) values (1, false, true), (2, false, false), (3, false, false);"
                + "insert into current.socv (socv, tam, dacap) values ('CV1', false, true), ('CV2', false, false), ('CV3', false, false)");
            var kb = NewKhamBenh();

            // The lowest free number is returned: 2.
            Assert.Equal(2m, kb.GetSoLuuTru("2026"));
            // This call takes 2 out of the free pool, so the next lookup gives 3.
            kb.UpdateSoLuuTru(true, false, 2, "2026");
            Assert.Equal(3m, kb.GetSoLuuTru("2026"));
            // This call marks 2 as issued, which CheckSoLuuTruDaCap then reports. Number 3 is
            // still free.
            kb.UpdateSoLuuTru(false, true, 2, "2026");
            Assert.True(kb.CheckSoLuuTruDaCap(2, "2026"));
            Assert.False(kb.CheckSoLuuTruDaCap(3, "2026"));
            // The transfer numbers follow the same rule: CV1 is issued, so the lowest free code is
            // CV2.
            Assert.Equal("CV2", kb.GetSoChuyenVien());
            kb.UpdateSoChuyenVien(true, false, "CV2");
            Assert.Equal("CV3", kb.GetSoChuyenVien());
            Assert.True(kb.CheckSoChuyenVienDaCap("CV1"));
            // After the first update call, CV2 is reserved but not yet issued.
            Assert.False(kb.CheckSoChuyenVienDaCap("CV2"));
        }

        [Fact]
        public void KhamBenh_saves_a_transfer_changes_it_and_undoes_a_failed_one()
        {
            Db.Exec("delete from current.chuyenvien; delete from current.khambenh; insert into current.khambenh (mabn, makb, maba) values ('BN1', 'KB1', 'BA1')");
            var kb = NewKhamBenh();
            // The entity holds the transfer fields, and its Chuyenvien Hashtable carries the
            // columns of the chuyenvien row.
            kb.khambenh = new DataAccess.Entity.KhamBenh { Mabn = "BN1", Makb = "KB1", Madv = "K01", Maphong = "P01", Lydo = "Vượt khả năng", Mabv = "79001",
                Chuyenvien = new Hashtable { { "noitru", 1 }, { "phuongtien", "Xe cứu thương" }, { "manvc", "NV2" }, { "dauhieuls", "Sốt" }, { "tinhtrang", "Nặng" } } };

            Assert.True(kb.InsChuyenVien());
            // Only tinhtrang changes before the update, so the stored row must show the new state.
            kb.khambenh.Chuyenvien["tinhtrang"] = "Ổn";
            Assert.True(kb.UpdChuyenVien());
            kb.khambenh = new DataAccess.Entity.KhamBenh { Mabn = "BN1", Makb = "KB1", Lydo = "Theo yêu cầu" };
            // This entity has no Chuyenvien table, and the insert is expected to throw.
            Assert.ThrowsAny<Exception>(() => kb.InsChuyenVien());

            // The failed insert added no second chuyenvien row.
            Assert.Equal(1L, Db.Scalar("select count(*) from current.chuyenvien"));
            Assert.Equal("Ổn", Db.Scalar("select tinhtrang from current.chuyenvien where mabn = 'BN1' and makb = 'KB1' and mabv = '79001'"));
            // khambenh.lydo still has the first transfer's reason, so the failed insert did not
            // change it.
            Assert.Equal("Vượt khả năng", Db.Scalar("select lydo from current.khambenh"));
        }

        [Fact]
        public void KhamBenh_totals_costs_net_of_returns_and_payments_net_of_refunds_leaving_out_deleted_rows()
        {
            // Seeds inpatient slips and CLS orders for BA1, plus one deleted slip, one deleted
            // order, one outpatient slip and two congno rows, one of them deleted.
            Db.Exec("delete from current.thangkt; delete from current.chungtu; delete from current.chidinhcls; delete from current.congno;"
                + "insert into current.chungtu (sohd, mabn, makh, loaixn, noitru, xoa, thanhtien) values"
                + " ('HD1', 'BN1', 'BA1', 'xbb', 1, 0, 30000), ('HD2', 'BN1', 'BA1', 'nkt', 1, 0, 10000), ('HD3', 'BN1', 'BA1', 'xbb', 1, 1, 99000), ('HD4', 'BN1', 'BA1', 'xbb', 0, 0, 5000);"
                + "insert into current.chidinhcls (mabn, maba, macls, noitru, xoa, thanhtien) values ('BN1', 'BA1', 'XN1', 1, 0, 50000), ('BN1', 'BA1', 'XN2', 1, 1, 70000);"
                + "insert into current.congno (mabn, maba, tamung, thu, miengiam, chi, xoa) values ('BN1', 'BA1', 1000000, 200000, 50000, 100000, 0), ('BN1', 'BA1', 500000, 0, 0, 0, 1)");
            var kb = NewKhamBenh();

            // Total cost is xbb 30000 − nkt 10000 + CLS 50000 = 70000. The deleted HD3, the
            // deleted XN2 and the outpatient HD4 are left out.
            Assert.Equal(70000d, kb.GetTongChiPhi("BN1", "BA1"));
            // The deleted congno row of 500000 is left out of this total.
            Assert.Equal(1150000d, kb.GetTongThu("BN1", "BA1"));
            // The deposit total is the deposit of 1000000 less the 100000 paid out.
            Assert.Equal(900000d, kb.GetTongTamUng("BN1", "BA1"));
            // A record with no payments gives 0 rather than null.
            Assert.Equal(0d, kb.GetTongThu("BN1", "BA9"));
            Db.Exec("insert into current.thangkt (thang, namkt, ketchuyen) values ('12', '2026', true)");
            // An instance created after the month is marked closed returns 0 for the same record.
            Assert.Equal(0d, NewKhamBenh().GetTongThu("BN1", "BA1"));
        }

        [Fact]
        public void KhamBenh_biopsy_sheet_is_written_once_then_updated()
        {
            Patient();
            // Two orders of XN1 for the same visit at different times, Ngay1 and Ngay2, so each
            // biopsy sheet is tied to one order time.
            Db.Exec("delete from current.pssinhthiet; delete from current.chidinhcls;"
                + "insert into current.chidinhcls (mabn, maba, makb, macls, ngaykcb) values ('BN1', 'BA1', 'KB1', 'XN1', '2026-12-03 08:00'), ('BN1', 'BA1', 'KB1', 'XN1', '2026-12-04 09:30')");
            var kb = NewKhamBenh();

            kb.InsertSinhThiet("BN1", "BA1", "XN1", Ngay1, "Dạ dày", "Formol", Ngay1, "Tóm tắt", "", "", "", "Viêm");
            // A second insert with the same keys and time updates the sheet instead of adding a
            // row.
            kb.InsertSinhThiet("BN1", "BA1", "XN1", Ngay1, "Dạ dày", "Formol 10%", Ngay1, "Tóm tắt", "", "", "", "Loét");
            // Writes divat onto the order at Ngay2's time only. The order at Ngay1's time keeps
            // null.
            kb.UpdateDiVat("BN1", "BA1", "XN1", "Mảnh 1cm", Ngay2);
            Hashtable st = kb.GetSinhThiet("BN1", "BA1", "XN1", Ngay1);

            Assert.Equal(1L, Db.Scalar("select count(*) from current.pssinhthiet"));
            // makb comes from the matching order, since InsertSinhThiet is not given a visit code.
            Assert.Equal("KB1", Db.Scalar("select makb from current.pssinhthiet"));
            Assert.Equal("Formol 10%", st["dungdichcodinh"]);
            Assert.Equal("Loét", st["chandoanlamsang"]);
            // No sheet exists yet for the order at Ngay2, so the result is an empty Hashtable.
            Assert.Empty(kb.GetSinhThiet("BN1", "BA1", "XN1", Ngay2));
            Assert.Equal("Mảnh 1cm", Db.Scalar("select divat from current.chidinhcls where ngaykcb = '2026-12-04 09:30'"));
            Assert.Equal(DBNull.Value, Db.Scalar("select divat from current.chidinhcls where ngaykcb = '2026-12-03 08:00'"));

            // the sheet of a second order of the same service keeps the first one's
            kb.InsertSinhThiet("BN1", "BA1", "XN1", Ngay2, "Đại tràng", "Formol", Ngay2, "Tóm tắt", "", "", "", "Polyp");
            Assert.Equal("Loét", kb.GetSinhThiet("BN1", "BA1", "XN1", Ngay1)["chandoanlamsang"]);
            Assert.Equal("Polyp", kb.GetSinhThiet("BN1", "BA1", "XN1", Ngay2)["chandoanlamsang"]);
        }

        [Fact]
        public void KhamBenh_warns_when_the_diagnoses_of_the_stay_exceed_the_configured_count()
        {
            Patient();
            // Sets the diagnosis limit to 2 and the separator to ';'. The record already has J18
            // as its main code and I10 as a secondary code.
            Db.Exec("delete from current.system; insert into current.system (tents, giatri) values ('ma_benh_kt.soluong', '2'), ('pcchandoan', ';');"
                + "insert into current.qtdieutri (mabn, maba, makb, maicd, maicdp) values ('BN1', 'BA1', 'KB1', 'J18', 'I10')");
            var kb = NewKhamBenh();

            // Joins stored and new codes with ';', trims the spaces and drops the repeated J18,
            // which gives J18;I10;K29.
            Assert.Equal("J18;I10;K29", kb.gomTenBenh("BN1", "BA1", "KB1", true, ";", "J18; K29"));
            Db.Boxes = 0;
            // With K29 added, the call returns false and shows no prompt.
            Assert.False(kb.vuot12Benh("BN1", "BA1", "KB1", "J18", "K29"));
            Db.Answer(DialogResult.OK);
            // Adding E11 as well makes it return true and show one prompt, answered OK.
            Assert.True(kb.vuot12Benh("BN1", "BA1", "KB1", "J18", "K29;E11"));
            Assert.Equal(1, Db.Boxes);
        }

        [Fact]
        public void _KhamBenh_specialty_sheet_is_written_once_then_updated()
        {
            Patient();
            Db.Exec("delete from current.kbphukhoa; delete from current.kbtongquat;"
                + "insert into current.kbtongquat (mabn, maba, makb, manv, toanthan) values ('BN1', 'BA1', 'KB1', 'NV1', 'Tỉnh'), ('BN1', 'BA0', 'KB0', 'NV2', 'Mệt')");
            var kb = new _KhamBenh("12", "2026", "K01", "bs01", "may1");

            kb.Insert_KBPhuKhoa("BN1", "KB1", "BA1", "Bình thường", "", "", "", "", "", "", "", "Đóng", "", "", "", "NV1", Ngay1, "HS1");
            // The second insert with the same keys replaces the cotc value and the staff member
            // rather than adding a row.
            kb.Insert_KBPhuKhoa("BN1", "KB1", "BA1", "Bình thường", "", "", "", "", "", "", "", "Mở 2cm", "", "", "", "NV2", Ngay2, "HS1");
            var pk = kb.GetKBPhuKhoa("BN1", "BA1", "HS1");
            DataTable ls = kb.GetLichSuKBTongQuat("BN1", "BA1");

            Assert.Equal(1L, Db.Scalar("select count(*) from current.kbphukhoa"));
            Assert.Equal("Mở 2cm", pk["cotc"]);
            // tennv comes from the last save's staff code, NV2.
            Assert.Equal("Phạm Dung", pk["tennv"]);
            // toanthan is taken from the kbtongquat row of the same record.
            Assert.Equal("Tỉnh", pk["toanthan"]);
            Assert.Equal(2, ls.Rows.Count);
            // The current record is listed first, with hientai 1.
            Assert.Equal(1, ls.Rows[0]["hientai"]);
            Assert.Equal("Phạm Dung", ls.Rows[1]["tennv"]);
            Assert.Empty(kb.GetKBPhuKhoa("BN1", "BA9", "HS1"));

            Db.Exec("delete from current.kbthankinh");
            // Saves twice with different phanxa values, so the read below must show the second
            // one.
            foreach (var phanXa in new[] { "Giảm", "Tăng" })
                kb.Insert_KBThanKinh("BN1", "KB1", "BA1", "", "", "", "", "", phanXa, "Run tay", "Tỉnh", "Rõ", "Đúng", "Lo âu",
                    "", "", "", "", "", "", "", "", "", "", "", "", "NV1", Ngay1, "HS1");
            var tk = kb.GetKBThanKinh("BN1", "BA1", "HS1");
            Assert.Equal(new object[] { "Tăng", "Run tay", "Tỉnh", "Rõ", "Đúng", "Lo âu" }, new[] { tk["phanxa"], tk["bieuhien"], tk["ythuckg"], tk["ythuctg"], tk["ythucbt"], tk["camxuc"] });

            Db.Exec("delete from current.bntruyenmau; delete from current.dmloaitm; insert into current.dmloaitm (loaitm, tenloai) values (1, 'Hồng cầu')");
            var tm = new DataTable();
            foreach (var c in new[] { "loaitm", "solan", "phanung" })
                tm.Columns.Add(c, typeof(int));
            tm.Rows.Add(1, 2, 0);
            kb.Insert_BNTruyenMau("BN1", "KB1", "BA1", tm, "HS1");
            // Saving the same table again does not add a second row.
            kb.Insert_BNTruyenMau("BN1", "KB1", "BA1", tm, "HS1");
            // tenloai comes from dmloaitm for type 1.
            Assert.Equal("Hồng cầu", kb.GetKBTruyenMau("BN1", "BA1", "HS1")["tenloai"]);
            Assert.Equal(1L, Db.Scalar("select count(*) from current.bntruyenmau"));
        }

        [Fact]
        public void Newborn_exam_and_history_are_updated_in_place_and_read_with_their_catalogue_names()
        {
            Patient();
            Db.Exec("delete from current.kbtresosinh; delete from current.hbtresosinh; delete from current.hbqtsinhtruong;"
                + "delete from current.dmmauda; delete from current.dmtinhtrangkh; delete from current.dmppde;"
                + "insert into current.dmmauda (mauda, diengiai) values (1, 'Hồng'), (2, 'Tím');"
                + "insert into current.dmtinhtrangkh (tinhtrang, diengiai) values (1, 'Khóc ngay');"
                + "insert into current.dmppde (ppde, tenpp) values (2, 'Mổ lấy thai')");
            var kb = new _KhamBenh("12", "2026", "K01", "bs01", "may1");
            var hb = new _HoiBenh("12", "2026", "K01", "bs01", "may1");

            // Saves skin colour 2 and then 1, with weight 3200 + skin colour, so the last save
            // shows as colour 1 and weight 3201.
            foreach (var mauda in new[] { 2, 1 })
                kb.Insert_KBTreSoSinh("BN1", "KB1", "BA1", "Lê Văn Cường", "BS", 0, 0, "", "", "", "Tỉnh", mauda, 3200 + mauda, 50, 34, 37, 40, "", 0, 140,
                    "", "", "", "", "", "", "", "", "NV1", Ngay1, "HS1");
            var kham = kb.GetKBTreSoSinh("BN1", "BA1", "HS1");
            // The colour code 1 is returned by its catalogue name.
            Assert.Equal("Hồng", kham["maudadg"]);
            Assert.Equal(3201, kham["cannang"]);
            Assert.Equal(1L, Db.Scalar("select count(*) from current.kbtresosinh"));

            // The birth history uses condition code 1 and delivery method 2, which are read back
            // by catalogue name.
            hb.Insert_HBTreSoSinh("BN1", "KB1", "BA1", "BA0", "BN0", "", 0, Ngay1, "Trong", 2, Ngay1, "Suy thai", 1, Ngay1, 8, 9, 10, 3200,
                "NV1", "Lê Văn Cường", "BS", "Bú mẹ", "NV1", Ngay1, "HS1");
            var hoi = hb.GetHBTreSoSinh("BN1", "BA1", "BN0", "BA0", "HS1");
            Assert.Equal("Khóc ngay", hoi["tinhtrangdg"]);
            Assert.Equal("Mổ lấy thai", hoi["cachdedg"]);
            Assert.Equal("Lê Văn Cường", hoi["tenbs"]);

            // Saves a weaning value of 0 and then 12. The single row ends with 12, returned as
            // decimal.
            foreach (var caiSua in new[] { 0, 12 })
                hb.Insert_HBQTSinhTruong("BN1", "KB1", "BA1", "Sốt", 2, "", "", "", 1, "", "", 3200, 0, "", "", "", "", "", "Sữa mẹ", caiSua, "", "",
                    1, 1, 0, 0, 0, 0, 0, "", "NV1", Ngay1, "HS1");
            Assert.Equal(12m, hb.GetHBQTSinhTruong("BN1", "BA1", "HS1")["caisua"]);
            Assert.Equal(1L, Db.Scalar("select count(*) from current.hbqtsinhtruong"));
        }

        [Fact]
        public void HoiBenh_history_is_written_once_then_updated_and_listed_by_record()
        {
            Patient();
            Db.Exec("delete from current.hbtsbenh");
            var hb = new _HoiBenh("12", "2026", "K01", "bs01", "may1");

            // An older history for record BA0 by NV2, saved before the two BA1 saves.
            hb.Insert_HBTSBenh("BN1", "KB0", "BA0", "Ho", 3, "", "", 0, 0, 0, 1, 0, 0, "", "NV2", Ngay1.AddMonths(-6), "HS0", "", "", Ngay1, "", "");
            hb.Insert_HBTSBenh("BN1", "KB1", "BA1", "Sốt", 2, "Sốt 2 ngày", "", 1, 0, 0, 0, 0, 0, "", "NV1", Ngay1, "HS1", "", "", Ngay1, "", "");
            // The second BA1 save updates the row from the first, so lydovv and ngaybenh show the
            // later values.
            hb.Insert_HBTSBenh("BN1", "KB1", "BA1", "Sốt, ho", 3, "Sốt 3 ngày", "", 1, 0, 0, 0, 0, 0, "", "NV1", Ngay1, "HS1", "", "", Ngay1, "", "");
            var ts = hb.GetHBTSBenh("BN1", "BA1", "HS1");
            DataTable ls = hb.GetLichSuHoiBenh("BN1", "BA1");

            Assert.Equal("Sốt, ho", ts["lydovv"]);
            Assert.Equal(3m, ts["ngaybenh"]);
            // tennv is the name of NV1, the staff member on the BA1 save.
            Assert.Equal("Lê Văn Cường", ts["tennv"]);
            Assert.Equal(2, ls.Rows.Count);
            // The current record BA1 is listed first, with hientai 1, and BA0 second.
            Assert.Equal("BA1", ls.Rows[0]["maba"]);
            Assert.Equal(1, ls.Rows[0]["hientai"]);
            Assert.Equal(0, ls.Rows[1]["hientai"]);
        }

        [Fact]
        public void HoiBenh_obstetric_history_keeps_the_past_pregnancies_on_first_save()
        {
            Patient();
            Db.Exec("delete from current.hbsankhoa; delete from current.tssankhoa");
            var hb = new _HoiBenh("12", "2026", "K01", "bs01", "may1");
            var ts = new DataTable();
            // The table columns are the fields of one past pregnancy, all typed int.
            foreach (var c in new[] { "lanthai", "nam", "dedt", "say", "hut", "nao", "covac", "chuantc", "chuatrung", "thaicl", "conhs", "cannang", "ppde", "taibien" })
                ts.Columns.Add(c, typeof(int));
            ts.Rows.Add(1, 2020, 1, 0, 0, 0, 0, 0, 0, 0, 1, 3100, 1, 0);

            hb.Insert_HBSanKhoa("BN1", "KB1", "BA1", "Chuyển dạ", 1, "", "", Ngay1, Ngay1, 39, "BV1", 1, 2, Ngay1, "Đau bụng", "", Ngay1, 28, "Đều", 28, 5, "Vừa",
                Ngay1, 25, "", "NV1", Ngay1, "HS1", ts);

            // The past pregnancy is stored with the first save and read back with its year as
            // decimal.
            Assert.Equal(2020m, ((DataRow)Assert.Single(hb.GetHBTSSanKhoa("BN1", "BA1", "HS1").Rows))["nam"]);
        }

        [Fact]
        public void HoiChan_inserts_a_consultation_and_updates_it_by_id()
        {
            Db.Exec("delete from current.hoichan");
            var hc = new HoiChanBussinessLogic();
            // HC1 is inserted with vitals. HC2 below is a different id with a due date, so the
            // update can be told apart by id.
            hc.hoichan = new HoiChan { Id = "HC1", Mabn = "BN1", Maba = "BA1", Makb = "KB1", Ngay = Ngay1, Ketluan = "Mổ", Noitru = 1, Mach = 80, Nhietdo = 37.5m };
            Assert.True(hc.Insert());
            hc.hoichan = new HoiChan { Id = "HC2", Mabn = "BN1", Maba = "BA1", Makb = "KB1", Ngay = Ngay2, Ketluan = "Theo dõi", Dusanh = new DateTime(2027, 3, 1) };
            Assert.True(hc.Insert());

            // Changes only the entity's ketluan. Update must write it to the row with Id HC2.
            hc.hoichan.Ketluan = "Chuyển viện";
            Assert.True(hc.Update());

            Assert.Equal(2L, Db.Scalar("select count(*) from current.hoichan"));
            // HC1 keeps its own conclusion after the update.
            Assert.Equal("Mổ", Db.Scalar("select ketluan from current.hoichan where id = 'HC1'"));
            Assert.Equal("Chuyển viện", Db.Scalar("select ketluan from current.hoichan where id = 'HC2'"));
            Assert.Equal(new DateTime(2027, 3, 1), Db.Scalar("select dusanh from current.hoichan where id = 'HC2'"));
            // A consultation with no patient code is expected to make Insert throw.
            hc.hoichan = new HoiChan { Id = "HC3", Mabn = null };
            Assert.ThrowsAny<Exception>(() => hc.Insert());
            // The failed insert left the count at 2.
            Assert.Equal(2L, Db.Scalar("select count(*) from current.hoichan"));
        }

        [Fact]
        public void KhamBenh_reads_the_drug_orders_of_a_closed_month_from_store()
        {
            Patient();
            // Closes the month and places the treatment entry and its drug order only in store,
            // linked by iddienbien DB1.
            Db.Exec("delete from store.pshdxn; delete from current.pshdxn; delete from current.dmthuoc;"
                + "insert into current.thangkt (thang, namkt, ketchuyen) values ('12', '2026', true);"
                + "insert into current.dmthuoc (mahh, tenhh, dvt) values ('T1', 'Paracetamol', 'viên');"
                + "insert into store.qtdieutri (mabn, maba, iddienbien, ngaygio) values ('BN1', 'BA1', 'DB1', '2026-12-03 08:00');"
                + "insert into store.pshdxn (mabn, makh, iddienbien, ngayhd, mahh, loaixn, soluong, noitru, xoa) values ('BN1', 'BA1', 'DB1', '2026-12-03', 'T1', 'xbb', 2, 1, 0)");

            DataTable db = NewKhamBenh().GetDienBienDieuTri("BN1", "BA1");

            // ylenh carries the order as text that includes the drug name from dmthuoc.
            Assert.Contains("Paracetamol", (string)((DataRow)Assert.Single(db.Rows))["ylenh"]);
        }

        /// <summary>
        /// Builds a menu table with the column set UpdateNuTrition reads. Each array becomes one
        /// row, in column order.
        /// </summary>
        static DataTable Nutrition(params object[][] rows)
        {
            var dt = new DataTable();
            foreach (var c in new[] { "macls", "tencls", "dvt", "giabh", "giadan", "giadv" })
                dt.Columns.Add(c, typeof(object));
            foreach (var r in rows)
                dt.Rows.Add(r);
            return dt;
        }

        [Fact]
        public void DinhDuong_replaces_the_menu_and_marks_orders_done()
        {
            Patient();
            // Seeds one patient order for DD1 and one staff order N1 for DD2 by NV1. Both are in
            // K01 and neither is marked done.
            Db.Exec("delete from current.dmnutrition; delete from current.chidinhcls; delete from current.chidinhnutrition; delete from current.dmcls; delete from current.dmdonvi;"
                + "insert into current.dmdonvi (madv, tendv) values ('K01', 'Nội');"
                + "insert into current.dmcls (macls, tencls, dvt, kho) values ('DD1', 'Cháo', 'suất', 'DV'), ('DD2', 'Cơm', 'suất', 'DV');"
                + "insert into current.chidinhcls (mabn, maba, makb, macls, madv, noitru, soluong, thangkt, namkt, ngaycd, ngaykcb) values"
                + " ('BN1', 'BA1', 'KB1', 'DD1', 'K01', 1, 2, '12', '2026', '2026-12-03 08:00', '2026-12-03 08:00');"
                + "insert into current.chidinhnutrition (id, manv, macls, madv, soluong, thangkt, namkt, ngaycd) values ('N1', 'NV1', 'DD2', 'K01', 1, '12', '2026', '2026-12-03 11:00')");
            var dd = new DinhDuong();

            // Replacing the menu with DD1 and DD2 succeeds.
            Assert.True(dd.UpdateNuTrition(Nutrition(new object[] { "DD1", "Cháo", "suất", 0, 15000, 15000 }, new object[] { "DD2", "Cơm", "suất", 0, 25000, 25000 })));
            Db.Boxes = 0;
            Db.Answer(DialogResult.OK);
            // A non-numeric price makes the replacement fail. One prompt is shown and the call
            // returns false.
            Assert.False(dd.UpdateNuTrition(Nutrition(new object[] { "DD3", "Sữa", "hộp", "không số", 0, 0 })));
            Assert.Equal(1, Db.Boxes);
            // The menu still holds the two items from the earlier successful replacement.
            Assert.Equal(2, dd.GetDmCLSChon().Rows.Count);

            DataTable cd = dd.GetChiDinhNuTrition("K01", "12", "2026");
            Assert.Equal(2, cd.Rows.Count);
            // A staff order is listed with the staff code in mabn, tam 0 and the first name from
            // dmnhanvien.
            Assert.Contains(cd.Select(), r => (string)r["mabn"] == "NV1" && (int)r["tam"] == 0 && (string)r["ten"] == "Cường");
            // The lists are SQL tuple strings. The record list holds the patient record BA1 and
            // the staff code NV1, and the time list holds both order times.
            dd.UpdateChiDinhNuTrition("12", "2026", "K01", "('BN1')", "('BA1', 'NV1')", "('DD1', 'DD2')",
                "('2026-12-03 08:00', '2026-12-03 11:00')", Ngay2, "TH01");

            DataTable soth = dd.GetSoTH("12", "2026", "00");
            Assert.Single(soth.Rows);
            Assert.Equal("Nội", soth.Rows[0]["tendv"]);
            Assert.Equal(2, dd.GetNuTritionChiTiet("12", "2026", "K01").Rows.Count);
            // Each of the two tables has exactly one row marked done with TH01.
            Assert.Equal(1L, Db.Scalar("select count(*) from current.chidinhcls where soth = 'TH01' and dath = 1"));
            Assert.Equal(1L, Db.Scalar("select count(*) from current.chidinhnutrition where soth = 'TH01' and dath = 1"));
        }

        [Fact]
        public void DinhDuong_reports_the_meals_served_by_days_and_by_quarter()
        {
            Patient();
            // Seeds done DD1 orders in November and December, an undone DD1 order of 5 in
            // December, and a done XN1 order under a different kho.
            Db.Exec("delete from current.chidinhcls; delete from current.dmcls;"
                + "insert into current.dmcls (macls, tencls, dvt, kho) values ('DD1', 'Cháo', 'suất', 'DV'), ('XN1', 'Công thức máu', 'lần', 'XN');"
                + "insert into current.chidinhcls (mabn, maba, makb, macls, soluong, chiphint, dath, thangkt, namkt, ngaykcb, madv) values"
                + " ('BN1', 'BA1', 'KB1', 'DD1', 2, 1, 1, '12', '2026', '2026-12-03 08:00', 'K01'), ('BN1', 'BA1', 'KB1', 'DD1', 1, 1, 1, '11', '2026', '2026-11-20 08:00', 'K01'),"
                + " ('BN1', 'BA1', 'KB1', 'DD1', 5, 1, 0, '12', '2026', '2026-12-04 08:00', 'K01'), ('BN1', 'BA1', 'KB1', 'XN1', 1, 1, 1, '12', '2026', '2026-12-03 08:00', 'K01')");
            var dd = new DinhDuong();

            // The one served meal in December gives one row, with the patient's full name.
            Assert.Equal("Trần Thị Bình", ((DataRow)Assert.Single(dd.GetTongHopDD(20261201, 20261231, "K01").Rows))["hoten"]);
            // Only the done December DD1 order of 2 is counted. The undone order and the XN1 order
            // are not.
            Assert.Equal(2m, ((DataRow)Assert.Single(dd.GetTongHo(20261201, 20261231).Rows))["soluong"]);
            Assert.Equal(2, dd.GetTongHopQuyNam("('10', '11', '12')", "('2026')").Rows.Count);
            // Over the quarter, the done DD1 orders add up to 2 + 1 = 3.
            Assert.Equal(3m, ((DataRow)Assert.Single(dd.GetTongHoQuyNam("('10', '11', '12')", "('2026')").Rows))["soluong"]);
        }

        [Fact]
        public void Nutrion_NV_orders_staff_meals_checks_and_deletes_them()
        {
            // DV058 and DD2 both have catalogue names, so GetNutrition_DaCD can show tencls.
            Db.Exec("delete from current.chidinhnutrition; delete from current.dmcls; insert into current.dmcls (macls, tencls, dvt) values ('DV058', 'Suất ăn', 'suất'), ('DD2', 'Cơm', 'suất')");
            var nv = new Nutrion_NV();
            var ct = new DataTable();
            foreach (var c in new[] { "macls", "giabh", "giadan", "giadv", "thanhtien", "soluong" })
                ct.Columns.Add(c, c == "macls" ? typeof(string) : typeof(decimal));
            ct.Rows.Add("DV058", 0m, 20000m, 20000m, 40000m, 2m);
            ct.Rows.Add("DD2", 0m, 25000m, 25000m, 25000m, 1m);

            // Inserts one staff order, N1, with a line for each table row.
            nv.Insert("N1", "NV1", "12", "2026", Ngay1, "K01", ct);
            // KiemTraTH gives 0 until the line is marked done.
            Assert.Equal(0, nv.KiemTraTH("NV1", "DV058", Ngay1));
            Db.Exec("update current.chidinhnutrition set dath = 1 where macls = 'DV058'");

            Assert.Equal(2, nv.GetNutrition_DaCD("NV1").Rows.Count);
            // After marking it done, the check gives 1 at Ngay1 and 0 at another time or for
            // another item.
            Assert.Equal(1, nv.KiemTraTH("NV1", "DV058", Ngay1));
            Assert.Equal(0, nv.KiemTraTH("NV1", "DV058", Ngay2));
            Assert.Equal(0, nv.KiemTraTH("NV1", "DD2", Ngay1));
            // The update sets DD2's quantity to 3, and DV058 keeps 2.
            nv.Update("N1", "NV1", "12", "2026", Ngay1, "DD2", "K01", 0, 25000, 25000, 75000, 3);
            Assert.Equal("DD2 3, DV058 2", Db.Scalar("select string_agg(macls || ' ' || soluong::float8, ', ' order by macls) from current.chidinhnutrition"));
            // The call is given Ngay2 and then Ngay1 and removes the DD2 line, so only DV058
            // remains.
            Assert.True(nv.Delete("NV1", "DD2", Ngay2, Ngay1));
            DataTable left = nv.GetNutrition_DaCD("NV1");
            Assert.Single(left.Rows);
            Assert.Equal("Suất ăn", left.Rows[0]["tencls"]);
        }

        [Fact]
        public void PPCham_sets_and_reads_the_care_method_of_one_order()
        {
            Db.Exec("delete from current.chidinhcls;"
                + "insert into current.chidinhcls (mabn, maba, makb, macls, idchidinh, ngaykcb) values ('BN1', 'BA1', 'KB1', 'CS1', 'I1', '2026-12-03 08:00:00'), ('BN1', 'BA1', 'KB1', 'CS1', 'I2', '2026-12-04 09:30:00')");
            var pp = new PPCham();

            // Only the order whose time equals Ngay2 gets the care method.
            pp.UpdatePPCham("BN1", "BA1", "KB1", "CS1", Ngay2, "Cấp II");

            Assert.Equal("Cấp II", pp.getPPCham("BN1", "BA1", "KB1", "CS1", Ngay2)["ppcham"]);
            Assert.Equal("I1", pp.getPPCham("BN1", "BA1", "KB1", "CS1", Ngay1)["idchidinh"]);
            // The order at Ngay1's time keeps a null ppcham.
            Assert.Equal(DBNull.Value, pp.getPPCham("BN1", "BA1", "KB1", "CS1", Ngay1)["ppcham"]);
            // A time one second off matches no order, so the lookup needs the exact time.
            Assert.Empty(pp.getPPCham("BN1", "BA1", "KB1", "CS1", Ngay1.AddSeconds(1)));
        }
    }
}
