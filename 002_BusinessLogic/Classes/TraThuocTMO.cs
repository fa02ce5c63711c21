/*
 * Wraps one TraThuocTMOAdaper for a second family of return-voucher operations. Each call is
 * passed, with its arguments unchanged and in order, to the adapter member of the same name, and
 * the result is returned as is. The constructor builds the adapter from ten context values and
 * also keeps pThangKT and pNamKT in fields. Only CheckKhoaThang and CheckKhoaNgay read those
 * fields, so both checks run against the period fixed at construction, while GetMaxMinNgayHDTMO
 * takes its period as arguments. Several members look like TraThuoc's but differ in parameter
 * order or types.
 */
using DataAccess;
using DataAccess.Adapter;
using System;
using System.Collections;
using System.Data;

namespace BusinessLogic.Classes
{
    public class TraThuocTMO
    {
        /// <summary>
        /// Assigned only in the constructor, so every call on an instance goes through the same
        /// adapter and its context.
        /// </summary>
        private TraThuocTMOAdaper objTraThuocTMOAdaper;
        /// <summary>
        /// The empty-string initializers are always overwritten by the constructor, so these fields
        /// hold exactly what was passed in, null included.
        /// </summary>
        private string strThangKT = "";
        private string strNamKT = "";

        /// <summary>
        /// The period reaches two places: the adapter and the two fields. Changing the period
        /// therefore means creating a new instance, since nothing here updates either copy.
        /// </summary>
        public TraThuocTMO(string pThangKT, string pNamKT, string pMaKhoa, string pMaPhong, string pTaiKhoan,
                           string pTenMay, string pMaKhoCP, string pMaKhoCPCha, string pMaDVCP, string pMaTuTruc)
        {
            objTraThuocTMOAdaper = new TraThuocTMOAdaper(pThangKT, pNamKT, pMaKhoa, pMaPhong, pTaiKhoan, pTenMay,
                                                         pMaKhoCP, pMaKhoCPCha, pMaDVCP, pMaTuTruc);
            strThangKT = pThangKT;
            strNamKT = pNamKT;
        }

