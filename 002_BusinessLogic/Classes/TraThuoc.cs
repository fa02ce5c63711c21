/*
 * Gives callers one object for returned-drug vouchers by wrapping a single TraThuocAdapter. The
 * constructor builds that adapter once from nine string context values. Every public method then
 * passes its arguments unchanged and in the same order to the adapter member of the same name and
 * returns whatever that member returns; Fixlo is the one case where the casing differs, since it
 * calls FixLo. Nothing is checked, converted or cached here, and any exception raised by the
 * adapter reaches the caller. Because all calls on an instance share that one adapter, they all
 * run under the context given at construction.
 */
using DataAccess;
using DataAccess.Adapter;
using System;
using System.Collections;
using System.Data;

namespace BusinessLogic.Classes
{
    public class TraThuoc
    {
        /// <summary>
        /// The only state this class holds. It is assigned once in the constructor and never
        /// reassigned here, so an instance stays bound to a single adapter for its whole life.
        /// </summary>
        private TraThuocAdapter objTraThuocAdapter;
        /// <summary>
        /// The nine arguments go to the adapter in the order received, and none is kept on this
        /// object. This class has no way to change them later, so working under another period or
        /// store means creating a new TraThuoc.
        /// </summary>
        public TraThuoc(string pThang, string pNam, string pMaKhoa, string pMaPhong, string pTaiKhoan, string pTenMay, string pMaKhoCP, string pMaKhoCPCha, string pMaDVCP)
        {
            objTraThuocAdapter = new TraThuocAdapter(pThang, pNam, pMaKhoa, pMaPhong, pTaiKhoan, pTenMay, pMaKhoCP, pMaKhoCPCha, pMaDVCP);
        }

        /// <summary>
        /// The adapter's result comes back typed as object, so callers must cast or convert it
        /// themselves; no format is applied here.
        /// </summary>
        public object GenerateSoHD()
        {
            return objTraThuocAdapter.GenerateSoHD();
        }
        /// <summary>
        /// The lookup string is handed over as is, and the Hashtable comes back with whatever keys
        /// the adapter puts in it.
        /// </summary>
        public Hashtable GetHangHoa(string pHangHoa)
        {
            return objTraThuocAdapter.GetHangHoa(pHangHoa);
        }
        public Hashtable GetSoChungTuXuat(string pSoHD, string pMaBA, int pToaCon, string pMaCon, string pMaDV, string pTraTheoKhoa)
        {
            return objTraThuocAdapter.GetSoChungTuXuat(pSoHD, pMaBA, pToaCon, pMaCon, pMaDV,  pTraTheoKhoa);
        }
        public Hashtable getCheckCTTra(string pMaBA, string pMaBN, string pSoCT)
        {
            return objTraThuocAdapter.getCheckCTTra(pMaBA, pMaBN, pSoCT);
        }
        /// <summary>
        /// This overload passes no filters, so the result depends only on the context given to the
        /// constructor. The overload below narrows the list by four keys.
        /// </summary>
        public DataTable GetDsChungTu()
        {
            return objTraThuocAdapter.GetDsChungTu();
        }
        /// <summary>
        /// Takes pMaBA before pMaBN. TraThuocTMO.GetDsChungTu takes pMaBN first, so calls cannot be
        /// copied between the two classes without reordering.
        /// </summary>
        public DataTable GetDsChungTu(string pMaBA, string pMaBN, int pToaCon, string pMaCon)
        {
            return objTraThuocAdapter.GetDsChungTu(pMaBA, pMaBN, pToaCon, pMaCon);
        }
        /// <summary>
        /// The order here is pSoHD, pMaBA, pMaBN, while TraThuocTMO.GetChungTuDetail expects pMaBN
        /// before pMaBA. Swapping the two strings gives no compile error because both are strings.
        /// </summary>
        public DataTable GetChungTuDetail(string pSoHD, string pMaBA, string pMaBN, int pToaCon, string pMaCon)
        {
            return objTraThuocAdapter.GetChungTuDetail(pSoHD, pMaBA, pMaBN, pToaCon, pMaCon);
        }
        /// <summary>
        /// The month and year passed here are separate from the pThang and pNam given to the
        /// constructor, and this class does not compare the two pairs.
        /// </summary>
        public double GetHangHoaTonCuoi(string pThang, string pNam, string pMaHH, string pKhoCP)
        {
            return objTraThuocAdapter.GetHangHoaTonCuoi(pThang, pNam, pMaHH, pKhoCP);
        }
        public DataTable GetCacLoHangHoa(string pThang, string pNam, string pMaHH, string pKhoCP)
        {
            return objTraThuocAdapter.GetCacLoHangHoa(pThang, pNam, pMaHH, pKhoCP);
        }
        public DataTable GetHoangHoaDaXuat(string pMaHH, string pMaKH, string pMaDT, int pToaCon, string pMaCon)
        {
            return objTraThuocAdapter.GetHoangHoaDaXuat(pMaHH, pMaKH, pMaDT, pToaCon, pMaCon);
        }
        public double GetTongXuat(string pMaHH, string pMaKH, string pMaDT)
        {
            return objTraThuocAdapter.GetTongXuat(pMaHH, pMaKH, pMaDT);
        }
        /// <summary>
        /// The two GetTongXuatTruTra overloads are chosen at compile time by argument types. A call
        /// whose second argument is a string lands here, while a double there, such as a price,
        /// picks the price-based overload below.
        /// </summary>
        public double GetTongXuatTruTra(string pMaHH,string pMaKH,string pMaDT,int pToaCon,string pMaCon,string pKhoLe,int pNgayHD,string pThanhToan,string pMaDV, string pTraTheoKhoa)
        {
            return objTraThuocAdapter.GetTongXuatTruTra(pMaHH, pMaKH, pMaDT, pToaCon, pMaCon, pKhoLe,pNgayHD,pThanhToan, pMaDV,  pTraTheoKhoa);
        }

