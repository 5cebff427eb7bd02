/*
 * Builds the XC8 project-property XML from a project's toolchain options.
 * GetToolchainSettingsAsXml loads a property set through the template provider. It then passes
 * that one ToolchainProperties object through the common, C compiler, linker, assembler and
 * archiver populate methods, in that order. Finally it asks ToolchainProjectPropertyManager to
 * render the modified XML. Every populate step writes keys into the same object, so when two steps
 * write the same key, the later step's value is the one that reaches the XML.
 */
using System.Collections.Generic;
using ObvaFen.Extensibility;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;

namespace XC8ToolchainOptions.C.ToolchainOptionsUtility
{
    /// <summary>
    /// Holds no fields; each call works only on the ToolchainProperties passed in.
    /// </summary>
    class XC8ToolchainOptionsSerializer
    {
        /// <summary>
        /// The same template provider both supplies the starting properties and renders the result.
        /// Any key no step writes keeps its value from that starting set.
        /// </summary>
        internal string GetToolchainSettingsAsXml(ProjectToolchainOptions settings, Language language, IToolchainOptionsXmlTemplateProvider _templateProvider)
        {
            ToolchainProperties toolchainProperties = ObvaFen.Library.Toolchain.ToolchainProjectPropertyManager.GetProjectProperties(_templateProvider);
            // Common options go in first, so a tool section that writes one of the same keys
            // replaces the common value.
            PopulateCommonSettings(ref toolchainProperties, settings.CommonOptions, language);
            PopulateCCompilerSettings(ref toolchainProperties, settings.CCompiler, language);
            PopulateLinkerSettings(ref toolchainProperties, settings.Linker, language);
            PopulateAssemblerSettings(ref toolchainProperties, settings.Assembler, language);
            PopulateArchiverSettings(ref toolchainProperties, settings.Archiver, language);
            return ToolchainProjectPropertyManager.GetModifiedPropertyXml(toolchainProperties, _templateProvider);
        }

        internal void PopulateCommonSettings(ref ToolchainProperties toolchainProperties, IDictionary<string, List<string>> commonOptions, Language language)
        {
            // Each entry is copied by key, replacing any starting value. An empty dictionary
            // leaves the properties as loaded.
            foreach (var option in commonOptions)
            {
                    toolchainProperties.Properties[option.Key] = option.Value;  
            }
        }

        internal void PopulateCCompilerSettings(ref ToolchainProperties toolchainProperties, CCompilerOptions compSettings, Language language)
        {
            // These keys come from XC8ToolchainProjectPropertyNames under the compiler prefix.
            toolchainProperties.SetProperty(XC8ToolchainProjectPropertyNames.IncludePath, compSettings.IncludePaths);
            toolchainProperties.SetProperty(XC8ToolchainProjectPropertyNames.UndefSymbol, compSettings.SymbolUndefines);
            toolchainProperties.SetProperty(XC8ToolchainProjectPropertyNames.DefSymbol, compSettings.SymbolDefines);
            toolchainProperties.SetProperty(XC8ToolchainProjectPropertyNames.DebugLevel, compSettings.DebugLevel);
            toolchainProperties.SetProperty(XC8ToolchainProjectPropertyNames.Optimization, compSettings.OptimizationLevel);
            // Booleans are stored as the strings from bool.TrueString and bool.FalseString, so
            // WarningsAsErrors = true writes "True" and false writes "False".
            toolchainProperties.SetProperty(XC8ToolchainProjectPropertyNames.WarningsAsErrors, compSettings.WarningsAsErrors ? bool.TrueString : bool.FalseString);
            toolchainProperties.SetProperty(XC8ToolchainProjectPropertyNames.Verbose, compSettings.Verbose ? bool.TrueString : bool.FalseString);
            toolchainProperties.SetProperty(XC8ToolchainProjectPropertyNames.Miscellaneous, compSettings.MiscellaneousSettings);
            // OtherProperties are applied after the named settings. An entry whose key equals
            // IncludePath, for example, replaces the include paths set above.
            foreach (var kvp in compSettings.OtherProperties)
            {
                toolchainProperties.Properties[kvp.Key] = kvp.Value;
            }
        }

