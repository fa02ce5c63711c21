using System.Windows.Forms;
using LibraryApp;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>Rows that a test makes, on the library's own connection.</summary>
    static class Db
    {
        /// <summary>
        /// Every test shares ClsConnection.conn and reseeds the same tables, which is why parallel
        /// test runs are disabled.
        /// </summary>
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

        /// <summary>Answers the next message box that opens (OK, Yes or No) and counts it.</summary>
        public static int Boxes;

        /// <summary>
        /// Call this before the code that shows the box. A WinForms timer ticks only while a
        /// message loop runs, and the modal box supplies that loop. Every 50 ms the timer answers
        /// the first open form and then stops; if no form ever opens, it keeps running.
        /// </summary>
        public static void Answer(DialogResult answer)
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    timer.Stop();
                    Boxes++;
                    f.DialogResult = answer;
                    return;
                }
            };
            timer.Start();
        }
    }
}
