/*
 * Lists, uploads, deletes and fetches the attachments stored for one id and menu id pair.
 * SetFpInfo stores the pair, reloads the list, and builds a fresh upload form processor bound to
 * SubmitCommand. After a successful submit, a delete or any reload, GetPosts queries the annexes
 * again, which updates TaskAnnexs and AnnexCount and raises UpdateViewRequested with the new list.
 * The print command loads one annex into the shared PublicDetailViewModel.Post and saves its bytes
 * locally. Because the MEF part is shared, each SetFpInfo call rebinds the panel to a new owner.
 */
namespace ViewModel.RowDetailRegion
{
    using Infrastructure;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;
    using Model;
    using Model.DatabaseObjects;
    using Model.FormProcessors;
    using Model.Helpers;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Input;
    using ViewModel;
    using ViewModel.Handlers;
    using ViewModel.PrintRegion;
    using ViewModel.ReportRegion;
    using WcfClient;

    [Export(typeof(TaskAnnexDetailViewModel)), PartCreationPolicy(CreationPolicy.Shared)]
    public class TaskAnnexDetailViewModel : CustomViewModelAction
    {
        public event EventHandler<AnnexEventArgs> UpdateViewRequested;

        [ImportingConstructor]
        public TaskAnnexDetailViewModel(PublicDetailViewModel publicDetailViewModel)
        {
            this.UpdateViewRequested = delegate {
                return;
            };
            if (publicDetailViewModel == null)
            {
                throw new ArgumentNullException("publicDetailViewModel");
            }
            this.publicDetailViewModel = publicDetailViewModel;
            this.deleteCommand = new DelegateCommand<object>(new Action<object>(this.OnDeleteExecuted));
            this.printCommand = new DelegateCommand<object>(new Action<object>(this.OnPrintExecuted));
        }

        /// <summary>
        /// The form processor is replaced after a successful upload so that the next upload starts
        /// from an empty form with the same id pair. On failure the current processor is kept, so
        /// what the user entered and the errors stay visible.
        /// </summary>
        private void Submit(object parameter)
        {
            if (this.Fp.process())
            {
                this.GetPosts();
                this.Fp = new FormProcessor_TaskAnnex(this._regionManager as IRegionManager, this._eventAggregator, this.SubmitCommand, this._id, this._menu_id);
            }
            else
            {
                MessageBox.Show("无法上传文件，请检查错误消息!");
            }
        }

        /// <summary>
        /// The parameter is parsed from its string form, so a non-numeric id throws a
        /// FormatException. Nothing is deleted unless the record loads and the user answers Yes,
        /// and the list is reloaded only after a deletion.
        /// </summary>
        private void OnDeleteExecuted(object id)
        {
            long _id = long.Parse(id.ToString());
            DatabaseObject_TaskAnnex _Object = new DatabaseObject_TaskAnnex();
            if (_Object.load(_id, null) && ShowMessageHeader.ShowMessage("是否删除图片'" + _Object.Filename + "'?", MessageBoxButton.YesNo, MessageBoxImage.Asterisk, "提示信息") == MessageBoxResult.Yes)
            {
                _Object.delete(true);
                this.GetPosts();
            }
        }

        /// <summary>
        /// The loaded annex also becomes Post on the shared PublicDetailViewModel, so other views
        /// that use that instance see it. If the load fails, Post still holds the new empty object.
        /// </summary>
        private void OnPrintExecuted(object id)
        {
            long _id = long.Parse(id.ToString());
            this.publicDetailViewModel.Post = new DatabaseObject_TaskAnnex();
            if (this.publicDetailViewModel.Post.load(_id, null))
            {
                string fileServicePath = this.publicDetailViewModel.Post.ServiceAnnexPath + this.publicDetailViewModel.Post.GetId;
                // The record id is placed before the bare file name, so two annexes both named
                // "a.pdf" stay apart locally, for example ids 7 and 8 give "7a.pdf" and "8a.pdf".
                string fileName = this.publicDetailViewModel.Post.LocalFullFilePath + this.publicDetailViewModel.Post.GetId + System.IO.Path.GetFileName(this.publicDetailViewModel.Post.Filename);
                string xpsFileName = this.publicDetailViewModel.Post.LocalFullXpsFilePath + this.publicDetailViewModel.Post.GetId + System.IO.Path.GetFileName(this.publicDetailViewModel.Post.Filename) + ".xps";
                byte[] fileBytes = new byte[0];
                // A failed download ends the command silently, and zero bytes write nothing.
                try { fileBytes = NetTcpDatabaseObjectsClient.DownloadFile(fileServicePath); } catch { return; }
                if (fileBytes.Length > 0)
                {
                    FileHeader.SaveDocument(fileName, fileBytes, false);
                }
            }
        }

