/*
 * Holds one examination record in memory and tracks whether it has been edited. Every setter
 * except Chuyenvien compares the incoming value with the stored field and ORs the result into a
 * single flag that never resets. Most string getters trim trailing spaces and turn null into empty
 * text. The constructor used decides the starting state: the default one fills strings with empty
 * text and sets tinhtrang to 1, the key constructor marks the record changed, and the full
 * constructor copies every argument but leaves the flag false.
 */
using System;
using System.Collections;

namespace DataAccess.Entity
{
public class KhamBenh : IEntity
{
        /// <summary>
        /// Once any setter sets this to true, it stays true for the life of the object; no member
        /// resets it.
        /// </summary>
        private bool isChanged = false;
        private String mabn;
        private String makb;
        private String maba;
        private String madv;
        private String maphong;
        /// <summary>
        /// Null means no examination date has been set.
        /// </summary>
        private Nullable<DateTime> ngaykcb = null;
        private decimal sott = 0;
        private String manv;
        private String maxt;
        private String maicd;
        private String kqcdoan;
        private String maicdp;
        private String kqcdoanp;
        private String mapl;
        private decimal dakham = 0;
        private decimal tinhtrang;
        private String taikhoan;
        private String tenmay;
        private decimal xoa = 0;
        private Nullable<DateTime> ngayxoa = null;
        private String thangkt;
        private String namkt;
        private String lydo;
        private decimal ngaybenh = 0;
        private String mabv;
        private String sohd;
        private decimal dain = 0;
        private Hashtable chuyenvien;

        //default constructor
        public KhamBenh()
          {
            // Strings start empty so that Mabn and Makb, which trim without a null check, work on
            // a new record. mabv and sohd stay null, and their getters return empty text.
            mabn = "";
            makb = "";
            maba = "";
            madv = "";
            maphong = "";
            manv = "";
            maxt = "";
            maicd = "";
            kqcdoan = "";
            maicdp = "";
            kqcdoanp = "";
            mapl = "";
            // tinhtrang starts at 1 here, while the key constructor leaves it at 0.
            tinhtrang = 1;
            taikhoan = "";
            tenmay = "";
            thangkt = "";
            namkt = "";
            lydo = "";
          }
        
        //constructor
        public KhamBenh(String mabn, String makb)
        {
          // A record built from its keys counts as changed at once. The other fields stay null or
          // zero, so the keys passed in must not be null for Mabn and Makb to be readable.
          this.isChanged = true;
          this.mabn = mabn;
          this.makb = makb;
        }
                //constructor
        public KhamBenh(String mabn, String makb, String maba, String madv, String maphong, DateTime ngaykcb, decimal sott, String manv, String maxt, String maicd, String kqcdoan, String maicdp, String kqcdoanp, String mapl, decimal dakham, decimal tinhtrang, String taikhoan, String tenmay, decimal xoa, DateTime ngayxoa, String thangkt, String namkt, String lydo)
        {
          // Copies every argument as given and leaves isChanged false, so the record starts clean.
          // ngaybenh, mabv, sohd, dain and chuyenvien are not among the arguments and keep their
          // field defaults.
          this.mabn = mabn;
          this.makb = makb;
          this.maba = maba;
          this.madv = madv;
          this.maphong = maphong;
          this.ngaykcb = ngaykcb;
          this.sott = sott;
          this.manv = manv;
          this.maxt = maxt;
          this.maicd = maicd;
          this.kqcdoan = kqcdoan;
          this.maicdp = maicdp;
          this.kqcdoanp = kqcdoanp;
          this.mapl = mapl;
          this.dakham = dakham;
          this.tinhtrang = tinhtrang;
          this.taikhoan = taikhoan;
          this.tenmay = tenmay;
          this.xoa = xoa;
          this.ngayxoa = ngayxoa;
          this.thangkt = thangkt;
          this.namkt = namkt;
          this.lydo = lydo;
        }

