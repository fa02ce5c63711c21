/*
 * A thin facade that creates one SystemsAdapter per instance and forwards each call to it,
 * returning the adapter's result unchanged, including the table and column existence checks.
 */
using DataAccess.Adapter;

using System.Collections;

 

namespace BusinessLogic.Classes
{
    public class Systems
    {
        SystemsAdapter objSystemAdapter;

        public Systems()
        {
            objSystemAdapter = new SystemsAdapter();
        }

        public object getDateTimeSystem()
        {
            return this.objSystemAdapter.getDateTimeSystem();
        }

        public Hashtable checkColumName(string tableName, string columnName)
        {
            return this.objSystemAdapter.checkColumName(tableName, columnName);
        }

        /// <summary>
        /// The order here is column, table, database, the reverse of checkColumName, which takes
        /// the table name first.
        /// </summary>
        public bool checkColunm(string pCol,string pTable,string pDatabase)
        {
            return this.objSystemAdapter.CheckColumn(pCol,pTable,pDatabase);
        }

        public bool checkTableName(string tableName)
        {
            return this.objSystemAdapter.checkTableName(tableName);
        }
    }

  
}
