/*
 * Supplies project info for an AVR Studio 4 object project, with everything inherited except
 * configurations. It always reports none, returning an Option that wraps an empty sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4;
using ProjectImport.Core.Framework;
using ProjectImporter.Core.Framework;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.ProjectInfoProviders
{
    internal class AVRStudio4ObjectProjectInfoProvider : AVRStudio4ProjectInfoProvider
    {        
        internal AVRStudio4ObjectProjectInfoProvider(ConversionSettings settings,
            AvrStudio4Project sourceProject)
            : base(settings, sourceProject)
        {
        }

        public override Option<IEnumerable<string>> GetAllConfigurations()
        {
            return new Option<IEnumerable<string>>(Enumerable.Empty<string>());
        }  
    }
}
