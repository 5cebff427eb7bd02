/*
 * Configures a project for AVR-based Arduino boards. AddArchitectureSpecificFiles walks the
 * selected build variant and its chain of Dependency variants, copying headers from each variant
 * in the chain. SetOptions sets size-optimised compiler, linker and assembler options that
 * suppress warnings, then appends the -std flag read from the IDE's platform.txt.
 * CustomLinkerFileCommand is never assigned, so it stays false and LinkerFile keeps the base empty
 * result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Arduino.IDE.Board.Service;
using ObvaFen.Extensibility.Toolchain;

namespace ObvaFen.Project.Arduino.ProjectImport
{
	internal sealed class AVRProjectFlavour : ArduinoProjectFlavour
	{
		internal AVRProjectFlavour(IArduinoWizardContext context)
			: base(context)
		{
			// The property has only a getter, so it can only be set in the constructor.
			ToolchainName = "com.Teltarex.AVRGCC8.CPP";
		}

		internal override string ToolchainName { get; }

		internal override bool CustomLinkerFileCommand { get; }

		internal override void AddArchitectureSpecificFiles(IList<ArduinoFileCopyInfo> list)
		{
			ArduinoBoard board = context.SelectedBoard;
			ArduinoBuildVariant variant = board.BuildVariant;

			Action<string> transitiveFileAdder = (string name) =>
			{
				// Each variant gets its own destination: a variant named mega goes to
				// include\variants\mega\ (with a trailing separator) from
				// InstalledPath\variants\mega.
				string destinationPath = string.Join(string.Empty, VARIANT_INC, name, Path.DirectorySeparatorChar);
				list.Add(new ArduinoFileCopyInfo(destinationPath, ArduinoFileType.Header, Path.Combine(board.InstalledPath, "variants", name)));
			};
			Transitivize(transitiveFileAdder);
		}

		private void Transitivize(Action<string> action)
		{
			// The walk starts at the selected variant and follows Dependency until it reaches
			// null, so the selected variant is handled first and a variant without a dependency
			// yields a single call.
			for (ArduinoBuildVariant currentVariant = context.SelectedBoard.BuildVariant; currentVariant != null; currentVariant = currentVariant.Dependency)
			{
				string name = currentVariant.Name;
				action.Invoke(name);
			}
		}

		internal override void SetOptions(ref ProjectToolchainOptions options)
		{
			CCompilerOptions c = options.CCompiler;
			c.OptimizationLevel = "Optimize for size (-Os)";
			// Unlike the ARM flavour, the two -fno flags are separate list entries.
			c.OtherProperties["avrgcc.compiler.optimization.OtherFlags"] = List("-fno-threadsafe-statics", "-fno-exceptions");
			c.OtherProperties["avrgcc.compiler.optimization.DebugLevel"] = List("Default (-g2)");
			c.OtherProperties["avrgcc.compiler.warnings.InhibitAllWarnings"] = List("True");
			c.OtherProperties["avrgcc.compiler.warnings.AllWarnings"] = List("False");
			// A flag found in platform.txt is appended after any existing MiscellaneousSettings
			// with one space, or used alone when the settings are empty. An empty result leaves
			// the settings untouched.
			string toolOption = getFlags("compiler.c.flags");
			if (toolOption != string.Empty)
			{
				if (c.MiscellaneousSettings != string.Empty)
				{
					c.MiscellaneousSettings = string.Format("{0} {1}", c.MiscellaneousSettings, toolOption);
				}
				else
				{
					c.MiscellaneousSettings = toolOption;
				}
			}

			LinkerOptions linker = options.Linker;
			linker.OtherProperties["avrgcc.linker.miscellaneous.LinkerFlags"] = List("-Os");
			linker.OtherProperties["avrgcccpp.linker.miscellaneous.LinkerFlags"] = List("-Os");

			InlineAssemblerOptions assembler = options.Assembler;
			assembler.OtherProperties["avrgcc.assembler.debugging.DebugLevel"] = List("Default (-Wa,-g)");
			assembler.OtherProperties["avrgcccpp.assembler.debugging.DebugLevel"] = List("Default (-Wa,-g)");

			CppCompilerOptions cPlusPlus = options.CppCompiler;
			cPlusPlus.OptimizationLevel = "Optimize for size (-Os)";
			cPlusPlus.OtherProperties["avrgcccpp.compiler.optimization.OtherFlags"] = List("-fno-threadsafe-statics", "-fno-exceptions");
			cPlusPlus.OtherProperties["avrgcccpp.compiler.optimization.DebugLevel"] = List("Default (-g2)");
			cPlusPlus.OtherProperties["avrgcccpp.compiler.warnings.InhibitAllWarnings"] = List("True");
			cPlusPlus.OtherProperties["avrgcccpp.compiler.warnings.AllWarnings"] = List("False");
			string toolOption2 = getFlags("compiler.cpp.flags");
			if (toolOption2 != string.Empty)
			{
				if (cPlusPlus.MiscellaneousSettings != string.Empty)
				{
					cPlusPlus.MiscellaneousSettings = string.Format("{0} {1}", cPlusPlus.MiscellaneousSettings, toolOption2);
				}
				else
				{
					cPlusPlus.MiscellaneousSettings = toolOption2;
				}
			}
		}

		private string getFlags(string key)
		{
			//Read flags from platform.txt file
			string platformFile = Path.Combine(context.ArduinoIdeBaseDirectory, "hardware", "arduino", "avr", "platform.txt");
			if (!File.Exists(platformFile))
			{
				return string.Empty;
			}
			// Each line starting with the key is reduced to its -std=gnu token, and only the first
			// such line counts. For "compiler.c.flags=-c -g -Os -std=gnu11 -ffunction-sections"
			// the result is "-std=gnu11". If that first line has no such token, the result is
			// empty even when a later line has one.
			IEnumerable<string> matchingLines = File.ReadAllLines(platformFile).Where(line => line != null & line.StartsWith(key)).Select(line => getFlag(line, "-std=gnu"));
			string flag = string.Empty;
			if (matchingLines != null & matchingLines.Count() != 0)
			{
				flag = matchingLines.First();
			}
			return flag;
			
		}
		private string getFlag(string line, string key)
		{
			if (line == null)
			{
				return string.Empty;
			}
			// Splits on single spaces and returns the first token containing the key, or an empty
			// string when no token does.
			IEnumerable<string> matchingFlags = line.Split(' ').Where(f => f.Contains(key));
			string flag = string.Empty;
			if (matchingFlags != null & matchingFlags.Count() != 0)
			{
				flag = matchingFlags.First();
			}
			return flag;
		}
	}
}
