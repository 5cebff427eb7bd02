using System;
using System.Collections.Generic;

namespace ProjectImporter.Core.Framework
{
    //Design to encapsulate the execution of multiple operations as a work Unit.
    //Each work unit shall have pre and post actions and a set of actions.
    internal interface IWorkflow
    {
        /// <summary>
        /// Executes the set of activites in a work unit.
        /// </summary>
        void Execute();

        /// <summary>
        /// Adds an activity to the list of the activites that are common across
        /// all the configurations of the project
        /// </summary>
        /// <param name="action"></param>
        void QueueConfigurationIndependentActivity(Action action);

        /// <summary>
        /// Adds an activity to the list of the activites that needs to be executed per configuration
        /// </summary>
        /// <param name="action"></param>
        void QueueConfigurationDependentActivity(Action<string> action);

        /// <summary>
        /// Sets the configurations available in the project
        /// </summary>
        /// <param name="configNames">list of configurations</param>
        void SetConfigNames(IEnumerable<string> configNames);

        /// <summary>
        /// Gets the number of ativites in the entire workflow
        /// </summary>
        int GetActivityCount();
    }
}
