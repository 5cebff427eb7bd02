/*
 * Adapts a C++ compiler toolchain to the make file generator, exposing both its C and C++
 * compilers along with the linker, assemblers and archiver. The constructor casts the toolchain
 * once and each member reads that field, so all answers come from one toolchain object. Tool
 * getters pass values through unchanged, and display-name and path getters fall back to an empty
 * string when the tool is absent.
 */
using ObvaFen.Extensibility.Toolchain;

using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Build.Framework;

namespace Teltarex.VsIde.AvrStudio.MakeBuilderService
{
	public class CppMakeFileGenerateManager : MakeFileGenerateManager
	{
		/// <summary>
		/// Assigned by an as-cast, so it is null if the given toolchain does not implement
		/// ICppCompilerToolchain.
		/// </summary>
		private readonly ICppCompilerToolchain _cppToolchain;

		public CppMakeFileGenerateManager(IToolchain toolchain)
		{
			_cppToolchain = toolchain as ICppCompilerToolchain;
		}

		[DebuggerStepThrough]
		public override ProjectToolchainOptions DeserializeToolchainSettings(string toolchainSettings, string device)
		{
			return _cppToolchain.CreateProjectToolchainOptions(toolchainSettings, device);
		}

		[DebuggerStepThrough]
		public override CCompilerToolInformation GetCCompiler()
		{
			// Unlike the C manager, this returns the toolchain's separate CCompiler member rather
			// than a single Compiler member.
			return _cppToolchain.CCompiler;
		}

		[DebuggerStepThrough]
		public override CppCompilerToolInformation GetCppCompiler()
		{
			return _cppToolchain.CppCompiler;
		}

		[DebuggerStepThrough]
		public override LinkerToolInformation GetLinker()
		{
			return _cppToolchain.Linker;
		}

		[DebuggerStepThrough]
		public override AssemblerToolInformation GetAssemblerInfo()
		{
			return _cppToolchain.Assembler;
		}

		[DebuggerStepThrough]
		public override PreprocessingAssemblerToolInformation GetPreprocessingAssembler()
		{
			return _cppToolchain.PreprocessingAssembler;
		}

		[DebuggerStepThrough]
		public override ArchiverToolInformation GetArchiver()
		{
			return _cppToolchain.Archiver;
		}

		[DebuggerStepThrough]
		public override IEnumerable<BuildActivity> GetCustomActivities(string toolchainSettings, string device)
		{
			// Custom build activities come from the toolchain's provider when one exists;
			// otherwise an empty list is returned, never null.
			var buildInformationProvider = _cppToolchain.GetBuildInformationProvider();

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
			// The tool path is taken from the C++ compiler, not the C compiler, so a toolchain
			// with both reports the C++ compiler's FullPath.
			if (_cppToolchain.CppCompiler != null)
			{
				return _cppToolchain.CppCompiler.FullPath;
			}
			return string.Empty;
		}

		[DebuggerStepThrough]
		public override string GetCCompilerDisplayName()
		{
			if (_cppToolchain.CCompiler != null)
			{
				return _cppToolchain.CCompiler.DisplayName;
			}
			return string.Empty;
		}

		[DebuggerStepThrough]
		public override string GetCppCompilerDisplayName()
		{
			if (_cppToolchain.CppCompiler != null)
			{
				return _cppToolchain.CppCompiler.DisplayName;
			}
			return string.Empty;
		}

		[DebuggerStepThrough]
		public override string GetLinkerDisplayName()
		{
			if (_cppToolchain.Linker != null)
			{
				return _cppToolchain.Linker.DisplayName;
			}
			return string.Empty;
		}

		[DebuggerStepThrough]
		public override string GetArchiverDisplayName()
		{
			if (_cppToolchain.Archiver != null)
			{
				return _cppToolchain.Archiver.DisplayName;
			}
			return string.Empty;
		}

		[DebuggerStepThrough]
		public override string GetAssemblerDisplayName()
		{
			if (_cppToolchain.Assembler != null)
			{
				return _cppToolchain.Assembler.DisplayName;
			}
			return string.Empty;
		}

		[DebuggerStepThrough]
		public override string GetPreprocessingAssemblerDisplayName()
		{
			if (_cppToolchain.PreprocessingAssembler != null)
			{
				return _cppToolchain.PreprocessingAssembler.DisplayName;
			}
			return string.Empty;
		}

		[DebuggerStepThrough]
		public override string GetVersion(string toolName)
		{
			// toolName is ignored, and the toolchain-wide version is returned for any tool.
			return _cppToolchain.Info.Version.ToString();
		}
	}
}
