namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
	using global::ObvaFen.Services.Tool;

	/// <summary>
	/// Combines an IProgDbgInterface object with its respective page.
	/// </summary>
	public class GuiProgrammingInterface
	{
		public IProgDbgInterface InterfaceInfo { get; set; }

		public ProgDialogPage InterfacePage { get; set; }

		/// <summary>
		/// Shows the interface name in lists; InterfaceInfo has to be set before this is called.
		/// </summary>
		public override string ToString()
		{
			return InterfaceInfo.Name;
		}
	}
}
