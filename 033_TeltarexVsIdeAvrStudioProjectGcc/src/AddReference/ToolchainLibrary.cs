/*
 * Pairs a toolchain library's name with its path; both are set only in the constructor and read
 * only through getters.
 */
using ObvaFen.Extensibility.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc.AddReference
{
  public class ToolchainLibrary
  {
    private string libraryName;
    private string libraryPath;

    public ToolchainLibrary(string name, string path)
    {
      libraryName = name;
      libraryPath = path;
    }

    public string LibraryName
    {
      get { return libraryName; }
    }
    public string LibraryPath
    {
      get { return libraryPath; }
    }
  }
}
