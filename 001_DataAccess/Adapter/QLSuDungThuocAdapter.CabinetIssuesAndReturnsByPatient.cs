/*
 * Builds PostgreSQL report queries as SQL text and returns each result as a DataTable from
 * GetTable. Every method first calls oCheckLogIn.CheckKetChuyen(strThangLV) to choose either the
 * tbl_c_ or the tbl_s_ table names from oTableName, then picks one of two query texts depending on
 * whether ptonghop is negative. Every query also filters on the instance fields strThang, strNam,
 * strMaKhoa and strTuTruc, so these must be set before any call. One method returns chungtu header
 * rows one per header; the others group pshdxn line rows per patient, drug and price, either for
 * loaixn 'xbb' or for loaixn 'nkt', 'ttt' and 'tto', and two of them add an inclusive date range.
 */
using System.Data;
using Npgsql;

namespace DataAccess.Adapter
{
    public partial class QLSuDungThuocAdapter : PgFunctions
    {
        #region bao cao BN tra tu chung tu

        /// <summary>
        /// Returns one row per chungtu header whose loaixn is 'nkt', 'ttt' or 'tto', with no
        /// grouping, so thanhtien is the header's own amount. A header is kept when xoa = 0, its
        /// thangkt, namkt, madv and tutruc equal the instance fields, toatutruc is nonzero and
        /// ngayhd lies inside the inclusive pTuNgay..pDenNgay range. The ptonghop argument adds a
        /// dain filter only when it is zero or positive.
        /// </summary>
        public DataTable GetBaoCaoBNTraTuTrucChungTu(int pTuNgay, int pDenNgay, int ptonghop)
        {
            string strSQL, strBangps, psdangky, bnnoitru, strtbl_dmbenhnhan;
            // A false result from CheckKetChuyen selects the tbl_c_ names and a true result
            // selects the tbl_s_ names. All three names switch together, so the header table and
            // the registration table in the join always belong to the same set.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                strBangps = oTableName.tbl_c_chungtu;
                psdangky = oTableName.tbl_c_psdangky;
                bnnoitru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                strBangps = oTableName.tbl_s_chungtu;
                psdangky = oTableName.tbl_s_psdangky;
                bnnoitru = oTableName.tbl_s_bnnoitru;
            }
            // The patient table has one fixed name, so the bn join reads the same table whichever
            // set was chosen above.
            strtbl_dmbenhnhan = oTableName.tbl_dmbenhnhan;
            // A negative ptonghop keeps every dain value. Zero or any positive value becomes an
            // exact match on ps.dain. For example, 0 keeps only headers with dain = 0, while -1
            // keeps headers with any dain.
            if (ptonghop < 0)
            {
                // The registration join chooses its key column by ps.noitru: 1 matches makh
                // against dk.maba, and 0 matches makh against dk.makb. Any other value, NULL
                // included, matches nothing, so tuoi and mathe come back NULL and dvtuoi falls to
                // 'Ngày'. hoten is NULL when no bn row matches, because PostgreSQL || yields NULL
                // when any operand is NULL. tmo is 'X' only for a non-empty kyhieu; NULL and ''
                // both give ''. A row with NULL toatutruc is dropped, since NULL != 0 is not true.
                strSQL = " SElECT ps.sohd, ps.ngayhd, ps.mabn, ps.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                          "  CASE WHEN dk.dvttuoi = 1 THEN 'T' WHEN dk.dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END as dvtuoi , " +
                          "  dk.mathe, ps.thanhtien, ps.noitru, " +
                          "  CASE WHEN COALESCE(ps.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                          "  FROM " + strBangps + " ps " +
                          "  LEFT JOIN " + strtbl_dmbenhnhan + " bn ON ps.mabn = bn.mabn " +
                          "  LEFT JOIN " + psdangky + " dk ON (ps.makh = dk.maba and ps.mabn = dk.mabn and ps.noitru = 1) or (ps.makh = dk.makb and ps.mabn = dk.mabn and ps.noitru = 0) " +
                          "  WHERE (ps.loaixn = 'nkt' OR ps.loaixn = 'ttt' OR ps.loaixn = 'tto' ) " +
                          "      AND ps.xoa = 0 " +
                          "      AND ps.thangkt = '" + strThang + "' " +
                          "      AND ps.namkt = '" + strNam + "' " +
                          "      AND ps.madv = '" + strMaKhoa + "' " +
                          "      AND ps.tutruc = '" + strTuTruc + "' " +
                          "      AND ps.toatutruc != 0 " +
                          "      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + "" +
                          "      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() + "" +
                          " ORDER BY ps.ngayhd, bn.ten ";
            }
            else
            {
                // This text matches the negative branch plus ps.dain = ptonghop. Both date bounds
                // compare ngayhd rendered as yyyyMMdd digits and cast to numeric, that is
                // year*10000 + month*100 + day. Callers must therefore pass eight-digit integers
                // in that form. Both ends are inclusive, and a start above the end returns no
                // rows.
                strSQL = " SElECT ps.sohd, ps.ngayhd, ps.mabn, ps.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi,  " +
                          "  CASE WHEN dk.dvttuoi = 1 THEN 'T' WHEN dk.dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END as dvtuoi , " +
                          "  dk.mathe, ps.thanhtien, ps.noitru, " +
                          "  CASE WHEN COALESCE(ps.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                          "  FROM " + strBangps + " ps " +
                          "  LEFT JOIN " + strtbl_dmbenhnhan + " bn ON ps.mabn = bn.mabn " +
                          "  LEFT JOIN " + psdangky + " dk ON (ps.makh = dk.maba and ps.mabn = dk.mabn and ps.noitru = 1) or (ps.makh = dk.makb and ps.mabn = dk.mabn and ps.noitru = 0) " +
                          "  WHERE (ps.loaixn = 'nkt' OR ps.loaixn = 'ttt' OR ps.loaixn = 'tto' ) " +
                          "       AND ps.xoa = 0 " +
                          "       AND ps.thangkt = '" + strThang + "' " +
                          "      AND ps.namkt = '" + strNam + "' " +
                          "      AND ps.madv = '" + strMaKhoa + "' " +
                          "       AND ps.tutruc = '" + strTuTruc + "' " +
                          "       AND ps.toatutruc != 0 " +
                          "       AND ps.dain = " + ptonghop.ToString() + "" +
                          "      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + "" +
                          "      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() + "" +
                          " ORDER BY ps.ngayhd, bn.ten ";
            }

