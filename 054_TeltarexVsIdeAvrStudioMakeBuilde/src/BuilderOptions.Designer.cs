using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Framework;
using ObvaFen.Services;

using Microsoft.VisualStudio.ExtensionManager;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Build.Framework;

namespace Teltarex.VsIde.AvrStudio.MakeBuilderService
{
	public class BuilderOptions : UserControl
	{
		private MakeFileBuilderOptions MakeFileBuilderOptions { get; set; }

		private IEnumerable<ShellPackage> ShellPackages { get; set; }

		public BuilderOptions(MakeFileBuilderOptions makeFileBuilderOptions)
		{
			MakeFileBuilderOptions = makeFileBuilderOptions;
			ShellPackages = GetInstalledShellUtilPackages();
			InitializeComponent();
		}

		public void Initialize()
		{
			string shellPackageName = MakeFileBuilderOptions.DefaultPackageName;
			string shellPackagePath = MakeFileBuilderOptions.DefaultPackagePath;
			string fullPathToMakeExecutable = MakeFileBuilderOptions.FullPathToMakeExecutable;
			bool scheme = MakeFileBuilderOptions.MakeParallelExecutionOfBuild;
			bool enableOutputSync = MakeFileBuilderOptions.MakeOutputSync;

			ShellPackage defaultPackage = ShellPackages.FirstOrDefault(pack =>
				pack.PackageName == MakeFileBuilderOptions.ShellUtilsPackageName);

			if (defaultPackage != null)
			{
				shellPackageName = defaultPackage.PackageName;
				shellPackagePath = defaultPackage.PackagePath;
			}

			cmbShellUtilPackages.DataSource = ShellPackages.Select(pack => pack.PackageName).ToList();
			cmbShellUtilPackages.SelectedIndex = ShellPackages.Select((value, index) => new { value, index })
				.Where(z => z.value.PackageName == shellPackageName)
				.Select(z => z.index).FirstOrDefault();

			textBoxMakePath.Text = fullPathToMakeExecutable;
			textBoxShellUtilPath.Text = shellPackagePath;
			chkbx_ParallelExecution.Checked = scheme;
			chkbx_OutputSync.Enabled = scheme;
			chkbx_OutputSync.Checked = enableOutputSync;
		}

		private IEnumerable<ShellPackage> GetInstalledShellUtilPackages()
		{
			List<ShellPackage> shellPackages = new List<ShellPackage>();

			shellPackages.Add(new ShellPackage(MakeFileBuilderOptions.DefaultPackageName,
				MakeFileBuilderOptions.DefaultPackagePath));

			shellPackages.Add(new ShellPackage(MakeFileBuilderOptions.CustomPackageName,
				MakeFileBuilderOptions.CustomShellUtilsPath));

			try
			{
				IVsExtensionManager extensionManager = ATServiceProvider.GetService<SVsExtensionManager, IVsExtensionManager>();
				if (extensionManager == null)
				{
					return shellPackages;
				}
				IEnumerable<IInstalledExtension> installedExtensions =
					extensionManager.GetEnabledExtensions(MakeFileBuilderOptions.InstalledShellPackageNameContentType);
				if (installedExtensions != null && installedExtensions.Any())
				{
					foreach (IInstalledExtension extension in installedExtensions)
					{
						string shellExtensionName = string.Empty;
						string shellExtensionRelativePath = string.Empty;
						foreach (IExtensionContent content in extension.Content)
						{
							if (content.ContentTypeName == MakeFileBuilderOptions.InstalledShellPackageNameContentType)
							{
								shellExtensionName = content.RelativePath;
							}
							else if (content.ContentTypeName == MakeFileBuilderOptions.InstalledShellPackageRelativePathContentType)
							{
								shellExtensionRelativePath = Path.Combine(extension.InstallPath, content.RelativePath);
							}
						}
						shellPackages.Add(new ShellPackage(shellExtensionName, shellExtensionRelativePath));
					}
				}
			}
			catch (Exception exception)
			{
				ATServiceProvider.StatusService.ReportStatus(new Status(1000, StatusSeverity.Error, exception.Message, exception));
			}


			ShellPackageComparer packageComparer = new ShellPackageComparer();
			shellPackages.Sort(packageComparer);
			return shellPackages;
		}

