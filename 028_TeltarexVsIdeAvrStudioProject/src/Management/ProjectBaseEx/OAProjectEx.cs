/*
 * Automation project object that resolves extenders through the DTE ObjectExtenders service. It
 * uses a CATID computed from the runtime type of the project's NodeProperties, so extender lookup
 * and ExtenderCATID always agree.
 */
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Project.Automation;
using Microsoft.VisualStudio.Project;
using ObvaFen.Services;
using EnvDTE80;
using Microsoft.VisualStudio.Shell.Interop;
using System;

namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx
{
	[CLSCompliant(false), ComVisible(true)]
	public class OAProjectEx : OAProject
	{
		public OAProjectEx(ProjectNode project) : base(project)
		{ }

		public override object get_Extender(string name)
		{
			return ATServiceProvider.GetService<SDTE, DTE2>().ObjectExtenders.GetExtender(ProjectExtenderCATID, name, this);
		}

		public override object ExtenderNames
		{
			get { return ATServiceProvider.GetService<SDTE, DTE2>().ObjectExtenders.GetExtenderNames(ProjectExtenderCATID, this); }
		}

		public override string ExtenderCATID
		{
			get
			{
				return ProjectExtenderCATID;
			}
		}

		private string ProjectExtenderCATID
		{
			get
			{
				// The CATID is recomputed on every access from the current NodeProperties type.
				var attributeType = Project.NodeProperties.GetType();
				return Project.GetCATIDForType(attributeType).ToString();
			}
		}
	}
}
