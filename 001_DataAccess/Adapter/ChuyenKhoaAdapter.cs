/*
 * Records inpatient transfers between departments for one admission, and lists past transfers and
 * the departments a patient can move to. The constructor fixes the patient, record and visit codes
 * and the month. The month decides, through CheckLoginAdapter.CheckKetChuyen, whether the c_ or s_
 * tables are used. Insert writes a transfer row and moves the inpatient row to the receiving
 * department and room. It may also set result dates on pending orders, all in one transaction on
 * the shared connection.
 */
using System.Data;
using Npgsql;
using LibraryApp;

namespace DataAccess.Adapter
{
	/// <summary>
	/// Chuyển khoa nội trú
	/// </summary>
	public class ChuyenKhoaAdapter : PgFunctions
	{
		/// <summary>
		/// Patient, record and visit codes and the month set by the constructor; GetDSChuyenKhoa
		/// filters by the first three, and the month picks the table set.
		/// </summary>
		private string strMaBN = "";
		private string strMaBA = "";
		private string strMaKB = "";
		private string strThang = "";
		private string strTaiKhoan = "";
		private string strTenMay = "";
		private string strMaDV = "";

		NpgsqlTransaction trans;

		/// <summary>
		/// Used for CheckKetChuyen, which tells whether the month has been carried over.
		/// </summary>
		CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();
		private clsTableName oTableName = new clsTableName();

		public ChuyenKhoaAdapter(string pThang,
								 string pMaBN, string pMaBA,  string pMaKB,
								  string pTaiKhoan, string pTenMay, string pMaDV)
		{
			this.strMaBN = pMaBN;
			this.strMaBA = pMaBA;
			this.strMaKB = pMaKB;
			this.strThang = pThang;

			this.strTaiKhoan = pTaiKhoan;
			this.strTenMay = pTenMay;
			this.strMaDV = pMaDV;

			bsConn = ClsConnection.conn;
		}

		private static string EscapeSql(string pValue)
		{
			return pValue == null ? null : pValue.Replace("'", "''");
		}

		public DataTable GetDSKhoa()
		{
			string strTable = oTableName.tbl_dmdonvi;
			// Lists departments with loaidv 1, dieutri '1', khoaduoc 0 or 4 and not deleted; a
			// null dieutri counts as '' and a null xoa as 0.
			string strSQL = " select *  from " + strTable + " dv where dv.loaidv = 1 and coalesce(dv.dieutri,'') = '1' and khoaduoc in (0,4) and coalesce(xoa,0) = 0 order by madv";

			return GetTable(strSQL);
		}

		public DataTable GetDSChuyenKhoa()
		{
			string strTable;
			string strTable1;

			// Once the month is carried over (CheckKetChuyen true), the s_ tables are read; before
			// that, the c_ tables.
			if (!oCheckLogIn.CheckKetChuyen(strThang))
			{
				strTable = oTableName.tbl_c_chuyenphong;
				strTable1 = oTableName.tbl_c_bnnoitru;
			}
			else
			{
				strTable = oTableName.tbl_s_chuyenphong;
				strTable1 = oTableName.tbl_s_bnnoitru;
			}

			string strTable2 = oTableName.tbl_dmdonvi;
			// Both department names come from dmdonvi through two left joins, so a transfer with
			// an unmatched code still appears. In that case the name is null, and madvc, built as
			// code : name with ||, is null too. Check is a constant 0 column. The newest transfers
			// come first.
			string strSQL = @"select ck.madvn as madv, dv.tendv, ngaychuyen, mapn as maphong,   0 as check, ck.madvc || ' : ' || dv2.tendv as madvc  from " + strTable + @" ck  left join " + strTable2 + @" dv  on ck.madvn = dv.madv  left join " + strTable2 + @" dv2  on ck.madvc = dv2.madv  where mabn = '" + EscapeSql(this.strMaBN) + @"'    and maba = '" + EscapeSql(this.strMaBA) + @"'    and makb = '" + EscapeSql(this.strMaKB) + @"'  ORDER BY ngaychuyen DESC ";

			return GetTable(strSQL);
		}


