/*
 * Opens the example-project wizard and types a search into it through an automation object fetched
 * by name from DTE. The launch first fetches that object and marks it as run from an
 * integration-test context. It then starts two tasks at once: one runs the command that opens the
 * wizard, and the other polls the object once a second until it reports the UI loaded, then
 * submits the query.
 */
using System;
using System.IO;
using System.Threading;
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
	public class AsfHelper
	{
		private DTE _dte;
		private dynamic _asfExampleSearchAutomationObject;

		public static bool IsExampleProjectFromASFAvailable()
		{
			var result = false;
			var dte = Package.GetGlobalService(typeof(DTE)) as DTE;
			// Any failure of the lookup counts as unavailable.
			try
			{
				if(dte != null)
					result = dte.GetObject("AsfExampleProjectSelection.Automation") != null;
			}
			catch (Exception)
			{
			}
			
			return result;
		}
		public void LaunchExampleWizard(string query)
		{
			WhenIEnableTheAutomationContextForExampleProjectUIIntegrationTest();

			Task.Factory.StartNew(() => _dte.ExecuteCommand("File.ExampleProject", ""));
			
			Task.Factory.StartNew(() => WhenISearchForExampleProject(query));
		}

		private void WhenIEnableTheAutomationContextForExampleProjectUIIntegrationTest()
		{
			_dte = Package.GetGlobalService(typeof(DTE)) as DTE;
			_asfExampleSearchAutomationObject = _dte.GetObject("AsfExampleProjectSearch.Automation");
			_asfExampleSearchAutomationObject.IsRunFromIntegrationTestContext = true;
		}

		private void WhenISearchForExampleProject(string searchTerm)
		{
			if (IsExampleProjectUiLoaded())
			{
				_asfExampleSearchAutomationObject.SearchInExampleProjectUI(searchTerm);
			}
		}

		private bool IsExampleProjectUiLoaded()
		{
			var result = false;

			do
			{
				System.Threading.Thread.Sleep(1000);
			}
			while (!_asfExampleSearchAutomationObject.IsExampleProjectUiLoaded);
			// Clears the flag after seeing it set, so a later launch waits for the UI to report
			// loaded again.
			_asfExampleSearchAutomationObject.IsExampleProjectUiLoaded = false;
			result = true;

			return result;

		}

	}
}
