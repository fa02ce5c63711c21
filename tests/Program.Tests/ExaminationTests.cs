using System;
using System.Data;
using System.Windows.Forms;
using BusinessLogic.Classes;
using HoiChan = DataAccess.Entity.HoiChan;
using Xunit;

namespace Program.Tests
{
    public class ExaminationTests
    {
        static readonly DateTime Ngay1 = new DateTime(2026, 12, 3, 8, 0, 0), Ngay2 = new DateTime(2026, 12, 4, 9, 30, 0);

        static KhamBenh NewKhamBenh() => new KhamBenh("12", "2026", "12", "2026", "K01", "P01", "bs01", "may1", 0);

        static bool DienBien(KhamBenh kb, bool them, string id, DateTime ngay, string dienBien, string nhomMau = "A")
        {
            return kb.ChinhDienBien(them, "BN1", "BA1", "KB1", "HS1", "NV1", ngay, 80, "120/80", 37.5m, 20, 165, 60,
                "J18", "Viêm phổi", "", "", dienBien, "K01", "P01", "G01", "01", id, "12", "12", "", "", "G01", "cấp 2", "", "", "", nhomMau);
        }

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

            Assert.True(DienBien(kb, true, "DB2", Ngay2, "Còn sốt"));
            Assert.True(DienBien(kb, true, "DB1", Ngay1, "Sốt cao"));
            Assert.True(DienBien(kb, false, "DB1", Ngay1, "Sốt 39 độ"));
            DataTable qt = kb.GetQtDieuTri("BN1", "BA1");

            Assert.Equal(2, qt.Rows.Count);
            Assert.Equal("DB1", qt.Rows[0]["iddienbien"]);
            Assert.Equal("Sốt 39 độ", qt.Rows[0]["dienbien"]);
            Assert.Equal("Lê Văn Cường", qt.Rows[0]["hoten"]);
            Assert.Equal("Điều trị tiếp", qt.Rows[0]["tenxt"]);
            Assert.Equal("Còn sốt", qt.Rows[1]["dienbien"]);
            Assert.Equal("A", Db.Scalar("select nhom_mau from current.dmbenhnhan where mabn = 'BN1'"));
            Assert.Equal(Ngay1, Db.Scalar("select ngaykcb from current.bnnoitru where maba = 'BA1'"));
            Assert.Equal(new DateTime(2026, 12, 1, 7, 0, 0), Db.Scalar("select ngayvao from current.bnnoitru where maba = 'BA1'"));
            Assert.Equal(1L, Db.Scalar("select count(*) from current.nhatky where tacvu = 'Chỉnh diễn biến'"));
            Assert.Empty(kb.GetQtDieuTri("BN1", "BA9").Rows);
        }

        [Fact]
        public void KhamBenh_writes_to_store_once_the_month_is_closed_and_undoes_a_failed_entry()
        {
            Patient();
            Db.Exec("insert into current.thangkt (thang, namkt, ketchuyen) values ('12', '2026', true)");
            var kb = NewKhamBenh();

            Assert.True(DienBien(kb, true, "DB1", Ngay1, "Sốt cao"));
            Db.Boxes = 0;
            Db.Answer(DialogResult.OK);
            Assert.False(DienBien(kb, true, "DB2", Ngay2, "Còn sốt", null));
            Assert.Equal(1, Db.Boxes);

            Assert.Equal(1L, Db.Scalar("select count(*) from store.qtdieutri"));
            Assert.Equal(0L, Db.Scalar("select count(*) from current.qtdieutri"));
            Assert.Equal("DB1", kb.GetQtDieuTri("BN1", "BA1").Rows[0]["iddienbien"]);
            Assert.Equal("DB1", Db.Scalar("select iddienbien from store.bnnoitru"));
        }

