/*
 * Wraps one TaiNanTTAdapter built from the seven constructor arguments and forwards every call to
 * it unchanged. GetTaiNanBN takes no arguments, so what it returns depends only on the values
 * fixed at construction. Insert and the UpdateTNGT overloads take pMaBN and pMaBA again on each
 * call.
 */
using System;
using DataAccess.Adapter;
using System.Collections;

namespace BusinessLogic.Classes
{
    public class TaiNanTT
    {
        TaiNanTTAdapter objTaiNanTTAdapter;
        public TaiNanTT(string pMaDV, string pThang, string pMaBN, string pMaBA, string pMaKB, string pTaiKhoan, string pTenMay)
        {
            objTaiNanTTAdapter = new TaiNanTTAdapter(pMaDV, pThang, pMaBN, pMaBA, pMaKB, pTaiKhoan, pTenMay);
        }

        //lay danh sach tai nan benh nhan
        public Hashtable GetTaiNanBN()
        {
            return this.objTaiNanTTAdapter.GetTaiNanBN();
        }

        /// <summary>
        /// Twenty-one arguments are passed by position, many of them adjacent strings, so a
        /// reordering here or in the adapter compiles but sends values to the wrong parameters.
        /// </summary>
        public void Insert(string pMaBN, string pMaBA, string pMaKB, System.DateTime pNgayTN, string pMaBS, string pMaICD, string pKQCDoan, string pMaICDP, string pKQCDoanP, string pDiaChiTN, string pMaBP, string pMaNN, string pMaDB, string pMaDD, string pMaXT, string pTTVaoVien, string pTTRaVien, int pCapCuu, int pXacNhan, string pLyDo, string pDieuTri)
        {
            this.objTaiNanTTAdapter.Insert(pMaBN, pMaBA, pMaKB, pNgayTN, pMaBS, pMaICD, pKQCDoan, pMaICDP, pKQCDoanP, pDiaChiTN, pMaBP, pMaNN, pMaDB, pMaDD, pMaXT, pTTVaoVien, pTTRaVien, pCapCuu, pXacNhan, pLyDo, pDieuTri);
        }

        public object GetTen(string pSQL)
        {
            return this.objTaiNanTTAdapter.GetTen(pSQL);
        }

        public void UpdateTNGT(string pMaBN, string pMaBA, int pTNGT)
        {
            this.objTaiNanTTAdapter.UpdateTNGT(pMaBN, pMaBA, pTNGT);
        }

        /// <summary>
        /// The three UpdateTNGT overloads differ only in how many trailing values they pass, and C#
        /// chooses one by argument count. For example, UpdateTNGT(bn, ba, 1, 0) binds here with
        /// pRaVien 1 and pChuyenVien 0.
        /// </summary>
        public void UpdateTNGT(string pMaBN, string pMaBA, int pRaVien, int pChuyenVien)
        {
            this.objTaiNanTTAdapter.UpdateTNGT(pMaBN, pMaBA, pRaVien, pChuyenVien);
        }

        /// <summary>
        /// Adds pMaBV to the four-argument form; passing five arguments selects this overload.
        /// </summary>
        public void UpdateTNGT(string pMaBN, string pMaBA, int pRaVien, int pChuyenVien, string pMaBV)
        {
            this.objTaiNanTTAdapter.UpdateTNGT(pMaBN, pMaBA, pRaVien, pChuyenVien, pMaBV);
        }

       
    }
}
