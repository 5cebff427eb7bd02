/*
 * Holds the package GUID used by the package's registration attribute and the command set GUID,
 * which is also parsed into a Guid.
 */
using System;

namespace Norvador.XC8ProjectWizard
{
    static class GuidList
    {
        public const string guidXC8ProjectWizardPkgString = "e7613bf4-585e-410d-a3e8-27d36b7be615";
        public const string guidXC8ProjectWizardCmdSetString = "dbb28d9b-a3b7-4758-badd-22c2f4ba126e";

        public static readonly Guid guidXC8ProjectWizardCmdSet = new Guid(guidXC8ProjectWizardCmdSetString);
    };
}
