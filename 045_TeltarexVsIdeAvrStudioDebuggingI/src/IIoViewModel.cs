/*
 * Contract for the view model behind the I/O view. It is initialised with a service provider,
 * exposes filterable, sortable peripheral and register views and the debug and work state, and
 * writes register values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
	internal interface IIoViewModel
	{
		void Initialize(IServiceProvider sp);

		bool IsDebugging { get; }
		int DebugStepNumber { get; }
		bool IsWorking { get; }
		IIoModel Model { get; }
		double WorkProgress { get; }
		string DeviceName { get; }
		ListCollectionView Peripherals { get; }
		ListCollectionView Registers { get; }
		IList<GenericPeripheralViewModel> SelectedPeripherals { get; set; }
		void RequestRegisterUpdate(List<RegisterInstance> registers);
		void RefreshValues();
		/// <summary>
		/// These callbacks receive the affected peripheral view model; they are plain delegate
		/// properties, so each assignment replaces the previous handler.
		/// </summary>
		Action<GenericPeripheralViewModel> SelectedPeripheralsChanged { get; set; }
		Action<GenericPeripheralViewModel> PeripheralExpanded { get; set; }

		void SetDevice(string deviceName);
		void SetFilter(string filter);
		void SetRegister(RegisterInstance register, ulong newValue);
		void SortPeripheralList(string key);
		void SortRegisterList(string key);
		void Update();
		bool DisplayAsHex { get; set; }
		GenericRegisterViewModel GetSelectedRegisterItem();
	}
}
