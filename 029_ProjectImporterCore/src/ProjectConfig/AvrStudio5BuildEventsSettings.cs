/*
 * Carries the pre-build and post-build event commands in read-only fields. Both are set once, in
 * the constructor.
 */
namespace ProjectImporter.Core.ProjectConfig
{
    public class AvrStudio5BuildEventsSettings
    {
        public readonly string PreBuildEventCommand;
        public readonly string PostBuildEventCommand;

        public AvrStudio5BuildEventsSettings(string preBuildEventCommand, string postBuildEventCommand)
        {
            this.PreBuildEventCommand = preBuildEventCommand;
            this.PostBuildEventCommand = postBuildEventCommand;
        }
    }
}
