using System;
using System.Collections;
using System.Data;
using Npgsql;

namespace DataAccess.Adapter
{
	/// <summary>
	/// Check log in
	/// </summary>
	public class CheckLoginAdapter : PgFunctions
	{
		/// <summary>
		/// Every query in this class takes its table names from this instance, so they must all
		/// agree with the connection set in the constructor.
		/// </summary>
		public clsTableName oTableName = new clsTableName();

		public CheckLoginAdapter()
		{
			// The shared ClsConnection.conn is read once, when the adapter is built. An adapter
			// created before that connection is set keeps the earlier value.
			bsConn = LibraryApp.ClsConnection.conn;
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a quoted SQL literal: it's becomes
		/// it''s. A null stays null and is concatenated as nothing.
		/// </summary>
		private static string EscapeSql(string pValue)
		{
			return pValue == null ? null : pValue.Replace("'", "''");
		}

		public Hashtable GetBienSystem(string pTenTS)
		{
			Hashtable htResult;
			// Both sides are upper-cased, so the parameter name matches whatever its case. pTenTS
			// must not be null, because ToUpper would throw before the query is built.
			string strSQL = "select * from " + oTableName.tbl_system + " where upper(tents) = '" + EscapeSql(pTenTS.ToUpper()) + "' ";
			htResult = GetOneRow(strSQL);
			return htResult;
		}

		/// <summary>
		/// Dùng cho nơi khác muốn lấy giá trị trực tiếp  từ DataBase
		/// </summary>
		/// <param name="pTenTS"></param>
		/// <param name="pGiaTri"></param>
		/// <returns></returns>

		public object GetThamSo(string pTenTS, string pGiaTri)
		{
			// pGiaTri is placed in the select list and is also the column read back, so it must be
			// one column name of the system table.
			string strSQL = " SELECT " + pGiaTri + " FROM " + oTableName.tbl_system + " WHERE upper(tents) = '" + EscapeSql(pTenTS.ToUpper()) + "'";

			return GetOneValue(strSQL, pGiaTri);
		}

		/// <param name="pTenMayW"></param>
		/// <returns></returns>
		public Hashtable GetCauHinhMay(string pTenMayW)
		{
			Hashtable htResult;
			string strSQL = "select * from " + oTableName.tbl_cauhinhmay + " where upper(tenmayw) = '" + EscapeSql(pTenMayW.ToUpper()) + "' ";
			htResult = GetOneRow(strSQL);

			return htResult;
		}

		public bool CheckQuyenAdmin(string pUserName)
		{
			bool bResult = false;

			string strSQL = "select ndnhom.taikhoan, nhom.tennhom, nhom.admin from " + oTableName.tbl_psndnhom + " as ndnhom , " + oTableName.tbl_dmnhomnd + " as nhom "
							+ " where ndnhom.manhom = nhom.manhom and nhom.admin = true and upper(ndnhom.taikhoan) = '" + EscapeSql(pUserName.ToUpper()) + "' ";

			Hashtable htResult = GetOneRow(strSQL);
			if (htResult != null && htResult.Count > 0)
				bResult = true;
			else bResult = false;

			return bResult;
		}

		public bool CheckQuyenMoDule(string pUsername, string pChucNang)
		{
			bool bResult = false;
			string strSQL = "select xem, nhap, xuat, xoa, chinh, admin, fullcontrol  "
				+ " from " + oTableName.tbl_psndnhom + " as  ndnhom , " + oTableName.tbl_psquyennhom + " as qnhom "
				 + " where ndnhom.manhom = qnhom.manhom and  upper(ndnhom.taikhoan) = '" + EscapeSql(pUsername.ToUpper()) + "' and "
				 + " upper(qnhom.chucnang)  = '" + EscapeSql(pChucNang.ToUpper()) + "'";

			// Only the existence of a row is tested. The xem, nhap, xuat, xoa, chinh, admin and
			// fullcontrol values are selected but never read, so any grant row for this user and
			// function gives true.
			Hashtable htResult = GetOneRow(strSQL);
			if (htResult != null && htResult.Count > 0)
				bResult = true;
			else bResult = false;

			return bResult;
		}

		/// <summary>
		/// Kiem tra tai khoan su dung may
		/// </summary>
		/// <param name="pUsername"></param>
		/// <param name="pTenMay"></param>
		/// <returns>True (Tài khoản dùng được máy) </returns>
		public bool CheckQuyenComputer(string pUsername, string pTenMay)
		{
			bool bResult = false;
			string strSQL = "select * from " + oTableName.tbl_pssdmay + " where upper(taikhoan) = '" + EscapeSql(pUsername.ToUpper()) + "'  and upper(tenmay) = '" + EscapeSql(pTenMay.ToUpper()) + "'";

			Hashtable htResult = GetOneRow(strSQL);

			if (htResult != null && htResult.Count > 0)
				bResult = true;
			else
				bResult = false;

			return bResult;
		}


		/// <summary>
		/// Check User login
		/// </summary>
		/// <param name="pUsername"></param>
		/// <param name="pPassword"></param>
		/// <returns></returns>
		public bool CheckTaiKhoan(string pUsername, string pPassword)
		{
			bool bResult = false;
			// The account name is compared without regard to case, but the password is compared
			// exactly. Only accounts whose trangthai is '1' pass.
			string strSQL = "select * from " + oTableName.tbl_dmnhanvien + " where upper(taikhoan) = '" + EscapeSql(pUsername.ToUpper()) + "'  and matkhau = '" + EscapeSql(pPassword) + "'  and trangthai = '1' ";

			Hashtable htResult = GetOneRow(strSQL);

			if (htResult != null && htResult.Count > 0)
				bResult = true;
			else
				bResult = false;

			return bResult;
		}

		/// <summary>
		/// Kiểm tra tháng đã khóa (TRUE : Đã khóa )
		/// </summary>
		/// <param name="pThang"></param>
		/// <returns></returns>
		public bool CheckKhoaThang(string pThang)
		{
			bool bResult = false;

			string strSQL = "select * from " + oTableName.tbl_thangkt + " where  dakhoa = TRUE "
							+ " and thang = '" + EscapeSql(pThang) + "'";

			Hashtable htResult = GetOneRow(strSQL);

			if (htResult != null && htResult.Count > 0)
				bResult = true;
			else
				bResult = false;

			return bResult;
		}

		/// <summary>
		/// Kiểm tra tháng đã ketchuyen (TRUE : Đã ketchuyen )
		/// </summary>
		/// <param name="pThang"></param>
		/// <returns></returns>
		public bool CheckKetChuyen(string pThang)
		{
			bool bResult = false;

			string strSQL = "select * from " + oTableName.tbl_thangkt + " where  ketchuyen = TRUE "
							+ " and thang = '" + EscapeSql(pThang) + "'";

			Hashtable htResult = GetOneRow(strSQL);

			if (htResult != null && htResult.Count > 0)
				bResult = true;
			else
				bResult = false;

			return bResult;
		}

		/// <summary>
		/// Kiểm tra ngày này đã khóa chưa (TRUE Đã khóa)
		/// </summary>
		/// <param name="pThang"></param>
		/// <param name="pNgay"></param>
		/// <returns></returns>
		public bool CheckKhoaNgay(string pThang, DateTime pNgay)
		{
			bool bResult = false;
			string strWhere = "ngay";
			string strSQL;

			// Whether the month has been carried over decides which working-day table holds its
			// days: the c_ table before, the s_ table after.
			if (!CheckKetChuyen(pThang))
				strSQL = "SELECT * FROM " + oTableName.tbl_c_ngaylv + " WHERE  dakhoa = TRUE ";
			else
				strSQL = "SELECT * FROM " + oTableName.tbl_s_ngaylv + " WHERE  dakhoa = TRUE ";

			// The day itself is not in strSQL. It is handed to GetOneRowVAR together with the
			// column name ngay.
			Hashtable htResult = GetOneRowVAR(strSQL, strWhere, pNgay);

			if (htResult != null && htResult.Count > 0)
				bResult = true;
			else
				bResult = false;

			return bResult;
		}

		/// <summary>
		/// Kiểm tra tháng phải dùng đúng ngày của tháng đó (TRUE: đúng ngày trong tháng).
		/// </summary>
		/// <param name="pThang"></param>
		/// <param name="pNgay"></param>
		/// <returns></returns>
		public bool CheckDungNgayThang(string pThang, DateTime pNgay)
		{
			bool bResult = false;
			string strWhere = "ngay";
			string strSQL;

			// Same table choice as CheckKhoaNgay, so a month checks its days in the table that
			// currently holds them.
			if (!CheckKetChuyen(pThang))
				strSQL = "select * from " + oTableName.tbl_c_ngaylv + " where thang = '" + EscapeSql(pThang) + "'";
			else
				strSQL = "select * from " + oTableName.tbl_s_ngaylv + " where thang = '" + EscapeSql(pThang) + "'";

			Hashtable htResult = GetOneRowVAR(strSQL, strWhere, pNgay);

			if (htResult != null && htResult.Count > 0)
				bResult = true;
			else
				bResult = false;

			return bResult;
		}

		/// <summary>
		/// Load đơn vị khoa được hay không khoa được
		/// </summary>
		/// <param name="pMaDv"></param>
		/// <returns>1: Được , 0 : Không Được</returns>
		public object GetLoaiDonVi(string pMaDv)
		{
			string strSQL = " SELECT khoaduoc FROM " + oTableName.tbl_dmdonvi + " WHERE madv = '" + EscapeSql(pMaDv) + "'";

			return GetOneValue(strSQL, "khoaduoc");
		}

		/// <summary>
		/// Lấy danh sách ký tự bảo hiểm phải thu
		/// </summary>
		/// <returns></returns>
		public DataTable GetChuCaiBHCoThu()
		{
			string strSQL = " SELECT * FROM " + oTableName.tbl_dmchucai + " WHERE ptthu > 0 ";

			return GetTable(strSQL);
		}

	}
}
