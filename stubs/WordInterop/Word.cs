// Stand-in for the Word host program (Microsoft.Office.Interop.Word Application, Documents, Document, Range, Selection, Font, ParagraphFormat, InlineShapes): a document is a WPF FlowDocument, read and written as RTF and printed to XPS; typing always goes to the end of the document.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Word 程序
    /// </summary>
    public class Application
    {
        public Application()
        {
            Documents = new Documents(this);
        }

        public bool Visible { get; set; }

        public Documents Documents { get; private set; }

        internal Document ActiveDocument { get; set; }

        /// <summary>
        /// 当前文档的插入点
        /// </summary>
        public Selection Selection
        {
            get
            {
                if (ActiveDocument == null)
                {
                    // Word raises this as a COMException; here it is an InvalidOperationException.
                    throw new InvalidOperationException("This command is not available because no document is open.");
                }
                return ActiveDocument.Selection;
            }
        }

        /// <summary>
        /// 关闭所有文档（不保存）并退出
        /// </summary>
        public void Quit(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null)
        {
            // SaveChanges is ignored, so nothing is saved; Word saves or prompts according to it.
            Documents.CloseAll();
        }
    }

    /// <summary>
    /// 打开的文档
    /// </summary>
    public class Documents
    {
        private readonly Application application;
        private readonly List<Document> opened = new List<Document>();

        internal Documents(Application application)
        {
            this.application = application;
        }

        /// <summary>
        /// 打开 RTF 文档，成为当前文档
        /// </summary>
        public Document Open(object FileName, object ReadOnly = null, object Visible = null)
        {
            // ReadOnly and Visible are ignored, and the file must be RTF; Word also opens its
            // other formats and honours both flags.
            Document document = new Document(this, (string)FileName);
            opened.Add(document);
            application.ActiveDocument = document;
            return document;
        }

        internal void Remove(Document document)
        {
            opened.Remove(document);
            if (application.ActiveDocument == document)
            {
                application.ActiveDocument = opened.Count > 0 ? opened[opened.Count - 1] : null;
            }
        }

        internal void CloseAll()
        {
            foreach (Document document in opened.ToArray())
            {
                document.Close();
            }
        }
    }

    /// <summary>
    /// 文档
    /// </summary>
    public class Document
    {
        private readonly Documents documents;

        internal Document(Documents documents, string fileName)
        {
            this.documents = documents;
            Flow = new FlowDocument();
            using (FileStream stream = File.OpenRead(fileName))
            {
                new TextRange(Flow.ContentStart, Flow.ContentEnd).Load(stream, DataFormats.Rtf);
            }
            Selection = new Selection(this);
        }

        internal FlowDocument Flow { get; private set; }

        internal Selection Selection { get; private set; }

        /// <summary>
        /// 整篇文档
        /// </summary>
        public Range Content
        {
            get { return new Range(this); }
        }

        /// <summary>
        /// 另存为 RTF 或 XPS
        /// </summary>
        public void SaveAs2(object FileName = null, object FileFormat = null)
        {
            string path = (string)FileName;
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            // Any format other than XPS, a missing one included, is written as RTF; Word uses its
            // own default format when none is given.
            if (Convert.ToInt32(FileFormat) == (int)WdSaveFormat.wdFormatXPS)
            {
                // A4 页面，单栏
                DocumentPaginator paginator = ((IDocumentPaginatorSource)Flow).DocumentPaginator;
                // Page size and margins are fixed here: A4 at 96 units per inch with one-inch
                // padding, while Word exports with the document's own page setup.
                paginator.PageSize = new Size(793.7, 1122.5);
                Flow.PagePadding = new Thickness(96);
                Flow.ColumnWidth = paginator.PageSize.Width;
                using (XpsDocument xps = new XpsDocument(path, FileAccess.ReadWrite))
                {
                    XpsDocument.CreateXpsDocumentWriter(xps).Write(paginator);
                }
            }
            else
            {
                using (FileStream stream = File.Create(path))
                {
                    new TextRange(Flow.ContentStart, Flow.ContentEnd).Save(stream, DataFormats.Rtf);
                }
            }
        }

        /// <summary>
        /// 关闭文档（不保存）
        /// </summary>
        public void Close(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null)
        {
            // SaveChanges is ignored and unsaved changes are dropped; Word prompts or saves
            // according to it.
            documents.Remove(this);
        }
    }

    /// <summary>
    /// 文档范围（整篇）
    /// </summary>
    public class Range
    {
        private readonly Document document;

        internal Range(Document document)
        {
            this.document = document;
        }

        /// <summary>
        /// 删除范围内容，返回删除的字符数
        /// </summary>
        public int Delete(object Unit = null, object Count = null)
        {
            int count = new TextRange(document.Flow.ContentStart, document.Flow.ContentEnd).Text.Length;
            document.Flow.Blocks.Clear();
            return count;
        }
    }

    /// <summary>
    /// 插入点：总在文档末尾
    /// </summary>
    public class Selection
    {
        private readonly Document document;

        internal Selection(Document document)
        {
            this.document = document;
            Font = new Font();
            ParagraphFormat = new ParagraphFormat();
            InlineShapes = new InlineShapes(this);
        }

        public Font Font { get; private set; }

        public ParagraphFormat ParagraphFormat { get; private set; }

        public InlineShapes InlineShapes { get; private set; }

        /// <summary>
        /// 定位（插入点已在末尾）
        /// </summary>
        public Range GoTo(object What = null, object Which = null, object Count = null, object Name = null)
        {
            return new Range(document);
        }

        /// <summary>
        /// 移到行尾/文档尾（插入点已在末尾），返回移动的字符数
        /// </summary>
        public int EndKey(object Unit = null, object Extend = null)
        {
            // Nothing moves and 0 is returned, whereas Word moves the selection and returns how
            // far it moved.
            return 0;
        }

        /// <summary>
        /// 按当前字体和段落格式写入文字
        /// </summary>
        public void TypeText(string Text)
        {
            int bgr = (int)Font.Color;
            Run run = new Run(Text)
            {
                FontSize = Font.Size * 96 / 72,
                FontFamily = new FontFamily(Font.Name),
                FontWeight = Font.Bold != 0 ? FontWeights.Bold : FontWeights.Normal,
                Foreground = new SolidColorBrush(Color.FromRgb((byte)(bgr & 0xFF), (byte)((bgr >> 8) & 0xFF), (byte)((bgr >> 16) & 0xFF)))
            };
            Paragraph paragraph = CurrentParagraph();
            // wdAlignParagraphLeft 是唯一的对齐方式
            paragraph.TextAlignment = TextAlignment.Left;
            paragraph.Inlines.Add(run);
        }

        /// <summary>
        /// 新起一段
        /// </summary>
        public void TypeParagraph()
        {
            document.Flow.Blocks.Add(new Paragraph());
        }

        internal Paragraph CurrentParagraph()
        {
            Paragraph paragraph = document.Flow.Blocks.LastBlock as Paragraph;
            if (paragraph == null)
            {
                paragraph = new Paragraph();
                document.Flow.Blocks.Add(paragraph);
            }
            return paragraph;
        }
    }

    /// <summary>
    /// 字体（字号为磅）
    /// </summary>
    public class Font
    {
        public float Size { get; set; } = 12;

        public WdColor Color { get; set; }

        public int Bold { get; set; }

        public string Name { get; set; } = "宋体";
    }

    /// <summary>
    /// 段落格式
    /// </summary>
    public class ParagraphFormat
    {
        public WdParagraphAlignment Alignment { get; set; }
    }

    /// <summary>
    /// 嵌入图片
    /// </summary>
    public class InlineShapes
    {
        private readonly Selection selection;

        internal InlineShapes(Selection selection)
        {
            this.selection = selection;
        }

        /// <summary>
        /// 在插入点嵌入图片文件
        /// </summary>
        public InlineShape AddPicture(string FileName, object LinkToFile = null, object SaveWithDocument = null, object Range = null)
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.UriSource = new Uri(Path.GetFullPath(FileName));
            bitmap.EndInit();
            Image image = new Image { Source = bitmap, Stretch = Stretch.Fill };
            selection.CurrentParagraph().Inlines.Add(new InlineUIContainer(image));
            return new InlineShape(image);
        }
    }

    /// <summary>
    /// 嵌入的图片（宽高为磅）
    /// </summary>
    public class InlineShape
    {
        private readonly Image image;

        internal InlineShape(Image image)
        {
            this.image = image;
        }

        public float Width
        {
            // Until Width is set, the image has no explicit WPF width, so this gives NaN; Word
            // reports the picture's natural size.
            get { return (float)(image.Width * 72 / 96); }
            set { image.Width = value * 96 / 72; }
        }

        public float Height
        {
            get { return (float)(image.Height * 72 / 96); }
            set { image.Height = value * 96 / 72; }
        }
    }
}
