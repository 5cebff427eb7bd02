namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls
{
	using System;

	/// <summary>
	/// Formatting utility for clock frequency display
	/// </summary>
	public static class ClockFrequencyConverter
	{
		private const string Unit = "Hz";

		/// <summary>
		/// Render a clock frequency in (human-)readable format
		/// </summary>
		/// <param name="frequency">numeric frequency in Hz</param>
		/// <returns>raw number formatted with "Hz" SI unit and appropriate SI prefix</returns>
		public static string ToString(double frequency)
		{
			const double MHZ = 1e6;
			const double KHZ = 1000.0;

			if (frequency >= MHZ)
			{
				// This shows two to six decimals: 16000000 gives "16.00MHz" and 3686400 gives
				// "3.6864MHz".
				return String.Format("{0:0.00####}M{1}", frequency / MHZ, Unit);
			}
			else if (frequency >= KHZ)
			{
				// For example, 32768 gives "32.768kHz". Below 1000 Hz the value is rounded to
				// whole hertz.
				return String.Format("{0:0.00#}k{1}", frequency / KHZ, Unit);
			}
			else
			{
				return String.Format("{0:0}{1}", frequency, Unit);
			}
		}

		/// <summary>
		/// Convert a formatted frquency to a raw number
		/// </summary>
		/// <param name="frequency">Value to convert</param>
		/// <returns>numeric frequency in Hz</returns>
		public static double ToDouble(string frequency)
		{
			bool success;
			return ToDouble(frequency, out success);
		}

		/// <summary>
		/// Convert a formatted frquency to a raw number
		/// </summary>
		/// <param name="frequency">Value to convert</param>
		/// <param name="success">Out param indicates outcome</param>
		/// <returns>numeric frequency in Hz</returns>
		public static double ToDouble(string frequency, out bool success)
		{
			// A null string throws at Trim instead of reporting failure through success.
			success = true;

			// optional SI multiplier to be applied
			int multiplier = 1;

			// strip trailing and leading whitespace
			frequency = frequency.Trim();

			// The unit match ignores case, so "hz" and "HZ" are also stripped.
			if (frequency.EndsWith(Unit, true, null))
			{
				frequency = frequency.Remove(frequency.Length - Unit.Length).Trim();
			}

            // Prefixes are case-sensitive. "K" or "m" is left in place, and then TryParse fails.
            if (frequency.EndsWith("k", false, null))
			{
				frequency = frequency.Remove(frequency.Length - 1).Trim();
				multiplier = 1000;
			}
			else if (frequency.EndsWith ("M", false, null))
			{
				frequency = frequency.Remove(frequency.Length - 1).Trim();
				multiplier = 1000000;
			}

			// Even if above removers were to fail, TryParse will detect malformed input
			double result;
			// This uses the current culture, like ToString, so formatted text parses back. For
			// example, "32.768 kHz" gives 32.768 * 1000 = 32768.
			if (double.TryParse(frequency, out result))
			{
		 		return result * multiplier;
			}
			// Failure yields 0. The one-argument overload drops success, so its caller cannot tell
			// failure from "0Hz".
			success = false;
			return 0;
		}
	}
}
