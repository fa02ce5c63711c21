/*
 * Fronts a ChiDinhCLSAdapter with methods that each make exactly one adapter call, passing
 * arguments on unchanged and returning the adapter's result, so no validation, caching or
 * exception handling happens here. The adapter is built in the constructor from the pThang string,
 * so an instance stays bound to the value given when it was created. The parameterless Insert,
 * Update and Delete act on the entity held in the chidinhcls property, which the caller must fill
 * first. Every other method works only from its own parameters and never touches that entity.
 */
using System;
using DataAccess;
using DataAccess.Adapter;
using DataAccess.Entity;
using System.Data;
using System.Collections;
using System.Drawing;

namespace BusinessLogic
{
	public class ChiDinhCLS
	{
		/// <summary>
		/// Not assigned at its declaration and set only in the constructor, because the adapter
		/// needs pThang; every method below dereferences it.
		/// </summary>
		protected ChiDinhCLSAdapter objChiDinhCLSAdapter;
		/// <summary>
		/// Starts as an empty entity, so Insert, Update and Delete send that object if the property
		/// was never set. The setter stores the caller's object by reference, so later changes the
		/// caller makes to it are what gets written.
		/// </summary>
		protected DataAccess.Entity.ChiDinhCLS objChiDinhCLS = new DataAccess.Entity.ChiDinhCLS();

		public DataAccess.Entity.ChiDinhCLS chidinhcls
		{
			set { objChiDinhCLS = value; }
			get { return objChiDinhCLS; }
		}

		/// <summary>
		/// Nothing else in this class replaces the adapter, so using a different pThang means
		/// creating a new ChiDinhCLS.
		/// </summary>
		public ChiDinhCLS(string pThang)
		{
			objChiDinhCLSAdapter = new ChiDinhCLSAdapter(pThang);
		}

		/// <summary>
		/// Comes back typed only as object, so callers cast it themselves; getChuky below returns a
		/// byte array instead.
		/// </summary>
		public object GetChuKy(string pMaNv)
		{
			return this.objChiDinhCLSAdapter.GetChuKy(pMaNv);
		}

		/// <summary>
		/// Takes the same three inputs as getChuky but returns a DataTable rather than raw bytes;
		/// pImageNone is handed to the adapter untouched.
		/// </summary>
		public DataTable GetTableChuKy(string pMaNV, string pInChyKy, Image pImageNone)
		{
			return this.objChiDinhCLSAdapter.GetTableChuKy(pMaNV, pInChyKy, pImageNone);
		}

		public byte[] getChuky(string pMaNV, string pInChyKy, Image pImageNone)
		{
			return this.objChiDinhCLSAdapter.getChuky(pMaNV, pInChyKy, pImageNone);
		}

		/// <summary>
		/// Writes the entity currently held by chidinhcls, or the initial empty entity if the
		/// property was never set.
		/// </summary>
		public bool Insert()
		{
			return objChiDinhCLSAdapter.Insert(objChiDinhCLS);
		}

		/// <summary>
		/// This parameterless form sends the held entity. The overload taking pMaBN, pMaKB, pMaBA
		/// and pDieuKien further down does not use that entity at all.
		/// </summary>
		public bool Update()
		{
			return objChiDinhCLSAdapter.Update(objChiDinhCLS);
		}

		public bool Delete()
		{
			return objChiDinhCLSAdapter.Delete(objChiDinhCLS);
		}

		/// <summary>
		/// This is the widest of three GetChiDinhCLS overloads, and C# picks among them by argument
		/// list. Two arguments (a string and a DateTime) reach the pNgayKCB form. Three arguments
		/// ending in an int reach the pNoiTru form.
		/// </summary>
		public DataTable GetChiDinhCLS(string pMaBN, string pMaBA, int pToaCon, string pMaCon, string pPhieuYCChuan, int pThongTu37, DateTime pNgayVV)
		{
			return objChiDinhCLSAdapter.GetChiDinhCLS(pMaBN, pMaBA, pToaCon, pMaCon, pPhieuYCChuan, pThongTu37, pNgayVV);
		}

		public Hashtable getMaPhongCLS(string pMaCLS)
		{
			return objChiDinhCLSAdapter.getMaPhongCLS(pMaCLS);
		}

		public DataTable GetTile(int pGB)
		{
			return objChiDinhCLSAdapter.GetTile(pGB);
		}

