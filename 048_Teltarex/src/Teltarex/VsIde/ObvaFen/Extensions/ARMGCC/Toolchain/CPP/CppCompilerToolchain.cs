/*
 * Provides the ARM GCC C++ toolchain, exported through MEF as an ICppCompilerToolchain, on top of
 * CompilerToolchainBase. Tool information for the archiver, assembler, compilers, linker and
 * preprocessing assembler comes from a CPPPathsProvider built around this instance. Version and
 * Info are derived from the installed arm-none-eabi-g++.exe. Project option creation combines the
 * C++ XML template provider with the device's default include paths, which this class extends with
 * the toolchain's C++ header folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Extension;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain.Cpp
{
	[Export(typeof(ICppCompilerToolchain))]
	[ExportMetadata("Name", "Teltarex.VsIde.AvrStudio.Project.ArmGccToolchain")]
	public class CppCompilerToolchain : CompilerToolchainBase, ICppCompilerToolchain
	{
		public CppCompilerToolchain()
		{
		}

		internal CppCompilerToolchain(IPackagesLocator locator)
			: base(locator)
		{
		}

		/// <summary>
		/// Each of these properties builds a fresh CPPPathsProvider on every access, so no tool
		/// information is cached here.
		/// </summary>
		public ArchiverToolInformation Archiver => new CPPPathsProvider(this).ArchiverToolInformation;

		public AssemblerToolInformation Assembler => new CPPPathsProvider(this).AssemblerToolInformation;

		public CCompilerToolInformation CCompiler => new CPPPathsProvider(this).CCompilerToolInformation;

		public CppCompilerToolInformation CppCompiler => new CPPPathsProvider(this).CppCompilerToolInformation;

		public LinkerToolInformation Linker => new CPPPathsProvider(this).LinkerToolInformation;

		public PreprocessingAssemblerToolInformation PreprocessingAssembler => new CPPPathsProvider(this).PreprocessingAssemblerToolInformation;

		/// <summary>
		/// The version is read again on every call from the g++ executable that GetToolFullPath
		/// locates, and Info passes this value on.
		/// </summary>
		public override Version Version => GetVersion(GetToolFullPath("arm-none-eabi-g++.exe"));

		public override ToolchainInfo Info => new ToolchainInfo("com.Teltarex.ARMGCC.CPP", Version, Platforms.ARM, Language.CPP, "Teltarex ARM 32-Bit (CPP language)", "GCC");

		public ProjectToolchainOptions CreateProjectToolchainOptions(string toolchainSettings, string deviceName)
		{
			var cppProvider = new CppToolchainOptionsXmlTemplateProvider();
			return ArmGccDeserializeToolchainSettingsHelper.GetAsToolchainSettings(toolchainSettings, deviceName, Info.Language, cppProvider, this, GetDefaultIncludePaths(deviceName), _package.Name);
		}

		internal override IList<string> GetDefaultIncludePaths(string deviceName)
		{
			IList<string> defaultIncludePaths = base.GetDefaultIncludePaths(deviceName);
			string text = PackageInfo.BasePath;
			// Separators are unified and a trailing backslash is removed so that GetDirectoryName
			// returns the parent of the base path rather than the base path itself. For example,
			// "C:/tc/bin/" becomes "C:\tc\bin", whose parent "C:\tc" yields
			// "C:\tc\arm-none-eabi\include\c++".
			text = text.Replace("/", "\\");
			if (text.EndsWith("\\"))
			{
				text = text.Remove(text.Length - 1, 1);
			}
			string directoryName = System.IO.Path.GetDirectoryName(text);
			if (directoryName != null)
			{
				directoryName = System.IO.Path.Combine(directoryName, "arm-none-eabi\\include\\c++");
				string directoryName2 = directoryName;
				// The first subdirectory under that folder is taken. If the folder is missing, the
				// folder path itself is added instead. If the folder exists but has no
				// subdirectories, FirstOrDefault yields null, and null is added as is.
				try
				{
					directoryName2 = Directory.EnumerateDirectories(directoryName).FirstOrDefault();
				}
				catch (DirectoryNotFoundException)
				{
				}
				defaultIncludePaths.Add(directoryName2);
			}
			return defaultIncludePaths;
		}

		public override IToolchainOptionsControlProvider GetToolchainOptionsControlProvider()
		{
			return new global::ObvaFen.Library.Toolchain.ToolchainOptionsControlProvider
			{
				TemplateProvider = new CppToolchainOptionsXmlTemplateProvider(),
				HelpF1Keyword = "Teltarex.VsIde.AvrStudio.Project.ARMGCCToolchainSettingsEditorControl"
			};
		}

		public string GetToolVersion(string toolName)
		{
			string toolPath = PackageInfo.BasePath;
			string toolVersion = string.Empty;
			// Only the four names below are recognised, given without ".exe", and any other name
			// returns an empty string. Their paths are built directly from PackageInfo.BasePath
			// rather than through GetToolFullPath.
			switch (toolName + ".exe")
			{
				case "arm-none-eabi-gcc.exe":
					toolVersion = ToolchainUtilityHelper.GetToolVersionCompleteString(System.IO.Path.Combine(toolPath, "arm-none-eabi-gcc.exe"));
					break;
				case "arm-none-eabi-g++.exe":
					toolVersion = ToolchainUtilityHelper.GetToolVersionCompleteString(System.IO.Path.Combine(toolPath, "arm-none-eabi-g++.exe"));
					break;
				case "arm-none-eabi-as.exe":
					toolVersion = ToolchainUtilityHelper.GetToolVersionCompleteString(System.IO.Path.Combine(toolPath, "arm-none-eabi-as.exe"));
					break;
				case "arm-none-eabi-ar.exe":
					toolVersion = ToolchainUtilityHelper.GetToolVersionCompleteString(System.IO.Path.Combine(toolPath, "arm-none-eabi-ar.exe"));
					break;
			}
			return toolVersion;
		}
	}
}