        [Fact]
        public void KhamBenh_asks_before_discharge_while_surgery_or_services_are_open()
        {
            Db.Exec("delete from current.chidinhcls; delete from current.dmcls;"
                + "insert into current.dmcls (macls, tencls, kho, maloaipt, thuchien) values ('PT1', 'Cắt ruột thừa', 'PT', 'L1', 0), ('XN1', 'Công thức máu', 'XN', '', 1);"
                + "insert into current.chidinhcls (mabn, maba, makb, macls, noitru, ngaykcb) values ('BN1', 'BA1', 'KB1', 'PT1', 1, '2026-12-03 08:00'), ('BN1', 'BA1', 'KB1', 'XN1', 1, '2026-12-03 08:00')");
            var kb = NewKhamBenh();
            Db.Boxes = 0;

            Db.Answer(DialogResult.Yes);
            Assert.True(kb.CheckPTTT_ChuaLP("BN1", "BA1", "KB1", 1));
            Db.Answer(DialogResult.No);
            Assert.False(kb.CheckPTTT_ChuaLP("BN1", "BA1", "KB1", 5));
            Db.Answer(DialogResult.OK);
            Assert.False(kb.CheckPTTT_ChuaLP("BN1", "BA1", "KB1", 2));
            Db.Answer(DialogResult.Yes);
            Assert.True(kb.CheckCLS_ChuaTH("BN1", "BA1", "KB1", 1));
            Db.Answer(DialogResult.No);
            Assert.False(kb.CheckCLS_ChuaTH("BN1", "BA1", "KB1", 1));
            Assert.Equal(5, Db.Boxes);

            Db.Exec("update current.chidinhcls set dath = 1");
            Assert.True(kb.CheckPTTT_ChuaLP("BN1", "BA1", "KB1", 2));
            Assert.True(kb.CheckCLS_ChuaTH("BN1", "BA1", "KB1", 2));
            Assert.Equal(5, Db.Boxes);
        }

        [Fact]
        public void KhamBenh_discharges_the_patient()
        {
            Patient();
            Db.Exec("delete from current.system; insert into current.system values ('cap', '2'), ('tuyenbv', '3');"
                + "update current.bnnoitru set mabvdk = '79001', mabvkb = '79002'");
            var kb = NewKhamBenh();
            Assert.False(kb.KiemTraRaVien("BN1", "BA1", "KB1"));

            kb.UpdateXuatVien("BN1", "BA1", "KB1", "Trần Thị Bình", Ngay2, "L01", "NV1", "1", "J18", "Viêm phổi", "", "", "1", 0, 0, 0, "", "", "1",
                "", "Tái khám", "05", "04/12/2026", "04/12/2026", 0, "K01", "Khỏi");

            Assert.True(kb.KiemTraRaVien("BN1", "BA1", "KB1"));
            Assert.False(kb.KiemTraRaVien("BN1", "BA1", "KB9"));
            Assert.Equal(1, Db.Scalar("select ravien from current.psdangky where maba = 'BA1'"));
            Assert.Equal(1, Db.Scalar("select tuyenxml from current.bnnoitru where maba = 'BA1'"));
            Assert.Equal(1L, Db.Scalar("select count(*) from current.nhatky where tacvu = 'Kết thúc điều trị'"));
        }

