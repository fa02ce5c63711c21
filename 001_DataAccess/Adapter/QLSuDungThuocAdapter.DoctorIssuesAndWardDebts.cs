/*
 * Builds PostgreSQL report queries over dispensing records and returns each result as a DataTable
 * through GetTable. Every method first uses oCheckLogIn.CheckKetChuyen on strThangLV to choose
 * between the c_ and s_ voucher tables. It then joins instance state (strThang, strNam, strMaKhoa,
 * iThanght) and filter fragments built from the parameters into one SQL string. GetBaoCaoXuatBacSi
 * lists 'xbb' totals per manv and item. GetCongNoKhoaTongHop and GetCongNoKhoa return one row per
 * department with _c, _nh, _rv and _rvc amounts and a derived _cl balance. Both department methods
 * can subtract the n columns from the x columns in memory afterwards.
 */
using System;
using System.Data;

namespace DataAccess.Adapter
{
    public partial class QLSuDungThuocAdapter : PgFunctions
    {
        /// <summary>
        /// The result comes from sTblChungTuXN rows joined to sTblChungTu on mabn, makh, sohd and
        /// ngayhd, then to the staff, item, kho and group catalogues. The WHERE clause tests
        /// ct.noitru and ct.xoa, so a record with no matching ct row has NULLs there and is
        /// dropped. The join to ct therefore acts as an inner join. Grouping also covers hd.giaban,
        /// so one item issued at two prices under one manv gives two rows. For example, 3 units at
        /// 10 and 2 units at 12 give rows of quantity 3 and 2, not one row of 5.
        /// </summary>
        public DataTable GetBaoCaoXuatBacSi(int pTuNgay, int pDenNgay, int ptonghop)
        {
            // Each name in this list is assigned in every path before the SQL reads it.
            string sSQL, sTblChungTuXN, sTblChungTu, DmTbl, sTblKhoQl, sTblLoaiKhoQl, sTblNhomSP, sTblNhanVien;

            // strPlus stays empty unless a positive start bound is given. It is appended as extra
            // AND conditions just before GROUP BY.
            string strPlus = "";

            // CheckKetChuyen decides whether the c_ or the s_ pair of voucher tables is read. Both
            // branches must set sTblChungTuXN and sTblChungTu, because the query uses them without
            // further checks.
            if (oCheckLogIn.CheckKetChuyen(this.strThangLV) == false)
            {
                sTblChungTuXN     = oTableName.tbl_c_pshdxn;
                sTblChungTu = oTableName.tbl_c_chungtu;
            }
            else
            {
                sTblChungTuXN     = oTableName.tbl_s_pshdxn;
                sTblChungTu = oTableName.tbl_s_chungtu;
            }

            // The catalogue tables do not depend on CheckKetChuyen; only the voucher tables
            // switch.
            DmTbl          = oTableName.tbl_dmthuoc;
            sTblKhoQl      = oTableName.tbl_dmkhoql;
            sTblLoaiKhoQl  = oTableName.tbl_dmloaikhoql;
            sTblNhomSP     = oTableName.tbl_dmnhomsp;
            sTblNhanVien   = oTableName.tbl_dmnhanvien;

            // The date range applies only when pTuNgay is positive. pDenNgay is then the inclusive
            // upper bound; otherwise it is ignored and no date condition is added.
            if (pTuNgay > 0)
            {
                // ngayhd is formatted as yyyyMMdd and cast to numeric. Both bounds must therefore
                // be eight-digit year-month-day numbers so they compare correctly against it.
                strPlus = "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                          "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString();
            }
            else
                strPlus = "";

            // A negative ptonghop requires hd and ct to both match strThang, strNam and strMaKhoa.
            // Zero or any positive value instead requires hd.dain to equal ptonghop, and applies
            // the period and department conditions to hd only.
            if (ptonghop < 0)
            {
                // Rows must be inpatient in both tables, not deleted, of loaixn 'xbb', with
                // toatutruc null or 0. Because loaixn is in the GROUP BY, each CASE sees a single
                // loaixn per group and sums that group. Output is ordered by nv.ten, then
                // hh.khoql, then hh.tenhh.
                sSQL = " SElECT ct.manv, nv.holot ||' '||nv.ten as hoten, " +
                       "          hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                       "          hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                       "          CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                       "          hd.giaban as dongia ," +
                       "          CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien " +
                       " FROM  " + sTblChungTuXN + " hd " +
                       " LEFT JOIN " + sTblChungTu + " ct ON hd.mabn = ct.mabn and hd.makh = ct.makh and hd.sohd = ct.sohd and hd.ngayhd=ct.ngayhd " +
                       " LEFT JOIN " + sTblNhanVien + " nv ON ct.manv = nv.manv " +
                       " LEFT JOIN " + DmTbl + " hh ON hd.mahh = hh.mahh " +
                       " LEFT JOIN " + sTblLoaiKhoQl + " khoql ON hh.kho = khoql.kho " +
                       " LEFT JOIN " + sTblNhomSP + " nh ON hh.manhom = nh.manhom " +
                       " WHERE hd.noitru = 1 and ct.noitru = 1 " +
                       "      AND hd.loaixn = 'xbb' " +
                       "      AND hd.xoa = 0 " +
                       " and ct.xoa = 0 " +
                       "     AND hd.thangkt = '" + this.strThang + "' " +
                       "     AND hd.namkt = '" + this.strNam + "' " +
                       "     AND ct.thangkt = '" + this.strThang + "' " +
                       "     AND ct.namkt = '" + this.strNam + "' " +
                       "     AND hd.madv = '" + this.strMaKhoa + "' " +
                       "      AND ct.madv = '" + this.strMaKhoa + "' " +
                       "      AND coalesce(hd.toatutruc, 0) = 0 " + strPlus +
                       " GROUP BY ct.manv, nv.holot, nv.ten, " +
                       "      hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                       "      hh.kho, hh.khoql, khoql.diengiai , " +
                       "      hd.giaban, hd.loaixn " +
                       " ORDER BY nv.ten, hh.khoql, hh.tenhh ";
            }
            else
            {
                // The select list, joins, grouping and ordering match the negative branch. Only
                // the WHERE differs: dain must equal ptonghop, and ct has no thangkt, namkt or
                // madv condition.
                sSQL = " SElECT ct.manv, nv.holot ||' '||nv.ten as hoten, " +
                       "          hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                       "          hh.kho, hh.khoql, khoql.diengiai as tenkhoql, " +
                       "          CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.soluong) ELSE 0.0 END as soluong, " +
                       "          hd.giaban as dongia ," +
                       "          CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien " +
                       " FROM  " + sTblChungTuXN + " hd " +
                       " LEFT JOIN " + sTblChungTu + " ct ON hd.mabn = ct.mabn and hd.makh = ct.makh and hd.sohd = ct.sohd and hd.ngayhd=ct.ngayhd " +
                       " LEFT JOIN " + sTblNhanVien + " nv ON ct.manv = nv.manv " +
                       " LEFT JOIN " + DmTbl + " hh ON hd.mahh = hh.mahh " +
                       " LEFT JOIN " + sTblLoaiKhoQl + " khoql ON hh.kho = khoql.kho " +
                       " LEFT JOIN " + sTblNhomSP + " nh ON hh.manhom = nh.manhom " +
                       " WHERE hd.noitru = 1 and ct.noitru = 1 " +
                       "      AND hd.loaixn = 'xbb' " +
                       "      AND hd.xoa = 0 " +
                       " and ct.xoa = 0 " +
                       "     AND hd.thangkt = '" + this.strThang + "' " +
                       "     AND hd.namkt = '" + this.strNam + "' " +
                       "     AND hd.madv = '" + this.strMaKhoa + "' " +
                       "      AND hd.dain = " + ptonghop.ToString() +
                       "      AND coalesce(hd.toatutruc, 0) = 0 " + strPlus +
                       " GROUP BY ct.manv, nv.holot, nv.ten, " +
                       "      hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                       "      hh.kho, hh.khoql, khoql.diengiai , " +
                       "      hd.giaban, hd.loaixn " +
                       " ORDER BY nv.ten, hh.khoql, hh.tenhh ";
            }


            // GetTable runs the assembled SQL. The table is returned with no further processing.
            DataTable tab = this.GetTable(sSQL);
            return tab;
        }

