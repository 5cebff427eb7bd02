namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.DeviceManagement
{
    /// <summary>
    /// Reads input reports from a HID kit.
    /// </summary>
    internal interface IReportReader
    {
    }

    /// <summary>
    /// Writes output reports to a HID kit.
    /// </summary>
    internal interface IReportWriter
    {
    }
}
