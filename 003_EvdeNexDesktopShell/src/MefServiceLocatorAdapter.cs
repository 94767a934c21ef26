/*
 * Lets CommonServiceLocator resolve services from the MEF container. A single lookup returns the
 * first matching export or throws ActivationException, and a list lookup returns every match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using CommonServiceLocator;

namespace EvdeNex_Desktop
{
    /// <summary>
    /// ServiceLocator 取 MEF 容器的导出：有名称时按约定名，否则按类型的约定名
    /// </summary>
    public class MefServiceLocatorAdapter : ServiceLocatorImplBase
    {
        private readonly CompositionContainer compositionContainer;

        public MefServiceLocatorAdapter(CompositionContainer compositionContainer)
        {
            this.compositionContainer = compositionContainer;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            // A null key falls back to the contract name of the type; when several exports match,
            // the first in the container's order wins.
            var exports = compositionContainer.GetExports(serviceType, null, key).ToList();
            if (exports.Count > 0)
            {
                return exports[0].Value;
            }
            // The inner CompositionException names the key, or the type's contract name when no
            // key was given.
            throw new ActivationException(FormatActivationExceptionMessage(new CompositionException("没有导出 " + (key ?? AttributedModelServices.GetContractName(serviceType))), serviceType, key));
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            // ToList resolves every export value at once; no match gives an empty list.
            return compositionContainer.GetExports(serviceType, null, null).Select(s => s.Value).ToList();
        }
    }
}
