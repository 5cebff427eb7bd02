namespace Teltarex.Programming.DialogPages.ViewModel
{
    /// <summary>
    /// The memory the calibration value is written to.
    /// </summary>
    public enum MemoryTypes
    {
        Flash,
        Eeprom
    }
}