        // pMaDV : Ma khoa SD , default == "" : Tat ca
        public DataTable GetCongNoKhoaTongHop(string pMaDV, int pToaMo, int pNhapTra, int pTuTruc)
        {
            // Returns one row per department with x and n amounts for thuoc and vtth in the _c,
            // _nh, _rv and _rvc groups, plus _cl balances. Periods are compared by joining year
            // and month text, namkt||thangkt or namrv||thangrv, casting the result to numeric and
            // testing it against iThanght. iThanght must therefore hold the same year-then-month
            // number those columns produce. Unlike GetCongNoKhoa, inpatient records from any
            // period up to iThanght are kept, and 'xkp'/'nkp' records are added.
            string sSQL, sTblChungTuXN, DmTbl, sTblKhoQl, sTblLoaiKhoQl, sTblNhomSP, sTblDonVi, sTblChungTu, sTblBNNoiTru;
            string strMaKH = "";
            string strMaDV = "";
            string strMaDV_th = "";
            string strPlus_ToaMoSQL = "";
            string strPlus_TuTruc = "";
            // Single quotes in pMaDV are doubled so the code stays inside the SQL literal it is
            // placed in. A null pMaDV becomes an empty string here.
            string strMaDVSql = (pMaDV ?? "").Replace("'", "''");

            // Of the tables chosen here, the query reads only sTblChungTuXN and sTblBNNoiTru.
            if (oCheckLogIn.CheckKetChuyen(this.strThangLV) == false)
            {
                sTblChungTuXN = oTableName.tbl_c_pshdxn;
                sTblChungTu = oTableName.tbl_c_chuyenphong;
                sTblBNNoiTru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                sTblChungTuXN = oTableName.tbl_s_pshdxn;
                sTblChungTu = oTableName.tbl_s_chuyenphong;
                sTblBNNoiTru = oTableName.tbl_s_bnnoitru;
            }

            DmTbl = oTableName.tbl_dmthuoc;
            sTblKhoQl = oTableName.tbl_dmkhoql;
            sTblLoaiKhoQl = oTableName.tbl_dmloaikhoql;
            sTblNhomSP = oTableName.tbl_dmnhomsp;
            sTblDonVi = oTableName.tbl_dmdonvi;


            // The two union branches after the inpatient branch read 'xkp' and 'nkp' records of
            // any noitru value, for periods up to iThanght, and report hd.makh as the department.
            // strMaKH therefore filters on makh. Each such total goes into both the _nh and the
            // _rv column of the same kind, so it cancels in _cl. For example, an 'xkp' total of
            // 100 on a non-'03' item adds 100 to xthuoc_nh and 100 to xthuoc_rv, so xthuoc_cl
            // changes by +100 - 100 = 0. These branches ignore pToaMo and pTuTruc.
            if (pMaDV != "")
                strMaKH = " and hd.makh = '" + strMaDVSql + "'";
            else
                strMaKH = "";

            // strMaDV limits the inpatient branch by hd.madv, and strMaDV_th limits the outer
            // department list. With a code given, only that department's row is returned; with an
            // empty pMaDV, every qualifying department is listed.
            if (pMaDV != "")
            {
                strMaDV = " and hd.madv = '" + strMaDVSql + "'";
                strMaDV_th = " and dv.madv = '" + strMaDVSql + "'";
            }
            else
            {
                strMaDV = "";
                strMaDV_th = "";
            }

            // When pToaMo equals 1, all records are kept. Any other value keeps only records whose
            // kyhieu is null or empty.
            if (pToaMo == 1)
                strPlus_ToaMoSQL = "";
            else
                strPlus_ToaMoSQL = " AND coalesce(hd.kyhieu, '') = '' ";

            // When pTuTruc equals 1, all records are kept. Any other value keeps only records
            // whose toatutruc is null or 0. This fragment and the pToaMo fragment apply only to
            // the inpatient branch.
            if (pTuTruc == 1)
                strPlus_TuTruc = "";
            else
                strPlus_TuTruc = " AND coalesce(hd.toatutruc, 0) = 0 ";

            // The outer query starts from the department table and LEFT JOINs the union th on
            // madv. Every department with loaidv '1' and dieutri '1' appears even with no
            // activity, and its sums are 0 through coalesce. Each _cl column is _c + _nh - _rv -
            // _rvc. For example, xthuoc_c 500, xthuoc_nh 200, xthuoc_rv 150 and xthuoc_rvc 100
            // give xthuoc_cl 450. Items with hh.kho '03' feed the vtth columns and all other kho
            // values feed the thuoc columns. 'xbb' and 'xkp' feed the x columns; 'nkt' and 'nkp'
            // feed the n columns.
            sSQL = " SElECT dv.madv, dv.tendv ," +
                "         sum(coalesce(th.xthuoc_c,0))   as xthuoc_c ,   sum(coalesce(th.xvtth_c,0))   as xvtth_c," +
                "         sum(coalesce(th.nthuoc_c,0))   as nthuoc_c ,   sum(coalesce(th.nvtth_c,0))   as nvtth_c," +
                "         sum(coalesce(th.xthuoc_nh,0))  as xthuoc_nh ,  sum(coalesce(th.xvtth_nh,0))  as xvtth_nh," +
                "         sum(coalesce(th.nthuoc_nh,0))  as nthuoc_nh ,  sum(coalesce(th.nvtth_nh,0))  as nvtth_nh," +
                "         sum(coalesce(th.xthuoc_rv,0))  as xthuoc_rv ,  sum(coalesce(th.xvtth_rv,0))  as xvtth_rv," +
                "         sum(coalesce(th.nthuoc_rv,0))  as nthuoc_rv ,  sum(coalesce(th.nvtth_rv,0))  as nvtth_rv," +
                "         sum(coalesce(th.xthuoc_rvc,0)) as xthuoc_rvc , sum(coalesce(th.xvtth_rvc,0)) as xvtth_rvc," +
                "         sum(coalesce(th.nthuoc_rvc,0)) as nthuoc_rvc , sum(coalesce(th.nvtth_rvc,0)) as nvtth_rvc," +

                "         (sum(coalesce(th.xthuoc_c,0)) +  sum(coalesce(th.xthuoc_nh,0)) - sum(coalesce(th.xthuoc_rv,0)) - sum(coalesce(th.xthuoc_rvc,0)) ) as xthuoc_cl," +
                "         (sum(coalesce(th.xvtth_c,0))  +  sum(coalesce(th.xvtth_nh,0))  - sum(coalesce(th.xvtth_rv,0))  - sum(coalesce(th.xvtth_rvc,0)))   as xvtth_cl," +
                "         (sum(coalesce(th.nthuoc_c,0)) +  sum(coalesce(th.nthuoc_nh,0)) - sum(coalesce(th.nthuoc_rv,0)) - sum(coalesce(th.nthuoc_rvc,0)))  as nthuoc_cl," +
                "         (sum(coalesce(th.nvtth_c,0))  +  sum(coalesce(th.nvtth_nh,0))  - sum(coalesce(th.nvtth_rv,0))  - sum(coalesce(th.nvtth_rvc,0)))   as nvtth_cl" +

                "  FROM " + oTableName.tbl_dmdonvi + " as dv " +

                "  LEFT JOIN " +

                "           (select hd.madv, " +

                        //Tồn cũ
                        "                   case when (hh.kho =  '03' and hd.loaixn = 'xbb') and (((hd.namkt||hd.thangkt)::numeric) <  " + this.iThanght.ToString() + " ) and (nt.ravien = 0  OR (nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) >=  " + this.iThanght.ToString() + " )) then sum(hd.thanhtien) else 0 end as xvtth_c, " +
                        "                   case when hh.kho != '03' and hd.loaixn = 'xbb' and (((hd.namkt||hd.thangkt)::numeric) <  " + this.iThanght.ToString() + ") and (nt.ravien = 0  OR (nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) >=  " + this.iThanght.ToString() + " )) then sum(hd.thanhtien) else 0 end as xthuoc_c, " +
                        "                   case when hh.kho =  '03' and hd.loaixn = 'nkt' and (((hd.namkt||hd.thangkt)::numeric) <  " + this.iThanght.ToString() + ") and (nt.ravien = 0  OR (nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) >=  " + this.iThanght.ToString() + " )) then sum(hd.thanhtien) else 0 end as nvtth_c, " +
                        "                   case when hh.kho != '03' and hd.loaixn = 'nkt' and (((hd.namkt||hd.thangkt)::numeric) <  " + this.iThanght.ToString() + ") and (nt.ravien = 0  OR (nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) >=  " + this.iThanght.ToString() + " )) then sum(hd.thanhtien) else 0 end as nthuoc_c, " +

                        //Phat sinh moi
                        "                   case when hh.kho =  '03' and hd.loaixn = 'xbb' and hd.thangkt = '" + this.strThang + "' and hd.namkt = '" + this.strNam + "' then sum(hd.thanhtien) else 0 end as xvtth_nh, " +
                        "                   case when hh.kho != '03' and hd.loaixn = 'xbb' and hd.thangkt = '" + this.strThang + "' and hd.namkt = '" + this.strNam + "' then sum(hd.thanhtien) else 0 end as xthuoc_nh, " +
                        "                   case when hh.kho =  '03' and hd.loaixn = 'nkt' and hd.thangkt = '" + this.strThang + "' and hd.namkt = '" + this.strNam + "' then sum(hd.thanhtien) else 0 end as nvtth_nh, " +
                        "                   case when hh.kho != '03' and hd.loaixn = 'nkt' and hd.thangkt = '" + this.strThang + "' and hd.namkt = '" + this.strNam + "' then sum(hd.thanhtien) else 0 end as nthuoc_nh, " +

                        //Ra vien
                        "                   case when hh.kho =  '03' and hd.loaixn = 'xbb' and hd.thangkt = '" + this.strThang + "' and hd.namkt = '" + this.strNam + "' and nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) = " + this.iThanght.ToString() + " then sum(hd.thanhtien) else 0 end as xvtth_rv, " +
                        "                   case when hh.kho != '03' and hd.loaixn = 'xbb' and hd.thangkt = '" + this.strThang + "' and hd.namkt = '" + this.strNam + "' and nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) = " + this.iThanght.ToString() + " then sum(hd.thanhtien) else 0 end as xthuoc_rv, " +
                        "                   case when hh.kho =  '03' and hd.loaixn = 'nkt' and hd.thangkt = '" + this.strThang + "' and hd.namkt = '" + this.strNam + "' and nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) = " + this.iThanght.ToString() + " then sum(hd.thanhtien) else 0 end as nvtth_rv, " +
                        "                   case when hh.kho != '03' and hd.loaixn = 'nkt' and hd.thangkt = '" + this.strThang + "' and hd.namkt = '" + this.strNam + "' and nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) = " + this.iThanght.ToString() + " then sum(hd.thanhtien) else 0 end as nthuoc_rv, " +

                        //RV cu
                        "                   case when hh.kho =  '03' and hd.loaixn = 'xbb' and ((hd.namkt||hd.thangkt)::numeric) <  " + this.iThanght.ToString() + " and nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) =  " + this.iThanght.ToString() + " then sum(hd.thanhtien) else 0 end as xvtth_rvc, " +
                        "                   case when hh.kho != '03' and hd.loaixn = 'xbb' and ((hd.namkt||hd.thangkt)::numeric) <  " + this.iThanght.ToString() + " and nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) =  " + this.iThanght.ToString() + " then sum(hd.thanhtien) else 0 end as xthuoc_rvc, " +
                        "                   case when hh.kho =  '03' and hd.loaixn = 'nkt' and ((hd.namkt||hd.thangkt)::numeric) <  " + this.iThanght.ToString() + " and nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) =  " + this.iThanght.ToString() + " then sum(hd.thanhtien) else 0 end as nvtth_rvc, " +
                        "                   case when hh.kho != '03' and hd.loaixn = 'nkt' and ((hd.namkt||hd.thangkt)::numeric) <  " + this.iThanght.ToString() + " and nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) =  " + this.iThanght.ToString() + " then sum(hd.thanhtien) else 0 end as nthuoc_rvc " +

                        "             from " + sTblChungTuXN + " as hd " +
                        "             left outer join " + sTblBNNoiTru + " nt ON hd.mabn = nt.mabn AND hd.makh = nt.maba and nt.namvien = 1" +
                        "            left outer join " + DmTbl + " as hh on hd.mahh = hh.mahh " +
                        "             where  (hd.loaixn ='xbb' or hd.loaixn = 'nkt') " +
                        "                    and hd.noitru = 1 " +
                        "                    and hd.xoa = 0 " + strMaDV + strPlus_ToaMoSQL + strPlus_TuTruc +
                        "                   and nt.namvien = 1 " +
                        "                    AND ((nt.ravien = 0  OR (nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) = " + this.iThanght.ToString() + " )) OR ((hd.namkt||hd.thangkt)::numeric <= " + this.iThanght.ToString() + "))" +
                        "             group by hd.madv, hh.kho, hd.loaixn, hd.namkt, hd.thangkt, nt.ravien, nt.namrv, nt.thangrv " +

                        " union ALL select hd.makh as madv, 0 as xvtth_c, 0 as xthuoc_c, 0 as nvtth_c, 0 as nthuoc_c, " +
                        "    case when hh.kho =  '03' and hd.loaixn = 'xkp' then sum(hd.thanhtien) else 0 end as xvtth_nh, " +
                        "    case when hh.kho != '03' and hd.loaixn = 'xkp' then sum(hd.thanhtien) else 0 end as xthuoc_nh, " +
                        "    case when hh.kho =  '03' and hd.loaixn = 'nkp' then sum(hd.thanhtien) else 0 end as nvtth_nh, " +
                        "    case when hh.kho != '03' and hd.loaixn = 'nkp' then sum(hd.thanhtien) else 0 end as nthuoc_nh, " +
                        "    0 as xvtth_rv, 0 as xthuoc_rv, 0 as nvtth_rv, 0 as nthuoc_rv, " +
	                    "     0 as xvtth_rvc, 0 as xthuoc_rvc, 0 as nvtth_rvc, 0 as nthuoc_rvc " +

                        " from  " + sTblChungTuXN + " as hd " +
                        " left outer join  " + DmTbl + "  as hh on hd.mahh = hh.mahh " +
                        " where " +
                        "       (hd.loaixn ='xkp' or hd.loaixn = 'nkp') " +
                        "       and hd.xoa = 0 " + strMaKH +
                        "      and (hd.namkt||hd.thangkt)::numeric <= " + this.iThanght.ToString() +
                        " group by hd.makh, hh.kho, hd.loaixn " +

                        " union ALL select hd.makh as madv, 0 as xvtth_c, 0 as xthuoc_c, 0 as nvtth_c, 0 as nthuoc_c, " +
                        "    0 as xvtth_nh, 0 as xthuoc_nh, 0 as nvtth_nh, 0 as nthuoc_nh, " +
                        "    case when hh.kho =  '03' and hd.loaixn = 'xkp' then sum(hd.thanhtien) else 0 end as xvtth_rv, " +
                        "    case when hh.kho != '03' and hd.loaixn = 'xkp' then sum(hd.thanhtien) else 0 end as xthuoc_rv, " +
                        "    case when hh.kho =  '03' and hd.loaixn = 'nkp' then sum(hd.thanhtien) else 0 end as nvtth_rv, " +
                        "    case when hh.kho != '03' and hd.loaixn = 'nkp' then sum(hd.thanhtien) else 0 end as nthuoc_rv, " +
                        "     0 as xvtth_rvc, 0 as xthuoc_rvc, 0 as nvtth_rvc, 0 as nthuoc_rvc" +

                        " from  " + sTblChungTuXN + " as hd " +
                        " left outer join  " + DmTbl + "  as hh on hd.mahh = hh.mahh " +
                        " where " +
                        "       (hd.loaixn ='xkp' or hd.loaixn = 'nkp') " +
                        "       and hd.xoa = 0 " + strMaKH +
                        "      and (hd.namkt||hd.thangkt)::numeric <= " + this.iThanght.ToString() +
                        " group by hd.makh, hh.kho, hd.loaixn " +

                        " ) th ON dv.madv = th.madv " +
                        " where dv.loaidv = '1' and dv.dieutri = '1' " + strMaDV_th +
                        " GROUP BY dv.madv, dv.tendv";

            // In the inpatient branch, each CASE wraps sum(hd.thanhtien), and the GROUP BY covers
            // every column its condition reads: madv, kho, loaixn, namkt, thangkt, ravien, namrv
            // and thangrv. A group's whole total therefore lands in one column or in none. The
            // join to sTblBNNoiTru requires namvien = 1, and the WHERE repeats that test, so
            // records with no such patient row are dropped. A record is kept when the patient has
            // ravien 0, was discharged in period iThanght, or the record's own period is not after
            // iThanght.
            DataTable tab = this.GetTable(sSQL);

            if (pNhapTra == 1)
            {
                // trừ nhap tra
                foreach (DataRow row in tab.Rows)
                {
                    // This is the same subtraction for each of the _c, _nh, _rv and _rvc pairs,
                    // for thuoc and vtth.
                    row["xthuoc_c"] = Convert.ToDouble(row["xthuoc_c"]) - Convert.ToDouble(row["nthuoc_c"]);
                    row["xvtth_c"] = Convert.ToDouble(row["xvtth_c"]) - Convert.ToDouble(row["nvtth_c"]);
                    row["xthuoc_nh"] = Convert.ToDouble(row["xthuoc_nh"]) - Convert.ToDouble(row["nthuoc_nh"]);
                    row["xvtth_nh"] = Convert.ToDouble(row["xvtth_nh"]) - Convert.ToDouble(row["nvtth_nh"]);
                    row["xthuoc_rv"] = Convert.ToDouble(row["xthuoc_rv"]) - Convert.ToDouble(row["nthuoc_rv"]);
                    row["xvtth_rv"] = Convert.ToDouble(row["xvtth_rv"]) - Convert.ToDouble(row["nvtth_rv"]);
                    row["xthuoc_rvc"] = Convert.ToDouble(row["xthuoc_rvc"]) - Convert.ToDouble(row["nthuoc_rvc"]);
                    row["xvtth_rvc"] = Convert.ToDouble(row["xvtth_rvc"]) - Convert.ToDouble(row["nvtth_rvc"]);

                    // The _cl columns are adjusted by subtracting the n _cl values rather than
                    // being recomputed. Since each _cl is _c + _nh - _rv - _rvc, this gives the
                    // same result as rebuilding _cl from the adjusted x columns.
                    row["xthuoc_cl"] = Convert.ToDouble(row["xthuoc_cl"]) - Convert.ToDouble(row["nthuoc_cl"]);
                    row["xvtth_cl"] = Convert.ToDouble(row["xvtth_cl"]) - Convert.ToDouble(row["nvtth_cl"]);
                }
            }

            // When pNhapTra is not 1, the values are exactly as the database computed them.
            return tab;
        }

