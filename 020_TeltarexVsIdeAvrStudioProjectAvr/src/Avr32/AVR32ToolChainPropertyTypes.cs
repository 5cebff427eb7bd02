using System;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32
{
#if false // declared in AVR32ToolChainPropertyModel.cs
    /// <summary>
    /// Turns the raw text or list of an option into the value stored for it.
    /// </summary>
    public interface IAVR32ToolChainType
    {
        object GetValue(AVR32ToolChainItemProperty itemProperty);
    }
#endif

    public class AVR32ToolChainBooleanType : IAVR32ToolChainType
    {
        /// <summary>
        /// The text is returned as it is, so an empty string and "true" stay strings and are not
        /// parsed to bool.
        /// </summary>
        public object GetValue(AVR32ToolChainItemProperty itemProperty)
        {
            //Bool is enclosed by "
            //      Debug level none  ""
            //      Debug level max	  "true"
            return itemProperty.StringValue;
        }
    }

    public class AVR32ToolChainStringType : IAVR32ToolChainType
    {
        /// <summary>
        /// The text is returned unchanged, with its quotes and spaces kept.
        /// </summary>
        public object GetValue(AVR32ToolChainItemProperty itemProperty)
        {
            //String Property
            //      Defined symbols(-D)   "\"TASKING\" \"AVR32\" \"AT32UC3A0512\""
            //      Undefined symbols(-U) "" 
            //      Other warning flags   -Wswitch-default -Wstrict-prototypes -Wmissing-declarations - Wundef
            return itemProperty.StringValue;
        }
    }

    public class AVR32ToolChainEnumerationType : IAVR32ToolChainType
    {
        public object GetValue(AVR32ToolChainItemProperty itemProperty)
        {
            //Enumerated
            //      Debug level com.avr32.toolchain.iar.c.debugging.level.none
            string nameString = itemProperty.StringValue;
            // Only the part after the last dot is kept, so "a.b.level.none" gives "none". Text
            // with no dot is used whole, because LastIndexOf returns -1.
            string nameWithoutSuperClass = nameString.Substring(nameString.LastIndexOf(".") + 1);
            // Matching ignores case. Enum.Parse throws if the name is not a member of
            // EnumeratedType or if EnumeratedType is null.
            return Enum.Parse(itemProperty.EnumeratedType, nameWithoutSuperClass, true);
        }
    }

    public class AVR32ToolChainListType : IAVR32ToolChainType
    {
        /// <summary>
        /// The collected list itself is returned, not a copy.
        /// </summary>
        public object GetValue(AVR32ToolChainItemProperty itemProperty)
        {
            //List:
            //      List:
            //          -I..
            //          gnu.c.compiler.option.directories.item.0

            //      List Directories:
            //          gnu.c.compiler.option.directories.item.0
            //          gnu.c.compiler.option.directories.item.1
            //          gnu.c.compiler.option.directories.item.2

            //List:
            //      List - value from lookup table, string valued:
            //          -I"..\asf\avr32\drivers\intc"
            //          -I"..\asf\avr32\drivers\adc"
            return itemProperty.ListValues;
        }
    }
}
