/*
 * A minimal MSBuild engine for running a task outside a build. Errors, warnings and messages are
 * each kept in their own list in arrival order, and only those three kinds are also raised to
 * handlers subscribed to the matching IEventSource events. Custom events are recorded as messages
 * only. The other event-source events are declared but never raised.
 */
using System.Collections;
using System.Collections.Generic;
using Microsoft.Build.Framework;

namespace Tests.ProjectTypes
{
    /// <summary>
    /// MSBuild's part for a task: it takes the task's messages, warnings and errors, and raises them
    /// to the loggers that are initialized on it.
    /// </summary>
    internal sealed class BuildEngine : IBuildEngine, IEventSource
    {
        /// <summary>
        /// Each list holds only the Message text, in arrival order, so tests can count or search
        /// it.
        /// </summary>
        public readonly List<string> Errors = new List<string>();
        public readonly List<string> Warnings = new List<string>();
        public readonly List<string> Messages = new List<string>();

        public event BuildMessageEventHandler MessageRaised;
        public event BuildErrorEventHandler ErrorRaised;
        public event BuildWarningEventHandler WarningRaised;
        public event BuildStartedEventHandler BuildStarted;
        public event BuildFinishedEventHandler BuildFinished;
        public event ProjectStartedEventHandler ProjectStarted;
        public event ProjectFinishedEventHandler ProjectFinished;
        public event TargetStartedEventHandler TargetStarted;
        public event TargetFinishedEventHandler TargetFinished;
        public event TaskStartedEventHandler TaskStarted;
        public event TaskFinishedEventHandler TaskFinished;
        public event CustomBuildEventHandler CustomEventRaised;
        public event BuildStatusEventHandler StatusEventRaised;
        public event AnyEventHandler AnyEventRaised;

        /// <summary>
        /// The error is recorded before ErrorRaised is invoked, and the null check skips raising
        /// when no logger is attached.
        /// </summary>
        public void LogErrorEvent(BuildErrorEventArgs e) { Errors.Add(e.Message); ErrorRaised?.Invoke(this, e); }
        public void LogWarningEvent(BuildWarningEventArgs e) { Warnings.Add(e.Message); WarningRaised?.Invoke(this, e); }
        public void LogMessageEvent(BuildMessageEventArgs e) { Messages.Add(e.Message); MessageRaised?.Invoke(this, e); }
        /// <summary>
        /// Custom events go into Messages and are not raised to any handler.
        /// </summary>
        public void LogCustomEvent(CustomBuildEventArgs e) => Messages.Add(e.Message);
        /// <summary>
        /// Nested project builds are not supported, and every request reports failure.
        /// </summary>
        public bool BuildProjectFile(string projectFileName, string[] targetNames, IDictionary globalProperties, IDictionary targetOutputs) => false;
        /// <summary>
        /// ContinueOnError is false, so the task treats its logged errors as failures.
        /// </summary>
        public bool ContinueOnError => false;
        public int LineNumberOfTaskNode => 0;
        public int ColumnNumberOfTaskNode => 0;
        /// <summary>
        /// Every event refers to the same fixed project file, with no line or column.
        /// </summary>
        public string ProjectFileOfTaskNode => "app.cproj";
    }
}
