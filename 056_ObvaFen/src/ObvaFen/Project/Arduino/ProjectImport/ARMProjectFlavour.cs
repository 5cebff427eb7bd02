/*
 * Configures a project for ARM-based Arduino boards. SetOptions fills the C, assembler, linker and
 * C++ sections of the shared toolchain options with size-optimised settings that suppress
 * warnings. The file-list and symbol overrides extend what the base flavour collects, and the
 * device headers come from ArduinoDFPFolderCalculator. LinkerFile supplies a -T argument, which is
 * why CustomLinkerFileCommand is switched on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;

namespace ObvaFen.Project.Arduino.ProjectImport
{
	internal sealed class ARMProjectFlavour : ArduinoProjectFlavour
	{
		internal ARMProjectFlavour(IArduinoWizardContext context)
			: base(context)
		{
			// The property has only a getter, so this constructor is the only place it can be set;
			// it is true for every ARM flavour.
			CustomLinkerFileCommand = true;
		}

		internal override bool CustomLinkerFileCommand { get; }
		internal override void SetOptions(ref ProjectToolchainOptions options)
		{
			// Each helper writes only its own section (the linker step also sets the assembler
			// debug level), so the order of these calls does not change the result.
			SetCCompilerOptions(ref options);
			SetAssemberAndLinkerOptions(ref options);
			SetCppCompilerOptions(ref options);
		}

		internal override IEnumerable<string> GetArchitectureSpecificSymbols()
		{
			// USBCON is added for every ARM board. SAMD_SERIES is added only when the build
			// variant name contains "zero", and the match is case-sensitive: a variant named
			// "arduino_zero" gets both symbols, while "Zero" gets only USBCON.
			List<string> symbols = new List<string> { "USBCON"};
			if(context.SelectedBoard.BuildVariant.Name.Contains("zero"))
			{
				symbols.Add("SAMD_SERIES");
			}
			return symbols;
		}

		internal override string ToolchainName
		{
			get
			{
				return "com.Teltarex.ARMGCC.CPP";
			}
		}

		internal override void AddArchitectureSpecificFiles(IList<ArduinoFileCopyInfo> list)
		{
			// Variant headers and variant and core assembly files are collected here, and the
			// variant's .ld files go to a linker_scripts folder. Device headers from the DFP
			// search are appended last; when no device folder is found, nothing more is added.
			list.Add(new ArduinoFileCopyInfo(VARIANT_INC, ArduinoFileType.Header, VariantDir));
			list.Add(new ArduinoFileCopyInfo(VARIANT_SRC, ArduinoFileType.PreprocessingAssembly, VariantDir));
			list.Add(new ArduinoFileCopyInfo(CORE_SRC, ArduinoFileType.PreprocessingAssembly, CoreDir));
			list.Add(new ArduinoFileCopyInfo("linker_scripts", ArduinoFileType.LinkerScript, VariantDir));
			GetDFPFiles().ToList().ForEach(x => list.Add(x));
		}

		private IEnumerable<ArduinoFileCopyInfo> GetDFPFiles()
		{
			return ArduinoDFPFolderCalculator.Calculate(context.SelectedBoard.InstalledPath, context.ArduinoIdeBaseDirectory);
		}

		private void SetCppCompilerOptions(ref ProjectToolchainOptions options)
		{
			CppCompilerOptions arm = options.CppCompiler;
			arm.OptimizationLevel = "Optimize for size (-Os)";
			arm.DebugLevel = "Maximum (-g3)";
			arm.MiscellaneousSettings = "-std=gnu++11 --param max-inline-insns-single=500 -nostdlib";
			var otherProperties = arm.OtherProperties;
			// Each value is a one-element list built by List, so both -fno flags travel as one
			// string here, whereas the AVR flavour passes them as two entries.
			otherProperties["armgcccpp.compiler.optimization.OtherFlags"] = List("-fno-threadsafe-statics -fno-exceptions");
			otherProperties["armgcccpp.compiler.optimization.PrepareFunctionsForGarbageCollection"] = List("True");
			otherProperties["armgcccpp.compiler.optimization.PrepareDataForGarbageCollection"] = List("True");
			otherProperties["armgcccpp.compiler.optimization.EnableLongCalls"] = List("False");
			otherProperties["armgcccpp.compiler.warnings.InhibitAllWarnings"] = List("True");
			otherProperties["armgcccpp.compiler.warnings.AllWarnings"] = List("False");
		}

		private void SetAssemberAndLinkerOptions(ref ProjectToolchainOptions options)
		{
			LinkerOptions linker = options.Linker;
			IDictionary<string, IList<string>> linkerProperties = linker.OtherProperties;
			// MiscellaneousSettings is replaced rather than appended to.
			linker.MiscellaneousSettings = GetLinkerFlags();
			linkerProperties["armgcccpp.linker.general.UseNewlibNano"] = List("True");
			linkerProperties["armgcccpp.linker.general.AdditionalSpecs"] = List("Use syscall stubs (--specs=nosys.specs)");
			options.Assembler.DebugLevel = "Default (-Wa,-g)";
		}

		internal override string LinkerFile()
		{
			// Only a board whose Board id is exactly "SAM_ZERO" gets "-Tflash.ld"; every other
			// board gets "-Tflash_without_bootloader.ld".
			string linkerFilePath = "flash_without_bootloader.ld";
			if (context.SelectedBoard.Board == "SAM_ZERO")
			{
				linkerFilePath = "flash.ld";
			}
			return $"-T{linkerFilePath}";
		}

		private string GetLinkerFlags()
		{
			string warnings = "-Wl,--warn-common -Wl,--warn-section-align";
			// string.Join puts one space between the two parts, so the result ends
			// "...-Wl,--unresolved-symbols=report-all -Wl,--warn-common -Wl,--warn-section-align".
			return string.Join(" ", "-Wl,--cref -Os -Wl,--check-sections -Wl,--unresolved-symbols=report-all", warnings);
		}

		private void SetCCompilerOptions(ref ProjectToolchainOptions options)
		{
			CCompilerOptions arm = options.CCompiler;
			arm.OptimizationLevel = "Optimize for size (-Os)";
			arm.DebugLevel = "Maximum (-g3)";
			// Mirrors the C++ settings, using the armgcc key prefix and -std=gnu11 instead of
			// -std=gnu++11.
			arm.MiscellaneousSettings = "-std=gnu11 --param max-inline-insns-single=500 -nostdlib";
			var otherProperties = arm.OtherProperties;
			otherProperties["armgcc.compiler.optimization.PrepareFunctionsForGarbageCollection"] = List("True");
			otherProperties["armgcc.compiler.optimization.PrepareDataForGarbageCollection"] = List("True");
			otherProperties["armgcc.compiler.warnings.InhibitAllWarnings"] = List("True");
			otherProperties["armgcc.compiler.optimization.EnableLongCalls"] = List("False");
			otherProperties["armgcc.compiler.optimization.OtherFlags"] = List("-fno-threadsafe-statics -fno-exceptions");
			otherProperties["armgcc.compiler.warnings.AllWarnings"] = List("False");


		}
	}
}