        public object GenerateSoHD()
        {
            return objTraThuocTMOAdaper.GenerateSoHD();
        }
        /// <summary>
        /// Takes no arguments and sends the stored month and year, so it always checks the period
        /// the instance was built with.
        /// </summary>
        public bool CheckKhoaThang()
        {
            return objTraThuocTMOAdaper.CheckKhoaThang(strThangKT, strNamKT);
        }
        /// <summary>
        /// Combines the caller's day with the stored month and year. For example, an instance built
        /// with "03" and "2024" and called with 15 forwards 15, "03", "2024".
        /// </summary>
        public bool CheckKhoaNgay(int pNgay)
        {
            return objTraThuocTMOAdaper.CheckKhoaNgay(pNgay, strThangKT, strNamKT);
        }
        /// <summary>
        /// Takes pMaBN before pMaBA, the reverse of TraThuoc.GetChungTuDetail. Both are strings, so
        /// a swap compiles silently.
        /// </summary>
        public DataTable GetChungTuDetail(string pSoHD, string pMaBN, string pMaBA, int pToaCon, string pMaCon)
        {
            return objTraThuocTMOAdaper.GetChungTuDetail(pSoHD, pMaBN, pMaBA, pToaCon, pMaCon);
        }
        /// <summary>
        /// Again pMaBN comes before pMaBA, unlike TraThuoc.GetDsChungTu.
        /// </summary>
        public DataTable GetDsChungTu(string pMaBN, string pMaBA, int pToaCon, string pMaCon)
        {
            return objTraThuocTMOAdaper.GetDsChungTu(pMaBN, pMaBA, pToaCon, pMaCon);
        }
        /// <summary>
        /// The SQL text is forwarded verbatim; nothing is built or checked here.
        /// </summary>
        public object GetTen(string pSQL)
        {
            return objTraThuocTMOAdaper.GetTen(pSQL);
        }
        /// <summary>
        /// Uses pMaKho where the TraThuoc counterpart uses pKhoLe, and takes no payment argument.
        /// </summary>
        public double GetTongTMOXuatTruTra(string pMaHH, string pMaKH, string pMaDT, int pToaCon, string pMaCon,
                                           string pMaKho,int pNgayHD,string pMaDV,string pTraTheoKhoa)
        {

            return objTraThuocTMOAdaper.GetTongTMOXuatTruTra(pMaHH, pMaKH, pMaDT,pToaCon,pMaCon,pMaKho,pNgayHD, pMaDV, pTraTheoKhoa);
        }
        public DataTable GetHangHoaTMODaXuat(string pMaHH, string pMaKH, string pMaBN, string pMaDT, int pToaCon, string pMaCon)
        {
            return objTraThuocTMOAdaper.GetHangHoaTMODaXuat(pMaHH, pMaKH, pMaBN, pMaDT, pToaCon, pMaCon);
        }
        /// <summary>
        /// Unlike TraThuoc.AddHangHoa, there is no pSoHD argument; the tables are passed as
        /// references, not copies.
        /// </summary>
        public void AddHangHoa(bool pSuaHang, string pStatus, DateTime pNgayLV, string pMaKH,
                               string pMaHangUpdate, string pMaHang, double pSoLuong, DataTable pDtLoHH, 
                               DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha,string pSoHDX,string pSoCTVP)
        {
            objTraThuocTMOAdaper.AddHangHoa(pSuaHang, pStatus, pNgayLV, pMaKH, pMaHangUpdate,
                                            pMaHang, pSoLuong, pDtLoHH, pDtChiTiet, pKhoCP, pKhoCPCha, pSoHDX, pSoCTVP);
        }
        /// <summary>
        /// pLoaiToa is a string here but an int in TraThuoc.Insert, and pSoHDX comes right after
        /// pSoHD. pMaCLS and pIDChiDinh are appended at the end.
        /// </summary>
        public void Insert(string pSTT, string pLoaiToa, string pIDDienBien, string pSoHD, string pSoHDX, DateTime pNgayHD,
                           DateTime pNgayLap, DateTime pGioLap, string pMaBN, string pMakh, string pMaDT,
                           string pMaThe, int pNoiTru, object pThanhTien, string pLyDo, DataTable pDtChiTiet,
                           string pKhoCP, string pKhoCPCha, int pTraVeDieuTri, object pThanhTienBHYT,
                           object pTraToa, int pToaCon, string pMaCon, string pMaCLS,string pIDChiDinh)
        {
            objTraThuocTMOAdaper.Insert(pSTT, pLoaiToa, pIDDienBien, pSoHD, pSoHDX, pNgayHD, pNgayLap, pGioLap, pMaBN,
                                        pMakh, pMaDT,
                                        pMaThe, pNoiTru, pThanhTien, pLyDo, pDtChiTiet, pKhoCP, pKhoCPCha, pTraVeDieuTri,
                                        pThanhTienBHYT,
                                        pTraToa, pToaCon, pMaCon,pMaCLS,pIDChiDinh);
        }
        /// <summary>
        /// Has the same shape as Insert, including pSTT, and takes no period arguments, unlike
        /// TraThuoc.Update.
        /// </summary>
        public void Update(string pSTT, string pLoaiToa, string pIDDienBien, string pSoHD, string pSoHDX, DateTime pNgayHD, DateTime pNgayLap,
                            DateTime pGioLap, string pMaBN, string pMaKH, string pMaDT, string pMaThe, int pNoiTru,
                            object pThanhTien, string pLyDo, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha,
                            int pTraVeDieuTri, object pThanhTienBHYT, object pTraToa, int pToaCon, string pMaCon, string pMaCLS,string pIDChiDinh)
        {
            objTraThuocTMOAdaper.Update(pSTT, pLoaiToa, pIDDienBien, pSoHD, pSoHDX, pNgayHD, pNgayLap, pGioLap,
                                        pMaBN, pMaKH, pMaDT, pMaThe, pNoiTru, pThanhTien, pLyDo, pDtChiTiet,
                                        pKhoCP, pKhoCPCha, pTraVeDieuTri, pThanhTienBHYT, pTraToa, pToaCon, pMaCon,pMaCLS,pIDChiDinh);
        }
        /// <summary>
        ///     Lay thong tin hang hoa
        /// </summary>
        public Hashtable GetHangHoa(string pHangHoa)
        {
            return objTraThuocTMOAdaper.GetHangHoa(pHangHoa);
        }
        /// <summary>
        /// Takes no period arguments, unlike TraThuoc.KiemTraXoa.
        /// </summary>
        public string KiemTraXoa(string pKhoCP, DataTable pDaTa)
        {
            return objTraThuocTMOAdaper.KiemTraXoa(pKhoCP, pDaTa);
        }
        /// <summary>
        /// Forwards no period strings, unlike TraThuoc.Delete.
        /// </summary>
        public void Delete(string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DataTable pDtChiTiet,
                           string pKhoCP, string pKhoCPCha)
        {
            objTraThuocTMOAdaper.Delete(pSoHD, pNgayHD, pNgayLap, pDtChiTiet, pKhoCP, pKhoCPCha);
        }

