/*
 * Declares an IEntity type with no fields and an empty constructor.
 */
namespace DataAccess.Entity
{
    public class DmNhomICD : IEntity
    {
        public DmNhomICD()
        {
        }
    }
}
