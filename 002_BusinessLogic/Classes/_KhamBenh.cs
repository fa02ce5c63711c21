/*
 * Forwards every call, unchanged, to one _KhamBenhAdapter instance that is built once from the
 * five strings given to the constructor. Read methods pass identifier strings and return the
 * adapter's Hashtable, DataTable or object result as is. Write methods pass long lists of field
 * values on in the same positional order they arrived in. Nothing is validated, converted, cached
 * or caught in between, so callers see exactly the adapter's results and exceptions. Because the
 * adapter is fixed at construction, every call on one instance shares the same five context
 * values, and a different context needs a new instance.
 */
using System;
using System.Data;
using System.Collections;
using DataAccess.Adapter;

namespace BusinessLogic.Classes
{
    /// <summary>
    /// Each public method is a single forwarding statement with the same parameters in the same
    /// order. Changing a signature here means changing the matching adapter call too, or the code
    /// will not compile. Reordering two arguments of the same type, however, compiles and silently
    /// moves values into the wrong slots.
    /// </summary>
    public class _KhamBenh
    {
        /// <summary>
        /// Assigned only by the constructor and read by every other member. No member here
        /// reassigns it, so the one adapter lives as long as this object.
        /// </summary>
        _KhamBenhAdapter objKhamBenhAdapter;
        /// <summary>
        /// The five strings are not stored in this class; they go straight to the adapter
        /// constructor. This class does no checking of them, so null or empty values reach the
        /// adapter unchanged.
        /// </summary>
        public _KhamBenh(string pThang, string pNam, string pMaKhoa, string pTaiKhoan, string pTenMay)
        {
            // Building the adapter here, before any method can run, is what lets every other
            // member dereference the field without a null check. If the adapter constructor
            // throws, construction of this object fails and no instance is left to call.
            objKhamBenhAdapter = new _KhamBenhAdapter(pThang, pNam, pMaKhoa, pTaiKhoan, pTenMay);
        }
        /// <summary>
        /// Takes a complete SQL string and forwards it with no change or check. The adapter's
        /// result is returned typed as object, so the caller must cast or convert it.
        /// </summary>
        public object GetTen(string pSQL)
        {
            return objKhamBenhAdapter.GetTen(pSQL);
        }
        /// <summary>
        /// Looks up by the three strings pMaBN, pMaBA and pMaHSBA, the same trio every
        /// Hashtable-returning getter here takes. The Hashtable returned is the adapter's own
        /// reference, not a copy, so its keys and value types are whatever the adapter puts in.
        /// </summary>
        public Hashtable GetKBPhuKhoa(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objKhamBenhAdapter.GetKBPhuKhoa(pMaBN, pMaBA, pMaHSBA);
        }
        /// <summary>
        /// Unlike the Hashtable getters, this one takes no pMaHSBA and returns a DataTable, which
        /// can hold any number of rows. Callers should therefore be ready for zero or several rows
        /// rather than one record.
        /// </summary>
        public DataTable GetLichSuKBTongQuat(string pMaBN, string pMaBA)
        {
            return objKhamBenhAdapter.GetLichSuKBTongQuat(pMaBN,pMaBA);
        }
        /// <summary>
        /// Narrowest lookup in the class: only pMaBN is passed, so nothing at this layer limits the
        /// result by pMaBA or pMaHSBA.
        /// </summary>
        public DataTable GetLichSuKBTQMat(string pMaBN)
        {
            return objKhamBenhAdapter.GetLichSuKBTQMat(pMaBN);
        }
        /// <summary>
        /// Each getter from here to GetKBTongQuat has the same shape: the three strings go to the
        /// adapter method of the same name, and its Hashtable comes back with no null check. A null
        /// result or an exception from the adapter therefore reaches the caller unchanged.
        /// </summary>
        public Hashtable GetKBSanKhoa(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objKhamBenhAdapter.GetKBSanKhoa(pMaBN, pMaBA, pMaHSBA);
        }
        public Hashtable GetKBTreSoSinh(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objKhamBenhAdapter.GetKBTreSoSinh(pMaBN, pMaBA, pMaHSBA);
        }
        public Hashtable GetKBThanKinh(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objKhamBenhAdapter.GetKBThanKinh(pMaBN, pMaBA, pMaHSBA);
        }
        public Hashtable GetKBDieuDuong(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objKhamBenhAdapter.GetKBDieuDuong(pMaBN, pMaBA, pMaHSBA);
        }
        public Hashtable GetKBTruyenMau(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objKhamBenhAdapter.GetKBTruyenMau(pMaBN, pMaBA, pMaHSBA);
        }
        public Hashtable GetKBRHM(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objKhamBenhAdapter.GetKBRHM(pMaBN, pMaBA, pMaHSBA);
        }
        public Hashtable GetKBTMH(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objKhamBenhAdapter.GetKBTMH(pMaBN, pMaBA, pMaHSBA);
        }

