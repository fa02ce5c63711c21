/*
 * Gathers the charges of one inpatient admission and applies bhyt coverage rules to them.
 * GetCLS_ChiPhiNT reads chidinhcls rows into the column layout of the settlement detail rows.
 * FixBHYT0 rewrites bhyt flags and prices in current.pshdxn and current.chidinhcls for one
 * mabn/maba pair. KiemTraPTThu compares a proposed ptthu with the stored starting one.
 * TongKetChiPhi loads three charge tables, adjusts price columns from ClsThamSo settings, merges
 * the tables and fills tongbhyt, quybhyt, khac and nguoibenh on each row. Commands built here run
 * on bsConn; the read helpers go through GetTable and GetOneRow.
 */
using System;
using System.Linq;
using System.Windows;
using System.Data;
using Npgsql;
using LibraryApp;
using System.Collections;
using System.Data.OleDb;
using System.Windows.Forms;

namespace DataAccess.Adapter
{
    public partial class TKChiPhiDieuTriAdapter : PgFunctions
    {
        #region Gets
        /// <summary>
        /// Returns the non-deleted chidinhcls rows with a positive dongia for one admission (mabn,
        /// maba, noitru = 1) and the given toacon value, shaped like drug detail rows. The issue
        /// and return columns and the totals tongbhyt, quybhyt, khac and nguoibenh are zero.
        /// thanhtienbh is soluong × giabh and thanhtiencl is chenhlech × soluong. pChiPhiNT is
        /// pasted right after IN, so it must include its own parentheses, for example "(0,1)"; a
        /// NULL chiphint counts as 0.
        /// </summary>
        public DataTable GetCLS_ChiPhiNT(string pMaBN, string pMaBA, string pMaDV, int pToaCon, string pMaCon, string pChiPhiNT, int pTuNgay, int pDenNgay)
        {
            string sql3 = "";
            string sql4 = "";
            // With pToaCon 1, rows are also limited to pMaCon, and a NULL macon is compared as "".
            // Both branches also compare coalesce(toacon,0) with pToaCon.
            if (pToaCon == 1)
                sql3 = " AND coalesce(macon,'') = '" + SqlText(pMaCon) + "' ";

            string ChiDinhCLS;
            // A false result from CheckKetChuyen(strThang) selects tbl_c_chidinhcls, and a true
            // result selects tbl_s_chidinhcls.
            if (!oCheckLogIn.CheckKetChuyen(strThang))
                ChiDinhCLS = oTableName.tbl_c_chidinhcls;
            else
                ChiDinhCLS = oTableName.tbl_s_chidinhcls;

            string DMCLS = oTableName.tbl_dmcls;
            string DMDoiTuong = oTableName.tbl_dmdoituong;

            // An empty pMaDV returns rows from every date of the admission. A unit code adds a
            // madv filter and an inclusive pTuNgay to pDenNgay range. The range is compared with
            // ngaykcb rendered as an eight-digit yyyyMMdd number, so both bounds must use that
            // same form.
            if (pMaDV == "")
            {
                // SELECT DISTINCT * collapses rows repeated in every column before the filters
                // apply. In the catalogue subquery every service gets phan '10'. muc becomes '13'
                // and tenmuc '' only for kho 'CV' with ktcao 0 or NULL; both are NULL otherwise
                // because the CASE has no ELSE. ngayhd, ngaylap and ngayhd1 all come from ngaykcb.
                sql4 = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt,
                                 dm.phan, dm.tenphan , dm.muc , dm.tenmuc , dm.kho, ls.bhyt as bhthanhtoan , dt.bhyt ,
                                 dm.maloai,
                                 ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung, ls.madt, ls.mathe,
                                 cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd,
                                 cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngaylap,
                                 cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1,
                                 cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,
                                 cast(0 as numeric) as slxuat, cast(0 as numeric) as sltra, coalesce(ls.soluong,0) as soluong,
                                 cast(0 as numeric) as tienxuat, cast(0 as numeric) as tientra, current.isnull(ls.thanhtien,0) as thanhtien, cast(0 as numeric) as tienxuatbh, 
                                 cast(0 as numeric) as tientrabh, coalesce(ls.soluong* ls.giabh,0) as thanhtienbh,
                                 current.isnull(ls.chenhlech,0) as chenhlech , current.isnull(ls.chenhlech,0)* ls.soluong as thanhtiencl,
                                 coalesce(ls.pttraituyen,0) as pttraituyen, current.isnull(ls.miengiam,0) as miengiam,
                                 current.isnull(ls.ptmiengiam,0.00) as ptmiengiam , current.isnull(ls.dichvu,0) as dichvu , 
                                 current.isnull(ls.thanhtienmg,0) as thanhtienmg,
                                 cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh 
                         FROM (SELECT DISTINCT * FROM " + ChiDinhCLS + @" as cls WHERE COALESCE(chiphint,0) IN " + pChiPhiNT + @") as ls 
                         LEFT JOIN " + DMDoiTuong + @" dt ON ls.madt = dt.madt 
                         LEFT JOIN
                               (select ha.maloai, ha.macls as mahh, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho,
                                      '10' as phan, '10. Vận chuyển:' as tenphan ,
                                      CASE WHEN ha.kho = 'CV' and coalesce(ha.ktcao,0) = 0 THEN '13'
                                      END  as muc ,
                                      CASE WHEN ha.kho = 'CV' and coalesce(ha.ktcao,0) = 0 THEN ''
                                      END  as tenmuc 
                                from " + DMCLS + @" ha
                               ) as dm ON ls.macls = dm.mahh 
                          WHERE ls.mabn = '" + SqlText(pMaBN) + @"'
                              AND ls.maba ='" + SqlText(pMaBA) + @"'
                              AND ls.dongia > 0 
                              AND ls.xoa != 1 
                              AND ls.noitru = 1 
                              AND coalesce(toacon,0) = " + pToaCon.ToString() + @"" + sql3 + @" ";
            }
            else
            {
                sql4 = @" SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt,
                                 dm.phan, dm.tenphan , dm.muc , dm.tenmuc , dm.kho, ls.bhyt as bhthanhtoan , dt.bhyt ,
                                 dm.maloai,
                                 ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung, ls.madt, ls.mathe,
                                 cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd,
                                 cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngaylap,
                                 cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1,
                                 cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngayhien,
                                 cast(0 as numeric) as slxuat, cast(0 as numeric) as sltra, coalesce(ls.soluong,0) as soluong,
                                 cast(0 as numeric) as tienxuat, cast(0 as numeric) as tientra, current.isnull(ls.thanhtien,0) as thanhtien, cast(0 as numeric) as tienxuatbh, 
                                 cast(0 as numeric) as tientrabh, coalesce(ls.soluong* ls.giabh,0) as thanhtienbh,
                                 current.isnull(ls.chenhlech,0) as chenhlech , current.isnull(ls.chenhlech,0)* ls.soluong as thanhtiencl,
                                 coalesce(ls.pttraituyen,0) as pttraituyen, current.isnull(ls.miengiam,0) as miengiam,
                                 current.isnull(ls.ptmiengiam,0.00) as ptmiengiam , current.isnull(ls.dichvu,0) as dichvu , 
                                 current.isnull(ls.thanhtienmg,0) as thanhtienmg,
                                 cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh 
                         FROM (SELECT DISTINCT * FROM " + ChiDinhCLS + @" as cls WHERE COALESCE(chiphint,0) IN " + pChiPhiNT + @") as ls 
                         LEFT JOIN " + DMDoiTuong + @" dt ON ls.madt = dt.madt 
                         LEFT JOIN

                               (select ha.maloai, ha.macls as mahh, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho,
                                      '10' as phan, '10. Vận chuyển:' as tenphan ,
                                      CASE WHEN ha.kho = 'CV' and coalesce(ha.ktcao,0) = 0 THEN '13'
                                      END  as muc ,
                                      CASE WHEN ha.kho = 'CV' and coalesce(ha.ktcao,0) = 0 THEN ''
                                      END  as tenmuc 
                                from " + DMCLS + @" ha
                               ) as dm ON ls.macls = dm.mahh 
                          WHERE ls.mabn = '" + SqlText(pMaBN) + @"'
                              AND ls.maba ='" + SqlText(pMaBA) + @"'
                              AND ls.madv = '" + SqlText(pMaDV) + @"' 
                              AND ls.dongia > 0 
                              AND ls.xoa != 1 
                              AND ls.noitru = 1 
                              AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + @"
                              AND cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() + @"
                              AND coalesce(toacon,0) = " + pToaCon.ToString() + @"" + sql3 + @" ";
            }
            DataTable tblTongCLS = GetTable(sql4);
            return tblTongCLS; 
        }
        #endregion

