namespace ObvaFen.Library.Toolchain
{
    using System;

    /// <summary>
    /// Indicates if a toolchain property group's computed output has changed
    /// </summary>
    internal class ToolchainPropertyGroupOutputChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToolchainPropertyGroupOutputChangedEventArgs"/> class.
        /// </summary>
        /// <param name="propertyGroup">The property group.</param>
        internal ToolchainPropertyGroupOutputChangedEventArgs(ToolchainConfigurationPropertyGroup propertyGroup)
        {
            // Private setter: the group is fixed at construction and may be null if the caller
            // passes null; the editor handler dereferences it without a check.
            this.PropertyGroup = propertyGroup;
        }

        /// <summary>
        /// Gets or sets the project property group.
        /// </summary>
        /// <value>The project property group.</value>
        internal ToolchainConfigurationPropertyGroup PropertyGroup { get; private set; }
    }
}
