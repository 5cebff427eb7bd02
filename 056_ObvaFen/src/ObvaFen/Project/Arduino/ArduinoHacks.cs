/*
 * Holds project fix-ups used during Arduino project setup. FixARMitoa overwrites the first itoa.h
 * found under the project's include folder with the C source kept in one static string. It then
 * overwrites the first itoa.c found under the src folder with the source in another; together the
 * two declare and define itoa, ltoa, utoa and ultoa. A write is skipped when no file matches, and
 * any exception is swallowed, so a failure on the header also skips the source file.
 * RemoveTheNativeDFPIncludePath is called per build configuration by ArduinoComponentManager to
 * filter the C and C++ include path lists.
 */
using System.IO;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;

namespace ObvaFen.Project.Arduino {

    class ArduinoHacks {        
        internal static void FixARMitoa(IProjectHandle handle) {
            try { //If it fails, the worst that can happen is a compiler error.
                // The header is written first; both writes share one try block, so an exception
                // here leaves itoa.c untouched.
                UpdateFile(handle, "itoa.h", itodoth, "include");
                UpdateFile(handle, "itoa.c", itoadotc, "src");
            } catch (System.Exception) {
            }
        }

        /// <summary>
        /// Replacement text for itoa.c, written as is with mixed \r\n and \n line breaks. itoa and
        /// utoa forward to ltoa and ultoa, which accept radix 2 to 36 and return 0 for a null
        /// buffer. A negative value gets a minus sign only in radix 10, so ltoa(-42, buf, 10) gives
        /// "-42".
        /// </summary>
        static string itoadotc = "\r\n/*\n  Copyright (c) 2014 Arduino LLC.  All right reserved.\n\n  This library is free software; you can redistribute it and/or\n  modify it under the terms of the GNU Lesser General Public\n  License as published by the Free Software Foundation; either\n  version 2.1 of the License, or (at your option) any later version.\n\n  This library is distributed in the hope that it will be useful,\n  but WITHOUT ANY WARRANTY; without even the implied warranty of\n  MERCHANTABILITY or FITNESS FOR A PARTICULAR PURPOSE.\n  See the GNU Lesser General Public License for more details.\n\n  You should have received a copy of the GNU Lesser General Public\n  License along with this library; if not, write to the Free Software\n  Foundation, Inc., 51 Franklin St, Fifth Floor, Boston, MA  02110-1301  USA\n*/\n\n#include \"itoa.h\"\n#include <string.h>\n\n#ifdef __cplusplus\nextern \"C\" {\n#endif\n\nextern char* itoa(int value, char*string, int radix)\r\n        {\r\n            return ltoa(value, string, radix);\r\n        }\r\n\r\n        extern char* ltoa(long value, char*string, int radix)\r\n        {\r\n            char tmp[33];\r\n            char* tp = tmp;\r\n            long i;\r\n            unsigned long v;\r\n            int sign;\r\n            char* sp;\r\n\r\n            if (string == NULL)\r\n            {\r\n                return 0;\r\n            }\r\n\r\n            if (radix > 36 || radix <= 1)\r\n            {\r\n                return 0;\r\n            }\r\n\r\n            sign = (radix == 10 && value < 0);\r\n            if (sign)\r\n            {\r\n                v = -value;\r\n            }\r\n            else\r\n            {\r\n                v = (unsigned long)value;\r\n            }\r\n\r\n            while (v || tp == tmp)\r\n            {\r\n                i = v % radix;\r\n                v = v / radix;\r\n                if (i < 10)\r\n                    *tp++ = i + '0';\r\n                else\r\n                    *tp++ = i + 'a' - 10;\r\n            }\r\n\r\n            sp = string;\r\n\r\n            if (sign)\r\n                *sp++ = '-';\r\n            while (tp > tmp)\r\n                *sp++ = *--tp;\r\n            *sp = 0;\r\n\r\n            return string;\r\n        }\r\n\r\n        extern char* utoa(unsigned value, char*string, int radix)\r\n        {\r\n            return ultoa(value, string, radix);\r\n        }\r\n\r\n        extern char* ultoa(unsigned long value, char*string, int radix)\r\n        {\r\n            char tmp[33];\r\n            char* tp = tmp;\r\n            long i;\r\n            unsigned long v = value;\r\n            char* sp;\r\n\r\n            if (string == NULL)\r\n            {\r\n                return 0;\r\n            }\r\n\r\n            if (radix > 36 || radix <= 1)\r\n            {\r\n                return 0;\r\n            }\r\n\r\n            while (v || tp == tmp)\r\n            {\r\n                i = v % radix;\r\n                v = v / radix;\r\n                if (i < 10)\r\n                    *tp++ = i + '0';\r\n                else\r\n                    *tp++ = i + 'a' - 10;\r\n            }\r\n\r\n            sp = string;\r\n\r\n\r\n            while (tp > tmp)\r\n                *sp++ = *--tp;\r\n            *sp = 0;\r\n\r\n            return string;\r\n        }\r\n\r\n# ifdef __cplusplus\n    } // extern \"C\"\n#endif";

