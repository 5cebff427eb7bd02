namespace Teltarex.VsIde.AvrStudio.Services.ToolService
{
	/// <summary>
	/// INVALID marks the absence of a valid mode. The other values run from 0 to 3.
	/// </summary>
	public enum UpdiHVModes
	{
   		INVALID = -1,
		UPDI_HV_MODE_NONE = 0, //!< No high voltage pulse during UPDI hardware reset.
		UPDI_HV_MODE_SIMPLE_PULSE = 1, //!< Simple high voltage pulse during UPDI hardware reset.
		UPDI_HV_MODE_TOOL_POWER_TOGGLE = 2, //!< Power is toggled with high voltage pulse during UPDI hardware reset. Good LOW->HIGH transition.
		UPDI_HV_MODE_USER_POWER_TOGGLE = 3, //!< Power is toggled with high voltage pulse during UPDI hardware reset. Power is supplied by target circuit.
	}

	public class UpdiHVMode
	{
		public UpdiHVModes Value
		{
			get;set;
		}

		public string Description
		{
			get;set;
		}

		public UpdiHVMode(UpdiHVModes v)
		{
			Value = v;
		}

		public UpdiHVMode(UpdiHVModes updihvmode, string eraseDescription)
		{
			Value = updihvmode;
			Description = eraseDescription;
		}

		/// <summary>
		/// Returns null when the single-argument constructor was used, since Description is never
		/// set there.
		/// </summary>
		public override string ToString()
		{
			return Description;
		}
	}
}
