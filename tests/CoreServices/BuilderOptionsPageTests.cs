/*
 * Drives the make options page as the shell would open it. The test registers an extension manager
 * holding one shell utilities package and builds the options object without its shell base. It
 * then hosts the page's window in a form and changes the package list and a checkbox. After each
 * change it checks that the options object and the dependent controls follow. The shared host
 * collects status errors, which must stay empty.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Microsoft.VisualStudio.ExtensionManager;
using Microsoft.VisualStudio.ExtensionManager.Implementation;
using Microsoft.VisualStudio.Shell;
using Teltarex.VsIde.AvrStudio.MakeBuilderService;
using Xunit;

namespace Tests.CoreServices
{
    [Collection("ATServiceProvider")]
    public class BuilderOptionsPageTests : IDisposable
    {
        private readonly CoreHost host = new CoreHost();

        public void Dispose()
        {
            host.Dispose();
        }

        /// <summary>
        /// Searches every descendant; Single throws when the name matches no control or several, so
        /// a renamed control fails the test here.
        /// </summary>
        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        [Fact]
        public void TheGnuMakePageListsTheShellUtilityPackagesAndKeepsTheChoice()
        {
            // A shell utilities package installed as an extension.
            var extensions = new ExtensionManagerService();
            // The expected paths below are built from this install path and the relative path
            // content entry.
            var package = new InstalledExtension(new ExtensionHeader { Identifier = "shellutils.msys", Name = "MSYS" }, "/opt/msys");
            package.Content.Add(new ExtensionContent("ShellUtilitiesPackageName", "MSYS"));
            package.Content.Add(new ExtensionContent("ShellUtilitiesRelativePath", "bin"));
            extensions.Install(package);
            host.Services.AddService(typeof(SVsExtensionManager), extensions);

            // The page's own settings are set up before its shell base, which needs the running shell:
            // outside the shell the page is made without that base.
            var options = (MakeFileBuilderOptions)FormatterServices.GetUninitializedObject(typeof(MakeFileBuilderOptions));
            try
            {
                // Field initializers of the derived class run before its base constructor, so they
                // are in place even when the base throws and the TargetInvocationException is
                // dropped.
                typeof(MakeFileBuilderOptions).GetConstructor(Type.EmptyTypes).Invoke(options, null);
            }
            catch (TargetInvocationException)
            {
            }

            // The shell asks the dialog page for its window when the page is opened.
            var window = (Control)typeof(DialogPage).GetProperty("Window", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(options, null);
            using (var form = new Form())
            {
                form.Controls.Add(window);
                // The checks below run on the shown page, as a user would see it after opening it.
                form.Show();

                var packages = Find<ComboBox>(window, "cmbShellUtilPackages");
                // Two fixed entries come before the one installed package, and a fresh options
                // object selects Default.
                Assert.Equal(new[] { "Custom", "Default", "MSYS" }, packages.Items.Cast<string>());
                Assert.Equal("Default", packages.Text);

                // Index 2 is the installed package: choosing it sets the name and base path on the
                // options and fills in make.exe under that base, leaving browsing off.
                packages.SelectedIndex = 2;
                Assert.Equal("MSYS", options.ShellUtilsPackageName);
                Assert.Equal(System.IO.Path.Combine("/opt/msys", "bin"), options.ShellUtilsBasePath);
                Assert.Equal(System.IO.Path.Combine("/opt/msys", "bin", "make.exe"), Find<TextBox>(window, "textBoxMakePath").Text);
                Assert.False(Find<Button>(window, "bt_ModifyMakePath").Enabled);

                // Custom paths are browsed for; parallel build off turns output sync off.
                packages.SelectedIndex = 0;
                // Index 0 is Custom, which turns browsing for the make path back on.
                Assert.True(Find<Button>(window, "bt_ModifyMakePath").Enabled);
                // Unchecking is written through to the options object and disables the output sync
                // checkbox.
                Find<CheckBox>(window, "chkbx_ParallelExecution").Checked = false;
                Assert.False(options.MakeParallelExecutionOfBuild);
                Assert.False(Find<CheckBox>(window, "chkbx_OutputSync").Enabled);
            }
            // No status error may have been reported at any point above.
            Assert.Empty(host.Errors);
        }
    }
}
