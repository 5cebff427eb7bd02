/*
 * Reacts to project events for supported GCC toolchains through one lazily created shared
 * instance. When a new project's toolchain name is in the supported list, default toolchain flags
 * are added through UpdateToolchainFlags. When a device change hits such a project, each
 * configuration's stored ToolchainSettings are rewritten to turn on branch relaxation, but only if
 * the flash check reports true. A null project handle, a null toolchain name or an unlisted
 * toolchain makes both handlers do nothing. Both handlers are reached from the exported project
 * listener.
 */
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Output;
using ObvaFen.Services;
using System;
using System.Collections.Generic;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Toolchain;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper;
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper.ToolChainPath;
using System.ComponentModel.Composition;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.StudioEvents.Gcc
{
    public class GccStudioEvents
    {
        private static readonly object LockObject = new object();
        /// <summary>
        /// Copied once per instance from ToolchainNames.SupportedToolchainNames. List.Contains
        /// matches names exactly, with default case-sensitive string equality.
        /// </summary>
        private readonly List<string> _supportedToolchainNames = new List<string>(ToolchainNames.SupportedToolchainNames);
        private static GccStudioEvents _instance;

        public static GccStudioEvents Instance
        {
            get
            {
                // The check and the creation both run under LockObject, so concurrent first calls
                // still build exactly one instance. Every later read also takes the lock.
                lock (LockObject)
                {
                    if (_instance == null)
                    {
                        _instance = new GccStudioEvents();
                    }
                    return _instance;
                }
            }
        }

        private GccStudioEvents()
        {
        }

        /// <summary>
        /// Adds default flags only for supported toolchains. A project without a handle or
        /// toolchain name is ignored without error.
        /// </summary>
        public void GccStudioEventsService_OnProjectCreated(ProjectCreatedEventArgs e)
        {
            IProjectHandle projectHandle = e.ProjectHandle;
            if (projectHandle != null && projectHandle.ToolchainName != null)
            {
                if (_supportedToolchainNames.Contains(projectHandle.ToolchainName))
                {
                    var updateToolchainFlags = UpdateToolchainFlags.Create(projectHandle);

                    // A null result from Create is turned into a thrown NullReferenceException, so
                    // the event source sees the failure.
                    if (updateToolchainFlags != null)
                        updateToolchainFlags.AddDefaultToolchainFlags();
                    else
                        throw new NullReferenceException("updateToolchainFlags is null");
                }
            }
        }
        /// <summary>
        /// If the flash check on the project is true, each configuration's ToolchainSettings are
        /// parsed into toolchain options. The RelaxBranches common option is then set, and the
        /// result is serialized back into that same configuration. If the check is false, nothing
        /// is written.
        /// </summary>
        private static void SetDefaultsToToolchain(IProjectHandle projectHandle)
        {
            try
            {
                if (projectHandle != null)
                {
                    if (UpdateToolchainFlags.Create(projectHandle).isFlashExceeds28K()) {
                    
                        foreach (var configName in projectHandle.GetConfigNames())
                        {
                            // Settings are read and written per configuration name, so each
                            // configuration keeps its own options apart from the one value changed
                            // here.
                            var settings = projectHandle.GetProperty("ToolchainSettings", configName);
                            var tcFactory = new AVRGCCToolchainFactory();
                            var tc = tcFactory.Create(projectHandle.ToolchainName);
                            // Applies the project's flavoured base path to the new toolchain
                            // before options are created from it.
                            ToolchainUtilityHelper.SetFlavouredBasePath(tc, projectHandle);
                            // Language.C uses the C compiler toolchain interface; every other
                            // language goes through the C++ one.
                            var tcOptions = projectHandle.Language.Equals(Language.C) ? (tc as ICCompilerToolchain).CreateProjectToolchainOptions(settings, projectHandle.DeviceName) : (tc as ICppCompilerToolchain).CreateProjectToolchainOptions(settings, projectHandle.DeviceName);
                            // Replaces any existing value with a one-element list holding "True",
                            // the text that bool.ToString gives for true.
                            tcOptions.CommonOptions["avrgcc.common.optimization.RelaxBranches"] = new List<string>() { true.ToString() };

                            projectHandle.SetProperty("ToolchainSettings", tcOptions.ToString(), configName);
                        }
                    }    
                }

            }
            catch (Exception)
            {
                // Any exception inside the loop ends it and only reports a status warning.
                // Configurations written before the failure keep their new settings.
                ATServiceProvider.StatusService.ReportWarning("Could not remove the hardcoded device symbol from project properties");
            }
        }
        /// <summary>
        /// Only supported toolchains reach SetDefaultsToToolchain. A null handle or toolchain name
        /// returns without any action.
        /// </summary>
        public void GccStudioEventsServiceDeviceChangedInProject(DeviceChangedEventArgs e)
        {

            IProjectHandle projectHandle = e.ProjectHandle;
            if (projectHandle != null && projectHandle.ToolchainName != null)
            {
                if (_supportedToolchainNames.Contains(projectHandle.ToolchainName))
                {
                    SetDefaultsToToolchain(projectHandle);
                }
            }
        }
    }
}
