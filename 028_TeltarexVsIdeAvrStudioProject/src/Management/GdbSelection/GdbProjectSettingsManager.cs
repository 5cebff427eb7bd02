/*
 * Reads and writes one project's GDB options as named project properties. Every setter first
 * compares with the current getter value and writes nothing when they match, so unchanged values
 * never touch the project. When no value is stored, UseGdb falls back to a default derived from
 * the project's language, device platform and output file extension. The device platform is looked
 * up through the device service from the "avrdevice" property.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Management.GdbSelection
{
    using System;

    using Microsoft.VisualStudio.Project;

    using global::ObvaFen.Extensibility.Toolchain;
    using global::ObvaFen.Services;
using System.Globalization;

    internal class GdbProjectSettingsManager
    {
        private readonly ProjectNode _projectNode;

        /// <summary>
        /// A null node is rejected here, so every property can use _projectNode without checks.
        /// </summary>
        public GdbProjectSettingsManager(ProjectNode projectNode)
        {
            if (projectNode == null)
            {
                throw new ArgumentNullException("projectNode");
            }

            this._projectNode = projectNode;
        }

        public bool UseGdb
        {
            get
            {
                bool defaultValue = this.GetDefaultOption();
                string gdbProjectSetting = this._projectNode.GetProjectProperty("UseGdb");
                // A stored non-blank value overrides the default; text that doesn't parse as a
                // bool gives false, not the default.
                if (!string.IsNullOrWhiteSpace(gdbProjectSetting))
                {
                    bool result = false;
                    bool.TryParse(gdbProjectSetting, out result);
                    defaultValue = result;
                }
                return defaultValue;
            }

            set
            {
                // Because the comparison uses the effective value, setting the value the default
                // already gives stores nothing, and the property keeps following the default.
                if (this.UseGdb == value)
                {
                    return;
                }

                this._projectNode.SetProjectProperty("UseGdb", value.ToString(CultureInfo.InvariantCulture));
            }
        }

        public bool UseGdbCustomPath
        {
            get
            {
                bool result = false;
                // A missing property becomes "False", so absent or unparsable values read as
                // false.
                bool.TryParse(this._projectNode.GetProjectProperty("UseGdbCustomPath") ?? "False", out result);
                return result;
            }

            set
            {
                if (this.UseGdbCustomPath == value)
                {
                    return;
                }

                this._projectNode.SetProjectProperty("UseGdbCustomPath", value.ToString(CultureInfo.InvariantCulture));
            }
        }

        public string GdbCustomPath
        {
            get
            {
                return this._projectNode.GetProjectProperty("GdbCustomPath");
            }

            set
            {
                if (this.GdbCustomPath == value)
                {
                    return;
                }

                this._projectNode.SetProjectProperty("GdbCustomPath", value);
            }
        }

        public string GdbStartupCommand
        {
            get
            {
                return this._projectNode.GetProjectProperty("GdbStartupCommand");
            }

            set
            {
                if (this.GdbStartupCommand == value)
                {
                    return;
                }

                this._projectNode.SetProjectProperty("GdbStartupCommand", value);
            }
        }

        public string xtraEnv
        {
            get
            {
                return this._projectNode.GetProjectProperty("GdbXEnv");
            }

            set
            {
                if (this.xtraEnv == value)
                {
                    return;
                }

                this._projectNode.SetProjectProperty("GdbXEnv", value);
            }
        }

        public string xtraPath
        {
            get
            {
                return this._projectNode.GetProjectProperty("GdbXPath");
            }

            set
            {
                if (this.xtraPath == value)
                {
                    return;
                }

                this._projectNode.SetProjectProperty("GdbXPath", value);
            }
        }

        public Platforms Platforms
        {
            get
            {
                // The device is read from the "avrdevice" property here, while GdbPathResolver
                // gets it from PlatformSettings.DeviceName.
                Platforms result = Platforms.NONE;
                string device = this._projectNode.GetProjectProperty("avrdevice");
                global::ObvaFen.Services.Device.IDeviceInfoService deviceInfoService = ATServiceProvider.DeviceService;
                if (deviceInfoService != null)
                {
                    global::ObvaFen.Services.Device.IDevice deviceObj = deviceInfoService.GetDeviceFromName(device);
                    // GetPlatform is called with the resolved device's Name, not with the raw
                    // property text.
                    result = deviceInfoService.GetPlatform(deviceObj.Name);
                }

                return result;
            }
        }

        /// <summary>
        /// GDB is on by default only for non-assembler projects whose platform is neither AVR32 nor
        /// AVR8 and whose output extension is ".elf". For example, an ARM C project producing
        /// ".elf" gives true, while the same project producing ".hex" gives false. The Platforms
        /// property is evaluated up to twice, each time doing a device lookup.
        /// </summary>
        private bool GetDefaultOption()
        {
            if (this.IsAssemblerProject())
            {
                return false;
            }

            if (this.Platforms == Platforms.AVR32)
            {
                return false;
            }

            if (this.Platforms == Platforms.AVR8)
            {
                return false;
            }
            
            if (!this.IsElfOutputProject())
            {
                return false;
            }

            return true;
        }

        private bool IsElfOutputProject()
        {
            string outputExtension = this._projectNode.GetProjectProperty("OutputFileExtension");
            // The comparison lowercases first, so ".ELF" also counts; a blank or missing extension
            // gives false.
            return !string.IsNullOrWhiteSpace(outputExtension) && outputExtension.ToLower() == ".elf";
        }

        private bool IsAssemblerProject()
        {
            string projLanguage = this._projectNode.GetProjectProperty("Language");
            // Matches "assembly" in any letter case.
            return (!string.IsNullOrEmpty(projLanguage) && (projLanguage.ToLower() == "assembly"));
        }
    }
}
