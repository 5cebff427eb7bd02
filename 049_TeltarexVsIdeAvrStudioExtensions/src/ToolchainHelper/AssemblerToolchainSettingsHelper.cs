/*
 * Converts between the assembler's stored toolchain settings and an options object, and builds the
 * assembler command line. Stored settings are parsed through the shared template provider into
 * properties. Include paths and the include file go to dedicated fields, and the remaining
 * avrasm.assembler keys go to OtherProperties. The reverse direction rebuilds properties from
 * those three parts on top of template defaults. It then renders them either as XML or as
 * command-line text, to which include directories are appended from the device part pack or,
 * failing that, from the toolchain's Include folder.
 */
namespace Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.ToolchainHelper
{
    #region Namespace References

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using global::ObvaFen.Extensibility.Toolchain;
    using global::ObvaFen.Library.Toolchain;
    using global::ObvaFen.Services;
    using global::ObvaFen.Services.Device;
    using Teltarex.VsIde.AvrStudio.Extensions.AvrAssembler.ToolchainOptions;
    
    #endregion
    public class AssemblerToolchainSettingsHelper
    {
        /// <summary>
        /// Builds the device token table first and hands it, with the package, to the options
        /// object created from the parsed settings.
        /// </summary>
        internal static AssemblerToolchainOptions GetAsToolchainSettings(
    string toolchainSettings,
    string deviceName,
    ToolchainPackage toolchainPackage)
        {
            IDictionary<string, string> replacableDictionary = GetReplacableDictionary(deviceName);
            AssemblerToolchainOptions assemblerDotSettings = GetAssemblerSettings(toolchainSettings, toolchainPackage, replacableDictionary);
            return assemblerDotSettings;
        }

        /// <summary>
        /// One provider instance serves parsing, XML output and command-line output, so all three
        /// read the same template identified as AvrAssembler.
        /// </summary>
        private static readonly IToolchainOptionsXmlTemplateProvider
    ToolchainTemplateProvider = new AvrAssemblerToolchainOptionsXmlTemplateProvider();

        private static IDictionary<string, string>  GetReplacableDictionary(string deviceName)
        {
            // The device token maps to the given name, and the default include paths token maps to
            // an empty string.
            IDictionary<string, string> TokenInfo = new Dictionary<string, string>
            {
                { "($DEVICE)",  deviceName },
                { "($DefaultIncludePaths)", "" }
            };
            return TokenInfo;
        }

        private static AssemblerToolchainOptions GetAssemblerSettings(string toolchainSettings, 
            ToolchainPackage toolchainPackage,  IDictionary<string, string> replacements)
        {
            IDictionary<string, string> existingReplacements = new Dictionary<string, string>();
            var assemblerProperties = ToolchainProjectPropertyManager.GetProjectProperties(
                toolchainSettings, 
                ToolchainTemplateProvider, existingReplacements);
            
            var assemblerOptions = new AvrAssemblerToolchainOptions(replacements, toolchainPackage);

            IList<string> values;
            if (assemblerProperties.TryGetToolchainPropertyValue(AvrAssemblerProjectPropertyNames.AssemblerIncludePaths, out values))
            {
                // The as-cast leaves IncludePaths null when the returned list is not a
                // List<string>; GetToolchainProjectProperties then keeps the template default for
                // include paths.
                assemblerOptions.IncludePaths = values as List<string>;
            }

            IList<string> includeFileValues;
            if (assemblerProperties.TryGetToolchainPropertyValue(AvrAssemblerProjectPropertyNames.IncludeFile, out includeFileValues))
            {
                // Only the first include file is kept; a missing, null or empty first value
                // becomes string.Empty.
                var firstAdditionalIncludeFile = includeFileValues.FirstOrDefault();
                assemblerOptions.IncludeFile = !string.IsNullOrEmpty(firstAdditionalIncludeFile)
                    ? firstAdditionalIncludeFile
                    : string.Empty;
            }

            var propertiesToExclude = new[] 
            {
                AvrAssemblerProjectPropertyNames.AssemblerIncludePaths, 
                AvrAssemblerProjectPropertyNames.IncludeFile
            };

            // Keeps keys under the avrasm.assembler prefix other than the two already copied, so
            // avrasm.assembler.general.HexOutputFormat lands in OtherProperties, while keys
            // without that prefix are dropped.
            var otherProperties = assemblerProperties.Properties
                .Where(x => !propertiesToExclude.Contains(x.Key) && x.Key.StartsWith(AvrAssemblerProjectPropertyNames.Assembler))
                .ToDictionary(x => x.Key, x => x.Value);
            assemblerOptions.OtherProperties = otherProperties;

            return assemblerOptions; 
        }

