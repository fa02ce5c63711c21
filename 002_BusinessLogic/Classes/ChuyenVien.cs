/*
 * Forwards every call to one ChuyenVienAdapter built in the constructor and adds no logic of its
 * own. Each method passes its arguments in declaration order and returns whatever the adapter
 * returns. The ten constructor values reach the adapter only once, and this class offers no way to
 * change them, so a caller needing other context must build a new ChuyenVien. Lookups come back as
 * Hashtable, DataTable or object. The write methods return nothing, so a caller has no result
 * value to check.
 */
namespace BusinessLogic.Classes
{
    using DataAccess;
    using DataAccess.Adapter;
    using System;
    using System.Collections;
    using System.Data;

    public class ChuyenVien
    {
        /// <summary>
        /// Assigned only in the constructor and never reassigned in this class, so every method
        /// works against the same adapter and the context it was built with.
        /// </summary>
        private ChuyenVienAdapter objChuyenVienAdapter;

        /// <summary>
        /// The ten values go to the adapter once. Eight of them (pMaBN, pMaBA, pMaKB, pNoiTru,
        /// pTaiKhoan, pTenMay, pThangKT, pNamKT) are also parameters of Insert, AddNew and
        /// UpdateExist, which pass their own arguments separately. The two sets are independent, so
        /// nothing here keeps them equal.
        /// </summary>
        public ChuyenVien(string pThang, string pThangKT, string pNamKT, string pMaBN, string pMaBA, string pMaKB, string pTaiKhoan, string pTenMay, string pMaHSBA, int pNoiTru)
        {
            this.objChuyenVienAdapter = new ChuyenVienAdapter(pThang, pThangKT, pNamKT, pMaBN, pMaBA, pMaKB, pTaiKhoan, pTenMay, pMaHSBA, pNoiTru);
        }

        /// <summary>
        /// The adapter's value comes back typed as object, so callers must cast it themselves.
        /// </summary>
        public object GetNgayHienTaiServer()
        {
            return this.objChuyenVienAdapter.GetNgayHienTaiServer();
        }

        /// <summary>
        /// pSQL is passed through untouched; this class neither builds nor inspects it, and the
        /// result is an untyped object.
        /// </summary>
        public object GetTen(string pSQL)
        {
            return this.objChuyenVienAdapter.GetTen(pSQL);
        }

        /// <summary>
        /// Takes no arguments, so whatever the adapter checks can only come from its constructor
        /// state or its own lookups.
        /// </summary>
        public bool CheckBVChuyenVien()
        {
            return this.objChuyenVienAdapter.CheckBVChuyenVien();
        }

        /// <summary>
        /// ploaicv and pCV are two adjacent ints forwarded in that order; swapping them at a call
        /// site still compiles.
        /// </summary>
        public Hashtable GetInfo(int ploaicv, int pCV)
        {
            return this.objChuyenVienAdapter.GetInfo(ploaicv, pCV);
        }
        public Hashtable GetTenBV(string pMaBV)
        {
            return this.objChuyenVienAdapter.GetTenBV(pMaBV);
        }
        public Hashtable GetLyDoCV(string pMaLD)
        {
            return this.objChuyenVienAdapter.GetLyDoCV(pMaLD);
        }

        /// <summary>
        /// GetThuoc, GetThuoc_PTTT, GetCLS_NoNPTTT and GetCLS take no filter arguments. Any row
        /// selection therefore comes from the adapter's constructor state or its own query.
        /// </summary>
        public DataTable GetThuoc()
        {
            return this.objChuyenVienAdapter.GetThuoc();
        }

        public DataTable GetThuoc_PTTT()
        {
            return this.objChuyenVienAdapter.GetThuoc_PTTT();
        }

        public DataTable GetCLS_NoNPTTT()
        {
            return this.objChuyenVienAdapter.GetCLS_NoNPTTT();
        }

        public DataTable GetCLS()
        {
            return this.objChuyenVienAdapter.GetCLS();
        }


        

