/*
 * Builds and runs read-only PostgreSQL queries over document headers and their item lines, and
 * returns each result as a DataTable from the inherited GetTable. Text arguments go through
 * EscapeSqlLiteral before they are placed inside quoted SQL literals, and integer arguments are
 * added with ToString. Most table names come from oTableName, and every method except GetDsChungTu
 * also filters on the instance field strLoaixn. Three methods share the same switch, which turns a
 * numeric display setting into a SQL CASE expression for the item name column tenhh.
 */
using System;
using System.Data;
using Npgsql;
using NpgsqlTypes;

namespace DataAccess.Adapter
{
    public partial class ToaThuocAdapter : PgFunctions
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a single-quoted SQL literal; for
        /// example a'b becomes a''b. A null input returns null, and string concatenation then turns
        /// it into nothing, so a null argument matches an empty literal ''.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns one row per document for a single day. The first half of the UNION reads rows
        /// from the tbl_c_chungtu table. The second half adds rows from tbl_c_chidinhcls that have
        /// no matching document yet, giving them an empty sohd and dain set to 0. pNgay must be an
        /// eight-digit yyyyMMdd integer, because it is compared with the numeric form of the row's
        /// date.
        /// </summary>
        public DataTable GetDsChungTu(string pMaDV, int pNoiTru, int pDaIn, int pNgay, string pThang, string pNam)
        {
            string Lenh = "";
            // These escaped copies are used for every thang, nam and madv literal in both halves
            // of the UNION and in the NOT IN subquery.
            string maDV = EscapeSqlLiteral(pMaDV);
            string thang = EscapeSqlLiteral(pThang);
            string nam = EscapeSqlLiteral(pNam);
            if (pDaIn < 0)
            {
                // The ngayrv CASE replaces a null discharge value with CURRENT_TIMESTAMP. The
                // dvttuoi CASE maps 1 to an empty string and 2 and 3 to text labels; any other
                // value becomes NULL because the CASE has no ELSE. Because UNION, not UNION ALL,
                // joins the two halves, identical rows from both halves appear only once.
                Lenh = " select ct.mabn, ct.makh as maba, nt.makb, bn.holot, bn.ten, bn.ngaysinh, bn.diachi, nt.ngayvv, CASE WHEN nt.ngayrv is null THEN CURRENT_TIMESTAMP ELSE nt.ngayrv END as ngayrv,   dk.loaiqh, dk.hotenqh, dk.dienthoaiqh, dk.diachiqh, nt.ravien, nt.tuyen,  dk.tuoi, nt.maphong, nt.sogiuong, CASE WHEN dk.dvttuoi = 1 THEN '' WHEN dk.dvttuoi = 2 THEN 'Tháng' WHEN dk.dvttuoi = 3 THEN 'Ngày' END as dvttuoi ,   CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END as gioitinh,  nt.madt, nt.mathe, nt.ngaybd, nt.ngaykt ,  nt.mabvdk, nt.maicd, nt.kqcdoan, nt.manoicap, nt.macc, nt.themoi, coalesce(nt.ptthu, 0) as ptthu,  ct.sohd, coalesce(ct.intoadieutri,0) as  intoadieutri, ct.dain, dt.bhyt " +
                        " from " + this.oTableName.tbl_c_chungtu + " ct " +
                        " left join current.dmnhanvien nv on ct.manv = nv.manv " +
                        " left join current.dmbenhnhan bn on ct.mabn = bn.mabn " +
                        " left join " + this.oTableName.tbl_c_bnnoitru + " nt on ct.mabn = nt.mabn and ct.makh = nt.maba " +
                        " LEFT JOIN " + this.oTableName.tbl_c_psdangky + " dk on nt.mabn = dk.mabn and nt.makb = dk.makb " +
                        " left join current.dmdoituong dt on dk.madt = dt.madt " +
                        " where ct.xoa = 0 " +
                        "   and lower(ct.loaixn) = 'xbb'" +
                        "   and ct.noitru = " + pNoiTru.ToString() +
                        "   and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) = " + pNgay.ToString() +
                        "   and ct.thangkt = '" + thang + "' " +
                        "   and ct.namkt = '" + nam + "' " +
                        "   and ct.madv = '" + maDV + "'" +
                        " union " +
                        " select distinct ls.mabn, ls.maba,ls.makb, bn.holot, bn.ten, bn.ngaysinh, bn.diachi, nt.ngayvv, " +
                        "   CASE WHEN nt.ngayrv is null THEN CURRENT_TIMESTAMP ELSE nt.ngayrv END as ngayrv,     dk.loaiqh, dk.hotenqh, dk.dienthoaiqh, dk.diachiqh, nt.ravien, nt.tuyen,  dk.tuoi,nt.maphong, nt.sogiuong,    CASE WHEN dk.dvttuoi = 1 THEN '' WHEN dk.dvttuoi = 2 THEN 'Tháng' WHEN dk.dvttuoi = 3 THEN 'Ngày' END as dvttuoi ,    CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END as gioitinh,  nt.madt, nt.mathe, nt.ngaybd, nt.ngaykt ,    nt.mabvdk, nt.maicd, nt.kqcdoan, nt.manoicap, nt.macc, nt.themoi, coalesce(nt.ptthu, 0) as ptthu,    '' as sohd, coalesce(ls.intoadieutri,0) as  intoadieutri, 0 as dain, dt.bhyt " +
                        "  from " + this.oTableName.tbl_c_chidinhcls + " ls " +
                        "  left join " + this.oTableName.tbl_c_bnnoitru + " nt on nt.mabn = ls.mabn  " +
                        "   and nt.maba = ls.maba  " +
                        "  left join current.dmbenhnhan bn on nt.mabn = bn.mabn " +
                        "  LEFT JOIN " + this.oTableName.tbl_c_psdangky + " dk on nt.mabn = dk.mabn and nt.makb = dk.makb " +
                        "  left join current.dmdoituong dt on dk.madt = dt.madt " +
                        "  where ls.mabn||ls.maba||coalesce(ls.intoadieutri,0) not in (select mabn||makh||coalesce(intoadieutri,0) from " + this.oTableName.tbl_c_chungtu + " where xoa = 0" +
                                    "                                   and lower(loaixn) = 'xbb'" +
                                    "                                   and noitru = " + pNoiTru.ToString() +
                                    "                                   and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) = " + pNgay.ToString() +
                                    "                                   and thangkt = '" + thang + "' " +
                                    "                                   and namkt = '" + nam + "' " +
                                    "                                   and madv = '" + maDV + "' )" +
                        "       and ls.thangkt = '" + thang + "' " +
                        "       and ls.namkt = '" + nam + "' " +
                        "       AND (ls.madv = '" + maDV + "' OR (ls.madv IN ( select madv from current.dmdonvi where khoaduoc = 3) and nt.madv = '" + maDV + "')) " +
                        "        and ls.noitru=1 and ls.xoa =0 " +
                        "        and cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) = " + pNgay.ToString();
            }
            else
            {
                // In the second half, a ls row is left out when the text
                // mabn||maba||coalesce(intoadieutri,0) equals the same concatenation built from a
                // live 'xbb' document row in tbl_c_chungtu for the same day, month, year, unit and
                // pNoiTru. A ls row qualifies for the unit either by its own madv, or by a madv
                // listed in dmdonvi with khoaduoc = 3 when the joined nt row has madv equal to
                // maDV.
                Lenh = " select ct.mabn, ct.makh as maba, nt.makb, bn.holot, bn.ten, bn.ngaysinh, bn.diachi, nt.ngayvv, CASE WHEN nt.ngayrv is null THEN CURRENT_TIMESTAMP ELSE nt.ngayrv END as ngayrv,   dk.loaiqh, dk.hotenqh, dk.dienthoaiqh, dk.diachiqh, nt.ravien, nt.tuyen,  dk.tuoi, nt.maphong, nt.sogiuong, CASE WHEN dk.dvttuoi = 1 THEN '' WHEN dk.dvttuoi = 2 THEN 'Tháng' WHEN dk.dvttuoi = 3 THEN 'Ngày' END as dvttuoi ,   CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END as gioitinh,  nt.madt, nt.mathe, nt.ngaybd, nt.ngaykt ,  nt.mabvdk, nt.maicd, nt.kqcdoan, nt.manoicap, nt.macc, nt.themoi, coalesce(nt.ptthu, 0) as ptthu,  ct.sohd, coalesce(ct.intoadieutri,0) as  intoadieutri, ct.dain, dt.bhyt " +
                        " from " + this.oTableName.tbl_c_chungtu + " ct " +
                        " left join current.dmnhanvien nv on ct.manv = nv.manv " +
                        " left join current.dmbenhnhan bn on ct.mabn = bn.mabn " +
                        " left join " + this.oTableName.tbl_c_bnnoitru + " nt on ct.mabn = nt.mabn and ct.makh = nt.maba " +
                        " LEFT JOIN " + this.oTableName.tbl_c_psdangky + " dk on nt.mabn = dk.mabn and nt.makb = dk.makb " +
                        " left join current.dmdoituong dt on dk.madt = dt.madt " +
                        " where ct.xoa = 0 " +
                        "   and lower(ct.loaixn) = 'xbb'" +
                        "   and ct.noitru = " + pNoiTru.ToString() +
                        "   and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) = " + pNgay.ToString() +
                        "   and ct.thangkt = '" + thang + "' " +
                        "   and ct.namkt = '" + nam + "' " +
                        "   and ct.madv = '" + maDV + "'" +
                        " union " +
                        " select distinct ls.mabn, ls.maba,ls.makb, bn.holot, bn.ten, bn.ngaysinh, bn.diachi, nt.ngayvv, " +
                        "   CASE WHEN nt.ngayrv is null THEN CURRENT_TIMESTAMP ELSE nt.ngayrv END as ngayrv,     dk.loaiqh, dk.hotenqh, dk.dienthoaiqh, dk.diachiqh, nt.ravien, nt.tuyen,  dk.tuoi,nt.maphong, nt.sogiuong,    CASE WHEN dk.dvttuoi = 1 THEN '' WHEN dk.dvttuoi = 2 THEN 'Tháng' WHEN dk.dvttuoi = 3 THEN 'Ngày' END as dvttuoi ,    CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END as gioitinh,  nt.madt, nt.mathe, nt.ngaybd, nt.ngaykt ,    nt.mabvdk, nt.maicd, nt.kqcdoan, nt.manoicap, nt.macc, nt.themoi, coalesce(nt.ptthu, 0) as ptthu,    '' as sohd, coalesce(ls.intoadieutri,0) as  intoadieutri, 0 as dain, dt.bhyt " +
                        "  from " + this.oTableName.tbl_c_chidinhcls + " ls " +
                        "  left join " + this.oTableName.tbl_c_bnnoitru + " nt on nt.mabn = ls.mabn  " +
                        "   and nt.maba = ls.maba  " +
                        "  left join current.dmbenhnhan bn on nt.mabn = bn.mabn " +
                        "  LEFT JOIN " + this.oTableName.tbl_c_psdangky + " dk on nt.mabn = dk.mabn and nt.makb = dk.makb " +
                        "  left join current.dmdoituong dt on dk.madt = dt.madt " +
                        "  where ls.mabn||ls.maba||coalesce(ls.intoadieutri,0) not in (select mabn||makh||coalesce(intoadieutri,0) from " + this.oTableName.tbl_c_chungtu + " where xoa = 0" +
                                    "                                   and lower(loaixn) = 'xbb'" +
                                    "                                   and noitru = " + pNoiTru.ToString() +
                                    "                                   and cast(to_char(ngayhd, 'yyyyMMdd') as numeric) = " + pNgay.ToString() +
                                    "                                   and thangkt = '" + thang + "' " +
                                    "                                   and namkt = '" + nam + "' " +
                                    "                                   and madv = '" + maDV + "' )" +
                        "       and ls.thangkt = '" + thang + "' " +
                        "       and ls.namkt = '" + nam + "' " +
                        "       AND (ls.madv = '" + maDV + "' OR (ls.madv IN ( select madv from current.dmdonvi where khoaduoc = 3) and nt.madv = '" + maDV + "')) " +
                        "        and ls.noitru=1 and ls.xoa =0 " +
                        "        and cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) = " + pNgay.ToString();
            }
            // The first argument passed to GetTable is an empty string. The result is whatever the
            // inherited GetTable returns for this SQL text.
            DataTable dt = base.GetTable("", Lenh);
            return dt;
        }

