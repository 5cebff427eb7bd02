/*
 * Names three modes, numbered 0 to 2 in declaration order.
 */
namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls
{
    #region Using directives

    using System.Windows.Forms;

    #endregion Using directives

    /// <summary>
    /// JTAG Daisy Chain settings.
    /// </summary>
	public enum DaisyChain
	{
        /// <summary>
        /// Value 0, so a default-initialized DaisyChain field holds this mode.
        /// </summary>
        DaisyChainNone,
        DaisyChainManual,
        DaisyChainAuto
	}
}
