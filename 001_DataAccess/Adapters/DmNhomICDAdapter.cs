/*
 * Reads every column of every row of the ICD group table into a DataTable through the inherited
 * GetTable.
 */
using System.Data;
using LibraryApp;
using Npgsql;
using NpgsqlTypes;

namespace DataAccess.Adapters
{
    public class DmNhomICDAdapter : PgFunctions,IAdapter
    {
        private DataTable dt;
        private clsTableName ClsTableName = new clsTableName();

        public DmNhomICDAdapter()
        {
            this.bsConn = ClsConnection.conn;
        }
        /// <summary>
        /// Any exception during the read is swallowed, and the caller receives null instead of a
        /// table.
        /// </summary>
        public DataTable GetData()
        {
            try
            {
                dt = new DataTable("dmnhomicd");
                dt = this.GetTable("SELECT * FROM " + ClsTableName.tbl_dmnhomicd);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        #region IAdapter Members

        public bool Insert(IEntity entity)
        {
            bool ok = false;
            return ok;
        }

        public bool Update(IEntity entity)
        {
            bool ok = false;
            return ok;
        }

        public bool Delete(IEntity entity)
        {
            bool ok = false;
            return ok;
        }

        #endregion
    }
}
