/*
 * Fills a template replacement dictionary with general entries for the current date and user name,
 * and with a header name derived from the $rootname$ entry.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
    public static class TempateParameterReplacementManager
    {
        #region Methods

        public static void AddGeneralInfo(IDictionary<string, string> replacementsDictionary)
        {
            // Add throws if $date$ or $user$ is already present, so call this once per dictionary.
            replacementsDictionary.Add("$date$", DateTime.Now.ToString("G", System.Globalization.CultureInfo.CurrentCulture));
            replacementsDictionary.Add("$user$", Environment.UserName);
        }

        public static void AddHeaderInfoItemTemplate(IDictionary<string, string> replacementsDictionary)
        {
            // For example, a $rootname$ of "uart.h" gives "uart", stored as "UART"; a missing
            // $rootname$ key throws KeyNotFoundException.
            var templateHeaderFileName = Path.GetFileNameWithoutExtension(replacementsDictionary["$rootname$"]);
            if (templateHeaderFileName != null)
            {
                replacementsDictionary["$HeaderFileName$"] = templateHeaderFileName.ToUpper();
            }
        }

        #endregion
    }
}
