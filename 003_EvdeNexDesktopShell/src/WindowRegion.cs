/*
 * Turns a plain Prism region into a set of owned popup windows. The region's ActiveViews change
 * event drives Show, and each window's Closed handler undoes the link between window and view.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Microsoft.Practices.Prism.Regions;

namespace EvdeNex_Desktop
{
    /// <summary>
    /// 弹出窗口区域（RowDetailRegion、SecondaryRegion）：激活的视图显示在主窗口所属的窗口中，窗口标题取视图的 Title，
    /// 视图用 Window.GetWindow 找到这个窗口并关闭它；窗口关闭时视图移出区域，再次导航时重新显示
    /// </summary>
    public static class WindowRegion
    {
        public static void Register(IRegionManager regionManager, string regionName)
        {
            var region = new Region(regionName);
            region.ActiveViews.CollectionChanged += (sender, e) =>
            {
                // Only additions are handled; deactivating a view leaves its window open.
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (var view in e.NewItems)
                    {
                        Show(region, view);
                    }
                }
            };
            regionManager.Regions.Add(region);
        }

        private static void Show(IRegion region, object view)
        {
            // A view already hosted in an open window is brought to the front rather than placed
            // in a second window.
            var shown = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.Content == view);
            if (shown != null)
            {
                shown.Activate();
                return;
            }
            // Owner is read when the view is shown, not at registration, so the shell assigned as
            // MainWindow after Register is used.
            var window = new Window
            {
                Owner = Application.Current.MainWindow,
                Content = view,
                Width = 800,
                Height = 600,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // The title follows the view's Title property, as AboutView provides; a view without
            // one leaves the title empty.
            window.SetBinding(Window.TitleProperty, new Binding("Title") { Source = view });
            window.Closed += (sender, e) =>
            {
                // Clearing Content detaches the view, so a new window can host it on the next
                // activation.
                window.Content = null;
                // The check skips Remove when the view has already left the region.
                if (region.Views.Contains(view))
                {
                    region.Remove(view);
                }
            };
            window.Show();
        }
    }
}
