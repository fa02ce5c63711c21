using DataAccess.Adapter;
using DataAccess.Entity;

namespace BusinessLogic.Classes
{
	/// <summary>
	/// Summary description for BLCapSoCT.
	/// </summary>
	public class BLCapSoCT 
	{
		#region Khoi Tao Classes.		

		#region Khia Bao Bien Class.
		protected AdapterCapSoCT objAdapterCapSoCT = new AdapterCapSoCT();
		protected CapSoCT objCapSoCT = new CapSoCT();
		#endregion

		#region Khia Bao Quyen Truy Cap Class.
		/// <summary>
		/// GetSott and Update both read the CapSoCT held here, so set or fill capsoct before
		/// calling either one.
		/// </summary>
		public CapSoCT capsoct
		{
			get
			{
				return objCapSoCT;
			}
			set
			{
				objCapSoCT = value;
			}
		}
		#endregion

		#region Khia Bao Ham Tao Cua Class.
		public BLCapSoCT()
		{
		}
		#endregion
		#endregion

		#region Cac Ham SU dung

		/// <summary>
		/// Hàm lấy 1 CapSoCT.
		/// </summary>
		/// <returns>Gia tri tra ve.</returns>
		public object GetSott()
		{
			// The adapter's result comes back untyped as object, so callers must cast or convert
			// it themselves.
			return objAdapterCapSoCT.GetSott(objCapSoCT);
		}
		/// <summary>
		/// Hàm Update.
		/// </summary>
		public bool Update() 
		{
			return objAdapterCapSoCT.Update(objCapSoCT);
		}
		#endregion
	}
}
