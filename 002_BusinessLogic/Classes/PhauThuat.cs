/*
 * Wraps one PhauThuatAdapter, built from the constructor's eight context values, and forwards
 * every call to it with no checks or conversion. The calls group into reads that return a
 * Hashtable or DataTable, and Insert, Insert_LayLaiPT, Update and Delete for the main record.
 * AddEkip, DelEkip, DelAllEkip and GetEkip handle the rows tied to a pMaEkip code. Because the
 * adapter is fixed at construction, a different context needs a new instance, and any exception or
 * false result comes from the adapter.
 */
using System;
using DataAccess.Adapter;
using System.Data;

namespace BusinessLogic.Classes
{
    public class PhauThuat
    {
        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        private PhauThuatAdapter objPhauThuatAdapter;

        public PhauThuat(string pThang, string pMaDV, string pMaBN, string pMaBA, string pMaKB, string pTaiKhoan, string pTenMay, string pMaHSBA)
        {
            objPhauThuatAdapter = new PhauThuatAdapter(pThang, pMaDV, pMaBN, pMaBA, pMaKB, pTaiKhoan, pTenMay, pMaHSBA);
        }
        /// <summary>
        /// The parameterless overload takes no keys; the other passes pMaEK, pMaBN, pMaBA and
        /// pMaCLS explicitly.
        /// </summary>
        public System.Collections.Hashtable GetPhauThuatBN()
        {
            return objPhauThuatAdapter.GetPhauThuatBN();
        }
        public System.Collections.Hashtable GetPhauThuatBN(string pMaEK, string pMaBN,string pMaBA,string pMaCLS)
        {
            return objPhauThuatAdapter.GetPhauThuatBN(pMaEK, pMaBN, pMaBA, pMaCLS);
        }
        /// <summary>
        /// pLoaiPT, pNgayRC and pNgayCC are typed object, so any value compiles and reaches the
        /// adapter as given. The argument order must match the adapter's list exactly, since many
        /// neighbouring parameters are strings and a swap would compile without error.
        /// </summary>
        public void Insert(string pMaBN, string pMaBA, string pMaKB, string pMaPT, object pLoaiPT, string pMaST, DateTime pNgayBD, DateTime pNgayKT, string pMaICD, string pKQCDoan, string pMaICDT, string pKQCDoanT, string pMaICDS, string pKQCDoanS, int pTinhHinhPT, string pMaPPVC, string pMaBSPT, string pMaBSVC, string pViTri, string pLuocDo, string pDanLuu, string pBac, object pNgayRC, object pNgayCC, string pKhac, string pTrinhTu, string pMaEkip, string pMaTB, string pMaTGTV, DateTime pNgayKCB, string pPath, string pICDPT, string pICDPS, string pKQCDPT, string pKQCDPS, string pNhomMau, string pRh, DataTable dtEK, string pMaMay, string pThangKT, string pNamKT, string pGhiChu)
        {
            objPhauThuatAdapter.Insert(pMaBN, pMaBA, pMaKB, pMaPT, pLoaiPT, pMaST, pNgayBD, pNgayKT,pMaICD, pKQCDoan, pMaICDT, pKQCDoanT, pMaICDS, pKQCDoanS, pTinhHinhPT, pMaPPVC, pMaBSPT, pMaBSVC, pViTri, pLuocDo, pDanLuu, pBac, pNgayRC, pNgayCC, pKhac, pTrinhTu, pMaEkip, pMaTB, pMaTGTV, pNgayKCB, pPath, pICDPT, pICDPS, pKQCDPT, pKQCDPS, pNhomMau, pRh, dtEK, pMaMay, pThangKT, pNamKT,pGhiChu);
        }
        /// <summary>
        /// Same leading arguments as Insert, but dtEK is replaced by pIDChiDinh, pUsername, pTenMay
        /// and pDataEkip before the trailing pMaMay, pThangKT, pNamKT and pGhiChu.
        /// </summary>
        public void Insert_LayLaiPT(string pMaBN, string pMaBA, string pMaKB, string pMaPT, object pLoaiPT, string pMaST, DateTime pNgayBD, DateTime pNgayKT, string pMaICD, string pKQCDoan, string pMaICDT, string pKQCDoanT, string pMaICDS, string pKQCDoanS, int pTinhHinhPT, string pMaPPVC, string pMaBSPT, string pMaBSVC, string pViTri, string pLuocDo, string pDanLuu, string pBac, object pNgayRC, object pNgayCC, string pKhac, string pTrinhTu, string pMaEkip, string pMaTB, string pMaTGTV, DateTime pNgayKCB, string pPath, string pICDPT, string pICDPS, string pKQCDPT, string pKQCDPS, string pNhomMau, string pRh, string pIDChiDinh, string pUsername, string pTenMay, DataTable pDataEkip, string pMaMay, string pThangKT, string pNamKT, string pGhiChu)
        {
            objPhauThuatAdapter.Insert_LayLaiPT(pMaBN, pMaBA, pMaKB, pMaPT, pLoaiPT, pMaST, pNgayBD, pNgayKT, pMaICD, pKQCDoan, pMaICDT, pKQCDoanT, pMaICDS, pKQCDoanS, pTinhHinhPT, pMaPPVC, pMaBSPT, pMaBSVC, pViTri, pLuocDo, pDanLuu, pBac, pNgayRC, pNgayCC, pKhac, pTrinhTu, pMaEkip, pMaTB, pMaTGTV, pNgayKCB, pPath, pICDPT, pICDPS, pKQCDPT, pKQCDPS, pNhomMau, pRh, pIDChiDinh, pUsername, pTenMay, pDataEkip, pMaMay, pThangKT, pNamKT, pGhiChu);
        }
        /// <summary>
        /// Unlike Insert, it takes no pNgayKCB, so that value cannot be changed through this call.
        /// </summary>
        public void Update(string pMaBN, string pMaBA, string pMaKB, string pMaPT, object pLoaiPT, string pMaST, DateTime pNgayBD, DateTime pNgayKT, string pMaICD, string pKQCDoan, string pMaICDT, string pKQCDoanT, string pMaICDS, string pKQCDoanS, int pTinhHinhPT, string pMaPPVC, string pMaBSPT, string pMaBSVC, string pViTri, string pLuocDo, string pDanLuu, string pBac, object pNgayRC, object pNgayCC, string pKhac, string pTrinhTu, string pMaEkip, string pMaTB, string pMaTGTV, string pPath, string pICDPT, string pICDPS, string pKQCDPT, string pKQCDPS, string pNhomMau, string pRh, DataTable dtEK, string pMaMay, string pThangKT, string pNamKT, string pGhiChu)
        {
            objPhauThuatAdapter.Update(pMaBN, pMaBA, pMaKB, pMaPT, pLoaiPT, pMaST, pNgayBD, pNgayKT, pMaICD, pKQCDoan, pMaICDT, pKQCDoanT, pMaICDS, pKQCDoanS, pTinhHinhPT, pMaPPVC, pMaBSPT, pMaBSVC, pViTri, pLuocDo, pDanLuu, pBac, pNgayRC, pNgayCC, pKhac, pTrinhTu, pMaEkip, pMaTB, pMaTGTV, pPath, pICDPT, pICDPS, pKQCDPT, pKQCDPS, pNhomMau, pRh, dtEK, pMaMay, pThangKT, pNamKT, pGhiChu);
        }
        /// <summary>
        /// Identifies the record by pMaBN, pMaBA, pMaKB, pMaEkip, pMaPT and pNgayKCB together.
        /// </summary>
        public void Delete(string pMaBN, string pMaBA, string pMaKB, string pMaEkip, string pMaPT, DateTime pNgayKCB)
        {
            objPhauThuatAdapter.Delete(pMaBN, pMaBA, pMaKB, pMaEkip, pMaPT, pNgayKCB);
        }
        /// <summary>
        /// Passes caller-built SQL text to the adapter unchanged and returns its result as object,
        /// which the caller must cast.
        /// </summary>
        public Object GetTen(string pSQL)
        {
            return objPhauThuatAdapter.GetTen(pSQL);
        }
        ///<summary>Lấy danh sách phẫu thuật trong bảng phẫu thuật
        ///</summary>
        public DataTable GetPhauThuat()
        {
            return objPhauThuatAdapter.GetPhauThuat();
        }

