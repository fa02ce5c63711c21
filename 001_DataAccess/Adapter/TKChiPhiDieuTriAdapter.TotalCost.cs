/*
 * Computes a single cost figure for one treatment record from its item rows. getTongCP loads three
 * item tables, appends them into one DataTable and then passes over the rows in a fixed order.
 * First it makes an initial split into tongbhyt, quybhyt and khac, then a percentage pass that
 * recomputes quybhyt, then a pass that sets nguoibenh, then a price step for phan 08/09 rows. It
 * then copies rows into filtered tables, merges them into three groups, sums thanhtien per group
 * and per phan code, and returns one of two derived totals chosen by pLoaiTraVe. Record-level
 * values come from single-value SQL lookups through GetTen, and settings come from
 * ClsThamSo.GetThamSo.
 */
using System;
using System.Data;
using LibraryApp;

namespace DataAccess.Adapter
{
    public partial class TKChiPhiDieuTriAdapter : PgFunctions
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL string literal, for
        /// example a'b becomes a''b. A null value becomes an empty string, so the lookup then
        /// compares the column against ''.
        /// </summary>
        private static string QuoteSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns a rounded total for the record identified by pMaBN, pMaBA and pMaKB. pMaKB is
        /// used only in the current.bnnoitru lookups. pToaCon, pMaCon and pThuocK go to the item
        /// loaders. pToaCon also selects the transport check, the percentage branch and whether
        /// GetTongThu is called. pChiPhiNT goes to the two loaders that fill dt01 and dt03.
        /// pLoaiTraVe selects the result: 1 returns the amount to collect, 2 returns the total of
        /// the first group, and any other value returns 0.
        /// </summary>
        public double getTongCP(string pMaBN, string pMaBA, string pMaKB, string pMaCon, int pToaCon, int pThuocK , string pChiPhiNT , int pLoaiTraVe)
        {
            #region khai biến local
            string lSuaIcdBenhAn = "";
            string lTuyen = "";
            string lma_dt = "";
            string lBhyt = "";
            string lma_the = "";
            bool lVanchuyenBHYT = false;
            int lMo = 0;
            // Several of these locals are only initialised here. The filtered tables below are
            // replaced by DefaultView.ToTable results before they are used.
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            DataTable dt01 = new DataTable();
            DataTable dt03 = new DataTable();
            DataTable dt08 = new DataTable();
            DataTable dt09 = new DataTable();
            DataTable dt06 = new DataTable();
            DataTable dt10 = new DataTable();

            DataTable dt06_08_09 = new DataTable();
            DataTable dt04_03_06     = new DataTable();
            double lConlai = 0;
            string lThamsoQTBHYT = "0";
            int lThamsohgbh = 0;
            string lChenhlechThuoc;
            #endregion

            double lTongCPKCB = 0; 
            // The three settings are read once per call and compared as strings. thuocqtbhyt equal
            // to "1" turns on the price step for phan 08/09 rows. chenhlechgiathuoc is consulted
            // only when that step is off.
            lThamsoQTBHYT = LibraryApp.ClsThamSo.GetThamSo("thuocqtbhyt");
            // Prefixing "0" makes an empty or missing setting parse as 0, and "1" becomes "01",
            // which is 1. A non-numeric setting makes Convert.ToInt16 throw FormatException before
            // any rows are touched. The same "0" + value pattern is used for every numeric lookup
            // in this method.
            lThamsohgbh = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("nt.htgiabh"));
            lChenhlechThuoc = LibraryApp.ClsThamSo.GetThamSo("chenhlechgiathuoc");

            #region get data
            // The three loads run before the try block, so an exception from any of them leaves
            // the method before the catch.
            dt = GetChungTuChiTiet_Mau02_2023_02_10( pMaBN,  pMaBA,  pToaCon,  pMaCon,  pThuocK);
            dt01 = GetCanLamSang_Mau02( pMaBN,  pMaBA,  pToaCon,  pMaCon,  pChiPhiNT);
            dt03 = GetCanLamSangChuyenVien_Mau02( pMaBN,  pMaBA,  pToaCon, pMaCon,  pChiPhiNT);
            #endregion

