/*
 * Drives the edit form for one work-plan task record. Setting TransactionInfo calls SetFormValue,
 * which builds a fresh FormProcessor_TaskWorkplan from the record id and view name, refreshes
 * whether submit is allowed, the annex count and the transactor names. Save, Submit, Reset and
 * Delete act through that processor's Task, and a successful save or submit rebuilds the processor
 * so the form shows the stored record. The annex and transactor commands hand the saved task to a
 * child view model, navigate RowDetailRegion to it, and take its results back through its update
 * event. Cancel publishes events that return the shell to the overview and close this detail view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;


using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Events;

using Model;
using Model.DatabaseObjects;
using Model.FormProcessors;
using Infrastructure;

using ViewModel._Controllers;
using ViewModel.Handlers;
using ViewModel.RowDetailRegion;

namespace ViewModel.DetailsRegion
{
    /// <summary>
    ///  要运行此服务，需要使用 DelegateCommand 的泛型版。否则会在域准备完成之前运行，导致域关联的具体属性不能在此获取
    /// </summary>  
    [Export("AsRiChangGongZuoJiHuaViewModel", typeof(IDetailContentsViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AsRiChangGongZuoJiHuaViewModel : CustomViewModelAction, IDetailContentsViewModel
    {
        public event EventHandler CloseViewRequested = delegate { };
        private TransactionInfo transactionInfo;
        private FormProcessor_TaskWorkplan fp;
        private IReprotsController _reportsController;

        private readonly ICommand transactorCommand;
        private readonly TransactorWorkplanDetailViewModel transactorWorkplanDetailViewModel;

        private readonly TaskAnnexDetailViewModel taskAnnexDetailViewModel;

        private string transactorString;
        [ImportingConstructor]
        public AsRiChangGongZuoJiHuaViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IReprotsController reportsController, TaskAnnexDetailViewModel taskAnnexDetailViewModel, TransactorWorkplanDetailViewModel transactorWorkplanDetailViewModel)
        {
            // Fail at construction when a service is missing, because the commands and navigation
            // below use these services later.
            if (regionManager == null)
            {
                throw new ArgumentNullException("regionManager");
            }
            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }
            if (reportsController == null)
            {
                throw new ArgumentNullException("reportsController");
            }
            if (taskAnnexDetailViewModel == null)
            {
                throw new ArgumentNullException("taskAnnexDetailViewModel");
            }

            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _reportsController = reportsController;

            // A blank TransactionInfo exists from the start, so TransactionType and Cancel can
            // read it before the composite view model assigns the real one.
            transactionInfo = new TransactionInfo();

            SaveCommand = new DelegateCommand<object>(Save);
            DeleteCommand = new DelegateCommand<object>(Delete);
            // Submit's enabled state is only re-evaluated when SetFormValue calls
            // RaiseCanExecuteChanged after building a new processor.
            SubmitCommand = new DelegateCommand<object>(Submit, CanSubmit);
            // The print command belongs to the reports controller and is shared, not created here.
            PrintCommand = reportsController.PrintCommand;
            CancelCommand = new DelegateCommand<object>(Cancel);
            AnnexCommand = new DelegateCommand<object>(Annex);
            this.taskAnnexDetailViewModel = taskAnnexDetailViewModel;

            transactorCommand = new DelegateCommand<object>(OnTransactorExecuted);
            this.transactorWorkplanDetailViewModel = transactorWorkplanDetailViewModel;

            PlusCommand = new DelegateCommand<object>(Plus);
            ReduceCommand = new DelegateCommand<object>(Reduce);
            ResetCommand = new DelegateCommand<object>(Reset);

            //打印页
            this.DocumentPageInfo = new DocumentPageInfo(ZoomPercent);

        }

        /// <summary>
        /// The id argument must render as a whole number for long.Parse; a null id throws. A plan
        /// id that does not load shows the save-first message and navigates nowhere.
        /// </summary>
        private void OnTransactorExecuted(object id)
        {
            DatabaseObject_TaskWorkplan dbo = new DatabaseObject_TaskWorkplan();
            if (dbo.load(long.Parse(id.ToString())))
            {
                transactorWorkplanDetailViewModel.Task = dbo;
                // Setting Task drops the handlers of earlier openings, so only this plan is updated.
                transactorWorkplanDetailViewModel.UpdateViewRequested += new EventHandler(delegate(object s, EventArgs e)
                {
                    this.UpdateTransactor();
                });
                // Navigation happens only after Task and the handler are set, so the transactor
                // view opens on this plan.
                _regionManager.RequestNavigate("RowDetailRegion", new Uri("/TransactorWorkplanDetailView", UriKind.Relative));
            }
            else
            {
                MessageBox.Show("请先保存当前文书!");
            }
        }
        /// <summary>
        /// Reads the transactor rows again from the database by task id, stores them on the task
        /// and rebuilds TransactorString. Nothing changes for an unsaved task.
        /// </summary>
        void UpdateTransactor()
        {
            if (this.Fp.Task.isSaved())
            {
                this.Fp.Task.TaskTransactors
                    = DatabaseObject_TaskWorkplanTransactor.GetPosts(new Dictionary<string, List<string>>() { { "where", new List<string> { "task_workplan_transactor.task_id=" + this.Fp.Task.GetId } } }).Values;
                // Clearing first lets the loop append one name at a time. Each user that loads
                // adds its name and a space, so users A and B give "A B " with a trailing space.
                // Users that fail to load are skipped.
                this.TransactorString = "";
                if (this.Fp.Task.TaskTransactors.Count > 0)
                {
                    foreach (DatabaseObject_TaskWorkplanTransactor task_item_transactor in this.Fp.Task.TaskTransactors)
                    {
                        DatabaseObject_Duser dbo_user = new DatabaseObject_Duser();
                        if (dbo_user.load(task_item_transactor.Duser_id))
                        {
                            this.TransactorString = TransactorString + dbo_user.Dusername + " ";
                        }
                    }
                }
            }
        }

        #region 办理人
        /// <summary>
        /// The setter raises PropertyChanged only when the text really differs.
        /// </summary>
        public string TransactorString
        {
            get
            {
                return transactorString;
            }
            set
            {
                if (transactorString != value)
                {
                    transactorString = value;
                    RaisePropertyChanged(() => TransactorString);
                }
            }
        }
        public DelegateCommand<object> PlusCommand
        {
            get;
            private set;
        }
        public DelegateCommand<object> ReduceCommand
        {
            get;
            private set;
        }
        public DelegateCommand<object> SubmitCommand
        {
            get;
            private set;
        }

        public DelegateCommand<object> PrintCommand
        {
            get;
            private set;
        }
        public DelegateCommand<object> CancelCommand
        {
            get;
            private set;
        }

        public DelegateCommand<object> SaveCommand
        {
            get;
            private set;
        }

        public DelegateCommand<object> DeleteCommand
        {
            get;
            private set;
        }
        public DelegateCommand<object> AnnexCommand
        {
            get;
            private set;
        }

        public DelegateCommand<object> ResetCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// Only a saved task can be reset, and only after the user confirms. The status goes back
        /// to "S" and is saved. On success SetFormValue rebuilds the form from the stored record. A
        /// failed save shows nothing.
        /// </summary>
        private void Reset(object obj)
        {
            if (this.Fp.Task.isSaved())
            {
                if (ShowMessageHeader.ShowMessage("重置提交状态，经办人重新填写内容？", MessageBoxButton.YesNo, MessageBoxImage.Asterisk, "提示信息") == MessageBoxResult.Yes)
                {
                    this.Fp.Task.Status = "S";
                    if (this.Fp.Task.Save(true))
                    {
                        this.SetFormValue();
                        MessageBox.Show("提示信息：操作成功");
                    }
                }
            }
        }
        #region SubmitCommand
        /// <summary>
        /// Submitting is blocked until a processor exists. After that, the processor's notError
        /// result decides.
        /// </summary>
        private bool CanSubmit(object parameter)
        {
            if (this.Fp == null)
            {
                return false;
            }
            return this.Fp.notError();
        }

        /// <summary>
        /// Submit is guarded again here, so running it while CanSubmit is false throws instead of
        /// writing anything.
        /// </summary>
        private void Submit(object parameter)
        {
            if (!CanSubmit(parameter))
            {
                throw new InvalidOperationException();
            }
            // The user must confirm twice. Answering No at either prompt ends the method with
            // nothing changed.
            if (ShowMessageHeader.ShowMessage("是否提交？ 如果选“是”将无法修改表中本用户相关栏目。", MessageBoxButton.YesNo, MessageBoxImage.Asterisk, "提示信息") == MessageBoxResult.Yes)
            {
                if (ShowMessageHeader.ShowMessage("再次确认！ 如果选“是”将无法修改表中本用户相关栏目。", MessageBoxButton.YesNo, MessageBoxImage.Asterisk, "提示信息") == MessageBoxResult.No)
                {
                    return;
                }
            }
            else
            {
                return;
            }
            //取得办理前，提交前的状态
            string beforeOpStatus = Fp.Status;
            string afterOpStatus = Fp.Status;


            // Only status "S" changes the task before processing. It gets a number if it has none,
            // the logged-in user as submitter, the current time as submit date, and status "L".
            // Any other status goes straight to process.
            switch (afterOpStatus)
            {
                case "S":
                    switch (beforeOpStatus)
                    {
                        case "S":
                            {
                                //编号分配规则：字段types用以区分表单类型
                                //1.当年时间
                                if (Fp.Task.BianHao == 0)
                                {
                                    // The starting value is the current year times 1000 plus 1, so
                                    // the first number of a year ends in 001.
                                    int bianhao = WcfClient.UnixTimeConverter.CurrentTimeStamp.Year * 1000 + 1;
                                    //修订 2013-08-12
                                    //2.在当年时间内使用从1开始的3位固定长度编码，发生编号已经存在时，累加一
                                    List<int> bianhaos = DatabaseObject_TaskWorkplan.GetPostForSql(new List<string>(), new List<string>()).Select(s => s.BianHao).ToList();
                                    if (bianhaos.Contains(bianhao))
                                    {
                                        Fp.Task.BianHao = bianhaos.Max() + 1;
                                    }
                                    else
                                    {
                                        Fp.Task.BianHao = bianhao;
                                    }
                                }
                            }
                            break;
                    }
                    Fp.Task.Duser_id = _InitLoginDatabaseObjects.Duser.GetId;
                    Fp.Task.Submitdate = WcfClient.UnixTimeConverter.CurrentTimeStamp;
                    //提交后的状态
                    Fp.Task.Status = "L";
                    break;
            }
            //判断运行有效
            if (Fp.process())
            {
                // Keep the record id so that SetFormValue below reloads this task, including a row
                // that was just inserted.
                transactionInfo.Id = Fp.Task.GetId;
                // Once a submit reaches status "L", each transactor gets a dispatch sheet. The
                // sheet is linked to the task, created by the submitter, and copies the title,
                // content and dates.
                if (this.fp.Task.Status == "L")
                {
                    //执行成功时
                    //已完成则提交人自动生成一条派工，为下一步汇总表填报作准备
                    //而不管是否为单人办理或多人办理
                    List<long> duser_ids_in_fp_task_paigongdans = this.fp.Task.PaiGongDans.Select(s => s.DuserId).ToList();
                    bool hasAlert = false;
                    foreach (DatabaseObject_TaskWorkplanTransactor dbo in this.fp.Task.TaskTransactors)
                    {
                        // A transactor who already has a sheet on this task is skipped, so
                        // submitting again does not make duplicates.
                        if (!duser_ids_in_fp_task_paigongdans.Contains(dbo.Duser_id))
                        {
                            DatabaseObject_TaskWorkplanPaiGongDan dbo_new = new DatabaseObject_TaskWorkplanPaiGongDan
                            {
                                Task_id = Fp.Task.GetId,
                                Duser_id = Fp.Task.Duser_id,
                                DuserId = dbo.Duser_id
                            };
                            //自动设置为办事人
                            dbo_new.WanChengFuZeRen = dbo_new.DuserId;
                            dbo_new.Title = this.fp.Task.Title;
                            dbo_new.Content = this.fp.Task.Content;
                            dbo_new.StartDate = this.fp.Task.StartDate;
                            dbo_new.StopDate = this.fp.Task.StopDate;
                            // The notice appears only if at least one new sheet was saved.
                            if (dbo_new.Save(true))
                            {
                                hasAlert = true;
                            }
                        }
                    }
                    if (hasAlert)
                    {
                        MessageBox.Show("已按当前办事人自动生成‘日常工作派工单’");
                    }
                }
                SetFormValue();
                ShowMessageHeader.ShowMessage("操作成功", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息");

            }
            else
            {
                // When processing fails, the status read before the changes is put back. When that
                // status is "S", the number is cleared to zero.
                Fp.Status = beforeOpStatus;
                if (Fp.Status == "S")
                {
                    Fp.BianHao = 0;
                }
                ShowMessageHeader.ShowMessage("操作有误", MessageBoxButton.OK, MessageBoxImage.Hand, "提示信息");

            }
        }

        #endregion

        #region SaveCommand
        /// <summary>
        /// After a successful save, the id is kept and the form is rebuilt, so a new record is
        /// reloaded with its id.
        /// </summary>
        private void Save(object parameter)
        {
            if (Fp.process())
            {
                transactionInfo.Id = Fp.Task.GetId;
                SetFormValue();
            }
            else
            {
                ShowMessageHeader.ShowMessage("操作有误", MessageBoxButton.OK, MessageBoxImage.Hand, "提示信息");
            }
        }

        #endregion

        #region DeleteCommand
        /// <summary>
        /// Deletion needs a saved task whose status is still "S", plus a confirmation. After a
        /// successful delete, Cancel leaves the view.
        /// </summary>
        private void Delete(object parameter)
        {
            if (this.Fp.Task.isSaved())
            {
                if (this.Fp.Task.Status == "S")
                {
                    if (ShowMessageHeader.ShowMessage("是否删除当前记录？", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, "提示信息") == MessageBoxResult.Yes)
                    {
                        if (this.Fp.Task.delete(true))
                        {
                            this.Cancel(true);
                        }
                    }
                }
            }
        }
        #endregion

        #region AnnexCommand
        /// <summary>
        /// The annex view may edit only when the processor's errors contain neither of the two
        /// texts checked below. An unsaved task shows the save-first message instead.
        /// </summary>
        private void Annex(object parameter)
        {
            if (Fp.Task.isSaved())
            {
                taskAnnexDetailViewModel.SetFpInfo(
                    _regionManager, _eventAggregator, Fp.Task.GetId, Fp.SelfMenu.GetId,
                    !Fp.Errors.Contains("已完成") && !Fp.Errors.Contains("角色校验未通过"));
                // SetFpInfo drops the handlers of earlier openings, so only this plan is updated.
                taskAnnexDetailViewModel.UpdateViewRequested += new EventHandler<AnnexEventArgs>(delegate(object s, AnnexEventArgs e)
                {
                    // The annex view's list replaces the task's annexes, and the count and button
                    // text follow it.
                    Fp.Task.Annexs = new ObservableCollection<DatabaseObject_TaskAnnex>(e.Annexs);
                    AnnexCount = Fp.Task.Annexs.Count;
                });
                _regionManager.RequestNavigate("RowDetailRegion", new Uri("/TaskAnnexDetailView", UriKind.Relative));
            }
            else
            {
                MessageBox.Show("请先保存当前文书!");
            }
        }
        #endregion
        #endregion

        #region CancelCommand
        /// <summary>
        /// 打开一个检索视图
        /// </summary>
        /// <param name="parameter"></param>
        public void Cancel(object parameter)
        {
            //取消或保存完成后回到预览状态 
            _eventAggregator.GetEvent<MainViewEvent>().Publish("RiChangGongZuoZongLanView");

            //向DetailRegion发布关闭请求
            CloseViewRequested(this, EventArgs.Empty);

            // 判断视图是否被创建，有可能没被创建 

            bool isCreate = true;

            // Look in DetailsRegion for a composite view whose SelfMainView matches this one. Any
            // exception from the region lookup or the cast is swallowed and leaves isCreate true.
            try
            {
                IRegion r = _regionManager.Regions["DetailsRegion"];

                if (r.Views.Count() > 0)
                {
                    foreach (IDetailCompositeViewModel item in r.Views)
                    {
                        // A match means the view still exists, so the removal and menu broadcast
                        // below are skipped.
                        if (item.TransactionInfo.SelfMainView == this.TransactionInfo.SelfMainView)
                        {
                            isCreate = false;
                        }
                    }
                }
            }
            catch
            {
                ;
            }

            // 如果当前菜单打开时并没有被创建 那么将不处理  

            if (isCreate)
            {
                //移出当前界面，但是不丢弃
                RemoveMainItemView(transactionInfo.SelfMainView, false);
                //获得原有调用的菜单，这是个弹出隐藏菜单
                DatabaseObject_Menu menu_dbo = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.Name == "日常工作总览").ToList());
                //向Shell广播菜单选择（MainView)            
                _eventAggregator.GetEvent<MainViewSelectedEvent>().Publish(menu_dbo.MainView);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The setter always raises the change and rewrites the button text, so a count of 3 makes
        /// the text end in ":3".
        /// </summary>
        public int AnnexCount
        {
            get
            {
                return annexCount;
            }
            set
            {
                annexCount = value;
                RaisePropertyChanged(() => AnnexCount);
                //根据AnnexCount值设置
                AnnexButtonText = "附件:" + annexCount.ToString();
            }
        }

        private int annexCount;

        public string AnnexButtonText
        {
            get
            {
                return annexButtonText;
            }
            set
            {
                if (annexButtonText != value)
                {
                    annexButtonText = value;
                    RaisePropertyChanged(() => AnnexButtonText);
                }
            }
        }

        /// <summary>
        /// The initial text matches a count of zero.
        /// </summary>
        private string annexButtonText = "附件:0";

        /// <summary>
        /// 绑定控制器设置交易信息
        /// </summary>
        public TransactionInfo TransactionInfo
        {
            get
            {
                return transactionInfo;
            }
            // Replacing the info reloads the whole form through SetFormValue, using the new Id and
            // SelfMainView. It raises TransactionType, not TransactionInfo.
            set
            {
                transactionInfo = value;
                RaisePropertyChanged(() => this.TransactionType);
                SetFormValue();
            }
        }

        /// <summary>
        /// 设置操作类型，并相应更表单视图数据
        /// </summary>
        public TransactionType TransactionType
        {
            get
            {
                return this.transactionInfo.TransactionType;
            }
            // This writes into the shared TransactionInfo object, which the composite view model's
            // header binding also reads.
            set
            {
                if (this.transactionInfo.TransactionType != value)
                {
                    this.transactionInfo.TransactionType = value;
                    RaisePropertyChanged(() => TransactionType);
                }
            }
        }

        /// <summary>
        /// 关联打印报表
        /// </summary>
        public string ReportViewName
        {
            get
            {
                return "AsReportView";
            }
        }
        public string ReportViewModelName
        {
            get
            {
                return "AsWorkplanViewModel";
            }
        }
        public string RdlcName
        {
            get
            {
                return "Report.Workplan.rdlc";
            }
        }
        public FormProcessor_TaskWorkplan Fp
        {
            get
            {
                return fp;
            }
            // Fp is replaced by SetFormValue on every load, so code must read it fresh and not
            // keep an old reference.
            set
            {
                if (fp != value)
                {
                    fp = value;
                    RaisePropertyChanged(() => Fp);
                }
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// A new processor is built from the current id and view, and then the submit state is
        /// refreshed, because CanSubmit reads Fp. Annexes are counted only for a saved task,
        /// otherwise the count is 0. The transactor names are reloaded last.
        /// </summary>
        void SetFormValue()
        {
            Fp = new FormProcessor_TaskWorkplan(_eventAggregator, DeleteCommand, SubmitCommand, SaveCommand, PrintCommand, transactionInfo.Id, transactionInfo.SelfMainView);
            SubmitCommand.RaiseCanExecuteChanged();
            if (Fp.Task.isSaved())
            {
                AnnexCount = Fp.Task.Annexs.Count;
            }
            else
            {
                AnnexCount = 0;
            }
            this.UpdateTransactor();
        }

        #endregion

        #region IDetailContentsViewModel

        /// <summary>
        /// This reads Fp, so it needs TransactionInfo to have been set first.
        /// </summary>
        public bool IsEdit()
        {
            return Fp.IsEdit;
        }

        public ICommand TransactorCommand
        {
            get
            {
                return transactorCommand;
            }
        }
        #endregion
    }
}
