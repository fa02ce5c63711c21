/*
 * Saves one row of examination data into the table named by oTableName.tbl_c_kbtongquat, choosing
 * between an INSERT and an UPDATE. Insert_KBTongQuat is the entry point: it asks CheckExist
 * whether a row already exists for the given mabn, maba and mahsba values, then hands the same
 * argument list to AddNew_KBTongQuat or UpdateExist_KBTongQuat. Each writer builds a parameterised
 * SQL command on the shared bsConn connection, binds each argument to a named placeholder and runs
 * it once. Failures inside either writer are caught and shown through MsgBoxAdv.Error rather than
 * thrown, so the entry point returns normally whether or not the row was saved. The insert also
 * writes the class-level strThang and strNam values, which the update leaves untouched.
 */
using System;
using Npgsql;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Data.SqlClient;
using System.Security.Cryptography;
namespace DataAccess.Adapter
{
    public partial class _KhamBenhAdapter : PgFunctions
    {
        /// <summary>
        /// Decides insert versus update itself, so callers pass the full value set every time,
        /// including fields that did not change. Every argument is forwarded unchanged and in the
        /// same order to whichever writer is chosen. Adding a column therefore means extending the
        /// parameter lists of all three methods together.
        /// </summary>
        public void Insert_KBTongQuat(string pMaBN, string pMaKB, string pMaBA, string pToanThan, String pBenhCK, String pDaNM, String pHach, String pVu, String pTuanHoan, String pTimMach, String pHoHap, String pTieuHoa, String pTietNieu, String pSinhDuc, String pThanKinh, String pXuongCo, string pNoiTiet, string pMat, string pTMH, string pRHM, string pDaLieu, string pCanLS, string pMoTaTT, string pKyhieuTT, double pTiLeDB, string pThanTruoc, string pThanSau, string pChanPhai, string pChanTrai, string pDuiPhai, string pDuiTrai, string pMBTPhai, string pMBTTrai, string pLBTPhai, string pLBTTrai, string pTTSucKhoe, string pPhanLoai, string pYeuDiem, string pTomTat, string pMaICD, string pKqcDoan, string pMaICDP, string pKqcDoanP, string pPhanBiet, string pTienLuong, string pHuongDT, double pMach, double pNhietDo, string pHuyetAp, double pNhipTho, double pChieuCao, double pCanNang, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // The name comes from oTableName and is also passed to CheckExist, so the existence
            // test looks at the same table the writers below use.
            string strTableName = oTableName.tbl_c_kbtongquat;
            // Existence is decided by pMaBN, pMaBA and pMaHSBA only, and pMaKB plays no part in
            // this test. When no matching row is found the insert path runs; otherwise the update
            // path runs.
            if (!CheckExist(strTableName, pMaBN, pMaBA, pMaHSBA))
            {
                // Neither branch returns anything, so the caller cannot learn whether a row was
                // written. Errors are reported to the user inside the writer instead.
                AddNew_KBTongQuat(pMaBN, pMaKB, pMaBA, pToanThan, pBenhCK, pDaNM, pHach, pVu, pTuanHoan, pTimMach, pHoHap, pTieuHoa, pTietNieu, pSinhDuc, pThanKinh, pXuongCo, pNoiTiet, pMat, pTMH, pRHM, pDaLieu, pCanLS, pMoTaTT, pKyhieuTT, pTiLeDB, pThanTruoc, pThanSau, pChanPhai, pChanTrai, pDuiPhai, pDuiTrai, pMBTPhai, pMBTTrai, pLBTPhai, pLBTTrai, pTTSucKhoe, pPhanLoai, pYeuDiem, pTomTat, pMaICD, pKqcDoan, pMaICDP, pKqcDoanP, pPhanBiet, pTienLuong, pHuongDT, pMach, pNhietDo, pHuyetAp, pNhipTho, pChieuCao, pCanNang,pMaNV,pNgayBA,pMaHSBA);
            }
            else
            {
                // The update path selects rows by mabn, maba and makb, which is not the same set
                // of columns CheckExist used above. A row found by that check is only rewritten
                // here if its makb also equals pMaKB.
                UpdateExist_KBTongQuat(pMaBN, pMaKB, pMaBA, pToanThan, pBenhCK, pDaNM, pHach, pVu, pTuanHoan, pTimMach, pHoHap, pTieuHoa, pTietNieu, pSinhDuc, pThanKinh, pXuongCo, pNoiTiet, pMat, pTMH, pRHM, pDaLieu, pCanLS, pMoTaTT, pKyhieuTT, pTiLeDB, pThanTruoc, pThanSau, pChanPhai, pChanTrai, pDuiPhai, pDuiTrai, pMBTPhai, pMBTTrai, pLBTPhai, pLBTTrai, pTTSucKhoe, pPhanLoai, pYeuDiem, pTomTat, pMaICD, pKqcDoan, pMaICDP, pKqcDoanP, pPhanBiet, pTienLuong, pHuongDT, pMach, pNhietDo, pHuyetAp, pNhipTho, pChieuCao, pCanNang, pMaNV, pNgayBA, pMaHSBA);
            }
        }

