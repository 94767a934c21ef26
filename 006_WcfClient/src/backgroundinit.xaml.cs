using System;
using System.Windows;
using System.Windows.Controls;
namespace WcfClient
{
    /// <summary>
    /// BackgroundInit.xaml 的交互逻辑
    /// </summary>
    public partial class BackgroundInit : Window
    {
        //检测指令是否执行完毕
        System.Windows.Threading.DispatcherTimer mTimer;

        public Infrastructure.GetAllAssembly GetAllAssembly { get; set; }

        public BackgroundInit()
        {
            InitializeComponent();
            this.Copyright.Text = GetAssemblyInfo.LoadAssembly().Copyright;
            this.Description.Text = GetAssemblyInfo.LoadAssembly().Description;
            // Example: description "X" and version "1.0" display as "XV1.0".
            this.Version.Text = GetAssemblyInfo.LoadAssembly().Description +"V"+ GetAssemblyInfo.LoadAssembly().Version;

            this.Loaded += Window_Loaded;
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //实现异步等待
            mTimer = new System.Windows.Threading.DispatcherTimer();
            // The timer is created only on Loaded, so OnTimerTick relies on Loaded having run
            // first.
            mTimer.Interval = TimeSpan.FromSeconds(1);
            mTimer.Tick += (obj, args) => this.Dispatcher.Invoke((Action)OnTimerTick);
            mTimer.Start();
        }
        public void OnTimerTick()
        {
            if (this.Dispatcher.Invoke((Func<Boolean>)BackgroundServer.GetIsBackgroundInit))
                this.results.Text = this.Dispatcher.Invoke((Func<string>)BackgroundServer.StatusMess);
            else
            {
                // Stopping the timer before closing keeps further ticks from touching the closed
                // window.
                mTimer.Stop();
                this.Close();
            }
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            NetWork.Dispose(true);
            // Ends the whole process with exit code 1 rather than just closing this window.
            Environment.Exit(1);
        }
    }
}