        /// <summary>
        /// This overload identifies the goods by pMaHH together with the two prices and the
        /// pHanDung string, instead of by store, date and payment.
        /// </summary>
        public double GetTongXuatTruTra(string pMaHH, double pGiaVAT, double pGiaXuat, string pHanDung, string pMaKH, string pMaDT, int pToaCon, string pMaCon)
        {

            return objTraThuocAdapter.GetTongXuatTruTra(pMaHH, pGiaVAT, pGiaXuat, pHanDung, pMaKH, pMaDT, pToaCon, pMaCon);
        }
  
        public bool KiemTraChungTuThuocThang(string pMaKH, string pSoHD)
        {
            return objTraThuocAdapter.KiemTraChungTuThuocThang(pMaKH, pSoHD);
        }

        /// <summary>
        /// The detail table is passed by reference and no copy is made here, so the adapter
        /// receives the caller's own DataTable. The period strings are forwarded alongside the
        /// dates.
        /// </summary>
        public void Delete(string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DataTable pDtChiTiet,
                            string pKhoCP, string pKhoCPCha, string pThangKT, string pNamKT)
        {
            objTraThuocAdapter.Delete(pSoHD, pNgayHD, pNgayLap, pDtChiTiet, pKhoCP, pKhoCPCha, pThangKT, pNamKT);
        }

        /// <summary>
        /// The bool pStatus is forwarded with the same voucher, table, store and period arguments
        /// that Delete takes.
        /// </summary>
        public void updateTamNhapXuat(bool pStatus, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DataTable pDtChiTiet,
                          string pKhoCP, string pKhoCPCha, string pThangKT, string pNamKT)
        {
            objTraThuocAdapter.updateTamNhapXuat(pStatus, pSoHD, pNgayHD, pNgayLap, pDtChiTiet, pKhoCP, pKhoCPCha, pThangKT, pNamKT);
        }
        /// <summary>
        /// Returns the adapter's string untouched; what an empty or non-empty result means is
        /// decided by the adapter and its callers.
        /// </summary>
        public string KiemTraXoa(string pKhoCP, DataTable pData, string pThangKT, string pNamKT)
        {
            return objTraThuocAdapter.KiemTraXoa(pKhoCP, pData, pThangKT, pNamKT);
        }

        /// <summary>
        /// Forwards 26 arguments in declaration order, so adding or reordering a parameter must be
        /// mirrored in the adapter call. pThanhTien, pThanhTienBHYT and pTraToa are typed object,
        /// so any value, including null, is passed on without conversion.
        /// </summary>
        public void Insert(string pSTT, int  pLoaiToa, string pIDDienBien, string pSoHD, DateTime pNgayHD,
                           DateTime pNgayLap, DateTime pGioLap, string pMaBN, string pMakh, string pMaDT, string pMaThe,
                           int  pNoiTru, object pThanhTien, string pLyDo, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha,
                           int  pTraVeDieuTri, object pThanhTienBHYT, string pSoHDX, object pTraToa, int  pToaCon, string pMaCon,
                           int  pToaXV,string pThanhToan, string pMaNV)
        {
            objTraThuocAdapter.Insert(pSTT, pLoaiToa, pIDDienBien, pSoHD, pNgayHD, pNgayLap, pGioLap, pMaBN, pMakh, pMaDT, pMaThe, pNoiTru, pThanhTien, pLyDo,
                                      pDtChiTiet, pKhoCP, pKhoCPCha, pTraVeDieuTri, pThanhTienBHYT, pSoHDX, pTraToa, pToaCon, pMaCon, pToaXV, pThanhToan, pMaNV);
        }

