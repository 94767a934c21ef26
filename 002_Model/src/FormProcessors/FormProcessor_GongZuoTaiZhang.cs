/*
 * Acts as a bindable view model for one DatabaseObject_GongZuoTaiZhang record. Several properties
 * read and write straight through to the wrapped record, while the input text, the details
 * visibility and the status brush are held in this class. The constructor wires the commands that
 * add and delete notes and attachments, and after each successful change the Notes or Files
 * collection is replaced with a fresh query result. process stamps the record, saves it and
 * recomputes the status brush, which the constructor also computes once.
 */
using Infrastructure;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Model.DatabaseObjects;
using Model.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Model.FormProcessors {
  public class FormProcessor_GongZuoTaiZhang : FormProcessor {
    // Editable properties
    public long IsIndex {
      get { return gongZuoTaiZhang.IsIndex; }
      set {
        if (gongZuoTaiZhang.IsIndex != value) {
          gongZuoTaiZhang.IsIndex = value;
          RaisePropertyChanged(() => IsIndex);
        }
      }
    }

    /// <summary>
    /// The wrapped record that most properties dereference directly, so the constructor must supply
    /// a non-null instance before any binding reads them.
    /// </summary>
    DatabaseObject_GongZuoTaiZhang gongZuoTaiZhang;
    public DatabaseObject_GongZuoTaiZhang GongZuoTaiZhang {
      get { return gongZuoTaiZhang; }
      set {
        if (gongZuoTaiZhang != value) {
          gongZuoTaiZhang = value;
          RaisePropertyChanged(() => GongZuoTaiZhang);
        }
      }
    }

    /// <summary>
    /// Supplies the IsValidation flag checked by setStatusBackground and the Name that process
    /// copies into the record's TableName.
    /// </summary>
    DatabaseObject_TaskTableTemplate template;

    /// <summary>
    /// Replacing the collection, rather than editing it, raises one change notification so bound
    /// lists rebind to the refreshed query result.
    /// </summary>
    public ObservableCollection<DatabaseObject_GongZuoTaiZhangNote> Notes {
      get { return gongZuoTaiZhang.Notes; }
      set {
        if (gongZuoTaiZhang.Notes != value) {
          gongZuoTaiZhang.Notes = value;
          RaisePropertyChanged(() => Notes);
        }
      }
    }

    /// <summary>
    /// Shared input: OnAddNote saves it as a note, OnAddFile attaches it as the file's note, and
    /// each clears it only after a successful save.
    /// </summary>
    string inputNote;
    public string InputNote {
      get { return inputNote; }
      set {
        if (inputNote != value) {
          inputNote = value;
          RaisePropertyChanged(() => InputNote);
        }
      }
    }
    public ObservableCollection<DatabaseObject_GongZuoTaiZhangFile> Files {
      get { return gongZuoTaiZhang.Files; }
      set {
        if (gongZuoTaiZhang.Files != value) {
          gongZuoTaiZhang.Files = value;
          RaisePropertyChanged(() => Files);
        }
      }
    }
    string inputFilename;
    public string InputFilename {
      get { return inputFilename; }
      set {
        if (inputFilename != value) {
          inputFilename = value;
          RaisePropertyChanged(() => InputFilename);
        }
      }
    }
    /// <summary>
    /// Starts collapsed; OnDisplayDetails flips it between Collapsed and Visible on each call.
    /// </summary>
    Visibility detailsVisibility = Visibility.Collapsed;
    public Visibility DetailsVisibility {
      get { return detailsVisibility; }
      set {
        if (detailsVisibility != value) {
          detailsVisibility = value;
          RaisePropertyChanged(() => DetailsVisibility);
        }
      }
    }
    public bool IsSelected {
      get { return gongZuoTaiZhang.IsSelected; }
      set {
        if (gongZuoTaiZhang.IsSelected != value) {
          gongZuoTaiZhang.IsSelected = value;
          RaisePropertyChanged(() => IsSelected);
          // The event is published only on a real change, after the property notification, with
          // the menu's main view as its payload.
          _eventAggregator.GetEvent<DataSelectedEvent>().Publish(menu.MainView);
        }
      }
    }
    System.Windows.Media.Brush statusBackground = System.Windows.Media.Brushes.White;
    public System.Windows.Media.Brush StatusBackground {
      get { return statusBackground; }
      set {
        if (statusBackground != value) {
          statusBackground = value;
          RaisePropertyChanged(() => StatusBackground);
        }
      }
    }
    /// <summary>
    /// Picks red when the record's validity date check fires and white in every other case,
    /// including any failure while reading data.
    /// </summary>
    void setStatusBackground() {
      try {
        int days;
        DateTime ozDate;
        // All three must hold: the template flag equals "是", the "有效期" profile entry parses as a
        // date, and the "提前提醒天数" entry parses as an int. For example, a days entry of "abc" fails
        // TryParse, so the brush is white.
        if (template.IsValidation == "是" && DateTime.TryParse(gongZuoTaiZhang.Profile["有效期"], out ozDate) && int.TryParse(gongZuoTaiZhang.Profile["提前提醒天数"], out days)) {
          StatusBackground = FormProcessor.IsYouXiaoRiQiValidity(ozDate, days) ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.White;
        }
        else {
          StatusBackground = System.Windows.Media.Brushes.White;
        }
      }
      catch {
        // Any exception falls back to white, so a failed check never leaves an earlier red brush
        // in place.
        StatusBackground = System.Windows.Media.Brushes.White;
      }
    }
    // Commands

    public FormProcessor_GongZuoTaiZhang(IEventAggregator eventAggregator, DatabaseObject_GongZuoTaiZhang gongZuoTaiZhang, DatabaseObject_Menu menu, DatabaseObject_TaskTableTemplate template) {
      // Every field must be assigned before setStatusBackground runs at the end, because it reads
      // both the template and the record.
      this._eventAggregator = eventAggregator;
      this.gongZuoTaiZhang = gongZuoTaiZhang;
      this.menu = menu;
      this.template = template;

      this.DisplayDetailsCommand = new DelegateCommand(OnDisplayDetails);
      this.AddNoteCommand = new DelegateCommand(OnAddNote);
      this.DeleteNoteCommand = new DelegateCommand<object>(OnDeleteNote);
      this.AddFileCommand = new DelegateCommand(OnAddFile);
      this.OpenFileDialogCommand = new DelegateCommand(OnOpenFileDialog);
      this.DownFileCommand = new DelegateCommand<object>(OnDownFile);
      this.DeleteFileCommand = new DelegateCommand<object>(OnDeleteFile);
      this.SaveCommand = new DelegateCommand(OnSave);
      this.setStatusBackground();
    }
    public ICommand DisplayDetailsCommand { get; private set; }
    public ICommand AddNoteCommand { get; private set; }
    public ICommand DeleteNoteCommand { get; private set; }
    public ICommand AddFileCommand { get; private set; }
    public ICommand OpenFileDialogCommand { get; private set; }
    public ICommand DownFileCommand { get; private set; }
    public ICommand DeleteFileCommand { get; private set; }
    public ICommand SaveCommand { get; private set; }
    void OnSave() {
      // A failed save shows an error message; a successful save gives no feedback.
      if (!process()) {
        ShowMessageHeader.ShowMessage("错误信息:保存有误!", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息");
      }
    }
    void OnDownFile(object file_id) {
      // The command parameter must be the numeric file id; a value that cannot be parsed throws a
      // FormatException here.
      long _file_id = long.Parse(file_id.ToString());
      var f = new DatabaseObject_GongZuoTaiZhangFile();
      // The download is attempted only if the file row loads for that id.
      if (f.load(_file_id)) {

        var remote_path = $"/var/www/evdenex/publicdocuments/uploaded-files/desktop/file/gongzuotaizhang/{f.GetId}";
        // Prefixing the id keeps attachments with the same name apart. For example, id 12 and
        // "a.pdf" become "12a.pdf" under the local folder.
        var local_path = $"{Settings.LOCAL_GONGZUOTAIZHANG_PATH}{f.GetId}{f.Filename}";
        byte[] fileData = new byte[0];
        try {
          fileData = WcfClient.NetTcpDatabaseObjectsClient.DownloadFile(remote_path);
        }
        catch (Exception ex) {
          // On a transfer error the message is shown and nothing is written locally.
          MessageBox.Show(ex.Message);
          return;
        }
        // An empty result, such as the initial zero-length array, writes no file.
        if (fileData.Length > 0) {
          FileHeader.SaveDocument(local_path, fileData, false);
        }
      }
    }
    void OnDeleteFile(object file_id) {
      long _file_id = long.Parse(file_id.ToString());
      if (ShowMessageHeader.ShowMessage("是否删除附件 ?", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, "提示信息") == MessageBoxResult.OK) {
        // After the row is deleted, the whole list is reloaded rather than having the item removed
        // locally.
        if (Files.Where(w => w.GetId == _file_id).FirstOrDefault().delete()) {
          Files = new ObservableCollection<DatabaseObject_GongZuoTaiZhangFile>(DatabaseObject_GongZuoTaiZhangFile.GetPosts(new Dictionary<string, List<string>> { { "where", new List<string> { $"gongzuotaizhang_files.id={gongZuoTaiZhang.GetId}" } } }).Values);
        }
      }
    }
    void OnOpenFileDialog() {
      // The chosen path becomes InputFilename, which OnAddFile reads.
      InputFilename = FileHeader.OpenDocument();
    }
    void OnAddFile() {
      if (StringHelper.IsNullOrWhiteSpace(InputFilename)) {
        return;
      }
      FileInfo fi = new FileInfo(InputFilename);
      if (StringHelper.IsNullOrWhiteSpace(InputFilename) || !fi.Exists) {
        return;
      }
      // Attachments are linked by the record's id, so the record has to be saved before a file can
      // be added.
      if (!gongZuoTaiZhang.isSaved()) {
        ShowMessageHeader.ShowMessage("请先保存当前记录 !", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息");
        return;
      }
      // Errors is reset first so that only this validation's messages count; just the first one is
      // shown.
      this.Errors = new ObservableCollection<string>();
      this.ValidateAnnexFileName(this.InputFilename, false);
      if (this.Errors.Count > 0) {
        MessageBox.Show(Errors.FirstOrDefault());
        return;
      }
      // The new row's Id is set to the record's id, the same value that the reload query below
      // filters on.
      var gzzf = new DatabaseObject_GongZuoTaiZhangFile() {
        PathFilename = InputFilename,
        Id = gongZuoTaiZhang.GetId
      };
      // Only the name part is stored. For example, "C:\docs\a.pdf" gives "a.pdf".
      gzzf.Filename = Path.GetFileName(gzzf.PathFilename);
      gzzf.Note = InputNote;
      if (gzzf.Save()) {
        Files = new ObservableCollection<DatabaseObject_GongZuoTaiZhangFile>(DatabaseObject_GongZuoTaiZhangFile.GetPosts(new Dictionary<string, List<string>> { { "where", new List<string> { $"gongzuotaizhang_files.id={gongZuoTaiZhang.GetId}" } } }).Values);
        InputNote ="";
        InputFilename = "";
      }
      else {
        ShowMessageHeader.ShowMessage("错误信息:添加文件有误!", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息");
      }
    }
    void OnDeleteNote(object note_id) {
      // As with files, the parameter must be the numeric note id.
      long _note_id = long.Parse(note_id.ToString());
      if (ShowMessageHeader.ShowMessage("是否删除备注 ?", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, "提示信息") == MessageBoxResult.OK) {
        if (Notes.Where(w => w.GetId == _note_id).FirstOrDefault().delete()) {
          Notes = new ObservableCollection<DatabaseObject_GongZuoTaiZhangNote>(DatabaseObject_GongZuoTaiZhangNote.GetPosts(new Dictionary<string, List<string>> { { "where", new List<string> { $"gongzuotaizhang_notes.id={gongZuoTaiZhang.GetId}" } } }).Values);
        }
      }
    }

    void OnAddNote() {
      if (StringHelper.IsNullOrWhiteSpace(InputNote)) {
        return;
      }
      // Notes are keyed by the record's id, so an unsaved record cannot take notes.
      if (!gongZuoTaiZhang.isSaved()) {
        ShowMessageHeader.ShowMessage("请先保存当前记录 !", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息");
        return;
      }
      var note = new Model.DatabaseObjects.DatabaseObject_GongZuoTaiZhangNote() { Id = this.gongZuoTaiZhang.GetId, Note = this.InputNote };
      if (note.Save()) {
        Notes = new ObservableCollection<DatabaseObject_GongZuoTaiZhangNote>(DatabaseObject_GongZuoTaiZhangNote.GetPosts(new Dictionary<string, List<string>> { { "where", new List<string> { $"gongzuotaizhang_notes.id={gongZuoTaiZhang.GetId}" } } }).Values);
        InputNote = "";
      }
      else {
        ShowMessageHeader.ShowMessage("错误信息:添加备注有误!", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息");
      }
    }
    void OnDisplayDetails() {
      // Each call inverts the current state, so two calls restore the original visibility.
      if (DetailsVisibility == Visibility.Collapsed) {
        DetailsVisibility = Visibility.Visible;
      }
      else {
        DetailsVisibility = Visibility.Collapsed;
      }
    }
    public override bool process() {
      // The timestamp and table name are set before Save so that both are persisted with the
      // record.
      this.gongZuoTaiZhang.Ts_update = WcfClient.UnixTimeConverter.CurrentTimeStamp;
      this.gongZuoTaiZhang.TableName = this.template.Name;
      // process reports whether Save succeeded.
      bool saved = this.gongZuoTaiZhang.Save();
      // The brush is recomputed whether or not the save succeeded, so it reflects the profile
      // values that were just edited.
      this.setStatusBackground();
      return saved;
    }
  }

}
