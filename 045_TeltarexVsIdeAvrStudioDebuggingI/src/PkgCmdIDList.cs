/*
 * Numeric command identifiers for the view's commands, toolbar, combo box and context menu.
 */
namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
	internal static class PkgCmdIDList
	{
		public const uint cmdidIoViewCommand = 0x0100;
		public const uint cmdidIoView = 0x0101;

        public const uint TWToolbar = 4096;

		public const uint IOComboBox = 0x0103;
		public const uint ToggleRegistersCmd = 0x0106;
		public const uint TogglePeripheralsCmd = 0x0107;
		public const uint DeviceCommand = 0x0110;
		public const uint cmdidClearFilter = 0x0105;
		public const uint cmdidToggleHighlight = 0x1330;

		/// <summary>
		/// Values 0x0100 to 0x0103 appear in both groups, so a number alone does not tell which
		/// command is meant.
		/// </summary>
		public const int cmdContextMenu             = 0x1000;
		public const int cmdidToggleHexDisplay      = 0x0100;
		public const int cmdidToggleAllHexDisplay   = 0x0101;
		public const int cmdidRefresh               = 0x0102;
		public const int cmdidCopyAddress           = 0x0103;// in pkg list, many below commands have correspond new number in the above IDList
	};
}