        public Hashtable GetDoiTuongCT(string pMaDT, string pDieuKien)
        {
            return objTraThuocTMOAdaper.GetDoiTuongCT(pMaDT, pDieuKien);
        }
        /// <summary>
        /// Uses the period passed here rather than the stored strThangKT and strNamKT.
        /// </summary>
        public Hashtable GetMaxMinNgayHDTMO(string pMaBA, string pMaBN, string pThangKT, string pNamKT)
        {
            return objTraThuocTMOAdaper.GetMaxMinNgayHDTMO(pMaBA, pMaBN, pThangKT, pNamKT);
        }
        /// <summary>
        /// Forwards thirteen arguments in declaration order; pToaMo and pTuTruc sit between pMaCon
        /// and pMaDT.
        /// </summary>
        public Hashtable GetChungTuXuatTMO(string pMaBA, string pMaBN, string pSoCT, int pToaCon, string pMaCon,
                                           int pTuTruc, string pToaMo, string pMaDT, string pMaKhoCP, string pMaDV, string pTraTheoKhoa
                                           , string pMaCLS,string pIDChiDinh)
        {
            return objTraThuocTMOAdaper.GetChungTuXuatTMO(pMaBA, pMaBN, pSoCT, pToaCon, pMaCon, pTuTruc, pToaMo, pMaDT, pMaKhoCP,
                                                          pMaDV, pTraTheoKhoa, pMaCLS,pIDChiDinh);
        }
        public Hashtable getCheckCTTra(string pMaBA, string pMaBN, string pSoCT)
        {
            return objTraThuocTMOAdaper.getCheckCTTra(pMaBA, pMaBN, pSoCT);
        }
        /// <summary>
        /// Takes the first eight keys of GetChungTuXuatTMO but stops at pMaKhoCP, without pMaDT,
        /// pMaDV, pTraTheoKhoa or the CLS keys.
        /// </summary>
        public DataTable GetChungTuXuatTMOChiTiet(string pMaBA, string pMaBN, string pSoCT, int pToaCon, string pMaCon,
                                           int pTuTruc, string pToaMo, string pMaKhoCP)
        {
            return objTraThuocTMOAdaper.GetChungTuXuatTMOChiTiet(pMaBA, pMaBN, pSoCT, pToaCon, pMaCon,
                                                          pTuTruc, pToaMo, pMaKhoCP);
        }
        /// <summary>
        /// Identifies goods by code, prices and pHanDung, like TraThuoc's price-based overload, and
        /// adds pMaBN, pTuTruc and pToaMo.
        /// </summary>
        public double GetTongXuatTruTraTMO(string pMaHH, double pGiaVAT, double pGiaXuat, string pHanDung, string pMaKH, string pMaBN,
                                           string pMaDT, int pToaCon, string pMaCon, int pTuTruc, string pToaMo)
        {
            return objTraThuocTMOAdaper.GetTongXuatTruTraTMO(pMaHH, pGiaVAT, pGiaXuat, pHanDung, pMaKH, pMaBN, pMaDT, pToaCon, pMaCon, pTuTruc, pToaMo);
        }
        