        /// <summary>
        /// Forwards 35 values in declaration order. It differs from AddNew only by the extra int
        /// iCV placed after pDuDK. Because pTuyenCMKT, pDuDK, iCV and pGiatri1nam are adjacent
        /// ints, a misplaced argument compiles without warning and reaches the adapter as is.
        /// </summary>
        public void Insert(string pMaBN, string pMaBA, string pMaKB, int pNoiTru, string pMaICD, string pKQCDoan, DateTime pNgayCV,
                           string pMaBV, string pLyDo, string pMaLD, string pPhuongTien, string pMaNVC, string pDauHieuLS,
                           string pTinhTrang, string pMaNV, string pTaiKhoan, string pTenMay, string pThangKT, string pNamKT, 
                            string pMaDV, string pBuong, string pGiuong, int pTuyen, string pXetNghiem, string pThuoc, string pSoCV, 
                            int pLyDoCT, int pHinhThucCT, int pKQDT,string pHuongDT,int pTuyenCMKT,int pDuDK,int iCV, int pGiatri1nam, string pPhuongPhapTT)
        {
            this.objChuyenVienAdapter.Insert(pMaBN, pMaBA, pMaKB, pNoiTru, pMaICD, pKQCDoan, pNgayCV,pMaBV, pLyDo, pMaLD, pPhuongTien, pMaNVC, pDauHieuLS, pTinhTrang,
                                             pMaNV, pTaiKhoan, pTenMay, pThangKT, pNamKT, pMaDV, pBuong, pGiuong, pTuyen, pXetNghiem, pThuoc, pSoCV, pLyDoCT, pHinhThucCT,
                                             pKQDT, pHuongDT, pTuyenCMKT, pDuDK,iCV, pGiatri1nam, pPhuongPhapTT);
        }

        /// <summary>
        /// Same list as Insert without iCV, so 34 values are forwarded; a caller moving from Insert
        /// to AddNew must drop exactly that one int between pDuDK and pGiatri1nam.
        /// </summary>
        public void AddNew(string pMaBN, string pMaBA, string pMaKB, int pNoiTru, string pMaICD, string pKQCDoan, DateTime pNgayCV,
                           string pMaBV, string pLyDo, string pMaLD, string pPhuongTien, string pMaNVC, string pDauHieuLS,
                           string pTinhTrang, string pMaNV, string pTaiKhoan, string pTenMay, string pThangKT, string pNamKT,
                            string pMaDV, string pBuong, string pGiuong, int pTuyen, string pXetNghiem, string pThuoc, string pSoCV,
                            int pLyDoCT, int pHinhThucCT, int pKQDT, string pHuongDT, int pTuyenCMKT, int pDuDK, int pGiatri1nam, string pPhuongPhapTT)
        {
            this.objChuyenVienAdapter.AddNew(pMaBN, pMaBA, pMaKB, pNoiTru, pMaICD, pKQCDoan, pNgayCV, pMaBV, pLyDo, pMaLD, pPhuongTien, pMaNVC, pDauHieuLS, pTinhTrang,
                                             pMaNV, pTaiKhoan, pTenMay, pThangKT, pNamKT, pMaDV, pBuong, pGiuong, pTuyen, pXetNghiem, pThuoc, pSoCV, pLyDoCT, pHinhThucCT,
                                             pKQDT, pHuongDT, pTuyenCMKT, pDuDK, pGiatri1nam, pPhuongPhapTT);
        }

