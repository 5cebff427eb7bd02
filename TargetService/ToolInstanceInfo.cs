// The tool settings a project keeps for its debug or programming tool: a property bag with tool options and
// interface properties.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.AvrStudio.Services.TargetService
{
    /// <summary>
    /// Wraps a nested string-keyed bag. The top level holds the tool type, name, serial number and
    /// other properties. Its ToolOptions entry holds a dictionary of options, and that dictionary's
    /// InterfaceProperties entry holds per-interface values such as clocks. Options and
    /// GetInterfaceProperties create any missing level when they read it, so the shape is rebuilt
    /// on demand.
    /// </summary>
    public class ToolInstanceInfo
    {
        private const string ToolType = "ToolType";
        private const string ToolName = "ToolName";
        private const string ToolNumber = "ToolNumber";
        private const string ToolOptions = "ToolOptions";
        private const string InterfaceName = "InterfaceName";
        private const string InterfaceProperties = "InterfaceProperties";

        /// <summary>
        /// Held by reference: a dictionary passed to the constructor is not copied, so every setter
        /// writes into the caller's dictionary.
        /// </summary>
        private readonly Dictionary<string, object> properties;

        public ToolInstanceInfo(Dictionary<string, object> properties)
        {
            // A null bag is replaced by the nested default shape, so Options and
            // GetInterfaceProperties start with empty dictionaries rather than creating them.
            this.properties = properties ?? CreateDefaultProperties();
        }

        /// <summary>
        /// Each call builds new dictionaries, so two instances never share default option storage.
        /// </summary>
        public static Dictionary<string, object> CreateDefaultProperties()
        {
            return new Dictionary<string, object>
            {
                { ToolOptions, new Dictionary<string, object> { { InterfaceProperties, new Dictionary<string, object>() } } }
            };
        }

        /// <summary>
        /// With a null tool, type, name and serial stay unset and their getters return null. With a
        /// null deviceName, no DeviceName key is written.
        /// </summary>
        public static ToolInstanceInfo CreateDefaultToolInstance(KnownTool tool, string deviceName)
        {
            var info = new ToolInstanceInfo(CreateDefaultProperties());
            if (tool != null)
            {
                info.setToolType(tool.ToolIdentifier);
                info.setToolName(tool.ToolName);
                info.setToolSerial(tool.ToolSerialNumber);
            }
            if (deviceName != null)
                info.validateDeviceParams(deviceName);
            return info;
        }

        /// <summary>
        /// Reading repairs the bag: if ToolOptions is missing or holds something other than a
        /// dictionary, such as a string, an empty dictionary is stored in its place. A read can
        /// therefore discard a non-dictionary value.
        /// </summary>
        private Dictionary<string, object> Options
        {
            get
            {
                object options;
                if (!properties.TryGetValue(ToolOptions, out options) || !(options is Dictionary<string, object>))
                    properties[ToolOptions] = options = new Dictionary<string, object>();
                return (Dictionary<string, object>)options;
            }
        }

        public string SerialNumber
        {
            get { return getToolSerial(); }
        }

        /// <summary>
        /// Getters go through GetPropertyString, so a missing key gives null and a non-string value
        /// comes back as invariant text.
        /// </summary>
        public string getToolType() { return GetPropertyString(ToolType); }
        public string getToolName() { return GetPropertyString(ToolName); }
        public string getToolSerial() { return GetPropertyString(ToolNumber); }
        public void setToolType(string value) { properties[ToolType] = value; }
        public void setToolName(string value) { properties[ToolName] = value; }
        public void setToolSerial(string value) { properties[ToolNumber] = value; }

        /// <summary>
        /// The copy is deep only for nested Dictionary&lt;string, object&gt; values; lists and
        /// other objects are shared with this instance.
        /// </summary>
        public Dictionary<string, object> getDictCopy()
        {
            return Copy(properties);
        }

        private static Dictionary<string, object> Copy(Dictionary<string, object> source)
        {
            // Recursion follows the ToolOptions → InterfaceProperties chain, so both levels come
            // back as new dictionaries.
            return source.ToDictionary(kv => kv.Key, kv => kv.Value is Dictionary<string, object> ? Copy((Dictionary<string, object>)kv.Value) : kv.Value);
        }

        public object GetPropertyObject(string key)
        {
            object value;
            // A missing key and a stored null both give null, so callers cannot tell them apart.
            return properties.TryGetValue(key, out value) ? value : null;
        }

        public string GetPropertyString(string key)
        {
            object value = GetPropertyObject(key);
            // Invariant culture keeps the text independent of locale: a stored double 1.5 gives
            // "1.5" even where the decimal mark is a comma.
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public void SetProperty(string key, object value)
        {
            properties[key] = value;
        }

        public void SetPropertyAsString(string key, string value)
        {
            properties[key] = value;
        }

        /// <summary>
        /// Looks in the tool options, not the top level, and creates the options dictionary through
        /// Options if it is absent.
        /// </summary>
        public string GetToolOptionString(string key)
        {
            object value;
            return Options.TryGetValue(key, out value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : null;
        }

        public void SetToolOptionAsString(string key, string value)
        {
            Options[key] = value;
        }

        /// <summary>
        /// Although typed as object, the value is always a string: the stored interface name, or an
        /// empty string when none is set.
        /// </summary>
        public object GetInterface()
        {
            return GetToolOptionString(InterfaceName) ?? string.Empty;
        }

        public string GetInterfaceString()
        {
            return GetInterface().ToString();
        }

        /// <summary>
        /// A null name is stored as null, and GetInterface later turns it into an empty string.
        /// </summary>
        public void SetInterface(string name)
        {
            Options[InterfaceName] = name;
        }

        /// <summary>
        /// Applies the same repair rule as Options one level deeper. The returned dictionary is the
        /// stored one, so writes to it persist in the bag.
        /// </summary>
        public Dictionary<string, object> GetInterfaceProperties()
        {
            object value;
            if (!Options.TryGetValue(InterfaceProperties, out value) || !(value is Dictionary<string, object>))
                Options[InterfaceProperties] = value = new Dictionary<string, object>();
            return (Dictionary<string, object>)value;
        }

        public string GetInterfacePropertyString(string key)
        {
            object value;
            return GetInterfaceProperties().TryGetValue(key, out value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : null;
        }

        /// <summary>
        /// Passes !debugging as the programming flag, so debugging selects the Dbg clock key and
        /// programming selects the Prog key.
        /// </summary>
        private string ClockKey(bool debugging)
        {
            return TargetTracker.GetIfaceClockParamName(GetInterfaceString(), !debugging);
        }

        public long GetClock(bool debugging)
        {
            long clock;
            string key = ClockKey(debugging);
            // Gives 0 when the interface has no clock key (empty or excluded name), when the value
            // is missing, or when it does not parse. For example, "8000000" gives 8000000 and "8
            // MHz" gives 0.
            return key != null && long.TryParse(GetInterfacePropertyString(key), out clock) ? clock : 0;
        }

        /// <summary>
        /// Uses the given interface instead of the stored one, so a clock can be saved for an
        /// interface that is not current. Does nothing when no key exists for it.
        /// </summary>
        public void SetClock(long clock, string iface, bool debugging)
        {
            string key = TargetTracker.GetIfaceClockParamName(iface, !debugging);
            if (key != null)
                GetInterfaceProperties()[key] = clock.ToString(CultureInfo.InvariantCulture);
        }

        public void SetClock(long clock, bool debugging)
        {
            string key = ClockKey(debugging);
            if (key != null)
                GetInterfaceProperties()[key] = clock.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sets the JTAG daisy chain; true when a setting changed.
        /// </summary>
        public bool SetJtagChain(string extReset, string enable, string devicesBefore, string devicesAfter, string bitsBefore, string bitsAfter,
            string selectedDevice, double clock, bool debugging, string chainedDevices)
        {
            // All writes go directly into the stored interface properties.
            var iface = GetInterfaceProperties();
            var values = new Dictionary<string, object>
            {
                { "JtagEnableExtResetOnStartSession", extReset }, { "JtagInChain", enable }, { "JtagDevicesBefore", devicesBefore },
                { "JtagDevicesAfter", devicesAfter }, { "JtagInstrBitsBefore", bitsBefore }, { "JtagInstrBitsAfter", bitsAfter },
                { "JtagSelectedDeviceIndexInChain", selectedDevice }, { "JtagDaisyChainDevices", chainedDevices }
            };
            bool changed = false;
            foreach (var kv in values)
            {
                object old;
                // Compares the old value as invariant text with the new string. A stored int 3
                // against "3" is no change. A missing key always counts as a change, even when the
                // new value is null.
                if (!iface.TryGetValue(kv.Key, out old) || !Equals(Convert.ToString(old, CultureInfo.InvariantCulture), kv.Value))
                {
                    iface[kv.Key] = kv.Value;
                    changed = true;
                }
            }
            // The clock is always stored under the jtag key, whatever interface is currently set.
            string key = TargetTracker.GetIfaceClockParamName("jtag", !debugging);
            // The cast truncates: 1999999.9 is stored as "1999999". The text is compared with the
            // stored value, so an equal clock does not set changed.
            string clockText = ((long)clock).ToString(CultureInfo.InvariantCulture);
            if (GetInterfacePropertyString(key) != clockText)
            {
                iface[key] = clockText;
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Takes the properties the project file sets over the defaults of this instance.
        /// </summary>
        public void SetPropertiesReadFromProjectFile(ToolInstanceInfo fromProject)
        {
            // Replaces at the top level only. A ToolOptions entry from the project replaces the
            // whole current options dictionary rather than merging option by option. The copy
            // keeps later edits to fromProject's nested dictionaries out of this instance.
            foreach (var kv in fromProject.getDictCopy())
                properties[kv.Key] = kv.Value;
        }

        /// <summary>
        /// The tool options and interface properties flattened, as the back end takes them.
        /// </summary>
        public IDictionary<string, object> GetOptionsInTargetFormat(bool segger)
        {
            // ToDictionary builds a new top-level dictionary, so the merge and removal below leave
            // the stored options untouched. Nested values are still shared.
            var options = Options.Where(kv => kv.Key != InterfaceProperties).ToDictionary(kv => kv.Key, kv => kv.Value);
            // An interface property overwrites a tool option with the same key.
            foreach (var kv in GetInterfaceProperties())
                options[kv.Key] = kv.Value;
            if (!segger)
                options.Remove("JlinkConfigFile");
            return options;
        }

        public IDictionary<string, object> GetDebugOptions()
        {
            object value;
            // A stored dictionary is returned itself, so edits to it persist. Otherwise a fresh
            // empty dictionary is returned and is not stored.
            return properties.TryGetValue("DebugOptions", out value) && value is Dictionary<string, object> ? (Dictionary<string, object>)value : new Dictionary<string, object>();
        }

        public bool CanErasePages(IDevice device)
        {
            // Case-insensitive prefix test on the architecture string. A null device or a null
            // architecture gives false.
            return device != null && device.Architecture != null && device.Architecture.StartsWith("CORTEX", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Records the device the settings are for.
        /// </summary>
        public void validateDeviceParams(string deviceName)
        {
            // Overwrites any earlier DeviceName; the name is stored as given.
            properties["DeviceName"] = deviceName;
        }
    }
}
