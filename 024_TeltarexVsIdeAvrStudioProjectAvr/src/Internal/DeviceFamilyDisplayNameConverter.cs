namespace Teltarex.AVRStudio.Internal.Device
{
	/// <summary>
	/// The family filter lists the device families by their names, so a display name is the family name.
	/// </summary>
	public static class DeviceFamilyDisplayNameConverter
	{
		public static string DisplayNameToDeviceFamilyName(string displayName)
		{
			return displayName;
		}
	}
}