        /// <summary>
        /// Same list as AddNew but without pSoCV, giving 33 values. The adapter gets no record
        /// number from this method, only the key and field values listed here.
        /// </summary>
        public void UpdateExist(string pMaBN, string pMaBA, string pMaKB, int pNoiTru, string pMaICD, string pKQCDoan, DateTime pNgayCV,
                                string pMaBV, string pLyDo, string pMaLD, string pPhuongTien, string pMaNVC, string pDauHieuLS, string pTinhTrang, string pMaNV,
                                string pTaiKhoan, string pTenMay, string pThangKT, string pNamKT, string pMaDV, string pBuong, string pGiuong, int pTuyen,
                                string pXetNghiem, string pThuoc, int pLyDoCT, int pHinhThucCT, int pKQDT, string pHuongDT, int pTuyenCMKT, int pDuDK, int pGiatri1nam, string pPhuongPhapTT)
        {
            this.objChuyenVienAdapter.UpdateExist(pMaBN, pMaBA, pMaKB, pNoiTru, pMaICD, pKQCDoan, pNgayCV, pMaBV, pLyDo, pMaLD, pPhuongTien, pMaNVC, pDauHieuLS, pTinhTrang,
                                                  pMaNV, pTaiKhoan, pTenMay, pThangKT, pNamKT, pMaDV, pBuong, pGiuong, pTuyen, pXetNghiem, pThuoc, pLyDoCT, pHinhThucCT,
                                                  pKQDT, pHuongDT, pTuyenCMKT, pDuDK, pGiatri1nam, pPhuongPhapTT);
        }

        /// <summary>
        /// Unlike DelChuyenVienTam, this takes iCV as a fifth argument. pNgayXoa comes from the
        /// caller; this class does not fill it in from GetNgayHienTaiServer.
        /// </summary>
        public void DelChuyenVien(string pMaBN, string pMaBA, string pSoCV, DateTime pNgayXoa, int iCV)
        {
            this.objChuyenVienAdapter.DelChuyenVien(pMaBN, pMaBA, pSoCV, pNgayXoa, iCV);
        }


        public void DelChuyenVienTam(string pMaBN, string pMaBA, string pSoCV, DateTime pNgayXoa)
        {
            this.objChuyenVienAdapter.DelChuyenVienTam(pMaBN, pMaBA, pSoCV, pNgayXoa);
        }
        

        /// <summary>
        /// Read counterpart keyed by pMaBN, pMaBA and pNoiTru; the DataTable is returned as the
        /// adapter builds it.
        /// </summary>
        public DataTable ChuyenVienTam(string pMaBN, string pMaBA, int pNoiTru)
        {
            return this.objChuyenVienAdapter.ChuyenVienTam(pMaBN, pMaBA, pNoiTru);
        }
        

        /// <summary>
        /// pTable is a table name chosen by the caller. It is passed on with the two keys, with no
        /// validation in this class, and the bool comes straight from the adapter.
        /// </summary>
        public bool KiemTraTonTai(string pTable, string pMaBN, string pMaBA)
        {
            return this.objChuyenVienAdapter.KiemTraTonTai(pTable, pMaBN, pMaBA);
        }

        /// <summary>
        /// Keyed by pMaBN and pMaBA alone, with no date or number argument.
        /// </summary>
        public void DelChuyenTiep(string pMaBN, string pMaBA)
        {
            this.objChuyenVienAdapter.DelChuyenTiep(pMaBN, pMaBA);
        }