        /// <summary>
        /// GetKBMat, GetKBMatLVN, GetKBMatTE, GetKBMatGL and GetKBTQMat each call a separate
        /// adapter method. Choosing among them is left entirely to the caller; this class picks
        /// none for it.
        /// </summary>
        public Hashtable GetKBMat(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objKhamBenhAdapter.GetKBMat(pMaBN, pMaBA, pMaHSBA);
        }
        public Hashtable GetKBMatLVN(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objKhamBenhAdapter.GetKBMatLVN(pMaBN, pMaBA, pMaHSBA);
        }
        public Hashtable GetKBMatTE(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objKhamBenhAdapter.GetKBMatTE(pMaBN, pMaBA, pMaHSBA);
        }
        public Hashtable GetKBMatGL(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objKhamBenhAdapter.GetKBMatGL(pMaBN, pMaBA, pMaHSBA);
        }
        public Hashtable GetKBTQMat(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objKhamBenhAdapter.GetKBTQMat(pMaBN, pMaBA, pMaHSBA);
        }
        /// <summary>
        /// GetKBTongQuat and GetLichSuKBTongQuat are not interchangeable. This one also passes
        /// pMaHSBA and returns a Hashtable, while the other passes only pMaBN and pMaBA and returns
        /// a DataTable.
        /// </summary>
        public Hashtable GetKBTongQuat(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objKhamBenhAdapter.GetKBTongQuat(pMaBN, pMaBA, pMaHSBA);
        }
        /// <summary>
        /// insert thong tin Kham benh khoa phu khoa
        /// </summary>
        public void Insert_KBPhuKhoa(string pMaBN, string pMaKB, string pMaBA, string pDHThuPhat, string pMoiLon, string pMoiBe, string pAmVat
                                                        , string pAmHo, string pMangTrinh, string pTangSM, string pAmDao, string pCoTC, string pThanTC, string pPhanPhu
                                                        , string pCacTC, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // Eighteen arguments go through in declared order: pMaBN, pMaKB, pMaBA, twelve field
            // strings, then pMaNV, the DateTime pNgayBA and pMaHSBA. Nothing is returned, so the
            // caller learns of a failure only through an exception from the adapter.
            objKhamBenhAdapter.Insert_KBPhuKhoa(pMaBN, pMaKB, pMaBA, pDHThuPhat, pMoiLon, pMoiBe, pAmVat
                                                        , pAmHo, pMangTrinh, pTangSM, pAmDao, pCoTC, pThanTC, pPhanPhu
                                                        , pCacTC, pMaNV, pNgayBA, pMaHSBA);
        }
        /// <summary>
        /// insert thông tin khám bệnh khoa sản và khối chung khóa tổng quát
        /// </summary>
        public bool Insert_KBSan_KBTongQuat(string pMaBN, string pMaKB, string pMaBA, string pToanThan, string pTuanHoan, string pHoHap, string pTieuHoa, string pTietNieu, string pBoPhan , int pPTCu
                                                        , string pHinhDangTC, string pTuThe, int pChieuCaoTC, int pVongBung, string pConCoTC, int pTimThai, string pVu, int pBiShop, string pAmHo
                                                        , string pAmDao, double pCoTC, string pPhanPhu, int pOiVo, DateTime pNgayVO
                                                        , string pMauSac, string pLuongOi, string pNgoi, string pTheNgoi, string pKieuThe, int pDoLot, string pTangSM
                                                        , int pTinhTrangOi, double pDKNHV, string pCanLS, string pMaICD, string pKQCDoan, string pMaICDP, string pKQCDoanP
                                                        , string pPhanBiet, string pTienLuong, string pHuongDT, double pMach, double pNhietDo, string pHuyetAp, double pNhipTho
                                                        , double pChieuCao, double pCanNang, 
                                                         string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // The only write method that returns a value; the adapter's bool is passed back
            // unchanged, and the adapter decides what true or false signals. Its parameters are
            // those of Insert_KBSan plus six strings (pToanThan through pBoPhan) after pMaBA and
            // eight more (pCanLS through pHuongDT) after pDKNHV. The two argument lists therefore
            // cannot be swapped, and an edit to one signature does not carry over to the other.
            return objKhamBenhAdapter.Insert_KBSan_KBTongQuat(pMaBN, pMaKB, pMaBA, pToanThan, pTuanHoan, pHoHap, pTieuHoa, pTietNieu, pBoPhan , pPTCu
                                                        , pHinhDangTC, pTuThe, pChieuCaoTC, pVongBung, pConCoTC, pTimThai, pVu, pBiShop, pAmHo
                                                        , pAmDao, pCoTC, pPhanPhu, pOiVo, pNgayVO
                                                        , pMauSac, pLuongOi, pNgoi, pTheNgoi, pKieuThe, pDoLot, pTangSM
                                                        , pTinhTrangOi, pDKNHV, pCanLS, pMaICD, pKQCDoan, pMaICDP, pKQCDoanP
                                                        , pPhanBiet, pTienLuong, pHuongDT, pMach, pNhietDo, pHuyetAp, pNhipTho
                                                        , pChieuCao, pCanNang, 
                                                         pMaNV, pNgayBA, pMaHSBA);
            

        }

