namespace Teltarex.AVRStudio.Branding.ASQuickLaunch
{
    /// <summary>
    /// Immutable pair taken from one metadata entry: the text shown and the name of the command to
    /// run.
    /// </summary>
    public class ResultDescriptor
    {
        #region constructor
        /// <summary>
        /// Creates <see cref="ResultDescriptor"/> object
        /// </summary>
        /// <param name="description">Description of the result</param>
        /// <param name="commandName">VS command Name</param>
        public ResultDescriptor(string description, string commandName)
        {
            Description = description;
            CommandName = commandName;
        }
        /// <summary>
        /// Description for the command
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// VS command Name to be executed
        /// </summary>
        public string CommandName { get; private set; }
        #endregion
    }
}
