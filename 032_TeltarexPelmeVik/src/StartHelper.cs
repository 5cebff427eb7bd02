using ObvaFen.Services;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Web.Configuration;
using System.Windows;
using EnvDTE;
using EnvDTE80;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.VisualStudio.ExtensionManager;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.VSHelp;
using Process = System.Diagnostics.Process;

namespace Teltarex.PelmeVik
{
	/// <summary>
	/// Builds the online wizard addresses by appending a fragment route and the board or device id
	/// to one fixed host, so every link opens through the default browser handler.
	/// </summary>
	public class StartHelper
	{
		private static string host = "http://project-wizard.example";

		/// <summary>
		/// Launches a Web browser showcasing available code examples for the board. 
		/// </summary>
		public static void LaunchBoardExamples(string id)
		{
			// The id goes into the fragment unescaped, so an id containing '#' or spaces changes
			// the resulting address.
			Process.Start(string.Format("{0}/#examples/{1}", host, id));
		}

		/// <summary>
		/// Launches a Web browser showing a wizard for creating a new design project 
		/// based on the board
		/// </summary>
		public static void LaunchNewBoardProject(string id)
		{
			Process.Start(string.Format("{0}/#board/{1}", host, id));
		}

		/// <summary>
		/// Launches a Web browser showing a wizard for creating a new design project 
		/// built around a SoC known by this database
		/// </summary>
		public static void LaunchNewDeviceProject(string id)
		{
			Process.Start(string.Format("{0}/#device/{1}", host, id));
		}
	}
}
