// What the project wizards record about a new project.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using EnvDTE;
using ObvaFen.Services;

namespace Teltarex.AVRStudio.Branding.UsageExperiencePackage
{
    public static class MetricHelpers
    {
        /// <summary>
        /// An anonymous id of this machine: a hash of its name, the same on every call.
        /// </summary>
        public static string GetMachineId()
        {
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName.ToUpperInvariant()))).ToString();
            }
        }

        /// <summary>
        /// Records a "project-create" event with the project's device, language and toolchain. Without
        /// a service, or for a project that is not one of the studio's, nothing is recorded.
        /// </summary>
        public static Task SendMetricAsync(Project project, IMetricService metricService)
        {
            var handle = project == null ? null : project.Object as IProjectHandle;
            if (metricService == null || handle == null)
            {
                return Task.FromResult(0);
            }
            return metricService.LogAsync("project-create", new Dictionary<string, string>
            {
                { "device", handle.DeviceName },
                { "language", handle.Language.ToString() },
                { "toolchain", handle.ToolchainName },
                { "id", GetMachineId() }
            });
        }
    }
}