		/// <summary>
		/// Set respective path variables for ShellUtils Package that is selected.
		/// </summary>
		private void cmbShellUtilPackages_SelectedIndexChanged(object sender, EventArgs e)
		{
			var selectedPackage = ShellPackages.FirstOrDefault(pkg => pkg.PackageName == cmbShellUtilPackages.Text);
			MakeFileBuilderOptions.ShellUtilsPackageName = cmbShellUtilPackages.Text;

			if (string.Equals(cmbShellUtilPackages.Text, MakeFileBuilderOptions.CustomPackageName,
				StringComparison.InvariantCultureIgnoreCase))
			{
				bt_ModifyShellUtilPath.Enabled = true;
				bt_ModifyMakePath.Enabled = true;
				textBoxShellUtilPath.Text = MakeFileBuilderOptions.CustomShellUtilsPath;
				textBoxMakePath.Text = MakeFileBuilderOptions.CustomMakeExecutablePath;
				MakeFileBuilderOptions.ShellUtilsBasePath = MakeFileBuilderOptions.CustomShellUtilsPath;
				MakeFileBuilderOptions.FullPathToMakeExecutable = MakeFileBuilderOptions.CustomMakeExecutablePath;
			}
			else
			{
				textBoxShellUtilPath.Text = selectedPackage.PackagePath;
				MakeFileBuilderOptions.ShellUtilsBasePath = selectedPackage.PackagePath;
				MakeFileBuilderOptions.FullPathToMakeExecutable =
					Path.Combine(selectedPackage.PackagePath, "make.exe");
				textBoxMakePath.Text = MakeFileBuilderOptions.FullPathToMakeExecutable;
				bt_ModifyShellUtilPath.Enabled = false;
				bt_ModifyMakePath.Enabled = false;
			}
		}

		/// <summary>
		/// Invoked when user selects the Browse option related to ShellUtilsPant
		/// </summary>
		private void bt_ModifyShellUtilPath_Click(object sender, EventArgs e)
		{
			IDialogService dialogService = ATServiceProvider.DialogService;
			string initialSelectionPath = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
			if (!String.IsNullOrEmpty(textBoxShellUtilPath.Text))
			{
				initialSelectionPath = textBoxShellUtilPath.Text;
			}

			string path = null;
			try
			{
				path = dialogService.ShowEnhancedFolderBrowserDialog("Select Shell Util Directory",
					initialSelectionPath);
			}
			catch (Exception exception)
			{
				ATServiceProvider.StatusService.ReportStatus(new Status(1000, StatusSeverity.Error, exception.Message, exception));
			}
			if (!string.IsNullOrEmpty(path))
			{
				textBoxShellUtilPath.Text = path;
				MakeFileBuilderOptions.CustomShellUtilsPath = path;
				MakeFileBuilderOptions.ShellUtilsBasePath = path;
			}
		}

		/// <summary>
		/// Invoked when user selects the Browse option related to MakeFilePath
		/// </summary>
		private void bt_ModifyMakePath_Click(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "Executables (.exe)|*.exe|All Files (*.*)|*.*";
			openFileDialog.FilterIndex = 1;
			openFileDialog.Title = "Select Make Directory";

			string initialDirPath = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
			if (!string.IsNullOrEmpty(textBoxMakePath.Text))
			{
				initialDirPath = Path.GetDirectoryName(textBoxMakePath.Text);
			}
			openFileDialog.InitialDirectory = initialDirPath;

			if (openFileDialog.ShowModal() == DialogResult.OK &&
				!string.IsNullOrEmpty(openFileDialog.FileName))
			{
				textBoxMakePath.Text = openFileDialog.FileName;
				MakeFileBuilderOptions.FullPathToMakeExecutable = openFileDialog.FileName;
				MakeFileBuilderOptions.CustomMakeExecutablePath = openFileDialog.FileName;
			}
		}

