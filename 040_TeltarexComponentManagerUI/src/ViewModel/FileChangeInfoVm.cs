/*
 * View model for a dialog that lists the given components and the packs they come from. The
 * constructor keeps the component infos, collects their pack paths and picks the project
 * components that live at those paths. Those components are grouped by pack name, and the first of
 * each group describes its pack. For each pack, the repository's newest release by parsed version
 * becomes the selected version, and readiness depends on whether that release is installed.
 * GuiPackInfo carries these values, and ComponentChangeApproveStatusEventArgs pairs an approval
 * flag with an optional pack.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using ObvaFen.Services;
using ObvaFen.Services.Pack;

namespace Teltarex.ComponentManagerUI.ViewModel
{
    /// <summary>
    /// The change dialog's model: the changed components and, for each pack they come from, its
    /// newest release and whether that release is installed.
    /// </summary>
    public class FileChangeInfoVm : INotifyPropertyChanged
    {
        private bool _isWaiting;

        public event EventHandler<ComponentChangeApproveStatusEventArgs> ComponentChangeApproveStatusChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public FileChangeInfoVm(IProjectComponentManager componentManager, string title, string description, IEnumerable<GuiComponentInfo> componentInfos, string context, string deviceName)
        {
            Title = title;
            Description = description;
            Context = context;
            ComponentInfos = componentInfos.ToList();
            // Paths compare ignoring case, so X\P\a and x\p\A count as the same pack path.
            var packPaths = new HashSet<string>(ComponentInfos.Select(c => c.PackPath), StringComparer.OrdinalIgnoreCase);
            // Grouping by name gives one entry per pack even when several components share it, and
            // each entry is built from the first component found.
            packs = componentManager.ProjectComponentsPresentInProject
                .Where(c => packPaths.Contains(c.PackPath))
                .GroupBy(c => c.PackName)
                .Select(g => CreatePackInfo(g.First(), deviceName))
                .ToList();
        }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public string Context { get; private set; }

        public List<GuiComponentInfo> ComponentInfos { get; private set; }

        public List<GuiPackInfo> packs { get; private set; }

        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                _isWaiting = value;
                RaisePropertyChanged();
            }
        }

        public void RefreshView(GuiPackInfo pack)
        {
            // Tells bindings to re-read the whole packs list.
            RaisePropertyChanged("packs");
        }

        protected virtual void OnComponentChangeApproveStatusChanged(ComponentChangeApproveStatusEventArgs e)
        {
            ComponentChangeApproveStatusChanged?.Invoke(this, e);
        }

        /// <summary>
        /// The pack folder is &lt;vendor&gt;/&lt;name&gt;/&lt;version&gt; in the repository.
        /// </summary>
        private static GuiPackInfo CreatePackInfo(IProjectComponent component, string deviceName)
        {
            PackInfo packInfo = ATServiceProvider.PackService.PackRepoManager.GetPack(component.PackName);
            // Versions compare as System.Version, so 1.10.0 sorts above 1.9.0. A release string
            // that Version cannot parse throws here. With no releases, newest is null.
            ReleaseInfo newest = packInfo.Releases.OrderByDescending(r => new Version(r.Version)).FirstOrDefault();
            // PackPath is a file inside the pack folder. For R/V/P/1.2.3/p.pdsc the folder is
            // R/V/P/1.2.3, and two parents up gives the vendor V.
            string packFolder = Path.GetDirectoryName(component.PackPath);
            // With no releases the pack counts as installed and the project's own pack version
            // stays selected; otherwise only an InstallStatus of exactly "Installed" counts.
            bool installed = newest == null || newest.InstallStatus == "Installed";
            return new GuiPackInfo
            {
                Name = component.PackName,
                Vendor = Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(packFolder))),
                DeviceName = deviceName,
                packversionUsedInProject = component.PackVersion,
                currentVersionComponent = component.CVersion,
                selectedPackVersion = newest == null ? component.PackVersion : newest.Version,
                readyForUpgrade = installed,
                InstallStatus = installed ? "Installed" : "Download and install"
            };
        }

        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A pack of the changed components and the release the project moves to.
    /// </summary>
    public class GuiPackInfo
    {
        public string Name { get; set; }
        public string Vendor { get; set; }
        public string DeviceName { get; set; }
        public string packversionUsedInProject { get; set; }
        public string currentVersionComponent { get; set; }
        public string selectedPackVersion { get; set; }
        public bool readyForUpgrade { get; set; }
        public string InstallStatus { get; set; }
    }

    public class ComponentChangeApproveStatusEventArgs : EventArgs
    {
        public ComponentChangeApproveStatusEventArgs(bool isComponentChangeApproved, GuiPackInfo packInfo = null)
        {
            IsComponentChangeApproved = isComponentChangeApproved;
            this.packInfo = packInfo;
        }

        public bool IsComponentChangeApproved { get; private set; }

        public GuiPackInfo packInfo { get; private set; }
    }
}