        /// <summary>
        /// pSuaHang and pMaHangUpdate travel with pMaHang, and the two DataTables pDtLoHH and
        /// pDtChiTiet are handed over as references rather than copies.
        /// </summary>
        public void AddHangHoa(bool pSuaHang, string pStatus, DateTime pNgayLV, string pSoHD, string pMakh, string pMaHangUpdate, string pMaHang,
                               double  pSoLuong, DataTable pDtLoHH, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha, string pSoHDX, string pSoCTVP)
        {
            objTraThuocAdapter.AddHangHoa(pSuaHang, pStatus, pNgayLV, pSoHD, pMakh, pMaHangUpdate, pMaHang,
                                          pSoLuong, pDtLoHH, pDtChiTiet, pKhoCP, pKhoCPCha,pSoHDX, pSoCTVP);
        }

        public DataTable CheckTemp()
        {
            return objTraThuocAdapter.CheckTemp();
        }

        public void FillTempChinh(DateTime pNgayLV, DataTable pDtChiTiet)
        {
            objTraThuocAdapter.FillTempChinh(pNgayLV, pDtChiTiet);
        }

        /// <summary>
        /// Unlike CancelUpdate, this also forwards pToaTuTruc, pMaKhoTuTruc and pTheoSoLo, so the
        /// two cancel paths need different caller data.
        /// </summary>
        public void CancelAddNew(string pSoHD, DateTime pNgayLV, DataTable pData, string pKhoCP, int pToaTuTruc, string pMaKhoTuTruc, bool pTheoSoLo)
        {
            objTraThuocAdapter.CancelAddNew(pSoHD, pNgayLV, pData, pKhoCP, pToaTuTruc, pMaKhoTuTruc, pTheoSoLo);
        }

        public void CancelUpdate(string pSoHD, DateTime pNgayLV, DataTable pData, string pKhoCP)
        {
            objTraThuocAdapter.CancelUpdate(pSoHD, pNgayLV, pData, pKhoCP);
        }

        /// <summary>
        /// pGiavat, pGiaxuat and pTonKho are typed object and passed through untouched, while
        /// pSoLuong stays a double.
        /// </summary>
        public void DeleteDetail(DateTime pNgayLV, string pSoHD, string pMahh, object pGiavat, object pGiaxuat, string pHandung,
                                 string pVisa, string pSolo, double pSoLuong, object pTonKho, string pKhoCP)
        {
            objTraThuocAdapter.DeleteDetail(pNgayLV, pSoHD, pMahh, pGiavat, pGiaxuat, pHandung, pVisa, pSolo, pSoLuong, pTonKho, pKhoCP);
        }

        /// <summary>
        /// Takes exactly the same arguments as CancelUpdate, so a caller holding the values for one
        /// can pass them to the other.
        /// </summary>
        public void RevertCancelUpd(string pSoHD, DateTime pNgayLV, DataTable pData, string pKhoCP)
        {
            objTraThuocAdapter.RevertCancelUpd(pSoHD, pNgayLV, pData, pKhoCP);
        }

        /// <summary>
        /// The pSQL string is forwarded verbatim; this class neither builds nor inspects it.
        /// </summary>
        public object GetTen(string pSQL)
        {
            return objTraThuocAdapter.GetTen(pSQL);
        }

        /// <summary>
        ///     Update HDX
        /// </summary>
        public void Update(int pLoaiToa,string pIDDienBien, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DateTime pGioLap, string pMaBN, string pMakh,
                          string pMaDT, string pMaThe, int pNoiTru, object pThanhTien, string pLyDo, DataTable pDtChiTiet,
                          string pKhoCP, string pKhoCPCha, int pTraVeDieuTri, object pThanhTienBHYT, string pSoHDX, 
                          object pTraToa, int  pToaCon, string pMaCon, int  pToaXV, string pThanhToa, string pMaNV,string pThangKT,
                          string pNamKT)
        {
            // Compared with Insert, this takes no pSTT and adds pThangKT and pNamKT at the end.
            // pThanhToa sits in the slot where Insert passes pThanhToan.
            objTraThuocAdapter.Update(pLoaiToa, pIDDienBien, pSoHD, pNgayHD, pNgayLap, pGioLap, pMaBN, pMakh, pMaDT, pMaThe, pNoiTru, pThanhTien, pLyDo, pDtChiTiet,
                                      pKhoCP, pKhoCPCha, pTraVeDieuTri, pThanhTienBHYT, pSoHDX, pTraToa, pToaCon, pMaCon, pToaXV,
                                      pThanhToa, pMaNV,pThangKT, pNamKT);
        }

