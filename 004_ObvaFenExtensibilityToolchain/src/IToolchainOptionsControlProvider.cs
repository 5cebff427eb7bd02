namespace ObvaFen.Extensibility.Toolchain
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;

    /// <summary>
    /// This interface consists method signatures that are used to create an (WPF) User Control
    /// and interact with it.
    /// 
    /// Note that an instance of this interface is not expected to maintain any data locally because
    /// toolchain option values should remain transient and shared between different phases of the
    /// toolchain. During such a process, the toolchain may create different instances of this very object
    /// and it is important that the instance is not loaded with this information required.
    /// </summary>
    public interface IToolchainOptionsControlProvider
    {
        /// <summary>
        /// Get the user control.
        /// </summary>
        UserControl ToolchainOptionsControl
        {
            // Studio may create several providers for the same options. The control's values
            // should come from Load and be read back through GetToolchainOptionsToSave, not from
            // fields kept on the provider.
            get;
        }

        /// <summary>
        /// This method occurs when the toolchain is in need of parsing some serialized options.
        /// </summary>
        void Load(string projectToolchainOptions, IDictionary<string, string> replacements);

        /// <summary>
        /// This method gets invoked when the user has either made some changes to the existing toolchain options when
        /// editing an existing project or wishes to construct a new toolchain options string from the UI components for
        /// saving (either in-memory/object-internally or serializing.)
        /// </summary>
        string GetToolchainOptionsToSave();

        /// <summary>
        /// Indicate to Studio when one of the values is changed.
        /// </summary>
        event EventHandler<EventArgs> ToolchainPropertyChanged;
    }
}
