/*
 * Builds a user manual and shows it in this view. On load it walks the menu tree below the
 * desktop's first menu to collect table-level menus, then fetches help records and images for
 * those menus and downloads the images. It appends a numbered section per menu to an RTF file
 * through WordHelper, converts the file to XPS and shows it in documentViewer. The tableMenus list
 * is filled by RecursiveTableMenu and then read by the writing loop, so the walk must finish
 * before writing starts.
 */
using Infrastructure;
using Infrastructure.Behaviors;
using Model;
using Model.DatabaseObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using WcfClient;
using ViewModel.RowDetailRegion;

namespace View.RowDetailRegion
{
    /// <summary>
    /// HelpDetailView.xaml 的交互逻辑
    /// </summary>
    [ViewExport("HelpDetailView"), PartCreationPolicy(CreationPolicy.Shared)]
    public partial class HelpDetailView : UserControl
    {
        /// <summary>
        /// Reset at the start of each build so entries from an earlier attempt do not pile up.
        /// </summary>
        private List<DatabaseObject_Menu> tableMenus = new List<DatabaseObject_Menu>();

        private XpsDocument helpXpsDoc;

        public HelpDetailView()
        {
            InitializeComponent();
            // Loaded can fire again when this shared instance is re-added to the visual tree, so
            // the handler guards against rebuilding.
            Loaded += HelpDetailView_Loaded;
        }

        /// <summary>
        /// 加载使用说明
        /// </summary>
        private void HelpDetailView_Loaded(object sender, RoutedEventArgs e)
        {
            // After a document has been shown, later loads stop here. A failure before the
            // document is assigned leaves it null, so the next load tries again.
            if (documentViewer.Document != null)
            {
                return;
            }
            try
            {
                tableMenus = new List<DatabaseObject_Menu>();
                // Only the direct children of DesktopFirstMenu start the walk. They are never
                // collected themselves; only their descendants can qualify.
                List<DatabaseObject_Menu> datas = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == _InitLoginDatabaseObjects.DesktopFirstMenu.GetId).ToList();
                foreach (var item in datas)
                {
                    item.SecondaryMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == item.GetId).ToList();
                    if (item.SecondaryMenus.Count > 0)
                    {
                        RecursiveTableMenu(item.SecondaryMenus);
                    }
                }
                // The same id list drives both the help query and the image query.
                List<string> menu_ids = new List<string>(tableMenus.Select(s => s.GetId.ToString()));
                List<DatabaseObject_MenuHelp> dosMenuHelps = DatabaseObject_MenuHelp.GetPostsForSql(menu_ids);//获取菜单帮助资料
                List<DatabaseObject_MenuImage> dosMenuImages = DatabaseObject_MenuImage.GetPostsForSql(menu_ids);//获取菜单帮助图片
                //下载图片
                if (dosMenuImages.Count > 0)
                {
                    foreach (DatabaseObject_MenuImage dosMenuImage in dosMenuImages)
                    {
                        // Each image is written to its getLocalPath location. The same path is
                        // checked with File.Exists before insertion, so an image missing there is
                        // left out of the manual.
                        dosMenuImage.DownFile(dosMenuImage.getLocalPath());
                    }
                }
                // The flag is set before starting so the background run is not started twice. It
                // is cleared again after the build and once more in finally, even when an
                // exception occurs.
                if (!BackgroundServer.isBackgroundInit && BackgroundServer.isBackgroundRun && !BackgroundServer.isBackgroundRunStart)
                {
                    BackgroundServer.isBackgroundRunStart = true;
                    BackgroundServer.StartBackgroundRun();
                }

