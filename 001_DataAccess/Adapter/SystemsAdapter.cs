/*
 * Answers small questions about the database through the inherited GetOneRow and
 * GetDateTimeSystem. It can return the server's current time, or check whether a table or a table
 * column exists by looking it up in information_schema.
 */
using System;
using System.Collections;
using Npgsql;
using NpgsqlTypes;

namespace DataAccess.Adapter
{
    public class SystemsAdapter : PgFunctions
    {
        public SystemsAdapter()
        {
            bsConn = LibraryApp.ClsConnection.conn;
        }
        /// <summary>
        /// Hàm lấy thời gian của hệ thống
        /// </summary>
        /// <returns></returns>
        public object getDateTimeSystem()
        {
            return GetDateTimeSystem();
        }

        /// <summary>
        /// Hàm kiểm tra tồn tại của tên cột trong Table
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public Hashtable checkColumName(string tableName, string columnName)
        {
            Hashtable hashTable= new Hashtable();
            string strSql = "";
            try
            {
                strSql += " SELECT column_name  ";
                strSql += " FROM information_schema.columns ";

                // No schema filter is applied, so a same-named table in any schema counts. Names
                // are compared as exact text, so the case must match the stored name. The caller
                // gets the row Hashtable and tests it for entries itself.
                strSql += " WHERE table_name = '" + (tableName ?? "").Replace("'", "''") + "' AND column_name = '" + (columnName ?? "").Replace("'", "''") + "'";

                hashTable = GetOneRow(strSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return hashTable;
        }

        public bool checkTableName(string tableName)
        {
            Hashtable hashTable = new Hashtable();
            bool result = false;
            string strSql = "";
            try
            {
                strSql += " SELECT table_name  ";
                strSql += " FROM information_schema.tables ";
                strSql += " WHERE table_name = '" + (tableName ?? "").Replace("'", "''") + "'";

                hashTable = GetOneRow(strSql);
                // Any returned row means the table exists; an empty result leaves result false.
                if (hashTable.Count > 0) result = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }


    }
}
