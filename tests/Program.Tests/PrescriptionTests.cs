/*
 * Integration tests for prescribing and ward reports: ToaThuoc, RaToaNT, TongHopToaNTAdapter and
 * QLSuDungThuoc, run against tables the tests share. Stock clears those tables and lays down
 * priced lots. SavedPrescription builds on it with a saved slip whose quantities are already held
 * in tamxuat. The tests trace how a requested quantity is split across lots and priced lot by lot,
 * and how held stock is released on delete. They also check that a failed update changes nothing,
 * and follow numbering and code books, summary sheets and report sums. Those sums include net
 * issues less returns and the switch to store tables once a month is closed.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using BusinessLogic.Classes;
using DataAccess.Adapter;
using Xunit;

namespace Program.Tests
{
    public class PrescriptionTests
    {
        /// <summary>
        /// Used for every prescription date; it lies inside the thangkt and namkt of the seeded
        /// lots.
        /// </summary>
        static readonly DateTime Ngay = new DateTime(2026, 12, 5);

        // Two lots of T1 in store KC1 (3 left at 120, 10 at 130), one lot of T2 (nothing left)
        static void Stock()
        {
            // L1 has only 3 of T1, so a larger request must run on into L2. T2's only lot has 0 on
            // hand. All lots share uutien '1'.
            Db.Exec("delete from current.chungtu; delete from current.pshdxn; delete from current.pstonkho; delete from current.tkdatatemp;"
                + "delete from current.capsoct; delete from current.dmthuoc; delete from current.system; delete from current.thangkt;"
                + "insert into current.dmthuoc (mahh, tenhh, dvt) values ('T1', 'Paracetamol', 'viên'), ('T2', 'Vitamin C', 'viên');"
                + "insert into current.pstonkho (khocp, mahh, giavat, giaxuat, handung, solo, thangkt, namkt, tondau, toncuoi, uutien) values"
                + " ('KC1', 'T1', 100, 120, '01/2027', 'L1', '12', '2026', 3, 3, '1'), ('KC1', 'T1', 100, 130, '06/2027', 'L2', '12', '2026', 10, 10, '1'),"
                + " ('KC1', 'T2', 50, 60, '', 'L3', '12', '2026', 0, 0, '1')");
        }

        /// <summary>
        /// Casts the scalar directly, so the lot must exist and have a non-null tamxuat or the cast
        /// throws.
        /// </summary>
        static decimal TamXuat(string solo) => (decimal)Db.Scalar("select tamxuat from current.pstonkho where solo = '" + solo + "'");

        [Fact]
        public void ToaThuoc_numbers_a_prescription_takes_its_lines_from_the_stock_lots_and_saves_it()
        {
            Stock();
            var toa = new ToaThuoc("12", "2026", "K01", "", "bs01", "MAY1", "KC1", "KCC", "K01");

            string so = toa.GenerateSoHD().ToString();
            DataTable ct = toa.GetChungTuDetail("", "BN1", "BA1", 1, 0, "");
            // Asks for 5 of T1 against the lots GetCacLoHangHoa returns for store KC1. The checks
            // below expect all 3 of L1 first, then 2 from L2.
            toa.AddHangHoa(false, "", Ngay, so, "BA1", "", 0, "T1", 5, 1, 0, 1, 0, "uống sau ăn",
                toa.GetCacLoHangHoa("12", "2026", "T1", "KC1"), ct, "KC1", 1, false);

            Assert.Equal("1", so);
            // Each lot keeps its own price: 3 × 120 = 360 and 2 × 130 = 260.
            Assert.Equal(new[] { 3m, 2m }, ct.Select().Select(r => Convert.ToDecimal(r["soluong"])));
            Assert.Equal(new[] { 360m, 260m }, ct.Select().Select(r => Convert.ToDecimal(r["thanhtien"])));
            // Adding lines holds stock in tamxuat straight away, before anything is saved.
            Assert.Equal(3m, TamXuat("L1"));
            Assert.Equal(2m, TamXuat("L2"));
            // 8 = 13 on hand across both lots, less the 5 held.
            Assert.Equal(8d, toa.GetHangHoaTonCuoi("12", "2026", "T1", "KC1"));

            // The total passed in is 620 = 360 + 260. Insert is expected to advance the number and
            // leave tkdatatemp empty.
            toa.Insert(so, 0, "", so, Ngay, Ngay, "BN1", "BA1", "BH", "", "bs01", 1, "J00", "Viêm mũi họng", "", "", 620m, 0m, 5, "", "", 0,
                ct, "KC1", "KCC", "", Ngay, "", Ngay, 0, 0, 0, "", 0m, "", "", "", "", 0, 0, 0, 0, 0, 0, "", "", "", 0, "", 0, false, "", "");

            Assert.Equal("2", toa.GenerateSoHD().ToString());
            Assert.Equal(0L, Db.Scalar("select count(*) from current.tkdatatemp"));
            DataTable ds = toa.GetDsChungTu("BN1", "BA1", 1, 0, "");
            Assert.Single(ds.Rows);
            Assert.Equal(620m, ds.Rows[0]["thanhtien"]);
            DataTable detail = toa.GetChungTuDetail(so, "BN1", "BA1", 1);
            // Read back, the saved lines still add up to the 5 asked for, and they carry the drug
            // name from dmthuoc.
            Assert.Equal(5m, detail.Select().Sum(r => (decimal)r["soluong"]));
            Assert.Equal("Paracetamol", detail.Rows[0]["tenhh"]);

            // issued by expiry, the lot that runs out first comes first, in any decade
            Stock();
            // Setting xuattheohandung to 1 orders lots by expiry. As text, "01/2030" sorts before
            // "12/2029", so the expected "L2 L1" shows that the year counts before the month.
            Db.Exec("delete from current.system where tents = 'xuattheohandung'; insert into current.system (tents, giatri) values ('xuattheohandung', '1');"
                + "update current.pstonkho set handung = '01/2030' where solo = 'L1'; update current.pstonkho set handung = '12/2029' where solo = 'L2'");
            Assert.Equal("L2 L1", string.Join(" ", toa.GetCacLoHangHoa("12", "2026", "T1", "KC1").Select().Select(r => r["solo"])));
            // Removes the setting so later calls go back to the default lot order.
            Db.Exec("delete from current.system where tents = 'xuattheohandung'");
        }
    

        // A saved inpatient prescription SO1 of BN1: 3 of lot L1 and 2 of lot L2, both held in stock
        static void SavedPrescription()
        {
            Stock();
            // tamxuat is set to what saving lines of 3 on L1 and 2 on L2 would leave, so Delete
            // and Update have held stock to give back.
            Db.Exec("update current.pstonkho set tamxuat = case solo when 'L1' then 3 when 'L2' then 2 else 0 end;"
                + "insert into current.chungtu (sohd, makh, mabn, madv, loaixn, ngayhd, ngaylap, noitru, khole, thanhtien, thangkt, namkt, xoa, kyhieu, toaxv)"
                + " values ('SO1', 'BA1', 'BN1', 'K01', 'xbb', '2026-12-05', '2026-12-05', 1, 'KC1', 620, '12', '2026', 0, 'TMN', 1);"
                + "insert into current.pshdxn (sohd, makh, mabn, madv, loaixn, ngayhd, ngaylap, noitru, stt, mahh, giavat, giaban, handung, soluong, thanhtien, thangkt, namkt, xoa)"
                + " values ('SO1', 'BA1', 'BN1', 'K01', 'xbb', '2026-12-05', '2026-12-05', 1, 1, 'T1', 100, 120, '01/2027', 3, 360, '12', '2026', 0),"
                + " ('SO1', 'BA1', 'BN1', 'K01', 'xbb', '2026-12-05', '2026-12-05', 1, 1, 'T1', 100, 130, '06/2027', 2, 260, '12', '2026', 0)");
        }

        [Fact]
        public void ToaThuoc_deleting_a_prescription_gives_its_held_stock_back()
        {
            SavedPrescription();
            var toa = new ToaThuoc("12", "2026", "K01", "", "bs01", "MAY1", "KC1", "KCC", "K01");

            // Deleting is expected to release both holds, mark the slip xoa = 1, and leave no live
            // line.
            toa.Delete("SO1", Ngay, Ngay, toa.GetChungTuDetail("SO1", "BN1", "BA1", 1), 1, 0, "", "KC1", "KCC");

            Assert.Equal(0m, TamXuat("L1"));
            Assert.Equal(0m, TamXuat("L2"));
            Assert.Equal(1, Db.Scalar("select xoa from current.chungtu where sohd = 'SO1'"));
            Assert.Equal(0L, Db.Scalar("select count(*) from current.pshdxn where xoa = 0"));
            Assert.Empty(toa.GetDsChungTu("BN1", "BA1", 1, 0, "").Rows);
        }

        [Fact]
        public void ToaThuoc_update_with_a_line_whose_lot_is_not_in_stock_shows_a_box_and_keeps_the_prescription()
        {
            SavedPrescription();
            var toa = new ToaThuoc("12", "2026", "K01", "", "bs01", "MAY1", "KC1", "KCC", "K01");
            DataTable ct = toa.GetChungTuDetail("SO1", "BN1", "BA1", 1, 0, "");
            // A giaban of 999 matches neither lot (priced 120 and 130), so this line has no lot in
            // stock.
            ct.Select("giaban = 130")[0]["giaban"] = 999m;
            int boxes = Db.Boxes;

            Db.Answer(DialogResult.OK);
            toa.Update(0, "", "SO1", Ngay, Ngay, "BN1", "BA1", "BH", "", "bs01", 1, "J00", "Viêm", "", "", 620m, 0m, 5, "", "", 0,
                ct, "KC1", "KCC", "", Ngay, "", Ngay, 0, 0, 0, "", 0m, "", "", "", "", 0, 0, 0, 0, 0, 0, "", "", "", 0, "", 0, false, "", "");

            // Exactly one box is shown. The slip stays live with its old prices, and both holds
            // are unchanged, so the failed update keeps the slip as it was.
            Assert.Equal(boxes + 1, Db.Boxes);
            Assert.Equal(1L, Db.Scalar("select count(*) from current.chungtu where sohd = 'SO1' and xoa = 0"));
            Assert.Equal(new[] { 120m, 130m }, toa.GetChungTuDetail("SO1", "BN1", "BA1", 1).Select().Select(r => (decimal)r["giaban"]).OrderBy(x => x));
            Assert.Equal(3m, TamXuat("L1"));
            Assert.Equal(2m, TamXuat("L2"));
        }

        [Fact]
        public void ToaThuoc_reads_lines_with_their_route_syncs_the_total_and_checks_a_new_drug_against_them()
        {
            SavedPrescription();
            // T1 gets route U, T2 is paired with T1 at capdo 3 in psttthuoc, and T1 is allowed for
            // J00. The slip total is zeroed so SyncCT_HD has something to put right.
            Db.Exec("delete from current.dmduongdung; delete from current.psttthuoc; delete from current.dmcapdo; delete from current.cauhinh_thuoc_icd;"
                + "update current.dmthuoc set madd = 'U' where mahh = 'T1'; insert into current.dmduongdung (madd, duongdung) values ('U', 'Uống');"
                + "update current.chungtu set thanhtien = 0 where sohd = 'SO1';"
                + "insert into current.psttthuoc (mahh, mahhtt, capdo) values ('T2', 'T1', '3'); insert into current.dmcapdo (capdo, diengiai) values ('3', 'Nặng');"
                + "insert into current.cauhinh_thuoc_icd (mahh, maicd) values ('T1', 'J00')");
            var toa = new ToaThuoc("12", "2026", "K01", "", "bs01", "MAY1", "KC1", "KCC", "K01");

            // This two-argument overload returns the lines with the route name duongdung joined
            // from dmduongdung.
            DataTable ct = toa.GetChungTuDetail("SO1", "BA1");
            // Rewrites the slip total from its lines: 360 + 260 = 620.
            toa.SyncCT_HD("SO1");

            Assert.Equal(new[] { "Uống", "Uống" }, ct.Select().Select(r => (string)r["duongdung"]));
            Assert.Equal(620m, Db.Scalar("select thanhtien from current.chungtu where sohd = 'SO1'"));
            // Adding T2 against lines of T1 gives T1's name with the diengiai of capdo 3, ending
            // in a newline. It appears once even though ct has two T1 lines.
            Assert.Equal("Paracetamol Cấp độ: Nặng\n", toa.KiemTraTuongTacThuoc(ct, "T2"));
            // T1 has no psttthuoc row pairing it with T1, so the check returns an empty string.
            Assert.Equal("", toa.KiemTraTuongTacThuoc(ct, "T1"));
            Assert.True(toa.KiemTraThuocICD("T1", "J00"));
            Assert.False(toa.KiemTraThuocICD("T1", "J01"));
        }

        [Fact]
        public void ToaThuoc_checking_a_cabinet_prescription_sets_the_lots_issue_and_closing_stock()
        {
            // One cabinet row for TT1: tondau 10, xuat 2, toncuoi 8.
            Db.Exec("delete from current.pstonkho;"
                + "insert into current.pstonkho (madv, mahh, giavat, giaxuat, handung, thangkt, namkt, tondau, xuat, toncuoi)"
                + " values ('TT1', 'T1', 100, 120, '', '12', '2026', 10, 2, 8)");
            // Columns added without a type are string columns, so the line values are stored as
            // text.
            var dt = new DataTable();
            foreach (string c in new[] { "mahh", "giavat", "giaban", "handung", "soluong" })
                dt.Columns.Add(c);
            dt.Rows.Add("T1", 100, 120, "", 5);

            // Expected to set xuat to the line's 5, replacing the 2 rather than adding to it, and
            // toncuoi to 10 − 5 = 5.
            new ToaThuoc("12", "2026", "K01", "", "bs01", "MAY1", "KC1", "KCC", "K01").KiemTraXoa(1, "TT1", dt);

            Assert.Equal(5m, Db.Scalar("select xuat from current.pstonkho"));
            Assert.Equal(5m, Db.Scalar("select toncuoi from current.pstonkho"));

            // the cabinet's counted issue, set by CapNhatNhapXuat
            Db.Exec("update current.pstonkho set xuat = 2, toncuoi = 8");
            var dem = new DataTable();
            foreach (string c in new[] { "mahh", "giavat", "giaxuat", "handung", "thucxuat" })
                dem.Columns.Add(c);
            dem.Rows.Add("T1", 100, 120, "", 5);
            // The counted issue thucxuat of 5 gives the same result as above: xuat 5 and toncuoi
            // 5.
            Assert.True(new ToaThuoc("12", "2026", "K01", "", "bs01", "MAY1", "KC1", "KCC", "K01").CapNhatNhapXuat("TT1", "12", "2026", dem, 2));
            Assert.Equal("5 5", Db.Scalar("select xuat::float8 || ' ' || toncuoi::float8 from current.pstonkho"));
        }

        // A year's book of prescription codes runs to 999999, then a new book (next sign) is opened
        [Fact]
        public void ToaThuoc_gives_prescription_codes_from_the_years_book_and_opens_the_next_when_full()
        {
            // With no books left, the first call has to open one.
            Db.Exec("delete from current.quyenmatoathuoc");
            var toa = new ToaThuoc("12", "2026", "K01", "", "bs01", "MAY1", "KC1", "KCC", "K01");

            // The code is the 79001 passed in, one sign digit, a six-digit running number, and
            // then "-" with the suffix.
            Assert.Equal("790016000001-c", toa.getMatoathuoc("2026", "79001", "c"));
            Assert.Equal("790016000002-c", toa.getMatoathuoc("2026", "79001", "c"));
            // Moves the book to the last number but one.
            Db.Exec("update current.quyenmatoathuoc set sohientai = '999998'");
            Assert.Equal("790016999999-c", toa.getMatoathuoc("2026", "79001", "c"));
            // Past 999999 a new book opens with the next sign digit, and the count starts again at
            // 1.
            Assert.Equal("790017000001-c", toa.getMatoathuoc("2026", "79001", "c"));
            // The full book is marked ngungsd = 1, so exactly one book is closed.
            Assert.Equal(1L, Db.Scalar("select count(*) from current.quyenmatoathuoc where ngungsd = 1"));
        }

        [Fact]
        public void RaToaNT_saves_a_discharge_prescription_from_the_lots_and_lists_it()
        {
            Stock();
            var ra = new RaToaNT("12", "2026", "K01", "MAY2", "xbb", "KC1", "KCC", "K01", "bs01");

            string so = ra.GenerateSoHD("12", "2026", "MAY2", "xbb").ToString();
            DataTable ct = ra.getChungTuDetails("", "BN1", "BA1", 1);
            // 4 of T1 split as 3 from L1 and 1 from L2. T2's only lot holds nothing, so its call
            // adds no line.
            ra.AddHangHoaSoNgayUong(false, "", Ngay, so, "BA1", "", 0, "T1", 4, "uống", ra.GetCacLoHangHoa("12", "2026", "T1", "KC1"), ct, "KC1", 1);
            ra.AddHangHoaSoNgayUong(false, "", Ngay, so, "BA1", "", 0, "T2", 1, "uống", ra.GetCacLoHangHoa("12", "2026", "T2", "KC1"), ct, "KC1", 2);
            Assert.Equal(2, ct.Rows.Count);
            // The total passed in is 490 = 3 × 120 + 1 × 130.
            ra.Insert(so, 1, "", so, Ngay, Ngay, "BN1", "BA1", "BH", "", "bs01", 1, "J00", "Viêm", "", "", 490m, 0m, 2, "", "", 0,
                ct, "KC1", "KCC", "", Ngay, "TMN", Ngay, 0, 1, 0, "", 0m, "", "", "", "", 0, 0, 0, 0, 0, 0, "", "", "", 0);
            // Marks the saved slip with ttchinhtoa 1, which the listing below is expected to show.
            ra.UpdateChinhToa("BN1", "BA1", so, 1);
            // W3 is another live inpatient line of the same patient, added straight into the
            // table.
            Db.Exec("insert into current.pshdxn (sohd, mabn, makh, mahh, soluong, loaixn, noitru, xoa) values ('W3', 'BN1', 'BA1', 'T2', 2, 'xbb', 1, 0)");

            Assert.Equal("1", so);
            Assert.Equal(0L, Db.Scalar("select count(*) from current.tkdatatemp"));
            // With an empty slip number the patient's lines from every slip are returned: the 2
            // saved plus W3.
            Assert.Equal(3, ra.getChungTuDetails("", "BN1", "BA1", 1).Rows.Count);
            Assert.Equal("2", ra.GenerateSoHD("12", "2026", "MAY2", "xbb").ToString());
            DataTable ds = ra.getChungTu("BN1", "BA1", 1);
            Assert.Single(ds.Rows);
            Assert.Equal(1, ds.Rows[0]["ttchinhtoa"]);
            Assert.Equal(new[] { 1m, 3m }, ra.getChungTuDetails(so, "BN1", "BA1", 1).Select().Select(r => (decimal)r["soluong"]).OrderBy(x => x));
            Assert.Equal(3m, TamXuat("L1"));
            // The holds match the split: 3 on L1 and 1 on L2.
            Assert.Equal(1m, TamXuat("L2"));
            Assert.Equal(0d, ra.GetHangHoaTonCuoi("12", "2026", "T2", "KC1"));
        }

        [Fact]
        public void TongHopToaNT_gathers_the_wards_prescriptions_into_a_numbered_summary_sheet()
        {
            // HD1 and HD2 are unsummarised inpatient slips of the ward. HD3 is outpatient, and HD0
            // is already on sheet 000041 with ttchinhtoa 1. T1 and V1 sit under different khoql
            // values.
            Db.Exec("delete from current.chungtu; delete from current.pshdxn; delete from current.dmthuoc; delete from current.dmbenhnhan;"
                + "insert into current.dmbenhnhan values ('BN1', 'Nguyễn Văn', 'An'), ('BN2', 'Trần Thị', 'Bình');"
                + "insert into current.dmthuoc (mahh, tenhh, dvt, khoql) values ('T1', 'Paracetamol', 'viên', '01'), ('V1', 'Bơm tiêm', 'cái', '03');"
                + "insert into current.chungtu (sohd, makh, mabn, madv, loaixn, ngayhd, noitru, thangkt, namkt, xoa, soctnb, dain, ttchinhtoa, ngayth_khoa) values"
                + " ('HD1', 'BA1', 'BN1', 'K01', 'xbb', '2026-12-05', 1, '12', '2026', 0, '', 0, 0, null),"
                + " ('HD2', 'BA2', 'BN2', 'K01', 'xbb', '2026-12-05', 1, '12', '2026', 0, '', 0, 0, null),"
                + " ('HD3', 'BA3', 'BN1', 'K01', 'xbb', '2026-12-05', 0, '12', '2026', 0, '', 0, 0, null),"
                + " ('HD0', 'BA1', 'BN1', 'K01', 'xbb', '2026-12-01', 1, '12', '2026', 0, '000041', 1, 1, '2026-12-01');"
                + "insert into current.pshdxn (sohd, makh, mabn, madv, loaixn, ngayhd, noitru, mahh, soluong, thangkt, namkt, xoa) values"
                + " ('HD1', 'BA1', 'BN1', 'K01', 'xbb', '2026-12-05', 1, 'T1', 3, '12', '2026', 0), ('HD1', 'BA1', 'BN1', 'K01', 'xbb', '2026-12-05', 1, 'V1', 1.5, '12', '2026', 0),"
                + " ('HD2', 'BA2', 'BN2', 'K01', 'xbb', '2026-12-05', 1, 'T1', 2, '12', '2026', 0)");
            var th = new TongHopToaNTAdapter("12", "2026", "KC1", "KCC");

            // Only the unsummarised inpatient slips HD1 and HD2 are listed; HD3 and HD0 are left
            // out.
            DataTable chua = th.GetChungTu("", "0", "K01", Ngay, 0, 0);
            // Marks both slips with ttchinhtoa 4, which KTChungTuDangTH then reports as in
            // progress for HD1 but not for HD3.
            th.UpdateChinhToa("'HD1','HD2'", 4, "2026", "MAY1");
            bool dangTH = th.KTChungTuDangTH(4, "HD1", 1, "2026");
            int boxes = Db.Boxes;
            Db.Answer(DialogResult.OK);
            // Expected to show one box and to give both marked slips the next sheet number,
            // 000042, after 000041.
            th.UpdSoTH("MAY1", "12", "2026", "K01");
            // One row per slip: T1 goes to the thuoc column and V1 to the vtth column, each name
            // followed by its quantity and ", ".
            DataTable phieu = th.GetPhieuLinhRutGon("000042");

            Assert.Equal(new[] { "HD1", "HD2" }, chua.Select().Select(r => (string)r["sohd"]));
            Assert.True(dangTH);
            Assert.False(th.KTChungTuDangTH(4, "HD3", 1, "2026"));
            Assert.Equal(boxes + 1, Db.Boxes);
            Assert.Equal(2L, Db.Scalar("select count(*) from current.chungtu where soctnb = '000042' and ttchinhtoa = 4"));
            Assert.Equal(2, phieu.Rows.Count);
            Assert.Equal("Paracetamol (3), ", phieu.Rows[0]["thuoc"]);
            Assert.Equal("Bơm tiêm (1.50), ", phieu.Rows[0]["vtth"]);
            Assert.False(th.KTSoTHDaIn("000042", Ngay, 1, "K01", "'xbb'"));

            // Sets khole to KC1, the adapter's store, on every slip but HD0, so that GetNKyToaNT
            // returns HD1 and HD2.
            Db.Exec("update current.chungtu set khole = 'KC1' where sohd <> 'HD0'");
            Assert.Equal(new[] { "HD1", "HD2" }, th.GetNKyToaNT("K01").Select().Select(r => (string)r["sohd"]).OrderBy(x => x));

            // Removing sheet 000042 makes both slips unsummarised again, so they are listed once
            // more.
            th.XoaCTLinh("'000042'", 0, "K01", "'xbb'");
            Assert.Equal(2, th.GetChungTu("", "0", "K01", Ngay, 0, 0).Rows.Count);
        }

        // Lines of ward K01 in 12/2026: T1 out 5 and back 1, T2 out 2; a closed month reads the store tables
        [Fact]
        public void QLSuDungThuoc_sums_the_drugs_a_ward_gave_out_less_returns_by_drug_and_group()
        {
            // Ward K01 has T1 out 5 and back 1, and T2 out 2. HD9 belongs to ward K02 and is left
            // out of these per-ward results. HD5 sits only in store.pshdxn and is not read while
            // the month is open.
            Db.Exec("delete from current.pshdxn; delete from store.pshdxn; delete from current.bnnoitru; delete from current.dmthuoc; delete from current.dmnhomsp; delete from current.thangkt;"
                + "insert into current.dmthuoc (mahh, tenhh, dvt, manhom) values ('T1', 'Paracetamol', 'viên', 'N1'), ('T2', 'Vitamin C', 'viên', 'N2');"
                + "insert into current.dmnhomsp values ('N1', 'Giảm đau'), ('N2', 'Vitamin');"
                + "insert into current.bnnoitru (mabn, maba, madv, ravien) values ('BN1', 'BA1', 'K01', 0);"
                + "insert into current.pshdxn (sohd, makh, mabn, madv, loaixn, ngayhd, noitru, mahh, giaban, soluong, thanhtien, thangkt, namkt, xoa) values"
                + " ('HD1', 'BA1', 'BN1', 'K01', 'xbb', '2026-12-05', 1, 'T1', 120, 5, 600, '12', '2026', 0),"
                + " ('HD1', 'BA1', 'BN1', 'K01', 'xbb', '2026-12-05', 1, 'T2', 60, 2, 120, '12', '2026', 0),"
                + " ('TR1', 'BA1', 'BN1', 'K01', 'nkt', '2026-12-07', 1, 'T1', 120, 1, 120, '12', '2026', 0),"
                + " ('HD9', 'BA1', 'BN1', 'K02', 'xbb', '2026-12-05', 1, 'T1', 120, 9, 1080, '12', '2026', 0);"
                + "insert into store.pshdxn (sohd, makh, mabn, madv, loaixn, ngayhd, noitru, mahh, giaban, soluong, thanhtien, thangkt, namkt, xoa)"
                + " values ('HD5', 'BA1', 'BN1', 'K01', 'xbb', '2026-12-02', 1, 'T2', 60, 7, 420, '12', '2026', 0)");
            var ql = new QLSuDungThuoc("12", "2026", "12", "2026", "K01", "0", "bs01", "MAY1");

            // T1 nets 5 − 1 = 4 and 600 − 120 = 480. T2 stays at 2.
            DataTable all = ql.GetTongHopThuocVTTH(0, 1, 1);
            // The group filter is passed as a parenthesised SQL list, and only N1's drug T1 comes
            // back.
            DataTable n1 = ql.GetBaoCaoNhom("('N1')", 0, 1, 1);

            Assert.Equal(2, all.Rows.Count);
            DataRow t1 = all.Select("mahh = 'T1'")[0];
            Assert.Equal(4m, t1["soluong"]);
            Assert.Equal(480m, t1["thanhtien"]);
            Assert.Equal(2m, all.Select("mahh = 'T2'")[0]["soluong"]);
            Assert.Single(n1.Rows);
            Assert.Equal("Giảm đau", n1.Rows[0]["tennhom"]);
            Assert.Equal(4m, n1.Rows[0]["soluong"]);

            // a return from the ward cabinet ('ttt') counts in the filtered group report as in the others
            Db.Exec("insert into current.pshdxn (sohd, makh, mabn, madv, loaixn, ngayhd, noitru, mahh, giaban, soluong, thanhtien, thangkt, namkt, xoa)"
                + " values ('TR2', 'BA1', 'BN1', 'K01', 'ttt', '2026-12-08', 1, 'T1', 120, 2, 240, '12', '2026', 0)");
            // The ttt return of 2 is subtracted as well: 4 − 2 = 2 in all three reports.
            Assert.Equal(2m, ql.GetBaoCaoNhom("('N1')", 0, 1, 1).Rows[0]["soluong"]);
            Assert.Equal(2m, ql.GetBaoCaoNhom("", 0, 1, 1).Select("mahh = 'T1'")[0]["soluong"]);
            Assert.Equal(2m, ql.GetTongHopThuocVTTH(0, 1, 1).Select("mahh = 'T1'")[0]["soluong"]);

            // the all-wards debt summary keeps to the discharge state and the patient type asked for
            Db.Exec("update current.pshdxn set madt = '01'; insert into current.bnnoitru (mabn, maba, madv, ravien) values ('BN2', 'BA2', 'K01', 1);"
                + "insert into current.pshdxn (sohd, makh, mabn, madv, madt, loaixn, ngayhd, noitru, mahh, giaban, soluong, thanhtien, thangkt, namkt, xoa)"
                + " values ('HD7', 'BA2', 'BN2', 'K01', '02', 'xbb', '2026-12-06', 1, 'T2', 60, 3, 180, '12', '2026', 0),"
                + " ('TR3', 'BA1', 'BN1', 'K01', '01', 'nkt', '2026-12-09', 1, 'T1', 120, 1, 120, '12', '2026', 0)");
            // This summary counts every ward, so T1 = 5 + 9 (HD9 in K02) − 1 − 2 − 1 = 10. BN2's
            // T2 is left out because ravien 1 fails "= 0".
            Assert.Equal("T1 10, T2 2", string.Join(", ", ql.GetBaoCaoCongNoTongHop("", 1, 0, "= 0", "").Select("", "mahh").Select(r => r["mahh"] + " " + Convert.ToInt32(r["soluong"]))));
            // With ">= 0" both patients pass, and the madt list '02' leaves only HD7's 3 of T2.
            Assert.Equal("T2 3", string.Join(", ", ql.GetBaoCaoCongNoTongHop("", 1, 0, ">= 0", "'02'").Select("", "mahh").Select(r => r["mahh"] + " " + Convert.ToInt32(r["soluong"]))));

            // A ketchuyen row closes the month, so a new QLSuDungThuoc reads store.pshdxn and
            // finds only HD5's 7 of T2.
            Db.Exec("insert into current.thangkt (thang, namkt, ketchuyen) values ('12/2026', '2026', true)");
            DataTable closed = new QLSuDungThuoc("12", "2026", "12", "2026", "K01", "0", "bs01", "MAY1").GetTongHopThuocVTTH(3, 1, 1);
            Assert.Equal(7m, ((DataRow)Assert.Single(closed.Rows))["soluong"]);
        }

        // BN1 had fee waivers in two wards (K01, K02), so the patient list holds BA1 twice
        [Fact]
        public void QLSuDungThuoc_lists_fee_waivers_of_a_patient_waived_in_two_wards()
        {
            // One patient has a waived item in K01 and another in K02, both in the same month.
            Db.Exec("delete from current.chidinhcls; delete from current.thangkt;"
                + "insert into current.chidinhcls (mabn, maba, madv, macls, noitru, xoa, miengiam, thanhtienmg, thangkt, namkt) values"
                + " ('BN1', 'BA1', 'K01', 'C1', 1, 0, 1, 50, '12', '2026'), ('BN1', 'BA1', 'K02', 'C2', 1, 0, 1, 30, '12', '2026')");

            // Asked for all wards, the result comes back as a DataSet of two related tables.
            DataSet ds = new QLSuDungThuoc("12", "2026", "12", "2026", "K01", "0", "bs01", "MAY1").GetDsMienGiamTaiKhoa(0, 0, "");

            // Each table holds one row per ward, and the two are joined by exactly one relation.
            Assert.Equal(2, ds.Tables[0].Rows.Count);
            Assert.Equal(2, ds.Tables[1].Rows.Count);
            Assert.Single(ds.Relations);
        }
    }
}
