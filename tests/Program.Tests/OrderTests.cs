/*
 * xUnit tests that run the order, surgery, ward-supply, drug-list and surgery-display classes
 * against database tables that the tests seed with SQL. Most tests start with Catalogue(), which
 * empties and refills the catalogue and order tables, so a test does not see rows left by an
 * earlier one. Order() builds a BusinessLogic.ChiDinhCLS for one fixed patient and stay, and
 * attaches a DataTable of order lines. The tests call the business classes, then check the results
 * either through the same classes' readers or through direct SQL counts and lookups.
 */
using System;
using System.Data;
using System.Linq;
using BusinessLogic.Classes;
using Xunit;

namespace Program.Tests
{
    public class OrderTests
    {
        /// <summary>
        /// Order() uses this timestamp for both its kcb and order dates, and the reads pass it
        /// back, so it has to match the timestamp literals written into the seed SQL.
        /// </summary>
        static readonly DateTime Ngay = new DateTime(2026, 1, 5, 9, 30, 0);

        /// <summary>
        /// Seeds three services whose dinhsuat values are 1, null and 0, so the insert test can
        /// check how each is copied. Also seeds the staff member BS1 that later name lookups use
        /// and room P1 that Order() assigns. Both the current and store chidinhcls tables are
        /// emptied here.
        /// </summary>
        static void Catalogue()
        {
            Db.Exec("delete from current.system; insert into current.system values ('nt.capnhat_ngaykq', '0');"
                + "delete from current.thangkt; insert into current.thangkt (thang, namkt, ketchuyen) values ('02', '2026', true);"
                + "delete from current.dmcls; insert into current.dmcls (macls, tencls, kho, dinhsuat, sudung) values"
                + " ('XN1', 'Công thức máu', 'XN', 1, 1), ('XN2', 'Đường huyết', 'XN', null, 1), ('PT1', 'Mổ ruột thừa', 'PT', 0, 1);"
                + "delete from current.dmnhanvien; insert into current.dmnhanvien (manv, holot, ten) values ('BS1', 'Trần', 'Bình');"
                + "delete from current.chidinhcls; delete from store.chidinhcls; delete from current.dmphong_cls; insert into current.dmphong_cls (maphong) values ('P1')");
        }

        /// <summary>
        /// Arguments are read in triples of macls, trangthai and soluong, one order line per
        /// triple. For example, Order("XN1", "1", 2m, "XN2", "1", 1m) builds two lines.
        /// </summary>
        static BusinessLogic.ChiDinhCLS Order(params object[] lines)
        {
            var bl = new BusinessLogic.ChiDinhCLS("01");
            var e = bl.chidinhcls;
            e.Mabn = "BN1"; e.Maba = "BA1"; e.Makb = "KB1"; e.Noitru = 1; e.Madv = "K01"; e.Manv = "BS1";
            e.Ngaykcb = Ngay; e.Ngaychidinh = Ngay; e.Thangkt = "01"; e.Namkt = "2026";
            var dt = new DataTable();
            foreach (var c in "madt maphong macls trangthai tenclsphu sophong".Split(' ')) dt.Columns.Add(c, typeof(string));
            foreach (var c in "thuphi dichvu miengiam tinhtrang".Split(' ')) dt.Columns.Add(c, typeof(bool));
            // These columns are typed object so that a test can put a non-numeric soluong such as
            // "hai" into a row and have it reach Insert.
            foreach (var c in "soluong dongia giabh chenhlech ptmiengiam thanhtien thanhtienmg giausd thanhtienusd tygia bhyt ktcao ldanh pttraituyen chiphint tile2 giabhdm stt_led sdnguonkhac".Split(' '))
                dt.Columns.Add(c, typeof(object));
            for (int i = 0; i < lines.Length; i += 3)
            {
                DataRow r = dt.NewRow();
                // Every cell gets a default for its type (false, "" or 0m) before the line's own
                // values are set, so no column is left DBNull.
                foreach (DataColumn c in dt.Columns) r[c] = c.DataType == typeof(bool) ? (object)false : c.DataType == typeof(string) ? (object)"" : 0m;
                // Room P1 matches the row in dmphong_cls that Catalogue seeds. The insert test
                // expects that row's stt to read 1 afterwards.
                r["madt"] = "BH"; r["maphong"] = "P1"; r["macls"] = lines[i]; r["trangthai"] = lines[i + 1]; r["soluong"] = lines[i + 2]; r["dongia"] = 50000m; r["stt_led"] = 1m;
                dt.Rows.Add(r);
            }
            e.Chidinh = dt;
            return bl;
        }

