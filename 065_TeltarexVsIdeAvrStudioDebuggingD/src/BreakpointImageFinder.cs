/*
 * Picks a breakpoint row's image by checking its state in a fixed priority. The image is loaded
 * from this assembly's Resources folder through a pack URI.
 */
using System;
using System.Windows.Media.Imaging;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
	/// <summary>
	/// The glyph of a breakpoint row: error, disabled, message (when hit) or plain breakpoint.
	/// </summary>
	internal static class BreakpointImageFinder
	{
		public static BitmapImage GetBreakpointImage(DataBreakpointInfoViewModel breakpoint)
		{
			// The name gets ".png" appended; for example, "BreakpointDisabled" loads
			// Resources/BreakpointDisabled.png.
			return new BitmapImage(new Uri("pack://application:,,,/Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint;component/Resources/" + GetImageName(breakpoint) + ".png"));
		}

		internal static string GetImageName(DataBreakpointInfoViewModel breakpoint)
		{
			// The order matters: an error state wins over disabled, and disabled (Status false)
			// wins over an enabled when-hit trigger.
			if (breakpoint.State == DataBreakpointState.Error)
				return "BreakpointError";
			if (!breakpoint.Status)
				return "BreakpointDisabled";
			if (breakpoint.WhenHitTriggerInfo != null && breakpoint.WhenHitTriggerInfo.IsEnabled)
				return "Tracepoint";
			return "Breakpoint";
		}
	}
}
