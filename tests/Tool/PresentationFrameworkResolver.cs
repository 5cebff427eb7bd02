// Mono has no PresentationFramework. The status service contract names System.Windows.Window, so
// before a test loads a status service the runtime is given an empty Window type to resolve it.
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Tests.Tool
{
    internal static class PresentationFrameworkResolver
    {
        private static Assembly standIn;

        public static void Install()
        {
            lock (typeof(PresentationFrameworkResolver))
            {
                if (standIn != null)
                {
                    return;
                }
                var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
                builder.DefineDynamicModule("PresentationFramework").DefineType("System.Windows.Window", TypeAttributes.Public).CreateType();
                standIn = builder;
                AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => e.Name.StartsWith("PresentationFramework,") ? standIn : null;
            }
        }
    }
}
