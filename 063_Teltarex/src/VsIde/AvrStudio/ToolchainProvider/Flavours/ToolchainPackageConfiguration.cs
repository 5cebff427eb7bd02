/*
 * Lets the user manage the packages ("flavours") of each installed toolchain: a combo box lists
 * toolchains, and a list box shows the selected toolchain's packages with their path and the
 * default. Each action gets the package manager for the selected toolchain's name from
 * ATServiceProvider.ToolchainService, applies the change, then rebuilds the list, the default
 * label and the button states. Failures from the manager are shown in message boxes instead of
 * propagating. OptionsPage must be assigned before the control loads, and the loading flag keeps
 * selection-change handlers idle while OnLoad fills both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.ToolchainProvider.Flavours
{
	public class ToolchainPackageConfiguration : UserControl
	{
		/// <summary>
		/// Wraps a ToolchainInfo so the combo box shows its DisplayName through ToString.
		/// </summary>
		private class ToolchainInfoModal
		{
			public readonly ToolchainInfo Modal;

			public ToolchainInfoModal(ToolchainInfo info)
			{
				Modal = info;
			}

			public override string ToString()
			{
				return Modal.DisplayName;
			}
		}

		/// <summary>
		/// Wraps a ToolchainPackage so the list box shows its Name through ToString.
		/// </summary>
		private class ToolchainPackageModal
		{
			public readonly ToolchainPackage Modal;

			public ToolchainPackageModal(ToolchainPackage package)
			{
				Modal = package;
			}

			public override string ToString()
			{
				return Modal.Name;
			}
		}

		/// <summary>
		/// True only inside OnLoad; handlers that check it skip work triggered by the lists being
		/// bound there.
		/// </summary>
		private bool loading;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label labelToolchainNames;
		private System.Windows.Forms.ComboBox cmbToolchains;
		private System.Windows.Forms.Label labelToolchainFlavours;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.GroupBox groupExistingFlavour;
		private System.Windows.Forms.Label labelConfiguredToolchainPath;
		private System.Windows.Forms.TextBox textBoxConfigToolchainPath;
		private System.Windows.Forms.ListBox lstPackages;
		private System.Windows.Forms.Button btSetDefault;
		/// <summary>
		/// The "Delete Flavour" button; its Click runs btDeleteFlavour_Click.
		/// </summary>
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.Button btAddFlavour;
		private System.Windows.Forms.Button bt_ModifyToolchainPath;
		private Label DefaultFlavour_Value;
		private Label DefaultFlavour;

		public ToolchainPackageConfiguration()
		{
			InitializeComponent();
		}



		internal FlavoursConfigurationOptionPage OptionsPage { get; set; }

		private void RefreshToolchainList()
		{
			//Windows don't play nice with enumerables from C#
			cmbToolchains.DataSource = GetAvailableToolchainInfo();

			if (cmbToolchains.Items.Count > 0)
			{
				// Example: a stored index of 5 with three toolchains, or of -1, is reset to 0 and
				// written back to the page.
				if (OptionsPage.SelectedToolchainIndex >= cmbToolchains.Items.Count || OptionsPage.SelectedToolchainIndex < 0)
				{
					OptionsPage.SelectedToolchainIndex = 0;
				}
				cmbToolchains.SelectedIndex = OptionsPage.SelectedToolchainIndex;
			}
			else
			{
				//If we make it here the installation is somehow really messed up
				//Which shouldn't be possible, but better to not crash.
				DisableWindow();
			}
		}

		private void DisableWindow()
		{
			Enabled = false;
		}

		/// <summary>
		/// Toolchains are bound before packages because the package list depends on the selected
		/// toolchain, and button states come last because they depend on the selected package;
		/// finally clears loading even if a step throws.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			loading = true;
			try
			{
				base.OnLoad(e);

				RefreshToolchainList();
				RefreshPackages();

				UpdateUiItems();
			}
			finally
			{
				loading = false;
			}
		}

		//Refresh the UI to show the correct Default Flavour
		private void UpdateDefFlavLblUI()
		{
            ToolchainInfo selectedToolchainInfo = GetSelectedToolchainInfoFromUI();
            string toolchainName = selectedToolchainInfo.Name;
            var pmgr = ATServiceProvider.ToolchainService.GetPackagesManager(toolchainName);
            // With no default package the label is left as is; RefreshPackages blanks it
            // beforehand so an old toolchain's default does not remain.
            if (pmgr.DefaultPackage != null)
            {
                DefaultFlavour_Value.Text = pmgr.DefaultPackage.Name;
            }
        }

		private void comboToolchainNames_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!loading)
			{
				// Stored on the options page so the same toolchain is selected the next time the
				// control loads.
				OptionsPage.SelectedToolchainIndex = cmbToolchains.SelectedIndex;
				RefreshPackages();
			}
		}

		private void RefreshPackages()
		{
			lstPackages.DataBindings.Clear();
			// Cleared first so a toolchain without a default shows an empty label.
			DefaultFlavour_Value.Text = string.Empty;
			string toolChainName = GetSelectedToolchainInfoFromUI().Name;

			lstPackages.DataSource = GetAvailablePackages(toolChainName);
			if (lstPackages.Items.Count > 0)
			{
				lstPackages.SelectedIndex = 0;
			}
			UpdateDefFlavLblUI();	

		}

		private void SetAsDefault_Click(object sender, EventArgs e)
		{
			ToolchainInfo selectedToolchainInfo = GetSelectedToolchainInfoFromUI();
			string toolchainName = selectedToolchainInfo.Name;

			var pmgr = ATServiceProvider.ToolchainService.GetPackagesManager(toolchainName);

			ToolchainPackage selectedToolchainPackage =
				GetSelectedToolchainPackgeFromUI();

			string flavName = selectedToolchainPackage.Name;
			try
			{
				// On failure the message is shown and the label below is still refreshed from
				// whatever default the manager now reports.
				pmgr.SetDefault(flavName);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}

			if (pmgr.DefaultPackage != null)
			{
				DefaultFlavour_Value.Text = pmgr.DefaultPackage.Name;
			}
			if (!loading)
			{
				UpdateUiItems();
			}
		}

		private void listBoxFlavours_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!loading)
			{
				UpdateUiItems();
			}
		}

		/// <summary>
		/// Rules: with no package selected, the path is cleared and Set Default and Delete are
		/// disabled; Delete is enabled only for a package that is neither read-only nor the
		/// default; Set Default is disabled when the selection already is the default. Example: a
		/// read-write package that is the default gets both buttons disabled. The path button is
		/// not touched here.
		/// </summary>
		private void UpdateUiItems()
		{
			ToolchainPackage selected = GetSelectedToolchainPackgeFromUI();
			if (selected == null)
			{
				textBoxConfigToolchainPath.Text = string.Empty;
				btSetDefault.Enabled = false;
				button3.Enabled = false;
				return;
			}
			textBoxConfigToolchainPath.Text = selected.BasePath;

			//Allow Deletion of non-read only packages.
			if (selected.ReadOnly)
			{
				button3.Enabled = false;
			}
			else
			{
				button3.Enabled = true;
			}

			var toolchainInfo = GetSelectedToolchainInfoFromUI();
			var pmgr = ATServiceProvider.ToolchainService.GetPackagesManager(toolchainInfo.Name);

			// Packages are matched to the default by Name only.
			if (pmgr.DefaultPackage != null && pmgr.DefaultPackage.Name == selected.Name)
			{
				btSetDefault.Enabled = false;
				//Don't allow deletion of the default flavour, even if this is a read-write package
				button3.Enabled = false;
			}
			else
			{
				btSetDefault.Enabled = true;

				//As we've established it's not default, we now need to set it's readonly state
				if (!selected.ReadOnly)
				{
					button3.Enabled = true;
				}
			}
		}

		private void btAddFlavour_Click(object sender, EventArgs e)
		{
			string toolchainName = GetSelectedToolchainInfoFromUI().Name;
			PackageManagerUI pmui = new PackageManagerUI(toolchainName);
			ToolchainPackage newPackage;
			// Only an OK result adds the package; the list is refreshed either way.
			if (pmui.TryGetPackageViaDialog(out newPackage) == DialogResult.OK)
			{
				var pmgr = ATServiceProvider.ToolchainService.GetPackagesManager(toolchainName);
				try
				{
					pmgr.Add(newPackage);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
			}
			RefreshPackages();
			UpdateDefFlavLblUI(); 
		}

		private void btDeleteFlavour_Click(object sender, EventArgs e)
		{
			ToolchainInfo toolchainConfiguration = GetSelectedToolchainInfoFromUI();
			var pmgr = ATServiceProvider.ToolchainService.GetPackagesManager(toolchainConfiguration.Name);

			ToolchainPackage existingFlavour = GetSelectedToolchainPackgeFromUI();
			try
			{
				// After deleting, the list is rebuilt from the manager, so the selection returns
				// to the first remaining package.
				pmgr.Delete(existingFlavour.Name);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}

			RefreshPackages();
			if (!loading)
			{
				UpdateUiItems();
			}
			UpdateDefFlavLblUI(); //Refresh the UI to show the correct Default Flavour

		}

		private void FlavourConfigurationControl_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			// Opens the help topic registered under this F1 keyword.
			global::ObvaFen.Utilities.Shell.ShellServices.Help().DisplayTopicFromF1Keyword("VS.ToolsOptionsPages.Toolchain.Flavour_Configuration");
		}

		private void bt_ModifyToolchainPath_Click(object sender, EventArgs e)
		{
			var selectedToolchainPackage = GetSelectedToolchainPackgeFromUI();

			//NOTE It doesn't matter where the user is, adds don't effect the dialog location
			IDialogService dialogService = ATServiceProvider.DialogService;
			// The browse dialog starts at the My Computer special folder unless the path box shows
			// the selected package's path.
			string initialDirectory =
				Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
			if (!string.IsNullOrEmpty(textBoxConfigToolchainPath.Text))
			{
				initialDirectory = textBoxConfigToolchainPath.Text;
			}

			string newToolchainPath = null;

			try
			{
				newToolchainPath = dialogService.ShowEnhancedFolderBrowserDialog("Select Toolchain Directory",
					initialDirectory);
			}
			catch (Exception ee)
			{
				// If the dialog throws, a warning status is reported and newToolchainPath stays
				// null, so nothing below changes.
				ATServiceProvider.StatusService.ReportStatus(new Status(1000,
					StatusSeverity.Warning, ee.Message, ee));
			}

			try
			{
				if (!string.IsNullOrEmpty(newToolchainPath))
				{
					// A new package keeps the selected one's name but takes the chosen path, and
					// the manager's Modify swaps it for the old one; only the text box is updated,
					// not the list.
					var flavourClone = new ToolchainPackage(selectedToolchainPackage.Name,
						newToolchainPath, true);
					GetPackageManager().Modify(selectedToolchainPackage, flavourClone);
					textBoxConfigToolchainPath.Text = newToolchainPath;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		private IToolchainPackagesManager GetPackageManager()
		{
			ToolchainInfo selectedTC = GetSelectedToolchainInfoFromUI();
			return ATServiceProvider.ToolchainService.GetPackagesManager(selectedTC.Name);
		}

		/// <summary>
		/// Returns null when nothing is selected; the cast holds because the combo box is bound
		/// only to ToolchainInfoModal items.
		/// </summary>
		private ToolchainInfo GetSelectedToolchainInfoFromUI()
		{
			object obj = cmbToolchains.SelectedItem;
			if (obj != null)
			{
				return (obj as ToolchainInfoModal).Modal;
			}

			return null;
		}

		private ToolchainPackage GetSelectedToolchainPackgeFromUI()
		{
			object obj = lstPackages.SelectedItem;
            if (obj != null)
            {
				return (obj as ToolchainPackageModal).Modal;
            }
            else
            {
                return null;
            }
		}

		/// <summary>
		/// Materialised into a List so the combo box can take it as its DataSource.
		/// </summary>
		private IList<ToolchainInfoModal> GetAvailableToolchainInfo()
		{
			return ATServiceProvider.ToolchainService.GetAllToolchains().Select(toolchain => new ToolchainInfoModal(toolchain.Info)).ToList();
		}

		private IList<ToolchainPackageModal> GetAvailablePackages(string toolchainName)
		{
			var pmgr = ATServiceProvider.ToolchainService.GetPackagesManager(toolchainName);
			try
			{
				return pmgr.GetInstalledPackages().Select(package => new ToolchainPackageModal(package)).ToList();
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}
			// Reached only when listing packages failed, so the list box is emptied instead of the
			// exception escaping.
			return new List<ToolchainPackageModal>();
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds and places the controls and wires every event handler this class reacts to,
		/// including F1 help on the whole control.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelToolchainNames = new System.Windows.Forms.Label();
			this.cmbToolchains = new System.Windows.Forms.ComboBox();
			this.labelToolchainFlavours = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.groupExistingFlavour = new System.Windows.Forms.GroupBox();
			this.DefaultFlavour_Value = new System.Windows.Forms.Label();
			this.DefaultFlavour = new System.Windows.Forms.Label();
			this.bt_ModifyToolchainPath = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.btAddFlavour = new System.Windows.Forms.Button();
			this.btSetDefault = new System.Windows.Forms.Button();
			this.lstPackages = new System.Windows.Forms.ListBox();
			this.textBoxConfigToolchainPath = new System.Windows.Forms.TextBox();
			this.labelConfiguredToolchainPath = new System.Windows.Forms.Label();
			this.panel2.SuspendLayout();
			this.groupExistingFlavour.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelToolchainNames
			// 
			this.labelToolchainNames.AutoSize = true;
			this.labelToolchainNames.Location = new System.Drawing.Point(6, 24);
			this.labelToolchainNames.Name = "labelToolchainNames";
			this.labelToolchainNames.Size = new System.Drawing.Size(62, 13);
			this.labelToolchainNames.TabIndex = 9;
			this.labelToolchainNames.Text = "Toolchains:";
			// 
			// cmbToolchains
			// 
			this.cmbToolchains.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbToolchains.FormattingEnabled = true;
			this.cmbToolchains.Location = new System.Drawing.Point(85, 24);
			this.cmbToolchains.Name = "cmbToolchains";
			this.cmbToolchains.Size = new System.Drawing.Size(276, 21);
			this.cmbToolchains.TabIndex = 0;
			this.cmbToolchains.SelectedIndexChanged += new System.EventHandler(this.comboToolchainNames_SelectedIndexChanged);
			// 
			// labelToolchainFlavours
			// 
			this.labelToolchainFlavours.AutoSize = true;
			this.labelToolchainFlavours.Location = new System.Drawing.Point(6, 49);
			this.labelToolchainFlavours.Name = "labelToolchainFlavours";
			this.labelToolchainFlavours.Size = new System.Drawing.Size(50, 13);
			this.labelToolchainFlavours.TabIndex = 10;
			this.labelToolchainFlavours.Text = "Flavours:";
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.groupExistingFlavour);
			this.panel2.Location = new System.Drawing.Point(3, 5);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(376, 258);
			this.panel2.TabIndex = 12;
			// 
			// groupExistingFlavour
			// 
			this.groupExistingFlavour.Controls.Add(this.DefaultFlavour_Value);
			this.groupExistingFlavour.Controls.Add(this.DefaultFlavour);
			this.groupExistingFlavour.Controls.Add(this.bt_ModifyToolchainPath);
			this.groupExistingFlavour.Controls.Add(this.button3);
			this.groupExistingFlavour.Controls.Add(this.btAddFlavour);
			this.groupExistingFlavour.Controls.Add(this.btSetDefault);
			this.groupExistingFlavour.Controls.Add(this.lstPackages);
			this.groupExistingFlavour.Controls.Add(this.textBoxConfigToolchainPath);
			this.groupExistingFlavour.Controls.Add(this.labelConfiguredToolchainPath);
			this.groupExistingFlavour.Controls.Add(this.labelToolchainFlavours);
			this.groupExistingFlavour.Controls.Add(this.labelToolchainNames);
			this.groupExistingFlavour.Controls.Add(this.cmbToolchains);
			this.groupExistingFlavour.Location = new System.Drawing.Point(2, 1);
			this.groupExistingFlavour.Name = "groupExistingFlavour";
			this.groupExistingFlavour.Size = new System.Drawing.Size(372, 257);
			this.groupExistingFlavour.TabIndex = 0;
			this.groupExistingFlavour.TabStop = false;
			this.groupExistingFlavour.Text = "Package Configuration";
			// 
			// DefaultFlavour_Value
			// 
			this.DefaultFlavour_Value.AutoSize = true;
			this.DefaultFlavour_Value.Location = new System.Drawing.Point(93, 184);
			this.DefaultFlavour_Value.Name = "DefaultFlavour_Value";
			this.DefaultFlavour_Value.Size = new System.Drawing.Size(12, 13);
			this.DefaultFlavour_Value.TabIndex = 14;
			this.DefaultFlavour_Value.Text = "x";
			// 
			// DefaultFlavour
			// 
			this.DefaultFlavour.AutoSize = true;
			this.DefaultFlavour.Location = new System.Drawing.Point(6, 184);
			this.DefaultFlavour.Name = "DefaultFlavour";
			this.DefaultFlavour.Size = new System.Drawing.Size(85, 13);
			this.DefaultFlavour.TabIndex = 13;
			this.DefaultFlavour.Text = "Default Flavour: ";
			// 
			// bt_ModifyToolchainPath
			// 
			this.bt_ModifyToolchainPath.Location = new System.Drawing.Point(331, 219);
			this.bt_ModifyToolchainPath.Name = "bt_ModifyToolchainPath";
			this.bt_ModifyToolchainPath.Size = new System.Drawing.Size(30, 23);
			this.bt_ModifyToolchainPath.TabIndex = 6;
			this.bt_ModifyToolchainPath.Text = "...";
			this.bt_ModifyToolchainPath.UseVisualStyleBackColor = true;
			this.bt_ModifyToolchainPath.Click += new System.EventHandler(this.bt_ModifyToolchainPath_Click);
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(268, 152);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(92, 24);
			this.button3.TabIndex = 4;
			this.button3.Text = "Delete Flavour";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.btDeleteFlavour_Click);
			// 
			// btAddFlavour
			// 
			this.btAddFlavour.Location = new System.Drawing.Point(269, 70);
			this.btAddFlavour.Name = "btAddFlavour";
			this.btAddFlavour.Size = new System.Drawing.Size(92, 24);
			this.btAddFlavour.TabIndex = 2;
			this.btAddFlavour.Text = "Add Flavour";
			this.btAddFlavour.UseVisualStyleBackColor = true;
			this.btAddFlavour.Click += new System.EventHandler(this.btAddFlavour_Click);
			// 
			// btSetDefault
			// 
			this.btSetDefault.Location = new System.Drawing.Point(269, 111);
			this.btSetDefault.Name = "btSetDefault";
			this.btSetDefault.Size = new System.Drawing.Size(92, 24);
			this.btSetDefault.TabIndex = 3;
			this.btSetDefault.Text = "Set as Default";
			this.btSetDefault.UseVisualStyleBackColor = true;
			this.btSetDefault.Click += new System.EventHandler(this.SetAsDefault_Click);
			// 
			// lstPackages
			// 
			this.lstPackages.FormattingEnabled = true;
			this.lstPackages.Location = new System.Drawing.Point(9, 68);
			this.lstPackages.Name = "lstPackages";
			this.lstPackages.Size = new System.Drawing.Size(239, 108);
			this.lstPackages.TabIndex = 1;
			this.lstPackages.SelectedIndexChanged += new System.EventHandler(this.listBoxFlavours_SelectedIndexChanged);
			// 
			// textBoxConfigToolchainPath
			// 
			this.textBoxConfigToolchainPath.Location = new System.Drawing.Point(6, 222);
			this.textBoxConfigToolchainPath.Name = "textBoxConfigToolchainPath";
			this.textBoxConfigToolchainPath.ReadOnly = true;
			this.textBoxConfigToolchainPath.Size = new System.Drawing.Size(311, 20);
			this.textBoxConfigToolchainPath.TabIndex = 5;
            // 
			// labelConfiguredToolchainPath
			// 
			this.labelConfiguredToolchainPath.AutoSize = true;
			this.labelConfiguredToolchainPath.Location = new System.Drawing.Point(6, 205);
			this.labelConfiguredToolchainPath.Name = "labelConfiguredToolchainPath";
			this.labelConfiguredToolchainPath.Size = new System.Drawing.Size(32, 13);
			this.labelConfiguredToolchainPath.TabIndex = 11;
			this.labelConfiguredToolchainPath.Text = "Path:";
			// 
			// ToolchainPackageConfiguration
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel2);
			this.Name = "ToolchainPackageConfiguration";
			this.Size = new System.Drawing.Size(382, 260);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.FlavourConfigurationControl_HelpRequested);
			this.panel2.ResumeLayout(false);
			this.groupExistingFlavour.ResumeLayout(false);
			this.groupExistingFlavour.PerformLayout();
			this.ResumeLayout(false);

		}
	}
}
