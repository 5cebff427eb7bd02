/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
#region using


#endregion

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
    public class IDeviceSubFamilies
	{
		public IDeviceSubFamilies()
		{

		}
	}
}
