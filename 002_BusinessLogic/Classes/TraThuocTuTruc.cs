/*
 * Holds one TraThuocTuTrucAdapter, built in the constructor from its ten string arguments. Each
 * public method forwards its arguments to an adapter method and returns that method's result
 * untouched. Most adapter methods share the facade method's name, but CheckColumnsNameExits and
 * GetChungTuTuTrucChiTiet call differently named ones. Nothing here validates, converts, caches or
 * catches, so the meaning of every value and any exception come from the adapter. The constructor
 * must have run before any call, since every method dereferences the field it sets.
 */
using System;
using System.Collections;
using BusinessLogic.Classes;
using DataAccess;
using DataAccess.Adapter;
using System.Data;

namespace BusinessLogic.Classes
{
	public class TraThuocTuTruc
	{
       /// <summary>
       /// This is the only state in the class. It is assigned once in the constructor and never
       /// replaced, so every call on one instance goes through the same adapter and the values it
       /// was created with.
       /// </summary>
       private TraThuocTuTrucAdapter objTraThuocTuTrucAdapter;
        #region Add
        /// <summary>
        /// The arguments are not passed on in their declared order: the adapter receives pToaMo
        /// right after pMaCon, and pMaKhoTuTruc after pMaBS, just before pToaXV. pMaCLS,
        /// pIDChiDinh, pMaBS and pMaKhoTuTruc are all strings, so a misplaced argument here or
        /// below compiles without error and silently lands in the wrong slot.
        /// </summary>
        public void Insert(string pSTT, int pLoaiToa, string pIDDienBien
            , string pSoHD, string pSoHDX, DateTime pNgayHD, DateTime pNgayLap, DateTime pGioLap
            , string pMaBN, string pMakh, string pMaDT, string pMaThe, int pNoiTru
            , object pThanhTien
            , string pLyDo, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha, int pTraVeDieuTri, object pThanhTienBHYT
            , object pTraToa, int pToaCon, string pMaCon, string pMaKhoTuTruc, int pToaMo
            , string pMaCLS, string pIDChiDinh, string pMaBS, decimal pToaXV)
        {
            // pThanhTien, pThanhTienBHYT and pTraToa are typed object, so the compiler accepts any
            // value for them. How they are handled is left entirely to the adapter.
            objTraThuocTuTrucAdapter.Insert(pSTT, pLoaiToa, pIDDienBien
                , pSoHD, pSoHDX, pNgayHD, pNgayLap, pGioLap
                , pMaBN, pMakh, pMaDT, pMaThe, pNoiTru, pThanhTien
                , pLyDo, pDtChiTiet, pKhoCP, pKhoCPCha, pTraVeDieuTri, pThanhTienBHYT
                , pTraToa, pToaCon, pMaCon, pToaMo
                , pMaCLS, pIDChiDinh, pMaBS, pMaKhoTuTruc, pToaXV);
        }
        #endregion

        #region Contructor
        /// <summary>
        /// The arguments go to the adapter in the same order. Nothing is checked here, so null or
        /// empty strings reach the adapter as given.
        /// </summary>
        public TraThuocTuTruc(string pThang, string pNam, string pMaKhoa, string pMaPhong
            , string pTaiKhoan, string pTenMay, string pMaKhoCP, string pMaKhoCPCha
            , string pMaDVCP, string pMaKhoTuTruc)
        {
            objTraThuocTuTrucAdapter = new TraThuocTuTrucAdapter(pThang, pNam, pMaKhoa, pMaPhong
                , pTaiKhoan, pTenMay, pMaKhoCP, pMaKhoCPCha, pMaDVCP, pMaKhoTuTruc);
        }
        #endregion

        #region GenerateSoChungTu
        /// <summary>
        /// Tính số chứng từ
        /// </summary>
        /// <returns></returns>
        public object GenerateSoHD()
        {
            // The adapter's object is returned without conversion, so callers must cast it
            // themselves.
            return objTraThuocTuTrucAdapter.GenerateSoHD();
        }
        #endregion

