/*
 * Builds one _HoiBenhAdapter from five constructor strings and forwards every public method to the
 * adapter method of the same name. Apart from GetTen, the getters take pMaBN and pMaBA, and most
 * also take pMaHSBA. Each getter returns a Hashtable or a DataTable straight from the adapter. The
 * Insert_ methods pass their long argument lists through in declared order and return nothing. No
 * state is kept besides the adapter, and nothing is validated or caught here, so adapter
 * exceptions reach the caller.
 */
using System;
using System.Data;
using System.Collections;
using DataAccess;
using DataAccess.Adapter;

namespace BusinessLogic.Classes
{
	public class _HoiBenh
	{
		private _HoiBenhAdapter objHoiBenhAdapter;

		public _HoiBenh(string pThang, string pNam, string pMaKhoa, string pTaiKhoan, string pTenMay)
		{			
			objHoiBenhAdapter     = new _HoiBenhAdapter(pThang,pNam,pMaKhoa,pTaiKhoan,pTenMay);
		}
        /// <summary>
        /// pSQL is passed through as text unchanged, and the adapter's object is returned uncast.
        /// </summary>
        public Object GetTen(string pSQL)
        {
            return objHoiBenhAdapter.GetTen(pSQL);
        }
        public Hashtable GetHBTSBenh(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objHoiBenhAdapter.GetHBTSBenh(pMaBN,pMaBA, pMaHSBA);
        }
        /// <summary>
        /// The two GetLichSu methods take no pMaHSBA, unlike the other record getters, and return a
        /// DataTable rather than a Hashtable.
        /// </summary>
        public DataTable GetLichSuHoiBenh(string pMaBN, string pMaBA)
        {
            return objHoiBenhAdapter.GetLichSuHoiBenh(pMaBN,pMaBA);
        }
        public Hashtable GetHBQTSinhTruong(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objHoiBenhAdapter.GetHBQTSinhTruong(pMaBN, pMaBA, pMaHSBA);
        }
        public DataTable GetLichSuHBQTSinhTruong(string pMaBN, string pMaBA)
        {
            return objHoiBenhAdapter.GetLichSuHBQTSinhTruong(pMaBN, pMaBA);
        }
        public Hashtable GetHBPhuKhoa(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objHoiBenhAdapter.GetHBPhuKhoa(pMaBN, pMaBA, pMaHSBA);
        }
        public Hashtable GetHBSanKhoa(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objHoiBenhAdapter.GetHBSanKhoa(pMaBN, pMaBA, pMaHSBA);
        }
        /// <summary>
        /// Although it takes the same three keys as GetHBSanKhoa, this method returns a DataTable
        /// rather than a Hashtable.
        /// </summary>
        public DataTable GetHBTSSanKhoa(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objHoiBenhAdapter.GetHBTSSanKhoa(pMaBN, pMaBA, pMaHSBA);
        }
        /// <summary>
        /// Besides the record's own pMaBN and pMaBA, this takes pMaBNMe and then pMaBAMe, before
        /// pMaHSBA. GetHBHoiSinh uses the same order.
        /// </summary>
        public Hashtable GetHBTreSoSinh(string pMaBN, string pMaBA, string pMaBNMe, string pMaBAMe, string pMaHSBA)
        {
            return objHoiBenhAdapter.GetHBTreSoSinh(pMaBN, pMaBA, pMaBNMe, pMaBAMe, pMaHSBA);
        }
        public Hashtable GetHBHoiSinh(string pMaBN, string pMaBA, string pMaBNMe, string pMaBAMe, string pMaHSBA)
        {
            return objHoiBenhAdapter.GetHBHoiSinh(pMaBN, pMaBA, pMaBNMe, pMaBAMe, pMaHSBA);
        }
        public Hashtable GetHBCNSinhHoat(string pMaBN, string pMaBA, string pMaHSBA)
        {
            return objHoiBenhAdapter.GetHBCNSinhHoat(pMaBN, pMaBA, pMaHSBA);
        }
        /// <summary>
        /// pDiUng through pKhac are seven consecutive ints, so their order must match the adapter's
        /// exactly or values land in the wrong fields without a compile error. pThoiGian is a
        /// second DateTime besides pNgayBA, and PTSGiaDinh keeps its capitalised name.
        /// </summary>
        public void Insert_HBTSBenh(string pMaBN, string pMaKB, string pMaBA
            , string pLyDoVV, int pNgayBenh, string pQTBenhLy, string pTSBanThan, int pDiUng, int pMaTuy, int pRuouBia, int pThuocLa, int pThuocLao, int pKhac
            , string PTSGiaDinh, string pMaNV, DateTime pNgayBA, string pMaHSBA, string pLuuHanh, string pNoiCT, DateTime pThoiGian, string pMoiSinh, string pGhiChu)
        {
            objHoiBenhAdapter.Insert_HBTSBenh(pMaBN, pMaKB, pMaBA
                , pLyDoVV, pNgayBenh, pQTBenhLy, pTSBanThan, pDiUng, pMaTuy, pRuouBia, pThuocLa, pThuocLao, pKhac
                , PTSGiaDinh, pMaNV, pNgayBA, pMaHSBA,pLuuHanh,pNoiCT,pThoiGian,pMoiSinh,pGhiChu);  
        }
        /// <summary>
        /// Thirty-three arguments go through in declared order. pLao through pTCKhac are seven
        /// consecutive ints, and pTinhThan through pChamSoc mix strings with the int pCaiSua, so a
        /// shift in either run still compiles.
        /// </summary>
        public void Insert_HBQTSinhTruong(string pMaBN, string pMaKB, string pMaBA
            , string pLyDoVV, int pNgayBenh, string pQTBenhLy, string pTSBanThan, string pTSGiaDinh
            , int pTTCon, string pTienThai, string TTKhiSinh, int pCanNangLS, int DiTatLS, string pMaICDDT, string pKQCDoanDT
            , string pTinhThan, string pVanDong, string pBenhKhac, string pNuoiDuong, int pCaiSua, string pChamSoc
            , string pTiemChung, int pLao, int pBaiLiet, int pSoi, int pHoGa, int pUonVan, int pBachHau, int pTCKhac, string pBenhDTC
            , string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            objHoiBenhAdapter.Insert_HBQTSinhTruong(pMaBN, pMaKB, pMaBA
                , pLyDoVV, pNgayBenh, pQTBenhLy, pTSBanThan, pTSGiaDinh
                , pTTCon, pTienThai, TTKhiSinh, pCanNangLS, DiTatLS, pMaICDDT, pKQCDoanDT
                , pTinhThan, pVanDong, pBenhKhac, pNuoiDuong, pCaiSua, pChamSoc
                , pTiemChung, pLao, pBaiLiet, pSoi, pHoGa, pUonVan, pBachHau, pTCKhac, pBenhDTC
                , pMaNV, pNgayBA, pMaHSBA);
        }
        /// <summary>
        /// Carries four DateTime values (pNgayCuoi, pNgayLGD, pNgayHK, pNgayBA) interleaved with
        /// ints. Each is passed through as given, so a default DateTime from a caller reaches the
        /// adapter unchanged.
        /// </summary>
        public void Insert_HBPhuKhoa(string pMaBN, string pMaKB, string pMaBA
            , string pLyDoVV, int pNgayBenh, string pQTBenhLy, string pTSBanThan, string pTSGiaDinh, int pTuoi
            , string pTCKinh, int pChuKy, int pSoNgay, string pLuongKinh
            , DateTime pNgayCuoi, int pDauBung, int ThoiDiem, DateTime pNgayLGD, int pTuoiLGD, DateTime pNgayHK, int pTuoiHK
            , string pBenhDDT, string pTienThai, string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            objHoiBenhAdapter.Insert_HBPhuKhoa(pMaBN, pMaKB, pMaBA
                , pLyDoVV, pNgayBenh, pQTBenhLy, pTSBanThan, pTSGiaDinh, pTuoi
                , pTCKinh, pChuKy, pSoNgay, pLuongKinh
                , pNgayCuoi, pDauBung, ThoiDiem, pNgayLGD, pTuoiLGD, pNgayHK, pTuoiHK
                , pBenhDDT, pTienThai, pMaNV, pNgayBA, pMaHSBA);
        }      
        /// <summary>
        /// Besides Insert_HBHoiSinh, this is the only insert that carries a DataTable: pTableTS,
        /// passed last. Only the table reference goes to the adapter, so whatever it reads or
        /// changes is the caller's own table.
        /// </summary>
        public void Insert_HBSanKhoa(string pMaBN, string pMaKB, string pMaBA
            , string pLyDoVV, int pNgayBenh, string pTSBanThan, string pTSGiaDinh
            , DateTime pNgayBDK, DateTime pNgayKTK, int pTuoiThai, string pNoiKT
            , int pTiemPUV, int pSoLanTiem, DateTime pNgayCD, string pDauHieu, string pChuyenBien, DateTime pNamCK, int pTuoi, string pTCKinh, int pChuKy, int pSoNgay, string pLuongKinh
            , DateTime pNgayLGD, int pTuoiGD, string pBenhDDT, string pMaNV, DateTime pNgayBA, string pMaHSBA,DataTable pTableTS)
        {
            objHoiBenhAdapter.Insert_HBSanKhoa(pMaBN, pMaKB, pMaBA
                , pLyDoVV, pNgayBenh, pTSBanThan, pTSGiaDinh
                , pNgayBDK, pNgayKTK, pTuoiThai, pNoiKT
                , pTiemPUV, pSoLanTiem, pNgayCD, pDauHieu, pChuyenBien, pNamCK, pTuoi, pTCKinh, pChuKy, pSoNgay, pLuongKinh
                , pNgayLGD, pTuoiGD, pBenhDDT, pMaNV, pNgayBA, pMaHSBA, pTableTS);
        }
        /// <summary>
        /// Takes pMaBAMe before pMaBNMe, the reverse of Insert_HBHoiSinh and both getters. Swapping
        /// them compiles because both are strings, so callers must follow this method's own order.
        /// </summary>
        public void Insert_HBTreSoSinh(string pMaBN, string pMaKB, string pMaBA, string pMaBAMe,string pMaBNMe
            , string pLyDoVV, int pNgayBenh, DateTime pNgayOV, string pMauSac, int pCachDe, DateTime pNgayDe, string pLyDoCT, int pTinhTrang, DateTime pNgaySinh, int pApGar1, int pApGar5, int pApGar10, int pCanNang
            , string pMaNV, string pTenNV, string pChucDanh, string pDinhDuong, string pMaBS, DateTime pNgayBA, string pMaHSBA)
        {
            // pApGar1, pApGar5, pApGar10 and pCanNang are four consecutive ints passed in place.
            // pMaNV, pTenNV, pChucDanh, pDinhDuong and pMaBS are five consecutive strings.
            objHoiBenhAdapter.Insert_HBTreSoSinh(pMaBN, pMaKB, pMaBA, pMaBAMe, pMaBNMe
                , pLyDoVV, pNgayBenh, pNgayOV, pMauSac, pCachDe, pNgayDe, pLyDoCT, pTinhTrang, pNgaySinh,pApGar1, pApGar5, pApGar10, pCanNang
                , pMaNV, pTenNV, pChucDanh, pDinhDuong, pMaBS, pNgayBA, pMaHSBA);
        }
        /// <summary>
        /// pTableHS carries the rows to save and is handed over by reference. Here pMaBNMe comes
        /// before pMaBAMe.
        /// </summary>
        public void Insert_HBHoiSinh(string pMaBN, string pMaKB, string pMaBA, string pMaBNMe, string pMaBAMe, DataTable pTableHS, DateTime pNgayBA, string pMaHSBA)
        {
            objHoiBenhAdapter.Insert_HBHoiSinh(pMaBN, pMaKB, pMaBA, pMaBNMe, pMaBAMe, pTableHS, pNgayBA, pMaHSBA);
        }
        /// <summary>
        /// pAnUong through pDungCuTG are twelve consecutive ints, so each one's position must match
        /// the adapter's list exactly.
        /// </summary>
        public void Insert_HBCNSinhHoat(string pMaBN, string pMaKB, string pMaBA
            ,int pAnUong,int pChaiToc,int pDanhRang,int pTam,int pMacQA,int pDiVS,int pNamNS,int pNamNN,int pDungNgoi,int pTuSanDL,int pKhaNangDC
            ,int pDungCuTG,string pMaNV, DateTime pNgayBA, string pMaHSBA)
        {
            objHoiBenhAdapter.Insert_HBCNSinhHoat(pMaBN, pMaKB, pMaBA
              , pAnUong, pChaiToc, pDanhRang, pTam, pMacQA, pDiVS, pNamNS, pNamNN, pDungNgoi, pTuSanDL, pKhaNangDC
              , pDungCuTG, pMaNV, pNgayBA, pMaHSBA);
        }
    }
}
