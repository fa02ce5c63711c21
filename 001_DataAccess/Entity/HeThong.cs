/*
 * Declares an IEntity type with no fields and an empty constructor.
 */
namespace DataAccess.Entity
{
    public class HeThong : IEntity
    {
        public HeThong()
        {
        }
    }
}
