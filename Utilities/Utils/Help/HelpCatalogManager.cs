// Lays down a help catalog that the user manages: its folder with a content store for the locale,
// and the file that names its type.
using System.IO;

namespace Teltarex.VsIde.AvrStudio.Utils.Help
{
    public static class HelpCatalogManager
    {
        private const string CatalogTypeFile = "CatalogType.xml";

        public static void CreateCatalogFolder(string catalogName)
        {
            Directory.CreateDirectory(Path.Combine(GetCatalogFolder(catalogName), "ContentStore", HelpManagerConfiguration.CatalogLocale));
        }

        /// <summary>
        /// An existing type file is kept.
        /// </summary>
        public static void CreateCatalogType(string catalogName)
        {
            var file = Path.Combine(GetCatalogFolder(catalogName), CatalogTypeFile);
            if (!File.Exists(file))
            {
                File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<catalogType>UserManaged</catalogType>\r\n");
            }
        }

        private static string GetCatalogFolder(string catalogName)
        {
            return Path.Combine(HelpManagerConfiguration.HelpCatalogBase, catalogName);
        }
    }
}
