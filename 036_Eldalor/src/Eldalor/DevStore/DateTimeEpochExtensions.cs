/*
 * Converts between DateTime and whole seconds since the Unix epoch in UTC. ToEpochTime converts to
 * UTC first and truncates, so 90.9 seconds gives 90.
 */
using System;

namespace Eldalor.DevStore
{
	/// <summary>
	/// Token expiry as seconds since 1970-01-01 UTC.
	/// </summary>
	public static class DateTimeEpochExtensions
	{
		static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static DateTime ToDateTimeFromEpoch(this long seconds)
		{
			return epoch.AddSeconds(seconds);
		}

		public static long ToEpochTime(this DateTime time)
		{
			return (long)(time.ToUniversalTime() - epoch).TotalSeconds;
		}
	}
}
