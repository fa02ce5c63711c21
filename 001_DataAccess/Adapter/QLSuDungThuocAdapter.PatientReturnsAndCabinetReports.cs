/*
 * Builds PostgreSQL report queries as text and runs each through GetTable, returning the rows as a
 * DataTable. One family reports inpatient lines (noitru = 1) of a caller-chosen loaixn kind for
 * the instance's month, year and madv, in three shapes: per product and unit price, per document,
 * and per patient, product and price. The other family reports lines and documents of kind 'xtt'
 * with nhanct = 1 for the strTuTruc code. Every method first picks the _c_ or _s_ table set from
 * CheckKetChuyen(strThangLV), then splices table names, escaped strings and integer bounds into
 * the SQL. The methods share no state of their own, only instance values (strThangLV, strThang,
 * strNam, strMaKhoa, strTuTruc). Those values must hold the wanted period and unit before a call,
 * because each query reads them at the moment it is built.
 */
using System;
using System.Data;

namespace DataAccess.Adapter
{
    public partial class QLSuDungThuocAdapter : PgFunctions
    {

        //Sử dụng thuốc  - Báo cáo bệnh nhân
        public DataTable GetBaoCaoBenhNhanTraSanPham(int ptonghop, string pLoaiToa)
        {
            // Product summary of inpatient lines for one loaixn kind: one row per product and unit
            // price, with summed quantity and amount, for the instance's month, year and madv;
            // ptonghop below zero means no dain filter.
            string strSql;
            string strTablePSTra, strTableChungTu;
            // The value is escaped once here and reassigned, so the three places below that put it
            // between quotes all use the escaped text.
            pLoaiToa = EscapeSql(pLoaiToa);

            // The CheckKetChuyen result for strThangLV chooses which physical tables every query
            // in this method reads. False selects the _c_ line and document tables, anything else
            // selects the _s_ pair; the two names are always switched together so line and
            // document rows come from the same set.
            if (oCheckLogIn.CheckKetChuyen(strThangLV) == false)
            {
                strTablePSTra = oTableName.tbl_c_pshdxn;
                strTableChungTu = oTableName.tbl_c_chungtu;
            }
            else
            {
                strTablePSTra = oTableName.tbl_s_pshdxn;
                strTableChungTu = oTableName.tbl_s_chungtu;
            }

            // Catalogue tables are the same whichever set was chosen above. Products supply names
            // and units, the khoql alias supplies the diengiai text shown as tenkhoql, and the
            // group table supplies tennhom.
            string strTableThuoc = oTableName.tbl_dmthuoc;
            string strTableKhoaQL = oTableName.tbl_dmkhoql;
            string strTableLoaiKhoaQL = oTableName.tbl_dmloaikhoql;
            string strTableNhomSp = oTableName.tbl_dmnhomsp;

            // A negative ptonghop builds the query with no document join at all. Zero or a
            // positive value joins the document table and keeps only lines whose document has dain
            // equal to that number.
            if (ptonghop < 0)
            {
                // Because the WHERE clause already keeps only rows whose loaixn equals pLoaiToa,
                // every group takes the sum branch of both CASE expressions. Grouping on hd.giaban
                // keeps prices apart. Lines of one product at 5000 with quantities 2 and 3 give
                // one row with soluong 5, and a third line at 6000 gives a second row. The LEFT
                // JOINs keep lines whose product is missing from the catalogue, with null names.
                strSql = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                            " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                            " CASE WHEN hd.loaixn = '" + pLoaiToa + "' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                            " hd.giaban as dongia , " +
                            " CASE WHEN hd.loaixn = '" + pLoaiToa + "' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, '' as tmo " +
                            " FROM " + strTablePSTra + " hd " +
                            " LEFT JOIN " + strTableThuoc + " hh ON hd.mahh= hh.mahh " +
                            " LEFT JOIN " + strTableLoaiKhoaQL + " khoql ON hh.kho= khoql.kho " +
                            " LEFT JOIN " + strTableNhomSp + " nh ON hh.manhom= nh.manhom " +
                            " WHERE hd.noitru = 1 " +
                            "       AND hd.loaixn = '" + pLoaiToa + "' " +
                            "       AND hd.xoa = 0 " +
                            "       AND hd.thangkt = '" + EscapeSql(strThang) + "'" +
                            "      AND hd.namkt = '" + EscapeSql(strNam) + "'" +
                            "      AND hd.madv = '" + EscapeSql(strMaKhoa) + "'" +
                            " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                            "       hh.kho, hh.khoql, khoql.diengiai , " +
                            "       hd.giaban, hd.loaixn " +
                            " ORDER BY hh.khoql, hh.tenhh ";
            }
            else
            {
                // The document join matches on mabn, makh, sohd and ngayhd together. The WHERE
                // tests on ct.dain and ct.xoa reject rows where no document matched, since those
                // columns are null there. In effect this drops lines without a live document, so
                // the LEFT JOIN behaves as an inner join in this branch.
                strSql = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                            " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                            " CASE WHEN hd.loaixn = '" + pLoaiToa + "' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                            " hd.giaban as dongia , " +
                            " CASE WHEN hd.loaixn = '" + pLoaiToa + "' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, '' as tmo " +
                            " FROM " + strTablePSTra + " hd " +
                            " LEFT JOIN " + strTableChungTu + " ct ON hd.mabn = ct.mabn and hd.makh = ct.makh and hd.sohd = ct.sohd and hd.ngayhd=ct.ngayhd " +
                            " LEFT JOIN " + strTableThuoc + " hh ON hd.mahh= hh.mahh " +
                            " LEFT JOIN " + strTableLoaiKhoaQL + " khoql ON hh.kho= khoql.kho " +
                            " LEFT JOIN " + strTableNhomSp + " nh ON hh.manhom= nh.manhom " +
                            " WHERE hd.noitru = 1 " +
                            "       AND hd.loaixn = '" + pLoaiToa + "' " +
                            "       AND hd.xoa = 0 " +
                            "       AND hd.thangkt = '" + EscapeSql(strThang) + "'" +
                            "      AND hd.namkt = '" + EscapeSql(strNam) + "'" +
                            "      AND hd.madv = '" + EscapeSql(strMaKhoa) + "'" +
                            "       AND ct.dain = " + ptonghop.ToString() +
                            "      AND ct.xoa = 0" +
                            " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                            "       hh.kho, hh.khoql, khoql.diengiai , " +
                            "       hd.giaban, hd.loaixn " +
                            " ORDER BY hh.khoql, hh.tenhh ";
            }
            // GetTable executes the finished text. Rows come back ordered by the khoql code, then
            // product name.
            DataTable dtData = GetTable(strSql);
            return dtData;
        }


