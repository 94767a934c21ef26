/*
 * Appends timestamped messages to error.log in the application's base directory, and wraps a few
 * whole-file read, write and delete calls.
 */
using System;
using System.IO;

namespace Infrastructure
{
    /// <summary>
    /// 错误输出与日志文件
    /// </summary>
    public static class ExErrorOut
    {
        /// <summary>
        /// 错误日志文件
        /// </summary>
        public static string ErrorLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "error.log");

        /// <summary>
        /// 记录异常
        /// </summary>
        public static void HandleException(string message)
        {
            try
            {
                // Each call opens, appends and closes the file, creating it if missing; only
                // IOException is swallowed, so errors such as UnauthorizedAccessException still
                // propagate.
                File.AppendAllText(ErrorLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        public static void FileDelete(string path)
        {
            // Deleting a file that does not exist does nothing.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// 读文件
        /// </summary>
        public static string FileRead(string path)
        {
            // Throws when the file is missing; the encoding comes from a byte order mark,
            // otherwise UTF-8.
            return File.ReadAllText(path);
        }

        /// <summary>
        /// 写文件
        /// </summary>
        public static void FileWrite(string content, string path)
        {
            // Overwrites any existing file and does not create missing directories.
            File.WriteAllText(path, content);
        }
    }
}
