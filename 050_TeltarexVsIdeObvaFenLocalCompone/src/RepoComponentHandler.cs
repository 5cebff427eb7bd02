/*
 * Resolves components from installed packs through the component service provider, logging each
 * query and caching successful results. With a pack context list, fixed pack versions are
 * searched; without one, the latest versions are. A missing or unresolved component raises an
 * error status, opens the Output window when a DTE is available, and throws. A caller therefore
 * gets either a component with status ePackFound or an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EnvDTE;
using TeltarexPackManagerWrapper;
using ObvaFen.Services;
using ObvaFen.Utilities.Shell;

namespace Teltarex.VsIde.ObvaFen.LocalComponentManagement
{
    internal class RepoComponentHandler : IRepoComponentHandler
    {
        private readonly IComponentServiceProvider _componentServiceProvider;
        private readonly IStatusReportService _statusService;
        private readonly DTE _dte;

        /// <summary>
        /// Holds only components resolved with status ePackFound. Failures are never stored, so a
        /// failing query is resolved again on each call.
        /// </summary>
        private readonly Dictionary<ComponentQueryCondition, IComponent> _iComponentCache = new Dictionary<ComponentQueryCondition, IComponent>();       
        public RepoComponentHandler(IComponentServiceProvider componentServiceProvider, IStatusReportService statusService,DTE dte)
        {
            _componentServiceProvider = componentServiceProvider;
            _statusService = statusService;
            _dte = dte;
        }

        public IComponent GetComponent(ComponentQuery queryattr)
        {
            return GetComponent(queryattr, null);
        }

        /// <summary>
        /// The one-argument overload passes null here, which selects the latest pack versions.
        /// </summary>
        public IComponent GetComponent(ComponentQuery queryattr, PackContextList packContextList = null)
        {
            IComponent componentFound = null;

            _statusService.ReportInformation(string.Format("QueryAttribute: {0}",
                string.Join(";", queryattr.GetQueryAtttributes())));
            if (packContextList != null)
            {
                // With ?., a context list that has no inner list logs an empty count instead of
                // throwing.
                _statusService.ReportInformation(string.Format("PackContextList: Count {0}",
                    packContextList.getContextList()?.Count));
            }

            var myTuple = new ComponentQueryCondition(queryattr, packContextList);
            // A cache hit skips resolution and returns the IComponent stored for that key.
            if (_iComponentCache.ContainsKey(myTuple))
            {
                return _iComponentCache[myTuple];
            }
            if (packContextList != null)
            {
               
                componentFound =
                    _componentServiceProvider.ResolveComponentFromFixedPackVersions(queryattr, packContextList);
            }
            else
            {
                componentFound = _componentServiceProvider.ResolveComponentFromLatestPackVersions(queryattr);
            }

            // A null result counts as failure, as does any status other than ePackFound, including
            // eMultiplePacksFound.
            if (componentFound == null || componentFound.Status != ResolutionStatus.ePackFound)
            {
                var outputText = getComponentdetailsString(componentFound);
                var componentFoundStatus = new Status(21500, StatusSeverity.Error, outputText);

                _statusService.ReportStatus(componentFoundStatus);
                _statusService.ReportInformation(outputText);

                // This shell command shows the Output window so the reported details are visible.
                // Without a DTE the window is not opened, but the exception still follows.
                var strFirstCommand = "View.Output";
                if (_dte != null)
                {
                    _dte.ExecuteCommand(strFirstCommand, string.Empty);
                }

                // Thrown after reporting, so the same text appears in the status, the output and
                // the caller's exception.
                throw new Exception(outputText);
            }
            _iComponentCache[myTuple] = componentFound;
            return componentFound;
        }

        public IEnumerable<IComponent> GetComponentsFromAllPackVersions(ComponentQuery queryattr)
        {
            return _componentServiceProvider.GetComponentsFromAllPackVersions(queryattr);
        }

        public IEnumerable<IFile> GetFilesIncludingDependentComponents(IComponent component)
        {
            return _componentServiceProvider.GetFilesIncludingDependentComponents(component);
        }

        /// <summary>
        /// Builds the failure text: a fixed message for a null component, otherwise the component's
        /// name and the reason it failed.
        /// </summary>
        private string getComponentdetailsString(IComponent baseComponent)
        {
            string returnString;
            var componentdetailsString = new StringBuilder();

            if (baseComponent == null)
            {
                returnString = string.Format("Error in adding components to project, " +
                                             "No relevant components were found in installed packs");
                return returnString;
            }
            // Vendor, class, group and version are appended in that order with ':' separators,
            // skipping empty ones; each append yields the whole builder text so far. Example:
            // vendor V, empty class, group G and version 1.0 give V:G:1.0.
            var cnames = string.IsNullOrEmpty(baseComponent.CVendor)
                ? ""
                : componentdetailsString.Append(baseComponent.CVendor).ToString();
            cnames = string.IsNullOrEmpty(baseComponent.CClass)
                ? cnames
                : componentdetailsString.Append(":" + baseComponent.CClass).ToString();
            cnames = string.IsNullOrEmpty(baseComponent.CGroup)
                ? cnames
                : componentdetailsString.Append(":" + baseComponent.CGroup).ToString();
            cnames = string.IsNullOrEmpty(baseComponent.CVersion)
                ? cnames
                : componentdetailsString.Append(":" + baseComponent.CVersion).ToString();

            // A match in multiple packs gets advice to uninstall packs; any other status is
            // printed by its enum name.
            if (baseComponent.Status == ResolutionStatus.eMultiplePacksFound)
            {
                returnString = string.Format("Error in adding components to project, " +
                                             "Component {0} was found in multiple packs, " +
                                             "Please uninstall the irrelavent packs", cnames);
            }
            else
            {
                returnString = string.Format("Error in adding components to project, " +
                                             "Component {0} is {1} ", cnames, baseComponent.Status);
            }
            return returnString;
        }
    }
}
