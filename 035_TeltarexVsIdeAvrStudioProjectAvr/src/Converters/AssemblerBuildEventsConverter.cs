/*
 * Copies the pre-compile and post-compile commands read from an AS4 assembler project into an AS5
 * build-events settings object.
 */
using AvrProjectManagement.Interfaces;
using Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4;
using ProjectImporter.Core.ProjectConfig;
namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.Converters
{
    public class AssemblerBuildEventsConverter
    {
        private readonly AvrAssemblerInfo _avrAssembler;

        public AssemblerBuildEventsConverter(AvrAssemblerInfo avrAssembler)
        {
            _avrAssembler = avrAssembler;
        }
        
        public AvrStudio5BuildEventsSettings Convert()
        {
            // Arguments follow the constructor's order, pre-compile first, and are passed exactly
            // as parsed, without further checks.
            return new ProjectImporter.Core.ProjectConfig.AvrStudio5BuildEventsSettings(_avrAssembler.PreCompile, _avrAssembler.PostCompile);
        }
    }
}
