namespace Teltarex.VsIde.AvrStudio.Debugging.ProcessorView
{
	#pragma warning disable 1591

	internal partial class Resources
	{
		internal static string IOViewHexFormatToggle => GetResourceString("IOViewHexFormatToggle");
		internal static string IORegister => GetResourceString("IORegister");
		internal static string IOAddress => GetResourceString("IOAddress");
		internal static string Bit => GetResourceString("Bit");
		internal static string HexValue => GetResourceString("HexValue");
		internal static string BitValues => GetResourceString("BitValues");
		internal static string Toggle => GetResourceString("Toggle");
		internal static string Name => GetResourceString("Name");
		internal static string Value => GetResourceString("Value");
		internal static string BitField => GetResourceString("BitField");
		internal static string NegativeAddress => GetResourceString("NegativeAddress");
		internal static string BinaryFormat => GetResourceString("BinaryFormat");
		internal static string DecimalFormat => GetResourceString("DecimalFormat");
		internal static string OctalFormat => GetResourceString("OctalFormat");
		internal static string HexadecimalFormat => GetResourceString("HexadecimalFormat");
		internal static string CopyHex => GetResourceString("CopyHex");
		internal static string CopyBitMask => GetResourceString("CopyBitMask");
		internal static string CopyBinary => GetResourceString("CopyBinary");
		internal static string Parent => GetResourceString("Parent");
		internal static string ProcessorViewHeaderRegister => GetResourceString("ProcessorViewHeaderRegister");
		internal static string ProcessorViewHeaderFlags => GetResourceString("ProcessorViewHeaderFlags");

		#region Resource Retrieval Support Code

		/// <summary>
		/// Provides access to a static instance of the resx file this code is based off of.
		/// </summary>
		// ReSharper disable once InconsistentNaming
		internal static System.Resources.ResourceManager ResourceManager { get; }
			= new System.Resources.ResourceManager("Teltarex.VsIde.AvrStudio.Debugging.ProcessorView.Resources.Resources", typeof(Resources).Assembly);
			
		/// <summary>
		/// Culture used for resource lookups.
		/// </summary>
		// ReSharper disable once InconsistentNaming
		internal static System.Globalization.CultureInfo Culture { get; set; }

		/// <summary>
		/// Helper functions for retrieval of string.
		/// </summary>
		/// <param name="name">name of resource</param>
		/// <returns>Retrieved string</returns>
		private static string GetResourceString(string name)
		{
            if( Culture == null )
			    return ResourceManager.GetString(name);

			return ResourceManager.GetString(name, Culture);
		}

		#endregion
	}

	#pragma warning restore 1591
}