        //Sử dụng thuốc  - Báo cáo bệnh nhân
        public DataTable GetBaoCaoBenhNhanTraSanPham(int pTuNgay, int pDenNgay, int ptonghop, string pLoaiToa)
        {
            // Same product summary as the overload without dates, further limited to line days
            // between pTuNgay and pDenNgay inclusive. The month and year filters still apply, so
            // the range only narrows within that period.
            string strSql;
            string strTablePSTra, strTableChungTu;
            // Escaped once up front, as the pLoaiToa text is spliced into three quoted places of
            // the SQL below.
            pLoaiToa = EscapeSql(pLoaiToa);

            // Same table-set choice as the other methods: CheckKetChuyen(strThangLV) false selects
            // the _c_ tables, otherwise the _s_ tables.
            if (oCheckLogIn.CheckKetChuyen(strThangLV) == false)
            {
                strTablePSTra = oTableName.tbl_c_pshdxn;
                strTableChungTu = oTableName.tbl_c_chungtu;
            }
            else
            {
                strTablePSTra = oTableName.tbl_s_pshdxn;
                strTableChungTu = oTableName.tbl_s_chungtu;
            }

            string strTableThuoc = oTableName.tbl_dmthuoc;
            string strTableKhoaQL = oTableName.tbl_dmkhoql;
            string strTableLoaiKhoaQL = oTableName.tbl_dmloaikhoql;
            string strTableNhomSp = oTableName.tbl_dmnhomsp;

            // Negative ptonghop skips the document join and the dain filter. Any other value keeps
            // only lines whose live document has dain equal to it.
            if (ptonghop < 0)
            {
                // The day filter turns hd.ngayhd into a number through to_char and compares it
                // with the integer bounds. The bounds must use the same eight-digit year-month-day
                // form. Both ends are inclusive, so passing the same number twice selects one day,
                // and a pTuNgay of 0 removes the lower limit.
                strSql = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                            " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                            " CASE WHEN hd.loaixn = '" + pLoaiToa + "' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                            " hd.giaban as dongia , " +
                            " CASE WHEN hd.loaixn = '" + pLoaiToa + "' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, '' as tmo " +
                            " FROM " + strTablePSTra + " hd " +
                            " LEFT JOIN " + strTableThuoc + " hh ON hd.mahh= hh.mahh " +
                            " LEFT JOIN " + strTableLoaiKhoaQL + " khoql ON hh.kho= khoql.kho " +
                            " LEFT JOIN " + strTableNhomSp + " nh ON hh.manhom= nh.manhom " +
                            " WHERE hd.noitru = 1 " +
                            "       AND hd.loaixn = '" + pLoaiToa + "' " +
                            "       AND hd.xoa = 0 " +
                            "       AND hd.thangkt = '" + EscapeSql(strThang) + "'" +
                            "      AND hd.namkt = '" + EscapeSql(strNam) + "'" +
                            "      AND hd.madv = '" + EscapeSql(strMaKhoa) + "'" +
                            "       AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                            "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                            " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                            "       hh.kho, hh.khoql, khoql.diengiai , " +
                            "       hd.giaban, hd.loaixn " +
                            " ORDER BY hh.khoql, hh.tenhh ";
            }
            else
            {
                // Adds the four-column document join and the dain and ct.xoa tests to the
                // date-limited query. A line with no matching document has null ct columns and
                // fails ct.dain, so it is left out.
                strSql = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                            " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                            " CASE WHEN hd.loaixn = '" + pLoaiToa + "' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                            " hd.giaban as dongia , " +
                            " CASE WHEN hd.loaixn = '" + pLoaiToa + "' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, '' as tmo " +
                            " FROM " + strTablePSTra + " hd " +
                            " LEFT JOIN " + strTableChungTu + " ct ON hd.mabn = ct.mabn and hd.makh = ct.makh and hd.sohd = ct.sohd and hd.ngayhd=ct.ngayhd " +
                            " LEFT JOIN " + strTableThuoc + " hh ON hd.mahh = hh.mahh " +
                            " LEFT JOIN " + strTableLoaiKhoaQL + " khoql ON hh.kho = khoql.kho " +
                            " LEFT JOIN " + strTableNhomSp + " nh ON hh.manhom = nh.manhom " +
                            " WHERE hd.noitru = 1 " +
                            "       AND hd.loaixn = '" + pLoaiToa + "' " +
                            "       AND hd.xoa = 0 " +
                            "       AND hd.thangkt = '" + EscapeSql(strThang) + "'" +
                            "      AND hd.namkt = '" + EscapeSql(strNam) + "'" +
                            "      AND hd.madv = '" + EscapeSql(strMaKhoa) + "'" +
                            "       AND ct.dain = " + ptonghop.ToString() +
                            "      AND ct.xoa = 0" +
                            "       AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                            "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                            " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                            "       hh.kho, hh.khoql, khoql.diengiai , " +
                            "       hd.giaban, hd.loaixn " +
                            " ORDER BY hh.khoql, hh.tenhh ";
            }
            // Returns the rows from GetTable, ordered by khoql code and product name, one row per
            // product, price and loaixn.
            DataTable dtData = GetTable(strSql);
            return dtData;
        }

