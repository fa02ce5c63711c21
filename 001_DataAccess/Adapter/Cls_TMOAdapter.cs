/*
 * Fetches summed line items of inpatient vouchers with kyhieu TMO that name a macls, for one madv
 * and accounting month and year, within a date range. The constructor sets bsConn from
 * LibraryApp.ClsConnection.conn so that the inherited GetTable has a connection to run on.
 * GetCLS_TMO builds the SQL as text, passes the string parameters through QuoteText, and returns
 * the table that GetTable produces.
 */
using DataAccess;
using System;
using System.Data;
namespace DataAccess.Adapter
{
    public class Cls_TMOAdapter : PgFunctions
    {
        public Cls_TMOAdapter()
        {
            bsConn = LibraryApp.ClsConnection.conn;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its SQL literal; null becomes an
        /// empty string, which matches no row with a non-empty code.
        /// </summary>
        private static string QuoteText(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// pTuNgay and pDenNgay are inclusive yyyyMMdd integers, compared against ngayhd formatted
        /// the same way.
        /// </summary>
        public DataTable GetCLS_TMO(int pTuNgay, int pDenNgay, string pMaDV, string pThangKT, string pNamKT)
        {
            DataTable gDataTable1 = new DataTable();
            try
            {
                // The noitru = 1 test on hd drops vouchers with no pshdxn match, so the join acts
                // as an inner join; soluong and thanhtien are summed per grouping key, including
                // unit price.
                string sql = " SELECT ct.mabn, ct.makh as maba, '['||ct.makh || '] ' || bn.holot || ' ' || bn.ten as hoten, " +
                        "       ct.macls, '['||ct.macls || '] ' || cls.tencls as tencls, hd.mahh, th.tenhh, " +
                        "       ct.ngayhd, ct.kyhieu, hd.giaban as dongia, sum(hd.thanhtien) as thanhtien,th.dvt, sum(hd.soluong) as soluong" +
                        "   FROM current.chungtu as ct " +
                        "       LEFT JOIN current.dmbenhnhan bn ON ct.mabn = bn.mabn " +
                        "       LEFT JOIN current.dmcls as cls ON ct.macls = cls.macls " +
                        "       LEFT JOIN current.pshdxn as hd ON ct.sohd = hd.sohd " +
                        "       LEFT JOIN current.dmthuoc as th ON hd.mahh = th.mahh" +
                        "   WHERE upper(COALESCE(ct.kyhieu,'')) = 'TMO' " +
                        "       AND COALESCE(ct.macls,'') != '' " +
                        "       AND COALESCE(ct.xoa,0) = 0 " +
                        "       AND COALESCE(hd.xoa,0) = 0 " +
                        "       AND COALESCE(ct.noitru,0) = 1 " +
                        "       AND COALESCE(hd.noitru,0) = 1 " +
                        "       AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + "" +
                        "       AND cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() + "" +
                        "       AND ct.madv ='" + QuoteText(pMaDV) + "'" +
                        "       AND ct.thangkt ='" + QuoteText(pThangKT) + "'" +
                        "       AND ct.namkt ='" + QuoteText(pNamKT) + "'" +
                        "   GROUP BY  ct.mabn, ct.makh, bn.holot, bn.ten, ct.macls, cls.tencls, hd.mahh, " +
                        "       th.tenhh, ct.ngayhd, ct.kyhieu, hd.giaban , th.dvt";
                gDataTable1 = new DataTable();
                gDataTable1 = GetTable("", sql);
                return gDataTable1;
            }
            catch (Exception ex)
            {
                // Any failure from building or running the query goes back to the caller, so an
                // empty table is never returned in place of an error.
                throw ex;
            }
        }
    }
}
