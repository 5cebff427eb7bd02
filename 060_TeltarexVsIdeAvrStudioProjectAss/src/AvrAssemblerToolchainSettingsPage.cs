/*
 * Toolchain settings page for assembler projects that uses the device name to decide whether an
 * external property page change left it dirty. Binding records the project's current device name,
 * and each later change compares against that record and then updates it.
 */
using Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage;
using System;
using System.Runtime.InteropServices;
using Microsoft.Build.Utilities;
using Microsoft.Build.Framework;
using Microsoft.Build.Execution;
using Microsoft.Build.Evaluation;
using Teltarex.VsIde.AvrStudio.Project.Assembler;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.Properties;
using Teltarex.VsIde.AvrStudio.Utils;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Project;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    [CLSCompliant(false)]
    [ComVisible(true)]
    public class AvrAssemblerToolchainSettingsPage : AvrToolchainSettingsPage
    {
        /// <summary>
        /// Last device name seen, set on bind and on each detected change.
        /// </summary>
        private string _currentDeviceName = string.Empty;
        protected override void PerformAdditionalOpOnExternalPropertyPageChange()
        {
            base.PerformAdditionalOpOnExternalPropertyPageChange();
            AssemblerNode node = (AssemblerNode)ProjectMgr;
            
            // Example: bound with device A, a change to device B sets IsDirty and records B; the
            // next change call while B is still selected clears IsDirty, even if other settings
            // differ.
            if(_currentDeviceName != node.PlatformSettings.DeviceName)
            {
                IsDirty = true;
                _currentDeviceName = node.PlatformSettings.DeviceName;
            }
            else
                IsDirty = false;

        }

        protected override void PerformAdditionalBindOperations()
        {
            AssemblerNode node = (AssemblerNode)ProjectMgr;
            _currentDeviceName = node.PlatformSettings.DeviceName;
        }
    }
}
