/*
 * Runs the installer's custom actions against a session built in a fresh temporary folder.
 * ExtractContent unpacks the Setup.7z lying beside the Setup.msi named by OriginalDatabase. The
 * pack install action fails while atpackcli.exe is missing under STUDIODIR's atpackmanager folder
 * and succeeds once it is copied there, and the uninstall action succeeds even without it.
 */
using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using PackCustomAction;
using Xunit;

namespace Tests.DevStore
{
    public class PackCustomActionTests
    {
        [Fact]
        public void TheArchiveBesideTheInstallerIsUnpackedAndThePackCacheReset()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var studio = Path.Combine(folder, "studio");
            Directory.CreateDirectory(Path.Combine(studio, "atpackmanager"));
            // The archive is found from the installer path given as OriginalDatabase; Setup.msi
            // itself is never created.
            File.Copy(Path.Combine("DevStore", "Content.7z"), Path.Combine(folder, "Setup.7z"));
            var session = new Session();
            session["OriginalDatabase"] = Path.Combine(folder, "Setup.msi");
            session["STUDIODIR"] = studio;
            session["LOGFILE"] = Path.Combine(folder, "install.log");

            Assert.Equal(ActionResult.Success, CustomActions.ExtractContent(session));
            Assert.Equal("pack content\n", File.ReadAllText(Path.Combine(folder, "packs", "readme.txt")));

            Assert.Equal(ActionResult.Failure, CustomActions.PerformPacksInstallActions(session));
            Assert.Equal(ActionResult.Success, CustomActions.PerformPacksUnInstallActions(session));

            File.Copy("atpackcli.exe", Path.Combine(studio, "atpackmanager", "atpackcli.exe"));
            Assert.Equal(ActionResult.Success, CustomActions.PerformPacksInstallActions(session));
            // The reset log is named after LOGFILE: install.log gives
            // install_InstallPacksResetCache.log in the same folder.
            Assert.Equal("reset cache" + Environment.NewLine, File.ReadAllText(Path.Combine(folder, "install_InstallPacksResetCache.log")));
            Directory.Delete(folder, true);
        }
    }
}
