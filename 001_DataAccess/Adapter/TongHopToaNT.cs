/*
 * Reads and updates PostgreSQL voucher headers (chungtu) and their item lines (pshdxn) for one
 * department or store, within the month and year fixed by the constructor. The read methods build
 * SQL text with named parameters and fill a DataTable. The write methods stamp rows with a
 * ttchinhtoa value and put a machine name or a number into soctnb, then later clear or renumber
 * them. Each public write method opens a transaction on the shared connection, calls a private
 * overload that updates chungtu and then pshdxn with the same filter, and commits or rolls back.
 * Comma-separated lists go through SplitInList and are bound as arrays for ANY(...).
 */
using System;
using LibraryApp;
using System.Data;
using Npgsql;
using System.Windows.Forms;

namespace DataAccess.Adapter
{
    /// <summary>
    /// Every query runs on bsConn, inherited from PgFunctions. GetCC, the transaction wrappers and
    /// the EXISTS checks call BeginTransaction or ExecuteScalar on it directly, so the connection
    /// must already be open before they are used.
    /// </summary>
    public class TongHopToaNTAdapter : PgFunctions
    {
        /// <summary>
        /// The month and year are bound as :thangkt and :namkt in GetChungTu, GetDsChungTuTraLai,
        /// GetNKyToaNT, GetSP and UpdateSoCTNBGreat6. Other methods take the period as arguments
        /// instead.
        /// </summary>
        private string strThang = "";
        private string strNam = "";
        /// <summary>
        /// Bound as :khole in GetNKyToaNT and GetSP.
        /// </summary>
        private string strMaKhoCP = "";
        private string strMaKhoCPCha = "";


        /// <summary>
        /// The connection comes from the static ClsConnection.conn, so this adapter works on the
        /// same connection object as any other code that reads that field.
        /// </summary>
        public TongHopToaNTAdapter(string pThang, string pNam, string pMaKhoCP, string pMaKhoCPCha)
        {
            bsConn = ClsConnection.conn;
            strThang = pThang;
            strNam = pNam;
            strMaKhoCP = pMaKhoCP;
            strMaKhoCPCha = pMaKhoCPCha;
        }
        
        /// <summary>
        /// Lay Danh Sach Khoa
        /// </summary>
        /// <returns></returns>
        public DataTable GetDmKhoa()
        {
            // Only rows with loaidv 1 and khoaduoc 4 are returned. A null xoa counts as not
            // deleted, the same as 0. Rows are sorted by madv.
            string pSQL = "  select madv, tendv from current.dmdonvi " +
                          "  where loaidv   = 1 " +
                          "    and khoaduoc = 4 " +
                          "    and coalesce(xoa,0) = 0 " +
                          "  order by madv ";
            return GetTable("", pSQL);
        }

        /// <summary>
        /// Lay Danh Sach 
        /// </summary>
        /// <returns></returns>
        public DataTable GetDMKhoQL()
        {
            // The description is upper-cased in SQL and returned under the column name tenkho.
            string pSQL = " SELECT kho, upper(diengiai) as tenkho FROM current.dmloaikhoql ORDER BY kho";
            return GetTable(pSQL);
        }

        /// <summary>
        /// Lay cc trong danh muc dmdonvi
        /// </summary>
        /// <param name="pMaKhoa"></param>
        /// <returns></returns>
        public string GetCC(string pMaKhoa)
        {
            // coalesce turns a null cc into 0. It does not help when madv matches no row with
            // loaidv 1.
            string pSQL = "  select coalesce(cc,0) as cc from current.dmdonvi " +
                          "  where loaidv   = 1 " +
                          " and madv = :madv";
            NpgsqlCommand pCommand = new NpgsqlCommand(pSQL, bsConn);
            pCommand.Parameters.AddWithValue("madv", pMaKhoa);
            // With no matching row ExecuteScalar returns null, and null + "" gives "", not "0".
            // Callers such as GetChungTu only test for "1", so both cases fall to the non-"1"
            // branch.
            return pCommand.ExecuteScalar() + "";
        }

        /// <summary>
        /// So TH lon hon 6 thi se set lai bang rong
        /// </summary>
        public void UpdateSoCTNBGreat6(string pmadv, string ptenmay)
        {
            // The private overload receives the constructor's month and year. Any exception rolls
            // back both of its UPDATE statements and is thrown again to the caller.
            NpgsqlTransaction pTrans = bsConn.BeginTransaction();
            try
            {
                UpdateSoCTNBGreat6(pTrans, strThang, strNam, pmadv, ptenmay);
                pTrans.Commit();
            }
            catch (Exception ex)
            {
                pTrans.Rollback();
                throw (ex);
            }
        }

