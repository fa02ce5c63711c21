/*
 * Thin pass-through to one Cls_TMOAdapter created with the object: GetCLS_TMO hands its five
 * arguments over unchanged, in order, and returns the adapter's DataTable.
 */
namespace BusinessLogic.Classes
{
    using DataAccess.Adapter;
    using System.Data ;

    public class CLs_TMO
    {
        private Cls_TMOAdapter objCls_TMOAdapter = new Cls_TMOAdapter();
        #region Methods

        public DataTable GetCLS_TMO(int pTuNgay, int pDenNgay, string pMaDV, string pThangKT, string pNamKT)
        {
            return this.objCls_TMOAdapter.GetCLS_TMO(pTuNgay, pDenNgay, pMaDV, pThangKT, pNamKT);
        }
        #endregion
    }
}
