/*
 * Builds and hosts a local RDLC report for one dispatch-sheet task inside a WPF region. Setting
 * TransactionInfo drives the whole flow: it loads the task by Id, turns its fields into one
 * RiChangGongZuoPaiGongDan row through SetDataSource, binds that row under the data set name
 * "DataSet_Word", loads the report definition from Report.dll's embedded resources, sets the
 * PrintDate parameter and places the viewer in the Wfh host. PrintCommand then opens the viewer's
 * print dialog. Dispose releases the host, binding source, helper control and viewer, while the
 * finalizer only calls Dispose(false), which releases nothing.
 */
using Infrastructure;

using Microsoft.Practices.Prism.Regions;
using Microsoft.Reporting.WinForms;

using Model;
using Model.DataSource;
using Model.DatabaseObjects;

using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows;

using WcfClient;

namespace ViewModel.ReportRegion
{
    /// <summary>
    /// Exported under a contract name as IReportContentsViewModel; NonShared gives every import its
    /// own instance, so each one owns a separate viewer and host.
    /// </summary>
    [Export("AsWorkplanPaiGongDanViewModel", typeof(IReportContentsViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AsWorkplanPaiGongDanViewModel : CustomViewModelAction, IReportContentsViewModel, IDisposable
    {
        TransactionInfo transactionInfo;

        /// <summary>
        /// Becomes true at the end of a successful InitReportDataSource; while true, later calls
        /// skip building and adding the data source.
        /// </summary>
        private bool _isReportViewerLoaded = false;
        ReportViewer Rv = new ReportViewer();
        ReportDataSource reportDataSource = new ReportDataSource();// 数据
        ReportDataSource reportDataSourceGongZhuoLiangs = new ReportDataSource();// 数据
        ReportDataSource reportDataSourceCaiLiaos = new ReportDataSource();// 数据
        BindingSource employeeBindingSource = new BindingSource(new System.ComponentModel.Container());// 数据

        private DatabaseObject_TaskWorkplanPaiGongDan task;
        /// <summary>
        /// LoadFrom with a relative path resolves against the current directory; if Report.dll
        /// cannot be loaded, this initializer throws and no instance is created.
        /// </summary>
        Assembly assembly = Assembly.LoadFrom("Report.dll");
        /// <summary>
        /// Used only to bracket the binding setup with SuspendLayout and ResumeLayout.
        /// </summary>
        Control control = new Control();
        public string reportName;
        /// <summary>
        /// One slot, filled by SetReportParameters before InitReportDataSource hands the array to
        /// SetParameters.
        /// </summary>
        private ReportParameter[] Parameters = new ReportParameter[1];
        private string title;

        public event EventHandler CloseViewRequested = delegate { };

        // 声明一个 Windows Forms Host 控件 
        private WindowsFormsHost wfh = new WindowsFormsHost();
        [ImportingConstructor]
        public AsWorkplanPaiGongDanViewModel(IRegionManager regionManager, Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator)
        {
            // Both services are checked before being stored in the base-class fields, so a missing
            // import fails at construction rather than later.
            if (regionManager == null)
                throw new ArgumentNullException("regionManager");
            if (eventAggregator == null)
                throw new ArgumentNullException("eventAggregator");

            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            init();

            // Placeholder so the TransactionType getter, which dereferences transactionInfo, works
            // before TransactionInfo is first assigned.
            transactionInfo = new TransactionInfo();

            PrintCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<object>(Print);
        }

        public Microsoft.Practices.Prism.Commands.DelegateCommand<object> PrintCommand
        {
            get;
            private set;
        }
    
        private void Print(object parameter)
        {
            this.Rv.PrintDialog();
        }
        public TransactionInfo TransactionInfo
        {
            set
            {
                // Order matters: the value is stored first because InitReportDataSource reads its
                // Id and RdlcName; TransactionType is raised afterwards since it is read from the
                // new object. A null value throws inside InitReportDataSource.
                this.transactionInfo = value;
                this.InitReportDataSource();
                this.RaisePropertyChanged(() => TransactionType);
            }
            get
            {
                return this.transactionInfo;
            }
        }
        private void InitReportDataSource()
        {
            // A new task object every call, so the Task setter always sees a new reference and
            // raises its change notification.
            Task = new DatabaseObject_TaskWorkplanPaiGongDan();
            Task.load(transactionInfo.Id);

            Title = transactionInfo.RdlcName;

            // Title and ReportName both take the rdlc name, and that name is also the manifest
            // resource name loaded below.
            ReportName = transactionInfo.RdlcName;
                
            // Runs before the name check, so on the error path below the viewer is left with no
            // data sources.
            this.Rv.LocalReport.DataSources.Clear();
            // Only the exact name "Report.WorkplanPaiGongDan.rdlc" continues; null, blank or any
            // other name shows a "report does not exist" message and returns, leaving the loaded
            // flag and the host unchanged.
            if (StringHelper.IsNullOrWhiteSpace(ReportName) == false &&
                ReportName == "Report.WorkplanPaiGongDan.rdlc")
            {
                if (_isReportViewerLoaded == false)
                {
                    // A new BindingSource replaces the field on this pass; BeginInit and EndInit
                    // bracket AllowNew and DataSource so both take effect together.
                    employeeBindingSource =new BindingSource(new System.ComponentModel.Container());
                    ((System.ComponentModel.ISupportInitialize)employeeBindingSource).BeginInit();
                    control.SuspendLayout();
                    this.employeeBindingSource.AllowNew = true;
                    // A single object as DataSource is exposed by BindingSource as a one-item
                    // list, so the report sees exactly one row.
                    this.employeeBindingSource.DataSource = SetDataSource();

                    // This name has to match the data set name inside the rdlc definition for the
                    // fields to bind.
                    reportDataSource.Name = "DataSet_Word";
                    reportDataSource.Value = employeeBindingSource;

                    ((System.ComponentModel.ISupportInitialize)employeeBindingSource).EndInit();

                    this.Rv.LocalReport.DataSources.Add(reportDataSource);

                    control.ResumeLayout(false);
                }
            }
            else
            {
                ShowMessageHeader.ShowMessage(ReportName + "报表不存在", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // The resource name equals ReportName; GetManifestResourceStream returns null when no
            // resource of that name exists in Report.dll.
            using (Stream stream = assembly.GetManifestResourceStream(ReportName))
            {
                Rv.LocalReport.LoadReportDefinition(stream);
            }
            // Must run before SetParameters, because it fills the array's only slot.
            SetReportParameters("PrintDate");
            Rv.LocalReport.SetParameters(Parameters);

            this.Rv.ProcessingMode = Microsoft.Reporting.WinForms.ProcessingMode.Local;
            // Renders with the data source and parameters set above; the following lines only
            // change border, layout and zoom of the rendered view.
            this.Rv.RefreshReport();
            this.Rv.BorderStyle = BorderStyle.None;
            this.Rv.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.PrintLayout);
            this.Rv.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.PageWidth;
            this.Rv.ZoomPercent = 100;


            this._isReportViewerLoaded = true;

            // Puts the viewer into the host exposed by Wfh, which is what the view displays.
            this.Wfh.Child = Rv;
        }

        public TransactionType TransactionType
        {
            set
            {
                if (transactionInfo.TransactionType != value)
                {
                    transactionInfo.TransactionType = value;
                    this.RaisePropertyChanged(() => TransactionType);
                }
            }
            get
            {
                return this.transactionInfo.TransactionType;
            }
        }

        public DatabaseObject_TaskWorkplanPaiGongDan Task
        {
            get
            {
                return task;
            }
            set
            {
                if (task != value)
                {
                    task = value;
                    this.RaisePropertyChanged(() => Task);
                }
            }
        }

        public string ReportName
        {
            get
            {
                return reportName;
            }
            set
            {
                if (reportName != value)
                {
                    reportName = value;
                    this.RaisePropertyChanged(() => ReportName);
                }
            }
        }
        /// <summary>
        /// Every text field is rebuilt by passing the task value through
        /// DataFormatHelper.GetDataTable and concatenating the Content of each returned item.
        /// Example: items "A" and "B" give "AB"; because the target string starts as null and null
        /// plus "A" is "A", no leading text appears, and zero items leave the field null.
        /// </summary>
        private RiChangGongZuoPaiGongDan SetDataSource()
        {
            RiChangGongZuoPaiGongDan l_RiChangGongZuoPaiGongDan = new RiChangGongZuoPaiGongDan();
            // Comes from a static member, so it is the same for every task.
            l_RiChangGongZuoPaiGongDan.TableName = DatabaseObject_TaskWorkplanPaiGongDan.FromMenuName;

            foreach (TaskPublicItem item in DataFormatHelper.GetDataTable(" ", Task.Title, false, true, true, true, true, true))
            {
                l_RiChangGongZuoPaiGongDan.Title += item.Content;
            }
            foreach (TaskPublicItem item in DataFormatHelper.GetDataTable(" ", Task.Content, false, true, true, true, true, true))
            {
                l_RiChangGongZuoPaiGongDan.Content += item.Content;
            }
            foreach (TaskPublicItem item in DataFormatHelper.GetDataTable(" ", Task.KaoHeBiaoZhun, false, true, true, true, true, true))
            {
                l_RiChangGongZuoPaiGongDan.KaoHeBiaoZhun += item.Content;
            }
            foreach (TaskPublicItem item in DataFormatHelper.GetDataTable(" ", Task.BanLiJinDuHuiBao, false, true, true, true, true, true))
            {
                l_RiChangGongZuoPaiGongDan.BanLiJinDuHuiBao += item.Content;
            }
            foreach (TaskPublicItem item in DataFormatHelper.GetDataTable(" ", Task.YiJian, false, true, true, true, true, true))
            {
                l_RiChangGongZuoPaiGongDan.YiJian += item.Content;
            }
            // Copied as is, without the item concatenation used for the text fields above.
            l_RiChangGongZuoPaiGongDan.ZhengGai = Task.ZhengGai;
            // A value equal to DateHelper.MinValue counts as unset and prints a blank pattern with
            // spaces before each unit for filling in by hand; any other value prints year,
            // zero-padded month and day, and 24-hour hour, dropping minutes and seconds.
            if (Task.StartDate == DateHelper.MinValue)
                l_RiChangGongZuoPaiGongDan.StartDate = "    年    月    日    时";
            else
                l_RiChangGongZuoPaiGongDan.StartDate = Task.StartDate.ToString("yyyy年MM月dd日 HH时");
            if (Task.StopDate == DateHelper.MinValue)
                l_RiChangGongZuoPaiGongDan.StopDate = "    年    月    日    时";
            else
                l_RiChangGongZuoPaiGongDan.StopDate = Task.StopDate.ToString("yyyy年MM月dd日 HH时");

            return l_RiChangGongZuoPaiGongDan;
        }
        /// <summary>
        /// Only "PrintDate" is handled; it stores the string form of
        /// UnixTimeConverter.CurrentTimeStamp at the time of the call, and any other name leaves
        /// the array unchanged.
        /// </summary>
        private void SetReportParameters(string parameterName)
        {
            switch (parameterName)
            {
                case "PrintDate":
                    Parameters[0] = new ReportParameter(parameterName, UnixTimeConverter.CurrentTimeStamp.ToString());
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The setter raises a change only when the reference differs, so reassigning the same host
        /// does not notify the view.
        /// </summary>
        public  System.Windows.Forms.Integration.WindowsFormsHost Wfh
        {
            get
            {
                return wfh;
            }
            set
            {
                if(wfh !=value)
                {
                    wfh = value;
                    this.RaisePropertyChanged(() => Wfh);
                }
            }
        }
        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                if (this.title != value)
                {
                    this.title = value;
                    this.RaisePropertyChanged(() => Title);
                }
            }
        }

        #region IDisposable Members

        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and you should not reference
        // other objects. Only unmanaged resources can be disposed.
        protected virtual void Dispose(bool disposing)
        {
            // Only the disposing path releases anything; each field is set to null afterwards, so
            // a second Dispose call skips it.
            if (disposing)
            {
                // Release disposable objects used by this instance here.
                if (wfh != null)
                {
                    // The host is released before the viewer it holds as its child.
                    wfh.Dispose();
                    wfh = null;
                }

                if (this.employeeBindingSource != null)
                {
                    this.employeeBindingSource.Dispose();
                    this.employeeBindingSource = null;
                }
                if (this.control != null)
                {
                    this.control.Dispose();
                    this.control = null;
                }
                if (this.Rv != null)
                {
                    this.Rv.Dispose();
                    this.Rv = null;
                }
            }
        }
        // Use C# destructor syntax for finalization code.
        // This destructor will run only if the Dispose method
        // does not get called.
        // It gives your base class the opportunity to finalize.
        // Do not provide destructors in types derived from this class.
        ~AsWorkplanPaiGongDanViewModel()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }
        #endregion
    }
}
