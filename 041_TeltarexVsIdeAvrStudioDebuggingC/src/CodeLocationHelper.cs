using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage
{
    /// <summary>
    /// Maps target addresses to source code locations through the current debug target's line
    /// number service.
    /// </summary>
    public class CodeLocationHelper : ICodeLocationHelper
    {
        /// <summary>
        /// Initialize line numbers, process context id.
        /// </summary>
        public CodeLocationHelper()
        {
            Teltarex.VsIde.AvrStudio.Services.TargetService.ITargetService targetService = ATServiceProvider.GetService<STargetService, Teltarex.VsIde.AvrStudio.Services.TargetService.ITargetService>();

            // With no target service or no current target, the fields stay null and every query
            // returns an empty sequence instead of throwing.
            if (targetService == null)
            {
                return;
            }

            Teltarex.VsIde.AvrStudio.Services.TargetService.DebugTarget target = targetService.GetCurrentTarget();

            if (target == null)
            {
                return;
            }

            _processContextId = target.ProcessesContextid;
            // The cast assumes the current target is a Target; any other DebugTarget subtype
            // throws InvalidCastException here.
            _lineNumbers = ((Teltarex.VsIde.AvrStudio.Services.TargetService.Target)target).LineNumbersProxy;
        }
        /// <summary>
        /// Initialize processcontext id, linenumbers.
        /// </summary>
        public CodeLocationHelper(string processContextId, ILineNumbers linenumbers)
        {
            // Only the empty string is rejected; a null processContextId passes this check.
            if (processContextId == string.Empty)
            {
                throw new ArgumentException("processContextId cannot be empty", "processContextId");
            }

            if (linenumbers == null)
            {
                throw new ArgumentException("ILineNumbers cannot be null", "linenumbers");
            }

            _processContextId = processContextId;
            _lineNumbers = linenumbers;
        }
        /// <summary>
        /// Gets the code locations for an address
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public IEnumerable<CodeLocation> GetCodeLocations(ulong address)
        {
            if (_lineNumbers == null)
            {
                return Enumerable.Empty<CodeLocation>();
            }

            // A single address is queried as a range whose start and end are both that address.
            return GetCodeLocations(address, address);
        }
        /// <summary>
        /// Gets the code locations for an address
        /// </summary>
        /// <param name="fromAddress"></param>
        /// <param name="toAddress"></param>
        public IEnumerable<CodeLocation> GetCodeLocations(ulong fromAddress, ulong toAddress)
        {
            if (_lineNumbers == null)
            {
                return Enumerable.Empty<CodeLocation>();
            }

            List<CodeLocation> codeLoc = null;
            _lineNumbers.MapAddressToSourceCode(_processContextId, fromAddress, toAddress, out codeLoc);
            // Whatever MapAddressToSourceCode leaves in the out list is returned as is, so a null
            // result reaches callers that enumerate it.
            return codeLoc;
        }
        /// <summary>
        /// Represents the line numbers that need to to be covered
        /// </summary>
        private readonly ILineNumbers _lineNumbers;
        /// <summary>
        /// Represents the process context id
        /// </summary>
        private readonly string _processContextId;
    }
}
