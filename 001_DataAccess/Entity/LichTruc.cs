/*
 * Holds one duty-roster entry with a change flag. Every setter ORs a comparison of the old and new
 * value into isChanged, which then stays true. Getters return stored values unchanged, with no
 * trimming or null handling. The id-only constructor marks the entry changed, while the default
 * and full constructors leave it clean.
 */
using System;

namespace DataAccess.Entity
{
    public class LichTruc : IEntity
    {
        private bool isChanged = false;
        private Int32 id;
        private String madv;
        private String maphong;
        private String manv;
        private String holot;
        private String ten;
        /// <summary>
        /// DateTime is a value type, so an entry built without a date holds DateTime.MinValue
        /// rather than null.
        /// </summary>
        private DateTime ngaytruc;
        private decimal trangthai;
        private String tenmay;
        private String module;

        //constructor
        public LichTruc(Int32 id)
        {
            // An entry created from its id alone is treated as changed straight away.
            this.isChanged = true;
            this.id = id;
        }
        /// <summary>
        /// Leaves every string null and id at 0, so readers get null back, not empty text.
        /// </summary>
        public LichTruc() { 
        
        }
        /// <summary>
        /// Copies each argument as given without marking the entry changed.
        /// </summary>
        public LichTruc(Int32 id, String madv, String maphong, String manv, String holot, String ten, DateTime ngaytruc, decimal trangthai, String tenmay, String module)
        {
            this.id = id;
            this.madv = madv;
            this.maphong = maphong;
            this.manv = manv;
            this.holot = holot;
            this.ten = ten;
            this.ngaytruc = ngaytruc;
            this.trangthai = trangthai;
            this.tenmay = tenmay;
            this.module = module;
        }

        public bool IsChanged
        {
            get { return isChanged; }
        }
        public Int32 Id
        {
            get { return id; }
            set
            {
                isChanged |= (id != value);
                id = value;
            }
        }
        public String Madv
        {
            get { return madv; }
            set
            {
                isChanged |= (madv != value);
                madv = value;
            }
        }
        public String Maphong
        {
            get { return maphong; }
            set
            {
                isChanged |= (maphong != value);
                maphong = value;
            }
        }
        public String Manv
        {
            get { return manv; }
            set
            {
                isChanged |= (manv != value);
                manv = value;
            }
        }
        public String Holot
        {
            get { return holot; }
            set
            {
                isChanged |= (holot != value);
                holot = value;
            }
        }
        public String Ten
        {
            get { return ten; }
            set
            {
                isChanged |= (ten != value);
                ten = value;
            }
        }
        public DateTime Ngaytruc
        {
            get { return ngaytruc; }
            set
            {
                // Compares the full DateTime including the time of day, so changing only the time
                // still marks the entry changed.
                isChanged |= (ngaytruc != value);
                ngaytruc = value;
            }
        }
        public decimal Trangthai
        {
            get { return trangthai; }
            set
            {
                isChanged |= (trangthai != value);
                trangthai = value;
            }
        }
        public String Tenmay
        {
            get { return tenmay; }
            set
            {
                isChanged |= (tenmay != value);
                tenmay = value;
            }
        }
        public String Module
        {
            get { return module; }
            set
            {
                isChanged |= (module != value);
                module = value;
            }
        }
    }
}
