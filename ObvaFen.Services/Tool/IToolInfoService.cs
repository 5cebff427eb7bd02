using System.Collections.Generic;
using System.Windows.Forms;

namespace ObvaFen.Services.Tool
{
    /// <summary>
    /// Service id of the tool info service.
    /// </summary>
    public interface SToolService
    {
    }

    /// <summary>
    /// Looks up tool descriptions and which devices each tool supports.
    /// </summary>
    public interface IToolInfoService
    {
        IEnumerable<IToolInfo> GetTools();

        IEnumerable<IToolInfo> GetToolInfo(string toolType);

        IEnumerable<IToolInfo> GetNonDetectableTools();

        IEnumerable<IToolInfo> GetDebugTools();

        ImageList GetToolImageList();

        bool IsDeviceCompatibleWithTool(string toolType, string deviceName);

        IEnumerable<string> GetCompatibleToolTypes(string deviceName);

        IEnumerable<string> GetCompatibleDeviceNames(string toolType);
    }

    /// <summary>
    /// Options of the tool service.
    /// </summary>
    public interface IToolServiceOptions
    {
        string ToolLibraryPath { get; set; }
    }
}
