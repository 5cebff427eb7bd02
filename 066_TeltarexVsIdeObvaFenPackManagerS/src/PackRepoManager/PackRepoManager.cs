/*
 * Adapts a pack repository provider to IPackRepoManager by turning its pack objects into plain
 * summaries. GetPackUpdatesFromWeb asks the provider for a remote refresh and splits the returned
 * pack names into those with an update and those that are new. GetPack lists every release of one
 * pack with its version string and an install status text. The default repository path is read
 * once, in the constructor.
 */
using ObvaFen.Services.Pack;
using TeltarexPackManagerWrapper;
using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.ObvaFen.PackManagerService.PackRepoManager
{
    class PackRepoManager : IPackRepoManager
    {
        #region  Private variables and methods
        private readonly IPackRepoProvider _repoProvider;
        #endregion

        #region  Public methods and variables

        public PackUpdateInfo GetPackUpdatesFromWeb()
        {
            var PackUpdatesAvailableList = new List<string>();
            var PackNewAvailableList = new List<string>();

            string LastUpdatedDate;

            // A pack whose status is neither of the two checked values appears in neither list.
            IEnumerable<IPack> refreshedpacklist = _repoProvider.GetPackUpdatesFromRemote(true ,out LastUpdatedDate);
            foreach (IPack packinfo in refreshedpacklist)
            {
                if (packinfo.UpdateStatus == PackUpdateStatus.UPDATE_AVAILABE)
                    PackUpdatesAvailableList.Add(packinfo.PackName);
                if (packinfo.UpdateStatus == PackUpdateStatus.NEW_PACK)
                    PackNewAvailableList.Add(packinfo.PackName);

            }

            return new PackUpdateInfo(PackUpdatesAvailableList, PackNewAvailableList);
        }

        public string DefaultRepoPath
        {
            get;
            private set;
        }

        /// <summary>
        /// This is an explicit implementation, so it can only be called through an IPackRepoManager
        /// reference.
        /// </summary>
        PackInfo IPackRepoManager.GetPack(string packName)
        {
            IPack pack =_repoProvider.GetPack(packName);
            List<ReleaseInfo> ReleaseInfoList = new List<ReleaseInfo>();
            foreach (PackRelease packrelease in pack.getReleases())
            {
                ReleaseInfo rInfo = new ReleaseInfo(packrelease.ReleaseDetails.Version.VersionStr, getInstallStatus(packrelease.InstallStatus));
                ReleaseInfoList.Add(rInfo);
            }

           return new PackInfo(pack.PackName, pack.LatestVersionOnWeb, ReleaseInfoList);
        }

        /// <summary>
        /// Unlisted states fall through to the default case and read NotInstalled, the same text as
        /// NOT_INSTALLED.
        /// </summary>
        private string getInstallStatus(InstallationStatus status)
        {
            switch (status)
            {
                case InstallationStatus.ALREADY_INSTALLED:
                    return "Installed";
                case InstallationStatus.NOT_INSTALLED:
                    return "NotInstalled";
                case InstallationStatus.OLDVERSIONNOT_INSTALLED:
                    return "OldNotInstalled";
                default:
                    return "NotInstalled";
            }
        }

        public PackRepoManager(IPackRepoProvider repoProvider)
        {
            _repoProvider = repoProvider;
            // The path is read once here, so a later change to the provider's default location is
            // not reflected; if the provider throws, construction fails.
            this.DefaultRepoPath = repoProvider.getDefaultRepositoryLocation();
        }

        #endregion
    }
}
