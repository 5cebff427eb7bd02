namespace Teltarex.VsIde.AvrStudio.ToolchainProvider
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Runtime.InteropServices;
    using global::ObvaFen.Extensibility.Toolchain;
    using global::ObvaFen.Internal;
    using global::ObvaFen.Services;
    using Microsoft.VisualStudio.ComponentModelHost;

    /// <summary>
    /// Implementation of toolchain service as defined in the public interface
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]        
    internal sealed class ToolchainService : SToolchainService, IToolchainService
    {
        #region variables

        /// <summary>
        /// The container that hosts the toolchain factories
        /// </summary>
        private IEnumerable<IToolchainFactory> factoriesContainer;

        #endregion variables

        #region constructors

        /// <summary>
        /// Initializes a new instance of the ToolchainService class.
        /// </summary>
        public ToolchainService()
        {            
        }

        #endregion constructors

        #region properties

        /// <summary>
        /// Gets the factories container lazily
        /// </summary>
        private IEnumerable<IToolchainFactory> factories
        {
            get
            {
                // lazy instantiation of the factories container
                if (this.factoriesContainer == null)
                {
                    // Runs on every access while composition has not yet set the field, so a
                    // source that throws (no component model) is retried on the next call rather
                    // than cached.
                    this.Compose(this.GetSources);
                }

                // Compose assigns the container before enumerating it, so even if logging a
                // factory fails the container is already set and composition does not run again.
                return this.factoriesContainer;
            }
        }

        #endregion properties

        #region IToolchainService methods

        /// <summary>
        /// Get the C compiler corresponding to the specified toolchain name.
        /// A null value would be returned if there is no toolchain available as of the specified criteria
        /// </summary>
        /// <param name="toolchainName">The Toolchain name</param>
        /// <param name="packageName">The flavour/name of the package</param>
        /// <returns>The C Compiler For the toolchain</returns>
        public ICCompilerToolchain GetCCompilerToolchain(string toolchainName, string packageName)
        {
            if (string.IsNullOrEmpty(toolchainName))
            {
                throw new ArgumentException("Toolchain name can't be empty or null", "toolchainName");
            }

            if (string.IsNullOrEmpty(packageName))
            {
                throw new ArgumentException("Pacakage name can't be empty or null", "packageName");
            }

            // The cast yields null when the prepared toolchain does not implement the C compiler
            // interface; a missing factory or package throws instead of returning null.
            return this.PrepareToolchain(toolchainName, packageName) as ICCompilerToolchain;
        }

        /// <summary>
        /// Get the CPP compiler corresponding to the specified toolchain name.
        /// A null value would be returned if there is no toolchain available as of the specified criteria
        /// </summary>
        /// <param name="toolchainName">The Toolchain name</param>
        /// <param name="packageName">The flavour/name of the package</param>
        /// <returns>The CPP Compiler For the toolchain</returns>
        public ICppCompilerToolchain GetCppCompilerToolchain(string toolchainName, string packageName)
        {
            if (string.IsNullOrEmpty(toolchainName))
            {
                throw new ArgumentException("Toolchain name can't be empty or null", "toolchainName");
            }

            if (string.IsNullOrEmpty(packageName))
            {
                throw new ArgumentException("Pacakage name can't be empty or null", "packageName");
            }

            // Same as the C compiler lookup: null only when the toolchain lacks the C++ interface,
            // exceptions for a missing factory or package.
            return this.PrepareToolchain(toolchainName, packageName) as ICppCompilerToolchain;
        }

        /// <summary>
        /// Get the assembler corresponding to the specified toolchain name
        /// A null value would be returned if there is no toolchain available as of the specified criteria
        /// </summary>
        /// <param name="toolchainName">The Toolchain name</param>
        /// <param name="packageName">The flavour/name of the package</param>
        /// <returns>The Assembler For the toolchain</returns>
        public IAssemblerToolchain GetAssemblerToolchain(string toolchainName, string packageName)
        {
            if (string.IsNullOrEmpty(toolchainName))
            {
                throw new ArgumentException("Toolchain name can't be empty or null", "toolchainName");
            }

            if (string.IsNullOrEmpty(packageName))
            {
                throw new ArgumentException("Pacakage name can't be empty or null", "packageName");
            }

            // Null only when the toolchain lacks the assembler interface; lookup failures still
            // throw.
            return this.PrepareToolchain(toolchainName, packageName) as IAssemblerToolchain;
        }

        /// <summary>
        /// Return all the toolchains the registered factories can supply.
        /// </summary>
        /// <returns>All the supported toolchain</returns>
        public IEnumerable<IToolchain> GetAllToolchains()
        {
            // Lazy iterator: composition and factory calls happen only when the caller enumerates,
            // and a factory that throws here stops the enumeration.
            foreach (var factory in this.factories)
            {
                foreach (string toolchainName in factory.GetCreatableToolchainNames())
                {
                    // Names listed as creatable are still filtered by Supported, so a factory can
                    // advertise a name it does not currently serve.
                    if (factory.Supported(toolchainName))
                    {
                        // A fresh instance is created per name with no package set up, unlike
                        // GetToolchain.
                        yield return factory.Create(toolchainName);
                    }
                }
            }
        }

        /// <summary>
        /// Get the toolchain corresponding to the specified toolchain name
        /// A null value would be returned if there is no toolchain available as of the specified criteria
        /// </summary>
        /// <param name="toolchainName">The Toolchain name</param>
        /// <param name="packageName">The flavour/name of the package</param>        
        /// <returns>The Toolchain corresponding to the specified name</returns>
        public IToolchain GetToolchain(string toolchainName, string packageName)
        {
            if (string.IsNullOrEmpty(toolchainName))
            {
                throw new ArgumentException("Toolchain name can't be empty or null", "toolchainName");
            }

            if (string.IsNullOrEmpty(packageName))
            {
                throw new ArgumentException("Pacakage name can't be empty or null", "packageName");
            }

            // Throws if zero or more than one factory supports the name, so at this point the
            // factory is unique.
            var factory = this.GetToolchainFactory(toolchainName);
            // The toolchain is created before the package is checked, so a missing package throws
            // after creation and the instance is dropped.
            var toolchain = factory.Create(toolchainName);
            var packageManager = factory.GetPackagesManager(toolchainName);
            if (packageManager == null)
            {
                throw new InvalidOperationException("The packageManager returned by the toolchain factory is null");
            }

            // Matching is left to the package manager; this code does not define case sensitivity.
            var package = packageManager.Find(packageName);
            if (package == null)
            {
                throw new PackageNotFoundException("Flavour/Package Not Found:" + packageName + "for toolchain " + toolchainName);
            }

            // Setup is the only place the package is bound, so every toolchain returned by the
            // name lookups has a package.
            toolchain.Setup(package);
            return toolchain;
        }

        /// <summary>
        /// Get the toolchain instance corresponding to the current active/default toolchain name.
        /// A null value would be returned if there is no toolchain available as of the specified criteria
        /// </summary>
        /// <param name="toolchainName">The Toolchain name</param>        
        /// <returns>The Default Toolchain corresponding to the specified name</returns>
        public IToolchain GetDefaultToolchain(string toolchainName)
        {
            if (string.IsNullOrEmpty(toolchainName))
            {
                throw new ArgumentException("Toolchain name can't be empty or null", "toolchainName");
            }

            // Only the package name is taken from the default; GetToolchain then looks the package
            // up again by that name.
            var packageManager = this.GetToolchainFactory(toolchainName).GetPackagesManager(toolchainName);
            if (packageManager == null)
            {
                throw new InvalidOperationException("The packageManager returned by the toolchain factory is null");
            }

            var package = packageManager.DefaultPackage;
            if (package == null)
            {
                throw new PackageNotFoundException("Flavour/Package Not Found for the toolchain " + toolchainName);
            }

            // If the default package's name is null or empty, GetToolchain rejects it with an
            // ArgumentException.
            return this.GetToolchain(toolchainName, package.Name);
        }

        /// <summary>
        /// Get the package manager corresponding to the specified toolchain
        /// </summary>
        /// <param name="toolchainName">Toolchain identifier</param>
        /// <returns>Toolchain package manager</returns>
        public IToolchainPackagesManager GetPackagesManager(string toolchainName)
        {
            if (string.IsNullOrEmpty(toolchainName))
            {
                throw new ArgumentException("Toolchain name can't be empty or null", "toolchainName");
            }

            var factory = this.GetToolchainFactory(toolchainName);
            // GetToolchainFactory only returns a factory whose Supported was already true, so this
            // check is redundant unless Supported changes between calls; the null return is
            // reached only then.
            if (factory.Supported(toolchainName))
            {
                var packageManager = factory.GetPackagesManager(toolchainName);
                if (packageManager == null)
                {
                    throw new InvalidOperationException("The packageManager returned by the toolchain factory is null");
                }

                return packageManager;
            }

            return null;
        }

        #endregion IToolchainService methods

        #region Compose

        /// <summary>
        /// Main composition function - obtains the toolchain factories from the composition source
        /// and logs the toolchains each of them can create.
        /// </summary>
        /// <param name="source">Function that returns an <c>IEnumerable</c> with toolchain factories</param>
        private void Compose(Func<IEnumerable<IToolchainFactory>> source)
        {
            // The sequence is stored as returned and enumerated again by every later query, so
            // each query re-runs whatever enumeration the source performs.
            this.factoriesContainer = source();
            foreach (var toolchainFactory in this.factoriesContainer)
            {
                string factory = toolchainFactory.ToString();
                // Logged before the try, so a factory whose name listing fails still appears in
                // the log.
                Logger.LogInfo(string.Format("Found Toolchain Factory {0}: ", factory));
                try
                {                    
                    foreach (var name in toolchainFactory.GetCreatableToolchainNames())
                    {
                        Logger.LogInfo(string.Format("Found Creatable Toolchain Name {0} from Factory {1}", name, factory));
                    }
                }
                catch (Exception e)
                {
                    // A failure is only logged; the factory stays in the container and is still
                    // consulted by later lookups.
                    Logger.LogError(string.Format("Failed to initialize the toolchain factory {0}", toolchainFactory.ToString()), e);
                }
            }            
        }

        #endregion Compose

        #region private methods

        /// <summary>
        /// Get the instance of the toolchain associated with the specified name
        /// </summary>
        /// <param name="toolchainName">The Toolchain name</param>
        /// <param name="packageName">The flavour/name of the package</param>
        /// <returns>The toolchain instance</returns>
        private IToolchain PrepareToolchain(string toolchainName, string packageName)
        {
            return this.GetToolchain(toolchainName, packageName);
        }

        /// <summary>
        /// Gets the IToolchainFactory instance corresponding to the specified toolchain name
        /// 
        /// Throws a <c>ToolchainNotFoundException</c> if the toolchain doesn't exist
        /// or a <c>DuplicateNameException</c> if more than one handler is registered for the given toolchain name
        /// </summary>
        /// <param name="toolchainName">Name of the toolchain for which handler has to be retrieved</param>
        /// <returns>IToolchainFactory with matching toolchain name</returns>
        private IToolchainFactory GetToolchainFactory(string toolchainName)
        {
            if (string.IsNullOrEmpty(toolchainName))
            {
                throw new ArgumentException("Toolchain name can't be empty or null", "toolchainName");
            }
           
            // Deferred query: Any, Count and First below each enumerate it again and call
            // Supported on every factory each time.
            var candidateNameHandlers = this.factories.Where(factory => factory.Supported(toolchainName));
            bool oneFactoryFound = candidateNameHandlers.Any();
            if (!oneFactoryFound)
            {
                throw new ToolchainNotFoundException(string.Format("Required toolchain is missing or corrupt. Please repair Norvador Studio installation from 'Add or Remove programs'."));
            }

            // Two factories claiming the same name are rejected outright rather than one being
            // chosen, e.g. two extensions both supporting one name give DuplicateNameException.
            if (candidateNameHandlers.Count() > 1)
            {
                throw new DuplicateNameException("One or more of the Toolchain vendors have the same identity");
            }

            var factory = candidateNameHandlers.First();
            // First returns an element that passed Supported, so a null here could only come from
            // a null entry whose Supported call did not throw first.
            if (factory != null)
            {
                return factory;
            }

            throw new InvalidOperationException("The toolchain returned by the toolchain vendor is null");
        }

        /// <summary>
        /// Retrieves the collection of toolchain factories from the Component Model
        /// exported through Microsoft.VisualStudio.ComponentModelHost.
        /// </summary>
        /// <returns>an <c>IEnumerable</c> of <c>IToolchainFactory</c> objects</returns>
        private IEnumerable<IToolchainFactory> GetSources()
        {
            // Failure here is reported as InvalidOperationException and, since nothing is cached,
            // happens again on the next access.
            IComponentModel componentModel = ATServiceProvider.GetService<SComponentModel, IComponentModel>();
            if (componentModel == null)
            {
                throw new InvalidOperationException("Unable to get the component model service. Toolchain Provider cannot be initialized. The Toolchain Extensions installed will not be discovered. Contact support for more details.");
            }
            
            return componentModel.GetExtensions<IToolchainFactory>();
        }        

        #endregion
    }
}
