/*
 * Hands out Visual Studio shell services only when running inside the IDE. The static constructor
 * checks once whether the SDTE global service is a DTE. Every accessor then asks ATServiceProvider
 * for its service when that check passed and returns null otherwise, so callers must handle null.
 */
namespace DalmeRio.LiveWatch
{
	using ObvaFen.Services;
	using EnvDTE;
	using EnvDTE80;
	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.VSHelp;

	public static class ShellServices
	{
		/// <summary>
		/// Fixed for the process lifetime once the static constructor has run.
		/// </summary>
		private static readonly bool runningStudio;

		static ShellServices()
		{
			if (Package.GetGlobalService(typeof(SDTE)) is DTE)
			{
				runningStudio = true;
			}
		}

		public static IVsShell IVsShell()
		{
			if (runningStudio)
			{
				return ATServiceProvider.GetService<SVsShell, IVsShell>();
			}
			else
			{
				return null;
			}
		}

		public static Help Help()
		{
			if (runningStudio)
			{
				return ATServiceProvider.GetService<SVsHelp, Help>();
			}
			else
			{
				return null;
			}
		}

		public static IVsUIShellOpenDocument IVsUIShellOpenDocument()
		{
			if (runningStudio)
			{
				return ATServiceProvider.GetService<IVsUIShellOpenDocument, IVsUIShellOpenDocument>();
			}
			else
			{
				return null;
			}
		}

		public static DTE DTE()
		{
			if (runningStudio)
			{
				return ATServiceProvider.GetService<SDTE, DTE>();
			}
			else
			{
				return null;
			}
		}

		public static IVsSolution IVsSolution()
		{
			if (runningStudio)
			{
				return ATServiceProvider.GetService<SVsSolution, IVsSolution>();
			}
			else
			{
				return null;
			}
		}
	}
}
