/*
 * Reads and updates the return-appointment fields of one inpatient record, and lists the patients
 * given an appointment on a chosen day. Its queries run on the shared connection from
 * LibraryApp.ClsConnection. Before each query, the month passed to the constructor decides whether
 * the c or s set of table names from clsTableName is used. GetInfo and the list query build SQL
 * text with quoted values, while UpdateHenRaVien uses typed parameters.
 */
using System;
using System.Data;
using Npgsql;

namespace DataAccess.Adapter
{
    public class HenRaVienAdapter : PgFunctions
    {
        private string strMaBN;
        private string strMaBA;
        private string strMaKB;
        /// <summary>
        /// The month value given here decides, through CheckKetChuyen, whether every query uses the
        /// c or the s tables.
        /// </summary>
        private string strThang;
        private string strThangKT;
        private string strNamKT;
        private string strTaiKhoan;
        private string strTenMay;
        /// <summary>
        /// Used only by GetDSHenRaVien for its CheckKetChuyen test; the other methods call the
        /// inherited CheckKetChuyen.
        /// </summary>
        private CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();
        private clsTableName oTableName = new clsTableName();

        /// <summary>
        /// Stores the patient, record and month context for later calls; only strThang, strMaBN and
        /// strMaBA are read by the methods shown.
        /// </summary>
        public HenRaVienAdapter(string pThang, string pThangKT, string pNamKT, string pMaBN, string pMaBA, string pMaKB, string pTaiKhoan, string pTenMay)
            : base()
        {
            this.strMaBN = pMaBN;
            this.strMaBA = pMaBA;
            this.strMaKB = pMaKB;
            this.strThang = pThang;
            this.strTaiKhoan = pTaiKhoan;
            this.strTenMay = pTenMay;
            this.strThangKT = pThangKT;
            this.strNamKT = pNamKT;
            this.bsConn = LibraryApp.ClsConnection.conn;
        }

        public System.Collections.Hashtable GetInfo()
        {
            // tablename
            string strTableName;
            // A false result selects the c table of inpatient records, and true selects the s
            // table.
            if (!CheckKetChuyen(this.strThang))
                strTableName = oTableName.tbl_c_bnnoitru;
            else
                strTableName = oTableName.tbl_s_bnnoitru;
            string strNhanVien = oTableName.tbl_dmnhanvien;
            string strDonVi = oTableName.tbl_dmdonvi;

            // Single quotes in maba and mabn are doubled before being placed inside quoted
            // literals, and null values become empty strings.
            string strSql = " select nt.ngayhen, henrv, madvhen, manvhen, dv.tendv as tendvhen, nv.holot ||' '||nv.ten as hotennvhen  " +
                         " from " + strTableName + " nt " +
                         " left join " + strNhanVien + " nv on nt.manvhen = nv.manv " +
                         " left join " + strDonVi + " dv on nt.madvhen = dv.madv " +
                         " where nt.maba = '" + (this.strMaBA ?? "").Replace("'", "''") + "' " +
                         "       and nt.mabn = '" + (this.strMaBN ?? "").Replace("'", "''") + "' ";

            // GetOneRow returns the single matching row as a Hashtable of column values.
            return GetOneRow(strSql);
        }

