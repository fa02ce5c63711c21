/*
 * Builds one XuatDieuVeAdapter from nine constructor strings and forwards every public method to
 * the adapter method of the same name, returning its result unchanged. It keeps no state besides
 * that adapter and adds no checks, conversion or exception handling. The methods cover reading
 * records by pMaTuTruc, GenerateSoHD, adding and cancelling items, stock and lot lookups, Insert,
 * Update, Delete and two bool checks. Any order those calls need is enforced by the adapter or the
 * caller, not here.
 */
using System;
using System.Collections;
using DataAccess;
using DataAccess.Adapter;
using System.Data;

namespace BusinessLogic.Classes
{
	public class XuatDieuVe
	{
		 private XuatDieuVeAdapter objXuatDieuVeAdapter;

        #region Contructor
		public XuatDieuVe(string pThang, string pNam, string pMaKhoa, string pMaPhong, string pTaiKhoan, string pTenMay, string pTuTruc, string pKhoChan, string pKhoLe)
		{
			objXuatDieuVeAdapter = new XuatDieuVeAdapter(pThang, pNam,pMaKhoa, pMaPhong, pTaiKhoan, pTenMay,pTuTruc,pKhoChan,pKhoLe);
		}
        #endregion

        public DataTable GetChungTuTuTrucTra(string pMaTuTruc)
        {
            return objXuatDieuVeAdapter.GetChungTuTuTrucTra(pMaTuTruc);
        }

        public DataTable GetChungTuTuTrucTraChiTiet(string pMaTuTruc, string pSoHD)
        {
            return objXuatDieuVeAdapter.GetChungTuTuTrucTraChiTiet(pMaTuTruc, pSoHD);
        }
        
        /// <summary>
        /// The adapter's object is returned without conversion, so callers must cast it.
        /// </summary>
        public object GenerateSoHD()
        {
            return objXuatDieuVeAdapter.GenerateSoHD();
        }

        #region Thuong
        /// <summary>
        /// Thirteen arguments go through in declared order. pMaHangUpdate and pSoLuongUpDate sit
        /// just before pMaHang and pSoLuong, so the two codes and the two quantities are same-typed
        /// pairs that swap without error.
        /// </summary>
        public void AddHangHoa(bool pSuaHang, string pStatus, DateTime pNgayLV, string pSoHD, string pMakh, string pMaHangUpdate, double pSoLuongUpDate, string pMaHang, double pSoLuong, DataTable pDtLoHH, DataTable pDtChiTiet, string pMaKhoTuTruc, string pTenMayWin)
        {
            objXuatDieuVeAdapter.AddHangHoa(pSuaHang, pStatus, pNgayLV, pSoHD, pMakh, pMaHangUpdate, pSoLuongUpDate, pMaHang, pSoLuong, pDtLoHH, pDtChiTiet, pMaKhoTuTruc, pTenMayWin);
        }
        #endregion

        /// <summary>
        /// pTenMayWin is passed separately from the pTenMay the adapter received at construction,
        /// and both reach the adapter.
        /// </summary>
        public void CancelAddNew(string pSoHD, DateTime pNgayLV, DataTable pData, string pKhoCP, string pTenMayWin)
        {
            objXuatDieuVeAdapter.CancelAddNew(pSoHD, pNgayLV, pData, pKhoCP, pTenMayWin);
        }

        /// <summary>
        /// Two overloads share this name and every argument is a string, so the number of arguments
        /// alone picks the adapter overload. Four arguments select this one; adding a fifth, such
        /// as pkhocpc, silently switches to the other lookup.
        /// </summary>
        public double GetHangHoaTonCuoiTuTruc(string pThang, string pNam, string pMaHH, string pKhoCP)
        {
            return objXuatDieuVeAdapter.GetHangHoaTonCuoiTuTruc(pThang, pNam, pMaHH, pKhoCP);
        }
        public double GetHangHoaTonCuoiTuTruc(string pthangkt, string pnamkt, string pmahh, string pmatutruc, string pkhocpc)
        {
            return objXuatDieuVeAdapter.GetHangHoaTonCuoiTuTruc(pthangkt, pnamkt, pmahh, pmatutruc, pkhocpc);
        }
        /// <summary>
        /// pOrder is passed to the adapter as given. The _TheoKhoCP variant below takes a pMaTuTruc
        /// and pKhoCPC pair instead of pKhoCP and pOrder.
        /// </summary>
        public DataTable GetCacLoHangHoaTuTruc(string pThang, string pNam, string pMaHH, string pKhoCP, string pOrder)
        {
            return objXuatDieuVeAdapter.GetCacLoHangHoaTuTruc(pThang, pNam, pMaHH, pKhoCP, pOrder);
        }
        public DataTable GetCacLoHangHoaTuTruc_TheoKhoCP(string pThang, string pNam, string pMaHH, string pMaTuTruc, string pKhoCPC)
        {
            return objXuatDieuVeAdapter.GetCacLoHangHoaTuTruc_TheoKhoCP(pThang, pNam, pMaHH, pMaTuTruc, pKhoCPC);
        }
        public Hashtable GetHangHoa(string pHangHoa, string pDieuKien)
        {
            return objXuatDieuVeAdapter.GetHangHoa(pHangHoa, pDieuKien);
        }
        #region Tuong
        /// <summary>
        /// pGioLap comes last, after pDtChiTiet, rather than beside the other two dates.
        /// </summary>
        public void Insert(string pSTT, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, string pMakh, object pThanhTien, string pGhiChu, DataTable pDtChiTiet,DateTime pGioLap)
        {
            objXuatDieuVeAdapter.Insert(pSTT, pSoHD, pNgayHD, pNgayLap, pMakh, pThanhTien, pGhiChu, pDtChiTiet,pGioLap);
        }
        public void Update(string pSoHD, DateTime pNgayHD, DateTime pNgayLap, string pMakh, object pThanhTien, string pGhiChu, DataTable pDtChiTiet, DateTime pGioLap)
        {
            objXuatDieuVeAdapter.Update(pSoHD, pNgayHD, pNgayLap, pMakh, pThanhTien, pGhiChu, pDtChiTiet,pGioLap);
        }
        #endregion

        public void Delete(string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DataTable pDtChiTiet)
        {
            objXuatDieuVeAdapter.Delete(pSoHD, pNgayHD, pNgayLap, pDtChiTiet);
        }
    
        /// <summary>
        /// pGiavat and pGiaxuat are typed object, so any value compiles. They and the other row
        /// fields are handed to the adapter unchanged, together with pSoLuong.
        /// </summary>
        public void DeleteDetailTuTruc(DateTime pNgayLV, string pSoHD, string pMahh, object pGiavat, object pGiaxuat, string pHandung, string pVisa, string pSolo, double pSoLuong)
        {
            objXuatDieuVeAdapter.DeleteDetailTuTruc(pNgayLV, pSoHD, pMahh, pGiavat, pGiaxuat, pHandung, pVisa, pSolo, pSoLuong);
        }

        #region Thuong       
        public bool KiemTraChungTuDieuVeDaNhan(string pSoHD, DateTime pNgay)
        {
            return objXuatDieuVeAdapter.KiemTraChungTuDieuVeDaNhan(pSoHD, pNgay);
        }
        public bool KiemTraChungTuDieuVeDaIn(string pSoHD, DateTime pNgay)
        {
            return objXuatDieuVeAdapter.KiemTraChungTuDieuVeDaIn(pSoHD, pNgay);
        }
        #endregion
	}
}