        //Sử dụng thuốc  - Chứng tứ
        public DataTable GetBaoCaoBenhNhanTraChungTu(int ptonghop, string pLoaiToa)
        {
            // Document list for inpatient documents of one loaixn kind in the instance's month,
            // year and madv. Each row carries document number, day, patient codes, name, age with
            // unit, mathe and the document amount. There is no grouping: each document row appears
            // as often as it has matching registration rows.
            string strSql;
            string strTableChungTu, strTablePSDangKy, strTableBNNoiTru;
            // Escaped before use, since pLoaiToa goes inside quotes in the WHERE clause.
            pLoaiToa = EscapeSql(pLoaiToa);

            // The document and registration table names follow the CheckKetChuyen(strThangLV)
            // result. False selects the _c_ names, otherwise the _s_ names.
            if (oCheckLogIn.CheckKetChuyen(strThangLV) == false)
            {
                strTableChungTu = oTableName.tbl_c_chungtu;
                strTablePSDangKy = oTableName.tbl_c_psdangky;
                strTableBNNoiTru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                strTableChungTu = oTableName.tbl_s_chungtu;
                strTablePSDangKy = oTableName.tbl_s_psdangky;
                strTableBNNoiTru = oTableName.tbl_s_bnnoitru;
            }
            // The patient catalogue has a single table, independent of the set chosen above; it
            // supplies holot and ten.
            string strTableBenhNhan = oTableName.tbl_dmbenhnhan;

            // With ptonghop below zero every non-deleted document of the kind is listed. Otherwise
            // only documents whose own dain equals ptonghop are listed. This filter sits on the
            // document row itself, so no extra join is needed.
            if (ptonghop < 0)
            {
                // The age unit maps dvttuoi 1 to 'T', 2 to 'Tháng' and every other value to
                // 'Ngày'. A document with no registration match gets null dvttuoi, so it also
                // shows 'Ngày'. In PostgreSQL the || concatenation gives a null hoten when the
                // patient row is missing.
                strSql = " SElECT ps.sohd, ps.ngayhd, ps.mabn, ps.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                            " CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                                "       WHEN dk.dvttuoi = 2 THEN 'Tháng' " +
                                "       ELSE 'Ngày' END as dvtuoi , " +
                            " dk.mathe, ps.thanhtien, '' as tmo" +
                            " FROM " + strTableChungTu + " ps " +
                            " LEFT JOIN " + strTableBenhNhan + " bn ON ps.mabn = bn.mabn " +
                            " LEFT JOIN " + strTablePSDangKy + " dk ON ps.makh = dk.maba and ps.mabn = dk.mabn " +
                            " WHERE ps.noitru = 1 " +
                            "       AND ps.loaixn = '" + pLoaiToa + "' " +
                            "       AND ps.xoa = 0 " +
                            "       AND ps.thangkt = '" + EscapeSql(strThang) + "'" +
                            "      AND ps.namkt = '" + EscapeSql(strNam) + "'" +
                            "      AND ps.madv = '" + EscapeSql(strMaKhoa) + "' " +
                            " ORDER BY ps.ngayhd, bn.ten ";
            }
            else
            {
                // Same list as the branch above, plus the test that ps.dain equals ptonghop.
                // Documents still come out sorted by day, then patient given name.
                strSql = " SElECT ps.sohd, ps.ngayhd, ps.mabn, ps.makh," +
                            " bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                            " CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                                "       WHEN dk.dvttuoi = 2 THEN 'Tháng' " +
                                "       ELSE 'Ngày' END as dvtuoi , " +
                            " dk.mathe, ps.thanhtien, '' as tmo" +
                            " FROM " + strTableChungTu + " ps " +
                            " LEFT JOIN " + strTableBenhNhan + " bn ON ps.mabn = bn.mabn " +
                            " LEFT JOIN " + strTablePSDangKy + " dk ON ps.makh = dk.maba and ps.mabn = dk.mabn " +
                            " WHERE  ps.noitru = 1 " +
                            "  AND ps.loaixn = '" + pLoaiToa + "' " +
                            "  AND ps.xoa = 0 " +
                            "  AND ps.thangkt = '" + EscapeSql(strThang) + "'" +
                            "  AND ps.namkt = '" + EscapeSql(strNam) + "'" +
                            "  AND ps.madv = '" + EscapeSql(strMaKhoa) + "' " +
                            "  AND ps.dain = " + ptonghop.ToString() +
                            " ORDER BY ps.ngayhd, bn.ten ";
            }
            // The result is one row per document and matching registration, ordered by ngayhd and
            // then bn.ten.
            DataTable dtData = GetTable(strSql);
            return dtData;
        }

