/*
 * Names the processor view's localized strings; each property looks up its string by resource name
 * on every read.
 */
namespace Teltarex.VsIde.AvrStudio.Debugging.ProcessorView
{
	internal partial class Resources
	{
		internal static string NoCycleCounter => GetResourceString("NoCycleCounter");
		internal static string StopWatchTooltip => GetResourceString("StopWatchTooltip");
		internal static string FrequencyToolTip => GetResourceString("FrequencyToolTip");
		internal static string NoFrequency => GetResourceString("NoFrequency");
		internal static string NoStopwatch => GetResourceString("NoStopwatch");
	}
}
