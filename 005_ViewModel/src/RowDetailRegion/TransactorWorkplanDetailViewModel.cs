/*
 * Manages the people assigned to carry out one work plan task and offers the people who may still
 * be added. Setting Task clears earlier view handlers and runs GetDusers. GetDusers reads the
 * logged-in user's role level from the menu tree, finds the roles at that level or one above,
 * filters the candidates by organisation, and removes anyone already assigned. The add and delete
 * commands save or remove a transactor record and then run GetDusers again, which raises
 * UpdateViewRequested.
 */
namespace ViewModel.RowDetailRegion
{
    using Infrastructure;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Model;
    using Model.DatabaseObjects;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    [Export(typeof(TransactorWorkplanDetailViewModel)), PartCreationPolicy(CreationPolicy.Shared)]
    public class TransactorWorkplanDetailViewModel : CustomViewModelAction
    {
        public event EventHandler UpdateViewRequested;

        [ImportingConstructor]
        public TransactorWorkplanDetailViewModel(IEventAggregator eventAggregator)
        {
            this.UpdateViewRequested = delegate
            {
                return;
            };
            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }
            _eventAggregator = eventAggregator;
            // Duser starts as an empty object so the add check can read GetId before a candidate
            // is chosen.
            this.duser = new DatabaseObject_Duser();
            this.deleteCommand = new DelegateCommand<object>(new Action<object>(this.OnDeleteExecuted));
            this.addCommand = new DelegateCommand(new Action(this.OnAddExecuted));
        }

        /// <summary>
        /// The user record is loaded only to show the name in the confirmation. The list is
        /// reloaded whether or not the user confirms.
        /// </summary>
        private void OnDeleteExecuted(object id)
        {
            long _id = long.Parse(id.ToString());
            DatabaseObject_TaskWorkplanTransactor transactor = new DatabaseObject_TaskWorkplanTransactor();
            if (transactor.load(_id, null))
            {
                DatabaseObject_Duser _duser = new DatabaseObject_Duser();
                _duser.load(transactor.Duser_id, null);
                if (ShowMessageHeader.ShowMessage("是否删除人员 " + _duser.Dusername, MessageBoxButton.YesNo, MessageBoxImage.Asterisk, "提示信息") == MessageBoxResult.Yes)
                {
                    transactor.delete(true);
                }
                this.GetDusers();
            }
        }

        /// <summary>
        /// An id of 0 or less means no real candidate is selected, so nothing is saved.
        /// </summary>
        private void OnAddExecuted()
        {
            if (this.Duser.GetId > 0)
            {
                DatabaseObject_TaskWorkplanTransactor transactor = new DatabaseObject_TaskWorkplanTransactor
                {
                    Duser_id = this.Duser.GetId,
                    Task_id = this.Task.GetId
                };
                transactor.Save(true);
                this.GetDusers();
            }
        }