            //Run the query
            DataTable tb = GetTable(strSQL);
            // The DataTable from GetTable is returned without further shaping. Its column names
            // are the SELECT aliases, such as hoten, dvtuoi and tmo, so renaming an alias changes
            // the column a consumer of this table sees.
            return tb;
        }

        #endregion
        #region baocaotutruc xuat benh nhan tong hop
        /// <summary>
        /// Thuoc xuat thu theo tong hop hooac chung tu (bao cao tu truc xuat cho benh nhan)
        /// </summary>
        /// <param name="ptonghop">Kiem tra xuat tong hop hay xuat chung tu</param>
        public DataTable GetBaoCaoTuTrucXuatBenhNhan(int ptonghop)
        {
            // Sums pshdxn lines with loaixn 'xbb' for the period, madv and tutruc held on the
            // instance, with no date range. Unlike the dated overload, it also selects and groups
            // by hd.handung and hd.solo, so one drug at one price splits into separate rows when
            // those two values differ between lines.
            string strSQL, strPShdxn, pschungtu, strthuoc, strkhoql, strloaikhoql, strnhomsp, strbenhnhan, psdangky, bnnoitru;

            // The same flag picks the line table, header table and registration table together.
            // pschungtu is read only by the branch that filters on dain.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                strPShdxn = oTableName.tbl_c_pshdxn;
                pschungtu = oTableName.tbl_c_chungtu;
                psdangky = oTableName.tbl_c_psdangky;
                bnnoitru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                strPShdxn = oTableName.tbl_s_pshdxn;
                pschungtu = oTableName.tbl_s_chungtu;
                psdangky = oTableName.tbl_s_psdangky;
                bnnoitru = oTableName.tbl_s_bnnoitru;
            }
            // These catalogue names are fixed whichever set was chosen. In the queries, hh joins
            // strthuoc on mahh, the khoql alias joins strloaikhoql on hh.kho and supplies tenkhoql
            // from its diengiai column, and nh joins strnhomsp on hh.manhom.
            strthuoc = oTableName.tbl_dmthuoc;
            strkhoql = oTableName.tbl_dmkhoql;
            strloaikhoql = oTableName.tbl_dmloaikhoql;
            strnhomsp = oTableName.tbl_dmnhomsp;
            strbenhnhan = oTableName.tbl_dmbenhnhan;

