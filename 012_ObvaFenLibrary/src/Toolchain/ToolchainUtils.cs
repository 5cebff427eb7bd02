namespace ObvaFen.Library.Toolchain
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;

	using ObvaFen.Services;

	/// <summary>
	/// Runs a tool with a version argument and returns its printed output, caching it per tool path
	/// and argument pair.
	/// </summary>
	public static class ToolchainUtils
	{
		//while project builds the property values are always being requested for various compiler commandline generation, we need to cache the compiler versions
		private static Dictionary<string, string> _cachedValue = new Dictionary<string, string>();
		private static object _syncCache = new object();

		public static string GetUtilityVersion(string utilityExeWithPath, string argumentToFindVersion)
		{
			// The key simply joins path and argument, so "a.exe" with "-v" and "a.exe-" with "v"
			// share one key.
			string cacheKey = utilityExeWithPath + argumentToFindVersion;

			// A cached entry is used only while the executable still exists on disk.
			if (_cachedValue.ContainsKey(cacheKey) && File.Exists(utilityExeWithPath))
			{
				return _cachedValue[cacheKey];
			}

			string strippedOutput = string.Empty;
			if (string.IsNullOrEmpty(utilityExeWithPath))
			{
				return strippedOutput;
			}

			try
			{
				ProcessStartInfo startInfo = new ProcessStartInfo(utilityExeWithPath, argumentToFindVersion)
				{
					UseShellExecute = false,           // let us use redirected input/output
					RedirectStandardOutput = true,     // gather output text the way we want
					RedirectStandardError = true,      // gather output text the way we want
					CreateNoWindow = true              // don't show that damn DOS window
				};

				using (Process process = new Process())
				{
					process.StartInfo = startInfo;
					if (process.Start())
					{
						strippedOutput = process.StandardOutput.ReadToEnd();
						// Some tools print their version on stderr. That text is returned but
						// never cached, so the tool runs again on every call.
						if (string.IsNullOrEmpty(strippedOutput))
						{
							strippedOutput = process.StandardError.ReadToEnd();;
						}
						else
						{
							// Only writes take the lock. Concurrent Add calls for the same key can
							// throw, and any such throw ends in the catch below.
							lock (_syncCache)
							{
								_cachedValue.Add(cacheKey, strippedOutput);
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				// Failures are reported but never rethrown; the caller gets an empty string or
				// whatever was read before the failure.
				if (ATServiceProvider.StatusService != null)
				{
					ATServiceProvider.StatusService.ReportStatus(new Status(
						1000,
						StatusSeverity.Error,
						"Failed to Retrieve the Version Information for the utilty " + utilityExeWithPath + " with arguments " + argumentToFindVersion,
						exception.InnerException));
				}
			}

			return strippedOutput;
		}
	}
}
