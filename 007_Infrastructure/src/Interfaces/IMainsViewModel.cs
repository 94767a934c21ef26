namespace Infrastructure.Interfaces
{
    /// <summary>
    /// 主区域视图模型
    /// </summary>
    public interface IMainsViewModel
    {
    }
}
