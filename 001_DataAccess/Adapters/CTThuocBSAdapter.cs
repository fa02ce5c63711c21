/*
 * Reads the drug lines of a doctor's own prescriptions. It joins the doctor prescription header to
 * its detail lines by idtoabs, and to the drug catalogue for name and unit. One method selects by
 * staff code and prescription code; the other selects by header id and adds a constant trangthai
 * column of 0. Both use the connection set in the constructor, overwrite the shared command,
 * adapter and table fields, and return null on any exception.
 */
using Npgsql;
using NpgsqlTypes;
using System;
using System.Data;
using System.Data.Common;
using DataAccess.Entity;
using LibraryApp;

namespace DataAccess.Adapters
{
	public class CTThuocBSAdapter : PgFunctions
	{
		private NpgsqlDataAdapter da;
		private DataTable dt;
		private NpgsqlCommand cmd;
        private clsTableName oTableName = new clsTableName();

        public CTThuocBSAdapter()
		{
            this.bsConn = ClsConnection.conn;
		}

		/// <summary>
		/// Both values are bound as varchar parameters, so a header must match both manv and matoa.
		/// Because of the left joins, a matching header without detail lines still yields one row
		/// whose drug columns are null.
		/// </summary>
		public DataTable GetThuocToaBs(String pManv, String pMatoa)
		{
			dt = new DataTable();
			try
			{
                String sql = " select bs.ngayuong, bs.chedoan, bs.sinhhoat, bs.ghichu, " +
                       " ct.mahh, tenhh, dvt, ct.soluong, ct.chidinh  " +
                       " from " + clsTableName.tbl_c_toabacsi + " as bs " +
                       " left join " + clsTableName.tbl_c_ctthuocbs + " as ct on bs.idtoabs = ct.idtoabs" +
                       " left join " + oTableName.tbl_dmthuoc + " as th on ct.mahh = th.mahh" +
                       " where manv =:manv and matoa =:matoa";
				cmd = new NpgsqlCommand(sql, this.bsConn);
				cmd.Parameters.Add(new NpgsqlParameter("manv",NpgsqlDbType.Varchar)).Value = pManv;
				cmd.Parameters.Add(new NpgsqlParameter("matoa",NpgsqlDbType.Varchar)).Value = pMatoa;
				da = new NpgsqlDataAdapter(cmd);
				da.Fill(dt);
			}
			catch
			{
				return null;
			}
			return dt;
		}

		/// <summary>
		/// Rows are filtered by the integer header id alone, so one call returns the lines of
		/// exactly one doctor prescription header. Each row also carries a trangthai column fixed
		/// at 0.
		/// </summary>
		public DataTable GetThuocToaMauBs(String pManv, int pIdToaBs)
		{
			dt = new DataTable();
			try
			{
                String sql = " select bs.ngayuong, bs.chedoan, bs.sinhhoat, bs.ghichu, " +
                       " ct.mahh, tenhh, dvt, ct.soluong, ct.chidinh, 0 as trangthai  " +
                       " from " + clsTableName.tbl_c_toabacsi + " as bs " +
                       " left join " + clsTableName.tbl_c_ctthuocbs + " as ct on bs.idtoabs = ct.idtoabs" +
                       " left join " + oTableName.tbl_dmthuoc + " as th on ct.mahh = th.mahh" +
                       " where bs.idtoabs =:idtoabs";
				cmd = new NpgsqlCommand(sql, this.bsConn);
				cmd.Parameters.Add(new NpgsqlParameter("manv",NpgsqlDbType.Varchar)).Value = pManv;
				cmd.Parameters.Add(new NpgsqlParameter("idtoabs",NpgsqlDbType.Integer)).Value = pIdToaBs;
				da = new NpgsqlDataAdapter(cmd);
				da.Fill(dt);
			}
			catch
			{
				return null;
			}
			return dt;
		}
	}
}
