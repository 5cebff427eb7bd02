/*
 * Registers a Visual Studio package that auto-loads and exposes the XC8 project automation object,
 * so callers can set the device that the project wizard uses when it runs without UI. Its
 * constructor and Initialize only trace their entry and then defer to the base behavior.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using XC8ProjectWizard.Automation;

namespace Norvador.XC8ProjectWizard
{

	[PackageRegistration(UseManagedResourcesOnly = true)]
	[Guid(GuidList.guidXC8ProjectWizardPkgString)]
	[ProvideAutomationObject("XC8Project.Automation")]
	[ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]
	public sealed class XC8ProjectWizardPackage : Package
	{
		public XC8ProjectWizardPackage()
		{
			Trace.WriteLine(String.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
		}

		protected override void Initialize()
		{
			Trace.WriteLine(String.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
			base.Initialize();
		}

		/// <summary>
		/// Only the exact name XC8Project.Automation returns the shared singleton, and any other
		/// name falls back to the base lookup.
		/// </summary>
		protected override object GetAutomationObject(string name)
		{
			if (name == XC8ProjectAutomation.AutomationName)
				return XC8ProjectAutomation.Instance;
			else
				return base.GetAutomationObject(name);
		}

	}
}