        /// <summary>
        /// insert thông tin khám bệnh khoa sản
        /// </summary>
        public void Insert_KBSan(string pMaBN, string pMaKB, string pMaBA, int pPTCu
                                                        , string pHinhDangTC, string pTuThe, int pChieuCaoTC, int pVongBung, string pConCoTC, int pTimThai, string pVu, int pBiShop, string pAmHo
                                                        , string pAmDao, double pCoTC, string pPhanPhu, int pOiVo, DateTime pNgayVO
                                                        , string pMauSac, string pLuongOi, string pNgoi, string pTheNgoi, string pKieuThe, int pDoLot, string pTangSM
                                                        , int pTinhTrangOi, double pDKNHV, double pMach, double pNhietDo, string pHuyetAp, double pNhipTho
                                                        , double pChieuCao, double pCanNang, 
                                                         string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // Mixes int, double, DateTime and string values. For example, pChieuCaoTC and
            // pVongBung are int while pCoTC and pDKNHV are double, so the caller must convert
            // fractional inputs for the int fields before this call. pNgayVO and pNgayBA are
            // DateTime values and so can never arrive as null, unlike the strings. This method
            // returns void, unlike Insert_KBSan_KBTongQuat.
            objKhamBenhAdapter.Insert_KBSan(pMaBN, pMaKB, pMaBA, pPTCu
                                                        , pHinhDangTC, pTuThe, pChieuCaoTC, pVongBung, pConCoTC, pTimThai, pVu, pBiShop, pAmHo
                                                        , pAmDao, pCoTC, pPhanPhu, pOiVo, pNgayVO
                                                        , pMauSac, pLuongOi, pNgoi, pTheNgoi, pKieuThe, pDoLot, pTangSM
                                                        , pTinhTrangOi, pDKNHV, pMach, pNhietDo, pHuyetAp, pNhipTho
                                                        , pChieuCao, pCanNang, 
                                                         pMaNV, pNgayBA, pMaHSBA);


        }

