namespace Infrastructure
{
    /// <summary>
    /// 缓存帮助类
    /// </summary>
    public class CacheHelper
    {
    }
}
