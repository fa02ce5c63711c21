/*
 * Builds a two-table DataSet for GetDmBo: the first table holds every tbl_dmbo row, and the second
 * holds the tbl_bocls rows joined to tbl_dmcls, priced from columns picked by configuration and by
 * pNgayVV. The "thongtu02" parameter decides how the giadan column is chosen: through a configured
 * date (ngaytt02) or, when it is 0, through the "thongtu37" mode. The "thongtu37" mode alone picks
 * the giabh and giadv columns, against either the fixed dateType3 or the configured ngaytt37 date.
 * The tables are linked by a "ChiTiet" relation on mabo, so each tbl_dmbo row can reach its detail
 * rows. Insert, Update and Delete return false without touching their entity.
 */
using System;
using System.Data;
using System.Globalization;

namespace DataAccess.Adapter
{
    /// <summary>
    /// Implements IAdapter. Only GetDmBo reads data, and the three write methods below all return
    /// false.
    /// </summary>
    public class DmBoAdapter : PgFunctions, IAdapter
    {
        /// <summary>
        /// Supplies the table names spliced into the SQL text below, so a change there changes
        /// every query in this class.
        /// </summary>
        private clsTableName ClsTableName = new clsTableName();
        public DmBoAdapter()
        {
            // Takes the shared connection as it stands when the adapter is constructed. Later
            // changes to LibraryApp.ClsConnection.conn are not seen by an existing instance.
            bsConn = LibraryApp.ClsConnection.conn;
        }
        /// <summary>
        /// Detail rows whose tbl_dmcls.gioitinh equals pGioiTinh are excluded, and only rows with
        /// sudung = 1 are kept. pNgayVV is only compared with cut-over dates to choose price
        /// columns.
        /// </summary>
        public DataSet GetDmBo(int pGioiTinh, DateTime pNgayVV)
        {
            DataSet tds = new DataSet();
            DataTable tdt_bo = new DataTable();
            DataTable tdt_boct = new DataTable();
            // The empty filter string asks for the whole table. Copy() is needed because a
            // DataTable can belong to only one DataSet, and it is added to tds below.
            tdt_bo = GetTableDS(ClsTableName.tbl_dmbo, "").Tables[0].Copy();

            // Prefixing "0" turns a null or empty parameter into "0", so it reads as mode 0. For
            // example "2" becomes "02", which is 2. Non-numeric text would throw a
            // FormatException.
            int iThongTu37 = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("thongtu37"));
            // dateType3 is a fixed cut-over used only by thongtu37 mode 1. dateType7 comes from
            // configuration and is used only by mode 2.
            DateTime dateType3 = new DateTime(2016, 3, 1); DateTime dateType7;

            object oNgayTT37 = LibraryApp.ClsThamSo.GetThamSo("ngaytt37");
            // Convert.ToDateTime parses with the current culture, and a null parameter gives
            // DateTime.MinValue. With MinValue, every pNgayVV counts as on or after the date, so
            // mode 2 always picks the 07 columns.
            dateType7 = Convert.ToDateTime(oNgayTT37);

            // Holds the SQL fragment that yields the giadan column in the second SELECT of each
            // union below. The branches that follow decide which source column it reads.
            string sDonGiaBHYT = "";

            int iThongTu02 = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("thongtu02"));
            object oNgayTT02 = LibraryApp.ClsThamSo.GetThamSo("ngaytt02"); DateTime Ngay02 = DateTime.MinValue;
            // Ngay02 is parsed only when thongtu02 is non-zero, and it must match dd/MM/yyyy
            // exactly, or ParseExact throws.
            if (iThongTu02 != 0) { string sNgayTT02 = oNgayTT02.ToString(); Ngay02 = DateTime.ParseExact(sNgayTT02, "dd/MM/yyyy", CultureInfo.InvariantCulture); }

