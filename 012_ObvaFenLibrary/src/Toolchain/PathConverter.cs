namespace ObvaFen.Library.Toolchain
{
	// System
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text;

	/// <summary>
	/// Represents the converter to convert the long path into short 8.3 
	/// format to avoid property data path issues in project files.
	/// </summary>
	public static class PathConverter
	{
		#region Constants
		/// <summary>
		/// Maximum allowable path length
		/// </summary>
		/// <remarks>
		/// Maximum allowable path length in Command Line for GCC project is around 100
		/// </remarks>
		private const int MaxPath = 100;

		private const string EscapeEmptyWhiteSpace = @"\ ";
		#endregion
		#region Properties

		public const string EmptyWhiteSpace = " ";
		#endregion
		#region Public methods

		/// <summary>
		/// Convert a file name into short version that will fit into Windows APIs.
		/// </summary>
		/// <param name="longPath">The full file name.</param>
		public static string GetShortPath(string longPath)
		{
			// Null and empty input come back unchanged, so callers may pass either without a
			// guard.
			if (string.IsNullOrEmpty(longPath))
			{
				return longPath;
			}
			// Paths shorter than MaxPath (100) go out as given, unescaped; only longer ones are
			// unescaped, normalized and shortened.
			if (longPath.Length < MaxPath)
			{
				return longPath;
			}

			// Spaces escaped as "\ " are turned back into plain spaces first, so the path the
			// Windows API sees names a real file.
			string dirtyPath = NormalizePath(UnEscapeSpaceCharacter(longPath));

			// A bare file name with no directory part is returned as the normalized text without
			// calling the API.
			if (string.IsNullOrEmpty(Path.GetDirectoryName(dirtyPath)))
			{
				return dirtyPath;
			}

			StringBuilder shortPath = new StringBuilder(255);
			// GetShortPathName returns zero on failure, for example when the file does not exist;
			// the buffer holds at most 255 characters.
			int result = SafeNativeMethods.GetShortPathName(dirtyPath, shortPath, shortPath.Capacity);
			string shortFilePath = shortPath.ToString();
			if (string.IsNullOrEmpty(shortFilePath) || result == 0)
			{
				// If normalizing alone brought the path under MaxPath, that shorter form is good
				// enough.
				if (!string.IsNullOrEmpty(dirtyPath) && dirtyPath.Length < MaxPath)
				{
					return dirtyPath;
				}
				result = SafeNativeMethods.GetShortPathName(dirtyPath, shortPath, shortPath.Capacity);
				shortFilePath = shortPath.ToString();
			}

			// Falls back to the normalized long path whenever the short name could not be
			// obtained.
			return (!string.IsNullOrEmpty(shortFilePath) && result != 0) ? shortFilePath : dirtyPath;
		}

		//simplify path by resolving the "." and ".." segments in it
		public static string NormalizePath(string original)
		{
			// Both separator kinds are split on, so "a/b\c" gives three segments.
			var path = new List<string>(
				original.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }));
			var stack = new Stack<string>();
			// Leading ".." segments cannot be resolved and are skipped here, then put back in
			// front below. Example: "../x/./y/../z" becomes "..\x\z".
			foreach (var part in path.SkipWhile(part => part == ".."))
			{
				if (part == ".")
				{
					continue;
				}

				if (part == "..")
				{
					// A ".." with nothing left to remove is dropped rather than climbing above the
					// start.
					if (stack.Count != 0)
					{
						stack.Pop();
					}
				}
				else
				{
					stack.Push(part);
				}
			}

			string start = string.Join(Path.DirectorySeparatorChar.ToString(), path.TakeWhile(part => part == ".."));
			// The stack yields segments newest first, so Reverse restores their original order.
			string end = string.Join(Path.DirectorySeparatorChar.ToString(), stack.Reverse().ToArray());
			return Path.Combine(start, end);
		}

		private static string UnEscapeSpaceCharacter(string stringToUnEscape)
		{
			return (!string.IsNullOrEmpty(stringToUnEscape)) ? stringToUnEscape.Replace(EscapeEmptyWhiteSpace, PathConverter.EmptyWhiteSpace) : stringToUnEscape;
		}

		#endregion
	}
}
