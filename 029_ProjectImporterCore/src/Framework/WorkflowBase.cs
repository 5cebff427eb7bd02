/*
 * Runs two ordered lists of delegates: project-wide actions once each, then every
 * per-configuration action once for each configuration name. Subclasses fill the lists through the
 * Queue methods and SetConfigNames. Execute then raises before and after events around each phase,
 * started and completed events for each activity with a running number, and a final completed
 * event. Activity names in these events come from each method's Description attribute. An
 * exception from any activity is wrapped and rethrown, which ends Execute with no further
 * activities or events.
 */
using System.ComponentModel;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ProjectImporter.Core.Framework
{
    /// <summary>
    /// Workflow definition
    /// </summary>
    internal abstract class WorkflowBase : IWorkflow
    {
        #region Fields

        /// <summary>
        /// Actions run in list order, which is the order in which they were first queued.
        /// </summary>
        protected List<Action> ConfigurationIndependentProjectActions;
        protected List<Action<string>> ConfigurationDependentProjectActions;

        /// <summary>
        /// all the configurations available in the project
        /// </summary>
        protected IEnumerable<string> ConfigNames;

        /// <summary>
        /// Returns the activity count.
        /// </summary>
        public abstract int GetActivityCount();

        internal event EventHandler OnBeforeConfigurationIndependentActivities;

        internal event EventHandler OnAfterConfigurationIndependentActivities;

        internal event EventHandler OnBeforeConfigurationDependentActivities;

        internal event EventHandler OnAfterConfigurationDependentActivities;

        internal event System.EventHandler<ActivityEventArgs> OnActivityStarted;

        internal event System.EventHandler<ActivityEventArgs> OnActivityCompleted;

        internal event EventHandler OnWorkflowCompleted;

        #endregion

        #region Constructors

        protected WorkflowBase()
        {
            // Starts empty, so per-configuration actions are skipped and Count() gives 0 until
            // SetConfigNames is called.
            ConfigNames = Enumerable.Empty<string>();

            // all the actions (method calls) that are independent of project configurations
            // Therefore, these actions shall be called only once per project
            ConfigurationIndependentProjectActions = new List<Action>();
            // all the actions that need to be executed on each project configuration
            ConfigurationDependentProjectActions = new List<Action<string>>();
        }

        #endregion

        #region Method
        /// <summary>
        /// Runs the activities in the work flow.
        /// </summary>
        public void Execute()
        {
            Raise(OnBeforeConfigurationIndependentActivities);
            RunConfigurationIndependentActions();
            Raise(OnAfterConfigurationIndependentActivities);

            Raise(OnBeforeConfigurationDependentActivities);

            RunConfigurationDependentActions();

            // Not reached if any activity throws, so handlers here only ever see a workflow that
            // finished every activity.
            Raise(OnAfterConfigurationDependentActivities);

            Raise(OnWorkflowCompleted);
        }

        private void RaiseOnActivityCompleted(string activityName, int currentActivityNumber)
        {
            if (OnActivityCompleted != null)
            {
                OnActivityCompleted(this, new ActivityEventArgs(activityName, currentActivityNumber));
            }
        }

        private void RaiseOnActivityStarted(string activityName, int currentActivityNumber)
        {
            if (OnActivityStarted != null)
            {
                OnActivityStarted(this, new ActivityEventArgs(activityName, currentActivityNumber));
            }
        }

        private void RunConfigurationDependentActions()
        {
            IEnumerable<string> configNames = GetConfigNames();

            // Numbering continues from the project-wide phase. With 4 project-wide actions, 2
            // dependent actions and configurations Debug and Release, Debug's activities are
            // numbered 5 and 6 and Release's 7 and 8.
            int currentActivityNumber = ConfigurationIndependentProjectActions.Count;

            // Configurations form the outer loop, so all actions finish for one configuration
            // before the next configuration begins.
            foreach (string config in configNames)
            {
                foreach (Action<string> action in ConfigurationDependentProjectActions)
                {
                    string activityName = GetDescription(action.Method);
                    RaiseOnActivityStarted(string.Format("{0} [Configuration {1}]", activityName, config),
                                           ++currentActivityNumber);
                    try
                    {
                        action(config);
                        RaiseOnActivityCompleted(string.Format("{0} [Configuration {1}]", activityName, config),
                                                 currentActivityNumber);
                    }
                    catch (Exception e)
                    {
                        // The wrapped message names the activity but not the configuration. The
                        // original exception is kept as InnerException, and no completed event is
                        // raised for the failing activity.
                        throw new Exception(string.Format("Project Import Failed : {0} [Activity : {1}]", e.Message, activityName), e);
                    }
                }
            }
        }

        private void RunConfigurationIndependentActions()
        {
            // Pre-incremented below, so the first activity is numbered 1 and the last equals the
            // list count.
            int currentActivityNumber = 0;
            foreach (Action action in ConfigurationIndependentProjectActions)
            {
                string activityName = GetDescription(action.Method);
                RaiseOnActivityStarted(activityName, ++currentActivityNumber);

                try
                {
                    action();
                    RaiseOnActivityCompleted(activityName, currentActivityNumber);
                }
                catch (Exception e)
                {
                    throw new Exception(string.Format("Project Import Failed : {0} [Activity : {1}]", e.Message, activityName), e);
                }
            }
        }

        private string GetDescription(MethodInfo method)
        {
            // Passing true also searches inherited attributes. A method without a Description
            // yields an empty name rather than null.
            object attribute = method.GetCustomAttributes(typeof(DescriptionAttribute), true).FirstOrDefault();
            if (attribute == null)
                return string.Empty;
            else
                return ((DescriptionAttribute)attribute).Description;
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private IEnumerable<string> GetConfigNames()
        {
            return ConfigNames;
        }

        /// <summary>
        /// Queues the configuration dependent activity.
        /// </summary>
        /// <param name="action">The action.</param>
        public void QueueConfigurationDependentActivity(Action<string> action)
        {
            List<Action<string>> activities = ConfigurationDependentProjectActions;

            // Delegate equality compares target and method, so queuing the same method of the same
            // object twice keeps a single entry at its first position.
            if (!activities.Contains(action))
            {
                activities.Add(action);
            }
        }

        /// <summary>
        /// Queues the configuration independent activity.
        /// </summary>
        /// <param name="action">The action.</param>
        public void QueueConfigurationIndependentActivity(Action action)
        {
            List<Action> activities = ConfigurationIndependentProjectActions;

            if (!activities.Contains(action))
            {
                activities.Add(action);
            }
        }

        /// <summary>
        /// Sets the configuration names.
        /// </summary>
        /// <param name="configNames">The configuration names.</param>
        public void SetConfigNames(IEnumerable<string> configNames)
        {
            // The sequence is stored by reference and enumerated again on each Execute and by
            // Count() in GetActivityCount.
            ConfigNames = configNames;
        }

        #endregion
    }

    /// <summary>
    /// Event arg for passing the number of activities of a workflow
    /// </summary>
    public class WorkflowStartedEventArgs : EventArgs
    {
        public readonly int ActivitesCount;

        public WorkflowStartedEventArgs(int activitesCount)
        {
            ActivitesCount = activitesCount;
        }
    }
}
