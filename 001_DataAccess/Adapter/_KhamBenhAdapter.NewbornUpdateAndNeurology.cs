/*
 * Writes examination records for a patient into PostgreSQL tables through Npgsql, with one table
 * per form: the newborn form, the neurology form, and the form dispatched by Insert_KBDieuDuong.
 * The Insert_ methods act as upserts: they call CheckExist with the table name, mabn, maba and
 * mahsba, then pass the same arguments to either the AddNew_ or the UpdateExist_ method for that
 * table. Each writer shown builds one parameterized command on the shared bsConn connection. It
 * catches any exception, passes it to MsgBoxAdv.Error and returns normally, so callers get no
 * signal of failure. Inserts also stamp thangkt and namkt from the class fields strThang and
 * strNam, and the updates shown leave those two columns alone.
 */
using System;
using System.Windows.Forms;
using Npgsql;
using NpgsqlTypes;
namespace DataAccess.Adapter
{
    public partial class _KhamBenhAdapter : PgFunctions
    {
        /// <summary>
        /// Overwrites the newborn columns of rows whose mabn, maba and makb equal the given codes;
        /// those three values appear only in the WHERE clause and are never changed. mahsba is
        /// among the columns being set, not part of the match. If no row matches, the statement
        /// affects zero rows and the method returns quietly, so creating a missing row needs an
        /// insert instead.
        /// </summary>
        public void UpdateExist_KBTreSoSinh(string pMaBN, string pMaKB, string pMaBA, string pHoTenNV, string pChucVuNV, int pDiTat, int pCoHM, string pDiTatCT, string pMaICDVK, string pKqcDoanVK, string pToanThan, int pMauDa, int pCanNang, int pChieuDai, int pVongDau, int pNhietDo, int pNhipTho, string pNghePhoi, int pSilveMan, int pNhipTim, string pBung, string pCQSDNgoai, string pXuongKhop, string pTKPhanXa, string pTKTruongLC, string pCanLS, string pTomTatBA, string pCDTheoDoi, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // The table name is concatenated into the SQL text because PostgreSQL cannot take an
            // identifier as a bound parameter; only the values go through parameters.
            string strTableName = oTableName.tbl_c_kbtresosinh;
            try
            {
                // Each :name placeholder is paired by name with a parameter added below, so the
                // Add calls need not follow the SQL order, but each placeholder and its parameter
                // must share the same name.
                string sql = "update " + strTableName + " set  hotennv = :hotennv,  chucvunv = :chucvunv,  ditat = :ditat,  cohm = :cohm,  ditatct = :ditatct,  maicdvk = :maicdvk,  kqcdoanvk = :kqcdoanvk,  toanthan = :toanthan,  mauda = :mauda,  cannang = :cannang,  chieudai = :chieudai,  vongdau = :vongdau,  nhietdo = :nhietdo,  nhiptho = :nhiptho,  nghephoi = :nghephoi,  silveman = :silveman,  nhiptim = :nhiptim,  bung = :bung,  cqsdngoai = :cqsdngoai,  xuongkhop = :xuongkhop,  tkphanxa = :tkphanxa,  tktruonglc = :tktruonglc,  canls = :canls,  tomtatba = :tomtatba,  cdtheodoi = :cdtheodoi,  manv = :manv,  ngayba = :ngayba,  mahsba =:mahsba where mabn = :mabn AND maba = :maba and  makb = :makb ";
                // bsConn is shared class state and must be open by the time ExecuteNonQuery runs;
                // if it is not, the resulting exception lands in the catch below.
                NpgsqlCommand comm = new NpgsqlCommand(sql, bsConn);
                comm.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                comm.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                comm.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                comm.Parameters.Add(":hotennv", NpgsqlDbType.Varchar).Value = pHoTenNV;
                comm.Parameters.Add(":chucvunv", NpgsqlDbType.Varchar).Value = pChucVuNV;
                // ditat, cohm, mauda, cannang and the other int arguments are bound as Integer, so
                // these columns receive whole numbers only and any fractional reading must be
                // turned into an int before it reaches this method.
                comm.Parameters.Add(":ditat", NpgsqlDbType.Integer).Value = pDiTat;
                comm.Parameters.Add(":cohm", NpgsqlDbType.Integer).Value = pCoHM;
                comm.Parameters.Add(":ditatct", NpgsqlDbType.Varchar).Value = pDiTatCT;

                comm.Parameters.Add(":maicdvk", NpgsqlDbType.Varchar).Value = pMaICDVK;
                comm.Parameters.Add(":kqcdoanvk", NpgsqlDbType.Varchar).Value = pKqcDoanVK;


                comm.Parameters.Add(":toanthan", NpgsqlDbType.Varchar).Value = pToanThan;

                comm.Parameters.Add(":mauda", NpgsqlDbType.Integer).Value = pMauDa;

                comm.Parameters.Add(":cannang", NpgsqlDbType.Integer).Value = pCanNang;

                comm.Parameters.Add(":chieudai", NpgsqlDbType.Integer).Value = pChieuDai;

                comm.Parameters.Add(":vongdau", NpgsqlDbType.Integer).Value = pVongDau;

                comm.Parameters.Add(":nhietdo", NpgsqlDbType.Integer).Value = pNhietDo;

                comm.Parameters.Add(":nhiptho", NpgsqlDbType.Integer).Value = pNhipTho;

                comm.Parameters.Add(":nghephoi", NpgsqlDbType.Varchar).Value = pNghePhoi;

                comm.Parameters.Add(":silveman", NpgsqlDbType.Integer).Value = pSilveMan;

                comm.Parameters.Add(":nhiptim", NpgsqlDbType.Integer).Value = pNhipTim;
                comm.Parameters.Add(":bung", NpgsqlDbType.Varchar).Value = pBung;

                comm.Parameters.Add(":cqsdngoai", NpgsqlDbType.Varchar).Value = pCQSDNgoai;
                comm.Parameters.Add(":xuongkhop", NpgsqlDbType.Varchar).Value = pXuongKhop;

                comm.Parameters.Add(":tkphanxa", NpgsqlDbType.Varchar).Value = pTKPhanXa;

                comm.Parameters.Add(":tktruonglc", NpgsqlDbType.Varchar).Value = pTKTruongLC;

                comm.Parameters.Add(":canls", NpgsqlDbType.Varchar).Value = pCanLS;

                comm.Parameters.Add(":tomtatba", NpgsqlDbType.Varchar).Value = pTomTatBA;

                comm.Parameters.Add(":cdtheodoi", NpgsqlDbType.Varchar).Value = pCDTheoDoi;

                comm.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                // NpgsqlDbType.Date keeps only the calendar day of pNgayBA, so a value carrying an
                // afternoon time is stored as that day with no time part.
                comm.Parameters.Add(":ngayba", NpgsqlDbType.Date).Value = pNgayBA;
                comm.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA;

                // The affected-row count is discarded, so matching zero rows and matching several
                // rows look the same to the caller.
                comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Any exception, whether from the connection or from a rejected value, is handed
                // with this message to MsgBoxAdv.Error and then swallowed, and the method returns
                // as if the update had succeeded.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }
        /// <summary>
        /// Upsert for the neurology table. CheckExist looks for a row by table, mabn, maba and
        /// mahsba, and then every argument passes through in the same order to AddNew_KBThanKinh or
        /// UpdateExist_KBThanKinh. The check and the write are separate statements, so the choice
        /// reflects the table only as it was at the moment of the check.
        /// </summary>
        public void Insert_KBThanKinh(string pMaBN, string pMaKB, string pMaBA, string pDayTKSN, string pDayMat, string pVanDong, string pTruongLC, string pCamGiac, string pPhanXa, string pBieuHien, string pYthucKG, string pYthucTG, string pYthucBT, string pCamXuc, string pTriGiac, string pTuDuyHT, string pTuDuyND, string pHanhViCYT, string pHanhViBN, string pTriNhoMM, string pTriNhoTH, string pTriNangPT, string pTriNangTH, string pChuY, string pCanLS, string pTomTatBA, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string strTableName = oTableName.tbl_c_kbthankinh;
            // The existence test is keyed by mahsba, while UpdateExist_KBThanKinh matches rows by
            // makb. A row found here is therefore changed by the update only if its makb also
            // equals pMaKB.
            if (!CheckExist(strTableName, pMaBN, pMaBA,pMaHSBA))
            {
                AddNew_KBThanKinh(pMaBN,pMaKB,pMaBA, pDayTKSN,  pDayMat,  pVanDong,  pTruongLC,  pCamGiac,  pPhanXa,  pBieuHien,  pYthucKG,  pYthucTG,  pYthucBT,  pCamXuc,  pTriGiac,  pTuDuyHT,  pTuDuyND,  pHanhViCYT,  pHanhViBN,  pTriNhoMM,  pTriNhoTH,  pTriNangPT,  pTriNangTH,  pChuY,  pCanLS,  pTomTatBA,  pMaNV,  pNgayBA,  pMaHSBA);
            }
            else
            {
                UpdateExist_KBThanKinh(pMaBN,pMaKB,pMaBA,pDayTKSN,  pDayMat,  pVanDong,  pTruongLC,  pCamGiac,  pPhanXa,  pBieuHien,  pYthucKG,  pYthucTG,  pYthucBT,  pCamXuc,  pTriGiac,  pTuDuyHT,  pTuDuyND,  pHanhViCYT,  pHanhViBN,  pTriNhoMM,  pTriNhoTH,  pTriNangPT,  pTriNangTH,  pChuY,  pCanLS,  pTomTatBA,  pMaNV,  pNgayBA,  pMaHSBA);
            }
        }
         /// <summary>
         /// Inserts one neurology row with the given values plus thangkt and namkt, which are not
         /// arguments but are read from the class fields strThang and strNam as they stand at call
         /// time. Called directly, it does no existence check, so a repeated key either adds
         /// another row or fails on a table constraint, and a failure only shows in the error box.
         /// </summary>
         public void AddNew_KBThanKinh(string pMaBN, string pMaKB, string pMaBA, string pDayTKSN, string pDayMat, string pVanDong, string pTruongLC, string pCamGiac, string pPhanXa, string pBieuHien, string pYthucKG, string pYthucTG, string pYthucBT, string pCamXuc, string pTriGiac, string pTuDuyHT, string pTuDuyND, string pHanhViCYT, string pHanhViBN, string pTriNhoMM, string pTriNhoTH, string pTriNangPT, string pTriNangTH, string pChuY, string pCanLS, string pTomTatBA, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string strTableName = oTableName.tbl_c_kbthankinh;
            try
            {
                // An INSERT pairs its column list and its values list by position, so the two
                // lists must stay in the same order. Adding a column means adding it to both lists
                // and adding a matching parameter.
                string sql = "insert into " + strTableName + "(mabn, makb, maba, daytksn, daymat,vandong, truonglc, camgiac, phanxa, bieuhien, ythuckg, ythuctg, ythucbt, camxuc, trigiac, tuduyht, tuduynd, hanhvicyt, hanhvibn, trinhomm, trinhoth, trinangpt, trinangth, chuy, canls, tomtatba, manv, ngayba, mahsba, thangkt, namkt)  values (:mabn, :makb, :maba, :daytksn, :daymat,:vandong, :truonglc, :camgiac, :phanxa, :bieuhien, :ythuckg, :ythuctg, :ythucbt, :camxuc, :trigiac, :tuduyht, :tuduynd, :hanhvicyt, :hanhvibn, :trinhomm, :trinhoth, :trinangpt, :trinangth, :chuy, :canls, :tomtatba, :manv, :ngayba, :mahsba, :thangkt, :namkt)";
                NpgsqlCommand comm = new NpgsqlCommand(sql, bsConn);
                comm.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                comm.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                comm.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                // Every neurology finding is bound as Varchar text, unlike the newborn form, whose
                // measurements are integers.
                comm.Parameters.Add(":daytksn", NpgsqlDbType.Varchar).Value = pDayTKSN;
                comm.Parameters.Add(":daymat", NpgsqlDbType.Varchar).Value = pDayMat;
                comm.Parameters.Add(":vandong", NpgsqlDbType.Varchar).Value = pVanDong;
                comm.Parameters.Add(":truonglc", NpgsqlDbType.Varchar).Value = pTruongLC;
                comm.Parameters.Add(":camgiac", NpgsqlDbType.Varchar).Value = pCamGiac;
                comm.Parameters.Add(":phanxa", NpgsqlDbType.Varchar).Value = pPhanXa;
                comm.Parameters.Add(":bieuhien", NpgsqlDbType.Varchar).Value = pBieuHien;
                comm.Parameters.Add(":ythuckg", NpgsqlDbType.Varchar).Value = pYthucKG;
                comm.Parameters.Add(":ythuctg", NpgsqlDbType.Varchar).Value = pYthucTG;
                comm.Parameters.Add(":ythucbt", NpgsqlDbType.Varchar).Value = pYthucBT;
                comm.Parameters.Add(":camxuc", NpgsqlDbType.Varchar).Value = pCamXuc;
                comm.Parameters.Add(":trigiac", NpgsqlDbType.Varchar).Value = pTriGiac;
                comm.Parameters.Add(":tuduyht", NpgsqlDbType.Varchar).Value = pTuDuyHT;

                comm.Parameters.Add(":tuduynd", NpgsqlDbType.Varchar).Value = pTuDuyND;

                comm.Parameters.Add(":hanhvicyt", NpgsqlDbType.Varchar).Value = pHanhViCYT;

                comm.Parameters.Add(":hanhvibn", NpgsqlDbType.Varchar).Value = pHanhViBN;

                comm.Parameters.Add(":trinhomm", NpgsqlDbType.Varchar).Value = pTriNhoMM;

                comm.Parameters.Add(":trinhoth", NpgsqlDbType.Varchar).Value = pTriNhoTH;

                comm.Parameters.Add(":trinangpt", NpgsqlDbType.Varchar).Value = pTriNangPT;

                comm.Parameters.Add(":trinangth", NpgsqlDbType.Varchar).Value = pTriNangTH;

                comm.Parameters.Add(":chuy", NpgsqlDbType.Varchar).Value = pChuY;
                comm.Parameters.Add(":canls", NpgsqlDbType.Varchar).Value = pCanLS;
                comm.Parameters.Add(":tomtatba", NpgsqlDbType.Varchar).Value = pTomTatBA;


                comm.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                comm.Parameters.Add(":ngayba", NpgsqlDbType.Date).Value = pNgayBA;
                comm.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA;

                // thangkt and namkt are written only here; UpdateExist_KBThanKinh leaves them out,
                // so a later update keeps the values stamped when the row was created.
                comm.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = strThang;
                comm.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = strNam;

                comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The failure is reported and swallowed, so Insert_KBThanKinh also returns
                // normally even when no row was written.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }

        }
        /// <summary>
        /// Rewrites every neurology column except mabn, maba, makb, thangkt and namkt, for rows
        /// matching mabn, maba and makb. Its parameter list mirrors AddNew_KBThanKinh, so
        /// Insert_KBThanKinh can forward identical arguments to either method.
        /// </summary>
        public void UpdateExist_KBThanKinh(string pMaBN, string pMaKB, string pMaBA, string pDayTKSN, string pDayMat, string pVanDong, string pTruongLC, string pCamGiac, string pPhanXa, string pBieuHien, string pYthucKG, string pYthucTG, string pYthucBT, string pCamXuc, string pTriGiac, string pTuDuyHT, string pTuDuyND, string pHanhViCYT, string pHanhViBN, string pTriNhoMM, string pTriNhoTH, string pTriNangPT, string pTriNangTH, string pChuY, string pCanLS, string pTomTatBA, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string strTableName = oTableName.tbl_c_kbthankinh;
            try
            {
                // mahsba is overwritten here although CheckExist uses it as part of its key.
                // Changing it through this path means a later CheckExist with the old mahsba no
                // longer finds the row and sends the caller to the insert branch.
                string sql = "update " + strTableName + " set  daytksn = :daytksn,  daymat = :daymat,  vandong = :vandong,  truonglc = :truonglc,  camgiac = :camgiac,  phanxa = :phanxa,  bieuhien = :bieuhien,  ythuckg = :ythuckg,  ythuctg = :ythuctg,  ythucbt = :ythucbt,  camxuc = :camxuc,  trigiac = :trigiac,  tuduyht = :tuduyht,  tuduynd = :tuduynd,  hanhvicyt = :hanhvicyt,  hanhvibn = :hanhvibn,  trinhomm = :trinhomm,  trinhoth = :trinhoth,  trinangpt = :trinangpt,  trinangth = :trinangth,  chuy = :chuy,  canls = :canls,  tomtatba = :tomtatba,  manv = :manv,  ngayba = :ngayba,  mahsba =:mahsba where mabn = :mabn AND maba = :maba and  makb = :makb ";
                NpgsqlCommand comm = new NpgsqlCommand(sql, bsConn);
                comm.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                comm.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                comm.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                comm.Parameters.Add(":daytksn", NpgsqlDbType.Varchar).Value = pDayTKSN;
                comm.Parameters.Add(":daymat", NpgsqlDbType.Varchar).Value = pDayMat;
                comm.Parameters.Add(":vandong", NpgsqlDbType.Varchar).Value = pVanDong;
                comm.Parameters.Add(":truonglc", NpgsqlDbType.Varchar).Value = pTruongLC;
                comm.Parameters.Add(":camgiac", NpgsqlDbType.Varchar).Value = pCamGiac;
                comm.Parameters.Add(":phanxa", NpgsqlDbType.Varchar).Value = pPhanXa;
                comm.Parameters.Add(":bieuhien", NpgsqlDbType.Varchar).Value = pBieuHien;
                comm.Parameters.Add(":ythuckg", NpgsqlDbType.Varchar).Value = pYthucKG;
                comm.Parameters.Add(":ythuctg", NpgsqlDbType.Varchar).Value = pYthucTG;
                comm.Parameters.Add(":ythucbt", NpgsqlDbType.Varchar).Value = pYthucBT;
                comm.Parameters.Add(":camxuc", NpgsqlDbType.Varchar).Value = pCamXuc;
                comm.Parameters.Add(":trigiac", NpgsqlDbType.Varchar).Value = pTriGiac;
                comm.Parameters.Add(":tuduyht", NpgsqlDbType.Varchar).Value = pTuDuyHT;

                comm.Parameters.Add(":tuduynd", NpgsqlDbType.Varchar).Value = pTuDuyND;

                comm.Parameters.Add(":hanhvicyt", NpgsqlDbType.Varchar).Value = pHanhViCYT;

                comm.Parameters.Add(":hanhvibn", NpgsqlDbType.Varchar).Value = pHanhViBN;

                comm.Parameters.Add(":trinhomm", NpgsqlDbType.Varchar).Value = pTriNhoMM;

                comm.Parameters.Add(":trinhoth", NpgsqlDbType.Varchar).Value = pTriNhoTH;

                comm.Parameters.Add(":trinangpt", NpgsqlDbType.Varchar).Value = pTriNangPT;

                comm.Parameters.Add(":trinangth", NpgsqlDbType.Varchar).Value = pTriNangTH;

                comm.Parameters.Add(":chuy", NpgsqlDbType.Varchar).Value = pChuY;
                comm.Parameters.Add(":canls", NpgsqlDbType.Varchar).Value = pCanLS;
                comm.Parameters.Add(":tomtatba", NpgsqlDbType.Varchar).Value = pTomTatBA;


                comm.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                // As in the insert, the Date type drops any time of day carried by pNgayBA.
                comm.Parameters.Add(":ngayba", NpgsqlDbType.Date).Value = pNgayBA;
                comm.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA;

                // As in the newborn update, zero matched rows raise no error; the statement simply
                // changes nothing.
                comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }

        /// <summary>
        /// Applies the same upsert pattern to the table named by oTableName.tbl_c_kbdieuduong: it
        /// checks for an existing row by mabn, maba and mahsba, then forwards the full argument
        /// list to AddNew_KBDieuDuong or UpdateExist_KBDieuDuong.
        /// </summary>
        public void Insert_KBDieuDuong(string pMaBN, string pMaKB, string pMaBA, string pToanThan, string pBoPhan, string pKhuyetTat, string pThanKinhVD, string pThanKinhPX, string pThanKinhSN, string pThanKinhCG, string pThanKinhCT, string pThanKinhRLCN, string pTuanHoanNT, string pTuanHoanTT, string pTuanHoanTM, string pHoHapLN, string pHoHapTTK, string pHoHapBL, string pHoHapCN, string pTieuHoaBL, string pTieuHoaCN, string pDaMD, string pKhopHT, string pKhopVV, string pKhopRV, string pCoBL, string pCoCN, string pCoDT, string pBacThu, string pCotSongBL, string pCotSongSCH, string pCotSongSTI, string pCotSongCN, string pTietNieu, string pCoQuanK, string pMoTaTT, string pSau, string pTruoc, string pNghiengPhai, string pNghiengTrai, string pCanLS, string pTomTatBA, string pPhanBiet, string pVanDeKT, string pMucDichDT, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string strTableName = oTableName.tbl_c_kbdieuduong;
            // This method has no try block of its own, so any exception coming out of CheckExist
            // is not caught here and reaches the caller.
            if (!CheckExist(strTableName, pMaBN, pMaBA,pMaHSBA))
            {
                AddNew_KBDieuDuong(pMaBN,pMaKB,pMaBA, pToanThan,  pBoPhan,  pKhuyetTat,  pThanKinhVD,  pThanKinhPX,  pThanKinhSN,  pThanKinhCG,  pThanKinhCT,  pThanKinhRLCN,  pTuanHoanNT,  pTuanHoanTT,  pTuanHoanTM,  pHoHapLN,  pHoHapTTK,  pHoHapBL,  pHoHapCN,  pTieuHoaBL,  pTieuHoaCN,  pDaMD,  pKhopHT,  pKhopVV,  pKhopRV,  pCoBL,  pCoCN,  pCoDT,  pBacThu,  pCotSongBL,  pCotSongSCH,  pCotSongSTI,  pCotSongCN,  pTietNieu,  pCoQuanK,  pMoTaTT,  pSau,  pTruoc,  pNghiengPhai,  pNghiengTrai,  pCanLS,  pTomTatBA,  pPhanBiet,  pVanDeKT,  pMucDichDT,  pMaNV,  pNgayBA,  pMaHSBA);
            }
            else
            {
                // The arguments are forwarded strictly by position, and most of them are strings.
                // A swapped pair such as pSau and pTruoc, or pNghiengPhai and pNghiengTrai, would
                // still compile and would store each value in the other column.
                UpdateExist_KBDieuDuong(pMaBN, pMaKB, pMaBA, pToanThan, pBoPhan, pKhuyetTat, pThanKinhVD, pThanKinhPX, pThanKinhSN, pThanKinhCG, pThanKinhCT, pThanKinhRLCN, pTuanHoanNT, pTuanHoanTT, pTuanHoanTM, pHoHapLN, pHoHapTTK, pHoHapBL, pHoHapCN, pTieuHoaBL, pTieuHoaCN, pDaMD, pKhopHT, pKhopVV, pKhopRV, pCoBL, pCoCN, pCoDT, pBacThu, pCotSongBL, pCotSongSCH, pCotSongSTI, pCotSongCN, pTietNieu, pCoQuanK, pMoTaTT, pSau, pTruoc, pNghiengPhai, pNghiengTrai, pCanLS, pTomTatBA, pPhanBiet, pVanDeKT, pMucDichDT, pMaNV, pNgayBA, pMaHSBA);
            }
        }
    }
}
