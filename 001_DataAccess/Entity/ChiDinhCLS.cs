/*
 * Gathers the fields of one record as strings, decimals and nullable dates, plus a Hashtable, a
 * DataTable and a DataRow that travel with it. Value properties send every assignment through the
 * same test, which raises the sticky isChanged flag when the new value differs from the stored
 * one. The three object properties are plain get/set pairs outside that tracking. String getters
 * trim trailing whitespace and map null to empty, while decimal and date getters return the stored
 * value as is. Nothing in the class computes one field from another, so amounts and dates hold
 * exactly what callers assign.
 */
using System;
using System.Data;
using System.Collections;

namespace DataAccess.Entity
{
    public class ChiDinhCLS : IEntity
    {
        /// <summary>
        /// Both constructors leave this false, so only a setter that stores a different value can
        /// raise it.
        /// </summary>
        private bool isChanged;		// true- nếu entity thay đổi

        private string mabn;
        private string makb;
        private string maba;
        private decimal noitru;
        private string madt;
        private string madv;
        private string madv_dichvu;
        private string maphong;
        private DateTime? ngaykcb;
        private DateTime? ngaychidinh;
        private string manv;
        private string soct;
        private string soctvp;
        private string macls;
        private string makl;
        private string ketluan;
        private decimal soluong;
        private decimal tile;
        private decimal dongia;
        private decimal giabh;
        private decimal giabhdm;
        private decimal chenhlech;
        private decimal miengiam;
        private decimal ptmiengiam;
        private decimal thanhtien;
        private decimal thanhtienmg;
        private decimal dath;
        private decimal dain;
        private decimal dathu;
        private string taikhoan;
        private string tenmay;
        private decimal xoa;
        private DateTime? ngayxoa;
        private string thangkt;
        private string namkt;
        private string maicd;
        private string maicdp;
        private string kqcdoan;
        private string mathe;
        private string iddienbien;
        private string idchidinh;
        /// <summary>
        /// Neither constructor sets these three, so Khambenh, Chidinh and Cls read back null until
        /// a caller assigns them.
        /// </summary>
        private Hashtable khambenh;
        private DataTable chidinh;
        private DataRow cls;
        private decimal travedieutri;
        /// <summary>
        /// buong and sogiuong are not set by either constructor. They stay null and read back as
        /// empty strings until their setters run.
        /// </summary>
        private string buong;
        private string sogiuong;
        private decimal toacon;
        private string macon;
        private decimal giausd;
        private decimal thanhtienusd;
        /// <summary>
        /// tygia is also untouched by both constructors, so it starts at decimal's default of 0.
        /// </summary>
        private decimal tygia;
        private decimal thuphi;
        private string tenclsphu;
        private decimal sdnguonkhac;
        private string mayhct;
        private string tenyhct;

        /// <summary>
        /// Gives empty strings, zeros and null dates to every value field except buong, sogiuong
        /// and tygia. isChanged stays false, so this blank state does not count as an edit.
        /// </summary>
        public ChiDinhCLS()
        {
            this.mabn = "";
            this.makb = "";
            this.maba = "";
            this.noitru = 0;
            this.madt = "";
            this.madv = "";
            this.madv_dichvu = "";
            this.maphong = "";
            // Dates start as null rather than a sentinel date, so callers can tell an unset date
            // from a real one with HasValue.
            this.ngaykcb = null;
            this.ngaychidinh = null;
            this.manv = "";
            this.soct = "";
            this.soctvp = "";
            this.macls = "";
            this.makl = "";
            this.ketluan = "";
            this.soluong = 0;
            this.tile = 0;
            this.dongia = 0;
            this.giabh = 0;
            this.giabhdm = 0;
            this.chenhlech = 0;
            this.miengiam = 0;
            this.ptmiengiam = 0;
            this.thanhtien = 0;
            this.thanhtienmg = 0;
            this.dath = 0;
            this.dain = 0;
            this.dathu = 0;
            this.taikhoan = "";
            this.tenmay = "";
            this.xoa = 0;
            this.ngayxoa = null;
            this.thangkt = "";
            this.namkt = "";
            this.maicd = "";
            this.maicdp = "";
            this.kqcdoan = "";
            this.mathe = "";
            this.iddienbien = "";
            this.idchidinh = "";
            this.travedieutri = 0;
            this.toacon = 0;
            this.macon = "";
            this.giausd = 0;
            this.thanhtienusd = 0;
            this.thuphi = 0;
            this.tenclsphu = "";
            this.mayhct = "";
            this.tenyhct = "";
        }

