/*
 * Reads and writes PostgreSQL rows for the chuyenvien and chuyenvienlao tables and the related
 * chuyentiep, socv, bnnoitru and phauthuat tables, through the bsConn connection inherited from
 * PgFunctions. The constructor sets that connection to LibraryApp.ClsConnection.conn and stores a
 * context: the mabn/maba/makb keys, a month string and audit values. Many queries read these
 * fields rather than their own parameters. Methods that go through clsTableName first ask
 * CheckKetChuyen about the stored month, then pick either the tbl_c_ or the tbl_s_ table name, so
 * reads and writes of one adapter agree on the table. Insert calls CheckExist and then routes to
 * an add or an update method. Reads return one row as a Hashtable through GetOneRow or many rows
 * as a DataTable through GetTable.
 */
namespace DataAccess.Adapter
{
    using Npgsql;
    using System;
    using System.Collections;
    using System.Data;
    using LibraryApp;
    using NpgsqlTypes;
    using System.Data.Common;

    /// <summary>
    /// Gets bsConn, GetOneRow and GetTable from PgFunctions; every NpgsqlCommand built in this
    /// class is created on bsConn, so all SQL here shares the connection set in the constructor.
    /// </summary>
    public class ChuyenVienAdapter : PgFunctions
    {
        /// <summary>
        /// mabn key from the constructor; GetInfo, GetThuoc, GetThuoc_PTTT, both GetCLS methods,
        /// getThuThuatDaThucHien and CheckExist filter on it, so these methods always work on the
        /// pair the adapter was built with, never on a per-call key.
        /// </summary>
        private string strMaBN;
        /// <summary>
        /// maba key from the constructor; GetInfo, CheckExist and the drug and service queries
        /// compare columns against it.
        /// </summary>
        private string strMaBA;
        /// <summary>
        /// makb key from the constructor; only the service-order queries and getThuThuatDaThucHien
        /// filter on it, while GetInfo and CheckExist ignore it.
        /// </summary>
        private string strMaKB;
        /// <summary>
        /// Month string whose only use is as the argument to CheckKetChuyen; its result decides
        /// between the tbl_c_ and tbl_s_ table names in every clsTableName-based method.
        /// </summary>
        private string strThang;
        /// <summary>
        /// thangkt value that AddNew, AddNew_CVLao and both update methods write, instead of the
        /// pThangKT parameter they also receive.
        /// </summary>
        private string strThangKT;
        /// <summary>
        /// namkt value written by the same four methods instead of their pNamKT parameter.
        /// </summary>
        private string strNamKT;
        /// <summary>
        /// Account written into the taikhoan column by the add and update methods instead of their
        /// pTaiKhoan parameter.
        /// </summary>
        private string strTaiKhoan;
        /// <summary>
        /// Machine name written into the tenmay column by the add and update methods instead of
        /// their pTenMay parameter.
        /// </summary>
        private string strTenMay;
        private string strMaHSBA;
        /// <summary>
        /// noitru filter used only by CheckExist (as COALESCE(noitru,0) = iNoitru); GetInfo takes
        /// its own ploaicv value instead, so the two can disagree if callers pass different
        /// numbers.
        /// </summary>
        private int iNoitru;

        /// <summary>
        /// Only its CheckKetChuyen method is called here; each table-choosing method calls it
        /// again, so the answer is read at call time, not cached at construction.
        /// </summary>
        private CheckLoginAdapter oCheckLogIn = new CheckLoginAdapter();
        /// <summary>
        /// Supplies the table names that are pasted straight into the SQL text; these names are not
        /// escaped by SqlText.
        /// </summary>
        clsTableName oTableName = new clsTableName();

