/*
 * Writes obstetric examination records and newborn examination records to PostgreSQL tables whose
 * names come from oTableName, using the adapter's shared connection bsConn. Each write builds one
 * parameterized INSERT or UPDATE, binds every column by name with an explicit Npgsql type, and
 * runs it with ExecuteNonQuery. Inserts also stamp the row with strThang and strNam, which are
 * values held on the instance and read at call time; updates leave those two columns as they were.
 * Insert_KBTreSoSinh chooses between insert and update for a newborn record through CheckExist,
 * while for the obstetric record the caller chooses between the separate insert and update
 * methods. Database failures are caught and shown in an error message box, so callers get neither
 * an exception nor a success flag.
 */
using System;
using Npgsql;
namespace DataAccess.Adapter
{
    public partial class _KhamBenhAdapter : PgFunctions
    {
        /// <summary>
        /// Hàm thêm mới AddNew_KBSan
        /// </summary>
        public void AddNew_KBSan(string pMaBN, string pMaKB, string pMaBA, int pPTCu, string pHinhDangTC, string pTuThe, int pChieuCaoTC, int pVongBung, string pConCoTC, int pTimThai, string pVu, int pBiShop, string pAmHo, string pAmDao, double pCoTC, string pPhanPhu, int pOiVo, DateTime pNgayVO, string pMauSac, string pLuongOi, string pNgoi, string pTheNgoi, string pKieuThe, int pDoLot, string pTangSM, int pTinhTrangOi, double pDKNHV, double pMach, double pNhietDo, string pHuyetAp, double pNhipTho, double pChieuCao, double pCanNang, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
              // The table name comes from oTableName and is concatenated into the SQL text, while
              // every row value goes through a parameter.
              string strTable =oTableName.tbl_c_kbsan;
			try
            {
               string sql = "insert into " + strTable;
               	// The column list and the VALUES list on the next line must match in order and
               	// count (38 each). Adding a column means adding it to both lists and binding a
               	// matching parameter below; an unbound placeholder makes the command fail.
               	sql+="(mabn, makb, maba, ptcu, hinhdangtc, tuthe, chieucaotc, vongbung, concotc, timthai, vu, bishop, amho, amdao, cotc, phanphu, oivo, ngayvo, mausac, luongoi, ngoi, thengoi, kieuthe, dolot, tangsm, tinhtrangoi, dknhv, mach, nhietdo, huyetap, nhiptho, chieucao, cannang, manv, ngayba, mahsba, thangkt, namkt) ";
                sql += " values (:mabn, :makb, :maba, :ptcu, :hinhdangtc, :tuthe, :chieucaotc, :vongbung, :concotc, :timthai, :vu, :bishop, :amho, :amdao, :cotc, :phanphu, :oivo, :ngayvo, :mausac, :luongoi, :ngoi, :thengoi, :kieuthe, :dolot, :tangsm, :tinhtrangoi, :dknhv, :mach, :nhietdo, :huyetap, :nhiptho, :chieucao, :cannang, :manv, :ngayba, :mahsba, :thangkt, :namkt)";
                // The command runs on bsConn as it is. Nothing here opens the connection or starts
                // a transaction, so the connection must already be open when this method is
                // called.
                Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand(sql, this.bsConn);

                // Parameters are matched to the :name placeholders by name, so the order of these
                // Add calls does not have to follow the column list.
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                // Integer arguments such as this one are bound as numeric, not integer, so the
                // column receives a numeric value converted from the int.
                cmd.Parameters.Add(":ptcu", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pPTCu;
                cmd.Parameters.Add(":hinhdangtc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHinhDangTC;
                cmd.Parameters.Add(":tuthe", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTuThe;
                cmd.Parameters.Add(":chieucaotc", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pChieuCaoTC;
                cmd.Parameters.Add(":vongbung", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pVongBung;
                cmd.Parameters.Add(":concotc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pConCoTC;
                cmd.Parameters.Add(":timthai", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTimThai;
                cmd.Parameters.Add(":vu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pVu;
                cmd.Parameters.Add(":bishop", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pBiShop;
                cmd.Parameters.Add(":amho", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pAmHo;
                cmd.Parameters.Add(":amdao", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pAmDao;
                // Fractional measurements (cotc, dknhv and the vital signs further down) are bound
                // as double precision.
                cmd.Parameters.Add(":cotc", NpgsqlTypes.NpgsqlDbType.Double).Value = pCoTC;
                cmd.Parameters.Add(":phanphu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pPhanPhu;
                cmd.Parameters.Add(":oivo", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pOiVo;
                // ngayvo is bound as a timestamp and keeps its time of day. A DateTime can't be
                // null, so some value is always written to this column.
                cmd.Parameters.Add(":ngayvo", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgayVO;
                cmd.Parameters.Add(":mausac", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMauSac;
                cmd.Parameters.Add(":luongoi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLuongOi;
                cmd.Parameters.Add(":ngoi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNgoi;
                cmd.Parameters.Add(":thengoi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTheNgoi;
                cmd.Parameters.Add(":kieuthe", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKieuThe;
                cmd.Parameters.Add(":dolot", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pDoLot;
                cmd.Parameters.Add(":tangsm", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTangSM;
                cmd.Parameters.Add(":tinhtrangoi", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTinhTrangOi;
                cmd.Parameters.Add(":dknhv", NpgsqlTypes.NpgsqlDbType.Double).Value = pDKNHV;
                cmd.Parameters.Add(":mach", NpgsqlTypes.NpgsqlDbType.Double).Value = pMach;
                cmd.Parameters.Add(":nhietdo", NpgsqlTypes.NpgsqlDbType.Double).Value = pNhietDo;
                cmd.Parameters.Add(":huyetap", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHuyetAp;
                cmd.Parameters.Add(":nhiptho", NpgsqlTypes.NpgsqlDbType.Double).Value = pNhipTho;
                cmd.Parameters.Add(":chieucao", NpgsqlTypes.NpgsqlDbType.Double).Value = pChieuCao;
                cmd.Parameters.Add(":cannang", NpgsqlTypes.NpgsqlDbType.Double).Value = pCanNang;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                // ngayba is bound as a date, so only the date part of pNgayBA is sent.
                cmd.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;
				// The month and year stamps are not arguments. They are read from strThang and
				// strNam on the instance when the call is made, so whatever those fields hold at
				// that moment is written.
				cmd.Parameters.Add(":thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang;
                cmd.Parameters.Add(":namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strNam;
                
                // The affected row count is ignored. One successful call adds one row, and a
                // second call with the same keys attempts to add another row.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Any exception, whether from a closed connection or a constraint violation, ends
                // here. The error is shown to the user and the method returns normally, so the
                // caller cannot tell that nothing was saved.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
		}
	
	
        /// <summary>
        /// Hàm cập nhật UpdateExist_KBSan
        /// </summary>
        public void UpdateExist_KBSan(string pMaBN, string pMaKB, string pMaBA, int pPTCu, string pHinhDangTC, string pTuThe, int pChieuCaoTC, int pVongBung, string pConCoTC, int pTimThai, string pVu, int pBiShop, string pAmHo, string pAmDao, double pCoTC, string pPhanPhu, int pOiVo, DateTime pNgayVO, string pMauSac, string pLuongOi, string pNgoi, string pTheNgoi, string pKieuThe, int pDoLot, string pTangSM, int pTinhTrangOi, double pDKNHV, double pMach, double pNhietDo, string pHuyetAp, double pNhipTho, double pChieuCao, double pCanNang, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
			 // Updates the same table that AddNew_KBSan writes to. Every examination column of the
			 // matched row is overwritten from the arguments, so the caller must pass all current
			 // values and not just the changed ones.
			 string strTable =oTableName.tbl_c_kbsan;
            try
            {
                // The SET list holds 33 columns: every insert column except the three key columns
                // used in the WHERE clause and thangkt/namkt. The month and year stamped at insert
                // therefore stay unchanged.
                string sql = "update " + strTable +" set ";
                sql+="  ptcu = :ptcu, "; 
				sql+="  hinhdangtc = :hinhdangtc, "; 
				sql+="  tuthe = :tuthe, "; 
				sql+="  chieucaotc = :chieucaotc, "; 
				sql+="  vongbung = :vongbung, "; 
				sql+="  concotc = :concotc, "; 
				sql+="  timthai = :timthai, "; 
				sql+="  vu = :vu, "; 
				sql+="  bishop = :bishop, "; 
				sql+="  amho = :amho, "; 
				sql+="  amdao = :amdao, "; 
				sql+="  cotc = :cotc, "; 
				sql+="  phanphu = :phanphu, "; 
				sql+="  oivo = :oivo, "; 
				sql+="  ngayvo = :ngayvo, "; 
				sql+="  mausac = :mausac, "; 
				sql+="  luongoi = :luongoi, "; 
				sql+="  ngoi = :ngoi, "; 
				sql+="  thengoi = :thengoi, "; 
				sql+="  kieuthe = :kieuthe, "; 
				sql+="  dolot = :dolot, "; 
				sql+="  tangsm = :tangsm, "; 
				sql+="  tinhtrangoi = :tinhtrangoi, "; 
				sql+="  dknhv = :dknhv, "; 
				sql+="  mach = :mach, "; 
				sql+="  huyetap = :huyetap, "; 
				sql+="  nhietdo = :nhietdo, "; 
				sql+="  nhiptho = :nhiptho, "; 
				sql+="  chieucao = :chieucao, "; 
				sql+="  cannang = :cannang, "; 
				sql+="  manv = :manv, "; 
				sql+="  ngayba = :ngayba,  "; 
				// The last SET item has no trailing comma, and the WHERE text begins with a space.
				// Keep both when adding or moving items, or the SQL will no longer parse.
				sql+="  mahsba =:mahsba"; 

                // Rows are matched on mabn, maba and makb together, while mahsba is in the SET
                // list and can be changed by this call. If no row matches, zero rows are affected
                // and the method returns without any message; if several rows match, all of them
                // receive the same values.
                sql += " where mabn = :mabn ";
                sql += " AND maba = :maba ";
                sql += " and  makb = :makb ";

                Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand(sql, this.bsConn);
                // These bindings mirror those in AddNew_KBSan, minus thangkt and namkt, which this
                // SQL does not reference.
                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":ptcu", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pPTCu;
                cmd.Parameters.Add(":hinhdangtc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHinhDangTC;
                cmd.Parameters.Add(":tuthe", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTuThe;
                cmd.Parameters.Add(":chieucaotc", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pChieuCaoTC;
                cmd.Parameters.Add(":vongbung", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pVongBung;
                cmd.Parameters.Add(":concotc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pConCoTC;
                cmd.Parameters.Add(":timthai", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTimThai;
                cmd.Parameters.Add(":vu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pVu;
                cmd.Parameters.Add(":bishop", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pBiShop;
                cmd.Parameters.Add(":amho", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pAmHo;
                cmd.Parameters.Add(":amdao", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pAmDao;
                cmd.Parameters.Add(":cotc", NpgsqlTypes.NpgsqlDbType.Double).Value = pCoTC;
                cmd.Parameters.Add(":phanphu", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pPhanPhu;
                cmd.Parameters.Add(":oivo", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pOiVo;
                cmd.Parameters.Add(":ngayvo", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgayVO;
                cmd.Parameters.Add(":mausac", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMauSac;
                cmd.Parameters.Add(":luongoi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pLuongOi;
                cmd.Parameters.Add(":ngoi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNgoi;
                cmd.Parameters.Add(":thengoi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTheNgoi;
                cmd.Parameters.Add(":kieuthe", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKieuThe;
                cmd.Parameters.Add(":dolot", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pDoLot;
                cmd.Parameters.Add(":tangsm", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTangSM;
                cmd.Parameters.Add(":tinhtrangoi", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pTinhTrangOi;
                cmd.Parameters.Add(":dknhv", NpgsqlTypes.NpgsqlDbType.Double).Value = pDKNHV;
                cmd.Parameters.Add(":mach", NpgsqlTypes.NpgsqlDbType.Double).Value = pMach;
                cmd.Parameters.Add(":nhietdo", NpgsqlTypes.NpgsqlDbType.Double).Value = pNhietDo;
                cmd.Parameters.Add(":huyetap", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHuyetAp;
                cmd.Parameters.Add(":nhiptho", NpgsqlTypes.NpgsqlDbType.Double).Value = pNhipTho;
                cmd.Parameters.Add(":chieucao", NpgsqlTypes.NpgsqlDbType.Double).Value = pChieuCao;
                cmd.Parameters.Add(":cannang", NpgsqlTypes.NpgsqlDbType.Double).Value = pCanNang;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // As in the insert, a failure is shown in a message box and swallowed, and the
                // method returns normally.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
		}
	
             /// <summary>
        /// Thêm mới hoặc cập nhật Insert_KBTreSoSinh
        /// </summary>
        public void Insert_KBTreSoSinh(string pMaBN, string pMaKB, string pMaBA, string pHoTenNV, string pChucVuNV, int pDiTat, int pCoHM, string pDiTatCT, string pMaICDVK, string pKqcDoanVK, string pToanThan, int pMauDa, int pCanNang, int pChieuDai, int pVongDau, int pNhietDo, int pNhipTho, string pNghePhoi, int pSilveMan, int pNhipTim, string pBung, string pCQSDNgoai, string pXuongKhop, string pTKPhanXa, string pTKTruongLC, string pCanLS, string pTomTatBA, string pCDTheoDoi,string pManv,DateTime pNgayBA,string pMaHSBA)
        {
             // Writes the newborn examination record, inserting it when CheckExist reports that no
             // matching record exists and updating it otherwise. Every argument is forwarded
             // unchanged to whichever method is chosen.
             string strTable =oTableName.tbl_c_kbtresosinh;
            // CheckExist receives this table with pMaBN, pMaBA and pMaHSBA; pMaKB is not passed to
            // it. Only a false result leads to the insert, and any other result leads to the
            // update. The check and the write are separate statements with no transaction around
            // them.
            if (CheckExist(strTable, pMaBN, pMaBA, pMaHSBA) == false)
                AddNew_KBTreSoSinh(pMaBN, pMaKB, pMaBA, pHoTenNV, pChucVuNV, pDiTat, pCoHM, pDiTatCT, pMaICDVK, pKqcDoanVK, pToanThan, pMauDa, pCanNang, pChieuDai, pVongDau, pNhietDo, pNhipTho, pNghePhoi, pSilveMan, pNhipTim, pBung, pCQSDNgoai, pXuongKhop, pTKPhanXa, pTKTruongLC, pCanLS, pTomTatBA, pCDTheoDoi, pManv, pNgayBA, pMaHSBA);
            else
                UpdateExist_KBTreSoSinh(pMaBN, pMaKB, pMaBA, pHoTenNV, pChucVuNV, pDiTat, pCoHM, pDiTatCT, pMaICDVK, pKqcDoanVK, pToanThan, pMauDa, pCanNang, pChieuDai, pVongDau, pNhietDo, pNhipTho, pNghePhoi, pSilveMan, pNhipTim, pBung, pCQSDNgoai, pXuongKhop, pTKPhanXa, pTKTruongLC, pCanLS, pTomTatBA, pCDTheoDoi, pManv, pNgayBA, pMaHSBA);
        }
        /// <summary>
        /// Hàm thêm mới AddNew_KBTreSoSinh
        /// </summary>
        public void AddNew_KBTreSoSinh(string pMaBN, string pMaKB, string pMaBA, string pHoTenNV, string pChucVuNV, int pDiTat, int pCoHM, string pDiTatCT, string pMaICDVK, string pKqcDoanVK, string pToanThan, int pMauDa, int pCanNang, int pChieuDai, int pVongDau, int pNhietDo, int pNhipTho, string pNghePhoi, int pSilveMan, int pNhipTim, string pBung, string pCQSDNgoai, string pXuongKhop, string pTKPhanXa, string pTKTruongLC, string pCanLS, string pTomTatBA, string pCDTheoDoi, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
             // Follows the same pattern as AddNew_KBSan: a single INSERT with every column bound
             // by name, plus the thangkt/namkt stamp taken from the instance.
             string strTable =oTableName.tbl_c_kbtresosinh;
			try
            {
               string sql = "insert into " + strTable;
               	// 33 columns here and 33 placeholders on the next line, in the same order. Keep
               	// both lists and the bindings below aligned when editing.
               	sql+="(mabn, makb,maba, hotennv, chucvunv, ditat, cohm, ditatct, maicdvk, kqcdoanvk, toanthan, mauda, cannang, chieudai, vongdau, nhietdo, nhiptho, nghephoi, silveman, nhiptim,bung, cqsdngoai, xuongkhop, tkphanxa, tktruonglc, canls, tomtatba, cdtheodoi, manv, ngayba, mahsba, thangkt, namkt) ";
       	sql+= " values (:mabn, :makb,:maba, :hotennv, :chucvunv, :ditat, :cohm, :ditatct, :maicdvk, :kqcdoanvk, :toanthan, :mauda, :cannang, :chieudai, :vongdau, :nhietdo, :nhiptho, :nghephoi, :silveman, :nhiptim, :bung, :cqsdngoai, :xuongkhop, :tkphanxa, :tktruonglc, :canls, :tomtatba, :cdtheodoi, :manv, :ngayba, :mahsba, :thangkt, :namkt)";
                Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand(sql, this.bsConn);

                cmd.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":hotennv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pHoTenNV;
                cmd.Parameters.Add(":chucvunv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pChucVuNV;
                // Unlike the obstetric insert, integer arguments in this method are bound as
                // integer, not numeric.
                cmd.Parameters.Add(":ditat", NpgsqlTypes.NpgsqlDbType.Integer).Value = pDiTat;
                cmd.Parameters.Add(":cohm", NpgsqlTypes.NpgsqlDbType.Integer).Value = pCoHM;
                cmd.Parameters.Add(":ditatct", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pDiTatCT;
                cmd.Parameters.Add(":maicdvk", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICDVK;
                cmd.Parameters.Add(":kqcdoanvk", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pKqcDoanVK;
                cmd.Parameters.Add(":toanthan", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pToanThan;
                cmd.Parameters.Add(":mauda", NpgsqlTypes.NpgsqlDbType.Integer).Value = pMauDa;
                // cannang, chieudai, vongdau, nhietdo and the other int measurements can only
                // carry whole numbers. A reading with a fraction must already have been turned
                // into an int before this method is called.
                cmd.Parameters.Add(":cannang", NpgsqlTypes.NpgsqlDbType.Integer).Value = pCanNang;
                cmd.Parameters.Add(":chieudai", NpgsqlTypes.NpgsqlDbType.Integer).Value = pChieuDai;
                cmd.Parameters.Add(":vongdau", NpgsqlTypes.NpgsqlDbType.Integer).Value = pVongDau;
                cmd.Parameters.Add(":nhietdo", NpgsqlTypes.NpgsqlDbType.Integer).Value = pNhietDo;
                cmd.Parameters.Add(":nhiptho", NpgsqlTypes.NpgsqlDbType.Integer).Value = pNhipTho;
                cmd.Parameters.Add(":nghephoi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNghePhoi;
                cmd.Parameters.Add(":silveman", NpgsqlTypes.NpgsqlDbType.Integer).Value = pSilveMan;
                cmd.Parameters.Add(":nhiptim", NpgsqlTypes.NpgsqlDbType.Integer).Value = pNhipTim;
                cmd.Parameters.Add(":bung", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pBung;
                cmd.Parameters.Add(":cqsdngoai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCQSDNgoai;
                cmd.Parameters.Add(":xuongkhop", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pXuongKhop;
                cmd.Parameters.Add(":tkphanxa", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTKPhanXa;
                cmd.Parameters.Add(":tktruonglc", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTKTruongLC;
                cmd.Parameters.Add(":canls", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCanLS;
                cmd.Parameters.Add(":tomtatba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pTomTatBA;
                cmd.Parameters.Add(":cdtheodoi", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCDTheoDoi;
                cmd.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                // As in the obstetric insert, ngayba is bound as a date, so its time of day is not
                // sent.
                cmd.Parameters.Add(":ngayba", NpgsqlTypes.NpgsqlDbType.Date).Value = pNgayBA;
                cmd.Parameters.Add(":mahsba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaHSBA;
				// The month and year stamps come from the instance fields strThang and strNam, not
				// from the arguments.
				cmd.Parameters.Add(":thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strThang;
                cmd.Parameters.Add(":namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = strNam;
                
                // The affected row count is ignored. Through Insert_KBTreSoSinh, this method is
                // reached only after CheckExist has returned false.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The failure is shown and swallowed here, so Insert_KBTreSoSinh also returns
                // normally when the insert fails.
                MsgBoxAdv.Error("Lỗi cập nhật dữ liệu !", ex);
            }
		}
    }
}
