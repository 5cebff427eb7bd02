/*
 * Holds the programming package's GUID strings for attributes, and the command set GUID parsed
 * into a Guid.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    static class GuidList
    {
        public const string guidProgrammingPkgString = "3163b04c-657c-4631-a10f-8d50daedb930";
        public const string guidProgrammingCmdSetString = "58d05018-5e4b-4153-b18c-73fd6bb27c17";

        public static readonly Guid guidProgrammingCmdSet = new Guid(guidProgrammingCmdSetString);
    };
}