        [Fact]
        public void _KhamBenh_specialty_sheet_is_written_once_then_updated()
        {
            Patient();
            Db.Exec("delete from current.kbphukhoa; delete from current.kbtongquat;"
                + "insert into current.kbtongquat (mabn, maba, makb, manv, toanthan) values ('BN1', 'BA1', 'KB1', 'NV1', 'Tỉnh'), ('BN1', 'BA0', 'KB0', 'NV2', 'Mệt')");
            var kb = new _KhamBenh("12", "2026", "K01", "bs01", "may1");

            kb.Insert_KBPhuKhoa("BN1", "KB1", "BA1", "Bình thường", "", "", "", "", "", "", "", "Đóng", "", "", "", "NV1", Ngay1, "HS1");
            kb.Insert_KBPhuKhoa("BN1", "KB1", "BA1", "Bình thường", "", "", "", "", "", "", "", "Mở 2cm", "", "", "", "NV2", Ngay2, "HS1");
            var pk = kb.GetKBPhuKhoa("BN1", "BA1", "HS1");
            DataTable ls = kb.GetLichSuKBTongQuat("BN1", "BA1");

            Assert.Equal(1L, Db.Scalar("select count(*) from current.kbphukhoa"));
            Assert.Equal("Mở 2cm", pk["cotc"]);
            Assert.Equal("Phạm Dung", pk["tennv"]);
            Assert.Equal("Tỉnh", pk["toanthan"]);
            Assert.Equal(2, ls.Rows.Count);
            Assert.Equal(1, ls.Rows[0]["hientai"]);
            Assert.Equal("Phạm Dung", ls.Rows[1]["tennv"]);
            Assert.Empty(kb.GetKBPhuKhoa("BN1", "BA9", "HS1"));

            Db.Exec("delete from current.bntruyenmau; delete from current.dmloaitm; insert into current.dmloaitm (loaitm, tenloai) values (1, 'Hồng cầu')");
            var tm = new DataTable();
            foreach (var c in new[] { "loaitm", "solan", "phanung" })
                tm.Columns.Add(c, typeof(int));
            tm.Rows.Add(1, 2, 0);
            kb.Insert_BNTruyenMau("BN1", "KB1", "BA1", tm, "HS1");
            kb.Insert_BNTruyenMau("BN1", "KB1", "BA1", tm, "HS1");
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

            foreach (var mauda in new[] { 2, 1 })
                kb.Insert_KBTreSoSinh("BN1", "KB1", "BA1", "Lê Văn Cường", "BS", 0, 0, "", "", "", "Tỉnh", mauda, 3200 + mauda, 50, 34, 37, 40, "", 0, 140,
                    "", "", "", "", "", "", "", "", "NV1", Ngay1, "HS1");
            var kham = kb.GetKBTreSoSinh("BN1", "BA1", "HS1");
            Assert.Equal("Hồng", kham["maudadg"]);
            Assert.Equal(3201, kham["cannang"]);
            Assert.Equal(1L, Db.Scalar("select count(*) from current.kbtresosinh"));

            hb.Insert_HBTreSoSinh("BN1", "KB1", "BA1", "BA0", "BN0", "", 0, Ngay1, "Trong", 2, Ngay1, "Suy thai", 1, Ngay1, 8, 9, 10, 3200,
                "NV1", "Lê Văn Cường", "BS", "Bú mẹ", "NV1", Ngay1, "HS1");
            var hoi = hb.GetHBTreSoSinh("BN1", "BA1", "BN0", "BA0", "HS1");
            Assert.Equal("Khóc ngay", hoi["tinhtrangdg"]);
            Assert.Equal("Mổ lấy thai", hoi["cachdedg"]);
            Assert.Equal("Lê Văn Cường", hoi["tenbs"]);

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

            hb.Insert_HBTSBenh("BN1", "KB0", "BA0", "Ho", 3, "", "", 0, 0, 0, 1, 0, 0, "", "NV2", Ngay1.AddMonths(-6), "HS0", "", "", Ngay1, "", "");
            hb.Insert_HBTSBenh("BN1", "KB1", "BA1", "Sốt", 2, "Sốt 2 ngày", "", 1, 0, 0, 0, 0, 0, "", "NV1", Ngay1, "HS1", "", "", Ngay1, "", "");
            hb.Insert_HBTSBenh("BN1", "KB1", "BA1", "Sốt, ho", 3, "Sốt 3 ngày", "", 1, 0, 0, 0, 0, 0, "", "NV1", Ngay1, "HS1", "", "", Ngay1, "", "");
            var ts = hb.GetHBTSBenh("BN1", "BA1", "HS1");
            DataTable ls = hb.GetLichSuHoiBenh("BN1", "BA1");

            Assert.Equal("Sốt, ho", ts["lydovv"]);
            Assert.Equal(3m, ts["ngaybenh"]);
            Assert.Equal("Lê Văn Cường", ts["tennv"]);
            Assert.Equal(2, ls.Rows.Count);
            Assert.Equal("BA1", ls.Rows[0]["maba"]);
            Assert.Equal(1, ls.Rows[0]["hientai"]);
            Assert.Equal(0, ls.Rows[1]["hientai"]);
        }

