/*
 * Checks for an open solution before an import. When one holding at least one project is open, the
 * user is asked to confirm; Yes saves and closes it, No stops the import.
 */
using EnvDTE;
using System.Windows.Forms;

namespace ProjectImporter.Core
{
    public class Prerequisite
    {
        public static bool VerifyIfSolutionExistAndNeedToContinue()
        {
            DTE dte = ObvaFen.Utilities.Shell.ShellServices.DTE();
            if (dte != null &&
                dte.Solution != null &&
                dte.Solution.Count >= 1)
            {
                if (MessageBox.Show("The current solution would be saved and closed. Would you like to continue ?", "Save and close current solution", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == DialogResult.No)
                {
                    return false;
                }

                // Close(true) saves the solution before closing it, so unsaved changes are kept.
                dte.Solution.Close(true);
            }
            return true;
        }
    }
}
