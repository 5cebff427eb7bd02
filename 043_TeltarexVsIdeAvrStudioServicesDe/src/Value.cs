using ObvaFen.Services.Device;
namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
	/// <summary>
	/// This class represent a value and all necessary infos to build a full value description
	/// </summary>
	class Value : IValue
	{
		/// <summary>
		/// Holds one named entry of a value group; Content is its numeric value.
		/// </summary>
		public Value()
		{
			
		}
		public int Content
		{
			get;
			internal set;
		}
		public string Name
		{
			get;
			internal set;
		}
		public string Caption
		{
			get;
			internal set;
		}
		public string SubValues
		{
			get;
			internal set;
		}
	}
}
