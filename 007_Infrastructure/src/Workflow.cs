namespace Infrastructure
{
    /// <summary>
    /// 单据流程状态（与数据库 status 字段的取值一致）
    /// </summary>
    public static class Workflow
    {
        /// <summary>
        /// 保存
        /// </summary>
        public const string S = "S";

        /// <summary>
        /// 生效
        /// </summary>
        public const string L = "L";

        /// <summary>
        /// 草稿
        /// </summary>
        public const string D = "D";

        /// <summary>
        /// 完成
        /// </summary>
        public const string F = "F";
    }
}
