namespace Infrastructure
{
    /// <summary>
    /// 是/否（名称即保存的文字）
    /// </summary>
    public enum BoolType
    {
        是,
        否
    }
}
