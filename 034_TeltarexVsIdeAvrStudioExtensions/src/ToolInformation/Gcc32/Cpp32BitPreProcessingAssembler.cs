/*
 * Builds the 32-bit C++ preprocessing assembler command line on every read of CommandLine. It gets
 * project properties from the C++ template provider and sets the replaceable-property dictionary
 * from the constructor. It then lets the helper copy this object's preprocessing assembler options
 * in and renders the "avr32gcccpp.preprocessingassembler" tool output.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc32;
using ObvaFen.Library.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolInformation.Gcc32
{
	/// <summary>
	/// Produces the 32-bit C++ preprocessing assembler command line from these options.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	public class Cpp32BitPreProcessingAssembler : PreprocessingAssemblerOptions
	{
		private readonly Dictionary<string, string> _replacableDictionary;
		private readonly Dictionary<string, List<string>> _commonOptions;
		private readonly IToolchainOptionsXmlTemplateProvider _templateProvider = new AvrGccToolchainOptionsXmlTemplateProvider(true, false, Language.CPP);

		public Cpp32BitPreProcessingAssembler(Dictionary<string, string> replacableDictionary, Dictionary<string, List<string>> commonOptions)
		{
			_replacableDictionary = replacableDictionary;
			_commonOptions = commonOptions;
		}

		public override string CommandLine
		{
			get
			{
				var projectProperties = ToolchainProjectPropertyManager.GetProjectProperties(_templateProvider);
				projectProperties.ReplaceablePropertyDictionary = _replacableDictionary;

				// By ref, so the following render works on whichever properties object the helper
				// leaves in the variable.
				AvrGcc32SerializeToolchainSettingsHelper.PopulatePreprocessingAssemblerSettings(ref projectProperties, this, Language.CPP);

				return projectProperties.GetComputedOutput("avr32gcccpp.preprocessingassembler", _templateProvider, true);
			}
		}
	}
}
