/*
 * Builds make command-line arguments for build, clean, rebuild and single-file compile from values
 * fixed at construction. Every command goes through GetCommandLine, which prefixes -C with the
 * directory and -f with the makefile when a makefile name is set, and otherwise emits the target
 * alone. A force flag appends --always-make to build and compile targets only.
 */
namespace ObvaFen.Library.Build
{
	using System.Globalization;
	using static ObvaFen.Library.Resources;
	using ObvaFen.Services;

	public class MakeFileCommandLineGenerator : IBuildCommandLineGenerator
	{
		private const string CommandFormatWithPaths = "-C \"{0}\" -f \"{1}\" {2}";

		private const string CommandFormatWithoutPaths = "{0}";

		private const string CleanCommandTarget = "clean";

		/// <summary>
		/// The leading space separates the flag from the target it is appended to.
		/// </summary>
		private const string UnconditionalBuild = " --always-make";

		private readonly string _makeFileName;
		private readonly string _targetName;
		private readonly string _fileList;
		private readonly string _makeFileDirectoryName;
		private readonly bool _forceRecompile;
		private readonly string _cleanTarget;
		private readonly string _buildTarget;

		/// <summary>
		/// No clean target is stored here, so clean and rebuild fall back to the target "clean".
		/// </summary>
		public MakeFileCommandLineGenerator(string makeFileDirectoryName, string makeFileName, string targetName, string fileList, bool forceRecompile)
		{
			this._makeFileDirectoryName = makeFileDirectoryName;
			this._makeFileName = makeFileName;
			this._targetName = targetName;
			this._fileList = fileList;
			this._forceRecompile = forceRecompile;
		}

		public MakeFileCommandLineGenerator(string makeFileDirectoryName, string makeFileName, string targetName, string fileList)
			: this(makeFileDirectoryName, makeFileName, targetName, fileList, false)
		{
		}

		public MakeFileCommandLineGenerator(string makeFileDirectoryName, string makeFileName, string buildTarget, string cleanTarget, string fileList, bool forceRecompile)
		{
			this._makeFileDirectoryName = makeFileDirectoryName;
			this._makeFileName = makeFileName;
			this._targetName = this._buildTarget = buildTarget;
			this._cleanTarget = cleanTarget;
			this._fileList = fileList;
			this._forceRecompile = forceRecompile;
		}

		/// <summary>
		/// Empty unless forcing, so the result can be appended to a target unconditionally.
		/// </summary>
		private string CheckForceReCompile()
		{
			if (!this._forceRecompile)
			{
				return string.Empty;
			}

			return UnconditionalBuild;
		}

		public string GetBuildCommandLine()
		{
			return this.GetCommandLine(this._targetName + this.CheckForceReCompile());
		}

		public string GetCleanCommandLine()
		{
			return this.GetCommandLine(string.IsNullOrEmpty(this._cleanTarget) ? CleanCommandTarget : this._cleanTarget);
		}

		/// <summary>
		/// E.g. no clean target and target "all" give "clean all"; force is not applied here.
		/// </summary>
		public string GetRebuildCommandLine()
		{
			return this.GetCommandLine((string.IsNullOrEmpty(this._cleanTarget) ? CleanCommandTarget : this._cleanTarget) + " " + this._targetName);
		}

		/// <summary>
		/// An empty file list yields an empty string rather than a bare make invocation.
		/// </summary>
		public string GetCompileCommandLine()
		{
			if (string.IsNullOrEmpty(this._fileList))
			{
				return string.Empty;
			}

			return this.GetCommandLine(this._fileList + this.CheckForceReCompile());
		}

		/// <summary>
		/// E.g. directory "C:\p", makefile "Makefile", target "all --always-make" gives -C "C:\p"
		/// -f "Makefile" all --always-make. Trim drops the trailing space when the target is empty.
		/// </summary>
		private string GetCommandLine(string currentTarget)
		{
			if (string.IsNullOrEmpty(this._makeFileName))
			{
				return string.Format(CultureInfo.InvariantCulture, CommandFormatWithoutPaths, currentTarget).Trim();
			}

			return string.Format(
				CultureInfo.InvariantCulture,
				CommandFormatWithPaths,
				this._makeFileDirectoryName,
				this._makeFileName,
				currentTarget).Trim();
		}
	}
}
