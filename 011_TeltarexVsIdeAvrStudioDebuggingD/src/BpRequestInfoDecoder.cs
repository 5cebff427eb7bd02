/*
 * Decodes the union members of a Visual Studio breakpoint request's bpLocation into values the
 * engine can pass to the target: a source file and line, a function name and offset, a numeric
 * code address, or the context, location and size of a data breakpoint. Each public method reads
 * only the union members for its kind of request. It returns S_OK when they decode and S_FALSE
 * otherwise; on the early failure paths its out values are empty or zero, though a data
 * breakpoint's size stays 2. When an object file is being debugged, ObjectFileDebugContext
 * supplies the source path recorded in that object file.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public static class BpRequestInfoDecoder
    {
        /// <summary>
        /// Reads a document position from unionmember2. On success, filename comes from the
        /// position, line is its start line made 1-based, and column is its start column exactly as
        /// reported.
        /// </summary>
        public static int GetFileLine(BP_REQUEST_INFO requestInfo, out string filename, out uint line, out uint column)
        {
            if (requestInfo.bpLocation.unionmember2 != IntPtr.Zero)
            {
                IDebugDocumentPosition2 position = null;

                try
                {
                    // A COM object that does not implement IDebugDocumentPosition2 throws here;
                    // the catch leaves position null, so the method falls through to the S_FALSE
                    // defaults.
                    position =
                        (IDebugDocumentPosition2)
                            Marshal.GetObjectForIUnknown((IntPtr) requestInfo.bpLocation.unionmember2);
                }
                catch (InvalidCastException)
                {
                }

                if (position != null)
                {
                    position.GetFileName(out filename);

                    var positions = new TEXT_POSITION[1];
                    var endPostion = new TEXT_POSITION[1];

                    // GetRange fills both arrays, but only the start position is used.
                    position.GetRange(positions, endPostion);
                    line = positions[0].dwLine;
                    column = positions[0].dwColumn;

                    // When an object file is being debugged, the path is mapped to the one the
                    // object file recorded; if no mapping is found, the document's path is kept.
                    if (ObjectFileDebugContext.IsDebuggingObjectFile)
                    {
                        filename = GetFilePathRecordedInObjectFile(filename);
                    }

                    // Visual Studio lines are 0-based, convert to 1-based
                    line = line + 1;

                    return Constants.S_OK;
                }
            }

            // Reached when unionmember2 is zero or does not hold a document position.
            filename = "";
            line = 0;
            column = 0;

            return Constants.S_FALSE;
        }

        public static int GetFunctionName(BP_REQUEST_INFO requestInfo, out string functionname, out uint line,
            out uint column)
        {
            if (requestInfo.bpLocation.unionmember2 != IntPtr.Zero)
            {
                IDebugFunctionPosition2 position2 = null;
                try
                {
                    position2 =
                        (IDebugFunctionPosition2) Marshal.GetObjectForIUnknown(requestInfo.bpLocation.unionmember2);
                }
                catch (InvalidCastException)
                {
                }

                if (position2 != null)
                {
                    position2.GetFunctionName(out functionname);

                    TEXT_POSITION[] pos = new TEXT_POSITION[1];
                    position2.GetOffset(pos);
                    line = pos[0].dwLine;
                    column = pos[0].dwColumn;

                    // Visual Studio lines are 0-based, convert to 1-based
                    line = line + 1;
                    return Constants.S_OK;
                }
            }

            functionname = "";
            line = 0;
            column = 0;
            return Constants.S_FALSE;
        }

        /// <summary>
        /// Turns the code context in unionmember1 into a numeric address by asking it for its
        /// absolute address string and parsing that string as hex.
        /// </summary>
        public static int GetLocationFromCodeContext(BP_REQUEST_INFO requestInfo, out UInt64 location)
        {
            location = 0;
            if (requestInfo.bpLocation.unionmember1 != IntPtr.Zero)
            {
                IDebugCodeContext2 codeContext = null;
                try
                {
                    codeContext = (IDebugCodeContext2)Marshal.GetObjectForIUnknown(requestInfo.bpLocation.unionmember1);
                    if (codeContext != null)
                    {
                        var infoArr = new CONTEXT_INFO[1];
                        // Only CIF_ADDRESSABSOLUTE is requested, so bstrAddressAbsolute is the
                        // only field read from the returned struct.
                        codeContext.GetInfo(enum_CONTEXT_INFO_FIELDS.CIF_ADDRESSABSOLUTE, infoArr);
                        if (infoArr[0].bstrAddressAbsolute != null)
                        {
                            // The first two characters are dropped before hex parsing, so the
                            // address string "0x1a2" becomes "1a2" and location 418.
                            var loc = infoArr[0].bstrAddressAbsolute.Substring(2);
                            location = UInt64.Parse(loc, NumberStyles.HexNumber);
                            return Constants.S_OK;
                        }
                    }
                }
                catch(Exception e)
                {
                    // Any failure here is only traced, including a failed cast, a string shorter
                    // than two characters or non-hex digits; location stays 0 and the method
                    // returns S_FALSE.
                    System.Diagnostics.Trace.WriteLine("Exception getting location from codecontext "+e.Message);
                }
            }
            return Constants.S_FALSE;
        }

        /// <summary>
        /// Parses a code address given as a BSTR in unionmember4. Two leading characters are
        /// dropped, everything from the first comma on is cut off, and the rest is read as hex, so
        /// "0x100,prog" yields 256.
        /// </summary>
        public static int GetLocationFromCodeAddress(BP_REQUEST_INFO requestInfo, out UInt64 location)
        {
            location = 0;
            if (requestInfo.bpLocation.unionmember4 != IntPtr.Zero)
            {
                string address = "";
                try
                {
                    address = Marshal.PtrToStringBSTR((IntPtr) requestInfo.bpLocation.unionmember4);
                }
                catch (InvalidCastException)
                {
                }

                // A null or empty string skips parsing and returns S_FALSE with location 0.
                if (!string.IsNullOrEmpty(address))
                {
                    try
                    {
                        var cleanAddress = address.Substring(2);
                        cleanAddress = RemoveSectionTypeFromAddress(cleanAddress);
                        // Non-hex text, including an empty remainder, or more than sixteen hex
                        // digits lands in the catch blocks below; the method then returns S_FALSE
                        // with location still 0.
                        location = UInt64.Parse(cleanAddress, NumberStyles.HexNumber);
                        return Constants.S_OK;
                    }
                    catch (ArgumentNullException)
                    {
                    }
                    catch (FormatException)
                    {
                    }
                    catch (OverflowException)
                    {
                    }
                }
            }
            return Constants.S_FALSE;
        }

        /// <summary>
        /// Reads the three parts of a data breakpoint. unionmember2 and unionmember3 are BSTRs
        /// holding the context and the location, while unionmember4 holds the size value itself
        /// rather than a pointer.
        /// </summary>
        public static int GetDataBreakpointInfo(BP_REQUEST_INFO requestInfo, out string context, out string location,
            out UInt32 size)
        {
            int result = Constants.S_OK;
            context = string.Empty;
            location = string.Empty;
            // Size starts at 2 and keeps that value whenever the method returns before reaching
            // unionmember4.
            size = 2;

            // Each member must be non-zero, and the first zero member returns S_FALSE at once;
            // this means a size of 0 also counts as missing.
            if (requestInfo.bpLocation.unionmember2 != IntPtr.Zero)
            {
                try
                {
                    context = Marshal.PtrToStringBSTR((IntPtr) requestInfo.bpLocation.unionmember2);
                }
                catch (InvalidCastException)
                {
                    // A failed conversion only marks the result. Decoding continues with the next
                    // member, and the caller gets S_FALSE along with whatever values were read.
                    result = Constants.S_FALSE;
                }
            }
            else
            {
                return Constants.S_FALSE;
            }

            if (requestInfo.bpLocation.unionmember3 != IntPtr.Zero)
            {
                try
                {
                    location = Marshal.PtrToStringBSTR((IntPtr) requestInfo.bpLocation.unionmember3);
                }
                catch (InvalidCastException)
                {
                    result = Constants.S_FALSE;
                }
            }
            else
            {
                return Constants.S_FALSE;
            }

            if (requestInfo.bpLocation.unionmember4 != IntPtr.Zero)
            {
                try
                {
                    // The pointer-sized value is taken directly as the size, so a member value of
                    // 4 gives size 4.
                    size = (UInt32) requestInfo.bpLocation.unionmember4.ToInt32();
                }
                catch (InvalidCastException)
                {
                    result = Constants.S_FALSE;
                }
            }
            else
            {
                return Constants.S_FALSE;
            }
            return result;
        }

        /// <summary>
        /// Keeps only the text before the first comma, so "100,prog" becomes "100"; text without a
        /// comma is returned unchanged.
        /// </summary>
        private static string RemoveSectionTypeFromAddress(string address)
        {
            if (address.Contains(","))
            {
                int i = address.IndexOf(",");
                return address.Remove(i, address.Length - i);
            }
            return address;
        }

        /// <summary>
        /// Returns the source path the object file recorded for filename when the lookup succeeds.
        /// A null or empty name skips the lookup and is returned as is.
        /// </summary>
        private static string GetFilePathRecordedInObjectFile(string filename)
        {
            string srcFilePath;
            if (!string.IsNullOrEmpty(filename)
                && ObjectFileDebugContext.TryGetObjectSourceFilePath(filename, out srcFilePath))
            {
                filename = srcFilePath;
            }
            return filename;
        }
    }
}