		private void chkbx_ParallelExecution_CheckedChanged(object sender, EventArgs e)
		{
			MakeFileBuilderOptions.MakeParallelExecutionOfBuild = chkbx_ParallelExecution.Checked;
			chkbx_OutputSync.Enabled = chkbx_ParallelExecution.Checked;
		}

		private void chkbx_OutputSync_CheckedChanged(object sender, EventArgs e)
		{
			MakeFileBuilderOptions.MakeOutputSync = chkbx_OutputSync.Checked;
		}

		private IContainer components;
		private GroupBox groupBox1;
		private GroupBox groupBox2;
		private TextBox textBoxShellUtilPath;
		private Label label3;
		private CheckBox chkbx_ParallelExecution;
		private TextBox textBoxMakePath;
		private Button bt_ModifyMakePath;
		private Button bt_ModifyShellUtilPath;
		private Label label2;
		private ComboBox cmbShellUtilPackages;
		private Label label1;
		private CheckBox chkbx_OutputSync;
		private ToolTip outputSyncTooltip;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(BuilderOptions));
			groupBox1 = new GroupBox();
			groupBox2 = new GroupBox();
			chkbx_OutputSync = new CheckBox();
			textBoxShellUtilPath = new TextBox();
			label3 = new Label();
			chkbx_ParallelExecution = new CheckBox();
			textBoxMakePath = new TextBox();
			bt_ModifyMakePath = new Button();
			bt_ModifyShellUtilPath = new Button();
			label2 = new Label();
			cmbShellUtilPackages = new ComboBox();
			label1 = new Label();
			outputSyncTooltip = new ToolTip(components);
			groupBox1.SuspendLayout();
			groupBox2.SuspendLayout();
			SuspendLayout();
			// 
			// groupBox1
			// 
			groupBox1.Controls.Add(groupBox2);
			groupBox1.Location = new Point(3, 3);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new Size(395, 295);
			groupBox1.TabIndex = 0;
			groupBox1.TabStop = false;
			groupBox1.Text = "Builder Configuration";
			// 
			// groupBox2
			// 
			groupBox2.Controls.Add(chkbx_OutputSync);
			groupBox2.Controls.Add(textBoxShellUtilPath);
			groupBox2.Controls.Add(label3);
			groupBox2.Controls.Add(chkbx_ParallelExecution);
			groupBox2.Controls.Add(textBoxMakePath);
			groupBox2.Controls.Add(bt_ModifyMakePath);
			groupBox2.Controls.Add(bt_ModifyShellUtilPath);
			groupBox2.Controls.Add(label2);
			groupBox2.Controls.Add(cmbShellUtilPackages);
			groupBox2.Controls.Add(label1);
			groupBox2.Location = new Point(6, 19);
			groupBox2.Name = "groupBox2";
			groupBox2.Size = new Size(383, 276);
			groupBox2.TabIndex = 16;
			groupBox2.TabStop = false;
			// 
			// chkbx_OutputSync
			// 
			chkbx_OutputSync.AutoSize = true;
			chkbx_OutputSync.Location = new Point(41, 248);
			chkbx_OutputSync.Name = "chkbx_OutputSync";
			chkbx_OutputSync.Size = new Size(204, 17);
			chkbx_OutputSync.TabIndex = 20;
			chkbx_OutputSync.Text = "Output synchronization (--output-sync)";
			chkbx_OutputSync.TextAlign = ContentAlignment.BottomLeft;
			outputSyncTooltip.SetToolTip(chkbx_OutputSync, resources.GetString("chkbx_OutputSync.ToolTip"));
			chkbx_OutputSync.UseVisualStyleBackColor = true;
			chkbx_OutputSync.CheckedChanged += new EventHandler(chkbx_OutputSync_CheckedChanged);
			// 
			// textBoxShellUtilPath
			// 
			textBoxShellUtilPath.Location = new Point(22, 84);
			textBoxShellUtilPath.Multiline = true;
			textBoxShellUtilPath.Name = "textBoxShellUtilPath";
			textBoxShellUtilPath.ReadOnly = true;
			textBoxShellUtilPath.Size = new Size(344, 38);
			textBoxShellUtilPath.TabIndex = 10;
			// 
			// label3
			// 
			label3.AutoSize = true;
			label3.Location = new Point(8, 154);
			label3.Name = "label3";
			label3.Size = new Size(73, 13);
			label3.TabIndex = 16;
			label3.Text = "Path to make:";
			// 
			// chkbx_ParallelExecution
			// 
			chkbx_ParallelExecution.AutoSize = true;
			chkbx_ParallelExecution.Location = new Point(22, 225);
			chkbx_ParallelExecution.Name = "chkbx_ParallelExecution";
			chkbx_ParallelExecution.Size = new Size(154, 17);
			chkbx_ParallelExecution.TabIndex = 19;
			chkbx_ParallelExecution.Text = "Enable parallel build (--jobs)";
			chkbx_ParallelExecution.TextAlign = ContentAlignment.BottomLeft;
			chkbx_ParallelExecution.UseVisualStyleBackColor = true;
			chkbx_ParallelExecution.CheckedChanged += new EventHandler(chkbx_ParallelExecution_CheckedChanged);
			// 
			// textBoxMakePath
			// 
			textBoxMakePath.Location = new Point(22, 170);
			textBoxMakePath.Multiline = true;
			textBoxMakePath.Name = "textBoxMakePath";
			textBoxMakePath.ReadOnly = true;
			textBoxMakePath.Size = new Size(344, 38);
			textBoxMakePath.TabIndex = 17;
			// 
			// bt_ModifyMakePath
			// 
			bt_ModifyMakePath.AccessibleRole = AccessibleRole.None;
			bt_ModifyMakePath.Enabled = false;
			bt_ModifyMakePath.Location = new Point(336, 215);
			bt_ModifyMakePath.Name = "bt_ModifyMakePath";
			bt_ModifyMakePath.Size = new Size(30, 23);
			bt_ModifyMakePath.TabIndex = 18;
			bt_ModifyMakePath.Text = "...";
			bt_ModifyMakePath.UseVisualStyleBackColor = true;
			bt_ModifyMakePath.Click += new EventHandler(bt_ModifyMakePath_Click);
			// 
			// bt_ModifyShellUtilPath
			// 
			bt_ModifyShellUtilPath.AccessibleRole = AccessibleRole.None;
			bt_ModifyShellUtilPath.Enabled = false;
			bt_ModifyShellUtilPath.Location = new Point(336, 128);
			bt_ModifyShellUtilPath.Name = "bt_ModifyShellUtilPath";
			bt_ModifyShellUtilPath.Size = new Size(30, 23);
			bt_ModifyShellUtilPath.TabIndex = 11;
			bt_ModifyShellUtilPath.Text = "...";
			bt_ModifyShellUtilPath.UseVisualStyleBackColor = true;
			bt_ModifyShellUtilPath.Click += new EventHandler(bt_ModifyShellUtilPath_Click);
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Location = new Point(8, 68);
			label2.Name = "label2";
			label2.Size = new Size(32, 13);
			label2.TabIndex = 9;
			label2.Text = "Path:";
			// 
			// cmbShellUtilPackages
			// 
			cmbShellUtilPackages.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbShellUtilPackages.FormattingEnabled = true;
			cmbShellUtilPackages.Location = new Point(142, 28);
			cmbShellUtilPackages.Name = "cmbShellUtilPackages";
			cmbShellUtilPackages.Size = new Size(213, 21);
			cmbShellUtilPackages.TabIndex = 8;
			cmbShellUtilPackages.SelectedIndexChanged += new EventHandler(cmbShellUtilPackages_SelectedIndexChanged);
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new Point(8, 31);
			label1.Name = "label1";
			label1.Size = new Size(104, 13);
			label1.TabIndex = 0;
			label1.Text = "ShellUtils Packages:";
			// 
			// BuilderOptions
			// 
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(groupBox1);
			Name = "BuilderOptions";
			Size = new Size(401, 313);
			groupBox1.ResumeLayout(false);
			groupBox2.ResumeLayout(false);
			groupBox2.PerformLayout();
			ResumeLayout(false);
		}
	}
}
