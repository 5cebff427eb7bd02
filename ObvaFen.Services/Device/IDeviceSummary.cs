/*
 * Describes a device from its pack entry, without its full description: names, family,
 * architecture, memory sizes and speed as text, processors, books and prerequisites.
 * DeviceFamily.GetDeviceFamily and DeviceUtils.GetArchitecture read Family and Architecture from
 * this summary.
 */
using System.Collections.Generic;

namespace ObvaFen.Services.Device
{
    /// <summary>
    /// What a pack tells about a device without parsing its description file.
    /// </summary>
    public interface IDeviceSummary
    {
        string Name { get; }
        string Family { get; }
        string Architecture { get; }
        string Subfamily { get; }
        /// <summary>
        /// The sizes and speed stay as NumericString, so they are kept as the pack's text and are
        /// not parsed here.
        /// </summary>
        NumericString ProgMemory { get; }
        NumericString DataMemory { get; }
        NumericString Eeprom { get; }
        NumericString Speed { get; }
        string Vcc { get; }
        IEnumerable<IProcessor> Processors { get; }
        IEnumerable<IDeviceBook> DeviceBooks { get; }
        IEnumerable<IDevicePrerequisite> DevicePrerequisites { get; }

        string GetProperty(string propertyName);
    }

    /// <summary>
    /// A size or speed as the pack gives it, in text.
    /// </summary>
    public class NumericString
    {
        public NumericString(string value)
        {
            Value = value;
        }

        /// <summary>
        /// The setter is private, so the text stays the same after construction; it may be null if
        /// null was passed in.
        /// </summary>
        public string Value { get; private set; }
    }

    public interface IProcessor
    {
        string Name { get; }
        string Vendor { get; }
        string Core { get; }
        string Endian { get; }
        string Fpu { get; }
        string Mpu { get; }
        string Tz { get; }
        string Clock { get; }
    }

    public interface IDeviceBook
    {
        string Title { get; }
        string Name { get; }
    }

    public interface IDevicePrerequisite
    {
        string Component { get; }
        string Version { get; }
    }
}