		/// <summary>
		/// Returns a DataSet rather than a DataTable, so callers read the result's tables by index
		/// or name.
		/// </summary>
		public DataSet GetChiDinhCLS_Group(string pMaBN, string pMaBA, int pToaCon, string pMaCon)
		{
			return objChiDinhCLSAdapter.GetChiDinhCLS_Group(pMaBN, pMaBA, pToaCon, pMaCon);
		}

		public DataTable GetCLSDaCD_Group(string pMaBN, string pMaBA, string pNgayGioCD)
		{
			return objChiDinhCLSAdapter.GetCLSDaCD_Group(pMaBN, pMaBA, pNgayGioCD);
		}

		public DataTable getDMPhieuYC()
		{
			return objChiDinhCLSAdapter.getDMPhieuYC();
		}

		public DataTable GetChiDinhGBDichVu(string pMaBN, string pMaBA, string pKho)
		{
			return objChiDinhCLSAdapter.GetChiDinhGBDichVu(pMaBN, pMaBA, pKho);
		}

		/// <summary>
		/// Chosen when the third argument is the int pNoiTru; unlike the seven-argument form it
		/// takes pMaKB as its second key rather than pMaBA.
		/// </summary>
		public DataTable GetChiDinhCLS(string pMABN, string pMaKB, int pNoiTru)
		{
			return objChiDinhCLSAdapter.GetChiDinhCLS(pMABN, pMaKB, pNoiTru);
		}

		/// <summary>
		/// pDieuKien is forwarded as an opaque string, so whatever text the caller builds is
		/// exactly what the adapter receives.
		/// </summary>
		public bool Update(string pMaBN, string pMaKB, string pMaBA, string pDieuKien)
		{
			return objChiDinhCLSAdapter.Update(pMaBN, pMaKB, pMaBA, pDieuKien);
		}

		public DataTable GetChiDinhCLS(string pMaBA, DateTime pNgayKCB)
		{
			return objChiDinhCLSAdapter.GetChiDinhCLS(pMaBA, pNgayKCB);
		}

		public DataTable GetCLS(string pMaBN, DateTime pNgayKCB)
		{
			return objChiDinhCLSAdapter.GetCLS(pMaBN, pNgayKCB);
		}

		/// <summary>
		/// DS_GetLSCLS and GetLSCLS come in matching pairs: one keyed by a date, the other by pMaBA
		/// with pNoiTru. The DS_ forms return a DataSet and the others a single DataTable.
		/// </summary>
		public DataSet DS_GetLSCLS(string pMaBN, DateTime pNgay)
		{
			return objChiDinhCLSAdapter.DS_GetLSCLS(pMaBN, pNgay);
		}

		public DataSet DS_GetLSCLS(string pMaBN, string pMaBA, int pNoiTru)
		{
			return objChiDinhCLSAdapter.DS_GetLSCLS(pMaBN, pMaBA, pNoiTru);
		}

		public DataTable GetLSCLS(string pMaBN, DateTime pNgay)
		{
			return objChiDinhCLSAdapter.GetLSCLS(pMaBN, pNgay);
		}

		public DataTable GetLSCLS(string pMaBN, string pMaBA, int pNoiTru)
		{
			return objChiDinhCLSAdapter.GetLSCLS(pMaBN, pMaBA, pNoiTru);
		}

		/// <summary>
		/// pNgay is a long here, unlike the DateTime in UpdateOneCLS, so the caller supplies it in
		/// the numeric form the adapter expects; pTaiKhoan and pTenMay are passed along with the
		/// keys.
		/// </summary>
		public bool DeleteCLS(string pMaBN, string pMaKB, string pMaBA, string pMaCLS, long pNgay, string pTaiKhoan, string pTenMay)
		{
			return objChiDinhCLSAdapter.DeleteCLS(pMaBN, pMaKB, pMaBA, pMaCLS, pNgay, pTaiKhoan, pTenMay);
		}

		public DataTable GetCLSChuaChuyenVaoNoiTru(string pMaDV)
		{
			return objChiDinhCLSAdapter.GetCLSChuaChuyenVaoNoiTru(pMaDV);
		}

		public void UpdateOneCLS(string pMaBN, string pMaKB, string pMaBA, string pMaCLS, DateTime pNgay)
		{
			objChiDinhCLSAdapter.UpdateOneCLS(pMaBN, pMaKB, pMaBA, pMaCLS, pNgay);
		}

		public bool KiemTraLayGiaBo(string pMaCLS)
		{
			return objChiDinhCLSAdapter.KiemTraLayGiaBo(pMaCLS);
		}

