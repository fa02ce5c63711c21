/*
 * Reads and edits the ngaytv/…tv group of columns on one inpatient row. GetInfo and checkDagui
 * always read current.bnnoitru. UpdateTuVong and DeletTuVong write to a table chosen by
 * CheckKetChuyen on the stored month. DeletTuVong also logs its change in the same transaction.
 * Every method runs on the shared connection bound by the constructor.
 */
using System;
using Npgsql;
using NpgsqlTypes;
using System.Windows.Forms;
using LibraryApp;
using System.Collections;

namespace DataAccess.Adapter
{
    public class TuVongAdapter : PgFunctions
	{
        /// <summary>
        /// Filled by the constructor. GetInfo filters on strMaBN and strMaBA, and the two writers
        /// pass strThang to CheckKetChuyen to choose a table.
        /// </summary>
        private String strMaBN;
        private String strMaBA;
		private String strMaKB;
		private String strThang;
		private String strTaiKhoan,strTenMay;
		private String strMaHSBA;
		CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();
		clsTableName oTableName = new clsTableName();       
		String strThangKT;
		String strNamKT;

		/// <summary>
		/// Stores each argument as given, with no null checks. The methods run commands on the
		/// shared connection without opening it, so it must already be open when they are called.
		/// </summary>
		public TuVongAdapter(String pThang, String pThangKT, String pNamKT, String pMaBN, String pMaBA, String pMaKB, String pTaiKhoan, String pTenMay, String pMaHSBA)
		{
			this.strMaBN = pMaBN;
			this.strMaBA = pMaBA;
			this.strMaKB = pMaKB;
			this.strThang = pThang;
            this.strTaiKhoan = pTaiKhoan; this.strTenMay = pTenMay;
            this.strMaHSBA = pMaHSBA;
			this.strThangKT = pThangKT;
			this.strNamKT = pNamKT;
			bsConn = ClsConnection.conn;

		}
                 
       

        /// <summary>
        /// Returns whatever GetOneRow gives for this query on the constructor's patient and
        /// admission. The LEFT JOINs keep the inpatient row even when a lookup row is missing,
        /// leaving those columns null.
        /// </summary>
        public Hashtable GetInfo()
        {
            string sql = "";
            sql += " SELECT nt.mabn, nt.maba, bn.holot || ' ' || bn.ten as hoten, ";
            sql += "        nt.maicd, nt.kqcdoan, nt.madv, dv.tendv, ";
            sql += "        nt.maphong, nt.sogiuong, nt.manv, nv.holot ||' '||nv.ten AS bacsi,  ";
            sql += " \t   bn.ngaysinh, bn.cmnd, cast(to_char(bn.ngaycap, 'dd/MM/yyyy') as varchar) as ngaycap, bn.noicap, bn.diachi, bn.diachinoict, bn.noict, ";
            sql += "        bn.gioitinh, bn.madt, dt.tendt, bn.maqg, qg.tenqg, ";
            sql += "        nt.ngaytv, nt.matttv, nt.nguyennhantv, ";
            sql += "        nt.matgtv, nt.maicdtv, nt.khamnghiemtt, ";
            sql += "        nt.maicdgp, nt.kqcdoangp, nt.tvtruoc24h, nt.so, nt.quyen, nt.tvtdcapcuu, nt.namsinh ";
            sql += " FROM current.bnnoitru nt ";
            sql += " \tLEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
            sql += "     LEFT JOIN current.dmdantoc dt ON bn.madt = dt.madt ";
            sql += "     LEFT JOIN current.dmquocgia qg ON bn.maqg = qg.maqg ";
            sql += " \tLEFT JOIN current.dmnhanvien nv ON nt.manv = nv.manv ";
            sql += " \tLEFT JOIN current.dmdonvi dv ON nt.madv = dv.madv ";
            // Values are spliced in as text. Null becomes an empty string and each single quote is
            // doubled, so a code O'B is sent as 'O''B'.
            sql += " WHERE nt.maba = '" + (this.strMaBA ?? "").Replace("'", "''") + "' ";
            sql += "    AND nt.mabn ='" + (this.strMaBN ?? "").Replace("'", "''") + "' ";

            return this.GetOneRow(sql);
        }
               

