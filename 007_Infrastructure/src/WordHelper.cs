using System;
using System.IO;
using Microsoft.Office.Interop.Word;

namespace Infrastructure
{
    /// <summary>
    /// Word 文档操作：打开文档，在末尾写入文字和图片，另存为 RTF 或 XPS
    /// </summary>
    public class WordHelper
    {
        private Application wordApp;
        private Document wordDoc;

        /// <summary>
        /// RTF 文件
        /// </summary>
        private string rtfFile;

        /// <summary>
        /// XPS 文件
        /// </summary>
        private string xpsFile;

        /// <summary>
        /// 第二个文件是 .xps 时：打开 wordFile，SaveAsXps 写出该 XPS；
        /// 否则第二个文件是模板：以模板内容开始，SaveAsRTF 写到 wordFile
        /// </summary>
        /// <param name="wordFile">Word 文件</param>
        /// <param name="templateOrXpsFile">模板文件或 XPS 文件</param>
        public WordHelper(string wordFile, string templateOrXpsFile)
        {
            bool toXps = string.Equals(Path.GetExtension(templateOrXpsFile), ".xps", StringComparison.OrdinalIgnoreCase);
            rtfFile = wordFile;
            xpsFile = toXps ? templateOrXpsFile : Path.ChangeExtension(wordFile, ".xps");

            wordApp = new Application();
            wordApp.Visible = false;
            wordDoc = wordApp.Documents.Open(FileName: toXps ? wordFile : templateOrXpsFile, ReadOnly: true, Visible: false);
        }

        /// <summary>
        /// 清空文档
        /// </summary>
        public void clearAll()
        {
            wordDoc.Content.Delete();
        }

        /// <summary>
        /// 移到最后一行
        /// </summary>
        public void gotoLastLine()
        {
            wordApp.Selection.GoTo(What: WdGoToItem.wdGoToLine, Which: WdGoToDirection.wdGoToLast);
        }

        /// <summary>
        /// 移到行尾最后一个字符
        /// </summary>
        public void gotoLastCharacter()
        {
            wordApp.Selection.EndKey(Unit: WdUnits.wdLine);
        }

        /// <summary>
        /// 插入一段文字
        /// </summary>
        /// <param name="text">文字</param>
        /// <param name="fontSize">字号</param>
        /// <param name="color">颜色</param>
        /// <param name="bold">1 粗体，0 常规</param>
        /// <param name="fontName">字体</param>
        /// <param name="alignment">对齐方式</param>
        public void InsertText(string text, int fontSize, WdColor color, int bold, string fontName, WdParagraphAlignment alignment)
        {
            Selection selection = wordApp.Selection;
            selection.Font.Size = fontSize;
            selection.Font.Color = color;
            selection.Font.Bold = bold;
            selection.Font.Name = fontName;
            selection.ParagraphFormat.Alignment = alignment;
            selection.TypeText(text);
            selection.TypeParagraph();
        }

        /// <summary>
        /// 插入一张图片（宽高为磅）
        /// </summary>
        /// <param name="fileName">图片文件</param>
        /// <param name="width">宽</param>
        /// <param name="height">高</param>
        public void InsertPicture(string fileName, float width, float height)
        {
            InlineShape picture = wordApp.Selection.InlineShapes.AddPicture(FileName: fileName, LinkToFile: false, SaveWithDocument: true);
            picture.Width = width;
            picture.Height = height;
            wordApp.Selection.EndKey(Unit: WdUnits.wdStory);
            wordApp.Selection.TypeParagraph();
        }

        /// <summary>
        /// 另存为 RTF 并关闭 Word
        /// </summary>
        public void SaveAsRTF()
        {
            wordDoc.SaveAs2(FileName: rtfFile, FileFormat: WdSaveFormat.wdFormatRTF);
            Quit();
        }

        /// <summary>
        /// 另存为 XPS 并关闭 Word
        /// </summary>
        public void SaveAsXps()
        {
            wordDoc.SaveAs2(FileName: xpsFile, FileFormat: WdSaveFormat.wdFormatXPS);
            Quit();
        }

        /// <summary>
        /// 关闭文档并退出 Word
        /// </summary>
        private void Quit()
        {
            wordDoc.Close(SaveChanges: WdSaveOptions.wdDoNotSaveChanges);
            wordApp.Quit(SaveChanges: WdSaveOptions.wdDoNotSaveChanges);
        }
    }
}