        /// <summary>
        /// Lay Danh Sach Chung Tu Theo Khoa
        /// </summary>
        /// <param name="pMadv"></param>
        /// <param name="pChuaIn"></param>
        /// <returns></returns>
        public DataTable GetChungTu(string pToaXV, string pCC, string pMadv, DateTime pNgayLV, int pChuaIn, int pChinhToa)
        {
            // The base filter keeps xbb vouchers of the constructor's period for pMadv that are
            // not deleted and have toatutruc 0. It also requires dain 0, or dain 1 with
            // ngayth_khoa filled. chon is a constant false column for the caller to change. noitru
            // is shown as 'X' when the stored value is null or 0. ngayso is the yyyyMMdd digits
            // read as a number, so sorting it follows date order.
            string pSQL = "  select sohd,b.holot,b.ten,a.ngayhd, coalesce(a.dain,0) as dain,coalesce(a.ttchinhtoa,0) as ttchinhtoa," +
                          "        loaixn,         false as chon,a.soctnb, case when coalesce(a.noitru,0) = 0 then 'X' else '' end as noitru,         coalesce(a.kyhieu,'') as kyhieu, a.mabn, a.makh, " +
                          " cast(to_char(a.ngayhd,'yyyyMMdd') as numeric) as ngayso,coalesce(a.toaxv,0) as toaxv, a.taikhoan, a.madt,  case when tamkhoa = 1 then 'X' else '' end as tamkhoa  from " + clsTableName.T_chungtu + " a " +
                          "  left join current.dmbenhnhan b on a.mabn = b.mabn " +
                          "  where a.loaixn in ('xbb') " +
                          "    and coalesce(a.xoa,0) = 0 " +
                          "    and a.thangkt = :thangkt " +
                          "   and a.namkt = :namkt " +
                          "   and a.madv = :madv " +
                          "   and coalesce(a.toatutruc,0) = 0 " +
                          "   and (coalesce(a.dain,0) = 0 OR (coalesce(a.dain,0) = 1 "+ 
                          "     AND a.ngayth_khoa is not null))  ";

            // -1 turns this filter off. Any other value requires both dain and ttchinhtoa, with
            // null read as 0, to equal the two integers, which are written into the SQL text. For
            // example, pChuaIn 0 and pChinhToa 0 keep only rows where both are null or 0.
            if (pChuaIn != -1)
            {
                pSQL = pSQL + " and coalesce(dain,0) = " + pChuaIn + " and coalesce(ttchinhtoa,0) = " + pChinhToa;
            }

            // Only a department whose cc is "1" and a khocc parameter equal to "1" let rows with
            // noitru 0 through. Those are the rows whose noitru column shows 'X'. Every other
            // combination keeps only noitru 1.
            if (pCC == "1")//neu khoa co su dung cc
            {
                if (ClsThamSo.GetThamSo("khocc") != "1")//tham so = 1 hien thi tat ca hoa don co khoa cc
                {
                    pSQL = pSQL + " and coalesce(a.noitru,0) = 1 ";
                }
            }
            else
            {
                pSQL = pSQL + " and coalesce(a.noitru,0) = 1 ";
            }

            // An empty pToaXV applies no toaxv filter. "1" keeps toaxv 1. Any other non-empty
            // value keeps toaxv null or 0.
            if (pToaXV != "")
            {
                if (pToaXV == "1")
                {
                    pSQL = pSQL + " and coalesce(a.toaxv,0) = 1 ";
                }
                else
                {
                    pSQL = pSQL + " and coalesce(a.toaxv,0) = 0 ";

                }
            }

            pSQL += " order by a.soctnb asc, sohd asc ";
            // Only the three named placeholders in the text are bound. pNgayLV does not take part
            // in the query.
            NpgsqlCommand pCommand = new NpgsqlCommand(pSQL, bsConn);
            pCommand.Parameters.AddWithValue("thangkt", strThang);
            pCommand.Parameters.AddWithValue("namkt", strNam);
            pCommand.Parameters.AddWithValue("madv", pMadv);
            NpgsqlDataAdapter pAdapter = new NpgsqlDataAdapter();
            pAdapter.SelectCommand = pCommand;
            DataTable pDataTable = new DataTable();
            pAdapter.Fill(pDataTable);
            return pDataTable;
        }