        public void UpdateDaIn(string pSoHD, DateTime pNgayLap)
        {
            objTraThuocAdapter.UpdateDaIn(pSoHD, pNgayLap);
        }

        public Hashtable GetDoiTuongCT(string pMaDT, string pDieuKien)
        {
            return objTraThuocAdapter.GetDoiTuongCT(pMaDT, pDieuKien);
        }
        /// <summary>
        /// Uses the period strings passed here, not the constructor's. Which keys the Hashtable
        /// holds is up to the adapter.
        /// </summary>
        public Hashtable GetMaxMinNgayHD(string pMaBA, string pMaBN, string pThangKT, string pNamKT)
        {
            return objTraThuocAdapter.GetMaxMinNgayHD(pMaBA, pMaBN, pThangKT, pNamKT);
        }

        /// <summary>
        /// Takes the same five arguments, in the same order, as DeleteChungTuDaTra below.
        /// </summary>
        public void UpDateChungTuDaTra(string pMaBN, string pMaBA, string pChungTuTra, string pChungTuXuat, int pTraToa)
        {
            objTraThuocAdapter.UpDateChungTuDaTra(pMaBN, pMaBA, pChungTuTra, pChungTuXuat, pTraToa);
        }

        public void DeleteChungTuDaTra(string pMaBN, string pMaBA, string pChungTuTra, string pChungTuXuat, int pTraToa)
        {
            objTraThuocAdapter.DeleteChungTuDaTra(pMaBN, pMaBA, pChungTuTra, pChungTuXuat, pTraToa);
        }

        //Cong viec can lam trong chuc nang loi ke thuoc
        public DataTable GetLoiKhoLe(string pThangKT,string pNamKT)//1 Lay cac don den be sung
        {
            // The numbered steps in the trailing comments are separate calls made by the caller.
            // This class does not chain them or enforce their order.
            return objTraThuocAdapter.GetLoiKhoLe(pThangKT, pNamKT);
        }
        public DataTable GetCTDangChinh(string pThangKT,string pNamKT)//2 Lay ds don dang chinh
        {
            return objTraThuocAdapter.GetCTDangChinh(pThangKT, pNamKT);
        }
        public DataTable GetDsKhoLeNull(string pThangKT, string pNamKT)// 3 Lay tat ca cac don bi de khole 'Null' de update lai khole moi
        {
            return objTraThuocAdapter.GetDsKhoLeNull(pThangKT, pNamKT);
        }
        /// <summary>
        /// pBHYT, pDaIn and pDaThu are ints passed through as they are, together with a
        /// caller-owned DataTable.
        /// </summary>
        public void UpdateHXNDKhoLe(string pKhole, int pBHYT, string pSoHD, string pSoCTNB, int pDaIn, int pDaThu,DataTable pTable)// 4 Cap nhat HXND,hoadon xuat cong BO Y TE ,KhoLe
        {
            objTraThuocAdapter.UpdateHXNDKhoLe(pKhole, pBHYT, pSoHD, pSoCTNB, pDaIn, pDaThu,pTable);
        }
        public void UpdateCTDangChinh(string pMaBN, string pMaBA, string pSoHD)// 5 Cap nhat don dang chinh thanh loi ke thuoc
        {
            objTraThuocAdapter.UpdateCTDangChinh(pMaBN, pMaBA, pSoHD);
        }
        /// <summary>
        /// Takes both the old and the new voucher number plus a double pTienLech, and forwards them
        /// unchanged with the caller's table.
        /// </summary>
        public void CapNhatKL(string pSOHDcu,string pSOHDmoi,string pKhole, double pTienLech,DataTable pTable)// 7 Cap nhat lai chi tiet va thong tin don
        {
            objTraThuocAdapter.CapNhatKL(pSOHDcu,pSOHDmoi, pKhole, pTienLech, pTable);
        }

