// Stand-in for Prism 4's Microsoft.Practices.Prism.Regions: region manager, regions with their views, RequestNavigate and the RegionManager.RegionName attached property.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CommonServiceLocator;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
    }

    /// <summary>
    /// 区域集合：加入、移除区域时发出集合变化通知
    /// </summary>
    public interface IRegionCollection : INotifyCollectionChanged
    {
        /// <summary>
        /// 按名称取区域；没有这个名称的区域时抛出 KeyNotFoundException
        /// </summary>
        IRegion this[string regionName] { get; }

        void Add(IRegion region);

        bool Remove(string regionName);

        bool ContainsRegionWithName(string regionName);
    }

    public interface IRegion
    {
        string Name { get; }

        IViewsCollection Views { get; }

        IViewsCollection ActiveViews { get; }

        IRegionManager Add(object view);

        IRegionManager Add(object view, string viewName);

        void Remove(object view);

        void Activate(object view);

        object GetView(string viewName);
    }

    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }

    /// <summary>
    /// 视图集合：枚举时取当前视图的快照，所以在 foreach 中移除视图不会中断枚举
    /// </summary>
    public class ViewsCollection : IViewsCollection
    {
        private readonly ObservableCollection<object> items;

        public ViewsCollection(ObservableCollection<object> items)
        {
            this.items = items;
            this.items.CollectionChanged += (sender, e) => CollectionChanged?.Invoke(this, e);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public bool Contains(object value)
        {
            return items.Contains(value);
        }

        public IEnumerator<object> GetEnumerator()
        {
            return items.ToList().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// 区域：保存加入的视图（可带名称），同一时刻只有一个激活视图
    /// </summary>
    public class Region : IRegion
    {
        private readonly ObservableCollection<object> views = new ObservableCollection<object>();
        private readonly ObservableCollection<object> activeViews = new ObservableCollection<object>();
        private readonly Dictionary<string, object> namedViews = new Dictionary<string, object>();

        public Region(string name)
        {
            Name = name;
            Views = new ViewsCollection(views);
            ActiveViews = new ViewsCollection(activeViews);
        }

        public string Name { get; private set; }

        public IViewsCollection Views { get; private set; }

        public IViewsCollection ActiveViews { get; private set; }

        /// <summary>
        /// 区域所在的区域管理器，加入 RegionManager.Regions 时设置
        /// </summary>
        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// 显示区域视图的控件所绑定的集合
        /// </summary>
        internal ObservableCollection<object> ViewItems
        {
            get { return views; }
        }

        public IRegionManager Add(object view)
        {
            return Add(view, null);
        }

        public IRegionManager Add(object view, string viewName)
        {
            if (views.Contains(view))
            {
                throw new InvalidOperationException("区域 " + Name + " 中已有这个视图");
            }
            if (viewName != null && namedViews.ContainsKey(viewName))
            {
                throw new InvalidOperationException("区域 " + Name + " 中已有名为 " + viewName + " 的视图");
            }
            if (viewName != null)
            {
                namedViews.Add(viewName, view);
            }
            views.Add(view);
            return RegionManager;
        }

        public void Remove(object view)
        {
            foreach (var name in namedViews.Where(w => Equals(w.Value, view)).Select(s => s.Key).ToList())
            {
                namedViews.Remove(name);
            }
            // Removing a view that is not in the region does nothing here; Prism 4 throws
            // ArgumentException for it.
            activeViews.Remove(view);
            views.Remove(view);
        }

        public void Activate(object view)
        {
            if (!views.Contains(view))
            {
                throw new ArgumentException("区域 " + Name + " 中没有这个视图", "view");
            }
            if (activeViews.Contains(view))
            {
                return;
            }
            // Every region here keeps at most one active view and clears the rest; in Prism 4 only
            // single-active regions such as ContentControl and Selector hosts do this, and an
            // ItemsControl host counts all its views as active.
            activeViews.Clear();
            activeViews.Add(view);
        }

        public object GetView(string viewName)
        {
            object view;
            return viewName != null && namedViews.TryGetValue(viewName, out view) ? view : null;
        }
    }

    public class RegionCollection : IRegionCollection
    {
        private readonly Dictionary<string, IRegion> regions = new Dictionary<string, IRegion>();
        private readonly IRegionManager regionManager;

        public RegionCollection(IRegionManager regionManager)
        {
            this.regionManager = regionManager;
        }

        public IRegion this[string regionName]
        {
            get
            {
                IRegion region;
                if (!regions.TryGetValue(regionName, out region))
                {
                    throw new KeyNotFoundException("区域管理器中没有区域 " + regionName);
                }
                return region;
            }
        }

        public void Add(IRegion region)
        {
            if (regions.ContainsKey(region.Name))
            {
                throw new ArgumentException("区域 " + region.Name + " 已经注册");
            }
            regions.Add(region.Name, region);
            var owned = region as Region;
            if (owned != null)
            {
                owned.RegionManager = regionManager;
            }
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, region));
        }

        /// <summary>
        /// 按名称移除区域；没有这个名称的区域时返回 false
        /// </summary>
        public bool Remove(string regionName)
        {
            IRegion region;
            if (!regions.TryGetValue(regionName, out region))
            {
                return false;
            }
            regions.Remove(regionName);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, region));
            return true;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public bool ContainsRegionWithName(string regionName)
        {
            return regions.ContainsKey(regionName);
        }
    }

    public class RegionManager : IRegionManager
    {
        public RegionManager()
        {
            Regions = new RegionCollection(this);
        }

        public IRegionCollection Regions { get; private set; }

        #region RegionName 附加属性
        /// <summary>
        /// XAML 中 prism:RegionManager.RegionName="名称"：把元素做成区域，以这个名称加入
        /// ServiceLocator 提供的 IRegionManager
        /// </summary>
        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            return regionTarget.GetValue(RegionNameProperty) as string;
        }

        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(OnRegionNameChanged));

        private static void OnRegionNameChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var regionName = e.NewValue as string;
            if (string.IsNullOrEmpty(regionName))
            {
                return;
            }
            var region = new Region(regionName);
            Attach(region, target);
            var regions = ServiceLocator.Current.GetInstance<IRegionManager>().Regions;
            // 宿主重新创建时（如每次新建的 DetailsView），新宿主的区域取代旧宿主的同名区域
            regions.Remove(regionName);
            regions.Add(region);
        }

        /// <summary>
        /// ContentControl：激活视图作为 Content（没有激活视图时激活第一个视图）；Selector（TabControl 等）：全部视图作为项，
        /// 选中项即激活视图；其它 ItemsControl：全部视图作为项
        /// </summary>
        private static void Attach(Region region, DependencyObject target)
        {
            var contentControl = target as ContentControl;
            if (contentControl != null)
            {
                // Content already set or bound on the control is simply overwritten here; Prism
                // 4's ContentControl adapter throws InvalidOperationException in that case.
                region.ActiveViews.CollectionChanged += (sender, e) => contentControl.Content = region.ActiveViews.FirstOrDefault();
                // 没有激活视图时激活第一个视图，与 Prism 的 ContentControl 区域相同
                region.Views.CollectionChanged += (sender, e) =>
                {
                    if (!region.ActiveViews.Any() && region.Views.Any())
                    {
                        region.Activate(region.Views.First());
                    }
                };
                return;
            }
            var selector = target as Selector;
            if (selector != null)
            {
                // Prism first moves items already in the control into the region and refuses a
                // control whose ItemsSource is already set; this stub does neither and just
                // replaces ItemsSource, which is also used for plain ItemsControl hosts below.
                selector.ItemsSource = region.ViewItems;
                region.ActiveViews.CollectionChanged += (sender, e) =>
                {
                    var active = region.ActiveViews.FirstOrDefault();
                    if (active != null)
                    {
                        selector.SelectedItem = active;
                    }
                };
                selector.SelectionChanged += (sender, e) =>
                {
                    // Only a newly selected view is activated, so clearing the selection leaves
                    // the last view active, whereas Prism 4's Selector adapter deactivates views
                    // that lose their selection.
                    if (e.OriginalSource == selector && selector.SelectedItem != null && region.Views.Contains(selector.SelectedItem))
                    {
                        region.Activate(selector.SelectedItem);
                    }
                };
                return;
            }
            var itemsControl = target as ItemsControl;
            if (itemsControl != null)
            {
                itemsControl.ItemsSource = region.ViewItems;
                return;
            }
            throw new InvalidOperationException("不能在 " + target.GetType().FullName + " 上建立区域");
        }
        #endregion
    }

    public static class RegionManagerExtensions
    {
        /// <summary>
        /// 导航到视图：视图名为 Uri 路径去掉开头的 '/'，按这个 MEF 约定名从 ServiceLocator 取得；
        /// 区域中还没有这个名称的视图时加入，然后激活。与 Prism 相同，没有这个区域或取不到视图时不做任何事
        /// </summary>
        public static void RequestNavigate(this IRegionManager regionManager, string regionName, Uri source)
        {
            if (!regionManager.Regions.ContainsRegionWithName(regionName))
            {
                return;
            }
            IRegion region = regionManager.Regions[regionName];
            // The whole string, including any query part, becomes the view name, and an existing
            // view is found only by the name it was added under; INavigationAware or confirmation
            // interfaces on the view are never called here, unlike Prism 4 navigation.
            string viewName = source.OriginalString.TrimStart('/');
            object view = region.GetView(viewName);
            if (view == null)
            {
                try
                {
                    view = ServiceLocator.Current.GetInstance<object>(viewName);
                }
                catch (ActivationException)
                {
                    return;
                }
                region.Add(view, viewName);
            }
            region.Activate(view);
        }
    }
}
