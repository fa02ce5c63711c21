/*
 * Builds and runs PostgreSQL reports of inpatient item movements (rows with noitru = 1) for one
 * department (strMaKhoa) and one accounting month (thangkt/namkt), with each query run through
 * GetTable and returned as a DataTable. The constructor fixes the period and department fields
 * that every query method reads, so an instance serves one period and department only. Each report
 * method picks the tbl_c_ or tbl_s_ table set through CheckKetChuyen(strThangLV), builds filter
 * fragments from its integer options, and splices them into a two-level query. The inner level
 * sums loaixn 'xbb' rows as issued and 'nkt', 'ttt' and 'tto' rows as returned, and the outer
 * level nets them per item and price. GetDMNhom lists the product groups whose codes GetBaoCaoNhom
 * can filter on.
 */
using System;
using System.Data;
using LibraryApp;

namespace DataAccess.Adapter
{
	public partial class QLSuDungThuocAdapter : PgFunctions
	{
		private string strTuTruc = "";
		/// <summary>
		/// Supplies the physical table names that every query method splices into its SQL.
		/// </summary>
		clsTableName oTableName = new clsTableName();
		/// <summary>
		/// Supplies CheckKetChuyen, which each report method calls with strThangLV to pick between
		/// the tbl_c_ and tbl_s_ table sets.
		/// </summary>
		CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();
		/// <summary>
		/// Period and department values set once by the constructor and read by the query builders;
		/// the queries compare strThang and strNam as quoted text against thangkt and namkt.
		/// </summary>
		string strThangLV = "", strThang = "", strNam = "", strMaKhoa = "",
				strTenMay = "", strTaiKhoan = "",
				lThang02 = "", lNam02 = "",
				strThang1 = "", strNam1 = "",
				strThang2 = "", strNam2 = "";
		/// <summary>
		/// Numeric forms of the period: iThanght is the year followed by the month, and iThanglui
		/// is that same value six months earlier. ith and inm are scratch values used only by the
		/// constructor.
		/// </summary>
		int ithang = 0, inam = 0, ith = 0, inm = 0, iThanght = 0, iThanglui = 0;
		string strDKToaMoHD = "", strDKToaMoCT = "";
		/// <summary>
		/// pThang and pNam must be numeric strings, because Convert.ToInt32 throws otherwise, and
		/// the DateTime constructor throws for a month outside 1 to 12. pThang must also be two
		/// digits, so that iThanght sorts like the SQL (namrv||thangrv) values it is compared with.
		/// </summary>
		public QLSuDungThuocAdapter(string pThang, string pNam, string pThang02, string pNam02,
			string pMaKhoa, string pTuTruc, string pTaiKhoan, string pTenMay)
		{
			// Takes the shared connection from ClsConnection.conn, which GetTable uses for every
			// query.
			bsConn = LibraryApp.ClsConnection.conn;
			strThang = pThang;
			strNam = pNam;
			// For example, pThang "03" and pNam "2024" give "03/2024", the period key passed to
			// CheckKetChuyen.
			strThangLV = pThang.Trim() + "/" + pNam.Trim();
			strTenMay = pTenMay;
			strMaKhoa = pMaKhoa;
			strTuTruc = pTuTruc;
			strTaiKhoan = pTaiKhoan;
			lThang02 = pThang02;
			lNam02 = pNam02;
			ithang = Convert.ToInt32(pThang);
			inam = Convert.ToInt32(pNam);
			// This is string concatenation before parsing, so "2024" + "03" gives 202403. A
			// one-digit month such as "3" would give 20243, which no longer lines up with
			// six-digit period values.
			iThanght = Convert.ToInt32(pNam + pThang);
			// Works from the first day of the month so that AddMonths only has to shift the month
			// and year.
			DateTime dt =new DateTime (inam, ithang, 1);
			DateTime dtb = dt.AddMonths (-6);
			// For example, 202403 minus six months is September 2023, and PadLeft turns the month
			// 9 into "09", giving 202309. This is the lower bound of the BETWEEN filter in the
			// date-range GetTongHopThuocVTTH.
			iThanglui = Convert.ToInt32(dtb.Year.ToString() + dtb.Month.ToString ().PadLeft(2,'0'));
			// Fills the previous month in the same year. When the month is 01 this branch is
			// skipped, so strThang1 and strNam1 keep their initial values.
			if (ithang - 1 > 0)
			{
				ith = ithang - 1;
				strThang1 = ith.ToString().Trim().PadLeft (2, '0');
				strNam1 = pNam;
			}
			// Fills the month two back. For example, 05 gives "03" in the same year, and 02 falls
			// to the else branch, giving "12" of the previous year.
			if (ithang - 2 > 0)
			{
				ith = ithang - 2;
				strThang2 = ith.ToString().Trim().PadLeft(2, '0');
				strNam2 = pNam;
			}
			else
			{
				strThang2 = "12";
				inm = inam - 1;
				strNam2 = inm.ToString().Trim();
			}
		}
        /// <summary>
        /// Lay thuoc vat tu thu hoi noi tu/tong hop
        /// </summary>
        /// <param name="pRaVien">0=khong ra vien, 1=da ra vien, 2=chuyen khoa, 3=ca hai</param>
        /// <param name="pToaMo">1=toa mo</param>
        public DataTable GetTongHopThuocVTTH(int pRaVien, int pToaMo, int pTuTruc)
        {
            string strQuery, strPSHD, strThuoc, strKhoQL, strLoaiKhoQL, strNhomSP, strBN, strCP;
            string strDKToaMo = "", strTT = "";
            // The table choice is made on every call, so one instance reads whichever table set
            // CheckKetChuyen reports at that moment.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                strPSHD = oTableName.tbl_c_pshdxn;
                strBN = oTableName.tbl_c_bnnoitru;
                strCP = oTableName.tbl_c_chuyenphong;
            }
            else
            {
                strPSHD = oTableName.tbl_s_pshdxn;
                strBN = oTableName.tbl_s_bnnoitru;
                strCP = oTableName.tbl_s_chuyenphong;
            }
            strThuoc = oTableName.tbl_dmthuoc;
            strKhoQL = oTableName.tbl_dmkhoql;
            strLoaiKhoQL = oTableName.tbl_dmloaikhoql;
            strNhomSP = oTableName.tbl_dmnhomsp;
            // Only 1 keeps rows whose kyhieu is 'TMO'. Any other value excludes them, and a null
            // kyhieu is treated as not 'TMO' through COALESCE.
            if (pToaMo == 1)
            {
                strDKToaMo = "";
            }
            else
            {
                strDKToaMo = " AND COALESCE(a.kyhieu,'') != 'TMO' ";
            }
            string sDkn = "";
			// Builds the patient filter against the left-joined nt rows. Case 0 keeps ravien = 0,
			// or a discharge period (namrv||thangrv) later than iThanght. Case 1 keeps a discharge
			// period equal to iThanght. Case 2 keeps nt.madv values that appear as madvn in strCP
			// rows whose madvc is this department. Case 3, and any unlisted value, adds nothing.
			// In cases 0 to 2 a movement row with no matching patient has null nt columns, so it
			// fails the test and drops out.
			switch (pRaVien)
            {
                case 0:
					sDkn = " and (nt.ravien = 0 OR (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) > " + iThanght.ToString() + ")) and nt.madv ='" + strMaKhoa + "'";
                    break;
                case 1:
					sDkn = " and nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) = " + iThanght.ToString() + " and nt.madv ='" + strMaKhoa + "'";
                    break;
                case 2:
					sDkn = " and nt.madv in (select ck.madvn from " + strCP + " ck where ck.madvc ='" + strMaKhoa + "')";
                    break;
                case 3:
                    sDkn = "";
                    break;
            }
			// Only 1 keeps rows with a nonzero toatutruc. Any other value keeps rows whose
			// toatutruc is 0 or null.
			if (pTuTruc == 1)
				strTT = "";
			else
				strTT = " AND coalesce(a.toatutruc, 0) = 0 ";
            // Inner grouping by mahh, giaban and loaixn gives one row per movement type. For
            // example, 10 issued ('xbb') and 3 returned ('nkt') at one price become the rows
            // (slxuat 10, sltra 0) and (0, 3). The outer GROUP BY merges them into soluong 7, and
            // thanhtien is the matching difference of summed thanhtien. Different prices for one
            // item stay as separate output rows.
            strQuery = " SELECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom,";
            strQuery += "        hh.kho, hh.khoql, khoql.diengiai as tenkhoql, hd.dongia ,";
            strQuery += "       sum(hd.slxuat) as slxuat, sum(hd.txuat) as txuat,";
            strQuery += "       sum(hd.sltra) as sltra, sum(hd.ttra) as ttra,";
            strQuery += "       (sum(hd.slxuat) - sum(hd.sltra)) as soluong,";
            strQuery += " (sum(hd.txuat) - sum(hd.ttra)) as thanhtien ";
            strQuery += " FROM (select a.mahh, a.giaban as dongia,";
            strQuery += "           CASE WHEN a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto' THEN sum(a.soluong) ELSE 0.0 END as sltra,";
            strQuery += "           CASE WHEN a.loaixn = 'xbb' THEN sum(a.soluong) ELSE 0.0 END as slxuat ,";
            strQuery += "           CASE WHEN a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto' THEN sum(a.thanhtien) ELSE 0 END as ttra,";
            strQuery += "           CASE WHEN a.loaixn = 'xbb' THEN sum(a.thanhtien) ELSE 0 END as txuat ";
            strQuery += "       from " + strPSHD + " a ";
            strQuery += "       left join " + strBN + " nt on a.mabn = nt.mabn and a.makh = nt.maba ";
            strQuery += "       where a.noitru = 1 ";
            strQuery += "           AND (a.loaixn = 'xbb' OR a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto')";
            strQuery += "           AND a.xoa = 0 ";
            strQuery += "           AND a.thangkt = '" + strThang + "' ";
            strQuery += "           AND a.namkt = '" + strNam + "' ";
            strQuery += "           AND a.madv = '" + strMaKhoa + "' " + sDkn + strDKToaMo + strTT;
            strQuery += "       group by a.mahh, a.giaban, a.loaixn) hd ";
            strQuery += " LEFT JOIN " + strThuoc + " hh ON hd.mahh = hh.mahh ";
            strQuery += " LEFT JOIN " + strLoaiKhoQL + " khoql ON hh.kho = khoql.kho ";
            strQuery += " LEFT JOIN " + strNhomSP + " nh ON hh.manhom = nh.manhom ";
            strQuery += " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, ";
            strQuery += "       hh.kho, hh.khoql, khoql.diengiai , hd.dongia ";
            // Sorts by storage group (khoql) and then by item name.
            strQuery += " ORDER BY hh.khoql, hh.tenhh ";
            DataTable dt = GetTable(strQuery);
            return dt;
        }
		/// <summary>
		/// Date-range variant. pTuNgay and pDenNgay are yyyyMMdd integers, such as 20240301,
		/// compared with to_char(ngayhd, 'yyyyMMdd') cast to numeric, and both bounds are
		/// inclusive. Unlike the other overload, patients come from an INNER JOIN on a derived
		/// current.bnnoitru set, so movement rows without a matching patient are dropped. For
		/// pRaVien outside 0 to 3 the join and the patient filter are both left empty.
		/// </summary>
		public DataTable GetTongHopThuocVTTH(int pTuNgay, int pDenNgay, int pRaVien, int pToaMo, int pTuTruc, string pMaDT)
        {
			string strQuery, strPSHD, strThuoc, strKhoQL, strLoaiKhoQL, strNhomSP, strBN, strCP;
			string strDKToaMo = "", strTT = "", sDk = "", sDkn="", sDKhoa="", sJoin="";
			if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
				strPSHD = oTableName.tbl_c_pshdxn;
				strBN = oTableName.tbl_c_bnnoitru;
				strCP = oTableName.tbl_c_chuyenphong;
            }
            else
            {
				strPSHD = oTableName.tbl_s_pshdxn;
				strBN = oTableName.tbl_s_bnnoitru;
				strCP = oTableName.tbl_s_chuyenphong;
            }
			strThuoc = oTableName.tbl_dmthuoc;
			strKhoQL = oTableName.tbl_dmkhoql;
			strLoaiKhoQL = oTableName.tbl_dmloaikhoql;
			strNhomSP = oTableName.tbl_dmnhomsp;
			switch (pRaVien)
			{
				case 0:
					sDkn = " and coalesce(nt.ravien,0) = 0 and coalesce(nt.namvien,0) = 1 ";
					sJoin = " INNER JOIN ( ";
					sJoin += "  SELECT DISTINCT mabn, maba,makb,madv,namvien,ngayvv,ngayrv,thangkt,namkt,thangrv,namrv, ";
					// Recomputes ravien. Because AND binds tighter than OR, a patient counts as 0
					// when ravien is 0, or when ravien is nonzero but the discharge period is
					// later than iThanght; otherwise the stored ravien is kept. This lets sDkn
					// test ravien as of the report month.
					sJoin +=        "CASE WHEN COALESCE(ravien,0) = 0 OR COALESCE(ravien,0) != 0 AND (namrv||thangrv)::NUMERIC > "+ iThanght.ToString () +" THEN 0 ELSE ravien END AS ravien ";
					sJoin += " FROM current.bnnoitru "; 
					// Limits the patient set to accounting periods from iThanglui to iThanght
					// inclusive. For example, the report month 202403 takes rows from 202309
					// through 202403.
					sJoin += " WHERE (namkt||thangkt)::NUMERIC BETWEEN " + iThanglui.ToString() + " AND " + iThanght.ToString();
					// Cases 0 and 1 exclude any maba that appears in current.chungphong-style
					// records, namely current.chuyenphong rows with madvc equal to this
					// department. Case 2 keeps only such maba, and case 3 applies neither test.
					sJoin += "     AND maba NOT IN (SELECT maba FROM current.chuyenphong WHERE madvc = '" + strMaKhoa + "')";
					sJoin += " ) nt on a.mabn = nt.mabn and a.makh = nt.maba ";
					break;
				case 1:
					// Same join as case 0, but after the ravien recomputation it keeps only
					// patients whose ravien is still nonzero.
					sDkn = " and coalesce(nt.ravien,0) != 0 and coalesce(nt.namvien,0) = 1 ";
					sJoin = " INNER JOIN ( ";
					sJoin += "  SELECT DISTINCT mabn, maba,makb,madv,namvien,ngayvv,ngayrv,thangkt,namkt,thangrv,namrv, ";
					sJoin +=        "CASE WHEN COALESCE(ravien,0) = 0 OR COALESCE(ravien,0) != 0 AND (namrv||thangrv)::NUMERIC > "+ iThanght.ToString () +" THEN 0 ELSE ravien END AS ravien ";
					sJoin += " FROM current.bnnoitru "; 
					sJoin += " WHERE (namkt||thangkt)::NUMERIC BETWEEN " + iThanglui.ToString() + " AND " + iThanght.ToString();
					sJoin += "     AND maba NOT IN (SELECT maba FROM current.chuyenphong WHERE madvc = '" + strMaKhoa + "')";
					sJoin += " ) nt on a.mabn = nt.mabn and a.makh = nt.maba ";
					break;
				case 2:
					sDkn = " and coalesce(nt.namvien,0) = 1 ";
					sJoin = " INNER JOIN ( ";
					sJoin += "  SELECT DISTINCT mabn, maba,makb,madv,namvien,ngayvv,ngayrv,thangkt,namkt,thangrv,namrv, ";
					sJoin +=        "CASE WHEN COALESCE(ravien,0) = 0 OR COALESCE(ravien,0) != 0 AND (namrv||thangrv)::NUMERIC > "+ iThanght.ToString () +" THEN 0 ELSE ravien END AS ravien ";
					sJoin += " FROM current.bnnoitru "; 
					sJoin += " WHERE (namkt||thangkt)::NUMERIC BETWEEN " + iThanglui.ToString() + " AND " + iThanght.ToString();
					sJoin += "     AND maba IN (SELECT maba FROM current.chuyenphong WHERE madvc = '" + strMaKhoa + "')";
					sJoin += " ) nt on a.mabn = nt.mabn and a.makh = nt.maba ";
					break;
				case 3:
					sDkn = " and coalesce(nt.namvien,0) = 1 ";
					sJoin = " INNER JOIN ( ";
					sJoin += "  SELECT DISTINCT mabn, maba,makb,madv,namvien,ngayvv,ngayrv,thangkt,namkt,thangrv,namrv, ";
					sJoin +=        "CASE WHEN COALESCE(ravien,0) = 0 OR COALESCE(ravien,0) != 0 AND (namrv||thangrv)::NUMERIC > "+ iThanght.ToString () +" THEN 0 ELSE ravien END AS ravien ";
					sJoin += " FROM current.bnnoitru "; 
					sJoin += " WHERE (namkt||thangkt)::NUMERIC BETWEEN " + iThanglui.ToString() + " AND " + iThanght.ToString();
					sJoin += " ) nt on a.mabn = nt.mabn and a.makh = nt.maba ";
					break;
            }
			// Chooses both the kyhieu/toatutruc filter (sDKhoa) and a restriction on sohd (sDk).
			// Values 2 to 4 require a current.chungtu document with an empty thanhtoan, ngayhd
			// inside the date range, and the same inpatient, department and period conditions. The
			// final else instead requires thanhtoan '1' and an empty kyhieu.
			if (pToaMo == 1)
            {
				sDKhoa = "";
				sDk = "";
            }
			else if (pToaMo == 2)
            {
				// Value 2 keeps non-'TMO' rows with no toatutruc; value 3 below keeps only 'TMO'
				// rows with no toatutruc.
				sDKhoa = " AND COALESCE(a.kyhieu,'') != 'TMO' AND coalesce(a.toatutruc, 0) = 0 ";
				sDk = " AND a.sohd in ( select sohd from current.chungtu " +
					"          where coalesce(thanhtoan,'')= '' " +
					"          and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
					"             and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
					"			    and coalesce(noitru,0) = 1 " +
					"			    and coalesce(xoa,0) = 0 " +
					"			    and madv = '" + strMaKhoa + "' " +
					"			    and thangkt = '" + strThang + "' " +
					"			    and namkt = '" + strNam + "')";
            }
			else if (pToaMo == 3)
            {
				sDKhoa = " AND COALESCE(a.kyhieu,'') = 'TMO' AND coalesce(a.toatutruc, 0) = 0 ";
				sDk = " AND a.sohd in ( select sohd " +
					"       from current.chungtu where coalesce(thanhtoan,'')= '' " +
					"          and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
					"          and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
					"			and coalesce(noitru,0) = 1 " +
					"			and coalesce(xoa,0) = 0 " +
					"			and madv = '" + strMaKhoa + "' " +
					"			and thangkt = '" + strThang + "' " +
					"			and namkt = '" + strNam + "')";
            }
			else if (pToaMo == 4)
			{
				// Value 4 keeps only rows with a nonzero toatutruc, with no test on kyhieu.
				sDKhoa = " AND coalesce(a.toatutruc, 0) != 0 ";
				sDk = " AND a.sohd in ( select sohd " +
					"		 from current.chungtu " +
					"          where coalesce(thanhtoan,'')= '' " +
					"             and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
					"             and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
					"			   and coalesce(noitru,0) = 1 " +
					"			   and coalesce(xoa,0) = 0 " +
					"			   and madv = '" + strMaKhoa + "' " +
					"			   and thangkt = '" + strThang + "' " +
					"			   and namkt = '" + strNam + "')";
            }
			else
			{
				// Covers 0 and every value above 4.
				sDKhoa = "";
				sDk = " AND a.sohd in ( select sohd " +
					"		 from current.chungtu " +
					"          where coalesce(thanhtoan,'')= '1' " +
					"			   and coalesce(kyhieu,'') = '' " +
					"			   and coalesce(noitru,0) = 1 " +
					"			   and coalesce(xoa,0) = 0 " +
					"			   and madv = '" + strMaKhoa + "' " +
					"			   and thangkt = '" + strThang + "' " +
					"			   and namkt = '" + strNam + "' " +
					"             and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
					"             and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) <= "+ pDenNgay.ToString () +
					"             )";
			}
			string sdkMaDT="";
			// pMaDT is inserted verbatim inside IN ( ), so the caller must pass ready SQL list
			// items, such as "1,2", which gives AND a.madt IN (1,2). An empty string applies no
			// madt filter.
			if (pMaDT=="")
				sdkMaDT="";
			else
				sdkMaDT=" AND a.madt IN ("+ pMaDT+")";
			// The "0" prefix makes an empty setting parse as 0, and "3" becomes "03", which is 3.
			// A non-numeric setting makes Convert.ToInt16 throw.
			int itenhh=Convert.ToInt16("0"+ClsThamSo.GetThamSo("maubhyt.tenhh"));
			// The first item of the tuple from getTenHH is SQL text, spliced into the SELECT as
			// the tenhh column.
			string stenhh=getTenHH(itenhh).Item1.ToString ();
			strQuery = " SELECT hd.mahh, " + stenhh + @" as tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom,
       hh.kho, hh.khoql, khoql.diengiai as tenkhoql, hd.dongia ,
       sum(hd.slxuat) as slxuat, sum(hd.txuat) as txuat,
       sum(hd.sltra) as sltra, sum(hd.ttra) as ttra,
       (sum(hd.slxuat) - sum(hd.sltra)) as soluong, (sum(hd.txuat) - sum(hd.ttra)) as thanhtien ";

