/*
 * Exposes a set of lookups, checks and updates by forwarding each call to one adapter object, with
 * the arguments unchanged and in the same order, and returning whatever the adapter returns. The
 * adapter is built once in the constructor from eight strings, so every later call works against
 * the values fixed then; to use other values, create a new instance. No method adds validation,
 * conversion, caching or error handling, so null or empty arguments reach the adapter as given and
 * any exception it throws passes straight to the caller. Many method names are overloaded and are
 * told apart only by parameter count and types.
 */
using System;
using System.Data;
using System.Collections;
using System.Drawing;
using DataAccess;

namespace BusinessLogic.Classes
{
    public class TKChiPhiDieuTri
    {
        #region "DATA MEMBERS"
        /// <summary>
        /// The class's only state: it is assigned only in the constructor and used by every method,
        /// so an instance stays bound to one adapter for its whole lifetime.
        /// </summary>
        private DataAccess.Adapter.TKChiPhiDieuTriAdapter objTKChiPhiDieuTriAdapter;
        #endregion "End DATA MEMBERS"

        #region "INITIAL METHOD"
        /// <summary>
        /// The eight strings are not checked or trimmed here and are passed on in the order
        /// received, so swapping two same-typed arguments, such as pThang and pNam, still compiles
        /// but changes what the adapter receives.
        /// </summary>
        public TKChiPhiDieuTri(string pThang, string pNam, string pThang02, string pNam02, string pMaKhoa, string pMaPhong, string pTaiKhoan,string pTenMay)
        {
            this.objTKChiPhiDieuTriAdapter = new DataAccess.Adapter.TKChiPhiDieuTriAdapter(pThang, pNam, pThang02, pNam02, pMaKhoa, pMaPhong, pTaiKhoan, pTenMay);
        }
        #endregion "End INITIAL METHOD"

        #region "INHERIT BY : PgFunctions"
        /// <summary>
        /// The result is typed as object, so the caller must cast or test it; its runtime type is
        /// decided entirely by the adapter.
        /// </summary>
        public object GetPTThu(string pMaCC, string pMaQL, int pTheMoi)
        {
            return objTKChiPhiDieuTriAdapter.GetPTThu(pMaCC, pMaQL, pTheMoi);
        }
        /// <summary>
        /// Another untyped result that comes back exactly as the adapter produced it.
        /// </summary>
        public object GetPTThuTuyen(string pLoai)
        {
            return objTKChiPhiDieuTriAdapter.GetPTThuTuyen(pLoai);
        }
        /// <summary>
        /// The bool comes straight from the adapter, and the three arguments keep their order;
        /// themoi is an int, so a string cannot be swapped into it by mistake.
        /// </summary>
        public bool ThanhPhiVanChuyen(string macc, string maql, int themoi)
        {
            return objTKChiPhiDieuTriAdapter.ThanhPhiVanChuyen(macc, maql,themoi);
        }
        /// <summary>
        /// Unlike ThanhPhiVanChuyen, this method takes only two strings, and the compiler keeps the
        /// two apart by name, not by overloading.
        /// </summary>
        public bool ThanhPhiVanChuyenMoi(string pMaBN, string pMaBA)
        {
            return objTKChiPhiDieuTriAdapter.ThanhPhiVanChuyenMoi(pMaBN, pMaBA);
        }

        
        /// <summary>
        /// All three parameters are strings, so their order is the only thing that tells mother and
        /// child values apart on the way to the adapter.
        /// </summary>
        public bool ThanhPhiCVBHYT2(string pMaBNme, string pMaBAme, string pMaBAcon)
        {
            return objTKChiPhiDieuTriAdapter.ThanhPhiCVBHYT2(pMaBNme, pMaBAme, pMaBAcon);
        }        
        /// <summary>
        /// pSQL reaches the adapter as the exact text the caller built, because nothing here alters
        /// it.
        /// </summary>
        public object GetTen(string pSQL)
        {
            return objTKChiPhiDieuTriAdapter.GetTen(pSQL);
        }
        /// <summary>
        /// The untyped result from the adapter is returned without being converted.
        /// </summary>
        public object GetChuKy(string pManv)
        {
            return objTKChiPhiDieuTriAdapter.GetChuKy(pManv);
        }        
        /// <summary>
        /// KiemTraThu20, TraVeDongThu20 and TraVeBienThu all take the same pMaThe, but each makes
        /// its own adapter call, so nothing one of them reads is reused by the others.
        /// </summary>
        public bool KiemTraThu20(string pMaThe)
        {
            return objTKChiPhiDieuTriAdapter.KiemTraThu20(pMaThe);
        }
        /// <summary>
        /// The caller reads values from the returned Hashtable by the keys the adapter sets and
        /// must cast each value.
        /// </summary>
        public Hashtable TraVeDongThu20(string pMaThe)
        {
            return objTKChiPhiDieuTriAdapter.TraVeDongThu20(pMaThe);
        }

