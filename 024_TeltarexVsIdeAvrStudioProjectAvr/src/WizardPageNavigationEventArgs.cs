using System;

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
#if false // NavigationCode is built once, from IAvrWizard.cs (it also has None and Cancel)
	/// <summary>
	/// The possible ways the wizard control can be navigated.
	/// </summary>   
	public enum NavigationCode
	{
		/// <summary>
		/// AvrControlHost acts only on Next and closes as if OK was pressed. It ignores Previous
		/// and Finish.
		/// </summary>
		Next,
		Previous,
		Finish
	}
#endif

	/// <summary>
	/// Event arguments which encapsulates wizard step navigation related
	/// information.
	/// </summary>
	public class WizardPageNavigationEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor to get navigation information.
		/// </summary>
		/// <param name="navigationCode"></param>
		public WizardPageNavigationEventArgs(NavigationCode navigationCode)
		{
			this.WizardNavigationCode = navigationCode;
		}

		public NavigationCode WizardNavigationCode { get; private set; }
	}
}
