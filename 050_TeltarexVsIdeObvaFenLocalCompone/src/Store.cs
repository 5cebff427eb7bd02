/*
 * Serializable container for a project's components, read and written through the data contract
 * serializer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ObvaFen.Services.Pack;

namespace Teltarex.VsIde.ObvaFen.LocalComponentManagement
{
    [DataContract( Namespace = "TeltarexPackComponentManagement" )]
    internal class Store
    {
        private HashSet<ProjectComponent> _projectComponents;

        internal Store(IEnumerable<ProjectComponent> projectComponents)
        {
            ProjectComponents = projectComponents;
        }

        public Store() : this(Enumerable.Empty<ProjectComponent>())
        {
        }

        [DataMember]
        public IEnumerable<ProjectComponent> ProjectComponents
        {
            get => _projectComponents;
            // Copies into a new HashSet, so components equal by their seven C attributes collapse
            // to the first one given. The serializer also uses this setter when reading.
            private set
            {
                _projectComponents = new HashSet<ProjectComponent>();
                foreach (var c in value)
                {
                    _projectComponents.Add(c);
                }
            }
        }
    }
}
