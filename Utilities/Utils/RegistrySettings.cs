// Per-user settings of a module, kept under HKCU\Software\Teltarex\<module>: numbers and flags as
// DWORDs, text as strings, a recent-files list as a multi-string value.
using System;
using Microsoft.Win32;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public static class RegistrySettings
    {
        private const string KeyRoot = @"Software\Teltarex";

        public static bool GetRegistrySetting(string moduleName, string name, bool defaultValue)
        {
            var value = ReadValue(moduleName, name);
            // Any nonzero DWORD is true. A value of another kind, such as the string "1", gives
            // the default.
            return value is int ? (int)value != 0 : defaultValue;
        }

        public static int GetRegistrySetting(string moduleName, string name, int defaultValue)
        {
            var value = ReadValue(moduleName, name);
            // Only a DWORD is read. A QWORD or string value gives the default.
            return value is int ? (int)value : defaultValue;
        }

        public static string GetRegistrySetting(string moduleName, string name, string defaultValue)
        {
            // A value that is not a plain string, such as a DWORD or multi-string, gives the
            // default.
            var value = ReadValue(moduleName, name) as string;
            return value ?? defaultValue;
        }

        public static void SetRegistrySetting(string moduleName, string name, bool value)
        {
            WriteValue(moduleName, name, value ? 1 : 0, RegistryValueKind.DWord);
        }

        public static void SetRegistrySetting(string moduleName, string name, int value)
        {
            WriteValue(moduleName, name, value, RegistryValueKind.DWord);
        }

        public static void SetRegistrySetting(string moduleName, string name, string value)
        {
            // Null is stored as an empty string, so reading it back gives "" and not the default.
            WriteValue(moduleName, name, value ?? string.Empty, RegistryValueKind.String);
        }

        /// <summary>
        /// The stored list, most recent first, holding at most <paramref name="size"/> entries.
        /// </summary>
        public static MruList GetRegistryMruList(string moduleName, string name, int size)
        {
            var list = new MruList(size);
            var entries = ReadValue(moduleName, name) as string[];
            if (entries != null)
            {
                // Added from the last stored entry to the first, so the first stored entry is
                // added last.
                for (int i = entries.Length - 1; i >= 0; i--)
                {
                    list.AddToList(entries[i]);
                }
            }
            return list;
        }

        /// <summary>
        /// A null list writes nothing.
        /// </summary>
        public static void SetRegistryMruList(string moduleName, string name, MruList list)
        {
            if (list == null)
            {
                return;
            }
            var entries = new string[list.Count];
            list.CopyTo(entries, 0);
            WriteValue(moduleName, name, entries, RegistryValueKind.MultiString);
        }

        private static object ReadValue(string moduleName, string name)
        {
            // Any failure to read, such as missing access, counts as not set, and callers get
            // their default.
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(KeyRoot + "\\" + moduleName))
                {
                    return key == null ? null : key.GetValue(name);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static void WriteValue(string moduleName, string name, object value, RegistryValueKind kind)
        {
            try
            {
                // CreateSubKey creates the module's key on the first write.
                using (var key = Registry.CurrentUser.CreateSubKey(KeyRoot + "\\" + moduleName))
                {
                    key.SetValue(name, value, kind);
                }
            }
            catch (Exception)
            {
                // A setting that cannot be written is lost; the dialog goes on.
            }
        }
    }
}