        /// <summary>
        /// pField is forwarded with the card value, and the result comes back as an untyped object.
        /// </summary>
        public object TraVeBienThu(string pMaThe, string pField)
        {
            return objTKChiPhiDieuTriAdapter.TraVeBienThu(pMaThe, pField);
        }
        /// <summary>
        /// pImageNone is forwarded along with the two strings; the rows and columns of the returned
        /// table are decided by the adapter.
        /// </summary>
        public DataTable GetTableChuKy(string pMaNV, string pInChyKy, Image pImageNone)
        {
            return objTKChiPhiDieuTriAdapter.GetTableChuKy(pMaNV, pInChyKy, pImageNone);
        }

        #endregion "End INHERIT BY : PgFunctions"

        #region "INHERIT BY : TKChiPhiDieuTriAdapter"
        #region "Table: BNNOITRU"
        /// <summary>
        /// The returned Hashtable has keys chosen by the adapter, so callers index it by key and
        /// cast the values.
        /// </summary>
        public Hashtable GetBNNoiTru(string pMaBN, string pMaKB, string pMaBA)
        {
            return objTKChiPhiDieuTriAdapter.GetBNNoiTru(pMaBN, pMaKB, pMaBA);
        }
        public Hashtable GetTTCon(string pMaBNMe, string pMaBaMe, string pMaKBMe)
        {
            return objTKChiPhiDieuTriAdapter.GetTTCon(pMaBNMe, pMaBaMe, pMaKBMe);
        }
        /// <summary>
        /// It takes no arguments, so the only inputs it can draw on are those held by the adapter.
        /// </summary>
        public DataTable GetDsBNNoiTru()
        {
            return objTKChiPhiDieuTriAdapter.GetDsBNNoiTru();
        }
        #endregion "End Table: BNNOITRU"

        #region "Table: CHUNGTU && NHANVIEN"
        /// <summary>
        /// This is the first of eight GetChungTuChiTiet overloads in the class, and the compiler
        /// picks one by argument types and count. For example, (maBA, maDV, 1, 31) binds to the
        /// int-range overload, while (maBA, someDate) binds to the DateTime one.
        /// </summary>
        public DataTable GetChungTuChiTiet(string pMaBA)
        {
            return objTKChiPhiDieuTriAdapter.GetChungTuChiTiet(pMaBA);
        }
        public DataTable GetChungTuChiTiet(string pMaBA, string pMaDV)
        {
            return objTKChiPhiDieuTriAdapter.GetChungTuChiTiet(pMaBA, pMaDV);
        }
        /// <summary>
        /// pTuNgay and pDenNgay are ints, unlike the DateTime overloads below, so passing a
        /// DateTime here selects a different method.
        /// </summary>
        public DataTable GetChungTuChiTiet(string pMaBA, string pMaDV, int pTuNgay, int pDenNgay)
        {
            return objTKChiPhiDieuTriAdapter.GetChungTuChiTiet(pMaBA, pMaDV, pTuNgay, pDenNgay);
        }
        public DataTable GetChungTuChiTiet(string pMaBA, DateTime pNgay)
        {
            return objTKChiPhiDieuTriAdapter.GetChungTuChiTiet(pMaBA, pNgay);
        }
        /// <summary>
        /// The same as the single-DateTime overload but with an extra string, which the adapter
        /// receives unchanged.
        /// </summary>
        public DataTable GetChungTuChiTiet(string pMaBA, DateTime pNgay, string pIDDienBien)
        {
            return objTKChiPhiDieuTriAdapter.GetChungTuChiTiet(pMaBA, pNgay, pIDDienBien);
        }
        #endregion "End Table: CHUNGTU && NHANVIEN"

