/*
 * Checks the accident-record classes and the duty-roster class against live tables in the current
 * and store schemas. Each test opens with SQL that empties the tables it reads and seeds catalogue
 * rows. It then calls PhieuTaiNan, TaiNanTT or LichTruc and checks their results together with row
 * counts read straight from the tables.
 */
using System;
using System.Data;
using BusinessLogic;
using BusinessLogic.Classes;
using Xunit;

namespace Program.Tests
{
    public class AccidentRosterTests
    {
        [Fact]
        public void PhieuTaiNan_saves_one_form_a_record_and_reads_it_back()
        {
            Db.Exec("delete from current.phieutainan");
            var phieu = new PhieuTaiNan();
            phieu.phieutainan.Mabn = "BN1"; phieu.phieutainan.Makb = "KB1"; phieu.phieutainan.Maba = "BA1";
            phieu.phieutainan.Nghenghiep = 3; phieu.phieutainan.Diadiem = 2; phieu.phieutainan.Xutri = 1;
            phieu.phieutainan.Thangkt = "12"; phieu.phieutainan.Namkt = "2026"; phieu.phieutainan.Ngaylap = new DateTime(2026, 12, 9);
            Assert.True(phieu.InsPhieuTaiNan());
            // The second save uses the same patient, exam and record codes, and the test expects
            // one row holding the new Diadiem, so a repeat save updates rather than adds.
            phieu.phieutainan.Diadiem = 5;
            Assert.True(phieu.InsPhieuTaiNan());

            DataRow row = phieu.GetPhieuTaiNan("BN1", "KB1", "BA1");

            Assert.Equal(1L, Db.Scalar("select count(*) from current.phieutainan"));
            // Numeric columns come back as decimal, hence 5m and 3m.
            Assert.Equal(5m, row["diadiem"]);
            Assert.Equal(3m, row["nghenghiep"]);
            Assert.Equal(new DateTime(2026, 12, 9), row["ngaylap"]);
            // A record code with no saved form gives null, not an empty row.
            Assert.Null(phieu.GetPhieuTaiNan("BN1", "KB1", "BA2"));
        }

        [Fact]
        public void TaiNanTT_adds_then_updates_the_accident_of_a_record_with_its_catalogue_names()
        {
            // The staff and body-part rows seeded here are what GetTaiNanBN is expected to join in
            // as hoten and tenbp.
            Db.Exec("delete from current.tainan; delete from current.thangkt; delete from current.bnnoitru; delete from current.dmnhanvien; delete from current.dmbophan;"
                + "insert into current.dmnhanvien (manv, holot, ten) values ('BS1', 'Trần Thị', 'Bình');"
                + "insert into current.dmbophan values ('BP1', 'Đầu'), ('BP2', 'Tay');"
                + "insert into current.bnnoitru (mabn, maba) values ('BN1', 'BA1')");
            var taiNan = new TaiNanTT("K01", "12/2026", "BN1", "BA1", "KB1", "bs01", "may1");

            taiNan.Insert("BN1", "BA1", "KB1", new DateTime(2026, 12, 1, 8, 0, 0), "BS1", "S06", "Chấn thương đầu", "", "", "Ngã ba", "BP1", "N1", "D1", "DD1", "X1", "Tỉnh", "", 1, 0, "Ngã xe", "Khâu");
            // A second Insert with the same keys and department replaces the first: one row is
            // expected, carrying BP2 and the discharge state of this call.
            taiNan.Insert("BN1", "BA1", "KB1", new DateTime(2026, 12, 1, 8, 0, 0), "BS1", "S06", "Chấn thương đầu", "", "", "Ngã ba", "BP2", "N1", "D1", "DD1", "X1", "Tỉnh", "Ổn", 1, 1, "Ngã xe", "Khâu");
            taiNan.UpdateTNGT("BN1", "BA1", 1);
            // After both UpdateTNGT overloads, tngt, xacnhan and mabv are expected to hold the
            // values of the last call.
            taiNan.UpdateTNGT("BN1", "BA1", 1, 1, "BV2");
            var ht = taiNan.GetTaiNanBN();

            Assert.Equal(1L, Db.Scalar("select count(*) from current.tainan"));
            Assert.Equal("Tay", ht["tenbp"]);
            // hoten is expected as holot and ten joined with one space.
            Assert.Equal("Trần Thị Bình", ht["hoten"]);
            Assert.Equal(1, ht["tngt"]);
            // The month text given to the constructor is expected back split into thangkt and
            // namkt, and the constructor's account comes back as taikhoan.
            Assert.Equal("12", ht["thangkt"]);
            Assert.Equal("2026", ht["namkt"]);
            Assert.Equal(1, ht["xacnhan"]);
            Assert.Equal("BV2", ht["mabv"]);
            Assert.Equal(new object[] { "N1", "D1", "DD1", "X1", "Ổn" }, new[] { ht["mann"], ht["madb"], ht["madd"], ht["maxt"], ht["tinhtrangrv"] });
            Assert.Equal("bs01", ht["taikhoan"]);
        }

