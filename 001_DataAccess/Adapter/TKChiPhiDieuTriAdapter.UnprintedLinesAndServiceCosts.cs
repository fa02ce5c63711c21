/*
 * Builds PostgreSQL SELECT statements for inpatient treatment cost lines and runs each one through
 * GetTable, returning the resulting DataTable. Drug and supply lines come from the document table
 * named by tbl_c_pshdxn, joined to the drug catalogue and the payer catalogue. Service lines come
 * from a service-order table joined to the service catalogue and the payer catalogue. Each
 * caller-supplied string goes through QuoteSafe and is spliced into the SQL text inside single
 * quotes, while integers and date parts are appended as decimal text. System parameters read
 * through ClsThamSo pick the item-name format, extra filters and which catalogue price columns are
 * returned. Table choice depends on the class members oTableName, oCheckLogIn and strThang.
 */
using System;
using System.Data;
using DataAccess;
using LibraryApp;
using Npgsql;

namespace DataAccess.Adapter
{
	public partial class TKChiPhiDieuTriAdapter : PgFunctions
	{
		/// <summary>
		/// Doubles each single quote so the value can sit inside a SQL string literal, e.g. a'b
		/// becomes a''b. Null stays null, and since C# concatenation turns null into empty text, a
		/// null argument ends up as the empty literal '' in every query here.
		/// </summary>
		private static string QuoteSafe(string pValue)
		{
			if ( pValue == null )
				return null;
			return pValue.Replace("'", "''");
		}
		