        #region "TABLE: CANLAMSANG"
        /// <summary>
        /// These five GetCanLamSang overloads have the same shapes as the first five
        /// GetChungTuChiTiet overloads, so the same argument types select the matching form in each
        /// group.
        /// </summary>
        public DataTable GetCanLamSang(string pMaBA)
        {
            return objTKChiPhiDieuTriAdapter.GetCanLamSang(pMaBA);
        }
        public DataTable GetCanLamSang(string pMaBA, string pMaDV)
        {
            return objTKChiPhiDieuTriAdapter.GetCanLamSang(pMaBA, pMaDV);
        }
        public DataTable GetCanLamSang(string pMaBA, string pMaDV, int pTuNgay, int pDenNgay)
        {
            return objTKChiPhiDieuTriAdapter.GetCanLamSang(pMaBA, pMaDV, pTuNgay, pDenNgay);
        }
        public DataTable GetCanLamSang(string pMaBA, DateTime pNgay)
        {
            return objTKChiPhiDieuTriAdapter.GetCanLamSang(pMaBA, pNgay);
        }
        public DataTable GetCanLamSang(string pMaBA, DateTime pNgay, string pIDDienBien)
        {
            return objTKChiPhiDieuTriAdapter.GetCanLamSang(pMaBA, pNgay, pIDDienBien);
        }
        #endregion "End"

        #region "PHIEU CONG KHAI"
        /// <summary>
        /// All nine arguments pass through in declared order, and six of them are ints, so a
        /// misplaced int compiles silently.
        /// </summary>
        public DataTable GetPhieuCongKhai(DateTime pNgayNV, string pMaBN, string pMaBA, string pMaDV, int pBH, int pToaCon, string pMaCon, int pLayCaTMO, int pSoNgayDT)
        {
            return objTKChiPhiDieuTriAdapter.GetPhieuCongKhai(pNgayNV, pMaBN, pMaBA, pMaDV, pBH, pToaCon, pMaCon, pLayCaTMO, pSoNgayDT);
        }
        /// <summary>
        /// It differs from GetPhieuCongKhai by taking a pTuNgay and pDenNgay pair in place of
        /// pLayCaTMO, and here pSoNgayDT comes after that range.
        /// </summary>
        public DataTable GetPhieuCongKhai_TaiKhoa(DateTime pNgayNV, string pMaBN, string pMaBA, string pMaDV, int pBH, int pToaCon, string pMaCon, int pTuNgay, int pDenNgay, int pSoNgayDT)
        {
            return objTKChiPhiDieuTriAdapter.GetPhieuCongKhai_TaiKhoa(pNgayNV, pMaBN, pMaBA, pMaDV, pBH, pToaCon, pMaCon, pTuNgay, pDenNgay, pSoNgayDT);
        }
        /// <summary>
        /// This takes both pLayCaTMO and the day range, but here pSoNgayDT comes before pTuNgay and
        /// pDenNgay, the reverse of the _TaiKhoa overload.
        /// </summary>
        public DataTable GetThuocCongKhai_02(DateTime pNgayNV, string pMaBN, string pMaBA, string pMaDV, int pBH, int pToaCon, string pMaCon, int pLayCaTMO, int pSoNgayDT, int pTuNgay, int pDenNgay)
        {
            return objTKChiPhiDieuTriAdapter.GetThuocCongKhai_02(pNgayNV, pMaBN, pMaBA, pMaDV, pBH, pToaCon, pMaCon, pLayCaTMO, pSoNgayDT, pTuNgay, pDenNgay);
        }
        public DataTable GetPhieuCongKhaiTMO(DateTime pNgayNV, string pMaBN, string pMaBA, string pMaDV, int pBH, int pToaCon, string pMaCon, int pSoNgayDT)
        {
            return objTKChiPhiDieuTriAdapter.GetPhieuCongKhaiTMO(pNgayNV, pMaBN, pMaBA, pMaDV, pBH, pToaCon, pMaCon, pSoNgayDT);
        }
        /// <summary>
        /// The parameter order differs from the other methods in this region: pSoNgayDT comes first
        /// and pMaDV comes before pMaBN. Callers must follow this signature, not the pattern of its
        /// neighbours.
        /// </summary>
        public DataTable getPhieuCongKhai_TT50(int pSoNgayDT, string pMaDV, string pMaBN, string pMaBA, DateTime pNgayNV, int pToaCon, string pMaCon, int pNgayBD, int pNgayKT, int pTaiKhoa)
        {
            return objTKChiPhiDieuTriAdapter.getPhieuCongKhai_TT50(pSoNgayDT, pMaDV, pMaBN, pMaBA, pNgayNV, pToaCon, pMaCon, pNgayBD, pNgayKT, pTaiKhoa);
        }