        /// <summary>
        /// Returns the item lines for one makh. When pSoHD is given, it returns only the lines of
        /// that document; when pSoHD is empty, it returns every live line of the makh for this
        /// strLoaixn. duongdung comes from dmduongdung and becomes '' when there is no match. sllan
        /// is the constant 1.
        /// </summary>
        public DataTable GetChungTuDetail(string pSoHD, string pMaBA)
        {
            string temp = "";
            // A null pSoHD is not equal to "", so it takes this branch. EscapeSqlLiteral then
            // returns null, and the filter becomes a.sohd = ''.
            if (pSoHD != "")
            {
                // trangthai and change are constant '0' varchar columns, so callers receive a
                // DataTable that already has these columns. a.cachuong appears twice in the select
                // list.
                temp = "select a.kyhieu, a.sohd, a.mahh, a.giavat, a.giaban, a.handung, a.visa, a.solo, " +
                            "a.cachuong,  a.soluong, a.sang, a.trua, a.chieu, a.toi, a.thanhtien, " +
                            "1 as sllan, " +
                            "b.tenhh, b.dvt, a.cachuong, a.iddienbien, COALESCE(dd.duongdung,'') as duongdung, " +
                            "cast(0 as varchar) as trangthai,cast(0 as varchar) as change " +
                    "from " + this.oTableName.tbl_c_pshdxn + " a " +
                    "left outer join current.dmthuoc b on a.mahh = b.mahh " +
                    "LEFT JOIN current.dmduongdung dd ON b.madd = dd.madd " +
                    "where a.sohd ='" + EscapeSqlLiteral(pSoHD) + "' " +
                    "and a.makh ='" + EscapeSqlLiteral(pMaBA) + "' " +
                    "and current.isnull(a.xoa,0) = 0 " +
                    "and a.loaixn = '" + this.strLoaixn + "'";
            }
            else
            {
                // This branch has the same columns in a different order. A caller that reads
                // columns by position instead of by name gets different results depending on
                // whether pSoHD was empty.
                temp = "select a.kyhieu, a.sohd, a.mahh,b.tenhh, b.dvt, a.giavat, a.giaban, a.handung, " +
                            "a.visa, a.solo, a.soluong, a.sang, a.trua, a.chieu, a.toi, 1 as sllan, " +
                            "a.thanhtien, a.cachuong, a.iddienbien,COALESCE(dd.duongdung,'') as duongdung, " +
                            "cast(0 as varchar) as trangthai,cast(0 as varchar) as change " +
                    "from " + this.oTableName.tbl_c_pshdxn + " a " +
                    "left outer join current.dmthuoc b on a.mahh = b.mahh " +
                    "LEFT JOIN current.dmduongdung dd ON b.madd = dd.madd " +
                    "where current.isnull(a.xoa,0) = 0 " +
                    "and a.makh ='" + EscapeSqlLiteral(pMaBA) + "' " +
                    "and a.loaixn = '" + this.strLoaixn + "'";
            }
            DataTable dt = base.GetTable("", temp);
            return dt;
        }

