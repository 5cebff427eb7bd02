/*
 * Serves the shell's component model from one MEF container. Every catalog, export provider and
 * composition service it hands out is that container or its catalog, and typed lookups go straight
 * to its exported values.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using Microsoft.VisualStudio.ComponentModelHost;

namespace Tests
{
    /// <summary>
    /// The shell's component model over a MEF container of the given exports.
    /// </summary>
    internal sealed class ComponentModel : IComponentModel, SComponentModel
    {
        private readonly CompositionContainer container;

        public ComponentModel(CompositionContainer container)
        {
            this.container = container;
        }

        public ComposablePartCatalog DefaultCatalog { get { return container.Catalog; } }
        public ExportProvider DefaultExportProvider { get { return container; } }
        public System.ComponentModel.Composition.ICompositionService DefaultCompositionService { get { return container; } }
        /// <summary>
        /// The name is ignored, so every catalog request returns the container's single catalog.
        /// </summary>
        public ComposablePartCatalog GetCatalog(string catalogName) { return container.Catalog; }
        public IEnumerable<T> GetExtensions<T>() where T : class { return container.GetExportedValues<T>(); }
        /// <summary>
        /// GetExportedValue throws unless exactly one export of T exists.
        /// </summary>
        public T GetService<T>() where T : class { return container.GetExportedValue<T>(); }
    }
}