        /// <summary>
        /// insert thông tin khám bệnh trẻ sơ sinh
        /// </summary>
        public void Insert_KBTreSoSinh(string pMaBN, string pMaKB, string pMaBA, string pHoTenNV
                                                    , string pChucVuNV , int pDiTat, int pCoHM, string pDiTatCT, string pMaICDVK, string pKqcDoanVK, string pToanThan
                                                    , int pMauDa, int pCanNang, int pChieuDai, int pVongDau, int pNhietDo, int pNhipTho, string pNghePhoi, int pSilveMan
                                                    , int pNhipTim, string pBung, string pCQSDNgoai, string pXuongKhop, string pTKPhanXa, string pTKTruongLC, string pCanLS, string pTomTatBA
                                                    , string pCDTheoDoi, string pManv, DateTime pNgayBA, string pMaHSBA)
        {
            // Readings such as pNhietDo, pNhipTho and pCanNang are int here, whereas Insert_KBSan
            // takes double for the same names. A value like 36.8 cannot be passed and must be
            // rounded or truncated by the caller first. The employee argument is spelled pManv,
            // which matters only to callers that use named arguments.
            objKhamBenhAdapter.Insert_KBTreSoSinh(pMaBN, pMaKB, pMaBA, pHoTenNV
                                                    , pChucVuNV, pDiTat, pCoHM, pDiTatCT, pMaICDVK, pKqcDoanVK, pToanThan
                                                    , pMauDa, pCanNang, pChieuDai, pVongDau, pNhietDo, pNhipTho, pNghePhoi, pSilveMan
                                                    , pNhipTim, pBung, pCQSDNgoai, pXuongKhop, pTKPhanXa, pTKTruongLC, pCanLS, pTomTatBA
                                                    , pCDTheoDoi, pManv, pNgayBA, pMaHSBA);
        }
        /// <summary>
        /// insert thông tin khám ban đầu thần kinh
        /// </summary>
        public void Insert_KBThanKinh(string pMaBN, string pMaKB, string pMaBA, string pDayTKSN, string pDayMat, string pVanDong, string pTruongLC, string pCamGiac
                                                        , string pPhanXa, string pBieuHien, string pYthucKG, string pYthucTG, string pYthucBT, string pCamXuc
                                                        , string pTriGiac, string pTuDuyHT, string pTuDuyND, string pHanhViCYT, string pHanhViBN, string pTriNhoMM, string pTriNhoTH
                                                        , string pTriNangPT, string pTriNangTH, string pChuY, string pCanLS, string pTomTatBA, 
                                                         string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // All 29 arguments except pNgayBA are strings, so the compiler cannot catch two fields
            // swapped between this parameter list and the adapter call. Keep the call in exactly
            // the order of the parameter list.
            objKhamBenhAdapter.Insert_KBThanKinh(pMaBN, pMaKB, pMaBA, pDayTKSN, pDayMat, pVanDong, pTruongLC, pCamGiac
                                                        , pPhanXa, pBieuHien, pYthucKG, pYthucTG, pYthucBT, pCamXuc
                                                        , pTriGiac, pTuDuyHT, pTuDuyND, pHanhViCYT, pHanhViBN, pTriNhoMM, pTriNhoTH
                                                        , pTriNangPT, pTriNangTH, pChuY, pCanLS, pTomTatBA, 
                                                         pMaNV, pNgayBA, pMaHSBA);
        }
        /// <summary>
        /// insert thông tin khám ban đầu điều dưỡng
        /// </summary>
        public void Insert_KBDieuDuong(string pMaBN, string pMaKB, string pMaBA, string pToanThan, string pBoPhan, string pKhuyetTat
                                                           , string pThanKinhVD, string pThanKinhPX, string pThanKinhSN, string pThanKinhCG, string pThanKinhCT, string pThanKinhRLCN
                                                           , string pTuanHoanNT, string pTuanHoanTT, string pTuanHoanTM, string pHoHapLN, string pHoHapTTK, string pHoHapBL
                                                           , string pHoHapCN, string pTieuHoaBL, string pTieuHoaCN, string pDaMD, string pKhopHT, string pKhopVV, string pKhopRV, string pCoBL, string pCoCN, string pCoDT, string pBacThu
                                                           , string pCotSongBL, string pCotSongSCH, string pCotSongSTI, string pCotSongCN, string pTietNieu, string pCoQuanK, string pMoTaTT, string pSau, string pTruoc, string pNghiengPhai
                                                           , string pNghiengTrai, string pCanLS, string pTomTatBA, string pPhanBiet, string pVanDeKT, string pMucDichDT, 
                                                            string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // There are 48 arguments, all strings except pNgayBA. Parameters that share a prefix
            // (pThanKinh..., pTuanHoan..., pHoHap..., pCotSong...) sit in runs, and the call keeps
            // every run in the same order; that order is the only thing tying each value to its
            // slot in the adapter.
            objKhamBenhAdapter.Insert_KBDieuDuong(pMaBN, pMaKB, pMaBA, pToanThan, pBoPhan, pKhuyetTat
                                                           , pThanKinhVD, pThanKinhPX, pThanKinhSN, pThanKinhCG, pThanKinhCT, pThanKinhRLCN
                                                           , pTuanHoanNT, pTuanHoanTT, pTuanHoanTM, pHoHapLN, pHoHapTTK, pHoHapBL
                                                           , pHoHapCN, pTieuHoaBL, pTieuHoaCN, pDaMD, pKhopHT, pKhopVV, pKhopRV, pCoBL, pCoCN, pCoDT, pBacThu
                                                           , pCotSongBL, pCotSongSCH, pCotSongSTI, pCotSongCN, pTietNieu, pCoQuanK, pMoTaTT, pSau, pTruoc, pNghiengPhai
                                                           , pNghiengTrai, pCanLS, pTomTatBA, pPhanBiet, pVanDeKT, pMucDichDT, 
                                                            pMaNV, pNgayBA, pMaHSBA);
        }
        /// <summary>
        /// insert thông tin khám ban đầu huyết học
        /// </summary>
        public void Insert_KBHuyetHoc(string pMaBN, string pMaKB, string pMaBA, string pTinhThan, string pHinhDang, string pDa, string pNiemMac, string pTrieuChungXH, string pLTMong, string pTCPhu
                                                    , string pTuyenGiap, string pGanKT, string pGanMD, string pGanBo, string pGanMG, string pGanDau, string pLachKT, string pLachMD, string pLachBo, string pLachMG, string pLachDau
                                                    , string pHachVT, string pHachKT, string pHachSL, string pHachDD, string pHachDau, string pThanKinh, string pTimMach, string pHoHap, string pTieuHoa, string pTietNieu, string pKhac
                                                    , string pCanLS, string pTomTatBA, string pPhanBiet, string pTienLuong, string pHuongDT, 
                                                     string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // There are 40 arguments, all strings except pNgayBA. The pGan and pLach groups use
            // the same five suffixes in the same order (KT, MD, Bo, MG, Dau), so a value placed in
            // the wrong group would still compile and go to the adapter in the wrong position.
            objKhamBenhAdapter.Insert_KBHuyetHoc(pMaBN, pMaKB, pMaBA, pTinhThan, pHinhDang, pDa, pNiemMac, pTrieuChungXH, pLTMong, pTCPhu
                                                    , pTuyenGiap, pGanKT, pGanMD, pGanBo, pGanMG, pGanDau, pLachKT, pLachMD, pLachBo, pLachMG, pLachDau
                                                    , pHachVT, pHachKT, pHachSL, pHachDD, pHachDau, pThanKinh, pTimMach, pHoHap, pTieuHoa, pTietNieu, pKhac
                                                    , pCanLS, pTomTatBA, pPhanBiet, pTienLuong, pHuongDT, 
                                                     pMaNV, pNgayBA, pMaHSBA);
        }
        /// <summary>
        /// insert truyền máu cho BN
        /// </summary>
        public void Insert_BNTruyenMau(string pMaBN, string pMaKB, string pMaBA, DataTable pTable, string pMaHSBA)
        {
            // Takes its detail as one DataTable instead of separate fields. It is the only Insert
            // method without pMaNV or pNgayBA; it keeps only the three leading identifiers and
            // pMaHSBA. DataTable is a reference type, so the adapter receives the caller's own
            // table object, not a copy.
            objKhamBenhAdapter.Insert_BNTruyenMau(pMaBN, pMaKB, pMaBA, pTable,pMaHSBA);
        }