        /// <summary>
        /// Date-limited document list: same columns and joins as the overload without dates,
        /// restricted to document days from pTuNgay to pDenNgay inclusive, compared as yyyyMMdd
        /// numbers, inside the instance's month and year. ptonghop below zero means no dain filter;
        /// otherwise ps.dain must equal it.
        /// </summary>
        public DataTable GetBaoCaoBenhNhanTraChungTu(int pTuNgay, int pDenNgay, int ptonghop, string pLoaiToa)
        {
            string strSql;
            string strTableChungTu, strTablePSDangKy, strTableBNNoiTru;
            pLoaiToa = EscapeSql(pLoaiToa);

            // Selects the _c_ or _s_ document and registration tables from
            // CheckKetChuyen(strThangLV), like every method here.
            if (oCheckLogIn.CheckKetChuyen(strThangLV) == false)
            {
                strTableChungTu = oTableName.tbl_c_chungtu;
                strTablePSDangKy = oTableName.tbl_c_psdangky;
                strTableBNNoiTru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                strTableChungTu = oTableName.tbl_s_chungtu;
                strTablePSDangKy = oTableName.tbl_s_psdangky;
                strTableBNNoiTru = oTableName.tbl_s_bnnoitru;
            }
            string strTableBenhNhan = oTableName.tbl_dmbenhnhan;

            // The branch choice only decides whether the ps.dain test is added; both branches
            // carry the same day-range clauses.
            if (ptonghop < 0)
            {
                // The day range is tested on the document's own ngayhd, converted to a number with
                // to_char. A document dated on either bound is included.
                strSql = " SElECT ps.sohd, ps.ngayhd, ps.mabn, ps.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                            " CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                                "       WHEN dk.dvttuoi = 2 THEN 'Tháng' " +
                                "       ELSE 'Ngày' END as dvtuoi , " +
                            " dk.mathe, ps.thanhtien, '' as tmo" +
                            " FROM " + strTableChungTu + " ps " +
                            " LEFT JOIN " + strTableBenhNhan + " bn ON ps.mabn= bn.mabn " +
                            " LEFT JOIN " + strTablePSDangKy + " dk ON ps.makh= dk.maba and ps.mabn= dk.mabn " +
                            " WHERE ps.noitru = 1 " +
                            "       AND ps.loaixn = '" + pLoaiToa + "' " +
                            "       AND ps.xoa = 0 " +
                            "       AND ps.thangkt = '" + EscapeSql(strThang) + "'" +
                            "      AND ps.namkt = '" + EscapeSql(strNam) + "'" +
                            "      AND ps.madv = '" + EscapeSql(strMaKhoa) + "' " +
                            "       AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                            "      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                            " ORDER BY ps.ngayhd, bn.ten ";
            }
            else
            {
                // Adds ps.dain = ptonghop ahead of the day range. The integer is written with
                // ToString, so it needs no quoting or escaping.
                strSql = " SElECT ps.sohd, ps.ngayhd, ps.mabn, ps.makh, " +
                            "bn.holot ||' '||bn.ten as hoten, " +
                            "dk.tuoi, " +
                            " CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                                "       WHEN dk.dvttuoi = 2 THEN 'Tháng' " +
                                "       ELSE 'Ngày' END as dvtuoi , " +
                            " dk.mathe, ps.thanhtien, '' as tmo" +
                            " FROM " + strTableChungTu + " ps " +
                            " LEFT JOIN " + strTableBenhNhan + " bn ON ps.mabn= bn.mabn " +
                            " LEFT JOIN " + strTablePSDangKy + " dk ON ps.makh= dk.maba and ps.mabn= dk.mabn " +
                            " WHERE ps.noitru = 1 " +
                            "       AND ps.loaixn = '" + pLoaiToa + "' " +
                            "       AND ps.xoa = 0 " +
                            "       AND ps.thangkt = '" + EscapeSql(strThang) + "'" +
                            "      AND ps.namkt = '" + EscapeSql(strNam) + "'" +
                            "      AND ps.madv = '" + EscapeSql(strMaKhoa) + "' " +
                            "       AND ps.dain = " + ptonghop.ToString() +
                            "      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                            "      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                            " ORDER BY ps.ngayhd, bn.ten ";
            }
            // Runs the built text and returns rows sorted by document day, then patient given
            // name.
            DataTable dtData = GetTable(strSql);
            return dtData;
        }

