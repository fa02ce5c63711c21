/*
 * Gives the business layer one object for many lookups and a few writes, and hands every call
 * except CheckIcdYHCT straight to a single GetDMAdapter built in the constructor. No conversion,
 * caching or checking happens in between. Most lookups take a code and return a Hashtable, while
 * list-style members return a DataTable and a few return a bool, an object or a Tuple. Several
 * lookups have an overload that adds a pDieuKien string, which is forwarded unchanged beside the
 * code. CheckIcdYHCT is the only member with logic of its own, and it reuses GetICDYHCT.
 */
using System;
using System.Data;
using DataAccess;
using DataAccess.Adapter;
using System.Collections;
using System.Drawing;
namespace BusinessLogic.Classes
{
    public class GetDM
    {
        /// <summary>
        /// Set once in the constructor and never reassigned here, so every method of an instance
        /// shares this one adapter. No method checks it for null.
        /// </summary>
        private GetDMAdapter objGetDM;

        public GetDM()
        {
            objGetDM = new GetDMAdapter();
        }
        /// <summary>
        /// Comes back as a plain object, so the caller must cast it to whatever type the adapter
        /// actually yields.
        /// </summary>
        public object GetLogo()
        {
            return objGetDM.GetLogo();
        }
        /// <summary>
        /// The image argument goes to the adapter untouched. This layer neither inspects it nor
        /// substitutes anything for null. The same holds for GetTableMavach and GetTableChuKy.
        /// </summary>
        public DataTable GetTableLogo(Image pImageNone)
        {
            return objGetDM.GetTableLogo(pImageNone);
        }
        public DataTable GetTableMavach(Image pImageNone)
        {
            return objGetDM.GetTableMavach(pImageNone);
        }
        /// <summary>
        /// pInChyKy is a string, not a bool, and is forwarded in the middle slot exactly as
        /// received.
        /// </summary>
        public DataTable GetTableChuKy(string pMaNV, string pInChyKy, Image pImageNone)
        {
            return objGetDM.GetTableChuKy(pMaNV, pInChyKy, pImageNone);
        }
        /// <summary>
        /// Untyped, unlike GetDateTimeSystem below, which returns a DateTime. Callers of this one
        /// must convert the result themselves.
        /// </summary>
        public object GetNgayHienTaiServer()
        {
            return objGetDM.GetNgayHienTaiServer();
        }
        public DateTime GetDateTimeSystem()
        {
            return objGetDM.GetDateTimeSystem();
        }
        public Hashtable GetNgayThangKT(string pThang)
        {
            // The month arrives as a string and reaches the adapter without any parsing or range
            // check here.
            return objGetDM.GetNgayThangKT(pThang);
        }
        public Hashtable GetDanToc(string pMaDanToc)
        {
            return objGetDM.GetDanToc(pMaDanToc);
        }
        public Hashtable GetQuocGia(string pMaGQ)
        {
            return objGetDM.GetQuocGia(pMaGQ);
        }
        public Hashtable GetTonGiao(string pMa)
        {
            return objGetDM.GetTonGiao(pMa);
        }
        public Hashtable GetNgheNghiep(string pMa)
        {
            return objGetDM.GetNgheNghiep(pMa);
        }

        public Hashtable GetChucVu(string pMa)
        {
            return objGetDM.GetChucVu(pMa);
        }