            // In mode 0, giadan follows the same thongtu37 mode that later picks giabh and giadv,
            // so all three columns move together.
            if (iThongTu02 == 0) //chọn tính theo ngày áp dụng thông tư
            {
                switch (iThongTu37)
                {
                    case 0: // Thông tư 37 hết hiệu lực
                        sDonGiaBHYT = " COALESCE(giadan,0) as giadan ";
                        break;
                    case 1: // Không tự chuyển áp dụng thông tư 37 để lựa chọn theo ngày tính
                        // Example: if pNgayVV is one day before dateType3, Compare returns a
                        // negative number and giadan is used. On dateType3 itself or later,
                        // giadan03 is used.
                        if (DateTime.Compare(pNgayVV, dateType3) < 0)
                            sDonGiaBHYT = " COALESCE(giadan,0) as giadan ";
                        else sDonGiaBHYT = " COALESCE(giadan03,0) as giadan ";
                        break;
                    case 2: // Tự chuyển áp dụng thông tư 37
                        if (DateTime.Compare(pNgayVV, dateType7) < 0) // Trước ngày TT37 
                            sDonGiaBHYT = " COALESCE(giadan03,0) as giadan ";
                        else sDonGiaBHYT = " COALESCE(giadan07,0) as giadan ";
                        break;
                    default:
                        break;
                }
            }
            else if (iThongTu02 == 1) //chọn theo ngày thông tư 02/2016TT-BYT
            {
                // Only giadan moves with Ngay02 here, while giabh and giadv are still chosen by
                // thongtu37 in the switch below.
                if (DateTime.Compare(pNgayVV, Ngay02) < 0) // Ap dung thong tu 
                    sDonGiaBHYT = " COALESCE(giadan,0) as giadan ";
                else sDonGiaBHYT = " COALESCE(giadan03,0) as giadan ";
            }
            else if (iThongTu02 == 2) //chọn theo ngày thông tư 39/2016TT-BYT cũ là 02/2016TT-BYT
            {
                // Same comparison as mode 1, shifted one column set later: giadan03 before Ngay02
                // and giadan07 from Ngay02 on.
                if (DateTime.Compare(pNgayVV, Ngay02) < 0) // Ap dung thong tu 
                    sDonGiaBHYT = " COALESCE(giadan03,0) as giadan ";
                else sDonGiaBHYT = " COALESCE(giadan07,0) as giadan ";
            }
            // Each query is a UNION ALL of tt37 = 0 rows priced from the base columns and tt37 = 1
            // rows priced from the chosen columns. Both halves alias to the same column names and
            // order, so the union lines up. In both halves, a soluong of null or 0 becomes 1.
            switch (iThongTu37)
            {
                case 0: // Thông tư 37 hết hiệu lực
                    // Mode 0 keeps giabh and giadv for tt37 = 1 rows, so only sDonGiaBHYT makes
                    // the two halves differ.
                    tdt_boct = GetTableDS(ClsTableName.tbl_bocls, " SELECT a.macls, tencls,  dvt, giabh, giadan, giadv, maloai, kho, coalesce(macha,' ') as macha, " +
                        " laybo, mabo, thutu, giausd, bhyt, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh, "
                        + " coalesce(pttraituyen,0) as pttraituyen , coalesce(chiphint,0) as chiphint,  "
                        + " CASE WHEN coalesce(soluong,0) = 0 THEN 1 ELSE coalesce(soluong,0) END as soluong  "
                        + " FROM " + ClsTableName.tbl_bocls + " AS a"
                        + " INNER JOIN " + ClsTableName.tbl_dmcls + " AS b ON a.macls = b.macls"
                        + " WHERE b.sudung = 1 and coalesce(tt37,0) = 0 and b.gioitinh != " + pGioiTinh.ToString()
                        + " UNION ALL "
                        + " SELECT a.macls, tencls,  dvt, giabh as giabh, " + sDonGiaBHYT + ", giadv as giadv, maloai, kho, coalesce(macha,' ') as macha, "
                        + " laybo, mabo, thutu, giausd, bhyt, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh, "
                        + " coalesce(pttraituyen,0) as pttraituyen , coalesce(chiphint,0) as chiphint,  "
                        + " CASE WHEN coalesce(soluong,0) = 0 THEN 1 ELSE coalesce(soluong,0) END as soluong  "
                        + " FROM " + ClsTableName.tbl_bocls + " AS a"
                        + " INNER JOIN " + ClsTableName.tbl_dmcls + " AS b ON a.macls = b.macls"
                        + " WHERE b.sudung = 1 and coalesce(tt37,0) = 1 and b.gioitinh != " + pGioiTinh.ToString()).Tables[0].Copy();
                    break;
                case 1: // Không tự chuyển áp dụng thông tư 37 để lựa chọn theo ngày tính
                    if (DateTime.Compare(pNgayVV, dateType3) < 0)
                    {
                        // Before dateType3, the query is the same as mode 0.
                        tdt_boct = GetTableDS(ClsTableName.tbl_bocls, " SELECT a.macls, tencls,  dvt, giabh, giadan, giadv, maloai, kho, coalesce(macha,' ') as macha, " +
                      " laybo, mabo, thutu, giausd, bhyt, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh, "
                         + " coalesce(pttraituyen,0) as pttraituyen , coalesce(chiphint,0) as chiphint,  "
                         + " CASE WHEN coalesce(soluong,0) = 0 THEN 1 ELSE coalesce(soluong,0) END as soluong  "
                         + " FROM " + ClsTableName.tbl_bocls + " AS a"
                         + " INNER JOIN " + ClsTableName.tbl_dmcls + " AS b ON a.macls = b.macls"
                         + " WHERE b.sudung = 1 and coalesce(tt37,0) = 0 and b.gioitinh != " + pGioiTinh.ToString()
                         + " UNION ALL "
                         + " SELECT a.macls, tencls,  dvt, giabh as giabh, " + sDonGiaBHYT + ", giadv as giadv, maloai, kho, coalesce(macha,' ') as macha, "
                         + " laybo, mabo, thutu, giausd, bhyt, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh, "
                         + " coalesce(pttraituyen,0) as pttraituyen , coalesce(chiphint,0) as chiphint,  "
                         + " CASE WHEN coalesce(soluong,0) = 0 THEN 1 ELSE coalesce(soluong,0) END as soluong  "
                         + " FROM " + ClsTableName.tbl_bocls + " AS a"
                         + " INNER JOIN " + ClsTableName.tbl_dmcls + " AS b ON a.macls = b.macls"
                         + " WHERE b.sudung = 1 and coalesce(tt37,0) = 1 and b.gioitinh != " + pGioiTinh.ToString()).Tables[0].Copy();
                    }
                    else
                    {
                        // From dateType3 on, tt37 = 1 rows take giabh03 and giadv03, still aliased
                        // as giabh and giadv.
                        tdt_boct = GetTableDS(ClsTableName.tbl_bocls, " SELECT a.macls, tencls,  dvt, giabh, giadan, giadv, maloai, kho, coalesce(macha,' ') as macha, " +
                    " laybo, mabo, thutu, giausd, bhyt, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh, "
                        + " coalesce(pttraituyen,0) as pttraituyen , coalesce(chiphint,0) as chiphint,  "
                        + " CASE WHEN coalesce(soluong,0) = 0 THEN 1 ELSE coalesce(soluong,0) END as soluong  "
                        + " FROM " + ClsTableName.tbl_bocls + " AS a"
                        + " INNER JOIN " + ClsTableName.tbl_dmcls + " AS b ON a.macls = b.macls"
                        + " WHERE b.sudung = 1 and coalesce(tt37,0) = 0 and b.gioitinh != " + pGioiTinh.ToString()
                        + " UNION ALL "
                        + " SELECT a.macls, tencls,  dvt, giabh03 as giabh, " + sDonGiaBHYT + ", giadv03 as giadv, maloai, kho, coalesce(macha,' ') as macha, "
                        + " laybo, mabo, thutu, giausd, bhyt, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh, "
                        + " coalesce(pttraituyen,0) as pttraituyen , coalesce(chiphint,0) as chiphint,  "
                        + " CASE WHEN coalesce(soluong,0) = 0 THEN 1 ELSE coalesce(soluong,0) END as soluong  "
                        + " FROM " + ClsTableName.tbl_bocls + " AS a"
                        + " INNER JOIN " + ClsTableName.tbl_dmcls + " AS b ON a.macls = b.macls"
                        + " WHERE b.sudung = 1 and coalesce(tt37,0) = 1 and b.gioitinh != " + pGioiTinh.ToString()).Tables[0].Copy();
                    }

                    // The branch is chosen by the same dateType3 comparison that set sDonGiaBHYT
                    // only when thongtu02 is 0. Otherwise giadan follows Ngay02 independently.
                    break;
                case 2: // Tự chuyển áp dụng thông tư 37
                    if (DateTime.Compare(pNgayVV, dateType7) < 0) // Trước ngày TT37 
                    {
                        // Before dateType7, tt37 = 1 rows use the 03 price columns.
                        tdt_boct = GetTableDS(ClsTableName.tbl_bocls, " SELECT a.macls, tencls,  dvt, giabh, giadan, giadv, maloai, kho, coalesce(macha,' ') as macha, " +
                     " laybo, mabo, thutu, giausd, bhyt, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh, "
                        + " coalesce(pttraituyen,0) as pttraituyen , coalesce(chiphint,0) as chiphint,  "
                        + " CASE WHEN coalesce(soluong,0) = 0 THEN 1 ELSE coalesce(soluong,0) END as soluong  "
                        + " FROM " + ClsTableName.tbl_bocls + " AS a"
                        + " INNER JOIN " + ClsTableName.tbl_dmcls + " AS b ON a.macls = b.macls"
                        + " WHERE b.sudung = 1 and coalesce(tt37,0) = 0 and b.gioitinh != " + pGioiTinh.ToString()
                        + " UNION ALL "
                        + " SELECT a.macls, tencls,  dvt, giabh03 as giabh, " + sDonGiaBHYT + ", giadv03 as giadv, maloai, kho, coalesce(macha,' ') as macha, "
                        + " laybo, mabo, thutu, giausd, bhyt, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh, "
                        + " coalesce(pttraituyen,0) as pttraituyen , coalesce(chiphint,0) as chiphint,  "
                        + " CASE WHEN coalesce(soluong,0) = 0 THEN 1 ELSE coalesce(soluong,0) END as soluong  "
                        + " FROM " + ClsTableName.tbl_bocls + " AS a"
                        + " INNER JOIN " + ClsTableName.tbl_dmcls + " AS b ON a.macls = b.macls"
                        + " WHERE b.sudung = 1 and coalesce(tt37,0) = 1 and b.gioitinh != " + pGioiTinh.ToString()).Tables[0].Copy();
                    }
                    else
                    {
                        // On or after dateType7, tt37 = 1 rows use the 07 price columns.
                        tdt_boct = GetTableDS(ClsTableName.tbl_bocls, " SELECT a.macls, tencls,  dvt, giabh, giadan, giadv, maloai, kho, coalesce(macha,' ') as macha, " +
                      " laybo, mabo, thutu, giausd, bhyt, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh, "
                        + " coalesce(pttraituyen,0) as pttraituyen , coalesce(chiphint,0) as chiphint,  "
                        + " CASE WHEN coalesce(soluong,0) = 0 THEN 1 ELSE coalesce(soluong,0) END as soluong  "
                        + " FROM " + ClsTableName.tbl_bocls + " AS a"
                        + " INNER JOIN " + ClsTableName.tbl_dmcls + " AS b ON a.macls = b.macls"
                        + " WHERE b.sudung = 1 and coalesce(tt37,0) = 0 and b.gioitinh != " + pGioiTinh.ToString()
                        + " UNION ALL "
                        + " SELECT a.macls, tencls,  dvt, giabh07 as giabh, " + sDonGiaBHYT + ", giadv07 as giadv, maloai, kho, coalesce(macha,' ') as macha, "
                        + " laybo, mabo, thutu, giausd, bhyt, coalesce(ktcao,0) as ktcao, coalesce(ldanh,0) as ldanh, "
                        + " coalesce(pttraituyen,0) as pttraituyen , coalesce(chiphint,0) as chiphint,  "
                        + " CASE WHEN coalesce(soluong,0) = 0 THEN 1 ELSE coalesce(soluong,0) END as soluong  "
                        + " FROM " + ClsTableName.tbl_bocls + " AS a"
                        + " INNER JOIN " + ClsTableName.tbl_dmcls + " AS b ON a.macls = b.macls"
                        + " WHERE b.sudung = 1 and coalesce(tt37,0) = 1 and b.gioitinh != " + pGioiTinh.ToString()).Tables[0].Copy();
                    }
                    break;
                // For any other thongtu37 value, tdt_boct stays a table with no columns, so the
                // "mabo" lookup in the relation below finds no column.
                default:
                    break;

            }


