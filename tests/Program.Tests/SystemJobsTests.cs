/*
 * Tests for reading system parameters, checking table and column names, reading server time, and
 * writing and listing log and deleted-document rows. Each test first deletes the table rows it
 * reads, then seeds its own values with SQL. The log tests open transactions on ClsConnection.conn
 * and then commit or roll back, to show whether GhiNhatKy's writes follow the caller's
 * transaction.
 */
using System;
using System.Data;
using BusinessLogic;
using BusinessLogic.Classes;
using LibraryApp;
using Xunit;

namespace Program.Tests
{
    public class SystemJobsTests
    {
        [Fact]
        public void HeThong_GetSystem_returns_every_parameter_and_the_server_time()
        {
            Db.Exec("delete from current.system; insert into current.system values ('MABV', '79001'), ('SOTHANG', '6')");
            var heThong = new HeThong();

            var ts = heThong.GetSystem();

            // GetSystem returns one entry per system row, keyed by parameter name.
            Assert.Equal(2, ts.Count);
            Assert.Equal("79001", ts["MABV"]);
            Assert.Equal("6", ts["SOTHANG"]);
            Assert.InRange((DateTime)heThong.GetTimeSystem(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void GetThamSo_reads_a_parameter_by_name_and_gives_empty_for_an_unknown_one()
        {
            // The name is stored in mixed case and the value has spaces around it. The lookup
            // below uses lowercase and trims the value before parsing.
            Db.Exec("delete from current.system; insert into current.system values ('SoNgayLui', ' 30 ')");

            Assert.Equal(30, Int32.Parse(ClsThamSo.GetThamSo("songaylui").Trim()));
            // An unknown name comes back as an empty string.
            Assert.Equal("", ClsThamSo.GetThamSo("KHONGCO"));
        }

        [Fact]
        public void Systems_checks_tables_and_columns_of_the_live_database()
        {
            var systems = new Systems();

            Assert.True(systems.checkTableName("nhatky"));
            Assert.False(systems.checkTableName("khongco"));
            Assert.Equal("giatri", systems.checkColumName("system", "giatri")["column_name"]);
            // checkColumName returns a collection, and it is empty for an unknown column.
            Assert.Empty(systems.checkColumName("system", "khongco"));
            Assert.True(systems.checkColunm("tents", "system", ClsConnection.DataBase));
            // checkColunm takes a column, a table and a database name. It returns false when the
            // database name is not ClsConnection.DataBase.
            Assert.False(systems.checkColunm("tents", "system", "khac"));
            // The server time is compared with the database's localtimestamp rather than the local
            // clock.
            var now = (DateTime)Db.Scalar("select localtimestamp");
            Assert.InRange((DateTime)systems.getDateTimeSystem(), now.AddMinutes(-1), now.AddMinutes(1));
        }

        [Fact]
        public void NhatKy_lists_the_treatment_log_rows_of_the_days_asked()
        {
            Db.Exec("delete from current.nhatky");
            var trans = ClsConnection.conn.BeginTransaction();
            ClsOtherMethods.GhiNhatKy("bs01", "may1", "Xóa phiếu", "CT01", "10", "xóa CT01", trans);
            ClsOtherMethods.GhiNhatKy("bs02", "may2", "Sửa phiếu", "CT02", "Pharmacy", "ngoài module", trans);
            trans.Commit();
            // This call has no transaction and passes "" as its last argument. Its row is listed
            // below.
            ClsOtherMethods.GhiNhatKy("bs03", "may3", "Phục hồi", "", "MIRORIA.Hospital Treatment", "không giao dịch", "");
            int today = Int32.Parse(DateTime.Now.ToString("yyyyMMdd"));

            // The range is today's yyyyMMdd integer plus or minus one.
            DataTable dt = new NhatKy("12", "12", "2026", "bs01", "may1").GetNhatKy(today - 1, today + 1);

            // Two of the three rows written are listed. The row whose fifth argument is "Pharmacy"
            // is not among them.
            Assert.Equal(2, dt.Rows.Count);
            Assert.Contains(dt.Select(), r => (string)r["taikhoan"] == "bs01" && (string)r["chungtu"] == "CT01");
            Assert.Contains(dt.Select(), r => (string)r["taikhoan"] == "bs03");
            Assert.Equal(0, new NhatKy("12", "12", "2026", "", "").GetNhatKy(20000101, 20000102).Rows.Count);
        }

        [Fact]
        public void GhiNhatKy_is_undone_with_the_callers_transaction()
        {
            Db.Exec("delete from current.nhatky");
            var trans = ClsConnection.conn.BeginTransaction();
            ClsOtherMethods.GhiNhatKy("bs01", "may1", "Xóa phiếu", "CT01", "10", "xóa CT01", trans);
            // After the rollback the table is empty, which shows GhiNhatKy wrote inside the
            // caller's transaction.
            trans.Rollback();

            Assert.Equal(0L, Db.Scalar("select count(*) from current.nhatky"));
        }

        [Fact]
        public void NhatKy_lists_deleted_documents_by_department_and_their_lines()
        {
            // HD1 and HD2 have their last column set to 1 and HD3 has 0. Of HD1's two lines, the
            // first is marked deleted with a time and account, and the second is not.
            Db.Exec("delete from current.chungtu; delete from current.pshdxn; delete from current.dmbenhnhan; delete from current.dmthuoc;"
                + "insert into current.dmbenhnhan values ('BN1', 'Nguyễn Văn', 'An');"
                + "insert into current.dmthuoc values ('T1', 'Paracetamol', 'viên');"
                + "insert into current.chungtu values ('HD1', 'BA1', 'BN1', 'K01', 'xbb', '2026-12-05', 1),"
                + " ('HD2', 'BA1', 'BN1', 'K02', 'nkt', '2026-12-06', 1), ('HD3', 'BA1', 'BN1', 'K01', 'xbb', '2026-12-06', 0);"
                + "insert into current.pshdxn values ('HD1', 'BA1', 'BN1', 'xbb', 1, 'T1', 100, 120, '2027', '', 2, 240, 1, '2026-12-05 10:00', 'bs01'),"
                + " ('HD1', 'BA1', 'BN1', 'xbb', 2, 'T1', 100, 120, '2027', '', 5, 600, 0, null, null)");
            var nhatKy = new NhatKy("12", "12", "2026", "bs01", "may1");

            DataTable all = nhatKy.GetCTNhatKy("", 20261201, 20261231);
            DataTable k01 = nhatKy.GetCTNhatKy("K01", 20261201, 20261231);
            DataTable deleted = nhatKy.GetChungTuDetailNhatKy("HD1", "BN1", "BA1", 1);
            DataTable kept = nhatKy.GetChungTuDetailNhatKy("HD1", "BN1", "BA1", 0);

            // Only HD1 and HD2 are listed, and HD3 is left out. Filtering by K01 keeps HD1 alone.
            Assert.Equal(2, all.Rows.Count);
            Assert.Single(k01.Rows);
            Assert.Equal("Xuất khám bệnh", k01.Rows[0]["tenloai"]);
            Assert.Equal("Nguyễn Văn An", k01.Rows[0]["hotenbn"]);
            Assert.Single(deleted.Rows);
            Assert.Equal(240m, deleted.Rows[0]["thanhtien"]);
            Assert.Equal("Paracetamol", deleted.Rows[0]["tenhh"]);
            // The deletion column combines the yyyy.MM.dd HH:mm:ss time with the account that
            // deleted the line.
            Assert.StartsWith("2026.12.05 10:00:00 tài khoản xóa: bs01", (string)deleted.Rows[0]["ngayxoa"]);
            // Flag 0 returns the line that was not deleted, with soluong 5.
            Assert.Equal(5m, kept.Rows[0]["soluong"]);
        }
    }
}
