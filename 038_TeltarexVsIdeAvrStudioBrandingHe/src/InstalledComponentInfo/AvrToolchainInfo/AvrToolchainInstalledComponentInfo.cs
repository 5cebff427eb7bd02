/*
 * Describes installed toolchains for the about dialog. The text description is built from the
 * toolchain service on every read, and the control is a fresh toolchain view whose own constructor
 * gathers its data.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Windows;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Branding.HelpAbout.InstalledComponentInfo.AvrToolchainInfo
{
    internal class AvrToolchainInstalledComponentInfo : IInstalledComponentInfo 
    {
        public string Name
        {
            get {return "Installed Toolchain(s)";}
        }

        public string Description
        {
            get { return GetDescription(); }
        }

        public FrameworkElement ComponentInfoControl
        {
            get
            {
                return new AvrToolchainVersionInfoControl();
            }
        }

        private static string GetDescription()
        {
            var stringBuilder = new StringBuilder();
            var toolchains = ATServiceProvider.ToolchainService.GetAllToolchains();
			foreach (var toolchain in toolchains)
			{
				var info = toolchain.Info;
				// Each toolchain adds "Name - Version" using its Name, whereas the control shows
				// DisplayName; a toolchain named A at 1.0 adds "A - 1.0".
				stringBuilder.Append(string.Format("{0} - {1}", info.Name, info.Version));
			}

            return stringBuilder.ToString();
        }
    }
}
