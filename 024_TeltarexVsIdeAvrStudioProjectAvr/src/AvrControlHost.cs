using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.VisualStudio.PlatformUI;
using System.Windows.Forms.Integration;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
	/// <summary>
	/// Wrapper control host for the wizard user controls
	/// </summary>
	public partial class AvrControlHost : DialogWindow
	{
		private IAvrWizardPage<AvrWizardState>      _ChildPage = null;
		private AvrWizardState                      _State;
		private WindowsFormsHost                    _host = null;
		private const int GWL_STYLE = -16;    // hex constant for style changing
		/// <summary>
		/// Clearing this bit from the GWL_STYLE (-16) value removes the title-bar system menu and
		/// its close button.
		/// </summary>
		private const int WS_SYSMENU = 0x80000;      // hex constant for systemmenu visibility

		/// <summary>
		/// Indicates whether the cancel button should be shown on the wizard
		/// </summary>
		public bool AllowCancel
		{
			get { return ButtonCancel.IsEnabled; }
			set { ButtonCancel.IsEnabled = value; }
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="state">Wizard state object for the current instance</param>
		/// <param name="page">The page which is to be wrapped inside this host</param>
		public AvrControlHost(AvrWizardState state, IAvrWizardPage<AvrWizardState> page)
		{
			using(new MemoryPressureReliever())
			{
				InitializeComponent();
			}
			this._State = state;
			this._ChildPage = page;

			// Cancel starts enabled. If a caller disables it before the window loads, Loaded also
			// removes the close button.
			AllowCancel = true;
		}

		[DllImport("user32.dll", SetLastError = true)]
		static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll")]
		static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong); 

		private void AvrControlHost_Loaded(object sender, RoutedEventArgs e)
		{
			// Order matters: the page gets its state before the customizer and LoadPage, and the
			// device page throws from LoadPage when State is null.
			_ChildPage.Initialize(_State);            
			_ChildPage.WizardPageCustomizer = _ChildPage.GetWizardPageCustomizer();

			//Show the title
			this.Title = _ChildPage.WizardPageCustomizer.PageTitle;

			_ChildPage.LoadPage();
			// The page is hosted through a Windows Forms cast. A page that is not a UserControl
			// ends up as a null Child.
			AddChildPage();

			_ChildPage.SetFocusToDefaultControl();
			// A Next request from the page is handled like pressing OK, including the device
			// check.
			_ChildPage.WizardNavigatePage += _ChildPage_NavigatePage;

			if (AllowCancel == false)
			{
				try
				{
					// The window handle exists only once the window is created, which is why this
					// runs in Loaded and not in the constructor.
					IntPtr hwnd = new WindowInteropHelper(this).Handle;

					// Change the window style to not show a close button
					SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
				}
				catch
				{
					// Un-needed step, continue
				}
			}
		}

		void _ChildPage_NavigatePage(object sender, WizardPageNavigationEventArgs e)
		{
			if (e.WizardNavigationCode == NavigationCode.Next)
			{
				ButtonOK_Click(sender, new RoutedEventArgs());
			}
		}

		private void AddChildPage()
		{
			using(new MemoryPressureReliever())
			{
				this._host = new WindowsFormsHost();
				this._host.Child    = ((_ChildPage as System.Windows.Forms.UserControl) as System.Windows.Forms.Control);

				this.HostPagePanel.Children.Add(this._host);
			}
		}

		private void CloseForm()
		{
			if (_host != null)
			{
				//After closing the dialog, windows forms were left in memory. Dispose them explicitly.
				_host.Dispose();
			}
			Close();
		}

		#region Event handlers

		private void ButtonCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult    = false;
			CloseForm();
		}

		private void ButtonOK_Click(object sender, RoutedEventArgs e)
		{
			if(UIValidation() == false)
				return;

			//Close the UI
			DialogResult = true;
			CloseForm();
		}

		#endregion

		#region Validations

		private bool UIValidation()
		{
			// This is an exact type match, so a subclass of DeviceSelectionWizardPage skips the
			// device check.
			if (this._ChildPage.GetType() == typeof(DeviceSelectionWizardPage))
			{
				if (string.IsNullOrEmpty(this._State.Device))
				{
					//No device selected.
					global::ObvaFen.Services.IDialogService dlg = global::ObvaFen.Services.ATServiceProvider.DialogService;
					if (dlg != null)
					{
						dlg.ShowDialog(null, "Please select a device to continue.", Branding.ProductName, null, global::ObvaFen.Services.DialogIcon.Information);
					}
					// Returning false keeps the dialog open with no DialogResult set.
					return false;
				}
			}

			return true;
		}

		#endregion
	}
}
