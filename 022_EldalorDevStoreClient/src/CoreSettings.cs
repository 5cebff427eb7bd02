/*
 * Shared core settings component whose storage behavior comes entirely from the Settings base
 * class.
 */
using Clide;
using Clide.CommonComposition;
using Microsoft.VisualStudio.Shell;

namespace Eldalor.DevStore.Client
{
    [Component(IsSingleton = true)]
    class CoreSettings : Settings, ICoreSettings
    {
        public CoreSettings(ISettingsManager manager) : base(manager) { }
    }
}
