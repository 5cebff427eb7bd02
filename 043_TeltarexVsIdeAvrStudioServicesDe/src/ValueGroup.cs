using System.Collections.Generic;
using ObvaFen.Services.Device;
namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
	/// <summary>
	/// This class represent a value group and all necessary infos to build a full value group 
	/// description
	/// </summary>
	class ValueGroup : IValueGroup
	{
		/// <summary>
		/// Value is never set here, so it stays null until the parser fills it.
		/// </summary>
		public ValueGroup()
		{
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
		public IList<IValue> Value
		{
			get;
			internal set;
		}

	}
}