        /// <summary>
        /// Matches on the three keys passed in, not on the constructor's fields. If no row matches,
        /// nothing changes and no error is raised.
        /// </summary>
        public void UpdateTuVong(String pMaBN, String pMaBA, String pMaKB, DateTime pNgayTV, String pTTTV, String pTGTV,
                                String pMaICDTV, String pNguyenNhanTV, int pKNTT, String pMaICDGP, String pKQCDoanGP, 
                                String pTVTruoc24H, String quyen, String so, int tvtdcapcuu)
		{

            string pTableBNNoiTru = "";
            // CheckKetChuyen false selects tbl_c_bnnoitru; true selects tbl_s_bnnoitru.
            if (CheckKetChuyen(strThang) == false)
            {
                pTableBNNoiTru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                pTableBNNoiTru = oTableName.tbl_s_bnnoitru;

            }
			try
			{
				string strUpdate = "update " + pTableBNNoiTru + " set " +
                                   " ngaytv = :ngaytv, " +
								   " matttv = :matttv, " +
								   " matgtv = :matgtv, " +
								   " maicdtv = :maicdtv, " +
								   " nguyennhantv = :nguyennhantv, " +
                                   " khamnghiemtt = :khamnghiemtt, " +
                                   " maicdgp = :maicdgp, kqcdoangp = :kqcdoangp, quyen = :quyen, so = :so, " +
                                   " tvtdcapcuu = :tvtdcapcuu, tvtruoc24h = :tvtruoc24h" +
                                   " where mabn = :mabn AND maba = :maba AND makb = :makb";

                NpgsqlCommand cmd = new NpgsqlCommand(strUpdate, this.bsConn);

                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":ngaytv", NpgsqlDbType.Timestamp).Value = pNgayTV;
                cmd.Parameters.Add(":matttv", NpgsqlDbType.Varchar).Value = pTTTV;
                cmd.Parameters.Add(":matgtv", NpgsqlDbType.Varchar).Value = pTGTV;
                cmd.Parameters.Add(":maicdtv", NpgsqlDbType.Varchar).Value = pMaICDTV;
                cmd.Parameters.Add(":nguyennhantv", NpgsqlDbType.Varchar).Value = pNguyenNhanTV;
                // The int goes out as numeric, tvtdcapcuu as integer, and the other codes as
                // varchar.
                cmd.Parameters.Add(":khamnghiemtt", NpgsqlDbType.Numeric).Value = pKNTT;
                cmd.Parameters.Add(":maicdgp", NpgsqlDbType.Varchar).Value = pMaICDGP;
                cmd.Parameters.Add(":kqcdoangp", NpgsqlDbType.Varchar).Value = pKQCDoanGP;
                cmd.Parameters.Add(":tvtruoc24h", NpgsqlDbType.Varchar).Value = pTVTruoc24H;
                cmd.Parameters.Add(":quyen", NpgsqlDbType.Varchar).Value = quyen;
                cmd.Parameters.Add(":so", NpgsqlDbType.Varchar).Value = so;
                cmd.Parameters.Add(":tvtdcapcuu", NpgsqlDbType.Integer).Value = tvtdcapcuu;
                cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				// Failures are shown to the user and swallowed, so the caller gets no exception
				// and cannot tell whether the update ran.
				MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
			}
		}

       

        /// <summary>
        /// Filters only on patient and admission, with no makb. The update and the log entry share
        /// one transaction on the shared connection.
        /// </summary>
        public void DeletTuVong(String pMaBN, String pMaBA, String pUser, String pTenMay)
        {

            string pTableBNNoiTru = "";
            NpgsqlTransaction transaction = bsConn.BeginTransaction();

            if (CheckKetChuyen(strThang) == false)
            {
                pTableBNNoiTru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                pTableBNNoiTru = oTableName.tbl_s_bnnoitru;

            }

            try
            {
                // Codes are reset to empty strings, khamnghiemtt to 0 and ngaytv to the current
                // time. quyen, so, tvtdcapcuu and tvtruoc24h keep their values.
                string strSQLDelKQCLS = "update " + pTableBNNoiTru + " set " +
                              " ngaytv = :ngaytv, " +
                              " matttv = '', " +
                              " matgtv = '', " +
                              " maicdtv = '', " +
                              " nguyennhantv = '', " +
                              " khamnghiemtt = 0, " +
                              " maicdgp = '', kqcdoangp = ''" +
                              " where mabn = :mabn AND maba = :maba ";
                NpgsqlCommand comSQLDelKQCLS = new NpgsqlCommand(strSQLDelKQCLS, bsConn, transaction);
                comSQLDelKQCLS.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                comSQLDelKQCLS.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                comSQLDelKQCLS.Parameters.Add(":ngaytv", NpgsqlDbType.Timestamp).Value = System.DateTime.Now;
                comSQLDelKQCLS.Transaction = transaction;
                comSQLDelKQCLS.ExecuteNonQuery();

                // The log entry joins the same transaction. If it throws, the catch rolls back the
                // update as well, so neither persists.
                ClsOtherMethods.GhiNhatKy(pUser, pTenMay, "Xóa phiếu tử vong", "", "Treatment", "Xóa phiếu tử vong mã bn: " + pMaBN + ", mã ba : " + pMaBA, transaction);

                transaction.Commit();
            }
            catch (Exception ex)
            {
                transaction.Rollback();
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }
        

        /// <summary>
        /// Reads current.bnnoitru whatever the month, limited to rows where namvien is 1 and xoa is
        /// null or 0. A null dagui reads as 0.
        /// </summary>
        public int checkDagui(String mabn, String maba, String makb)
        {
            String SQL = "";
            int kq = 0;
            try
            {
                SQL = "";
                SQL += "  SELECT COALESCE(dagui,0) as dagui ";
                SQL += "  FROM current.bnnoitru ";
                SQL += "  WHERE mabn = :mabn ";
                SQL += "   AND maba = :maba ";
                SQL += "   AND makb = :makb ";
                SQL += "   AND COALESCE(namvien,0) = 1 ";
                SQL += "   AND COALESCE(xoa,0) = 0 ";

                NpgsqlCommand cmd = new NpgsqlCommand(SQL, this.bsConn);
                cmd.Parameters.AddWithValue("mabn", mabn);
                cmd.Parameters.AddWithValue("maba", maba);
                cmd.Parameters.AddWithValue("makb", makb);
                // With no matching row ExecuteScalar returns null, which Convert.ToInt16 turns
                // into 0, so 0 covers both a dagui of 0 and a missing row. A value outside the
                // Int16 range throws OverflowException.
                kq = Convert.ToInt16(cmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                // Unlike the two writers, errors here reach the caller.
                throw ex;
            }
            return kq;

        }
        

    }
}
