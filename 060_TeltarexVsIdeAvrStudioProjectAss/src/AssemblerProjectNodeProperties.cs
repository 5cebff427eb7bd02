using Microsoft.VisualStudio.Project;

namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{

	/// <summary>
	/// Automation properties for the assembler project. They are hidden from the property grid with
	/// Browsable(false) and read from or write to the project file.
	/// </summary>
	internal class AssemblerProjectNodeProperties : ProjectNodeProperties
	{
		/// <summary>
		/// constructor for the NodeProperties
		/// </summary>
		/// <param name="node"></param>
		public AssemblerProjectNodeProperties(ProjectNode node)
			: base(node)
		{
		}

		/// <summary>
		/// Project File. The file to use to start debugging.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string EntryFile
		{
			get
			{
				// Passes true to the project-property lookup, unlike the other getters here.
				return Node.ProjectMgr.GetProjectProperty(AssemblerProjectFileConstants.EntryFile, true);
			}
		}
		/// <summary>
		/// Returns/Sets the file name (without extension) of the assembly
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string AssemblyName
		{
			get
			{
				return Node.ProjectMgr.GetProjectProperty(CommonProjectFileConstants.AssemblyName);
			}
			set
			{
				Node.ProjectMgr.SetProjectProperty(CommonProjectFileConstants.AssemblyName, value);
			}
		}

		/// <summary>
		/// Returns/Sets the default namespace
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string DefaultNamespace
		{
			get
			{
				// DefaultNamespace and RootNamespace both read and write the same RootNamespace
				// property.
				return Node.ProjectMgr.GetProjectProperty(CommonProjectFileConstants.RootNamespace);
			}
			set
			{
				Node.ProjectMgr.SetProjectProperty(CommonProjectFileConstants.RootNamespace, value);
			}
		}
		/// <summary>
		/// Returns/Sets the root namespace
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string RootNamespace
		{
			get
			{
				return Node.ProjectMgr.GetProjectProperty(CommonProjectFileConstants.RootNamespace);
			}
			set
			{
				Node.ProjectMgr.SetProjectProperty(CommonProjectFileConstants.RootNamespace, value);
			}
		}
		/// <summary>
		/// Returns/Sets the type of application such as WinExe, Exe or Library
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string OutputType
		{
			get
			{
				return Node.ProjectMgr.GetProjectProperty(CommonProjectFileConstants.OutputType);
			}
			set
			{
				Node.ProjectMgr.SetProjectProperty(CommonProjectFileConstants.OutputType, value);
			}
		}
		/// <summary>
		/// Returns the ProjectVersion of this configuration.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string ProjectVersion
		{
			get
			{
				return Node.ProjectMgr.GetProjectProperty("ProjectVersion");
			}
		}
	}
}