		public DataTable GetCLSCon(string pMaCLS)
		{
			return objChiDinhCLSAdapter.GetCLSCon(pMaCLS);
		}

		/// <summary>
		/// The whole detail table goes to the adapter in one call, with no rows inspected or
		/// filtered here.
		/// </summary>
		public void UpdateChuyenCLS(DataTable pDtChiTiet)
		{
			objChiDinhCLSAdapter.UpdateChuyenCLS(pDtChiTiet);
		}

		public DataTable VatTuKemTheo(string pDieuKien)
		{
			return objChiDinhCLSAdapter.VatTuKemTheo(pDieuKien);
		}

		public bool ThanhPhiVanChuyen(string macc, string maql, int themoi)
		{
			return objChiDinhCLSAdapter.ThanhPhiVanChuyen(macc, maql, themoi);
		}

		public DataTable getCauhinhCLS(string pLoaiCLS, int pThongTu37)
		{
			return objChiDinhCLSAdapter.getCauhinhCLS(pLoaiCLS, pThongTu37);
		}

		public DataTable getMaCLSCauhinh(int pThongTu37)
		{
			return objChiDinhCLSAdapter.getMaCLSCauhinh(pThongTu37);
		}

		public DataTable getMLCauhinh()
		{
			return objChiDinhCLSAdapter.getMLCauhinh();
		}

		public Hashtable GetMaloaiCauHinhXN(string pMaCLS)
		{
			return this.objChiDinhCLSAdapter.GetMaloaiCauHinhXN(pMaCLS);
		}

		public void UpdateCLS_DV(string pMaBN, string pMaBA)
		{
			objChiDinhCLSAdapter.UpdateCLS_DV(pMaBN, pMaBA);
		}

		public bool KiemTraCLSKTC(string pMaCLS)
		{
			return objChiDinhCLSAdapter.KiemTraCLSKTC(pMaCLS);
		}

		public bool KiemTraCLSCoKQ(string pMaCLS)
		{
			return objChiDinhCLSAdapter.KiemTraCLSCoKQ(pMaCLS);
		}

		public bool KiemTraCLSChuaTH(string pMaCLS, string pMaBN, string pMaBA)
		{
			return objChiDinhCLSAdapter.KiemTraCLSChuaTH(pMaCLS, pMaBN, pMaBA);
		}

		public DataTable GetPhauThuat(string pMaBN, string pMaBA)
		{
			return objChiDinhCLSAdapter.GetPhauThuat(pMaBN, pMaBA);
		}

		public DataTable GetHoiChan(string pMaBN, string pMaBA)
		{
			return objChiDinhCLSAdapter.GetHoiChan(pMaBN, pMaBA);
		}

		/// <summary>
		/// The two GetDateMax overloads differ only in the third argument: a DateTime selects this
		/// one and a string pMathe selects the next.
		/// </summary>
		public Hashtable GetDateMax(string pMaBN, string pMaCLS, DateTime pNgayCD)
		{
			return objChiDinhCLSAdapter.GetDateMax(pMaBN, pMaCLS, pNgayCD);
		}

		public Hashtable GetDateMax(string pMaBN, string pMaCLS, string pMathe)
		{
			return objChiDinhCLSAdapter.GetDateMax(pMaBN, pMaCLS, pMathe);
		}

		public Hashtable GetNgayDMCLS(string pMaCLS)
		{
			return objChiDinhCLSAdapter.GetNgayDMCLS(pMaCLS);
		}

		/// <summary>
		/// The public name differs from the adapter member it calls, KiemDoiTuongBaoHiem; use that
		/// name when tracing the query.
		/// </summary>
		public bool KiemTraDoiTuong(string pMaDT)
		{
			return objChiDinhCLSAdapter.KiemDoiTuongBaoHiem(pMaDT);
		}

		/// <summary>
		/// Twelve arguments are passed in this exact order. The amounts are doubles here while
		/// UpdateCheckTP takes decimals, so callers moving between the two convert them.
		/// </summary>
		public void UpdateCheckDV(string pMaBN, string pMaBA, string pMaCLS, DateTime pNgayKCB, double pDonGia, double pGiaBH, double pChenhLech, double pThanhTien, int pDichVu, string pUserName, string pTenMay, Int32 pTile)
		{
			objChiDinhCLSAdapter.UpdateCheckDV(pMaBN, pMaBA, pMaCLS, pNgayKCB, pDonGia, pGiaBH, pChenhLech, pThanhTien, pDichVu, pUserName, pTenMay, pTile);
		}

