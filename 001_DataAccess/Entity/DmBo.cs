/*
 * Holds a code and a name with no change tracking. Setters assign directly, and getters trim
 * trailing whitespace and return an empty string for null.
 */
using System;

namespace DataAccess.Entity
{
    public class DmBo : IEntity
    {
        private string mabo;
        private string tenbo;

        public DmBo()
        {
            this.mabo = "";
            this.tenbo = "";
        }

        public string Mabo
        {
            get { return mabo == null ? String.Empty : this.mabo.TrimEnd(); }
            set { mabo = value; }
        }

        public string Tenbo
        {
            get { return tenbo == null ? String.Empty : this.tenbo.TrimEnd(); }
            set { tenbo = value; }
        }
    }
}
