using EnvDTE;

namespace Teltarex.VsIde.AvrStudio.Project {
    /// <summary>
    /// The page follows the DTE debugger and build events, so it is disabled while either runs.
    /// </summary>
    public abstract partial class AvrProjectSettingsPage {
        private void SubscribeToDTEDebugEvents() {
            _dbgEvents = _dte.Events.DebuggerEvents;
            _dbgEvents.OnEnterRunMode += OnDebuggerEnterRunMode;
            _dbgEvents.OnEnterDesignMode += OnDebuggerEnterDesignMode;
            _buildEvents = _dte.Events.BuildEvents;
            _buildEvents.OnBuildBegin += OnBuildBegin;
            _buildEvents.OnBuildDone += OnBuildDone;
        }

        private void DebugStatusUnSubscription() {
            if (_dbgEvents != null) {
                _dbgEvents.OnEnterRunMode -= OnDebuggerEnterRunMode;
                _dbgEvents.OnEnterDesignMode -= OnDebuggerEnterDesignMode;
                _dbgEvents = null;
            }
            if (_buildEvents != null) {
                _buildEvents.OnBuildBegin -= OnBuildBegin;
                _buildEvents.OnBuildDone -= OnBuildDone;
                _buildEvents = null;
            }
            this.OnBuildOrDebugStatusChanged -= NotifyPropertyVisibilityStatus;
        }
    }
}