            try
            {
                #region dt final
                  // Clone copies only dt01's schema, without its rows. Rows.Add(ItemArray) then
                  // places values by column position. dt03 and dt must therefore have the same
                  // column order and compatible types as dt01, or the add fails or values land in
                  // the wrong columns.
                  DataTable dt_final = dt01.Clone();
                    foreach (DataRow dr in dt01.Rows)
                    {
                        dt_final.Rows.Add(dr.ItemArray);
                    }
                    // The append order is dt01, then dt03, then dt. Every later pass reads and
                    // writes only dt_final, so all three sources are handled by the same rules.
                    foreach (DataRow dr in dt03.Rows)
                    {
                        dt_final.Rows.Add(dr.ItemArray);
                    }
                    foreach (DataRow dr in dt.Rows)
                    {
                        dt_final.Rows.Add(dr.ItemArray);
                    }
                #endregion

                #region check TH 
                    // Each record field is fetched by its own query keyed on mabn, maba and makb.
                    // A missing row or a null value becomes an empty string through ?. and ??, so
                    // later string comparisons never see null.
                    lTuyen = this.GetTen("SELECT tuyen FROM current.bnnoitru WHERE mabn = '" + QuoteSql(pMaBN) + "' AND maba = '" + QuoteSql(pMaBA) + "' AND makb = '" + QuoteSql(pMaKB) + "'")?.ToString() ?? "";
                    lma_dt = this.GetTen("SELECT madt FROM current.bnnoitru WHERE mabn = '" + QuoteSql(pMaBN) + "' AND maba = '" + QuoteSql(pMaBA) + "' AND makb = '" + QuoteSql(pMaKB) + "'")?.ToString() ?? "";
                    // This lookup depends on lma_dt from the previous query, so the two queries
                    // must stay in this order. lBhyt later gates the percentage rule at the
                    // lThemoi == 0 branch.
                    lBhyt = this.GetTen("SELECT bhyt FROM current.dmdoituong WHERE madt = '" + QuoteSql(lma_dt) + "'")?.ToString() ?? "";
                    lma_the = this.GetTen("SELECT mathe FROM current.bnnoitru WHERE mabn = '" + QuoteSql(pMaBN) + "' AND maba = '" + QuoteSql(pMaBA) + "' AND makb = '" + QuoteSql(pMaKB) + "'")?.ToString() ?? "";


                    string masomoi = this.GetTen("SELECT mathe FROM current.bnnoitru WHERE mabn = '" + QuoteSql(pMaBN) + "' AND maba = '" + QuoteSql(pMaBA) + "' AND makb = '" + QuoteSql(pMaKB) + "'")?.ToString() ?? "";
                  
                    // When this condition holds the flag is set directly. Otherwise
                    // ThanhPhiCVBHYT2 decides it for records with pToaCon > 0, and
                    // ThanhPhiVanChuyenMoi decides it for all other records. lVanchuyenBHYT later
                    // controls how kho 'CV' rows are split and whether the phan '10' total is
                    // subtracted before the percentage is applied.
                    if (lTuyen =="0" && lBhyt == "2" && lma_the !="" && masomoi =="")
                    {
                        lVanchuyenBHYT = true;
                    }
                    else
	                {
                        if (pToaCon > 0)
                        {
                            lVanchuyenBHYT = ThanhPhiCVBHYT2( pMaBN,  pMaBA,  pMaCon);
                        }
                        else
                        {
                            lVanchuyenBHYT = ThanhPhiVanChuyenMoi( pMaBN,  pMaBA);
                        }
                    }
                #endregion

                #region xu ly so lieu
                    // This is the first split pass. It writes tongbhyt, khac and, for some rows,
                    // quybhyt and nguoibenh. The checks inside each branch run in sequence, and a
                    // later check overwrites what an earlier one set. ToString() + "" turns DBNull
                    // into an empty string, so null flags simply match no case.
                    foreach (DataRow dr in dt_final.Rows)
                    {
                        // Rows with kho 'CV' go to the transport branch below. Every other row is
                        // split by ktcao and, for ktcao 1, by whether thanhtien exceeds 42000000.
                        if ( (dr["kho"].ToString() + "" != "CV"))
                        {
                            if (dr["ktcao"].ToString() + "" != "1")
                            {
                                #region phan NB khac
                                // Trace for bhthanhtoan "0", miengiam "1" and bhyt "1": the check
                                // at the miengiam line sets tongbhyt to thanhtienbh minus
                                // thanhtienmg, and then the bhthanhtoan "0" check below resets
                                // tongbhyt to 0. khac keeps thanhtienmg.
                                if (dr["bhthanhtoan"].ToString() + "" == "0")
                                {
                                    dr["tongbhyt"] = 0;
                                }
                                if (dr["bhthanhtoan"].ToString() + "" == "1" && (dr["bhyt"].ToString() + "" == "1" || dr["bhyt"].ToString() + "" == "2"))
                                {
                                    // For example, thanhtienbh 500000 and thanhtienmg 100000 give
                                    // tongbhyt 400000 and khac 100000. double.Parse on a DBNull
                                    // cell receives an empty string and throws FormatException, so
                                    // these columns must hold numbers for matching rows.
                                    dr["tongbhyt"] = double.Parse(dr["thanhtienbh"].ToString()) - double.Parse(dr["thanhtienmg"].ToString());
                                    dr["khac"] = dr["thanhtienmg"];
                                }
                                if ((dr["miengiam"].ToString() + "") == "1" && ((dr["bhyt"].ToString() + "") == "1" || (dr["bhyt"].ToString() + "") == "2"))
                                {
                                    dr["tongbhyt"] = double.Parse(dr["thanhtienbh"].ToString()) - double.Parse(dr["thanhtienmg"].ToString());
                                    dr["khac"] = dr["thanhtienmg"];
                                }
                                if (dr["miengiam"].ToString() + "" == "1" && dr["bhyt"].ToString() + "" == "0")
                                {
                                    dr["tongbhyt"] = 0;
                                    dr["khac"] = dr["thanhtienmg"];
                                }
                                if (dr["bhthanhtoan"].ToString() + "" == "0" && dr["bhyt"].ToString() + "" != "3")
                                {
                                    dr["tongbhyt"] = 0;
                                }
                                // This check runs last, so for bhyt "3" rows khac always ends as
                                // the full thanhtien, whatever the earlier checks set.
                                if (dr["bhyt"].ToString() + "" == "3")
                                {
                                    dr["khac"] = dr["thanhtien"];
                                }
                                #endregion
                            }
                            else
                            {
                                // ktcao 1 rows at or below 42000000 follow exactly the same rules
                                // as the branch above. Only rows above this amount take the capped
                                // split that follows.
                                if (double.Parse(dr["thanhtien"].ToString()) <= 42000000)
                                {
                                    #region phan NB khac
                                    if (dr["bhthanhtoan"].ToString() + "" == "0")
                                    {
                                        dr["tongbhyt"] = 0;
                                    }
                                    if (dr["bhthanhtoan"].ToString() + "" == "1" && (dr["bhyt"].ToString() + "" == "1" || dr["bhyt"].ToString() + "" == "2"))
                                    {
                                        dr["tongbhyt"] = double.Parse(dr["thanhtienbh"].ToString()) - double.Parse(dr["thanhtienmg"].ToString());
                                        dr["khac"] = dr["thanhtienmg"];
                                    }
                                    if ((dr["miengiam"].ToString() + "") == "1" && ((dr["bhyt"].ToString() + "") == "1" || (dr["bhyt"].ToString() + "") == "2"))
                                    {
                                        dr["tongbhyt"] = double.Parse(dr["thanhtienbh"].ToString()) - double.Parse(dr["thanhtienmg"].ToString());
                                        dr["khac"] = dr["thanhtienmg"];
                                    }
                                    if (dr["miengiam"].ToString() + "" == "1" && dr["bhyt"].ToString() + "" == "0")
                                    {
                                        dr["tongbhyt"] = 0;
                                        dr["khac"] = dr["thanhtienmg"];
                                    }
                                    if (dr["bhthanhtoan"].ToString() + "" == "0" && dr["bhyt"].ToString() + "" != "3")
                                    {
                                        dr["tongbhyt"] = 0;
                                    }
                                    if (dr["bhyt"].ToString() + "" == "3")
                                    {
                                        dr["khac"] = dr["thanhtien"];
                                    }
                                    #endregion
                                }
                                else
                                {
                                    // For ktcao 1 rows above the threshold, miengiam "1" sets
                                    // tongbhyt without checking bhyt. The block below can still
                                    // overwrite tongbhyt for bhthanhtoan 1 rows with bhyt 1 or 2.
                                    if ((dr["miengiam"].ToString() + "") == "1")
                                    {
                                        dr["tongbhyt"] = double.Parse(dr["thanhtienbh"].ToString()) - double.Parse(dr["thanhtienmg"].ToString());
                                        dr["khac"] = dr["thanhtienmg"];
                                    }
                                    if (dr["bhthanhtoan"].ToString() + "" == "0" && dr["bhyt"].ToString() + "" != "3")
                                    {
                                        dr["tongbhyt"] = 0;
                                    }
                                    if (dr["bhyt"].ToString() + "" == "3")
                                    {
                                        dr["khac"] = dr["thanhtien"];
                                    }
                                    #region phan BHYT xử lý trả >42 tr trả CKTC tối đa cho B , C
                                    // quybhyt is capped at tienthu_ktc when that cap is positive
                                    // and smaller than thanhtien × (100 − ptthu) / 100. Example
                                    // with thanhtien 50000000 and ptthu 20: the uncapped share is
                                    // 40000000. A cap of 30000000 gives quybhyt 30000000 and
                                    // nguoibenh 20000000. A cap of 45000000, or a cap of 0, gives
                                    // quybhyt 40000000 and nguoibenh 10000000.
                                    if (dr["bhthanhtoan"].ToString() + "" == "1" && (dr["bhyt"].ToString() + "" == "1" || dr["bhyt"].ToString() + "" == "2"))
                                    {
                                        if (double.Parse(dr["tienthu_ktc"].ToString()) > 0 && (double.Parse(dr["thanhtien"].ToString()) * (100 - double.Parse(dr["ptthu"].ToString())) / 100) > convertDouble(dr["tienthu_ktc"]))
                                        {
                                            dr["tongbhyt"] = double.Parse(dr["thanhtien"].ToString());
                                            dr["quybhyt"] = double.Parse(dr["tienthu_ktc"].ToString());
                                            dr["nguoibenh"] = (double.Parse(dr["thanhtien"].ToString())) - double.Parse(dr["tienthu_ktc"].ToString());
                                        }
                                        else
                                        {
                                            dr["tongbhyt"] = double.Parse(dr["thanhtien"].ToString());
                                            dr["quybhyt"] = double.Parse(dr["thanhtien"].ToString()) * ((100 - double.Parse(dr["ptthu"].ToString())) / 100);
                                            dr["nguoibenh"] = double.Parse(dr["thanhtien"].ToString()) - double.Parse(dr["thanhtien"].ToString()) * ((100 - double.Parse(dr["ptthu"].ToString())) / 100);
                                        }
                                    }
                                    #endregion
                                }
                            }
                        }
                        else
                        {
                            #region VC
                            // kho 'CV' rows with bhyt "3" put the whole thanhtien in khac. Other
                            // 'CV' rows get a split only when lVanchuyenBHYT is true and
                            // bhthanhtoan is "1". In that case the full thanhtienbh goes to both
                            // tongbhyt and quybhyt. 'CV' rows are excluded from the sum and the
                            // percentage passes below, so this quybhyt is what the final nguoibenh
                            // pass uses.
                            if (dr["bhyt"].ToString() + "" == "3")
                            {
                                dr["khac"] = dr["thanhtien"];
                            }
                            else 
                            {
                                if (lVanchuyenBHYT == true)
                                {
                                    if (dr["bhthanhtoan"].ToString() + "" == "1")
                                    {
                                        dr["tongbhyt"] = dr["thanhtienbh"];
                                        dr["quybhyt"] = dr["thanhtienbh"];
                                        dr["khac"] = dr["thanhtienmg"];	
                                    }
                                }
                            }
                            
                            #endregion
                        }

                        // The setting is read again for each row. When it is 1, rows with kyhieu
                        // 'TMO' have every amount column zeroed after their split, so they add
                        // nothing to any later sum.
                        lMo = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("nt.phieucktmo"));

                        if (lMo == 1)
                        {
                            if (dr["kyhieu"].ToString() + "" == "TMO")
                            {
                                dr["tienxuat"] = 0;
                                dr["tientra"] = 0;
                                dr["thanhtien"] = 0;

                                dr["thanhtienbh"] = 0;
                                dr["tongbhyt"] = 0;
                                dr["quybhyt"] = 0;
                                dr["khac"] = 0;
                            }
                        }
                    }
                #endregion

