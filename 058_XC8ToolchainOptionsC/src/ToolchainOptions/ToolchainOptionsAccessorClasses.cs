using System.Collections.Generic;
using System.Runtime.InteropServices;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;
using XC8ToolchainOptions.C.ToolchainOptionsUtility;

namespace XC8ToolchainOptions.C.ToolchainOptions
{
    // This class is used to access project properties from within ToolChain Options classes
    // for XC8 Language toolchain
    internal class ToolchainPropertiesAccessor
    {
        ToolchainProperties properties;
        private string xmlContent;
        private IToolchainOptionsXmlTemplateProvider template;
        private Dictionary<string, string> replacementDictionary;

        /// <summary>
        /// Constructor for toolchain project property
        /// </summary>
        /// <param name="xmlContent">Project specific property in XML format</param>
        /// <param name="replacementDictionary">Dictionary with keys as toolchain specific properties and values as 
        /// values to be substituted for toolchain specific properties.
        /// </param>
        public ToolchainPropertiesAccessor(string xmlContent, Dictionary<string, string> replacementDictionary)
        {
            this.replacementDictionary = replacementDictionary;
            this.xmlContent = xmlContent;
            this.template = new XC8CompilerToolchainOptionsXmlTemplateProvider();
        }

        /// <summary>
        /// This method is used to set property with name and value.
        /// </summary>
        /// <param name="name">Property to be set</param>
        /// <param name="value">Value of the property to be set with</param>
        internal void SetProperty(string name, IList<string> value)
        {
            // The property list is loaded on first use. An existing property with the same name
            // is overwritten.
            this.Properties.Properties[name] = value;
        }

        private ToolchainProperties Properties
        {
            get
            {
                // The parse happens once per accessor; later edits to xmlContent or the dictionary
                // are not picked up.
                if (properties == null)
                {
                    properties = ToolchainProjectPropertyManager.GetProjectProperties(xmlContent, template, replacementDictionary);
                }
                return properties;
            }
        }

        internal string LinkerCommandLine
        {
            get
            {
                return GetComputedOutput("com.norvador.xc8.linker");
            }
        }
        internal string CompilerCommandLine
        {
            get
            {
                return GetComputedOutput("com.norvador.xc8.compiler");
            }
        }
        public string AssemblerCommnadLine
        {
            get
            {
                return GetComputedOutput("com.norvador.xc8.assembler");
            }
        }
        internal string Xml
        {
            // This reads Properties, so the project properties are loaded on first use.
            get { return ToolchainProjectPropertyManager.GetModifiedPropertyXml(this.Properties, template); }
        }

        /// <summary>
        /// Tokens are substituted in dictionary order, and a value that itself contains a later key
        /// will be replaced again. For example, with A-&gt;"$(B)" and then $(B)-&gt;"x", "A" ends
        /// up as "x".
        /// </summary>
        private string GetComputedOutput(string propertyGroupId)
        {
            string computedOutput;
            computedOutput = this.Properties.GetComputedOutput(propertyGroupId, template);
            foreach (KeyValuePair<string, string> item in replacementDictionary)
            {
                // The IndexOf check only skips Replace calls that would do nothing; it is an
                // ordinal-sensitive culture search, not a change in behaviour.
                if (computedOutput.IndexOf(item.Key) != -1)
                {
                    computedOutput = computedOutput.Replace(item.Key, item.Value);
                }
            }
            return computedOutput;
        }
    }

