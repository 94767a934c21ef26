namespace Infrastructure
{
    /// <summary>
    /// 分组类型（低/中/高三组）。各处用不同的名称称呼同一组，同一组的名称取同一个值：
    /// 字典用一组名称建键、用另一组名称读写（如以 L/M/H 建键、按 LowThanTen/TenToTen/MoreThanTen 写入、
    /// 按 Low/Mid/High 分支显示），所以名称不同、值相同。
    /// </summary>
    public enum ShortType
    {
        /// <summary>
        /// 低（第一组，值为 0：只显示键为 0 的分组时显示的就是这一组）
        /// </summary>
        Low = 0,
        L = Low,
        LowThanTen = Low,
        Type1 = Low,
        upwardTrend = Low,
        低见性 = Low,
        Big = Low,

        /// <summary>
        /// 中（第二组）
        /// </summary>
        Mid = 1,
        M = Mid,
        TenToTen = Mid,
        Type2 = Mid,
        downwardTrend = Mid,
        中见性 = Mid,
        Small = Mid,
        Crest = Mid,

        /// <summary>
        /// 高（第三组，也是没有算出类型时的默认值）
        /// </summary>
        High = 2,
        H = High,
        MoreThanTen = High,
        Type3 = High,
        nothingTrend = High,
        高见性 = High,
        No = High,
        Obscilation = High
    }
}
