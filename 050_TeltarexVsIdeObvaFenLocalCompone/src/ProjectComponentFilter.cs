/*
 * Carries the seven C attributes that identify a component. It is used with
 * ProjectComponent.MatchesWith to look components up without comparing versions, files or status.
 */
using TeltarexPackManagerWrapper;

namespace Teltarex.VsIde.ObvaFen.LocalComponentManagement
{
    public struct ProjectComponentFilter
    {
        public string CApiVersion { get; set; }
        public string CBundle { get; set; }
        public string CClass { get; set; }
        public string CGroup { get; set; }
        public string CSub { get; set; }
        public string CVariant { get; set; }
        public string CVendor { get; set; }

        /// <summary>
        /// Both factories copy the same seven attributes, so a stored component and a repository
        /// component with equal attributes yield equal filters and find each other.
        /// </summary>
        public static ProjectComponentFilter CreateProjectComponentFilter(ProjectComponent component)
        {
            return new ProjectComponentFilter()
            {
                CApiVersion = component.CApiVersion,
                CBundle = component.CBundle,
                CClass = component.CClass,
                CGroup = component.CGroup,
                CSub = component.CSub,
                CVariant = component.CVariant,
                CVendor = component.CVendor
            };
        }

        /// <summary>
        /// Used to find the stored counterpart of a component returned by the repository.
        /// </summary>
        public static ProjectComponentFilter CreateProjectComponentFilter(IComponent component)
        {
            return new ProjectComponentFilter()
            {
                CApiVersion = component.CApiVersion,
                CBundle = component.CBundle,
                CClass = component.CClass,
                CGroup = component.CGroup,
                CSub = component.CSub,
                CVariant = component.CVariant,
                CVendor = component.CVendor
            };
        }
    }
}
