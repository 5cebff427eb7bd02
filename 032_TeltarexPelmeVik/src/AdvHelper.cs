/*
 * Starts the data visualizer tool through a Visual Studio command, but only when an enabled
 * extension with a fixed identifier is installed. The launch fetches the DTE object on each call
 * and runs the command on a background task.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Interop;
using Microsoft.VisualStudio.ExtensionManager;
using Microsoft.VisualStudio.Shell;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE100;
using ObvaFen.Services;

namespace Teltarex.PelmeVik
{
	public class AdvHelper
	{
		private DTE _dte;

		public void LaunchADVNoArgs()
		{
			_dte = Package.GetGlobalService(typeof (DTE)) as DTE;

			try
			{
				if (_dte != null)
				{
					if (IsVisualizerExtensionAvailable())
					{
						Task.Factory.StartNew(() => _dte.ExecuteCommand("Tools.DataVisualizer", ""));
					}
				}
			}
			catch (Exception)
			{
				ATServiceProvider.StatusService.ReportError("Teltarex Data Visualizer does not respond");
			}
		}

		public static bool IsVisualizerExtensionAvailable()
		{
			var extensionManager = Package.GetGlobalService(typeof(SVsExtensionManager)) as IVsExtensionManager;
			var installed =
				extensionManager?.GetEnabledExtensions().FirstOrDefault(
					e => e.Header.Identifier.ToLowerInvariant().Contains("25dc067d-df31-4e22-be7f-cc6a77ccc7f3"));

			return installed != null;
		}
	}
}
