using System;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.IO;
using Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4;
using Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.ProjectInfoProviders;
using Teltarex.VsIde.AvrStudio.Project.Gcc;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects;
using ProjectImport.Core.Framework;
using Teltarex.VsIde.AvrStudio.Project.Management;
using ProjectImporter.Core;
using ProjectImporter.Core.Framework;
using ProjectImporter.Core.UI;
using System.Runtime.InteropServices;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter
{
	/// <summary>
	/// This class is concrete implementation of the AvrStudio4ConversionEngine.
	/// This is the handler for ProjectImporter to import AVR Studio 4 project to Avr Studio 6 solution.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]	
	public class AVR4ConversionEngine : AVRConversionEngine
	{
		private ConversionSettings settings;

		//Stores the Avr4 project type
		private Avr4ProjectType avr4ProjectType;

		//Stores the local copy of the AvrStudio4 project object
		private AvrStudio4Project avrStudio4Project;

		/// <summary>
		/// Constructor
		/// </summary>
		public AVR4ConversionEngine()
		{
		}
	
		/// <summary>
		/// Converts the Avr Studio 4 project into an AvrStudio6 project created in the given directory.
		/// </summary>
		/// <param name="sourceProjectPath">AVr Studio 4 project path</param>
		/// <param name="destinationProjectPath">Target directory where the avr studio 6 project to be created</param>
		public void Convert(string sourceProjectPath, string destinationProjectPath)
		{
			// Initialize must run first; it replaces any settings passed to the constructor, and
			// the base run reads SolutionLocation and SolutionName from them.
			Initialize(sourceProjectPath, destinationProjectPath);
			SafeInvoke(() => base.Run());
		}

		/// <summary>
		/// Initialize the conversion engine object.
		/// </summary>
		/// <param name="sourceProjectPath">SourceProjectPath</param>
		/// <param name="destinationProjectPath">ProjectLocation</param>
		public void Initialize(string sourceProjectPath, string destinationProjectPath)
		{
			// Project path gets a trailing separator, so "C:\out" and "Blink.aps" give
			// "C:\out\Blink\"; solution and project are both named "Blink".
			settings = new ConversionSettings
			{
				SourceProjectPath = sourceProjectPath,
				AvrStudioSolutionPath = destinationProjectPath,
				ProjectPath = Path.Combine(destinationProjectPath, Path.GetFileNameWithoutExtension(sourceProjectPath) + Path.DirectorySeparatorChar),
                SolutionName = Path.GetFileNameWithoutExtension(sourceProjectPath),
				ProjectName = Path.GetFileNameWithoutExtension(sourceProjectPath)				
			};
		}

		/// <summary>
		/// Overloaded Constructor with the conversion settings.
		/// </summary>
		/// <param name="conversionSettings"></param>
		public AVR4ConversionEngine(ConversionSettings conversionSettings) : base()
		{
			// The settings object is kept by reference, so values a wizard page writes into it
			// later are seen when the conversion runs.
			settings = conversionSettings;
		}
	
		/// <summary>
		///  Return the right instance of the projectInfoProviders based on the avr studio 4 project type
		/// </summary>
		/// <returns></returns>
		protected IAsSourceProjectInfoProvider GetProjectInfoProvider()
		{
			IAsSourceProjectInfoProvider provider = null;
			// This call sets avr4ProjectType as a side effect, so GetProjectConversionTarget
			// depends on this method having run before it.
			InitializeSourceProject();

			switch(avr4ProjectType)
			{
				// Compiler and assembler projects share one provider; only object projects need a
				// separate one.
				case Avr4ProjectType.AVR_GCC8:
				case Avr4ProjectType.AVR_ASSEMBLER:			
					provider = new AVRStudio4ProjectInfoProvider(settings, avrStudio4Project);
					break;

				case Avr4ProjectType.AVR_OBJECT:
					provider = new AVRStudio4ObjectProjectInfoProvider(settings, avrStudio4Project);
					break;

				default:					
					// An unrecognised project type stops the conversion here, before any target is
					// created.
					throw new InvalidOperationException("The Operation is invalid with the current state of the object. Avr4ProjectType in Source Project is invalid");
			}

			return provider;
		}

		/// <summary>
		/// Returns the right instance of the projectConversion targets based on the avr studio 4 project type
		/// </summary>
		/// <param name="solution"></param>
		/// <returns></returns>
		protected IAsProjectConversionTarget GetProjectConversionTarget(IAVRSolution solution)
		{
			IAsProjectConversionTarget target;

			// Reads the type set during GetProjectInfoProvider; calling this first would switch on
			// an unset field.
			switch(avr4ProjectType)
			{
				case Avr4ProjectType.AVR_GCC8:
					target = new AVRGccConversionTarget(solution, settings, base.EventSource);
					break;

				case Avr4ProjectType.AVR_ASSEMBLER:
					target = new Assembler.AVRAssemblerConversionTarget(solution, settings, base.EventSource);
					break;

				case Avr4ProjectType.AVR_OBJECT:
					// The object project target takes no event source, unlike the compiler and
					// assembler targets.
					target = new ObjectProjectConversionTarget(solution, settings);
					break;
				default:
					// Unknown types yield a null target instead of throwing, since the provider
					// lookup has already rejected them.
					target = null;
					break;
			}

			return target;
		}

		/// <summary>
		/// This method initializes the source project instance based on AVR4ProjectType object
		/// </summary>
		private void InitializeSourceProject()
		{
			Avr4ProjectFileHandler avr4ProjectFileHandler = Avr4ProjectFileHandler.GetProjectFileHandler(settings.SourceProjectPath, out avr4ProjectType);

			// Source directory with a trailing separator, which the project classes receive as
			// their target directory.
			string targetDir = Path.GetDirectoryName(settings.SourceProjectPath) + Path.DirectorySeparatorChar;

			// No default case: for an unknown type avrStudio4Project keeps its previous value, and
			// the provider switch throws afterwards.
			switch(avr4ProjectType)
			{
				case Avr4ProjectType.AVR_GCC8:
					avrStudio4Project = new AvrStudio4GccProject(avr4ProjectFileHandler, settings.ProjectPath, targetDir);  
					break;

				case Avr4ProjectType.AVR_ASSEMBLER:
					avrStudio4Project = new AvrStudio4AssemblerProject(avr4ProjectFileHandler ,settings.ProjectPath, targetDir);
					break;

				case Avr4ProjectType.AVR_OBJECT:
					avrStudio4Project = new AVRStudio4ObjectProject(avr4ProjectFileHandler ,settings.ProjectPath, targetDir);
					break;				
			}
		}

		#region AVRConversionEngine

		/// <summary>
		/// Returns the source project info providers and projectconversion targets.
		/// </summary>
		/// <param name="solution">Solution created by the AvrStudio6PrjConverter</param>
		/// <returns>Source project info provider and Conversion target</returns>
		protected override IEnumerable<Tuple<IAsSourceProjectInfoProvider, IAsProjectConversionTarget>> GetSourceProjectsAndTargets(IAVRSolution solution)
		{
			// Provider is built before the target because it also initialises the project type the
			// target switch reads.
			var sourceProviders = GetProjectInfoProvider();
			var conversionTarget = GetProjectConversionTarget(solution);

			// Exactly one pair is yielded, matching GetProjectCount.
			yield return Tuple.Create(sourceProviders, conversionTarget);
		}
		
		/// <summary>
		/// Returns the number of projects to convert.
		/// </summary>
		/// <returns></returns>
		protected override int GetProjectCount()
		{
			// An old-format project file always converts to a single project.
			return 1;
		}

		/// <summary>
		/// Solution directory as given, without the project subfolder added in Initialize.
		/// </summary>
		protected override string SolutionLocation
		{
			get
			{
				return settings.AvrStudioSolutionPath;
			}
		}

		/// <summary>
		/// Returns the name of the solution.
		/// </summary>
		protected override string SolutionName
		{
			get
			{
				return settings.SolutionName;
			}
		}

		#endregion
    }
}