                // Both the manual and the template must exist under Startup/Xps in the current
                // working directory. Otherwise only a message is shown and the viewer stays empty.
                var fileInfo = new FileInfo(Directory.GetCurrentDirectory() + "/Startup/Xps/UserManual.rtf");
                var fileInfotemplate = new FileInfo(Directory.GetCurrentDirectory() + "/Startup/Xps/template.rtf");
                if (fileInfo.Exists && fileInfotemplate.Exists)
                {
                    WordHelper w = new WordHelper(fileInfo.FullName, fileInfotemplate.FullName);
                    // Moves to the end of the existing text so that each new section is appended
                    // after it.
                    w.gotoLastLine();
                    w.gotoLastCharacter();
                    // The number only advances for menus that have help records. For example, if
                    // menus A, B and C have help only for A and C, they are numbered 1 and 2.
                    var count = 1;
                    foreach (var tableMenu in tableMenus)
                    {
                        List<DatabaseObject_MenuHelp> menuHelpsdata = dosMenuHelps.Where(h => h.Menu_id == tableMenu.GetId).ToList();//菜单帮助资料
                        if (menuHelpsdata.Count > 0)
                        {
                            w.InsertText(count + "、" + tableMenu.Name, 12, Microsoft.Office.Interop.Word.WdColor.wdColorBlack, 1, "楷体", Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphLeft);
                            // Only the first help record of a menu is used.
                            DatabaseObject_MenuHelp mh = menuHelpsdata.FirstOrDefault();
                            // Each of the three text fields is written as a label line, with
                            // fourth argument 1, and then its text, with fourth argument 0. A
                            // field that is null or whitespace is skipped.
                            if (!StringHelper.IsNullOrWhiteSpace(mh.GongNeng))
                            {
                                w.InsertText("功能：", 12, Microsoft.Office.Interop.Word.WdColor.wdColorBlack, 1, "楷体", Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphLeft);
                                w.InsertText(mh.GongNeng, 12, Microsoft.Office.Interop.Word.WdColor.wdColorBlack, 0, "楷体", Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphLeft);
                            }
                            if (!StringHelper.IsNullOrWhiteSpace(mh.CaoZuoFangFa))
                            {
                                w.InsertText("操作方法：", 12, Microsoft.Office.Interop.Word.WdColor.wdColorBlack, 1, "楷体", Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphLeft);
                                w.InsertText(mh.CaoZuoFangFa, 12, Microsoft.Office.Interop.Word.WdColor.wdColorBlack, 0, "楷体", Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphLeft);
                            }
                            if (!StringHelper.IsNullOrWhiteSpace(mh.ZhuYiShiXiang))
                            {
                                w.InsertText("注意事项：", 12, Microsoft.Office.Interop.Word.WdColor.wdColorBlack, 1, "楷体", Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphLeft);
                                w.InsertText(mh.ZhuYiShiXiang, 12, Microsoft.Office.Interop.Word.WdColor.wdColorBlack, 0, "楷体", Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphLeft);
                            }
                            List<DatabaseObject_MenuImage> menuImagesdata = dosMenuImages.Where(img => img.Menu_id == tableMenu.GetId).ToList();//菜单帮助资料图片
                            if (menuImagesdata.Count > 0)
                            {
                                // The label is written whenever image records exist, even if none
                                // of their files is found locally.
                                w.InsertText("图示：", 12, Microsoft.Office.Interop.Word.WdColor.wdColorBlack, 1, "楷体", Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphLeft);
                                foreach (var image in menuImagesdata)
                                {
                                    if (File.Exists(image.getLocalPath()))//判断文件是否存在
                                    {
                                        // Each existing picture is inserted at 420 by 240.
                                        w.InsertPicture(image.getLocalPath(), 420f, 240f);
                                    }
                                }
                            }
                            count++;
                        }
                    }
                    // The conversion reopens the manual's path, so the appended content must be
                    // saved first.
                    w.SaveAsRTF();
                    var fileInfo1 = Directory.GetCurrentDirectory() + "/Startup/Xps/UserManual.xps";
                    ConvertWordDocToXPSDoc(fileInfo.FullName, fileInfo1);
                }
                else
                {
                    MessageBox.Show("rtf文件不存在");
                }
                BackgroundServer.isBackgroundRunStart = false;

            }
            catch (Exception ex)
            {
                // Only the message is reported.
                ExErrorOut.HandleException(ex.Message);
            }
            finally
            {
                BackgroundServer.isBackgroundRunStart = false;
            }
        }
        /// <summary>
        /// 存储表级菜单
        /// </summary>
        /// <param name="menus"></param>
        private void RecursiveTableMenu(ICollection<DatabaseObject_Menu> menus)
        {
            // Depth-first walk. A table-level menu is collected and its children are not visited.
            // Any other menu has its children loaded and walked, and a menu without children ends
            // its branch.
            foreach (var item in menus)
            {
                // A menu counts as table-level when its SortType is "table" and its MainView
                // contains "View". The two named pages are excluded.
                if (item.SortType == "table" && item.MainView.Contains("View") && item.Name != "搜索页" && item.Name != "无效页")//表级菜单
                {
                    tableMenus.Add(item);
                    continue;
                }
                // Children are looked up again in the full menu dictionary on each build,
                // replacing any earlier SecondaryMenus.
                item.SecondaryMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == item.GetId).ToList();
                if (item.SecondaryMenus.Count > 0)
                {
                    RecursiveTableMenu(item.SecondaryMenus);
                }
            }
        }
        private void ConvertWordDocToXPSDoc(string wordFile, string xpsFile)
        {
            // convert Word document to XPS document
            WordHelper w = new WordHelper(wordFile, xpsFile);
            // WordHelper receives the saved RTF path and the XPS target path. The output is then
            // opened read-only and uncompressed for the viewer.
            w.SaveAsXps();

            // show converted XPS document in DocumentViewer
            helpXpsDoc = new XpsDocument(xpsFile, FileAccess.Read, CompressionOption.NotCompressed);
            FixedDocumentSequence fds = helpXpsDoc.GetFixedDocumentSequence();
            // The package is kept open in a field so the viewer can load pages on demand.
            documentViewer.Document = fds;
        }

        /// <summary>
        /// The composition container sets the imported view model here, and it becomes the
        /// DataContext. There is no getter.
        /// </summary>
        [Import]
        private HelpDetailViewModel ViewModel
        {
            set { DataContext = value; }
        }

        /// <summary>
        /// Fixed title text for this view.
        /// </summary>
        public string Title
        {
            get
            {
                return "使用说明";
            }
        }
    }
}
