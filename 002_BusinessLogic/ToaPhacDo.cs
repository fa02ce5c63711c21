using DataAccess.Adapters;
using System.Data;
namespace BusinessLogic
{
	/// <summary>
	/// Summary description for ToaPhacDo.
	/// </summary>
	public class ToaPhacDo
	{
		#region Khia bao bien:
		protected ToaPhacDoAdapter objToaPhacDoAdapter = new ToaPhacDoAdapter();
		/// <summary>
		/// The entity is qualified in full because it shares this class's name.
		/// </summary>
		protected DataAccess.Entity.ToaPhacDo objToaPhacDo = new DataAccess.Entity.ToaPhacDo();
		#endregion

		#region Thiet lap Property
		/// <summary>
		/// Insert, Update and Delete all use the ToaPhacDo held here when called, so set or fill it
		/// before calling any of them.
		/// </summary>
		public DataAccess.Entity.ToaPhacDo toaphacdo
		{
			get
			{
				return objToaPhacDo;
			}
			set
			{
				objToaPhacDo = value;
			}
		}
		#endregion
		#region Ham khoi tao mac dinh:
		public ToaPhacDo()
		{

		}
		#endregion
		#region Cac ham muc dich sua:
		/// <summary>
		/// Lay phac do
		/// </summary>
		public DataTable GetPhacDo()
		{
			return objToaPhacDoAdapter.GetPhacDo();
		}
		/// <summary>
		/// thuoc toa phac do
		/// </summary>
		public DataTable GetThuocToaPhatDo(string pMaToa)
		{
			return objToaPhacDoAdapter.GetThuocToaPhatDo(pMaToa);
		}
		/// <summary>
		/// lay ds phac do theo bac si
		/// </summary>
		public DataTable GetPhacDoBacSi(string pManv)
		{
			return objToaPhacDoAdapter.GetPhacDoBacSi(pManv);
		}
		/// <summary>
		/// lay danh sach toa mau theo ma bac si
		/// </summary>
		public DataTable GetToaMauBacSi(string pManv)
		{
			return objToaPhacDoAdapter.GetToaMauBacSi(pManv);
		}
		/// <summary>
		/// Lay phac do hien thi cho  phia benh nhan
		/// </summary>
		public DataTable GetPhacDoView()
		{
			return objToaPhacDoAdapter.GetPhacDoView();
		}
		/// <summary>
		/// Ham lay toa phac do lon nhat
		/// </summary>
		/// <param name="pTienTo">tien to</param>
		/// <param name="pLength">chieu dai chuoi</param>
		/// <returns>toa phac do moi</returns>
		public string GetMaToa(string pTienTo, int pLength)
		{
			return objToaPhacDoAdapter.GetMaToa(pTienTo, pLength);
		}
		/// <summary>
		/// Insert phac do
		/// </summary>
		public bool Insert()
		{
			return objToaPhacDoAdapter.Insert(objToaPhacDo);
		}
		/// <summary>
		/// Update Phac do
		/// </summary>
		public bool Update()
		{
			return objToaPhacDoAdapter.Update(objToaPhacDo);
		}
		/// <summary>
		/// Xoa phac do
		/// </summary>
		public bool Delete()
		{
			return objToaPhacDoAdapter.Delete(objToaPhacDo);
		}
		#endregion
	}
}