        #endregion "End"

        #region "PRINT : MAU02.rpt"
        /// <summary>
        /// The (string, string, int, int, string) shape is kept apart from the (string, string,
        /// int, int) overload only by the trailing pMaCon.
        /// </summary>
        public DataTable GetChungTuChiTiet(string pMaBN, string pMaBA, int pBH, int pToaCon, string pMaCon)
        {
            return objTKChiPhiDieuTriAdapter.GetChungTuChiTiet(pMaBN, pMaBA, pBH, pToaCon, pMaCon);
        }
        /// <summary>
        /// Nine arguments, six of them ints, pass through in declared order.
        /// </summary>
        public DataTable getPhieu02BV(string pMaBN, string pMaBA, int pToaCon, string pMaCon, int pLoaiThuocK, string pMaDV, int pTuNgay, int pDenNgay, int pOnlyToaMo)
        {
            return objTKChiPhiDieuTriAdapter.getPhieu02BV(pMaBN, pMaBA, pToaCon, pMaCon, pLoaiThuocK, pMaDV, pTuNgay, pDenNgay, pOnlyToaMo);
        }
        /// <summary>
        /// The result is whatever table the adapter builds from these five values.
        /// </summary>
        public DataTable GetChungTuChiTiet_Mau02GomTMO(string pMaBN, string pMaBA, int pToaCon, string pMaCon, int pLoaiThuocK)
        {
            return objTKChiPhiDieuTriAdapter.GetChungTuChiTiet_Mau02GomTMO(pMaBN, pMaBA, pToaCon, pMaCon, pLoaiThuocK);
        }
        /// <summary>
        /// Returns the adapter's Hashtable, with keys set by the adapter.
        /// </summary>
        public Hashtable SoLuuTru(string pMaBN, string pMaBA)
        {
            return objTKChiPhiDieuTriAdapter.SoLuuTru(pMaBN, pMaBA);
        }
        // Cộng gộp các TMO trong thời gian điều trị
        public DataTable GetChungTuChiTiet_Mau02TMO(string pMaBN, string pMaBA, int pToaCon, string pMaCon, int pLoaiThuocK)
        {
            // This has the same parameter list as GetChungTuChiTiet_Mau02GomTMO, so only the
            // method name decides which adapter call runs.
            return objTKChiPhiDieuTriAdapter.GetChungTuChiTiet_Mau02TMO(pMaBN, pMaBA, pToaCon, pMaCon, pLoaiThuocK);
        }
        #endregion "End"

        #region "PRINT : MAU03.rpt"
        /// <summary>
        /// iNgay is an int and is forwarded unchanged.
        /// </summary>
        public DataTable GetChiPhiThuocVTTH(string pMaBN, string pMaBA, int iNgay)
        {
            return objTKChiPhiDieuTriAdapter.GetChiPhiThuocVTTH(pMaBN, pMaBA, iNgay);
        }
        public DataTable GetChiPhiCLS(string pMaBN, string pMaBA, int iNgay, int pThongTu37, DateTime pNgayVV)
        {
            return objTKChiPhiDieuTriAdapter.GetChiPhiCLS(pMaBN, pMaBA, iNgay, pThongTu37, pNgayVV);
        }
        /// <summary>
        /// Unlike its neighbours, this takes pMaCon in second place where they take pMaBA.
        /// </summary>
        public DataTable GetChiPhiCLS_BH2(string pMaBN,string pMaCon, int iNgay)
        {
            return objTKChiPhiDieuTriAdapter.GetChiPhiCLS_BH2(pMaBN,pMaCon, iNgay);
        }
        /// <summary>
        /// It has the same shape as GetChiPhiCLS, but the adapter receives pTT37 and pNgayNV
        /// through a separate method.
        /// </summary>
        public DataTable GetChiPhiCLS_BH1_2(string pMaBN, string pMaBA, int iNgay, int pTT37, DateTime pNgayNV)
        {
            return objTKChiPhiDieuTriAdapter.GetChiPhiCLS_BH1_2(pMaBN, pMaBA, iNgay, pTT37, pNgayNV);
        }
        #endregion "End"

