/*
 * Produces the 8-bit C++ archiver's command line. It fills the toolchain project properties from
 * this options object and reads the computed archiver output under the C++ key. The constructor
 * only stores the replacement map and the common options, and the CommandLine getter repeats the
 * whole computation on every read.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc;
using ObvaFen.Library.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolInformation.Gcc
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	public class Cpp8BitArchiverSettings : ArchiverOptions
	{
		/// <summary>
		/// Kept by reference, not copied, so later changes by the caller show up in the next
		/// CommandLine result.
		/// </summary>
		private readonly Dictionary<string, string> _replacableDictionary;
		private readonly Dictionary<string, List<string>> _commonOptions;
		/// <summary>
		/// An 8-bit provider set to C++; the same instance fetches the properties and computes the
		/// output.
		/// </summary>
		private readonly IToolchainOptionsXmlTemplateProvider _templateProvider = new AvrGccToolchainOptionsXmlTemplateProvider(is8Bit:true,language:Language.CPP);

		public Cpp8BitArchiverSettings(Dictionary<string, string> replacableDictionary, Dictionary<string, List<string>> commonOptions)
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

				// Common options are written first, then this object's archiver settings for C++.
				AvrGcc8SerializeToolchainSettingsHelper.PopulateCommonSettings(ref projectProperties, _commonOptions);
				AvrGcc8SerializeToolchainSettingsHelper.PopulateArchiverSettings(ref projectProperties, this, Language.CPP);

				// The "avrgcccpp" prefix, instead of "avrgcc", selects the C++ archiver entry.
				return projectProperties.GetComputedOutput("avrgcccpp.archiver", _templateProvider, true);
			}
		}
	}
}
