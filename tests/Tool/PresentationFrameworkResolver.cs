// Mono has no PresentationFramework. The status service contract names System.Windows.Window, so
// before a test loads a status service the runtime is given an empty Window type to resolve it, and
// the few other types that the core services name (no WPF application runs); likewise PresentationCore.
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Tests.Tool
{
    internal static class PresentationFrameworkResolver
    {
        private static Assembly standIn;

        // Installed when the test assembly loads, before any test can fail a load of the real one.
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void InstallAtLoad()
        {
            Install();
        }

        public static void Install()
        {
            lock (typeof(PresentationFrameworkResolver))
            {
                if (standIn != null)
                {
                    return;
                }
                var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
                var module = builder.DefineDynamicModule("PresentationFramework");
                module.DefineType("System.Windows.Window", TypeAttributes.Public).CreateType();
                module.DefineType("System.Windows.Markup.IStyleConnector", TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract).CreateType();
                // The base of the views that view models and controllers keep in a field (I/O view).
                module.DefineType("System.Windows.Controls.UserControl", TypeAttributes.Public).CreateType();
                // The message box choices that the store client's message service names.
                foreach (var name in new[] { "MessageBoxButton", "MessageBoxImage", "MessageBoxResult" })
                    module.DefineEnum("System.Windows." + name, TypeAttributes.Public, typeof(int)).CreateType();
                // No WPF application runs here: Application.Current is null.
                var application = module.DefineType("System.Windows.Application", TypeAttributes.Public);
                DefineNullGetter(application, "Current", application, MethodAttributes.Static);
                application.CreateType();
                standIn = builder;
                AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => e.Name.StartsWith("PresentationFramework,") ? standIn : null;
                // Nor PresentationCore: the programming logic's busy cursor names its Cursors (on the dialog, absent here).
                var core = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationCore"), AssemblyBuilderAccess.Run);
                var coreModule = core.DefineDynamicModule("PresentationCore");
                Type cursor = coreModule.DefineType("System.Windows.Input.Cursor", TypeAttributes.Public).CreateType();
                var cursors = coreModule.DefineType("System.Windows.Input.Cursors", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
                DefineNullGetter(cursors, "AppStarting", cursor, MethodAttributes.Static);
                cursors.CreateType();
                AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => e.Name.StartsWith("PresentationCore,") ? core : null;
            }
        }

        private static void DefineNullGetter(TypeBuilder type, string name, Type returnType, MethodAttributes attributes)
        {
            var getter = type.DefineMethod("get_" + name, MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig | attributes, returnType, Type.EmptyTypes);
            var il = getter.GetILGenerator();
            il.Emit(OpCodes.Ldnull);
            il.Emit(OpCodes.Ret);
            type.DefineProperty(name, PropertyAttributes.None, returnType, null).SetGetMethod(getter);
        }
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
