using System;
using System.Globalization;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService.Parsers
{
    /// <summary>
    /// Helper methods for the XML parsers
    /// </summary>
    public class ParseLib
    {

        public static int ParseIntAttribute(System.Xml.Linq.XAttribute attr) => attr == null ? 0 : ParseNumber(attr.Value);

        public static ulong ParseUInt64Attribute(System.Xml.Linq.XAttribute attr) => attr == null ? 0 : ParseUInt64(attr.Value);

        public static string ParseStringAttribute(System.Xml.Linq.XAttribute attr) => attr == null ? String.Empty : attr.Value;

        /// <summary>
        /// Helper function to parse a string or integer. It also handles hexadecimal numbers
        /// </summary>
        /// <param name="valueIn">String to parse</param>
        /// <returns>An integer containing either the number given or, if it could not be
        /// parsed, 0 </returns>
        public static int ParseNumber(string valueIn)
        {
            // The literal "None" is treated like a missing value and yields 0.
            if (string.IsNullOrEmpty(valueIn) || valueIn == "None")
            {
                return 0;
            }

            var value = valueIn;

            try
            {
                // Only a lower-case "0x" prefix selects hex here; the input is not lower-cased, so
                // "0X10" fails the decimal parse and returns 0.
                if (value.Contains("0x"))
                {
                    return int.Parse(value.Replace("0x", ""), NumberStyles.HexNumber);
                }

                int myInt;
                // Plain decimal text that is not a number, or does not fit in an int, returns 0
                // here without throwing.
                if (int.TryParse(value, out myInt) == false)
                {
                    return 0;
                }

                return myInt;
            }
            catch (FormatException)
            {
                return 0;
            }
            catch (OverflowException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Helper function to parse a string or integer. It also handles hexadecimal numbers
        /// </summary>
        /// <param name="valueIn">String to parse</param>
        /// <returns>An unsiged 64-bit integer containing either the number given or, if it could not be
        /// parsed, 0 </returns>
        public static ulong ParseUInt64(string valueIn)
        {
            if (string.IsNullOrEmpty(valueIn))
            {
                return 0;
            }

            var value = valueIn.ToLower();

            try
            {
                if (value.Contains("0x"))
                {
                    // Stripping every "0x" and parsing as hex: "0x1F" gives 31. Because the input
                    // was lower-cased first, an "0X" prefix is also matched here.
                    return ulong.Parse(value.Replace("0x", ""), NumberStyles.HexNumber);
                }

                // Without a prefix, any letter a to f makes the whole string hex: "ff" gives 255,
                // but "10" stays decimal 10, so a hex value made only of digits is read as
                // decimal.
                if (value.Contains("a") || value.Contains("b") || value.Contains("c") || value.Contains("d") || value.Contains("e") || value.Contains("f"))
                {
                    return ulong.Parse(value, NumberStyles.HexNumber);
                }

                return ulong.Parse(value);
            }
            catch (FormatException)
            {
                return 0;
            }
            catch (OverflowException)
            {
                return 0;
            }
        }

        public static float ParseFloatAttribute(System.Xml.Linq.XAttribute attr)
        {
            if (attr == null)
            {
                return 0;
            }
            try
            {
                // Invariant culture makes "1.5" read as 1.5 whatever the machine's regional
                // settings are.
                return float.Parse(attr.Value, NumberFormatInfo.InvariantInfo);
            }
            catch (ArgumentNullException)
            {
                return 0;
            }
            catch (FormatException)
            {
                return 0;
            }
            catch (OverflowException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Unlike the other helpers, a present but malformed value throws instead of returning a
        /// default.
        /// </summary>
        public static Guid ParseGuidAttribute(System.Xml.Linq.XAttribute attr) => attr == null ? Guid.Empty : new Guid(attr.Value);

        public static bool ParseBooleanAttribute(System.Xml.Linq.XAttribute attr)
        {
            if (attr == null)
            {
                return false;
            }

            try
            {
                // Accepts "True" or "False" in any letter case; any other text, such as "1", gives
                // false.
                return Convert.ToBoolean(attr.Value);
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