        /// <summary>
        /// Takes the three dates as non-nullable DateTime, so after this constructor Ngaykcb,
        /// Ngaychidinh and Ngayxoa all hold values. A date becomes null only through its setter.
        /// tile, giabhdm, mayhct and tenyhct come last in the parameter list, after tenclsphu,
        /// rather than in field order, so positional calls must follow this list exactly.
        /// </summary>
        public ChiDinhCLS(string mabn, string makb, string maba, decimal noitru, string madt, string madv, string madv_dichvu, string maphong,
            DateTime ngaykcb, DateTime ngaychidinh, string manv, string soct, string soctvp, string macls, string makl, string ketluan, decimal soluong,
            decimal dongia, decimal giabh, decimal chenhlech, decimal miengiam, decimal ptmiengiam, decimal thanhtien, decimal thanhtienmg, decimal dath,
            decimal dain, decimal dathu, string taikhoan, string tenmay, decimal xoa, DateTime ngayxoa, string thangkt, string namkt, string maicd, string maicdp, string kqcdoan,
            string mathe, string iddienbien, decimal travedieutri, decimal toacon, string macon, decimal giausd, decimal thanhtienusd, decimal thuphi, string idchidinh,string tenclsphu
            , decimal tile , decimal giabhdm , string mayhct, string tenyhct)
        {
            this.mabn = mabn;
            this.makb = makb;
            this.maba = maba;
            this.noitru = noitru;
            this.madt = madt;
            this.madv = madv;
            this.madv_dichvu = madv_dichvu;
            this.maphong = maphong;
            // The DateTime argument converts implicitly to DateTime?, so even default(DateTime) is
            // stored as a value, not as null.
            this.ngaykcb = ngaykcb;
            this.ngaychidinh = ngaychidinh;
            this.manv = manv;
            this.soct = soct;
            this.soctvp = soctvp;
            this.macls = macls;
            this.makl = makl;
            this.ketluan = ketluan;
            this.soluong = soluong;
            this.dongia = dongia;
            this.giabh = giabh;
            this.chenhlech = chenhlech;
            this.miengiam = miengiam;
            this.ptmiengiam = ptmiengiam;
            this.thanhtien = thanhtien;
            this.thanhtienmg = thanhtienmg;
            this.dath = dath;
            this.dain = dain;
            this.dathu = dathu;
            this.taikhoan = taikhoan;
            this.tenmay = tenmay;
            this.xoa = xoa;
            this.ngayxoa = ngayxoa;
            this.thangkt = thangkt;
            this.namkt = namkt;
            this.maicd = maicd;
            this.maicdp = maicdp;
            this.kqcdoan = kqcdoan;
            this.mathe = mathe;
            this.iddienbien = iddienbien;
            this.idchidinh = idchidinh;
            this.travedieutri = travedieutri;
            this.toacon = toacon;
            this.macon = macon;
            this.giausd = giausd;
            this.thanhtienusd = thanhtienusd;
            this.thuphi = thuphi;
            this.tenclsphu = tenclsphu;
            this.tile = tile;
            this.giabhdm = giabhdm;
            this.mayhct = mayhct;
            this.tenyhct = tenyhct;
        }

        /// <summary>
        /// Read-only. Setters can raise the flag, but the class has no member that clears it, so an
        /// object that has changed reports true from then on.
        /// </summary>
        public bool IsChanged
        {
            get { return this.isChanged; }
        }

