/*
 * Defines a wizard contract whose pages share the state type T, along with background-operation
 * statuses, event delegates and combinable navigation codes.
 */
using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
	public interface IAvrWizard<T>
	{
		string Title { get; }
		IList<IAvrWizardPage<T>> Pages { get; }
		void OnWizardFinished();
		Boolean TryCancelWizard();
		void Initialize(T State);

		T State { get; set; }
	}


	public enum WizardPageBackgroundOperationStatus
	{
		Start,
		End,
		ReportProgress,

	}

	public delegate void WizardPageBackgroundOperationStatusChangedEventHandler(object sender, WizardPageBackgroundOperationStatusChangedEventArgs args);
	public delegate void WizardStateChangedEventHandler<T>(object sender, T args);

	/// <summary>
	/// Each member is a separate bit, so codes combine with OR; Next | Finish gives 24.
	/// </summary>
	[Flags]
	public enum NavigationCode
	{
		None = 1,
		Cancel = 2,
		Previous = 4,
		Next = 8,
		Finish = 16
	}
}