        #region "PRINT : MAU05.rpt"
        /// <summary>
        /// It differs from the MAU02 overload taking (string, string, int, int, string) by having
        /// pMaDV in third place and an extra int.
        /// </summary>
        public DataTable GetChungTuChiTiet(string pMaBN, string pMaBA, string pMaDV, int pBH,int pToaCon, string pMaCon)
        {
            return objTKChiPhiDieuTriAdapter.GetChungTuChiTiet(pMaBN, pMaBA, pMaDV, pBH, pToaCon, pMaCon);
        }
        public DataTable GetChungTuChiTiet_Mau02(string pMaBN, string pMaBA, string pMaDV,int pToaCon, string pMaCon,int pLoaiThuocK)
        {
            return objTKChiPhiDieuTriAdapter.GetChungTuChiTiet_Mau02(pMaBN, pMaBA, pMaDV, pToaCon,pMaCon, pLoaiThuocK);
        }
        /// <summary>
        /// With eight arguments, this is the longest GetChungTuChiTiet form; the day range comes
        /// before pBH.
        /// </summary>
        public DataTable GetChungTuChiTiet(string pMaBN, string pMaBA, string pMaDV, int pTuNgay, int pDenNgay, int pBH, int pToaCon, string pMaCon)
        {
            return objTKChiPhiDieuTriAdapter.GetChungTuChiTiet(pMaBN, pMaBA, pMaDV, pTuNgay, pDenNgay, pBH, pToaCon, pMaCon);
        }
        public DataTable GetChungTuChiTiet_Mau02(string pMaBN, string pMaBA, string pMaDV, int pTuNgay, int pDenNgay, int pToaCon, string pMaCon, int pLoaiThuocK)
        {
            return objTKChiPhiDieuTriAdapter.GetChungTuChiTiet_Mau02(pMaBN, pMaBA, pMaDV, pTuNgay, pDenNgay, pToaCon, pMaCon, pLoaiThuocK);
        }
        #endregion "End"

        #region "PRINT: CHUNGTU KHAC 2 - Tra lai sau khi in"
        /// <summary>
        /// Six ints follow the three strings, and all are forwarded in this order.
        /// </summary>
        public DataTable GetChungTuChiTietTrongNgay(string pMaBN, string pMaBA, string pMaDV, int pNgayBD, int pNgayKT, int pBH, int pPhieuIn, int pTheoKhoa, int pToaCon)
        {
            return objTKChiPhiDieuTriAdapter.GetChungTuChiTietTrongNgay(pMaBN, pMaBA, pMaDV, pNgayBD, pNgayKT, pBH, pPhieuIn, pTheoKhoa, pToaCon);
        }
        /// <summary>
        /// pNgay is an int while pThang and pNam are strings, matching the adapter signature.
        /// </summary>
        public DataTable GetChungTuChiTietChuaIn(string pMaBN, string pMaBA, string pMaDV, string pSoHD, int pNgay, string pThang, string pNam)
        {
            return objTKChiPhiDieuTriAdapter.GetChungTuChiTietChuaIn(pMaBN, pMaBA, pMaDV, pSoHD, pNgay, pThang, pNam);
        }
        #endregion "End"

