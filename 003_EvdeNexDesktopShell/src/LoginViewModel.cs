/*
 * Loads assembly info, then finds the menu named "部门分类" and, if it loads, queries its child menus
 * with a where clause on parent_id. Those children become AgencyMenus and the first one is
 * preselected as AgencyMenu. Both properties raise change notification only when the new reference
 * differs from the stored one.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Model;
using Model.DatabaseObjects;
using ViewModel;

namespace EvdeNex_Desktop.Shell
{
    [Export]
    public class LoginViewModel: CustomViewModelAction
    {
        /// <summary>
        /// 部门菜单
        /// </summary>
        private DatabaseObject_Menu agencyMenu;

        private ICollection<DatabaseObject_Menu> agencyMenus;

        [ImportingConstructor]
        public LoginViewModel()
        {
            GetAllAssembly = GetAssemblyInfo.LoadAssembly();
            //加载部门菜单
            var menu = new DatabaseObject_Menu();
            // When this lookup fails, both fields stay null, so bindings see a null collection and
            // a null selection.
            if (menu.loadByMenuname("部门分类"))
            {
                agencyMenus = DatabaseObject_Menu.GetPosts(new Dictionary<string, List<string>>
                {
                    {"where", new List<string>
                    {
                        "menus.parent_id="+menu.GetId
                    } }
                })
                    .Values;
                // FirstOrDefault leaves the selection null when the menu has no children.
                agencyMenu = agencyMenus.FirstOrDefault();
            }
        }

        #region property
        public DatabaseObject_Menu AgencyMenu
        {
            get => agencyMenu;
            set
            {
                if (agencyMenu != value)
                {
                    agencyMenu = value;
                    RaisePropertyChanged(() => AgencyMenu);
                }
            }
        }
        public ICollection<DatabaseObject_Menu> AgencyMenus
        {
            get => agencyMenus;
            set
            {
                if (agencyMenus != value)
                {
                    agencyMenus = value;
                    RaisePropertyChanged(() => AgencyMenus);
                }
            }
        }
        #endregion
    }
}
