/*
 * Shows a topmost login dialog that pre-fills the user name and password from an encrypted
 * logins.log in the current directory, and checks credentials when the login button is clicked.
 * The click handler validates the input, hashes any non-empty password with CreateMD5, and
 * requires a positive network time. It then looks the name up in the user table first and in the
 * agency-scoped Duser table second. On a match it fills the shared _InitLoginDatabaseObjects and
 * the static NetTcpDatabaseObjectsClient ids, replaces any existing session, records the last
 * login time and IP, saves, and closes. Only the Duser path writes or deletes the remembered-login
 * file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using Infrastructure;
using Model;
using Model.DatabaseObjects;
using WcfClient;

namespace EvdeNex_Desktop.Shell
{

    [Export]
    public partial class LoginView : Window
    {

        public LoginView()
        {
            InitializeComponent();
            Topmost = true;
            // Clears the shared BackgroundServer.isBackgroundInit flag while the login dialog is
            // open; Shell.Window_Loaded sets the other background flags later.
            BackgroundServer.isBackgroundInit = false;

            this.DataContext = new LoginViewModel();

            // The file holds one DataContract-serialized string of the form "name`password",
            // encrypted with the same key string that btnLogin_Click passes to Encrypt; the two
            // keys must stay identical or ReadObject fails.
            System.IO.FileInfo loginfile = new System.IO.FileInfo(Environment.CurrentDirectory + "/logins.log");
            if (loginfile.Exists)
            {
                byte[] b2 = EncryptDecrypt.Decrypt("ENCRYPTION_KEY_PLACEHOLDER", File.ReadAllBytes(Environment.CurrentDirectory + "/logins.log"));
                using ( MemoryStream stream = new MemoryStream(b2))
                {
                    DataContractSerializer deserializer = new DataContractSerializer(typeof(string));
                    // The stream already wraps b2, so this write puts the same bytes back in
                    // place; resetting Position to 0 is what lets ReadObject start at the
                    // beginning.
                    stream.Write(b2, 0, b2.Length);
                    stream.Position = 0;
                    // Splitting on the backtick turns "alice`secret" into ["alice", "secret"];
                    // reading index 1 needs at least one backtick in the stored text.
                    List<string> logins = new List<string>(((string)deserializer.ReadObject(stream)).Split('`'));
                    txtUserName.Text = logins[0];
                    // The stored value is the plain password text, so it goes through the same MD5
                    // hashing as typed input when login is clicked.
                    txtPassword.Password = logins[1];
                }
            }
            FocusManager.SetFocusedElement(this, txtUserName);
        }

        #region Events

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // Copies the SecurePassword into a BSTR so its plain text can be read and hashed.
            IntPtr p = Marshal.SecureStringToBSTR(txtPassword.SecurePassword);
            string password = Marshal.PtrToStringBSTR(p);
            // An empty password stays empty so the whitespace check below reports it; a
            // whitespace-only password is hashed and so passes that check.
            if (txtPassword.SecurePassword.Length > 0)
            {
                password = CreateMD5.getMd5Hash(Marshal.PtrToStringBSTR(p));
            }
            // SelectedValue is null when no agency is chosen, which the check below treats as a
            // missing agency.
            _InitLoginDatabaseObjects.Agency = (DatabaseObject_Menu)txtAgency.SelectedValue;
            if (_InitLoginDatabaseObjects.Agency == null || StringHelper.IsNullOrWhiteSpace(_InitLoginDatabaseObjects.Agency.Name) || StringHelper.IsNullOrWhiteSpace(txtUserName.Text) || StringHelper.IsNullOrWhiteSpace(password))
            {
                // Builds one prompt that names every missing field; each later SetFocusedElement
                // overrides the earlier one, so focus ends on the last missing field (for example,
                // password when both agency and password are empty).
                string a = "请输入 ";
                if (_InitLoginDatabaseObjects.Agency == null || StringHelper.IsNullOrWhiteSpace(_InitLoginDatabaseObjects.Agency.Name))
                {
                    a = a + "机构名称 ";
                    FocusManager.SetFocusedElement(this, txtAgency);
                }
                if (StringHelper.IsNullOrWhiteSpace(txtUserName.Text))
                {
                    a = a + "用户名 ";
                    FocusManager.SetFocusedElement(this, txtUserName);
                }
                if (StringHelper.IsNullOrWhiteSpace(password))
                {
                    a = a + "密码";
                    FocusManager.SetFocusedElement(this, txtPassword);
                }
                ShowMessageHeader.ShowMessage(a, MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息",true);
                return;
            }

            // The network time must be positive. It becomes the new Ts_last_login and the basis
            // for StampDifference.
            int result = UnixTimeConverter.GetNetTime();
            var timerawdate = DateTime.Now;
            // Both the local year range and a positive network time must hold; otherwise control
            // falls through to the date-time error at the end.
            if (timerawdate.Year >= 2018)
            {
                timerawdate = DateTime.Now;
                if (timerawdate.Year < 2050 && result > 0)
                {
                    // Names found in the user table never fall back to Duser, and only user_type
                    // "innermember" may log in from there.
                    if (_InitLoginDatabaseObjects.User.loadByUsername(txtUserName.Text))
                    {
                        if (_InitLoginDatabaseObjects.User.User_type == "innermember")
                        {
                            if (_InitLoginDatabaseObjects.User.Password == password)
                            {
                                // Inner members register with division 0 and duser id -1000 rather
                                // than ids loaded from tables.
                                NetTcpDatabaseObjectsClient.agency_id = _InitLoginDatabaseObjects.Agency.GetId;
                                NetTcpDatabaseObjectsClient.division_id = 0;
                                NetTcpDatabaseObjectsClient.duser_id = -1000;
                                // This branch unregisters before showing the duplicate-login
                                // notice; the Duser branch shows the notice first and unregisters
                                // after it is dismissed.
                                if (NetTcpDatabaseObjectsClient.IsLogin())
                                {
                                    NetTcpDatabaseObjectsClient.UnRegist();
                                    MessageBox.Show("当前用户重复登录，将会强制登出已登录用户!");
                                }
                                NetTcpDatabaseObjectsClient.Regist();
                                _InitLoginDatabaseObjects.User.Ts_last_ip = Settings.LocalIp;

                                // Last_login shows the previous login, either the first-login text
                                // or the stored Unix-seconds value converted to a local time
                                // string; double.Parse throws on non-numeric stored text.
                                if (StringHelper.IsNullOrWhiteSpace(_InitLoginDatabaseObjects.User.Ts_last_login))
                                {
                                    _InitLoginDatabaseObjects.Last_login = "首次登录";
                                }
                                else if (_InitLoginDatabaseObjects.User.Ts_last_login.Length > 0)
                                {
                                    timerawdate = UnixTimeConverter.UnixTimeStampToDateTime(double.Parse(_InitLoginDatabaseObjects.User.Ts_last_login));
                                    timerawdate = timerawdate.ToLocalTime();
                                    _InitLoginDatabaseObjects.Last_login = timerawdate.ToString();
                                }

                                // The old timestamp must be read into Last_login before this
                                // overwrite.
                                _InitLoginDatabaseObjects.User.Ts_last_login = result.ToString();

                                // Offset between network and local time, e.g. 1000100 - 1000000 =
                                // 100.
                                UnixTimeConverter.StampDifference = result - UnixTimeConverter.ConvertDateTimeInt(DateTime.Now);
                                _InitLoginDatabaseObjects.User.Save(true);
                                // DialogResult is only set while the window is active; Close runs
                                // in either case.
                                if (IsActive)
                                {
                                    DialogResult = true;
                                }
                                Close();
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage("密码输入错误,大小写是否正确？", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息",true);
                                FocusManager.SetFocusedElement(this, txtPassword);
                            }
                        }
                        else
                        {
                            ShowMessageHeader.ShowMessage("用户名：" + txtUserName.Text + " 未启用,请联系管理员.", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息",true);
                            FocusManager.SetFocusedElement(this, txtUserName);
                        }

                    }
                    else if (_InitLoginDatabaseObjects.Duser.loadByUsername(txtUserName.Text, _InitLoginDatabaseObjects.Agency.GetId))
                    {

                        // The Duser lookup is limited to the selected agency. Division,
                        // department, role and level are loaded before the status check, so they
                        // are filled even when the account is rejected.
                        _InitLoginDatabaseObjects.Division = new DatabaseObject_Menu();
                        _InitLoginDatabaseObjects.Division.load(_InitLoginDatabaseObjects.Duser.Division_id);
                        _InitLoginDatabaseObjects.Department = new DatabaseObject_Menu();
                        _InitLoginDatabaseObjects.Department.load(_InitLoginDatabaseObjects.Duser.Department_id);
                        _InitLoginDatabaseObjects.Role = new DatabaseObject_Menu();
                        _InitLoginDatabaseObjects.Role.load(_InitLoginDatabaseObjects.Duser.Role_id);
                        _InitLoginDatabaseObjects.Level = new DatabaseObject_Menu();
                        _InitLoginDatabaseObjects.Level.load(_InitLoginDatabaseObjects.Duser.Level_id);

                        // Only status "L" may log in; any other value gets the not-enabled
                        // message.
                        if (_InitLoginDatabaseObjects.Duser.Status == "L")
                        {
                            if (_InitLoginDatabaseObjects.Duser.Dpassword == password)
                            {
                                NetTcpDatabaseObjectsClient.agency_id = _InitLoginDatabaseObjects.Agency.GetId;
                                // Unlike inner members, these session ids come from the loaded
                                // division and user records.
                                NetTcpDatabaseObjectsClient.division_id = _InitLoginDatabaseObjects.Division.GetId;
                                NetTcpDatabaseObjectsClient.duser_id = _InitLoginDatabaseObjects.Duser.GetId;
                                if (NetTcpDatabaseObjectsClient.IsLogin())
                                {
                                    MessageBox.Show("当前用户重复登录，将会强制登出已登录用户!");
                                    NetTcpDatabaseObjectsClient.UnRegist();
                                }
                                NetTcpDatabaseObjectsClient.Regist();
                                _InitLoginDatabaseObjects.Duser.Ts_last_ip = Settings.LocalIp;

                                if (StringHelper.IsNullOrWhiteSpace(_InitLoginDatabaseObjects.Duser.Ts_last_login))
                                {
                                    _InitLoginDatabaseObjects.Last_login = "首次登录";
                                }
                                else if (_InitLoginDatabaseObjects.Duser.Ts_last_login.Length > 0)
                                {
                                    timerawdate = UnixTimeConverter.UnixTimeStampToDateTime(double.Parse(_InitLoginDatabaseObjects.Duser.Ts_last_login));
                                    timerawdate = timerawdate.ToLocalTime();
                                    _InitLoginDatabaseObjects.Last_login = timerawdate.ToString();
                                }

                                _InitLoginDatabaseObjects.Duser.Ts_last_login = result.ToString();

                                UnixTimeConverter.StampDifference = result - UnixTimeConverter.ConvertDateTimeInt(DateTime.Now);
                                _InitLoginDatabaseObjects.Duser.Save(true);

                                //登录帐户保持登录状态 Begin
                                string r = "";
                                // IsChecked is a nullable bool; null counts as unchecked and
                                // deletes the file.
                                if (remember.IsChecked != null && (bool)remember.IsChecked)
                                {
                                    // The backtick-joined plain-text pair matches the split the
                                    // constructor performs.
                                    r = txtUserName.Text + "`" + txtPassword.Password;
                                    try
                                    {
                                        using (MemoryStream stream = new MemoryStream())
                                        {
                                            DataContractSerializer serializer = new DataContractSerializer(typeof(string));
                                            serializer.WriteObject(stream, r);
                                            stream.Position = 0;
                                            // ToArray returns the whole buffer regardless of
                                            // Position.
                                            byte[] logins = EncryptDecrypt.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", stream.ToArray());
                                            File.WriteAllBytes(Environment.CurrentDirectory + "/logins.log", logins);
                                        }
                                    }
                                    catch
                                    {
                                        // Any failure while serializing, encrypting or writing
                                        // removes the file, so a partial file is not read back on
                                        // the next start.
                                        if (new System.IO.FileInfo(Environment.CurrentDirectory + "/logins.log").Exists)
                                        {
                                            ExErrorOut.FileDelete(Environment.CurrentDirectory + "/logins.log");
                                        }
                                    }
                                }
                                else
                                {
                                    // Unchecking remember deletes the saved pair, so the next
                                    // dialog opens with empty fields.
                                    if (new System.IO.FileInfo(Environment.CurrentDirectory + "/logins.log").Exists)
                                    {
                                        ExErrorOut.FileDelete(Environment.CurrentDirectory + "/logins.log");
                                    }
                                }
                                //登录帐户保持登录状态 End
                                if (IsActive)
                                {
                                    DialogResult = true;
                                }
                                Close();
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage("密码输入错误,大小写是否正确？", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息",true);
                                FocusManager.SetFocusedElement(this, txtPassword);
                            }
                        }
                        else
                        {
                            ShowMessageHeader.ShowMessage("用户名：" + txtUserName.Text + " 未启用,请联系管理员.", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息",true);
                            FocusManager.SetFocusedElement(this, txtUserName);
                        }
                    }
                    else
                    {
                        ShowMessageHeader.ShowMessage("用户：" + txtUserName.Text + " 不存在", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息",true);
                        FocusManager.SetFocusedElement(this, txtUserName);
                    }
                    // Every outcome inside the valid time range ends here and skips the date-time
                    // error below.
                    return;
                }
            }
            // Reached when the local year is out of range or the network time was not positive.
            ShowMessageHeader.ShowMessage("日期时间有误", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息",true);
            FocusManager.SetFocusedElement(this, txtUserName);
        }

        /// <summary>
        /// Cancel dialog
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a dialog shown with ShowDialog closes it and returns false
            // to the caller.
            DialogResult = false;
        }

        private void titleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove lets the borderless window be moved by its title bar and needs the left
            // button held.
            this.DragMove();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link with the system's default handler; Handled stops WPF from navigating
            // itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        #endregion

    }
}
