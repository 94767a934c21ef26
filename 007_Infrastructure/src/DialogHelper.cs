/*
 * Finds a window to own a dialog: the active window of the current WPF application, otherwise its
 * main window.
 */
using System.Linq;
using System.Windows;

namespace Infrastructure
{
    /// <summary>
    /// 对话框帮助类
    /// </summary>
    public static class DialogHelper
    {
        /// <summary>
        /// 当前最上层（活动）的窗口，用作对话框的 Owner；没有活动窗口时取主窗口
        /// </summary>
        public static Window GetTopWindow()
        {
            if (Application.Current == null)
            {
                // Outside a WPF application there is no window, so callers get null.
                return null;
            }
            // If more than one window reports active, the first in the Windows collection wins;
            // MainWindow may itself be null.
            Window active = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            return active ?? Application.Current.MainWindow;
        }
    }
}
