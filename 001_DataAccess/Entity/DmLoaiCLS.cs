/*
 * Holds three strings with a change flag. Both constructors leave the flag false, and only a
 * setter that stores a different value raises it.
 */
using System;

namespace DataAccess.Entity
{
    public class DmLoaiCLS : IEntity
    {
        private bool isChanged;		// true- nếu entity thay đổi
        private string maloai;
        private string tenloai;
        private string kho;

        public DmLoaiCLS()
        {
            this.maloai = "";
            this.tenloai = "";
            this.kho = "";
        }

        public DmLoaiCLS(string maloai, string tenloai, string kho)
        {
            this.maloai = maloai;
            this.tenloai = tenloai;
            this.kho = kho;
        }

        public bool IsChanged
        {
            get { return this.isChanged; }
        }

        public string Maloai
        {
            // Trims without a null check, so maloai must not be null. The default constructor's
            // empty string meets this, but the three-argument constructor stores whatever it is
            // given.
            get { return this.maloai.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.maloai != value;
                this.maloai = value;
            }
        }

        public string Tenloai
        {
            get { return tenloai == null ? String.Empty : this.tenloai.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.tenloai != value;
                this.tenloai = value;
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
    }
}
