namespace Infrastructure.Interfaces
{
    /// <summary>
    /// 主区域视图（按视图名导出和查找）
    /// </summary>
    public interface IMainsView
    {
    }
}
