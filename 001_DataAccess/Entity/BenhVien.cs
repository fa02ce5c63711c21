/*
 * Holds one record of ten string fields keyed by mabv and tracks whether any of them has been
 * edited. Each setter compares the incoming value with the stored one and raises isChanged if they
 * differ. Once raised, nothing in the class lowers the flag again. String getters return text with
 * trailing whitespace trimmed, and all of them except Mabv turn a null field into an empty string.
 */
using System;

namespace DataAccess.Entity
{
    public class BenhVien : IEntity
    {
        private bool isChanged;		// true- nếu entity thay đổi
        private string mabv;
        private string tenbv;
        private string diachi;
        private string dienthoai;
        private string email;
        private string website;
        private string masyt;
        private string maloai;
        private string matinh;
        private string hang;

        /// <summary>
        /// Starts with isChanged already true, so an object built from just a code counts as
        /// changed before any setter runs. Every other field stays null and reads back as an empty
        /// string.
        /// </summary>
        public BenhVien(string mabv)
        {
            this.isChanged = true;
            this.mabv = mabv;
        }

        /// <summary>
        /// Copies all ten values as given without touching isChanged, which stays false. Null
        /// arguments are stored as null and only appear as empty strings through the getters.
        /// </summary>
        public BenhVien(string mabv, string tenbv, string diachi, string dienthoai, string email, string website, string masyt, string maloai, string matinh, string hang)
        {
            this.mabv = mabv;
            this.tenbv = tenbv;
            this.diachi = diachi;
            this.dienthoai = dienthoai;
            this.email = email;
            this.website = website;
            this.masyt = masyt;
            this.maloai = maloai;
            this.matinh = matinh;
            this.hang = hang;
        }

        /// <summary>
        /// Fills every field with an empty string, so no getter here can meet a null, and leaves
        /// isChanged false.
        /// </summary>
        public BenhVien()
        {
            this.mabv = "";
            this.tenbv = "";
            this.diachi = "";
            this.dienthoai = "";
            this.email = "";
            this.website = "";
            this.masyt = "";
            this.maloai = "";
            this.matinh = "";
            this.hang = "";
        }
        public bool IsChanged
        {
            get { return this.isChanged; }
        }
        public string Mabv
        {
            // Reads mabv with no null check, so this getter expects the code to be non-null. The
            // single-argument and full constructors store whatever code they are given.
            get { return this.mabv.TrimEnd(); }
            set
            {
                // Compares against the raw, untrimmed field. If mabv holds "A1  " and "A1" is
                // assigned, the strings differ and isChanged becomes true, even though Mabv read
                // "A1" before and after. The || keeps an earlier true, so assigning the old value
                // back does not clear the flag.
                this.isChanged = this.isChanged || this.mabv != value;
                this.mabv = value;
            }
        }

        public string Tenbv
        {
            get { return tenbv == null ? String.Empty : this.tenbv.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.tenbv != value;
                this.tenbv = value;
            }
        }

        public string Diachi
        {
            get { return diachi == null ? String.Empty : this.diachi.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.diachi != value;
                this.diachi = value;
            }
        }

        public string Dienthoai
        {
            get { return dienthoai == null ? String.Empty : this.dienthoai.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.dienthoai != value;
                this.dienthoai = value;
            }
        }

        public string Email
        {
            get { return email == null ? String.Empty : this.email.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.email != value;
                this.email = value;
            }
        }

        public string Website
        {
            get { return website == null ? String.Empty : this.website.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.website != value;
                this.website = value;
            }
        }

        public string Masyt
        {
            get { return masyt == null ? String.Empty : this.masyt.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.masyt != value;
                this.masyt = value;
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

        public string Matinh
        {
            get { return matinh == null ? String.Empty : this.matinh.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.matinh != value;
                this.matinh = value;
            }
        }

        public string Hang
        {
            get { return hang == null ? String.Empty : this.hang.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.hang != value;
                this.hang = value;
            }
        }
    }
}