        /// <summary>
        /// Patient-and-product summary: one row per patient, admission code, product, price and
        /// loaixn, with summed quantity and amount for inpatient lines of the given kind in the
        /// instance's month, year and madv. The date-limited overload also returns an empty tmo
        /// column; this one does not.
        /// </summary>
        public DataTable GetBaoCaoBenhNhanTraBenhNhan(int ptonghop, string pLoaiToa)
        {
            string strSql;
            string strTablePSTra, strTableChungTu, strTablePSDangKy, strTableBNNoiTru;
            // Escaped once so each quoted use of pLoaiToa below gets the same escaped text.
            pLoaiToa = EscapeSql(pLoaiToa);

            // All four period tables switch together on the CheckKetChuyen(strThangLV) result.
            // This keeps lines, documents and registrations from the same set.
            if (oCheckLogIn.CheckKetChuyen(strThangLV) == false)
            {
                strTablePSTra = oTableName.tbl_c_pshdxn;
                strTableChungTu = oTableName.tbl_c_chungtu;
                strTablePSDangKy = oTableName.tbl_c_psdangky;
                strTableBNNoiTru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                strTablePSTra = oTableName.tbl_s_pshdxn;
                strTableChungTu = oTableName.tbl_s_chungtu;
                strTablePSDangKy = oTableName.tbl_s_psdangky;
                strTableBNNoiTru = oTableName.tbl_s_bnnoitru;
            }

            // Catalogue tables for product, khoql text, product group and patient name, shared by
            // both branches.
            string strTableThuoc = oTableName.tbl_dmthuoc;
            string strTableKhoaQL = oTableName.tbl_dmkhoql;
            string strTableLoaiKhoaQL = oTableName.tbl_dmloaikhoql;
            string strTableNhomSp = oTableName.tbl_dmnhomsp;
            string strTableBenhNhan = oTableName.tbl_dmbenhnhan;

            // Negative ptonghop reads lines without checking their document. Other values keep
            // only lines whose live document has dain equal to ptonghop.
            if (ptonghop < 0)
            {
                // The GROUP BY lists bn.holot, bn.ten, dk.tuoi, dk.dvttuoi and dk.mathe so that
                // the name, age text and idbenhnhan built from them are legal in the select list.
                // idbenhnhan joins makh, ' - ' and the full name. Sorting by bn.ten first keeps
                // each patient's products together, ordered by khoql code and product name.
                strSql = " SElECT hd.mabn, hd.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                            " hd.makh||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                            " CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                                "       WHEN dk.dvttuoi = 2 THEN 'Tháng' " +
                                "       ELSE 'Ngày' END as dvtuoi , " +
                            " dk.mathe, " +
                            " hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                            " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                            " CASE WHEN hd.loaixn = '" + pLoaiToa + "' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                            " hd.giaban as dongia , " +
                            " CASE WHEN hd.loaixn = '" + pLoaiToa + "' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien " +
                            " FROM " + strTablePSTra + " hd " +
                            " LEFT JOIN " + strTableBenhNhan + " bn ON hd.mabn= bn.mabn " +
                            " LEFT JOIN " + strTablePSDangKy + " dk ON hd.makh= dk.maba and hd.mabn= dk.mabn " +
                            " LEFT JOIN " + strTableThuoc + " hh ON hd.mahh= hh.mahh " +
                            " LEFT JOIN " + strTableLoaiKhoaQL + " khoql ON hh.kho= khoql.kho " +
                            " LEFT JOIN " + strTableNhomSp + " nh ON hh.manhom= nh.manhom " +
                            " WHERE hd.noitru = 1 " +
                            "       AND hd.loaixn = '" + pLoaiToa + "' " +
                            "       AND hd.xoa = 0 " +
                            "       AND hd.thangkt = '" + EscapeSql(strThang) + "'" +
                            "      AND hd.namkt = '" + EscapeSql(strNam) + "'" +
                            "      AND hd.madv = '" + EscapeSql(strMaKhoa) + "'" +
                            " GROUP BY hd.mabn, hd.makh, bn.holot, bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, " +
                            "      hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                            "       hh.kho, hh.khoql, khoql.diengiai , " +
                            "       hd.giaban, hd.loaixn " +
                            " ORDER BY bn.ten, hh.khoql, hh.tenhh ";
            }
            else
            {
                // The document join uses the same four keys as in the product summary. The ct.dain
                // and ct.xoa tests drop any line without a live matching document, since those
                // columns are null for unmatched lines.
                strSql = " SElECT hd.mabn, hd.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                            " hd.makh||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +
                            " CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                                "       WHEN dk.dvttuoi = 2 THEN 'Tháng' " +
                                "       ELSE 'Ngày' END as dvtuoi , " +
                            " dk.mathe, " +
                            " hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                            " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                            " CASE WHEN hd.loaixn = '" + pLoaiToa + "' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                            " hd.giaban as dongia , " +
                            " CASE WHEN hd.loaixn = '" + pLoaiToa + "' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien " +
                            " FROM " + strTablePSTra + " hd " +
                            " LEFT JOIN " + strTableChungTu + " ct ON hd.mabn = ct.mabn and hd.makh = ct.makh and hd.sohd = ct.sohd and hd.ngayhd=ct.ngayhd " +
                            " LEFT JOIN " + strTableBenhNhan + " bn ON hd.mabn= bn.mabn " +
                            " LEFT JOIN " + strTablePSDangKy + " dk ON hd.makh= dk.maba and hd.mabn= dk.mabn " +
                            " LEFT JOIN " + strTableThuoc + " hh ON hd.mahh= hh.mahh " +
                            " LEFT JOIN " + strTableLoaiKhoaQL + " khoql ON hh.kho= khoql.kho " +
                            " LEFT JOIN " + strTableNhomSp + " nh ON hh.manhom= nh.manhom " +
                            " WHERE hd.noitru = 1 " +
                            "       AND hd.loaixn = '" + pLoaiToa + "' " +
                            "       AND hd.xoa = 0 " +
                            "       AND hd.thangkt = '" + EscapeSql(strThang) + "'" +
                            "      AND hd.namkt = '" + EscapeSql(strNam) + "'" +
                            "      AND hd.madv = '" + EscapeSql(strMaKhoa) + "'" +
                            "       AND ct.dain = " + ptonghop.ToString() +
                            "      AND ct.xoa = 0" +
                            " GROUP BY hd.mabn, hd.makh, bn.holot, bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, " +
                            "      hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                            "       hh.kho, hh.khoql, khoql.diengiai , " +
                            "       hd.giaban, hd.loaixn " +
                            " ORDER BY bn.ten, hh.khoql, hh.tenhh ";
            }
            // Returns one row per patient, product, price and loaixn group, ordered by patient
            // given name, khoql code and product name.
            DataTable dtData = GetTable(strSql);
            return dtData;
        }


