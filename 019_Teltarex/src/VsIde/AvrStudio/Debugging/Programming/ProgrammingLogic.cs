/*
 * Turns programming-dialog requests into work on a programming target, which is created on demand
 * from the selected tool. The selected tool, device name, resolved device and interface are kept
 * between calls, and each operation reads them. Tool and board settings, clocks and voltages are
 * read or written synchronously through key-to-value dictionaries that the target applies or fills
 * in place. Erase, write, verify, security-bit and register operations are built as ordered
 * command lists and run on a background thread. That thread runs leading chip erases one by one
 * and hands the rest to a single programming session. Results reach the dialog through the log and
 * progress delegates, the dialog handle and done callbacks, and one external-flash path launches
 * an executable named in the device pack instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Teltarex.Programming;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Services.Pack;
using ObvaFen.Services.Tool;
using Teltarex.VsIde.AvrStudio.PackManager.Utils;
using Teltarex.VsIde.AvrStudio.Services.DeviceService;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TargetCommands;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService.UI.Helpers;
using Teltarex.VsIde.AvrStudio.Utils;
using System.Threading;
using System.Diagnostics;
using System.IO;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// A tool must be selected before anything reads ProgTarget, because the getter creates the
    /// target from the selected tool. A device should be selected through SelectDevice before the
    /// memory operations, which read Device directly. The command methods return as soon as their
    /// background thread starts, so their outcome arrives only through the listener's done method,
    /// never through the status they hand back.
    /// </summary>
    public class ProgrammingLogic : IProgrammingLogic
    {
        /// <summary>
        /// represents the selected tool
        /// </summary>
        private IKnownTool selectedTool = null;
        /// <summary>
        /// represents the selected device
        /// </summary>
        private string selectedDevice = null;
        /// <summary>
        /// represents the command set to wwork on
        /// in an asynchronous fashion
        /// </summary>
        private TargetCommandSet targetCommandSet;
        /// <summary>
        /// represents the listener for commands started by programming logic itself
        /// </summary>
        private ITargetCmdListener targetCommandListener;

        /// <summary>
        /// Null means no target exists yet. The next read of ProgTarget creates one from the
        /// selected tool.
        /// </summary>
        private ProgrammingTarget progTarget = null;

        public ProgrammingTarget ProgTarget
        {
            // The target is created on first use and then reused, so the tool and board properties
            // stored on it persist until it is replaced. If no tool is selected, the getter
            // dereferences a null tool.
            get
            {
                if (progTarget == null)
                {
                    progTarget = selectedTool.CreateProgrammingTarget();
                }
                return progTarget;
            }
            // Replacing a live target with a different instance, including null, first hands the
            // old one back to the selected tool through DeleteProgrammingTarget. Assigning the
            // same instance, or assigning when no target exists, only stores the value. Assigning
            // null is how callers force a fresh target on the next read.
            set
            {
                if (progTarget != null && progTarget != value)
                {
                    selectedTool.DeleteProgrammingTarget(progTarget);
                }
                progTarget = value;
            }
        }


        /// <summary>
        /// represents the selected interface
        /// </summary>
        public String SelectedInterface { get; private set; }

        /// <summary>
        /// Handle to calling programming dialog, used to invoked GUI interactions
        /// from separate threads
        /// </summary>
        public ProgrammingDialog MainHandle
        {
            get;
            set;
        }

        /// <summary>
        /// data needed to support this part of the programming GUI
        /// </summary>
        private readonly ProgrammingData programmingData = new ProgrammingData();
        /// <summary>
        /// Set only by SelectDevice. It stays null until a device name resolves through the device
        /// service, and the family, architecture and register queries read it.
        /// </summary>
        public IDevice Device { get; private set; }
        /// <summary>
        /// Optional sink for log text. Log drops messages while it is unset, and it is also handed
        /// to every command listener.
        /// </summary>
        public LogMethodDelegate LogHandler;
        /// <summary>
        /// Progress callback passed unchanged into each TargetCmdListener, so the background
        /// commands report progress through it and not through MainHandle.
        /// </summary>
        public ProgressMethodDelegate Progress;

        /// <summary>
        /// Every log line in this class, including output forwarded from external processes, passes
        /// through here.
        /// </summary>
        public void Log(String message)
        {
            if (LogHandler != null)
            {
                LogHandler(message);
            }
        }

        /// <summary>
        /// Any exception from the target service becomes an empty list, so the dialog shows no
        /// tools instead of failing.
        /// </summary>
        public List<KnownTool> GetTargetList()
        {
            try
            {
                return programmingData.targetService.GetTools();
            }
            catch (Exception)
            {
                return new List<KnownTool>();
            }
        }

        /// <summary>
        /// When the target service is absent the handler is silently not registered, and the caller
        /// gets no indication of this.
        /// </summary>
        public void RegisterForToolNotifications(TargetsChangedEventHandler targetsChanged)
        {
            if (programmingData != null && programmingData.targetService != null)
            {
                programmingData.targetService.AddTargetsChangedEventHandler(targetsChanged);
            }
        }

        /// <summary>
        /// Mirrors the registration guard, so removing a handler that was never added because the
        /// service was missing is harmless here.
        /// </summary>
        public void UnregisterToolNotifications(TargetsChangedEventHandler targetsChanged)
        {
            if (programmingData != null && programmingData.targetService != null)
            {
                programmingData.targetService.RemoveTargetsChangedEventHandler(targetsChanged);
            }
        }


        /// <summary>
        /// Every status this class creates, whether ok, warning or error, carries this code.
        /// </summary>
        private const int ProgrammingStatusCode = 23000;
        /// <summary>
        /// A single shared ok instance, returned by GetClockPropertyId and by a successful thread
        /// start.
        /// </summary>
        private static readonly IStatus OkStatus = new Status(ProgrammingStatusCode, StatusResponse.Ok, "Operation successful");
        /// <summary>
        /// Starts in programming mode. The mode only changes which JTAG clock key
        /// GetClockPropertyId picks, and what IsDebugMode reports.
        /// </summary>
        private OperationMode operationMode = OperationMode.Programming;

        /// <summary>
        /// method to querry if the programming logic is in debug mode
        /// </summary>
        /// <returns>true if in debug mode, false if in programming mode</returns>
        public Boolean IsDebugMode()
        {
            return operationMode == OperationMode.Debugging;
        }

        /// <summary>
        /// sets the prgramming logic in debug mode.
        /// </summary>
        public void SetDebugMode()
        {
            operationMode = OperationMode.Debugging;
        }

        /// <summary>
        /// sets the prgramming logic in programming mode
        /// </summary>
        public void SetProgramMode()
        {
            operationMode = OperationMode.Programming;
        }

        /// <summary>
        /// gets the device family
        /// </summary>
        /// <returns>the device family or empty string</returns>
        public String DeviceFamily
        {
            // Gives the same result as GetDeviceFamily: an empty string until a device has been
            // resolved.
            get
            {
                if (Device == null)
                {
                    return String.Empty;
                }
                return Device.Family;
            }
        }

        /// <summary>
        /// gets the device family
        /// </summary>
        /// <returns>the device family or empty string</returns>
        public String GetDeviceFamily()
        {
            if (Device == null)
            {
                return String.Empty;
            }
            return Device.Family;
        }

        /// <summary>
        /// selects the tool to work with
        /// </summary>
        /// <param name="tool">the selected tool</param>
        public void SelectTool(IKnownTool tool)
        {
            // Clear any settings in the programming logic that is dependent on the selected tool
            SelectedInterface = null;
            // The target is cleared while the old tool is still selected, so the setter returns
            // the old target to the tool that created it. Swapping the two assignments would hand
            // the old target to the new tool.
            ProgTarget = null;

            // The new tool's target is not created here. The first later read of ProgTarget
            // creates it.
            selectedTool = tool;
        }


        /// <summary>
        /// selects the device to program
        /// </summary>
        /// <param name="device">the device to program</param>
        public Boolean SelectDevice(String device, out IStatus status)
        {
            // Starts as ok, and each failure branch below replaces it, so the returned flag
            // reflects only the device lookup.
            status = new Status(ProgrammingStatusCode, StatusResponse.Ok, "Operation successful");
            selectedDevice = device;
            IDeviceInfoService deviceInfo = ATServiceProvider.DeviceService;
            if (deviceInfo != null)
            {
                // Device is overwritten even with null, so a failed lookup also clears the
                // previously resolved device.
                Device = deviceInfo.GetDeviceFromName(selectedDevice);
                if (Device == null)
                {
                    status = MakeErrorStatus("Unable to get device for device name '" + device + "'");
                }
            }
            else
            {
                // On this branch Device keeps whatever an earlier selection set, and that is the
                // value the platform step below sees.
                status = MakeErrorStatus("Unable to get device service.");

                // The user-facing message names the device that was asked for, while the status
                // text describes the missing service.
                status.UserMessage = "Failed to set selected device '" + device + "'";
            }

            // This is guarded by the tool check because reading ProgTarget needs a tool. As a side
            // effect, the first device selection after a tool change creates the target here.
            if (selectedTool != null)
            {
                ProgTarget.ResetVoltageWarnings();
            }

            if (Device != null)
            {
                // The device architecture is stored on the target as the "TargetPlatform"
                // programming property. This goes through SetProgrammingProperty, which also
                // clears the dialog log and sets progress to 100.
                SetProgrammingProperty("TargetPlatform", Device.Architecture,
                    "Setting Platform Property..");
            }
            // The platform step reports no status, so the result is true exactly when the device
            // lookup succeeded.
            return status.IsOk();
        }

        /// <summary>
        /// gets a list of debug/programming interfaces the selected tool supports for the selected device
        /// </summary>
        /// <returns>an IEnumerable of IProgDbgInterface</returns>
        public IEnumerable<IProgDbgInterface> GetProgrammingInterfaceList()
        {
            // The list comes only from the tool's info, and the selected device is not consulted.
            // Without a tool or tool info an empty list is returned, not null.
            if (selectedTool != null && selectedTool.ToolInfo != null)
            {
                return selectedTool.ToolInfo.ProgrammingInterfaces;
            }

            return new List<IProgDbgInterface>();
        }

        /// <summary>
        /// sets the interface to program via.
        /// </summary>
        /// <param name="toolInterface">the interface that has to be set.</param>
        public void SelectInterface(String toolInterface)
        {
            //switch debug interface.
            SelectedInterface = toolInterface;
        }

        public string GetSelectedInterface()
        {
            return SelectedInterface;
        }

        /// <summary>
        /// Maps the selected interface name to the tool property key that holds its clock setting.
        /// For example, JTAG in debugging mode gives the JTAG debug-clock key, and JTAG in
        /// programming mode gives the programming-clock key. The other interfaces ignore the mode.
        /// If the interface is null or unrecognised, the result is null and the out status is an
        /// error, so callers must check the status before using the key.
        /// </summary>
        private string GetClockPropertyId(out IStatus status)
        {
            status = OkStatus;
            String clockPropertyId = null;
            if (SelectedInterface == null)
            {
                status = MakeErrorStatus("No selected interface. Unable to get clock frequency.");
            }
            else if (SelectedInterface.Equals(ToolDeviceInterfaceName.Jtag))
            {
                // Only JTAG has separate keys for the two modes, which is the one place
                // operationMode matters for clocks.
                if (operationMode == OperationMode.Programming)
                {
                    clockPropertyId = ToolConstants.TOOL_INTERFACE_JTAG_PROG_CLOCK;
                }
                else if (operationMode == OperationMode.Debugging)
                {
                    clockPropertyId = ToolConstants.TOOL_INTERFACE_JTAG_DEBUG_CLOCK;
                }
                else
                {
                    // Reached only if operationMode holds a value other than the two modes set by
                    // SetDebugMode and SetProgramMode.
                    status = MakeErrorStatus("Unsupported operation mode [" + operationMode +
                                             "], unable to get clock frequency.");
                }
            }
            else if (SelectedInterface.Equals(ToolDeviceInterfaceName.Pdi))
            {
                clockPropertyId = ToolConstants.TOOL_INTERFACE_PDI_CLOCK;
            }
            else if (SelectedInterface.Equals(ToolDeviceInterfaceName.Updi))
            {
                clockPropertyId = ToolConstants.TOOL_INTERFACE_UPDI_CLOCK;
            }

            else if (SelectedInterface.Equals(ToolDeviceInterfaceName.DebugWire))
            {
                // From here on, several interfaces map to keys whose names describe a divider or a
                // baud limit rather than a clock. The number read or written is whatever the tool
                // stores under that key.
                clockPropertyId = ToolConstants.TOOL_INTERFACE_DEBUGWIRE_CLOCK_DIV;
            }
            else if (SelectedInterface.Equals(ToolDeviceInterfaceName.AWire))
            {
                clockPropertyId = ToolConstants.TOOL_INTERFACE_AWIRE_MAX_BAUD;
            }
            else if (SelectedInterface.Equals(ToolDeviceInterfaceName.Isp))
            {
                clockPropertyId = ToolConstants.TOOL_INTERFACE_ISP_CLOCK;
            }
            else if (SelectedInterface.Equals(ToolDeviceInterfaceName.Swd))
            {
                clockPropertyId = ToolConstants.TOOL_INTERFACE_SWD_CLOCK;
            }
            else
            {
                // An unknown interface name still leaves clockPropertyId null, and the error
                // status stops both the read and the write paths.
                status = MakeErrorStatus("Unsupported interface, unable to get clock frequency.");
            }
            return clockPropertyId;
        }

        /// <summary>
        /// reads the clock value for the selected interface
        /// </summary>
        public int ReadInterfaceClock(Boolean clearLog, out IStatus status)
        {
            // With clearLog false, a newline is logged instead, so this read's messages start on
            // their own line after earlier output. The external-flash helpers use this form.
            if (clearLog)
            {
                ClearLogAndProgress();
            }
            else
            {
                Log("\n");
            }
            Log("Reading clock value...");
            Int64 clock = 0;
            String clockPropertyId = GetClockPropertyId(out status);

            // The map is seeded with a boxed Int64 zero under the clock key, and GetToolProperties
            // replaces the value in place. The later unboxing cast needs an Int64 there, and any
            // other boxed type throws.
            IDictionary<String, Object> clockPropertiesMap = new Dictionary<String, Object>();
            if (status.IsOk())
            {
                clockPropertiesMap.Add(clockPropertyId, clock);
                ProgTarget.GetToolProperties(SelectedInterface, selectedDevice, clockPropertiesMap, out status);
            }
            // Logs only "OK" or "Failed!", and the detailed error stays in the status for the
            // caller.
            WriteStatusToLog(status);
            if (status.IsOk())
            {
                clock = (Int64) clockPropertiesMap[clockPropertyId];
            }
            // Any failure returns 0. The cast to int is unchecked, so values above 2,147,483,647
            // wrap around. For example, 3,000,000,000 comes back as -1,294,967,296.
            return (int) clock;
        }

        /// <summary>
        /// sets the interface clock property on tool
        /// </summary>
        /// <param name="frequency">the frequency to be set</param>
        /// <param name="clearLog">not used, the log is always cleared</param>
        public void SetInterfaceClock(Double frequency, Boolean clearLog, out IStatus status)
        {
            // The log is cleared on every call, whatever clearLog says.
            ClearLogAndProgress();

            Log("Setting clock value...");


            // Convert.ToInt64 rounds half to even, so 1,000,000.5 becomes 1,000,000 and
            // 1,000,001.5 becomes 1,000,002. NaN, or a value outside the Int64 range, throws
            // OverflowException before anything is sent.
            Int64 frequencyAsInteger = Convert.ToInt64(frequency);
            String clockPropertyId = GetClockPropertyId(out status);
            if (status.IsOk())
            {
                IDictionary<String, Object> clockPropertiesMap = new Dictionary<String, Object>();
                clockPropertiesMap.Add(clockPropertyId, frequencyAsInteger);
                // The value is applied for the selected interface and device name. Without a
                // resolved key the tool is never contacted, and the status from GetClockPropertyId
                // is what gets logged.
                ProgTarget.SetToolProperties(SelectedInterface, selectedDevice, clockPropertiesMap, out status);
            }
            WriteStatusToLog(status);
        }

        /// <summary>
        /// set the ProgramFlashFromRam property
        /// </summary>
        /// <param name="programFromRam">true if the program loop snippet should be used for programming, false otherwise</param>
        public void SetProgramFlashFromRamProperty(bool programFromRam)
        {
            // Goes to the tool as a tool property, while the address-space offset and
            // locked-device options below go onto the target as programming properties.
            SetToolProperty("ProgFlashFromRam", programFromRam,
                "Setting Program Flash from Ram Property...");
        }

        /// <summary>
        /// set the RamSnippet address property
        /// </summary>
        /// <param name="address">the address in hex in which the program loop snippet should be placed</param>
        public void SetRamSnippetAddressProperty(string address)
        {
            // The address text is passed to the tool exactly as given, with no parsing or
            // validation here.
            SetToolProperty("RamSnippetAddress", address, "Setting RamSnippet Address Property...");
        }

        /// <summary>
        /// Sets the custom memory ranges to program.
        /// </summary>
        /// <param name="ranges">the memory ranges</param>
        public void SetMemoryRangesProperty(List<object> ranges)
        {
            // The list object is placed into the property map as it is.
            SetToolProperty("MemoryRanges", ranges, "Setting Memory Ranges Property...");
        }

        /// <summary>
        /// Shared by the three tool-property setters. It clears the log, sends one key through
        /// SetToolProperties, logs the outcome and sets progress to 100. The status is only logged,
        /// never returned. It also dereferences MainHandle directly, so a dialog must be attached.
        /// </summary>
        private void SetToolProperty(string propertyName, object propValue, string logText)
        {
            ClearLogAndProgress();
            Log(logText);
            IStatus status;
            IDictionary<String, Object> propertiesMap = new Dictionary<String, Object>();
            propertiesMap.Add(propertyName, propValue);
            // No tool check comes first. Reading ProgTarget with no tool selected fails inside the
            // getter.
            ProgTarget.SetToolProperties(SelectedInterface, selectedDevice, propertiesMap, out status);
            WriteStatusToLog(status);
            MainHandle.progress(100);
        }

        /// <summary>
        /// set the Address space offset
        /// </summary>
        /// <param name="offset">the offset in ulong</param>
        public void SetAddressSpaceOffsetProperty(ulong offset)
        {
            // The offset is stored on the target as a programming property. It is not sent to the
            // tool here.
            SetProgrammingProperty("AddressSpaceOffset", offset, "Setting Address Space Offset Property..");
        }

        /// <summary>
        /// set the Program Locked Device Option
        /// </summary>
        /// <param name="tryProgramLockedDevice">true if programming should be done without first erasing the device</param>
        public void SetProgramLockedDeviceProperty(bool tryProgramLockedDevice)
        {
            // Stored on the target like the offset, with no status to check.
            SetProgrammingProperty("ProgramLockedDevice", tryProgramLockedDevice,
                "Setting property for programming a locked device..");
        }

        /// <summary>
        /// Adds one key to the current target's programming properties through
        /// AddProgrammingProperties, with no status or result. Unlike SetToolProperty it tolerates
        /// a missing dialog, because progress is only set when MainHandle exists. SelectDevice
        /// relies on this.
        /// </summary>
        private void SetProgrammingProperty(string propertyName, object propValue, string logText)
        {
            ClearLogAndProgress();
            Log(logText);
            IDictionary<String, Object> propertiesMap = new Dictionary<String, Object>();
            propertiesMap.Add(propertyName, propValue);
            // The property goes onto the current target object. Replacing or clearing ProgTarget
            // later means the next target is created without it, unless it is set again.
            ProgTarget.AddProgrammingProperties(propertiesMap);
            MainHandle?.progress(100);
        }

        /// <summary>
        /// sets teh JTAG interface settings
        /// </summary>
        /// <param name="daisyChainProperties">the debug device daisy chain properties </param>
        public IStatus SetJtagInterfaceSettings(Boolean useExtReset, Boolean inChain,
            JtagDaisyChainHelper.JtagChainProperties daisyChainProperties)
        {
            // Sends the external-reset flag, the in-chain flag and the four daisy-chain counts in
            // one SetToolProperties call, so the tool receives the whole chain description at
            // once.
            ClearLogAndProgress();
            Log("Setting daisy chain configuration...");
            // Returns an error before ProgTarget is read, because the getter needs a tool. The log
            // shows "Failed!" right after the heading.
            if (selectedTool == null)
            {
                Log("Failed!");
                IStatus noToolStatus = MakeErrorStatus("No tool is selected");
                return noToolStatus;
            }
            IDictionary<String, Object> propertiesMap = new Dictionary<String, Object>();
            propertiesMap.Add(ToolConstants.TOOL_INTERFACE_JTAG_USE_EXT_RESET, useExtReset);
            propertiesMap.Add(ToolConstants.TOOL_INTERFACE_JTAG_IN_CHAIN, inChain);
            propertiesMap.Add(ToolConstants.TOOL_INTERFACE_JTAG_DEVS_BEFORE, daisyChainProperties.devicesBefore);
            propertiesMap.Add(ToolConstants.TOOL_INTERFACE_JTAG_DEVS_AFTER, daisyChainProperties.devicesAfter);
            propertiesMap.Add(ToolConstants.TOOL_INTERFACE_JTAG_IBITS_BEFORE, daisyChainProperties.instrBitsBefore);
            propertiesMap.Add(ToolConstants.TOOL_INTERFACE_JTAG_IBITS_AFTER, daisyChainProperties.instrBitsAfter);
            IStatus status;
            // The status is returned as well as logged, so the caller can show the error detail.
            ProgTarget.SetToolProperties(SelectedInterface, selectedDevice, propertiesMap, out status);
            WriteStatusToLog(status);
            MainHandle.progress(100);
            return status;
        }

        /// <summary>
        /// set tool properties
        /// </summary>
        /// <param name="properties">the tool properties to be set</param>
        public IStatus SetToolProperties(IDictionary<String, Object> properties)
        {
            // The caller's dictionary is passed to the tool unchanged. Each key must be a property
            // name the tool understands.
            ClearLogAndProgress();
            Log("Setting properties...");
            if (selectedTool == null)
            {
                Log("Failed!");
                IStatus noToolStatus = MakeErrorStatus("No tool is selected");
                return noToolStatus;
            }
            IStatus status;
            ProgTarget.SetToolProperties(SelectedInterface, selectedDevice, properties, out status);
            WriteStatusToLog(status);
            MainHandle.progress(100);
            return status;
        }

        /// <summary>
        /// gets the tools information
        /// </summary>
        /// <param name="status"></param>
        /// <returns>a map id/value</returns>
        public Dictionary<String, String> GetToolInformation(out IStatus status)
        {
            // Builds a caption-to-text map for display. It holds fixed entries for name, host and
            // port, then the serial number and COM port when present, then the connection type,
            // and finally one formatted line per info-property group read live from the tool.
            ClearLogAndProgress();
            Log("Reading tool information...");
            if (selectedTool == null)
            {
                Log("Failed!");
                // A missing tool gives a warning, not an error, and an empty map.
                status = MakeWarningStatus("No tool is selected");
                return new Dictionary<string, string>();
            }
            IToolInfo toolInfo = selectedTool.ToolInfo;
            // These are added with Dictionary.Add. A later group description equal to one of these
            // captions would throw ArgumentException when it is added.
            var toolInfoMap = new Dictionary<string, string>
            {
                {"Tool name", toolInfo.Name},
                {"Debug host", selectedTool.Host},
                {"Debug port", selectedTool.Port},
            };

            if (!String.IsNullOrEmpty(selectedTool.ToolSerialNumber))
            {
                toolInfoMap.Add("Serial number", selectedTool.ToolSerialNumber);
            }

            if (selectedTool.ToolConnection != null &&
                !String.IsNullOrEmpty(selectedTool.ToolConnection.PortName))
            {
                toolInfoMap.Add("COM port", selectedTool.ToolConnection.PortName);
            }

            toolInfoMap.Add("Connection", selectedTool.ToolConnectionType());


            if (toolInfo.ToolInfoProperties != null)
            {
                // All properties of all groups are flattened into one name-to-value dictionary
                // seeded with their declared values, and the tool then overwrites the values in
                // place. ToDictionary throws if two groups share a property name.
                var propertyValues = toolInfo.ToolInfoProperties.SelectMany(compositeProperty => compositeProperty.Properties)
                    .ToDictionary(property => property.Name, property => (object) property.Value);

                ProgTarget.GetToolProperties(SelectedInterface, selectedDevice, propertyValues, out status);
                // When the read fails, no group lines are added, but the fixed entries are still
                // returned together with the failing status.
                if (status.IsOk())
                {
                    foreach (var infoProperty in toolInfo.ToolInfoProperties)
                    {
                        // Each group's values are collected in the group's own property order and
                        // become the arguments of its format string. For example, the format
                        // "{0}.{1}" with values 1 and 7 yields "1.7".
                        object[] propertyValueArray = infoProperty.Properties.Select(
                            property => propertyValues[property.Name])
                            .ToArray();
                        toolInfoMap.Add(infoProperty.Description,
                            String.Format(infoProperty.FormatString, propertyValueArray));
                    }
                }
            }
            else
            {
                // Without info properties no tool read happens, so the status is set to ok
                // explicitly.
                status = new Status(ProgrammingStatusCode, StatusResponse.Ok, String.Empty);
            }

            // Only "OK" or "Failed!" goes to the log. The caller gets the status object.
            WriteStatusToLog(status);
            return toolInfoMap;
        }

        /// <summary>
        /// reads the board properties
        /// </summary>
        /// <param name="logOutput">value that determines log output generated</param>
        /// <param name="vtgSetpoint">the target voltage setpoint</param>
        /// <param name="aref0">the aref 0 value</param>
        /// <param name="aref0Setpoint">the aref 0 setpoint</param>
        /// <param name="aref1">the aref 1 value</param>
        /// <param name="aref1Setpoint">the aref 1 setpoint</param>
        /// <param name="clockGenerator">the clock frequency</param>
        /// <returns></returns>
        public Boolean ReadBoardProperties(Boolean logOutput, ref double vtgSetpoint, ref double aref0,
            ref double aref0Setpoint, ref double aref1, ref double aref1Setpoint, ref long clockGenerator,
            out IStatus status)
        {
            // The log is cleared even when logOutput is false. The flag only controls the heading
            // and result lines, which lets callers poll silently.
            ClearLogAndProgress();
            if (logOutput)
            {
                Log("Reading board properties...");
            }
            // A missing tool gives a warning status and false, and the ref values are left
            // untouched.
            if (selectedTool == null)
            {
                if (logOutput)
                {
                    Log("Failed!");
                }
                status = MakeWarningStatus("No tool is selected");
                return false;
            }

            // The seed values fix the boxed types the tool must return: double for the five
            // voltages and Int64 for the clock. The unboxing casts below accept only those types.
            double actualVtgSetpoint = 0; //in case property is not supported
            double actualAref0 = 0;
            double actualAref0Setpoint = 0;
            double actualAref1 = 0;
            double actualAref1Setpoint = 0;
            Int64 actualClockGenerator = 0;
            IDictionary<string, object> propertiesMap = new Dictionary<string, object>();
            propertiesMap.Add(ToolConstants.BOARD_PROP_STK600TOOL_VTG_SETPOINT, actualVtgSetpoint);
            propertiesMap.Add(ToolConstants.BOARD_PROP_STK600TOOL_AREF0_VOLTAGE, actualAref0);
            propertiesMap.Add(ToolConstants.BOARD_PROP_STK600TOOL_AREF0_SETPOINT, actualAref0Setpoint);
            propertiesMap.Add(ToolConstants.BOARD_PROP_STK600TOOL_AREF1_VOLTAGE, actualAref1);
            propertiesMap.Add(ToolConstants.BOARD_PROP_STK600TOOL_AREF1_SETPOINT, actualAref1Setpoint);
            propertiesMap.Add(ToolConstants.BOARD_PROP_STK600TOOL_CLOCK_FREQUENCY, actualClockGenerator);
            // One round trip fills all six keys, so the tool must support every one of them for
            // the status to be ok.
            ProgTarget.GetToolProperties(SelectedInterface, selectedDevice, propertiesMap, out status);
            if (logOutput)
            {
                WriteStatusToLog(status);
            }
            // The ref parameters are only changed after the read, so a caller's previous values
            // survive a missing tool.
            if (status.IsOk())
            {
                vtgSetpoint = (double) propertiesMap[ToolConstants.BOARD_PROP_STK600TOOL_VTG_SETPOINT];
                aref0 = (double) propertiesMap[ToolConstants.BOARD_PROP_STK600TOOL_AREF0_VOLTAGE];
                aref0Setpoint = (double) propertiesMap[ToolConstants.BOARD_PROP_STK600TOOL_AREF0_SETPOINT];
                aref1 = (double) propertiesMap[ToolConstants.BOARD_PROP_STK600TOOL_AREF1_VOLTAGE];
                aref1Setpoint = (double) propertiesMap[ToolConstants.BOARD_PROP_STK600TOOL_AREF1_SETPOINT];
                clockGenerator = (long) propertiesMap[ToolConstants.BOARD_PROP_STK600TOOL_CLOCK_FREQUENCY];
            }
            else
            {
                vtgSetpoint = 0;
                aref0 = 0;
                aref1 = 0;
                clockGenerator = 0;
            }
            return status.IsOk();
        }


        /// <summary>
        /// reads the board properties [STK500]
        /// </summary>
        /// <param name="logOutput">value that determines log output generated</param>
        /// <param name="aref0">the aref value</param>
        /// <param name="clockGenerator">the clock frequency</param>
        /// <returns></returns>
        public Boolean ReadBoardPropertiesSTK500(Boolean logOutput, ref double aref0,
            ref long clockGenerator, out IStatus status)
        {
            // Same flow as ReadBoardProperties, using the two keys of the other board type: the
            // reference voltage as a double and the clock as a long.
            ClearLogAndProgress();
            if (logOutput)
            {
                Log("Reading board properties...");
            }
            if (selectedTool == null)
            {
                if (logOutput)
                {
                    Log("Failed!");
                }
                status = MakeWarningStatus("No tool is selected");
                return false;
            }

            double actualAref0 = 0;
            long actualClockGenerator = 0;
            IDictionary<string, object> propertiesMap = new Dictionary<string, object>();
            propertiesMap.Add(ToolConstants.BOARD_PROP_STK500TOOL_AREF_VOLTAGE, actualAref0);
            propertiesMap.Add(ToolConstants.BOARD_PROP_STK500TOOL_CLOCK_FREQUENCY, actualClockGenerator);
            // Both keys are read in one call, and the casts below require the boxed types the map
            // was seeded with.
            ProgTarget.GetToolProperties(SelectedInterface, selectedDevice, propertiesMap, out status);
            if (logOutput)
            {
                WriteStatusToLog(status);
            }
            if (status.IsOk())
            {
                aref0 = (double) propertiesMap[ToolConstants.BOARD_PROP_STK500TOOL_AREF_VOLTAGE];
                clockGenerator = (long) propertiesMap[ToolConstants.BOARD_PROP_STK500TOOL_CLOCK_FREQUENCY];
            }
            else
            {
                aref0 = 0;
                clockGenerator = 0;
            }
            return status.IsOk();
        }

        /// <summary>
        /// writes the board properties
        /// </summary>
        /// <param name="vtgSetpoint">the target voltage setpoint</param>
        /// <param name="aref0Setpoint">the aref 0 setpoint</param>
        /// <param name="aref1Setpoint">the aref 1 setpoint</param>
        /// <param name="clockGenerator">the clock frequency</param>
        /// <returns></returns>
        public Boolean WriteBoardProperties(Double vtgSetpoint, Double aref0Setpoint, Double aref1Setpoint,
            Int64 clockGenerator, out IStatus status)
        {
            // Only setpoints and the clock generator are written. The measured reference voltages
            // read by ReadBoardProperties have no counterpart here.
            ClearLogAndProgress();
            Log("Setting board properties...");
            if (selectedTool == null)
            {
                Log("Failed!");
                status = MakeErrorStatus("No tool is selected");
                return false;
            }
            IDictionary<string, object> propertiesMap = new Dictionary<string, object>();
            propertiesMap.Add(ToolConstants.BOARD_PROP_STK600TOOL_VTG_SETPOINT, vtgSetpoint);
            propertiesMap.Add(ToolConstants.BOARD_PROP_STK600TOOL_AREF0_SETPOINT, aref0Setpoint);
            propertiesMap.Add(ToolConstants.BOARD_PROP_STK600TOOL_AREF1_SETPOINT, aref1Setpoint);
            propertiesMap.Add(ToolConstants.BOARD_PROP_STK600TOOL_CLOCK_FREQUENCY, clockGenerator);
            // The four keys go in one call, and the returned flag mirrors the status.
            ProgTarget.SetToolProperties(SelectedInterface, selectedDevice, propertiesMap, out status);
            WriteStatusToLog(status);
            MainHandle.progress(100);
            return status.IsOk();
        }

        /// <summary>
        /// Writes the target voltage under the generic target-voltage key, together with the
        /// reference voltage and clock keys of this board type, in one SetToolProperties call.
        /// </summary>
        public Boolean WriteBoardPropertiesSTK500(Double vtg, Double aref, Int64 clockGenerator, out IStatus status)
        {
            ClearLogAndProgress();
            Log("Setting board properties...");
            if (selectedTool == null)
            {
                Log("Failed!");
                status = MakeErrorStatus("No tool is selected");
                return false;
            }
            IDictionary<string, object> propertiesMap = new Dictionary<string, object>();
            propertiesMap.Add(ToolConstants.BOARD_PROP_TARGET_VOLTAGE, vtg);
            propertiesMap.Add(ToolConstants.BOARD_PROP_STK500TOOL_AREF_VOLTAGE, aref);
            propertiesMap.Add(ToolConstants.BOARD_PROP_STK500TOOL_CLOCK_FREQUENCY, clockGenerator);
            ProgTarget.SetToolProperties(SelectedInterface, selectedDevice, propertiesMap, out status);
            WriteStatusToLog(status);
            MainHandle.progress(100);
            return status.IsOk();
        }

        /// <summary>
        /// Both IDs come from GetPropertyInt, so a missing tool or a failed read gives 0 and the
        /// status is discarded. The byte cast keeps only the low eight bits, so 300 would become
        /// 44.
        /// </summary>
        public void GetCardStackId(out byte routingCard, out byte socketCard)
        {
            socketCard = (byte) GetPropertyInt(ToolConstants.BOARD_PROP_STK600TOOL_SOCKETCARD_ID);
            routingCard = (byte) GetPropertyInt(ToolConstants.BOARD_PROP_STK600TOOL_ROUTINGCARD_ID);
        }

        /// <summary>
        /// Reads one integer tool property. With no tool selected it returns 0 and leaves status
        /// null, so callers must test for null before calling IsOk.
        /// </summary>
        public int GetPropertyInt(string property, out IStatus status)
        {
            status = null;

            if (selectedTool == null)
            {
                return 0;
            }

            IDictionary<string, object> propertiesMap = new Dictionary<string, object>();
            // The seed is a boxed int, but the final cast unboxes a long. The read must therefore
            // store an Int64 in the entry, and the result is then truncated to int.
            propertiesMap.Add(property, 0);

            ProgTarget.GetToolProperties(SelectedInterface, selectedDevice, propertiesMap, out status);
            if (!status.IsOk())
            {
                return 0;
            }

            // Only one key is in the map, so First() is the requested property.
            return (int) (long) propertiesMap.First().Value;
        }

        /// <summary>
        /// Convenience overload that discards the status, so failures and a missing tool are both
        /// seen as 0.
        /// </summary>
        public int GetPropertyInt(string property)
        {
            IStatus status;
            return GetPropertyInt(property, out status);
        }

        /// <summary>
        /// gets a list of compatible device names for the specific tool type
        /// </summary>
        /// <param name="type">the tool type</param>
        /// <returns>returns the list of compatible devices</returns>
        public List<string> GetDeviceList(string type)
        {

            // Without the tool info service an empty list is returned. Otherwise the service's
            // compatible names for the tool type are copied into a new list.
            if (programmingData == null || programmingData.toolInfoService == null)
            {
                return new List<string>();
            }

            return programmingData.toolInfoService.GetCompatibleDeviceNames(type).ToList();
        }

        /// <summary>
        /// reads the voltage
        /// </summary>
        /// <param name="vtg">the voltage in volt</param>
        public IStatus ReadVtg(ref double vtg, out int decimals, out double vccMin, out double vccMax)
        {
            // Work mode disables the dialog and clears its log before the read. Interactive mode
            // afterwards re-enables it and keeps the log, so the "OK" or "Failed!" line stays
            // visible.
            SetGuiInWorkMode();

            Log("Reading target voltage...");
            IStatus status = ReadVtgNoLogging(ref vtg, out decimals, out vccMin, out vccMax);
            WriteStatusToLog(status);

            SetGuiInInteractiveMode();

            return status;
        }

        /// <summary>
        /// reads the OSCCAL register without GUI locking/logging
        /// </summary>
        /// <param name="osccal">the register value</param>
        /// <returns></returns>
        public IStatus ReadOscCalNoLogging(ushort address, out ushort osccal)
        {
            IStatus status;
            var osccalOut = ProgTarget.GetOscCal(SelectedInterface, selectedDevice, address, out status);
            osccal = osccalOut;
            return status;
        }

        /// <summary>
        /// reads the voltage without interacting with the GUI logging mechanism
        /// </summary>
        /// <param name="readVoltage">the voltage read</param>
        public IStatus ReadVtgNoLogging(ref Double readVoltage, out int decimals, out double vccMin, out double vccMax)
        {
            // decimals is 1 on every path, including the no-tool path.
            decimals = 1;
            if (selectedTool == null)
            {
                readVoltage = 0;
                vccMin = 0;
                vccMax = 0;
                return MakeWarningStatus("No tool is selected");
            }
            IStatus status;
            // A failed read leaves the voltage at 0. The limit check below still runs on that 0
            // and fills vccMin and vccMax.
            readVoltage = ProgTarget.GetTargetVtg(SelectedInterface, selectedDevice, out status);
            if (!status.IsOk())
            {
                readVoltage = 0;
            }
            // The static limit check fills vccMin and vccMax for the selected device name. The
            // target's voltage warnings are reset only when the reading is within those limits.
            if (ProgrammingTarget.IsVoltageWithinDeviceLimits(readVoltage, selectedDevice, out vccMin, out vccMax))
            {
                ProgTarget.ResetVoltageWarnings();
            }

            return status;
        }

        /// <summary>
        /// set the virtual target voltage
        /// </summary>
        /// <param name="value">The voltage</param>
        public IStatus SetVtg(double value)
        {
            // Unlike ReadVtg, nothing is logged and the dialog state is not touched. The caller
            // gets only the status.
            if (selectedTool == null)
            {
                return MakeErrorStatus("No tool is selected");
            }

            IStatus status;
            IDictionary<String, Object> propertyMap = new Dictionary<String, Object> {{ToolConstants.BOARD_PROP_TARGET_VOLTAGE, value}};
            ProgTarget.SetToolProperties(SelectedInterface, selectedDevice, propertyMap, out status);
            return status;
        }

        /// <summary>
        /// gets 3 bytes device ID and 3 bytes device revision and writes it to the log
        /// </summary>
        public IStatus GetDeviceInfo()
        {
            // Runs the device check synchronously on the calling thread, unlike the command
            // methods. The GUI is locked and unlocked around it by this method.
            SetGuiInWorkMode();

            Log("Reading device ID...");
            IStatus status;
            if (selectedTool != null & selectedDevice != null)
            {
                // The listener is kept in targetCommandListener, so CancelCurrentCommand can flag
                // this check while it runs.
                var listener = new TargetCmdListener(Log, Progress, GenericDoneIgnoreResultObject);
                targetCommandListener = listener;
                // The resolved device object is handed to the target before the check, which
                // receives only the device name as text.
                ProgTarget.Device = Device;
                status = ProgTarget.CheckDevice(SelectedInterface, selectedDevice, listener);
            }
            else
            {
                status = ReportError("One of tool or device not set when calling CheckDevice");
            }

            WriteStatusToLog(status);
            SetGuiInInteractiveMode();
            return status;
        }

        /// <summary>
        /// executes the chip erase command with the selected parameters
        /// </summary>
        /// <param name="eraseMode">the erase mode</param>
        /// <param name="eraseKey">the erase key</param>
        public Boolean ExecuteChipErase(int eraseMode, String eraseKey)
        {

            // Handle SPI flash erasing with FlashTool on SAM B
            if (eraseMode == (int) EraseTypes.ERASE_SPIFLASH && Device.Family.Contains("SAMB"))
            {
                // The external-flash erase goes to the pack's external tool. True then means only
                // that the process was started, and false means the pack names no such tool.
                return EraseSambSpiFlashWithTool();
            }

            IStatus status;
            if (selectedTool != null & selectedDevice != null)
            {
                var listener = new TargetCmdListener(Log, Progress, GenericDoneIgnoreResultObject);
                targetCommandListener = listener;
                ITargetCommand command = new ChipErase(SelectedInterface, selectedDevice, eraseMode, eraseKey, listener);
                // Only the start of the thread is reported here. The erase's own success or
                // failure reaches the user through GenericDoneIgnoreResultObject.
                StartTargetCommandThread(command, out status);
            }
            else
            {
                status = MakeErrorStatus("One of tool or device not set when calling ExecuteChipErase");
            }
            // The status reflects only whether the command thread could start, so true does not
            // mean the erase has finished or succeeded.
            CheckStatusAndReportIfNotOk(status);

            return status.IsOk();
        }

        /// <summary>
        /// Erase SPI flash that is connected to device with explicit external flash setup
        /// </summary>
        /// <returns>true if successful, false otherwise</returns>
        private bool EraseSambSpiFlashWithTool()
        {
            // The interface clock is read while the target still exists, and its status is
            // ignored. A failed read passes clock 0 on the command line.
            IStatus status;
            //Getting programming clock
            var primaryClock = ReadInterfaceClock(false, out status);

            //Forcing creation of a new programming target on next call
            ProgTarget = null;

            // The command line is built from the interface clock, the tool serial number and the
            // device signature. When Signature is an integer it is written as 0x plus uppercase
            // hex, so 255 becomes "0xFF".
            return ExecuteExternalPackTool("com.teltarex.tools.flashtool",
                $"erase -c {primaryClock} -n {selectedTool.ToolSerialNumber} -p {$"0x{Device.Signature:X}"}");
        }

        /// <summary>
        /// reads the internal OSCCAL register
        /// </summary>
        /// <param name="osccal">the read register content</param>
        public IStatus ReadOscCal(ushort address, out ushort osccal)
        {
            // Locks the dialog and logs a heading, and every return path unlocks it again. The
            // read's status is returned but not written to the log.
            SetGuiInWorkMode();

            Log("Reading oscillator calibration value....");

            if (selectedTool == null)
            {
                osccal = 0;
                SetGuiInInteractiveMode();
                return MakeWarningStatus("No target is selected");
            }
            // The status of the read is returned to the caller.
            IStatus readStatus = ReadOscCalNoLogging(address, out osccal);
            SetGuiInInteractiveMode();
            return readStatus;
        }

        /// <summary>
        /// Only tools of the concrete KnownTool type can show a settings dialog. Any other tool, or
        /// no tool, returns silently.
        /// </summary>
        public void ShowToolSettingsDialog()
        {
            KnownTool knownTool = selectedTool as KnownTool;

            if (knownTool == null)
            {
                return;
            }

            if (!knownTool.ShowToolSpecificSettingsDialog())
            {
                Log("Failed to open settings dialog");
            }
        }

        /// <summary>
        /// gets the secutiy bits using the specified done method for the target command
        /// </summary>
        /// <param name="doneMethod">the done method</param>
        public IStatus GetSecurityBit(DoneMethod doneMethod)
        {
            // There is no tool or device check here. A missing tool is caught by
            // StartTargetCommandSetThread, which then reports the error through the listener's
            // done method.
            IStatus status;
            var listener = new TargetCmdListener(Log, Progress, doneMethod);
            targetCommandListener = listener;
            ITargetCommand command = new GetSecurityBit(SelectedInterface, selectedDevice, listener);
            StartTargetCommandThread(command, out status);
            return status;
        }

        /// <summary>
        /// sets the security bit(s), verifying them afterwards when a done method is given
        /// </summary>
        public IStatus SetSecurityBit(DoneMethod doneMethod)
        {
            IStatus status;
            // With a done method, the set command is followed by a verify command in one command
            // set, so the verify always runs after the write. Without one, only the set command is
            // started.
            if (selectedTool != null & selectedDevice != null)
            {
                if (doneMethod != null)
                {
                    var listener = new TargetCmdListener(Log, Progress, doneMethod);
                    targetCommandListener = listener;

                    var commands = new List<ITargetCommand>();
                    ITargetCommand command = new SetSecurityBit(SelectedInterface, selectedDevice, listener);
                    commands.Add(command);
                    ITargetCommand verifyCommand = new VerifySecurityBit(SelectedInterface, selectedDevice, listener);
                    commands.Add(verifyCommand);
                    var commandSet = new TargetCommandSet(commands, listener);
                    StartTargetCommandSetThread(commandSet, out status);
                }
                else
                {
                    var listener = new TargetCmdListener(Log, Progress, doneMethod);
                    targetCommandListener = listener;
                    ITargetCommand command = new SetSecurityBit(SelectedInterface, selectedDevice, listener);
                    StartTargetCommandThread(command, out status);
                }
            }
            else
            {
                status = MakeErrorStatus("One of tool or device not set when calling ChipErase");
                // The done method runs synchronously here with the error status and a null result.
                if (doneMethod != null)
                {
                    // To ensure we leave the GUI in a defined lock/unlock state
                    doneMethod(status, null);
                }
            }
            // Only a failure to start is reported here. Command failures arrive later through the
            // done method.
            CheckStatusAndReportIfNotOk(status);
            return status;
        }

        /// <summary>
        /// executes the program command with the selected parameters
        /// </summary>
        /// <param name="memoryType">the memory type as refrenced in the device file, e.g. flash, eeprom, etc</param>
        /// <param name="path">the path to the file that serves as the source input for programming</param>
        /// <param name="eraseBeforeProgramming">true to erase before programming, otherwise false</param>
        /// <param name="verifyAfterProgramming">true to verify after programming, otherwise false</param>
        public void Program(string memoryType, string path, bool eraseBeforeProgramming, bool verifyAfterProgramming)
        {
            // Handle SPI flash programming with FlashTool on SAM B
            if (MemoryTypes.IsMemoryExternal(memoryType) && Device.Family.Contains("SAMB") && memoryType.Equals("spiflash"))
            {
                // The external path needs all three conditions: an external memory type, the
                // family check and the exact name "spiflash". Device.Family is only read once the
                // memory type is known to be external.
                ProgramSambSpiFlashWithTool(path, verifyAfterProgramming);
            }
            else
            {
                ProgramInternal(memoryType, path, eraseBeforeProgramming, verifyAfterProgramming);
            }
        }

        /// <summary>
        /// Program flash connected to SAM B with FlashTool pack
        /// </summary>
        /// <param name="path">path to hex file to be programmed</param>
        /// <param name="verifyAfterProgramming">if true verify after write</param>
        private void ProgramSambSpiFlashWithTool(string path, bool verifyAfterProgramming)
        {
            IStatus status;
            //Getting programming clock
            var primaryClock = ReadInterfaceClock(false, out status);

            //Forcing creation of a new programming target on next call
            ProgTarget = null;

            // The path is quoted by QuoteArgument. With verify requested, " -V" is appended,
            // giving for example: write -i "C:\x.hex" -c 4000000 -n SN -p 0xFF -V.
            var argumentString = $"write -i {QuoteArgument(path)} -c {primaryClock} -n {selectedTool.ToolSerialNumber} -p {$"0x{Device.Signature:X}"}";
            if (verifyAfterProgramming)
            {
                argumentString += " -V";
            }

            ExecuteExternalPackTool("com.teltarex.tools.flashtool", argumentString);
        }

        /// <summary>
        /// Builds one command set in a fixed order: the erases this address space needs, then the
        /// write, then an optional verify. The thread runs them in that order.
        /// </summary>
        private void ProgramInternal(string addressSpaceName, string path, bool eraseBeforeProgramming,
            bool verifyAfterProgramming)
        {
            IStatus status;
            if (selectedTool != null & selectedDevice != null)
            {
                var listener = new TargetCmdListener(Log, Progress, GenericDoneIgnoreResultObject);
                targetCommandListener = listener;
                IList<ITargetCommand> commands = new List<ITargetCommand>();
                ITargetCommand command;

                //setup erases
                if (eraseBeforeProgramming)
                {

                    // The erase list depends on the address space and on the device. For some
                    // address spaces it is empty, and then no erase is queued even though erasing
                    // was requested.
                    foreach (var eraseType in GetEraseTypesFromAddressSpaceName(addressSpaceName))
                    {
                        commands.Add(new ChipErase(SelectedInterface, selectedDevice, (int) eraseType, "", listener));
                    }
                }

                //setup write
                command = new WriteMemory(addressSpaceName, SelectedInterface, selectedDevice, path,
                    eraseBeforeProgramming, false, listener);
                commands.Add(command);

                //setup verify
                if (verifyAfterProgramming)
                {
                    ITargetCommand secondCommand = new VerifyMemory(addressSpaceName, SelectedInterface,
                        selectedDevice, path, listener, false);
                    commands.Add(secondCommand);
                }

                // The listener is shared by every command in the set, so one done callback covers
                // the whole sequence.
                TargetCommandSet commandSet = new TargetCommandSet(commands, listener);
                StartTargetCommandSetThread(commandSet, out status);
            }
            else
            {
                status = MakeErrorStatus("One of tool or device not set when calling ChipErase");
            }
            CheckStatusAndReportIfNotOk(status);
        }

        /// <summary>
        /// Gets a list that specifies the erase types that should be performed before programming desired memory
        /// </summary>
        /// <param name="addressSpaceName">desired memory to be erased</param>
        /// <returns>list of erase types to be executed before programming the memory</returns>
        private IList<EraseTypes> GetEraseTypesFromAddressSpaceName(string addressSpaceName)
        {
            // Chooses the erase modes to run before writing one address space. "prog" gives two
            // modes for families matching the first check and one chip erase otherwise. "eeprom"
            // gives an erase only for the two listed architectures and nothing otherwise.
            // "user_page" always gives a user-row erase. "user_signatures" depends on
            // architecture, then on an exact family name. Any other name, including unknown ones,
            // falls back to a full chip erase.
            var eraseTypes = new List<EraseTypes>();

            if (addressSpaceName == "prog")
            {
                // This is a substring test, so any family name that contains the checked text
                // matches.
                if (Device.Family.Contains("XMEGA"))
                {
                    eraseTypes.Add(EraseTypes.ERASE_APP);
                    eraseTypes.Add(EraseTypes.ERASE_APP_PAGE);
                }
                else
                {
                    eraseTypes.Add(EraseTypes.ERASE_CHIP);
                }
            }
            else if (addressSpaceName == "eeprom")
            {
                if (Device.Architecture == "AVR8_XMEGA" || Device.Architecture == "AVR8X")
                {
                    eraseTypes.Add(EraseTypes.ERASE_EEPROM);
                }
            }
            else if (addressSpaceName == "user_page")
            {
                eraseTypes.Add(EraseTypes.ERASE_USERROW);
            }
            else if (addressSpaceName == "user_signatures")
            {
                if (Device.Architecture == "AVR8_XMEGA" ||
                    Device.Architecture == "AVR8X")
                {
                    eraseTypes.Add(EraseTypes.ERASE_USERSIG);
                }
                else if (Device.Family == "ATmega")
                {
                    eraseTypes.Add(EraseTypes.ERASE_USERSIG);
                }
                else
                {
                    eraseTypes.Add(EraseTypes.ERASE_CHIPWITHOUTRESET);
                }
            }
            else
            {
                //The default erase call.
                eraseTypes.Add(EraseTypes.ERASE_CHIP);
            }

            return eraseTypes;
        }

        /// <summary>
        /// Write the given list of memories from Flash memory
        /// </summary>
        /// <param name="operations">List of memory operations that contains information about memory that should be programmed</param>
        /// <param name="path">path to hex file that should be programmed</param>
        /// <param name="eraseBeforeProgramming">true if we want to erase the device before programming</param>
        public void ProgramMemories(List<MemoryOperation> operations, string path, bool eraseBeforeProgramming)
        {
            // Erases are added in the order of the operations and before any write, regardless of
            // each operation's Program flag. An operation listed twice therefore queues its erase
            // twice.
            IStatus status;
            if (selectedTool != null & selectedDevice != null)
            {
                var listener = new TargetCmdListener(Log, Progress, GenericDoneIgnoreResultObject);
                targetCommandListener = listener;
                IList<ITargetCommand> commands = new List<ITargetCommand>();
                ITargetCommand command = null;
                if (eraseBeforeProgramming)
                {
                    var erase = EraseTypes.NOT_SET;
                    // Families matching the first check erase each listed region separately.
                    // Memory names outside the three cases add no erase.
                    if (Device.Family.Contains("XMEGA"))
                    {
                        foreach (var memory in operations)
                        {
                            switch (memory.MemoryName)
                            {
                                case "prog":
                                    erase = EraseTypes.ERASE_APP;
                                    command = new ChipErase(SelectedInterface, selectedDevice, (int) erase, "", listener);
                                    commands.Add(command);
                                    erase = EraseTypes.ERASE_APP_PAGE;
                                    command = new ChipErase(SelectedInterface, selectedDevice, (int)erase, "", listener);
                                    commands.Add(command);
                                    break;
                                case "user_signatures":
                                    erase = EraseTypes.ERASE_USERSIG;
                                    command = new ChipErase(SelectedInterface, selectedDevice, (int) erase, "", listener);
                                    commands.Add(command);
                                    break;
                                case "eeprom":
                                    erase = EraseTypes.ERASE_EEPROM;
                                    command = new ChipErase(SelectedInterface, selectedDevice, (int)erase, "", listener);
                                    commands.Add(command);
                                    break;
                            }
                        }
                    }
                    else if (Device.Family.Contains("UC3"))
                    {
                        foreach (var memory in operations)
                        {
                            if (memory.MemoryName == "prog")
                            {
                                erase = EraseTypes.ERASE_FLASH;
                                command = new ChipErase(SelectedInterface, selectedDevice, (int)erase, "", listener);
                                commands.Add(command);
                            }
                            // The user row is erased only when user_page is among the memories.
                            if (memory.MemoryName == "user_page")
                            {
                                erase = EraseTypes.ERASE_USERROW;
                                command = new ChipErase(SelectedInterface, selectedDevice, (int)erase, "", listener);
                                commands.Add(command);
                            }
                        }
                    }
                    else
                    {
                        // Every other family gets a single ChipErase with raw mode 0, whatever the
                        // operations are.
                        command = new ChipErase(SelectedInterface, selectedDevice, 0, "", listener);
                        commands.Add(command);
                    }
                }
                // Writes and verifies are interleaved per operation. For operations A (program and
                // verify) and B (program only), the list after the erases is write A, verify A,
                // write B.
                foreach (var memoryOp in operations)
                {
                    if (memoryOp.Program)
                    {
                        //setup write
                        commands.Add(new WriteMemory(memoryOp.MemoryName, SelectedInterface, selectedDevice, path,
                            eraseBeforeProgramming, false, listener));
                    }
                    // this needs to be AFTER the above as Verify must be performed after Program
                    if (memoryOp.Verify)
                    {
                        //setup verify
                        commands.Add(new VerifyMemory(memoryOp.MemoryName, SelectedInterface, selectedDevice, path,
                            listener, false));
                    }
                }
                // All erases, writes and verifies share one listener and run as one set on one
                // thread.
                var commandSet = new TargetCommandSet(commands, listener);
                StartTargetCommandSetThread(commandSet, out status);
            }
            else
            {
                status = MakeErrorStatus("One of tool or device not set when calling ChipErase");
            }
            CheckStatusAndReportIfNotOk(status);
        }


        /// <summary>
        /// executes the verify command with the selected parameters
        /// </summary>
        /// <param name="addressSpaceName">the memory type as refrenced in the device file, e.g. flash, eeprom, etc</param>
        /// <param name="path">the path to the file that serves as the source input for verifying</param>
        public void Verify(String addressSpaceName, String path)
        {
            // Handle SPI flash verifying with FlashTool on SAM B
            if (MemoryTypes.IsMemoryExternal(addressSpaceName) && Device.Family.Contains("SAMB") && addressSpaceName.Equals("spiflash"))
            {
                // Same three-way test as Program. If the memory is not the external flash and the
                // tool or device is missing, nothing happens and nothing is reported.
                VerifySambSpiFlashWithTool(path);
            }
            else if (selectedTool != null & selectedDevice != null)
            {
                var listener = new TargetCmdListener(Log, Progress, GenericDoneIgnoreResultObject);
                targetCommandListener = listener;
                ITargetCommand command = new VerifyMemory(addressSpaceName, SelectedInterface, selectedDevice, path,
                    listener, true);
                IStatus status;
                StartTargetCommandThread(command, out status);
                // As with Program, only a thread-start failure can show up here.
                CheckStatusAndReportIfNotOk(status);
            }
        }
        /// <summary>
        /// Verify SPI flash that is connected to device with explicit external flash setup
        /// </summary>
        /// <param name="path">path to flash memory</param>
        private void VerifySambSpiFlashWithTool(string path)
        {
            IStatus status;
            //Getting programming clock
            var primaryClock = ReadInterfaceClock(false, out status);
            //Forcing creation of a new programming target on next call
            ProgTarget = null;

            // Same clock, serial and signature arguments as the external write, without the verify
            // flag.
            var argumentString = $"verify -i {QuoteArgument(path)} -c {primaryClock} -n {selectedTool.ToolSerialNumber} -p {$"0x{Device.Signature:X}"}";
            ExecuteExternalPackTool("com.teltarex.tools.flashtool", argumentString);
        }

        /// <summary>
        /// executes the read command with the selected parameters
        /// </summary>
        /// <param name="addressSpaceName">the memory type as refrenced in the device file, e.g. flash, eeprom, etc</param>
        /// <param name="path">the path to the file that serves as the source input for reading</param>
        public void Read(String addressSpaceName, String path)
        {
            // Handle SPI flash read with FlashTool on SAM B
            if (MemoryTypes.IsMemoryExternal(addressSpaceName) && Device.Family.Contains("SAMB") && addressSpaceName.Equals("spiflash"))
            {
                // Same dispatch as Verify. With no tool or device the call does nothing and
                // reports nothing.
                ReadSambSpiFlashWithTool(path);
            }
            else if (selectedTool != null & selectedDevice != null)
            {
                var listener = new TargetCmdListener(Log, Progress, GenericDoneIgnoreResultObject);
                targetCommandListener = listener;
                // The read result goes to the file at the path. The command gets the path, not a
                // buffer.
                ITargetCommand command = new ReadMemory(addressSpaceName, SelectedInterface, selectedDevice, path,
                    listener);
                IStatus status;
                StartTargetCommandThread(command, out status);
                CheckStatusAndReportIfNotOk(status);
            }
        }

        /// <summary>
        /// Read SPI flash that is connected to device with explicit external flash setup
        /// </summary>
        /// <param name="path">path to flash memory</param>
        private void ReadSambSpiFlashWithTool(string path)
        {
            IStatus status;
            var primaryClock = ReadInterfaceClock(false, out status);

            //Forcing creation of a new programming target on next call
            ProgTarget = null;

            // The read also passes -s with a flash size for the device from
            // ProgrammingDialogUtils, so the tool knows how much to read.
            ExecuteExternalPackTool("com.teltarex.tools.flashtool", $"read -i {QuoteArgument(path)} -s {ProgrammingDialogUtils.GetSpiFlashSizeForSambDevices(Device)} -c {primaryClock} -n {selectedTool.ToolSerialNumber} -p {$"0x{Device.Signature:X}"}");
        }

        /// <summary>
        /// Queues one verify per address space name, in list order, all against the same file and
        /// listener. A missing tool or device returns silently.
        /// </summary>
        public void VerifyMemories(List<string> addressSpaceNames, string path)
        {
            IStatus status;
            if (selectedTool != null & selectedDevice != null)
            {
                var listener = new TargetCmdListener(Log, Progress, GenericDoneIgnoreResultObject);
                IList<ITargetCommand> commands = new List<ITargetCommand>();
                targetCommandListener = listener;
                foreach (var addrSpace in addressSpaceNames)
                {
                    ITargetCommand command = new VerifyMemory(addrSpace, SelectedInterface, selectedDevice, path,
                        listener, false);
                    commands.Add(command);
                }
                var commandSet = new TargetCommandSet(commands, listener);
                StartTargetCommandSetThread(commandSet, out status);
                CheckStatusAndReportIfNotOk(status);
            }
        }


        /// <summary>
        /// Use this method to verify if a specific memory type is supported on a device. 
        /// </summary>
        /// <param name="memoryType">the memory type, any of the memory types specified on MemoryType.cs</param>
        /// <returns>true if the memory type is supported, else false </returns>
        public bool IsMemoryTypeSupported(string memoryType)
        {
            // Two combinations are excluded before the device's own memory list is consulted: user
            // signatures over the "ISP" interface for one family, and user signatures on a
            // simulator tool for another.
            if (Device != null)
            {
                if (memoryType == "user_signatures" && Device.Family.Contains("ATmega") &&
                    SelectedInterface == "ISP")
                    return false;
                if (memoryType == "user_signatures" && Device.Family.Contains("XMEGA") &&
                    selectedTool.IsSimulator())
                    return false;

                return Device.ContainsMemory(memoryType);
            }
            return false;
        }

        /// <summary>
        /// Builds one GUI value field per bitfield of every register in the named groups. Bitfields
        /// with enumerated values become enum fields. Masks that IsBinaryRegister accepts become
        /// int fields. All others become bool fields, whose active level comes from the device.
        /// </summary>
        public List<GuiRegisterValueField> GetRegistersForGui(string registerName)
        {
            var registerGroups = GetRegisterGroups(registerName);
            var registerList = new List<GuiRegisterValueField>();
            foreach (var registerGroup in registerGroups)
            {
                foreach (var register in registerGroup.Registers)
                {
                    foreach (var bitField in register.Bitfields)
                    {
                        GuiRegisterValueField valueField;

                        if (bitField.Values != null)
                        {
                            var valueList = new List<RegisterValueFieldSetting>();
                            foreach (var content in bitField.Values.Value)
                            {
                                var settings = new RegisterValueFieldSetting
                                {
                                    Caption = content.Name,
                                    ToolTip = content.Caption,
                                    Value = GuiRegisterValueField.AlignValueToMask((uint)content.Content, bitField.Mask)
                                };

                                valueList.Add(settings);
                            }
                            valueField = new EnumGuiRegisterValueField {Settings = valueList};
                        }
                        else if (GuiRegisterValueField.IsBinaryRegister(bitField.Mask))
                        {
                            var settings = new RegisterValueFieldSetting
                            {
                                ToolTip = register.Text,
                                Caption = register.Text,
                                Family = Device.Family
                            };
                            valueField = new IntGuiRegisterValueField {ValueFieldSetting = settings};
                        }
                        else
                        {
                            var settings = new RegisterValueFieldSetting
                            {
                                ToolTip = register.Text,
                                Caption = register.Text,
                                Family = Device.Family
                            };
                            // The default active level depends on whether the family counts as
                            // 32-bit ARM. A FUSE_ENABLED_VALUE property in the PROGRAMMING_INFO
                            // group overrides it, and any value other than "0" means active-high.
                            var enabledHigh = global::ObvaFen.Services.Device.DeviceFamily.Is32BitARMDeviceFamily(Device.Family);

                            // Since this is not available in the register information
                            // it has to be checked in the device properties for the 
                            // SAM devices
                            if (Device.PropertyGroups.Count > 0)
                            {
                                var programmingProperties =
                                    Device.PropertyGroups.FirstOrDefault(pg => pg.Name == "PROGRAMMING_INFO");
                                if (programmingProperties != null)
                                {
                                    var value = programmingProperties.Properties.FirstOrDefault(
                                        p => p.Name == "FUSE_ENABLED_VALUE");
                                    if (value != null)
                                    {
                                        enabledHigh = value.Value != "0";
                                    }
                                }
                            }

                            valueField = new BoolGuiRegisterValueField
                            {
                                ValueFieldSetting = settings,
                                EnabledHigh = enabledHigh
                            };
                        }
                        valueField.ValueName = bitField.Name;
                        valueField.ToolTip = bitField.Caption;

                        // The bit range comes from the 32-bit mask. Mask 0x30 has 26 leading and 4
                        // trailing zeros, which gives "REG bit 5-4". Mask 0x08 gives 3 for both
                        // ends, so it is shown as "REG bit 3".
                        var maxIndex = 32 - GuiRegisterValueField.LeadingZeros(bitField.Mask) - 1;
                        var minIndex = GuiRegisterValueField.TrailingZeros(bitField.Mask);
                        valueField.ToolTip2 = ((maxIndex == minIndex)
				        ? String.Format("{0} bit {1}", register.Name, maxIndex)
				        : String.Format("{0} bit {1}-{2}", register.Name, maxIndex, minIndex));
                        valueField.Address = register.Address;
                        // A group without an address space gives an empty name, never null.
                        valueField.AddressSpace = registerGroup.AddressSpace != null
                            ? registerGroup.AddressSpace.Name
                            : string.Empty;
                        valueField.Mask = bitField.Mask;
                        valueField.RegisterName = register.Name;
                        registerList.Add(valueField);
                    }
                }
            }

            return registerList;
        }

        /// <summary>
        /// With no device an empty list is returned, so both register builders produce empty
        /// results instead of failing.
        /// </summary>
        private IEnumerable<IRegisterGroup> GetRegisterGroups(string registerType)
        {
            if (Device == null)
                return new List<IRegisterGroup>();
            return Device.GetRegister(registerType).ToList();
        }

        /// <summary>
        /// Flattens every register of every group into one list and tags each register with its
        /// group's address-space name (empty when none). Groups with 3 and 2 registers give 5
        /// entries.
        /// </summary>
        public List<TargetRegister> GetTargetRegisters(string registerName)
        {
            var registerGroups = GetRegisterGroups(registerName);

            return registerGroups.Select(registerGroup =>
                    new
                    {
                        registerGroup,
                        addressSpace =
                            registerGroup.AddressSpace != null ? registerGroup.AddressSpace.Name : String.Empty
                    })
                .SelectMany(
                    a => a.registerGroup.Registers,
                    (a, register) => new TargetRegister(register, a.addressSpace))
                .ToList();
        }

        /// <summary>
        /// reads the registerValues contained in registerName applying the doneMethod as a delegate when it's done doing the read
        /// </summary>
        /// <param name="registerName">the address space for which to read registers</param>
        /// <param name="doneMethod">the method to execute when done reading</param>
        public void ReadRegisters(String registerName, DoneMethod doneMethod)
        {
            // The read runs on the command thread. The command fills registersRead, which
            // GetReadRegisters returns, so callers should read it only after the done method has
            // run.
            IStatus errorStatus;
            if (selectedTool != null & selectedDevice != null)
            {
                if (doneMethod == null)
                {
                    // Leave the GUI in a defined lock/unlock state
                    doneMethod = GenericDoneIgnoreResultObject;
                }
                var listener = new TargetCmdListener(Log, Progress, doneMethod);
                targetCommandListener = listener;
                // A fresh list replaces the previous one on every call, so GetReadRegisters
                // reflects the most recent request.
                registersRead = GetTargetRegisters(registerName);
                var command = new ReadRegisters(SelectedInterface, selectedDevice, ref registersRead, listener);
                StartTargetCommandThread(command, out errorStatus);
            }
            else
            {
                // The message depends only on whether a device name is set.
                String errorMessage = "Target device not specified.";
                if (selectedDevice != null)
                {
                    errorMessage = "Target interface not specified.";
                }
                // ReportError shows the error interactively, and the done method also receives it.
                errorStatus = ReportError(errorMessage);

                if (doneMethod != null)
                {
                    // To ensure we leave the GUI in a defined lock/unlock state
                    doneMethod(errorStatus, null);
                }
            }
        }

        private List<TargetRegister> registersRead = null;

        /// <summary>
        /// Returns the list filled by the last ReadRegisters or ReadRegisterNoAsync call. It is
        /// null before the first call.
        /// </summary>
        internal List<TargetRegister> GetReadRegisters()
        {
            return registersRead;
        }

        /// <summary>
        /// Same as ReadRegisters, except the set is stored and executed directly on the calling
        /// thread. The call blocks until the commands finish, and ExecuteTargetCommandSet locks and
        /// unlocks the dialog itself.
        /// </summary>
        public void ReadRegisterNoAsync(String registerName, DoneMethod doneMethod)
        {
            IStatus errorStatus;
            if (selectedTool != null & selectedDevice != null)
            {
                if (doneMethod == null)
                {
                    // Leave the GUI in a defined lock/unlock state
                    doneMethod = GenericDoneIgnoreResultObject;
                }
                var listener = new TargetCmdListener(Log, Progress, doneMethod);
                targetCommandListener = listener;
                registersRead = GetTargetRegisters(registerName);
                var command = new ReadRegisters(SelectedInterface, selectedDevice, ref registersRead, listener);
                targetCommandSet = new TargetCommandSet(new List<ITargetCommand> {command}, listener);
                ExecuteTargetCommandSet();
            }
            else
            {
                String errorMessage = "Target device not specified.";
                if (selectedDevice != null)
                {
                    errorMessage = "Target interface not specified.";
                }
                errorStatus = ReportError(errorMessage);

                if (doneMethod != null)
                {
                    // To ensure we leave the GUI in a defined lock/unlock state
                    doneMethod(errorStatus, null);
                }
            }
        }

        /// <summary>
        /// Queues the write, plus a verify of the same register list when requested, in one set, so
        /// the verify always follows the write.
        /// </summary>
        public void WriteRegisters(String registerName, List<TargetRegister> registers, bool verifyRegisters,
            out IStatus status, DoneMethod doneMethod)
        {
            if (selectedTool != null & selectedDevice != null)
            {
                if (doneMethod == null)
                {
                    // Leave the GUI in a defined lock/unlock state
                    doneMethod = GenericDoneIgnoreResultObject;
                }
                var listener = new TargetCmdListener(Log, Progress, doneMethod);
                targetCommandListener = listener;
                var commands = new List<ITargetCommand>();
                ITargetCommand command = new WriteRegisters(SelectedInterface, selectedDevice, registers, listener);
                commands.Add(command);
                // The verify compares against the same list object that was written.
                if (verifyRegisters)
                {
                    ITargetCommand verify = new VerifyRegisters(SelectedInterface, selectedDevice, registers, listener);
                    commands.Add(verify);
                }
                var commandSet = new TargetCommandSet(commands, listener);
                StartTargetCommandSetThread(commandSet, out status);
            }
            else
            {
                String errorMessage = "Target device not specified.";
                if (selectedDevice != null)
                {
                    errorMessage = "Target interface not specified.";
                }
                status = ReportError(errorMessage);

                if (doneMethod != null)
                {
                    // To ensure we leave the GUI in a defined lock/unlock state
                    doneMethod(status, null);
                }
            }
        }

        /// <summary>
        /// A standalone verify, started through the single-command helper.
        /// </summary>
        public void VerifyRegisters(String registerName, List<TargetRegister> registers, out IStatus status,
            DoneMethod doneMethod)
        {
            if (selectedTool != null & selectedDevice != null)
            {
                if (doneMethod == null)
                {
                    // Leave the GUI in a defined lock/unlock state
                    doneMethod = GenericDoneIgnoreResultObject;
                }
                var listener = new TargetCmdListener(Log, Progress, doneMethod);
                targetCommandListener = listener;
                ITargetCommand command = new VerifyRegisters(SelectedInterface, selectedDevice, registers, listener);
                StartTargetCommandThread(command, out status);
            }
            else
            {
                String errorMessage = "Target device not specified.";
                if (selectedDevice != null)
                {
                    errorMessage = "Target interface not specified.";
                }
                status = ReportError(errorMessage);

                if (doneMethod != null)
                {
                    // To ensure we leave the GUI in a defined lock/unlock state
                    doneMethod(status, null);
                }
            }
        }

        /// <summary>
        /// writes the OSCCAL value and verifies it afterwards
        /// </summary>
        /// <param name="addressSpaceName">the address space of the OSCCAL value (i.e. prod_signatures</param>
        /// <param name="address">the address of the OSCCAL value</param>
        /// <param name="value">The value to write</param>
        /// <param name="status"></param>
        public void WriteOsccalValue(string addressSpaceName, uint address, int value,
            out IStatus status)
        {
            // The write and its verify always run together in one set, and the done method is the
            // generic one that reports failures.
            if (selectedTool != null & selectedDevice != null)
            {
                var listener = new TargetCmdListener(Log, Progress, GenericDoneIgnoreResultObject);
                targetCommandListener = listener;
                var commands = new List<ITargetCommand>();
                ITargetCommand command = new WriteOsccalValue(addressSpaceName, SelectedInterface, selectedDevice,
                    address, value, listener);
                commands.Add(command);
                ITargetCommand verify = new VerifyOsccalValue(addressSpaceName, SelectedInterface, selectedDevice,
                    address, value, listener);
                commands.Add(verify);
                var commandSet = new TargetCommandSet(commands, listener);
                StartTargetCommandSetThread(commandSet, out status);
            }
            else
            {
                String errorMessage = "Target device not specified.";
                if (selectedDevice != null)
                {
                    errorMessage = "Target interface not specified.";
                }
                status = ReportError(errorMessage);
            }
            // Covers both the missing tool or device case and a thread-start failure. Command
            // results arrive later through the listener.
            CheckStatusAndReportIfNotOk(status);
        }


        #region asynchronous target command device

        /// <summary>
        /// executes all commands in a command set, 
        /// GUI calls for the method are not done in this method they're only done by the calling method or the completion methods
        /// </summary>
        private void ExecuteTargetCommandSet()
        {
            // Runs on the command thread, or on the caller's thread for ReadRegisterNoAsync. It
            // reads the shared targetCommandSet field, which the starter stored before starting
            // the thread.
            SetGuiInWorkMode();
            // Reading ProgTarget here creates the target if none exists, so the check only fails
            // when no command set was stored.
            if (ProgTarget != null && targetCommandSet != null)
            {
                // leading chip erases of these modes are executed one by one before the programming session
                while (targetCommandSet.HasNextCommand() &&
                       (
                           (targetCommandSet.NextCommand is ChipErase &&
                            (((ChipErase)targetCommandSet.NextCommand).Mode == (int)EraseTypes.ERASE_CHIP ||
                             ((ChipErase)targetCommandSet.NextCommand).Mode == 30 ||
                             ((ChipErase)targetCommandSet.NextCommand).Mode == 31 ||
                             ((ChipErase)targetCommandSet.NextCommand).Mode == 32 ||
                             ((ChipErase)targetCommandSet.NextCommand).Mode == 33 ||
                             ((ChipErase)targetCommandSet.NextCommand).Mode == 34)))
                  )
                {
                    IStatus status;
                    // The status of each leading erase is not checked here, and the loop moves
                    // straight on to the next command.
                    targetCommandSet.ExecuteNextCommand(ProgTarget, out status);
                }
                // execute the remaining commands as one group
                if (targetCommandSet.HasNextCommand())
                {
                    // Everything left runs inside one programming session. A failure of the
                    // session as a whole is shown interactively, while per-command results go
                    // through the listener.
                    IStatus status = ProgTarget.SetupProgrammingSessionAndExecuteCommandSet(targetCommandSet);
                    if (!status.IsOk())
                    {
                        ATServiceProvider.StatusService.ReportStatusInteractive(status);
                    }
                }
            }
            // Runs on every path, including an empty set, so the dialog is unlocked once this
            // method returns.
            SetGuiInInteractiveMode();
        }

        /// <summary>
        /// sets up a command set and starts it in a separate thread, for this command set to happen asynchronosly the corresponding command set's callbacks have to be set.
        /// </summary>
        private void StartTargetCommandSetThread(TargetCommandSet commandSet, out IStatus status)
        {
            // Checks the tool and the set, stores the set in the shared field, and starts a named
            // STA thread on ExecuteTargetCommandSet. It returns ok as soon as the thread starts.
            if (selectedTool == null)
            {
                status = MakeErrorStatus("No target set, unable to execute target command");
            }
            else if (commandSet == null)
            {
                status = MakeErrorStatus("No command set provided, unable to execute target command");
            }
            else
            {
                //launch thread
                status = OkStatus;
                targetCommandSet = commandSet;
                var thread = new Thread(ExecuteTargetCommandSet);
                thread.SetApartmentState(ApartmentState.STA);
                thread.Name = "Target Command Set Thread";
                thread.Start();
                return;
            }
            // When the start fails, the set's listener is told the command is done with the error.
            // The done method then still runs and can put the GUI back into a defined state.
            if (commandSet != null && commandSet.Listener != null)
            {
                commandSet.Listener.ReportAsDone(status, null);
            }
        }


        /// <summary>
        /// utility method which wraps a command into a command set and executes a target command set asynchronously,
        /// this method will encapasule the command into a command set and call the corresponding method, finished completion
        /// callbacks have to be set before calling this method
        /// </summary>
        /// <param name="command">the command to encapsulate into a command set</param>
        private void StartTargetCommandThread(ITargetCommand command, out IStatus status)
        {
            // The single command is wrapped with its own listener as the set's listener, so the
            // done callback fires for this one-command set the same way as for longer sets.
            var commandSet =
                new TargetCommandSet(
                    new List<ITargetCommand>
                    {
                        command
                    },
                    command.Listener);
            StartTargetCommandSetThread(commandSet, out status);
        }


        /// <summary>
        /// The external tool process currently running, or null. The Exited handler clears it, and
        /// so does a confirmed cancel.
        /// </summary>
        private Process customProgrammingProcess;

        /// <summary>
        /// Starts a windowless process with stdout and stderr redirected, so its output goes into
        /// the dialog log. The dialog is locked before the process starts and unlocked when it
        /// exits.
        /// </summary>
        private void StartExternalProcess(string processFileName, string arguments, string workingDir = null)
        {
            customProgrammingProcess = new Process
            {
                StartInfo =
                {
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    FileName = processFileName,
                    Arguments = arguments,
                    UseShellExecute = false,
                    WorkingDirectory = workingDir ?? string.Empty,
                },
                EnableRaisingEvents = true
            };

            // Each non-empty stdout line is logged with a newline appended. The handler runs on a
            // thread-pool thread, not the caller's.
            customProgrammingProcess.OutputDataReceived += (sender, args) =>
            {
                if (String.IsNullOrEmpty(args.Data))
                {
                    return;
                }
                Log(args.Data + "\n");
            };

            // Non-empty stderr lines are logged with an "ERROR:" prefix. They do not change any
            // status.
            customProgrammingProcess.ErrorDataReceived += (sender, args) =>
            {
                if (String.IsNullOrEmpty(args.Data))
                {
                    return;
                }
                Log("ERROR:" + args.Data + "\n");
            };

            // Exited is raised only because EnableRaisingEvents is set above. It restores the
            // dialog and clears the process field.
            customProgrammingProcess.Exited += (sender, args) =>
            {
                SetGuiInInteractiveMode();
                customProgrammingProcess = null;
            };

            SetGuiInWorkMode();
            ClearLogAndProgress();

            customProgrammingProcess.Start();
            // Asynchronous line reading must begin after Start, and only works because both
            // streams were redirected.
            customProgrammingProcess.BeginOutputReadLine();
            customProgrammingProcess.BeginErrorReadLine();
        }

        /// <summary>
        /// Strips every double quote and wraps the rest in one pair of quotes, so a path cannot
        /// break out of its argument. C:\a"b.hex becomes "C:\ab.hex", and null becomes "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", string.Empty) + "\"";
        }

        /// <summary>
        /// Looks up the device's pack and the pack property that names the tool. It returns false,
        /// without logging, when either is missing.
        /// </summary>
        private bool ExecuteExternalPackTool(string toolPropertyName, string arguments)
        {
            PackDeviceInfo pack = ATServiceProvider.PackService.DeviceManager.GetPackDeviceInfo(Device.Name);
            if (pack == null ||
                string.IsNullOrEmpty(pack.Summary.GetProperty(toolPropertyName)))
            {
                return false;
            }

            // The tool path is the pack file's directory plus the property value with forward
            // slashes turned into backslashes. For example, D:\p\dev.pdsc with bin/ft.exe gives
            // D:\p\bin\ft.exe.
            StartExternalProcess(
                Path.GetDirectoryName(ATServiceProvider.PackService.DeviceManager.GetPackPath(Device.Name)) + "\\" +
                    pack.Summary.GetProperty(toolPropertyName).Replace("/", "\\"), arguments, null);

            return true;
        }

        /// <summary>
        /// cancel the current command execution using the Command interface, available in debug capable
        /// tools only
        /// </summary>
        public void CancelCurrentCommand()
        {
            // Cancel any on-going operation
            if (targetCommandListener != null)
            {
                // Only the most recent listener is flagged, because every operation replaces
                // targetCommandListener.
                targetCommandListener.CancelCommandExecution = true;
            }

            // Cancel any on-going custom process
            var process = customProgrammingProcess;
            if (process != null)
            {
                var status = ATServiceProvider.DialogService.ShowDialog(null,
                    "Are you sure yo want to cancel the process? Doing so can put the device in an unknown state.",
                    "Cancel process?",
                    DialogButtonSet.YesNo,
                    DialogIcon.Question);

                if (status == DialogButton.Yes)
                {
                    // The process may have exited during the dialog, so it is killed only if still
                    // running.
                    if (!process.HasExited)
                    {
                        process.Kill();
                    }
                    customProgrammingProcess = null;
                    SetGuiInWorkMode();
                }
            }
        }

        #endregion

        /// <summary>
        /// checks for the firmware of the selected tool
        /// </summary>
        /// <returns>returns if the firmware is okay</returns>
        public Boolean CheckFirmwareForSelectedTool(out IStatus status)
        {
            // With no tool the result is false and an error status. Otherwise the tool's own
            // firmware check decides.
            if (selectedTool == null)
            {
                status = MakeErrorStatus("Target not set in programming logic.");
                return false;
            }
            return selectedTool.CheckFirmware(out status);
        }

        /// <summary>
        /// an event handler for the command done event. called by the target service, if the done method is not used
        /// </summary>
        /// <param name="status">a status object </param>
        /// <param name="resultObject">the result object</param>
        private void GenericDoneIgnoreResultObject(IStatus status, Object resultObject)
        {
            // Used as the done method when the caller gives none. Only failures are reported, with
            // the dialog as owner, and the result object is dropped.
            if (!status.IsOk())
            {
                ATServiceProvider.StatusService.ReportStatusInteractive(status, MainHandle);
            }
        }


        /// <summary>
        /// Does nothing without a dialog. Otherwise it locks input, clears the log, resets
        /// progress, shows a busy cursor and shows the progress bar.
        /// </summary>
        internal void SetGuiInWorkMode()
        {
            if (MainHandle == null)
            {
                return;
            }
            MainHandle.EnableGui = false;
            MainHandle.ClearLog();
            MainHandle.progress(0);
            MainHandle.Cursor = Cursors.AppStarting;
            MainHandle.ShowProgressBar(true);
        }

        /// <summary>
        /// Leaves the log untouched, so messages written during the operation stay visible after
        /// the dialog is unlocked.
        /// </summary>
        internal void SetGuiInInteractiveMode()
        {
            if (MainHandle == null)
            {
                return;
            }
            MainHandle.EnableGui = true;
            MainHandle.Cursor = null;
            MainHandle.ShowProgressBar(false);
        }

        /// <summary>
        /// Reports through the non-interactive ReportStatus, whereas ReportError and session
        /// failures use the interactive form.
        /// </summary>
        private void CheckStatusAndReportIfNotOk(IStatus status)
        {
            if (!status.IsOk())
            {
                ATServiceProvider.StatusService.ReportStatus(status);
            }
        }

        /// <summary>
        /// Does nothing without a dialog, so the setters can run headless.
        /// </summary>
        private void ClearLogAndProgress()
        {
            if (MainHandle != null)
            {
                MainHandle.ClearLog();
                MainHandle.progress(0);
            }
        }

        /// <summary>
        /// Writes only "OK" or "Failed!". The status text is never logged.
        /// </summary>
        internal void WriteStatusToLog(IStatus status)
        {
            if (status.IsOk())
            {
                Log("OK");
            }
            else
            {
                Log("Failed!");
            }
        }

        /// <summary>
        /// Shows the error interactively and returns it, so callers can also pass it to a done
        /// method.
        /// </summary>
        private IStatus ReportError(string errorText)
        {
            var status = MakeErrorStatus(errorText);
            ATServiceProvider.StatusService.ReportStatusInteractive(status);
            return status;
        }

        /// <summary>
        /// Every error this class creates carries the shared programming status code.
        /// </summary>
        private IStatus MakeErrorStatus(string errorText)
        {
            return new Status(ProgrammingStatusCode, StatusSeverity.Error, errorText);
        }

        /// <summary>
        /// Used where the missing tool is treated as not serious, such as informational reads.
        /// </summary>
        private IStatus MakeWarningStatus(string errorText)
        {
            return new Status(ProgrammingStatusCode, StatusSeverity.Warning, errorText);
        }

        /// <summary>
        /// Matches the text anywhere in the device name, not only at the start. For example, "abc"
        /// matches "xabcy".
        /// </summary>
        public List<string> GetDevicesStartingWith(string externalTargetFamilyNameEdbg)
        {
            var deviceList = new List<string>();

            if (programmingData != null && programmingData.deviceService != null)
            {
                var devices = programmingData.deviceService.GetDevicesAsString();

                deviceList.AddRange(devices.Where(device => device.Contains(externalTargetFamilyNameEdbg)));
            }
            return deviceList;
        }

        /// <summary>
        /// Assumes the current target is a Target, and a different target type throws
        /// InvalidCastException. The command string and its reply pass through unchanged.
        /// </summary>
        public string ExecuteToolCommand(string command, out IStatus status)
        {
            return ((Target) ProgTarget).Tool.ToolContext.GenericStringCommand(command, out status);

        }
            /// <summary>
            /// WPF DependencyObject with ten string dependency properties, so a view can bind to
            /// tool details and get change notification. Each CLR property only wraps GetValue and
            /// SetValue on its registered property. AllowUpgrade is a plain field, so changes to it
            /// are not notified.
            /// </summary>
            public class ToolInfoStruct : DependencyObject
            {
                /// <summary>
                /// Each property is registered with this class as owner, and with the same name as
                /// the CLR wrapper that bindings use.
                /// </summary>
                public static DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string),
                    typeof(ToolInfoStruct));

                public static DependencyProperty SerialNumberProperty = DependencyProperty.Register("SerialNumber",
                    typeof(string), typeof(ToolInfoStruct));

                public static DependencyProperty FirmwareRevisionProperty =
                    DependencyProperty.Register("FirmwareRevision", typeof(string), typeof(ToolInfoStruct));

                public static DependencyProperty HardwareRevisionProperty =
                    DependencyProperty.Register("HardwareRevision", typeof(string), typeof(ToolInfoStruct));

                public static DependencyProperty FpgaVersionProperty = DependencyProperty.Register("FpgaVersion",
                    typeof(string), typeof(ToolInfoStruct));

                public static DependencyProperty FpgaFilenameProperty = DependencyProperty.Register("FpgaFilename",
                    typeof(string), typeof(ToolInfoStruct));

                public static DependencyProperty ProbeRevisionProperty = DependencyProperty.Register("ProbeRevision",
                    typeof(string), typeof(ToolInfoStruct));

                public static DependencyProperty ConnectionTypeProperty = DependencyProperty.Register("ConnectionType",
                    typeof(string), typeof(ToolInfoStruct));

                public static DependencyProperty DebugHostProperty = DependencyProperty.Register("DebugHost",
                    typeof(string), typeof(ToolInfoStruct));

                public static DependencyProperty DebugHostPortProperty = DependencyProperty.Register("DebugHostPort",
                    typeof(string), typeof(ToolInfoStruct));

                public String Name
                {
                    get { return (string) GetValue(NameProperty); }
                    set { SetValue(NameProperty, value); }
                }

                public String SerialNumber
                {
                    get { return (string) GetValue(SerialNumberProperty); }
                    set { SetValue(SerialNumberProperty, value); }
                }

                public String FirmwareRevision
                {
                    get { return (string) GetValue(FirmwareRevisionProperty); }
                    set { SetValue(FirmwareRevisionProperty, value); }
                }

                public String HardwareRevision
                {
                    get { return (string) GetValue(HardwareRevisionProperty); }
                    set { SetValue(HardwareRevisionProperty, value); }
                }

                public String FpgaVersion
                {
                    get { return (string) GetValue(FpgaVersionProperty); }
                    set { SetValue(FpgaVersionProperty, value); }
                }

                public String FpgaFilename
                {
                    get { return (string) GetValue(FpgaFilenameProperty); }
                    set { SetValue(FpgaFilenameProperty, value); }
                }

                public String ProbeRevision
                {
                    get { return (string) GetValue(ProbeRevisionProperty); }
                    set { SetValue(ProbeRevisionProperty, value); }
                }

                public String ConnectionType
                {
                    get { return (string) GetValue(ConnectionTypeProperty); }
                    set { SetValue(ConnectionTypeProperty, value); }
                }

                public String DebugHost
                {
                    get { return (string) GetValue(DebugHostProperty); }
                    set { SetValue(DebugHostProperty, value); }
                }

                public String DebugHostPort
                {
                    get { return (string) GetValue(DebugHostPortProperty); }
                    set { SetValue(DebugHostPortProperty, value); }
                }

                /// <summary>
                /// A plain public field, not a dependency property, so bindings to it get no change
                /// notifications.
                /// </summary>
                public Boolean AllowUpgrade;
            }
        }
}
