/*
 * Forwards report, lookup and update calls to one DinhDuongApdapter created with the object and
 * returns its results unchanged. Reports come in two period shapes: the day-range methods take int
 * pTuNgay and pDenNgay, while the QuyNam variants take pQuy and pNam as strings.
 * GetChiDinhNuTritionChiTiet and UpdateChiDinhNuTrition take the same seven leading values in the
 * same order (pThangKT, pNamKT, pMaDV, pMaBN, pMaBA, pMaCLS, pDate).
 */
namespace BusinessLogic.Classes
{
    using DataAccess;
    using DataAccess.Adapter;
    using System;
    using System.Collections;
    using System.Data;

    public class DinhDuong
    {
        /// <summary>
        /// Created when the object is constructed and used by every method, so all calls share one
        /// adapter instance.
        /// </summary>
        private DinhDuongApdapter objDinhDuongApdapter = new DinhDuongApdapter();

       #region Methods
        public DataTable GetTongHopDD(int pTuNgay, int pDenNgay, string pMaDV)
        {
            return this.objDinhDuongApdapter.GetTongHopDD(pTuNgay, pDenNgay, pMaDV);
        }

        public DataTable GetTongHopQuyNam(string pQuy, string pNam)
        {
            return this.objDinhDuongApdapter.GetTongHopQuyNam(pQuy, pNam);
        }

        public DataTable GetTongHo(int pTuNgay, int pDenNgay)
        {
            return this.objDinhDuongApdapter.GetTongHo(pTuNgay, pDenNgay);
        }

        public DataTable GetTongHoQuyNam(string pQuy, string pNam)
        {
            return this.objDinhDuongApdapter.GetTongHoQuyNam(pQuy, pNam);
        }

        //Back phan DM dinh duong

        public DataTable GetDmCLS()
        {
                // GetDmCLS and GetDmCLSChon both take no arguments; whatever distinguishes the two
                // tables is decided in the adapter.
                return this.objDinhDuongApdapter.GetDmCLS();
        }

        public DataTable GetDmCLSChon()
        {
                return this.objDinhDuongApdapter.GetDmCLSChon();
        }

        public bool UpdateNuTrition(DataTable pTable)
        {
            // pTable is handed over without any row check here, and the adapter's bool is returned
            // as is.
            return this.objDinhDuongApdapter.UpdateNuTrition(pTable);
        }

        public DataTable GetDmDonVi()
        {
            return this.objDinhDuongApdapter.GetDmDonVi();
        }

        public DataTable GetChiDinhNuTrition(string pMaDV, string pThangKT, string pNamKT)
        {
            return this.objDinhDuongApdapter.GetChiDinhNuTrition(pMaDV, pThangKT, pNamKT);
        }

        /// <summary>
        /// Returned as object, so the caller casts it.
        /// </summary>
        public object GetLocalTimeServer()
        {
            return this.objDinhDuongApdapter.GetLocalTimeServer();
        }

        public Hashtable GetNgayThangKT(string pThangNam)
        {
            // pThangNam is a single combined string; its expected format is whatever the adapter
            // parses.
            return this.objDinhDuongApdapter.GetNgayThangKT(pThangNam);
        }

        public DataTable GetChiDinhNuTritionChiTiet(string pThangKT, string pNamKT, string pMaDV, string pMaBN, string pMaBA, string pMaCLS, string pDate)
        {
            return this.objDinhDuongApdapter.GetChiDinhNuTritionChiTiet(pThangKT, pNamKT, pMaDV, pMaBN, pMaBA, pMaCLS, pDate);
        }

        public DataTable GetSoTH_One(string pThangKT, string pNamKT, string pSoTH)
        {
            return this.objDinhDuongApdapter.GetSoTH_One(pThangKT, pNamKT, pSoTH);
        }

        public DataTable GetSoTH(string pThangKT, string pNamKT, string pMaDV)
        {
            return this.objDinhDuongApdapter.GetSoTH(pThangKT, pNamKT, pMaDV);
        }

        public DataTable GetNuTritionChiTiet(string pThangKT, string pNamKT, string pMaDV)
        {
            return this.objDinhDuongApdapter.GetNuTritionChiTiet(pThangKT, pNamKT, pMaDV);
        }

        public void UpdateChiDinhNuTrition(string pThangKT, string pNamKT, string pMaDV, string pMaBN, string pMaBA, string pMaCLS, string pDate, DateTime pNgayTH, string pSoTH)
        {
            // The first seven arguments match GetChiDinhNuTritionChiTiet in order, followed by
            // pNgayTH and pSoTH.
            this.objDinhDuongApdapter.UpdateChiDinhNuTrition(pThangKT, pNamKT, pMaDV, pMaBN, pMaBA, pMaCLS, pDate, pNgayTH, pSoTH);
        }

        public DataTable GetMoKhoaDV(string pThangKT, string pNamKT)
        {
            return this.objDinhDuongApdapter.GetMoKhoaDV(pThangKT, pNamKT);
        }

        public void UpdateMoKhoaDV(string pThangKT, string pNamKT, string pMaBN, string pMaBA, string pMaCLS, DateTime pDate)
        {
            // Here the date is a DateTime, while the ChiDinhNuTrition methods take pDate as a
            // string; there is also no pMaDV in this key.
            this.objDinhDuongApdapter.UpdateMoKhoaDV(pThangKT, pNamKT, pMaBN, pMaBA, pMaCLS, pDate);
        }
        #endregion
    }
}
