using System.Data;
using LibraryApp;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>Rows that a test makes, on the library's own connection.</summary>
    static class Db
    {
        public static void Exec(string sql)
        {
            using (var cmd = new NpgsqlCommand(sql, ClsConnection.conn))
                cmd.ExecuteNonQuery();
        }

        public static object Scalar(string sql)
        {
            using (var cmd = new NpgsqlCommand(sql, ClsConnection.conn))
                return cmd.ExecuteScalar();
        }
    }
}
