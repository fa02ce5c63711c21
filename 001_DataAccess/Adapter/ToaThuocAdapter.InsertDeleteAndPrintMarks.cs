/*
 * Saves, deletes and print-marks prescription documents on the shared connection bsConn: a header
 * row goes to tbl_c_chungtu and one detail row per medicine line to tbl_c_pshdxn. Most public
 * writers open a transaction on bsConn, hand it to a private overload of the same name, commit,
 * and on an exception roll back and rethrow. Insert writes the header, then the numbering counter,
 * then the detail rows, then stock changes driven by the temp rows from get_tkdatatemp, and only
 * then clears those temp rows. Queries filter on the shared fields strThang, strNam and strLoaixn,
 * so these must be set before any call. The KiemTra methods only read, and string_lieu_dung only
 * builds dosage text.
 */
using System;
using System.Data;
using Npgsql;
using LibraryApp;

namespace DataAccess.Adapter
{
	public partial class ToaThuocAdapter : PgFunctions
	{
		/// <summary>
		/// Runs CNTonKhoTuTruc and then UpdStatusTemp with "2" and "0", handing both the same
		/// transaction. It commits only if neither call throws; otherwise it rolls back and
		/// rethrows. The order of arguments differs from this method's own parameter list, for
		/// example pKhoCP is passed after pSoLuong.
		/// </summary>
		public void DeleteDetailTuTruc(DateTime pNgayLV, string pSoHD, string pMahh, object pGiavat, object pGiaxuat ,string pHandung,
										string pVisa, string pSolo, double pSoLuong, object pTonKho, string pKhoCP, bool pTheoSoLo)
		{
			NpgsqlTransaction bsTrans = bsConn.BeginTransaction();
			try
			{
                CNTonKhoTuTruc(pSoHD, pMahh, pGiavat, pGiaxuat, pHandung, pSoLuong, pKhoCP, pSolo, pTheoSoLo,bsTrans);
				UpdStatusTemp(pMahh, pSoHD, pNgayLV, "2", "0", bsTrans);
				bsTrans.Commit();
			}catch(Exception ex)
			{
				bsTrans.Rollback();
				throw ex;
			}
		}

		/// <summary>
		/// Entry point for saving a whole prescription in one transaction. It passes true as
		/// pStatus, so the private overload updates the numbering counter and skips the per-row
		/// stock update inside its detail loop.
		/// </summary>
		public void Insert(string pSTT, int pLoaiToa, string pIDDienBien, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, string pMaBN,
			string pMakh, string pMaDT, string pMaThe, string pMaNV, int pNoiTru,string pMaICD, string pKQCDoan, string pMaICDP, string pKQCDoanP
			, object pThanhTien, object pThanhTienVat, object pNgayUong, string pGhiChu, string pTuTruc, object pToaTuTruc, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha
			 , string pSoCTNB, DateTime pNgayTH, string pKyHieu, DateTime pGioLap, object pTraVeDieuTri, object pToaXuatVien
			, object pToaCon, string pMaCon, object pThanhTienBHYT,  string pThanhToan,string pTenkhbl, string pCheDoAn, string pSinhHoat, decimal pBoAn,
            decimal pBenhNang, decimal pTreSot, decimal pThoBatThuong, decimal pPhanCoMau, decimal pTreKhat, string pMaPhong, string pMaCLS, string pIDChiDinh, object pNgayTK, string pmadonthuoc
            , object pLoaiToaTT, bool pTheoSoLo, string pMayhct, string pTenyhct)
		{
			NpgsqlTransaction bsTrans = bsConn.BeginTransaction();
			try
			{
                // The leading true selects the private overload, whose first parameter is bool
                // pStatus.
                Insert(true, pSTT, pLoaiToa, pIDDienBien, pSoHD, pNgayHD, pNgayLap, pMaBN,
                    pMakh, pMaDT, pMaThe, pMaNV, pNoiTru, pMaICD, pKQCDoan, pMaICDP, pKQCDoanP
                    , pThanhTien, pThanhTienVat, pNgayUong, pGhiChu, pTuTruc, pToaTuTruc, pDtChiTiet, pKhoCP, pKhoCPCha
                     , pSoCTNB, pNgayTH, pKyHieu, pGioLap, pTraVeDieuTri, pToaXuatVien
                    , pToaCon, pMaCon, pThanhTienBHYT, pThanhToan, pTenkhbl, pCheDoAn, pSinhHoat, pBoAn,
                    pBenhNang, pTreSot, pThoBatThuong, pPhanCoMau, pTreKhat, pMaPhong, pMaCLS, pIDChiDinh, pNgayTK, pmadonthuoc, pLoaiToaTT, pTheoSoLo,pMayhct,pTenyhct, bsTrans);
				#region Xóa temp
				// DeleteTemp runs here a second time in the same transaction, after the private
				// Insert has already called it at its end.
				DeleteTemp(pSoHD, bsTrans);
				#endregion
				bsTrans.Commit();
			}
			catch(Exception ex)
			{
				bsTrans.Rollback();
				throw ex;
			}
		}

