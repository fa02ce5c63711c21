/*
 * Runs PostgreSQL reads and writes over the shared connection bsConn for prescriptions and stock,
 * building SQL text with named parameters and reading results through GetTableCmd or GetOneRowCmd.
 * One group lists stock categories, applies per-row import or export quantities, and totals
 * voucher amounts. Another allocates prescription codes from the numbered books in
 * current.quyenmatoathuoc: getMatoathuoc advances a book's counter and, when a book runs out,
 * calls getKyHieu and capQuyenmoi to open a new one. The rest updates diagnosis fields, reads and
 * reverses temporary stock rows in current.tkdatatemp, and lists prescription lines for one
 * voucher. Multi-step writes share one NpgsqlTransaction so they commit or roll back together.
 */
using Npgsql;
using NpgsqlTypes;
using System;
using System.Collections;
using System.Data;
using System.Linq;

namespace DataAccess.Adapter
{
    public partial class ToaThuocAdapter : PgFunctions
    {
        /// <summary>
        /// Builds one of four SELECT DISTINCT queries over current.dmdoituongkhocp left-joined to
        /// current.dmkhocp, each returning khocp, tenkhocp, khocpc and dongy, with a null dongy
        /// read as 0. Every variant needs a nonzero kcp.noitru. nkho == 2 also needs a nonzero
        /// noitru on the self-joined dtcp row, and a non-empty pMaDT adds the dtcp.madt filter.
        /// </summary>
        public DataTable GetKhoCP(string pDongY, string pMaDT, string pMATT_NT, int nkho)
        {
            DataTable dtb = new DataTable();
            try
            {
                string sql = " ";

                string sUnionTT_NT = " ";
                // A null pMATT_NT also passes this test, so the UNION branch is added and :madv is
                // bound to "". UNION, not UNION ALL, also removes rows that repeat ones from the
                // first SELECT.
                if (pMATT_NT != "")
                {
                    sUnionTT_NT = "";
                    sUnionTT_NT += " UNION ";
                    sUnionTT_NT += " SELECT dv.khocp, cp.diengiai as tenkhocp, cp.khocpc, COALESCE(cp.dongy,0) as dongy ";
                    sUnionTT_NT += "  FROM current.dmdonvi dv";
                    sUnionTT_NT += "  \tLEFT JOIN current.dmkhocp cp ON dv.khocp = cp.khocp  ";
                    sUnionTT_NT += "  WHERE dv.madv = :madv";
                }

                // Only this branch joins dtcp when pMaDT is empty. The other branch joins it only
                // to filter on madt, without its noitru check.
                if (nkho == 2)
                {
                    if (pMaDT == "")                    
                    {
                        sql += " SELECT DISTINCT kcp.khocp, cp.diengiai as tenkhocp, cp.khocpc, COALESCE(cp.dongy,0) as dongy  ";
                        sql += " FROM current.dmdoituongkhocp kcp ";
                        sql += "   LEFT JOIN current.dmkhocp cp ON kcp.khocp = cp.khocp ";
                        sql += "   LEFT JOIN current.dmdoituongkhocp dtcp ON kcp.khocp = dtcp.khocp ";
                        sql += " WHERE COALESCE(kcp.noitru,0) <> 0 ";
                        sql += "   AND COALESCE(dtcp.noitru,0) <> 0";
                        sql += sUnionTT_NT;
                    }
                    else
                    {
                        sql += " SELECT DISTINCT kcp.khocp, cp.diengiai as tenkhocp, cp.khocpc, COALESCE(cp.dongy,0) as dongy  ";
                        sql += " FROM current.dmdoituongkhocp kcp ";
                        sql += "   LEFT JOIN current.dmkhocp cp ON kcp.khocp = cp.khocp ";
                        sql += "   LEFT JOIN current.dmdoituongkhocp dtcp ON kcp.khocp = dtcp.khocp ";
                        sql += " WHERE COALESCE(kcp.noitru,0) <> 0 ";
                        sql += "   AND COALESCE(dtcp.noitru,0) <> 0";
                        sql += "   AND COALESCE(dtcp.madt,'') = :madt ";
                        sql += sUnionTT_NT;
                    }
                }
                else
                {
                    if (pMaDT == "")
                    {
                        sql += " SELECT DISTINCT kcp.khocp, cp.diengiai as tenkhocp, cp.khocpc, COALESCE(cp.dongy,0) as dongy  ";
                        sql += " FROM current.dmdoituongkhocp kcp ";
                        sql += "   LEFT JOIN current.dmkhocp cp ON kcp.khocp = cp.khocp ";
                        sql += " WHERE COALESCE(kcp.noitru,0) <> 0 ";
                        sql += sUnionTT_NT;
                    }
                    else
                    {
                        sql += " SELECT DISTINCT kcp.khocp, cp.diengiai as tenkhocp, cp.khocpc, COALESCE(cp.dongy,0) as dongy  ";
                        sql += " FROM current.dmdoituongkhocp kcp ";
                        sql += "   LEFT JOIN current.dmkhocp cp ON kcp.khocp = cp.khocp ";
                        sql += "   LEFT JOIN current.dmdoituongkhocp dtcp ON kcp.khocp = dtcp.khocp ";
                        sql += " WHERE COALESCE(kcp.noitru,0) <> 0 ";
                        sql += "   AND COALESCE(dtcp.madt,'') = :madt ";
                        sql += sUnionTT_NT;
                    }
                }

                NpgsqlCommand cm = new NpgsqlCommand(sql, bsConn);
                // Each parameter is bound only when its placeholder was appended above, so the
                // command never carries a parameter the SQL does not name.
                if (pMATT_NT != "")
                    cm.Parameters.AddWithValue("madv", pMATT_NT ?? "");
                if (pMaDT != "")
                    cm.Parameters.AddWithValue("madt", pMaDT ?? "");
                dtb = GetTableCmd(cm);
            }
            catch(Exception ex)
            {
                throw ex;
            }

            return dtb;
        }




