        [Fact]
        public void TaiNanTT_keeps_the_accident_each_department_records_for_the_same_record()
        {
            Db.Exec("delete from current.tainan; delete from current.thangkt");

            new TaiNanTT("K01", "12/2026", "BN1", "BA1", "KB1", "bs01", "may1").Insert("BN1", "BA1", "KB1", new DateTime(2026, 12, 1, 8, 0, 0), "BS1", "", "", "", "", "", "BP1", "", "", "", "", "", "", 1, 0, "", "");
            new TaiNanTT("K02", "12/2026", "BN1", "BA1", "KB1", "bs02", "may2").Insert("BN1", "BA1", "KB1", new DateTime(2026, 12, 2, 8, 0, 0), "BS2", "", "", "", "", "", "BP2", "", "", "", "", "", "", 0, 0, "", "");

            // Two departments writing for the same patient and record keep two rows, and each
            // object reads back the row of its own department.
            Assert.Equal(2L, Db.Scalar("select count(*) from current.tainan"));
            Assert.Equal("BP2", new TaiNanTT("K02", "12/2026", "BN1", "BA1", "KB1", "", "").GetTaiNanBN()["mabp"]);
        }

        [Fact]
        public void TaiNanTT_of_a_closed_month_goes_to_the_store_table()
        {
            // The seeded month row has ketchuyen true; an object for that month is expected to
            // write into store.tainan and leave current.tainan empty.
            Db.Exec("delete from current.tainan; delete from store.tainan; delete from current.thangkt;"
                + "insert into current.thangkt (thang, thangkt, namkt, ketchuyen) values ('11/2026', '11', '2026', true)");
            var closed = new TaiNanTT("K01", "11/2026", "BN1", "BA1", "KB1", "bs01", "may1");

            closed.Insert("BN1", "BA1", "KB1", new DateTime(2026, 11, 3), "BS1", "", "", "", "", "", "BP1", "", "", "", "", "", "", 0, 0, "", "");

            Assert.Equal(1L, Db.Scalar("select count(*) from store.tainan"));
            Assert.Equal(0L, Db.Scalar("select count(*) from current.tainan"));
            // Reads follow the same month rule: the closed-month object finds its row in store,
            // and an object for another month gets an empty collection.
            Assert.Equal("BP1", closed.GetTaiNanBN()["mabp"]);
            Assert.Empty(new TaiNanTT("K01", "12/2026", "BN1", "BA1", "KB1", "", "").GetTaiNanBN());
        }

        [Fact]
        public void LichTruc_puts_doctors_on_duty_lists_them_and_takes_them_off()
        {
            // BS3 has trangthai '0' and is never expected to be offered for duty; BS1 and BS2 are
            // active in K01.
            Db.Exec("delete from current.lichtruc; delete from current.dmnhanvien;"
                + "insert into current.dmnhanvien (manv, holot, ten, madv, trangthai, duockham, taikhoan) values"
                + " ('BS1', 'Lê', 'An', 'K01', '1', '1', 'bs1'), ('BS2', 'Võ', 'Ba', 'K01', '1', '1', 'bs2'), ('BS3', 'Hồ', 'Ca', 'K01', '0', '1', 'bs3')");
            var lichTruc = new LichTruc();
            lichTruc.lichtruc.Madv = "K01"; lichTruc.lichtruc.Maphong = "P1"; lichTruc.lichtruc.Manv = "BS1";
            lichTruc.lichtruc.Holot = "Lê"; lichTruc.lichtruc.Ten = "An"; lichTruc.lichtruc.Ngaytruc = new DateTime(2026, 12, 10);
            lichTruc.lichtruc.Trangthai = 1; lichTruc.lichtruc.Tenmay = "may1"; lichTruc.lichtruc.Module = "10";

            // With BS1 already on duty for this department, machine and module, only BS2 is
            // expected among the doctors not on duty.
            Assert.True(lichTruc.InsBacSiTruc());
            DataTable chua = lichTruc.DsBsChuaTruc("K01", "may1", "10");
            // After the listed doctor is put on duty, two are expected on duty and the not-on-duty
            // list is expected empty.
            lichTruc.InsDsBacSiTruc(chua, "may1", new DateTime(2026, 12, 10));

            Assert.Equal(new[] { "BS2" }, new[] { (string)chua.Rows[0]["manv"] });
            Assert.Single(chua.Rows);
            Assert.Equal(2, lichTruc.DsBsTruc().Rows.Count);
            Assert.Empty(lichTruc.DsBsChuaTruc("K01", "may1", "10").Rows);
            Assert.Equal("An", lichTruc.FindBsTruc("K01", "P1", "BS1")[2]);
            Assert.Equal("BS1", lichTruc.DefaultBsTruc()["manv"]);

            // UpdBacSiTruc and DelBacSiTruc are given BS1's row through lichtruc.Id, so its id is
            // read from the table first.
            lichTruc.lichtruc.Id = Convert.ToInt32(Db.Scalar("select id from current.lichtruc where manv = 'BS1'"));
            lichTruc.lichtruc.Trangthai = 0;
            // With Trangthai 0, BS1 is expected to drop from the on-duty list, leaving BS2 first.
            // After DelBacSiTruc no one is expected on duty, while getDSBacSi still lists the two
            // active staff.
            Assert.True(lichTruc.UpdBacSiTruc("0"));
            Assert.Equal("BS2", (string)lichTruc.DsBsTruc().Rows[0]["manv"]);
            Assert.True(lichTruc.DelBacSiTruc());
            Assert.Empty(lichTruc.DsBsTruc().Rows);
            Assert.Equal(2, lichTruc.getDSBacSi("K01").Rows.Count);
        }

