using System;
using System.IO;
using System.Security;
using System.Windows.Forms;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services.Device;
using ObvaFen.Utilities;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
using Teltarex.VsIde.AvrStudio.Project.Management;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    /// <summary>
    /// Writes a project that holds an object file for debugging, and opens it in the solution.
    /// </summary>
    public class ObjProjectsCreator
    {
        private const string ObjectFileFilter = "Object Files (*.elf;*.hex;*.cof;*.d90;*.a90)|*.elf;*.hex;*.cof;*.d90;*.a90|All Files (*.*)|*.*";

        private readonly CreationParameters _parameters;

        public ObjProjectsCreator(CreationParameters parameters)
        {
            _parameters = parameters;
        }

        /// <summary>
        /// A text file of the functions' addresses and mangled names, added to the project when set.
        /// </summary>
        public string AliasFilePath { get; set; }

        /// <summary>
        /// Set by automation: no dialog is shown and the project is not opened.
        /// </summary>
        public bool IAmFromIntegrationTest { get; set; }

        /// <summary>
        /// Returns the project file's path, or null when the user cancelled the choice of the object file or device.
        /// </summary>
        public string CreateObjProject()
        {
            string objectFile = _parameters.ObjectFilePath;
            if (string.IsNullOrEmpty(objectFile))
            {
                if (_parameters.SuppressWizard || IAmFromIntegrationTest)
                {
                    throw new ArgumentException("No object file is given.");
                }
                using (var dialog = new OpenFileDialog { Filter = ObjectFileFilter, Title = "Open Object File For Debugging" })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return null;
                    }
                    objectFile = dialog.FileName;
                }
            }
            if (!File.Exists(objectFile))
            {
                throw new FileNotFoundException("The object file does not exist.", objectFile);
            }
            if (string.IsNullOrEmpty(_parameters.AVRDeviceName) && !(_parameters.SuppressWizard || IAmFromIntegrationTest))
            {
                _parameters.AVRDeviceName = DeviceChosenByUser();
                if (_parameters.AVRDeviceName == null)
                {
                    return null;
                }
            }

            string projectFolder = _parameters.FolderCreationPattern == RootFolderCreationPattern.NoFolders
                ? _parameters.ProjectParentFolderLocation
                : Path.Combine(_parameters.ProjectParentFolderLocation, _parameters.ProjectName);
            Directory.CreateDirectory(projectFolder);

            string items = ItemFor(objectFile, projectFolder);
            if (!string.IsNullOrEmpty(AliasFilePath))
            {
                items += ItemFor(AliasFilePath, projectFolder);
            }

            string projectPath = Path.Combine(projectFolder, _parameters.ProjectName + ".cproj");
            File.WriteAllText(projectPath, string.Format(
@"<?xml version=""1.0"" encoding=""utf-8""?>
<Project DefaultTargets=""Build"" ToolsVersion=""14.0"" xmlns=""http://schemas.microsoft.com/developer/msbuild/2003"">
  <PropertyGroup>
    <ProjectVersion>{6}</ProjectVersion>
    <ProjectGuid>{0}</ProjectGuid>
    <Name>{1}</Name>
    <AssemblyName>{1}</AssemblyName>
    <avrdevice>{2}</avrdevice>
    <avrtool>{3}</avrtool>
    <ObjectProjectType>{7}</ObjectProjectType>
    <ToolchainName>{8}</ToolchainName>
    <ToolchainFlavour>Native</ToolchainFlavour>
    <Language>C</Language>
    <OutputType>Executable</OutputType>
    <OutputFileName>{4}</OutputFileName>
    <OutputFileExtension>{9}</OutputFileExtension>
  </PropertyGroup>
  <ItemGroup>
{5}  </ItemGroup>
</Project>
", Guid.NewGuid().ToString("B").ToUpperInvariant(), Escape(_parameters.ProjectName), Escape(_parameters.AVRDeviceName),
                Escape(_parameters.AvrToolName), Escape(Path.GetFileNameWithoutExtension(objectFile)), items, AvrProjectVersion.LatestProjectVersion,
                Escape(Path.GetExtension(objectFile).TrimStart('.')), ToolchainSelector.GetToolchain(_parameters.AVRDeviceName, Language.C.ToString()),
                Escape(Path.GetExtension(objectFile))));

            if (!IAmFromIntegrationTest)
            {
                ShellServices.DTE().Solution.AddFromFile(projectPath, false);
            }
            return projectPath;
        }

        /// <summary>
        /// The device chosen on the device selection page; null when the user cancels.
        /// </summary>
        private static string DeviceChosenByUser()
        {
            var state = new AvrWizardState { AllowedFamilies = DeviceFamily.AllFamilies, Device = string.Empty, Platform = Platforms.ARM | Platforms.AVR8 | Platforms.AVR32 };
            return AvrProjectNode.ChooseDevice(state) ? state.Device : null;
        }

        private string ItemFor(string file, string projectFolder)
        {
            if (_parameters.IsLinkFile)
            {
                return string.Format("    <None Include=\"{0}\">\n      <Link>{1}</Link>\n    </None>\n", Escape(file), Escape(Path.GetFileName(file)));
            }
            string copy = Path.Combine(projectFolder, Path.GetFileName(file));
            File.Copy(file, copy, true);
            return string.Format("    <None Include=\"{0}\" />\n", Escape(Path.GetFileName(file)));
        }

        private static string Escape(string text)
        {
            return SecurityElement.Escape(text ?? string.Empty);
        }
    }
}