        /// <summary>
        /// Lay Danh Sach Hóa Đơn Trả Lại và tổng hợp đã thể hiện lên phiếu tổng hợp
        /// </summary>
        /// <param name="pMadv"></param>
        /// <param name="pNgayLV"></param>
        /// <param name="pChuaIn"></param>
        /// <param name="pChinhToa"></param>
        /// <returns></returns>
        public DataTable GetDsChungTuTraLai(string pMadv, DateTime pNgayLV, int pChuaIn, int pChinhToa)
        {
            // The filters match GetChungTu, except that loaixn is nkt or tto and noitru must be 1.
            // kyhieu must be null or empty, and there is no cc or toaxv branch.
            string pSQL = "  select a.loaixn, sohd,a.makh, b.holot,b.ten,a.ngayhd,a.soctnb, " +
                          "         coalesce(a.dain,0) as dain, coalesce(a.ttchinhtoa,0) as ttchinhtoa, " +
                          "         false as chon, a.taikhoan " +
                          "  from " + clsTableName.T_chungtu + " a " +
                          "  left  join current.dmbenhnhan b on a.mabn = b.mabn " +
                          "  where a.loaixn IN ('nkt','tto')  " +
                          "    and coalesce(a.noitru,0) = 1 " +
                          "    and a.madv    = :madv " +
                          "   and a.thangkt = :thangkt " +
                          "   and a.namkt   = :namkt " +
                          "   and coalesce(a.kyhieu,'') = ''" +
                          "    and coalesce(a.xoa,0) = 0 " +
                          "    and coalesce(a.toatutruc,0) = 0 " +
                          "    and (coalesce(a.dain,0) = 0 OR (coalesce(a.dain,0) = 1 "+ 
                          "     AND a.ngayth_khoa is not null)) ";

            if (pChuaIn != -1)
            {//lọc chỉ lấy ra những phiếu đã lập hoặc chưa lập
                pSQL = pSQL + " and coalesce(dain,0) = " + pChuaIn + " and coalesce(ttchinhtoa,0) = " + pChinhToa;
            }
            pSQL += " order by a.soctnb asc, sohd asc ";

            NpgsqlCommand pCommand = new NpgsqlCommand(pSQL, bsConn);
            pCommand.Parameters.AddWithValue("madv", pMadv);
            pCommand.Parameters.AddWithValue("thangkt", strThang);
            pCommand.Parameters.AddWithValue("namkt", strNam);
            NpgsqlDataAdapter pAdapter = new NpgsqlDataAdapter();
            pAdapter.SelectCommand = pCommand;
            DataTable pDataTable = new DataTable();
            pAdapter.Fill(pDataTable);
            return pDataTable;
        }

        /// <summary>
        /// lay danh sách chúng từ để in  
        /// </summary>
        /// <param name="pMadv"></param>
        /// <returns></returns>
        public System.Data.DataTable GetNKyToaNT(string pMadv)
        {
            System.Data.DataTable pDataTable = new System.Data.DataTable();
            string pSQL = "";
            // Deleted rows are not filtered out. id joins sohd with xoa. xoa1 is true for xoa 1,
            // false for 0, and null for any other value, including null. The employee join
            // compares taikhoan case-insensitively, and hoten is null when no employee matches,
            // because || with null yields null.
            pSQL = "  select a.oid,a.sohd||a.xoa as id,sohd,b.holot,b.ten,a.ngayhd,            " +
                   "        case when a.xoa = 1 then true " +
                   "              when a.xoa = 0 then false end as xoa1,a.ngayxoa,a.taikhoan, " +
                   "         current.isnull(a.dain,0) as dain,loaixn,         a.soctnb,a.xoa,c.holot || ' ' || c.ten as hoten, " +
                   "         a.madv, d.tendv " +
                   "  from " + clsTableName.T_chungtu + " a " +
                   "  left join current.dmbenhnhan b on a.mabn = b.mabn " +
                   "  left join current.dmnhanvien c on upper(a.taikhoan) = upper(c.taikhoan) " +
                   "  left join current.dmdonvi    d on a.madv = d.madv " +
                   "  where a.loaixn in ('xbb') " +
                   "    and a.thangkt = :thangkt " +
                   "   and a.namkt   = :namkt " +
                   "   and a.noitru  = 1 " +
                   "   and a.khole   = :khole ";

            // The :madv condition and its parameter at the later check are added under the same
            // test, so the placeholder is never left unbound. An empty pMadv returns every
            // department for the store.
            if (pMadv != "")
            {
                pSQL = pSQL + " and a.madv = :madv";
            }

            NpgsqlCommand command = new NpgsqlCommand(pSQL, bsConn);
            command.Parameters.AddWithValue("thangkt", strThang);
            command.Parameters.AddWithValue("namkt", strNam);
            command.Parameters.AddWithValue("khole", strMaKhoCP);
            if (pMadv != "")
            {
                command.Parameters.AddWithValue("madv", pMadv);
            }
            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter();
            adapter.SelectCommand = command;
            adapter.Fill(pDataTable);
            return pDataTable;
        }

        public System.Data.DataTable GetSP()
        {
            System.Data.DataTable pDataTable = new System.Data.DataTable();
            string pSQL = "";
            // Returns item lines for the same month, year, store, noitru 1 and xbb filter as
            // GetNKyToaNT, with no department filter. Deleted lines are included, and xoa is
            // turned into a boolean the same way. Name and unit come from dmthuoc and are null
            // when mahh has no catalogue row.
            pSQL = "  select a.sohd,a.ngayhd,a.mahh,a.giavat,a.giaban,a.handung,a.soluong,a.ngayxoa,        " +
                   "         case when a.xoa = 1 then true " +
                   "              when a.xoa = 0 then false end as xoa, "+ 
                   "         b.tenhh,b.dvt,a.dain " +
                   "  from " + clsTableName.T_pshdxn + " a " +
                   "  left join current.dmthuoc b on a.mahh = b.mahh " +
                   "  where a.loaixn in ('xbb') " +
                   "    and a.thangkt = :thangkt " +
                   "   and a.namkt   = :namkt " +
                   "   and a.noitru  = 1 " +
                   "   and a.khole   = :khole ";

            NpgsqlCommand command = new NpgsqlCommand(pSQL, bsConn);
            command.Parameters.AddWithValue("thangkt", strThang);
            command.Parameters.AddWithValue("namkt", strNam);
            command.Parameters.AddWithValue("khole", strMaKhoCP);
            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter();
            adapter.SelectCommand = command;
            adapter.Fill(pDataTable);
            return pDataTable;
        }


