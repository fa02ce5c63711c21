/*
 * Manages rows of tbl_c_toabacsi, each a header holding manv, matoa, ngayuong, chedoan, sinhhoat,
 * ghichu and an stt position, and their lines in tbl_c_ctthuocbs, linked to the header by idtoabs.
 * Each writer opens a transaction on the shared connection and writes the header through the
 * inherited PgInsert or PgUpdate. It then reads back the header's idtoabs and writes or replaces
 * the lines from the entity's Toabacsi table, committing at the end or rolling back and
 * rethrowing. New headers take stt one above the employee's current maximum, moveUpDown swaps two
 * positions, and the readers return a DataTable or null on error.
 */
using System;
using System.Linq;
using System.Data;
using Npgsql;
using LibraryApp;

namespace DataAccess.Adapters
{
  public  class ToaBacSiAdapter : PgFunctions
    {
        /// <summary>
        /// Reassigned by the methods that use them; trans holds the latest write's transaction and
        /// toabacsi the entity that write was given.
        /// </summary>
        NpgsqlTransaction trans;
        NpgsqlDataAdapter da;
        DataTable dt;
        NpgsqlCommand cmd;
        DataAccess.Entity.ToaBacSi toabacsi;

        public ToaBacSiAdapter()
        {
            bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example
        /// a'b becomes a''b. A null value becomes an empty string through Convert.ToString.
        /// </summary>
        private static string EscapeText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// With pTheoBS 1, returns employee pManv's rows whose khoaduoc equals pKhoaDuoc; any other
        /// value returns every employee's rows for that khoaduoc. Both are ordered by stt, and
        /// errors give null.
        /// </summary>
        public DataTable GetToaMau(string pManv, int pNoiTru, int pKhoaDuoc,int pTheoBS)
        {
            dt = new DataTable();
            try
            {
                string strSQL = " ";
                if (pTheoBS == 1)
                {
                    strSQL += " select manv, matoa, diengiai, ngayuong, chedoan, sinhhoat, ghichu, idtoabs, stt ";
                    strSQL += " from " + clsTableName.tbl_c_toabacsi;
                    strSQL += " where manv =:manv";
                    strSQL += " and khoaduoc = :khoaduoc ";
                    strSQL += " order by stt ";
                }
                else
                {
                    strSQL += " select manv, matoa, diengiai, ngayuong, chedoan, sinhhoat, ghichu, idtoabs, stt ";
                    strSQL += " from " + clsTableName.tbl_c_toabacsi;
                    strSQL += " where khoaduoc = :khoaduoc ";
                    strSQL += " order by stt ";
                }

                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add("manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pManv;
                cmd.Parameters.Add("noitru", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNoiTru;
                cmd.Parameters.Add("khoaduoc", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pKhoaDuoc;

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }
        
        /// <summary>
        /// Pairs tbl_c_toaphacdo rows with this employee's tbl_c_toabacsi rows on matoa, so only
        /// codes present in both appear, ordered by the employee's stt; errors give null.
        /// </summary>
        public DataTable GetToaPhacDo(string pManv)
        {
            dt = new DataTable();
            try
            {
                string strSQL = " select pd.matoa, tentoa, pd.diengiai, bs.ngayuong, bs.chedoan, bs.sinhhoat, bs.ghichu, bs.idtoabs, bs.stt"
                              + " from " + clsTableName.tbl_c_toaphacdo + " as pd "
                              + " inner join " + clsTableName.tbl_c_toabacsi + " as bs on pd.matoa = bs.matoa and bs.manv=:manv "
                              + " order by bs.stt";
              
                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pManv;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Gives the inherited PgMax a quoted, escaped manv condition, so the maximum stt is taken
        /// over that employee's rows only.
        /// </summary>
        public double GetMaxStt(string pManv)
        {
            string pWhere = " manv ='" + EscapeText(pManv) + "'";
            return PgMax("stt", clsTableName.tbl_c_toabacsi, pWhere);
        }
        /// <summary>
        /// Inserts the header with the next stt and reads its idtoabs back by manv and matoa. It
        /// then inserts one tbl_c_ctthuocbs line per row of the entity's Toabacsi table, all inside
        /// one transaction.
        /// </summary>
        public bool Insert(IEntity entity, bool pTrucTiep)
        {
            bool bRes = false;
            toabacsi = (DataAccess.Entity.ToaBacSi)entity;
            try
            {
                trans = bsConn.BeginTransaction();
                TableName = clsTableName.tbl_c_toabacsi;
                // arrField, arrType and the value array are matched by position, so a field added
                // to one must be added to the others at the same index.
                arrField = new string[] { "manv", "matoa", "ngayuong", "chedoan", "sinhhoat", "ghichu", "stt" };
                arrType = new NpgsqlTypes.NpgsqlDbType[]{NpgsqlTypes.NpgsqlDbType.Varchar,  
                                              NpgsqlTypes.NpgsqlDbType.Varchar, 
                                              NpgsqlTypes.NpgsqlDbType.Integer, 
                                              NpgsqlTypes.NpgsqlDbType.Varchar,
                                              NpgsqlTypes.NpgsqlDbType.Varchar,
                                              NpgsqlTypes.NpgsqlDbType.Varchar,
                                              NpgsqlTypes.NpgsqlDbType.Numeric
                };
                // For example, if the employee's highest stt is 4, the new header gets 5.
                double fSTT = GetMaxStt(toabacsi.Manv)+1;
                PgInsert(arrField, arrType, TableName, new object[]{toabacsi.Manv, toabacsi.Matoa, toabacsi.Ngayuong, 
                                                                     toabacsi.Chedoan, toabacsi.Sinhhoat, toabacsi.Ghichu, fSTT}, trans); 

                string SQL = " select idtoabs from " + clsTableName.tbl_c_toabacsi + " where manv = '" + EscapeText(toabacsi.Manv) + "' and matoa = '"+ EscapeText(toabacsi.Matoa) + "'";
                // Prefixing "0" turns a missing result into 0 and leaves a found id unchanged:
                // "57" becomes "057" and parses as 57.
                Int32 pIdToaBS = Convert.ToInt32("0"+GetOneValue(SQL, "idtoabs")?.ToString());
                

                 TableName = clsTableName.tbl_c_ctthuocbs;
                 string[] arrField2 = new string[] { "mahh", "soluong", "chidinh","idtoabs" };
                 NpgsqlTypes.NpgsqlDbType[] arrType2 = new NpgsqlTypes.NpgsqlDbType[]{
                                                 NpgsqlTypes.NpgsqlDbType.Varchar,  
                                                 NpgsqlTypes.NpgsqlDbType.Numeric, 
                                                 NpgsqlTypes.NpgsqlDbType.Varchar,
                                                 NpgsqlTypes.NpgsqlDbType.Integer
                 };

                foreach (DataRow row in toabacsi.Toabacsi.Rows)
                {
                    // pTrucTiep picks the source column for chidinh: the row's chidinh when true
                    // and its cachuong column when false, so the entity's table must have the
                    // chosen column.
                    if (pTrucTiep)
                    {
                        PgInsert(arrField2, arrType2, TableName, new object[]{row["mahh"], row["soluong"], 
                                                                                    row["chidinh"], pIdToaBS
                                                                                    }, trans);
                    }
                    else
                    {
                        PgInsert(arrField2, arrType2, TableName, new object[]{row["mahh"], row["soluong"],
                                                                                row["cachuong"], pIdToaBS
                                                                                }, trans);
                    }
                }
              
                trans.Commit();

               bRes = true;
              

            }
            catch (Exception ex)
            {
                // A failure at any step rolls back the header and every line written so far, then
                // rethrows.
                trans.Rollback();
                throw ex;
            }
            return bRes;
        }
        /// <summary>
        /// Updates the header found by manv and matoa, then replaces its lines for the looked-up
        /// idtoabs, all in one transaction. stt is not in the field list, so the header keeps its
        /// position.
        /// </summary>
        public bool Update(IEntity entity)
        {
            bool bRes = false;
            toabacsi = (DataAccess.Entity.ToaBacSi)entity;
            try
            {
                trans = bsConn.BeginTransaction();
                TableName = clsTableName.tbl_c_toabacsi;
                arrField = new string[] { "manv", "matoa", "ngayuong", "chedoan", "sinhhoat", "ghichu" };
                arrType = new NpgsqlTypes.NpgsqlDbType[]{NpgsqlTypes.NpgsqlDbType.Varchar,  
                                              NpgsqlTypes.NpgsqlDbType.Varchar, 
                                              NpgsqlTypes.NpgsqlDbType.Integer, 
                                              NpgsqlTypes.NpgsqlDbType.Varchar,
                                              NpgsqlTypes.NpgsqlDbType.Varchar,
                                              NpgsqlTypes.NpgsqlDbType.Varchar
                };
                PgUpdate(TableName, new string[]{"manv","matoa"}, arrField, arrType, new object[] { toabacsi.Manv, toabacsi.Matoa, toabacsi.Ngayuong,
                                                                     toabacsi.Chedoan, toabacsi.Sinhhoat, toabacsi.Ghichu}, trans);                                    


                string SQL = " select idtoabs from " + clsTableName.tbl_c_toabacsi + " where manv = '" + EscapeText(toabacsi.Manv) + "' and matoa = '" + EscapeText(toabacsi.Matoa) + "'";
                Int32 pIdToaBS = Convert.ToInt32("0"+GetOneValue(SQL, "idtoabs")?.ToString());
                

                 TableName = clsTableName.tbl_c_ctthuocbs;
                 // Deleting before reinserting makes the stored lines match the entity's rows
                 // exactly, and an empty table leaves the header with no lines. If no idtoabs was
                 // found, the id is 0 and both the delete and the inserts use 0.
                 PgDelete("idtoabs", TableName, pIdToaBS.ToString(), trans);
                 string[] arrField2 = new string[] { "mahh", "soluong", "chidinh", "idtoabs" };
                 NpgsqlTypes.NpgsqlDbType[] arrType2 = new NpgsqlTypes.NpgsqlDbType[]{
                                                 NpgsqlTypes.NpgsqlDbType.Varchar,  
                                                 NpgsqlTypes.NpgsqlDbType.Numeric, 
                                                 NpgsqlTypes.NpgsqlDbType.Varchar,
                                                 NpgsqlTypes.NpgsqlDbType.Integer
                 };

                foreach (DataRow row in toabacsi.Toabacsi.Rows)
                {
                    // Unlike Insert, this always takes the text from the row's chidinh column.
                    PgInsert(arrField2, arrType2, TableName, new object[]{row["mahh"], row["soluong"], 
                                                                    row["chidinh"], pIdToaBS 
                                                                    }, trans);
                }
              
                trans.Commit();
              

                bRes = true;


            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return bRes;
        }

        /// <summary>
        /// Works like Insert but also writes diengiai, noitru and khoaduoc, and always takes the
        /// line text from the chidinh column.
        /// </summary>
        public bool InsertToaMau(IEntity entity)
        {
            bool bRes = false;
            toabacsi = (DataAccess.Entity.ToaBacSi)entity;
            try
            {
                trans = bsConn.BeginTransaction();
                TableName = clsTableName.tbl_c_toabacsi;
                arrField = new string[] { "manv", "matoa", "ngayuong", "chedoan", "sinhhoat", "ghichu", "stt", "diengiai", "noitru","khoaduoc" };
                arrType = new NpgsqlTypes.NpgsqlDbType[]{NpgsqlTypes.NpgsqlDbType.Varchar,  
                                              NpgsqlTypes.NpgsqlDbType.Varchar, 
                                              NpgsqlTypes.NpgsqlDbType.Integer, 
                                              NpgsqlTypes.NpgsqlDbType.Varchar,
                                              NpgsqlTypes.NpgsqlDbType.Varchar,
                                              NpgsqlTypes.NpgsqlDbType.Varchar,
                                              NpgsqlTypes.NpgsqlDbType.Numeric,
                                              NpgsqlTypes.NpgsqlDbType.Varchar,
                                              NpgsqlTypes.NpgsqlDbType.Numeric,
                                              NpgsqlTypes.NpgsqlDbType.Numeric
                };
                // This method always stores noitru and khoaduoc as 1.
                Int32 pNoitru = 1;
                Int32 pKhoaduoc = 1;
                double fSTT = GetMaxStt(toabacsi.Manv) + 1;
                PgInsert(arrField, arrType, TableName, new object[]{toabacsi.Manv, toabacsi.Matoa, toabacsi.Ngayuong, 
                                                                     toabacsi.Chedoan, toabacsi.Sinhhoat, toabacsi.Ghichu, fSTT, toabacsi.Diengiai, pNoitru, pKhoaduoc}, trans); 

                // The new header is found again by manv and the stt it was just given rather than
                // by matoa; as max plus one, that stt was above every other row of the employee
                // when the maximum was read.
                string SQL = " select idtoabs from " + clsTableName.tbl_c_toabacsi + " where manv = '" + EscapeText(toabacsi.Manv) + "' and stt = "+fSTT.ToString();
                Int32 pIdToaBS = Convert.ToInt32("0" + GetOneValue(SQL, "idtoabs")?.ToString());

                TableName = clsTableName.tbl_c_ctthuocbs;
                 string[] arrField2 = new string[] { "mahh", "soluong", "chidinh","idtoabs" };
                 NpgsqlTypes.NpgsqlDbType[] arrType2 = new NpgsqlTypes.NpgsqlDbType[]{
                                                 NpgsqlTypes.NpgsqlDbType.Varchar,  
                                                 NpgsqlTypes.NpgsqlDbType.Numeric, 
                                                 NpgsqlTypes.NpgsqlDbType.Varchar,
                                                 NpgsqlTypes.NpgsqlDbType.Integer
                 };

                foreach (DataRow row in toabacsi.Toabacsi.Rows)
                {
                   
                        PgInsert(arrField2, arrType2, TableName, new object[]{row["mahh"], row["soluong"], 
                                                                                    row["chidinh"], pIdToaBS
                                                                                    }, trans);
                   
                }

                trans.Commit();

                bRes = true;


            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return bRes;
        }

         /// <summary>
         /// Updates the header identified by manv and the entity's Idtoabs, including matoa and
         /// diengiai, then deletes and reinserts its lines under that same Idtoabs without any
         /// lookup.
         /// </summary>
         public bool UpdateToaMau(IEntity entity)
        {
            bool bRes = false;
            toabacsi = (DataAccess.Entity.ToaBacSi)entity;
            try
            {
                trans = bsConn.BeginTransaction();
                TableName = clsTableName.tbl_c_toabacsi;
                arrField = new string[] { "manv", "idtoabs", "matoa", "ngayuong", "chedoan", "sinhhoat", "ghichu", "diengiai" };
                arrType = new NpgsqlTypes.NpgsqlDbType[]{NpgsqlTypes.NpgsqlDbType.Varchar,  
                                              NpgsqlTypes.NpgsqlDbType.Numeric, 
                                              NpgsqlTypes.NpgsqlDbType.Varchar, 
                                              NpgsqlTypes.NpgsqlDbType.Integer,
                                              NpgsqlTypes.NpgsqlDbType.Varchar,
                                              NpgsqlTypes.NpgsqlDbType.Varchar,
                                              NpgsqlTypes.NpgsqlDbType.Varchar,
                                              NpgsqlTypes.NpgsqlDbType.Varchar
                };
                PgUpdate(TableName, new string[] { "manv", "idtoabs" }, arrField, arrType, new object[] { toabacsi.Manv,toabacsi.Idtoabs ,toabacsi.Matoa, toabacsi.Ngayuong,
                                                                     toabacsi.Chedoan, toabacsi.Sinhhoat, toabacsi.Ghichu,toabacsi.Diengiai}, trans);
                TableName = clsTableName.tbl_c_ctthuocbs;
                // Lines are keyed by the Idtoabs the entity carries, so the entity must hold the
                // id of an existing header.
                PgDelete("idtoabs", TableName, toabacsi.Idtoabs.ToString(), trans);
                string[] arrField2 = new string[] { "mahh", "soluong", "chidinh", "idtoabs" };
                NpgsqlTypes.NpgsqlDbType[] arrType2 = new NpgsqlTypes.NpgsqlDbType[]{
                                                 NpgsqlTypes.NpgsqlDbType.Varchar,  
                                                 NpgsqlTypes.NpgsqlDbType.Numeric, 
                                                 NpgsqlTypes.NpgsqlDbType.Varchar,
                                                 NpgsqlTypes.NpgsqlDbType.Integer
                 };

                foreach (DataRow row in toabacsi.Toabacsi.Rows)
                {
                    PgInsert(arrField2, arrType2, TableName, new object[]{row["mahh"], row["soluong"], 
                                                                            row["chidinh"], toabacsi.Idtoabs
                                                                    }, trans);
                }


                trans.Commit();
                bRes = true;


            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return bRes;
        }
       
         /// <summary>
         /// Deletes the lines and then the header for the entity's Idtoabs in one transaction,
         /// lines first so none are left pointing at a removed header.
         /// </summary>
         public bool DeleteToaMau(IEntity entity)
        {
            bool bRes = false;
            toabacsi = (DataAccess.Entity.ToaBacSi)entity;
            try
            {
                trans = bsConn.BeginTransaction();
                PgDelete("idtoabs", clsTableName.tbl_c_ctthuocbs, toabacsi.Idtoabs.ToString(), trans);
                PgDelete("idtoabs", clsTableName.tbl_c_toabacsi, toabacsi.Idtoabs.ToString(), trans);
                trans.Commit();
                bRes = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return bRes;
        }

         /// <summary>
         /// Works like DeleteToaMau, but first looks up idtoabs from manv and matoa; with no match
         /// the id is 0 and both deletes target idtoabs 0.
         /// </summary>
         public bool Delete(IEntity entity)
         {
             bool bRes = false;
             toabacsi = (DataAccess.Entity.ToaBacSi)entity;
             try
             {
                 trans = bsConn.BeginTransaction();
                 string SQL = " select idtoabs from " + clsTableName.tbl_c_toabacsi + " where manv = '" + EscapeText(toabacsi.Manv) + "' and matoa = '" + EscapeText(toabacsi.Matoa) + "'";
                 Int32 pIdToaBS = Convert.ToInt32("0" + GetOneValue(SQL, "idtoabs")?.ToString());
                 PgDelete("idtoabs", clsTableName.tbl_c_ctthuocbs, pIdToaBS.ToString(), trans);
                 PgDelete("idtoabs", clsTableName.tbl_c_toabacsi, pIdToaBS.ToString(), trans);
                 trans.Commit();
                 bRes = true;
             }
             catch (Exception ex)
             {
                 trans.Rollback();
                 throw ex;
             }
             return bRes;
         }

        /// <summary>
        /// Swaps the stt of two of the employee's rows: pMaToaUp receives pSttDown and pMaToaDown
        /// receives pSttUp, through two UPDATE statements sent in one command. For example, pSttUp
        /// 3 and pSttDown 4 leave pMaToaUp at 4 and pMaToaDown at 3.
        /// </summary>
        public bool moveUpDown(string pManv,string pMaToaUp, int pSttUp,string pMaToaDown,int pSttDown)
         {
             bool bRes = false;
             try
             {
                 trans = bsConn.BeginTransaction();
                 string pSql = " UPDATE " + clsTableName.tbl_c_toabacsi
                              + " SET stt=:stt_up "
                              + "   WHERE manv =:manv "
                              + "     AND matoa =:matoa_up;";
                 pSql += " UPDATE " + clsTableName.tbl_c_toabacsi
                              + " SET stt=:stt_down "
                              + "   WHERE manv =:manv "
                              + "     AND matoa =:matoa_down;  ";
                 cmd = new NpgsqlCommand(pSql, bsConn);
                 cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pManv;
                 cmd.Parameters.Add(new NpgsqlParameter("matoa_up", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaToaUp;
                 cmd.Parameters.Add(new NpgsqlParameter("stt_up", NpgsqlTypes.NpgsqlDbType.Numeric)).Value = pSttDown;
                 cmd.Parameters.Add(new NpgsqlParameter("matoa_down", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaToaDown;
                 cmd.Parameters.Add(new NpgsqlParameter("stt_down", NpgsqlTypes.NpgsqlDbType.Numeric)).Value = pSttUp;

                 cmd.ExecuteNonQuery();
                 trans.Commit();

                 bRes = true;
             }
             catch (Exception ex)
             {
                 trans.Rollback();
                 throw ex;
             }
             return bRes;

         }

    }
}