        /// <summary>
        /// Applies one quantity per row of pChiTiet to stock. pLoaiXN 1 sends thucnhap to CNSoNhap,
        /// and any other value sends thucxuat to CNSoXuat. Every call shares one transaction, so a
        /// failure on any row rolls back all earlier rows. Returns true only after the commit. On
        /// failure it shows MsgBoxAdv.Error and returns false instead of throwing.
        /// </summary>
        public bool CapNhatNhapXuat(string pKhoTuTruc, string pThang, string pNam, DataTable pChiTiet, int pLoaiXN)
        {
            bool bRes = false;
            NpgsqlTransaction pTransaction = null;
            double dTemp = 0;
            try
            {
                pTransaction = bsConn.BeginTransaction();

                if (pLoaiXN == 1)
                {
                    foreach (DataRow dr in pChiTiet.Rows)
                    {
                        // An empty or DBNull cell converts to "" and so becomes 0. Otherwise the
                        // cell itself is converted, e.g. a value of 12.5 gives dTemp 12.5.
                        dTemp = Convert.ToDouble((dr["thucnhap"]?.ToString() ?? "") == "" ? 0 : dr["thucnhap"]);
                        CNSoNhap((dr["mahh"]?.ToString() ?? ""), dr["giavat"], dr["giaxuat"], (dr["handung"]?.ToString() ?? ""), dTemp, pKhoTuTruc, pThang, pNam, pTransaction);
                    }
                }
                else
                {
                    foreach (DataRow dr in pChiTiet.Rows)
                    {
                        dTemp = Convert.ToDouble((dr["thucxuat"]?.ToString() ?? "") == "" ? 0 : dr["thucxuat"]);
                        CNSoXuat((dr["mahh"]?.ToString() ?? ""), dr["giavat"], dr["giaxuat"], (dr["handung"]?.ToString() ?? ""), dTemp, pKhoTuTruc, pThang, pNam, pTransaction);
                    }
                }

                pTransaction.Commit();
                bRes = true;
            }
            catch (Exception ex)
            {
                pTransaction.Rollback();
                MsgBoxAdv.Error("Lỗi cập nhật tồn kho.", ex);
                bRes = false;
            }

            return bRes;
        }




        /// <summary>
        /// Sets chungtu.thanhtien of the non-deleted vouchers with this sohd to the sum of their
        /// non-deleted pshdxn lines. With no such lines SUM returns NULL, so thanhtien becomes
        /// NULL. Errors are shown, not thrown.
        /// </summary>
        public void SyncCT_HD(string pSoHD)
        {
            string sSQL = "";

            try
            {
                sSQL += " update current.chungtu a ";
                sSQL += " \tset thanhtien = ( ";
                sSQL += " \tselect sum(thanhtien) as thanhtien ";
                sSQL += "     from current.pshdxn b ";
                sSQL += "     where sohd = :sohd and COALESCE(xoa,0) =0) ";
                sSQL += " where COALESCE(a.sohd,'') = :sohd ";
                sSQL += " and COALESCE(a.xoa,0) = 0 ";
                NpgsqlCommand cm = new NpgsqlCommand(sSQL, bsConn);
                cm.Parameters.AddWithValue("sohd", pSoHD ?? "");
                cm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi đồng bộ", ex);
            }
        }

        public double GetTienDM(string pMaCLS)
        {
            double tiendm = 0;
            string sSQL = "";

            try
            {
                sSQL += " select COALESCE(tiendm,0) as tiendm ";

                sSQL += " from current.dmcls ";

                sSQL += " where macls = :macls ";

                sSQL += " and COALESCE(sudung,0) = 1 ";

                NpgsqlCommand cm = new NpgsqlCommand(sSQL, bsConn);
                cm.Parameters.Add("macls", NpgsqlDbType.Varchar).Value = pMaCLS;
                tiendm = Convert.ToDouble(cm.ExecuteScalar());
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi đồng bộ", ex);
            }

            return tiendm;
        }

