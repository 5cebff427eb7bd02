using Microsoft.Win32;
using Teltarex.VsIde.AvrStudio.Debugging.DebugCommands;
using Teltarex.VsIde.AvrStudio.Utils;
using Xunit;

namespace Tests.DebugWindows
{
    public class DebugCommandsTests
    {
        [Fact]
        public void TheAnimationsAreTurnedOffForTheVersion()
        {
            string subKey = @"Software\Teltarex\ObvaFen\" + Branding.Version.Major + "." + Branding.Version.Minor + @"\General";
            Registry.CurrentUser.DeleteSubKeyTree(subKey, false);
            try
            {
                SetOffAnimation.Execute();
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(subKey, true))
                {
                    Assert.Equal(1, key.GetValue("ANIMATEOFF"));
                    Assert.Equal(0, key.GetValue("VISUALEFFECTSALLOWED"));
                    Assert.Equal(0, key.GetValue("AUTOADJUSTEXPERIENCE"));
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(subKey, false);
            }
        }
    }
}