        /// <summary>
        /// Takes 39 arguments, identical in type and order to UpdateChuyenTiep, so one argument
        /// list serves both calls. The four pthuocN/psoluongN pairs are fixed slots, so a fifth
        /// pair cannot be passed through this method.
        /// </summary>
        public void InsertChuyenTiep(string pMaBN, string pMaBA, string pmanv, string ptinhtrang,
                                    string plydo, string pnoinhan, DateTime pngaychuyen, DateTime pngaychamsoc,
                                    int parv, string parvls, string parvcd4, string parvlym, string parvcn, string ppdbd, DateTime ppdbdtu, DateTime pcottu, DateTime pcotden, string pchandoan,
                                    string pbk, string ppdsd, DateTime ppdsdtu, DateTime ppdsdden, int pgdls, string pbenhly,
                                    string pluuy, string pcd4, string plym, string phb, string palt, DateTime parvtu,
                                    DateTime parvden, string pthuoc1, int psoluong1, string pthuoc2, int psoluong2, string pthuoc3,
                                    int psoluong3, string pthuoc4, int psoluong4)
        {
            // Several DateTime values sit side by side (ppdbdtu, pcottu, pcotden; ppdsdtu,
            // ppdsdden; parvtu, parvden), so swapped dates compile and reach the adapter
            // unchanged.
            this.objChuyenVienAdapter.InsertChuyenTiep(pMaBN, pMaBA, pmanv, ptinhtrang,
                                                      plydo, pnoinhan, pngaychuyen, pngaychamsoc,
                                                      parv, parvls, parvcd4, parvlym, parvcn, ppdbd, ppdbdtu, pcottu, pcotden, pchandoan,
                                                      pbk, ppdsd, ppdsdtu, ppdsdden, pgdls, pbenhly,
                                                      pluuy, pcd4, plym, phb, palt, parvtu,
                                                      parvden, pthuoc1, psoluong1, pthuoc2, psoluong2, pthuoc3,
                                                      psoluong3, pthuoc4, psoluong4);
        }

        /// <summary>
        /// Mirror of InsertChuyenTiep with the same 39 arguments; only the adapter method called
        /// differs.
        /// </summary>
        public void UpdateChuyenTiep(string pMaBN, string pMaBA, string pmanv, string ptinhtrang,
                                    string plydo, string pnoinhan, DateTime pngaychuyen, DateTime pngaychamsoc,
                                    int parv, string parvls, string parvcd4, string parvlym, string parvcn, string ppdbd, DateTime ppdbdtu, DateTime pcottu, DateTime pcotden, string pchandoan,
                                    string pbk, string ppdsd, DateTime ppdsdtu, DateTime ppdsdden, int pgdls, string pbenhly,
                                    string pluuy, string pcd4, string plym, string phb, string palt, DateTime parvtu,
                                    DateTime parvden, string pthuoc1, int psoluong1, string pthuoc2, int psoluong2, string pthuoc3,
                                    int psoluong3, string pthuoc4, int psoluong4)
        {
            this.objChuyenVienAdapter.UpdateChuyenTiep(pMaBN, pMaBA, pmanv, ptinhtrang,
                                                       plydo, pnoinhan, pngaychuyen, pngaychamsoc,
                                                       parv, parvls, parvcd4, parvlym, parvcn, ppdbd, ppdbdtu, pcottu, pcotden, pchandoan,
                                                       pbk, ppdsd, ppdsdtu, ppdsdden, pgdls, pbenhly,
                                                       pluuy, pcd4, plym, phb, palt, parvtu,
                                                       parvden, pthuoc1, psoluong1, pthuoc2, psoluong2, pthuoc3,
                                                       psoluong3, pthuoc4, psoluong4);
        }

        /// <summary>
        /// Read side of the ChuyenTiep methods, keyed by the same pMaBN and pMaBA as
        /// InsertChuyenTiep and DelChuyenTiep. The Hashtable keys are whatever the adapter puts in.
        /// </summary>
        public Hashtable htChuyenTiep(string pMaBN, string pMaBA)
        {
            return this.objChuyenVienAdapter.htChuyenTiep(pMaBN, pMaBA);
        }

        /// <summary>
        /// Keyed by pMaBN and pMaKB rather than pMaBA, unlike the ChuyenTiep methods.
        /// </summary>
        public Hashtable htHuyetAp(string pMaBN, string pMaKB)
        {
            return this.objChuyenVienAdapter.htHuyetAp(pMaBN, pMaKB);
        }

        /// <summary>
        /// Single-key lookup by pMaDT, independent of the constructor's patient values at this
        /// level.
        /// </summary>
        public Hashtable htDoiTuong(string pMaDT)
        {
            return this.objChuyenVienAdapter.htDoiTuong(pMaDT);
        }