        /// <summary>
        /// insert thông tin khám bệnh chuyên khoa rhm
        /// </summary>
        public void Insert_KBRHM(string pMaBN, string pMaKB, string pMaBA, string pToanThan, string pMaICDCK, string pKqcDoanCK, string pMotaBenhCK, string pMatPhai,
                                                            string pMatThang, string pMatTrai, string pHamTren, string pHong, string pHamDuoi, string pMoi, string pOrang, string pCungHam,
                                                            string pVMCung, string pVMMem, string pTomTat, string pThangKT, string pNamKT, 
                                                            string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // pThangKT and pNamKT are strings, not numbers, and are passed exactly as given, so
            // any format they need is set by the adapter. They are separate arguments from the
            // pThang and pNam that the adapter already received at construction.
            objKhamBenhAdapter.Insert_KBRHM(pMaBN, pMaKB, pMaBA, pToanThan, pMaICDCK, pKqcDoanCK, pMotaBenhCK, pMatPhai,
                                                            pMatThang, pMatTrai, pHamTren, pHong, pHamDuoi, pMoi, pOrang, pCungHam,
                                                            pVMCung, pVMMem, pTomTat, pThangKT, pNamKT, 
                                                            pMaNV, pNgayBA, pMaHSBA);
        }
         /// <summary>
        /// insert thông tin khám bệnh chuyên khoa tmh
        /// </summary>
        public void Insert_KBTMH(string pMaBN, string pMaKB, string pMaBA, string pToanThan, string pMaICDCK, string pKqcDoanCK, string pMotaBenhCK, string pMangNhiP,
                                                    string pMangNhiT, string pMuiTruoc, string pMuiSau, string pThanhQuan, string pHong, string pCoNghiengP, string pCoNghiengT, string pKQToanThan,string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // Nineteen arguments, all strings except pNgayBA. pKQToanThan comes right before
            // pMaNV, far from pToanThan in fourth place, so the two are easy to confuse when
            // editing the call.
            objKhamBenhAdapter.Insert_KBTMH(pMaBN, pMaKB, pMaBA, pToanThan, pMaICDCK, pKqcDoanCK, pMotaBenhCK, pMangNhiP,
                                                    pMangNhiT, pMuiTruoc, pMuiSau, pThanhQuan, pHong, pCoNghiengP, pCoNghiengT, pKQToanThan,pMaNV, pNgayBA, pMaHSBA);
        }

