/*
 * Forwards account checks, record reads and record writes to one AdapterHSBA created by a field
 * initializer, so no constructor is needed. Reads return whatever the adapter produces, whether a
 * Hashtable, DataTable, int, string, bool or object. The Insert methods and updateTienThu return
 * nothing. Every Insert method takes pMaBN, pMaBA, pMaKB and pMaHSBA first and pTaiKhoan last,
 * with its section fields in between, and forwards them in the same order.
 */
using System;
using DataAccess.Adapter;
using System.Data;
using System.Collections;
using DataAccess;
using DataAccess.Entity;

namespace BusinessLogic.Classes
{
    public class HSBA
    {
        /// <summary>
        /// Built when the instance is constructed and shared by every method. It is never replaced.
        /// </summary>
        AdapterHSBA objAdapterHSBA = new AdapterHSBA();
        /// <summary>
        /// Returns an int, while checkUser returns a string and checkUSER a bool. C# is
        /// case-sensitive, so checkUser and checkUSER are distinct members with different
        /// parameters.
        /// </summary>
        public int CheckTaiKhoan(string pTaiKhoan, string pMatKhau)
        {
            return objAdapterHSBA.CheckTaiKhoan(pTaiKhoan, pMatKhau);
        }
        public string checkUser(string pUsername, string pPassword)
        {
            return objAdapterHSBA.checkUser(pUsername, pPassword);
        }
        public bool checkUSER(string pMaBN, string pMaBA, string pMaKB, string pTaiKhoan)
        {
            return objAdapterHSBA.checkUSER(pMaBN, pMaBA, pMaKB, pTaiKhoan);
        }

        /// <summary>
        /// Same four keys, in the same order, as checkUSER.
        /// </summary>
        public bool checkNhapBenhAn(string pMaBN, string pMaBA, string pMaKB, string pTaiKhoan)
        {
            return objAdapterHSBA.checkNhapBenhAn(pMaBN, pMaBA, pMaKB, pTaiKhoan);

        }

        public int CheckDuocKham(string pTaiKhoan)
        {
            return objAdapterHSBA.CheckDuocKham(pTaiKhoan);
        }
        public Hashtable getPhanChung(string pMaBN, string pMaBA, string pMaKB)
        {
            return objAdapterHSBA.getPhanChung(pMaBN, pMaBA, pMaKB);
        }
        public Hashtable getChanDoanDauTien(string pMaBN, string pMaBA, string pMaKB)
        {
            return objAdapterHSBA.getChanDoanDauTien(pMaBN, pMaBA, pMaKB);
        }
        public Hashtable getThongTinTongKet(string pMaBN, string pMaBA, string pMaKB)
        {
            return objAdapterHSBA.getThongTinTongKet(pMaBN, pMaBA, pMaKB);
        }
        public DataTable getNoiGioiThieu()
        {
            return objAdapterHSBA.getNoiGioiThieu();
        }
        public DataTable getTrucTiepVao()
        {
            return objAdapterHSBA.getTrucTiepVao();
        }

