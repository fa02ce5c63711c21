/*
 * Carries the fields of one accident report as plain properties with no change tracking. Text
 * fields start as empty strings and their getters trim trailing spaces, so a new object reads back
 * empty values. The int fields start at 0 and the date at null.
 */
using System;

namespace DataAccess.Entity
{
public class PhieuTaiNan : IEntity
{
        private String mabn = "";
        private String makb = "";
        private String maba = "";
        private int nghenghiep = 0;
        private int diadiem = 0;
        private int bophan = 0;
        private int nguyennhan = 0;
        private int dienbien = 0;
        private int xutri = 0;
        private String thangkt = "";
        private String namkt = "";
        private DateTime? ngaylap = null;

        public PhieuTaiNan()
          {
            
          }
        
	public String Mabn
	{
	   // TrimEnd has no null check, so assigning null to Mabn, Makb, Maba, Thangkt or Namkt makes
	   // the next read throw a NullReferenceException.
	   get { return mabn.TrimEnd(); }
	   set { mabn = value; }
	}
	public String Makb
	{
	   get { return makb.TrimEnd(); }
	   set { makb = value; }
	}
	public String Maba
	{
	   get { return maba.TrimEnd(); }
	   set { maba = value; }
	}
	/// <summary>
	/// The int fields are stored and returned exactly as given, with no range check.
	/// </summary>
	public int Nghenghiep
	{
	   get { return nghenghiep; }
	   set { nghenghiep = value; }
	}
	public int Diadiem
	{
	   get { return diadiem; }
	   set { diadiem = value; }
	}
	public int Bophan
	{
	   get { return bophan; }
	   set { bophan = value; }
	}
	public int Nguyennhan
	{
	   get { return nguyennhan; }
	   set { nguyennhan = value; }
	}
	public int Dienbien
	{
	   get { return dienbien; }
	   set { dienbien = value; }
	}
	public int Xutri
	{
	   get { return xutri; }
	   set { xutri = value; }
	}
	public String Thangkt
	{
	   get { return thangkt.TrimEnd(); }
	   set { thangkt = value; }
	}
	public String Namkt
	{
	   get { return namkt.TrimEnd(); }
	   set { namkt = value; }
	}
	public DateTime? Ngaylap
	{
	   get { return ngaylap; }
	   set { ngaylap = value; }
	}
}
}
