/*
 * Integration tests for the pharmacy slip classes DuTru, NhapBuTuTruc, TraThuoc, TraThuocTMO and
 * TraThuocTuTruc, run against tables in the current and store schemas. The tests share those
 * tables, so each one clears and fills what it reads, mostly through Seed, and does not depend on
 * the order the tests run in. A typical test makes a slip object for a month, year and unit codes
 * and takes a number from GenerateSoHD. It fills the line table from GetChungTuDetail with
 * AddHangHoa and saves it with Insert. It then checks listings and the stock columns of pstonkho
 * before undoing the slip with Delete.
 */
using System;
using System.Data;
using System.Windows.Forms;
using BusinessLogic.Classes;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Assertions read columns straight from the tables with Db.Scalar, and the numeric columns
    /// come back as decimal, so the expected values are written as decimal literals such as 10m.
    /// </summary>
    public class PharmacyTests
    {
        /// <summary>
        /// Used for every slip date the tests pass in; it falls inside the thangkt and namkt that
        /// the seeded rows carry, so a slip saved with it belongs to the seeded month.
        /// </summary>
        static readonly DateTime Ngay = new DateTime(2026, 12, 5);

        // Two drugs in store KCP1; BN1 (record BA1) was given 10 of T1 (lot L1) and 8 of T2 (lot L2, a TMO line)
        static void Seed()
        {
            // The deletes run in the same batch before the inserts, so every call starts from the
            // same rows. toncuoi equals tondau for both lots (90 and 40), so no movement is
            // recorded yet. The quantities already issued (10 of T1, 8 of T2) are the amounts the
            // return tests draw on.
            Db.Exec("delete from current.chungtu; delete from current.pshdxn; delete from current.pstonkho; delete from current.capsoct;"
                + "delete from current.tkdatatemp; delete from current.thangkt; delete from current.nhatky;"
                + "delete from current.dmthuoc; insert into current.dmthuoc (mahh, tenhh, dvt, kho) values ('T1', 'Paracetamol', 'viên', 'K1'), ('T2', 'Vitamin C', 'viên', 'K1');"
                + "insert into current.pshdxn (sohd, makh, mabn, madt, loaixn, kyhieu, noitru, dain, toatutruc, toacon, khole, tutruc, mahh, giavat, giaban, giabhyt, giakc, handung, solo, soluong, bhyt, thangkt, namkt, ngayhd, thanhtoan, xoa) values"
                + " ('XB1', 'BA1', 'BN1', 'DT1', 'xbb', '', 1, 1, 0, 0, 'KCP1', 'TT01', 'T1', 100, 120, 110, 0, '12/2027', 'L1', 10, 1, '12', '2026', '2026-12-01', '', 0),"
                + " ('XB2', 'BA1', 'BN1', 'DT1', 'xbb', 'TMO', 1, 1, 0, 0, 'KCP1', 'TT01', 'T2', 50, 60, 55, 0, '06/2027', 'L2', 8, 1, '12', '2026', '2026-12-01', '', 0);"
                + "insert into current.pstonkho (khocp, thangkt, namkt, mahh, giavat, giaxuat, giabhyt, handung, solo, tondau, toncuoi) values"
                + " ('KCP1', '12', '2026', 'T1', 100, 120, 110, '12/2027', 'L1', 90, 90), ('KCP1', '12', '2026', 'T2', 50, 60, 55, '06/2027', 'L2', 40, 40)");
        }

        /// <summary>
        /// The argument goes after "from", so a caller can pass a table followed by a where clause.
        /// The count is converted to int so it can be compared with int literals.
        /// </summary>
        static int Count(string sql) => Convert.ToInt32(Db.Scalar("select count(*) from " + sql));

        [Fact]
        public void DuTru_requisition_is_numbered_saved_listed_and_deleted()
        {
            Seed();
            // Seed does not touch the dutru tables, so this test empties them itself before it
            // counts requisitions.
            Db.Exec("delete from current.dutru; delete from current.dutruct");
            var duTru = new DuTru("12", "2026", "K01", "P01", "bs01", "may1");
            string soHD = (string)duTru.GenerateSoHD("dttt");
            // Called with an empty slip number to get the line table that AddHangHoa fills before
            // Insert.
            DataTable ct = duTru.GetChungTuDetail("", "K01", 1, "dttt");
            duTru.AddHangHoa(false, "N", "dttt", Ngay, soHD, "", 0, "T1", "Paracetamol", "viên", "K1", "K1", 10, "", "", "", ct, "KCP1");
            duTru.AddHangHoa(false, "N", "dttt", Ngay, soHD, "", 0, "T2", "Vitamin C", "viên", "K1", "K1", 5, "", "", "", ct, "KCP1");
            // A second T1 line of 2 goes into the same table, and the checks below expect it to
            // merge with the first: two lines in all, with T1 at 10 + 2 = 12.
            duTru.AddHangHoa(false, "N", "dttt", Ngay, soHD, "", 0, "T1", "Paracetamol", "viên", "K1", "K1", 2, "", "", "", ct, "KCP1");
            // Insert saves the lines in ct under soHD. The later checks read them back from the
            // tables rather than from ct.
            duTru.Insert("1", "K01", soHD, Ngay, Ngay, Ngay.AddDays(2), "dttt", 1, "", "KCP1", "K1", ct);

            Assert.Equal("1", soHD);
            // Saving takes number 1, so the next call is expected to give 2.
            Assert.Equal("2", duTru.GenerateSoHD("dttt"));
            Assert.Single(duTru.GetDsDuTru("K01", "KCP1", 1, "dttt").Rows);
            DataTable lines = duTru.GetChungTuDetail(soHD, "K01", 1, "dttt");
            Assert.Equal(2, lines.Rows.Count);
            Assert.Equal(12m, lines.Select("mahh = 'T1'")[0]["soluong"]);
            // True for the slip's own day and false for the next day, although Insert was given a
            // later date two days on.
            Assert.True(duTru.KiemTraDaCoDuTru("K01", "dttt", 1, Ngay));
            Assert.False(duTru.KiemTraDaCoDuTru("K01", "dttt", 1, Ngay.AddDays(1)));
            // The scratch table tkdatatemp is expected to be empty once Insert has returned.
            Assert.Equal(0, Count("current.tkdatatemp"));
            // The range is given as yyyymmdd integers covering the month, and T2 must appear in
            // exactly one report row.
            Assert.Single(duTru.GetBaoCaoDuTru(20261201, 20261231, "dttt", "").Select("mahh = 'T2'"));

            // Delete takes the lines read back from the tables, not the ct that was built, and
            // afterwards the unit's list is empty.
            duTru.Delete("dttt", "TT01", "K01", soHD, Ngay, "may1", lines);
            Assert.Empty(duTru.GetDsDuTru("K01", "KCP1", 1, "dttt").Rows);
        }

        [Fact]
        public void Closed_month_documents_are_read_from_store()
        {
            // The same month has one requisition and one cabinet slip in current (C1), and two
            // requisitions and one slip in store (S1, S2). No thangkt row exists yet, so the month
            // is still open.
            Db.Exec("delete from current.thangkt; delete from current.dutru; delete from store.dutru; delete from current.chungtu; delete from store.chungtu;"
                + "insert into current.dutru (sohd, madv, loaidt, thangkt, namkt, xoa) values ('C1', 'K01', 'dttt', '11', '2026', 0);"
                + "insert into store.dutru (sohd, madv, loaidt, thangkt, namkt, xoa) values ('S1', 'K01', 'dttt', '11', '2026', 0), ('S2', 'K01', 'dttt', '11', '2026', 0);"
                + "insert into current.chungtu (sohd, makh, loaixn, thangkt, namkt, xoa) values ('C1', 'TT01', 'xtt', '11', '2026', 0);"
                + "insert into store.chungtu (sohd, makh, loaixn, thangkt, namkt, xoa) values ('S1', 'TT01', 'xtt', '11', '2026', 0)");
            var duTru = new DuTru("11", "2026", "K01", "P01", "bs01", "may1");
            var nhapBu = new NhapBuTuTruc("11", "2026", "K01", "bs01", "may1", "TT01");

            // With the month open, both readers return the current row C1.
            Assert.Equal("C1", duTru.GetPhieuDuTru().Rows[0]["sohd"]);
            Assert.Equal("C1", nhapBu.GetDsChungTu().Rows[0]["sohd"]);

            // Once a thangkt row marks the month with ketchuyen true, both readers switch to the
            // store rows.
            Db.Exec("insert into current.thangkt (thang, ketchuyen) values ('11/2026', true)");
            // The result is the two store requisitions S1 and S2, not C1.
            Assert.Equal(2, duTru.GetPhieuDuTru().Rows.Count);
            Assert.Equal("S1", nhapBu.GetDsChungTu().Rows[0]["sohd"]);
        }

        [Fact]
        public void NhapBuTuTruc_receiving_adds_cabinet_stock_and_returning_takes_it_back()
        {
            Seed();
            // Slip X1 sends 10 of T1 and 4 of T2 to cabinet TT01. The cabinet already holds 6 of
            // T2 and has no row for T1.
            Db.Exec("insert into current.chungtu (sohd, makh, loaixn, thangkt, namkt, xoa) values ('X1', 'TT01', 'xtt', '12', '2026', 0);"
                + "insert into current.pshdxn (sohd, makh, loaixn, thangkt, namkt, mahh, giavat, giaban, giabhyt, handung, solo, soluong, xoa) values"
                + " ('X1', 'TT01', 'xtt', '12', '2026', 'T1', 100, 120, 110, '12/2027', 'L1', 10, 0), ('X1', 'TT01', 'xtt', '12', '2026', 'T2', 50, 60, 55, '06/2027', 'L2', 4, 0);"
                + "insert into current.pstonkho (madv, thangkt, namkt, mahh, giavat, giaxuat, giabhyt, handung, nhap, toncuoi) values ('TT01', '12', '2026', 'T2', 50, 60, 55, '06/2027', 6, 6)");
            var nhapBu = new NhapBuTuTruc("12", "2026", "K01", "bs01", "may1", "TT01");
            DataTable ct = nhapBu.GetChungTuDetail("X1");

            Assert.Single(nhapBu.GetDsChungTu().Rows);
            Assert.Equal(2, ct.Rows.Count);
            // Receiving adds each line to the cabinet: T1 gets a new row of 10, and T2 goes from 6
            // to 6 + 4 = 10.
            Assert.True(nhapBu.NhanChungTu("X1", ct, "bs01", "may1"));
            Assert.Equal(10m, Db.Scalar("select toncuoi from current.pstonkho where madv = 'TT01' and mahh = 'T1'"));
            Assert.Equal(10m, Db.Scalar("select toncuoi from current.pstonkho where madv = 'TT01' and mahh = 'T2'"));
            // Receiving also stamps the slip with the user and writes exactly one nhatky row for
            // X1.
            Assert.Equal("bs01", Db.Scalar("select userin from current.chungtu where sohd = 'X1'"));
            Assert.Equal(1, Count("current.nhatky where chungtu = 'X1'"));

            // Returning takes the same quantities back out: T1 goes from 10 to 0, T2 from 10 to 6,
            // and nhanct is reset to 0.
            Assert.True(nhapBu.TraChungTu("X1", ct, "bs01", "may1"));
            Assert.Equal(0m, Db.Scalar("select toncuoi from current.pstonkho where madv = 'TT01' and mahh = 'T1'"));
            Assert.Equal(6m, Db.Scalar("select toncuoi from current.pstonkho where madv = 'TT01' and mahh = 'T2'"));
            Assert.Equal(0, Db.Scalar("select nhanct from current.chungtu where sohd = 'X1'"));
        }

        [Fact]
        public void NhapBuTuTruc_returns_a_line_without_an_insurance_price()
        {
            Seed();
            // The only line has a NULL giabhyt, which is the case this test covers.
            Db.Exec("insert into current.chungtu (sohd, makh, loaixn, thangkt, namkt, xoa) values ('X1', 'TT01', 'xtt', '12', '2026', 0);"
                + "insert into current.pshdxn (sohd, makh, loaixn, thangkt, namkt, mahh, giavat, giaban, giabhyt, handung, solo, soluong, xoa) values"
                + " ('X1', 'TT01', 'xtt', '12', '2026', 'T1', 100, 120, NULL, '12/2027', 'L1', 10, 0)");
            var nhapBu = new NhapBuTuTruc("12", "2026", "K01", "bs01", "may1", "TT01");
            DataTable ct = nhapBu.GetChungTuDetail("X1");
            Assert.True(nhapBu.NhanChungTu("X1", ct, "bs01", "may1"));
            Assert.Equal(10m, Db.Scalar("select toncuoi from current.pstonkho where madv = 'TT01' and mahh = 'T1'"));

            // An answer is queued before TraChungTu, and Db.Boxes is expected to be unchanged
            // afterwards, so the return of a line with no insurance price goes through without a
            // box.
            int boxes = Db.Boxes;
            Db.Answer(DialogResult.OK);
            Assert.True(nhapBu.TraChungTu("X1", ct, "bs01", "may1"));
            Assert.Equal(boxes, Db.Boxes);
            MessageBox.Show("");    // takes the unused Db.Answer
            Assert.Equal(0m, Db.Scalar("select toncuoi from current.pstonkho where madv = 'TT01' and mahh = 'T1'"));
        }

        [Fact]
        public void NhapBuTuTruc_a_bad_line_shows_an_error_and_keeps_nothing()
        {
            Seed();
            var nhapBu = new NhapBuTuTruc("12", "2026", "K01", "bs01", "may1", "TT01");
            // Seed leaves no lines for X1, so this gives an empty table with the slip's columns.
            // The two lines below are then built by hand.
            DataTable ct = nhapBu.GetChungTuDetail("X1");
            DataRow ok = ct.NewRow(); ok["mahh"] = "T1"; ok["giavat"] = 100m; ok["giaban"] = 120m; ok["giabhyt"] = 110m; ok["soluong"] = 5m; ok["handung"] = ""; ct.Rows.Add(ok);
            // This T2 line carries a 30-character handung, which the test expects NhanChungTu to
            // reject.
            DataRow bad = ct.NewRow(); bad["mahh"] = "T2"; bad["giavat"] = 50m; bad["giaban"] = 60m; bad["giabhyt"] = 55m; bad["soluong"] = 1m; bad["handung"] = new string('9', 30); ct.Rows.Add(bad);

            int boxes = Db.Boxes;
            Db.Answer(DialogResult.OK);
            // The receipt fails and Db.Boxes rises by one. Neither the valid T1 line nor any
            // nhatky row is left behind, so a failure in one line keeps nothing from the others.
            Assert.False(nhapBu.NhanChungTu("X1", ct, "bs01", "may1"));
            Assert.Equal(boxes + 1, Db.Boxes);
            Assert.Equal(0, Count("current.pstonkho where madv = 'TT01'"));
            Assert.Equal(0, Count("current.nhatky"));
        }

        [Fact]
        public void TraThuoc_return_to_store_holds_stock_until_deleted()
        {
            Seed();
            var traThuoc = new TraThuoc("12", "2026", "K01", "P01", "bs01", "may1", "KCP1", "KCPC", "DV01");
            string soHD = (string)traThuoc.GenerateSoHD();
            // lo lists what BA1 was issued of T1 under DT1, and AddHangHoa draws the 4 returned
            // units from it against issue slip XB1.
            DataTable lo = traThuoc.GetHoangHoaDaXuat("T1", "BA1", "DT1", 0, "");
            DataTable ct = traThuoc.GetChungTuDetail("", "BA1", "BN1", 0, "");
            traThuoc.AddHangHoa(false, "N", Ngay, soHD, "BA1", "", "T1", 4, lo, ct, "KCP1", "KCPC", "XB1", "");
            // The totals passed in are 480 = 4 × 120 at giaban and 440 = 4 × 110 at giabhyt,
            // matching the seeded prices of lot L1.
            traThuoc.Insert("1", 0, "", soHD, Ngay, Ngay, Ngay, "BN1", "BA1", "DT1", "", 1, 480m, "", ct, "KCP1", "KCPC", 0, 440m, "XB1", 0, 0, "", 0, "", "NV1");

            Assert.Equal("1", soHD);
            Assert.Single(traThuoc.GetDsChungTu("BA1", "BN1", 0, "").Rows);
            DataTable lines = traThuoc.GetChungTuDetail(soHD, "BA1", "BN1", 0, "");
            Assert.Equal(4m, lines.Rows[0]["soluong"]);
            Assert.Equal(480m, lines.Rows[0]["thanhtien"]);
            // A saved return is held in tamnhap of the store lot rather than added to toncuoi, and
            // it stays there until the slip is deleted.
            Assert.Equal(4m, Db.Scalar("select tamnhap from current.pstonkho where khocp = 'KCP1' and mahh = 'T1'"));
            // 6 = 10 issued on XB1 less the 4 just returned.
            Assert.Equal(6, traThuoc.GetTongXuatTruTra("T1", "BA1", "DT1", 0, "", "KCP1", 20261231, "", "", "0"));
            // An empty string means the slip may be deleted. With the line raised to 9 the answer
            // contains the shortage message instead, and the quantity is put back to 4 before
            // Delete.
            Assert.Equal("", traThuoc.KiemTraXoa("KCP1", lines, "12", "2026"));
            lines.Rows[0]["soluong"] = 9m;
            Assert.Contains("không đủ tồn kho", traThuoc.KiemTraXoa("KCP1", lines, "12", "2026"));
            lines.Rows[0]["soluong"] = 4m;

            // Deleting releases the held 4, so tamnhap goes back to 0.
            traThuoc.Delete(soHD, Ngay, Ngay, lines, "KCP1", "KCPC", "12", "2026");
            Assert.Empty(traThuoc.GetDsChungTu("BA1", "BN1", 0, "").Rows);
            Assert.Equal(0m, Db.Scalar("select tamnhap from current.pstonkho where khocp = 'KCP1' and mahh = 'T1'"));
        }

        [Fact]
        public void TraThuocTMO_returns_a_TMO_line_and_checks_the_locked_month()
        {
            Seed();
            var tmo = new TraThuocTMO("12", "2026", "K01", "P01", "bs01", "may1", "KCP1", "KCPC", "DV01", "TT01");
            string soHD = (string)tmo.GenerateSoHD();
            // Lists what BN1 was issued of T2 under DT1. After Seed that is the 8 units on XB2.
            DataTable lo = tmo.GetHangHoaTMODaXuat("T2", "BA1", "BN1", "DT1", 0, "");
            DataTable ct = tmo.GetChungTuDetail("", "BN1", "BA1", 0, "");
            tmo.AddHangHoa(false, "N", Ngay, "BA1", "", "T2", 3, lo, ct, "KCP1", "KCPC", "XB2", "");
            // The totals passed in are 180 = 3 × 60 at giaban and 165 = 3 × 55 at giabhyt, the
            // seeded prices of lot L2.
            tmo.Insert("1", "0", "", soHD, "XB2", Ngay, Ngay, Ngay, "BN1", "BA1", "DT1", "", 1, 180m, "", ct, "KCP1", "KCPC", 0, 165m, 0, 0, "", "", "");
            // a sale slip numbered like the return, and the issue slip XB2 once more as a deleted copy
            Db.Exec("insert into current.chungtu (sohd, loaixn, xoa) values ('1', 'xbb', 0), ('XB2', 'xbb', 0), ('XB2', 'xbb', 1)");

            // The saved return line is expected to carry kyhieu TMO.
            Assert.Equal("1", soHD);
            Assert.Single(tmo.GetDsChungTu("BN1", "BA1", 0, "").Rows);
            Assert.Equal("TMO", Db.Scalar("select kyhieu from current.pshdxn where sohd = '" + soHD + "'"));
            // Item1 holds the issues per drug and Item2 the returns. Issues stay at the seeded 8
            // even after the extra chungtu rows above, one of which reuses the return's number and
            // one of which is a deleted copy of XB2.
            var xuatTra = tmo.getThuocTMO_Xuat_Tra("BN1", "BA1", "KCP1", "DT1", 0, "", "", "", "");
            Assert.Equal(8m, xuatTra.Item1.Rows[0]["xuat"]);
            Assert.Equal(3m, xuatTra.Item2.Rows[0]["tra"]);
            // As with TraThuoc, the 3 returned units are held in tamnhap of the T2 lot.
            Assert.Equal(3m, Db.Scalar("select tamnhap from current.pstonkho where khocp = 'KCP1' and mahh = 'T2'"));
            DataTable saved = tmo.GetChungTuDetail(soHD, "BN1", "BA1", 0, "");
            Assert.Equal("", tmo.KiemTraXoa("KCP1", saved));
            // 50 is more than the lot can give back, so the check returns the shortage message.
            saved.Rows[0]["soluong"] = 50m;
            Assert.Contains("không đủ tồn kho", tmo.KiemTraXoa("KCP1", saved));
            // CheckKhoaThang is false until a thangkt row with dakhoa true exists for the slip's
            // month and year.
            Assert.False(tmo.CheckKhoaThang());
            Db.Exec("insert into current.thangkt (thangkt, namkt, dakhoa) values ('12', '2026', true)");
            Assert.True(tmo.CheckKhoaThang());

            // The lines are read again for Delete because the saved table was altered above.
            tmo.Delete(soHD, Ngay, Ngay, tmo.GetChungTuDetail(soHD, "BN1", "BA1", 0, ""), "KCP1", "KCPC");
            Assert.Empty(tmo.GetDsChungTu("BN1", "BA1", 0, "").Rows);
        }

        [Fact]
        public void TraThuocTuTruc_return_goes_into_the_ward_cabinet()
        {
            Seed();
            // Marks XB1 with toatutruc = 1, the case in which a return goes to cabinet TT01
            // instead of the store.
            Db.Exec("update current.pshdxn set toatutruc = 1 where sohd = 'XB1'");
            var tuTruc = new TraThuocTuTruc("12", "2026", "K01", "P01", "bs01", "may1", "KCP1", "KCPC", "DV01", "TT01");
            string soHD = (string)tuTruc.GenerateSoHD();
            DataTable lo = tuTruc.GetHoangHoaDaXuat("T1", "BA1", "BN1", "DT1", 0, "", "", "TT01");
            DataTable ct = tuTruc.GetChungTuDetail("", "BA1", 0, "");
            tuTruc.AddHangHoa(false, "N", Ngay, soHD, "BA1", "", "T1", 2, lo, ct, "KCP1", "KCPC", "XB1", "");
            // The totals passed in are 240 = 2 × 120 at giaban and 220 = 2 × 110 at giabhyt.
            tuTruc.Insert("1", 0, "", soHD, "XB1", Ngay, Ngay, Ngay, "BN1", "BA1", "DT1", "", 1, 240m, "", ct, "KCP1", "KCPC", 0, 220m, 0, 0, "", "TT01", 0, "", "", "NV1", 1);

            Assert.Equal("1", soHD);
            Assert.Single(tuTruc.GetDsChungTu("BN1", "BA1", 0, "").Rows);
            // The 2 returned units land in cabinet TT01's T1 row, not in the store's tamnhap.
            Assert.Equal(2m, Db.Scalar("select toncuoi from current.pstonkho where madv = 'TT01' and mahh = 'T1'"));
            // 8 = 10 issued less the 2 returned.
            Assert.Equal(8, tuTruc.GetTongXuatTruTra("T1", "BA1", "DT1", 0, "", 0));
            // Restricted to issue slip XB1, the lots still hold 8 that can be returned.
            Assert.Equal(8m, (decimal)tuTruc.GetHoangHoaDaXuat_THEO_SOHD("T1", "BA1", "BN1", "DT1", 0, "", "", "TT01", "XB1").Compute("sum(toncuoi)", ""));

            DataTable saved = tuTruc.GetChungTuDetail(soHD, "BA1", 0, "");
            // The return drops to 1 line unit, and the slip's kyhieu is set to TMO so the test can
            // check that Update keeps it.
            saved.Rows[0]["soluong"] = 1m;
            Db.Exec("update current.chungtu set kyhieu = 'TMO' where sohd = '" + soHD + "'");
            int boxes = Db.Boxes;
            Db.Answer(DialogResult.OK);
            // Update is expected to finish without showing a box.
            tuTruc.Update(0, "", soHD, Ngay, Ngay, Ngay, "BN1", "BA1", "DT1", "", 1, 120m, "", saved, "KCP1", "KCPC", 0, 110m, "XB1", 0, 0, "", "", "", "NV1");
            Assert.Equal(boxes, Db.Boxes);
            MessageBox.Show("");    // takes the unused Db.Answer
            Assert.Equal(1m, tuTruc.GetChungTuDetail(soHD, "BA1", 0, "").Rows[0]["soluong"]);
            // The old line is kept as history with xoa = 1 (the 2 units), and the new live line
            // holds 1.
            Assert.Equal(2m, Db.Scalar("select sum(soluong) from current.pshdxn where sohd = '" + soHD + "' and xoa = 1"));
            Assert.Single(tuTruc.GetDsChungTu("BN1", "BA1", 0, "").Rows);
            // The cabinet row nets to the new quantity only: nhap 1 and toncuoi 1, not 2 + 1.
            Assert.Equal("1 1", Db.Scalar("select nhap::float8 || ' ' || toncuoi::float8 from current.pstonkho where madv = 'TT01' and mahh = 'T1'"));
            // The live slip keeps the TMO kyhieu set before Update and has toaxv set to 1.
            Assert.Equal("TMO 1", Db.Scalar("select kyhieu || ' ' || toaxv from current.chungtu where sohd = '" + soHD + "' and xoa = 0"));

            tuTruc.Delete(soHD, Ngay, Ngay, tuTruc.GetChungTuDetail(soHD, "BA1", 0, ""), "KCP1", "KCPC");
            Assert.Empty(tuTruc.GetDsChungTu("BN1", "BA1", 0, "").Rows);
        }
    }
}
