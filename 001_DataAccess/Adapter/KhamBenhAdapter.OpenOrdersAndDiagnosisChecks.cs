/*
 * Runs inpatient checks and lookups against a PostgreSQL schema named current. They cover pending
 * surgery or procedure orders, unperformed paraclinical orders, orders or surgeries after a
 * cut-off time, record headers, insured bed counts, result summaries and diagnosis code lists.
 * Most methods build SQL text by concatenation, quoting each string input through escSql, and pass
 * it to GetTable for a DataTable or GetOneRow for a single-row Hashtable; the last three bind
 * Npgsql parameters on bsConn and copy the first row themselves. The Check methods call their
 * matching get method and turn any rows into an XMsgBox warning or question, while vuot12Benh
 * calls gomTenBenh, which calls getBenhQTDieuTri. Settings read through ClsThamSo control the
 * diagnosis-count check and how codes are merged.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data;
using System.Data.Common;
using Npgsql;  
using LibraryApp;
using System.Windows.Forms;

namespace DataAccess.Adapter
{
    public partial class KhamBenhAdapter
        :PgFunctions
    {
        /// <summary>
        /// Nhân đôi dấu nháy đơn để đưa giá trị vào câu lệnh SQL
        /// </summary>
        /// <param name="value">Giá trị</param>
        /// <returns></returns>
        static string escSql(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal, e.g.
            // ab'c becomes ab''c. Null becomes an empty string, so a null code is matched as ''
            // rather than as NULL. Every string concatenated into a literal in this file passes
            // through here.
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Lấy danh sách Phẫu thuật, Thủ thuật chưa lập phiếu
        /// </summary>
        /// <param name="pmabn">Mã bệnh nhân</param>
        /// <param name="pmaba">Mã bệnh án</param>
        /// <param name="pmakb">Mã khám bệnh</param>
        /// <returns></returns>
        public DataTable getPTTT_Chualapphieu(string pmabn, string pmaba, string pmakb)
        {
            string msql = "";
            try
            {
                // Returns inpatient orders that are not deleted, have dath other than 1 and
                // dalappttt still 0, and whose catalog entry has a surgery type code and a kho of
                // PT or TT. ngaykcb is formatted as text so CheckPTTT_ChuaLP can paste it straight
                // into its message.
                msql += " SELECT ls.macls, dm.tencls, dm.dvt, dm.kho, ls.ngaykq, to_char(ls.ngaykcb,'DD/MM/YYYY HH24:MI:SS') as ngaykcb ";
                msql += " FROM current.chidinhcls ls ";
                msql += " 	LEFT JOIN current.dmcls dm ON ls.macls = dm.macls ";
                msql += " WHERE COALESCE(ls.xoa,0) = 0 ";
                msql += " 	  AND COALESCE(ls.noitru,0) = 1 ";
                // Although the catalog is left-joined, this test fails when no catalog row
                // matches, because COALESCE then gives '', so orders without a catalog entry never
                // appear.
                msql += "     AND COALESCE(dm.maloaipt,'') != '' ";
                msql += "     AND COALESCE(ls.dath,0) != 1 ";
                msql += "     AND COALESCE(ls.dalappttt,0) = 0 ";
                msql += "     AND UPPER(COALESCE(dm.kho,'')) IN ('PT','TT')  ";
                msql += " 	  AND ls.mabn = '" + escSql(pmabn) + "' ";
                msql += "     AND ls.maba = '" + escSql(pmaba) + "' ";
                msql += "     AND ls.makb = '" + escSql(pmakb) + "' ";

                DataTable dt = GetTable(msql);
                return dt;
            }
            catch (Exception ex)
            {

                throw ex; ;
            }
        }

        /// <summary>
        /// Kiểm tra PTTT có còn cls chưa lập phiếu
        /// </summary>
        /// <param name="pmabn">Mã bệnh nhân</param>
        /// <param name="pmaba">Mã bệnh án</param>
        /// <param name="pmakb">Mã khám bệnh</param>
        /// <param name="canhbaottpt">tham số cấu hình</param>
        /// <returns></returns>
        public bool CheckPTTT_ChuaLP(string pmabn, string pmaba, string pmakb, int canhbaottpt)
        {
            try
            {
                // Defaults to allowing the action; the value only changes when pending rows exist
                // and canhbaottpt is 1, 2, 5 or 6.
                bool ret = true;
                DataTable _dt = getPTTT_Chualapphieu(pmabn, pmaba, pmakb);
                if (_dt != null && _dt.Rows.Count > 0)
                {
                    string _test = "";
                    // Adds one line per pending order, shaped as a newline, the bracketed code,
                    // the name, and the order time, to the text shown in the message.
                    foreach (DataRow row in _dt.Rows)
                    {
                        _test += "\n[" + row["macls"] + "]: " + row["tencls"] + " - Chỉ định ngày : " + row["ngaykcb"];
                    }
                    //cấu hình = 2 hoặc cấu hình + thêm giường thì khóa
                    if (canhbaottpt == 2||canhbaottpt == 6)
                    {
                        // For 2 or 6 the list is shown as a warning and the method returns false
                        // whatever the user clicks.
                        XMsgBox.Warn("Còn phẫu thuật, thủ thuật: chưa lập phiếu!" + _test);
                        ret = false;
                    }

                    else if (canhbaottpt == 1 || canhbaottpt == 5)
                    {
                        // For 1 or 5 the user decides, and the method returns whatever
                        // XMsgBox.Ques returns. Any other value, such as 0, returns true without a
                        // message even though the list was built.
                        ret = XMsgBox.Ques("Còn phẫu thuật, thủ thuật: chưa lập phiếu!" + _test + "\n\nBạn có muốn tiếp tục?");
                    }

                }


                return ret;

            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Lấy toàn bộ CLS chưa thực hiện
        /// </summary>
        /// <param name="pmabn">Mã bệnh nhân</param>
        /// <param name="pmaba">Mã bệnh án</param>
        /// <param name="pmakb">Mã khám bệnh</param>
        /// <returns></returns>
        public DataTable getCLS_Chuathuchien(string pmabn, string pmaba, string pmakb)
        {
            string msql = "";
            try
            {
                // Returns inpatient orders for top-level catalog items (empty macha) flagged
                // thuchien = 1, leaving out PT and TT items, orders with dath equal to 1 and items
                // sent elsewhere. Unlike getPTTT_Chualapphieu it does not test dalappttt, and its
                // kho test treats a missing kho as '', so such items are kept.
                msql += " SELECT ls.macls, dm.tencls, dm.dvt, dm.kho, ls.ngaykq, COALESCE(dm.thuchien,0) as thuchien, to_char(ls.ngaykcb,'DD/MM/YYYY HH24:MI:SS') as ngaykcb";
                msql += " FROM current.chidinhcls ls  ";
                msql += " 	LEFT JOIN current.dmcls dm ON ls.macls = dm.macls  ";
                msql += " WHERE COALESCE(ls.xoa,0) = 0  ";
                msql += " 	  AND COALESCE(ls.noitru,0) = 1  ";
                msql += "     AND COALESCE(dm.macha,'') = ''  ";
                // As in the surgery query, this drops orders whose code has no catalog row, since
                // COALESCE turns the missing thuchien into 0.
                msql += "     AND COALESCE(dm.thuchien,0) = 1  ";
                msql += "     AND UPPER(COALESCE(dm.kho,'')) NOT IN ('PT','TT')  ";
                msql += "     AND COALESCE(ls.dath,0) != 1  ";
                msql += "     AND COALESCE(dm.guinoikhac,0) = 0  "; //# không lấy cls gửi ngoài
                msql += " 	  AND ls.mabn = '" + escSql(pmabn) + "'  ";
                msql += "     AND ls.maba = '" + escSql(pmaba) + "'  ";
                msql += "     AND ls.makb = '" + escSql(pmakb) + "'  ";

                DataTable dt = GetTable(msql);
                return dt;
            }
            catch (Exception ex)
            {

                throw ex; ;
            }
        }

        /// <summary>
        /// Kiểm tra CLS chưa thực hiện
        /// </summary>
        /// <param name="pmabn">Mã bệnh nhân</param>
        /// <param name="pmaba">Mã bệnh án</param>
        /// <param name="pmakb">Mã khám bệnh</param>
        /// <param name="canhbaocls">Tham số cấu hình</param>
        /// <returns></returns>
        public bool CheckCLS_ChuaTH(string pmabn, string pmaba, string pmakb, int canhbaocls)
        {
            try
            {
                // Same decision rules as CheckPTTT_ChuaLP. No pending rows returns true. A setting
                // of 2 or 6 warns and returns false, 1 or 5 returns the answer from XMsgBox.Ques,
                // and any other setting returns true silently.
                bool ret = true;
                DataTable _dt = getCLS_Chuathuchien(pmabn, pmaba, pmakb);
                if (_dt != null && _dt.Rows.Count > 0)
                {
                    string _test = "";
                    foreach (DataRow row in _dt.Rows)
                    {
                        _test += "\n[" + row["macls"] + "]: " + row["tencls"] + " - Chỉ định ngày : " + row["ngaykcb"];
                    }
                    if (canhbaocls == 2 || canhbaocls == 6)//cấu hình = 2 hoặc thêm giường
                    {
                        ret = false;
                        XMsgBox.Warn("Còn cận lâm sàng chưa thực hiện!"+ _test);
                    }
                    else if (canhbaocls == 1 || canhbaocls == 5)
                    {
                        ret = XMsgBox.Ques("Còn cận lâm sàng chưa thực hiện! "+ _test + "\n\nBạn có muốn tiếp tục?");
                    }

                }


                return ret;

            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Lấy CLS có ngày kết quả khác ngày kết quả của bệnh nhân
        /// </summary>
        /// <param name="sMaBN">Mã bệnh nhân</param>
        /// <param name="sMaBA">Mã bệnh án</param>
        /// <param name="ngaykq">Ngày kết quả</param>
        /// <returns></returns>
        public DataTable getCLSOVerNgaykQ(string sMaBN, string sMaBA, decimal ngaykq)
        {
            string sql = "";
            // Starts as an empty table so that a failed query, which is only written to the
            // console, still returns an empty DataTable rather than null.
            DataTable data = new DataTable();
            try
            {
                sql += " SELECT cast(to_char(ls.ngaycd, 'dd/MM/yyyy HH24:mi:ss') as varchar) as ngaycd, cast(to_char(ls.ngaykq, 'dd/MM/yyyy HH24:mi:ss') as varchar) as ngaykq, ls.macls, dm.tencls, dm.dvt ";
                sql += " FROM current.chidinhcls ls";
                sql += "      LEFT JOIN current.dmcls dm ON ls.macls = dm.macls";
                sql += " WHERE COALESCE(ls.xoa, 0) = 0";
                sql += "    AND COALESCE(ls.noitru, 0) = 1 "; 
                sql += "    AND ls.mabn = '" + escSql(sMaBN) + "'";
                sql += "        AND ls.maba = '" + escSql(sMaBA) + "'";
                // The result time is compared as a 14-digit number in yyyyMMddHHmmss form, so the
                // caller must pass the cut-off in that same shape. An order with no result time
                // gives NULL here and is left out. The test is inclusive (>=), and unlike the
                // other order queries it does not filter on makb.
                sql += "        AND cast(to_char(ls.ngaykq, 'yyyyMMddHH24miss') as numeric) >= " + ngaykq.ToString();
                data = GetTable(sql);
            }
            catch (Exception er)
            {
                Console.WriteLine(er.ToString());
            }
            return data;
        }

        /// <summary>
        /// Lấy phẫu thuật có ngày kết thúc khác ngày ra viện của bệnh nhân
        /// </summary>
        /// <param name="sMaBN">Mã bệnh nhân</param>
        /// <param name="sMaBA">Mã bệnh án</param>
        /// <param name="sMaKB">Mã khám bệnh</param>
        /// <param name="ngaykt">Ngày kết thúc</param>
        /// <returns></returns>
        public DataTable getPhauThuatOVerNgayRV(string sMaBN, string sMaBA, string sMaKB, decimal ngaykt)
        {
            string sql = "";
            // Handles errors like getCLSOVerNgaykQ: they go to the console and an empty table
            // comes back.
            DataTable data = new DataTable();
            try
            {
                sql += " SELECT pt.mabn, pt.maba, pt.makb, pt.macls, ls.tencls, ";
                sql += " 	   pt.ngaygiobd, pt.ngaygiokt, CAST(to_char(pt.ngaygiokt, 'yyyyMMddHH24miss') as numeric) as ngay ";
                sql += " FROM current.phauthuat pt ";
                sql += " 	LEFT JOIN current.dmcls ls ON pt.macls = ls.macls ";
                sql += " WHERE pt.mabn = '" + escSql(sMaBN) + "'";
                sql += "        AND pt.maba = '" + escSql(sMaBA) + "'";
                sql += "        AND pt.makb = '" + escSql(sMaKB) + "'";
                // Keeps surgery records of this admission whose end time, as a yyyyMMddHHmmss
                // number, is strictly later than ngaykt; a record without an end time gives NULL
                // and is not returned. The ngay column exposes that same number so the caller can
                // compare it without parsing a date.
                sql += "        AND CAST(to_char(pt.ngaygiokt, 'yyyyMMddHH24miss') as numeric) > " + ngaykt.ToString();
                data = GetTable(sql);
            }
            catch (Exception er)
            {
                Console.WriteLine(er.ToString());
            }
            return data;
        }

        /// <summary>
        /// Lấy thông tin phiếu theo dõi
        /// </summary>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaBA">Mã bệnh án</param>
        /// <param name="pMaKB">Mã vào viện</param>
        /// <returns></returns>
        public Hashtable getPhieutheodoi(string pMaBN, string pMaBA, string pMaKB)
        {
            string sql = "";
            Hashtable ret = new Hashtable();
            try
            {
                sql = "";
                // Builds the full name from holot, a space and ten. Only rows with namvien equal
                // to 1 qualify, so a record without that flag is not found.
                sql += " SELECT nt.mabn, nt.maba, nt.makb, bn.holot || ' ' || bn.ten as hoten, ";
                sql += " nt.namsinh, bn.ngaysinh, bn.diachi, bn.noict, ";
                sql += " nt.ngayvv, nt.ngayrv, nt.maicd, nt.kqcdoan, nt.maicdp, nt.kqcdoanp ";
                sql += " FROM current.bnnoitru nt ";
                sql += "     LEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
                sql += " WHERE nt.mabn = '" + escSql(pMaBN) + "' ";
                sql += "     AND nt.maba = '" + escSql(pMaBA) + "' ";
                sql += "     AND nt.makb = '" + escSql(pMaKB) + "' ";
                sql += "     AND COALESCE(nt.namvien, 0) = 1 ";

                ret = GetOneRow(sql);
            }
            catch (Exception ex)
            {
                throw ex; ;
            }
            return ret;
        }

        /// <summary>
        /// Lấy thông tin phiếu tử viong
        /// </summary>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaBA">Mã bệnh án</param>
        /// <param name="pMaKB">Mã vào viện</param>
        /// <returns></returns>
        public Hashtable getTuvong(string pMaBN, string pMaBA, string pMaKB)
        {
            string sql = "";
            Hashtable ret = new Hashtable();
            try
            {
                sql = "";
                // Runs the same query as getPhieutheodoi with ngaytv added to the selected
                // columns; only this method returns that column.
                sql += " SELECT nt.mabn, nt.maba, nt.makb, bn.holot || ' ' || bn.ten as hoten, ";
                sql += " nt.namsinh, bn.ngaysinh, bn.diachi, bn.noict, ";
                sql += " nt.ngayvv, nt.ngayrv, nt.ngaytv, nt.maicd, nt.kqcdoan, nt.maicdp, nt.kqcdoanp ";
                sql += " FROM current.bnnoitru nt ";
                sql += "     LEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
                sql += " WHERE nt.mabn = '" + escSql(pMaBN) + "' ";
                sql += "     AND nt.maba = '" + escSql(pMaBA) + "' ";
                sql += "     AND nt.makb = '" + escSql(pMaKB) + "' ";
                sql += "     AND COALESCE(nt.namvien, 0) = 1 ";

                ret = GetOneRow(sql);
            }
            catch (Exception ex)
            {
                throw ex; ;
            }
            return ret;
        }

        /// <summary>
        /// Lấy số lượng gường bảo hiểm trong toa
        /// </summary>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaBA">Mã bệnh án</param>
        /// <param name="pMaKB">Mã vào viện</param>
        /// <returns></returns>
        public Hashtable getSoluongGiuongBHYT(string pMaBN, string pMaBA, string pMaKB)
        {
            string sql = "";
            Hashtable ret = new Hashtable();
            try
            {
                sql = "";
                // SUM over no matching rows gives NULL rather than 0, so the caller must handle a
                // missing total when no insured bed orders exist.
                sql += " SELECT SUM(soluong) as soluong ";
                sql += " FROM ( ";
                sql += "       SELECT mabn, maba, makb, ls.macls, dm.tencls, dm.dvt, ls.soluong, ls.madt, dt.tendt, dt.bhyt, dm.kho ";
                sql += "       FROM current.chidinhcls ls ";
                sql += "           LEFT JOIN current.dmcls dm ON ls.macls = dm.macls ";
                sql += "           LEFT JOIN current.dmdoituong dt ON ls.madt = dt.madt ";
                sql += "       WHERE mabn = '" + escSql(pMaBN) + "' ";
                sql += "           AND maba = '" + escSql(pMaBA) + "' ";
                sql += "           AND makb = '" + escSql(pMaKB) + "' ";
                sql += "           AND COALESCE(ls.xoa, 0) = 0 ";
                sql += "           AND COALESCE(ls.noitru, 0) = 1 ";
                // Counts only orders marked bhyt = 1 whose patient category has bhyt 1 or 2 and
                // whose catalog kho is GB. A null kho fails the IN test and is excluded.
                sql += "           AND COALESCE(ls.bhyt, 0) = 1 ";
                sql += "           AND COALESCE(dt.bhyt, 0) IN (1, 2) ";
                sql += "           AND UPPER(dm.kho) IN ('GB') ";
                sql += "       ) as tam ";

                ret = GetOneRow(sql);
            }
            catch (Exception ex)
            {
                throw ex; ;
            }
            return ret;
        }

        /// <summary>
        /// Lấy danh sách nhóm máu
        /// </summary>
        /// <returns></returns>
        public DataTable getNhomMau()
        {
            string msql = "";
            DataTable dataTable = new DataTable();
            try
            {
                msql = "";
                // Builds a fixed list with no table read. UNION also removes duplicate rows, and
                // the empty entry gives a blank choice that sorts first under ORDER BY manhom. A
                // failure is written to the console and an empty table returned.
                msql += " SELECT '' manhom, '' tennhom ";
                msql += " UNION ";
                msql += " SELECT 'A' manhom, 'A' tennhom ";
                msql += " UNION ";
                msql += " SELECT 'A+' manhom, 'A+' tennhom ";
                msql += " UNION ";
                msql += " SELECT 'A-' manhom, 'A-' tennhom ";
                msql += " UNION ";
                msql += " SELECT 'B' manhom, 'B' tennhom ";
                msql += " UNION ";
                msql += " SELECT 'B+' manhom, 'B+' tennhom ";
                msql += " UNION ";
                msql += " SELECT 'B-' manhom, 'B-' tennhom ";
                msql += " UNION ";
                msql += " SELECT 'AB' manhom, 'AB' tennhom ";
                msql += " UNION ";
                msql += " SELECT 'AB+' manhom, 'AB+' tennhom ";
                msql += " UNION ";
                msql += " SELECT 'AB-' manhom, 'AB-' tennhom ";
                msql += " UNION ";
                msql += " SELECT 'O' manhom, 'O' tennhom ";
                msql += " UNION ";
                msql += " SELECT 'O+' manhom, 'O+' tennhom ";
                msql += " UNION ";
                msql += " SELECT 'O-' manhom, 'O-' tennhom ";
                msql += " UNION ";
                msql += " SELECT 'Rh' manhom, 'Rh' tennhom ";
                msql += " UNION ";
                msql += " SELECT 'Rh+' manhom, 'Rh+' tennhom ";
                msql += " UNION ";
                msql += " SELECT 'Rh-' manhom, 'Rh-' tennhom ";

                msql += " ORDER BY manhom ";

                dataTable = GetTable(msql);
            }
            catch (Exception er)
            {
                Console.WriteLine(er.ToString());
            }
            return dataTable;
        }

        public Hashtable getTomKQ_CLS(string pMaBN, string pMaBA, string pMaKB, string pMaBV)
        {
            string msql = "";
            Hashtable ret = new Hashtable();
            try
            {
                msql = "";
                // When pMaBV is "92013" the summary is the stored tomtatkq of the benhan record;
                // any other value assembles it from result tables. Both branches name the column
                // tomtatkq, so the caller reads the same key.
                if (pMaBV == "92013")
                {
                    msql += " SELECT tomtatkq ";
                    msql += " FROM   CURRENT.benhan ";
                    msql += " WHERE  mabn = '" + escSql(pMaBN) + "' ";
                    msql += "        AND maba = '" + escSql(pMaBA) + "' ";
                    msql += "        AND makb = '" + escSql(pMaKB) + "' ";
                }
                else
                {
                    // Joins the imaging summary and the test summary, each turned into '' when
                    // missing, so a patient with only one kind of result still gets text.
                    msql += " SELECT  COALESCE(ha1.ketqua,'') || COALESCE(xn.ketqua,'') AS tomtatkq ";
                    msql += " FROM ( ";
                    // Each imaging conclusion becomes "tencls: conclusion (dvt)" with line breaks
                    // removed, then gets "; " appended and is aggregated by current.sumtext. Only
                    // rows with a non-empty plain-text conclusion count, and rows are picked by
                    // mabn and makb only, then grouped by maba.
                    msql += "       SELECT mabn, maba, makb, COALESCE(CURRENT.sumtext(tomtat || E'; '),'') AS ketqua ";
                    msql += "       FROM ( ";
                    msql += "         SELECT ha.mabn, ha.maba, ha.makb, ha.macls, ha.ketluan_plaintext, ";
                    msql += "             ls.tencls, ha.ketluan, ";
                    msql += "             CASE WHEN ls.macha = '' THEN '' ELSE '' END || ls.tencls || ': ' || REPLACE(REPLACE(ha.ketluan_plaintext, E'\n', ''), E'\r', '') ";
                    msql += "             || CASE WHEN ls.dvt = '' THEN '' ELSE  ' ('||ls.dvt||')' END AS tomtat ";
                    msql += "         FROM CURRENT.pskhamha ha ";
                    msql += "             LEFT JOIN CURRENT.dmcls ls ON ha.macls = ls.macls ";
                    msql += "         WHERE ha.mabn = '" + escSql(pMaBN) + "' ";
                    msql += "             AND ha.makb = '" + escSql(pMaKB) + "' ";
                    msql += "             AND COALESCE(ha.ketluan_plaintext,'') != '' ";
                    msql += "         ORDER BY ha.ngaycd ";
                    msql += "         ) AS tt ";
                    msql += "       GROUP BY mabn, maba, makb ";
                    msql += "       ) AS ha1 ";
                    // The test part appends ";" with no space. The FULL JOIN matches on mabn
                    // alone, so either side may be absent.
                    msql += " 	   FULL JOIN ( SELECT mabn, maba, makb, CURRENT.sumtext(tomtat || E';') AS ketqua ";
                    msql += "                   FROM ( ";
                    msql += "                           SELECT xn.mabn, xn.maba, xn.makb, xn.macls, ls.tencls, ls.dvt, xn.ketqua, ls.macha, ls.sttxn, ls.stt, ";
                    msql += "                               CASE WHEN ls.macha = '' THEN '' ELSE '' END || ls.tencls || ': ' || REPLACE(REPLACE(xn.ketqua, E'\n', ''), E'\r', '') ";
                    msql += "                               || CASE WHEN ls.dvt = '' THEN '' ELSE  ' ('||ls.dvt||')' END AS tomtat ";
                    msql += "                           FROM CURRENT.psmotaxn xn ";
                    msql += "                               LEFT JOIN CURRENT.dmcls ls ON xn.macls = ls.macls ";
                    msql += "                           WHERE xn.mabn = '" + escSql(pMaBN) + "' ";
                    msql += "                               AND xn.makb = '" + escSql(pMaKB) + "' ";
                    // Top-level items are kept regardless, and child items only when they carry a
                    // non-empty result. If ls.macha is NULL because no catalog row matched, both
                    // tests are NULL and the row is dropped.
                    msql += "                               AND (ls.macha = '' OR (ls.macha != '' AND xn.ketqua != '')) "; // xác định trường hợp lấy kết quả cls
                    msql += "                           ORDER BY ls.stt, ls.sttxn ";
                    msql += "                     ) AS tt ";
                    msql += "                   GROUP BY mabn, maba, makb ";
                    msql += "              ) AS xn ON ha1.mabn = xn.mabn";
                }

                ret = GetOneRow(msql);
            }
            catch (Exception ex)
            {
                throw ex; ;
            }
            return ret;
        }
        public Hashtable getDienBienCLS(string pMaBN, string pMaBA, string pMaKB, string pMaBV)
        {
            string msql = "";
            Hashtable ret = new Hashtable();
            try
            {
                msql = "";
                // Only this branch queries anything; for every other pMaBV the method returns an
                // empty Hashtable without touching the database. Here all benhan columns of the
                // record are returned.
                if (pMaBV == "92013")
                {
                    msql += " SELECT * ";
                    msql += " FROM   CURRENT.benhan ";
                    msql += " WHERE  mabn = '" + escSql(pMaBN) + "' ";
                    msql += "        AND maba = '" + escSql(pMaBA) + "' ";
                    msql += "        AND makb = '" + escSql(pMaKB) + "' ";
                    ret = GetOneRow(msql);
                }

            }
            catch (Exception ex)
            {
                throw ex; ;
            }
            return ret;
        }

        /// <summary>
        /// Lấy bệnh quá trình điều trị
        /// </summary>
        /// <param name="mabn">Mã bệnh nhân</param>
        /// <param name="maba">Mã bệnh án</param>
        /// <param name="makb">Mã vào viện</param>
        /// <returns></returns>
        Hashtable getBenhQTDieuTri(string mabn, string maba, string makb)
        {
            string sql = "";
            try
            {
                // Collapses the treatment-course rows of this admission into one row. Each
                // distinct combination of main and secondary codes and texts, with nulls turned
                // into '', gets ';' appended and is aggregated per column by current.sumtext. Rows
                // with an empty main code are skipped.
                sql += " SELECT current.sumtext(maicd || ';') as maicd,  ";
                sql += "        current.sumtext(kqcdoan || ';') as kqcdoan, ";
                sql += "        current.sumtext(maicdp || ';') as maicdp, ";
                sql += "        current.sumtext(kqcdoanp || ';') as kqcdoanp ";
                sql += " FROM ( ";
                sql += "       SELECT DISTINCT COALESCE(maicd, '') maicd, COALESCE(kqcdoan, '') kqcdoan, COALESCE(maicdp, '') maicdp, COALESCE(kqcdoanp, '') kqcdoanp ";
                sql += "       FROM current.qtdieutri a ";
                sql += "       WHERE a.mabn = '" + escSql(mabn) + "' ";
                sql += "           AND a.maba = '" + escSql(maba) + "' ";
                sql += "           AND a.makb = '" + escSql(makb) + "' ";
                sql += "           AND COALESCE(maicd, '') != '' ";
                sql += "       ) as cd ";
            }
            catch (Exception e)
            {
                throw e;
            }
            // The query runs outside the try block, so errors from GetOneRow reach the caller
            // directly.
            return GetOneRow(sql);
        }
        
        /// <summary>
        /// Kiem tra so ma benh in thoi
        /// </summary>
        /// <param name="mabn">Ma benh nhan</param>
        /// <param name="maba">Ma benh an</param>
        /// <param name="makb">Ma kham benh</param>
        /// <param name="mabenhchinh">Ma benh chinh</param>
        /// <param name="mabenhphu">Ma benh phu</param>
        /// <returns></returns>
        public bool vuot12Benh(string mabn, string maba, string makb, string mabenhchinh, string mabenhphu)
        {
            bool ret = false;
            try
            {
                // Prefixing "0" lets an empty setting parse as 0, and "12" becomes "012", which is
                // 12. A non-numeric or out-of-range value throws and is rethrown.
                int sobenh = Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("ma_benh_kt.soluong")); //số mã bệnh chính được phép in
                string pcchandoan = LibraryApp.ClsThamSo.GetThamSo("pcchandoan");
                // Merges the stored treatment codes with the new main and secondary codes, joined
                // by pcchandoan so gomTenBenh can split them again; passing true removes all
                // spaces.
                string _mabenh = gomTenBenh(mabn,maba,makb, true, pcchandoan, mabenhchinh + pcchandoan + mabenhphu);
                if (sobenh > 0)
                {
                    int ten_benh = sobenh + 1; // bệnh chính trong toa xml luôn trong 1 toa tắt nên cộng thêm 1
                    // Example: with the setting at 12 the limit is 13, so a countElements result
                    // of 14 warns and makes the method return true. A setting of 0 or empty skips
                    // the check and returns false. True means the code count is over the limit.
                    if (countElements(_mabenh) > ten_benh)
                    {
                        XMsgBox.Warn("Số lượng ICD vượt quá số lượng cấu hình. Vui lòng xem lại!");
                        ret = true;
                    }
                }
                
            }
            catch (Exception er)
            {
                throw er; ;
            }
            return ret;
        }

        /// <summary>
        /// Gom tất cả các bệnh của toa thuốc để in chẩn đoán
        /// </summary>
        /// <param name="mabn">Ma benh nhan</param>
        /// <param name="maba">Ma benh an</param>
        /// <param name="makb">Ma kham benh</param>
        /// <param name="ma">co loai bo bo space hay ko</param>
        /// <param name="pcchandoan">Tham so phan cach</param>
        /// <param name="ma_benh_moi">ma benh moi</param>
        /// <returns></returns>
        public string gomTenBenh(string mabn, string maba, string makb, bool ma, string pcchandoan, string ma_benh_moi)
        {
            // Holds the aggregated codes of this admission; its maicd and maicdp values are
            // inserted as they are.
            Hashtable chandoan = getBenhQTDieuTri(mabn, maba, makb);
            int isbenhhiencomabenh = Convert.ToInt16("0"+LibraryApp.ClsThamSo.GetThamSo("ma_benh_kt.soluong.noitru")); // 0 => add thêm 2 mã bệnh vào, 1 => ko thêm mã bệnh
            string kqreturns = "";
            string _mabenh = "";
            if (isbenhhiencomabenh == 0) _mabenh = chandoan["maicd"]+ pcchandoan +chandoan["maicdp"]+ pcchandoan +ma_benh_moi; //bệnh phụ ngoài chuỗi nối thêm pc 1 lần nữa;
            else _mabenh = ma_benh_moi;
            // With ma true every space is removed before splitting; otherwise each piece is
            // trimmed after splitting.
            if (ma) _mabenh = _mabenh.Replace(" ", "");
            // Splits on the first character of pcchandoan only, so pcchandoan must be non-empty. A
            // ';' produced by the stored aggregates stays inside a piece unless pcchandoan starts
            // with ';'.
            string[] _maicd = _mabenh.Split(pcchandoan[0]);
            if (!ma) // Tham số trả ra không có Ma bệnh thì tách bỏ dấu space
            {
                _maicd = _maicd.Select(e => e.Trim()).ToArray();
            }
            // String.Split always returns at least one element, so this branch always runs.
            if (_maicd.GetLength(0) > 0)
            {
                _mabenh = ""; //gộp lại mã benh xài chung biến bệnh trả về:
                // Distinct keeps first occurrences in order. The first value is taken as it is,
                // even when empty, and later ones are appended with ';' only when non-empty, so
                // the output always uses ';' whatever pcchandoan is. Example: with the setting at
                // 1, pcchandoan "," and ma true, "J18, I10,J18" becomes "J18,I10,J18", splits into
                // J18, I10, J18, dedups to J18, I10 and returns "J18;I10".
                string[] _mab = _maicd.Distinct().ToArray();
                _mabenh = _mab[0];
                for (int i = 1; i < _mab.GetLength(0); i++)
                {
                    if (!_mab[i].Trim().Equals(""))
                    {
                        _mabenh = _mabenh.Trim() + ";" + _mab[i].Trim();
                    }
                }
            }
            string pc = "";
            if (_mabenh.Length > 1)
                pc = _mabenh.Substring(0, 1);
            string ketqua = "";
            // When the first piece was empty, e.g. ",J18" giving "" and then ";J18", the leading
            // ';' is dropped and "J18" is returned. A result of one character or less is returned
            // as it is.
            if (pc == ";")
                ketqua = _mabenh.Substring(1, _mabenh.Length - 1);
            else
                ketqua = _mabenh;
            kqreturns = ketqua;
            return kqreturns;
        }

        /// <summary>
        /// Lấy thông tin mã ICD có loại trừ bệnh
        /// </summary>
        /// <param name="pMaICD">Mã ICD</param>
        /// <param name="pLoaiTru">Loại trừ</param>
        /// <returns></returns>
        public Hashtable getMaICD_LoaiTru(string pMaICD, int pLoaiTru)
        {
            string sql = "";
            Hashtable ret = new Hashtable();
            try
            {
                sql = "";
                // Matches the code case-insensitively and requires cdc_loaitru to equal pLoaiTru,
                // with a null flag counted as 0, so passing 0 also finds codes that have no flag
                // set.
                sql += " SELECT maicd, tenviet, cdc_loaitru ";
                sql += " FROM current.dmicd ";
                sql += " WHERE upper(maicd) = upper('" + escSql(pMaICD) + "') ";
                sql += "     AND COALESCE(cdc_loaitru,0) = " + pLoaiTru.ToString();
                ret = GetOneRow(sql);
            }
            catch (Exception ex)
            {
                throw ex; ;
            }
            return ret;
        }

        /// <summary>
        /// Lấy ngày chẩn đoán điều trị
        /// </summary>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaBA">Mã bệnh án</param>
        /// <param name="pMaKB">Mã kham bệnh</param>
        /// <param name="pNgayKCB">Ngày kham</param>
        /// <returns></returns>
        public Hashtable getNgay_CD_DieuTri(string pMaBN, string pMaBA, string pMaKB, DateTime pNgayKCB)
        {
            string sql = "";
            Hashtable ret = new Hashtable();
            try
            {
                sql = "";
                
                // The ::date casts compare calendar days only, so any treatment entry on the same
                // day as pNgayKCB matches. Without ORDER BY, LIMIT 1 keeps an unspecified one when
                // several exist.
                sql += " SELECT * ";
                sql += " FROM current.qtdieutri dt ";
                sql += " WHERE dt.mabn = :mabn ";
                sql += "     AND dt.maba = :maba ";
                sql += "     AND dt.makb = :makb ";
                sql += "     AND dt.ngaygio::date = :ngaygio::date ";
                sql += " LIMIT 1 ";
                
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                // Parameter names match the :name placeholders in the text.
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("maba", pMaBA);
                cmd.Parameters.AddWithValue("makb", pMaKB);
                cmd.Parameters.AddWithValue("ngaygio", pNgayKCB);

                NpgsqlDataAdapter da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                DataTable _dt = new DataTable();
                da.Fill(_dt);

                // Copies the first row into a Hashtable keyed by column name. When no row is found
                // the loop does not run and an empty Hashtable is returned.
                for (int j = 0; j < _dt.Columns.Count && _dt.Rows.Count > 0; j++)
                {
                    if (_dt.Rows.Count > 0)
                        ret.Add(_dt.Columns[j].ColumnName, _dt.Rows[0][j]);
                    else
                        ret.Add(_dt.Columns[j].ColumnName, "");
                }
                return ret;
            }
            catch (Exception ex)
            {
                throw ex; ;
            }
        }

        /// <summary>
        /// Lấy ngày điều trị lớn nhất
        /// </summary>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaBA">Mã bệnh án</param>
        /// <param name="pMaKB">Mã khám bệnh</param>
        /// <param name="pNgayKCB">Ngày khám</param>
        /// <returns></returns>
        public Hashtable getMax_Ngay_DieuTri(string pMaBN, string pMaBA, string pMaKB, string pMaDV, DateTime pNgayKCB)
        {
            string sql = "";
            Hashtable ret = new Hashtable();
            try
            {
                string maDVCondMax = "";
                // The madv and exact ngaygio conditions are added only when pMaDV is non-empty;
                // with an empty pMaDV the result is the latest treatment day of the whole
                // admission.
                if (pMaDV != "")
                    maDVCondMax = "AND dt.madv = :madv AND dt.ngaygio = :ngaygio ";
                sql = "";
                // max(ngaygio) is reduced to a yyyyMMdd number, and COALESCE gives 0 when no row
                // matches. An aggregate without GROUP BY always yields one row, so the Hashtable
                // always holds the ngay key, with 0 meaning no entry.
                sql += " SELECT COALESCE(cast(to_char(max(dt.ngaygio), 'yyyyMMdd') as numeric),0) as ngay";
                sql += " FROM current.qtdieutri dt ";
                sql += " WHERE dt.mabn = :mabn ";
                sql += "     AND dt.maba = :maba ";
                sql += "     AND dt.makb = :makb ";
                sql += "     " + maDVCondMax;

                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("maba", pMaBA);
                cmd.Parameters.AddWithValue("makb", pMaKB);
                // madv and ngaygio are always bound, even when the condition that uses them is
                // left out of the text.
                cmd.Parameters.AddWithValue("madv", pMaDV);
                cmd.Parameters.AddWithValue("ngaygio", pNgayKCB);

                NpgsqlDataAdapter da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                DataTable _dt = new DataTable();
                da.Fill(_dt);

                for (int j = 0; j < _dt.Columns.Count && _dt.Rows.Count > 0; j++)
                {
                    if (_dt.Rows.Count > 0)
                        ret.Add(_dt.Columns[j].ColumnName, _dt.Rows[0][j]);
                    else
                        ret.Add(_dt.Columns[j].ColumnName, "");
                }
                return ret;
            }
            catch (Exception ex)
            {
                throw ex; ;
            }
        }

        /// <summary>
        /// Lấy ngày KCB trong nội trú
        /// </summary>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaBA">Mã bệnh án</param>
        /// <param name="pMaKB">Mã khám bệnh</param>
        /// <returns></returns>
        public Hashtable getNgayKCB_NoiTru(string pMaBN, string pMaBA, string pMaKB)
        {
            string sql = "";
            Hashtable ret = new Hashtable();
            try
            {
                sql = "";
                // Reads ngaykcb of the inpatient record through bound parameters. Only the first
                // row returned is copied, and an empty Hashtable means no record was found.
                sql += " SELECT nt.ngaykcb";
                sql += " FROM current.bnnoitru nt ";
                sql += " WHERE nt.mabn = :mabn ";
                sql += "     AND nt.maba = :maba ";
                sql += "     AND nt.makb = :makb ";

                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("maba", pMaBA);
                cmd.Parameters.AddWithValue("makb", pMaKB);

                NpgsqlDataAdapter da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                DataTable _dt = new DataTable();
                da.Fill(_dt);

                for (int j = 0; j < _dt.Columns.Count && _dt.Rows.Count > 0; j++)
                {
                    if (_dt.Rows.Count > 0)
                        ret.Add(_dt.Columns[j].ColumnName, _dt.Rows[0][j]);
                    else
                        ret.Add(_dt.Columns[j].ColumnName, "");
                }
                return ret;
            }
            catch (Exception ex)
            {
                throw ex; ;
            }
        }
    }
}
