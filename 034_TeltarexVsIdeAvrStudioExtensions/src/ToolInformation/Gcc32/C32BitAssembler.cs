/*
 * Builds the 32-bit C assembler command line on every read of CommandLine. It gets project
 * properties for a C options template, assigns the replaceable-value dictionary and lets the
 * assembler helper fill them from this object's options. It then renders the output under the
 * avr32gcc.assembler tool key. The class is exposed to COM with a dual interface.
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
	/// Produces the 32-bit C assembler command line from these options.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	public class C32BitAssembler : InlineAssemblerOptions
	{
		private readonly Dictionary<string, string> _replacableDictionary;
		private readonly Dictionary<string, List<string>> _commonOptions;
		private readonly IToolchainOptionsXmlTemplateProvider _templateProvider = new AvrGccToolchainOptionsXmlTemplateProvider(true, false, Language.C);

		public C32BitAssembler(Dictionary<string, string> replacableDictionary, Dictionary<string, List<string>> commonOptions)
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

				// Because of the ref parameter, the helper may swap in another properties object,
				// and the output is computed from that one.
				AvrGcc32SerializeToolchainSettingsHelper.PopulateAssemblerSettings(ref projectProperties, this, Language.C);

				return projectProperties.GetComputedOutput("avr32gcc.assembler", _templateProvider, true);
			}
		}
	}
}
