/*
 * Builds and saves one task annex record. The constructor ties a new annex to the given id and to
 * the login-time menu whose id matches menu_id. The open-file command stores the picked path in
 * OpenFileName. process then uploads that file, copies its bare name and the note onto the annex,
 * and saves it. OpenFileName and Note validate on every set, and SetInitialValidState runs the
 * same checks at construction, so the error state covers both fields before any input.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Events;
using Model.Helpers;
using Model.DatabaseObjects;
using System.Windows.Input;
using System.Windows;
using Infrastructure;
using System.Windows.Controls;
using WcfClient;
using System.Linq;

namespace Model.FormProcessors
{
    public class FormProcessor_TaskAnnex : FormProcessor
    {
        private readonly ICommand openFileDialogCommand;

        public FormProcessor_TaskAnnex(IRegionManager regionManager, IEventAggregator eventAggregator,
            DelegateCommand<object> SubmitCommand, long id, long menu_id)
        {
            if (regionManager == null)
            {
                throw new ArgumentNullException(nameof(regionManager));
            }

            if (eventAggregator == null)
            {
                throw new ArgumentNullException(nameof(eventAggregator));
            }
            __construct(SubmitCommand);
            this._id = id;
            // The menu is looked up among the login-time menus by id, and getOneMenu receives the
            // list of matches. Its GetId is then copied onto the annex as Menu_id.
            menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == menu_id).ToList());
            annex = new DatabaseObject_TaskAnnex();
            // The annex carries the id passed to the constructor rather than one of its own, and
            // this value goes into the saved record.
            Annex.Id = this._id;
            Annex.Menu_id = menu.GetId;
            openFileDialogCommand = new DelegateCommand<object>(this.OpenFile);
            // Runs validation once on the still-null fields, so both fields have an error state
            // before the user types anything.
            SetInitialValidState();
        }

        #region Fields
        private long _id;
        private DatabaseObject_TaskAnnex annex;
        private string openFileName;
        private string note;
        #endregion

        #region Properties

        private void OpenFile(object parameter)
        {
            this.OpenFileName = FileHeader.OpenDocument();
        }

        /// <summary>
        /// Returns true only when validation reports no error, the upload of OpenFileName succeeds
        /// and the save succeeds. Each failure returns false at once, so a failed upload leaves
        /// Filename and Note unset on the annex.
        /// </summary>
        public override bool process()
        {
            if (notError())
            {
                if (Annex.UploadFile(OpenFileName))
                {
                    // Only the name part is stored: a path C:\docs\plan.pdf gives plan.pdf. The
                    // full path is used only for the upload.
                    Annex.Filename = Path.GetFileName(OpenFileName);
                    Annex.Note = Note;
                    if (Annex.Save())
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            else
                return false;
        }

        public DatabaseObject_TaskAnnex Annex
        {
            get { return annex; }
            set
            {
                if (annex != value)
                {
                    annex = value;
                    RaisePropertyChanged(() => Annex);
                }
            }
        }

        public DatabaseObject_Menu Menu
        {
            get { return menu; }
            set
            {
                if (menu != value)
                {
                    menu = value;
                    RaisePropertyChanged(() => Menu);
                }
            }
        }

        public string OpenFileName
        {
            get { return openFileName; }
            set
            {
                // Validation runs before the equality check, so setting the same value again still
                // refreshes its error state.
                ValidateAnnexFileName(value, true);
                if (openFileName != value)
                {
                    openFileName = value;
                    RaisePropertyChanged(() => OpenFileName);
                }
            }
        }

        public string Note
        {
            get { return note; }
            set
            {
                ValidateString(value, false, "无效的附件说明");
                if (note != value)
                {
                    note = value;
                    RaisePropertyChanged(() => Note);
                }
            }
        }
        #endregion

        #region Private Methods

        private void SetInitialValidState()
        {
            ValidateAnnexFileName(openFileName, false);
            ValidateString(note, false, "无效的附件说明");
        }
        #endregion

        #region Commands
        public ICommand OpenFileDialogCommand
        {
            get { return openFileDialogCommand; }
        }
        #endregion
    }
}
