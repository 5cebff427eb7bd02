using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain.Cpp
{
    public class CppToolchainOptionsXmlTemplateProvider : IToolchainOptionsXmlTemplateProvider
    {
        /// <summary>
        /// Gets the ID of IToolchainOptionsXmlTemplateProvider.
        /// </summary>
        public string GetId()
        {
            // The id selects the C++ template; it must differ from the C provider's id.
            return Resources.ArmGccCpp;
        }
        /// <summary>
        /// Gets the Xml Template of IToolchainOptionsXmlTemplateProvider.
        /// </summary>
        public string GetTemplate()
        {
            
            return Resources.CppCompilerToolchainTemplate;
        }


    }
}
