/*
 * Holds one protocol prescription header as plain properties plus a DataTable reference, with no
 * change tracking. Every string property is trimmed of trailing spaces on read.
 */
using System;
using System.Data;

namespace DataAccess.Entity
{
public class ToaPhacDo : IEntity
{	
    private String matoa = "";
    private String tentoa = "";
    private String diengiai = "";
    private int ngayuong = 0;
    private String chedoan = "";
    private String sinhhoat = "";
    private String ghichu = "";
    private DataTable toathuoc;

	public ToaPhacDo()
	{
	}
	
	public String Matoa
	{
	   // Strings start as empty text; assigning null makes the trimming getter throw.
	   get { return matoa.TrimEnd(); }
	   set { matoa = value; }
	}
	public String Tentoa
	{
	   get { return tentoa.TrimEnd(); }
	   set { tentoa = value; }
	}
	public String Diengiai
	{
	   get { return diengiai.TrimEnd(); }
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

    /// <summary>
    /// Starts as null until a caller assigns a table.
    /// </summary>
    public DataTable Toathuoc
    {
        get { return toathuoc; }
        set { toathuoc = value; }
    }
}
}