        //Fixlo
        public void Fixlo(string pMaDV, string pMaKho, string pThangKT, string pNamKT, string pMaHH)
        {
            // The public name Fixlo differs in casing from the adapter's FixLo, so searches for
            // one name will not find the other.
            objTraThuocAdapter.FixLo(pMaDV, pMaKho, pThangKT, pNamKT, pMaHH);
        }
        /// <summary>
        /// The int pNoitru is the only argument; the rest of the selection comes from the adapter's
        /// construction context.
        /// </summary>
        public DataTable GetDMKhoCP(int pNoitru)
        {
            return objTraThuocAdapter.GetDMKhoCP(pNoitru);
        }

        /// <summary>
        /// Lấy thông tin thuốc in xuất trả theo bệnh nhân.
        /// </summary>
        /// <param name="mabn">Mã bệnh nhân.</param>
        /// <param name="makh">Mã khoa.</param>
        /// <param name="khole">Khoa lẻ.</param>
        /// <param name="madt">Mã đối tượng.</param>
        /// <param name="itoacon">Toa con.</param>
        /// <param name="macon">Mã con.</param>
        /// <param name="theokhoa">Theo khoa.</param>
        /// <param name="ithang">Tháng for khóa sổ</param>
        /// <param name="ingayhd">Ngày hóa đơn for khóa sổ</param>
        /// <returns></returns>
        public Tuple<DataTable,DataTable> getThuoc_Xuat_Tra(string mabn
                                                            , string makh
                                                            , string khole
                                                            , string madt
                                                            , int itoacon
                                                            , string macon
                                                            , string theokhoa
                                                            , int ithang
                                                            , int ingayhd
                                                            , string toatp
                                                            )
        {
            // The Tuple of two DataTables is returned as the adapter built it. toatp is forwarded
            // last, after ithang and ingayhd.
            return objTraThuocAdapter.getThuoc_Xuat_Tra(mabn, makh, khole, madt, itoacon, macon, theokhoa,ithang,ingayhd,toatp);
        }

        /// <summary>
        /// Lay danh sach thuoc da xuat co ho so
        /// </summary>
        /// <param name="mahh">Ma hang hoa, thuoc</param>
        /// <param name="mabn">Ma benh nhan</param>
        /// <param name="makh">Khoa xuat thuoc</param>
        /// <param name="madt">Doi tuong xuat thuoc</param>
        /// <param name="sohd">So chung tu xuat thuoc</param>
        /// <param name="toacon">Toa con= 0 la toa chinh</param>
        /// <param name="macon">Ma chi dinh</param>
        /// <returns>DataTable.</returns>
        public DataTable GetHoangHoaDaXuatTheoSoHD(string mahh, string mabn, string makh, string madt, string sohd, int toacon, string macon)
        {
            // sohd narrows the lookup that GetHoangHoaDaXuat does, and the remaining keys are
            // passed in the same order.
            return objTraThuocAdapter.GetHoangHoaDaXuatTheoSoHD(mahh, mabn, makh, madt, sohd, toacon, macon);
        }

        /// <summary>
        /// Lay thong tin so luong xuat cua thuoc
        /// </summary>
        /// <param name="pMaHH">Ma he bach hoa</param>
        /// <param name="pMaKH">Khoa</param>
        /// <param name="pMaDT">Doi tuong</param>
        /// <param name="pToaCon">To con</param>
        /// <param name="pMaCon"> ma chi dinh</param>
        /// <param name="pKhoLe">khoa le</param>
        /// <param name="pNgayHD">Ngay</param>
        /// <param name="pThanhToan">Thanh toan</param>
        /// <param name="pMaDV">Ma don vi (noi tru - ngoai tru)</param>
        /// <param name="pTraTheoKhoa">Tra theo khoa hay khong tra theo khoa</param>
        /// <param name="pSoHDX">So hoa don xuat</param>
        /// <param name="pSoCT_Tra">so chung tu tra</param>
        /// <returns>So Luong xuat cua chung tu hien</returns>
        public double GetTongXuatTruTraTheoSoHD(string pMaHH, string pMaKH, string pMaDT, int pToaCon, string pMaCon, string pKhoLe, int pNgayHD, string pThanhToan, string pMaDV, string pTraTheoKhoa, string pSoHDX, string pSoCT_Tra)
        {
            // Same arguments as the first GetTongXuatTruTra overload, plus pSoHDX and pSoCT_Tra
            // appended at the end.
            return objTraThuocAdapter.GetTongXuatTruTraTheoSoHD(pMaHH, pMaKH, pMaDT, pToaCon, pMaCon, pKhoLe, pNgayHD, pThanhToan, pMaDV, pTraTheoKhoa, pSoHDX, pSoCT_Tra);
        }
    }
}
