/*
 * Reads and writes the ppcham column of one current.chidinhcls row, found by four text keys plus a
 * visit time matched to the second. Both methods turn pNgayKCB into the same 14-digit string and
 * compare it with ngaykcb formatted by to_char, so the lookup and the update address the same row.
 * Reading goes through the inherited GetOneRow with the key values embedded in the SQL text.
 * Writing binds them as Npgsql parameters on the shared connection, outside any transaction.
 */
using System;
using System.Collections;
using Npgsql;
using NpgsqlTypes;
using DataAccess.Entity;
using DataAccess.Adapter;

namespace DataAccess.Adapter
{
    public  class PPChamAdapters : PgFunctions
    {
        private NpgsqlTransaction trans;
        public PPChamAdapters()
        {
            // Each instance works on the connection held in LibraryApp.ClsConnection.conn, the
            // same one the other adapters here use.
            bsConn = LibraryApp.ClsConnection.conn;
        }
        /// <summary>
        /// Lấy dữ liệu Phương pháp Chẳn của 1 chỉ định
        /// </summary>
        /// <param name="pMaBN"></param>
        /// <param name="pMaBA"></param>
        /// <param name="pMaKB"></param>
        /// <param name="pMaCLS"></param>
        /// <param name="pNgayKCB"></param>
        /// <returns></returns>
        public Hashtable getPPCham(string pMaBN, string pMaBA, string pMaKB, string pMaCLS, DateTime pNgayKCB)
        {
            Hashtable hashTable = new Hashtable();
            string strSql = "";
            // Year, then month, day, hour, minute and second, each left-padded to two digits; for
            // example month 3, day 5 and 8:04:09 give "0305080409" after the year. Milliseconds
            // are dropped, as they are in the to_char pattern.
            string ngayhien = pNgayKCB.Year.ToString() +
                              pNgayKCB.Month.ToString().PadLeft(2, '0') +
                              pNgayKCB.Day.ToString().PadLeft(2, '0') +
                              pNgayKCB.Hour.ToString().PadLeft(2, '0') +
                              pNgayKCB.Minute.ToString().PadLeft(2, '0') +
                              pNgayKCB.Second.ToString().PadLeft(2, '0');
            try
            {
                strSql = "";
                strSql += " SELECT cd.mabn, cd.makb, cd.maba, cd.macls, cd.idchidinh, cd.ngaykcb,";
                strSql += "        CAST(to_char(cd.ngaykcb, 'yyyyMMddHH24miss') as varchar) as ngayhien, ppcham "; 
                strSql += " FROM current.chidinhcls cd ";
                // Null keys become empty strings, and each apostrophe is doubled so the value
                // stays inside one SQL string literal.
                strSql += " WHERE mabn = '" + (pMaBN ?? "").Replace("'", "''") + "' ";
                strSql += "       AND maba = '" + (pMaBA ?? "").Replace("'", "''") + "' ";
                strSql += "       AND makb = '" + (pMaKB ?? "").Replace("'", "''") + "' ";
                strSql += "       AND macls = '" + (pMaCLS ?? "").Replace("'", "''") + "'";
                // A row matches only when its stored time equals pNgayKCB to the second; any other
                // second finds nothing.
                strSql += "       AND CAST(to_char(cd.ngaykcb, 'yyyyMMddHH24miss') as varchar) = '" + ngayhien + "'";
                strSql = strSql == null ? "" : strSql;
                // The empty Hashtable created above is replaced by whatever GetOneRow returns.
                hashTable = GetOneRow(strSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return hashTable;
        }
        /// <summary>
        /// Update Phương pháp chẳn
        /// </summary>
        /// <param name="pMaBN">Mã Bệnh Nhân</param>
        /// <param name="pMaBA">Mã Bệnh Án</param>
        /// <param name="pMaKB">Mã Khám Bệnh</param>
        /// <param name="pMaCLS">Mã Chỉ Định Cận Lâm Sàn</param>
        /// <param name="pNgayKCB">Khám Chữa Bệnh</param>
        /// <param name="pPPCham">Phương Pháp Chẳn</param>
        public void UpdatePPCham(string pMaBN, string pMaBA, string pMaKB, string pMaCLS, DateTime pNgayKCB, string pPPCham)
        {
            string strSql = "";

            string ngayhien = pNgayKCB.Year.ToString() +
                              pNgayKCB.Month.ToString().PadLeft(2, '0') +
                              pNgayKCB.Day.ToString().PadLeft(2, '0') +
                              pNgayKCB.Hour.ToString().PadLeft(2, '0') +
                              pNgayKCB.Minute.ToString().PadLeft(2, '0') +
                              pNgayKCB.Second.ToString().PadLeft(2, '0');
            try
            {
                strSql = "";
                strSql += " UPDATE current.chidinhcls SET ppcham = :ppcham ";
                strSql += " WHERE mabn = :mabn ";
                strSql += "       AND maba = :maba ";
                strSql += "       AND makb = :makb ";
                strSql += "       AND macls = :macls ";
                // ngaykcb is formatted to text on the server rather than compared as a timestamp,
                // so the bound value must be the 14-digit string built above.
                strSql += "       AND CAST(to_char(ngaykcb, 'yyyyMMddHH24miss') as varchar) = :ngaykcb ";
                strSql = strSql == null ? "" : strSql;
                NpgsqlCommand cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":macls", NpgsqlDbType.Varchar).Value = pMaCLS;
                cmd.Parameters.Add(":ngaykcb", NpgsqlDbType.Varchar).Value = ngayhien;
                cmd.Parameters.Add(":ppcham", NpgsqlDbType.Varchar).Value = pPPCham;
                // The affected-row count is discarded, so the call returns normally when no row
                // matches. If several rows share the keys, all of them get the new value.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
