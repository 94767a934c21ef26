/*
 * Turns a status code into the label and combo-box index a bound view shows, raising change
 * notifications for each. Setting Status to "L" or "D" also updates Info and SelectedIndex.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace Model.FormProcessors
{
    #region Class StatusInForce

    /// <summary>
    /// 定义StatusInForce类
    /// </summary>
    public class StatusInForce : NotificationObject
    {
        private string status;
        public string Status
        {
            get { return status; }
            set
            {
                // "L" maps to 启用 with index 0 and "D" to 禁用 with index 1; any other code is stored
                // but leaves Info and SelectedIndex at their previous values.
                if (value == "L")
                {
                    this.Info = "启用";
                    this.SelectedIndex = 0;
                }
                else if (value == "D")
                {
                    this.Info = "禁用";
                    this.SelectedIndex = 1;
                }
                // Info and SelectedIndex are updated before the status itself, so their
                // notifications fire first.
                status = value;
                RaisePropertyChanged(() => Status);
            }
        }

        private string info;
        public string Info
        {
            get { return info; }
            set
            {
                info = value;
                RaisePropertyChanged(() => Info);
            }
        }

        private int selectedIndex;
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                RaisePropertyChanged(() => SelectedIndex);
            }
        }
    }

    #endregion Class StatusInForce
}