		/// <summary>
		/// Returns the dispensed drug and supply lines ('xbb' documents, inpatient, not deleted)
		/// for one patient, record, department, document number and accounting month and year.
		/// Quantities and amounts are summed per distinct item, price and payer combination. pNgay
		/// must be the document date written as a yyyyMMdd integer, because it is compared with
		/// to_char(ngayhd, 'yyyyMMdd') cast to numeric.
		/// </summary>
		public DataTable GetChungTuChiTietChuaIn(string pMaBN, string pMaBA, string pMaDV, string pSoHD, int pNgay, string pThang, string pNam)
		{
			string strSQL = "";
			string strTableName;

			if ( !oCheckLogIn.CheckKetChuyen(strThang) )
				strTableName = oTableName.tbl_c_pshdxn;
			else
				strTableName = oTableName.tbl_c_pshdxn;

			string varTableMedExp = oTableName.tbl_dmthuoc;
			string varTableCost = oTableName.tbl_dmdoituong;
			// Prefixing "0" makes an empty or null parameter parse as 0, and "3" becomes "03",
			// which is 3. Text that is not a number throws FormatException, and values above 32767
			// throw OverflowException.
			int iTenHH = Convert.ToInt16("0" + ClsThamSo.GetThamSo("maubhyt.tenhh"));
			
			string varTenHH = "";

			// Picks the SQL expression for the displayed item name. Values 0 and 1 use the
			// catalogue trade name alone. Values 2 to 5 combine the trade name, the active
			// ingredient and the strength, each wrapped in coalesce so a missing part becomes
			// empty instead of blanking the whole name.
			switch ( iTenHH )
            {
	            case 0:
	            case 1:
		            varTenHH = " coalesce(dm.tenhh,'') ";
		            break;
		
		        case 2:
		            varTenHH = " coalesce(dm.tenhc,'') || ' (' || coalesce(dm.tenhh,'') || ')' ";
		            break;
		
		        case 3:
		            varTenHH = " coalesce(dm.tenhh,'') || ' ' || coalesce(dm.hamluong,'') ";
		            break;
		
		        case 4:
		            varTenHH = " coalesce(dm.tenhc,'') || ' ' || coalesce(dm.hamluong,'') || ' (' || coalesce(dm.tenhh,'') || ')' ";
		            break;
		
		        case 5:
		            varTenHH = " coalesce(dm.tenhc,'') || ' (' || coalesce(dm.tenhh,'') || ' ' || coalesce(dm.hamluong,'') || ')' ";
		            break;
		
		        case 6:
		            varTenHH = " hd.tenhh || ' (' || hd.tenhc || ') ' ";
		            break;
		
		        case 7:
		            varTenHH = " hd.tenhh || ' ' || hd.hamluong || ' (' || hd.tenhc || ') ' ";
		            break;
		
		        case 8:
		            varTenHH = " hd.tenhh || ' (' || hd.tenhc || ' ' || hd.hamluong || ') ' ";
		            break;
		
		        case 9:
		            varTenHH = " hd.tenhc || ' (' || hd.tenhh || ') ' || hd.hamluong ";
		            break;
		
		        default:
		            varTenHH = " hd.tenhc || ' (' || hd.tenhh || ') ' ";
		            break;
            }
            
			// The inner query sets giabh to giabhyt when that is above zero, otherwise to giaban,
			// and sets chenhlech to their difference only in the first case. Example: giaban 12000
			// and giabhyt 10000 give giabh 10000 and chenhlech 2000, and with a summed soluong of
			// 3 the outer thanhtiencl is 6000. Items in kho '03' get phan '3', and all others,
			// including rows with no catalogue match, get phan '1'. The discount and service
			// columns are constant zeros, and the rows are ordered by kho.
			strSQL = "SELECT hd.mahh, hd.tenhh, hd.dvt, hd.phan , hd.tenphan ,   hd.kho, hd.bhthanhtoan, hd.bhyt, '' as maloai,  hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngaylap, hd.ngayhien,  hd.soluong,hd.thanhtien, coalesce(hd.thanhtienbhyt,0) as thanhtienbh,  hd.chenhlech, hd.chenhlech * hd.soluong as thanhtiencl,   cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam, cast(0 as numeric) as dichvu, cast(0 as numeric) as thanhtienmg  FROM       (SELECT ct.mahh, " + varTenHH + " as tenhh, dm.tenhc, dm.dvt, dm.dachat, dm.kho, dm.thuock, ct.giavat, ct.giaban as dongia,           CASE WHEN coalesce(ct.giabhyt,0) > 0 THEN ct.giabhyt ELSE ct.giaban END as giabh,           CASE WHEN coalesce(ct.giabhyt,0) > 0 THEN (ct.giaban - coalesce(ct.giabhyt,0)) ELSE 0 END as chenhlech,           ct.handung, ct.madt, ct.mathe, dt.bhyt, ct.bhyt as bhthanhtoan,           cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) as ngaylap,           cast(to_char(ct.ngayhd, 'dd/MM/yyyy') as varchar) as ngayhien,           sum(ct.soluong) as soluong ,          sum(thanhtien) as thanhtien,           sum(thanhtienbhyt) as thanhtienbhyt,           CASE WHEN dm.kho = '03' THEN  '3' ELSE '1'  END  as phan ,           CASE WHEN dm.kho = '03' THEN  '3. Vật tư tiêu hao'  ELSE '1. Thuốc, hóa chất, máu, dịch truyền'   END  as tenphan      FROM " + strTableName + " ct       LEFT JOIN " + varTableCost + " dt ON ct.madt = dt.madt       LEFT JOIN " + varTableMedExp + " dm ON ct.mahh = dm.mahh       WHERE ct.noitru = 1  AND ct.xoa = 0 and ct.loaixn = 'xbb'           AND ct.mabn = '" + QuoteSafe(pMaBN) + "'           AND ct.makh = '" + QuoteSafe(pMaBA) + "'           AND ct.madv = '" + QuoteSafe(pMaDV) + "'           AND ct.sohd = '" + QuoteSafe(pSoHD) + "' " + strDKToaMoHD + "          AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) = " + pNgay.ToString() + "          AND ct.thangkt = '" + QuoteSafe(pThang) + "'           AND ct.namkt = '" + QuoteSafe(pNam) + "'       GROUP BY ct.mahh, ct.giavat, ct.giaban, ct.giabhyt, ct.handung, ct.madt, ct.mathe, ct.ngayhd, dt.bhyt,           ct.bhyt, dm.tenhh, dm.tenhc, dm.hamluong, dm.dvt, dm.dachat, dm.kho, dm.thuock) as hd  ORDER BY hd.kho";

			DataTable oDataTable = GetTable(strSQL);
			return oDataTable;
		}
		
