using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain.C
{
    /// <summary>
    /// Defines GetId() and GetTemplate methods that return the XmlTemplate 
    /// </summary>
    public class CToolchainOptionsXmlTemplateProvider : IToolchainOptionsXmlTemplateProvider
    {
        /// <summary>
        /// Gets the ID of IToolchainOptionsXmlTemplateProvider.
        /// </summary>
        public string GetId()
        {
            // The id selects the C template, as distinct from the C++ provider's id.
            return Resources.ArmGcc;
        }
        /// <summary>
        /// Gets the Xml Template of IToolchainOptionsXmlTemplateProvider.
        /// </summary>
        public string GetTemplate()
        {
           
            // The template content comes from the resource file; edit it there rather than here.
            return Resources.CCompilerToolchainTemplate;
        }

    }
}