            // With a negative ptonghop, every matching line counts and no header table is joined.
            // Otherwise, a line is kept only when a pschungtu header for it has dain = ptonghop
            // and xoa = 0.
            if (ptonghop < 0)
            {
                // Lines merge only when every selected column apart from the two sums is equal,
                // including giaban, handung, solo, noitru and kyhieu. For example, two lines of 3
                // and 2 units of one drug at one giaban become one row with soluong 5, and
                // thanhtien is the sum of both lines' thanhtien; a third line at another giaban
                // stays a separate row. The sums assume at most one matching dk row per line,
                // since each matching row repeats the line before summing. noitru is shown as 'X'
                // for any nonzero value and '' for 0 or NULL, while the join still uses the raw
                // value. Rows sort by bn.ten, hh.khoql, hh.tenhh.
                strSQL = " SElECT hd.mabn, hd.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                          "  hd.makh||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                          "  CASE WHEN dk.dvttuoi = 1 THEN 'T'       WHEN dk.dvttuoi = 2 THEN 'Tháng'       ELSE 'Ngày' END as dvtuoi , " +
                          "  dk.mathe, " +
                          "  hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hd.handung, hd.solo, hh.manhom, nh.tennhom, " +
                          "  hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                          "  CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                          "  hd.giaban as dongia , " +
                          "  CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, " +
                          "  CASE WHEN COALESCE(hd.noitru,0) = 0 THEN '' ELSE 'X' END as noitru, " +
                          "  CASE WHEN COALESCE(hd.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                          "  FROM " + strPShdxn + " hd " +
                          "   LEFT JOIN " + strbenhnhan + " bn ON hd.mabn= bn.mabn " +
                          "   LEFT JOIN " + psdangky + " dk ON (hd.makh= dk.maba and hd.mabn= dk.mabn and hd.noitru = 1) or (hd.makh = dk.makb and hd.mabn = dk.mabn and hd.noitru = 0) " +
                          "   LEFT JOIN " + strthuoc + " hh ON hd.mahh= hh.mahh " +
                          "   LEFT JOIN " + strloaikhoql + " khoql ON hh.kho= khoql.kho " +
                          "   LEFT JOIN " + strnhomsp + " nh ON hh.manhom= nh.manhom " +
                          "  WHERE hd.loaixn = 'xbb' " +
                          "       AND hd.xoa = 0 " +
                          "       AND hd.tutruc = '" + strTuTruc + "' " +
                          "       AND coalesce(hd.toatutruc,0) != 0 " +
                          "       AND hd.thangkt = '" + strThang + "' " +
                          "      AND hd.namkt = '" + strNam + "' " +
                          "      AND hd.madv = '" + strMaKhoa + "' " +
                          "  GROUP BY hd.mabn, hd.makh, bn.holot, bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, " +
                          "      hd.mahh, hh.tenhh, hh.tenhc, hh.dvt,hd.handung, hd.solo, hh.manhom, nh.tennhom, " +
                          "       hh.kho, hh.khoql, khoql.diengiai , " +
                          "       hd.giaban, hd.loaixn, hd.noitru, hd.kyhieu " +
                          "  ORDER BY bn.ten, hh.khoql, hh.tenhh ";
            }
            else
            {
                // ct is left-joined on mabn, makh, sohd and ngayhd, but the WHERE clause tests
                // ct.dain and ct.xoa. A line with no matching header therefore has NULLs in those
                // columns and is dropped, so the filter acts as an inner join. A line that matches
                // several headers on those four keys is added into the sums once per header.
                strSQL = " SElECT hd.mabn, hd.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi," +
                          " hd.makh||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                          "  CASE WHEN dk.dvttuoi = 1 THEN 'T'       WHEN dk.dvttuoi = 2 THEN 'Tháng'       ELSE 'Ngày' END as dvtuoi , " +
                          "  dk.mathe, " +
                          "  hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hd.handung, hd.solo, hh.manhom, nh.tennhom, " +
                          "  hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                          "  CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                          "  hd.giaban as dongia , " +
                          "  CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, " +
                          "  CASE WHEN COALESCE(hd.noitru,0) = 0 THEN '' ELSE 'X' END as noitru, " +
                          "  CASE WHEN COALESCE(hd.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                          "  FROM " + strPShdxn + " hd" +
                          "  LEFT JOIN " + pschungtu + " ct ON hd.mabn = ct.mabn and hd.makh = ct.makh and hd.sohd = ct.sohd and hd.ngayhd=ct.ngayhd" +
                          "  LEFT JOIN " + strbenhnhan + " bn ON hd.mabn = bn.mabn " +
                          "  LEFT JOIN " + psdangky + " dk ON (hd.makh = dk.maba and hd.mabn = dk.mabn and hd.noitru = 1) OR (hd.makh= dk.makb and hd.mabn= dk.mabn and hd.noitru = 0)" +
                          "  LEFT JOIN " + strthuoc + " hh ON hd.mahh = hh.mahh " +
                          "  LEFT JOIN " + strloaikhoql + " khoql ON hh.kho = khoql.kho " +
                          "  LEFT JOIN " + strnhomsp + " nh ON hh.manhom = nh.manhom " +
                          "  WHERE hd.loaixn = 'xbb' " +
                          "       AND hd.xoa = 0 " +
                          "       AND hd.thangkt = '" + strThang + "' " +
                          "      AND hd.namkt = '" + strNam + "' " +
                          "      AND hd.madv = '" + strMaKhoa + "' " +
                          "       AND ct.dain = " + ptonghop.ToString() + "" +
                          "      AND ct.xoa = 0 " +
                          "       AND hd.tutruc = '" + strTuTruc + "' " +
                          "       AND coalesce(hd.toatutruc,0) != 0 " +
                          "  GROUP BY hd.mabn, hd.makh, bn.holot, bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, " +
                          "      hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hd.handung, hd.solo, hh.manhom, nh.tennhom, " +
                          "       hh.kho, hh.khoql, khoql.diengiai , " +
                          "       hd.giaban, hd.loaixn, hd.noitru, hd.kyhieu " +
                          "  ORDER BY bn.ten, hh.khoql, hh.tenhh ";
            }