        /// <summary>
        /// Date-limited patient-and-product summary. It matches the overload without dates, adds an
        /// inclusive line-day range from pTuNgay to pDenNgay compared as yyyyMMdd numbers, and adds
        /// an empty tmo column to each row.
        /// </summary>
        public DataTable GetBaoCaoBenhNhanTraBenhNhan(int pTuNgay, int pDenNgay, int ptonghop, string pLoaiToa)
        {
            string strSql;

            string strTablePSTra, strTableChungTu, strTablePSDangKy, strTableBNNoiTru;
            // Escaped before the SQL is built because the value appears inside three quoted
            // literals.
            pLoaiToa = EscapeSql(pLoaiToa);

            // CheckKetChuyen(strThangLV) false selects the _c_ tables, otherwise the _s_ tables;
            // all four names switch together.
            if (oCheckLogIn.CheckKetChuyen(strThangLV) == false)
            {
                strTablePSTra = oTableName.tbl_c_pshdxn;
                strTableChungTu = oTableName.tbl_c_chungtu;
                strTablePSDangKy = oTableName.tbl_c_psdangky;
                strTableBNNoiTru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                strTablePSTra = oTableName.tbl_s_pshdxn;
                strTableChungTu = oTableName.tbl_s_chungtu;
                strTablePSDangKy = oTableName.tbl_s_psdangky;
                strTableBNNoiTru = oTableName.tbl_s_bnnoitru;
            }

            // Catalogue tables stay fixed whichever set is chosen; they supply product, khoql,
            // group and patient-name columns.
            string strTableThuoc = oTableName.tbl_dmthuoc;
            string strTableKhoaQL = oTableName.tbl_dmkhoql;
            string strTableLoaiKhoaQL = oTableName.tbl_dmloaikhoql;
            string strTableNhomSp = oTableName.tbl_dmnhomsp;
            string strTableBenhNhan = oTableName.tbl_dmbenhnhan;

            // A negative ptonghop reads lines with the day range only. Any other value also
            // requires a live document whose dain equals ptonghop.
            if (ptonghop < 0)
            {
                // The day range applies to hd.ngayhd, the line's own day. A pTuNgay above pDenNgay
                // can match no row, and the DataTable then comes back empty.
                strSql = " SElECT hd.mabn, hd.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                            "hd.makh||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +

                            " CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                                "       WHEN dk.dvttuoi = 2 THEN 'Tháng' " +
                                "       ELSE 'Ngày' END as dvtuoi , " +
                            " dk.mathe, " +
                            " hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                            " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                            " CASE WHEN hd.loaixn = '" + pLoaiToa + "' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                            " hd.giaban as dongia , " +
                            " CASE WHEN hd.loaixn = '" + pLoaiToa + "' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, '' as tmo " +
                            " FROM " + strTablePSTra + " hd " +
                            " LEFT JOIN " + strTableBenhNhan + " bn ON hd.mabn = bn.mabn " +
                            " LEFT JOIN " + strTablePSDangKy + " dk ON hd.makh = dk.maba and hd.mabn= dk.mabn " +
                            " LEFT JOIN " + strTableThuoc + " hh ON hd.mahh = hh.mahh " +
                            " LEFT JOIN " + strTableLoaiKhoaQL + " khoql ON hh.kho = khoql.kho " +
                            " LEFT JOIN " + strTableNhomSp + " nh ON hh.manhom = nh.manhom " +
                            " WHERE hd.noitru = 1 " +
                            "       AND hd.loaixn = '" + pLoaiToa + "' " +
                            "       AND hd.xoa = 0 " +
                            "       AND hd.thangkt = '" + EscapeSql(strThang) + "'" +
                            "      AND hd.namkt = '" + EscapeSql(strNam) + "'" +
                            "      AND hd.madv = '" + EscapeSql(strMaKhoa) + "'" +
                            "       AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                            "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +

                            " GROUP BY hd.mabn, hd.makh, bn.holot, bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, " +
                            "      hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                            "       hh.kho, hh.khoql, khoql.diengiai , " +
                            "       hd.giaban, hd.loaixn " +
                            " ORDER BY bn.ten, hh.khoql, hh.tenhh ";
            }
            else
            {
                // Combines the document filter (ct.dain equals ptonghop, ct.xoa = 0) with the
                // line-day range. Grouping still splits rows by price, so one patient taking one
                // product at two prices yields two rows.
                strSql = " SElECT hd.mabn, hd.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, " +
                            "hd.makh||' - '|| bn.holot ||' '||bn.ten as idbenhnhan, " +

                            " CASE WHEN dk.dvttuoi = 1 THEN 'T' " +
                                "       WHEN dk.dvttuoi = 2 THEN 'Tháng' " +
                                "       ELSE 'Ngày' END as dvtuoi , " +
                            " dk.mathe, " +
                            " hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                            " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                            " CASE WHEN hd.loaixn = '" + pLoaiToa + "' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                            " hd.giaban as dongia , " +
                            " CASE WHEN hd.loaixn = '" + pLoaiToa + "' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, '' as tmo " +
                            " FROM " + strTablePSTra + " hd " +
                            " LEFT JOIN " + strTableChungTu + " ct ON hd.mabn = ct.mabn and hd.makh = ct.makh and hd.sohd = ct.sohd and hd.ngayhd=ct.ngayhd " +
                            " LEFT JOIN " + strTableBenhNhan + " bn ON hd.mabn = bn.mabn " +
                            " LEFT JOIN " + strTablePSDangKy + " dk ON hd.makh = dk.maba and hd.mabn= dk.mabn " +
                            " LEFT JOIN " + strTableThuoc + " hh ON hd.mahh = hh.mahh " +
                            " LEFT JOIN " + strTableLoaiKhoaQL + " khoql ON hh.kho = khoql.kho " +
                            " LEFT JOIN " + strTableNhomSp + " nh ON hh.manhom = nh.manhom " +
                            " WHERE hd.noitru = 1 " +
                            "       AND hd.loaixn = '" + pLoaiToa + "' " +
                            "       AND hd.xoa = 0 " +
                            "       AND hd.thangkt = '" + EscapeSql(strThang) + "'" +
                            "      AND hd.namkt = '" + EscapeSql(strNam) + "'" +
                            "      AND hd.madv = '" + EscapeSql(strMaKhoa) + "'" +
                            "       AND ct.dain = " + ptonghop.ToString() +
                            "      AND ct.xoa = 0" +
                            "       AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                            "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +

                            " GROUP BY hd.mabn, hd.makh, bn.holot, bn.ten, dk.tuoi, dk.dvttuoi, dk.mathe, " +
                            "      hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                            "       hh.kho, hh.khoql, khoql.diengiai , " +
                            "       hd.giaban, hd.loaixn " +
                            " ORDER BY bn.ten, hh.khoql, hh.tenhh ";

            }


            // Hands the SQL to GetTable and returns its rows, grouped per patient, product, price
            // and loaixn.
            DataTable dtData = GetTable(strSql);
            return dtData;
        }