            // Order matters: the relation below refers to these tables by index 0 and 1.
            tds.Tables.Add(tdt_bo);
            tds.Tables.Add(tdt_boct);
            // Marks all rows as unchanged, so a caller's GetChanges reports only edits made after
            // this method returns.
            tds.AcceptChanges();

            // Passing false creates no unique or foreign-key constraints. Duplicate mabo values in
            // the first table and detail rows with no matching parent are both accepted.
            // GetChildRows("ChiTiet") on a first-table row returns its detail rows.
            DataRelation drBO_CLS = new DataRelation("ChiTiet",
            tds.Tables[0].Columns["mabo"],
            tds.Tables[1].Columns["mabo"], false);
            tds.Relations.Add(drBO_CLS);

            return tds;
        }

        /// <summary>
        /// Returns false without reading entity, so callers cannot save through this adapter.
        /// </summary>
        public bool Insert(DataAccess.IEntity entity)
        {
            bool b = false;
            return b;
        }
        /// <summary>
        /// Returns false without reading entity, like Insert.
        /// </summary>
        public bool Update(DataAccess.IEntity entity)
        {
            bool b = false;
            return b;
        }
        /// <summary>
        /// Returns false without reading entity, like Insert and Update.
        /// </summary>
        public bool Delete(DataAccess.IEntity entity)
        {
            bool b = false;
            return b;
        }
    }
}
