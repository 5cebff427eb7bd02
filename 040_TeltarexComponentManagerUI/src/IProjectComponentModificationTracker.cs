/*
 * Defines how the modified files of a component, and its modified properties within a project
 * handle, are listed.
 */
using ObvaFen.Services;
using ObvaFen.Services.Pack;
using System.Collections.Generic;

namespace Teltarex.ComponentManagerUI
{
    public interface IProjectComponentModificationTracker
    {
        IEnumerable<string> GetListOfModifiedFiles(IProjectComponent projectComponent);

        IEnumerable<string> GetListOfModifiedProperties(IProjectComponent projectComponent, IProjectHandle projectHandle);
    }
}