        /// <summary>
        /// insert thông tin khám bệnh chuyên khoa mắt
        /// </summary>
        public void Insert_KBMat(string pMaBN, string pMaKB, string pMaBA, string pToanThan, string pMaICDCk, string pKqcDoanCk, string pMotaBenhCK, string pThiLucP, string pThiLucT,
                                                string pThiLucPK, string pThiLucTK, string pNhanApP, string pNhanApT, string pNhanApPK, string pNhanApTK, string pLeDaoP, string pLeDaoT,
                                                string pMiMatP, string pMiMatT, string pKetMacP, string pKetMacT, string pMatHotP, string pMatHotT, string pGiacMacP, string pGiacMacT,
                                                string pCungMacP, string pCungMacT, string pTienPhongP, string pTienPhongT, string pMongMatP, string pMongMatT, string pPhanXaDTP, string pPhanXaDTT,
                                                string pTTTheP, string pTTTheT, string pTTDichP, string pTTDichT, string pAnhDTP, string pAnhDTT, string pNhanCauP, string pNhanCauT,
                                                string pHocMatP, string pHocMatT, string pDayMatP, string pDayMatT, string pThiLucRVP, string pThiLucRVT, string pThiLucRVPK, string pThiLucRVTK,
                                                string pNhanApRVP, string pNhanApRVT, 
                                                string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // There are 54 arguments, most of them in adjacent P and T pairs such as pThiLucP,
            // pThiLucT. Both members of each pair are strings, so reversing a pair compiles and
            // sends each value to the other's slot. The ICD arguments are spelled pMaICDCk and
            // pKqcDoanCk here, which matters for named-argument callers.
            objKhamBenhAdapter.Insert_KBMat(pMaBN, pMaKB, pMaBA, pToanThan, pMaICDCk, pKqcDoanCk, pMotaBenhCK, pThiLucP, pThiLucT,
                                                pThiLucPK, pThiLucTK, pNhanApP, pNhanApT, pNhanApPK, pNhanApTK, pLeDaoP, pLeDaoT,
                                                pMiMatP, pMiMatT, pKetMacP, pKetMacT, pMatHotP, pMatHotT, pGiacMacP, pGiacMacT,
                                                pCungMacP, pCungMacT, pTienPhongP, pTienPhongT, pMongMatP, pMongMatT, pPhanXaDTP, pPhanXaDTT,
                                                pTTTheP, pTTTheT, pTTDichP, pTTDichT, pAnhDTP, pAnhDTT, pNhanCauP, pNhanCauT,
                                                pHocMatP, pHocMatT, pDayMatP, pDayMatT, pThiLucRVP, pThiLucRVT, pThiLucRVPK, pThiLucRVTK, pNhanApRVP, pNhanApRVT, 
                                                pMaNV, pNgayBA, pMaHSBA);
        }
        /// <summary>
        /// insert thông tin khám bệnh chuyên khoa mắt LVN
        /// </summary>
        public void Insert_KBMatLVN(string pMaBN, string pMaKB, string pMaBA, string pKhucXaT, string pKhucXaS, string pThiLuc, string pThiLucK,
                                                    string pNhanAp, string pVNNgoaiLai, string pVNNoiTai, string pCanQT, string pNhanCau, string pTCLat, string pLacDung, string pTANhinXa,
                                                    string pTANhinGan, string pSANhinXa, string pSANhinGan, string pSkhachQuan, string pSchuQuan, string pDongThi, string pHopThi, string pBDHopThi,
                                                    string pPhuThi, string pVongMac, string pSongThiP, string pSongThiT, string pDDSongThi, string pMiMat, string pMatHot, string pBanPhanT,
                                                    string pBanPhanS, string pTrieuChung, string pHoangDiem,
                                                    string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // After the three leading identifiers it starts directly with pKhucXaT and pKhucXaS
            // and has no pToanThan or ICD fields, 37 arguments in all. It is therefore not a
            // drop-in alternative to Insert_KBMat, even though both end with the same trailing
            // trio.
            objKhamBenhAdapter.Insert_KBMatLVN(pMaBN, pMaKB, pMaBA, pKhucXaT, pKhucXaS, pThiLuc, pThiLucK,
                                                    pNhanAp, pVNNgoaiLai, pVNNoiTai, pCanQT, pNhanCau, pTCLat, pLacDung, pTANhinXa,
                                                    pTANhinGan, pSANhinXa, pSANhinGan, pSkhachQuan, pSchuQuan, pDongThi, pHopThi, pBDHopThi,
                                                    pPhuThi, pVongMac, pSongThiP, pSongThiT, pDDSongThi, pMiMat, pMatHot, pBanPhanT,
                                                    pBanPhanS, pTrieuChung, pHoangDiem,                                                 
                                                    pMaNV, pNgayBA, pMaHSBA);
        }

