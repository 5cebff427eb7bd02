using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using ObvaFen.Extensibility.Toolchain;

namespace ObvaFen.Library.Toolchain
{
    /// <summary>
    /// Provides a handle to the user control that is used to interact with the toolchain settings.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = "This class is obsolete.")]
    public class ToolchainOptionsControlProvider : ObvaFen.Extensibility.Toolchain.IToolchainOptionsControlProvider
    {
        /// <summary>
        /// One editor control per provider, created up front so ToolchainOptionsControl is never
        /// null.
        /// </summary>
        private readonly AvrToolchainSettingsEditorControl _settingsControl = null;

        #region Constructors

        /// <summary>
        /// Constructs a <see cref="IToolchainOptionsControlProvider"/> instance for AVR toolchain integration in the IDE.
        /// </summary>
        public ToolchainOptionsControlProvider()
        {
            _settingsControl = new AvrToolchainSettingsEditorControl();
        }

        #endregion

        #region Events

        /// <summary>
        /// Event raised when a Toolchain Options Action is performed by the user.
        /// </summary>
        public event EventHandler<EventArgs> ToolchainPropertyChanged;

        #endregion

        #region IToolchainOptionsControlProvider Members

        /// <summary>
        /// Gets the toolchain options control.
        /// </summary>
        /// <value>The toolchain options control.</value>
        public UserControl ToolchainOptionsControl
        {
            get { return _settingsControl; }
        }

        /// <summary>
        /// Gets or sets a reference to the <see cref="IToolchainOptionsXmlTemplateProvider"/>.
        /// </summary>
        public IToolchainOptionsXmlTemplateProvider TemplateProvider
        {
            get;
            set;
        }

        /// <summary>
        /// Loads the specified project toolchain options.
        /// </summary>
        /// <param name="projectToolchainOptions">The project toolchain options.</param>
        /// <param name="replacements">The fragment that specifies property replacements.</param>
        public void Load(string projectToolchainOptions, System.Collections.Generic.IDictionary<string, string> replacements)
        {
            // Each Load builds fresh data and subscribes to it; the previous data's handler is not
            // removed.
            _settingsControl.ToolchainData = ToolchainDataFactory.CreateFromFragment(TemplateProvider, projectToolchainOptions, replacements);
            _settingsControl.ToolchainData.ToolchainPropertyChanged += new EventHandler<EventArgs>(SettingsControlToolchainPropertyChanged);
            // Settings must be loaded into the control before the computed output is shown, since
            // that output is read from them.
            _settingsControl.LoadToolchainSettings();
            _settingsControl.DisplayPropertyGroupComputedOutput();
        }

        /// <summary>
        /// Gets the XML for the toolchain properties.
        /// </summary>
        /// <returns>An XML string.</returns>
        public string GetToolchainOptionsToSave()
        {
            // Pulls pending edits from the control into the data first; otherwise the XML would
            // miss unsaved UI changes.
            _settingsControl.UpdateToolchainData();
            return _settingsControl.ToolchainData.GetXmlForModifiedProperties();
        }

        private void SettingsControlToolchainPropertyChanged(object sender, EventArgs e)
        {
            // Re-raised with empty EventArgs, so which property changed is not passed on.
            if (ToolchainPropertyChanged != null)
                ToolchainPropertyChanged(sender, new EventArgs());
        }

        /// <summary>
        /// Get/Set F1 keyword of the toolchain.
        /// </summary>
        public string HelpF1Keyword
        {
            // Forwards to the control, so help keyword changes apply to the displayed editor
            // directly.
            get { return _settingsControl.F1Keyword; }
            set { _settingsControl.F1Keyword = value; }
        }
        #endregion
    }
}
