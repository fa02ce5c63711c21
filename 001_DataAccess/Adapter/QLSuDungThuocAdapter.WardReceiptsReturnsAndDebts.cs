/*
 * Builds SQL for monthly reports on documents with loaixn 'xkp' and 'nkp' and on inpatient
 * balances of issued against returned stock, runs each query through GetTable and returns the
 * DataTable. Every method first chooses between the tbl_c_ and tbl_s_ table names from oTableName
 * according to oCheckLogIn.CheckKetChuyen(strThangLV). It then filters on the shared strThang and
 * strNam fields, so those must hold the reporting month and year before any call. An empty pMaDV
 * means every unit; any other value goes through EscapeSql and becomes a unit filter. The TongHop
 * listings read document headers from the chungtu tables, one row per document, while the detail
 * and balance methods sum line rows from the pshdxn tables.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using LibraryApp;

namespace DataAccess.Adapter
{
    public partial class QLSuDungThuocAdapter : PgFunctions
    {
        /// <summary>
        /// Returns one row per non-deleted (xoa = 0) 'xkp' document of the month, ordered by ngayhd
        /// then sohd. The staff name comes from the staff table and the unit name from the unit
        /// table. Both joins are LEFT, so a document keeps its row when its manvn or makh has no
        /// match. In that case PostgreSQL's || makes nguoinhan NULL, because concatenating with
        /// NULL yields NULL.
        /// </summary>
        public DataTable GetKhoaNhanTongHop(string pMaDV)
        {
            string strQuery, Pshdxn, DMDV, DMNV;
            string pWhere = "";
            // When CheckKetChuyen returns false, tbl_c_chungtu is read; otherwise tbl_s_chungtu is
            // read. The rest of the query is identical for both tables.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                Pshdxn = oTableName.tbl_c_chungtu;
            }
            else
            {
                Pshdxn = oTableName.tbl_s_chungtu;
            }
            DMDV = oTableName.tbl_dmdonvi;
            DMNV = oTableName.tbl_dmnhanvien;
            // Only the exact empty string skips the makh filter. A null pMaDV is not equal to "",
            // so it takes the filter branch, and a value made only of spaces filters on that text
            // as given.
            if(pMaDV != "")
                pWhere = " and ct.makh = '" + EscapeSql(pMaDV) + "'";
                else
                    pWhere = "";
            // thangkt and namkt are compared as quoted text, so strThang and strNam must be
            // written exactly as the columns store them. For example, a month with a leading zero
            // in the table needs the same leading zero in strThang.
            strQuery = " select sohd, ngayhd, ghichu, manvn, holot||' '||ten as nguoinhan, makh as madv, tendv, thanhtien " +
            " from " + Pshdxn + " as ct " +
            " left outer join " + DMNV + " as nv ON ct.manvn = nv.manv " +
            " left outer join " + DMDV + " as dv ON ct.makh = dv.madv " +
            " where loaixn = 'xkp'        and ct.xoa = 0        and thangkt = '" + strThang+ "'       and namkt = '" + strNam+ "'" +pWhere+"" +
            " order by ngayhd, sohd ";
            return GetTable(strQuery);
        }

        /// <summary>
        /// Sums soluong and thanhtien of the month's non-deleted 'xkp' line rows per item and per
        /// giaban. It adds tenhh, tenhc, dvt, the group name and the store description, and orders
        /// the result by khoql and then tenhh.
        /// </summary>
        public DataTable GetKhoaNhanChiTiet(string pMaDV)
        {
            string strQuery, Pshdxn, DMThuoc, DMKho, DMLoaiKho, DMNhomSP, SoPhieu;
            string whereConditon = "";
            // Selects tbl_c_pshdxn or tbl_s_pshdxn by the same CheckKetChuyen test used for the
            // header listings.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                Pshdxn = oTableName.tbl_c_pshdxn;
            }
            else
            {
                Pshdxn = oTableName.tbl_s_pshdxn;
            }
            DMThuoc = oTableName.tbl_dmthuoc;
            DMKho = oTableName.tbl_dmkhoql;
            DMLoaiKho = oTableName.tbl_dmloaikhoql;
            DMNhomSP = oTableName.tbl_dmnhomsp;

            if (pMaDV != "")
                whereConditon = " and hd.makh = '" + EscapeSql(pMaDV) + "'";
            else
                whereConditon = "";
            // Because hd.giaban is part of the GROUP BY, one item sold at two prices yields two
            // rows. For example, 3 units at 5000 and 2 units at 6000 stay as separate lines rather
            // than becoming 5 units. The subquery aliased k uses distinct on (mahh), which keeps
            // at most one row per item, so that LEFT JOIN cannot repeat a line row and inflate the
            // sums.
            strQuery =
            " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
            " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
            " sum(hd.soluong) as soluong, " +
            " hd.giaban as dongia , " +
            " sum(hd.thanhtien) as thanhtien " +
            " FROM " + Pshdxn + " hd " +
            " LEFT JOIN " + DMThuoc + " hh ON hd.mahh = hh.mahh " +
            " LEFT JOIN (select distinct on (mahh) mahh, bhyt from current.dmkho kh " +
            "               left join current.dmkhocp kcp on kcp.khocp = kh.makho " +
            "               where kcp.khoaduoc = 1 and kcp.loai = 1 " +
            "            ) k ON hh.mahh = k.mahh " +
            " LEFT JOIN " + DMLoaiKho + " khoql ON hh.kho = khoql.kho " +
            " LEFT JOIN " + DMNhomSP + " nh ON hh.manhom = nh.manhom " +
            " WHERE hd.loaixn = 'xkp' " +
            "       AND hd.xoa = 0 " +
            "       AND hd.thangkt = '" + strThang + "' " +
            "      AND hd.namkt = '" + strNam + "'" +whereConditon+ " " +
            " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
            "       hh.kho, hh.khoql, khoql.diengiai , " +
            "       hd.giaban, hd.loaixn " +
            " ORDER BY hh.khoql, hh.tenhh ";
            DataTable dt = GetTable(strQuery);
            return dt;
        }

        /// <summary>
        /// Lists 'nkp' document headers in the same way GetKhoaNhanTongHop lists 'xkp' ones. It has
        /// no staff join, so the result has no manvn or nguoinhan column.
        /// </summary>
        public DataTable GetKhoaTraTongHop(string pMaDV)
        {
            string strQuery, Pshdxn, DMDV;
            string pWhere = "";
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
                Pshdxn = oTableName.tbl_c_chungtu;
            else
                Pshdxn = oTableName.tbl_s_chungtu;
            DMDV = oTableName.tbl_dmdonvi;

            // The filter is on ct.makh, the same column that the LEFT JOIN uses to fetch tendv.
            if(pMaDV != "")
                pWhere = " and ct.makh = '" + EscapeSql(pMaDV) + "'";
                else
                    pWhere = "";
            strQuery =
            " select sohd, ngayhd, ghichu, makh as madv, tendv, thanhtien " +
            " from " + Pshdxn + " as ct " +
            " left outer join " + DMDV + " as dv ON ct.makh = dv.madv " +
            " where loaixn = 'nkp'        and ct.xoa = 0        and thangkt = '" + strThang + "'       and namkt = '" + strNam + "'" + pWhere + " " +
            " order by ngayhd, sohd ";
            return GetTable(strQuery);
        }

        /// <summary>
        /// Mirrors GetKhoaNhanChiTiet for 'nkp' line rows, with the same joins, the same grouping
        /// by item and giaban, and the same ordering. Both results therefore have the same set of
        /// columns.
        /// </summary>
        public DataTable GetKhoaTraChiTiet(string pMaDV)
        {
            string strQuery, Pshdxn, DMThuoc, DMKho, DMLoaiKho, DMNhomSP, SoPhieu;
            string whereConditon = "";
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                Pshdxn = oTableName.tbl_c_pshdxn;
            }
            else
            {
                Pshdxn = oTableName.tbl_s_pshdxn;
            }
            DMThuoc = oTableName.tbl_dmthuoc;
            DMKho = oTableName.tbl_dmkhoql;
            DMLoaiKho = oTableName.tbl_dmloaikhoql;
            DMNhomSP = oTableName.tbl_dmnhomsp;

            if (pMaDV != "")
                whereConditon = " and hd.makh = '" + EscapeSql(pMaDV) + "'";
            else
                whereConditon = "";
            strQuery =
            " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
            " hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
            " sum(hd.soluong) as soluong, " +
            " hd.giaban as dongia , " +
            " sum(hd.thanhtien) as thanhtien " +
            " FROM " + Pshdxn + " hd " +
            " LEFT JOIN " + DMThuoc + " hh ON hd.mahh = hh.mahh " +
            " LEFT JOIN (select distinct on (mahh) mahh, bhyt from current.dmkho kh " +
            "               left join current.dmkhocp kcp on kcp.khocp = kh.makho " +
            "               where kcp.khoaduoc = 1 and kcp.loai = 1 " +
            "            ) k ON hh.mahh = k.mahh " +
            " LEFT JOIN " + DMLoaiKho + " khoql ON hh.kho = khoql.kho " +
            " LEFT JOIN " + DMNhomSP + " nh ON hh.manhom = nh.manhom " +
            " WHERE hd.loaixn = 'nkp' " +
            "       AND hd.xoa = 0 " +
            "       AND hd.thangkt = '" + strThang + "' " +
            "      AND hd.namkt = '" + strNam + "'" + whereConditon + " " +
            " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
            "       hh.kho, hh.khoql, khoql.diengiai , " +
            "       hd.giaban, hd.loaixn " +
            " ORDER BY hh.khoql, hh.tenhh ";
            DataTable dt = GetTable(strQuery);
            return dt;
        }

        /// <summary>
        /// Returns, per item, unit price and accounting month, the issued quantity and amount
        /// ('xbb') and the returned quantity and amount ('nkt', 'ttt', 'tto') of inpatient rows
        /// (noitru = 1). It covers periods up to the current one, and soluong and thanhtien are
        /// issued minus returned. pRaVien is pasted straight after "nt.ravien ", so it must carry
        /// its own operator and value. pMaDT, when not empty, is pasted inside IN ( ), so it must
        /// already be a valid SQL list.
        /// </summary>
        public DataTable GetBaoCaoCongNoTongHop(string pMaDV, int pToaMo, int pTuTruc, string pRaVien, string pMaDT)
        {
            string strQuery;
            string hothong = "";
            string tutruc = "";
            string Pshdxn, CPhong, BN, DMThuoc, DMKho, DMLoaiKho, DMNhomSP, DMDV;
            string Thang = " ";
            string Thang2 = " ";
            string Thang3 = " ";
            string strMADT = "";
            if (pMaDT == "")
                strMADT = "";
            else
                strMADT = " AND ct.madt IN (" + pMaDT + ")";
            // Here CheckKetChuyen also decides which bnnoitru table is used as BN; BN is joined
            // only in the query built when pMaDV is empty.
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                Pshdxn = oTableName.tbl_c_pshdxn;
                CPhong = oTableName.tbl_c_chuyenphong;
                BN = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                Pshdxn = oTableName.tbl_s_pshdxn;
                CPhong = oTableName.tbl_s_chuyenphong;
                BN = oTableName.tbl_s_bnnoitru;
            }
            DMThuoc = oTableName.tbl_dmthuoc;
            DMKho = oTableName.tbl_dmkhoql;
            DMLoaiKho = oTableName.tbl_dmloaikhoql;
            DMNhomSP = oTableName.tbl_dmnhomsp;
            DMDV = oTableName.tbl_dmdonvi;

            // pToaMo sets three fragments: Thang filters kyhieu and toatutruc, hothong limits rows
            // to sohd values in current.chungtu with a given thanhtoan, and Thang3 bounds earlier
            // months. Value 1 adds no filter. Value 2 keeps non-'TMO' rows with toatutruc 0, value
            // 3 keeps 'TMO' rows with toatutruc 0, and value 4 keeps rows with a non-zero
            // toatutruc. Values 2 to 4 require an empty thanhtoan. Any other value drops the
            // kyhieu filter and requires thanhtoan '1'.
            if (pToaMo == 1)
            {
                Thang = " ";
                hothong = " ";
                Thang3 = " ";
            }
            else if (pToaMo == 2)
            {
                Thang = " AND COALESCE(kyhieu,'') != 'TMO' AND coalesce(toatutruc, 0) = 0 ";

                // namkt||thangkt joins year and month as text and casts the result to numeric. The
                // right side is strNam+strThang, built the same way in C#. Periods order correctly
                // only while every month is written with two digits. The <= comparison keeps
                // documents whose period is at or before the reporting one.
                hothong = " AND ct.sohd in ( select sohd from current.chungtu " +
                        " where coalesce(thanhtoan,'')= '' " +
                        " AND ((namkt||thangkt)::numeric) <= " +
                        " (("+strNam+strThang+")::numeric)) ";
                // Thang3 keeps ct1 rows from months before the reporting one. Only the query built
                // when pMaDV is empty uses it.
                Thang3 = " AND ((ct1.namkt||ct1.thangkt)::numeric) < ((" + strNam + strThang + ")::numeric) ";
            }
            else if (pToaMo == 3)
            {
                Thang = " AND COALESCE(kyhieu,'') = 'TMO' AND coalesce(toatutruc, 0) = 0 ";

                hothong = " AND ct.sohd in ( select sohd from current.chungtu " +
                        " where coalesce(thanhtoan,'')= '' " +
                        " AND ((namkt||thangkt)::numeric) <= " +
                        " (("+strNam+strThang+")::numeric)) ";
                Thang3 = " AND ((ct1.namkt||ct1.thangkt)::numeric) < ((" + strNam + strThang + ")::numeric) ";
            }
            else if (pToaMo == 4)
            {
                Thang = " AND coalesce(toatutruc, 0) != 0 ";
                hothong = " AND ct.sohd in ( select sohd from current.chungtu " +
                        " where coalesce(thanhtoan,'')= '' " +
                        " AND ((namkt||thangkt)::numeric) <= " +
                        " (("+strNam+strThang+")::numeric)) ";
                Thang3 = " AND ((ct1.namkt||ct1.thangkt)::numeric) < ((" + strNam + strThang + ")::numeric) ";
            }
            else
            {
                Thang = " ";
                hothong = " AND ct.sohd in ( select sohd from current.chungtu " +
                        " where coalesce(thanhtoan,'')= '1' " +
                        " AND ((namkt||thangkt)::numeric) <= " +
                        " (("+strNam+strThang+")::numeric)) ";
                Thang3 = " AND ((ct1.namkt||ct1.thangkt)::numeric) < ((" + strNam + strThang + ")::numeric) ";
            }

            // The "0" prefix turns an empty setting into 0 ("" becomes "0", which gives 0) and
            // leaves a numeric setting's value unchanged ("2" becomes "02", which gives 2).
            // Convert.ToInt16 throws on text that is not numeric.
            int TenHH = Convert.ToInt16("0" + ClsThamSo.GetThamSo("maubhyt.tenhh"));
            // getTenHH is called twice with the same code. Item1 is the SQL expression selected as
            // tenhh. Item2 is placed in the outer GROUP BY between "hh.dvt, " and "hh.manhom", so
            // it must be empty or end with a comma for the list to stay valid.
            string Mathh = getTenHH(TenHH).Item1.ToString();
            string includeTenHH = getTenHH(TenHH).Item2.ToString();
            // With a unit given, the patient set nt is the UNION of inpatients registered to that
            // unit (nt.madv) and patients moved to it (chuyenphong.madvc). The UNION removes
            // patients found in both lists. Both parts need namvien = 1, an admission period at or
            // before the reporting one, and either no discharge or a discharge in or after that
            // period. ravien is reported as 0 when the discharge period is later, so pRaVien
            // treats such patients as not discharged.
            if (pMaDV != "")
            {
                // The inner query groups by loaixn, so each CASE sees a single type and each row
                // carries either issued or returned figures. For example, 10 units issued for
                // 100000 and 2 returned for 20000 in one month give the inner rows (10, 100000, 0,
                // 0) and (0, 0, 2, 20000), which the outer sum turns into soluong 8 and thanhtien
                // 80000. Every month up to the current one is read in one pass. stt is the current
                // period on all rows, and thangkt holds each row's own month.
                strQuery =
                        " SElECT hd.mahh, " + Mathh + " as tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                        "         hh.kho, hh.khoql, khoql.diengiai as tenkhoql, hd.dongia, " +
                        "         sum(hd.slxuat) as slxuat , sum(hd.thanhtienx) as txuat, sum(hd.slnhap) as sltra, sum(hd.thanhtienn) as ttra, " +
                        "         sum(hd.slxuat) - sum(hd.slnhap) as soluong, sum(hd.thanhtienx) - sum(hd.thanhtienn) as thanhtien, hd.thangkt, hd.stt " +
                        " FROM (SELECT ct.mahh, ct.giaban as dongia, " +
                        "           CASE WHEN ct.loaixn = 'xbb' THEN sum(ct.soluong) ELSE 0.0 END as slxuat , " +
                        "           CASE WHEN ct.loaixn = 'xbb' THEN sum(ct.thanhtien) ELSE 0 END as thanhtienx, " +
                        "           CASE WHEN ct.loaixn = 'nkt' OR ct.loaixn = 'ttt' OR ct.loaixn = 'tto' THEN sum(ct.soluong) ELSE 0.0 END as slnhap, " +
                        "           CASE WHEN ct.loaixn = 'nkt' OR ct.loaixn = 'ttt' OR ct.loaixn = 'tto' THEN sum(ct.thanhtien) ELSE 0 END as thanhtienn, " +
                        "           (ct.thangkt || '/' || ct.namkt)::text as thangkt, ((" + strNam + strThang + ")::numeric) as stt " +
                        "        FROM " + Pshdxn + " ct, " +
                        "                       ( " +
                        "                     SELECT nt.mabn, nt.makb, nt.maba,nt.soluu, bn.holot, bn.ten, " +
                        "                     case when (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) > ((" + strNam + strThang + ")::numeric)) then 0 else nt.ravien end as ravien " +
                        "                     FROM current.bnnoitru nt " +
                        "                     LEFT JOIN current.dmbenhnhan bn on nt.mabn = bn.mabn " +
                        "                     LEFT JOIN current.psdangky dk on nt.makb = dk.makb and nt.mabn = dk.mabn " +
                        "                     LEFT JOIN current.dmnhanvien bs on nt.manv = bs.manv " +
                        "                     LEFT JOIN current.dmphong ph on nt.maphong = ph.maphong " +
                        "                     WHERE nt.namvien = 1 " +
                        "                     AND nt.madv = '" + EscapeSql(pMaDV) + "' " +
                        "                     AND ((nt.namkt||nt.thangkt)::numeric) <= ((" + strNam + strThang + ")::numeric) " +
                        "                     AND (nt.ravien = 0 OR (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) >= ((" + strNam + strThang + ")::numeric))) " +
                        "                     UNION " +
                        "                     SELECT DISTINCT ck.mabn, ck.makb, ck.maba,nt.soluu, bn.holot, bn.ten, " +
                        "                     case when (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) > ((" + strNam + strThang + ")::numeric)) then 0 else nt.ravien end as ravien " +
                        "                     FROM current.chuyenphong ck " +
                        "                     LEFT JOIN current.bnnoitru nt on ck.mabn = nt.mabn and ck.makb = nt.makb and ck.maba = nt.maba " +
                        "                     LEFT JOIN current.dmbenhnhan bn on nt.mabn = bn.mabn " +
                        "                     LEFT JOIN current.psdangky dk on ck.makb = dk.makb and ck.mabn = dk.mabn " +
                        "                     LEFT JOIN current.dmnhanvien bs on nt.manv = bs.manv " +
                        "                     LEFT JOIN current.dmphong ph on nt.maphong = ph.maphong " +
                        "                     WHERE ck.madvc ='" + EscapeSql(pMaDV) + "' " +
                        "                     AND nt.namvien = 1 " +
                        "                     AND ((nt.namkt||nt.thangkt)::numeric) <= ((" + strNam + strThang + ")::numeric) " +
                        "                     AND (nt.ravien = 0 OR (nt.ravien != 0 AND ((nt.namrv||nt.thangrv)::numeric) >= ((" + strNam + strThang + ")::numeric))))  " +
                        "                       as nt " +
                        "        WHERE ct.noitru = 1  " + strMADT + " " +
                        "          AND ct.mabn = nt.mabn AND ct.makh = nt.maba AND nt.ravien " + pRaVien + " " +
                        "          AND (ct.loaixn ='xbb' OR ct.loaixn ='nkt' OR ct.loaixn = 'ttt' OR ct.loaixn = 'tto') " +
                        "          AND (ct.namkt||ct.thangkt)::numeric <= (" + strNam + strThang + ")::numeric " +
                        "          AND ct.xoa = 0 " +
                        "          AND ct.madv = '" + EscapeSql(pMaDV) + "' " + Thang + hothong + "" +
                        "       GROUP BY ct.mahh, ct.loaixn, ct.giaban, ct.thangkt,ct.namkt " +
                        "       ) hd " +
                        " LEFT JOIN " + DMThuoc + " hh ON hd.mahh = hh.mahh " +
                        " LEFT JOIN " + DMLoaiKho + " khoql ON hh.kho = khoql.kho " +
                        " LEFT JOIN " + DMNhomSP + " nh ON hh.manhom = nh.manhom " +
                        " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, " + includeTenHH + " hh.manhom, nh.tennhom, " +
                        "           hh.kho, hh.khoql, khoql.diengiai, hd.dongia, hd.thangkt, hd.stt , hd.stt, hh.hamluong " +
                        " ORDER BY hd.stt,hh.khoql ";
            }
            else
            {
                // Without a unit, two halves are joined by UNION ALL. The first takes only the
                // current month's rows and labels them with strThang/strNam and the current stt.
                // The second takes earlier months, labelled with their own thangkt and stt, for
                // patients not discharged (ravien = 0) or discharged in the reporting month. UNION
                // ALL keeps equal rows from both halves, so their amounts are all added in the
                // outer sum.
                strQuery =
                " SElECT hd.mahh, " + Mathh + " as tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                        "         hh.kho, hh.khoql, khoql.diengiai as tenkhoql, hd.dongia, " +
                        "         sum(hd.slxuat) as slxuat , sum(hd.thanhtienx) as txuat, sum(hd.slnhap) as sltra, sum(hd.thanhtienn) as ttra, " +
                        "         sum(hd.slxuat) - sum(hd.slnhap) as soluong, sum(hd.thanhtienx) - sum(hd.thanhtienn) as thanhtien, hd.thangkt, hd.stt " +
                        " FROM (SELECT ct.mahh, ct.giaban as dongia, " +
                        "           CASE WHEN ct.loaixn = 'xbb' THEN sum(ct.soluong) ELSE 0.0 END as slxuat , " +
                        "           CASE WHEN ct.loaixn = 'xbb' THEN sum(ct.thanhtien) ELSE 0 END as thanhtienx, " +
                        "           CASE WHEN ct.loaixn = 'nkt' OR ct.loaixn = 'ttt' OR ct.loaixn = 'tto' THEN sum(ct.soluong) ELSE 0.0 END as slnhap, " +
                        "           CASE WHEN ct.loaixn = 'nkt' OR ct.loaixn = 'ttt' OR ct.loaixn = 'tto' THEN sum(ct.thanhtien) ELSE 0 END as thanhtienn, " +
                        "           '" + strThang + "/" + strNam + "' as thangkt, ((" + strNam + strThang + ")::numeric) as stt " +
                        "        FROM " + Pshdxn + " ct " +
                        "        LEFT OUTER JOIN " + BN + " nt ON ct.mabn = nt.mabn AND ct.makh = nt.maba " +
                        "        WHERE ct.noitru = 1 " + strMADT + " AND nt.ravien " + pRaVien + " " +
                        "           AND (ct.loaixn ='xbb' OR ct.loaixn ='nkt' OR ct.loaixn = 'ttt' OR ct.loaixn = 'tto') " +
                        "           AND ct.xoa = 0 " +
                        "           AND ct.thangkt = '" + strThang + "' " +
                        "          AND ct.namkt = '" + strNam + "'" + Thang + hothong + "" +
                        "       GROUP BY ct.mahh, ct.loaixn, ct.giaban " +
                        "        UNION ALL " +
                        "        SELECT ct1.mahh, ct1.giaban as dongia, " +
                        "           CASE WHEN ct1.loaixn = 'xbb' THEN sum(ct1.soluong) ELSE 0.0 END as slxuat , " +
                        "           CASE WHEN ct1.loaixn = 'xbb' THEN sum(ct1.thanhtien) ELSE 0 END as thanhtienx, " +
                        "           CASE WHEN ct1.loaixn = 'nkt' OR ct1.loaixn = 'ttt' OR ct1.loaixn = 'tto' THEN sum(ct1.soluong) ELSE 0.0 END as slnhap, " +
                        "           CASE WHEN ct1.loaixn = 'nkt' OR ct1.loaixn = 'ttt' OR ct1.loaixn = 'tto' THEN sum(ct1.thanhtien) ELSE 0 END as thanhtienn, " +
                        "           (ct1.thangkt || '/' || ct1.namkt) as thangkt, (ct1.namkt||ct1.thangkt)::numeric as stt " +
                        "       FROM " + Pshdxn + " ct1 " +
                        "        LEFT OUTER JOIN " + BN + " nt1 ON ct1.mabn = nt1.mabn AND ct1.makh = nt1.maba " +
                        "        WHERE ct1.noitru = 1 " + (pMaDT == "" ? "" : " AND ct1.madt IN (" + pMaDT + ")") + " AND nt1.ravien " + pRaVien + " " +
                        "           AND (ct1.loaixn ='xbb' OR ct1.loaixn ='nkt' OR ct1.loaixn = 'ttt' OR ct1.loaixn = 'tto' ) " +
                        "           AND ct1.xoa = 0 " + Thang + Thang3 + "" +
                        "          AND ((ct1.namkt||ct1.thangkt)::numeric) < ((" + strNam + strThang + ")::numeric) " +
                        "           AND (nt1.ravien = 0  OR (nt1.ravien != 0 and nt1.thangrv = '" + strThang + "' and nt1.namrv = '" + strNam + "')) " +
                        "       GROUP BY ct1.mahh, ct1.loaixn, ct1.giaban, ct1.thangkt, ct1.namkt " +
                        "       ) hd " +
                        " LEFT JOIN " + DMThuoc + " hh ON hd.mahh = hh.mahh " +
                        " LEFT JOIN " + DMLoaiKho + " khoql ON hh.kho = khoql.kho " +
                        " LEFT JOIN " + DMNhomSP + " nh ON hh.manhom = nh.manhom " +
                        " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, " + includeTenHH + " hh.manhom, nh.tennhom, " +
                        "           hh.kho, hh.khoql, khoql.diengiai, hd.dongia, hd.thangkt, hd.stt, hh.hamluong " +
                        " ORDER BY hd.stt ";
            }
            DataTable dt = GetTable(strQuery);
            return dt;
        }

        /// <summary>
        /// Computes the same issued-minus-returned balance as GetBaoCaoCongNoTongHop, but only
        /// 'nkt' counts as returned. The first half reads only the reporting month and the second
        /// reads all earlier months. Both halves keep patients who are not discharged or whose
        /// discharge period is later than the reporting one, so patients discharged in the
        /// reporting month are excluded.
        /// </summary>
        public DataTable GetBaoCaoCongNoDieuTri(string pMaDV, int pToaMo, int pTuTruc)
        {
            string strQuery;
            string hothong = "";
            string tutruc = "";
            string Pshdxn, CPhong, BN, DMThuoc, DMKho, DMLoaiKho, DMNhomSP, DMDV;
            if (!oCheckLogIn.CheckKetChuyen(strThangLV))
            {
                Pshdxn = oTableName.tbl_c_pshdxn;
                CPhong = oTableName.tbl_c_chuyenphong;
                BN = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                Pshdxn = oTableName.tbl_s_pshdxn;
                CPhong = oTableName.tbl_s_chuyenphong;
                BN = oTableName.tbl_s_bnnoitru;
            }
            DMThuoc = oTableName.tbl_dmthuoc;
            DMKho = oTableName.tbl_dmkhoql;
            DMLoaiKho = oTableName.tbl_dmloaikhoql;
            DMNhomSP = oTableName.tbl_dmnhomsp;
            DMDV = oTableName.tbl_dmdonvi;

            // pToaMo 1 keeps every kyhieu, and any other value drops 'TMO' rows, with NULL kyhieu
            // read as "". pTuTruc 1 keeps all rows, and any other value keeps only rows whose
            // toatutruc is 0 or NULL. Both fragments are appended to both halves of the query.
            if (pToaMo == 1)
                hothong = "";
            else
                hothong = " AND COALESCE(kyhieu,'') != 'TMO' ";

            if (pTuTruc == 1)
                tutruc = "";
            else
                tutruc = " AND coalesce(toatutruc, 0) = 0 ";

            // Both halves filter on madv. UNION removes duplicate rows, but rows from the two
            // halves cannot collide: the first half's stt is the reporting period, and the second
            // half's stt is always earlier.
            if (pMaDV != "")
            {
                strQuery =
                " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                "         hh.kho, hh.khoql, khoql.diengiai as tenkhoql, hd.dongia, " +
                "         sum(hd.slxuat) as slxuat , sum(hd.thanhtienx) as txuat, sum(hd.slnhap) as sltra, sum(hd.thanhtienn) as ttra, " +
                "         sum(hd.slxuat) - sum(hd.slnhap) as soluong, sum(hd.thanhtienx) - sum(hd.thanhtienn) as thanhtien, hd.thangkt, hd.stt " +
                " FROM (SELECT ct.mahh, ct.giaban as dongia, " +
                "           CASE WHEN ct.loaixn = 'xbb' THEN sum(ct.soluong) ELSE 0.0 END as slxuat , " +
                "           CASE WHEN ct.loaixn = 'xbb' THEN sum(ct.thanhtien) ELSE 0 END as thanhtienx, " +
                "           CASE WHEN ct.loaixn = 'nkt' THEN sum(ct.soluong) ELSE 0.0 END as slnhap, " +
                "           CASE WHEN ct.loaixn = 'nkt' THEN sum(ct.thanhtien) ELSE 0 END as thanhtienn, " +
                "           '" + strThang + "/" + strNam + "' as thangkt, ((" + strNam + strThang + ")::numeric) as stt " +
                "        FROM " + Pshdxn + " ct " +
                "        LEFT OUTER JOIN " + BN + " nt ON ct.mabn = nt.mabn AND ct.makh = nt.maba " +
                "        WHERE ct.noitru = 1 " +
                "           AND (ct.loaixn ='xbb' OR ct.loaixn ='nkt') " +
                "           AND ct.xoa = 0 " +
                "           AND ct.thangkt = '" + strThang + "' " +
                "          AND ct.namkt = '" + strNam + "' " +
                "          AND ct.madv = '" + EscapeSql(pMaDV) + "' " + hothong + tutruc + "" +
                "          AND (nt.ravien = 0  OR (nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) > (" + strNam + strThang + ")::numeric )) " +
                "       GROUP BY ct.mahh, ct.loaixn, ct.giaban " +
                "        UNION " +
                "        SELECT ct1.mahh, ct1.giaban as dongia, " +
                "           CASE WHEN ct1.loaixn = 'xbb' THEN sum(ct1.soluong) ELSE 0.0 END as slxuat , " +
                "           CASE WHEN ct1.loaixn = 'xbb' THEN sum(ct1.thanhtien) ELSE 0 END as thanhtienx, " +
                "           CASE WHEN ct1.loaixn = 'nkt' THEN sum(ct1.soluong) ELSE 0.0 END as slnhap, " +
                "           CASE WHEN ct1.loaixn = 'nkt' THEN sum(ct1.thanhtien) ELSE 0 END as thanhtienn, " +
                "           (ct1.thangkt || '/' || ct1.namkt) as thangkt, (ct1.namkt||ct1.thangkt)::numeric as stt " +
                "       FROM " + Pshdxn + " ct1 " +
                "        LEFT OUTER JOIN " + BN + " nt1 ON ct1.mabn = nt1.mabn AND ct1.makh = nt1.maba " +
                "        WHERE ct1.noitru = 1 " +
                "           AND (ct1.loaixn ='xbb' OR ct1.loaixn ='nkt') " +
                "           AND ct1.xoa = 0 " +
                "           AND ((ct1.namkt||ct1.thangkt)::numeric) < ((" + strNam + strThang + ")::numeric) " +
                "           AND ct1.madv = '" + EscapeSql(pMaDV) + "' " + hothong + tutruc + "" +
                "          AND (nt1.ravien = 0  OR (nt1.ravien != 0 and ((nt1.namrv||nt1.thangrv)::numeric) > (" + strNam + strThang + ")::numeric )) " +
                "       GROUP BY ct1.mahh, ct1.loaixn, ct1.giaban, ct1.thangkt, ct1.namkt " +
                "        ) hd " +
                " LEFT JOIN " + DMThuoc + " hh ON hd.mahh = hh.mahh " +
                " LEFT JOIN " + DMLoaiKho + " khoql ON hh.kho = khoql.kho " +
                " LEFT JOIN " + DMNhomSP + " nh ON hh.manhom = nh.manhom " +
                " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                "           hh.kho, hh.khoql, khoql.diengiai, hd.dongia, hd.thangkt, hd.stt " +
                " ORDER BY hd.stt ";
            }
            else
            {
                // Without a unit, madv is carried through the inner queries and the grouping, and
                // tendv is joined from the unit table. The result therefore has one balance row
                // per unit, item, price and month instead of one figure merged across units.
                strQuery =
                    " SElECT hd.madv, dv.tendv, hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                     "         hh.kho, hh.khoql, khoql.diengiai as tenkhoql, hd.dongia, " +
                     "         sum(hd.slxuat) as slxuat , sum(hd.thanhtienx) as txuat, sum(hd.slnhap) as sltra, sum(hd.thanhtienn) as ttra, " +
                     "         sum(hd.slxuat) - sum(hd.slnhap) as soluong, sum(hd.thanhtienx) - sum(hd.thanhtienn) as thanhtien, hd.thangkt, hd.stt " +
                     " FROM (SELECT ct.madv, ct.mahh, ct.giaban as dongia, " +
                     "           CASE WHEN ct.loaixn = 'xbb' THEN sum(ct.soluong) ELSE 0.0 END as slxuat , " +
                     "           CASE WHEN ct.loaixn = 'xbb' THEN sum(ct.thanhtien) ELSE 0 END as thanhtienx, " +
                     "           CASE WHEN ct.loaixn = 'nkt' THEN sum(ct.soluong) ELSE 0.0 END as slnhap, " +
                     "           CASE WHEN ct.loaixn = 'nkt' THEN sum(ct.thanhtien) ELSE 0 END as thanhtienn, " +
                     "           '" + strThang + "/" + strNam + "' as thangkt, ((" + strNam + strThang + ")::numeric) as stt " +
                     "        FROM " + Pshdxn + " ct " +
                     "        LEFT OUTER JOIN " + BN + " nt ON ct.mabn = nt.mabn AND ct.makh = nt.maba " +
                     "        WHERE ct.noitru = 1 " +
                     "           AND (ct.loaixn ='xbb' OR ct.loaixn ='nkt') " +
                     "           AND ct.xoa = 0 " +
                     "           AND ct.thangkt = '" + strThang + "' " +
                     "          AND ct.namkt = '" + strNam + "'" + hothong + tutruc + "" +
                     "          AND (nt.ravien = 0  OR (nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) > (" + strNam + strThang + ")::numeric )) " +
                     "       GROUP BY ct.madv,  ct.mahh, ct.loaixn, ct.giaban " +
                     "        UNION " +
                     "        SELECT ct1.madv, ct1.mahh, ct1.giaban as dongia, " +
                     "           CASE WHEN ct1.loaixn = 'xbb' THEN sum(ct1.soluong) ELSE 0.0 END as slxuat , " +
                     "           CASE WHEN ct1.loaixn = 'xbb' THEN sum(ct1.thanhtien) ELSE 0 END as thanhtienx, " +
                     "           CASE WHEN ct1.loaixn = 'nkt' THEN sum(ct1.soluong) ELSE 0.0 END as slnhap, " +
                     "           CASE WHEN ct1.loaixn = 'nkt' THEN sum(ct1.thanhtien) ELSE 0 END as thanhtienn, " +
                     "           (ct1.thangkt || '/' || ct1.namkt) as thangkt, (ct1.namkt||ct1.thangkt)::numeric as stt " +
                     "       FROM " + Pshdxn + " ct1 " +
                     "        LEFT OUTER JOIN " + BN + " nt1 ON ct1.mabn = nt1.mabn AND ct1.makh = nt1.maba " +
                     "        WHERE ct1.noitru = 1 " +
                     "           AND (ct1.loaixn ='xbb' OR ct1.loaixn ='nkt') " +
                     "           AND ct1.xoa = 0 " + hothong + tutruc + "" +
                     "          AND ((ct1.namkt||ct1.thangkt)::numeric) < ((" + strNam + strThang + ")::numeric) " +
                     "          AND (nt1.ravien = 0  OR (nt1.ravien != 0 and ((nt1.namrv||nt1.thangrv)::numeric) > (" + strNam + strThang + ")::numeric )) " +
                     "       GROUP BY ct1.madv, ct1.mahh, ct1.loaixn, ct1.giaban , ct1.thangkt, ct1.namkt " +
                     "       ) hd " +
                     " LEFT JOIN " + DMThuoc + " hh ON hd.mahh = hh.mahh " +
                     " LEFT JOIN " + DMLoaiKho + " khoql ON hh.kho = khoql.kho " +
                     " LEFT JOIN " + DMNhomSP + " nh ON hh.manhom = nh.manhom " +
                     " LEFT JOIN " + DMDV + " dv ON hd.madv = dv.madv " +
                     " GROUP BY hd.madv, dv.tendv, hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                     "           hh.kho, hh.khoql, khoql.diengiai, hd.dongia, hd.thangkt, hd.stt " +
                     " ORDER BY hd.stt ";
            }
            DataTable dt = GetTable(strQuery);
            return dt;
        }

    }
}
