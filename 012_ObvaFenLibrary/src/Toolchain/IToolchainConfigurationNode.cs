/*
 * Lets configuration nodes form a tree through a settable parent link.
 */
namespace ObvaFen.Library.Toolchain
{
    public interface IToolchainConfigurationNode
    {
        IToolchainConfigurationNode Parent { get; set; }
    }
}