        #region "PRINT: CLS_KHAC2"
        /// <summary>
        /// These overloads repeat the GetChungTuChiTiet print shapes for GetCanLamSang, and the
        /// argument types pick the form.
        /// </summary>
        public DataTable GetCanLamSang(string pMaBN, string pMaBA, int pBH, int pToaCon, string pMaCon)
        {
            return objTKChiPhiDieuTriAdapter.GetCanLamSang(pMaBN, pMaBA, pBH, pToaCon, pMaCon);
        }
        public DataTable GetCanLamSang(string pMaBN, string pMaBA, string pMaDV, int pBH, int pToaCon, string pMaCon)
        {
            return objTKChiPhiDieuTriAdapter.GetCanLamSang(pMaBN, pMaBA, pMaDV, pBH, pToaCon, pMaCon);
        }
        public DataTable GetCanLamSang(string pMaBN, string pMaBA, string pMaDV, int pTuNgay, int pDenNgay, int pBH, int pToaCon, string pMaCon)
        {
            return objTKChiPhiDieuTriAdapter.GetCanLamSang(pMaBN, pMaBA, pMaDV, pTuNgay, pDenNgay, pBH, pToaCon, pMaCon);
        }

        /// <summary>
        /// pChiPhiNT is a string here and is forwarded as given.
        /// </summary>
        public DataTable GetCanLamSang_Mau02(string pMaBN, string pMaBA, int pToaCon, string pMaCon, string pChiPhiNT)
        {
            return objTKChiPhiDieuTriAdapter.GetCanLamSang_Mau02(pMaBN, pMaBA, pToaCon, pMaCon, pChiPhiNT);
        }
        public DataTable GetCanLamSang_Mau02(string pMaBN, string pMaBA, string pMaDV, int pToaCon, string pMaCon, string pChiPhiNT)
        {
            return objTKChiPhiDieuTriAdapter.GetCanLamSang_Mau02(pMaBN, pMaBA, pMaDV, pToaCon, pMaCon, pChiPhiNT);
        }
        public DataTable GetCanLamSang_Mau02(string pMaBN, string pMaBA, string pMaDV, int pTuNgay, int pDenNgay, int pToaCon, string pMaCon, string pChiPhiNT)
        {
            return objTKChiPhiDieuTriAdapter.GetCanLamSang_Mau02(pMaBN, pMaBA, pMaDV, pTuNgay, pDenNgay, pToaCon, pMaCon, pChiPhiNT);
        }

        /// <summary>
        /// The three GetCanLamSangChuyenVien forms have the same parameter lists as the three
        /// GetCanLamSang forms above them.
        /// </summary>
        public DataTable GetCanLamSangChuyenVien(string pMaBN, string pMaBA, int pBH, int pToaCon, string pMaCon)
        {
            return objTKChiPhiDieuTriAdapter.GetCanLamSangChuyenVien(pMaBN, pMaBA, pBH, pToaCon, pMaCon);
        }
        public DataTable GetCanLamSangChuyenVien(string pMaBN, string pMaBA, string pMaDV, int pBH, int pToaCon, string pMaCon)
        {
            return objTKChiPhiDieuTriAdapter.GetCanLamSangChuyenVien(pMaBN, pMaBA, pMaDV, pBH, pToaCon, pMaCon);
        }
        public DataTable GetCanLamSangChuyenVien(string pMaBN, string pMaBA, string pMaDV, int pTuNgay, int pDenNgay, int pBH, int pToaCon, string pMaCon)
        {
            return objTKChiPhiDieuTriAdapter.GetCanLamSangChuyenVien(pMaBN, pMaBA, pMaDV, pTuNgay, pDenNgay, pBH, pToaCon, pMaCon);
        }

        public DataTable GetCanLamSangChuyenVien_Mau02(string pMaBN, string pMaBA, int pToaCon, string pMaCon, string pChiPhiNT)
        {
            return objTKChiPhiDieuTriAdapter.GetCanLamSangChuyenVien_Mau02(pMaBN, pMaBA, pToaCon, pMaCon, pChiPhiNT);
        }
        public DataTable GetCanLamSangChuyenVien_Mau02(string pMaBN, string pMaBA, string pMaDV, int pToaCon, string pMaCon, string pChiPhiNT)
        {
            return objTKChiPhiDieuTriAdapter.GetCanLamSangChuyenVien_Mau02(pMaBN, pMaBA, pMaDV, pToaCon, pMaCon, pChiPhiNT);
        }
        public DataTable GetCanLamSangChuyenVien_Mau02(string pMaBN, string pMaBA, string pMaDV, int pTuNgay, int pDenNgay, int pToaCon, string pMaCon, string pChiPhiNT)
        {
            return objTKChiPhiDieuTriAdapter.GetCanLamSangChuyenVien_Mau02(pMaBN, pMaBA, pMaDV, pTuNgay, pDenNgay, pToaCon, pMaCon, pChiPhiNT);
        }

