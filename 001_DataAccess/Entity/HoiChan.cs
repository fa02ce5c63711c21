/*
 * Carries the fields of one consultation as auto-properties, from patient keys and diagnoses to
 * obstetric and clinical findings. The constructor gives every string property an empty value, so
 * no string starts null. It sets the two object-typed dates to DBNull. The int, decimal and
 * DateTime properties keep their type defaults until assigned.
 */
using System;

namespace DataAccess.Entity
{
    /// <summary>
    /// Một lần hội chẩn (bảng hoichan), ghi bởi HoiChanAdapter.
    /// </summary>
    public class HoiChan : IEntity
    {
        public HoiChan()
        {
            this.Id = "";
            this.Mabn = "";
            this.Maba = "";
            this.Makb = "";
            this.Buong = "";
            this.Giuong = "";
            this.Mact = "";
            this.Matk = "";
            this.Dienbien = "";
            this.Ketluan = "";
            this.Huongdt = "";
            this.Ghichu = "";
            this.Thangkt = "";
            this.Namkt = "";
            this.Madv = "";
            this.Taikhoan = "";
            this.Tenmay = "";
            this.Maicd = "";
            this.Kqcdoan = "";
            this.Maicdp = "";
            this.Kqcdoanp = "";
            this.Hoptai = "";
            this.Ychoichan = "";
            this.Tiensu = "";
            this.Tinhtrang = "";
            this.Chandoantd = "";
            this.Nguyennhan = "";
            this.Chamsoc = "";
            this.Mabs = "";
            this.Tdhoichan = "";
            this.Huongdt2 = "";
            this.Para = "";
            this.Sanphu = "";
            this.Huyetap = "";
            this.Cotucungtxt = "";
            this.Tim = "";
            this.Phoi = "";
            this.Bung = "";
            this.Niem = "";
            this.Amdao = "";
            this.Thantucung = "";
            this.Phanphutrai = "";
            this.Phanphuphai = "";
            this.Tuicung = "";
            this.Sieuam = "";
            this.Clskhac = "";
            // ngày (kiểu Date): DBNull.Value khi chưa có
            this.Dusanh = DBNull.Value;
            this.Kinhchot = DBNull.Value;
        }

        public string Id { get; set; }
        public string Mabn { get; set; }
        public string Maba { get; set; }
        public string Makb { get; set; }
        /// <summary>
        /// Not set by the constructor, so it stays DateTime.MinValue until assigned.
        /// </summary>
        public DateTime Ngay { get; set; }
        public string Buong { get; set; }
        public string Giuong { get; set; }
        public string Mact { get; set; }
        public string Matk { get; set; }
        public string Dienbien { get; set; }
        public string Ketluan { get; set; }
        public string Huongdt { get; set; }
        public string Ghichu { get; set; }
        public string Thangkt { get; set; }
        public string Namkt { get; set; }
        /// <summary>
        /// Noitru, Loaihc and Xoa stay 0 unless assigned.
        /// </summary>
        public int Noitru { get; set; }
        public string Madv { get; set; }
        public string Taikhoan { get; set; }
        public string Tenmay { get; set; }
        public string Maicd { get; set; }
        public string Kqcdoan { get; set; }
        public string Maicdp { get; set; }
        public string Kqcdoanp { get; set; }
        public string Hoptai { get; set; }
        public string Ychoichan { get; set; }
        public string Tiensu { get; set; }
        public string Tinhtrang { get; set; }
        public string Chandoantd { get; set; }
        public string Nguyennhan { get; set; }
        public string Chamsoc { get; set; }
        public string Mabs { get; set; }
        public string Tdhoichan { get; set; }
        public string Huongdt2 { get; set; }
        public int Loaihc { get; set; }
        public int Xoa { get; set; }
        public string Para { get; set; }
        /// <summary>
        /// Typed object so it can hold either a date or DBNull.Value; code reading it must handle
        /// both.
        /// </summary>
        public object Dusanh { get; set; }
        public string Sanphu { get; set; }
        public string Huyetap { get; set; }
        /// <summary>
        /// Mach and the decimal measurements below default to 0 when not assigned.
        /// </summary>
        public int Mach { get; set; }
        public decimal Nhietdo { get; set; }
        public decimal Nhiptho { get; set; }
        public decimal Vongbung { get; set; }
        public decimal Becaotc { get; set; }
        public decimal Timthai { get; set; }
        public decimal Cotucung { get; set; }
        public string Cotucungtxt { get; set; }
        /// <summary>
        /// Same object typing as Dusanh: a date or DBNull.Value.
        /// </summary>
        public object Kinhchot { get; set; }
        public string Tim { get; set; }
        public string Phoi { get; set; }
        public string Bung { get; set; }
        public string Niem { get; set; }
        public string Amdao { get; set; }
        public string Thantucung { get; set; }
        public string Phanphutrai { get; set; }
        public string Phanphuphai { get; set; }
        public string Tuicung { get; set; }
        public string Sieuam { get; set; }
        public string Clskhac { get; set; }
    }
}
