using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Commands;

namespace Infrastructure
{
    /// <summary>
    /// 全局复合命令的代理，由 MEF 注入各控制器；每个细单/报表把自己的命令注册到这里
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CommandProxy
    {
        /// <summary>
        /// 完成所有细单
        /// </summary>
        public CompositeCommand SubmitAllDetailsCommand { get; } = new CompositeCommand();

        /// <summary>
        /// 保存所有细单
        /// </summary>
        public CompositeCommand SaveAllDetailsCommand { get; } = new CompositeCommand();

        /// <summary>
        /// 删除所有细单
        /// </summary>
        public CompositeCommand DeleteAllDetailsCommand { get; } = new CompositeCommand();

        /// <summary>
        /// 取消所有细单
        /// </summary>
        public CompositeCommand CancelAllDetailsCommand { get; } = new CompositeCommand();

        /// <summary>
        /// 完成当前细单
        /// </summary>
        public CompositeCommand SubmitDetailCommand { get; } = new CompositeCommand();

        /// <summary>
        /// 保存当前细单
        /// </summary>
        public CompositeCommand SaveDetailCommand { get; } = new CompositeCommand();

        /// <summary>
        /// 删除当前细单
        /// </summary>
        public CompositeCommand DeleteDetailCommand { get; } = new CompositeCommand();

        /// <summary>
        /// 取消当前细单
        /// </summary>
        public CompositeCommand CancelDetailCommand { get; } = new CompositeCommand();

        /// <summary>
        /// 打印所有报表
        /// </summary>
        public CompositeCommand PrintAllDetailsCommand { get; } = new CompositeCommand();

        /// <summary>
        /// 打印当前报表
        /// </summary>
        public CompositeCommand PrintDetailCommand { get; } = new CompositeCommand();
    }
}