        /// <summary>
        /// pTamIn sits where GetChungTuChiTietTrongNgay has pPhieuIn, and the rest of the order is
        /// the same.
        /// </summary>
        public DataTable GetCanLamSangTrongNgay(string pMaBN, string pMaBA, string pMaDV, int pNgayBD, int pNgayKT, int pBH, int pTamIn, int pTheoKhoa, int pToaCon)
        {
            return objTKChiPhiDieuTriAdapter.GetCanLamSangTrongNgay(pMaBN,pMaBA, pMaDV, pNgayBD, pNgayKT, pBH, pTamIn, pTheoKhoa, pToaCon);
        }
        /// <summary>
        /// This overload ends with pDaIn and pSoHD, so its order differs from
        /// GetChungTuChiTietChuaIn.
        /// </summary>
        public DataTable GetCanLamSangChuaIn(string pMaBN, string pMaBA, string pMaDV, int pNgayBD, string pThang, string pNam, int pDaIn, string pSoHD)
        {
            return objTKChiPhiDieuTriAdapter.GetCanLamSangChuaIn(pMaBN, pMaBA, pMaDV, pNgayBD, pThang, pNam, pDaIn, pSoHD);
        }
        #endregion "End"

        #region "UPDATE DATA"
        /// <summary>
        /// It returns nothing, so a failure can reach the caller only as an exception from the
        /// adapter.
        /// </summary>
        public void UpdateTamIn(int pTuNgay, int pDenNgay, string pThang, string pNam)
        {
            objTKChiPhiDieuTriAdapter.UpdateTamIn(pTuNgay, pDenNgay, pThang, pNam);
        }
        /// <summary>
        /// pChiTiet is a reference type, so the adapter receives the caller's own DataTable
        /// instance, not a copy.
        /// </summary>
        public void UpdateCLSChuaIn(DataTable pChiTiet, int pNgayIn, string pSoHD, string pMaBN, string pMaBA, string pThang, string pNam)
        {
            objTKChiPhiDieuTriAdapter.UpdateCLSChuaIn(pChiTiet, pNgayIn, pSoHD, pMaBN, pMaBA, pThang, pNam);
        }
        #endregion "End"
        
        #region "Table: BNNOITRUCON"
        /// <summary>
        /// It adds pMaCon to the three identifiers taken by GetBNNoiTru.
        /// </summary>
        public Hashtable GetBNNoiTruCon(string pMaBN, string pMaKB, string pMaBA, string pMaCon)
        {
            return objTKChiPhiDieuTriAdapter.GetBNNoiTruCon(pMaBN, pMaKB, pMaBA, pMaCon);
        }
        #endregion "End BNNOITRUCON"
        #endregion

        #region "TIME's PATIENT"
        /// <summary>
        /// pMaBA comes before pMaBN here, the reverse of most methods in this class.
        /// </summary>
        public Hashtable GetMaxMinNgayHD(string pMaBA, string pMaBN, string pThangKT, string pNamKT)
        {
            return objTKChiPhiDieuTriAdapter.GetMaxMinNgayHD(pMaBA, pMaBN, pThangKT, pNamKT);
        }
        /// <summary>
        /// The same reversed order as GetMaxMinNgayHD, without the month and year strings.
        /// </summary>
        public Hashtable GetMaxMinNgayCD(string pMaBA, string pMaBN)
        {
            return objTKChiPhiDieuTriAdapter.GetMaxMinNgayCD(pMaBA, pMaBN);
        }
        #endregion

