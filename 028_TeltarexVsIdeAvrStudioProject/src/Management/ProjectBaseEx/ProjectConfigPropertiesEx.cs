/*
 * Configuration property object for ProjectConfigEx, keeping a typed reference to the config it
 * was built for.
 */
using Microsoft.VisualStudio.Project;
using System;
using System.Runtime.InteropServices;

namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx
{
	[CLSCompliant(false), ComVisible(true), ClassInterface(ClassInterfaceType.None)]
	public class ProjectConfigPropertiesEx : ProjectConfigProperties
	{
		protected ProjectConfigEx ProjectConfigEx;

		public ProjectConfigPropertiesEx(ProjectConfigEx projectConfig) : base(projectConfig)
		{
			this.ProjectConfigEx = projectConfig;
		}
	}
}
