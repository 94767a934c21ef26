/*
 * Declares Prism event types used as keys on the event aggregator. Each carries only a string or
 * object payload and adds no members, so a publisher and a subscriber agree on nothing except the
 * class and its payload type.
 */
using System;
using System.Windows.Controls;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;

namespace Model
{
    /// <summary>
    /// 用以更新主界面样式
    /// </summary>
    public class MainViewSelectedEvent : CompositePresentationEvent<string>
    {
        public MainViewSelectedEvent() { }
    }

    /// <summary>
    /// 用以更新导航样式
    /// </summary>
    public class MenuTreeViewSelectedEvent : CompositePresentationEvent<object>
    {
        /// <summary>
        /// The payload is typed as object, so subscribers must cast it to whatever type the
        /// publisher sends.
        /// </summary>
        public MenuTreeViewSelectedEvent() { }
    }


    /// <summary>
    /// 导航-中间容器
    /// </summary>
    public class WaitViewSelectedEvent : CompositePresentationEvent<object>
    {
        /// <summary>
        /// This also carries an object payload, so publisher and subscriber must agree on its
        /// runtime type.
        /// </summary>
        public WaitViewSelectedEvent() { }
    }


    /// <summary>
    /// 菜单-默认容器
    /// </summary>
    public class UpdateSidebarMenusEvent : CompositePresentationEvent<string>
    {
        public UpdateSidebarMenusEvent() { }
    }



    /// <summary>
    /// 菜单-动态容器
    /// </summary>
    public class UpdateMenuRegionEvent : CompositePresentationEvent<String>
    {
        public UpdateMenuRegionEvent() { }
    }
    /// <summary>
    /// 主界面容器
    /// </summary>
    public class MainViewEvent : CompositePresentationEvent<string>
    {
        public MainViewEvent() { }
    }
    /// <summary>
    /// 加载搜索页面
    /// </summary>
    public class MainSouSuoYeViewEvent : Microsoft.Practices.Prism.Events.CompositePresentationEvent<string>
    {
        /// <summary>
        /// The fully qualified base class is the same CompositePresentationEvent that the other
        /// events use.
        /// </summary>
        public MainSouSuoYeViewEvent() { }
    }

    /// <summary>
    /// 数据事件
    /// </summary>
    public class DataSelectedEvent : CompositePresentationEvent<string>
    {
        public DataSelectedEvent() { }
    }

    /// <summary>
    /// 监控安防数据
    /// </summary>
    public class MonitorDataEvent : CompositePresentationEvent<string>
    {
        public MonitorDataEvent() { }
    }
}