        /// <summary>
        /// lấy thông tin giấy cam kết chuyển viện
        /// </summary>
        public Hashtable getGiayCamKetChuyenVien(string pMaBN, string pMaBA, string pMaKB)
        {
            // Returns the adapter's Hashtable as is. updateGiayCamKetChuyenVien below writes back
            // using the same three keys plus pla_nguoi_benh.
            return this.objChuyenVienAdapter.getGiayCamKetChuyenVien(pMaBN, pMaBA, pMaKB);
        }
        public void updateGiayCamKetChuyenVien(string pMaBN, string pMaBA, string pMaKB, int pla_nguoi_benh)
        {
            // pla_nguoi_benh is an int forwarded unchanged, and any rule on its allowed values
            // lives in the adapter.
            this.objChuyenVienAdapter.updateGiayCamKetChuyenVien(pMaBN, pMaBA, pMaKB, pla_nguoi_benh);
        }

        /// <summary>
        /// lấy thông tin giấy CUNG CẤP THÔNG TIN - DÀNH CHO BỆNH ÁN NỘI TRÚ (Mẫu 23 - TT 54)
        /// </summary>
        public Hashtable getCungCapThongTin_NoiTru(string pMaBN, string pMaBA, string pMaKB)
        {
            // Keyed like getGiayCamKetChuyenVien; updateCungCapThongTin_NoiTru is the matching
            // write with the same three leading keys.
            return this.objChuyenVienAdapter.getCungCapThongTin_NoiTru(pMaBN, pMaBA, pMaKB);
        }

        /// <summary>
        /// getGioiTinh, getBanSao, getBanSao_TheBHYT, getTinhTrangPhauThuat and getPhuongPhapPT
        /// take no arguments and return the adapter's tables unchanged.
        /// </summary>
        public DataTable getGioiTinh()
        {
            return this.objChuyenVienAdapter.getGioiTinh();
        }

        public DataTable getBanSao()
        {
            return this.objChuyenVienAdapter.getBanSao();
        }

        public DataTable getBanSao_TheBHYT()
        {
            return this.objChuyenVienAdapter.getBanSao_TheBHYT();
        }

        public DataTable getTinhTrangPhauThuat()
        {
            return this.objChuyenVienAdapter.getTinhTrangPhauThuat();
        }

        public DataTable getPhuongPhapPT()
        {
            return this.objChuyenVienAdapter.getPhuongPhapPT();
        }

        /// <summary>
        /// update thông tin giấy CUNG CẤP THÔNG TIN - DÀNH CHO BỆNH ÁN NỘI TRÚ (Mẫu 23 - TT 54)
        /// </summary>
        public void updateCungCapThongTin_NoiTru(string pMaBN, string pMaBA, string pMaKB, int bansao_cccd, int the_bhyt, int giay_cv, string giay_to_khac)
        {
            // bansao_cccd, the_bhyt and giay_cv are three adjacent ints, so mixing up their order
            // raises no compile error. giay_to_khac is the only string after the keys.
            this.objChuyenVienAdapter.updateCungCapThongTin_NoiTru(pMaBN, pMaBA, pMaKB, bansao_cccd, the_bhyt, giay_cv, giay_to_khac);
        }


        /// <summary>
        /// lấy thông tin giấy CAM KẾT ĐƯỢC PHẪU THUẬT, THỦ THUẬT, SINH THIẾT, NỘI SOI (DÀNH CHO BỆNH ÁN NỘI TRÚ)
        /// </summary>
        public Hashtable getGiay_CamKet_phauThuat(string pID, string pMaBN, string pMaBA, string pMaKB)
        {
            // pID comes before the three keys shared with the other forms. The read and the
            // matching update take the same four leading arguments in the same order.
            return this.objChuyenVienAdapter.getGiay_CamKet_phauThuat(pID, pMaBN, pMaBA, pMaKB);
        }