		/// <summary>
		/// pStatus true updates the T_capsoct counter; pStatus false also adjusts stock for every
		/// detail row it writes. All writes use pTrans, so the caller decides whether the whole
		/// save commits.
		/// </summary>
		private void Insert(bool pStatus, string pSTT, object pLoaiToa, string pIDDienBien, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, string pMaBN,
			string pMakh, string pMaDT, string pMaThe, string pMaNV, object pNoiTru, string pMaICD, string pKQCDoan, string pMaICDP, string pKQCDoanP
			, object pThanhTien, object pThanhTienVat, object pNgayUong, string pGhiChu, string pTuTruc, object pToaTuTruc, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha
			 , string pSoCTNB, DateTime pNgayTH, string pKyHieu, DateTime pGioLap, object pTraVeDieuTri, object pToaXuatVien
			, object pToaCon, string pMaCon, object pThanhTienBHYT, string pThanhToan,string pTenkhbl, string pCheDoAn, string pSinhHoat,decimal pBoAn,
            decimal pBenhNang, decimal pTreSot, decimal pThoBatThuong, decimal pPhanCoMau, decimal pTreKhat, string pMaPhong, string pMaCLS
            , string pIDChiDinh, object pNgayTK, string pmadonthuoc, object pLoaiToaTT, bool pTheoSoLo,string mayhct,string tenyhct, NpgsqlTransaction pTrans)
		{
			try
			{
                // An empty pMaPhong is stored as SQL NULL through DBNull.Value. A null pMaPhong is
                // not equal to "", so null itself is passed on.
                System.Object objMaPhong = DBNull.Value;
                if (pMaPhong != "") objMaPhong = pMaPhong;
				#region cb tong nhap xuat
                // Header values in the positional order that PgInsert receives together with
                // aField and aFieldType. A new column has to take the same position in all three.
                object[] obj1 = {pIDDienBien, pSoHD, pNgayHD, pNgayLap
                                   ,strLoaixn,pMaBN,pMakh,pMaDT,pMaThe,pMaNV,strMadvCP, pNoiTru
                                   ,pKhoCPCha,pKhoCP,pThanhTien,pNgayUong
                                   ,pMaICD,pKQCDoan,pMaICDP,pKQCDoanP ,pLoaiToa, strTaiKhoan, pTuTruc, pToaTuTruc
                                   ,strTenMay,strThang,strNam,pGhiChu,pSoCTNB, pKyHieu, pGioLap, pTraVeDieuTri, pThanhTienVat, pToaXuatVien,
                                   pToaCon, pMaCon, pThanhTienBHYT, pThanhToan
                            , pTenkhbl, pCheDoAn, pSinhHoat, pBoAn, pBenhNang, pTreSot, pThoBatThuong, pPhanCoMau, pTreKhat,objMaPhong, pMaCLS, pIDChiDinh, pNgayTK, pmadonthuoc,pLoaiToaTT,mayhct,tenyhct};
				#endregion
				#region fill
				PgInsert(aField, aFieldType, oTableName.tbl_c_chungtu, obj1,pTrans);
				#endregion
				if (pStatus)
				{
					// If SelectCapsoCT finds a counter row for this month, year, loaixn, machine
					// and maloai, its stt is overwritten with pSTT; otherwise a new row is
					// inserted. Convert.ToInt32 throws on text that is not a number, for example
					// "15a", and the exception reaches the caller's rollback.
					if (SelectCapsoCT(pTrans))
						PgUpdate("update " + clsTableName.T_capsoct + " set stt = " + Convert.ToInt32(pSTT) + " where thangkt = '" + strThang + "' and namkt = '" + strNam
							+ "' and upper(loaixn) = '" + strLoaixn.ToUpper() + "' and upper(tenmay) = '" + strTenMay.ToUpper() + "' and maloai = '" + strLoaixnSTT + "'", pTrans);
					else
						PgInsert(aFieldHD, aFieldTypeHD, clsTableName.T_capsoct, new object[] { strThang, strNam, strLoaixn, strTenMay, Convert.ToInt32(pSTT), strLoaixnSTT }, pTrans);
				}
				foreach (DataRow dr in pDtChiTiet.Rows)
				{

                    // A row is skipped when mahh is empty and its sohd differs from pSoHD; a row
                    // with empty mahh but a matching sohd still goes on. Rows whose trangthai is
                    // "2" are also skipped by the else-if below.
                    if ((dr["mahh"]?.ToString() ?? "") == "" && (dr["sohd"]?.ToString() ?? "") != pSoHD) continue;
					else if((dr["trangthai"]?.ToString()??"")!= "2")
					{
						// Putting "0" in front lets an empty or DBNull cell parse as 0. For
						// example "" becomes "0", which is 0, and "2.5" becomes "02.5", which is
						// 2.5. A negative value such as "-1" becomes "0-1" and throws
						// FormatException. Parsing uses the current culture.
						decimal pSoLuong = decimal.Parse("0" + dr["soluong"]?.ToString());
						decimal pSang = decimal.Parse("0" + dr["sang"]?.ToString());
						decimal pTrua = decimal.Parse("0" + dr["trua"]?.ToString());
						decimal pChieu = decimal.Parse("0" + dr["chieu"]?.ToString());
						decimal pToi = decimal.Parse("0" + dr["toi"]?.ToString());
						decimal pGiaban = decimal.Parse("0" + dr["giaban"]?.ToString());
						decimal pThanhtien = decimal.Parse("0" + dr["thanhtien"]?.ToString());
						decimal pTienVat = decimal.Parse("0" + dr["tienvat"]?.ToString());
						decimal pGiabhyt = decimal.Parse("0" + dr["giabhyt"]?.ToString());
						decimal pThanhTienBhyt = decimal.Parse("0" + dr["thanhtienbhyt"]?.ToString());
						decimal pGiaKC = decimal.Parse("0" + dr["giakc"]?.ToString());
						decimal pSTTCT = decimal.Parse("0" + dr["stt"]?.ToString());
                        // The lookups for pBHYT, pIDTH and pThuocNguon use the same "0" prefix, so
                        // a null or empty lookup result becomes 0.
                        decimal pBHYT = decimal.Parse("0" + GetHangHoaBHYT(dr["mahh"]?.ToString() ?? "")?.ToString());
                        decimal pIDTH = decimal.Parse("0" + GetThuocK(dr["mahh"]?.ToString()??"", "")?.ToString());
						string strSolo = dr["solo"]?.ToString() ?? "";
						// strHandung is always empty. It is written into obj2 right after
						// dr["handung"].
						string strHandung = "";
                        decimal pThuocNguon = decimal.Parse("0" + GetNguonKhac(dr["mahh"]?.ToString() ?? "", "")?.ToString());
                        string strDvt = dr["dvt"]?.ToString() ?? "";
                        string strLieu_dung = dr["lieu_dung"]?.ToString() ?? "";
						#region fillcb chung
                        object[] obj2 = {
										  pLoaiToa,pIDDienBien, pSoHD, pNgayHD, pNgayLap,strLoaixn,pMaDT,pMaThe
										   ,pMaBN,pMakh,pKhoCPCha,pKhoCP,pNoiTru,strMadvCP,dr["mahh"],dr["giavat"],dr["giaban"],strSolo,dr["handung"]
										   ,strHandung, pSoLuong ,pSang,pTrua,pChieu,pToi ,pThanhtien
										   ,dr["cachuong"],pTuTruc,pToaTuTruc
										   ,strTaiKhoan,strTenMay,strThang,strNam,pSoLuong,pKyHieu,pGioLap, pTraVeDieuTri, pTienVat
										   , pToaXuatVien,pToaCon, pMaCon, pGiabhyt, pThanhTienBhyt, pGiaKC, pSTTCT,pBHYT,pIDTH, objMaPhong, pThanhToan, pThuocNguon,pLoaiToaTT,strLieu_dung};


						#endregion
						#region fill
						// Each qualifying detail row is inserted with pTrans, after the header.
						PgInsert(aFieldCTNoiTru, aFieldTypeCTNoiTru, oTableName.tbl_c_pshdxn, obj2,pTrans);
						#endregion
						// Per-row stock changes happen only on the pStatus false path.
						if(!pStatus)
						{
							#region Cập nhật tồn kho
                            // "0" plus a null pToaTuTruc is "0", so null counts as 0. A value of 1
                            // gives "01", which is 1. Zero uses CNTonKho on pKhoCP; any other
                            // integer uses CNTonKhoTuTruc on pTuTruc. Text that is not an integer
                            // throws.
                            if (int.Parse("0" + (pToaTuTruc != null ? pToaTuTruc.ToString() : null)) == 0)
							{
                                CNTonKho(pKhoCP, pSoHD, dr["mahh"]?.ToString() ?? "", dr["giavat"], dr["giaban"],
                                    dr["handung"]?.ToString() ?? "", pSoLuong, dr["solo"]?.ToString() ?? "", pTheoSoLo, pTrans);
							}
							else
							{
								CNTonKhoTuTruc(pSoHD, dr["mahh"]?.ToString() ?? "", dr["giavat"], dr["giaban"],
									dr["handung"]?.ToString() ?? "", pSoLuong, pTuTruc, dr["solo"]?.ToString() ?? "", pTheoSoLo, pTrans);
							}
							#endregion
						}
					}
				}
                // This branch checks for exactly 1, while the per-row branch above checks for 0. A
                // value such as 2 therefore takes the CNTonKhoTuTruc path in the detail loop but
                // the CNTonKho path here.
                if (int.Parse("0" + (pToaTuTruc != null ? pToaTuTruc.ToString() : null)) == 1 )
                {
                    // Only temp rows with trangthai "1" and change "1" move stock. Each row passes
                    // its own sohd rather than pSoHD.
                    DataTable dttemp = get_tkdatatemp(pSoHD, "", 1);
                    if (dttemp.Rows.Count > 0)
                    {
                        foreach (DataRow drNL in dttemp.Rows)
                        {
                            if ((drNL["trangthai"]?.ToString()??"") == "1" && (drNL["change"]?.ToString()??"")=="1")

                            {
                                #region Cập nhật tồn kho
                                double pSoluong = System.Convert.ToDouble("0" + drNL["soluong"]?.ToString());
                                CNTonKhoTuTruc(drNL["sohd"]?.ToString() ?? "", drNL["mahh"]?.ToString() ?? "", drNL["giavat"], drNL["giaban"],
                                     drNL["handung"]?.ToString() ?? "", pSoluong, pTuTruc, drNL["solo"]?.ToString() ?? "", pTheoSoLo, pTrans);
                                #endregion
                            }
                        }
                    }
                }
                else
                {
                    // Same rule for trangthai and change as the branch above, but the stock is
                    // taken from pKhoCP through CNTonKho.
                    DataTable dt = get_tkdatatemp(pSoHD, "", 1);

                    foreach (DataRow dr in dt.Rows)
                    {
                        if ((dr["trangthai"]?.ToString() ?? "") == "1" && (dr["change"]?.ToString()??"") == "1")

                        {
                            #region Cập nhật tồn kho
                            double pSoluong = System.Convert.ToDouble("0" + dr["soluong"]?.ToString());
                            CNTonKho(pKhoCP, dr["sohd"]?.ToString() ?? "", dr["mahh"]?.ToString() ?? "", dr["giavat"], dr["giaban"],
                                dr["handung"]?.ToString() ?? "", pSoluong, dr["solo"]?.ToString() ?? "", pTheoSoLo, pTrans);
                            #endregion
                        }
                    }
                }

			    // The temp rows are cleared only after both temp loops have read them; deleting
			    // earlier would leave those loops with nothing to apply.
			    DeleteTemp(pSoHD, pTrans);
            }catch(Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// Builds the dosage line from the per-slot doses, the number of days and the unit.
		/// Example: ngayuong 5, sang 1, trua 0, chieu 1, toi 0, dvt "viên", soluong 10 gives "Sáng:
		/// 1 viên, chiều: 1 viên * 2 lần/ngày * 5 ngày [2 viên/ngày]".
		/// </summary>
		public string string_lieu_dung(object ngayuong,decimal sang, decimal trua, decimal chieu, decimal toi, string dvt,decimal soluong)
		{
			 string lieu_dung = "";
			string ss = "";
			string st = "";
			string sc = "";
			string st1 = "";
			string st2 = "";
			// Convert.ToInt16 turns a null ngayuong into 0 and throws for values outside the Int16
			// range.
			int ngay =System.Convert.ToInt16(ngayuong);
			int ndung=0;
			string strNgay = "";
			// The day count is shown only when it is above 1, so for one day the text reads " *
			// ngày" with the number left out.
			if (ngay > 1)
			{
				strNgay = ngay + "";
			}
			
			try
			{
				// When no slot has a dose, the total quantity is shown instead and ndung stays 0.
				// For example soluong 10, ngay 5, dvt "gói" gives "10 gói * 5 ngày [2 gói/ngày]".
				if (sang == 0 && trua == 0 && chieu == 0 && toi == 0)
				{
					ss = Math.Round(soluong, 2, MidpointRounding.AwayFromZero).ToString() + " " + dvt;
				}

				// ndung counts the slots with a positive dose and becomes the "lần/ngày" figure.
				// Every slot after the first starts with ", ".
				if (sang > 0)
				{
					st = "Sáng: " + Math.Round(sang, 2, MidpointRounding.AwayFromZero).ToString() + " " + dvt;
					ndung++;
				}
					
				if (trua > 0)
				{
					st1 =  ", trưa: " + Math.Round(trua, 2, MidpointRounding.AwayFromZero).ToString() + " " + dvt;
					ndung++;
				}

				if (chieu > 0)
				{
					st2 = ", chiều: " + Math.Round(chieu, 2, MidpointRounding.AwayFromZero).ToString() + " " + dvt;
                    ndung++;
				}
					
				if (toi > 0)
				{
					sc = ", tối: " + Math.Round(toi, 2, MidpointRounding.AwayFromZero).ToString() + " " + dvt;
                    ndung++;
				}
				 

				string pLieudung = "";

                ///Định dạng lại số lượng trên ngày
				double p = System.Convert.ToDouble(soluong) / System.Convert.ToDouble(ngay);
				string pNgan = "";
				if (ndung > 0)
					pNgan = " * " + ndung.ToString() + " lần/ngày * " + strNgay + " ngày";
				else
					pNgan = " * " + strNgay + " ngày";
				pLieudung = ss + st + st1 + st2 + sc + pNgan + " [" + Math.Round(p, 2, MidpointRounding.AwayFromZero).ToString() + " " + dvt + "/ngày]";

                // When morning is empty, the text starts with ", trưa..." or a similar slot.
                // Trimming commas and spaces and then upper-casing the first letter turns it into
                // "Trưa: ...".
                string pLieudungGon = pLieudung.TrimStart(new char[] { ',', ' ' });
                if (!string.IsNullOrEmpty(pLieudungGon))
                {
                    lieu_dung = char.ToUpper(pLieudungGon[0]).ToString() + pLieudungGon.Substring(1);
                }
            }
            catch(Exception ex)
			{
				throw ex;
			}
			return lieu_dung;
		}

	/// <summary>
	/// Returns true when tbl_c_chungtu has a non-deleted row with noitru = 1 for this sohd and makh
	/// in the current strThang and strNam. ExecuteScalar gives null when there is no row, which
	/// maps to "" and so to false. Null arguments are sent as "".
	/// </summary>
	public bool KiemTraChungTuThuocThang(string pMaKH, string pSoHD)
		{
			#region KiemTraChungTuThuoc
			string sqlKiemTraChungTuThuoc =
			  	" select sohd from "+ oTableName.tbl_c_chungtu + " where sohd = :sohd " +
			  	"      and makh = :makh "+
				"      and thangkt = :thangkt "+
			  	"      and namkt   = :namkt "+
				"      and xoa = 0 "+
				"      and noitru = 1 ";

			NpgsqlCommand cmd = new NpgsqlCommand(sqlKiemTraChungTuThuoc, bsConn);
			cmd.Parameters.AddWithValue("sohd", pSoHD ?? "");
			cmd.Parameters.AddWithValue("makh", pMaKH ?? "");
			cmd.Parameters.AddWithValue("thangkt", strThang ?? "");
			cmd.Parameters.AddWithValue("namkt", strNam ?? "");

			string pIDSoHD = cmd.ExecuteScalar()?.ToString() ?? "";
			if(pIDSoHD == "") return false;
			else return true;
			#endregion
		}
		
		/// <summary>
		/// Returns true when any non-deleted noitru = 1 detail row for this sohd and makh, dated on
		/// pNgayLap's calendar day, has a non-empty soctvp. The day, month and year are written
		/// into the SQL as integers, so the time part of pNgayLap is ignored.
		/// </summary>
		public bool KiemTraChungTuDaCoThu(string pMaKH, string pSoHD, DateTime pNgayLap)
		{
			#region KiemTraChungTuDaCoThu
			string sqlKiemTraChungTuDaCoThu = " select soctvp from "+ oTableName.tbl_c_pshdxn +" where sohd = :sohd " +
						  	"      and   makh = :makh "+
							"      and   date_part('day',ngaylap)   = " + pNgayLap.Day.ToString() +
							"      and   date_part('month',ngaylap) = " + pNgayLap.Month.ToString() +
							"      and   date_part('year',ngaylap)  = " + pNgayLap.Year.ToString() + " "+
			  				"      and   current.isnull(soctvp,'')  != '' "+
							"      and   xoa = 0 "+
							"      and   noitru = 1 ";

			NpgsqlCommand cmd = new NpgsqlCommand(sqlKiemTraChungTuDaCoThu, bsConn);
			cmd.Parameters.AddWithValue("sohd", pSoHD ?? "");
			cmd.Parameters.AddWithValue("makh", pMaKH ?? "");
			DataTable dt = new DataTable();
			new NpgsqlDataAdapter(cmd).Fill(dt);
			if(dt.Rows.Count > 0) return true;
            else return false;
			#endregion
		}

        /// <summary>
        /// Returns true when a non-deleted tbl_c_chungtu row for this makh, mabn and sohd has dain
        /// = 1. COALESCE treats NULL xoa or dain as 0. Unlike the checks above, null arguments are
        /// not replaced with "".
        /// </summary>
        public bool KiemTraChungTuDaTH(string pMaBN, string pMaKH, string pSoHD)
        {
            bool rs = false;
            try
            {
            #region sql command
                string query = " SELECT EXISTS( SELECT * FROM " + oTableName.tbl_c_chungtu + " WHERE makh = :makh AND mabn = :mabn " +
                                "       AND sohd = :sohd " +
                                "       AND COALESCE(xoa,0) = 0 " +
                                "       AND COALESCE(dain,0) = 1 ) ";
                NpgsqlCommand cmd = new NpgsqlCommand(query, bsConn);
                cmd.Parameters.AddWithValue("makh", pMaKH);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("sohd", pSoHD);
            #endregion
                rs = System.Convert.ToBoolean(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return rs;
        }

		/// <summary>
		/// Runs the two-argument UpdateDaIn in its own transaction and rolls back on any exception.
		/// </summary>
		public void UpdateDaIn(string pSoHD, DateTime pNgayLap)
		{
			NpgsqlTransaction bsTrans = bsConn.BeginTransaction();
			try
			{
				UpdateDaIn(pSoHD, pNgayLap, bsTrans);
				bsTrans.Commit();
			}catch(Exception ex)
			{
				bsTrans.Rollback();
				throw ex;
			}
		}
		
		/// <summary>
		/// Sets dain = 1 on T_chungtu rows dated on pNgayLap's day, in the current strThang, strNam
		/// and strLoaixn. sohd is compared in upper case on both sides, so "ab1" matches "AB1". A
		/// null pSoHD throws at ToUpper before any SQL runs. This overload does not filter on makh,
		/// xoa or noitru.
		/// </summary>
		private void UpdateDaIn(string pSoHD, DateTime pNgayLap, NpgsqlTransaction pTrans)
		{
			#region UpdateDaIn
			string sqlUpdateDaIn = "update "+ clsTableName.T_chungtu + " set " +
				"  dain = 1 "+
				" where upper(sohd) = :sohd " +
				"        and   date_part('day',ngaylap)   = " + pNgayLap.Day.ToString() +
				"        and   date_part('month',ngaylap) = " + pNgayLap.Month.ToString() +
				"        and   date_part('year',ngaylap)  = " + pNgayLap.Year.ToString()  +
				"        and   thangkt = :thangkt "+
				"        and   namkt   = :namkt " +
                "        and   loaixn = :loaixn";

            NpgsqlCommand cmd = new NpgsqlCommand(sqlUpdateDaIn, bsConn, pTrans);
            cmd.Parameters.AddWithValue("sohd", pSoHD.ToUpper());
            cmd.Parameters.AddWithValue("thangkt", strThang ?? "");
            cmd.Parameters.AddWithValue("namkt", strNam ?? "");
            cmd.Parameters.AddWithValue("loaixn", strLoaixn ?? "");
            cmd.ExecuteNonQuery();
			#endregion
		}

        /// <summary>
        /// Runs the three-argument UpdateDaIn in one transaction, so the flags on the header and on
        /// the detail rows are set together or not at all.
        /// </summary>
        public void UpdateDaIn(string pMaKH, string pSoHD, DateTime pNgayLap)
        {
            NpgsqlTransaction bsTrans = bsConn.BeginTransaction();
            try
            {
                UpdateDaIn(pMaKH, pSoHD, pNgayLap, bsTrans);
                bsTrans.Commit();
            }
            catch (Exception ex)
            {
                bsTrans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Marks dain = 1 on the header in T_chungtu and then on the detail rows in T_pshdxn. Both
        /// updates use the same filter: makh, sohd, calendar day of pNgayLap, strLoaixn, xoa = 0
        /// and noitru = 1.
        /// </summary>
        private void UpdateDaIn(string pMaKH, string pSoHD, DateTime pNgayLap, NpgsqlTransaction pTrans)
        {
            #region UpdateDaIn
            string sqlUpdateDaIn = "update " + clsTableName.T_chungtu + " set " +
                "  dain = 1 " +
                " where makh = :makh " +
                " and   sohd = :sohd " +
                "        and   date_part('day',ngaylap)   = " + pNgayLap.Day.ToString() +
                "        and   date_part('month',ngaylap) = " + pNgayLap.Month.ToString() +
                "        and   date_part('year',ngaylap)  = " + pNgayLap.Year.ToString() +
                "        and   loaixn = :loaixn"+
                "        and   xoa = 0 " +
                "        and   noitru = 1 ";
            NpgsqlCommand cmd = new NpgsqlCommand(sqlUpdateDaIn, bsConn, pTrans);
            cmd.Parameters.AddWithValue("makh", pMaKH ?? "");
            cmd.Parameters.AddWithValue("sohd", pSoHD ?? "");
            cmd.Parameters.AddWithValue("loaixn", strLoaixn ?? "");
            cmd.ExecuteNonQuery();

            string sqlUpdateDaIn1 = "update " + clsTableName.T_pshdxn + " set " +
                "  dain = 1 " +
                " where makh = :makh " +
                " and   sohd = :sohd " +
                "        and   date_part('day',ngaylap)   = " + pNgayLap.Day.ToString() +
                "        and   date_part('month',ngaylap) = " + pNgayLap.Month.ToString() +
                "        and   date_part('year',ngaylap)  = " + pNgayLap.Year.ToString() +
                "        and   loaixn = :loaixn" +
                "        and   xoa = 0 " +
                "        and   noitru = 1 ";
            NpgsqlCommand cmd1 = new NpgsqlCommand(sqlUpdateDaIn1, bsConn, pTrans);
            cmd1.Parameters.AddWithValue("makh", pMaKH ?? "");
            cmd1.Parameters.AddWithValue("sohd", pSoHD ?? "");
            cmd1.Parameters.AddWithValue("loaixn", strLoaixn ?? "");
            cmd1.ExecuteNonQuery();
            #endregion
        }
        /// <summary>
        /// Writes pNgayLap into ngaycuoi and pSoNgay into songay on the tbl_dmthebhyt row for this
        /// mathe and mabn. Only NpgsqlException triggers the rollback.
        /// </summary>
        public void UpdateSoNgayUongYHCT(string pMaBN, string pMaThe, DateTime pNgayLap, int pSoNgay)
        {
            NpgsqlTransaction bsTrans = bsConn.BeginTransaction();
            try
            {
                #region query
                string query = " update " + oTableName.tbl_dmthebhyt + " set " +
                                "     ngaycuoi = :ngaylap, songay =:songay" +
                                "  where mathe=:mathe and mabn =:mabn";

                NpgsqlCommand cmd = new NpgsqlCommand(query, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("ngaylap", pNgayLap));
                cmd.Parameters.Add(new NpgsqlParameter("songay", pSoNgay));
                cmd.Parameters.Add(new NpgsqlParameter("mathe", pMaThe));
                cmd.Parameters.Add(new NpgsqlParameter("mabn", pMaBN));
                #endregion
                cmd.ExecuteNonQuery();
                bsTrans.Commit();
            }
            catch (NpgsqlException ex)
            {
                bsTrans.Rollback();
                throw ex;
            }
        }
       
		/// <summary>
		/// Runs UpdateSoLanIn in its own transaction and rolls back on any exception.
		/// </summary>
		public void UpdateSoLanIn(string pMaKH, string pSoHD, DateTime pNgayLap)
		{
			NpgsqlTransaction bsTrans = bsConn.BeginTransaction();
			try
			{
				UpdateSoLanIn(pMaKH, pSoHD, pNgayLap, bsTrans);
				bsTrans.Commit();
			}catch(Exception ex)
			{
				bsTrans.Rollback();
				throw ex;
			}
		}
		
		/// <summary>
		/// Increases solanin by 1 on matching non-deleted noitru = 1 headers. In SQL a NULL solanin
		/// stays NULL after "+ 1".
		/// </summary>
		private void UpdateSoLanIn(string pMaKH, string pSoHD, DateTime pNgayLap, NpgsqlTransaction pTrans)
		{
			#region UpdateSoLanIn
			string sqlUpdateDaIn = "update "+ clsTableName.T_chungtu + " set " +
				"  solanin = solanin + 1 " +
			  	" where makh = :makh " +
			  	" and   sohd = :sohd " +
			  	"        and   date_part('day',ngaylap)   = " + pNgayLap.Day.ToString() +
			  	"        and   date_part('month',ngaylap) = " + pNgayLap.Month.ToString() +
			  	"        and   date_part('year',ngaylap)  = " + pNgayLap.Year.ToString() + " "+
                "        and   loaixn = :loaixn" +
                "        and   xoa = 0 " +
                "        and   noitru = 1 ";
            NpgsqlCommand cmd = new NpgsqlCommand(sqlUpdateDaIn, bsConn, pTrans);
            cmd.Parameters.AddWithValue("makh", pMaKH ?? "");
            cmd.Parameters.AddWithValue("sohd", pSoHD ?? "");
            cmd.Parameters.AddWithValue("loaixn", strLoaixn ?? "");
            cmd.ExecuteNonQuery();
			#endregion
		}

		/// <summary>
		/// Asks whether tbl_c_pstonkho already holds at least pSoLuong for this item, price pair,
		/// expiry, month and year. With pTuTruc 0 it checks tamxuat on rows keyed by khocp with
		/// empty madv; otherwise it checks xuat on rows whose madv equals pKhoCP. EXISTS makes the
		/// scalar a boolean.
		/// </summary>
		private bool KiemTraXoaThuocXuat(int pTuTruc, string pKhoCP, string pMaHH, double pGiaVat, double pGiaXuat , string pHanDung,  double pSoLuong, string pThang, string pNam)
		{
			bool rs = false;
			string query = "";
			try
			{
				if(pTuTruc == 0)
				{
					query = " SELECT   EXISTS( SELECT * FROM " + oTableName.tbl_c_pstonkho + " WHERE    khocp = :khocp" +
						"       and mahh = :mahh" +
						"       and giavat = :giavat" +
						"       and giaxuat = :giaxuat" +
						"       and coalesce(handung,'') = :handung" +
						"       and tamxuat >= :xuat" +
						"       and thangkt = :thangkt" +
						"       and namkt = :namkt" +
						"       and coalesce(madv,'') = ''" +
						"       and xoa = 0 " +
						"  ) ";
				}
				else
				{
					query = " SELECT   EXISTS( SELECT * FROM " + oTableName.tbl_c_pstonkho + " WHERE    madv = :khocp" +
						"       and mahh = :mahh" +
						"       and giavat = :giavat" +
						"       and giaxuat = :giaxuat" +
						"       and coalesce(handung,'') = :handung" +
						"       and xuat >= :xuat" +
						"       and thangkt = :thangkt" +
						"       and namkt = :namkt" +
						"       and xoa = 0 " +
						"  ) ";
				}
				NpgsqlCommand cmd = new NpgsqlCommand(query, bsConn);
				cmd.Parameters.AddWithValue("khocp", pKhoCP);
				cmd.Parameters.AddWithValue("mahh", pMaHH);
				cmd.Parameters.AddWithValue("giavat", pGiaVat);
				cmd.Parameters.AddWithValue("giaxuat", pGiaXuat);
				cmd.Parameters.AddWithValue("handung", pHanDung);
				cmd.Parameters.AddWithValue("xuat", pSoLuong);
				cmd.Parameters.AddWithValue("thangkt", pThang);
				cmd.Parameters.AddWithValue("namkt", pNam);

				rs = System.Convert.ToBoolean(cmd.ExecuteScalar());
				
			}
			catch(NpgsqlException ex)
			{
				throw ex;
			}
			return rs;
		}

		/// <summary>
		/// For each row whose quantity is not already covered, according to KiemTraXoaThuocXuat, it
		/// writes the row's soluong through UpDateTamXuat. The giaban column is used as giaxuat.
		/// Each update commits in its own transaction, so rows handled before a failure stay
		/// written. The method returns rs, which is never changed from "".
		/// </summary>
		public string KiemTraXoa(int pTuTruc,string pKhoCP, DataTable pData)
		{
			string rs = "";
			string pMess = "";
			if(pData.Rows.Count > 0)
			{
				foreach(DataRow dr in pData.Rows)
				{
					if(KiemTraXoaThuocXuat(pTuTruc,pKhoCP, dr["mahh"]?.ToString() ?? "",
                        System.Convert.ToDouble("0" + dr["giavat"]?.ToString()),
                        System.Convert.ToDouble("0" + dr["giaban"]?.ToString()),
                        dr["handung"]?.ToString() ?? "",
                        System.Convert.ToDouble("0" + dr["soluong"]?.ToString()),
						strThang, strNam) == false)
					{
						UpDateTamXuat(pTuTruc, pKhoCP,  dr["mahh"]?.ToString() ?? "",
                            System.Convert.ToDouble("0" + dr["giavat"]?.ToString()),
                            System.Convert.ToDouble("0" + dr["giaban"]?.ToString()),
                            dr["handung"]?.ToString() ?? "",
                            System.Convert.ToDouble("0" + dr["soluong"]?.ToString()));
					}
				}
			}
			return rs;
		}

		/// <summary>
		/// Wraps the transactional UpDateTamXuat in its own transaction.
		/// </summary>
		private void UpDateTamXuat(int tutruc, string khocp, string mahh, double giavat, double giaxuat, string handung, double soluong)
		{
			NpgsqlTransaction bsTrans = bsConn.BeginTransaction();
			try
			{
				UpDateTamXuat(tutruc, khocp, mahh, giavat, giaxuat, handung, soluong, bsTrans);
				bsTrans.Commit();
			}catch(Exception ex)
			{
				bsTrans.Rollback();
				throw ex;
			}
		}
		/// <summary>
		/// Sets, and does not add, the quantity. With tutruc 0, tamxuat becomes soluong on the
		/// khocp row with empty madv. Otherwise xuat becomes soluong and toncuoi is recomputed on
		/// the madv row: for example tondau 10, nhap 5 and soluong 3 give xuat 3 and toncuoi 12.
		/// </summary>
		private void UpDateTamXuat(int tutruc, string khocp, string mahh, double giavat, double giaxuat, string handung, double soluong, NpgsqlTransaction pTrans)
		{
			string sqlUpdateTamXuat = "";
			if(tutruc == 0)
			{
				sqlUpdateTamXuat += "update " + oTableName.tbl_c_pstonkho + " set tamxuat   = :soluong" +
					" where khocp   = :khocp " +
					"   and thangkt = :thangkt " +
					"   and namkt   = :namkt " +
					"   and mahh    = :mahh " +
					"   and giavat  = :giavat" +
					"   and giaxuat =  :giaxuat" +
					"   and coalesce(handung,'')= :handung" +
					"   and coalesce(madv,'') = ''"+
					"   and xoa = 0";
			}
			else
			{
				sqlUpdateTamXuat += "update " + oTableName.tbl_c_pstonkho + " set xuat   = :soluong" +
					",      toncuoi = tondau + nhap - :soluong " +
					" where madv   = :khocp " +
					"   and thangkt = :thangkt " +
					"   and namkt   = :namkt " +
					"   and mahh    = :mahh " +
					"   and giavat  = :giavat" +
					"   and giaxuat =  :giaxuat" +
					"   and coalesce(handung,'')= :handung" +
					"   and xoa = 0";
			}
			NpgsqlCommand cmd = new NpgsqlCommand(sqlUpdateTamXuat, bsConn, pTrans);
			cmd.Parameters.AddWithValue("soluong", soluong);
			cmd.Parameters.AddWithValue("khocp", khocp ?? "");
			cmd.Parameters.AddWithValue("thangkt", strThang ?? "");
			cmd.Parameters.AddWithValue("namkt", strNam ?? "");
			cmd.Parameters.AddWithValue("mahh", mahh ?? "");
			cmd.Parameters.AddWithValue("giavat", giavat);
			cmd.Parameters.AddWithValue("giaxuat", giaxuat);
			cmd.Parameters.AddWithValue("handung", handung ?? "");
			cmd.ExecuteNonQuery();
		}
		/// <summary>
		/// Passes true as the first argument to the Delete overload that takes a transaction,
		/// commits if it returns normally, and otherwise rolls back and rethrows.
		/// </summary>
		public void Delete(string pSoHD, DateTime pNgayHD
				, DateTime pNgayLap, DataTable pDtChiTiet, int pNoiTru, int pToaTuTruc , string pMaKhoTuTruc
                , string pKhoCP, string pKhoCPCha)
		{
			NpgsqlTransaction bsTrans = bsConn.BeginTransaction();
			try
			{
				Delete(true, pSoHD, pNgayHD, pNgayLap, pDtChiTiet, pNoiTru, pToaTuTruc, pMaKhoTuTruc, pKhoCP, pKhoCPCha, bsTrans);
				bsTrans.Commit();
			}catch(Exception ex)
			{
				bsTrans.Rollback();
				throw ex;
			}
		}

	}
}
