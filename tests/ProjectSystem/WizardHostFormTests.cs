/*
 * Drives the AVR project wizard's host form through a GenericWizard with stub pages. Each page
 * raises its navigation event as a user click would, and the test then checks which page loaded,
 * page visibility and the form's DialogResult. The constructor installs a resolver and an empty
 * ServiceContainer as the shared service provider, and Dispose clears the provider. The cancel
 * predicate reads a local flag, and the finish callback stores the state it is given.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.Extensions;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
using Xunit;

namespace Tests.ProjectSystem
{
    [Collection("ATServiceProvider")]
    public class WizardHostFormTests : IDisposable
    {
        // The wizard runs inside the studio, whose service provider answers the pages' requests.
        public WizardHostFormTests()
        {
            // The resolver is installed before any form is built.
            Tests.Tool.PresentationFrameworkResolver.Install();
            // An empty container answers the pages' service requests with null instead of reaching
            // a studio.
            ATServiceProvider.SetServiceProvider(new ServiceContainer());
        }

        public void Dispose()
        {
            // Clearing the provider leaves the shared slot unset for the next test in the
            // collection.
            ATServiceProvider.SetServiceProvider(null);
        }

        [Fact]
        public void StepsThroughThePagesAndFinishesOrCancels()
        {
            var first = new Page("Device Selection");
            var second = new Page("Summary");
            var state = new AvrWizardState();
            AvrWizardState finished = null;
            bool allowCancel = false;
            // The cancel predicate returns whatever allowCancel holds at the moment of the call,
            // so later changes to the flag alter how Cancel behaves.
            var wizard = new GenericWizard(new List<IAvrWizardPage<AvrWizardState>> { first, second }, state, "New Project",
                s => allowCancel, s => finished = s);

            using (var form = new AvrProjectWizardHostForm<AvrWizardState> { Wizard = wizard })
            {
                form.Show();
                // Pumping messages after Show lets the form initialize and load the first page,
                // which gives one load and the shared state object.
                Application.DoEvents();
                Assert.Equal("New Project", form.Title);
                Assert.Same(state, first.State);
                Assert.Equal(1, first.Loads);

                // Back on the first page goes nowhere; Next leaves it when the page lets it go.
                first.Navigate(NavigationCode.Previous);
                // TryLeavePage returns CanLeave, so false here keeps the wizard on the first page.
                first.CanLeave = false;
                first.Navigate(NavigationCode.Next);
                Assert.Equal(0, second.Loads);
                first.CanLeave = true;
                first.Navigate(NavigationCode.Next);
                Assert.Equal(1, second.Loads);
                // Leaving a page hides it.
                Assert.False(first.Visible);

                second.Navigate(NavigationCode.Previous);
                // Going back loads the first page again, so its load count rises to 2.
                Assert.Equal(2, first.Loads);
                first.Navigate(NavigationCode.Next);

                // The wizard's cancel handler decides whether Cancel closes the form.
                second.Navigate(NavigationCode.Cancel);
                // allowCancel is false, so the form keeps DialogResult.None and stays open.
                Assert.Equal(DialogResult.None, form.DialogResult);

                // Next on the last page falls back to Finish.
                second.Navigate(NavigationCode.Next);
                // Finish hands the same state object to the finish callback and closes the form
                // with OK.
                Assert.Same(state, finished);
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }

            // A second form reuses the wizard, with its page list replaced by one page.
            using (var form = new AvrProjectWizardHostForm<AvrWizardState> { Wizard = wizard })
            {
                var page = new Page("Only");
                wizard.Pages.Clear();
                wizard.Pages.Add(page);
                form.Show();
                // The flag is set before Cancel, so this time the predicate lets the form close
                // with DialogResult.Cancel.
                allowCancel = true;
                page.Navigate(NavigationCode.Cancel);
                Assert.Equal(DialogResult.Cancel, form.DialogResult);
            }
        }

        /// <summary>
        /// A stub page that counts its loads, blocks leaving while CanLeave is false, and raises
        /// navigation requests when the test asks.
        /// </summary>
        private class Page : UserControl, IAvrWizardPage<AvrWizardState>
        {
            private readonly string title;

            public Page(string title)
            {
                this.title = title;
            }

            public bool CanLeave = true;
            public int Loads;

            /// <summary>
            /// This raises the page's own navigation event, so it needs the host form to have
            /// subscribed first. DoEvents then processes whatever the form posted in response.
            /// </summary>
            public void Navigate(NavigationCode code)
            {
                WizardNavigatePage(this, new WizardPageNavigationEventArgs(code));
                Application.DoEvents();
            }

            public AvrWizardState State { get; set; }
            public WizardPageCustomizer WizardPageCustomizer { get; set; }
            /// <summary>
            /// These status events are never raised by the stub.
            /// </summary>
            public event EventHandler<WizardFinishAllowedStatusChangedEventArgs> WizardFinishAllowedStatusChanged;
            public event EventHandler<WizardNextAllowedStatusChangedEventArgs> WizardNextAllowedStatusChanged;
            public event EventHandler<WizardPreviousAllowedStatusChangedEventArgs> WizardPreviousAllowedStatusChanged;
            public event WizardPageBackgroundOperationStatusChangedEventHandler WizardPageBackgroupOperationStatusChanged;
            public event EventHandler<WizardPageNavigationEventArgs> WizardNavigatePage;
            public void Initialize(AvrWizardState state) { State = state; }
            /// <summary>
            /// The customizer carries the title, which is how "New Project" and the page names
            /// reach the form.
            /// </summary>
            public WizardPageCustomizer GetWizardPageCustomizer() { return new WizardPageCustomizer(title); }
            public void LoadPage() { Loads++; }
            public void RefreshPage() { }
            /// <summary>
            /// No reason is given when leaving is refused.
            /// </summary>
            public bool TryLeavePage(out string reason) { reason = null; return CanLeave; }
            public void SetFocusToDefaultControl() { }
        }
    }
}
