/*
 * Describes which file extensions count as code and which count as compilable for C and C++ GCC
 * projects. The compilable list is gathered from the input extensions of the toolchain's tools.
 * The toolchain is looked up lazily through the toolchain service, by ToolchainName and
 * ToolchainFlavour. The code list is the language's header extensions followed by that compilable
 * list. The C variant also filters item templates by file name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using System.IO;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
    public class AvrGccCLanguage : AvrGccLanguage
    {
        public override bool IsItemTemplateExcluded(string pszTemplateFile)
        {
            // Hides any template whose file name starts with CPPFile, so C projects do not offer
            // those templates.
            return Path.GetFileName(pszTemplateFile).StartsWith("CPPFile");
        }

        public override Language Language => Language.C;

        protected override IEnumerable<string> GetLanguageSpecificCodeFileExtensions() => new[] { ".h" };

        protected override IEnumerable<string> GetLanguageSpecificCompilableFileExtensions()
        {
            var extensions = new List<string>();
            if (Toolchain != null)
            {
                // The cast throws InvalidCastException if the resolved toolchain is not a C
                // compiler toolchain.
                var compilerToolchain = (ICCompilerToolchain) Toolchain;
                extensions.AddRange(GetSupportedExtensions(compilerToolchain.Compiler));
                extensions.AddRange(GetSupportedExtensions(compilerToolchain.Assembler));
                extensions.AddRange(GetSupportedExtensions(compilerToolchain.PreprocessingAssembler));
            }
            return extensions;
        }
    }
    
    class AvrGccCppLanguage : AvrGccLanguage
    {
        public override bool IsItemTemplateExcluded(string pszTemplateFile)
        {
            return false;
        }

        public override Language Language => Language.CPP;

        protected override IEnumerable<string> GetLanguageSpecificCodeFileExtensions() => new[] {".hpp",".h"};

        protected override IEnumerable<string> GetLanguageSpecificCompilableFileExtensions()
        {
            var extensions = new List<string>();
            if (Toolchain != null)
            {
                // Here the toolchain must be a C++ compiler toolchain, and both its C++ and C
                // compilers contribute extensions.
                var compilerToolchain = (ICppCompilerToolchain) Toolchain;
                extensions.AddRange(GetSupportedExtensions(compilerToolchain.CppCompiler));
                extensions.AddRange(GetSupportedExtensions(compilerToolchain.CCompiler));
                extensions.AddRange(GetSupportedExtensions(compilerToolchain.Assembler));
                extensions.AddRange(GetSupportedExtensions(compilerToolchain.PreprocessingAssembler));
            }
            return extensions;
        }
    }

    public abstract class AvrGccLanguage
    {
        public abstract bool IsItemTemplateExcluded(string pszTemplateFile);
        
        private IToolchain _toolchain = null;
 
        public abstract Language Language { get; }
 
        public string ToolchainName { get; set; }
        
        public string ToolchainFlavour { get; set; }
        
        protected IToolchain Toolchain
        {
            get
            {
                // The lookup result is cached once it is non-null, so ToolchainName and
                // ToolchainFlavour must be set before the first access. A null result is looked up
                // again on every access.
                if (_toolchain == null)
                {
                    IToolchainService toolchainService = ATServiceProvider.ToolchainService;
                    _toolchain = toolchainService.GetToolchain(ToolchainName, ToolchainFlavour);
                }

                return _toolchain;
            }
        }
        
        public IEnumerable<string> GetCodeFileExtensions()
        {
            // Duplicates are not removed, so an extension listed as a header that a tool also
            // accepts appears twice.
            return GetLanguageSpecificCodeFileExtensions().Concat(GetLanguageSpecificCompilableFileExtensions());
        }

        public IEnumerable<string> GetCompilableFileExtensions()
        {
            return GetLanguageSpecificCompilableFileExtensions();
        }

        protected virtual IEnumerable<string> GetLanguageSpecificCompilableFileExtensions() => Enumerable.Empty<string>();

        protected virtual IEnumerable<string> GetLanguageSpecificCodeFileExtensions() => Enumerable.Empty<string>();

        protected IEnumerable<string> GetSupportedExtensions(ToolInformation toolInfo) =>
            toolInfo == null ? Enumerable.Empty<string>() : toolInfo.SupportedInputFileExtensions;
    }
}
