/*
 * Reads and writes treatment summary rows in current.tomtatba, plus a few inpatient rows in
 * current.bnnoitru, all over the one Npgsql connection the constructor takes from
 * ClsConnection.conn. Read methods build SQL text by splicing quote-doubled key values into string
 * literals, then pass it to GetOneRow or GetTable from the PgFunctions base, which return one row
 * as a Hashtable or many rows as a DataTable. Write methods bind named ':' parameters and call
 * ExecuteNonQuery themselves. Within one patient record (mabn, maba), summary rows are told apart
 * by noitru: GetTomTatBA reads noitru 1, getDanhsach reads noitru 2, and the insert, update and
 * delete methods take the value from the caller. Rows are removed either by a hard DELETE or by
 * setting xoa = 1, which GetTomTatBA, getDanhsach and checkEXIST_BN filter out; only
 * updateTomTatKQ wraps its work in a transaction.
 */
using System;
using System.Data;
using System.Collections;
using Npgsql;
using LibraryApp;
using System.Net;

namespace DataAccess.Adapter
{
    /// <summary>
    ///  Lớp này dùng để thực thi các nghiệp vụ liên quan đến tóm tắt bệnh án
    /// </summary>
    public class TomTatBAAdaper : PgFunctions
    {
        /// <summary>
        /// Khởi tạo đối tượng TomTatBAAdaper
        /// </summary>
        public TomTatBAAdaper()
        {
            // Every command in this class runs on this shared connection. Its state, including any
            // transaction begun on it as in updateTomTatKQ, is therefore shared with all other
            // code that uses ClsConnection.conn.
            bsConn = LibraryApp.ClsConnection.conn;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal; for example
        /// a'b becomes a''b. A null input returns null, and C# concatenation turns that null into
        /// nothing, so the filter ends up comparing the column against ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Lấy thông tin tóm tắt bệnh án
        /// </summary>
        public Hashtable GetTomTatBA(string pMaBN, string pMaBA)
        {
            // Returns at most one summary row for the record. The row must have noitru 1 and must
            // not be flagged deleted. A null noitru is read as 0, so it never matches, while a
            // null xoa is read as 0 and so counts as not deleted.
            string strSQL =

   @" select *
      from current.tomtatba
      where mabn = '" + EscapeSql(pMaBN) + @"'
      and maba = '" + EscapeSql(pMaBA) + @"'
      and COALESCE(noitru,0) = 1
      and COALESCE(xoa,0) = 0";

            Hashtable htbl = GetOneRow(strSQL);
            return htbl;
        }

        /// <summary>
        /// Inserts one summary row with the noitru value the caller gives. Nothing checks for an
        /// existing row with the same mabn, maba and noitru, and xoa is not in the column list.
        /// </summary>
        public void InsertTomTatBA(string pMaBN, string pMaBA, string pQtcdoan,
         string PQtdtri, string pTinhtrangrv, string pHuongdt,
         int pNoitru, DateTime pNgayLap, string pMaNV)
        {
            #region query
            String insertString =
      @" INSERT INTO current.tomtatba (mabn, maba, qtcdoan, qtdtri,
                           tinhtrangrv, huongdt, noitru,ngaylap, manv )
         VALUES (:mabn, :maba, :qtcdoan,  :qtdtri,
         :tinhtrangrv, :huongdt, :noitru,:ngaylap, :manv)";
            #endregion
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(insertString, bsConn);
                // Parameters are matched to the :placeholders by name, so the order of these Add
                // calls does not need to follow the order in the SQL text.
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add("qtcdoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pQtcdoan;
                cmd.Parameters.Add("qtdtri", NpgsqlTypes.NpgsqlDbType.Varchar).Value = PQtdtri;
                cmd.Parameters.Add("tinhtrangrv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTinhtrangrv;
                cmd.Parameters.Add("huongdt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHuongdt;
                cmd.Parameters.Add("noitru", NpgsqlTypes.NpgsqlDbType.Integer).Value = pNoitru;
                cmd.Parameters.Add("manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                // Because the parameter is typed as Date, only the calendar date of pNgayLap is
                // sent and the time of day is dropped.
                cmd.Parameters.Add("ngaylap", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayLap;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Rethrows so that any database failure reaches the caller, which must handle it.
                throw ex;
            }
        }

        /// <summary>
        /// Overwrites the text fields, date and staff code on every row that matches mabn, maba and
        /// noitru. There is no id in the WHERE clause, so more than one row can change if several
        /// share that key.
        /// </summary>
        public void UpdateTomTatBA(string pMaBN, string pMaBA, string pQtcdoan,
         string PQtdtri, string pTinhtrangrv, string pHuongdt,
         int pNoitru, DateTime pNgayLap, string pMaNV)
        {
            #region query
            // noitru is set from the same parameter it is matched on, so a matched row keeps its
            // noitru value and this statement cannot move a row to another noitru.
            String sqlString =

     @" UPDATE  current.tomtatba  
         SET  qtcdoan = :qtcdoan, 
              qtdtri = :qtdtri, 
              tinhtrangrv = :tinhtrangrv, 
              huongdt = :huongdt, 
              ngaylap = :ngaylap, 
              manv = :manv, 
              noitru = :noitru
         WHERE  mabn = :mabn
               AND maba = :maba
               AND noitru = :noitru ";
            #endregion
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sqlString, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add("qtcdoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pQtcdoan;
                cmd.Parameters.Add("qtdtri", NpgsqlTypes.NpgsqlDbType.Varchar).Value = PQtdtri;
                cmd.Parameters.Add("tinhtrangrv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTinhtrangrv;
                cmd.Parameters.Add("huongdt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHuongdt;
                cmd.Parameters.Add("noitru", NpgsqlTypes.NpgsqlDbType.Integer).Value = pNoitru;
                cmd.Parameters.Add("manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add("ngaylap", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayLap;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Physically removes every row for the record with the given noitru, including rows
        /// already flagged with xoa = 1. This differs from DeleteTomTatDieuTri, which only sets the
        /// flag.
        /// </summary>
        public void DeleteTomTatBA(string pMaBN, string pMaBA, int pNoitru)
        {
            #region query
            String sqlstring =
      @" DELETE FROM current.tomtatba
         WHERE  mabn = :mabn
               AND maba = :maba
               AND noitru = :noitru ";
            #endregion

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sqlstring, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add("noitru", NpgsqlTypes.NpgsqlDbType.Integer).Value = pNoitru;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Lấy thông tin đợt điều trị nội trú
        /// </summary>
        public Hashtable getThongTinDieuTri(string mabn, string maba, string makb)
        {
            // Builds one row describing an inpatient stay from bnnoitru, keyed by mabn, maba and
            // makb. The LEFT JOINs still return the stay's own columns, with nulls for the joined
            // ones, when a patient, registration or unit row is missing.
            String strSQL = "";
            Hashtable htbl = new Hashtable();
            try
            {
                strSQL = "";
                // With PostgreSQL ||, a null holot or ten makes the whole hoten null rather than a
                // partial name.
                strSQL += " SELECT nt.mabn, nt.maba, nt.makb, bn.holot || ' ' || bn.ten as hoten, bn.ngaysinh, dk.tuoi, ";
                strSQL += "     dk.dvttuoi, nt.ravien, bn.gioitinh, nt.ngayvv, ";
                // Prefers diachinoict and falls back to diachi when it is null or ''. For example,
                // diachinoict '' with diachi 'X' gives 'X'.
                strSQL += "     CASE WHEN  COALESCE(bn.diachinoict,'') = '' THEN bn.diachi ELSE bn.diachinoict END AS diachi, ";
                // A null gioitinh is coalesced to 0 and so shows as 'Nữ '. Only 1 gives 'Nam', and
                // any other value, for example 2, gives 'Không xác định'.
                strSQL += "     CASE WHEN COALESCE(bn.gioitinh, 0) = 0 THEN 'Nữ ' ";
                strSQL += "          WHEN COALESCE(bn.gioitinh, 0) = 1 THEN 'Nam' ";
                strSQL += "          ELSE 'Không xác định' END AS gtinh, ";
                strSQL += "     nt.madv, dv.tendv, nt.buong, nt.sogiuong, nt.maicd, nt.kqcdoan, nt.maicdp, nt.kqcdoanp ";
                strSQL += " FROM current.bnnoitru nt ";
                strSQL += "     LEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
                strSQL += "     LEFT JOIN current.psdangky dk ON nt.mabn = dk.mabn AND nt.maba = dk.maba AND nt.makb = dk.makb ";
                strSQL += "     LEFT JOIN current.dmdonvi dv ON nt.madv = dv.madv ";
                strSQL += " WHERE nt.mabn = '" + EscapeSql(mabn) + "' ";
                strSQL += "  AND nt.maba = '" + EscapeSql(maba) + "' ";
                strSQL += "  AND nt.makb = '" + EscapeSql(makb) + "'";
                strSQL += " ";
                htbl = GetOneRow(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return htbl;
        }

        /// <summary>
        /// Lấy danh sách tóm tắt bệnh án
        /// </summary>
        public DataTable getDanhsach(string mabn, string maba, string makb)
        {
            // Lists the record's noitru 2 summary rows that are not flagged deleted, each with the
            // unit name found by matching makhoa to dmdonvi. There is no ORDER BY, so the row
            // order is whatever the database returns.
            String strSQL = "";
            DataTable dt = new DataTable();
            try
            {
                strSQL = "";
                // ba.* includes the id column that UpdateTomTatDieuTri and DeleteTomTatDieuTri
                // take as pID.
                strSQL += " SELECT ba.*, dv.tendv";
                strSQL += " FROM current.tomtatba ba ";
                strSQL += "     LEFT JOIN current.dmdonvi dv ON ba.makhoa = dv.madv ";
                strSQL += " WHERE ba.mabn = '" + EscapeSql(mabn) + "' ";
                strSQL += "  AND ba.maba = '" + EscapeSql(maba) + "' ";
                strSQL += "  AND COALESCE(ba.noitru, 0) = 2 ";
                strSQL += "  AND COALESCE(ba.xoa, 0) = 0 ";
                strSQL += " ";
                dt = GetTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Adds one summary row that also carries room, bed, department (makhoa) and ICD diagnosis
        /// fields. getDanhsach only lists such rows when pNoitru is 2, and it uses makhoa to look
        /// up the unit name. id is not supplied here, so its value comes from the table.
        /// </summary>
        public void InsertTomTatDieuTri(string pMaBN, string pMaBA, string pDienBienCLS, string pXetNghiem, string pQtdtri, string pDanhGia, string pHuongdt,
         int pNoitru, DateTime pNgayLap, string pMaNV, string pBuong, string pGiuong, string pMakhoa, string pMaicd, string pKqcdoan, string pMaicdp, string pKqcdoanp)
        {
            try
            {
                #region query
                String insertString = @" INSERT INTO current.tomtatba (mabn, maba, dienbiencls, xetnghiem, qtdtri, danhgia, huongdt, noitru,ngaylap, manv,buong, giuong, makhoa, maicd,kqcdoan, maicdp, kqcdoanp )
         VALUES (:mabn, :maba, :dienbiencls,  :xetnghiem, :qtdtri, :danhgia, :huongdt, :noitru,:ngaylap, :manv,:buong, :giuong, :makhoa, :maicd,:kqcdoan, :maicdp, :kqcdoanp)";
                #endregion
                NpgsqlCommand cmd = new NpgsqlCommand(insertString, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add("dienbiencls", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDienBienCLS;
                cmd.Parameters.Add("xetnghiem", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pXetNghiem;
                cmd.Parameters.Add("qtdtri", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pQtdtri;
                cmd.Parameters.Add("danhgia", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDanhGia;
                cmd.Parameters.Add("huongdt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHuongdt;

                cmd.Parameters.Add("noitru", NpgsqlTypes.NpgsqlDbType.Integer).Value = pNoitru;
                cmd.Parameters.Add("manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                // Typed as Date, so any time of day in pNgayLap is dropped.
                cmd.Parameters.Add("ngaylap", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayLap;

                cmd.Parameters.Add("buong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBuong;
                cmd.Parameters.Add("giuong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pGiuong;
                cmd.Parameters.Add("makhoa", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMakhoa;

                cmd.Parameters.Add("maicd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaicd;
                cmd.Parameters.Add("kqcdoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKqcdoan;
                cmd.Parameters.Add("maicdp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaicdp;
                cmd.Parameters.Add("kqcdoanp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKqcdoanp;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Changes five text columns on a single row picked by id. mabn, maba and noitru must also
        /// match, so an id that belongs to another record or another noitru updates nothing and
        /// raises no error.
        /// </summary>
        public void UpdateTomTatDieuTri(string pMaBN, string pMaBA, string pDienBienCLS, string pXetNghiem, string pQtdtri, string pDanhGia, string pHuongdt,
         int pNoitru, DateTime pNgayLap, string pMaNV, int pID)
        {
            #region query
            String sqlString =
     @" UPDATE  current.tomtatba  
         SET  dienbiencls = :dienbiencls, 
              xetnghiem = :xetnghiem, 
              qtdtri = :qtdtri, 
              danhgia = :danhgia, 
              huongdt = :huongdt
         WHERE  mabn = :mabn
               AND maba = :maba
               AND id = :id
               AND noitru = :noitru ";
            #endregion
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sqlString, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add("dienbiencls", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDienBienCLS;
                cmd.Parameters.Add("xetnghiem", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pXetNghiem;
                cmd.Parameters.Add("qtdtri", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pQtdtri;
                cmd.Parameters.Add("danhgia", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDanhGia;
                cmd.Parameters.Add("huongdt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHuongdt;
                cmd.Parameters.Add("noitru", NpgsqlTypes.NpgsqlDbType.Integer).Value = pNoitru;
                cmd.Parameters.Add("manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add("ngaylap", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayLap;
                cmd.Parameters.Add("id", NpgsqlTypes.NpgsqlDbType.Integer).Value = pID;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Soft delete: the row stays in the table with xoa = 1. getDanhsach, GetTomTatBA and
        /// checkEXIST_BN then skip it. Running this again on the same row just sets 1 again.
        /// </summary>
        public void DeleteTomTatDieuTri(string pMaBN, string pMaBA, int pNoitru, int pID)
        {
            #region query
            String strSQL = @" UPDATE current.tomtatba
        SET  xoa = 1
         WHERE  mabn = :mabn
               AND maba = :maba
               AND id = :id
               AND noitru = :noitru ";
            #endregion

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add("noitru", NpgsqlTypes.NpgsqlDbType.Integer).Value = pNoitru;
                cmd.Parameters.Add("id", NpgsqlTypes.NpgsqlDbType.Integer).Value = pID;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the inpatient row for a stay only when namvien is 1 and ravien is above 0. A
        /// null ravien counts as 0 and is excluded. Rows flagged with xoa are excluded too.
        /// </summary>
        public Hashtable getTomTatKQ_CLS(String pMaBN, String pMaBA, String pMaKB)
        {
            String strSQL = "";
            Hashtable htbl = new Hashtable();
            try
            {
                strSQL += " SELECT nt.*, ";
                strSQL += "        bn.diachi, ";
                strSQL += "        bn.manghe, ";
                strSQL += "        nn.tennghe, ";
                // Builds the diagnosis label; for example, maicd 'A' and kqcdoanxml 'B' give '[A]
                // B'. If either value is null, PostgreSQL || makes the whole chandoan null.
                strSQL += "        '[' ";
                strSQL += "        || nt.maicd ";
                strSQL += "        || '] ' ";
                strSQL += "        || nt.kqcdoanxml AS chandoan ";
                strSQL += " FROM   CURRENT.bnnoitru nt ";
                strSQL += "        LEFT JOIN CURRENT.dmbenhnhan bn ON nt.mabn = bn.mabn ";
                strSQL += "        LEFT JOIN CURRENT.dmnghe nn ON bn.manghe = nn.manghe ";
                strSQL += " WHERE  nt.mabn = '" + EscapeSql(pMaBN) + "' ";
                strSQL += "        AND nt.maba = '" + EscapeSql(pMaBA) + "' ";
                strSQL += "        AND nt.makb = '" + EscapeSql(pMaKB) + "' ";
                strSQL += "        AND COALESCE(nt.namvien, 0) = 1 ";
                strSQL += "        AND COALESCE(nt.ravien, 0) > 0 ";
                strSQL += "        AND COALESCE(nt.xoa, 0) = 0 ";
                htbl = GetOneRow(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return htbl;
        }

        /// <summary>
        /// Writes dienbien and tomtat_kq into the bnnoitru row for the stay and records an audit
        /// entry. Both happen in one transaction, so they commit together or not at all.
        /// </summary>
        public void updateTomTatKQ(string pMaBN, string pMaBA, string pMaKB, string pDienBien, string pTomTat_KQ,
      string pTaiKhoan, string pTenMay, string pModule, string pHoTen, DateTime pNgayChinh)
        {
            string strSQL = @" UPDATE current.bnnoitru 
        SET  dienbien = :dienbien, 
             tomtat_kq = :tomtat_kq
         WHERE  mabn = :mabn
               AND maba = :maba
               AND makb = :makb ";
            // The transaction is begun outside the try, so if BeginTransaction itself fails the
            // exception is thrown directly and there is nothing to roll back.
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(strSQL, bsConn);
                dbCommand.Parameters.AddWithValue("mabn", pMaBN);
                dbCommand.Parameters.AddWithValue("maba", pMaBA);
                dbCommand.Parameters.AddWithValue("makb", pMaKB);
                dbCommand.Parameters.AddWithValue("dienbien", pDienBien);
                dbCommand.Parameters.AddWithValue("tomtat_kq", pTomTat_KQ);

                // Enlists the update in trans, so the later Commit or Rollback covers it together
                // with the log entry written through the same trans.
                dbCommand.Transaction = trans;
                dbCommand.ExecuteNonQuery();
                // The log text joins maba, the name, the two new values and this machine's host
                // name. For example, maba 'M', name 'N', dienbien 'd' and tomtat_kq 'k' give 'M. N
                // . d;k (host)'.
                ClsOtherMethods.GhiNhatKy(pTaiKhoan, pTenMay, "Cập nhật diễn biến, tóm tắt CLS sau khi BN ra viện", "",
                    pModule, pMaBA + ". " + pHoTen + " . " +
                             pDienBien + ";" + pTomTat_KQ + " (" + Dns.GetHostName() + ")", trans);
                // Commits only after both the update and the log write have succeeded.
                trans.Commit();
            }
            catch (Exception ex)
            {
                // Undoes the bnnoitru update when the update or the log write fails, then passes
                // the exception on.
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Gathers, in one row, the patient, registration, address, diagnosis, summary and outcome
        /// fields for a discharged stay. It uses the same namvien = 1 and ravien &gt; 0 conditions
        /// as getTomTatKQ_CLS.
        /// </summary>
        public Hashtable getTomTatBA_TT32(String pMaBN, String pMaBA, String pMaKB)
        {
            Hashtable htbl = new Hashtable();
            String strSQL = "";
            try
            {
                strSQL += " SELECT nt.mabn, ";
                strSQL += "        nt.maba, ";
                strSQL += "        nt.makb, ";
                strSQL += "        bn.holot || ' ' || bn.ten AS hoten, ";
                strSQL += "        bn.ngaysinh, ";
                strSQL += "        dk.tuoi, ";
                strSQL += "        bn.gioitinh, ";
                // No COALESCE here, so a null gioitinh fails both tests and gives 'Chưa xác định'.
                // This differs from getThongTinDieuTri, where null is shown as 'Nữ '.
                strSQL += "        CASE WHEN bn.gioitinh = 0 THEN 'Nữ ' ";
                strSQL += "        WHEN bn.gioitinh = 1 THEN 'Nam' ";
                strSQL += "        ELSE 'Chưa xác định' END as sgioitinh, ";
                strSQL += "        bn.manghe, ng.tennghe, ";
                strSQL += "        dk.dvttuoi, ";
                strSQL += "        dk.tuoi ";
                // Appends a unit to the age. For example, tuoi 5 with dvttuoi 2 gives '5 tháng',
                // and dvttuoi 1 gives '5 '. Any dvttuoi outside 1 to 3, including null, gives
                // '5lỗi'.
                strSQL += "        || CASE ";
                strSQL += "             WHEN dk.dvttuoi = 1 THEN ' ' ";
                strSQL += "             WHEN dk.dvttuoi = 2 THEN ' tháng' ";
                strSQL += "             WHEN dk.dvttuoi = 3 THEN ' ngày' ";
                strSQL += "             ELSE 'lỗi' ";
                strSQL += "           END                                                                                                         AS stuoi, ";
                // Strips the commune, district and province names, each optionally preceded by ',
                // ', from the end of the address, leaving the house-number part. For example, '12
                // Q, X, H, T' with tenxa X, tenhuyen H and tentinh T becomes '12 Q'. The names are
                // used as regular expression text, and concat treats a null name as ''.
                strSQL += "        Regexp_replace(bn.diachi, Concat('(?:, )?', xa.tenxa, '(?:, )?', xa.tenhuyen, '(?:, )?', xa.tentinh), '', 'g') AS sonha, ";
                strSQL += "        bn.diachi, ";
                strSQL += "        nt.mathe, ";
                strSQL += "        nt.ngaybd, ";
                strSQL += "        nt.ngaykt, ";
                strSQL += "        bn.cmnd, ";
                strSQL += "        bn.ngaycap, ";
                strSQL += "        bn.noicap, ";
                strSQL += "        bn.noict, ";
                strSQL += "        nt.ngayvv, ";
                strSQL += "        nt.ngayrv, ";
                strSQL += "        nt.lydovv, ";
                strSQL += "        nt.maicd, ";
                strSQL += "        nt.kqcdoan, ";
                strSQL += "        nt.maicdp, ";
                strSQL += "        nt.kqcdoanp, ";
                strSQL += "        nt.kqcdoanxml, ";
                strSQL += "        nt.maicdvv, ";
                strSQL += "        nt.kqcdoanvv, ";
                strSQL += "        nt.maicdpvv, ";
                strSQL += "        nt.kqcdoanpvv, ";
                strSQL += "        nt.dienbien, ";
                strSQL += "        bn.maxa, ";
                strSQL += "        xa.tenxa, ";
                strSQL += "        xa.tenhuyen, ";
                strSQL += "        xa.tentinh, ";
                strSQL += "        tt.qtbenhly, ";
                strSQL += "        tt.tsbenh, ";
                strSQL += "        tt.dhlamsang, ";
                strSQL += "        nt.tomtat_kq, ";
                strSQL += "        tt.ppdieutri, ";
                strSQL += "        tt.ppdieutri_ghichu, ";
                strSQL += "        tt.pttt, ";
                strSQL += "        tt.pttt_ghichu, ";
                strSQL += "        tt.huongdt, ";
                // ketqua is never null: a missing dmketqua row or a null ma_medisoft becomes ''.
                strSQL += "        nt.makq, kq.tenkq, COALESCE(kq.ma_medisoft,'') as ketqua, bn.madt, dt.tendt ";
                strSQL += " FROM   CURRENT.bnnoitru nt ";
                strSQL += "        LEFT JOIN CURRENT.tomtatba tt ON nt.mabn = tt.mabn AND nt.maba = tt.maba ";
                strSQL += "        LEFT JOIN CURRENT.dmbenhnhan bn ON nt.mabn = bn.mabn ";
                strSQL += "        LEFT JOIN CURRENT.psdangky dk ON nt.mabn = dk.mabn AND nt.maba = dk.maba AND nt.makb = dk.makb ";
                strSQL += "        LEFT JOIN CURRENT.dmxa4750 xa ON bn.maxa = xa.id ";
                strSQL += "        LEFT JOIN current.dmnghe ng ON bn.manghe = ng.manghe ";
                strSQL += "        LEFT JOIN current.dmketqua kq ON nt.makq = kq.makq ";
                strSQL += "        LEFT JOIN current.dmdantoc dt ON bn.madt = dt.madt ";
                strSQL += " WHERE  nt.mabn = '" + EscapeSql(pMaBN) + "' ";
                strSQL += "        AND nt.maba = '" + EscapeSql(pMaBA) + "' ";
                strSQL += "        AND nt.makb = '" + EscapeSql(pMaKB) + "' ";
                strSQL += "        AND COALESCE(nt.namvien, 0) = 1 ";
                strSQL += "        AND COALESCE(nt.ravien, 0) > 0 ";
                strSQL += "        ";
                htbl = GetOneRow(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return htbl;
        }

        /// <summary>
        /// Kiem tra benh an da ton tai hay chua
        /// </summary>

        public bool checkEXIST_BN(String mabn, String maba)
        {
            // Returns true when the record has at least one summary row not flagged deleted,
            // whatever its noitru.
            bool vR = false;
            try
            {
                String strsql = " SELECT EXISTS (" +
                                " SELECT * FROM current.tomtatba " +
                                        " WHERE  mabn = :mabn" +
                                        " AND maba = :maba" +
                                         " AND COALESCE(xoa,0) = 0 )";
                var cmd = new Npgsql.NpgsqlCommand(strsql, bsConn);
                // A null key is sent as '', so the parameter always has a value and the query
                // matches rows whose key is ''.
                cmd.Parameters.AddWithValue("mabn", mabn ?? "");
                cmd.Parameters.AddWithValue("maba", maba ?? "");
                // SELECT EXISTS always returns exactly one boolean row, so ExecuteScalar has a
                // value for Convert.ToBoolean.
                vR = Convert.ToBoolean(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return vR;
        }

        /// <summary>
        /// Inserts a summary row holding the TT32 fields: medical history, illness history,
        /// clinical signs, the treatment and surgery codes with their notes, the care plan, staff
        /// code and date. noitru comes from the caller, and nothing checks for an existing row
        /// beforehand.
        /// </summary>
        public void InsertTomTatDieuTri_TT32(string pMaBN, string pMaBA, string pQTBenhLy, string pTSBenh, string pDauHieuLS,
                                                          int pPPDT, string pPPDT_GhiChu, int pPPPT, string pPPPT_GhiChu,
                                                          int pNoitru, DateTime pNgayLap, string pHuongDT, string pMaNV)
        {
            #region query
            String insertString =
      @" INSERT INTO current.tomtatba (mabn,
                                    maba, 
                                    qtbenhly, 
                                    tsbenh, 
                                    dhlamsang,
                                    ppdieutri, 
                                    ppdieutri_ghichu, 
                                    pttt, 
                                    huongdt,
                                    pttt_ghichu, 
                                    noitru,
                                    manv,
                                    ngaylap)
         VALUES (:mabn,
                 :maba, 
                 :qtbenhly,
                 :tsbenh,
                 :dhlamsang,
                 :ppdieutri,
                 :ppdieutri_ghichu, 
                 :pttt,
                 :huongdt,
                 :pttt_ghichu,
                 :noitru,
                 :manv,
                 :ngaylap)";
            #endregion
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(insertString, bsConn);
                // AddWithValue infers each database type from the .NET value, unlike the older
                // methods, which fix Varchar, Integer and Date. This means pNgayLap is sent as a
                // full DateTime rather than as a date.
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("maba", pMaBA);
                cmd.Parameters.AddWithValue("qtbenhly", pQTBenhLy);
                cmd.Parameters.AddWithValue("tsbenh", pTSBenh);
                cmd.Parameters.AddWithValue("dhlamsang", pDauHieuLS);
                cmd.Parameters.AddWithValue("ppdieutri", pPPDT);
                cmd.Parameters.AddWithValue("ppdieutri_ghichu", pPPDT_GhiChu);
                cmd.Parameters.AddWithValue("pttt", pPPPT);
                cmd.Parameters.AddWithValue("huongdt", pHuongDT);
                cmd.Parameters.AddWithValue("pttt_ghichu", pPPPT_GhiChu);
                cmd.Parameters.AddWithValue("noitru", pNoitru);
                cmd.Parameters.AddWithValue("manv", pMaNV);
                cmd.Parameters.AddWithValue("ngaylap", pNgayLap);
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Updates the TT32 fields, staff code and date on every row that matches mabn, maba and
        /// noitru. Like UpdateTomTatBA, it has no id in the WHERE clause, and the matched rows keep
        /// their noitru.
        /// </summary>
        public void UpdateTomTatDieuTri_TT32(string pMaBN, string pMaBA, string pQTBenhLy, string pTSBenh, string pDauHieuLS,
                                                          int pPPDT, string pPPDT_GhiChu, int pPPPT, string pPPPT_GhiChu,
                                                          int pNoitru, DateTime pNgayLap, string pHuongDT, string pMaNV)
        {
            #region query
            String sqlString =
     @" UPDATE  current.tomtatba  
        SET qtbenhly   =:qtbenhly,  
        tsbenh =:tsbenh,  
        dhlamsang =:dhlamsang,  
        ppdieutri =:ppdieutri,  
        ppdieutri_ghichu=:ppdieutri_ghichu,  
        pttt = :pttt,  
        huongdt =:huongdt,      
        pttt_ghichu=:pttt_ghichu,  
        manv=:manv,  
        ngaylap =:ngaylap
         WHERE  mabn = :mabn
               AND maba = :maba
               AND noitru = :noitru ";
            #endregion
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sqlString, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("maba", pMaBA);
                cmd.Parameters.AddWithValue("qtbenhly", pQTBenhLy);
                cmd.Parameters.AddWithValue("tsbenh", pTSBenh);
                cmd.Parameters.AddWithValue("dhlamsang", pDauHieuLS);
                cmd.Parameters.AddWithValue("ppdieutri", pPPDT);
                cmd.Parameters.AddWithValue("ppdieutri_ghichu", pPPDT_GhiChu);
                cmd.Parameters.AddWithValue("pttt", pPPPT);
                cmd.Parameters.AddWithValue("huongdt", pHuongDT);
                cmd.Parameters.AddWithValue("pttt_ghichu", pPPPT_GhiChu);
                cmd.Parameters.AddWithValue("noitru", pNoitru);
                cmd.Parameters.AddWithValue("manv", pMaNV);
                cmd.Parameters.AddWithValue("ngaylap", pNgayLap);
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs the same hard DELETE as DeleteTomTatBA. It removes every row for the record with
        /// the given noitru, including rows already flagged with xoa.
        /// </summary>
        public void DeleteTomTatBA_TT32(string pMaBN, string pMaBA, int pNoitru)
        {
            #region query
            String sqlstring =
      @" DELETE FROM current.tomtatba
         WHERE  mabn = :mabn
               AND maba = :maba
               AND noitru = :noitru ";
            #endregion

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sqlstring, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add("noitru", NpgsqlTypes.NpgsqlDbType.Integer).Value = pNoitru;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
