/*
 * Builds the memory-programming page of a programming dialog. On first load it takes the dialog
 * and its programming logic from the page Tag. It then adds one MemoryFileControl for each
 * supported memory type and fills the erase combo box with the erase operations that the device
 * family, architecture and series allow. The erase list is an observable collection bound to the
 * combo box in the constructor, so each addition or clear shows up at once. Choosing an entry
 * relabels the erase button and shows or hides the key text box, and the erase button passes the
 * chosen operation and that key text to the programming logic.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.DeviceService;
using Teltarex.VsIde.AvrStudio.Services.TargetService;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
	/// <summary>
	/// Interaction logic for MemoriesPage.xaml
	/// </summary>
	public partial class MemoriesPage : Page
	{
		#region Private Fields

		/// <summary>
		/// Programming Logic which is used in page.
		/// </summary>
		private IProgrammingLogic programmingLogic;
		/// <summary>
		/// Programming Dialog which is used in page.
		/// </summary>
		private IProgrammingDialog programmingDialog;
		/// <summary>
		/// Bound to comboErase as its ItemsSource in the constructor. AddMemoryTypes fills it, and
		/// some device series clear it and refill it.
		/// </summary>
		private readonly ObservableCollection<EraseType> eraseTypeList = new ObservableCollection<EraseType>();
		/// <summary>
		/// Set from programmingLogic.Device in Page_Loaded before AddMemoryTypes runs, which reads
		/// its Name, Series, Family and memories.
		/// </summary>
		private global::ObvaFen.Services.Device.IDevice device;
		/// <summary>
		/// Guards Page_Loaded so that memory controls and erase types are built only once per page
		/// instance, even if WPF raises Loaded again.
		/// </summary>
		private bool pageLoaded = false;

		#endregion

		#region Constructor

		public MemoriesPage()
		{
			this.InitializeComponent();
			this.comboErase.ItemsSource = this.eraseTypeList;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Add memory types
		/// </summary>
		private void AddMemoryTypes()
		{
			#region Create dynamic memory controls based on device memory

			// Candidate memory types, in display order. The query below is deferred, so
			// IsMemoryTypePresent runs for each item only as the foreach adds controls, and a type
			// already in StackGeneral is not added a second time.
			List<string> memoryList = new List<string >() {"prog" , "eeprom" , "user_signatures" , "user_page"};
			var controlList = memoryList.Where ( memoryType => programmingLogic.IsMemoryTypeSupported (memoryType ) )
										.Where ( memoryType => ! IsMemoryTypePresent (memoryType ) )
										.Select ( memoryType => new MemoryFileControl( programmingLogic, memoryType, programmingDialog) );

			foreach ( MemoryFileControl memoryControl in controlList )
			{
				// With a Segger tool, the verify check box of each memory control is hidden.
				// Hidden keeps its layout space.
				if ( programmingDialog.CurrentTool.IsSegger ( ) )
				{
					memoryControl.checkVerifyProgramming.Visibility = Visibility.Hidden;
				}
				this.StackGeneral.Children.Add ( memoryControl );
			}

			#endregion

			#region Update erase chip list based on device

			if (programmingLogic != null)
			{
				// Chip erase starts the list and is preselected. The family checks below only
				// append to it, except the SAML11 and SAMB branches, which clear it first.
				this.eraseTypeList.Add(new EraseType(EraseTypes.EraseChip));
				this.comboErase.SelectedIndex = 0;

				// For ATmega parts on AVR8, calibration-bit erase needs user signatures. EEPROM
				// erase needs EEPROM support, an RFR device name and an interface other than ISP.
				if (this.programmingLogic.DeviceFamily.Contains("ATmega") &&
					this.programmingLogic.Device.Architecture == "AVR8")
				{
					if (this.programmingLogic.IsMemoryTypeSupported("user_signatures"))
					{
						this.eraseTypeList.Add(new EraseType(EraseTypes.EraseCalibrationBits));
					}

					if ( this.programmingLogic.IsMemoryTypeSupported ( "eeprom" ) && this.device.Name.Contains ( "RFR" ) && this.programmingLogic.SelectedInterface != "ISP" )
					{
						this.eraseTypeList.Add(new EraseType(EraseTypes.EraseEeprom));
					}
				}

				if (this.programmingLogic.DeviceFamily.Contains("XMEGA"))
				{
					if (!this.programmingLogic.DeviceFamily.Contains("XMEGAE"))
					{
						this.eraseTypeList.Add(new EraseType(EraseTypes.EraseApps));
						this.eraseTypeList.Add(new EraseType(EraseTypes.EraseAppsPage));
					}
					else
					{
						// XMEGA E parts get a single application-erase entry shown with the
						// device-erase text. Other XMEGA parts get the application and
						// application-page entries instead. For example, a non-E XMEGA with EEPROM
						// ends up with chip, apps, apps page, EEPROM and calibration bits.
						this.eraseTypeList.Add(new EraseType(EraseTypes.EraseApps, StringEnum.GetStringValue(EraseTypes.EraseDevice)));
					}

					if (this.device.ContainsMemory("eeprom"))
					{
						this.eraseTypeList.Add(new EraseType(EraseTypes.EraseEeprom));
					}

					this.eraseTypeList.Add(new EraseType(EraseTypes.EraseCalibrationBits));
				}

				if (this.programmingLogic.Device.Architecture == "AVR8X" )
				{
					if ( this.programmingLogic.IsMemoryTypeSupported ( "user_signatures" ) )
					{
						this.eraseTypeList.Add ( new EraseType ( EraseTypes.EraseCalibrationBits ) );
					}

					if ( this.programmingLogic.IsMemoryTypeSupported ( "eeprom" ) )
					{
						this.eraseTypeList.Add ( new EraseType ( EraseTypes.EraseEeprom ) );
					}
				}

				if (this.programmingLogic.DeviceFamily.Contains("UC3"))
				{
					this.eraseTypeList.Add(new EraseType(EraseTypes.BootloaderFlash));
				}

				// SAML11 replaces the whole list with region unlock/lock, key-region, secure-area
				// and DAL operations, and shows the key box.
				if ( this.device.Series.Contains ( "SAML11" ) )
				{
					this.eraseKey.Visibility = Visibility.Visible;

					this.eraseTypeList.Clear();
					this.eraseTypeList.Add ( new EraseType ( EraseTypes.UnlockRegions) );
					this.eraseTypeList.Add ( new EraseType ( EraseTypes.LockRegions) );
					this.eraseTypeList.Add ( new EraseType ( EraseTypes.ProgramKeyRegion) );
					this.eraseTypeList.Add ( new EraseType ( EraseTypes.ProgramSecureArea) );
					this.eraseTypeList.Add ( new EraseType ( EraseTypes.ChangeDal ) );

					comboErase.SelectedIndex = 0;

					// The cast requires ProgTarget to be a Target. The header keeps its text when
					// there is no device context or no DAL property.
					var dev = ((Target)this.programmingLogic.ProgTarget).DeviceContext;
					if ( dev != null )
					{
						var prop = dev.GetProperties ( );
						if ( prop.ContainsKey ( "DAL" ) )
						{
							pageHeader.Header = "Device (DAL=" + prop ["DAL"].ToString ( ) + ")";
						}
					}
				}
				else
				{
					this.eraseKey.Visibility = Visibility.Collapsed;
				}

				// work properly with SAMB11
				if ( this.device.Family.Contains ( "SAMB" ) )
				{
					// SAMB devices get an extra spiflash memory control, and their erase list
					// becomes serial-flash erase only.
					this.StackGeneral.Children.Add (new MemoryFileControl (programmingLogic ,"spiflash", programmingDialog));

					this.eraseTypeList.Clear();
					this.eraseTypeList.Add(new EraseType(EraseTypes.EraseSerialFlash));

					comboErase.SelectedIndex = 0;
				}

				// Runs after the series-specific clears, so the URow entry is appended after
				// whatever list the SAML11 or SAMB branch built.
				if ( global::ObvaFen.Services.Device.DeviceFamily.Is32BitARMDeviceFamily ( this.programmingLogic.DeviceFamily ) && this.device.ContainsMemory ( "user_signatures" ) )
				{
					this.eraseTypeList.Add ( new EraseType ( EraseTypes.ChangeUrowSignatures ) );
				}
			}

			#endregion

		}

		/// <summary>
		/// Returns if the memory type is present or not in the General stack.
		/// </summary>
		/// <param name="type">memory type </param>
		/// <returns>true or false</returns>
		private bool IsMemoryTypePresent(string type)
		{
			// Cast requires every child of StackGeneral to be a MemoryFileControl. Any other
			// element type there would throw during enumeration.
			return StackGeneral.Children.Cast<MemoryFileControl>().Any(control => control.MemoryType == type);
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
			// The Tag carries the owning dialog. If the Tag is not a ProgrammingDialog, nothing is
			// built. The logic and the device must be set before AddMemoryTypes, which reads both.
			this.programmingDialog = this.Tag as ProgrammingDialog;
			if (!this.pageLoaded && this.programmingDialog != null)
			{
				this.programmingDialog.StatusText = "OK";
				this.programmingDialog.Progress = 0;

				this.programmingLogic = this.programmingDialog.ProgrammingLogic;
				this.device = this.programmingLogic.Device;
				this.AddMemoryTypes();

				// don't add any more memory types to the page
				this.pageLoaded = true;
			}
		} 
		#endregion

		#region Event Handler For Buttons

		/// <summary>
		/// Called when Erase Button is Clicked.
		/// </summary>
		private void ButtonErase_Click(object sender, RoutedEventArgs e)
		{
			// The busy cursor covers the erase call. It is reset to null afterwards so that the
			// page inherits its cursor again.
			this.Cursor = System.Windows.Input.Cursors.AppStarting;

			if ((this.comboErase != null) && (this.comboErase.SelectedItem != null))
			{
				EraseType eraseType = (EraseType)this.comboErase.SelectedItem;
				if (eraseType != null)
				{
					// The enum is passed as an int, and the key text is sent for every erase type,
					// including when the key box is hidden.
					this.programmingLogic.ExecuteChipErase((int)eraseType.Value, eraseKey.Text);
				}
			}
			this.Cursor = null;
		}

		/// <summary>
		/// Combobox Erase Selected Event.
		/// </summary>
		private void comboErase_Selected(object sender, RoutedEventArgs e)
		{
			EraseType erase = (EraseType)comboErase.SelectedItem;

			// SelectedItem can be null, for example after the list is cleared, so there is nothing
			// to relabel.
			if (erase == null)
			{
				return;
			}

			if (erase.Value == EraseTypes.ProgramSecureArea ||
				erase.Value == EraseTypes.ChangeDal)
			{
				this.buttonErase.Content = "Change DAL";
			}
			else
			{
				this.buttonErase.Content = "Erase now";
			}

			// Only the lock, unlock and key-region operations use the key box. Hidden keeps its
			// layout space, unlike the Collapsed state set for non-SAML11 devices.
			if ( erase.Value == EraseTypes.UnlockRegions ||
				 erase.Value == EraseTypes.LockRegions ||
				 erase.Value == EraseTypes.ProgramKeyRegion)
			{
				this.eraseKey.Visibility = Visibility.Visible;
			}
			else
			{
				this.eraseKey.Visibility = Visibility.Hidden;
			}
		}

		#endregion
	}
}
