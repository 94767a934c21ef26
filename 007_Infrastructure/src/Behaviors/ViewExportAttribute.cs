using System;
using System.ComponentModel.Composition;

namespace Infrastructure.Behaviors
{
    /// <summary>
    /// 视图导出（MEF）：按视图名导出，类型标识为 object，导航时按名称找到视图；RegionName 写入导出元数据
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ViewExportAttribute : ExportAttribute
    {
        /// <summary>
        /// 不带视图名导出
        /// </summary>
        public ViewExportAttribute()
            : base(typeof(object))
        {
        }

        /// <summary>
        /// 按视图名导出
        /// </summary>
        /// <param name="viewName">视图名</param>
        public ViewExportAttribute(string viewName)
            : base(viewName, typeof(object))
        {
        }

        /// <summary>
        /// 视图所属区域名
        /// </summary>
        public string RegionName { get; set; }
    }
}
