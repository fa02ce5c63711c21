/*
 * Reads and writes the exam, transfer and inpatient records behind one adapter, using PostgreSQL
 * through Npgsql on the shared connection bsConn. Read methods either fill a DataTable or take a
 * single scalar, which they turn into a boolean or a string; writes open a transaction on bsConn,
 * commit when every step returns, and otherwise roll back and rethrow. Each call overwrites the
 * class-level fields cmd, da, dt, trans, khambenh, TableName, arrField and arrType, so calls on
 * one instance must not overlap. Several checks pick between a tbl_c_ table and a tbl_s_ table by
 * calling oCheckLogIn.CheckKetChuyen(strThang), so strThang must be set before they run.
 */
using System;
using System.Collections;
using Npgsql;
using NpgsqlTypes;
using DataAccess.Entity;
using System.Data;
using LibraryApp;

namespace DataAccess.Adapter
{
    public partial class KhamBenhAdapter : PgFunctions
    {
        // Hàm lấy thông tin nhân viên chuyển viện theo khoa
        public DataTable GetChuyenVien(string pMadv, string pMaphong)
        {
            // The returned DataTable is the shared dt field, so the next method that reassigns dt
            // leaves the caller holding this earlier instance.
            dt = new DataTable();
            try
            {
                // Every join is a LEFT JOIN, so a transfer row is kept even with no matching
                // patient, registration, hospital or staff row; those columns then come back null.
                // The staff table is joined twice under two aliases, once for manv and once for
                // manvc. dvttuoi 1 becomes a single space, 2 becomes 'Tháng', and any other value,
                // including null, becomes 'Ngày'; gioitinh 1 becomes 'Nam', and anything else,
                // including null, becomes 'Nữ'.
                string sSQL = @" SELECT DISTINCT CV.mabn, CV.makb, (BN.holot || ' ' || BN.ten) AS hotenbn,
                                PS.tuoi, (case when PS.dvttuoi = 1 then ' ' when PS.dvttuoi = 2 then 'Tháng' else 'Ngày' end) as dvttuoi,
                                (case when gioitinh = 1 then 'Nam' else 'Nữ' end) as gioitinh,
                                BN.hinh, CV.manv, (NV.holot || ' ' || NV.ten) AS hotennv,
                                CV.maicd, CV.kqcdoan,
                                dauhieuls, CV.tinhtrang, CV.lydo, CV.ngaycv, phuongtien,
                                CV.manvc, (NVC.holot || ' ' || NVC.ten) AS hotennvc, CV.mabv, tenbv
                            FROM " + ClsTableName.tbl_c_chuyenvien + @" AS CV
                            LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + @" AS BN
                                ON CV.mabn = BN.mabn

                            LEFT JOIN " + ClsTableName.tbl_c_psdangky + @" AS PS
                                ON (CV.mabn = PS.mabn and CV.makb = PS.makb)

                            LEFT JOIN " + ClsTableName.tbl_dmbenhvien + @" AS BV
                                ON CV.mabv = BV.mabv

                            LEFT JOIN " + ClsTableName.tbl_dmnhanvien + @" AS NV
                                ON CV.manv = NV.manv

                            LEFT JOIN " + ClsTableName.tbl_dmnhanvien + @" AS NVC
                            ON CV.manvc = NVC.manv
                            WHERE CV.madv = :madv
                                AND CV.maphong = :maphong
                            ";

                cmd = new NpgsqlCommand(sSQL, bsConn);

                // Table names are concatenated from ClsTableName, while the two filter values are
                // bound by name to :madv and :maphong.
                cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlDbType.Varchar)).Value = pMadv;
                cmd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlDbType.Varchar)).Value = pMaphong;

                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                // When nothing matches, Fill leaves an empty table that still has its columns, not
                // a null.
                da.Fill(dt);

            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        public double GetMaxStt(string pMaphong, DateTime pNgay)
        {
            return 0;
        }

        // Hàm lấy kết quả khám bệnh theo mã bệnh nhân, mã khám bệnh, mã phòng
        public DataTable GetKhamBenh(DateTime pNgay, string pMabn, string pMakb, string pMaPhong)
        {
            dt = new DataTable();
            try
            {
                // Inner joins drop any exam row whose manv, mapl or maxt has no row in its lookup
                // table. The ::date cast compares only the day, so an exam at any time on pNgay
                // matches. The highest dakham value sorts first.
                string sSQL = @"SELECT KB.manv,  KB.maba,
                                         (holot ||' '|| ten) as hoten, lydo, dakham,
                                         ngaybenh, maicd, kqcdoan, maicdp, kqcdoanp, KB.mapl, tenpl,
                                         KB.maxt, tenxt, tinhtrang, dain
                            FROM " + ClsTableName.tbl_c_khambenh + @" AS KB
                            INNER JOIN " + ClsTableName.tbl_dmnhanvien + @" AS NV
                            ON KB.manv = NV.manv

                            INNER JOIN " + ClsTableName.tbl_dmplbenh + @" AS PL
                            ON KB.mapl= PL.mapl

                            INNER JOIN " + ClsTableName.tbl_dmxutri + @" AS XT
                            ON KB.maxt= XT.maxt

                            WHERE  KB.ngaykcb::date =:ngaykcb
                            AND    KB.mabn =:mabn
                            AND    KB.makb =:makb
                            AND    KB.maphong =:maphong
                            ORDER BY dakham DESC
                        ";

                cmd = new NpgsqlCommand(sSQL, bsConn);

                // Bound as a Date, so the time part of pNgay plays no part in the comparison.
                cmd.Parameters.Add(new NpgsqlParameter("ngaykcb", NpgsqlDbType.Date)).Value = pNgay;
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMakb;
                cmd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlDbType.Varchar)).Value = pMaPhong;

                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);

            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        // Hàm kiểm tra phòng khám có phiếu cận lâm sàng hoặc có toa thuốc. Nếu có thì KHÔNG CHO UPDATE
        public Boolean CheckClsToa(string pMabn, string pMakb, string pMadv, string pMaphong)
        {
            Boolean bEdit = false;

            // Looks for an exam row with these four keys whose dakham is 2 or 3.
            string cSQL = " SELECT makb FROM " + ClsTableName.tbl_c_khambenh + " where mabn =:mabn and makb=:makb and madv=:madv and maphong=:maphong  and (dakham = 2 or dakham = 3)";
            // Runs on bsConn with the shared cmd field, so it replaces whatever command cmd held
            // before.
            cmd = new NpgsqlCommand(cSQL, bsConn);
            cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
            cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
            cmd.Parameters.Add("madv", NpgsqlDbType.Varchar).Value = pMadv;
            cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaphong;

            // ExecuteScalar returns null when no row matches, which gives false; any matching row
            // gives true. The makb = :makb filter means a matched row cannot carry a null makb.
            if (cmd.ExecuteScalar() == null)
                bEdit = false;
            else
                bEdit = true;

            return bEdit;
        }

        // Hàm cập nhật thông tin kết quả khám bệnh
        public Boolean Update(IEntity entity)
        {
            Boolean state = false;

            try
            {
                // The transaction opens before the cast, so an entity that is not a KhamBenh also
                // ends in the rollback and rethrow below.
                trans = bsConn.BeginTransaction();

                khambenh = (KhamBenh)entity;

                TableName = ClsTableName.tbl_c_khambenh;

                // When a row with dakham 2 or 3 already exists, dakham is left out of the column
                // list and keeps its stored value. Otherwise dakham is written from the entity.
                // Example: a stored dakham of 2 takes the 20-column branch, and the entity's
                // Dakham is ignored.
                if (CheckClsToa(khambenh.Mabn, khambenh.Makb, khambenh.Madv, khambenh.Maphong) == true)
                {
                    // arrField, arrType and the value array are parallel: position n in each
                    // describes the same column, so any added column must go into all three at the
                    // same index. This branch has 20 entries, the other has 21.
                    arrField = new string[20] { "mabn", "makb", "madv", "maphong", "ngaykcb", "sott", "lydo", "ngaybenh"
                        , "manv", "maxt", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "mapl", "tinhtrang", "taikhoan", "tenmay", "thangkt", "namkt"};

                    arrType = new NpgsqlDbType[20] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric
                        , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar};

                    // The key set is mabn, makb, madv and maphong, and those same four also lead
                    // the field list with the same values.
                    PgUpdate(TableName, new string[4] { "mabn", "makb", "madv", "maphong" }, arrField, arrType, new object[]
                    {khambenh.Mabn, khambenh.Makb, khambenh.Madv, khambenh.Maphong, khambenh.Ngaykcb, khambenh.Sott, khambenh.Lydo, khambenh.Ngaybenh
                        , khambenh.Manv, khambenh.Maxt, khambenh.Maicd, khambenh.Kqcdoan, khambenh.Maicdp, khambenh.Kqcdoanp, khambenh.Mapl, khambenh.Tinhtrang, khambenh.Taikhoan, khambenh.Tenmay, khambenh.Thangkt, khambenh.Namkt}, trans);
                }
                else
                {
                    arrField = new string[21] { "mabn", "makb", "madv", "maphong", "ngaykcb", "sott", "lydo", "ngaybenh"
                        , "manv", "maxt", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "mapl", "dakham", "tinhtrang", "taikhoan", "tenmay", "thangkt", "namkt"};

                    arrType = new NpgsqlDbType[21] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric
                        , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar};

                    PgUpdate(TableName, new string[4] { "mabn", "makb", "madv", "maphong" }, arrField, arrType, new object[]
                    {khambenh.Mabn, khambenh.Makb, khambenh.Madv, khambenh.Maphong, khambenh.Ngaykcb, khambenh.Sott, khambenh.Lydo, khambenh.Ngaybenh
                        , khambenh.Manv, khambenh.Maxt, khambenh.Maicd, khambenh.Kqcdoan, khambenh.Maicdp, khambenh.Kqcdoanp, khambenh.Mapl, khambenh.Dakham, khambenh.Tinhtrang, khambenh.Taikhoan, khambenh.Tenmay, khambenh.Thangkt, khambenh.Namkt}, trans);
                }

                trans.Commit();
                // Update only ever returns true; every failure leaves through the rethrow after
                // rolling back.
                state = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return state;
        }

        // Hàm cập nhật thông tin chuyển viện
        public Boolean InsChuyenVien(IEntity entity)
        {
            Boolean state = false;
            try
            {
                trans = bsConn.BeginTransaction();

                khambenh = (KhamBenh)entity;

                // Step one writes madv, maphong, lydo and mabv onto the exam row, using only mabn
                // and makb as keys, unlike the four keys in Update.
                arrField = new string[6] { "mabn", "makb", "madv", "maphong", "lydo", "mabv" };

                arrType = new NpgsqlDbType[6] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };

                PgUpdate(ClsTableName.tbl_c_khambenh, new string[2] { "mabn", "makb" }, arrField, arrType, new object[]
                { khambenh.Mabn, khambenh.Makb, khambenh.Madv, khambenh.Maphong, khambenh.Lydo, khambenh.Mabv }, trans);

                // Step two inserts the transfer row. Lydo and Mabv go to both tables, and the
                // other transfer fields come from khambenh.Chuyenvien under the keys noitru,
                // phuongtien, manvc, dauhieuls and tinhtrang. PgInsert takes fields, types, table,
                // values and then the transaction, an order that differs from PgUpdate's.
                PgInsert(new string[11] { "mabn", "makb", "madv", "maphong", "noitru", "mabv", "lydo", "phuongtien", "manvc", "dauhieuls", "tinhtrang" },
                    new NpgsqlDbType[11] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar },
                    ClsTableName.tbl_c_chuyenvien, new object[]
                { khambenh.Mabn, khambenh.Makb, khambenh.Madv, khambenh.Maphong, khambenh.Chuyenvien["noitru"], khambenh.Mabv
                    , khambenh.Lydo, khambenh.Chuyenvien["phuongtien"], khambenh.Chuyenvien["manvc"], khambenh.Chuyenvien["dauhieuls"], khambenh.Chuyenvien["tinhtrang"]}, trans);

                // Both writes share one transaction, so either both are kept or, through the
                // rollback, neither is.
                trans.Commit();
                state = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return state;
        }

        public Boolean UpdChuyenVien(IEntity entity)
        {
            Boolean state = false;
            try
            {
                trans = bsConn.BeginTransaction();

                khambenh = (KhamBenh)entity;

                // TableName is set to the exam table here and reassigned to the transfer table
                // below, so each PgUpdate must run before the reassignment that follows it.
                TableName = ClsTableName.tbl_c_khambenh;

                arrField = new string[6] { "mabn", "makb", "madv", "maphong", "lydo", "mabv" };

                arrType = new NpgsqlDbType[6] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };

                // This is the same exam-row write as in InsChuyenVien, again keyed only by mabn
                // and makb.
                PgUpdate(TableName, new string[2] { "mabn", "makb" }, arrField, arrType, new object[]
                { khambenh.Mabn, khambenh.Makb, khambenh.Madv, khambenh.Maphong, khambenh.Lydo, khambenh.Mabv }, trans);

                TableName = ClsTableName.tbl_c_chuyenvien;

                arrField = new string[11] { "mabn", "makb", "madv", "maphong", "noitru"
                    ,"mabv", "lydo", "phuongtien", "manvc", "dauhieuls", "tinhtrang"};

                arrType = new NpgsqlDbType[11] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar};

                // Updates the transfer row keyed by mabn and makb, writing the same eleven columns
                // that InsChuyenVien inserts.
                PgUpdate(TableName, new string[2] { "mabn", "makb" }, arrField, arrType, new object[]
                { khambenh.Mabn, khambenh.Makb, khambenh.Madv, khambenh.Maphong, khambenh.Chuyenvien["noitru"], khambenh.Mabv
                    , khambenh.Lydo, khambenh.Chuyenvien["phuongtien"], khambenh.Chuyenvien["manvc"], khambenh.Chuyenvien["dauhieuls"], khambenh.Chuyenvien["tinhtrang"]}, trans);

                trans.Commit();
                state = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return state;
        }

        public Boolean Delete(IEntity entity)
        {
            Boolean state = false;
            
            return state;
        }

        // Kiểm tra hiển thị lên nút Ra viện khi đã đánh dấu Ra viện
        public bool KiemTraRaVien(string pMaBN, string pMaBA, string pMaKB)
        {
            string selectPttt, tableHD;

            #region Kiểm tra kết chuyển
            //Kiểm tra ngày đăng ký đã kết chuyển chưa
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                tableHD = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                tableHD = oTableName.tbl_s_bnnoitru;
            }
            #endregion Kiểm tra kết chuyển

            selectPttt = "select ravien from " + tableHD + " where mabn=:mabn and maba =:maba and makb =:makb";
            cmd = new NpgsqlCommand(selectPttt, bsConn);
            // Null arguments become empty strings, so every parameter has a value when the query
            // runs.
            cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMaBN ?? "";
            cmd.Parameters.Add("maba", NpgsqlDbType.Varchar).Value = pMaBA ?? "";
            cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMaKB ?? "";
            // Only the first row's ravien is read. When no row matches, ExecuteScalar returns
            // null; a DB null comes back as DBNull, whose ToString is empty. Both cases end up as
            // "".
            string iResult = cmd.ExecuteScalar()?.ToString() ?? "";

            // "" or "0" gives false; any other text, such as "1", gives true.
            if (iResult == "0" || iResult == "")
                return false;
            else
                return true;

        }

        public bool updateBenhNang(string pMaBN, string pMaBA, string pMaKB, int pBenhNang)
        {
            bool state = false;
            try
            {
                trans = bsConn.BeginTransaction();

                // The table name is written into the SQL here, rather than chosen through
                // CheckKetChuyen as in the read checks.
                string strSql = "UPDATE current.bnnoitru SET  benhnang = :benhnang  where maba = :maba and mabn = :mabn and makb = :makb ";

                NpgsqlCommand cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.AddWithValue(":mabn", pMaBN);
                cmd.Parameters.AddWithValue(":maba", pMaBA);
                cmd.Parameters.AddWithValue(":makb", pMaKB);
                cmd.Parameters.AddWithValue(":benhnang", pBenhNang);
                cmd.ExecuteNonQuery();

                string lyDo = "";
                // Only 1 selects the first log text; 0 and any other value select the second.
                if (pBenhNang == 1)
                    lyDo = "Cập nhật giá trị bệnh nặng từ bệnh: bình thương --> bệnh nặng";
                else
                    lyDo = "Cập nhật giá trị bệnh nặng từ bệnh: nặng --> bình thường";

                // ghi nhật ký
                ClsOtherMethods.GhiNhatKy(strTaiKhoan, strTenMay, "Cập nhật giá trị bệnh nặng", "", "10", $"{pMaBA}. {lyDo}", trans);

                trans.Commit();
                state = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return state;
        }

        // Kiểm tra bệnh nhân có toa xuất viện tại kho nhà thuốc ngoại trú hay không?
        public bool KiemTraToaXVNgoaiTru(string pMaBN, string pMaBA)
        {
            // COALESCE turns nulls into 0, so rows with a null noitru or a null xoa still match,
            // while a null toaxv does not. The pMaBA argument is bound to the makh column.
            string selectPttt = @" SELECT sohd
                                    FROM current.chungtu
                                    WHERE mabn =:mabn
                                        and makh =:makh
                                        and COALESCE(noitru,0) = 0
                                        and COALESCE(toaxv,0) = 1
                                        and COALESCE(xoa,0) = 0";
            cmd = new NpgsqlCommand(selectPttt, bsConn);
            cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMaBN ?? "";
            cmd.Parameters.Add("makh", NpgsqlDbType.Varchar).Value = pMaBA ?? "";
            // A matching row whose sohd is null yields "" and so returns false, the same as no row
            // at all.
            string iResult = cmd.ExecuteScalar()?.ToString() ?? "";

            if (iResult == "")
                return false;
            else
                return true;
        }
        #region kiểm tra chuyển phòng theo đvc lưu down
        public bool KiemTraChuyenPhong(string pMaBN, string pMaBA, string pMaDVC)
        {
            // MAX always returns exactly one row. With no matching rows its value is NULL, which
            // reads as "" and gives false, so true means at least one matching row has a non-null
            // ngaychuyen. COALESCE(x, NULL) is just x.
            string selectPttt = @" select MAX(COALESCE(ngaychuyen,Null)) from current.chuyenphong
                                    where mabn=:mabn and maba =:maba AND madvc = :madvc";
            cmd = new NpgsqlCommand(selectPttt, bsConn);
            cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMaBN ?? "";
            cmd.Parameters.Add("maba", NpgsqlDbType.Varchar).Value = pMaBA ?? "";
            cmd.Parameters.Add("madvc", NpgsqlDbType.Varchar).Value = pMaDVC ?? "";
            string iResult = cmd.ExecuteScalar()?.ToString() ?? "";

            if (iResult == "")
                return false;
            else
                return true;

        }
        #endregion
        #region Lấy ngày chuyển gần nhất - GET_NGAY_CHUYEN_PHONG
        public Hashtable NgayChuyenPhong(string pMaBN, string pMaBA)
        {
            // No madvc filter applies here, so this is the latest ngaychuyen across every row for
            // the patient and record. Because of the MAX aggregate there is always one row, with a
            // null ngaychuyen when nothing matches. The values are written into the SQL text
            // through QuoteSqlText.
            string selectPttt = @" select Max(COALESCE(ngaychuyen,Null)) as ngaychuyen from current.chuyenphong
                                    where mabn='" + QuoteSqlText(pMaBN) + "' and maba ='" + QuoteSqlText(pMaBA) + "'";
            Hashtable iResult = GetOneRow(selectPttt);
            return iResult;
        }
        #endregion

        #region GET_DB_DAU_TIEN
        public Hashtable getDBDauTien(string pMaBN, string pMaBA, string pMaKB)
        {
            string selectPttt = "";

            // Built by appending fragments, so each fragment keeps a leading space to separate it
            // from the one before.
            selectPttt += " SELECT hb.mabn, hb.maba, hb.makb, hb.qtbenhly, tq.toanthan, tq.bophan ";
            selectPttt += " FROM current.hbtsbenh hb ";
            // The LEFT JOIN keeps the hbtsbenh row when kbtongquat has no row with the same mabn,
            // maba and makb; toanthan and bophan are then null.
            selectPttt += "     LEFT JOIN current.kbtongquat tq ON ";
            selectPttt += "         hb.mabn = tq.mabn AND hb.maba = tq.maba AND hb.makb = tq.makb ";
            selectPttt += " WHERE hb.mabn = '" + QuoteSqlText(pMaBN) + "' ";
            selectPttt += "     AND hb.maba = '" + QuoteSqlText(pMaBA) + "' ";
            selectPttt += "      AND hb.makb = '" + QuoteSqlText(pMaKB) + "' ";

            Hashtable iResult = GetOneRow(selectPttt);

            return iResult;
        }
        #endregion

        /// <summary>
        /// Doubles every single quote so the value stays inside a '...' literal, and null becomes
        /// an empty string. Example: a'b becomes a''b.
        /// </summary>
        private static string QuoteSqlText(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        #region Kiểm tra bệnh nhân. Kiểm tra mỗi bệnh án Bệnh nhân có Hẹn ra viện không
        /// <summary>
        /// Kiểm tra mỗi bệnh án Bệnh nhân có Hẹn ra viện không
        /// </summary>
        public bool KiemTraHenRaBien(string pMaBN, string pMaBA)
        {
            bool state = false;
            string tableHD, strSql = "";

            // CheckKetChuyen(strThang) false selects the tbl_c_ table, and true selects tbl_s_.
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                tableHD = oTableName.tbl_c_bnnoitru;
            }
            else
            {
                tableHD = oTableName.tbl_s_bnnoitru;
            }

            try
            {
                // EXISTS always yields one boolean row. Only henrv = 1 counts; a null or any other
                // value does not.
                strSql = " SELECT EXISTS(" +
                         " SELECT henrv FROM " + tableHD + @" WHERE mabn = :mabn
                                                                and maba = :maba
                                                                and henrv = 1 " +
                         " ) ";

                NpgsqlCommand cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("maba", pMaBA);

                // Convert.ToBoolean receives the boolean that EXISTS returned.
                state = Convert.ToBoolean(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return state;
        }
        #endregion
        #region Hàm kiểm tra phiếu xuất điều trị bệnh nhân có xảy ra sau ngày thuc hiện  
        public bool KiemTraNgayPhatSinhChiPhiSauCung(string pMaBN, string pMaBA, long pNgay, long pNgayCLS)
        {
            string cSQL = "";
            string tableCdCLS, tableChungTu, tablePsTon;

            //Kiểm tra ngày đăng ký đã kết chuyển chưa
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                tableCdCLS = oTableName.tbl_c_chidinhcls;
                tableChungTu = oTableName.tbl_c_chungtu;
                tablePsTon = oTableName.tbl_c_pshdxn;
            }
            else
            {
                tableCdCLS = oTableName.tbl_s_chidinhcls;
                tableChungTu = oTableName.tbl_s_chungtu;
                tablePsTon = oTableName.tbl_s_pshdxn;
            }

            DataTable dtCLS = new DataTable();
            DataTable dtTon = new DataTable();
            try
            {
                // pNgayCLS and pNgay are compared with timestamps written as 12 digits of year,
                // month, day, hour and minute, so a later moment is always a larger number.
                // Example: on the same day, a value ending 1430 is greater than one ending 0915.
                // Rows with a null xoa count as not deleted here.
                cSQL = @" SELECT mabn, maba
                            FROM " + tableCdCLS + @" ls
                            WHERE mabn = :mabn
                                AND maba = :maba
                                AND coalesce(xoa,0) = 0
                                and noitru = 1
                                and cast(to_char(ngaykcb, 'yyyyMMddHH24mi') as numeric) >= " + pNgayCLS + "";

                cmd = new NpgsqlCommand(cSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaBA;

                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dtCLS);

                // Any non-deleted inpatient order at or after pNgayCLS skips the second query and
                // returns true at the end.
                if (dtCLS.Rows.Count == 0)
                {
                    // The inner query sums quantity per item, price, loaixn and kyhieu, placing
                    // xbb under issued and nkt, ttt or tto under returned. The outer query nets
                    // these per item and price and keeps only positive balances. Example: 5 issued
                    // and 2 returned leaves 3, so the method returns true; 5 and 5 leaves 0, so
                    // the row is dropped. Unlike the first query, a.xoa = 0 leaves out rows with a
                    // null xoa.
                    cSQL = @" SELECT hd.mahh, hd.dongia, (sum(hd.slxuat) - sum(hd.sltra)) as soluong
                        FROM (select a.mahh, a.giaban as dongia,
                                CASE WHEN a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto' THEN sum(a.soluong) ELSE 0.0 END as sltra,
                                CASE WHEN a.loaixn = 'xbb' THEN sum(a.soluong) ELSE 0.0 END as slxuat
                            from " + tablePsTon + @" a
                            where mabn = :mabn AND makh = :maba 
                                 AND a.noitru = 1 
                                 AND (a.loaixn = 'xbb' OR a.loaixn = 'nkt' OR a.loaixn = 'ttt' OR a.loaixn = 'tto')
                                AND a.xoa = 0
                                AND cast(to_char(a.giolap, 'yyyyMMddHH24mi') as numeric) >= " + pNgay + @"
                           group by a.mahh, a.giaban, a.loaixn,a.kyhieu) hd
                      GROUP BY hd.mahh, hd.dongia
                      HAVING (sum(hd.slxuat) - sum(hd.sltra)) > 0 ";

                    cmd = new NpgsqlCommand(cSQL, bsConn);
                    cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                    cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaBA;

                    da = new NpgsqlDataAdapter();
                    da.SelectCommand = cmd;
                    da.Fill(dtTon);

                    if (dtTon.Rows.Count == 0)
                        return false;
                    else
                        return true;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is shown to the user and answered with false, the same value as
                // finding nothing.
                MsgBoxAdv.Error("Lỗi khi truy vấn dữ liệu !", ex);
                return false;
            }
        }
        #endregion
        #region Hàm kiểm tra toa thuốc chưa tổng hợp
        public Boolean KiemTraToaChuaTongHop(string pMaBN, string pMaBA)
        {
            Boolean bEdit = false;
            string strSQL = "";

            string tableChungTu;

            //Kiểm tra ngày đăng ký đã kết chuyển chưa
            if (oCheckLogIn.CheckKetChuyen(strThang) == false)
            {
                tableChungTu = oTableName.tbl_c_chungtu;
            }
            else
            {
                tableChungTu = oTableName.tbl_s_chungtu;
            }

            try
            {
                // True when at least one inpatient, non-deleted xbb row has a dain that is null or
                // 0. The pMaBA argument is bound to makh, and rows with a null xoa do not match.
                strSQL = @" SELECT EXISTS(
                SELECT * FROM " + tableChungTu + @" WHERE mabn = :mabn
                      and makh = :makh
                      and noitru = 1
                      and xoa = 0
                      and coalesce(dain,0) = 0
                      and loaixn = 'xbb'
                 ) ";

                NpgsqlCommand cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("makh", pMaBA);

                bEdit = Convert.ToBoolean(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return bEdit;
        }
        #endregion

        #region CapChuyenMon
        public string getCapChuyenMon(string pMaicd)
        {
            string capCM = "";
            dt = new DataTable();
            try
            {
                string sSQL = " SELECT  capchuyenmon " +
                                " FROM " + ClsTableName.tbl_dmicd + " WHERE maicd = :maicd ";

                cmd = new NpgsqlCommand(sSQL, bsConn);
                cmd.Parameters.Add("maicd", NpgsqlDbType.Varchar).Value = pMaicd;

                // Returns "" when no code matches or when capchuyenmon is null; otherwise it
                // returns the first row's value as text.
                capCM = cmd.ExecuteScalar()?.ToString() ?? "";
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return capCM;
        }
        #endregion

    }
}
