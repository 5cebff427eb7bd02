/*
 * Static helpers that the live-watch views use to reach Visual Studio and the debug target.
 * Project-file properties are read and written through the startup project's build property
 * storage, which is found by the project's unique name from the solution build. Debugger
 * expressions are expanded into child member names, and trace addresses are mapped to source
 * locations and opened in the editor. Format suffixes and hex strings are converted for value
 * display. Each method fetches its own services, so no state is kept between calls.
 */
namespace DalmeRio.LiveWatch
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using ObvaFen.Framework;
	using ObvaFen.Services;
	using Teltarex.VsIde.AvrStudio.Services.TargetService;
	using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
	using EnvDTE;
	using EnvDTE80;
	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.Shell.Interop;

	public static class Helpers
	{
		/// <summary>
		/// Returns the startup project's unique name, or an empty string when there is no solution
		/// build, no startup list, or more than one startup project.
		/// </summary>
		public static string GetStartupProjectName()
		{
			DTE dte = ShellServices.DTE();
			string startupProject = string.Empty;
			SolutionBuild solutionBuild = dte.Solution.SolutionBuild;
			if (solutionBuild == null || solutionBuild.StartupProjects == null)
			{
				return startupProject;
			}

			// With zero entries the aggregation yields the empty seed; with one entry it yields
			// that name, e.g. {"Proj"} becomes "Proj".
			if (((Array)solutionBuild.StartupProjects).GetLength(0) <= 1)
			{
				return System.Linq.Enumerable.Aggregate(((Array)solutionBuild.StartupProjects).Cast<string>(), startupProject, (current, el) => current + el);
			}

			return startupProject;
		}

		/// <summary>
		/// Writes a property into the startup project's file and returns true once the write call
		/// is made; a missing service, a missing startup project or a failed project lookup returns
		/// false instead.
		/// </summary>
		public static bool SetProjectFileProperty(string property, string userValue, bool isConfigSpecific = false, string configName = null)
		{
			DTE dte = (DTE)Package.GetGlobalService(typeof(DTE));
			if (dte == null)
			{
				return false;
			}

			Project project;
			string startupProject = GetStartupProjectName();
			if (string.Empty == startupProject)
			{
				return false;
			}

			try
			{
				// Projects.Item throws when the name is not found; the project is needed only to
				// read the active configuration below.
				project = dte.Solution.Projects.Item(startupProject);
			}
			catch (Exception)
			{
				return false;
			}

			IVsSolution ivsSolution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
			if (ivsSolution == null)
			{
				return false;
			}

			ivsSolution.GetProjectOfUniqueName(startupProject, out IVsHierarchy hierarchy);
			IVsBuildPropertyStorage buildPropertyStorage = hierarchy as IVsBuildPropertyStorage;
			if (buildPropertyStorage == null)
			{
				return false;
			}

			// A null configuration name stores the property for all configurations; a
			// config-specific write with no name falls back to the active configuration.
			if (!isConfigSpecific)
			{
				configName = null;
			}
			else if (configName == null)
			{
				configName = project.ConfigurationManager.ActiveConfiguration.ConfigurationName;
			}

			buildPropertyStorage.SetPropertyValue(property, configName, (uint)_PersistStorageType.PST_PROJECT_FILE, userValue);
			return true;
		}

		/// <summary>
		/// Reads a property from the startup project's file with no configuration. A missing DTE,
		/// solution build or startup project gives an empty string, while a missing storage, a null
		/// value or a thrown read gives defaultvalue.
		/// </summary>
		public static string GetProjectFileProperty(string property, string defaultvalue)
		{
			DTE dte = (DTE)Package.GetGlobalService(typeof(DTE));
			if (dte == null)
			{
				return string.Empty;
			}

			SolutionBuild solutionBuild = dte.Solution.SolutionBuild;
			if (solutionBuild == null)
			{
				return string.Empty;
			}

			if (solutionBuild.StartupProjects == null)
			{
				return string.Empty;
			}

			// Unlike GetStartupProjectName, every startup name is joined here, whatever their
			// count.
			string startupProject = System.Linq.Enumerable.Aggregate(((Array)solutionBuild.StartupProjects).Cast<string>(), string.Empty, (current, el) => current + el);
			if (string.Empty == startupProject)
			{
				return string.Empty;
			}

			IVsSolution ivsSolution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
			if (ivsSolution != null)
			{
				ivsSolution.GetProjectOfUniqueName(startupProject, out IVsHierarchy hierarchy);
				IVsBuildPropertyStorage buildPropertyStorage = hierarchy as IVsBuildPropertyStorage;
				try
				{
					if (buildPropertyStorage != null)
					{
						buildPropertyStorage.GetPropertyValue(property, null, (uint)_PersistStorageType.PST_PROJECT_FILE, out string value);
						return value ?? defaultvalue;
					}
				}
				catch (Exception)
				{
					return defaultvalue;
				}
			}

			return defaultvalue;
		}

		/// <summary>
		/// True for member access with '.' or pointer access with '-&gt;', e.g. "rec.x" or
		/// "p-&gt;x"; a plain name such as "count" gives false.
		/// </summary>
		public static bool DoesExpressionContainScope(string variable)
		{
			return variable.Contains('.') || variable.Contains("->");
		}

		/// <summary>
		/// Lists the child names the debugger reports for an expression, data members first and
		/// then collection elements. Throws when the text has no scope operator, and returns an
		/// empty list when DTE or its debugger is unavailable.
		/// </summary>
		public static IEnumerable<string> GetScopeVariables(string variable)
		{
			if (!DoesExpressionContainScope(variable))
			{
				throw new ArgumentException("No scope operator in variable " + variable);
			}

			List<string> subvariables = new List<string>();
			DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
			if (dte == null || dte.Debugger == null)
			{
				return subvariables;
			}

			// Trailing dots are removed, so a partly typed "rec." is evaluated as "rec"; the same
			// expression is evaluated again below for its collection.
			Expressions expressions = dte.Debugger.GetExpression(variable.TrimEnd('.'), false, -1).DataMembers;
			if (expressions != null)
			{
				subvariables = expressions.Cast<EnvDTE.Expression>().Select(name => name.Name).ToList();
			}

			Expressions collection = dte.Debugger.GetExpression(variable.TrimEnd('.'), false, -1).Collection;
			if (collection != null)
			{
				subvariables.AddRange(collection.Cast<EnvDTE.Expression>().Select(name => name.Name).ToList());
			}

			return subvariables;
		}

		/// <summary>
		/// Go to source from a given list of source positions
		/// </summary>
		/// <param name="locations">List of source code locations</param>
		/// <exception cref="System.ArgumentNullException">locations cannot be null or empty</exception>
		public static void ShowSource(List<CodeLocation> locations)
		{
			if (locations == null || !locations.Any())
			{
				throw new ArgumentNullException(nameof(locations));
			}

			// Only the first location is opened; its start and end lines are each lowered by two
			// and its columns are passed unchanged.
			FileOpenHelper.OpenFileWithSelection(locations[0].File, locations[0].SLine - 2, locations[0].ELine - 2, locations[0].SCol, locations[0].ECol);
		}

		/// <summary>
		/// Picks a display format from the text after the first delimiter, e.g. "count,x" with ","
		/// gives Hexadecimalinteger. Text without the delimiter, or an unknown suffix, gives None;
		/// pieces after the second are ignored, and matching is case-sensitive apart from x and X.
		/// </summary>
		public static FormatSpecifiers TraceDataFormatter(string variables, string delimiter)
		{
			FormatSpecifiers format = FormatSpecifiers.None;
			string[] arrvariable = variables.Split(new string[] { delimiter }, StringSplitOptions.None);
			if (arrvariable.Length > 1)
			{
				switch (arrvariable[1])
				{
				case "d": case "i":
					format = FormatSpecifiers.Signeddecimalinteger;
					break;
				case "u":
					format = FormatSpecifiers.Usigneddecimalinteger;
					break;
				case "b":
					format = FormatSpecifiers.Unsignedbinarynumber;
					break;
				case "x": case "X":
					format = FormatSpecifiers.Hexadecimalinteger;
					break;
				case "s":
					format = FormatSpecifiers.Streng;
					break;
				case "e":
					format = FormatSpecifiers.Signedscientificnotation;
					break;
				case "f":
					format = FormatSpecifiers.Signedfloatingpoint;
					break;
				case "c":
					format = FormatSpecifiers.Singlechar;
					break;
				default:
					format = FormatSpecifiers.None;
					break;
				}
			}

			return format;
		}

		/// <summary>
		/// Get the locations of source code from address of the instruction
		/// </summary>
		/// <returns>List of CodeLocation</returns>
		/// <param name="target">Target</param>
		/// <param name="address">an address to the source code line</param>
		public static List<CodeLocation> GetCodeLocationFromAddress(Target target, ulong address)
		{
			List<CodeLocation> sourceLocations = new List<CodeLocation>();
			if (target == null)
			{
				return sourceLocations;
			}

			// The start and end addresses are the same, so only the code at that one address is
			// looked up; the out list replaces the empty one.
			target.LineNumbersProxy.MapAddressToSourceCode(target.ProcessesContextid, address, address, out sourceLocations);
			return sourceLocations;
		}

		/// <summary>
		/// Converts HEX string to byte array
		/// </summary>
		/// <param name="hexString">hex string to convert</param>
		/// <param name="islittleendian">true if 'hexString' is in Littleendian format</param>
		/// <returns>byte array converted from the hex string</returns>
		public static byte[] ConvertHexStringToByteArray(string hexString, bool islittleendian)
		{
			// Each pair of hex digits forms one byte, so an odd length cannot be split evenly.
			if (hexString.Length % 2 != 0)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The binary key cannot have an odd number of digits: {0}", hexString));
			}

			byte[] bytes = new byte[hexString.Length / 2];
			// With islittleendian set, the bytes keep the string's order: "A1B2" gives {0xA1,
			// 0xB2}.
			if (islittleendian)
			{
				int null_count = 0;
				for (int i = 0; i < bytes.Length; i++)
				{
					string hex = hexString.Substring(i * 2, 2);
					bytes[null_count] = byte.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
					null_count++;
				}
			}
			else
			{
				// Otherwise the bytes are filled from the end backwards, so "A1B2" gives {0xB2,
				// 0xA1}.
				int hexcount = hexString.Length / 2;
				for (int i = 0; i < bytes.Length; i++)
				{
					string hex = hexString.Substring(i * 2, 2);
					hexcount--;
					bytes[hexcount] = byte.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
				}
			}

			return bytes;
		}

		/// <summary>
		/// Opens the Tools Options dialog on the page named by the GUID argument; nothing happens
		/// outside Visual Studio, where DTE() returns null.
		/// </summary>
		public static void SetOptions()
		{
			DTE dte = ShellServices.DTE();
			if (dte != null)
			{
				dte.ExecuteCommand("Tools.Options", "57606609-B318-46E4-87F9-D6D6D47C2063");
			}
		}
	}
}
