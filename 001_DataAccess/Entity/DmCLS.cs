/*
 * Holds one record of nine strings and eleven decimals with change tracking. Each setter raises
 * isChanged when the new value differs from the stored one, and nothing in the class clears the
 * flag. String getters trim trailing whitespace, and all of them except Macls map null to an empty
 * string. Decimal getters return values untouched. Min and Max are stored side by side, but the
 * class does not check one against the other.
 */
using System;

namespace DataAccess.Entity
{
    public class DmCLS : IEntity
    {
        private bool isChanged;		// true- nếu entity thay đổi
        private string macls;
        private string macha;
        private string tencls;
        private string dvt;
        private decimal bhyt;
        private decimal giabh;
        private decimal giadan;
        private decimal giadv;
        private decimal giausd;
        private decimal stt;
        private decimal mau;
        private string mabl;
        private string maloai;
        private string kho;
        private string trisobt;
        private string ketqua;
        private decimal min;
        private decimal max;
        private decimal gioitinh;
        private decimal laybo;

        /// <summary>
        /// Sets every field to an empty string or zero and leaves isChanged false, so Macls can be
        /// read on a default object without meeting a null.
        /// </summary>
        public DmCLS()
        {
            this.macls = "";
            this.macha = "";
            this.tencls = "";
            this.dvt = "";
            this.bhyt = 0;
            this.giabh = 0;
            this.giadan = 0;
            this.giadv = 0;
            this.giausd = 0;
            this.stt = 0;
            this.mau = 0;
            this.mabl = "";
            this.maloai = "";
            this.kho = "";
            this.trisobt = "";
            this.ketqua = "";
            this.min = 0;
            this.max = 0;
            this.gioitinh = 0;
            this.laybo = 0;
        }

        /// <summary>
        /// Copies twenty arguments in field order and leaves isChanged false. Callers should pass a
        /// non-null macls, because the Macls getter trims it without a null check.
        /// </summary>
        public DmCLS(string macls, string macha, string tencls, string dvt, decimal bhyt, decimal giabh, decimal giadan, decimal giadv, decimal giausd,
            decimal stt, decimal mau, string mabl, string maloai, string kho, string trisobt, string ketqua, decimal min, decimal max, decimal gioitinh, decimal laybo)
        {
            this.macls = macls;
            this.macha = macha;
            this.tencls = tencls;
            this.dvt = dvt;
            this.bhyt = bhyt;
            this.giabh = giabh;
            this.giadan = giadan;
            this.giadv = giadv;
            this.giausd = giausd;
            this.stt = stt;
            this.mau = mau;
            this.mabl = mabl;
            this.maloai = maloai;
            this.kho = kho;
            this.trisobt = trisobt;
            this.ketqua = ketqua;
            this.min = min;
            this.max = max;
            this.gioitinh = gioitinh;
            this.laybo = laybo;
        }

        /// <summary>
        /// Reflects only assignments made through setters, since neither constructor raises the
        /// flag.
        /// </summary>
        public bool IsChanged
        {
            get { return this.isChanged; }
        }
        public string Macls
        {
            // There is no null guard here, unlike the other string getters. The default
            // constructor's "" keeps this getter from meeting a null.
            get { return this.macls.TrimEnd(); }
            set
            {
                // The test uses the raw field. If macls was built as "XN01  " and the trimmed
                // "XN01" is written back, the strings differ and the flag is raised.
                this.isChanged = this.isChanged || this.macls != value;
                this.macls = value;
            }
        }

        public string Macha
        {
            get { return macha == null ? String.Empty : this.macha.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.macha != value;
                this.macha = value;
            }
        }

        public string Tencls
        {
            get { return tencls == null ? String.Empty : this.tencls.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.tencls != value;
                this.tencls = value;
            }
        }

        public string Dvt
        {
            get { return dvt == null ? String.Empty : this.dvt.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.dvt != value;
                this.dvt = value;
            }
        }

        /// <summary>
        /// Compared by value, so setting 0.0m on a default object, which already holds 0, leaves
        /// isChanged false.
        /// </summary>
        public decimal Bhyt
        {
            get { return bhyt; }
            set
            {
                this.isChanged = this.isChanged || this.bhyt != value;
                this.bhyt = value;
            }
        }

        /// <summary>
        /// Giabh, Giadan, Giadv and Giausd are independent values. Setting one does not change or
        /// check the others.
        /// </summary>
        public decimal Giabh
        {
            get { return giabh; }
            set
            {
                this.isChanged = this.isChanged || this.giabh != value;
                this.giabh = value;
            }
        }

        public decimal Giadan
        {
            get { return giadan; }
            set
            {
                this.isChanged = this.isChanged || this.giadan != value;
                this.giadan = value;
            }
        }

        public decimal Giadv
        {
            get { return giadv; }
            set
            {
                this.isChanged = this.isChanged || this.giadv != value;
                this.giadv = value;
            }
        }

        public decimal Giausd
        {
            get { return giausd; }
            set
            {
                this.isChanged = this.isChanged || this.giausd != value;
                this.giausd = value;
            }
        }

        /// <summary>
        /// A decimal here, unlike the int Stt in CapSoCT, so a fractional value is kept exactly as
        /// assigned.
        /// </summary>
        public decimal Stt
        {
            get { return stt; }
            set
            {
                this.isChanged = this.isChanged || this.stt != value;
                this.stt = value;
            }
        }

        public decimal Mau
        {
            get { return mau; }
            set
            {
                this.isChanged = this.isChanged || this.mau != value;
                this.mau = value;
            }
        }

        public string Mabl
        {
            get { return mabl == null ? String.Empty : this.mabl.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.mabl != value;
                this.mabl = value;
            }
        }

        public string Maloai
        {
            get { return maloai == null ? String.Empty : this.maloai.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.maloai != value;
                this.maloai = value;
            }
        }

        public string Kho
        {
            get { return kho == null ? String.Empty : this.kho.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.kho != value;
                this.kho = value;
            }
        }

        public string Trisobt
        {
            get { return trisobt == null ? String.Empty : this.trisobt.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.trisobt != value;
                this.trisobt = value;
            }
        }

        public string Ketqua
        {
            get { return ketqua == null ? String.Empty : this.ketqua.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.ketqua != value;
                this.ketqua = value;
            }
        }

        /// <summary>
        /// Min and Max are stored as given with no ordering check, so a Min above Max is accepted.
        /// Both start at 0 on a default object.
        /// </summary>
        public decimal Min
        {
            get { return min; }
            set
            {
                this.isChanged = this.isChanged || this.min != value;
                this.min = value;
            }
        }

        public decimal Max
        {
            get { return max; }
            set
            {
                this.isChanged = this.isChanged || this.max != value;
                this.max = value;
            }
        }

        /// <summary>
        /// Stored as a decimal with no range check, and the class gives no meaning to any
        /// particular value.
        /// </summary>
        public decimal Gioitinh
        {
            get { return gioitinh; }
            set
            {
                this.isChanged = this.isChanged || this.gioitinh != value;
                this.gioitinh = value;
            }
        }

        public decimal Laybo
        {
            get { return laybo; }
            set
            {
                this.isChanged = this.isChanged || this.laybo != value;
                this.laybo = value;
            }
        }
    }
}
