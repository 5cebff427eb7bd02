/*
 * Hands out action executors: each Get method pairs one kind of action-info object with the
 * executor class that carries it out and returns that executor. Callers reach the methods through
 * the single shared factory object returned by Instance. Every call builds a new executor around
 * the given info, so no executor state is shared between calls or callers. The factory keeps no
 * state of its own besides the cached instance.
 */
namespace Acme.Actions.ActionExecutor
{
    using Acme.Actions.ActionInfo.Add;
    using Acme.Actions.ActionInfo.Backup;
    using Acme.Actions.ActionInfo.Remove;

    using Add;
    using Backup;
    using Remove;

    public class ComponentActionExecutors : IComponentActionExecutors
    {
        /// <summary>
        /// Holds the shared factory; it stays null until Instance is first read.
        /// </summary>
        private static ComponentActionExecutors _instance;

        /// <summary>
        /// Private so that code outside this class can obtain the factory only through Instance.
        /// </summary>
        private ComponentActionExecutors() { }

        /// <summary>
        /// The ?? operator creates the factory on first access and returns that same object on
        /// every later access.
        /// </summary>
        public static ComponentActionExecutors Instance => _instance ?? (_instance = new ComponentActionExecutors());

        /// <summary>
        /// Each getter below only wraps its argument in a new executor; the executor's constructor
        /// receives the info unchanged.
        /// </summary>
        public IComponentActionExecutor GetImportFileExecutor(ImportActionInfo importActionInfo) =>
            new ImportActionExecutor(importActionInfo);

        public IComponentActionExecutor GetIncludeFileExecutor(IncludeActionInfo includeActionInfo) =>
            new IncludeActionExecutor(includeActionInfo);

        public IComponentActionExecutor GetIncludeAllFileExecutor(IncludeAllActionInfo includeAllActionInfo) =>
            new IncludeAllActionExecutor(includeAllActionInfo);

        public IComponentActionExecutor GetRetComponentDotHInfoExecutor(AddRteComponentsDotHInfo addRteComponentsDotHInfo) =>
            new AddRteComponentDotHExecutor(addRteComponentsDotHInfo);

        public IComponentActionExecutor GetRemoveMainFileExecutor(RemoveMainFileActionInfo removeMainFileActionInfo) =>
            new RemoveMainFileActionExecutor(removeMainFileActionInfo);

        public IComponentActionExecutor GetAddLibraryPathActionExecutor(AddLibraryPathActionInfo addLibraryPathActionInfo) =>
            new AddLibraryPathActionExecutor(addLibraryPathActionInfo);

        public IComponentActionExecutor GetAddLibraryFileExecutor(AddLibraryFileActionInfo addLibraryFileActionInfo) =>
            new AddLibraryFileActionExecutor(addLibraryFileActionInfo);

        /// <summary>
        /// This is the only getter that takes more than the action info; projectProperty is passed
        /// straight through to the file copy executor.
        /// </summary>
        public IComponentActionExecutor GetFileCopyActionExecutor(FileCopyActionInfo FileCopyActionInfo, string projectProperty) =>
            new FileCopyActionExecutor(FileCopyActionInfo, projectProperty);

        public IComponentActionExecutor GetRemoveFileExecutor(RemoveFileActionInfo removeFileActionInfo) =>
            new RemoveFileActionExecutor(removeFileActionInfo);

        public IComponentActionExecutor GetRemoveIncludeActionExecutor(RemoveIncludeActionInfo removeIncludeActionInfo) =>
            new RemoveIncludeActionExecutor(removeIncludeActionInfo);

        public IComponentActionExecutor GetRemoveIncludeAllActionExecutor(RemoveIncludeAllActionInfo removeIncludeAllActionInfo) =>
            new RemoveIncludeAllActionExecutor(removeIncludeAllActionInfo);

        public IComponentActionExecutor GetRemoveLibraryFileActionExecutor(RemoveLibraryFileActionInfo removeLibraryFileActionInfo) =>
            new RemoveLibraryFileActionExecutor(removeLibraryFileActionInfo);

        public IComponentActionExecutor GetRemoveLibraryPathActionExecutor(RemoveLibrarySearchPathActionInfo removeLibrarySearchPathActionInfo) =>
            new RemoveLibrarySearchPathActionExecutor(removeLibrarySearchPathActionInfo);

        public IComponentActionExecutor GetBackUpActionExecutor(BackUpActionInfo backUpActionInfo) =>
            new BackupActionExecutor(backUpActionInfo);

        public IComponentActionExecutor GetUseNewlibNanoActionExecutor(UseNewlibActionInfo useNewlibActionInfo) =>
            new UseNewlibNanoActionExecutor(useNewlibActionInfo);
        /// <summary>
        /// Wraps the float-support info, passed in under the parameter name useNewlibActionInfo, in
        /// its own executor.
        /// </summary>
        public IComponentActionExecutor GetAddFloatSupportActionExecutor(AddFloatSupportActionInfo useNewlibActionInfo) =>
           new AddFloatSupportActionExecutor(useNewlibActionInfo);

        /// <summary>
        /// Internal, so only code in this assembly can obtain the toolchain-settings import
        /// executor.
        /// </summary>
        internal IComponentActionExecutor GetImportToolchainSettingsExecutor(ImportToolchainSettingsActionInfo importToolchainSettingsActionInfo) =>
            new ImportToolchainSettingsActionExecutor(importToolchainSettingsActionInfo);
    }
}