                #region tính QBTBHYT
                    // Sums tongbhyt over non-'CV' rows. Compute returns DBNull when no row
                    // matches, which is mapped to 0. A total of 0 or less skips the whole
                    // percentage pass, so quybhyt keeps the values from the first pass.
                    object xtongbh = dt_final.Compute("SUM(tongbhyt)", "kho <> 'CV'");
                    double tongbhyt_ = convertDouble(xtongbh == DBNull.Value ? 0 : xtongbh);
                    double pttraituyen = 0;
                    double lMotchobhyt = 0;
                    // A missing tienthu or ptthu value becomes "0" and so reads as 0.
                    // ltientoithieu is the threshold that tongbhyt_ must reach before lPhantramthu
                    // is used as the percentage.
                    double ltientoithieu = convertDouble("0" + this.GetTen("SELECT tienthu FROM current.bnnoitru WHERE mabn = '" + QuoteSql(pMaBN) + "' AND maba = '" + QuoteSql(pMaBA) + "' AND makb = '" + QuoteSql(pMaKB) + "'")?.ToString());
                    double lPhantramthu = convertDouble("0" + this.GetTen("SELECT ptthu FROM current.bnnoitru WHERE mabn = '" + QuoteSql(pMaBN) + "' AND maba = '" + QuoteSql(pMaBA) + "' AND makb = '" + QuoteSql(pMaKB) + "'")?.ToString());
                    int lthemoi = Convert.ToInt16("0" + this.GetTen("SELECT themoi FROM current.bnnoitru WHERE mabn = '" + QuoteSql(pMaBN) + "' AND maba = '" + QuoteSql(pMaBA) + "' AND makb = '" + QuoteSql(pMaKB) + "'")?.ToString());
                    double lpttraituyen = 0;
                    string lmacc = this.GetTen("SELECT macc FROM current.bnnoitru WHERE mabn = '" + QuoteSql(pMaBN) + "' AND maba = '" + QuoteSql(pMaBA) + "' AND makb = '" + QuoteSql(pMaKB) + "'")?.ToString() ?? "";
                    int ltuyenbv = Convert.ToInt16("0" + this.GetTen("SELECT tuyenbv FROM current.bnnoitru WHERE mabn = '" + QuoteSql(pMaBN) + "' AND maba = '" + QuoteSql(pMaBA) + "' AND makb = '" + QuoteSql(pMaKB) + "'")?.ToString());
                    // cv2384 is read as a 0/1 switch. It only changes the result when tongbhyt_
                    // falls below ltientoithieu, where it selects 30 instead of 0.
                    int cv2384_ = Convert.ToInt16("0"+LibraryApp.ClsThamSo.GetThamSo("cv2384"));

