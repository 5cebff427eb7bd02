using System.Collections.Generic;
using ObvaFen.Extensibility.Toolchain;

#region Namespace Definition
namespace Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.ToolchainHelper
{
	using Resource = Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.Resource;
	#region AvrAssemblerBuildInformation Class
	/// <summary>
	/// Contains build information for the AvrAssembler toolchain
	/// </summary>
	class AvrAssemblerBuildInformation : IBuildInformation
	{
		#region IBuildInformation Members
		/// <summary>
		/// Intercepts cleanactivity
		/// </summary>
		public IEnumerable<BuildActivity> GetCustomBuildActivities(string toolchainSettings, string deviceName)
		{
			// The one custom activity replaces the clean step with the resource-defined rm command
			// line.
			List<BuildActivity> activities = new List<BuildActivity>();
			BuildActivity clean = new BuildActivity(@"$(rm_Executable)",
				Resource.CustomCleanCommandLine, BuildOrder.PostClean);
			activities.Add(clean);			
			
			return activities;
		}

		/// <summary>
		/// Provides a build log parser for this toolchain
		/// </summary>
		public IBuildOutputLogParser GetBuildLogOutputParser()
		{
			return new global::ObvaFen.Library.Build.BuildLogOutputParserBase();
		}

		#endregion


	}
	#endregion
}
#endregion