        #region "Bộ Y Tế - Thông Tư 15/2010 - Điều 27"
        /// <summary>
        /// The fourth argument is pMaKhoa, where similar methods take pMaCon.
        /// </summary>
        public DataTable GetDulieuTMO(string pMaBN, string pMaBA, int pToaCon, string pMaKhoa, int pTuNgay, int pDenNgay)
        {
            return objTKChiPhiDieuTriAdapter.GetDulieuTMO(pMaBN, pMaBA, pToaCon, pMaKhoa, pTuNgay, pDenNgay);
        }
        /// <summary>
        /// The day range comes last, after pChiPhiNT.
        /// </summary>
        public DataTable GetCLS_ChiPhiNT(string pMaBN, string pMaBA, string pMaDV, int pToaCon, string pMaCon, string pChiPhiNT, int pTuNgay, int pDenNgay)
        {
            return objTKChiPhiDieuTriAdapter.GetCLS_ChiPhiNT(pMaBN, pMaBA, pMaDV, pToaCon, pMaCon, pChiPhiNT, pTuNgay, pDenNgay);
        }
        #endregion

        #region "Thông Tư 39 : BYT"
        /// <summary>
        /// Like GetChiPhiCLS_BH2, this takes pMaCon in place of pMaBA.
        /// </summary>
        public DataTable GetChiPhiThuocVTTH_BH2(string pMaBN,string pMaCon, int iNgay)
        {
            return objTKChiPhiDieuTriAdapter.GetChiPhiThuocVTTH_BH2(pMaBN,pMaCon, iNgay);
        }
        public DataTable GetChiPhiThuocVTTH_BH1_2(string pMaBN, string pMaBA, int iNgay)
        {
            return objTKChiPhiDieuTriAdapter.GetChiPhiThuocVTTH_BH1_2(pMaBN, pMaBA, iNgay);
        }
        /// <summary>
        /// It returns nothing; its effect depends only on what the adapter does with the two
        /// strings.
        /// </summary>
        public void FixBHYT0(string pMaBN, string pMaBA)
        {
            objTKChiPhiDieuTriAdapter.FixBHYT0(pMaBN, pMaBA);
        }
        /// <summary>
        /// The doubles and ints are interleaved with strings, and the bool comes straight from the
        /// adapter.
        /// </summary>
        public bool KiemTraPTThu(double pPtthu, int pTraiTuyen, string pChuCai, string pQuyenLoi, string pMaBN, string pMaBA, double pTienBH, double pTienThu, int pToaCon)
        {
            return objTKChiPhiDieuTriAdapter.KiemTraPTThu(pPtthu, pTraiTuyen, pChuCai, pQuyenLoi, pMaBN, pMaBA, pTienBH, pTienThu, pToaCon);
        }
        /// <summary>
        /// The second parameter is named PMaBA, but it is forwarded in the same position as pMaBA
        /// elsewhere.
        /// </summary>
        public DataTable TongKetChiPhi(string pMaBN, string PMaBA, string pMaKB, string pMaCon, int pToaCon, int pThuocK, string pChiPhiNT)
        {
            return objTKChiPhiDieuTriAdapter.TongKetChiPhi(pMaBN, PMaBA, pMaKB, pMaCon, pToaCon, pThuocK, pChiPhiNT);
        }
        /// <summary>
        /// It takes the same first seven arguments as TongKetChiPhi plus pLoaiTraVe, and returns a
        /// single double in place of a table.
        /// </summary>
        public double getTongCP(string pMaBN, string pMaBA, string pMaKB, string pMaCon, int pToaCon, int pThuocK, string pChiPhiNT, int pLoaiTraVe)
        {
            return objTKChiPhiDieuTriAdapter.getTongCP(pMaBN, pMaBA, pMaKB, pMaCon, pToaCon, pThuocK, pChiPhiNT, pLoaiTraVe);
        }
        /// <summary>
        /// This and the next two methods take the same three strings and return the adapter's bool
        /// unchanged.
        /// </summary>
        public bool SoNgayDT_TT15(string pMaBN, string pMaBA, string pMaKB)
        {
            return objTKChiPhiDieuTriAdapter.SoNgayDT_TT15(pMaBN, pMaBA, pMaKB);
        }
        public bool SoNgayDT_TT39_TT_BYT(string pMaBN, string pMaBA, string pMaKB)
        {
            return objTKChiPhiDieuTriAdapter.SoNgayDT_TT39_TT_BYT(pMaBN, pMaBA, pMaKB);
        }
        public bool getTinhTrangCC(string pMaBN, string pMaBA, string pMaKB)
        {
            return objTKChiPhiDieuTriAdapter.getTinhTrangCC(pMaBN, pMaBA, pMaKB);
        }

        #endregion
    }
}
