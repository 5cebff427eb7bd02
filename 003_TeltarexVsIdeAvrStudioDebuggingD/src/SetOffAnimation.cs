/*
 * Turns off visual animation settings under the current user's registry key the first time it runs
 * for a given product major and minor version. The AnimateOff value serves as the marker that
 * skips later runs.
 */
using System;
using Microsoft.Win32;
using Version = Teltarex.VsIde.AvrStudio.Utils.Branding;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugCommands
{
	class SetOffAnimation
	{
		private static RegistryKey baseRegistryKey = Registry.CurrentUser;

		private static object Read(string subKey, string KeyName)
		{
			RegistryKey key = baseRegistryKey.OpenSubKey(subKey);
			if (key == null)
			{
				return null;
			}

			try
			{
				// If the Key does not exist, the following statement returns null
				return key.GetValue(KeyName);
			}
			catch (Exception ex)
			{
				System.Console.WriteLine(ex.Message);
				return null;
			}
		}

		private static bool Write(string subKey, string KeyName, object Value)
		{
			try
			{
				RegistryKey rk = baseRegistryKey.CreateSubKey(subKey);
				// The name is upper-cased on write, but registry value names ignore case, so Read
				// still finds AnimateOff afterwards.
				rk.SetValue(KeyName.ToUpper(), Value);
				return true;
			}
			catch (Exception ex)
			{
				System.Console.WriteLine(ex.Message);
				return false;
			}
		}

		public static void Execute()
		{
			string version = Version.Version.Major.ToString() + "." + Version.Version.Minor.ToString();
			// For example, version 7.0 gives Software\Teltarex\ObvaFen\7.0\General, so each
			// major.minor release has its own settings key.
			string subKey = @"Software\Teltarex\ObvaFen\" + version + @"\General";
			
			object CurrentUserValue = Read(subKey, "AnimateOff");
			if (CurrentUserValue == null)
			{
				Write(subKey, "VisualEffectsAllowed", 0);
				Write(subKey, "AutoAdjustExperience", 0);
				Write(subKey, "AnimateOff", 1);
			}
		}
	}
}
