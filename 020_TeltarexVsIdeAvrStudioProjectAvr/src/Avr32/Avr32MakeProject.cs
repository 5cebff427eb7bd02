/*
 * Wraps a make-based AVR32 project, which has no managed build configurations, and records an
 * import metric when constructed.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse;
using ProjectImport.Core.Framework;
using Teltarex.AVRStudio.Branding.UsageExperiencePackage;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32
{
    public class Avr32MakeProject : AVR32Project
    {
        public Avr32MakeProject(EclipseProject project, ConversionSettings conversionSettings) : base(project)
        {
            // Runs after the base constructor has copied the Eclipse data.
            Log();
        }

        protected override void Log()
        {
            var service = ATServiceProvider.GetService<SMetricService, IMetricService>();
            // The null-conditional call skips logging when no metric service is found, and the
            // returned task is not awaited.
            service?.LogAsync("project-import", new Dictionary<string, string>
            {
                { "build_type", this.BuildType.ToString() },
                { "type", "avr32project" },
                { "id", MetricHelpers.GetMachineId() }
            });
        }

        public override BuildType BuildType => BuildType.Make;

        public override IEnumerable<ManagedBuildConfiguration> GetBuildConfigurations()
        {
            // Any read of ActiveConfiguration, DeviceName, IsDeviceSupported or Language on this
            // type reaches here and throws.
            throw new NotSupportedException();
        }
    }
}
