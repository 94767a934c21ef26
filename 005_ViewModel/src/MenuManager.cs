/*
 * Static checks that decide, from the work-plan task held in _InitLoginDatabaseObjects, whether a
 * menu may add or delete orders and whether a menu button gets its highlighted style.
 */
using Infrastructure;
using Model;
using Model.DatabaseObjects;

namespace ViewModel
{
    /// <summary>
    /// 菜单管理
    /// </summary>
    public static class MenuManager
    {
        /// <summary>
        /// 查询是否有上级工单，若有就不允许增加新工单和删除,否则就允许增加新工单
        /// </summary>
        /// <param name="menu"></param>
        /// <returns></returns>
        public static bool IsHasParentPosts(DatabaseObject_Menu menu)
        {
            // Defaults to true, so an empty Directions or any other directions value allows the
            // action.
            bool hasParentPosts = true;
            if (StringHelper.IsNullOrWhiteSpace(menu.Directions))
            {
                return hasParentPosts;
            }
            switch (menu.Directions)
            {
                case "日常工作计划":
                    // For the daily work plan, the result is true only when the work-plan task is
                    // saved and its Status is "L" or "F".
                    hasParentPosts = _InitLoginDatabaseObjects.WorkplanTask.isSaved() && (_InitLoginDatabaseObjects.WorkplanTask.Status == "L" || _InitLoginDatabaseObjects.WorkplanTask.Status == "F");
                    break;
                default:
                    hasParentPosts = true;
                    break;
            }
            return hasParentPosts;
        }
        /// <summary>
        /// 改变按钮样式：除了特定视图后面带图标外，其余带并且有关联视图
        /// </summary>
        /// <param name="mainView"></param>
        /// <returns></returns>
        public static bool GetBorderBrush(string mainView)
        {
            switch (mainView)
            {
                case "RiChangGongZuoJiHuaView":
                    return _InitLoginDatabaseObjects.WorkplanTask.isSaved();
                case "RiChangGongZuoPaiGongDanView":
                    // The dispatch-order button is highlighted only when the task is saved and has
                    // at least one PaiGongDan; unsaved tasks short-circuit to false before
                    // PaiGongDans is read.
                    return _InitLoginDatabaseObjects.WorkplanTask.isSaved() ? _InitLoginDatabaseObjects.WorkplanTask.PaiGongDans.Count > 0 : false;
                default:
                    // Every other view name returns false.
                    return false;
            }
        }
    }
}
