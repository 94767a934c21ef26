// Stand-in for the database server program: hosts the IDuplex service until Ctrl+C or SIGTERM.
using System;
using System.ServiceModel;
using System.Threading;

namespace DatabaseObjectService
{
    public class Program
    {
        public static void Main(string[] args)
        {
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();

            ServiceHost host = DatabaseObjectHost.Open();
            Console.WriteLine("DatabaseObjectService 正在监听 " + ServerSettings.ServiceUri + "，数据目录 " + ServerSettings.DataFolder);
            stop.WaitOne();
            host.Close();
        }
    }
}
