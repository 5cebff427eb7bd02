using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TargetCommands;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
	/// <summary>
	/// Interaction logic for ProductionSignaturePage.xaml
	/// </summary>
	public partial class ProductionSignaturePage : Page
	{
		#region Private Fields

		/// <summary>
		/// Stores the module of App.Config registry 
		/// </summary>
		private const string RegistryModuleName = "Programming";

		private const string RegistryAutoRead = "AutoReadProductionSignatures";

		/// <summary>
		/// the registerName to initialize register(s) later
		/// </summary>
		private readonly string registerName;

		private readonly ObservableCollection<GuiRegister> guiRegisters = new ObservableCollection<GuiRegister>();

		/// <summary>
		/// Programming Dialog which is used in page.
		/// </summary>
		private IProgrammingDialog programmingDialog;

		/// <summary>
		/// Programming Logic which is used in page.
		/// </summary>
		private IProgrammingLogic programmingLogic;

		#endregion

		#region Constructor

		public ProductionSignaturePage()
		{
			InitializeComponent();
			this.ListViewProductionSignatures.ItemsSource = this.guiRegisters;

			this.registerName = "ProductionSignatures";
		}

		#endregion

		#region Event Handler for Page

		/// <summary>
		/// Called when page is loaded.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			// Auto read defaults to on when no setting is stored.
			this.checkBoxAutoRead.IsChecked = RegistrySettings.GetRegistrySetting(RegistryModuleName, RegistryAutoRead, true);

			this.programmingDialog = this.Tag as ProgrammingDialog;
			if (this.programmingDialog != null)
			{
				this.programmingLogic = this.programmingDialog.ProgrammingLogic;
				this.PopulateRegistersList();

				if (this.checkBoxAutoRead.IsChecked == true)
				{
					// Called with null sender and args; ReadButton_Click uses neither.
					this.ReadButton_Click(null, null);
				}
			}
		}

		private void Page_Unloaded(object sender, RoutedEventArgs e)
		{
			// An indeterminate checkbox is stored as on.
			RegistrySettings.SetRegistrySetting(RegistryModuleName, RegistryAutoRead, this.checkBoxAutoRead.IsChecked ?? true);
		}

		#endregion

		#region Private Methods

		private void PopulateRegistersList()
		{
			if (this.programmingDialog != null)
			{
				// Cleared first because Page_Loaded runs on every load and would otherwise
				// duplicate rows.
				this.guiRegisters.Clear ( );

				var r = from register in this.programmingLogic.GetTargetRegisters ( this.registerName )
						select new GuiRegister
						{
							Name = register.Name,
							Address = register.Address,
							AddressSpace = register.AddressSpace,
							Size = register.Size,
							Description = register.Text,
							KnownValue = UInt32.MaxValue,  // All bits unknown
							KnownValidMask = 0,            // All bits unknown
							InUseMask = register.Mask,     // Bits used by the device
							ModifiedMask = 0,              // No bit is modified
							ReadWrite = register.ReadWrite,
						};
				foreach ( var item in r )
				{
					this.guiRegisters.Add ( item );
				}
			}
		}

		#endregion


		#region Event Handler For Buttons


		/// <summary>
		/// Called when ReadButton is Clicked.
		/// </summary>
		private void ReadButton_Click(object sender, RoutedEventArgs e)
		{
			this.programmingLogic.ReadRegisters(this.registerName, this.ReadDone);
		}

		/// <summary>
		/// Update GUI after reading registers.
		/// This function might be executed in a non-gui thread context.
		/// </summary>
		/// <param name="status">The requested status of operation.</param>
		/// <param name="registersList">The new register register values.</param>
		private void ReadDone(IStatus status, object registersList)
		{
			// The read callback may arrive on a worker thread; the collection and its items must
			// be touched on the UI thread, so the call is re-dispatched.
			if ( this.Dispatcher.CheckAccess ( ) )
			{
				if ( status.IsOk ( ) && registersList is List<TargetRegister> )
				{
					foreach ( var guiRegister in this.guiRegisters )
					{
						// Single throws if the result holds no register or several with this name,
						// so the null check never sees a missing one.
						var targetRegister = ( ( List<TargetRegister> ) registersList ).Single ( n => n.Name == guiRegister.Name );
						if ( targetRegister != null )
						{
							guiRegister.Value = targetRegister.Value;
							guiRegister.KnownValue = targetRegister.Value;
							// After a read, exactly the bits the device uses count as known.
							guiRegister.KnownValidMask = guiRegister.InUseMask;
							guiRegister.ModifiedMask = 0;
						}
					}
				}
				else
				{
					foreach ( GuiRegister guiRegister in this.guiRegisters )
					{
						// On failure or an unexpected result type every register resets to 0 with
						// no known bits, so stale values are not shown.
						guiRegister.Value = 0;
						guiRegister.KnownValue = 0;
						guiRegister.KnownValidMask = 0;
						guiRegister.ModifiedMask = 0;
					}
				}
				if ( !status.IsOk ( ) )
				{
					// errors was detected, report it.
					ATServiceProvider.StatusService.ReportStatusInteractive ( status, this.programmingDialog.WindowHandler );
				}
			}
			else
			{
				// Invoke blocks the calling thread until the UI thread has run the update.
				this.Dispatcher.Invoke ( new DoneMethod ( this.ReadDone ), status, registersList );
			}
		}

		#endregion
	}
}
