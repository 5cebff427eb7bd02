/*
 * Finds ARM GNU toolchain bin folders and returns them as ToolchainPackage entries. GetPackages
 * first serves a cached list. Otherwise, only for the two ARM GCC toolchain names, it asks the
 * extension manager for enabled extensions with one fixed identifier and builds one package per
 * extension. When the manager or those extensions are unavailable, it falls back to
 * GetPackageListByDefinedHeuristics. Both the extension manager and the cached list are static, so
 * all instances share them, and an instance must be constructed before GetPackages can query
 * extensions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using ObvaFen.Extensibility.Toolchain;
using Microsoft.VisualStudio.ExtensionManager;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC
{
    /// <summary>
    /// Class <c>Locate gcc packages </c>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Reviewed.")]    
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules",
                "SA1126:PrefixCallsCorrectly",
                Justification =
                    "Reviewed. Suppression is OK here."), SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1127:GenericTypeConstraintsMustBeOnOwnLine", Justification = "Reviewed. Suppression is OK here."), SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Reviewed. Suppression is OK here.")]    
    internal class ARMGCCPackagesLocator: IPackagesLocator
    {
        /// <summary>
        /// Fetched again from the global service provider by every constructor call; if the service
        /// is missing it stays null and GetPackages takes the heuristic path.
        /// </summary>
        static IVsExtensionManager extnMgr = null;

        /// <summary>
        /// Shared cache for all instances and all toolchain names, filled at the end of
        /// GetPackages.
        /// </summary>
        static List<ToolchainPackage> _packagelist = null;
            
        public ARMGCCPackagesLocator()
        {
            extnMgr = Package.GetGlobalService(typeof(SVsExtensionManager)) as IVsExtensionManager;
        }

        public  IEnumerable<ToolchainPackage> GetPackages(string toolchainName)
        {
            // Once a non-empty list is cached, it is returned for any toolchainName, including
            // null or an unsupported name, and later extension changes are not picked up.
            if(_packagelist != null && _packagelist.Count() > 0)
            {
                return _packagelist;
            }

            List<ToolchainPackage> packagelist = new List<ToolchainPackage>();
            if(extnMgr != null)
            {
                IEnumerable<IInstalledExtension> extensions  = null;

                if(toolchainName != null)
                {
                    // Both supported names map to the same extension identifier, so C and C++ get
                    // the same package list.
                    if ((toolchainName == "com.Teltarex.ARMGCC.C")
                        || (toolchainName == "com.Teltarex.ARMGCC.CPP"))
                    {
                        extensions = extnMgr.GetEnabledExtensions("com.Teltarex.ARMGCC");
                    }
                    else
                    {
                        // Unknown names return an empty list that is not cached, so the next call
                        // searches again.
                        return packagelist;
                    }
                }
                else
                {
                    return packagelist;
                }

                if(extensions != null && extensions.Any())
                {
                    foreach (IInstalledExtension ext in extensions)
                    {
                        string packageName = "Native";   //default packageName

                        // The package name is the RelativePath of the first content item of type
                        // ToolchainType; an extension without one keeps the name Native.
                        foreach (IExtensionContent extContent in ext.Content)
                        {
                            if (extContent.ContentTypeName != "ToolchainType")
                            {
                                continue;
                            }

                            packageName = extContent.RelativePath;
                            break;
                        }

                        // Each package points at "<InstallPath>/arm-gnu-toolchain/bin" of its
                        // extension.
                        string binPath = System.IO.Path.Combine(ext.InstallPath, "arm-gnu-toolchain", "bin");

                        if("Native" == packageName)
                        {
                            packagelist.Add(new ToolchainPackage(packageName, binPath, true));
                        }
                        else
                        {
                            // Non-Native packages are inserted at the front and Native ones
                            // appended. For example, extensions named Native, X and Y in that
                            // order give the list Y, X, Native.
                            packagelist.Insert(0, new ToolchainPackage(packageName, binPath, true));
                        }
                    }
                }
                else
                {
                    // we havent been able to find the path to the extension.
                    // we will try to heauristically get right folder containing tools

                    packagelist = GetPackageListByDefinedHeuristics();
                }
            }
            else
            {
                packagelist = GetPackageListByDefinedHeuristics();
            }

            // Every path reaching this line yields at least one entry, so the cache check at the
            // top succeeds on the next call.
            _packagelist = packagelist;

            return _packagelist;
        }

        /// <summary>
        /// Tries the arm-gnu-toolchain\bin folder next to the executing assembly first, then a path
        /// built from the AVRSTUDIO_EXE_PATH environment variable.
        /// </summary>
        private List<ToolchainPackage> GetPackageListByDefinedHeuristics()
        {
            List<ToolchainPackage> packagelist = new List<ToolchainPackage>();

            //the Toolchain is same as the assembly folder path
            string ToolchainPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "arm-gnu-toolchain", "bin");

            //However, if the folder "arm-gnu-toolchain\bin" doesnt exist under this, then it should read
            //the env var 


            if(!Directory.Exists(ToolchainPath))
            {
                //find path from environment variable available in IDE, parse it to extract the path
                string reg = System.Environment.GetEnvironmentVariable("AVRSTUDIO_EXE_PATH");
                // The fallback path is used without checking that the folder exists.
                ToolchainPath = System.IO.Path.Combine(new[] { reg, "toolchain", "arm", "arm-gnu-toolchain", "bin" });
            }

            string packageName = "Native";
            // The heuristic result is always exactly one package named Native.
            packagelist.Add(new ToolchainPackage(packageName, ToolchainPath, true));

            return packagelist;
        }
    }
}