                    if (tongbhyt_ > 0)
                    {
                        // pttraituyen is the percentage removed from each row's tongbhyt when
                        // quybhyt is recomputed. It stays 0 unless one of the branches below
                        // assigns it. Records with lTuyen "1" and pToaCon 0, 1 or 2 take the first
                        // branch; all others take the lThemoi rules.
                        if ((lTuyen == "1" && (pToaCon == 0 || pToaCon == 1 || pToaCon == 2))

                          )
                        {
                            if (Convert.ToInt16("0" + lTuyen) == 0)
                            {
                                if (cv2384_ == 1 && lTuyen == "1")
                                {
                                    if (tongbhyt_ >= ltientoithieu)
                                    {
                                        pttraituyen = lPhantramthu;
                                    }
                                    else
                                    {
                                        pttraituyen = 30;
                                    }
                                }
                                else
                                {
                                    if (tongbhyt_ >= ltientoithieu)
                                    {
                                        pttraituyen = lPhantramthu;
                                    }
                                    else
                                    {
                                        pttraituyen = 0;
                                    }
                                }
                            }
                            else
                            {
                                // Any record reaching this branch takes the ptthu value from
                                // bnnoitru, with no threshold check.
                                pttraituyen = lPhantramthu;
                            }

                        }
                        else
                        {
                            // When lThemoi is 0, lPhantramthu applies only if lBhyt is "1" and
                            // tongbhyt_ reaches ltientoithieu. When lThemoi is nonzero, it applies
                            // only if the total reaches the threshold and macc is not empty. In
                            // every other case pttraituyen stays 0.
                            if (lthemoi==0)
                            {
                                if (lBhyt == "1" && tongbhyt_ >= ltientoithieu)
                                {
                                    pttraituyen = lPhantramthu;
                                }
                            }
                            else
                            {
                                if (tongbhyt_ >= ltientoithieu && lmacc!="")
                                {
                                    pttraituyen = lPhantramthu;
                                }
                                else
                                {
                                    pttraituyen = 0;
                                }
                          }
                        }

                        // With a positive percentage, each eligible row's quybhyt is recomputed
                        // from its tongbhyt. Rows that are skipped here, namely kho 'CV' rows and
                        // ktcao 1 rows above 42000000, keep the quybhyt from the first pass.
                        if (pttraituyen > 0)
                        {
                            foreach (DataRow dr in dt_final.Rows)
                            {
                                // The split is on the numeric value of lTuyen. When it is 0, every
                                // eligible row uses the record-wide pttraituyen, even if the row
                                // carries its own percentage. When it is nonzero, rows with a
                                // nonzero pttraituyen column use their own value instead.
                                if (Convert.ToInt16("0" + lTuyen) == 0)
                                {
                                    if (dr["ktcao"].ToString() + "" != "1")
                                    {
                                        if (dr["kho"].ToString() + "" != "CV")
                                        {
                                            if (Convert.ToInt32("0" + dr["pttraituyen"].ToString()) == 0)
                                            {
                                                lMotchobhyt = double.Parse(dr["tongbhyt"].ToString());
                                                // Here the fund part is computed directly: tongbhyt
                                                // × (100 − p) / 100, rounded to two decimals away
                                                // from zero. For example, tongbhyt 1000000 with p 20
                                                // gives quybhyt 800000. nguoibenh is then thanhtien
                                                // minus quybhyt minus khac.
                                                dr["quybhyt"] = convertDouble(Math.Round(convertDouble(lMotchobhyt * ((100 - pttraituyen) / 100)), 2, MidpointRounding.AwayFromZero));
                                                dr["nguoibenh"] = double.Parse(dr["thanhtien"].ToString()) - double.Parse(dr["quybhyt"].ToString()) - double.Parse(dr["khac"].ToString());

                                            }
                                            else
                                            {
                                                lpttraituyen = pttraituyen;
                                                lMotchobhyt = double.Parse(dr["tongbhyt"].ToString());
                                                dr["quybhyt"] = convertDouble(Math.Round(convertDouble(lMotchobhyt * ((100 - lpttraituyen) / 100)), 2, MidpointRounding.AwayFromZero));
                                                dr["nguoibenh"] = double.Parse(dr["thanhtien"].ToString()) - Math.Round(double.Parse(dr["quybhyt"].ToString()), 2, MidpointRounding.AwayFromZero) - Math.Round(double.Parse(dr["khac"].ToString()), 2, MidpointRounding.AwayFromZero);
                                            }
                                        }
                                    }
                                    else
                                    {

                                        if (dr["kho"].ToString() + "" != "CV")
                                        {
                                            if (double.Parse(dr["thanhtien"].ToString()) <= 42000000)
                                            {
                                                if (Convert.ToInt32("0" + dr["pttraituyen"].ToString()) == 0)
                                                {
                                                    lMotchobhyt = double.Parse(dr["tongbhyt"].ToString());
                                                    dr["quybhyt"] = convertDouble(Math.Round(convertDouble(lMotchobhyt * ((100 - pttraituyen) / 100)), 2, MidpointRounding.AwayFromZero));
                                                    dr["nguoibenh"] = double.Parse(dr["thanhtien"].ToString()) - double.Parse(dr["quybhyt"].ToString()) - double.Parse(dr["khac"].ToString());

                                                }
                                                else
                                                {
                                                    lpttraituyen = pttraituyen;
                                                    lMotchobhyt = double.Parse(dr["tongbhyt"].ToString());
                                                    dr["quybhyt"] = convertDouble(Math.Round(convertDouble(lMotchobhyt * ((100 - lpttraituyen) / 100)), 2, MidpointRounding.AwayFromZero));
                                                    dr["nguoibenh"] = double.Parse(dr["thanhtien"].ToString()) - Math.Round(double.Parse(dr["quybhyt"].ToString()), 2, MidpointRounding.AwayFromZero) - Math.Round(double.Parse(dr["khac"].ToString()), 2, MidpointRounding.AwayFromZero);
                                                }
                                            }

                                        }
                                    }
                                }
                                else
                                {
                                    if (dr["ktcao"].ToString()+"" != "1")
                                    {
                                        if (dr["kho"].ToString() + "" != "CV")
                                        {

                                            if (Convert.ToInt32("0" + dr["pttraituyen"].ToString()) == 0)
                                            {
                                                lMotchobhyt = double.Parse(dr["tongbhyt"].ToString());
                                                // Here the removed part is rounded and subtracted
                                                // instead: tongbhyt − round(tongbhyt × p / 100). For
                                                // 1000000 and 20 this also gives 800000. The two
                                                // forms differ only in which part absorbs the
                                                // two-decimal rounding.
                                                dr["quybhyt"] = lMotchobhyt - convertDouble(Math.Round(convertDouble(lMotchobhyt * pttraituyen / 100), 2, MidpointRounding.AwayFromZero));
                                                dr["nguoibenh"] = double.Parse(dr["thanhtien"].ToString()) - double.Parse(dr["quybhyt"].ToString()) - double.Parse(dr["khac"].ToString());

                                            }
                                            else
                                            {
                                                // The row's own percentage replaces the record one.
                                                // For example, a row pttraituyen of 40 on tongbhyt
                                                // 1000000 gives quybhyt 600000, even when
                                                // pttraituyen is 20.
                                                lpttraituyen = Convert.ToInt32("0" + dr["pttraituyen"].ToString());
                                                lMotchobhyt = double.Parse(dr["tongbhyt"].ToString());
                                                dr["quybhyt"] = lMotchobhyt - convertDouble(Math.Round(convertDouble(lMotchobhyt * lpttraituyen / 100), 2, MidpointRounding.AwayFromZero));
                                                dr["nguoibenh"] = double.Parse(dr["thanhtien"].ToString()) - Math.Round(double.Parse(dr["quybhyt"].ToString()), 2, MidpointRounding.AwayFromZero) - Math.Round(double.Parse(dr["khac"].ToString()), 2, MidpointRounding.AwayFromZero);

                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (dr["kho"].ToString() + "" != "CV")
                                        {

                                            if (double.Parse(dr["thanhtien"].ToString()) <= 42000000)
                                            {

                                                if (Convert.ToInt32("0" + dr["pttraituyen"].ToString()) == 0)
                                                {
                                                    lMotchobhyt = double.Parse(dr["tongbhyt"].ToString());
                                                    dr["quybhyt"] = lMotchobhyt - convertDouble(Math.Round(convertDouble(lMotchobhyt * pttraituyen / 100), 2, MidpointRounding.AwayFromZero));
                                                    dr["nguoibenh"] = convertDouble(dr["thanhtien"]) - convertDouble(dr["quybhyt"]) - convertDouble(dr["khac"]);

                                                }
                                                else
                                                {
                                                    lpttraituyen = Convert.ToInt32("0" + dr["pttraituyen"].ToString());
                                                    lMotchobhyt = convertDouble(dr["tongbhyt"]);
                                                    dr["quybhyt"] = lMotchobhyt - convertDouble(Math.Round(convertDouble(lMotchobhyt * lpttraituyen / 100), 2, MidpointRounding.AwayFromZero));
                                                    dr["nguoibenh"] = double.Parse(dr["thanhtien"].ToString()) - Math.Round(double.Parse(dr["quybhyt"].ToString()), 2, MidpointRounding.AwayFromZero) - Math.Round(double.Parse(dr["khac"].ToString()), 2, MidpointRounding.AwayFromZero);
                                                }
                                            

                                            }
                                        }
                                    }                                    
                                }

                            }
                        }
                        else
                        {
                            // This branch runs when pttraituyen is not positive. lpttraituyen is
                            // assigned only in the branch above, so here it is still 0 and quybhyt
                            // becomes the full tongbhyt. This covers every non-'CV' row, including
                            // ktcao 1 rows above 42000000, whose capped split is replaced.
                            foreach (DataRow dr in dt_final.Rows)
                            {
                                 if (dr["kho"].ToString() + "" != "CV")
                                        {

                                            lMotchobhyt = double.Parse(dr["tongbhyt"].ToString());
                                            dr["quybhyt"] = lMotchobhyt - convertDouble(Math.Round(convertDouble(lMotchobhyt * lpttraituyen / 100), 2, MidpointRounding.AwayFromZero));
                                            double lThanhTienDong = convertDouble(dr["thanhtien"]);
                                            double lQuyDong = Math.Round(double.Parse(dr["quybhyt"].ToString()), 2, MidpointRounding.AwayFromZero);
                                            double lKhacDong = Math.Round(double.Parse(dr["khac"].ToString()), 2, MidpointRounding.AwayFromZero);
                                            dr["nguoibenh"] = lThanhTienDong - lQuyDong - lKhacDong;

                                        }
                            }
                        }
                    }

                   
                #endregion

                #region xu ly nguoi benh
               
                    // Every row, including kho 'CV' rows, gets nguoibenh recomputed as thanhtien −
                    // round(quybhyt, 2) − round(khac, 2). This replaces every nguoibenh value
                    // written by the earlier passes. For example, 1200000 − 800000 − 100000 gives
                    // 300000.
                    foreach (DataRow dr in dt_final.Rows)
                    {
                        
                        #region xu ly nguoi benh
                        try
                        {
                            
                            // An empty ToString() result, which is what DBNull gives, is mapped to
                            // 0 before conversion. This keeps missing amounts from failing here.
                            double lthanhtien = convertDouble(dr["thanhtien"].ToString() == "" ? 0 : dr["thanhtien"]);
                            double lDonGiaBaoHiem = convertDouble(dr["giabh"].ToString() == "" ? 0 : dr["giabh"]);
                            double lSoluongs = convertDouble(dr["soluong"].ToString() == "" ? 0 : dr["soluong"]);
                            double lChenhlech = convertDouble(dr["chenhlech"].ToString() == "" ? 0 : dr["chenhlech"]);
                            double lQuyBHYT = convertDouble(dr["quybhyt"].ToString() == null ? 0 : dr["quybhyt"]);
                            double lKhac = convertDouble(dr["khac"].ToString() == "" ? 0 : dr["khac"]);
                            double lThanhtiens = double.Parse(lthanhtien.ToString());
                            // Unit price times quantity is rounded up to a whole number. For
                            // example, 10.5 × 3 = 31.5 becomes 32.
                            double lDonGiaBaoHiemA = Math.Ceiling(double.Parse(lDonGiaBaoHiem.ToString()) * double.Parse(lSoluongs.ToString()));
                            double lChenhLechA = Math.Ceiling(double.Parse(lChenhlech.ToString()) * double.Parse(lSoluongs.ToString()));
                            double lChenhlechTT = lThanhtiens - (lDonGiaBaoHiemA + lChenhLechA);
                            dr["nguoibenh"] = double.Parse(lthanhtien.ToString())
                                - Math.Round(double.Parse(lQuyBHYT.ToString()), 2, MidpointRounding.AwayFromZero)
                                - Math.Round(double.Parse(lKhac.ToString()), 2, MidpointRounding.AwayFromZero);

                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        #endregion
                    }
                #endregion

                #region HOAN GIA BHYT
                    // ToTable copies the filtered rows into a new table. The price edits below
                    // therefore change only dt06_08_09 and never dt_final or the other filtered
                    // tables. With thuocqtbhyt "1", insured phan 08/09 rows take thanhtienbh as
                    // thanhtien, their price difference is dropped, and nguoibenh is recomputed.
                    if (lThamsoQTBHYT == "1")
                    {
                        dt_final.DefaultView.RowFilter = "bhthanhtoan = 1 AND (bhyt = 1 or bhyt = 2) and (phan = '08' or phan = '09')";
                        dt06_08_09 = dt_final.DefaultView.ToTable();

                        // ToTable copies the schema of dt_final, so this count is dt_final's
                        // column count and does not depend on how many rows matched.
                        if (dt06_08_09.Columns.Count > 0)
                        {
                            foreach (DataRow dr in dt06_08_09.Rows)
                            {
                                dr["thanhtien"] = dr["thanhtienbh"];
                                dr["chenhlech"] = 0;
                                dr["thanhtiencl"] = 0;
                                dr["nguoibenh"] = double.Parse(dr["thanhtien"].ToString()) - Math.Round(double.Parse(dr["quybhyt"].ToString()), 2, MidpointRounding.AwayFromZero) - Math.Round(double.Parse(dr["khac"].ToString()), 2, MidpointRounding.AwayFromZero);
                            }
                        }
                    }
                    else
                    {
                        dt_final.DefaultView.RowFilter = "bhthanhtoan = 1 AND (bhyt = 1 or bhyt = 2) and (phan = '08' or phan = '09')";
                        dt06_08_09 = dt_final.DefaultView.ToTable();
                    }
                    dt_final.DefaultView.RowFilter = "";
                    // Each RowFilter assignment replaces the previous filter, and ToTable takes a
                    // snapshot at that moment. Every filter/ToTable pair must therefore stay
                    // together and in this order. This filter selects insured non-drug rows,
                    // excluding kho 'CV'.
                    dt_final.DefaultView.RowFilter = "bhthanhtoan = 1 and (bhyt = 1 or bhyt = 2) and phan <> '08' and phan <> '09' and kho <> 'CV'";
                    dt04_03_06 = dt_final.DefaultView.ToTable();

                    dt_final.DefaultView.RowFilter = "bhyt = 3 and (phan ='08' or phan = '09')";
                    dt06 = dt_final.DefaultView.ToTable();

                    // bhyt 3 rows are split by phan: 08/09 rows go to dt06, and other non-'CV'
                    // rows go to dt10. Any row with ptmiengiam 100 also goes to dt10, whatever its
                    // other fields.
                    dt_final.DefaultView.RowFilter = "(bhyt = 3 and phan <> '08' and phan <> '09' and kho <> 'CV') OR ptmiengiam = 100 ";
                    dt10 = dt_final.DefaultView.ToTable();

                    if (lThamsoQTBHYT == "1")
                    {
                        // With thuocqtbhyt "1", phan 08/09 rows that are unpaid, that carry a
                        // price difference, or whose bhyt is outside 1–3 are copied and then
                        // adjusted. The other two branches select similar rows without modifying
                        // them.
                        dt_final.DefaultView.RowFilter = "(((bhthanhtoan = 1 AND chenhlech <> 0 and bhyt = 1) OR ((bhthanhtoan = 0 OR chenhlech <> 0) and bhyt <> 3) OR (bhyt <> 1 and bhyt <> 2 and bhyt <> 3)) and (phan = '08' or phan = '09'))";
                        dt08 = dt_final.DefaultView.ToTable();
                        if (dt08.Columns.Count > 0)
                        {
                            foreach (DataRow dr in dt08.Rows)
                            {
                                // Unpaid rows are zeroed to a plain charge: nguoibenh equals
                                // thanhtien. Because chenhlech is already 0 by the time the copy
                                // below runs, the dongia and giabh of these rows become 0 when
                                // nt.htgiabh is nonzero.
                                if (Convert.ToInt16("0" + dr["bhthanhtoan"].ToString()) == 0)
                                {
                                    dr["chenhlech"] = 0;
                                    dr["thanhtienbh"] = 0;
                                    dr["thanhtiencl"] = 0;
                                    dr["quybhyt"] = 0;
                                    dr["khac"] = 0;
                                    dr["nguoibenh"] = dr["thanhtien"];
                                }
                                if (dr["madt"].ToString().Trim() == "06")
                                {
                                    // The copy into dongia and giabh must run before chenhlech is
                                    // zeroed. Otherwise the copied value would always be 0.
                                    if (lThamsohgbh != 0)
                                    {
                                        dr["dongia"] = dr["chenhlech"];
                                        dr["giabh"] = dr["chenhlech"];
                                    }
                                    dr["chenhlech"] = 0;
                                    dr["thanhtiencl"] = 0;
                                    dr["quybhyt"] = 0;
                                    dr["khac"] = 0;
                                    dr["nguoibenh"] = dr["thanhtien"];
                                }
                                else
                                {
                                    if (lThamsohgbh != 0)
                                    {
                                        dr["dongia"] = dr["chenhlech"];
                                        dr["giabh"] = dr["chenhlech"];
                                    }
                                    // Where thanhtiencl is nonzero it replaces thanhtien. For
                                    // example, thanhtien 120000 with thanhtiencl 20000 becomes
                                    // 20000. A thanhtiencl of 0 leaves thanhtien unchanged.
                                    dr["thanhtien"] = double.Parse(dr["thanhtiencl"].ToString()) == 0 ? dr["thanhtien"] : dr["thanhtiencl"];
                                    dr["chenhlech"] = 0;
                                    dr["thanhtiencl"] = 0;
                                    dr["quybhyt"] = 0;
                                    dr["khac"] = 0;
                                    dr["nguoibenh"] = dr["thanhtien"];
                                }
                            }
                        }
                    }
                    else if (lChenhlechThuoc == "1")
                    {
                        dt_final.DefaultView.RowFilter = "(((bhthanhtoan = 0 OR chenhlech <> 0) and bhyt <> 3) OR (bhyt <> 1 and bhyt <> 2 and bhyt <> 3)) and (phan = '08' or phan = '09')";
                        dt08 = dt_final.DefaultView.ToTable();
                    }
                    else
                    {
                        dt_final.DefaultView.RowFilter = "((bhthanhtoan = 0 and bhyt <> 3) OR (bhyt <> 1 and bhyt <> 2 and bhyt <> 3)) and (phan = '08' or phan = '09')";
                        dt08 = dt_final.DefaultView.ToTable();

                    }

                    // This selects non-drug, non-'CV' rows that are unpaid, carry a price
                    // difference, or have bhyt outside 1–3. Rows with ptmiengiam 100 are excluded
                    // because dt10 already takes them.
                    dt_final.DefaultView.RowFilter = "(((bhthanhtoan = 0 OR chenhlech <> 0) and bhyt <> 3) OR (bhyt <> 1 and bhyt <> 2 and bhyt <> 3)) AND phan <> '08' AND phan <> '09' and (kho <> 'CV') AND ptmiengiam <> 100";
                    dt09 = dt_final.DefaultView.ToTable();
                #endregion

                #region cong tien tung ben
                DataTable daNguoiBenh = new DataTable();
                    DataTable daQuy = new DataTable();
                    DataTable daQuyBHYT = new DataTable();
                    // Merging into an empty DataTable adopts the first source's schema and then
                    // appends the rows. daNguoiBenh holds the insured rows, daQuy holds the dt08
                    // and dt09 rows, and daQuyBHYT holds the bhyt 3 and ptmiengiam 100 rows.
                    daNguoiBenh.Merge(dt06_08_09);
                    daNguoiBenh.Merge(dt04_03_06);
                    daQuy.Merge(dt08);
                    daQuy.Merge(dt09);
                    daQuyBHYT.Merge(dt06);
                    daQuyBHYT.Merge(dt10);

                    double a1 = 0;
                    double a2 = 0;
                    double a3 = 0;
                    double a4 = 0;
                    double a5 = 0;
                    double a6 = 0;
                    double a7 = 0;
                    double a8 = 0;
                    double a9 = 0;
                    double a10 = 0;
                    double a11 = 0;
                    double a12 = 0;
                    double a13 = 0;
                    double a14 = 0;
                    double a15 = 0;
                    double a16 = 0;
                    double a17 = 0;
                    double a18 = 0;
                    double a19 = 0;
                    double a20 = 0;
                    double a21 = 0;
                    double a23 = 0;

                    double a24 = 0;
                    double a25 = 0;
                    double a26 = 0;
                    double a27 = 0;
                    double a28 = 0;
                    double a29 = 0;
                    double a30 = 0;
                    double a31 = 0;
                    double a32 = 0;
                    double a33 = 0;
                    double a34 = 0;
                    double a35 = 0;
                    double a36 = 0;
                    double a37 = 0;
                    double a38 = 0;
                    double a39 = 0;
                    double a40 = 0;
                    double a41 = 0;
                    double a42 = 0;
                    double a43 = 0;
                    double a44 = 0;

                    double thanhtien1 = 0;
                    double thanhtien3 = 0;
                    double thanhtien4 = 0;
                    double tongthanhtien = 0;
                    object o;

                    #region ben nguoi benh
                    // Each group is summed per phan code, with DBNull from an empty match treated
                    // as 0. Codes 03 and 04 are summed together. Variables fixed at 0, such as a4
                    // and a7, are not part of any total. Rows with a phan outside 01–10 are not
                    // counted.
                    o = daNguoiBenh.Compute("SUM(thanhtien)", " phan = '01' ");
                    a1 = convertDouble(o == DBNull.Value ? 0 : o);
                    o = daNguoiBenh.Compute("SUM(thanhtien)", " phan = '02' ");
                    a2 = convertDouble(o == DBNull.Value ? 0 : o);
                    o = daNguoiBenh.Compute("SUM(thanhtien)", " phan = '03' or phan = '04' ");
                    a3 = convertDouble(o == DBNull.Value ? 0 : o);
                    a4 = 0;
                    o = daNguoiBenh.Compute("SUM(thanhtien)", " phan = '05' ");
                    a5 = convertDouble(o == DBNull.Value ? 0 : o);
                    o = daNguoiBenh.Compute("SUM(thanhtien)", " phan = '07' ");
                    a6 = convertDouble(o == DBNull.Value ? 0 : o);
                    a7 = 0;
                    o = daNguoiBenh.Compute("SUM(thanhtien)", " phan = '08' ");
                    a8 = convertDouble(o == DBNull.Value ? 0 : o);
                    o = daNguoiBenh.Compute("SUM(thanhtien)", " phan = '09' ");
                    a9 = convertDouble(o == DBNull.Value ? 0 : o);
                    a10 = 0;
                    o = daNguoiBenh.Compute("SUM(thanhtien)", "phan = '06' ");
                    a11 = convertDouble(o == DBNull.Value ? 0 : o);
                    o = daNguoiBenh.Compute("SUM(thanhtien)", " phan = '10'");
                    a12 = convertDouble(o == DBNull.Value ? 0 : o);
                    a13 = 0;
                    // The nine partial sums add up to the total thanhtien of daNguoiBenh over phan
                    // 01–10. tongthanhtien is the value returned for pLoaiTraVe 2 and the base for
                    // lChenhLech.
                    thanhtien1 = a1 + a2 + a3 + a5 + a6 + a8 + a9 + a12 + a11;
                    tongthanhtien = thanhtien1;
                    #endregion

                    #region ben Quỹ
                    o = daQuy.Compute("SUM(thanhtien)", " phan = '01' ");
                    a14 = convertDouble(o == DBNull.Value ? 0 : o);
                    o = daQuy.Compute("SUM(thanhtien)", " phan = '02' ");
                    a15 = convertDouble(o == DBNull.Value ? 0 : o);
                    o = daQuy.Compute("SUM(thanhtien)", " phan = '03' or phan = '04' ");
                    a16 = convertDouble(o == DBNull.Value ? 0 : o);
                    a17 = 0;
                    o = daQuy.Compute("SUM(thanhtien)", " phan = '05' ");
                    a18 = convertDouble(o == DBNull.Value ? 0 : o);
                    o = daQuy.Compute("SUM(thanhtien)", " phan = '07' ");
                    a19 = convertDouble(o == DBNull.Value ? 0 : o);
                    a20 = 0;
                    o = daQuy.Compute("SUM(thanhtien)", " phan = '08' ");
                    a21 = convertDouble(o == DBNull.Value ? 0 : o);
                    o = daQuy.Compute("SUM(thanhtien)", " phan = '09' ");
                    a23 = convertDouble(o == DBNull.Value ? 0 : o);
                    a24 = 0;
                    o = daQuy.Compute("SUM(thanhtien)", " phan = '06' ");
                    a25 = convertDouble(o == DBNull.Value ? 0 : o);
                    o = daQuy.Compute("SUM(thanhtien)", " phan = '10'");
                    a26 = convertDouble(o == DBNull.Value ? 0 : o);
                    a27 = 0;

                    // a28 is the total of daQuy and becomes thanhtien4, the starting amount of
                    // lTongTienThu. thanhtien3 holds only the phan 06 and 10 parts.
                    a28 = a14 + a15 + a16 + a18 + a19 + a21 + a23 + a26 + a25;
                    thanhtien3 = a25 + a26;
                    thanhtien4 = a28;
                    #endregion

                    #region ben qb tbhyt
                    o = daQuyBHYT.Compute("SUM(thanhtien)", " phan = '01' ");
                    a29 = convertDouble(o == DBNull.Value ? 0 : o);
                    o = daQuyBHYT.Compute("SUM(thanhtien)", " phan = '02' ");
                    a30 = convertDouble(o == DBNull.Value ? 0 : o);
                    o = daQuyBHYT.Compute("SUM(thanhtien)", " phan = '03' or phan = '04' ");
                    a31 = convertDouble(o == DBNull.Value ? 0 : o);
                    a32 = 0;
                    o = daQuyBHYT.Compute("SUM(thanhtien)", " phan = '05' ");
                    a33 = convertDouble(o == DBNull.Value ? 0 : o);
                    o = daQuyBHYT.Compute("SUM(thanhtien)", " phan = '07' ");
                    a34 = convertDouble(o == DBNull.Value ? 0 : o);
                    a35 = 0;
                    o = daQuyBHYT.Compute("SUM(thanhtien)", " phan = '08' ");
                    a36 = convertDouble(o == DBNull.Value ? 0 : o);
                    o = daQuyBHYT.Compute("SUM(thanhtien)", " phan = '09' ");
                    a37 = convertDouble(o == DBNull.Value ? 0 : o);
                    a38 = 0;
                    o = daQuyBHYT.Compute("SUM(thanhtien)", " phan = '06'");
                    a39 = convertDouble(o == DBNull.Value ? 0 : o);
                    o = daQuyBHYT.Compute("SUM(thanhtien)", " phan = '10' ");
                    a40 = convertDouble(o == DBNull.Value ? 0 : o);
                    a41 = 0;
                    // a42 is the total of daQuyBHYT. It is assigned to a44 but not used in the
                    // returned value.
                    a42 = a29 + a30 + a31 + a33 + a34 + a36 + a37 + a39 + a40;
                    a44 = a42;
                    #endregion

                    object xmg = tongthanhtien;
                    #region tông thanh tien
                    double tongthanhtienlamtron = Math.Round(convertDouble(xmg), MidpointRounding.AwayFromZero);

                    double lThanhTienBHYT = 0;

                    double lChenhLech = 0;
                    #endregion

                    // When lVanchuyenBHYT is true, the phan '10' sum of daNguoiBenh (a12) is taken
                    // out before rounding to a whole number.
                    if (lVanchuyenBHYT)
                    {
                        lChenhLech = Math.Round(convertDouble(tongthanhtien - a12), MidpointRounding.AwayFromZero); // tru chuyen vien 
                    }
                    else
                    {
                        lChenhLech = Math.Round(convertDouble(tongthanhtien), MidpointRounding.AwayFromZero);// ko tru chuyen vien
                    }
                    // This is the part of lChenhLech not covered at (100 − pttraituyen)%, with the
                    // covered part rounded to a whole number. For example, 1000000 at pttraituyen
                    // 20 gives round(800000) = 800000, so lThanhTienBHYT is 200000. With
                    // pttraituyen 0 the result is 0.
                    lThanhTienBHYT = convertDouble(lChenhLech) - convertDouble(Math.Round(convertDouble(convertDouble(lChenhLech) * ((100 - pttraituyen) / 100)), 0, MidpointRounding.AwayFromZero));
                    double lTTBH = 0;
                    double lTTBH2 = 0;
                    double giamtru_mg = 0;
                    double lthanhtien_bh = 0;
                    // GetTongThu is called only for pToaCon 0. Its result is subtracted from the
                    // amount to collect, while other values of pToaCon subtract nothing.
                    if (pToaCon == 0)
                        lTTBH = GetTongThu(pMaBN, pMaBA);
                    else
                        lTTBH = 0;
                    lTTBH2 = lThanhTienBHYT;
                    giamtru_mg = lTTBH;
                    lthanhtien_bh = tongthanhtien;

                    double lTongTienThu = 0;

                    // The amount to collect is thanhtien4 + lTTBH2 − giamtru_mg, clamped at 0. For
                    // example, 300000 + 200000 − 100000 gives 400000, and a negative result
                    // becomes 0.
                    lTongTienThu = (thanhtien4 + lTTBH2 - giamtru_mg) > 0 ? (thanhtien4 + lTTBH2 - giamtru_mg) : 0;

                    // Case 1 returns the amount to collect and case 2 returns tongthanhtien, both
                    // rounded to whole numbers away from zero. Any other pLoaiTraVe leaves
                    // lTongCPKCB at its initial 0.
                    switch (pLoaiTraVe)
                    {
                        case 1:
                            lTongCPKCB = Math.Round(lTongTienThu, MidpointRounding.AwayFromZero);
                            break;
                        case 2:
                            lTongCPKCB = Math.Round(lthanhtien_bh, MidpointRounding.AwayFromZero);
                            break;
                    }
                    
                    #endregion
                }
            
                catch (Exception ex)
                {
                    throw ex;

                }

                return lTongCPKCB;
           
        
        }
    }
}