		/// <summary>
		/// Returns every inpatient drug and supply line of one record on the calendar day of pNgay,
		/// whatever the document type. The day, month and year are matched separately through
		/// date_part, so the time of day in pNgay is ignored.
		/// </summary>
		public DataTable GetChungTuChiTiet(string pMaBA, DateTime pNgay)
		{
			string strSQL;

			string strTableName;
			
			if ( !oCheckLogIn.CheckKetChuyen(strThang) )
				strTableName = oTableName.tbl_c_pshdxn;
			else
				strTableName = oTableName.tbl_c_pshdxn;

			string varTableMedExp = oTableName.tbl_dmthuoc;
			string varTableCost = oTableName.tbl_dmdoituong;
			
			// kho 01, 02, 04, 05 and 06 go to phan 1, and any other kho, including null from an
			// unmatched catalogue row, goes to phan 3. Within that, 01, 04 and 06 map to muc 6, 02
			// and 05 to muc 4, and the rest to muc 7. nhaptra is 1 only for 'nkt' documents. The
			// joins trim both codes, so padded codes still match. Because NULL != 1 is not true,
			// rows with a null xoa are excluded.
			strSQL = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt,  CASE WHEN hd.loaixn = 'nkt' THEN  1 ELSE 0 END  as nhaptra ,  CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04'           or hh.kho = '05' or hh.kho = '06' THEN  1       ELSE 3  END  as phan ,  CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04'           or hh.kho = '05' or hh.kho = '06' THEN  'I. THUỐC, HÓA CHẤT, MÁU, DỊCH TRUYỀN :'       ELSE 'III. VẬT TƯ TIÊU HAO :'  END  as tenphan ,  CASE WHEN hh.kho = '01' or hh.kho = '04'           or hh.kho = '06' THEN  6       WHEN hh.kho = '02' or hh.kho = '05' THEN 4       ELSE 7  END  as muc ,  CASE WHEN hh.kho = '01' or hh.kho = '04'           or hh.kho = '06' THEN  '6. Thuốc:'       WHEN hh.kho = '02' or hh.kho = '05' THEN '4. Dịch truyền, máu, đạm:'       ELSE '7. Vật tư tiêu hao:'  END  as tenmuc ,  hh.kho, cast(9 as numeric) as bhcls, dt.bhyt as bhyt, '' as maloai, hd.soluong, hd.theodon,  hd.giavat, hd.giaban as dongia , hd.giaban as giabh, hd.solo, hd.handung,  cast(0 as numeric) as chenhlech, cast(0 as numeric) as thanhtiencl,  cast(0 as numeric) as miengiam, cast(0.00 as numeric) as ptmiengiam, cast(0 as numeric) as dichvu,  current.isnull(hd.thanhtien,0) as thanhtien , current.isnull(hd.thanhtien,0) as thanhtienbh , 0.0 as thanhtienmg, cast(0 as numeric) as dath, cast(0 as numeric) as dathu,  cast(0 as numeric) as dain, hd.cachuong, hd.madt, hd.mathe, '' as manv,  hd.khochan, hd.khole, hd.ngayhd, hd.ngaylap, hd.madv,hd.maphong, hd.khoaso  FROM " + strTableName + " hd  LEFT JOIN " + varTableMedExp + " hh ON trim(hd.mahh)= trim(hh.mahh)  LEFT JOIN " + varTableCost + " dt ON trim(hd.madt)= trim(dt.madt)  WHERE hd.noitru = 1       AND hd.xoa != 1       AND hd.makh = '" + QuoteSafe(pMaBA) + "'      AND date_part('day',hd.ngayhd) = " + pNgay.Day.ToString() + "      AND date_part('month',hd.ngayhd) = " + pNgay.Month.ToString() + "      AND date_part('year',hd.ngayhd) = " + pNgay.Year.ToString();
			
			DataTable oDataTable = GetTable(strSQL);
			return oDataTable;
		}
		
