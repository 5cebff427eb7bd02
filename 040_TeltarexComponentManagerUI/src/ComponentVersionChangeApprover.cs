/*
 * Decides whether a component version change may go ahead. A modification tracker reports which
 * files and project properties of each component differ from their recorded state. The affected
 * components are shown through a display manager, and on approval their files are backed up, plus
 * the project file when properties changed. When no component needs showing, it approves at once
 * and makes no backup. Both Approve overloads follow these steps; the second also passes back the
 * pack contexts the display manager reports as selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teltarex.ComponentManagerUI.ViewModel;
using ObvaFen.Services;
using ObvaFen.Services.Pack;

namespace Teltarex.ComponentManagerUI
{
    public class ComponentVersionChangeApprover : IComponentVersionChangeApprover
    {
        private readonly IProjectComponentModificationTracker _projectComponentModificationTracker;
        private readonly IFileBackupHandler _fileBackupHandler;
        private readonly IGuiComponentInfoDisplayManager _guiComponentInfoDisplayManager;
        /// <summary>
        /// When true, every component is shown for approval even with nothing modified; when false,
        /// unchanged components are skipped.
        /// </summary>
        private readonly bool _isApprovalNeededForUnModifiedComponents;

        public ComponentVersionChangeApprover(IProjectComponentModificationTracker projectComponentModificationTracker,
            IFileBackupHandler fileBackupHandler, IGuiComponentInfoDisplayManager guiComponentInfoDisplayManager, bool isApprovalNeededForUnModifiedComponents = false)
        {
            _projectComponentModificationTracker = projectComponentModificationTracker;
            _fileBackupHandler = fileBackupHandler;
            _guiComponentInfoDisplayManager = guiComponentInfoDisplayManager;
            _isApprovalNeededForUnModifiedComponents = isApprovalNeededForUnModifiedComponents;
        }

        public bool Approve(IEnumerable<IProjectComponent> projectComponents, IProjectHandle projectHandle)
        {
            var guiComponentInfos = new List<GuiComponentInfo>();

            foreach (var projectComponent in projectComponents)
            {
                // Copied into lists so each tracker result is enumerated once and then reused for
                // the filter, the display and the backups.
                var modifiedFiles = new List<String>(_projectComponentModificationTracker.GetListOfModifiedFiles(projectComponent));
                var modifiedProperties = new List<String>(_projectComponentModificationTracker.GetListOfModifiedProperties(projectComponent, projectHandle));

                if (_isApprovalNeededForUnModifiedComponents || modifiedFiles.Any() || modifiedProperties.Any())
                {
                    // The display name uses the CClass_CGroup form, the same name the tracker uses
                    // for a component's subfolder.
                    guiComponentInfos.Add(new GuiComponentInfo(projectComponent.CClass + "_" + projectComponent.CGroup, projectComponent.VersionMode, projectComponent.CVersion, modifiedFiles, 
                                                               modifiedProperties, projectComponent.PackPath));
                }
            }

            // With no entries the user is not asked and nothing is backed up, so an empty
            // component sequence also returns true.
            if (!guiComponentInfos.Any())
            {
                return true;
            }

            bool doContinue = _guiComponentInfoDisplayManager.Show(guiComponentInfos);

            //if operation was allowed, take backup
            if (doContinue)
            {
                _fileBackupHandler.BackupFiles(guiComponentInfos.SelectMany(cmi => cmi.ModifiedFiles));
                // The project file is backed up once for all components, and only when at least
                // one of them has a modified property.
                if(guiComponentInfos.Any(cmi => cmi.ModifiedProperties.Any()))
                {
                    _fileBackupHandler.BackupProjectFile();
                }
            }

            return doContinue;
        }

        public bool Approve(IEnumerable<IProjectComponent> projectComponents, IProjectHandle projectHandle, out List<ComponentContext> selectedComponentPackContext)
        {
            // Starts as an empty list, so the early return hands back a non-null value; after Show
            // it holds whatever the display manager set, which DummyComponentInfoDisplayManager
            // sets to null.
            selectedComponentPackContext = new List<ComponentContext>();
            var guiComponentInfos = new List<GuiComponentInfo>();

            foreach (var projectComponent in projectComponents)
            {
                var modifiedFiles = new List<String>(_projectComponentModificationTracker.GetListOfModifiedFiles(projectComponent));
                var modifiedProperties = new List<String>(_projectComponentModificationTracker.GetListOfModifiedProperties(projectComponent, projectHandle));

                if (_isApprovalNeededForUnModifiedComponents || modifiedFiles.Any() || modifiedProperties.Any())
                {
                    guiComponentInfos.Add(new GuiComponentInfo(projectComponent.CClass + "_" + projectComponent.CGroup, projectComponent.VersionMode, projectComponent.CVersion, modifiedFiles, 
                                                               modifiedProperties, projectComponent.PackPath));
                }
            }

            if (!guiComponentInfos.Any())
            {
                return true;
            }

            bool doContinue = _guiComponentInfoDisplayManager.Show(guiComponentInfos, out selectedComponentPackContext);

            //if operation was allowed, take backup
            if (doContinue)
            {
                _fileBackupHandler.BackupFiles(guiComponentInfos.SelectMany(cmi => cmi.ModifiedFiles));
                if (guiComponentInfos.Any(cmi => cmi.ModifiedProperties.Any()))
                {
                    _fileBackupHandler.BackupProjectFile();
                }
            }

            return doContinue;
        }
    }
}
