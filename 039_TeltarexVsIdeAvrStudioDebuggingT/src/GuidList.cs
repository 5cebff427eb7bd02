/*
 * Holds the package and command-set GUIDs as constant strings, with the command-set one also
 * parsed into a Guid.
 */
namespace Teltarex.VsIde.AvrStudio.Debugging.TargetView {

    internal static class GuidList {
        public const string guidTargetViewPkgString = "e7a94af5-431f-41f2-9e51-7f923a6e4da4";
        public const string guidTargetViewCmdSetString = "4d226bc8-1c49-408f-bdd2-929c299c2355";
        /// <summary>
        /// Built from the string constant above, so both forms always match.
        /// </summary>
        public static readonly System.Guid guidTargetViewCmdSet = new System.Guid(guidTargetViewCmdSetString);
    }
}