        /// <summary>
        /// insert thông tin khám bệnh chuyên khoa mắt TE
        /// </summary>
        public void Insert_KBMatTE(string pMaBN, string pMaKB, string pMaBA, string pThiLucP, string pThiLucT,
                                                string pThiLucPK, string pThiLucTK, string pNhanApP, string pNhanApT, string pChoiMatP, string pChoiMatT, string pChayNMP, string pChayNMT,
                                                string pSoASP, string pSoAST, string pMoMatP, string pMoMatT, string pRucMatP, string pRucMatT, string pTrieuChungP, string pTrieuChungT,
                                                string pMiMatP, string pMiMatT, string pLeBoP, string pLeBoT, string pKetMacP, string pKetMacT, string pCungMacP, string pCungMacT,
                                                string pVungRiaP, string pVungRiaT, string pDKGMP, string pDKGMT, string pSDTonThuongP, string pSDTonThuongT, string pTienPhongP, string pTienPhongT,
                                                string pGTienPhongP, string pGTienPhongT, string pMongMatP, string pMongMatT, string pDongTuP, string pDongTuT, string pTThuyTinhP, string pTthuyTinhT,
                                                string pDichKinhP, string pDichKinhT, string pNhanCauP, string pNhanCauT, string pVanNhanP, string pVanNhanT, string pDayMatP, string pDayMatT,
                                                string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // The P/T pairs continue through pDayMatP, pDayMatT, but the pair pTThuyTinhP and
            // pTthuyTinhT differs in letter case. Positional calls are unaffected, while
            // named-argument callers must match each spelling exactly.
            objKhamBenhAdapter.Insert_KBMatTE(pMaBN, pMaKB, pMaBA, pThiLucP, pThiLucT,
                                                pThiLucPK, pThiLucTK, pNhanApP, pNhanApT, pChoiMatP, pChoiMatT, pChayNMP, pChayNMT,
                                                pSoASP, pSoAST, pMoMatP, pMoMatT, pRucMatP, pRucMatT, pTrieuChungP, pTrieuChungT,
                                                pMiMatP, pMiMatT, pLeBoP, pLeBoT, pKetMacP, pKetMacT, pCungMacP, pCungMacT,
                                                pVungRiaP, pVungRiaT, pDKGMP, pDKGMT, pSDTonThuongP, pSDTonThuongT, pTienPhongP, pTienPhongT,
                                                pGTienPhongP, pGTienPhongT, pMongMatP, pMongMatT, pDongTuP, pDongTuT, pTThuyTinhP, pTthuyTinhT,
                                                pDichKinhP, pDichKinhT, pNhanCauP, pNhanCauT, pVanNhanP, pVanNhanT, pDayMatP, pDayMatT, 
                                                pMaNV, pNgayBA, pMaHSBA);
        }
         /// <summary>
        /// insert thông tin khám bệnh chuyên khoa mắt GL
        /// </summary>
        public void Insert_KBMatGL(string pMaBN, string pMaKB, string pMaBA, string pLeDaoP, string pLeDaoT,
                                                    string pMatHotP, string pMatHotT, string pMiMatP, string pMiMatT, string pKetMacP, string pKetMacT, string pCuongTuP,
                                                    string pCuongTuT, string pSeoMop, string pSeoMoT, string pBongP, string pBongT, string pGiacMacP, string pGiacMacT,
                                                    string pTTTrongSuotP, string pTTTrongSuotT, string pDuongKinhP, string pDuongKinhT, string pDoCongP, string pDoCongT, string pPhuNeP,
                                                    string pPhuNeT, string pTuaP, string pTuaT, string pCungMacP, string pCungMacT, string pDanLoiP, string pDanLoiT, string pCMSeoMoP, string pCMSeoMoT,
                                                    string pTienPhongP, string pTienPhongT, string pTPDoSauP, string pTPDoSauT, string pHerickP, string pHerickT, string pSoiTpP, string pSoiTpT,
                                                    string pMoTaP, string pMoTaT, string pSoDo, string pMongMatP, string pMongMatT, string pMauSacP, string pMauSacT, string pThoaiHoaP, string pThoaiHoaT,
                                                    string pDongTuP, string pDongTuT, string pSacToP, string pSacToT, string pPhanXaP, string pPhanXaT, string pTThuyTinhP, string pTThuyTinhT,
                                                    string pTTinhDichP, string pTTinhDichT, string pVNLacP, string pVNLacT, string pNhanCauP, string pNhanCauT, string pDayMatP, string pDayMatT,
                                                    string pGiaThiP, string pGaiThiT, string pLomGiaP, string pLomGaiT, string pMachMauP, string pMachMauT, string pSoDo2,
                                                    string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // Named arguments must use the exact declared spellings, including pSeoMop, pGaiThiT
            // and pLomGaiT, whose pair partners are spelled differently. pSoDo and pSoDo2 are
            // single values inside the paired runs, so each shifts every later position by one
            // compared with a strict P/T pattern.
            objKhamBenhAdapter.Insert_KBMatGL(pMaBN, pMaKB, pMaBA, pLeDaoP, pLeDaoT,
                                                    pMatHotP, pMatHotT, pMiMatP, pMiMatT, pKetMacP, pKetMacT, pCuongTuP,
                                                    pCuongTuT, pSeoMop, pSeoMoT, pBongP, pBongT, pGiacMacP, pGiacMacT,
                                                    pTTTrongSuotP, pTTTrongSuotT, pDuongKinhP, pDuongKinhT, pDoCongP, pDoCongT, pPhuNeP,
                                                    pPhuNeT, pTuaP, pTuaT, pCungMacP, pCungMacT, pDanLoiP, pDanLoiT, pCMSeoMoP, pCMSeoMoT,
                                                    pTienPhongP, pTienPhongT, pTPDoSauP, pTPDoSauT, pHerickP, pHerickT, pSoiTpP, pSoiTpT,
                                                    pMoTaP, pMoTaT, pSoDo, pMongMatP, pMongMatT, pMauSacP, pMauSacT, pThoaiHoaP, pThoaiHoaT,
                                                    pDongTuP, pDongTuT, pSacToP, pSacToT, pPhanXaP, pPhanXaT, pTThuyTinhP, pTThuyTinhT,
                                                    pTTinhDichP, pTTinhDichT, pVNLacP, pVNLacT, pNhanCauP, pNhanCauT, pDayMatP, pDayMatT,
                                                    pGiaThiP, pGaiThiT, pLomGiaP, pLomGaiT, pMachMauP, pMachMauT, pSoDo2, 
                                                    pMaNV, pNgayBA, pMaHSBA);
        }
       
