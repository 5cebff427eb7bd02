namespace Teltarex.VsIde.AvrStudio.Debugging.ProcessorView
{
    /// <summary>
    /// Specialized Wrapper class specifically for ProcessorView and Target interaction
    /// </summary>
    public interface IProcessorModel
    {
        /// <summary>
        /// Return the adapter currently used for accessing registers.
        /// </summary>
        IProcessorAdapter Adapter { get; }
        
        /// <summary>
        /// Get the architecture of the current simulator.
        /// </summary>
        /// <returns>Architecture of device</returns>
        string GetDeviceArch();
    }
}
