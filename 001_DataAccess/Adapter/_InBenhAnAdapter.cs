/*
 * Builds and runs single-row SQL queries about one inpatient case, keyed by patient code and case
 * code. The constructor fixes a month/year key. Each query passes that key to CheckKetChuyen to
 * choose between the c_ and s_ tables, so one instance serves one period. Inputs go through
 * SqlText into E'' literals, and the row comes back from the inherited GetOneRow as a Hashtable.
 */
using System;
using System.Collections;
using Npgsql;
using LibraryApp;
using System.Windows.Forms;

namespace DataAccess.Adapter
{
    public class _InBenhAnAdapter : PgFunctions
    {
        private clsTableName oTableName = new clsTableName();

        private CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();
        private string strThangLV = "";
        private string strThang = "";
        private string strNam = "";
        private string strMaKhoa = "";
        private string strTenMay = "";
        private string strTaiKhoan = "";
        //Khởi tạo
        public _InBenhAnAdapter(string pThang, string pNam, string pMaKhoa, string pTaiKhoan, string pTenMay)
        {
            bsConn = ClsConnection.conn;
            strThang = pThang;
            strNam = pNam;
            // Joins the trimmed month and year with a slash, so " 5" and "12 " give "5/12"; both
            // queries pass this key to CheckKetChuyen.
            strThangLV = pThang.Trim() + "/" + pNam.Trim();
            strTenMay = pTenMay;
            strMaKhoa = pMaKhoa;
            strTaiKhoan = pTaiKhoan;
        }

        /* đưa giá trị vào chuỗi SQL an toàn */
        private static string SqlText(string pValue)
        {
            // Backslashes are doubled because E'' literals treat a backslash as an escape, then
            // single quotes are doubled, so it's becomes it''s and a\b becomes a\\b; null yields
            // an empty string.
            return pValue == null ? "" : pValue.Replace("\\", "\\\\").Replace("'", "''");
        }

        #region Thông tin ra viện
        /* lấy thông tin ra viện */
        public Hashtable GetThongTinRaVien(string pMaBN, string pMaBA)
        {
            string tbl_noitru;
            // A false result selects the c_ table and a true result the s_ table, while the unit
            // lookup table is the same either way.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                tbl_noitru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                tbl_noitru = oTableName.tbl_s_bnnoitru;
            }
            string tbl_dmdonvi = oTableName.tbl_dmdonvi;
            // The unit table is joined twice: dv names the admitting unit madvvv, and dv1 names
            // the current unit madv as tendvrv. Left joins keep the case row when a code has no
            // match, leaving that name null.
            string strSql = "select madvvv, dv.tendv, dv1.tendv as tendvrv, to_char(ngayrv, 'dd/MM/yyyy hh24:mi:ss') as ngayrv "
                 + " from " + tbl_noitru + " nt "
                 + " left join " + tbl_dmdonvi + " dv on nt.madvvv = dv.madv "
                 + " left join " + tbl_dmdonvi + " dv1 on nt.madv = dv1.madv "
                 + " where nt.mabn = E'" + SqlText(pMaBN) + "' and nt.maba = E'" + SqlText(pMaBA) + "'";
            return base.GetOneRow(strSql);
        }
        #endregion

        /* hàm lấy thông tin bệnh án nội trú */
        public Hashtable GetBenhAnNoi(string pMaBN, string pMaBA)
        {
            string tbl_noitru, tbl_bhkcb, tbl_bhyt, tbl_dsbhyt;
            string tbl_noitru1;
            // Same period check as GetThongTinRaVien, switching three tables together so the stay,
            // registration and transfer rows come from the same set.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                tbl_noitru = oTableName.tbl_c_bnnoitru;
                tbl_bhkcb = oTableName.tbl_c_psdangky;
                tbl_noitru1 = oTableName.tbl_c_chuyenvien;
            }
            else
            {
                tbl_noitru = oTableName.tbl_s_bnnoitru;
                tbl_bhkcb = oTableName.tbl_s_psdangky;
                tbl_noitru1 = oTableName.tbl_s_chuyenvien;
            }
            tbl_bhyt = oTableName.tbl_dmbenhnhan;
            tbl_dsbhyt = oTableName.tbl_dmdoituong;
            
            string tbl_dmnghe = oTableName.tbl_dmnghe;
            string tbl_dmdantoc = oTableName.tbl_dmdantoc;
            string tbl_dmquocgia = oTableName.tbl_dmquocgia;
            string tbl_dmxa = oTableName.tbl_dmxa;
            string tbl_dmhuyen = oTableName.tbl_dmhuyen;
            string tbl_dmtinh = oTableName.tbl_dmtinh;
            string tbl_dmbenhvien = oTableName.tbl_dmbenhvien;
            string tbl_dmdonvi = oTableName.tbl_dmdonvi;
            // The address resolves as a chain xa, then huyen, then tinh, so a missing commune also
            // leaves district and province null; dk matches on both mabn and makb to pick this
            // stay's registration.
            string strSql = "select nt.*, upper(bn.holot)||' '||upper(bn.ten) as hoten, bn.diachi, bn.gioitinh, to_char(bn.ngaysinh,'dd/MM/yyyy') as ngaysinh, " +
 "   dk.tuoi, bn.manghe, ng.tennghe, bn.madt as madantoc, dtoc.tendt as tendantoc, bn.maqg, qg.tenqg,  " +
 "  bn.maxa, xa.tenxa, xa.mahuyen, hy.tenhuyen, hy.matinh, ti.tentinh, bn.noict, dt.bhyt, to_char(dk.ngaykt,'dd/MM/yyyy') as ngaykt,  " +
 "   dk.mathe, dk.loaiqh ||' '|| dk.hotenqh as quanhe, dk.diachiqh, dk.dienthoaiqh,   " +
 "   CASE WHEN nt.ngayrv is null THEN (CURRENT_DATE - nt.ngayvv ::date) + 1  " +
    " ELSE (nt.ngayrv :: date - nt.ngayvv ::date) + 1  END as ngaydt,   " +
 "   cv.mabv, bv.tenbv, dv.tendv, COALESCE(cv.noigioithieu,0) as noigioithieu " +
 "   from " + tbl_noitru + " nt " +
 "  left join " + tbl_bhyt + " bn on nt.mabn = bn.mabn " +
 "   left join " + tbl_bhkcb + " dk on nt.mabn = dk.mabn and nt.makb = dk.makb " +
 "   left join " + tbl_dmnghe + " ng on bn.manghe = ng.manghe " +
 "   left join " + tbl_dmdantoc + " dtoc on bn.madt = dtoc.madt " +
 "   left join " + tbl_dmquocgia + " qg on bn.maqg = qg.maqg " +
 "   left join " + tbl_dmxa + " xa on bn.maxa = xa.maxa  " +
 "   left join " + tbl_dmhuyen + " hy on xa.mahuyen = hy.mahuyen  " +
 "   left join " + tbl_dmtinh + " ti on hy.matinh = ti.matinh  " +
 "   left join " + tbl_dsbhyt + " dt on dk.madt = dt.madt " +
 "   left join " + tbl_noitru1 + " cv on nt.mabn = cv.mabn and nt.maba = cv.maba and nt.makb=cv.makb " +
 "   left join " + tbl_dmbenhvien + " bv on cv.mabv = bv.mabv " +
 "   left join " + tbl_dmdonvi + " dv on nt.madv = dv.madv " +
 "   where nt.mabn = E'" + SqlText(pMaBN) + "' and nt.maba = E'" + SqlText(pMaBA) + "'";

            Hashtable oHashTable = GetOneRow(strSql);
            return oHashTable;
        }
    }
}