		/// <summary>
		/// Returns the drug and supply lines of one record that belong to one treatment-progress
		/// entry (iddienbien). The rows have the same grouping columns as the date-based overload,
		/// but the quantity sign depends on the document type.
		/// </summary>
		public DataTable GetChungTuChiTiet(string pMaBA, DateTime pNgay, string pIDDienBien)
		{
			string strSQL;

			string strTableName;
			
			if ( !oCheckLogIn.CheckKetChuyen(strThang) )
				strTableName = oTableName.tbl_c_pshdxn;
			else
				strTableName = oTableName.tbl_c_pshdxn;

			string varTableMedExp = oTableName.tbl_dmthuoc;
			string varTableCost = oTableName.tbl_dmdoituong;
			
			string strSQLAll = "";
			// Whatever getStrVTYT returns is inserted between hd.xoa = 0 and the makh condition,
			// so it has to be empty or a complete condition that starts with AND.
			string strSQLVTYT = getStrVTYT("hh");
			
			// When parameter nt.qtdieutritmo is 1, lines are returned whatever their kyhieu. For
			// any other value, only lines whose kyhieu is null or empty are kept.
			if ( Convert.ToInt16("0" + ClsThamSo.GetThamSo("nt.qtdieutritmo")) == 1 )
				strSQLAll = "";
			else
				strSQLAll = " AND coalesce(hd.kyhieu,'') = '' ";
			
			// soluong is signed by document type: 'nkt', 'ttt' and 'tmo' give the negated
			// quantity, 'xbb' keeps it, and any other type gives 0. The raw value stays in
			// soluong1. Example: a 'nkt' line of 2 units yields soluong -2 and soluong1 2. These
			// joins compare codes without trim.
			strSQL = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt,  CASE WHEN hd.loaixn = 'nkt' THEN  1 ELSE 0 END  as nhaptra ,  CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04'           or hh.kho = '05' or hh.kho = '06' THEN  1       ELSE 3  END  as phan ,  CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04'           or hh.kho = '05' or hh.kho = '06' THEN  'I. THUỐC, HÓA CHẤT, MÁU, DỊCH TRUYỀN :'       ELSE 'III. VẬT TƯ TIÊU HAO :'  END  as tenphan ,  CASE WHEN hh.kho = '01' or hh.kho = '04'           or hh.kho = '06' THEN  6       WHEN hh.kho = '02' or hh.kho = '05' THEN 4       ELSE 7  END  as muc ,  CASE WHEN hh.kho = '01' or hh.kho = '04'           or hh.kho = '06' THEN  '6. Thuốc:'       WHEN hh.kho = '02' or hh.kho = '05' THEN '4. Dịch truyền, máu, đạm:'       ELSE '7. Vật tư tiêu hao:'  END  as tenmuc ,  hh.kho, cast(9 as numeric) as bhcls, dt.bhyt as bhyt, '' as maloai, hd.soluong as soluong1, hd.theodon,   CASE WHEN hd.loaixn IN ('nkt', 'ttt', 'tmo') THEN -hd.soluong       WHEN hd.loaixn IN ('xbb') THEN hd.soluong       ElSE 0 END as soluong,   hd.giavat, hd.giaban as dongia , hd.giaban as giabh, hd.solo, hd.handung,  cast(0 as numeric) as chenhlech, cast(0 as numeric) as thanhtiencl,  cast(0 as numeric) as miengiam, cast(0.00 as numeric) as ptmiengiam, cast(0 as numeric) as dichvu,  coalesce(hd.thanhtien,0) as thanhtien , coalesce(hd.thanhtien,0) as thanhtienbh , 0.0 as thanhtienmg, cast(0 as numeric) as dath, cast(0 as numeric) as dathu,  cast(0 as numeric) as dain, hd.cachuong, hd.madt, hd.mathe, '' as manv,  hd.khochan, hd.khole, hd.ngayhd, hd.ngaylap, hd.madv,hd.maphong, hd.khoaso  FROM " + strTableName + " hd  LEFT JOIN " + varTableMedExp + " hh ON hd.mahh = hh.mahh  LEFT JOIN " + varTableCost + " dt ON hd.madt= dt.madt  WHERE hd.noitru = 1 and hd.xoa = 0 " + strSQLVTYT + "      AND hd.makh = '" + QuoteSafe(pMaBA) + "'      AND hd.iddienbien = '" + QuoteSafe(pIDDienBien) + "'" + strSQLAll + "      ";
			
			DataTable oDataTable = GetTable(strSQL);
			return oDataTable;
		}
		
		//tim can lam sang trong chi tiet chung tu theo ba
		public DataTable GetCanLamSang(string pMaBA)
		{
			// Returns the inpatient service orders of one record, with a positive unit price and
			// not deleted, grouped for the cost statement under phan 2.
			string varTableNameCLS, varTableNameMed;
			
			// When CheckKetChuyen on strThang is false, the orders are read from tbl_c_chidinhcls,
			// otherwise from tbl_s_chidinhcls. The catalogue and payer tables are the same in both
			// cases.
			if ( !oCheckLogIn.CheckKetChuyen(strThang) )
			{
				varTableNameCLS = oTableName.tbl_c_chidinhcls;
			}
			else
			{
				varTableNameCLS = oTableName.tbl_s_chidinhcls;
			}
			
			varTableNameMed = oTableName.tbl_dmcls;
			string varTableCost = oTableName.tbl_dmdoituong;

			// SELECT DISTINCT * collapses fully identical order rows before the joins. muc is 1
			// for kho 'XN', 2 for 'HA' with maloai XQ or SA, 3 for other 'HA' rows, 5 for PT, TT
			// and DV, and 8 otherwise. An 'HA' row with a null maloai fails both HA tests and
			// lands in 8. thanhtienbh is soluong times giabh, e.g. 2 × 50000 = 100000, and
			// thanhtiencl is chenhlech times soluong.
			string strSQL = " SELECT ls.macls as mahh, ha.tencls as tenhh, '' as tenhc, ha.dvt,       2 as phan, 'II. DỊCH VỤ KỸ THUẬT Y TẾ :' as tenphan ,       CASE WHEN ha.kho = 'XN' THEN  1            WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN 2           WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN 3           WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN 5      ELSE 8       END  as muc ,       CASE WHEN ha.kho = 'XN' THEN  '1. Xét nghiệm:'           WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2. Chẩn đoán hình ảnh:'          WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3. Nội soi, thăm dò:'          WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5. Thủ thuật, phẫu thuật, dịch vụ:'      ELSE '8. Giường bệnh, chuyển viện và dịch vụ khác:'       END  as tenmuc ,           ha.kho, current.isnull(ha.bhyt,0) as bhcls, dt.bhyt , ha.maloai,       ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,       ls.madt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap,       cast(0 as numeric) as slxuat, cast(0 as numeric) as sltra, ls.soluong,       cast(0 as numeric) as tienxuat, cast(0 as numeric) as tientra,       current.isnull(ls.thanhtien,0) as thanhtienn, ls.soluong* ls.giabh as thanhtienbh,       current.isnull(ls.chenhlech,0) as chenhlech , current.isnull(ls.chenhlech,0)*ls.soluong as thanhtiencl, current.isnull(ls.miengiam,0) as miengiam,       current.isnull(ls.ptmiengiam,0.00) as ptmiengiam , current.isnull(ls.dichvu,0) as dichvu ,        current.isnull(ls.thanhtienmg,0) as thanhtienmg FROM (SELECT DISTINCT * FROM " + varTableNameCLS + " as cls) as ls  LEFT JOIN " + varTableNameMed + " ha ON ls.macls = ha.macls  LEFT JOIN " + varTableCost + " dt ON trim(ls.madt)= trim(dt.madt)  WHERE ls.maba = '" + QuoteSafe(pMaBA) + "'      AND ls.dongia > 0       AND ls.xoa != 1       AND ls.noitru = 1 ";
			
			DataTable oDataTable = GetTable(strSQL);
			return oDataTable;
		}
		