        /// <summary>
        /// Writes the appointment date, unit, staff member, the henrv flag and ngaylap for the row
        /// matching pMaBN and pMaBA.
        /// </summary>
        public void UpdateHenRaVien(string pMaBN, string pMaBA, System.DateTime pNgayHen, string pMaDVHen,
                                    string pMaNVHen, int pHen, System.DateTime pNgayLap)
        {
            string strTableName;
            if (!CheckKetChuyen(this.strThang))
                strTableName = oTableName.tbl_c_bnnoitru;
            else
                strTableName = oTableName.tbl_s_bnnoitru;

            try
            {
                string strSql = "update " + strTableName + " set " +
                                "    ngayhen = :ngayhen, " +
                                "    madvhen = :madvhen, " +
                                "    manvhen = :manvhen, " +
                                "    henrv = :henrv, " +
                                "    ngaylap = :ngaylap " +
                                " where mabn = :mabn AND maba = :maba ";

                NpgsqlCommand comm = new NpgsqlCommand(strSql, bsConn);

                // Parameters are typed explicitly: codes as Varchar, dates as Timestamp and the
                // henrv flag as Numeric.
                comm.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                comm.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                comm.Parameters.Add(":ngayhen", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgayHen;
                comm.Parameters.Add(":madvhen", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaDVHen;
                comm.Parameters.Add(":manvhen", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNVHen;
                comm.Parameters.Add(":henrv", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pHen;
                comm.Parameters.Add(":ngaylap", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgayLap;

                comm.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                // Errors are shown in a message box and not rethrown, so the caller returns
                // normally even when the update fails.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }

        /// <summary>
        /// pNgay must be a number in yyyyMMdd form, since ngayhen is formatted that way and cast to
        /// numeric before the comparison.
        /// </summary>
        public DataTable GetDSHenRaVien(string pMaDV, int pNgay)
        {
            string strSql;

            // tablename
            string strTableNoiTru;
            string strTablePSDangKy;
            // The same month test picks both the inpatient table and the matching registration
            // table, so they always come from one set.
            if (!oCheckLogIn.CheckKetChuyen(this.strThang))
            {
                strTableNoiTru = oTableName.tbl_c_bnnoitru;
                strTablePSDangKy = oTableName.tbl_c_psdangky;
            }
            else
            {
                strTableNoiTru = oTableName.tbl_s_bnnoitru;
                strTablePSDangKy = oTableName.tbl_s_psdangky;
            }
            string strBenhNhan = oTableName.tbl_dmbenhnhan;
            string strNhanVien = oTableName.tbl_dmnhanvien;

            // Age goes into column nam when gioitinh is 1 and into nu when gioitinh is 0, as tuoi
            // plus a suffix chosen by dvttuoi 1, 2 or 3, or an empty suffix otherwise. ngaykcb
            // falls back to ngayvv when it is null.
            strSql = " SELECT nt.mabn, nt.makb, nt.maba, bn.holot ||' '|| bn.ten as hoten, bn.diachi, " +
                    " CASE WHEN bn.gioitinh = 1 THEN " +
                    "           CAST (dk.tuoi as varchar) ||' ' || CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                    "                                                  WHEN dk.dvttuoi = 2 THEN 'Th' " +
                    "                                                  WHEN dk.dvttuoi = 3 THEN 'Ng' " +
                    "         ELSE '' END  END as nam, " +
                    " CASE WHEN bn.gioitinh = 0 THEN " +
                    "           CAST (dk.tuoi as varchar) ||' ' || CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                    "                                                  WHEN dk.dvttuoi = 2 THEN 'Th' " +
                    "                                                  WHEN dk.dvttuoi = 3 THEN 'Ng' " +
                    "         ELSE '' END  END as nu, " +
                    " CASE WHEN  nt.ngaykcb is null THEN nt.ngayvv ELSE nt.ngaykcb END as ngaykcb, nt.iddienbien, nt.mahsba, " +
                    " bn.diachi, dk.mathe, nt.maicd, nt.kqcdoan, nt.manvhen, nt.ngaylap, nv.holot ||' '|| nv.ten as hotennvhen, nt.travedieutri, nt.ngaytrave " +

                    " FROM " + strTableNoiTru + " nt " +
                    " LEFT JOIN " + strBenhNhan + " bn on nt.mabn = bn.mabn " +
                    " LEFT JOIN " + strTablePSDangKy + " dk on nt.makb = dk.makb and nt.mabn = dk.mabn " +
                    " LEFT JOIN " + strNhanVien + " nv on nv.manv = nt.manvhen " +
                    " WHERE nt.henrv = 1 " +
                    "       AND nt.namvien = 1 " +
                    "       AND cast(to_char(nt.ngayhen, 'yyyyMMdd') as numeric) = " + pNgay + " " +
                    "       AND nt.madv = '" + (pMaDV ?? "").Replace("'", "''") + "' " +
                    "       AND nt.ravien = 0 ";

            // Only rows with henrv 1, namvien 1 and ravien 0, in unit pMaDV, with an appointment
            // on pNgay are returned.
            DataTable dt = GetTable("", strSql);

            return dt;
        }
    }
}
