// Opens a topic of the product's catalog in the help viewer through its ms-xhelp address.
using System;
using System.Diagnostics;

namespace Teltarex.VsIde.AvrStudio.Utils.Help
{
    public static class HelpViewer
    {
        public static void OpenFromId(string id, string locale, string topicVersion)
        {
            var address = string.Format("ms-xhelp:///?method=page&id={0}&product={1}&locale={2}&topicVersion={3}",
                Uri.EscapeDataString(id ?? string.Empty), Uri.EscapeDataString(HelpManagerConfiguration.CatalogName), locale, topicVersion);
            Process.Start(new ProcessStartInfo(address) { UseShellExecute = true });
        }
    }
}
