/*
 * Code-behind for a user details form: on construction it focuses the user name box if that box is
 * enabled, and two handlers keep a multi-select role list box in step with the form processor's
 * MultiRoleMenu dictionary, reached through the list box's AsUserViewModel data context.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Model;
using Model.DatabaseObjects;
using Model.FormProcessors;
using WcfClient;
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
            if (this.Dusername.IsEnabled)
            {
                FocusManager.SetFocusedElement(this, this.Dusername);
            }
        }

        /// <summary>
        /// 其他角色：用户已有的角色显示为选中
        /// </summary>
        private void MultiRole_Loaded(object sender, RoutedEventArgs e)
        {
            ListBox listBox = (ListBox)sender;
            FormProcessor_DuserDetails fp = ((AsUserViewModel)listBox.DataContext).Fp;
            // The matching roles are copied to a list before any are selected, because each Add
            // can raise SelectionChanged, which replaces MultiRoleMenu with the partial selection
            // made so far.
            foreach (KeyValuePair<long, string> role in fp.MultiRoleMenus.Where(w => fp.MultiRoleMenu.ContainsKey(w.Key)).ToList())
            {
                // Skips roles that are already selected, so running this again adds no duplicates.
                if (!listBox.SelectedItems.Contains(role))
                {
                    listBox.SelectedItems.Add(role);
                }
            }
        }

        /// <summary>
        /// 选中的角色写回 MultiRoleMenu，提交时据此增删 dusers_role
        /// </summary>
        private void MultiRole_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every selected item must be a KeyValuePair<long, string> for the cast to succeed; an
            // empty selection leaves MultiRoleMenu as an empty dictionary.
            ListBox listBox = (ListBox)sender;
            ((AsUserViewModel)listBox.DataContext).Fp.MultiRoleMenu = listBox.SelectedItems.Cast<KeyValuePair<long, string>>().ToDictionary(k => k.Key, v => v.Value);
        }
    }
}
