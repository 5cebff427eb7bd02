/*
 * Checks the wizard's template replacements: general entries for the user and date, and a header
 * name derived from the $rootname$ entry already in the dictionary.
 */
using System;
using System.Collections.Generic;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;
using Xunit;

namespace Tests.ProjectSystem
{
    public class TemplateParameterTests
    {
        [Fact]
        public void AddsTheDateTheUserAndTheHeaderName()
        {
            var replacements = new Dictionary<string, string> { { "$rootname$", "uart.h" } };
            // This adds $user$ and $date$ to the dictionary it is given.
            TempateParameterReplacementManager.AddGeneralInfo(replacements);
            // This reads $rootname$ "uart.h" and stores the name without its extension,
            // upper-cased, as "UART".
            TempateParameterReplacementManager.AddHeaderInfoItemTemplate(replacements);

            Assert.Equal(Environment.UserName, replacements["$user$"]);
            // The date has to parse with DateTime.Parse and lie within a minute of now.
            Assert.True(DateTime.Now - DateTime.Parse(replacements["$date$"]) < TimeSpan.FromMinutes(1));
            Assert.Equal("UART", replacements["$HeaderFileName$"]);
            // Without $rootname$ the dictionary lookup fails with KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => TempateParameterReplacementManager.AddHeaderInfoItemTemplate(new Dictionary<string, string>()));
        }
    }
}
