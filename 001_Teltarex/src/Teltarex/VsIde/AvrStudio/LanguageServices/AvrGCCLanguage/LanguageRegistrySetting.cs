/*
 * Turns on line numbers in the GCC text editor settings in the writable user registry root,
 * creating the "Text Editor\GCC" key if needed. The value is written only when it is absent, so a
 * setting the user already chose stays as it is.
 */
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage
{
    /// <summary>
    /// Editor settings of the GCC language in the user's registry settings.
    /// </summary>
    internal static class LanguageRegistrySetting
    {
        public static void SetLineNumberONasDefault()
        {
            using (var root = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings, true))
            using (var key = root == null ? null : root.CreateSubKey(@"Text Editor\GCC"))
            {
                if (key != null && key.GetValue("Line Numbers") == null)
                {
                    key.SetValue("Line Numbers", 1);
                }
            }
        }
    }
}