        #region GetHangHoa
        /// <summary>
        /// Lấy các thông tin về hàng hóa
        /// </summary>
        /// <param name="pHangHoa"></param>
        /// <returns></returns>
        public Hashtable GetHangHoa(string pHangHoa, string pMaBN)
        {
            return objTraThuocTuTrucAdapter.GetHangHoa(pHangHoa);
        }
        #endregion

        #region GetHoangHoaDaXuat
        /// <summary>
        /// Lấy danh sách các hàng hóa đã được xuất ra bệnh nhân theo toa
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <returns></returns>
        public DataTable GetHoangHoaDaXuat(string pMaHH, string pMaKH, string pMaBN, string pMaDT, int pToaCon, string pMaCon, string pKyHieuTMO, string pMaTuTruc)
        {
            // All eight filters are passed through in declared order, and the DataTable comes
            // straight from the adapter.
            return objTraThuocTuTrucAdapter.GetHoangHoaDaXuat(pMaHH, pMaKH, pMaBN, pMaDT, pToaCon, pMaCon, pKyHieuTMO, pMaTuTruc);
        }

        /// <summary>
        /// Three related variants each return a double total from the adapter. This one filters by
        /// item, pMaKH, pMaDT, the pToaCon/pMaCon pair and pToaMo.
        /// </summary>
        public double GetTongXuatTruTra(string pMaHH, string pMaKH, string pMaDT, int pToaCon, string pMaCon, int pToaMo)
        {
            return objTraThuocTuTrucAdapter.GetTongXuatTruTra(pMaHH, pMaKH, pMaDT, pToaCon, pMaCon, pToaMo);
        }

        /// <summary>
        /// Adds pMaTuTruc, pMaDV and pTraTheoKhoa to the plain variant's filters. pNgayHD is an int
        /// here, not the DateTime used by Insert and Update.
        /// </summary>
        public double GetTongXuatTruTraTT(string pMaTuTruc, string pMaHH, string pMaKH, string pMaDT, int pToaCon, string pMaCon, int pToaMo, int pNgayHD, string pMaDV, string pTraTheoKhoa)
        {
            return objTraThuocTuTrucAdapter.GetTongXuatTruTraTT(pMaTuTruc, pMaHH, pMaKH, pMaDT, pToaCon, pMaCon, pToaMo, pNgayHD, pMaDV, pTraTheoKhoa);
        }
        /// <summary>
        /// Takes the same filters as GetTongXuatTruTraTT except that pHandung, second in the list,
        /// takes the place of pMaTuTruc.
        /// </summary>
        public double GetTongXuatTruTraTT_Handung(string pMaHH, string pHandung, string pMaKH, string pMaDT, int pToaCon, string pMaCon, int pToaMo, int pNgayHD, string pMaDV, string pTraTheoKhoa)
        {
            return objTraThuocTuTrucAdapter.GetTongXuatTruTraTT_Handung(pMaHH,pHandung, pMaKH, pMaDT, pToaCon, pMaCon, pToaMo, pNgayHD, pMaDV, pTraTheoKhoa);
        }
        #endregion

        #region GetTen
        /// <summary>
        /// pSQL is passed through as text with no change or check. The adapter's object result is
        /// returned uncast.
        /// </summary>
        public Object GetTen(string pSQL)
        {
            return objTraThuocTuTrucAdapter.GetTen(pSQL);
        }
        #endregion

        #region AddHangHoa
        /// <summary>
        /// Hàm ghi dữ liệu cho thủ tục AddHangHoa
        /// </summary>
        /// <param name="pSuaHang"></param>
        /// <param name="pStatus"></param>
        /// <param name="pNgayLV"></param>
        /// <param name="pSoHD"></param>
        /// <param name="pMakh"></param>
        /// <param name="pMaHangUpdate"></param>
        /// <param name="pMaHang"></param>
        /// <param name="pSoLuong"></param>
        /// <param name="pDtLoHH"></param>
        /// <param name="pDtChiTiet"></param>
        public void AddHangHoa(bool pSuaHang, string pStatus, DateTime pNgayLV, string pSoHD, string pMakh, string pMaHangUpdate, string pMaHang, double pSoLuong, DataTable pDtLoHH, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha, string pSoHDX, string pSoCTVP)
        {
            // Fourteen arguments go through in declared order. pDtLoHH and pDtChiTiet are
            // references to the caller's tables, so any change the adapter makes to their rows is
            // visible to the caller afterwards.
            objTraThuocTuTrucAdapter.AddHangHoa(pSuaHang,pStatus,pNgayLV,pSoHD,pMakh,pMaHangUpdate,pMaHang,pSoLuong,pDtLoHH,pDtChiTiet, pKhoCP, pKhoCPCha,pSoHDX,pSoCTVP);
        }
        #endregion

