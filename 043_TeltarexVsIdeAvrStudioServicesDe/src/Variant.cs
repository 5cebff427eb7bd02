using ObvaFen.Services.Device;
namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
	/// <summary>
	/// This class represent a device variants and all necessary infos to build a full variant
	/// description
	/// </summary>
	class Variant : IVariant
	{
		/// <summary>
		/// Describes one orderable form of a device: speed, temperature, supply and package limits.
		/// </summary>
		public Variant()
		{
		}
		public string OrderCode
		{
			get;
			internal set;
		}
		public int SpeedMax
		{
			get;
			internal set;
		}
		public int TempMin
		{
			get;
			internal set;
		}
		public int TempMax
		{
			get;
			internal set;
		}
		public float VccMin
		{
			get;
			internal set;
		}
		public float VccMax
		{
			get;
			internal set;
		}
		public string PackageType
		{
			get;
			internal set;
		}
		public string PinOut
		{
			get;
			internal set;
		}
		public string Caption
		{
			get;
			internal set;
		}

		/// <summary>
		/// Shown by its order code, which may be null.
		/// </summary>
		public override string ToString()
		{
			return this.OrderCode;
		}
	}
}