        internal void PopulateLinkerSettings(ref ToolchainProperties toolchainProperties, LinkerOptions linkerSettings, Language language)
        {
            toolchainProperties.SetProperty(XC8ToolchainProjectPropertyNames.Libraries, linkerSettings.Libraries);
            toolchainProperties.SetProperty(XC8ToolchainProjectPropertyNames.LibrarySearchPaths, linkerSettings.LibrarySearchPaths);

            // Each listed linker key is copied only when OtherProperties holds it; a missing key
            // leaves the starting value alone. These literals equal constants in
            // XC8ToolchainProjectPropertyNames; UseVprintfLibrary, for example, is
            // EnablePrintfSupport.
            IList<string> tempList;
            if (linkerSettings.OtherProperties.TryGetValue("com.norvador.xc8.linker.general.DoNotUseDefaultLibraries", out tempList))
            {
                toolchainProperties.SetProperty("com.norvador.xc8.linker.general.DoNotUseDefaultLibraries", tempList);
            }
            if (linkerSettings.OtherProperties.TryGetValue("com.norvador.xc8.linker.optimization.GarbageCollectUnusedSections", out tempList))
            {
                toolchainProperties.SetProperty("com.norvador.xc8.linker.optimization.GarbageCollectUnusedSections", tempList);
            }
            if (linkerSettings.OtherProperties.TryGetValue("com.norvador.xc8.linker.general.GenerateMAPFile", out tempList))
            {
                toolchainProperties.SetProperty("com.norvador.xc8.linker.general.GenerateMAPFile", tempList);
            }
            if (linkerSettings.OtherProperties.TryGetValue("com.norvador.xc8.linker.general.UseVprintfLibrary", out tempList))
            {
                toolchainProperties.SetProperty("com.norvador.xc8.linker.general.UseVprintfLibrary", tempList);
            }
            if (linkerSettings.OtherProperties.TryGetValue("com.norvador.xc8.linker.optimization.RelaxBranches", out tempList))
            {
                toolchainProperties.SetProperty("com.norvador.xc8.linker.optimization.RelaxBranches", tempList);
            }
            if (linkerSettings.OtherProperties.TryGetValue("com.norvador.xc8.linker.miscellaneous.OtherCommonFlags", out tempList))
            {
                toolchainProperties.SetProperty("com.norvador.xc8.linker.miscellaneous.OtherCommonFlags", tempList);
            }
            // Unlike the conditional keys above, LinkerFlags is written on every call, from
            // MiscellaneousSettings.
            toolchainProperties.SetProperty("com.norvador.xc8.linker.miscellaneous.LinkerFlags", linkerSettings.MiscellaneousSettings);
            // Only the first list entry is kept for the memory summary; an empty list is skipped here.
            if (linkerSettings.OtherProperties.TryGetValue("com.norvador.xc8.linker.miscellaneous.MemorySummary", out tempList) && tempList.Count > 0)
            {
                toolchainProperties.SetProperty("com.norvador.xc8.linker.miscellaneous.MemorySummary", tempList[0]);
            }
            // Every OtherProperties entry is assigned by key through the Properties indexer with
            // its whole list. For any key found in OtherProperties, this is therefore the last
            // write in this method.
            foreach (var kvp in linkerSettings.OtherProperties)
            {
                toolchainProperties.Properties[kvp.Key] = kvp.Value;
            }
        }

        internal void PopulateAssemblerSettings(ref ToolchainProperties toolchainProperties, InlineAssemblerOptions assemblerSettings, Language language)
        {
            // The assembler keys have their own prefix, so they do not collide with the compiler's
            // IncludePaths and DebugLevel keys written earlier.
            toolchainProperties.SetProperty(XC8ToolchainProjectPropertyNames.AssemblerIncludePaths, assemblerSettings.IncludePaths);
            toolchainProperties.SetProperty(XC8ToolchainProjectPropertyNames.AssemblerDebugLevel, assemblerSettings.DebugLevel);
            toolchainProperties.SetProperty(XC8ToolchainProjectPropertyNames.AssemblerFlags, assemblerSettings.MiscellaneousSettings);

            // As in the compiler step, OtherProperties go in last and win over the named settings
            // on a matching key.
            foreach (var kvp in assemblerSettings.OtherProperties)
            {
                toolchainProperties.Properties[kvp.Key] = kvp.Value;
            }
        }

        internal void PopulateArchiverSettings(ref ToolchainProperties toolchainProperties, ArchiverOptions archiverSettings, Language language)
        {
            // This literal equals XC8ToolchainProjectPropertyNames.ArchiverFlag. Only the
            // archiver's miscellaneous settings are written; no OtherProperties are copied for the
            // archiver.
            string propertyName = "com.norvador.xc8.archiver.general.ArchiverFlags";
            toolchainProperties.SetProperty(propertyName, archiverSettings.MiscellaneousSettings);
        }


    }
}
