/*
 * Forwards a status change for one pMaicd code to a PhacDoAdapter held by the instance, and
 * returns the adapter's boolean unchanged.
 */
using DataAccess.Adapters;

namespace BusinessLogic
{
    /// <summary>
    /// Summary description for PhacDo.
    /// </summary>
    public class PhacDo
    {
        #region Declare Var

        protected PhacDoAdapter objPhacDo = new PhacDoAdapter();

        #endregion Declare Var

        public bool Update(string pMaicd, int pTrangThai)
        {
            return objPhacDo.Update(pMaicd, pTrangThai);
        }
    }
}
