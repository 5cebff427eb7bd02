/*
 * Builds the tool descriptions for the AVR GNU toolchain. Each internal Create method formats a
 * display name, picks the input file extensions and the output extension, and passes them with the
 * tool path to the inherited generic Create. Every display name comes from one shared format with
 * three slots, filled with the width text, the language text and the tool role. The compiler,
 * linker and archiver methods take an 8-bit flag. The preprocessing assembler and the two
 * assembler methods fix the width themselves.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using ObvaFen.Extensibility.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolInformation
{
	public class AvrGccToolchainComponentFactory : ToolchainComponentFactory
	{
		/// <summary>
		/// Slot 0 is the width text, slot 1 the language and slot 2 the tool role; for example
		/// ("32", "C++", "Linker") gives "AVR32/GNU C++ Linker".
		/// </summary>
		private string displayNameFormat = "AVR{0}/GNU {1} {2}";

		/// <summary>
		/// The 8-bit case returns an empty string, so nothing follows "AVR" ("AVR/GNU …"); any
		/// other case returns "32" ("AVR32/GNU …").
		/// </summary>
		private static string GetBitDescription(bool is8Bit)
		{
			return is8Bit ? string.Empty : "32";
		}

		/// <summary>
		/// Language.C prints through enum ToString as "C"; every other value is shown as "C++".
		/// </summary>
		private static string GetLanguageDescription(Language language)
		{
			return language == Language.C ? language.ToString() : "C++";
		}

		internal CCompilerToolInformation CreateCCompilerInformation(string fullPathToTool, bool is8Bit)
		{
			// The language slot gets Language.C directly; with is8Bit true this gives "AVR/GNU C
			// Compiler", with false "AVR32/GNU C Compiler".
			var displayName = string.Format(displayNameFormat, GetBitDescription(is8Bit), Language.C, "Compiler");
			var fileTypes = new List<string>() { ".c", ".C", ".h" };
			return Create<CCompilerToolInformation>(fullPathToTool, fileTypes, ".o", displayName);
		}

		internal CppCompilerToolInformation CreateCppCompilerInformation(string fullPathToTool, bool is8Bit)
		{
			var displayName = string.Format(displayNameFormat, GetBitDescription(is8Bit), "C++", "Compiler");
			// Lowercase .c and .h are listed next to .cpp, so C sources also match this entry;
			// both compilers declare .o as output.
			var fileTypes = new List<string>() { ".c", ".h", ".cpp", ".CPP" };
			return Create<CppCompilerToolInformation>(fullPathToTool, fileTypes, ".o", displayName);
		}

		internal LinkerToolInformation CreateLinkerInformation(string fullPathToTool, Language language , bool is8Bit)
		{
			var displayName = string.Format(displayNameFormat, GetBitDescription(is8Bit), GetLanguageDescription(language), "Linker");
			// Takes object files and declares .elf as output; for example (Language.CPP, false) is
			// named "AVR32/GNU C++ Linker".
			return Create<LinkerToolInformation>(fullPathToTool, new[] { ".o" }, ".elf", displayName);
		}

		internal ArchiverToolInformation CreateArchiverInformation(string fullPathToTool, Language language, bool is8Bit)
		{
			var displayName = string.Format(displayNameFormat, GetBitDescription(is8Bit), GetLanguageDescription(language), "Archiver");
			var fileTypes = new List<string>() { ".o" };
			// Object files in, .a archive out.
			return Create<ArchiverToolInformation>(fullPathToTool, fileTypes, ".a", displayName);
		}

		internal PreprocessingAssemblerToolInformation CreatePreprocessingAssemblerInformation(string fullPathToTool, Language language)
		{
			// Width is always the 32 form here; for example Language.C gives "AVR32/GNU C
			// Preprocessing Assembler".
			var displayName = string.Format(displayNameFormat, GetBitDescription(false), GetLanguageDescription(language), 
				"Preprocessing Assembler");
            var fileTypes = new List<string>() { ".x", ".X", ".S" };
            // No output extension is declared; an empty string is passed instead.
            return Create<PreprocessingAssemblerToolInformation>(fullPathToTool, fileTypes, string.Empty, displayName);
        }

		internal AssemblerToolInformation Create8AssemblerInformation(string fullPathToTool, Language language)
		{
			// Width is fixed to 8-bit; Language.CPP gives "AVR/GNU C++ Assembler".
			var displayName = string.Format(displayNameFormat, GetBitDescription(true), GetLanguageDescription(language), 
				"Assembler");
			var fileTypes = new List<string>() { ".s", ".S" };
			return Create<AssemblerToolInformation>(fullPathToTool, fileTypes, string.Empty, displayName);
		}

		internal AssemblerToolInformation Create32AssemblerInformation(string fullPathToTool, Language language)
		{
			// Same name pattern as the 8-bit version but with the 32 width.
			var displayName = string.Format(displayNameFormat, GetBitDescription(false), GetLanguageDescription(language),
				"Assembler");
			// Accepts only lowercase .s, while the 8-bit assembler also takes .S.
			var aliases = new List<string>() { ".s" };
			return Create<AssemblerToolInformation>(fullPathToTool, aliases, string.Empty, displayName);
		}
	}
}