        public Hashtable GetDoiTuong(string pMa)
        {
            return objGetDM.GetDoiTuong(pMa);
        }
        /// <summary>
        /// Returns the whole list as a DataTable, whereas GetDoiTuong above takes a single code and
        /// returns a Hashtable.
        /// </summary>
        public DataTable GetDMDoiTuong()
        {
            return objGetDM.GetDMDoiTuong();
        }
        public Hashtable GetDoiTuongTreEmTP(string pMa)
        {
            return objGetDM.GetDoiTuongTreEmTP(pMa);
        }
        public Hashtable GetDoiTuongTreEmBH(string pMa)
        {
            return objGetDM.GetDoiTuongTreEmBH(pMa);
        }
        public Hashtable GetICD10(string pMa)
        {
            return objGetDM.GetICD10(pMa);
        }
        /// <summary>
        /// The second argument fills the adapter's pMaYHHD slot. CheckIcdYHCT depends on this order
        /// when it passes its own pMaIcd here.
        /// </summary>
        public Hashtable GetICDYHCT(string pMaYHCT, string pMaYHHD)
        {
            return objGetDM.GetICDYHCT(pMaYHCT, pMaYHHD);
        }
        public Hashtable GetBSTruc(string pMa)
        {
            return objGetDM.GetBSTruc(pMa);
        }
        /// <summary>
        /// Same lookup as the one-argument overload, plus a pDieuKien string that is forwarded
        /// exactly as given. The paired overloads of getGiuongBenh, GetNhanVien, GetXuTri,
        /// GetBenhVien, GetNoiCap and GetDMKhoCP follow the same pattern.
        /// </summary>
        public Hashtable GetBSTruc(string pMa, string pDieuKien)
        {
            return objGetDM.GetBSTruc(pMa, pDieuKien);
        }
        public Hashtable getGiuongBenh(string pMaGiuong)
        {
            return objGetDM.getGiuongBenh(pMaGiuong);
        }
        public Hashtable getGiuongBenh(string pMaGiuong, string pDieuKien)
        {
            return objGetDM.getGiuongBenh(pMaGiuong, pDieuKien);
        }
        //Lay ra ma giuong khi ma BN va ma BA thay doi
        public Hashtable getGiuongBenh(string pMaGiuong, string pMaDV, string pMaBN, string pMaBA)
        {
            return objGetDM.getGiuongBenh(pMaGiuong, pMaDV, pMaBN, pMaBA);
        }
        public Hashtable getDMGiuongBenh(string pMadv)
        {
            return objGetDM.getDMGiuongBenh(pMadv);
        }
        /// <summary>
        /// Takes the same four keys, in the same order, as the four-argument getGiuongBenh. It
        /// returns the adapter's bool directly.
        /// </summary>
        public bool checkGiuongBenh(string pMaGiuong, string pMaDV, string pMaBN, string pMaBA)
        {
            return objGetDM.checkGiuongBenh(pMaGiuong, pMaDV, pMaBN, pMaBA);
        }
        /// <summary>
        /// Duyệt giường bệnh cho noi trú.
        /// </summary>
        public Tuple<bool, DataTable> getDMGiuongBenh(string pmadv, string pmagiuong, string pmabn, string pmaba, string pmakb)
        {
            // Overloads the one-argument getDMGiuongBenh with different parameters and a different
            // return type. Item1 is the adapter's flag and Item2 its table, and both are passed
            // back untouched.
            return objGetDM.getDMGiuongBenh(pmadv, pmagiuong, pmabn, pmaba, pmakb);
        }
        /// <summary>
        /// Duyệt giường bệnh cho noi trú, check phác đồ kháng sinh- Điều trị AND-436
        /// </summary>
        public Tuple<bool, DataTable> getDMGiuongBenhNT(string pmadv, string pmagiuong, string pmabn, string pmaba, string pmakb)
        {
            // Same five arguments and Tuple shape as the five-argument getDMGiuongBenh, but routed
            // to a separate adapter method.
            return objGetDM.getDMGiuongBenhNT(pmadv, pmagiuong, pmabn, pmaba, pmakb);
        }
        /// <summary>
        /// Returns nothing, and nothing here catches exceptions, so any the adapter throws reach
        /// the caller. pNgayRV is nullable and a null is forwarded as null. The two string bed
        /// codes and the int iMaGiuong keep the order they arrive in.
        /// </summary>
        public void setMaGiuong(string pMaDV, string pMaGiuong, string pMaBN, string pMaBA, int pRaVien_ChuyenKhoa, string pOMaGiuong, int iMaGiuong, DateTime? pNgayRV)
        {
            objGetDM.setMaGiuong(pMaDV, pMaGiuong, pMaBN, pMaBA, pRaVien_ChuyenKhoa, pOMaGiuong, iMaGiuong, pNgayRV);
        }
        public Hashtable GetDmPhong(string pMaDV, string pMaPhong)
        {
            return objGetDM.GetDmPhong(pMaDV, pMaPhong);
        }
        public Hashtable GetNhanVien(string pMa)
        {
            return objGetDM.GetNhanVien(pMa);
        }
        /// <summary>
        /// pEkip_PTTT is an int that is forwarded beside the code. This class gives it no meaning
        /// of its own.
        /// </summary>
        public Hashtable GetNhanVienHoiChan(string pMa, int pEkip_PTTT)
        {
            return objGetDM.GetNhanVienHoiChan(pMa, pEkip_PTTT);
        }
        public Hashtable getNhanVienNhanEMR(string pMaNV, string pMaDV)
        {
            return objGetDM.getNhanVienNhanEMR(pMaNV, pMaDV);
        }

