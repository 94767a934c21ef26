/*
 * File helpers: a single-file open dialog, and a save routine that creates the target folder,
 * writes the bytes and optionally opens the file with its associated program. A set of extension
 * tests all go through one case-insensitive matcher.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace Infrastructure
{
    /// <summary>
    /// 文件帮助类：选择文件、保存文件、按扩展名判断文件类型
    /// </summary>
    public static class FileHeader
    {
        /// <summary>
        /// 打开文件选择框，返回所选文件的路径；取消时返回空字符串
        /// </summary>
        public static string OpenDocument()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = "选择文件";
            dialog.Multiselect = false;
            dialog.CheckFileExists = true;
            // ShowDialog returns a nullable bool; anything but true, such as cancel, yields an
            // empty string, so callers check for empty rather than null.
            return dialog.ShowDialog() == true ? dialog.FileName : "";
        }

        /// <summary>
        /// 把文件内容写到本地路径（目录不存在时先建目录）
        /// </summary>
        /// <param name="path">本地路径</param>
        /// <param name="data">文件内容</param>
        /// <param name="isSilent">true：只写文件；false：写完后用系统默认程序打开</param>
        public static void SaveDocument(string path, byte[] data, bool isSilent = false)
        {
            // GetFullPath resolves a relative path against the current directory, so a bare file
            // name yields that directory, which already exists.
            string directory = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            // WriteAllBytes overwrites a file that already exists.
            File.WriteAllBytes(path, data);
            if (!isSilent)
            {
                try
                {
                    // Starting a process from a file path opens the file with the program
                    // associated with its extension.
                    Process.Start(path);
                }
                catch (Exception ex)
                {
                    // 文件已保存；没有能打开它的程序时只记日志
                    ExErrorOut.HandleException(ex.Message);
                }
            }
        }

        /// <summary>
        /// 是否 Word 文件
        /// </summary>
        public static bool IsWord(string fileName)
        {
            // Example: "report.DOCX" counts as Word because the match ignores case.
            return HasExtension(fileName, ".doc", ".docx", ".rtf");
        }

        /// <summary>
        /// 是否 Excel 文件
        /// </summary>
        public static bool IsExcel(string fileName)
        {
            return HasExtension(fileName, ".xls", ".xlsx");
        }

        /// <summary>
        /// 是否 PDF 文件
        /// </summary>
        public static bool IsPdf(string fileName)
        {
            return HasExtension(fileName, ".pdf");
        }

        /// <summary>
        /// 是否 CAD 图纸（dwg）文件
        /// </summary>
        public static bool IsDwg(string fileName)
        {
            return HasExtension(fileName, ".dwg");
        }

        /// <summary>
        /// 是否压缩文件
        /// </summary>
        public static bool IsZip(string fileName)
        {
            // Only the last extension counts, so "a.tar.gz" is not matched by this list.
            return HasExtension(fileName, ".zip", ".rar", ".7z");
        }

        private static bool HasExtension(string fileName, params string[] extensions)
        {
            // Null, empty or whitespace names never match any type.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return false;
            }
            // GetExtension includes the leading dot and returns empty for a name without one,
            // which matches none of the dotted entries.
            string extension = Path.GetExtension(fileName);
            foreach (string e in extensions)
            {
                // OrdinalIgnoreCase compares characters without culture rules.
                if (string.Equals(extension, e, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
