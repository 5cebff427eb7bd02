/*
 * Event data for ToolchainPackageChanged that carries the toolchain name given at construction and
 * exposes it read-only.
 */
namespace ObvaFen.Extensibility.Toolchain
{
    using System;

    public class PackageChangedEventArgs : EventArgs
    {
        public PackageChangedEventArgs(string toolchainName)
        {
            ToolchainName = toolchainName;
        }

        public string ToolchainName
        {
            get;
            private set;
        }
    }
}
