// Stand-in for Prism 4 MEF extensions' MefServiceLocatorAdapter, written for this project; members as the project calls them.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.MefExtensions
{
    /// <summary>
    /// ServiceLocator over a CompositionContainer: GetInstance(type, key) is the single export of that
    /// type under contract name <paramref name="key"/>, or under the type's own contract name when no key is given.
    /// </summary>
    public class MefServiceLocatorAdapter : ServiceLocatorImplBase
    {
        private readonly CompositionContainer container;

        public MefServiceLocatorAdapter(CompositionContainer container)
        {
            this.container = container ?? throw new ArgumentNullException(nameof(container));
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            string contractName = string.IsNullOrEmpty(key) ? AttributedModelServices.GetContractName(serviceType) : key;
            List<Lazy<object, object>> exports = container.GetExports(serviceType, null, contractName).ToList();
            if (exports.Count != 1)
                throw new ActivationException($"Expected exactly one export of {serviceType.FullName} (contract '{contractName}'), found {exports.Count}.");
            return exports[0].Value;
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            string contractName = AttributedModelServices.GetContractName(serviceType);
            return container.GetExports(serviceType, null, contractName).Select(export => export.Value).ToList();
        }
    }
}
