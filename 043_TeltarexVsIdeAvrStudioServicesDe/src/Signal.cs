using ObvaFen.Services.Device;
namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
	/// <summary>
	/// This class represent a signal. 
	/// </summary>
	class Signal : ISignal
	{
		/// <summary>
		/// Carries no data of its own; it only implements ISignal.
		/// </summary>
		public Signal()
		{
			
		}
	}
}