		/// <summary>
		/// Takes its amounts as decimal, not double, and has an int pThuPhi where UpdateCheckDV has
		/// pDichVu and pTile.
		/// </summary>
		public void UpdateCheckTP(string pMaBN, string pMaBA, string pMaCLS, DateTime pNgayKCB, int pThuPhi, string pUserName, string pTenMay, decimal giabhdm, decimal dongia, decimal giabh, decimal thanhtien)
		{
			objChiDinhCLSAdapter.UpdateCheckTP(pMaBN, pMaBA, pMaCLS, pNgayKCB, pThuPhi, pUserName, pTenMay, giabhdm, dongia, giabh, thanhtien);
		}

		/// <summary>
		/// Has the same argument list as UpdateCheckDV without pDichVu, keeping pTile as the last
		/// argument.
		/// </summary>
		public void UpdateTile(string pMaBN, string pMaBA, string pMaCLS, DateTime pNgayKCB, double pDonGia, double pGiaBH, double pChenhLech, double pThanhTien, string pUserName, string pTenMay, Int32 pTile)
		{
			objChiDinhCLSAdapter.UpdateTile(pMaBN, pMaBA, pMaCLS, pNgayKCB, pDonGia, pGiaBH, pChenhLech, pThanhTien, pUserName, pTenMay, pTile);
		}

		public DataTable GetDmLoaiCLS(string pMaKho)
		{
			return objChiDinhCLSAdapter.GetDmLoaiCLS(pMaKho);
		}

		public String getTenLoai(string pmaloai)
		{
			return objChiDinhCLSAdapter.getTenLoai(pmaloai);
		}

		public String getTenKho(string pkho)
		{
			return objChiDinhCLSAdapter.getTenKho(pkho);
		}

		public Hashtable GetCLS_GB_PT(string pMaCLS, string pKho)
		{
			return objChiDinhCLSAdapter.GetCLS_GB_PT(pMaCLS, pKho);
		}

		public Hashtable GetCLS_Cha(string pMaCLS)
		{
			return objChiDinhCLSAdapter.GetCLS_Cha(pMaCLS);
		}

		public bool CheckExistCLS(string pmacls, string pkho)
		{
			return objChiDinhCLSAdapter.CheckExistCLS(pmacls, pkho);
		}

		public Boolean CheckIDDienBien_GB(string pMaBN, string pMaBA, string pMaKB, string pMaCLS, string pIDDienBien)
		{
			return objChiDinhCLSAdapter.CheckIDDienBien_GB(pMaBN, pMaBA, pMaKB, pMaCLS, pIDDienBien);
		}

		public String GetTriSoBT(string pmacls)
		{
			return objChiDinhCLSAdapter.GetTriSoBT(pmacls);
		}

		public System.Data.DataTable getMaTheCLS(string pMaBN, string pMaBA, string pMaKB, string pMaThe)
		{
			return objChiDinhCLSAdapter.getMaTheCLS(pMaBN, pMaBA, pMaKB, pMaThe);
		}

		public System.Data.DataTable getNgayGiuongKQ(string pMaBN, string pMaBA, string pMaKB, string pMaCLS, string pMaDV)
		{
			return objChiDinhCLSAdapter.getNgayGiuongKQ(pMaBN, pMaBA, pMaKB, pMaCLS, pMaDV);
		}

		/// <summary>
		/// All parameters of the three getMaGiuongQTDieuTri overloads are strings, so the overload
		/// is picked by count alone. One argument reaches the pMaDV form, two reach this one, and
		/// three reach the pMaKhoa form.
		/// </summary>
		public System.Data.DataTable getMaGiuongQTDieuTri(string pMaBN, string pMaBA)
		{
			return objChiDinhCLSAdapter.getMaGiuongQTDieuTri(pMaBN, pMaBA);
		}

		public System.Data.DataTable getDSToaThuPhi(string pMaBN, string pMaBA)
		{
			return objChiDinhCLSAdapter.getDSToaThuPhi(pMaBN, pMaBA);
		}

		public System.Data.DataTable getMaGiuongQTDieuTri(string pMaDV)
		{
			return objChiDinhCLSAdapter.getMaGiuongQTDieuTri(pMaDV);
		}

		public Hashtable getThongTinBN(string pMaBN, string pMaBA, string pMaKB)
		{
			return objChiDinhCLSAdapter.getThongTinBN(pMaBN, pMaBA, pMaKB);
		}

