/*
 * Builds, for one component, the list of actions that add its files to a project and the mirror
 * list that removes them. Each list is built lazily on the first read of AddActions or
 * RemoveActions and cached in its own field; the public Load methods rebuild it from scratch. Both
 * loads log, resolve the component, then walk its files and dispatch on category. Every add action
 * has a removal counterpart built from the same values: imports pair with file removals, includes
 * with include removals, and library file and search path actions with their removals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Acme.Actions.ActionInfo;
using Acme.Actions.ActionInfo.Add;
using Acme.Actions.ActionInfo.Remove;
using Acme.DataModel.Model;
using Acme.Utils;
using Acme.Utils.AcmeDebugStatus;

namespace Acme.Actions
{
    /// <summary>
    /// Get Actions related to a particular <see cref="AcmeComponent"/>
    /// </summary>
    public class ComponentActionGroupInfo
    {
        /// <summary>
        /// Null until the first AddActions read. An unresolved component leaves it as an empty
        /// list, so the getter does not retry the load.
        /// </summary>
        private List<IComponentActionInfo> _actions;
        private List<IComponentActionInfo> _removeActions;

        /// <summary>
        /// Must be non-null, because both loads call methods on it without a check.
        /// </summary>
        private readonly AcmeComponent _acmeComponent;

        /// <summary>
        /// Main accessor to get the final set of actions to be performed on adding this component
        /// </summary>
        public List<IComponentActionInfo> AddActions
        {
            get
            {
                if (_actions == null)
                {
                    LoadAddActions();
                }

                return _actions;
            }
        }

        /// <summary>
        /// Main accessor to get the final set of actions to be performed on removing this component
        /// </summary>
        public List<IComponentActionInfo> RemoveActions
        {
            get
            {
                if (_removeActions == null)
                {
                    LoadRemoveActions();
                }

                return _removeActions;
            }
        }
        

        /// <summary>
        /// Constructor of ComponentActionGroupInfo
        /// </summary>
        /// <param name="acmeComponent">Contains Acme Component information to be added.<see cref="AcmeComponent"/></param>
        /// 
        public ComponentActionGroupInfo(AcmeComponent acmeComponent)
        {
            this._acmeComponent = acmeComponent;
        }

        /// <summary>
        /// Replaces any earlier list, so calling it again discards and rebuilds the add actions.
        /// </summary>
        public void LoadAddActions()
        {
            _actions = new List<IComponentActionInfo>();
            //Resolve the component
            LogInfo();
            // If the component cannot be resolved, the add list stays empty and no file is
            // examined.
            if (!_acmeComponent.ResolveComponent())
            {
                return;
            }

            foreach (var acmeFile in _acmeComponent.Files)
            {
                // Files that fail to resolve, and categories other than the four handled, add
                // nothing.
                if (acmeFile.ResolveFile())
                {
                    switch (acmeFile.Category)
                    {
                        case AcmeFileCategoryEnum.Source:
                        case AcmeFileCategoryEnum.Header:
                            // Template sources and headers are skipped before the config check, so
                            // a template never adds an include path.
                            if (acmeFile.Attribute == AcmeFileAttributeEnum.Template)
                            {
                                //Do not add if its a template file
                                continue;
                            }
                            // Each config file adds the same config-folder include, so a component
                            // with two config headers yields two identical include actions.
                            if (acmeFile.Attribute == AcmeFileAttributeEnum.Config)
                            {
                                var relativePath = DteProjectUtils.ProjectConfigFolderName;
                                _actions.Add(new IncludeActionInfo() { IncludeFolderPath = relativePath.ResolveIncludePath() });
                            }
                            // The import is added only when the source file exists on disk,
                            // whereas the remove path adds its file removal without this check.
                            if (File.Exists(acmeFile.OriginalFilePath))
                            {
                                _actions.Add(new ImportActionInfo() { File = acmeFile });
                            }
                            break;
                        case AcmeFileCategoryEnum.Include:
                            // For Include entries the Name is passed through ResolveIncludePath
                            // and becomes an include folder; no file is imported.
                            var absoluteRelativePath = acmeFile.Name;
                            _actions.Add(new IncludeActionInfo() { IncludeFolderPath = absoluteRelativePath.ResolveIncludePath() });
                            break;
                        case AcmeFileCategoryEnum.Library:
                            _actions.AddRange(ComputeLibraryActions(acmeFile));
                            break;
                        default:
                            continue;
                    }
                }
                else
                {
                    continue;
                }
            }
        }

        /// <summary>
        /// Same walk as LoadAddActions, building the removal counterpart of each add action into
        /// its own cached list.
        /// </summary>
        public void LoadRemoveActions()
        {
            _removeActions = new List<IComponentActionInfo>();
            LogInfo();
            if (!_acmeComponent.ResolveComponent())
            {
                return;
            }

            foreach (var acmeFile in _acmeComponent.Files)
            {
                if (acmeFile.ResolveFile())
                {
                    switch (acmeFile.Category)
                    {
                        case AcmeFileCategoryEnum.Source:
                        case AcmeFileCategoryEnum.Header:
                            if (acmeFile.Attribute == AcmeFileAttributeEnum.Template)
                            {
                                //Do not add if its a template file
                                continue;
                            }
                            if (acmeFile.Attribute == AcmeFileAttributeEnum.Config)
                            {
                                var relativePath = DteProjectUtils.ProjectConfigFolderName;
                                _removeActions.Add(new RemoveIncludeActionInfo() { IncludeFolderPath = relativePath.ResolveIncludePath() });
                            }
                            // Added for every non-template source or header, whether or not the
                            // file is present on disk.
                            _removeActions.Add(new RemoveFileActionInfo() { AcmeFile = acmeFile });
                            break;
                        case AcmeFileCategoryEnum.Include:
                            var absoluteRelativePath = acmeFile.Name;
                            _removeActions.Add(new RemoveIncludeActionInfo() { IncludeFolderPath = absoluteRelativePath.ResolveIncludePath() });
                            break;
                        case AcmeFileCategoryEnum.Library:
                            _removeActions.AddRange(ComputeLibraryRemoveActions(acmeFile));
                            break;
                        default:
                            continue;
                    }
                }
                else
                {
                    continue;
                }
            }
        }

        private void LogInfo()
        {
            // Both loads log this line each time they run; the component appears through its
            // string conversion.
            AcmeStatusInfoLogger.Info($"****Trying to resolve component \"{_acmeComponent}\"****");
        }

        /// <summary>
        /// Builds the actions for one library file. Example: Name lib/gcc/libfoo.a gives an import
        /// of the file, LibraryName libfoo.a, and a search path of ../ plus the directory part
        /// lib/gcc. A Name with no folder gives a search path of just ../.
        /// </summary>
        private List<IComponentActionInfo> ComputeLibraryActions(AcmeFile acmeComponentFile)
        {
            var libraryActions = new List<IComponentActionInfo>();

            libraryActions.Add(new ImportActionInfo() { File = acmeComponentFile });

            libraryActions.Add(new AddLibraryFileActionInfo()
            {
                LibraryName = new FileInfo(acmeComponentFile.Name).Name
            });

            var relativePath = "../" + Path.GetDirectoryName(acmeComponentFile.Name);
            
            // ADD library folder in library search path
            libraryActions.Add(new AddLibraryPathActionInfo()
            {
                LibraryFolderPath = relativePath.ReplaceWithAltDirectorySeparator()
            });

            // SRC string can have multiple paths separated by ';'
            if (!string.IsNullOrWhiteSpace(acmeComponentFile.Src))
            {
                // Each ';'-separated entry is joined to PackBasePath and added as an include
                // folder. An empty entry, as in "inc;", joins to the base path itself, and a
                // rooted entry replaces the base path, as Path.Combine does.
                string[] srcPaths = acmeComponentFile.Src.Split(';');

                foreach (var path in srcPaths)
                {
                    relativePath = Path.Combine(acmeComponentFile.PackBasePath, path);
                    libraryActions.Add(new IncludeActionInfo() { IncludeFolderPath = relativePath.ReplaceWithAltDirectorySeparator() });
                }
            }

            return libraryActions;
        }

        /// <summary>
        /// Mirrors ComputeLibraryActions step by step, with the same name and path derivations, so
        /// each removal targets exactly the value its add action used.
        /// </summary>
        private List<IComponentActionInfo> ComputeLibraryRemoveActions(AcmeFile acmeComponentFile)
        {
            var libraryRemoveActions = new List<IComponentActionInfo>();

            libraryRemoveActions.Add(new RemoveFileActionInfo { AcmeFile = acmeComponentFile });

            libraryRemoveActions.Add(new RemoveLibraryFileActionInfo()
            {
                LibraryName = new FileInfo(acmeComponentFile.Name).Name
            });

            // Must stay derived as in ComputeLibraryActions; otherwise the search path to remove
            // would not match the one that was added.
            var relativePath = "../" + Path.GetDirectoryName(acmeComponentFile.Name);

            // Remove library folder from library search path
            libraryRemoveActions.Add(new RemoveLibrarySearchPathActionInfo()
            {
                LibrarySearchFolderPath = relativePath.ReplaceWithAltDirectorySeparator()
            });

            // SRC string can have multiple paths separated by ';'
            if (!string.IsNullOrWhiteSpace(acmeComponentFile.Src))
            {
                string[] srcPaths = acmeComponentFile.Src.Split(';');

                foreach (var path in srcPaths)
                {
                    // Resolved against the pack base path, as the include path was added.
                    relativePath = Path.Combine(acmeComponentFile.PackBasePath, path);
                    libraryRemoveActions.Add(new RemoveIncludeActionInfo() { IncludeFolderPath = relativePath.ReplaceWithAltDirectorySeparator() });
                }
            }

            return libraryRemoveActions;
        }
    }
}