        /// <summary>
        /// Works like the two-argument overload but also filters on a.noitru = pNoiTru and does not
        /// join dmduongdung.
        /// </summary>
        public DataTable GetChungTuDetail(string pSoHD, string pMaBA, int pNoiTru)
        {
            string temp = "";
            if (pSoHD != "")
            {
                // Only this branch returns bhyt and thuock, with null read as 0. The empty-pSoHD
                // branch below leaves these columns out, so callers must check that they exist.
                temp = "select a.kyhieu, a.sohd, a.mahh, a.giavat, a.giaban, a.handung, a.visa, a.solo, " +
                            "a.cachuong,  a.soluong, a.sang, a.trua, a.chieu, a.toi, a.thanhtien, " +
                            "b.tenhh, b.dvt, a.cachuong, a.iddienbien, " +
                            "cast(0 as varchar) as trangthai,cast(0 as varchar) as change, coalesce(a.bhyt, 0) as bhyt, coalesce(a.thuock, 0) as thuock " +
                    "from " + this.oTableName.tbl_c_pshdxn + " a " +
                    "left outer join current.dmthuoc b on a.mahh = b.mahh " +
                    "where a.sohd ='" + EscapeSqlLiteral(pSoHD) + "' " +
                    "and a.makh ='" + EscapeSqlLiteral(pMaBA) + "' " +
                    "and a.xoa = 0 " +
                    "and a.noitru = " + pNoiTru.ToString() +
                    " and a.loaixn = '" + this.strLoaixn + "'";
            }
            else
            {
                temp = "select a.kyhieu, a.sohd, a.mahh,b.tenhh, b.dvt, a.giavat, a.giaban, a.handung, " +
                            "a.visa, a.solo, a.soluong, a.sang, a.trua, a.chieu, a.toi, " +
                            "a.thanhtien, a.cachuong, a.iddienbien, " +
                            "cast(0 as varchar) as trangthai,cast(0 as varchar) as change " +
                    "from " + this.oTableName.tbl_c_pshdxn + " a " +
                    "left outer join current.dmthuoc b on a.mahh = b.mahh " +
                    "where a.xoa = 0 " +
                    "and a.noitru = " + pNoiTru.ToString() +
                    " and a.makh ='" + EscapeSqlLiteral(pMaBA) + "' " +
                    "and a.loaixn = '" + this.strLoaixn + "'";
            }
            DataTable dt = base.GetTable("", temp);
            return dt;
        }