            //Run the query
            DataTable tb = GetTable(strSQL);
            // Patients are ordered by bn.ten only, so two patients with the same name sort
            // together with no mabn tie-break. Rows without a bn match have a NULL ten and sort
            // last under PostgreSQL's default ascending order.
            return tb;
        }
        #endregion
        /// <summary>
        /// Sums pshdxn lines with loaixn 'nkt', 'ttt' or 'tto' for the instance period, madv and
        /// tutruc, with no date range and without handung or solo, so lines that differ only in
        /// those merge. Because loaixn is a group key, one patient's drug with both 'nkt' and 'ttt'
        /// lines yields two rows rather than one combined total. noitru is returned as the raw
        /// column value, not turned into 'X'.
        /// </summary>
        public DataTable GetBaoCaoBNTraTuTrucBenhNhan(int ptonghop)
        {
            string strSQL, strPShdxn, pschungtu, strthuoc, strkhoql, strloaikhoql, strnhomsp, strbenhnhan, psdangky, bnnoitru;

            // The tbl_c_ or tbl_s_ names are chosen by the same flag as in the other reports, so
            // this report and the others read the same set for a given strThangLV.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                strPShdxn = oTableName.tbl_c_pshdxn;
                pschungtu = oTableName.tbl_c_chungtu;
                psdangky = oTableName.tbl_c_psdangky;
                bnnoitru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                strPShdxn = oTableName.tbl_s_pshdxn;
                pschungtu = oTableName.tbl_s_chungtu;
                psdangky = oTableName.tbl_s_psdangky;
                bnnoitru = oTableName.tbl_s_bnnoitru;
            }
            strthuoc = oTableName.tbl_dmthuoc;
            strkhoql = oTableName.tbl_dmkhoql;
            strloaikhoql = oTableName.tbl_dmloaikhoql;
            strnhomsp = oTableName.tbl_dmnhomsp;
            strbenhnhan = oTableName.tbl_dmbenhnhan;

            // A negative ptonghop sums every matching line. Zero or a positive value restricts the
            // lines to those whose pschungtu header has exactly that dain and xoa = 0.
            if (ptonghop < 0)
            {
                // Group keys include giaban and loaixn. For example, 'ttt' lines of 1 and 4 units
                // at one price give soluong 5 in one row, while a 'tto' line for the same drug and
                // price forms its own row. coalesce turns a NULL toatutruc into 0, so such lines
                // are excluded. hoten and idbenhnhan are NULL when the patient row is missing,
                // because of ||.
                strSQL = " SElECT hd.mabn, hd.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi," +
                          " hd.makh||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                          "  CASE WHEN dk.dvttuoi = 1 THEN 'T'       WHEN dk.dvttuoi = 2 THEN 'Tháng'       ELSE 'Ngày' END as dvtuoi , " +
                          "  dk.mathe, " +
                          "  hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                          "  hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                          "  CASE WHEN hd.loaixn = 'nkt' OR hd.loaixn = 'ttt' OR hd.loaixn = 'tto' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                          "  hd.giaban as dongia , " +
                          "  CASE WHEN hd.loaixn = 'nkt' OR hd.loaixn = 'ttt' OR hd.loaixn = 'tto' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, hd.noitru, " +
                          "  CASE WHEN COALESCE(hd.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                          "  FROM " + strPShdxn + " hd " +
                          "  LEFT JOIN " + strbenhnhan + " bn ON hd.mabn= bn.mabn " +
                          "  LEFT JOIN " + psdangky + " dk ON (hd.makh= dk.maba and hd.mabn= dk.mabn and hd.noitru = 1) or (hd.makh = dk.makb and hd.mabn = dk.mabn and hd.noitru = 0)" +
                          "  LEFT JOIN " + strthuoc + " hh ON hd.mahh= hh.mahh " +
                          "  LEFT JOIN " + strloaikhoql + " khoql ON hh.kho= khoql.kho " +
                          "  LEFT JOIN " + strnhomsp + " nh ON hh.manhom= nh.manhom " +
                          "  WHERE (hd.loaixn = 'nkt' OR hd.loaixn = 'ttt' OR hd.loaixn = 'tto') " +
                          "       AND hd.xoa = 0 " +
                          "       AND hd.tutruc = '" + strTuTruc + "' " +
                          "       AND coalesce(hd.toatutruc,0) != 0 " +
                          "       AND hd.thangkt = '" + strThang + "' " +
                          "      AND hd.namkt = '" + strNam + "' " +
                          "      AND hd.madv = '" + strMaKhoa + "' " +
                          "  GROUP BY hd.mabn, hd.makh, bn.holot, bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, " +
                          "      hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                          "       hh.kho, hh.khoql, khoql.diengiai , " +
                          "       hd.giaban, hd.loaixn, hd.noitru, hd.kyhieu " +
                          "  ORDER BY bn.ten, hh.khoql, hh.tenhh ";
            }
            else
            {
                // The header join has the same effect as in the 'xbb' report: lines without a
                // pschungtu header matching on mabn, makh, sohd and ngayhd drop out, because their
                // ct.dain is NULL. The dain filter then keeps lines only by their header's value,
                // not by any column on the line itself.
                strSQL = " SElECT hd.mabn, hd.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi," +
                          " hd.makh||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                          "  CASE WHEN dk.dvttuoi = 1 THEN 'T'       WHEN dk.dvttuoi = 2 THEN 'Tháng'       ELSE 'Ngày' END as dvtuoi , " +
                          "  dk.mathe, " +
                          "  hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                          "  hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                          "  CASE WHEN hd.loaixn = 'nkt' OR hd.loaixn = 'ttt' OR hd.loaixn = 'tto' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                          "  hd.giaban as dongia , " +
                          "  CASE WHEN hd.loaixn = 'nkt' OR hd.loaixn = 'ttt' OR hd.loaixn = 'tto' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, hd.noitru, " +
                          "  CASE WHEN COALESCE(hd.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                          "  FROM " + strPShdxn + " hd" +
                          "  LEFT JOIN " + pschungtu + " ct ON hd.mabn = ct.mabn and hd.makh = ct.makh and hd.sohd = ct.sohd and hd.ngayhd=ct.ngayhd" +
                          "  LEFT JOIN " + strbenhnhan + " bn ON hd.mabn = bn.mabn " +
                          "  LEFT JOIN " + psdangky + " dk ON (hd.makh = dk.maba and hd.mabn = dk.mabn and hd.noitru = 1) OR (hd.makh= dk.makb and hd.mabn= dk.mabn and hd.noitru = 0)" +
                          "  LEFT JOIN " + strthuoc + " hh ON hd.mahh = hh.mahh " +
                          "  LEFT JOIN " + strloaikhoql + " khoql ON hh.kho = khoql.kho " +
                          "  LEFT JOIN " + strnhomsp + " nh ON hh.manhom = nh.manhom " +
                          "  WHERE (hd.loaixn = 'nkt' OR hd.loaixn = 'ttt' OR hd.loaixn = 'tto') " +
                          "       AND hd.xoa = 0 " +
                          "       AND hd.thangkt = '" + strThang + "' " +
                          "      AND hd.namkt = '" + strNam + "' " +
                          "      AND hd.madv = '" + strMaKhoa + "' " +
                          "       AND ct.dain = " + ptonghop.ToString() + "" +
                          "      AND ct.xoa = 0 " +
                          "       AND hd.tutruc = '" + strTuTruc + "' " +
                          "       AND coalesce(hd.toatutruc,0) != 0 " +
                          "  GROUP BY hd.mabn, hd.makh, bn.holot, bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, " +
                          "      hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                          "       hh.kho, hh.khoql, khoql.diengiai , " +
                          "       hd.giaban, hd.loaixn, hd.noitru, hd.kyhieu " +
                          "  ORDER BY bn.ten, hh.khoql, hh.tenhh ";
            }

            //Run the query
            DataTable tb = GetTable(strSQL);
            return tb;
        }
        #region  baocaotutrucxuatbenhnhanthu date
        /// <summary>
        /// Thuoc xuat thu theo ngay tong hop hoac chung tu
        /// </summary>
        /// <param name="ptonghop">Kiem tra tong hop hay chung tu</param>
        public DataTable GetBaoCaoTuTrucXuatBenhNhan(int pTuNgay, int pDenNgay, int ptonghop)
        {
            // Sums 'xbb' lines like the undated overload, but only for ngayhd in the inclusive
            // pTuNgay..pDenNgay range, and without handung or solo among the columns. Lines that
            // differ only in those two values therefore merge here, while they stay split in the
            // undated report. Both bounds are eight-digit yyyyMMdd integers.
            string strSQL, strPShdxn, pschungtu, strthuoc, strkhoql, strloaikhoql, strnhomsp, strbenhnhan, psdangky, bnnoitru;

            // The table set is decided before the query is built, so every table in one query
            // comes from the same set.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                strPShdxn = oTableName.tbl_c_pshdxn;
                pschungtu = oTableName.tbl_c_chungtu;
                psdangky = oTableName.tbl_c_psdangky;
                bnnoitru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                strPShdxn = oTableName.tbl_s_pshdxn;
                pschungtu = oTableName.tbl_s_chungtu;
                psdangky = oTableName.tbl_s_psdangky;
                bnnoitru = oTableName.tbl_s_bnnoitru;
            }
            strthuoc = oTableName.tbl_dmthuoc;
            strkhoql = oTableName.tbl_dmkhoql;
            strloaikhoql = oTableName.tbl_dmloaikhoql;
            strnhomsp = oTableName.tbl_dmnhomsp;
            strbenhnhan = oTableName.tbl_dmbenhnhan;

            // A negative ptonghop skips the header join and the dain filter. Any other value joins
            // pschungtu and requires ct.dain = ptonghop with ct.xoa = 0.
            if (ptonghop < 0)
            {
                // toatutruc is compared without coalesce, but a NULL still fails != 0, so the rows
                // kept match the coalesce form used in the undated reports. The date test renders
                // ngayhd as yyyyMMdd digits, so the time of day plays no part and a line on the
                // end date is included. noitru becomes 'X' for any nonzero value and '' for 0 or
                // NULL.
                strSQL = " SElECT hd.mabn, hd.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                          " hd.makh||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                          "  CASE WHEN dk.dvttuoi = 1 THEN 'T'       WHEN dk.dvttuoi = 2 THEN 'Tháng'       ELSE 'Ngày' END as dvtuoi , " +
                          "  dk.mathe, " +
                          "  hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                          "  hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                          "  CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                          "  hd.giaban as dongia , " +
                          "  CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, " +
                          "  CASE WHEN COALESCE(hd.noitru,0) = 0 THEN '' ELSE 'X' END as noitru, CASE WHEN COALESCE(hd.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                          "  FROM " + strPShdxn + " hd " +
                          "  LEFT JOIN " + strbenhnhan + " bn ON hd.mabn = bn.mabn " +
                          "  LEFT JOIN " + psdangky + " dk ON (hd.makh = dk.maba and hd.mabn = dk.mabn and hd.noitru = 1) OR (hd.makh = dk.makb and hd.mabn = dk.mabn and hd.noitru = 0) " +
                          "  LEFT JOIN " + strthuoc + " hh ON hd.mahh = hh.mahh " +
                          "  LEFT JOIN " + strloaikhoql + " khoql ON hh.kho = khoql.kho " +
                          "  LEFT JOIN " + strnhomsp + " nh ON hh.manhom = nh.manhom " +
                          "  WHERE hd.loaixn = 'xbb' " +
                          "       AND hd.xoa = 0 " +
                          "       AND hd.tutruc = '" + strTuTruc + "' " +
                          "       AND hd.toatutruc != 0 " +
                          "       AND hd.thangkt = '" + strThang + "' " +
                          "      AND hd.namkt = '" + strNam + "' " +
                          "      AND hd.madv = '" + strMaKhoa + "' " +
                          "       AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + "" +
                          "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() + "" +
                          " GROUP BY hd.mabn, hd.makh, bn.holot, bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, " +
                          "      hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                          "       hh.kho, hh.khoql, khoql.diengiai, " +
                          "       hd.giaban, hd.loaixn, hd.noitru, hd.kyhieu " +
                          "  ORDER BY bn.ten, hh.khoql, hh.tenhh ";
            }
            else
            {
                // The text equals the negative branch apart from the ct join and its two
                // conditions. A line is counted once per matching header, so the sums assume each
                // line matches at most one pschungtu row on mabn, makh, sohd and ngayhd.
                strSQL = " SElECT hd.mabn, hd.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                          " hd.makh||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                          "  CASE WHEN dk.dvttuoi = 1 THEN 'T'       WHEN dk.dvttuoi = 2 THEN 'Tháng'       ELSE 'Ngày' END as dvtuoi , " +
                          "  dk.mathe, " +
                          "  hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                          "  hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                          "  CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                          "  hd.giaban as dongia , " +
                          "  CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, " +
                          "  CASE WHEN COALESCE(hd.noitru,0) = 0 THEN '' ELSE 'X' END as noitru, CASE WHEN COALESCE(hd.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                          "  FROM " + strPShdxn + " hd" +
                          "  LEFT JOIN " + pschungtu + " ct ON hd.mabn = ct.mabn and hd.makh = ct.makh and hd.sohd = ct.sohd and hd.ngayhd=ct.ngayhd" +
                          "  LEFT JOIN " + strbenhnhan + " bn ON hd.mabn = bn.mabn " +
                          "  LEFT JOIN " + psdangky + " dk ON (hd.makh = dk.maba and hd.mabn = dk.mabn and hd.noitru = 1) OR (hd.makh = dk.makb and hd.mabn = dk.mabn and hd.noitru = 0) " +
                          "  LEFT JOIN " + strthuoc + " hh ON hd.mahh = hh.mahh " +
                          "  LEFT JOIN " + strloaikhoql + " khoql ON hh.kho = khoql.kho " +
                          "  LEFT JOIN " + strnhomsp + " nh ON hh.manhom = nh.manhom " +
                          "  WHERE hd.loaixn = 'xbb' " +
                          "       AND hd.xoa = 0 " +
                          "       AND hd.thangkt = '" + strThang + "' " +
                          "      AND hd.namkt = '" + strNam + "' " +
                          "      AND hd.madv = '" + strMaKhoa + "' " +
                          "       AND ct.dain = " + ptonghop.ToString() + "" +
                          "      AND ct.xoa = 0 " +
                          "       AND hd.tutruc = '" + strTuTruc + "' " +
                          "       AND hd.toatutruc != 0 " +
                          "       AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + "" +
                          "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() + "" +
                          " GROUP BY hd.mabn, hd.makh, bn.holot, bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, " +
                          "      hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                          "       hh.kho, hh.khoql, khoql.diengiai, " +
                          "       hd.giaban, hd.loaixn , hd.noitru, hd.kyhieu " +
                          "  ORDER BY bn.ten, hh.khoql, hh.tenhh ";
            }

            //Run the query
            DataTable tb = GetTable(strSQL);
            // The result keeps the SELECT aliases as column names. The column set differs from the
            // undated 'xbb' overload by the absence of handung and solo.
            return tb;
        }
        #endregion
        #region tutructhubn
        /// <summary>
        /// Thuoc tra theo ngay tong hop hoac chung tu
        /// </summary>
        /// <param name="ptonghop">Kiem tra tong hop hay chung tu</param>
        public DataTable GetBaoCaoBNTraTuTrucBenhNhan(int pTuNgay, int pDenNgay, int ptonghop)
        {
            // Sums 'nkt', 'ttt' and 'tto' lines per patient, drug, price, loaixn, noitru and
            // kyhieu for ngayhd inside the inclusive date range. The dain filter applies through
            // the header table only when ptonghop is zero or positive. noitru is returned raw, as
            // in the undated return report.
            string strSQL, strPShdxn, pschungtu, strthuoc, strkhoql, strloaikhoql, strnhomsp, strbenhnhan, psdangky, bnnoitru;

            // The same CheckKetChuyen(strThangLV) test as in the other methods picks the table
            // set, so a change to that rule must be made in every method alike.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                strPShdxn = oTableName.tbl_c_pshdxn;
                pschungtu = oTableName.tbl_c_chungtu;
                psdangky = oTableName.tbl_c_psdangky;
                bnnoitru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                strPShdxn = oTableName.tbl_s_pshdxn;
                pschungtu = oTableName.tbl_s_chungtu;
                psdangky = oTableName.tbl_s_psdangky;
                bnnoitru = oTableName.tbl_s_bnnoitru;
            }
            strthuoc = oTableName.tbl_dmthuoc;
            strkhoql = oTableName.tbl_dmkhoql;
            strloaikhoql = oTableName.tbl_dmloaikhoql;
            strnhomsp = oTableName.tbl_dmnhomsp;
            strbenhnhan = oTableName.tbl_dmbenhnhan;

            // A negative ptonghop reads all matching lines. Zero or a positive value becomes an
            // exact ct.dain match, and lines lacking a live header (ct.xoa = 0) are excluded.
            if (ptonghop < 0)
            {
                // The date bounds apply to the line's own ngayhd, not to a header date. For
                // example, with both bounds equal to one yyyyMMdd value, only lines dated that day
                // are summed. Two 'nkt' lines of 2 units each at one price give soluong 4, and
                // their thanhtien values add the same way.
                strSQL = " SElECT hd.mabn, hd.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                          " hd.makh||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                          "  CASE WHEN dk.dvttuoi = 1 THEN 'T'       WHEN dk.dvttuoi = 2 THEN 'Tháng'       ELSE 'Ngày' END as dvtuoi , " +
                          "  dk.mathe, " +
                          "  hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                          "  hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                          "  CASE WHEN hd.loaixn = 'nkt' OR hd.loaixn = 'ttt' OR hd.loaixn = 'tto' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                          "  hd.giaban as dongia , " +
                          "  CASE WHEN hd.loaixn = 'nkt' OR hd.loaixn = 'ttt' OR hd.loaixn = 'tto' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, hd.noitru, " +
                          "  CASE WHEN COALESCE(hd.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                          "  FROM " + strPShdxn + " hd " +
                          "  LEFT JOIN " + strbenhnhan + " bn ON hd.mabn = bn.mabn " +
                          "  LEFT JOIN " + psdangky + " dk ON (hd.makh = dk.maba and hd.mabn = dk.mabn and hd.noitru = 1) OR (hd.makh = dk.makb and hd.mabn = dk.mabn and hd.noitru = 0)" +
                          "  LEFT JOIN " + strthuoc + " hh ON hd.mahh = hh.mahh " +
                          "  LEFT JOIN " + strloaikhoql + " khoql ON hh.kho = khoql.kho " +
                          "  LEFT JOIN " + strnhomsp + " nh ON hh.manhom = nh.manhom " +
                          "  WHERE (hd.loaixn = 'nkt' OR hd.loaixn = 'ttt' OR hd.loaixn = 'tto' ) " +
                          "      AND hd.xoa = 0 " +
                          "       AND hd.tutruc = '" + strTuTruc + "' " +
                          "       AND hd.toatutruc != 0 " +
                          "       AND hd.thangkt = '" + strThang + "' " +
                          "      AND hd.namkt = '" + strNam + "' " +
                          "      AND hd.madv = '" + strMaKhoa + "' " +
                          "       AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + "" +
                          "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() + "" +
                          " GROUP BY hd.mabn, hd.makh, bn.holot, bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, " +
                          "      hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                          "       hh.kho, hh.khoql, khoql.diengiai, " +
                          "       hd.giaban, hd.loaixn, hd.noitru, hd.kyhieu " +
                          "  ORDER BY bn.ten, hh.khoql, hh.tenhh ";
            }
            else
            {
                // The header join uses ngayhd as one of its keys, so the header's date equals the
                // line's date and the range test on hd.ngayhd also bounds the headers used for the
                // dain filter.
                strSQL = " SElECT hd.mabn, hd.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi," +
                          " hd.makh||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                          "  CASE WHEN dk.dvttuoi = 1 THEN 'T'       WHEN dk.dvttuoi = 2 THEN 'Tháng'       ELSE 'Ngày' END as dvtuoi , " +
                          "  dk.mathe, " +
                          "  hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                          "  hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                          "  CASE WHEN hd.loaixn = 'nkt' OR hd.loaixn = 'ttt' OR hd.loaixn = 'tto' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                          "  hd.giaban as dongia , " +
                          "  CASE WHEN hd.loaixn = 'nkt' OR hd.loaixn = 'ttt' OR hd.loaixn = 'tto' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, hd.noitru, " +
                          "  CASE WHEN COALESCE(hd.kyhieu,'') = '' THEN '' ELSE 'X' END AS tmo " +
                          "  FROM " + strPShdxn + " hd" +
                          "  LEFT JOIN " + pschungtu + " ct ON hd.mabn = ct.mabn and hd.makh = ct.makh and hd.sohd = ct.sohd and hd.ngayhd=ct.ngayhd" +
                          "  LEFT JOIN " + strbenhnhan + " bn ON hd.mabn = bn.mabn " +
                          "  LEFT JOIN " + psdangky + " dk ON (hd.makh = dk.maba and hd.mabn = dk.mabn and hd.noitru = 1) OR (hd.makh= dk.makb and hd.mabn= dk.mabn and hd.noitru = 0)" +
                          "  LEFT JOIN " + strthuoc + " hh ON hd.mahh = hh.mahh " +
                          "  LEFT JOIN " + strloaikhoql + " khoql ON hh.kho = khoql.kho " +
                          "  LEFT JOIN " + strnhomsp + " nh ON hh.manhom = nh.manhom " +
                          "  WHERE (hd.loaixn = 'nkt' OR hd.loaixn = 'ttt' OR hd.loaixn = 'tto' )" +
                          "      AND hd.xoa = 0 " +
                          "      AND hd.thangkt = '" + strThang + "' " +
                          "      AND hd.namkt = '" + strNam + "' " +
                          "      AND hd.madv = '" + strMaKhoa + "' " +
                          "       AND ct.dain = " + ptonghop.ToString() + "" +
                          "      AND ct.xoa = 0 " +
                          "       AND hd.tutruc = '" + strTuTruc + "' " +
                          "       AND hd.toatutruc != 0 " +
                          "       AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + "" +
                          "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() + "" +
                          " GROUP BY hd.mabn, hd.makh, bn.holot, bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, " +
                          "      hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                          "       hh.kho, hh.khoql, khoql.diengiai, " +
                          "       hd.giaban, hd.loaixn, hd.noitru, hd.kyhieu " +
                          "  ORDER BY bn.ten, hh.khoql, hh.tenhh ";
            }

            //Run the query
            DataTable tb = GetTable(strSQL);
            // Rows come back ordered by bn.ten, then hh.khoql, then hh.tenhh. Within one patient
            // and drug, rows that differ by price or loaixn follow no further ordering.
            return tb;
        }
        #endregion
    }
}
