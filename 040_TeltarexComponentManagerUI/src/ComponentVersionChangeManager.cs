/*
 * Applies a user's version choice for a project component to its whole pack. ChangeVersion gets a
 * VersionChangeData from the display manager. It may then switch the version mode of every pack
 * member and, when a fixed version is kept, move all pack components present in the project to the
 * chosen pack version. Each switch first asks the approver with the affected components and
 * _projectHandle, and returns without changes if the approver refuses. The wait cursor is set only
 * after approval and restored in a finally block; both steps are skipped while the DTE suppresses
 * UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ObvaFen.Services;
using ObvaFen.Services.Pack;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.ComponentManagerUI
{
    public class ComponentVersionChangeManager : IComponentVersionChangeManager
    {
        private readonly IComponentVersionChangeApprover _componentVersionChangeApprover;
        private readonly IProjectComponentManager _atPackManager;
        private readonly IGuiComponentVersionDisplayManager _guiComponentVersionDisplayManager;
        private readonly IProjectHandle _projectHandle;
        /// <summary>
        /// Cursor saved by SetWaitAndPreserveCurosr and put back by ResetCursor. It holds null
        /// until the first save, and ResetCursor restores whatever was saved last, even when
        /// approval was refused.
        /// </summary>
        private Cursor _previousCursor;

        public ComponentVersionChangeManager(IProjectHandle projectHandle, IProjectComponentManager componentManager,
            IGuiComponentVersionDisplayManager guiComponentVersionDisplayManager,
            IComponentVersionChangeApprover componentVersionChangeApprover)
        {
            _projectHandle = projectHandle;
            _atPackManager = componentManager;
            _componentVersionChangeApprover = componentVersionChangeApprover;
            _guiComponentVersionDisplayManager = guiComponentVersionDisplayManager;
        }

        /// <summary>
        /// True only when a DTE is available and its SuppressUI flag is set; with no DTE the cursor
        /// is still changed.
        /// </summary>
        private bool IsSuppressUIEnabled()
        {
            var dte = ShellServices.DTE();
            return dte != null && dte.SuppressUI;
        }


        private void ResetCursor()
        {
            if (!IsSuppressUIEnabled())
            {
                Mouse.OverrideCursor = _previousCursor;
            }
        }

        private void SetWaitAndPreserveCurosr()
        {
            if (!IsSuppressUIEnabled())
            {
                _previousCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
            }
        }

        /// <summary>
        /// Sets every pack member to LastKnownReleased when useLatestVersion is true and to Fixed
        /// otherwise. Members are matched by PackName against ProjectComponents, not only against
        /// those present in the project. A null component does nothing but restore the cursor.
        /// </summary>
        private void SwitchComponentVersionMode(IProjectComponent selectedProjectComponent, bool useLatestVersion)
        {
            try
            {
                if (selectedProjectComponent != null)
                {
                    List<IProjectComponent> packMembers = _atPackManager.ProjectComponents.Where(c => c.PackName == selectedProjectComponent.PackName).ToList();
                    if (!_componentVersionChangeApprover.Approve(packMembers, _projectHandle)) { return; }

                    SetWaitAndPreserveCurosr();
                    // Iterates a ToList snapshot so the loop does not enumerate the live
                    // collection while versions are being updated.
                    foreach (IProjectComponent projectComponent in _atPackManager.ProjectComponents.ToList())
                    {
                        //get pack member of the selected pack
                        if (projectComponent.PackName == selectedProjectComponent.PackName)
                            _atPackManager.UpdateComponentVersionMode(projectComponent, new ComponentActionSetting(), useLatestVersion ? VersionMode.LastKnownReleased : VersionMode.Fixed);
                    }

                }
            }
            finally
            {

                ResetCursor();
            }
        }

        /// <summary>
        /// Moves every pack component present in the project to the pack version in
        /// result.SelectedVersion, keeping each component's current CVersion as its component
        /// version; nothing happens when no such component exists.
        /// </summary>
        private void SwitchPackToSelectedVersion(string selectedPackName, VersionChangeData result)
        {
            try
            {
                // The query is deferred, so Count, the approver and the loop each re-run it.
                IEnumerable<IProjectComponent> componentsInProject = getReferredComponentsInProject(selectedPackName);
                if (componentsInProject != null && componentsInProject.Count() != 0)
                {
                    List<ComponentContext> fileChangeComponentsInfo = new List<ComponentContext>();
                    if (!_componentVersionChangeApprover.Approve(componentsInProject, _projectHandle, out fileChangeComponentsInfo))
                    {
                        return;
                    }
                    SetWaitAndPreserveCurosr();
                    List<ComponentContext> versionToUpdate = new List<ComponentContext>();
                    foreach (IProjectComponent m in componentsInProject)
                    {
                        // System.Version needs two to four numeric parts, e.g. "1.3.0"; a string
                        // it cannot parse throws here before any update is sent.
                        versionToUpdate.Add(new ComponentContext(new PackContext(m.PackName, new Version(result.SelectedVersion)),
                            new Version(m.CVersion)));
                    }
                    _atPackManager.UpdateComponentsToSpecificVersion(versionToUpdate, new ComponentActionSetting());
                }
            }
            finally
            {
                ResetCursor();
            }
        }

        /// <summary>
        /// Picks, among contexts whose component version text equals selectedVersion, the one with
        /// the lowest pack version; with no match the context passed on is null.
        /// </summary>
        private void SwitchComponentToSelectedVersion(IProjectComponent selectedProjectComponent, string selectedVersion, IEnumerable<ComponentContext> componentContexts)
        {
            try
            {
                if (selectedProjectComponent != null)
                {
                    if (!_componentVersionChangeApprover.Approve(new List<IProjectComponent> { selectedProjectComponent }, _projectHandle)) { return; }

                    SetWaitAndPreserveCurosr();

                    ComponentContext context = componentContexts.Where(cxt => cxt.ComponentVersion.ToString() == selectedVersion).OrderBy(cxt => cxt.PackContext.PackVersion).FirstOrDefault();

                    _atPackManager.UpdateComponentToSpecificVersion(selectedProjectComponent, context, new ComponentActionSetting());
                }
            }
            finally
            {
                ResetCursor();
            }
        }

        /// <inheritdoc />
        public bool ChangeVersion(IProjectComponent projectComponent)
        {
            // Example: CVersion "1.2.0" in Fixed mode, and the dialog returns UseLatestVersion
            // false with SelectedVersion "1.3.0". The modes match, so there is no mode switch;
            // "1.3.0" differs from "1.2.0", so the pack is moved. Choosing latest instead switches
            // the mode and skips the move. The return value is the dialog's IsVersionChanged, even
            // if approval is later refused.
            List<IProjectComponent> comlist = new List<IProjectComponent>();
            string cVersion = projectComponent.CVersion;
            bool oldMode = (projectComponent.VersionMode == VersionMode.LastKnownReleased);
            VersionChangeData resultBox = _guiComponentVersionDisplayManager.Show(projectComponent);
            if (resultBox.IsVersionChanged)
            {
                String selectedVersion = resultBox.SelectedVersion;
                bool newMode = resultBox.UseLatestVersion;
                if (oldMode != newMode)
                {
                    SwitchComponentVersionMode(projectComponent, newMode);
                }
                if (!newMode)
                {
                    if (selectedVersion != null && !cVersion.Equals(selectedVersion))
                    {
                        SwitchPackToSelectedVersion(projectComponent.PackName, resultBox);
                    }
                }
            }
            return resultBox.IsVersionChanged;
        }

        /// <summary>
        /// Gets all project components related to the pack
        /// </summary>
        /// <param name="packName"></param>
        /// <returns></returns>
        private IEnumerable<IProjectComponent> getReferredComponentsInProject(string packName)
        {
            // Uses ProjectComponentsPresentInProject rather than ProjectComponents, so only
            // components present in the project are moved.
            return _atPackManager.ProjectComponentsPresentInProject.Where(m => m.PackName == packName);
        }
    }
}
