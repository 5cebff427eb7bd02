namespace ObvaFen.Library
{
	using System.Runtime.InteropServices;
	using System.Text;

	/// <summary>
	/// Win32 calls of the library.
	/// </summary>
	internal static class SafeNativeMethods
	{
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern int GetShortPathName(string longPath, StringBuilder shortPath, int bufferSize);
	}
}
