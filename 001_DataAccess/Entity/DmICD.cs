/*
 * Holds six string fields with a change flag. Unlike the other entities here, its getters return
 * the stored strings as they are, without trimming or mapping null to empty. The six-argument
 * constructor marks a new object as changed at once, while the default one starts it unchanged
 * with empty strings.
 */
namespace DataAccess.Entity
{
    public class DmICD : IEntity
    {
        private bool isChanged;		// true- nếu entity thay đổi

        private string maicd;
        private string tenviet;
        private string tenanh;
        private string tenrieng;
        private string manhom;
        private string mapl;

        public DmICD()
        {
            this.maicd = "";
            this.tenviet = "";
            this.tenanh = "";
            this.tenrieng = "";
            this.manhom = "";
            this.mapl = "";
        }

        /// <summary>
        /// Sets isChanged to true before copying, so an object built from values already reports
        /// IsChanged. Any null passed in is returned as null by its getter.
        /// </summary>
        public DmICD(string maicd, string tenviet, string tenanh, string tenrieng, string manhom, string mapl)
        {
            this.isChanged = true;
            this.maicd = maicd;
            this.tenviet = tenviet;
            this.tenanh = tenanh;
            this.tenrieng = tenrieng;
            this.manhom = manhom;
            this.mapl = mapl;
        }


        public bool IsChanged
        {
            get { return this.isChanged; }
        }

        public string Maicd
        {
            // Returns the raw field, so "A01  " comes back with its trailing spaces and a null
            // comes back as null. Callers comparing codes must trim or null-check themselves.
            get { return this.maicd; }
            set
            {
                this.isChanged = this.isChanged || this.maicd != value;
                this.maicd = value;
            }
        }

        public string Tenviet
        {
            get { return this.tenviet; }
            set
            {
                this.isChanged = this.isChanged || this.tenviet != value;
                this.tenviet = value;
            }
        }

        public string Tenanh
        {
            get { return this.tenanh; }
            set
            {
                this.isChanged = this.isChanged || this.tenanh != value;
                this.tenanh = value;
            }
        }

        public string Tenrieng
        {
            get { return this.tenrieng; }
            set
            {
                this.isChanged = this.isChanged || this.tenrieng != value;
                this.tenrieng = value;
            }
        }

        public string Manhom
        {
            get { return this.manhom; }
            set
            {
                this.isChanged = this.isChanged || this.manhom != value;
                this.manhom = value;
            }
        }

        public string Mapl
        {
            get { return this.mapl; }
            set
            {
                this.isChanged = this.isChanged || this.mapl != value;
                this.mapl = value;
            }
        }
    }
}
