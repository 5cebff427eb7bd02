namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4
{
	/// <summary>
	/// Types of AVR Studio 4 projects
	/// </summary>
	public enum Avr4ProjectType
	{
		/// <summary>
		/// No type is set
		/// </summary>
		NONE = 0,
		/// <summary>
		/// Project which uses AVRGCC compiler
		/// </summary>
		AVR_GCC8 = 1,
		/// <summary>
		/// Project type with only AVRASM32
		/// </summary>
		AVR_ASSEMBLER = 2,
		/// <summary>
		/// AVR_OBJECT
		/// </summary>
		AVR_OBJECT = 3,
	}
}
