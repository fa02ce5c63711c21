/*
 * Holds one staff account's code, login name and password as strings that start empty. A sticky
 * flag records whether any of them has been changed.
 */
namespace DataAccess.Entity
{
    public class DmNhanVien : IEntity
    {
        /// <summary>
        /// Turns true only when a setter receives a value different from the stored one, and
        /// nothing here resets it. For example, setting Manv to its current value leaves it false.
        /// </summary>
        private bool isChanged;		// true- nếu entity thay đổi
        private string manv;
        private string taikhoan;
        private string matkhau;

        public DmNhanVien()
        {
            this.manv = "";
            this.taikhoan = "";
            this.matkhau = "";
        }

        public bool IsChanged
        {
            get { return this.isChanged; }
        }

        public string Manv
        {
            get { return this.manv; }
            set
            {
                this.isChanged = this.isChanged || this.manv != value;
                this.manv = value;
            }
        }

        public string Taikhoan
        {
            get { return this.taikhoan; }
            set
            {
                this.isChanged = this.isChanged || this.taikhoan != value;
                this.taikhoan = value;
            }
        }

        public string Matkhau
        {
            get { return this.matkhau; }
            set
            {
                this.isChanged = this.isChanged || this.matkhau != value;
                this.matkhau = value;
            }
        }
    }
}
