/*
 * Runs as a console setup helper for the studio. For uninstall it deletes per-user and
 * install-folder caches and removes registry values; for install it writes registry values and
 * file associations, runs the bundled executables one after another, creates the help catalog and
 * clears the local per-user folder. Registry work goes through RegistrySetupManager, which
 * CreateManager builds from the parsed options in the static _commandLineOptions, so Main must
 * parse the arguments before any manager is created. Nearly every step catches and discards its
 * own exceptions, so one failure does not stop the steps after it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;

using System.Windows.Forms;
using Teltarex.VsIde.AvrStudio.Utils.Help;
using Microsoft.Test.CommandLineParsing;

namespace Teltarex.CustomCommandLineHandler
{
	/// <summary>
	/// Holds the entry point and static helpers; nothing here is instance state, and the only
	/// shared state is the parsed option dictionary.
	/// </summary>
	public class CustomCommandLineHandlerPackage
    {
        const string UNINSTALL_OPTION = "uninstall";
        const string INSTALL_OPTION = "install";
        const string ATTACH_DEBUGGER_OPTION = "attach";
		/// <summary>
		/// Set once at the start of Main and read later by CommandLineOPtionContains and by every
		/// manager CreateManager builds, so those calls only work after Main has parsed the
		/// arguments.
		/// </summary>
		static CommandLineDictionary _commandLineOptions;

        /// <summary>
        /// Each folder or file is removed in its own try block, so a locked or missing item only
        /// skips that one step. The roaming 7.0 folder and the install-folder caches are deleted
        /// whole, while in the local 7.0 folder only *.cache files, the AsNotifications folder and
        /// the statistics XML are removed.
        /// </summary>
        public static void CleanCacheFiles()
		{
			try
			{
				string userAppFolder =
					Path.Combine(
						Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Teltarex", "ObvaFen",
						"7.0");
				if (Directory.Exists(userAppFolder))
				{
					Directory.Delete(userAppFolder, true);
				}
			}
			catch (Exception)
			{

			}

			//Clean code cache
			try
			{
				string codeCacheFolder = Path.Combine(Application.StartupPath, "atbackend", "codeCache");
				if (Directory.Exists(codeCacheFolder))
				{
					Directory.Delete(codeCacheFolder, true);
				}
			}
			catch(Exception)
			{

			}

			//Clean Vs Project templates cache Folder
			try
			{
				string projectsTemplateCacheFolder = Path.Combine(Application.StartupPath, "ProjectTemplatesCache");
				if(Directory.Exists(projectsTemplateCacheFolder))
				{
					Directory.Delete(projectsTemplateCacheFolder, true);
				}
			}
			catch(Exception)
			{

			}

			//Clean Vs Item template cache Folder
			try
			{
				string itemTemplateCacheFolder = Path.Combine(Application.StartupPath, "ItemTemplatesCache");
				if (Directory.Exists(itemTemplateCacheFolder))
				{
					Directory.Delete(itemTemplateCacheFolder, true);
				}
			}
			catch(Exception)
			{

			}

            try
            {
				string userLocalAppFolder =
						Path.Combine(
							Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Teltarex", "ObvaFen",
							"7.0");
				if (Directory.Exists(userLocalAppFolder))
				{
					// Searches all subdirectories, so cache files nested at any depth are deleted
					// one by one; an exception here ends the loop and leaves the rest of that
					// folder's cache files in place.
					foreach (var cacheFile in Directory.GetFiles(userLocalAppFolder, "*.cache", SearchOption.AllDirectories))
					{
						Console.WriteLine("Deleting the cache file {0}", cacheFile);
						File.Delete(cacheFile);
					}
				}
			}
			catch(Exception)
			{

			}
            //Clean AsNotifcations folder in Local/Teltarex/ObvaFen/7.0
            try
            {
                string asNotificationsFolder = Path.Combine(new string[] { Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                                                            "Teltarex", "ObvaFen", "7.0",  "AsNotifications" });
                if (Directory.Exists(asNotificationsFolder))
                {
                    Directory.Delete(asNotificationsFolder, true);
                }

            }
            catch (Exception)
            {

            }

            //Clean KitStstics file in Local/Teltarex/ObvaFen/7.0
            try
            {
                string kitsStaticsFile = Path.Combine(new string[] { Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                                                            "Teltarex", "ObvaFen", "7.0",  "KitStastics.xml" });
                if (File.Exists(kitsStaticsFile))
                {
                    File.Delete(kitsStaticsFile);
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns 0 whichever branch runs and whether or not its steps fail; with neither install
        /// nor uninstall present, only the optional debugger launch happens.
        /// </summary>
        public static int Main(string[] args)
        {
             // Options are written as "/name" or "/name=value", so "/install /attach" yields the
             // keys install and attach.
             _commandLineOptions = CommandLineDictionary.FromArguments(args, '/', '=');

            // Checked first so a debugger can be attached before any install or uninstall work
            // begins.
            if (CommandLineOPtionContains(ATTACH_DEBUGGER_OPTION))
                Debugger.Launch();

            // Uninstall is tested before install, so when both options are given only the
            // uninstall branch runs.
            if (CommandLineOPtionContains(UNINSTALL_OPTION))
            {
				CleanCacheFiles();
				RemoveRegistry();
                UserTemplateLocationKeys(false);
            }

			else if (CommandLineOPtionContains(INSTALL_OPTION))
			{
                // The result of the registry import is not checked here, so the remaining install
                // steps run even after a failed import.
                PrepareRegistry();
                // Writes the string "True" as the Status value under the user's
                // ProfileSelectionState key.
                RegistrySetupManager.SetProfileSelectionStatus(true);
				//Clean only code cache. Other caches should be get cleanup when installing/uninstalling
				try
				{
					string codeCacheFolder = Path.Combine(Application.StartupPath, "atbackend", "codeCache");
					if (Directory.Exists(codeCacheFolder))
					{
						Directory.Delete(codeCacheFolder, true);
					}
				}
                catch(Exception e)
                {
                    Console.WriteLine("Unable to delete code cache {0}", e.Message);
				}

				//Regenerate back end readme file 
				var atbackendProcessInfo = new ProcessStartInfo();
				atbackendProcessInfo.WorkingDirectory = Path.Combine(Application.StartupPath, "atbackend");
				atbackendProcessInfo.FileName = "atbackend.exe";
				atbackendProcessInfo.Arguments = "/exit";
				// Each tool is started with a null-safe wait, so the next step begins only after
				// the previous process exits, or at once if no process object was returned.
				var processReadMeMultiplexer = Process.Start(atbackendProcessInfo);
				processReadMeMultiplexer?.WaitForExit();

				// Regenerate the tools readme. This MUST be the last item to be configured. 
				var obvafenProcessInfo = new ProcessStartInfo();
				obvafenProcessInfo.WorkingDirectory = Application.StartupPath;
				obvafenProcessInfo.FileName = "obvafen.exe";
				obvafenProcessInfo.Arguments = "/setup /log";
                var processOne = Process.Start(obvafenProcessInfo);
                processOne?.WaitForExit();

                // Regenerate VS Templates to current build version
                var vstemplateProcessInfo = new ProcessStartInfo();
                vstemplateProcessInfo.WorkingDirectory = Application.StartupPath;
                vstemplateProcessInfo.FileName = "obvafen.exe";
                vstemplateProcessInfo.Arguments = "/InstallVSTemplates /log";
                var processVSTemplate = Process.Start(vstemplateProcessInfo);
                processVSTemplate?.WaitForExit();

                // Help catalog and user template location values are set only after the external
                // tools have finished.
                CreateHelpCatalog();
                UserTemplateLocationKeys(true);
				//If unable to clean the previous built appdata folder, try to delete what is returned by Local appdata
				try
				{
					// Unlike CleanCacheFiles, which removes only selected files here, the install
					// branch deletes the whole local 7.0 folder.
					string userLocalAppFolder =
						Path.Combine(
							Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Teltarex", "ObvaFen",
							"7.0");
					if (Directory.Exists(userLocalAppFolder))
					{
						Console.WriteLine("Deleting the Local AppData {0}", userLocalAppFolder);
						Directory.Delete(userLocalAppFolder, true);
					}
				}
				catch(Exception e)
				{
					Console.WriteLine(e.StackTrace);
				}
				//If unable to delete roaming folder in LA version, try to deleted specific folder in regular studio version
				try
				{
					// A profile "C:\Users\dev.LA" gives "C:\Users\dev", and the local Teltarex 7.0
					// folder under that path is removed as well.
					if (Environment.GetFolderPath(Environment.SpecialFolder.UserProfile).ToString().EndsWith(".LA", StringComparison.InvariantCultureIgnoreCase))
					{
						Console.WriteLine(".LA UserProfile: {0}", Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));

						string laUserProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile).ToString();
						// Strips exactly the three characters of the suffix; the EndsWith check
						// above is case-insensitive, so ".la" is removed too.
						string normalUserProfile = laUserProfile.Substring(0, laUserProfile.Length - ".LA".Length);

						Console.WriteLine("Normal UserProfile: {0}", normalUserProfile);

						try
						{
							string normalLocalAppdataFolder =Path.Combine(new string[] { normalUserProfile,"AppData", "Local",  "Teltarex", "ObvaFen", "7.0" });

							Console.WriteLine("Normal UserProfile Local Appdata: {0}", normalLocalAppdataFolder.ToString());

							if (Directory.Exists(normalLocalAppdataFolder))
							{
								Console.WriteLine("Deleting the Local AppData {0}", normalLocalAppdataFolder);
								Directory.Delete(normalLocalAppdataFolder, true);
							}
						}
						catch (Exception e)
						{
							Console.WriteLine(e.StackTrace);
						}
					}
				}
				catch(Exception e)
				{
					Console.WriteLine(e.StackTrace);
				}
			}
			return 0;
		}
		/// <summary>
		/// Each wrapper builds a fresh manager, so it picks up the current startup path and options
		/// at call time.
		/// </summary>
		static void PrepareRegistry()
		{
			CreateManager().PrepareRegistryAndExit();
		}
		static void RemoveRegistry()
		{
			CreateManager().RemoveRegistryAndExit();
		}
		static bool CommandLineOPtionContains(string key)
		{
			return _commandLineOptions.ContainsKey(key);
		}
		static void LaunchDebug()
		{
			Debugger.Launch();
		}
		static void CreateHelpCatalog()
		{
			try
			{
				string catalogName = HelpManagerConfiguration.CatalogName;
				HelpCatalogManager.CreateCatalogFolder(catalogName);
				HelpCatalogManager.CreateCatalogType(catalogName);
			}
			catch (Exception)
			{
			}
        }

        /// <summary>
        /// Both branches act on the same UserTemplateLocation entries: true writes them with
        /// placeholders filled in, false deletes each named value; errors are discarded.
        /// </summary>
        static void UserTemplateLocationKeys(bool install)
        {
            if (install)
            {
                try
                {
                    var registryEntries = new RegistryEntries();

                    CreateManager().CreateRegistryEntriesInternal(registryEntries.UserTemplateLocation);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                try
                {
                    var registryEntries = new RegistryEntries();
                    CreateManager().RemoveRegistryEntriesInternal(registryEntries.UserTemplateLocation);
                }
                catch (Exception)
                {
                }
            }
        }

		/// <summary>
		/// ProcessOptionalRegistryKeys is set here, but RegistrySetupManager does not read it;
		/// Silent false means ShowOrLogError displays its message box.
		/// </summary>
		static RegistrySetupManager CreateManager()
		{
            var exeDirectory = Application.StartupPath;

			var context = new RegistrySetupContext()
							{
                                ProcessOptionalRegistryKeys = true,
                                Silent = false,
                                StudioExecutableDirectory = exeDirectory,
								CommandLineOption = _commandLineOptions
							};
			return new RegistrySetupManager(context);
		}
	}


	/// <summary>
	/// A struct, so the manager keeps its own copy and later changes to the caller's value do not
	/// reach it.
	/// </summary>
	struct RegistrySetupContext
	{
		internal bool Silent { get; set; }
		internal bool ProcessOptionalRegistryKeys { get; set; }
		internal string StudioExecutableDirectory { get; set; }
		public CommandLineDictionary CommandLineOption { get; set; }
	}
	/// <summary>
	/// Writes or removes the product's registry values and file associations; all paths are derived
	/// from the context's executable directory.
	/// </summary>
	class RegistrySetupManager
	{
		/// <summary>
		/// Return codes for the import and removal methods: success is 0 and
		/// regExecutionFailedExitCode is returned when the whole sequence fails.
		/// </summary>
		internal readonly int success = 0;
		internal readonly string fullPathToStudioExecutable;
		internal RegistrySetupContext context;
		internal readonly int elevationMissingExitCode = -8386;
		internal readonly int regExecutionFailedExitCode = -3245;
		const string SENDFEEDBACK_OPTION = "sendfeedback";

		/// <summary>
		/// The executable path is fixed here, so InsertStringOverrides always substitutes
		/// obvafen.exe in the directory given at construction.
		/// </summary>
		internal RegistrySetupManager(RegistrySetupContext context)
		{
			this.context = context;
			fullPathToStudioExecutable = Path.Combine(context.StudioExecutableDirectory, "obvafen.exe");
		}
		internal void PrepareRegistryAndExit()
		{
			RunSequence(true);
		}
		internal void RemoveRegistryAndExit()
		{
			RunSequence(false);
		}
		/// <summary>
		/// Registry values are written before file associations are made, and on removal values are
		/// deleted before associations are removed; the return codes of both registry calls are
		/// ignored.
		/// </summary>
		internal void RunSequence(bool install)
		{
			if (install)
			{
				ImportEntriesIntoRegistryAndExitIfFails();

                // Built from the running executable's folder, for example
                // "C:\Studio\atpackmanager\PackManager.exe".
                var atPackInstallerFolder = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "atpackmanager","PackManager.exe");
                
                //Associate Pack with PackManager
                FileAssociation.AssociatePacksWithPackManager(atPackInstallerFolder);

                //Associate .obvafen extensions vsix files with Shell Vsix Installer
                FileAssociation.AssociateTeltarexExtensionsWithShellVSIXInstaller(getVsixInstallerFolder());
            }
            else
            {
                RemoveEntriesFromRegistryAndExitIfFails();

                //Remove Pack file association
                FileAssociation.RemovePackFileAssociation();

                //Remove the .obvafen extensions file association
                FileAssociation.RemoveObvaFenExtensionFileAssociation();
            }
			
		}

        /// <summary>
        /// Returns null when the AppEnv 14.0 key is absent or reading the value throws. The value
        /// is joined without a separator, so it must already end with a backslash, e.g. "C:\VS\"
        /// gives "C:\VS\VSIXInstaller.exe".
        /// </summary>
        internal string getVsixInstallerFolder()
        {
            string folder = null;
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\AppEnv\\14.0"))
                {
                    if (regKey != null)
                        folder = regKey.GetValue("AdditionalDllsFolder").ToString() + "VSIXInstaller.exe";
                }
            }
            catch (Exception)
            {

            }

            return folder;
        }
		/// <summary>
		/// Entry groups are written in a fixed order, and SendFeedBack only when the sendfeedback
		/// option was passed. Per-value failures are swallowed inside
		/// CreateRegistryEntriesInternal, so the catch here only sees failures such as building
		/// RegistryEntries or reading the option dictionary.
		/// </summary>
		internal bool CreateRegistryEntries()
		{
			try
			{
				var registryEntries = new RegistryEntries();

				CreateRegistryEntriesInternal(registryEntries.ExtensionManager);
				CreateRegistryEntriesInternal(registryEntries.AppEnv);
				CreateRegistryEntriesInternal(registryEntries.Shell);
				CreateRegistryEntriesInternal(registryEntries.DefaultFileAssociations);
				CreateRegistryEntriesInternal(registryEntries.Help);
				CreateRegistryEntriesInternal(registryEntries.Misc);
				if (context.CommandLineOption.ContainsKey(SENDFEEDBACK_OPTION))
				{
					CreateRegistryEntriesInternal(registryEntries.SendFeedBack);
				}
				CreateRegistryEntriesInternal(registryEntries.OptionalFileAssociations);

				return true;
			}

			catch (Exception)
			{
                // On failure the file associations are removed before false is returned.
                FileAssociation.RemovePackFileAssociation();
                FileAssociation.RemoveObvaFenExtensionFileAssociation();
                return false;
            }


        }
		/// <summary>
		/// Returns false only when an exception escapes the per-entry handling; SendFeedBack values
		/// are removed whether or not that option was given at install time.
		/// </summary>
		internal bool RemoveRegistryEntries()
		{
            try
            {
                var registryEntries = new RegistryEntries();

                RemoveRegistryEntriesInternal(registryEntries.ExtensionManager);
                RemoveRegistryEntriesInternal(registryEntries.AppEnv);
                RemoveRegistryEntriesInternal(registryEntries.Shell);
                RemoveRegistryEntriesInternal(registryEntries.DefaultFileAssociations);
                RemoveRegistryEntriesInternal(registryEntries.Help);
                //removing the virtual root is critical to have the latest profile settings on startup
                RemoveVirtualRegistryRoot();
                RemoveRegistryEntriesInternal(registryEntries.OptionalFileAssociations);
                RemoveRegistryEntriesInternal(registryEntries.SendFeedBack);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
		}

		/// <summary>
		/// Static so Main can call it without a manager; Registry.SetValue creates the key path if
		/// it does not exist, and any failure is ignored.
		/// </summary>
		public static void SetProfileSelectionStatus(bool status)
		{
			try
			{
				// The string extension builds an entry with Key, Value.Item1 as the value name,
				// Value.Item2 as the data and ValueKind, the same shape the entry arrays use.
				var profileSelectionStateStatus = @"HKEY_CURRENT_USER\SOFTWARE\Teltarex\ObvaFen\7.0\ProfileSelectionState".Add("Status", status.ToString(), RegistryValueKind.String);
				Registry.SetValue(profileSelectionStateStatus.Key, profileSelectionStateStatus.Value.Item1, profileSelectionStateStatus.Value.Item2, profileSelectionStateStatus.ValueKind);
			}
			catch (Exception)
			{

			}
		}
		/// <summary>
		/// Registry.SetValue takes the full key name including its hive root and creates missing
		/// keys; a failing value is skipped and the loop goes on.
		/// </summary>
		internal void CreateRegistryEntriesInternal(RegistryEntry[] entries)
		{
			foreach (var entry in entries)
			{
				try
				{

					// Only the data passes through InsertStringOverrides; the key path and value
					// name are written as given.
					Registry.SetValue(entry.Key, entry.Value.Item1, InsertStringOverrides(entry.Value.Item2), entry.ValueKind);
				}
				catch(Exception)
				{
					//Ignore and proceed to the next value
				}

            }
		}
		internal string InsertStringOverrides(string input)
		{
			// This uses plain Replace rather than string.Format, so other braces in a value stay
			// untouched. With directory "C:\Studio", "{0}" becomes "C:\Studio\obvafen.exe" and
			// "{1}" becomes "C:\Studio".
			return input.Replace("{0}", fullPathToStudioExecutable).Replace("{1}", context.StudioExecutableDirectory);
		}
		/// <summary>
		/// GetRegistryKey opens the key writable in the 32-bit view; a missing key gives null and
		/// is skipped, and a missing value makes DeleteValue throw, which the catch absorbs.
		/// </summary>
		internal void RemoveRegistryEntriesInternal(RegistryEntry[] entries)
		{
			foreach (var entry in entries)
			{
				try
				{
					using (var registryKey = GetRegistryKey(entry.Key))
						registryKey?.DeleteValue(entry.Value.Item1);
				}
				catch (Exception)
				{
					//Ignore and proceed to the next value
				}
			}
		}
		/// <summary>
		/// Turns the boolean result into 0 or regExecutionFailedExitCode, showing a message box
		/// first unless the context is silent.
		/// </summary>
		internal int ImportEntriesIntoRegistryAndExitIfFails()
		{
			if (CreateRegistryEntries())
				return success;
			var message = string.Format("An unexpected error occured when importing the entries into registry");
			ShowOrLogError(regExecutionFailedExitCode, message);
			return regExecutionFailedExitCode;
		}
		/// <summary>
		/// Same pattern as the import method, used for the removal sequence.
		/// </summary>
		internal int RemoveEntriesFromRegistryAndExitIfFails()
		{
			if (RemoveRegistryEntries())
				return success;
			var message = string.Format("An unexpected error occured when importing the entries into registry");
			ShowOrLogError(regExecutionFailedExitCode, message);
			return regExecutionFailedExitCode;
		}
		/// <summary>
		/// An empty or null message shows nothing; otherwise the message gets a fixed suffix and is
		/// shown in a box when Silent is false.
		/// </summary>
		internal void ShowOrLogError(int code, string errString = "")
		{
			if (!string.IsNullOrEmpty(errString))
			{
					errString = string.Format("{0}. The /prepareregistry operation could not be completed.", errString);
				if (!context.Silent)
					MessageBox.Show(errString, "Norvador Studio");
			}
		}
		/// <summary>
		/// Splits a full key name such as "HKEY_CURRENT_USER\Software\X" into hive CurrentUser and
		/// subkey "Software\X", then opens it writable; it returns null when the subkey does not
		/// exist.
		/// </summary>
		internal RegistryKey GetRegistryKey(string szKey)
		{
			if (string.IsNullOrEmpty(szKey))
				throw new NullReferenceException("szKey");
			string[] tokens = szKey.Split('\\');

			// An empty first token, as in a key that starts with a backslash, is rejected here.
			string rootKey = tokens.ElementAtOrDefault(0);
			if (string.IsNullOrEmpty(rootKey))
				throw new NullReferenceException(string.Format("The given key {0} doesn't have the registry hive information", szKey));

			RegistryHive targetHive = rootKey.GetAsHive();
			// The default RegistryHive value is 0, which is not a real hive, so GetAsHive uses it
			// to signal an unknown root name.
			if (targetHive == new RegistryHive())
				throw new NullReferenceException(string.Format("The given key {0} is not a valid registry hive", szKey));

			string targetSubKey = string.Join(@"\", tokens.Except(new[] { rootKey }));
			// Custom subkeys for this product will never get created on 32-bit machines, so we force Registry32
			return RegistryKey.OpenBaseKey(targetHive, RegistryView.Registry32).OpenSubKey(targetSubKey, true);
		}

		/// <summary>
		/// Deletes the per-user 7.0 tree and its _Config tree with all subkeys; any exception ends
		/// the method silently.
		/// </summary>
		void RemoveVirtualRegistryRoot()
		{
			try
			{
				var regRoot = @"Software\Teltarex\ObvaFen\7.0";
				Registry.CurrentUser.DeleteSubKeyTree(regRoot);
				Registry.CurrentUser.DeleteSubKeyTree(regRoot + "_Config");
			}
			catch (Exception)
			{

			}
		}
	}

    /// <summary>
    /// Maps the long root names that appear at the start of registry key strings to RegistryHive
    /// values.
    /// </summary>
    public static class StringRegistryExtensions
    {
        /// <summary>
        /// Filled once in the static constructor and only read afterwards; the default comparer
        /// makes lookups case-sensitive and requires the long names, so "HKCU" finds nothing.
        /// </summary>
        static Dictionary<string, RegistryHive> mapHive;
        static StringRegistryExtensions()
        {   
            mapHive = new Dictionary<string, RegistryHive>();
            mapHive.Add("HKEY_CLASSES_ROOT", RegistryHive.ClassesRoot);
            mapHive.Add("HKEY_CURRENT_USER", RegistryHive.CurrentUser);
            mapHive.Add("HKEY_LOCAL_MACHINE", RegistryHive.LocalMachine);
            mapHive.Add("HKEY_USERS", RegistryHive.Users);
            mapHive.Add("HKEY_PERFORMANCE_DATA", RegistryHive.PerformanceData);
            mapHive.Add("HKEY_CURRENT_CONFIG", RegistryHive.CurrentConfig);
            mapHive.Add("HKEY_DYN_DATA", RegistryHive.DynData);
        }

		/// <summary>
		/// Returns the mapped hive, or default(RegistryHive) when the name is not in the map, which
		/// GetRegistryKey treats as invalid.
		/// </summary>
		internal static RegistryHive GetAsHive(this string szKey)
        {
            RegistryHive hive;
            return mapHive.TryGetValue(szKey, out hive) ? hive : new RegistryHive();
        }
    }
}