		public Hashtable getThongTinGB(string pMaBN, string pMaBA, string pMaKB)
		{
			return objChiDinhCLSAdapter.getThongTinGB(pMaBN, pMaBA, pMaKB);
		}

		public DataTable getDSIDDienBien(string pMaBN, string pMaBA, string pMaKB, string pNgayGio)
		{
			return objChiDinhCLSAdapter.getDSIDDienBien(pMaBN, pMaBA, pMaKB, pNgayGio);
		}

		public DataTable getDSGiuongBenh(string pMaKhoa)
		{
			return objChiDinhCLSAdapter.getDSGiuongBenh(pMaKhoa);
		}

		public DataTable getMaGiuongQTDieuTri(string pMaKhoa, string pMaBN, string pMaBA)
		{
			return objChiDinhCLSAdapter.getMaGiuongQTDieuTri(pMaKhoa, pMaBN, pMaBA);
		}

		public void UpdateMaTheCLS(string pMaBN, string pMaBA, string pMaKB, string pTheCu, string pTheMoi, string pTaiKhoan, string pTenMay)
		{
			objChiDinhCLSAdapter.UpdateMaTheCLS(pMaBN, pMaBA, pMaKB, pTheCu, pTheMoi, pTaiKhoan, pTenMay);
		}

		/// <summary>
		/// checkAll and pMaDV are forwarded as given next to both dates; any effect the flag has is
		/// decided in the adapter.
		/// </summary>
		public void UpdateMaGiuongKQ(string pMaBN, string pMaBA, string pMaKB, string pMaCLS, string pIDChiDinh, DateTime pNgayKQ, DateTime pNgayKCB, string pTaiKhoan, string pTenMay, bool checkAll, string pMaDV)
		{
			objChiDinhCLSAdapter.UpdateMaGiuongKQ(pMaBN, pMaBA, pMaKB, pMaCLS, pIDChiDinh, pNgayKQ, pNgayKCB, pTaiKhoan, pTenMay, checkAll, pMaDV);
		}

		public void UpdateIDDienBien(string pMaBN, string pMaBA, string pMaKB, string pDienBienCu, string pDienBienMoi, string pTaiKhoan, string pTenMay)
		{
			objChiDinhCLSAdapter.UpdateIDDienBien(pMaBN, pMaBA, pMaKB, pDienBienCu, pDienBienMoi, pTaiKhoan, pTenMay);
		}

		public void UpdateMaGiuong(string pMaBN, string pMaBA, string pMaGiuong, string pTaiKhoan, string pTenMay)
		{
			objChiDinhCLSAdapter.UpdateMaGiuong(pMaBN, pMaBA, pMaGiuong, pTaiKhoan, pTenMay);
		}

		public void UpdateMaGiuongTheoIDDienBien(string pIDDienBien, string pMaBN, string pMaBA, string pMaGiuong, string pTaiKhoan, string pTenMay)
		{
			objChiDinhCLSAdapter.UpdateMaGiuongTheoIDDienBien(pIDDienBien, pMaBN, pMaBA, pMaGiuong, pTaiKhoan, pTenMay);
		}

		public void RemoveMaGiuong(string pMaGiuong, string pMaBN, string pMaBA, string pMaDV, string pTaiKhoan, string pTenMay)
		{
			objChiDinhCLSAdapter.RemoveMaGiuong(pMaGiuong, pMaBN, pMaBA, pMaDV, pTaiKhoan, pTenMay);
		}

		public void UpdateToaThuPhi(string pMaBN, string pMaBA, string pMaGiuong, string pTaiKhoan, string pTenMay)
		{
			objChiDinhCLSAdapter.UpdateToaThuPhi(pMaBN, pMaBA, pMaGiuong, pTaiKhoan, pTenMay);
		}

		public bool KiemTraCLS_ICD(string pMaCLS)
		{
			return objChiDinhCLSAdapter.KiemTraCLS_ICD(pMaCLS);
		}

		/// <summary>
		/// One KiemTraCLS_ICD overload sends pMaCLS alone; this one also sends pMaICD.
		/// </summary>
		public bool KiemTraCLS_ICD(string pMaCLS, string pMaICD)
		{
			return objChiDinhCLSAdapter.KiemTraCLS_ICD(pMaCLS, pMaICD);
		}