        public string Mabn
        {
            // Null maps to String.Empty before trimming, so this getter cannot throw, and "BN01
            // " reads back as "BN01".
            get { return mabn == null ? String.Empty : this.mabn.TrimEnd(); }
            set
            {
                // string != is an ordinal, case-sensitive comparison of the raw fields, so
                // assigning "bn01" over "BN01", or "BN01" over "BN01  ", raises isChanged.
                this.isChanged = this.isChanged || this.mabn != value;
                this.mabn = value;
            }
        }

        public string Makb
        {
            get { return makb == null ? String.Empty : this.makb.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.makb != value;
                this.makb = value;
            }
        }

        public string Maba
        {
            get { return maba == null ? String.Empty : this.maba.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.maba != value;
                this.maba = value;
            }
        }

        /// <summary>
        /// Decimals compare by numeric value, not by scale. 1m and 1.0m count as equal, so
        /// assigning one over the other leaves isChanged false.
        /// </summary>
        public decimal Noitru
        {
            get { return noitru; }
            set
            {
                this.isChanged = this.isChanged || this.noitru != value;
                this.noitru = value;
            }
        }

        public string Madt
        {
            get { return madt == null ? String.Empty : this.madt.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.madt != value;
                this.madt = value;
            }
        }

        public string Madv
        {
            get { return madv == null ? String.Empty : this.madv.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.madv != value;
                this.madv = value;
            }
        }

        public string Madv_dichvu
        {
            get { return madv_dichvu == null ? String.Empty : this.madv_dichvu.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.madv_dichvu != value;
                this.madv_dichvu = value;
            }
        }

        public string Maphong
        {
            get { return maphong == null ? String.Empty : this.maphong.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.maphong != value;
                this.maphong = value;
            }
        }

        /// <summary>
        /// Returns the nullable value itself. On an object from the default constructor this is
        /// null, so callers must check HasValue before reading Value.
        /// </summary>
        public DateTime? Ngaykcb
        {
            get { return ngaykcb; }
            set
            {
                // Uses lifted DateTime? comparison. Null against a date is unequal, null against
                // null is equal, and two dates are equal when their ticks match. Assigning the
                // same instant again therefore leaves the flag alone.
                this.isChanged = this.isChanged || this.ngaykcb != value;
                this.ngaykcb = value;
            }
        }

        public DateTime? Ngaychidinh
        {
            get { return ngaychidinh; }
            set
            {
                this.isChanged = this.isChanged || this.ngaychidinh != value;
                this.ngaychidinh = value;
            }
        }

        public string Manv
        {
            get { return manv == null ? String.Empty : this.manv.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.manv != value;
                this.manv = value;
            }
        }

        public string Soct
        {
            get { return soct == null ? String.Empty : this.soct.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.soct != value;
                this.soct = value;
            }
        }

        public string Soctvp
        {
            get { return soctvp == null ? String.Empty : this.soctvp.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.soctvp != value;
                this.soctvp = value;
            }
        }

        public string Macls
        {
            get { return macls == null ? String.Empty : this.macls.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.macls != value;
                this.macls = value;
            }
        }

        public string Makl
        {
            get { return makl == null ? String.Empty : this.makl.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.makl != value;
                this.makl = value;
            }
        }

        public string Ketluan
        {
            get { return ketluan == null ? String.Empty : this.ketluan.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.ketluan != value;
                this.ketluan = value;
            }
        }

        /// <summary>
        /// Stored as given, with no check here for zero or negative quantities.
        /// </summary>
        public decimal Soluong
        {
            get { return soluong; }
            set
            {
                this.isChanged = this.isChanged || this.soluong != value;
                this.soluong = value;
            }
        }

        public decimal Tile
        {
            get { return tile; }
            set
            {
                this.isChanged = this.isChanged || this.tile != value;
                this.tile = value;
            }
        }

        public decimal Dongia
        {
            get { return dongia; }
            set
            {
                this.isChanged = this.isChanged || this.dongia != value;
                this.dongia = value;
            }
        }

