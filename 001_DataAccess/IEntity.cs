namespace DataAccess
{
    /// <summary>
    /// Đánh dấu một dòng dữ liệu (entity) mà adapter cập nhật
    /// </summary>
    public interface IEntity
    {
    }
}
