/*
 * Numeric command IDs for the package's two notification commands.
 */
namespace Teltarex.AVRStudio.Branding.SolteLio
{
    public static class PkgCmdIDList
    {
        public const uint cmdidASNotificaion = 0x100;
        public const uint cmdidASNotifications = 0x0101;

    };
}
