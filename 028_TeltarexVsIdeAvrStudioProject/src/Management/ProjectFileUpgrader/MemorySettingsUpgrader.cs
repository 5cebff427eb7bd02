/*
 * Converts memory segment settings read from an XML fragment into linker option entries.
 * ConvertToMemorySettings parses the XML into ImportedMemorySegment items plus the initial stack
 * flag and address. AddAvrStudio5MemorySettings then groups those segments by memory type and
 * writes them, together with the stack address, into the linker's OtherProperties under
 * tool-specific keys. Parse errors are swallowed, so a bad document yields an empty or partial
 * segment list instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Project.Management.Resources;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectFileUpgrader
{
    /// <summary>
    /// One memory segment from the XML; MemoryType must be exactly "Flash", "SRAM" or "EEPROM" for
    /// AddAvrStudio5MemorySettings to use it.
    /// </summary>
    public class ImportedMemorySegment
    {
        public string MemoryType { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
    }

    public class MemorySettingsUpgrader
    {
        public void AddAvrStudio5MemorySettings(IList<ImportedMemorySegment> segments, bool isIntialStackAddressSpecified, string initialStackAddress, LinkerOptions linkerOptions, Language language = Language.C)
        {
            // Any language other than C, including CPP, uses the avrgcccpp key prefix.
            string toolName = (language == Language.C) ? "avrgcc" : "avrgcccpp";

            if (isIntialStackAddressSpecified)
            {
                // Throws before any linker option is touched, so a failed call leaves
                // linkerOptions unchanged.
                if (string.IsNullOrEmpty(initialStackAddress))
                {
                    throw new InvalidOperationException("Specify initial stack address is enabled but the Initial Stack address value is invalid");
                }

                SetValue(linkerOptions, toolName + ".linker.memorysettings.InitialStack", initialStackAddress);
            }

            List<string> flashList = new List<string>();
            List<string> sramList = new List<string>();
            List<string> eepromList = new List<string>();

            foreach (var segment in segments)
            {
                // Each segment becomes "Name=Address"; for example, a Flash segment named .boot at
                // 0x3800 adds ".boot=0x3800" to the Flash list.
                string linkerValue = string.Format("{0}={1}", segment.Name, segment.Address);
                // The match is case sensitive, and segments of any other type are dropped without
                // notice.
                switch (segment.MemoryType)
                {
                    case "Flash":
                        flashList.Add(linkerValue);
                        break;
                    case "SRAM":
                        sramList.Add(linkerValue);
                        break;
                    case "EEPROM":
                        eepromList.Add(linkerValue);
                        break;
                }
            }

            // All three keys are written even when their list is empty, so a missing key is
            // created with an empty list, and repeated calls append the same entries again.
            SetValue(linkerOptions, toolName + ".linker.memorysettings.Flash", flashList);
            SetValue(linkerOptions, toolName + ".linker.memorysettings.Sram", sramList);
            SetValue(linkerOptions, toolName + ".linker.memorysettings.Eeprom", eepromList);           
        }

        /// <summary>
        /// Appends to an existing entry only when it is a List&lt;string&gt;; a missing key gets a
        /// new list copied from listToAdd.
        /// </summary>
        private static void SetValue(LinkerOptions linkerOptions, string propertyId, IEnumerable<string> listToAdd)
        {
            IList<string> test;
            if (linkerOptions.OtherProperties.TryGetValue(propertyId, out test))
            {
                List<string> currentOptions = linkerOptions.OtherProperties[propertyId] as List<string>;
                if (currentOptions != null)
                {
                    currentOptions.AddRange(listToAdd);
                }
            }
            else
            {
                linkerOptions.OtherProperties.Add(propertyId, new List<string>(listToAdd));
            }
        }

        /// <summary>
        /// Unlike the list overload, this replaces any existing entry with a one-item list, so the
        /// stack address never accumulates.
        /// </summary>
        private static void SetValue(LinkerOptions linkerOptions, string propertyId, string replaceValue)
        {
            IList<string> test;
            if (linkerOptions.OtherProperties.TryGetValue(propertyId, out test))
            {
                linkerOptions.OtherProperties[propertyId] = new List<string>() { replaceValue };
            }
            else
            {
                linkerOptions.OtherProperties.Add(propertyId, new List<string>() { replaceValue });
            }
        }

        /// <summary>
        /// Both out values start as false and empty, and a null or empty input returns an empty
        /// list. Segments parsed before a later failure are still returned.
        /// </summary>
        public IList<ImportedMemorySegment> ConvertToMemorySettings(string memorySettingsXml, out bool bInitialStackEnabled, out string initialStackAddress)
        {
            List<ImportedMemorySegment> memorySegments = new List<ImportedMemorySegment>();

            bInitialStackEnabled = false;
            initialStackAddress = string.Empty;

            try
            {
                if (string.IsNullOrEmpty(memorySettingsXml))
                {
                    return memorySegments;
                }

                XElement root = XElement.Parse(memorySettingsXml);
                if (root != null)
                {
                    // Retrieving Memory segments
                    IEnumerable<XElement> memSegmentCollection = root.Elements(root.Name.Namespace + Resource.MemorySegmentTag);           
                    if (memSegmentCollection != null)
                    {
                        memSegmentCollection.ForEach(xElement =>
                        {
                            try
                            {
                                // A segment that lacks its type, name or address child throws here
                                // and is skipped by the inner catch without stopping the others.
                                if (xElement != null)
                                {
                                    ImportedMemorySegment memSegment = new ImportedMemorySegment();

                                    memSegment.MemoryType = xElement.Element(xElement.Name.Namespace + Resource.MemoryTypeTag).Value;
                                    // A whitespace-only name is stored as empty, while the other
                                    // values are kept verbatim.
                                    if (string.IsNullOrWhiteSpace(xElement.Element(xElement.Name.Namespace + Resource.MemoryNameTag).Value))
                                        memSegment.Name = string.Empty;
                                    else
                                        memSegment.Name = xElement.Element(xElement.Name.Namespace + Resource.MemoryNameTag).Value;
                                    memSegment.Address = xElement.Element(xElement.Name.Namespace + Resource.MemoryAddressTag).Value;

                                    memorySegments.Add(memSegment);
                                }
                            }
                            catch (Exception) { }
                        });                  
                    }

                    // Retrieving Initial Stack 
                    XElement initialStackElement = root.Element(root.Name.Namespace + Resource.MemoryInitialStackTag);
                    if (initialStackElement != null)
                    {
                        // Only the exact text "1" enables the stack, so "true" leaves it disabled.
                        // A missing attribute throws into the outer catch, leaving the flag false
                        // and the address empty.
                        if (string.Equals(initialStackElement.Attribute(Resource.MemoryStackIsEnabledAttribute).Value, "1"))
                            bInitialStackEnabled = true;

                        // The address is read even when the stack is disabled.
                        initialStackAddress = initialStackElement.Element(initialStackElement.Name.Namespace + Resource.MemoryAddressTag).Value;
                    }
                }
            }
            catch (Exception) { }

            return memorySegments;
        }
    }
}
