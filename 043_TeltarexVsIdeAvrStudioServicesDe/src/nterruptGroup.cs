/*
 * Defines an interrupt group type whose only member is an empty constructor.
 */
using System.Diagnostics.CodeAnalysis;
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    /// <summary>
    /// Interrupt group
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class nterruptGroup : IInterruptGroup
    {
        public nterruptGroup()
        {
        }
    }
}