        /// <summary>
        /// The parameter order (month, thangkt, namkt, then mabn, maba, makb, account, machine,
        /// mahsba, noitru) differs from the field order, so callers must pass the month strings
        /// before the keys.
        /// </summary>
        public ChuyenVienAdapter(string pThang, string pThangKT, string pNamKT, string pMaBN, string pMaBA, string pMaKB, string pTaiKhoan, string pTenMay, string pMaHSBA, int pNoiTru)
        {
            strMaBN = pMaBN;
            strMaBA = pMaBA;
            strMaKB = pMaKB;
            strThang = pThang;
            strTaiKhoan = pTaiKhoan;
            strTenMay = pTenMay;
            strMaHSBA = pMaHSBA;
            strThangKT = pThangKT;
            strNamKT = pNamKT;
            iNoitru = pNoiTru;

            // Every instance points at the same static connection object, so commands and
            // transactions begun by one adapter run on the connection that the rest of the program
            // also uses.
            bsConn = LibraryApp.ClsConnection.conn;

        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a '...' SQL literal, for example a'b
        /// becomes a''b. A null input returns null, and C# string concatenation then inserts
        /// nothing, so the literal becomes '' and matches only empty strings.
        /// </summary>
        private static string SqlText(string pValue)
        {
            return pValue == null ? null : pValue.Replace("'", "''");
        }

        /// <summary>
        /// Returns one non-deleted row of the chosen table for the stored mabn/maba, with looked-up
        /// names added. pCV = 0 reads the chuyenvien table and any other value reads the _lao
        /// table; ploaicv is compared with COALESCE(noitru,0), so a NULL noitru matches ploaicv =
        /// 0.
        /// </summary>
        public Hashtable GetInfo(int ploaicv, int pCV)
        {
            string strTable;

            // CheckKetChuyen false selects the tbl_c_ pair and true the tbl_s_ pair; the same test
            // appears in every method that writes to these tables, which keeps GetInfo reading
            // where Insert wrote.
            if (!(oCheckLogIn.CheckKetChuyen(strThang)))
            {
                if (pCV == 0)
                    strTable = this.oTableName.tbl_c_chuyenvien;
                else
                    strTable = this.oTableName.tbl_c_chuyenvien_lao;
            }
            else
            {
                if (pCV == 0)
                    strTable = this.oTableName.tbl_s_chuyenvien;
                else
                    strTable = this.oTableName.tbl_s_chuyenvien_lao;
            }

            string strTableDMNV = this.oTableName.tbl_dmnhanvien;
            string strTableDMBV = this.oTableName.tbl_dmbenhvien;
            string strTableDMDV = this.oTableName.tbl_dmdonvi;

            // nv joins on manvc and gives nguoidua, nv1 joins on manv and gives bacsi; with ||
            // either name becomes NULL if holot or ten is NULL. The left joins keep the row when a
            // lookup has no match, and tuyen falls back to 0 when the bv row or its tuyencmkt is
            // missing.
            string strQuery
                = " select cv.*, nv.holot ||' '||nv.ten as nguoidua, nv1.holot ||' '||nv1.ten as bacsi, bv.tenbv, ld.diengiai as lydo2,  "
                + " coalesce(bv.tuyencmkt,0) as tuyen "
                + " from " + strTable + " cv "
                + "   left join " + strTableDMNV + " nv on cv.manvc = nv.manv "
                + "   left join " + strTableDMNV + " nv1 on cv.manv = nv1.manv "
                + "   left join " + strTableDMBV + " bv on cv.mabv = bv.mabv "
                + "   left join " + strTableDMDV + " dv on cv.madv = dv.madv "
                + "   left join current.dmlydocv ld on cv.malydocv = ld.malydocv "
                + " where cv.maba = '" + SqlText(strMaBA) + "' "
                + "  AND cv.mabn = '" + SqlText(strMaBN) + "' "
                + "  AND COALESCE(cv.noitru,0) = " + ploaicv.ToString()
                + "  AND coalesce(cv.xoa,0) = 0 ";

            // If more than one non-deleted row matches, which row comes back is left to GetOneRow,
            // since the query has no ORDER BY.
            return GetOneRow(strQuery);
        }

        /// <summary>
        /// Reads the whole current.dmbenhvien row for one mabv; unlike GetInfo it uses the fixed
        /// current schema and does not consult CheckKetChuyen.
        /// </summary>
        public Hashtable GetTenBV(string pMaBV)
        {
            string strQuery
                = " SELECT * FROM current.dmbenhvien WHERE mabv ='" + SqlText(pMaBV) + "'";

            return GetOneRow(strQuery);
        }
        /// <summary>
        /// Reads the whole current.dmlydocv row for one malydocv code.
        /// </summary>
        public Hashtable GetLyDoCV(string pMaLD)
        {
            string strQuery
                = " SELECT * FROM current.dmlydocv WHERE malydocv ='" + SqlText(pMaLD) + "'";

            return GetOneRow(strQuery);
        }

        /// <summary>
        /// Lists drugs for the stored mabn, one row per mahh with soluong summed, plus a boolean
        /// column chon that starts false on every row.
        /// </summary>
        public DataTable GetThuoc()
        {
            string strTableCTPs, strTableDmThuoc;

            // Only the pshdxn detail table depends on CheckKetChuyen; the dmthuoc catalogue name
            // is the same for both cases.
            if (!(oCheckLogIn.CheckKetChuyen(strThang)))
            {
                strTableCTPs = this.oTableName.tbl_c_pshdxn;
            }
            else
            {
                strTableCTPs = this.oTableName.tbl_s_pshdxn;
            }

            strTableDmThuoc = this.oTableName.tbl_dmthuoc;

            // The makb column of the detail table is matched against strMaBA, not strMaKB. Rows
            // with xoa = 0 only; a NULL xoa fails that test and is left out. If mahh has no
            // catalogue row the left join keeps it with NULL tenhh and dvt.
            string strQuery =
                "select hd.mahh, hh.tenhh, hh.dvt, sum(hd.soluong) as soluong, cast(0 as boolean) as chon "
                + " from " + strTableCTPs + " hd "
                + " left join " + strTableDmThuoc + " hh on hd.mahh = hh.mahh "
                + " where hd.mabn = '" + SqlText(strMaBN) + "'   "
                + "   and hd.makh = '" + SqlText(strMaBA) + "'  "
                + "  and hd.xoa = 0 "
                + "group by hd.mahh, hh.tenhh, hh.dvt"
                ;

            return GetTable(strQuery);
        }

        /// <summary>
        /// Like GetThuoc, but appends the service orders whose catalogue kho is PT or TT, in the
        /// same five-column shape, so one grid can show drugs and PT/TT services together.
        /// </summary>
        public DataTable GetThuoc_PTTT()
        {
            string strTableCTPs, strTableDmThuoc, strTableDmCls, strTableCTCls;

            if (!(oCheckLogIn.CheckKetChuyen(strThang)))
            {
                strTableCTPs = this.oTableName.tbl_c_pshdxn;
                strTableCTCls = this.oTableName.tbl_c_chidinhcls;
            }
            else
            {
                strTableCTPs = this.oTableName.tbl_s_pshdxn;
                strTableCTCls = this.oTableName.tbl_c_chidinhcls;
            }

            strTableDmThuoc = this.oTableName.tbl_dmthuoc;
            strTableDmCls = this.oTableName.tbl_dmcls;

            // UNION ALL takes its column names from the first SELECT and keeps duplicates, so a
            // code in both halves gives two rows. In the second half the ls.kho IN filter drops
            // orders with no dmcls row, making that left join act like an inner join. Only orders
            // with dongia > 0 count.
            string strQuery = "select hd.mahh, hh.tenhh, hh.dvt, sum(hd.soluong) as soluong, cast(0 as boolean) as chon "
                + " from " + strTableCTPs + " hd "
                + " left join " + strTableDmThuoc + " hh on hd.mahh = hh.mahh "
                + " where hd.mabn = '" + SqlText(strMaBN) + "'   "
                + "   and hd.makh = '" + SqlText(strMaBA) + "'  "
                + "  and hd.xoa = 0 "
                + "group by hd.mahh, hh.tenhh, hh.dvt "
                + "UNION ALL "
                + "select cd.macls as mahh, ls.tencls as tenhh, ls.dvt, sum(cd.soluong) as soluong, cast(0 as boolean) as chon "
                + " from " + strTableCTCls + " cd "
                + " left join " + strTableDmCls + " ls on cd.macls = ls.macls "
                + " where cd.mabn = '" + SqlText(strMaBN) + "'   "
                + "   and cd.maba = '" + SqlText(strMaBA) + "'  "
                + "   and cd.makb = '" + SqlText(strMaKB) + "'  "
                + "   and ls.kho in  ('PT', 'TT')  "
                + "   and cd.xoa = 0  "
                + "   and cd.dongia > 0 "
                + "group by cd.macls, ls.tencls, ls.dvt"
                ;

            return GetTable(strQuery);
        }

        /// <summary>
        /// Lists paid service orders for the stored mabn/maba/makb, summed per macls, leaving out
        /// kho GB, KB, CV, PT and TT; GetThuoc_PTTT returns the PT/TT part.
        /// </summary>
        public DataTable GetCLS_NoNPTTT()
        {
            string strTableCTCls;

            if (!(oCheckLogIn.CheckKetChuyen(strThang)))
            {
                strTableCTCls = this.oTableName.tbl_c_chidinhcls;
            }
            else
            {
                strTableCTCls = this.oTableName.tbl_c_chidinhcls;
            }

            string strTableDMCLS = this.oTableName.tbl_dmcls;

            // NOT IN against a NULL ls.kho yields NULL, so orders with no dmcls row are dropped as
            // well as the listed kho codes. Orders with dongia 0 or NULL are also left out.
            string strQuery =
                  " select cd.macls, ls.tencls, ls.dvt, sum(cd.soluong) as soluong, cast(0 as boolean) as chon "
                + " from " + strTableCTCls + " cd "
                + " left join " + strTableDMCLS + " ls on cd.macls = ls.macls "
                + " where cd.mabn = '" + SqlText(strMaBN) + "'   "
                + "   and cd.maba = '" + SqlText(strMaBA) + "'  "
                + "   and cd.makb = '" + SqlText(strMaKB) + "'  "
                + "   and ls.kho not in  ('GB','KB','CV', 'PT', 'TT')  "
                + "   and cd.xoa = 0  "
                + "   and cd.dongia > 0 "
                + "group by cd.macls, ls.tencls, ls.dvt"
                ;

            return GetTable(strQuery);
        }

        /// <summary>
        /// Same query as GetCLS_NoNPTTT except that PT and TT services stay in, so only GB, KB and
        /// CV are left out.
        /// </summary>
        public DataTable GetCLS()
        {
            string strTableCTCls;

            if (!(oCheckLogIn.CheckKetChuyen(strThang)))
            {
                strTableCTCls = this.oTableName.tbl_c_chidinhcls;
            }
            else
            {
                strTableCTCls = this.oTableName.tbl_c_chidinhcls;
            }

            string strTableDMCLS = this.oTableName.tbl_dmcls;

            // Each returned row sums soluong over all non-deleted priced orders of one macls; chon
            // is a false boolean column for every row.
            string strQuery =
                  " select cd.macls, ls.tencls, ls.dvt, sum(cd.soluong) as soluong, cast(0 as boolean) as chon "
                + " from " + strTableCTCls + " cd "
                + " left join " + strTableDMCLS + " ls on cd.macls = ls.macls "
                + " where cd.mabn = '" + SqlText(strMaBN) + "'   "
                + "   and cd.maba = '" + SqlText(strMaBA) + "'  "
                + "   and cd.makb = '" + SqlText(strMaKB) + "'  "
                + "   and ls.kho not in  ('GB','KB','CV')  "
                + "   and cd.xoa = 0  "
                + "   and cd.dongia > 0 "
                + "group by cd.macls, ls.tencls, ls.dvt"
                ;

            return GetTable(strQuery);
        }

        /// <summary>
        /// Returns one row per current.phauthuat id for the stored mabn/makb, each with a text
        /// block naming the procedure and its start and end time, and a chon column that starts
        /// false.
        /// </summary>
        public System.Data.DataTable getThuThuatDaThucHien()
        {
            string sql = " ";
            // The C# literal E'\\n' sends the two characters backslash and n, which a PostgreSQL
            // E'' string turns into a newline.
            sql += " SELECT pt.id, pt.macls, cls.tencls, ";
            sql += "    STRING_AGG( ";
            // EXTRACT gives plain numbers, so 8:05 is shown as 8 Giờ 5 Phút with no zero padding.
            // If ngaygiobd or ngaygiokt is NULL the whole || chain is NULL, and STRING_AGG skips
            // NULL inputs, so such a procedure contributes no text.
            sql += "        '- ' || cls.tencls || E'\\nThời gian bắt đầu: ' || ";
            sql += "        EXTRACT(HOUR FROM pt.ngaygiobd)::TEXT || ' Giờ ' || ";
            sql += "        EXTRACT(MINUTE FROM pt.ngaygiobd)::TEXT || ' Phút, Ngày ' || ";
            sql += "        EXTRACT(DAY FROM pt.ngaygiobd)::TEXT || ' tháng ' || ";
            sql += "        EXTRACT(MONTH FROM pt.ngaygiobd)::TEXT || ' năm ' || ";
            sql += "        EXTRACT(YEAR FROM pt.ngaygiobd)::TEXT || ";
            sql += "        E'\\nThời gian kết thúc: ' || ";
            sql += "        EXTRACT(HOUR FROM pt.ngaygiokt)::TEXT || ' Giờ ' || ";
            sql += "        EXTRACT(MINUTE FROM pt.ngaygiokt)::TEXT || ' Phút, Ngày ' || ";
            sql += "        EXTRACT(DAY FROM pt.ngaygiokt)::TEXT || ' tháng ' || ";
            sql += "        EXTRACT(MONTH FROM pt.ngaygiokt)::TEXT || ' năm ' || ";
            sql += "        EXTRACT(YEAR FROM pt.ngaygiokt)::TEXT, ";
            sql += "        E'\\n\\n' ";
            sql += "    ) AS thuthuat, ";
            sql += "    cast(0 AS boolean) AS chon ";
            // Uses the fixed current schema and does not consult CheckKetChuyen; maba is not in
            // the filter, only mabn and makb.
            sql += " FROM CURRENT.phauthuat pt ";
            sql += "	LEFT JOIN CURRENT.dmcls cls ON pt.macls = cls.macls ";
            sql += " WHERE pt.mabn = '" + SqlText(strMaBN) + "' ";
            sql += "    AND pt.makb = '" + SqlText(strMaKB) + "' ";
            // Grouping by pt.id means STRING_AGG joins only the rows sharing one id, with a blank
            // line between them; a NULL tencls from the left join also makes that row's text NULL.
            sql += " GROUP BY pt.id, pt.macls, cls.tencls";

            return GetTable(sql);
        }

        /// <summary>
        /// Saves one record: iCV = 0 targets the chuyenvien tables and iCV = 1 the _lao tables. It
        /// inserts when CheckExist finds no live row and updates otherwise; any other iCV does
        /// nothing and returns normally.
        /// </summary>
        public void Insert(string pMaBN, string pMaBA, string pMaKB, int pNoiTru, string pMaICD, string pKQCDoan, DateTime pNgayCV, string pMaBV,
                            string pLyDo, string pMaLD, string pPhuongTien, string pMaNVC, string pDauHieuLS, string pTinhTrang,
                            string pMaNV, string pTaiKhoan, string pTenMay, string pThangKT, string pNamKT, string pMaDV, string pBuong, string pGiuong,
                            int pTuyen, string pXetNghiem, string pThuoc, string pSoCV, int pLyDoCT, int pHinhThucCT, int pKQDT, string pHuongDT,
                            int pTuyenCMKT, int pDuDK, int iCV, int pGiatri1nam, string pPhuongPhapTT)
        {
            switch (iCV)
            {
                case 0:
                    // CheckExist looks up the constructor's strMaBN, strMaBA and iNoitru, not
                    // pMaBN, pMaBA and pNoiTru, so the insert-or-update choice follows the
                    // adapter's context even when the parameters differ.
                    if (!CheckExist(iCV))
                    {
                        // Only the insert path receives pSoCV, so socv is set once when the row is
                        // created.
                        AddNew(pMaBN, pMaBA, pMaKB, pNoiTru, pMaICD, pKQCDoan, pNgayCV, pMaBV, pLyDo, pMaLD, pPhuongTien, pMaNVC, pDauHieuLS, pTinhTrang,
                            pMaNV, pTaiKhoan, pTenMay, pThangKT, pNamKT, pMaDV, pBuong, pGiuong, pTuyen, pXetNghiem, pThuoc, pSoCV, pLyDoCT, pHinhThucCT, pKQDT, pHuongDT,
                            pTuyenCMKT, pDuDK, pGiatri1nam, pPhuongPhapTT);
                    }
                    else
                    {
                        // The update path takes no pSoCV, so an existing row keeps its socv; the
                        // row to change is found by pMaBN, pMaBA, pMaKB and pNoiTru.
                        UpdateExist(pMaBN, pMaBA, pMaKB, pNoiTru, pMaICD, pKQCDoan, pNgayCV, pMaBV, pLyDo, pMaLD, pPhuongTien, pMaNVC, pDauHieuLS, pTinhTrang,
                            pMaNV, pTaiKhoan, pTenMay, pThangKT, pNamKT, pMaDV, pBuong, pGiuong, pTuyen, pXetNghiem, pThuoc, pLyDoCT, pHinhThucCT, pKQDT, pHuongDT,
                            pTuyenCMKT, pDuDK, pGiatri1nam, pPhuongPhapTT);

                    }
                    break;
                case 1:
                    if (!CheckExist(iCV))
                    {
                        // Same choice as case 0, but writing to the _lao table pair picked inside
                        // AddNew_CVLao.
                        AddNew_CVLao(pMaBN, pMaBA, pMaKB, pNoiTru, pMaICD, pKQCDoan, pNgayCV, pMaBV, pLyDo, pMaLD, pPhuongTien, pMaNVC, pDauHieuLS, pTinhTrang,
                            pMaNV, pTaiKhoan, pTenMay, pThangKT, pNamKT, pMaDV, pBuong, pGiuong, pTuyen, pXetNghiem, pThuoc, pSoCV, pLyDoCT, pHinhThucCT, pKQDT, pHuongDT,
                            pTuyenCMKT, pDuDK, pGiatri1nam, pPhuongPhapTT);
                    }
                    else
                    {
                        // Updates the _lao table; as in case 0, socv is not changed here.
                        UpdateExist_CVlao(pMaBN, pMaBA, pMaKB, pNoiTru, pMaICD, pKQCDoan, pNgayCV, pMaBV, pLyDo, pMaLD, pPhuongTien, pMaNVC, pDauHieuLS, pTinhTrang,
                            pMaNV, pTaiKhoan, pTenMay, pThangKT, pNamKT, pMaDV, pBuong, pGiuong, pTuyen, pXetNghiem, pThuoc, pLyDoCT, pHinhThucCT, pKQDT, pHuongDT,
                            pTuyenCMKT, pDuDK, pGiatri1nam, pPhuongPhapTT);

                    }
                    break;
            }
        }

        /// <summary>
        /// Returns true when the chosen table has a row for the stored mabn/maba whose xoa is 0 or
        /// NULL and whose COALESCE(noitru,0) equals iNoitru; iCV = 0 checks chuyenvien and any
        /// other value the _lao table.
        /// </summary>
        public bool CheckExist(int iCV)
        {
            Hashtable htResults = null;

            string strTable;

            // Uses the same CheckKetChuyen test as the add and update methods, so the existence
            // check and the following write target the same table.
            if (!(oCheckLogIn.CheckKetChuyen(strThang)))
            {
                if (iCV == 0)
                    strTable = this.oTableName.tbl_c_chuyenvien;
                else
                    strTable = this.oTableName.tbl_c_chuyenvien_lao;
            }
            else
            {
                if (iCV == 0)
                    strTable = this.oTableName.tbl_s_chuyenvien;
                else
                    strTable = this.oTableName.tbl_s_chuyenvien_lao;
            }

            // makb is not part of this filter, so any live row for the mabn/maba and noitru
            // counts, whatever its makb.
            string strQuery =
                 " select * from " + strTable + " cv "
                 + "  where cv.maba = '" + SqlText(strMaBA) + "'"
                 + "       AND cv.mabn = '" + SqlText(strMaBN) + "'"
                 + "       AND COALESCE(xoa,0) = 0 "
                 + "        AND COALESCE(noitru,0) = " + iNoitru.ToString();

            htResults = GetOneRow(strQuery);

            // The result depends only on whether the Hashtable from GetOneRow holds any entries.
            if (htResults.Count > 0) return true;
            else return false;
        }

        /// <summary>
        /// Inserts one row into tbl_c_chuyenvien or tbl_s_chuyenvien according to CheckKetChuyen on
        /// the stored month. Values are bound as typed parameters rather than pasted into the SQL,
        /// so SqlText is not needed here.
        /// </summary>
        public void AddNew(string pMaBN, string pMaBA, string pMaKB, int pNoiTru, string pMaICD, string pKQCDoan, DateTime pNgayCV, string pMaBV,
                            string pLyDo, string pMaLD, string pPhuongTien, string pMaNVC, string pDauHieuLS, string pTinhTrang,
                            string pMaNV, string pTaiKhoan, string pTenMay, string pThangKT, string pNamKT, string pMaDV, string pBuong, string pGiuong,
                            int pTuyen, string pXetNghiem, string pThuoc, string pSoCV, int pLyDoCT, int pHinhThucCT, int pKQDT, string pHuongDT,
                            int pTuyenCMKT, int pDuDK, int pGiatri1nam, string pPhuongPhapTT)
        {
            string strTable;
            // DBNull.Value is what Npgsql sends as SQL NULL; it is used for maphong below.
            object oNull = System.DBNull.Value;

            if (!(oCheckLogIn.CheckKetChuyen(strThang)))
            {
                strTable = this.oTableName.tbl_c_chuyenvien;
            }
            else
            {
                strTable = this.oTableName.tbl_s_chuyenvien;
            }

            try
            {
                // The column list and the values list both have 34 entries in the same order;
                // adding a column needs a matching entry in both and a new parameter.
                string strQuery
                    = "insert into " + strTable + "(mabn,maba,makb,noitru, maicd, kqcdoan, ngaycv, mabv, lydo, malydocv, phuongtien,"
                    + "manvc, dauhieuls, tinhtrang,  manv, taikhoan, tenmay, thangkt, namkt, madv, maphong, sogiuong, noigioithieu, xetnghiem, "
                    + "thuoc, socv, lydoct, htchuyen, kqdieutri, huongdt, tuyencmkt, dudk, giatri1nam, phuongphaptt) "
                    + " values (:mabn,:maba,:makb,:noitru, :maicd, :kqcdoan, :ngaycv, :mabv, :lydo, :malydocv, :phuongtien, :manvc, :dauhieuls, :tinhtrang, "
                    + " :manv, :taikhoan, :tenmay, :thangkt, :namkt, :madv, :maphong, :sogiuong, :noigioithieu, :xetnghiem, :thuoc, :socv, :lydoct, "
                    + ":htchuyen, :kqdieutri, :huongdt, :tuyencmkt, :dudk, :giatri1nam, :phuongphaptt) ";

                // The command is created without an explicit transaction argument, so it runs
                // under whatever state bsConn has when called.
                NpgsqlCommand npgCommand = new NpgsqlCommand(strQuery, bsConn);
                npgCommand.Parameters.Add(new NpgsqlParameter(":mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                npgCommand.Parameters.Add(new NpgsqlParameter(":maba", NpgsqlDbType.Varchar)).Value = pMaBA;
                npgCommand.Parameters.Add(new NpgsqlParameter(":makb", NpgsqlDbType.Varchar)).Value = pMaKB;
                npgCommand.Parameters.Add(new NpgsqlParameter(":noitru", NpgsqlDbType.Integer)).Value = pNoiTru;
                npgCommand.Parameters.Add(new NpgsqlParameter(":maicd", NpgsqlDbType.Varchar)).Value = pMaICD;
                npgCommand.Parameters.Add(new NpgsqlParameter(":kqcdoan", NpgsqlDbType.Varchar)).Value = pKQCDoan;
                npgCommand.Parameters.Add(new NpgsqlParameter(":ngaycv", NpgsqlDbType.Timestamp)).Value = pNgayCV;
                npgCommand.Parameters.Add(new NpgsqlParameter(":mabv", NpgsqlDbType.Varchar)).Value = pMaBV;
                npgCommand.Parameters.Add(new NpgsqlParameter(":lydo", NpgsqlDbType.Varchar)).Value = pLyDo;
                npgCommand.Parameters.Add(new NpgsqlParameter(":malydocv", NpgsqlDbType.Varchar)).Value = pMaLD;
                npgCommand.Parameters.Add(new NpgsqlParameter(":phuongtien", NpgsqlDbType.Varchar)).Value = pPhuongTien;
                npgCommand.Parameters.Add(new NpgsqlParameter(":manvc", NpgsqlDbType.Varchar)).Value = pMaNVC;
                npgCommand.Parameters.Add(new NpgsqlParameter(":dauhieuls", NpgsqlDbType.Varchar)).Value = pDauHieuLS;
                npgCommand.Parameters.Add(new NpgsqlParameter(":tinhtrang", NpgsqlDbType.Varchar)).Value = pTinhTrang;
                npgCommand.Parameters.Add(new NpgsqlParameter(":manv", NpgsqlDbType.Varchar)).Value = pMaNV;
                // taikhoan, tenmay, thangkt and namkt come from the constructor fields
                // strTaiKhoan, strTenMay, strThangKT and strNamKT.
                npgCommand.Parameters.Add(new NpgsqlParameter(":taikhoan", NpgsqlDbType.Varchar)).Value = strTaiKhoan;
                npgCommand.Parameters.Add(new NpgsqlParameter(":tenmay", NpgsqlDbType.Varchar)).Value = strTenMay;
                npgCommand.Parameters.Add(new NpgsqlParameter(":thangkt", NpgsqlDbType.Varchar)).Value = strThangKT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":namkt", NpgsqlDbType.Varchar)).Value = strNamKT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":madv", NpgsqlDbType.Varchar)).Value = pMaDV;
                // maphong is always written as NULL; pBuong is not bound anywhere in this method.
                npgCommand.Parameters.Add(new NpgsqlParameter(":maphong", NpgsqlDbType.Varchar)).Value = oNull;
                // sogiuong takes pGiuong.
                npgCommand.Parameters.Add(new NpgsqlParameter(":sogiuong", NpgsqlDbType.Varchar)).Value = pGiuong;
                // noigioithieu receives pTuyen, sent as Numeric; lydoct, htchuyen, kqdieutri,
                // tuyencmkt, dudk and giatri1nam are also ints sent as Numeric.
                npgCommand.Parameters.Add(new NpgsqlParameter(":noigioithieu", NpgsqlDbType.Numeric)).Value = pTuyen;
                npgCommand.Parameters.Add(new NpgsqlParameter(":xetnghiem", NpgsqlDbType.Varchar)).Value = pXetNghiem;
                npgCommand.Parameters.Add(new NpgsqlParameter(":thuoc", NpgsqlDbType.Varchar)).Value = pThuoc;
                npgCommand.Parameters.Add(new NpgsqlParameter(":socv", NpgsqlDbType.Varchar)).Value = pSoCV;
                npgCommand.Parameters.Add(new NpgsqlParameter(":lydoct", NpgsqlDbType.Numeric)).Value = pLyDoCT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":htchuyen", NpgsqlDbType.Numeric)).Value = pHinhThucCT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":kqdieutri", NpgsqlDbType.Numeric)).Value = pKQDT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":huongdt", NpgsqlDbType.Varchar)).Value = pHuongDT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":tuyencmkt", NpgsqlDbType.Numeric)).Value = pTuyenCMKT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":dudk", NpgsqlDbType.Numeric)).Value = pDuDK;
                npgCommand.Parameters.Add(new NpgsqlParameter(":giatri1nam", NpgsqlDbType.Numeric)).Value = pGiatri1nam;
                // AddWithValue leaves the database type to be inferred from the .NET value instead
                // of naming it as the other parameters do.
                npgCommand.Parameters.AddWithValue(":phuongphaptt", pPhuongPhapTT);

                // One INSERT runs per call; a second call for the same keys adds another row,
                // because this method does not check for an existing one, which is why Insert asks
                // CheckExist first.
                npgCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Any exception, database or otherwise, is shown through MsgBoxAdv.Error and then
                // swallowed, so Insert and its caller return normally even when nothing was
                // written.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }

        /// <summary>
        /// Same insert as AddNew with the same 34 columns and bindings, but into
        /// tbl_c_chuyenvien_lao or tbl_s_chuyenvien_lao; the two methods must be kept in step when
        /// columns change.
        /// </summary>
        public void AddNew_CVLao(string pMaBN, string pMaBA, string pMaKB, int pNoiTru, string pMaICD, string pKQCDoan, DateTime pNgayCV, string pMaBV,
                            string pLyDo, string pMaLD, string pPhuongTien, string pMaNVC, string pDauHieuLS, string pTinhTrang,
                            string pMaNV, string pTaiKhoan, string pTenMay, string pThangKT, string pNamKT, string pMaDV, string pBuong, string pGiuong,
                            int pTuyen, string pXetNghiem, string pThuoc, string pSoCV, int pLyDoCT, int pHinhThucCT, int pKQDT, string pHuongDT,
                            int pTuyenCMKT, int pDuDK, int pGiatri1nam, string pPhuongPhapTT)
        {
            string strTable;
            object oNull = System.DBNull.Value;

            // CheckKetChuyen false picks the tbl_c_ table and true the tbl_s_ table.
            if (!(oCheckLogIn.CheckKetChuyen(strThang)))
            {
                strTable = this.oTableName.tbl_c_chuyenvien_lao;
            }
            else
            {
                strTable = this.oTableName.tbl_s_chuyenvien_lao;
            }

            try
            {
                // Column and value lists must stay aligned in count and order, as in AddNew.
                string strQuery
                    = "insert into " + strTable + "(mabn,maba,makb,noitru, maicd, kqcdoan, ngaycv, mabv, lydo, malydocv, phuongtien,"
                    + "manvc, dauhieuls, tinhtrang,  manv, taikhoan, tenmay, thangkt, namkt, madv, maphong, sogiuong, noigioithieu, xetnghiem, "
                    + "thuoc, socv, lydoct, htchuyen, kqdieutri, huongdt, tuyencmkt, dudk, giatri1nam, phuongphaptt) "
                    + " values (:mabn,:maba,:makb,:noitru, :maicd, :kqcdoan, :ngaycv, :mabv, :lydo, :malydocv, :phuongtien, :manvc, :dauhieuls, :tinhtrang, "
                    + " :manv, :taikhoan, :tenmay, :thangkt, :namkt, :madv, :maphong, :sogiuong, :noigioithieu, :xetnghiem, :thuoc, :socv, :lydoct, "
                    + ":htchuyen, :kqdieutri, :huongdt, :tuyencmkt, :dudk, :giatri1nam, :phuongphaptt) ";

                NpgsqlCommand npgCommand = new NpgsqlCommand(strQuery, bsConn);
                npgCommand.Parameters.Add(new NpgsqlParameter(":mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                npgCommand.Parameters.Add(new NpgsqlParameter(":maba", NpgsqlDbType.Varchar)).Value = pMaBA;
                npgCommand.Parameters.Add(new NpgsqlParameter(":makb", NpgsqlDbType.Varchar)).Value = pMaKB;
                npgCommand.Parameters.Add(new NpgsqlParameter(":noitru", NpgsqlDbType.Integer)).Value = pNoiTru;
                npgCommand.Parameters.Add(new NpgsqlParameter(":maicd", NpgsqlDbType.Varchar)).Value = pMaICD;
                npgCommand.Parameters.Add(new NpgsqlParameter(":kqcdoan", NpgsqlDbType.Varchar)).Value = pKQCDoan;
                npgCommand.Parameters.Add(new NpgsqlParameter(":ngaycv", NpgsqlDbType.Timestamp)).Value = pNgayCV;
                npgCommand.Parameters.Add(new NpgsqlParameter(":mabv", NpgsqlDbType.Varchar)).Value = pMaBV;
                npgCommand.Parameters.Add(new NpgsqlParameter(":lydo", NpgsqlDbType.Varchar)).Value = pLyDo;
                npgCommand.Parameters.Add(new NpgsqlParameter(":malydocv", NpgsqlDbType.Varchar)).Value = pMaLD;
                npgCommand.Parameters.Add(new NpgsqlParameter(":phuongtien", NpgsqlDbType.Varchar)).Value = pPhuongTien;
                npgCommand.Parameters.Add(new NpgsqlParameter(":manvc", NpgsqlDbType.Varchar)).Value = pMaNVC;
                npgCommand.Parameters.Add(new NpgsqlParameter(":dauhieuls", NpgsqlDbType.Varchar)).Value = pDauHieuLS;
                npgCommand.Parameters.Add(new NpgsqlParameter(":tinhtrang", NpgsqlDbType.Varchar)).Value = pTinhTrang;
                npgCommand.Parameters.Add(new NpgsqlParameter(":manv", NpgsqlDbType.Varchar)).Value = pMaNV;
                // As in AddNew, the audit columns come from the constructor fields, not the
                // parameters.
                npgCommand.Parameters.Add(new NpgsqlParameter(":taikhoan", NpgsqlDbType.Varchar)).Value = strTaiKhoan;
                npgCommand.Parameters.Add(new NpgsqlParameter(":tenmay", NpgsqlDbType.Varchar)).Value = strTenMay;
                npgCommand.Parameters.Add(new NpgsqlParameter(":thangkt", NpgsqlDbType.Varchar)).Value = strThangKT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":namkt", NpgsqlDbType.Varchar)).Value = strNamKT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":madv", NpgsqlDbType.Varchar)).Value = pMaDV;
                // maphong is always NULL here as well.
                npgCommand.Parameters.Add(new NpgsqlParameter(":maphong", NpgsqlDbType.Varchar)).Value = oNull;
                npgCommand.Parameters.Add(new NpgsqlParameter(":sogiuong", NpgsqlDbType.Varchar)).Value = pGiuong;
                npgCommand.Parameters.Add(new NpgsqlParameter(":noigioithieu", NpgsqlDbType.Numeric)).Value = pTuyen;
                npgCommand.Parameters.Add(new NpgsqlParameter(":xetnghiem", NpgsqlDbType.Varchar)).Value = pXetNghiem;
                npgCommand.Parameters.Add(new NpgsqlParameter(":thuoc", NpgsqlDbType.Varchar)).Value = pThuoc;
                npgCommand.Parameters.Add(new NpgsqlParameter(":socv", NpgsqlDbType.Varchar)).Value = pSoCV;
                npgCommand.Parameters.Add(new NpgsqlParameter(":lydoct", NpgsqlDbType.Numeric)).Value = pLyDoCT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":htchuyen", NpgsqlDbType.Numeric)).Value = pHinhThucCT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":kqdieutri", NpgsqlDbType.Numeric)).Value = pKQDT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":huongdt", NpgsqlDbType.Varchar)).Value = pHuongDT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":tuyencmkt", NpgsqlDbType.Numeric)).Value = pTuyenCMKT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":dudk", NpgsqlDbType.Numeric)).Value = pDuDK;
                npgCommand.Parameters.Add(new NpgsqlParameter(":giatri1nam", NpgsqlDbType.Numeric)).Value = pGiatri1nam;
                npgCommand.Parameters.AddWithValue(":phuongphaptt", pPhuongPhapTT);

                // Runs one INSERT with no existence check of its own.
                npgCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Errors are shown in a message box and not rethrown, so the caller cannot tell
                // the insert failed.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }

        /// <summary>
        /// Overwrites every column except the keys and socv on the rows of tbl_c_chuyenvien or
        /// tbl_s_chuyenvien matching pMaBN, pMaBA, pMaKB and COALESCE(noitru,0) = pNoiTru; all
        /// matching rows are changed.
        /// </summary>
        public void UpdateExist(string pMaBN, string pMaBA, string pMaKB, int pNoiTru, string pMaICD, string pKQCDoan, DateTime pNgayCV, string pMaBV,
                                string pLyDo, string pMaLD, string pPhuongTien, string pMaNVC, string pDauHieuLS, string pTinhTrang,
                                string pMaNV, string pTaiKhoan, string pTenMay, string pThangKT, string pNamKT, string pMaDV, string pBuong, string pGiuong,
                                 int pTuyen, string pXetNghiem, string pThuoc, int pLyDoCT, int pHinhThucCT, int pKQDT, string pHuongDT, int pTuyenCMKT, int pDuDK,
                                int pGiatri1nam, string pPhuongPhapTT)
        {
            string strTable;
            object oNull = System.DBNull.Value;

            // Table choice follows the same CheckKetChuyen test as AddNew, so an update reaches
            // the table the insert wrote to.
            if (!(oCheckLogIn.CheckKetChuyen(strThang)))
            {
                strTable = this.oTableName.tbl_c_chuyenvien;
            }
            else
            {
                strTable = this.oTableName.tbl_s_chuyenvien;
            }
            try
            {
                // noitru is both set and filtered with :noitru, so it is rewritten with the same
                // value; a stored NULL noitru matched by pNoiTru = 0 becomes 0. The WHERE has no
                // xoa condition.
                string strQuery
                    = "update " + strTable + " set "
                    + " madv = :madv, "
                    + " maphong = :maphong, "
                    + " sogiuong = :sogiuong, "
                    + " ngaycv = :ngaycv, "
                    + " noitru = :noitru, "
                    + " maicd = :maicd, "
                    + " kqcdoan = :kqcdoan, "
                    + " mabv = :mabv, "
                    + " lydo = :lydo,  "
                    + "  malydocv=:malydocv, "
                    + " phuongtien = :phuongtien, "
                    + " manvc  = :manvc, "
                    + " dauhieuls = :dauhieuls, "
                    + " tinhtrang  = :tinhtrang, "
                    + " manv = :manv, "
                    + " noigioithieu = :noigioithieu, "
                    + " thangkt = :thangkt, "
                    + " namkt = :namkt, "
                    + " taikhoan = :taikhoan, "
                    + " tenmay = :tenmay, "
                    + " xetnghiem = :xetnghiem, "
                    + " thuoc = :thuoc, "
                    + " lydoct = :lydoct, "
                    + " htchuyen = :htchuyen, "
                    + " kqdieutri = :kqdieutri, "
                    + " huongdt = :huongdt, "
                    + " tuyencmkt = :tuyencmkt, "
                    + " dudk = :dudk, "
                    + " giatri1nam = :giatri1nam, "
                    + " phuongphaptt = :phuongphaptt "
                    + " where " + "mabn = :mabn "
                    + "AND maba = :maba "
                    + " and makb = :makb "
                    + "AND COALESCE(noitru,0) = :noitru";

                // Parameters bound here must cover every :name in the SET and WHERE parts; the set
                // matches AddNew except that :socv is absent.
                NpgsqlCommand npgCommand = new NpgsqlCommand(strQuery, bsConn);
                npgCommand.Parameters.Add(new NpgsqlParameter(":mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                npgCommand.Parameters.Add(new NpgsqlParameter(":maba", NpgsqlDbType.Varchar)).Value = pMaBA;
                npgCommand.Parameters.Add(new NpgsqlParameter(":makb", NpgsqlDbType.Varchar)).Value = pMaKB;
                npgCommand.Parameters.Add(new NpgsqlParameter(":noitru", NpgsqlDbType.Integer)).Value = pNoiTru;
                npgCommand.Parameters.Add(new NpgsqlParameter(":maicd", NpgsqlDbType.Varchar)).Value = pMaICD;
                npgCommand.Parameters.Add(new NpgsqlParameter(":kqcdoan", NpgsqlDbType.Varchar)).Value = pKQCDoan;
                npgCommand.Parameters.Add(new NpgsqlParameter(":ngaycv", NpgsqlDbType.Timestamp)).Value = pNgayCV;
                npgCommand.Parameters.Add(new NpgsqlParameter(":mabv", NpgsqlDbType.Varchar)).Value = pMaBV;
                npgCommand.Parameters.Add(new NpgsqlParameter(":lydo", NpgsqlDbType.Varchar)).Value = pLyDo;
                npgCommand.Parameters.Add(new NpgsqlParameter(":malydocv", NpgsqlDbType.Varchar)).Value = pMaLD;
                npgCommand.Parameters.Add(new NpgsqlParameter(":phuongtien", NpgsqlDbType.Varchar)).Value = pPhuongTien;
                npgCommand.Parameters.Add(new NpgsqlParameter(":manvc", NpgsqlDbType.Varchar)).Value = pMaNVC;
                npgCommand.Parameters.Add(new NpgsqlParameter(":dauhieuls", NpgsqlDbType.Varchar)).Value = pDauHieuLS;
                npgCommand.Parameters.Add(new NpgsqlParameter(":tinhtrang", NpgsqlDbType.Varchar)).Value = pTinhTrang;
                npgCommand.Parameters.Add(new NpgsqlParameter(":manv", NpgsqlDbType.Varchar)).Value = pMaNV;
                // Audit columns again come from the constructor fields.
                npgCommand.Parameters.Add(new NpgsqlParameter(":taikhoan", NpgsqlDbType.Varchar)).Value = strTaiKhoan;
                npgCommand.Parameters.Add(new NpgsqlParameter(":tenmay", NpgsqlDbType.Varchar)).Value = strTenMay;
                npgCommand.Parameters.Add(new NpgsqlParameter(":thangkt", NpgsqlDbType.Varchar)).Value = strThangKT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":namkt", NpgsqlDbType.Varchar)).Value = strNamKT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":madv", NpgsqlDbType.Varchar)).Value = pMaDV;
                // maphong is set to NULL on every update, overwriting any earlier value.
                npgCommand.Parameters.Add(new NpgsqlParameter(":maphong", NpgsqlDbType.Varchar)).Value = oNull;
                npgCommand.Parameters.Add(new NpgsqlParameter(":sogiuong", NpgsqlDbType.Varchar)).Value = pGiuong;
                npgCommand.Parameters.Add(new NpgsqlParameter(":noigioithieu", NpgsqlDbType.Numeric)).Value = pTuyen;
                npgCommand.Parameters.Add(new NpgsqlParameter(":xetnghiem", NpgsqlDbType.Varchar)).Value = pXetNghiem;
                npgCommand.Parameters.Add(new NpgsqlParameter(":thuoc", NpgsqlDbType.Varchar)).Value = pThuoc;
                npgCommand.Parameters.Add(new NpgsqlParameter(":lydoct", NpgsqlDbType.Numeric)).Value = pLyDoCT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":htchuyen", NpgsqlDbType.Numeric)).Value = pHinhThucCT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":kqdieutri", NpgsqlDbType.Numeric)).Value = pKQDT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":huongdt", NpgsqlDbType.Varchar)).Value = pHuongDT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":tuyencmkt", NpgsqlDbType.Numeric)).Value = pTuyenCMKT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":dudk", NpgsqlDbType.Numeric)).Value = pDuDK;
                npgCommand.Parameters.Add(new NpgsqlParameter(":giatri1nam", NpgsqlDbType.Numeric)).Value = pGiatri1nam;
                npgCommand.Parameters.AddWithValue(":phuongphaptt", pPhuongPhapTT);

                // If no row matches the keys, the UPDATE changes nothing and raises no error.
                npgCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Failures are reported in a message box and swallowed, like AddNew.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }
        /// <summary>
        /// The _lao counterpart of UpdateExist: same SET list, same WHERE keys, same bindings, but
        /// on tbl_c_chuyenvien_lao or tbl_s_chuyenvien_lao.
        /// </summary>
        public void UpdateExist_CVlao(string pMaBN, string pMaBA, string pMaKB, int pNoiTru, string pMaICD, string pKQCDoan, DateTime pNgayCV, string pMaBV,
                                string pLyDo, string pMaLD, string pPhuongTien, string pMaNVC, string pDauHieuLS, string pTinhTrang,
                                string pMaNV, string pTaiKhoan, string pTenMay, string pThangKT, string pNamKT, string pMaDV, string pBuong, string pGiuong,
                                 int pTuyen, string pXetNghiem, string pThuoc, int pLyDoCT, int pHinhThucCT, int pKQDT, string pHuongDT, int pTuyenCMKT, int pDuDK,
                                int pGiatri1nam, string pPhuongPhapTT)
        {
            string strTable;
            object oNull = System.DBNull.Value;

            // CheckKetChuyen false picks tbl_c_chuyenvien_lao and true tbl_s_chuyenvien_lao.
            if (!(oCheckLogIn.CheckKetChuyen(strThang)))
            {
                strTable = this.oTableName.tbl_c_chuyenvien_lao;
            }
            else
            {
                strTable = this.oTableName.tbl_s_chuyenvien_lao;
            }
            try
            {
                // The statement text matches UpdateExist, so both must change together when
                // columns are added.
                string strQuery
                    = "update " + strTable + " set "
                    + " madv = :madv, "
                    + " maphong = :maphong, "
                    + " sogiuong = :sogiuong, "
                    + " ngaycv = :ngaycv, "
                    + " noitru = :noitru, "
                    + " maicd = :maicd, "
                    + " kqcdoan = :kqcdoan, "
                    + " mabv = :mabv, "
                    + " lydo = :lydo,  "
                    + "  malydocv=:malydocv, "
                    + " phuongtien = :phuongtien, "
                    + " manvc  = :manvc, "
                    + " dauhieuls = :dauhieuls, "
                    + " tinhtrang  = :tinhtrang, "
                    + " manv = :manv, "
                    + " noigioithieu = :noigioithieu, "
                    + " thangkt = :thangkt, "
                    + " namkt = :namkt, "
                    + " taikhoan = :taikhoan, "
                    + " tenmay = :tenmay, "
                    + " xetnghiem = :xetnghiem, "
                    + " thuoc = :thuoc, "
                    + " lydoct = :lydoct, "
                    + " htchuyen = :htchuyen, "
                    + " kqdieutri = :kqdieutri, "
                    + " huongdt = :huongdt, "
                    + " tuyencmkt = :tuyencmkt, "
                    + " dudk = :dudk, "
                    + " giatri1nam = :giatri1nam, "
                    + " phuongphaptt = :phuongphaptt "
                    + " where " + "mabn = :mabn "
                    + "AND maba = :maba "
                    + " and makb = :makb "
                    + "AND COALESCE(noitru,0) = :noitru";

                NpgsqlCommand npgCommand = new NpgsqlCommand(strQuery, bsConn);
                npgCommand.Parameters.Add(new NpgsqlParameter(":mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                npgCommand.Parameters.Add(new NpgsqlParameter(":maba", NpgsqlDbType.Varchar)).Value = pMaBA;
                npgCommand.Parameters.Add(new NpgsqlParameter(":makb", NpgsqlDbType.Varchar)).Value = pMaKB;
                npgCommand.Parameters.Add(new NpgsqlParameter(":noitru", NpgsqlDbType.Integer)).Value = pNoiTru;
                npgCommand.Parameters.Add(new NpgsqlParameter(":maicd", NpgsqlDbType.Varchar)).Value = pMaICD;
                npgCommand.Parameters.Add(new NpgsqlParameter(":kqcdoan", NpgsqlDbType.Varchar)).Value = pKQCDoan;
                npgCommand.Parameters.Add(new NpgsqlParameter(":ngaycv", NpgsqlDbType.Timestamp)).Value = pNgayCV;
                npgCommand.Parameters.Add(new NpgsqlParameter(":mabv", NpgsqlDbType.Varchar)).Value = pMaBV;
                npgCommand.Parameters.Add(new NpgsqlParameter(":lydo", NpgsqlDbType.Varchar)).Value = pLyDo;
                npgCommand.Parameters.Add(new NpgsqlParameter(":malydocv", NpgsqlDbType.Varchar)).Value = pMaLD;
                npgCommand.Parameters.Add(new NpgsqlParameter(":phuongtien", NpgsqlDbType.Varchar)).Value = pPhuongTien;
                npgCommand.Parameters.Add(new NpgsqlParameter(":manvc", NpgsqlDbType.Varchar)).Value = pMaNVC;
                npgCommand.Parameters.Add(new NpgsqlParameter(":dauhieuls", NpgsqlDbType.Varchar)).Value = pDauHieuLS;
                npgCommand.Parameters.Add(new NpgsqlParameter(":tinhtrang", NpgsqlDbType.Varchar)).Value = pTinhTrang;
                npgCommand.Parameters.Add(new NpgsqlParameter(":manv", NpgsqlDbType.Varchar)).Value = pMaNV;
                npgCommand.Parameters.Add(new NpgsqlParameter(":taikhoan", NpgsqlDbType.Varchar)).Value = strTaiKhoan;
                npgCommand.Parameters.Add(new NpgsqlParameter(":tenmay", NpgsqlDbType.Varchar)).Value = strTenMay;
                npgCommand.Parameters.Add(new NpgsqlParameter(":thangkt", NpgsqlDbType.Varchar)).Value = strThangKT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":namkt", NpgsqlDbType.Varchar)).Value = strNamKT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":madv", NpgsqlDbType.Varchar)).Value = pMaDV;
                npgCommand.Parameters.Add(new NpgsqlParameter(":maphong", NpgsqlDbType.Varchar)).Value = oNull;
                npgCommand.Parameters.Add(new NpgsqlParameter(":sogiuong", NpgsqlDbType.Varchar)).Value = pGiuong;
                npgCommand.Parameters.Add(new NpgsqlParameter(":noigioithieu", NpgsqlDbType.Numeric)).Value = pTuyen;
                npgCommand.Parameters.Add(new NpgsqlParameter(":xetnghiem", NpgsqlDbType.Varchar)).Value = pXetNghiem;
                npgCommand.Parameters.Add(new NpgsqlParameter(":thuoc", NpgsqlDbType.Varchar)).Value = pThuoc;
                npgCommand.Parameters.Add(new NpgsqlParameter(":lydoct", NpgsqlDbType.Numeric)).Value = pLyDoCT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":htchuyen", NpgsqlDbType.Numeric)).Value = pHinhThucCT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":kqdieutri", NpgsqlDbType.Numeric)).Value = pKQDT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":huongdt", NpgsqlDbType.Varchar)).Value = pHuongDT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":tuyencmkt", NpgsqlDbType.Numeric)).Value = pTuyenCMKT;
                npgCommand.Parameters.Add(new NpgsqlParameter(":dudk", NpgsqlDbType.Numeric)).Value = pDuDK;
                npgCommand.Parameters.Add(new NpgsqlParameter(":giatri1nam", NpgsqlDbType.Numeric)).Value = pGiatri1nam;
                npgCommand.Parameters.AddWithValue(":phuongphaptt", pPhuongPhapTT);

                // Zero matched rows is not treated as an error.
                npgCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Errors are shown and swallowed here too.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }

        /// <summary>
        /// Soft-deletes the transfer row (chuyenvien when iCV = 0, chuyenvienlao otherwise) and
        /// releases its socv number, both inside one transaction so that either both changes are
        /// committed or both are rolled back.
        /// </summary>
        public void DelChuyenVien(string pMaBN, string pMaBA, string pSoCV, DateTime pNgayXoa, int iCV)
        {
            // The transaction is begun on the shared bsConn; the commands built in the helpers are
            // created on the same connection.
            NpgsqlTransaction trans = bsConn.BeginTransaction();

            try
            {
                // These calls resolve by argument count to the private four-argument overloads,
                // which only touch rows with noitru 1.
                if (iCV == 0)
                    DelChuyenVien(pMaBN, pMaBA, pSoCV, pNgayXoa);
                else
                    DelChuyenVien_Lao(pMaBN, pMaBA, pSoCV, pNgayXoa);

                // Releasing the number comes after the row update, so a failure in the row update
                // skips the release and the rollback undoes both.
                DelSoChuyenVien(pSoCV);

                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                // The exception is rethrown after the rollback, so unlike AddNew the caller sees
                // the failure.
                throw ex;
            }

        }

        /// <summary>
        /// Same pattern as DelChuyenVien for rows with noitru 2 in current.chuyenvien: soft-delete,
        /// release the socv number, commit, or roll back and rethrow.
        /// </summary>
        public void DelChuyenVienTam(string pMaBN, string pMaBA, string pSoCV, DateTime pNgayXoa)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();

            try
            {
                // Resolves to the private three-argument overload; pNgayXoa is not passed on,
                // because the helper stamps ngayxoa from the database clock.
                DelChuyenVienTam(pMaBN, pMaBA, pSoCV);

                DelSoChuyenVien(pSoCV);

                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Marks matching current.chuyenvien rows with xoa = 1 and ngayxoa = CURRENT_TIMESTAMP
        /// instead of deleting them; the table name is fixed here rather than chosen through
        /// CheckKetChuyen.
        /// </summary>
        private void DelChuyenVien(string pMaBN, string pMaBA, string pSoCV, DateTime pNgayXoa)
        {
            // Only rows with COALESCE(noitru,0) = 1 and the given mabn, maba and socv are marked;
            // pNgayXoa does not reach the SQL.
            string strQuery
                = " UPDATE current.chuyenvien "
                + " SET "
                + "    xoa = 1, "
                + "    ngayxoa = CURRENT_TIMESTAMP "
                + " WHERE mabn ='" + SqlText(pMaBN) + "' "
                + "   AND maba ='" + SqlText(pMaBA) + "' "
                + "   AND socv ='" + SqlText(pSoCV) + "' "
                + "   AND COALESCE(noitru,0) = 1";

            NpgsqlCommand npgCommand = new NpgsqlCommand(strQuery, bsConn);
            npgCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Same soft delete as the chuyenvien helper, applied to current.chuyenvienlao rows with
        /// noitru 1.
        /// </summary>
        private void DelChuyenVien_Lao(string pMaBN, string pMaBA, string pSoCV, DateTime pNgayXoa)
        {
            string strQuery
                = " UPDATE current.chuyenvienlao "
                + " SET "
                + "    xoa = 1, "
                + "    ngayxoa = CURRENT_TIMESTAMP "
                + " WHERE mabn ='" + SqlText(pMaBN) + "' "
                + "   AND maba ='" + SqlText(pMaBA) + "' "
                + "   AND socv ='" + SqlText(pSoCV) + "' "
                + "   AND COALESCE(noitru,0) = 1";

            NpgsqlCommand npgCommand = new NpgsqlCommand(strQuery, bsConn);
            npgCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Soft-deletes current.chuyenvien rows with COALESCE(noitru,0) = 2 for the given mabn,
        /// maba and socv.
        /// </summary>
        private void DelChuyenVienTam(string pMaBN, string pMaBA, string pSoCV)
        {
            string strQuery
                = " UPDATE current.chuyenvien "
                + " SET "
                + "    xoa = 1, "
                + "    ngayxoa = CURRENT_TIMESTAMP "
                + " WHERE mabn ='" + SqlText(pMaBN) + "' "
                + "   AND maba ='" + SqlText(pMaBA) + "' "
                + "   AND socv ='" + SqlText(pSoCV) + "' "
                + "   AND COALESCE(noitru,0) = 2";

            NpgsqlCommand npgCommand = new NpgsqlCommand(strQuery, bsConn);
            npgCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Clears the tam and dacap flags of the current.socv row for the number, keyed only by
        /// socv, so the number is released regardless of which mabn used it.
        /// </summary>
        private void DelSoChuyenVien(string pSoCV)
        {
            string strQuery
                = " UPDATE current.socv "
                + " SET tam = false, dacap = false "
                + " WHERE socv = '" + SqlText(pSoCV) + "'";

            NpgsqlCommand npgCommand = new NpgsqlCommand(strQuery, bsConn);
            npgCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Lists the live current.chuyenvien rows for the given mabn, maba and noitru, with the
        /// hospital name and 0 in place of NULL for tuyencmkt, lydoct, htchuyen and dudk.
        /// </summary>
        public DataTable ChuyenVienTam(string pMaBN, string pMaBA, int pNoiTru)
        {
            // The comma join with a.mabv = b.mabv is an inner join, so a row whose mabv has no
            // dmbenhvien entry is not returned; a NULL noitru counts as 0 for the pNoiTru filter.
            string strQuery
                = " SELECT socv,a.mabv,b.tenbv,COALESCE(a.tuyencmkt,0) as tuyencmkt, dauhieuls,xetnghiem,thuoc,tinhtrang,lydo,ngaycv,phuongtien, "
                + " manvc,huongdt,COALESCE(lydoct,0) as lydoct,COALESCE(htchuyen,0) as htchuyen,COALESCE(dudk,0) as dudk, a.maicd, a.kqcdoan "
                + " FROM current.chuyenvien a, current.dmbenhvien b "
                + " WHERE mabn ='" + SqlText(pMaBN) + "' "
                + "  AND maba ='" + SqlText(pMaBA) + "'  "
                + "  AND COALESCE(noitru,0) =" + pNoiTru.ToString()
                + "  AND COALESCE(a.xoa,0)=0  "
                + "  AND a.mabv = b.mabv ";

            DataTable dt = GetTable(strQuery);

            return dt;
        }

        /// <summary>
        /// Returns true when pTable has any row whose makb equals pMaBA and whose mabn equals
        /// pMaBN; pTable goes into the SQL as given, and xoa is not checked.
        /// </summary>
        public bool KiemTraTonTai(string pTable, string pMaBN, string pMaBA)
        {
            Hashtable htResults = null;

            string strQuery
                = " select * from " + pTable
                + " where makb = '" + SqlText(pMaBA) + "'"
                + "      AND mabn = '" + SqlText(pMaBN) + "'";

            // Existence is judged only by whether the returned Hashtable has entries.
            htResults = GetOneRow(strQuery);

            if (htResults.Count > 0) return true;
            else return false;
        }

        /// <summary>
        /// Soft-deletes every current.chuyentiep row for the mabn and makb (pMaBA is matched
        /// against makb) by setting xoa and ngayxoa; it opens no transaction of its own.
        /// </summary>
        public void DelChuyenTiep(string pMaBN, string pMaBA)
        {
            string strQuery = "";
            strQuery += "UPDATE CURRENT.chuyentiep \n";
            strQuery += "SET    xoa = 1, \n";
            strQuery += "       ngayxoa = CURRENT_TIMESTAMP \n";
            strQuery += "WHERE  mabn = '" + SqlText(pMaBN) + "' \n";
            strQuery += "       AND makb = '" + SqlText(pMaBA) + "' ";

            NpgsqlCommand npgCommand = new NpgsqlCommand(strQuery, bsConn);
            npgCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Inserts one current.chuyentiep row with 39 columns; pMaBA is stored in makb, and every
        /// DateTime argument is always sent as a value because the parameters are non-nullable.
        /// </summary>
        public void InsertChuyenTiep(string pMaBN, string pMaBA, string pmanv, string ptinhtrang, string plydo, string pnoinhan,
            DateTime pngaychuyen, DateTime pngaychamsoc, int parv, string parvls, string parvcd4, string parvlym, string parvcn, string ppdbd,
            DateTime ppdbdtu, DateTime pcottu, DateTime pcotden, string pchandoan, string pbk, string ppdsd, DateTime ppdsdtu, DateTime ppdsdden, int pgdls,
            string pbenhly, string pluuy, string pcd4, string plym, string phb, string palt, DateTime parvtu, DateTime parvden, string pthuoc1,
            int psoluong1, string pthuoc2, int psoluong2, string pthuoc3, int psoluong3, string pthuoc4, int psoluong4)
        {
            try
            {
                // The 39 columns and 39 placeholders must stay in the same order and count.
                string strQuery = " INSERT INTO current.chuyentiep ( "
                                + "		mabn, makb, manv, tinhtrang, lydo, noinhan, ngaychuyen, "
                                + "		ngaychamsoc, arv, arvls, arvcd4, arvlym, arvcn, pdbd, "
                                + "		pdbdtu, cottu, cotden, chandoan, bk, pdsd, pdsdtu, pdsdden, "
                                + "		gdls, benhly, luuy, cd4, lym, hb, alt, arvtu, arvden, thuoc1, "
                                + "		soluong1, thuoc2, soluong2, thuoc3, soluong3, thuoc4, soluong4 "
                                + "		) "
                                + "	  VALUES ( "
                                + "		:mabn, :makb, :manv, :tinhtrang, :lydo, :noinhan, :ngaychuyen, "
                                + "		:ngaychamsoc, :arv, :arvls, :arvcd4, :arvlym, :arvcn, :pdbd, "
                                + "		:pdbdtu, :cottu, :cotden, :chandoan, :bk, :pdsd, :pdsdtu, :pdsdden, "
                                + "		:gdls, :benhly, :luuy, :cd4, :lym, :hb, :alt, :arvtu, :arvden, :thuoc1, "
                                + "		:soluong1, :thuoc2, :soluong2, :thuoc3, :soluong3, :thuoc4, :soluong4 "
                                + "		) ";

                NpgsqlCommand npgCommand = new NpgsqlCommand(strQuery, bsConn);

                // Parameter names here carry no colon prefix; the statement refers to them as
                // :mabn and so on.
                npgCommand.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                npgCommand.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaBA;
                npgCommand.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pmanv;
                npgCommand.Parameters.Add(new NpgsqlParameter("tinhtrang", NpgsqlDbType.Varchar)).Value = ptinhtrang;
                npgCommand.Parameters.Add(new NpgsqlParameter("lydo", NpgsqlDbType.Varchar)).Value = plydo;
                npgCommand.Parameters.Add(new NpgsqlParameter("noinhan", NpgsqlDbType.Varchar)).Value = pnoinhan;
                npgCommand.Parameters.Add(new NpgsqlParameter("ngaychuyen", NpgsqlDbType.Timestamp)).Value = pngaychuyen;
                npgCommand.Parameters.Add(new NpgsqlParameter("ngaychamsoc", NpgsqlDbType.Timestamp)).Value = pngaychamsoc;
                // arv, gdls and the four soluong values are ints sent as Numeric; the other ARV
                // and test fields are text.
                npgCommand.Parameters.Add(new NpgsqlParameter("arv", NpgsqlDbType.Numeric)).Value = parv;
                npgCommand.Parameters.Add(new NpgsqlParameter("arvls", NpgsqlDbType.Varchar)).Value = parvls;
                npgCommand.Parameters.Add(new NpgsqlParameter("arvcd4", NpgsqlDbType.Varchar)).Value = parvcd4;
                npgCommand.Parameters.Add(new NpgsqlParameter("arvlym", NpgsqlDbType.Varchar)).Value = parvlym;
                npgCommand.Parameters.Add(new NpgsqlParameter("arvcn", NpgsqlDbType.Varchar)).Value = parvcn;
                npgCommand.Parameters.Add(new NpgsqlParameter("pdbd", NpgsqlDbType.Varchar)).Value = ppdbd;
                npgCommand.Parameters.Add(new NpgsqlParameter("pdbdtu", NpgsqlDbType.Timestamp)).Value = ppdbdtu;
                npgCommand.Parameters.Add(new NpgsqlParameter("cottu", NpgsqlDbType.Timestamp)).Value = pcottu;
                npgCommand.Parameters.Add(new NpgsqlParameter("cotden", NpgsqlDbType.Timestamp)).Value = pcotden;
                npgCommand.Parameters.Add(new NpgsqlParameter("chandoan", NpgsqlDbType.Varchar)).Value = pchandoan;
                npgCommand.Parameters.Add(new NpgsqlParameter("bk", NpgsqlDbType.Varchar)).Value = pbk;
                npgCommand.Parameters.Add(new NpgsqlParameter("pdsd", NpgsqlDbType.Varchar)).Value = ppdsd;
                npgCommand.Parameters.Add(new NpgsqlParameter("pdsdtu", NpgsqlDbType.Timestamp)).Value = ppdsdtu;
                npgCommand.Parameters.Add(new NpgsqlParameter("pdsdden", NpgsqlDbType.Timestamp)).Value = ppdsdden;
                npgCommand.Parameters.Add(new NpgsqlParameter("gdls", NpgsqlDbType.Numeric)).Value = pgdls;
                npgCommand.Parameters.Add(new NpgsqlParameter("benhly", NpgsqlDbType.Varchar)).Value = pbenhly;
                npgCommand.Parameters.Add(new NpgsqlParameter("luuy", NpgsqlDbType.Varchar)).Value = pluuy;
                npgCommand.Parameters.Add(new NpgsqlParameter("cd4", NpgsqlDbType.Varchar)).Value = pcd4;
                npgCommand.Parameters.Add(new NpgsqlParameter("lym", NpgsqlDbType.Varchar)).Value = plym;
                npgCommand.Parameters.Add(new NpgsqlParameter("hb", NpgsqlDbType.Varchar)).Value = phb;
                npgCommand.Parameters.Add(new NpgsqlParameter("alt", NpgsqlDbType.Varchar)).Value = palt;
                npgCommand.Parameters.Add(new NpgsqlParameter("arvtu", NpgsqlDbType.Timestamp)).Value = parvtu;
                npgCommand.Parameters.Add(new NpgsqlParameter("arvden", NpgsqlDbType.Timestamp)).Value = parvden;
                npgCommand.Parameters.Add(new NpgsqlParameter("thuoc1", NpgsqlDbType.Varchar)).Value = pthuoc1;
                npgCommand.Parameters.Add(new NpgsqlParameter("soluong1", NpgsqlDbType.Numeric)).Value = psoluong1;
                npgCommand.Parameters.Add(new NpgsqlParameter("thuoc2", NpgsqlDbType.Varchar)).Value = pthuoc2;
                npgCommand.Parameters.Add(new NpgsqlParameter("soluong2", NpgsqlDbType.Numeric)).Value = psoluong2;
                npgCommand.Parameters.Add(new NpgsqlParameter("thuoc3", NpgsqlDbType.Varchar)).Value = pthuoc3;
                npgCommand.Parameters.Add(new NpgsqlParameter("soluong3", NpgsqlDbType.Numeric)).Value = psoluong3;
                npgCommand.Parameters.Add(new NpgsqlParameter("thuoc4", NpgsqlDbType.Varchar)).Value = pthuoc4;
                npgCommand.Parameters.Add(new NpgsqlParameter("soluong4", NpgsqlDbType.Numeric)).Value = psoluong4;

                // Adds a new row on each call, so calling it twice for the same keys leaves two
                // rows.
                npgCommand.ExecuteNonQuery();
            }
            catch (NpgsqlException ex)
            {
                // Database errors are rethrown to the caller; other exception types also propagate
                // because they are not caught.
                throw ex;
            }

        }
        /// <summary>
        /// Rewrites all non-key columns of every current.chuyentiep row whose mabn and makb match,
        /// with makb taken from pMaBA; xoa is not in the WHERE, so rows already marked deleted are
        /// updated too.
        /// </summary>
        public void UpdateChuyenTiep(string pMaBN, string pMaBA, string pmanv, string ptinhtrang, string plydo, string pnoinhan,
            DateTime pngaychuyen, DateTime pngaychamsoc, int parv, string parvls, string parvcd4, string parvlym, string parvcn, string ppdbd,
            DateTime ppdbdtu, DateTime pcottu, DateTime pcotden, string pchandoan, string pbk, string ppdsd, DateTime ppdsdtu, DateTime ppdsdden, int pgdls,
            string pbenhly, string pluuy, string pcd4, string plym, string phb, string palt, DateTime parvtu, DateTime parvden, string pthuoc1,
            int psoluong1, string pthuoc2, int psoluong2, string pthuoc3, int psoluong3, string pthuoc4, int psoluong4)
        {
            try
            {
                // The SET list names 37 columns and the WHERE the 2 keys, matching the 39
                // parameters bound below.
                string strQuery = " UPDATE current.chuyentiep "
                                + " SET     "
                                + "     manv = :manv, "
                                + "     tinhtrang = :tinhtrang, "
                                + "     lydo = :lydo, "
                                + "     noinhan = :noinhan, "
                                + "     ngaychuyen = :ngaychuyen, "
                                + "     ngaychamsoc = :ngaychamsoc, "
                                + "     arv = :arv, "
                                + "     arvls = :arvls, "
                                + "     arvcd4 = :arvcd4, "
                                + "     arvlym = :arvlym, "
                                + "     arvcn = :arvcn, "
                                + "     pdbd = :pdbd, "
                                + "     pdbdtu = :pdbdtu, "
                                + "     cottu = :cottu, "
                                + "     cotden = :cotden, "
                                + "     chandoan = :chandoan, "
                                + "     bk = :bk, "
                                + "     pdsd = :pdsd, "
                                + "     pdsdtu = :pdsdtu, "
                                + "     pdsdden = :pdsdden, "
                                + "     gdls = :gdls, "
                                + "     benhly = :benhly, "
                                + "     luuy = :luuy, "
                                + "     cd4 = :cd4, "
                                + "     lym = :lym, "
                                + "     hb = :hb, "
                                + "     alt = :alt, "
                                + "     arvtu = :arvtu, "
                                + "     arvden = :arvden, "
                                + "     thuoc1 = :thuoc1, "
                                + "     soluong1 = :soluong1, "
                                + "     thuoc2 = :thuoc2, "
                                + "     soluong2 = :soluong2, "
                                + "     thuoc3 = :thuoc3, "
                                + "     soluong3 = :soluong3, "
                                + "     thuoc4 = :thuoc4, "
                                + "     soluong4 = :soluong4 "
                                + "   WHERE mabn = :mabn "
                                + "     AND makb = :makb ";

                // Zero matched rows leaves the table unchanged and raises no error.
                NpgsqlCommand npgCommand = new NpgsqlCommand(strQuery, bsConn);

                npgCommand.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                npgCommand.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaBA;
                npgCommand.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pmanv;
                npgCommand.Parameters.Add(new NpgsqlParameter("tinhtrang", NpgsqlDbType.Varchar)).Value = ptinhtrang;
                npgCommand.Parameters.Add(new NpgsqlParameter("lydo", NpgsqlDbType.Varchar)).Value = plydo;
                npgCommand.Parameters.Add(new NpgsqlParameter("noinhan", NpgsqlDbType.Varchar)).Value = pnoinhan;
                npgCommand.Parameters.Add(new NpgsqlParameter("ngaychuyen", NpgsqlDbType.Timestamp)).Value = pngaychuyen;
                npgCommand.Parameters.Add(new NpgsqlParameter("ngaychamsoc", NpgsqlDbType.Timestamp)).Value = pngaychamsoc;
                npgCommand.Parameters.Add(new NpgsqlParameter("arv", NpgsqlDbType.Numeric)).Value = parv;
                npgCommand.Parameters.Add(new NpgsqlParameter("arvls", NpgsqlDbType.Varchar)).Value = parvls;
                npgCommand.Parameters.Add(new NpgsqlParameter("arvcd4", NpgsqlDbType.Varchar)).Value = parvcd4;
                npgCommand.Parameters.Add(new NpgsqlParameter("arvlym", NpgsqlDbType.Varchar)).Value = parvlym;
                npgCommand.Parameters.Add(new NpgsqlParameter("arvcn", NpgsqlDbType.Varchar)).Value = parvcn;
                npgCommand.Parameters.Add(new NpgsqlParameter("pdbd", NpgsqlDbType.Varchar)).Value = ppdbd;
                npgCommand.Parameters.Add(new NpgsqlParameter("pdbdtu", NpgsqlDbType.Timestamp)).Value = ppdbdtu;
                npgCommand.Parameters.Add(new NpgsqlParameter("cottu", NpgsqlDbType.Timestamp)).Value = pcottu;
                npgCommand.Parameters.Add(new NpgsqlParameter("cotden", NpgsqlDbType.Timestamp)).Value = pcotden;
                npgCommand.Parameters.Add(new NpgsqlParameter("chandoan", NpgsqlDbType.Varchar)).Value = pchandoan;
                npgCommand.Parameters.Add(new NpgsqlParameter("bk", NpgsqlDbType.Varchar)).Value = pbk;
                npgCommand.Parameters.Add(new NpgsqlParameter("pdsd", NpgsqlDbType.Varchar)).Value = ppdsd;
                npgCommand.Parameters.Add(new NpgsqlParameter("pdsdtu", NpgsqlDbType.Timestamp)).Value = ppdsdtu;
                npgCommand.Parameters.Add(new NpgsqlParameter("pdsdden", NpgsqlDbType.Timestamp)).Value = ppdsdden;
                npgCommand.Parameters.Add(new NpgsqlParameter("gdls", NpgsqlDbType.Numeric)).Value = pgdls;
                npgCommand.Parameters.Add(new NpgsqlParameter("benhly", NpgsqlDbType.Varchar)).Value = pbenhly;
                npgCommand.Parameters.Add(new NpgsqlParameter("luuy", NpgsqlDbType.Varchar)).Value = pluuy;
                npgCommand.Parameters.Add(new NpgsqlParameter("cd4", NpgsqlDbType.Varchar)).Value = pcd4;
                npgCommand.Parameters.Add(new NpgsqlParameter("lym", NpgsqlDbType.Varchar)).Value = plym;
                npgCommand.Parameters.Add(new NpgsqlParameter("hb", NpgsqlDbType.Varchar)).Value = phb;
                npgCommand.Parameters.Add(new NpgsqlParameter("alt", NpgsqlDbType.Varchar)).Value = palt;
                npgCommand.Parameters.Add(new NpgsqlParameter("arvtu", NpgsqlDbType.Timestamp)).Value = parvtu;
                npgCommand.Parameters.Add(new NpgsqlParameter("arvden", NpgsqlDbType.Timestamp)).Value = parvden;
                npgCommand.Parameters.Add(new NpgsqlParameter("thuoc1", NpgsqlDbType.Varchar)).Value = pthuoc1;
                npgCommand.Parameters.Add(new NpgsqlParameter("soluong1", NpgsqlDbType.Numeric)).Value = psoluong1;
                npgCommand.Parameters.Add(new NpgsqlParameter("thuoc2", NpgsqlDbType.Varchar)).Value = pthuoc2;
                npgCommand.Parameters.Add(new NpgsqlParameter("soluong2", NpgsqlDbType.Numeric)).Value = psoluong2;
                npgCommand.Parameters.Add(new NpgsqlParameter("thuoc3", NpgsqlDbType.Varchar)).Value = pthuoc3;
                npgCommand.Parameters.Add(new NpgsqlParameter("soluong3", NpgsqlDbType.Numeric)).Value = psoluong3;
                npgCommand.Parameters.Add(new NpgsqlParameter("thuoc4", NpgsqlDbType.Varchar)).Value = pthuoc4;
                npgCommand.Parameters.Add(new NpgsqlParameter("soluong4", NpgsqlDbType.Numeric)).Value = psoluong4;

                npgCommand.ExecuteNonQuery();
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException is caught, and it is rethrown unchanged in meaning.
                throw ex;
            }

        }

        /// <summary>
        /// Returns the live current.chuyentiep row for a mabn and makb (given as pMaBA), with every
        /// stored column including xoa and ngayxoa; rows marked deleted are left out.
        /// </summary>
        public Hashtable htChuyenTiep(string pMaBN, string pMaBA)
        {
            string strQuery = "";
            strQuery += "SELECT mabn, \n";
            strQuery += "       makb, \n";
            strQuery += "       manv, \n";
            strQuery += "       tinhtrang, \n";
            strQuery += "       lydo, \n";
            strQuery += "       noinhan, \n";
            strQuery += "       ngaychuyen, \n";
            strQuery += "       ngaychamsoc, \n";
            strQuery += "       arv, \n";
            strQuery += "       arvls, \n";
            strQuery += "       arvcd4, \n";
            strQuery += "       arvlym, \n";
            strQuery += "       arvcn, \n";
            strQuery += "       pdbd, \n";
            strQuery += "       pdbdtu, \n";
            strQuery += "       cottu, \n";
            strQuery += "       cotden, \n";
            strQuery += "       chandoan, \n";
            strQuery += "       bk, \n";
            strQuery += "       pdsd, \n";
            strQuery += "       pdsdtu, \n";
            strQuery += "       pdsdden, \n";
            strQuery += "       gdls, \n";
            strQuery += "       benhly, \n";
            strQuery += "       luuy, \n";
            strQuery += "       cd4, \n";
            strQuery += "       lym, \n";
            strQuery += "       hb, \n";
            strQuery += "       alt, \n";
            strQuery += "       arvtu, \n";
            strQuery += "       arvden, \n";
            strQuery += "       thuoc1, \n";
            strQuery += "       soluong1, \n";
            strQuery += "       thuoc2, \n";
            strQuery += "       soluong2, \n";
            strQuery += "       thuoc3, \n";
            strQuery += "       soluong3, \n";
            strQuery += "       thuoc4, \n";
            strQuery += "       soluong4, \n";
            strQuery += "       xoa, \n";
            strQuery += "       ngayxoa \n";
            strQuery += "FROM   CURRENT.chuyentiep \n";
            // The newline characters in this text only format the SQL; PostgreSQL ignores them.
            strQuery += "WHERE  mabn = '" + SqlText(pMaBN) + "' \n";
            strQuery += "       AND makb = '" + SqlText(pMaBA) + "' \n";
            strQuery += "       AND COALESCE(xoa, 0) = 0 ";

            return GetOneRow(strQuery);
        }

        /// <summary>
        /// Returns one row joining current.bnnoitru with its khambenh exam and dmbenhnhan data:
        /// admission fields, name, sex text, address, and the vital-sign columns from both tables.
        /// </summary>
        public Hashtable htHuyetAp(string pMaBN, string pMaKB)
        {
            string strQuery = "";

            try
            {
                strQuery = "";

                // DISTINCT collapses identical result rows; the khambenh columns are renamed nv...
                // so they do not clash with the bnnoitru columns of the same name.
                strQuery += " SELECT distinct NT.mabn, NT.makb, NT.maba, NT.ngayvv, NT.madvvv, NT.buong, ";
                strQuery += " NT.sogiuong, NT.noigt, NT.cdoantd, (BN.holot || ' ' || BN.ten) as hoten, ";
                // gioitinh 1 gives Nam; any other value, NULL included, gives Nữ.
                strQuery += " (case when BN.gioitinh = 1 then 'Nam' else 'Nữ' end) as gioitinh,";
                strQuery += " NT.manvvv, NT.lydovv, maicdvv, kqcdoanvv, maicdpvv, kqcdoanpvv,  NT.mahsba, tinhtrangvv, NT.loidan, ";
                // When noict is NULL, noict != '' is NULL and the CASE falls to diachi; only a
                // non-empty noict is used.
                strQuery += " BN.ngaysinh, CASE WHEN bn.noict != '' THEN bn.noict ELSE bn.diachi END AS diachi, ";
                // nhiptho is cast to INTEGER, so a value that cannot be cast makes the whole query
                // fail.
                strQuery += " NT.mach, NT.huyetap, NT.nhietdo, NT.nhiptho::INTEGER, NT.cannang, NT.chieucao, NT.vongdau, NT.vongnguc, ";
                strQuery += " BN.maxa, KB.mach as nvmach, KB.huyetap as nvha, KB.nhietdo as nvnhietdo, KB.nhiptho::INTEGER as nvnhiptho, KB.cannang as nvcannang, ";
                strQuery += " KB.chieucao as nvchieucao, KB.vongdau as nvvongdau, ";
                strQuery += " COALESCE(nt.namsinh, 0) as namsinh ";
                strQuery += "  FROM current.bnnoitru AS NT ";
                strQuery += " LEFT JOIN current.khambenh AS KB ON (NT.mabn = KB.mabn and NT.makb = KB.makb and NT.maba = KB.maba) ";
                // dmbenhnhan joins on KB.mabn, so the name and address come only through the
                // matched khambenh row.
                strQuery += " LEFT JOIN current.dmbenhnhan AS BN ON KB.mabn = BN.mabn ";
                // lower() on both sides makes the mabn and makb comparison case-insensitive.
                strQuery += " WHERE lower(NT.mabn) = lower('" + SqlText(pMaBN) + "') ";
                strQuery += "   AND lower(NT.makb) = lower('" + SqlText(pMaKB) + "')";
                // KB.dakham != 0 is NULL when no khambenh row matched, so the WHERE removes those
                // rows and the left join to khambenh acts like an inner join.
                strQuery += "   AND KB.dakham != 0 ";

                strQuery = strQuery ?? "";
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return GetOneRow(strQuery);
        }

        /// <summary>
        /// Returns the dmdoituong row for a madt code, compared case-insensitively, with bhyt set
        /// to 0 when NULL.
        /// </summary>
        public Hashtable htDoiTuong(string pMaDT)
        {
            string strQuery = "";

            try
            {
                strQuery = "";

                strQuery += " SELECT madt,tendt, COALESCE(bhyt,0) as bhyt ";
                strQuery += "  FROM current.dmdoituong ";
                strQuery += " WHERE lower(madt) = lower('" + SqlText(pMaDT) + "')";

                strQuery = strQuery ?? "";
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return GetOneRow(strQuery);
        }

        /// <summary>
        /// Returns one live current.chuyenvien row for mabn, maba and makb together with the
        /// dmbenhnhan, psdangky and dmdonvi data needed for the form, la_nguoi_benh defaulting to
        /// 0.
        /// </summary>
        public Hashtable getGiayCamKetChuyenVien(string pMaBN, string pMaBA, string pMaKB)
        {
            string strQuery = "";

            try
            {
                strQuery = "";

                strQuery += " SELECT cv.mabn, cv.maba, cv.makb, bn.holot || ' ' || bn.ten as hoten, bn.ngaysinh, ";
                // An empty or NULL noict falls back to diachi, as in htHuyetAp.
                strQuery += "    CASE WHEN bn.noict != '' THEN bn.noict ELSE bn.diachi END AS diachi, bn.cmnd,";
                strQuery += "    COALESCE(cv.la_nguoi_benh, 0) as la_nguoi_benh, cv.maicd, cv.maicdp, cv.kqcdoan, cv.kqcdoanp, ";
                strQuery += "    dk.loaiqh, dk.hotenqh, dk.diachiqh, dk.namsinhqh, dk.tuoiqh, dk.dienthoaiqh, dk.cmndqh, ";
                strQuery += "    cv.madv, dv.tendv, cv.ngaycv, ";
                // tuoibn adds a unit by dvttuoi: '1' gives the number alone, '2' appends tháng,
                // any other value including NULL appends ngày; for tuoi 5 and dvttuoi '2' the
                // result is 5 tháng. A NULL tuoi gives NULL.
                strQuery += "    CASE WHEN dk.dvttuoi = '1' THEN dk.tuoi || ''";
                strQuery += "     	 WHEN dk.dvttuoi = '2' THEN dk.tuoi || ' tháng' ";
                strQuery += "         ELSE dk.tuoi || ' ngày' END as tuoibn ";
                strQuery += " FROM current.chuyenvien cv ";
                strQuery += "    LEFT JOIN current.dmbenhnhan bn ON cv.mabn = bn.mabn ";
                // psdangky joins on all three keys, so a missing registration leaves the dk
                // columns NULL rather than dropping the row.
                strQuery += "    LEFT JOIN current.psdangky dk ON cv.mabn = dk.mabn AND cv.maba = dk.maba AND cv.makb = dk.makb ";
                strQuery += "    LEFT JOIN current.dmdonvi dv ON cv.madv = dv.madv ";
                strQuery += " WHERE cv.mabn = '" + SqlText(pMaBN) + "' ";
                strQuery += "    AND cv.maba = '" + SqlText(pMaBA) + "' ";
                strQuery += "    AND cv.makb = '" + SqlText(pMaKB) + "' ";
                strQuery += "    AND COALESCE(cv.xoa,0) = 0 ";
                strQuery += " ";
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return GetOneRow(strQuery);
        }

        /// <summary>
        /// Sets la_nguoi_benh on every current.chuyenvien row matching mabn, maba and makb, in its
        /// own transaction on bsConn; xoa is not part of the filter.
        /// </summary>
        public void updateGiayCamKetChuyenVien(string pMaBN, string pMaBA, string pMaKB, int pla_nguoi_benh)
        {
            // The transaction is begun before the command is built, so the commit after
            // ExecuteNonQuery covers the single UPDATE.
            NpgsqlTransaction trans = bsConn.BeginTransaction();

            try
            {
                string strQuery = " UPDATE current.chuyenvien "
                                + " SET     "
                                + "     la_nguoi_benh = :la_nguoi_benh "
                                + "   WHERE mabn = :mabn "
                                + "     AND maba = :maba "
                                + "     AND makb = :makb ";

                NpgsqlCommand npgCommand = new NpgsqlCommand(strQuery, bsConn);
                npgCommand.Parameters.AddWithValue("mabn", pMaBN);
                npgCommand.Parameters.AddWithValue("maba", pMaBA);
                npgCommand.Parameters.AddWithValue("makb", pMaKB);
                npgCommand.Parameters.AddWithValue("la_nguoi_benh", pla_nguoi_benh);
                npgCommand.ExecuteNonQuery();

                trans.Commit();
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException triggers this rollback and rethrow; other exception types
                // leave the method without reaching Commit or Rollback.
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Returns one live current.bnnoitru row for mabn, maba and makb with the dmbenhnhan,
        /// psdangky and dmdonvi fields for the form.
        /// </summary>
        public Hashtable getCungCapThongTin_NoiTru(string pMaBN, string pMaBA, string pMaKB)
        {
            string strQuery = "";

            try
            {
                strQuery = "";

                strQuery += " SELECT nt.mabn, nt.maba, nt.makb, bn.holot || ' ' || bn.ten as hoten, bn.ngaysinh, ";
                strQuery += "    CASE WHEN bn.noict != '' THEN bn.noict ELSE bn.diachi END AS diachi, bn.cmnd, bn.dienthoai, ";
                // bansao_cccd, the_bhyt and giay_cv come back as 9 when stored NULL, so callers
                // can tell an unset flag from a stored 0 or 1.
                strQuery += "    bn.gioitinh, COALESCE(nt.bansao_cccd, 9) as bansao_cccd, ";
                strQuery += "    COALESCE(nt.the_bhyt, 9) as the_bhyt,";
                strQuery += "    COALESCE(nt.giay_cv, 9) as giay_cv,";
                strQuery += "    nt.giay_to_khac,";
                strQuery += "    nt.maicd, nt.maicdp, nt.kqcdoan, nt.kqcdoanp,";
                strQuery += "    dk.loaiqh, dk.hotenqh, dk.diachiqh, dk.namsinhqh, dk.tuoiqh, dk.dienthoaiqh, dk.cmndqh,";
                strQuery += "    nt.ngayvv, nt.ngayrv, nt.madv, dv.tendv,";
                // The tuoi text follows the same dvttuoi rule as getGiayCamKetChuyenVien.
                strQuery += "    CASE WHEN dk.dvttuoi = '1' THEN dk.tuoi || ''";
                strQuery += "         WHEN dk.dvttuoi = '2' THEN dk.tuoi || ' tháng'";
                strQuery += "         ELSE dk.tuoi || ' ngày' END as tuoi";
                strQuery += " FROM current.bnnoitru nt";
                strQuery += "    LEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn";
                strQuery += "    LEFT JOIN current.psdangky dk ON nt.mabn = dk.mabn AND nt.maba = dk.maba AND nt.makb = dk.makb";
                strQuery += "    LEFT JOIN current.dmdonvi dv ON nt.madv = dv.madv";
                strQuery += " WHERE nt.mabn = '" + SqlText(pMaBN) + "'";
                strQuery += "    AND nt.maba = '" + SqlText(pMaBA) + "'";
                strQuery += "    AND nt.makb = '" + SqlText(pMaKB) + "'";
                strQuery += "    AND COALESCE(nt.xoa, 0) = 0";
                strQuery += " ";
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return GetOneRow(strQuery);
        }

        /// <summary>
        /// Writes the three document flags and giay_to_khac onto every current.bnnoitru row
        /// matching mabn, maba and makb, inside a transaction committed after the single UPDATE.
        /// </summary>
        public void updateCungCapThongTin_NoiTru(string pMaBN, string pMaBA, string pMaKB, int bansao_cccd, int the_bhyt, int giay_cv, string giay_to_khac)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();

            try
            {
                string strQuery = " UPDATE current.bnnoitru "
                                + " SET     "
                                + "     bansao_cccd = :bansao_cccd, "
                                + "     the_bhyt = :the_bhyt, "
                                + "     giay_cv = :giay_cv, "
                                + "     giay_to_khac = :giay_to_khac "
                                + "   WHERE mabn = :mabn "
                                + "     AND maba = :maba "
                                + "     AND makb = :makb ";

                NpgsqlCommand npgCommand = new NpgsqlCommand(strQuery, bsConn);
                // AddWithValue lets the database type follow each .NET value: int for the flags,
                // string for the keys and giay_to_khac.
                npgCommand.Parameters.AddWithValue("mabn", pMaBN);
                npgCommand.Parameters.AddWithValue("maba", pMaBA);
                npgCommand.Parameters.AddWithValue("makb", pMaKB);
                npgCommand.Parameters.AddWithValue("bansao_cccd", bansao_cccd);
                npgCommand.Parameters.AddWithValue("the_bhyt", the_bhyt);
                npgCommand.Parameters.AddWithValue("giay_cv", giay_cv);
                npgCommand.Parameters.AddWithValue("giay_to_khac", giay_to_khac);
                npgCommand.ExecuteNonQuery();

                trans.Commit();
            }
            catch (NpgsqlException ex)
            {
                // On an NpgsqlException the UPDATE is rolled back and the exception rethrown.
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Returns one current.phauthuat row chosen by id, mabn, maba and makb, joined with
        /// dmbenhnhan, psdangky and two staff lookups, for the form.
        /// </summary>
        public Hashtable getGiay_CamKet_phauThuat(string pID, string pMaBN, string pMaBA, string pMaKB)
        {
            string strQuery = "";

            try
            {
                strQuery = "";

                strQuery += " SELECT pt.mabn, pt.maba, pt.makb, bn.holot || ' ' || bn.ten as hoten, bn.ngaysinh, ";
                strQuery += "     CASE WHEN bn.noict != '' THEN bn.noict ELSE bn.diachi END AS diachi, bn.cmnd, bn.dienthoai, ";
                strQuery += "     bn.gioitinh,  ";
                strQuery += "     dk.loaiqh, dk.hotenqh, dk.diachiqh, dk.namsinhqh, dk.tuoiqh, dk.dienthoaiqh, dk.cmndqh, ";
                // The tuoi text uses the same dvttuoi rule as the other form queries.
                strQuery += "     CASE WHEN dk.dvttuoi = '1' THEN dk.tuoi || '' ";
                strQuery += "          WHEN dk.dvttuoi = '2' THEN dk.tuoi || ' tháng' ";
                strQuery += "          ELSE dk.tuoi || ' ngày' END as tuoi, ";
                strQuery += "          pt.maicdt, pt.kqcdoant, pt.kqcdoanpt, ";
                // chandoan is '[' + maicdt + '] ' + kqcdoant, with ';' + kqcdoanpt appended when
                // kqcdoanpt is non-empty; for maicdt A, kqcdoant B and kqcdoanpt C it gives [A]
                // B;C. A NULL maicdt or kqcdoant makes chandoan NULL.
                strQuery += "          '[' || pt.maicdt || '] ' || CASE WHEN COALESCE(pt.kqcdoanpt,'') != '' THEN pt.kqcdoant || ';' || pt.kqcdoanpt ELSE pt.kqcdoant END as chandoan, ";
                strQuery += "     pt.manv_bspt,bspt.hoten as hoten_bspt, bspt.chucdanh as chucdanh_bspt, bspt.tendv as khoa_bspt,";
                strQuery += "     pt.manv_bsgm, bsgm.hoten as hoten_bsgm, bsgm.chucdanh as chucdanh_bsgm, bsgm.tendv as khoa_bsgm,";
                strQuery += "     pt.tinhhinhpt, ";
                // phuongphap_phauthuat and dieutri_ngoai_phauthuat come back as 0 when NULL; the
                // other text fields come back as stored.
                strQuery += "     pt.vande_lienquan, pt.ketqua_sau_phauthuat,  COALESCE(pt.phuongphap_phauthuat,0) as phuongphap_phauthuat, pt.phuongphap_gayme, ";
                strQuery += "     COALESCE(pt.dieutri_ngoai_phauthuat,0) as dieutri_ngoai_phauthuat, pt.dieutri_ngoaipt_cuthe, pt.taibien_phauthuat, ";
                strQuery += "     pt.taibien_khac, pt.noidung_danghe ";
                strQuery += "  FROM current.phauthuat pt ";
                strQuery += "     LEFT JOIN current.dmbenhnhan bn ON pt.mabn = bn.mabn ";
                strQuery += "     LEFT JOIN current.psdangky dk ON pt.mabn = dk.mabn AND pt.maba = dk.maba AND pt.makb = dk.makb ";
                // bspt and bsgm run the same staff subquery, joined on manv_bspt and manv_bsgm; a
                // staff member outside its filter makes the matching hoten, chucdanh and khoa
                // columns NULL.
                strQuery += "     LEFT JOIN ( ";
                // hoten uses holot_thuan when it is non-empty and holot otherwise, followed by
                // ten.
                strQuery += "                     SELECT nv.manv, CASE WHEN nv.holot_thuan != '' THEN nv.holot_thuan ELSE nv.holot END || ' ' || nv.ten as hoten, ";
                // chucdanh is holot with the holot_thuan text removed and spaces trimmed; for
                // holot X Y Z and holot_thuan Y Z it yields X. A NULL holot_thuan makes REPLACE,
                // and so chucdanh, NULL.
                strQuery += "                            TRIM(BOTH ' ' FROM REPLACE(nv.holot, nv.holot_thuan, '')) AS chucdanh, dv.tendv ";
                strQuery += "                     FROM current.dmnhanvien nv ";
                strQuery += "                         LEFT JOIN current.dmdonvi dv ON nv.madv = dv.madv ";
                // Only staff with trangthai '1' and a non-empty macc_hanhnghe_cv2348 are eligible
                // for the lookups.
                strQuery += "                     WHERE COALESCE(nv.trangthai, '') = '1' ";
                strQuery += "                         AND COALESCE(nv.macc_hanhnghe_cv2348, '') != '' ";
                strQuery += "                ) bspt ON pt.manv_bspt = bspt.manv ";
                strQuery += "     LEFT JOIN ( ";
                strQuery += "                     SELECT nv.manv, CASE WHEN nv.holot_thuan != '' THEN nv.holot_thuan ELSE nv.holot END || ' ' || nv.ten as hoten, ";
                strQuery += "                            TRIM(BOTH ' ' FROM REPLACE(nv.holot, nv.holot_thuan, '')) AS chucdanh, dv.tendv ";
                strQuery += "                     FROM current.dmnhanvien nv ";
                strQuery += "                         LEFT JOIN current.dmdonvi dv ON nv.madv = dv.madv ";
                strQuery += "                     WHERE COALESCE(nv.trangthai, '') = '1' ";
                strQuery += "                         AND COALESCE(nv.macc_hanhnghe_cv2348, '') != '' ";
                strQuery += "                ) bsgm ON pt.manv_bsgm = bsgm.manv ";
                // pID is compared as a quoted text literal, escaped like the other keys.
                strQuery += "  WHERE pt.id = '" + SqlText(pID) + "' ";
                strQuery += "     AND pt.mabn = '" + SqlText(pMaBN) + "' ";
                strQuery += "     AND pt.maba = '" + SqlText(pMaBA) + "' ";
                strQuery += "     AND pt.makb = '" + SqlText(pMaKB) + "'";
                strQuery += " ";
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return GetOneRow(strQuery);
        }

        /// <summary>
        /// Writes the form fields of one current.phauthuat row, selected by id, mabn, maba and
        /// makb, inside its own transaction.
        /// </summary>
        public void updateGiay_CamKet_phauThuat(string pID, string pMaBN, string pMaBA, string pMaKB, int tinhhinhpt, string manv_bspt, string manv_bsgm, string vande_lienquan, string ketqua_sau_phauthuat, int phuongphap_phauthuat, string phuongphap_gayme, int dieutri_ngoai_phauthuat, string dieutri_ngoaipt_cuthe, string taibien_phauthuat, string taibien_khac, string noidung_danghe)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();

            try
            {
                // The SET list has twelve columns and the WHERE four keys, matching the sixteen
                // AddWithValue calls below.
                string strQuery = " UPDATE current.phauthuat "
                                + " SET     "
                                + "     tinhhinhpt = :tinhhinhpt, "
                                + "     manv_bspt = :manv_bspt, "
                                + "     manv_bsgm = :manv_bsgm, "
                                + "     vande_lienquan = :vande_lienquan, "
                                + "     ketqua_sau_phauthuat = :ketqua_sau_phauthuat, "
                                + "     phuongphap_phauthuat = :phuongphap_phauthuat, "
                                + "     phuongphap_gayme = :phuongphap_gayme, "
                                + "     dieutri_ngoai_phauthuat = :dieutri_ngoai_phauthuat, "
                                + "     dieutri_ngoaipt_cuthe = :dieutri_ngoaipt_cuthe, "
                                + "     taibien_phauthuat = :taibien_phauthuat, "
                                + "     taibien_khac = :taibien_khac, "
                                + "     noidung_danghe = :noidung_danghe "
                                + "  WHERE mabn = :mabn "
                                + "     AND maba = :maba "
                                + "     AND makb = :makb "
                                + "     AND id = :id ";
                                
                NpgsqlCommand npgCommand = new NpgsqlCommand(strQuery, bsConn);
                // id is bound as a string, so its type is inferred from that string value.
                npgCommand.Parameters.AddWithValue("id", pID);
                npgCommand.Parameters.AddWithValue("mabn", pMaBN);
                npgCommand.Parameters.AddWithValue("maba", pMaBA);
                npgCommand.Parameters.AddWithValue("makb", pMaKB);
                npgCommand.Parameters.AddWithValue("tinhhinhpt", tinhhinhpt);
                npgCommand.Parameters.AddWithValue("manv_bspt", manv_bspt);
                npgCommand.Parameters.AddWithValue("manv_bsgm", manv_bsgm);
                npgCommand.Parameters.AddWithValue("vande_lienquan", vande_lienquan);
                npgCommand.Parameters.AddWithValue("ketqua_sau_phauthuat", ketqua_sau_phauthuat);
                npgCommand.Parameters.AddWithValue("phuongphap_phauthuat", phuongphap_phauthuat);
                npgCommand.Parameters.AddWithValue("phuongphap_gayme", phuongphap_gayme);
                npgCommand.Parameters.AddWithValue("dieutri_ngoai_phauthuat", dieutri_ngoai_phauthuat);
                npgCommand.Parameters.AddWithValue("dieutri_ngoaipt_cuthe", dieutri_ngoaipt_cuthe);
                npgCommand.Parameters.AddWithValue("taibien_phauthuat", taibien_phauthuat);
                npgCommand.Parameters.AddWithValue("taibien_khac", taibien_khac);
                npgCommand.Parameters.AddWithValue("noidung_danghe", noidung_danghe);
                // If the four keys match no row, nothing changes and the commit still runs.
                npgCommand.ExecuteNonQuery();

                trans.Commit();
            }
            catch (NpgsqlException ex)
            {
                // Rollback and rethrow happen only for NpgsqlException.
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Returns a single row whose combined_data column joins the text blocks of all
        /// current.phauthuat rows for mabn, maba and makb, separated by a blank line.
        /// </summary>
        public Hashtable getThuThuat_ChuyenTuyen(string pMaBN, string pMaBA, string pMaKB)
        {
            string strQuery = "";

            try
            {
                strQuery = "";

                strQuery += " SELECT ";
                strQuery += "      STRING_AGG( ";
                // Here the C# "\n" is a real newline inside the E'' literal, which PostgreSQL
                // keeps, so the text gets the same line breaks as the escaped form in
                // getThuThuatDaThucHien.
                strQuery += "         '- ' || cls.tencls || E'\nThời gian bắt đầu: ' ||  ";
                // As in getThuThuatDaThucHien, a NULL start or end time turns that procedure's
                // text NULL, and STRING_AGG leaves it out.
                strQuery += "         EXTRACT(HOUR FROM pt.ngaygiobd)::TEXT || ' Giờ ' || ";
                strQuery += "         EXTRACT(MINUTE FROM pt.ngaygiobd)::TEXT || ' Phút, Ngày ' || ";
                strQuery += "         EXTRACT(DAY FROM pt.ngaygiobd)::TEXT || ' tháng ' || ";
                strQuery += "         EXTRACT(MONTH FROM pt.ngaygiobd)::TEXT || ' năm ' || ";
                strQuery += "         EXTRACT(YEAR FROM pt.ngaygiobd)::TEXT || ";
                strQuery += "         E'\nThời gian kết thúc: ' || ";
                strQuery += "         EXTRACT(HOUR FROM pt.ngaygiokt)::TEXT || ' Giờ ' || ";
                strQuery += "         EXTRACT(MINUTE FROM pt.ngaygiokt)::TEXT || ' Phút, Ngày ' || ";
                strQuery += "         EXTRACT(DAY FROM pt.ngaygiokt)::TEXT || ' tháng ' || ";
                strQuery += "         EXTRACT(MONTH FROM pt.ngaygiokt)::TEXT || ' năm ' || ";
                strQuery += "         EXTRACT(YEAR FROM pt.ngaygiokt)::TEXT, ";
                strQuery += "         E'\n\n' ";
                // With no GROUP BY the aggregate always yields exactly one row; when no procedure
                // matches, combined_data is NULL.
                strQuery += "     ) AS combined_data ";
                strQuery += " FROM current.phauthuat pt ";
                // This is an inner join, so procedures whose macls has no dmcls row are not
                // listed.
                strQuery += " JOIN current.dmcls cls ON pt.macls = cls.macls ";
                strQuery += "  WHERE pt.mabn = '" + SqlText(pMaBN) + "' ";
                strQuery += "     AND pt.maba = '" + SqlText(pMaBA) + "' ";
                strQuery += "     AND pt.makb = '" + SqlText(pMaKB) + "'";
                strQuery += " ";
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return GetOneRow(strQuery);
        }

        /// <summary>
        /// Returns one live current.bnnoitru row for mabn, maba and makb with demographic,
        /// diagnosis, admission and result fields for the form, plus the editable tinhtrang, ghichu
        /// and ketluan.
        /// </summary>
        public Hashtable getGiayXacNhanDieuTri_TT25(string pMaBN, string pMaBA, string pMaKB)
        {
            string strQuery = "";

            try
            {
                strQuery = "";

                strQuery += "  SELECT nt.mabn, nt.maba, nt.makb, bn.holot || ' ' || bn.ten as hoten, bn.ngaysinh, ";
                strQuery += "    CASE WHEN bn.noict != '' THEN bn.noict ELSE bn.diachi END AS diachi, ";
                // gioitinh 0 gives the Nữ text; any other value, NULL included, gives Nam.
                strQuery += "    CASE WHEN bn.gioitinh = 0 THEN 'Nữ ' ELSE 'Nam' END AS gioitinh, nt.mathe, ";
                strQuery += "    bn.cmnd, bn.ngaycap, bn.noicap, ";
                strQuery += "    nt.maicd, nt.maicdp, nt.kqcdoan, nt.kqcdoanp, ";
                strQuery += "    nt.madv, dv.tendv, nt.ngayvv, nt.ngayrv, nt.ravien,  ";
                // The tuoi text follows the same dvttuoi rule as the other form queries.
                strQuery += "    CASE WHEN dk.dvttuoi = '1' THEN dk.tuoi || '' ";
                strQuery += "          WHEN dk.dvttuoi = '2' THEN dk.tuoi || ' tháng' ";
                strQuery += "         ELSE dk.tuoi || ' ngày' END as tuoi, ";
                // madantoc is the patient's bn.madt code, and dantoc is looked up in dmdantoc;
                // nghenghiep and phuongphapdt come from dmnghe and dmppdt the same way.
                strQuery += "    bn.madt madantoc, dtoc.tendt as dantoc, ";
                strQuery += "    bn.manghe, nn.tennghe as nghenghiep, ";
                strQuery += "    nt.mappdt, pp.diengiai as phuongphapdt, ";
                strQuery += "    nt.tinhtrang, nt.ghichu, nt.ketluan ";
                strQuery += " FROM current.bnnoitru nt ";
                strQuery += "    LEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
                // Each lookup is a left join, so a missing catalogue entry leaves its name column
                // NULL instead of dropping the row.
                strQuery += "    LEFT JOIN current.dmdantoc dtoc ON bn.madt = dtoc.madt ";
                strQuery += "    LEFT JOIN current.dmnghe nn ON bn.manghe = nn.manghe ";
                strQuery += "    LEFT JOIN current.psdangky dk ON nt.mabn = dk.mabn AND nt.maba = dk.maba AND nt.makb = dk.makb ";
                strQuery += "    LEFT JOIN current.dmdonvi dv ON nt.madv = dv.madv ";
                strQuery += "    LEFT JOIN current.dmppdt pp ON nt.mappdt = pp.mappdt ";
                strQuery += " WHERE nt.mabn = '" + SqlText(pMaBN) + "' ";
                strQuery += "    AND nt.maba = '" + SqlText(pMaBA) + "' ";
                strQuery += "    AND nt.makb = '" + SqlText(pMaKB) + "' ";
                strQuery += "    AND COALESCE(nt.xoa,0) = 0 ";
                strQuery += " ";
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return GetOneRow(strQuery);
        }

        /// <summary>
        /// Writes tinhtrang, ghichu and ketluan onto every current.bnnoitru row matching mabn, maba
        /// and makb, inside a transaction committed after the single UPDATE.
        /// </summary>
        public void updateGiayXacNhanDieuTri_TT25(string pMaBN, string pMaBA, string pMaKB, string pTinhTrang, string pGhiChu, string pKetLuan)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();

            try
            {
                string strQuery = " UPDATE current.bnnoitru "
                                + " SET     "
                                + "     tinhtrang = :tinhtrang, "
                                + "     ghichu = :ghichu, "
                                + "     ketluan = :ketluan "
                                + "   WHERE mabn = :mabn "
                                + "     AND maba = :maba "
                                + "     AND makb = :makb ";

                NpgsqlCommand npgCommand = new NpgsqlCommand(strQuery, bsConn);
                // Values are bound by name with AddWithValue, so their database types follow the
                // .NET strings.
                npgCommand.Parameters.AddWithValue("mabn", pMaBN);
                npgCommand.Parameters.AddWithValue("maba", pMaBA);
                npgCommand.Parameters.AddWithValue("makb", pMaKB);
                npgCommand.Parameters.AddWithValue("tinhtrang", pTinhTrang);
                npgCommand.Parameters.AddWithValue("ghichu", pGhiChu);
                npgCommand.Parameters.AddWithValue("ketluan", pKetLuan);
                npgCommand.ExecuteNonQuery();

                trans.Commit();
            }
            catch (NpgsqlException ex)
            {
                // An NpgsqlException rolls the UPDATE back and is rethrown to the caller.
                trans.Rollback();
                throw ex;
            }
        }

    }
}