        #region GetChungTuDetail
        /// <summary>
        /// Lấy thông tin chi tiết cac mặt hang trong chứng từ xuất
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <returns></returns>
        public DataTable GetChungTuDetail(string pSoHD, string pMaBA, int pToaCon, string pMaCon)
        {
            return objTraThuocTuTrucAdapter.GetChungTuDetail(pSoHD, pMaBA, pToaCon, pMaCon);
        }
        #endregion

        #region GetDsChungTu
        /// <summary>
        /// Lấy thông tin các chứng từ trả thuốc tủ trực
        /// </summary>
        /// <param name="pMaBN"></param>
        /// <returns></returns>
        public DataTable GetDsChungTu(string pMaBN, string pMaBA, int pToaCon, string pMaCon)
        {
            return objTraThuocTuTrucAdapter.GetDsChungTu(pMaBN, pMaBA, pToaCon, pMaCon);
        }
        #endregion

        #region KiemTraChungTuThuocThang
        /// <summary>
        /// Hàm kiểm tra chưng từ xuất có thuộc kỳ trả không
        /// </summary>
        /// <param name="pMaKH"></param>
        /// <param name="pSoHD"></param>
        /// <returns></returns>
        public bool KiemTraChungTuThuocThang(string pMaKH, string pSoHD)
        {
            // The adapter's bool is returned as is. If the adapter throws, the exception reaches
            // the caller unhandled.
            return objTraThuocTuTrucAdapter.KiemTraChungTuThuocThang(pMaKH, pSoHD);
        }
        #endregion

        #region KiemTraXoa
        /// <summary>
        /// Hàm kiểm tra xóa một chứng từ lĩnh
        /// </summary>
        /// <param name="pKhoCP"></param>
        /// <param name="pData"></param>
        /// <returns></returns>
        public string KiemTraXoa(string pKhoCP, DataTable pData)
        {
            // The string result comes straight from the adapter with no interpretation here.
            return objTraThuocTuTrucAdapter.KiemTraXoa(pKhoCP, pData);
        }
        #endregion

        #region Delete
        /// <summary>
        /// Hàm xóa chứng từ lĩnh
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <param name="pNgayHD"></param>
        /// <param name="pNgayLap"></param>
        /// <param name="pData"></param>
        /// <param name="pKhoCP"></param>
        /// <param name="pKhoCPCha"></param>
        public void Delete(string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha)
        {
            // Delete does not call KiemTraXoa itself, so any check a caller wants must be made
            // beforehand. The detail table is handed over by reference along with both dates and
            // both pKhoCP values.
            objTraThuocTuTrucAdapter.Delete(pSoHD, pNgayHD, pNgayLap, pDtChiTiet, pKhoCP, pKhoCPCha);
        }
        #endregion

