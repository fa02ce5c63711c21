/*
 * Prints the parameters and server time reported by HeThong, whether Systems finds a table named
 * "nhatky", and then the rows NhatKy returns for the current day.
 */
using System;
using System.Collections;
using System.Data;
using BusinessLogic;
using BusinessLogic.Classes;

namespace Example
{
    /// <summary>
    /// Opens dbhospital from the "dbhospital" setting in App.config and calls jobs 1-3.
    /// </summary>
    class Program
    {
        static void Main()
        {
            HeThong heThong = new HeThong();
            Console.WriteLine("System parameters:");
            // Each item is cast to DictionaryEntry, so any other item type from GetSystem throws
            // InvalidCastException.
            foreach (DictionaryEntry ts in heThong.GetSystem())
                Console.WriteLine("  " + ts.Key + " = " + ts.Value);
            Console.WriteLine("Server time: " + heThong.GetTimeSystem());

            Systems systems = new Systems();
            Console.WriteLine("Table nhatky exists: " + systems.checkTableName("nhatky"));

            // The "yyyyMMdd" text parses to year*10000 + month*100 + day, and it is passed as both
            // GetNhatKy arguments.
            int today = Int32.Parse(DateTime.Now.ToString("yyyyMMdd"));
            DataTable log = new NhatKy(DateTime.Now.ToString("MM"), DateTime.Now.ToString("MM"), DateTime.Now.ToString("yyyy"), "", "").GetNhatKy(today, today);
            Console.WriteLine("Log rows today: " + log.Rows.Count);
            foreach (DataRow r in log.Rows)
                Console.WriteLine("  " + r["ngaygio"] + " " + r["taikhoan"] + ": " + r["noidung"]);
        }
    }
}