        [Fact]
        public void LichTruc_checks_the_live_database_and_adds_missing_settings_once()
        {
            // One system row with id 1 is seeded, plus two chungtu rows of type xbb with soctnb
            // 000120 and 000075.
            Db.Exec("delete from current.system; insert into current.system (id, tents, giatri) values (1, 'mabv', '79001'); delete from current.dmloaixn; delete from current.capsoct; delete from current.chungtu;"
                + "insert into current.chungtu (sohd, loaixn, namkt, soctnb) values ('HD1', 'xbb', '2026', '000120'), ('HD2', 'xbb', '2026', '000075')");
            var lichTruc = new LichTruc();

            // These checks read the live schema: ngaytruc exists in lichtruc and khongco does not.
            Assert.True(lichTruc.KiemTraCotTrongBang("ngaytruc", "lichtruc"));
            Assert.False(lichTruc.KiemTraCotTrongBang("khongco", "lichtruc"));
            Assert.True(lichTruc.KiemTraBangTrongCSDL("lichtruc"));
            Assert.True(lichTruc.InsertValueForSystemTable());
            long thamSo = (long)Db.Scalar("select count(*) from current.system");
            // A second run must add nothing: the count stays the same, and max(id) equal to that
            // count shows the ids run without gaps from the seeded 1.
            Assert.True(lichTruc.InsertValueForSystemTable());
            Assert.Equal(thamSo, Db.Scalar("select count(*) from current.system"));
            Assert.Equal(thamSo, Convert.ToInt64(Db.Scalar("select max(id) from current.system")));
            Assert.True(lichTruc.InsertValueLoaiXN());
            Assert.Equal(2L, Db.Scalar("select count(*) from current.dmloaixn"));
            // The first call for a year and type returns true and the second returns false. stt is
            // expected as 120, the larger of the two seeded soctnb values read as numbers.
            Assert.True(lichTruc.InsertCapSoCT("2026", "thphieu"));
            Assert.False(lichTruc.InsertCapSoCT("2026", "thphieu"));
            Assert.Equal(120m, Db.Scalar("select stt from current.capsoct where loaixn = 'thphieu'"));
        }

        [Fact]
        public void LichTruc_takes_the_treatment_machines_back_to_the_previous_version()
        {
            Db.Exec("delete from current.cauhinhmay; insert into current.cauhinhmay (tenmayw, module, phienban) values"
                + " ('may1', 'Treatment', '2.1'), ('may2', 'Treatment', '2.0'), ('may3', 'Pharmacy', '2.1')");

            // Only Treatment machines at version 2.1 are expected to move to 2.0; the Pharmacy
            // machine keeps 2.1.
            new LichTruc().UpdateLuiPB("2.1", "2.0");

            Assert.Equal(0L, Db.Scalar("select count(*) from current.cauhinhmay where module = 'Treatment' and phienban = '2.1'"));
            Assert.Equal("2.1", Db.Scalar("select phienban from current.cauhinhmay where tenmayw = 'may3'"));
        }
    }
}
