/*
 * Orders target items so that items with non-simulator tools come before items with simulators; a
 * null Tool counts as a non-simulator.
 */
using System.Collections.Generic;
using System.Collections;
using Teltarex.VsIde.AvrStudio.Services.TargetService;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// Class that sort the target types
    /// </summary>
    public class TargetTypeSorter : IComparer
    {

        int IComparer.Compare(object a, object b)
        {
            IKnownTool toolA = (a as TargetItem).Tool;
            IKnownTool toolB = (b as TargetItem).Tool;

            bool isSimulatorA = toolA != null ? toolA.IsSimulator() : false;
            bool isSimulatorB = toolB != null ? toolB.IsSimulator() : false;

            // Items of the same kind compare equal, so their order among themselves is left to the
            // sort.
            if (isSimulatorA == isSimulatorB)
                return 0;
            else if (!isSimulatorA)
                return -1;
            else if (!isSimulatorB)
                return 1;
            else
                return 0;
        }
    }
}
