/*
 * Forwards every call to a ChonICDAdapter created without arguments in the constructor, returning
 * its DataTables, Hashtables, ArrayList and bools unchanged. Since the adapter gets no settings
 * from here, every instance is built the same way, and no method checks arguments or catches
 * exceptions.
 */
using DataAccess.Adapter;
using System.Collections;
using System.Data;

namespace BusinessLogic.Classes
{
    public class ChonICD
    {
        /// <summary>
        /// Created once and never replaced, so all calls on an instance share it.
        /// </summary>
        private ChonICDAdapter objChonICDAdapter;

        public ChonICD()
        {
            objChonICDAdapter = new ChonICDAdapter();
        }
        public Hashtable GetBSTruc(string pTenMay, string pMoDule)
        {
            return objChonICDAdapter.GetBSTruc(pTenMay, pMoDule);
        }
        public Hashtable GetChiTietTaiKhoan(string pTaiKhoan)
        {
            return objChonICDAdapter.GetChiTietTaiKhoan(pTaiKhoan);
        }
        public DataTable GetNhomICD()
        {
            return objChonICDAdapter.GetNhomICD();
        }
        public DataTable GetDMPLBenh()
        {
            return objChonICDAdapter.GetDMPLBenh();
        }
        public DataTable GetDMICD(string pMaKhoa)
        {
            return objChonICDAdapter.GetDMICD(pMaKhoa);
        }
        public DataTable GetDMICD_PLBenh(string pMaPL)
        {
            return objChonICDAdapter.GetDMICD_PLBenh( pMaPL);
        }
        public DataTable GetICDBacSi(string pMaNV)
        {
            return objChonICDAdapter.GetICDBacSi(pMaNV);
        }
        public DataTable GetICDChuyenKhoa(string pMaDV)
        {
            return objChonICDAdapter.GetICDChuyenKhoa(pMaDV);
        }
        public DataTable GetICDPLBenh(string pMaDV, string pMaPL)
        {
            return objChonICDAdapter.GetICDPLBenh(pMaDV, pMaPL);
        }
        /// <summary>
        /// The ArrayList is untyped, so callers must cast its entries.
        /// </summary>
        public ArrayList GetTenBacSi(string pMaBacSi)
        {
            return objChonICDAdapter.GetTenBacSi(pMaBacSi);
        }
        /// <summary>
        /// Update, UpdateICDPLBenh and Delete report the adapter's bool as is; this class adds no
        /// other signal of success or failure.
        /// </summary>
        public bool Update(DataTable pTable, string pMaDV)
        {
            return objChonICDAdapter.Update(pTable, pMaDV);
        }
        public bool UpdateICDPLBenh(DataTable pTable, string pMaDV,string pMaPL)
        {
            return objChonICDAdapter.UpdateICDPLBenh(pTable, pMaDV,pMaPL);
        }
        public bool Delete(string pMaDV)
        {
            return objChonICDAdapter.Delete(pMaDV);
        }
        /// <summary>
        /// manv and password are forwarded unchanged; this method neither transforms nor keeps them
        /// and only returns the adapter's bool.
        /// </summary>
        public bool CheckPassWord(string manv, string password)
        {
            return objChonICDAdapter.CheckPassWord(manv, password);
        }
    }
}
