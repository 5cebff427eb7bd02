using Microsoft.Win32;
using System.IO;
using System.Linq;

namespace ObvaFen.Project.Arduino
{
    /// <summary>
    /// This class provides access to the installed arduino ide base directory
    /// and its preferences.
    /// </summary>
    public static class ArduinoInstallation
    {
        /// <summary>
        /// Read settings from the preferences.txt.
        /// </summary>
        /// <returns>
        /// File contents from the preferences.txt.
        /// </returns>
        internal static global::Arduino.IDE.ArduinoPreferences Read()
        {
            return new global::Arduino.IDE.ArduinoPreferences();
        }

        /// <summary>
        /// Guess the installation base directory from the registry.
        /// </summary>
        /// <returns>
        /// Installation base directory from the registry.
        /// </returns>
        public static string GuessFromRegistry()
        {
            // GetValue returns null when the key is missing and the default when only the value is
            // missing. Both, and a folder that no longer exists, give an empty string.
            var guess = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Arduino", "Install_Dir", string.Empty);
            if (!string.IsNullOrEmpty(guess) && Directory.Exists(guess))
            {
                return guess;
            }
            return string.Empty;
        }
    }
}
