/*
 * Runs the checks a data breakpoint must pass before it is sent to the target. Its ConfigType must
 * match the current target's, and its recorded data type must match the symbol's. A location in a
 * local or register-held variable yields a warning. CheckForPreBindErrorOrWarning runs these
 * checks in that order and stops at the first failure; on success, the message is the warning from
 * the last check or empty. The three internal virtual methods wrap the static lookups.
 */
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;

namespace Teltarex.VsIde.AvrStudio.Services.DataBreakpointService
{
    public class DataBreakpointPreBindValidator
    {

        public const string DataBreakpointConfigurationIsIncompatibleWithTarget = "Data Breakpoint configuration is incompatible with Target";
        public const string LocalVariablePreBindMessage = "Data breakpoints on local variables can result in false hits due to reuse of stack memory. Suggestion to declare it as static for debugging purpose.";
        public const string MultiLocationPreBindMessage = "Variable may be optimized to reside in registers in certain place of code. Suggestion to declare it as volatile for debugging purpose.";


        /// <summary>
        /// The static entry point always builds the base class, so overrides of these hooks take
        /// effect only when the Verify methods are called on a subclass instance.
        /// </summary>
        internal virtual DataBreakpointConfigType GetConfigType()
        {
            return DataBreakpointConfigSelector.GetConfigType();
        }

        internal virtual bool GetDatatypeofSymbol(DataBreakpointInfo bp, out string dataType)
        {
            return ExpressionUtils.GetDatatypeofSymbol(bp.Config.Location, out dataType);
        }

        internal virtual bool IsThisLocalVariable(DataBreakpointInfo dbp, out bool multilocation)
        {
            return ExpressionUtils.IsThisLocalVariable(dbp.Config.Location, out multilocation);
        }
        
        internal bool VerifyConfigType(DataBreakpointInfo bp, out string preBindMessage)
        {
            preBindMessage = string.Empty;
            if (bp.Config.ConfigType == GetConfigType())
            {
                return true;
            }
            preBindMessage = DataBreakpointConfigurationIsIncompatibleWithTarget;
            return false;
         }
 
        internal bool VerifyDataType(DataBreakpointInfo bp, out string preBindMessage)
        {
            preBindMessage = string.Empty;
            string datatype = string.Empty;
            // If the symbol's type cannot be found the check passes; the stored type is only
            // compared when a lookup succeeds.
            if (GetDatatypeofSymbol(bp, out datatype))
            {
                // An empty stored type is filled in on first sight, so later calls can spot a
                // change: int stored and the symbol now long gives false with "changed from int to
                // long".
                if (string.IsNullOrEmpty(bp.Config.DataType))
                {
                    bp.Config.DataType = datatype;
                    return true;
                }
                else if (bp.Config.DataType == datatype)
                    return true;
                else
                    preBindMessage = "Location variable datatype has been changed from " + bp.Config.DataType + " to " + datatype;
                // Reached only from the final else, since the other two branches return.
                return false;
            }
            return true;
        }

        internal bool VerifyLocationVariable(DataBreakpointInfo dbp, out string preBindMessage)
        {
            preBindMessage = string.Empty;
            bool multilocation = false;
            // Every path returns true: a local or multi-location variable only sets a warning
            // message, and the local warning wins if both apply.
            bool islocal = IsThisLocalVariable(dbp, out multilocation);
            if (true == islocal)
            {
                preBindMessage = LocalVariablePreBindMessage;
                return islocal;
            }
            if (true == multilocation)
            {
                preBindMessage = MultiLocationPreBindMessage;
                return multilocation;
            }
            return true;
        }
        
        public static bool CheckForPreBindErrorOrWarning(DataBreakpointInfo dbp, out string preBindMessage)
        {
            var validator = new DataBreakpointPreBindValidator();
            if (!validator.VerifyConfigType(dbp, out preBindMessage))
                return false;
            if (!validator.VerifyDataType(dbp, out preBindMessage))
                return false;
            // Each step resets preBindMessage, so on success the caller sees only this last
            // check's warning.
            return validator.VerifyLocationVariable(dbp, out preBindMessage);
        }
    }
}
