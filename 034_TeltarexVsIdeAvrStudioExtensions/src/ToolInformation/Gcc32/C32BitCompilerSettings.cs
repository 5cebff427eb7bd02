/*
 * Produces the C compiler's command line through the 32-bit GCC helpers. It fills the toolchain
 * project properties from this options object and reads the computed output under the "avr32gcc"
 * compiler key. Unlike the 8-bit classes, the getter runs no common-settings step and fills only
 * the compiler settings.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.Gcc32;
using ObvaFen.Library.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolInformation.Gcc32
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	public class C32BitCompilerSettings : CCompilerOptions
	{
		/// <summary>
		/// Kept by reference, not copied, so later changes by the caller show up in the next
		/// CommandLine result.
		/// </summary>
		private readonly Dictionary<string, string> _replacableDictionary;
		private readonly Dictionary<string, List<string>> _commonOptions;
		/// <summary>
		/// The same provider instance fetches the properties and computes the output.
		/// </summary>
		private readonly IToolchainOptionsXmlTemplateProvider _templateProvider = new AvrGccToolchainOptionsXmlTemplateProvider(true, false, Language.C);

		public C32BitCompilerSettings(Dictionary<string, string> replacableDictionary, Dictionary<string, List<string>> commonOptions)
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

				// Only this object's C compiler settings are written; the constructor's common
				// options are not passed to the helper here.
				AvrGcc32SerializeToolchainSettingsHelper.PopulateCCompilerSettings(ref projectProperties, this, Language.C);

				// The "avr32gcc" prefix selects the 32-bit compiler entry.
				return projectProperties.GetComputedOutput("avr32gcc.compiler", _templateProvider, true);
			}
		}
	}
}