        /// <summary>
        /// Both conditions are joined into the where clause, so only annexes matching both the id
        /// and the menu id are listed.
        /// </summary>
        private void GetPosts()
        {
            this.TaskAnnexs = DatabaseObject_TaskAnnex.GetAnnexs(new Dictionary<string, List<string>>()
            {
                {
                    "where",
                    new List<string>()
                    {
                        "task_annexs.id=" + this._id,
                        "task_annexs.menu_id=" + this._menu_id
                    }
                }
            }).Values;
            AnnexEventArgs e = new AnnexEventArgs();
            e.Annexs = TaskAnnexs;
            // Handlers receive the same collection that TaskAnnexs now holds.
            this.UpdateViewRequested(this, e);
        }

        public ICollection<DatabaseObject_TaskAnnex> TaskAnnexs
        {
            get
            {
                return this.taskAnnexs;
            }
            set
            {
                // AnnexCount is set only when the collection reference changes, so it always comes
                // from the collection that was last assigned.
                if (this.taskAnnexs != value)
                {
                    this.taskAnnexs = value;
                    base.RaisePropertyChanged<ICollection<DatabaseObject_TaskAnnex>>(() => this.TaskAnnexs);
                    this.AnnexCount = this.taskAnnexs.Count;
                }
            }
        }

        public int AnnexCount
        {
            get
            {
                return this.annexCount;
            }
            set
            {
                if (this.annexCount != value)
                {
                    this.annexCount = value;
                    base.RaisePropertyChanged<int>(() => this.AnnexCount);
                }
            }
        }

        public FormProcessor_TaskAnnex Fp
        {
            get
            {
                return this.fp;
            }
            set
            {
                if (this.fp != value)
                {
                    this.fp = value;
                    base.RaisePropertyChanged<FormProcessor_TaskAnnex>(() => this.Fp);
                }
            }
        }

        public bool NotError
        {
            get
            {
                return this.notError;
            }
            set
            {
                if (this.notError != value)
                {
                    this.notError = value;
                    base.RaisePropertyChanged<bool>(() => this.NotError);
                }
            }
        }

        /// <summary>
        /// Services, ids and NotError are stored before GetPosts, because the query reads _id and
        /// _menu_id.
        /// </summary>
        public void SetFpInfo(IRegionManager regionManager, IEventAggregator eventAggregator, long id, long menu_id, bool notError)
        {
            if (regionManager == null)
            {
                throw new ArgumentNullException("regionManager");
            }
            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }
            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            this._id = id; this._menu_id = menu_id;
            this.NotError = notError;
            // The panel is shared: the handlers of the editor that opened it before are dropped,
            // so only the editor that opens it now is updated by it.
            this.UpdateViewRequested = delegate {
                return;
            };
            this.GetPosts();
            // SubmitCommand has to exist before the form processor is built, because the processor
            // receives it.
            this.SubmitCommand = new DelegateCommand<object>(new Action<object>(this.Submit));
            this.Fp = new FormProcessor_TaskAnnex(this._regionManager as IRegionManager, this._eventAggregator, this.SubmitCommand, this._id, this._menu_id);
        }

        public string ReportViewName
        {
            get
            {
                return "AnnexDetailView";
            }
        }

        public string ReportViewModelName
        {
            get
            {
                return "PublicDetailViewModel";
            }
        }

        public string RdlcName
        {
            get
            {
                return "Report.AnnexDetailView.rdlc";
            }
        }

        public DelegateCommand<object> SubmitCommand { get; private set; }

        public ICommand DeleteCommand
        {
            get
            {
                return this.deleteCommand;
            }
        }

        public ICommand PrintCommand
        {
            get
            {
                return this.printCommand;
            }
        }

        private PublicDetailViewModel publicDetailViewModel;
        private long _id;
        private long _menu_id;
        private readonly ICommand deleteCommand;
        private readonly ICommand printCommand;
        private ICollection<DatabaseObject_TaskAnnex> taskAnnexs;
        private int annexCount;
        private FormProcessor_TaskAnnex fp;
        private bool notError;
    }
}
