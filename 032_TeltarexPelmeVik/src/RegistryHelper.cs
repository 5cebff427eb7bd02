/*
 * Reads and writes per-module boolean flags in the current user's registry hive, catching every
 * exception and reporting through the return value.
 */
using Microsoft.Win32;

namespace Teltarex.PelmeVik
{
    /// <summary>
    /// Boolean settings stored as DWORDs under the current user's Software\Teltarex\moduleName key.
    /// </summary>
    internal class RegistryHelper
    {
        private static string key_root = @"Software\Teltarex";

        /// <summary>
        /// Returns true only for an int value above zero. A missing key, a missing value or a
        /// non-int value gives defaultValue, while any exception gives false whatever the default.
        /// </summary>
        public static bool GetRegistrySetting(string moduleName, string key, bool defaultValue)
        {
            try
            {
                using (var rk = Registry.CurrentUser.OpenSubKey(key_root)?.OpenSubKey(moduleName))
                {
                    var rk2 = rk;
                    if (rk2 != null)
                    {
                        var value = rk2.GetValue(key);
                        if (value is int)
                        {
                            return (int)value > 0;
                        }
                    rk2.Close();
                    }
                }
                return defaultValue;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the root and module keys if they are missing; a null moduleName returns false
        /// after the root key already exists. The bool is stored as a DWORD, so the int check in
        /// GetRegistrySetting reads it back.
        /// </summary>
        public static bool SetRegistrySetting(string moduleName, string key, bool value)
        {
            try
            {
                var c = Registry.CurrentUser.CreateSubKey(key_root);
                if (moduleName == null) return false;
                var v = c?.CreateSubKey(moduleName);
                v?.SetValue(key, value, RegistryValueKind.DWord);
                v?.Close();
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }


    }
}
