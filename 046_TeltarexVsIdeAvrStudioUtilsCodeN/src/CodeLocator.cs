/*
 * Maps target addresses to source code locations through the line-numbers proxy of the current
 * debug target. The single-address lookup asks the protected virtual overload for the range from
 * the address to itself and returns the first result, or null if there is none. Both lookups throw
 * CoreException with a not-connected status when there is no current target. Subclasses can
 * override the virtual overload to replace the lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using TCF = Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;

namespace Teltarex.VsIde.AvrStudio.Utils.CodeNavigation
{

    class CodeLocator : ICodeLocator
    {
        private readonly ITargetService _targetService;

        public CodeLocator(ITargetService targetService)
        {
            if (null == targetService)
            {
                throw new ArgumentNullException("targetService");
            }
            _targetService = targetService;
        }

        public TCF.CodeLocation GetCodeLocation(ulong address)
        {
            TCF.CodeLocation codeLocation = null;
            IEnumerable<TCF.CodeLocation> codeLocations = GetCodeLocations(address);
            // A null or empty result gives null rather than an exception.
            if (null != codeLocations && codeLocations.Any())
            {
                codeLocation = codeLocations.First();
            }
            return codeLocation;
        }

        protected virtual List<TCF.CodeLocation> GetCodeLocations(ulong address)
        {
            DebugTarget target = _targetService.GetCurrentTarget();
            if (null == target)
            {
                throw new CoreException(new Status((int)ServiceErrors.Target_StatusCode_NotConnected, StatusSeverity.ERROR, "Unable to get the launched Target."));
            }

            List<TCF.CodeLocation> codeLocations;
            // Start and end are the same address, so the query covers just that one address.
            target.LineNumbersProxy.MapAddressToSourceCode(target.ProcessesContextid, address, address, out codeLocations);
            return codeLocations;
        }

        public List<TCF.CodeLocation> GetCodeLocations(ulong startAddr, ulong endAddr)
        {
            DebugTarget target = _targetService.GetCurrentTarget();
            if (null == target)
            {
                throw new CoreException(new Status((int)ServiceErrors.Target_StatusCode_NotConnected, StatusSeverity.ERROR, "Unable to get the launched Target."));
            }

            List<TCF.CodeLocation> codeLocations;
            // The proxy fills the list for the target's process context; the list is returned as
            // the proxy produced it.
            target.LineNumbersProxy.MapAddressToSourceCode(target.ProcessesContextid, startAddr, endAddr, out codeLocations);
            return codeLocations;
        }
    }
}
