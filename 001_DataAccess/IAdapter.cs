namespace DataAccess
{
    /// <summary>
    /// Single-method contract for persisting an entity; callers must check the returned bool.
    /// </summary>
    public interface IAdapter
    {
        /// <summary>
        /// cap nhat CSDL
        /// </summary>
        /// <returns>tra ve true neu thuc hien thanh cong</returns>
        bool Update(IEntity entity);

    }
}