			strQuery += " FROM (select a.mahh, a.giaban as dongia, ";
			strQuery += "           CASE WHEN a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto' THEN sum(a.soluong) ELSE 0.0 END as sltra, ";
			strQuery += "           CASE WHEN a.loaixn = 'xbb' THEN sum(a.soluong) ELSE 0.0 END as slxuat , ";
			strQuery += "           CASE WHEN a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto' THEN sum(a.thanhtien) ELSE 0 END as ttra, ";
			strQuery += "           CASE WHEN a.loaixn = 'xbb' THEN sum(a.thanhtien) ELSE 0 END as txuat ";
			strQuery += "       from " + strPSHD + " a ";
			strQuery += "       " + sJoin + " ";
			strQuery += "       where a.noitru = 1 " + sdkMaDT + " ";
			strQuery += "           AND (a.loaixn = 'xbb' OR a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto') ";
			strQuery += "           AND a.thangkt = '" + strThang + "' ";
			strQuery += "           AND a.namkt = '" + strNam + "' ";
			// sDkn comes from the pRaVien switch, while sDKhoa and sDk come from the pToaMo chain.
			strQuery += "           AND a.madv = '" + strMaKhoa + "' " + sDkn + sDKhoa + sDk + " ";
			// Narrows the rows to movement dates within the inclusive yyyyMMdd range, on top of
			// the accounting month filter.
			strQuery += "           AND cast(to_char(a.ngayhd, 'yyyyMMdd') as numeric) BETWEEN " + pTuNgay.ToString() + " AND " + pDenNgay.ToString() + " ";
			strQuery += "           AND coalesce(a.xoa,0) = 0 ";
			strQuery += "       group by a.mahh, a.giaban, a.loaixn) hd ";
			strQuery += " LEFT JOIN " + strThuoc + " hh ON hd.mahh = hh.mahh ";
			strQuery += " LEFT JOIN " + strLoaiKhoQL + " khoql ON hh.kho = khoql.kho ";
			strQuery += " LEFT JOIN " + strNhomSP + " nh ON hh.manhom = nh.manhom ";

