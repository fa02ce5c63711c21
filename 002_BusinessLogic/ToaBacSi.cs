/*
 * Wraps ToaBacSiAdapter around one ToaBacSi entity kept by the instance. Insert, Update, Delete
 * and their ToaMau variants send that entity as it stands, so callers set it through the toabacsi
 * property first. The getter returns the same reference, so edits made through it change what the
 * next write sends. GetToaMau, GetToaPhacDo and moveUpDown ignore the entity and use only their
 * arguments. Results come back unchanged.
 */
using DataAccess.Adapters;
using System.Data;
namespace BusinessLogic
{
    /// <summary>
    /// Summary description for ToaBacSi.
    /// </summary>
    public class ToaBacSi
    {
        #region Khia bao bien:
        protected ToaBacSiAdapter objToaBacSiAdapter = new ToaBacSiAdapter();
        protected DataAccess.Entity.ToaBacSi objToaBacSi = new DataAccess.Entity.ToaBacSi();
        #endregion

        #region Thiet lap Property
        public DataAccess.Entity.ToaBacSi toabacsi
        {
            get
            {
                return objToaBacSi;
            }
            set
            {
                objToaBacSi = value;
            }
        }
        #endregion
        #region Ham khoi tao mac dinh:
        public ToaBacSi()
        {

        }
        #endregion
       
        public DataTable GetToaMau(string pManv, int pNoiTru, int pKhoaDuoc, int pTheoBS)
        {
            return objToaBacSiAdapter.GetToaMau(pManv, pNoiTru, pKhoaDuoc, pTheoBS);
        }
        public DataTable GetToaPhacDo(string pManv)
        {
            return objToaBacSiAdapter.GetToaPhacDo(pManv);
        }
        public bool InsertToaMau()
        {
            return objToaBacSiAdapter.InsertToaMau(objToaBacSi);
        }
        public bool UpdateToaMau()
        {
            return objToaBacSiAdapter.UpdateToaMau(objToaBacSi);
        }
        /// <summary>
        /// pTrucTiep is forwarded alongside the entity, and the adapter decides what it changes.
        /// </summary>
        public bool Insert(bool pTrucTiep)
        {
            return objToaBacSiAdapter.Insert(objToaBacSi, pTrucTiep);
        }
        public bool Update()
        {
            return objToaBacSiAdapter.Update(objToaBacSi);
        }
        public bool DeleteToaMau()
        {
            return objToaBacSiAdapter.DeleteToaMau(objToaBacSi);
        }
        public bool Delete()
        {
            return objToaBacSiAdapter.Delete(objToaBacSi);
        }
        /// <summary>
        /// Both entries' codes and their pSttUp and pSttDown values are passed as given; none are
        /// checked here.
        /// </summary>
        public bool moveUpDown(string pManv, string pMaToaUp, int pSttUp, string pMaToaDown, int pSttDown)
        {
            return objToaBacSiAdapter.moveUpDown(pManv, pMaToaUp, pSttUp, pMaToaDown, pSttDown);
        }
    }
}
