/*
 * Defines fixed placeholder tokens of the form ($NAME) as static readonly strings, so every user
 * compares against the same literal text instead of retyping it.
 */
namespace ObvaFen.Library.Toolchain
{
	public static class ReplaceablePropertyNames
	{
		public static readonly string Device = "($DEVICE)";
		public static readonly string DeviceCore = "($DEVICE_CORETYPE)";
		public static readonly string OutputDir = "($OutputDir)";
		public static readonly string OutputFile = "($OutputFile)";
		public static readonly string ProjectName = "($ProjectName)";
		public static readonly string EntryFile = "($EntryFile)";
		public static readonly string LinkerCommandForMemorySettings = "($MEMORY_SETTINGS)";
		public static readonly string MapFileName = "($MapFileName)";
	}
}
