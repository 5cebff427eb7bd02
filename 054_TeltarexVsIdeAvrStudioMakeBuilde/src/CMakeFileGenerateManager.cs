/*
 * Adapts a C compiler toolchain to the make file generator by handing out its tools, options and
 * version. The constructor casts the given toolchain once, and every other member reads that
 * stored result, while the C++ members report no compiler. Display-name and path getters return an
 * empty string when the matching tool is absent, and the tool getters return the toolchain's value
 * as is.
 */
using ObvaFen.Extensibility.Toolchain;

using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Build.Framework;

namespace Teltarex.VsIde.AvrStudio.MakeBuilderService
{
	public class CMakeFileGenerateManager : MakeFileGenerateManager
	{
		/// <summary>
		/// Null when the toolchain passed in does not implement ICCompilerToolchain, since it is
		/// assigned with an as-cast.
		/// </summary>
		private readonly ICCompilerToolchain _cToolchain;

		public CMakeFileGenerateManager(IToolchain toolchain)
		{
			_cToolchain = toolchain as ICCompilerToolchain;
		}

		[DebuggerStepThrough]
		public override ProjectToolchainOptions DeserializeToolchainSettings(string toolchainSettings, string device)
		{
			return _cToolchain.CreateProjectToolchainOptions(toolchainSettings, device);
		}

		[DebuggerStepThrough]
		public override CCompilerToolInformation GetCCompiler()
		{
			return _cToolchain.Compiler;
		}

		[DebuggerStepThrough]
		public override CppCompilerToolInformation GetCppCompiler()
		{
			// A C toolchain has no C++ compiler, so callers get null here and an empty display
			// name below.
			return null;
		}

		[DebuggerStepThrough]
		public override LinkerToolInformation GetLinker()
		{
			return _cToolchain.Linker;
		}

		[DebuggerStepThrough]
		public override AssemblerToolInformation GetAssemblerInfo()
		{
			return _cToolchain.Assembler;
		}

		[DebuggerStepThrough]
		public override PreprocessingAssemblerToolInformation GetPreprocessingAssembler()
		{
			return _cToolchain.PreprocessingAssembler;
		}

		[DebuggerStepThrough]
		public override ArchiverToolInformation GetArchiver()
		{
			return _cToolchain.Archiver;
		}

		[DebuggerStepThrough]
		public override IEnumerable<BuildActivity> GetCustomActivities(string toolchainSettings, string device)
		{
			// Without a build information provider the caller gets an empty list rather than null,
			// so it can iterate the result directly.
			var buildInformationProvider = _cToolchain.GetBuildInformationProvider();

			if (buildInformationProvider != null)
			{
				return buildInformationProvider.GetCustomBuildActivities(toolchainSettings, device);
			}

			IEnumerable<BuildActivity> returnValue = new List<BuildActivity>();
			return returnValue;
		}


		[DebuggerStepThrough]
		public override string GetToolNameWithPath()
		{
			// The tool path is the C compiler's full path, or empty when the toolchain has no
			// compiler.
			if (_cToolchain.Compiler != null)
			{
				return _cToolchain.Compiler.FullPath;
			}
			return string.Empty;
		}

		[DebuggerStepThrough]
		public override string GetCCompilerDisplayName()
		{
			if (_cToolchain.Compiler != null)
			{
				return _cToolchain.Compiler.DisplayName;
			}
			return string.Empty;
		}

		[DebuggerStepThrough]
		public override string GetCppCompilerDisplayName()
		{
			return "";
		}

		[DebuggerStepThrough]
		public override string GetLinkerDisplayName()
		{
			if (_cToolchain.Linker != null)
			{
				return _cToolchain.Linker.DisplayName;
			}
			return string.Empty;
		}

		[DebuggerStepThrough]
		public override string GetArchiverDisplayName()
		{
			if (_cToolchain.Archiver != null)
			{
				return _cToolchain.Archiver.DisplayName;
			}
			return string.Empty;
		}

		[DebuggerStepThrough]
		public override string GetAssemblerDisplayName()
		{
			if (_cToolchain.Assembler != null)
			{
				return _cToolchain.Assembler.DisplayName;
			}
			return string.Empty;
		}

		[DebuggerStepThrough]
		public override string GetPreprocessingAssemblerDisplayName()
		{
			if (_cToolchain.PreprocessingAssembler != null)
			{
				return _cToolchain.PreprocessingAssembler.DisplayName;
			}
			return string.Empty;
		}

		[DebuggerStepThrough]
		public override string GetVersion(string toolName)
		{
			// The toolName argument is unused, so every tool reports the toolchain's own version.
			return _cToolchain.Info.Version.ToString();
		}
	}
}
