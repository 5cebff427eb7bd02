/*
 * Holds a referenced project's name, Guid and path; it is declared enumerable, but enumerating it
 * throws NotSupportedException.
 */
using System;
using System.Collections;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc.AddReference
{
  public class ProjectReference : IEnumerable
  {
    public string Name { get; set; }
    public Guid Guid { get; set; }
    public string Path { get; set; }

    public IEnumerator GetEnumerator()
    {
      throw new NotSupportedException();
    }
  }
}
