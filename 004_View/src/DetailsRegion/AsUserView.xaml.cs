using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Model;
using Model.Converter;
using Model.DatabaseObjects;
using Model.IntegrityRules;
using Model.StringComparers;
using WcfClient;
using WcfClient.Security;
using ViewModel.DetailsRegion;
using Microsoft.Practices.Prism.Events;

namespace View.DetailsRegion
{
    [Export("AsUserView", typeof(IDetailContentsView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AsUserView : UserControl, IDetailContentsView
    {
        public AsUserView()
        {
            this.InitializeComponent();
            // A disabled element cannot take keyboard focus, so the username box is recorded as
            // this view's focused element only when it is enabled.
            if (this.Dusername.IsEnabled)
            {
                FocusManager.SetFocusedElement(this, this.Dusername);
            }
        }
    }
}
