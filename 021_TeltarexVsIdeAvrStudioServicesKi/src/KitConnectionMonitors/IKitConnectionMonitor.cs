namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.KitConnectionMonitors
{
    /// <summary>
    /// Watches one kind of kit connection.
    /// </summary>
    internal interface IKitConnectionMonitor
    {
    }
}
