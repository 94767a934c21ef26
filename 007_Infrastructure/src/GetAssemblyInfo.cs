using System.Reflection;
using Infrastructure;

/// <summary>
/// 读取主程序的程序集信息
/// </summary>
public static class GetAssemblyInfo
{
    public static GetAllAssembly LoadAssembly()
    {
        Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
        return new GetAllAssembly
        {
            Title = assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title,
            Description = assembly.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description,
            Copyright = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright,
            Version = assembly.GetName().Version.ToString()
        };
    }
}
