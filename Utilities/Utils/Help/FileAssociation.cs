// Opens packs with the pack manager and extension files with the shell's extension installer.
using Microsoft.Win32;

namespace Teltarex.VsIde.AvrStudio.Utils.Help
{
    public static class FileAssociation
    {
        private const string PackExtension = ".atpack";
        private const string PackProgId = "obvafen.atpack";
        private const string ObvaFenExtension = ".obvafen";
        private const string ObvaFenProgId = "obvafen.extension";

        public static void AssociatePacksWithPackManager(string packManagerPath)
        {
            Associate(PackExtension, PackProgId, "Device Pack", packManagerPath);
        }

        public static void AssociateTeltarexExtensionsWithShellVSIXInstaller(string vsixInstallerPath)
        {
            Associate(ObvaFenExtension, ObvaFenProgId, "Extension", vsixInstallerPath);
        }

        public static void RemovePackFileAssociation()
        {
            Remove(PackExtension, PackProgId);
        }

        public static void RemoveObvaFenExtensionFileAssociation()
        {
            Remove(ObvaFenExtension, ObvaFenProgId);
        }

        /// <summary>
        /// Without a program (null or empty path) nothing is associated.
        /// </summary>
        private static void Associate(string extension, string progId, string description, string programPath)
        {
            // A null or empty path leaves the registry unchanged.
            if (string.IsNullOrEmpty(programPath))
            {
                return;
            }
            // The extension key's default value names the ProgID, and the ProgID key holds the
            // description, icon and open command used for files of that extension.
            using (var ext = Registry.ClassesRoot.CreateSubKey(extension))
            {
                ext.SetValue(string.Empty, progId);
            }
            // CreateSubKey also opens an existing key, so a repeated call overwrites the values
            // instead of failing.
            using (var prog = Registry.ClassesRoot.CreateSubKey(progId))
            {
                prog.SetValue(string.Empty, description);
                using (var icon = prog.CreateSubKey("DefaultIcon"))
                {
                    // Index 0 picks the program's first icon, and the quotes keep a path with
                    // spaces whole.
                    icon.SetValue(string.Empty, "\"" + programPath + "\",0");
                }
                using (var command = prog.CreateSubKey(@"shell\open\command"))
                {
                    // Windows puts the opened file's path in place of %1; both parts are quoted,
                    // so "C:\Program Files\pm.exe" reaches the program with the file as a single
                    // argument.
                    command.SetValue(string.Empty, "\"" + programPath + "\" \"%1\"");
                }
            }
        }

        private static void Remove(string extension, string progId)
        {
            // With false as the second argument, a missing key raises no error, so removing an
            // association that was never made does nothing.
            Registry.ClassesRoot.DeleteSubKeyTree(extension, false);
            Registry.ClassesRoot.DeleteSubKeyTree(progId, false);
        }
    }
}