    /// <summary>
    /// This class is used to access project properties from within ToolChain Options classes
    /// for Archiver
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class XC8ArchiverOptions : ArchiverOptions
    {
        private readonly Dictionary<string, string> replacableDictionary
            ;
        private readonly Dictionary<string, List<string>> commonOptions;
        private readonly IToolchainOptionsXmlTemplateProvider templateProvider;

        /// <summary>
        /// Constructor which takes dictionary with replacable properties and the common options
        /// used to compute the command line
        /// </summary>
        /// <param name="replacableDictionary">Dictionary with keys as toolchain specific properties and values as 
        /// values to be substituted for toolchain specific properties.</param>
        /// <param name="commonOptions">Options common to all tools</param>
        public XC8ArchiverOptions(Dictionary<string, string> replacableDictionary,
            Dictionary<string, List<string>> commonOptions)
        {
            this.replacableDictionary = replacableDictionary;
            this.commonOptions = commonOptions;
            this.templateProvider = new XC8CompilerToolchainOptionsXmlTemplateProvider();
        }

        /// <summary>
        /// Command line computed from the common and archiver settings
        /// </summary>
        public override string CommandLine
        {
            get
            {
                var serializer = new XC8ToolchainOptionsSerializer();

                // A fresh property set is built from the template on every get, so the result
                // reflects the current option values and nothing is cached.
                var properties = ToolchainProjectPropertyManager.GetProjectProperties(templateProvider);

                properties.ReplaceablePropertyDictionary = replacableDictionary;

                // Common settings go in before the archiver-specific ones, so tool settings
                // written second can override shared ones with the same name.
                serializer.PopulateCommonSettings(ref properties,
                    commonOptions, Language.C);
                serializer.PopulateArchiverSettings(ref properties, this, Language.C);
                // The final argument asks for computed output with the replaceable dictionary
                // applied. This class does not substitute tokens itself the way
                // ToolchainPropertiesAccessor does.
                return properties
                    .GetComputedOutput("com.norvador.xc8.archiver",
                        templateProvider, true);
            }
        }
    }

    /// <summary>
    /// This class is used to access project properties from within ToolChain Options classes
    /// for Assembler
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class XC8AssemblerOptions : InlineAssemblerOptions
    {
        private readonly Dictionary<string, string> replacableDictionary
            ;
        private readonly Dictionary<string, List<string>> commonOptions;
        private readonly IToolchainOptionsXmlTemplateProvider templateProvider;

        /// <summary>
        /// Constructor which takes dictionary with replacable properties and the common options
        /// used to compute the command line
        /// </summary>
        /// <param name="replacableDictionary">Dictionary with keys as toolchain specific properties and values as 
        /// values to be substituted for toolchain specific properties.</param>
        /// <param name="commonOptions">Options common to all tools</param>
        public XC8AssemblerOptions(Dictionary<string, string> replacableDictionary, Dictionary<string, List<string>> commonOptions)
        {
            this.replacableDictionary = replacableDictionary;
            this.commonOptions = commonOptions;
            this.templateProvider = new XC8CompilerToolchainOptionsXmlTemplateProvider();
        }

        /// <summary>
        /// Command line computed from the common and assembler settings
        /// </summary>
        public override string CommandLine
        {
            get
            {
                var serializer = new XC8ToolchainOptionsSerializer();

                var properties = ToolchainProjectPropertyManager.GetProjectProperties(templateProvider);

                properties.ReplaceablePropertyDictionary = replacableDictionary;

                // This follows the same order as the archiver: common settings first, then the
                // tool's own.
                serializer.PopulateCommonSettings(ref properties, commonOptions, Language.C);
                serializer.PopulateAssemblerSettings(ref properties, this, Language.C);
                return properties.GetComputedOutput("com.norvador.xc8.assembler", templateProvider, true);
            }
        }
    }

    /// <summary>
    /// This class is used to access project properties from within ToolChain Options classes
    /// for built in C Compiler
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class XC8CCompilerOptions : CCompilerOptions
    {
        private readonly Dictionary<string, string> replacableDictionary;
        private readonly Dictionary<string, List<string>> commonOptions;
        private readonly IToolchainOptionsXmlTemplateProvider templateProvider;

        /// <summary>
        /// Constructor which takes dictionary with replacable properties and the common options
        /// used to compute the command line
        /// </summary>
        /// <param name="replacableDictionary">Dictionary with keys as toolchain specific properties and values as 
        /// values to be substituted for toolchain specific properties.</param>
        /// <param name="commonOptions">Options common to all tools</param>
        public XC8CCompilerOptions(Dictionary<string, string> replacableDictionary, Dictionary<string, List<string>> commonOptions)
        {
            this.replacableDictionary = replacableDictionary;
            this.commonOptions = commonOptions;
            this.templateProvider = new XC8CompilerToolchainOptionsXmlTemplateProvider();
        }

        /// <summary>
        /// Command line computed from the common and compiler settings
        /// </summary>
        public override string CommandLine
        {
            get
            {
                var serializer = new XC8ToolchainOptionsSerializer();

                var properties = ToolchainProjectPropertyManager.GetProjectProperties(templateProvider);
                properties.ReplaceablePropertyDictionary = replacableDictionary;

                // Common settings are filled in before the compiler-specific ones.
                serializer.PopulateCommonSettings(ref properties, commonOptions, Language.C);
                serializer.PopulateCCompilerSettings(ref properties, this, Language.C);
                return properties.GetComputedOutput("com.norvador.xc8.compiler", templateProvider, true);
            }
        }
    }