        #region Updates
        /// <summary>
        /// Aligns bhyt on one admission's 'nkt' rows (xoa 0, non-empty khole) with its 'xbb' rows,
        /// then reprices its chidinhcls rows from giabhdm. The two flag updates run in order. For
        /// item A whose only 'xbb' row has flag 1, a return flagged 0 becomes 1 and stays 1. If A
        /// has no 'xbb' row, the return flips to 1 and then back to 0. If A has 'xbb' rows with
        /// both flags, nothing changes.
        /// </summary>
        public void FixBHYT0(string pMaBN, string pMaBA)
        {
            try
            {
                string sql = @" UPDATE current.pshdxn SET bhyt = 1
                                WHERE loaixn = 'nkt' AND bhyt = 0 AND xoa = 0
                                    AND mahh||bhyt NOT IN ( SELECT mahh||bhyt
                                                                  FROM current.pshdxn
                                                                  WHERE loaixn = 'xbb' " +
                              @"	                                AND xoa = 0
                                                                    AND mabn = @mabn
                                                                    and makh = @maba)
                                    AND mabn = @mabn
                                    AND makh = @maba
                                    AND COALESCE(khole,'') != '' ";
                // Codes are bound as named parameters, and a null code becomes "", which matches
                // only rows whose stored code is empty. ExecuteNonQuery needs bsConn to be open
                // already.
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("@mabn", pMaBN ?? "");
                cmd.Parameters.AddWithValue("@maba", pMaBA ?? "");
                cmd.ExecuteNonQuery();

                string sql1 = @" UPDATE current.pshdxn SET bhyt = 0
                                WHERE loaixn = 'nkt' AND bhyt = 1 AND xoa = 0
                                    AND mahh||bhyt NOT IN ( SELECT mahh||bhyt
                                                                  FROM current.pshdxn
                                                                  WHERE loaixn = 'xbb' " +
                              @"	                                AND xoa = 0
                                                                    AND mabn = @mabn
                                                                    and makh = @maba)
                                    AND mabn = @mabn
                                    AND makh = @maba
                                    AND COALESCE(khole,'') != '' ";
                NpgsqlCommand cmd1 = new NpgsqlCommand(sql1, bsConn);
                cmd1.Parameters.AddWithValue("@mabn", pMaBN ?? "");
                cmd1.Parameters.AddWithValue("@maba", pMaBA ?? "");
                cmd1.ExecuteNonQuery();

                // Rows qualify only if noitru is 1, thuphi 0, bhyt 1, madt '01' or '03' and dathu
                // 0, and giabh differs from giabhdm scaled by tile. This update covers tile = 100
                // and writes giabhdm into giabh and dongia, with thanhtien = giabhdm × soluong.
                // For example, giabhdm 200000 and soluong 3 give thanhtien 600000. A repeated call
                // skips rows already updated, because their giabh then matches.
                sql = "";
                sql += @" update current.chidinhcls set giabh = giabhdm, dongia = giabhdm, thanhtien = giabhdm * soluong ";
                sql += @" WHERE coalesce(noitru,0) = 1 ";
                sql += @"	AND coalesce(thuphi,0) = 0 ";
                sql += @"     AND coalesce(bhyt,0) = 1 ";
                sql += @"     AND coalesce(madt,'') IN ('01','03') ";
                sql += @"     AND coalesce(dathu,0) = 0 ";
                sql += @"     AND coalesce(giabh,0) != giabhdm * (COALESCE(tile,0)/100) ";
                sql += "     AND mabn = @mabn ";
                sql += "     AND maba = @maba";
                sql += @"     AND coalesce(tile,0) = 100 ";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("@mabn", pMaBN ?? "");
                cmd.Parameters.AddWithValue("@maba", pMaBA ?? "");
                cmd.ExecuteNonQuery();

                // This update covers 0 < tile < 100 and writes giabhdm × tile/100 into giabh and
                // dongia, with thanhtien also multiplied by soluong. Rows with tile 0, NULL or
                // above 100 are left unchanged by both price updates.
                sql = "";
                sql += @" UPDATE current.chidinhcls set giabh = giabhdm * (COALESCE(tile,0)/100), ";
                sql += @"	dongia = giabhdm * (COALESCE(tile,0)/100), ";
                sql += @"     thanhtien = giabhdm * (COALESCE(tile,0)/100) * soluong ";
                sql += @" WHERE coalesce(noitru,0) = 1 ";
                sql += @"	AND coalesce(thuphi,0) = 0 ";
                sql += @"     AND coalesce(bhyt,0) = 1 ";
                sql += @"     AND coalesce(madt,'') IN ('01','03') ";
                sql += @"     AND coalesce(dathu,0) = 0 ";
                sql += @"     AND coalesce(giabh,0) != giabhdm * (COALESCE(tile,0)/100) ";
                sql += "     AND mabn = @mabn";
                sql += "     AND maba = @maba";
                sql += @"     AND COALESCE(tile,0) > 0 and COALESCE(tile,0) < 100 ";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("@mabn", pMaBN ?? "");
                cmd.Parameters.AddWithValue("@maba", pMaBA ?? "");
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region Kiểm tra
        /// <summary>
        /// Returns true when pPtthu differs from the stored starting percentage. With pTraiTuyen 1,
        /// that percentage comes from bnnoitru for the admission when pToaCon is 0. When pToaCon is
        /// 1 it comes from the ttcon row matched on mabnme/mabame with loaitt 0, and for any other
        /// pToaCon from the row with loaitt 1. With any other pTraiTuyen, it comes from dmchucai by
        /// pChuCai and pQuyenLoi.
        /// </summary>
        public bool KiemTraPTThu(double pPtthu, int pTraiTuyen, string pChuCai, string pQuyenLoi, string pMaBN, string pMaBA, double pTienBH, double pTienThu, int pToaCon)
        {
            bool ok = false;
            double ptthuBD = 0;
            string sql = "";
            try
            {
                //Tìm % thu ban đầu 
                if (pTraiTuyen == 1)
                {
                    if (pToaCon == 0)
                    {
                        sql += " SELECT ptthu ";
                        sql += " FROM current.bnnoitru ";
                        sql += " WHERE COALESCE(mabn,'') = @mabn ";
                        sql += "AND COALESCE(maba,'') = @maba ";
                    }
                    else if (pToaCon == 1)
                    {
                        sql += " SELECT ptthu ";
                        sql += " FROM current.ttcon ";
                        sql += " WHERE COALESCE(mabnme,'') = @mabn ";
                        sql += "AND COALESCE(mabame,'') = @maba ";
                        sql += "AND COALESCE(xoa,0) = 0 ";
                        sql += "AND COALESCE(loaitt,0) = 0 ";
                    }
                    else
                    {
                        sql += " SELECT ptthu ";
                        sql += " FROM current.ttcon ";
                        sql += " WHERE COALESCE(mabnme,'') = @mabn ";
                        sql += "AND COALESCE(mabame,'') = @maba ";
                        sql += "AND COALESCE(xoa,0) = 0 ";
                        sql += "AND COALESCE(loaitt,0) = 1 ";
                    }
                }
                else
                {
                    sql += " SELECT ptthu ";
                    sql += " FROM current.dmchucai ";
                    sql += " WHERE COALESCE(macc,'') = @macc ";
                    sql += "AND COALESCE(maql,'') = @maql ";
                }
                // The parameter names bound here must match the query text built above: @mabn and
                // @maba when pTraiTuyen is 1, and @macc and @maql otherwise.
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                if (pTraiTuyen == 1)
                {
                    cmd.Parameters.AddWithValue("@mabn", pMaBN ?? "");
                    cmd.Parameters.AddWithValue("@maba", pMaBA ?? "");
                }
                else
                {
                    cmd.Parameters.AddWithValue("@macc", pChuCai ?? "");
                    cmd.Parameters.AddWithValue("@maql", pQuyenLoi ?? "");
                }
                // ExecuteScalar reads only the first column of the first row. The "0" prefix turns
                // a missing row (null) into 0 and keeps any other value, for example "20" becomes
                // "020", which gives 20.
                ptthuBD =Convert.ToDouble("0" + cmd.ExecuteScalar()?.ToString());

                if (pTraiTuyen == 1)
                {
                    if (pPtthu != ptthuBD)
                        ok = true;
                    else
                        ok = false;
                }
                else
                {
                    // Outside pTraiTuyen 1, the comparison happens only when pTienThu ≥ pTienBH.
                    // For example, pTienThu 100000 with pTienBH 200000 returns false whatever the
                    // two percentages are.
                    if (pTienThu >= pTienBH)
                    {
                        if (pPtthu != ptthuBD)
                            ok = true;
                        else
                            ok = false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ok;
        }

        /// <summary>
        /// Reads mabn, maba, makb, madv, macc, ptthu and tienthu of one inpatient admission into a
        /// Hashtable through GetOneRow. Each code passes through SqlText before being quoted into
        /// the query.
        /// </summary>
        private Hashtable getBNNoiTru(string pMaBN, string pMaBA, string pMaKB)
        {
            Hashtable htResult = new Hashtable();
            string strSQL = "";
            try
            {
                strSQL = @"";
                strSQL += @" SELECT mabn, maba, makb, madv, macc, ptthu, tienthu ";
                strSQL += @" FROM current.bnnoitru ";
                strSQL += @" WHERE mabn = '" + SqlText(pMaBN) + @"' ";
                strSQL += @"       AND maba = '" + SqlText(pMaBA) + @"' ";
                strSQL += @"       AND makb = '" + SqlText(pMaKB) + @"'";
                htResult = GetOneRow(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return htResult;
        }
        #endregion

        #region  Thanh quyết toán
        //# thanh quyết toán
        public DataTable TongKetChiPhi(string pMaBN, string PMaBA, string pMaKB, string pMaCon, int pToaCon, int pThuocK, string pChiPhiNT)
        {

            // Builds the settlement table for one admission. It loads the detail, CLS and CV CLS
            // rows, reads the bnnoitru row and reads three ClsThamSo settings. It normalises price
            // columns on the detail rows only and moves items with bhyt "0" into separate muc
            // values. It then merges the three tables and fills tongbhyt, quybhyt, khac and
            // nguoibenh row by row.
            DataTable tbl_Detail = new DataTable();
            DataTable tbl_CLS = new DataTable();
            DataTable tbl_CanLamSangChuyenVien = new DataTable();
            DataTable tbl_TongQuyetToan = new DataTable();
            Hashtable bnnt = new Hashtable();
            bool ngoai115 = false;
            string quyenloibh = "0";
            string chenhlech = "";
            int HTGIABH = 0;
            quyenloibh = LibraryApp.ClsThamSo.GetThamSo("thuocqtbhyt");
            // thuocqtbhyt "1" keeps a separate bhyt price on the detail rows. With any other
            // value, and chenhlechgiathuoc not "1", chenhlech and thanhtiencl are zeroed and
            // dongia and thanhtien are copied into giabh and thanhtienbh. An empty nt.htgiabh
            // becomes 0 through the "0" prefix.
            HTGIABH = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("nt.htgiabh"));
            chenhlech = LibraryApp.ClsThamSo.GetThamSo("chenhlechgiathuoc");

            try
            {
                tbl_Detail = GetChungTuChiTiet_Mau02_2023_02_10(pMaBN, PMaBA, pToaCon, pMaCon, pThuocK);
                tbl_CLS = GetCanLamSang_Mau02(pMaBN, PMaBA, pToaCon, pMaCon,pChiPhiNT);
                tbl_CanLamSangChuyenVien = GetCanLamSangChuyenVien_Mau02(pMaBN, PMaBA, pToaCon, pMaCon, pChiPhiNT);
                ngoai115 = ThanhPhiVanChuyenMoi(pMaBN, PMaBA);
                bnnt = getBNNoiTru(pMaBN, PMaBA, pMaKB);

                if (quyenloibh == "1")
                {
                    foreach (DataRow dr in tbl_Detail.Rows)
                    {
                        // With HTGIABH 0, giabh is overwritten by dongia. Otherwise dongia takes
                        // giabh unless convertDouble reads giabh as 0; for example, giabh 0 with
                        // dongia 15000 keeps 15000. A zero thanhtienbh then falls back to
                        // thanhtien.
                        if (HTGIABH == 0)
                            dr["giabh"] = dr["dongia"];
                        else
                            dr["dongia"] = convertDouble(dr["giabh"]) == 0? dr["dongia"]: dr["giabh"];

                        dr["thanhtienbh"] = convertDouble(dr["thanhtienbh"]) == 0 ? dr["thanhtien"] : dr["thanhtienbh"];
                    }
                }
                else
                {
                    if (chenhlech != "1")
                    {
                        foreach (DataRow dr in tbl_Detail.Rows)
                        {
                            dr["chenhlech"] = 0;
                            dr["thanhtiencl"] = 0;
                            dr["giabh"] = dr["dongia"];
                            dr["thanhtienbh"] = dr["thanhtien"];
                        }
                    }
                }

                //Thuốc ngoài danh mục BHYT: muc = 08 chuyển qua muc = 09
                foreach (DataRow dr in tbl_Detail.Rows)
                {
                    // For DBNull, ?.ToString() gives "" because DBNull.ToString returns an empty
                    // string, so missing codes match no case. Rows with bhyt "0" move from muc
                    // "08" to "09" and from "11" to "12", and tenmuc is renamed to match.
                    if ((dr["bhyt"]?.ToString() ?? "") == "0" && (dr["muc"]?.ToString() ?? "") == "08")
                    {
                        dr["muc"] = "09";
                        dr["tenmuc"] = "8.2. Thuốc, dịch truyền ngoài danh mục BHYT:";
                    }
                    //Với VTYT
                    if ((dr["bhyt"]?.ToString() ?? "") == "0" && (dr["muc"]?.ToString() ?? "") == "11")
                    {
                        dr["muc"] = "12";
                        dr["tenmuc"] = "9.2. Vật tư y tế ngoài danh mục BHYT:";
                    }

                }

                // Merging into the empty table adopts each source's columns. The result holds the
                // union of all columns, and a row from a table without some column has DBNull
                // there. Only the detail rows were adjusted above; CLS rows keep the values their
                // loaders returned.
                tbl_TongQuyetToan.Merge(tbl_Detail);
                tbl_TongQuyetToan.Merge(tbl_CLS);
                tbl_TongQuyetToan.Merge(tbl_CanLamSangChuyenVien);
                foreach (DataRow dr in tbl_TongQuyetToan.Rows)
                {
                    // Rows whose kho is not "CV" use this rule set, and rows with ktcao "1" use a
                    // second set split at thanhtien 42000000. Within each set the ifs run in
                    // order, so later matches overwrite earlier ones. For example, miengiam "1"
                    // with bhyt "0" ends with tongbhyt 0 and khac = thanhtienmg. bhyt "3" puts the
                    // whole thanhtien into khac.
                    if ((dr["kho"]?.ToString() ?? "") != "CV")
                    {
                        if ((dr["ktcao"]?.ToString() ?? "") != "1")
                        {
                            if ((dr["bhthanhtoan"]?.ToString() ?? "") == "0")
                            {
                                dr["tongbhyt"] = 0;
                            }
                            if ((dr["bhthanhtoan"]?.ToString() ?? "") == "1" && ((dr["bhyt"]?.ToString() ?? "") == "1" || (dr["bhyt"]?.ToString() ?? "") == "2"))
                            {
                                // tongbhyt = thanhtienbh − thanhtienmg; for example, 500000 and
                                // 50000 give 450000, with khac 50000. double.Parse on ToString
                                // throws for DBNull or non-numeric text, so both columns must hold
                                // numbers on every row that reaches this branch.
                                dr["tongbhyt"] = double.Parse(dr["thanhtienbh"].ToString()) - double.Parse(dr["thanhtienmg"].ToString());
                                dr["khac"] = dr["thanhtienmg"];
                            }
                            if ((dr["miengiam"]?.ToString() ?? "") == "1" && ((dr["bhyt"]?.ToString() ?? "") == "1" || (dr["bhyt"]?.ToString() ?? "") == "2"))
                            {
                                dr["tongbhyt"] = double.Parse(dr["thanhtienbh"].ToString()) - double.Parse(dr["thanhtienmg"].ToString());
                                dr["khac"] = dr["thanhtienmg"];
                            }
                            if ((dr["miengiam"]?.ToString() ?? "") == "1" && (dr["bhyt"]?.ToString() ?? "") == "0")
                            {
                                dr["tongbhyt"] = 0;
                                dr["khac"] = dr["thanhtienmg"];
                            }
                            if ((dr["bhthanhtoan"]?.ToString() ?? "") == "0" && (dr["bhyt"]?.ToString() ?? "") != "3")
                            {
                                dr["tongbhyt"] = 0;
                            }
                            if ((dr["bhyt"]?.ToString() ?? "") == "3")
                            {                               
                                dr["khac"] = dr["thanhtien"];
                            }
                        }
                        else
                        {
                            // At or below 42000000, a ktcao "1" row is handled exactly like the
                            // rows above. Only larger amounts reach the capped split below.
                            if (double.Parse(dr["thanhtien"].ToString()) <= 42000000)
                            {
                                if ((dr["bhthanhtoan"]?.ToString() ?? "") == "0")
                                {
                                    dr["tongbhyt"] = 0;
                                }
                                if ((dr["bhthanhtoan"]?.ToString() ?? "") == "1" && ((dr["bhyt"]?.ToString() ?? "") == "1" || (dr["bhyt"]?.ToString() ?? "") == "2"))
                                {
                                    dr["tongbhyt"] = double.Parse(dr["thanhtienbh"].ToString()) - double.Parse(dr["thanhtienmg"].ToString());
                                    dr["khac"] = dr["thanhtienmg"];
                                }
                                if ((dr["miengiam"]?.ToString() ?? "") == "1" && ((dr["bhyt"]?.ToString() ?? "") == "1" || (dr["bhyt"]?.ToString() ?? "") == "2"))
                                {
                                    dr["tongbhyt"] = double.Parse(dr["thanhtienbh"].ToString()) - double.Parse(dr["thanhtienmg"].ToString());
                                    dr["khac"] = dr["thanhtienmg"];
                                }
                                if ((dr["miengiam"]?.ToString() ?? "") == "1" && (dr["bhyt"]?.ToString() ?? "") == "0")
                                {
                                    dr["tongbhyt"] = 0;
                                    dr["khac"] = dr["thanhtienmg"];
                                }
                                if ((dr["bhthanhtoan"]?.ToString() ?? "") == "0" && (dr["bhyt"]?.ToString() ?? "") != "3")
                                {
                                    dr["tongbhyt"] = 0;
                                }
                                if ((dr["bhyt"]?.ToString() ?? "") == "3")
                                {
                                    dr["khac"] = dr["thanhtien"];
                                }
                            }
                            else
                            {
                                if ((dr["miengiam"]?.ToString() ?? "") == "1")
                                {
                                    dr["tongbhyt"] = double.Parse(dr["thanhtienbh"].ToString()) - double.Parse(dr["thanhtienmg"].ToString());
                                    dr["khac"] = dr["thanhtienmg"];
                                }
                                if ((dr["bhthanhtoan"]?.ToString() ?? "") == "0" && (dr["bhyt"]?.ToString() ?? "") != "3")
                                {
                                    dr["tongbhyt"] = 0;
                                }
                                if ((dr["bhyt"]?.ToString() ?? "") == "3")
                                {
                                    dr["khac"] = dr["thanhtien"];
                                }
                                if ((dr["bhthanhtoan"]?.ToString() ?? "") == "1" && ((dr["bhyt"]?.ToString() ?? "") == "1" || (dr["bhyt"]?.ToString() ?? "") == "2"))
                                {
                                    // When tienthu_ktc is positive and thanhtien × (100 −
                                    // ptthu)/100 exceeds it, quybhyt is capped at tienthu_ktc. For
                                    // example, thanhtien 50000000 with ptthu 20 gives 40000000;
                                    // with tienthu_ktc 30000000, quybhyt is 30000000 and nguoibenh
                                    // 20000000, otherwise quybhyt is 40000000 and nguoibenh
                                    // 10000000. tongbhyt is the full thanhtien in both cases, and
                                    // tienthu_ktc and ptthu must also parse as numbers.
                                    if (double.Parse(dr["tienthu_ktc"].ToString()) > 0 && (double.Parse(dr["thanhtien"].ToString()) * ((100 - double.Parse(dr["ptthu"].ToString())) / 100)) > double.Parse(dr["tienthu_ktc"].ToString()))
                                    {
                                        dr["tongbhyt"] = double.Parse(dr["thanhtien"].ToString());
                                        dr["quybhyt"] = double.Parse(dr["tienthu_ktc"].ToString());
                                        dr["nguoibenh"] = double.Parse(dr["thanhtien"].ToString()) - double.Parse(dr["tienthu_ktc"].ToString());
                                    }
                                    else
                                    {
                                        dr["tongbhyt"] = double.Parse(dr["thanhtien"].ToString());
                                        dr["quybhyt"] = double.Parse(dr["thanhtien"].ToString()) * ((100 - double.Parse(dr["ptthu"].ToString())) / 100);
                                        dr["nguoibenh"] = double.Parse(dr["thanhtien"].ToString()) - (double.Parse(dr["thanhtien"].ToString()) * ((100 - double.Parse(dr["ptthu"].ToString())) / 100));
                                    }
                                }
                            }
                        }
                    }
                    else 
                    {
                        // For kho "CV" rows, bhyt "3" puts thanhtien into khac. Otherwise the
                        // totals change only when ThanhPhiVanChuyenMoi returned true and
                        // bhthanhtoan is "1": then tongbhyt and quybhyt take thanhtienbh and khac
                        // takes thanhtienmg. Other CV rows keep the values their loader gave.
                        if ((dr["bhyt"]?.ToString() ?? "") == "3")
                        {
                            dr["khac"] = dr["thanhtien"];
                        }
                        else
                        {
                            if (ngoai115)
                            {
                                if ((dr["bhthanhtoan"]?.ToString() ?? "") == "1")
                                {
                                    dr["tongbhyt"] = dr["thanhtienbh"];
                                    dr["quybhyt"] = dr["thanhtienbh"];
                                    dr["khac"] = dr["thanhtienmg"];
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return tbl_TongQuyetToan;
        }
        #endregion
    }
}
