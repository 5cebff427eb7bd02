// Mono has no PresentationFramework: to the stand-in that Tests.Tool.PresentationFrameworkResolver gives the
// runtime, the converters' interface and the info panels' element type are added.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Tests.Tool;

namespace Tests.Shell
{
    /// <summary>
    /// Extends the dynamic PresentationFramework assembly with an IValueConverter interface, which
    /// declares Convert and ConvertBack, and with an empty public FrameworkElement class.
    /// </summary>
    internal static class WpfStandIn
    {
        public static void Install()
        {
            // The resolver has to run first: it creates the AssemblyBuilder looked up below, and
            // First throws if that assembly is absent.
            PresentationFrameworkResolver.Install();
            // The lock and the existence check together make repeated or concurrent calls define
            // the types only once; later calls return at the check.
            lock (typeof(WpfStandIn))
            {
                var framework = AppDomain.CurrentDomain.GetAssemblies().OfType<AssemblyBuilder>().First(a => a.GetName().Name == "PresentationFramework");
                if (framework.GetType("System.Windows.Data.IValueConverter") != null)
                {
                    return;
                }
                var module = framework.GetDynamicModule("PresentationFramework");
                var converter = module.DefineType("System.Windows.Data.IValueConverter", TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract);
                foreach (var name in new[] { "Convert", "ConvertBack" })
                {
                    // Each method has the shape object (object, Type, object, CultureInfo),
                    // abstract and virtual in a new slot, as an interface method must be.
                    converter.DefineMethod(name, MethodAttributes.Public | MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.NewSlot,
                        typeof(object), new[] { typeof(object), typeof(Type), typeof(object), typeof(CultureInfo) });
                }
                converter.CreateType();
                module.DefineType("System.Windows.FrameworkElement", TypeAttributes.Public).CreateType();
            }
        }
    }
}
