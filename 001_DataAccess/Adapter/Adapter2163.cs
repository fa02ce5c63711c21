using System;
using System.Collections;
using LibraryApp;

namespace DataAccess.Adapter
{
    /// <summary>
    /// Phiếu thông tin người bệnh và người nhà: giới tính (PgFunctions.getGioiTinh),
    /// thông tin hành chính và người thân lấy từ ThongTinBenhNhanAdapter.
    /// </summary>
    public class Adapter2163 : PgFunctions
    {
        /// <summary>
        /// The adapter works on the shared ClsConnection.conn, so it sees the same connection state
        /// as every other adapter built this way.
        /// </summary>
        public Adapter2163()
        {
            bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Each call builds a new ThongTinBenhNhanAdapter with an empty first argument and the same
        /// three keys it then queries by.
        /// </summary>
        public Hashtable getThongTin(String pMaBN, String pMaBA, String pMaKB)
        {
            return new ThongTinBenhNhanAdapter("", pMaBN, pMaBA, pMaKB).GetThongTinBenhNhan(pMaBN, pMaBA, pMaKB);
        }

        public Hashtable getNguoiThan(String pMaBN, String pMaBA, String pMaKB)
        {
            return new ThongTinBenhNhanAdapter("", pMaBN, pMaBA, pMaKB).getThongTinNguoiThan(pMaBN, pMaBA, pMaKB);
        }
    }
}
