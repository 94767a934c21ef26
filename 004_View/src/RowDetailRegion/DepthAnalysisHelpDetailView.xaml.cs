/*
 * Shows a help page for the depth-analysis feature in a document viewer. On first load it may
 * start the background run, fills UserManual.rtf from template.rtf with fixed help text, and saves
 * it. It then converts that RTF to DepthAnalysis.xps and opens the result into the viewer. The
 * open XpsDocument is held in a field so the viewer can keep reading pages. Once the viewer holds
 * a document, later loads of this shared instance skip the whole process.
 */
using Infrastructure;
using Infrastructure.Behaviors;
using Model.DatabaseObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using Microsoft.Office.Interop.Word;
using WcfClient;

namespace View.RowDetailRegion
{
    /// <summary>
    /// Interaction logic for DepthAnalysisHelpDetailView.xaml
    /// </summary>
    [ViewExport("DepthAnalysisHelpDetailView")]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    public partial class DepthAnalysisHelpDetailView : UserControl
    {
        List<DatabaseObject_Menu> tableMenus = new List<DatabaseObject_Menu>();
        private XpsDocument xpsDocument;
        public string Title
        {
            get
            {
                return "深度分析说明";
            }
        }
        public DepthAnalysisHelpDetailView()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(DepthAnalysisHelpDetailView_Loaded);


        }
        /// <summary>
        /// MEF injects the view model through this setter-only property, and it becomes the
        /// DataContext that the XAML bindings read.
        /// </summary>
        [Import]
        ViewModel.RowDetailRegion.DepthAnalysisHelpDetailViewModel ViewModel
        {
            set { this.DataContext = value; }
        }

        private void DepthAnalysisHelpDetailView_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires again each time the shared view is shown, so an existing document means
            // the help file is already built and converted.
            if (this.documentViewer.Document != null)
                return;

            try
            {
                // The background run starts only when the server is not initialized, is flagged to
                // run, and no start is in progress; setting the flag first blocks a second start
                // while this one runs.
                if (!WcfClient.BackgroundServer.isBackgroundInit && WcfClient.BackgroundServer.isBackgroundRun && !WcfClient.BackgroundServer.isBackgroundRunStart)
                {
                    WcfClient.BackgroundServer.isBackgroundRunStart = true;
                    WcfClient.BackgroundServer.StartBackgroundRun();
                }


                // Both paths are built from the process's current working directory, not from the
                // executable's folder.
                string wordFile = Directory.GetCurrentDirectory() + "/Startup/Xps/UserManual.rtf";
                string tempwordFile = Directory.GetCurrentDirectory() + "/Startup/Xps/template.rtf";
                FileInfo fi = new FileInfo(wordFile);
                FileInfo tempfi = new FileInfo(tempwordFile);
                // Generation needs both the manual and the template; if either is missing, only a
                // message is shown and the viewer stays empty.
                if (fi.Exists && tempfi.Exists)
                {
                    WordHelper wordHelper = new WordHelper(fi.FullName, tempfi.FullName);

                    wordHelper.clearAll();
                    wordHelper.gotoLastLine();
                    wordHelper.gotoLastCharacter();
                    // Every line uses size 12, black, the same font and left alignment; heading
                    // lines pass 1 as the fourth argument and body lines pass 0.
                    wordHelper.InsertText("功能名称：深度分析", 12, WdColor.wdColorBlack, 1, "楷体", WdParagraphAlignment.wdAlignParagraphLeft);
                    wordHelper.InsertText("功能说明：", 12, WdColor.wdColorBlack, 1, "楷体", WdParagraphAlignment.wdAlignParagraphLeft);
                    wordHelper.InsertText("在CJDX中低位数据中，对近20个交易日内符合技术指标并涨幅低于4%的数据使用量价背离指标再进行深度分析。", 12, WdColor.wdColorBlack, 0, "楷体", WdParagraphAlignment.wdAlignParagraphLeft);
                    wordHelper.InsertText("指标原理：", 12, WdColor.wdColorBlack, 1, "楷体", WdParagraphAlignment.wdAlignParagraphLeft);
                    wordHelper.InsertText("1、量和价：KST（量）和 KST（价），KST内部包含了动能指标ROC的应用；", 12, WdColor.wdColorBlack, 0, "楷体", WdParagraphAlignment.wdAlignParagraphLeft);
                    wordHelper.InsertText("2、在底部并且上行趋势中缩量上涨即：买卖双方均认同上行趋势，持股待涨。", 12, WdColor.wdColorBlack, 0, "楷体", WdParagraphAlignment.wdAlignParagraphLeft);
                    wordHelper.InsertText("注意事项：", 12, WdColor.wdColorBlack, 1, "楷体", WdParagraphAlignment.wdAlignParagraphLeft);
                    wordHelper.InsertText("使用时应排除近期大涨后的数据，以排除主力用少量的筹码拉抬股价，以完成出货。", 12, WdColor.wdColorBlack, 0, "楷体", WdParagraphAlignment.wdAlignParagraphLeft);

                    // The text must be written to disk before conversion, because
                    // ConvertWordDocToXPSDoc reopens the RTF from its path rather than using this
                    // helper's in-memory document.
                    wordHelper.SaveAsRTF();

                    // The help view keeps UserManual.xps open while it is shown, so this view
                    // writes and keeps its own file.
                    string xpsFile = Directory.GetCurrentDirectory() + "/Startup/Xps/DepthAnalysis.xps";

                    ConvertWordDocToXPSDoc(fi.FullName, xpsFile);
                }
                else
                {
                    MessageBox.Show("rtf文件不存在");
                }
            }
            catch (Exception ex)
            {
                // Only the message is reported; because no document was assigned, the next Loaded
                // tries the whole generation again.
                ExErrorOut.HandleException(ex.Message);
            }
            finally
            {
                // Clearing the flag in finally lets a later load start the background run again,
                // even after a failure or a missing file.
                WcfClient.BackgroundServer.isBackgroundRunStart = false;
            }
        }
        /// <summary>
        /// Converts the saved RTF to XPS and loads it; assigning documentViewer.Document here is
        /// what makes the guard at the top of Loaded skip later rebuilds.
        /// </summary>
        private void ConvertWordDocToXPSDoc(string wordFile, string xpsFile)
        {
            // This helper receives the XPS path as its second argument, where the first helper
            // received the template path.
            WordHelper wordHelper = new WordHelper(wordFile, xpsFile);

            wordHelper.SaveAsXps();

            //Load XPS Document
            // The package is kept open in a field so the viewer can load pages on demand.
            xpsDocument = new XpsDocument(xpsFile, FileAccess.Read, System.IO.Packaging.CompressionOption.NotCompressed);
            FixedDocumentSequence fixDocSeq = xpsDocument.GetFixedDocumentSequence();
            documentViewer.Document = fixDocSeq;
        }
    }
}
