/*
 * Contract for the model that holds a device's peripheral groups, reloads them by device name and
 * signals clearing and loading through events.
 */
using System.Collections.ObjectModel;

using ObvaFen.Services.Framework;

namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
	internal interface IIoModel
	{
		ObservableCollection<Peripheral> PeripheralGroups { get; set; }

		void ReloadPeripherals(string device);
		event System.EventHandler ClearModel;
		event System.EventHandler ModelLoaded;
	}
}
