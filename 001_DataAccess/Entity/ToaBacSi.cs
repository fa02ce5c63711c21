/*
 * Holds one doctor prescription header, its two int fields and a DataTable reference, as plain
 * properties without change tracking. Strings start empty. Manv, Chedoan, Sinhhoat and Ghichu are
 * trimmed on read, while Matoa and Diengiai are returned as stored.
 */
using System;
using System.Data;

namespace DataAccess.Entity
{
public class ToaBacSi : IEntity
{
        private String manv = "";
        private String matoa = "";
        private String diengiai = "";
        private int ngayuong = 0;
        private String chedoan = "";
        private String sinhhoat = "";
        private String ghichu = "";
        private int idtoabs = 0;
        private int stt = 0;
        private DataTable toabacsi;

        public ToaBacSi()
          {
            
          }
        
	public String Manv
	{
	   // There is no null check: if manv, chedoan, sinhhoat or ghichu is set to null, its getter
	   // throws.
	   get { return manv.TrimEnd(); }
	   set { manv = value; }
	}
	public String Matoa
	{
	   get { return matoa; }
	   set { matoa = value; }
	}
	public String Diengiai
	{
	   get { return diengiai; }
	   set { diengiai = value; }
	}
	public int Ngayuong
	{
	   get { return ngayuong; }
	   set { ngayuong = value; }
	}
	public String Chedoan
	{
	   get { return chedoan.TrimEnd(); }
	   set { chedoan = value; }
	}
	public String Sinhhoat
	{
	   get { return sinhhoat.TrimEnd(); }
	   set { sinhhoat = value; }
	}
	public String Ghichu
	{
	   get { return ghichu.TrimEnd(); }
	   set { ghichu = value; }
	}
	public int Idtoabs
	{
	   get { return idtoabs; }
	   set { idtoabs = value; }
	}

	public int Stt
	{
	   get { return stt; }
	   set { stt = value; }
	}

    /// <summary>
    /// Holds whatever table the caller assigns and starts as null; nothing in this class fills it.
    /// </summary>
    public DataTable Toabacsi
    {
        get { return toabacsi; }
        set { toabacsi = value; }
    }
}
}
