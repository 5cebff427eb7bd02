/*
 * Turns a CMSIS pack description into lists of action-info objects that describe project changes:
 * adding a pack, removing it, or backing up modified files. Nothing is executed here. The add and
 * remove lists come mostly from one ComponentActionGroupInfo per component, appended in component
 * order. The add path then appends pack-level actions that it finds by scanning the unzipped pack
 * folder on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Acme.Actions.ActionInfo;
using Acme.Actions.ActionInfo.Add;
using Acme.Actions.ActionInfo.Backup;
using Acme.Actions.ActionInfo.Remove;
using Acme.DataModel.Model;
using Acme.Utils;
using Acme.Utils.AcmeDebugStatus;

namespace Acme.Actions
{
    public static class AcmeActionBuilder
    {
        /// <summary>
        /// cmsispackInfo must be non-null, because Components is read without a check; a null
        /// deviceDetails only skips the float check. The list is ordered: setup actions (first run
        /// only), then component actions, then the RTE_Components.h pair, then pack file copies and
        /// toolchain imports.
        /// </summary>
        public static IEnumerable<IComponentActionInfo> ComputeAddActions(CmsisPackInfo cmsispackInfo, IDeviceDetails deviceDetails, bool isReconfiguration)
        {
            var actions = new List<IComponentActionInfo>();

            // Collects every component's RteComponentsDotH text. Each piece is preceded by a
            // newline, so components A and B give NewLine+A+NewLine+B.
            string rteComponentContent = string.Empty;
            // A reconfiguration skips the one-time project setup actions but still gets every
            // component and pack action below.
            if (!isReconfiguration)
            {
                // Remove main file action
                var removeMainFile = new RemoveMainFileActionInfo();
                actions.Add(removeMainFile);

                //Useg Newlib Nano
                var useNewlib = new UseNewlibActionInfo();
                actions.Add(useNewlib);

                if (deviceDetails != null && deviceDetails.Dcore != null)
                {
                    // The core name is compared case-insensitively but exactly: "Cortex-M7"
                    // matches, while "cortex-m0plus" adds nothing.
                    if (new List<string>() { "cortex-m4", "cortex-m7" }.Contains(deviceDetails.Dcore.ToLowerInvariant()))
                    {
                        // cortex-m4/7
                        actions.Add(new AddFloatSupportActionInfo());
                    }
                }
            }

            //Rte Generator
            foreach (var component in cmsispackInfo.Components)
            {
                actions.AddRange(new ComponentActionGroupInfo(component).AddActions);
                if(!string.IsNullOrWhiteSpace(component.RteComponentsDotH))
                {
                    rteComponentContent = rteComponentContent + Environment.NewLine + component.RteComponentsDotH;
                }
            }
     
            // The config folder include and the RTE_Components.h action are added only when at
            // least one component contributed non-blank header text; otherwise neither action
            // appears.
            if (!string.IsNullOrWhiteSpace(rteComponentContent))
            {
                var relativePath = DteProjectUtils.ProjectConfigFolderName;
                actions.Add(new IncludeActionInfo() { IncludeFolderPath = relativePath.ResolveIncludePath() });
                var addRteComponentsDotH = new AddRteComponentsDotHInfo(rteComponentContent);
                actions.Add(addRteComponentsDotH);
            }

            // Skipped when there is no unzipped path, because DirectoryInfo.GetFiles throws on a
            // missing folder.
            if (!string.IsNullOrEmpty(cmsispackInfo.CmsisPackUnZippedFilePath))
            {
                var unzippedPackage = new DirectoryInfo(cmsispackInfo.CmsisPackUnZippedFilePath);

                // Only the first file returned for each pattern is copied; any further matches are
                // ignored.
                FileInfo[] gpdscFile = unzippedPackage.GetFiles("*pdsc");
                if (gpdscFile != null && gpdscFile.Any())
                {
                    actions.Add(new FileCopyActionInfo()
                    {
                        FilePath = gpdscFile[0].FullName,
                        ProjectProperty = ProjectPropertyNames.GpdscFilePathElementName
                    });
                }

                FileInfo[] atstartFile = unzippedPackage.GetFiles("*atstart");
                if (atstartFile != null && atstartFile.Any())
                {
                    actions.Add(new FileCopyActionInfo()
                    {
                        FilePath = atstartFile[0].FullName,
                        ProjectProperty = ProjectPropertyNames.AtStartFilePathElementName
                    });
                }

                var toolchainSettings = Path.Combine(cmsispackInfo.CmsisPackUnZippedFilePath, "Toolchain_Settings");

                // Each .xml file directly under Toolchain_Settings becomes its own import action.
                // Subfolders are not searched, and a missing folder adds nothing.
                if (Directory.Exists(toolchainSettings))
                {
                    var unziiptoolchainSettings = new DirectoryInfo(toolchainSettings);
                    FileInfo[] xml = unziiptoolchainSettings.GetFiles("*.xml");
                    if (xml != null && xml.Any())
                    {
                        xml.ToList().ForEach(x => actions.Add(new ImportToolchainSettingsActionInfo()
                        {
                            FilePath = x.FullName
                        }));
                    }
                }
            }

            return actions;
        }

        /// <summary>
        /// A null pack yields an empty list instead of an exception.
        /// </summary>
        public static IEnumerable<IComponentActionInfo> ComputeRemoveActions(CmsisPackInfo cmsisPackInfo)
        {
            var removeActions = new List<IComponentActionInfo>();
            if (cmsisPackInfo != null)
            {
                foreach (var acmeComponent in cmsisPackInfo.Components)
                {
                    removeActions.AddRange(new ComponentActionGroupInfo(acmeComponent).RemoveActions);
                }
            }
            return removeActions;
        }

        /// <summary>
        /// Creates one backup action per entry, in list order; an empty list gives an empty result.
        /// </summary>
        public static IEnumerable<IComponentActionInfo> ComputeBackupActions(List<ModifiedFileItem> backUpFilesList)
        {
            var actions = new List<IComponentActionInfo>();

            foreach (var file in backUpFilesList)
            {
                actions.Add(new BackUpActionInfo()
                {
                    ModifiedFileItem = file,
                });
            }
            return actions;
        }
    }
}
