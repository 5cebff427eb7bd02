/*
 * Routes hyperlink clicks from a kit page by URI scheme. Web links go to the shell, while the
 * custom schemes open the example wizard, an F1 help topic, the ADV launcher or a start-page
 * project action. Every call ends by marking the request handled, so the hyperlink never tries to
 * navigate by itself.
 */
using System.Windows.Navigation;
using System.Web;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using ObvaFen.Services;
using Microsoft.VisualStudio.VSHelp;

namespace Teltarex.PelmeVik
{
    internal class NavigateHandler
    {

        public static void HandleNavigateRequest(object sender, RequestNavigateEventArgs e, KitPage p)
        {
            // Only http and https go to the shell's default handler. Any other scheme that is not
            // listed below is ignored.
            if (e.Uri.Scheme == "http" || e.Uri.Scheme == "https")
            {

                var psi = new ProcessStartInfo(e.Uri.ToString());
                Process.Start(psi);
            }
            else if (e.Uri.Scheme == "asf")
            {
                var nvc = HttpUtility.ParseQueryString(e.Uri.Query);
                var target = nvc.Get("q");
                var asfHelper = new AsfHelper();
                asfHelper.LaunchExampleWizard(target);
            }
            else if (e.Uri.Scheme == "help")
            {
                if (e.Uri.Host == "f1")
                {
                    var help = ATServiceProvider.GetService<SVsHelp, Help>();
                    help?.DisplayTopicFromF1Keyword(e.Uri.Query.Replace("?", ""));
                }
            }
            else if (e.Uri.Scheme == "adv")
            {
                var advHelper = new AdvHelper();
                advHelper.LaunchADVNoArgs();
            }
            else if (e.Uri.Scheme == "start-examples")
            {
                // The three start schemes share one shape: the q query value is the identifier
                // passed to the matching StartHelper call.
                var nvc = HttpUtility.ParseQueryString(e.Uri.Query);
                var id = nvc.Get("q");
                StartHelper.LaunchBoardExamples(id);
            }
            else if (e.Uri.Scheme == "start-board")
            {
                var nvc = HttpUtility.ParseQueryString(e.Uri.Query);
                var id = nvc.Get("q");
                StartHelper.LaunchNewBoardProject(id);
            }
            else if (e.Uri.Scheme == "start-device")
            {
                var nvc = HttpUtility.ParseQueryString(e.Uri.Query);
                var id = nvc.Get("q");
                StartHelper.LaunchNewDeviceProject(id);
            }
            e.Handled = true;
        }


    }
}