        // ------ TỰ TRÚC 
        //Sử dụng thuốc  - Báo cáo tủ trực
        public DataTable GetBaoCaoTuTrucSanPham()
        {
            // Product summary for strTuTruc lines in the instance's month and year whose document
            // is a received 'xtt' document. Rows are further split by lot (solo) and expiry
            // (handung), besides product, price and loaixn.
            string strSql;
            string strTablePSTra, strTableChungTu;

            // Same set choice as the inpatient reports: false from CheckKetChuyen(strThangLV)
            // selects the _c_ tables, otherwise the _s_ tables.
            if (oCheckLogIn.CheckKetChuyen(strThangLV) == false)
            {
                strTablePSTra = oTableName.tbl_c_pshdxn;
                strTableChungTu = oTableName.tbl_c_chungtu;
            }
            else
            {
                strTablePSTra = oTableName.tbl_s_pshdxn;
                strTableChungTu = oTableName.tbl_s_chungtu;
            }

            // Product, khoql and group catalogues used to name and classify each summarised
            // product.
            string strTableThuoc = oTableName.tbl_dmthuoc;
            string strTableKhoaQL = oTableName.tbl_dmkhoql;
            string strTableLoaiKhoaQL = oTableName.tbl_dmloaikhoql;
            string strTableNhomSp = oTableName.tbl_dmnhomsp;

            // The subquery collects loaixn || sohd for every non-deleted 'xtt' document of
            // strTuTruc in the month and year with nhanct = 1. A line is kept only when its own
            // loaixn || sohd is in that set, so it matches by kind and number together. The CASE
            // sums only 'xtt' or 'xbt' groups and gives 0 for any other loaixn. Grouping on solo
            // and handung yields separate rows for each lot and expiry of a product.
            strSql = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hd.handung, hd.solo, hh.manhom, nh.tennhom, " +
                        " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                        " CASE WHEN hd.loaixn = 'xtt' or hd.loaixn = 'xbt' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                        " hd.giaban as dongia , " +
                        " CASE WHEN hd.loaixn = 'xtt' or hd.loaixn = 'xbt' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, '' as tmo " +
                        " FROM " + strTablePSTra + " hd " +
                        " LEFT JOIN " + strTableThuoc + " hh ON hd.mahh = hh.mahh " +
                        " LEFT JOIN " + strTableLoaiKhoaQL + " khoql ON hh.kho = khoql.kho " +
                        " LEFT JOIN " + strTableNhomSp + " nh ON hh.manhom = nh.manhom " +
                        " WHERE ((hd.loaixn || hd.sohd)  in " +
                        "          (select (ct.loaixn || ct.sohd) from " + strTableChungTu +
                        "            ct where ct.xoa = 0 " +
                        "                   and ct.loaixn = 'xtt' " +
                        "                   and ct.thangkt='" + EscapeSql(strThang) + "'" +
                        "                  and ct.namkt ='" + EscapeSql(strNam) + "'" +
                        "                  and ct.makh = '" + EscapeSql(strTuTruc) + "'" +
                        "                  and ct.nhanct = 1" +
                        "            )" +
                        "        )" +
                        "       AND hd.xoa = 0 " +
                        "       AND hd.thangkt = '" + EscapeSql(strThang) + "'" +
                        "      AND hd.namkt = '" + EscapeSql(strNam) + "'" +
                        "      AND hd.makh = '" + EscapeSql(strTuTruc) + "'" +
                        " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hd.handung, hd.solo, hh.manhom, nh.tennhom, " +
                        "       hh.kho, hh.khoql, khoql.diengiai , " +
                        "       hd.giaban, hd.loaixn " +
                        " ORDER BY hh.khoql, hh.tenhh ";
            // Returns the grouped rows ordered by khoql code and product name.
            DataTable dtData = GetTable(strSql);
            return dtData;
        }