        #region Update
        /// <summary>
        /// Hàm cập nhật chứng từ trả
        /// </summary>
        /// <param name="pSTT"></param>
        /// <param name="pSoHD"></param>
        /// <param name="pNgayHD"></param>
        /// <param name="pNgayLap"></param>
        /// <param name="pMaBN"></param>
        /// <param name="pMakh"></param>
        /// <param name="pMaDT"></param>
        /// <param name="pMaThe"></param>
        /// <param name="pNoiTru"></param>
        /// <param name="pThanhTien"></param>
        /// <param name="pThanhTien"></param>
        /// <param name="pLyDo"></param>
        /// <param name="pDtChiTiet"></param>
        /// <param name="pKhoCP"></param>
        /// <param name="pKhoCPCha"></param>
        /// <param name="pTraVeDieuTri"></param>
        public void Update(int pLoaiToa, string pIDDienBien, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DateTime pGioLap, string pMaBN, string pMakh, string pMaDT, string pMaThe, int pNoiTru, object pThanhTien, string pLyDo, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha, int pTraVeDieuTri, object pThanhTienBHYT, string pSoHDX, object pTraToa, int pToaCon, string pMaCon
            , string pMaCLS, string pIDChiDinh, string pMaBS)
        {
            // Unlike Insert, Update takes no pSTT, pMaKhoTuTruc, pToaMo or pToaXV, and it passes
            // its own arguments in exactly their declared order. pSoHDX comes after pThanhTienBHYT
            // here, not beside pSoHD as in Insert.
            objTraThuocTuTrucAdapter.Update(pLoaiToa, pIDDienBien, pSoHD, pNgayHD, pNgayLap, pGioLap, pMaBN, pMakh, pMaDT, pMaThe, pNoiTru, pThanhTien, pLyDo, pDtChiTiet, pKhoCP, pKhoCPCha, pTraVeDieuTri, pThanhTienBHYT, pSoHDX, pTraToa, pToaCon, pMaCon
                , pMaCLS, pIDChiDinh, pMaBS);
        }
        #endregion

        #region GetDoiTuongCT
        public Hashtable GetDoiTuongCT(string pMaDT, string pDieuKien)
        {
            // pDieuKien is handed to the adapter unchanged together with pMaDT, and the Hashtable
            // is returned as built there.
            return objTraThuocTuTrucAdapter.GetDoiTuongCT(pMaDT, pDieuKien);
        }
        #endregion

        #region GetTuTrucCT
        public Hashtable GetTuTrucCT(string pTuTruc, string pDieuKien)
        {
            return objTraThuocTuTrucAdapter.GetTuTrucCT(pTuTruc, pDieuKien);
        }
        #endregion

        #region GetChungTuXuatTuTruc
        public Hashtable GetChungTuXuatTuTruc(string pMaBA, string pMaBN, string pSoCT, int pToaCon, string pMaCon, int pTuTruc, string pToaMo, string pMaDT, string pMaDV, string pTraTheoKhoa, string pMaTuTruc)
        {
            // pTuTruc is an int while pMaTuTruc carries a string code. pToaMo arrives as a string
            // here, unlike the int pToaMo taken by the GetTongXuatTruTra methods.
            return objTraThuocTuTrucAdapter.GetChungTuXuatTuTruc(pMaBA, pMaBN, pSoCT, pToaCon, pMaCon, pTuTruc, pToaMo, pMaDT, pMaDV, pTraTheoKhoa, pMaTuTruc);
        }
        #endregion 
        
        #region getCheckCTTra
        public Hashtable getCheckCTTra(string pMaBA, string pMaBN, string pSoCT)
        {
            return objTraThuocTuTrucAdapter.getCheckCTTra(pMaBA, pMaBN, pSoCT);
        } 
        #endregion

        #region GetMaxMinNgayHDTuTruc
        public Hashtable GetMaxMinNgayHDTuTruc(string pMaBA, string pThangKT, string pNamKT)
        {
            return objTraThuocTuTrucAdapter.GetMaxMinNgayHDTuTruc(pMaBA, pThangKT, pNamKT);
        }
        #endregion

        #region GetChungTuTuTrucChiTiet
        public DataTable GetChungTuTuTrucChiTiet(string pMaBA, string pMaBN, string pSoCT, int pToaCon, string pMaCon, int pTuTruc, string pToaMo)
        {
            // Calls the adapter's GetChungTuXuatTuTrucChiTiet, whose name differs from this
            // method's. It takes the same first seven arguments, in the same order, as
            // GetChungTuXuatTuTruc.
            return objTraThuocTuTrucAdapter.GetChungTuXuatTuTrucChiTiet(pMaBA, pMaBN, pSoCT, pToaCon, pMaCon, pTuTruc, pToaMo);
        }
        #endregion