        [Fact]
        public void ChiDinhCLS_Insert_saves_the_new_lines_with_the_catalogue_dinhsuat_and_reads_them_back()
        {
            Catalogue();

            // The PT1 line is sent with trangthai "0". The read-back below returns only XN1 and
            // XN2.
            Assert.True(Order("XN1", "1", 2m, "XN2", "1", 1m, "PT1", "0", 1m).Insert());
            DataTable dt = new BusinessLogic.ChiDinhCLS("01").GetChiDinhCLS("BA1", Ngay);

            Assert.Equal(new[] { "XN1", "XN2" }, dt.Select("", "macls").Select(r => (string)r["macls"]));
            Assert.Equal("Công thức máu", dt.Select("macls = 'XN1'")[0]["tencls"]);
            Assert.Equal(1m, Db.Scalar("select dinhsuat from current.chidinhcls where macls = 'XN1'"));
            // XN2's catalogue dinhsuat is null, and the stored order line holds 0.
            Assert.Equal(0m, Db.Scalar("select dinhsuat from current.chidinhcls where macls = 'XN2'"));
            Assert.Equal(1m, Db.Scalar("select stt from current.dmphong_cls where maphong = 'P1'"));
        }

        [Fact]
        public void ChiDinhCLS_Insert_saves_nothing_when_one_line_is_wrong()
        {
            Catalogue();

            // The second line's soluong is the text "hai", so Insert throws while the first line
            // is valid.
            Assert.ThrowsAny<Exception>(() => Order("XN1", "1", 2m, "XN2", "1", "hai").Insert());

            // A count of zero shows the valid XN1 line was not kept either, so the lines are saved
            // together or not at all.
            Assert.Equal(0L, Db.Scalar("select count(*) from current.chidinhcls"));
        }

        [Fact]
        public void ChiDinhCLS_reads_a_closed_month_from_store()
        {
            Catalogue();
            // The same maba has XN1 only in store and XN2 only in current. That way each read
            // below shows which table it used.
            Db.Exec("insert into store.chidinhcls (mabn, maba, macls, ngaykcb, xoa, soluong) values ('BN1', 'BA1', 'XN1', '2026-01-05 09:30', 0, 3);"
                + "insert into current.chidinhcls (mabn, maba, macls, ngaykcb, xoa, soluong) values ('BN1', 'BA1', 'XN2', '2026-01-05 09:30', 0, 1)");

            // Catalogue's thangkt row marks month 02 with ketchuyen true. A reader built with "02"
            // returns only the store row, and one built with "01" returns only the current row.
            Assert.Equal("XN1", new BusinessLogic.ChiDinhCLS("02").GetChiDinhCLS("BA1", Ngay).Rows.Cast<DataRow>().Single()["macls"]);
            Assert.Equal("XN2", new BusinessLogic.ChiDinhCLS("01").GetChiDinhCLS("BA1", Ngay).Rows.Cast<DataRow>().Single()["macls"]);
        }

        [Fact]
        public void CLs_TMO_sums_the_ward_supplies_of_each_service_for_the_department_and_days()
        {
            Catalogue();
            // HD1 belongs to K01 and HD2 to K02, and their kyhieu differ only in case. Line T2
            // with soluong 9 has xoa 1.
            Db.Exec("delete from current.chungtu; delete from current.pshdxn; delete from current.dmbenhnhan; delete from current.dmthuoc;"
                + "insert into current.dmbenhnhan values ('BN1', 'Nguyễn Văn', 'An'); insert into current.dmthuoc values ('T1', 'Bông', 'gói'), ('T2', 'Gạc', 'miếng');"
                + "insert into current.chungtu (sohd, makh, mabn, madv, ngayhd, xoa, kyhieu, macls, noitru, thangkt, namkt) values"
                + " ('HD1', 'BA1', 'BN1', 'K01', '2026-01-05', 0, 'tmo', 'PT1', 1, '01', '2026'), ('HD2', 'BA1', 'BN1', 'K02', '2026-01-05', 0, 'TMO', 'PT1', 1, '01', '2026');"
                + "insert into current.pshdxn (sohd, mahh, giaban, soluong, thanhtien, xoa, noitru) values"
                + " ('HD1', 'T1', 100, 2, 200, 0, 1), ('HD1', 'T1', 100, 3, 300, 0, 1), ('HD1', 'T2', 50, 1, 50, 0, 1), ('HD1', 'T2', 50, 9, 450, 1, 1), ('HD2', 'T1', 100, 7, 700, 0, 1)");

            // The date range is passed as yyyyMMdd integers.
            DataTable dt = new CLs_TMO().GetCLS_TMO(20260101, 20260131, "K01", "01", "2026");

            Assert.Equal(2, dt.Rows.Count);
            // T1 sums the two live HD1 lines: 2 + 3 = 5, and 200 + 300 = 500. HD2's 7 is left out
            // because HD2 belongs to K02.
            Assert.Equal(5m, dt.Select("mahh = 'T1'")[0]["soluong"]);
            Assert.Equal(500m, dt.Select("mahh = 'T1'")[0]["thanhtien"]);
            // T2 counts only the live line with soluong 1. The line with soluong 9 has xoa 1 and
            // is not added.
            Assert.Equal(1m, dt.Select("mahh = 'T2'")[0]["soluong"]);
            Assert.Equal("[BA1] Nguyễn Văn An", dt.Rows[0]["hoten"]);
            // Names come back formatted as "[code] name": maba with holot and ten, and macls with
            // its catalogue tencls.
            Assert.Equal("[PT1] Mổ ruột thừa", dt.Rows[0]["tencls"]);
            // Nothing is returned for a range that holds none of the document dates.
            Assert.Empty(new CLs_TMO().GetCLS_TMO(20260201, 20260228, "K01", "01", "2026").Rows);
        }