    /// <summary>
    /// This class is used to access project properties from within ToolChain Options classes
    /// for Linker
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class XC8LinkerOptions : LinkerOptions
    {
        private readonly Dictionary<string, string> replacableDictionary;
        private readonly Dictionary<string, List<string>> commonOptions;
        private readonly IToolchainOptionsXmlTemplateProvider templateProvider;

        /// <summary>
        /// Constructor which takes dictionary with replacable properties and the common options
        /// used to compute the command line
        /// </summary>
        /// <param name="replacableDictionary">Dictionary with keys as toolchain specific properties and values as 
        /// values to be substituted for toolchain specific properties.</param>
        /// <param name="commonOptions">Options common to all tools</param>
        public XC8LinkerOptions(Dictionary<string, string> replacableDictionary, Dictionary<string, List<string>> commonOptions)
        {
            this.replacableDictionary = replacableDictionary;
            this.commonOptions = commonOptions;
            this.templateProvider = new XC8CompilerToolchainOptionsXmlTemplateProvider();
        }

        /// <summary>
        /// Command line computed from the common and linker settings
        /// </summary>
        public override string CommandLine
        {
            get
            {
                var serializer = new XC8ToolchainOptionsSerializer();

                var properties = ToolchainProjectPropertyManager.GetProjectProperties(templateProvider);
                properties.ReplaceablePropertyDictionary = replacableDictionary;

                // Common settings are filled in before the linker-specific ones.
                serializer.PopulateCommonSettings(ref properties, commonOptions, Language.C);
                serializer.PopulateLinkerSettings(ref properties, this, Language.C);
                return properties.GetComputedOutput("com.norvador.xc8.linker", templateProvider, true);
            }
        }
    }

    /// <summary>
    /// This class is used to represent all the tooolchain options for a XC8 Language toolchain
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class XC8ProjectToolchainOptions : ProjectToolchainOptions
    {
        private CCompilerOptions compilerOptions;
        private LinkerOptions linkerOptions;
        private InlineAssemblerOptions assemblerOptions;

        /// <summary>
        /// The replacements are stored on the base class. The tool option properties stay null
        /// until a caller assigns them.
        /// </summary>
        public XC8ProjectToolchainOptions(Dictionary <string,string> Replacements)
        {
            this.Replacements = Replacements;
        }

        /// <summary>
        /// Property to access for Compiler options
        /// </summary>
        public override CCompilerOptions CCompiler
        {
            get { return compilerOptions; }
            set { compilerOptions = value; }
        }

        /// <summary>
        /// Property to access for Linker options
        /// </summary>
        public override LinkerOptions Linker
        {
            get { return linkerOptions; }
            set { linkerOptions = value; }
        }

        /// <summary>
        /// Property to access for Assembler options
        /// </summary>
        public override InlineAssemblerOptions Assembler
        {
            get { return assemblerOptions; }
            set { assemblerOptions = value; }
        }

        /// <summary>
        /// Override for ToString method to return XML representation of all the 
        /// toolchain settings for a given project
        /// </summary>
        /// <returns>Options as XML string</returns>
        public override string ToString()
        {
            // The XML is produced from the current values of all tool options each time this is
            // called.
            XC8ToolchainOptionsSerializer serializer = new XC8ToolchainOptionsSerializer();
            var templateProvider = new XC8CompilerToolchainOptionsXmlTemplateProvider();
            return serializer.GetToolchainSettingsAsXml(this, Language.C, templateProvider);
        }

    }
}
