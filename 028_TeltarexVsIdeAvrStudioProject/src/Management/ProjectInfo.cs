using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Microsoft.VisualStudio.Project;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    /// <summary>
    ///     The IProjectInfo implementation for the Project Management extension point to be used by the
    ///     Compiler Toolchain.
    /// </summary>
    internal class ProjectInfo : IProjectInfo
    {
        private readonly ProjectNode projectNode;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectInfo"/> class.
        /// </summary>
        /// <param name="node">The project node.</param>
        public ProjectInfo(ProjectNode node)
        {
            projectNode = node;
        }

        /// <summary>
        ///     Gets a project property with macros expanded.
        /// </summary>
        /// <param name="propertyId">The property identifier.</param>
        /// <returns>The evaluated, expanded property</returns>
        public string GetEvaluatedProjectProperty(string propertyId)
        {
            // A missing property gives null, which ExpandMacroString passes through unchanged.
            string var = GetUnevaluatedProperty(propertyId);
            return ExpandMacroString(var);
        }

        /// <summary>
        ///     Gets an unevaluated project property with macros left complete.
        /// </summary>
        /// <param name="propertyId">The property identifier.</param>
        /// <returns>The un-evaluated property.</returns>
        public string GetUnevaluatedProperty(string propertyId)
        {
            // The null-conditional operator returns null instead of throwing when the property is
            // not defined.
            return this.projectNode.BuildProject.GetProperty(propertyId)?.UnevaluatedValue;
        }

        /// <summary>
        ///     Sets the project property.
        /// </summary>
        /// <param name="propertyId">The property identifier.</param>
        /// <param name="propertyValue">The property value.</param>
        public void SetProjectProperty(string propertyId, string propertyValue)
        {
            // Sets the property on the in-memory MSBuild project; the project file is written only
            // when the project is saved.
            projectNode.BuildProject.SetProperty(propertyId, propertyValue);
        }

        /// <summary>
        ///     Expands the macro string.
        /// </summary>
        /// <param name="macroString">The macro string.</param>
        /// <returns>
        ///     The macro string would be returned with macro $(.*) notation replaced by the its corresponding value.
        /// </returns>
        public string ExpandMacroString(string macroString)
        {
            // Null is passed through, so callers can tell an undefined property apart from an
            // empty one.
            if (macroString == null)
            {
                return null;
            }

            return projectNode.BuildProject.ExpandString(macroString);
        }
    }
}