        private void GetDusers()
        {
            // Each role menu's Directions holds two numbers joined by "-": a level, then a flag.
            // The logged-in user's role supplies onDOType and onGZType.
            DatabaseObject_Menu loginMenu = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == _InitLoginDatabaseObjects.Duser.Division_id).FirstOrDefault();
            List<DatabaseObject_Menu> menus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == _InitLoginDatabaseObjects.RoleFirstMenu.GetId).ToList();
            List<string> directions = menus.Where(w => w.GetId == _InitLoginDatabaseObjects.Duser.Role_id).FirstOrDefault().Directions.Split('-').ToList();
            long onDOType = long.Parse(directions[0]);
            long onGZType = long.Parse(directions[1]);
            // The list is seeded with 0 so that the IN clause below is never empty.
            List<long> roles = new List<long> { 0 };
            foreach (DatabaseObject_Menu menu in menus)
            {
                List<string> _directions = menu.Directions.Split('-').ToList();
                long _DOType = long.Parse(_directions[0]);
                long _GZType = long.Parse(_directions[1]);
                // The pair is compared as level*10+flag. With "2-1" (21), a "2-0" role (20) is
                // skipped. A "3-1" role (31) is added as the next level with flag 1, and "3-0"
                // (30) passes the score test but fails the level test.
                if (
                    !roles.Contains(menu.GetId)
                    && ((_DOType * 10 + _GZType) >= (onDOType * 10 + onGZType))
                )
                {
                    if (_DOType == onDOType || (_DOType == onDOType + 1 && _GZType == 1))
                    {
                        roles.Add(menu.GetId);
                    }
                }
            }
            // The task owner is excluded here, and only users whose status is 'L' are returned.
            List<DatabaseObject_Duser> users = DatabaseObject_Duser.GetDusersForSql(
                new List<string>
                {
                    "dusers.role_id IN (" + string.Join(",", roles) + ")",
                    "dusers.duser_id<>" + task.Duser_id,
                    "dusers.status='L'"
                }
            ).ToList();
            List<long> duserIds = new List<long>();
            foreach (DatabaseObject_Duser _duser in users)
            {
                List<string> _directions = menus.Where(w => w.GetId == _duser.Role_id).FirstOrDefault().Directions.Split('-').ToList();
                long _DOType = long.Parse(_directions[0]);
                long _GZType = long.Parse(_directions[1]);
                // A user at the same level qualifies with the same agency, division and
                // department, or at any place when that level is below 3.
                if (_DOType == onDOType)
                {
                    if (
                        _duser.Agency_id == _InitLoginDatabaseObjects.Duser.Agency_id &&
                        _duser.Division_id == _InitLoginDatabaseObjects.Duser.Division_id &&
                        _duser.Department_id == _InitLoginDatabaseObjects.Duser.Department_id
                    )
                    {
                        duserIds.Add(_duser.GetId);
                    }
                    else if (_DOType < 3)
                    {
                        duserIds.Add(_duser.GetId);
                    }
                }
                else if (_DOType == onDOType + 1 && _GZType == 1)
                {
                    if (loginMenu.Name.Contains("供汽站"))
                    {
                        if (
                            _duser.Division_id == _InitLoginDatabaseObjects.Duser.Division_id &&
                            _duser.Department_id == _InitLoginDatabaseObjects.Duser.Department_id
                        )
                        {
                            duserIds.Add(_duser.GetId);
                        }
                    }
                    else
                    {
                        duserIds.Add(_duser.GetId);
                    }
                }
            }
            users = users.Where(w => duserIds.Contains(w.GetId)).ToList();
            // The current transactors are reloaded so that the candidate list leaves out everyone
            // already assigned.
            this.Task.TaskTransactors = DatabaseObject_TaskWorkplanTransactor.GetPosts(
                new Dictionary<string, List<string>>
                {
                    { "where", new List<string> { "task_workplan_transactor.task_id=" + this.Task.GetId } }
                }).Values;
            foreach (DatabaseObject_TaskWorkplanTransactor taskTransactor in this.Task.TaskTransactors)
            {
                if (users.Select(s => s.GetId).Contains(taskTransactor.Duser_id))
                {
                    DatabaseObject_Duser user = users.Where(w => w.GetId == taskTransactor.Duser_id).FirstOrDefault();
                    users.Remove(user);
                }
                // The row for the task's owner is disabled, so the owner's row cannot be acted on
                // from this list.
                if (taskTransactor.Duser_id == this.Task.Duser_id)
                {
                    taskTransactor.IsEnabled = false;
                }
            }
            this.Dusers = users;
            // The first remaining candidate is preselected, and the add button is enabled only
            // while at least one candidate remains.
            if (this.Dusers.Count > 0)
            {
                this.Duser = this.Dusers.FirstOrDefault();
                this.Duser.IsIndex--;
                this.IsAddButtonEnable = true;
            }
            else
            {
                this.IsAddButtonEnable = false;
            }
            this.UpdateViewRequested(this, EventArgs.Empty);
        }

        public DatabaseObject_TaskWorkplan Task
        {
            get
            {
                return this.task;
            }
            set
            {
                // Assigning the same task again does nothing, and the lists are not refreshed.
                if (this.task != value)
                {
                    this.task = value;
                    base.RaisePropertyChanged<DatabaseObject_TaskWorkplan>(() => this.Task);
                    // The panel is shared: the handlers of the editor that opened it before are
                    // dropped, so only the editor that opens it now is updated by it.
                    this.UpdateViewRequested = delegate
                    {
                        return;
                    };
                    this.GetDusers();
                }
            }
        }

        public DatabaseObject_Duser Duser
        {
            get
            {
                return this.duser;
            }
            set
            {
                if (this.duser != value)
                {
                    this.duser = value;
                    base.RaisePropertyChanged<DatabaseObject_Duser>(() => this.Duser);
                }
            }
        }

        public ICollection<DatabaseObject_Duser> Dusers
        {
            get
            {
                return this.dusers;
            }
            set
            {
                if (this.dusers != value)
                {
                    this.dusers = value;
                    base.RaisePropertyChanged<ICollection<DatabaseObject_Duser>>(() => this.Dusers);
                }
            }
        }

        public bool IsAddButtonEnable
        {
            get
            {
                return this.isAddButtonEnable;
            }
            set
            {
                if (this.isAddButtonEnable != value)
                {
                    this.isAddButtonEnable = value;
                    base.RaisePropertyChanged<bool>(() => this.IsAddButtonEnable);
                }
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return this.deleteCommand;
            }
        }

        public ICommand AddCommand
        {
            get
            {
                return this.addCommand;
            }
        }

        private readonly ICommand deleteCommand;
        private readonly ICommand addCommand;
        private DatabaseObject_TaskWorkplan task;
        private DatabaseObject_Duser duser;
        private ICollection<DatabaseObject_Duser> dusers;
        private bool isAddButtonEnable;
    }
}
