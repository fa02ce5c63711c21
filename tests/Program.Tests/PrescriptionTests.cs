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
        static readonly DateTime Ngay = new DateTime(2026, 12, 5);

        // Two lots of T1 in store KC1 (3 left at 120, 10 at 130), one lot of T2 (nothing left)
        static void Stock()
        {
            Db.Exec("delete from current.chungtu; delete from current.pshdxn; delete from current.pstonkho; delete from current.tkdatatemp;"
                + "delete from current.capsoct; delete from current.dmthuoc; delete from current.system; delete from current.thangkt;"
                + "insert into current.dmthuoc (mahh, tenhh, dvt) values ('T1', 'Paracetamol', 'viên'), ('T2', 'Vitamin C', 'viên');"
                + "insert into current.pstonkho (khocp, mahh, giavat, giaxuat, handung, solo, thangkt, namkt, tondau, toncuoi, uutien) values"
                + " ('KC1', 'T1', 100, 120, '01/2027', 'L1', '12', '2026', 3, 3, '1'), ('KC1', 'T1', 100, 130, '06/2027', 'L2', '12', '2026', 10, 10, '1'),"
                + " ('KC1', 'T2', 50, 60, '', 'L3', '12', '2026', 0, 0, '1')");
        }

        static decimal TamXuat(string solo) => (decimal)Db.Scalar("select tamxuat from current.pstonkho where solo = '" + solo + "'");

        [Fact]
        public void ToaThuoc_numbers_a_prescription_takes_its_lines_from_the_stock_lots_and_saves_it()
        {
            Stock();
            var toa = new ToaThuoc("12", "2026", "K01", "", "bs01", "MAY1", "KC1", "KCC", "K01");

            string so = toa.GenerateSoHD().ToString();
            DataTable ct = toa.GetChungTuDetail("", "BN1", "BA1", 1, 0, "");
            toa.AddHangHoa(false, "", Ngay, so, "BA1", "", 0, "T1", 5, 1, 0, 1, 0, "uống sau ăn",
                toa.GetCacLoHangHoa("12", "2026", "T1", "KC1"), ct, "KC1", 1, false);

            Assert.Equal("1", so);
            Assert.Equal(new[] { 3m, 2m }, ct.Select().Select(r => Convert.ToDecimal(r["soluong"])));
            Assert.Equal(new[] { 360m, 260m }, ct.Select().Select(r => Convert.ToDecimal(r["thanhtien"])));
            Assert.Equal(3m, TamXuat("L1"));
            Assert.Equal(2m, TamXuat("L2"));
            Assert.Equal(8d, toa.GetHangHoaTonCuoi("12", "2026", "T1", "KC1"));

            toa.Insert(so, 0, "", so, Ngay, Ngay, "BN1", "BA1", "BH", "", "bs01", 1, "J00", "Viêm mũi họng", "", "", 620m, 0m, 5, "", "", 0,
                ct, "KC1", "KCC", "", Ngay, "", Ngay, 0, 0, 0, "", 0m, "", "", "", "", 0, 0, 0, 0, 0, 0, "", "", "", 0, "", 0, false, "", "");

            Assert.Equal("2", toa.GenerateSoHD().ToString());
            Assert.Equal(0L, Db.Scalar("select count(*) from current.tkdatatemp"));
            DataTable ds = toa.GetDsChungTu("BN1", "BA1", 1, 0, "");
            Assert.Single(ds.Rows);
            Assert.Equal(620m, ds.Rows[0]["thanhtien"]);
            DataTable detail = toa.GetChungTuDetail(so, "BN1", "BA1", 1);
            Assert.Equal(5m, detail.Select().Sum(r => (decimal)r["soluong"]));
            Assert.Equal("Paracetamol", detail.Rows[0]["tenhh"]);
        }
    }
}