        [Fact]
        public void HDXN_lists_the_drugs_of_a_stay_and_checks_a_document_state()
        {
            Catalogue();
            // The second T2 line has xoa 1, which leaves two listed lines. The document is seeded
            // with dain 1 and dathu 0.
            Db.Exec("delete from current.chungtu; delete from current.pshdxn; delete from current.dmthuoc; delete from current.bnnoitru;"
                + "insert into current.dmthuoc values ('T1', 'Paracetamol', 'viên'), ('T2', 'Vitamin C', 'viên');"
                + "insert into current.bnnoitru (mabn, maba, maicd, kqcdoan) values ('BN1', 'BA1', 'K35', 'Viêm ruột thừa');"
                + "insert into current.chungtu (sohd, makh, mabn, ngayhd, ngaylap, xoa, manv, noitru, dain, dathu) values"
                + " ('HD1', 'BA1', 'BN1', '2026-01-05', '2026-01-05 08:00', 0, 'BS1', 1, 1, 0);"
                + "insert into current.pshdxn (sohd, makh, mabn, ngayhd, mahh, soluong, xoa) values"
                + " ('HD1', 'BA1', 'BN1', '2026-01-05', 'T1', 2, 0), ('HD1', 'BA1', 'BN1', '2026-01-05', 'T2', 4, 0), ('HD1', 'BA1', 'BN1', '2026-01-05', 'T2', 6, 1)");
            var hdxn = new HDXN();

            DataTable dt = hdxn.GetLSThuoc("BN1", "BA1", 1);

            Assert.Equal(2, dt.Rows.Count);
            // The staff name comes from dmnhanvien, which Catalogue seeds. The bracketed diagnosis
            // comes from the bnnoitru row.
            Assert.Equal("Trần Bình (Chẩn đoán: [K35] Viêm ruột thừa)", dt.Rows[0]["bacsi"]);
            Assert.Equal("05/01/2026", dt.Rows[0]["ngayhd"]);
            Assert.True(hdxn.KiemTraChungTuDaIn("HD1", Ngay, "BN1", "BA1", 1));
            // The same document checked with the following day gives false.
            Assert.False(hdxn.KiemTraChungTuDaIn("HD1", Ngay.AddDays(1), "BN1", "BA1", 1));
            Assert.True(hdxn.KiemTraChungTuDaThu("HD1", Ngay, "BN1", "BA1", 1, 0));
            // With dathu 0 seeded, the check is true when the last argument is 0 and false when it
            // is 1.
            Assert.False(hdxn.KiemTraChungTuDaThu("HD1", Ngay, "BN1", "BA1", 1, 1));
        }

