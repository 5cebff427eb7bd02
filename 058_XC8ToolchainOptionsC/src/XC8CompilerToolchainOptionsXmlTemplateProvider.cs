using ObvaFen.Extensibility.Toolchain;

namespace XC8ToolchainOptions.C
{
    /// <summary>
    /// This class is used to get XML template for options used by XC8 Language toolchain
    /// </summary>
    public class XC8CompilerToolchainOptionsXmlTemplateProvider : IToolchainOptionsXmlTemplateProvider
    {
        /// <summary>
        /// Only C is reported; the template and the command lines built from it are for the C
        /// language alone.
        /// </summary>
        public Language Language { get; private set; }

        public XC8CompilerToolchainOptionsXmlTemplateProvider()
        {
            Language = Language.C;
        }

        /// <summary>
        /// This method returns unique ID for the Toolchain. 
        /// </summary>
        /// <returns>string as UID for toolchain</returns>
        public string GetId()
        {
            // Property names in the template and the build code use this ID as their prefix, so
            // changing it means changing every "com.norvador.xc8" key as well.
            return "com.norvador.xc8";
        }

        /// <summary>
        /// This method returns XML template for options for a toolchain
        /// </summary>
        /// <returns>XML template for options for a toolchain</returns>
        public string GetTemplate()
        {
            return Resources.XC8CompilerToolchainTemplate;
        }
    }
}
