using System.Linq;
using System.Reflection;
using Microsoft.VisualStudio.Shell;

namespace Tests
{
    /// <summary>
    /// The shell's global service provider, which the packages ask outside their site; no shell runs here to set it.
    /// </summary>
    internal static class ShellGlobalProvider
    {
        public static readonly FieldInfo Field = typeof(ServiceProvider).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Single(f => f.FieldType == typeof(ServiceProvider));
    }
}
