// Where the product's help catalog lives for the help viewer: its registry key, folder, name and locale.
using System;
using System.IO;

namespace Teltarex.VsIde.AvrStudio.Utils.Help
{
    public static class HelpManagerConfiguration
    {
        /// <summary>
        /// The help viewer's catalog list, hive included.
        /// </summary>
        public const string HelpManagerCatalogRegistryKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Help\v2.2\Catalogs";

        public const string CatalogLocale = "en-US";

        /// <summary>
        /// The product name and major version, e.g. "ObvaFen7".
        /// </summary>
        public static string CatalogName
        {
            get { return (Branding.ProductName + Branding.Version.Major).Replace(" ", string.Empty); }
        }

        public static string HelpCatalogBase
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Microsoft", "HelpLibrary2", "Catalogs");
            }
        }
    }
}
