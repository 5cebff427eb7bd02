/*
 * Listens for solution update events and re-raises active project configuration changes to
 * subscribers, passing along the affected hierarchy.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using System;

namespace Teltarex.VsIde.AvrStudio.Project
{
    public class UpdateConfigurationEventListener : UpdateSolutionEventsListener
    {
        public UpdateConfigurationEventListener(IServiceProvider serviceProvider) : base(serviceProvider) { }

        public override int OnActiveProjectCfgChange(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy hierarchy)
        {
            RaiseActiveConfigurationChanged(hierarchy);
            // Returns S_OK whether or not anyone subscribed.
            return VSConstants.S_OK;
        }

        private void RaiseActiveConfigurationChanged(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy hierarchy)
        {
            // Copied to a local so that a subscriber removed between the null check and the call
            // cannot cause a null invocation.
            EventHandler<ActiveConfigurationChangedEventArgs> handler = ActiveConfigurationChanged;
            if (handler != null)
            {
                handler(this, new ActiveConfigurationChangedEventArgs(hierarchy));
            }
        }

        public event EventHandler<ActiveConfigurationChangedEventArgs> ActiveConfigurationChanged;

    }
}
