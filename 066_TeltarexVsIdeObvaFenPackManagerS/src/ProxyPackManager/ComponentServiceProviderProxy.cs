/*
 * Decorates a component service provider from the pack manager wrapper, passing each forwarded
 * query to the wrapped instance given at construction. On every forwarded call, any exception from
 * the wrapped provider is caught and rethrown as PackException. The original is kept as the inner
 * exception, and the message names the step that failed, so callers handle one exception type.
 * PackServiceFactory builds a new one of these around the wrapper's component service on each read
 * of its ComponentServiceProvider property.
 */
namespace Teltarex.VsIde.ObvaFen.PackManagerService.ProxyPackManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TeltarexPackManagerWrapper;

    class ComponentServiceProviderProxy : IComponentServiceProvider
    {

        /// <summary>
        /// Set once in the constructor and never replaced; all forwarding goes through it.
        /// </summary>
        private readonly IComponentServiceProvider _componentServiceProviderHandle;

        public ComponentServiceProviderProxy(IComponentServiceProvider componentServiceProvider)
        {
            _componentServiceProviderHandle = componentServiceProvider;
        }

        public bool HasAllComponentsResolved(IComponent component)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Asks the wrapped provider for the component's files plus the files of the components it
        /// depends on, and turns a failure into PackException.
        /// </summary>
        public IEnumerable<IFile> GetFilesIncludingDependentComponents(IComponent component)
        {
            try
            {
                return this._componentServiceProviderHandle.GetFilesIncludingDependentComponents(component);
            }
            catch (Exception e)
            {
                throw new PackException("Pack Manager failed to get file list", e);
            }
        }

        public IEnumerable<string> GetErrors(IComponent component)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<IComponent> GetComponentsFromAllPackVersions(ComponentQuery queryAttribute)
        {
            try
            {
                return this._componentServiceProviderHandle.GetComponentsFromAllPackVersions(queryAttribute);
            }
            catch (Exception e)
            {
                throw new PackException("Pack Manager failed to get components from all packversions.", e);
            }
        }

        public IEnumerable<IComponent> GetComponentsFromFixedPackVersions(ComponentQuery queryAttribute, PackContextList packContextList)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<IComponent> GetComponentsFromLatestPackVersions(ComponentQuery queryAttribute)
        {
            try
            {
                return this._componentServiceProviderHandle.GetComponentsFromLatestPackVersions(queryAttribute);

            }
            catch (Exception exception)
            {
                throw new PackException("Pack Manager failed to get components from latest packs versions.", exception);
            }
        }

        /// <summary>
        /// The fixed-version resolve passes the pack context list through unchanged. Both resolve
        /// variants use the same failure message, so only the inner exception tells them apart.
        /// </summary>
        public IComponent ResolveComponentFromFixedPackVersions(ComponentQuery queryAttribute, PackContextList versioncontext)
        {
            try
            {
                return this._componentServiceProviderHandle.ResolveComponentFromFixedPackVersions(queryAttribute, versioncontext);
            }
            catch (Exception exception)
            {
                throw new PackException("Pack Manager failed to resolve a component", exception);
            }
        }

        public IComponent ResolveComponentFromLatestPackVersions(ComponentQuery queryAttribute)
        {
            try
            {
                return this._componentServiceProviderHandle.ResolveComponentFromLatestPackVersions(queryAttribute);
            }
            catch (Exception exception)
            {
                throw new PackException("Pack Manager failed to resolve a component", exception);
            }
        }
    }
}