        /// <summary>
        /// Returns the lines of one document for one patient from current.pshdxn, with the name
        /// formatted by pToaTT05. Lines that share stt, mahh, price, cachuong, lieu_dung and the
        /// dmthuoc attributes are merged into one row, with soluong and thanhtien summed. Rows are
        /// sorted by stt.
        /// </summary>
        public DataTable getChungtuTheoTT05(string pSoHD, string pMaBN, string pMaBA, int pToaThuocHC, int pToaTT05)
        {
            string temp = "";
            string TenHC = "";
            try
            {
                // Maps the display setting to the tenhh expression. In every case, an item with
                // dachat = 1 keeps its plain tenhh. Cases 0 and 1 also give plain tenhh in the
                // ELSE branch. Any value outside 0–9 gets the same expression as case 2.
                switch (pToaTT05)
                {
                    case 0:
                    case 1:
                        TenHC = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhh END ";
                        break;

                    #region TH 2: tên hoạt chất (tên thuốc)
                    case 2:
                        // With tenhc X and tenhh Y, this gives "X (Y) ", including the trailing
                        // space. Under PostgreSQL rules, || with a NULL operand makes the whole
                        // name NULL.
                        TenHC = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhc || ' (' || b.tenhh || ') ' END  ";
                        break;
                    #endregion TH 2: tên hoạt chất (tên thuốc)

                    case 3:
                        // With tenhh Y and hamluong H, this gives "Y H".
                        TenHC = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhh || ' ' || b.hamluong END  ";
                        break;

                    #region TH 4: tên hoạt chất hàm lượng (tên thuốc)
                    case 4:
                        // With tenhc X, hamluong H and tenhh Y, this gives "X H (Y) ".
                        TenHC = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhc || ' ' || b.hamluong || ' (' || b.tenhh || ') ' END  ";
                        break;
                    #endregion

                    #region TH 5: tên hoạt chất (tên thuốc hàm lượng)
                    case 5:
                        // With tenhc X, tenhh Y and hamluong H, this gives "X (Y H) ".
                        TenHC = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhc || ' (' || b.tenhh || ' ' || b.hamluong || ') ' END  ";
                        break;
                    #endregion

                    case 6:
                        // With tenhh Y and tenhc X, this gives "Y (X) ", with the brand name
                        // first.
                        TenHC = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhh || ' (' || b.tenhc || ') ' END  ";
                        break;

                    case 7:
                        // With tenhh Y, hamluong H and tenhc X, this gives "Y H (X) ".
                        TenHC = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhh || ' ' || b.hamluong || ' (' || b.tenhc || ') ' END  ";
                        break;

                    case 8:
                        // With tenhh Y, tenhc X and hamluong H, this gives "Y (X H) ".
                        TenHC = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhh || ' (' || b.tenhc || ' ' || b.hamluong || ') ' END  ";
                        break;

                    case 9:
                        // With tenhc X, tenhh Y and hamluong H, this gives "X (Y) H". The strength
                        // comes after the closing parenthesis.
                        TenHC = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhc || ' (' || b.tenhh || ') ' || b.hamluong END  ";
                        break;

                    default:
                        TenHC = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhc || ' (' || b.tenhh || ') ' END  ";
                        break;
                }
                temp = "";
                temp = temp + " select a.stt, a.mahh, ";
                temp = temp + TenHC + " as tenhh, ";
                temp = temp + " b.tenhc, b.hamluong, a.giaban, COALESCE(b.maloai,'') as maloai, ";
                temp = temp + " b.dvt, a.cachuong, sum(a.soluong) as soluong , sum(a.thanhtien) as thanhtien, ";
                // slchu and sltext both hold the summed quantity as text. For example, two merged
                // lines of 3 and 2 give soluong 5 and the strings '5'. mypham comes from theodon
                // and becomes '0' when it is null.
                temp = temp + " sum(a.soluong)::text as slchu, sum(a.soluong)::text as sltext, COALESCE(b.theodon,'0') as mypham, a.lieu_dung, COALESCE(b.tienich,0) as tienich ";
                temp = temp + " from current.pshdxn a ";
                temp = temp + " left outer join current.dmthuoc b on a.mahh = b.mahh ";
                temp = temp + " where a.sohd = '" + EscapeSqlLiteral(pSoHD) + "'";
                temp = temp + " and a.mabn = '" + EscapeSqlLiteral(pMaBN) + "'";
                temp = temp + " and a.makh = '" + EscapeSqlLiteral(pMaBA) + "'";
                temp = temp + " and a.xoa = 0";
                temp = temp + " and a.loaixn = '" + this.strLoaixn + "'";
                // The GROUP BY list must include every column that is not aggregated, including
                // b.dachat, which is used inside the CASE. Adding a plain column to the select
                // list without adding it here makes PostgreSQL reject the query.
                temp = temp + " group by a.stt, a.mahh, b.tenhh, b.tenhc, b.hamluong, b.dvt, a.cachuong, b.theodon, a.giaban, b.maloai, b.dachat, a.lieu_dung, b.tienich ";
                temp = temp + " order by stt ASC";
                DataTable dt = base.GetTable("", temp);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the lines one by one, without grouping, for a patient and makh, using the same
        /// name formatting as getChungtuTheoTT05. When pSoHD is empty, it returns the lines of
        /// every document for that mabn and makh, sorted by stt.
        /// </summary>
        public DataTable GetChungTuDetailCoHoatChat(string pSoHD, string pMaBN, string pMaBA, int pToaThuocHC, int pToaTT05)
        {
            string temp = "";
            string TenHC = "";
            switch (pToaTT05)
            {
                case 0:
                case 1:
                    TenHC = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhh END ";
                    break;

                #region TH 2: tên hoạt chất (tên thuốc)
                case 2:
                    TenHC = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhc || ' (' || b.tenhh || ') ' END  ";
                    break;
                #endregion TH 2: tên hoạt chất (tên thuốc)

                case 3:
                    TenHC = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhh || ' ' || b.hamluong END  ";
                    break;

                #region TH 4: tên hoạt chất hàm lượng (tên thuốc)
                case 4:
                    TenHC = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhc || ' ' || b.hamluong || ' (' || b.tenhh || ') ' END  ";
                    break;
                #endregion

                #region TH 5: tên hoạt chất (tên thuốc hàm lượng)
                case 5:
                    TenHC = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhc || ' (' || b.tenhh || ' ' || b.hamluong || ') ' END  ";
                    break;
                #endregion

                case 6:
                    TenHC = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhh || ' (' || b.tenhc || ') ' END  ";
                    break;

                case 7:
                    TenHC = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhh || ' ' || b.hamluong || ' (' || b.tenhc || ') ' END  ";
                    break;

                case 8:
                    TenHC = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhh || ' (' || b.tenhc || ' ' || b.hamluong || ') ' END  ";
                    break;

                case 9:
                    TenHC = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhc || ' (' || b.tenhh || ') ' || b.hamluong END  ";
                    break;

                default:
                    TenHC = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhc || ' (' || b.tenhh || ') ' END  ";
                    break;
            }
            if (pSoHD != "")
            {
                temp += " select a.kyhieu,a.sohd, a.mahh, a.giavat, a.giaban, a.handung, a.visa, a.solo, a.cachuong, a.lieu_dung,  ";
                // theodon here is a copy of a.soluong and is separate from the mypham column,
                // which comes from b.theodon.
                temp += "     a.soluong, a.soluong as theodon , a.sang, a.trua, a.chieu, a.toi, a.thanhtien, ";

                temp = temp + TenHC + " as tenhh, b.tenhc, b.hamluong, ";
                // cachuong and lieu_dung are selected a second time here, so the result has two
                // columns with each of these names.
                temp += "     b.dvt, a.cachuong, a.lieu_dung, a.iddienbien, ";
                temp += "     cast(0 as varchar) as trangthai, cast(0 as varchar) as change, COALESCE(b.maloai,'') as maloai, a.soluong::text as slchu, a.soluong::text as sltext, COALESCE(b.theodon,'0') as mypham, COALESCE(b.tienich,0) as tienich ";
                temp = temp + "    from " + this.oTableName.tbl_c_pshdxn + " a ";
                temp += "    left outer join current.dmthuoc b on a.mahh = b.mahh ";
                temp = temp + "    where a.sohd ='" + EscapeSqlLiteral(pSoHD) + "'";
                temp = temp + "      and a.mabn ='" + EscapeSqlLiteral(pMaBN) + "'";
                temp = temp + "      and a.makh ='" + EscapeSqlLiteral(pMaBA) + "'";
                temp += "      and a.xoa = 0 ";
                temp = temp + "      and a.loaixn = '" + this.strLoaixn + "'";
                temp += "    order by stt ASC ";
            }
            else
            {
                temp += " select a.kyhieu,a.sohd, a.mahh, a.giavat, a.giaban, a.handung, a.visa, a.solo, a.cachuong, a.lieu_dung,  ";
                temp += "     a.soluong, a.soluong as theodon , a.sang, a.trua, a.chieu, a.toi, a.thanhtien, ";
                temp = temp + TenHC + " as tenhh, b.tenhc, b.hamluong, ";
                temp += "     b.dvt, a.cachuong, a.lieu_dung, a.iddienbien, ";
                temp += "     cast(0 as varchar) as trangthai, cast(0 as varchar) as change, COALESCE(b.maloai,'') as maloai, a.soluong::text as slchu, a.soluong::text as sltext, COALESCE(b.theodon,'0') as mypham, COALESCE(b.tienich,0) as tienich ";
                temp = temp + "    from " + this.oTableName.tbl_c_pshdxn + " a ";
                temp += "    left outer join current.dmthuoc b on a.mahh = b.mahh ";
                temp = temp + "    where a.mabn ='" + EscapeSqlLiteral(pMaBN) + "'";
                temp = temp + "      and a.makh ='" + EscapeSqlLiteral(pMaBA) + "'";
                temp += "      and a.xoa = 0 ";
                temp = temp + "      and a.loaixn = '" + this.strLoaixn + "'";
                temp += "    order by stt ASC ";
            }
            DataTable dt = base.GetTable("", temp);
            return dt;
        }

        /// <summary>
        /// The main detail query for a prescription. Two settings read through LibraryApp.ClsThamSo
        /// pick the tenhh format and the AND suffix. pToaCon and pMaCon narrow the rows to one
        /// sub-prescription. When pSoHD is empty, it returns the lines of every document for that
        /// mabn and makh, sorted by sohd and then stt.
        /// </summary>
        public DataTable GetChungTuDetail(string pSoHD, string pMaBN, string pMaBA, int pNoiTru, int pToaCon, string pMaCon)
        {
            string temp = "";
            string tt = "";
            string AND = "";
            // Prefixing "0" lets an empty or null setting parse as 0; for example, "5" becomes
            // "05", which is 5. A non-numeric setting makes Convert.ToInt16 throw FormatException,
            // and a value above 32767 makes it throw OverflowException.
            int macDinh = System.Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("maubhyt.tenhh"));
            int dadat = System.Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("noitru.toathuoc_dathu"));
            switch (dadat)
            {
                case 0:
                case 1:
                case 2:
                    AND = " ";
                    break;
                default:
                    AND = "";
                    break;
            }
            string dkTen = "";
            // Same mapping as in getChungtuTheoTT05, but driven by the maubhyt.tenhh setting
            // instead of a parameter.
            switch (macDinh)
            {
                case 0:
                case 1:
                    dkTen = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhh END ";
                    break;

                #region TH 2: tên hoạt chất (tên thuốc)
                case 2:
                    dkTen = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhc || ' (' || b.tenhh || ') ' END  ";
                    break;
                #endregion TH 2: tên hoạt chất (tên thuốc)

                case 3:
                    dkTen = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhh || ' ' || b.hamluong END  ";
                    break;

                #region TH 4: tên hoạt chất hàm lượng (tên thuốc)
                case 4:
                    dkTen = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhc || ' ' || b.hamluong || ' (' || b.tenhh || ') ' END  ";
                    break;
                #endregion

                #region TH 5: tên hoạt chất (tên thuốc hàm lượng)
                case 5:
                    dkTen = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhc || ' (' || b.tenhh || ' ' || b.hamluong || ') ' END  ";
                    break;
                #endregion

                case 6:
                    dkTen = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhh || ' (' || b.tenhc || ') ' END  ";
                    break;

                case 7:
                    dkTen = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhh || ' ' || b.hamluong || ' (' || b.tenhc || ') ' END  ";
                    break;

                case 8:
                    dkTen = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhh || ' (' || b.tenhc || ' ' || b.hamluong || ') ' END  ";
                    break;

                case 9:
                    dkTen = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhc || ' (' || b.tenhh || ') ' || b.hamluong END  ";
                    break;

                default:
                    dkTen = " CASE WHEN COALESCE(b.dachat,0) = 1 THEN b.tenhh ELSE b.tenhc || ' (' || b.tenhh || ') ' END  ";
                    break;
            }
            // When pToaCon is 1, the rows are further limited to the macon given in pMaCon. For
            // any other value, only the toacon filter below applies.
            if (pToaCon == 1)
            {
                tt = " AND macon = '" + EscapeSqlLiteral(pMaCon) + "'";
            }
            if (pSoHD != "")
            {
                // Only this branch joins dmkhocp on khole to return dongy, with null read as 0.
                // The branch for an empty pSoHD has no dongy column. sllan counts how many of
                // sang, trua, chieu and toi are above zero; for example, sang 1, trua 0, chieu 0.5
                // and toi NULL give 2.
                temp = "select a.stt, a.kyhieu,a.sohd,a.ngayhd, a.mahh, a.giavat, a.giaban, a.giabhyt, a.giakc, " +
                            "     a.handung, a.visa, a.solo, a.cachuong,  a.soluong, a.soluong as theodon , a.sang, a.trua, " +
                            "     a.chieu, a.toi, a.thanhtien, a.tienvat, a.thanhtienbhyt, " + dkTen + " as tenhh, b.dvt, a.cachuong, a.iddienbien, " +
                            "       cast(0 as varchar) as trangthai, cast(0 as varchar) as change, coalesce(a.bhyt,0) as bhyt, " +
                            "     coalesce(a.thuock,0) as thuock, coalesce(c.dongy,0) as dongy, COALESCE(maloai,'') as maloai, a.khole , " +
                            "     a.soluong::text as slchu, a.soluong::text as sltext, COALESCE(b.theodon,'0') as mypham, b.ghichu, a.sdnguonkhac, a.lieu_dung, " +
                            "   CASE WHEN COALESCE(a.sang,0) > 0 THEN 1 ELSE 0 END + CASE WHEN COALESCE(a.trua,0) > 0 THEN 1 ELSE 0 END + CASE WHEN COALESCE(a.chieu,0) > 0 THEN 1 ELSE 0 END + CASE WHEN COALESCE(a.toi,0) > 0 THEN 1 ELSE 0 END AS sllan, " +
                            "   COALESCE(dd.duongdung,'') as duongdung, a.madt, COALESCE(a.soctvp,'') as soctvp " +
                    "    from " + this.oTableName.tbl_c_pshdxn + " a " +
                    "    left outer join current.dmthuoc b on a.mahh = b.mahh " +
                    "    left outer join current.dmkhocp c on a.khole = c.khocp " +
                    "    LEFT JOIN current.dmduongdung dd ON b.madd = dd.madd " +
                    "    where a.sohd ='" + EscapeSqlLiteral(pSoHD) + "' " +
                    "     and a.mabn ='" + EscapeSqlLiteral(pMaBN) + "' " +
                    "     and a.makh ='" + EscapeSqlLiteral(pMaBA) + "' " +
                    "     and a.xoa = 0 " +
                    "       and coalesce(a.toacon,0) = " + pToaCon.ToString() + tt + " " +
                    "     and a.loaixn = '" + this.strLoaixn + "'" + AND + "   ORDER BY a.sohd, a.stt ";
            }
            else
            {
                temp = "select a.stt, a.kyhieu, a.sohd,a.ngayhd, a.mahh," + dkTen + " as tenhh, b.dvt, a.giavat, a.giaban, a.giabhyt, a.giakc,   " +
                        " a.handung, a.visa, a.solo, a.soluong , a.soluong as theodon , a.sang, a.trua, a.chieu, a.toi, a.thanhtien,    " +
                        " a.tienvat, a.thanhtienbhyt, a.cachuong, a.iddienbien, " +
                        "             cast(0 as varchar) as trangthai,cast(0 as varchar) as change, coalesce(a.bhyt,0) as bhyt," +
                        "   coalesce(a.thuock,0) as thuock, COALESCE(maloai,'') as maloai , a.khole, a.soluong::text as slchu," +
                        "   a.soluong::text as sltext, COALESCE(b.theodon,'0') as mypham, b.ghichu, a.sdnguonkhac, a.lieu_dung, " +
                        "   CASE WHEN COALESCE(a.sang,0) > 0 THEN 1 ELSE 0 END + CASE WHEN COALESCE(a.trua,0) > 0 THEN 1 ELSE 0 END + CASE WHEN COALESCE(a.chieu,0) > 0 THEN 1 ELSE 0 END + CASE WHEN COALESCE(a.toi,0) > 0 THEN 1 ELSE 0 END AS sllan, " +
                            "   COALESCE(dd.duongdung,'') as duongdung, a.madt, COALESCE(a.soctvp,'') as soctvp " +
                    "from " + this.oTableName.tbl_c_pshdxn + " a " +
                    "left outer join current.dmthuoc b on a.mahh = b.mahh " +
                    "LEFT JOIN current.dmduongdung dd ON b.madd = dd.madd " +
                    "    where a.mabn ='" + EscapeSqlLiteral(pMaBN) + "' " +
                    "     and a.makh ='" + EscapeSqlLiteral(pMaBA) + "' " +
                    "     and a.xoa = 0 " +
                    "       and coalesce(a.toacon,0) = " + pToaCon.ToString() + tt + " " +
                    "     and a.loaixn = '" + this.strLoaixn + "'" + AND + "   ORDER BY a.sohd, a.stt ";
            }
            DataTable dt = base.GetTable("", temp);
            return dt;
        }