        public double GetTienChiDinh(string pIDChiDinh)
        {
            double thanhtien = 0;
            string sSQL = "";

            try
            {
                sSQL = "";

                sSQL += " select sum(xuat-tra) as thanhtien ";

                sSQL += " from ( ";

                sSQL += "    select case when loaixn in ('xbb') then thanhtien else 0 end as xuat, ";

                sSQL += "    case when loaixn in ('nkt','ttt','tto') then thanhtien else 0 end as tra ";

                sSQL += "    from current.chungtu where idchidinh = :idchidinh  and COALESCE(xoa,0) = 0 ";

                sSQL += "    ) as dm ";

                NpgsqlCommand cm = new NpgsqlCommand(sSQL, bsConn);
                cm.Parameters.Add("idchidinh", NpgsqlDbType.Varchar).Value = pIDChiDinh;
                thanhtien = Convert.ToDouble(cm.ExecuteScalar());
            }
            catch (Exception)
            {
            }

            return thanhtien;
        }

        /// <summary>
        /// Allocates the next prescription code for year book pNamKT. It takes the first active
        /// book (sudung 1, ngungsd 0, counter below denso) in kyhieu order, adds 1 to sohientai,
        /// writes the counter back, and returns pMaBV + upper-cased kyhieu + 6-digit number + "-" +
        /// pLoaiToa. For example, sohientai 41, kyhieu "a", pMaBV "M1" and pLoaiToa "c" give
        /// "M1A000042-c".
        /// </summary>
        public string getMatoathuoc(string pNamKT, string pMaBV, string pLoaiToa)
        {
            string matoathuoc = "";
            string sSQL = "";

            try
            {
                sSQL = "";
                sSQL += " SELECT * ";
                sSQL += " FROM current.quyenmatoathuoc ";
                sSQL += " WHERE quyen = :namkt ";
                sSQL += "   AND COALESCE(sudung,0) = 1 AND COALESCE(ngungsd,0) = 0 ";
                sSQL += "   AND sohientai::numeric < denso::numeric ";
                sSQL += "   ORDER BY kyhieu ";
                sSQL += " LIMIT 1 ";

                NpgsqlCommand cmRow = new NpgsqlCommand(sSQL, bsConn);
                cmRow.Parameters.AddWithValue("namkt", pNamKT ?? "");
                // Returns an empty Hashtable when no book qualifies. That case goes to the else
                // branch, which opens a new book through capQuyenmoi with pCapMoi 1 and returns
                // that book's first code, 000001.
                Hashtable tb = GetOneRowCmd(cmRow);

                if (tb.Count > 0)
                {
                    // PadLeft only widens to six digits and never truncates, e.g. 7 becomes
                    // "000007".
                    matoathuoc = (Convert.ToInt32(tb["sohientai"]) + 1).ToString().PadLeft(6, '0');

                    // Reaching 999999 stores that value and sets ngungsd = 1, so later calls skip
                    // this book. A new book is then inserted with counter "000000", and this call
                    // still returns the 999999 code from the old book. getKyHieu runs after the
                    // update, so its row count includes the closed book.
                    if (Convert.ToInt32(matoathuoc) == 999999)
                    {
                        sSQL = "";
                        sSQL += " UPDATE current.quyenmatoathuoc SET sohientai = :sohientai, ngungsd = 1";
                        sSQL += " WHERE quyen = :namkt  ";
                        sSQL += "   AND COALESCE(sudung,0) = 1 AND COALESCE(ngungsd,0) = 0 ";
                        sSQL += "   AND kyhieu = :kyhieu ";
                        NpgsqlCommand cm = new NpgsqlCommand(sSQL, bsConn);
                        cm.Parameters.AddWithValue("namkt", pNamKT);
                        cm.Parameters.AddWithValue("sohientai", matoathuoc);
                        cm.Parameters.AddWithValue("kyhieu", (tb["kyhieu"]?.ToString() ?? ""));
                        cm.ExecuteNonQuery();

                        //Cap quyen moi
                        string kq = capQuyenmoi(pNamKT, pMaBV, pLoaiToa, 0, getKyHieu(pNamKT));
                    }
                    else
                    {
                        sSQL = "";
                        sSQL += " UPDATE current.quyenmatoathuoc SET sohientai = :sohientai ";
                        sSQL += " WHERE quyen = :namkt ";
                        sSQL += "   AND COALESCE(sudung,0) = 1 AND COALESCE(ngungsd,0) = 0 ";
                        sSQL += "   AND kyhieu = :kyhieu ";
                        NpgsqlCommand cm = new NpgsqlCommand(sSQL, bsConn);
                        cm.Parameters.AddWithValue("namkt", pNamKT);
                        cm.Parameters.AddWithValue("sohientai", matoathuoc);
                        cm.Parameters.AddWithValue("kyhieu", (tb["kyhieu"]?.ToString() ?? ""));
                        cm.ExecuteNonQuery();
                    }

                    matoathuoc = pMaBV + (tb["kyhieu"]?.ToString() ?? "").ToUpper() + matoathuoc + "-" + pLoaiToa;
                }
                else
                {
                    /*Tao moi quyen cap toa thuoc */
                    matoathuoc = capQuyenmoi(pNamKT, pMaBV, pLoaiToa, 1, getKyHieu(pNamKT));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return matoathuoc;
        }

        /// <summary>
        /// Makes the symbol for a new book: the number of existing rows for the year plus the last
        /// digit of pNamKT. For example, "2024" with 2 rows gives "6". An empty pNamKT makes Last()
        /// throw, and a non-digit last character makes Convert.ToInt16 throw, both before the try
        /// block.
        /// </summary>
        private string getKyHieu(string pNamKT)
        {
            string kyhieu = pNamKT.ToString().Last().ToString();
            int sodong = Convert.ToInt16("0" + pNamKT.ToString().Last().ToString());
            try
            {
                string sSQL = "";
                sSQL += " SELECT * ";
                sSQL += " FROM current.quyenmatoathuoc ";
                sSQL += " WHERE quyen = :namkt ";
                NpgsqlCommand cm = new NpgsqlCommand(sSQL, bsConn);
                cm.Parameters.AddWithValue("namkt", pNamKT);
                DataTable dt = GetTableCmd(cm);
                kyhieu = (dt.Rows.Count + sodong).ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return kyhieu;
        }

        /// <summary>
        /// Moves character a forward by indice code points, e.g. ('c', 2) gives "e" and ('a', 1)
        /// gives "b". A '9' always gives "a" whatever indice is.
        /// </summary>
        public string GetNextAlphabetLetter(int indice, char a)
        {
            string s = "";
            try
            {
                if (a != '9')
                    s = ((char)(a += (char)indice)).ToString();
                else
                    s = "a";
            }
            catch (Exception)
            {
                s = "a";
            }
            return s;
        }

        /// <summary>
        /// Inserts a new book row for pNamKT with kyhieu pkyHieu, range 000001 to 999999, sudung 1
        /// and ngungsd 0. It returns the code built from pkyHieu and the starting counter. With
        /// pCapMoi 1 the counter starts at 000001, and that code is the one handed out. Otherwise
        /// it starts at 000000, so the next getMatoathuoc call yields 000001.
        /// </summary>
        private string capQuyenmoi(string pNamKT, string pMaBV, string pLoaiToa, int pCapMoi, string pkyHieu)
        {
            string matoathuoc = "000000";
            if (pCapMoi == 1)
                matoathuoc = "000001";
            string kq = "";
            string sSQL = "";
            try
            {
                sSQL = "";
                sSQL += " SELECT max(kyhieu) as kyhieu  ";
                sSQL += " FROM current.quyenmatoathuoc ";
                sSQL += " WHERE quyen = :namkt ";

                NpgsqlCommand cmRow = new NpgsqlCommand(sSQL, bsConn);
                cmRow.Parameters.AddWithValue("namkt", pNamKT ?? "");
                Hashtable tb = GetOneRowCmd(cmRow);

                // max(kyhieu) only picks the branch, and all three branches insert the same row.
                // Convert.ToChar on a string needs exactly one character, so a stored symbol of
                // two or more characters throws, and the catch rethrows it.
                if (tb.Count > 0 && (tb["kyhieu"]?.ToString() ?? "") != "")
                {
                    char lastChar = Convert.ToChar(tb["kyhieu"]);
                    bool is_number = Char.IsNumber(lastChar);
                    if (is_number)
                    {
                        sSQL = "";
                        sSQL += " INSERT INTO current.quyenmatoathuoc(quyen, kyhieu, tuso, denso, sohientai, sudung, ngungsd) ";
                        sSQL += " VALUES(:namkt, :kyhieu, '000001', '999999', '" + matoathuoc + "', 1, 0) ";
                        NpgsqlCommand cm = new NpgsqlCommand(sSQL, bsConn);
                        cm.Parameters.AddWithValue("namkt", pNamKT ?? "");
                        cm.Parameters.AddWithValue("kyhieu", pkyHieu ?? "");
                        cm.ExecuteNonQuery();

                        kq = pMaBV + pkyHieu.ToUpper() + matoathuoc + "-" + pLoaiToa;

                    }
                    else
                    {
                        string charLetter = GetNextAlphabetLetter(1, lastChar);

                        sSQL = "";
                        sSQL += " INSERT INTO current.quyenmatoathuoc(quyen, kyhieu, tuso, denso, sohientai, sudung, ngungsd) ";
                        sSQL += " VALUES(:namkt, :kyhieu, '000001', '999999', '" + matoathuoc + "', 1, 0) ";
                        NpgsqlCommand cm = new NpgsqlCommand(sSQL, bsConn);
                        cm.Parameters.AddWithValue("namkt", pNamKT ?? "");
                        cm.Parameters.AddWithValue("kyhieu", pkyHieu ?? "");
                        cm.ExecuteNonQuery();

                        kq = pMaBV + pkyHieu.ToUpper() + matoathuoc + "-" + pLoaiToa;
                    }
                }
                else
                {
                    sSQL = "";
                    sSQL += " INSERT INTO current.quyenmatoathuoc(quyen, kyhieu, tuso, denso, sohientai, sudung, ngungsd) ";
                    sSQL += " VALUES(:namkt, :kyhieu,'000001', '999999', '" + matoathuoc + "', 1, 0) ";
                    NpgsqlCommand cm = new NpgsqlCommand(sSQL, bsConn);
                    cm.Parameters.AddWithValue("namkt", pNamKT ?? "");
                    cm.Parameters.AddWithValue("kyhieu", pkyHieu ?? "");
                    cm.ExecuteNonQuery();

                    kq = pMaBV + pkyHieu.ToUpper() + matoathuoc + "-" + pLoaiToa;

                }

            }
            catch (Exception)
            {
                throw;
            }
            return kq;
        }

        /// <summary>
        /// Sends two UPDATE statements in one command under its own transaction. It writes the same
        /// maicdp and kqcdoanp to the qtdieutri row matched by mabn, maba, makb and iddienbien, and
        /// to the bnnoitru rows matched by mabn, maba and makb. Both statements commit together or
        /// are rolled back and rethrown together.
        /// </summary>
        public void updateQTDIEU(string mabn, string maba, string makb, string pIDDienBien, string pMaICDP, object pKQCDOANP)
        {
            NpgsqlTransaction pTrans = bsConn.BeginTransaction();
            string sSQL = "";
            try
            {
                sSQL = "";
                sSQL += " UPDATE current.qtdieutri SET ";
                sSQL += "        maicdp      =  :maicdp, ";
                sSQL += "        kqcdoanp    =  :kqcdoanp";
                sSQL += " WHERE mabn = :mabn";
                sSQL += "   AND maba = :maba";
                sSQL += "   AND makb = :makb";
                sSQL += "   AND iddienbien = :iddienbien";
                sSQL += ";";
                sSQL += " UPDATE current.bnnoitru SET ";
                sSQL += "        maicdp      =  :maicdp, ";
                sSQL += "        kqcdoanp    =  :kqcdoanp";
                sSQL += " WHERE mabn = :mabn";
                sSQL += "   AND maba = :maba";
                sSQL += "   AND makb = :makb";
                NpgsqlCommand cm = new NpgsqlCommand(sSQL, bsConn);
                cm.Parameters.AddWithValue("maicdp", pMaICDP ?? "");
                // The diagnosis result object is stored as its string form, and null becomes "".
                cm.Parameters.AddWithValue("kqcdoanp", pKQCDOANP != null ? pKQCDOANP.ToString() ?? "" : "");
                cm.Parameters.AddWithValue("mabn", mabn ?? "");
                cm.Parameters.AddWithValue("maba", maba ?? "");
                cm.Parameters.AddWithValue("makb", makb ?? "");
                cm.Parameters.AddWithValue("iddienbien", pIDDienBien ?? "");
                cm.Transaction = pTrans;
                cm.ExecuteNonQuery();

                pTrans.Commit();
            }
            catch (Exception ex)
            {
                pTrans.Rollback();
                throw ex;
            }
        }

        #region Da can kho - tam xuat - reset
        /// <summary>
        /// Returns the temporary rows of one sohd whose da_can_kho flag equals da_can_kho, treating
        /// a null flag as 0. giaxuat is renamed giaban in the result. The flag is an int, so it is
        /// written into the SQL text as digits.
        /// </summary>
        public DataTable get_tkdatatemp(string pSoHD, string pTenMayWin, int da_can_kho)
        {
            DataTable dtb = new DataTable();
            try
            {
                string sql = " ";
                sql += " SELECT mahh, sohd, giavat, giaxuat as giaban, handung, solo, soluong, COALESCE(da_can_kho,0) as da_can_kho, trangthai, change  ";
                sql += " FROM current.tkdatatemp ";
                sql += " WHERE COALESCE(sohd,'') = :sohd ";
                sql += "       AND COALESCE(da_can_kho,0) = " + da_can_kho.ToString();

                NpgsqlCommand cm = new NpgsqlCommand(sql, bsConn);
                cm.Parameters.AddWithValue("sohd", pSoHD ?? "");
                dtb = GetTableCmd(cm);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtb;
        }

        /// <summary>
        /// Selects the same columns as get_tkdatatemp, filtered instead by machine, tutruc, month,
        /// year, loaixn and flag. Each text key is compared through COALESCE, so a null column
        /// matches an empty argument.
        /// </summary>
        private DataTable reset_tkdatatemp(string pTenmay, string pMaKhoTuTruc, string pThangKT, string pNamKT, int pDaCanKho, string pLoaiXN)
        {
            DataTable dtb = new DataTable();
            try
            {
                string sql = " ";
                sql += " SELECT mahh, sohd, giavat, giaxuat as giaban, handung, solo, soluong, COALESCE(da_can_kho,0) as da_can_kho, trangthai, change  ";
                sql += " FROM current.tkdatatemp ";
                sql += " WHERE COALESCE(tenmay,'') = :tenmay ";
                sql += "       AND COALESCE(tutruc,'') = :tutruc ";
                sql += "       AND COALESCE(thangkt,'') = :thangkt ";
                sql += "       AND COALESCE(namkt,'') = :namkt ";
                sql += "       AND COALESCE(loaixn,'') = :loaixn ";
                sql += "       AND COALESCE(da_can_kho,0) = " + pDaCanKho.ToString();

                NpgsqlCommand cm = new NpgsqlCommand(sql, bsConn);
                cm.Parameters.AddWithValue("tenmay", pTenmay ?? "");
                cm.Parameters.AddWithValue("tutruc", pMaKhoTuTruc ?? "");
                cm.Parameters.AddWithValue("thangkt", pThangKT ?? "");
                cm.Parameters.AddWithValue("namkt", pNamKT ?? "");
                cm.Parameters.AddWithValue("loaixn", pLoaiXN ?? "");
                dtb = GetTableCmd(cm);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtb;
        }
        #endregion



        #region Reset tam xuat
        /// <summary>
        /// Reverses temporary stock entries for one machine, month, year and loaixn. The rows are
        /// read up front. Then, inside one transaction, each row goes to CNTonKho and DeleteTemp is
        /// called for its sohd. A row with da_can_kho 0 passes its quantity negated (soluong 5
        /// becomes -5), and any other flag passes it unchanged. Any failure rolls back all rows and
        /// rethrows.
        /// </summary>
        public void reset_TamXuat(string pTenmay, string pTenmaywin, string pThangKT, string pNamKT, int pDaCanKho, string pLoaiXN)
        {
            DataTable dtb = new DataTable();
            NpgsqlTransaction oTransaction = bsConn.BeginTransaction();
            try
            {
                dtb = reset_tkdatatemp_tamxuat(pTenmay, pTenmaywin, pThangKT, pNamKT, pDaCanKho, pLoaiXN);

                if (dtb.Rows.Count > 0)
                {
                    // The loop walks the rows already loaded into dtb, so deletes made during the
                    // loop do not change which rows it visits.
                    foreach (DataRow dr in dtb.Rows)
                    {
                        string pKhoCP = dr["khocp"]?.ToString() ?? "";
                        string pSoHD = dr["sohd"]?.ToString() ?? "";
                        string pMaHH = dr["mahh"]?.ToString() ?? "";
                        double pGiaVat = Convert.ToDouble(dr["giavat"]);
                        double pGiaxuat = Convert.ToDouble(dr["giaxuat"]);
                        string pHanDung = dr["handung"]?.ToString() ?? "";
                        string pSolo = dr["solo"]?.ToString() ?? "";
                        string pVisa = dr["visa"]?.ToString() ?? "";
                        double pSoluong = 0;
                        if (Convert.ToInt16(dr["da_can_kho"]) == 0)
                            pSoluong = -Convert.ToDouble(dr["soluong"]);
                        else
                            pSoluong = Convert.ToDouble(dr["soluong"]);
                        CNTonKho(pKhoCP, pSoHD, pMaHH, pGiaVat, pGiaxuat, pHanDung, pSoluong, pSolo, true, oTransaction);
                        DeleteTemp(pSoHD, oTransaction);
                    }
                }
                oTransaction.Commit();
            }
            catch (Exception ex)
            {
                oTransaction.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Returns temporary rows whose tutruc is null or empty for the given machine, month, year
        /// and loaixn, with either flag value. COALESCE turns a null flag into 0, so
        /// reset_TamXuat's Convert.ToInt16 never meets DBNull.
        /// </summary>
        private DataTable reset_tkdatatemp_tamxuat(string pTenmay, string pTenmaywin, string pThangKT, string pNamKT, int pDaCanKho, string pLoaiXN)
        {
            DataTable dtb = new DataTable();
            try
            {
                string sql = " ";
                sql += " SELECT sohd, mahh, giavat, giaxuat, handung, solo, visa, soluong, tenmay, tenmaywin, loaixn, khocp, thangkt, namkt, COALESCE(da_can_kho,0) as da_can_kho  ";
                sql += " FROM current.tkdatatemp ";
                sql += " WHERE COALESCE(tenmay,'') = :tenmay ";
                sql += "       AND COALESCE(tutruc,'') = '' ";
                sql += "       AND COALESCE(thangkt,'') = :thangkt ";
                sql += "       AND COALESCE(namkt,'') = :namkt ";
                sql += "       AND COALESCE(loaixn,'') = :loaixn ";

                NpgsqlCommand cm = new NpgsqlCommand(sql, bsConn);
                cm.Parameters.AddWithValue("tenmay", pTenmay ?? "");
                cm.Parameters.AddWithValue("thangkt", pThangKT ?? "");
                cm.Parameters.AddWithValue("namkt", pNamKT ?? "");
                cm.Parameters.AddWithValue("loaixn", pLoaiXN ?? "");
                dtb = GetTableCmd(cm);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtb;
        }
        #endregion













        #region Da trung o tren
        /// <summary>
        /// Reads the quantity of the uncounted (da_can_kho 0) temporary row matching all six keys.
        /// With no row, ExecuteScalar returns null and the result is 0. Plain = comparisons mean a
        /// row with a null handung or solo never matches, and prices must match exactly as doubles.
        /// </summary>
        private double getTKdata(string sohd, string mahh, double giavat, double giaxuat, string handung, string solo)
        {
            string sSQL = " ";
            double soluong = 0;
            try
            {
                sSQL = "";
                sSQL += " SELECT soluong ";
                sSQL += " FROM CURRENT.tkdatatemp ";
                sSQL += " WHERE sohd = :sohd ";
                sSQL += "     AND mahh = :mahh ";
                sSQL += "     AND giavat = :giavat ";
                sSQL += "     AND giaxuat = :giaxuat ";
                sSQL += "     AND handung = :handung ";
                sSQL += "     AND solo = :solo ";
                sSQL += "     AND COALESCE(da_can_kho,0) = 0 ";

                NpgsqlCommand cm = new NpgsqlCommand(sSQL, bsConn);
                cm.Parameters.AddWithValue(":sohd", sohd);
                cm.Parameters.AddWithValue(":mahh", mahh);
                cm.Parameters.AddWithValue(":giavat", giavat);
                cm.Parameters.AddWithValue(":giaxuat", giaxuat);
                cm.Parameters.AddWithValue(":handung", handung);
                cm.Parameters.AddWithValue(":solo", solo);
                soluong = Convert.ToDouble(cm.ExecuteScalar());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return soluong;
        }

        /// <summary>
        /// Deletes rows from the table named by clsTableName.T_bangtemp. Besides mahh, sohd and
        /// ngaylv, it matches on the instance fields strTenMay, sTenMayWin, strMaKhoa, strMaKhoCP
        /// and strLoaixn, which must be set before the call. loaixn is compared upper-cased on both
        /// sides, and a null strLoaixn throws at ToUpper.
        /// </summary>
        private void deleteTemp(string pMahh, string pSoHD, DateTime pNgayLV, string pTrangThai, string pChange, NpgsqlTransaction pTrans)
        {

            string sql = "DELETE " +
                    "FROM " + clsTableName.T_bangtemp +
                    " where mahh   = :mahh" +
                    "   and  sohd   = :sohd" +
                    "   and  tenmay   = :tenmay" +
                    "   and  tenmaywin   = :tenmaywin" +
                    "   and  madv   = :madv" +
                    "   and  khocp   = :khocp" +
                    "   and  upper(loaixn) = :loaixn" +
                    "   and  ngaylv = :ngaylv ";
            NpgsqlCommand cm = new NpgsqlCommand(sql, bsConn);
            cm.Parameters.AddWithValue("mahh", pMahh ?? "");
            cm.Parameters.AddWithValue("sohd", pSoHD ?? "");
            cm.Parameters.AddWithValue("tenmay", strTenMay ?? "");
            cm.Parameters.AddWithValue("tenmaywin", sTenMayWin ?? "");
            cm.Parameters.AddWithValue("madv", strMaKhoa ?? "");
            cm.Parameters.AddWithValue("khocp", strMaKhoCP ?? "");
            cm.Parameters.AddWithValue("loaixn", strLoaixn.ToUpper());
            // ngaylv is bound with the Date type, so the comparison is against a date value.
            cm.Parameters.Add("ngaylv", NpgsqlDbType.Date).Value = pNgayLV;
            cm.Transaction = pTrans;
            cm.ExecuteNonQuery();
        }

        /// <summary>
        /// Deletes the temporary rows matching the same six keys getTKdata uses, but without its
        /// da_can_kho = 0 condition, so rows with any flag value are removed. It runs inside the
        /// caller's transaction and rethrows any error.
        /// </summary>
        private void deleteTemp(string sohd, string mahh, double giavat, double giaxuat, string handung, string solo, NpgsqlTransaction pTrans)
        {
            string sSQL = " ";
            try
            {
                sSQL = "";
                sSQL += " DELETE ";
                sSQL += " FROM CURRENT.tkdatatemp ";
                sSQL += " WHERE sohd = :sohd ";
                sSQL += "     AND mahh = :mahh ";
                sSQL += "     AND giavat = :giavat ";
                sSQL += "     AND giaxuat = :giaxuat ";
                sSQL += "     AND handung = :handung ";
                sSQL += "     AND solo = :solo ";
                NpgsqlCommand cm = new NpgsqlCommand(sSQL, bsConn);
                cm.Parameters.AddWithValue(":sohd", sohd);
                cm.Parameters.AddWithValue(":mahh", mahh);
                cm.Parameters.AddWithValue(":giavat", giavat);
                cm.Parameters.AddWithValue(":giaxuat", giaxuat);
                cm.Parameters.AddWithValue(":handung", handung);
                cm.Parameters.AddWithValue(":solo", solo);
                cm.Transaction = pTrans;
                cm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion






        #region Gui Toa thuoc tru tra
        /// <summary>
        /// Lists the non-deleted prescription lines of one voucher, ordered by stt, with drug name,
        /// unit, route and note. The dose fields sang, trua, chieu and toi are read as 0 when null.
        /// sllan counts how many of the four are above zero, e.g. sang 1, trua 0, chieu 0, toi 2
        /// gives 2. The xn.xoa = 0 test in WHERE drops headers that have no pshdxn line.
        /// </summary>
        public DataTable GetToaThuocEMR(string sohd)
        {
            DataTable dtb = new DataTable();
            try
            {
                string sql = " SELECT xn.stt, xn.mahh, dm.tenhh, " +
                                "COALESCE(((CASE WHEN COALESCE(xn.sang,0) > 0 THEN 1 ELSE 0 END) +\r\n                                (CASE WHEN COALESCE(xn.trua,0) > 0 THEN 1 ELSE 0 END) +\r\n                                (CASE WHEN COALESCE(xn.chieu,0) > 0 THEN 1 ELSE 0 END) +\r\n                                (CASE WHEN COALESCE(xn.toi,0) > 0 THEN 1 ELSE 0 END)),1) as sllan,\r\n" +
                                "COALESCE(xn.sang,0) as sang,\r\n" +
                                "COALESCE(xn.trua,0) as trua,\r\n" +
                                "COALESCE(xn.chieu,0) as chieu,\r\n" +
                                "COALESCE(xn.toi,0) as toi,\r\n" +
                                "dm.dvt, COALESCE(dd.duongdung,'') AS duongdung, COALESCE(xn.cachuong,'') as ghichu, xn.madt\r\n" +
                                "FROM current.chungtu ct \r\n" +
                                "LEFT JOIN current.pshdxn xn ON xn.sohd = ct.sohd\r\n" +
                                "INNER JOIN current.dmthuoc dm ON dm.mahh = xn.mahh\r\n" +
                                "LEFT JOIN current.dmduongdung dd ON dd.madd = dm.madd\r\n" +
                                "WHERE\r\n" +
                                "ct.xoa = 0 AND xn.xoa = 0 AND ct.sohd = :sohd\r\n" +
                                "ORDER BY xn.stt";

                NpgsqlCommand cm = new NpgsqlCommand(sql, bsConn);
                cm.Parameters.AddWithValue("sohd", sohd ?? "");
                dtb = GetTableCmd(cm);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtb;
        }

       
        #endregion

        /// <summary>
        /// Runs cm and loads every result row into a new DataTable. DbDataAdapter.Fill opens a
        /// closed connection and closes it afterwards, and leaves an already open connection open.
        /// </summary>
        private DataTable GetTableCmd(NpgsqlCommand cm)
        {
            DataTable dtb = new DataTable();
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cm);
            da.Fill(dtb);
            return dtb;
        }

        /// <summary>
        /// Copies the first result row into a Hashtable keyed by column name. An empty result gives
        /// an empty table, which callers detect through Count. Null columns are stored as
        /// DBNull.Value, whose ToString() is "".
        /// </summary>
        private Hashtable GetOneRowCmd(NpgsqlCommand cm)
        {
            Hashtable tb = new Hashtable();
            DataTable dtb = GetTableCmd(cm);
            if (dtb.Rows.Count > 0)
            {
                foreach (DataColumn dc in dtb.Columns)
                    tb[dc.ColumnName] = dtb.Rows[0][dc];
            }
            return tb;
        }
    }

}