        /// <summary>
        /// Inserts one new row built from the arguments plus the class-level strThang and strNam
        /// values. It does not look for an existing row itself. Calling it directly when a matching
        /// row exists adds a second row, unless a database constraint rejects it, in which case the
        /// error box below is shown.
        /// </summary>
        public void AddNew_KBTongQuat(string pMaBN, string pMaKB, string pMaBA, string pToanThan, String pBenhCK, String pDaNM, String pHach, String pVu, String pTuanHoan, String pTimMach, String pHoHap, String pTieuHoa, String pTietNieu, String pSinhDuc, String pThanKinh, String pXuongCo, string pNoiTiet, string pMat, string pTMH, string pRHM, string pDaLieu, string pCanLS, string pMoTaTT, string pKyhieuTT, double pTiLeDB, string pThanTruoc, string pThanSau, string pChanPhai, string pChanTrai, string pDuiPhai, string pDuiTrai, string pMBTPhai, string pMBTTrai, string pLBTPhai, string pLBTTrai, string pTTSucKhoe, string pPhanLoai, string pYeuDiem, string pTomTat, string pMaICD, string pKqcDoan, string pMaICDP, string pKqcDoanP, string pPhanBiet, string pTienLuong, string pHuongDT, double pMach, double pNhietDo, string pHuyetAp, double pNhipTho, double pChieuCao, double pCanNang, string pMaNV,DateTime pNgayBA,string pMaHSBA)
        {
            string strTableName = oTableName.tbl_c_kbtongquat;
            try
            {
                // The column list and placeholder list must keep the same order and length,
                // because the insert pairs the n-th column with the n-th placeholder; for example,
                // the 25th column tiledb receives :tiledb. Only the table name is concatenated
                // into the text, and every value travels as a parameter.
                string strSQL = "insert into " + strTableName + "(mabn, makb, maba, toanthan, benhck, danm, hach, vu, tuanhoan, timmach, hohap, tieuhoa, tietnieu, sinhduc, thankinh, xuongco, noitiet, mat, tmh, rhm, dalieu, canls, motatt, kyhieutt, tiledb, thantruoc, thansau, chanphai, chantrai, duiphai, duitrai, mbtphai, mbttrai, lbtphai, lbttrai, ttsuckhoe, phanloai, yeudiem, tomtat, maicd, kqcdoan, maicdp, kqcdoanp, phanbiet, tienluong, huongdt, mach, nhietdo, huyetap, nhiptho, chieucao, cannang, manv, ngayba, mahsba, thangkt, namkt)" +
                    "  values (:mabn, :makb, :maba, :toanthan, :benhck, :danm, :hach, :vu, :tuanhoan, :timmach, :hohap, :tieuhoa, :tietnieu, :sinhduc, :thankinh, :xuongco, :noitiet, :mat, :tmh, :rhm, :dalieu, :canls, :motatt, :kyhieutt, :tiledb, :thantruoc, :thansau, :chanphai, :chantrai, :duiphai, :duitrai, :mbtphai, :mbttrai, :lbtphai, :lbttrai, :ttsuckhoe, :phanloai, :yeudiem, :tomtat, :maicd, :kqcdoan, :maicdp, :kqcdoanp, :phanbiet, :tienluong, :huongdt, :mach, :nhietdo, :huyetap, :nhiptho, :chieucao, :cannang, :manv, :ngayba, :mahsba, :thangkt, :namkt)";
                // bsConn is used as it is: this method neither opens nor closes it, so the command
                // runs in whatever state that connection is in when called.
                NpgsqlCommand comm = new NpgsqlCommand(strSQL, bsConn);
                // Each placeholder gets an explicitly typed parameter, so Npgsql sends the value
                // as that PostgreSQL type instead of inferring one from the .NET value. The names
                // here have to match the placeholders in strSQL exactly.
                comm.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                comm.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                comm.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                comm.Parameters.Add(":toanthan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pToanThan;
                comm.Parameters.Add(":benhck", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBenhCK;
                comm.Parameters.Add(":danm", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDaNM;
                comm.Parameters.Add(":hach", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHach;
                comm.Parameters.Add(":vu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pVu;
                comm.Parameters.Add(":tuanhoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTuanHoan;
                comm.Parameters.Add(":timmach", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTimMach;
                comm.Parameters.Add(":hohap", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHoHap;
                comm.Parameters.Add(":tieuhoa", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTieuHoa;
                comm.Parameters.Add(":tietnieu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTietNieu;
                comm.Parameters.Add(":sinhduc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSinhDuc;
                comm.Parameters.Add(":thankinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThanKinh;
                comm.Parameters.Add(":xuongco", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pXuongCo;
                comm.Parameters.Add(":noitiet", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNoiTiet;
                comm.Parameters.Add(":mat", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMat;
                comm.Parameters.Add(":tmh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTMH;
                comm.Parameters.Add(":rhm", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pRHM;
                comm.Parameters.Add(":dalieu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDaLieu;
                comm.Parameters.Add(":canls", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCanLS;
                comm.Parameters.Add(":motatt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMoTaTT;
                comm.Parameters.Add(":kyhieutt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKyhieuTT;
                // tiledb is sent as Double, as are mach, nhietdo, nhiptho, chieucao and cannang
                // further down; every other field is sent as Varchar. The C# parameter types of
                // the method mirror this split, so a column type change must be made in both
                // places.
                comm.Parameters.Add(":tiledb", NpgsqlTypes.NpgsqlDbType.Double).Value = pTiLeDB;
                comm.Parameters.Add(":thantruoc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThanTruoc;
                comm.Parameters.Add(":thansau", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThanSau;
                comm.Parameters.Add(":chanphai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pChanPhai;
                comm.Parameters.Add(":chantrai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pChanTrai;
                comm.Parameters.Add(":duiphai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDuiPhai;
                comm.Parameters.Add(":duitrai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDuiTrai;
                comm.Parameters.Add(":mbtphai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMBTPhai;
                comm.Parameters.Add(":mbttrai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMBTTrai;
                comm.Parameters.Add(":lbtphai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLBTPhai;
                comm.Parameters.Add(":lbttrai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLBTTrai;
                comm.Parameters.Add(":ttsuckhoe", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTTSucKhoe;
                comm.Parameters.Add(":phanloai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pPhanLoai;
                comm.Parameters.Add(":yeudiem", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pYeuDiem;
                comm.Parameters.Add(":tomtat", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTomTat;
                comm.Parameters.Add(":maicd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICD;
                comm.Parameters.Add(":kqcdoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKqcDoan;
                comm.Parameters.Add(":maicdp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICDP;
                comm.Parameters.Add(":kqcdoanp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKqcDoanP;
                comm.Parameters.Add(":phanbiet", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pPhanBiet;
                comm.Parameters.Add(":tienluong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTienLuong;
                comm.Parameters.Add(":huongdt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHuongDT;
                comm.Parameters.Add(":mach", NpgsqlTypes.NpgsqlDbType.Double).Value = pMach;
                comm.Parameters.Add(":nhietdo", NpgsqlTypes.NpgsqlDbType.Double).Value = pNhietDo;
                // huyetap is a string, unlike its Double neighbours, so whatever text the caller
                // passes is stored as it is, with no numeric parsing.
                comm.Parameters.Add(":huyetap", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHuyetAp;
                comm.Parameters.Add(":nhiptho", NpgsqlTypes.NpgsqlDbType.Double).Value = pNhipTho;
                comm.Parameters.Add(":chieucao", NpgsqlTypes.NpgsqlDbType.Double).Value = pChieuCao;
                comm.Parameters.Add(":cannang", NpgsqlTypes.NpgsqlDbType.Double).Value = pCanNang;
                comm.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                // ngayba is bound as Date rather than a timestamp type, so the stored value is a
                // calendar day. Callers should not rely on any time part of pNgayBA surviving.
                comm.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                comm.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;
                // thangkt and namkt are not method arguments; they come from the strThang and
                // strNam members. Their values depend on what those members hold at the moment of
                // the call, and the update path never changes them afterwards.
                comm.Parameters.Add(":thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang;
                comm.Parameters.Add(":namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strNam;
                // The affected-row count returned here is discarded. Success is signalled only by
                // the absence of the error box.
                comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Any exception from the try block is caught here and shown to the user with the
                // exception attached. It is not rethrown, so execution continues in the caller as
                // if the save had worked.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }

        /// <summary>
        /// Rewrites every data column of the rows whose mabn, maba and makb equal the arguments.
        /// Those three key columns are not in the SET list, but mahsba is, so this call can move a
        /// row to a different mahsba value. If no row matches, the statement changes nothing and
        /// reports no error; if several match, all of them receive the same values.
        /// </summary>
        public void UpdateExist_KBTongQuat(string pMaBN, string pMaKB, string pMaBA, string pToanThan, String pBenhCK, String pDaNM, String pHach, String pVu, String pTuanHoan, String pTimMach, String pHoHap, String pTieuHoa, String pTietNieu, String pSinhDuc, String pThanKinh, String pXuongCo, string pNoiTiet, string pMat, string pTMH, string pRHM, string pDaLieu, string pCanLS, string pMoTaTT, string pKyhieuTT, double pTiLeDB, string pThanTruoc, string pThanSau, string pChanPhai, string pChanTrai, string pDuiPhai, string pDuiTrai, string pMBTPhai, string pMBTTrai, string pLBTPhai, string pLBTTrai, string pTTSucKhoe, string pPhanLoai, string pYeuDiem, string pTomTat, string pMaICD, string pKqcDoan, string pMaICDP, string pKqcDoanP, string pPhanBiet, string pTienLuong, string pHuongDT, double pMach, double pNhietDo, string pHuyetAp, double pNhipTho, double pChieuCao, double pCanNang, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            string strTableName = oTableName.tbl_c_kbtongquat;
            try
            {
                // Each SET entry pairs a column with the placeholder of the same name. The last
                // entry before the where clause, ngayba here, must have no trailing comma, or the
                // statement will not parse.
                string strSQL = "update " + strTableName + " set " +
                " toanthan = :toanthan, " +
                " benhck = :benhck, " +
                " danm = :danm, " +
                " hach = :hach, " +
                " vu = :vu, " +
                " tuanhoan = :tuanhoan, " +
                " timmach = :timmach, " +
                " hohap = :hohap, " +
                " tieuhoa = :tieuhoa, " +
                " tietnieu = :tietnieu, " +
                " sinhduc = :sinhduc, " +
                " thankinh = :thankinh, " +
                " xuongco = :xuongco, " +
                " noitiet = :noitiet, " +
                " mat = :mat, " +
                " tmh = :tmh, " +
                " rhm = :rhm, " +
                " dalieu = :dalieu, " +
                " canls = :canls, " +
                " motatt = :motatt, " +
                " kyhieutt = :kyhieutt, " +
                " tiledb = :tiledb, " +
                " thantruoc = :thantruoc, " +
                " thansau = :thansau, " +
                " chanphai = :chanphai, " +
                " chantrai = :chantrai, " +
                " duiphai = :duiphai, " +
                " duitrai = :duitrai, " +
                " mbtphai = :mbtphai, " +
                " mbttrai = :mbttrai, " +
                " lbtphai = :lbtphai, " +
                " lbttrai = :lbttrai, " +
                " ttsuckhoe = :ttsuckhoe, " +
                " phanloai = :phanloai, " +
                " yeudiem = :yeudiem, " +
                " tomtat = :tomtat, " +
                " maicd = :maicd, " +
                " kqcdoan = :kqcdoan, " +
                " maicdp = :maicdp, " +
                " kqcdoanp = :kqcdoanp, " +
                " phanbiet = :phanbiet, " +
                " tienluong = :tienluong, " +
                " huongdt = :huongdt, " +
                " mach = :mach, " +
                " nhietdo = :nhietdo, " +
                " huyetap = :huyetap, " +
                " nhiptho = :nhiptho, " +
                " chieucao = :chieucao, " +
                " cannang = :cannang, " +
                " manv = :manv, " +
                " mahsba =:mahsba, " +
                " ngayba = :ngayba " +
                " where " +
                " mabn = :mabn AND maba = :maba and " +
                " makb = :makb";
                // As in the insert, bsConn is neither opened nor closed here.
                NpgsqlCommand comm = new NpgsqlCommand(strSQL, bsConn);
                // The three key values bound first are used only by the where clause, never
                // written.
                comm.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                comm.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                comm.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                comm.Parameters.Add(":toanthan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pToanThan;
                comm.Parameters.Add(":benhck", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBenhCK;
                comm.Parameters.Add(":danm", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDaNM;
                comm.Parameters.Add(":hach", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHach;
                comm.Parameters.Add(":vu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pVu;
                comm.Parameters.Add(":tuanhoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTuanHoan;
                comm.Parameters.Add(":timmach", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTimMach;
                comm.Parameters.Add(":hohap", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHoHap;
                comm.Parameters.Add(":tieuhoa", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTieuHoa;
                comm.Parameters.Add(":tietnieu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTietNieu;
                comm.Parameters.Add(":sinhduc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pSinhDuc;
                comm.Parameters.Add(":thankinh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThanKinh;
                comm.Parameters.Add(":xuongco", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pXuongCo;
                comm.Parameters.Add(":noitiet", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNoiTiet;
                // Values are bound to placeholders by name, not by position. That is why tmh and
                // rhm can be added before mat here even though strSQL lists mat first.
                comm.Parameters.Add(":tmh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTMH;
                comm.Parameters.Add(":rhm", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pRHM;
                comm.Parameters.Add(":mat", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMat;
                comm.Parameters.Add(":dalieu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDaLieu;
                comm.Parameters.Add(":canls", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCanLS;
                comm.Parameters.Add(":motatt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMoTaTT;
                comm.Parameters.Add(":kyhieutt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKyhieuTT;
                comm.Parameters.Add(":tiledb", NpgsqlTypes.NpgsqlDbType.Double).Value = pTiLeDB;
                comm.Parameters.Add(":thantruoc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThanTruoc;
                comm.Parameters.Add(":thansau", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThanSau;
                comm.Parameters.Add(":chanphai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pChanPhai;
                comm.Parameters.Add(":chantrai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pChanTrai;
                comm.Parameters.Add(":duiphai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDuiPhai;
                comm.Parameters.Add(":duitrai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDuiTrai;
                comm.Parameters.Add(":mbtphai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMBTPhai;
                comm.Parameters.Add(":mbttrai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMBTTrai;
                comm.Parameters.Add(":lbtphai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLBTPhai;
                comm.Parameters.Add(":lbttrai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLBTTrai;
                comm.Parameters.Add(":ttsuckhoe", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTTSucKhoe;
                comm.Parameters.Add(":phanloai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pPhanLoai;
                comm.Parameters.Add(":yeudiem", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pYeuDiem;
                comm.Parameters.Add(":tomtat", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTomTat;
                comm.Parameters.Add(":maicd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICD;
                comm.Parameters.Add(":kqcdoan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKqcDoan;
                comm.Parameters.Add(":maicdp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICDP;
                comm.Parameters.Add(":kqcdoanp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKqcDoanP;
                comm.Parameters.Add(":phanbiet", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pPhanBiet;
                comm.Parameters.Add(":tienluong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTienLuong;
                comm.Parameters.Add(":huongdt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHuongDT;
                comm.Parameters.Add(":mach", NpgsqlTypes.NpgsqlDbType.Double).Value = pMach;
                comm.Parameters.Add(":nhietdo", NpgsqlTypes.NpgsqlDbType.Double).Value = pNhietDo;
                comm.Parameters.Add(":huyetap", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHuyetAp;
                comm.Parameters.Add(":nhiptho", NpgsqlTypes.NpgsqlDbType.Double).Value = pNhipTho;
                comm.Parameters.Add(":chieucao", NpgsqlTypes.NpgsqlDbType.Double).Value = pChieuCao;
                comm.Parameters.Add(":cannang", NpgsqlTypes.NpgsqlDbType.Double).Value = pCanNang;
                comm.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                // Unlike the insert, no thangkt or namkt parameters are added, matching their
                // absence from the SET list above.
                comm.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                comm.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;
                comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Reporting works as on the insert path: the exception is shown and swallowed, and
                // the caller continues. A failed UPDATE statement leaves the earlier row values
                // unchanged.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
        }
    }
}
