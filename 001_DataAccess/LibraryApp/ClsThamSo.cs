using System;
using DataAccess.Adapter;

namespace LibraryApp
{
    public class ClsThamSo
    {
        /// <summary>
        /// Giá trị của tham số hệ thống theo tên (chuỗi rỗng nếu không có)
        /// </summary>
        public static string GetThamSo(string pTenTS)
        {
            // Convert.ToString yields "" for both null and DBNull.
            return Convert.ToString(new CheckLoginAdapter().GetThamSo(pTenTS, "giatri"));
        }
    }
}
