// Stand-in for the managed project framework (outside code, not served by any registry):
// single-file generators (custom tools) of project items.
using System;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Project
{
    public interface ISingleFileGenerator
    {
        void RunGenerator(string document);
    }

    /// <summary>Makes the generator registered under a custom tool name for a project type.</summary>
    public class SingleFileGeneratorFactory
    {
        private readonly Guid projectType;
        private readonly ServiceProvider site;

        public SingleFileGeneratorFactory(Guid projectType, ServiceProvider site)
        {
            this.projectType = projectType;
            this.site = site;
        }

        /// <summary>
        /// The projectType passed to the constructor is never read here: the generator comes from
        /// the shell's single-file generator factory service, whereas the framework looks it up per
        /// project type.
        /// </summary>
        public int CreateGeneratorInstance(string progId, out int generatesDesignTimeSource, out int generatesSharedDesignTimeSource, out int useTempPEFlag, out IVsSingleFileGenerator generate)
        {
            generatesDesignTimeSource = 0;
            generatesSharedDesignTimeSource = 0;
            useTempPEFlag = 0;
            generate = null;
            IVsSingleFileGeneratorFactory factory = site == null ? null : site.GetService(typeof(IVsSingleFileGeneratorFactory)) as IVsSingleFileGeneratorFactory;
            if (factory == null)
            {
                return VSConstants.E_FAIL;
            }
            Guid generatorClsid;
            int hr = factory.GetGeneratorInformation(progId, out generatesDesignTimeSource, out generatesSharedDesignTimeSource, out useTempPEFlag, out generatorClsid);
            if (ErrorHandler.Failed(hr))
            {
                return hr;
            }
            Type type = Type.GetTypeFromCLSID(generatorClsid);
            generate = type == null ? null : Activator.CreateInstance(type) as IVsSingleFileGenerator;
            return generate == null ? VSConstants.E_FAIL : VSConstants.S_OK;
        }
    }
}
