/*
 * Wraps one document record for list display and editing, and manages its attached files. The
 * constructor keeps the record and menu, creates the five commands and looks up the category menu
 * whose id equals the record's WenDangFenLei. Attaching is a pick-then-add flow: OnOpenFileDialog
 * fills InputFilename, then OnAddFile checks and saves a new file row and reloads Files. Downloads
 * and deletes take the file id as their command parameter. Editing Title, Content or WenDangFenLei
 * sets IsEdit, and process saves only when IsEdit is true.
 */
namespace Model.FormProcessors
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Input;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Model.Helpers;
    using Model.DatabaseObjects;
    using Infrastructure;
    using WcfClient;

    public class FormProcessor_WenDang : FormProcessor
    {
        /// <summary>
        /// The bound properties below read from and write to this record, so edits land on the
        /// object the caller passed in.
        /// </summary>
        public DatabaseObject_DataWenDang data;
        private string inputFilename = null;
        private string inputNote = null;
        private DatabaseObject_Menu wenDangFenLeiMenu;
        /// <summary>
        /// Starts collapsed; OnDisplayDetails toggles it between collapsed and visible.
        /// </summary>
        private Visibility detailsVisibility = Visibility.Collapsed;

        public FormProcessor_WenDang(IEventAggregator eventAggregator, DatabaseObject_DataWenDang data, DatabaseObject_Menu menu)
        {
            _eventAggregator = eventAggregator;
            this.data = data;
            this.menu = menu;

            this.DisplayDetailsCommand = new DelegateCommand(OnDisplayDetails);
            this.AddFileCommand = new DelegateCommand(OnAddFile);
            this.OpenFileDialogCommand = new DelegateCommand(OnOpenFileDialog);
            this.DownFileCommand = new DelegateCommand<object>(OnDownFile);
            this.DeleteFileCommand = new DelegateCommand<object>(OnDeleteFile);

            wenDangFenLeiMenu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == this.data.WenDangFenLei).ToList());
        }

        private void OnDownFile(object file_id)
        {
            // The parameter's text form is parsed, so a value that does not convert to a long
            // throws here.
            long _file_id = long.Parse(file_id.ToString());
            DatabaseObject_DataWenDangFile file = new DatabaseObject_DataWenDangFile();
            if (file.load(_file_id))
            {
                // The server path is the data path plus the file id. The local path appends the id
                // and then the file name: id 12 and report.doc give localDataPath +
                // "12report.doc".
                string ServerFilename = DatabaseObject_DataWenDangFile.serviceDataPath + file.GetId;
                string LocalFilename = DatabaseObject_DataWenDangFile.localDataPath + file.GetId + file.Filename;
                byte[] byts = new byte[0];
                // Any download exception is shown in a message box and ends the method, so nothing
                // is written locally.
                try
                {
                    byts = WcfClient.NetTcpDatabaseObjectsClient.DownloadFile(ServerFilename);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                    return;
                }
                // An empty byte array writes no local file.
                if (byts.Length != 0)
                    FileHeader.SaveDocument(LocalFilename, byts);
            }
        }

        private void OnDeleteFile(object file_id)
        {
            long _file_id = long.Parse(file_id.ToString());
            if (ShowMessageHeader.ShowMessage("是否删除附件 ?", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) == MessageBoxResult.OK)
            {
                // Deletes the row in the current Files list that matches the id, and reloads the
                // list only when the delete succeeds.
                if (Files.Where(w => w.GetId == _file_id).FirstOrDefault().delete())
                {
                    // The reload filters on data_wendang_files.id equal to this record's id, the
                    // same query OnAddFile uses.
                    Files = new ObservableCollection<DatabaseObject_DataWenDangFile>(DatabaseObject_DataWenDangFile.GetPosts(new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> {
                            { "where", new System.Collections.Generic.List<string> { "data_wendang_files.id=" + data.GetId } }
                        }).Values);
                }
            }
        }

        private void OnOpenFileDialog()
        {
            this.InputFilename = FileHeader.OpenDocument();
        }

        private void OnAddFile()
        {
            // Blank input, or a path that does not exist on disk, returns without a message.
            if (StringHelper.IsNullOrWhiteSpace(InputFilename))
                return;
            FileInfo info = new FileInfo(InputFilename);
            if (StringHelper.IsNullOrWhiteSpace(InputFilename) || !info.Exists)
            {
                return;
            }
            // A file cannot be attached until the record itself has been saved.
            if (!data.isSaved())
            {
                ShowMessageHeader.ShowMessage("请先保存当前记录 !", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // Errors is replaced, so only this file-name check counts. If it fails, the first
            // message is shown and nothing is saved.
            Errors = new ObservableCollection<string>();
            ValidateAnnexFileName(InputFilename, false);
            if (Errors.Count > 0)
            {
                MessageBox.Show(Errors.FirstOrDefault());
                return;
            }
            // Id is set to the record's id, linking the file row to it, while PathFilename keeps
            // the full local path.
            DatabaseObject_DataWenDangFile file = new DatabaseObject_DataWenDangFile
            {
                PathFilename = InputFilename,
                Id = data.GetId
            };
            file.Filename = Path.GetFileName(file.PathFilename);
            file.Note = InputNote;
            if (file.Save())
            {
                Files = new ObservableCollection<DatabaseObject_DataWenDangFile>(DatabaseObject_DataWenDangFile.GetPosts(new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> {
                            { "where", new System.Collections.Generic.List<string> { "data_wendang_files.id=" + data.GetId } }
                        }).Values);
                // The inputs are cleared only after a successful save, so a failed add keeps them
                // for another try.
                InputNote = "";
                InputFilename = "";
            }
            else
                ShowMessageHeader.ShowMessage("错误信息:添加文件有误!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
        private void OnDisplayDetails()
        {
            if (DetailsVisibility == Visibility.Collapsed)
                DetailsVisibility = Visibility.Visible;
            else
                DetailsVisibility = Visibility.Collapsed;
        }

        #region 属性
        public long IsIndex
        {
            get { return data.IsIndex; }
            set
            {
                if (data.IsIndex != value)
                {
                    data.IsIndex = value;
                    RaisePropertyChanged(() => IsIndex);
                }
            }
        }

        public long WenDangFenLei
        {
            get { return data.WenDangFenLei; }
            set
            {
                if (data.WenDangFenLei != value)
                {
                    data.WenDangFenLei = value;
                    RaisePropertyChanged(() => WenDangFenLei);
                    // IsEdit is raised after the notification; process saves only when it is set.
                    IsEdit = true;
                }
            }
        }

        public string Title
        {
            get { return data.Title; }
            set
            {
                if (data.Title != value)
                {
                    data.Title = value;
                    RaisePropertyChanged(() => Title);
                    IsEdit = true;
                }
            }
        }

        public string Content
        {
            get { return data.Content; }
            set
            {
                if (data.Content != value)
                {
                    data.Content = value;
                    RaisePropertyChanged(() => Content);
                    IsEdit = true;
                }
            }
        }

        public ObservableCollection<DatabaseObject_DataWenDangFile> Files
        {
            // Files lives on the record itself, so assigning it replaces the record's list.
            get { return data.Files; }
            set
            {
                if (data.Files != value)
                {
                    data.Files = value;
                    RaisePropertyChanged(() => Files);
                }
            }
        }

        public string InputFilename
        { 
            get { return inputFilename; }
            set
            {
                if (inputFilename != value)
                {
                    inputFilename = value;
                    RaisePropertyChanged(() => InputFilename);
                }
            }
        }

        public string InputNote
        {
            get { return inputNote; }
            set
            {
                if (inputNote != value)
                {
                    inputNote = value;
                    RaisePropertyChanged(() => InputNote);
                }
            }
        }

        public Visibility DetailsVisibility
        {

            get { return detailsVisibility; }
            set
            {
                if (detailsVisibility != value)
                {
                    detailsVisibility = value;
                    RaisePropertyChanged(() => DetailsVisibility);
                }
            }
        }

        public DatabaseObject_Menu WenDangFenLeiMenu
        {
            // The setter always notifies, even for an equal value, and copies the new menu's id
            // into WenDangFenLei, which sets IsEdit when that id changes.
            get => wenDangFenLeiMenu;
            set
            {
                wenDangFenLeiMenu = value;
                RaisePropertyChanged(() => WenDangFenLeiMenu);
                WenDangFenLei = wenDangFenLeiMenu.GetId;
            }
        }



        public bool IsSelected
        {
            get { return data.IsSelected; }
            set
            {
                if (data.IsSelected != value)
                {
                    data.IsSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                    // Publishes the owning menu's MainView on every selection change.
                    _eventAggregator.GetEvent<DataSelectedEvent>().Publish(menu.MainView);
                }
            }
        }

        public ICommand DisplayDetailsCommand { get; private set; }
        public ICommand AddFileCommand { get; private set; }
        public ICommand OpenFileDialogCommand { get; private set; }
        public ICommand DownFileCommand { get; private set; }
        public ICommand DeleteFileCommand { get; private set; }
        public Brush StatusBackground
        {
            get { return Brushes.White; }
        }
        #endregion

        /// <summary>
        /// Stamps Ts_update and saves only when something was edited. An unedited record returns
        /// false without saving.
        /// </summary>
        public override bool process()
        {
            if (IsEdit)
            {
                data.Ts_update = UnixTimeConverter.CurrentTimeStamp;
                return data.Save();
            }
            
            return false;
        }
    }
}
