/*
 * Shows a standard WPF message box, optionally marshalling the call onto the application's UI
 * thread.
 */
using System;
using System.Windows;

namespace Infrastructure
{
    /// <summary>
    /// 消息框
    /// </summary>
    public static class ShowMessageHeader
    {
        /// <summary>
        /// 显示消息框
        /// </summary>
        /// <param name="message">消息</param>
        /// <param name="button">按钮</param>
        /// <param name="icon">图标</param>
        /// <param name="caption">标题</param>
        /// <param name="isUIThread">是否在界面线程上显示</param>
        public static MessageBoxResult ShowMessage(string message, MessageBoxButton button, MessageBoxImage icon, string caption = "提示信息", bool isUIThread = false)
        {
            // Marshals only when asked, when an Application exists and when this thread is not the
            // dispatcher's; otherwise shows on the calling thread.
            if (isUIThread && Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
            {
                // Invoke waits until the box closes and returns the result as object, hence the
                // cast.
                return (MessageBoxResult)Application.Current.Dispatcher.Invoke(new Func<MessageBoxResult>(() => MessageBox.Show(message, caption, button, icon)));
            }
            return MessageBox.Show(message, caption, button, icon);
        }
    }
}