        public Hashtable GetNhanVien(string pMa, string pDieuKien)
        {
            return objGetDM.GetNhanVien(pMa, pDieuKien);
        }
        public Hashtable GetKetQua(string pMa)
        {
            return objGetDM.GetKetQua(pMa);
        }
        public Hashtable GetPPDT(string pMa)
        {
            return objGetDM.GetPPDT(pMa);
        }

        public Hashtable GetXuTri(string pMa)
        {
            return objGetDM.GetXuTri(pMa);
        }
        public Hashtable GetXuTri(string pMa, string pDieuKien)
        {
            return objGetDM.GetXuTri(pMa, pDieuKien);
        }
        public Hashtable GetBenhVien(string pMa)
        {
            return objGetDM.GetBenhVien(pMa);
        }
        public Hashtable GetBenhVien(string pMa, string pDieuKien)
        {
            return objGetDM.GetBenhVien(pMa, pDieuKien);
        }
        public Hashtable GetNoiCap(string pMa)
        {
            return objGetDM.GetNoiCap(pMa);
        }
        public Hashtable GetNoiCap(string pMa, string pDieuKien)
        {
            return objGetDM.GetNoiCap(pMa, pDieuKien);
        }
        public Hashtable GetHSPA(string pMa)
        {
            return objGetDM.GetHSPA(pMa);
        }
        public Hashtable GetLoaiPT(string pMa)
        {
            return objGetDM.GetLoaiPT(pMa);
        }
        public Hashtable GetDmLoaiPT(string pMLPT, string pLoai)
        {
            return objGetDM.GetDmLoaiPT(pMLPT, pLoai);
        }