        /// <summary>
        /// Rebuilds properties from the options' three parts and asks the property manager for the
        /// modified XML against the same template.
        /// </summary>
        internal static string GetAsToolchainSettingsXml(AssemblerToolchainOptions options)
        {
            return ToolchainProjectPropertyManager.GetModifiedPropertyXml(GetToolchainProjectProperties(
                options.IncludeFile, options.IncludePaths, options.OtherProperties), ToolchainTemplateProvider);
        }

        /// <summary>
        /// Returns the folders of avrasm_inc resources that exist on disk for a part-pack device.
        /// An absent service, an empty name or a non-part-pack device gives an empty list. A
        /// resource at X\inc\dev.inc contributes X\inc, and two resources in one folder yield that
        /// folder twice.
        /// </summary>
        internal static IEnumerable<string> GetPrivatePartHeaders(string deviceName)
        {
            var includePaths = new List<string>();

            var deviceSupportService = ATServiceProvider.DeviceSupportService;
            if ((deviceSupportService == null) || string.IsNullOrEmpty(deviceName) || !deviceSupportService.IsPartPackSupportedDevice(deviceName))
            {
                return includePaths;
            }

            try
            {
                var resources = deviceSupportService.GetResources(deviceName, "avrasm_inc");
                includePaths.AddRange(resources.Where(includePath => File.Exists(includePath)).Select(includePath => Path.GetDirectoryName(includePath)));
            }
            catch (ResourceNotFoundException ex)
            {
                // A missing resource is reported as information with code 12000, and the list
                // comes back empty because AddRange never ran.
                ATServiceProvider.StatusService.ReportStatus(new Status(12000, StatusSeverity.Information, ex.Message, ex));
            }

            return includePaths;
        }

        internal static string GetAsCommandLineOption(
            string includeFile,
            IList<string> includePaths, 
            IDictionary<string, IList<string>> otherProperties, 
            ToolchainPackage toolchainPackage, string devicename)
        {
            var assemblerProperties = GetToolchainProjectProperties(includeFile, includePaths, otherProperties);
            var assemblerCommandLineOption = assemblerProperties.GetComputedOutput(AvrAssemblerProjectPropertyNames.Assembler, ToolchainTemplateProvider, true);
            
            IEnumerable<string> privatepartheaders = GetPrivatePartHeaders(devicename);
            foreach(string includeDir in privatepartheaders)
            {
                if (includeDir != null)
                {
                    assemblerCommandLineOption += " -I \"" + includeDir + "\"";
                }
            }

            // If there is no partpackheaders, then
            if(!privatepartheaders.Any())
            {
                string defaultIncludePath = toolchainPackage.BasePath;
                if(defaultIncludePath != null){ defaultIncludePath = Path.Combine(defaultIncludePath, "Include"); }
                assemblerCommandLineOption += " -I \"" + defaultIncludePath + "\"";
            }
            return assemblerCommandLineOption;

        }

        /// <summary>
        /// Starts from the template defaults and overlays values. A null includePaths or
        /// includeFile leaves the default in place. Each other property is applied only when the
        /// template already defines its key and it is not one of the two handled above, so unknown
        /// keys are ignored. otherProperties must not be null, since it is enumerated without a
        /// check.
        /// </summary>
        internal static ToolchainProperties GetToolchainProjectProperties(
            string includeFile, IList<string> includePaths, 
            IDictionary<string, IList<string>> otherProperties)
        {
            var assemblerProperties = ToolchainProjectPropertyManager.GetProjectProperties(ToolchainTemplateProvider);

            if (includePaths != null)
            {
                assemblerProperties.SetProperty(AvrAssemblerProjectPropertyNames.AssemblerIncludePaths, includePaths);
            }

            if (includeFile != null)
            {
                assemblerProperties.SetProperty(AvrAssemblerProjectPropertyNames.IncludeFile, includeFile);
            }

            var propertiesToExclude = new[] 
            {
                AvrAssemblerProjectPropertyNames.AssemblerIncludePaths, 
                AvrAssemblerProjectPropertyNames.IncludeFile
            };
            foreach(var otherProperty in otherProperties)
            {   
                if(assemblerProperties.Properties.Keys.Contains(otherProperty.Key) && !propertiesToExclude.Contains(otherProperty.Key))
                {
                    IList<string> otherValues = null;
                    if (otherProperties.TryGetValue(otherProperty.Key, out otherValues))
                    {
                        assemblerProperties.SetProperty(otherProperty.Key, otherValues);
                    }
                }        
            }

            return assemblerProperties;
        }    

    }

    /// <summary>
    /// Supplies the template id and the embedded AssemblerConfig resource text that
    /// ToolchainProjectPropertyManager uses to parse and render assembler properties.
    /// </summary>
    public class AvrAssemblerToolchainOptionsXmlTemplateProvider : IToolchainOptionsXmlTemplateProvider
    {
        public string GetId()
        {
            return "AvrAssembler";
        }

        public string GetTemplate()
        {
            return Resource.AssemblerConfig;
        }
    }
}