        // pMaDV : Ma khoa SD , default == "" : Tat ca
        public DataTable GetCongNoKhoa(string pMaDV, int pToaMo, int pNhapTra, int pTuTruc)
        {
            // Returns the same department rows and columns as GetCongNoKhoaTongHop, but built only
            // from the inpatient 'xbb'/'nkt' branch. There is no 'xkp'/'nkp' union, so pMaDV
            // filters hd.madv and the department list, and no makh condition exists. A record is
            // kept when the patient has ravien 0, was discharged in period iThanght, or the record
            // itself falls in strThang and strNam. Records from other periods up to iThanght are
            // not kept on that ground alone.
            string sSQL;
            string strMaDV = "";
            string strMaDV_th = "";
            string strPlus_ToaMoSQL = "";
            string strPlus_TuTruc = "";
            // Apostrophes are doubled so the code stays inside its SQL literal, and null becomes
            // an empty string.
            string strMaDVSql = (pMaDV ?? "").Replace("'", "''");

            string sTblChungTuXN, DmTbl, sTblKhoQl, sTblLoaiKhoQl, sTblNhomSP, sTblDonVi, sTblChungTu, sTblBNNoiTru;
            // The c_ or s_ voucher and inpatient tables are chosen from CheckKetChuyen on
            // strThangLV. The query reads sTblChungTuXN and sTblBNNoiTru.
            if (oCheckLogIn.CheckKetChuyen(this.strThangLV) == false)
            {
                sTblChungTuXN = oTableName.tbl_c_pshdxn;
                sTblChungTu = oTableName.tbl_c_chuyenphong;
                sTblBNNoiTru = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                sTblChungTuXN = oTableName.tbl_s_pshdxn;
                sTblChungTu = oTableName.tbl_s_chuyenphong;
                sTblBNNoiTru = oTableName.tbl_s_bnnoitru;
            }

            DmTbl = oTableName.tbl_dmthuoc;
            sTblKhoQl = oTableName.tbl_dmkhoql;
            sTblLoaiKhoQl = oTableName.tbl_dmloaikhoql;
            sTblNhomSP = oTableName.tbl_dmnhomsp;
            sTblDonVi = oTableName.tbl_dmdonvi;

            // A non-empty pMaDV restricts both the inpatient records and the outer department list
            // to that code. An empty pMaDV lists every department with loaidv '1' and dieutri '1'.
            if (pMaDV != "")
            {
                strMaDV = " and hd.madv = '" + strMaDVSql + "'";
                strMaDV_th = " and dv.madv = '" + strMaDVSql + "'";
            }
            else
            {
                strMaDV = "";
                strMaDV_th = "";
            }

            // When pToaMo equals 1, all records are kept; any other value keeps only records whose
            // kyhieu is null or empty.
            if (pToaMo == 1)
                strPlus_ToaMoSQL = "";
            else
                strPlus_ToaMoSQL = " AND coalesce(hd.kyhieu, '') = '' ";

            // When pTuTruc equals 1, all records are kept; any other value keeps only records
            // whose toatutruc is null or 0.
            if (pTuTruc == 1)
                strPlus_TuTruc = "";
            else
                strPlus_TuTruc = " AND coalesce(hd.toatutruc, 0) = 0 ";

            // Each CASE sums hd.thanhtien per group, and the GROUP BY includes every column the
            // conditions test, so a group's total falls into one column or none. The outer LEFT
            // JOIN from the department table yields a row per qualifying department, with 0 where
            // there is no activity. The _cl columns are _c + _nh - _rv - _rvc, computed in SQL.
            sSQL = " SElECT dv.madv, dv.tendv ," +
                   "         sum(coalesce(th.xthuoc_c,0))   as xthuoc_c ,   sum(coalesce(th.xvtth_c,0))   as xvtth_c," +
                   "         sum(coalesce(th.nthuoc_c,0))   as nthuoc_c ,   sum(coalesce(th.nvtth_c,0))   as nvtth_c," +
                   "         sum(coalesce(th.xthuoc_nh,0))  as xthuoc_nh ,  sum(coalesce(th.xvtth_nh,0))  as xvtth_nh," +
                   "         sum(coalesce(th.nthuoc_nh,0))  as nthuoc_nh ,  sum(coalesce(th.nvtth_nh,0))  as nvtth_nh," +
                   "         sum(coalesce(th.xthuoc_rv,0))  as xthuoc_rv ,  sum(coalesce(th.xvtth_rv,0))  as xvtth_rv," +
                   "         sum(coalesce(th.nthuoc_rv,0))  as nthuoc_rv ,  sum(coalesce(th.nvtth_rv,0))  as nvtth_rv," +
                   "         sum(coalesce(th.xthuoc_rvc,0)) as xthuoc_rvc , sum(coalesce(th.xvtth_rvc,0)) as xvtth_rvc," +
                   "         sum(coalesce(th.nthuoc_rvc,0)) as nthuoc_rvc , sum(coalesce(th.nvtth_rvc,0)) as nvtth_rvc," +

                   "         (sum(coalesce(th.xthuoc_c,0)) +  sum(coalesce(th.xthuoc_nh,0)) - sum(coalesce(th.xthuoc_rv,0)) - sum(coalesce(th.xthuoc_rvc,0)) ) as xthuoc_cl," +
                   "         (sum(coalesce(th.xvtth_c,0))  +  sum(coalesce(th.xvtth_nh,0))  - sum(coalesce(th.xvtth_rv,0))  - sum(coalesce(th.xvtth_rvc,0)))   as xvtth_cl," +
                   "         (sum(coalesce(th.nthuoc_c,0)) +  sum(coalesce(th.nthuoc_nh,0)) - sum(coalesce(th.nthuoc_rv,0)) - sum(coalesce(th.nthuoc_rvc,0)))  as nthuoc_cl," +
                   "         (sum(coalesce(th.nvtth_c,0))  +  sum(coalesce(th.nvtth_nh,0))  - sum(coalesce(th.nvtth_rv,0))  - sum(coalesce(th.nvtth_rvc,0)))   as nvtth_cl" +

                   "  FROM " + oTableName.tbl_dmdonvi + " as dv " +

                   "  LEFT JOIN " +

                   "           (select hd.madv, " +

                        //Tồn cũ
                   "                   case when (hh.kho =  '03' and hd.loaixn = 'xbb') and (((hd.namkt||hd.thangkt)::numeric) <  " + this.iThanght.ToString() + " ) and (nt.ravien = 0  OR (nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) >=  " + this.iThanght.ToString() + " )) then sum(hd.thanhtien) else 0 end as xvtth_c, " +
                   "                   case when hh.kho != '03' and hd.loaixn = 'xbb' and (((hd.namkt||hd.thangkt)::numeric) <  " + this.iThanght.ToString() + ") and (nt.ravien = 0  OR (nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) >=  " + this.iThanght.ToString() + " )) then sum(hd.thanhtien) else 0 end as xthuoc_c, " +
                   "                   case when hh.kho =  '03' and hd.loaixn = 'nkt' and (((hd.namkt||hd.thangkt)::numeric) <  " + this.iThanght.ToString() + ") and (nt.ravien = 0  OR (nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) >=  " + this.iThanght.ToString() + " )) then sum(hd.thanhtien) else 0 end as nvtth_c, " +
                   "                   case when hh.kho != '03' and hd.loaixn = 'nkt' and (((hd.namkt||hd.thangkt)::numeric) <  " + this.iThanght.ToString() + ") and (nt.ravien = 0  OR (nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) >=  " + this.iThanght.ToString() + " )) then sum(hd.thanhtien) else 0 end as nthuoc_c, " +

                        //Phat sinh moi
                   "                   case when hh.kho =  '03' and hd.loaixn = 'xbb' and hd.thangkt = '" + this.strThang + "' and hd.namkt = '" + this.strNam + "' then sum(hd.thanhtien) else 0 end as xvtth_nh, " +
                   "                   case when hh.kho != '03' and hd.loaixn = 'xbb' and hd.thangkt = '" + this.strThang + "' and hd.namkt = '" + this.strNam + "' then sum(hd.thanhtien) else 0 end as xthuoc_nh, " +
                   "                   case when hh.kho =  '03' and hd.loaixn = 'nkt' and hd.thangkt = '" + this.strThang + "' and hd.namkt = '" + this.strNam + "' then sum(hd.thanhtien) else 0 end as nvtth_nh, " +
                   "                   case when hh.kho != '03' and hd.loaixn = 'nkt' and hd.thangkt = '" + this.strThang + "' and hd.namkt = '" + this.strNam + "' then sum(hd.thanhtien) else 0 end as nthuoc_nh, " +

                        //Ra vien
                   "                   case when hh.kho =  '03' and hd.loaixn = 'xbb' and hd.thangkt = '" + this.strThang + "' and hd.namkt = '" + this.strNam + "' and nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) = " + this.iThanght.ToString() + " then sum(hd.thanhtien) else 0 end as xvtth_rv, " +
                   "                   case when hh.kho != '03' and hd.loaixn = 'xbb' and hd.thangkt = '" + this.strThang + "' and hd.namkt = '" + this.strNam + "' and nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) = " + this.iThanght.ToString() + " then sum(hd.thanhtien) else 0 end as xthuoc_rv, " +
                   "                   case when hh.kho =  '03' and hd.loaixn = 'nkt' and hd.thangkt = '" + this.strThang + "' and hd.namkt = '" + this.strNam + "' and nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) = " + this.iThanght.ToString() + " then sum(hd.thanhtien) else 0 end as nvtth_rv, " +
                   "                   case when hh.kho != '03' and hd.loaixn = 'nkt' and hd.thangkt = '" + this.strThang + "' and hd.namkt = '" + this.strNam + "' and nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) = " + this.iThanght.ToString() + " then sum(hd.thanhtien) else 0 end as nthuoc_rv, " +

                        //RV cu
                   "                   case when hh.kho =  '03' and hd.loaixn = 'xbb' and ((hd.namkt||hd.thangkt)::numeric) <  " + this.iThanght.ToString() + " and nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) =  " + this.iThanght.ToString() + " then sum(hd.thanhtien) else 0 end as xvtth_rvc, " +
                   "                   case when hh.kho != '03' and hd.loaixn = 'xbb' and ((hd.namkt||hd.thangkt)::numeric) <  " + this.iThanght.ToString() + " and nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) =  " + this.iThanght.ToString() + " then sum(hd.thanhtien) else 0 end as xthuoc_rvc, " +
                   "                   case when hh.kho =  '03' and hd.loaixn = 'nkt' and ((hd.namkt||hd.thangkt)::numeric) <  " + this.iThanght.ToString() + " and nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) =  " + this.iThanght.ToString() + " then sum(hd.thanhtien) else 0 end as nvtth_rvc, " +
                   "                   case when hh.kho != '03' and hd.loaixn = 'nkt' and ((hd.namkt||hd.thangkt)::numeric) <  " + this.iThanght.ToString() + " and nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) =  " + this.iThanght.ToString() + " then sum(hd.thanhtien) else 0 end as nthuoc_rvc " +

                   "             from " + sTblChungTuXN + " as hd " +
                   "             left outer join " + sTblBNNoiTru + " nt ON hd.mabn = nt.mabn AND hd.makh = nt.maba and nt.namvien = 1" +
                   "            left outer join " + DmTbl + " as hh on hd.mahh = hh.mahh " +
                   "             where  (hd.loaixn ='xbb' or hd.loaixn = 'nkt') " +
                   "                    and hd.noitru = 1 " +
                   "                    and hd.xoa = 0 " + strMaDV + strPlus_ToaMoSQL + strPlus_TuTruc +
                   "                   and nt.namvien = 1 " +
                   "                    AND ((nt.ravien = 0  OR (nt.ravien != 0 and ((nt.namrv||nt.thangrv)::numeric) = " + this.iThanght.ToString() + " )) OR (hd.thangkt = '" + this.strThang + "' and hd.namkt = '" + this.strNam + "'))" +
                   "            group by hd.madv, hh.kho, hd.loaixn, hd.namkt, hd.thangkt, nt.ravien, nt.namrv, nt.thangrv " +
                   "    ) th ON dv.madv = th.madv " +
                   "  where dv.loaidv = '1' and dv.dieutri = '1' " + strMaDV_th + " GROUP BY dv.madv, dv.tendv";

            // GetTable runs the SQL. Each row's columns are sums of coalesced values, so none is
            // DBNull.
            DataTable tab = this.GetTable(sSQL);

            // With pNhapTra equal to 1, each x column has its matching n column subtracted in
            // memory, and the n columns keep their values. For example, xvtth_rv 80 and nvtth_rv
            // 30 become xvtth_rv 50.
            if (pNhapTra == 1)
            {
                // trừ nhap tra
                foreach (DataRow row in tab.Rows)
                {
                    row["xthuoc_c"] = Convert.ToDouble(row["xthuoc_c"]) - Convert.ToDouble(row["nthuoc_c"]);
                    row["xvtth_c"] = Convert.ToDouble(row["xvtth_c"]) - Convert.ToDouble(row["nvtth_c"]);
                    row["xthuoc_nh"] = Convert.ToDouble(row["xthuoc_nh"]) - Convert.ToDouble(row["nthuoc_nh"]);
                    row["xvtth_nh"] = Convert.ToDouble(row["xvtth_nh"]) - Convert.ToDouble(row["nvtth_nh"]);
                    row["xthuoc_rv"] = Convert.ToDouble(row["xthuoc_rv"]) - Convert.ToDouble(row["nthuoc_rv"]);
                    row["xvtth_rv"] = Convert.ToDouble(row["xvtth_rv"]) - Convert.ToDouble(row["nvtth_rv"]);
                    row["xthuoc_rvc"] = Convert.ToDouble(row["xthuoc_rvc"]) - Convert.ToDouble(row["nthuoc_rvc"]);
                    row["xvtth_rvc"] = Convert.ToDouble(row["xvtth_rvc"]) - Convert.ToDouble(row["nvtth_rvc"]);

                    // Subtracting n _cl from x _cl matches rebuilding _cl from the netted x
                    // columns, because both sides use the same c + nh - rv - rvc formula.
                    row["xthuoc_cl"] = Convert.ToDouble(row["xthuoc_cl"]) - Convert.ToDouble(row["nthuoc_cl"]);
                    row["xvtth_cl"] = Convert.ToDouble(row["xvtth_cl"]) - Convert.ToDouble(row["nvtth_cl"]);
                }
            }

            // When pNhapTra is not 1, the table comes back exactly as the database computed it.
            return tab;
        }
    
    }
}