        /// <summary>
        /// Same filters as the six-argument GetChungTuDetail, including toacon and macon, but with
        /// a fixed tenhh, the constant 1 for sllan, and no settings lookup.
        /// </summary>
        public DataTable GetChungTuToaVatTuDetail(string pSoHD, string pMaBN, string pMaBA, int pNoiTru, int pToaCon, string pMaCon)
        {
            string temp = "";
            string tt = "";
            if (pToaCon == 1)
            {
                tt = " AND macon = '" + EscapeSqlLiteral(pMaCon) + "'";
            }
            if (pSoHD != "")
            {
                temp = "select a.stt, a.kyhieu,a.sohd, a.mahh, a.giavat, a.giaban, a.giabhyt, a.giakc, a.handung, a.visa, a.solo, a.cachuong, a.lieu_dung, "+
                            " a.soluong, a.soluong as theodon , a.sang, a.trua, a.chieu, a.toi, a.thanhtien, a.tienvat, a.thanhtienbhyt, b.tenhh, b.dvt, a.cachuong, a.iddienbien, "+
                            "       cast(0 as varchar) as trangthai, cast(0 as varchar) as change, COALESCE(dd.duongdung,'') as duongdung, 1 as sllan, a.madt, b.ghichu "+
                    "    from " + this.oTableName.tbl_c_pshdxn + " a " +
                    "    left outer join current.dmthuoc b on a.mahh = b.mahh " +
                    "    LEFT JOIN current.dmduongdung dd ON b.madd = dd.madd " +
                    "    where a.sohd ='" + EscapeSqlLiteral(pSoHD) + "' " +
                    "     and a.mabn ='" + EscapeSqlLiteral(pMaBN) + "' " +
                    "     and a.makh ='" + EscapeSqlLiteral(pMaBA) + "' " +
                    "     and a.xoa = 0 " +
                    "       and coalesce(a.toacon,0) = " + pToaCon.ToString() + tt + " " +
                    "     and a.loaixn = '" + this.strLoaixn + "'";
            }
            else
            {
                temp = "select a.stt, a.kyhieu, a.sohd, a.mahh,b.tenhh, b.dvt, a.giavat, a.giaban, a.giabhyt, a.giakc, a.handung, a.visa, a.solo, a.soluong , a.soluong as theodon , a.sang, a.trua, a.chieu, a.toi, a.thanhtien, a.tienvat, a.thanhtienbhyt, a.cachuong, a.lieu_dung, a.iddienbien, " +
                            "             cast(0 as varchar) as trangthai,cast(0 as varchar) as change, COALESCE(dd.duongdung,'') as duongdung, 1 as sllan, a.madt, b.ghichu " +
                    "from " + this.oTableName.tbl_c_pshdxn + " a " +
                    "left outer join current.dmthuoc b on a.mahh = b.mahh " +
                    "    LEFT JOIN current.dmduongdung dd ON b.madd = dd.madd " +
                    "    where a.mabn ='" + EscapeSqlLiteral(pMaBN) + "' " +
                    "     and a.makh ='" + EscapeSqlLiteral(pMaBA) + "' " +
                    "     and a.xoa = 0 " +
                    "       and coalesce(a.toacon,0) = " + pToaCon.ToString() + tt + " " +
                    "     and a.loaixn = '" + this.strLoaixn + "'";
            }
            DataTable dt = base.GetTable("", temp);
            return dt;
        }
        /// <summary>
        /// The narrowest detail overload. It returns the base line columns plus tienvat, filtered
        /// by sohd when given and always by mabn, makh, strLoaixn and noitru.
        /// </summary>
        public DataTable GetChungTuDetail(string pSoHD, string pMaBN, string pMaBA, int pNoiTru)
        {
            string temp = "";
            if (pSoHD != "")
            {
                temp = "select a.stt, a.kyhieu, a.sohd, a.mahh, a.giavat, a.giaban, a.handung, a.visa, a.solo, a.cachuong,  a.soluong, " +
                            "       a.sang, a.trua, a.chieu, a.toi, a.thanhtien, a.tienvat, b.tenhh, b.dvt, a.cachuong, a.iddienbien, " +
                            "             cast(0 as varchar) as trangthai,cast(0 as varchar) as change " +
                    "    from " + this.oTableName.tbl_c_pshdxn + " a " +
                    "    left outer join current.dmthuoc b on a.mahh = b.mahh " +
                    "    where a.sohd ='" + EscapeSqlLiteral(pSoHD) + "' " +
                    "     and a.mabn ='" + EscapeSqlLiteral(pMaBN) + "' " +
                    "     and a.makh ='" + EscapeSqlLiteral(pMaBA) + "' " +
                    "     and a.xoa = 0 " +
                    "       and a.loaixn = '" + this.strLoaixn + "'" +
                    "       and a.noitru = " + pNoiTru.ToString();
            }
            else
            {
                temp = "select a.stt, a.kyhieu, a.sohd, a.mahh,b.tenhh, b.dvt, a.giavat, a.giaban, a.handung, a.visa, a.solo, a.soluong, a.sang, a.trua, a.chieu, a.toi, a.thanhtien, a.tienvat, a.cachuong, a.iddienbien, " +
                            "             cast(0 as varchar) as trangthai,cast(0 as varchar) as change " +
                    "from " + this.oTableName.tbl_c_pshdxn + " a " +
                    "left outer join current.dmthuoc b on a.mahh = b.mahh " +
                    "    where a.mabn ='" + EscapeSqlLiteral(pMaBN) + "' " +
                    "     and a.makh ='" + EscapeSqlLiteral(pMaBA) + "' " +
                    "     and a.xoa = 0 " +
                    "       and a.loaixn = '" + this.strLoaixn + "'" +
                    "       and a.noitru = " + pNoiTru.ToString();
            }
            DataTable dt = base.GetTable("", temp);
            return dt;
        }
    }
}
