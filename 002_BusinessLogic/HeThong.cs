using System.Collections;
using DataAccess.Adapter;
using DataAccess.Entity;
namespace BusinessLogic
{
	/// <summary>
	/// Summary description for HeThong.
	/// </summary>
	public class HeThong
	{
		public HeThong()
		{
		}
		#region PHAN TRUONG KHAI BAO

		/// <summary>
		/// The entity type shares this class's name, so it is written in full as
		/// DataAccess.Entity.HeThong.
		/// </summary>
		protected HeThongAdapter objSystemAdapter = new HeThongAdapter();
		protected DataAccess.Entity.HeThong objSystem = new DataAccess.Entity.HeThong();

		public DataAccess.Entity.HeThong system
		{
			get
			{
				return objSystem;
			}
			set
			{
				objSystem = value;
			}
		}
		#endregion

		#region  PUBLIC PROCEDURES DEFINE
		//------------------------------------------------------------------
		//
		// Ten ham:		GetSystem()
		//		
		// Gia tri tra ve:	1 HashTable 
		//		
		// Mo ta:			Lay cac tham so, gia tri he thong
		//-------------------------------------------------------------------
		public Hashtable GetSystem()
		{
			return objSystemAdapter.GetSystem();
		}
		/// <summary>
		/// The result is untyped object, so callers must convert it to a time value themselves.
		/// </summary>
		public object GetTimeSystem()
		{
			return objSystemAdapter.GetTimeSystem();
		}
		#endregion
	}
}