		/// <summary>
		/// Lưu chuyển phòng.
		/// </summary>
		/// <param name="pMaBN"></param>
		/// <param name="pMaBA"></param>
		/// <param name="pMaKB"></param>
		/// <param name="pNgay"></param>
		/// <param name="pMaDVC"></param>
		/// <param name="pMaPC"></param>
		/// <param name="pMaDVN"></param>
		/// <param name="pMaPN"></param>
		/// <param name="pTaiKhoan"></param>
		/// <param name="pTenMay"></param>
		/// <param name="pThang"></param>
		/// <param name="pNam"></param>
		/// <param name="pNgayVao"></param>
		public void Insert(string pMaBN, string pMaBA, string pMaKB, System.DateTime pNgay, string pMaDVC, string pMaPC, string pMaDVN, string pMaPN,
						   string pTaiKhoan, string pTenMay, string pThang, string pNam, System.DateTime pNgayVao)
		{
			trans = bsConn.BeginTransaction();

			string strTable;
			string strTable1;

			// The table set is chosen from the month given to the constructor, not from pThang,
			// which is only stored in thangkt.
			if (!oCheckLogIn.CheckKetChuyen(strThang))
			{
				strTable = oTableName.tbl_c_chuyenphong;
				strTable1 = oTableName.tbl_c_bnnoitru;
			}
			else
			{
				strTable = oTableName.tbl_s_chuyenphong;
				strTable1 = oTableName.tbl_s_bnnoitru;
			}

			try
			{
				// Writes the transfer history row; pNgayVao goes only into this row's ngayvao,
				// while pNgay is the transfer date.
				string strSQLInsert = @"insert into " + strTable + @"(mabn, maba, makb, ngaychuyen, madvc, mapc, madvn, mapn, taikhoan, tenmay, thangkt, namkt, ngayvao)  values (:mabn,:maba,:makb,:ngay, :madvc, :mapc, :madvn, :mapn, :taikhoan, :tenmay, :thangkt, :namkt, :ngayvao) ";

				NpgsqlCommand cmdInCK = new NpgsqlCommand(strSQLInsert, bsConn);

				cmdInCK.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
				cmdInCK.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
				cmdInCK.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
				cmdInCK.Parameters.Add(":ngay", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgay;
				cmdInCK.Parameters.Add(":madvc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaDVC;
				cmdInCK.Parameters.Add(":mapc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaPC;
				cmdInCK.Parameters.Add(":madvn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaDVN;
				cmdInCK.Parameters.Add(":mapn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaPN;
				cmdInCK.Parameters.Add(":taikhoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTaiKhoan;
				cmdInCK.Parameters.Add(":tenmay", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTenMay;
				cmdInCK.Parameters.Add(":thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThang;
				cmdInCK.Parameters.Add(":namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNam;
				cmdInCK.Parameters.Add(":ngayvao", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayVao;

				cmdInCK.Transaction = trans;
				cmdInCK.ExecuteNonQuery();

				// Moves the inpatient row to the receiving department and room. Its ngayvao is set
				// from pNgay, not pNgayVao, so after a transfer the row's ngayvao equals the
				// transfer date.
				string strSQLChuyenPhong = " update " + strTable1 + " set " +
										   "  madv    = :madvn, " +
										   "  maphong = :mapn, " +
										   "  ngayvao = :ngayvao " +
										   "  where mabn = :mabn AND maba = :maba and makb = :makb";

				NpgsqlCommand cmdChuyenPhong = new NpgsqlCommand(strSQLChuyenPhong, bsConn);

				cmdChuyenPhong.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
				cmdChuyenPhong.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
				cmdChuyenPhong.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
				cmdChuyenPhong.Parameters.Add(":madvn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaDVN;
				cmdChuyenPhong.Parameters.Add(":mapn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaPN;
				cmdChuyenPhong.Parameters.Add(":ngayvao", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgay;

				// Both commands carry trans, so the history row and the move commit or roll back
				// together.
				cmdChuyenPhong.Transaction = trans;
				cmdChuyenPhong.ExecuteNonQuery();

				/** 
				 * Cập nhật ngày kết quả theo ngày chuyển khoa
				 */
				int iCapNhatNgayKQ = System.Convert.ToInt16("0" + ClsThamSo.GetThamSo("nt.capnhat_ngaykq"));
				// The '0' prefix turns a null or empty setting into 0 and reads '2' as '02', which
				// is 2. A non-numeric value makes ToInt16 throw, which rolls everything back. Only
				// setting 2 runs the update.
				if (iCapNhatNgayKQ.Equals(2))
				{
					string strSQLUpdate = "";
					// Su dung cho 2348
					strSQLUpdate += " UPDATE current.chidinhcls SET ngaykq = tam.ngay_update ";
					strSQLUpdate += " FROM ( ";
					strSQLUpdate += "           SELECT ls.mabn, ls.maba, ls.makb, ls.idchidinh, ";
					strSQLUpdate += "            ls.ngaykq, ls.macls, dm.tencls, dm.dvt, ls.ngaykcb, ";
					strSQLUpdate += "            ls.ma_giuong, dv.ma_khoa_cv2348, ";
					strSQLUpdate += "            ls.madv, ";
					// If an order's ngaykcb day is before the transfer day, its result date is the
					// end of that day; otherwise it is the transfer time. Example: ngaykcb on the
					// 5th at 08:00 with a transfer on the 7th gives the 5th at 23:59:59; ngaykcb
					// on the 7th gives pNgay.
					strSQLUpdate += "            CASE WHEN ls.ngaykcb::date < :ngay_chuyenkhoa::date THEN date(ls.ngaykcb) + time '23:59:59' ELSE :ngay_chuyenkhoa END as ngay_update ";
					strSQLUpdate += "             FROM current.chidinhcls ls ";
					strSQLUpdate += "                 LEFT JOIN current.dmcls dm ON ls.macls = dm.macls ";
					strSQLUpdate += "                 LEFT JOIN current.dmdonvi dv  ON ls.madv = dv.madv ";
					strSQLUpdate += "             WHERE ls.mabn = :mabn ";
					strSQLUpdate += "                     AND ls.maba = :maba ";
					strSQLUpdate += "                     AND ls.makb = :makb ";
					strSQLUpdate += "                     AND COALESCE(ls.xoa, 0) = 0 ";
					// Only orders of the sending department are touched (:madv is bound to
					// pMaDVC), with no result date yet and kho GB, GB1 or GB2.
					strSQLUpdate += "                     AND ls.madv = :madv ";
					strSQLUpdate += "                     AND ls.ngaykq is null ";
					strSQLUpdate += "                     AND UPPER(COALESCE(dm.kho, '')) IN ('GB', 'GB1', 'GB2') ";
					strSQLUpdate += "             ORDER BY  ls.idchidinh ";
					strSQLUpdate += "       ) as tam ";
					// Matches each row to its subquery row by the full key and repeats the null
					// ngaykq and xoa checks, so a result date already set is not overwritten.
					strSQLUpdate += " WHERE current.chidinhcls.mabn = tam.mabn ";
					strSQLUpdate += "       AND current.chidinhcls.maba = tam.maba ";
					strSQLUpdate += "       AND current.chidinhcls.makb = tam.makb ";
					strSQLUpdate += "       AND current.chidinhcls.macls = tam.macls ";
					strSQLUpdate += "       AND current.chidinhcls.madv = tam.madv ";
					strSQLUpdate += "       AND current.chidinhcls.idchidinh = tam.idchidinh ";
					strSQLUpdate += "       AND current.chidinhcls.ngaykq is null ";
					strSQLUpdate += "       AND COALESCE(current.chidinhcls.xoa, 0)= 0 ";

					NpgsqlCommand cmdUpdate = new NpgsqlCommand(strSQLUpdate, bsConn);

					cmdUpdate.Parameters.AddWithValue(":mabn", pMaBN);
					cmdUpdate.Parameters.AddWithValue(":maba", pMaBA);
					cmdUpdate.Parameters.AddWithValue(":makb", pMaKB);
					cmdUpdate.Parameters.AddWithValue(":ngay_chuyenkhoa", pNgay);
					cmdUpdate.Parameters.AddWithValue(":madv", pMaDVC);

					cmdUpdate.Transaction = trans;
					cmdUpdate.ExecuteNonQuery();

				}

				trans.Commit();
			}
			catch (System.Exception ex)
			{
				// Insert returns nothing, so after the rollback the error message is the only sign
				// of failure.
				trans.Rollback();
				MsgBoxAdv.Error("Lỗi cập nhật", ex);
			}
		}
	}
}