        public decimal Giabhdm
        {
            get { return giabhdm; }
            set
            {
                this.isChanged = this.isChanged || this.giabhdm != value;
                this.giabhdm = value;
            }
        }

        public decimal Giabh
        {
            get { return giabh; }
            set
            {
                this.isChanged = this.isChanged || this.giabh != value;
                this.giabh = value;
            }
        }

        public decimal Chenhlech
        {
            get { return chenhlech; }
            set
            {
                this.isChanged = this.isChanged || this.chenhlech != value;
                this.chenhlech = value;
            }
        }

        /// <summary>
        /// Miengiam and Ptmiengiam are stored independently. Setting one neither recalculates nor
        /// clears the other.
        /// </summary>
        public decimal Miengiam
        {
            get { return miengiam; }
            set
            {
                this.isChanged = this.isChanged || this.miengiam != value;
                this.miengiam = value;
            }
        }

        public decimal Ptmiengiam
        {
            get { return ptmiengiam; }
            set
            {
                this.isChanged = this.isChanged || this.ptmiengiam != value;
                this.ptmiengiam = value;
            }
        }

        /// <summary>
        /// Holds whatever is assigned. The class does not recompute it from Soluong, Dongia or any
        /// other field, so any relation between these amounts is up to callers.
        /// </summary>
        public decimal Thanhtien
        {
            get { return thanhtien; }
            set
            {
                this.isChanged = this.isChanged || this.thanhtien != value;
                this.thanhtien = value;
            }
        }

        public decimal Thanhtienmg
        {
            get { return thanhtienmg; }
            set
            {
                this.isChanged = this.isChanged || this.thanhtienmg != value;
                this.thanhtienmg = value;
            }
        }

        public decimal Dath
        {
            get { return dath; }
            set
            {
                this.isChanged = this.isChanged || this.dath != value;
                this.dath = value;
            }
        }

        public decimal Dain
        {
            get { return dain; }
            set
            {
                this.isChanged = this.isChanged || this.dain != value;
                this.dain = value;
            }
        }

        public decimal Dathu
        {
            get { return dathu; }
            set
            {
                this.isChanged = this.isChanged || this.dathu != value;
                this.dathu = value;
            }
        }

        public string Taikhoan
        {
            get { return taikhoan == null ? String.Empty : this.taikhoan.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.taikhoan != value;
                this.taikhoan = value;
            }
        }

        public string Tenmay
        {
            get { return tenmay == null ? String.Empty : this.tenmay.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.tenmay != value;
                this.tenmay = value;
            }
        }

        /// <summary>
        /// Changing Xoa does not touch Ngayxoa. Each is set on its own and raises isChanged
        /// separately.
        /// </summary>
        public decimal Xoa
        {
            get { return xoa; }
            set
            {
                this.isChanged = this.isChanged || this.xoa != value;
                this.xoa = value;
            }
        }

        public DateTime? Ngayxoa
        {
            get { return ngayxoa; }
            set
            {
                this.isChanged = this.isChanged || this.ngayxoa != value;
                this.ngayxoa = value;
            }
        }

        public string Thangkt
        {
            get { return thangkt == null ? String.Empty : this.thangkt.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.thangkt != value;
                this.thangkt = value;
            }
        }

        public string Namkt
        {
            get { return namkt == null ? String.Empty : this.namkt.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.namkt != value;
                this.namkt = value;
            }
        }

        public string Maicd
        {
            get { return maicd == null ? String.Empty : this.maicd.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.maicd != value;
                this.maicd = value;
            }
        }

        public string Maicdp
        {
            get { return maicdp == null ? String.Empty : this.maicdp.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.maicdp != value;
                this.maicdp = value;
            }
        }

        public string Kqcdoan
        {
            get { return kqcdoan == null ? String.Empty : this.kqcdoan.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.kqcdoan != value;
                this.kqcdoan = value;
            }
        }

        public string Mathe
        {
            get { return mathe == null ? String.Empty : this.mathe.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.mathe != value;
                this.mathe = value;
            }
        }

