/*
 * Reads and maintains two catalogues of numbered books in PostgreSQL, using the shared connection
 * taken from LibraryApp.ClsConnection: current.dmquyencs, checked against issued numbers in
 * current.ttcon, and current.dmquyentv, checked against current.bnnoitru. Catalogue changes go
 * through a public entry point that opens a transaction on bsConn, calls a private insert, update
 * or delete helper, then commits, or rolls back and rethrows. The KiemTra methods answer yes/no
 * questions with COUNT or row queries. The getMaxSo methods propose the next number, and getCSXoa
 * lists numbers skipped inside books that are in use. Number fields travel as six-digit
 * zero-padded strings and are compared numerically in SQL.
 */
using System;
using System.Windows.Forms;
using System.Data;
using Npgsql;
using NpgsqlTypes;
using LibraryApp;
namespace DataAccess.Adapter
{
    /// <summary>
    /// Inherits GetTable and the bsConn field from PgFunctions; every query below runs on that one
    /// connection.
    /// </summary>
    public class GiayChungSinhAdapter : PgFunctions
    {
        public GiayChungSinhAdapter()
            : base()
        {
            // No method in this class opens or closes this connection, so it must already be open
            // when any of them runs.
            this.bsConn = LibraryApp.ClsConnection.conn;
        }

        public DataTable getDMQuyenCS()
        {
            string strSql = "";
            // sudung is returned as a boolean: NULL and 0 give false, and any other stored value
            // gives true.
            strSql += " SELECT quyen, kyhieu, tuso, denso, sohientai, CASE WHEN COALESCE(sudung,0) = 0 THEN false ELSE true END as sudung ";
            strSql += " FROM current.dmquyencs ";
            strSql += " ORDER BY quyen ";

            // Rows come back sorted by quyen, so the order follows the book code as stored, not
            // the numeric range.
            return base.GetTable(strSql);
        }

        public DataTable getCSXoa()
        {
            string strSql = "";
            strSql = "";                        
            // quyen_range holds one row per book in use, spanning from its first number up to the
            // number before sohientai, which is treated as the range already handed out.
            strSql += " WITH quyen_range AS ( ";
            strSql += "    SELECT ";
            strSql += "        quyen, ";
            strSql += "        kyhieu, ";
            strSql += "        tuso::int AS start_no, ";
            // end_no is sohientai minus one; for example, tuso '000001' and sohientai '000006'
            // give the range 1 to 5. If sohientai is not above tuso, the range is empty and the
            // book adds no rows.
            strSql += "        sohientai::int - 1  AS end_no ";
            strSql += "    FROM CURRENT.dmquyencs ";
            strSql += "    WHERE COALESCE(sudung, 0) = 1 ";
            strSql += " ), ";
            // used_numbers lists each number actually recorded in ttcon for books whose sudung is
            // 1, converted to int so it can be matched against the generated series.
            strSql += " used_numbers AS ( ";
            strSql += "    SELECT ";
            strSql += "        tt.quyen, ";
            strSql += "        tt.so::int AS so_int ";
            strSql += "    FROM CURRENT.ttcon tt ";
            strSql += "    	INNER JOIN CURRENT.dmquyencs cs ON tt.quyen = cs.quyen AND cs.sudung = 1 ";
            // Unlike the other queries here, xoa is compared without COALESCE, so a ttcon row
            // whose xoa is NULL is not counted as used.
            strSql += "    WHERE xoa = 0 ";
            strSql += "    ORDER BY tt.quyen, tt.so::int ";
            strSql += " ), ";
            strSql += " missing AS ( ";
            strSql += "    SELECT ";
            strSql += "        q.quyen, ";
            strSql += "        q.kyhieu, ";
            strSql += "        gs AS missing_no ";
            strSql += "    FROM quyen_range q ";
            // generate_series expands each book's range into one row per number; LATERAL lets the
            // series read start_no and end_no from the same row.
            strSql += "    CROSS JOIN LATERAL generate_series(q.start_no, q.end_no) AS gs ";
            strSql += "    LEFT JOIN used_numbers u ";
            strSql += "           ON u.quyen = q.quyen ";
            strSql += "          AND u.so_int = gs ";
            // Only numbers with no matching used row survive. For example, range 1 to 5 with used
            // 1, 2 and 4 leaves 3 and 5.
            strSql += "    WHERE u.so_int IS NULL ";
            strSql += " ) ";
            strSql += " SELECT ";
            strSql += "    quyen, kyhieu, ";
            // The missing number is padded back to six digits, so 3 becomes '000003', matching how
            // numbers are stored.
            strSql += "    LPAD(missing_no::text, 6, '0') AS so_bi_thieu ";
            strSql += " FROM missing ";
            strSql += " ORDER BY quyen, missing_no ";

            strSql = strSql ?? "";
            return base.GetTable(strSql);
        }