        #region Them cac ham de Chinh Toa cho to nao Thanh Toan

        /// <summary>
        /// //cap nhat tinh trang chinh toa cua chung tu. =1 da tongh hop,=0 chua tong hop
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <param name="pGiaTri"></param>
        public void UpdateChinhToa(string pSoHD, int pGiaTri, string pNamKT, string pTenmay)
        {
            // Both tables are updated inside one transaction, so a failure on pshdxn also undoes
            // the change already made to chungtu.
            NpgsqlTransaction pTrans = bsConn.BeginTransaction();
            try
            {
                UpdateChinhToa(pSoHD, pGiaTri, pNamKT, pTenmay, pTrans);
                pTrans.Commit();
            }
            catch (Exception ex)
            {
                pTrans.Rollback();
                throw (ex);
            }
        }

        /// <summary>
        /// Dat lai so TH cua cac chung tu dang tong hop tren may co so TH khong hop le
        /// </summary>
        /// <param name="pTrans"></param>
        private void UpdateSoCTNBGreat6(NpgsqlTransaction pTrans, string thangkt, string namkt, string madv, string ptenmay)
        {
            try
            {
                string pSql = " ";
                // Clears soctnb, ngayth_khoa and ngayth and sets ttchinhtoa to 0 on xbb, nkt and
                // tto rows. The rows must still hold this machine's name in soctnb with ttchinhtoa
                // 4, dain 0 and noitru 1. A value of length 6 is skipped, the same length
                // GetMaxSoTH requires of a number, so a six-character machine name is never
                // matched. For example, a row stamped "PC01" (4 characters) is reset.
                pSql += " UPDATE current.chungtu SET soctnb = '', ttchinhtoa = 0, ngayth_khoa = null, ngayth = null ";
                pSql += " WHERE loaixn in ('xbb','nkt','tto') and coalesce(xoa, 0) = 0";
                pSql += "      and thangkt = :thangkt   and namkt = :namkt";
                pSql += "      and madv = :madv";
                pSql += "      and coalesce(toatutruc, 0) = 0";
                pSql += "      and coalesce(dain, 0) = 0";
                pSql += "      and coalesce(soctnb, '') = :tenmay";
                pSql += "      and coalesce(noitru, 0) = 1";
                pSql += "      and coalesce(ttchinhtoa, 0) = 4";
                pSql += "      and (length(coalesce(soctnb, '')) != 6 and length(coalesce(soctnb, '')) != 0)";
                NpgsqlCommand cmd = new NpgsqlCommand(pSql, bsConn, pTrans);
                cmd.Parameters.AddWithValue("thangkt", thangkt);
                cmd.Parameters.AddWithValue("namkt", namkt);
                cmd.Parameters.AddWithValue("madv", madv);
                cmd.Parameters.AddWithValue("tenmay", ptenmay);
                cmd.ExecuteNonQuery();

                //---------------------
                string pSql1 = "";
                // The same filter is applied to the item lines, so they end in the same state as
                // their headers.
                pSql1 += " UPDATE current.pshdxn SET soctnb = '', ttchinhtoa = 0,  ngayth_khoa = null, ngayth = null ";
                pSql1 += " WHERE loaixn in ('xbb','nkt','tto') and coalesce(xoa, 0) = 0";
                pSql1 += "      and thangkt = :thangkt   and namkt = :namkt";
                pSql1 += "      and madv = :madv";
                pSql1 += "      and coalesce(toatutruc, 0) = 0";
                pSql1 += "      and coalesce(dain, 0) = 0";
                pSql1 += "      and coalesce(soctnb, '') = :tenmay";
                pSql1 += "      and coalesce(noitru, 0) = 1";
                pSql1 += "      and coalesce(ttchinhtoa, 0) = 4";
                pSql1 += "      and (length(coalesce(soctnb, '')) != 6 and length(coalesce(soctnb, '')) != 0)";
                NpgsqlCommand cmd1 = new NpgsqlCommand(pSql1, bsConn, pTrans);
                cmd1.Parameters.AddWithValue("thangkt", thangkt);
                cmd1.Parameters.AddWithValue("namkt", namkt);
                cmd1.Parameters.AddWithValue("madv", madv);
                cmd1.Parameters.AddWithValue("tenmay", ptenmay);
                cmd1.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// //cap nhat tinh trang chinh toa cua chung tu. =1 da tongh hop,=0 chua tong hop
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <param name="pGiaTri"></param>
        /// <param name="pTrans"></param>
        private void UpdateChinhToa(string pSoHD, int pGiaTri, string pNamKT, string pTenMay, NpgsqlTransaction pTrans)
        {
            try
            {
                // pSoHD may be "('HD1','HD2')" or "HD1,HD2"; both give ["HD1","HD2"]. Matching
                // rows of year pNamKT get ttchinhtoa set to pGiaTri and soctnb set to the machine
                // name. UpdateSoCTNBGreat6 and ResetInvoice later match rows by that name. An
                // empty list binds an empty array, so ANY matches nothing and no row changes.
                string[] arrSoHD = SplitInList(pSoHD);
                string pSql = " UPDATE current.chungtu " +
                              " SET " +
                              "   ttchinhtoa = " + pGiaTri + ",   soctnb = :tenmay" +
                              " WHERE sohd = ANY(:sohd) " +
                              "  AND coalesce(xoa,0) = 0  " +
                              "   AND namkt = :namkt";
                NpgsqlCommand cmd = new NpgsqlCommand(pSql, bsConn, pTrans);
                cmd.Parameters.AddWithValue("tenmay", pTenMay);
                cmd.Parameters.AddWithValue("sohd", arrSoHD);
                cmd.Parameters.AddWithValue("namkt", pNamKT);
                cmd.ExecuteNonQuery();

                //Cap Nhat Pshdxn
                string pSql1 = " UPDATE current.pshdxn " +
                              " SET " +
                              "   ttchinhtoa = " + pGiaTri + ",   soctnb = :tenmay" +
                              " WHERE sohd = ANY(:sohd) " +
                              "  AND coalesce(xoa,0) = 0  " +
                              "   AND namkt = :namkt";
                NpgsqlCommand cmd1 = new NpgsqlCommand(pSql1, bsConn, pTrans);
                cmd1.Parameters.AddWithValue("tenmay", pTenMay);
                cmd1.Parameters.AddWithValue("sohd", arrSoHD);
                cmd1.Parameters.AddWithValue("namkt", pNamKT);
                cmd1.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// chinh toa mot chung tu, cap nhat lai bang trang thai trong hoa don nội trú, xử lý hết hàng
        /// </summary>
        /// <param name="pTrans"></param>
        public void XoaCTLinh(string pSoHD, int pGiaTri, string pMaKhoa, string pLoaiXN)
        {
            NpgsqlTransaction pTrans = bsConn.BeginTransaction();
            try
            {
                XoaCTLinh(pSoHD, pGiaTri, pMaKhoa, pLoaiXN, pTrans);
                pTrans.Commit();
            }
            catch (Exception ex)
            {
                pTrans.Rollback();
                throw (ex);
            }
        }

        /// <summary>
        /// chinh toa mot chung tu
        /// </summary>
        /// <param name="pTrans"></param>
        private void XoaCTLinh(string pSoHD, int pGiaTri, string pMaKhoa, string pLoaiXN, NpgsqlTransaction pTrans)
        {
            try
            {
                // Here the list is compared with soctnb, not sohd, so it holds values previously
                // written into soctnb. Matching rows of the department with a listed loaixn lose
                // soctnb and ngayth_khoa and get ttchinhtoa pGiaTri. A null loaixn becomes '' and
                // never matches, because SplitInList drops empty entries.
                string[] arrSoHD = SplitInList(pSoHD);
                string[] arrLoaiXN = SplitInList(pLoaiXN);
                string pSql = " UPDATE current.chungtu " +
                              " SET " +
                              "   ttchinhtoa = " + pGiaTri + "," +
                              "   soctnb = '',   ngayth_khoa = null" +
                              " WHERE soctnb = ANY(:soctnb) " +
                              "  AND coalesce(loaixn,'') = ANY(:loaixn) " +
                              "  AND coalesce(xoa,0) = 0  " +
                              "   AND madv = :madv";
                NpgsqlCommand cmd = new NpgsqlCommand(pSql, bsConn, pTrans);
                cmd.Parameters.AddWithValue("soctnb", arrSoHD);
                cmd.Parameters.AddWithValue("loaixn", arrLoaiXN);
                cmd.Parameters.AddWithValue("madv", pMaKhoa);
                cmd.ExecuteNonQuery();

                //CapNhat Pshdxn
                string pSql1 = " UPDATE current.pshdxn " +
                              " SET " +
                              "   ttchinhtoa = " + pGiaTri + "," +
                              "   soctnb = '',   ngayth_khoa = null" +
                              " WHERE soctnb = ANY(:soctnb) " +
                              "  AND coalesce(loaixn,'') = ANY(:loaixn) " +
                              "  AND coalesce(xoa,0) = 0  " +
                              "   AND madv = :madv";
                NpgsqlCommand cmd1 = new NpgsqlCommand(pSql1, bsConn, pTrans);
                cmd1.Parameters.AddWithValue("soctnb", arrSoHD);
                cmd1.Parameters.AddWithValue("loaixn", arrLoaiXN);
                cmd1.Parameters.AddWithValue("madv", pMaKhoa);
                cmd1.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        ///  kiem tra xem phieu tong hop da duoc in chua
        /// </summary>
        /// <param name="soctnb"></param>
        /// <returns></returns>
        public bool KTSoTHDaIn(string soctnb, DateTime pNgayTH, int noitru, string pMaKhoa, string pLoaiXN)
        {
            bool r = false;
            try
            {
                // True when a row with this soctnb, noitru, department and a listed loaixn has
                // non-zero dain and an ngayth_khoa on the same calendar day as pNgayTH. Day, month
                // and year are compared separately, so the time of day is ignored. xoa must be
                // exactly 0 here, so rows with a null xoa are not counted.
                string pSQL = " SELECT EXISTS( SELECT * FROM " + TNameParam.T_chungtu + " WHERE soctnb = :soctnb " +
                              "       AND noitru = :noitru " +
                              "       AND xoa = 0 " +
                              "       AND madv = :madv " +
                              "      AND coalesce(dain, 0) != 0 " +
                              "       AND coalesce(loaixn, '') = ANY(:loaixn)" +
                              "      AND date_part('day',  ngayth_khoa)= " + pNgayTH.Day + "" +
                              "      AND date_part('month',ngayth_khoa)= " + pNgayTH.Month + "" +
                              "      AND date_part('year', ngayth_khoa)= " + pNgayTH.Year + " ) ";

                NpgsqlCommand command = new NpgsqlCommand(pSQL, bsConn);
                command.Parameters.AddWithValue("soctnb", soctnb);
                command.Parameters.AddWithValue("noitru", noitru);
                command.Parameters.AddWithValue("madv", pMaKhoa);
                command.Parameters.AddWithValue("loaixn", SplitInList(pLoaiXN));
                // EXISTS always yields one boolean row, so ExecuteScalar never returns null here.
                r = Convert.ToBoolean(command.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return r;
        }

        /// <summary>
        /// Kiem tra du lieu gan co bi thay doi trong luc tien hanh khong
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <returns></returns>
        public bool KTChungTuDangTH(int pTTChinhToa, string pSoHD, int pNoiTru, string pNamKT)
        {
            bool r = false;
            try
            {
                // True when a non-deleted row with this sohd, noitru and year has ttchinhtoa 1, 4
                // or 5. The statement contains no :ttchinhtoa placeholder, so only sohd, noitru
                // and namkt affect the result.
                string pSQL = " SELECT EXISTS( SELECT * FROM " + TNameParam.T_chungtu +
                              " WHERE sohd = :sohd " +
                              "       AND noitru = :noitru " +
                              "       AND ttchinhtoa IN (1,4,5) " +
                              "       AND xoa = 0 " +
                              "       AND namkt = :namkt " +
                              "  ) ";

                NpgsqlCommand command = new NpgsqlCommand(pSQL, bsConn);
                command.Parameters.AddWithValue("sohd", pSoHD);
                command.Parameters.AddWithValue("ttchinhtoa", pTTChinhToa);
                command.Parameters.AddWithValue("noitru", pNoiTru);
                command.Parameters.AddWithValue("namkt", pNamKT);
                r = Convert.ToBoolean(command.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return r;
        }

        /// <summary>
        /// lay nhung hoa don yeu cau dang bi loi phieu tong hop
        /// Vấn đề là bản ghi được ghi vào mà không có thời gian tổng hợp
        /// Nếu được cần cho phép reset trạng thái của phiếu
        /// Cần dựa vào cột mã định danh máy tính,phải chắc chắn tên máy là duy nhất trong 1 mạng lan
        /// Dain = 0 và không có Số TH
        /// </summary>
        /// 
        private void ResetInvoice(int pValue, string pComputerName, NpgsqlTransaction pTrans)
        {
            try
            {
                // Puts pValue into ttchinhtoa and clears soctnb on every non-deleted row with
                // ttchinhtoa 4 stamped with this computer name, across all departments and
                // periods. Unlike UpdateSoCTNBGreat6, it leaves ngayth_khoa and ngayth unchanged
                // and does not check dain or the length of soctnb.
                string pSql = " UPDATE current.chungtu " +
                              " SET " +
                              "   ttchinhtoa = " + pValue + ",  soctnb = ''" +
                              " WHERE ttchinhtoa = 4 " +
                              "   AND soctnb = :tenmay" +
                              "  AND coalesce(xoa,0) = 0 ";
                NpgsqlCommand cmd = new NpgsqlCommand(pSql, bsConn, pTrans);
                cmd.Parameters.AddWithValue("tenmay", pComputerName);
                cmd.ExecuteNonQuery();

                // Cap nhat sp
                string pSql1 = " UPDATE current.pshdxn " +
                              " SET " +
                              "   ttchinhtoa = " + pValue + ",  soctnb = ''" +
                              " WHERE ttchinhtoa = 4 " +
                              "   AND soctnb = :tenmay" +
                              "  AND coalesce(xoa,0) = 0 ";
                NpgsqlCommand cmd1 = new NpgsqlCommand(pSql1, bsConn, pTrans);
                cmd1.Parameters.AddWithValue("tenmay", pComputerName);
                cmd1.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Commits the chungtu and pshdxn resets together or rolls both back.
        /// </summary>
        public void ResetInvoice(int pValue, string pComputerName)
        {
            NpgsqlTransaction pTrans = bsConn.BeginTransaction();
            try
            {
                ResetInvoice(pValue, pComputerName, pTrans);
                pTrans.Commit();
            }
            catch (Exception ex)
            {
                pTrans.Rollback();
                throw (ex);
            }
        }

        public DataTable GetSoTH_Err(string pthangkt, string pnamkt, string pmadv)
        {
            DataTable dt = new DataTable();
            string pSql = "";

            try
            {
                pSql = " ";
                // The inner query collapses non-deleted inpatient xbb rows of the year to distinct
                // (soctnb, ngayth_khoa, dain) combinations. HAVING count > 1 then keeps a soctnb
                // that has more than one combination. For example, "000123" with two different
                // ngayth_khoa values is listed. The outer query returns the distinct rows for
                // those numbers from any loaixn, with empty loaixn and tendv columns for the
                // caller.
                pSql += " SELECT DISTINCT soctnb, ngayth_khoa, COALESCE(dain, 0) AS dain, madv, thangkt, namkt, '' loaixn, '' tendv ";
                pSql += " FROM CURRENT.chungtu ";
                pSql += " WHERE soctnb IN ( ";
                pSql += "                 SELECT soctnb ";
                pSql += "                     FROM ( ";
                pSql += "                           SELECT a.soctnb, a.ngayth_khoa, COALESCE(a.dain, 0) AS dain ";
                pSql += "                           FROM   CURRENT.chungtu a  ";
                pSql += "                           WHERE  loaixn IN('xbb')  ";
                pSql += "                                  AND COALESCE(a.xoa, 0) = 0  ";
                pSql += "                                  AND COALESCE(a.soctnb, '') != ''  ";
                pSql += "                                  AND a.ngayth_khoa IS NOT NULL  ";
                pSql += "                                  AND COALESCE(a.noitru, 0) = 1  ";
                pSql += "                                  AND COALESCE(a.namkt,'') = :namkt  ";
                pSql += "                           GROUP  BY a.soctnb, ngayth_khoa, dain  ";
                pSql += "                           ORDER  BY ngayth_khoa DESC, a.soctnb DESC  ";
                pSql += "                     ) as tam  ";
                pSql += "                     GROUP BY soctnb  ";
                pSql += "                 HAVING count(soctnb) > 1 )  ";

                NpgsqlCommand cmd = new NpgsqlCommand(pSql, bsConn);
                cmd.Parameters.AddWithValue("namkt", pnamkt);
                NpgsqlDataAdapter adap = new NpgsqlDataAdapter();
                adap.SelectCommand = cmd;
                adap.Fill(dt);

                return dt;
            }
            catch (Exception er)
            {
                throw (er);
            }
        }


        public void UpdSoTH(string pSoTH, string pthangkt, string pnamkt, string pmadv)
        {
            string strsoth = "";

            NpgsqlTransaction pTrans = bsConn.BeginTransaction();
            try
            {
                // The new number is read before any update and is reused for both tables.
                strsoth = GetMaxSoTH();

                // First, ngayth_khoa is copied into ngayth for every row carrying the old number
                // in both tables, printed or not.
                string pSql = " UPDATE current.chungtu SET  ngayth = ngayth_khoa" +
                              " WHERE coalesce(soctnb,'') = :soth";

                NpgsqlCommand cmd = new NpgsqlCommand(pSql, bsConn, pTrans);
                cmd.Parameters.AddWithValue("soth", pSoTH);
                cmd.ExecuteNonQuery();

                string pSql1 = " UPDATE current.pshdxn SET  ngayth = ngayth_khoa" +
                             " WHERE coalesce(soctnb,'') = :soth";

                NpgsqlCommand cmd1 = new NpgsqlCommand(pSql1, bsConn, pTrans);
                cmd1.Parameters.AddWithValue("soth", pSoTH);
                cmd1.ExecuteNonQuery();

                // Only rows with dain null or 0 move to the new number; printed rows keep the old
                // one. For example, if the highest number is "000457", the unprinted rows of the
                // given number become "000458".
                string pSql2 = " UPDATE current.chungtu SET  soctnb = :sothmoi " +
                              " WHERE coalesce(soctnb,'') = :soth AND coalesce(dain,0) = 0 ";
                NpgsqlCommand cmd2 = new NpgsqlCommand(pSql2, bsConn, pTrans);
                cmd2.Parameters.AddWithValue("sothmoi", strsoth);
                cmd2.Parameters.AddWithValue("soth", pSoTH);
                cmd2.ExecuteNonQuery();

                string pSql3 = " UPDATE current.pshdxn SET  soctnb = :sothmoi " +
                               " WHERE coalesce(soctnb,'') = :soth AND coalesce(dain,0) = 0 ";
                NpgsqlCommand cmd3 = new NpgsqlCommand(pSql3, bsConn, pTrans);
                cmd3.Parameters.AddWithValue("sothmoi", strsoth);
                cmd3.Parameters.AddWithValue("soth", pSoTH);
                cmd3.ExecuteNonQuery();

                pTrans.Commit();

                // The message is shown only after the commit succeeds.
                XMsgBox.Info("Số phiếu tổng hợp là : " + strsoth);

            }
            catch (Exception ex)
            {
                pTrans.Rollback();
                throw (ex);
            }
        }

        private string GetMaxSoTH()
        {
            string str = "";
            string pSql = "";
            try
            {
                pSql = " ";
                // Takes the highest six-character soctnb among non-deleted xbb and nkt rows, adds
                // 1 and left-pads it with zeros to six characters. "000457" gives "000458". Every
                // such value must be digits, because the maximum is cast to numeric. With no
                // qualifying row, max is null and the method returns "". lpad also cuts longer
                // text, so "999999" plus 1 gives "100000".
                pSql += " select distinct lpad((max(soctnb)::numeric + 1)::text, 6, '0') ";
                pSql += " from " + clsTableName.T_chungtu + " a ";
                pSql += " where COALESCE(loaixn,'') IN ('xbb','nkt') ";
                pSql += " and coalesce(xoa,0) = 0 ";
                pSql += " and coalesce(soctnb,'') != '' ";
                pSql += " and length(coalesce(soctnb,'')) = 6 ";
                pSql += " ";

                NpgsqlCommand cmd = new NpgsqlCommand(pSql, bsConn);
                str = Convert.ToString(cmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                throw (ex);
            }

            return str;
        }

        public DataTable GetPhieuLinhRutGon(string soth)
        {
            DataTable dt = new DataTable();
            string pSql = "";

            try
            {
                pSql = "";
                // Groups item lines of one soctnb per voucher and patient. khoql '01' lines feed
                // thuoc and khoql '03' lines feed vtth; other lines add '' to both. Each piece is
                // "name (quantity), ", with whole quantities cast to integer, so 2.000 prints as 2
                // and 1.5 stays 1.5. The pieces are combined by the database function
                // current.sumtext.
                pSql += " SELECT mabn, makh, sohd, hoten, ngayhd, current.sumtext(thuoc) as thuoc, current.sumtext(vtth) as vtth ";
                pSql += " FROM ( ";
                pSql += "       select hd.mabn, makh, sohd , hd.ngayhd, bn.holot || ' ' || bn.ten as hoten, ";
                pSql += "      case when hh.khoql in ('01') then  hh.tenhh || ' (' || case when  mod(hd.soluong,1) = 0 then hd.soluong::integer else hd.soluong::numeric end || '), ' else '' end as thuoc, ";
                pSql += "      case when hh.khoql in ('03') then  hh.tenhh || ' (' || case when  mod(hd.soluong,1) = 0 then hd.soluong::integer else hd.soluong::numeric end || '), ' else '' end as vtth ";
                pSql += " from current.pshdxn as hd ";
                pSql += " \tleft join current.dmthuoc as hh on hd.mahh = hh.mahh ";
                pSql += "   left join current.dmbenhnhan as bn on hd.mabn = bn.mabn";
                pSql += " where soctnb = :soth ";
                pSql += "  and hd.xoa = 0";
                pSql += " ) as tam ";
                pSql += " GROUP BY mabn, makh, sohd, hoten, ngayhd ";
                pSql += "order by sohd, makh ";

                pSql = pSql ?? "";
                
                NpgsqlCommand cmd = new NpgsqlCommand(pSql, bsConn);
                cmd.Parameters.AddWithValue("soth", soth);
                NpgsqlDataAdapter adap = new NpgsqlDataAdapter();
                adap.SelectCommand = cmd;
                adap.Fill(dt);
            }
            catch (Exception er)
            {
                throw (er);
            }

            return dt;
        }

        /// <summary>
        /// The SQL text is passed to GetOneValue as it is.
        /// </summary>
        public object getTen(string SQL)
        {
            return GetOneValue(SQL);
        }

        /// <summary>
        /// Turns "('A','B')" or "A, B" into ["A","B"], and "'O''Hara'" into ["O'Hara"]. Outer
        /// parentheses are removed only when both are present. Quotes are removed only when a piece
        /// both starts and ends with one. Null, empty and blank pieces give no entry, so "A,,B"
        /// yields two items. A comma inside quotes still splits the piece.
        /// </summary>
        private static string[] SplitInList(string pList)
        {
            System.Collections.Generic.List<string> items = new System.Collections.Generic.List<string>();
            string s = (pList ?? "").Trim();
            if (s.StartsWith("(") && s.EndsWith(")"))
                s = s.Substring(1, s.Length - 2);
            foreach (string part in s.Split(','))
            {
                string v = part.Trim();
                if (v.Length >= 2 && v.StartsWith("'") && v.EndsWith("'"))
                    v = v.Substring(1, v.Length - 2).Replace("''", "'");
                if (v.Length > 0)
                    items.Add(v);
            }
            return items.ToArray();
        }
        #endregion
    }
}
