// The shell's own services, for code that may also run outside the studio.
namespace ObvaFen.Utilities.Shell
{
	using ObvaFen.Services;
	using EnvDTE;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.VSHelp;

	public static class ShellServices
	{
		/// <summary>
		/// Evaluated once, on first use of the class: if no DTE could be obtained then, every
		/// getter returns null without asking the provider, and the flag is never rechecked.
		/// </summary>
		private static readonly bool runningStudio = ATServiceProvider.GetService<SDTE, DTE>() != null;

		public static IVsShell IVsShell()
		{
			return runningStudio ? ATServiceProvider.GetService<SVsShell, IVsShell>() : null;
		}

		public static Help Help()
		{
			return runningStudio ? ATServiceProvider.GetService<SVsHelp, Help>() : null;
		}

		public static IVsUIShellOpenDocument IVsUIShellOpenDocument()
		{
			// Here the interface type itself serves as the service key, unlike the other getters.
			return runningStudio ? ATServiceProvider.GetService<IVsUIShellOpenDocument, IVsUIShellOpenDocument>() : null;
		}

		public static DTE DTE()
		{
			return runningStudio ? ATServiceProvider.GetService<SDTE, DTE>() : null;
		}

		public static IVsSolution IVsSolution()
		{
			return runningStudio ? ATServiceProvider.GetService<SVsSolution, IVsSolution>() : null;
		}
	}
}
