/*
 * Exposes an AVR project's toolchain settings to COM automation clients through three classes.
 * AutomationToolchainData answers a few fixed include-path property ids by asking the project node
 * and rejects all others. OptionBaseAutomation picks one tool's option set from the active
 * configuration's toolchain options and wraps it in an OtherPropertiesAutomation. That wrapper
 * reads and writes the option set's OtherProperties lists by key, then assigns the whole options
 * object back to the active configuration.
 */
using System;
using System.Runtime.InteropServices;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Project.Management;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc.Automation
{
  /// <summary>
  /// ComVisible with an AutoDual class interface, so COM callers can reach its public methods both
  /// late-bound and early-bound.
  /// </summary>
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDual)]
  public class AutomationToolchainData
  {
    private readonly AvrProjectNode projectNode;
    private readonly AvrProjectConfigProperties configProperties;

    private const string delimiter = ",";

    public AutomationToolchainData(AvrProjectNode projectNode, AvrProjectConfigProperties configProperties)
    {
      this.projectNode = projectNode;
      this.configProperties = configProperties;
    }

    public string GetPropertyValue(string propertyId)
    {
      // The avrgcc and avr32gcc ids of one setting share one answer. Any other id, including null,
      // falls to default and throws NotSupportedException.
      switch (propertyId)
      {
        case "avrgcc.toolchain.directories.IncludePaths":
        case "avr32gcc.toolchain.directories.IncludePaths":
          return projectNode.GetToolchainDefaultIncludePath();

        case "avrgcc.compiler.directories.IncludePaths":
        case "avr32gcc.compiler.directories.IncludePaths":
          return projectNode.GetToolchainIncludePath();

        case "avr32gcc.toolchain.directories.ToolchainDeviceFiles":
          return projectNode.GetDeviceHeaderIncludeFilePaths();
        default:
          throw new NotSupportedException("This functionality is obseleted, with the new toolchain settings");

      }
    }

    /// <summary>
    /// Every call ends in NotSupportedException, after the value is split on commas and the active
    /// configuration's options are read.
    /// </summary>
    public void SetPropertyValue(string propertyId, string value)
    {
      var valueArray = value.Split(new[] { delimiter }, StringSplitOptions.None);

      var configProperties = projectNode.ConfigurationManager.GetActiveConfigProperties();
      var toolchainProps = configProperties.ToolchainOptions;

      throw new NotSupportedException();
    }
  }

  public class OtherPropertiesAutomation
  {
    private readonly AvrProjectNode _avrProjectNode;
    private readonly OptionsBase _optionsBase;
    private readonly ProjectToolchainOptions _toolchainOptions;

    public OtherPropertiesAutomation(AvrProjectNode avrProjectNode, OptionsBase optionsBase, ProjectToolchainOptions toolchainOptions)
    {
      _avrProjectNode = avrProjectNode;
      _optionsBase = optionsBase;
      _toolchainOptions = toolchainOptions;
    }

    /// <summary>
    /// Returns a new array built from the list stored under the key, or null when the key is
    /// absent. Callers must check for null, not for an empty array.
    /// </summary>
    public string[] GetProperty(string key)
    {
      if (!_optionsBase.OtherProperties.TryGetValue(key, out var value))
      {
        return null;
      }

      return value.ToArray();
    }

    public void SetProperty(string key, string[] item)
    {
      // Replaces any existing entry for the key with a new list built from the array. A null array
      // throws from ToList.
      _optionsBase.OtherProperties[key] = item.ToList();
      // Assigns the options object back through the active configuration's ToolchainOptions
      // setter. When the wrapper comes from OptionBaseAutomation, _optionsBase is one member of
      // _toolchainOptions, so the edited list goes with it.
      _avrProjectNode.ConfigurationManager.GetActiveConfigProperties().ToolchainOptions = _toolchainOptions;
    }
  }

  public class OptionBaseAutomation
  {
    private readonly AvrProjectNode _avrProjectNode;

    public OptionBaseAutomation(AvrProjectNode avrGccNode)
    {
      _avrProjectNode = avrGccNode;
    }

    /// <summary>
    /// The options are read from the configuration that is active at call time. For example,
    /// "Linker" lower-cases to "linker" and wraps toolchainOptions.Linker. An unknown name returns
    /// null, and a null name throws in ToLower.
    /// </summary>
    public OtherPropertiesAutomation GetInstance(string option)
    {
      OtherPropertiesAutomation value = null;
      var toolchainOptions = _avrProjectNode.ConfigurationManager.GetActiveConfigProperties().ToolchainOptions;

      switch (option.ToLower())
      {
        case "compiler":
          value = new OtherPropertiesAutomation(_avrProjectNode, toolchainOptions.CCompiler, toolchainOptions);
          break;
        case "linker":
          value = new OtherPropertiesAutomation(_avrProjectNode, toolchainOptions.Linker, toolchainOptions);
          break;
        case "assembler":
          value = new OtherPropertiesAutomation(_avrProjectNode, toolchainOptions.Assembler, toolchainOptions);
          break;
        case "archiver":
          value = new OtherPropertiesAutomation(_avrProjectNode, toolchainOptions.Archiver, toolchainOptions);
          break;
        case "cppcompiler":
          value = new OtherPropertiesAutomation(_avrProjectNode, toolchainOptions.CppCompiler, toolchainOptions);
          break;
        case "preprocessingassembler":
          value = new OtherPropertiesAutomation(_avrProjectNode, toolchainOptions.PreprocessingAssembler, toolchainOptions);
          break;
      }

      return value;
    }
  }
}