        public string IDDienBien
        {
            get { return iddienbien == null ? String.Empty : this.iddienbien.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.iddienbien != value;
                this.iddienbien = value;
            }
        }

        public string IDchidinh
        {
            get { return idchidinh == null ? String.Empty : this.idchidinh.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.idchidinh != value;
                this.idchidinh = value;
            }
        }

        /// <summary>
        /// A plain pair with no change tracking. Assigning a new table, or editing the one held,
        /// does not affect IsChanged. The getter returns the same DataTable reference that was last
        /// assigned.
        /// </summary>
        public DataTable Chidinh
        {
            get { return chidinh; }
            set { chidinh = value; }
        }

        /// <summary>
        /// Like Chidinh, this is outside change tracking. It returns the DataRow reference last
        /// assigned, or null on a new object.
        /// </summary>
        public DataRow Cls
        {
            get { return cls; }
            set { cls = value; }
        }

        /// <summary>
        /// Also untracked. It is null on a new object, so callers must check it before indexing
        /// into it.
        /// </summary>
        public Hashtable Khambenh
        {
            get { return khambenh; }
            set { khambenh = value; }
        }
        public decimal Travedieutri
        {
            get { return travedieutri; }
            set
            {
                this.isChanged = this.isChanged || this.travedieutri != value;
                this.travedieutri = value;
            }
        }

        /// <summary>
        /// The first assignment of any non-null value here, even "", raises isChanged, because the
        /// field starts as null and null != "".
        /// </summary>
        public string Buong
        {
            get { return buong == null ? String.Empty : this.buong.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.buong != value;
                this.buong = value;
            }
        }

        public string Sogiuong
        {
            get { return sogiuong == null ? String.Empty : this.sogiuong.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.sogiuong != value;
                this.sogiuong = value;
            }
        }

        /// <summary>
        /// Toacon and Macon are separate fields. Setting one neither requires nor changes the
        /// other.
        /// </summary>
        public decimal Toacon
        {
            get { return toacon; }
            set
            {
                this.isChanged = this.isChanged || this.toacon != value;
                this.toacon = value;
            }
        }

        public string Macon
        {
            get { return macon == null ? String.Empty : this.macon.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.macon != value;
                this.macon = value;
            }
        }

        /// <summary>
        /// Giausd, Thanhtienusd and Tygia are separate stored numbers. Nothing here multiplies one
        /// by another, so changing Tygia leaves the other two as they were.
        /// </summary>
        public decimal Giausd
        {
            get { return giausd; }
            set
            {
                this.isChanged = this.isChanged || this.giausd != value;
                this.giausd = value;
            }
        }

        public decimal Thanhtienusd
        {
            get { return thanhtienusd; }
            set
            {
                this.isChanged = this.isChanged || this.thanhtienusd != value;
                this.thanhtienusd = value;
            }
        }

        /// <summary>
        /// Starts at 0 from both constructors, so assigning 0 leaves isChanged false and any other
        /// value raises it.
        /// </summary>
        public decimal Tygia
        {
            get { return tygia; }
            set
            {
                this.isChanged = this.isChanged || this.tygia != value;
                this.tygia = value;
            }
        }

        public decimal Thuphi
        {
            get { return thuphi; }
            set
            {
                this.isChanged = this.isChanged || this.thuphi != value;
                this.thuphi = value;
            }
        }

        /// <summary>
        /// enclsphu is the only accessor for the tenclsphu field, which both constructors fill. It
        /// trims and null-maps like the other string getters.
        /// </summary>
        public string enclsphu
        {
            get { return tenclsphu == null ? String.Empty : this.tenclsphu.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.tenclsphu != value;
                this.tenclsphu = value;
            }
        }	
        public string Mayhct
        {
            get { return mayhct == null ? String.Empty : this.mayhct.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.mayhct != value;
                this.mayhct = value;
            }
        }
        public string Tenyhct
        {
            get { return tenyhct == null ? String.Empty : this.tenyhct.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.tenyhct != value;
                this.tenyhct = value;
            }
        }
    }
}
