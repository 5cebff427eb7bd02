using System.Collections.Generic;
using System.Linq;
using ConvertAVRtoXC8Wizard.Logger;
using Xunit;

namespace Tests.Importers
{
    public class GccToXC8ConversionTests
    {
        [Fact]
        public void Gcc_options_map_to_xc8_names_or_other_flags_and_the_log_keeps_what_passes_the_verbosity()
        {
            var mapper = new ConvertAVRtoXC8Wizard.Converters.ProjectPropertiesMapper();
            var log = new ConversionLog();
            var logger = new ImportSummaryLogger(LogSeverity.Info);
            logger.RegisterSink(log);
            logger.WriteProjectConversionStart("Blink");

            var symbols = new List<string> { "DEBUG", "F_CPU=8000000UL" };
            ProjectProperty xc8;
            Assert.True(mapper.canAddDirectly("avrgcc.compiler.symbols.DefSymbols", symbols, out xc8));
            Assert.Equal("com.norvador.xc8.compiler.symbols.DefSymbols", xc8.xc8PropertyName);
            Assert.Same(symbols, xc8.avrCompatibleValue);
            logger.Write(new LogEntry(LogSeverity.Info, "Added option: " + xc8.xc8PropertyName));

            Assert.False(mapper.canAddDirectly("avrgcc.compiler.warnings.ExtraWarnings", new List<string> { "True" }, out xc8));
            Assert.Null(xc8.xc8PropertyName);
            Assert.Equal("-Wextra", ConvertAVRtoXC8Wizard.Converters.ProjectPropertiesMapper.missedCompatibleOptions["avrgcc.compiler.warnings.ExtraWarnings"]);
            logger.Write(new LogEntry(LogSeverity.Warning, "skipping option: avrgcc.compiler.optimization.Unknown"));
            logger.Write(new LogEntry(LogSeverity.Trace, "not kept at Info verbosity"));
            logger.WriteProjectConversionEnd(ConversionStatus.SuccessWithErrors);

            var project = log.XmlDom.Root.Element("Project");
            Assert.Equal("SuccessWithErrors", (string)project.Attribute("status"));
            Assert.Equal(new[] { "Info", "Warning" }, project.Elements("LogEntry").Select(e => (string)e.Element("Type")));
        }
    }
}
