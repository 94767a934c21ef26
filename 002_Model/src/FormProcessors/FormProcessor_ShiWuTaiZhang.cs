/*
 * Backs one ledger record in the UI: it wraps a DatabaseObject_ShiWuTaiZhang with its table
 * template and menu, and exposes bindable properties and commands for notes, attached files, a
 * details panel and saving. Notes, Files, IsIndex and IsSelected read and write straight through
 * to the wrapped record, while the typed note, chosen file path, panel visibility and background
 * brush are held in fields here. Adding a note or a file requires the record to be saved first,
 * and afterwards the child list is reloaded from the database by the record's id. The background
 * brush is worked out from the template's validation flag and two profile values, at construction
 * and again after every process() call.
 */
using Infrastructure;
using Microsoft.Practices.Prism.Commands;
using Model.DatabaseObjects;
using Model.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Model.FormProcessors
{
    /// <summary>
    /// Each instance serves one record, so every command acts on that record's notes and files.
    /// </summary>
    public class FormProcessor_ShiWuTaiZhang : FormProcessor
    {
        /// <summary>
        /// Supplies the table name written on save and the validation flag read by
        /// setStatusBackground.
        /// </summary>
        DatabaseObject_TaskTableTemplate template = null;
        DatabaseObject_ShiWuTaiZhang shiWuTaiZhang = null;
        /// <summary>
        /// Text typed for a new note; AddFile also saves it as the file's note.
        /// </summary>
        string inputNote = null;
        /// <summary>
        /// Local path picked in the open-file dialog, cleared after a successful upload.
        /// </summary>
        string inputFilename = null;
        Visibility detailsVisibility = Visibility.Collapsed;
        Brush statusBackground = Brushes.White;

        public FormProcessor_ShiWuTaiZhang(Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator, DatabaseObject_ShiWuTaiZhang shiWuTaiZhang, DatabaseObject_Menu menu, DatabaseObject_TaskTableTemplate template)
        {
            _eventAggregator = eventAggregator;
            this.shiWuTaiZhang = shiWuTaiZhang;
            this.menu = menu;
            this.template = template;

            DisplayDetailsCommand = new DelegateCommand(this.OnDisplayDetails);
            AddNoteCommand = new DelegateCommand(this.OnAddNote);
            DeleteNoteCommand = new DelegateCommand<object>(this.OnDeleteNote);
            AddFileCommand = new DelegateCommand(this.OnAddFile);
            OpenFileDialogCommand = new DelegateCommand(this.OnOpenFileDialog);
            DownFileCommand = new DelegateCommand<object>(this.OnDownFile);
            DeleteFileCommand = new DelegateCommand<object>(this.OnDeleteFile);
            SaveCommand = new DelegateCommand(this.OnSave);

            // Runs last because it reads template and shiWuTaiZhang, which are only assigned
            // above.
            setStatusBackground();
        }



        private void OnSave()
        {
            // Shows an error (save failed) only when process() reports false; success is silent.
            if (!process())
            {
                ShowMessageHeader.ShowMessage("错误信息:保存有误!", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息", true);
            }
        }

        private void OnDownFile(object file_id)
        {
            // The command parameter comes from the view and is parsed through its string form into
            // the file id.
            long id = long.Parse(file_id.ToString());
            DatabaseObject_ShiWuTaiZhangFile fileObj = new DatabaseObject_ShiWuTaiZhangFile();

            // The download only proceeds if the file row can be loaded by that id.
            if (fileObj.load(id))
            {
                // The server copy is named by the file's id alone, under a fixed server directory.
                string remotepath = "/var/www/evdenex/publicdocuments/uploaded-files/desktop/file/shiwutaizhang/" + fileObj.GetId.ToString();
                // The local name is the id followed by the original file name, e.g. id 42 and
                // "a.pdf" give the local folder plus "42a.pdf", so two uploads with the same name
                // do not collide.
                string localpath = Settings.LOCAL_SHIWUTAIZHANG_PATH + fileObj.GetId.ToString() + fileObj.Filename;

                byte[] fileBytes = new byte[0];
                //下载后的byte[]
                try
                {
                    // A failed download shows the exception text and stops without writing
                    // anything locally.
                    fileBytes = WcfClient.NetTcpDatabaseObjectsClient.DownloadFile(remotepath);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }

                // An empty byte array is treated as nothing to save.
                if (fileBytes.Length> 0)
                {
                    FileHeader.SaveDocument(localpath, fileBytes);                    
                }
            }
        }

        private void OnDeleteFile(object file_id)
        {
            long _file_id = long.Parse(file_id.ToString());

            // Nothing is deleted unless the user confirms with OK.
            if (ShowMessageHeader.ShowMessage("是否删除附件 ?", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, "提示信息", true) != MessageBoxResult.OK)
                return;

            // After a successful delete the list is rebuilt from a fresh query rather than by
            // removing the item, so it matches what the database now holds.
            if (Files.Where(w => w.GetId == _file_id).FirstOrDefault().delete(true))
                Files = new ObservableCollection<DatabaseObject_ShiWuTaiZhangFile>(DatabaseObject_ShiWuTaiZhangFile.GetPosts(new Dictionary<string, List<string>>()
                    {
                        {"where", new List<string>(){ "shiwutaizhang_files.id=" + shiWuTaiZhang.GetId.ToString() } }
                    }).Values
                );
        }

        private void OnOpenFileDialog()
        {
            // Only records the chosen path; the upload happens later through AddFileCommand.
            InputFilename = FileHeader.OpenDocument();
        }

        private void OnAddFile()
        {
            if (StringHelper.IsNullOrWhiteSpace(InputFilename))
                return;

            // The path must point to an existing local file, otherwise the command does nothing.
            FileInfo fileinfo = new FileInfo(InputFilename);

            if (StringHelper.IsNullOrWhiteSpace(InputFilename) ||
                fileinfo.Exists == false)
                return;

            // Files are linked to the record's id, so an unsaved record has no id to attach them
            // to.
            if (shiWuTaiZhang.isSaved() == false)
            {
                ShowMessageHeader.ShowMessage("请先保存当前记录 !", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息", true);
                return;
            }

            // Errors is replaced with an empty list before the check so that only messages from
            // this check are counted; the first one is shown and the upload is skipped.
            Errors = new ObservableCollection<string>();

            ValidateAnnexFileName(InputFilename, false);
            if (Errors.Count > 0)
            {
                MessageBox.Show(Errors.FirstOrDefault());
                return;
            }

            // The file object takes the record's id, and the same id is used below to reload the
            // file list.
            DatabaseObject_ShiWuTaiZhangFile fileObj = new DatabaseObject_ShiWuTaiZhangFile
            {
                PathFilename = InputFilename,
                Id = shiWuTaiZhang.GetId,
            };
            fileObj.Filename = Path.GetFileName(fileObj.PathFilename);
            fileObj.Note = InputNote;

            // On success the list is reloaded and both inputs are cleared so the same file is not
            // added twice; on failure the inputs are kept for a retry.
            if (fileObj.Save(true) == true)
            {
                Files = new ObservableCollection<DatabaseObject_ShiWuTaiZhangFile>(DatabaseObject_ShiWuTaiZhangFile.GetPosts(new Dictionary<string, List<string>>()
                    {
                        {"where", new List<string>(){ "shiwutaizhang_files.id=" + shiWuTaiZhang.GetId.ToString() } }
                    }).Values
                );

                InputNote = "";
                InputFilename = "";               
            }
            else
            {
                ShowMessageHeader.ShowMessage("错误信息:添加文件有误!", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息", true);
            }
        }

        private void OnDeleteNote(object note_id)
        {
            // Same pattern as file deletion: parse the id, confirm, delete, then reload the notes
            // from the database.
            long _note_id = long.Parse(note_id.ToString());

            if (ShowMessageHeader.ShowMessage("是否删除备注 ?", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, "提示信息", true) != MessageBoxResult.OK)
                return;

            if (Notes.Where(w => w.GetId == _note_id).FirstOrDefault().delete(true))
                Notes = new ObservableCollection<DatabaseObject_ShiWuTaiZhangNote>(DatabaseObject_ShiWuTaiZhangNote.GetPosts(new Dictionary<string, List<string>>()
                    {
                        {"where", new List<string>(){ "shiwutaizhang_notes.id=" + shiWuTaiZhang.GetId.ToString() } }
                    }).Values
                );
        }

        private void OnAddNote()
        {
            // Blank or whitespace-only notes are ignored without any message.
            if (StringHelper.IsNullOrWhiteSpace(InputNote))
                return;

            if (shiWuTaiZhang.isSaved() == false)
            {
                ShowMessageHeader.ShowMessage("请先保存当前记录 !", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息", true);
                return;
            }

            // The note is bound to the record's id, which is why the record must already be saved.
            DatabaseObject_ShiWuTaiZhangNote noteObj = new DatabaseObject_ShiWuTaiZhangNote
            {
                Id = shiWuTaiZhang.GetId,
                Note = InputNote,
            };

            if (noteObj.Save(true) == true)
            {
                Notes = new ObservableCollection<DatabaseObject_ShiWuTaiZhangNote>(DatabaseObject_ShiWuTaiZhangNote.GetPosts(new Dictionary<string, List<string>>()
                    {
                        {"where", new List<string>(){ "shiwutaizhang_notes.id=" + shiWuTaiZhang.GetId.ToString() } }
                    }).Values
                );

                // Cleared only after a successful save so that a failed note can be retried.
                InputNote = "";
            }
            else
            {
                ShowMessageHeader.ShowMessage("错误信息:添加备注有误!", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息", true);
            }
        }

        private void OnDisplayDetails()
        {
            // Toggles the details panel: Collapsed becomes Visible and any other value becomes
            // Collapsed.
            if (DetailsVisibility == Visibility.Collapsed)
                DetailsVisibility = Visibility.Visible;
            else
                DetailsVisibility = Visibility.Collapsed;
        }

        public override bool process()
        {            
            // The update timestamp and the template's table name are stamped on the record before
            // every save.
            shiWuTaiZhang.Ts_update = WcfClient.UnixTimeConverter.CurrentTimeStamp;
            shiWuTaiZhang.TableName = template.Name;
            bool saved = shiWuTaiZhang.Save(true);

            // Recomputed after saving, since edited profile dates may change the highlight.
            setStatusBackground();

            // The result of Save is passed on to the caller.
            return saved;
        }

        /// <summary>
        /// Reads and writes the record's own value, raising change notification only when it
        /// actually differs.
        /// </summary>
        public long IsIndex
        {
            get { return shiWuTaiZhang.IsIndex; }
            set
            {
                if (shiWuTaiZhang.IsIndex != value)
                {
                    shiWuTaiZhang.IsIndex = value;
                    RaisePropertyChanged(() => IsIndex);
                }
            }
        }

        public DatabaseObject_ShiWuTaiZhang ShiWuTaiZhang
        {
            get { return shiWuTaiZhang; }
            set
            {
                if (shiWuTaiZhang != value)
                {
                    shiWuTaiZhang = value;
                    RaisePropertyChanged(() => ShiWuTaiZhang);
                }
            }
        }

        /// <summary>
        /// Replacing this collection replaces the record's Notes, so the record and the view share
        /// one list.
        /// </summary>
        public ObservableCollection<DatabaseObject_ShiWuTaiZhangNote> Notes
        {
            get { return shiWuTaiZhang.Notes; }
            set
            {
                if (shiWuTaiZhang.Notes != value)
                {
                    shiWuTaiZhang.Notes = value;
                    RaisePropertyChanged(() => Notes);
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

        /// <summary>
        /// Like Notes, storage lives on the record and a new collection writes through to it.
        /// </summary>
        public ObservableCollection<DatabaseObject_ShiWuTaiZhangFile> Files
        {
            get { return shiWuTaiZhang.Files; }
            set
            {
                if (shiWuTaiZhang.Files != value)
                {
                    shiWuTaiZhang.Files = value;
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

        /// <summary>
        /// A real change also publishes DataSelectedEvent with the menu's main view, so other views
        /// can react to the selection.
        /// </summary>
        public bool IsSelected
        {
            get { return shiWuTaiZhang.IsSelected; }
            set
            {
                if (shiWuTaiZhang.IsSelected != value)
                {
                    shiWuTaiZhang.IsSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                    _eventAggregator.GetEvent<DataSelectedEvent>().Publish(menu.MainView);
                }
            }
        }

        public Brush StatusBackground
        {
            get { return statusBackground; }
            set
            {
                if (statusBackground != value)
                {
                    statusBackground = value;
                    RaisePropertyChanged(() => StatusBackground);
                }
            }
        }

        /// <summary>
        /// 设置当前记录的主题颜色 !
        /// </summary>
        private void setStatusBackground()
        {
            try
            {
                int advance_days;
                DateTime validity_date;

                // Highlighting applies only when the template's validation flag is "是" and both
                // the validity date and the reminder-days profile values parse; otherwise the
                // brush is white.
                if (template.IsValidation == "是" &&
                    DateTime.TryParse(shiWuTaiZhang.Profile["有效期"], out validity_date) &&
                    int.TryParse(shiWuTaiZhang.Profile["提前提醒天数"], out advance_days)
                    )
                {
                    // Red when IsYouXiaoRiQiValidity returns true for that date and day count,
                    // white when it returns false.
                    StatusBackground = IsYouXiaoRiQiValidity(validity_date, advance_days) == true ? Brushes.Red : Brushes.White;
                }
                else
                {
                    StatusBackground = Brushes.White;
                }
            }
            catch
            {
                // Any exception while reading the profile or checking the dates falls back to
                // white rather than failing construction or save.
                StatusBackground = Brushes.White;
            }
        }

        /// <summary>
        /// Each command is created once in the constructor and bound by the view; the setters are
        /// private so the bindings cannot be swapped.
        /// </summary>
        public ICommand DisplayDetailsCommand { 
            get; 
            private set; 
        }

        public ICommand AddNoteCommand
        {
            get; private set;
        }

        public ICommand DeleteNoteCommand
        {
            get; private set;
        }

        public ICommand AddFileCommand
        {
            get; private set;
        }

        public ICommand OpenFileDialogCommand
        {
            get; private set;
        }

        /// <summary>
        /// Takes the file id as its parameter, as does DeleteFileCommand.
        /// </summary>
        public ICommand DownFileCommand
        {
            get; private set;
        }

        public ICommand DeleteFileCommand
        {
            get; private set;
        }

        /// <summary>
        /// Runs process() and reports a failure through a message box.
        /// </summary>
        public ICommand SaveCommand
        {
            get; private set;
        }
    }
}
