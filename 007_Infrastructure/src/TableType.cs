namespace Infrastructure
{
    /// <summary>
    /// 台账类型
    /// </summary>
    public enum TableType
    {
        实物台账,
        工作台账
    }
}
