/*
 * Creates an object-file project during conversion. It registers an "Object" project type with a
 * fixed .cproj MSBuild template, builds a project of that type and gives it a new upper-case
 * braced GUID. The base class is given null as its third argument.
 */
using System;
using System.Collections.Generic;
using ProjectImport.Core.Framework;
using ProjectImporter.Core.Framework;
using Teltarex.VsIde.AvrStudio.Project.Management;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
	/// <summary>
	/// Conversion target for an object-file project: device, tool and output file, no sources built.
	/// </summary>
	public class ObjectProjectConversionTarget : AVRConversionTarget
	{
		/// <summary>
		/// Used both to register the template and to create the project, so the two calls must name
		/// the same type.
		/// </summary>
		public const string ObjectProjectType = "Object";

		/// <summary>
		/// Every property except OutputType starts empty; CreateProject fills in ProjectGuid.
		/// </summary>
		private const string ProjectTemplate =
@"<?xml version=""1.0"" encoding=""utf-8""?>
<Project DefaultTargets=""Build"" ToolsVersion=""14.0"" xmlns=""http://schemas.microsoft.com/developer/msbuild/2003"">
  <PropertyGroup>
    <ProjectGuid></ProjectGuid>
    <Name></Name>
    <avrdevice></avrdevice>
    <avrdeviceseries></avrdeviceseries>
    <avrtool></avrtool>
    <OutputType>Executable</OutputType>
    <OutputFileName></OutputFileName>
    <OutputFileExtension></OutputFileExtension>
    <Language></Language>
    <ToolchainName></ToolchainName>
  </PropertyGroup>
</Project>";

		public ObjectProjectConversionTarget(IAVRSolution solution, ConversionSettings settings)
			: base(solution, settings, null)
		{
		}

		public override void CreateProject()
		{
			// Register runs on every CreateProject call with the same type name and template.
			AvrProjectFactory.Register(new ProjectCreationData(ObjectProjectType, ".cproj", ProjectTemplate, new Dictionary<string, string>()));
			Project = AvrProjectFactory.Create(ObjectProjectType);
			// Each project gets its own guid; the registered template is shared.
			Project.SetPropertyValue("ProjectGuid", Guid.NewGuid().ToString("B").ToUpperInvariant());
		}
	}
}