        public void UpdateChungTuSoHDX(string pMaBN, string pMaBA, string pSoHD, string pSoHDX)
        {
            objTraThuocTMOAdaper.UpdateChungTuSoHDX(pMaBN, pMaBA, pSoHD, pSoHDX);
        }
        
        public DataTable TraTMO_CLS(string pMaBN, string pMaBA, string pMaDT)
        {
            return objTraThuocTMOAdaper.TraTMO_CLS(pMaBN, pMaBA, pMaDT);
        }

        /// <summary>
        /// Returns the adapter's Tuple as is, with macls and idchidinh as the last two filters.
        /// </summary>
        public Tuple<DataTable,DataTable> getThuocTMO_Xuat_Tra(
            string mabn
                        , string makh
                        , string khole
                        , string madt
                        , int itoacon
                        , string macon
                        , string theokhoa
                        , string macls
                        , string idchidinh)
        {
            return objTraThuocTMOAdaper.getThuocTMO_Xuat_Tra(mabn, makh, khole, madt, itoacon, macon, theokhoa, macls, idchidinh);
        }
        /// <summary>
        /// Lay thong tin so luong xuat cua thuoc
        /// </summary>
        /// <param name="pMaHH">ma hang hoa</param>
        /// <param name="pMaKH">khoa</param>
        /// <param name="pMaDT">doi tuong</param>
        /// <param name="pToaCon">toa con</param>
        /// <param name="pMaCon">ma chi dinh</param>
        /// <param name="pKhoLe">khoa le</param>
        /// <param name="pNgayHD">ngay hoa don xuat</param>
        /// <param name="pThanhToan">thanh toan</param>
        /// <param name="pMaDV">ma don vi</param>
        /// <param name="pTraTheoKhoa">tra theo khoa</param>
        /// <param name="pSoHDX">so hoa don xuat</param>
        /// <param name="pSoCT_Tra">so chung tu tra</param>
        /// <returns>So Luong xuat cua chung tu hien</returns>
        public double GetTongTMOXuatTruTra_TheoSOHD(string pMaHH, string pMaKH, string pMaDT, int pToaCon, string pMaCon, string pKhoLe, int pNgayHD, string pThanhToan, string pMaDV, string pTraTheoKhoa,string pSoHDX, string pSoCT_Tra)
        {
            // Takes the same arguments as GetTongTMOXuatTruTra plus pThanhToan, with pSoHDX and
            // pSoCT_Tra appended at the end.
            return objTraThuocTMOAdaper.GetTongTMOXuatTruTra_TheoSOHD(pMaHH, pMaKH, pMaDT, pToaCon, pMaCon, pKhoLe, pNgayHD, pThanhToan, pMaDV, pTraTheoKhoa,pSoHDX,pSoCT_Tra);
        }
        /// <summary>
        /// Lay danh sach thuoc da xuat co ho so
        /// </summary>
        /// <param name="mahh">Ma hang hoa, thuoc</param>
        /// <param name="mabn">Ma benh nhan</param>
        /// <param name="makh">Khoa xuat thuoc</param>
        /// <param name="madt">Doi tuong xuat thuoc</param>
        /// <param name="sohd">So chung tu xuat thuoc</param>
        /// <returns>DataTable.</returns>
        public DataTable GetHoangHoaTMODaXuat_TheoSOHD(string mahh, string mabn, string makh, string madt, string sohd)
        {
            // Unlike TraThuoc.GetHoangHoaDaXuatTheoSoHD, this takes no toacon or macon; only the
            // five keys are forwarded.
            return objTraThuocTMOAdaper.GetHoangHoaTMODaXuat_TheoSOHD(mahh, mabn, makh, madt, sohd);
        }
    }
}
