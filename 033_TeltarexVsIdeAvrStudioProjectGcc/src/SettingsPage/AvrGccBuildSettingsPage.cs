using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage;
using Teltarex.VsIde.AvrStudio.Utils;
using System;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc.SettingsPage
{
  public class AvrGccBuildSettingsPage : AvrBuildSettingsPage
  {
    /// <summary>
    /// Based on the current project type, create new BuildArtifact instance
    /// using toolchain Xml information.
    /// </summary>
    protected override IAsBuildArtifact GetCurrentBuildArtifact()
    {
      // Stays null when the language is neither C nor C++, or when the toolchain does not
      // implement the interface for that language.
      IAsBuildArtifact buildArtifact = null;

      string language = this.ProjectMgr.GetProjectProperty("Language");
      if (language == Language.C.ToString())
      {
        ICCompilerToolchain tc = GetToolchain() as ICCompilerToolchain;
        if (tc != null)
        {
          // The executable extension and prefix come from the linker, and the static library ones
          // from the archiver. AvrGccBuildArtifact chooses between them by ArtifactType.
          buildArtifact = new AvrGccBuildArtifact(
            tc.Linker.SupportedOutputFileExtension, tc.Archiver.SupportedOutputFileExtension,
            tc.Linker.OutputFilePrefix, tc.Archiver.OutputFilePrefix);
        }
      }
      else if (language == Language.CPP.ToString())
      {
        ICppCompilerToolchain tc = GetToolchain() as ICppCompilerToolchain;
        if (tc != null)
        {
          buildArtifact = new AvrGccBuildArtifact(
            tc.Linker.SupportedOutputFileExtension, tc.Archiver.SupportedOutputFileExtension,
            tc.Linker.OutputFilePrefix, tc.Archiver.OutputFilePrefix);
        }
      }
      return buildArtifact;
    }

    /// <summary>
    /// Looks up the toolchain by the project's ToolchainName, Language and ToolchainFlavour.
    /// Returns null only when the toolchain service is unavailable. When nothing matches, including
    /// any language other than C or C++, it throws NullReferenceException, which reaches
    /// GetCurrentBuildArtifact.
    /// </summary>
    private IToolchain GetToolchain()
    {
      string name = this.ProjectMgr.GetProjectProperty("ToolchainName");
      IToolchainService tcService = ATServiceProvider.ToolchainService;
      if (tcService == null)
      {
        return null;
      }

      string language = this.ProjectMgr.GetProjectProperty("Language");
      string flavour = this.ProjectMgr.GetProjectProperty("ToolchainFlavour");

      IToolchain toolchain = null;
      if (language.Equals(Language.C.ToString()))
      {
        toolchain = tcService.GetCCompilerToolchain(name, flavour);
      }
      else if (language.Equals(Language.CPP.ToString()))
      {
        toolchain = tcService.GetCppCompilerToolchain(name, flavour);
      }

      if (toolchain != null)
      {
        return toolchain;
      }

      throw new NullReferenceException(string.Format("Failed to get the toolchain by name {0}", name));
    }
  }

  /// <summary>
  /// Implementation of IAsBuildArtifact for Avr Gcc and Avr32 Gcc toolchains
  /// </summary>
  class AvrGccBuildArtifact : IAsBuildArtifact
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AvrGccBuildArtifact"/> class.
    /// </summary>
    /// <param name="executableExtn">File extension Ex: .elf for AVR GCC.</param>
    /// <param name="staticLibExtn">File extension Ex: .a for static library.</param>
    /// <param name="executablePrefix">File prefix ex: lib</param>
    /// <param name="staticLibPrefix">File prefix ex: lib</param>
    public AvrGccBuildArtifact(string executableExtn, string staticLibExtn, string executablePrefix, string staticLibPrefix)
    {
      _executableExtn = executableExtn;
      _staticLibExtn = staticLibExtn;
      _executablePrefix = executablePrefix;
      _staticLibPrefix = staticLibPrefix;
    }

    private string _executableExtn;
    private string _staticLibExtn;
    private string _executablePrefix;

    private string _staticLibPrefix;
    #region IAsBuildArtifact Members

    /// <summary>
    /// Gets the artifact type.
    /// </summary>
    public string ArtifactType { get; set; }
    
    /// <summary>
    /// The output file prefix.
    /// </summary>
    public string ArtifactOutputPrefix
    {
      // Only an ArtifactType equal to the StaticLibrary enum name selects the archiver prefix, for
      // example "lib". Any other value, including null, gives the linker prefix.
      get
      {
        // Since we would like to have an AvrGcc specific extension in this code,
        // we define this as AvrGccBuildArtifact.
        if (ArtifactType == BuildOutputArtifactType.StaticLibrary.ToString())
        {
          return _staticLibPrefix;
        }
        else
        {
          return _executablePrefix;
        }
      }
    }
    /// <summary>
    /// Gets the artifact extension.
    /// </summary>
    public string Extension
    {
      // Follows the same rule as the prefix: "StaticLibrary" gives the archiver extension, for
      // example ".a", and anything else gives the linker extension.
      get
      {
        // Since we would like to have an AvrGcc specific extension in this code,
        // we define this as AvrGccBuildArtifact.      
        if ( ArtifactType == BuildOutputArtifactType.StaticLibrary.ToString() )
        {
          return _staticLibExtn;
        }
        else
        {
          return _executableExtn;
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether allow artifact change.
    /// </summary>
    public bool AllowArtifactChange
    {
      get { return true; }
    }

    #endregion
  }
}
