namespace Infrastructure
{
    /// <summary>
    /// 程序集信息
    /// </summary>
    public class GetAllAssembly
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string Copyright { get; set; }

        public string Version { get; set; }
    }
}
