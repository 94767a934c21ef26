/*
 * Holds process-wide status flags and a status text shared by worker threads and the UI, plus
 * helpers that show a wait cursor until a flag turns false. The cursor is restored by a 200 ms
 * poll on the dispatcher, so clearing the matching *Start flag is the only way to end a wait. That
 * flag should be true before the Start call, or the cursor resets on the first tick.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace WcfClient
{
    /// <summary>
    /// 后台状态：初始化、请求服务器和加载列表时的等待状态
    /// </summary>
    public static class BackgroundServer
    {
        /// <summary>
        /// 是否在初始化（BackgroundInit 显示期间）
        /// </summary>
        public static bool isBackgroundInit = true;

        /// <summary>
        /// 请求服务器时是否显示等待状态
        /// </summary>
        public static bool isBackgroundRun = false;

        /// <summary>
        /// 请求服务器的等待状态是否已开始
        /// </summary>
        public static bool isBackgroundRunStart = false;

        /// <summary>
        /// 加载列表时是否显示等待状态
        /// </summary>
        public static bool isBackgroundGetPost = false;

        /// <summary>
        /// 加载列表的等待状态是否已开始
        /// </summary>
        public static bool isBackgroundGetPostStart = false;

        /// <summary>
        /// 后台状态文字
        /// </summary>
        public static string backgroundMess = "";

        public static bool GetIsBackgroundInit()
        {
            return isBackgroundInit;
        }

        public static string StatusMess()
        {
            return backgroundMess;
        }

        /// <summary>
        /// 请求服务器期间显示等待光标，isBackgroundRunStart 变为 false 时恢复
        /// </summary>
        public static void StartBackgroundRun()
        {
            ShowWait(() => isBackgroundRunStart);
        }

        /// <summary>
        /// 加载列表期间显示等待光标，isBackgroundGetPostStart 变为 false 时恢复
        /// </summary>
        public static void StartBackgroundGetPost()
        {
            ShowWait(() => isBackgroundGetPostStart);
        }

        private static void ShowWait(Func<bool> running)
        {
            // With no WPF application there is no dispatcher or cursor to change, so the call does
            // nothing.
            if (Application.Current == null)
            {
                return;
            }
            // BeginInvoke moves the cursor and timer work onto the UI thread, so these methods can
            // be called from any thread without waiting.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // Each call gets its own timer, and whichever timer first sees its flag false sets
                // OverrideCursor back to null.
                DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
                timer.Tick += (s, e) =>
                {
                    // running is evaluated on every tick, so it sees the current static flag; for
                    // example, clearing it 500 ms after start restores the cursor on the tick at
                    // about 600 ms.
                    if (!running())
                    {
                        timer.Stop();
                        Mouse.OverrideCursor = null;
                    }
                };
                timer.Start();
            }));
        }
    }
}
