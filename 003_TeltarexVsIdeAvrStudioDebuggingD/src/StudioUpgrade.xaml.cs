/*
 * Dialog that shows an available update. The parameterized constructor first runs the default one,
 * which loads the XAML and clears the update data, then stores the given information and fills the
 * texts. Without update data the link button stays disabled. The link button opens the download
 * location and closes the dialog.
 */
using System;
using Microsoft.VisualStudio.PlatformUI;
using System.Windows;
using System.Windows.Controls;

using System.Diagnostics; using Teltarex.AVRStudio.Branding.CoreNotificationProvider.ASComponent;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugCommands
{
	/// <summary>
	/// Interaction logic for StudioUpgrade.xaml
	/// </summary>
	public partial class StudioUpgrade : DialogWindow
	{
		public StudioUpgrade(IUpdateInformation updateInformation)
			: this()
        {
			UpdateInformation = updateInformation;
			UpdateText();
		}

		public StudioUpgrade()
		{
			InitializeComponent();
			UpdateInformation = null;
		}

		public IUpdateInformation UpdateInformation { get; private set; }

		public void UpdateText()
		{
			buttonClose.Visibility = System.Windows.Visibility.Visible;
			if(null == UpdateInformation)
			{
				buttonLink.IsEnabled = false;
				return;
			}

			upgradeInformationTitle.Text = string.Format("{0} {1}", UpdateInformation.Name, UpdateInformation.Version);
			ulong tempUlong = 0;
			if(ulong.TryParse(UpdateInformation.DownloadSize, out tempUlong))
			{ 
				// The size is read as bytes and shown in megabytes with two decimals, so 5242880
				// gives " (5.00 MB)". A size that fails to parse is left out.
				upgradeInformationTitle.Text += string.Format(" ({0:F2} MB)", (float)tempUlong / 1024 / 1024);
			}

			if(!string.IsNullOrWhiteSpace(UpdateInformation.UpdateInfo))
			{
				upgradeInformation.Text = UpdateInformation.UpdateInfo;
			}

			buttonLink.IsEnabled = true;
		}

		private static void LaunchWebLink(string location)
		{
			Process.Start(location);
		}

		private void buttonLink_Click(object sender, RoutedEventArgs e)
		{
			LaunchWebLink(UpdateInformation.DownloadUrl);
			this.Close();
		}

		private void buttonClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