        /// <summary>
        /// Single entry point for catalogue edits: loai picks the action, and all of it runs inside
        /// one transaction on bsConn.
        /// </summary>
        public void insertQuyenCS(int loai, string quyen, string kyhieu, string tuso, string denso, string sohientai, int sudung)
        {
            NpgsqlTransaction pTrans = bsConn.BeginTransaction();
            try
            {
                // All three numbers are left-padded to six digits, so '45' becomes '000045'.
                // Values already six or more characters long pass through unchanged.
                string strtuso = tuso.PadLeft(6, '0');
                string strdenso = denso.PadLeft(6, '0');
                string strsohientai = sohientai.PadLeft(6, '0');
                // loai 0 updates, 1 inserts and 2 deletes. Any other value matches no branch, so
                // the transaction commits with no change.
                if (loai == 0)
                {
                    updateQuyenCS(quyen, kyhieu, strtuso, strdenso, strsohientai, sudung, pTrans);
                }
                else if (loai == 1)
                {
                    insertQuyenCS(quyen, kyhieu, strtuso, strdenso, strsohientai, sudung, pTrans);
                }
                else if (loai == 2)
                {
                    deleteQuyenCS(quyen, kyhieu, pTrans);
                }

                pTrans.Commit();
            }
            catch (Exception ex)
            {
                // On any failure the transaction is rolled back before the exception is rethrown,
                // so the caller never sees a half-applied edit on this path.
                pTrans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Public wrapper that records a new current number for a book inside its own transaction.
        /// </summary>
        public void updateQuyenCS(string quyen, string sohientai)
        {
            NpgsqlTransaction pTrans = bsConn.BeginTransaction();
            try
            {
                updateQuyenCS(quyen, sohientai, pTrans);
                pTrans.Commit();
            }
            catch (Exception ex)
            {
                pTrans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Compares the proposed current number with the book's last number (denso). Once the
        /// proposed number passes denso, the book is marked as no longer in use instead of storing
        /// the number.
        /// </summary>
        private void updateQuyenCS(string quyen, string sohientai, NpgsqlTransaction pTrans)
        {
            string strSql = "";
            string strCheck = "";
            try
            {
                strCheck = " SELECT denso FROM current.dmquyencs WHERE quyen = :quyen ";
                NpgsqlCommand pCommand = new NpgsqlCommand(strCheck, bsConn);
                pCommand.Parameters.AddWithValue(":quyen", quyen);
                pCommand.Parameters.AddWithValue(":sohientai", sohientai);

                // ExecuteScalar returns null when no book has this quyen; Convert.ToInt32 turns
                // that into 0, which matches neither branch below.
                int intdenso = Convert.ToInt32(pCommand.ExecuteScalar());
                if (intdenso > 0)
                {
                    int intSoHienTai = Convert.ToInt32(sohientai);
                    // Both sides are compared as integers, so '000051' is 51. With denso 50, a
                    // proposed 51 switches sudung to 0, while 50 is still stored as sohientai.
                    if (intSoHienTai > intdenso)
                    {
                        strSql = "";
                        strSql += " UPDATE current.dmquyencs SET ";
                        strSql += "   sudung = 0 ";
                        strSql += " WHERE quyen = :quyen ";
                    }
                    else
                    {
                        strSql = "";
                        strSql += " UPDATE current.dmquyencs SET ";
                        strSql += "   sohientai = :sohientai ";
                        strSql += " WHERE quyen = :quyen ";
                    }
                }

                // Whichever statement was chosen runs here with both parameters bound; the SQL
                // text refers only to the names it needs.
                NpgsqlCommand spCommand = new NpgsqlCommand(strSql, bsConn);
                spCommand.Parameters.AddWithValue(":quyen", quyen);
                spCommand.Parameters.AddWithValue(":sohientai", sohientai);
                spCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void insertQuyenCS(string quyen, string kyhieu, string tuso, string denso, string sohientai, int sudung, NpgsqlTransaction pTrans)
        {
            string strSql = "";
            try
            {               
                strSql = "";
                // Adds a new book row with all six columns. The numbers arrive already padded by
                // the public insertQuyenCS.
                strSql += " INSERT INTO current.dmquyencs (quyen, kyhieu, tuso, denso, sohientai, sudung) ";
                strSql += " VALUES( :quyen, :kyhieu, :tuso, :denso, :sohientai, :sudung) ";
                NpgsqlCommand spCommand = new NpgsqlCommand(strSql, bsConn);
                spCommand.Parameters.AddWithValue(":quyen", quyen);
                spCommand.Parameters.AddWithValue(":kyhieu", kyhieu);
                spCommand.Parameters.AddWithValue(":tuso", tuso);
                spCommand.Parameters.AddWithValue(":denso", denso);
                spCommand.Parameters.AddWithValue(":sohientai", sohientai);
                spCommand.Parameters.AddWithValue(":sudung", sudung);
                spCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void updateQuyenCS(string quyen, string kyhieu, string tuso, string denso, string sohientai, int sudung, NpgsqlTransaction pTrans)
        {
            string strSql = "";
            try
            {                
                strSql = "";
                // Overwrites the range, the current number and sudung of the book found by quyen;
                // quyen and kyhieu keep their stored values.
                strSql += " UPDATE current.dmquyencs SET ";
                strSql += "   tuso = :tuso, ";
                strSql += "   denso = :denso, ";
                strSql += "   sohientai = :sohientai, ";
                strSql += "   sudung = :sudung ";
                strSql += " WHERE quyen = :quyen ";
                NpgsqlCommand spCommand = new NpgsqlCommand(strSql, bsConn);
                spCommand.Parameters.AddWithValue(":quyen", quyen);
                spCommand.Parameters.AddWithValue(":tuso", tuso);
                spCommand.Parameters.AddWithValue(":denso", denso);
                spCommand.Parameters.AddWithValue(":sohientai", sohientai);
                spCommand.Parameters.AddWithValue(":sudung", sudung);
                spCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void deleteQuyenCS(string quyen, string kyhieu, NpgsqlTransaction pTrans)
        {
            string strSql = "";
            try
            {                
                strSql = "";
                // Deletes by quyen alone; the kyhieu argument does not narrow which row is
                // removed.
                strSql += " DELETE FROM current.dmquyencs ";
                strSql += " WHERE quyen = :quyen ";
                NpgsqlCommand spCommand = new NpgsqlCommand(strSql, bsConn);
                spCommand.Parameters.AddWithValue(":quyen", quyen);
                spCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns true when a non-deleted birth record other than the given maba already holds the
        /// same so and quyen.
        /// </summary>
        public bool KiemTraTrungGiayChungSinh(string mabame, string maba, string so, string quyen)
        {
            string strSql = "";
            bool ret = false;
            try
            {
                strSql = "";
                strSql += " SELECT maba, mabame, so, quyen ";
                strSql += " FROM current.ttcon ";
                strSql += " WHERE COALESCE(xoa, 0) = 0 ";
                // Excluding the record's own maba means re-saving the same record with its
                // existing number is not reported as a duplicate.
                strSql += "    AND maba != :maba ";
                // NULL so and quyen are compared as empty strings, so an empty argument matches
                // stored rows that have no value.
                strSql += "    AND COALESCE(so,'') = :so ";
                strSql += "    AND COALESCE(quyen,'') = :quyen ";

                NpgsqlCommand command = new NpgsqlCommand(strSql, bsConn);
                command.Parameters.AddWithValue(":mabame", mabame);
                command.Parameters.AddWithValue(":maba", maba);
                command.Parameters.AddWithValue(":so", so);
                command.Parameters.AddWithValue(":quyen", quyen);
                NpgsqlDataAdapter adapter = new NpgsqlDataAdapter();
                adapter.SelectCommand = command;
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                // Any matching row at all is enough to report a clash; the rows themselves are not
                // used further.
                if (dt.Rows.Count > 0)
                    ret = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// Returns true when at least one non-deleted ttcon row refers to this book.
        /// </summary>
        public bool KiemTraSuDungQuyenCS(string quyen)
        {
            string strSql = "";
            bool ret = false;
            try
            {
                strSql = "";
                strSql += " SELECT COUNT(1) ";
                strSql += " FROM current.ttcon ";
                strSql += " WHERE COALESCE(xoa, 0) = 0 ";
                strSql += "    AND COALESCE(quyen,'') = :quyen ";

                NpgsqlCommand command = new NpgsqlCommand(strSql, bsConn);                
                command.Parameters.AddWithValue(":quyen", quyen);
                // The count is read through Convert.ToInt16, and any value above zero means the
                // book has issued numbers.
                int intCount = Convert.ToInt16(command.ExecuteScalar());
                if (intCount > 0)
                    ret = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// Returns true only when the book is in use (sudung 1) and so falls inside its tuso to
        /// denso range, ends included.
        /// </summary>
        public bool KiemTraSoTrongQuyen(string so, string quyen)
        {
            string strSql = "";
            bool ret = false;
            try
            {
                strSql = "";
                strSql += " SELECT COUNT(1) ";
                strSql += " FROM current.dmquyencs ";
                strSql += " WHERE COALESCE(sudung, 0) = 1 ";
                // Casting to numeric lets '12' and '000012' compare equal. A so that is not
                // numeric makes PostgreSQL reject the cast, and the exception reaches the caller.
                strSql += "    AND :so::numeric BETWEEN tuso::numeric AND denso::numeric ";
                strSql += "    AND COALESCE(quyen,'') = :quyen ";

                NpgsqlCommand command = new NpgsqlCommand(strSql, bsConn);
                command.Parameters.AddWithValue(":so", so);
                command.Parameters.AddWithValue(":quyen", quyen);
                int intCount = Convert.ToInt16(command.ExecuteScalar());
                if (intCount > 0)
                    ret = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// Proposes the next number for a book from the largest number already recorded in ttcon.
        /// </summary>
        public string getMaxSoCS(string quyen)
        {
            string strSql = "";
            string ret = "";
            try
            {
                strSql = "";
                // With no matching rows, max gives NULL and COALESCE substitutes '0', so the first
                // proposal is '000001'.
                strSql += " SELECT COALESCE(max(so), '0') as so ";
                strSql += " FROM current.ttcon ";
                strSql += " WHERE COALESCE(xoa, 0) = 0 ";
                strSql += "    AND COALESCE(quyen,'') = :quyen ";

                NpgsqlCommand command = new NpgsqlCommand(strSql, bsConn);
                command.Parameters.AddWithValue(":quyen", quyen);

                // The stored maximum is parsed as a decimal, incremented and padded to six digits;
                // for example '000041' becomes 41, then 42, then '000042'.
                ret = (Convert.ToDecimal(command.ExecuteScalar()) + 1).ToString().PadLeft(6, '0');

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }

        //Tờ báo tử
        public DataTable getDMQuyenTV()
        {
            string strSql = "";
            // Same listing as getDMQuyenCS but read from dmquyentv, with sudung converted to a
            // boolean in the same way.
            strSql += " SELECT quyen, kyhieu, tuso, denso, sohientai, CASE WHEN COALESCE(sudung,0) = 0 THEN false ELSE true END as sudung ";
            strSql += " FROM current.dmquyentv ";
            strSql += " ORDER BY quyen ";

            return base.GetTable(strSql);
        }

        /// <summary>
        /// Counterpart of insertQuyenCS for dmquyentv: the same padding, the same loai codes and
        /// the same commit or rollback handling.
        /// </summary>
        public void insertQuyenTV(int loai, string quyen, string kyhieu, string tuso, string denso, string sohientai, int sudung)
        {
            NpgsqlTransaction pTrans = bsConn.BeginTransaction();
            try
            {
                string strtuso = tuso.PadLeft(6, '0');
                string strdenso = denso.PadLeft(6, '0');
                string strsohientai = sohientai.PadLeft(6, '0');
                // loai 0 updates, 1 inserts and 2 deletes. Any other value leaves the table as it
                // was.
                if (loai == 0)
                {
                    updateQuyenTV(quyen, kyhieu, strtuso, strdenso, strsohientai, sudung, pTrans);
                }
                else if (loai == 1)
                {
                    insertQuyenTV(quyen, kyhieu, strtuso, strdenso, strsohientai, sudung, pTrans);
                }
                else if (loai == 2)
                {
                    deleteQuyenTV(quyen, kyhieu, pTrans);
                }

                pTrans.Commit();
            }
            catch (Exception ex)
            {
                pTrans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Public wrapper that stores a new current number for a dmquyentv book inside its own
        /// transaction.
        /// </summary>
        public void updateQuyenTV(string quyen, string sohientai)
        {
            NpgsqlTransaction pTrans = bsConn.BeginTransaction();
            try
            {
                updateQuyenTV(quyen, sohientai, pTrans);
                pTrans.Commit();
            }
            catch (Exception ex)
            {
                pTrans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Unlike the CS version, this writes sohientai directly, with no comparison against denso
        /// and no change to sudung.
        /// </summary>
        private void updateQuyenTV(string quyen, string sohientai, NpgsqlTransaction pTrans)
        {
            string strSql = "";
            try
            {   
                strSql = "";
                strSql += " UPDATE current.dmquyentv SET ";
                strSql += "   sohientai = :sohientai ";
                strSql += " WHERE quyen = :quyen ";

                NpgsqlCommand spCommand = new NpgsqlCommand(strSql, bsConn);
                spCommand.Parameters.AddWithValue(":quyen", quyen);
                spCommand.Parameters.AddWithValue(":sohientai", sohientai);
                spCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private void insertQuyenTV(string quyen, string kyhieu, string tuso, string denso, string sohientai, int sudung, NpgsqlTransaction pTrans)
        {
            string strSql = "";
            try
            {
                strSql = "";
                // Inserts a new dmquyentv row; the numbers are already padded by the caller.
                strSql += " INSERT INTO current.dmquyentv (quyen, kyhieu, tuso, denso, sohientai, sudung) ";
                strSql += " VALUES( :quyen, :kyhieu, :tuso, :denso, :sohientai, :sudung) ";
                NpgsqlCommand spCommand = new NpgsqlCommand(strSql, bsConn);
                spCommand.Parameters.AddWithValue(":quyen", quyen);
                spCommand.Parameters.AddWithValue(":kyhieu", kyhieu);
                spCommand.Parameters.AddWithValue(":tuso", tuso);
                spCommand.Parameters.AddWithValue(":denso", denso);
                spCommand.Parameters.AddWithValue(":sohientai", sohientai);
                spCommand.Parameters.AddWithValue(":sudung", sudung);
                spCommand.ExecuteNonQuery(); 
            }
            catch (Exception ex)
            {
                throw ex;
            }            
        }

        private void updateQuyenTV(string quyen, string kyhieu, string tuso, string denso, string sohientai, int sudung, NpgsqlTransaction pTrans)
        {
            string strSql = "";
            try
            {
                strSql = "";
                // Overwrites the range, the current number and sudung of the book matched by
                // quyen; kyhieu is not changed.
                strSql += " UPDATE current.dmquyentv SET ";
                strSql += "   tuso = :tuso, ";
                strSql += "   denso = :denso, ";
                strSql += "   sohientai = :sohientai, ";
                strSql += "   sudung = :sudung ";
                strSql += " WHERE quyen = :quyen ";
                NpgsqlCommand spCommand = new NpgsqlCommand(strSql, bsConn);
                spCommand.Parameters.AddWithValue(":quyen", quyen);
                spCommand.Parameters.AddWithValue(":tuso", tuso);
                spCommand.Parameters.AddWithValue(":denso", denso);
                spCommand.Parameters.AddWithValue(":sohientai", sohientai);
                spCommand.Parameters.AddWithValue(":sudung", sudung);
                spCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }            
        }

        private void deleteQuyenTV(string quyen, string kyhieu, NpgsqlTransaction pTrans)
        {
            string strSql = "";
            try
            {   
                strSql = "";
                // Deletes by quyen alone; kyhieu has no effect on which row goes.
                strSql += " DELETE FROM current.dmquyentv ";
                strSql += " WHERE quyen = :quyen ";
                NpgsqlCommand spCommand = new NpgsqlCommand(strSql, bsConn);
                spCommand.Parameters.AddWithValue(":quyen", quyen);
                spCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }            
        }

        /// <summary>
        /// Returns true when a non-deleted bnnoitru row with different identifiers already holds
        /// the same so and quyen.
        /// </summary>
        public bool KiemTraTrungGiayBaoTu(string mabn, string maba, string so, string quyen)
        {
            string strSql = "";
            bool ret = false;
            try
            {
                strSql = "";
                strSql += " SELECT maba, mabn, so, quyen ";
                strSql += " FROM current.bnnoitru ";
                strSql += " WHERE COALESCE(xoa, 0) = 0 ";
                // Both maba and mabn must differ from the arguments, so a row sharing either one
                // with the current record is never reported as a clash.
                strSql += "    AND maba != :maba ";
                strSql += "    AND mabn != :mabn ";
                strSql += "    AND COALESCE(so,'') = :so ";
                strSql += "    AND COALESCE(quyen,'') = :quyen ";

                NpgsqlCommand command = new NpgsqlCommand(strSql, bsConn);
                command.Parameters.AddWithValue(":mabn", mabn);
                command.Parameters.AddWithValue(":maba", maba);
                command.Parameters.AddWithValue(":so", so);
                command.Parameters.AddWithValue(":quyen", quyen);
                NpgsqlDataAdapter adapter = new NpgsqlDataAdapter();
                adapter.SelectCommand = command;
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                if (dt.Rows.Count > 0)
                    ret = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// Returns true when any non-deleted bnnoitru row refers to this book.
        /// </summary>
        public bool KiemTraSuDungQuyenTV(string quyen)
        {
            string strSql = "";
            bool ret = false;
            try
            {
                strSql = "";
                strSql += " SELECT COUNT(1) ";
                strSql += " FROM current.bnnoitru ";
                strSql += " WHERE COALESCE(xoa, 0) = 0 ";
                strSql += "    AND COALESCE(quyen,'') = :quyen ";

                NpgsqlCommand command = new NpgsqlCommand(strSql, bsConn);
                command.Parameters.AddWithValue(":quyen", quyen);
                int intCount = Convert.ToInt16(command.ExecuteScalar());
                if (intCount > 0)
                    ret = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// Same range test as KiemTraSoTrongQuyen, applied to dmquyentv: the book must be in use
        /// and so must lie numerically between tuso and denso.
        /// </summary>
        public bool KiemTraSoTrongQuyenTV(string so, string quyen)
        {
            string strSql = "";
            bool ret = false;
            try
            {
                strSql = "";
                strSql += " SELECT COUNT(1) ";
                strSql += " FROM current.dmquyentv ";
                strSql += " WHERE COALESCE(sudung, 0) = 1 ";
                strSql += "    AND :so::numeric BETWEEN tuso::numeric AND denso::numeric ";
                strSql += "    AND COALESCE(quyen,'') = :quyen ";

                NpgsqlCommand command = new NpgsqlCommand(strSql, bsConn);
                command.Parameters.AddWithValue(":so", so);
                command.Parameters.AddWithValue(":quyen", quyen);
                int intCount = Convert.ToInt16(command.ExecuteScalar());
                if (intCount > 0)
                    ret = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// Proposes the next number for a dmquyentv book from the largest number recorded in
        /// bnnoitru. With no rows, it gives '000001'.
        /// </summary>
        public string getMaxSoTV(string quyen)
        {
            string strSql = "";
            string ret = "";
            try
            {
                strSql = "";
                strSql += " SELECT COALESCE(max(so), '0') as so ";
                strSql += " FROM current.bnnoitru ";
                strSql += " WHERE COALESCE(xoa, 0) = 0 ";
                strSql += "    AND COALESCE(quyen,'') = :quyen ";

                NpgsqlCommand command = new NpgsqlCommand(strSql, bsConn);
                command.Parameters.AddWithValue(":quyen", quyen);
                // For example, a stored maximum of '000099' is parsed as 99, incremented to 100
                // and returned as '000100'.
                ret = (Convert.ToDecimal(command.ExecuteScalar()) + 1).ToString().PadLeft(6, '0');

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }
    }
}