        public bool IsChanged
	{
            get { return isChanged; }
        }
        public String Mabn
	{
	   // Trims without a null check, unlike most getters, so the field must hold a string before
	   // this property is read.
	   get { return mabn.TrimEnd(); }
	   set 
           { 
               // The comparison uses the raw field, not the trimmed value. If the field holds "A "
               // and "A" is assigned, the getter reads "A" both before and after, but the record
               // is still marked changed.
               isChanged |= (mabn != value);
               mabn = value; 
            }
        }
        public String Makb
	{
	   get { return makb.TrimEnd(); }
	   set 
           { 
               isChanged |= (makb != value);
               makb = value; 
            }
        }
        public String Maba
	{
	   // Null reads as empty text; most string properties below follow the same pattern.
	   get { return ((maba != null) ? maba.TrimEnd() : String.Empty); }
	   set 
           { 
               isChanged |= (maba != value);
               maba = value; 
            }
        }
        public String Madv
	{
	   get { return ((madv != null) ? madv.TrimEnd() : String.Empty); }
	   set 
           { 
               isChanged |= (madv != value);
               madv = value; 
            }
        }
        public String Maphong
	{
	   get { return ((maphong != null) ? maphong.TrimEnd() : String.Empty); }
	   set 
           { 
               isChanged |= (maphong != value);
               maphong = value; 
            }
        }
        public Nullable<DateTime> Ngaykcb
	{
	   get { return ngaykcb; }
	   set 
           { 
               // Marks a change unless both values are null or both hold equal dates. Null to
               // null, or a date to an equal date, leaves the flag alone; null to a date, or one
               // date to a different one, sets it.
               isChanged |= !((ngaykcb == value) || (value != null && ngaykcb != null && ngaykcb.Value == value.Value));
               ngaykcb = value; 
            }
        }
        public decimal Sott
	{
	   get { return sott; }
	   set 
           { 
               isChanged |= (sott != value);
               sott = value; 
            }
        }
        public String Manv
	{
	   get { return ((manv != null) ? manv.TrimEnd() : String.Empty); }
	   set 
           { 
               isChanged |= (manv != value);
               manv = value; 
            }
        }
        public String Maxt
	{
	   get { return ((maxt != null) ? maxt.TrimEnd() : String.Empty); }
	   set 
           { 
               isChanged |= (maxt != value);
               maxt = value; 
            }
        }
        public String Maicd
	{
	   get { return ((maicd != null) ? maicd.TrimEnd() : String.Empty); }
	   set 
           { 
               isChanged |= (maicd != value);
               maicd = value; 
            }
        }
        public String Kqcdoan
	{
	   get { return ((kqcdoan != null) ? kqcdoan.TrimEnd() : String.Empty); }
	   set 
           { 
               isChanged |= (kqcdoan != value);
               kqcdoan = value; 
            }
        }
        public String Maicdp
	{
	   get { return ((maicdp != null) ? maicdp.TrimEnd() : String.Empty); }
	   set 
           { 
               isChanged |= (maicdp != value);
               maicdp = value; 
            }
        }
        public String Kqcdoanp
	{
	   get { return ((kqcdoanp != null) ? kqcdoanp.TrimEnd() : String.Empty); }
	   set 
           { 
               isChanged |= (kqcdoanp != value);
               kqcdoanp = value; 
            }
        }
        public String Mapl
	{
	   get { return ((mapl != null) ? mapl.TrimEnd() : String.Empty); }
	   set 
           { 
               isChanged |= (mapl != value);
               mapl = value; 
            }
        }
        public decimal Dakham
	{
	   get { return dakham; }
	   // Decimals compare by value, so assigning 1.0 where 1 is stored does not count as a change.
	   set { isChanged |= (dakham != value);
               dakham = value; }
        }
        public decimal Tinhtrang
	{
	   get { return tinhtrang; }
	   set { isChanged |= (tinhtrang != value);
               tinhtrang = value; }
        }
        public String Taikhoan
	{
	   get { return ((taikhoan != null) ? taikhoan.TrimEnd() : String.Empty); }
	   set 
           { 
               isChanged |= (taikhoan != value);
               taikhoan = value; 
            }
        }
        public String Tenmay
	{
	   get { return ((tenmay != null) ? tenmay.TrimEnd() : String.Empty); }
	   set 
           { 
               isChanged |= (tenmay != value);
               tenmay = value; 
            }
        }
        public decimal Xoa
	{
	   get { return xoa; }
	   set { isChanged |= (xoa != value);
               xoa = value; }
        }
        public Nullable<DateTime>Ngayxoa
	{
	   get { return ngayxoa; }
	   set 
           { 
               // Uses the same null-aware test as Ngaykcb.
               isChanged |= !((ngayxoa == value) || (value != null && ngayxoa != null && ngayxoa.Value == value.Value));
               ngayxoa = value; 
            }
        }
        public String Thangkt
	{
	   // Unlike the neighbouring strings, Thangkt and Namkt return the stored value untouched,
	   // including trailing spaces and null.
	   get { return thangkt; }
	   set 
           { 
               isChanged |= (thangkt != value);
               thangkt = value; 
            }
        }
        public String Namkt
	{
	   get { return namkt; }
	   set 
           { 
               isChanged |= (namkt != value);
               namkt = value; 
            }
        }
        public String Lydo
	{
	   get { return ((lydo != null) ? lydo.TrimEnd() : String.Empty); }
	   set 
           { 
               isChanged |= (lydo != value);
               lydo = value; 
            }
        }
        public decimal Ngaybenh
	{
	   get { return ngaybenh; }
	   set 
           { 
               isChanged |= (ngaybenh != value);
               ngaybenh = value; 
            }
        }
        public String Mabv
	{
	   get { return ((mabv != null) ? mabv.TrimEnd() : String.Empty); }
	   set 
           { 
               isChanged |= (mabv != value);
               mabv = value; 
            }
        }
        public String Sohd
	{
	   get { return ((sohd != null) ? sohd.TrimEnd() : String.Empty); }
	   set 
           { 
               isChanged |= (sohd != value);
               sohd = value; 
            }
        }

        public decimal Dain
        {
            get { return dain; }
            set { isChanged |= (dain != value);
                dain = value; }
        }
        public Hashtable Chuyenvien
        {
          get { return chuyenvien; }
          // Replaces the reference only; isChanged is left as it was.
          set { 
            chuyenvien = value; 
           }
	}
}
}
