/*
 * Checks the inpatient cost and accident reports against a seeded database. Each test first runs
 * Db.Exec with a delete-then-insert script so it starts from known rows, then builds the report
 * object and asserts the DataTable or DataSet it returns. The shared Rows script holds issue,
 * return, deleted and other-record lines for one record, so every expected total can be traced by
 * hand. TaiNan does the same for accident cases split between the current tables and the store
 * tables of a closed month. Some tests add rows partway through, so later asserts depend on the
 * earlier steps.
 */
using System;
using System.Data;
using System.Linq;
using BusinessLogic;
using BusinessLogic.Classes;
using DataAccess.Adapter;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Both seed scripts are constants shared by several tests, and each script first deletes every
    /// table it fills, so a test does not depend on rows left by an earlier test.
    /// </summary>
    public class CostTests
    {
        // A drug in the insurance list (T1, kho 01), a supply outside it (V1, kho 03) and blood (M1, kho 02) issued to record BA1
        const string Rows = "delete from current.pshdxn; delete from current.dmthuoc; delete from current.dmdoituong; delete from current.dmkho; delete from current.dmkhocp; delete from current.thangkt;"
            + "insert into current.dmdoituong (madt, tendt, bhyt) values ('01', 'BHYT', 1), ('02', 'Thu phí', 0);"
            + "insert into current.dmthuoc (mahh, tenhh, dvt, kho, thuock, thuocsd) values ('T1', 'Paracetamol', 'viên', '01', 0, 0), ('V1', 'Bơm tiêm', 'cái', '03', 0, 0), ('M1', 'Hồng cầu', 'đv', '02', 0, 0);"
            + "insert into current.dmkhocp (khocp, khoaduoc, loai) values ('KC', 1, 1);"
            + "insert into current.dmkho (makho, mahh, bhyt) values ('KC', 'T1', 1), ('KC', 'V1', 0);"
            + "insert into current.pshdxn (mabn, makh, mahh, loaixn, giavat, giaban, giabhyt, madt, ngayhd, soluong, thanhtien, thanhtienbhyt, bhyt, noitru, xoa, toacon) values"
            + " ('BN1', 'BA1', 'T1', 'xbb', 900, 1000, 800, '01', '2026-12-05', 10, 10000, 8000, 1, 1, 0, 0),"
            + " ('BN1', 'BA1', 'T1', 'nkt', 900, 1000, 800, '01', '2026-12-05', 2, 2000, 1600, 1, 1, 0, 0),"
            + " ('BN1', 'BA1', 'V1', 'xbb', 5000, 5000, 0, '01', '2026-12-05', 1, 5000, 0, 0, 1, 0, 0),"
            + " ('BN1', 'BA1', 'M1', 'xbb', 300, 300, 300, '01', '2026-12-06', 1, 300, 300, 1, 1, 0, 0),"
            + " ('BN1', 'BA1', 'T1', 'xbb', 900, 1000, 800, '01', '2026-12-06', 4, 4000, 3200, 1, 1, 1, 0),"
            + " ('BN1', 'BA2', 'T1', 'xbb', 900, 1000, 800, '01', '2026-12-06', 7, 7000, 5600, 1, 1, 0, 0)";

        [Fact]
        public void TKChiPhiDieuTri_splits_drugs_and_supplies_by_payer_and_nets_returns()
        {
            // Of the six pshdxn lines, four belong to BA1 and are not flagged deleted: a T1 issue
            // of 10, a T1 return of 2, the V1 line and the M1 line.
            Db.Exec(Rows);
            var tk = new TKChiPhiDieuTri("12", "2026", "12", "2026", "K01", "P01", "bs01", "may1");

            // The third argument selects the payer. Per the asserts below, 1 yields the insured
            // line and 0 the non-insured one.
            DataTable bh = tk.GetChungTuChiTiet("BN1", "BA1", 1, 0, "");
            DataTable ngoaiBH = tk.GetChungTuChiTiet("BN1", "BA1", 0, 0, "");

            // Single() shows that only T1 is in the insured list. Together with the V1-only list
            // below, the test expects M1 in neither of the two lists.
            var t1 = bh.Rows.Cast<DataRow>().Single();
            Assert.Equal("T1", t1["mahh"]);
            // The net quantity is 10 issued on the xbb line minus 2 returned on the nkt line,
            // which gives 8. The deleted line of 4 and BA2's line of 7 are not counted.
            Assert.Equal(new object[] { 10m, 2m, 8m }, new[] { t1["slxuat"], t1["sltra"], t1["soluong"] });
            // The amount is 8 × giaban 1000 = 8000.
            Assert.Equal(8000m, t1["thanhtien"]);
            // The insured part is 8 × giabhyt 800 = 6400.
            Assert.Equal(6400m, t1["thanhtienbh"]);
            // The remainder is 8000 − 6400 = 1600.
            Assert.Equal(1600m, t1["thanhtiencl"]);
            Assert.Equal("V1", ngoaiBH.Rows.Cast<DataRow>().Single()["mahh"]);
            // This is V1's one uninsured line: 1 × 5000.
            Assert.Equal(5000m, ngoaiBH.Rows[0]["thanhtien"]);
            // A record code that exists, paired with an unknown patient code, gives no rows, so
            // the patient code is part of the filter.
            Assert.Empty(tk.GetChungTuChiTiet("BN9", "BA1", 1, 0, "").Rows);
            // form 02 counts a line whose deleted flag was never set
            Db.Exec("insert into current.pshdxn (mabn, makh, mahh, loaixn, giavat, giaban, giabhyt, madt, ngayhd, soluong, thanhtien, thanhtienbhyt, bhyt, noitru, madv, toacon, xoa) values"
                + " ('BN1', 'BA3', 'T1', 'xbb', 900, 1000, 800, '01', '2026-12-08', 3, 3000, 2400, 1, 1, 'K01', 0, null)");
            // Querying by BA3 and K01 isolates the added line, and Single() shows no fixture line
            // matches these keys.
            Assert.Equal(3m, tk.GetChungTuChiTiet_Mau02("BN1", "BA3", "K01", 0, "", 0).Rows.Cast<DataRow>().Single()["soluong"]);
            // TongKetChiPhi reads settings from current.system, so that table is reset to exactly
            // these four keys, each set to '0', before the call.
            Db.Exec("delete from current.system; insert into current.system (tents, giatri) values ('maubhyt.tenhh', '0'), ('nt.mau02tmo', '0'), ('maubhyt.matd37', '0'), ('phieu02.giagoc', '0')");
            // Expected tongbhyt values are 8000 for T1, its net amount, 0 for V1, whose line is
            // uninsured, and 300 for M1, from its single line. Rows come back in that order.
            DataTable tong = tk.TongKetChiPhi("BN1", "BA1", "KB1", "", 0, 0, "(0)");
            // The strings join the code and the amount, so one assert checks both the row order
            // and every value.
            Assert.Equal(new[] { "T1 8000", "V1 0", "M1 300" }, tong.Rows.Cast<DataRow>().Select(r => r["mahh"] + " " + r["tongbhyt"]));

            // a surgery (TMO) slip: 5 issued and 2 returned
            Db.Exec("insert into current.pshdxn (mabn, makh, mahh, loaixn, kyhieu, giavat, giaban, giabhyt, madt, ngayhd, soluong, thanhtien, thanhtienbhyt, bhyt, noitru, xoa, toacon) values"
                + " ('BN1', 'BA1', 'T1', 'xbb', 'TMO', 900, 1000, 800, '01', '2026-12-07', 5, 5000, 4000, 1, 1, 0, 0),"
                + " ('BN1', 'BA1', 'T1', 'tto', 'TMO', 900, 1000, 800, '01', '2026-12-07', 2, 2000, 1600, 1, 1, 0, 0)");
            // The TMO rows are told apart by kyhieu, and here the return has loaixn tto rather
            // than nkt.
            var tmo = tk.GetChungTuChiTiet_Mau02TMO("BN1", "BA1", 0, "", 0).Rows.Cast<DataRow>().Single();
            // The quantities are 5 issued minus 2 returned = 3. Single() shows the earlier non-TMO
            // T1 lines of BA1 do not appear in this result.
            Assert.Equal(new object[] { 5m, 2m, 3m }, new[] { tmo["slxuat"], tmo["sltra"], tmo["soluong"] });

            // the transport fee goes with the benefit level of the card's letter code
            Db.Exec("delete from current.dmchucai; insert into current.dmchucai (macc, maql, moi, vanchuyen) values ('DN', '1', 1, 1), ('DN', '4', 1, 0)");
            // The DN card at level 1 has vanchuyen 1 in dmchucai, so the fee applies.
            Assert.True(tk.ThanhPhiVanChuyen("DN", "1", 1));
            // The same letter code at level 4 has vanchuyen 0, so the fee does not apply.
            Assert.False(tk.ThanhPhiVanChuyen("DN", "4", 1));
        }

        [Fact]
        public void TKChiPhiDieuTri_lists_services_by_payer_and_fills_the_insurance_price()
        {
            // Seeds three CLS orders for BA1. The first is an insured XN1 order of 2 with giabh
            // 40000 and giabhdm 45000. The second is an uninsured SA1 order under category 02. The
            // third is a deleted XN1 order.
            Db.Exec("delete from current.chidinhcls; delete from current.dmcls; delete from current.dmloaicls; delete from current.dmdoituong; delete from current.thangkt;"
                + "insert into current.dmdoituong (madt, tendt, bhyt) values ('01', 'BHYT', 1), ('02', 'Thu phí', 0);"
                + "insert into current.dmcls (macls, tencls, dvt, kho, maloai, bhyt) values ('XN1', 'Công thức máu', 'lần', 'XN', 'HH', 1), ('SA1', 'Siêu âm', 'lần', 'HA', 'SA', 1);"
                + "insert into current.chidinhcls (mabn, maba, macls, madt, soluong, dongia, giabh, giabhdm, thanhtien, bhyt, tile, noitru, xoa, dathu, toacon, ngaykcb) values"
                + " ('BN1', 'BA1', 'XN1', '01', 2, 50000, 40000, 45000, 100000, 1, 100, 1, 0, 0, 0, '2026-12-05'),"
                + " ('BN1', 'BA1', 'SA1', '02', 1, 120000, 0, 0, 120000, 0, 0, 1, 0, 0, 0, '2026-12-05'),"
                + " ('BN1', 'BA1', 'XN1', '01', 1, 50000, 40000, 45000, 50000, 1, 100, 1, 1, 0, 0, '2026-12-05')");
            var tk = new TKChiPhiDieuTri("12", "2026", "12", "2026", "K01", "P01", "bs01", "may1");

            // Both lists are read before FixBHYT0 runs, so their asserts see the prices before
            // they are rewritten.
            DataTable bh = tk.GetCanLamSang("BN1", "BA1", 1, 0, "");
            DataTable ngoaiBH = tk.GetCanLamSang("BN1", "BA1", 0, 0, "");
            tk.FixBHYT0("BN1", "BA1");

            Assert.Equal("XN1", bh.Rows.Cast<DataRow>().Single()["mahh"]);
            // 100000 is the stored thanhtien of the live order. The deleted XN1 order of 50000 is
            // not added.
            Assert.Equal(100000m, bh.Rows[0]["thanhtien"]);
            // The insured amount is 2 × giabh 40000 at tile 100 = 80000.
            Assert.Equal(80000m, bh.Rows[0]["thanhtienbh"]);
            Assert.Equal("SA1", ngoaiBH.Rows.Cast<DataRow>().Single()["mahh"]);
            // After FixBHYT0, the live XN1 order has giabh equal to its giabhdm of 45000.
            Assert.Equal(45000m, Db.Scalar("select giabh from current.chidinhcls where macls = 'XN1' and xoa = 0"));
            // thanhtien is recomputed as soluong 2 × 45000 = 90000.
            Assert.Equal(90000m, Db.Scalar("select thanhtien from current.chidinhcls where macls = 'XN1' and xoa = 0"));
            // SA1, with bhyt 0 and giabh 0, keeps 0.
            Assert.Equal(0m, Db.Scalar("select giabh from current.chidinhcls where macls = 'SA1'"));
        }

        [Fact]
        public void TongKetChiPhi_form_02_sorts_blood_drugs_and_supplies_into_their_sections()
        {
            Db.Exec(Rows);

            // The adapter is called directly, without a TKChiPhiDieuTri. Its DataSet carries the
            // item lines in a table named dtThuoc.
            DataSet ds = new TongKetChiPhiAdapter().getTongKetChiPhi_Mau02("BN1", "BA1", 0, "", 0, 0);

            DataTable thuoc = ds.Tables["dtThuoc"];
            // The three BA1 items fall into three different muc codes. The codes are sorted before
            // comparing, so row order does not matter.
            Assert.Equal(new[] { "07", "08", "12" }, thuoc.Rows.Cast<DataRow>().Select(r => (string)r["muc"]).OrderBy(m => m));
            DataRow t1 = thuoc.Select("mahh = 'T1'").Single();
            Assert.Equal(8000m, t1["thanhtien"]);
            Assert.Equal(6400m, t1["thanhtienbh"]);
            // The total is 8000 for T1 + 5000 for V1 + 300 for M1 = 13300. The deleted line and
            // BA2's line stay out.
            Assert.Equal(13300m, thuoc.Rows.Cast<DataRow>().Sum(r => (decimal)r["thanhtien"]));
            Assert.Equal("9.2. Vật tư y tế ngoài danh mục BHYT:", thuoc.Select("mahh = 'V1'")[0]["tenmuc"]);
            // For a record with no lines, dtThuoc still exists and is empty.
            Assert.Empty(new TongKetChiPhiAdapter().getTongKetChiPhi_Mau02("BN1", "BA9", 0, "", 0, 0).Tables["dtThuoc"].Rows);
        }

        [Fact]
        public void BaoCaoNoiTru_sums_a_closed_months_drug_costs_from_store()
        {
            // current.thangkt marks the month closed with ketchuyen true. The one drug line is
            // written to store.pshdxn with the same thangkt and namkt.
            Db.Exec("delete from current.thangkt; delete from store.bnnoitru; delete from store.pshdxn; delete from store.chidinhcls; delete from store.chuyenphong; delete from current.dmthuoc;"
                + "insert into current.thangkt (thang, thangkt, namkt, ketchuyen) values ('12/2026', '12', '2026', true);"
                + "insert into current.dmthuoc (mahh, tenhh, dvt, kho) values ('T1', 'Paracetamol', 'viên', '01');"
                + "insert into store.bnnoitru (mabn, maba, makb, madv, namvien, ravien) values ('BN1', 'BA1', 'KB1', 'K01', 1, 0);"
                + "insert into store.pshdxn (mabn, makh, mahh, loaixn, madt, madv, soluong, thanhtien, noitru, xoa, thangkt, namkt) values"
                + " ('BN1', 'BA1', 'T1', 'xbb', '01', 'K01', 1, 100, 1, 0, '12', '2026')");

            DataTable chiPhi = new BaoCaoNoiTru("12", "2026", "K01", "bs01", "may1").GetBaoCaoTongHopChiPhi(1, 0, 1);

            // thuoc equals the 100 of the single store line.
            Assert.Equal(100m, chiPhi.Rows.Cast<DataRow>().Single()["thuoc"]);
        }

        // Accidents of K01: BN1 (traffic, patient category 01) in December, BN2 (02) in December, BN3 in the closed month of November
        const string TaiNan = "delete from current.tainan; delete from store.tainan; delete from current.bnnoitru; delete from store.bnnoitru; delete from current.dmbenhnhan; delete from current.dmnntn; delete from current.thangkt;"
            + "insert into current.thangkt (thang, thangkt, namkt, ketchuyen) values ('11/2026', '11', '2026', true);"
            + "insert into current.dmnntn values ('N1', 'Giao thông'), ('N2', 'Ngã');"
            + "insert into current.dmbenhnhan (mabn, holot, ten, gioitinh) values ('BN1', 'Lê', 'An', 1), ('BN2', 'Võ', 'Ba', 0), ('BN3', 'Hồ', 'Ca', 1);"
            + "insert into current.bnnoitru (mabn, maba, makb, madt, tngt, ravien, namvien) values ('BN1', 'BA1', 'KB1', '01', 1, 0, 1), ('BN2', 'BA2', 'KB2', '02', 0, 0, 1);"
            + "insert into store.bnnoitru (mabn, maba, madt, tngt) values ('BN3', 'BA3', '01', 1);"
            + "insert into current.tainan (madv, mabn, maba, makb, ngaytn, mann, noitru, thangkt, namkt) values"
            + " ('K01', 'BN1', 'BA1', 'KB1', '2026-12-03 08:00', 'N1', 1, '12', '2026'), ('K01', 'BN2', 'BA2', 'KB2', '2026-12-04 09:00', 'N2', 1, '12', '2026');"
            + "insert into store.tainan (madv, mabn, maba, makb, ngaytn, mann, noitru, thangkt, namkt) values ('K01', 'BN3', 'BA3', 'KB3', '2026-11-20', 'N1', 1, '11', '2026')";

        [Fact]
        public void BLTaiNanThuongTich_counts_cases_by_cause_over_current_and_closed_months()
        {
            Db.Exec(TaiNan);
            var bl = new BLTaiNanThuongTich();

            // November is closed in thangkt, so this range spans store rows for November and
            // current rows for December.
            DataTable tk = bl.GetBaoCaoTK_TNTT("11", "2026", "12", "2026");
            DataTable thang12 = bl.GetBaoCaoTK_TNTT("12", "2026", "12", "2026");

            // One row comes back per cause present, ordered by ma.
            Assert.Equal(new[] { "N1", "N2" }, tk.Rows.Cast<DataRow>().Select(r => (string)r["ma"]));
            // N1 counts BN1 from current and BN3 from store, both with gioitinh 1, which gives
            // soca 2, nam 2 and nu 0. The counts come back as Int64.
            Assert.Equal(new object[] { "Giao thông", 2L, 2L, 0L }, new[] { tk.Rows[0]["ten"], tk.Rows[0]["soca"], tk.Rows[0]["nam"], tk.Rows[0]["nu"] });
            // BN2, with gioitinh 0, is counted under nu for N2.
            Assert.Equal(1L, tk.Rows[1]["nu"]);
            // December alone holds one N1 case, BN1.
            Assert.Equal(1L, thang12.Rows[0]["soca"]);
            // A month range with no seeded accidents yields no rows.
            Assert.Empty(bl.GetBaoCaoTK_TNTT("01", "2026", "10", "2026").Rows);
        }

        [Fact]
        public void BLTaiNanThuongTich_lists_cases_by_day_category_and_traffic_in_the_months_table()
        {
            Db.Exec(TaiNan);
            var bl = new BLTaiNanThuongTich();
            // The range covers both seeded months, so the month and year arguments alone decide
            // which table is read.
            DateTime tu = new DateTime(2026, 11, 1), den = new DateTime(2026, 12, 31);

            // An empty category string adds no madt filter, so both December cases come back,
            // ordered by maba.
            DataTable tatCa = bl.GetData("12", "2026", tu, den, "", false);
            // The category argument is a quoted SQL list, and '02' keeps only BN2's case.
            DataTable doiTuong02 = bl.GetData("12", "2026", tu, den, "'02'", false);
            // With the last flag true, only BA1 remains, the one whose bnnoitru row has tngt 1.
            DataTable giaoThong = bl.GetData("12", "2026", tu, den, "'01','02'", true);
            // Month 11 is closed, so the rows come from store and only BA3 is found.
            DataTable thang11 = bl.GetData("11", "2026", tu, den, "", true);

            Assert.Equal(new[] { "BA1", "BA2" }, tatCa.Rows.Cast<DataRow>().Select(r => (string)r["maba"]));
            // hoten joins holot and ten with a space.
            Assert.Equal("Lê An", tatCa.Rows[0]["hoten"]);
            Assert.Equal("Giao thông", tatCa.Rows[0]["tennn"]);
            Assert.Equal("BA2", doiTuong02.Rows.Cast<DataRow>().Single()["maba"]);
            Assert.Equal("BA1", giaoThong.Rows.Cast<DataRow>().Single()["maba"]);
            Assert.Equal("BA3", thang11.Rows.Cast<DataRow>().Single()["maba"]);
            // A range of only the start day of November contains no December case.
            Assert.Empty(bl.GetData("12", "2026", tu, tu, "", false).Rows);
        }

        [Fact]
        public void BaoCaoNoiTru_reports_the_departments_accidents_by_cause_and_by_case()
        {
            Db.Exec(TaiNan);
            var bc = new BaoCaoNoiTru("12", "2026", "K01", "bs01", "may1");

            // The bounds are integers made of year, month and day digits.
            DataTable bk = bc.GetBaoCaoTaiNanBK(20261201, 20261231);
            DataTable nn = bc.GetBaoCaoTNTT("K01", 20261101, 20261231, 2);

            // BA1 and BA2 are both K01 cases in December.
            Assert.Equal(2, bk.Rows.Count);
            Assert.Equal("Lê An", bk.Select("maba = 'BA1'")[0]["hoten"]);
            Assert.Equal(new object[] { "Giao thông", 1L }, new[] { nn.Select("ma = 'N1'")[0]["ten"], nn.Select("ma = 'N1'")[0]["soca"] });
            // With the last argument 1 and December bounds, two rows come back.
            Assert.Equal(2, bc.GetBaoCaoTNTT("K01", 20261201, 20261231, 1).Rows.Count);
            // Department K02 has no accidents, so the list is empty.
            Assert.Empty(new BaoCaoNoiTru("12", "2026", "K02", "bs01", "may1").GetBaoCaoTaiNanBK(20261201, 20261231).Rows);
        }
    }
}
