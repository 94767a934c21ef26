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
    /// MEF exports this view model under its own class name as a report-content view model, and a
    /// lookup must use exactly this contract name. NonShared gives every import its own instance,
    /// so each screen starts with a fresh viewer and an unset load flag.
    /// </summary>
    [Export("AsTongZhiViewModel", typeof(IReportContentsViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AsTongZhiViewModel : CustomViewModelAction, IReportContentsViewModel, IDisposable
    {
        TransactionInfo transactionInfo;

        /// <summary>
        /// Set after the first successful load. While it is true, later loads skip rebuilding the
        /// data row and reuse the report data source already filled.
        /// </summary>
        private bool _isReportViewerLoaded = false;
        ReportViewer Rv = new ReportViewer();
        /// <summary>
        /// Its Name must match the dataset name inside the report definition, or the viewer cannot
        /// bind the row.
        /// </summary>
        ReportDataSource reportDataSource = new ReportDataSource();// 数据
        BindingSource employeeBindingSource = new BindingSource(new System.ComponentModel.Container());// 数据

        private DatabaseObject_TaskTongZhi task;
        /// <summary>
        /// LoadFrom resolves this relative path against the current directory. The report
        /// definitions are read from this assembly's embedded resources.
        /// </summary>
        Assembly assembly = Assembly.LoadFrom("Report.dll");
        Control control = new Control();
        public string reportName;
        private ReportParameter[] Parameters = new ReportParameter[1];
        private string title;

        /// <summary>
        /// Starts with an empty handler so raising the event needs no null check.
        /// </summary>
        public event EventHandler CloseViewRequested = delegate { };

        // 声明一个 Windows Forms Host 控件
        private WindowsFormsHost wfh = new WindowsFormsHost();
        [ImportingConstructor]
        public AsTongZhiViewModel(IRegionManager regionManager, Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator)
        {
            if (regionManager == null)
                throw new ArgumentNullException("regionManager");
            if (eventAggregator == null)
                throw new ArgumentNullException("eventAggregator");

            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            init();

            // Gives the TransactionType getter an object to read before a caller assigns
            // TransactionInfo.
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
            // Assigning triggers the whole report load. The field must be stored first because
            // InitReportDataSource reads its Id and RdlcName.
            set
            {
                this.transactionInfo = value;
                this.InitReportDataSource();
                // TransactionType is announced because the new info may carry a different type.
                this.RaisePropertyChanged(() => TransactionType);
            }
            get
            {
                return this.transactionInfo;
            }
        }
        /// <summary>
        /// Loads the notice given by transactionInfo.Id, builds one data row from it and shows the
        /// embedded report. Only "Report.TongZhi.rdlc" is accepted. Any other name, including null
        /// or blank, shows a message and leaves the viewer as it was, although Title and ReportName
        /// already hold that name.
        /// </summary>
        private void InitReportDataSource()
        {
            Task = new DatabaseObject_TaskTongZhi();
            // The notice must be loaded before SetDataSource runs, because that method reads it.
            Task.load(transactionInfo.Id);

            Title = transactionInfo.RdlcName;

            ReportName = transactionInfo.RdlcName;
            // This check also guards GetManifestResourceStream below, which returns null for a
            // resource name the assembly does not contain.
            if (StringHelper.IsNullOrWhiteSpace(ReportName) == false &&
                ReportName == "Report.TongZhi.rdlc")
            {
                if (_isReportViewerLoaded == false)
                {
                    // BeginInit and EndInit bracket the changes so the binding source applies them
                    // together at EndInit.
                    ((System.ComponentModel.ISupportInitialize)employeeBindingSource).BeginInit();
                    control.SuspendLayout();
                    this.employeeBindingSource.AllowNew = true;
                    this.employeeBindingSource.DataSource = SetDataSource();

                    reportDataSource.Name = "DataSet_Word";
                    reportDataSource.Value = employeeBindingSource;

                    ((System.ComponentModel.ISupportInitialize)employeeBindingSource).EndInit();
                    control.ResumeLayout(false);
                }
            }
            else
            {
                ShowMessageHeader.ShowMessage(ReportName + "报表不存在", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Cleared first so that repeated loads do not add the same data source twice.
            this.Rv.LocalReport.DataSources.Clear();
            this.Rv.LocalReport.DataSources.Add(reportDataSource);

            // The definition is loaded after the data source is attached and before RefreshReport,
            // which renders with both.
            using (Stream stream = assembly.GetManifestResourceStream(ReportName))
            {
                Rv.LocalReport.LoadReportDefinition(stream);
            }
            SetReportParameters("PrintDate");
            Rv.LocalReport.SetParameters(Parameters);

            // Local mode makes the viewer render from LocalReport and its data sources rather than
            // from a report server.
            this.Rv.ProcessingMode = Microsoft.Reporting.WinForms.ProcessingMode.Local;
            this.Rv.RefreshReport();
            this.Rv.BorderStyle = BorderStyle.None;
            this.Rv.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.PrintLayout);
            this.Rv.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.PageWidth;
            this.Rv.ZoomPercent = 100;


            this._isReportViewerLoaded = true;

            // The viewer is placed in the host only after it is configured. The view shows
            // whatever Wfh holds.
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

        public DatabaseObject_TaskTongZhi Task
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
        /// Builds the single row bound as "DataSet_Word". BuMen is the name of the menu entry whose
        /// id equals the notice's Division_id.
        /// </summary>
        private TongZhi SetDataSource()
        {
            TongZhi l_TongZhi = new TongZhi();
            l_TongZhi.BianHao = Task.BianHao.ToString();
            l_TongZhi.Title = Task.Title;
            l_TongZhi.BuMen = DatabaseObject_Menu.getOneMenu(Model._InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == task.Division_id).ToList()).Name;
            // GetDataTable splits the stored text into items, and their Content parts are joined
            // with nothing between them. String += treats a starting null as empty, so with one
            // item the field holds exactly that item's text.
            foreach (TaskPublicItem item in DataFormatHelper.GetDataTable(" ", Task.Content, false, true, true, true, true, true))
            {
                l_TongZhi.Content += item.Content;
            }
            return l_TongZhi;
        }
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

        public System.Windows.Forms.Integration.WindowsFormsHost Wfh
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
            // Everything released here is a managed object, so the finalizer path, where disposing
            // is false, does nothing.
            if (disposing)
            {
                // Release disposable objects used by this instance here.
                if (wfh != null)
                {
                    // The host goes first because it holds the viewer as its child. Rv is still
                    // disposed on its own further down.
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
        ~AsTongZhiViewModel()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }
        #endregion
    }
}