        public DataTable getXuTriRaVien()
        {
            return objAdapterHSBA.getXuTriRaVien();
        }
        public DataTable getKQDieuTri()
        {
            return objAdapterHSBA.getKQDieuTri();
        }
        public DataTable getChuyenVien()
        {
            return objAdapterHSBA.getChuyenVien();
        }
        public Hashtable getThongTinCV(string pMaBN, string pMaBA, string pMaKB)
        {
            return objAdapterHSBA.getThongTinCV(pMaBN, pMaBA, pMaKB);
        }
        /// <summary>
        /// Maps one code to an int. getThongTinKQDT adds pMaKQ to pMaXT.
        /// </summary>
        public int getThongTinXTRV(string pMaXT)
        {
            return objAdapterHSBA.getThongTinXTRV(pMaXT);
        }
        public int getThongTinKQDT(string pMaXT, string pMaKQ)
        {
            return objAdapterHSBA.getThongTinKQDT(pMaXT, pMaKQ);
        }
        public DataTable getChuyenKhoa(string pMaBN, string pMaBA, string pMaKB)
        {
            return objAdapterHSBA.getChuyenKhoa(pMaBN, pMaBA, pMaKB);
        }
        /// <summary>
        /// The calculation happens in the adapter. The result is returned as an object, which
        /// callers must cast.
        /// </summary>
        public Object TinhNgay(DateTime pNgayBD, DateTime pNgayKT)
        {
            return objAdapterHSBA.TinhNgay(pNgayBD, pNgayKT);
        }
        /// <summary>
        /// pTrucTiepVao, pNoiGioiThieu and pLanThu are the only ints, and the rest of the section
        /// fields are strings.
        /// </summary>
        public void InsertChung(string pMaBN, string pMaBA, string pMaKB, string pMaHSBA, int pTrucTiepVao,
            int pNoiGioiThieu, int pLanThu, string pBenhDanh, string pBatCuong, string pBieu, string pTangPhu,
            string pKinhMach, string pDinhViBenh, string pNguyenNhan, string pTaiKhoan)
        {
            objAdapterHSBA.InsertChung(pMaBN, pMaBA, pMaKB, pMaHSBA, pTrucTiepVao, pNoiGioiThieu, pLanThu, pBenhDanh, pBatCuong,
                pBieu, pTangPhu, pKinhMach, pDinhViBenh, pNguyenNhan, pTaiKhoan);
        }
        public void InsertYHHD(string pMaBN, string pMaBA, string pMaKB, string pMaHSBA, string pBenhSu, string pTSBanThan,
            string pTSGiaDinh, string pDDBenhTat, string pToanThan, string pTuanHoan, string pHoHap, string pTieuHoa, string pTietNieu, string pThanKinh,
            string pCoXuongKhop, string pTMH, string pRMH, string pBenhLyKhac, string pMoTaBenhLy, 
            string pCLS, string pTomTatBenhAn, string pPhanBiet, string pTaiKhoan)
        {
            objAdapterHSBA.InsertYHHD(pMaBN, pMaBA, pMaKB, pMaHSBA, pBenhSu, pTSBanThan,
           pTSGiaDinh, pDDBenhTat, pToanThan, pTuanHoan, pHoHap, pTieuHoa, pTietNieu, pThanKinh,
           pCoXuongKhop, pTMH, pRMH, pBenhLyKhac, pMoTaBenhLy, 
           pCLS, pTomTatBenhAn, pPhanBiet, pTaiKhoan);
        }
        /// <summary>
        /// Argument order must match the adapter exactly. Runs of neighbours share a type, such as
        /// the strings pHo, pCo, pKhong and the ints pCoHo, pKhongHo, pO, pNac, so a swapped pair
        /// still compiles.
        /// </summary>
        public void InsertVongChan(string pMaBN, string pMaBA, string pMaKB, string pMaHSBA,
            string pHinhThai, string pThan, string pSac, string pTrach, string pChatluoi, string pSacluoi,
            string pReuluoi, string pMotavongchan, string pTiengnoi, string pHoitho, string pHo, string pCo, string pKhong, string pHolientuc,
            int pCoMui, string pMui, int pChatThai, string pBl_chatthai, string pMotavanchan, int pCoHo, int pKhongHo,
            int pO, int pNac,string pTaiKhoan)
        {
            objAdapterHSBA.InsertVongChan(pMaBN, pMaBA, pMaKB, pMaHSBA, pHinhThai, pThan, pSac, pTrach, pChatluoi, pSacluoi,
            pReuluoi, pMotavongchan, pTiengnoi, pHoitho, pHo, pCo, pKhong, pHolientuc,
            pCoMui, pMui, pChatThai, pBl_chatthai, pMotavanchan, pCoHo, pKhongHo,
            pO, pNac,pTaiKhoan);
        }
        /// <summary>
        /// The string fields end at pMota_vanchan. A long run of ints from pCoho to pDieukien
        /// follows, including the one named Ngu, and then pTaiKhoan. Keep each in its slot when
        /// editing.
        /// </summary>
        public void InsertVanChan(string pMaBN, string pMaBA, string pMaKB, string pMaHSBA, string pHannhiet,
            string pBl_hannhiet, string pMohoi, string pBl_daumat, string pBl_lung, string pBl_bungnguc, string pBl_an, string pBl_uong, string pBl_tieutien, string pBl_daitien,
            string pBl_ngu, string pBl_kinhnguyet, string pBl_thongkinh, string pBl_doiha, string pBl_sinhducnam, string pBl_sinhducnu, string pMota_vanchan,
            int pCoho, int pKhongho, int pO, int pNac,int pComui,int pDaumat,int pLung,int pBung,
            int pChantay,int pAn,int pUong,int pDaitieutien,int Ngu,int pKinhnguyet,int pSinhduc,int pChatthai, int pDieukien, 
            string pTaiKhoan)
        {
            objAdapterHSBA.InsertVanChan(pMaBN, pMaBA, pMaKB, pMaHSBA, pHannhiet,
             pBl_hannhiet, pMohoi, pBl_daumat, pBl_lung, pBl_bungnguc, pBl_an, pBl_uong, pBl_tieutien, pBl_daitien,
            pBl_ngu, pBl_kinhnguyet, pBl_thongkinh, pBl_doiha, pBl_sinhducnam, pBl_sinhducnu, pMota_vanchan,
             pCoho, pKhongho, pO, pNac, pComui, pDaumat, pLung, pBung,
             pChantay, pAn, pUong, pDaitieutien, Ngu , pKinhnguyet, pSinhduc, pChatthai, pDieukien,
            pTaiKhoan);

        }
        /// <summary>
        /// pdtyhct and pdtyhhd are the only int parameters. Every other section field is a string.
        /// </summary>
        public void InsertThietChan(string pMaBN, string pMaBA, string pMaKB, string pMaHSBA, string pxc_da, string pxc_mohoi, string pxc_coxuongkhop,
            string pxc_bung, string pmachchan, string ptongkhan_phai, string ptongkhan_trai, string pvikhantrai_thon, string pvikhantrai_quan,
            string pvikhantrai_xich, string pvikhanphai_thon, string pvikhanphai_quan, string pvikhanphai_xich, string pmota_thietchan, string ptomtat_tuchan,
            string pbienchung_luantri, string ptangphu_kinhlac, string pchandoan_nguyennhan, int pdtyhct, string pyhct_phapdieutri, string pyhct_phuongthuoc, string pyhct_phuonghuyet, string pyhct_xoabop,
            string pyhct_khac, int pdtyhhd, string pyhhd_dieutri, string pchedo_dinhduong, string pchedo_chamsoc, string ptienluong, 
            string pTaiKhoan)
        {
            objAdapterHSBA.InsertThietChan(pMaBN, pMaBA, pMaKB, pMaHSBA, pxc_da, pxc_mohoi, pxc_coxuongkhop,
           pxc_bung, pmachchan, ptongkhan_phai, ptongkhan_trai, pvikhantrai_thon, pvikhantrai_quan,
           pvikhantrai_xich, pvikhanphai_thon, pvikhanphai_quan, pvikhanphai_xich, pmota_thietchan, ptomtat_tuchan,
            pbienchung_luantri, ptangphu_kinhlac, pchandoan_nguyennhan, pdtyhct, pyhct_phapdieutri, pyhct_phuongthuoc, pyhct_phuonghuyet, pyhct_xoabop,
           pyhct_khac, pdtyhhd, pyhhd_dieutri, pchedo_dinhduong, pchedo_chamsoc, ptienluong, pTaiKhoan);
        }
        /// <summary>
        /// Five int counts, from pnumxquang through pnumkhac, sit between the string fields. Their
        /// order matters as much as the strings'.
        /// </summary>
        public void InsertTongKet(string pMaBN, string pMaBA, string pMaKB, string pMaHSBA, string pdienbiencls, string ptomtatkq,
            string ptinhtrang, string phuongdt, int pnumxquang, int pnumctscanner, int pnumsieuam, int pnumxetnghiem, int pnumkhac,
            string pppdieutri_yhhd, string pppdieutri_yhct, string pTaiKhoan)
        {
            objAdapterHSBA.InsertTongKet(pMaBN, pMaBA, pMaKB, pMaHSBA, pdienbiencls, ptomtatkq, ptinhtrang, phuongdt, pnumxquang, pnumctscanner, pnumsieuam, pnumxetnghiem, pnumkhac, pppdieutri_yhhd, pppdieutri_yhct, pTaiKhoan);
        }
        /// <summary>
        /// The only read that also takes pMaHSBA.
        /// </summary>
        public Hashtable getBenhAn(string pMaBN, string pMaBA, string pMaKB, string pMaHSBA)
        {
            return objAdapterHSBA.getBenhAn(pMaBN, pMaBA, pMaKB, pMaHSBA);
        }
        public DataTable getQTDieuTri(string pMaBN, string pMaBA)
        {
            return objAdapterHSBA.getQTDieuTri(pMaBN, pMaBA);
        }
        /// <summary>
        /// Same signature as getCLS below: the two keys, a DateTime and pIDDienBien as a string.
        /// </summary>
        public DataTable getThuoc(string pMaBN, string pMaBA, DateTime pNgay, string pIDDienBien)
        {
            return objAdapterHSBA.getThuoc(pMaBN, pMaBA, pNgay, pIDDienBien);
        }
        public DataTable getCLS(string pMaBN, string pMaBA, DateTime pNgay, string pIDDienBien)
        {
            return objAdapterHSBA.getCLS(pMaBN, pMaBA, pNgay,pIDDienBien);
        }
        public DataTable getInToDieuTri(string pMaBN, string pMaBA)
        {
            return objAdapterHSBA.getInToDieuTri(pMaBN, pMaBA);
        }
        /// <summary>
        /// Untyped result looked up by parameter name. Callers cast it themselves.
        /// </summary>
        public Object getThamSo(string pTenTS)
        {
            return objAdapterHSBA.getThamSo(pTenTS);
        }
        /// <summary>
        /// Both amounts are doubles, and pTaiKhoan and pTenMay follow them to the adapter.
        /// </summary>
        public void updateTienThu(double pTienThu, double pLuongTT, string pTaiKhoan, string pTenMay)
        {
              objAdapterHSBA.updateTienThu(pTienThu, pLuongTT, pTaiKhoan, pTenMay);
        }
    }
}