        #region GetTongXuatTruTraTuTruc
        public double GetTongXuatTruTraTuTruc(string pMaTuTruc, string pMaHH, double pGiaVAT, double pGiaXuat, string pHanDung, string pMaKH, string pMaBN, string pMaDT, int pToaCon, string pMaCon, int pTuTruc, string pToaMo)
        {
            // The two double prices and pHanDung are passed to the adapter unchanged, alongside
            // the same kind of filters as the other total methods.
            return objTraThuocTuTrucAdapter.GetTongXuatTruTraTuTruc(pMaTuTruc, pMaHH, pGiaVAT, pGiaXuat, pHanDung, pMaKH, pMaBN, pMaDT, pToaCon, pMaCon, pTuTruc, pToaMo);
        }       
        #endregion

        #region UpdateChungTuSoHDX
        /// <summary>
        /// Hàm cập nhật lại số hóa đơn xuất của chứng từ xuất
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <param name="pSoHDX"></param>
        public void UpdateChungTuSoHDX(string pMaBN, string pMaBA, string pSoHD, string pSoHDX)
        {
            // pMaBN and pMaBA come first, then the pSoHD and pSoHDX pair, all handed over
            // unchanged.
            objTraThuocTuTrucAdapter.UpdateChungTuSoHDX(pMaBN,pMaBA,pSoHD, pSoHDX);
        }
        #endregion

        #region TraTMO_TuTruc_CLS
        public DataTable TraTMO_TuTruc_CLS(string pMaBN, string pMaBA, string pMaDT, string pMaTuTruc)
        {
            return objTraThuocTuTrucAdapter.TraTMO_TuTruc_CLS(pMaBN,pMaBA,pMaDT,pMaTuTruc);
        }
       
        #endregion

        #region CheckColumnsNameExits
        /// <summary>
        /// Kiểm tra xem table có tồn tại column hay không
        /// </summary>
        /// <param name="pSChemas"></param>
        /// <param name="pTableName"></param>
        /// <param name="pColumnName"></param>
        /// <returns></returns>
        public bool CheckColumnsNameExits(string pSChemas,string pTableName,string pColumnName)
        {
            // Delegates to the adapter's PgCheckColumn with the schema, table and column names
            // unchanged.
            return objTraThuocTuTrucAdapter.PgCheckColumn(pSChemas,pTableName,pColumnName);
        }
        #endregion

        #region GetTongXuatTruTraTT_TheoHD
        public double GetTongXuatTruTraTT_TheoHD(string pMaTuTruc, string pMaHH, string pMaKH, string pMaDT, int pToaCon, string pMaCon, int pToaMo, int pNgayHD, string pMaDV, string pTraTheoKhoa, string pSOHDX)
        {
            // Takes the same arguments as GetTongXuatTruTraTT, with pSOHDX appended at the end.
            return objTraThuocTuTrucAdapter.GetTongXuatTruTraTT_TheoHD(pMaTuTruc ,pMaHH, pMaKH, pMaDT, pToaCon, pMaCon, pToaMo, pNgayHD, pMaDV, pTraTheoKhoa,pSOHDX);
        }
        #endregion

        public Tuple<DataTable, DataTable> getThuocTT_Xuat_Tra(string mabn, string makh, string tutruc,
           string madt, int itoacon, string macon, string theokhoa, int ithang,
          int ingayhd, string toamo, string macls, string idchidinh)
        {
            // The tuple built by the adapter is returned as is, without splitting Item1 and Item2.
            // ithang and ingayhd are ints, as is pNgayHD in the total methods.
            return objTraThuocTuTrucAdapter.getThuocTT_Xuat_Tra(mabn, makh, tutruc,
           madt, itoacon, macon, theokhoa, ithang,
          ingayhd, toamo, macls, idchidinh)
;
        }

        #region GetHoangHoaDaXuat_THEO_SOHD
        public DataTable GetHoangHoaDaXuat_THEO_SOHD(string pMaHH, string pMaKH, string pMaBN, string pMaDT, int pToaCon, string pMaCon, string pKyHieuTMO, string pMaTuTruc, string pSoHDX)
        {
            // Takes the same eight filters as GetHoangHoaDaXuat, in the same order, with pSoHDX
            // appended.
            return objTraThuocTuTrucAdapter.GetHoangHoaDaXuat_THEO_SOHD(pMaHH, pMaKH, pMaBN, pMaDT, pToaCon, pMaCon, pKyHieuTMO, pMaTuTruc, pSoHDX);
        }
        #endregion
	}
}