		public System.Collections.Hashtable KiemTraChiDinhCLS(string pMaCLS)
		{
			return objChiDinhCLSAdapter.KiemTraChiDinhCLS(pMaCLS);
		}

		/// <summary>
		/// pSoTien arrives as a string, so any formatting of the amount is done by the caller
		/// before this call.
		/// </summary>
		public void GhiNhatKy(string pMaBV, string pTaiKhoan, string pTenMay, string pSoTien)
		{
			this.objChiDinhCLSAdapter.GhiNhatKy(pMaBV, pTaiKhoan, pTenMay, pSoTien);
		}

		public DataTable getDSKhoa()
		{
			return objChiDinhCLSAdapter.getDSKhoa();
		}

		public DataTable getDSTuTruc(string pMaKhoa)
		{
			return objChiDinhCLSAdapter.getDSTuTruc(pMaKhoa);
		}

		public DataTable getDangDuTru(string pMaKhoa, string pMaTuTuc)
		{
			return objChiDinhCLSAdapter.getDangDuTru(pMaKhoa, pMaTuTuc);
		}

		public void updateDangDuTru(string pMaKhoa, string pMaTuTuc, string pTaiKhoan, string pTenMay)
		{
			objChiDinhCLSAdapter.updateDangDuTru(pMaKhoa, pMaTuTuc, pTaiKhoan, pTenMay);
		}

		public DataTable getDSBacsi()
		{
			return objChiDinhCLSAdapter.getDSBacsi();
		}

		public DataTable getChonBS()
		{
			return objChiDinhCLSAdapter.getChonBS();
		}

		public DataTable getDSDienBien(string pMaBN, string pMaBA, string pMaKB)
		{
			return objChiDinhCLSAdapter.getDSDienBien(pMaBN, pMaBA, pMaKB);
		}

		public bool checkXoaDienBien(string pMaBN, string pMaBA, string pIDienBien)
		{
			return objChiDinhCLSAdapter.checkXoaDienBien(pMaBN, pMaBA, pIDienBien);
		}

		/// <summary>
		/// Returns the adapter's string rather than a bool; checkXoaDienBien above is the separate
		/// bool query.
		/// </summary>
		public string xoaDienBien(string pMaBN, string pMaBA, string pMaKB, string pIDDienBien, string pTaiKhoan, string pTenMay)
		{
			return objChiDinhCLSAdapter.xoaDienBien(pMaBN, pMaBA, pMaKB, pIDDienBien, pTaiKhoan, pTenMay);
		}

		public string getDienThoaiKhoa(string pmakhoa)
		{
			return objChiDinhCLSAdapter.getDienThoaiKhoa(pmakhoa);
		}

		public string getNguoiNhanMau(string ptaikhoan)
		{
			return objChiDinhCLSAdapter.getNguoiNhanMau(ptaikhoan);
		}

		public byte[] getLogo(string pthamso)
		{
			return objChiDinhCLSAdapter.getLogo(pthamso);
		}
		/// <summary>
		/// Returns an int, not a bool, so callers compare it against the values the adapter
		/// produces.
		/// </summary>
		public int KiemTraBNRaVien(string pMaBN, string pMaBA, string pMaKB)
		{
			return this.objChiDinhCLSAdapter.KiemTraBNRaVien(pMaBN, pMaBA, pMaKB);
		}

		/// <summary>
		/// Named datCompare here but calls the adapter's dateCompare; its int result comes straight
		/// from that method.
		/// </summary>
		public int datCompare(DateTime pNgay1, DateTime pNgay2)
		{
			return this.objChiDinhCLSAdapter.dateCompare(pNgay1, pNgay2);
		}

		/// <summary>
		/// The date is whatever the adapter's getDateSystem supplies; nothing here reads the local
		/// clock.
		/// </summary>
		public DateTime getDateSystem()
		{
			return objChiDinhCLSAdapter.getDateSystem();
		}

		/// <summary>
		/// Takes only the id, whereas CheckIDDienBien_GB above also takes pMaBN, pMaBA, pMaKB and
		/// pMaCLS.
		/// </summary>
		public bool CheckIDDienBien(string pIDdienbien)
		{
			return objChiDinhCLSAdapter.CheckIDDienBien(pIDdienbien);
		}

		public void updateNgayKQ_CK_RV(string mabn, string maba, string makb, string madv, DateTime ngayck_rv)
		{
			objChiDinhCLSAdapter.updateNgayKQ_CK_RV(mabn, maba, makb, madv, ngayck_rv);
		}
	}
}
