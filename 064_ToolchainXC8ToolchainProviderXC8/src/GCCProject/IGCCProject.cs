/*
 * Describes a parsed GCC project as read-write properties: its compile items, its none items, its
 * folders, its per-configuration settings, the device, the output type, the project file path, the
 * toolchain name and the project version.
 */
using System.Collections.Generic;

namespace Toolchain.XC8ToolchainProvider.XC8Common.GCCProject
{
    public interface IGCCProject
    {
        List<GCCSourceFile> CompileItems { get; set; }

        List<GCCConfiguration> Configurations { get; set; }

        string DeviceName { get; set; }

        List<GCCFolderNode> FolderItems { get; set; }

        List<GCCSourceFile> NoneItems { get; set; }

        string OutputType { get; set; }

        string ProjectFilePath { get; set; }

        string ToolChainName { get; set; }

        System.Version ProjectVersion { get; set; }

    }
}
