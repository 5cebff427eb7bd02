/*
 * Inherits all build events page behaviour from AvrBuildEventsPage unchanged.
 */
using Teltarex.VsIde.AvrStudio.Project.Management;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc.SettingsPage
{
  internal class AvrGccBuildEventsPage : AvrBuildEventsPage
  {
  }
}
