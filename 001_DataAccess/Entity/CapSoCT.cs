/*
 * Carries six values, five strings and the integer stt, with a change flag and trimmed-text
 * getters. Both constructors leave isChanged false. It becomes true on the first setter call that
 * stores a value different from the current one.
 */
using System;

namespace DataAccess.Entity
{
    public class CapSoCT : IEntity
    {
        private bool isChanged;		// true- nếu entity thay đổi

        private string thangkt;
        private string namkt;
        private string loaixn;
        private string tenmay;
        private int stt;
        private string maloai;

        public CapSoCT()
        {
            this.thangkt = "";
            this.namkt = "";
            this.loaixn = "";
            this.tenmay = "";
            this.stt = 0;
            this.maloai = "";
        }

        /// <summary>
        /// Stores the arguments unchanged, including nulls, which the string getters later report
        /// as empty strings. isChanged is left false.
        /// </summary>
        public CapSoCT(string pThangKT, string pNamKT, string pLoaiXN, string pTenMay, int pSTT, string pMaLoai)
        {
            this.thangkt = pThangKT;
            this.namkt = pNamKT;
            this.loaixn = pLoaiXN;
            this.tenmay = pTenMay;
            this.stt = pSTT;
            this.maloai = pMaLoai;
        }

        public bool IsChanged
        {
            get { return this.isChanged; }
        }

        public string Thangkt
        {
            get { return thangkt == null ? String.Empty : this.thangkt.TrimEnd(); }
            set
            {
                // A null stored by the six-argument constructor and an assigned "" count as
                // different. Assigning an empty string therefore marks the object changed,
                // although Thangkt read as empty both before and after.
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

        public string Loaixn
        {
            get { return loaixn == null ? String.Empty : this.loaixn.TrimEnd(); }
            set
            {
                this.isChanged = this.isChanged || this.loaixn != value;
                this.loaixn = value;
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
        /// Stt is an int compared by value. On a default object, which already holds 0, assigning 0
        /// leaves isChanged false, while assigning 1 raises it.
        /// </summary>
        public int Stt
        {
            get { return stt; }
            set
            {
                this.isChanged = this.isChanged || this.stt != value;
                this.stt = value;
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
    }
}
