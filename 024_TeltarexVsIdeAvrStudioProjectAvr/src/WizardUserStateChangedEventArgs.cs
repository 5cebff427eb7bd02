using System;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
	/// <summary>
	/// Event arguments which encapsulates wizard state.
	/// </summary>
	/// <typeparam name="T">Generic type</typeparam>
	public class WizardUserStateChangedEventArgs<T> : EventArgs
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="state"></param>
		public WizardUserStateChangedEventArgs(T state)
		{
			// For a reference type only the reference is stored, so listeners may see later
			// changes made to that object.
			this.State = state;
		}
		/// <summary>
		/// Generic state object.
		/// </summary>
		public T State { get; internal set; }
	}
}