        [Fact]
        public void HoiChan_inserts_a_consultation_and_updates_it_by_id()
        {
            Db.Exec("delete from current.hoichan");
            var hc = new HoiChanBussinessLogic();
            hc.hoichan = new HoiChan { Id = "HC1", Mabn = "BN1", Maba = "BA1", Makb = "KB1", Ngay = Ngay1, Ketluan = "Mổ", Noitru = 1, Mach = 80, Nhietdo = 37.5m };
            Assert.True(hc.Insert());
            hc.hoichan = new HoiChan { Id = "HC2", Mabn = "BN1", Maba = "BA1", Makb = "KB1", Ngay = Ngay2, Ketluan = "Theo dõi", Dusanh = new DateTime(2027, 3, 1) };
            Assert.True(hc.Insert());

            hc.hoichan.Ketluan = "Chuyển viện";
            Assert.True(hc.Update());

            Assert.Equal(2L, Db.Scalar("select count(*) from current.hoichan"));
            Assert.Equal("Mổ", Db.Scalar("select ketluan from current.hoichan where id = 'HC1'"));
            Assert.Equal("Chuyển viện", Db.Scalar("select ketluan from current.hoichan where id = 'HC2'"));
            Assert.Equal(new DateTime(2027, 3, 1), Db.Scalar("select dusanh from current.hoichan where id = 'HC2'"));
            hc.hoichan = new HoiChan { Id = "HC3", Mabn = null };
            Assert.ThrowsAny<Exception>(() => hc.Insert());
            Assert.Equal(2L, Db.Scalar("select count(*) from current.hoichan"));
        }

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
            Db.Exec("delete from current.dmnutrition; delete from current.chidinhcls; delete from current.chidinhnutrition; delete from current.dmcls; delete from current.dmdonvi;"
                + "insert into current.dmdonvi (madv, tendv) values ('K01', 'Nội');"
                + "insert into current.dmcls (macls, tencls, dvt, kho) values ('DD1', 'Cháo', 'suất', 'DV'), ('DD2', 'Cơm', 'suất', 'DV');"
                + "insert into current.chidinhcls (mabn, maba, makb, macls, madv, noitru, soluong, thangkt, namkt, ngaycd, ngaykcb) values"
                + " ('BN1', 'BA1', 'KB1', 'DD1', 'K01', 1, 2, '12', '2026', '2026-12-03 08:00', '2026-12-03 08:00');"
                + "insert into current.chidinhnutrition (id, manv, macls, madv, soluong, thangkt, namkt, ngaycd) values ('N1', 'NV1', 'DD2', 'K01', 1, '12', '2026', '2026-12-03 11:00')");
            var dd = new DinhDuong();

            Assert.True(dd.UpdateNuTrition(Nutrition(new object[] { "DD1", "Cháo", "suất", 0, 15000, 15000 }, new object[] { "DD2", "Cơm", "suất", 0, 25000, 25000 })));
            Db.Boxes = 0;
            Db.Answer(DialogResult.OK);
            Assert.False(dd.UpdateNuTrition(Nutrition(new object[] { "DD3", "Sữa", "hộp", "không số", 0, 0 })));
            Assert.Equal(1, Db.Boxes);
            Assert.Equal(2, dd.GetDmCLSChon().Rows.Count);

            DataTable cd = dd.GetChiDinhNuTrition("K01", "12", "2026");
            Assert.Equal(2, cd.Rows.Count);
            Assert.Contains(cd.Select(), r => (string)r["mabn"] == "NV1" && (int)r["tam"] == 0 && (string)r["ten"] == "Cường");
            dd.UpdateChiDinhNuTrition("12", "2026", "K01", "('BN1')", "('BA1', 'NV1')", "('DD1', 'DD2')",
                "('2026-12-03 08:00', '2026-12-03 11:00')", Ngay2, "TH01");

