/*
 * Reads lookup lists and nutrition orders from PostgreSQL and writes rows of
 * current.chidinhnutrition, all over the shared connection taken in the constructor. The read
 * methods build SQL text and pass it to the inherited GetTable. Insert, Update, Delete and
 * KiemTraTH run parameterized Npgsql commands. Deletion is soft: it sets xoa to 1 and stamps
 * ngayxoa, and the reads skip rows where xoa is set. Delete and KiemTraTH find an order by manv,
 * macls and ngaycd, comparing ngaycd to the whole second as a yyyyMMddHHmmss number. Only Delete
 * uses a transaction.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Npgsql;
using NpgsqlTypes;
using DataAccess.Entity;
using DataAccess.Adapter;

namespace DataAccess.Adapter
{
    public class Nutrion_NVAdaper : PgFunctions
    {
        /// <summary>
        /// Set to a new transaction on each Delete call and used only within that call.
        /// </summary>
        private NpgsqlTransaction trans;   
        public Nutrion_NVAdaper()
        {
            // Every command here runs on this shared connection, and no method opens or closes it,
            // so it must already be open before any call.
            bsConn = LibraryApp.ClsConnection.conn;
        }

        public DataTable GetDmDonVi()
        {
            DataTable dt = new DataTable();
            try
            {
                // The label is built as "[" + madv + "]  " + tendv, so madv K01 with tendv X shows
                // as "[K01]  X". A NULL dieutri is treated as '' and drops the row, as do loaidv
                // other than 1 and khoaduoc other than 4.
                string sSql = " select madv, '['||madv||']  '||tendv as tendv " +                                
                                "   from current.dmdonvi " +
                                "   where COALESCE(dieutri,'') = '1'        AND loaidv= 1        AND khoaduoc= 4    order by madv ";
                dt = GetTable(sSql);
            }
            catch (Exception ex)
            {
                // The error is shown in a message box and not rethrown, so the caller gets an
                // empty DataTable.
                MsgBoxAdv.Error(ex.ToString());
            }
            return dt;
        }

        public DataTable GetNhanVienKhoa(string pMaDV)
        {
            // Single quotes are doubled so a value like O'Hara stays inside the SQL literal. A
            // null pMaDV becomes '' and matches only rows whose madv is ''. Only staff with
            // trangthai '1' are listed.
            string strSql = " select manv, holot || ' ' || ten  tennv, taikhoan " +
                            "   from current.dmnhanvien " +
                            "   where madv ='" + (pMaDV ?? "").Replace("'", "''") + "'" +
                            "       and COALESCE(trangthai,'')= '1' " +
                            "   order by manv ";
            // There is no try/catch here, so any error from GetTable reaches the caller.
            return GetTable(strSql);
        }

        public DataTable GetNutrition_Chon()
        {
            DataTable dt = new DataTable();
            try
            {
                string strSql = " SELECT * FROM current.dmnutrition  ORDER BY macls ";
                dt = GetTable(strSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        public DataTable GetNutrition_DaCD(string pMaBN)
        {
            DataTable dt = new DataTable();
            try
            {
                // The LEFT JOIN keeps orders whose macls has no dmcls row, and tencls and dvt are
                // NULL for those. Every row also gets the constant columns trangthai and stt set
                // to 0. pMaBN is matched against manv, and a NULL xoa counts as not deleted.
                string strSql = " SELECT nt.*, cls.tencls, cls.dvt, 0 as trangthai, 0 as stt " +
                                "  FROM current.chidinhnutrition nt " +
                                "   LEFT JOIN current.dmcls cls ON nt.macls = cls.macls " +
                                "  WHERE COALESCE(xoa,0) = 0" +
                                "        and manv = '" + (pMaBN ?? "").Replace("'", "''") + "' ";
                dt = GetTable(strSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        public void Insert(string pID, string pMaNV, string pThangKT, string pNamKT, DateTime pNgayCD, string  pMaDV, DataTable dtChiTiet)
        {

            // All detail rows share the same id, manv, thangkt, namkt, ngaycd and madv, and only
            // macls and the amounts vary per row. An empty dtChiTiet inserts nothing.
            string strSQL = " INSERT INTO current.chidinhnutrition (" +
                            "       id, manv,  thangkt,  namkt,  ngaycd,  macls,  madv, " +
                            "       giabh,  giadan,  giadv,  thanhtien,  soluong)" +
                            "  VALUES (" +
                            ":id,  :manv,  :thangkt,  :namkt,  :ngaycd,  :macls,  :madv, " +
                            "      :giabh,  :giadan,  :giadv,  :thanhtien,  :soluong) ";
            try
            {
                foreach (DataRow r in dtChiTiet.Rows)
                {
                    // Each row runs as its own command outside any transaction, so rows before a
                    // failing one stay inserted.
                    NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                    cmd.Parameters.Add("id", NpgsqlDbType.Varchar).Value = pID;
                    cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = pMaNV;
                    cmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = pThangKT;
                    cmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamKT;
                    cmd.Parameters.Add("ngaycd", NpgsqlDbType.Timestamp).Value = pNgayCD;
                    cmd.Parameters.Add("madv", NpgsqlDbType.Varchar).Value = pMaDV;
                    cmd.Parameters.Add("macls", NpgsqlDbType.Varchar).Value = r["macls"] == null ? "" : r["macls"].ToString();
                    // Amount cells are passed through unchanged, and a DBNull cell is stored as
                    // NULL.
                    cmd.Parameters.Add("giabh", NpgsqlDbType.Numeric).Value = r["giabh"];
                    cmd.Parameters.Add("giadan", NpgsqlDbType.Numeric).Value = r["giadan"];
                    cmd.Parameters.Add("giadv", NpgsqlDbType.Numeric).Value = r["giadv"];
                    cmd.Parameters.Add("thanhtien", NpgsqlDbType.Numeric).Value = r["thanhtien"];
                    cmd.Parameters.Add("soluong", NpgsqlDbType.Numeric).Value = r["soluong"];
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void Update(string pID, string pMaNV, string pThangKT, string pNamKT, DateTime pNgayCD, string pMaCLS, string pMaDV, double pGiaBH, double pGiaDan, double pGiaDV, double pThanhTien, double pSoLuong)
        {
            // The WHERE clause needs both id and macls because Insert gives every detail row of
            // one order the same id. macls is both a filter and a SET value, so this method cannot
            // change a row's macls. If no row matches, nothing is updated and no error is raised.
            string strSQL = " UPDATE current.chidinhnutrition SET " +
                            "   manv = :manv, " +
                            "   thangkt = :thangkt, " +
                            "   namkt = :namkt, " +
                            "   ngaycd = :ngaycd, " +
                            "   macls = :macls, " +
                            "   madv = :madv, " +
                            "   giabh = :giabh, " +
                            "   giadan = :giadan, " +
                            "   giadv = :giadv, " +
                            "   thanhtien = :thanhtien, " +
                            "   soluong = :soluong" +
                            "  WHERE  id = :id AND macls = :macls";
            NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
            cmd.Parameters.Add("id", NpgsqlDbType.Varchar).Value = pID;
            cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = pMaNV;
            cmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = pThangKT;
            cmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamKT;
            cmd.Parameters.Add("ngaycd", NpgsqlDbType.Timestamp).Value = pNgayCD;
            cmd.Parameters.Add("macls", NpgsqlDbType.Varchar).Value = pMaCLS;
            cmd.Parameters.Add("madv", NpgsqlDbType.Varchar).Value = pMaDV;
            cmd.Parameters.Add("giabh", NpgsqlDbType.Numeric).Value = pGiaBH;
            cmd.Parameters.Add("giadan", NpgsqlDbType.Numeric).Value = pGiaDan;
            cmd.Parameters.Add("giadv", NpgsqlDbType.Numeric).Value = pGiaDV;
            cmd.Parameters.Add("thanhtien", NpgsqlDbType.Numeric).Value = pThanhTien;
            cmd.Parameters.Add("soluong", NpgsqlDbType.Numeric).Value = pSoLuong;
            cmd.ExecuteNonQuery();
        }

        public bool Delete(string pMaNV, string pMaCLS, DateTime pNgayXoa, DateTime pNgayCD)
        {
            bool flag = false;

            // The transaction is begun first so that the catch block always has one to roll back.
            trans = bsConn.BeginTransaction();

            // Each part is zero-padded to two digits, so 9:07:02 on day 5 of month 3 gives the
            // digits yyyy0305090702. Fractions of a second are dropped, which lets this value
            // match the number computed in SQL.
            double ngaychiden =  Convert.ToDouble(pNgayCD.Year.ToString() +
                                                  pNgayCD.Month.ToString().PadLeft(2,'0') +  
                                                  pNgayCD.Day.ToString().PadLeft(2,'0') +
                                                  pNgayCD.Hour.ToString().PadLeft(2,'0') + 
                                                  pNgayCD.Minute.ToString().PadLeft(2,'0') +
                                                  pNgayCD.Second.ToString().PadLeft(2,'0'));
            try
            {
                string strSQL = " UPDATE current.chidinhnutrition SET " +
                                "   xoa = 1," +
                                "   ngayxoa = :ngayxoa" +
                                " WHERE  manv = :manv" +
                                "  AND macls = :macls" +
                                "  AND cast(to_char(ngaycd, 'yyyyMMddHH24miss') as numeric) = " + ngaychiden.ToString();
                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = pMaNV ?? "";
                cmd.Parameters.Add("macls", NpgsqlDbType.Varchar).Value = pMaCLS ?? "";
                cmd.Parameters.Add("ngayxoa", NpgsqlDbType.Timestamp).Value = pNgayXoa;
                cmd.Transaction = trans;
                cmd.ExecuteNonQuery();
                trans.Commit();
                // flag is set only after a successful commit, and any failure rolls back and
                // throws, so a return always yields true.
                flag = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return flag;
        }

        public int KiemTraTH(string pMaNV, string pMaCLS, DateTime pNgayCD)
        {
            int flag = 0;
            // The key is built the same way as in Delete, so both methods locate the same rows.
            double ngaychiden =  Convert.ToDouble(pNgayCD.Year.ToString() +
                                                  pNgayCD.Month.ToString().PadLeft(2,'0') +  
                                                  pNgayCD.Day.ToString().PadLeft(2,'0') +
                                                  pNgayCD.Hour.ToString().PadLeft(2,'0') + 
                                                  pNgayCD.Minute.ToString().PadLeft(2,'0') +
                                                  pNgayCD.Second.ToString().PadLeft(2,'0'));
            try
            {
                // Rows with a NULL xoa are excluded here as well, because xoa != 1 is NULL for
                // them.
                string strSQL = " SELECT DISTINCT dath " +
                                "   FROM current.chidinhnutrition" +
                                "  where macls = :macls" +
                                "       AND cast(to_char(ngaycd, 'yyyyMMddHH24miss') as numeric) = " + ngaychiden.ToString() +
                                "       AND manv = :manv " +
                                "       AND xoa != 1";
                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = pMaNV ?? "";
                cmd.Parameters.Add("macls", NpgsqlDbType.Varchar).Value = pMaCLS ?? "";
                // ExecuteScalar takes the first column of the first row, so if several distinct
                // dath values exist only one is returned. When no row matches it returns null, and
                // Convert.ToInt16 turns that into 0.
                flag = Convert.ToInt16(cmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return flag;
        }
    }
}
