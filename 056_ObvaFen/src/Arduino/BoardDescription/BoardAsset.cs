using System.Collections.Generic;
using Teltarex.VsIde.Extensions;

namespace Arduino.BoardDescription
{
	/// <summary>
	/// Files a board description adds to the sketch ("Sketch") or core ("Core") project.
	/// </summary>
	public class BoardAsset
	{
		public string copyType;
		public List<string> Files = new List<string>();
		private CopyMenuItem menuItem;

		public void GenerateMenuItems()
		{
			menuItem = new CopyMenuItem { Name = copyType, Files = new List<string>(Files) };
		}

		public CopyMenuItem GetMenuItem()
		{
			return menuItem;
		}
	}
}

namespace Arduino.IDE.BoardDescription.Service
{
	internal static class NamespaceMarker
	{
	}
}

namespace Teltarex.VsIde.Extensions
{
	/// <summary>
	/// A set of files that the project template copies, serialized into its replacements.
	/// </summary>
	public class CopyMenuItem
	{
		public string Name;
		public List<string> Files;
	}
}