        /// <summary>
        /// update thông tin giấy CAM KẾT ĐƯỢC PHẪU THUẬT, THỦ THUẬT, SINH THIẾT, NỘI SOI (DÀNH CHO BỆNH ÁN NỘI TRÚ)
        /// </summary>
        public void updateGiay_CamKet_phauThuat(string pID, string pMaBN, string pMaBA, string pMaKB, int tinhhinhpt, string manv_bspt, string manv_bsgm, string vande_lienquan, string ketqua_sau_phauthuat, int phuongphap_phauthuat, string phuongphap_gayme, int dieutri_ngoai_phauthuat, string dieutri_ngoaipt_cuthe, string taibien_phauthuat, string taibien_khac, string noidung_danghe)
        {
            // Sixteen arguments forwarded in order. After the keys, only tinhhinhpt,
            // phuongphap_phauthuat and dieutri_ngoai_phauthuat are ints. The adjacent strings
            // manv_bspt, manv_bsgm, vande_lienquan and ketqua_sau_phauthuat can be swapped without
            // a compile error.
            this.objChuyenVienAdapter.updateGiay_CamKet_phauThuat(pID, pMaBN, pMaBA, pMaKB, tinhhinhpt, manv_bspt, manv_bsgm, vande_lienquan, ketqua_sau_phauthuat, phuongphap_phauthuat, phuongphap_gayme, dieutri_ngoai_phauthuat, dieutri_ngoaipt_cuthe, taibien_phauthuat, taibien_khac, noidung_danghe);
        }

        public int[] stringToArray(string input, char separator)
        {
            // stringToArray, arrayToString and createArrayFromInput do no work here. The
            // conversions and the use of elementCount all happen in the adapter, so handling of
            // empty or malformed input is defined there.
            return this.objChuyenVienAdapter.stringToArray(input, separator);
        }

        public string arrayToString(int[] input, char separator)
        {
            return this.objChuyenVienAdapter.arrayToString(input, separator);
        }

        public int[] createArrayFromInput(string input, int elementCount, char separator)
        {
            return this.objChuyenVienAdapter.createArrayFromInput(input, elementCount, separator);
        }
       


        /// <summary>
        /// lấy thông tin THỦ THUẬT-CHUYỂN TUYẾN
        /// </summary>
        public Hashtable getThuThuat_ChuyenTuyen(string pMaBN, string pMaBA, string pMaKB)
        {
            // Keyed by the same pMaBN, pMaBA and pMaKB as the other form reads; the Hashtable
            // comes back unchanged.
            return this.objChuyenVienAdapter.getThuThuat_ChuyenTuyen(pMaBN, pMaBA, pMaKB);
        }

        /// <summary>
        /// lấy danh sách thủ thuật đã thực hiện cho mục THỦ THUẬT - PHẪU THUẬT, SINH THIẾT, NỘI SOI ĐÃ LÀM
        /// </summary>
        public DataTable getThuThuatDaThucHien()
        {
            // Takes no patient key, so any filtering by patient is left to the adapter.
            return this.objChuyenVienAdapter.getThuThuatDaThucHien();
        }


        /// <summary>
        /// lấy thông tin giấy xác nhận điều trị (TT25)
        /// </summary>
        public Hashtable getGiayXacNhanDieuTri_TT25(string pMaBN, string pMaBA, string pMaKB)
        {
            // Read half of a pair with updateGiayXacNhanDieuTri_TT25, which uses the same three
            // keys.
            return this.objChuyenVienAdapter.getGiayXacNhanDieuTri_TT25(pMaBN, pMaBA, pMaKB);
        }
        /// <summary>
        /// update thông tin giấy xác nhận điều trị (TT25)
        /// </summary>
        public void updateGiayXacNhanDieuTri_TT25(string pMaBN, string pMaBA, string pMaKB, string pTinhTrang, string pGhiChu, string pKetLuan)
        {
            // pTinhTrang, pGhiChu and pKetLuan are three adjacent strings forwarded in this order,
            // so swapped values still compile.
            this.objChuyenVienAdapter.updateGiayXacNhanDieuTri_TT25(pMaBN, pMaBA, pMaKB, pTinhTrang, pGhiChu, pKetLuan);
        }
        
    }
}
