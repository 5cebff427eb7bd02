namespace ObvaFen.Project.Arduino.ProjectImport
{
	internal abstract partial class ArduinoProjectFlavour
	{
		/// <summary>
		/// SAM boards build with the ARM toolchain, the others with the AVR one.
		/// </summary>
		internal static ArduinoProjectFlavour CreateProjectFlavour(IArduinoWizardContext context)
		{
			if (context.SelectedBoard.SAM)
			{
				return new ARMProjectFlavour(context);
			}
			return new AVRProjectFlavour(context);
		}
	}
}
