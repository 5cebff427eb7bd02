/*
 * Provides a Visual Studio options page whose content is the toolchain package configuration
 * control and which holds the index of the toolchain last selected there. The Window getter
 * creates the control on first use and then hands back that same instance. On each call it points
 * the control's OptionsPage back at this page before returning it. The control reads and writes
 * SelectedToolchainIndex through that link, so the chosen toolchain carries over between openings
 * of the control.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.VsIde.AvrStudio.ToolchainProvider.Flavours
{
	[Guid("B0B8F7E5-5ED9-4539-B00B-EB8F7D2E3831")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "We should not be using old Hungarian style notation, but the changes required for this requires lots of refactoring. Suppressing these warnings until we have time to spend on updating them.")]
	[SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter", Justification = "We should not be using Hungarian style notation, but the changes required for this requires lots of refactoring. Suppressing these warnings until we have time to spend on updating them.")]
	[SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1309:FieldNamesMustNotBeginWithUnderscore", Justification = "We should not be using Hungarian style notation, but the changes required for this requires lots of refactoring. Suppressing these warnings until we have time to spend on updating them.")]
	public class FlavoursConfigurationOptionPage : DialogPage
	{
		private ToolchainPackageConfiguration packageConfigurationControl;
		/// <summary>
		/// Index into the control's toolchain combo box; the control clamps it to 0 when it falls
		/// outside the list it loads.
		/// </summary>
		private int selectedToolchainIndex;

		public int SelectedToolchainIndex
		{
			get
			{
				return selectedToolchainIndex;
			}
			set
			{
				selectedToolchainIndex = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[SuppressMessage("Microsoft.Performance", "CA1806:DoNotIgnoreMethodResults", Justification = "is not use. the object is constructed for validation")]
		protected override IWin32Window Window
		{
			get
			{
				// The control is built only once, so its list contents and selection persist for
				// as long as this page lives.
				if (packageConfigurationControl == null)
				{
					packageConfigurationControl = new ToolchainPackageConfiguration { Location = new System.Drawing.Point(0, 0) };
				}
				// Set on every call, not only at creation, so the control has its page before
				// OnLoad dereferences OptionsPage.
				packageConfigurationControl.OptionsPage = this;

				return packageConfigurationControl;
			}
		}
	}
}
