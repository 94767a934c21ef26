namespace Infrastructure
{
    /// <summary>
    /// 单位信息
    /// </summary>
    public class OrganizationInfo
    {
    }
}
