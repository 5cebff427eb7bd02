/*
 * Gathers the descriptions of every tool the tool service reports as compatible with a named
 * device. It first asks for the compatible tool types, then collects the tool infos for each type
 * into one list. A failure during these queries is reported as an error status instead of being
 * thrown.
 */
using System.Collections.Generic;
using System.Linq;
using ObvaFen.Services;
using ObvaFen.Services.Tool;
using System;

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.DeviceSelection
{
    public class DebuggerInfo
    {
        public DebuggerInfo() { }

        public DebuggerInfo(string deviceName)
        {
            try
            {
                // The list is created before any service call, so after a failure it holds the
                // tools gathered so far rather than null. The parameterless constructor leaves it
                // null.
                compatibleToolInfos = new List<IToolInfo>();
                var toolInfoService = ATServiceProvider.ToolService;
                var compatibleToolTypes = toolInfoService.GetCompatibleToolTypes(deviceName).ToList();
                foreach (var compatibleToolType in compatibleToolTypes)
                {
                    var toolInfos = toolInfoService.GetToolInfo(compatibleToolType);
                    compatibleToolInfos.AddRange(toolInfos);
                }
            }
            catch (Exception ex)
            {
                // The status is given the inner exception of the caught one.
                ATServiceProvider.StatusService.ReportStatus(
                    new Status(21500,
                        StatusSeverity.Error, "Could not get ToolService instance", ex.InnerException));
            }
        }

        public List<global::ObvaFen.Services.Tool.IToolInfo> compatibleToolInfos { get; set; }
    }
}