		//tim can lam sang trong chi tiet chung tu theo ba, khoa
		public DataTable GetCanLamSang(string pMaBA, string pMaDV)
		{
			// Same as the single-argument overload, but also restricted to orders whose madv
			// equals pMaDV. A null pMaDV matches only an empty madv.
			string varTableNameCLS, varTableNameMed;
			
			if ( !oCheckLogIn.CheckKetChuyen(strThang) )
			{
				varTableNameCLS = oTableName.tbl_c_chidinhcls;
			}
			else
			{
				varTableNameCLS = oTableName.tbl_s_chidinhcls;
			}
			
			varTableNameMed = oTableName.tbl_dmcls;
			string varTableCost = oTableName.tbl_dmdoituong;

			// The muc and tenmuc mapping, the DISTINCT pre-pass and the filters match the
			// single-argument overload. The only added condition is the madv test.
			string strSQL = " SELECT ls.macls as mahh, ha.tencls as tenhh, '' as tenhc, ha.dvt,  2 as phan, 'II. DỊCH VỤ KỸ THUẬT Y TẾ :' as tenphan ,  CASE WHEN ha.kho = 'XN' THEN  1   WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN 2  WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN 3  WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN 5  ELSE 8  END  as muc ,  CASE WHEN ha.kho = 'XN' THEN  '1. Xét nghiệm:'   WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2. Chẩn đoán hình ảnh:'  WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3. Nội soi, thăm dò:'  WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5. Thủ thuật, phẫu thuật, dịch vụ:'  ELSE '8. Giường bệnh, chuyển viện và dịch vụ khác:'  END  as tenmuc ,  ha.kho, current.isnull(ha.bhyt,0) as bhcls, dt.bhyt , ha.maloai,  ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,  ls.madt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap,  cast(0 as numeric) as slxuat, cast(0 as numeric) as sltra, ls.soluong,  cast(0 as numeric) as tienxuat, cast(0 as numeric) as tientra, current.isnull(ls.thanhtien,0) as thanhtien, ls.soluong* ls.giabh as thanhtienbh,  current.isnull(ls.chenhlech,0) as chenhlech , current.isnull(ls.chenhlech,0)*ls.soluong as thanhtiencl, current.isnull(ls.miengiam,0) as miengiam,  current.isnull(ls.ptmiengiam,0.00) as ptmiengiam , current.isnull(ls.dichvu,0) as dichvu ,   current.isnull(ls.thanhtienmg,0) as thanhtienmg FROM (SELECT DISTINCT * FROM " + varTableNameCLS + " as cls) as ls  LEFT JOIN " + varTableNameMed + " ha ON ls.macls = ha.macls  LEFT JOIN " + varTableCost + " dt ON trim(ls.madt)= trim(dt.madt)  WHERE ls.maba = '" + QuoteSafe(pMaBA) + "'      AND ls.madv = '" + QuoteSafe(pMaDV) + "'       AND ls.dongia > 0       AND ls.xoa != 1       AND ls.noitru = 1 ";
			
			DataTable oDataTable = GetTable(strSQL);
			return oDataTable;
		}
		