			// hamluong and dachat are in the GROUP BY so the name expression from getTenHH may
			// refer to them. The grouping still yields one row per item and price.
			strQuery += "GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.hamluong,hh.dachat, hh.manhom, nh.tennhom, " +
				"       hh.kho, hh.khoql, khoql.diengiai , hd.dongia" +
				" ORDER BY hh.khoql, hh.tenhh ";

			DataTable dt = GetTable(strQuery);
			return dt;
        }
		/// <summary>
		/// Returns every product group ordered by manhom, with a chon column fixed to false on
		/// every row.
		/// </summary>
		public DataTable GetDMNhom()
		{
			string strQuery,strNhomSP;
			strNhomSP = oTableName.tbl_dmnhomsp;
            strQuery =  "SELECT manhom, tennhom, cast(0 as boolean) as chon "
                     + "   FROM " + strNhomSP + "  "
					 + "   ORDER BY manhom ";
            DataTable dt = GetTable(strQuery);
            return dt;
		}
        /// <summary>
        /// Same aggregation and filters as the month-only GetTongHopThuocVTTH, except that rows are
        /// ordered by group (manhom) and an optional group filter is applied.
        /// </summary>
        public DataTable GetBaoCaoNhom(string pDieuKien, int pRaVien, int pToaMo, int pTuTruc)
        {
			string strQuery, strPSHD, strThuoc, strKhoQL, strLoaiKhoQL, strNhomSP, strBN, strCP;
			string strDKToaMo = "", strTT = "";
			if (!oCheckLogIn.CheckKetChuyen(strThangLV))
			{
				strPSHD = oTableName.tbl_c_pshdxn;
				strBN = oTableName.tbl_c_bnnoitru;
				strCP = oTableName.tbl_c_chuyenphong;
			}
			else
			{
				strPSHD = oTableName.tbl_s_pshdxn;
				strBN = oTableName.tbl_s_bnnoitru;
				strCP = oTableName.tbl_s_chuyenphong;
			}
			strThuoc = oTableName.tbl_dmthuoc;
			strKhoQL = oTableName.tbl_dmkhoql;
			strLoaiKhoQL = oTableName.tbl_dmloaikhoql;
			strNhomSP = oTableName.tbl_dmnhomsp;
			string sDkn = "";
			switch (pRaVien)
			{
				case 0:
					sDkn = " and (nt.ravien = 0 OR (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) > " + iThanght.ToString() + ")) and nt.madv ='" + strMaKhoa + "'";
					break;
				case 1:
					sDkn = " and nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) = " + iThanght.ToString() + " and nt.madv ='" + strMaKhoa + "'";
					break;
				case 2:
					sDkn = " and nt.madv in (select ck.madvn from " + strCP + " ck where ck.madvc ='" + strMaKhoa + "')";
					break;
				case 3:
					sDkn = "";
					break;
			}
			if (pToaMo == 1)
			{
				strDKToaMo = "";
			}
			else
			{
				strDKToaMo = " AND COALESCE(a.kyhieu,'') != 'TMO' ";
			}
			if (pTuTruc == 1)
				strTT = "";
			else
				strTT = " AND coalesce(a.toatutruc, 0) = 0 ";
			// An empty pDieuKien means all groups. Any other value is appended after IN as is, so
			// it must be a complete parenthesised list such as ('01','02').
			if (pDieuKien == "")
			{
				strQuery = " SELECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom,";
				strQuery += "        hh.kho, hh.khoql, khoql.diengiai as tenkhoql, hd.dongia ,";
				strQuery += "       sum(hd.slxuat) as slxuat, sum(hd.txuat) as txuat,";
				strQuery += "       sum(hd.sltra) as sltra, sum(hd.ttra) as ttra,";
				strQuery += "       (sum(hd.slxuat) - sum(hd.sltra)) as soluong,";
				strQuery += " (sum(hd.txuat) - sum(hd.ttra)) as thanhtien ";
				strQuery += " FROM (select a.mahh, a.giaban as dongia,";
				strQuery += "           CASE WHEN a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto' THEN sum(a.soluong) ELSE 0.0 END as sltra,";
				strQuery += "           CASE WHEN a.loaixn = 'xbb' THEN sum(a.soluong) ELSE 0.0 END as slxuat ,";
				strQuery += "           CASE WHEN a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto' THEN sum(a.thanhtien) ELSE 0 END as ttra,";
				strQuery += "           CASE WHEN a.loaixn = 'xbb' THEN sum(a.thanhtien) ELSE 0 END as txuat ";
				strQuery += "       from " + strPSHD + " a ";
				strQuery += "       left join " + strBN + " nt on a.mabn = nt.mabn and a.makh = nt.maba ";
				strQuery += "       where a.noitru = 1 ";
				strQuery += "           AND (a.loaixn = 'xbb' OR a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto')";
				strQuery += "           AND a.xoa = 0 ";
				strQuery += "           AND a.thangkt = '" + strThang + "' ";
				strQuery += "           AND a.namkt = '" + strNam + "' ";
				strQuery += "           AND a.madv = '" + strMaKhoa + "' " + sDkn + strDKToaMo + strTT;
				strQuery += "       group by a.mahh, a.giaban, a.loaixn) hd ";
				strQuery += " LEFT JOIN " + strThuoc + " hh ON hd.mahh = hh.mahh ";
				strQuery += " LEFT JOIN " + strLoaiKhoQL + " khoql ON hh.kho = khoql.kho ";
				strQuery += " LEFT JOIN " + strNhomSP + " nh ON hh.manhom = nh.manhom ";
				strQuery += " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, ";
				strQuery += "       hh.kho, hh.khoql, khoql.diengiai , hd.dongia ";
				strQuery += " ORDER BY hh.manhom, hh.tenhh ";
			}
			else
			{
				strQuery = " SELECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom,";
				strQuery += "        hh.kho, hh.khoql, khoql.diengiai as tenkhoql, hd.dongia ,";
				strQuery += "       sum(hd.slxuat) as slxuat, sum(hd.txuat) as txuat,";
				strQuery += "       sum(hd.sltra) as sltra, sum(hd.ttra) as ttra,";
				strQuery += "       (sum(hd.slxuat) - sum(hd.sltra)) as soluong,";
				strQuery += " (sum(hd.txuat) - sum(hd.ttra)) as thanhtien ";
				strQuery += " FROM (select a.mahh, a.giaban as dongia,";
				strQuery += "           CASE WHEN a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto' THEN sum(a.soluong) ELSE 0.0 END as sltra,";
				strQuery += "           CASE WHEN a.loaixn = 'xbb' THEN sum(a.soluong) ELSE 0.0 END as slxuat ,";
				strQuery += "           CASE WHEN a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto' THEN sum(a.thanhtien) ELSE 0 END as ttra,";
				strQuery += "           CASE WHEN a.loaixn = 'xbb' THEN sum(a.thanhtien) ELSE 0 END as txuat ";
				strQuery += "       from " + strPSHD + " a ";
				strQuery += "       left join " + strBN + " nt on a.mabn = nt.mabn and a.makh = nt.maba ";
				strQuery += "       where a.noitru = 1 ";
				strQuery += "           AND (a.loaixn = 'xbb' OR a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto')";
				strQuery += "           AND a.xoa = 0 ";
				strQuery += "           AND a.thangkt = '" + strThang + "' ";
				strQuery += "           AND a.namkt = '" + strNam + "' ";
				strQuery += "           AND a.madv = '" + strMaKhoa + "' " + sDkn + strDKToaMo + strTT;
				strQuery += "       group by a.mahh, a.giaban, a.loaixn) hd ";
				strQuery += " LEFT JOIN " + strThuoc + " hh ON hd.mahh = hh.mahh ";
				strQuery += " LEFT JOIN " + strLoaiKhoQL + " khoql ON hh.kho = khoql.kho ";
				strQuery += " LEFT JOIN " + strNhomSP + " nh ON hh.manhom = nh.manhom ";
				// The filter applies to hh after the LEFT JOIN, so when a list is given, items
				// with no match in the drug catalogue are dropped because their manhom is null.
				strQuery += " WHERE hh.manhom IN " + pDieuKien;
				strQuery += " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, ";
				strQuery += "       hh.kho, hh.khoql, khoql.diengiai , hd.dongia ";
				strQuery += " ORDER BY hh.manhom, hh.tenhh ";
			}
            DataTable dt = GetTable(strQuery);
            return dt;
        }
		
		/// <summary>
		/// Combines the group filter of GetBaoCaoNhom with an inclusive yyyyMMdd range on a.ngayhd.
		/// The patient, 'TMO' and toatutruc filters match the month-only version, and the name
		/// column follows the maubhyt.tenhh setting.
		/// </summary>
		public DataTable GetBaoCaoNhom(string pDieuKien,int pTuNgay,int pDenNgay, int pRaVien, int pToaMo, int pTuTruc)
		{
			string strQuery, strPSHD, strThuoc, strKhoQL, strLoaiKhoQL, strNhomSP, strBN, strCP;
			string strDKToaMo = "", strTT = "";
			if (!oCheckLogIn.CheckKetChuyen(strThangLV))
			{
				strPSHD = oTableName.tbl_c_pshdxn;
				strBN = oTableName.tbl_c_bnnoitru;
				strCP = oTableName.tbl_c_chuyenphong;
			}
			else
			{
				strPSHD = oTableName.tbl_s_pshdxn;
				strBN = oTableName.tbl_s_bnnoitru;
				strCP = oTableName.tbl_s_chuyenphong;
			}
			strThuoc = oTableName.tbl_dmthuoc;
			strKhoQL = oTableName.tbl_dmkhoql;
			strLoaiKhoQL = oTableName.tbl_dmloaikhoql;
			strNhomSP = oTableName.tbl_dmnhomsp;
			// Same patient filter as in GetTongHopThuocVTTH without dates, applied to the
			// left-joined strBN rows.
			string sDkn="";
			switch(pRaVien)
            {
                case 0:
					sDkn=" and (nt.ravien = 0 OR (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) > "+ iThanght.ToString ()+@")) and nt.madv ='"+ strMaKhoa+"'";
                    break;
                case 1:
					sDkn=" and nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) = "+ iThanght.ToString ()+" and nt.madv ='"+ strMaKhoa+"'";
                    break;
                case 2:
					sDkn=" and nt.madv in (select ck.madvn from "+ strCP+" ck where ck.madvc ='"+ strMaKhoa +"')";
                    break;
                case 3:
                    sDkn="";
                    break;
            }
			if (pToaMo == 1)
			{
				strDKToaMo = "";
			}
			else
			{
				strDKToaMo = " AND COALESCE(a.kyhieu,'') != 'TMO' ";
			}
			if (pTuTruc == 1)
				strTT = "";
			else
				strTT = " AND coalesce(a.toatutruc, 0) = 0 ";
			int itenhh=Convert.ToInt16("0"+ClsThamSo.GetThamSo("maubhyt.tenhh"));
			string stenhh="";
			// Builds the name expression inline. 0 and 1 give tenhh alone. 2 gives "tenhc
			// (tenhh)". 3 gives "tenhh hamluong". 4 gives "tenhc hamluong (tenhh)", for example "X
			// 500mg (Y)". 5 gives "tenhc (tenhh hamluong)". Cases 0 to 5 wrap each part in
			// coalesce.
			switch(itenhh)
            {
                case 0: case 1:
					stenhh=" coalesce(hh.tenhh,'') ";
                    break;
                case 2:
					stenhh="coalesce(hh.tenhc,'') || ' (' || coalesce(hh.tenhh,'') || ')' ";
                    break;
                case 3:
					stenhh="coalesce(hh.tenhh,'') || ' ' || coalesce(hh.hamluong,'') ";
                    break;
                case 4:
					stenhh="coalesce(hh.tenhc,'') || ' ' || coalesce(hh.hamluong,'') || ' (' || coalesce(hh.tenhh,'') || ')' ";
                    break;
                case 5:
					stenhh="coalesce(hh.tenhc,'') || ' (' || coalesce(hh.tenhh,'') || ' ' || coalesce(hh.hamluong,'') || ')'";
                    break;
                default:
				    // This default has no coalesce, and PostgreSQL || yields NULL when any operand
				    // is NULL, so a missing tenhc or tenhh makes the whole name NULL.
				    stenhh="hh.tenhc || ' (' || hh.tenhh || ') ' ";
                    break;
            }
			if (pDieuKien == "")
			{
				strQuery = " SELECT hd.mahh, "+ stenhh +@" as tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom,";
				strQuery += "        hh.kho, hh.khoql, khoql.diengiai as tenkhoql, hd.dongia ,";
				strQuery += "       sum(hd.slxuat) as slxuat, sum(hd.txuat) as txuat,";
				strQuery += "       sum(hd.sltra) as sltra, sum(hd.ttra) as ttra,";
				strQuery += "       (sum(hd.slxuat) - sum(hd.sltra)) as soluong,";
				strQuery += " (sum(hd.txuat) - sum(hd.ttra)) as thanhtien ";
				strQuery += " FROM (select a.mahh, a.giaban as dongia,";
				strQuery += "           CASE WHEN a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto' THEN sum(a.soluong) ELSE 0.0 END as sltra,";
				strQuery += "           CASE WHEN a.loaixn = 'xbb' THEN sum(a.soluong) ELSE 0.0 END as slxuat ,";
				strQuery += "           CASE WHEN a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto' THEN sum(a.thanhtien) ELSE 0 END as ttra,";
				strQuery += "           CASE WHEN a.loaixn = 'xbb' THEN sum(a.thanhtien) ELSE 0 END as txuat ";
				strQuery += "       from " + strPSHD + " a ";
				strQuery += "       left join " + strBN + " nt on a.mabn = nt.mabn and a.makh = nt.maba ";
				// Uses current.isnull with a default of 0 for noitru and xoa, where the month-only
				// version compares a.noitru and a.xoa directly.
				strQuery += "       where current.isnull(a.noitru,0) = 1 ";
				strQuery += "           AND (a.loaixn = 'xbb' OR a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto')";
				strQuery += "           AND current.isnull(a.xoa,0) = 0 ";
				strQuery += "           AND a.thangkt = '" + strThang + "' ";
				strQuery += "           AND a.namkt = '" + strNam + "' ";
				strQuery += "           AND a.madv = '" + strMaKhoa + "' " + sDkn + strDKToaMo + strTT;
				// The two bounds together give the same inclusive range as BETWEEN, on yyyyMMdd
				// values.
				strQuery += "           AND cast(to_char(a.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + " ";
				strQuery += "           AND cast(to_char(a.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() + " ";
				strQuery += "       group by a.mahh, a.giaban, a.loaixn) hd ";
				strQuery += " LEFT JOIN " + strThuoc + " hh ON hd.mahh = hh.mahh ";
				strQuery += " LEFT JOIN " + strLoaiKhoQL + " khoql ON hh.kho = khoql.kho ";
				strQuery += " LEFT JOIN " + strNhomSP + " nh ON hh.manhom = nh.manhom ";
				// hh.hamluong is grouped because the name expressions for settings 3 to 5
				// reference it.
				strQuery += " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.hamluong, hh.manhom, nh.tennhom, ";
				strQuery += "       hh.kho, hh.khoql, khoql.diengiai , hd.dongia ";
				strQuery += " ORDER BY hh.manhom, hh.tenhh ";
			}
			else
			{
				strQuery = " SELECT hd.mahh, "+ stenhh +@" as tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom,";
				strQuery += "        hh.kho, hh.khoql, khoql.diengiai as tenkhoql, hd.dongia ,";
				strQuery += "       sum(hd.slxuat) as slxuat, sum(hd.txuat) as txuat,";
				strQuery += "       sum(hd.sltra) as sltra, sum(hd.ttra) as ttra,";
				strQuery += "       (sum(hd.slxuat) - sum(hd.sltra)) as soluong,";
				strQuery += " (sum(hd.txuat) - sum(hd.ttra)) as thanhtien ";
				strQuery += " FROM (select a.mahh, a.giaban as dongia,";
				strQuery += "           CASE WHEN a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto' THEN sum(a.soluong) ELSE 0.0 END as sltra,";
				strQuery += "           CASE WHEN a.loaixn = 'xbb' THEN sum(a.soluong) ELSE 0.0 END as slxuat ,";
				strQuery += "           CASE WHEN a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto' THEN sum(a.thanhtien) ELSE 0 END as ttra,";
				strQuery += "           CASE WHEN a.loaixn = 'xbb' THEN sum(a.thanhtien) ELSE 0 END as txuat ";
				strQuery += "       from " + strPSHD + " a ";
				strQuery += "       left join " + strBN + " nt on a.mabn = nt.mabn and a.makh = nt.maba ";
				strQuery += "       where current.isnull(a.noitru,0) = 1 ";
				strQuery += "           AND (a.loaixn = 'xbb' OR a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto')";
				strQuery += "           AND current.isnull(a.xoa,0) = 0 ";
				strQuery += "           AND a.thangkt = '" + strThang + "' ";
				strQuery += "           AND a.namkt = '" + strNam + "' ";
				strQuery += "           AND a.madv = '" + strMaKhoa + "' " + sDkn + strDKToaMo + strTT;
				strQuery += "           AND cast(to_char(a.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + " ";
				strQuery += "           AND cast(to_char(a.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() + " ";
				strQuery += "       group by a.mahh, a.giaban, a.loaixn) hd ";
				strQuery += " LEFT JOIN " + strThuoc + " hh ON hd.mahh = hh.mahh ";
				strQuery += " LEFT JOIN " + strLoaiKhoQL + " khoql ON hh.kho = khoql.kho ";
				strQuery += " LEFT JOIN " + strNhomSP + " nh ON hh.manhom = nh.manhom ";
				// Same rule as the month-only version: pDieuKien must be a full parenthesised
				// list, and it filters the joined catalogue rows.
				strQuery += " WHERE hh.manhom IN " + pDieuKien;
				strQuery += " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.hamluong, hh.manhom, nh.tennhom, ";
				strQuery += "       hh.kho, hh.khoql, khoql.diengiai , hd.dongia ";
				strQuery += " ORDER BY hh.manhom, hh.tenhh ";
			}
			DataTable dt=GetTable(strQuery);
			return dt;
		}


	}
}
