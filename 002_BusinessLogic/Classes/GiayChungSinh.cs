/*
 * Forwards two largely parallel sets of calls, the CS-suffixed members and the TV-suffixed
 * members, to one GiayChungSinhAdapter created in the constructor. Each set has a list query, an
 * insert, an update keyed by quyen, a usage check, a number check and a max-number query. The CS
 * side also has getCSXoa and KiemTraTrungGiayChungSinh, and the TV side has KiemTraTrungGiayBaoTu.
 * Results come back exactly as the adapter returns them.
 */
using System.Data;

using DataAccess.Entity;
using DataAccess.Adapter;
using DataAccess;
namespace BusinessLogic.Classes
{
    public class GiayChungSinh
    {
        /// <summary>
        /// Created in the constructor and shared by every method of the instance.
        /// </summary>
        GiayChungSinhAdapter objGiayChungSinhAdapter;

        public GiayChungSinh()
        {
            objGiayChungSinhAdapter = new GiayChungSinhAdapter();
        }
        public DataTable getDMQuyenCS()
        {
            return objGiayChungSinhAdapter.getDMQuyenCS();
        }
        public DataTable getCSXoa()
        {
            return objGiayChungSinhAdapter.getCSXoa();
        }
        /// <summary>
        /// tuso, denso and sohientai are strings. This class does no numeric parsing or ordering
        /// check on them, so any such rule lives in the adapter or its callers.
        /// </summary>
        public void insertQuyenCS(int loai, string quyen, string kyhieu, string tuso, string denso, string sohientai, int sudung)
        {
            objGiayChungSinhAdapter.insertQuyenCS(loai, quyen, kyhieu, tuso, denso, sohientai, sudung);
        }
        /// <summary>
        /// Only quyen and sohientai reach the adapter, so no other field can change through this
        /// call. updateQuyenTV has the same shape.
        /// </summary>
        public void updateQuyenCS(string quyen, string sohientai)
        {
            objGiayChungSinhAdapter.updateQuyenCS(quyen, sohientai);
        }
        public DataTable getDMQuyenTV()
        {
            return objGiayChungSinhAdapter.getDMQuyenTV();
        }
        public void insertQuyenTV(int loai, string quyen, string kyhieu, string tuso, string denso, string sohientai, int sudung)
        {
            objGiayChungSinhAdapter.insertQuyenTV(loai, quyen, kyhieu, tuso, denso, sohientai, sudung);
        }
        public void updateQuyenTV(string quyen, string sohientai)
        {
            objGiayChungSinhAdapter.updateQuyenTV(quyen, sohientai);
        }
        /// <summary>
        /// mabame and maba go first, then so and quyen. KiemTraTrungGiayBaoTu below takes mabn in
        /// the first slot instead.
        /// </summary>
        public bool KiemTraTrungGiayChungSinh(string mabame, string maba, string so, string quyen)
        {
            return objGiayChungSinhAdapter.KiemTraTrungGiayChungSinh(mabame,maba, so, quyen);
        }
        public bool KiemTraTrungGiayBaoTu(string mabn, string maba, string so, string quyen)
        {
            return objGiayChungSinhAdapter.KiemTraTrungGiayBaoTu(mabn,maba, so, quyen);
        }
        public bool KiemTraSuDungQuyenCS(string quyen)
        {
            return objGiayChungSinhAdapter.KiemTraSuDungQuyenCS(quyen);
        }
        /// <summary>
        /// Has no CS suffix, unlike its counterpart KiemTraSoTrongQuyenTV, and takes so before
        /// quyen.
        /// </summary>
        public bool KiemTraSoTrongQuyen(string so, string quyen)
        {
            return objGiayChungSinhAdapter.KiemTraSoTrongQuyen(so, quyen);
        }
        /// <summary>
        /// The result is a string, so callers that need arithmetic must parse it first. getMaxSoTV
        /// works the same way.
        /// </summary>
        public string getMaxSoCS(string quyen)
        {
            return objGiayChungSinhAdapter.getMaxSoCS(quyen);
        }
        public bool KiemTraSuDungQuyenTV(string quyen)
        {
            return objGiayChungSinhAdapter.KiemTraSuDungQuyenTV(quyen);
        }
        public bool KiemTraSoTrongQuyenTV(string so, string quyen)
        {
            return objGiayChungSinhAdapter.KiemTraSoTrongQuyenTV(so, quyen);
        }
        public string getMaxSoTV(string quyen)
        {
            return objGiayChungSinhAdapter.getMaxSoTV(quyen);
        }

    }
}