        ///<summary>
        ///Lấy danh sách phẫu thuật dựa vào chỉ định của bác sỹ
        ///</summary>

        public DataTable GetChiDinhPhauThuat(string con, int thuchien)
        {
            return objPhauThuatAdapter.GetChiDinhPhauThuat(con, thuchien);
        }

        /// <summary>
        /// pPhauThuat and pNoiTru are ints and pThangNam is a string; none are validated here.
        /// </summary>
        public void AddEkip(string pMaBN, string pMaBA, string pMaKB,
           string pMaEkip, string pMaNV, string pCongViec, string pMaLoai, int pPhauThuat, int pNoiTru, string pThangNam)
        {
            objPhauThuatAdapter.AddEkip(pMaBN, pMaBA, pMaKB, pMaEkip, pMaNV, pCongViec, pMaLoai, pPhauThuat, pNoiTru, pThangNam);
        }

        /// <summary>
        /// Removes by pMaEkip, pMaNV and pCongViec together, whereas DelAllEkip takes only pMaEkip.
        /// </summary>
        public void DelEkip(string pMaEkip, string pMaNV, string pCongViec)
        {
            objPhauThuatAdapter.DelEkip(pMaEkip, pMaNV, pCongViec);
        }
        public void DelAllEkip(string pMaEkip)
        {
            objPhauThuatAdapter.DelAllEkip(pMaEkip);
        }
        public DataTable GetEkip(string pMaEK)
        {
            return objPhauThuatAdapter.GetEkip(pMaEK);
        }

        /// <summary>
        /// Exposed as GetNgayNull but calls the adapter's htNgayNull.
        /// </summary>
        public System.Collections.Hashtable GetNgayNull()
        {
            return objPhauThuatAdapter.htNgayNull();
        }
        public bool KiemTraCoTrongDanhSach(string pMaBN, string pMaBA, string pMaNV, string pMaEkip)
        {
            return objPhauThuatAdapter.KiemTraCoTrongDanhSach(pMaBN,pMaBA, pMaNV, pMaEkip);
        }
        /// <summary>
        /// The range is given both as start and end dates and as pThangKT and pNamKT strings; this
        /// class does not check that they agree.
        /// </summary>
        public DataTable BCEkipPhauThuat(DateTime pNgayBD, DateTime pNgayKT, string pThangKT, string pNamKT, string pMaDV)
        {
            return objPhauThuatAdapter.BCEkipPhauThuat(pNgayBD, pNgayKT, pThangKT, pNamKT, pMaDV);
        }

        public System.Collections.Hashtable GetNgayBD_KT(string pThangKT)
        {
            return objPhauThuatAdapter.GetNgayBD_KT(pThangKT);
        }

        public bool checkExitEkipInPhauThuat(string ma_ekip)
        {

            return this.objPhauThuatAdapter.checkExitEkipInPhauThuat(ma_ekip);
        }
        public bool checkPPVC(string pMacl)
        {
            return objPhauThuatAdapter.checkPPVC(pMacl);
        }
       

    }
}
