/*
 * Filters build events before they reach the IDE output pane. Events whose sender is not MSBuild
 * are first offered to the ProcessBuildMessage hook, and a true result consumes them. Events not
 * consumed are forwarded to the base queue only if their message is non-empty and is not MSBuild
 * housekeeping text.
 */
using Microsoft.Build.Framework;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx
{
    /// <summary>
    /// Entries in the skip list match as case-insensitive substrings, and only for events sent by
    /// MSBuild.
    /// </summary>
    public class IDEBuildLoggerEx : IDEBuildLogger
    {
        // Build information that should not be included to the build messages output
        private readonly List<string> _skippedOutputMessages = new List<string> 
        { 
            "Building with tools version", 
            "Project file contains ToolsVersion=", 
            "Task Parameter:"
        };

        public IDEBuildLoggerEx(IVsOutputWindowPane output, TaskProvider taskProvider, IVsHierarchy hierarchy) : base(output, taskProvider, hierarchy)
        {
        }

        protected override void QueueOutputEvent(MessageImportance importance, BuildEventArgs buildEvent)
        {

            var processed = false;
            // MSBuild's own events bypass the hook and go straight to the skip filter.
            if (!IsBuildEventFromMsBuild(buildEvent))
            {
                processed = ProcessBuildMessage(buildEvent);
            }

            // The empty-message test must run before SkipEvent, which calls IndexOf on Message and
            // would throw on null.
            if (!processed && !string.IsNullOrEmpty(buildEvent.Message) && !SkipEvent(buildEvent))
            {
                base.QueueOutputEvent(importance, buildEvent);
            }
        }

        /// <summary>
        /// Extension point for subclasses; returning true suppresses default output. This base
        /// version consumes nothing.
        /// </summary>
        protected virtual bool ProcessBuildMessage(BuildEventArgs buildEventArgs)
        {
            return false;
        }

        private static bool IsBuildEventFromMsBuild(BuildEventArgs buildEvent)
        {
            // The sender name is compared case-insensitively, so "msbuild" also matches; a null
            // sender name never matches.
            return string.Equals(buildEvent.SenderName, "MSBuild", System.StringComparison.OrdinalIgnoreCase);
        }

        private bool SkipEvent(BuildEventArgs buildEvent)
        {
            if (IsBuildEventFromMsBuild(buildEvent))
            {
                // For example, an MSBuild message "Task Parameter:Sources=main.c" contains "Task
                // Parameter:" and is dropped.
                if (_skippedOutputMessages.Any(msg => buildEvent.Message.IndexOf(msg, System.StringComparison.InvariantCultureIgnoreCase) >= 0))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
