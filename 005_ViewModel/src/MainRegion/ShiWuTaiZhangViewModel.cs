/*
 * Backs a paged grid of records that belong to one table template and one division. A
 * MainViewEvent loads the templates; choosing a Template rebuilds the division list and reloads,
 * and choosing a Division also reloads. Each reload goes OnOpen → GetPosts → SetPosts →
 * GetListStu. GetPosts rebuilds the shared options where-list, which GetListStu reuses for every
 * page, so paging commands depend on a prior GetPosts. Add, insert, delete, import and Excel
 * export act on records of the selected template. Selection state is kept in step through
 * DataSelectedEvent and the select-all commands.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Model;
using Model.DatabaseObjects;
using Model.FormProcessors;
using Model.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ViewModel.MainRegion
{
	/// <summary>
	/// MEF Shared policy makes the container hand out one instance, so the selected template,
	/// division, page and options persist across every import of this view model.
	/// </summary>
	[Export(typeof(ShiWuTaiZhangViewModel))]
	[PartCreationPolicy(CreationPolicy.Shared)]

	public class ShiWuTaiZhangViewModel : CustomViewModelAction, IMainsViewModel
	{
		/// <summary>
		/// The pagination commands are held in readonly fields and exposed through getter-only
		/// properties further down.
		/// </summary>
		private readonly ICommand firstCommand;
		private readonly ICommand prevCommand;
		private readonly ICommand nextCommand;
		private readonly ICommand lastCommand;
		private readonly ICommand pageCountCommand;
		private ObservableCollection<FormProcessor_ShiWuTaiZhang> fps;
		private List<DatabaseObject_TaskTableTemplate> templates;
		private DatabaseObject_TaskTableTemplate template;
		private List<DatabaseObject_Menu> divisions;
		private DatabaseObject_Menu division;
		private string inputFilename;
		/// <summary>
		/// Where-clauses for the record query. GetPosts rebuilds this list from scratch, and
		/// GetListStu reads it for each page fetch.
		/// </summary>
		private List<string> options = new List<string>();
		/// <summary>
		/// Where-clauses for the template query; the constructor seeds it with the table type and
		/// status filters.
		/// </summary>
		private List<string> template_option_w = new List<string>();
		/// <summary>
		/// Passed as the second argument to the template query; nothing in this class adds to it.
		/// </summary>
		private List<string> template_option_o = new List<string>();

		private bool isSetDuserRole;
		private long selectCount;
		private bool isAllSelected;
		/// <summary>
		/// Record ids that were already selected when select-all was checked, so that unchecking
		/// select-all can restore them.
		/// </summary>
		private IDictionary<long, bool> OldSelected = new Dictionary<long, bool>();
		/// <summary>
		/// Rows per page; it starts at 25 and CurrentCount replaces it.
		/// </summary>
		private long pageCount = 25;
		private long totalPage;
		private long currentPage;
		private long currentStart;
		private long currentEnd;
		private long taskCount;
		private string headerInfo;
		/// <summary>
		/// Breadcrumb text; RecursiveMenu prepends ancestor menu names to it.
		/// </summary>
		private string headerInfoNote = "";

		[ImportingConstructor]
		public ShiWuTaiZhangViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, ViewModel._Controllers.IReprotsController reportsController)
		{
			init();
			if (regionManager == null)
			{
				throw new ArgumentNullException("regionManager");
			}
			if (eventAggregator == null)
			{
				throw new ArgumentNullException("eventAggregator");
			}
			_regionManager = regionManager;
			_eventAggregator = eventAggregator;

			MainItemCloseCommand = new DelegateCommand<string>(RemoveMainItemView);

			RefreshCommand = new DelegateCommand(OnOpen);

			// Finds the menu entry whose MainView is this view among the menus cached at login;
			// the header and breadcrumb come from it.
			Menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == MainView).ToList());
			if (Menu.isSaved())
			{
				HeaderInfo = Menu.Name;
				headerInfoNote = HeaderInfo;
				RecursiveMenu(Menu.Parent_id);
			}

			// Single quotes in the menu name are doubled so the name can sit inside a SQL string
			// literal; a null name becomes an empty literal.
			template_option_w.Add("task_tabletemplate.TableType='" + (Menu.Name ?? "").Replace("'", "''") + "'");
			template_option_w.Add("task_tabletemplate.status = 'L'");
			fps = new ObservableCollection<FormProcessor_ShiWuTaiZhang>();
			DeleteCommand = new DelegateCommand(OnDelete);
			AddCommand = new DelegateCommand(OnAdd);
			ExcelCommand = new DelegateCommand<object>(OnExcel);
			ShowTableCommand = new DelegateCommand<object>(OnShowTable);
			UpInsertCommand = new DelegateCommand<object>(UpInsert);
			DownInsertCommand = new DelegateCommand<object>(DownInsert);
			OpenFileDialogCommand = new DelegateCommand(OnOpenFileDialog);
			ImportFileCommand = new DelegateCommand(OnImportFile);

			SelectAllItemCommand = new DelegateCommand(SelectAllItemExecute);
			SelectAllNotItemCommand = new DelegateCommand(SelectAllNotItemExecute);

			firstCommand = new DelegateCommand(First);
			prevCommand = new DelegateCommand(Prev);
			nextCommand = new DelegateCommand(Next);
			lastCommand = new DelegateCommand(Last);
			pageCountCommand = new DelegateCommand<object>(CurrentCount);

			// These events are shared by many views, so each handler first compares the view name
			// it receives with MainView and ignores events for other views.
			_eventAggregator.GetEvent<MainViewEvent>().Subscribe(GetTemplates, ThreadOption.UIThread);
			_eventAggregator.GetEvent<WaitViewSelectedEvent>().Subscribe(SetWaitId, ThreadOption.UIThread);
			_eventAggregator.GetEvent<DataSelectedEvent>().Subscribe(SelectItemExecute, ThreadOption.UIThread);
		}
		private void GetTemplates(string mainItemView)
		{
			if (MainView != mainItemView) return;

			// A login division whose name contains 供汽站 sees only templates that list that
			// division. Other divisions get a level-based where clause added on the server side
			// instead.
			if (_InitLoginDatabaseObjects.Division.Name.Contains("供汽站"))
			{
				// The division filter runs on the client, after all templates matching the
				// where-list have been fetched.
				Templates = DatabaseObject_TaskTableTemplate.GetPostsForSql(template_option_w, template_option_o).Values.ToList()
					.Where(w => w.Divisions.Select(s => s.DivisionId).ToList().Contains(_InitLoginDatabaseObjects.Division.GetId)).ToList();
			}
			else
			{
				template_option_w = OptionLevel.getLevelOptionForTaiZhangs(template_option_w, "task_tabletemplate", _InitLoginDatabaseObjects.Level.Name);
				Templates = DatabaseObject_TaskTableTemplate.GetPostsForSql(template_option_w, template_option_o).Values.ToList();
			}
		}
		private void SetWaitId(object templateId_mainView)
		{
			// The payload is expected to be a List<string> holding the template id at [0] and the
			// target view name at [1]. The id is parsed before the view check, so a non-numeric id
			// throws even for other views.
			var templateId_mainView_array = (List<string>)templateId_mainView;

			long template_id = long.Parse(templateId_mainView_array[0]);

			if (templateId_mainView_array[1] == MainView)
			{
				OnShowTable(template_id);
			}


		}
		private void OnShowTable(object template_id)
		{
			// Assigning Template, instead of the field, triggers AddDivision and a reload. If no
			// loaded template has this id, the selection stays unchanged.
			var templates = Templates.Where(w => w.GetId == long.Parse(template_id.ToString())).ToList();
			if (templates.Count > 0)
			{
				Template = templates.FirstOrDefault();
			}
		}
		private void OnOpen()
		{
			GetPosts(MainView);
		}
		private void OnExcel(object dataGrid)
		{
			// Rows come from the grid's ItemsSource, which is the page currently shown, not every
			// matching record.
			List<FormProcessor_ShiWuTaiZhang> fps = ((DataGrid)dataGrid).ItemsSource.Cast<FormProcessor_ShiWuTaiZhang>().ToList();
			Dictionary<string, List<string>> input = new Dictionary<string, List<string>>();
			if (fps.Count > 0)
			{
				// These five keys are the fixed leading columns. A key gets data only if some
				// property of DatabaseObject_ShiWuTaiZhang maps to that Chinese column name;
				// otherwise its column is left empty.
				input.Add("序号", new List<string>());
				input.Add("台账名称", new List<string>());
				input.Add("一级部门", new List<string>());
				input.Add("用户", new List<string>());
				input.Add("更新时间", new List<string>());

				foreach (string property in EPPlusToExcel.CreateHeader(typeof(DatabaseObject_ShiWuTaiZhang)))
				{
					string columnName = DatabaseObject.GetCnColumnName(typeof(DatabaseObject_ShiWuTaiZhang), property);
					if (!columnName.IsNullOrWhiteSpace() && input.Keys.Contains(columnName))
					{
						List<string> datas = new List<string>();
						foreach (var fp in fps)
						{
							// The property value is read by reflection, using the property name
							// that CreateHeader returned.
							var value = fp.ShiWuTaiZhang.GetType().InvokeMember(property, System.Reflection.BindingFlags.GetProperty, null, fp.ShiWuTaiZhang, null);
							string data = value.ToString().IsNullOrWhiteSpace() ? "" : value.ToString();
							int testInt;
							// Numeric ids in these two columns are replaced by readable names: the
							// menu name for the division, and the user name if the user record
							// loads. If the load fails, the id is kept.
							if (columnName == "一级部门" && int.TryParse(data, out testInt))
							{
								data = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == testInt).ToList()).Name;
							}
							if (columnName == "用户" && int.TryParse(data, out testInt))
							{
								DatabaseObject_Duser duser = new DatabaseObject_Duser();
								if (duser.load(testInt, null))
								{
									data = duser.Dusername;
								}
							}
							datas.Add(data);
						}
						input[columnName] = datas;
					}

				}

				// Each template field becomes an extra column, filled from the record's Profile
				// under the field name.
				if (template.ZiDuans.Count > 0)
				{
					foreach (var templateZiDuan in template.ZiDuans)
					{
						List<string> datas = new List<string>();
						foreach (var fp in fps)
						{
							string value = fp.ShiWuTaiZhang.Profile[templateZiDuan.Name];
							datas.Add(value.IsNullOrWhiteSpace() ? "" : value);
						}
						input.Add(templateZiDuan.Name, datas);
					}
				}
			}
			if (input.Count > 0)
			{
				EPPlusToExcel epp = new EPPlusToExcel();
				// The workbook is named after the template and saved as "<template name>.xlsx".
				string name = template.Name;
				epp.ExportToExcel(name, input);
				epp.Save(name + ".xlsx");
			}
		}
		private void OnOpenFileDialog()
		{
			// Importing is allowed only when the selected division is the logged-in user's own
			// division.
			if (division.GetId == _InitLoginDatabaseObjects.Duser.Division_id)
			{
				InputFilename = FileHeader.OpenDocument();
			}
			else
			{
				MessageBox.Show("操作失败,无法导入非本部门数据", "提示信息", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}
		private void OnImportFile()
		{
			if (InputFilename.IsNullOrWhiteSpace())
			{
				return;
			}
			if (!FileHeader.IsExcel(InputFilename))
			{
				MessageBox.Show("操作失败, 文件格式有误", "提示信息", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			FileInfo existingFile = new FileInfo(InputFilename);
			EPPlusFormExcel epp = new EPPlusFormExcel(existingFile);
			// The import writes rows for the selected template. The list is then reloaded whether
			// the import succeeded or failed.
			if (epp.ExcelToShiWuTaiZhang(template))
			{
				MessageBox.Show("操作成功", "提示信息", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
			else
			{
				MessageBox.Show("操作失败", "提示信息", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			OnOpen();
		}

		private void OnDelete()
		{
			if (Fps.Count > 0)
			{
				var deletes = Fps.Where(w => w.IsSelected).ToList();

				// The prompt counts every selected row. The loop below then deletes only rows that
				// are saved, still selected, and in the user's division; other rows are skipped
				// without a message.
				if (ShowMessageHeader.ShowMessage("是否删除 " + deletes.Count.ToString() + " 条记录 ?", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, "提示信息", true) == MessageBoxResult.OK)
				{
					foreach (FormProcessor_ShiWuTaiZhang fp in deletes)
					{
						if (fp.ShiWuTaiZhang.isSaved() && fp.IsSelected && fp.ShiWuTaiZhang.Division_id == _InitLoginDatabaseObjects.Duser.Division_id)
						{
							fp.ShiWuTaiZhang.delete(true);
						}
					}
					OnOpen();
				}


			}
		}
		private void OnAdd()
		{
			if (template == null)
			{
				MessageBox.Show("请选择台账", "错误信息");
				return;
			}
			// Adding requires the user's division to be one of the template's divisions. Note that
			// the new record takes its Division_id from the login Division object.
			if (this.divisions.Select(s => s.GetId).ToList().Contains(_InitLoginDatabaseObjects.Duser.Division_id))
			{
				DatabaseObject_ShiWuTaiZhang sw = new DatabaseObject_ShiWuTaiZhang();
				sw.Template_id = template.GetId;
				sw.Duser_id = _InitLoginDatabaseObjects.Duser.GetId;
				sw.Agency_id = _InitLoginDatabaseObjects.Agency.GetId;
				sw.Division_id = _InitLoginDatabaseObjects.Division.GetId;
				sw.Ts_update = WcfClient.UnixTimeConverter.CurrentTimeStamp;
				sw.TableName = template.Name;
				// Templates flagged "是" need the two validity fields; they start at
				// DateHelper.MinValue and a reminder count of "0".
				if (template.IsValidation == "是")
				{
					sw.Profile["有效期"] = DateHelper.MinValue.ToString("yyyy-MM-dd");
					sw.Profile["提前提醒天数"] = "0";
				}
				if (sw.Save(true))
				{
					// Reloading after Save picks up the stored id and server-side values before
					// the row is shown.
					sw.load(sw.GetId, null);
					// The row is appended locally and numbered after the current last row, with no
					// reload. Setting Division afterwards reloads only if the selected division
					// changes.
					sw.IsIndex = Fps.Count + 1;
					FormProcessor_ShiWuTaiZhang fp = new FormProcessor_ShiWuTaiZhang(_eventAggregator, sw, Menu, template);
					Fps.Add(fp);
					Division = DatabaseObject_Menu.getOneMenu(divisions.Where(w => w.GetId == sw.Division_id).ToList());
				}
				else
				{
					MessageBox.Show("错误信息：添加有误 !");
				}
			}
			else
			{
				MessageBox.Show("台账模版不包含部门:" + _InitLoginDatabaseObjects.Division.Name, "错误信息");
				return;
			}
		}

		private void UpInsert(object parameter)
		{
			if (parameter == null) return;
			// Locates the grid row whose record id equals the command parameter; the new record is
			// inserted at that position.
			int index = Fps.IndexOf(Fps.Where(w => w.ShiWuTaiZhang.GetId == int.Parse(parameter.ToString())).FirstOrDefault());
			if (divisions.Select(s => s.GetId).ToList().Contains(_InitLoginDatabaseObjects.Duser.Division_id))
			{
				DatabaseObject_ShiWuTaiZhang sw = new DatabaseObject_ShiWuTaiZhang();
				sw.Template_id = template.GetId;
				sw.Duser_id = _InitLoginDatabaseObjects.Duser.GetId;
				sw.Agency_id = _InitLoginDatabaseObjects.Agency.GetId;
				sw.Division_id = _InitLoginDatabaseObjects.Division.GetId;
				sw.Ts_update = WcfClient.UnixTimeConverter.CurrentTimeStamp;
				sw.TableName = template.Name;
				if (template.IsValidation == "是")
				{
					sw.Profile["有效期"] = DateHelper.MinValue.ToString("yyyy-MM-dd");
					sw.Profile["提前提醒天数"] = "0";
				}
				if (sw.Save(true))
				{
					sw.load(sw.GetId, null);
					FormProcessor_ShiWuTaiZhang fp = new FormProcessor_ShiWuTaiZhang(_eventAggregator, sw, Menu, template);
					// The local insert is visible only briefly, because OnOpen then reloads page
					// one in server order.
					Fps.Insert(index, fp);
					Division = DatabaseObject_Menu.getOneMenu(divisions.Where(w => w.GetId == sw.Division_id).ToList());
					OnOpen();
				}
				else
				{
					MessageBox.Show("错误信息：添加有误 !");
				}
			}
		}
		private void DownInsert(object parameter)
		{
			if (parameter == null) return;
			// Same as UpInsert, except that the new row goes one position below the referenced
			// row.
			int index = Fps.IndexOf(Fps.Where(w => w.ShiWuTaiZhang.GetId == int.Parse(parameter.ToString())).FirstOrDefault());
			if (divisions.Select(s => s.GetId).ToList().Contains(_InitLoginDatabaseObjects.Duser.Division_id))
			{
				DatabaseObject_ShiWuTaiZhang sw = new DatabaseObject_ShiWuTaiZhang();
				sw.Template_id = template.GetId;
				sw.Duser_id = _InitLoginDatabaseObjects.Duser.GetId;
				sw.Agency_id = _InitLoginDatabaseObjects.Agency.GetId;
				sw.Division_id = _InitLoginDatabaseObjects.Division.GetId;
				sw.Ts_update = WcfClient.UnixTimeConverter.CurrentTimeStamp;
				sw.TableName = template.Name;
				if (template.IsValidation == "是")
				{
					sw.Profile["有效期"] = DateHelper.MinValue.ToString("yyyy-MM-dd");
					sw.Profile["提前提醒天数"] = "0";
				}
				if (sw.Save(true))
				{
					sw.load(sw.GetId, null);
					FormProcessor_ShiWuTaiZhang fp = new FormProcessor_ShiWuTaiZhang(_eventAggregator, sw, Menu, template);
					Fps.Insert(index + 1, fp);
					Division = DatabaseObject_Menu.getOneMenu(divisions.Where(w => w.GetId == sw.Division_id).ToList());
					OnOpen();
				}
				else
				{
					MessageBox.Show("错误信息：添加有误 !");
				}
			}
		}

		private void GetPosts(string mainItemView)
		{
			if (MainView != mainItemView) return;

			if (template == null)
			{
				MessageBox.Show("请选择台账", "错误信息");
				return;
			}
			// The level clause comes first, then the template and division filters, so every count
			// and page query is scoped to the current selection.
			options = new List<string>();
			options = OptionLevel.getLevelOptionForTaiZhangs(options, "shiwutaizhang", _InitLoginDatabaseObjects.Level.Name);
			options.Add("shiwutaizhang.template_id=" + template.GetId.ToString());
			options.Add("shiwutaizhang.division_id=" + division.GetId.ToString());

			// The total row count drives the page math in SetPosts.
			TaskCount = DatabaseObject_ShiWuTaiZhang.GetPostsCount(new Dictionary<string, List<string>>() { { "where", options } });

			SetPosts();
		}
		private void SetPosts()
		{
			// Integer ceiling of TaskCount / PageCount. For example, 60 rows at 25 per page: 60/25
			// = 2, and 2*25 = 50 < 60, so 3 pages. With 50 rows: 2*25 = 50, which is not < 50, so
			// 2 pages. With 0 rows: 0 pages.
			TotalPage = TaskCount / PageCount * PageCount < TaskCount ? TaskCount / PageCount + 1 : TaskCount / PageCount;
			CurrentPage = 1;
			CurrentStart = 1;
			// Clamps the first page's end to the row count. With 10 rows, CurrentEnd is 10 and the
			// fetch is offset 0, count 10. With 0 rows the count is 0.
			CurrentEnd = PageCount > TaskCount ? TaskCount : PageCount;
			Fps = GetListStu(currentStart - 1, currentEnd - currentStart + 1);
			// Clears selection because the previous rows have been replaced.
			SelectAllNotItemExecute();
		}
		public ObservableCollection<FormProcessor_ShiWuTaiZhang> GetListStu(long startNum, long count)
		{
			// The query takes a zero-based offset and a row count; callers derive both from the
			// 1-based CurrentStart and CurrentEnd.
			List<string> qargs = new List<string>() { startNum.ToString(), count.ToString() };
			ICollection<DatabaseObject_ShiWuTaiZhang> swzs = DatabaseObject_ShiWuTaiZhang.GetPostsForSql(options, qargs);

			// Assigning Fps raises the change notification; the loop below then fills that same
			// collection through the fps field.
			Fps = new ObservableCollection<FormProcessor_ShiWuTaiZhang>();
			if (swzs.Count > 0)
			{
				startNum = startNum + 1;
				foreach (DatabaseObject_ShiWuTaiZhang sw in swzs)
				{
					// Rows get absolute 1-based numbers. With offset 25, the first row on page two
					// is numbered 26.
					sw.IsIndex = startNum++;
					// Each record is shown with the current template's name, whatever name it was
					// stored with.
					if (sw.TableName != template.Name)
					{
						sw.TableName = template.Name;
					}
					var fp = new FormProcessor_ShiWuTaiZhang(_eventAggregator, sw, Menu, template);
					fp.IsEdit = false;
					fps.Add(fp);
				}
			}
			return Fps;
		}
		private void AddDivision()
		{
			List<DatabaseObject_Menu> divisions = new List<DatabaseObject_Menu>();
			if (template.Divisions.Count > 0)
			{
				// A 供汽站 login division that the template includes is offered only its own
				// division; every other case lists all the template's divisions.
				if (_InitLoginDatabaseObjects.Division.Name.Contains("供汽站")
					&& template.Divisions.Select(s => s.DivisionId).ToList().Contains(_InitLoginDatabaseObjects.Division.GetId))
				{
					divisions.Add(_InitLoginDatabaseObjects.Division);
				}
				else
				{
					foreach (DatabaseObject_TaskTableTemplateDivision templateDivision in template.Divisions)
					{
						// Skips a division id that is already in the list, so each division
						// appears once.
						if (!divisions.Select(s => s.GetId).ToList().Contains(templateDivision.DivisionId))
						{
							divisions.Add(DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == templateDivision.DivisionId).ToList()));
						}
					}
				}
			}
			Divisions = divisions;
			// Prefers the login division. Otherwise it falls back to the first listed division, or
			// to an unsaved empty menu when the template has no divisions.
			if (Divisions.Select(s => s.GetId).ToList().Contains(_InitLoginDatabaseObjects.Division.GetId))
			{
				Division = Divisions.Where(w => w.GetId == _InitLoginDatabaseObjects.Division.GetId).FirstOrDefault();
			}
			else
			{
				Division = Divisions.Count > 0 ? Divisions.FirstOrDefault() : new DatabaseObject_Menu();
			}
			// Recomputed here because the Division setter does nothing when the same object is
			// assigned again.
			if (IsDuserRole)
			{
				IsSetDuserRole = division.GetId == _InitLoginDatabaseObjects.Duser.Division_id;
			}
		}
		private void RecursiveMenu(long parent_id)
		{
			DatabaseObject_Menu menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == parent_id).ToList());
			// Prepends each ancestor, giving text such as "Parent » Child » Current". The climb
			// stops at the first ancestor that is unsaved or that has its own MainView; that
			// ancestor's name is still prepended.
			headerInfoNote = menu.Name + " » " + headerInfoNote;
			if (menu.isSaved() && menu.MainView.IsNullOrWhiteSpace())
			{
				RecursiveMenu(menu.Parent_id);
			}
		}


		public ObservableCollection<FormProcessor_ShiWuTaiZhang> Fps
		{
			get => fps;
			set
			{
				if (fps != value)
				{
					fps = value;
					RaisePropertyChanged(() => Fps);
				}
			}
		}
		public List<DatabaseObject_TaskTableTemplate> Templates
		{
			get => templates;
			set
			{
				if (templates != value)
				{
					templates = value;
					RaisePropertyChanged(() => Templates);
				}
			}
		}
		public DatabaseObject_TaskTableTemplate Template
		{
			get => template;
			set
			{
				// AddDivision runs before OnOpen so that GetPosts filters by a division of the new
				// template. The Division setter inside AddDivision may already reload once.
				if (template != value)
				{
					template = value;
					RaisePropertyChanged(() => Template);
					AddDivision();
					OnOpen();
				}
			}
		}
		public List<DatabaseObject_Menu> Divisions
		{
			get => divisions;
			set
			{
				if (divisions != value)
				{
					divisions = value;
					RaisePropertyChanged(() => Divisions);
				}
			}
		}
		public DatabaseObject_Menu Division
		{
			get => division;
			set
			{
				if (division != value)
				{
					division = value;
					RaisePropertyChanged(() => Division);
					// The user may edit only when the selected division is their own;
					// IsSetDuserRole feeds IsReadOnly.
					if (IsDuserRole)
					{
						IsSetDuserRole = division.GetId == _InitLoginDatabaseObjects.Duser.Division_id;
					}
					// Every change of division reloads page one for that division.
					OnOpen();
				}
			}
		}

		public string InputFilename
		{
			get => inputFilename;
			set
			{
				if (inputFilename != value)
				{
					inputFilename = value;
					RaisePropertyChanged(() => InputFilename);
				}
			}
		}
		public bool IsSetDuserRole
		{
			get => isSetDuserRole;
			set
			{
				if (isSetDuserRole != value)
				{
					isSetDuserRole = value;
					RaisePropertyChanged(() => IsSetDuserRole);
				}
				// IsReadOnly is updated on every assignment, even when the value is unchanged,
				// keeping it the inverse of IsSetDuserRole.
				IsReadOnly = !IsSetDuserRole;
			}
		}

		/// <summary>
		/// The first six grid columns stay frozen while the user scrolls horizontally.
		/// </summary>
		public override int FrozenColumnCount => 6;

		public string MainView => "ShiWuTaiZhangView";

		public string FormProcessorType => typeof(FormProcessor_ShiWuTaiZhang).ToString();
		private void SelectItemExecute(string mainItemView)
		{
			if (MainView != mainItemView) return;

			// IsAllSelected becomes true only when at least one row exists and every row is
			// selected; an empty page gives false.
			SelectCount = Fps.Count(i => i.IsSelected);
			if (SelectCount == 0)
			{
				IsAllSelected = false;
				return;
			}
			foreach (FormProcessor_ShiWuTaiZhang fp in Fps)
			{
				if (!fp.IsSelected)
				{
					IsAllSelected = false;
					return;
				}
			}
			IsAllSelected = true;
		}
		/// <summary>
		/// IsAllSelected already holds the new state of the select-all box when this runs.
		/// </summary>
		private void SelectAllItemExecute()
		{
			// When checking, the rows that were already selected are remembered before all rows
			// are selected. For example, with rows 1, 2 and 3 and only 2 selected: OldSelected
			// becomes {2} and all three get selected. Unchecking then clears 1 and 3 but leaves 2
			// selected.
			if (IsAllSelected == true)
			{
				OldSelected.Clear();
				foreach (FormProcessor_ShiWuTaiZhang fp in Fps)
				{
					if (fp.IsSelected && !OldSelected.ContainsKey(fp.ShiWuTaiZhang.GetId))
					{
						OldSelected.Add(fp.ShiWuTaiZhang.GetId, fp.IsSelected);
					}
					fp.IsSelected = IsAllSelected;
				}
			}
			else if (IsAllSelected == false)
			{
				foreach (FormProcessor_ShiWuTaiZhang fp in Fps)
				{
					if (!OldSelected.ContainsKey((long)fp.ShiWuTaiZhang.GetId))
					{
						fp.IsSelected = false;
					}
				}
			}
			SelectCount = Fps.Count(i => i.IsSelected);
		}
		/// <summary>
		/// Clears every row without touching OldSelected; SetPosts calls it after each reload.
		/// </summary>
		private void SelectAllNotItemExecute()
		{
			foreach (FormProcessor_ShiWuTaiZhang fp in Fps)
			{
				fp.IsSelected = false;
			}
			IsAllSelected = false;
			SelectCount = Fps.Count(i => i.IsSelected);
		}

		public long SelectCount
		{
			get => selectCount;
			set
			{
				// Unlike most setters here, this one and IsAllSelected raise a change even when
				// the value is unchanged.
				selectCount = value;
				RaisePropertyChanged(() => SelectCount);
			}
		}
		public bool IsAllSelected
		{
			get => isAllSelected;
			set
			{
				isAllSelected = value;
				RaisePropertyChanged(() => IsAllSelected);
			}
		}
		public long PageCount
		{
			get => pageCount;
			set
			{
				if (pageCount != value)
				{
					pageCount = value;
					RaisePropertyChanged(() => PageCount);
				}
			}
		}
		public long TotalPage
		{
			get => totalPage;
			set
			{
				if (totalPage != value)
				{
					totalPage = value;
					RaisePropertyChanged(() => TotalPage);
				}
			}
		}
		public long CurrentPage
		{
			get => currentPage;
			set
			{
				if (currentPage != value)
				{
					currentPage = value;
					RaisePropertyChanged(() => CurrentPage);
				}
			}
		}
		public long CurrentStart
		{
			get => currentStart;
			set
			{
				if (currentStart != value)
				{
					currentStart = value;
					RaisePropertyChanged(() => CurrentStart);
				}
			}
		}
		public long CurrentEnd
		{
			get => currentEnd;
			set
			{
				if (currentEnd != value)
				{
					currentEnd = value;
					RaisePropertyChanged(() => CurrentEnd);
				}
			}
		}
		public long TaskCount
		{
			get => taskCount;
			set
			{
				if (taskCount != value)
				{
					taskCount = value;
					RaisePropertyChanged(() => TaskCount);
				}
			}
		}
		private void Next()
		{
			// Example: 60 rows, 25 per page, on page 2 (rows 26–50). Start becomes 2*25+1 = 51 and
			// end becomes min(75, 60) = 60; the page is then 3 and the fetch is offset 50, count
			// 10.
			if (CurrentPage < TotalPage)
			{
				CurrentStart = (CurrentPage * PageCount) + 1;
				CurrentEnd = CurrentStart + PageCount - 1 > TaskCount ? TaskCount : CurrentStart + PageCount - 1;
				CurrentPage++;
				Fps = GetListStu(currentStart - 1, currentEnd - currentStart + 1);
			}
		}
		private void Last()
		{
			// With 3 pages of 25 and 60 rows, the range is 51–60. With no rows, TotalPage is 0, so
			// CurrentPage becomes 0 and the range is 1–0, which fetches 0 rows.
			CurrentPage = TotalPage;
			CurrentStart = TotalPage > 1 ? ((CurrentPage - 1) * PageCount) + 1 : 1;
			CurrentEnd = TaskCount;

			Fps = GetListStu(currentStart - 1, currentEnd - currentStart + 1);
		}
		private void Prev()
		{
			if (CurrentPage > 1)
			{
				CurrentPage--;
				// The new end is computed from the old start before the start changes. From page 3
				// starting at 51, the end becomes 50 and the start becomes (2-1)*25+1 = 26.
				CurrentEnd = CurrentStart - 1;
				CurrentStart = ((CurrentPage - 1) * PageCount) + 1;
				Fps = GetListStu(currentStart - 1, currentEnd - currentStart + 1);
			}
		}
		private void First()
		{
			// Same range as SetPosts, without recounting rows.
			CurrentPage = 1;
			CurrentStart = 1;
			CurrentEnd = PageCount > TaskCount ? TaskCount : PageCount;
			Fps = GetListStu(currentStart - 1, currentEnd - currentStart + 1);
		}
		private void CurrentCount(object quantity)
		{
			// The command parameter must convert to an integer. GetPosts then recounts rows and
			// recomputes the pages from page one with the new size.
			PageCount = Convert.ToInt32(quantity);
			GetPosts(MainView);
		}

		public ICommand MainItemCloseCommand { get; private set; }
		public ICommand RefreshCommand { get; private set; }
		public ICommand AddCommand { get; private set; }
		public ICommand SaveCommand { get; private set; }
		public ICommand DeleteCommand { get; private set; }
		public ICommand EditCommand { get; private set; }
		public ICommand AnnexCommand { get; private set; }
		public ICommand PrintCommand { get; private set; }
		public ICommand DetailedCommand { get; private set; }
		/// <summary>
		/// These properties return the commands built in the constructor.
		/// </summary>
		public ICommand NextCommand { get { return nextCommand; } }
		public ICommand LastCommand { get { return lastCommand; } }
		public ICommand FirstCommand { get { return firstCommand; } }
		public ICommand PrevCommand { get { return prevCommand; } }
		public ICommand PageCountCommand { get { return pageCountCommand; } }
		public ICommand SelectItemCommand { get; private set; }
		public ICommand SelectAllItemCommand { get; private set; }
		public ICommand SelectAllNotItemCommand { get; private set; }
		public ICommand PlusCommand { get; private set; }
		public ICommand ReduceCommand { get; private set; }

		public string HeaderInfo
		{
			get => headerInfo;
			set
			{
				if (headerInfo != value)
				{
					headerInfo = value;
					RaisePropertyChanged(() => HeaderInfo);
				}
			}
		}
		public string HeaderInfoNote
		{
			get => headerInfoNote;
			set
			{
				if (headerInfoNote != value)
				{
					headerInfoNote = value;
					RaisePropertyChanged(() => HeaderInfoNote);
				}
			}
		}
		/// <summary>
		/// ExcelCommand and ShowTableCommand take the grid and a template id as their parameters;
		/// the insert commands take a record id.
		/// </summary>
		public ICommand ExcelCommand { get; private set; }
		public ICommand ShowTableCommand { get; private set; }
		public ICommand UpInsertCommand { get; private set; }
		public ICommand DownInsertCommand { get; private set; }
		public ICommand OpenFileDialogCommand { get; private set; }
		public ICommand ImportFileCommand { get; private set; }

	}
}