        /// <summary>
        /// Replacement text for itoa.h, declaring the four functions defined in itoadotc with C
        /// linkage when compiled as C++.
        /// </summary>
        static string itodoth = "\r\n            /*\n  Copyright (c) 2015 Arduino LLC.  All right reserved.\n\n  This library is free software; you can redistribute it and/or\n  modify it under the terms of the GNU Lesser General Public\n  License as published by the Free Software Foundation; either\n  version 2.1 of the License, or (at your option) any later version.\n\n  This library is distributed in the hope that it will be useful,\n  but WITHOUT ANY WARRANTY; without even the implied warranty of\n  MERCHANTABILITY or FITNESS FOR A PARTICULAR PURPOSE.\n  See the GNU Lesser General Public License for more details.\n\n  You should have received a copy of the GNU Lesser General Public\n  License along with this library; if not, write to the Free Software\n  Foundation, Inc., 51 Franklin St, Fifth Floor, Boston, MA  02110-1301  USA\n*/\n\n#pragma once\n\n#ifdef __cplusplus\nextern \"C\"{\n#endif\n\n//extern void itoa( int n, char s[] ) ;\n\nextern char* itoa(int value, char*string, int radix);\r\n        extern char* ltoa(long value, char*string, int radix);\r\n        extern char* utoa(unsigned value, char*string, int radix);\r\n        extern char* ultoa(unsigned long value, char*string, int radix);\r\n\r\n# ifdef __cplusplus\n    } // extern \"C\"\r\n#endif";

        private static void UpdateFile(IProjectHandle handle, string filter, string contents, string suffix)
        {
            {
                // Searches recursively below ProjectFolder/suffix for names matching filter; if
                // that folder is missing, EnumerateFiles throws, and the catch in FixARMitoa
                // absorbs it.
                var files = Directory.EnumerateFiles(Path.Combine(handle.ProjectFolder, suffix), filter, SearchOption.AllDirectories);
                if (!files.Any()) return;
                // Only the first match in enumeration order is overwritten; any other copies with
                // the same name keep their content.
                string aFile = files.First();
                if (!File.Exists(aFile)) return;
                // Replaces the whole file content; no new file is created because the path came
                // from the enumeration and was checked to exist.
                File.WriteAllText(aFile, contents);
            }
        }

        /// <summary>
        /// Drops every C and C++ include path containing the substring SAMD21, case-sensitively: a
        /// path ending in "SAMD21\include" is removed, while one containing "samd21" stays. Each
        /// list is replaced with a new List instead of being edited in place.
        /// </summary>
        internal static void RemoveTheNativeDFPIncludePath(ref ProjectToolchainOptions options) {
            var cc = options.CCompiler.IncludePaths;
            options.CCompiler.IncludePaths = cc.Where(x => !x.Contains("SAMD21")).ToList();
            var cxx = options.CppCompiler.IncludePaths;
            options.CppCompiler.IncludePaths = cxx.Where(x => !x.Contains("SAMD21")).ToList();
        }
    }
}
