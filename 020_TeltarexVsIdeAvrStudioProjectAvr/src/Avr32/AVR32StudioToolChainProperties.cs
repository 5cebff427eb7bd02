/*
 * Holds an ordered list of toolchain option entries and finds them by a normalized key: each
 * superclass id is split on dots, and its "gnu" and "avr32" segments are dropped before comparing,
 * so gnu- and avr32-prefixed ids for the same option match. Callers fill the set with AddProperty
 * and overwrite values with SetProperty. They then read either the stored entry through
 * GetProperty or a converted value through GetStudio5ToolChainValue, which hands the conversion to
 * the class named by the entry's Type.
 */
using System.Collections.Generic;
using System.Linq;
using System;
namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32
{
    public class AVR32StudioToolChainProperties
    {
        /// <summary>
        /// Insertion order is kept, and every lookup scans it from the start, so when two entries
        /// share a normalized key the earlier one wins.
        /// </summary>
        private List<AVR32ToolChainItemProperty> _toolchainProperties = new List<AVR32ToolChainItemProperty>();
        /// <summary>
        /// These are compared against already truncated keys, and the language segment stays in
        /// them, so the pair only lines up for the language "c".
        /// </summary>
        private const string debuggingOtherTag = "c.compiler.option.debugging.other";
        private const string debuggingOthersTag = "c.compiler.option.debugging.others";

        public List<AVR32ToolChainItemProperty> GetProperties()
        {
            return _toolchainProperties;
        }

        public void AddProperty(AVR32ToolChainItemProperty property)
        {
            _toolchainProperties.Add(property);
        }

        /// <summary>
        /// Builds a new instance of the matching entry's Type with its parameterless constructor,
        /// so Type must name a class implementing IAVR32ToolChainType. Returns null when no entry
        /// matches.
        /// </summary>
        public object GetStudio5ToolChainValue(string superClassPropertyName)
        {
            superClassPropertyName = GetTruncatedSuperClass(superClassPropertyName);
            foreach (AVR32ToolChainItemProperty toolchainitemProperty in _toolchainProperties)
            {
                if (GetTruncatedSuperClass(toolchainitemProperty.SuperClass) == superClassPropertyName)
                {
                   return ((IAVR32ToolChainType) Activator.CreateInstance(toolchainitemProperty.Type))
                        .GetValue(toolchainitemProperty);
                }
            }
            return null;
        }

        public AVR32ToolChainItemProperty GetProperty(string PropertyName)
        {
            PropertyName = GetTruncatedSuperClass(PropertyName);
            foreach (AVR32ToolChainItemProperty toolchainProperty in _toolchainProperties)
            {
                if (GetTruncatedSuperClass(toolchainProperty.SuperClass) == PropertyName)
                {
                    return toolchainProperty;
                }
            }
            return null;    
        }

        /// <summary>
        /// Copies the incoming value onto every stored entry with the same key, not just the first
        /// one. An incoming key with no matching entry is dropped and never added.
        /// </summary>
        public void SetProperty(AVR32ToolChainItemProperty avr32ToolChainItemProperty)
        {
            string supClass = GetTruncatedSuperClass(avr32ToolChainItemProperty.SuperClass);
            foreach (AVR32ToolChainItemProperty toolchainProperty in _toolchainProperties)
            {
                string defaultProperty = GetTruncatedSuperClass(toolchainProperty.SuperClass);
                if (defaultProperty == supClass)
                {
                    toolchainProperty.StringValue = avr32ToolChainItemProperty.StringValue;
                    toolchainProperty.ListValues = avr32ToolChainItemProperty.ListValues;
                }
                // debug and others options are done in tooloption page
                else if (IsDebuggingFlags(supClass, defaultProperty))
                {
                    toolchainProperty.StringValue = avr32ToolChainItemProperty.StringValue;
                    toolchainProperty.ListValues = avr32ToolChainItemProperty.ListValues;
                }
            }
        }

        public int Count
        {
            get
            {
                return _toolchainProperties.Count;
            }
        }
        /// <summary>
        /// Example: "gnu.c.compiler.option.mcu" becomes "c.compiler.option.mcu". Except has set
        /// semantics, so repeated segments collapse as well, and
        /// "gnu.cpp.compiler.option.other.other" becomes "cpp.compiler.option.other". A null
        /// argument throws NullReferenceException.
        /// </summary>
        private static string GetTruncatedSuperClass(string avr32SuperClass)
        {
            IEnumerable<string> dlr = avr32SuperClass.Split('.').Except(new[] { "gnu", "avr32" });
            avr32SuperClass = string.Join(".", dlr);
            return avr32SuperClass;
        }

        private static bool IsDebuggingFlags(string avr32SuperClass, string defaultSuperClass)
        {
            return (avr32SuperClass == debuggingOthersTag && defaultSuperClass == debuggingOtherTag);
        }
    }
}
