/*
 * Declares an IEntity type with no fields and an empty constructor.
 */
namespace DataAccess.Entity
{
    public class DmThuoc : IEntity
    {
        public DmThuoc()
        {
        }
    }
}
