/*
 * Lets the signed-in account change its password, checking the three password boxes on the button
 * click. Each entered password is read from its SecurePassword and, when non-empty, replaced by
 * its MD5 hash from CreateMD5. Hashes are what get compared and stored. The account updated is
 * _InitLoginDatabaseObjects.User when saved, else Duser when saved. The plain new password is kept
 * only for the length and character checks.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Model;
using System;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using System.Security;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace View.MainRegion
{  
    [Export("XiuGaiKouLingView", typeof(IMainsView))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class XiuGaiKouLingView : UserControl, IMainsView
    {
        /// <summary>
        /// Matches only when the whole new password is one or more regex word characters (letters,
        /// digits, underscore).
        /// </summary>
        Regex reg = new Regex("^\\w+$");
        public XiuGaiKouLingView()
        {
            // Focus starts in the old-password box.
            InitializeComponent();

            //获取焦点
            FocusManager.SetFocusedElement(this, oldPassword);
        }

        /// <summary>
        /// A box left empty stays an empty string and is reported below. A box holding only spaces
        /// is hashed first, so it gets past the empty check.
        /// </summary>
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            IntPtr pwdPtr = Marshal.SecureStringToBSTR(oldPassword.SecurePassword);
            var oldPass = Marshal.PtrToStringBSTR(pwdPtr);
            if (oldPassword.SecurePassword.Length > 0)
            {
                //密码加密
                oldPass = CreateMD5.getMd5Hash(Marshal.PtrToStringBSTR(pwdPtr));
            }
            

            pwdPtr = Marshal.SecureStringToBSTR(newPassword.SecurePassword);
            var newPass = Marshal.PtrToStringBSTR(pwdPtr);
            // Plain text of the new password, kept for the regex check since newPass becomes a
            // hash.
            string newPassStr = newPass;
            if (newPassword.SecurePassword.Length > 0)
            {
                //密码加密
                newPass = CreateMD5.getMd5Hash(Marshal.PtrToStringBSTR(pwdPtr));
            }

            pwdPtr = Marshal.SecureStringToBSTR(repeatPassword.SecurePassword);
            var repeatPass = Marshal.PtrToStringBSTR(pwdPtr);
            if (repeatPassword.SecurePassword.Length > 0)
            {
                //密码加密
                repeatPass = CreateMD5.getMd5Hash(Marshal.PtrToStringBSTR(pwdPtr));
            }

            // Lists every missing field in one message. Each later missing box takes focus from
            // the earlier one, so with old and repeat missing, focus lands on the repeat box.
            if (StringHelper.IsNullOrWhiteSpace(oldPass) || StringHelper.IsNullOrWhiteSpace(newPass) || StringHelper.IsNullOrWhiteSpace(repeatPass))
            {
                string message = "请输入 ";
                if (StringHelper.IsNullOrWhiteSpace(oldPass))
                {
                    message += "旧密码 ";
                    //获取焦点
                    FocusManager.SetFocusedElement(this, oldPassword);
                }
                if (StringHelper.IsNullOrWhiteSpace(newPass))
                {
                    message += "新密码 ";
                    //获取焦点
                    FocusManager.SetFocusedElement(this, newPassword);
                }
                if (StringHelper.IsNullOrWhiteSpace(repeatPass))
                {
                    message += "重复新密码 ";
                    //获取焦点
                    FocusManager.SetFocusedElement(this, repeatPassword);
                }
                ShowMessageHeader.ShowMessage(message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // Compares hashes; identical non-empty inputs give identical hashes, so this is the
            // match check between new and repeat.
            if (repeatPass == newPass)
            {
                // The User account is checked first. Duser is used only if User is not saved; if
                // neither is saved, the click does nothing further.
                if (_InitLoginDatabaseObjects.User.isSaved())
                {
                    //检查旧密码是否一致
                    if (_InitLoginDatabaseObjects.User.Password == oldPass)
                    {
                        // Length greater than 5 means at least six characters, as the error text
                        // states.
                        if (newPassword.SecurePassword.Length > 5)
                        {
                            if (!reg.IsMatch(newPassStr))
                            {
                                ShowMessageHeader.ShowMessage("新密码必须为字母、数字和下划线！", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                return;
                            }
                            // The hash, not the plain text, is stored, and Save(true) persists it.
                            // The success message shows only when Save returns true; any other
                            // result shows nothing.
                            _InitLoginDatabaseObjects.User.Password = newPass;
                            var result = _InitLoginDatabaseObjects.User.Save(true);
                            if (result == true)
                            {
                                ShowMessageHeader.ShowMessage("修改成功！", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            }
                        }
                        else
                        {
                            ShowMessageHeader.ShowMessage("新密码输入错误,不能小于6个字符！", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            //获取焦点
                            FocusManager.SetFocusedElement(this, oldPassword);
                        }
                    }
                    else
                    {
                        ShowMessageHeader.ShowMessage("旧密码输入错误！", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        //获取焦点
                        FocusManager.SetFocusedElement(this, oldPassword);
                    }
                }
                else if (_InitLoginDatabaseObjects.Duser.isSaved())
                {
                    //检查旧密码是否一致
                    if (_InitLoginDatabaseObjects.Duser.Dpassword == oldPass)
                    {
                        // Same rules as the User branch: at least six characters, then word
                        // characters only, then the hash is stored in Dpassword.
                        if (newPassword.SecurePassword.Length > 5)
                        {
                            if (!reg.IsMatch(newPassStr))
                            {
                                ShowMessageHeader.ShowMessage("新密码必须为字母、数字和下划线！", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                return;
                            }
                            _InitLoginDatabaseObjects.Duser.Dpassword = newPass;
                            // As above, only a true result from Save shows the success message.
                            var result = _InitLoginDatabaseObjects.Duser.Save(true);
                            if (result == true)
                            {
                                ShowMessageHeader.ShowMessage("修改成功！", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            }
                        }
                        else
                        {
                            ShowMessageHeader.ShowMessage("新密码输入错误,不能小于6个字符！", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            //获取焦点
                            FocusManager.SetFocusedElement(this, oldPassword);
                        }
                    }
                    else
                    {
                        ShowMessageHeader.ShowMessage("旧密码输入错误！", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        //获取焦点
                        FocusManager.SetFocusedElement(this, oldPassword);
                    }
                }
            }
            else
            {
                // Any mismatch between new and repeat is reported before the old password is
                // checked against the account.
                ShowMessageHeader.ShowMessage("重复新密码与新密码不一致！", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                //获取焦点
                FocusManager.SetFocusedElement(this, oldPassword);
            }
        }

        /// <summary>
        /// MEF injects the view model; the setter only makes it the DataContext for the XAML
        /// bindings.
        /// </summary>
        [Import]
        private ViewModel.MainRegion.XiuGaiKouLingViewModel ViewModel
        {
            set
            {
                this.DataContext = value;
            }
        }

    }
}
