/*
 * Exercises the patient-leaving features of the business layer: inter-hospital transfers,
 * department moves, deaths, follow-up appointments, cabinet returns and birth and death
 * certificate books, all against the live database. Each test first wipes and reseeds the tables
 * it reads through Db.Exec on the library's shared connection, so a test depends on no rows left
 * by another. It then calls the business classes and checks the resulting rows with Db.Scalar or
 * the returned DataTables. Where a call is expected to show a message box, Db.Answer is armed
 * before the call so the box closes itself and Db.Boxes records it.
 */
using System;
using System.Data;
using System.Net;
using System.Windows.Forms;
using BusinessLogic.Classes;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Every test here writes to shared tables through one static connection, so they rely on the
    /// assembly-wide setting in Db.cs that turns off parallel test runs.
    /// </summary>
    public class LeavingTests
    {
        /// <summary>
        /// A fixed timestamp used for every record date, so expected values such as the appointment
        /// and transfer days do not depend on when the tests run.
        /// </summary>
        static readonly DateTime Ngay = new DateTime(2026, 12, 5, 10, 0, 0);

        /// <summary>
        /// Common reset and seed: three patients (BN1 male, BN2 female, BN3 male), registrations
        /// giving BN1 age 46 with dvttuoi 1 and BN2 age 3 with dvttuoi 2, three units K01, K02, K03
        /// (only K03 has dieutri '0' and khoaduoc 1), and two staff, NV1 whose holot and ten join
        /// to "BS. Lê Minh".
        /// </summary>
        const string BenhNhan = "delete from current.thangkt; delete from current.dmbenhnhan; delete from current.bnnoitru; delete from current.psdangky;"
            + "delete from current.dmdonvi; delete from current.dmnhanvien; delete from store.bnnoitru;"
            + "insert into current.dmbenhnhan (mabn, holot, ten, gioitinh) values ('BN1', 'Nguyễn Văn', 'An', 1), ('BN2', 'Trần Thị', 'Bình', 0), ('BN3', 'Lê', 'Cường', 1);"
            + "insert into current.psdangky (mabn, maba, makb, tuoi, dvttuoi) values ('BN1', 'BA1', 'KB1', 46, 1), ('BN2', 'BA2', 'KB2', 3, 2);"
            + "insert into current.dmdonvi (madv, tendv, loaidv, dieutri, khoaduoc, xoa) values ('K01', 'Nội', 1, '1', 0, 0), ('K02', 'Ngoại', 1, '1', 0, 0), ('K03', 'Dược', 1, '0', 1, 0);"
            + "insert into current.dmnhanvien (manv, holot, ten) values ('NV1', 'BS. Lê', 'Minh'), ('NV2', 'Phạm', 'Hùng');";

        /// <summary>
        /// Wraps the long ChuyenVien.Insert argument list so that calls differ only in ICD code,
        /// transfer number and iCV. The tests read records back with GetInfo(1, iCV), so iCV picks
        /// which of the two transfer records is written.
        /// </summary>
        static void ChuyenDi(ChuyenVien cv, string pMaICD, string pSoCV, int iCV)
        {
            // Apart from the three parameters, every argument is fixed: patient BN1/BA1/KB1,
            // hospital BV1, reason LD1 and NV1 as the escorting staff, which is why GetInfo later
            // resolves tenbv, lydo2 and nguoidua from the seeded catalogs.
            cv.Insert("BN1", "BA1", "KB1", 1, pMaICD, "chẩn đoán", Ngay, "BV1", "lý do", "LD1", "xe cứu thương", "NV1", "sốt", "ổn", "NV2", "tk1", "may1",
                "12", "2026", "K01", "", "G1", 1, "xn", "thuốc", pSoCV, 1, 2, 3, "hướng", 2, 1, iCV, 1, "");
        }

        [Fact]
        public void ChuyenVien_Insert_adds_the_transfer_once_then_updates_it_and_DelChuyenVien_frees_its_number()
        {
            // Seeds one hospital, one reason and a single number CV001 in socv with both tam and
            // dacap true; the final assertion expects both flags cleared after deletion.
            Db.Exec(BenhNhan + "delete from current.chuyenvien; delete from current.chuyenvienlao; delete from current.socv; delete from current.dmbenhvien; delete from current.dmlydocv;"
                + "insert into current.dmbenhvien (mabv, tenbv, tuyencmkt) values ('BV1', 'BV Chợ Rẫy', 1); insert into current.dmlydocv values ('LD1', 'Vượt khả năng');"
                + "insert into current.socv values ('CV001', true, true)");
            var cv = new ChuyenVien("12/2026", "12", "2026", "BN1", "BA1", "KB1", "tk1", "may1", "HS1", 1);

            // The second call with the same iCV 0 is expected to replace the first, not add a row:
            // the count stays at 1 and maicd becomes A01.
            ChuyenDi(cv, "A00", "CV001", 0);
            ChuyenDi(cv, "A01", "CV001", 0);
            // The iCV 1 record is not counted in current.chuyenvien, yet GetInfo(1, 1) finds it,
            // so the two iCV values are stored apart.
            ChuyenDi(cv, "A15", "CV002", 1);
            var info = cv.GetInfo(1, 0);

            Assert.Equal(1L, Db.Scalar("select count(*) from current.chuyenvien"));
            Assert.Equal("A01", info["maicd"]);
            Assert.Equal("BV Chợ Rẫy", info["tenbv"]);
            Assert.Equal("BS. Lê Minh", info["nguoidua"]);
            Assert.Equal("Vượt khả năng", info["lydo2"]);
            Assert.Equal("A15", cv.GetInfo(1, 1)["maicd"]);
            // ChuyenVienTam is expected to return exactly one row for BN1/BA1 after the three
            // inserts.
            Assert.Single(cv.ChuyenVienTam("BN1", "BA1", 1).Rows);

            // Deletes only the iCV 0 transfer numbered CV001; the iCV 1 record must survive
            // (checked below) and GetInfo(1, 0) then returns an empty collection, not a row of
            // blanks.
            cv.DelChuyenVien("BN1", "BA1", "CV001", Ngay, 0);

            Assert.Empty(cv.GetInfo(1, 0));
            Assert.Equal("A15", cv.GetInfo(1, 1)["maicd"]);
            Assert.False((bool)Db.Scalar("select tam or dacap from current.socv where socv = 'CV001'"));
        }

        [Fact]
        public void A_closed_month_sends_the_jobs_to_the_store_tables_and_an_open_one_to_current()
        {
            // Puts different data in matching current and store tables (C01 against S01, follow-up
            // days 20 against 12, a cabinet voucher only in store), so every assertion shows which
            // schema a read used. The thangkt row with ketchuyen true is what switches the month.
            Db.Exec(BenhNhan + "delete from current.chuyenvien; delete from store.chuyenvien; delete from current.chuyenphong; delete from store.chuyenphong;"
                + "delete from current.chungtu; delete from store.chungtu;"
                + "insert into current.chuyenvien (mabn, maba, noitru, maicd) values ('BN1', 'BA1', 1, 'C01'); insert into store.chuyenvien (mabn, maba, noitru, maicd) values ('BN1', 'BA1', 1, 'S01');"
                + "insert into current.bnnoitru (mabn, maba, makb, madv, ngayhen) values ('BN1', 'BA1', 'KB1', 'K01', '2026-12-20');"
                + "insert into store.bnnoitru (mabn, maba, makb, madv, ngayhen) values ('BN1', 'BA1', 'KB1', 'K01', '2026-12-12');"
                + "insert into store.chungtu (sohd, makh, loaixn, noitru, tutruc, thangkt, namkt, xoa) values ('HD1', 'KL', 'ntt', 1, 'TT1', '12', '2026', 0);"
                + "insert into current.thangkt (thang, namkt, ketchuyen) values ('12/2026', '2026', true)");
            var cv = new ChuyenVien("12/2026", "12", "2026", "BN1", "BA1", "KB1", "tk1", "may1", "HS1", 1);

            // With the month marked ketchuyen, the department move and the death record are
            // expected to land in store.bnnoitru and store.chuyenphong, while current.bnnoitru
            // keeps K01 and a null maicdtv.
            new ChuyenKhoa("12/2026", "BN1", "BA1", "KB1", "tk1", "may1", "K01").Insert("BN1", "BA1", "KB1", Ngay, "K01", "P1", "K02", "P2", "tk1", "may1", "12", "2026", Ngay);
            new TuVong("12/2026", "12", "2026", "BN1", "BA1", "KB1", "tk1", "may1", "HS1").UpdateTuVong("BN1", "BA1", "KB1", Ngay, "T1", "G1", "I21", "nhồi máu", 0, "", "", "0", "", "", 0);

            Assert.Equal("S01", cv.GetInfo(1, 0)["maicd"]);
            Assert.Equal("K02 I21", Db.Scalar("select madv || ' ' || maicdtv from store.bnnoitru"));
            Assert.Equal("K01", Db.Scalar("select madv || coalesce(maicdtv, '') from current.bnnoitru"));
            Assert.Equal(1L, Db.Scalar("select count(*) from store.chuyenphong"));
            Assert.Equal(new DateTime(2026, 12, 12), new HenRaVien("12/2026", "12", "2026", "BN1", "BA1", "KB1", "tk1", "may1").GetInfo()["ngayhen"]);
            Assert.Single(new XuatDieuVe("12", "2026", "K01", "", "tk1", "may1", "TT1", "KC", "KL").GetChungTuTuTrucTra("TT1").Rows);

            // Removing the thangkt row is the only change before the second round of reads, so
            // their switch to current data comes from that row alone.
            Db.Exec("delete from current.thangkt");

            Assert.Equal("C01", cv.GetInfo(1, 0)["maicd"]);
            Assert.Equal(new DateTime(2026, 12, 20), new HenRaVien("12/2026", "12", "2026", "BN1", "BA1", "KB1", "tk1", "may1").GetInfo()["ngayhen"]);
            Assert.Empty(new XuatDieuVe("12", "2026", "K01", "", "tk1", "may1", "TT1", "KC", "KL").GetChungTuTuTrucTra("TT1").Rows);
        }

        [Fact]
        public void DsChuyenVien_lists_the_patients_a_department_transferred_in_the_month()
        {
            // Three discharged patients in K01: BN1 and BN2 have ravien 4, BN3 has ravien 1. BN1
            // has two transfers, one with xoa 1 to BV2 and one live to BV1, and BN3 has none, so
            // two rows are expected with BV1 as BN1's hospital.
            Db.Exec(BenhNhan + "delete from current.chuyenvien; delete from current.dmbenhvien; delete from current.dmdoituong;"
                + "insert into current.dmbenhvien (mabv, tenbv) values ('BV1', 'BV Chợ Rẫy'), ('BV2', 'BV Nhi Đồng'); insert into current.dmdoituong (madt, tendt, bhyt) values ('BH', 'BHYT', 1);"
                + "insert into current.bnnoitru (mabn, maba, makb, madv, madt, mathe, namvien, ravien, thangrv, namrv, ngayvv, ngayrv) values"
                + " ('BN1', 'BA1', 'KB1', 'K01', 'BH', 'DN1', 1, 4, '12', '2026', '2026-12-01', '2026-12-05'), ('BN2', 'BA2', 'KB2', 'K01', 'DV', 'DN2', 1, 4, '12', '2026', '2026-12-02', '2026-12-04'),"
                + " ('BN3', 'BA3', 'KB3', 'K01', 'BH', '', 1, 1, '12', '2026', '2026-12-01', '2026-12-03');"
                + "insert into current.chuyenvien (mabn, maba, noitru, mabv, xoa) values ('BN1', 'BA1', 1, 'BV2', 1), ('BN1', 'BA1', 1, 'BV1', 0), ('BN2', 'BA2', 1, 'BV1', 0)");

            // Arguments are the department, 0, and the discharge month and year that match thangrv
            // and namrv of the seeded rows.
            DataTable dt = new DsChuyenVien().GetDsChuyenVien("K01", 0, "12", "2026");

            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("BA2", dt.Rows[0]["maba"]);
            // The age text joins the registration values for BN2, 3 and dvttuoi 2, with no space,
            // unlike the "3 Th" format in the follow-up list.
            Assert.Equal("3Th", dt.Rows[0]["tuoi"]);
            // BN2's card number DN2 is replaced by a single space; BN2's madt 'DV' has no
            // dmdoituong row, while BN1 with madt 'BH' (bhyt 1) keeps DN1.
            Assert.Equal(" ", dt.Rows[0]["mathe"]);
            Assert.Equal("DN1", dt.Rows[1]["mathe"]);
            Assert.Equal("BV Chợ Rẫy", dt.Rows[1]["tenbv"]);
            Assert.Empty(new DsChuyenVien().GetDsChuyenVien("K01", 0, "11", "2026").Rows);
        }

        [Fact]
        public void ChuyenKhoa_Insert_moves_the_patient_and_dates_the_bed_orders_of_the_old_department()
        {
            // Sets the system key nt.capnhat_ngaykq and two open orders for BN1 in K01 whose dmcls
            // kho differ ('GB' for G1, 'XN' for X1); only the G1 order is expected to get a ngaykq
            // after the move.
            Db.Exec(BenhNhan + "delete from current.chuyenphong; delete from current.chidinhcls; delete from current.dmcls; delete from current.system;"
                + "insert into current.system values ('nt.capnhat_ngaykq', '2');"
                + "insert into current.bnnoitru (mabn, maba, makb, madv, maphong) values ('BN1', 'BA1', 'KB1', 'K01', 'P1');"
                + "insert into current.dmcls (macls, kho) values ('G1', 'GB'), ('X1', 'XN');"
                + "insert into current.chidinhcls (mabn, maba, makb, idchidinh, macls, madv, xoa, ngaykcb) values ('BN1', 'BA1', 'KB1', 'C1', 'G1', 'K01', 0, '2026-12-02 08:00'),"
                + " ('BN1', 'BA1', 'KB1', 'C2', 'X1', 'K01', 0, '2026-12-02 08:00')");
            var ck = new ChuyenKhoa("12/2026", "BN1", "BA1", "KB1", "tk1", "may1", "K01");

            // The first move K01 to K02 passes a last argument four days before Ngay; the second
            // moves on from K02 to K03 two days after Ngay, leaving bnnoitru on K03 P3 with two
            // move rows.
            ck.Insert("BN1", "BA1", "KB1", Ngay, "K01", "P1", "K02", "P2", "tk1", "may1", "12", "2026", Ngay.AddDays(-4));
            ck.Insert("BN1", "BA1", "KB1", Ngay.AddDays(2), "K02", "P2", "K03", "P3", "tk1", "may1", "12", "2026", Ngay);
            DataTable dt = ck.GetDSChuyenKhoa();

            Assert.Equal("K03 P3", Db.Scalar("select madv || ' ' || maphong from current.bnnoitru"));
            Assert.Equal(2, dt.Rows.Count);
            // The first listed move is the later one, K02 to K03: madvc shows the source as code
            // and name joined by " : " and tendv names the target Dược.
            Assert.Equal("K02 : Ngoại", dt.Rows[0]["madvc"]);
            Assert.Equal("Dược", dt.Rows[0]["tendv"]);
            // The G1 order, whose ngaykcb is 08:00 on its day, is expected to end at 23:59:59 of
            // that same day; X1 stays null.
            Assert.Equal(new DateTime(2026, 12, 2, 23, 59, 59), Db.Scalar("select ngaykq from current.chidinhcls where macls = 'G1'"));
            Assert.Equal(DBNull.Value, Db.Scalar("select ngaykq from current.chidinhcls where macls = 'X1'"));
            Assert.Equal(2, ck.GetDSKhoa().Rows.Count);
        }

        [Fact]
        public void ChuyenKhoa_Insert_that_fails_shows_a_box_and_keeps_nothing()
        {
            // No chuyenphong rows and one bnnoitru row on K01, so the assertions can show the
            // failed move left no partial change.
            Db.Exec(BenhNhan + "delete from current.chuyenphong; insert into current.bnnoitru (mabn, maba, makb, madv) values ('BN1', 'BA1', 'KB1', 'K01')");
            int boxes = Db.Boxes;

            // Armed before Insert because the box blocks the call; the timer closes it with OK
            // from its own tick, and Boxes rises by one.
            Db.Answer(DialogResult.OK);
            // Identical to a normal move except the new room code is 30 characters long, which is
            // what drives the failure path here.
            new ChuyenKhoa("12/2026", "BN1", "BA1", "KB1", "tk1", "may1", "K01").Insert("BN1", "BA1", "KB1", Ngay, "K01", "P1", "K02", new string('P', 30), "tk1", "may1", "12", "2026", Ngay);

            Assert.Equal(boxes + 1, Db.Boxes);
            Assert.Equal(0L, Db.Scalar("select count(*) from current.chuyenphong"));
            Assert.Equal("K01", Db.Scalar("select madv from current.bnnoitru"));
        }

        /// <summary>
        /// Resets the cabinet tables and seeds one medicine T1 with two lots in cabinet TT1: 2
        /// units sold at 120 and 5 units at 130, both bought at 100.
        /// </summary>
        const string TuTruc = "delete from current.thangkt; delete from current.chungtu; delete from current.pshdxn; delete from current.pstonkho; delete from current.tkdatatemp;"
            + "delete from current.capsoct; delete from current.dmthuoc; delete from current.system; insert into current.dmthuoc values ('T1', 'Paracetamol', 'viên');"
            + "insert into current.pstonkho (madv, mahh, giavat, giaxuat, thangkt, namkt, tondau, uutien) values ('TT1', 'T1', 100, 120, '12', '2026', 2, '0'), ('TT1', 'T1', 100, 130, '12', '2026', 5, '0')";

        [Fact]
        public void XuatDieuVe_takes_cabinet_lots_saves_the_return_under_the_next_number_and_deletes_it()
        {
            Db.Exec(TuTruc);
            var xd = new XuatDieuVe("12", "2026", "K01", "", "tk1", "may1", "TT1", "KC", "KL");
            // Passing an empty voucher number gives an empty detail table with the right columns,
            // which AddHangHoa fills and Insert then saves.
            DataTable ct = xd.GetChungTuTuTrucTraChiTiet("TT1", "");

            object soHD = xd.GenerateSoHD();
            // Asks for 3 units of T1 over the cabinet's lots. Expected split, in lot insertion
            // order: 2 from the first lot and 1 from the second, giving two detail rows and 2×120
            // + 1×130 = 370, the amount passed to Insert.
            xd.AddHangHoa(false, "A", Ngay, "HD1", "KL", "", 0, "T1", 3, xd.GetCacLoHangHoaTuTruc("12", "2026", "T1", "TT1", "DESC"), ct, "TT1", Dns.GetHostName().ToUpper());
            xd.Insert(soHD.ToString(), "HD1", Ngay, Ngay, "KL", 370m, "", ct, Ngay);

            // Numbering starts at "1" on empty tables and moves to "2" once the voucher is saved.
            Assert.Equal("1", soHD);
            Assert.Equal("2", xd.GenerateSoHD());
            Assert.Equal(2, ct.Rows.Count);
            Assert.Equal("2,1", Db.Scalar("select string_agg(xuat::text, ',' order by oid) from current.pstonkho"));
            // Stock left is 2 + 5 - 3 = 4.
            Assert.Equal(4d, xd.GetHangHoaTonCuoiTuTruc("12", "2026", "T1", "TT1"));
            Assert.Equal(0L, Db.Scalar("select count(*) from current.tkdatatemp"));
            Assert.Single(xd.GetChungTuTuTrucTra("TT1").Rows);
            Assert.Equal(370m, xd.GetChungTuTuTrucTraChiTiet("TT1", "HD1").Compute("sum(thanhtien)", ""));
            Assert.False(xd.KiemTraChungTuDieuVeDaIn("HD1", Ngay));

            // Deleting the voucher with the same detail table is expected to put both lots' xuat
            // back to 0 and drop the voucher from the list.
            xd.Delete("HD1", Ngay, Ngay, ct);

            Assert.Empty(xd.GetChungTuTuTrucTra("TT1").Rows);
            Assert.Equal("0,0", Db.Scalar("select string_agg(xuat::text, ',' order by oid) from current.pstonkho"));
        }

        [Fact]
        public void XuatDieuVe_Update_of_a_lot_no_longer_in_the_cabinet_shows_a_box_and_changes_nothing()
        {
            // An existing voucher HD1 with ghichu 'cũ' and xoa 0; after the failed update both
            // must be unchanged.
            Db.Exec(TuTruc + ";insert into current.chungtu (sohd, loaixn, noitru, tutruc, thangkt, namkt, ngaylap, ghichu, xoa) values ('HD1', 'ntt', 1, 'TT1', '12', '2026', '2026-12-05', 'cũ', 0)");
            var xd = new XuatDieuVe("12", "2026", "K01", "", "tk1", "may1", "TT1", "KC", "KL");
            DataTable ct = xd.GetChungTuTuTrucTraChiTiet("TT1", "");
            DataRow dr = ct.NewRow();
            // A hand-made line for T1 priced 999, which matches neither seeded lot price (120,
            // 130), so the update has no lot to take it from.
            dr["sohd"] = "HD1"; dr["mahh"] = "T1"; dr["giavat"] = 100m; dr["giaban"] = 999m; dr["handung"] = ""; dr["soluong"] = 1m;
            ct.Rows.Add(dr);
            int boxes = Db.Boxes;

            Db.Answer(DialogResult.OK);
            xd.Update("HD1", Ngay, Ngay, "KL", 999m, "mới", ct, Ngay);

            Assert.Equal(boxes + 1, Db.Boxes);
            Assert.Equal("cũ0", Db.Scalar("select string_agg(ghichu || xoa, ',') from current.chungtu"));
        }

        [Fact]
        public void XuatDieuVe_reads_the_return_and_its_lines_of_a_closed_month_from_store()
        {
            // Seeds the voucher and its two lines only in store and marks the month ketchuyen, so
            // a non-empty read proves it went to store.
            Db.Exec(TuTruc + ";delete from store.chungtu; delete from store.pshdxn;"
                + "insert into store.chungtu (sohd, loaixn, noitru, tutruc, thangkt, namkt, xoa) values ('HD1', 'ntt', 1, 'TT1', '12', '2026', 0);"
                + "insert into store.pshdxn (sohd, loaixn, noitru, tutruc, mahh, soluong, thangkt, namkt, xoa) values"
                + " ('HD1', 'ntt', 1, 'TT1', 'T1', 2, '12', '2026', 0), ('HD1', 'ntt', 1, 'TT1', 'T1', 1, '12', '2026', 0);"
                + "insert into current.thangkt (thang, namkt, ketchuyen) values ('12/2026', '2026', true)");
            var xd = new XuatDieuVe("12", "2026", "K01", "", "tk1", "may1", "TT1", "KC", "KL");

            Assert.Single(xd.GetChungTuTuTrucTra("TT1").Rows);
            Assert.Equal(2, xd.GetChungTuTuTrucTraChiTiet("TT1", "HD1").Rows.Count);
            // With an empty voucher number the detail read is also expected to return both store
            // lines for the cabinet.
            Assert.Equal(2, xd.GetChungTuTuTrucTraChiTiet("TT1", "").Rows.Count);
            // Removes the ketchuyen row so later tests do not read from store; an assertion
            // failing above stops the test before this line runs.
            Db.Exec("delete from current.thangkt");
        }

        [Fact]
        public void TuVong_records_a_death_and_logs_its_deletion_in_the_same_transaction()
        {
            // Two inpatients in K01 under NV1; BN1 has dagui 1 and BN2 has dagui 0, which
            // checkDagui is expected to return unchanged.
            Db.Exec(BenhNhan + "delete from current.nhatky; insert into current.bnnoitru (mabn, maba, makb, madv, manv, namvien, xoa, dagui) values"
                + " ('BN1', 'BA1', 'KB1', 'K01', 'NV1', 1, 0, 1), ('BN2', 'BA2', 'KB2', 'K01', 'NV1', 1, 0, 0)");
            var tv = new TuVong("12/2026", "12", "2026", "BN1", "BA1", "KB1", "tk1", "may1", "HS1");

            tv.UpdateTuVong("BN1", "BA1", "KB1", Ngay, "T1", "G1", "I21", "nhồi máu", 1, "I22", "xơ vữa", "1", "Q1", "000007", 1);
            var info = tv.GetInfo();

            Assert.Equal("I21", info["maicdtv"]);
            Assert.Equal(Ngay, info["ngaytv"]);
            // bacsi and tendv are the names joined from dmnhanvien (NV1) and dmdonvi (K01), not
            // the codes.
            Assert.Equal("BS. Lê Minh", info["bacsi"]);
            Assert.Equal("Nội", info["tendv"]);
            Assert.Equal(1, tv.checkDagui("BN1", "BA1", "KB1"));
            Assert.Equal(0, tv.checkDagui("BN2", "BA2", "KB2"));

            // The last two arguments are expected in taikhoan and tenmay of the nhatky row; the
            // death code of BN1 reads back as "" while BN2's stays null.
            tv.DeletTuVong("BN1", "BA1", "bs01", "may9");

            Assert.Equal("", tv.GetInfo()["maicdtv"]);
            Assert.Equal(DBNull.Value, Db.Scalar("select maicdtv from current.bnnoitru where mabn = 'BN2'"));
            Assert.Equal("bs01|may9|Xóa phiếu tử vong||Treatment|Xóa phiếu tử vong mã bn: BN1, mã ba : BA1",
                Db.Scalar("select taikhoan || '|' || tenmay || '|' || tacvu || '|' || chungtu || '|' || module || '|' || noidung from current.nhatky"));
        }

        [Fact]
        public void HenRaVien_sets_follow_ups_and_lists_the_departments_patients_due_on_a_day()
        {
            // Three K02 inpatients; appointments below put BN1 and BN2 on the same day and BN3 on
            // the next.
            Db.Exec(BenhNhan + "insert into current.bnnoitru (mabn, maba, makb, madv, namvien, ravien, ngayvv) values ('BN1', 'BA1', 'KB1', 'K02', 1, 0, '2026-12-01'),"
                + " ('BN2', 'BA2', 'KB2', 'K02', 1, 0, '2026-12-02'), ('BN3', 'BA3', 'KB3', 'K02', 1, 0, '2026-12-02')");
            var hr = new HenRaVien("12/2026", "12", "2026", "BN1", "BA1", "KB1", "tk1", "may1");

            // The appointment department is K01, but the list below is filtered by the patient's
            // own department K02: the K01 query returns nothing.
            hr.UpdateHenRaVien("BN1", "BA1", new DateTime(2026, 12, 12, 8, 0, 0), "K01", "NV1", 1, Ngay);
            hr.UpdateHenRaVien("BN2", "BA2", new DateTime(2026, 12, 12, 9, 0, 0), "K01", "NV2", 1, Ngay);
            hr.UpdateHenRaVien("BN3", "BA3", new DateTime(2026, 12, 13, 9, 0, 0), "K01", "NV2", 1, Ngay);
            // The int holds year, month and day as digits and matches only the day of BN1's and
            // BN2's appointments, so two rows are expected.
            DataTable dt = hr.GetDSHenRaVien("K02", 20261212);

            Assert.Equal(2, dt.Rows.Count);
            // Age goes in nam for the male patient and nu for the female, formatted with a space,
            // for example "46 T" from age 46 and dvttuoi 1.
            Assert.Contains(dt.Select(), r => (string)r["hoten"] == "Nguyễn Văn An" && (string)r["nam"] == "46 T" && (string)r["hotennvhen"] == "BS. Lê Minh");
            Assert.Contains(dt.Select(), r => (string)r["hoten"] == "Trần Thị Bình" && (string)r["nu"] == "3 Th");
            Assert.Equal("Nội", hr.GetInfo()["tendvhen"]);
            Assert.Empty(hr.GetDSHenRaVien("K01", 20261212).Rows);
        }

        [Fact]
        public void GiayChungSinh_keeps_birth_certificate_books_and_finds_gaps_duplicates_and_the_next_number()
        {
            // Three certificates in book Q1: 000001 and 000003 live, 000002 with xoa 1, which
            // getCSXoa reports as the missing number.
            Db.Exec("delete from current.dmquyencs; delete from current.ttcon;"
                + "insert into current.ttcon (mabame, maba, quyen, so, xoa) values ('BA1', 'BAC1', 'Q1', '000001', 0), ('BA1', 'BAC2', 'Q1', '000003', 0), ('BA2', 'BAC3', 'Q1', '000002', 1)");
            var gcs = new GiayChungSinh();

            // Plain numbers are stored zero-padded to six digits: "1", "50", "4" read back as
            // 000001, 000050, 000004.
            gcs.insertQuyenCS(1, "Q1", "CS", "1", "50", "4", 1);
            gcs.insertQuyenCS(1, "Q2", "CS", "40001", "40100", "40001", 1);
            DataTable dm = gcs.getDMQuyenCS();
            DataTable xoa = gcs.getCSXoa();

            Assert.Equal(2, dm.Rows.Count);
            Assert.Equal("000001 000050 000004 True", string.Join(" ", dm.Rows[0]["tuso"], dm.Rows[0]["denso"], dm.Rows[0]["sohientai"], dm.Rows[0]["sudung"]));
            Assert.Single(xoa.Rows);
            Assert.Equal("000002", xoa.Rows[0]["so_bi_thieu"]);
            // Reusing 000003 is a duplicate for another record, but not for BA1/BAC2, which
            // already holds it.
            Assert.True(gcs.KiemTraTrungGiayChungSinh("BA2", "BAC9", "000003", "Q1"));
            Assert.False(gcs.KiemTraTrungGiayChungSinh("BA1", "BAC2", "000003", "Q1"));
            Assert.True(gcs.KiemTraSoTrongQuyen("000050", "Q1"));
            Assert.False(gcs.KiemTraSoTrongQuyen("000051", "Q1"));
            // 000004 is one past the highest live number 000003 and equal to the book's sohientai;
            // an unknown book gives 000001.
            Assert.Equal("000004", gcs.getMaxSoCS("Q1"));
            Assert.Equal("000001", gcs.getMaxSoCS("QX"));
            // No certificate uses book Q2, so it is reported as unused.
            Assert.False(gcs.KiemTraSuDungQuyenCS("Q2"));

            gcs.updateQuyenCS("Q1", "000005");
            gcs.updateQuyenCS("Q2", "040050");

            Assert.Equal("000005 1", Db.Scalar("select sohientai || ' ' || sudung from current.dmquyencs where quyen = 'Q1'"));
            Assert.Equal("040050 1", Db.Scalar("select sohientai || ' ' || sudung from current.dmquyencs where quyen = 'Q2'"));

            // 040101 lies past Q2's last number 040100: sohientai stays 040050 and sudung drops to
            // 0.
            gcs.updateQuyenCS("Q2", "040101");

            Assert.Equal("040050 0", Db.Scalar("select sohientai || ' ' || sudung from current.dmquyencs where quyen = 'Q2'"));

            // With 2 as the first argument the call removes Q2 instead of adding it, leaving only
            // Q1.
            gcs.insertQuyenCS(2, "Q2", "CS", "", "", "", 0);

            Assert.Single(gcs.getDMQuyenCS().Rows);
        }

        [Fact]
        public void GiayChungSinh_keeps_death_notice_books_against_the_numbers_on_inpatient_records()
        {
            // Death notices are numbered on bnnoitru itself: book T1 has 000001 and 000002 in use.
            Db.Exec("delete from current.dmquyentv; delete from current.bnnoitru; insert into current.bnnoitru (mabn, maba, quyen, so, xoa) values"
                + " ('BN1', 'BA1', 'T1', '000001', 0), ('BN2', 'BA2', 'T1', '000002', 0)");
            var gcs = new GiayChungSinh();

            gcs.insertQuyenTV(1, "T1", "TV", "1", "20", "3", 1);
            gcs.updateQuyenTV("T1", "000004");

            Assert.Equal("000004", gcs.getDMQuyenTV().Rows[0]["sohientai"]);
            Assert.True(gcs.KiemTraTrungGiayBaoTu("BN3", "BA3", "000002", "T1"));
            Assert.False(gcs.KiemTraTrungGiayBaoTu("BN3", "BA3", "000004", "T1"));
            Assert.True(gcs.KiemTraSuDungQuyenTV("T1"));
            Assert.True(gcs.KiemTraSoTrongQuyenTV("000020", "T1"));
            Assert.False(gcs.KiemTraSoTrongQuyenTV("000021", "T1"));
            // Unlike birth books, the next number 000003 follows the highest used number 000002,
            // not sohientai, which was set to 000004.
            Assert.Equal("000003", gcs.getMaxSoTV("T1"));
            Assert.Equal("000001", gcs.getMaxSoTV("TX"));
        }
    }
}
