/*
 * Holds the package identifier that the importer package is registered under and the command set
 * for its menu command.
 */
using System;

//Disable warning 1591 due to missing XML code comment.
#pragma warning disable 1591

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter
{
	static class GuidList
	{
		public const string guidAvrStudio4ProjectImporterPkgString = "e361cb8d-d99b-43eb-8b26-b1ed1cc9911d";
		public const string guidAvrStudio4ProjectImporterCmdSetString = "98280710-c7da-4f03-82ad-e6c217946ed6";    

		/// <summary>
		/// Parsed once from the string above, because CommandID takes a Guid and not a string.
		/// </summary>
		public static readonly Guid guidAvrStudio4ProjectImporterCmdSet = new Guid(guidAvrStudio4ProjectImporterCmdSetString);
    };
}
