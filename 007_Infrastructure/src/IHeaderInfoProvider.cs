namespace Infrastructure
{
    /// <summary>
    /// 提供选项卡标题信息
    /// </summary>
    public interface IHeaderInfoProvider<T>
    {
        /// <summary>
        /// 标题信息
        /// </summary>
        T HeaderInfo { get; }
    }
}
