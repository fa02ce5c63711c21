/*
 * Lists the inpatient records of one unit with ravien = 4 that were discharged in a given month
 * and year, and returns them as a DataTable. The constructor points the inherited bsConn at
 * ClsConnection.conn. GetDsChuyenVien builds the PostgreSQL text, passing each string argument
 * through EscapeSql before splicing it into a quoted literal, then hands the text to the inherited
 * GetTable.
 */
using System;
using System.Data;
using LibraryApp;

namespace DataAccess.Adapter
{
    public class DsChuyenVienAdapter : PgFunctions
    {
        private clsTableName oTableName = new clsTableName();
        public DsChuyenVienAdapter()
        {
            bsConn = LibraryApp.ClsConnection.conn;
        }

        public DataTable GetDsChuyenVien(string pMaDV, int pTrangThai, string pThangKT, string pNamKT)
        {            
            DataTable oTable = new DataTable();

            try
            {

                // The age suffix is empty for dvttuoi 1, 'Th' for 2 and 'Ng' for 3; any other unit
                // leaves the CASE null, which makes the whole tuoi value null. songaydt counts
                // both ends, so an admission on the 3rd and a discharge on the 5th gives 3; a stay
                // with no discharge date counts up to CURRENT_DATE. Because the transfer join is a
                // LEFT JOIN, a record with no matching inpatient, non-deleted transfer still
                // appears with null hospital and reason columns, and a record with several
                // transfers appears once per transfer.
                string pStrSQL = " SELECT date_part('day',nt.ngayvv), nt.maba, bn.holot||' '||bn.ten as hoten, "
                + "    dk.tuoi || CASE WHEN dk.dvttuoi = 1 THEN '' "
                + "                  WHEN dk.dvttuoi = 2 THEN 'Th' "
                + "                  WHEN dk.dvttuoi = 3 THEN 'Ng' "
                + "             END as tuoi , "
                + "    CASE WHEN bn.gioitinh = 1 THEN 'X' ELSE '' END as nam, "
                + "    CASE WHEN dtuong.bhyt = 1 or dtuong.bhyt = 2 THEN nt.mathe "
                + "          WHEN dtuong.bhyt = 3 THEN '[Miễn phí]' "
                + "          ELSE ' ' "
                + "    END as mathe , "
                + "    bn.diachi, "
                + "     to_char(nt.ngayvv, 'dd/MM/yyyy HH24:MI:SS') as ngayvv, "
                + "     coalesce(cast(to_char(nt.ngayvv, 'yyyyMMdd') as numeric), 0) as ingayvv, "
                + "     coalesce(cast(to_char(nt.ngayrv, 'yyyyMMdd') as numeric), 0) as ingayrv, "
                + "     to_char(nt.ngayrv, 'dd/MM/yyyy HH24:MI:SS') as ngaycv, "
                + "     nt.maicd as icd, nt.kqcdoan as chandoan, "
                + "     CASE WHEN nt.ngayrv is null THEN (CURRENT_DATE - nt.ngayvv ::date)+1 ELSE (nt.ngayrv :: date - nt.ngayvv ::date) +1 " 
	            + "     END as songaydt, "
                + "     nt.ravien, nt.madv, dv.tendv, cv.mabv, bv.tenbv, cv.malydocv, ld.diengiai as lydocv, '' as group "
                + " FROM  current.bnnoitru  nt "
                    + "     LEFT JOIN  current.dmbenhnhan  bn on nt.mabn = bn.mabn "
                    + "     LEFT JOIN  current.psdangky  dk on nt.makb = dk.makb and nt.mabn = dk.mabn "
                    + "     LEFT JOIN  current.chuyenvien  cv on nt.maba = cv.maba AND COALESCE(cv.noitru,0) = 1 AND coalesce(cv.xoa,0) = 0 "
                    + "     LEFT JOIN  current.dmdoituong  dtuong on nt.madt = dtuong.madt "
                    + "     LEFT JOIN  current.dmdonvi  dv on nt.madv = dv.madv "
                    + "     LEFT JOIN  current.dmbenhvien  bv on cv.mabv = bv.mabv "
                    + "     LEFT JOIN current.dmlydocv ld on cv.malydocv = ld.malydocv "
                + "     WHERE " 
                    + " nt.namvien  = 1 "
                    + "           AND nt.madv = '" + EscapeSql(pMaDV) + "' " 
                    + "           AND nt.ravien  = 4 AND nt.thangrv = '" + EscapeSql(pThangKT) + "' AND nt.namrv = '" + EscapeSql(pNamKT) + "' "
                    + "           AND COALESCE(dk.tiepnhan,'') = '' "                
                + "     ORDER BY nt.ngayrv" ;

                oTable = GetTable(pStrSQL);
                
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return oTable;
        }

        private static string EscapeSql(string value)
        {
            // Doubling quotes turns O'Brien into O''Brien, so the value stays inside its literal.
            // A null stays null, and C# concatenation then gives an empty literal ''.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
