/*
 * Writes clinical examination records into two PostgreSQL tables through Npgsql and reports any
 * database error to the user in a message box rather than to the caller. For the kbdieuduong table
 * there are separate insert and update methods; the insert also stamps the row with the strThang
 * and strNam values held by the adapter, and the update leaves those two columns as they were. For
 * the kbhuyethoc table one entry point checks whether a row already exists and then hands the same
 * arguments to either the add or the update routine. Every write runs as a parameterised command
 * on the shared bsConn connection.
 */
using System;
using Npgsql;
using DataAccess;
using NpgsqlTypes;
using OTH;
using LibraryApp;

namespace DataAccess.Adapter
{
    public partial class _KhamBenhAdapter : PgFunctions
    {
        #region DIEU DUONG Table Control

        #region ADD New
        /// <summary>
        /// Inserts one new kbdieuduong row from 48 caller-supplied values plus two adapter-held
        /// values. It does not check for an existing row with the same keys first, so the caller
        /// decides between this and UpdateExist_KBDieuDuong. Failure never reaches the caller as an
        /// exception. It is only shown in the message box, and the method returns normally either
        /// way.
        /// </summary>
        public void AddNew_KBDieuDuong(string pMaBN, string pMaKB, string pMaBA, string pToanThan, string pBoPhan, string pKhuyetTat, string pThanKinhVD, string pThanKinhPX, string pThanKinhSN, string pThanKinhCG, string pThanKinhCT, string pThanKinhRLCN, string pTuanHoanNT, string pTuanHoanTT, string pTuanHoanTM, string pHoHapLN, string pHoHapTTK, string pHoHapBL, string pHoHapCN, string pTieuHoaBL, string pTieuHoaCN, string pDaMD, string pKhopHT, string pKhopVV, string pKhopRV, string pCoBL, string pCoCN, string pCoDT, string pBacThu, string pCotSongBL, string pCotSongSCH, string pCotSongSTI, string pCotSongCN, string pTietNieu, string pCoQuanK, string pMoTaTT, string pSau, string pTruoc, string pNghiengPhai, string pNghiengTrai, string pCanLS, string pTomTatBA, string pPhanBiet, string pVanDeKT, string pMucDichDT, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // The table name comes from oTableName and is concatenated into the SQL text, because
            // a table name cannot be passed as a bind parameter.
            string Tables = oTableName.tbl_c_kbdieuduong;
            // The try block covers building the command as well as executing it, so any exception
            // raised at either point ends in the same message box.
            try
            {
                // Column list and placeholder list must stay in the same order and the same
                // length. Here that is 50 each: the 48 method arguments followed by thangkt and
                // namkt. Adding a column means touching the column list, the values list and the
                // parameter block below together.
                string sqlstr = "insert into " + Tables + "(mabn, makb, maba, toanthan, bophan, khuyettat, thankinhvd, thankinhpx, " +
                    "thankinhsn, thankinhcg, thankinhct, thankinhrlcn, tuanhoannt, tuanhoantt, tuanhoantm, hohapln, hohapttk, " +
                    "hohapbl, hohapcn, tieuhoabl, tieuhoacn, damd, khopht, khopvv, khoprv, cobl, cocn, codt, bacthu, cotsongbl, " +
                    "cotsongsch, cotsongsti, cotsongcn, tietnieu, coquank, motatt, sau, truoc, nghiengphai, nghiengtrai, canls, tomtatba, " +
                    "phanbiet, vandekt, mucdichdt, manv, ngayba, mahsba, thangkt, namkt) " +
                    " values (:mabn, :makb, :maba, :toanthan, :bophan, :khuyettat, :thankinhvd, :thankinhpx, :thankinhsn, :thankinhcg, :thankinhct, :thankinhrlcn, " +
                    ":tuanhoannt, :tuanhoantt, :tuanhoantm, :hohapln, :hohapttk,  :hohapbl, :hohapcn, :tieuhoabl, :tieuhoacn, :damd, :khopht, :khopvv, :khoprv, :cobl, :cocn, :codt, :bacthu, :cotsongbl, :cotsongsch, :cotsongsti, :cotsongcn, :tietnieu, :coquank, :motatt, :sau, :truoc, :nghiengphai, :nghiengtrai, :canls, :tomtatba, " +
                    ":phanbiet, :vandekt, :mucdichdt, :manv, :ngayba, :mahsba, :thangkt, :namkt)";
                // The command borrows bsConn and does not open it. The connection has to be open
                // already, or ExecuteNonQuery throws and the error lands in the catch below.
                NpgsqlCommand cmd = new NpgsqlCommand(sqlstr, bsConn);
                // Parameters are matched to the :name placeholders by name, not by position, so
                // the order of these Add calls does not have to follow the column order.
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":toanthan", NpgsqlDbType.Varchar).Value = pToanThan;
                cmd.Parameters.Add(":bophan", NpgsqlDbType.Varchar).Value = pBoPhan;
                cmd.Parameters.Add(":khuyettat", NpgsqlDbType.Varchar).Value = pKhuyetTat;
                cmd.Parameters.Add(":thankinhvd", NpgsqlDbType.Varchar).Value = pThanKinhVD;
                cmd.Parameters.Add(":thankinhpx", NpgsqlDbType.Varchar).Value = pThanKinhPX;
                cmd.Parameters.Add(":thankinhsn", NpgsqlDbType.Varchar).Value = pThanKinhSN;
                cmd.Parameters.Add(":thankinhcg", NpgsqlDbType.Varchar).Value = pThanKinhCG;
                cmd.Parameters.Add(":thankinhct", NpgsqlDbType.Varchar).Value = pThanKinhCT;
                cmd.Parameters.Add(":thankinhrlcn", NpgsqlDbType.Varchar).Value = pThanKinhRLCN;
                cmd.Parameters.Add(":tuanhoannt", NpgsqlDbType.Varchar).Value = pTuanHoanNT;
                cmd.Parameters.Add(":tuanhoantt", NpgsqlDbType.Varchar).Value = pTuanHoanTT;
                cmd.Parameters.Add(":tuanhoantm", NpgsqlDbType.Varchar).Value = pTuanHoanTM;
                cmd.Parameters.Add(":hohapln", NpgsqlDbType.Varchar).Value = pHoHapLN;
                cmd.Parameters.Add(":hohapttk", NpgsqlDbType.Varchar).Value = pHoHapTTK;
                cmd.Parameters.Add(":hohapbl", NpgsqlDbType.Varchar).Value = pHoHapBL;
                cmd.Parameters.Add(":hohapcn", NpgsqlDbType.Varchar).Value = pHoHapCN;
                cmd.Parameters.Add(":tieuhoabl", NpgsqlDbType.Varchar).Value = pTieuHoaBL;
                cmd.Parameters.Add(":tieuhoacn", NpgsqlDbType.Varchar).Value = pTieuHoaCN;
                cmd.Parameters.Add(":damd", NpgsqlDbType.Varchar).Value = pDaMD;
                cmd.Parameters.Add(":khopht", NpgsqlDbType.Varchar).Value = pKhopHT;
                cmd.Parameters.Add(":khopvv", NpgsqlDbType.Varchar).Value = pKhopVV;
                cmd.Parameters.Add(":khoprv", NpgsqlDbType.Varchar).Value = pKhopRV;
                cmd.Parameters.Add(":cobl", NpgsqlDbType.Varchar).Value = pCoBL;
                cmd.Parameters.Add(":cocn", NpgsqlDbType.Varchar).Value = pCoCN;
                cmd.Parameters.Add(":codt", NpgsqlDbType.Varchar).Value = pCoDT;
                cmd.Parameters.Add(":bacthu", NpgsqlDbType.Varchar).Value = pBacThu;
                cmd.Parameters.Add(":cotsongbl", NpgsqlDbType.Varchar).Value = pCotSongBL;
                cmd.Parameters.Add(":cotsongsch", NpgsqlDbType.Varchar).Value = pCotSongSCH;
                cmd.Parameters.Add(":cotsongsti", NpgsqlDbType.Varchar).Value = pCotSongSTI;
                cmd.Parameters.Add(":cotsongcn", NpgsqlDbType.Varchar).Value = pCotSongCN;
                cmd.Parameters.Add(":tietnieu", NpgsqlDbType.Varchar).Value = pTietNieu;
                cmd.Parameters.Add(":coquank", NpgsqlDbType.Varchar).Value = pCoQuanK;
                cmd.Parameters.Add(":motatt", NpgsqlDbType.Varchar).Value = pMoTaTT;
                cmd.Parameters.Add(":sau", NpgsqlDbType.Varchar).Value = pSau;
                cmd.Parameters.Add(":truoc", NpgsqlDbType.Varchar).Value = pTruoc;
                cmd.Parameters.Add(":nghiengphai", NpgsqlDbType.Varchar).Value = pNghiengPhai;
                cmd.Parameters.Add(":nghiengtrai", NpgsqlDbType.Varchar).Value = pNghiengTrai;
                cmd.Parameters.Add(":canls", NpgsqlDbType.Varchar).Value = pCanLS;
                cmd.Parameters.Add(":tomtatba", NpgsqlDbType.Varchar).Value = pTomTatBA;
                cmd.Parameters.Add(":phanbiet", NpgsqlDbType.Varchar).Value = pPhanBiet;
                cmd.Parameters.Add(":vandekt", NpgsqlDbType.Varchar).Value = pVanDeKT;
                cmd.Parameters.Add(":mucdichdt", NpgsqlDbType.Varchar).Value = pMucDichDT;
                cmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                // ngayba is bound as a PostgreSQL date, so only the calendar day of pNgayBA is
                // stored and any time of day it carries is discarded.
                cmd.Parameters.Add(":ngayba", NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA;
                // thangkt and namkt are not method arguments. They come from the adapter's
                // strThang and strNam, so whatever those hold at the moment of the call is written
                // into the new row.
                cmd.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = strThang;
                cmd.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = strNam;
                // The affected-row count returned here is ignored. Success is assumed whenever no
                // exception is thrown.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Any exception is swallowed after this message box is shown, so the caller cannot
                // tell whether the row was written.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }
        #endregion
        #region UPDATE Exist

        /// <summary>
        /// Overwrites the descriptive columns of an existing kbdieuduong row that matches on the
        /// mabn, maba and makb keys. The key values themselves are never changed. Its parameter
        /// list is identical to AddNew_KBDieuDuong, so a caller can pass the same argument set to
        /// either method.
        /// </summary>
        public void UpdateExist_KBDieuDuong(string pMaBN, string pMaKB, string pMaBA, string pToanThan, string pBoPhan, string pKhuyetTat, string pThanKinhVD, string pThanKinhPX, string pThanKinhSN, string pThanKinhCG, string pThanKinhCT, string pThanKinhRLCN, string pTuanHoanNT, string pTuanHoanTT, string pTuanHoanTM, string pHoHapLN, string pHoHapTTK, string pHoHapBL, string pHoHapCN, string pTieuHoaBL, string pTieuHoaCN, string pDaMD, string pKhopHT, string pKhopVV, string pKhopRV, string pCoBL, string pCoCN, string pCoDT, string pBacThu, string pCotSongBL, string pCotSongSCH, string pCotSongSTI, string pCotSongCN, string pTietNieu, string pCoQuanK, string pMoTaTT, string pSau, string pTruoc, string pNghiengPhai, string pNghiengTrai, string pCanLS, string pTomTatBA, string pPhanBiet, string pVanDeKT, string pMucDichDT, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string Tables = oTableName.tbl_c_kbdieuduong;
            try
            {
                // Sets 45 columns, from toanthan through mahsba. mahsba is updated here even
                // though it is not part of the WHERE keys, while thangkt and namkt are left out,
                // so they keep the values stamped at insert time. If no row matches the three
                // keys, zero rows change and nothing is reported.
                string sqlstr = "update " + Tables + " set " +
                    " toanthan = :toanthan, " +
                    " bophan = :bophan, " +
                    " khuyettat = :khuyettat, " +
                    " thankinhvd = :thankinhvd, " +
                    " thankinhpx = :thankinhpx, " +
                    " thankinhsn = :thankinhsn, " +
                    " thankinhcg = :thankinhcg, " +
                    " thankinhct = :thankinhct, " +
                    " thankinhrlcn = :thankinhrlcn, " +
                    " tuanhoannt = :tuanhoannt, " +
                    " tuanhoantt = :tuanhoantt, " +
                    " tuanhoantm = :tuanhoantm, " +
                    " hohapln = :hohapln, " +
                    " hohapttk = :hohapttk, " +
                    " hohapbl = :hohapbl, " +
                    " hohapcn = :hohapcn, " +
                    " tieuhoabl = :tieuhoabl, " +
                    " tieuhoacn = :tieuhoacn, " +
                    " damd = :damd, " +
                    " khopht = :khopht, " +
                    " khopvv = :khopvv, " +
                    " khoprv = :khoprv, " +
                    " cobl = :cobl, " +
                    " cocn = :cocn, " +
                    " codt = :codt, " +
                    " bacthu = :bacthu, " +
                    " cotsongbl = :cotsongbl, " +
                    " cotsongsch = :cotsongsch, " +
                    " cotsongsti = :cotsongsti, " +
                    " cotsongcn = :cotsongcn, " +
                    " tietnieu = :tietnieu, " +
                    " coquank = :coquank, " +
                    " motatt = :motatt, " +
                    " sau = :sau, " +
                    " truoc = :truoc, " +
                    " nghiengphai = :nghiengphai, " +
                    " nghiengtrai = :nghiengtrai, " +
                    " canls = :canls, " +
                    " tomtatba = :tomtatba, " +
                    " phanbiet = :phanbiet, " +
                    " vandekt = :vandekt, " +
                    " mucdichdt = :mucdichdt, " +
                    " manv = :manv, " +
                    " ngayba = :ngayba, " +
                    " mahsba =:mahsba where mabn = :mabn AND maba = :maba and  makb = :makb ";

                // This uses the same connection and the same error path as the insert.
                NpgsqlCommand cmd = new NpgsqlCommand(sqlstr, bsConn);
                // The three key parameters are bound only for the WHERE clause. Every other
                // parameter feeds the SET list.
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":toanthan", NpgsqlDbType.Varchar).Value = pToanThan;
                cmd.Parameters.Add(":bophan", NpgsqlDbType.Varchar).Value = pBoPhan;
                cmd.Parameters.Add(":khuyettat", NpgsqlDbType.Varchar).Value = pKhuyetTat;
                cmd.Parameters.Add(":thankinhvd", NpgsqlDbType.Varchar).Value = pThanKinhVD;
                cmd.Parameters.Add(":thankinhpx", NpgsqlDbType.Varchar).Value = pThanKinhPX;
                cmd.Parameters.Add(":thankinhsn", NpgsqlDbType.Varchar).Value = pThanKinhSN;
                cmd.Parameters.Add(":thankinhcg", NpgsqlDbType.Varchar).Value = pThanKinhCG;
                cmd.Parameters.Add(":thankinhct", NpgsqlDbType.Varchar).Value = pThanKinhCT;
                cmd.Parameters.Add(":thankinhrlcn", NpgsqlDbType.Varchar).Value = pThanKinhRLCN;
                cmd.Parameters.Add(":tuanhoannt", NpgsqlDbType.Varchar).Value = pTuanHoanNT;
                cmd.Parameters.Add(":tuanhoantt", NpgsqlDbType.Varchar).Value = pTuanHoanTT;
                cmd.Parameters.Add(":tuanhoantm", NpgsqlDbType.Varchar).Value = pTuanHoanTM;
                cmd.Parameters.Add(":hohapln", NpgsqlDbType.Varchar).Value = pHoHapLN;
                cmd.Parameters.Add(":hohapttk", NpgsqlDbType.Varchar).Value = pHoHapTTK;
                cmd.Parameters.Add(":hohapbl", NpgsqlDbType.Varchar).Value = pHoHapBL;
                cmd.Parameters.Add(":hohapcn", NpgsqlDbType.Varchar).Value = pHoHapCN;
                cmd.Parameters.Add(":tieuhoabl", NpgsqlDbType.Varchar).Value = pTieuHoaBL;
                cmd.Parameters.Add(":tieuhoacn", NpgsqlDbType.Varchar).Value = pTieuHoaCN;
                cmd.Parameters.Add(":damd", NpgsqlDbType.Varchar).Value = pDaMD;
                cmd.Parameters.Add(":khopht", NpgsqlDbType.Varchar).Value = pKhopHT;
                cmd.Parameters.Add(":khopvv", NpgsqlDbType.Varchar).Value = pKhopVV;
                cmd.Parameters.Add(":khoprv", NpgsqlDbType.Varchar).Value = pKhopRV;
                cmd.Parameters.Add(":cobl", NpgsqlDbType.Varchar).Value = pCoBL;
                cmd.Parameters.Add(":cocn", NpgsqlDbType.Varchar).Value = pCoCN;
                cmd.Parameters.Add(":codt", NpgsqlDbType.Varchar).Value = pCoDT;
                cmd.Parameters.Add(":bacthu", NpgsqlDbType.Varchar).Value = pBacThu;
                cmd.Parameters.Add(":cotsongbl", NpgsqlDbType.Varchar).Value = pCotSongBL;
                cmd.Parameters.Add(":cotsongsch", NpgsqlDbType.Varchar).Value = pCotSongSCH;
                cmd.Parameters.Add(":cotsongsti", NpgsqlDbType.Varchar).Value = pCotSongSTI;
                cmd.Parameters.Add(":cotsongcn", NpgsqlDbType.Varchar).Value = pCotSongCN;
                cmd.Parameters.Add(":tietnieu", NpgsqlDbType.Varchar).Value = pTietNieu;
                cmd.Parameters.Add(":coquank", NpgsqlDbType.Varchar).Value = pCoQuanK;
                cmd.Parameters.Add(":motatt", NpgsqlDbType.Varchar).Value = pMoTaTT;
                cmd.Parameters.Add(":sau", NpgsqlDbType.Varchar).Value = pSau;
                cmd.Parameters.Add(":truoc", NpgsqlDbType.Varchar).Value = pTruoc;
                cmd.Parameters.Add(":nghiengphai", NpgsqlDbType.Varchar).Value = pNghiengPhai;
                cmd.Parameters.Add(":nghiengtrai", NpgsqlDbType.Varchar).Value = pNghiengTrai;
                cmd.Parameters.Add(":canls", NpgsqlDbType.Varchar).Value = pCanLS;
                cmd.Parameters.Add(":tomtatba", NpgsqlDbType.Varchar).Value = pTomTatBA;
                cmd.Parameters.Add(":phanbiet", NpgsqlDbType.Varchar).Value = pPhanBiet;
                cmd.Parameters.Add(":vandekt", NpgsqlDbType.Varchar).Value = pVanDeKT;
                cmd.Parameters.Add(":mucdichdt", NpgsqlDbType.Varchar).Value = pMucDichDT;
                cmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                // As in the insert, only the date part of pNgayBA is kept.
                cmd.Parameters.Add(":ngayba", NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlDbType.Varchar).Value = pMaHSBA;
                // A zero-row result from a non-matching key is not distinguished from a successful
                // update.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // This catch behaves like the insert's: the error is shown and swallowed, and the
                // method returns normally.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }
        #endregion
        #endregion

        #region HUYET HOC Table Control

        #region Insert, Update

        /// <summary>
        /// Upsert-style entry point for kbhuyethoc. It asks CheckExist whether a row is already
        /// present and then passes all 40 arguments, unchanged and in the same order, to either
        /// AddNew_KBHuyetHoc or UpdateExist_KBHuyetHoc. Callers therefore do not have to know in
        /// advance which write is needed.
        /// </summary>
        public void Insert_KBHuyetHoc(string pMaBN, string pMaKB, string pMaBA, string pTinhThan, string pHinhDang, string pDa, string pNiemMac, string pTrieuChungXH, string pLTMong, string pTCPhu, string pTuyenGiap, string pGanKT, string pGanMD, string pGanBo, string pGanMG, string pGanDau, string pLachKT, string pLachMD, string pLachBo, string pLachMG, string pLachDau, string pHachVT, string pHachKT, string pHachSL, string pHachDD, string pHachDau, string pThanKinh, string pTimMach, string pHoHap, string pTieuHoa, string pTietNieu, string pKhac, string pCanLS, string pTomTatBA, string pPhanBiet, string pTienLuong, string pHuongDT, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // The table name is resolved once here and used only for the existence check. The add
            // and update routines receive the row values, not this name.
            string Tables = oTableName.tbl_c_kbhuyethoc;
            // The existence test uses pMaBN, pMaBA and pMaHSBA. pMaKB plays no part in the
            // decision, so two calls that differ only in pMaKB are treated as the same row.
            if (!CheckExist(Tables, pMaBN, pMaBA, pMaHSBA))
            {
                // This is the branch for when CheckExist finds no row: all arguments are forwarded
                // to the add routine in their original order.
                AddNew_KBHuyetHoc(pMaBN, pMaKB, pMaBA, pTinhThan, pHinhDang, pDa, pNiemMac, pTrieuChungXH, pLTMong, pTCPhu, pTuyenGiap, pGanKT, pGanMD, pGanBo, pGanMG, pGanDau, pLachKT, pLachMD, pLachBo, pLachMG, pLachDau, pHachVT, pHachKT, pHachSL, pHachDD, pHachDau, pThanKinh, pTimMach, pHoHap, pTieuHoa, pTietNieu, pKhac, pCanLS, pTomTatBA, pPhanBiet, pTienLuong, pHuongDT, pMaNV, pNgayBA, pMaHSBA);
            }
            else
            {
                // This is the branch for when a row is already present: the identical argument
                // list goes to the update routine instead.
                UpdateExist_KBHuyetHoc(pMaBN, pMaKB, pMaBA, pTinhThan, pHinhDang, pDa, pNiemMac, pTrieuChungXH, pLTMong, pTCPhu, pTuyenGiap, pGanKT, pGanMD, pGanBo, pGanMG, pGanDau, pLachKT, pLachMD, pLachBo, pLachMG, pLachDau, pHachVT, pHachKT, pHachSL, pHachDD, pHachDau, pThanKinh, pTimMach, pHoHap, pTieuHoa, pTietNieu, pKhac, pCanLS, pTomTatBA, pPhanBiet, pTienLuong, pHuongDT, pMaNV, pNgayBA, pMaHSBA);
            }
        }
        #endregion

        #endregion
    }
}
