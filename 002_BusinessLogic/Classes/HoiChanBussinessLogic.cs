/*
 * Holds one HoiChan entity, exposed through the hoichan property, and saves it through a
 * HoiChanAdapter. Callers fill or assign the entity first, then call Insert or Update. Both pass
 * the current object and return the adapter's bool.
 */
using DataAccess;
using DataAccess.Adapter;
using DataAccess.Entity;

namespace BusinessLogic.Classes
{
    public class HoiChanBussinessLogic
    {
        protected HoiChanAdapter objHoiChanAdapter = new HoiChanAdapter();
        /// <summary>
        /// Starts as a new HoiChan, so calling Insert or Update before assigning hoichan sends that
        /// default object. The setter accepts null, and null would then be passed on.
        /// </summary>
        protected HoiChan objHoiChan = new HoiChan();

        public HoiChan hoichan
        {
            set { objHoiChan = value; }
            get { return objHoiChan; }
        }
        public bool Insert()
        {
            return objHoiChanAdapter.Insert(objHoiChan);
        }
        public bool Update()
        {
            return objHoiChanAdapter.Update(objHoiChan);
        }
    }
}