        [Fact]
        public void BLShowPT_lists_the_shown_surgeries_of_a_department()
        {
            // This test does not call Catalogue. It reseeds dmnhanvien itself, with loai '1' for
            // BS1.
            Db.Exec("delete from current.dsphauthuat; delete from current.bnnoitru; delete from current.dmbenhnhan; delete from current.dmnhanvien;"
                + "insert into current.dmbenhnhan (mabn, holot, ten) values ('BN1', 'Nguyễn Văn', 'An'), ('BN2', 'Lê Thị', 'Hoa');"
                + "insert into current.dmnhanvien (manv, holot, ten, loai) values ('BS1', 'Trần', 'Bình', '1');"
                + "insert into current.bnnoitru (mabn, maba, madv, namvien, ravien, kqcdoan) values ('BN1', 'BA1', 'K01', 1, 0, 'Viêm ruột thừa'), ('BN2', 'BA2', 'K01', 1, 0, 'Sỏi mật')");
            var bl = new BLShowPT();

            bl.InsertPhauThuat("BN1", "BA1", "BS1", "Viêm ruột thừa", Ngay, DBNull.Value, "Ổn", "", 1, 1, "K01");
            // This call differs from the first in its seventh argument ("" rather than "Ổn") and
            // its ninth (0 rather than 1). Only BN1's surgery is listed below.
            bl.InsertPhauThuat("BN2", "BA2", "BS1", "Sỏi mật", Ngay.AddHours(1), DBNull.Value, "", "", 0, 1, "K01");
            DataTable dt = bl.GetShowPT_DS("", "K01");

            Assert.Equal("Nguyễn Văn An", dt.Rows.Cast<DataRow>().Single()["hoten"]);
            // The surgeon shows as "BS. " followed by the ten field alone, without holot.
            Assert.Equal("BS. Bình", dt.Rows[0]["ptvien"]);
            Assert.True(bl.KiemTra_PhauThuat("BN2", "BA2", 1));
            Assert.False(bl.KiemTra_PhauThuat("BN2", "BA2", 2));
        }

        [Fact]
        public void PhauThuat_records_a_surgery_with_its_team_marks_the_order_and_deletes_them()
        {
            Catalogue();
            // Seeds an open PT1 order for the same patient, stay and kb that the PhauThuat
            // instance is built with.
            Db.Exec("delete from current.phauthuat; delete from current.ekippt;"
                + "insert into current.chidinhcls (mabn, maba, makb, macls, ngaykcb, xoa, toacon) values ('BN1', 'BA1', 'KB1', 'PT1', '2026-01-05 09:30', 0, 0)");
            var pt = new PhauThuat("01", "K01", "BN1", "BA1", "KB1", "bs01", "may1", "HS1");
            var ekip = new DataTable();
            foreach (var c in "mabn maba makb id manv loai maloai thangkt namkt".Split(' ')) ekip.Columns.Add(c);
            // phauthuat is typed object so a test can store the text "một" in it.
            ekip.Columns.Add("phauthuat", typeof(object)); ekip.Columns.Add("noitru", typeof(int));
            ekip.Rows.Add("BN1", "BA1", "KB1", "EK1", "BS1", "CHINH", "1", "01", "2026", 1, 1);
            ekip.Rows.Add("BN1", "BA1", "KB1", "EK1", "BS2", "PHU", "1", "01", "2026", 1, 1);
            // Every call passes the same surgery arguments, and only the team table changes.
            Action<DataTable> insert = dtEK => pt.Insert("BN1", "BA1", "KB1", "PT1", "1", "", Ngay, Ngay.AddHours(2), "K35", "Viêm ruột thừa", "", "", "", "",
                1, "", "BS1", "BS2", "", "", "", "", DBNull.Value, DBNull.Value, "", "", "EK1", "", "", Ngay, "", "", "", "", "", "O", "+", dtEK, "", "01", "2026", "");

            ekip.Rows[1]["phauthuat"] = "một";
            Assert.ThrowsAny<Exception>(() => insert(ekip));
            // The failed insert leaves no surgery row, so the surgery and its team are saved
            // together or not at all.
            Assert.Equal(0L, Db.Scalar("select count(*) from current.phauthuat"));
            ekip.Rows[1]["phauthuat"] = 1;
            insert(ekip);

            Assert.Equal("Mổ ruột thừa", pt.GetPhauThuatBN("EK1", "BN1", "BA1", "PT1")["tencls"]);
            Assert.Equal(new[] { "BS1", "BS2" }, pt.GetEkip("EK1").Rows.Cast<DataRow>().Select(r => (string)r["manv"]));
            // After the insert the PT1 order reports dath 1. After the delete below it reports 0
            // again.
            Assert.Equal(1, pt.GetChiDinhPhauThuat("0", 1).Rows[0]["dath"]);
            pt.Delete("BN1", "BA1", "KB1", "EK1", "PT1", Ngay);
            Assert.Empty(pt.GetPhauThuat().Rows);
            Assert.Empty(pt.GetEkip("EK1").Rows);
            Assert.Equal(0, pt.GetChiDinhPhauThuat("0", 1).Rows[0]["dath"]);
            // This order lies only in store and only for BA2/KB2. It is returned by an instance
            // built with "02" and those keys.
            Db.Exec("insert into store.chidinhcls (mabn, maba, makb, macls, ngaykcb, xoa, toacon) values ('BN1', 'BA2', 'KB2', 'PT1', '2026-02-05 09:30', 0, 0)");
            Assert.Single(new PhauThuat("02", "K01", "BN1", "BA2", "KB2", "bs01", "may1", "HS1").GetChiDinhPhauThuat("0", 1).Rows);
        }
    }
}