        /// <summary>
        /// insert thông tin khám bệnh chuyên khoa mắt tq
        /// </summary>
        public void Insert_KBTQMat(string pMaBN, string pMaKB, string pMaBA, string pToanThan, string pHoHap, string pXuongKhop, string pTuanHoan, string pTietNieu, string pTieuHoa, string pTMH, string pTomTat, string pMaICD, string pKqCDoan
                                                    , string pMaICDp, string pKqCDoanP, string pPhanBiet, string pTienLuong, string pPPDT, string pCheDoAn, string pKienCu, string pChamSoc,
                                                     string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            // Twenty-four arguments, all strings except pNgayBA. The body fields here run pHoHap,
            // pXuongKhop, pTuanHoan, whereas Insert_KBTongQuat lists pTuanHoan before pHoHap.
            // Copying an argument list from one method to the other would therefore misplace
            // values without a compile error.
            objKhamBenhAdapter.Insert_KBTQMat(pMaBN, pMaKB, pMaBA, pToanThan, pHoHap, pXuongKhop, pTuanHoan, pTietNieu, pTieuHoa, pTMH, pTomTat, pMaICD, pKqCDoan
                                                    , pMaICDp, pKqCDoanP, pPhanBiet, pTienLuong, pPPDT, pCheDoAn, pKienCu, pChamSoc,
                                                     pMaNV, pNgayBA, pMaHSBA);
        }
        /// <summary>
        /// insert thông tin khám bệnh tổng quát
        /// </summary>
        public void Insert_KBTongQuat(string pMaBN, string pMaKB, string pMaBA, string pToanThan, string pBenhCK, string pDaNM, string pHach, string pVu
                                                        , string pTuanHoan, string pTimMach, string pHoHap, string pTieuHoa, string pTietNieu, string pSinhDuc, string pThanKinh, string pXuongCo
                                                        , string pNoiTiet, string pMat, string pTMH, string pRHM, string pDaLieu, string pCanLS, string pMoTaTT, string pKyhieuTT, double pTiLeDB, string pThanTruoc,
                                                        string pThanSau, string pChanPhai, string pChanTrai, string pDuiPhai, string pDuiTrai, string pMBTPhai, string pMBTTrai, string pLBTPhai, string pLBTTrai
                                                        , string pTTSucKhoe, string pPhanLoai, string pYeuDiem, string pTomTat, string pMaICD, string pKqcDoan, string pMaICDP, string pKqcDoanP, string pPhanBiet, string pTienLuong, string pHuongDT
                                                        , double pMach, double pNhietDo, string pHuyetAp, double pNhipTho, double pChieuCao, double pCanNang, 
                                                        string pMaNV, DateTime pNgayBA, string pMsHSBA)
        {
            // pTiLeDB is the only double among the leading fields. The closing block pMach,
            // pNhietDo, pNhipTho, pChieuCao, pCanNang is double, with pHuyetAp kept as a string in
            // the middle of it. The final argument is named pMsHSBA but fills the same trailing
            // position that pMaHSBA fills in the other Insert methods.
            objKhamBenhAdapter.Insert_KBTongQuat(pMaBN, pMaKB, pMaBA, pToanThan, pBenhCK, pDaNM, pHach, pVu
                                                        , pTuanHoan, pTimMach, pHoHap, pTieuHoa, pTietNieu, pSinhDuc, pThanKinh, pXuongCo, pNoiTiet
                                                        , pMat, pTMH, pRHM, pDaLieu, pCanLS, pMoTaTT, pKyhieuTT, pTiLeDB, pThanTruoc, pThanSau, pChanPhai, pChanTrai, pDuiPhai, pDuiTrai, pMBTPhai, pMBTTrai, pLBTPhai, pLBTTrai
                                                        , pTTSucKhoe, pPhanLoai, pYeuDiem, pTomTat, pMaICD, pKqcDoan, pMaICDP, pKqcDoanP, pPhanBiet, pTienLuong, pHuongDT
                                                        , pMach, pNhietDo, pHuyetAp, pNhipTho, pChieuCao, pCanNang, 
                                                         pMaNV, pNgayBA, pMsHSBA);
        }
    }
}