        //Sử dụng thuốc  - Báo cáo tủ trực
        public DataTable GetBaoCaoTuTrucSanPham(int pTuNgay, int pDenNgay)
        {
            // Date-limited product summary for strTuTruc. Unlike the overload without dates, it
            // also requires hd.loaixn = 'xtt' and does not split rows by lot or expiry.
            string strSql;
            string strTablePSTra, strTableChungTu;

            // CheckKetChuyen(strThangLV) false selects the _c_ line and document tables, otherwise
            // the _s_ pair.
            if (oCheckLogIn.CheckKetChuyen(strThangLV) == false)
            {
                strTablePSTra = oTableName.tbl_c_pshdxn;
                strTableChungTu = oTableName.tbl_c_chungtu;
            }
            else
            {
                strTablePSTra = oTableName.tbl_s_pshdxn;
                strTableChungTu = oTableName.tbl_s_chungtu;
            }

            // Catalogue tables supply product names, khoql text and group names for the output.
            string strTableThuoc = oTableName.tbl_dmthuoc;
            string strTableKhoaQL = oTableName.tbl_dmkhoql;
            string strTableLoaiKhoaQL = oTableName.tbl_dmloaikhoql;
            string strTableNhomSp = oTableName.tbl_dmnhomsp;

            // The day range is applied twice: inside the subquery to the document day and outside
            // to the line day. Both must fall between pTuNgay and pDenNgay inclusive, as yyyyMMdd
            // numbers. The outer hd.loaixn = 'xtt' test means the 'xbt' arm of the CASE never
            // applies in this query.
            strSql = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                        " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                        " CASE WHEN hd.loaixn = 'xtt' or hd.loaixn ='xbt' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                        " hd.giaban as dongia , " +
                        " CASE WHEN hd.loaixn = 'xtt' or hd.loaixn ='xbt' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien, '' as tmo " +
                        " FROM " + strTablePSTra + " hd " +
                        " LEFT JOIN " + strTableThuoc + " hh ON hd.mahh = hh.mahh " +
                        " LEFT JOIN " + strTableLoaiKhoaQL + " khoql ON hh.kho = khoql.kho " +
                        " LEFT JOIN " + strTableNhomSp + " nh ON hh.manhom = nh.manhom " +
                        " WHERE ((hd.loaixn || hd.sohd)  in " +
                        "          (select (ct.loaixn || ct.sohd) from " + strTableChungTu +
                        "            ct where ct.xoa = 0 " +
                        "                   and ct.loaixn = 'xtt' " +
                        "                   and ct.thangkt='" + EscapeSql(strThang) + "'" +
                        "                  and ct.namkt ='" + EscapeSql(strNam) + "'" +
                        "                  and ct.makh='" + EscapeSql(strTuTruc) + "'" +
                        "                  and ct.nhanct = 1 " +
                        "                   and cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                        "                  and cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                        "              )" +
                        "        )" +
                        "       AND hd.xoa = 0 " +
                        "       AND hd.loaixn = 'xtt' " +
                        "       AND hd.thangkt = '" + EscapeSql(strThang) + "'" +
                        "      AND hd.namkt = '" + EscapeSql(strNam) + "'" +
                        "      AND hd.makh = '" + EscapeSql(strTuTruc) + "'" +
                        "       AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                        "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +

                        " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                        "       hh.kho, hh.khoql, khoql.diengiai , " +
                        "       hd.giaban, hd.loaixn " +
                        " ORDER BY hh.khoql, hh.tenhh ";
            // Runs the query and returns rows ordered by khoql code, then product name.
            DataTable dtData = GetTable(strSql);
            return dtData;
        }

        //Sử dụng thuốc  - Chứng tứ
        public DataTable GetBaoCaoTuTrucChungTu()
        {
            // Lists received 'xtt' documents of strTuTruc for the instance's month and year:
            // number, day, unit name, the ghichu text as lydo, and amount. Rows are sorted by day,
            // then document number.
            string strSql;
            string strTableChungTu;

            // Only the document table depends on CheckKetChuyen(strThangLV): _c_ when it returns
            // false, _s_ otherwise.
            if (oCheckLogIn.CheckKetChuyen(strThangLV) == false)
            {
                strTableChungTu = oTableName.tbl_c_chungtu;
            }
            else
            {
                strTableChungTu = oTableName.tbl_s_chungtu;
            }
            // The unit catalogue supplies tendv for the document's makh.
            string strTableDonVi = oTableName.tbl_dmdonvi;

            // The unit join also requires dv.loaidv = 3, so a makh matching a unit of another type
            // leaves tendv null instead of dropping the document. With nhanct = 1 the list covers
            // only received documents.
            strSql = " SElECT ps.sohd, ps.ngayhd, dv.tendv, ps.ghichu as lydo, ps.thanhtien " +
                        " FROM " + strTableChungTu + " ps " +
                        " LEFT JOIN " + strTableDonVi + " dv ON ps.makh = dv.madv and  dv.loaidv = 3 " +
                        " WHERE ps.loaixn = 'xtt' and ps.nhanct = 1 " +
                        "       AND ps.xoa = 0 " +
                        "       AND ps.thangkt = '" + EscapeSql(strThang) + "'" +
                        "      AND ps.namkt = '" + EscapeSql(strNam) + "'" +
                        "      AND ps.makh = '" + EscapeSql(strTuTruc) + "' " +
                        " ORDER BY ps.ngayhd, ps.sohd ";
            // GetTable runs the SQL and its DataTable is returned unchanged.
            DataTable dtData = GetTable(strSql);
            return dtData;
        }

    }
}
