/*
 * Provides an abstract base for form view models: subclasses implement process(), and fields are
 * checked by the Validate methods, each of which adds or removes its own message in the shared
 * Errors collection through AddError and RemoveError. Those two also set DisplayErrors and, once
 * __construct has supplied a submit command, tell that command to re-query whether it can run, so
 * notError() and the command's can-execute state follow the same list. Access checks load the user
 * record and compare its role ids with a menu's role ids. The result feeds both
 * IsDuserRole/IsReadOnly and ValidateDuserRole. The remaining properties hold button visibility
 * and edit state, each raising PropertyChanged only when its value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Windows;
using Infrastructure;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Model.DatabaseObjects;
using Model.Helpers;
using Model.Properties;
using WcfClient;

namespace Model
{
    /// <summary>
    /// 窗口操作器 - 基类
    /// </summary>
    public abstract class FormProcessor : NotificationObject
    {
        #region DataBinding Dictionary Key

        /// <summary>
        /// Matches only strings made wholly of word characters: "abc_1" matches, while "a b" and
        /// the empty string do not, since + needs at least one character and ^ and $ anchor both
        /// ends.
        /// </summary>
        public readonly Regex reg = new Regex(@"^\w+$");

        /// <summary>
        /// Maps a binding property name to an inner dictionary whose "value" entry holds that
        /// property's text; the indexer reads and writes only that entry.
        /// </summary>
        private IDictionary<string, Dictionary<string, string>> _vals = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// 值字典（Key 作为数据绑定的属性名）
        /// </summary>
        public string this[string name]
        {
            get
            {
                // An unknown name yields null rather than throwing, so a binding to a name that is
                // not in the dictionary reads as empty.
                if (!_vals.ContainsKey(name)) { return null; }
                return _vals[name]["value"];
            }
            set
            {
                // Writes to names not already present are dropped; the indexer never creates
                // entries, so a key must exist before its value can be set.
                if (_vals.ContainsKey(name))
                {
                    _vals[name]["value"] = value;
                }
            }
        }

        /// <summary>
        /// 文件字典（Key 作为数据绑定的属性名)
        /// </summary>
        protected Dictionary<string, Dictionary<string, string>> _files = new Dictionary<string, Dictionary<string, string>>();

        #endregion

        /// <summary>
        /// 处理
        /// </summary>
        /// <returns></returns>
        public abstract bool process();

        /// <summary>
        /// 业务周转字段
        /// </summary>       
        protected string _connectionString;
        public IRegionManager _regionManager;
        public IEventAggregator _eventAggregator;
        /// <summary>
        /// Menu entry whose role list IsDuserRole checks the logged-in user against.
        /// </summary>
        protected DatabaseObject_Menu menu;

        public bool isSpecial = false;

        /// <summary>
        /// 提交命令
        /// </summary>
        public DelegateCommand<Object> submitCommand { get; private set; }

        /// <summary>
        /// 设置提交命令
        /// </summary>
        public void __construct(DelegateCommand<Object> SubmitCommand)
        {
            // Until this is called, submitCommand stays null and AddError/RemoveError skip
            // RaiseCanExecuteChanged, so the command would not re-evaluate as errors come and go.
            submitCommand = SubmitCommand;
        }

        #region Errors Methods


        /// <summary>
        /// 验证是否是整数（不允许为空）
        /// </summary>
        protected void ValidateInt(int? newIntValue, bool throwException, string message)
        {
            int result;
            if (!newIntValue.HasValue || !int.TryParse(newIntValue.ToString(), out result))
            {
                // Every validator records the message before throwing, so with throwException set
                // the message is already in Errors when the InputValidationException reaches the
                // caller.
                AddError(message);

                if (throwException)
                {
                    throw new InputValidationException(Resources.InvalidInt);
                }
            }
            else
            {
                RemoveError(message);
            }
        }

        /// <summary>
        /// 验证是否是对象字符串（不允许null、空字符串、仅含空白的字符串)
        /// </summary>
        protected void ValidateString(string newStringValue, bool throwException, string message)
        {
            // The message passed in is also the key removed once the value becomes valid, so
            // callers must pass the same text on every call for the same field.
            if (StringHelper.IsNullOrWhiteSpace(newStringValue))
            {
                AddError(message);

                if (throwException)
                {
                    throw new InputValidationException(Resources.InvalidString);
                }
            }
            else
            {
                RemoveError(message);
            }
        }

        /// <summary>
        /// 验证文件
        /// </summary>
        protected void ValidateAnnexFileName(string newStringValue, bool throwException)
        {
            // Checks run in stages: empty name, bad characters, existence, content type,
            // readability, size. Each stage returns once its message is in Errors, so a call adds
            // at most the message of the first failing stage.
            if (StringHelper.IsNullOrWhiteSpace(newStringValue))
            {
                AddError("文件名不能为空!");
            }
            else
            {
                RemoveError("文件名不能为空!");
            }

            if (Errors.Contains("文件名不能为空!")) return;

            #region 文件名验证

            // Besides the platform's invalid file-name characters, both an ASCII space and the
            // full-width ideographic space U+3000 reject the name; only the last path segment is
            // tested, so directory names may contain spaces.
            if (Path.GetFileName(newStringValue).IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ||
                        Path.GetFileName(newStringValue).Contains(" ") ||
                        Path.GetFileName(newStringValue).Contains("　"))
            {
                AddError("文件名无效!");
            }
            else
            {
                RemoveError("文件名无效!");
            }

            if (Errors.Contains("文件名无效!")) return;

            #endregion

            #region 文件存在

            // FileInfo.Exists is false for a directory path as well as for a missing file, so both
            // fail here.
            FileInfo fi = new FileInfo(newStringValue);

            if (!fi.Exists)
            {
                AddError("文件不存在!");
            }
            else
            {
                RemoveError("文件不存在!");
            }

            if (Errors.Contains("文件不存在!")) return;

            #endregion

            #region 文件类型选择

            bool isImage = false;
            try
            {
                // Image.FromFile throws for content it cannot decode, and the catch turns that
                // into isImage = false; the using disposes the image so the file is not held open
                // for the read below.
                using (Image image = Image.FromFile(newStringValue, true)) //图片文件
                {
                    // Only the listed GDI+ raw formats count as images; a decodable image in any
                    // other format falls through to the header checks.
                    if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Bmp) ||
                        image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Emf) ||
                        image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Exif) ||
                        image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Gif) ||
                        image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Icon) ||
                        image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Jpeg) ||
                        image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Png) ||
                        image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Tiff) ||
                        image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Wmf))
                    {
                        isImage = true;
                    }
                    else
                    {
                        isImage = false;
                    }
                }
            }
            catch
            {
                isImage = false;
            }

            // Each FileHeader check runs only while no earlier one matched, so the order image,
            // Word, Excel, PDF, DWG, ZIP changes how many probes run but not the outcome.
            bool isAllowExtension = isImage;

            if (!isAllowExtension)
            {
                isAllowExtension = FileHeader.IsWord(newStringValue);
            }

            if (!isAllowExtension)
            {
                isAllowExtension = FileHeader.IsExcel(newStringValue);
            }

            if (!isAllowExtension)
            {
                isAllowExtension = FileHeader.IsPdf(newStringValue);
            }

            if (!isAllowExtension)
            {
                isAllowExtension = FileHeader.IsDwg(newStringValue);
            }

            if (!isAllowExtension)
            {
                isAllowExtension = FileHeader.IsZip(newStringValue);
            }

            if (!isAllowExtension)
            {
                AddError("无效的文件类型!");
            }
            else
            {
                RemoveError("无效的文件类型!");
            }

            if (Errors.Contains("无效的文件类型!")) return;

            #endregion

            // Stays empty until the read succeeds; a zero-byte file leaves it empty and is
            // reported as unreadable below.
            byte[] FileData = new byte[0];//文件内容

            #region 读文件

            bool isGetFile = true;

            try
            {
                #region 读文件操作

                using (FileStream f = new FileStream(newStringValue, FileMode.Open, FileAccess.Read))
                {
                    f.Seek(0, SeekOrigin.Begin);

                    FileData = new byte[f.Length];

                    // Read may return fewer bytes than asked, so the loop advances start and
                    // shrinks size until the whole length is read. For a 10-byte file read as 4
                    // then 6 bytes, start goes 0→4→10 and size 10→6→0; a 0 return ends the loop
                    // early.
                    int size = (int)f.Length;
                    int start = 0;
                    while (size > 0)
                    {
                        int len = f.Read(FileData, start, size);
                        if (len == 0)
                        {
                            break;
                        }
                        start += len;
                        size -= len;
                    }
                }
                #endregion

                // A zero-byte file counts as unreadable, so empty files fail here rather than at
                // the size check.
                if (FileData.Length == 0) isGetFile = false;
            }
            catch
            {
                isGetFile = false;
            }

            if (!isGetFile)
            {
                AddError("无法读取文件!");
            }
            else
            {
                RemoveError("无法读取文件!");
            }

            if (Errors.Contains("无法读取文件!")) return;

            #endregion

            #region 文件内容大小

            // The limit from Infrastructure.Settings.maxReceivedMessageSize is compared in bytes
            // against the loaded content length.
            if (FileData.Length > Infrastructure.Settings.maxReceivedMessageSize)
            {
                AddError("上传文件不能大于" + Infrastructure.Settings.maxReceivedMessageSize + "字节");
                return;
            }

            // The message embeds the limit, so removal rebuilds the identical string to find the
            // entry added above.
            RemoveError("上传文件不能大于" + Infrastructure.Settings.maxReceivedMessageSize + "字节");

            #endregion
        }






        /// <summary>
        /// 验证身份证号
        /// </summary>
        protected void ValidateCardId(string newStringValue, bool throwException, string message)
        {
            // Empty input and a failed CardIdHeader.CheckCidInfo18 share one message, so the user
            // sees the same text for both cases.
            if (StringHelper.IsNullOrWhiteSpace(newStringValue))
            {
                AddError(message);

                if (throwException)
                {
                    throw new InputValidationException(Resources.InvalidString);
                }
            }
            else
            {
                bool flag = CardIdHeader.CheckCidInfo18(newStringValue);

                if (!flag)
                {
                    AddError(message);

                    if (throwException)
                    {
                        throw new InputValidationException(Resources.InvalidString);
                    }
                }
                else
                {
                    RemoveError(message);
                }
            }
        }

        /// <summary>
        /// 验证是否是Decimal类型数值（不允许为空）
        /// </summary>
        protected void ValidateDecimal(decimal? newDecimalValue, bool throwException, string message)
        {
            decimal result;
            // A null value adds the error; a non-null value is accepted through the TryParse of
            // its own string form.
            if (!newDecimalValue.HasValue || !decimal.TryParse(newDecimalValue.ToString(), out result))
            {
                AddError(message);

                if (throwException)
                {
                    throw new InputValidationException(Resources.InvalidDecimal);
                }
            }
            else
            {
                RemoveError(message);
            }
        }

        /// <summary>
        /// 验证是否是float类型数值（不允许为空、可为负数）
        /// </summary>
        protected void ValidateFloat(float? newFloatValue, bool throwException, string message)
        {
            float result;
            if (!newFloatValue.HasValue || !float.TryParse(newFloatValue.ToString(), out result))
            {
                AddError(message);

                if (throwException)
                {
                    throw new InputValidationException(Resources.InvalidDecimal);
                }
            }
            else
            {
                RemoveError(message);
            }
        }

        /// <summary>
        /// 验证是否是E-mail地址
        /// </summary>
        protected void ValidateEmail(string newEmailValue, bool throwException, string message)
        {
            // An empty e-mail address is allowed, so any error set by an earlier bad value is
            // cleared before returning.
            if (StringHelper.IsNullOrWhiteSpace(newEmailValue))
            {
                RemoveError(message);
                return;
            }

            try
            {
                // The MailAddress constructor throws FormatException for a malformed address; only
                // that exception is caught, and the instance is discarded because only the parse
                // matters.
                new MailAddress(newEmailValue);

                RemoveError(message);
            }
            catch (FormatException)
            {
                AddError(message);

                if (throwException)
                {
                    throw new InputValidationException(Resources.InvalidEmail);
                }
            }
        }

        /// <summary>
        /// 验证是否是DateTime类型数值（不允许为空或最小值）
        /// </summary>
        protected void ValidateDateTime(DateTime? newDateTimeValue, bool throwException, string messages)
        {
            // Both null and DateHelper.MinValue are treated as "no date", with the same message
            // and exception.
            if (!newDateTimeValue.HasValue)
            {
                AddError(messages);

                if (throwException)
                {
                    throw new InputValidationException(Resources.InvalidDateTime);
                }
            }
            else if (newDateTimeValue.Value == DateHelper.MinValue)
            {
                AddError(messages);

                if (throwException)
                {
                    throw new InputValidationException(Resources.InvalidDateTime);
                }
            }
            else
            {
                RemoveError(messages);
            }
        }

        /// <summary>
        /// 验证数据对象是否已保存
        /// </summary>
        protected void ValidateDatabaseObject(DatabaseObject newDatabaseObjectValue, bool throwException, string message)
        {
            // Passes only objects whose isSaved() reports true.
            if (!newDatabaseObjectValue.isSaved())
            {
                AddError(message);

                if (throwException)
                {
                    throw new InputValidationException(Resources.InvalidDatabaseObject);
                }
            }
            else
            {
                RemoveError(message);
            }
        }

        /// <summary>
        /// 验证当前登陆人的角色是否可访问菜单信息，如果不存在则按钮不能点击
        /// </summary>
        protected void ValidateDuserRole(long duser_id, DatabaseObject_Menu item, bool throwException, string message)
        {
            // An unsaved menu item and a user lacking its roles both add the message and set
            // item.IsEnabled to false. On success the message is removed but IsEnabled is left as
            // it was, so re-enabling is up to the caller.
            if (!item.isSaved())
            {
                AddError(message);

                item.IsEnabled = false;

                if (throwException)
                {
                    throw new InputValidationException(Resources.InvalidString);
                }
            }
            else
            {
                if (!ValidateDuserRoleForItem(duser_id, item))
                {
                    AddError(message);

                    item.IsEnabled = false;

                    if (throwException)
                    {
                        throw new InputValidationException(Resources.InvalidString);
                    }
                }
                else
                {
                    RemoveError(message);
                }
            }
        }

        /// <summary>
        /// Returns false when the user record cannot be loaded and true when the menu lists no
        /// roles. Otherwise it returns true if any of the user's role ids, the extra roles plus the
        /// primary Role_id, appears among the menu's. Example: menu roles {3, 5} and a user with
        /// primary role 2 and extra role 5 give currRoles {5, 2}; the intersection is {5}, so the
        /// result is true.
        /// </summary>
        public static bool ValidateDuserRoleForItem(long duser_id, DatabaseObject_Menu roleItem)
        {
            DatabaseObject_Duser myRole = new DatabaseObject_Duser();

            // The load comes before the menu's roles are checked, so an unknown user is refused
            // even for a menu open to everyone.
            if (myRole.load(duser_id))
            {
                List<long> presentRoles = new List<long>();

                if (roleItem.Roles != null && roleItem.Roles.Count > 0)
                {
                    presentRoles = roleItem.Roles.Select(s => s.Role_id).ToList();
                }
                else
                {
                    return true;
                }

                List<long> currRoles = new List<long>();

                if (myRole.Roles.Count > 0)
                {
                    currRoles = myRole.Roles.Select(s => s.Role).ToList();
                }

                // Adding the primary role lets a user with no extra-role entries still match on
                // the primary role alone.
                currRoles.Add(myRole.Role_id);

                return currRoles.Intersect(presentRoles).Count() > 0;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 验证当前登陆人的角色是否是行政部用户
        /// </summary>
        protected bool IsAdmin(long duser_id, long tableDivisionId)
        {
            // A division id of 0 returns false before any database load.
            if (tableDivisionId == 0) return false; //如果外部id为0

            DatabaseObject_Duser myRole = new DatabaseObject_Duser();

            myRole.load(duser_id);

            // Primary and extra roles are combined as in ValidateDuserRoleForItem; the user must
            // hold the role id from _InitLoginDatabaseObjects.AdminRoleMenu and belong to the
            // given division.
            List<long> currRoles = myRole.Roles.Select(s => s.Role).ToList();

            currRoles.Add(myRole.Role_id);

            return currRoles.Contains(_InitLoginDatabaseObjects.AdminRoleMenu.GetId) && myRole.Division_id == tableDivisionId;
        }

        /// <summary>
        /// 验证两个时间不能超过指定天数
        /// </summary>
        protected void ValidateComparisonDate(DateTime? firstDateTimeValue, DateTime? lastDateTimeValue, long value, bool throwException, string messages)
        {
            // Any missing or MinValue date falls through to AddError, so the pair passes only when
            // both dates are set.
            if (firstDateTimeValue.HasValue && firstDateTimeValue.Value != DateHelper.MinValue && lastDateTimeValue.HasValue && lastDateTimeValue.Value != DateHelper.MinValue)
            {
                // Only the date parts are subtracted, so times are ignored: a start at 23:00 and
                // an end at 01:00 the following day count as 1 day, which passes when value is 1.
                // A last date earlier than the first gives a negative count, which is at most
                // value and passes.
                if (lastDateTimeValue.Value.Date.Subtract(firstDateTimeValue.Value.Date).TotalDays <= value)
                {
                    RemoveError(messages);

                    return;
                }
            }

            AddError(messages);

            if (throwException)
            {
                // Unlike the other validators, this exception carries the caller's message rather
                // than a resource string.
                throw new InputValidationException(messages);
            }
        }


        /// <summary>
        /// 显示具体的提示信息
        /// </summary>
        protected void AddError(string ruleName)
        {
            // Duplicates are ignored, so a rule that is checked repeatedly appears only once.
            if (!Errors.Contains(ruleName))
            {
                Errors.Add(ruleName);
            }

            // Raised on every add, even when the message was already present.
            if (submitCommand != null)
            {
                submitCommand.RaiseCanExecuteChanged();
            }

            DisplayErrors = Visibility.Visible;
        }

        /// <summary>
        /// 移除具体的提示信息
        /// </summary>
        protected void RemoveError(string ruleName)
        {
            if (Errors.Contains(ruleName))
            {
                Errors.Remove(ruleName);
            }

            // CanExecuteChanged is raised only when the list becomes empty; removing one of
            // several messages leaves the command state as it was, since errors remain.
            if (Errors.Count == 0)
            {
                if (submitCommand != null)
                {
                    submitCommand.RaiseCanExecuteChanged();
                }

                DisplayErrors = Visibility.Collapsed;
            }
            else
            {
                DisplayErrors = Visibility.Visible;
            }
        }

        /// <summary>
        /// 测试表单中对象值是否存在错误
        /// </summary>
        public bool notError()
        {
            // Counts every message, whichever validator added it.
            return Errors.Count == 0;
        }

        #endregion

        /// <summary>
        /// 显示的错误信息
        /// </summary>
        private ObservableCollection<string> errors = new ObservableCollection<string>();
        public ObservableCollection<string> Errors
        {
            get { return errors; }
            // Replacing the collection raises PropertyChanged so bindings switch to the new
            // instance; AddError and RemoveError work on whatever instance is current.
            set
            {
                if (errors != value)
                {
                    errors = value;

                    RaisePropertyChanged(() => Errors);
                }
            }
        }

        /// <summary>
        /// 显示错误信息列表框
        /// </summary>
        private Visibility displayErrors = Visibility.Collapsed;
        /// <summary>
        /// Starts Collapsed and is set by AddError/RemoveError, so it shows whether Errors was
        /// empty after the last such call.
        /// </summary>
        public Visibility DisplayErrors
        {
            get
            {
                return displayErrors;
            }
            set
            {
                if (displayErrors != value)
                {
                    displayErrors = value;

                    RaisePropertyChanged(() => DisplayErrors);
                }
            }
        }

        /// <summary>
        /// 显示打印按钮
        /// </summary>
        private Visibility displayPrintButton;
        /// <summary>
        /// The button visibility fields have no initializer, so they start at the enum's default
        /// value, Visibility.Visible.
        /// </summary>
        public Visibility DisplayPrintButton
        {
            get
            {
                return displayPrintButton;
            }
            set
            {
                if (displayPrintButton != value)
                {
                    displayPrintButton = value;

                    RaisePropertyChanged(() => DisplayPrintButton);
                }
            }
        }

        /// <summary>
        /// 显示重置按钮
        /// </summary>
        private Visibility displayResetButton;
        public Visibility DisplayResetButton
        {
            get
            {
                return displayResetButton;
            }
            set
            {
                if (displayResetButton != value)
                {
                    displayResetButton = value;

                    RaisePropertyChanged(() => DisplayResetButton);
                }
            }
        }

        /// <summary>
        /// 显示提交按钮
        /// </summary>
        private Visibility displaySubmitButton;
        public Visibility DisplaySubmitButton
        {
            get
            {
                return displaySubmitButton;
            }
            set
            {
                if (displaySubmitButton != value)
                {
                    displaySubmitButton = value;

                    RaisePropertyChanged(() => DisplaySubmitButton);
                }
            }
        }

        /// <summary>
        /// 显示保存按钮
        /// </summary>
        private Visibility displaySaveButton;
        public Visibility DisplaySaveButton
        {
            get
            {
                return displaySaveButton;
            }
            set
            {
                if (displaySaveButton != value)
                {
                    displaySaveButton = value;

                    RaisePropertyChanged(() => DisplaySaveButton);
                }
            }
        }

        private Visibility displayAnnexButton;
        /// <summary>
        /// Same change-only notification pattern as the other button visibility properties.
        /// </summary>
        public Visibility DisplayAnnexButton
        {
            get
            {
                return displayAnnexButton;
            }
            set
            {
                if (displayAnnexButton != value)
                {
                    displayAnnexButton = value;

                    RaisePropertyChanged(() => DisplayAnnexButton);
                }
            }
        }



        private Visibility displayDeleteButton;
        /// <summary>
        /// Same change-only notification pattern; defaults to Visibility.Visible like the other
        /// uninitialized visibility fields.
        /// </summary>
        public Visibility DisplayDeleteButton
        {
            get
            {
                return displayDeleteButton;
            }
            set
            {
                if (displayDeleteButton != value)
                {
                    displayDeleteButton = value;

                    RaisePropertyChanged(() => DisplayDeleteButton);
                }
            }
        }

        private bool isEdit = false;
        public bool IsEdit
        {
            get
            {
                return isEdit;
            }
            set
            {
                if (isEdit != value)
                {
                    isEdit = value;

                    RaisePropertyChanged(() => IsEdit);
                }
            }
        }

        /// <summary>
        /// Computed from IsDuserRole on each read; no PropertyChanged is raised for it, so bindings
        /// see a change only when they read it again.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return !IsDuserRole;
            }
        }

        /// <summary>
        /// Each read calls ValidateDuserRoleForItem for the logged-in user, which loads the user
        /// record again and checks it against the menu field.
        /// </summary>
        public bool IsDuserRole
        {
            get
            {
                return ValidateDuserRoleForItem(_InitLoginDatabaseObjects.Duser.GetId, menu);
            }
        }

        /// <summary>
        /// 新建以有效日期(保存日期)为"基准"向后推移的有效时间是否有效（有效日期（保存日期）为空或天数不大于0时无效；
        /// "当日"-有效日期（保存日期）不超过推移天数时有效；true为有效，false为无效）
        /// </summary>
        public static bool IsYouXiaoRiQiValidity(DateTime youXiaoRiQi, int tianShu)
        {
            // A MinValue date or a non-positive day count is invalid from the start.
            if (youXiaoRiQi == DateHelper.MinValue || tianShu <= 0) return false;

            // The comparison is inclusive: with tianShu = 7, a returned day count of 7 is valid
            // and 8 is not.
            int tian = UnixTimeConverter.CurrentDaySubtract(youXiaoRiQi);

            return tian <= tianShu;
        }

        private string editStatus;
        /// <summary>
        /// Status text for binding; PropertyChanged is raised only when the string actually
        /// changes.
        /// </summary>
        public string EditStatus
        {
            get
            {
                return editStatus;
            }
            set
            {
                if (editStatus != value)
                {
                    editStatus = value;

                    RaisePropertyChanged(() => EditStatus);
                }
            }
        }
    }
}
