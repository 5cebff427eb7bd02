/*
 * Registers two AVR GCC project types, Gcc8 and Gcc32, with AvrProjectFactory. Each registration
 * gets the same file extension, the same template text read from an embedded resource, and a
 * property dictionary filled by ProjectFileCustomizer. Create runs once per type, so the resource
 * is read twice.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;
	using System.Reflection;

	using Teltarex.Avr.TargetStructure;
	using global::ObvaFen.Services;
	using global::ObvaFen.Utilities;
	using global::ObvaFen.Utilities.Resources;
	using Teltarex.VsIde.AvrStudio.Project.Management;
	using Teltarex.VsIde.AvrStudio.Project.Services;

	using Teltarex.VsIde.AvrStudio.Project.Configurations;
	using Teltarex.VsIde.AvrStudio.Project.Wizards;
	using Teltarex.VsIde.AvrStudio.Project.Configurations.Services;

	// ReSharper disable once InconsistentNaming
	public static class AvrProjectFactoryRegistrar
	{
		public const string Gcc8ProjectType = "Gcc8";

		public const string Gcc32ProjectType = "Gcc32";

		private const string ProjectExtension = ".avrgccproj";

		/// <summary>
		/// Register the project factory for the usual project types.
		/// </summary>
		public static void Register()
		{
			AvrProjectFactory.Register(Create(Gcc8ProjectType));
			AvrProjectFactory.Register(Create(Gcc32ProjectType));
		}


		/// <summary>
		/// Creates data which is used to create an AVR C project
		/// </summary>
		/// <returns>created instance.</returns>
		private static ProjectCreationData Create(string name)
		{			
			Dictionary<string, string> properties = new Dictionary<string, string>();	
			// The customizer fills a fresh empty dictionary through ref, called with an empty
			// string and false.
			ProjectFileCustomizer.PerformCustomChangesToProjectFile(ref properties, String.Empty, false);
			string fileContent = GetProjectFileContent();

			return new ProjectCreationData(name, ProjectExtension, fileContent, properties);
		}

		private static string GetProjectFileContent()
		{
			// The resource name must match the embedded name exactly. A missing resource gives a
			// null stream, which makes the StreamReader constructor throw ArgumentNullException.
			using (Stream proj = Assembly.GetExecutingAssembly().GetManifestResourceStream("Teltarex.VsIde.AvrStudio.Project.Gcc.Resources.avrgcc_importer.proj"))
			{
				String fileContent = string.Empty;

				using (StreamReader streamReader = new StreamReader(proj))
				{
					fileContent = streamReader.ReadToEnd();
				}

				return fileContent;
			}
		}	
	}
}
