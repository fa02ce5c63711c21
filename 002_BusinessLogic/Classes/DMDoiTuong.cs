/*
 * Wraps a DMDoiTuongAdapter created in the constructor. GetDMDoiTuong takes no arguments and
 * returns the adapter's DataTable unchanged, adding no filtering or caching.
 */
namespace BusinessLogic.Classes
{
    using DataAccess.Adapter;
    using System.Data;

    public class DMDoiTuong
    {
        private DataAccess.Adapter.DMDoiTuongAdapter objDoiTuongAdapter;

        public DMDoiTuong()
        {
            this.objDoiTuongAdapter = new DataAccess.Adapter.DMDoiTuongAdapter();
        }

        public DataTable GetDMDoiTuong()
        {
            return this.objDoiTuongAdapter.GetDMDoiTuong();
        }
    }
}