        public Hashtable GetSinhThiet(string pMa)
        {
            return objGetDM.GetSinhThiet(pMa);
        }
        public Hashtable GetPPVC(string pMa)
        {
            return objGetDM.GetPPVC(pMa);
        }
        public Hashtable GetPhauThuat(string pMaBN, string pMaBA)
        {
            return objGetDM.GetPhauThuat(pMaBN, pMaBA);
        }
        public Hashtable GetTaiBien(string pMa)
        {
            return objGetDM.GetTaiBien(pMa);
        }
        public Hashtable GetTuVong(string pMa)
        {
            return objGetDM.GetTuVong(pMa);
        }
        public Hashtable GetLoaiCVPT(string pMa)
        {
            return objGetDM.GetLoaiCVPT(pMa);
        }
        public Hashtable GetTTKhiSinh(string pMa)
        {
            return objGetDM.GetTTKhiSinh(pMa);
        }
        public Hashtable GetNuoiDuong(string pMa)
        {
            return objGetDM.GetNuoiDuong(pMa);
        }
        public Hashtable GetChamSoc(string pMa)
        {
            return objGetDM.GetChamSoc(pMa);
        }
        public Hashtable GetTienThai(string pMa)
        {
            return objGetDM.GetTienThai(pMa);
        }
        /// <summary>
        /// Takes pMaBA before pMaBN, the reverse of GetPhauThuat above. Both keep that order on
        /// their way to the adapter, so callers must not swap them.
        /// </summary>
        public Hashtable GetRaVien(string pMaBA, string pMaBN)
        {
            return objGetDM.GetRaVien(pMaBA, pMaBN);
        }
        public DataTable GetDMKhoLe()
        {
            return objGetDM.GetDMKhoLe();
        }
        public DataTable GetDMKhoChan()
        {
            return objGetDM.GetDMKhoChan();
        }
        public Hashtable GetKhoLe(string pMa)
        {
            return objGetDM.GetKhoLe(pMa);
        }
        public Hashtable GetKhoChan(string pMa)
        {
            return objGetDM.GetKhoChan(pMa);
        }
        /// <summary>
        /// Selects by pLoai alone, whereas GetDMKhoLe and GetDMKhoChan take no argument and return
        /// DataTables.
        /// </summary>
        public Hashtable GetKhoChanKhoLe(string pLoai)
        {
            return objGetDM.GetKhoChanKhoLe(pLoai);
        }
        public Hashtable GetKhoChanLeTuTruc(string pMaTuTruc, string pLoai)
        {
            return objGetDM.GetKhoChanLeTuTruc(pMaTuTruc, pLoai);
        }
        public Hashtable GetDMKhoCP(string pMa)
        {
            return objGetDM.GetDMKhoCP(pMa);
        }
        public Hashtable GetDMKhoCP(string pMa, string pDieuKien)
        {
            return objGetDM.GetDMKhoCP(pMa, pDieuKien);
        }
        public Object GetBHYT(string pMa)
        {
            return objGetDM.GetBHYT(pMa);
        }
        /// <summary>
        /// Looks up by account name and returns the adapter's untyped result.
        /// </summary>
        public object GetMaNV(string pTaiKhoan)
        {
            return objGetDM.GetMaNV(pTaiKhoan);
        }
        public Hashtable GetKhoTuTruc(string pMaTuTruc)
        {
            return objGetDM.GetKhoTuTruc(pMaTuTruc);
        }
        /// <summary>
        /// Four-argument overload. pnkho is an int, and all four go to the adapter in the order
        /// given.
        /// </summary>
        public Hashtable GetKhoTuTruc(string mabv, string pmakho, string pmatutruc, int pnkho)
        {
            return objGetDM.GetKhoTuTruc(mabv, pmakho, pmatutruc, pnkho);
        }
        public Hashtable getDiaPhuong(string mabn)
        {
            return objGetDM.getDiaPhuong(mabn);
        }
        public Hashtable getDiaPhuong4750(string mabn)
        {
            return objGetDM.getDiaPhuong4750(mabn);
        }
        public Hashtable getMamay(string mamay, string khocls)
        {
            return objGetDM.getMamay(mamay, khocls);
        }
        public Hashtable getBacsi(string pmabs)
        {
            return objGetDM.getBacsi(pmabs);
        }
        public DataTable getLieuDung(string madv)
        {
            return objGetDM.getLieuDung(madv);
        }
        
        /// <summary>
        /// Returns no id. The update and delete calls below need a decimal id that this insert does
        /// not give back.
        /// </summary>
        public void insertLieuDung(string lieudung, string madv)
        {
            objGetDM.insertLieuDung(lieudung, madv);
            
        }
        public void updateLieuDung(decimal id, string lieudung, string madv)
        {
            objGetDM.updateLieuDung(id, lieudung, madv);
        }
        public void deleteLieuDung(decimal id)
        {
            objGetDM.deleteLieuDung(id);
        }
        //kiem tra icd YHCT
        public bool CheckIcdYHCT(string pMaYHCT, string pMaIcd)
        {
            // Gives true only when the Hashtable from GetICDYHCT holds at least one entry, so an
            // empty table means false. If the adapter returned null, Count would throw a
            // NullReferenceException. pMaIcd lands in GetICDYHCT's second, pMaYHHD, slot.
            return GetICDYHCT(pMaYHCT, pMaIcd).Count > 0;
        }
    }
}
