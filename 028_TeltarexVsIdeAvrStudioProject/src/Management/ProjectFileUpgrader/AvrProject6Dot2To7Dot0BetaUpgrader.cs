using System;
using System.IO;
using System.Linq;
using System.Xml;
using Teltarex.VsIde.AvrStudio.Project.Properties;


namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectFileUpgrader
{
    public class AvrProject6Dot2To7Dot0BetaUpgrader : AvrProjectBaseUpgrader, IProjectFileUpgrader
    {
        #region Properties

        public AvrProjectVersion OldVersion
        {
            get { return AvrProjectUpgraderFactory.Avr6Dot2ProjectVersion; }
        }

        public AvrProjectVersion NewVersion { get { return AvrProjectUpgraderFactory.Avr7Dot0BetaProjectVersion; } }

        #endregion

        private AvrProjectNode _projectNode;

        public UpgradeState Upgrade(AvrProjectNode projectNode, UpgradeState previousUpgradeState)
        {
            _projectNode = projectNode;
            // The component-info file is deleted before the backup and before any component is
            // added, so components are not added over a stale file.
            CleanUpAnyPackResidues();
            UpgradeState upgradeState = TakeBackup(projectNode, OldVersion, NewVersion, previousUpgradeState);
            CorrectDeviceNameForMultiCoreDevices(_projectNode);
            // Components are added only when an earlier 5.0 to 5.1 step flagged it. The state then
            // moves to Upgraded, so later steps do not repeat it.
            if (upgradeState.UpgradeToPackInfraState == UpgradeState.PackInfrastructureUpgradeState.Required)
            {
                AddComponent();
                upgradeState.UpgradeToPackInfraState = UpgradeState.PackInfrastructureUpgradeState.Upgraded;
            }
            _projectNode.SetProjectProperty(ProjectPropertyNames.ProjectVersion,AvrProjectUpgraderFactory.Avr7Dot0BetaProjectVersion.ToString());
            _projectNode.SaveProject();
            return upgradeState;
        }
        /// <summary>
        /// cleaning up residual files due to dev-pack or beta-pack mix and match
        /// </summary>
        private void CleanUpAnyPackResidues()
        {
            string pathOfOldXmlInfo = Path.Combine(_projectNode.ProjectFolder, _projectNode.ProjectName+ ".componentinfo.xml");
            if (File.Exists(pathOfOldXmlInfo))
            {
                File.Delete(pathOfOldXmlInfo);
            }
        }

        /// <summary>
        /// Changes the underscores(_) to colons(:) for multicore devices
        /// </summary>
        /// <param name="projNode">Attribute containing AVR Project Node</param>
        public static void CorrectDeviceNameForMultiCoreDevices(AvrProjectNode projNode)
        {
            // Every "_" becomes ":", for example "DEV_CORE" becomes "DEV:CORE". Any device name
            // containing an underscore is changed. A null property throws here.
            String avrDevice = projNode.GetProjectProperty(ProjectPropertyNames.AvrDevice);

            // This condition indicates the project is created/upgraded in betaII
            if (avrDevice.Contains("_"))
            {
                // Update the project device name with '_' to device name with ':'.
                // ToolchainFlavour attribute is assumed to be set to the most matching value by Migration manager
                string newAvrDevice = avrDevice.Replace("_",":");
                projNode.SetProjectProperty(ProjectPropertyNames.AvrDevice, newAvrDevice);
            }
        }
        /// <summary>
        /// A project counts as ASF only when its framework config XML holds at least one option
        /// element. External entities are not resolved.
        /// </summary>
        private bool IsAsfProject()
        {
            string asfFrameworkConfig = _projectNode.GetProjectProperty(ProjectPropertyNames.AsfFrameworkConfig);
            if (!String.IsNullOrEmpty(asfFrameworkConfig))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(new StringReader(asfFrameworkConfig));
                if (doc.GetElementsByTagName("option").Count > 0)
                    return true;
            }
            return false;
        }

        // AtSam3, AtSam4, Wisc and some SAM devices are composite ones and need to be added starting from AS7
        private void AddComponent()
        {
            bool addComponent = true;
            string dev = _projectNode.GetProjectProperty(ProjectPropertyNames.AvrDevice);
            // Only SAM or WISC devices that are ASF projects are skipped. The match is a
            // case-sensitive substring check.
            if ((dev.Contains("SAM") || dev.Contains("WISC")))
            {
                if (IsAsfProject())
                {
                    addComponent = false;
                }
            }
            if(addComponent)
                _projectNode.AddDeviceComponents(false);
        }
    }
}