		//Bo tri dung thong tu 37- Ngay 01/03/2016
		public DataTable GetChiPhiCLS(string pMaBN, string pMaBA, int iNgay, int pThongTu37, DateTime pNgayVV)
		{
			// Returns one patient's service orders for one record from day iNgay onward (yyyyMMdd
			// integer). Orders with a 100 percent discount or with a macon are excluded. The
			// method adds giadan_goc and giadv_goc, and a giabh_goc column taken from the
			// catalogue price set that fits the admission date pNgayVV.
			string strSQL = "";

			string varTableNameCLS, varTableNameMed;

			if ( !oCheckLogIn.CheckKetChuyen(strThang) )
			{
				varTableNameCLS = oTableName.tbl_c_chidinhcls;
			}
			else
			{
				varTableNameCLS = oTableName.tbl_s_chidinhcls;
			}

			varTableNameMed = oTableName.tbl_dmcls;
			string varTableCost = oTableName.tbl_dmdoituong;
			
			// Fixed cutover used by pThongTu37 = 1 to choose between the base price columns and
			// the 03 columns.
			DateTime pNgayTT37 = new DateTime(2016, 3, 1, 0,0,0);
			
			// pNgayTT06 is read from parameter ngaytt37. Convert.ToDateTime returns
			// DateTime.MinValue for null, so an unset parameter makes every pNgayVV count as on or
			// after the cutover and selects the later price set. Unparsable text throws
			// FormatException.
			object o = ClsThamSo.GetThamSo("ngaytt37");
			DateTime pNgayTT06 = Convert.ToDateTime(o);

			string strDonGia = "";
			
			// thongtu02 is parsed with the same "0" prefix, so an unset value is 0. The cutover
			// date for it comes from ngaytt02 and follows the same null rule as ngaytt37.
			int pThongTu02 = Convert.ToInt16("0" + ClsThamSo.GetThamSo("thongtu02"));
			object o2 = ClsThamSo.GetThamSo("ngaytt02");
			DateTime pNgayTT02 = Convert.ToDateTime(o2);
			// Chooses the giadan_goc and giadv_goc source. With thongtu02 at 0, pThongTu37
			// decides: 0 uses the base columns, 1 switches from base to 03 at the fixed cutover,
			// and 2 switches from 03 to 07 at pNgayTT06. With thongtu02 at 1 the switch is from
			// base to 03 at pNgayTT02, and at 2 from 03 to 07. DateTime.Compare below zero means
			// strictly earlier, so an admission on the cutover instant already gets the newer
			// columns. Any other combination leaves strDonGia empty.
			if ( pThongTu02 == 0 )
            {
	            switch ( pThongTu37 )
	            {
		            case 0:
		                strDonGia = " COALESCE(ha.giadan,0) as giadan_goc, coalesce(ha.giadv,0) as giadv_goc ";
		                break;
		
		            case 1:
		                
		                if (DateTime.Compare(pNgayVV, pNgayTT37 ) < 0)
		                {
		                	strDonGia = " COALESCE(ha.giadan,0) as giadan_goc, coalesce(ha.giadv,0) as giadv_goc ";
		                	
		                }
		                else
		                {
		                	strDonGia = " COALESCE(ha.giadan03,0) as giadan_goc, coalesce(ha.giadv03,0) as giadv_goc ";
		                }
		                break;
		
		            case 2:
		            	
		                if (DateTime.Compare(pNgayVV, pNgayTT06 ) < 0)
		                {
		                	strDonGia = " COALESCE(ha.giadan03,0) as giadan_goc, coalesce(ha.giadv03,0) as giadv_goc ";
		                }
		                else
		                {
		                	strDonGia = " COALESCE(ha.giadan07,0) as giadan_goc, coalesce(ha.giadv07,0) as giadv_goc ";
		                }
		                break;
	            }
            }
            else if ( pThongTu02 == 1 )
            {
            	if (DateTime.Compare(pNgayVV, pNgayTT02 ) < 0)
                {
                	strDonGia = " COALESCE(ha.giadan,0) as giadan_goc, coalesce(ha.giadv,0) as giadv_goc ";
                }
                else
                {
                	strDonGia = " COALESCE(ha.giadan03,0) as giadan_goc, coalesce(ha.giadv03,0) as giadv_goc ";
                }
            }
            else if ( pThongTu02 == 2 )
            {
            	if (DateTime.Compare(pNgayVV, pNgayTT02 ) < 0)
                {
                	strDonGia = " COALESCE(ha.giadan03,0) as giadan_goc, coalesce(ha.giadv03,0) as giadv_goc ";
                }
                else
                {
                	strDonGia = " COALESCE(ha.giadan07,0) as giadan_goc, coalesce(ha.giadv07,0) as giadv_goc ";
                }
            }
            
            // giabh_goc is chosen only from pThongTu37 and its cutover, not from thongtu02. 0 uses
            // giabh. 1 uses giabh before the fixed cutover and giabh03 after it. 2 uses giabh03
            // before pNgayTT06 and giabh07 after it.
            switch ( pThongTu37 )
            {
            	case 0:
            		// Every branch has the same filters: patient and record match, positive
            		// dongia, not deleted, inpatient, discount below 100 percent, null or empty
            		// macon, and ngaykcb as yyyyMMdd at or after iNgay. strDonGia is spliced
            		// between two commas, so an empty strDonGia leaves an empty select item.
            		strSQL = " SELECT ls.macls as mahh, ha.tencls as tenhh, ha.tencls as tenhc, ha.dvt, coalesce(ls.tile,0) as tile,       ha.kho, ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,       ls.madt, dt.tendt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap,       cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1,       cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,       ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, ls.dathu, ha.macha, ha.laybo,       ls.soluong, coalesce(ha.giabh,0) as giabh_goc, ls.soluong, " + strDonGia + ",       ls.soluong, ls.dichvu, coalesce(ls.bhyt,0) as bhyt  FROM (SELECT DISTINCT * FROM " + varTableNameCLS + " as cls) as ls  LEFT JOIN " + varTableCost + " dt ON ls.madt = dt.madt  LEFT JOIN " + varTableNameMed + " ha ON ls.macls = ha.macls  WHERE ls.mabn = '" + QuoteSafe(pMaBN) + "'      AND ls.maba ='" + QuoteSafe(pMaBA) + "'      AND ls.dongia > 0       AND ls.xoa != 1       AND ls.noitru = 1       AND coalesce(ls.ptmiengiam,0) != 100       AND COALESCE(ls.macon,'') = ''       AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + iNgay.ToString();
            		break;
            	case 1:
            		if (DateTime.Compare(pNgayVV, pNgayTT37 ) < 0)
	                {
            			strSQL = " SELECT ls.macls as mahh, ha.tencls as tenhh, ha.tencls as tenhc, ha.dvt,coalesce(ls.tile,0) as tile,       ha.kho, ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,       ls.madt, dt.tendt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap,       cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1,       cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,       ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, ls.dathu, ha.macha, ha.laybo,       ls.soluong, coalesce(ha.giabh,0) as giabh_goc, ls.soluong, " + strDonGia + ",       ls.soluong, ls.dichvu, coalesce(ls.bhyt,0) as bhyt  FROM (SELECT DISTINCT * FROM " + varTableNameCLS + " as cls) as ls  LEFT JOIN " + varTableCost + " dt ON ls.madt = dt.madt  LEFT JOIN " + varTableNameMed + " ha ON ls.macls = ha.macls  WHERE ls.mabn = '" + QuoteSafe(pMaBN) + "'      AND ls.maba ='" + QuoteSafe(pMaBA) + "'      AND ls.dongia > 0       AND ls.xoa != 1       AND ls.noitru = 1       AND coalesce(ls.ptmiengiam,0) != 100       AND COALESCE(ls.macon,'') = ''       AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + iNgay.ToString();
	                }
	                else
	                {
	                	strSQL = " SELECT ls.macls as mahh, ha.tencls as tenhh, ha.tencls as tenhc, ha.dvt,coalesce(ls.tile,0) as tile,       ha.kho, ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,       ls.madt, dt.tendt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap,       cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1,       cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,       ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, ls.dathu, ha.macha, ha.laybo,       ls.soluong, coalesce(ha.giabh03,0) as giabh_goc, ls.soluong, " + strDonGia + ",       ls.soluong, ls.dichvu , coalesce(ls.bhyt,0) as bhyt  FROM (SELECT DISTINCT * FROM " + varTableNameCLS + " as cls) as ls  LEFT JOIN " + varTableCost + " dt ON ls.madt = dt.madt  LEFT JOIN " + varTableNameMed + " ha ON ls.macls = ha.macls  WHERE ls.mabn = '" + QuoteSafe(pMaBN) + "'      AND ls.maba ='" + QuoteSafe(pMaBA) + "'      AND ls.dongia > 0       AND ls.xoa != 1       AND ls.noitru = 1       AND coalesce(ls.ptmiengiam,0) != 100       AND COALESCE(ls.macon,'') = ''       AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + iNgay.ToString();
	            	}
            		break;
            	case 2:
            		
            		if (DateTime.Compare(pNgayVV, pNgayTT06 ) < 0)
	                {
            			strSQL = " SELECT ls.macls as mahh, ha.tencls as tenhh, ha.tencls as tenhc, ha.dvt,coalesce(ls.tile,0) as tile,       ha.kho, ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,       ls.madt, dt.tendt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap,       cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1,       cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,       ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, ls.dathu, ha.macha, ha.laybo,       ls.soluong, coalesce(ha.giabh03,0) as giabh_goc, ls.soluong, " + strDonGia + ",       ls.soluong, ls.dichvu , coalesce(ls.bhyt,0) as bhyt  FROM (SELECT DISTINCT * FROM " + varTableNameCLS + " as cls) as ls  LEFT JOIN " + varTableCost + " dt ON ls.madt = dt.madt  LEFT JOIN " + varTableNameMed + " ha ON ls.macls = ha.macls  WHERE ls.mabn = '" + QuoteSafe(pMaBN) + "'      AND ls.maba ='" + QuoteSafe(pMaBA) + "'      AND ls.dongia > 0       AND ls.xoa != 1       AND ls.noitru = 1       AND coalesce(ls.ptmiengiam,0) != 100       AND COALESCE(ls.macon,'') = ''       AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + iNgay.ToString();
	                }
	                else
	                {
	                	strSQL = " SELECT ls.macls as mahh, ha.tencls as tenhh, ha.tencls as tenhc, ha.dvt, coalesce(ls.tile,0) as tile,       ha.kho, ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,       ls.madt, dt.tendt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap,       cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1,       cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,       ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, ls.dathu, ha.macha, ha.laybo,       ls.soluong, coalesce(ha.giabh07,0) as giabh_goc, ls.soluong, " + strDonGia + ",       ls.soluong, ls.dichvu, coalesce(ls.bhyt,0) as bhyt  FROM (SELECT DISTINCT * FROM " + varTableNameCLS + " as cls) as ls  LEFT JOIN " + varTableCost + " dt ON ls.madt = dt.madt  LEFT JOIN " + varTableNameMed + " ha ON ls.macls = ha.macls  WHERE ls.mabn = '" + QuoteSafe(pMaBN) + "'      AND ls.maba ='" + QuoteSafe(pMaBA) + "'      AND ls.dongia > 0       AND ls.xoa != 1       AND ls.noitru = 1       AND coalesce(ls.ptmiengiam,0) != 100       AND COALESCE(ls.macon,'') = ''       AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + iNgay.ToString();
	            	}
            		break;
            }

			
			// If pThongTu37 is not 0, 1 or 2, no branch assigns strSQL, and GetTable receives an
			// empty string.
			DataTable oDataTable = GetTable(strSQL);
			return oDataTable;
		}
		
		
		/// <summary>
		/// Returns one patient's inpatient service orders from day iNgay onward that carry the
		/// given macon, across all records. The unit prices are copied from the catalogue's base
		/// giabh, giadan and giadv columns with no date-based choice.
		/// </summary>
		public DataTable GetChiPhiCLS_BH2(string pMaBN, string pMaCon, int iNgay)
		{
			string strSQL = "";

			string varTableNameCLS, varTableNameMed;

			if ( !oCheckLogIn.CheckKetChuyen(strThang) )
				varTableNameCLS = oTableName.tbl_c_chidinhcls;
			else
				varTableNameCLS = oTableName.tbl_s_chidinhcls;

			varTableNameMed = oTableName.tbl_dmcls;
			string varTableCost = oTableName.tbl_dmdoituong;

			// The filter is COALESCE(macon,'') = pMaCon, so a null or empty pMaCon returns the
			// orders without a macon, while a non-empty one returns only that macon's orders. The
			// catalogue prices are not wrapped in coalesce, so an unmatched macls yields null
			// prices.
			strSQL = " SELECT ls.macls as mahh, ha.tencls as tenhh, ha.tencls as tenhc, ha.dvt, coalesce(ls.tile,0) as tile,       ha.kho, ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung,       ls.madt, dt.tendt, ls.mathe, ls.ngaykcb as ngayhd, ls.ngaykcb as ngaylap,       cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1,       cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,       ls.soluong, coalesce(ls.thanhtien,0) as thanhtien, ls.dathu, ha.macha, ha.laybo,       ha.giabh as giabh_goc, ha.giadan as giadan_goc, ha.giadv as giadv_goc, ls.dichvu  FROM (SELECT DISTINCT * FROM " + varTableNameCLS + " as cls) as ls  LEFT JOIN " + varTableCost + " dt ON ls.madt = dt.madt  LEFT JOIN " + varTableNameMed + " ha ON ls.macls = ha.macls  WHERE ls.mabn = '" + QuoteSafe(pMaBN) + "'      AND ls.dongia > 0       AND ls.xoa != 1       AND ls.noitru = 1       AND coalesce(ls.ptmiengiam,0) != 100       AND COALESCE(ls.macon,'') = '" + QuoteSafe(pMaCon) + "'       AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + iNgay.ToString();

			DataTable oDataTable = GetTable(strSQL);
			return oDataTable;
		}
	}
}
