/*
 * Shows the connected kit and any extension boards in a list whose selection fills a details page.
 * Kit details come from a KitDatabase.xml read from the user's cache folder or from beside the
 * running assembly. When online use is on, the newer of the two wins, and the database is reloaded
 * on every kit lookup. The update link refreshes the cache through UpdateHelper, and
 * show-on-connect is stored per tool serial number.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Teltarex.PelmeVikLib;
using Teltarex.PelmeVik;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;
using System.Diagnostics.CodeAnalysis;
using ObvaFen.Services;
using Label = System.Windows.Controls.Label;

namespace Teltarex.PelmeVik
{
	/// <summary>
	/// Interaction logic for PelmeVikWindow.xaml
	/// </summary>
	public partial class PelmeVikWindow : System.Windows.Controls.UserControl
	{
		private string ToolSerialNumber = null;

		public string KIT_DATABASE_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Teltarex\\ObvaFen\\KitDatabase\\";

		public PelmeVikWindow(string serialnumber)
		{
			// Set before the checkbox reads the registry, since the serial number is part of the
			// key.
			this.ToolSerialNumber = serialnumber;
			this.InitializeComponent();

			ShowCheckBox.IsChecked = ShouldShowOnConnect();

			LoadDatabase();    
		}

		public EnvDTE.DTE DTE { get; private set; }

		private ObservableCollection<KitsKitInfo> KitList;

		bool? _useOnline = null;
		string _optionUpdateURL;
		private void ReadFromOptionsPage()
		{
			OptionPageGrid opt = PelmeVikPackage.Instance.KitsOptionPageGrid;
			_optionUpdateURL = opt.UpdateURL;
			_useOnline = opt.UseOnline;
		}

		private void LoadDatabase()
		{
			ReadFromOptionsPage();

			string cache_filename;
			string installed_filename;

			var cache = KitXmlDatabaseInitialize(out cache_filename, KIT_DATABASE_FOLDER);
			var installed = KitXmlDatabaseInitialize(out installed_filename, Assembly.GetExecutingAssembly().CodeBase);

			if (_useOnline.Value && cache != null && installed != null && !string.IsNullOrEmpty(cache.Version) && !string.IsNullOrEmpty(installed.Version))
			{
				// A cache carrying this literal version is always preferred.
				if (cache.Version.Equals("replaced.by.buildjob"))
				{
					installed_filename = cache_filename;
				}
				else
				{
					// Compared as Version, not text: installed 1.2 against cache 1.10 gives 1.2 <
					// 1.10, so the cache file is loaded.
					var cacheVersion = new Version(cache.Version);
					if (new Version(installed.Version) < cacheVersion)
					{
						installed_filename = cache_filename;
					}
				}

			}

			KitList = installed.Load(installed_filename);

			// The options page URL wins if non-blank, else the cache's database URL, else the
			// installed one. It is empty when online use is off, which GetUpdate reports as
			// disabled.
			if (_useOnline.Value)
			{
				if (!string.IsNullOrWhiteSpace(_optionUpdateURL))
				{
					UpdateURL = _optionUpdateURL;
				}
				else if (cache != null)
				{
					UpdateURL = cache.UpdateUrl;
				}
				else
				{
					UpdateURL = installed.UpdateUrl;
				}
			}
			else
			{
				UpdateURL = "";
			}
		}

		private KitXmlDatabase KitXmlDatabaseInitialize(out string filename, string kitDatabaseFolder)
		{
			var kitInstalled = new KitXmlDatabase();
			UriBuilder uri1 = new UriBuilder(kitDatabaseFolder);
			string localpath = Uri.UnescapeDataString(uri1.Path);

			// For the cache folder the trailing separator makes GetDirectoryName return the folder
			// itself; for the assembly's CodeBase it returns the folder holding the assembly. A
			// missing file gives null.
			filename = Path.Combine(Path.GetDirectoryName(localpath), "KitDatabase.xml");
			if (File.Exists(filename))
			{
                kitInstalled.Load(filename);
			}
			else
			{
				kitInstalled = null;
			}

			return kitInstalled;
		}

		public string UpdateURL { get; set;}

		public void AddKit(string name, Dictionary<string, string> properties, byte[] userdata)
		{
			// A user-data buffer of zero or one byte is treated as none, so no user page is
			// decoded for it.
			if (userdata.Length <= 1)
				userdata = null;

			// Rebuilds the list as: disabled "MCU board" header, the kit, a disabled blank spacer,
			// and a disabled "Extension" header. AddKitExtension appends after these, so it must
			// follow this call.
			listBoxPages.Items.Clear();

			ListBoxItem item = new ListBoxItem();
			item.IsEnabled = false;
			item.Content = "MCU board";
			listBoxPages.Items.Add(item);

			Teltarex.PelmeVikLib.KitsKitInfo kit = FindKit(name);
			listBoxPages.Items.Add(new KitInstance { Info = kit, Properties =  properties, UserData = userdata});			

			item = new ListBoxItem();
			item.IsEnabled = false;
			listBoxPages.Items.Add(item);

			item = new ListBoxItem();
			item.IsEnabled = false;
			item.Content = "Extension";
			listBoxPages.Items.Add(item);

			// Selects the kit entry, which fires SelectionChanged and fills the details page.
			listBoxPages.SelectedIndex = 1;
		}

		public void AddKitExtension(string name, Dictionary<string, string> properties)
		{

			Teltarex.PelmeVikLib.KitsKitInfo kit = FindKit(name);
			listBoxPages.Items.Add(new KitInstance { Info = kit, Properties = properties});
			
		}

		private Teltarex.PelmeVikLib.KitsKitInfo FindKit(string name)
		{
			// Strips spaces, underscores and hyphens, so "My Board_X-1" matches the id
			// "MyBoardX1".
			var shortname = name.Replace(" ", "").Replace("_","").Replace("-","");

			// It will load if it exists, but we will make it parse every time we connect so we get 
			// any newest update, just in case (for now).
			KitList = null;
			LoadDatabase();

			page.UpdateURL = UpdateURL;

			if (KitList != null)
			{
				var list = KitList.FirstOrDefault(k => k.KitId == shortname);

				// An unmatched name gets a placeholder entry; null is returned only when no list
				// was loaded.
				if(list == null)
					list = GetUnkonownKitsKitInfo();

				return list;
			}
			return null;
		}

		private KitsKitInfo GetUnkonownKitsKitInfo()
		{
			KitsKitInfo k = new KitsKitInfo();

			// No identification id was returned by the kit - unknown kit id.
			// Or newer kit than the current AS database so we don't know about it.
			k.KitId = "unknown";
			k.Title = "Unknown board";
			k.Description = "The details about this board is unknown. It might be more recent than the Teltarex Studio version you have.\n\nTo update the local kit information now: \n\t1-Make sure you are online.\n\t2-Then click the update-link below. \n\t3-Then reconnect the kit.";
			page.UpdateURL = UpdateURL;
			return k;
		}

		public bool ShouldShowOnConnect()
		{
			string registryLocation = "ShowOnConnect-" + this.ToolSerialNumber;
			// The value defaults to true when not yet stored.
			return RegistryHelper.GetRegistrySetting("PelmeVik", registryLocation, true);
		}	
		
		private void ShowCheckBox_Click(object sender, RoutedEventArgs e)
		{
				string registryLocation = "ShowOnConnect-" + this.ToolSerialNumber;
				RegistryHelper.SetRegistrySetting("PelmeVik", registryLocation, this.ShowCheckBox.IsChecked == true ? true : false); 
		}

		private void listBoxPages_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (listBoxPages.SelectedItem != null)
			{
				// Header and spacer entries are plain ListBoxItems, so this cast yields null and
				// they leave the page unchanged.
				var listboxitem = listBoxPages.SelectedItem as KitInstance;

				if (listboxitem != null)
				{
					this.page.Info = listboxitem.Info;
					page.UpdatePage();
					// With user data and a kit-specific page, the table is filled from that page's
					// register parameter definitions and then again from values decoded out of the
					// user data. Otherwise only the properties are passed.
					if (listboxitem.UserData != null && listboxitem.Info.KitSpecificUserPage != null)
					{
						KitPropertiesHelper.UpdatePropertiesTable(page.ToolInfoTable, listboxitem.Properties, listboxitem.Info.KitSpecificUserPage.reg.parameters.param);
					}

					List<UserPageParam> toolProp = null;
					if (listboxitem.UserData != null && listboxitem.Info.KitSpecificUserPage != null)
					{
						var userPage = new UserPage(listboxitem.Info.KitSpecificUserPage, listboxitem.UserData);
						toolProp = userPage.GetAllParameters();
					}
					KitPropertiesHelper.UpdatePropertiesTable(page.ToolInfoTable, listboxitem.Properties, toolProp);
				}
			}
		}

		private void UpdateDatabaseHyperlink_OnClick(object sender, RoutedEventArgs e)
		{
			var updateHelper = new UpdateHelper();
			updateHelper.GetUpdate(UpdateURL);

		}
	}

	public class KitInstance
	{
		public Teltarex.PelmeVikLib.KitsKitInfo Info;
		public Dictionary<string, string> Properties;
		public byte[] UserData;

		/// <summary>
		/// The list box shows each entry by its title through this override.
		/// </summary>
		public override string ToString()
		{
			return Info.Title;
		}
	};
}
