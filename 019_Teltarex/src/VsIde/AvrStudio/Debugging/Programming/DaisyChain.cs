/*
 * Declares a three-member enum with implicit values zero through two.
 */
using System.Xml.Serialization;
using System.Windows;
#pragma warning disable 0414

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    public enum DaisyChain
    {
        /// <summary>
        /// Value zero, so an unassigned DaisyChain field defaults to this member.
        /// </summary>
        DaisyChainNone,
        DaisyChainManual,
        DaisyChainAuto
    }
}