            DataTable soth = dd.GetSoTH("12", "2026", "00");
            Assert.Single(soth.Rows);
            Assert.Equal("Nội", soth.Rows[0]["tendv"]);
            Assert.Equal(2, dd.GetNuTritionChiTiet("12", "2026", "K01").Rows.Count);
            Assert.Equal(1L, Db.Scalar("select count(*) from current.chidinhcls where soth = 'TH01' and dath = 1"));
            Assert.Equal(1L, Db.Scalar("select count(*) from current.chidinhnutrition where soth = 'TH01' and dath = 1"));
        }

        [Fact]
        public void DinhDuong_reports_the_meals_served_by_days_and_by_quarter()
        {
            Patient();
            Db.Exec("delete from current.chidinhcls; delete from current.dmcls;"
                + "insert into current.dmcls (macls, tencls, dvt, kho) values ('DD1', 'Cháo', 'suất', 'DV'), ('XN1', 'Công thức máu', 'lần', 'XN');"
                + "insert into current.chidinhcls (mabn, maba, makb, macls, soluong, chiphint, dath, thangkt, namkt, ngaykcb) values"
                + " ('BN1', 'BA1', 'KB1', 'DD1', 2, 1, 1, '12', '2026', '2026-12-03 08:00'), ('BN1', 'BA1', 'KB1', 'DD1', 1, 1, 1, '11', '2026', '2026-11-20 08:00'),"
                + " ('BN1', 'BA1', 'KB1', 'DD1', 5, 1, 0, '12', '2026', '2026-12-04 08:00'), ('BN1', 'BA1', 'KB1', 'XN1', 1, 1, 1, '12', '2026', '2026-12-03 08:00')");
            var dd = new DinhDuong();

            Assert.Equal("Trần Thị Bình", ((DataRow)Assert.Single(dd.GetTongHopDD(20261201, 20261231, "K01").Rows))["hoten"]);
            Assert.Equal(2m, ((DataRow)Assert.Single(dd.GetTongHo(20261201, 20261231).Rows))["soluong"]);
            Assert.Equal(2, dd.GetTongHopQuyNam("('10', '11', '12')", "('2026')").Rows.Count);
            Assert.Equal(3m, ((DataRow)Assert.Single(dd.GetTongHoQuyNam("('10', '11', '12')", "('2026')").Rows))["soluong"]);
        }

        [Fact]
        public void Nutrion_NV_orders_staff_meals_checks_and_deletes_them()
        {
            Db.Exec("delete from current.chidinhnutrition; delete from current.dmcls; insert into current.dmcls (macls, tencls, dvt) values ('DV058', 'Suất ăn', 'suất'), ('DD2', 'Cơm', 'suất')");
            var nv = new Nutrion_NV();
            var ct = new DataTable();
            foreach (var c in new[] { "macls", "giabh", "giadan", "giadv", "thanhtien", "soluong" })
                ct.Columns.Add(c, c == "macls" ? typeof(string) : typeof(decimal));
            ct.Rows.Add("DV058", 0m, 20000m, 20000m, 40000m, 2m);
            ct.Rows.Add("DD2", 0m, 25000m, 25000m, 25000m, 1m);

            nv.Insert("N1", "NV1", "12", "2026", Ngay1, "K01", ct);
            Db.Exec("update current.chidinhnutrition set dath = 1 where macls = 'DV058'");

            Assert.Equal(2, nv.GetNutrition_DaCD("NV1").Rows.Count);
            Assert.Equal(1, nv.KiemTraTH("NV1", "DV058", Ngay1));
            Assert.Equal(0, nv.KiemTraTH("NV1", "DV058", Ngay2));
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

            pp.UpdatePPCham("BN1", "BA1", "KB1", "CS1", Ngay2, "Cấp II");

            Assert.Equal("Cấp II", pp.getPPCham("BN1", "BA1", "KB1", "CS1", Ngay2)["ppcham"]);
            Assert.Equal("I1", pp.getPPCham("BN1", "BA1", "KB1", "CS1", Ngay1)["idchidinh"]);
            Assert.Equal(DBNull.Value, pp.getPPCham("BN1", "BA1", "KB1", "CS1", Ngay1)["ppcham"]);
            Assert.Empty(pp.getPPCham("BN1", "BA1", "KB1", "CS1", Ngay1.AddSeconds(1)));
        }
    }
}
