/*
 * Code-behind that fills a text block with one line per installed toolchain as soon as the control
 * is constructed.
 */
using System;
using System.Windows.Controls;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using System.Linq;
using System.Text;

namespace Teltarex.VsIde.AvrStudio.Branding.HelpAbout.InstalledComponentInfo.AvrToolchainInfo
{
    /// <summary>
    /// Interaction logic for AvrToolchainVersionInfoControl.xaml
    /// </summary>
    public partial class AvrToolchainVersionInfoControl : UserControl
    {
        public AvrToolchainVersionInfoControl()
        {
            this.InitializeComponent();
            // Filling runs after InitializeComponent because Gcc8BitVersion exists only once the
            // markup is loaded.
            Initialize();
        }

		public void Initialize()
		{
            var stringBuilder = new StringBuilder();
            // Starting from an empty sequence means a missing toolchain service leaves the text
            // block blank instead of failing.
            var toolchains = Enumerable.Empty<IToolchain>();
            var toolchainService = ATServiceProvider.ToolchainService;
            if (toolchainService != null)
            {
                toolchains = toolchainService.GetAllToolchains();
            }
            foreach (var toolchain in toolchains)
            {
                var info = toolchain.Info;
                // A toolchain shown as X at version 3.4 writes "X Version: 3.4" followed by a line
                // break.
                stringBuilder.Append(string.Format("{0} Version: {1}", info.DisplayName, info.Version));
                stringBuilder.Append(Environment.NewLine);
            }
			Gcc8BitVersion.Text = stringBuilder.ToString();
		}
    }
}
