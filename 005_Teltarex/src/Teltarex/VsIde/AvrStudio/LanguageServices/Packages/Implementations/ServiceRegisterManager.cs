/*
 * Wires up the comment Task List when the package starts. It initializes solution events and, only
 * if the option is on, background file analysis. It then builds the task provider, the token
 * manager and the listeners that all feed one shared TaskListManager, and finally preloads the
 * provider's list.
 */
using System;
using ObvaFen.LanguageServices;
using Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Implementations.TaskList;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Implementations
{
    public static class ServiceRegisterManager
    {
        public static bool RegisterTaskProvider(IServiceProvider provider, ref AvrTaskProvider taskProvider, ServiceProvidersOptionPage options)
        {
            // Initialize this first because these may be used by taskprovider related stuff.
            InternalServices.SolutionEventsDispatcher.Instance.Initialize();
            if (options.RunNativeFileAnalysis)
            {
                InternalServices.BackgroundFileAnalyzer.Initialize();
            }

            // The new provider is written through the ref parameter, so the caller's field holds
            // it once this returns.
            taskProvider = new AvrTaskProvider(provider);
            CommentTaskTokensManager.Instance.Initialize(taskProvider);

            var taskListManager = new TaskListManager(taskProvider);
            var editorListener = new EditorListener(taskListManager);

            // The listeners are not stored in variables; they stay reachable through the static or
            // singleton events they subscribe to in their constructors.
            new ProjectListener(taskListManager);

            new CommentConfigurationListener(taskListManager);
            // Preload task provider list.
            taskProvider.GetTaskList();
            return true;
        }
    }
}
