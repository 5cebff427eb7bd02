/*
 * Wraps a pack repository provider from the pack manager wrapper. getDefaultRepositoryLocation
 * guards its call: a DirectoryNotFoundException is rethrown as is, while any other exception
 * becomes a PackException with the original inside. GetPackUpdatesFromRemote, GetAtPackProperties
 * and GetPack forward straight to the wrapped provider, so their exceptions reach callers
 * unchanged.
 */
namespace Teltarex.VsIde.ObvaFen.PackManagerService.ProxyPackManager
{
    using TeltarexPackManagerWrapper;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    class PackRepoProviderProxy : IPackRepoProvider
    {
        private readonly IPackRepoProvider _packRepoProvider;

        public PackRepoProviderProxy(IPackRepoProvider packRepoProvider)
        {
            this._packRepoProvider = packRepoProvider;
        }

        public void AddRepositoryLocation(string location)
        {
            throw new NotImplementedException();
        }

        public void RemoveRepositoryLocation(string location)
        {
            throw new NotImplementedException();
        }

        public IList<string> GetRepositoryLocations()
        {
            throw new NotImplementedException();
        }

        public void ClearRepositoryLocationList()
        {
            throw new NotImplementedException();
        }

        public void ResetCache()
        {
            throw new NotImplementedException();
        }

        public IEnumerable<IPack> getInstalledPacks()
        {
            throw new NotImplementedException();
        }

        public void installPack(IList<string> packfilepaths, ref IList<string> logfilepaths, string repolocation)
        {
            throw new NotImplementedException();
        }

        public void uninstallPack(IList<string> pdscfilepaths, ref IList<string> logfilepaths)
        {
            throw new NotImplementedException();
        }

        public string getDefaultRepositoryLocation()
        {
            try
            {
                return this._packRepoProvider.getDefaultRepositoryLocation();
            }
            catch (DirectoryNotFoundException exception)
            {
                string.Format(CultureInfo.CurrentCulture, "Packs Error. Details: {0}", exception.Message);
                // A bare throw keeps the original type and stack trace, so a caller can tell a
                // missing directory from other failures. This clause must come before the general
                // one, which would otherwise catch it first.
                throw;
            }
           
            catch (Exception exception)
            {
                string.Format(CultureInfo.CurrentCulture, "Packs Error. Details: {0}", exception.Message);
                // Every other failure is wrapped, so callers see a PackException, as with the
                // other proxies.
                throw new PackException("Failed to get default repo location from Pack Manager", exception);
            }
        }

        public PackSummaryInfo PeekPackInfoFromPackFile(string packfilepath)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<IPack> GetPackUpdatesFromRemote(bool checkForUpdates, out string lastUpdatedDate)
        {
            // PackRepoManager.GetPackUpdatesFromWeb calls this with true and gets both the pack
            // list and the out date back through this method.
            return _packRepoProvider.GetPackUpdatesFromRemote(checkForUpdates, out lastUpdatedDate);
        }

        public string GetAtPackProperties(PackProperties reqProp)
        {
            return this._packRepoProvider.GetAtPackProperties(reqProp);
        }

        public IPack GetPack(string packname)
        {
           // PackRepoManager's GetPack reads each release of the pack returned here; this call
           // does no wrapping.
           return _packRepoProvider.GetPack(packname);
        }
    }
}
